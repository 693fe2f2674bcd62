/*
 * Builds a mail through the COM class found by its ProgId, with addresses, subject, body and an
 * optional attachment from the arguments, then sends it and prints the result. A failing send or
 * Installed call is printed as the exception's type and message, so the steps after it still run.
 */
using System;

static partial class Program
{
    // Examples.exe outlook <to> <cc> <subject> <body> [attachment]
    static void Outlook(string[] args)
    {
        dynamic outlook = Create("Jallevo.Outlook64");
        outlook.addressTo = args[0];
        outlook.addressCC = args[1];
        outlook.subject = args[2];
        outlook.body = args[3];
        // The attachment is set only when a fifth argument is given.
        if (args.Length > 4) outlook.attachment = args[4];
        try
        {
            outlook.send(false);
            Console.WriteLine("send: done");
        }
        catch (Exception e)
        {
            Console.WriteLine("send: " + e.GetType().Name + ": " + e.Message);
        }
        // Whether Outlook is registered: Mono has no COM registry, so this throws here.
        try { Console.WriteLine("Installed: " + outlook.Installed()); }
        catch (Exception e) { Console.WriteLine("Installed: " + e.GetType().Name + ": " + e.Message); }
        Console.WriteLine("sendEmailViaOutlook: " + Jallevo.Outlook64.OfficeOutlook.sendEmailViaOutlook("", args[0], args[1], args[2], args[3], Jallevo.Outlook64.OfficeOutlook.BodyType.PlainText));
    }
}
