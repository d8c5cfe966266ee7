namespace Espa.Data {
    /// <summary>
    /// Control bytes the ESPA commands put on the wire (same values as EspaGrammar).
    /// </summary>
    internal static class EspaCodes {
        public const byte EOT = 0x04;
        public const byte ENQ = 0x05;
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
    }
}
