/*
 * Keeps process-wide static state for .NET plugins: the plugin types found by scanning the plugins
 * directory tree, the configurations keyed by plugin_id and stored in dotNetHost.xml, and the
 * running instances keyed by ids that dllstartup hands out. dllstartup registers an empty
 * RunningPlugin, and the first Execute or Repaint for that id loads the configured plugin through
 * InitialiseActivePlugin, which also runs Initilize once. dllshutdown copies the plugin's saved
 * settings back into the table, and SaveConfigurations or Close writes the whole table to disk.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace DotNetHost
{
	public class Host
	{
	
		/// <summary>
		/// Created by the first AddPlugin and null until then.
		/// </summary>
		private static ArrayList plugins;
		private static Hashtable active_plugins;
		private static Hashtable configurations;
		private static string plugin_dir = "plugins/";
		private static string config_file = "dotNetHost.xml";
		private static Random rng = new Random();
		private static bool initialised = false;

		/// <summary>
		/// Configures a fresh instance, not a running one. Returns 1 when plugin_id has no
		/// configuration, 2 when loading, creating or Configure throws, and 0 otherwise.
		/// </summary>
		public static int RunConfigure(string plugin_id, PluginConfiguration plugin_config){
			Configuration c = (Configuration) configurations[plugin_id];
			if (c==null) return 1;

			try {
				Assembly a = Assembly.LoadFrom( c.plugin.dll_file );
				Plugin	plugin_instance = (Plugin) a.CreateInstance( c.plugin.typename);	
				plugin_instance.Configure(plugin_config);
				return 0;
			}
			catch (Exception) {
				return 2;
			}
		}

		public static PluginHandle [] GetPlugins(){
			return (PluginHandle[])plugins.ToArray(typeof(PluginHandle));
		}

		public static Configuration [] GetConfigurations(){
			Configuration [] list = new Configuration[configurations.Count];
			configurations.Values.CopyTo(list,0);
			return list;
		}

		private static void AddPlugin(PluginHandle handle){
			if (plugins==null) plugins = new ArrayList();
			plugins.Add(handle);
		}

		public static void AddRunningPlugin(int id, RunningPlugin plugin){
			if (active_plugins==null)active_plugins = new Hashtable();
			// A duplicate id is ignored, and the entry already stored is kept.
			if (active_plugins.ContainsKey(id)) return;
			active_plugins.Add(id,plugin);
		}

		public static void AddConfiguration(Configuration config){
			// Loading the file before the first add keeps entries already saved from being dropped
			// by the save below.
			if (configurations == null){
				configurations = new Hashtable();
				LoadConfigurations();
			}
			if (configurations.ContainsKey(config.plugin_id)) configurations[config.plugin_id] = config;
			else configurations.Add(config.plugin_id,config);
			// Every add or replace is written to disk at once.
			SaveConfigurations();
		}

		public static RunningPlugin GetRunningPlugin(int id){
			return (RunningPlugin) active_plugins[id];
		}

		public static void Initilize(){
			if (initialised) return;
			LoadPlugins();
			LoadConfigurations();
			initialised = true;
		}

		public static void Close(){
			SaveConfigurations();
		}

		private static void LoadPlugins (){
			// The path is relative to the working directory; the folder is created when missing,
			// so the scan starts from an empty folder instead of failing.
			if (!Directory.Exists(plugin_dir)) Directory.CreateDirectory(plugin_dir);
			LoadPluginsFromDir(plugin_dir);
		}

		private static void LoadPluginsFromDir (string dir){
			
			string [] files = Directory.GetFiles(dir);
			string name = null;
			foreach (string file in files){
				Type [] types = new Type[0];
				Assembly a = null;
				try {
					// Files that are not loadable assemblies, or whose types cannot all be listed,
					// are skipped whole.
					a = Assembly.LoadFrom(file);
					types = a.GetTypes();
				}
				catch (Exception) {
					continue;
				}
				foreach (Type type in types){
					name = null;
					Type basetype = null;
					try {
						basetype = type.BaseType;
						// Only direct subclasses match, by comparing the full name of the base
						// type; a type with no base type throws here and is skipped.
						if (basetype.ToString().Equals("DotNetHost.Plugin")) 
							name = type.ToString();
					}
					catch (Exception) {
						continue;
					}
					if (name != null){
						PluginHandle plugin = new PluginHandle();
						plugin.dll_file = file;
						plugin.typename = name;
						// A type without PluginInfo keeps the empty PluginInfo that PluginHandle
						// starts with.
						object [] attributes = type.GetCustomAttributes(typeof(PluginInfo), false);
						foreach (System.Attribute info in attributes){
							PluginInfo plugin_info = info as PluginInfo;
							if (plugin_info!=null){
								Console.WriteLine("Found PluginInfo: "+plugin_info);
								plugin.info = plugin_info;
							}
							else Console.WriteLine("Found another type: "+name);
						}
						// GetMethods lists public methods, including inherited ones; each
						// PluginMethod attribute found on one adds a Method entry.
						MethodInfo [] methodinfos = type.GetMethods();
						foreach (MethodInfo methodinfo in methodinfos){
							object [] ats = methodinfo.GetCustomAttributes(typeof(PluginMethod),true);
							foreach (PluginMethod method_attribute in ats){
								Console.WriteLine("Found Method: "+methodinfo.Name);
								Method method = new Method();
								method.method_name = methodinfo.Name;
								method.input_descriptions = method_attribute.input_descriptions;
								plugin.AddMethod(method);
							}
						}
						AddPlugin(plugin);
					}
				}
			}
			// Subdirectories are scanned after this directory's files, depth first.
			string [] dirs = Directory.GetDirectories(dir);
			foreach (string subdir in dirs){
				LoadPluginsFromDir(subdir);
			}
		}

		public static int dllstartup(IntPtr SamurizeHwnd,int dlltype){
			RunningPlugin rplugin = new RunningPlugin();
			rplugin.samurize_hwnd = SamurizeHwnd;
			// Ids fall in 0 to Int32.MaxValue - 1; a repeated id keeps the earlier RunningPlugin
			// but is still returned.
			int next = Host.rng.Next(Int32.MaxValue);
			Host.AddRunningPlugin(next, rplugin);
			return next;
		}

		public static int dllshutdown(int id){
			// An id never bound to a plugin has nothing to shut down.
			if (((RunningPlugin)active_plugins[id]).plugin_instance == null) return 0;
			PluginConfiguration config = ((RunningPlugin)active_plugins[id]).plugin_instance.SaveConfiguration();
			// Only the in-memory configuration changes, and it reaches the file on the next
			// SaveConfigurations; the entry stays in active_plugins.
			if (config!=null) ((Configuration)configurations[((RunningPlugin)active_plugins[id]).plugin_id]).plugin_config = config;
			((RunningPlugin)active_plugins[id]).plugin_instance.Shutdown();
			return 0;
		}

		/// <summary>
		/// Returns 0 and reads nothing; save_settings below does the same.
		/// </summary>
		public static int load_settings(int id, string ini_file, string section){
			return 0;
		}

		public static int save_settings(int id, string ini_file, string section){
			return 0;
		}

		public static int configure(){
			Initilize();
			try {
				new ConfigWindow();} 
			catch (Exception e){
				Console.WriteLine(e.ToString());
			}
			return 0;
		}

		/// <summary>
		/// Binds a running id to a configured plug-in on the first call whose plugin_id is configured.
		/// Later calls with another plugin_id keep the first binding. Returns an error text, or null
		/// on success.
		/// </summary>
		public static string InitialiseActivePlugin(int id, string plugin_id){
			Initilize();
			if (((RunningPlugin)active_plugins[id]).plugin_id==null){
				if (!configurations.ContainsKey(plugin_id)) return "Plugin is not configured";
				if (active_plugins[id]!=null) ((RunningPlugin)active_plugins[id]).plugin_id = plugin_id;
				((RunningPlugin)active_plugins[id]).LoadPlugin((Configuration)configurations[plugin_id]);
			}
			return null;
		}

		/// <summary>
		/// Returns the plugin's result text, or an error text for an unconfigured plugin_id, a
		/// plugin not yet created, or an exception.
		/// </summary>
		public static string Execute(int id, string plugin_id){
			string rtn = InitialiseActivePlugin(id,plugin_id);
			if (rtn!=null) return rtn;

			if (((RunningPlugin)active_plugins[id]).plugin_instance == null) return "Plugin is not active.";
			try {
				return ((RunningPlugin)active_plugins[id]).Execute();
			} 
			catch (Exception ex) {
				return "Error executing method: "+ex;	
			}
		}

		public static int Repaint(IntPtr hdc, int id, string cValue, int width, int height){
			try {
				System.Drawing.Graphics g = null;
				int result = 0;
				// cValue is used as the plugin_id to bind; any failure from here on returns 0.
				string initialisation = InitialiseActivePlugin(id,cValue);
				if (initialisation!=null) return 0;

				if (((RunningPlugin)active_plugins[id]).plugin_instance == null) return 0;
				try {
					g = System.Drawing.Graphics.FromHdc(hdc);
					result = ((RunningPlugin)active_plugins[id]).Repaint(g,width,height);
				}
				catch (Exception ex) {
					Console.WriteLine(ex.ToString());
					if (g!=null) g.Dispose();
					return 0;
				}
				if (g!=null) g.Dispose();
				return result;
			}
			catch (Exception ex) {
				Console.WriteLine(ex.ToString());
				return 0;
			}
		}

		public static void SaveConfigurations(){
			// The values are copied into an array because XmlSerializer cannot serialize
			// IDictionary types such as Hashtable.
			Configuration [] configs = new Configuration[configurations.Count];
			configurations.Values.CopyTo(configs,0);
			
			ConfigurationWrapper wrapper = new ConfigurationWrapper();
			wrapper.configs = configs;

			XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationWrapper));
			// Overwrites the file with the whole table each time.
			StreamWriter writer = new StreamWriter(config_file);
			serializer.Serialize(writer,wrapper);
			writer.Close();
		}

		public static void LoadConfigurations(){
			if (File.Exists(config_file)){
				XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationWrapper));
				FileStream fs = new FileStream(config_file, FileMode.Open);
				ConfigurationWrapper wrapper = (ConfigurationWrapper) serializer.Deserialize(fs);
				fs.Close();
				// The table is replaced, so entries added in memory before this call are lost; a
				// plugin_id repeated in the file makes Add throw.
				configurations = new Hashtable();
				foreach (Configuration config in wrapper.configs){
					configurations.Add(config.plugin_id,config);
				}
			}
			else {
				configurations = new Hashtable();
			}
		}
	}
}
