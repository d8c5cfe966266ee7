using System;
using AlertNursesContract;
using AlertNursesContract.Data;
using AlertNursesContract.Data.Interface;
using Espa.Data;
using Espa.Implementation;
using Espa.Interface;
using DRAREREX.Misc;

namespace Espa {
    /// <summary>
    /// This connector is used for communication with the espa device. Received data and errors are passed on to the alert nurses client.
    /// </summary>
    public class EspaAlertNursesConnector : IAlertNursesContract, IDisposable   {

        private IAlertNursesClient _client;
        private IEspaConnector _espaConnector;
        /// <summary>
        /// Creates an instance of the espa alert nurses connector passing the alert nurses client as parameter.
        /// </summary>
        /// <param name="client"></param>
        public EspaAlertNursesConnector(IAlertNursesClient client) {
            // Both the client and its connector are checked before anything is subscribed, so a
            // failed construction leaves no handlers attached.
            if (client == null) {
                throw new NullReferenceException("client");
            }

            if (client.Connector == null) {
                throw new NullReferenceException("connector");
            }

            _client = client;
            // The station numbers are passed on as strings, so the connector compares addresses as
            // text.
            _espaConnector = new EspaConnector(client.Connector, client.ControlStation.ToString(), client.PoolStation.ToString());
            _espaConnector.OnData += _espaConnector_OnData;
            _espaConnector.OnError += _espaConnector_OnError;
        }

        void _espaConnector_OnError(object sender, ContainingEventArgs<Exception> e) {
            // Errors are passed on unchanged; the client sees the original exception.
            _client.OnError(e.Data);
        }

        void _espaConnector_OnData(object sender, ContainingEventArgs<IEspaCommand> e) {
            // Only data messages reach the client; ENQ, EOT and other commands are dropped here.
            if (e.Data is EspaData) {
                EspaData espaData = e.Data as EspaData;
                // The header is kept, and the records are added one by one in the order they were
                // received.
                AlertNursesData alertNursesData = new AlertNursesData(espaData.Header, null);
                //Convert data element into alert nurses data element
                foreach (EspaDataRecord dataRecord in espaData.Records) {
                    alertNursesData.AlertNursesRecords.Add(new AlertNursesDataRecord(dataRecord.Identifier, dataRecord.Data));
                }

                _client.OnObtainData(alertNursesData);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Unsubscribes, stops the ESPA link layer and drops it; a second call does nothing, and the
        /// client reference is kept.
        /// </summary>
        public void Dispose() {
            if (_espaConnector != null) {
                _espaConnector.OnData -= _espaConnector_OnData;
                _espaConnector.OnError -= _espaConnector_OnError;
                ((IDisposable)_espaConnector).Dispose();
                _espaConnector = null;
            }
        }

        #endregion
    }
}
