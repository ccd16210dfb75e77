/*
 * Attributes that Host reads while scanning plugin assemblies: PluginInfo on a class supplies
 * display details, and PluginMethod on a public method marks it for listing, with one description
 * per input copied into a Method entry.
 */
using System;

namespace DotNetHost
{
	[Serializable]
	[AttributeUsage(AttributeTargets.Class)]
    public class PluginInfo:System.Attribute
    {
        public string name;							//Name of plugin
		public string author;						//Author of plugin
		public string creation_date;				//DD/MM/YYYY thats 02/01/2005
		public string modification_date;			//Date of last modification
		public string website;						//Authors website
		public string contact;						//Plugins contact email

		public PluginInfo (){}
		public PluginInfo(	string name, string author, 
							string creation_date, string modification_date, 
							string website, string contact){
			this.name = name;
			this.author = author;
			this.creation_date = creation_date;
			this.modification_date = modification_date;
			this.website = website;
			this.contact = contact;
		}
		/// <summary>
		/// Shows the name and the author joined by a colon.
		/// </summary>
		public override string ToString(){return this.name + " : " + this.author; }
    }


	[AttributeUsage(AttributeTargets.Method)]
	public class PluginMethod:System.Attribute
	{
		/// <summary>
		/// One text per method input, stored as given.
		/// </summary>
		public string [] input_descriptions;
		public PluginMethod(string [] input_descriptions){
			this.input_descriptions = input_descriptions;
		}
	}
}
