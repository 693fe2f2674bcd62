// Stand-in for the backup transfer service that 006's Net_MTOM_API sender and receiver call (the
// real one can't be had). Each call is POST /<action>?<fields>, a block travels as the raw body.
// It keeps backup registrations in memory, stores uploaded blocks under its folder by location
// ("C_x\P_y\S_z\S_n") and file name, serves them back and gives a stored file's length and hash.
// A refusal is an error status with the reason as text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Stubs
{
    public class TransferService : StubService
    {
        readonly string store;
        // Serial numbers by customer, product, slot and file name.
        readonly ConcurrentDictionary<string, string> backups = new ConcurrentDictionary<string, string>();

        public TransferService(string storeFolder)
        {
            store = Path.GetFullPath(storeFolder);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var fields = context.Request.QueryString;
            string action = context.Request.Url.AbsolutePath;
            action = action.Substring(action.LastIndexOf('/') + 1);
            // The sender registers the name as the caller gave it, maybe with its folder.
            string name = Path.GetFileName((fields["name"] ?? "").Replace('\\', '/'));
            string key = fields["uci"] + "|" + fields["upi"] + "|" + fields["slot"] + "|" + name;
            string reply = "OK";
            switch (action)
            {
                case "register":
                    backups[key] = fields["serial"];
                    break;
                case "activate":
                case "validate":
                case "restore":
                    if (!backups.TryGetValue(key, out string serial)) throw new InvalidOperationException("Unknown customer backup!");
                    if (serial != fields["serial"]) throw new InvalidOperationException("Serial number does not match!");
                    break;
                case "upload":
                    string path = StoredPath(fields["location"], name);
                    long offset = long.Parse(fields["offset"]);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Offset 0 starts the file afresh; any other offset must be the stored length.
                    using (var file = new FileStream(path, offset == 0 ? FileMode.Create : FileMode.Append))
                    {
                        if (file.Length != offset) throw new InvalidOperationException("Offset " + offset + " is not the stored length " + file.Length);
                        context.Request.InputStream.CopyTo(file);
                    }
                    break;
                case "download":
                    using (var file = File.OpenRead(StoredPath(fields["location"], name)))
                    {
                        file.Position = long.Parse(fields["offset"]);
                        byte[] block = new BinaryReader(file).ReadBytes(int.Parse(fields["size"]));
                        context.Response.ContentLength64 = block.Length;
                        context.Response.OutputStream.Write(block, 0, block.Length);
                        context.Response.Close();
                        return;
                    }
                case "stat":
                    path = StoredPath(fields["location"], name);
                    using (var md5 = MD5.Create())
                    using (var file = File.OpenRead(path))
                        reply = file.Length + " " + BitConverter.ToString(md5.ComputeHash(file));
                    break;
                default:
                    Reply(context, 404, "text/plain", "No such call: " + action);
                    return;
            }
            Reply(context, 200, "text/plain", reply);
        }

        // The location comes with backslashes; the file stays inside the store folder.
        string StoredPath(string location, string name)
        {
            string path = Path.GetFullPath(Path.Combine(store, (location ?? "").Replace('\\', '/'), name));
            if (!path.StartsWith(store + Path.DirectorySeparatorChar)) throw new UnauthorizedAccessException("Outside the store: " + location);
            return path;
        }
    }
}
