/*
 * Exposes a COM-callable object that backs up a local file to a remote MTOM web service, confirms
 * or validates such backups, and restores a file from it. Each public operation creates a new
 * Net_MTOM_API sender or receiver, can point it at another URI, and registers the request with the
 * service. For backup and restore it then starts a background worker and returns "PROCESSING" at
 * once. Callers learn the outcome from status and progress files in a folder derived from the
 * system directory: worker events overwrite a one-line status file and append to a matching log.
 * Other return values are a success word or a hex-style code, often followed by '#' and the text
 * gathered in the sErrors out parameter.
 */
using System;
using System.IO;
using System.Threading;
namespace TordaFen
{
    /// <summary>
    /// Registered for COM under this ProgID. AutoDual generates a class interface with both
    /// dispatch and vtable entries, so late-bound scripts and early-bound clients can call the
    /// public methods, and ref string parameters come back to them as in/out values. The instance
    /// keeps its current workers and file paths between calls. A second backup or restore replaces
    /// the stored worker, and any earlier worker still running keeps its handlers, so both report
    /// into the same status files.
    /// </summary>
    [System.Runtime.InteropServices.ProgId("FMS.WS_BlackBox_MTOM")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class MTOM_API
    {
        /// <summary>
        /// Receiver for the latest restore or restore-validation call, replaced on each. The
        /// completion handler reads hash fields from the event's sender, not from this field.
        /// </summary>
        private Net_MTOM_API.DataTransferReceiver MTOM_DataTransferReceiver;
        /// <summary>
        /// Sender for the latest backup or confirm call, replaced on each. ChangeURIDebug uses
        /// whatever is stored here, so it stays null until one of those calls has run.
        /// </summary>
        private Net_MTOM_API.DataTransferSender MTOM_DataTransferSender;
        /// <summary>
        /// Bare names of the sender's status, status log, progress and progress log files. The
        /// constructor joins them to the default folder to form the path fields below, and the
        /// writer methods use only those paths.
        /// </summary>
        private string _sSenderStatusWriteFileName = "__fpmsmtomSenderstatus.sig";
        private string _sSenderStatusLogWriteName = "__fpmsmtomSenderstatusLOG.sig";
        private string _sSenderProgressWriteFileName = "__fpmsmtomSenderprogress.sig";
        private string _sSenderProgressLogWriteFileName = "__fpmsmtomSenderprogressLOG.sig";
        private string _sSenderStatusWriteFilePathName = "";
        private string _sSenderStatusLogWriteFilePathName = "";
        private string _sSenderProgressWriteFilePathName = "";
        private string _sSenderProgressLogWriteFilePathName = "";
        /// <summary>
        /// Receiver counterparts of the sender names, kept separate so a backup and a restore
        /// running at the same time write to different files.
        /// </summary>
        private string _sReceiverStatusWriteFileName = "__fpmsmtomReceiverstatus.sig";
        private string _sReceiverStatusLogWriteFileName = "__fpmsmtomReceiverstatusLOG.sig";
        private string _sReceiverProgressWriteFileName = "__fpmsmtomReceiverprogress.sig";
        private string _sReceiverProgressLogWriteFileName = "__fpmsmtomReceiverprogressLOG.sig";
        private string _sReceiverStatusWriteFilePathName = "";
        private string _sReceiverStatusLogWriteFilePathName = "";
        private string _sReceiverProgressWriteFilePathName = "";
        private string _sReceiverProgressLogWriteFilePathName = "";
        /// <summary>
        /// Separator between the parts of status lines and error text, as in the "#SOP#" prefix and
        /// the "code#errors" return values.
        /// </summary>
        private string _sStatusDelimeter = "#";
        /// <summary>
        /// Folder that holds all eight status files. A restore also saves here when its local path
        /// has no directory part.
        /// </summary>
        private string _sDefaultLocalSaveFolder = "";
        /// <summary>
        /// Derives the working folder by replacing the system32 segment of the system directory
        /// with Temp. Both spellings are tried because Replace is case-sensitive, so
        /// C:\Windows\System32 becomes C:\Windows\Temp. If neither spelling appears, the system
        /// directory is used unchanged. The folder is neither created nor checked here, so a
        /// missing folder only shows up as silently lost status writes.
        /// </summary>
        public MTOM_API()
        {
            string sLocalFolder = System.Environment.SystemDirectory.Replace("system32", "Temp");
            string sLocalFolder2 = sLocalFolder.Replace("System32", "Temp");
            this._sDefaultLocalSaveFolder = sLocalFolder2;
            this._sSenderStatusWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sSenderStatusWriteFileName);
            this._sSenderStatusLogWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sSenderStatusLogWriteName);
            this._sSenderProgressWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sSenderProgressWriteFileName);
            this._sSenderProgressLogWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sSenderProgressLogWriteFileName);
            this._sReceiverStatusWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sReceiverStatusWriteFileName);
            this._sReceiverStatusLogWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sReceiverStatusLogWriteFileName);
            this._sReceiverProgressWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sReceiverProgressWriteFileName);
            this._sReceiverProgressLogWriteFilePathName = System.IO.Path.Combine(sLocalFolder2, this._sReceiverProgressLogWriteFileName);
        }
        #region runtime settings
        /// <summary>
        /// Changes the URI of the stored sender and copies its error text into sErrorsEX. It needs
        /// SendFileToWebServer or ConfirmSentFileToWebServer to have run first, because the sender
        /// is created there. Each of those calls creates a new sender, so a URI set here does not
        /// carry over to the next call.
        /// </summary>
        public bool ChangeURIDebug(string sURI, ref string sErrorsEX)
        {
            string sErrors = "";
            bool bRes = MTOM_DataTransferSender.ChangeURI(sURI, ref sErrors);
            sErrorsEX = sErrors;
            return (bRes);
        }

        #endregion runtime settings
        #region backup

        /// <summary>
        /// Starts an asynchronous backup: it checks the file, registers the upload with the
        /// service, then hands the file to a background sender and returns "PROCESSING" once the
        /// worker starts. Failure codes are 3000 for a rejected URI, 5000 for a missing file
        /// (details only in sErrors), 8000 for refused registration and 9000 for a busy worker.
        /// Completion, cancellation and the MD5 result appear only in the sender status files.
        /// </summary>
        public string SendFileToWebServer(
            string uci,
            string pni,
            string altpni,
            string rui, 
            string upi, 
            string svc, 
            string req, 
            string sSendFilePathName, 
            string sOtherURI,
            string sSlotTagName,
            string sSlotSequenceNumber,
            string sSlotUsageName,
            string sDatasetId,
            string sUserNotes,
            ref string sErrors)
            {

            string sLocalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // sErrors is reset on every call to "#SOP#" plus the local application data folder,
            // and later steps add to it. The caller therefore gets this prefix even on success.
            sErrors = this._sStatusDelimeter + "SOP" + this._sStatusDelimeter + sLocalFolder;

            // A new sender per call, so the handlers attached below belong to this instance only
            // and do not stack up across calls.
            this.MTOM_DataTransferSender = new Net_MTOM_API.DataTransferSender();
            bool bRes = true;
            // Blank or whitespace keeps the sender's default URI. A null value throws on Trim.
            sOtherURI = sOtherURI.Trim();
            if (sOtherURI != "")
            {
                bRes = this.MTOM_DataTransferSender.ChangeURI(sOtherURI, ref sErrors);
            }

            if (!bRes)
            {
                return ("0x8100-9A9A-3000" + this._sStatusDelimeter + sErrors);   //Mtom Initialise Errors
            }

            // The worker is driven BackgroundWorker-style: reporting must be enabled for progress
            // events to reach the handler, and cancellation support must be set before a cancel
            // can be requested.
            this.MTOM_DataTransferSender.WorkerReportsProgress = true;
            this.MTOM_DataTransferSender.WorkerSupportsCancellation = true;
            this.MTOM_DataTransferSender.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.MTOM_DataTransferSender_ProgressChanged);
            this.MTOM_DataTransferSender.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.MTOM_DataTransferSender_RunWorkerCompleted);
            // The existence check and the MD5 use this trimmed path, while the file name below is
            // cut from the untrimmed input and trimmed afterwards.
            string sFullPath = sSendFilePathName.Trim();

            //get filename from path+name
            string sFile = "";
            // The name registered with the service is the text after the last backslash, so
            // "C:\data\backup.zip" gives "backup.zip". A path with no backslash is used whole, and
            // forward slashes are not treated as separators.
            int n = sSendFilePathName.LastIndexOf('\\');
            if (n == (-1))
            {
                sFile = sSendFilePathName.Trim();
            }
            else
            {
                sFile = (sSendFilePathName.Substring(n + 1).Trim());
            }

            // A missing file returns the bare code without a delimiter. The path appears only in
            // sErrors, after the "#SOP#" prefix and followed by a trailing delimiter.
            if (!System.IO.File.Exists(sFullPath))
            {
                string sError = "No File found!" + this._sStatusDelimeter + sFullPath;
                sErrors = sErrors + sError + this._sStatusDelimeter;
                return ("0x8100-9A9A-5000");  //No send file
            }

            // The MD5 of the file contents is sent to the service as the file's serial number.
            // Computing it reads the whole file before any transfer starts.
            string sFileSerialNumber = TordaFen.MTOM_API.CalculateFileSerialNumber(sFullPath);

            //validate the customer & request
            bRes = this.MTOM_DataTransferSender.RegisterCustomerBackup(  uci,
                                                                                        pni,
                                                                                        altpni,
                                                                                        rui,
                                                                                        upi,
                                                                                        svc,
                                                                                        req,
                                                                                        sFile,
                                                                                        sFileSerialNumber,
                                                                                        sSlotTagName,
                                                                                        sSlotSequenceNumber,
                                                                                        sSlotUsageName,
                                                                                        sDatasetId,
                                                                                        sUserNotes,
                                                                                        ref sErrors);

            if (!bRes)
            {
                return ("0x8100-9A9A-8000" + this._sStatusDelimeter + sErrors);   //Organization Validate Errors
            }

            // The service receives the customer identifier as given, but the remote folder is
            // built from its digit form. If DeCipher stops partway, the folder name uses only the
            // digits produced so far.
            string sUCI = this.DeCipher(uci.Trim());
            string sUPI = upi.Trim();

            string sRemoteLocation = this.ConstructRemoteArchiveFoldersLocation(sUCI, sUPI, sSlotUsageName, sDatasetId, sSlotSequenceNumber);

            // Offset 0 starts the transfer at the beginning of the file.
            long nOffset = 0;
            // A non-empty result is the busy message from SetUpTransmit. The caller only sees code
            // 9000, and the message is left in the status files.
            string sRes = this.SetUpTransmit(sFullPath, sRemoteLocation, nOffset);
            if (sRes != "")
            {
                return ("0x8100-9A9A-9000");
            }
            return ("PROCESSING");
        }
        /// <summary>
        /// Prepares the sender status files and starts the worker, returning an empty string. If
        /// the worker is still busy after one wait, it returns a message and starts nothing. The
        /// opening writes pass bAppend false, which truncates both log files. The worker properties
        /// are set before RunWorkerAsync so they are in place when the background work begins.
        /// </summary>
        private string SetUpTransmit(string sLocalFilePathName, string sRemoteLocation, long offset)
        {
            string sCurrentStatus = "";
            SenderStatusWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = "";
            SenderProgressWriteFile(sCurrentStatus, false, true, true);
            if (this.MTOM_DataTransferSender.IsBusy)
            {
                // The busy check retries only once after one second, with no loop, so a worker
                // that runs longer makes this call fail.
                Thread.Sleep(1000);
                if (this.MTOM_DataTransferSender.IsBusy)
                {
                    sCurrentStatus = "The Sender worker thread is still busy processing.  Wait a while ...";
                    SenderStatusWriteFile(sCurrentStatus, false, true, true);
                    SenderProgressWriteFile(sCurrentStatus, false, true, true);
                    return (sCurrentStatus);
                }
            }
            // The parameter line also uses bAppend false, truncating the logs again. Each
            // transfer's log therefore begins with its local file, remote folder and offset, and
            // later writes append.
            sCurrentStatus = " LFn:" + sLocalFilePathName + " RL:" + sRemoteLocation + " o:" + offset;
            SenderStatusWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = "LFn: " + sLocalFilePathName + "RL: " + sRemoteLocation + " o:" + offset;
            SenderProgressWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = "Initialising sender...";
            SenderStatusWriteFile(sCurrentStatus, true, true, true);
            sCurrentStatus = "...";
            SenderProgressWriteFile(sCurrentStatus, true, true, true);
            // The sender picks its own block size, writes to the folder built by the caller, and
            // verifies the hash after transfer. The completion handler logs the worker's result as
            // the MD5 hash.
            this.MTOM_DataTransferSender._AutoSetMTOMBlockSize = true;
            this.MTOM_DataTransferSender._Location = sRemoteLocation;
            this.MTOM_DataTransferSender._LocalFilePath = sLocalFilePathName;
            this.MTOM_DataTransferSender._PostTransferHashVerification = true;
            this.MTOM_DataTransferSender.RunWorkerAsync(offset);
            return ("");
        }
        /// <summary>
        /// Runs on each progress report. The percentage overwrites the status file and the
        /// UserState text overwrites the progress file, and both are also appended to their logs.
        /// Every report must carry a non-null UserState, since ToString on null throws inside this
        /// handler.
        /// </summary>
        private void MTOM_DataTransferSender_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            string sMsg = e.ProgressPercentage.ToString();
            SenderStatusWriteFile(sMsg, true, true, true);
            sMsg = e.UserState.ToString();
            SenderProgressWriteFile(sMsg, true, true, true);
        }
        /// <summary>
        /// First writes "RCWSender" to the logs only; bStatus false leaves the one-line files
        /// alone. Then it writes one outcome line to both files. Error is tested before Cancelled,
        /// and Result is read only in the success branch, because
        /// RunWorkerCompletedEventArgs.Result throws after a failure or cancellation. A reader
        /// polling the status file sees the last percentage, then "Sender completed!#", then the
        /// hash line.
        /// </summary>
        private void MTOM_DataTransferSender_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string sCurrentStatus = "RCWSender";
            SenderStatusWriteFile(sCurrentStatus, true, false, true);
            sCurrentStatus = "RCWSender";
            SenderProgressWriteFile(sCurrentStatus, true, false, true);
            if ((e.Error != null))
            {
                // The full exception text can span several lines, so in this case the one-line
                // status file may hold more than one line.
                sCurrentStatus = "Sender Failed!" + this._sStatusDelimeter + "ERR:" + this._sStatusDelimeter + e.Error.ToString();
                SenderStatusWriteFile(sCurrentStatus, true, true, true);
                SenderProgressWriteFile(sCurrentStatus, true, true, true);
            }
            else
                if ((e.Cancelled))
            {
                sCurrentStatus = "Sender cancelled!" + this._sStatusDelimeter;
                SenderStatusWriteFile(sCurrentStatus, true, true, true);
                SenderProgressWriteFile(sCurrentStatus, true, true, true);
            }
            else
            {
                sCurrentStatus = "Sender completed!" + this._sStatusDelimeter;
                SenderStatusWriteFile(sCurrentStatus, true, true, true);
                SenderProgressWriteFile(sCurrentStatus, true, true, true);
                if ((e.Result == null))
                {
                    sCurrentStatus = "Sender: No MD5 hash available!" + this._sStatusDelimeter;
                    SenderStatusWriteFile(sCurrentStatus, true, true, true);
                    SenderProgressWriteFile(sCurrentStatus, true, true, true);
                }
                else
                {
                    sCurrentStatus = "Sender: MD5 hash:" + this._sStatusDelimeter + e.Result.ToString();
                    SenderStatusWriteFile(sCurrentStatus, true, true, true);
                    SenderProgressWriteFile(sCurrentStatus, true, true, true);
                }
            }
            return;
        }
        /// <summary>
        /// Writes a message, prefixed with " ... ", to the sender status file and/or its log. With
        /// bStatus the status file is recreated through FileMode.Create, so it holds only the
        /// latest message. With bLogging the log is appended to when bAppend is true and truncated
        /// otherwise. FileShare.Read lets another process read the files while they are open. Any
        /// I/O error, such as a missing folder or a file locked elsewhere, is swallowed, so that
        /// message is lost but the transfer goes on.
        /// </summary>
        private void SenderStatusWriteFile(string sMessage, bool bAppend, bool bStatus, bool bLogging)
        {
            try
            {
                if (bStatus)
                {
                    //Status write single line -->overwrite each line.
                    System.IO.FileStream myxmlfilestreamStatus = new System.IO.FileStream(this._sSenderStatusWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    System.IO.StreamWriter writerStatus = new System.IO.StreamWriter(myxmlfilestreamStatus);
                    writerStatus.WriteLine(" ... " + sMessage);
                    writerStatus.Close();
                    myxmlfilestreamStatus.Close();
                }
                if (bLogging)
                {
                    System.IO.FileStream myxmlfilestreamLog = null;
                    if (bAppend)
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sSenderStatusLogWriteFilePathName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    else
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sSenderStatusLogWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    //Log write multiple lines -> append each line.
                    System.IO.StreamWriter writerLog = new System.IO.StreamWriter(myxmlfilestreamLog);
                    writerLog.WriteLine(" ... " + sMessage);
                    writerLog.Close();
                    myxmlfilestreamLog.Close();
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
        /// <summary>
        /// Same rules as SenderStatusWriteFile, for the sender progress file and its log. This pair
        /// carries the worker's text messages, while the status pair carries percentages and
        /// outcome lines.
        /// </summary>
        private void SenderProgressWriteFile(string sMessage, bool bAppend, bool bStatus, bool bLogging)
        {
            try
            {
                if (bStatus)
                {
                    //Status write single line -->overwrite each line.
                    System.IO.FileStream myxmlfilestreamStatus = new System.IO.FileStream(this._sSenderProgressWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    System.IO.StreamWriter writerStatus = new System.IO.StreamWriter(myxmlfilestreamStatus);
                    writerStatus.WriteLine(" ... " + sMessage);
                    writerStatus.Close();
                    myxmlfilestreamStatus.Close();
                }
                if (bLogging)
                {
                    System.IO.FileStream myxmlfilestreamLog = null;
                    if (bAppend)
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sSenderProgressLogWriteFilePathName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    else
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sSenderProgressLogWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    //Log write multiple lines -> append each line.
                    System.IO.StreamWriter writerLog = new System.IO.StreamWriter(myxmlfilestreamLog);
                    writerLog.WriteLine(" ... " + sMessage);
                    writerLog.Close();
                    myxmlfilestreamLog.Close();
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
        #endregion backup
        #region backup alive

        /// <summary>
        /// Synchronous step with no transfer: it repeats the URI, file-name and MD5 steps, then
        /// asks the service to activate the backup registration for that file and serial number. It
        /// returns "COMPLETED" when the service accepts, or a 0x8200 code: 2000 for a rejected URI,
        /// 3000 for a missing file, 9000 for a refused activation. The local file must still exist,
        /// because its MD5 is computed again here.
        /// </summary>
        public string ConfirmSentFileToWebServer(
            string uci,
            string pni,
            string altpni,
            string rui,
            string upi,
            string svc,
            string req,
            string sSendFilePathName,
            string sOtherURI,
            string sSlotTagName,
            string sSlotSequenceNumber,
            string sSlotUsageName,
            string sDatasetId,
            ref string sErrors)
        {

            string sLocalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            sErrors = this._sStatusDelimeter + "SOP" + this._sStatusDelimeter + sLocalFolder;

            // Replaces any sender left from an earlier call. No handlers are attached because this
            // path starts no worker.
            this.MTOM_DataTransferSender = new Net_MTOM_API.DataTransferSender();
            bool bRes = true;
            sOtherURI = sOtherURI.Trim();
            if (sOtherURI != "")
            {
                bRes = this.MTOM_DataTransferSender.ChangeURI(sOtherURI, ref sErrors);
            }

            if (!bRes)
            {
                return ("0x8200-DCDC-2000" + this._sStatusDelimeter + sErrors);   //Mtom Initialise Errors
            }

            string sFullPath = sSendFilePathName.Trim();

            //get filename from path+name
            string sFile = "";
            // Same name rule as the backup: the text after the last backslash, or the whole
            // trimmed path.
            int n = sSendFilePathName.LastIndexOf('\\');
            if (n == (-1))
            {
                sFile = sSendFilePathName.Trim();
            }
            else
            {
                sFile = (sSendFilePathName.Substring(n + 1).Trim());
            }

            if (!System.IO.File.Exists(sFullPath))
            {
                string sError = "No File found!" + this._sStatusDelimeter + sFullPath;
                sErrors = sErrors + sError + this._sStatusDelimeter;
                return ("0x8200-DCDC-3000");  //No send file
            }

            string sFileSerialNumber = TordaFen.MTOM_API.CalculateFileSerialNumber(sFullPath);

            //validate the customer & request
            bRes = this.MTOM_DataTransferSender.RegisterCustomerBackupActivate(uci,
                                                                                                    pni,
                                                                                                    altpni,
                                                                                                    rui,
                                                                                                    upi,
                                                                                                    svc,
                                                                                                    req,
                                                                                                    sFile,
                                                                                                    sFileSerialNumber,
                                                                                                    sSlotTagName,
                                                                                                    sSlotSequenceNumber,
                                                                                                    sSlotUsageName,
                                                                                                    sDatasetId,
                                                                                                    ref sErrors);


            if (!bRes)
            {
                return ("0x8200-DCDC-9000" + this._sStatusDelimeter + sErrors);   //Organization Validate Errors
            }

            return ("COMPLETED");
        }
        #endregion backup alive

        #region backup validate

        /// <summary>
        /// Asks the service whether a stored backup can be restored, without downloading anything.
        /// It computes nothing locally and passes the caller's file path and serial number straight
        /// to the service. It returns "OK-0x0000-0000-0000" on acceptance. A rejected URI gives the
        /// same 0x8100-9A9A-3000 code as SendFileToWebServer, and a refused validation gives
        /// 0x9A00-CBCB-1001.
        /// </summary>
        public string ReceiveFileFromWebServerValidate(
            string uci,
            string pni,
            string altpni,
            string rui,
            string upi,
            string svc,
            string req,
            string sRecvFilePathName,
            string sFileSerialNumber,
            string sOtherURI,
            string sSlotTagName,
            string sSlotSequenceNumber,
            string sSlotUsageName,
            string sDatasetId,
            ref string sErrors)
        {

            string sLocalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            sErrors = this._sStatusDelimeter + "SOP" + this._sStatusDelimeter + sLocalFolder;

            // A new receiver replaces any earlier one. No handlers are attached because nothing
            // runs in the background here.
            this.MTOM_DataTransferReceiver = new Net_MTOM_API.DataTransferReceiver();
            bool bRes = true;
            sOtherURI = sOtherURI.Trim();
            if (sOtherURI != "")
            {
                bRes = this.MTOM_DataTransferReceiver.ChangeURI(sOtherURI, ref sErrors);
            }

            if (!bRes)
            {
                return ("0x8100-9A9A-3000" + this._sStatusDelimeter + sErrors);   //Mtom Initialise Errors
            }

            //validate the customer & request
            bRes = this.MTOM_DataTransferReceiver.RegistrarCustomerValidate(uci,
                                                                                                pni,
                                                                                                altpni,
                                                                                                rui,
                                                                                                upi,
                                                                                                svc,
                                                                                                req,
                                                                                                sRecvFilePathName,
                                                                                                sFileSerialNumber,
                                                                                                sSlotTagName,
                                                                                                sSlotSequenceNumber,
                                                                                                sSlotUsageName,
                                                                                                sDatasetId,
                                                                                                ref sErrors);

            if (!bRes)
            {
                return ("0x9A00-CBCB-1001" + this._sStatusDelimeter + sErrors);   //Organization Validate Errors
            };

            // Each entry point has its own success text ("PROCESSING", "COMPLETED" and this one),
            // so callers must match per method.
            return ("OK-0x0000-0000-0000");
        }
        #endregion backup validate

        #region restore

        /// <summary>
        /// Starts an asynchronous restore into sLocalPath and returns "PROCESSING" once the
        /// receiver worker runs. Service registration comes before the local folder checks, so it
        /// has already happened if a check fails. Failure codes are 2000 for a rejected URI, 3000
        /// for refused registration, 4000 for a missing folder or an escaping name, and 8000 for a
        /// busy worker.
        /// </summary>
        public string ReceiveFileFromWebServer(
            string uci, 
            string pni, 
            string altpni, 
            string rui, 
            string upi, 
            string svc, 
            string req, 
            string sRecvFileName, 
            string sFileSerialNumber, 
            string sSlotUsageName, 
            string sDatasetId, 
            string sSlotSequenceNumber,
            string sLocalPath,
            string sOtherURI,
            ref string sErrors)
        {
            // Unlike the other entry points, sErrors is not reset first, so the URI and
            // registration steps receive whatever text the caller passed in. It gets the "#SOP#"
            // prefix only after registration succeeds.
            string sLocalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            this.MTOM_DataTransferReceiver = new Net_MTOM_API.DataTransferReceiver();
            bool bRes = true;
            sOtherURI = sOtherURI.Trim();
            if (sOtherURI != "")
            {
                bRes = this.MTOM_DataTransferReceiver.ChangeURI(sOtherURI, ref sErrors);
            }
            if (!bRes)
            {
                return ("0x8400-BDBD-2000" + this._sStatusDelimeter + sErrors); //Mtom Initialise Errors
            }
            // Only the slot sequence number goes with the registration. The slot usage name and
            // dataset id are passed to the folder builder below.
            bRes = this.MTOM_DataTransferReceiver.RegistrarCustomerRestore(uci, pni, altpni, rui, upi, svc, req, sRecvFileName, sFileSerialNumber, sSlotSequenceNumber, ref sErrors);
            if (!bRes)
            {
                return ("0x8400-BDBD-3000" + this._sStatusDelimeter + sErrors);   //Organization Validate Errors
            }
            sErrors = this._sStatusDelimeter + "SOP" + this._sStatusDelimeter + sLocalFolder;
            this.MTOM_DataTransferReceiver.WorkerReportsProgress = true;
            this.MTOM_DataTransferReceiver.WorkerSupportsCancellation = true;
            // Handlers are attached only after registration succeeds, and to a fresh receiver, so
            // each started restore gets one set.
            this.MTOM_DataTransferReceiver.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.MTOM_DataTransferReceiver_ProgressChanged);
            this.MTOM_DataTransferReceiver.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.MTOM_DataTransferReceiver_RunWorkerCompleted);
            // Path.Combine returns the second part alone when it is rooted, so an absolute file
            // name would ignore sLocalPath. The containment check below rejects that case, and
            // also names whose ".." segments climb out of the folder.
            string sFullRecvFilePath = Path.Combine(sLocalPath, sRecvFileName.Trim());
            // A backslash is appended before the test, so an empty sLocalPath becomes "\" and
            // tests the root of the current drive.
            bool bExists = System.IO.Directory.Exists(sLocalPath + "\\");
            if (!bExists)
            {
                string sError = "No Folder found!" + this._sStatusDelimeter + sFullRecvFilePath;
                sErrors = sErrors + sError + this._sStatusDelimeter;
                return ("0x8400-BDBD-4000"); //No save folder
            }
            // Both rejections return the same 4000 code. Only the message in sErrors tells a
            // missing folder apart from an escaping name.
            if (!IsPathInsideFolder(sLocalPath, sFullRecvFilePath))
            {
                string sError = "File outside save folder!" + this._sStatusDelimeter + sFullRecvFilePath;
                sErrors = sErrors + sError + this._sStatusDelimeter;
                return ("0x8400-BDBD-4000"); //No save folder
            }
            // The remote folder is built by the same steps as in SendFileToWebServer. Equal
            // identifiers, slot usage and slot number therefore give the same folder string.
            string sUCI = this.DeCipher(uci.Trim());
            string sUPI = upi.Trim();
            string sRemoteLocation = this.ConstructRemoteArchiveFoldersLocation(sUCI, sUPI, sSlotUsageName, sDatasetId, sSlotSequenceNumber);
            long nOffset = 0;
            string sRes = this.SetUpReceive(sFullRecvFilePath, sRemoteLocation, sFileSerialNumber, nOffset);
            if (sRes != "")
            {
                return ("0x8400-BDBD-8000");
            }

            return ("PROCESSING");
        }
        /// <summary>
        /// Mirrors SetUpTransmit for the receiver. It truncates and rewrites both receiver logs,
        /// waits once for a busy worker, sets the transfer properties and starts the worker at
        /// nOffset, which is 0 from the only caller. The requested serial number goes into
        /// _CompareFileHash, which the completion handler compares with the receiver's
        /// _LocalFileHash.
        /// </summary>
        private string SetUpReceive(string sLocalFilePathName, string sRemoteLocation, string sFileSerialNumber, long nOffset)
        {
            string sCurrentStatus = "";
            ReceiverStatusWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = "";
            ReceiverProgressWriteFile(sCurrentStatus, false, true, true);
            if (this.MTOM_DataTransferReceiver.IsBusy)
            {
                Thread.Sleep(1000);
                if (this.MTOM_DataTransferReceiver.IsBusy)
                {
                    sCurrentStatus = "Receiver worker thread still busy .. wait ...";
                    ReceiverStatusWriteFile(sCurrentStatus, false, true, true);
                    ReceiverProgressWriteFile(sCurrentStatus, false, true, true);
                    return (sCurrentStatus);
                }
            }
            sCurrentStatus = " LFn:" + sLocalFilePathName + " RL:" + sRemoteLocation + " fsn:" + sFileSerialNumber + " o:" + nOffset;
            ReceiverStatusWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = " LFn:" + sLocalFilePathName + " RL:" + sRemoteLocation + " fsn:" + sFileSerialNumber + " o:" + nOffset;
            ReceiverProgressWriteFile(sCurrentStatus, false, true, true);
            sCurrentStatus = "Initialising MTOM receiver...";
            ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
            sCurrentStatus = "...";
            ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
            this.MTOM_DataTransferReceiver._AutoSetMTOMBlockSize = true;
            this.MTOM_DataTransferReceiver._Location = sRemoteLocation;
            this.MTOM_DataTransferReceiver._CompareFileHash = sFileSerialNumber;
            // The file-name part of the local path is also the remote file name, and the directory
            // part becomes the save folder. "D:\restore\a.zip" gives remote name "a.zip" and
            // folder "D:\restore".
            string sFileName = Path.GetFileName(sLocalFilePathName);
            this.MTOM_DataTransferReceiver._sRemoteFileName = sFileName;
            //GetFilename
            string sLocalPath = string.Empty;
            // GetFileName returns its input unchanged when there is no directory part. A bare
            // "a.zip" therefore leaves sLocalPath empty and falls back to the default folder,
            // which is also what happens when ReceiveFileFromWebServer got an empty sLocalPath.
            if (sFileName != sLocalFilePathName)
            {
                sLocalPath = Path.GetDirectoryName(sLocalFilePathName);
            }
            if (string.IsNullOrEmpty(sLocalPath))
            {
                this.MTOM_DataTransferReceiver._sLocalSaveFolder = this._sDefaultLocalSaveFolder;
            }
            else
            {
                this.MTOM_DataTransferReceiver._sLocalSaveFolder = sLocalPath;
            }
            this.MTOM_DataTransferReceiver._PostTransferHashVerification = true;
            this.MTOM_DataTransferReceiver.RunWorkerAsync(nOffset);
            return ("");
        }
        /// <summary>
        /// Receiver version of the sender progress handler: the percentage goes to the status file
        /// and the UserState text to the progress file, each also appended to its log. UserState
        /// must not be null.
        /// </summary>
        private void MTOM_DataTransferReceiver_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            string sMsg = e.ProgressPercentage.ToString();
            ReceiverStatusWriteFile(sMsg, true, true, true);
            sMsg = e.UserState.ToString();
            ReceiverProgressWriteFile(sMsg, true, true, true);
        }
        /// <summary>
        /// Writes "RCWReceiver" to the logs only, then one outcome line as the sender handler does,
        /// reading Result only on success because it throws otherwise. The serial-number check then
        /// runs on every outcome, including failure and cancellation. It uses the receiver passed
        /// as sender, not the field, so it reads the worker that actually finished even if a newer
        /// call has replaced the field.
        /// </summary>
        private void MTOM_DataTransferReceiver_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            string sCurrentStatus = "RCWReceiver";
            ReceiverStatusWriteFile(sCurrentStatus, true, false, true);
            sCurrentStatus = "RCWReceiver";
            ReceiverProgressWriteFile(sCurrentStatus, true, false, true);
            if ((e.Error != null))
            {
                sCurrentStatus = "Receiver Failed!" + this._sStatusDelimeter + "ERR:" + this._sStatusDelimeter + e.Error.ToString();
                ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
                ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
            }
            else
                if ((e.Cancelled))
            {
                sCurrentStatus = "Receiver cancelled!" + this._sStatusDelimeter;
                ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
                ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
            }
            else
            {
                sCurrentStatus = "Receiver completed!" + this._sStatusDelimeter;
                ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
                ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
                if ((e.Result == null))
                {
                    sCurrentStatus = "Receiver: No MD5 hash available!" + this._sStatusDelimeter;
                    ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
                    ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
                }
                else
                {
                    sCurrentStatus = "Receiver: MD5 hash:" + this._sStatusDelimeter + e.Result.ToString();
                    ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
                    ReceiverProgressWriteFile(sCurrentStatus, true, true, true);
                }
            }
            //check the downloaded file's serial number against the requested one, on the receiver that finished
            Net_MTOM_API.DataTransferReceiver receiver = (Net_MTOM_API.DataTransferReceiver)sender;
            // This is plain string equality, so both values must be in the same text form,
            // including case and separators, for a matching file to pass.
            // CalculateFileSerialNumber produces uppercase hex pairs joined by dashes. A mismatch
            // writes the warning to the receiver status file and its log only.
            if (receiver._CompareFileHash != receiver._LocalFileHash)
            {
                sCurrentStatus = "FILE DOWNLOAD MISMATCH SERIAL NUMBER WITH REQUESTOR SUPPLIED SERIAL NUMBER - TRANSFER INVALID!! -- DO NOT USE!!";
                ReceiverStatusWriteFile(sCurrentStatus, true, true, true);
            }
            return;
        }
        /// <summary>
        /// Same write rules as SenderStatusWriteFile, for the receiver status file and its log.
        /// </summary>
        private void ReceiverStatusWriteFile(string sMessage, bool bAppend, bool bStatus, bool bLogging)
        {
            try
            {
                if (bStatus)
                {
                    //Status write single line -->overwrite each line.
                    System.IO.FileStream myxmlfilestreamStatus = new System.IO.FileStream(this._sReceiverStatusWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    System.IO.StreamWriter writerStatus = new System.IO.StreamWriter(myxmlfilestreamStatus);
                    writerStatus.WriteLine(" ... " + sMessage);
                    writerStatus.Close();
                    myxmlfilestreamStatus.Close();
                }
                if (bLogging)
                {
                    System.IO.FileStream myxmlfilestreamLog = null;
                    if (bAppend)
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sReceiverStatusLogWriteFilePathName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    else
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sReceiverStatusLogWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    //Log write multiple lines -> append each line.
                    System.IO.StreamWriter writerLog = new System.IO.StreamWriter(myxmlfilestreamLog);
                    writerLog.WriteLine(" ... " + sMessage);
                    writerLog.Close();
                    myxmlfilestreamLog.Close();
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
        /// <summary>
        /// Same write rules, for the receiver progress file and its log.
        /// </summary>
        private void ReceiverProgressWriteFile(string sMessage, bool bAppend, bool bStatus, bool bLogging)
        {
            try
            {
                if (bStatus)
                {
                    //Status write single line -->overwrite each line.
                    System.IO.FileStream myxmlfilestreamStatus = new System.IO.FileStream(this._sReceiverProgressWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    System.IO.StreamWriter writerStatus = new System.IO.StreamWriter(myxmlfilestreamStatus);
                    writerStatus.WriteLine(" ... " + sMessage);
                    writerStatus.Close();
                    myxmlfilestreamStatus.Close();
                }
                if (bLogging)
                {
                    System.IO.FileStream myxmlfilestreamLog = null;
                    if (bAppend)
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sReceiverProgressLogWriteFilePathName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    else
                    {
                        myxmlfilestreamLog = new System.IO.FileStream(this._sReceiverProgressLogWriteFilePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                    }
                    //Log write multiple lines -> append each line.
                    System.IO.StreamWriter writerLog = new System.IO.StreamWriter(myxmlfilestreamLog);
                    writerLog.WriteLine(" ... " + sMessage);
                    writerLog.Close();
                    myxmlfilestreamLog.Close();
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
        #endregion restore

        /// <summary>
        /// Returns true when sPath resolves to a location below sBaseFolder. GetFullPath resolves
        /// relative parts and ".." against the current directory, and a separator is added to the
        /// base so a sibling with a longer name fails. Base C:\restore becomes C:\restore\, which
        /// C:\restore2\a.zip does not start with, while C:\restore\sub\..\a.zip resolves to
        /// C:\restore\a.zip and passes. Case is ignored. An empty base means the current directory,
        /// and any exception, such as an invalid path character, gives false.
        /// </summary>
        private static bool IsPathInsideFolder(string sBaseFolder, string sPath)
        {
            try
            {
                string sBase = Path.GetFullPath(string.IsNullOrEmpty(sBaseFolder) ? "." : sBaseFolder);
                if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    sBase = sBase + Path.DirectorySeparatorChar;
                }
                string sFull = Path.GetFullPath(sPath);
                return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the relative folder C_&lt;customer&gt;\P_&lt;product&gt;\S_&lt;slot
        /// usage&gt;\S_&lt;slot number&gt; from trimmed values. For example ("123", "P9", "Daily",
        /// "D1", "3") gives "C_123\P_P9\S_Daily\S_3". A null argument throws on Trim.
        /// </summary>
        private string ConstructRemoteArchiveFoldersLocation(string sUniqueCustomerIdentifier, string sUniqueProductIdentifier, string sSlotUsageName, string sDataset, string sSlotNumber)
        {
            string sLocation = "C_" + sUniqueCustomerIdentifier.Trim()
                             + "\\P_" + sUniqueProductIdentifier.Trim()
                             + "\\S_" + sSlotUsageName.Trim()
                             + "\\S_" + sSlotNumber.Trim();
            return (sLocation);
        }

        /// <summary>
        /// Maps each character of the input to one digit. Character i is looked up in the i-th
        /// ten-letter row of the table, where rows start every 11 characters because of the ':'
        /// after each, and its position 0 to 9 becomes the digit. With 12 rows, a 13th character
        /// throws, and so does a character missing from its row. The catch then returns only the
        /// digits produced before that point, and empty input returns an empty string.
        /// </summary>
        private string DeCipher(string sUniqueCustomerIdentifierCiphered)
        {
            string sDeciphered = "";
            try
            {
                int nLen = sUniqueCustomerIdentifierCiphered.Length;


                string sCipher = "XCFGHBDEZY:"
                                  + "AWUVTSMNOP:"
                                  + "QRSTHGFEDC:"
                                  + "BACFEDGHZX:"
                                  + "ZYXWVUTSMN:"
                                  + "OPQRSTHGFE:"
                                  + "DCBAQRSTHG:"
                                  + "FEDCBAXGOP:"
                                  + "YXZWVUTMON:"
                                  + "CBAJEDHGZX:"
                                  + "UTNOMZXYVW:"
                                  + "HGZXCABFED:";
                for (int i = 0; i < nLen; i++)
                {
                    string sCh = sUniqueCustomerIdentifierCiphered.Substring(i, 1);
                    int n = i * 11;
                    string sSet = sCipher.Substring(n, 10);
                    //0..9
                    int n2 = sSet.IndexOf(sCh);
                    string sDe = "0123456789".Substring(n2, 1);
                    sDeciphered = sDeciphered + sDe;
                }
            }
            catch (System.Exception)
            {
            }
            return (sDeciphered);
        }

        /// <summary>
        /// Returns the MD5 of the file's bytes as uppercase hex pairs joined by dashes, 47
        /// characters for the 16-byte hash. It is public and static, so callers can compute the
        /// same serial number the backup sends. Opening with FileShare.Read fails if another
        /// process already has the file open for writing. Open and read errors are not caught and
        /// reach the caller.
        /// </summary>
        public static string CalculateFileSerialNumber(string FilePath)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] result;
            // 4096 is the read buffer size. The using block closes the stream even when hashing
            // throws.
            using ( System.IO.FileStream fs = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096))
            {
                result = md5.ComputeHash(fs);
            }
            return BitConverter.ToString(result);
        }

    }
}
