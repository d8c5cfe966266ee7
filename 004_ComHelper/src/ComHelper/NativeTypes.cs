using System.Runtime.InteropServices;

namespace ComHelper
{
    // The native layouts Module1 works on, as in a 32-bit process. Module1 only reads them through
    // pointers at fixed offsets; nothing in this library creates them.

    /// <summary>
    /// Handle at +24 (-1 when closed), last error at +28, comm errors at +32, event handles at +52/+72/+92.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 96)]
    internal struct CSerialPort
    {
    }

    /// <summary>
    /// The GCHandle of the ComHelper as an int (see Module1.CreateComHelperRoot).
    /// </summary>
    internal struct ComHelperRoot
    {
        internal int Handle;
    }

    [StructLayout(LayoutKind.Sequential, Size = 20)]
    internal struct _OVERLAPPED
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct _DCB
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 20)]
    internal struct _COMMTIMEOUTS
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 52)]
    internal struct _COMMCONFIG
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct _COMSTAT
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct _COMMPROP
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct _SECURITY_ATTRIBUTES
    {
    }

    internal partial class Module1
    {
        /// <summary>
        /// Runs in Close before the queues are purged. Module1's port has no reader of its own (the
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
    /// A CSerialPort followed by the ComHelperRoot at +96 (see Module1.OnDataReceived).
    /// </summary>
    internal struct SerialPortImpl
    {
        internal global::ComHelper.CSerialPort Port;
        internal global::ComHelper.ComHelperRoot Root;
    }
}
