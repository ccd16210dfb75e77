using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;

internal class Module
{
    /// <summary>
    /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32", CharSet=CharSet.Ansi, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* LoadLibraryA(sbyte* p0);
    
    /// <summary>
    /// Expects a null-terminated ANSI name; returns null when loading fails.
    /// </summary>
    public static unsafe HINSTANCE__* LoadLibraryDll (sbyte* library)
    {
        HINSTANCE__* dll;

        dll = LoadLibraryA(library);

        return dll;
    }
}
