// Stand-in for the product-release web service (ProductReleaseDetails.asmx) that part 001 calls:
// SOAP 1.1, document/literal, namespace http://jallevo.co.uk/; GetToken, Handshake, GetFileHash and
// GetReleaseDetails. Its customers and products come from an XML data file:
// <updates><customer user="ann" password="pw" account="1001"/>
//   <product id="7" code="ZN7" version="2.1.0" released="2024-03-01" installer="/path/setup.exe"/></updates>
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public class UpdateService : StubService
    {
        static readonly XNamespace Ns = "http://jallevo.co.uk/", Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly XElement data;
        readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        public UpdateService(string dataFile) { data = XElement.Load(dataFile); }

        protected override void Handle(HttpListenerContext context)
        {
            object result;
            try
            {
                XElement call = XElement.Parse(ReadBody(context)).Element(Soap + "Body").Elements().First();
                if (call.Name == Ns + "GetToken")
                {
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = true;
                    result = token;
                }
                else
                {
                    XElement product = Check(call);
                    string installer = (string)product.Attribute("installer");
                    switch (call.Name.LocalName)
                    {
                        case "Handshake": result = "OK"; break;
                        case "GetFileHash": result = Md5(File.ReadAllBytes(installer)); break;
                        case "GetReleaseDetails":
                            result = new object[] { new XElement(Ns + "ID", (int)product.Attribute("id")),
                                new XElement(Ns + "ProductCode", (string)product.Attribute("code")),
                                new XElement(Ns + "Version", (string)product.Attribute("version")),
                                new XElement(Ns + "ReleaseDate", (DateTime)product.Attribute("released")) };
                            break;
                        default: throw new InvalidOperationException("Unknown operation " + call.Name.LocalName);
                    }
                }
                string name = call.Name.LocalName;
                Reply(context, 200, new XElement(Ns + (name + "Response"), new XElement(Ns + (name + "Result"), result)));
            }
            catch (Exception e)
            {
                Reply(context, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", e.Message), new XElement("detail")));
            }
        }

        // The key is ServiceAssist's: md5(USER|user+password+salt|token)|user, for a token this service issued.
        XElement Check(XElement call)
        {
            Func<string, string> arg = name => (string)call.Element(Ns + name);
            string[] key = arg("key").Split(new[] { '|' }, 2);
            XElement customer = data.Elements("customer").FirstOrDefault(c => (string)c.Attribute("user") == key.Last());
            string token = tokens.Keys.FirstOrDefault(t => customer != null && key[0] == Md5(Encoding.ASCII.GetBytes(
                key[1].ToUpper() + "|" + key[1] + (string)customer.Attribute("password") + "SALT_PLACEHOLDER" + "|" + t)));
            bool unused;
            if (token == null || !tokens.TryRemove(token, out unused) || arg("accno") != (string)customer.Attribute("account"))
                throw new UnauthorizedAccessException("Access denied: unknown token, user name, password or account number");
            XElement product = data.Elements("product").FirstOrDefault(p => (string)p.Attribute("id") == arg("productId"));
            if (product == null) throw new ArgumentException("Unknown product " + arg("productId"));
            return product;
        }

        static string Md5(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLower();
        }

        static void Reply(HttpListenerContext context, int status, XElement body)
        {
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
            Reply(context, status, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + envelope.ToString(SaveOptions.DisableFormatting));
        }
    }
}
