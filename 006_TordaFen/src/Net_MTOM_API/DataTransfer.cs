// Net_MTOM_API: the transfer service's client, what the sender and the receiver share. Each call is
// a POST to <address><action>?<fields>; a block travels as the raw body. The service answers with
// the result, or with an error status and its reason as text.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Net_MTOM_API
{
    public abstract class DataTransfer : BackgroundWorker
    {
        private int _nReported, _nHandled;
        private string _sURI = TordaFen.Properties.Settings.Default.TordaFen_Net_MTOM_API_DataTransfer;
        // Chooses the block size from the file's size; otherwise blocks are 64 KB.
        public bool _AutoSetMTOMBlockSize;
        // The remote folder, e.g. "C_123\P_AB\S_Main\S_2".
        public string _Location = "";
        // After the transfer, compares the service's hash of its file with the local file's hash.
        public bool _PostTransferHashVerification;

        // Takes an absolute http(s) address of the transfer service; anything else leaves the
        // address as it is, returns false and appends the reason to sErrors.
        public bool ChangeURI(string sURI, ref string sErrors)
        {
            if (Uri.TryCreate(sURI, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                this._sURI = uri.AbsoluteUri.TrimEnd('/') + "/";
                return true;
            }
            sErrors = sErrors + "Not an absolute http address!#" + sURI + "#";
            return false;
        }

        // sNames names the values, separated by spaces.
        protected byte[] Call(string sAction, byte[] body, string sNames, params string[] values)
        {
            StringBuilder url = new StringBuilder(this._sURI + sAction);
            string[] names = sNames.Split(' ');
            for (int i = 0; i < names.Length; i++)
            {
                url.Append(i == 0 ? '?' : '&').Append(names[i]).Append('=').Append(Uri.EscapeDataString(values[i] ?? ""));
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    return client.UploadData(url.ToString(), body ?? new byte[0]);
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    throw new InvalidOperationException(reader.ReadToEnd(), ex);
                }
            }
        }

        // A registration call: true, or false with the service's reason appended to sErrors.
        protected bool Register(ref string sErrors, string sAction, string sNames, params string[] values)
        {
            try
            {
                Call(sAction, null, sNames, values);
                return true;
            }
            catch (Exception ex)
            {
                sErrors = sErrors + ex.Message + "#";
                return false;
            }
        }

        // The stored file's length and hash (in CalculateFileSerialNumber's format).
        protected string[] Stat(string sName)
        {
            return Encoding.UTF8.GetString(Call("stat", null, "location name", this._Location, sName)).Split(' ');
        }

        protected int BlockSize(long nFileSize)
        {
            return this._AutoSetMTOMBlockSize ? (int)Math.Max(16384, Math.Min(nFileSize / 20, 1048576)) : 65536;
        }

        // Reports progress and waits (at most 5 seconds) until the handlers have run: without a
        // synchronization context they run on pool threads, and would otherwise overlap each other
        // and the completion handler, out of order, and lose status-file lines.
        protected void Progress(string sVerb, long nDone, long nLength)
        {
            int nReport = ++this._nReported;
            this.ReportProgress((int)(nDone * 100 / nLength), sVerb + " " + nDone + " of " + nLength + " bytes");
            SpinWait.SpinUntil(() => Volatile.Read(ref this._nHandled) >= nReport, 5000);
        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
            Interlocked.Increment(ref this._nHandled);
        }

        protected void Verify(string sName, string sLocalHash)
        {
            string sRemoteHash = this._PostTransferHashVerification ? this.Stat(sName)[1] : sLocalHash;
            if (sRemoteHash != sLocalHash)
            {
                throw new InvalidDataException("Hash mismatch: service " + sRemoteHash + ", local " + sLocalHash);
            }
        }
    }
}
