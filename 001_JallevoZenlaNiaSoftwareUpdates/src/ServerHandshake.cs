/*
 * Performs the handshake call against the service: it sets the proxy address, builds the key from
 * the username, password and a freshly fetched token, and returns whatever string the server's
 * Handshake reply holds.
 */
using System;
using Jallevo.ZenlaNia.SoftwareUpdates.uk.co.jallevo.softwareupdates;

namespace Jallevo.ZenlaNia.SoftwareUpdates { 
    
       // incoming class library which performs a handshake with the server. 
        
    class ServerHandshake
    {
        public string Fetch(int productid, string url, string username, string password, int accno)
        {
            try
            {
                ProductReleaseDetails pd = new ProductReleaseDetails();
                pd.Url = url;               
                ServiceAssist serviceassist = new ServiceAssist(username , password);                
                string usertoken = pd.GetToken();
                // A blank or whitespace token counts as the server being offline, and no keyed
                // call is made.
                if (usertoken.Trim().Length > 0)
                {
                    return pd.Handshake(productid, serviceassist.GetKey(usertoken), serviceassist.GetServiceName(), accno);
                }
                else
                    return "Server OFFLINE";

            }

            catch (Exception ex)
            {
               
                // ToString includes inner exceptions, so a refused connection wrapped deeper still
                // gets the offline message.
                return ex.ToString().Contains("actively refused") ? "Web Service failure: Server OFFLINE or connection related problem" : "Couldn't make the web service call: " + ex.Message;


            }
        }
    }
}
