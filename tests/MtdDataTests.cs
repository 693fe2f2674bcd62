/*
 * Tests parts of the client that need no stub server: JSON from DataServices samples and files,
 * Hello2's JSON check, the stored device ID, access-phrase checks, the MTD.log request log and the
 * headers requestBroker puts on a GET. xUnit builds a new instance for each test, so the
 * constructor gives every test its own empty temp folder and points the process-wide
 * MTDEventListener.Folder at it. Files the tests need are written there by Write, which returns
 * the full path.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Jallevo.HMRC.MTD;
using Xunit;

// MTDEventListener.Folder (log and device ID) is process-wide: tests that use it share this collection.
[Collection("MTD folder")]
public class MtdDataTests
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public MtdDataTests()
    {
        Directory.CreateDirectory(folder);
        // Set before any Hello or Hello2 is built, so each test reads and writes its device ID and
        // MTD.log in its own empty folder.
        MTDEventListener.Folder = folder;
    }

    string Write(string name, string text)
    {
        string file = Path.Combine(folder, name);
        File.WriteAllText(file, text);
        return file;
    }

    [Fact]
    public void ValidJsonGivesTheSampleBusinessAsJson()
    {
        string json = new Hello().ValidJson();
        Assert.True(new Hello2().IsJson(json), json);
        Assert.Contains("Acme Ltd.", json);
        Assert.Contains("2018-04-05", json);
    }

    [Fact]
    public void ReadFromFileThenInspectGivesTheFiguresAsJson()
    {
        // Tags map to nested JSON: incomessturnover 1000.25 becomes turnover's amount, and
        // expcostofgoodsbought 100.5 with expcostofgoodsboughtdisallow 50.25 gives
        // costOfGoodsBought's amount and disallowableAmount. expotherdisallow 7 with no amount tag
        // gives other with amount 0.
        var services = new DataServices { sourceFile = Write("se.xml", "<SelfEmployment><from>2017-04-06</from><to>2017-07-05</to>"
            + "<incomessturnover>1000.25</incomessturnover><incomesother>20</incomesother><expcostofgoodsbought>100.5</expcostofgoodsbought>"
            + "<expcostofgoodsboughtdisallow>50.25</expcostofgoodsboughtdisallow><expotherdisallow>7</expotherdisallow></SelfEmployment>") };
        // ReadFromFile must succeed before Inspect can give the figures it read.
        Assert.True(services.ReadFromFile());
        string json = services.Inspect();
        Assert.Contains("\"turnover\":{\"amount\":1000.25},\"other\":{\"amount\":20}", json);
        Assert.Contains("\"costOfGoodsBought\":{\"amount\":100.5,\"disallowableAmount\":50.25}", json);
        Assert.Contains("\"other\":{\"amount\":0,\"disallowableAmount\":7}", json);

        // A missing file and a file whose root is vatrawdata instead of SelfEmployment both give
        // false rather than an exception.
        Assert.False(new DataServices { sourceFile = Path.Combine(folder, "none.xml") }.ReadFromFile());
        Assert.False(new DataServices { sourceFile = Write("bad.xml", "<vatrawdata/>") }.ReadFromFile());
    }

    [Fact]
    public void GetIncomes2GivesTheCarListAsJson()
    {
        // Under Mono with MONO_IOMAP the fixed Windows path is C:/Temp/myXMLFile2.xml in the working folder.
        Directory.CreateDirectory("C:/Temp");
        File.WriteAllText("C:/Temp/myXMLFile2.xml", "<VFPData><Cars><Car><StockNumber>1020</StockNumber><Make>Nissan</Make><Model>Sentra</Model></Car></Cars></VFPData>");
        Assert.Contains("\"Make\":\"Nissan\"", new DataServices().getIncomes2());
    }

    [Fact]
    public void VatDataServiceGivesTheSavedReturnAsJson()
    {
        var vat = new DataServices().VatDataService;
        vat.sourceFile = Path.Combine(folder, "vat.xml");
        // GetData gives null while vat.xml does not exist.
        Assert.Null(vat.GetData());
        Write("vat.xml", "<vatrawdata><periodKey>18A1</periodKey><vatDueSales>100.5</vatDueSales><totalVatDue>100.5</totalVatDue>"
            + "<totalAcquisitionsExVAT>3</totalAcquisitionsExVAT><finalised>true</finalised></vatrawdata>");
        string json = vat.GetData();
        // vatDueAcquisitions has no tag, yet it appears as 0 between vatDueSales and totalVatDue,
        // so absent figures come out as zero in a fixed order.
        Assert.Contains("\"periodKey\":\"18A1\",\"vatDueSales\":100.5,\"vatDueAcquisitions\":0,\"totalVatDue\":100.5", json);
        Assert.EndsWith("\"totalAcquisitionsExVAT\":3,\"finalised\":true}", json);
    }

    /// <summary>
    /// Only complete JSON passes: a cut-off object and a lone space both give false.
    /// </summary>
    [Theory]
    [InlineData("{\"a\":[1,2]}", true)]
    [InlineData("{\"a\":", false)]
    [InlineData(" ", false)]
    public void IsJson(string text, bool expected)
    {
        Assert.Equal(expected, new Hello2().IsJson(text));
    }

    [Fact]
    public void GenerateDeviceIDStoresTheNewIDAndReusesIt()
    {
        var first = new Hello2();
        string logged = null;
        first.Done += (m, e) => logged = m.Problem;
        // The fresh folder holds no device ID yet, so this call makes a GUID and reports it
        // through Done as the Problem text.
        string id = first.GenerateDeviceID();
        Assert.True(Guid.TryParse(id, out _), id);
        Assert.Equal(id, logged);
        // A second Hello2 and a new Hello's ClientDeviceID both read back the stored ID instead of
        // making another one.
        Assert.Equal(id, new Hello2().GenerateDeviceID());
        Assert.Equal(id, new Hello().ClientDeviceID);
    }

    [Fact]
    public void AccessPhraseChecksRefuseAnyOtherPhrase()
    {
        var key = new Hello2();
        // A phrase other than the accepted one gets empty strings from GetKey and NewGuid and
        // false from IsOnline.
        Assert.Equal("", key.GetKey("some phrase"));
        Assert.Equal("", key.NewGuid("some phrase"));
        Assert.False(key.IsOnline("some phrase"));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void RequestsAreLoggedOnlyWhenEventsLogIsOn(bool eventsLog, int lines)
    {
        var hello = new Hello { EventsLog = eventsLog };
        string problem = null;
        hello.Done += (m, e) => problem = m.Problem;
        // Even with no server address set, NewToken raises Done with a Problem naming the swap.
        // With EventsLog on, that text is MTD.log's only line; with it off, the log stays absent
        // or empty. The fresh folder makes the line count exact.
        hello.NewToken("refresh");
        Assert.EndsWith(" : Swap RefreshToken for access token", problem);
        string log = Path.Combine(folder, "MTD.log");
        Assert.Equal(lines, File.Exists(log) ? File.ReadAllLines(log).Length : 0);
        if (lines > 0) Assert.Equal(problem, File.ReadAllLines(log)[0]);
    }

    [Fact]
    public void GetRequestCarriesTheFraudPreventionHeaders()
    {
        // Known text goes on the clipboard so the last assert can show that building the request
        // leaves it unchanged.
        System.Windows.Forms.Clipboard.SetText("the user's text");
        var request = new requestBroker<httpGet> { baseUri = "http://localhost/", endPoint = "test/fraud-prevention-headers/validate",
            queryString = "?a=1", token = "tok", screenResolution = "width=1920&height=1080", windowSize = "width=800&height=600",
            license = "L1", productVersion = "2.0", clientDeviceID = "dev-1" }.GetRequest();
        Assert.Equal("GET", request.Method);
        Assert.Equal("http://localhost/test/fraud-prevention-headers/validate?a=1", request.RequestUri.ToString());
        var h = request.Headers;
        Assert.Equal("Bearer tok", h["Authorization"]);
        Assert.Equal("DESKTOP_APP_DIRECT", h["Gov-Client-Connection-Method"]);
        Assert.Equal("dev-1", h["Gov-Client-Device-ID"]);
        // Values taken from this machine can only be checked by their shape.
        Assert.Equal("os=" + Uri.EscapeDataString(Environment.UserName), h["Gov-Client-User-IDs"]);
        Assert.Matches(@"^UTC[+-]\d\d:\d\d$", h["Gov-Client-Timezone"]);
        Assert.Matches(@"^width=1920&height=1080&scaling-factor=[\d.]+&colour-depth=\d+$", h["Gov-Client-Screens"]);
        Assert.Equal("width=800&height=600", h["Gov-Client-Window-Size"]);
        Assert.Matches(@"^[^/ ]+/[\d.]+ \([^/ ]*/[^/ ]*\)$", h["Gov-Client-User-Agent"]);
        Assert.Equal("2.0", h["Gov-Vendor-Version"]);
        // The given license L1 gets the fixed, URL-encoded product key shown.
        Assert.Equal("Jallevo%20Business%20Manager=L1", h["Gov-Vendor-License-IDs"]);
        // Lower-case hex pairs joined by %3A, the encoded colon, with addresses separated by
        // commas; an empty value also matches.
        Assert.Matches(@"^([0-9a-f]{2}(%3A[0-9a-f]{2}){5}(,|$))*$", h["Gov-Client-Mac-Addresses"]);
        Assert.NotNull(h["Gov-Client-Local-IPs"]);
        Assert.Equal("the user's text", System.Windows.Forms.Clipboard.GetText());
    }
}
