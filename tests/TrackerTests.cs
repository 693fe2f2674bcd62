/*
 * Drives WsTrackerbird through its file path, config, start, event and stop calls. The integer
 * results are checked against the GenericReturn, ConfigCheckReturn and ConnectionReturn enums, and
 * the written events against the tab-separated lines of events.txt in the chosen folder.
 */
using System.IO;
using Stubs;
using Trackerbird.Tracker;
using WelveTia;
using Xunit;

// The library's state is process-wide; xunit runs these tests one after another, and each
// begins anew with TBSetFilePath on its own folder.
public class TrackerTests
{
    static string Folder(WsTrackerbird tracker)
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        // Asserting OK here makes a failed path setup fail the test at its cause rather than at a
        // later, less clear assertion.
        Assert.Equal((int)GenericReturn.OK, tracker.TBSetFilePath(folder));
        return folder;
    }

    [Fact]
    public void ConfiguredStartTracksEventsToTheFile()
    {
        var tracker = new WsTrackerbird();
        string folder = Folder(tracker);
        // The config is created before TBStart; the three event calls are then expected to add one
        // line each, in call order.
        Assert.Equal((int)GenericReturn.OK, tracker.TBCreateConfig("http://127.0.0.1/", "p1", "1.0", "7"));
        Assert.Equal((int)GenericReturn.OK, tracker.TBStart(false));
        Assert.Equal((int)GenericReturn.OK, tracker.TBEventTrack("c", "plain"));
        Assert.Equal((int)GenericReturn.OK, tracker.TBEventTrackNum("c", "num", 2.5));
        Assert.Equal((int)GenericReturn.OK, tracker.TBEventTrackTxt("c", "txt", "hello"));
        Assert.Equal((int)GenericReturn.OK, tracker.TBStop(false));
        string[] lines = File.ReadAllLines(Path.Combine(folder, "events.txt"));
        Assert.Equal(3, lines.Length);
        // A plain event's line still has a field after its name, while the numeric and text events
        // end with their value, 2.5 being written as 2.5.
        Assert.Contains("\tc\tplain\t", lines[0]);
        Assert.EndsWith("\tc\tnum\t2.5", lines[1]);
        Assert.EndsWith("\tc\ttxt\thello", lines[2]);
    }

    [Fact]
    public void EventBeforeStartIsRefused()
    {
        var tracker = new WsTrackerbird();
        string folder = Folder(tracker);
        tracker.TBCreateConfig("http://127.0.0.1/", "p1", "1.0", "7");
        Assert.Equal((int)GenericReturn.NotStarted, tracker.TBEventTrack("c", "early"));
        Assert.False(File.Exists(Path.Combine(folder, "events.txt")));
    }

    [Fact]
    public void ConfigCheckNeedsCreateConfig()
    {
        var tracker = new WsTrackerbird();
        Folder(tracker);
        Assert.Equal((int)ConfigCheckReturn.NoConfig, tracker.TBConfigCheck());
        tracker.TBCreateConfig("http://127.0.0.1/", "p1", "1.0", "7");
        Assert.Equal((int)ConfigCheckReturn.OK, tracker.TBConfigCheck());
    }

    [Fact]
    public void ConnectionCheckFailsWhereNothingListens()
    {
        // FreePort supplies a port with no listener, so the check is expected to report a failed
        // connection.
        Assert.Equal((int)ConnectionReturn.ConnectionFailed, new WsTrackerbird().TBConnectionCheck("http://127.0.0.1:" + StubService.FreePort() + "/", "p1"));
    }
}
