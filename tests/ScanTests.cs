using System.IO;
using System.Linq;
using System.Reflection;
using DotNetHost;
using Xunit;

namespace Tests
{
	[PluginInfo("Scan", "Tests", "01/01/2026", "01/01/2026", "", "")]
	public class ScanPlugin : Plugin
	{
		[PluginMethod(new string[] { "Text" })]
		public string Echo(string text) { return text; }
	}

	/// <summary>
	/// Not a Plugin, so the scan must not list it.
	/// </summary>
	public class ScanHelper { }

	public class ScanTests
	{
		[Fact]
		public void ScanListsAPluginOnceWithItsInfoAndMethods()
		{
			Directory.CreateDirectory("scan");
			// The test assembly itself is scanned; overwriting lets reruns reuse the folder.
			File.Copy("Tests.dll", "scan/Tests.dll", true);
			typeof(Host).GetMethod("LoadPluginsFromDir", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "scan" });
			// Single fails if the scan lists the plugin twice.
			PluginHandle plugin = Host.GetPlugins().Single(p => p.dll_file.StartsWith("scan"));
			Assert.Equal("Tests.ScanPlugin", plugin.typename);
			Assert.Equal("Scan", plugin.info.name);
			Assert.Equal("Echo", plugin.methods.Single().method_name);
		}
	}
}
