/*
 * Internal layer between the COM-facing Updates class and the three service wrappers: each public
 * method forwards to a private helper, which creates a fresh wrapper and returns its string result
 * unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Security.Permissions;


namespace Jallevo.ZenlaNia.SoftwareUpdates { 
    internal class Software 
    {       
        #region Actual Code
        /// <summary>
        /// Takes the user first, while each wrapper's Fetch takes the product first; the private
        /// helpers do the reordering, so a change to either signature must keep the two in step.
        /// </summary>
        internal string GetVersion(string userid, int productid, string url, string pw, int accono)
        {
            return getVersionInfo(userid , productid , url , pw, accono );
        }

        internal string GetServerHandShake(string userid, int productid, string url, string pw, int accono)
        {
            return getServerHandShake(userid, productid, url, pw, accono);
        }

        internal string GetInstallerFileHash(string userid, int productid, string url, string pw, int accono)
        {
            return getInstallerFileHash(userid, productid, url, pw, accono);
        }

        private void logErrormsg(string msg)
        {
        }

        /// <summary>
        /// A new ServerHandshake per call means no proxy or token is reused between calls.
        /// </summary>
        private string getServerHandShake(string user , int product , string url , string pw , int accono)
        {
            ServerHandshake shake = new ServerHandshake();
            return shake.Fetch(product, url, user, pw, accono);
        }

        private string getInstallerFileHash(string user, int product, string url, string pw, int accono)
        {
            FetchInstaller fetchinstaller = new FetchInstaller();
            return fetchinstaller.Fetch(product, url, user, pw, accono);
        }

        private string getVersionInfo(string user, int product, string url, string pw, int accono)
        {
            FetchVersionInfo fetchVersionInfo = new FetchVersionInfo();
            return fetchVersionInfo.Fetch(product, url, user, pw , accono);
        }

        private string getInstaller(string user, int product, string url, string pw, int accono , string path)
        {
            FetchVersionInfo fetchVersionInfo = new FetchVersionInfo();
            return fetchVersionInfo.Fetch(product, url, user, pw, accono);
        }

        /// <summary>
        /// Same digest as ServiceAssist.Hash: ASCII bytes, so any non-ASCII character is encoded as
        /// '?', then MD5 as lowercase hex.
        /// </summary>
        string Hash(string ToHash)
        {
            System.Text.Encoder enc = System.Text.Encoding.ASCII.GetEncoder();
            byte[] md5buffer = new Byte[ToHash.Length];
            enc.GetBytes(ToHash.ToCharArray(), 0, ToHash.Length, md5buffer, 0, true);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(md5buffer);
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
        #endregion
    }
}
