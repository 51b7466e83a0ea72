/*
 * Reads bookkeeping data from Access .mdb files in one folder over OLE DB and hands it out one row
 * at a time, rewriting some values into a common form. GetAdministrations lists the matching files
 * and asks for a folder when the stored one does not exist. LogOn opens one file on the shared
 * connection and reads FinancialYear from it. InitTable then fills in the query placeholders,
 * checks for rows and can count them, and GetNextRow runs that query again to stream the rows
 * through CorrectRow. LogOn must succeed before InitTable, and InitTable must run before
 * GetNextRow, because they share con, CurrentTable and CurrentSQL.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using static IxroFen.Plug;

namespace IxroFen
{
    /// <summary>
    /// Summary description for ZWFina.
    /// </summary>
    public class ZWFina
    {
        /// <summary>
        /// The pattern matches only .mdb files with an underscore in the name.
        /// </summary>
        private const string ZWFINA = "*_*.mdb";

        /// <summary>
        /// Null means the next GetNextRow call starts the stored query again; CloseTable puts it
        /// back to null.
        /// </summary>
        private OleDbDataReader rdr = null;
        private OleDbConnection con = null;
        /// <summary>
        /// Holds the single reused row; its columns come from the reader's field names.
        /// </summary>
        private DataTable dtTable = null;
        /// <summary>
        /// Chooses the correction in CorrectRow; InitTable sets it, and GetNextRow relies on it for
        /// every row.
        /// </summary>
        private Tables CurrentTable;
        /// <summary>
        /// The query after placeholder substitution; InitTable stores it and GetNextRow runs it
        /// again.
        /// </summary>
        private string CurrentSQL;
        /// <summary>
        /// The caller sets these before InitTable, because they are put into [PeriodFrom] and
        /// [PeriodTill] in the query text.
        /// </summary>
        public int FinancialPeriodFrom = -1;
        public int FinancialPeriodTill = -1;
        /// <summary>
        /// Starts as the current calendar year; SetFinancialYear replaces it only when an active
        /// book year is found.
        /// </summary>
        public int FinancialYear = DateTime.Now.Year;
        private smGrid smProgress;

        public ZWFina(smGrid _smProgress)
        {
            smProgress = _smProgress;
        }

        /// <summary>
        /// Returns true only when the dialog ends with OK, and then stores whatever folder the
        /// dialog holds without checking it.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool blnResult = false;

            string strMsg = Global.TL("10170");
            // Opens the dialog on the current folder using the same file pattern.
            frmDatabaseLocation frm = new frmDatabaseLocation(strMsg, ZWFINA, Global.ZWFinaFolder, false, "", "");

            if (frm.ShowDialog() == DialogResult.OK)
            {
                blnResult = true;
                Global.ZWFinaFolder = frm.SelectedFolder;
            }

            frm.Close();

            return blnResult;
        }

        /// <summary>
        /// Directory.Exists returns false for a null or empty path; the catch turns any other error
        /// into false.
        /// </summary>
        private bool IsValidFolder(string Folder)
        {
            try { return Directory.Exists(Folder); }
            catch { return false; }
        }
        /// <summary>
        /// Prompts for a folder once; if it is still invalid, returns null.
        /// </summary>
        public DataTable GetAdministrations()
        {
            if (!IsValidFolder(Global.ZWFinaFolder))
            {
                SetDatabaseLocation();
                if (!IsValidFolder(Global.ZWFinaFolder))
                    return null;
            }

            DataTable dtAdministration = new DataTable();
            dtAdministration.Columns.Add("name");
            dtAdministration.Columns.Add("dbname");

            foreach (string fullfilename in Directory.GetFiles(Global.ZWFinaFolder, ZWFINA))
            {
                // For example, "C:\data\shop_a.mdb" gives the file name "shop_a.mdb" and the name
                // "shop_a".
                string filename = fullfilename.Substring(fullfilename.LastIndexOf("\\") + 1);
                // Name is the file name up to ".mdb"; the file name is the text after the last
                // backslash.
                string name = filename.Substring(0, filename.IndexOf(".mdb", StringComparison.OrdinalIgnoreCase));

                DataRow dr = dtAdministration.NewRow();
                dr["name"] = name;
                // Stores the full path, which the caller later passes to LogOn as DbFile.
                dr["dbname"] = fullfilename;

                dtAdministration.Rows.Add(dr);
            }

            dtAdministration.AcceptChanges();

            return dtAdministration;
        }

        /// <summary>
        /// An open failure shows message 10110 and returns false; on success the book year is read
        /// before true is returned.
        /// </summary>
        public bool LogOn(string DbFile)
        {
            string strCon;

            try
            {
                // The full file path goes straight into the connection string.
                strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DbFile + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD;";

                con = new OleDbConnection(strCon);
                con.Open();
            }
            catch (Exception ex)
            {
                Global.MsgBox("10110", new string[] { ex.Message });
                return false;
            }
            

            if (con.State == ConnectionState.Open)
            {
                SetFinancialYear();
                return true;
            }
            else
                return false;
        }

        private void SetFinancialYear()
        {
            // Uses the highest active book year; with none, the result is DBNull.
            string query = "SELECT MAX(pin1_boekjaar) FROM Boekjaar WHERE pin1_aktiefjn='J'";
            object resultset = ExecuteScalar(query);

            // Null from a failed query or DBNull keeps the default of the current calendar year.
            if (resultset != null && resultset != DBNull.Value)
                FinancialYear = Int32.Parse(resultset.ToString());
        }


        /// <summary>
        /// Unlike the SQL source, this query has no date placeholders; it gets only periods and the
        /// open-accounts date. It returns false when the query has no rows.
        /// </summary>
        public bool InitTable(Tables Table, string Query, bool CountRows)
        {
            CloseTable();

            CurrentTable = Table;

            Query = Query.Replace("!=", "<>");  // No ZwFina support, changing to <>
            // Periods are padded to two digits, so 3 becomes "03"; the default -1 becomes "-1".
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString().PadLeft(2, '0'));
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString().PadLeft(2, '0'));
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));

            CurrentSQL = Query;

            OleDbCommand cmdSelect = new OleDbCommand(CurrentSQL, con);
            // A timeout of 0 lets the command wait without limit.
            cmdSelect.CommandTimeout = 0;

            // This reader is used only to check for rows and to count them, and is closed before
            // returning; GetNextRow opens its own.
            OleDbDataReader rdrSelect = cmdSelect.ExecuteReader();

            if (!rdrSelect.HasRows)
            {
                rdrSelect.Close();
                rdrSelect = null;
                return false;
            }

            // Count rows
            if (CountRows)
            {
                // Refreshes the display every 1000 rows and once more with the final total, so
                // 2500 rows refresh at 1000, 2000 and 2500.
                int i = 0;

                while (rdrSelect.Read())
                {
                    i++;
                    if (i % 1000 == 0)
                        ShowProgress(i);
                }

                ShowProgress(i);
            }

            rdrSelect.Close();
            rdrSelect = null;

            return true;
        }

        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                // DoEvents keeps the form responsive while the count runs on the UI thread.
                Application.DoEvents();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same contract as the SQL source: the same DataRow object is reused between calls and
        /// null marks the end.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            // First time, create dtTable and reader
            if (rdr == null)
            {
                // The query runs a second time here, because InitTable's reader was already
                // closed.
                OleDbCommand cmdSelect = new OleDbCommand(CurrentSQL, con);
                cmdSelect.CommandTimeout = 0;
                rdr = cmdSelect.ExecuteReader();

                dtTable = null;

                if (!rdr.HasRows)
                {
                    CloseTable();
                    return null;
                }
            }

            // Read one row
            try
            {
                if (!rdr.Read())
                {
                    CloseTable();
                    return null;
                }
            }
            catch (Exception ex)
            {
                Global.MsgBox("10049", new string[] { ex.Message });
                CloseTable();
                return null;
            }

            // Create new table
            if (dtTable == null)
            {
                // Columns added by name only are string columns, so each value is stored as text,
                // and the corrections read it back with ToString.
                dtTable = new DataTable();

                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    string ColumnName = rdr.GetName(i);

                    // Rename Column datum to date, because its Access
                    if (ColumnName == "Datum")
                        ColumnName = "Date";

                    dtTable.Columns.Add(ColumnName);
                }
            }

            // Create new datarow
            if (dtTable.Rows.Count == 0)
                dtTable.Rows.Add(dtTable.NewRow());

            DataRow dr = dtTable.Rows[0];

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // Cleared first so a null in this row never keeps the previous row's value.
                dr[i] = DBNull.Value;

                if (!rdr.IsDBNull(i))
                    dr[i] = rdr.GetValue(i);
            }

            // The corrections change the same reused row in place.
            dr = CorrectRow(dr);

            DataRow[] arrRow = new DataRow[1];
            arrRow[0] = dr;

            return arrRow;
        }

        /// <summary>
        /// With no open reader, rdr.Close throws; the catch lets the remaining steps run anyway.
        /// </summary>
        public void CloseTable()
        {
            // Close table and release all data en set to null
            try { rdr.Close(); }
            catch { }
            try { rdr = null; }
            catch { }
            // Close table and release all data and set to null
            try { dtTable = null; }
            catch { }
        }

        /// <summary>
        /// Tables without a case here, and the four listed without a body, come back unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case (Tables.Ledger):
                    drRow = CorrectLedgerRow(drRow);
                    break;

                case (Tables.Journal):
                    drRow = CorrectJournalRow(drRow);
                    break;
                case (Tables.VATcode):
                    drRow = CorrectVATCodeRow(drRow);
                    break;

                case (Tables.LedgerMutation):
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;

                case (Tables.CustomerMutation):
                case (Tables.SupplierMutation):
                    drRow = CorrectSubMutationRow(drRow);
                    break;

                case (Tables.AccountsPayable):
                case (Tables.AccountsReceivable):
                    drRow = CorrectOpenAccountsRow(drRow);
                    break;

                case (Tables.Supplier):
                    break;

                case (Tables.Customer):
                    break;

                case (Tables.CostCenter):
                    break;

                case (Tables.CostType):
                    break;
            }


            return drRow;
        }

        /// <summary>
        /// The Date column exists because GetNextRow renamed Datum to Date.
        /// </summary>
        private DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            return dr;
        }

        public DataRow CorrectSubMutationRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());
            return dr;
        }

        public DataRow CorrectOpenAccountsRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            return dr;
        }

        /// <summary>
        /// For example, "b" or "Bank" gives 1, and "W" or an empty value gives 2.
        /// </summary>
        private DataRow CorrectLedgerRow(DataRow dr)
        {
            // Any type starting with B becomes 1, and everything else becomes 2.
            if (dr["LedgerTypeID"].ToString().ToUpper().StartsWith("B"))
                dr["LedgerTypeID"] = "1";
            else
                dr["LedgerTypeID"] = "2";

            return dr;
        }

        /// <summary>
        /// For example, "Verkoop" gives "3", and "kas" gives "1".
        /// </summary>
        private DataRow CorrectJournalRow(DataRow dr)
        {
            // The comparison is case-insensitive; any unrecognised journal type becomes 1.
            switch (dr["JournalTypeID"].ToString().ToLower())
            {
                case "inkoop":
                    dr["JournalTypeID"] = "2";
                    break;

                case "verkoop":
                    dr["JournalTypeID"] = "3";
                    break;

                case "memoriaal":
                    dr["JournalTypeID"] = "4";
                    break;

                default:
                    dr["JournalTypeID"] = "1";
                    break;
            }

            return dr;
        }

        private DataRow CorrectVATCodeRow(DataRow dr)
        {
            // Inkoop codes clear the payable VAT ledger and verkoop codes clear the receivable
            // one; other types stay as they are.
            switch (dr["Type"].ToString().ToLower())
            {
                case "inkoop":
                    dr["LedgerCodePayableVAT"] = "";
                    break;

                case "verkoop":
                    dr["LedgerCodeReceivableVAT"] = "";
                    break;
            }

            return dr;
        }

        /// <summary>
        /// This source has no extra message, so an empty string is returned.
        /// </summary>
        public string GetPlugSpecificMessage()
        {
            return "";
        }

        /// <summary>
        /// Returns null on an OleDbException; other exceptions still reach the caller.
        /// </summary>
        private object ExecuteScalar(string query)
        {
            OleDbCommand cmdSelect = new OleDbCommand(query, con);
            cmdSelect.CommandTimeout = 0;
            try { return cmdSelect.ExecuteScalar(); }
            catch (OleDbException) { return null; }
        }
    }
}
