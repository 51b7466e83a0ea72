/*
 * Reads financial data from a SQL Server database and hands it out row by row for export. The
 * constructor and SetDatabaseLocation find the folder holding environments.txt, or take a database
 * picked by hand, and GetAdministrations lists the choices. LogOn opens conSQL and derives the
 * year and period layout from the PERIOD table. InitTable then fills in placeholders and stores
 * the query, and GetNextRow runs it again and returns one corrected row per call. The Financial*
 * fields must be set before InitTable, which needs LogOn first, and GetNextRow reads the stored
 * query, the shared reader and the reused row table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using U4_AccountAnalyser;
using System.IO;

namespace IxroFen
{
    public class AFAS2003SQL
    {
        private const string ENVIRONMENTS = "environments.txt";
        private System.Data.SqlClient.SqlConnection conSQL;
        private IxroFen.Plug.Tables CurrentTable;
        private System.Data.SqlClient.SqlDataReader rdr = null;
        private DataTable dtTable = null;
        private string CurrentSQL;
        /// <summary>
        /// The first of three consecutive years held in the database, set by SetActiveYears; the
        /// other two are always one and two years later.
        /// </summary>
        private int ActiveYear1 = 0;
        private int ActiveYear2 = 0;
        private int ActiveYear3 = 0;
        /// <summary>
        /// Derived in SetPeriodPerYears; PERIOD numbers run on across the three active years, so
        /// period n of the second year has number PeriodsPerYear + n.
        /// </summary>
        private int PeriodsPerYear = 0;
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;
        /// <summary>
        /// These defaults hold only until InitTable calls SetSelectionDates, which overwrites both
        /// dates from the PERIOD table.
        /// </summary>
        private DateTime FinancialDateFrom = DateTime.MinValue;
        private DateTime FinancialDateTill = DateTime.MaxValue;
        private string DatabaseUser = "sa";
        private string DatabasePwd = "";
        private smGrid smProgress;

        private bool ManualSelectedDatabase = false;
        private string ManualSelectedDbServer = "";
        private string ManualSelectedDbName = "";
        private string ManualSelectedAdminNr = "";
        private string ManualSelectedAdminName = "";

        #region Constructor
        public AFAS2003SQL(smGrid _smProgress)
        {
            smProgress = _smProgress;
            if (!IsValidFolder(Global.AFASProfitfolder))
            {
                string folder = Global.AutomaticFindFolderSimple(ENVIRONMENTS, "AFAS");
                if (IsValidFolder(folder))
                {
                    Global.AFASProfitfolder = folder;
                }
            }
        }
        #endregion

        #region Database location
        /// <summary>
        /// Choosing a folder clears the manual flag, while a chosen database name sets it; if the
        /// dialog returns both, the database wins because it is checked second. Returns true if
        /// either was taken.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool retVal = false;
            string IntroText = Global.TL("10062", new string[] { ENVIRONMENTS });
            string AddText = Global.TL("10063");
            frmDatabaseLocation frm = new frmDatabaseLocation(IntroText, ENVIRONMENTS, Global.AFASProfitfolder, true, "", AddText);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (frm.SelectedFolder != "")
                {
                    ManualSelectedDatabase = false;
                    retVal = true;
                    Global.AFASProfitfolder = frm.SelectedFolder;
                }
                if (frm.SelectedDbName != "")
                {
                    retVal = true;
                    ManualSelectedDatabase = true;
                    ManualSelectedDbServer = frm.SelectedDbServer;
                    ManualSelectedDbName = frm.SelectedDbName;
                    ManualSelectedAdminNr = frm.SelectedAdminNr;
                    ManualSelectedAdminName = frm.SelectedAdminName;
                }
            }
            frm.Close();
            return retVal;
        }

        /// <summary>
        /// Any exception from building the path, such as a null or malformed folder, counts as
        /// invalid.
        /// </summary>
        private bool IsValidFolder(string Folder)
        {
            try
            {
                FileInfo fi = new FileInfo(Folder + "\\" + ENVIRONMENTS);
                return fi.Exists;
            }
            catch { }
            return false;
        }
        #endregion Database location

        public DataTable GetAdministrations()
        {
            // The location dialog is offered once; if the folder is still invalid and nothing was
            // picked by hand, the caller gets null.
            if (!IsValidFolder(Global.AFASProfitfolder) && !ManualSelectedDatabase)
            {
                SetDatabaseLocation();
                if (!IsValidFolder(Global.AFASProfitfolder) && !ManualSelectedDatabase)
                {
                    return null;
                }
            }
            DataTable dt = new DataTable();
            dt.Columns.Add("dbserver");
            dt.Columns.Add("dbname");
            dt.Columns.Add("AdminNr");
            dt.Columns.Add("name");

            // A manual choice yields exactly one row, carrying server, database, number and name
            // from the dialog.
            if (ManualSelectedDatabase)
            {
                DataRow dr = dt.NewRow();
                dr["dbserver"] = ManualSelectedDbServer;
                dr["dbname"] = ManualSelectedDbName;
                dr["adminnr"] = ManualSelectedAdminNr;
                dr["name"] = ManualSelectedAdminName;
                dt.Rows.Add(dr);

            }
            else
            {

                string sEnvironments = Global.AFASProfitfolder + "\\" + ENVIRONMENTS;
                StreamReader str = File.OpenText(sEnvironments);

                // Each line, blank ones included, becomes one row whose dbname and name are both
                // the trimmed line. Server and number stay empty, which makes LogOn look them up
                // from disk.
                string sVal = str.ReadLine();
                while (null != sVal)
                {
                    DataRow dr = dt.NewRow();
                    dr["dbserver"] = "";
                    dr["dbname"] = sVal.Trim();
                    dr["adminnr"] = "";
                    dr["name"] = sVal.Trim();
                    dt.Rows.Add(dr);
                    sVal = str.ReadLine();
                }
                str.Close();
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// AdminName doubles as the database name when no server is given and the lookup below
        /// fails.
        /// </summary>
        public bool LogOn(string DbServer, string AdminName)
        {
            bool bRes = false;
            string AdminNr = AdminName;
            if (DbServer.Trim() == "")
            {
                // The settings file sits under the parent of the profit folder, in
                // Environments\<AdminName>\Systems. Three length-prefixed strings are read at
                // fixed offsets, and each is trimmed with its last character dropped. Any failure
                // is swallowed, leaving DbServer blank and AdminNr equal to AdminName.
                try
                {
                    DirectoryInfo di = new DirectoryInfo(Global.AFASProfitfolder);
                    string env = di.Parent.FullName + "\\Environments";
                    string file = env + "\\" + AdminName + "\\Systems\\fi.bin";
                    FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    BinaryReader br = new BinaryReader(fs);
                    br.BaseStream.Seek(2294, 0); DbServer = br.ReadString().Trim(); DbServer = DbServer.Substring(0, DbServer.Length - 1);
                    br.BaseStream.Seek(1784, 0); AdminNr = br.ReadString().Trim(); AdminNr = AdminNr.Substring(0, AdminNr.Length - 1);
                    br.BaseStream.Seek(2804, 0); DatabaseUser = br.ReadString().Trim(); DatabaseUser = DatabaseUser.Substring(0, DatabaseUser.Length - 1);
                    br.Close();
                    fs.Close();
                }
                catch { }
            }
            U4_SqlConnector sc = new U4_SqlConnector();
            sc.AllowManualLogin = true;
            conSQL = sc.OpenConnection(DbServer, AdminNr, DatabaseUser, DatabasePwd);
            // Year and period layout are read only on an open connection; both depend on
            // ExecuteScalar and conSQL.
            if (conSQL.State == ConnectionState.Open)
            {
                SetActiveYears();
                SetPeriodPerYears();
                bRes = true;
            }
            return bRes;
        }

        private void SetActiveYears()
        {
            string Query = "SELECT YEAR(DATDEB) FROM PERIOD WHERE NUMPER=1";
            ActiveYear1 = int.Parse(ExecuteScalar(Query));
            ActiveYear2 = ActiveYear1 + 1;
            ActiveYear3 = ActiveYear1 + 2;
        }

        private void SetPeriodPerYears()
        {
            // All rows of PERIOD are counted; two are taken off and the rest split over three
            // years, e.g. 38 rows gives (38 - 2) / 3 = 12.
            string Query = "SELECT Count(*) FROM PERIOD ";
            int Val = int.Parse(ExecuteScalar(Query));
            PeriodsPerYear = (Val - 2) / 3;
        }

        /// <summary>
        /// The scalar is returned as text, and a SqlException yields null instead of an exception.
        /// </summary>
        public string ExecuteScalar(string query)
        {
            System.Data.SqlClient.SqlCommand cmdSQL = new System.Data.SqlClient.SqlCommand(query, conSQL);
            try
            {
                object obj = cmdSQL.ExecuteScalar();
                return obj.ToString();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Table picks the row correction that GetNextRow applies later. Returns false when the
        /// query yields no rows.
        /// </summary>
        public bool InitTable(IxroFen.Plug.Tables Table, string Query, bool CountRows)
        {
            CloseTable();
            CurrentTable = Table;
            SetSelectionDates();
            // Placeholders are filled in after SetSelectionDates, so [DateFrom] and [DateTill] use
            // the dates just read from PERIOD.
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("[DateFrom]", Global.DateToQueryFormat(FinancialDateFrom));
            Query = Query.Replace("[DateTill]", Global.DateToQueryFormat(FinancialDateTill));
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
            Query = Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));

            // Opening balance rows are appended only for ledger mutations starting at period 0,
            // one UNION block per year from FinancialYearFrom to FinancialYearTill.
            if (FinancialPeriodFrom == 0 && Table == IxroFen.Plug.Tables.LedgerMutation)
            {
                for (int i = FinancialYearFrom; i <= FinancialYearTill; i++)
                {
                    Query += AddBeginBalansQuery(i);
                }
            }
            CurrentSQL = Query;
            System.Data.SqlClient.SqlCommand selectCMD = new System.Data.SqlClient.SqlCommand(CurrentSQL, conSQL);
            selectCMD.CommandTimeout = 9000;
            // This reader only checks for rows and, if CountRows is set, counts them; the data
            // itself is fetched again by GetNextRow from CurrentSQL.
            System.Data.SqlClient.SqlDataReader rdr = selectCMD.ExecuteReader();
            if (!rdr.HasRows)
            {
                rdr.Close(); rdr = null;
                return false;
            }

            if (CountRows)
            {
                int i = 0;
                while (rdr.Read())
                {
                    i++;
                    // Progress is shown every 1000 rows and once more with the final total.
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
            // DoEvents lets the window repaint during the long count; failures of the progress
            // grid are ignored.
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
        /// The first call after InitTable or CloseTable runs CurrentSQL again and starts a new row
        /// table. Null marks the end of the rows, and the reader is then closed.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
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
                    CloseTable();
                    return null;
                }
            }
            catch (Exception e)
            {
                // A read error is shown, the reader is closed and the end of the rows is
                // reported.
                Global.MsgBox("10049", e.Message);
                CloseTable();
                return null;
            }
            if (dtTable == null)
            {
                // Columns are added by name only, so each is a string column and every value is
                // stored as text; the corrections below therefore parse with ToString.
                dtTable = new DataTable();
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    dtTable.Columns.Add(rdr.GetName(i));
                }
            }
            if (dtTable.Rows.Count == 0)
            {
                // A single DataRow is reused: each call overwrites it and returns the same object,
                // so a caller must copy values before asking for the next row.
                dtTable.Rows.Add(dtTable.NewRow());
            }
            DataRow drRow;
            drRow = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                drRow[i] = DBNull.Value;
                if (!rdr.IsDBNull(i))
                {
                    drRow[i] = rdr.GetValue(i);
                }
            }
            drRow = CorrectRow(drRow);
            return new DataRow[] { drRow };

        }

        /// <summary>
        /// Each step is guarded separately, so calling this with no open reader is harmless.
        /// </summary>
        public void CloseTable()
        {
            try
            {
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

        /// <summary>
        /// Rows of other tables pass through unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Plug.Tables.LedgerMutation:
                    drRow = CorrectYearAndPeriodInMutation(drRow);
                    drRow = CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                    drRow = CorrectYearAndPeriodInMutation(drRow);
                    drRow = CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsPayable:
                case Plug.Tables.AccountsReceivable:
                    drRow = CorrectOpenAccountsRow(drRow);
                    break;
            }
            return drRow;
        }

        /// <summary>
        /// Maps a continuous period number to year and period. With 12 periods per year, period 15
        /// becomes period 3 of ActiveYear2 and period 30 becomes period 6 of ActiveYear3. Period 0,
        /// used by the opening balance rows, keeps the year it already has.
        /// </summary>
        private DataRow CorrectYearAndPeriodInMutation(DataRow dr)
        {
            int iPeriod = int.Parse(dr["FinancialPeriod"].ToString());

            if (iPeriod == 0)
            {
                return dr;
            }
            else if (iPeriod <= PeriodsPerYear)
            {
                dr["FinancialYear"] = ActiveYear1;
                return dr;
            }
            else if (iPeriod <= (PeriodsPerYear * 2))
            {
                dr["FinancialPeriod"] = iPeriod - PeriodsPerYear;
                dr["FinancialYear"] = ActiveYear2;
                return dr;
            }
            else
            {
                dr["FinancialPeriod"] = iPeriod - (2 * PeriodsPerYear);
                dr["FinancialYear"] = ActiveYear3;
                return dr;
            }
        }

        private DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            // The query returns the same signed value in Amount and DebitAmount, and this step
            // splits it: -250 gives debit 0 and credit 250, while 250 keeps debit 250 and sets
            // credit 0.
            if (decimal.Parse(dr["Amount"].ToString()) < 0)
            {
                dr["DebitAmount"] = 0;
                dr["CreditAmount"] = decimal.Parse(dr["Amount"].ToString()) * -1;
            }
            else
            {
                dr["CreditAmount"] = 0;
            }
            return dr;
        }
        #region AFAS functions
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
        /// Returns a UNION ALL block summing debit minus credit per ledger code from CUMCPT for
        /// accounts whose AfasKnValueIntIdAt is at most 2.
        /// </summary>
        private string AddBeginBalansQuery(int FinancialYear)
        {
            // Single quotes are doubled because the text is placed inside a SQL string literal.
            string Desc = Global.TL("10064").Replace("'", "''"); // Beginbalans
            string Query;

            DateTime bDat = Global.BeginBalansDate;
            // The configured date keeps its month and day and moves to FinancialYear.
            bDat = bDat.AddYears(FinancialYear - bDat.Year);
            // PeriodTill stays -1 for years other than the second and third, so for those the
            // filter NUMCUMCPT<=-1 is added beside the PeriodSaldo match. With 12 periods,
            // PeriodSaldo is 37, and the second and third years add cumulative periods up to 12
            // and 24.
            int PeriodTill = -1;
            int PeriodSaldo = PeriodsPerYear * 3 + 1;
            if (FinancialYear == ActiveYear2)
            {
                PeriodTill = PeriodsPerYear;
            }
            if (FinancialYear == ActiveYear3)
            {
                PeriodTill = 2 * PeriodsPerYear;
            }

            Query = " UNION ALL SELECT NUMCPT as LedgerCode, " +
              "       '' as JournalEntryNumber, " +
              "       'U4A' as JournalCode, " +
              "\t    '[BeginBalansDate]' as Date, " +
              "\t    '' as SupplierCode, " +
              "\t    '' as CustomerCode,     " +
              "\t'' as CostCenterCode, " +
              "\t    '' as CostTypeCode,     " +
              "\t[FinancialYear] as FinancialYear, " +
              "\t    0 as FinancialPeriod, " +
              "\t    CAST(SUM(DEBMOI)-(SUM(CREMOI)) as decimal(14,2)) as Amount, " +
              "\t    CAST(SUM(DEBMOI)-(SUM(CREMOI)) as decimal(14,2)) as DebitAmount, " +
              "\t    CAST(SUM(DEBMOI)-(SUM(CREMOI)) as decimal(14,2)) as CreditAmount, " +
              "\t    '" + Desc + " [FinancialYear]' as Description, " +
              "\t    '' as VATcode, " +
              "\t    '' as VATamount, " +
              "\t    '' as EmployeeCode " +
              "FROM CUMCPT INNER JOIN AfasKnAccount as G on G.AfasKnAccountFinancial=NUMCPT AND " +
              "                                 G.AfasKnValueIntIdAt<=2 " +
              "WHERE NUMCUMCPT<=[PeriodTill] OR " +
              "      NUMCUMCPT=[PeriodSaldo] " +
              "GROUP BY NUMCPT ";
            Query = Query.Replace("[FinancialYear]", FinancialYear.ToString());
            // ToShortDateString follows the current culture, so the date literal has that
            // culture's format.
            Query = Query.Replace("[BeginBalansDate]", bDat.ToShortDateString());
            Query = Query.Replace("[PeriodSaldo]", PeriodSaldo.ToString());
            Query = Query.Replace("[PeriodTill]", PeriodTill.ToString());

            return Query;
        }

        /// <summary>
        /// Turns the requested years and periods into PERIOD numbers and reads their start and end
        /// dates.
        /// </summary>
        private void SetSelectionDates() // AFAS
        {
            string Query;
            int iTmp = FinancialPeriodFrom;
            // Period 0 (opening balance) starts at period 1. With 12 periods and FinancialYearFrom
            // equal to ActiveYear2, period 3 becomes NUMPER 15.
            if (iTmp == 0)
            {
                iTmp = 1;
            }
            if (ActiveYear2 == FinancialYearFrom)
            {
                iTmp = iTmp + PeriodsPerYear;
            }
            if (ActiveYear3 == FinancialYearFrom)
            {
                iTmp = iTmp + (PeriodsPerYear * 2);
            }
            Query = "SELECT DATDEB FROM PERIOD WHERE NUMPER=" + iTmp.ToString();
            FinancialDateFrom = DateTime.Parse(ExecuteScalar(Query));

            iTmp = FinancialPeriodTill;
            // Periods beyond a normal year are capped at PeriodsPerYear before the year offset is
            // added.
            if (iTmp > PeriodsPerYear)
            {
                iTmp = PeriodsPerYear;
            }
            if (ActiveYear2 == FinancialYearTill)
            {
                iTmp = iTmp + PeriodsPerYear;
            }
            if (ActiveYear3 == FinancialYearTill)
            {
                iTmp = iTmp + (PeriodsPerYear * 2);
            }
            Query = "SELECT DATFIN FROM PERIOD WHERE NUMPER=" + iTmp.ToString();
            FinancialDateTill = DateTime.Parse(ExecuteScalar(Query));
        }
        #endregion
    }
}
