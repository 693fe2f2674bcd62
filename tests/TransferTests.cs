/*
 * Runs a local TransferService over a temporary store and drives MTOM_API's send, confirm,
 * validate and receive calls against it with a 100000-byte random file. Send and receive answer
 * PROCESSING and finish on a worker, so their outcomes are read by polling the sender and receiver
 * status logs. Refusals come back as coded strings, with details in errors.
 */
using System;
using System.IO;
using System.Threading;
using Stubs;
using TordaFen;
using Xunit;

// MTOM_API writes its status files into one folder (under Mono the current one), so the transfer
// tests stay in this one class and run one after another.
public class TransferTests : IDisposable
{
    const string Customer = "CUT"; // customer 123, ciphered
    /// <summary>
    /// xunit builds a new instance per test, so each test gets its own folder, service and api, and
    /// Dispose stops that service.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string source, restore;
    readonly TransferService service;
    readonly MTOM_API api = new MTOM_API();
    string errors = "";

    public TransferTests()
    {
        Directory.CreateDirectory(restore = Path.Combine(folder, "restore"));
        byte[] bytes = new byte[100000];
        // A fixed seed keeps the file contents, and so its serial number, the same from run to
        // run.
        new Random(6).NextBytes(bytes);
        File.WriteAllBytes(source = Path.Combine(folder, "backup.bin"), bytes);
        service = new TransferService(Path.Combine(folder, "store"));
        service.Start(0);
    }

    public void Dispose() => service.Stop();

    string Send(string file, string uri)
    {
        // As in a COM host, no synchronization context: the worker's events run on pool threads.
        SynchronizationContext.SetSynchronizationContext(null);
        // errors is passed by ref so that refusal tests can read what the last call left in it.
        return api.SendFileToWebServer(Customer, "", "", "", "AB", "", "", file, uri, "Tag", "2", "Main", "1", "notes", ref errors);
    }

    string Backup()
    {
        Assert.Equal("PROCESSING", Send(source, service.Address));
        return Log("__fpmsmtomSenderstatusLOG.sig");
    }

    string Validate(string serial) => api.ReceiveFileFromWebServerValidate(Customer, "", "", "", "AB", "", "", "backup.bin", serial, service.Address, "Tag", "2", "Main", "1", ref errors);

    string Restore(string name) => api.ReceiveFileFromWebServer(Customer, "", "", "", "AB", "", "", name, MTOM_API.CalculateFileSerialNumber(source), "Main", "1", "2", restore, service.Address, ref errors);

    // A status log once the worker's outcome is in it, read where MTOM_API writes it.
    static string Log(string name)
    {
        // Both casings of system32 are replaced so the Temp path is built whichever casing the
        // system directory reports.
        string file = Path.Combine(Environment.SystemDirectory.Replace("system32", "Temp").Replace("System32", "Temp"), name), text = "";
        Func<string> read = () =>
        {
            // FileShare.ReadWrite lets the read go ahead while the worker still has the log open
            // for writing; an IOException counts as no text yet.
            try { using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd(); }
            catch (IOException) { return ""; }
        };
        // Polls every 100 ms, up to 200 times (about 20 seconds), until the log shows an MD5 hash
        // line or Failed!. On timeout it falls through and returns whatever is there.
        for (int i = 0; i < 200 && !text.Contains("MD5 hash") && !text.Contains("Failed!"); i++, Thread.Sleep(100)) text = read();
        Thread.Sleep(200); // the receiver's serial-number check writes last
        return read();
    }

    [Fact]
    public void BackupUploadsTheFile()
    {
        Assert.Contains("Sender completed!", Backup());
        // The stored copy sits under folders named from the customer number, the AB code and the
        // Main and 2 arguments, and must match the source byte for byte.
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(folder, "store", "C_123", "P_AB", "S_Main", "S_2", "backup.bin")));
    }

    [Fact]
    public void ConfirmActivatesTheSentBackup()
    {
        Backup();
        Assert.Equal("COMPLETED", api.ConfirmSentFileToWebServer(Customer, "", "", "", "AB", "", "", source, service.Address, "Tag", "2", "Main", "1", ref errors));
    }

    [Fact]
    public void ValidateAcceptsTheBackupsSerialNumber()
    {
        Backup();
        Assert.Equal("OK-0x0000-0000-0000", Validate(MTOM_API.CalculateFileSerialNumber(source)));
    }

    [Fact]
    public void RestoreDownloadsTheBackupUnchanged()
    {
        Backup();
        Assert.Equal("PROCESSING", Restore("backup.bin"));
        string log = Log("__fpmsmtomReceiverstatusLOG.sig");
        Assert.Contains("Receiver completed!", log);
        Assert.DoesNotContain("MISMATCH", log);
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(restore, "backup.bin")));

        // A stored copy that no longer has the serial number is flagged, though a validate comes in meanwhile.
        byte[] changed = new byte[1000000];
        new Random(7).NextBytes(changed);
        File.WriteAllBytes(Path.Combine(folder, "store", "C_123", "P_AB", "S_Main", "S_2", "backup.bin"), changed);
        // The replacement is ten times larger and comes from another seed, so its serial cannot
        // equal the source's.
        Assert.Equal("PROCESSING", Restore("backup.bin"));
        Validate(MTOM_API.CalculateFileSerialNumber(source));
        Assert.Contains("MISMATCH", Log("__fpmsmtomReceiverstatusLOG.sig"));
    }

    [Fact]
    public void MissingSendFileIsRefused()
    {
        // A missing file is answered with this fixed code instead of PROCESSING.
        Assert.Equal("0x8100-9A9A-5000", Send(Path.Combine(folder, "none.bin"), service.Address));
    }

    [Fact]
    public void ChangeURIDebugChangesTheLastSendersAddress()
    {
        // The refused send still gives ChangeURIDebug a last sender to work on. A non-http address
        // is refused and named in message.
        Send(Path.Combine(folder, "none.bin"), service.Address);
        string message = "";
        Assert.False(api.ChangeURIDebug("ftp://127.0.0.1/", ref message));
        Assert.Contains("ftp://127.0.0.1/", message);
        Assert.True(api.ChangeURIDebug(service.Address, ref message));
    }

    [Theory]
    [InlineData("transfer.example/mtom")]
    [InlineData("ftp://127.0.0.1/")]
    public void NonHttpServiceAddressIsRefused(string uri)
    {
        // Only the code before # is checked; whatever follows it is left unchecked.
        Assert.StartsWith("0x8100-9A9A-3000#", Send(source, uri));
    }

    [Fact]
    public void RestoreNameOutsideTheSaveFolderIsRefused()
    {
        Backup();
        // A name that climbs out of the restore folder with .. is refused with a code and an
        // errors message.
        Assert.Equal("0x8400-BDBD-4000", Restore("../backup.bin"));
        Assert.Contains("File outside save folder!", errors);
    }

    [Fact]
    public void ValidateRefusesAnotherSerialNumber()
    {
        Backup();
        Assert.StartsWith("0x9A00-CBCB-1001#", Validate("00-11-22"));
        Assert.Contains("Serial number does not match!", errors);
    }
}
