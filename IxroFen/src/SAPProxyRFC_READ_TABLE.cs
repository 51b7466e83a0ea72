/*
 * Calls the SAP function RFC_READ_TABLE through the SAP connector library and defines the records
 * it exchanges. SAPProxyRFC_READ_TABLE packs the scalar inputs and three typed tables into a
 * single SAPInvoke call, then writes the returned tables back into the caller's ref arguments.
 * RFC_DB_FLD rows describe fields and RFC_DB_OPT rows carry option text. Each row type has a typed
 * collection built on SAPTable. The attributes map every .NET member to its ABAP name, type,
 * length and offset, so that each record has a fixed-width layout. Throughout, the second length
 * and offset are exactly twice the first.
 */
using System;
using System.Web.Services;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Services.Protocols;
using SAP.Connector;

namespace IxroFen {
    [Serializable()]
    [System.Web.Services.WebServiceBindingAttribute(Name = "dummy.Binding", Namespace = "urn:sap-com:document:sap:rfc:functions")]
    public class SAPProxyRFC_READ_TABLE : SAPClient {
        /// <summary>
        /// ABAP exception names of the function, kept as string constants; nothing in this class
        /// reads them.
        /// </summary>
        public const string Data_Buffer_Exceeded = "DATA_BUFFER_EXCEEDED";
        public const string Field_Not_Valid = "FIELD_NOT_VALID";
        public const string Not_Authorized = "NOT_AUTHORIZED";
        public const string Option_Not_Valid = "OPTION_NOT_VALID";
        public const string Table_Not_Available = "TABLE_NOT_AVAILABLE";
        public const string Table_Without_Data = "TABLE_WITHOUT_DATA";
        /// <summary>
        /// The constructors only forward to SAPClient, which holds the connection string or
        /// container.
        /// </summary>
        public SAPProxyRFC_READ_TABLE() {
        }
        public SAPProxyRFC_READ_TABLE(string connectionString)
            :
                base(connectionString) {
        }
        public SAPProxyRFC_READ_TABLE(System.ComponentModel.IContainer container)
            :
                base(container) {
        }
        /// <summary>
        /// The SOAP attribute describes the same call as a document-style operation with
        /// RFC_READ_TABLE request and response elements. The RfcMethod attribute names the ABAP
        /// function to run.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RFC_READ_TABLE", RequestNamespace = "urn:sap-com:document:sap:rfc:functions", ResponseNamespace = "urn:sap-com:document:sap:rfc:functions", ResponseElementName = "RFC_READ_TABLE.Response", RequestElementName = "RFC_READ_TABLE")]
        [SAP.Connector.RfcMethodAttribute(AbapName = "RFC_READ_TABLE")]
        public virtual void Rfc_Read_Table([System.Xml.Serialization.XmlElementAttribute("DELIMITER", IsNullable = false, Namespace = "")] [SAP.Connector.RfcParameterAttribute(AbapName = "DELIMITER", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Optional = true, Direction = SAP.Connector.RFCINOUT.IN, Length = 1, Length2 = 2)] string Delimiter, 
                                           [System.Xml.Serialization.XmlElementAttribute("NO_--5fDATA", IsNullable = false, Namespace = "")] [SAP.Connector.RfcParameterAttribute(AbapName = "NO_DATA", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Optional = true, Direction = SAP.Connector.RFCINOUT.IN, Length = 1, Length2 = 2)] string No_Data, 
                                           [System.Xml.Serialization.XmlElementAttribute("QUERY_--5fTABLE", IsNullable = false, Namespace = "")] [SAP.Connector.RfcParameterAttribute(AbapName = "QUERY_TABLE", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Optional = false, Direction = SAP.Connector.RFCINOUT.IN, Length = 30, Length2 = 60)] string Query_Table, 
                                           [System.Xml.Serialization.XmlElementAttribute("ROWCOUNT", IsNullable = false, Namespace = "")] [SAP.Connector.RfcParameterAttribute(AbapName = "ROWCOUNT", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_INT, Optional = true, Direction = SAP.Connector.RFCINOUT.IN, Length = 4, Length2 = 4)] int Rowcount, 
                                           [System.Xml.Serialization.XmlElementAttribute("ROWSKIPS", IsNullable = false, Namespace = "")] [SAP.Connector.RfcParameterAttribute(AbapName = "ROWSKIPS", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_INT, Optional = true, Direction = SAP.Connector.RFCINOUT.IN, Length = 4, Length2 = 4)] int Rowskips, 
                                           [System.Xml.Serialization.XmlArrayAttribute("DATA", IsNullable = false, Namespace = "")] [System.Xml.Serialization.XmlArrayItemAttribute("item", IsNullable = false)] [SAP.Connector.RfcParameterAttribute(AbapName = "DATA", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_ITAB, Optional = false, Direction = SAP.Connector.RFCINOUT.INOUT)] ref IxroFen.TAB512Table Data, 
                                           [System.Xml.Serialization.XmlArrayAttribute("FIELDS", IsNullable = false, Namespace = "")] [System.Xml.Serialization.XmlArrayItemAttribute("item", IsNullable = false)] [SAP.Connector.RfcParameterAttribute(AbapName = "FIELDS", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_ITAB, Optional = false, Direction = SAP.Connector.RFCINOUT.INOUT)] ref IxroFen.RFC_DB_FLDTable Fields, 
                                           [System.Xml.Serialization.XmlArrayAttribute("OPTIONS", IsNullable = false, Namespace = "")] [System.Xml.Serialization.XmlArrayItemAttribute("item", IsNullable = false)] [SAP.Connector.RfcParameterAttribute(AbapName = "OPTIONS", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_ITAB, Optional = false, Direction = SAP.Connector.RFCINOUT.INOUT)] ref IxroFen.RFC_DB_OPTTable Options) {
            // Values are packed in exactly the order the parameters are declared, with the two
            // integers boxed.
            object[] results = this.SAPInvoke("Rfc_Read_Table", new object[] { (object) Delimiter, (object) No_Data, (object) Query_Table, (object) Rowcount, 
                    (object) Rowskips, (object) Data, (object) Fields, (object) Options });
            // Only the three INOUT tables come back. They arrive as results 0, 1 and 2, in
            // declaration order, and each cast fails if a slot holds another table type. The
            // scalar inputs are not returned.
            Data = ((IxroFen.TAB512Table)(results[0]));
            Fields = ((IxroFen.RFC_DB_FLDTable)(results[1]));
            Options = ((IxroFen.RFC_DB_OPTTable)(results[2]));
        }
    }

    /// <summary>
    /// The record is 103 characters (0x67), built from FIELDNAME at offset 0 (30), OFFSET at 30
    /// (6), LENGTH at 36 (6), TYPE at 42 (1) and FIELDTEXT at 43 (60). Doubling gives 206 (0xce),
    /// with offsets 0, 60, 72, 84 and 86.
    /// </summary>
    [SAP.Connector.RfcStructureAttribute(AbapName = "RFC_DB_FLD", Length = 0x67, Length2 = 0xce)]
    [Serializable]
    public class RFC_DB_FLD : SAPStructure {

        private string _Fieldname;

        /// <summary>
        /// OFFSET and LENGTH are numeric-text (NUM) fields of six digits, kept as strings. Callers
        /// must parse them themselves, for example "000030" to 30.
        /// </summary>
        private string _Offset;

        private string _Length;

        private string _Type;

        private string _Fieldtext;

        [System.Xml.Serialization.XmlElementAttribute("FIELDNAME")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "FIELDNAME", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Length = 0x1e, Length2 = 0x3c, Offset = 0, Offset2 = 0)]
        public string Fieldname {
            get {
                return _Fieldname;
            }
            set {
                _Fieldname = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("OFFSET")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "OFFSET", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_NUM, Length = 6, Length2 = 12, Offset = 30, Offset2 = 60)]
        public string Offset {
            get {
                return _Offset;
            }
            set {
                _Offset = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("LENGTH")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "LENGTH", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_NUM, Length = 6, Length2 = 12, Offset = 0x24, Offset2 = 0x48)]
        public string Length {
            get {
                return _Length;
            }
            set {
                _Length = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TYPE")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "TYPE", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Length = 1, Length2 = 2, Offset = 0x2a, Offset2 = 0x54)]
        public string Type {
            get {
                return _Type;
            }
            set {
                _Type = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("FIELDTEXT")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "FIELDTEXT", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Length = 60, Length2 = 120, Offset = 0x2b, Offset2 = 0x56)]
        public string Fieldtext {
            get {
                return _Fieldtext;
            }
            set {
                _Fieldtext = value;
            }
        }
    }

    /// <summary>
    /// Typed wrapper over SAPTable. GetElementType and CreateNewRow tell the base class which
    /// record to build for each row, and the other members only cast to and from the untyped List.
    /// </summary>
    [Serializable()]
    public class RFC_DB_FLDTable : SAPTable {
        public override Type GetElementType() {
            return typeof(RFC_DB_FLD);
        }
        public override object CreateNewRow() {
            return new RFC_DB_FLD();
        }
        /// <summary>
        /// The getter casts, so it throws if the underlying List holds something other than an
        /// RFC_DB_FLD.
        /// </summary>
        public RFC_DB_FLD this[int index] {
            get {
                return ((RFC_DB_FLD)(List[index]));
            }
            set {
                List[index] = value;
            }
        }
        public int Add(RFC_DB_FLD value) {
            return this.List.Add(value);
        }
        public void Insert(int index, RFC_DB_FLD value) {
            this.List.Insert(index, value);
        }
        public int IndexOf(RFC_DB_FLD value) {
            return List.IndexOf(value);
        }
        public bool Contains(RFC_DB_FLD value) {
            return this.List.Contains(value);
        }
        public void Remove(RFC_DB_FLD value) {
            List.Remove(value);
        }
        public void CopyTo(RFC_DB_FLD[] array, int index) {
            this.List.CopyTo(array, index);
        }
    }

    /// <summary>
    /// A single-field record, so a row holds at most 72 characters (0x48), or 144 in the doubled
    /// layout.
    /// </summary>
    [SAP.Connector.RfcStructureAttribute(AbapName = "RFC_DB_OPT", Length = 0x48, Length2 = 0x90)]
    [Serializable]
    public class RFC_DB_OPT : SAPStructure {

        private string _Text;

        [System.Xml.Serialization.XmlElementAttribute("TEXT")]
        [SAP.Connector.RfcFieldAttribute(AbapName = "TEXT", RfcType = SAP.Connector.RFCTYPE.RFCTYPE_CHAR, Length = 0x48, Length2 = 0x90, Offset = 0, Offset2 = 0)]
        public string Text {
            get {
                return _Text;
            }
            set {
                _Text = value;
            }
        }
    }

    /// <summary>
    /// Same typed-wrapper pattern as RFC_DB_FLDTable, for RFC_DB_OPT rows.
    /// </summary>
    [Serializable()]
    public class RFC_DB_OPTTable : SAPTable {
        public override Type GetElementType() {
            return typeof(RFC_DB_OPT);
        }
        public override object CreateNewRow() {
            return new RFC_DB_OPT();
        }
        public RFC_DB_OPT this[int index] {
            get {
                return ((RFC_DB_OPT)(List[index]));
            }
            set {
                List[index] = value;
            }
        }
        public int Add(RFC_DB_OPT value) {
            return this.List.Add(value);
        }
        public void Insert(int index, RFC_DB_OPT value) {
            this.List.Insert(index, value);
        }
        public int IndexOf(RFC_DB_OPT value) {
            return List.IndexOf(value);
        }
        public bool Contains(RFC_DB_OPT value) {
            return this.List.Contains(value);
        }
        public void Remove(RFC_DB_OPT value) {
            List.Remove(value);
        }
        public void CopyTo(RFC_DB_OPT[] array, int index) {
            this.List.CopyTo(array, index);
        }
    }
}
