using System;
using System.IO;
using System.Linq;
using System.Threading;

static partial class Program
{
    // Examples.exe transfer <serviceUri> <file> <restoreFolder>
    // Backs the file up for customer 123 (ciphered "CUT"), product AB, slot usage Main, slot 2,
    // confirms it, validates and restores it.
    static void Transfer(string[] args)
    {
        dynamic api = Create("FMS.WS_BlackBox_MTOM");
        string errors = "", serial = TordaFen.MTOM_API.CalculateFileSerialNumber(args[1]), name = Path.GetFileName(args[1]);
        string result = api.SendFileToWebServer("CUT", "", "", "", "AB", "", "", args[1], args[0], "Tag", "2", "Main", "1", "Example", ref errors);
        Console.WriteLine("SendFileToWebServer: " + result);
        if (result == "PROCESSING") Console.WriteLine(StatusLines("__fpmsmtomSenderstatusLOG.sig"));
        Console.WriteLine("ChangeURIDebug: " + api.ChangeURIDebug(args[0], ref errors));
        Console.WriteLine("ConfirmSentFileToWebServer: " + api.ConfirmSentFileToWebServer("CUT", "", "", "", "AB", "", "", args[1], args[0], "Tag", "2", "Main", "1", ref errors));
        Console.WriteLine("ReceiveFileFromWebServerValidate: " + api.ReceiveFileFromWebServerValidate("CUT", "", "", "", "AB", "", "", name, serial, args[0], "Tag", "2", "Main", "1", ref errors));
        result = api.ReceiveFileFromWebServer("CUT", "", "", "", "AB", "", "", name, serial, "Main", "1", "2", args[2], args[0], ref errors);
        Console.WriteLine("ReceiveFileFromWebServer: " + result);
        if (result == "PROCESSING") Console.WriteLine(StatusLines("__fpmsmtomReceiverstatusLOG.sig"));
    }

    // The last lines of a status log once the worker has finished ("RCW..." and its outcome).
    static string StatusLines(string name)
    {
        string file = Path.Combine(Environment.SystemDirectory.Replace("system32", "Temp").Replace("System32", "Temp"), name);
        Func<string> read = () =>
        {
            try { using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd(); }
            catch (IOException) { return ""; }
        };
        for (int i = 0; i < 300 && !read().Contains("RCW"); i++) Thread.Sleep(100);
        Thread.Sleep(300);
        return string.Join(Environment.NewLine, read().Split('\n').Where(line => line.Trim() != "").Reverse().Take(4).Reverse());
    }
}
