/*
 * Wraps the configuration array as one root object for XmlSerializer.
 */
using System;

namespace DotNetHost
{
	[Serializable]
	public class ConfigurationWrapper {
		public Configuration [] configs;
	}
}
