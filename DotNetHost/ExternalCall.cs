/*
 * Parses a call text such as script:file.vbs:name("a") or plugin:file.dll:[class:]name(...) into a
 * file, an optional class, a method name and quoted arguments, and runs it when Execute is called.
 * The constructor only parses; Execute first loads the target once through Initalize, using a
 * script control, a native library or a .NET assembly according to the flags the parse set. An
 * argument that is itself a call text is executed first, and its result is passed on. Native calls
 * take strings as pinned ASCII buffers whose handles sit in a list that Execute empties in its
 * finally block, so those addresses are valid only during one Execute.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using MSScriptControl;

namespace DotNetHost
{
	public class ExternalCall
	{
		private MSScriptControl.ScriptControlClass ScriptControl;
		private Plugin plugin_instance;
		private Type plugin_type;

		public string filename;
		public string methodname;
		public string classname;
		/// <summary>
		/// Texts taken from between the quotes of each comma-separated item; an empty array when
		/// the parentheses hold nothing.
		/// </summary>
		public string[] variables;
		public string language;
		private IntPtr samurize_hwnd;
		private IntPtr library_poiner;
		/// <summary>
		/// Id returned by StartPluginDll and passed back to CallRemote with every native call.
		/// </summary>
		private int native_plugin_id;
		/// <summary>
		/// GCHandles created by Pin; they are freed and cleared at the end of each Execute.
		/// </summary>
		private System.Collections.ArrayList handles = new System.Collections.ArrayList();

		public bool IsNativePlugin = false;
		public bool IsDotNetPlugin = false;
		public bool IsScript = false;
		public bool IsInitalized = false;

		public ExternalCall (string input,IntPtr Samurize_hwnd){
			Console.WriteLine("Creating external call: "+input);
			samurize_hwnd = Samurize_hwnd;
			// Text without a plugin or script prefix leaves every flag false and filename,
			// methodname and variables null.
			if (!input.ToLower().StartsWith("plugin") && !input.ToLower().StartsWith("script"))
				return;
			// Splitting on every colon before the parenthesis means a path with a drive letter gives
			// extra fields and falls to the unformatted branch. Colons inside the parentheses stay.
			string[] fields = SplitFields(input);

			if (fields[0].ToLower().StartsWith("script")) {
				IsScript = true;
				ScriptControl = new MSScriptControl.ScriptControlClass();
			}
			if (fields[0].ToLower().StartsWith("plugin")) {
				// Four fields mean file, class and method of a .NET type; three mean file and
				// method of a native library.
				if (fields.Length == 4) IsDotNetPlugin = true;
				if (fields.Length == 3) IsNativePlugin = true;
			}
			
			this.filename = fields[1];
			// Only the file ending picks the language: names ending in vbs run as VBScript, all
			// others as JScript.
			if (filename.EndsWith("vbs")) language = "VBScript";
			else language = "Jscript";

			// A name not found relative to the working directory is prefixed with scripts\ or
			// plugins\, and the prefixed path is used without a further existence check.
			if (!System.IO.File.Exists(filename)) {
				if (this.IsScript) this.filename = "scripts\\"+filename;
				else this.filename = "plugins\\"+filename;
			}
			Console.WriteLine("Filename "+new System.IO.FileInfo(filename).FullName);
			if (fields.Length == 3) {
				methodname = fields[2].Substring(0, fields[2].IndexOf("("));
				// The block runs from the opening parenthesis up to, but not including, the last
				// closing one: for m("a","b") it is ("a","b and for m() it is just "(".
				string variableblock = fields[2].Substring(fields[2].IndexOf("("), fields[2].LastIndexOf(")") - fields[2].IndexOf("("));
				if (variableblock.Length == 0)
					variables = new string[0];
				else if (variableblock.Equals("(")) variables = new string[0];
				else {
					string[] splitvars = variableblock.Split(',');
					variables = new string[splitvars.Length];
					for (int i = 0; i < splitvars.Length; i++) {
						// Keeps what lies between the first and last double quote of each item, so
						// ("a" gives a and "b" gives b.
						string variable = splitvars[i].Substring(splitvars[i].IndexOf("\"") + 1, splitvars[i].LastIndexOf("\"") - (splitvars[i].IndexOf("\"") + 1));
						variables[i] = variable;
					}
				}
			}
			else if (fields.Length == 4){
				classname = fields[2];
				methodname = fields[3].Substring(0, fields[3].IndexOf("("));
				// Same argument parsing as the three-field case, applied to the fourth field.
				string variableblock = fields[3].Substring(fields[3].IndexOf("("), fields[3].LastIndexOf(")") - fields[3].IndexOf("("));
				if (variableblock.Length == 0)
					variables = new string[0];
				else if (variableblock.Equals("(")) variables = new string[0];
				else {
					string[] splitvars = variableblock.Split(',');
					variables = new string[splitvars.Length];
					for (int i = 0; i < splitvars.Length; i++) {
						string variable = splitvars[i].Substring(splitvars[i].IndexOf("\"") + 1, splitvars[i].LastIndexOf("\"") - (splitvars[i].IndexOf("\"") + 1));
						variables[i] = variable;
					}
				}
			}
			else {
				Console.WriteLine("Hmmmm, not correctly formmated");
				return;
			}
			Console.WriteLine("Finished parsing external command");
		}


		private void Initalize(){
			if (IsInitalized) return;
			// Runs the loader for the parsed kind; if it throws, IsInitalized stays false and the
			// next Execute tries again.
			if (IsScript) LoadScript();
			else if (IsNativePlugin) LoadNativePlugin();
			else if (IsDotNetPlugin) LoadDotNetPlugin();
			IsInitalized = true;
		}

		private void LoadNativePlugin(){
			// This buffer is freed when the surrounding Execute ends, because Initalize is only
			// called from Execute.
			library_poiner = Win32.LoadLibraryDll(GetASCIIInterop(this.filename));
			if (library_poiner == IntPtr.Zero)
				Console.WriteLine("Libary pointer is null!?");
			Console.WriteLine("Library: " + this.library_poiner+"\n"+"Samurize HWND: " + this.samurize_hwnd);
			native_plugin_id = Win32.StartPluginDll(library_poiner.ToInt32(),samurize_hwnd.ToInt32(),1);
		}

		private void LoadDotNetPlugin(){
			Assembly a = Assembly.LoadFrom( this.filename );
			plugin_type = a.GetType(this.classname);
			// A class name that is not found leaves plugin_type null and this line throws; the
			// cast throws for a type that is not a Plugin. Inside Execute either case becomes the
			// returned error text.
			plugin_instance = (Plugin) a.CreateInstance( plugin_type.FullName );	
			plugin_instance.SetSamurizeHwnd(samurize_hwnd);
		}

		private void LoadScript(){
			System.IO.StreamReader sr = System.IO.File.OpenText(filename);
			string script = sr.ReadToEnd();
			sr.Close();
			ScriptControl.Language = language;
			ScriptControl.AddCode(script);
		}

		/*
		*	This function runs the call we have. 
		*/
		public string Execute() {
			try {
				Initalize();
				// theargs carries the resolved values to scripts and .NET methods; variable_values
				// holds the same values as strings for the native call.
				object[] theargs = new object[variables.Length];
				string [] variable_values = new string[variables.Length];

				for (int i = 0; i < variables.Length; i++) {
					// A nested call runs with this call's window handle, and its returned text,
					// even an error text, becomes the argument.
					if (ExternalCall.IsExternalCall(variables[i])) {
						ExternalCall ec = new ExternalCall(variables[i],this.samurize_hwnd);
						theargs[i] = ec.Execute();
					}
					else
						theargs[i] = variables[i];
					variable_values[i] = theargs[i] as string;
				}
				
				if (IsScript) 
					return ScriptControl.Run(methodname,ref theargs) as string;
				if (IsNativePlugin){
					int	filename	= GetASCIIInterop(this.filename);
					int methodname	= GetASCIIInterop(this.methodname);
					// Passes the address of a pinned int array that holds the address of each
					// pinned argument string, with the count as the last parameter.
					int variablelist = GetASCIIInterop(variable_values);
					return Win32.CallRemote(library_poiner.ToInt32(),native_plugin_id,methodname,variablelist,variable_values.Length);
				}
				if (IsDotNetPlugin) {
					string result = plugin_type.InvokeMember( methodname, 
						BindingFlags.InvokeMethod, 
						null, 
						plugin_instance, 
						theargs) as string;
					// A null or non-string result falls through to the failure text at the end.
					if (result != null) return result;
				}
			}
			catch (Exception e) {
				// Any exception, including the one raised when a failed parse left variables null,
				// is returned as text and does not propagate.
				return "Error making external call. "+e;
			}
			finally {
				// Runs on every exit path, so buffers pinned while loading or calling are released
				// after each Execute.
				foreach (GCHandle handle in handles) handle.Free();
				handles.Clear();
			}
			return "Failed to execute external call";
		}

		public static bool IsExternalCall(string input) {
			if (!input.ToLower().StartsWith("plugin") && !input.ToLower().StartsWith("script"))
				return false;
			string[] fields = SplitFields(input);

			// Uses the same split as the constructor, so true here means the constructor reaches
			// one of its two parsing branches.
			if (fields.Length == 3)
				return true;

			if (fields.Length == 4)
				return true;

			return false;
		}

		/// <summary>
		/// The colon-separated fields before the first parenthesis; the last field keeps the
		/// parenthesis and all that follows it, colons included.
		/// </summary>
		private static string[] SplitFields(string input) {
			int open = input.IndexOf("(");
			if (open < 0) return input.Split(':');
			string[] fields = input.Substring(0, open).Split(':');
			// Example: plugin:a.dll:C:m("x:y") splits plugin:a.dll:C:m into four fields, and the
			// last field becomes m("x:y").
			fields[fields.Length - 1] += input.Substring(open);
			return fields;
		}

		/// <summary>
		/// Pins a null-terminated ASCII copy and returns its address as an int for native calls. The
		/// handle is freed when Execute ends.
		/// </summary>
		public int GetASCIIInterop (string s) {
			System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
			// Appends a terminating zero byte; characters outside ASCII are encoded as question
			// marks.
			byte[] byteArray = encoding.GetBytes(s + "\0");
			return Pin(byteArray);
		}

		public int GetASCIIInterop (string [] s) {
			// Each string buffer is pinned first, then the int array of their addresses, so the
			// returned value is the address of a list of addresses.
			int [] list = new int[s.Length];
			for (int i=0;i<list.Length;i++)
				list[i] = GetASCIIInterop(s[i]);
			return Pin(list);
		}

		/// <summary>
		/// Pins data until Execute ends and returns its address as an int.
		/// </summary>
		private int Pin(object data) {
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			handles.Add(handle);
			return handle.AddrOfPinnedObject().ToInt32();
		}
	}
}
