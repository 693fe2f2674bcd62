/*
 * Calls the HMRC Making Tax Digital REST API for COM and .NET callers. Properties hold the
 * settings, tokens and request inputs; public methods start a call; results come back in
 * ProgressUpdate and, for many calls, through the OperationCompleted event. Each request is built
 * by requestBroker from BaseUri, an endpoint filled with Vrn, Ni, Empid or PeriodId, and a bearer
 * token, where most POSTs and PUTs fall back from AccessToken to ServerToken. OAuth needs an
 * order: GetCode or ZxswiTqc creates State and Code_Verifier, the user authorises, SetCode
 * exchanges the code, and RefreshToken or NewToken later renews AccessToken. Event messages read
 * "success : action : text", with success 1 or 0 and action naming the operation, while log lines
 * flow through Subscribe into Problem and the Done event.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;
using Jallevo.ZenlaNia.SoftwareUpdates;


namespace Jallevo.HMRC.MTD
{
    /// <summary>
    /// Registers the class for COM under the GUID and ProgId below. ClassInterfaceType.None stops a
    /// class interface being generated, and ComSourceInterfaces makes MTDEvent the outgoing
    /// interface through which COM clients receive the class's events.
    /// </summary>
    [
    // This Guid will be used as the CLS Type Identifier.
    // If this attribute is not present the CLS Type Identifier
    // will be created from the Assembly Guid and the Name of the Class. 	
     
    Guid("31C41ABE-A6AE-4A3F-B9DD-0C0710586B8D"),

        ProgId("Jallevo.MTD2018"),

    // This class is visible to COM
    ComVisible(true),
    // Allow events to be signalled to outside world
    // Determines whether a class interface is generated
    ClassInterface(ClassInterfaceType.None),
    ComSourceInterfaces(typeof(MTDEvent))
    ]

    public class Hello
    {
    #region constants
        /// <summary>
        /// Signature of the Done event raised by Subscribe for each log line; the sender is this
        /// instance and the EventArgs is the public field e.
        /// </summary>
        public delegate void DoneHandler(Hello m, EventArgs e);

        /// <summary>
        /// Redirect URI used by _getOauthCodeUri and GetToken() when RedirectType selects neither
        /// of the other two; _refreshToken always sends this one.
        /// </summary>
        private const string RedirectUriDesktop = "urn:ietf:wg:oauth:2.0:oob";
        /// <summary>
        /// Redirect URI chosen by _getOauthCodeUri when RedirectType is 2; on the exchange side
        /// only GetToken(bool), reached through _SetCode, sends it.
        /// </summary>
        private const string RedirectUriLocalhost = "http://localhost:59473/";
        /// <summary>
        /// Redirect URI for RedirectType 3, the default; _getOauthCodeUri and GetToken() both pick
        /// it for 3, so the authorise and exchange steps send the same value.
        /// </summary>
        private const string RedirectUriDesktopAuto = "urn:ietf:wg:oauth:2.0:oob:auto";
        /// <summary>
        /// Space-separated scopes put in the authorisation URI whenever Scope is null or empty.
        /// </summary>
        private readonly string defaultScope = "read:vat write:vat write:sent-invitations";

        /// <summary>
        /// Activity codes stored in ProcessID before a GET; _get copies ProcessID into the middle
        /// field of the event message and picks its success log line from it.
        /// </summary>
        private const byte ACTIVITY_VATObligations = 20;
        private const byte ACTIVITY_ViewVAT = 30;
        private const byte ACTIVITY_ViewLiabilities = 50;
        /// <summary>
        /// Set by _validateHeaders, but _getSync puts its own action value in the returned text, so
        /// this code shows only in ProcessID.
        /// </summary>
        private const byte ACTIVITY_HeadersValidation = 80;
    #endregion

        //Event Definition
        public event OperationCompletedDelegate OperationCompleted;
        /// <summary>
        /// Kept out of COM type export; COM clients get OperationCompleted through the MTDEvent
        /// source interface instead.
        /// </summary>
        [ComVisible(false)]
        public delegate void OperationCompletedDelegate(string message);

        /// <summary>
        /// Raised by Subscribe after each LogRequest or LogResponse call; with no handlers attached
        /// the null-conditional invoke skips it.
        /// </summary>
        public event DoneHandler Done;
        public event EventHandler DoneEvent = (object e, EventArgs a) => { };
        /// <summary>
        /// Passed as the EventArgs of every Done invocation; it starts null, so Done handlers get
        /// null unless a caller sets it.
        /// </summary>
        public EventArgs e = null;

        public string ProductVersion { get; set; }
        /// <summary>
        /// Last log line written through Subscribe, prefixed with Request or Response and the local
        /// time; Done handlers read it here.
        /// </summary>
        public string Problem
        { get { return problem; }
          protected set { problem = value; } }
        public string VatData { get; set; }
        public string Vrn { get; set; }
        //DataServices, get functions are members of the class DataServices
        public DataServices DataServices { get; set; }


        public string IpAddress { get; set; } = "";
        /// <summary>
        /// ScreenResolution, WindowSize, License, ServerOS and ClientDeviceID are copied into the
        /// brokers for GETs and the VAT return POST; the PUT and test-user POST brokers get only
        /// BaseUri, endpoint and token.
        /// </summary>
        public string ScreenResolution { get; set; }= "";
        public string WindowSize { get; set; } = "";
        public string License { get; set; } = "";
        public bool ServerOS { get; set; } = false;
        /// <summary>
        /// Filled once per instance from vatRequestHeaders.GetDeviceID() at construction; a caller
        /// can overwrite it before any request.
        /// </summary>
        public string ClientDeviceID { get; set; } = vatRequestHeaders.GetDeviceID();

        /// <summary>
        /// Authorisation code from the redirect; SetCode stores it, and DoHMRCOAuth exchanges it
        /// when set or opens the browser when it is null.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Verifier created by _getOauthCodeUri and sent back in the code exchange, so the exchange
        /// has to run on the same instance that built the authorisation URI; otherwise it is null.
        /// </summary>
        private string Code_Verifier { get; set; }
        private string State { get; set; }
        private string Code_Challenge { get; set; }
        /// <summary>
        /// Sent in the authorisation URI, the code exchange and the refresh; _refreshToken stops
        /// with error 1001 when it is null or empty.
        /// </summary>
        public string ClientID { get; set; } = "";
        public string ClientSecret { get; set; } = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// Bearer token used whenever AccessToken is null or empty by _getToken, _getSync and the
        /// inline checks; GETs built by _getRequest do not fall back to it. HelloApp also sends it.
        /// </summary>
        public string ServerToken { get; set; } = "YOUR_SERVER_TOKEN";
        /// <summary>
        /// Prefix for every endpoint and for oauth/authorize and oauth/token; endpoints are
        /// appended with plain concatenation, so it has to end with a slash.
        /// </summary>
        public string BaseUri { get; set; } = "https://test-api.service.hmrc.gov.uk/";
        public bool EventsLog { get; set; } = false;

        private string problem = "";
        //6July2018
        public string ObligationStatus { get; set; } = "O";
        //26July2018
        public string ObligationUri { get; set; } = "organisations/vat/{vrn}/obligations";
        /// <summary>
        /// Same {vrn} rule as ObligationUri, used by _getVatLiabilities.
        /// </summary>
        public string LiabilitiesUri { get; set; } = "organisations/vat/{vrn}/liabilities";
        //12Aug2018
        public string HMRCRequest { get; set; }
        //12Aug2018
        public Customer Customer { get; set; }
        public Product Product { get; set; }
        private Software Software { get; set; } = new Software();
        /// <summary>
        /// Bearer token for user-restricted calls; set by the code exchange, the refresh or
        /// SetAccessToken, and reported as ProgressUpdate after a successful exchange.
        /// </summary>
        private string AccessToken { get; set; }
        private string ServerMessage { get; set; }
        /// <summary>
        /// Refresh token from the last exchange; NewToken overwrites it before refreshing, and
        /// _refreshToken stops with error 1002 when it is empty.
        /// </summary>
        private string FreshToken { get; set; }
        /// <summary>
        /// expires_in as received from the token response, kept as text.
        /// </summary>
        private string ExpiresIn { get; set; }
        private string TestUser { get; set; }  // at the moment this is full text from Hmrc for create test user API
        private string TestOrganisation { get; set; } // at the moment this is full text from Hmrc for create Organisation API
        /// <summary>
        /// Activity code read by _get; the VAT GET helpers set it before each call, and the
        /// self-assessment GETs leave whatever value it already holds.
        /// </summary>
        public byte ProcessID { get; set; } = ACTIVITY_ViewVAT;

        //gettEST AND SET METHODS
        public string VatFrom { get; set; } = "2018-01-01";
        /// <summary>
        /// VatFrom and VatTo bound the obligations query and are appended as from and to without
        /// escaping.
        /// </summary>
        public string VatTo { get; set; } = "2018-08-30";
        /// <summary>
        /// Bounds of the liabilities query, appended as from and to by _getVatLiabilities.
        /// </summary>
        public string VatLiabilitiesFrom { get; set; } = "2018-01-01";
        public string VatLiabilitiesTo { get; set; } = "2018-04-30";
        /// <summary>
        /// Selects the redirect URI: 3 picks RedirectUriDesktopAuto, 2 picks RedirectUriLocalhost
        /// in _getOauthCodeUri only, and any other value picks RedirectUriDesktop.
        /// </summary>
        public int RedirectType { get; set; } = 3;
        public string CallerId { get; set; } = "";
        /// <summary>
        /// Extra query text for GETs; _getRequest passes it to the broker only when it is
        /// non-empty, while _getSync always passes it.
        /// </summary>
        public string QueryString { get; set; } = "";
        /// <summary>
        /// When false, _get finishes without raising OperationCompleted; the VAT return POST and
        /// the token calls raise it regardless.
        /// </summary>
        public bool RaiseNotification { get; set; } = true;
        public string Scope { get; set; }
        public string Ni { get; set; }
        public string Empid { get; set; }
        /// <summary>
        /// Used as the last segment of the single-period self-employment endpoint.
        /// </summary>
        public string PeriodId { get; set; }
        /// <summary>
        /// Passed through Uri.EscapeDataString before joining the returns path, so a character such
        /// as '#' becomes %23 and stays inside the path segment.
        /// </summary>
        public string PeriodKey { get; set; }
        /// <summary>
        /// Shared result slot: each operation clears it, then fills it with the response body or
        /// error text; GetCompany, GetVATReturn, GetLiabilities and GetVatObligations only read it.
        /// </summary>
        public string ProgressUpdate { get; set; }
        /// <summary>
        /// Receipt_ID, X_CorrelationId and Receipt_Timestamp are copied from the response headers
        /// of a successful VAT return POST; a failure leaves the earlier values in place.
        /// </summary>
        public string Receipt_ID { get; internal set; } = "";
        public string X_CorrelationId { get; internal set; } = "";
        public string Receipt_Timestamp { get; internal set; } = "";

//========================== Start of Validate Headers ===============================

        public string ValidateHeaders()
            { return _validateHeaders();
            }
        /// <summary>
        /// Calls the fraud-prevention header validation endpoint synchronously, using AccessToken
        /// or else ServerToken, and returns the combined result string from _getSync.
        /// </summary>
        private string _validateHeaders()
        {
            // ServicePointManager is process-wide, so this replaces the protocol set for every
            // later request in the process, unlike the token calls, which add TLS 1.1 and 1.2 with
            // |=.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var token = AccessToken;
            if (token == null || token == string.Empty)
            { token = ServerToken; }
            string uri = "test/fraud-prevention-headers/validate";
            ProcessID = ACTIVITY_HeadersValidation;
            return _getSync(uri, token);
            //return what regardless
        }

        /// <summary>
        /// Runs a blocking GET and returns success, action and text joined by " : ". For example, a
        /// good reply gives "1 : 200 : &lt;body&gt;" and any exception gives "0 : 200 :
        /// &lt;message&gt;". It raises no event.
        /// </summary>
        private string _getSync(string uri, string token)
        {
            int success = 0;
            int action = 200;
            try
            {
                // Unlike _getRequest, this broker gets the caller's token choice, and gets
                // QueryString even when it is empty.
                var rB = new requestBroker<httpGet>() { baseUri = this.BaseUri,
                    endPoint = uri,
                    token = token,
                    queryString = this.QueryString,
                    screenResolution = this.ScreenResolution,
                    windowSize = this.WindowSize,
                    license = this.License,
                    productVersion = this.ProductVersion,
                    serverOs = this.ServerOS,
                    clientDeviceID = this.ClientDeviceID
                };
        
                var request = rB.GetRequest();
                // A non-success HTTP status arrives here as a WebException, so the catch keeps
                // only the exception message and the error body is not read.
                var response = request.GetResponse();

                using (System.IO.Stream stream = response.GetResponseStream())
                using (StreamReader reader = new System.IO.StreamReader(stream))
                { ProgressUpdate = reader.ReadToEnd();
                    success = 1; }
            }
            catch (Exception ex)
            {
                var response = ex.Message;
                if (response != null)
                {
                    ProgressUpdate = response;
                }
                else
                {
                    ProgressUpdate = ex.ToString();
                }
            }
            return success + " : " + action + " : " + ProgressUpdate;  //allways return what regardless
        }

        public string GetIPAddress()
        {
           return IpAddress;
        }
//========================== End of Validate Headers ===============================        

        public string VatGetHeaderCorrelationID() { return X_CorrelationId; }
        /// <summary>
        /// Both values come from the last successful PostVATReturn; see _postVat.
        /// </summary>
        public string VatGetHeaderReceiptID() { return Receipt_ID; }
        public string GetExpiresIn() { return ExpiresIn;  }

        /// <summary>
        /// Returns the authorisation URI from _getOauthCodeUri, which also sets new State and
        /// Code_Verifier values; unlike GetCode it does not open a browser.
        /// </summary>
        public string ZxswiTqc() { return _getOauthCodeUri(); }

        /// <summary>
        /// Has to run before UpdateEUpdatePeriods, CreateSEUpdatePeriods, CreateAgent and
        /// CreateOrganisation, which read DataServices members without a null check.
        /// </summary>
        public void RequestDataServices() { DataServices = new DataServices(); }

        public string GetServerMessage() { return ServerMessage; }
        public string GetKey(string url) { return "YOUR_KEY"; }
        private string EncodeUrl(string url) { return Uri.EscapeDataString(url); }

      
        //================== QA National Insurance Tester 18 July 2018====================
        [System.STAThread]
        public string ValidJson()
        {
            // Builds a fixed sample company, serialises it with jsonise and returns what
            // jsonise.isvalid reports for that text; no request is sent.
            var company = new Company
            {
                //demands company number
                accountingType = "CASH",
                commencementDate = "2016-01-01",
                tradingName = "Acme Ltd.",
                businessDescription = "Accountancy services",
                businessAddressLineOne = "1 Acme Rd.",
                businessAddressLineTwo = "London",
                businessAddressLineThree = "Greater London",
                businessAddressLineFour = "United Kingdom",
                businessPostcode = "A9 9AA",
                accountingPeriod = new AccountingPeriod
                {
                    start = "2017-04-06",
                    end = "2018-04-05"
                }
            };

            jsonise js = new jsonise();
            var serialisedCompanyData = js.Serialize(company);
            return js.isvalid(serialisedCompanyData);
        }

        public string GetRequest()
        { return HMRCRequest; }

        /// <summary>
        /// A token set here is preferred over ServerToken wherever a fallback is made, and it is
        /// the only token _getRequest uses.
        /// </summary>
        public void SetAccessToken(string token) { AccessToken = token; }
        public string GetAccessToken() { return AccessToken; }
        public string GetFreshToken() { return FreshToken; }
        public string GetTestUser() { return this.TestUser; }
        /// <summary>
        /// Returns ProgressUpdate, whichever operation last wrote it.
        /// </summary>
        public string GetCompany() { return ProgressUpdate; }
        /// <summary>
        /// Blocks until the test-user POST ends, then returns the reply JSON or the message field
        /// of the error.
        /// </summary>
        public string CreateUser()
        { _createTestIndividualUser(); return this.TestUser; }
        public string CreateAgent()
        { _createAgent(); return TestOrganisation; }
        /// <summary>
        /// Posts caller-supplied JSON to a caller-supplied endpoint under BaseUri and returns the
        /// reply body or the error message field.
        /// </summary>
        public string NewOrganisation(string EndPointUri, string jsonString)
        {
            _createOrganisation(EndPointUri, jsonString); return TestOrganisation;
        }
        public string CreateOrganisation()
        { _createOrganisation(); return TestOrganisation; }
        /// <summary>
        /// Returns ProgressUpdate after the blocking POST; when Ni is empty it holds the
        /// requirement text instead.
        /// </summary>
        public string CreateSABusiness()
        { _createSABusiness(); return ProgressUpdate; }
        /// <summary>
        /// Supplies the body for UpdateaSABusiness from UpdatedCompanyDetails.get().
        /// </summary>
        private comp _updatedBusiness()
        {
            UpdatedCompanyDetails ucd = new UpdatedCompanyDetails();
            comp update = ucd.get();
            return update;
        }
        public string GetASelfEmploymentAnnualSummary()
        { _getASelfEmploymentAnnualSummary(); return ProgressUpdate; }
        /// <summary>
        /// _get is async void, so this returns once the request is in flight; unless the response
        /// completed synchronously, the return is the empty string set by _getVatObligations, and
        /// the body arrives through OperationCompleted and later in ProgressUpdate.
        /// </summary>
        public string VatObligations()
        { _getVatObligations(); return ProgressUpdate; }
        public string CheckLiabilities()
        { _getVatLiabilities(); return ProgressUpdate; }
        public string GetVatObligations() { return ProgressUpdate; }

        /// <summary>
        /// Raises OperationCompleted with one message. An exception thrown by a handler is caught,
        /// logged through LogResponse and not passed on, so the calling operation still completes.
        /// </summary>
        private void FireDelegate(string message)
        {
            string answer = "Error during application callback";
            try { OperationCompleted?.Invoke(message); }
            catch (Exception e)
            {
                var response = e.Message;
                if (response != null)
                { answer = response; }
                else { answer = e.ToString(); }
                LogResponse(answer);
            }
        }

        /// <summary>
        ///  Logging of requests and responses    
        /// </summary>    
        /// <param name="message">Parameter is a string for progressupdate</param>
        private void LogRequest(string message)
        { Subscribe("Request  time: " + DateTime.Now.ToLongTimeString() + " : " + message); }
        /// <summary>
        /// Both log helpers stamp the local time and hand the line to Subscribe, which stores it in
        /// Problem and raises Done.
        /// </summary>
        private void LogResponse(string message)
        { Subscribe("Response time: " + DateTime.Now.ToLongTimeString() + " : " + message); }
        private string _liabilitiesUri()
        { return this.LiabilitiesUri.Replace("{vrn}", Vrn); }
        private string _getVatLiabilities()
        {
            // Example: Vrn 123456789 gives
            // organisations/vat/123456789/liabilities?from=<VatLiabilitiesFrom>&to=<VatLiabilitiesTo>.
            string uri = _liabilitiesUri() + "?from=" + VatLiabilitiesFrom + "&to=" + VatLiabilitiesTo;
            ProgressUpdate = "";
            // Set before _get reads ProcessID, so the event message carries 50 and the success log
            // names liabilities.
            ProcessID = ACTIVITY_ViewLiabilities;
            _get(uri);
            return ProgressUpdate;
        }
        private string _obligStatus()
        { return ObligationStatus; }
        private string _obligUri()
        { return ObligationUri.Replace("{vrn}", Vrn); }
        private string _getVatObligations()
        {
            // Three query parameters: from and to from the period fields, and status from
            // ObligationStatus.
            string uri = _obligUri() + "?from=" + VatFrom + "&to=" + VatTo + "&status=" + _obligStatus();
            ProgressUpdate = "";
            ProcessID = ACTIVITY_VATObligations;
            LogRequest("Get VAt obligation for the period " + VatFrom + " to " + VatTo);
            _get(uri);
            return ProgressUpdate;
        }

        /// <summary>
        /// Clears ProgressUpdate first, so when VatData is empty both the return and the event text
        /// carry an empty result.
        /// </summary>
        public string PostVATReturn()
        { ProgressUpdate = "";
          _postVat();
          return ProgressUpdate;
        }
        public string GetVATReturn()
        { return ProgressUpdate; }
        public string GetLiabilities()
        { return ProgressUpdate; }
        public string ViewVATReturn()
        { ProgressUpdate = ""; _viewVat(); return ProgressUpdate; }
       
        private string _viewVat()
        {
            // A null PeriodKey makes Uri.EscapeDataString throw ArgumentNullException before any
            // request is built.
            string uri = "organisations/vat/" + Vrn + "/returns/" + Uri.EscapeDataString(PeriodKey);
            ProgressUpdate = "";
            ProcessID = ACTIVITY_ViewVAT;
            _get(uri);
            return ProgressUpdate;
        }

        /// <summary>
        /// Sends VatData as the VAT return body. The request and response are blocking despite the
        /// Task return type: the Task is already complete and holds the body length in bytes as
        /// text, or "0" when nothing was sent. OperationCompleted fires on every path with action
        /// 10.
        /// </summary>
        Task<string> _postVat()
        {
            byte[] data = new byte[0];
            string endPoint = "organisations/vat/" + Vrn + "/returns";
            var json = VatData;
            int success = 0;
            int action = 10;

            // Null or empty VatData skips the request entirely; success stays 0, and the event
            // reads "0 : 10 : " plus whatever ProgressUpdate holds.
            if ( json != null && !( json == string.Empty ))
            {
                var token = AccessToken;
                if (token == null || token == string.Empty)
                { token = ServerToken; }
                var rB = new requestBroker {
                    baseUri = this.BaseUri,
                    endPoint = endPoint,
                    token = token,
                    screenResolution = this.ScreenResolution,
                    windowSize = this.WindowSize,
                    license = this.License,
                    productVersion = this.ProductVersion,
                    serverOs = this.ServerOS,
                    clientDeviceID = this.ClientDeviceID
                };

                var request = rB.CreateRequest<httpPost>();

                // ASCII encoding turns each non-ASCII character into '?'; ContentLength must match
                // the byte count written below.
                data = System.Text.Encoding.ASCII.GetBytes(json);
                request.ContentLength = data.Length;

                // Opened outside the try, so a failure to connect here throws out of PostVATReturn
                // instead of being reported in ProgressUpdate.
                var requestStream = request.GetRequestStream();
                
                try {
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Close();
                    var response = (HttpWebResponse)request.GetResponse();

                    ProgressUpdate = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    success = 1;
                    // Header names are compared after ToUpper on both sides, so any casing
                    // matches; other headers are ignored.
                    for (int i = 0; i < response.Headers.Count; i++)
                    {
                        if(response.Headers.Keys[i].ToUpper() == "Receipt-ID".ToUpper())
                        { Receipt_ID = response.Headers[i];  }
                        else if (response.Headers.Keys[i].ToUpper() == "X-CorrelationId".ToUpper() )
                        { X_CorrelationId = response.Headers[i]; }
                        else if (response.Headers.Keys[i].ToUpper() == "Receipt-Timestamp".ToUpper())
                        { Receipt_Timestamp = response.Headers[i]; }
                        else { } //ignore all other headers inc. 
                    }
                    response.Close();
                    // exception handler for catching error response from API
                }
                catch (System.Net.WebException e)
                {
                    // With an error response, its body is appended straight after the exception
                    // message, with no separator.
                    if (e.Response != null)
                    {
                        using (System.IO.Stream s = e.Response.GetResponseStream())
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(s))
                        { ProgressUpdate = e.Message + sr.ReadToEnd(); }
                    }
                    else
                    { ProgressUpdate = e.Message; }
                }
            }
            // Lets of be Tap friendly and raise the event
            FireDelegate(success + " : " + action + " : " + ProgressUpdate);
            return Task.FromResult(data.Length.ToString());
        }

       
        //============SA Handlers
        //not a page in the api yet
        private string _getASelfEmploymentAnnualSummary()
        {
            ProgressUpdate = "";
            // The tax year is fixed in the path; Ni and Empid are inserted as they stand.
            string uri = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/2017-18";
            _get(uri);
            return ProgressUpdate;
        }

        /// <summary>
        /// Builds a GET with AccessToken only; there is no ServerToken fallback here, so an empty
        /// AccessToken goes to the broker as it is.
        /// </summary>
        private System.Net.HttpWebRequest _getRequest(string uri)
        {
            var rB = new requestBroker<httpGet>()
            {
                baseUri = this.BaseUri,
                endPoint = uri,
                token = this.AccessToken,
                screenResolution = this.ScreenResolution,
                windowSize = this.WindowSize,
                license = this.License,
                productVersion = this.ProductVersion,
                serverOs = this.ServerOS,
                clientDeviceID = this.ClientDeviceID
            };

            // The broker is rebuilt with queryString only when QueryString has text, so an empty
            // value never reaches it.
            if (!String.IsNullOrEmpty(this.QueryString))
            {
                rB = new requestBroker<httpGet>()
                {
                    baseUri = this.BaseUri,
                    endPoint = uri,
                    token = this.AccessToken,
                    queryString = this.QueryString,
                    screenResolution = this.ScreenResolution,
                    windowSize = this.WindowSize,
                    license = this.License,
                    productVersion = this.ProductVersion,
                    serverOs = this.ServerOS,
                    clientDeviceID = this.ClientDeviceID
                };
            }
            return rB.GetRequest();
        }

        /// <summary>
        /// Shared GET routine for the VAT and self-assessment reads. Because it is async void, it
        /// returns to its caller at the first pending await. The outcome is then written to
        /// ProgressUpdate and logged, and when RaiseNotification is true it is sent through
        /// OperationCompleted as success : action : text.
        /// </summary>
        private async void _get(string uri)
        {
            int success = 0;
            // The action is captured before the await, so the event carries the ProcessID in force
            // when the request started.
            byte action = ProcessID;
            var Request = _getRequest(uri);
            try
            {
                using (var Response = await Request.GetResponseAsync())
                using (var ResponseReader = new System.IO.StreamReader(Response.GetResponseStream()))
                { ProgressUpdate = await ResponseReader.ReadToEndAsync();
                  success = 1;
                  // Only the three VAT activities log a success line; self-assessment GETs log
                  // nothing on success.
                  if (ProcessID == ACTIVITY_VATObligations ) { LogResponse("Get VAT obligations passed"); }
                  else if (ProcessID == ACTIVITY_ViewVAT ) { LogResponse("View VAT submission passed"); }
                  else if (ProcessID == ACTIVITY_ViewLiabilities) { LogResponse("View VAT Liabilities passed"); }
                  else { }
                }
            }
            catch (System.Net.WebException e)
            {
                // With an error response, its body replaces ProgressUpdate whether or not the
                // status is a protocol error; without one, only the exception message is kept.
                if (e.Response != null)
                {
                    LogResponse("Error retrieving data: " + e.Message);

                    //   show the value of StatusCode as a number and as a string passed from MTD
                    if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                    {
                        if (e.Response is HttpWebResponse responses)
                            using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                            { ProgressUpdate = await reader.ReadToEndAsync(); }
                    }
                    else { //no status provided from MTD
                            using (var ss = e.Response.GetResponseStream())
                            using (var sr = new System.IO.StreamReader(ss))
                                { ProgressUpdate = sr.ReadToEnd(); }
                         }
                }
                else { ProgressUpdate = e.Message; LogResponse(ProgressUpdate); }
            }
            catch (Exception ex)
            {
                var response = ex.Message;
                if ( response != null) { ProgressUpdate = response; }
                else{ ProgressUpdate = ex.ToString(); }
                LogResponse(ProgressUpdate);
            }
            // Example: a successful obligations read raises "1 : 20 : " followed by the JSON body.
            if (RaiseNotification) FireDelegate(success + " : " + action + " : " + ProgressUpdate);
        }

        public string UpdateaSABusiness()
        {
            string output = "not updated";
            // Both Empid and Ni must be non-empty. Otherwise no request is sent and "not updated"
            // comes back. "updated" means that the server accepted the update; when it did not,
            // "not updated" comes back and ProgressUpdate holds the reason.
            if (Empid != null && Empid != string.Empty && Ni != null && Ni != string.Empty)
            {
                jsonise js = new jsonise();
                var postData = js.Serialize(_updatedBusiness());
                ProgressUpdate = "";
                _updateaSABusiness(postData);
                if (ProgressUpdate == string.Empty) output = "updated";
            }
            return output;
        }
        /// <summary>
        /// Blocking PUT of the serialised business details, with only BaseUri, endpoint and token
        /// given to the broker. Success leaves ProgressUpdate empty, and the returned Task is
        /// complete and holds the body length.
        /// </summary>
        private Task<string> _updateaSABusiness(String postData)
        {
            string endPoint = "self-assessment/ni/" + Ni + "/self-employments/" + Empid;
            string token = AccessToken;
            if (token == null || token == string.Empty)
            { token = ServerToken; }
            var PutReq = new requestBroker() { baseUri = BaseUri, endPoint = endPoint, token = token };
            var request = PutReq.PutRequest();
            var data = Encoding.ASCII.GetBytes(postData);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();

            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
                request.GetResponse().Close();
            }
            catch (WebException E)
            {
                // Handle our Api error
                if (E.Response is HttpWebResponse response)
                {
                    // Example text: "Remote server call <method>
                    // self-assessment/ni/<Ni>/self-employments/<Empid> resulted in a http error
                    // NotFound Not Found."
                    ProgressUpdate = string.Format("Remote server call {0} {1} resulted in a http error {2} {3}.",
                                             request.Method, endPoint,
                                             response.StatusCode, response.StatusDescription);
                    response.Close();
                }
                else
                {
                    // Handle generic web error here
                    ProgressUpdate = string.Format("Remote server call {0} {1} resulted in an error.",
                                             request.Method, endPoint);
                }
            }
            catch (Exception)
            {
                // Handle generic framework error here
                throw;
            }
            return Task.FromResult(data.Length.ToString());
        }

        /// <summary>
        /// Always returns ""; the result is in ProgressUpdate, which the blocking PUT has already
        /// filled by then.
        /// </summary>
        public string UpdateEUpdatePeriods()
        { ProgressUpdate = ""; _updateEUpdatePeriods(); return ""; }

        /// <summary>
        /// Reads the update-period body from DataServices, which must have been set first.
        /// </summary>
        selfEmploymentUpdatedPeriodData GetSEUpdatedData()
        {
            DataServices dbs = this.DataServices;
            return dbs.getSEUpdatedData();
        }

        private Task<string> _updateEUpdatePeriods()
        {
             string endPoint = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/periods/" + PeriodId;
             // JSON held by DataServices is used when present; only when it is null or empty is a
             // body serialised from GetSEUpdatedData.
             var json = this.DataServices.SelfAssessment.SelfEmployment;

            //if there's no connected data then send dummy data
            if (json == null || json == string.Empty)
            {
                 var _se = GetSEUpdatedData();
                 jsonise js = new jsonise();
                 json = js.Serialize(_se);
            }   
            string token = AccessToken; if (token == null || token == string.Empty) { token = ServerToken; }
            requestBroker PutReq = new requestBroker() {baseUri = BaseUri, endPoint = endPoint, token = token};
            var request = PutReq.PutRequest();
            var data = Encoding.ASCII.GetBytes(json);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();
          
            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
                var response = (HttpWebResponse)request.GetResponse();

                ProgressUpdate = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
            }

            catch (WebException e)
            {
                    // Only protocol errors are reported: their JSON body is parsed and re-rendered
                    // by ToString, so ProgressUpdate gets indented JSON. Other WebExceptions leave
                    // it empty, and a body that is not JSON makes DeserializeObject throw out of
                    // the catch.
                    if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                    {
                        if (e.Response is HttpWebResponse responses)
                            using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                            {
                                var messages = reader.ReadToEnd();
                                dynamic r = JsonConvert.DeserializeObject(messages);
                                ProgressUpdate = r.ToString();
                            }
                    }
            }
            return Task.FromResult(data.Length.ToString());
        }

        //11Sept
        public string CreateSEUpdatePeriods()
        { ProgressUpdate = ""; _createSEUpdatePeriods(); return ""; }
        /// <summary>
        /// Same flow as _updateEUpdatePeriods, but a POST to the periods collection, falling back
        /// to DummyDataServices.getSEUpdateData when DataServices holds no JSON.
        /// </summary>
        private Task<string> _createSEUpdatePeriods()
        {
            string endPoint = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/periods";
            var json = this.DataServices.SelfAssessment.SelfEmployment;
            //if there's no connected data then send dummy data
            if (json == null || json == string.Empty)
            {
                var _se = DummyDataServices.getSEUpdateData();
                jsonise js = new jsonise();
                json = js.Serialize(_se);
            }
            string token = AccessToken;
            if (token == null || token == string.Empty)
            { token = ServerToken; }
            var PostReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = endPoint, token = token };
            var request = PostReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(json);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();

            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
                var response = (HttpWebResponse)request.GetResponse();

                ProgressUpdate = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response = JsonConvert.DeserializeObject(messages);
                            ProgressUpdate = response.ToString();
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        /// <summary>
        /// Returns "" straight away. With Ni or Empid empty nothing is sent; otherwise the periods
        /// arrive through _get's event and in ProgressUpdate.
        /// </summary>
        public string GetBusinessPeriods()
        {
            if (Empid != null && Empid != string.Empty && Ni != null && Ni != string.Empty)
            { _getBusinesssPeriods(); }
            return "";
        }

        /// <summary>
        /// The fixed return tells the caller to read ProgressUpdate, which _get fills once the
        /// request completes.
        /// </summary>
        public string GetAselfEmploymentUpdatePeriod()
        { _getAselfEmploymentUpdatePeriod(); return "check ProgressUpdate"; }

        private string _getAselfEmploymentUpdatePeriod()
        {
            string uri = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/periods/" + PeriodId;
            ProgressUpdate = "";
            _get(uri);
            return ProgressUpdate;
        }
        private void _getBusinesssPeriods()
        {
            string uri = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/periods";
            ProgressUpdate = "";
            _get(uri);
        }

        public string GetBusinessObligations()
        {

            if (Empid != null && Empid != string.Empty && Ni != null && Ni != string.Empty)
            { _getBusinesssObligations(); }
            return "";
        }
        private void _getBusinesssObligations()
        {
            string uri = "self-assessment/ni/" + Ni + "/self-employments/" + Empid + "/obligations";
            ProgressUpdate = "";
            _get(uri);
        }

        public string GetaSABusiness()
        {

            // Same guard as GetBusinessPeriods: both Ni and Empid need text before a request is
            // started.
            if (Empid != null && Empid != string.Empty && Ni != null && Ni != string.Empty)
            { _getBusinesss(); }
            return "";
        }
        private void _getBusinesss()
        {
            string uri = "self-assessment/ni/" + Ni + "/self-employments/" + Empid;
            ProgressUpdate = "";
            _get(uri);
        }
        
        /// <summary>
        /// Lists the self-employments for Ni; ProgressUpdate is read right after _get starts, so it
        /// is empty unless the response completed synchronously.
        /// </summary>
        public string ListSABusiness()
        { _listSABusinessses(AccessToken); return ProgressUpdate; }
        private void _listSABusinessses(string access_token)
        {
            string uri = "self-assessment/ni/" + Ni + "/self-employments";
            ProgressUpdate = "";
            _get(uri);
        }

        //======== POST USER CREDS =======
        private string _getToken()
        {
            // Token choice shared by the test-user and self-assessment POSTs: AccessToken when it
            // has text, otherwise ServerToken.
            string access_token = AccessToken;
            if (access_token == null || access_token == string.Empty)
            { access_token = ServerToken; }
            return access_token;
        }

        /// <summary>
        /// Posts an agent test-user request whose body comes from DataServices.TestUser.Agent, or
        /// from a default-constructed agent when that is empty. The reply text, or the message
        /// field of a protocol-error JSON body, goes into TestOrganisation, which CreateAgent
        /// returns.
        /// </summary>
        private Task<string> _createAgent()
        {
            string agentUri = "create-test-user/agents";
            var jdata = this.DataServices.TestUser.Agent;
            if (jdata == null || jdata == string.Empty)
            {
                var _user = new agent();
                var _js = new jsonise();
                jdata = _js.Serialize(_user);
            }


            string access_token = _getToken();
            var postReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = agentUri, token = access_token };
            var request = postReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(jdata);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();
            var jsonResponse = "";
            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();


                var response = (HttpWebResponse)request.GetResponse();
                jsonResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                //transfer data to Agent class
                TestOrganisation = jsonResponse;
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response = JsonConvert.DeserializeObject(messages);
                            // Only the message field of the error JSON is kept; other
                            // WebExceptions leave TestOrganisation as it was.
                            TestOrganisation = response.message;
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        /// <summary>
        /// Posts the given JSON to the given endpoint, with the same reply and error handling as
        /// the agent call.
        /// </summary>
        private Task<string> _createOrganisation(string endPointuri, string jdata)
        {
            string access_token = _getToken();
            var postReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = endPointuri, token = access_token };
            var request = postReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(jdata);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();
            var jsonResponse = "";
            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();


                var response = (HttpWebResponse)request.GetResponse();
                jsonResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                TestOrganisation = jsonResponse;
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response =JsonConvert.DeserializeObject(messages);
                            TestOrganisation = response.message;
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        /// <summary>
        /// Posts an organisation test-user request whose body comes from
        /// DataServices.TestUser.Organisation, or from a default-constructed organisation when that
        /// is empty.
        /// </summary>
        private Task<string> _createOrganisation()
        {
            string orgUri = "create-test-user/organisations";
            var jdata = this.DataServices.TestUser.Organisation;
            if (jdata == null || jdata == string.Empty)
            {
                var _user = new organisation();
                var _js = new jsonise();
                jdata = _js.Serialize(_user);
            }
            
            string access_token = _getToken();
            var postReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = orgUri, token = access_token };
            var request = postReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(jdata);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();
            var jsonResponse = "";
            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();


                var response = (HttpWebResponse)request.GetResponse();
                jsonResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                TestOrganisation = jsonResponse;
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response = JsonConvert.DeserializeObject(messages);
                            TestOrganisation = response.message;
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        //** NI Number format was incorrect / Tax Year format was wrong
        private Task<string> _createSABusiness()
        {
            // Without Ni the method returns at once; no request is made and ProgressUpdate holds
            // the requirement text.
            if (Ni == null || Ni == string.Empty)
            {
                ProgressUpdate = "requires national insurance nummber: ni to be set";
                return Task.FromResult(ProgressUpdate);
            }

            string SABusinessUri = "self-assessment/ni/" + Ni + "/self-employments";

            // The body always comes from DummyDataServices.SAEmploymentCompanyData, never from
            // DataServices.
            var _Employment = DummyDataServices.SAEmploymentCompanyData();
            var jsonIn = new jsonise();
            var jsonEmployment = jsonIn.Serialize(_Employment);

            string access_token = _getToken();
            var postReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = SABusinessUri, token = access_token };
            var request = postReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(jsonEmployment);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();


            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();


                var response = (HttpWebResponse)request.GetResponse();
                ProgressUpdate = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response = JsonConvert.DeserializeObject(messages);
                            ProgressUpdate = response.ToString();
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        /// <summary>
        /// Always posts a default-constructed individual; TestUser receives the reply JSON or the
        /// message field of the error, and CreateUser returns it.
        /// </summary>
        private Task<string> _createTestIndividualUser()
        {
            string userUri = "create-test-user/individuals";
            var _user = new individual();
            var _js = new jsonise();
            var jdata = _js.Serialize(_user);


            string access_token = AccessToken;
            if (access_token == null || access_token == string.Empty)
            { access_token = ServerToken; }

            var postReq = new requestBroker<httpPost>() { baseUri = BaseUri, endPoint = userUri, token = access_token };
            var request = postReq.GetRequest();
            var data = Encoding.ASCII.GetBytes(jdata);
            request.ContentLength = data.Length;
            var requestStream = request.GetRequestStream();
            var jsonResponse = "";
            try
            {
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();


                var response = (HttpWebResponse)request.GetResponse();
                jsonResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
                response.Close();
                TestUser = jsonResponse;
            }
            catch (WebException e)
            {
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (e.Response is HttpWebResponse responses)
                        using (StreamReader reader = new System.IO.StreamReader(responses.GetResponseStream()))
                        {
                            var messages = reader.ReadToEnd();
                            dynamic response = JsonConvert.DeserializeObject(messages);
                            TestUser = response.message;
                        }
                }
            }
            return Task.FromResult(data.Length.ToString());
        }

        //=============Begin of OAuth stuff================//
        private async void _refreshToken()
        {
            // Exchanges FreshToken for new tokens at oauth/token and reports with action 2. The
            // three checks below stop before any request, but their error text still goes out
            // through the event, e.g. "0 : 2 : Error 1002 - Refresh token is not valid".
            int success = 0;
            int action = 2;

            string tokenRequestURI = BaseUri + "oauth/token";

            if (ClientID == "" || ClientID == null ) ProgressUpdate = "Error 1001 - Client ID is not valid";
            else if (FreshToken == "" || FreshToken == null) ProgressUpdate = "Error 1002 - Refresh token is not valid";
            else if (ClientSecret == "" || ClientSecret == null) ProgressUpdate = "Error 1003 - Client secret is not valid";
            else
            {
            // Form body with the client credentials and the refresh token; only the redirect URI
            // is passed through Uri.EscapeDataString.
            string tokenRequestBody = string.Format("redirect_uri={0}&client_id={1}&refresh_token={2}&client_secret={3}&grant_type=refresh_token",
                                                    Uri.EscapeDataString(RedirectUriDesktop), ClientID, FreshToken, ClientSecret);
            try
            {
                // |= adds TLS 1.1 and 1.2 to the process-wide set without removing protocols
                // already enabled.
                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(tokenRequestURI);
                tokenRequest.Method = "POST";
                tokenRequest.ContentType = "application/x-www-form-urlencoded";
                tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*; q=0.8";

                byte[] _byteVersion = System.Text.Encoding.ASCII.GetBytes(tokenRequestBody);
                tokenRequest.ContentLength = _byteVersion.Length;
                System.IO.Stream stream = tokenRequest.GetRequestStream();
                await stream.WriteAsync(_byteVersion, 0, _byteVersion.Length);
                stream.Close();

                System.Net.WebResponse tokenResponse = await tokenRequest.GetResponseAsync();
                using (System.IO.StreamReader reader = new System.IO.StreamReader(tokenResponse.GetResponseStream()))
                {
                    // read response body
                    string responseText = await reader.ReadToEndAsync();
                    // The reply must carry access_token, refresh_token and expires_in; the indexer
                    // throws KeyNotFoundException when any is missing, and only WebException is
                    // caught below.
                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);
                    // A successful refresh replaces both tokens, so the refresh token used for
                    // this call is no longer held.
                    AccessToken = tokenEndpointDecoded["access_token"];
                    FreshToken = tokenEndpointDecoded["refresh_token"];
                    ExpiresIn = tokenEndpointDecoded["expires_in"];
                    success = 1;
                    ProgressUpdate = AccessToken;
                    LogResponse("RefreshToken exchange passed");
                }
            }
            catch (System.Net.WebException ex)
            {
                // When the failure has no response, the callback carries the exception message.
                ProgressUpdate = ex.Message;
                if (ex.Response != null)
                {
                    LogResponse("RefreshToken exchange failed: " + ex.Message);
                    //Status does not tell me what I need to know the status of Refresh token exchange
                    if (ex.Status == System.Net.WebExceptionStatus.ProtocolError)
                    {
                        if (ex.Response is HttpWebResponse response)
                            using (StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                            {
                                var responses = await reader.ReadToEndAsync();
                                // On a protocol error AccessToken keeps what it held. ProgressUpdate
                                // holds the server's error text and the request body after " : ".
                                ProgressUpdate = responses + " : " + tokenRequestBody;
                            }
                    }
                    else
                    {
                        // A non-protocol error that still has a response reports its raw body
                        // alone, replacing the exception message.
                        using (var stream = ex.Response.GetResponseStream())
                        using (var sr = new System.IO.StreamReader(stream))
                        { ProgressUpdate = sr.ReadToEnd();
                        }
                    }
                } 
            }
            }
            // Reached on every path, including the three early validation failures.
            FireDelegate(success + " : " + action + " : " + ProgressUpdate);
        }
        /// <summary>
        /// Log sink for LogRequest and LogResponse. It stores the line in problem, then for each
        /// line creates an MTDEventListener, calls its Subscribe with this instance, and raises
        /// Done.
        /// </summary>
        private void Subscribe(string s)
        {
            problem = s;
            MTDEventListener s1 = new MTDEventListener();
            s1.Subscribe(this);
            Done?.Invoke(this, e);
        }        

        /// <summary>
        /// Exchanges the authorisation code and verifier for tokens at oauth/token; redirectURI has
        /// to be the one the authorisation request used. On success AccessToken, FreshToken and
        /// ExpiresIn are replaced and the new access token is reported with action 1.
        /// </summary>
        private async void HMRCperformCodeExchange(string code, string code_verifier, string redirectURI)
        {
            int success = 0;
            int action = 1;
             string tokenRequestURI = BaseUri+ "oauth/token";
             // The code, ClientID, verifier and ClientSecret are inserted as they stand; only the
             // redirect URI is escaped.
             string tokenRequestBody = string.Format("code={0}&redirect_uri={1}&client_id={2}&code_verifier={3}&client_secret={4}&grant_type=authorization_code", code, Uri.EscapeDataString(redirectURI), ClientID, code_verifier, ClientSecret);

            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(tokenRequestURI);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            byte[] _byteVersion = Encoding.ASCII.GetBytes(tokenRequestBody);
            tokenRequest.ContentLength = _byteVersion.Length;

             try {
               // The request stream is opened inside the try here, so a connection failure is
               // reported as a WebException through the event.
               Stream stream = tokenRequest.GetRequestStream();
               await stream.WriteAsync(_byteVersion, 0, _byteVersion.Length);
               stream.Close();
               WebResponse tokenResponse = await tokenRequest.GetResponseAsync();
                using (System.IO.StreamReader reader = new System.IO.StreamReader(tokenResponse.GetResponseStream()))
                {
                    // read response body
                    string responseText = await reader.ReadToEndAsync();
                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);
                    AccessToken = tokenEndpointDecoded["access_token"];
                    FreshToken = tokenEndpointDecoded["refresh_token"];
                    ExpiresIn = tokenEndpointDecoded["expires_in"];
                    success = 1;
                    ProgressUpdate = AccessToken;
                    LogResponse("Code exchange passed");
                 }
             }
             catch (System.Net.WebException ex)
             {
                LogResponse("Code exchange failed: " + ex.Message);
                ProgressUpdate = ex.Message;
                if (ex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    if (ex.Response is HttpWebResponse response)
                        using (StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
                        {
                            var responseText = await reader.ReadToEndAsync();
                            // On a protocol error the server's error body is reported; AccessToken
                            // keeps what it held.
                            ProgressUpdate = responseText;
                        }
                }                
            }
            // Action 1 marks the code exchange. The text reported is the new access token, or
            // the error body (or message) after a failure.
            FireDelegate(success + " : " + action + " : " + ProgressUpdate);
        }

        /// <summary>
        /// Code exchange with the localhost redirect URI, reached only from _SetCode; the result
        /// arrives through OperationCompleted.
        /// </summary>
        private Task<string> GetToken( bool localhost )
        {
            HMRCperformCodeExchange(Code, Code_Verifier, RedirectUriLocalhost);
            return Task.FromResult("");
        }
        /// <summary>
        /// Starts the code exchange without waiting for it; the returned Task is complete at once,
        /// and the tokens arrive later through OperationCompleted.
        /// </summary>
        private Task<string> GetToken()
        {
            LogRequest("Swap code for access token");
            if (RedirectType == 3)
            {
                HMRCperformCodeExchange(Code, Code_Verifier, RedirectUriDesktopAuto);
            }
            else {
                 HMRCperformCodeExchange(Code, Code_Verifier, RedirectUriDesktop);
            }          
            return Task.FromResult("");       
        }
        /// <summary>
        /// Starts _refreshToken without waiting; the completed Task carries nothing.
        /// </summary>
        private Task<string> RrefreshToken()
        {
            _refreshToken();
            return Task.FromResult("");
        }
        /// <summary>
        /// Builds the authorisation URL from BaseUri plus oauth/authorize, the escaped redirect
        /// URI, ClientID, State and the scope. Each call sets a new State and Code_Verifier, so
        /// only the verifier from the latest call matches a code obtained afterwards.
        /// </summary>
        private string _getOauthCodeUri() {
            string redirectstr = "";
            if(this.RedirectType == 3)
            {
                redirectstr = RedirectUriDesktopAuto;
            }else if(this.RedirectType == 2)
            {
                redirectstr = RedirectUriLocalhost;
            }
            else
            {
                redirectstr = RedirectUriDesktop;
            }
            // 32 random bytes give 43 base64url characters: 44 base64 characters minus the single
            // '=' pad.
            State = RandomDataBase64url(32);
            Code_Verifier = RandomDataBase64url(32);
            // A SHA-256 digest is 32 bytes, so the challenge is also 43 characters.
            Code_Challenge = Base64urlencodeNoPadding(Sha256(Code_Verifier));
            var scope = Scope;
            if (scope == null || scope == string.Empty)
            { scope = defaultScope; }
            var hUri = string.Format("{0}?response_type=code&redirect_uri={1}&client_id={2}&state={3}&scope={4}", BaseUri + "oauth/authorize", Uri.EscapeDataString(redirectstr), ClientID, State, scope);
            return hUri;
        }

        /// <summary>
        /// Opens the authorisation URL with Process.Start when no Code is held, leaving the user to
        /// pass the returned code to SetCode.
        /// </summary>
        private Task<string> DoHMRCOAuth()
        {
            if (Code == null)
            {
                System.Diagnostics.Process.Start(_getOauthCodeUri());
            }else
            {
                // As SetCode, this sends the redirect URI that RedirectType gives.
                GetToken();
            }
            return Task.FromResult("");
        }

        #region OAuthUtils
        /// <summary>
        /// Fills length bytes from the cryptographic random generator and returns them
        /// base64url-encoded without padding; length 0 gives an empty string.
        /// </summary>
        public static string RandomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return Base64urlencodeNoPadding(bytes);
        }

        /// <summary>
        /// Example: bytes whose base64 is "ab+/cw==" come back as "ab-_cw".
        /// </summary>
        public static string Base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);
            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");
            return base64;
        }

        /// <summary>
        /// Hashes the ASCII bytes of the string; the verifiers passed in are base64url text, which
        /// is all ASCII, so no character is lost.
        /// </summary>
        public static byte[] Sha256(string inputStirng)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(inputStirng);
            System.Security.Cryptography.SHA256Managed sha256 = new System.Security.Cryptography.SHA256Managed();
            return sha256.ComputeHash(bytes);
        }
        #endregion
        
        #region HMRCStuff
        /// <summary>
        /// Returns "" at once; with no Code it opens the browser, otherwise it starts the code
        /// exchange.
        /// </summary>
        public string GetCode()
        {
            DoHMRCOAuth();
            return "";
        }
        //this is the HMRC actual callback Uri
        public string SetCode(string code) {
            // Stores the code and starts the exchange with the redirect URI chosen by
            // RedirectType; the outcome comes through OperationCompleted with action 1.
            Code = code;
            GetToken();
            return "";
        }
 
        //this is the HMRC Callback you an use now, returns the code you need to pass it to MTD
        private string _SetCode(string code)
        {
            Code = code;
            GetToken(true);
            return "";
        }

        //For Command Line with NO Return
        public string RefreshToken() {
            // Starts the refresh with the stored FreshToken and returns before it finishes.
            RrefreshToken();
            return "";
        }
        //For Command Line with NO Return
        public string NewToken(string refrToken) {
            // Replaces the stored refresh token and logs the request before refreshing.
            FreshToken = refrToken;
            LogRequest("Swap RefreshToken for access token");
            RrefreshToken();
                return "";
        }
        #endregion

        //07Aug2018
        public async void HelloUser()
        {
            // Clears ProgressUpdate, then sets it from HelloUser once AsyncHello completes; as
            // async void it gives the caller no completion signal, and no event is raised.
            ProgressUpdate = "";
            var hU = new HelloUser
            {
                baseUri = this.BaseUri,
                Token = this.AccessToken,
                endPoint = "hello/user"
            };
            await hU.AsyncHello();
            ProgressUpdate = hU.ProgressUpdate;
        }

        //10Aug2018
        public string HelloApp()
        {
            // Application-level hello call that sends ServerToken; the result of HelloApp.Hello is
            // returned directly.
            var hApp = new HelloApp
            {
                baseUri = this.BaseUri,
                ServerToken = this.ServerToken,
                endPoint = "hello/application"
            };
            return hApp.Hello();
        }
        public string HelloWorld()
        {
            // Hello call with no token, built from BaseUri and the endpoint only.
            var hW = new HelloWorld
            {
                baseUri = this.BaseUri,
                endPoint = "hello/world"
            };
            return hW.Hello();
        }

        //12Aug2018
        public string GetCurrentVersion() {
            // Customer and Product must both be set before this call, or it throws
            // NullReferenceException. Customer.CustNo goes in as the account number.
            return this.Software.GetVersion(this.Customer.UserName, this.Product.ID, this.Customer.ServicesURL, this.Customer.Password, this.Customer.CustNo);
        }
    }
}
