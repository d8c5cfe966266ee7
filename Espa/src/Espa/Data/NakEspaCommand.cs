namespace Espa.Data {
    /// <summary>
    /// Represents an NAK signal (15). One byte = also called unit 
    /// </summary>
    internal class NakEspaCommand : IEspaCommand {
        /// <summary>
        /// The numeric values are sent as the prefix byte in front of NAK, so changing them changes
        /// the wire format.
        /// </summary>
        public enum NakPrefix {
            //Indicates transmission error, repeated transmission required
            TransmissionError = 1,
            //Station is temporarily not ready
            Busy = 2,
            //Invalid message was detected during regression
            InvalidMessage = 3
        }

        /// <summary>
        /// Gets the prefix for this nak command
        /// </summary>
        public NakPrefix Prefix { get; private set; }

        /// <summary>
        /// Creates a new instance of the NegativeAcknowledge passing the error identifier as parameter
        /// </summary>
        /// <param name="prefix">This is send if the receiving station is not ready to receive the espa data.</param>
        public NakEspaCommand(NakPrefix prefix) {
            this.Prefix = prefix;
        }

        #region IEspaCommand Members
        /// <summary>
        /// Responds to the espa connector
        /// </summary>
        /// <param name="connector"></param>
        public void Respond(Espa.Interface.IEspaConnector connector) {
        }

        /// <summary>
        /// Gets the data which is send over the wire
        /// </summary>
        /// <returns></returns>
        public byte[] GetData() {
            // Prefix first, then NAK, so Busy gives the two bytes 2 and NAK.
            return new byte[] { (byte)Prefix, EspaCodes.NAK };
        }

        #endregion
    }
}
