/*
 * Declares kernel32 serial-port and event functions and wraps them as static helpers that act on a
 * raw CSerialPort block through fixed byte offsets, not through a typed struct. Each wrapper
 * leaves its last Win32 error at offset 28, and IsOpen reads that slot. A failed wrapper therefore
 * makes the port report closed until the next wrapper call resets the slot to zero. The
 * ComHelperRoot functions connect native callbacks to a managed ComPortNative.ComHelper through a
 * GCHandle. CreateComHelperRoot must run before any OnDataReceived or GetComHelper call on that
 * root. FreeComHelperRoot comes last.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ComHelper
{
    internal partial class NativeMethods
    {
        /// <summary>
        /// BOOL results come back as int, nonzero for success. SetLastError = true lets the
        /// wrappers below read Marshal.GetLastWin32Error after a zero result.
        /// </summary>
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern uint WaitForMultipleObjects(uint nCount, void** lpHandles, int bWaitAll, uint dwMilliseconds);
        /// <summary>
        /// When an _OVERLAPPED pointer is passed, the call can return before the event arrives. Its
        /// completion is then collected through GetOverlappedResult, declared further down.
        /// </summary>
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int WaitCommEvent(void* hFile, uint* lpEvtMask, _OVERLAPPED* lpOverlapped);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int DeviceIoControl(void* hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, uint* lpBytesReturned, _OVERLAPPED* lpOverlapped);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int TransmitCommChar(void* hFile, sbyte cChar);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetCommConfig(void* hCommDev, _COMMCONFIG* lpCC, uint dwSize);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetCommBreak(void* hFile);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommProperties(void* hFile, _COMMPROP* lpCommProp);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommModemStatus(void* hFile, uint* lpModemStat);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommMask(void* hFile, uint* lpEvtMask);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommConfig(void* hCommDev, _COMMCONFIG* lpCC, uint* lpdwSize);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int EscapeCommFunction(void* hFile, uint dwFunc);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int ClearCommBreak(void* hFile);
        /// <summary>
        /// WriteFile and ReadFile share the overlapped pattern of WaitCommEvent. The byte count
        /// pointers are filled only for work that completes within the call.
        /// </summary>
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int WriteFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, _OVERLAPPED* lpOverlapped);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetOverlappedResult(void* hFile, _OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, int bWait);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, _OVERLAPPED* lpOverlapped);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern uint WaitForSingleObject(void* hHandle, uint dwMilliseconds);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetExitCodeThread(void* hThread, uint* lpExitCode);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetEvent(void* hEvent);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int ResetEvent(void* hEvent);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetCommTimeouts(void* hFile, _COMMTIMEOUTS* lpCommTimeouts);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommTimeouts(void* hFile, _COMMTIMEOUTS* lpCommTimeouts);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetupComm(void* hFile, uint dwInQueue, uint dwOutQueue);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetCommState(void* hFile, _DCB* lpDCB);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int GetCommState(void* hFile, _DCB* lpDCB);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int ClearCommError(void* hFile, uint* lpErrors, _COMSTAT* lpStat);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int CloseHandle(void* hObject);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int PurgeComm(void* hFile, uint dwFlags);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern int SetCommMask(void* hFile, uint dwEvtMask);
        /// <summary>
        /// The A variants take sbyte pointers, so names must be null-terminated single-byte
        /// strings. CharSet.Ansi does not convert them because they are passed as raw pointers.
        /// </summary>
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern void* CreateEventA(_SECURITY_ATTRIBUTES* lpEventAttributes, int bManualReset, int bInitialState, sbyte* lpName);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal unsafe static extern void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, _SECURITY_ATTRIBUTES* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile);
        [DllImport("KERNEL32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void Sleep(uint dwMilliseconds);

        /// <summary>
        /// Pins the helper behind a GCHandle and stores it as an int in the first four bytes of
        /// root. The int only holds a full handle in a 32-bit process. The handle keeps the helper
        /// alive until FreeComHelperRoot is called.
        /// </summary>
        internal unsafe static ComHelperRoot* CreateComHelperRoot(ComHelperRoot* root, ComPortNative.ComHelper helper)
        {
            // GCHandle.Alloc without a type gives a normal handle. It keeps the helper reachable
            // but does not fix its address. Only the handle value is stored, so the object may
            // move freely.
            IntPtr handle = (IntPtr)GCHandle.Alloc(helper);
            *(int*)(root) = handle.ToInt32();
            // Returning the same root lets the call be used directly where the pointer is needed.
            return root;
        }
        /// <summary>
        /// Frees the handle and zeroes the slot so the stale value is not read again. Calling this
        /// twice on the same root would try to free handle zero.
        /// </summary>
        [SecurityCritical]
        [System.Diagnostics.DebuggerStepThrough]
        internal unsafe static void FreeComHelperRoot(ComHelperRoot* root)
        {
            // The stored int is widened back to IntPtr before the explicit conversion to GCHandle.
            IntPtr handle = new IntPtr(*(int*)(root));
            GCHandle gcHandle = (GCHandle)handle;
            // After this, GetComHelper on the same root reads zero. Converting a zero IntPtr to
            // GCHandle throws InvalidOperationException, so a freed root fails loudly instead of
            // returning a helper.
            gcHandle.Free();
            *(int*)(root) = 0;
        }
        /// <summary>
        /// The ComHelperRoot lives 96 bytes into the SerialPortImpl. The bytes are copied to a
        /// managed array first, so ProcessData never sees native memory.
        /// </summary>
        internal unsafe static void OnDataReceived(ComPortNative.SerialPortImpl* impl, byte* buffer, uint dwLength)
        {
            // A zero dwLength yields an empty array, and ProcessData still receives it.
            byte[] data = new byte[(int)dwLength];
            IntPtr source = new IntPtr(buffer);
            Marshal.Copy(source, data, 0, (int)dwLength);
            // The helper is looked up on every callback, so the root must stay registered while
            // the native side can still deliver data. Otherwise the lookup throws.
            GetComHelper((ComHelperRoot*)((byte*)(impl) + 96)).ProcessData(data);
        }
        /// <summary>
        /// Turns the stored handle back into the helper. The root must have been filled by
        /// CreateComHelperRoot and not yet freed.
        /// </summary>
        [SecuritySafeCritical]
        internal unsafe static ComPortNative.ComHelper GetComHelper(ComHelperRoot* root)
        {
            IntPtr handle = new IntPtr(*(int*)(root));
            GCHandle gcHandle = (GCHandle)handle;
            // The cast throws InvalidCastException if the handle's target is not a
            // ComPortNative.ComHelper.
            return (ComPortNative.ComHelper)gcHandle.Target;
        }
        /// <summary>
        /// CSerialPort layout used throughout: the handle is at offset 24 (-1 means closed), the
        /// last Win32 error is at 28, the comm error flags are at 32, and the event handles are at
        /// 52, 72 and 92. The port counts as open only with a valid handle and no recorded error.
        /// </summary>
        internal unsafe static int IsOpen(CSerialPort* port)
        {
            int result;
            // Example: handle 0x120 with error 0 gives 1. The same handle with error 5 left by a
            // failed SetState gives 0, although the handle is still valid.
            if (*(int*)((byte*)(port) + 24) != -1 && *(int*)((byte*)(port) + 28) == 0) {
                result = 1;
            }
            else {
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Does nothing when the handle is already -1, so calling Close twice is harmless.
        /// </summary>
        internal unsafe static void Close(CSerialPort* port)
        {
            if (*(int*)((byte*)(port) + 24) != -1) {
                PrepareClose(port);
                // Purges both queues and aborts pending reads and writes before the handle is
                // closed. PrepareClose runs first.
                PurgeComm((void*)(*(int*)((byte*)(port) + 24)), ((((1U | 4U) | 8U) | 2U)));
                uint thirdEvent;
                uint secondEvent;
                // Each event handle is zeroed after closing so a later Close will not close it a
                // second time.
                uint firstEvent = *(uint*)((byte*)(port) + 52);
                // Zero means the event was never created or was already closed, so CloseHandle is
                // skipped.
                if (firstEvent != 0) {
                    CloseHandle((void*)firstEvent);
                    *(int*)((byte*)(port) + 52) = 0;
                }
                secondEvent = *(uint*)((byte*)(port) + 72);
                if (secondEvent != 0) {
                    CloseHandle((void*)secondEvent);
                    *(int*)((byte*)(port) + 72) = 0;
                }
                thirdEvent = *(uint*)((byte*)(port) + 92);
                if (thirdEvent != 0) {
                    CloseHandle((void*)thirdEvent);
                    *(int*)((byte*)(port) + 92) = 0;
                }
                // Pending comm errors are cleared into offset 32 before the handle is released.
                // The handle is then set back to -1 to mark the port closed.
                ClearCommError((void*)(*(int*)((byte*)(port) + 24)), (uint*)((byte*)(port) + 32), null);
                // The handle is read from offset 24 once more here. Writing -1 afterwards makes
                // IsOpen return 0 whatever offset 28 holds.
                CloseHandle((void*)(*(int*)((byte*)(port) + 24)));
                *(int*)((byte*)(port) + 24) = -1;
            }
        }
        /// <summary>
        /// Every wrapper below follows the same pattern. It clears the stored error, calls the API
        /// on the port handle, and records GetLastWin32Error on failure. It returns the API's
        /// nonzero/zero result.
        /// </summary>
        internal unsafe static int SetupBuffers(CSerialPort* port, int nInBufSize, int nOutBufSize)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The int sizes are cast to uint, so a negative size becomes a huge request. For
            // example, -1 becomes 4294967295.
            int result = SetupComm((void*)(*(int*)((byte*)(port) + 24)), (uint)nInBufSize, (uint)nOutBufSize);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int ClearBreak(CSerialPort* port)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // ClearBreak resumes transmission that SetBreak suspended. Calling it while no break
            // is set is passed straight to the API.
            int result = ClearCommBreak((void*)(*(int*)((byte*)(port) + 24)));
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        /// <summary>
        /// The error flags always land in the port's field at offset 32. They are copied to
        /// lpdwErrors only when the call succeeds and the pointer is not null.
        /// </summary>
        internal unsafe static int ClearError(CSerialPort* port, _COMSTAT* lpStat, uint* lpdwErrors)
        {
            *(int*)((byte*)(port) + 28) = 0;
            int result;
            // The flags are written into the port block itself, so they remain there after the
            // call. Close writes to the same slot.
            uint* errors = (uint*)((byte*)(port) + 32);
            result = ClearCommError((void*)(*(int*)((byte*)(port) + 24)), errors, lpStat);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            else if (lpdwErrors != null) {
                *lpdwErrors = *errors;
            }
            return result;
        }
        internal unsafe static int GetConfig(CSerialPort* port, _COMMCONFIG* lpCC, uint* lpdwSize)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // lpdwSize works both ways: the caller passes the buffer size, and the API returns the
            // size it used or needs.
            int result = GetCommConfig((void*)(*(int*)((byte*)(port) + 24)), lpCC, lpdwSize);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int GetMask(CSerialPort* port, uint* lpEvtMask)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The returned mask is the one last set through SetMask, showing which events
            // WaitCommEvent will report.
            int result = GetCommMask((void*)(*(int*)((byte*)(port) + 24)), lpEvtMask);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int GetModemStatus(CSerialPort* port, uint* lpModemStat)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The status word holds the modem line bits as the API defines them. No decoding
            // happens here.
            int result = GetCommModemStatus((void*)(*(int*)((byte*)(port) + 24)), lpModemStat);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int GetProperties(CSerialPort* port, _COMMPROP* lpCommProp)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // lpCommProp must point at caller-owned storage large enough for _COMMPROP. Nothing
            // here checks that.
            int result = GetCommProperties((void*)(*(int*)((byte*)(port) + 24)), lpCommProp);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int Purge(CSerialPort* port, uint fdwAction)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // fdwAction is passed through unchanged. Close uses the combination of all four purge
            // flags.
            int result = PurgeComm((void*)(*(int*)((byte*)(port) + 24)), fdwAction);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int SetBreak(CSerialPort* port)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // A break stays active until ClearBreak succeeds.
            int result = SetCommBreak((void*)(*(int*)((byte*)(port) + 24)));
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int SetConfig(CSerialPort* port, _COMMCONFIG* lpCC, uint dwSize)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // dwSize must describe the buffer behind lpCC. It is not checked against the structure
            // here.
            int result = SetCommConfig((void*)(*(int*)((byte*)(port) + 24)), lpCC, dwSize);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int SetMask(CSerialPort* port, uint fdwEvtMask)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The new mask replaces the old one entirely, and a mask of 0 disables event
            // reporting.
            int result = SetCommMask((void*)(*(int*)((byte*)(port) + 24)), fdwEvtMask);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int TransmitChar(CSerialPort* port, sbyte chTransmit)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The character is queued ahead of any pending output in the write buffer.
            int result = TransmitCommChar((void*)(*(int*)((byte*)(port) + 24)), chTransmit);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        /// <summary>
        /// The first int of the DCB, its length field, is set to 28 before the call as the Windows
        /// API expects. Any value the caller placed there is overwritten.
        /// </summary>
        internal unsafe static int GetState(CSerialPort* port, _DCB* lpDCB)
        {
            *(int*)((byte*)(port) + 28) = 0;
            *(int*)lpDCB = 28;
            // Example: a DCB whose first int held 0 is sent with 28 there, so the API accepts it.
            int result = GetCommState((void*)(*(int*)((byte*)(port) + 24)), lpDCB);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int GetTimeouts(CSerialPort* port, _COMMTIMEOUTS* lpCommTimeouts)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The timeouts are copied into the caller's structure only when result is nonzero.
            int result = GetCommTimeouts((void*)(*(int*)((byte*)(port) + 24)), lpCommTimeouts);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        /// <summary>
        /// The DCB length is forced to 28 here as well, so the caller does not need to set it.
        /// </summary>
        internal unsafe static int SetState(CSerialPort* port, _DCB* lpDCB)
        {
            *(int*)((byte*)(port) + 28) = 0;
            *(int*)lpDCB = 28;
            // On failure the port keeps its previous state, and only offset 28 records the error.
            int result = SetCommState((void*)(*(int*)((byte*)(port) + 24)), lpDCB);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int SetTimeouts(CSerialPort* port, _COMMTIMEOUTS* lpCommTimeouts)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // The new timeouts apply to later reads and writes on this handle.
            int result = SetCommTimeouts((void*)(*(int*)((byte*)(port) + 24)), lpCommTimeouts);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
        internal unsafe static int Setup(CSerialPort* port, uint cbInQueue, uint cbOutQueue)
        {
            *(int*)((byte*)(port) + 28) = 0;
            // Setup differs from SetupBuffers only in taking uint sizes, so no sign conversion
            // happens here.
            int result = SetupComm((void*)(*(int*)((byte*)(port) + 24)), cbInQueue, cbOutQueue);
            if (result == 0) {
                *(int*)((byte*)(port) + 28) = Marshal.GetLastWin32Error();
            }
            return result;
        }
    }
}
