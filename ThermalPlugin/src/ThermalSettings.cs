/*
 * Loads thermal_commands.xml from the plugin assembly's folder on first use. It exposes the result
 * as the raw config, a table of functions keyed by name, and the master regex.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace ThermalPlugin
{
	class ThermalSettings
	{
		static private ThermalConfig _config;

		static public ThermalConfig Config
		{
			get
			{
				// Because the field stays null after a failure, a missing or malformed file throws
				// here on every access until a load succeeds.
				if (_config == null)
				{
					var path = Path.GetDirectoryName(Assembly.GetAssembly(typeof(ThermalConverter)).Location);
					var fullPath = Path.Combine(path, "thermal_commands.xml");
					XmlSerializer xs = new XmlSerializer(typeof(ThermalConfig));
					using (StreamReader sr = new StreamReader(fullPath))
						_config = (ThermalConfig)xs.Deserialize(sr);
				}
				return _config;
			}
		}

		static private Dictionary<string, ThermalFunction> _function;

		static public Dictionary<string, ThermalFunction> Function
		{
			get 
			{
				if (_function == null)
				{
					_function = new Dictionary<string, ThermalFunction>();
					if (Config != null)
					{
						foreach (var f in Config.Functions)
						{
							// If a function name is repeated, the last definition is kept.
							_function[f.Name] = f;
						}
					}
				}
				return _function; 
			}
		}

		static public string MasterRegexp
		{
			get
			{
				if(Config == null) return string.Empty;
				return Config.RegExp;
			}
		}

		
	}
}
