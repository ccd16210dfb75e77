/*
 * One started plugin instance for an id from dllstartup: LoadPlugin creates the configured type
 * and gives it the window handle and saved settings, Execute calls the configured method with the
 * configured inputs, and Repaint passes that result to the plugin's Repaint.
 */
using System;
using System.Drawing;
using System.Reflection;
namespace DotNetHost
{
	public class RunningPlugin	{
		public string plugin_id;
		public Plugin plugin_instance;
		public IntPtr samurize_hwnd;
		public Configuration config;
		private Type plugin_type;

		public void LoadPlugin(Configuration config){
			this.config = config;
			Assembly a = Assembly.LoadFrom( config.plugin.dll_file );
			plugin_type = a.GetType( config.plugin.typename );
			plugin_instance = (Plugin) a.CreateInstance( config.plugin.typename );	
			plugin_instance.SetSamurizeHwnd(samurize_hwnd);
			plugin_instance.SetConfiguration(config.plugin_config);
		}

		public string Execute(){
			if (plugin_instance!=null && plugin_type!=null ){
				object [] args = new object[config.inputs.Length];
				for (int i=0;i<args.Length;i++){
					args[i] = config.inputs[i];
					// An input that is a call text is replaced by the result of running it, which
					// is text even when the call fails.
					if (ExternalCall.IsExternalCall((string)args[i])) {
						Console.WriteLine("Calling ExternalCall Constrcutor: "+(string)args[i]);
						ExternalCall ec = new ExternalCall((string)args[i],samurize_hwnd);
						args[i] = ec.Execute();
					}
				}
				if (config.method==null) return "No method to execute.";
				if (config.method.method_name==null || config.method.method_name=="") return "No method to execute.";
				try {
					string rtn = plugin_type.InvokeMember(	config.method.method_name, 
															BindingFlags.InvokeMethod, 
															null, plugin_instance, args) as string;
					// A method that returns a non-string value, or nothing, gives null here and
					// therefore this text.
					if (rtn == null) return "Method Signature is not compatible.";
					return rtn;
				}
				catch (Exception e){
					return "Error executing function: "+e.Message;
				}
			}
			return "Plugin has not been created.";
		}

		public int Repaint(System.Drawing.Graphics g, int width, int height){
			if (plugin_instance!=null && plugin_type!=null ){
				object [] args = new object[4];
				args[0] =  g;
				// Each repaint runs Execute again and passes its text, error texts included, as
				// the cValue argument.
				args[1] = Execute();
				args[2] = width;
				args[3] = height;

				try {
					// A Repaint signature that does not match, or any exception, gives 0.
					return (int) plugin_type.InvokeMember ("Repaint",BindingFlags.InvokeMethod,null,plugin_instance,args);
				}
				catch (Exception ){
					return 0;
				}
			}
			return 0;
		}
	}
}
