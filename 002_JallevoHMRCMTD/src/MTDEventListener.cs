using System;
using System.IO;

namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// Handles the next Done event of one instance, then lets go of it, so each new listener acts
    /// once. Hello's Problem is written to MTD.log when EventsLog is true; Hello2's Problem is the
    /// new device ID, stored in the file DeviceID where vatRequestHeaders.GetDeviceID reads it back.
    /// </summary>
    internal class MTDEventListener {

        // The folder of the log and the device ID; tests point it at a folder of their own.
        internal static string Folder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jallevo", "MTD");

        static readonly object gate = new object();

        public void Subscribe(Hello m) {
            Hello.DoneHandler handler = null;
            handler = (sender, e) => {
                sender.Done -= handler;
                if (sender.EventsLog) Write("MTD.log", sender.Problem + Environment.NewLine, true);
            };
            m.Done += handler;
        }

        public void Subscribe2(Hello2 m) {
            Hello2.DoneHandler handler = null;
            handler = (sender, e) => {
                sender.Done -= handler;
                Write("DeviceID", sender.Problem, false);
            };
            m.Done += handler;
        }

        internal static string FilePath(string name) {
            return Path.Combine(Folder, name);
        }

        static void Write(string name, string text, bool append) {
            lock (gate) {
                Directory.CreateDirectory(Folder);
                if (append) File.AppendAllText(FilePath(name), text);
                else File.WriteAllText(FilePath(name), text);
            }
        }
    }
}
