/*
 * Describes one numbered button entry, written as a RECORD element whose Identifier attribute
 * holds the number and whose text holds Value.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace AlertNursesContract.Data {
    [Serializable]
    [XmlType(TypeName = "RECORD")]
    public class AlertNursesDataRecord {
        private int _identifier;

        public AlertNursesDataRecord() {
        }

        public AlertNursesDataRecord(string identifier, string value) {
            // Parses with Convert.ToInt32: "7" gives 7, null gives 0, and non-numeric text throws
            // to the caller.
            Identifier = Convert.ToInt32(identifier);
            Value = value;
        }

        public AlertNursesDataRecord(int identifier, string value) {
            Identifier = identifier;
            Value = value;
        }
        [XmlAttribute(AttributeName = "Identifier", DataType = "int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int Identifier { get { return _identifier; } set { _identifier = value; } } 
        [XmlText(DataType = "string")]
        public string Value { get; set; }
    }
}
