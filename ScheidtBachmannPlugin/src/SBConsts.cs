/*
 * Holds the link-control byte values used to recognise and answer frames, and the key names under
 * which parsed fields are stored in the field dictionary. sendXml looks these keys up with string
 * literals of the same text, so changing a key's value here breaks those lookups.
 */
namespace ScheidtBachmannPlugin
{
    // Symbols
    public class SBConsts 
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte EOT = 0x04;
        public const byte ENQ = 0x05;
        public const byte DLE = 0x10;
        public const byte NAK = 0x15;
        public const byte ETB = 0x17;
        /// <summary>
        /// B0 and B1 are the ASCII digits '0' and '1', sent after DLE as the reply to ENQ and to an
        /// accepted frame.
        /// </summary>
        public const byte B0 = 0x30;
        public const byte B1 = 0x31;

        public const string TRANSMISSION_NO = "TransmissionNo";
        public const string DATE = "Date";
        public const string TIME = "Time";
        public const string FUELLING_POINT_NO = "FuellingPointNo";
        public const string STATUS = "Status";
        public const string POSNR = "POSNr";
        public const string SEQUENCE_NO = "SequenceNo";
        public const string RECEIPT_NO = "ReceiptNo";
        public const string ARTICLE_ID = "ArticleID";
        public const string ARTICLE_CLASS_ID = "ArticleClassID";
        public const string AMOUNT = "Amount";
        public const string QUANTITY = "Quantity";
        public const string TEXT = "Text";
        public const string SPECIAL_TEXT = "SpecialText";
    }
}
