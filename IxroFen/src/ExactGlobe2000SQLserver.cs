/*
 * Finds an Exact Globe 2000 installation and its SQL Server databases, lists the administrations
 * it holds, and streams the rows of a query back one at a time. The constructor reuses a stored
 * db.ini folder or server name. Otherwise it reads them from the registry, from WUPDATE.INI, or
 * from a simple folder scan. GetAdministrations builds a four-column table from one of three
 * sources: a database picked in the dialog, the Databases section of db.ini, or the databases on
 * the server that contain efwGetGUID. Callers then use LogOn to open conSQL, InitTable to fill in
 * placeholders and check for rows, and GetNextRow repeatedly. These three share CurrentSQL,
 * CurrentTable, rdr and dtTable, and CloseTable resets them. CorrectRow adjusts each returned row
 * for the current table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.IO;
using System.Data.SqlClient;
using U4_AccountAnalyser;

namespace IxroFen {
    public class ExactGlobe2000SQLServer {
        private const string DBini = "db.ini";
        private SqlConnection conSQL;
        /// <summary>
        /// Set by InitTable; chooses which correction CorrectRow applies to every row that
        /// GetNextRow returns.
        /// </summary>
        private Plug.Tables CurrentTable;
        /// <summary>
        /// The query after placeholder substitution. GetNextRow executes it again rather than
        /// reusing the reader that InitTable opened.
        /// </summary>
        private string CurrentSQL;
        /// <summary>
        /// Receives the "Rows" count while InitTable counts rows.
        /// </summary>
        private smGrid smProgress;

        /// <summary>
        /// Fills the byte buffer with the section's key=value entries, each ending in a zero byte,
        /// and returns the number of characters copied.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        protected internal static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Copies the value of one key into retVal, or the given default when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Stays open across GetNextRow calls. Null means the next call starts the query from the
        /// beginning.
        /// </summary>
        private SqlDataReader rdr = null;
        /// <summary>
        /// A one-row table whose single row is refilled for every record.
        /// </summary>
        private System.Data.DataTable dtTable = null;
        /// <summary>
        /// These four values replace the [YearFrom], [YearTill], [PeriodFrom] and [PeriodTill]
        /// placeholders in InitTable. A FinancialPeriodFrom of 0 also adds opening-balance rows for
        /// ledger mutations.
        /// </summary>
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;

        /// <summary>
        /// True after a database was chosen in the dialog. GetAdministrations then returns only
        /// that row and skips the db.ini and server lookups.
        /// </summary>
        private bool ManualSelectedDatabase = false;
        private string ManualSelectedDbServer = "";
        private string ManualSelectedDbName = "";
        private string ManualSelectedAdminNr = "";
        private string ManualSelectedAdminName = "";
        /// <summary>
        /// Replaced from Global in the constructor and updated after each successful login, so
        /// later connections reuse the accepted password.
        /// </summary>
        private string PWD = "sa";

        public ExactGlobe2000SQLServer(smGrid _smProgress) {
            smProgress = _smProgress;
            PWD = Global.ExactGlobe2000DBPwd;
            // Settings count as present when db.ini exists in the stored folder or a server name
            // is stored; only otherwise does the registry and folder search run.
            if (!SettingsAreSpecified(Global.ExactGlobe2000folder, Global.ExactGlobe2000DBServer)) {
                ResolveDatabaseLocation();
            } else {
                Global.LogFileWrite("Hergebruik van eerder opgeslagen Exact folder:'" + Global.ExactGlobe2000folder + "'");
                Global.LogFileWrite("Hergebruik van eerder opgeslagen Exact DBServer:'" + Global.ExactGlobe2000DBServer + "'");
            }

        }


        /// <summary>
        /// Shows the location dialog and returns true if a folder or a database was chosen. A
        /// folder clears the manual flag and a database sets it. When both are returned the
        /// database block runs last, so the manual selection wins.
        /// </summary>
        public bool SetDatabaselocation() {
            bool bSet = false;
            string MsgFind = Global.TL("10091");
            string MsgFound = Global.TL("10092");
            frmDatabaseLocation frm = new frmDatabaseLocation(MsgFind, DBini, Global.ExactGlobe2000folder, true, Global.ExactGlobe2000DBServer, MsgFound);
            if (frm.ShowDialog() == DialogResult.OK) {
                if (frm.SelectedFolder != "") {
                    ManualSelectedDatabase = false;
                    bSet = true;
                    Global.ExactGlobe2000folder = frm.SelectedFolder;
                }
                if (frm.SelectedDbName != "") {
                    bSet = true;
                    ManualSelectedDatabase = true;
                    Global.ExactGlobe2000DBServer = frm.SelectedDbServer;
                    ManualSelectedDbServer = frm.SelectedDbServer;
                    ManualSelectedDbName = frm.SelectedDbName;
                    ManualSelectedAdminNr = frm.SelectedAdminNr;
                    ManualSelectedAdminName = frm.SelectedAdminName;
                }
            }
            frm.Close();
            return bSet;
        }

        /// <summary>
        /// Example: Folder "C:\Exact" checks for "C:\Exact\db.ini". A non-empty DBServer alone is
        /// also enough.
        /// </summary>
        private bool SettingsAreSpecified(string Folder, string DBServer) {
            if (System.IO.File.Exists(Folder + "\\" + DBini)) {
                return true;
            } else {
                if (DBServer != "") {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the folder first, then the server name under HKCU. A missing key or value
        /// throws inside the try, the catch discards it, and the stored server stays unchanged.
        /// </summary>
        private void ResolveDatabaseLocation() {
            FindDBINIfolder();
            try {
                //Get alternatieve database server uit registry
                string registryKeyS = "SOFTWARE\\EXACT\\Exact for Windows\\4.0\\Connection";
                Global.LogFileWrite("  Uitlezen Exact Connection in registry '" + registryKeyS + "'");
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(registryKeyS);
                Global.ExactGlobe2000DBServer = registryKey.GetValue("Server").ToString();
                registryKey.Close();
            } catch {
            }
        }

        /// <summary>
        /// Reads the binaries folder from HKLM and opens WUPDATE.INI there. Its first "Network="
        /// line gives the folder that should hold db.ini. Any failure, or a missing WUPDATE.INI,
        /// falls through to a simple folder scan.
        /// </summary>
        private void FindDBINIfolder() {
            string WupdateFolder = "";
            string DBfolderLine = "";
            //Get het binaries folder uit de registry
            try {
                string registryKeyS = "SOFTWARE\\EXACT\\Exact for Windows\\4.0\\Paths";
                Global.LogFileWrite("  Uitlezen Exact Binaries Folder in registry '" + registryKeyS + "'");
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryKeyS);
                WupdateFolder = registryKey.GetValue("Binaries").ToString();
                registryKey.Close();
                if (System.IO.File.Exists(WupdateFolder + "\\WUPDATE.INI")) {
                    Global.LogFileWrite("  - Gevonden Exact Binaries Folder :'" + WupdateFolder + "'");

                    System.IO.StreamReader file = System.IO.File.OpenText(WupdateFolder + "\\WUPDATE.INI");
                    string line = file.ReadLine();
                    while (line != null) {
                        if (line.StartsWith("Network=")) {
                            // Substring(8) drops the "Network=" prefix. Example: "Network=
                            // D:\Exact\Data " becomes "D:\Exact\Data\db.ini".
                            DBfolderLine = line.Substring(8).Trim() + "\\" + DBini;
                            break;
                        }
                        line = file.ReadLine();
                    }
                    file.Close();
                    // The folder is stored only if db.ini really exists there.
                    if (System.IO.File.Exists(DBfolderLine)) {
                        Global.ExactGlobe2000folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(DBfolderLine));
                    }
                    // Once WUPDATE.INI was found, the method returns here even if no db.ini was
                    // located, so the scan below does not run.
                    return;
                } else {
                    Global.LogFileWrite("  - Het bestand WUPDATE.INI niet gevonden in registry");
                }

            } catch {
                Global.LogFileWrite("  - Fout bij uitlezen registry");
            }
            // als we het hier nog niet hebben, dan maar simpel met scannen.
            Global.LogFileWrite("Automatisch(simpel) bepalen van de db.ini folder");
            // Reached after a registry error or when WUPDATE.INI is missing.
            Global.ExactGlobe2000folder = Global.AutomaticFindFolderSimple(DBini, "exact");

        }

        public System.Data.DataTable GetAdministrations() {
            if (!ManualSelectedDatabase) {
                // When nothing is configured the user is asked for a location, and the settings
                // are checked again. If they are still missing the result is null.
                if (!SettingsAreSpecified(Global.ExactGlobe2000folder, Global.ExactGlobe2000DBServer)) {
                    SetDatabaselocation();
                }
                if (!SettingsAreSpecified(Global.ExactGlobe2000folder, Global.ExactGlobe2000DBServer)) {
                    return null;
                }
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("adminnr");
            dt.Columns.Add("name");
            dt.Columns.Add("dbname");
            dt.Columns.Add("dbserver");

            if (ManualSelectedDatabase) {
                DataRow dr = dt.NewRow();
                dr["dbserver"] = ManualSelectedDbServer;
                dr["dbname"] = ManualSelectedDbName;
                dr["adminnr"] = ManualSelectedAdminNr;
                dr["name"] = ManualSelectedAdminName;
                dt.Rows.Add(dr);
                Global.LogFileWrite("Administratielijst op basis van handmatig gekozen Server en database (" + ManualSelectedDbServer + ")");
            } else {
                // Databases kunnen op 2 manieren gerapporteerd worden. Uit het db.ini bestand eventueel met servernamen.
                // Uit een DbServer gegeven. 
                // Uit de ini file verkrijgen we de database en adminnr
                // Uit de DBserver verkrijgen we alles en de adminnr en adminnaam worden uit de database gelezen
                dt = GetAdministrationsFromIniFile(dt);
                // GetAdministrationsFromIniFile returns null when db.ini is missing, which leads
                // to the server lookup below.
                Global.LogFileWrite("Administratielijst op basis van db.ini uit folder '" + Global.ExactGlobe2000folder + "'");
                // Haal nu ook de informatie uit de DB server zelf (als deze is ingevuld in de INI)
                if (dt == null || dt.Rows.Count == 0) {
                    // The server is enumerated only when db.ini produced no rows and a server name
                    // is known.
                    if (Global.ExactGlobe2000DBServer != "") {
                        dt = GetAdministrationsFromDBServer();
                        Global.LogFileWrite("Administratielijst op basis van DatabaseServer '" + Global.ExactGlobe2000DBServer + "'");
                    }
                }
            }

            // dt can be null here, from a missing db.ini with no server or from a failed server
            // lookup. The NullReferenceException is caught, so null means both "nothing found" and
            // "failure".
            try {
                if (dt.Rows.Count == 0) {
                    return null;
                }
            } catch {
                return null;
            }

            return dt;
        }

        /// <summary>
        /// Appends one row per entry of the [Databases] section to the given table. Returns null
        /// when db.ini does not exist.
        /// </summary>
        public System.Data.DataTable GetAdministrationsFromIniFile(System.Data.DataTable dt) {
            string iniFile = Global.ExactGlobe2000folder + "\\" + DBini;
            if (!System.IO.File.Exists(iniFile)) {
                return null;
            }
            
            //All sections
            StringCollection dataBases = new StringCollection();
            // The buffer holds 32768 bytes, but GetUpperBound(0) passes a size of 32767.
            Byte[] buffer = new Byte[32768];
            int nChars = 0;
            nChars = ExactGlobe2000SQLServer.GetPrivateProfileSection("Databases", buffer, buffer.GetUpperBound(0), iniFile);
            if (nChars > 0) {
                StringBuilder sb = new StringBuilder();
                // Splits the buffer on zero bytes and casts each byte directly to char. Example:
                // "001=Demo\0002=Test\0" yields "001=Demo" and "002=Test".
                for (int i = 0; i < nChars; i++) {
                    if (buffer[i] != 0) {
                        sb.Append((char)buffer[i]);
                    } else {
                        if (sb.Length > 0) {
                            dataBases.Add(sb.ToString());
                            sb = new StringBuilder();
                        }
                    }
                }
            }
            for (int x = 0; x < dataBases.Count; x++) {
                DataRow dr = dt.NewRow();
                // The key before the first '=' is used as both dbname and adminnr, and the text
                // after it becomes the name.
                dr["dbname"] = dataBases[x].Substring(0, dataBases[x].IndexOf("="));
                dr["adminnr"] = dr["dbname"];
                dr["name"] = dataBases[x].Substring(dataBases[x].IndexOf("=") + 1);
                //"Server"
                StringBuilder query1 = new StringBuilder(255);
                // Reads Server from the section named after the database, for example [001]
                // Server=SQL1. The value is empty when that key is absent.
                int i = GetPrivateProfileString(dr["dbname"].ToString(), "Server", "", query1, 255, iniFile);
                dr["dbserver"] = query1.ToString();
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Connects to master on the configured server and lists the user databases. It keeps only
        /// Exact databases and then fills in the administration number and name from each one.
        /// </summary>
        private System.Data.DataTable GetAdministrationsFromDBServer() {
            // Lets the UI repaint before the wait cursor and the blocking connect.
            Application.DoEvents();
            Cursor.Current = Cursors.WaitCursor;

            U4_SqlConnector xSQLConnector = new U4_SqlConnector();
            xSQLConnector.AllowManualLogin = true;
            xSQLConnector.AllowSavePassword = true;
            xSQLConnector.ShowError = false;

            // The connector may prompt for a manual login; its own error display is switched off.
            SqlConnection con1 = xSQLConnector.OpenConnection(Global.ExactGlobe2000DBServer, "master", Global.ExactGlobe2000DBUid, PWD);
            if (con1.State != ConnectionState.Open) {
                return null;
            }
            // The credentials the connector accepted are kept for the LogOn call that follows.
            Global.ExactGlobe2000DBUid = xSQLConnector.UID;
            PWD = xSQLConnector.PWD;
            // voor het geval we tijdelijk geen rechten meer hebben.
            if (xSQLConnector.SavePassword) {
                // The password is persisted only when the user chose to save it.
                Global.ExactGlobe2000DBPwd = PWD;
            }
            // Database selecteren

            string selectSQL = "SELECT '" + Global.ExactGlobe2000DBServer.Replace("'", "''") + "' as DbServer, " +
                "       name as DbName, " +
                "       name as AdminNr, " +
                "       name as Name " +
                "FROM sysdatabases " +
                "WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";
            // Returns one row per database except the listed system and sample ones. The server
            // name is embedded as a literal with its quotes doubled, and all three name columns
            // start out as the database name.
            DataTable dt = SQLselect(con1, selectSQL);
            string Lg;
            object o1;
            foreach (DataRow dr in dt.Rows) {
                Lg = "  - Gevonden database:'" + dr["DbName"].ToString() + "'";
                //Remove databases that are not Exact databases
                selectSQL = "SELECT 1 FROM [" + dr["DbName"].ToString().Replace("]", "]]") + "].dbo.sysobjects WHERE name='efwGetGUID'";
                // ExecuteScalar returns null both for no row and for a SqlException, so either way
                // the database is removed.
                o1 = ExecuteScalar(con1, selectSQL);
                if (o1 == null || o1.ToString() != "1") {
                    Lg += " verwijderd";
                    // Delete only marks these rows, which were loaded by Fill, so the collection
                    // can still be enumerated by this foreach.
                    dr.Delete();
                }
                Global.LogFileWrite(Lg);
            }
            // Physically removes the rows marked as deleted.
            dt.AcceptChanges();
            // With more than 50 databases the user may stop here. The rows then keep the database
            // name as AdminNr and Name.
            if (dt.Rows.Count > 50 && Global.MsgBoxYesNo("10093", MessageBoxDefaultButton.Button1) == DialogResult.No) {
                return dt;
            }

            //Read the administration number and name from each database
            foreach (DataRow dr in dt.Rows) {
                // The first active row of bedryf supplies the number and name. A failed query
                // makes SQLselect return null, dt2.Rows then throws, and the catch leaves the
                // defaults.
                selectSQL = "SELECT bedrnr, bedrnm FROM [" + dr["DbName"].ToString().Replace("]", "]]") + "].dbo.bedryf WHERE active=1";

                System.Data.DataTable dt2;
                try {
                    dt2 = SQLselect(con1, selectSQL);
                    if (dt2.Rows.Count > 0) {
                        dr["AdminNr"] = dt2.Rows[0]["bedrnr"].ToString();
                        dr["Name"] = dt2.Rows[0]["bedrnm"].ToString();
                    }
                } catch {

                }
            }
            return dt;
        }

        /// <summary>
        /// Opens conSQL with the error display on, and adopts the credentials the connector
        /// accepted. Returns whether the connection is open.
        /// </summary>
        public bool LogOn(string DbServer, string DbName) {
            U4_SqlConnector xSQLConnector = new U4_SqlConnector();
            xSQLConnector.AllowManualLogin = true;
            xSQLConnector.ShowError = true;

            conSQL = xSQLConnector.OpenConnection(DbServer, DbName, Global.ExactGlobe2000DBUid, PWD);
            if (conSQL.State == ConnectionState.Open) {
                Global.ExactGlobe2000DBUid = xSQLConnector.UID;
                PWD = xSQLConnector.PWD;
                // voor het geval we tijdelijk geen rechten meer hebben.
                if (xSQLConnector.SavePassword) {
                    Global.ExactGlobe2000DBPwd = PWD;
                }
            }
            return (conSQL.State == ConnectionState.Open);
        }

        /// <summary>
        /// Must follow LogOn. Closes any earlier reader, substitutes the placeholders and stores
        /// the final SQL for GetNextRow. Returns false when the query yields no rows.
        /// </summary>
        public bool InitTable(Plug.Tables Table, string Query, bool CountRows) {
            CloseTable();
            CurrentTable = Table;
            // Rewrites "!=" as "<>" throughout the query text.
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            // Example: with FinancialYearFrom 2019 and FinancialYearTill 2020, "bkjrcode between
            // [YearFrom] and [YearTill]" becomes "bkjrcode between 2019 and 2020".
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
            Query = Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));

            //Als de mutaties worden opgehaald van de start periode dan moeten ook begin balansen worden opgehaald
            if (FinancialPeriodFrom == 0) {
                // Adds one UNION ALL opening-balance block per year. Example: years 2019 to 2020
                // append two blocks.
                if (Table == Plug.Tables.LedgerMutation) {
                    for (int x = FinancialYearFrom; x <= FinancialYearTill; x++) {
                        Query += AddBeginBalansQuery(x);
                    }
                }
            }

            CurrentSQL = Query;
            SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
            cmd.CommandTimeout = 9000;
            // This execution only tests for rows and optionally counts them; its results are
            // discarded.
            SqlDataReader dR = cmd.ExecuteReader();
            if (!dR.HasRows) {
                dR.Close(); dR = null; return false;
            }

            if (CountRows) {
                int i = 0;
                while (dR.Read()) {
                    i++;
                    // Reports progress every 1000 rows, then the final count once.
                    if ((i % 1000) == 0) {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }
            dR.Close(); dR = null;
            return true;
        }

        /// <summary>
        /// Errors from the progress grid are swallowed so that counting continues.
        /// </summary>
        private void ShowProgress(int i) {
            try {
                smProgress.SetValue("Rows", i);
                ((Control)smProgress).Refresh();
                Application.DoEvents();
            } catch {
            }
        }


        /// <summary>
        /// Returns the next record as a one-element array, or null at the end, on an empty result
        /// or after a read error. Any of these cases closes the reader.
        /// </summary>
        public DataRow[] GetNextRow() {
            if (rdr == null) {
                // The first call after InitTable or CloseTable executes CurrentSQL with a
                // 9000-second timeout.
                SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
                cmd.CommandTimeout = 9000;
                rdr = cmd.ExecuteReader();
                dtTable = null;
                if (!rdr.HasRows) {
                    CloseTable();
                    return null;
                }
            }
            //lees volgende regel
            try {
                // If Read throws, the error is shown and the method ends as at the last row.
                if (!rdr.Read()) {
                    CloseTable();
                    return null;
                }
            } catch (Exception e) {
                Global.MsgBox("10049", e.Message); //Er is iets fout gegaan bij het verwerken
                CloseTable();
                return null;
            }
            //vul datatable met kolomnamen
            if (dtTable == null) {
                // Columns are named from the reader on the first row only.
                dtTable = new System.Data.DataTable();
                for (int i = 0; i < rdr.FieldCount; i++) {
                    dtTable.Columns.Add(rdr.GetName(i));
                }
            }

            //Vul datatable met velden
            if (dtTable.Rows.Count == 0) {
                // The same DataRow is returned on every call and overwritten on the next one, so
                // callers must copy its values before calling again.
                dtTable.Rows.Add(dtTable.NewRow());
            }
            DataRow dr = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++) {
                // Each field is reset to DBNull first, so a null value never keeps the previous
                // record's content.
                dr[i] = System.DBNull.Value;
                if (!rdr.IsDBNull(i)) {
                    dr[i] = rdr.GetValue(i);
                }
            }

            //Correctie op het resultaat
            dr = CorrectRow(dr);

            DataRow[] returnVal = new DataRow[1];
            returnVal[0] = dr;
            return returnVal;
        }

        /// <summary>
        /// Each step is wrapped in a try. Closing a null reader throws, and the catch discards
        /// that. Clearing rdr makes the next GetNextRow execute the query again.
        /// </summary>
        public void CloseTable() {
            try {
                rdr.Close();
            } catch {
            }
            try {
                rdr = null;
            } catch {
            }
            try {
                dtTable = null;
            } catch {

            }
        }

        /// <summary>
        /// Routes the row to the correction for CurrentTable. Rows of any other table are returned
        /// unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow) {

            //correctie controle bedragen
            switch (CurrentTable) {
                case Plug.Tables.LedgerMutation:
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                    drRow = CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsReceivable:
                    drRow = CorrectAccountsReceivableRow(drRow);
                    break;
                case Plug.Tables.AccountsPayable:
                    drRow = CorrectAccountsPayableRow(drRow);
                    break;
            }

            return drRow;
        }

        /// <summary>
        /// The amount is parsed in the current culture with Float style and rounded to 2 decimals;
        /// decimal.Round rounds a midpoint to even. Both side columns are rebuilt from the sign,
        /// which also splits the opening-balance rows, where both columns hold the same signed sum.
        /// </summary>
        public DataRow CorrectLedgerMutationRow(DataRow dr) {
            //datums in ISP format brengen
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            //controlerend bedrag
            decimal Amount = decimal.Parse(dr["Amount"].ToString(), System.Globalization.NumberStyles.Float);
            Amount = decimal.Round(Amount, 2);
            dr["Amount"] = Amount;

            //Debet en creditbedrag
            if (Amount < 0) {
                // Example: Amount -7.50 gives DebitAmount 0 and CreditAmount 7.50. Amount 12.345
                // rounds to 12.34.
                dr["DebitAmount"] = 0;
                dr["CreditAmount"] = Amount * -1;
            } else {
                dr["DebitAmount"] = Amount;
                dr["CreditAmount"] = 0;
            }

            return dr;
        }

        /// <summary>
        /// Rounds the total, VAT and net amounts to 2 decimals the same way, and converts the
        /// invoice and due dates.
        /// </summary>
        public DataRow CorrectSubMutationRow(DataRow dr) {
            decimal Amount = decimal.Parse(dr["TotalAmount"].ToString(), System.Globalization.NumberStyles.Float);
            Amount = decimal.Round(Amount, 2);
            dr["TotalAmount"] = Amount;

            Amount = decimal.Parse(dr["VATAmount"].ToString(), System.Globalization.NumberStyles.Float);
            Amount = decimal.Round(Amount, 2);
            dr["VATAmount"] = Amount;

            Amount = decimal.Parse(dr["NettAmount"].ToString(), System.Globalization.NumberStyles.Float);
            Amount = decimal.Round(Amount, 2);
            dr["NettAmount"] = Amount;

            //datums in ISP format brengen
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            //Vervaldatums in ISP format brengen
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            return dr;
        }

        public DataRow CorrectAccountsReceivableRow(DataRow dr) {
            //datums in ISP format brengen
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            //Vervaldatums in ISP format brengen
            dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
            return dr;
        }

        /// <summary>
        /// Only the invoice date is converted for payables.
        /// </summary>
        public DataRow CorrectAccountsPayableRow(DataRow dr) {
            //datums in ISP format brengen
            dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            return dr;
        }

        /// <summary>
        /// Builds a UNION ALL block that sums bdr_hfl and btw_bdr_3 per balance-sheet account
        /// (bal_vw='B') over all years before FinancialYear. Accounts whose two sums are both zero
        /// are dropped. The column list must match the ledger mutation query it is appended to.
        /// </summary>
        private string AddBeginBalansQuery(int FinancialYear) {
            // The Dutch text itself is passed to TL here, not a numeric code.
            string JournalDescription = Global.TL("Gereconstrueerde beginbalans");
            string ExtraRegelQuery;
            DateTime BeginBalansDate = Global.BeginBalansDate;
            // Moves the stored date into the target year. Example: 2000-01-01 with year 2021
            // becomes 2021-01-01.
            BeginBalansDate = BeginBalansDate.AddYears(FinancialYear - BeginBalansDate.Year);

            ExtraRegelQuery = " UNION ALL SELECT g1.reknr as LedgerCode," +
                "        '' as JournalEntryNumber," +
                "        'U4A' as JournalCode, \t    '[BeginBalansDate]' as Date, \t    '' as SupplierCode, \t    '' as CustomerCode,  " +
                "   \t'' as CostCenterCode, \t    '' as CostTypeCode,  " +
                "   \t[FinancialYear] as FinancialYear, \t    0 as FinancialPeriod, \t    CAST(SUM(bdr_hfl) as decimal(14,2)) as Amount,   " +
                "   CAST(SUM(bdr_hfl) as decimal(14,2)) as DebitAmount,   " +
                "   CAST(SUM(bdr_hfl) as decimal(14,2)) as CreditAmount, \t    '" + JournalDescription.Replace("'", "''") + " [FinancialYear]' as Description, \t    '' as VATcode, \t    CAST(SUM(btw_bdr_3) as decimal(14,2)) as VATamount, \t    '' as EmployeeCode " +
                "FROM gbkmut as g1 INNER JOIN grtbk as g on g.reknr=g1.reknr and g.bal_vw='B' " +
                "WHERE transsubtype <> 'X' AND transtype IN ('N', 'C', 'P') AND g1.bkjrcode<[FinancialYear] " +
                "GROUP BY g1.reknr HAVING (CAST(SUM(bdr_hfl) as decimal(14,2))<>0 OR CAST(SUM(btw_bdr_3) as decimal(14,2))<>0) ";
            // These placeholders are filled here because InitTable's own replacements have already
            // run before this block is appended.
            ExtraRegelQuery = ExtraRegelQuery.Replace("[FinancialYear]", FinancialYear.ToString());
            // ToShortDateString formats the date in the current culture.
            ExtraRegelQuery = ExtraRegelQuery.Replace("[BeginBalansDate]", BeginBalansDate.ToShortDateString());
            return ExtraRegelQuery;
        }

        /// <summary>
        /// Returns the first result table, or null on a SqlException. Other exceptions reach the
        /// caller.
        /// </summary>
        public System.Data.DataTable SQLselect(SqlConnection con, string select) {
            try {
                DataSet dataset = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(select, con);
                adapter.Fill(dataset);
                return dataset.Tables[0];
            } catch (SqlException) {
                return null;
            }
        }

        /// <summary>
        /// A CommandTimeout of 0 lets the command run without a time limit. Returns the affected
        /// row count, or null on a SqlException.
        /// </summary>
        public object ExecuteNonQuery(SqlConnection con, string query) {
            SqlCommand myCommand = new SqlCommand(query, con);
            myCommand.CommandTimeout = 0;
            try {
                return myCommand.ExecuteNonQuery();
            } catch (SqlException) {
                return null;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is no row or a
        /// SqlException occurs.
        /// </summary>
        public object ExecuteScalar(SqlConnection con, string query) {
            SqlCommand myCommand = new SqlCommand(query, con);
            myCommand.CommandTimeout = 0;
            try {
                return myCommand.ExecuteScalar();
            } catch (SqlException) {
                return null;
            }
        }


    }
}
