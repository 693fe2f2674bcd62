/*
 * Exposes a small helper object to COM clients. Most methods act only when the passed string
 * equals a fixed access phrase, and otherwise return an empty string or false. GenerateDeviceID
 * reuses the stored device ID from vatRequestHeaders when there is one. If there is none, it makes
 * a new GUID and hands it to LogDeviceID and Subscribe2. Subscribe2 stores the ID in Problem,
 * registers this object with an MTDEventListener, then raises Done.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Jallevo.HMRC.MTD
{
    /// <summary>
    /// AutoDual builds the COM class interface from the public members, so adding or reordering
    /// them changes what COM clients bind to.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Jallevo.MTD2018.Key")]
    [System.Runtime.InteropServices.Guid("31C41ABE-A6AE-4A3F-B9DD-0C0710586B82")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class Hello2
    {
        public event DoneHandler Done;
        public delegate void DoneHandler(Hello2 m, EventArgs e);

        /// <summary>
        /// Starting with an empty handler keeps this event from ever being null.
        /// </summary>
        public event EventHandler DoneEvent = delegate { };

        /// <summary>
        /// Passed as the arguments to Done, and stays null unless a caller assigns it.
        /// </summary>
        public EventArgs e = null;

        public string Problem
        {
            get
            {
                return problem;
            }
            protected set
            {
                problem = value;
            }
        }

        private string problem = "";

        public string GetKey(string url)
        {
            string Response = "";

            // Any other string gets the empty string back.
            if (url == "ACCESS_PHRASE_PLACEHOLDER")
            {
                Response = "KEY_PLACEHOLDER";
            }
            return Response;
        }

        public bool IsJson(string data)
        {
            jsonise j = new jsonise();

            return j.isJson(data);
        }

        public string GenerateDeviceID()
        {

            string id = vatRequestHeaders.GetDeviceID();
            // A new ID is made and reported only when no stored ID exists.
            if (string.IsNullOrEmpty(id))
            {

                id = NewGuid("ACCESS_PHRASE_PLACEHOLDER");


                LogDeviceID(id);

            }

            return id;
        }
        private void LogDeviceID(string message)
        {
            this.Subscribe2(message);

        }


        private void Subscribe2(string s)
        {
            // Problem is set before the listener subscribes and Done fires, so handlers that read
            // Problem see the new ID.
            problem = s;

            MTDEventListener obj = new MTDEventListener();
            obj.Subscribe2(this);

            // Done is null when nothing has subscribed, and calling it then would throw.
            if (Done != null)
                Done(this, e);
        }
        public bool IsOnline(string url)
        {
            bool Response = false;

            // For any other string the result is false and connectivity is never checked.
            if (url == "ACCESS_PHRASE_PLACEHOLDER")
            {
                Response = ConnectivityStatus.Available();
            }
            return Response;
        }

        public string NewGuid(string url)
        {
            string Response = "";

            if (url == "ACCESS_PHRASE_PLACEHOLDER")
            {
                // Guid.ToString() gives the 36-character hyphenated form.
                return Guid.NewGuid().ToString();
            }

            return Response;
        }

    }

}
