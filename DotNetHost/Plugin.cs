/*
 * Base class for .NET plugins; Host finds only types that derive from it directly. The host sets
 * the window handle and configuration, calls Repaint by name through reflection, and calls
 * SaveConfiguration and then Shutdown when a plugin is shut down.
 */
using System;
using System.Drawing;

namespace DotNetHost
{
	public abstract class Plugin
	{
		public PluginConfiguration plugin_config;
		public IntPtr samurize_hwnd;

		public virtual void Shutdown () {}
		public virtual void Configure (PluginConfiguration config) { }
		public virtual void SetConfiguration (PluginConfiguration config ) {
			this.plugin_config = config;
		}
		public virtual PluginConfiguration SaveConfiguration(){return plugin_config;}
		public void SetSamurizeHwnd(IntPtr samurize_hwnd){this.samurize_hwnd = samurize_hwnd;}
		public virtual int Repaint (System.Drawing.Graphics g, string cValue, int width, int height ){ return 0; }
	}
}
