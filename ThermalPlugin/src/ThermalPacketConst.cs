/*
 * Separator characters used when splitting command and text fields.
 */
namespace ThermalPlugin
{
	class ThermalPacketConst
	{
		public const char COMMAND_SPLITTER = ';';
		public const char LINE_SPLITTER = '\r';
		public const char NUMBER_SPLITTER = '/';
	}
}
