using System.Runtime.InteropServices;

namespace WelveTia
{
    // The COM source interface WsTrackerbird names; the class raises no events.
    [ComVisible(true)]
    [Guid("92A57745-34F8-41C5-AF67-18CC75D2AE6A")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WsTrackerbirdEvents
    {
    }
}
