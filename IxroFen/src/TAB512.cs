/*
 * Defines the TAB512 record and its typed table, the row type used for the Data table of the
 * RFC_READ_TABLE call. Each row is a single character field of 512 characters, so the layout
 * doubles to 1024. TAB512Table wraps SAPTable, and the base class builds rows from its element
 * type.
 */
using System;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using SAP.Connector;

namespace IxroFen {
    [SAP.Connector.RfcStructureAttribute(AbapName = "TAB512", Length = 0x200, Length2 = 0x400)]
    [Serializable]
    public class TAB512 : SAPStructure {

        private string _Wa;

        /// <summary>
        /// WA is the whole record, at offset 0 with length 0x200 (512). Any structure within a line
        /// is not described here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WA")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "WA", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Length = 0x200, Length2 = 0x400, Offset = 0, Offset2 = 0)]
        public string Wa {
            get {
                return _Wa;
            }
            set {
                _Wa = value;
            }
        }
    }

    [Serializable()]
    public class TAB512Table : SAPTable {
        public override Type GetElementType() {
            return typeof(TAB512);
        }
        public override object CreateNewRow() {
            return new TAB512();
        }
        /// <summary>
        /// The cast throws if the List holds any row that is not a TAB512.
        /// </summary>
        public TAB512 this[int index] {
            get {
                return ((TAB512)(List[index]));
            }
            set {
                List[index] = value;
            }
        }
        public int Add(TAB512 value) {
            return this.List.Add(value);
        }
        public void Insert(int index, TAB512 value) {
            this.List.Insert(index, value);
        }
        public int IndexOf(TAB512 value) {
            return List.IndexOf(value);
        }
        public bool Contains(TAB512 value) {
            return this.List.Contains(value);
        }
        public void Remove(TAB512 value) {
            List.Remove(value);
        }
        public void CopyTo(TAB512[] array, int index) {
            this.List.CopyTo(array, index);
        }
    }

}
