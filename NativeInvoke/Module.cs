using System.Runtime.InteropServices;
using System.Security;

internal class Module
{
    /// <summary>
    /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32", CharSet=CharSet.Ansi, SetLastError=true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* LoadLibraryA(sbyte* lpLibFileName);

    [DllImport("kernel32", CharSet=CharSet.Ansi)]
    public static extern unsafe void* GetProcAddress(HINSTANCE__* hModule, string lpProcName);
    
    /// <summary>
    /// Expects a null-terminated ANSI name; returns null when loading fails.
    /// </summary>
    [UnmanagedCallersOnly(EntryPoint = "LoadLibraryDll")]
    public static unsafe HINSTANCE__* LoadLibraryDll (sbyte* library)
    {
        return LoadLibraryA(library);
    }

    /// <summary>
    /// Starts the native plug-in through its dllstartup(hwnd, dlltype) and returns its id.
    /// </summary>
    [UnmanagedCallersOnly(EntryPoint = "StartPluginDll")]
    public static unsafe int StartPluginDll(int library, int hwnd, int dlltype)
    {
        var dllstartup = (delegate* unmanaged[Stdcall]<int, int, int>)GetProcAddress((HINSTANCE__*)library, "dllstartup");
        return dllstartup(hwnd, dlltype);
    }

    /// <summary>
    /// Calls the function whose ASCII name is at function with (plugin_id, args, nArgs), args
    /// being an array of ASCII argument pointers, and returns its ANSI string.
    /// </summary>
    [UnmanagedCallersOnly(EntryPoint = "CallRemote")]
    public static unsafe sbyte* CallRemote(int library, int plugin_id, int function, int args, int nArgs)
    {
        var remote = (delegate* unmanaged[Stdcall]<int, int, int, sbyte*>)GetProcAddress((HINSTANCE__*)library, new string((sbyte*)function));
        return remote(plugin_id, args, nArgs);
    }
}
