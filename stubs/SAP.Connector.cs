// Stand-in for the SAP .NET Connector (namespace SAP.Connector), written from its callers in IxroFen
// (SAPProxyRFC_READ_TABLE.cs, TAB512.cs, SAPclass.cs). The SAP system is a host and is not rebuilt: this
// is a plain stand-in that serves the one function the program calls, RFC_READ_TABLE, from CSV files.
//
// SAP_TABLE_FOLDER (environment variable) names the folder that plays the SAP system. Without it (or when
// it is not a folder) Connection.GetConnection throws RfcException, as a logon fails with no SAP system.
// Table T is read from <SAP_TABLE_FOLDER>/<T>.csv (file name as the caller writes T, e.g. T001.csv):
// UTF-8 text, first line the field names, then one line per row, fields separated by ';' (no quoting, so
// a value cannot hold ';'). A field's length is the longest value of that column in the file (at least 1).
// OPTIONS lines are joined with a space and read as: FIELD op 'literal' joined by AND / OR (AND binds
// first), op one of EQ NE GT GE LT LE; '' inside a literal is a quote. Values compare as text, without
// trailing blanks. FIELDS (all fields when empty), DELIMITER, NO_DATA, ROWSKIPS and ROWCOUNT are honoured;
// FIELDS gets OFFSET/LENGTH (6 digits) and TYPE "C", DATA one line (WA) per row, fields padded to their
// length. A missing file, field or bad option raises RfcException with the function's exception name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;

namespace SAP.Connector
{
    public enum RFCTYPE { RFCTYPE_CHAR, RFCTYPE_INT, RFCTYPE_ITAB, RFCTYPE_NUM }

    public enum RFCINOUT { IN, INOUT }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RfcMethodAttribute : Attribute
    {
        public string AbapName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class RfcParameterAttribute : Attribute
    {
        public string AbapName { get; set; }
        public RFCTYPE RfcType { get; set; }
        public bool Optional { get; set; }
        public RFCINOUT Direction { get; set; }
        public int Length { get; set; }
        public int Length2 { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RfcStructureAttribute : Attribute
    {
        public string AbapName { get; set; }
        public int Length { get; set; }
        public int Length2 { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RfcFieldAttribute : Attribute
    {
        public string AbapName { get; set; }
        public RFCTYPE RfcType { get; set; }
        public int Length { get; set; }
        public int Length2 { get; set; }
        public int Offset { get; set; }
        public int Offset2 { get; set; }
    }

    /// <summary>Raised for a failed logon and for the exceptions of the function (message = ABAP name).</summary>
    public class RfcException : Exception
    {
        public RfcException(string message) : base(message) { }
    }

    [Serializable]
    public class SAPStructure
    {
    }

    [Serializable]
    public abstract class SAPTable : CollectionBase
    {
        public abstract Type GetElementType();
        public abstract object CreateNewRow();

        internal IList Rows { get { return List; } }
    }

    public class Destination
    {
        public string AppServerHost { get; set; }
        public string SAPRouterString { get; set; }
        public short Client { get; set; }
        public string Language { get; set; }
        public string Password { get; set; }
        public short SystemNumber { get; set; }
        public string Username { get; set; }
    }

    public class Connection
    {
        internal string TableFolder;

        public static Connection GetConnection(Destination destination)
        {
            string folder = Environment.GetEnvironmentVariable("SAP_TABLE_FOLDER");
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                throw new RfcException("Connect to SAP gateway failed: no SAP system reachable (SAP_TABLE_FOLDER is not a folder)");
            }
            return new Connection { TableFolder = folder };
        }
    }

    public class SAPClient : Component
    {
        public Connection Connection { get; set; }

        public SAPClient()
        {
        }

        /// <summary>The table folder comes from SAP_TABLE_FOLDER; the string names no more than that here.</summary>
        public SAPClient(string connectionString)
        {
            Connection = Connection.GetConnection(new Destination());
        }

        public SAPClient(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>Reads change nothing, so there is nothing to commit.</summary>
        public void CommitWork()
        {
        }

        /// <summary>
        /// Calls the function named by the RfcMethodAttribute of the proxy method <paramref name="method"/>,
        /// pairing args with its parameters by position; returns the table parameters in declaration order.
        /// </summary>
        protected object[] SAPInvoke(string method, object[] args)
        {
            if (Connection == null)
            {
                throw new RfcException("Not connected to an SAP system");
            }
            MethodInfo mi = GetType().GetMethod(method);
            RfcMethodAttribute fn = (RfcMethodAttribute)Attribute.GetCustomAttribute(mi, typeof(RfcMethodAttribute));
            ParameterInfo[] ps = mi.GetParameters();
            Dictionary<string, object> named = new Dictionary<string, object>();
            List<object> tables = new List<object>();
            for (int i = 0; i < ps.Length; i++)
            {
                RfcParameterAttribute pa = (RfcParameterAttribute)Attribute.GetCustomAttribute(ps[i], typeof(RfcParameterAttribute));
                object value = args[i];
                if (pa.RfcType == RFCTYPE.RFCTYPE_ITAB)
                {
                    if (value == null)
                    {
                        Type t = ps[i].ParameterType;
                        value = Activator.CreateInstance(t.IsByRef ? t.GetElementType() : t);
                    }
                    tables.Add(value);
                }
                named[pa.AbapName] = value;
            }
            if (fn == null || fn.AbapName != "RFC_READ_TABLE")
            {
                throw new RfcException("FU_NOT_FOUND");
            }
            ReadTable(Connection.TableFolder, named);
            return tables.ToArray();
        }

        #region RFC_READ_TABLE

        private static void ReadTable(string folder, Dictionary<string, object> p)
        {
            string table = ((string)p["QUERY_TABLE"] ?? "").Trim();
            string file = Path.Combine(folder, table + ".csv");
            if (table == "" || !File.Exists(file))
            {
                throw new RfcException("TABLE_NOT_AVAILABLE");
            }
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            if (lines.Length == 0)
            {
                throw new RfcException("TABLE_NOT_AVAILABLE");
            }
            string[] header = lines[0].Split(';');
            List<string[]> rows = new List<string[]>();
            int[] width = new int[header.Length];
            for (int c = 0; c < header.Length; c++)
            {
                header[c] = header[c].Trim();
                width[c] = 1;
            }
            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Length == 0)
                {
                    continue;
                }
                string[] cells = lines[l].Split(';');
                string[] row = new string[header.Length];
                for (int c = 0; c < header.Length; c++)
                {
                    row[c] = c < cells.Length ? cells[c] : "";
                    width[c] = Math.Max(width[c], row[c].Length);
                }
                rows.Add(row);
            }

            // FIELDS: the ones asked for, or all; each gets its offset and length in a DATA line.
            string delimiter = (string)p["DELIMITER"];
            delimiter = string.IsNullOrEmpty(delimiter) || delimiter.Trim() == "" ? "" : delimiter.Substring(0, 1);
            SAPTable fields = (SAPTable)p["FIELDS"];
            if (fields.Count == 0)
            {
                foreach (string name in header)
                {
                    object f = fields.CreateNewRow();
                    SetField(f, "FIELDNAME", name);
                    fields.Rows.Add(f);
                }
            }
            int[] columns = new int[fields.Count];
            int offset = 0;
            for (int i = 0; i < fields.Count; i++)
            {
                object f = fields.Rows[i];
                columns[i] = ColumnIndex(header, (string)GetField(f, "FIELDNAME"), "FIELD_NOT_VALID");
                int length = width[columns[i]];
                if (i > 0)
                {
                    offset += delimiter.Length;
                }
                SetField(f, "OFFSET", offset.ToString("D6"));
                SetField(f, "LENGTH", length.ToString("D6"));
                SetField(f, "TYPE", "C");
                offset += length;
            }
            if (offset > 512)
            {
                throw new RfcException("DATA_BUFFER_EXCEEDED");
            }

            // OPTIONS: one condition over all lines.
            StringBuilder where = new StringBuilder();
            foreach (object o in ((SAPTable)p["OPTIONS"]).Rows)
            {
                where.Append((string)GetField(o, "TEXT")).Append(' ');
            }
            Predicate<string[]> condition = new OptionParser(where.ToString(), header).Parse();

            string noData = (string)p["NO_DATA"];
            if (!string.IsNullOrEmpty(noData) && noData.Trim() != "")
            {
                return;
            }
            int skip = (int)p["ROWSKIPS"];
            int count = (int)p["ROWCOUNT"];
            SAPTable data = (SAPTable)p["DATA"];
            int added = 0;
            foreach (string[] row in rows)
            {
                if (!condition(row))
                {
                    continue;
                }
                if (skip > 0)
                {
                    skip--;
                    continue;
                }
                if (count > 0 && added == count)
                {
                    break;
                }
                StringBuilder wa = new StringBuilder();
                for (int i = 0; i < columns.Length; i++)
                {
                    if (i > 0)
                    {
                        wa.Append(delimiter);
                    }
                    wa.Append(row[columns[i]].PadRight(width[columns[i]]));
                }
                object line = data.CreateNewRow();
                SetField(line, "WA", wa.ToString().TrimEnd());
                data.Rows.Add(line);
                added++;
            }
        }

        private static int ColumnIndex(string[] header, string name, string error)
        {
            name = (name ?? "").Trim();
            for (int c = 0; c < header.Length; c++)
            {
                if (string.Equals(header[c], name, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
            }
            throw new RfcException(error);
        }

        private static PropertyInfo FieldProperty(object row, string abapName)
        {
            foreach (PropertyInfo pi in row.GetType().GetProperties())
            {
                RfcFieldAttribute fa = (RfcFieldAttribute)Attribute.GetCustomAttribute(pi, typeof(RfcFieldAttribute));
                if (fa != null && fa.AbapName == abapName)
                {
                    return pi;
                }
            }
            throw new RfcException("Structure " + row.GetType().Name + " has no field " + abapName);
        }

        private static object GetField(object row, string abapName)
        {
            return FieldProperty(row, abapName).GetValue(row, null);
        }

        private static void SetField(object row, string abapName, string value)
        {
            FieldProperty(row, abapName).SetValue(row, value, null);
        }

        /// <summary>
        /// OPTIONS grammar: or := and { OR and }; and := test { AND test }; test := FIELD op 'literal'.
        /// </summary>
        private class OptionParser
        {
            private readonly List<string> tokens = new List<string>();
            private readonly string[] header;
            private int pos;

            public OptionParser(string text, string[] header)
            {
                this.header = header;
                int i = 0;
                while (i < text.Length)
                {
                    char ch = text[i];
                    if (char.IsWhiteSpace(ch))
                    {
                        i++;
                    }
                    else if (ch == '\'')
                    {
                        StringBuilder sb = new StringBuilder("'");
                        i++;
                        while (true)
                        {
                            if (i >= text.Length)
                            {
                                throw new RfcException("OPTION_NOT_VALID");
                            }
                            if (text[i] == '\'')
                            {
                                if (i + 1 < text.Length && text[i + 1] == '\'')
                                {
                                    sb.Append('\'');
                                    i += 2;
                                    continue;
                                }
                                i++;
                                break;
                            }
                            sb.Append(text[i++]);
                        }
                        tokens.Add(sb.ToString());
                    }
                    else
                    {
                        int start = i;
                        while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '\'')
                        {
                            i++;
                        }
                        tokens.Add(text.Substring(start, i - start).ToUpperInvariant());
                    }
                }
            }

            public Predicate<string[]> Parse()
            {
                if (tokens.Count == 0)
                {
                    return row => true;
                }
                Predicate<string[]> result = ParseOr();
                if (pos != tokens.Count)
                {
                    throw new RfcException("OPTION_NOT_VALID");
                }
                return result;
            }

            private Predicate<string[]> ParseOr()
            {
                Predicate<string[]> left = ParseAnd();
                while (pos < tokens.Count && tokens[pos] == "OR")
                {
                    pos++;
                    Predicate<string[]> a = left, b = ParseAnd();
                    left = row => a(row) || b(row);
                }
                return left;
            }

            private Predicate<string[]> ParseAnd()
            {
                Predicate<string[]> left = ParseTest();
                while (pos < tokens.Count && tokens[pos] == "AND")
                {
                    pos++;
                    Predicate<string[]> a = left, b = ParseTest();
                    left = row => a(row) && b(row);
                }
                return left;
            }

            private Predicate<string[]> ParseTest()
            {
                if (pos + 3 > tokens.Count || tokens[pos].StartsWith("'") || !tokens[pos + 2].StartsWith("'"))
                {
                    throw new RfcException("OPTION_NOT_VALID");
                }
                int column = ColumnIndex(header, tokens[pos], "OPTION_NOT_VALID");
                string op = tokens[pos + 1];
                string literal = tokens[pos + 2].Substring(1).TrimEnd();
                pos += 3;
                Func<int, bool> test;
                switch (op)
                {
                    case "EQ": test = c => c == 0; break;
                    case "NE": test = c => c != 0; break;
                    case "GT": test = c => c > 0; break;
                    case "GE": test = c => c >= 0; break;
                    case "LT": test = c => c < 0; break;
                    case "LE": test = c => c <= 0; break;
                    default: throw new RfcException("OPTION_NOT_VALID");
                }
                return row => test(string.CompareOrdinal(row[column].TrimEnd(), literal));
            }
        }

        #endregion
    }
}
