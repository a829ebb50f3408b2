/*
 * Declares static entry points into native code. Each extern has no managed body and is marked
 * Unmanaged and PreserveSig, so a call goes straight to the native routine and its return value
 * comes back unchanged. SuppressUnmanagedCodeSecurity makes the runtime skip the per-call
 * permission stack walk. The QuaneVel wrappers call these to fetch the native auto-connect and
 * inquiry objects and to free device objects. DllMain does no work and reports success to the
 * loader.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

/*** exported functions from the C module ***/

internal class Module
{
    /// <summary>
    /// Returns a pointer to the native auto-connect object; the CAutoConnectNET constructor stores
    /// it.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CAutoConnect* GetAutoConnectManager();

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint strlen(sbyte* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CInquiry* GetCInquiry();

    /// <summary>
    /// Creates a native reader from a byte argument; CBtDeviceNET.Dispose releases reader pointers
    /// through DeleteCBarcodeReader rather than the general delete.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CBarcodeReader* NewCBarcodeReader(byte p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CBtDevice* NewCBtDevice(byte p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CBarcodeReader* GetBarcodeReader(byte p0);

    /// <summary>
    /// Each delete takes the pointer typed to match how the object was made; Dispose casts to
    /// CBarcodeReader* before calling this one.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteCBarcodeReader(CBarcodeReader* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DeleteCBtDevice(CBtDevice* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Escaped with @ because new is a C# keyword; memory it returns is raw native memory and is
    /// paired with delete, not the garbage collector.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);

    /// <summary>
    /// Strings are null-terminated ANSI bytes passed as sbyte*; strlen counts bytes up to that
    /// terminator.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int BMRegister(HWND__* p0, CInquiry* p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InitBMDll(sbyte* p0);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int BMUnRegister();

    /// <summary>
    /// C runtime DLL entry point, with the same handle, reason and reserved arguments as DllMain.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _DllMainCRTStartup(void* p0, uint p1, void* p2);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Atomically stores p1 into *p0 and returns the value that was there before.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedExchange(int* p0, int p1);

    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentThreadId();

    /// <summary>
    /// The same string yields the same message number in every process; 0 means the registration
    /// failed.
    /// </summary>
    [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RegisterWindowMessageA(sbyte* p0);

    /// <summary>
    /// Returning nonzero tells the loader the load succeeded; dwReason is ignored, so attach and
    /// detach do nothing.
    /// </summary>
    public static unsafe int DllMain(HINSTANCE__* hModule, uint dwReason, void* lpvReserved)
    {
        return 1;
    }
};
