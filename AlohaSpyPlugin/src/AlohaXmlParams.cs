/*
 * Element names for the transaction XML, shared by the plugin, AlohaProcessor and ProcessElement.
 */
namespace AlohaSpyPlugin
{
    public static class AlohaXmlParams
    {
        public readonly static string FUNCTIONNUMBER = "FunctionNumber";
        public readonly static string FUNCTIONCODE = "FunctionCode";
        public readonly static string TRANSACTIONBLOCK = "TransactionBlock";
        public readonly static string SOURCE = "Source";
        public readonly static string DEVICEID = "DeviceID";
        public readonly static string CHECKNUMBER = "check_number";
        /// <summary>
        /// These must match the parameter names used by OnIT and OnVX, or Process will not find
        /// them and will not add item_total.
        /// </summary>
        public readonly static string ITEM_PRICE = "item_price";
        public readonly static string ITEM_COUNT = "item_count";
        public readonly static string ITEM_TOTAL = "item_total";        
    }
}
