using System;
using System.Collections.Concurrent;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

static partial class Program
{
    static readonly BlockingCollection<string> completed = new BlockingCollection<string>();

    // Examples.exe hmrc <baseUri> <clientId> <clientSecret> <serverToken>
    // The hello calls, a test organisation, then a VAT return posted and viewed for its VRN with an
    // access token from the code exchange.
    static void Hmrc(string[] args)
    {
        dynamic hello = Create("Jallevo.MTD2018");
        hello.BaseUri = args[0];
        hello.ClientID = args[1];
        hello.ClientSecret = args[2];
        hello.ServerToken = args[3];
        hello.EventsLog = true; // requests and answers go to MTD.log in LocalApplicationData/Jallevo/MTD
        // dynamic can't add a handler to OperationCompleted (a lambda has no delegate type, and the
        // event's delegate type is hidden from COM), so the handler is made for the event's type.
        EventInfo ev = ((object)hello).GetType().GetEvent("OperationCompleted");
        ev.AddEventHandler(hello, Delegate.CreateDelegate(ev.EventHandlerType, completed, typeof(BlockingCollection<string>).GetMethod("Add", new[] { typeof(string) })));

        Console.WriteLine("HelloWorld: " + hello.HelloWorld());
        Console.WriteLine("HelloApp: " + hello.HelloApp());
        hello.RequestDataServices();
        string organisation = hello.CreateOrganisation();
        Console.WriteLine("CreateOrganisation: " + organisation);

        // The authorize page, opened as a browser would, shows the code for an out-of-band redirect.
        string page = new WebClient().DownloadString((string)hello.ZxswiTqc());
        hello.SetCode(Regex.Match(page, "<p id=\"code\">([^<]+)</p>").Groups[1].Value);
        Completed();
        hello.HelloUser();
        for (int i = 0; i < 100 && hello.GetCompany() == ""; i++) Thread.Sleep(100);
        Console.WriteLine("HelloUser: " + hello.GetCompany());

        hello.Vrn = Regex.Match(organisation, "\"vrn\":\"(\\d+)\"").Groups[1].Value;
        hello.VatData = "{\"periodKey\":\"18A1\",\"vatDueSales\":100.5,\"vatDueAcquisitions\":0,\"totalVatDue\":100.5,\"vatReclaimedCurrPeriod\":40,\"netVatDue\":60.5,"
            + "\"totalValueSalesExVAT\":500,\"totalValuePurchasesExVAT\":200,\"totalValueGoodsSuppliedExVAT\":0,\"totalAcquisitionsExVAT\":0,\"finalised\":true}";
        Console.WriteLine("PostVATReturn: " + hello.PostVATReturn());
        Completed();
        Console.WriteLine("Receipt-ID: " + hello.VatGetHeaderReceiptID() + ", X-CorrelationId: " + hello.VatGetHeaderCorrelationID());
        hello.PeriodKey = "18A1";
        hello.ViewVATReturn();
        Completed();
        Console.WriteLine("ValidateHeaders: " + hello.ValidateHeaders());

        // A self-employment business for a test individual, and a period of its figures.
        hello.Ni = Regex.Match((string)hello.CreateUser(), "\"nino\":\"(\\w+)\"").Groups[1].Value;
        hello.Empid = Regex.Match((string)hello.CreateSABusiness(), "\"id\":\"(\\w+)\"").Groups[1].Value;
        hello.ListSABusiness();
        Completed();
        hello.CreateSEUpdatePeriods();
        Console.WriteLine("CreateSEUpdatePeriods: " + hello.GetCompany());
        hello.GetBusinessPeriods();
        Completed();

        // Hello.GetCurrentVersion goes through part 001: [<updatesUrl> <user> <password> <account> <productId>]
        if (args.Length > 8)
        {
            hello.Customer = new Jallevo.ZenlaNia.SoftwareUpdates.Customer { ServicesURL = args[4], UserName = args[5], Password = args[6], CustNo = int.Parse(args[7]) };
            hello.Product = new Jallevo.ZenlaNia.SoftwareUpdates.Product { ID = int.Parse(args[8]) };
            Console.WriteLine("GetCurrentVersion: " + hello.GetCurrentVersion());
        }
    }

    // Examples.exe mtd <figures.xml> <vatreturn.xml>: the jobs that need no server.
    static void Mtd(string[] args)
    {
        dynamic hello = Create("Jallevo.MTD2018");
        Console.WriteLine("ValidJson: " + hello.ValidJson());
        hello.RequestDataServices();
        hello.DataServices.sourceFile = args[0];
        Console.WriteLine("ReadFromFile: " + hello.DataServices.ReadFromFile() + ", Inspect: " + hello.DataServices.Inspect());
        hello.DataServices.VatDataService.sourceFile = args[1];
        Console.WriteLine("VatDataService.GetData: " + hello.DataServices.VatDataService.GetData());
        dynamic key = Create("Jallevo.MTD2018.Key");
        Console.WriteLine("IsJson: " + key.IsJson(hello.ValidJson()) + ", GenerateDeviceID: " + key.GenerateDeviceID());
        Console.WriteLine("GetKey with another phrase: '" + key.GetKey("another phrase") + "'");
    }

    static void Completed()
    {
        string message;
        Console.WriteLine("OperationCompleted: " + (completed.TryTake(out message, 30000) ? message : "(none within 30 s)"));
    }
}
