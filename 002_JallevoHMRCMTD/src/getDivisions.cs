/*
 * Builds a request to baseUri plus endPoint with a bearer token, keep-alive turned off, HTTP/1.0
 * and a form-encoded content type. It sets no method, so HttpWebRequest's default of GET applies,
 * and it sends nothing itself.
 */
using System;
using System.Net;

namespace Jallevo.HMRC.MTD {
    class getDivisions {
        public string baseUri { get; set; }
        public string endPoint { get; set; }
        public string token { get; set; }


        string EncodeUrl(string url) {

            return Uri.EscapeDataString(url);

        }

        public HttpWebRequest create() {

            var url = baseUri + endPoint;

            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var oHTTPRequest = (HttpWebRequest)WebRequest.Create(url);

            oHTTPRequest.Headers["Authorization"] = "Bearer " + token;

            oHTTPRequest.KeepAlive = false;



            oHTTPRequest.ProtocolVersion = System.Net.HttpVersion.Version10;


            oHTTPRequest.ContentType = "application/x-www-form-urlencoded";

            return oHTTPRequest;

        }


    }
}
