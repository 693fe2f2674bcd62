/*
 * Keeps the request values and builds a new request from them on each call; requestBroker<T> fixes
 * the builder type once, while the base class takes it per call.
 */
using System.Net;

namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// Carries the request values into a new httpGet, httpPost or httpPut and returns its request.
    /// </summary>
    class requestBroker {
        public string baseUri { get; set; }
        public string endPoint { get; set; }
        public string token { get; set; }
        /// <summary>
        /// The optional values start as "" and serverOs as false, so unset ones reach the builder
        /// empty rather than null; baseUri, endPoint and token have no default.
        /// </summary>
        public string queryString { get; set; } = "";
        public string screenResolution { get; set; } = "";
        public string windowSize { get; set; } = "";
        public string license { get; set; } = "";
        public string productVersion { get; set; } = "";
        public bool serverOs { get; set; } = false;
        public string clientDeviceID { get; set; } = "";

        public HttpWebRequest CreateRequest<T>() where T : httpbase, new() {
            // Each call copies all ten values afresh, so later changes to the broker reach the
            // next request.
            var http = new T() {
                baseUri = baseUri, endPoint = endPoint, token = token, queryString = queryString,
                screenResolution = screenResolution, windowSize = windowSize, license = license,
                productVersion = productVersion, ServerOs = serverOs, clientDeviceID = clientDeviceID
            };
            return http.GetRequest();
        }

        public HttpWebRequest PutRequest() {
            return CreateRequest<httpPut>();
        }
    }

    class requestBroker<T> : requestBroker where T : httpbase, new() {
        public HttpWebRequest GetRequest() {
            return CreateRequest<T>();
        }
    }
}
