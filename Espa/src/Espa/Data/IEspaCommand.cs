/*
 * A protocol command that answers through a connector and yields the bytes to send.
 */
using Espa.Interface;
using Espa.Grammar;
using Espa.Implementation;

namespace Espa.Data
{
    internal interface IEspaCommand
    {
        void Respond(IEspaConnector connector);
        byte[] GetData();
    }
}
