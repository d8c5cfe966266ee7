/*
 * Element names for the transaction XML; TAG_COMMAND and TAG_ITEM are format strings that take a
 * number.
 */
namespace ThermalPlugin
{
	class ThermalXmlConst
	{
		public const string FUNCTIONNUMBER = "FunctionNumber";
		public const string FUNCTIONNAME = "FunctionName";
		public const string FUNCTIONCODE = "FunctionCode";
		public const string TRANSACTIONBLOCK = "TransactionBlock";
		public const string TRANSACTIONTIMESTAMP = "TransactionTimestamp";

		public const string TAG_COMMAND = "Command{0}";

		public const string TAG_ITEMS = "Items";
		public const string TAG_ITEM = "Item{0}";
	}
}
