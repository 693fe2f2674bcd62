// Does a calling program's part for each library: creates the part's COM class by its ProgId,
// sets its properties from the arguments, runs its jobs and prints what comes back.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

static partial class Program
{
    static int Main(string[] args)
    {
        string part = args.Length > 0 ? args[0] : "";
        string[] rest = new string[Math.Max(args.Length - 1, 0)];
        Array.Copy(args, args.Length - rest.Length, rest, 0, rest.Length);
        switch (part)
        {
            case "updates": Updates(rest); break;
            case "hmrc": Hmrc(rest); break;
            case "mtd": Mtd(rest); break;
            case "outlook": Outlook(rest); break;
            case "merger": Merger(rest); break;
            case "validator": Validator(rest); break;
            case "transfer": Transfer(rest); break;
            case "tracker": Tracker(rest); break;
            default:
                Console.WriteLine("Examples.exe updates|hmrc|mtd|outlook|merger|validator|transfer|tracker <arguments>; see README.md");
                return 1;
        }
        return 0;
    }

    // Mono has no COM activation, so the class is found as a COM registry would find it: by the
    // ProgId attribute of a public class in the libraries beside this program.
    static dynamic Create(string progId)
    {
        foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        {
            Assembly assembly;
            try { assembly = Assembly.LoadFrom(dll); } catch (BadImageFormatException) { continue; }
            foreach (Type type in assembly.GetExportedTypes())
            {
                ProgIdAttribute id = type.GetCustomAttribute<ProgIdAttribute>();
                if (id != null && id.Value == progId) return Activator.CreateInstance(type);
            }
        }
        throw new ArgumentException("No class has the ProgId " + progId);
    }
}
