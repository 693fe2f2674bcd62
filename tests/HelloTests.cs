/*
 * Drives the Hello client against one HmrcService started on a free loopback port and shared by
 * every test in the class: token exchange and refresh, the hello calls, VAT obligations and
 * returns, test users and self-assessment businesses. Calls that report through the
 * OperationCompleted event are turned by Completed into a message of the form "status : operation
 * : text", where these tests expect 1 for success and 0 for failure, and operation 1 for the code
 * exchange, 2 for a refresh, 10 for a posted return and so on. Answers that land in GetCompany
 * instead are polled with Until. Each test builds its own client, and User() first completes a
 * code exchange so the client holds an access token.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Jallevo.HMRC.MTD;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

// Each Hello reads the stored device ID, so these tests share the collection of MTDEventListener.Folder.
[Collection("MTD folder")]
public class HelloTests : IClassFixture<HelloTests.Server>
{
    /// <summary>
    /// Class fixture: xUnit builds it once for the class and hands it to each test's constructor,
    /// so all tests use the same running stub; Start(0) takes a free port, and the tests reach it
    /// through Service.Address.
    /// </summary>
    public class Server
    {
        public readonly HmrcService Service = new HmrcService("client-1", "secret-1", "server-1");
        public Server() { Service.Start(0); }
    }

    /// <summary>
    /// A return whose sums hold: totalVatDue 100.5 is vatDueSales 100.5 plus vatDueAcquisitions 0,
    /// and netVatDue 60.5 is 100.5 less vatReclaimedCurrPeriod 40. The posting test breaks the
    /// first sum to get a refusal.
    /// </summary>
    const string Return = "{\"periodKey\":\"18A1\",\"vatDueSales\":100.5,\"vatDueAcquisitions\":0,\"totalVatDue\":100.5,\"vatReclaimedCurrPeriod\":40,"
        + "\"netVatDue\":60.5,\"totalValueSalesExVAT\":500,\"totalValuePurchasesExVAT\":200,\"totalValueGoodsSuppliedExVAT\":0,\"totalAcquisitionsExVAT\":0,\"finalised\":true}";
    static readonly Random random = new Random();
    readonly Server server;

    public HelloTests(Server server) { this.server = server; }

    /// <summary>
    /// A new client for the shared stub, with a random nine-digit VRN (Next's upper bound is
    /// exclusive, so 100000000 to 999999998) and an NI number of the form AA, six digits, A.
    /// </summary>
    Hello Hello() => new Hello { BaseUri = server.Service.Address, ClientID = "client-1", ClientSecret = "secret-1", ServerToken = "server-1",
        Vrn = random.Next(100000000, 999999999).ToString(), Ni = "AA" + random.Next(100000, 999999) + "A" };

    // Runs a job and gives the OperationCompleted message it reports.
    static string Completed(Hello hello, Action job)
    {
        // TrySetResult keeps only the first message, so a second report during the same job does
        // not throw.
        var message = new TaskCompletionSource<string>();
        Hello.OperationCompletedDelegate handler = m => message.TrySetResult(m);
        // Subscribed before the job runs, so a report raised during job() is not missed. The
        // finally removes the handler, so a later Completed on the same client sees only its own
        // message.
        hello.OperationCompleted += handler;
        try
        {
            job();
            // Waits at most 30 seconds, so a job that never raises OperationCompleted fails the
            // test here instead of hanging.
            Assert.True(message.Task.Wait(30000), "no OperationCompleted");
            return message.Task.Result;
        }
        finally { hello.OperationCompleted -= handler; }
    }

    // The code exchange as a caller does it: the authorize page, opened as a browser would, shows the code.
    static string Exchange(Hello hello)
    {
        string page = new WebClient().DownloadString(hello.ZxswiTqc());
        // If the page has no such element, Groups[1].Value is empty and SetCode gets an empty
        // code.
        string code = Regex.Match(page, "<p id=\"code\">([^<]+)</p>").Groups[1].Value;
        return Completed(hello, () => hello.SetCode(code));
    }

    Hello User()
    {
        var hello = Hello();
        // A successful exchange reports "1 : 1 : " followed by the access token.
        Assert.StartsWith("1 : 1 : ", Exchange(hello));
        return hello;
    }

    static string Until(Func<string> read)
    {
        // Polls up to 600 times at 50 ms, about 30 seconds. It then returns one last read, which
        // is still empty if nothing arrived, so the caller's assert fails on it.
        for (int i = 0; i < 600 && string.IsNullOrEmpty(read()); i++) Thread.Sleep(50);
        return read();
    }

    [Fact]
    public void CodeExchangeAndRefreshGiveTokens()
    {
        var hello = Hello();
        string message = Exchange(hello);
        Assert.Equal("1 : 1 : " + hello.GetAccessToken(), message);
        Assert.Equal("14400", hello.GetExpiresIn());
        string first = hello.GetAccessToken(), refresh = hello.GetFreshToken();
        // NewToken swaps the refresh token from the exchange, reports operation 2 and leaves a
        // different access token.
        message = Completed(hello, () => hello.NewToken(refresh));
        Assert.Equal("1 : 2 : " + hello.GetAccessToken(), message);
        Assert.NotEqual(first, hello.GetAccessToken());
        Assert.StartsWith("1 : 2 : ", Completed(hello, () => hello.RefreshToken()));
        var none = new Hello();
        // A client with nothing set reports failure under operation 2, with error 1001 for the
        // client ID.
        Assert.Equal("0 : 2 : Error 1001 - Client ID is not valid", Completed(none, () => none.RefreshToken()));
        // FreePort gives a loopback port where nothing listened when probed, so the exchange can't
        // connect and reports "0 : 1".
        var offline = new Hello { BaseUri = "http://127.0.0.1:" + StubService.FreePort() + "/" };
        Assert.StartsWith("0 : 1 : ", Completed(offline, () => offline.SetCode("code")));
    }

    [Fact]
    public void HellosAnswer()
    {
        var hello = User();
        // HelloWorld and HelloApp return their text directly. HelloUser leaves its answer in
        // GetCompany, so that answer is polled.
        Assert.Equal("Hello World", hello.HelloWorld());
        Assert.Equal("Hello Application", hello.HelloApp());
        hello.HelloUser();
        Assert.Equal("Hello User", Until(hello.GetCompany));
    }

    [Fact]
    public void WrongTokenIsRefused()
    {
        var hello = Hello();
        // The stub refuses a made-up token: HelloUser leaves text with the 401 status, and
        // VatObligations reports failure under operation 20.
        hello.SetAccessToken("wrong");
        hello.HelloUser();
        Assert.Contains("(401)", Until(hello.GetCompany));
        string message = Completed(hello, () => hello.VatObligations());
        Assert.StartsWith("0 : 20 : ", message);
        Assert.Contains("INVALID_CREDENTIALS", message);
    }

    [Fact]
    public void ValidateHeadersChecksTheFraudPreventionHeaders()
    {
        var hello = Hello();
        hello.ClientDeviceID = Guid.NewGuid().ToString();
        hello.ScreenResolution = "width=1920&height=1080";
        hello.WindowSize = "width=800&height=600";
        hello.License = "L-1";
        hello.ProductVersion = "Jallevo%20Business%20Manager=2.0";
        // Only the headers the caller gives are checked: the others come from this machine.
        string message = hello.ValidateHeaders();
        Assert.StartsWith("1 : 200 : {\"code\":", message);
        // The reply must not name any of the headers set above.
        foreach (string header in new[] { "device-id", "screens", "window-size", "vendor-version", "license-ids" })
            Assert.DoesNotContain(header, message);
    }

    [Fact]
    public void VatObligationsListTheQuarters()
    {
        var hello = User();
        string message = Completed(hello, () => hello.VatObligations());
        Assert.StartsWith("1 : 20 : ", message);
        // The obligations list must hold period 18A3 with status O.
        Assert.Contains("\"status\":\"O\",\"periodKey\":\"18A3\"", message);
    }

    [Fact]
    public void PostedReturnIsReceiptedViewedAndOwed()
    {
        var hello = User();
        // totalVatDue 90 no longer equals 100.5 plus 0, so the post is refused with
        // VAT_TOTAL_VALUE and the receipt ID stays empty.
        hello.VatData = Return.Replace("\"totalVatDue\":100.5", "\"totalVatDue\":90");
        Assert.Contains("VAT_TOTAL_VALUE", Completed(hello, () => hello.PostVATReturn()));
        Assert.Equal("", hello.VatGetHeaderReceiptID());

        hello.VatData = Return;
        // receipt is set inside the job, which runs before Completed returns, so it holds
        // PostVATReturn's reply by the time message is compared. The success report carries that
        // same text under operation 10.
        string receipt = "", message = Completed(hello, () => receipt = hello.PostVATReturn());
        Assert.Equal("1 : 10 : " + receipt, message);
        Assert.Contains("formBundleNumber", receipt);
        Assert.True(Guid.TryParse(hello.VatGetHeaderReceiptID(), out _));
        Assert.True(Guid.TryParse(hello.VatGetHeaderCorrelationID(), out _));
        Assert.NotEqual("", hello.Receipt_Timestamp);

        // Views the posted return by its period key under operation 30; CheckLiabilities under
        // operation 50 owes the same 60.5 as netVatDue.
        hello.PeriodKey = "18A1";
        string view = Completed(hello, () => hello.ViewVATReturn());
        Assert.StartsWith("1 : 30 : ", view);
        Assert.Contains("\"netVatDue\":60.5", view);
        string owed = Completed(hello, () => hello.CheckLiabilities());
        Assert.StartsWith("1 : 50 : ", owed);
        Assert.Contains("\"originalAmount\":60.5", owed);
    }

    [Fact]
    public void TestUsersAreCreated()
    {
        var hello = Hello();
        // Called before the create calls. Each create call returns the stub's JSON for the new
        // user, agent or organisation, and NewOrganisation takes the path and body directly.
        hello.RequestDataServices();
        Assert.Contains("\"nino\":", hello.CreateUser());
        Assert.Contains("\"agentServicesAccountNumber\":", hello.CreateAgent());
        Assert.Contains("\"vrn\":", hello.CreateOrganisation());
        Assert.Contains("\"eoriNumber\":", hello.NewOrganisation("create-test-user/individuals", "{\"serviceNames\":[\"customs-services\"]}"));
    }

    [Fact]
    public void SelfAssessmentBusinessIsCreatedListedAndUpdated()
    {
        var hello = User();
        // An Empid of "none" names no business, so the update gives "not updated"; a null Ni does
        // the same after a real business exists.
        hello.Empid = "none";
        Assert.Equal("not updated", hello.UpdateaSABusiness());
        hello.Empid = (string)JObject.Parse(hello.CreateSABusiness())["id"];
        string ni = hello.Ni;
        hello.Ni = null;
        Assert.Equal("not updated", hello.UpdateaSABusiness());
        hello.Ni = ni;
        Assert.Contains(hello.Empid, Completed(hello, () => hello.ListSABusiness()));
        // Before the update the business shows "Example Unlimited."; afterwards it shows the name
        // the update sent.
        Assert.Contains("Example Unlimited.", Completed(hello, () => hello.GetaSABusiness()));
        Assert.Equal("updated", hello.UpdateaSABusiness());
        Assert.Contains("Jallevo Ltd.", Completed(hello, () => hello.GetaSABusiness()));
    }

    [Fact]
    public void SelfEmploymentPeriodsAreFiledAndUpdated()
    {
        var hello = User();
        hello.RequestDataServices();
        hello.Empid = (string)JObject.Parse(hello.CreateSABusiness())["id"];
        hello.CreateSEUpdatePeriods();
        // CreateSEUpdatePeriods leaves its reply in GetCompany, and that reply's id is the new
        // period's ID.
        hello.PeriodId = (string)JObject.Parse(hello.GetCompany())["id"];
        Assert.Contains(hello.PeriodId, Completed(hello, () => hello.GetBusinessPeriods()));
        Assert.Contains("\"turnover\":{\"amount\":100.25}", Completed(hello, () => hello.GetAselfEmploymentUpdatePeriod()));
        // Changes the data the update sends, with turnover 2000.5 in place of the 100.25 created
        // above, so the next read must show the new figure.
        hello.DataServices.SelfAssessment.SelfEmployment = "{\"incomes\":{\"turnover\":{\"amount\":2000.5}}}";
        hello.UpdateEUpdatePeriods();
        Assert.Contains("2000.5", Completed(hello, () => hello.GetAselfEmploymentUpdatePeriod()));
        Assert.Contains("\"met\":true", Completed(hello, () => hello.GetBusinessObligations()));
        // The annual summary must be an empty JSON object at the end of the report.
        Assert.EndsWith(" : {}", Completed(hello, () => hello.GetASelfEmploymentAnnualSummary()));
    }
}
