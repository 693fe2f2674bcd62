using System.Net;

namespace Jallevo.HMRC.MTD {
    // Class used to check that the internet can be reached.
    internal static class ConnectivityStatus {

        /// <summary>
        /// Returns true only if a stream to the check address can be opened. Any exception, such as
        /// no network, a DNS failure or a refused connection, gives false rather than propagating.
        /// </summary>
        internal static bool Available()  {

            string checkurl = "http://www.google.com";

            try {

                // Both the client and the stream are disposed before the result is returned;
                // nothing is read from the stream.
                using (var client = new WebClient())
                using (var stream = client.OpenRead(checkurl))
                    return true;

            }
            catch {
                return false;
            }
        }

    }
}
