using System;

static partial class Program
{
    // Examples.exe tracker <folder> <url>
    static void Tracker(string[] args)
    {
        dynamic tracker = Create("Jallevo.WsTrackerbird.1");
        Console.WriteLine("TBSetFilePath: " + tracker.TBSetFilePath(args[0]));
        Console.WriteLine("TBCreateConfig: " + tracker.TBCreateConfig(args[1], "example", "1.0", "1"));
        Console.WriteLine("TBSetProductEdition: " + tracker.TBSetProductEdition("standard"));
        Console.WriteLine("TBStart: " + tracker.TBStart(true));
        Console.WriteLine("TBEventTrack: " + tracker.TBEventTrack("example", "opened"));
        Console.WriteLine("TBEventTrackNum: " + tracker.TBEventTrackNum("example", "pages", 3.5));
        Console.WriteLine("TBEventTrackTxt: " + tracker.TBEventTrackTxt("example", "format", "pdf"));
        Console.WriteLine("TBConfigCheck: " + tracker.TBConfigCheck());
        Console.WriteLine("TBConnectionCheck: " + tracker.TBConnectionCheck(args[1], "example"));
        string internalVersion, version, download, changelog;
        Console.WriteLine("TBVersionCheck: " + tracker.TBVersionCheck(out internalVersion, out version, out download, out changelog)
            + " '" + internalVersion + "' '" + version + "' '" + download + "' '" + changelog + "'");
        Console.WriteLine("TBStop: " + tracker.TBStop(true));
    }
}
