/*
 * Reads company master data and journal postings from an SAP system with RFC_READ_TABLE calls and
 * hands them to a caller one row at a time. The caller runs GetAdministrations, which shows frmSAP
 * and lists the company codes. It then calls LogOn with one code to cache that company's country,
 * chart of accounts, language, controlling area, posting keys and tax procedure, then InitTable
 * for one Tables value, then GetNextRow until it returns null. GetNextRow pulls batches from
 * GetData, which runs one reader per table; most readers deliver everything in one batch and set
 * EOF, while ledger mutations are read one posting date at a time from StartDate to EndDate.
 * Ledger mutation lines go to a semicolon-separated CSV as they are read, optionally with customer
 * and supplier files, and these files are encrypted once the date range is passed. Progress goes
 * to the grid, bar and label given to the constructor, and timing lines go to the log.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SAP.Connector;
using static IxroFen.Plug;

namespace IxroFen
{
    /// <summary>
    /// One instance holds the settings cached by LogOn and the cursor of the table being read
    /// (CurrentTable, dtData, CurrentRow, CurrentDate, EOF), so calling InitTable for another table
    /// discards the cursor of the one before.
    /// </summary>
    public class SAPclass
    {
        #region Variabelen

        /// <summary>
        /// Batch most recently returned by GetData. GetNextRow hands out its rows by CurrentRow and
        /// fetches a new batch when this is null or used up. InitTable sets it back to null, so the
        /// first GetNextRow call after it always fetches.
        /// </summary>
        DataTable dtData = null;
        /// <summary>
        /// The ten selectable dimensions, Nr 1 to 10 with a display name, whose numbers match
        /// enmDimension. frmSAP shows them in its two combo boxes and GetDimensionName looks names
        /// up in it.
        /// </summary>
        DataTable dtDimensions;
        /// <summary>
        /// Maps each posting key (BSCHL) to a one-letter code for its account type, filled by
        /// SetPostingKeys from TBSL. CorrectLedgerMutationRow appends the letter to a line's
        /// journal code, and SubAdministrationWriteMutation uses B for customer lines and C for
        /// supplier lines.
        /// </summary>
        Hashtable htPostingKey;
        /// <summary>
        /// Posting keys whose XZAHL flag is "X", stored with empty values. Only membership is
        /// tested; a member adds the "b" suffix to the journal code, which matches the second
        /// journal row per account type built in GetJournalList.
        /// </summary>
        Hashtable htPostingKeyPayment;
        /// <summary>
        /// Column layout of the ledger mutation CSV. Only its column names and types are used: for
        /// the header written by InitTable and for the field order of each line in
        /// WriteLedgerMutation.
        /// </summary>
        DataTable dtBaseLM;
        DataTable dtBaseCM;
        DataTable dtBaseSM;
        /// <summary>
        /// BSEG rows read across all days since InitTable, counted before filtering on the day's
        /// document numbers; printed on the TOTAL log line.
        /// </summary>
        int GrossTotalLineItems;
        /// <summary>
        /// Line items kept since InitTable: BSEG lines whose document belongs to the day, plus
        /// opening balance rows. Divided by tsDuration for the items-per-second figures.
        /// </summary>
        int NettTotalLineItems;
        /// <summary>
        /// Time spent in BSEG reads plus the opening balance pass since InitTable. It is the
        /// divisor for the overall rate, so that rate leaves out the BKPF reads and the file
        /// writing.
        /// </summary>
        TimeSpan tsDuration;

        /// <summary>
        /// Fiscal filters set by the caller before reading. FinancialYearFrom is the single year
        /// used for GJAHR or RYEAR in the mutation, balance and sub-item queries. The two periods
        /// bound MONAT as two-digit text, so 3 becomes '03'. A FinancialPeriodFrom of 0 makes the
        /// first ledger mutation batch the opening balance.
        /// </summary>
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;

        /// <summary>
        /// Company code chosen in LogOn; every BUKRS condition in this class uses it, escaped.
        /// </summary>
        string AdminCode = "";
        /// <summary>
        /// Country (LAND1) of the company from T001. SetVATprocedure reads it, so LogOn has to set
        /// it first.
        /// </summary>
        string AdminCountryCode = "";
        /// <summary>
        /// Controlling area (KOKRS) of the company from TKA02, used only to filter the cost center
        /// texts.
        /// </summary>
        string AdminAreaCode = "";
        /// <summary>
        /// SAP language key (SPRAS) whose ISO code in T002 equals Global.SAPLanguage. Every text
        /// table read is filtered on it, and it keeps its earlier value when no T002 row matches.
        /// </summary>
        string LanguageCode = "";
        /// <summary>
        /// Tax procedure (KALSM) of the company's country from T005; filters the tax code texts in
        /// GetVATcodeList.
        /// </summary>
        string AdminVATprocedure = "";
        /// <summary>
        /// Chart of accounts (KTOPL) of the company from T001; filters the account texts and
        /// account types read for the ledger list.
        /// </summary>
        string AdminRekeningSchema = "";
       
        /// <summary>
        /// Set by InitTable. It selects the reader in GetData and the cleanup in CorrectRow, and it
        /// makes ShowProgress prefix the current date for ledger mutations.
        /// </summary>
        Tables CurrentTable;
        
        /// <summary>
        /// Grid whose "FileNameCSV", "Ready" and "Rows" values this class reads and writes. A
        /// failing update of "Ready" or "Rows" is caught and skipped, while a missing "FileNameCSV"
        /// makes InitTable return false.
        /// </summary>
        smGrid smProgress;
        System.Windows.Forms.ProgressBar pbProgress;
        System.Windows.Forms.Label lblProgress;

        /// <summary>
        /// Index in dtData of the next row to hand out. GetData declares a local of the same name,
        /// so its work leaves this field alone.
        /// </summary>
        int CurrentRow = 0;
        /// <summary>
        /// Posting date being read in the ledger mutation walk. DateTime.MinValue, set by
        /// InitTable, means the walk has not started. It is also printed in progress labels and in
        /// every timing log line.
        /// </summary>
        DateTime CurrentDate;

        /// <summary>
        /// Posting dates (BUDAT) read for ledger mutations, both ends included, one day per batch.
        /// </summary>
        public DateTime StartDate;
        public DateTime EndDate;

        /// <summary>
        /// Set when the current table has no further batch. Most readers set it before they read,
        /// so even a failed read ends the table; the ledger mutation reader sets it only after
        /// passing EndDate.
        /// </summary>
        bool EOF = false;
        /// <summary>
        /// Checkbox value from frmSAP. When true, each kept ledger mutation line is also passed to
        /// SubAdministrationWriteMutation for the customer and supplier files.
        /// </summary>
        bool DownloadSub = false;

        /// <summary>
        /// swLM is opened by InitTable, swCM and swSM lazily on first write; all are closed and
        /// encrypted in StreamWriterClose at the end of the mutation pass.
        /// </summary>
        StreamWriter swLM;
        StreamWriter swCM;
        StreamWriter swSM;

        /// <summary>
        /// Password typed in frmSAP, kept in memory and set on each Destination built by
        /// GetDestinationObject.
        /// </summary>
        string Password;
        /// <summary>
        /// Rows between progress updates in GetNextRow. GetData sets it to a fortieth of the batch,
        /// held between 1 and 500: 10,000 rows give 250, about forty updates, and 100,000 rows give
        /// 500 rather than 2,500.
        /// </summary>
        int ProgressInterval;

        /// <summary>
        /// Layout passed by reference to kernel32's GlobalMemoryStatus, so its eight uint fields
        /// have to stay in this order. WriteTimeStamp reads only the page file figures and the
        /// available physical memory.
        /// </summary>
        public struct MEMORY_INFO
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public uint dwTotalPhys;
            public uint dwAvailPhys;
            public uint dwTotalPageFile;
            public uint dwAvailPageFile;
            public uint dwTotalVirtual;
            public uint dwAvailVirtual;
        }

        /// <summary>
        /// Filled again for each timing line that is not a TOTAL line.
        /// </summary>
        public MEMORY_INFO objmemInfo;

        /// <summary>
        /// Windows API call used for the memory columns of the timing log; WriteTimeStamp guards
        /// the call.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void GlobalMemoryStatus(ref MEMORY_INFO meminfo);

        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the three progress controls and builds the empty column layouts and the dimension
        /// list that frmSAP needs. No connection to SAP is opened here.
        /// </summary>
        public SAPclass(smGrid _smProgress, System.Windows.Forms.ProgressBar _pbProgress, System.Windows.Forms.Label _lblProgress)
        {
            smProgress = _smProgress;
            pbProgress = _pbProgress;
            lblProgress = _lblProgress;
            dtBaseLM = CreateDataTableLedgerMutation();
            dtBaseCM = CreateDataTableCustomerMutation();
            dtBaseSM = CreateDataTableSupplierMutation();
            dtDimensions = CreateDataTableWithDimensions();
            // The server address is looked up in SAP Logon's settings only when none is
            // configured.
            if (Global.SAPServer == "")
            {
                GetConnectionInfoFromSapLogonIniFile();
            }
        }

        /// <summary>
        /// Shows frmSAP modally. On OK it keeps the password and the sub-administration checkbox;
        /// the form's OK handler has already written the dimensions and exclusions to Global. On
        /// cancel it returns false and leaves the earlier values in place. DoEvents lets the screen
        /// repaint after the dialog closes, before the slow SAP calls that follow.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool bResult = false;

            frmSAP f = new frmSAP(dtDimensions);
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DownloadSub = f.chkDownloadSub.Checked;

                this.Password = f.txtPassword.Text;
                bResult = true;
            }
            f.Close();
            f = null;
            System.Windows.Forms.Application.DoEvents();

            return bResult;
        }

        #endregion

        #region Methods for SAP-connector

        /// <summary>
        /// Takes the first entry of SAP Logon's saplogon.ini (in the user's application data under
        /// SAP\Common, else in the Windows folder): its server, system number and router string.
        /// With no file nothing changes.
        /// </summary>
        private void GetConnectionInfoFromSapLogonIniFile()
        {
            string IniFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP\\Common\\saplogon.ini");
            if (!File.Exists(IniFile))
                IniFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "saplogon.ini");
            if (!File.Exists(IniFile))
                return;
            string Section = "";
            // Each line is trimmed. A line starting with "[" opens a section whose name is
            // lowercased, so "[Server]" becomes "server".
            foreach (string Line in File.ReadAllLines(IniFile, Encoding.Default))
            {
                string Text = Line.Trim();
                int Equals = Text.IndexOf('=');
                if (Text.StartsWith("["))
                    Section = Text.Trim('[', ']').ToLower();
                else if (Equals > 0 && Text.Substring(0, Equals).Trim().ToLower() == "item1")
                {
                    string Value = Text.Substring(Equals + 1).Trim();
                    switch (Section)
                    {
                        case "server":
                            Global.SAPServer = Value;
                            break;
                        case "database":
                            Global.SAPSystemNumber = Value;
                            break;
                        case "router":
                            Global.SAPRouterString = Value;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new Destination on each call from the Global settings and the password.
        /// short.Parse throws on an empty or non-numeric client or system number. Callers make this
        /// call inside the try that reports connection errors, so such a value shows a message and
        /// the read is abandoned.
        /// </summary>
        private Destination GetDestinationObject()
        {
            Destination dest = new Destination();
            dest.AppServerHost = Global.SAPServer;
            dest.SAPRouterString = Global.SAPRouterString;
            dest.Client = short.Parse(Global.SAPClient);
            dest.Language = Global.SAPLanguage;
            dest.Password = this.Password;
            dest.SystemNumber = short.Parse(Global.SAPSystemNumber);
            dest.Username = Global.SAPUserName;
            return dest;
        }


        /// <summary>
        /// Returns null when the dialog is cancelled or the company list cannot be read; otherwise
        /// returns the company table from GetAdministrationList.
        /// </summary>
        public DataTable GetAdministrations()
        {
            if (!SetDatabaseLocation())
            {
                return null;
            }

            return GetAdministrationList();
        }

        /// <summary>
        /// Reads every row of T001 with no condition, so all company codes of the client are
        /// listed. The two zeros passed to Rfc_Read_Table ask for all rows without skipping any.
        /// The server fills in each field's offset and length in fldt, which SAPTableToADOTable
        /// then uses to cut the fixed-width rows. Connection and read errors show a message and
        /// return null.
        /// </summary>
        private DataTable GetAdministrationList()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10127", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BUKRS"));
            fldt.Add(AddTableColumn("BUTXT")); //Company Name
            fldt.Add(AddTableColumn("ORT01")); //City
            TAB512Table tt = new TAB512Table();
            try
            {
                proxy.Rfc_Read_Table("", "", "T001", 0, 0, ref tt, ref fldt, ref optt);
            }
            catch (Exception ex)
            {
                Global.MsgBox("10128", new string[] { ex.Message });
                return null;
            }
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            // Renames the columns to the names the caller expects and adds DbName, which holds the
            // company code again. A nonblank city is appended to the name, so "Sales" in "Leeds"
            // becomes "Sales (Leeds)"; the name is trimmed but the city is not.
            dt.Columns["BUKRS"].ColumnName = "AdminNr";
            dt.Columns["BUTXT"].ColumnName = "Name";
            dt.Columns["ORT01"].ColumnName = "City";

            dt.Columns.Add("DbName");

            foreach (DataRow dr in dt.Rows)
            {
                if (dr["City"].ToString().Trim() != "")
                {
                    dr["Name"] = dr["Name"].ToString().Trim() + " (" + dr["City"].ToString() + ")";
                }
                // DataTable column lookup ignores case when only one column matches, so "DBName"
                // reaches the DbName column added above.
                dr["DBName"] = dr["AdminNr"];
            }

            return dt;
        }

        /// <summary>
        /// Caches the company's settings in an order that matters: country and chart of accounts
        /// come first because SetVATprocedure filters on the country, and the language must be
        /// known before any text table is read. Each step reports its own connection failure and
        /// carries on, so LogOn returns true regardless. An exception raised by a read itself is
        /// not caught here and reaches the caller.
        /// </summary>
        public bool LogOn(string _AdminCode)
        {
            AdminCode = _AdminCode;
            SetCountryCodeAndRekeningschema();
            SetLanguageCode();
            SetAreaCode();
            SetPostingKeys();
            SetVATprocedure();

            Global.LogFileWrite("Batch size       : " + Global.SAPStepInterval.ToString());
            Global.LogFileWrite("Document range   : " + Global.SAPDocumentRangePrecision.ToString());

            return true;
        }

        /// <summary>
        /// Takes LAND1 and KTOPL from the first T001 row for the company; with no row, both keep
        /// their earlier values.
        /// </summary>
        private void SetCountryCodeAndRekeningschema()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10129", new string[] { ex.Message });
                return;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("LAND1"));
            fldt.Add(AddTableColumn("KTOPL"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T001", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            if (dt.Rows.Count > 0)
            {
                AdminCountryCode = dt.Rows[0]["LAND1"].ToString();
                AdminRekeningSchema = dt.Rows[0]["KTOPL"].ToString();
            }

            dt.Dispose();
            dt = null;
        }

        /// <summary>
        /// Reads all of T002 and takes the SPRAS of the first row whose LAISO matches
        /// Global.SAPLanguage regardless of case, so "en" matches "EN". The loop stops at the first
        /// match.
        /// </summary>
        private void SetLanguageCode()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10130", new string[] { ex.Message });
                return;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("SPRAS"));
            fldt.Add(AddTableColumn("LAISO"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T002", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["LAISO"].ToString().ToUpper() == Global.SAPLanguage.ToUpper())
                {
                    LanguageCode = dr["SPRAS"].ToString();
                    break;
                }
            }
            dt.Dispose();
            dt = null;
        }

        /// <summary>
        /// Takes KOKRS from the first TKA02 row for the company. If the company has several rows,
        /// whichever the server returns first wins; with none, AdminAreaCode keeps its value.
        /// </summary>
        private void SetAreaCode()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10130", new string[] { ex.Message });
                return;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KOKRS"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "TKA02", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            if (dt.Rows.Count > 0)
            {
                AdminAreaCode = dt.Rows[0]["KOKRS"].ToString();
            }
            dt.Dispose();
            dt = null;
        }

        /// <summary>
        /// Rebuilds both posting key tables from all of TBSL. Each key's account type KOART becomes
        /// a letter: A stays A, D becomes B, K becomes C, M becomes D, and any other becomes E.
        /// These are the suffixes GetJournalList builds, so a line of document type XY with a K key
        /// gets journal code XY-C, or XY-Cb when the key's XZAHL is "X". Hashtable.Add would throw
        /// if TBSL returned one key twice.
        /// </summary>
        private void SetPostingKeys()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10131", new string[] { ex.Message });
                return;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BSCHL"));
            fldt.Add(AddTableColumn("KOART"));
            fldt.Add(AddTableColumn("XZAHL"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "TBSL", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            htPostingKey = new Hashtable();
            htPostingKeyPayment = new Hashtable();
            foreach (DataRow dr in dt.Rows)
            {
                string Koart = "";
                switch (dr["KOART"].ToString())
                {
                    case "A":
                        Koart = "A";
                        break;
                    case "D":
                        Koart = "B";
                        break;
                    case "K":
                        Koart = "C";
                        break;
                    case "M":
                        Koart = "D";
                        break;
                    default:
                        Koart = "E";
                        break;
                }

                htPostingKey.Add(dr["BSCHL"].ToString(), Koart);
                if (dr["XZAHL"].ToString() == "X")
                {
                    htPostingKeyPayment.Add(dr["BSCHL"].ToString(), "");
                }

            }

            dt.Dispose();
            dt = null;
        }

        /// <summary>
        /// Looks up the tax procedure for AdminCountryCode in T005, so it depends on
        /// SetCountryCodeAndRekeningschema having run. The first row wins; with none,
        /// AdminVATprocedure keeps its value.
        /// </summary>
        private void SetVATprocedure()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10132", new string[] { ex.Message });
                return;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KALSM"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "LAND1 EQ '" + EscapeValue(AdminCountryCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T005", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            if (dt.Rows.Count > 0)
            {
                AdminVATprocedure = dt.Rows[0]["KALSM"].ToString();
            }
            dt.Dispose();
            dt = null;
        }

        #endregion

        #region GetRows

        /// <summary>
        /// Readies Table for GetNextRow and returns false for a table GetData does not read. For
        /// ledger mutations it opens swLM as &lt;FileNameCSV&gt;.csv in the temp folder, named from
        /// the progress grid's current row (the table being exported), with the dtBaseLM header.
        /// </summary>
        public bool InitTable(Tables Table)
        {
            // Only these thirteen tables have a reader in GetData; any other value returns false
            // before any state is touched.
            switch (Table)
            {
                case Tables.Ledger:
                case Tables.Journal:
                case Tables.Customer:
                case Tables.Supplier:
                case Tables.LedgerMutation:
                case Tables.CostCenter:
                case Tables.CostType:
                case Tables.VATcode:
                case Tables.User:
                case Tables.UserGroup:
                case Tables.UserGroupUser:
                case Tables.AccountsPayable:
                case Tables.AccountsReceivable:
                    break;
                default:
                    return false;
            }
            // Resets the cursor, counters and timing so each table starts from scratch, even on a
            // reused instance. CurrentDate at MinValue is what makes GetLedgerMutationList begin
            // at StartDate.
            CurrentTable = Table;
            EOF = false;
            dtData = null;
            CurrentRow = 0;
            CurrentDate = DateTime.MinValue;
            ProgressInterval = 1;
            GrossTotalLineItems = 0;
            NettTotalLineItems = 0;
            tsDuration = TimeSpan.Zero;

            if (Table == Tables.LedgerMutation)
            {
                string FileName;
                try
                {
                    // The CSV name comes from the grid. If the grid has no value, the method
                    // returns false after the reset above, with no file opened.
                    FileName = Global.ApplicationDataFolderTemp + "\\" + smProgress.GetValue("FileNameCSV").ToString() + ".csv";
                }
                catch
                {
                    return false;
                }
                // File.Create overwrites an earlier file of the same name. The header is each
                // dtBaseLM column name in double quotes, joined by semicolons, in the same order
                // WriteLedgerMutation writes the values.
                swLM = new StreamWriter(File.Create(FileName), System.Text.Encoding.Default);
                string sHeader = "";
                foreach (DataColumn dc in dtBaseLM.Columns)
                {
                    if (sHeader != "")
                    {
                        sHeader += ";";
                    }
                    sHeader += "\"" + dc.ColumnName + "\"";
                }
                swLM.WriteLine(sHeader);
            }
            return true;
        }

        /// <summary>
        /// Returns the next row as a one-element array, or null once the table is finished. For
        /// every table except ledger mutations, the row passes through CorrectRow, which edits it
        /// in place inside dtData.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            if (dtData == null || CurrentRow >= dtData.Rows.Count)
            {
                if (EOF)
                {
                    return null;
                }
                // Fetches until a batch has rows. A null or empty batch without EOF is passed
                // over; this is how ledger mutation days move on, because their lines go straight
                // to the CSV and the returned table stays empty. Once EOF is set, an empty result
                // ends the table with null.
                do
                {
                    dtData = GetData();
                    if (EOF)
                    {
                        if (dtData == null || dtData.Rows.Count == 0)
                        {
                            return null;
                        }
                    }
                }
                while (dtData == null || dtData.Rows.Count == 0);

                CurrentRow = 0;
            }
            // Refreshes the bar every ProgressInterval rows, counting from 0; with an interval of
            // 250, rows 0, 250, 500 and so on update it.
            if (CurrentRow % ProgressInterval == 0)
            {
                ShowProgress(dtData.Rows.Count, CurrentRow);
            }

            DataRow drRow = null;
            if (CurrentTable == Tables.LedgerMutation)
            {
                drRow = dtData.Rows[CurrentRow];
            }
            else
            {
                drRow = CorrectRow(dtData.Rows[CurrentRow]);
            }
            CurrentRow++;

            return (new DataRow[] { drRow });
        }

        /// <summary>
        /// Runs the reader for CurrentTable; each reader decides EOF. The two dimension tables read
        /// whichever dimension Global.SAPDimension1 or SAPDimension2 selects, cast to enmDimension.
        /// </summary>
        private DataTable GetData()
        {
            ShowProgress("Retrieving data from SAP...", 0, 0);

            DataTable dt = null;
            switch (CurrentTable)
            {
                case Tables.Ledger:
                    dt = GetLedgerList();
                    break;
                case Tables.Journal:
                    dt = GetJournalList();
                    break;
                case Tables.Customer:
                    dt = GetCustomerList();
                    break;
                case Tables.Supplier:
                    dt = GetSupplierList();
                    break;
                case Tables.LedgerMutation:
                    dt = GetLedgerMutationList();
                    break;
                case Tables.CostCenter:
                    dt = GetDimensionList((enmDimension)Global.SAPDimension1);
                    break;
                case Tables.CostType:
                    dt = GetDimensionList((enmDimension)Global.SAPDimension2);
                    break;
                case Tables.VATcode:
                    dt = GetVATcodeList();
                    break;
                case Tables.User:
                    dt = GetUserList();
                    break;
                case Tables.UserGroup:
                    dt = GetUserGroupList();
                    break;
                case Tables.UserGroupUser:
                    dt = GetUserGroupUsersList();
                    break;
                case Tables.AccountsPayable:
                    dt = GetAccountsPayableList();
                    break;
                case Tables.AccountsReceivable:
                    dt = GetAccountsReceivableList();
                    break;
                default:
                    EOF = true;
                    return null;
            }

            // After a read, sets ProgressInterval for the batch and adds the grid's "Rows" value
            // to "Ready". "Rows" is set by the customer, supplier and ledger mutation readers;
            // with Ready 1200 and Rows 300, Ready becomes 1500. Any parse or grid error skips this
            // step.
            if (dt != null)
            {
                ProgressInterval = dt.Rows.Count / 40;
                if (ProgressInterval < 1)
                {
                    ProgressInterval = 1;
                }
                if (ProgressInterval > 500)
                {
                    ProgressInterval = 500;
                }

                ShowProgress("Saving data...", dt.Rows.Count, 0);
                try
                {
                    int Ready = 0;
                    int CurrentRow = 0;
                    Ready = int.Parse(smProgress.GetValue("Ready").ToString());
                    CurrentRow = int.Parse(smProgress.GetValue("Rows").ToString());
                    Ready = Ready + CurrentRow;
                    smProgress.SetValue("Ready", Ready);
                }
                catch { }
            }
            return dt;
        }

        /// <summary>
        /// Applies the table's cleanup to one row in place. Journals, users, user groups and group
        /// members have no cleanup and come back unchanged.
        /// </summary>
        private DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Tables.Ledger:
                    drRow = CorrectLedgerRow(drRow);
                    break;
                case Tables.Customer:
                    drRow = CorrectCustomerRow(drRow);
                    break;
                case Tables.Supplier:
                    drRow = CorrectSupplierRow(drRow);
                    break;
                case Tables.CostCenter:
                case Tables.CostType:
                    drRow = CorrectDimensionRow(drRow);
                    break;
                case Tables.LedgerMutation:
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;
                case Tables.VATcode:
                    drRow = CorrectVATCodeRow(drRow);
                    break;
                case Tables.AccountsPayable:
                case Tables.AccountsReceivable:
                    drRow = CorrectOpenAccountRow(drRow);
                    break;
            }
            return drRow;
        }

        #endregion

        #region GetRows - Journals

        /// <summary>
        /// Builds journal codes from document types. Each type that has a text in the logon
        /// language and a T003 row gets two codes for each account type flag set to "X":
        /// &lt;type&gt;-&lt;letter&gt;, with the type ID of that account kind, and
        /// &lt;type&gt;-&lt;letter&gt;b, with ID 1. The letters follow the mapping in
        /// SetPostingKeys. A type XY with only the customer and vendor flags gives XY-B (3), XY-Bb
        /// (1), XY-C (2) and XY-Cb (1). EOF is set first, so a failed read ends the table.
        /// </summary>
        private DataTable GetJournalList()
        {
            EOF = true;
            DataTable dtT = GetJournalT003T();
            DataTable dt = GetJournalT003();
            if (dtT == null || dt == null)
            {
                return null;
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dtT);
            ds.Tables.Add(dt);
            // The relation is created without constraints, so duplicate or unmatched codes do not
            // throw. T003 is the parent; a text with no T003 row gets no parent and is skipped.
            ds.Relations.Add("BLART", dt.Columns["BLART"], dtT.Columns["BLART"], false);

            DataTable dtJournal = new DataTable();
            dtJournal.Columns.Add("Code");
            dtJournal.Columns.Add("Name");
            dtJournal.Columns.Add("JournalTypeID");

            foreach (DataRow drT in dtT.Rows)
            {
                DataRow dr = drT.GetParentRow("BLART");
                if (dr != null)
                {
                    string Dtype = drT["BLART"].ToString();
                    string Dname = drT["LTEXT"].ToString();
                    if (dr["XKOAA"].ToString().ToUpper() == "X")
                    {
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-A", Dname + " (Assets)", 4));
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-Ab", Dname + " (Assets)", 1));
                    }
                    if (dr["XKOAD"].ToString().ToUpper() == "X")
                    {
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-B", Dname + " (Customer)", 3));
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-Bb", Dname + " (Customer)", 1));
                    }
                    if (dr["XKOAK"].ToString().ToUpper() == "X")
                    {
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-C", Dname + " (Vendor)", 2));
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-Cb", Dname + " (Vendor)", 1));
                    }
                    if (dr["XKOAM"].ToString().ToUpper() == "X")
                    {
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-D", Dname + " (Material)", 4));
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-Db", Dname + " (Material)", 1));
                    }
                    if (dr["XKOAS"].ToString().ToUpper() == "X")
                    {
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-E", Dname + " (G/L account)", 4));
                        dtJournal.Rows.Add(NewJournalRow(dtJournal, Dtype + "-Eb", Dname + " (G/L account)", 1));
                    }
                }
            }

            // Extra journal U4A with type 4. This is the journal code given to the opening balance
            // rows in GetLedgerMutationsBalance.
            DataRow drX = dtJournal.NewRow();
            drX["Code"] = "U4A";
            drX["Name"] = Global.TL("10133");
            drX["JournalTypeID"] = "4"; //4 = Other items

            dtJournal.Rows.Add(drX);

            return dtJournal;
        }

        /// <summary>
        /// Creates a detached row in dtJournal's layout; the caller adds it.
        /// </summary>
        private DataRow NewJournalRow(DataTable dtJournal, string Code, string Name, int Type)
        {
            DataRow drJournal = dtJournal.NewRow();
            drJournal["Code"] = Code;
            drJournal["Name"] = Name;
            drJournal["JournalTypeID"] = Type.ToString();
            return drJournal;
        }

        /// <summary>
        /// Document type texts (LTEXT) in the logon language, or null when no connection can be
        /// made.
        /// </summary>
        private DataTable GetJournalT003T()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10134", new string[] { ex.Message });
                return null;
            }

            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BLART"));
            fldt.Add(AddTableColumn("LTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T003T", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        /// <summary>
        /// The account type flags of every document type, or null when no connection can be made.
        /// </summary>
        private DataTable GetJournalT003()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10134", new string[] { ex.Message });
                return null;
            }

            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BLART"));
            fldt.Add(AddTableColumn("XKOAA"));
            fldt.Add(AddTableColumn("XKOAD"));
            fldt.Add(AddTableColumn("XKOAK"));
            fldt.Add(AddTableColumn("XKOAM"));
            fldt.Add(AddTableColumn("XKOAS"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T003", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        #endregion

        #region GetRows - Ledgers

        /// <summary>
        /// Joins three reads by account number: the company's accounts from SKB1, their names from
        /// SKAT and their balance sheet flag from SKA1. Name is empty when there is no text row.
        /// LedgerTypeID is "1" when XBILK is "X" and "2" otherwise, including when no SKA1 row
        /// matches. Returns null when any read fails to connect.
        /// </summary>
        private DataTable GetLedgerList()
        {
            EOF = true;
            DataTable dtIDs = GetLedgerIDs();
            DataTable dtText = GetLedgerText();
            DataTable dtType = GetLedgerType();
            if (dtIDs == null || dtText == null || dtType == null)
            {
                return null;
            }

            DataSet ds = new DataSet();
            ds.Tables.Add(dtIDs);
            ds.Tables.Add(dtText);
            ds.Tables.Add(dtType);
            // Both relations are created without constraints, so missing or repeated codes do not
            // throw. The account list is the child and looks up a text row and a type row as its
            // parents.
            ds.Relations.Add("LedgerCode1", dtText.Columns["Code"], dtIDs.Columns["Code"], false);
            ds.Relations.Add("LedgerCode2", dtType.Columns["Code"], dtIDs.Columns["Code"], false);

            foreach (DataRow dr in dtIDs.Rows)
            {
                dr["Name"] = "";
                DataRow drText = dr.GetParentRow("LedgerCode1");
                if (drText != null)
                {
                    dr["Name"] = drText["Name"];
                }

                dr["LedgerTypeID"] = "2"; //2=Debit
                DataRow drType = dr.GetParentRow("LedgerCode2");
                if (drType != null && drType["LedgerTypeID"].ToString().ToUpper() == "X")
                {
                    dr["LedgerTypeID"] = "1"; //1=Credit
                }
            }

            return dtIDs;
        }

        /// <summary>
        /// Account numbers of the company, with empty Name and LedgerTypeID columns that
        /// GetLedgerList fills in.
        /// </summary>
        private DataTable GetLedgerIDs()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10135", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("SAKNR"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "SKB1", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["SAKNR"].ColumnName = "Code";
            dt.Columns.Add("Name");
            dt.Columns.Add("LedgerTypeID");

            return dt;
        }

        /// <summary>
        /// Account names for the company's chart of accounts in the logon language, keyed by
        /// account number under the name Code.
        /// </summary>
        private DataTable GetLedgerText()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10136", new string[] { ex.Message });
                return null;
            }

            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("SAKNR"));
            fldt.Add(AddTableColumn("TXT50"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "KTOPL EQ '" + EscapeValue(AdminRekeningSchema) + "' AND SPRAS EQ '" + EscapeValue(LanguageCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "SKAT", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["SAKNR"].ColumnName = "Code";
            dt.Columns["TXT50"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Account type flag per account of the chart, read into LedgerTypeID as the raw XBILK
        /// value, which GetLedgerList turns into 1 or 2.
        /// </summary>
        private DataTable GetLedgerType()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10137", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("SAKNR"));
            fldt.Add(AddTableColumn("XBILK"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "KTOPL EQ '" + EscapeValue(AdminRekeningSchema) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "SKA1", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["SAKNR"].ColumnName = "Code";
            dt.Columns["XBILK"].ColumnName = "LedgerTypeID";

            return dt;
        }

        /// <summary>
        /// Strips leading zeros, so "0000400000" becomes "400000" and an all-zero code becomes
        /// empty. CorrectLedgerMutationRow applies the same rule to the codes in the mutation file.
        /// </summary>
        private DataRow CorrectLedgerRow(DataRow drRow)
        {
            drRow["Code"] = drRow["Code"].ToString().TrimStart('0');
            return drRow;
        }

        #endregion

        #region GetRows - Cusomters

        /// <summary>
        /// Two steps: the customer numbers assigned to the company come from KNB1, then their
        /// master data from KNA1 in batches of SAPStepInterval numbers OR-ed together, which keeps
        /// each WHERE clause short. Returns null when the company has no customers or the read fails.
        /// </summary>
        private DataTable GetCustomerList()
        {
            DataTable dt = null;

            EOF = true;
            ShowProgress("Collecting customers for selected company...", 0, 0);
            DataTable dtIDs = GetCustomerIds();
            if (dtIDs != null && dtIDs.Rows.Count > 0)
            {
                try
                {
                    // Puts the customer count in the grid's "Rows", which GetData then adds to
                    // "Ready".
                    smProgress.SetValue("Rows", dtIDs.Rows.Count);
                    System.Windows.Forms.Application.DoEvents();
                }
                catch { }
            }
            else
            {
                return null;
            }

            // One connection serves all batches and is closed after the loop.
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10138", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KUNNR"));
            fldt.Add(AddTableColumn("NAME1"));
            fldt.Add(AddTableColumn("ORT01"));
            fldt.Add(AddTableColumn("PSTLZ"));
            fldt.Add(AddTableColumn("STRAS"));
            fldt.Add(AddTableColumn("TELF1"));
            fldt.Add(AddTableColumn("TELFX"));

            // Steps through the IDs SAPStepInterval at a time; 250 IDs with an interval of 100
            // give three reads, for rows 0 to 99, 100 to 199 and 200 to 249.
            for (int i = 0; i < dtIDs.Rows.Count; i += Global.SAPStepInterval)
            {
                ShowProgress("Reading customer details...", dtIDs.Rows.Count, i);

                optt.Clear();
                for (int j = i; j < (i + Global.SAPStepInterval) && j < (dtIDs.Rows.Count); j++)
                {
                    // Each ID is its own option row, and every row after the first starts with "
                    // OR ", so the server joins them into KUNNR EQ 'a' OR KUNNR EQ 'b' and so on.
                    // optt is cleared first so no batch keeps the previous batch's conditions.
                    RFC_DB_OPT opt = new RFC_DB_OPT();
                    if (optt.Count > 0)
                    {
                        opt.Text = " OR ";
                    }
                    opt.Text = opt.Text + "KUNNR EQ '" + EscapeValue(dtIDs.Rows[j]["KUNNR"].ToString()) + "'";
                    optt.Add(opt);
                }

                TAB512Table tt = new TAB512Table();
                proxy.Rfc_Read_Table("", "", "KNA1", 0, 0, ref tt, ref fldt, ref optt);
                // The table is built on the first batch, once the read has filled the field
                // offsets in fldt; later batches append to it.
                if (dt == null)
                {
                    dt = CreateADOTableFromSAPFields(fldt);
                }
                for (int x = 0; x < tt.Count; x++)
                {
                    DataRow dr = dt.NewRow();
                    dr = SAPDataRowToADODataRow(dr, tt[x].Wa, fldt);
                    dt.Rows.Add(dr);
                }

            } //Loop

            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            // Renamed only after the loop, because SAPDataRowToADODataRow looks columns up by
            // their SAP field names. A customer in KNB1 with no KNA1 row is missing from the
            // result.
            dt.Columns["KUNNR"].ColumnName = "Code";
            dt.Columns["NAME1"].ColumnName = "Name";
            dt.Columns["ORT01"].ColumnName = "City";
            dt.Columns["PSTLZ"].ColumnName = "ZipCode";
            dt.Columns["STRAS"].ColumnName = "Address";
            dt.Columns["TELF1"].ColumnName = "Telephone";
            dt.Columns["TELFX"].ColumnName = "FaxNumber";

            return dt;
        }

        /// <summary>
        /// Customer numbers assigned to the company in KNB1, or null when no connection can be
        /// made.
        /// </summary>
        private DataTable GetCustomerIds()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10139", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KUNNR"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "KNB1", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        private DataRow CorrectCustomerRow(DataRow drRow)
        {
            drRow["Code"] = drRow["Code"].ToString().TrimStart('0');
            return drRow;
        }

        #endregion

        #region GetRows - Suppliers

        /// <summary>
        /// Same two-step read as GetCustomerList: supplier numbers come from LFB1 and their master
        /// data from LFA1 in batches of SAPStepInterval. Returns null when the company has no
        /// suppliers or no connection can be made.
        /// </summary>
        private DataTable GetSupplierList()
        {
            DataTable dt = null;

            EOF = true;
            ShowProgress("Collecting suppliers for selected company...", 0, 0);
            DataTable dtIDs = GetSupplierIds();
            if (dtIDs != null && dtIDs.Rows.Count > 0)
            {
                try
                {
                    // Puts the supplier count in "Rows", for GetData to add to "Ready".
                    smProgress.SetValue("Rows", dtIDs.Rows.Count);
                    System.Windows.Forms.Application.DoEvents();
                }
                catch { }
            }
            else
            {
                return null;
            }

            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10140", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("LIFNR"));
            fldt.Add(AddTableColumn("NAME1"));
            fldt.Add(AddTableColumn("ORT01"));
            fldt.Add(AddTableColumn("PSTLZ"));
            fldt.Add(AddTableColumn("STRAS"));

            // Batches and OR-joined option rows work as in GetCustomerList.
            for (int i = 0; i < dtIDs.Rows.Count; i += Global.SAPStepInterval)
            {
                ShowProgress("Reading supplier details...", dtIDs.Rows.Count, i);

                optt.Clear();
                for (int j = i; j < (i + Global.SAPStepInterval) && j < (dtIDs.Rows.Count); j++)
                {
                    RFC_DB_OPT opt = new RFC_DB_OPT();
                    if (optt.Count > 0)
                    {
                        opt.Text = " OR ";
                    }
                    opt.Text = opt.Text + "LIFNR EQ '" + EscapeValue(dtIDs.Rows[j]["LIFNR"].ToString()) + "'";
                    optt.Add(opt);
                }

                TAB512Table tt = new TAB512Table();
                proxy.Rfc_Read_Table("", "", "LFA1", 0, 0, ref tt, ref fldt, ref optt);
                if (dt == null)
                {
                    dt = CreateADOTableFromSAPFields(fldt);
                }
                for (int x = 0; x < tt.Count; x++)
                {
                    DataRow dr = dt.NewRow();
                    dr = SAPDataRowToADODataRow(dr, tt[x].Wa, fldt);
                    dt.Rows.Add(dr);
                }

            } //Loop

            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            // Renamed after the loop for the same reason as the customer columns.
            dt.Columns["LIFNR"].ColumnName = "Code";
            dt.Columns["NAME1"].ColumnName = "Name";
            dt.Columns["ORT01"].ColumnName = "City";
            dt.Columns["PSTLZ"].ColumnName = "ZipCode";
            dt.Columns["STRAS"].ColumnName = "Address";

            return dt;
        }

        /// <summary>
        /// Supplier numbers assigned to the company in LFB1, or null when no connection can be
        /// made.
        /// </summary>
        private DataTable GetSupplierIds()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10140", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("LIFNR"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "LFB1", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        private DataRow CorrectSupplierRow(DataRow drRow)
        {
            drRow["Code"] = drRow["Code"].ToString().TrimStart('0');
            return drRow;
        }

        #endregion

        #region GetRows - Dimensions

        /// <summary>
        /// Picks the reader for a dimension number. An unknown number returns null with EOF set, so
        /// the table ends with no rows.
        /// </summary>
        private DataTable GetDimensionList(enmDimension dim)
        {
            EOF = true;
            switch (dim)
            {
                case enmDimension.CostCenter:
                    return GetCostCenterList();
                case enmDimension.CostObject:
                    return GetCostObjectList();
                case enmDimension.ProfitCenter:
                    return GetProfitCenterList();
                case enmDimension.InternalOrder:
                    return GetInternalOrderList();
                case enmDimension.BusinessArea:
                    return GetBusinessAreaList();
                case enmDimension.Plant:
                    return GetPlantList();
                case enmDimension.WBSelement:
                    return GetWBSList();
                case enmDimension.NetworkNumber:
                    return GetNetwerkplanList();
                case enmDimension.CreditControlArea:
                    return GetCreditControlAreaList();
                case enmDimension.Company:
                    return GetCompanyList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Applies to every dimension kind, so plant, order and area codes lose their leading zeros
        /// too.
        /// </summary>
        private DataRow CorrectDimensionRow(DataRow drRow)
        {
            drRow["Code"] = drRow["Code"].ToString().TrimStart('0');
            return drRow;
        }

        /// <summary>
        /// Display name of the first dimension from dtDimensions, or empty when
        /// Global.SAPDimension1 is not one of its numbers.
        /// </summary>
        public string Dimension1
        {
            get
            {
                return GetDimensionName(Global.SAPDimension1);
            }
        }

        public string Dimension2
        {
            get
            {
                return GetDimensionName(Global.SAPDimension2);
            }
        }

        /// <summary>
        /// Compares as text because Nr is an Int32 column; for dimension 5, both sides read "5".
        /// </summary>
        private string GetDimensionName(int DimensionNr)
        {
            foreach (DataRow dr in dtDimensions.Rows)
            {
                if (dr["Nr"].ToString() == DimensionNr.ToString())
                {
                    return dr["Name"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Cost center texts of the company's controlling area in the logon language, limited to
        /// one fixed DATBI value.
        /// </summary>
        private DataTable GetCostCenterList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10141", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KOSTL"));
            fldt.Add(AddTableColumn("LTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "KOKRS EQ '" + EscapeValue(AdminAreaCode) + "' AND SPRAS EQ '" + EscapeValue(LanguageCode) + "' AND DATBI EQ '99991231'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "CSKT", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["KOSTL"].ColumnName = "Code";
            dt.Columns["LTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Cost object texts in the logon language with the same DATBI filter. There is no company
        /// or area condition, so objects of all companies are listed.
        /// </summary>
        private DataTable GetCostObjectList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10141", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KSTRG"));
            fldt.Add(AddTableColumn("KTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "' AND DATBI EQ '99991231'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "CKPHT", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["KSTRG"].ColumnName = "Code";
            dt.Columns["KTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Profit center texts in the logon language with the same DATBI filter, likewise not
        /// limited to the company.
        /// </summary>
        private DataTable GetProfitCenterList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10142", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("PRCTR"));
            fldt.Add(AddTableColumn("LTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "' AND DATBI EQ '99991231'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "CEPCT", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["PRCTR"].ColumnName = "Code";
            dt.Columns["LTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// The option row carries no text, so no condition limits the read of AUFK.
        /// </summary>
        private DataTable GetInternalOrderList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10143", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("AUFNR"));
            fldt.Add(AddTableColumn("KTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "AUFK", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["AUFNR"].ColumnName = "Code";
            dt.Columns["KTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Business area texts in the logon language.
        /// </summary>
        private DataTable GetBusinessAreaList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10144", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("GSBER"));
            fldt.Add(AddTableColumn("GTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "TGSBT", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["GSBER"].ColumnName = "Code";
            dt.Columns["GTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Plants with their names; the option row carries no text, so no company condition is
        /// given.
        /// </summary>
        private DataTable GetPlantList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10145", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("WERKS"));
            fldt.Add(AddTableColumn("NAME1"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T001W", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["WERKS"].ColumnName = "Code";
            dt.Columns["NAME1"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// WBS elements by PSPNR with their POST1 description, read with no condition;
        /// CorrectDimensionRow strips the leading zeros of the number.
        /// </summary>
        private DataTable GetWBSList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10146", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("PSPNR"));
            fldt.Add(AddTableColumn("POST1"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "PRPS", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["PSPNR"].ColumnName = "Code";
            dt.Columns["POST1"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Reads AUFK like GetInternalOrderList, but limited to the company and one order category
        /// (AUTYP).
        /// </summary>
        private DataTable GetNetwerkplanList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10147", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("AUFNR"));
            fldt.Add(AddTableColumn("KTEXT"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND AUTYP EQ '20'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "AUFK", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["AUFNR"].ColumnName = "Code";
            dt.Columns["KTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Credit control area texts in the logon language.
        /// </summary>
        private DataTable GetCreditControlAreaList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10148", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KKBER"));
            fldt.Add(AddTableColumn("KKBTX"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T014T", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();
            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["KKBER"].ColumnName = "Code";
            dt.Columns["KKBTX"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// Reuses the company list, so every company code of the client becomes a code, not only
        /// the one chosen in LogOn. The names carry the city suffix, and the City and DbName
        /// columns come along.
        /// </summary>
        private DataTable GetCompanyList()
        {
            EOF = true;
            DataTable dt = GetAdministrationList();
            if (dt != null && dt.Columns.Contains("AdminNr"))
            {
                dt.Columns["AdminNr"].ColumnName = "Code";
            }
            return dt;
        }

        #endregion

        #region GetRows - VATcodes

        /// <summary>
        /// Tax code texts of the company's tax procedure in the logon language. Percentage is added
        /// empty, and CorrectVATCodeRow sets it to "0" on every row because no rate is read.
        /// </summary>
        private DataTable GetVATcodeList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10149", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("MWSKZ"));
            fldt.Add(AddTableColumn("TEXT1"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "SPRAS EQ '" + EscapeValue(LanguageCode) + "' AND KALSM EQ '" + EscapeValue(AdminVATprocedure) + "'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "T007S", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["MWSKZ"].ColumnName = "Code";
            dt.Columns["TEXT1"].ColumnName = "Name";
            dt.Columns.Add("Percentage");
            return dt;
        }

        private DataRow CorrectVATCodeRow(DataRow drRow)
        {
            drRow["Percentage"] = "0";

            return drRow;
        }
        #endregion

        #region GetRows - Users and Groups

        /// <summary>
        /// Users from USR21 with their person number, named through a lookup by person number in
        /// ADRP. A user with no name found keeps an empty Name. The person number column is dropped
        /// before returning, and if either read fails to connect the result is null.
        /// </summary>
        private DataTable GetUserList()
        {
            EOF = true;
            DataTable dtUsers = GetUserCodes();
            if (dtUsers == null)
            {
                return null;
            }
            dtUsers.Columns.Add("Name");

            Hashtable htNames = GetUserNames();
            if (htNames == null)
            {
                return null;
            }
            foreach (DataRow dr in dtUsers.Rows)
            {
                if (htNames.ContainsKey(dr["PERSNUMBER"].ToString()))
                {
                    dr["Name"] = htNames[dr["PERSNUMBER"].ToString()].ToString();
                }
            }

            dtUsers.Columns["BNAME"].ColumnName = "Code";
            dtUsers.Columns.Remove("PERSNUMBER");
            return dtUsers;
        }

        /// <summary>
        /// User names (BNAME) with their person number from USR21, or null when no connection can
        /// be made.
        /// </summary>
        private DataTable GetUserCodes()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10150", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BNAME"));
            fldt.Add(AddTableColumn("PERSNUMBER"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "USR21", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        /// <summary>
        /// Map from person number to full name, read from ADRP, or null when no connection can be
        /// made.
        /// </summary>
        private Hashtable GetUserNames()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10151", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("PERSNUMBER"));
            fldt.Add(AddTableColumn("NAME_TEXT"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "ADRP", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            Hashtable ht = new Hashtable();
            foreach (DataRow dr in dt.Rows)
            {
                // A person with several address versions keeps the name of the first.
                if (!ht.ContainsKey(dr["PERSNUMBER"].ToString()))
                {
                    ht.Add(dr["PERSNUMBER"].ToString(), dr["NAME_TEXT"].ToString());
                }
            }
            return ht;
        }

        /// <summary>
        /// User profile names and texts from USR11 in the logon language.
        /// </summary>
        private DataTable GetUserGroupList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10152", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "LANGU EQ '" + EscapeValue(LanguageCode) + "'";
            optt.Add(opt);
            fldt.Add(AddTableColumn("PROFN"));
            fldt.Add(AddTableColumn("PTEXT"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "USR11", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["PROFN"].ColumnName = "Code";
            dt.Columns["PTEXT"].ColumnName = "Name";

            return dt;
        }

        /// <summary>
        /// User names with their PROFS field from USR04; PROFS is passed through as read, under the
        /// column name Name.
        /// </summary>
        private DataTable GetUserGroupUsersList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10153", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BNAME"));
            fldt.Add(AddTableColumn("PROFS"));
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "USR04", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            dt.Columns["BNAME"].ColumnName = "Code";
            dt.Columns["PROFS"].ColumnName = "Name";

            return dt;
        }

        #endregion

        #region GetRows - LedgerMutations

        /// <summary>
        /// Reads one posting date per call and writes its lines to the CSV. On the first call
        /// CurrentDate becomes StartDate; if FinancialPeriodFrom is 0, it moves back one day and
        /// the opening balance is produced instead, so the next call adds a day and lands on
        /// StartDate. After EndDate it sets EOF and closes and encrypts the files. For each day it
        /// reads the BKPF headers, groups their numbers into ranges, reads BSEG per range and keeps
        /// only the lines whose document is among that day's headers.
        /// </summary>
        private DataTable GetLedgerMutationList()
        {
            //Current date
            if (CurrentDate == DateTime.MinValue)
            {
                CurrentDate = StartDate;
                if (FinancialPeriodFrom == 0)
                {
                    CurrentDate = CurrentDate.AddDays(-1);
                    return GetLedgerMutationsBalance();
                }
            }
            else
            {
                CurrentDate = CurrentDate.AddDays(1);
            }

            ShowProgress("Reading document numbers...", 0, 0);

            // Keeps the walk from starting before StartDate.
            if (CurrentDate < StartDate)
            {
                CurrentDate = StartDate;
            }
            // Past EndDate the walk ends: the three writers are closed and their CSVs encrypted.
            // StreamWriterClose does nothing for a writer that was never opened.
            if (CurrentDate > EndDate)
            {
                EOF = true;
                StreamWriterClose(ref swLM);
                StreamWriterClose(ref swCM);
                StreamWriterClose(ref swSM);
                return null;
            }

            DataTable dtIDs = GetLedgerMutationIds();
            // A day without documents returns null, and GetNextRow then asks for the next day.
            if (dtIDs == null || dtIDs.Rows.Count == 0)
            {
                return null;
            }

            // The day's document numbers. A number range can take in documents posted on other
            // days; BSEG lines of those are dropped by testing this set.
            Hashtable htBELNR = new Hashtable();
            // Sorted as text. With numbers of equal width, as in the example below, text order is
            // numeric order, which the range building relies on.
            dtIDs.DefaultView.Sort = "BELNR";
            DataTable dtBELNR = new DataTable();
            dtBELNR.Columns.Add("First");
            dtBELNR.Columns.Add("Last");
            int i = 0;
            string First, Last;
            while (i < dtIDs.DefaultView.Count)
            {
                First = dtIDs.DefaultView[i]["BELNR"].ToString();
                Last = First;
                // Below 10, numbers sharing their first SAPDocumentRangePrecision characters form
                // one range. With precision 6, the sorted numbers 0114002461, 0114002470,
                // 0114009999 and 0115000001 give the range 0114002461 to 0114009999, then a range
                // holding 0115000001 alone. At 0 every number matches, so the day becomes one
                // range.
                if (Global.SAPDocumentRangePrecision < 10)
                {
                    //Example: BELNR = 0114002461
                    while (i < dtIDs.DefaultView.Count && dtIDs.DefaultView[i]["BELNR"].ToString().StartsWith(First.Substring(0, Global.SAPDocumentRangePrecision)))
                    {
                        string BELNR = dtIDs.DefaultView[i]["BELNR"].ToString();
                        if (!htBELNR.ContainsKey(BELNR))
                        {
                            htBELNR.Add(BELNR, "");
                        }
                        Last = BELNR;
                        i++;
                    } //while
                }
                else
                { //Exact match
                    // Start marks where the range began, so the catch can tell whether any number
                    // was taken.
                    int Start = i;
                    try
                    {
                        // With precision 10 or more, a range is a run of consecutive numbers, for
                        // example 100, 101, 102, with a gap starting a new range. A number that
                        // does not parse ends the range, and as the first of one it is a range of
                        // its own.
                        long BELNR = long.Parse(dtIDs.DefaultView[i]["BELNR"].ToString()) - 1;
                        while (i < dtIDs.DefaultView.Count && long.Parse(dtIDs.DefaultView[i]["BELNR"].ToString()) == BELNR + 1)
                        {
                            BELNR = long.Parse(dtIDs.DefaultView[i]["BELNR"].ToString());
                            string strBELNR = dtIDs.DefaultView[i]["BELNR"].ToString();
                            if (!htBELNR.ContainsKey(strBELNR))
                            {
                                htBELNR.Add(strBELNR, "");
                            }
                            Last = strBELNR;
                            i++;
                        } //while
                    }
                    catch //Indien er geen documenten zijn
                    {
                        // When the very first number fails to parse, it is recorded alone and
                        // skipped, so the outer loop still moves on. Setting htBELNR through its
                        // indexer adds the key if it is missing.
                        if (i == Start)
                        {
                            htBELNR[First] = "";
                            i++;
                        }
                    }
                }
                // One row per range, with First and Last as inclusive bounds for the BSEG
                // condition.
                DataRow dr = dtBELNR.NewRow();
                dr["First"] = First;
                dr["Last"] = Last;
                dtBELNR.Rows.Add(dr);
            } //while


            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10154", new string[] { ex.Message });
                return null;
            }
            // Line item fields read from BSEG. The last two are the BSEG fields of the two chosen
            // dimensions; one that equals a field already listed, such as GSBER, becomes a single
            // column.
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("HKONT"));
            fldt.Add(AddTableColumn("BELNR"));
            fldt.Add(AddTableColumn("AUGBL")); //Belegnummer ausgleichender Buchung	
            fldt.Add(AddTableColumn("GSBER")); //Business Area	
            fldt.Add(AddTableColumn("SGTXT")); //Item Text	
            fldt.Add(AddTableColumn("DMBTR")); //AmountInLocalCurrency	
            fldt.Add(AddTableColumn("SHKZG")); //InvertedSignSign for debit/credit	
            fldt.Add(AddTableColumn("LIFNR")); //AccountNumberOfSupplier
            fldt.Add(AddTableColumn("KUNNR")); //AccountNumberOfCustomer	
            fldt.Add(AddTableColumn("MWSKZ")); //TaxOnSales/PurchasesCode	
            fldt.Add(AddTableColumn("MWSTS")); // Tax Amount - Local Currency
            fldt.Add(AddTableColumn("GJAHR")); //FiscalYear	
            fldt.Add(AddTableColumn("BSCHL")); //PostingKey	
            fldt.Add(AddTableColumn("PSWSL")); //CurrencyKey	
            fldt.Add(AddTableColumn("XNEGP"));
            #region DimensionCode
            fldt.Add(AddTableColumn(GetLedgerMutationDimensionColumnName(Global.SAPDimension1)));
            fldt.Add(AddTableColumn(GetLedgerMutationDimensionColumnName(Global.SAPDimension2)));
            #endregion

            // Holds the output layout and a constraint-free relation from each header in dtIDs to
            // its lines by document number. Through this relation each line takes its header
            // fields.
            DataTable dt = CreateDataTableTotal();
            dt = RenameColumnsDataTableTotal(dt);

            DataSet ds = new DataSet();
            ds.Tables.Add(dtIDs);
            ds.Tables.Add(dt);
            ds.Relations.Add("DocumentNo", dtIDs.Columns["BELNR"], dt.Columns["JournalEntryNumber"], false);

            #region Proxy

            // Counters for this day only. tsStart keeps tsDuration as it was, so the TOTAL line
            // shows only this day's BSEG time.
            int GrossTotal = 0;
            int NettTotal = 0;
            TimeSpan tsStart = new TimeSpan(tsDuration.Ticks);
            for (i = 0; i < dtBELNR.Rows.Count; i++)
            {
                int NettRows = 0;
                optt.Clear();
                // The conditions are spread over several option rows that the server joins into
                // one WHERE clause; every row except the last ends in AND. For one range it reads
                // as BUKRS EQ 'c' AND BELNR GE 'first' AND BELNR LE 'last' AND GJAHR EQ 'year' AND
                // UMSKZ NE 'R' AND UMSKZ NE 'F' AND XSKST EQ '' and so on.
                RFC_DB_OPT opt = new RFC_DB_OPT();
                opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND ";
                optt.Add(opt);
                RFC_DB_OPT opt2 = new RFC_DB_OPT();
                opt2.Text = "BELNR GE '" + EscapeValue(dtBELNR.Rows[i]["First"].ToString())
                                   + "' AND BELNR LE '" + EscapeValue(dtBELNR.Rows[i]["Last"].ToString())
                                   + "' AND ";
                optt.Add(opt2);
                RFC_DB_OPT opt3 = new RFC_DB_OPT();
                opt3.Text = "GJAHR EQ '" + FinancialYearFrom.ToString() + "' AND ";
                optt.Add(opt3);
                // The UMSKZ values to exclude are R and F when the default box is checked.
                // Otherwise they come from the dialog's text split on commas without trimming:
                // "A,W" excludes A and W, while "A, W" excludes A and " W".
                string[] UMSKZ = { "R", "F" }; //Niet de reden van factuur.
                if (!Global.SAPExcludeDefaultUMSKZ)
                {
                    UMSKZ = Global.SAPExcludeUMSKZ.Split(','); 
                }
                if (UMSKZ.GetUpperBound(0) >= 0)
                {
                    RFC_DB_OPT opt4 = new RFC_DB_OPT();
                    foreach (string sz in UMSKZ)
                    {
                        opt4.Text = opt4.Text + string.Format("UMSKZ NE '{0}' AND ", EscapeValue(sz));
                    }
                    optt.Add(opt4);
                }
                RFC_DB_OPT opt5 = new RFC_DB_OPT();
                // Closing row, without a trailing AND.
                opt5.Text = "XSKST EQ '' AND XSAUF EQ '' AND XSPRO EQ '' AND XSERG EQ '' "; //Just in case (Boekingen voor 2000)
                optt.Add(opt5);

                // Only the BSEG read itself is timed and added to tsDuration.
                DateTime dtStart = new DateTime();
                dtStart = DateTime.Now;
                TimeSpan tsEnd1 = new TimeSpan(dtStart.Ticks);
                TAB512Table tt = new TAB512Table();
                proxy.Rfc_Read_Table("", "", "BSEG", 0, 0, ref tt, ref fldt, ref optt);
                dtStart = DateTime.Now;
                TimeSpan tsEnd2 = new TimeSpan(dtStart.Ticks);
                tsDuration = tsDuration + (tsEnd2 - tsEnd1);
                DataTable dtMutation = SAPTableToADOTable(tt, fldt);
                // A single detached row is reused for every kept line of this range. Each line
                // overwrites its fields, is corrected, written to the CSV and, with DownloadSub,
                // to the customer or supplier file, and is then overwritten by the next line. The
                // row is never added to dt.
                DataRow dtTotalMutation = dt.NewRow();
                GrossTotal = GrossTotal + dtMutation.Rows.Count;
                GrossTotalLineItems = GrossTotalLineItems + dtMutation.Rows.Count;
                foreach (DataRow dr in dtMutation.Rows)
                {

                    string DocNo = dr["BELNR"].ToString();
                    // Drops lines whose document was not posted on this day or was excluded by the
                    // BKPF conditions.
                    if (htBELNR.ContainsKey(DocNo))
                    {
                        NettRows++;
                        NettTotal++;
                        NettTotalLineItems++;
                        
                        dtTotalMutation["JournalEntryNumber"] = DocNo;
                        dtTotalMutation["FinancialYear"] = dr["GJAHR"];
                        dtTotalMutation["LedgerCode"] = dr["HKONT"];
                        dtTotalMutation["Description"] = dr["SGTXT"];
                        dtTotalMutation["Amount"] = dr["DMBTR"];
                        dtTotalMutation["Sign"] = dr["SHKZG"];
                        dtTotalMutation["SupplierCode"] = dr["LIFNR"];
                        dtTotalMutation["CustomerCode"] = dr["KUNNR"];
                        dtTotalMutation["VATCode"] = dr["MWSKZ"];
                        dtTotalMutation["VATAmount"] = dr["MWSTS"];
                        #region DimensionCode
                        dtTotalMutation["CostCenterCode"] = dr[GetLedgerMutationDimensionColumnName(Global.SAPDimension1)];
                        dtTotalMutation["CostTypeCode"] = dr[GetLedgerMutationDimensionColumnName(Global.SAPDimension2)];
                        #endregion
                        dtTotalMutation["AUGBL"] = dr["AUGBL"];
                        dtTotalMutation["GSBER"] = dr["GSBER"];
                        dtTotalMutation["BSCHL"] = dr["BSCHL"];
                        dtTotalMutation["PSWSL"] = dr["PSWSL"];
                        dtTotalMutation["XNEGP"] = dr["XNEGP"];
                        
                        // Header with the same document number from dtIDs, supplying the journal
                        // type, dates, period, user and reference.
                        DataRow drParent = dtTotalMutation.GetParentRow("DocumentNo");
                        dtTotalMutation["JournalCode"] = drParent["BLART"];
                        dtTotalMutation["Date"] = drParent["CPUDT"];
                        dtTotalMutation["EffectiveDate"] = drParent["BUDAT"];
                        dtTotalMutation["InvoiceDate"] = drParent["BLDAT"];
                        dtTotalMutation["FinancialPeriod"] = drParent["MONAT"];
                        dtTotalMutation["EmployeeCode"] = drParent["USNAM"];
                        dtTotalMutation["Reference"] = drParent["XBLNR"];

                        // Correction runs before writing, so the file gets the derived journal
                        // code, amounts and converted dates. SubAdministrationWriteMutation runs
                        // after the ledger line is written, so its changes to the row do not reach
                        // the ledger CSV.
                        dtTotalMutation = CorrectLedgerMutationRow(dtTotalMutation);

                        WriteLedgerMutation(dtTotalMutation);
                        if (DownloadSub)
                        {
                            SubAdministrationWriteMutation(dtTotalMutation);
                        }
                    } //if
                } //foreach
                // One timing line per range, named BSEG plus the range index, with the read and
                // kept counts and the range bounds.
                WriteTimeStamp("BSEG" + i.ToString() + "", dtMutation.Rows.Count, NettRows, (tsEnd2 - tsEnd1), dtBELNR.Rows[i]["First"].ToString() + "-" + dtBELNR.Rows[i]["Last"].ToString());

                // Overall rate: 3,000 kept items in 12 seconds of BSEG time give 250 per second.
                // The bar and "Rows" are updated only once some BSEG time has been measured.
                long Rate = 0;
                if (tsDuration.TotalSeconds > 0)
                {
                    Rate = System.Convert.ToInt32(NettTotalLineItems / tsDuration.TotalSeconds);
                    ShowProgress("Reading journal entries. (" + Rate.ToString() + " line items per second)", dtBELNR.Rows.Count, i);
                    try
                    {
                        smProgress.SetValue("Rows", NettTotal);
                    }
                    catch { }
                }
            } //for

            // Day summary: this day's read and kept counts and BSEG time plus the running total of
            // kept items, followed by a separator line in the log.
            WriteTimeStamp("TOTAL", GrossTotal, NettTotal, (tsDuration - tsStart), "Entries:" + NettTotal.ToString() + " (Total:" + NettTotalLineItems.ToString() + ")");
            Global.LogFileWrite("".PadLeft(115, '-'));
            ShowProgress("Reading journal entries.", dtIDs.Rows.Count, dtIDs.Rows.Count);
            try
            {
                smProgress.SetValue("Rows", NettTotal);
            }
            catch { }
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            #endregion

            return dt;
        }

        /// <summary>
        /// Writes one CSV line with the row's values in dtBaseLM column order, each trimmed and in
        /// double quotes, joined by semicolons; a row lacking one of those columns would throw. In
        /// the layout's string columns, a double quote becomes a single quote, and this change is
        /// written back into the row. Deleted rows are skipped. swLM must be open, as InitTable
        /// leaves it.
        /// </summary>
        private void WriteLedgerMutation(DataRow drRow)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            if (drRow.RowState != DataRowState.Deleted)
            {
                foreach (DataColumn dc in dtBaseLM.Columns)
                {
                    if (i != 0)
                    {
                        sb.Append(";");
                    }

                    if (dc.DataType.FullName.ToLower() == "system.string")
                    {
                        drRow[dc.ColumnName] = drRow[dc.ColumnName].ToString().Replace("\"", "'");
                    }

                    sb.Append("\"" + drRow[dc.ColumnName].ToString().Trim() + "\"");
                    i++;
                }
                swLM.WriteLine(sb);
            }
        }

        /// <summary>
        /// Document headers of the company posted on CurrentDate, in FinancialYearFrom and within
        /// the period range. BSTAT is bounded by a fixed range; unless the default box is checked,
        /// the dialog's comma-separated values are also excluded one by one. TCODE excludes one
        /// transaction. The read is timed and logged as BKPF with its row count.
        /// </summary>
        private DataTable GetLedgerMutationIds()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10154", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("BELNR"));
            fldt.Add(AddTableColumn("BLART"));
            fldt.Add(AddTableColumn("BUDAT"));
            fldt.Add(AddTableColumn("BLDAT"));
            fldt.Add(AddTableColumn("CPUDT"));
            fldt.Add(AddTableColumn("GJAHR"));
            fldt.Add(AddTableColumn("MONAT"));
            fldt.Add(AddTableColumn("USNAM"));
            fldt.Add(AddTableColumn("XBLNR"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND BSTAT GE ' ' AND BSTAT LE 'z' AND ";
            optt.Add(opt);
            string[] BSTAT = { };
            if (!Global.SAPExcludeDefaultBSTAT)
            {
                BSTAT = Global.SAPExcludeBSTAT.Split(',');
            }
            if (BSTAT.GetUpperBound(0) >= 0)
            {
                RFC_DB_OPT opt2 = new RFC_DB_OPT();
                foreach (string sz in BSTAT)
                {
                    opt2.Text = opt2.Text + string.Format("BSTAT NE '{0}' AND ", EscapeValue(sz));
                }
                optt.Add(opt2);
            }

            RFC_DB_OPT opt3 = new RFC_DB_OPT();
            // Posting date in SAP's yyyyMMdd form; the periods are padded to two digits, so period
            // 3 is '03'.
            opt3.Text = "BUDAT EQ '" + CurrentDate.ToString("yyyyMMdd") + "' AND ";
            optt.Add(opt3);
            RFC_DB_OPT opt4 = new RFC_DB_OPT();
            opt4.Text = "GJAHR EQ '" + FinancialYearFrom.ToString() + "' AND MONAT GE '" + FinancialPeriodFrom.ToString().PadLeft(2, '0') + "' AND MONAT LE '" + FinancialPeriodTill.ToString().PadLeft(2, '0') + "' AND TCODE NE 'FBD1'";
            optt.Add(opt4);

            TimeSpan tsStart = new TimeSpan(DateTime.Now.Ticks);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "BKPF", 0, 0, ref tt, ref fldt, ref optt);
            TimeSpan tsEnd = new TimeSpan(DateTime.Now.Ticks);
            WriteTimeStamp("BKPF", tt.Count, tt.Count, tsEnd - tsStart, "");
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        /// <summary>
        /// Reads BSAK for suppliers and BSAD otherwise, for the company, the given clearing
        /// document, FinancialYearFrom and business area. Returns null when no connection can be
        /// made.
        /// </summary>
        private DataTable GetLedgerMutationSubItems(enmSubAdministration SubAdministration, string RELNR, string AUGBL, string GSBER)
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10155", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("AUGBL"));
            fldt.Add(AddTableColumn("GSBER"));
            fldt.Add(AddTableColumn("BELNR"));
            fldt.Add(AddTableColumn("DMBTR"));
            fldt.Add(AddTableColumn("XBLNR"));
            fldt.Add(AddTableColumn("SHKZG")); //Creditbetrag mit Minuszeichen	
            fldt.Add(AddTableColumn("PSWSL"));
            optt.Clear();
            RFC_DB_OPT opt = new RFC_DB_OPT();
            string SPAN_Table = "BSAD";
            if (SubAdministration == enmSubAdministration.Supplier)
            {
                SPAN_Table = "BSAK";
            }
            opt.Text = opt.Text + "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND AUGBL EQ '" + EscapeValue(AUGBL) + "' AND ";
            optt.Add(opt);
            RFC_DB_OPT opt2 = new RFC_DB_OPT();
            opt2.Text = "GJAHR EQ '" + FinancialYearFrom + "' AND GSBER EQ '" + EscapeValue(GSBER) + "' ";
            optt.Add(opt2);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", SPAN_Table, 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        /// <summary>
        /// Turns a raw line into output values in place and returns the same row. The journal code
        /// gets the posting key's account letter and, for a payment key, "b": type XY with a
        /// customer key gives XY-B. Amounts are recomputed unless FinancialPeriod is "0", the value
        /// set on opening balance rows, which bring their own amounts. Dates in yyyyMMdd form are
        /// converted, and codes lose their leading zeros.
        /// </summary>
        private DataRow CorrectLedgerMutationRow(DataRow drRow)
        {
            //JournalCode
            string PostingKey = drRow["BSCHL"].ToString();
            string JournalCode = drRow["JournalCode"].ToString();
            if (htPostingKey.ContainsKey(PostingKey))
            {
                JournalCode = JournalCode + "-" + htPostingKey[PostingKey].ToString();
            }

            if (htPostingKeyPayment.ContainsKey(PostingKey))
            {
                JournalCode = JournalCode + "b";
            }

            drRow["JournalCode"] = JournalCode;


            //Amount
            //Sign = "S" (Debit) of "H" (Credit)
            //XNEGP = X (Tekenomdraaien)
            if (drRow["FinancialPeriod"].ToString() != "0")
            {
                // The amount text is trimmed, its dots removed and the number divided by 100, so
                // "1234.50" becomes 123450 and then 1234.50. A trailing minus, as in "50.00-",
                // parses too. Text that does not parse leaves 0.
                decimal Amount;
                Amount = 0;
                try
                {
                    Amount = decimal.Parse(drRow["Amount"].ToString().Trim().Replace(".", "")) / 100;
                }
                catch { }
                decimal DebitAmount = 0;
                decimal CreditAmount = 0;
                // H lines are credits; all other lines are debits. XNEGP "X" moves the amount to
                // the other side with its sign reversed, so the net stays the same. 100 on an H
                // line gives credit 100, debit 0 and amount -100; with XNEGP it gives debit -100,
                // credit 0 and again amount -100.
                if (drRow["Sign"].ToString().ToUpper() == "H")
                {
                    //Credit
                    CreditAmount = Amount;
                    if (drRow["XNEGP"].ToString().ToUpper() == "X")
                    {
                        DebitAmount = CreditAmount * (-1);
                        CreditAmount = 0;
                    }
                }
                if (drRow["Sign"].ToString().ToUpper() != "H")
                {
                    //Debit
                    DebitAmount = Amount;
                    if (drRow["XNEGP"].ToString().ToUpper() == "X")
                    {
                        CreditAmount = DebitAmount * (-1);
                        DebitAmount = 0;
                    }
                }
                Amount = DebitAmount - CreditAmount;

                // The culture's comma separator is replaced so the file uses a dot, matching
                // DecimalSeparator.
                drRow["Amount"] = Amount.ToString().Replace(",", ".");
                drRow["DebitAmount"] = DebitAmount.ToString().Replace(",", ".");
                drRow["CreditAmount"] = CreditAmount.ToString().Replace(",", ".");


                //Vat Amount
                decimal VatAmount = 0;
                // The VAT amount is read the same way and negated once for XNEGP and once for H,
                // so the two cancel: 21 on an H line gives -21, and on an H line with XNEGP it
                // gives 21.
                try
                {
                    VatAmount = decimal.Parse(drRow["VATAmount"].ToString().Trim().Replace(".", "")) / 100;
                }
                catch { }
                if (drRow["XNEGP"].ToString().ToUpper() == "X")
                {
                    VatAmount = VatAmount * (-1);
                }
                if (drRow["Sign"].ToString().ToUpper() == "H")
                {
                    VatAmount = VatAmount * (-1);
                }
                drRow["VATAmount"] = VatAmount.ToString().Replace(",", ".");

                //ReductionAmount
                decimal ReductionAmount = 0;

                //NettAmount
                decimal NettAmount = Amount - VatAmount - ReductionAmount;
                drRow["NettAmount"] = NettAmount.ToString().Replace(",", ".");

            }
            //Invalid dates
            try
            {
                int y = int.Parse(drRow["EffectiveDate"].ToString().Substring(0, 4));
                int m = int.Parse(drRow["EffectiveDate"].ToString().Substring(4, 2));
                int d = int.Parse(drRow["EffectiveDate"].ToString().Substring(6, 2));
                DateTime dt = new DateTime(y, m, d);
                drRow["EffectiveDate"] = Global.DateToConnectorFormat(dt.ToShortDateString());
            }
            catch { }
            try
            {
                int y = int.Parse(drRow["Date"].ToString().Substring(0, 4));
                int m = int.Parse(drRow["Date"].ToString().Substring(4, 2));
                int d = int.Parse(drRow["Date"].ToString().Substring(6, 2));
                DateTime dt = new DateTime(y, m, d);
                drRow["Date"] = Global.DateToConnectorFormat(dt.ToShortDateString());
            }
            catch { }
            try
            {
                int y = int.Parse(drRow["InvoiceDate"].ToString().Substring(0, 4));
                int m = int.Parse(drRow["InvoiceDate"].ToString().Substring(4, 2));
                int d = int.Parse(drRow["InvoiceDate"].ToString().Substring(6, 2));
                DateTime dt = new DateTime(y, m, d);
                drRow["InvoiceDate"] = Global.DateToConnectorFormat(dt.ToShortDateString());
            }
            catch { }

            // Copies for the customer and supplier files: entry date, invoice number, total and
            // name take the date, document number, amount and description.
            drRow["EntryDate"] = drRow["Date"];
            drRow["InvoiceNumber"] = drRow["JournalEntryNumber"];
            drRow["TotalAmount"] = drRow["Amount"];

            drRow["Name"] = drRow["Description"];

            drRow["LedgerCode"] = drRow["LedgerCode"].ToString().TrimStart('0');
            drRow["CustomerCode"] = drRow["CustomerCode"].ToString().TrimStart('0');
            drRow["SupplierCode"] = drRow["SupplierCode"].ToString().TrimStart('0');
            drRow["CostCenterCode"] = drRow["CostCenterCode"].ToString().TrimStart('0');
            drRow["CostTypeCode"] = drRow["CostTypeCode"].ToString().TrimStart('0');

            return drRow;
        }

        /// <summary>
        /// BSEG field for a dimension number. Business area maps to GSBER, which is also read as a
        /// base field, and an unknown number gives an empty name.
        /// </summary>
        private string GetLedgerMutationDimensionColumnName(int pDimension)
        {
            string cDimension = "";
            switch ((enmDimension)pDimension)
            {
                case enmDimension.CostCenter:
                    cDimension = "KOSTL";
                    break;
                case enmDimension.CostObject:
                    cDimension = "KSTRG";
                    break;
                case enmDimension.ProfitCenter:
                    cDimension = "PRCTR";
                    break;
                case enmDimension.InternalOrder:
                    cDimension = "AUFNR";
                    break;
                case enmDimension.BusinessArea:
                    cDimension = "GSBER";
                    break;
                case enmDimension.Plant:
                    cDimension = "WERKS";
                    break;
                case enmDimension.WBSelement:
                    cDimension = "PROJK";
                    break;
                case enmDimension.NetworkNumber:
                    cDimension = "NPLNR";
                    break;
                case enmDimension.CreditControlArea:
                    cDimension = "KKBER";
                    break;
                case enmDimension.Company:
                    cDimension = "BUKRS";
                    break;
            }
            return cDimension;
        }

        /// <summary>
        /// Produces opening balance lines from GLT0 instead of reading a day. The balance date is
        /// Global.BeginBalansDate moved to FinancialYearFrom, keeping month and day; a leap day
        /// moves to the last day of February. HSLVT is summed per account over all its GLT0 rows,
        /// and each nonzero total is written as one line on journal U4A. The returned table has no
        /// rows, so GetNextRow moves on to StartDate.
        /// </summary>
        private DataTable GetLedgerMutationsBalance()
        {
            DateTime dt = Global.BeginBalansDate;
            dt = dt.AddYears(FinancialYearFrom - dt.Year);

            TimeSpan tsStart = new TimeSpan(DateTime.Now.Ticks);
            DataTable dtBalanceSheetLedgerItems = GetLedgerMutationsBalanceItems();
            if (dtBalanceSheetLedgerItems == null)
            {
                return null;
            }
            Hashtable htBalanceSheet = new Hashtable();
            foreach (DataRow dr in dtBalanceSheetLedgerItems.Rows)
            {
                string RACCT = dr["RACCT"].ToString();
                string HSLVT = dr["HSLVT"].ToString();
                // Dots and commas are removed before dividing by 100, so "1,234.50" and "1.234,50"
                // both become 1234.50, and "50.00-" becomes -50. Unlike CorrectLedgerMutationRow,
                // a value that does not parse throws out of this method.
                HSLVT = HSLVT.Replace(".", "");
                HSLVT = HSLVT.Replace(",", "");
                Decimal Amount = decimal.Parse(HSLVT) / 100;
                if (htBalanceSheet.ContainsKey(RACCT))
                {
                    Amount = (Decimal)htBalanceSheet[RACCT] + Amount;
                    htBalanceSheet[RACCT] = Amount; 
                }
                else
                {
                    htBalanceSheet.Add(RACCT, Amount);
                }
            }
            TimeSpan tsEnd = new TimeSpan(DateTime.Now.Ticks);
            tsDuration = tsDuration + (tsEnd - tsStart);

            DataTable dtTotal = CreateDataTableTotal();
            dtTotal = RenameColumnsDataTableTotal(dtTotal);
            int RowCount = 0;
            // Hashtable order is unspecified, so lines are written in no fixed account order.
            // Accounts whose rows sum to zero are skipped.
            foreach (object o in htBalanceSheet.Keys)
            {
                Decimal Amount = (Decimal)htBalanceSheet[o];
                if (Amount != 0)
                {
                    DataRow drTotal = dtTotal.NewRow();
                    drTotal["LedgerCode"] = o.ToString();
                    drTotal["JournalEntryNumber"] = "";
                    drTotal["JournalCode"] = "U4A";
                    drTotal["Date"] = Global.DateToConnectorFormat(dt.ToShortDateString());
                    drTotal["EffectiveDate"] = drTotal["Date"];
                    drTotal["SupplierCode"] = "";
                    drTotal["CustomerCode"] = "";
                    drTotal["CostCenterCode"] = "";
                    // When a dimension is the company, the company code fills it; other dimensions
                    // stay empty.
                    if (GetLedgerMutationDimensionColumnName(Global.SAPDimension1) == "BUKRS")
                    {
                        drTotal["CostCenterCode"] = AdminCode;
                    }
                    drTotal["CostTypeCode"] = "";
                    if (GetLedgerMutationDimensionColumnName(Global.SAPDimension2) == "BUKRS")
                    {
                        drTotal["CostTypeCode"] = AdminCode;
                    }
                    drTotal["FinancialYear"] = FinancialYearFrom;
                    drTotal["FinancialPeriod"] = "0";
                    drTotal["Amount"] = Amount.ToString().Replace(",", ".");
                    drTotal["DebitAmount"] = "0";
                    drTotal["CreditAmount"] = "0";
                    // A positive total is a debit. A negative total is a credit written as a
                    // positive number, while Amount keeps the sign: -250 gives CreditAmount 250
                    // and Amount -250.
                    if (Amount > 0)
                    {
                        drTotal["DebitAmount"] = Amount.ToString().Replace(",", ".");
                    }
                    else
                    {
                        Amount = Amount * (-1);
                        drTotal["CreditAmount"] = Amount.ToString().Replace(",", ".");
                    }
                    drTotal["Description"] = Global.TL("10156") + " " + Global.FinancialYearFrom;
                    drTotal["VATCode"] = "";
                    drTotal["VATAmount"] = "";
                    drTotal["EmployeeCode"] = "";

                    RowCount++;

                    // With FinancialPeriod "0", the correction leaves the amounts alone and still
                    // strips the account's leading zeros.
                    drTotal = CorrectLedgerMutationRow(drTotal);

                    WriteLedgerMutation(drTotal);
                }
            }

            // "Rows" and NettTotalLineItems take the written count; tsEnd minus tsStart covers the
            // GLT0 read and the summing.
            try
            {
                smProgress.SetValue("Rows", RowCount);
            }
            catch { }

            NettTotalLineItems = NettTotalLineItems + RowCount;
            WriteTimeStamp("GLT0", dtBalanceSheetLedgerItems.Rows.Count, RowCount, tsEnd - tsStart, "Entries:" + RowCount.ToString());
            Global.LogFileWrite("".PadLeft(115,'-'));

            return dtTotal;
        }

        /// <summary>
        /// Totals rows from GLT0 for the company and FinancialYearFrom in one fixed ledger (RLDNR),
        /// or null when no connection can be made.
        /// </summary>
        private DataTable GetLedgerMutationsBalanceItems()
        {
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10157", new string[] { ex.Message });
                return null;
            }

            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("RACCT"));
            fldt.Add(AddTableColumn("HSLVT"));
            fldt.Add(AddTableColumn("DRCRK"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND RYEAR EQ '" + FinancialYearFrom + "' AND RLDNR EQ '00'";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "GLT0", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);

            return dt;
        }

        #region SubAdministration

        /// <summary>
        /// Adds lines to the customer or supplier file for a ledger line with a customer (B) or
        /// supplier (C) posting key; other or unknown keys add nothing. A line whose document is
        /// not its own clearing document, including one with a blank AUGBL, is written as it is.
        /// For a clearing document, the items it cleared are read. Each one in the same currency
        /// whose number differs from the clearing number is written with its own amount, invoice
        /// number and the clearing number as reference; when none are found, the line itself is
        /// written.
        /// </summary>
        private void SubAdministrationWriteMutation(DataRow drMutation)
        {
            //We need the Open Items!
            string BSCHL = drMutation["BSCHL"].ToString();

            if (!htPostingKey.ContainsKey(BSCHL))
            {
                return;
            }
            string AUGBL = drMutation["AUGBL"].ToString();
            string GSBER = drMutation["GSBER"].ToString();

            //Search for SubAdministration
            enmSubAdministration SubAdministration = enmSubAdministration.Customer;
            if (htPostingKey[BSCHL].ToString() != "B" && htPostingKey[BSCHL].ToString() != "C")
            {
                return;
            }
            if (htPostingKey[BSCHL].ToString() == "C")
            {
                SubAdministration = enmSubAdministration.Supplier;
            }

            //Write lines to file
            if (drMutation["JournalEntryNumber"].ToString() != drMutation["AUGBL"].ToString())
            {
                SubAdministrationWriteLine(drMutation, SubAdministration);
            }
            else
            {
                string Code = drMutation["CustomerCode"].ToString();
                if (SubAdministration == enmSubAdministration.Supplier)
                {
                    Code = drMutation["SupplierCode"].ToString();
                }

                DataTable dt = GetLedgerMutationSubItems(SubAdministration, Code, AUGBL, GSBER);
                if (dt == null || dt.Rows.Count == 0)
                {
                    SubAdministrationWriteLine(drMutation, SubAdministration);
                }
                else
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (drMutation["PSWSL"].ToString() == dr["PSWSL"].ToString())
                        {
                            if (dr["AUGBL"].ToString() != dr["BELNR"].ToString())
                            {
                                // The item amount is taken as text, and an S item gets a leading
                                // minus: "500.00" becomes "-500.00". These changes stay on the
                                // shared row until the next line overwrites them.
                                drMutation["TotalAmount"] = dr["DMBTR"].ToString().Trim();
                                if (dr["SHKZG"].ToString().ToUpper() == "S")
                                {
                                    drMutation["TotalAmount"] = "-" + drMutation["TotalAmount"].ToString();
                                }
                                drMutation["InvoiceNumber"] = dr["BELNR"];
                                drMutation["Reference"] = dr["AUGBL"];

                                SubAdministrationWriteLine(drMutation, SubAdministration);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the file on its first line and writes a header from the row's own columns, in the
        /// same order as the values. Each value is quoted, with double quotes turned into single
        /// quotes, and is not trimmed.
        /// </summary>
        private void SubAdministrationWriteLine(DataRow drRow, enmSubAdministration SubAdministration)
        {
            if (GetStreamWriter(SubAdministration) == null)
            {
                CreateStreamWriter(SubAdministration);
                SubAdministrationWriteHeader(drRow, SubAdministration);
            }

            string sValues = "";
            foreach (DataColumn dc in drRow.Table.Columns)
            {
                if (sValues != "")
                {
                    sValues += ";";
                }
                try
                {
                    string sValue = drRow[dc].ToString().Replace("\"", "'");
                    sValues += "\"" + sValue + "\"";
                }
                catch { }
            }
            GetStreamWriter(SubAdministration).WriteLine(sValues);
        }

        /// <summary>
        /// Customer gives swCM; any other value gives swSM. The result is null until
        /// CreateStreamWriter opens the file.
        /// </summary>
        private StreamWriter GetStreamWriter(enmSubAdministration SubAdministration)
        {
            StreamWriter sw = null;

            if (SubAdministration == enmSubAdministration.Customer)
            {
                sw = swCM;
            }
            else
            {
                sw = swSM;
            }

            return sw;
        }

        /// <summary>
        /// Fixed names in the temp folder, so each run overwrites the previous file.
        /// </summary>
        private void CreateStreamWriter(enmSubAdministration SubAdministration)
        {
            string FileName = "";

            if (SubAdministration == enmSubAdministration.Customer)
            {
                FileName = Global.ApplicationDataFolderTemp +  "\\CustomerMutation.csv";
                swCM = new StreamWriter(File.Create(FileName), System.Text.Encoding.Default);
            }
            else
            {
                FileName = Global.ApplicationDataFolderTemp + "\\SupplierMutation.csv";
                swSM = new StreamWriter(File.Create(FileName), System.Text.Encoding.Default);
            }
        }

        /// <summary>
        /// Column names of the row's table, each quoted and joined by semicolons.
        /// </summary>
        private void SubAdministrationWriteHeader(DataRow drRow, enmSubAdministration SubAdministration)
        {
            string sValues = "";
            foreach (DataColumn dc in drRow.Table.Columns)
            {
                if (sValues != "")
                {
                    sValues += ";";
                }
                sValues += "\"" + dc.ColumnName + "\"";
            }
            GetStreamWriter(SubAdministration).WriteLine(sValues);
        }

        /// <summary>
        /// Takes the file name from the underlying FileStream before closing, then clears the
        /// caller's field through ref so a later call finds null, then encrypts the CSV. Any
        /// failure, including a null writer, is swallowed, and nothing further is closed or
        /// encrypted.
        /// </summary>
        private void StreamWriterClose(ref StreamWriter sw)
        {
            try
            {
                FileStream fs = (FileStream)sw.BaseStream;
                string FileName = fs.Name;
                sw.Close();
                sw = null;
                EncryptFile(FileName);
            }
            catch { }

        }

        /// <summary>
        /// Writes the encrypted copy under the same path with ".csv" replaced by ".aac", then
        /// deletes the plain CSV.
        /// </summary>
        private void EncryptFile(string FileName)
        {
            EncryptFile f = new EncryptFile();
            f.EncodeFile(FileName, FileName.Replace(".csv", ".aac"), "");

            File.Delete(FileName);
        }

        #endregion

        #region Acounts Payable & Receivable

        /// <summary>
        /// Supplier items of the company from BSIK with an empty UMSKS, renamed to the output
        /// names. OpenAmount and OpenAmountCurrency start empty, and CorrectOpenAccountRow fills
        /// them.
        /// </summary>
        private DataTable GetAccountsPayableList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10158", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("LIFNR"));
            fldt.Add(AddTableColumn("BELNR"));
            fldt.Add(AddTableColumn("BLDAT"));
            fldt.Add(AddTableColumn("DMBTR"));
            fldt.Add(AddTableColumn("XBLNR"));
            fldt.Add(AddTableColumn("MONAT"));
            fldt.Add(AddTableColumn("GJAHR"));
            fldt.Add(AddTableColumn("WAERS"));
            fldt.Add(AddTableColumn("WRBTR"));
            fldt.Add(AddTableColumn("SHKZG"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND UMSKS EQ ''";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "BSIK", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["LIFNR"].ColumnName = "SupplierCode";
            dt.Columns["GJAHR"].ColumnName = "FinancialYear";
            dt.Columns["MONAT"].ColumnName = "FinancialPeriod";
            dt.Columns["BELNR"].ColumnName = "InvoiceNumber";
            dt.Columns["BLDAT"].ColumnName = "InvoiceDate";
            dt.Columns["XBLNR"].ColumnName = "Description";
            dt.Columns["DMBTR"].ColumnName = "InvoiceAmount";
            dt.Columns["WAERS"].ColumnName = "CurrencyCode";
            dt.Columns["WRBTR"].ColumnName = "InvoiceAmountCurrency";
            dt.Columns.Add("OpenAmount");
            dt.Columns.Add("OpenAmountCurrency");

            return dt;
        }

        /// <summary>
        /// Same read for customers, from BSID, with the customer number renamed to CustomerCode.
        /// </summary>
        private DataTable GetAccountsReceivableList()
        {
            EOF = true;
            SAPProxyRFC_READ_TABLE proxy;
            try
            {
                proxy = new SAPProxyRFC_READ_TABLE();
                proxy.Connection = Connection.GetConnection(this.GetDestinationObject());
            }
            catch (Exception ex)
            {
                Global.MsgBox("10159", new string[] { ex.Message });
                return null;
            }
            RFC_DB_FLDTable fldt = new RFC_DB_FLDTable();
            RFC_DB_OPTTable optt = new RFC_DB_OPTTable();
            fldt.Add(AddTableColumn("KUNNR"));
            fldt.Add(AddTableColumn("BELNR"));
            fldt.Add(AddTableColumn("BLDAT"));
            fldt.Add(AddTableColumn("DMBTR"));
            fldt.Add(AddTableColumn("XBLNR"));
            fldt.Add(AddTableColumn("MONAT"));
            fldt.Add(AddTableColumn("GJAHR"));
            fldt.Add(AddTableColumn("WAERS"));
            fldt.Add(AddTableColumn("WRBTR"));
            fldt.Add(AddTableColumn("SHKZG"));
            RFC_DB_OPT opt = new RFC_DB_OPT();
            opt.Text = "BUKRS EQ '" + EscapeValue(AdminCode) + "' AND UMSKS EQ ''";
            optt.Add(opt);
            TAB512Table tt = new TAB512Table();
            proxy.Rfc_Read_Table("", "", "BSID", 0, 0, ref tt, ref fldt, ref optt);
            proxy.CommitWork();

            proxy.Dispose();
            proxy = null;

            DataTable dt = SAPTableToADOTable(tt, fldt);
            dt.Columns["KUNNR"].ColumnName = "CustomerCode";
            dt.Columns["GJAHR"].ColumnName = "FinancialYear";
            dt.Columns["MONAT"].ColumnName = "FinancialPeriod";
            dt.Columns["BELNR"].ColumnName = "InvoiceNumber";
            dt.Columns["BLDAT"].ColumnName = "InvoiceDate";
            dt.Columns["XBLNR"].ColumnName = "Description";
            dt.Columns["DMBTR"].ColumnName = "InvoiceAmount";
            dt.Columns["WAERS"].ColumnName = "CurrencyCode";
            dt.Columns["WRBTR"].ColumnName = "InvoiceAmountCurrency";
            dt.Columns.Add("OpenAmount");
            dt.Columns.Add("OpenAmountCurrency");

            return dt;
        }

        /// <summary>
        /// Used for both payable and receivable rows. Amounts stay text: they are trimmed, and an H
        /// row gets a leading minus on both, so "250.00" becomes "-250.00". The open amounts copy
        /// the invoice amounts, the invoice date is converted as in CorrectLedgerMutationRow, and
        /// whichever code column the table has loses its leading zeros.
        /// </summary>
        private DataRow CorrectOpenAccountRow(DataRow drRow)
        {
            drRow["InvoiceAmount"] = drRow["InvoiceAmount"].ToString().Trim();
            if (drRow["SHKZG"].ToString().ToUpper() == "H")
            {
                drRow["InvoiceAmount"] = "-" + drRow["InvoiceAmount"].ToString();
            }
            drRow["InvoiceAmountCurrency"] = drRow["InvoiceAmountCurrency"].ToString().Trim();
            if (drRow["SHKZG"].ToString().ToUpper() == "H")
            {
                drRow["InvoiceAmountCurrency"] = "-" + drRow["InvoiceAmountCurrency"].ToString();
            }

            //Invalid dates
            try
            {
                int y = int.Parse(drRow["InvoiceDate"].ToString().Substring(0, 4));
                int m = int.Parse(drRow["InvoiceDate"].ToString().Substring(4, 2));
                int d = int.Parse(drRow["InvoiceDate"].ToString().Substring(6, 2));
                DateTime dt = new DateTime(y, m, d);
                drRow["InvoiceDate"] = Global.DateToConnectorFormat(dt.ToShortDateString());
            }
            catch { }

            drRow["OpenAmount"] = drRow["InvoiceAmount"];
            drRow["OpenAmountCurrency"] = drRow["InvoiceAmountCurrency"];
            if (drRow.Table.Columns.Contains("CustomerCode"))
            {
                drRow["CustomerCode"] = drRow["CustomerCode"].ToString().TrimStart('0');
            }
            if (drRow.Table.Columns.Contains("SupplierCode"))
            {
                drRow["SupplierCode"] = drRow["SupplierCode"].ToString().TrimStart('0');
            }

            return drRow;
        }
        #endregion

        #endregion

        #region Tools

        //Literal value inside a where clause
        private string EscapeValue(string Value)
        {
            // Doubles single quotes so a value stays inside its quoted literal in a WHERE text:
            // AB'C becomes AB''C. Null becomes an empty string.
            if (Value == null)
            {
                return "";
            }
            return Value.Replace("'", "''");
        }

        //Convert to SAP table object
        private RFC_DB_FLD AddTableColumn(string Name)
        {
            // Only the name is set; the read fills in the offset and length.
            RFC_DB_FLD fld = new RFC_DB_FLD();
            fld.Fieldname = Name;
            return fld;
        }

        //Convert to ADO table
        private DataTable SAPTableToADOTable(TAB512Table SAPTable, RFC_DB_FLDTable Fields)
        {
            // Creates a table from the field list and fills it with every returned row.
            DataTable dt = null;
            dt = SAPTableToADOTable(dt, SAPTable, Fields);
            return dt;
        }

        /// <summary>
        /// Appends to dt, creating it from Fields first when it is null.
        /// </summary>
        private DataTable SAPTableToADOTable(DataTable dt, TAB512Table SAPTable, RFC_DB_FLDTable Fields)
        {
            if (dt == null)
            {
                dt = CreateADOTableFromSAPFields(Fields);
            }
            for (int x = 0; x < SAPTable.Count; x++)
            {
                DataRow dr = dt.NewRow();
                dr = SAPDataRowToADODataRow(dr, SAPTable[x].Wa, Fields);
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Each returned row is one fixed-width text. Every field is cut out at the offset and
        /// length the server reported and stored untrimmed under its field name. A row can end
        /// early, for example without its trailing blanks: with offset 4 and length 10, a
        /// 9-character row gives its last 5 characters and a 3-character row gives an empty value.
        /// </summary>
        private DataRow SAPDataRowToADODataRow(DataRow dr, string SAPDataRow, RFC_DB_FLDTable Fields)
        {
            for (int i = 0; i < Fields.Count; i++)
            {
                int Offset = int.Parse(Fields[i].Offset);
                int Length = int.Parse(Fields[i].Length);
                string Value = "";
                if (Offset + Length > SAPDataRow.Length)
                {
                    if (Offset < SAPDataRow.Length)
                    {
                        Value = SAPDataRow.Substring(Offset);
                    }
                }
                else
                {
                    Value = SAPDataRow.Substring(Offset, Length);
                }
                dr[Fields[i].Fieldname] = Value;
            }
            return dr;
        }

        private DataTable CreateADOTableFromSAPFields(RFC_DB_FLDTable Fields)
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < Fields.Count; i++)
            {
                // A field asked twice (a dimension that is also a base field) is one column.
                if (!dt.Columns.Contains(Fields[i].Fieldname))
                    dt.Columns.Add(Fields[i].Fieldname);
            }
            return dt;
        }



        //Create DataTable objects
        private DataTable CreateDataTableLedgerMutation()
        {
            // The 16 columns of the ledger mutation CSV; their order is the field order of each
            // line.
            DataTable dt = new DataTable();
            //Base
            dt.Columns.Add("LedgerCode");       //Base
            dt.Columns.Add("SupplierCode");     //Base
            dt.Columns.Add("CustomerCode");     //Base
            dt.Columns.Add("JournalCode");      //Base
            dt.Columns.Add("JournalEntryNumber");//Base
            dt.Columns.Add("CostCenterCode");   //Base
            dt.Columns.Add("CostTypeCode");     //Base
            dt.Columns.Add("EffectiveDate");    //Base
            dt.Columns.Add("Date");             //Base
            dt.Columns.Add("Amount");           //Base
            dt.Columns.Add("Description");      //Base
            //Optional
            dt.Columns.Add("FinancialYear");      //Optional
            dt.Columns.Add("FinancialPeriod");    //Optional
            dt.Columns.Add("VATCode");            //Optional
            dt.Columns.Add("VATAmount");          //Optional
            dt.Columns.Add("EmployeeCode");       //Optional

            return dt;
        }

        private DataTable CreateDataTableSupplierMutation()
        {
            DataTable dt = new DataTable();
            //Base
            dt.Columns.Add("SupplierCode");     //Base
            dt.Columns.Add("JournalCode");      //Base
            dt.Columns.Add("FinancialYear");      //Optional
            dt.Columns.Add("FinancialPeriod");    //Optional
            dt.Columns.Add("InvoiceNumber");      //Optional
            dt.Columns.Add("InvoiceDate");        //Optional
            dt.Columns.Add("DueDate"); //Optional
            dt.Columns.Add("EntryDate");    //Optional
            dt.Columns.Add("Name");       //Optional
            dt.Columns.Add("Reference");  //Optional 
            dt.Columns.Add("NettAmount"); //Optional
            dt.Columns.Add("VATAmount"); //Optional 
            dt.Columns.Add("ReductionAmount");  //Optional
            dt.Columns.Add("TotalAmount");      //Optional
            dt.Columns.Add("EmployeeCode");    //Optional
            return dt;
        }

        private DataTable CreateDataTableCustomerMutation()
        {
            DataTable dt = new DataTable();
            //Base
            dt.Columns.Add("SupplierCode");     //Base
            dt.Columns.Add("JournalCode");      //Base
            dt.Columns.Add("FinancialYear");      //Optional
            dt.Columns.Add("FinancialPeriod");    //Optional
            dt.Columns.Add("InvoiceNumber");      //Optional
            dt.Columns.Add("InvoiceDate");        //Optional
            dt.Columns.Add("DueDate"); //Optional
            dt.Columns.Add("EntryDate");    //Optional
            dt.Columns.Add("Name");       //Optional
            dt.Columns.Add("Reference");  //Optional 
            dt.Columns.Add("NettAmount"); //Optional
            dt.Columns.Add("VATAmount"); //Optional 
            dt.Columns.Add("ReductionAmount");  //Optional
            dt.Columns.Add("TotalAmount");      //Optional
            dt.Columns.Add("EmployeeCode");    //Optional
            return dt;
        }

        /// <summary>
        /// Uses the raw field names so that RenameColumnsDataTableTotal can rename them. The
        /// dimension columns get their own names at once, since a dimension field may be one of
        /// the fields above (GSBER) or the same for both dimensions.
        /// </summary>
        private DataTable CreateDataTableTotal()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BELNR");
            dt.Columns.Add("BLART");
            dt.Columns.Add("BUDAT");
            dt.Columns.Add("CPUDT"); //EntryDate
            dt.Columns.Add("BLDAT"); //InvoiceDate
            dt.Columns.Add("GJAHR");
            dt.Columns.Add("MONAT");
            dt.Columns.Add("USNAM");
            dt.Columns.Add("XBLNR");
            dt.Columns.Add("HKONT");
            dt.Columns.Add("AUGBL");
            dt.Columns.Add("GSBER");
            dt.Columns.Add("SGTXT");
            dt.Columns.Add("DMBTR");
            dt.Columns.Add("SHKZG");
            dt.Columns.Add("LIFNR");
            dt.Columns.Add("KUNNR");
            dt.Columns.Add("MWSKZ");
            dt.Columns.Add("MWSTS");
            dt.Columns.Add("BSCHL");
            dt.Columns.Add("PSWSL");
            dt.Columns.Add("XNEGP");
            #region Dimensions
            try
            {
                dt.Columns.Add("CostCenterCode");
            }
            catch { }
            try
            {
                dt.Columns.Add("CostTypeCode");
            }
            catch { }
            #endregion
            return dt;
        }

        /// <summary>
        /// Renames the raw fields to output names and adds the derived columns that
        /// CorrectLedgerMutationRow fills. AUGBL, GSBER, BSCHL, PSWSL and XNEGP keep their names,
        /// because the correction and sub-administration code read them under those names.
        /// </summary>
        private DataTable RenameColumnsDataTableTotal(DataTable dt)
        {
            dt.Columns["GJAHR"].ColumnName = "FinancialYear";
            dt.Columns["MONAT"].ColumnName = "FinancialPeriod";
            dt.Columns["BLART"].ColumnName = "JournalCode";
            dt.Columns["BUDAT"].ColumnName = "EffectiveDate";
            dt.Columns["CPUDT"].ColumnName = "Date";
            dt.Columns["BLDAT"].ColumnName = "InvoiceDate";
            dt.Columns["USNAM"].ColumnName = "EmployeeCode";
            dt.Columns["HKONT"].ColumnName = "LedgerCode";
            dt.Columns["BELNR"].ColumnName = "JournalEntryNumber";
            dt.Columns["SGTXT"].ColumnName = "Description";
            dt.Columns["DMBTR"].ColumnName = "Amount";
            dt.Columns["SHKZG"].ColumnName = "Sign";
            dt.Columns["LIFNR"].ColumnName = "SupplierCode";
            dt.Columns["KUNNR"].ColumnName = "CustomerCode";
            dt.Columns["MWSKZ"].ColumnName = "VATCode";
            dt.Columns["XBLNR"].ColumnName = "Reference";
            dt.Columns["MWSTS"].ColumnName = "VATAmount";
            dt.Columns.Add("DebitAmount");
            dt.Columns.Add("CreditAmount");
            dt.Columns.Add("InvoiceNumber");
            dt.Columns.Add("DueDate"); 
            dt.Columns.Add("EntryDate");
            dt.Columns.Add("Name");
            dt.Columns.Add("NettAmount");
            dt.Columns.Add("ReductionAmount");
            dt.Columns.Add("TotalAmount");
            return dt;
        }

        /// <summary>
        /// The Nr values are the numbers of enmDimension and of Global.SAPDimension1 and 2. Nr is
        /// Int32, so the combo boxes in frmSAP return an int as SelectedValue, matching that form's
        /// default constants 1 and 5.
        /// </summary>
        private DataTable CreateDataTableWithDimensions()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Nr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Name");

            DataRow dr = dt.NewRow();
            dr["Nr"] = 1;
            dr["Name"] = "Cost center";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 2;
            dr["Name"] = "Cost object";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 3;
            dr["Name"] = "Profit center";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 4;
            dr["Name"] = "Internal order";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 5;
            dr["Name"] = "Business Area";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 6;
            dr["Name"] = "Plant";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 7;
            dr["Name"] = "WBS element";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 8;
            dr["Name"] = "Network number";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 9;
            dr["Name"] = "Credit control area";
            dt.Rows.Add(dr);
            dr = dt.NewRow();
            dr["Nr"] = 10;
            dr["Name"] = "Company";
            dt.Rows.Add(dr);

            return dt;
        }



        //For all purposes used
        private enum enmSubAdministration
        {
            Customer = 1,
            Supplier = 2
        }

        /// <summary>
        /// Numbers shared with dtDimensions, the combo box values and Global.SAPDimension1 and 2.
        /// </summary>
        private enum enmDimension
        {
            CostCenter = 1,
            CostObject = 2,
            ProfitCenter = 3,
            InternalOrder = 4,
            BusinessArea = 5,
            Plant = 6,
            WBSelement = 7,
            NetworkNumber = 8,
            CreditControlArea = 9,
            Company = 10
        }

        #endregion

        #region Progress

        /// <summary>
        /// For ledger mutations the label starts with "Date {Date}: ", and the placeholder becomes
        /// CurrentDate's short date.
        /// </summary>
        private void ShowProgress(string LabelText, int MaxValue, int CurrentValue)
        {
            if (CurrentTable == Tables.LedgerMutation)
            {
                LabelText = "Date {Date}: " + LabelText;
            }
            LabelText = LabelText.Replace("{Date}", CurrentDate.ToShortDateString());
            lblProgress.Text = LabelText;
            ShowProgress(MaxValue, CurrentValue);
        }

        /// <summary>
        /// Maximum is set before Value so Value stays within range; a zero maximum resets the bar.
        /// DoEvents repaints the window and keeps it responsive during the long reads.
        /// </summary>
        private void ShowProgress(int MaxValue, int CurrentValue)
        {
            if (MaxValue == 0)
            {
                pbProgress.Maximum = 0;
                pbProgress.Value = 0;
            }
            else
            {
                pbProgress.Maximum = MaxValue;
                pbProgress.Value = CurrentValue;
            }
            System.Windows.Forms.Application.DoEvents();
        }

        #endregion

        /// <summary>
        /// Matches the dot that amount strings get in CorrectLedgerMutationRow and
        /// GetLedgerMutationsBalance.
        /// </summary>
        public string DecimalSeparator
        {
            get 
            {
                return ".";
            }
        }

        /// <summary>
        /// Writes one fixed-width timing line. It starts with the duration as hh:mm:ss.fff (Hours
        /// is only the hour part, so whole days drop out), CurrentDate as yyyyMMdd and the table
        /// name padded to 7. Next comes either the gross item count, for TOTAL, or page file use
        /// and free physical memory in MB. Then come Records1, Records2 as a percentage of it, the
        /// rate of each and, for BSEG, TOTAL and GLT0, the overall rate and Info.
        /// </summary>
        private void WriteTimeStamp(string Table, int Records1, int Records2, TimeSpan tsPeriodDuration, string Info)
        {
            string TimeStamp = tsPeriodDuration.Hours.ToString().PadLeft(2, '0') + ":"
                               + tsPeriodDuration.Minutes.ToString().PadLeft(2, '0') + ":"
                               + tsPeriodDuration.Seconds.ToString().PadLeft(2, '0') + "."
                               + tsPeriodDuration.Milliseconds.ToString().PadLeft(3, '0') + "  ";
            TimeStamp = TimeStamp + CurrentDate.ToString("yyyyMMdd") + " ";
            TimeStamp = TimeStamp + Table.PadRight(7, ' ') + " ";

            if (Table.StartsWith("TOTAL"))
            {
                TimeStamp = TimeStamp + "Items read:" + GrossTotalLineItems.ToString().PadRight(14,' ');
            }
            else
            {
                objmemInfo = new MEMORY_INFO();
                // kernel32 is there on Windows only; elsewhere the memory figures stay 0.
                try { GlobalMemoryStatus(ref objmemInfo); } catch (TypeLoadException) { }
                // Byte counts divided by 1024 twice give MB: 3,221,225,472 bytes show as 3072 MB.
                string Memory = ((objmemInfo.dwTotalPageFile - objmemInfo.dwAvailPageFile) / 1024 / 1024).ToString() + " MB";
                TimeStamp = TimeStamp + Memory.PadLeft(12, ' ');
                Memory = (objmemInfo.dwAvailPhys / 1024 / 1024).ToString() + " MB";
                TimeStamp = TimeStamp + Memory.PadLeft(12, ' ') + " ";
            }

            TimeStamp = TimeStamp + Records1.ToString().PadLeft(9, ' ');
            // With Records1 at 0 the percentage shows 100; 400 read and 100 kept show 25%.
            int Percentage = 100;
            if (Records1 > 0)
            {
                Percentage = 100 * Records2 / Records1;
            }
            TimeStamp = TimeStamp + " (" + Percentage.ToString().PadLeft(3, ' ') + "%)";

            // A zero duration makes the division infinite or NaN, so Convert.ToInt32 throws and
            // the rate shows 0.
            long Rate = 0;
            try
            {
                Rate = System.Convert.ToInt32(Records1 / tsPeriodDuration.TotalSeconds);
            }
            catch { }
            TimeStamp = TimeStamp + Rate.ToString().PadLeft(8, ' ') + " ";

            Rate = 0;
            try
            {
                Rate = System.Convert.ToInt32(Records2 / tsPeriodDuration.TotalSeconds);
            }
            catch { }
            TimeStamp = TimeStamp + Rate.ToString().PadLeft(8, ' ') + " ";

            if (Table.StartsWith("BSEG") || Table.StartsWith("TOTAL") || Table.StartsWith("GLT0"))
            {
                Rate = 0;
                try
                {
                    Rate = System.Convert.ToInt32(NettTotalLineItems / tsDuration.TotalSeconds);
                }
                catch { }
                TimeStamp = TimeStamp + Rate.ToString().PadLeft(8, ' ');
                TimeStamp = TimeStamp + " " + Info;
            }
            Global.LogFileWrite(TimeStamp);
        }
    }
}
