using System.Collections.Generic;

namespace Espa.Data {
    /// <summary>
    /// Represents an espa data message used by the interface.
    /// </summary>
   
    internal class EspaData : IEspaCommand {
        /// <summary>
        /// Gets the header of this espa data command
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets a list of all espa data records asscociated with this espa data command
        /// </summary>
        public List<EspaDataRecord> Records { get; private set; }

        /// <summary>
        /// Creates a new instance of the espa data command instance
        /// </summary>
        public EspaData(string header) {
            this.Header = header;
            this.Records = new List<EspaDataRecord>();
        }

        /// <summary>
        /// The records are copied, so a caller may clear its own list afterwards without emptying
        /// this message.
        /// </summary>
        public EspaData(string header, IEnumerable<EspaDataRecord> records) : this(header) {
            if (records != null) {
                this.Records.AddRange(records);
            }
        }

        #region IEspaCommand Members

        /// <summary>
        /// The connector decides the reply; when it returns null nothing is sent.
        /// </summary>
        public void Respond(Espa.Interface.IEspaConnector connector) {
            if (connector != null) {
                IEspaCommand command = connector.ObtainEspaData(this);
                if (command != null) {
                    connector.SendEspaCommand(command);
                }
            }
        }

        /// <summary>
        /// Always null, so this command has no bytes of its own to put on the wire.
        /// </summary>
        public byte[] GetData() {
            return null;
        }

        #endregion
    }
}
