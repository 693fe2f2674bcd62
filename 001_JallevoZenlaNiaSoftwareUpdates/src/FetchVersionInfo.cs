/*
 * Fetches a product's release details the same way the hash and handshake wrappers do, token first
 * and then a keyed call, and returns them serialized to XML text by StringfyObject.
 */
using System;
using Jallevo.ZenlaNia.SoftwareUpdates.uk.co.jallevo.softwareupdates;

namespace Jallevo.ZenlaNia.SoftwareUpdates { 
    
    // incoming class library which gets the version details

    class FetchVersionInfo
    {
        public string Fetch(int productid, string url, string username, string password, int accno)
        {
            try
            {
                object result = new object();
                ProductReleaseDetails pd = new ProductReleaseDetails();
                pd.Url = url;                           
                ServiceAssist serviceassist = new ServiceAssist(username , password);                
                string usertoken = pd.GetToken();
                if (usertoken.Trim().Length > 0)
                {
                    result = pd.GetReleaseDetails(productid, serviceassist.GetKey(usertoken), serviceassist.GetServiceName(), accno);
                }
                else
                    return "Server OFFLINE";

                // If the service returned null, Stringfy yields an empty string rather than an
                // error message.
                StringfyObject stringfyObject = new StringfyObject();
                                
                return stringfyObject.Stringfy(result);

            }

            catch (Exception ex)
            {
                // Unlike the sibling wrappers, other failures return the full exception text
                // including the stack trace, not just the message.
                return ex.ToString().Contains("actively refused") ? "Web Service failure: Server OFFLINE or connection related problem" : ex.ToString();
                
            }


        }
    }
}
