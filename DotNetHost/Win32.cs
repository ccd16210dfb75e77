using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DotNetHost
{
    /// <summary>
    /// Methods for calling Win32 functions to parse from .ini files.
    /// </summary>
    public class Win32
    {
        #region Window P/Invoke

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string key, string value, string fileName);

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string key, Int32 value, string fileName);

        /// <summary>
        /// This overload passes an Int32 key so that 0 reaches the API as a null key.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, Int32 key, string value, string fileName);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int size, string fileName);

        /// <summary>
        /// The Int32 key lets 0 be sent as a null pointer when listing key names.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, Int32 key, string defaultValue, [MarshalAs(UnmanagedType.LPArray)] byte[] result, int size, string fileName);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(Int32 section, string key, string defaultValue, [MarshalAs(UnmanagedType.LPArray)] byte[] result, int size, string fileName);

        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        public static extern int FreeLibrary(IntPtr hModule);
                
        // fpu functions
        const int _RC_NEAR      = 0x00000000;        //     near
        const int _PC_53        = 0x00010000;        //     53 bits
        const int _EM_INVALID   = 0x00000010;	    //	invalid
        const int _EM_UNDERFLOW = 0x00000002;	    //	underflow
        const int _EM_ZERODIVIDE = 0x00000008;	    //	zero divide
        const int _EM_OVERFLOW	= 0x00000004;	    //	overflow
        const int _EM_INEXACT   = 0x00000001;	    //	inexact (precision)
		const int _EM_DENORMAL  = 0x00080000;       //  denormal
        /// <summary>
        /// This combines round-to-nearest, 53-bit precision, and masking of every floating-point
        /// exception, including denormal.
        /// </summary>
        const int _CW_DEFAULT   = ( _RC_NEAR | _PC_53 | _EM_INVALID | _EM_ZERODIVIDE 
            | _EM_OVERFLOW | _EM_UNDERFLOW | _EM_INEXACT | _EM_DENORMAL );            

        [DllImport("msvcr70.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _controlfp(int n, int mask);

        public static void ResetFPU()
        {
            // The mask 0xfffff covers every control bit named above, so the whole word is
            // replaced. The result is round-to-nearest, 53-bit precision and every exception
            // masked.
            _controlfp(_CW_DEFAULT, 0xfffff);
        }

        [DllImport("NativeInvoke.dll")]
        public static extern string CallRemote(int library, int plugin_id, int Function, int args, int nArgs);

        [DllImport("NativeInvoke.dll")]
        public static extern IntPtr LoadLibraryDll(int library);

        [DllImport("NativeInvoke.dll")]
        public static extern int StartPluginDll(int library, int hwnd, int dlltype);


        #region INI File Utility Functions

        /// <summary>
        /// Writes a value to an .ini file entry. If the value is set to null, then you will remove
        /// the specified 'entry' from the given 'section'.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="entry"></param>
        /// <param name="sValue"></param>
        /// <param name="file"></param>
        public static void SetValue(string section, string entry, string sValue, string file)
        {
            // A null value is the only path that deletes an entry. An empty string is written as
            // an empty value instead.
            if (sValue == null) RemoveEntry(section, entry, file);
            else WritePrivateProfileString(section, entry, sValue, file);
        }

        /// <summary>
        /// Gets the value of an entry in the specified section.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="entry"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetValue(string section, string entry, string file)
        {
            // The buffer starts at 250 characters and doubles to 500, 1000 and so on until the
            // value fits.
            int bufferSize = 250;

            while (true)
            {
                StringBuilder buffer = new StringBuilder(bufferSize);
                // When the value is cut off, the API returns bufferSize - 1, so that result means
                // the buffer was too small.
                int charsWritten = GetPrivateProfileString(section, entry, "", buffer, bufferSize, file);
                if (charsWritten < bufferSize - 1)
                {
                    // No buffer overflow...
                    if (charsWritten == 0 && !HasEntry(section, entry, file))
                        return "";

                    return buffer.ToString();
                }
                else
                {
                    // Try again, this time with a bigger buffer.
                    bufferSize *= 2;
                }
            }
        }

        /// <summary>
        /// Removes the specified entry from the given section.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="entry"></param>
        /// <param name="file"></param>
        public static void RemoveEntry(string section, string entry, string file)
        {
            // Only existing entries are removed, so a missing entry never triggers a write.
            if (!HasEntry(section, entry, file))
                return;

            // Writing a null value removes the entry.
            WritePrivateProfileString(section, entry, 0, file);
        }

        /// <summary>
        /// Get's a list of all entry names defined in the given section.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string[] GetEntryNames(string section, string file)
        {
            // The buffer starts at 500 bytes and doubles to 1000, 2000 and so on until the names
            // fit.
            int bufferSize = 500;

            while (true)
            {
                byte[] buffer = new byte[bufferSize];
                // Passing 0 as the key sends a null pointer, which makes the API return every key
                // name in the section. The names come back separated by '\0', with a double '\0'
                // at the end.
                Int32 charsWritten = GetPrivateProfileString(section, 0, "", buffer, bufferSize, file);
                // When the names don't fit, the API returns bufferSize - 2, so anything below that
                // means the list is complete.
                if (charsWritten < bufferSize - 2)
                {
                    // No buffer overflow...
                    string buf = System.Text.Encoding.ASCII.GetString(buffer, 0, charsWritten - (charsWritten > 0 ? 1 : 0));
                    if (buf == "")
                        return new string[] { };
                    // Splitting "a\0b" yields { "a", "b" }.
                    return buf.Split(new char[] { '\0' });
                }
                else
                {
                    // Try again, this time with a bigger buffer.
                    bufferSize *= 2;
                }
            }
        }

        /// <summary>
        /// Returns true if the given section and entry are defined in the ini file.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="entry"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool HasEntry(string section, string entry, string file)
        {
            string[] names = GetEntryNames(section, file);
            if (names == null) return false;
            // Array.IndexOf compares names exactly, including case.
            return (Array.IndexOf(names, entry) >= 0);
        }

        #endregion
        #endregion
    }
}
