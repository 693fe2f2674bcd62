/*
 * Builds HttpWebRequest objects that carry a bearer token plus the Gov-Client and Gov-Vendor
 * headers. create joins baseUri, endPoint and any query string, lets _create add those headers,
 * and then sets accept, authorisation, keep-alive, HTTP version and JSON content type. Each
 * subclass calls create and sets only its method. Device ID, screen, window, licence and version
 * values come from properties the caller sets before GetRequest; the other header values are read
 * from vatRequestHeaders.
 */
using System;
using System.Net;


namespace Jallevo.HMRC.MTD {
    // encapsulate request
    abstract class httpbase : ihttpbase {
        public string baseUri { get; set; }
        public string endPoint { get; set; }
        string querystring = "";
        /// <summary>
        /// Appended to the URL exactly as given, so it must already include its leading separator
        /// and any encoding.
        /// </summary>
        public string queryString { get { return querystring; } set { querystring = value; } }
        public string token { get; set; }
        public string request { get; set; }


        public bool ServerOs { get; set; } = false;


        public string screenResolution { get; set; } = "";
        public string windowSize { get; set; } = "";
        public string license { get; set; } = "";
        public string clientDeviceID { get; set; }
        public string productVersion { get; set; } = "";

        HttpWebRequest _create(string url) {

            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var oHTTPRequest = (HttpWebRequest)WebRequest.Create(url);

            // Only the timezone header is recorded here, and the text goes to the debug output.
            var trackingString = "";

            // Any failure while gathering local details stops header setting at that point and is
            // ignored. The request is still returned, carrying only the headers set before the
            // failure.
            try {
                oHTTPRequest.Headers["Gov-Client-Connection-Method"] = "DESKTOP_APP_DIRECT";
                oHTTPRequest.Headers["Gov-Client-Device-ID"] = clientDeviceID;

                oHTTPRequest.Headers["Gov-Client-User-IDs"] = "os=" + vatRequestHeaders.GovClientUserID();

                oHTTPRequest.Headers["Gov-Client-Timezone"] = vatRequestHeaders.GetTimezone();
                trackingString += "Gov-Client-Timezone:" + oHTTPRequest.Headers["Gov-Client-Timezone"] + "\n";

                oHTTPRequest.Headers["Gov-Client-Local-IPs"] = vatRequestHeaders.GetLocalIPAddress();

                // Example: a screenResolution of width=1920&height=1080 gives that text followed
                // by &scaling-factor=, the factor, then &colour-depth= and the depth.
                oHTTPRequest.Headers["Gov-Client-Screens"] = screenResolution + "&scaling-factor=" + vatRequestHeaders.ScalingFactor() + "&colour-depth=" + vatRequestHeaders.GetColourDepth();

                oHTTPRequest.Headers["Gov-Client-Window-Size"] = windowSize;



                // Manufacturer and model are percent-encoded so that spaces or slashes in them do
                // not break the header's layout.
                oHTTPRequest.Headers["Gov-Client-User-Agent"] = vatRequestHeaders.GetCleintOSDevice() + " (" + Uri.EscapeDataString(vatRequestHeaders.Manufacturer) + "/" + Uri.EscapeDataString(vatRequestHeaders.Model) + ")";

                oHTTPRequest.Headers["Gov-Vendor-Version"] = productVersion;

                // The product name is already percent-encoded in the literal, while license is
                // appended exactly as set.
                oHTTPRequest.Headers["Gov-Vendor-License-IDs"] = "Jallevo%20Business%20Manager=" + license;


                oHTTPRequest.Headers["Gov-Client-Mac-Addresses"] = vatRequestHeaders.GetMacAddresses();

                System.Diagnostics.Debug.WriteLine(trackingString);

            } catch (Exception) {
            }



            return oHTTPRequest;

        }

        public HttpWebRequest create() {

            string url = baseUri + endPoint;

            // A null or empty query string leaves the URL unchanged.
            if (!string.IsNullOrEmpty(queryString)) {

                url = url + queryString;

            }

            var oHTTPRequest = _create(url);

            oHTTPRequest.Accept = "application/vnd.hmrc.1.0+json";

            oHTTPRequest.Headers["Authorization"] = "Bearer " + token;

            oHTTPRequest.KeepAlive = false;



            oHTTPRequest.ProtocolVersion = System.Net.HttpVersion.Version10;


            oHTTPRequest.ContentType = "application/json";




            return oHTTPRequest;

        }


        public abstract HttpWebRequest GetRequest();

    }


    class httpGet : httpbase {

        public override HttpWebRequest GetRequest() {

            var oHTTPRequest = create();

            oHTTPRequest.Method = "GET";

            return oHTTPRequest;

        }

    }


    class httpPut : httpbase {

        public override HttpWebRequest GetRequest() {

            var oHTTPRequest = create();

            oHTTPRequest.Method = "PUT";

            // Allows at most four redirects. HttpWebRequest counts the header-length limit on the
            // next line in kilobytes.
            oHTTPRequest.MaximumAutomaticRedirections = 4;
            oHTTPRequest.MaximumResponseHeadersLength = 4;

            return oHTTPRequest;

        }

    }

    class httpPost : httpbase {
        public override HttpWebRequest GetRequest() {

            var oHTTPRequest = create();

            oHTTPRequest.Method = "POST";

            oHTTPRequest.MaximumAutomaticRedirections = 4;
            oHTTPRequest.MaximumResponseHeadersLength = 4;

            return oHTTPRequest;

        }
    }
}
