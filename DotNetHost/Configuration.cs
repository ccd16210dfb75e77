/*
 * Keeps a plugin's identity, inputs and settings together; settings sit in a name-to-value table
 * and travel as name|value strings through Settings, whose setter rebuilds the table.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.ComponentModel.Design.Serialization;

namespace DotNetHost
{
	#region Serialized Helpers

	[Serializable]
	public class Configuration {
		public string plugin_id;
		public PluginHandle plugin;
		public string[] inputs;
		public PluginConfiguration plugin_config;
		public Method method = new Method();
	}

	[Serializable]
	public class PluginConfiguration{
		[NonSerialized]
		private Hashtable tuples = new Hashtable();

		public PluginConfiguration(){}

		public  string[] Settings {
			get{
				ArrayList arrayList = new ArrayList();

				// Keys come out in Hashtable order, so the string order need not match the order
				// names were added.
				foreach(string key in tuples.Keys){
					string str = key+"|" + tuples[key];
					arrayList.Add(str);
				}

				return (string[]) arrayList.ToArray(typeof(String));

			}
			set{
			// Assigning discards earlier entries; a repeated name in the array throws.
			tuples = new Hashtable();
				foreach(string s in value){
					// Only the first '|' separates the name from the value; a line with no '|' throws.
					string[] arr = s.Split(new char[]{'|'}, 2);
					tuples.Add(arr[0],arr[1]);
				}
			}
		}

		/// <summary>
		/// Overwrites an existing name instead of throwing.
		/// </summary>
		public void Add(string name, string sValue){
			if(tuples.ContainsKey(name))
				tuples[name] = sValue;
			else
			tuples.Add(name,sValue);
		}

		/// <summary>
		/// Absent names read as an empty string.
		/// </summary>
		public string Get(string name){
			if(tuples.ContainsKey(name))
				return (string) tuples[name];
			else
			return "";
		}
	}
	#endregion
}
