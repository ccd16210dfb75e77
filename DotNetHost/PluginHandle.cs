/*
 * Describes one discovered plugin type: its assembly path, type name, info attribute and
 * attributed methods.
 */
using System;

namespace DotNetHost
{
	[Serializable]
	public class PluginHandle
	{
		public string dll_file;
		public string typename;
		public PluginInfo info = new PluginInfo();
		public Method [] methods = new Method[0];

		public PluginHandle(){}

		public void AddMethod(Method method){
			// Grows the array by one copy per added method and keeps methods in the order they
			// were found.
			if (methods == null) methods = new Method[0];
			Method [] temp = new Method[methods.Length+1];
			methods.CopyTo(temp,0);
			temp[methods.Length] = method;
			methods = temp;
		}
	}
}
