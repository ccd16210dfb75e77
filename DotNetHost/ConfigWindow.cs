using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DotNetHost
{
	/// <summary>
	/// Modal window that names a configuration (the plugin_id a meter is given), binds it to a
	/// plug-in method with its inputs and saves it in the configuration file. The constructor
	/// shows it, so Host.configure only has to create it.
	/// </summary>
	public class ConfigWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox configList;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox nameBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox pluginList;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ListBox methodList;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button closeButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private PluginHandle [] plugins;
		private Configuration [] configurations;

		public ConfigWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Host.configure runs Initilize first. If no plug-in was found, GetPlugins throws, so
			// the window never opens and configure only logs the exception.
			plugins = Host.GetPlugins();
			foreach (PluginHandle plugin in plugins) this.pluginList.Items.Add(plugin.info.ToString());
			FillConfigurations();
			// This blocks until the user closes the window, so the constructor returns only then.
			// Both lists must be filled before this call.
			ShowDialog();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void FillConfigurations(){
			configurations = Host.GetConfigurations();
			this.configList.Items.Clear();
			foreach (Configuration config in configurations) this.configList.Items.Add(config.plugin_id);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.configList = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pluginList = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.methodList = new System.Windows.Forms.ListBox();
			this.statusLabel = new System.Windows.Forms.Label();
			this.saveButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 16);
			this.label1.Text = "Saved configurations:";
			// 
			// configList
			// 
			this.configList.Location = new System.Drawing.Point(8, 24);
			this.configList.Name = "configList";
			this.configList.Size = new System.Drawing.Size(136, 212);
			this.configList.TabIndex = 0;
			this.configList.SelectedIndexChanged += new System.EventHandler(this.configList_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(152, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(280, 16);
			this.label2.Text = "Name (the text the meter is given):";
			// 
			// nameBox
			// 
			this.nameBox.Location = new System.Drawing.Point(152, 24);
			this.nameBox.Name = "nameBox";
			this.nameBox.Size = new System.Drawing.Size(280, 20);
			this.nameBox.TabIndex = 1;
			this.nameBox.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(152, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(280, 16);
			this.label3.Text = "Plugin:";
			// 
			// pluginList
			// 
			this.pluginList.Location = new System.Drawing.Point(152, 68);
			this.pluginList.Name = "pluginList";
			this.pluginList.Size = new System.Drawing.Size(280, 82);
			this.pluginList.TabIndex = 2;
			this.pluginList.SelectedIndexChanged += new System.EventHandler(this.pluginList_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(152, 156);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(280, 16);
			this.label4.Text = "Method:";
			// 
			// methodList
			// 
			this.methodList.Location = new System.Drawing.Point(152, 172);
			this.methodList.Name = "methodList";
			this.methodList.Size = new System.Drawing.Size(280, 69);
			this.methodList.TabIndex = 3;
			// 
			// statusLabel
			// 
			this.statusLabel.Location = new System.Drawing.Point(8, 252);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(424, 16);
			this.statusLabel.Text = "";
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(264, 276);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(80, 24);
			this.saveButton.TabIndex = 4;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(352, 276);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(80, 24);
			this.closeButton.TabIndex = 5;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// ConfigWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 308);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.closeButton,
																		  this.saveButton,
																		  this.statusLabel,
																		  this.methodList,
																		  this.label4,
																		  this.pluginList,
																		  this.label3,
																		  this.nameBox,
																		  this.label2,
																		  this.configList,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ConfigWindow";
			this.Text = "Configure .NET plugins";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fills the form from the picked configuration: its name, plug-in and method.
		/// </summary>
		private void configList_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (configList.SelectedIndex < 0) return;
			// configList rows and this array come from the same FillConfigurations call, so row i
			// is configurations[i].
			Configuration config = configurations[configList.SelectedIndex];
			nameBox.Text = config.plugin_id;
			// Cleared first so a configuration whose plug-in is gone selects none. Setting
			// SelectedIndex refills methodList, so the method can only be picked after this loop.
			pluginList.SelectedIndex = -1;
			for (int i=0;i<plugins.Length;i++)
				if (plugins[i].dll_file == config.plugin.dll_file && plugins[i].typename == config.plugin.typename)
					pluginList.SelectedIndex = i;
			if (config.method != null) methodList.SelectedItem = config.method.method_name;
		}

		private void pluginList_SelectedIndexChanged(object sender, System.EventArgs e) {
			methodList.Items.Clear();
			if (pluginList.SelectedIndex < 0) return;
			foreach (Method method in plugins[pluginList.SelectedIndex].methods) methodList.Items.Add(method.method_name);
		}

		/// <summary>
		/// Asks each of the method's inputs in turn, stores the configuration, lets the plug-in
		/// set its own options and saves again so that they are kept.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e) {
			string name = nameBox.Text;
			if (name == "" || pluginList.SelectedIndex < 0 || methodList.SelectedIndex < 0) {
				statusLabel.Text = "Enter a name and choose a plugin and a method.";
				return;
			}
			PluginHandle plugin = plugins[pluginList.SelectedIndex];
			// methodList rows were added in the order of plugin.methods, so the indexes match.
			Method method = plugin.methods[methodList.SelectedIndex];
			string [] inputs = new string[method.input_descriptions.Length];
			MethodInputBox input_box = new MethodInputBox();
			// A method without inputs shows no dialog and stores an empty array.
			for (int i=0;i<inputs.Length;i++){
				input_box.SetDescription(method.input_descriptions[i]);
				input_box.ShowDialog();
				inputs[i] = input_box.GetValue();
			}
			input_box.Dispose();

			Configuration config = new Configuration();
			config.plugin_id = name;
			config.plugin = plugin;
			config.method = method;
			config.inputs = inputs;
			config.plugin_config = new PluginConfiguration();
			// Carries over options a plug-in set earlier under the same name, so saving again does
			// not wipe them.
			foreach (Configuration saved in configurations)
				if (saved.plugin_id == name && saved.plugin_config != null) config.plugin_config = saved.plugin_config;
			// RunConfigure finds the configuration by name, so it must be added first. Otherwise
			// RunConfigure returns 1 and does nothing.
			Host.AddConfiguration(config);
			Host.RunConfigure(name, config.plugin_config);
			// Saved again because Configure may have changed plugin_config, which the stored
			// configuration still references.
			Host.SaveConfigurations();
			// Reloaded so a later save in this window sees this entry's plug-in options.
			FillConfigurations();
			statusLabel.Text = "Saved " + name + ".";
		}

		private void closeButton_Click(object sender, System.EventArgs e) {
			Close();
		}
	}
}
