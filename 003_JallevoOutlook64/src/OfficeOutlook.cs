/*
 * Builds and sends Outlook mail items through COM automation, and exposes itself to COM clients by
 * ProgId with a send interface and an event sink. Callers set recipient, subject, body, attachment
 * and priority properties, then call send. Recipient setters filter their lists as they are
 * assigned. _newMailItem creates the application from a fixed class ID, copies the properties onto
 * a new mail item, and passes it to _attach. The static sendEmailViaOutlook takes everything as
 * arguments, resolves recipients, picks the account by SMTP address and sends at once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;

namespace Jallevo.Outlook64
{

    /// <summary>
    /// Dual interface, so both late-bound script and early-bound clients can call send.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("137AD71F-4657-4362-B9E4-C6D734F1F530")]
    [InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface ISend
    {
        void send(bool showClient);
    }

    [ComVisible(true)]
    [ProgId("Jallevo.Outlook64")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(SentEvent))]
    [Guid("3A30AED7-E849-463A-A90A-D605AC0605FE")]
    public partial class OfficeOutlook
    {
        /// <summary>
        /// Explicit values let COM callers pass the format as a plain integer from 1 to 3. Any
        /// other integer reaches the default branch of the body switches and throws.
        /// </summary>
        public enum BodyType : int {
            PlainText = 1,
            RTF = 2,
            HTML = 3
        };

        /// <summary>
        /// These setters are public but the getters are internal, so COM clients can write these
        /// values but cannot read them back.
        /// </summary>
        public string addressFrom { internal get; set; }
        public string attachment { internal get; set; }
        public BodyType bodyType { internal get; set; }

        // These are specified in properties only
        public string subject { internal get; set; }
        public string body { internal get; set; }

        /// <summary>
        /// These hold recipient lists after sanitizeAddress has filtered them. They stay null until
        /// the matching setter runs, because the constructor never sets them.
        /// </summary>
        private string _addressTo;
        private string _addressCC;
        private string _addressBCC;

        public string addressTo
        {
            internal get { return _addressTo; }
            set { _addressTo = this.sanitizeAddress(value); }
        }
        public string addressCC
        {
            internal get { return _addressCC; }
            set { _addressCC = this.sanitizeAddress(value); }
        }
        public string addressBCC
        {
            internal get { return _addressBCC; }
            set { _addressBCC = this.sanitizeAddress(value); }
        }
        public bool highPriority { internal get; set; }

        private bool _interactive = false;  // whether to use interactive login/password box


        /// <summary>
        /// The defaults give a plain-text body with placeholder text and an empty subject, sender
        /// and attachment.
        /// </summary>
        public OfficeOutlook() {
            addressFrom = "";
            attachment = "";
            subject = "";
            body = "This is the message";

            bodyType = BodyType.PlainText;
        }

        [ComVisible(false)]
        public delegate void OperationCompletedDelegate(string message);
        /// <summary>
        /// Raised through fireDelegate with "true" or "close". COM sinks receive it through
        /// SentEvent because the event name matches that interface's method.
        /// </summary>
        public event OperationCompletedDelegate OperationCompleted;

        public bool Installed()
        {
            // Only checks that the ProgID is registered. It does not start Outlook.
            Type t = Type.GetTypeFromProgID("Outlook.Application");
            if (t == null) return false;
            return true;
        }

        /// <summary>
        /// Send the message to the mail program.
        /// 
        /// @param interactive If true, then the MAPI client should completely instantiate and ask the user for the login and password.  Otherwise, it should use the last password given. 
        /// </summary>
        public void send(bool interactive)
        {
            // The flag is stored in a field before _send runs, so it is read from state rather
            // than passed as an argument. Only WebException is swallowed; other exceptions reach
            // the caller.
            try {
                this._interactive = interactive;
                this._send();
            }
            catch (WebException) {
                // Does not find mail client, do nothing
            }
        }
        /**
         * Create a mail item and fill out based on class argument
         */
        private Outlook.MailItem _newMailItem()
        {
            Outlook.Application outlookApp = (Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            Outlook.MailItem mail = outlookApp.CreateItem(Outlook.OlItemType.olMailItem);

            mail.Subject = this.subject; // This is from the class; send doesn't override

            mail.To = this.addressTo;
            mail.CC = this.addressCC;
            mail.BCC = this.addressBCC;

            /* Body */
            mail.Body = this.body; // Unconditionally, always a fallback
            // Body is assigned first, so HTML and RTF items also carry the same text in Body. A
            // value outside the three members throws before any attachment is added.
            switch (this.bodyType) {
                case BodyType.HTML:
                    mail.HTMLBody = this.body;
                    break;
                case BodyType.RTF:
                    mail.RTFBody = this.body;
                    break;
                case BodyType.PlainText:
                    mail.Body = this.body;  // Again, a gratuitous assignment to make sure it is set
                    break;
                default:
                    throw new System.Exception("Bad email body type: " + this.bodyType);
            }

            return this._attach(mail);
        }

        private Outlook.MailItem _attach(Outlook.MailItem mail)
        {
            // The default subject applies whenever an attachment path is given, even if the file
            // is missing or its extension is rejected and nothing is attached.
            if (!String.IsNullOrWhiteSpace(this.attachment)) {
                if (File.Exists(this.attachment)) {
                    string[] validExtentions = { ".txt", ".pdf", ".xls", ".xlsx", ".doc", ".docx", ".htm", ".html", ".zip", ".7z" };
                    // Lowercasing makes the check case-insensitive, so report.PDF matches .pdf. A
                    // path with no extension gives an empty string, which is not in the list.
                    string ext = Path.GetExtension(this.attachment).ToLower();
                    if (Array.IndexOf(validExtentions, ext) > -1) {
                        // Uses the default way of noting where it is within the document
                        mail.Attachments.Add(this.attachment, Type.Missing, Type.Missing, Type.Missing);
                    }
                }
                // This isn't a strictly arbitrary assumption because the user supplied a file name for the attachment - they attached a file.
                if (String.IsNullOrEmpty(mail.Subject)) mail.Subject = "Document attached";
            }

            if (this.highPriority)
                mail.Importance = Outlook.OlImportance.olImportanceHigh;

            return mail;
        }

        void Message_NotSent(ref bool Cancel)
        {
            // Close window
            this.fireDelegate("close");
        }

        void Message_Sent(ref bool Cancel)
        {
            // Set to TRUE
            this.fireDelegate("true");
        }

        /// <summary>
        /// The null check avoids a NullReferenceException when no handler or sink has subscribed.
        /// </summary>
        void fireDelegate(string message)
        {
            if (OperationCompleted != null)
                OperationCompleted(message);
        }

        private string sanitizeAddress(string emailAddresses)
        {
            string validatedEmail = "";

            if (!String.IsNullOrWhiteSpace(emailAddresses)) {
                foreach (var address in emailAddresses.Split(';',',')) {
                    if (!String.IsNullOrWhiteSpace(address.Trim()) && emailAddresssValidator.IsValidEmail(address.Trim())) {
                        if (validatedEmail.Length > 0)
                            validatedEmail += ";" + address.Trim();
                        else
                            validatedEmail = address.Trim();
                    }
                }
            }

            return validatedEmail;
        }

        /// <summary>
        /// Every failure is thrown inside the try, including bad addresses, missing attachments and
        /// unknown accounts. Each one is caught, written to the console, and the method returns
        /// false.
        /// </summary>
        public static bool sendEmailViaOutlook(string sFromAddress, string sToAddress, string sCc, string sSubject, string sBody, BodyType bodyType, List<string> arrAttachments = null, string sBcc = null)
        {
            bool bResult = false;
            try {
                Outlook.Application outlookApp = (Outlook.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                Outlook.MailItem mail = (Outlook.MailItem)outlookApp.CreateItem(Outlook.OlItemType.olMailItem);

                // Recipients
                if (!String.IsNullOrWhiteSpace(sToAddress)) {
                    // A non-blank piece without an @ aborts the whole send. Empty pieces, such as
                    // the one after a trailing semicolon, are skipped.
                    foreach (var address in sToAddress.Split(';', ',')) {
                        if (String.IsNullOrWhiteSpace(address) == false && address.IndexOf('@') != -1) {
                            mail.Recipients.Add(address.Trim());
                        }
                        else if (!String.IsNullOrWhiteSpace(address)) {
                            throw new Exception("Bad to-address: " + sToAddress);
                        }
                    }
                }
                else {
                    throw new Exception("Must specify to-address");
                }
                if (!String.IsNullOrWhiteSpace(sCc)) {
                    // CC entries go into the same Recipients collection and get the same @ check
                    // as To. The error message quotes the whole CC string.
                    foreach (var address in sCc.Split(';', ',')) {
                        if (String.IsNullOrWhiteSpace(address) == false && address.IndexOf('@') != -1) {
                            mail.Recipients.Add(address.Trim());
                        }
                        else if (!String.IsNullOrWhiteSpace(address)) {
                            throw new Exception("Bad CC-address: " + sCc);
                        }
                    }
                }
                if (!String.IsNullOrWhiteSpace(sBcc)) {
                    // BCC is assigned as one raw trimmed string, with no splitting or @ check,
                    // unlike To and CC.
                    mail.BCC = sBcc.Trim();
                }

                if (!mail.Recipients.ResolveAll()) {
                    throw new Exception("Failed to resolve all recipients: " + sToAddress + ";" + sCc);
                }

                // Mail body
                switch (bodyType) {
                    case BodyType.HTML:
                        mail.HTMLBody = sBody;
                        break;
                    case BodyType.RTF:
                        mail.RTFBody = sBody;
                        break;
                    case BodyType.PlainText:
                        mail.Body = sBody;
                        break;
                    default:
                        throw new System.Exception("Bad email body type: " + bodyType);
                }
                // Attachments
                if (arrAttachments != null) {
                    foreach (var a in arrAttachments) {
                        if (File.Exists(a))
                            mail.Attachments.Add(a, Type.Missing, Type.Missing, Type.Missing);
                        else
                            throw new Exception("Attachment file is not found: \"" + a + "\"");
                    }
                }
                // Mail title
                if (!String.IsNullOrWhiteSpace(sSubject)) {
                    // A blank subject is left unset rather than replaced by a default.
                    mail.Subject = sSubject;
                }

                // Identify the account to use
                Outlook.Accounts Accounts = outlookApp.Session.Accounts;
                Outlook.Account account = null;
                // The first account whose SMTP address matches sFromAddress, ignoring case, is
                // used. If no account matches, nothing is sent.
                foreach (Outlook.Account acc in Accounts) {
                    if (acc.SmtpAddress.Equals(sFromAddress, StringComparison.CurrentCultureIgnoreCase)) {
                        account = acc;
                        break;
                    }
                }
                // Send the mail instruction
                if (account != null) {
                    // The cast to _MailItem selects the Send method, because MailItem also has a
                    // Send event with the same name.
                    mail.SendUsingAccount = account;
                    ((Outlook._MailItem)mail).Send();
                    bResult = true;
                }
                else
                    throw new Exception("Account does not exist in Outlook: " + sFromAddress);
            }
            catch (Exception e) {
                Console.WriteLine("ERROR: Failed to send mail: " + e.Message);
            }

            return bResult;
        }
    }

    [ComVisible(true)]
    [Guid("5366B40E-0E77-4914-801D-3FB30CD006D9")]
    [InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface SentEvent {
        [DispId(1)]
        void OperationCompleted(string Success);
    }
}
