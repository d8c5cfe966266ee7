namespace Espa.Data {
    /// <summary>
    /// Control bytes the ESPA commands put on the wire: EspaGrammar's.
    /// </summary>
    internal static class EspaCodes {
        public const byte EOT = Espa.Grammar.EspaGrammar.EOT;
        public const byte ENQ = Espa.Grammar.EspaGrammar.ENQ;
        public const byte ACK = Espa.Grammar.EspaGrammar.ACK;
        public const byte NAK = Espa.Grammar.EspaGrammar.NAK;
    }
}
