using Outlook = Microsoft.Office.Interop.Outlook;

namespace Jallevo.Outlook64
{
    public partial class OfficeOutlook : ISend
    {
        /// <summary>
        /// Builds the item from the properties and shows it (interactive) or sends it; the item's
        /// Send and Close events report "true" or "close" through OperationCompleted.
        /// </summary>
        private void _send()
        {
            Outlook.MailItem mail = this._newMailItem();
            ((Outlook.ItemEvents)mail).Send += Message_Sent;
            ((Outlook.ItemEvents)mail).Close += Message_NotSent;

            if (this._interactive)
                mail.Display(false);
            else
                ((Outlook._MailItem)mail).Send();
        }
    }
}
