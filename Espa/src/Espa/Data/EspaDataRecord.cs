namespace Espa.Data {
    /// <summary>
    /// One record of a data message: an identifier and its data, both kept unchanged as received.
    /// </summary>
    internal class EspaDataRecord {
        public string Identifier { get; private set; }
        public string Data { get; private set; }

        /// <summary>
        /// Creates a new instance of the espa data record
        /// </summary>
        public EspaDataRecord(string identifier, string data) {
            this.Identifier = identifier;
            this.Data = data;
        }
    }
}
