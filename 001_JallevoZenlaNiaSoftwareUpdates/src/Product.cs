/*
 * COM-visible holder for a product's numeric ID and code; only ID is read by Updates, which sends
 * it as the product id in every service call.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Jallevo.ZenlaNia.SoftwareUpdates
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Product
    {
        private int id;
        private string productcode = "";

        public int ID { get { return id; } set { id = value; } }

        public string  ProductCode { 
            get {
                return productcode;
            }
            set {
                productcode = value;
            }
        }
    }
}
