/*
 * Holds the frame delimiter bytes and text tokens that the plugin uses both to build and to parse
 * frames.
 */
namespace SimphonyPlugin
{
    public class SimphonyConst
    {
        public const byte SOH = 0x01;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte EOT = 0x04;
        public const byte FS = 0x1C;
        public const byte MSG = 0x4D;
        public const byte RSP = 0x52;

        public const string PING_FUN = "PING";
        public const string OK_TEXT = "OK";
        public const string EVENT = "EVENT";
    }
}
