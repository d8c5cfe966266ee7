namespace Espa.Data {
    /// <summary>
    /// Represents an ACK signal (06). One byte = also called unit 
    /// </summary>
    
    internal class AckEspaCommand : IEspaCommand {
        /// <summary>
        /// The message sent back by Respond; while null, Respond sends nothing.
        /// </summary>
        public EspaData Packet { get; set; }
        #region IEspaCommand Members

        /// <summary>
        /// Sends Packet rather than this command, so the ACK byte itself is never sent from here.
        /// </summary>
        public void Respond(Espa.Interface.IEspaConnector connector) {
            if (connector != null && Packet != null) {
                connector.SendEspaCommand(Packet);
            }

        }

        public byte[] GetData() {
            return new byte[] { EspaCodes.ACK };
        }

        #endregion
    }
}
