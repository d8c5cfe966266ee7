/*
 * Receives raw printer bytes and buffers them as ASCII text. For each master-regex match it raises
 * one data-ready event carrying the XML built by the converter. Conversion and parsing failures go
 * to the error event instead.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using ForwardContracts;
using System.Xml;

[assembly: PosPluginType("ThermalPlugin", typeof(ThermalPlugin.ThermalPlugin))]

namespace ThermalPlugin
{
	/// <summary>
	/// This is the data parser for Thermal printers.
	/// </summary>
	public class ThermalPlugin : IPosPlugin2
	{
		private const int MAX_PACKET = 255;

		/// <summary>
		/// My work copy of data buffer.
		/// </summary>
		StringBuilder _parserData = new StringBuilder();

		#region IPosPlugin Members

		public event EventHandler<DataReadyEventArgs> OnDataReady;

		public event EventHandler<ResponseEventArgs> OnResponse;

		public event EventHandler<PosErrorEventArgs> OnPosError;

		public string GetPluginType()
		{
			return "ThermalPlugin";
		}

		public string GetFullDescription()
		{
			return "ThermalPlugin";
		}

		public void ProcessData(byte[] data, PluginAdditionalInfo info)
		{
			// Without a data-ready subscriber or info, the incoming bytes are not buffered at all.
			if (OnDataReady != null && info != null)
			{
				try
				{
					string str = Encoding.ASCII.GetString(data);
					_parserData.Append(str);
					int index = 0;
					string data_arguments;
					string data_command;
					string data_string;
					// Matching runs over the whole buffer, including text left over from earlier
					// calls; the named groups val, cmd and str supply the command parts, the
					// function code and the text.
					foreach (Match m in Regex.Matches(_parserData.ToString(), ThermalSettings.MasterRegexp))
					{
						if (m.Success)
						{
							data_arguments = m.Groups["val"].Value;
							data_command = m.Groups["cmd"].Value;
							data_string = m.Groups["str"].Value;
							try
							{
								XmlDocument xml = ThermalConverter.ToXml(data_arguments, data_command, data_string, true);
								OnDataReady(this, new DataReadyEventArgs(info.Address.ToString(), xml));
							}
							catch (Exception e)
							{
								// A bad message is reported, and the loop continues with the next
								// match.
								OnPosError?.Invoke(this, new PosErrorEventArgs(e));
							}
						}
						index = m.Index + m.Length;
					}
					// Everything up to the end of the last match is consumed, and a partial
					// message after it stays for the next call.
					_parserData.Remove(0, index);



					// Drops the oldest characters when too much unmatched text has built up.
					if(_parserData.Length > MAX_PACKET)
					{
						// For example, a 300-character tail loses its first 45 characters.
						_parserData.Remove(0, _parserData.Length - MAX_PACKET);
					}
				}
				catch (Exception e)
				{
					OnPosError?.Invoke(this, new PosErrorEventArgs(e));
				}
			}
		}

		#endregion
	}
}
