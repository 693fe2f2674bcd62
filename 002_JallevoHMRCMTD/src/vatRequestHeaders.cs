using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// The values of the fraud-prevention headers, read from this machine and percent-encoded
    /// where the header format needs it.
    /// </summary>
    internal static class vatRequestHeaders {

        /// <summary>
        /// The device ID that Hello2.GenerateDeviceID stored, or "" while none is stored.
        /// </summary>
        public static string GetDeviceID() {
            string file = MTDEventListener.FilePath("DeviceID");
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }

        public static string GovClientUserID() {
            return Uri.EscapeDataString(Environment.UserName);
        }

        /// <summary>
        /// The local offset from UTC, for example "UTC+01:00".
        /// </summary>
        public static string GetTimezone() {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return "UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }

        public static string GetLocalIPAddress() {
            return string.Join(",", Interfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => Uri.EscapeDataString(a.Address.ToString())));
        }

        public static string ScalingFactor() {
            // Windows Forms opens the display first, for Mono's drawing to share: where drawing
            // opens its own, that fails now and then on a busy machine.
            GetColourDepth();
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) {
                return (g.DpiX / 96f).ToString(CultureInfo.InvariantCulture);
            }
        }

        public static int GetColourDepth() {
            return Screen.PrimaryScreen.BitsPerPixel;
        }

        /// <summary>
        /// The OS family and version, for example "Windows/10.0.17134.0".
        /// </summary>
        public static string GetCleintOSDevice() {
            OperatingSystem os = Environment.OSVersion;
            string family = os.Platform == PlatformID.Win32NT ? "Windows" : os.Platform.ToString();
            return Uri.EscapeDataString(family) + "/" + Uri.EscapeDataString(os.Version.ToString());
        }

        public static string Manufacturer { get { return Machine("SystemManufacturer", "sys_vendor"); } }

        public static string Model { get { return Machine("SystemProductName", "product_name"); } }

        /// <summary>
        /// The MAC addresses of the network adapters, for example "00%3A1A%3A2B%3A3C%3A4D%3A5E".
        /// </summary>
        public static string GetMacAddresses() {
            return string.Join(",", Interfaces().Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .Where(b => b.Length > 0)
                .Select(b => Uri.EscapeDataString(string.Join(":", b.Select(x => x.ToString("x2"))))));
        }

        static IEnumerable<NetworkInterface> Interfaces() {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
        }

        // Windows keeps the maker and model in the BIOS key; elsewhere they are read from the DMI files.
        static string Machine(string value, string dmi) {
            string file = "/sys/class/dmi/id/" + dmi;
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", value, null) as string
                ?? (File.Exists(file) ? File.ReadAllText(file).Trim() : "");
        }
    }
}
