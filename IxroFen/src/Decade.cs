/*
 * Reads accounting data over ODBC and hands it out one row at a time, with codes, amounts and
 * dates rewritten for each table kind. The connection settings live in Global; the constructor
 * shows the settings dialog, and GetAdministrations connects through LogOnToDatabase and lists the
 * clusters. LogOn stores the chosen cluster id. InitTable then fills the query placeholders,
 * checks for rows and can count them for the progress grid. GetNextRow runs the stored query again
 * and returns one reused row per call, passed through CorrectRow for the table set by InitTable.
 * The connection, reader, row table, query and table kind are fields shared by these calls, so the
 * connection must be open and InitTable must run before GetNextRow.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Odbc;

namespace IxroFen
{
    /// <summary>
    /// Summary description for Decade.
    /// </summary>
    public class Decade 
    {
        /// <summary>
        /// Set by LogOnToDatabase and used by every query; each call of that method assigns a new
        /// connection object.
        /// </summary>
        private OdbcConnection con;
        /// <summary>
        /// Null while no read is in progress; GetNextRow opens it on its first call and CloseTable
        /// sets it back to null.
        /// </summary>
        private OdbcDataReader rdr =null;
        
        /// <summary>
        /// Set by InitTable; CorrectRow uses it to choose the corrections, and GetNextRow uses it
        /// for the column rename.
        /// </summary>
        private Plug.Tables CurrentTable;
        /// <summary>
        /// The query with its placeholders filled in, kept so GetNextRow can run it again.
        /// </summary>
        private string CurrentSQL;

        private smGrid smProgress;

        /// <summary>
        /// Holds the single row that GetNextRow reuses; its columns are built from the reader's
        /// field names.
        /// </summary>
        private DataTable dtTable=null;

        /// <summary>
        /// Public bounds the caller sets before InitTable; they fill the year placeholders and the
        /// combined year-period placeholders.
        /// </summary>
        public int FinancialYearFrom=0;
        public int FinancialYearTill=0;
        public int FinancialPeriodFrom=0;
        public int FinancialPeriodTill=0;

        /// <summary>
        /// Set by LogOn and inserted for [ClusterID] by InitTable.
        /// </summary>
        private string ClusterID="";
        
        /// <summary>
        /// Defaults to connect method 2 (driver, database and credentials) and always shows the
        /// connection dialog.
        /// </summary>
        public Decade(smGrid _smProgress)
        {
            smProgress = _smProgress;

            if(Global.DecadeConnectMethod=="")
            {
                Global.DecadeConnectMethod="2";
            }
            
            SetDatabaseLocation();

        }

        /// <summary>
        /// Copies the stored settings into the dialog and writes them back only on OK; returns
        /// whether they were confirmed.
        /// </summary>
        public bool SetDatabaseLocation()
        {

            bool changed=false;
            
            frmOdbcOracle frm=new frmOdbcOracle();
            frm.ConnectMethod=Global.DecadeConnectMethod;
            frm.DbUser=Global.DecadeUserName;
            frm.DbPWD=Global.DecadePassword;
            frm.DbName=Global.DecadeDbName;
            frm.OdbcDriver=Global.DecadeODBCDriver;
            frm.DSN=Global.DecadeDSN;
            frm.ConnectString=Global.DecadeConnectString;

            if(frm.ShowDialog()==DialogResult.OK)
            {
                Global.DecadeConnectMethod=frm.ConnectMethod;
                Global.DecadeUserName=frm.DbUser;
                Global.DecadePassword=frm.DbPWD;
                Global.DecadeDbName=frm.DbName;
                Global.DecadeODBCDriver=frm.OdbcDriver;
                Global.DecadeDSN=frm.DSN;
                Global.DecadeConnectString=frm.ConnectString;
                changed=true;
            }

            // Close and Dispose run whether or not OK was pressed, after any values have been
            // copied back.
            frm.Close();
            frm.Dispose();

            return changed;
        }

        public DataTable GetAdministrations()
        {
            
            bool OK=true;
            // Keeps retrying the connection until it succeeds or the user cancels the dialog.
            while (OK)
            {
                if (LogOnToDatabase()) break;
                OK= SetDatabaseLocation();
            }
                
            
            
            // Reached after a cancel as well, and then con may still hold a failed connection or
            // be null.
            if (con.State != ConnectionState.Open)
            {
                Global.MsgBox("10085");
                return null;
            }
            
            // Each cluster id is returned under both AdminNr and dbname, with its description as
            // name.
            string SQL = "SELECT id AdminNr,        id dbname,        Omschrijving name FROM CLUS_DEFINITIES ORDER BY id";
            DataTable dtTable=new DataTable();
            
            try
            {
               
                OdbcDataAdapter da=new OdbcDataAdapter(SQL,con);
                da.Fill(dtTable);
                
            }
            catch(OdbcException sex)
            {
                Global.MsgBox("10086",sex.Message);
                return null;            
            }
            
            // An empty result gets one placeholder row named Test, so the caller always has
            // something to select.
            if(dtTable.Rows.Count==0)
            {
                DataRow drNew= dtTable.NewRow();
                drNew["AdminNr"]="Test";
                drNew["dbname"]="Test";
                drNew["name"]="Test";
                dtTable.Rows.Add(drNew);             
            }

            return dtTable;
        }

        public bool LogOnToDatabase()
        {
             
            string connectionString="";

            // 1 uses a DSN, 2 builds a driver string from its parts, and 3 uses a full connection
            // string; any other value leaves the string empty and the open fails.
            switch (Global.DecadeConnectMethod)
            {
                case "1":
                    connectionString="DSN=" + Global.DecadeDSN;
                    break;
                case "2":
                    connectionString= string.Format("Driver={0};DBQ={1};UID={2};PWD={3}",
                        "{" + Global.DecadeODBCDriver + "}",
                        Global.DecadeDbName,
                        Global.DecadeUserName,
                        Global.DecadePassword);
                    break;
                case "3":
                    connectionString=Global.DecadeConnectString;
                    break;
            }

            try
            {
                // A new connection object is made on every attempt, so after a failed attempt con
                // holds a connection that is not open.
                con = new OdbcConnection(connectionString);
                con.Open();
            }
            catch (OdbcException sex) 
            {
                Global.MsgBox(sex.Message);
                return false;
            } 
            return con.State == ConnectionState.Open;
        }

        
        /// <summary>
        /// Only stores the cluster id; no connection is opened here.
        /// </summary>
        public bool LogOn(string _ClusterID)
        {
            ClusterID = _ClusterID;

            return true;
        }

        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            // Drops any reader and row table left from an earlier table, so the next GetNextRow
            // starts the new query from the first row.
            CloseTable();

            CurrentTable = Table;
            
            // The cluster id is put in quotes with single quotes doubled, so it is inserted as a
            // string literal.
            Query = Query.Replace("[ClusterID]", "'" + (ClusterID ?? "").Replace("'", "''") + "'");
            // Queries may use != and it is rewritten to <> before they are sent.
            Query=Query.Replace("!=", "<>");

            // Each placeholder includes its closing bracket, so replacing [YearTill] leaves
            // [YearTillPeriodTill] untouched for the step below.
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
            // Year and period are joined with the period padded to two digits, so year 2014 and
            // period 3 give 201403.
            Query = Query.Replace("[YearTillPeriodTill]", FinancialYearTill.ToString() + FinancialPeriodTill.ToString().PadLeft(2,'0'));
            Query = Query.Replace("[YearFromPeriodFrom]", FinancialYearFrom.ToString() + FinancialPeriodFrom.ToString().PadLeft(2,'0'));
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
            Query = Query.Replace("[BeginBalansDate]", Global.DateToQueryFormat(Global.BeginBalansDate));
            // The translated texts are inserted as they are, with no quotes added around them.
            Query = Query.Replace("[BeginBalansDescription]", Global.TL("10064"));
            Query = Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));

            CurrentSQL = Query;

            OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);
            // A timeout of 0 lets the command wait without limit.
            cmd.CommandTimeout = 0;
            // This run only checks for rows and optionally counts them; the reader is closed
            // before returning, and GetNextRow runs the query again to deliver the rows.
            OdbcDataReader r = cmd.ExecuteReader();
 
            // With no rows, false is returned, but CurrentSQL and CurrentTable stay set.
            if(!r.HasRows)
            {
                r.Close();
                r=null;
                return false;
            }

            if(CountRows)
            {
                int i=0;

                while (r.Read())
                {	
                    i++;            

                    // Refreshes the progress grid every 1000 rows and once more after the loop
                    // with the final count.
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

            // On the first call after InitTable or CloseTable the query runs again; dtTable is
            // cleared so its columns are rebuilt from this reader.
            if (this.rdr == null) {
                
                OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);
                cmd.CommandTimeout = 0;
    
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
            catch(Exception sex)
            {
                // A read error shows the message, closes the reader and returns null, so the
                // caller sees it the same way as the end of the data.
                Global.MsgBox("10049",sex.Message);
                CloseTable();
                return null;
            }
            
            if(this.dtTable == null)
            {
                this.dtTable= new DataTable();

                for(int x=0;x<rdr.FieldCount;x++)
                {
                    this.dtTable.Columns.Add(rdr.GetName(x));
                }        

                // Ledger mutation queries may name the date column MutationDate; it is renamed
                // once so the later corrections find it as Date.
                if(CurrentTable == Plug.Tables.LedgerMutation && dtTable.Columns.Contains("MutationDate"))
                    dtTable.Columns["MutationDate"].ColumnName = "Date";
            }
            
            // Only one DataRow ever exists in dtTable, and each call overwrites it, so a caller
            // has to copy the values before calling again.
            if(this.dtTable.Rows.Count == 0)
                dtTable.Rows.Add(this.dtTable.NewRow());

            DataRow row = this.dtTable.Rows[0];
            
            for(int x=0;x<rdr.FieldCount;x++)
            {
                // Each field is reset first, so a null value never keeps the previous row's
                // content.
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
        /// Supplier, Customer, CostCenter, CostType and any table kind not listed pass through
        /// unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Plug.Tables.Journal:
                    drRow=CorrectJournalRow(drRow);
                    break;
                case Plug.Tables.Ledger:
                    drRow=CorrectLedgerRow(drRow);
                    break;
                case Plug.Tables.LedgerMutation:
                    drRow=CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                   drRow=CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsPayable:
                case Plug.Tables.AccountsReceivable:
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

        private DataRow CorrectJournalRow(DataRow dr)
        {
            // The value is uppercased, so the match ignores case: "dgbc" becomes 2, and a null
            // field, which reads as an empty string, becomes 4.
            string Value= dr["JournalTypeID"].ToString().ToUpper();
            
            switch (Value)
            {
                case "DGBB" :
                    dr["JournalTypeID"] ="1";
                    break;
                case "DGBC" :
                    dr["JournalTypeID"] ="2";
                    break;
                case "DGBD" :
                    dr["JournalTypeID"] ="3";
                    break;
                default :
                    dr["JournalTypeID"] ="4";
                    break;
            }
            return dr;
        }
        
        private DataRow CorrectLedgerRow(DataRow dr)
        {
            
            // Only "0" becomes 2; every other value, including an empty one from a null field,
            // becomes 1.
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "0" :
                    dr["LedgerTypeID"] ="2";
                    break;
                
                default :
                    dr["LedgerTypeID"] ="1";
                    break;
            }
            
            return dr;
        }
        
        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            // Rows in period 0 keep both amounts. In other periods, dc 1 clears DebitAmount and
            // any other value clears CreditAmount.
            if(dr["FinancialPeriod"].ToString()!="0")
                if(dr["dc"].ToString()=="1")
                {
                    // The columns are created without a type, so they hold strings, and the number
                    // 0 assigned below is stored as "0" just like this one.
                    dr["DebitAmount"]="0";
                }
                else
                {
                    dr["CreditAmount"]=0;
                }
            
            // Renaming the column changes the shared table, so this happens only on the first row
            // that still has FinDate.
            if(dr.Table.Columns.Contains("FinDate"))
                dr.Table.Columns["FinDate"].ColumnName="Date";

            // This needs a column named Date, which comes from the MutationDate rename in
            // GetNextRow or the FinDate rename above; if a query has neither, this lookup throws.
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());

            return dr;
        }
        
        private DataRow CorrectSubMutationRow(DataRow dr)
        {
            // All three date columns must be in the query, because a missing column makes the
            // lookup throw.
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());

            // NettAmount is TotalAmount less VATAmount; when parsing fails NettAmount is left
            // unchanged.
            decimal total= new decimal(0);
            decimal vat= new decimal(0);

            try
            {
                // decimal.Parse uses the current culture. For example, TotalAmount 121.00 and
                // VATAmount 21.00 give NettAmount 100.00; an empty value from a null field throws
                // and is caught here.
                total= decimal.Parse(dr["TotalAmount"].ToString());
                vat= decimal.Parse(dr["VATAmount"].ToString());

                dr["NettAmount"]= total-vat;
            }
            catch{}
            
            return dr;
        }
        
        public DataRow CorrectOpenAccountsRow(DataRow dr)
        {
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            // This source provides no VAT for open items, so it is always set to zero.
            dr["VATAmount"] = "0";

            return dr;
        }
    
    }
           
}
