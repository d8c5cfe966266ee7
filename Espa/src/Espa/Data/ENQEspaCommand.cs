using System.Collections.Generic;

namespace Espa.Data {
    /// <summary>
    /// Represents an ASCII-ENQ signal ('x' 05). Start Pool. ('x' is the address)
    /// </summary>
    
    internal class ENQEspaCommand : IEspaCommand {
        private string _master;
        private string _slave;

        /// <summary>
        /// Adds a new address
        /// </summary>
        /// <param name="address"></param>
        public void Add(string address) {
            // Null or empty addresses are ignored and leave both stations unchanged.
            if (!string.IsNullOrEmpty(address)) {
                //Move the slave into the master position if available
                if (_slave != null) {
                    _master = _slave;
                }

                if (_master == null) {
                    _master = address;
                } else {
                    _slave = address;
                }
            }
        }

        /// <summary>
        /// Clears all available adresses from this enq espa command
        /// </summary>
        public void Clear() {
            _master = _slave = null;
        }

        public string MasterStation {
            get { return _master; }
        }

        public string SlaveStation {
            get { return _slave; }
        }
        #region IEspaCommand Members

        public void Respond(Espa.Interface.IEspaConnector connector) {
            if (connector != null) {
                IEspaCommand command = connector.QueryStartPool(this);
                if (command != null) {
                    connector.SendEspaCommand(command);
                }
            }
        }

        /// <summary>
        /// Each present address is written as its characters followed by ENQ, master first; with no
        /// addresses the result is empty.
        /// </summary>
        public byte[] GetData() {
            List<byte> buffer = new List<byte>();
            foreach (string address in new[] { _master, _slave }) {
                if (!string.IsNullOrEmpty(address)) {
                    foreach (char c in address) {
                        // Each char is cut to its low byte, so only single-byte characters survive
                        // intact.
                        buffer.Add((byte)c);
                    }
                    buffer.Add(EspaCodes.ENQ);
                }
            }

            return buffer.ToArray();
        }

        #endregion
    }
}
