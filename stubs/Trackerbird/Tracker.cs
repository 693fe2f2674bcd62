// Stand-in for the Trackerbird.Tracker usage-analytics library, which no registry here serves:
// the members that 007's WsTrackerbird calls. It keeps its configuration, refuses calls out of
// order, writes each tracked event as a line to events.txt in the given path, checks a
// connection with one HTTP request, and, having no update server, finds no new version.
using System;
using System.IO;
using System.Net;

namespace Trackerbird.Tracker
{
    public enum GenericReturn { OK = 0, NoFilePath = 1, NoConfig = 2, NotStarted = 3 }

    public enum ConfigCheckReturn { OK = 0, NoFilePath = 1, NoConfig = 2 }

    public enum ConnectionReturn { OK = 0, ConnectionFailed = 1 }

    public enum VersionCheckReturn { NoNewVersion = 0, NewVersionAvailable = 1 }

    public static class TBConfig
    {
        // Product is the configuration each event line carries; null until CreateConfig.
        internal static string FilePath, Product, Edition;
        internal static bool Started;

        // A new path begins anew: no configuration, not started.
        public static GenericReturn SetFilePath(string filePath)
        {
            FilePath = filePath;
            Product = null;
            Started = false;
            return GenericReturn.OK;
        }

        /// <summary>
        /// The url and the last flag are ignored, so no data is ever sent anywhere, whereas the
        /// Trackerbird library sends its data to the server at that url.
        /// </summary>
        public static GenericReturn CreateConfig(string url, string productId, string productVersion, string productBuildNumber, bool option)
        {
            if (FilePath == null) return GenericReturn.NoFilePath;
            Product = string.Join("\t", productId, productVersion, productBuildNumber);
            Edition = "";
            return GenericReturn.OK;
        }

        public static GenericReturn SetProductEdition(string productEdition)
        {
            if (Product == null) return GenericReturn.NoConfig;
            Edition = productEdition;
            return GenericReturn.OK;
        }
    }

    public static class TBApp
    {
        /// <summary>
        /// doSync and option are ignored, so nothing is synchronised on start, as the Trackerbird
        /// library can do with its server.
        /// </summary>
        public static GenericReturn Start(bool doSync, bool option)
        {
            if (TBConfig.Product == null) return GenericReturn.NoConfig;
            TBConfig.Started = true;
            return GenericReturn.OK;
        }

        public static GenericReturn Stop(bool doSync)
        {
            if (!TBConfig.Started) return GenericReturn.NotStarted;
            TBConfig.Started = false;
            return GenericReturn.OK;
        }

        public static GenericReturn EventTrack(string category, string eventName, object extra, bool option)
        {
            return Write(category, eventName, "");
        }

        public static GenericReturn EventTrackNum(string category, string eventName, double customValue, object extra, bool option)
        {
            return Write(category, eventName, customValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static GenericReturn EventTrackTxt(string category, string eventName, string customValue, object extra, bool option)
        {
            return Write(category, eventName, customValue);
        }

        static GenericReturn Write(string category, string eventName, string value)
        {
            if (!TBConfig.Started) return GenericReturn.NotStarted;
            File.AppendAllText(Path.Combine(TBConfig.FilePath, "events.txt"),
                string.Join("\t", DateTime.UtcNow.ToString("o"), TBConfig.Product, TBConfig.Edition, category, eventName, value) + Environment.NewLine);
            return GenericReturn.OK;
        }

        public static ConfigCheckReturn ConfigCheck()
        {
            if (TBConfig.FilePath == null) return ConfigCheckReturn.NoFilePath;
            return TBConfig.Product != null ? ConfigCheckReturn.OK : ConfigCheckReturn.NoConfig;
        }

        public static ConnectionReturn ConnectionCheck(string url, string productId)
        {
            try
            {
                using (WebRequest.Create(url).GetResponse()) return ConnectionReturn.OK;
            }
            catch (WebException)
            {
                return ConnectionReturn.ConnectionFailed;
            }
        }

        public static VersionCheckReturn VersionCheck(out string internalNewVersion, out string userFriendlyNewVersion, out string downloadURL, out string changelogURL)
        {
            internalNewVersion = userFriendlyNewVersion = downloadURL = changelogURL = "";
            return VersionCheckReturn.NoNewVersion;
        }
    }
}
