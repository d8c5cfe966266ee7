/*
 * XML shape of one incoming message: a CCM root with Type and Name attributes, repeated Info
 * elements and an optional Counter holding Nominal entries, every value kept as a plain string.
 */
using System.Xml.Serialization;

namespace NumeronPlugin
{
    [XmlRoot(ElementName = "CCM")]
    public class Msg
    {
        [XmlAttribute] public string Type;
        [XmlAttribute] public string Name;
        [XmlElement] public string[] Info;
        /// <summary>
        /// With no attribute it maps to a child element named Counter and stays null when that
        /// element is absent, which sendCounter checks.
        /// </summary>
        public Counter Counter;
    }

    public class Counter
    {
        [XmlAttribute] public string DepositID;
        [XmlAttribute] public string StartTime;
        [XmlAttribute] public string EndTime;
        [XmlElement] public Nominal[] Nominal;
    }

    public class Nominal
    {
        [XmlAttribute] public string Currency;
        [XmlAttribute] public string Value;
        [XmlAttribute] public string Number;
    }
}
