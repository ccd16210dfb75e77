using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DotNetHost;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The module loaded and called as the display host does, and configurations of
	/// GetTimePlugin's GetTime.
	/// </summary>
	static class Meters
	{
		/// <summary>
		/// Runs once before any test calls the module, so DllMain always comes before the other
		/// entry points.
		/// </summary>
		static Meters()
		{
			DisplayHost.LoadModule(Path.GetFullPath("DotNetHostModule.dll"));
			DisplayHost.Call("DllMain", IntPtr.Zero, 1u, IntPtr.Zero);
		}

		public static object Call(string entry, params object[] args) { return DisplayHost.Call(entry, args); }

		public static int Start() { return (int)Call("dllstartup", IntPtr.Zero, 3); }

		public static Configuration Clock(string name, string input)
		{
			// Host state is shared by all tests, so each test gives its configuration its own name
			// and Single still finds one.
			PluginHandle plugin = Host.GetPlugins().First(p => p.typename == "TestPlugins.GetTimePlugin");
			return new Configuration { plugin_id = name, plugin = plugin, method = plugin.methods[0], inputs = new[] { input }, plugin_config = new PluginConfiguration() };
		}

		/// <summary>
		/// The colour of the bottom right corner of the meter, drawn into a bitmap.
		/// </summary>
		public static Color Paint(int id, string name)
		{
			// The pixel read lies inside the 100 by 30 bitmap, near its bottom right corner.
			using (var bitmap = new Bitmap(100, 30)) {
				using (Graphics g = Graphics.FromImage(bitmap)) DisplayHost.PaintMeter(id, name, g, 100, 30);
				return bitmap.GetPixel(95, 25);
			}
		}
	}

	public class ModuleTests
	{
		/// <summary>
		/// The meter is drawn before its configuration is saved, as a host draws a meter that the
		/// user adds and then configures.
		/// </summary>
		[Fact]
		public void MeterIsStartedDrawnAndShutDown()
		{
			Assert.Equal(1, Meters.Call("DllMain", IntPtr.Zero, 1u, IntPtr.Zero));
			Assert.Equal(3, Meters.Call("dlltype"));
			int id = (int)Meters.Call("dllstartup", new IntPtr(5), 3);
			Assert.Equal(1, Meters.Call("load_settings", id, IntPtr.Zero, IntPtr.Zero));
			// Before its configuration exists the meter is drawn but not in red.
			Assert.NotEqual(Color.Red.ToArgb(), Meters.Paint(id, "clock").ToArgb());
			Host.AddConfiguration(Meters.Clock("clock", "Now"));
			Assert.Equal(Color.Red.ToArgb(), Meters.Paint(id, "clock").ToArgb());
			// GetTime returns its input followed by a space and more text.
			Assert.StartsWith("Now ", Host.Execute(id, "clock"));
			Assert.Equal(1, Meters.Call("save_settings", id, IntPtr.Zero, IntPtr.Zero));
			Assert.Equal(0, Meters.Call("dllshutdown", id));
			// A second meter gets its own id and shuts down the same way.
			Assert.Equal(0, Meters.Call("dllshutdown", Meters.Start()));
		}

		[Fact]
		public void InputsThatAreCallsGiveTheirResults()
		{
			Directory.CreateDirectory("scripts");
			File.WriteAllText("scripts/join.js", "function join(a, b) { return a + '+' + b; }");
			File.WriteAllText("scripts/join.vbs", "Function join(a, b)\r\n join = a & b\r\nEnd Function");
			Assert.StartsWith("x ", Run("net", "plugin:TestPlugins.dll:TestPlugins.GetTimePlugin:GetTime(\"x\")"));
			// The inner call's result becomes the outer call's input, so the text still starts
			// with "x ".
			Assert.StartsWith("x ", Run("nested", "plugin:TestPlugins.dll:TestPlugins.GetTimePlugin:GetTime(\"plugin:TestPlugins.dll:TestPlugins.GetTimePlugin:GetTime(\"x\")\")"));
			Assert.StartsWith("a+b ", Run("js", "script:join.js:join(\"a\",\"b\")"));
			// The stub throws for VBScript, and its message is expected inside the returned error
			// text.
			string vbs = Run("vbs", "script:join.vbs:join(\"a\",\"b\")");
			Assert.StartsWith("Error making external call.", vbs);
			Assert.Contains("No VBScript engine", vbs);
			Assert.StartsWith("Error making external call.", Run("native", "plugin:native.dll:join(\"a\")"));
		}

		private static string Run(string name, string input)
		{
			Host.AddConfiguration(Meters.Clock(name, input));
			// Each call starts a new meter for the named configuration.
			return Host.Execute(Meters.Start(), name);
		}

		[Fact]
		public void PluginOptionsAreKeptInTheConfigurationFile()
		{
			Configuration config = Meters.Clock("options", "Now");
			Host.AddConfiguration(config);
			// Added after AddConfiguration, yet expected in the file, so the stored configuration
			// must be this same object.
			config.plugin_config.Add("colour", "green");
			// Close writes the configurations and LoadConfigurations reads them back.
			Host.Close();
			Host.LoadConfigurations();
			Assert.Equal("green", Host.GetConfigurations().Single(c => c.plugin_id == "options").plugin_config.Get("colour"));
		}
	}
}
