// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook): Outlook is a host
// program that can't run here, so these are only the types and members that 003's OfficeOutlook
// uses, as plain interfaces. Nothing implements them; no mail is sent.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlImportance { olImportanceHigh = 2 }

    public interface Application
    {
        // Typed as the item it makes, so that its result is a MailItem without a cast, as the
        // embedded interop types let callers write it.
        MailItem CreateItem(OlItemType ItemType);
        NameSpace Session { get; }
    }

    public interface NameSpace
    {
        Accounts Accounts { get; }
    }

    public interface Accounts : IEnumerable { }

    public interface Account
    {
        string SmtpAddress { get; }
    }

    public interface _MailItem
    {
        string Subject { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string RTFBody { get; set; }
        OlImportance Importance { get; set; }
        Account SendUsingAccount { get; set; }
        Attachments Attachments { get; }
        Recipients Recipients { get; }
        void Display(object Modal);
        void Send();
    }

    public delegate void ItemEventHandler(ref bool Cancel);

    // The item's events; Send shares its name with _MailItem.Send(), so callers cast to one side.
    public interface ItemEvents
    {
        event ItemEventHandler Send;
        event ItemEventHandler Close;
    }

    public interface MailItem : _MailItem, ItemEvents { }

    public interface Attachments
    {
        void Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Recipients
    {
        void Add(string Name);
        bool ResolveAll();
    }
}
