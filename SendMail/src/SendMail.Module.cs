/*
 * Declares kernel32 calls to load a native library, find an exported function in it, free it, and
 * set the process error mode.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SendMail
{
    public partial class SendMail
    {
    }
}

/// <summary>
/// Opaque handle type; only pointers to it are used.
/// </summary>
internal struct HINSTANCE__
{
    public int unused;
}

internal class Module
{
    [DllImport("kernel32.dll", ExactSpelling = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int FreeLibrary(HINSTANCE__* p0);

    /// <summary>
    /// Takes a null-terminated ANSI path and returns null on failure.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* LoadLibraryA(sbyte* p0);

    /// <summary>
    /// Returns the previous mode, so callers can restore it.
    /// </summary>
    [DllImport("kernel32.dll", ExactSpelling = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint SetErrorMode(uint p0);

    /// <summary>
    /// ExactSpelling stops the marshaler from trying A or W suffixes, and the name is passed as
    /// ANSI.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GetProcAddress(HINSTANCE__* p0, string p1);
}
