using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DotNetHost;
using Xunit;

namespace Tests
{
	public class ConfigWindowTests
	{
		private static T Find<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

		/// <summary>
		/// A timer on the UI thread works the window as a user would while configure shows it: Save
		/// with no name, then with a name, a plug-in and a method, answering the input box.
		/// </summary>
		[Fact]
		public void SaveStoresTheConfigurationWithItsInput()
		{
			int step = 0;
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate {
				MethodInputBox input = Application.OpenForms.OfType<MethodInputBox>().FirstOrDefault(f => f.Visible);
				ConfigWindow window = Application.OpenForms.OfType<ConfigWindow>().FirstOrDefault();
				if (input != null) {
					Find<TextBox>(input, "inputBox").Text = "Soon";
					Find<Button>(input, "button1").PerformClick();
				}
				else if (window != null && step++ == 0) {
					Find<Button>(window, "saveButton").PerformClick();
					Find<TextBox>(window, "nameBox").Text = "window";
					Find<ListBox>(window, "pluginList").SelectedItem = "Get Time Test Plugin : Jane Doe";
					Find<ListBox>(window, "methodList").SelectedItem = "GetTime";
					// Clicked once this tick is over, so that the timer goes on in the input box.
					window.BeginInvoke(new MethodInvoker(Find<Button>(window, "saveButton").PerformClick));
				}
				else if (window != null) {
					timer.Stop();
					Find<Button>(window, "closeButton").PerformClick();
				}
			};
			timer.Start();
			Meters.Call("configure");
			string saved = File.ReadAllText("dotNetHost.xml");
			Assert.Contains("<plugin_id>window</plugin_id>", saved);
			Assert.Contains("<string>Soon</string>", saved);
			Assert.DoesNotContain("<plugin_id />", saved);
		}
	}
}
