namespace ComHelper
{
    // The native layouts NativeMethods works on, as in a 32-bit process. NativeMethods only passes
    // them by pointer and reads them at fixed offsets; nothing in this library creates them.

    /// <summary>
    /// Handle at +24 (-1 when closed), last error at +28, comm errors at +32, event handles at +52/+72/+92.
    /// </summary>
    internal struct CSerialPort
    {
    }

    /// <summary>
    /// The GCHandle of the ComHelper as an int (see NativeMethods.CreateComHelperRoot).
    /// </summary>
    internal struct ComHelperRoot
    {
    }

    internal struct _OVERLAPPED
    {
    }

    internal struct _DCB
    {
    }

    internal struct _COMMTIMEOUTS
    {
    }

    internal struct _COMMCONFIG
    {
    }

    internal struct _COMSTAT
    {
    }

    internal struct _COMMPROP
    {
    }

    internal struct _SECURITY_ATTRIBUTES
    {
    }

    internal partial class NativeMethods
    {
        /// <summary>
        /// Runs in Close before the queues are purged. The port here has no reader of its own (the
        /// reading is done by ComPortNative.SerialLayer), so there is nothing to stop.
        /// </summary>
        internal unsafe static void PrepareClose(CSerialPort* port)
        {
        }
    }
}

namespace ComPortNative
{
    /// <summary>
    /// A CSerialPort followed by the ComHelperRoot at +96 (see NativeMethods.OnDataReceived).
    /// </summary>
    internal struct SerialPortImpl
    {
    }
}
