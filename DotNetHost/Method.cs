/*
 * Serializable name and input descriptions of one attributed plugin method.
 */
using System;

namespace DotNetHost
{
	[Serializable]
	public class Method
	{
		public string method_name = "";
		public string [] input_descriptions = new string[0];

		public Method(){}
	}
}
