/*
 * COM entry point: a client sets the Customer and Product properties, then calls one of the three
 * methods, each of which reads those values at that moment and hands them to Software.
 */
using System;
using System.Runtime.InteropServices;//COM interop
using System.Security.Permissions;

namespace Jallevo.ZenlaNia.SoftwareUpdates { 
    
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7EC60710-8000-45AF-8FFF-E7DC87B56907")]
    [ProgId("ZenlaNia.SoftwareUpdates")]
    public class Updates
    {
        public Customer Customer { get; set; }

        public Product Product { get; set; }

        Software Software { get; set; }

        /// <summary>
        /// Both data objects start filled, so the methods work before the client assigns anything;
        /// setting either one to null makes the methods throw.
        /// </summary>
        public Updates()
        {
            Customer = new Customer();
            Product = new Product();
            Software = new Software();
        }

        public string GetServerHandShake()
        {
            return Software.GetServerHandShake(Customer.UserName, Product.ID, Customer.ServicesURL, Customer.Password, Customer.CustNo);
        }

        public string GetInstallerFileHash()
        {
            return Software.GetInstallerFileHash(Customer.UserName, Product.ID, Customer.ServicesURL, Customer.Password, Customer.CustNo);
        }

        public string GetCurrentVersion()
        {
            return Software.GetVersion(Customer.UserName, Product.ID, Customer.ServicesURL, Customer.Password, Customer.CustNo);
        }
    }
}
