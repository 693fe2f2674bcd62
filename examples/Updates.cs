using System;

static partial class Program
{
    // Examples.exe updates <url> <user> <password> <account> <productId>
    static void Updates(string[] args)
    {
        dynamic updates = Create("ZenlaNia.SoftwareUpdates");
        updates.Customer.ServicesURL = args[0];
        updates.Customer.UserName = args[1];
        updates.Customer.Password = args[2];
        updates.Customer.CustNo = int.Parse(args[3]);
        updates.Product.ID = int.Parse(args[4]);
        Console.WriteLine("GetServerHandShake: " + updates.GetServerHandShake());
        Console.WriteLine("GetInstallerFileHash: " + updates.GetInstallerFileHash());
        Console.WriteLine("GetCurrentVersion: " + updates.GetCurrentVersion());
    }
}
