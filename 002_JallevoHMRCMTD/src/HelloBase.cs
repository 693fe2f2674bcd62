/*
 * Sends GET requests that ask for HMRC version 1.0 JSON and reduces each reply to its message
 * text. HelloBase joins baseUri and endPoint into the URL and sets the accept and content headers.
 * The subclasses add a bearer token where they need one and send the request. On success the
 * result is the message field of the JSON reply; on failure it is the exception message, so
 * success and error both come back as plain strings.
 */
using System;
using System.Net;


using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Jallevo.HMRC.MTD {
    abstract class HelloBase {

        public string baseUri { get; set; }
        public string endPoint { get; set; }


        public HttpWebRequest GetHttpRequest() {

            var url = baseUri + endPoint;

            // Adds TLS 1.1 and 1.2 to the process-wide protocol set without removing any protocol
            // already enabled. The change affects every later request in the process.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var oHTTPRequest = (HttpWebRequest)WebRequest.Create(url);

            oHTTPRequest.Accept = "application/vnd.hmrc.1.0+json";

            oHTTPRequest.ContentType = "application/json";

            oHTTPRequest.Method = "GET";

            return oHTTPRequest;

        }

        /// <summary>
        /// Returns the message value of the JSON reply. A missing message key or a body that is not
        /// a flat string map throws out of the inner block, and the outer catch returns that
        /// exception's message.
        /// </summary>
        public string GetResponse(HttpWebRequest oHTTPRequest) {

            string output = "Failed";

            try {

                var response = (HttpWebResponse)oHTTPRequest.GetResponse();

                using (System.IO.Stream responseStream = response.GetResponseStream()) {

                    try {

                        using (System.IO.StreamReader resreader = new System.IO.StreamReader(responseStream)) {


                            string result = resreader.ReadToEnd();


                            // now de-serialise json response
                            Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);

                            output = tokenEndpointDecoded["message"];

                        }

                    } catch (WebException e) {

                        // Unsuccessful HTTP response from service
                        if (e.Status == WebExceptionStatus.ProtocolError) {


                            if (e.Response is HttpWebResponse resp) {



                                using (var reader = new System.IO.StreamReader(resp.GetResponseStream())) {

                                    var objText = reader.ReadToEnd();

                                    dynamic data = JsonConvert.DeserializeObject(objText);


                                    output = data.message;

                                }


                            }

                        }



                    }

                }


            }

            //overall unsuccessful service connection
            catch (Exception e) {

                // Exception.Message is normally set, so the ToString branch is only a fallback.
                var found = e.Message;

                if (found != null) {

                    output = found;

                } else {

                    output = e.ToString();
                }


            }

            return output;

        }


    }


    /// <summary>
    /// Sends the base request as built, with no Authorization header.
    /// </summary>
    class HelloWorld : HelloBase {
        public string Hello() {

            var webRequest = GetHttpRequest();

            return GetResponse(webRequest);

        }
    }



    /// <summary>
    /// Adds the server token as a bearer header before sending. If the token is unset, the header
    /// still reads "Bearer " followed by nothing.
    /// </summary>
    class HelloApp : HelloBase {
        public string ServerToken { get; set; }

        public string Hello() {

            var webRequest = GetHttpRequest();

            webRequest.Headers["Authorization"] = "Bearer " + ServerToken;

            return GetResponse(webRequest);

        }
    }

    class HelloUser : HelloBase {


        public string Token { get; set; }
        public string ProgressUpdate { get; set; }

        /// <summary>
        /// ProgressUpdate is set before the call, replaced by the message on success or by the
        /// exception message on failure, and returned in both cases. Callers can also read it
        /// afterwards.
        /// </summary>
        public async Task<string> AsyncHello() {

            ProgressUpdate = "test";


            var oHTTPRequest = GetHttpRequest();

            oHTTPRequest.Headers["Authorization"] = "Bearer " + Token;

            try {

                // An error status from the server arrives as an exception here and is handled by
                // the catch below.
                var Response = await oHTTPRequest.GetResponseAsync();

                using (var ResponseReader = new System.IO.StreamReader(Response.GetResponseStream())) {

                    var ResponseText = await ResponseReader.ReadToEndAsync();

                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(ResponseText);

                    ProgressUpdate = tokenEndpointDecoded["message"];

                    return ProgressUpdate;
                }

            } catch (Exception ex) {
                var response = ex.Message;
                if (response != null) {
                    ProgressUpdate = response;

                } else {



                    ProgressUpdate = ex.ToString();

                }
            }


            return ProgressUpdate;


        }



    }

}
