/*
 * XmlSerializer fills these types from the command file: a config holds the master regex and its
 * functions, and each function has a default entry plus alternative entries.
 */
using System;
using System.Xml.Serialization;

namespace ThermalPlugin
{
	public class ThermalEntry
	{
		[XmlElement] public string Number;
		[XmlElement] public string Descr;
		[XmlElement] public string RegExp;
		/// <summary>
		/// This entry is chosen when the command part at position Index equals Value.
		/// </summary>
		[XmlAttribute] public Int32 Index;
		[XmlAttribute] public string Value;
	}

	public class ThermalFunction
	{
		[XmlAttribute] public string Name;
		[XmlElement] public string Number;
		[XmlElement] public ThermalEntry ThermalDefault;
		[XmlArray] public ThermalEntry[] Entries;
	}

	public class ThermalConfig
	{
		[XmlAttribute] public string Version;
		[XmlArray] public ThermalFunction[] Functions;
		[XmlElement] public string RegExp;
	}
}
