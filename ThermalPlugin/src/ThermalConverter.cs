/*
 * Turns one parsed printer message into an XML transaction. The function code is looked up in the
 * settings, and the semicolon-separated command parts are written as numbered elements; a command
 * part can select an alternative entry. The text is split into numbered items, either by line and
 * slash separators or by the chosen entry's regular expression. The chosen entry supplies the
 * function name and number.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace ThermalPlugin
{
	internal class ThermalConverter
	{
		public static XmlDocument ToXml(string command, string function, string text, bool oneLevel)
		{
			if (function.Length < 2)
			{
				string msg = string.Format("Unknown command '{0}'", function);
				throw new Exception(msg);
			}

			ThermalFunction thf;
			if (!ThermalSettings.Function.TryGetValue(function, out thf))
			{
				string msg = string.Format("Command ('{0}') not describe in thermal_commands.xml ", function);
				throw new Exception(msg);
			}

			XmlDocument xml = new XmlDocument();
			XmlNode nodeTran = xml.AppendChild(xml.CreateElement(ThermalXmlConst.TRANSACTIONBLOCK));
			XmlNode nodeFunctionNumber = nodeTran.AppendChild(xml.CreateElement(ThermalXmlConst.FUNCTIONNUMBER));
			XmlNode nodeFunctionCode = nodeTran.AppendChild(xml.CreateElement(ThermalXmlConst.FUNCTIONCODE));
			nodeFunctionCode.InnerText = function;
			XmlNode nodeFunctionName = nodeTran.AppendChild(xml.CreateElement(ThermalXmlConst.FUNCTIONNAME));
			XmlNode nodeTransTimestamp = nodeTran.AppendChild(xml.CreateElement(ThermalXmlConst.TRANSACTIONTIMESTAMP));
			nodeTransTimestamp.InnerText = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fff");

			ThermalEntry thFunDef = thf.ThermalDefault;
			ThermalEntry thFunEx = null;
			ThermalEntry[] thFunEntries = thf.Entries;

			if (!string.IsNullOrEmpty(command))
			{
				string[] cmds = command.Split(ThermalPacketConst.COMMAND_SPLITTER);
				if(cmds.Length > 0)
				{
					for (int i = 0; i < cmds.Length; i++)
					{
						XmlNode node = nodeTran.AppendChild(xml.CreateElement(string.Format(ThermalXmlConst.TAG_COMMAND, i)));
						node.InnerText = cmds[i];
						// Only the first matching entry is used, because the search stops once one
						// is found. For example, command "1;A" gives Command0 "1" and Command1
						// "A", and an entry with Index 1 and Value "A" then replaces the default.
						if (thFunEntries != null && thFunEx == null)
						{
							thFunEx = thFunEntries.FirstOrDefault(o => (o.Index == i) && o.Value != null && o.Value == cmds[i]);
						}
					}
				}
			}

			if (thFunEx != null)
			{
				thFunDef = thFunEx;
			}



			nodeFunctionName.InnerText = thFunDef.Descr;
			nodeFunctionNumber.InnerText = thFunDef.Number;
			
			// With oneLevel, the items are placed directly under TransactionBlock instead of
			// inside an Items element.
			XmlNode nodeItems = oneLevel ? nodeTran : nodeTran.AppendChild(xml.CreateElement(ThermalXmlConst.TAG_ITEMS));
			if (string.IsNullOrEmpty(thFunDef.RegExp))
			{
				if (!string.IsNullOrEmpty(text))
				{
					// Text is split on carriage returns, then each line on slashes, with one
					// running index across all lines, so "12/34\r56" gives Item0, Item1 and Item2.
					string[] lines = text.Split(ThermalPacketConst.LINE_SPLITTER);
					int idx = 0;
					for (int i = 0; i < lines.Length; i++)
					{
						string[] items = lines[i].Split(ThermalPacketConst.NUMBER_SPLITTER);
						for (int j = 0; j < items.Length; j++)
						{
							XmlNode node = nodeItems.AppendChild(xml.CreateElement(string.Format(ThermalXmlConst.TAG_ITEM, idx)));
							node.InnerText = items[j];
							idx++;
						}
					}
				}
			}
			else
			{
				// RegExp parser
				Match m = Regex.Match(text, thFunDef.RegExp, RegexOptions.Multiline);
				if (m.Success)
				{
					// Group 0 is the whole match, so items start at Item1 and follow the group
					// numbers; an empty group still produces an empty element.
					for (int idx = 1; idx < m.Groups.Count; idx++)
					{
						Group group = m.Groups[idx];
						XmlNode node = nodeItems.AppendChild(xml.CreateElement(string.Format(ThermalXmlConst.TAG_ITEM, idx)));
						if (!string.IsNullOrEmpty(group.Value))
						{
							node.InnerText = group.Value;
						}
					}
				}
			}
			return xml;
		}
	}
}
