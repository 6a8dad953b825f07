using Xunit;

public class TitleTests
{
    [Fact]
    public void BootLoadsDataAndStartsTitleMusic()
    {
        Program program = Session.Start();
        GameMaster gm = program.gm;
        Assert.NotNull(gm.settingsData);
        Assert.NotNull(gm.lockData);
        Assert.NotNull(gm.titleScreen);
        Assert.Equal("01-Flying High", gm.soundManager.currentSongName);
        Assert.StartsWith("mode: title (PRESENTS)", program.Look());
    }
}
