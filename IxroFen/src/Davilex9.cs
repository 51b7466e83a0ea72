/*
 * Reads accounting data from SQL Server databases and reshapes it into rows for the tables listed
 * in Plug.Tables. GetAdministrations connects to master, keeps only databases that contain a
 * ModuleHelpGHC table, and collects their Administration rows. LogOn then opens the chosen
 * database and loads the map from bookkeeping-period IDs to years. InitTable must run before
 * GetNextRow: it fills the date placeholders in the query, checks that the query returns rows and
 * stores it. GetNextRow then reruns that query and returns one corrected row per call until it
 * returns null. The connections, the reader and dtTable are shared fields, so only one table can
 * be read at a time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;

namespace IxroFen
{
    /// <summary>
    /// Summary description for Davilex9.
    /// </summary>
    public partial class Davilex9
    {
        /// <summary>
        /// Main connection, used by SQLselect, ExecuteScalar, InitTable and GetNextRow; it points
        /// at master after GetAdministrations and at the chosen database after LogOn.
        /// </summary>
        private SqlConnection conSQL;
        /// <summary>
        /// Connection to one administration database, replaced on each use; only SQLselectDesc
        /// reads through it.
        /// </summary>
        private SqlConnection conSQLDesc;
        /// <summary>
        /// Open reader that GetNextRow keeps between calls; CloseTable closes it and sets it to
        /// null.
        /// </summary>
        private SqlDataReader rdr=null;

        private Plug.Tables CurrentTable;
        private string CurrentSQL;

        /// <summary>
        /// Used for two things: GetAdministrations collects administration rows here, and
        /// GetNextRow keeps its single reusable row here.
        /// </summary>
        private DataTable dtTable=null;

        private DateTime DateFrom=new DateTime();
        private DateTime DateTill=new DateTime();
        
        public int FinancialYearFrom=0;
        public int FinancialYearTill=0;
        /// <summary>
        /// Period bounds start at -1 and the year bounds at 0; callers set them before InitTable.
        /// </summary>
        public int FinancialPeriodFrom=-1;
        public int FinancialPeriodTill=-1;

        private Hashtable htBookYears;

        public DateTime FinancialYear;

        private smGrid smProgress;
        
        private string DatabaseUser="sa";
        private string DatabasePwd="";

        /// <summary>
        /// Shows the server dialog straight away when the stored server name is empty, so that
        /// later connections have a server to use.
        /// </summary>
        public Davilex9(smGrid _smProgress)
        {
            smProgress = _smProgress;
            if(Global.Davilex9SQLServer=="")
            {
                SetDatabaseLocation();
            }
        }

        /// <summary>
        /// The server is only stored when the dialog returns OK with a non-empty name; if the
        /// dialog is cancelled, the previous value is kept and false is returned.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool OK=false;
            string Tekst=Global.TL("Vraag uw systeembeheerder naar de naam van de databaseserver.\nU kunt deze hieronder invoeren.");

            frmSqlServerSelect frm=new frmSqlServerSelect(Global.Davilex9SQLServer,Tekst);
            if(frm.ShowDialog()== DialogResult.OK)
            {
                if(frm.SQLServer!="") OK=true;
            }
            if (OK)
            {
                Global.Davilex9SQLServer = frm.SQLServer;
            }
            frm.Close();

            return OK;
        }

        public DataTable GetAdministrations()
        {
       
            U4_AccountAnalyser.U4_SqlConnector co = new U4_AccountAnalyser.U4_SqlConnector();
            co.AllowManualLogin = true;
            // Manual login is allowed, so the user may enter other credentials. Those credentials
            // are read back from the connector below and reused for each later connection.
            conSQL = co.OpenConnection(Global.Davilex9SQLServer,"master", "sa", "");

            if (conSQL.State != ConnectionState.Open)
            {
                return null;
            }
            
            DatabaseUser = co.UID;
            DatabasePwd = co.PWD;
            
            // Haal eerst de admistraties zonder description op!
            string SQLQuery = "SELECT name FROM sysdatabases WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";
            
            // SQLselect runs on conSQL, which now points at master.
            DataTable dtAdmins = SQLselect(SQLQuery);

            int FoundAdmins=0;
            dtTable = null;
            foreach (DataRow row in dtAdmins.Rows)
            {
                // A closing bracket is doubled so that the database name is valid inside a
                // bracketed identifier. ExecuteScalar returns null both when the table is missing
                // and on an SQL error, and either case drops the database.
                SQLQuery = "SELECT 1 FROM [" + row["name"].ToString().Replace("]", "]]") + "].dbo.sysobjects WHERE name='ModuleHelpGHC'";

                object o = ExecuteScalar(SQLQuery);
                
                if (o == null || o.ToString() != "1") 
                {
                    // Delete only marks rows loaded by Fill as deleted, which keeps the foreach
                    // valid; AcceptChanges below removes them.
                    row.Delete();
                }
                else
                {
                    FoundAdmins++;
                    
                    // Nu de admistraties met een description (geldige admins!)
                    U4_AccountAnalyser.U4_SqlConnector cod = new U4_AccountAnalyser.U4_SqlConnector();
                    cod.AllowManualLogin = true;
                    // Opens a separate connection for each qualifying database, using the
                    // credentials the user entered for master.
                    conSQLDesc = cod.OpenConnection(Global.Davilex9SQLServer, row["name"].ToString(), DatabaseUser, DatabasePwd);

                    if (conSQLDesc.State != ConnectionState.Open) {
                        row.Delete();
                    } else {
                        SQLQuery = "SELECT name AS DBname, Description AS Name FROM Administration";
                        // The Administration rows of every qualifying database are collected in
                        // dtTable.
                        DataTable dtDesc = SQLselectDesc(SQLQuery);
                        // The first non-null result becomes the collecting table, and later
                        // results are merged into it by column name.
                        if (dtTable == null) dtTable = dtDesc;
                        else if (dtDesc != null) dtTable.Merge(dtDesc);
                    }
                }
			}
            
            dtAdmins.AcceptChanges();
            
            // When no database qualified, the name-only table is returned; after AcceptChanges it
            // holds only the rows that were not deleted.
            if (FoundAdmins == 0)
                return dtAdmins;
            else
                return dtTable;
        }

        /// <summary>
        /// Opens a connection to the named database with the stored credentials and reports only
        /// whether it opened, as "yes" or "No".
        /// </summary>
        public string getDesc(string Name)
        {
            string Admin = Name;

            U4_AccountAnalyser.U4_SqlConnector cod = new U4_AccountAnalyser.U4_SqlConnector();
            cod.AllowManualLogin = true;
            conSQLDesc = cod.OpenConnection(Global.Davilex9SQLServer, Admin, DatabaseUser, DatabasePwd);

            if (conSQLDesc.State == ConnectionState.Open)
            {
                Global.MsgBox("Open");
                return "yes";
            } else {
                return "No";
            }
        }

        /// <summary>
        /// Log in to the database and load the book years
        /// </summary>
        public bool LogOn(string AdminName)
        {
            string Admin = AdminName;

            U4_AccountAnalyser.U4_SqlConnector co = new U4_AccountAnalyser.U4_SqlConnector();
            co.AllowManualLogin = true;
            // conSQL is replaced here, so later queries run against the chosen administration and
            // no longer against master.
            conSQL = co.OpenConnection(Global.Davilex9SQLServer, Admin, DatabaseUser, DatabasePwd);
  
            if (conSQL.State == ConnectionState.Open)
            {
                // The period map has to be loaded here, because CorrectLedgerMutationRow looks up
                // every ledger mutation in it.
                htBookYears = GetBookYears();

                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Reads the first column of the first row of tblInstelling and parses it as a DateTime; a
        /// null result makes o.ToString() throw.
        /// </summary>
        private void SetFinancialYear()
        {

            string SQL="SELECT fldBoekDatumVanaf as FinancialYear FROM tblInstelling";
            object o=ExecuteScalar(SQL);

            FinancialYear=DateTime.Parse(o.ToString());
        }

        /// <summary>
        /// CloseTable runs first so that a reader left open by an earlier table is released.
        /// DateFrom and DateTill are then computed before the placeholders are replaced.
        /// </summary>
        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            CloseTable();

            CurrentTable = Table;
            
            ConvertPeriodsToDates();

            // Turns != into <>, and puts the formatted period dates and the open-accounts date in
            // place of the bracketed placeholders.
            Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[DateFrom]", Global.DateToQueryFormat(DateFrom));
            Query = Query.Replace("[DateTill]", Global.DateToQueryFormat(DateTill));
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));

            // Stored so that GetNextRow can run the same query again from the start.
            CurrentSQL = Query;

            SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
            cmd.CommandTimeout = 9000;
            SqlDataReader r = cmd.ExecuteReader();
 
            // An empty result returns false, and GetNextRow is not expected to be called for that
            // table.
            if (!r.HasRows)
            {
                r.Close();
                r=null;
                return false;
            }

            if(CountRows)
            {
                int i=0;

                // Counting reads the whole result once and discards the values. Progress is
                // updated every 1000 rows, so 2500 rows give updates at 1000, 2000 and a final one
                // at 2500.
                while (r.Read())
                {	
                    i++;            
                    if(i%1000==0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }
            r.Close();
            r = null;

            return true;
        }

        /// <summary>
        /// Exceptions are swallowed, so a progress display that fails never stops a read. DoEvents
        /// lets the form repaint during long loops.
        /// </summary>
        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows",i);
                smProgress.Refresh();
                Application.DoEvents();
            } 
            catch 
            {    
            }
        }
        
        public DataRow[] GetNextRow()
        {
            // Check if SqlDataReader is initalized
            if (this.rdr == null) {
                
                SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
                cmd.CommandTimeout = 9000;
    
                this.rdr = cmd.ExecuteReader();
                this.dtTable = null;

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
                    CloseTable();
                    return null;
                }
            } 
            catch (Exception sex)
            {
                Global.MsgBox("Er is een fout opgetreden tijdens het lezen:\r\n{0}", sex.Message);
            }
            
            if(this.dtTable == null)
            {
                // Columns are added by name only, which makes them string columns, so every value
                // is stored as its string form.
                this.dtTable = new DataTable();

                for(int x=0;x<rdr.FieldCount;x++)
                {
                    this.dtTable.Columns.Add(rdr.GetName(x));
                }    
            }

            // The table only ever holds one row, and it is overwritten on each call. Callers get
            // the same DataRow object each time and must copy its values before calling again.
            if(this.dtTable.Rows.Count == 0)
                dtTable.Rows.Add(this.dtTable.NewRow());

            DataRow row = this.dtTable.Rows[0];
            
            for(int x=0;x<rdr.FieldCount;x++)
            {
                // Each field is reset to DBNull first, so a null in this record never keeps the
                // value from the previous record.
                row[x]=DBNull.Value;
                if(!rdr.IsDBNull(x))
                    row[x] = rdr.GetValue(x);
			}
            
            row = CorrectRow(row);

            DataRow[] rows = new DataRow[1];
            rows[0] = row;

            return rows;

        }

        public void CloseTable()
        {
            try
            {
                this.rdr.Close();
            } 
            catch {}

            try
            {
                this.rdr = null;
            }
            catch{}

            try
            {
                this.dtTable = null;
            }
            catch{}

        }

        /// <summary>
        /// Applies the correction for CurrentTable. Supplier, Customer, CostCenter, CostType and
        /// any other value pass through unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Plug.Tables.Ledger:
                    drRow=CorrectLedgerRow(drRow);
                    break;
                case Plug.Tables.Journal:
                    drRow=CorrectJournalRow(drRow);
                    break;
                case Plug.Tables.LedgerMutation:
                    drRow=CorrectLedgerMutationRow(drRow);
                    break;
                
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                   // Year and period are derived before the dates are reformatted, because
                   // DateTime.Parse needs the original date text.
                   drRow=CorrectYearAndPeriodInMutation(drRow,"EntryDate");
                   drRow=CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsPayable:
                case Plug.Tables.AccountsReceivable:
                   drRow=CorrectYearAndPeriodInMutation(drRow,"InvoiceDate");
                   drRow=CorrectOpenAccountsRow(drRow);
                    break;
                case Plug.Tables.Supplier :
                    break;
                case Plug.Tables.Customer:
                    break;
                case Plug.Tables.CostCenter:
                    
                    break;
                case Plug.Tables.CostType:
                    
                    break;

            }
            return drRow;
        }

        
        private DataRow CorrectLedgerRow(DataRow dr)
        {
            // A type of 1 becomes 2 and every other value becomes 1, so the two codes are swapped
            // and unknown codes end up as 1.
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "1" :
                    dr["LedgerTypeID"] ="2";
                    break;
                
                default :
                    dr["LedgerTypeID"] ="1";
                    break;
            }
            return dr;
        }
        
        
        private DataRow CorrectJournalRow(DataRow dr)
        {
            // Types 5 and 6 become 1, types 2 and 3 stay as they are, and every other value
            // becomes 4.
            switch (dr["JournalTypeID"].ToString())
            {
                case "5" :
                case "6" :
                    dr["JournalTypeID"] ="1";
                    break;
                case "2" :
                    dr["JournalTypeID"] ="2";
                    break;
                case "3" :
                    dr["JournalTypeID"] ="3";
                    break;
                default :
                    dr["JournalTypeID"] ="4";
                    break;
            }
            return dr;
        }

        
        public DataRow CorrectYearAndPeriodInMutation(DataRow dr, string DateColumn)
        {
            // The period counts months from DateFrom's month, which InitTable sets through
            // ConvertPeriodsToDates. With DateFrom in month 4, a date in month 7 gives 7-4+1=4 in
            // the same year, and a date in month 2 gives -1, which becomes 11 in the year before.
            int period = DateTime.Parse(dr[DateColumn].ToString()).Month - DateFrom.Month + 1;
            
            if (period < 1)
            {
                period = period + 12;
                dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year - 1;
            }
            else
                dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year;
            
            dr["FinancialPeriod"] = period;

            return dr;
        }
        
        
        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            // FinancialYear holds a bookkeeping-period ID here and is replaced by that period's
            // year from htBookYears; IDs not found in the map become "0".
            if(htBookYears.ContainsKey(dr["FinancialYear"].ToString().Trim()))
                dr["FinancialYear"] = htBookYears[dr["FinancialYear"].ToString().Trim()];
            else
                dr["FinancialYear"] = "0";
            
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());

            // SignCode 0 copies Amount to DebitAmount. Any other code copies it to CreditAmount
            // and negates Amount, so "12,50" becomes -12.50.
            if(dr["SignCode"].ToString()=="0")
            {
                dr["DebitAmount"]=dr["Amount"];
            }
            else
            {
                dr["CreditAmount"] = dr["Amount"];
                // Commas are replaced by dots before parsing with the invariant culture, so the
                // parse does not depend on the current culture's decimal separator.
                dr["Amount"]=((decimal)(-1)*decimal.Parse(dr["Amount"].ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture));
            }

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
        
        

        /// <summary>
        /// Rows are walked in ID order, and the year is taken again from BeginDate whenever a row's
        /// Number is 1. Each later row gets that same year until the next Number 1, and rows before
        /// the first one get "0". A repeated ID makes Hashtable.Add throw.
        /// </summary>
        public Hashtable GetBookYears()
        {
            Hashtable ht=new Hashtable();
            
            string SQL="SELECT * FROM BookkeepingPeriod ORDER BY ID";
            DataTable dtTable = SQLselect(SQL);

            int Year=0;
            
            foreach (DataRow dr in dtTable.Rows)
            {
                if(dr["Number"].ToString().Trim()=="1")
                {
                    Year = ((DateTime)dr["BeginDate"]).Year;
                }
                
                ht.Add(dr["Id"].ToString().Trim(),Year.ToString());
            }

            return ht;
        }

        
        /// <summary>
        /// Returns the first result table, or null on an SqlException, in which case the caller
        /// receives no table at all.
        /// </summary>
        private DataTable SQLselect(string select)
        {
            try
            {
                DataSet ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(select, conSQL);
                da.Fill(ds);
                return ds.Tables[0];
            }		
            catch(SqlException)
            {
                return null;
            }
        }


        private DataTable SQLselectDesc(string select)
        {
            try
            {
                DataSet ds = new DataSet();
                SqlDataAdapter da = new SqlDataAdapter(select, conSQLDesc);
                da.Fill(ds);
                return ds.Tables[0];
            } catch(SqlException)
            {
                return null;
            }
        }

        private object ExecuteNonQuery(string query)
        {
            SqlCommand cmd = new SqlCommand(query, conSQL);
            // A timeout of 0 lets the command run with no time limit.
            cmd.CommandTimeout=0;
            try
            {
                return cmd.ExecuteNonQuery();
            }
            catch(SqlException)
            {
                return null;
            }
        }


        /// <summary>
        /// Runs on conSQL with no timeout and returns the first column of the first row. The result
        /// is null when there are no rows or when an SqlException occurs.
        /// </summary>
        private object ExecuteScalar(string query)
        {
            SqlCommand cmd = new SqlCommand(query, conSQL);
            cmd.CommandTimeout = 0;
            try
            {
                return cmd.ExecuteScalar();
            }
            catch(SqlException)
            {
                return null;
            }
        }

    }
}
