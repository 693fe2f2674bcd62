using System.Runtime.InteropServices;

namespace Jallevo.HMRC.MTD {
    /// <summary>
    /// The COM source interface through which Hello raises OperationCompleted.
    /// </summary>
    [ComVisible(true)]
    [Guid("31C41ABE-A6AE-4A3F-B9DD-0C0710586B8E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface MTDEvent {
        [DispId(1)]
        void OperationCompleted(string message);
    }
}
