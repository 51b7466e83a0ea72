/*
 * Reads financial data from SQL Server databases, where each administration is a database and each
 * unit inside it becomes a separate entry. GetAdministrations connects to master, keeps only
 * databases holding the financial-entry table and lists their units. LogOn then connects to one
 * database and stores the chosen unit. InitTable fills the placeholders of a query from the public
 * year and period fields and runs it once to check for rows. GetNextRow runs the query again and
 * streams it one row per call, passing each row through CorrectRow for date and amount formatting.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Common;
using U4_AccountAnalyser;

namespace IxroFen
{
    /// <summary>
    /// Reader for the newer generation: administrations are SQL Server databases on one server,
    /// each containing one or more units. Years and periods come from the data itself, so no period
    /// remapping is needed.
    /// </summary>
    public class AFAS2005SQL
    {
        /// <summary>
        /// Shared by GetAdministrations, LogOn and every read. Both of the first two replace it,
        /// and ChangeDatabase moves its current database.
        /// </summary>
        private System.Data.SqlClient.SqlConnection conSQL;
        private IxroFen.Plug.Tables CurrentTable;
        /// <summary>
        /// Only GetNextRow keeps a reader here; null makes its next call run CurrentSQL again from
        /// the start.
        /// </summary>
        private System.Data.SqlClient.SqlDataReader rdr = null;
        /// <summary>
        /// A one-row table reused by every GetNextRow call. Its columns are taken from the reader
        /// on the first row read after the query is run.
        /// </summary>
        private DataTable dtTable = null;
        /// <summary>
        /// The query after placeholder substitution, kept by InitTable so that GetNextRow can run
        /// the same text again.
        /// </summary>
        private string CurrentSQL;
        /// <summary>
        /// These are read only when InitTable fills the placeholders, so they must be set before it
        /// is called. Example: FinancialYearFrom 2007 turns "[YearFrom]" into "2007".
        /// </summary>
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;
        /// <summary>
        /// Passed to every OpenConnection call, with manual login allowed on the connector.
        /// </summary>
        private string DatabaseUser = "sa";
        private string DatabasePwd = "";
        private smGrid smProgress;

        /// <summary>
        /// Rebuilt from scratch on each GetAdministrations call.
        /// </summary>
        private DataTable dtAdm = null;
        /// <summary>
        /// Empty until LogOn stores the unit id, so a query using "[UnitNr]" before logon gets an
        /// empty value.
        /// </summary>
        private string UnitNr = "";

        #region Constructor
        public AFAS2005SQL(smGrid _smProgress)
        {
            smProgress = _smProgress;
            // Asks for the server right away when none has been stored yet.
            if (Global.AFASProfit2005SQLServer == "")
            {
                SetDatabaseLocation();
            }
        }
        #endregion

        #region Database location
        public bool SetDatabaseLocation()
        {
            // True only when the dialog ends with OK and a nonblank server; a cancel or a blank
            // entry keeps the stored server.
            bool retVal = false;
            string IntroText = Global.TL("10065");
            frmSqlServerSelect frm = new frmSqlServerSelect(Global.AFASProfit2005SQLServer, IntroText);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (frm.SQLServer != "")
                {
                    retVal = true;
                    Global.AFASProfit2005SQLServer = frm.SQLServer;
                }
            }
            frm.Close();
            return retVal;
        }

        #endregion Database location

        public DataTable GetAdministrations()
        {
            U4_SqlConnector sc = new U4_SqlConnector();
            sc.AllowManualLogin = true;
            // Uses master so that sysdatabases can be listed before any administration is chosen.
            // A connection that does not open gives null rather than an empty table.
            conSQL = sc.OpenConnection(Global.AFASProfit2005SQLServer, "master", DatabaseUser, DatabasePwd);
            if (conSQL.State != ConnectionState.Open)
            {
                return null;
            }
            // Lists every database except the system and sample ones; the next step keeps only
            // those with the financial-entry table.
            string Query = "SELECT name as DbName, name as AdminNr, name as AdminName FROM sysdatabases WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";
            DataTable dtDb = SQLselect(conSQL, Query);
            foreach (DataRow dr in dtDb.Rows)
            {
                // Brackets are escaped so that a database name containing ']' stays a single
                // identifier.
                Query = "SELECT 1 FROM [" + dr["DbName"].ToString().Replace("]", "]]") + "].dbo.sysobjects WHERE name='AfasFiFinancialEntry'";
                // Null covers both a failed query and a database without the table, because then
                // no row matches.
                object obj = ExecuteScalar(conSQL, Query);
                if (obj == null || obj.ToString() != "1")
                {
                    // Deleted rows stay until AcceptChanges; this only marks them, which keeps the
                    // enumeration valid.
                    dr.Delete();
                }
            }
            // Only here are the rows marked by Delete actually removed.
            dtDb.AcceptChanges();
            dtAdm = new DataTable();
            dtAdm.Columns.Add("AdminNr");
            dtAdm.Columns.Add("Name");
            dtAdm.Columns.Add("DbName");
            dtAdm.Columns.Add("SpareArea");

            foreach (DataRow r in dtDb.Rows)
            {
                // Switches the shared connection, so after listing it points at the last database.
                // Each unit becomes its own administration row, with the unit id kept in
                // SpareArea.
                conSQL.ChangeDatabase(r["DbName"].ToString());
                
                    Query = "SELECT * FROM afasknunit";
                    DataTable dtUnit = SQLselect(conSQL, Query);
                    // SQLselect gives null on a SQL error, such as a database lacking the unit
                    // table; that database then adds no rows.
                    if (dtUnit == null)
                    {
                        continue;
                    }
                    foreach (DataRow u in dtUnit.Rows)
                    {
                        DataRow dr = dtAdm.NewRow();
                        dr["AdminNr"] = r["DbName"].ToString();
                        dr["Name"] = u["AfasKnUnitName"].ToString();
                        dr["SpareArea"] = u["AfasKnUnitId"].ToString();
                        dr["DbName"] = r["DbName"].ToString();
                        dtAdm.Rows.Add(dr);
                    }
                
            }
            return dtAdm;
        }

        /// <summary>
        /// The DbServer argument is not used; the stored server is always used. SpareArea carries
        /// the unit id for the [UnitNr] placeholder.
        /// </summary>
        public bool LogOn(string DbServer, string AdminName, string SpareArea)
        {
            string AdminNr = AdminName;
            {
                U4_SqlConnector sc = new U4_SqlConnector();
                sc.AllowManualLogin = true;
                // The administration number is the database name. It is used as the catalog here
                // and again in ChangeDatabase below.
                conSQL = sc.OpenConnection(Global.AFASProfit2005SQLServer, AdminNr, DatabaseUser, DatabasePwd);
                if (conSQL.State != ConnectionState.Open)
                {
                    return false;
                }
            }
            conSQL.ChangeDatabase(AdminNr);
            // Kept for InitTable's "[UnitNr]" placeholder.
            UnitNr = SpareArea;
            return true;
        }

        public bool InitTable(IxroFen.Plug.Tables Table, string Query, bool CountRows)
        {
            // Closing first drops any reader left from an earlier table, so that GetNextRow starts
            // the new query fresh.
            CloseTable();
            CurrentTable = Table;
            Query = Query.Replace("!=", "<>");
            // Placeholders are replaced as plain text, not as parameters. Example:
            // FinancialPeriodFrom 1 and FinancialPeriodTill 12 give "1" and "12"; a query without
            // a placeholder is left unchanged.
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace("[UnitNr]", UnitNr.ToString());
            // The opening-balance date stays at the configured year here; CorrectLedgerMutationRow
            // puts the row's own year into every ledger date.
            Query = Query.Replace("[BeginBalansDate]", Global.BeginBalansDate.ToShortDateString());
            Query = Query.Replace("[BeginBalansDescription]", Global.TL("10064")); // Beginbalans
            Query = Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));
            CurrentSQL = Query;

            System.Data.SqlClient.SqlCommand selectCMD = new System.Data.SqlClient.SqlCommand(CurrentSQL, conSQL);
            // The timeout is in seconds, so 9000 allows two and a half hours.
            selectCMD.CommandTimeout = 9000;
            // This local reader hides the field; it only checks for rows and optionally counts
            // them. GetNextRow runs the query again.
            System.Data.SqlClient.SqlDataReader rdr = selectCMD.ExecuteReader();
            if (!rdr.HasRows)
            {
                rdr.Close(); rdr = null;
                // CurrentSQL is already stored, but false tells the caller that there is nothing
                // to read.
                return false;
            }

            if (CountRows)
            {
                int i = 0;
                while (rdr.Read())
                {
                    i++;
                    // Progress is refreshed every 1000 rows and once at the end. For 2500 rows it
                    // shows 1000, 2000 and then 2500.
                    if (i % 1000 == 0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }
            rdr.Close(); rdr = null;
            return true;
        }

        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                // DoEvents lets the form repaint during a long count. Progress errors are ignored
                // so that counting can go on.
                Application.DoEvents();
            }
            catch
            {

            }
        }

        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                // Runs on the first call after InitTable or after the rows have ended. dtTable is
                // cleared so that its columns follow the new result.
                System.Data.SqlClient.SqlCommand selectCMD = new System.Data.SqlClient.SqlCommand(CurrentSQL, conSQL);
                selectCMD.CommandTimeout = 9000;
                rdr = selectCMD.ExecuteReader();
                dtTable = null;
                if (!rdr.HasRows)
                {
                    CloseTable();
                    return null;
                }
            }
            try
            {
                if (!rdr.Read())
                {
                    // CloseTable sets the reader to null, so a further call after the end would
                    // run the query again from the first row.
                    CloseTable();
                    return null;
                }
            }
            catch (Exception e)
            {
                // A read error is shown, the reader is closed and the end of the rows is reported.
                Global.MsgBox("10049", e.Message);
                CloseTable();
                return null;
            }
            if (dtTable == null)
            {
                dtTable = new DataTable();
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    // Columns added by name alone hold strings, so every value is stored as text
                    // and the correction methods parse it back.
                    dtTable.Columns.Add(rdr.GetName(i));
                }
            }
            if (dtTable.Rows.Count == 0)
            {
                // The same row is returned on every call, so a caller must copy its values before
                // the next call overwrites them.
                dtTable.Rows.Add(dtTable.NewRow());
            }
            DataRow drRow;
            drRow = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // Resetting to DBNull first keeps values from the previous row out of columns that
                // are NULL now.
                drRow[i] = DBNull.Value;
                if (!rdr.IsDBNull(i))
                {
                    drRow[i] = rdr.GetValue(i);
                }
            }
            drRow = CorrectRow(drRow);
            return new DataRow[] { drRow };

        }

        public void CloseTable()
        {
            try
            {
                // With no reader, Close throws and is ignored; each step is wrapped separately, so
                // the fields are still reset.
                rdr.Close();
            }
            catch { }
            try
            {
                rdr = null;
            }
            catch { }
            try
            {
                dtTable = null;
            }
            catch { }
        }

        public DataRow CorrectRow(DataRow drRow)
        {
            // Only these table types are adjusted; rows of any other type are passed through
            // unchanged.
            switch (CurrentTable)
            {
                case Plug.Tables.LedgerMutation:
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                    drRow = CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsPayable:
                case Plug.Tables.AccountsReceivable:
                    drRow = CorrectOpenAccountsRow(drRow);
                    break;
            }
            return drRow;
        }
        #region AFAS functions
        private DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            // Datumformat aanpassen
            string Val = Global.DateToConnectorFormat(dr["Date"].ToString());
            // Keeps the first six characters (day and month) and appends the row's FinancialYear,
            // which assumes the connector format begins with six day-and-month characters.
            dr["Date"] = Val.Substring(0, 6) + dr["FinancialYear"].ToString();
            // Only rows with journal code U4A (opening balance) get the year in the description
            // and are rounded and split into debit and credit. Other rows keep the query's
            // amounts.
            if (dr["JournalCode"].ToString() == "U4A")
            {
                dr["Description"] = dr["Description"].ToString().Trim() + " " + dr["FinancialYear"].ToString();
                // Float style accepts an exponent form the sum may come back in. Rounding is to 2
                // decimals.
                decimal Amount = decimal.Parse(dr["Amount"].ToString(), System.Globalization.NumberStyles.Float);
                // decimal.Round rounds halves to even, so 10.005 becomes 10.00 and 10.015 becomes
                // 10.02.
                Amount = decimal.Round(Amount, 2);
                dr["Amount"] = Amount;
                if (Amount < 0)
                {
                    dr["DebitAmount"] = 0;
                    // Example: -125.50 gives DebitAmount 0 and CreditAmount 125.50, while Amount
                    // stays negative.
                    dr["CreditAmount"] = Amount * -1;
                }
                else
                {
                    dr["DebitAmount"] = Amount;
                    dr["CreditAmount"] = 0;
                }
            }
            return dr;
        }

        public DataRow CorrectSubMutationRow(DataRow dr)
        {
            // Each date is converted from its text form through the shared connector format; a
            // value that cannot be converted is handled by Global.
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());
            return dr;
        }

        public DataRow CorrectOpenAccountsRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            return dr;
        }

        #endregion
        #region SQL functions

        /// <summary>
        /// Returns the first table of the result, or null on a SQL error; callers check for null.
        /// </summary>
        private DataTable SQLselect(System.Data.SqlClient.SqlConnection con, string select)
        {
            try
            {
                DataSet DS = new DataSet();

                System.Data.SqlClient.SqlDataAdapter mySQLDA = new System.Data.SqlClient.SqlDataAdapter(select, con);
                mySQLDA.Fill(DS);
                return DS.Tables[0];
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        private object ExecuteNonQuery(System.Data.SqlClient.SqlConnection con, string query)
        {
            System.Data.SqlClient.SqlCommand cmdSQL = new System.Data.SqlClient.SqlCommand(query, con);
            // Returns the affected row count, boxed, or null when the statement fails with a SQL
            // error.
            cmdSQL.CommandTimeout = 0;	// Blijf wachten
            try
            {
                return cmdSQL.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        private object ExecuteScalar(System.Data.SqlClient.SqlConnection con, string query)
        {
            System.Data.SqlClient.SqlCommand cmdSQL = new System.Data.SqlClient.SqlCommand(query, con);
            // A timeout of 0 waits indefinitely. Any SQL error returns null, which callers treat
            // as "not found".
            cmdSQL.CommandTimeout = 0;
            try
            {
                return cmdSQL.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        #endregion
    }
}
