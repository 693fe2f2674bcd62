/*
 * Builds the authentication key sent with each service call: an MD5 digest of the upper-cased
 * username, salted password and server token, followed by '|' and the plain username.
 */
using System.Security.Cryptography;
using System;
using System.Text;

namespace Jallevo.ZenlaNia.SoftwareUpdates 
{ 
    class ServiceAssist
    {
        /// <summary>
        /// Static, so every constructor call overwrites the credentials for all instances; GetKey
        /// uses whichever were set last.
        /// </summary>
        static string user = "";
        static string pw = "";

        ServiceAssist() { }

        public ServiceAssist(string username, string password)
        {
            user = username.Trim();            
            pw = user + password.Trim() + "SALT_PLACEHOLDER";

        }

        internal string GetKey(string token)
        {
            string b4hash = user.ToUpper() + "|" + pw + "|" + token;
            return Hash(b4hash) + "|" + user; 
        }

        internal string GetServiceName()
        {
            return "SERVICE_NAME_PLACEHOLDER";
        }

        string Hash(string ToHash)
        {

            System.Text.Encoder enc = Encoding.ASCII.GetEncoder();
            byte[] md5buffer = new Byte[ToHash.Length];
            enc.GetBytes(ToHash.ToCharArray(), 0, ToHash.Length, md5buffer, 0, true);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(md5buffer);
            // Gives 32 lowercase hex digits with the dashes stripped, so "0A-1B" becomes "0a1b".
            return BitConverter.ToString(hash).Replace("-", "").ToLower();

        }

    }
}
