using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TitleTests
{
    public static Program Start(params string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        string[] all = new string[args.Length + 2];
        all[0] = "--data";
        all[1] = data;
        args.CopyTo(all, 2);
        return new Program(all);
    }

    [Fact]
    public void BootLoadsDataAndStartsTitleMusic()
    {
        Program program = Start();
        GameMaster gm = program.gm;
        Assert.NotNull(gm.settingsData);
        Assert.NotNull(gm.lockData);
        Assert.NotNull(gm.titleScreen);
        Assert.Equal("01-Flying High", gm.soundManager.currentSongName);
        Assert.StartsWith("mode: title (PRESENTS)", program.Look());
    }
}
