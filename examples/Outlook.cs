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
    }
}
