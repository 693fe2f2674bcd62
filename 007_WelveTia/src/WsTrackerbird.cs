/*
 * Exposes a Trackerbird usage-tracking client to COM callers by forwarding each call to the static
 * TBConfig or TBApp methods and returning the library's result enum as an int. The class holds no
 * state of its own, so any state between calls is kept inside the library. Because
 * ClassInterfaceType.None is set, COM sees only the members declared on WsTrackerbirdInterface.
 */
using System;
using System.Runtime.InteropServices;
using Trackerbird.Tracker;

namespace WelveTia
{
    /* =================================================
     * C# COM Class
     * ================================================= */
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Jallevo.WsTrackerbird.1")]
    [ComSourceInterfaces(typeof(WsTrackerbirdEvents))]   // The events this class offers.
    [Guid("DA2D00FC-9294-4A47-A065-EB559BA0A3F1")]
    public class WsTrackerbird : WsTrackerbirdInterface
    {
        /// <summary>
        /// The GenericReturn result is cast to its underlying integer, so COM callers must compare
        /// it against that enum's numeric values.
        /// </summary>
        public int TBSetFilePath(string filePath)
        {
            GenericReturn ret = TBConfig.SetFilePath(filePath);

            return (int)ret;
        }
    
        public int TBCreateConfig(string url, string productId, string productVersion, string productBuildNumber)
        {
            // The trailing false is fixed here and cannot be set by COM callers.
            GenericReturn ret = TBConfig.CreateConfig(url, productId, productVersion, productBuildNumber, false);

            return (int)ret;
        }

        public int TBStart(bool doSync)
        {
            // The doSync flag is passed through unchanged, while the second argument is always
            // false.
            GenericReturn ret = TBApp.Start(doSync, false);

            return (int)ret;
        }

        public int TBStop(bool doSync)
        {
            GenericReturn ret = TBApp.Stop(doSync);

            return (int)ret;
        }

        public int TBEventTrack(string category, string eventName)
        {
            // The null and false values fill trailing parameters that this COM surface does not
            // expose.
            GenericReturn ret = TBApp.EventTrack(category, eventName, null, false);

            return (int)ret;
        }

        public int TBEventTrackNum(string category, string eventName, Double customValue)
        {
            GenericReturn ret = TBApp.EventTrackNum(category, eventName, customValue, null, false);

            return (int)ret;
        }

        public int TBEventTrackTxt(string category, string eventName, string customValue)
        {
            GenericReturn ret = TBApp.EventTrackTxt(category, eventName, customValue, null, false);

            return (int)ret;
        }

        public int TBSetProductEdition(string productEdition)
        {
            GenericReturn ret = TBConfig.SetProductEdition(productEdition);

            return (int)ret;
        }
        
        public int TBConfigCheck()
        {
            // This int comes from ConfigCheckReturn, not GenericReturn, so it must be read against
            // that enum's values.
            ConfigCheckReturn ret = TBApp.ConfigCheck();
            
            return (int)ret;
        }

        public int TBConnectionCheck(string url, string productId)
        {
            // This result is a ConnectionReturn value, which is a separate enum from the other
            // results.
            ConnectionReturn ret = TBApp.ConnectionCheck(url, productId);

            return (int)ret;
        }

        public int TBVersionCheck(out string internalNewVersion, out string userFriendlyNewVersion, out string downloadURL, out string changelogURL)
        {
            // The four out strings are filled by the library and returned to the COM caller
            // unchanged. The int comes from VersionCheckReturn.
            VersionCheckReturn ret = TBApp.VersionCheck( out internalNewVersion, out  userFriendlyNewVersion, out  downloadURL, out  changelogURL);

            return (int)ret;
        }       
    }



    /* =================================================
     * C# COM Interface, which can be registered for COM
     * ================================================= */
    [ComVisible(true)]
    [Guid("CADE2295-BE6C-49EE-8D96-F9741A77F4D6")]
    public interface WsTrackerbirdInterface
    {
        /// <summary>
        /// Without an InterfaceType attribute, the interface is dual. IDispatch clients reach
        /// members by these DispIds, so each id must stay unique and unchanged once clients depend
        /// on it.
        /// </summary>
        [DispId(1)]
        int TBSetFilePath(string filePath);

        [DispId(2)]
        int TBCreateConfig(string url, string productId, string productVersion, string productBuildNumber);

        [DispId(3)]
        int TBStart(bool doSync);

        [DispId(4)]
        int TBStop(bool doSync);

        [DispId(5)]
        int TBEventTrack(string category, string eventName);

        [DispId(6)]
        int TBEventTrackNum(string category, string eventName, Double customValue);

        [DispId(7)]
        int TBEventTrackTxt(string category, string eventName, string customValue);

        [DispId(8)]
        int TBSetProductEdition(string productEdition);

        [DispId(9)]
        int TBConfigCheck();

        [DispId(10)]
        int TBConnectionCheck(string url, string productId);

        [DispId(11)]
        int TBVersionCheck(out string internalNewVersion, out string userFriendlyNewVersion, out string downloadURL, out string changelogURL);
    }
}
