using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Session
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
}
