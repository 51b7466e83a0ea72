/*
 * Reads accounting data from a database reached through an ODBC data source and hands it out one
 * row at a time under normalized column names. GetAdministrations checks that the data source is
 * registered, opens a connection to the main database and lists the administrations with their
 * availability flag. LogOn then asks for credentials, may bring the chosen database online through
 * native calls, opens the working connection and checks whether the mutations table has a VAT
 * amount column. InitTable stores a query with its placeholders filled in, and GetNextRow runs
 * that query and returns each row after per-table corrections. LogOff closes the working
 * connection and takes the database offline again if this instance brought it online.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Globalization;
using Microsoft.Win32;

namespace IxroFen
{
    #region Mutivers
    /// <summary>
    /// Summary description for MultiversConnect.
    /// </summary>
    public class Multivers
    {
        #region DLL's
        /// <summary>
        /// Native entry points in sqlwntm.dll; the install and uninstall helpers below treat a
        /// return of 0 as success and pass the handle filled by sqlcsv to the later calls.
        /// </summary>
        [DllImport("sqlwntm.dll")]
        public static extern int sqlcsv(ref int h, string s, string t);
        [DllImport("sqlwntm.dll")]
        public static extern int sqlind(int h, string s, int p);
        [DllImport("sqlwntm.dll")]
        public static extern int sqlded(int h, string s, int p);
        [DllImport("sqlwntm.dll")]
        public static extern int sqldsv(int h);
        [DllImport("sqlwntm.dll")]
        public static extern int sqlcnc(ref int h, string s, int p);
        [DllImport("sqlwntm.dll")]
        public static extern int sqlget(int h, int p, ref char[] q, int r);
        #endregion

        /// <summary>
        /// Set once this instance has brought the database online; LogOff only tries to take it
        /// offline again while this is true.
        /// </summary>
        bool bDatabaseSetOnline = false;
        #region Version

        /// <summary>
        /// Reader kept open across GetNextRow calls; null means the stored query has not been run
        /// yet or the last read ended.
        /// </summary>
        OdbcDataReader rdr = null;
        /// <summary>
        /// Working connection opened by LogOn with the credentials the user entered, for the
        /// selected database.
        /// </summary>
        OdbcConnection con = null;
        /// <summary>
        /// Connection to MVLMAIN opened by GetAdministrations; it stays open and serves the user
        /// and user-group tables.
        /// </summary>
        OdbcConnection conMain = null;

        /// <summary>
        /// One-row table whose columns come from the reader; GetNextRow overwrites that single row
        /// on every call, so callers must copy values before asking for the next row.
        /// </summary>
        DataTable dtTable = null;

        public string DSN = "Multivers for Windows";

        /// <summary>
        /// Shown as the default in the login dialog and replaced by whatever the user types there.
        /// </summary>
        string Password = "ODBC";

        /// <summary>
        /// Substituted for [VatAmount] in queries; the SQL literal '' keeps the select list valid
        /// when the mutations table has no BTWBEDRAG column.
        /// </summary>
        string VatAmount_Tag = "''";

        Plug.Tables CurrentTable;
        /// <summary>
        /// The query after placeholder substitution; GetNextRow runs it again rather than reusing
        /// the reader from InitTable.
        /// </summary>
        string CurrentSQL;

        string DatabaseName;
        /// <summary>
        /// Availability flag passed to LogOn; only an uppercase "Y" lets LogOff take the database
        /// offline.
        /// </summary>
        string sSpareArea;

        smGrid smProgress;

        /// <summary>
        /// Defaults to the current year until LogOn parses the chosen year; both periods stay -1
        /// and are substituted as "-1" until the caller sets them.
        /// </summary>
        public int FinancialYear = DateTime.Now.Year;
        public int FinancialPeriodFrom = -1;
        public int FinancialPeriodTill = -1;
        #endregion

        #region eigen functies
        public Multivers(smGrid _smProgress)
        {
            smProgress = _smProgress;
        }

        /// <summary>
        /// Returns false when the dialog is cancelled, which LogOn treats as giving up on the
        /// logon.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool returnValue = false;

            if (Global.MultiversLoginName == "") { Global.MultiversLoginName = "ODBC"; }
            frmLogin GetInfo = new frmLogin(Global.MultiversLoginName, Password);
            if (GetInfo.ShowDialog() == DialogResult.OK)
            {
                Global.MultiversLoginName = GetInfo.txtLoginName.Text;
                Password = GetInfo.txtPassword.Text;
                returnValue = true;
            }
            GetInfo.Close();
            GetInfo = null;
            // Lets the form repaint after the dialog closes, before the connection attempt that
            // may block.
            Application.DoEvents();
            return returnValue;
        }

        /// <summary>
        /// A data source counts as present when its ODBC.INI key, under the machine hive first and
        /// the user hive second, has a Driver value; a missing key or value throws, which is caught
        /// so the next hive is tried.
        /// </summary>
        private bool CheckIfDSNIsPresent()
        {
            RegistryKey rk;
            try
            {
                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + DSN);
                // The value is read only so that a missing key or value raises an exception.
                rk.GetValue("Driver").ToString().Trim();
                rk.Close();
                return true;
            }
            catch { }

            try
            {
                rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\" + DSN);
                rk.GetValue("Driver").ToString().Trim();
                rk.Close();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns null after showing a message when the data source is missing, the connection
        /// fails or the query fails.
        /// </summary>
        public DataTable GetAdministrations()
        {
            if (!CheckIfDSNIsPresent())
            {
                Global.MsgBox("10113", DSN);	// De DSN "{0}" is niet aanwezig.
                return null;
            }

            DataTable dtReturnTable;

            string Constr;
            try
            {
                // The main database is opened with fixed ODBC credentials, independent of the
                // login entered later.
                Constr = "DSN=" + DSN + "; Uid=ODBC; Pwd=ODBC; DB=MVLMAIN;";
                conMain = new OdbcConnection(Constr);
                conMain.Open();
            }
            catch (System.Exception e)
            {
                Global.MsgBox("10114", e.Message);	// Fout bij het openen van de Multivers database:\r\n\"{0}\""
                return null;
            }

            dtReturnTable = new DataTable();
            try
            {
                string cmdconstr = "SELECT ADMINISTRATIE as AdminNr, OMSCHRIJVING as name, DBNAME as dbname, DBONLINE as SpareArea FROM SYSADM.ADMINISTRATIES " +
                     " WHERE PREFIX = 'MVL'";

                OdbcDataAdapter dap = new OdbcDataAdapter(cmdconstr, conMain);

                dap.Fill(dtReturnTable);

                // Normalizes the online flag: "A" becomes "Y", "O" or "W" becomes "y", and any
                // other value marks the row's dbname as **OFFLINE**; for example a row with "w"
                // becomes "y", which LogOn installs but LogOff leaves online.
                foreach (DataRow dr in dtReturnTable.Rows)
                {
                    if (dr["SpareArea"].ToString().ToUpper() == "A")
                        dr["SpareArea"] = "Y";
                    else if (dr["SpareArea"].ToString().ToUpper() == "O" ||
                        dr["SpareArea"].ToString().ToUpper() == "W")
                        dr["SpareArea"] = "y";
                    else
                        dr["dbname"] = "**OFFLINE**";
                }
            }
            catch (System.Exception e)
            {
                // conMain is closed only on a query error; on success it stays open for the user
                // tables.
                conMain.Close();
                Global.MsgBox("Er is een fout opgetreden bij het lezen van de Mulitvers database:\r\n{0}", e.Message);
                return null;
            }
            return dtReturnTable;
        }

        /// <summary>
        /// Loops until the connection opens: each failure shows a message and prompts for the login
        /// again, and cancelling returns false; a non-numeric year makes int.Parse throw before any
        /// dialog appears.
        /// </summary>
        public bool LogOn(string dbname, string _FinancialYear, string SpareArea)
        {
            sSpareArea = SpareArea;
            DatabaseName = dbname;
            bool Connected = false;
            FinancialYear = int.Parse(_FinancialYear);
            while (!Connected)
            {
                if (!SetDatabaseLocation()) { return false; }

                try
                {
                    // Both the "Y" and "y" flags cause an attempt on MVSERV first, then on
                    // MVLOCAL; if both fail the logon ends.
                    if (SpareArea == "Y" || SpareArea == "y")
                    {	// Install database
                        if (!InstalleerU4Database(dbname, "MVSERV"))
                        {
                            if (!InstalleerU4Database(dbname, "MVLOCAL"))
                            {
                                Global.MsgBox("10116");	// Kan de geselecteerde database niet openen.
                                return false;
                            }
                        }
                    }
                    Cursor.Current = Cursors.WaitCursor;
                    // Connected is set before Open so that a throwing Open resets it in the catch
                    // and the loop prompts again.
                    Connected = true;
                    con = new OdbcConnection("DSN=" + DSN + "; Uid=" + Global.MultiversLoginName + "; Pwd=" + Password + "; DB=" + dbname + ";");

                    con.Open();
                }
                catch (OdbcException e)
                {
                    Cursor.Current = Cursors.Default;
                    Connected = false;
                    // The error kind is recognized by codes found in the message text.
                    if (e.Message.IndexOf("00404") != -1)
                    {	// Logon denied
                        Global.MsgBox("10115");
                    }
                    else if (e.Message.IndexOf("00405") != -1)
                    {	// Logon denied
                        Global.MsgBox("10116");	// Kan de geselecteerde database niet openen.
                    }
                    else if (e.Message.IndexOf("HYC00") != -1)
                    {
                        Global.MsgBox("10202");	//"Kan verbinding niet opzetten.\r\n\r\nWaarschijnlijk is MDAC 2.5 niet geïnstalleerd.
                    }
                    else
                    {
                        Global.MsgBox("10117", e.Message, con.ConnectionString);
                    }
                }
                Cursor.Current = Cursors.Default;
            }
            DataTable TempDT = new DataTable();
            // The condition 1 = 0 returns no rows, so Fill brings back only the column list that
            // the BTWBEDRAG check needs.
            string TSql = "SELECT * FROM SYSADM.GROOTBOEKMUTATIES WHERE 1 = 0";

            OdbcDataAdapter OdbcDA = new OdbcDataAdapter(TSql, con);
            OdbcDA.Fill(TempDT);
            if (TempDT.Columns.Contains("BTWBEDRAG"))
            {
                VatAmount_Tag = "BTWBEDRAG";
            }
            else
            {
                VatAmount_Tag = "''";
            }

            return true;
        }

        /// <summary>
        /// Runs the three native calls in order; the online flag is set as soon as sqlind succeeds,
        /// so a failing sqldsv still returns false with the flag already true.
        /// </summary>
        bool InstalleerU4Database(string NewDbAccounting, string ServerName)
        {
            int handle = 0;
            int laan = 0;
            if (sqlcsv(ref handle, ServerName, "SYSADM") == 0)
            {
                if (sqlind(handle, NewDbAccounting, laan) == 0)
                {
                    bDatabaseSetOnline = true;
                    if (sqldsv(handle) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// User, user-group and user-group-user tables read through conMain and all others through
        /// con, so those three need GetAdministrations to have run.
        /// </summary>
        OdbcConnection GetConnectionForCurrentTable()
        {
            if ((CurrentTable == Plug.Tables.User) ||
                (CurrentTable == Plug.Tables.UserGroup) ||
                (CurrentTable == Plug.Tables.UserGroupUser))
            {
                return conMain;
            }
            return con;
        }

        /// <summary>
        /// Closes any open reader, fills in the placeholders and runs the query once; returns false
        /// when it yields no rows. With CountRows it reads every row to count them, reporting every
        /// 1000, so 2500 rows report 1000, 2000 and then 2500.
        /// </summary>
        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            CloseTable();

            CurrentTable = Table;
            // Turns "!=" into the "<>" form before the placeholders are replaced.
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("[FinancialYear]", FinancialYear.ToString());
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
            Query = Query.Replace("[VatAmount]", VatAmount_Tag);

            CurrentSQL = Query;

            OdbcCommand cmd = new OdbcCommand(CurrentSQL, GetConnectionForCurrentTable());
            cmd.CommandTimeout = 0;		// No time out.

            OdbcDataReader MultiversRecordset = cmd.ExecuteReader();
            if (!MultiversRecordset.HasRows)
            {
                MultiversRecordset.Close();
                MultiversRecordset = null;
                return false;
            }

            if (CountRows)
            {
                int i = 0;
                while (MultiversRecordset.Read())
                {
                    i++;
                    if ((i % 1000) == 0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }
            MultiversRecordset.Close();
            MultiversRecordset = null;
            return true;
        }

        /// <summary>
        /// Errors from the progress grid are swallowed so that a display problem never stops the
        /// count.
        /// </summary>
        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                Application.DoEvents();
            }
            catch { }
        }

        /// <summary>
        /// The first call after InitTable or CloseTable runs CurrentSQL; it returns null at the
        /// end, on an empty result or after a read error, each time closing the reader, and
        /// otherwise an array holding the one shared row.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                OdbcCommand cmd = new OdbcCommand(CurrentSQL, GetConnectionForCurrentTable());

                cmd.CommandTimeout = 0;		// No time out.
                rdr = cmd.ExecuteReader();

                // Reset so the columns are built again for this result.
                dtTable = null;

                if (!rdr.HasRows)
                {
                    CloseTable();
                    // No rows has been found. 
                    return null;
                }
            }

            try
            {
                if (rdr.Read() == false)
                {
                    CloseTable();
                    return null;
                }
            }
            catch (System.Exception e)
            {
                // A read error is shown to the user, and the read then ends like the end of the
                // rows.
                Global.MsgBox("10049",e.Message);
                CloseTable();
                return null;
            }

            if (dtTable == null)
            {
                dtTable = new DataTable();
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    // Names are uppercased apart from three renamed columns; DataColumn lookup by
                    // name falls back to a case-insensitive match, so later accesses such as
                    // JournalTypeID still find them.
                    string s = rdr.GetName(i).ToUpper();
                    switch (s)
                    {
                        case "INVOICEAMOUNTCUR": s = "InvoiceAmountCurrency"; break;
                        case "LEDGERCODE1": s = "LedgerCodePayableVAT"; break;
                        case "LEDGERCODE2": s = "LedgerCodeReceivableVAT"; break;
                    default: break;
                    }
                    dtTable.Columns.Add(s);
                }
            }

            // The row is created once and reused; it is created again only after the table has
            // been emptied, for example by a deleted ledger row.
            if (dtTable.Rows.Count == 0) { dtTable.Rows.Add(dtTable.NewRow()); }

            DataRow dr = dtTable.Rows[0];

            for (int i = 0; i < rdr.FieldCount; i++)
            {
                // Each field is reset first so that a null column does not keep the previous row's
                // value.
                dr[i] = System.DBNull.Value;
                if (!rdr.IsDBNull(i)) { dr[i] = rdr.GetValue(i); }
            }
            dr = CorrectRow(dr);
            return (new DataRow[1] { dr });
        }

        /// <summary>
        /// Each step has its own try, so a null reader whose Close throws still gets reset; with
        /// rdr null, a later GetNextRow starts the query again from the first row.
        /// </summary>
        public void CloseTable()
        {
            try { rdr.Close(); } catch {}
            try { rdr = null; } catch {}
            try { dtTable = null; } catch {}
        }

        /// <summary>
        /// Tables without a correction pass through unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Plug.Tables.Ledger: drRow = CorrectLedgerRow(drRow); break;
                case Plug.Tables.Journal: drRow = CorrectJournalRow(drRow); break;
                case Plug.Tables.LedgerMutation: drRow = CorrectLedgerMutationRow(drRow); break;
                case Plug.Tables.CustomerMutation: drRow = CorrectSubMutationRow(drRow); break;
                case Plug.Tables.SupplierMutation: drRow = CorrectSubMutationRow(drRow); break;
                case Plug.Tables.AccountsPayable: drRow = CorrectOpenAccountsRow(drRow); break;
                case Plug.Tables.AccountsReceivable: drRow = CorrectOpenAccountsRow(drRow); break;
                case Plug.Tables.Supplier: break;
                case Plug.Tables.Customer: break;
                case Plug.Tables.CostCenter: break;
                case Plug.Tables.CostType: break;
            }
            return drRow;
        }

        public DataRow CorrectJournalRow(DataRow dr)
        {
            switch (dr["JournalTypeID"].ToString())
            {
                case "K":
                case "B":
                case "G": dr["JournalTypeID"] = "1"; break;
                case "I": dr["JournalTypeID"] = "2"; break;
                case "V": dr["JournalTypeID"] = "3"; break;
                default: dr["JournalTypeID"] = "4"; break;
            }
            return dr;
        }

        /// <summary>
        /// B becomes 1 and R becomes 2; an S row is deleted, and because it has never been accepted
        /// this removes it from dtTable, while any other value is left as read.
        /// </summary>
        DataRow CorrectLedgerRow(DataRow dr)
        {
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "B": dr["LedgerTypeID"] = "1"; break;
                case "R": dr["LedgerTypeID"] = "2"; break;
                case "S": dr.Delete(); break;
            }
            return dr;
        }

        /// <summary>
        /// A "J" in Balanspost sets the period to 0, and "I" or "V" journals take the invoice
        /// number as entry number. When CreditAmount is non-zero the VAT amount changes sign, so
        /// credit 100 with VAT 21 gives -21; an empty CreditAmount makes the parse throw.
        /// </summary>
        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            if (dr["Balanspost"].ToString().ToUpper() == "J")
                dr["FinancialPeriod"] = 0;

            if (dr["DagboekType"].ToString() == "I" || dr["DagboekType"].ToString() == "V")
                dr["JournalEntryNumber"] = dr["Factuurnr"].ToString();
            decimal VATAmount = decimal.Parse(dr["CreditAmount"].ToString(),NumberStyles.Float);
            if (VATAmount != 0 && dr["VATamount"].ToString() != "")
                dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString()) * -1;

            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            dr.AcceptChanges();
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
            return dr;
        }

        /// <summary>
        /// Returns false only when the flag is "Y", this instance brought the database online, and
        /// both uninstall attempts fail; MVLOCAL is tried only after MVSERV fails, and conMain is
        /// not closed here.
        /// </summary>
        public bool LogOff()
        {
            try { con.Close(); }
            catch { }

            return !(
                (sSpareArea == "Y") && (bDatabaseSetOnline) &&
                (!DeInstalleerU4Database(DatabaseName, "MVSERV")) &&
                (!DeInstalleerU4Database(DatabaseName, "MVLOCAL"))
                );
        }

        /// <summary>
        /// Mirrors the install helper; the online flag is cleared once sqlded succeeds, even if
        /// sqldsv then fails.
        /// </summary>
        bool DeInstalleerU4Database(string NewDbAccounting, string ServerName)
        {
            int handle = 0;
            int laan = 0;
            if (sqlcsv(ref handle, ServerName, "SYSADM") == 0)
            {
                if (sqlded(handle, NewDbAccounting, laan) == 0)
                {
                    bDatabaseSetOnline = false;
                    if (sqldsv(handle) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion eigen functies
    }
    #endregion
}
