/*
 * Contract for parsing bytes into an XmlDocument, with failures reported by event.
 */
using System;
using System.Xml;
using ForwardContracts;

namespace SplitterPlugin.StreamProcessor
{
    internal interface IXmlGetter
    {
        XmlDocument GetXml(byte[] data);
        event EventHandler<PosErrorEventArgs> OnPosError;
    }
}
