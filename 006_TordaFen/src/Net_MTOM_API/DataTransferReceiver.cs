// Net_MTOM_API: downloads a backup from the transfer service.
using System.ComponentModel;
using System.IO;

namespace Net_MTOM_API
{
    public class DataTransferReceiver : DataTransfer
    {
        // The serial number the caller expects; MTOM_API compares it with _LocalFileHash.
        public string _CompareFileHash = "";
        public string _sRemoteFileName = "";
        public string _sLocalSaveFolder = "";
        // The saved file's hash, in CalculateFileSerialNumber's format.
        public string _LocalFileHash = "";

        public bool RegistrarCustomerValidate(string uci, string pni, string altpni, string rui, string upi, string svc, string req, string sRecvFilePathName, string sFileSerialNumber,
            string sSlotTagName, string sSlotSequenceNumber, string sSlotUsageName, string sDatasetId, ref string sErrors)
        {
            // Call splits the names at spaces and takes values[i] for each, so these thirteen
            // names and thirteen values must stay in the same order.
            return this.Register(ref sErrors, "validate", "uci pni altpni rui upi svc req name serial tag slot usage dataset",
                uci, pni, altpni, rui, upi, svc, req, sRecvFilePathName, sFileSerialNumber, sSlotTagName, sSlotSequenceNumber, sSlotUsageName, sDatasetId);
        }

        public bool RegistrarCustomerRestore(string uci, string pni, string altpni, string rui, string upi, string svc, string req, string sRecvFileName, string sFileSerialNumber,
            string sSlotSequenceNumber, ref string sErrors)
        {
            return this.Register(ref sErrors, "restore", "uci pni altpni rui upi svc req name serial slot",
                uci, pni, altpni, rui, upi, svc, req, sRecvFileName, sFileSerialNumber, sSlotSequenceNumber);
        }

        // Downloads _sRemoteFileName from _Location into _sLocalSaveFolder from the offset (the
        // argument, a long) in blocks; the result is the saved file's hash.
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            string sPath = Path.Combine(this._sLocalSaveFolder, this._sRemoteFileName);
            // The worker's argument must be a boxed long: 0 starts a fresh download, a larger
            // value resumes after the bytes already saved.
            long nOffset = (long)e.Argument;
            // Stat answers "length hash"; the first part is the size of the service's copy.
            long nLength = long.Parse(this.Stat(this._sRemoteFileName)[0]);
            using (FileStream file = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                int nBlockSize = this.BlockSize(nLength);
                // Cutting the file back to the offset drops any bytes past it from an earlier run,
                // so the saved file ends where the next block is written.
                file.SetLength(nOffset);
                file.Position = nOffset;
                // The offset moves by the bytes received, not the block size; with 100000 bytes
                // and 64 KB blocks it goes 0, 65536, then 100000, where the loop ends.
                for (byte[] block; nOffset < nLength; nOffset += block.Length)
                {
                    block = this.Call("download", null, "location name offset size", this._Location, this._sRemoteFileName, nOffset.ToString(), nBlockSize.ToString());
                    // An empty block before the end would leave the offset unchanged and loop
                    // forever.
                    if (block.Length == 0)
                    {
                        throw new EndOfStreamException("The service's file ended at " + nOffset + " of " + nLength + " bytes");
                    }
                    file.Write(block, 0, block.Length);
                    this.Progress("Received", nOffset + block.Length, nLength);
                }
            }
            // The hash covers the whole saved file, bytes from an earlier run included; Verify
            // throws on a mismatch before e.Result is set.
            this._LocalFileHash = TordaFen.MTOM_API.CalculateFileSerialNumber(sPath);
            this.Verify(this._sRemoteFileName, this._LocalFileHash);
            e.Result = this._LocalFileHash;
        }
    }
}
