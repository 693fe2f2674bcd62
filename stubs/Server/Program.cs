// Stand-in server program: starts one of the stand-in services on a loopback port and serves
// until it is stopped. Usage: StubServer.exe <service> <port> [the service's arguments]
using System;
using System.Threading;

namespace Stubs
{
    static class Program
    {
        static int Main(string[] args)
        {
            StubService service;
            switch (args.Length > 1 ? args[0] : "")
            {
                case "updates": service = new UpdateService(args[2]); break;
                case "hmrc": service = new HmrcService(args[2], args[3], args[4]); break;
                case "transfer": service = new TransferService(args[2]); break;
                default:
                    Console.WriteLine("StubServer.exe <service> <port> [arguments]; see README.md");
                    return 1;
            }
            service.Start(int.Parse(args[1]));
            Console.WriteLine(args[0] + " listening at " + service.Address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
