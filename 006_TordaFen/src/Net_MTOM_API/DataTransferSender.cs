// Net_MTOM_API: uploads a backup to the transfer service.
using System.ComponentModel;
using System.IO;

namespace Net_MTOM_API
{
    public class DataTransferSender : DataTransfer
    {
        public string _LocalFilePath = "";

        public bool RegisterCustomerBackup(string uci, string pni, string altpni, string rui, string upi, string svc, string req, string sFile, string sFileSerialNumber,
            string sSlotTagName, string sSlotSequenceNumber, string sSlotUsageName, string sDatasetId, string sUserNotes, ref string sErrors)
        {
            // This registration has fourteen fields, the user's notes last; the value list must
            // follow the names in the same order.
            return this.Register(ref sErrors, "register", "uci pni altpni rui upi svc req name serial tag slot usage dataset notes",
                uci, pni, altpni, rui, upi, svc, req, sFile, sFileSerialNumber, sSlotTagName, sSlotSequenceNumber, sSlotUsageName, sDatasetId, sUserNotes);
        }

        public bool RegisterCustomerBackupActivate(string uci, string pni, string altpni, string rui, string upi, string svc, string req, string sFile, string sFileSerialNumber,
            string sSlotTagName, string sSlotSequenceNumber, string sSlotUsageName, string sDatasetId, ref string sErrors)
        {
            return this.Register(ref sErrors, "activate", "uci pni altpni rui upi svc req name serial tag slot usage dataset",
                uci, pni, altpni, rui, upi, svc, req, sFile, sFileSerialNumber, sSlotTagName, sSlotSequenceNumber, sSlotUsageName, sDatasetId);
        }

        // Uploads _LocalFilePath to _Location from the offset (the argument, a long) in blocks; the
        // result is the file's hash.
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Only the file name goes to the service; the local folder stays on this machine.
            string sName = Path.GetFileName(this._LocalFilePath);
            long nOffset = (long)e.Argument;
            using (BinaryReader reader = new BinaryReader(new FileStream(this._LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                long nLength = reader.BaseStream.Length;
                int nBlockSize = this.BlockSize(nLength);
                // Starting at the offset (the worker's argument, a boxed long) resumes an upload
                // after the bytes the service already holds.
                reader.BaseStream.Position = nOffset;
                // ReadBytes returns fewer bytes for the last block and none at the end, which
                // stops the loop; with BlockSize's automatic choice, 5000000 bytes give blocks of
                // 250000 (a twentieth), and 100000 bytes give 16384, its floor.
                for (byte[] block; (block = reader.ReadBytes(nBlockSize)).Length > 0;)
                {
                    // Each block carries the offset where it starts, taken before the offset moves
                    // past it.
                    this.Call("upload", block, "location name offset", this._Location, sName, nOffset.ToString());
                    nOffset += block.Length;
                    this.Progress("Sent", nOffset, nLength);
                }
            }
            // The hash is taken over the whole local file, even when the upload resumed partway.
            string sHash = TordaFen.MTOM_API.CalculateFileSerialNumber(this._LocalFilePath);
            this.Verify(sName, sHash);
            e.Result = sHash;
        }
    }
}
