/*
 * Holds the caller's login name, password, customer number and web service address as plain
 * COM-visible properties, with no checks; Updates reads them on each call and passes them down to
 * the service wrappers.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Jallevo.ZenlaNia.SoftwareUpdates
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Customer
    {
        private string username = "";
        private string pw = "";
        /// <summary>
        /// Default service address, used unless the caller sets ServicesURL; each wrapper assigns
        /// it to the proxy's Url before any request.
        /// </summary>
        private string servicesURL = "http://mediaservices.example/Switchboard.asmx?wsdl";
        private int custno;

        public int CustNo { get { return custno; } set { custno = value; } }

        public string UserName
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }

        }

        public string ServicesURL
        {
            get
            {
                return servicesURL;
            }
            set
            {
                servicesURL = value;
            }
        }

        public string Password
        {
            get
            {
                return pw;
            }
            set
            {
                pw = value;
            }
        }
    }
}
