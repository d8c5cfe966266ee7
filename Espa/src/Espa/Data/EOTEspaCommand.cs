/*
 * Models the one-byte EOT signal, which stops a pool; GetData yields just that byte.
 */
namespace Espa.Data {
    /// <summary>
    /// Represents an EOT signal (04). Stop pool. 
    /// </summary>
 
    internal class EOTEspaCommand : IEspaCommand {

        #region IEspaCommand Members

        public void Respond(Espa.Interface.IEspaConnector connector) {
            if (connector != null) {
                // No reply is sent; the connector handles the stop itself.
                connector.QueryStopPool();
            }
        }

        public byte[] GetData() {
            return new byte[] { EspaCodes.EOT };
        }

        #endregion
    }
}
