/*
 * Holds a numeric header and numbered records, serialized as a RECORDS element with a Header
 * attribute and RECORD children. The object counts as empty until the constructor succeeds or
 * Header is assigned, including during deserialization, and the indexer finds records by
 * Identifier.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using AlertNursesContract.Data.Interface;
using System.Diagnostics;

namespace AlertNursesContract.Data {
    [Serializable]
    [XmlRoot("RECORDS")]
    public class AlertNursesData : IAlertNursesCommand {
        private int _header;
        private bool _isEmpty = true;
        private List<AlertNursesDataRecord> _alertNursesRecords;

        public AlertNursesData() {
        }

        public AlertNursesData(string header, IEnumerable<AlertNursesDataRecord> dataList) {
            // A header of "12" gives 12 and a non-empty object; "abc" makes Convert.ToInt32 throw,
            // the message is traced, and the object stays empty with no records.
            try {
                Header = Convert.ToInt32(header);
                if (dataList != null)
                    AlertNursesRecords.AddRange(dataList);
                _isEmpty = false;
            } catch (Exception ex) {
                Trace.WriteLine(ex.Message);
                _isEmpty = true;
            }
        }

        #region IAlertNursesCommand Members
        [XmlIgnore]
        public bool IsEmpty { get { return _isEmpty; } }
        #endregion

        [XmlAttribute(AttributeName = "Header", DataType = "int")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public int Header { get { return _header; } set { _isEmpty = false; _header = value; } }

        [XmlElement(Type = typeof(AlertNursesDataRecord), ElementName = "RECORD", IsNullable = true)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public List<AlertNursesDataRecord> AlertNursesRecords {
            get {
                // Created on first access, so the getter never returns null.
                return _alertNursesRecords ?? (_alertNursesRecords = new List<AlertNursesDataRecord>());
            }
            set { _alertNursesRecords = value; }
        }

        /// <summary>
        /// Доступ к элементу кнопки по ее номеру
        /// </summary>
        /// <param name="identifier">Номер кнопки 0..253</param>
        /// <returns>Элемент</returns>
        public AlertNursesDataRecord this[int identifier] {
            // Returns the first non-null record with that Identifier, or null; the range is not
            // checked.
            get { return AlertNursesRecords.Find(rec => rec != null && rec.Identifier == identifier); }
        }
    }
}
