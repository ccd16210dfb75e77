/*
 * A plugin for the host that offers one callable method, which adds the current short time to a
 * caller's phrase, and that paints the time in green on red when repainted; it keeps no state.
 */
using System;
using DotNetHost;
using System.Drawing;

namespace TestPlugins
{
	#region Plugin information
	[PluginInfo("Get Time Test Plugin",
	"Jane Doe",
	"14/09/2004",
	"14/09/2004",
	"www.plugin-author.example",
	"jane.doe@mail.example")]
	#endregion
	public class GetTimePlugin: Plugin
	{
		#region Constructors
		public GetTimePlugin()
		{
		}
		#endregion

		#region Plugin methods
		[PluginMethod(new string[]{"Phrase to procced time"})]
		public string GetTime(string preString)
		{
			// A single space separates the phrase from the time: "Now" gives something like "Now
			// 14:05", with the time format set by the current culture.
			return preString+" "+DateTime.Now.ToShortTimeString();
		}
		#endregion

		#region Plugin overridden methods
		
		public override void Configure(PluginConfiguration config)
		{
			// No configuration for this plugin
		}

		public override int Repaint(Graphics g, String cValue, int width, int height)
		{
			g.FillRectangle(Brushes.Red,0,0,width,height);
			// The using block disposes the font after the draw.
			using (Font font = new Font("arial",10))
				g.DrawString(DateTime.Now.ToShortTimeString(),font,Brushes.Green,0,0);
			return 0;
		}
	
		#endregion
	}
}
