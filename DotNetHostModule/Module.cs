/*
 * Exports C-style entry points so a native program can load this assembly as a DLL, and passes
 * most calls on to the static Host class. Host is initialised when the process attaches; later
 * calls wrap native handles and strings as managed values before forwarding them.
 */
using System;
using DotNetHost;
using System.Runtime.InteropServices;

internal unsafe class Module
{
    [UnmanagedCallersOnly(EntryPoint = "DllMain")]
    public static unsafe int DllMain(void* hModule, uint ul_reason_for_call, void* lpReserved)
    {
        // Only process attach triggers initialisation; every other reason still returns 1 as
        // success.
        if(ul_reason_for_call == 1) // DLL_PROCESS_ATTACH
        {
            Host.Initilize();
        }

        return 1;
    }

    [UnmanagedCallersOnly(EntryPoint = "dllstartup")]
    public static unsafe int dllstartup(HWND__* hwnd, int dlltype)
    {
        // The native window handle is wrapped in an IntPtr so Host needs no unsafe pointer types.
        return Host.dllstartup(new IntPtr(hwnd), dlltype);
    }

    [UnmanagedCallersOnly(EntryPoint = "dllshutdown")]
    public static int dllshutdown(int id)
    {
        return Host.dllshutdown(id);
    }

    [UnmanagedCallersOnly(EntryPoint = "dlltype")]
    public static int dlltype()
    {
        return 3;
    }

    [UnmanagedCallersOnly(EntryPoint = "vis_configure")]
    public static int vis_configure(int id)
    {
        // The id is ignored, so this behaves the same as configure.
        return Host.configure();
    }

    [UnmanagedCallersOnly(EntryPoint = "configure")]
    public static int configure()
    {
        return Host.configure();
    }

    [UnmanagedCallersOnly(EntryPoint = "load_settings")]
    public static unsafe int load_settings(int id, sbyte* inifile, sbyte* section)
    {
        // Settings calls do nothing and always report 1.
        return 1;
    }

    [UnmanagedCallersOnly(EntryPoint = "save_settings")]
    public static unsafe int save_settings(int id, sbyte* inifile, sbyte* section)
    {
        return 1;
    }

    [UnmanagedCallersOnly(EntryPoint = "repaint")]
    public static unsafe int repaint(HDC__* hdc, int id, sbyte* cValue, int width, int height)
    {
        // The native string is copied into a managed string, which assumes it is null-terminated.
        return Host.Repaint(new IntPtr(hdc), id, new string(cValue), width, height);
    }
    [UnmanagedCallersOnly(EntryPoint = "draw")]
    public static unsafe sbyte* Draw(int id, sbyte* plugin_id)
    {
        // Hands back the caller's own pointer unchanged, so that memory stays owned by the caller.
        return plugin_id;
    }

}
