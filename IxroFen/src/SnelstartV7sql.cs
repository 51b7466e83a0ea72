/*
 * Lists the SQL Server databases that hold a tblInstelling table, opens the chosen one, and serves
 * query rows one at a time after rewriting codes, periods and dates. Callers run
 * GetAdministrations first, because it stores the login that LogOn reuses. LogOn then loads the
 * financial year start and the set of opening balance journal codes. InitTable fills in the date
 * placeholders, stores the query and checks that it returns rows. GetNextRow runs that stored
 * query again and passes each row through CorrectRow until it returns null. The connection,
 * CurrentSQL, CurrentTable and the reader/buffer pair are shared across these calls.
 */
using static IxroFen.Plug;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using U4_AccountAnalyser;

namespace IxroFen
{
    public partial class SnelstartV7sql
    {
        /// <summary>
        /// Replaced by each GetAdministrations or LogOn call, and every query helper below runs on
        /// whichever connection was opened last.
        /// </summary>
        private SqlConnection conSQL;
        /// <summary>
        /// Null means the next GetNextRow call starts CurrentSQL again from the first row;
        /// CloseTable resets it.
        /// </summary>
        private SqlDataReader rdr = null;
        /// <summary>
        /// One-row buffer whose single DataRow is overwritten on each GetNextRow call, so a caller
        /// must use a row before asking for the next one.
        /// </summary>
        private DataTable dtTable = null;
        private Tables CurrentTable;
        private string CurrentSQL;
        /// <summary>
        /// Keys are journal codes; the stored values are empty strings and are never read.
        /// </summary>
        private System.Collections.Hashtable htOpeningBalanceJournals;
        /// <summary>
        /// Set before InitTable builds queries; its month is treated as period 1 when mutation rows
        /// get their year and period.
        /// </summary>
        private DateTime DateFrom = new DateTime();
        private DateTime DateTill = new DateTime();
        public DateTime FinancialYear;
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = -1;
        public int FinancialPeriodTill = -1;
        private smGrid smProgress;
        /// <summary>
        /// Default login for the master connection, overwritten by GetAdministrations with the
        /// credentials the connector reports and then reused by LogOn.
        /// </summary>
        private string DatabaseUser = "sa";
        private string DatabasePwd = "";

        public SnelstartV7sql(smGrid _smProgress)
        {
            smProgress = _smProgress;

            // Prompts only while no server name is stored, and ignores whether the dialog was
            // confirmed.
            if (Global.Snelstart7SQLServer == "")
                SetDatabaseLocation();
        }

        public bool SetDatabaseLocation()
        {
            bool blnResult = false;

            string strMsg = Global.TL("10167");
            frmSqlServerSelect frm = new frmSqlServerSelect(Global.Snelstart7SQLServer, strMsg);

            // The stored server changes only when the dialog returns OK with a non-empty name;
            // otherwise the old value stays and false is returned.
            if (frm.ShowDialog() == DialogResult.OK && frm.SQLServer != "")
            {
                blnResult = true;
                Global.Snelstart7SQLServer = frm.SQLServer;
            }

            frm.Close();

            return blnResult;
        }

        public DataTable GetAdministrations()
        {
            U4_SqlConnector sc = new U4_SqlConnector();
            sc.AllowManualLogin = true;
           
            if (Global.Snelstart7SQLServer == "")
            {
                // A missing key gives a null aKey, and that failure is swallowed, so the server
                // name stays empty.
                try
                {
                    Microsoft.Win32.RegistryKey aKey;
                    aKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Snelstart\V7\Administraties");
                    Global.Snelstart7SQLServer = aKey.GetValue("SQLServerName").ToString();
                    aKey.Close();
                }
                catch
                {
                }
            }

            conSQL = sc.OpenConnection(Global.Snelstart7SQLServer, "master", "sa", "");

            if (conSQL.State != ConnectionState.Open)
                return null;
          
            // Captured after a successful open, so LogOn connects to the administration database
            // with the same login.
            DatabaseUser = sc.UID;
            DatabasePwd = sc.PWD;

            // System and sample databases are excluded by name; AdminNr is returned blank.
            string strQuery = "SELECT name as DbName, '' as AdminNr, name  FROM sysdatabases WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";

            DataTable dtDatabases = SQLselect(strQuery);

            // delete databases that are not Snelstart administrations
            foreach (DataRow dr in dtDatabases.Rows)
            {
                // This is the only 100% sure method to check if this is a Snelstart database
                strQuery = "SELECT 1 FROM [" + dr["DbName"].ToString().Replace("]", "]]") + "].dbo.sysobjects WHERE name='tblInstelling'";
                // Null comes back both when the table is absent and when the query fails, and
                // either case drops the database.
                object resultset = ExecuteScalar(strQuery);
                if (resultset == null || resultset.ToString() != "1") 
                    dr.Delete();
            }

            // Rows filled from the adapter are only marked Deleted during the loop, which keeps
            // the enumeration valid; this call removes them.
            dtDatabases.AcceptChanges();

            return dtDatabases;
        }

        public bool LogOn(string AdminName)
        {
            // The database name itself serves as the administration name, matching the DbName
            // column from GetAdministrations.
            string DatabaseName = AdminName;
            
            U4_SqlConnector sc = new U4_SqlConnector();
            sc.AllowManualLogin = true;

            conSQL = sc.OpenConnection(Global.Snelstart7SQLServer, DatabaseName, DatabaseUser, DatabasePwd);

            if (conSQL.State == ConnectionState.Open)
            {
                // Both loads run only on a successful open, and CorrectLedgerMutationRow relies on
                // the journal set being filled.
                SetFinancialYear();
                htOpeningBalanceJournals = GetOpeningBalanceJournals();

                return true;
            }
            return false;
        }

        private void SetFinancialYear()
        {
            string strQuery = "SELECT fldBoekDatumVanaf as FinancialYear FROM tblInstelling";
            object resultset = ExecuteScalar(strQuery);
            // Parses the start date from the first tblInstelling row using the current culture.
            FinancialYear = DateTime.Parse(resultset.ToString());
        }

        public bool InitTable(Tables Table, string Query, bool CountRows)
        {
            // Any reader left open by GetNextRow is closed first, so the next GetNextRow
            // re-executes the new query.
            CloseTable();

            CurrentTable = Table;

            ConvertPeriodsToDates();

            Query = Query.Replace("!=", "<>");  // S7sql does not support !=

            // Replace dates with S7sql dates
            Query = Query.Replace("[DateFrom]", Global.DateToQueryFormat(DateFrom));
            Query = Query.Replace("[DateTill]", Global.DateToQueryFormat(DateTill));
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
                      
            CurrentSQL = Query;

            SqlCommand cmdSelect = new SqlCommand(CurrentSQL, conSQL);
            cmdSelect.CommandTimeout = 9000; // 2.5 hours

            // The query runs once here only to test for rows (and count them); the reader is
            // closed before returning.
            SqlDataReader rdrSelect = cmdSelect.ExecuteReader();

            if (!rdrSelect.HasRows)
            {
                rdrSelect.Close();
                rdrSelect = null;
                return false;
            }

            // Count rows
            if (CountRows)
            {
                int i = 0;

                while (rdrSelect.Read())
                {
                    i++;
                    // Progress is updated every 1000 rows plus once at the end, for example 2500
                    // rows gives updates at 1000, 2000 and then 2500.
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
            // Any display failure is swallowed so counting continues; DoEvents lets the window
            // repaint during long reads.
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                Application.DoEvents();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns a one-element array holding the corrected row, or null once the rows are used
        /// up, there are no rows, or a read fails.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            // First time, create dtTable and reader
            if (rdr == null)
            {
                SqlCommand cmdSelect = new SqlCommand(CurrentSQL, conSQL);
                cmdSelect.CommandTimeout = 9000; // 2.5 hours
                rdr = cmdSelect.ExecuteReader();

                // Cleared so the columns are rebuilt from this reader's field names.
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
                // A read error is shown, then the table is closed and no row is returned.
                Global.MsgBox("10049", new string[] { ex.Message });
                CloseTable();
                return null;
            }

            // Create new table
            if (dtTable == null)
            {
                dtTable = new DataTable();

                // Columns are added without a type, so DataTable stores them as strings; the
                // correction methods parse and rewrite that text.
                for (int i = 0; i < rdr.FieldCount; i++)
                    dtTable.Columns.Add(rdr.GetName(i));
            }

            // Create new datarow
            if (dtTable.Rows.Count == 0)
                dtTable.Rows.Add(dtTable.NewRow());

            DataRow dr = dtTable.Rows[0];

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // Reset first so a null field does not keep the previous row's value.
                dr[i] = DBNull.Value;

                if (!rdr.IsDBNull(i))
                    dr[i] = rdr.GetValue(i);
            }

            // The correction depends on CurrentTable, which InitTable set.
            dr = CorrectRow(dr);

            DataRow[] arrRow = new DataRow[1];
            arrRow[0] = dr;

            return arrRow;
        }

        public void CloseTable()
        {
            // Close table and release all data and set to null
            try { rdr.Close(); }
            catch { }
            // With no open reader the Close call above throws and is swallowed, so calling this
            // method twice is harmless.
            try { rdr = null; }
            catch { }
            // Close table and release all data and set to null
            try { dtTable = null; }
            catch { }
        }

        public DataRow CorrectRow(DataRow drRow)
        {
            // Mutation tables derive year and period first; for ledger mutations the opening
            // balance override runs afterwards so it can replace the derived period, and dates are
            // reformatted only after they have been parsed.
            switch (CurrentTable)
            {
                case (Tables.Ledger):
                    drRow = CorrectLedgerRow(drRow);
                    break;

                case (Tables.Journal):
                    drRow = CorrectJournalRow(drRow);
                    break;

                case (Tables.LedgerMutation):
                    drRow = CorrectYearAndPeriodInMutation(drRow, "Date");
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;

                case (Tables.CustomerMutation):
                case (Tables.SupplierMutation):
                    drRow = CorrectYearAndPeriodInMutation(drRow, "EntryDate");
                    drRow = CorrectSubMutationRow(drRow);
                    break;

                case (Tables.AccountsPayable):
                case (Tables.AccountsReceivable):
                    drRow = CorrectYearAndPeriodInMutation(drRow, "InvoiceDate");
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

        private DataRow CorrectLedgerRow(DataRow dr)
        {
            // Type "1" becomes "2"; every other value, empty included, becomes "1".
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "1":
                    dr["LedgerTypeID"] = "2";
                    break;
                default:
                    dr["LedgerTypeID"] = "1";
                    break;
            }

            return dr;
        }

        private DataRow CorrectJournalRow(DataRow dr)
        {
            // Maps 1, 2 and 3 to 1, 4 to 3, 5 to 2, and any other value to 4.
            switch (dr["JournalTypeID"].ToString())
            {
                case "1":
                case "2":
                case "3":
                    dr["JournalTypeID"] = "1";
                    break;

                case "4":
                    dr["JournalTypeID"] = "3";
                    break;

                case "5":
                    dr["JournalTypeID"] = "2";
                    break;

                default:
                    dr["JournalTypeID"] = "4";
                    break;
            }

            return dr;
        }

        public DataRow CorrectYearAndPeriodInMutation(DataRow dr, string DateColumn)
        {
            // Example with DateFrom in April: a February 2021 date gives 2 - 4 + 1 = -1, then 11
            // in year 2020; an April 2021 date gives period 1 in 2021. With a January start no
            // month falls below 1.
            int intPeriod = DateTime.Parse(dr[DateColumn].ToString()).Month - DateFrom.Month + 1;
            if (intPeriod < 1)
            {
                intPeriod += 12;
                dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year - 1;
            }
            else
                dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year;
            
            dr["FinancialPeriod"] = intPeriod;

            return dr;
        }

        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            string strCustomerCode = dr["CustomerCode"].ToString();
            string strRelationType = dr["relatiesoort"].ToString();

            // Relation types 1, 3, 5 and 7 keep only the customer code; every other type keeps
            // only the supplier code.
            if (strRelationType == "1" || strRelationType == "3" || strRelationType == "5" || strRelationType == "7")
                dr["SupplierCode"] = DBNull.Value;
            else
                dr["CustomerCode"] = DBNull.Value;

            // Rows booked on an opening balance journal are moved to period 0, overriding the
            // month-based period.
            if (htOpeningBalanceJournals.ContainsKey(dr["JournalCode"].ToString()))
                dr["FinancialPeriod"] = "0";

            // The date is reformatted only after CorrectYearAndPeriodInMutation has parsed the
            // original text.
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());

            return dr;
        }

        public DataRow CorrectSubMutationRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            // EntryDate was already parsed for year and period before this call.
            dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());
            return dr;
        }

        public DataRow CorrectOpenAccountsRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            return dr;
        }

        public System.Collections.Hashtable GetOpeningBalanceJournals()
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();

            // Collects the tblGrootboek IDs whose fldGrootboekFunctieID is 8; Hashtable.Add throws
            // ArgumentException if a code repeats.
            string query = "SELECT fldGrootboekID as Code FROM tblGrootboek WHERE fldGrootboekFunctieID=8";
            DataTable dtTable = SQLselect(query);

            foreach (DataRow dr in dtTable.Rows)
                ht.Add(dr["Code"].ToString(), "");

            return ht;
        }

        /// <summary>
        /// Returns the first result table, or null when the query raises SqlException; other
        /// exceptions propagate.
        /// </summary>
        private DataTable SQLselect(string select)
        {
            try
            {
                DataSet dsDataSet = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(select, conSQL);
                adapter.Fill(dsDataSet);

                return dsDataSet.Tables[0];
                
            }
            catch (SqlException)
            {
                return null;
            }
        }

        private object ExecuteNonQuery(string query)
        {
            SqlCommand cmdSelect = new SqlCommand(query, conSQL);
            // A timeout of 0 removes the time limit; the affected row count is returned boxed, or
            // null on SqlException.
            cmdSelect.CommandTimeout = 0;

            try
            {
                return cmdSelect.ExecuteNonQuery();
            }
            catch (SqlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when there are no rows, and also null on
        /// SqlException, so callers cannot tell these cases apart.
        /// </summary>
        private object ExecuteScalar(string query)
        {
            SqlCommand cmdSelect = new SqlCommand(query, conSQL);
            cmdSelect.CommandTimeout = 0;

            try
            {
                return cmdSelect.ExecuteScalar();
            }
            catch (SqlException)
            {
                return null;
            }
        }

        public string GetPlugSpecificMessage()
        {
            return Global.TL("10166");
        }

    }
}
