/*
 * Reads an accounting administration from SQL Server and hands its data to a caller one row at a
 * time. The constructor asks the user for a server. GetAdministrations lists the databases that
 * hold a GRBXU table. LogOn connects to the chosen one and loads the VAT ledger map and
 * LedgerCodeKb. InitTable then stores a query with its period and year placeholders filled in.
 * Repeated GetNextRow calls lazily open a reader on that query and return the current record,
 * corrected per table; ledger mutations are expanded into several booking rows. The calls share
 * conSql, rdr, dtTable, CurrentTable and CurrentSql, so LogOn must come before InitTable, and
 * InitTable before GetNextRow.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

using System.Data.SqlClient;


using U4_AccountAnalyser;



namespace IxroFen
{
    public class Imuis351SQL
    {
        #region variables

        /// <summary>
        /// Points at master while GetAdministrations runs, and at the administration database after
        /// LogOn; queries for most tables run on it.
        /// </summary>
        SqlConnection conSql;
        /// <summary>
        /// Open reader used by GetNextRow; null means the current query has not started yet or has
        /// ended.
        /// </summary>
        SqlDataReader rdr = null;
        /// <summary>
        /// Connection to MainDatabase, opened on first use by GetConnectionForCurrentTable for the
        /// user tables and reused after that.
        /// </summary>
        SqlConnection conSqlMain = null;

        private Plug.Tables CurrentTable;
        private string CurrentSql;
        /// <summary>
        /// Holds the row GetNextRow reuses at index 0, plus any rows added for ledger mutations;
        /// its columns come from the first record of the query.
        /// </summary>
        private DataTable dtTable = null;
        private smGrid smProgress;
        /// <summary>
        /// Maps a trimmed VAT code (BTWXU.NR) to a ledger code (BTWXU.GRB); filled by SetVATCodes.
        /// </summary>
        private Hashtable htVATcodes;
        /// <summary>
        /// Ledger that receives the AmountKb row in GetSupplementaryRowsLedgerMutation.
        /// </summary>
        private int LedgerCodeKb = 0;

        private string userName = "";
        private string passWord = "";
        /// <summary>
        /// These four numbers are written into queries by InitTable in place of [YearFrom],
        /// [YearTill], [PeriodFrom] and [PeriodTill].
        /// </summary>
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;
        private DateTime FinancialDateFrom = DateTime.MinValue;
        private DateTime FinancialDateTill = DateTime.MaxValue;

        private string MainDatabase = "MWSYS";
        private string Password = "";

        #endregion

// --------------------------------------------------------------------
// The Main part
// --------------------------------------------------------------------

        public Imuis351SQL(smGrid _smProgress)
        {
            smProgress = _smProgress;
            // The return value is not used here, so if the dialog is cancelled the previously
            // stored server stays in Global.Imuis213Server.
            SetDatabaseLocation();
        }

        public bool SetDatabaseLocation()
        {
            bool SetLocationReturnCode = false;
            string s = Global.TL("10065");

            frmSqlServerSelect frm = new frmSqlServerSelect(Global.Imuis213Server, s);
            // Both a confirmed dialog and a non-empty server name are required; otherwise the
            // global server setting is left as it was.
            if (frm.ShowDialog() == DialogResult.OK && frm.SQLServer != "")
            {
                SetLocationReturnCode = true;
                Global.Imuis213Server = frm.SQLServer;
            }
            frm.Close();
            return SetLocationReturnCode;
        }

        public DataTable GetAdministrations()
        {
            U4_SqlConnector sqlCon = new U4_SqlConnector();
            sqlCon.AllowManualLogin = true;
            // Connects to master so that sysdatabases can be listed; manual login lets the
            // connector ask for credentials when these fail.
            conSql = sqlCon.OpenConnection(Global.Imuis213Server, "master", "sa", "");
            if (conSql.State != ConnectionState.Open)
            {
                return null;
            }

            // The database name fills all three columns; system and sample databases are left out.
            string query = "SELECT name as DbName, name as AdminNr, name as AdminName FROM sysdatabases WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";
            DataTable dtTemp = SQLselect(conSql, query);

            // first remove databases that do not have table GRBXU
            foreach (DataRow drTemp in dtTemp.Rows)
            {
                // Any ']' in the name is doubled so that the bracketed identifier still closes
                // correctly.
                query = "SELECT 1 FROM [" + drTemp["DbName"].ToString().Replace("]", "]]") + "].dbo.sysobjects WHERE name='GRBXU'";
                object objResult = ExecuteScalar(conSql, query);
                if (objResult == null || objResult.ToString() != "1")
                {
                    // Delete only marks the row, so the foreach over Rows can continue;
                    // AcceptChanges below removes the marked rows.
                    drTemp.Delete();
                }
            }
            dtTemp.AcceptChanges();

            DataTable dtInterim = new DataTable();
            dtInterim.Columns.Add("AdminNr");
            dtInterim.Columns.Add("Name");
            dtInterim.Columns.Add("DbName");

            DataRow drNew;
            DataTable dtSYSVER;
            foreach (DataRow dr in dtTemp.Rows)
            {
                // The shared connection is switched to each database in turn, so it is left on the
                // last one; LogOn replaces it later.
                conSql.ChangeDatabase(dr["DbName"].ToString());
                query = "SELECT * FROM SYSVER";
                dtSYSVER = SQLselect(conSql, query);
                // Each SYSVER row yields one entry, so a database with two SYSVER rows is listed
                // twice and one with none is not listed.
                foreach (DataRow drSYSVER in dtSYSVER.Rows)
                {
                    drNew = dtInterim.NewRow();
                    drNew["AdminNr"] = dr["DbName"].ToString();
                    drNew["Name"] = drSYSVER["NAME"].ToString();
                    drNew["DbName"] = dr["DbName"].ToString();
                    dtInterim.Rows.Add(drNew);
                }
            }

            return dtInterim;
        }

        /// <summary>
        /// Returns the first result table, or null when the server raises an SqlException.
        /// </summary>
        private DataTable SQLselect(SqlConnection con, string select)
        {
            try
            {
                DataSet oDataSet = new DataSet();
                SqlDataAdapter oDataAdapter = new SqlDataAdapter(select, con);
                oDataAdapter.Fill(oDataSet);
                return oDataSet.Tables[0];
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        private Object ExecuteScalar(SqlConnection con, string query)
        {
            SqlCommand myCommand = new SqlCommand(query, con);
            // A timeout of 0 lets the command wait without limit.
            myCommand.CommandTimeout = 0;
            try
            {
                // Returns null on an SqlException, and also when the query yields no rows.
                return myCommand.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        public bool LogOn(string DbServer, string AdminName)
        {
            string DB = AdminName;
     
            U4_SqlConnector sqlCon = new U4_SqlConnector();
            sqlCon.AllowManualLogin = true;
            // Connects to the server stored in Global.Imuis213Server; the database is the
            // administration name passed in.
            conSql = sqlCon.OpenConnection(Global.Imuis213Server, DB, "master", "");

            if (conSql.State != ConnectionState.Open)
            {
                return false;
            }

            // Both loaders query conSql, so they must run after it points at the administration
            // database.
            SetVATCodes();
            SetLedgerNumbers();

            return true;
        }

        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            // Drops any reader left over from an earlier table before the new table and query are
            // stored.
            CloseTable();
            this.CurrentTable = Table;

            // Converts the "!=" operator to the T-SQL form "<>".
            Query = Query.Replace("!=", "<>");

            // Placeholders become plain numbers, so with FinancialPeriodFrom 3, "P >=
            // [PeriodFrom]" becomes "P >= 3".
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());

            this.CurrentSql = Query;
            SqlCommand myCommand = new SqlCommand(CurrentSql, GetConnectionForCurrentTable());
            SqlDataReader rdrTemp = myCommand.ExecuteReader();
            // Counting reads the whole result once only to report progress; the reader is then
            // closed, and GetNextRow runs the query again from the start.
            if (CountRows)
            {
                int i = 0;
                while (rdrTemp.Read())
                {
                    i += 1;
                    // Progress is updated every 1000 rows, and the final count is shown after the
                    // loop.
                    if (i % 1000 == 0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }

            rdrTemp.Close();
            rdrTemp = null;
            // The result is always true; errors from ExecuteReader reach the caller as exceptions.
            return true;
        }

        void ShowProgress(int i)
        {
            // Any failure of the progress display is ignored so it never stops a read; DoEvents
            // keeps the window responsive during long loops.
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

        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                // The first call after InitTable or CloseTable starts the query; dtTable is reset
                // so its columns are rebuilt for this query.
                SqlCommand myCommand = new SqlCommand(CurrentSql, GetConnectionForCurrentTable());
                rdr = myCommand.ExecuteReader();
                dtTable = null;
            }

            try
            {
                // A read error is shown and then ends the rows, as the end of the data does.
                if (!rdr.Read())
                    {
                        // After CloseTable rdr is null again, so a further call would run the
                        // query again from the first record.
                        CloseTable();
                        return null;
                    }
            }
            catch (Exception err)
            {
                Global.MsgBox("10049", err.Message);
                CloseTable();
                return null;
            }
            
            if (dtTable == null)
            {
                dtTable = new DataTable();
                string sColumnName = "";
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    sColumnName = rdr.GetName(i);
                    // A column named DATUM in any letter case is renamed DATE, and the correction
                    // code reads "Date".
                    if (sColumnName.ToUpper() == "DATUM") sColumnName = "DATE"; // to softfix db [datum]
                    dtTable.Columns.Add(sColumnName);
                }
            }

            if (dtTable.Rows.Count == 0)
            {
                // Only one row is kept for records; each call overwrites it in place instead of
                // adding a new row.
                dtTable.Rows.Add(dtTable.NewRow());
            }
            
            DataRow dr = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // Each field is reset to DBNull first, so a null in this record never keeps the
                // previous record's value.
                dr[i] = DBNull.Value;
                if (!rdr.IsDBNull(i))
                {
                    dr[i] = rdr.GetValue(i);
                }
            }
            
            dr = CorrectRow(dr);

            // The reused row was added with Rows.Add and nothing here accepts changes on dtTable,
            // so it stays in the Added state and ledger mutations go through the expansion.
            if (this.CurrentTable == Plug.Tables.LedgerMutation
                && dr.RowState != DataRowState.Deleted
                && dr.RowState != DataRowState.Unchanged)
            {
                return GetSupplementaryRowsLedgerMutation(dr);
            }
            else
            {
                return new DataRow[] { dr };
            }
        }

        public void CloseTable()
        {
            try
            {
                // Each step has its own try, so a null reader, whose Close throws, does not keep
                // the fields below from being reset.
                rdr.Close();
            }
            catch
            {
            }
            try
            {
                rdr = null;
            }
            catch
            {
            }
            try
            {
                dtTable = null;
            }
            catch
            {
            }
        }

        #region correctrows

        /// <summary>
        /// Rewrites codes and dates in place according to CurrentTable; customers, suppliers, cost
        /// centers, cost types and any other tables pass through unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (this.CurrentTable)
            {
                case Plug.Tables.Journal:
                    drRow = CorrectJournalRow(drRow);
                    break;
                case Plug.Tables.Ledger:
                    drRow = CorrectLedgerRow(drRow);
                    break;
                case Plug.Tables.LedgerMutation:
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                    drRow = CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsReceivable:
                case Plug.Tables.AccountsPayable:
                    drRow = CorrectOpenAccountsRow(drRow);
                    break;
                case Plug.Tables.Customer:
                    break;
                case Plug.Tables.Supplier:
                    break;
                case Plug.Tables.CostCenter:
                    break;
                case Plug.Tables.CostType:
                    break;
            }

            return drRow;
        }

        public DataRow CorrectJournalRow(DataRow dr)
        {

            switch (dr["JournalTypeID"].ToString().ToUpper())
			{
                case "K":
				case "B":
                    dr["JournalTypeID"] = "1";
                    break;
                case "I":
                    dr["JournalTypeID"] = "2";
                    break;
                case "V":
                    dr["JournalTypeID"] = "3";
                    break;
                default:
                    dr["JournalTypeID"] = "4";
                    break;
            }
            
            return dr;
        }

        private DataRow CorrectLedgerRow(DataRow dr)
        {
            // A and P map to 1; every other value, B and L included, maps to 2.
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "A":
                case "P":
                    dr["LedgerTypeID"] = "1";
                    break;
                case "B":
				case "L":
                    dr["LedgerTypeID"] = "2";
                    break;
                default:
                    dr["LedgerTypeID"] = "2";
                    break;
            }

            return dr;
        }

        private DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            // The date is passed to Global.DateToConnectorFormat in its string form and stored
            // back in the same column.
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            return dr;
        }

        public DataRow CorrectSubMutationRow(DataRow dr)
        {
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

        /// <summary>
        /// Turns one mutation record into 2 to 4 rows: a contra row, the mutation row itself, a VAT
        /// row and an AmountKb row. Each new row is also added to dr.Table.
        /// </summary>
        public DataRow[] GetSupplementaryRowsLedgerMutation(DataRow dr)
        {
            int nRows;
            int i = 0;

            // nRows must match the rows filled below, so the VAT and AmountKb conditions here
            // repeat the ones used further down.
            nRows = 2;
            // A VAT row is added only when the amount is not zero and the VAT code maps to a
            // ledger other than "0".
            if (Global.IsNonZero(dr["VATAmount"])
                 && htVATcodes[dr["VATCode"].ToString().Trim()] != null
                 && htVATcodes[dr["VATCode"].ToString().Trim()].ToString() != "0")
            {
                nRows += 1; // also add extra row for vatamount
            }
            if (Global.IsNonZero(dr["AmountKb"]))
            {
                nRows += 1; // also add extra row for amountkb
            }

            DataRow[] arrRow = new DataRow[nRows];

            arrRow[i] = dr.Table.NewRow();
            arrRow[i].ItemArray = dr.ItemArray;
            // The contra row carries no relation, cost or VAT data and starts from the amount
            // including VAT.
            arrRow[i]["CustomerCode"] = DBNull.Value;				// mutation row
            arrRow[i]["SupplierCode"] = DBNull.Value;				// mutation row
            arrRow[i]["CostCenterCode"] = DBNull.Value;				// mutation row
            arrRow[i]["CostTypeCode"] = DBNull.Value;				// mutation row
            arrRow[i]["Amount"] = arrRow[i]["AmountIncl"];          // mutation row
            arrRow[i]["VATAmount"] = DBNull.Value;					// mutation row
            arrRow[i]["VATCode"] = DBNull.Value;					// mutation row
            // When IsOpBoek is not "j", the contra row books the negated AmountIncl on TegRek;
            // otherwise it books AmountIncl on LedgerCode.
            if (dr["IsOpBoek"].ToString().ToLower() != "j")
            {
                arrRow[i]["LedgerCode"] = dr["TegRek"];				// ledger row
                arrRow[i]["Amount"] = decimal.Parse(dr["AmountIncl"].ToString()) * -1;			// ledger row
            }
            else
            {
                arrRow[i]["LedgerCode"] = dr["LedgerCode"];			// ledger row
                arrRow[i]["Amount"] = dr["AmountIncl"];				// ledger row
            }
			
            // The sign chooses the column: with AmountIncl 121 and IsOpBoek "n", Amount is -121,
            // so CreditAmount becomes 121.
            if (decimal.Parse(arrRow[i]["Amount"].ToString()) < 0)
            {
                arrRow[i]["CreditAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString()) * -1;
            }
            else
            {
                arrRow[i]["DebitAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString());
            }

            dr.Table.Rows.Add(arrRow[i]);
            i += 1;

            arrRow[i] = dr.Table.NewRow();
            arrRow[i].ItemArray = dr.ItemArray;
            arrRow[i]["Amount"] = decimal.Parse(dr["Amount"].ToString()) * -1;
            // A relation code of "0" is cleared so the row has no customer or supplier.
            if (arrRow[i]["SupplierCode"].ToString().Trim() == "0")
            {
                arrRow[i]["SupplierCode"] = DBNull.Value;
            }
            if (arrRow[i]["CustomerCode"].ToString().Trim() == "0")
            {
                arrRow[i]["CustomerCode"] = DBNull.Value;
            }
            if (dr["IsOpBoek"].ToString().ToLower() == "j")
            {
                arrRow[i]["LedgerCode"] = dr["TegRek"];				// ledger row
                arrRow[i]["Amount"] = decimal.Parse(dr["Amount"].ToString()) * -1;			// ledger row
            }
            else
            {
                arrRow[i]["LedgerCode"] = dr["LedgerCode"];			// ledger row
                arrRow[i]["Amount"] = dr["Amount"];				// ledger row
            }
            if (decimal.Parse(arrRow[i]["Amount"].ToString()) < 0)
            {
                arrRow[i]["CreditAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString()) * -1;
            }
            else
            {
                arrRow[i]["DebitAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString());
            }
            // The VAT fields stay on this row only. With Amount 100 and VATAmount 21 it debits
            // 100, and the VAT row below debits 21, against the 121 credit above.
            arrRow[i]["VATAmount"] = dr["VATAmount"];
            arrRow[i]["VATCode"] = dr["VATCode"];
            dr.Table.Rows.Add(arrRow[i]);

            if (Global.IsNonZero(dr["VATamount"])
                && htVATcodes[dr["VATCode"].ToString().Trim()] != null
                && htVATcodes[dr["VATCode"].ToString().Trim()].ToString() != "0")
            {
                i += 1; // add extra row for vatamount
                arrRow[i] = dr.Table.NewRow();
                arrRow[i].ItemArray = dr.ItemArray;
                try
                {
                    // The ledger comes from the VAT code map, using the same trimmed code that the
                    // condition above checked.
                    arrRow[i]["LedgerCode"] = htVATcodes[dr["VATCode"].ToString().Trim()].ToString();
                }
                catch
                {
                }
                arrRow[i]["Amount"] = dr["VATamount"];
                arrRow[i]["VATAmount"] = DBNull.Value;
                arrRow[i]["VATCode"] = DBNull.Value;
                arrRow[i]["CustomerCode"] = DBNull.Value;				// mutation row
                arrRow[i]["SupplierCode"] = DBNull.Value;				// mutation row
                arrRow[i]["CostCenterCode"] = DBNull.Value;				// mutation row
                arrRow[i]["CostTypeCode"] = DBNull.Value;				// mutation row
                if (decimal.Parse(arrRow[i]["Amount"].ToString()) < 0)
                {
                    arrRow[i]["CreditAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString()) * -1;
                }
                else
                {
                    arrRow[i]["DebitAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString());
                }
                dr.Table.Rows.Add(arrRow[i]);
            }
            
            if (Global.IsNonZero(dr["AmountKb"]))
            {
                i += 1; // add extra row for amountkb
                arrRow[i] = dr.Table.NewRow();
                arrRow[i].ItemArray = dr.ItemArray;
                try
                {
                    // Uses the ledger read by SetLedgerNumbers; it is 0 when that lookup gave
                    // nothing.
                    arrRow[i]["LedgerCode"] = LedgerCodeKb.ToString();
                }
                catch
                {
                }
                arrRow[i]["Amount"] = dr["AmountKb"];
                arrRow[i]["VATAmount"] = DBNull.Value;
                arrRow[i]["VATCode"] = DBNull.Value;
                arrRow[i]["CustomerCode"] = DBNull.Value;				// mutation row
                arrRow[i]["SupplierCode"] = DBNull.Value;				// mutation row
                arrRow[i]["CostCenterCode"] = DBNull.Value;				// mutation row
                arrRow[i]["CostTypeCode"] = DBNull.Value;				// mutation row
                if (decimal.Parse(arrRow[i]["Amount"].ToString()) < 0)
                {
                    arrRow[i]["CreditAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString()) * -1;
                }
                else
                {
                    arrRow[i]["DebitAmount"] = decimal.Parse(arrRow[i]["Amount"].ToString());
                }
                dr.Table.Rows.Add(arrRow[i]);
            }

            // Index 0 holds the contra row and index 1 the mutation row; the VAT row, then the
            // AmountKb row, follow when present.
            return arrRow;
        }

        #region database specific functions

        private void SetVATCodes()
        {
            // Runs on the administration connection set by LogOn.
            string query = "SELECT NR, GRB FROM BTWXU";
            DataTable dtVatCodes = new DataTable();

            try
            {
                SqlDataAdapter myCommand = new SqlDataAdapter(query, conSql);
                myCommand.Fill(dtVatCodes);
            }
            catch (System.Exception err)
            {
                // On failure the message is shown and the map stays empty, so no VAT rows are
                // created later.
                Global.MsgBox(err.Message);
            }
            
            htVATcodes = new Hashtable();
			foreach (DataRow dr in dtVatCodes.Rows)
			{
				// Keys and values are trimmed to match the lookups in
				// GetSupplementaryRowsLedgerMutation; a repeated NR after trimming makes Add
				// throw.
				htVATcodes.Add(dr["NR"].ToString().Trim(), dr["GRB"].ToString().Trim());
			}
        }

        private void SetLedgerNumbers()
        {
            string query = "SELECT REKKB FROM BASFINXU";
            // The query runs on the administration connection. If it fails or returns no value,
            // LedgerCodeKb is left at 0.
            LedgerCodeKb = 0;
            try
            {
                object value = new SqlCommand(query, conSql).ExecuteScalar();
                // Only the first column of the first row is used; text that does not parse as a
                // number also leaves 0, since TryParse writes 0 on failure.
                if (value != null) int.TryParse(value.ToString(), out LedgerCodeKb);
            }
            catch (System.Data.SqlClient.SqlException) { }
        }
         
        #endregion

        #region converthelpers

        /// <summary>
        /// Drops dots and treats the digits as cents: "1.250" becomes 1250 and then 12.5, written
        /// in the current culture.
        /// </summary>
        private string ConvertAmount(string Bedrag)
        {
            Bedrag = Bedrag.ToString().Trim().Replace(".", "");
            decimal d = decimal.Parse(Bedrag.ToString().Trim().Replace(".", "")) / 100;
            return d.ToString();
        }

        #endregion
        
        #region querycalls
        
        private SqlConnection GetConnectionForCurrentTable()
        {
            // User and user-group tables are read from MainDatabase instead of the administration
            // database.
            if (this.CurrentTable == Plug.Tables.User
                || this.CurrentTable == Plug.Tables.UserGroup
                || this.CurrentTable == Plug.Tables.UserGroupUser
	            || this.CurrentTable == Plug.Tables.UserGroupRight)
            {
                if (conSqlMain == null)
                {
                    U4_SqlConnector sqlCon = new U4_SqlConnector();
                    sqlCon.AllowManualLogin = true;
                    // Opened once and kept for later calls on these tables.
                    conSqlMain = sqlCon.OpenConnection(Global.Imuis213Server, MainDatabase, "master", "");
                }
                return conSqlMain;
            }
            else
            {
                return conSql;
            }
        }

        public string ExecuteScalar(string query)
        {
            SqlCommand myCommand = new SqlCommand(query, GetConnectionForCurrentTable());

            try
            {
                object o = myCommand.ExecuteScalar();
                // Only SqlException is turned into null; any other exception reaches the caller.
                return o.ToString();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        #endregion
    }
}
