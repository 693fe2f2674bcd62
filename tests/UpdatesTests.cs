/*
 * Starts one UpdateService for the whole class from a data.xml holding a customer record and
 * product 7 with a random installer. The tests call the Updates client against it and check the
 * handshake, installer hash, version XML, access refusal and call failure, and that the Hello
 * client reaches the same service.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Jallevo.HMRC.MTD;
using Jallevo.ZenlaNia.SoftwareUpdates;
using Stubs;
using Xunit;

public class UpdatesTests : IClassFixture<UpdatesTests.Server>
{
    public class Server
    {
        public readonly UpdateService Service;
        /// <summary>
        /// A fresh GUID's bytes make the installer content unique per run, so the hash check can't
        /// pass by chance.
        /// </summary>
        public readonly byte[] Installer = Guid.NewGuid().ToByteArray();

        public Server()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "setup.exe"), Installer);
            File.WriteAllText(Path.Combine(folder, "data.xml"), "<updates><customer user='ann' password='pw' account='1001'/>"
                + "<product id='7' code='ZN7' version='2.1.0' released='2024-03-01' installer='" + Path.Combine(folder, "setup.exe") + "'/></updates>");
            Service = new UpdateService(Path.Combine(folder, "data.xml"));
            Service.Start(0);
        }
    }

    readonly Server server;

    public UpdatesTests(Server server) { this.server = server; }

    Updates Updates(string password = "pw", string url = null)
    {
        var updates = new Updates();
        // Unless url is given, the client points at the stub's ProductReleaseDetails.asmx. The
        // user, password, account 1001 and product 7 match data.xml, so only the password argument
        // changes the outcome.
        updates.Customer.ServicesURL = url ?? server.Service.Address + "ProductReleaseDetails.asmx";
        updates.Customer.UserName = "ann";
        updates.Customer.Password = password;
        updates.Customer.CustNo = 1001;
        updates.Product.ID = 7;
        return updates;
    }

    [Fact]
    public void HandshakeIsAccepted() => Assert.Equal("OK", Updates().GetServerHandShake());

    [Fact]
    public void InstallerHashIsTheFilesMd5()
    {
        // Lowercase hex of the MD5 without dashes is the form the client is expected to return.
        string md5 = BitConverter.ToString(MD5.Create().ComputeHash(server.Installer)).Replace("-", "").ToLower();
        Assert.Equal(md5, Updates().GetInstallerFileHash());
    }

    [Fact]
    public void CurrentVersionHoldsTheRelease()
    {
        string xml = Updates().GetCurrentVersion();
        Assert.Contains(">2.1.0</Version>", xml);
        Assert.Contains(">ZN7</ProductCode>", xml);
    }

    [Fact]
    public void WrongPasswordIsRefused() => Assert.Contains("Access denied", Updates("wrong").GetCurrentVersion());

    [Fact]
    public void NoServiceGivesTheCallFailure()
    {
        // With nothing listening, the client is expected to answer with an error string instead of
        // throwing.
        Assert.StartsWith("Couldn't make the web service call", Updates(url: "http://127.0.0.1:" + StubService.FreePort() + "/").GetServerHandShake());
    }

    // Part 002's Hello reaches the same service through part 001; both share ServiceAssist's
    // user and password, so this runs in this class, one test after another.
    [Fact]
    public void HelloCurrentVersionComesThroughPart001()
    {
        var updates = Updates();
        var hello = new Hello { Customer = updates.Customer, Product = updates.Product };
        Assert.Contains(">2.1.0</Version>", hello.GetCurrentVersion());
    }
}
