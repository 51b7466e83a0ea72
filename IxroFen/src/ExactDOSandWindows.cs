/*
 * Runs the external EPlug.exe to export accounting tables into .txt files under the application
 * data temp folder, then reshapes the exported rows into target columns. The work depends on call
 * order. CreateIDDATAIniFiles writes the parameter files before each export.
 * GetEmptyDataTableAndLookupTables reads betcd.txt and btwdc.txt, so those files must already be
 * exported, and it builds the lookups that CorrectRow uses for customers and suppliers. Ledger
 * mutation rows have to pass CorrectRow before customer or supplier mutation rows, because they
 * fill the htBTWbedrag VAT totals that those rows read. Changing the year or period range clears
 * the temp .txt files and those totals.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

namespace IxroFen
{
    /// <summary>
    /// One instance serves one enmExactType, which is fixed at construction. The range properties,
    /// the lookup tables and the KeepBtrieve process started here all live as long as the instance
    /// does.
    /// </summary>
    public class ExactDOSandWindows
    {

        /// <summary>
        /// Year bounds of the export range. CreateIDDATAIniFiles writes a FinancialYearTill of 0 as
        /// 2100.
        /// </summary>
        int _FinancialYearFrom = 0;
        int _FinancialYearTill = 0;

        /// <summary>
        /// Period bounds, where -1 means unset. CreateIDDATAIniFiles writes a FinancialPeriodTill
        /// of -1 as 99.
        /// </summary>
        int _FinancialPeriodFrom = -1;
        int _FinancialPeriodTill = -1;

        /// <summary>
        /// Chooses the source folder, the working directory for EPlug.exe, the DS or WN prefix of
        /// the parameter files, and several source column names.
        /// </summary>
        public enum enmExactType
        {
            ExactDos,
            ExactWin
        }

        /// <summary>
        /// Assigned by StartPervasiveEngine and stopped by the finalizer through KillProcess. It
        /// stays null if StartPervasiveEngine is never called.
        /// </summary>
        Process procPE; //Process object for the pervasive data engine

        /// <summary>
        /// Set once in the constructor and read by every branch that differs between DOS and
        /// Windows behaviour.
        /// </summary>
        enmExactType ExactType;
        /// <summary>
        /// Parses source amounts that use a comma decimal separator and dot grouping, whatever the
        /// machine culture is. For example, "1.234,56" reads as 1234.56.
        /// </summary>
        private NumberFormatInfo nfi;

        /// <summary>
        /// Maps betcond to termijn, built from betcd.txt when the Customer or Supplier table is
        /// prepared.
        /// </summary>
        private Hashtable htBetaaltermijn;
        /// <summary>
        /// Maps keys of the form code_dc|nummer_dc to btw_nummer, built from btwdc.txt. It is only
        /// built for ExactDos, where VATnumber has no source column.
        /// </summary>
        private Hashtable htBTWnummer;
        /// <summary>
        /// Maps an invoice key from the CreatePrimaryKeyFor methods to a running decimal VAT total.
        /// Ledger mutation rows fill it, customer and supplier mutation rows read it, and
        /// DeleteTemporaryFiles replaces it with an empty table.
        /// </summary>
        public Hashtable htBTWbedrag;

        /// <summary>
        /// Folder passed to EPlug.exe as the last argument: Global.ExactDOSfolder, unless the type
        /// is ExactWin.
        /// </summary>
        private string ExactFolder
        {
            get
            {
                string strExactFolder = Global.ExactDOSfolder;
                if (ExactType == enmExactType.ExactWin) { strExactFolder = Global.ExactWindowsfolder; }
                return strExactFolder;
            }
        }

        /// <summary>
        /// Each range setter acts only on a real change. It stores the value, deletes the temp .txt
        /// exports and resets the VAT totals, so that IsGbkmutAlreadyExported and the lookups never
        /// reuse files exported for a different range.
        /// </summary>
        public int FinancialYearFrom
        {
            get { return _FinancialYearFrom; }
            set
            {
                if (_FinancialYearFrom != value)
                {
                    _FinancialYearFrom = value;
                    DeleteTemporaryFiles();
                }
            }
        }

        /// <summary>
        /// Same change-triggered clearing as FinancialYearFrom.
        /// </summary>
        public int FinancialYearTill
        {
            get { return _FinancialYearTill; }
            set
            {
                if (_FinancialYearTill != value)
                {
                    _FinancialYearTill = value;
                    DeleteTemporaryFiles();
                }
            }
        }

        /// <summary>
        /// Same change-triggered clearing as FinancialYearFrom. The -1 default means no period has
        /// been set.
        /// </summary>
        public int FinancialPeriodFrom
        {
            get { return _FinancialPeriodFrom; }
            set
            {
                if (_FinancialPeriodFrom != value)
                {
                    _FinancialPeriodFrom = value;
                    DeleteTemporaryFiles();
                }
            }
        }

        /// <summary>
        /// Same change-triggered clearing as FinancialYearFrom.
        /// </summary>
        public int FinancialPeriodTill
        {
            get { return _FinancialPeriodTill; }
            set
            {
                if (_FinancialPeriodTill != value)
                {
                    _FinancialPeriodTill = value;
                    DeleteTemporaryFiles();
                }
            }
        }

        /// <summary>
        /// Creates the temp folder if it is missing and empties it of .txt files, so leftovers from
        /// an earlier run are not read as new exports. DeleteTemporaryFiles also creates the first
        /// htBTWbedrag.
        /// </summary>
        public ExactDOSandWindows(enmExactType _ExactType)
        {
            ExactType = _ExactType;

            DirectoryInfo di;

            di = new DirectoryInfo(Global.ApplicationDataFolder + "\\temp");
            if (!di.Exists)
            {
                #region Create temp directory
                di.Create();
                #endregion
            }
            DeleteTemporaryFiles();

            nfi = new NumberFormatInfo();
            // The clone is writable and independent, so the changes below leave the thread
            // culture's own format untouched, even when that format is read-only.
            nfi = (System.Globalization.NumberFormatInfo)Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
            // Sets a comma decimal and a dot group separator for both currency and number parsing.
            // decimal.Parse with a format provider and no style uses the Number separators.
            nfi.CurrencyDecimalSeparator = ",";
            nfi.CurrencyGroupSeparator = ".";
            nfi.NumberDecimalSeparator = nfi.CurrencyDecimalSeparator;
            nfi.NumberGroupSeparator = nfi.CurrencyGroupSeparator;

        }

        /// <summary>
        /// Runs on the finalizer thread when the instance is collected. A failure while deleting
        /// files is ignored, so KillProcess still runs.
        /// </summary>
        ~ExactDOSandWindows()
        {

            try { DeleteTemporaryFiles(); } catch { }
            KillProcess(procPE);

        }

        /// <summary>
        /// Stops every process on the machine that has proc's name, then proc itself. If proc is
        /// null or never started, reading ProcessName throws and the first block is skipped. Each
        /// step swallows its own errors.
        /// </summary>
        private void KillProcess(Process proc)
        {
            #region Close processes first by name
            try
            {
                foreach (Process p in Process.GetProcessesByName(proc.ProcessName))
                {
                    try
                    {
                        // CloseMainWindow returns false when there is no main window to message,
                        // such as a process started without a window. Kill is used in that case.
                        if (!p.CloseMainWindow())
                        {
                            p.Kill();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {

            }
            #endregion Close processes first by name

            #region Close running process
            try
            {
                // Runs even if the loop above has already ended this process. Kill then throws,
                // and the catch also skips Close.
                proc.CloseMainWindow();
                proc.Kill();
                proc.Close();
            }
            catch { }
            #endregion Close running process
        }

        /// <summary>
        /// Deletes only *.txt files in temp. The .INI, .IN and .OUT parameter files stay, and the
        /// next CreateIDDATAIniFiles overwrites them. It also starts a new empty htBTWbedrag, so
        /// VAT totals never outlive the exports they came from.
        /// </summary>
        public void DeleteTemporaryFiles()
        {
            DirectoryInfo di;
            di = new DirectoryInfo(Global.ApplicationDataFolder + "\\temp");
            FileInfo[] fi = di.GetFiles("*.txt");
            // Bounds run from 0 to Length-1. An empty folder gives an upper bound of -1, so the
            // loop does not run.
            for (int i = fi.GetLowerBound(0); i <= fi.GetUpperBound(0); i++)
            {
                if (fi[i].Exists)
                {
                    fi[i].Delete();
                }
            }
            di = null;
            fi = null;
            htBTWbedrag = new Hashtable();
        }

        /// <summary>
        /// Runs EPlug.exe with BDR where ExactToCSV passes an administration number, waits for it,
        /// and reads temp\company.txt. Returns null if that file is missing. Otherwise it returns
        /// one row per administration with name, dbname and adminnr, where adminnr repeats dbname.
        /// </summary>
        public System.Data.DataTable GetAdministrations()
        {
            const string OUTPUTFILE = "company";

            Process p = new Process();
            p.EnableRaisingEvents = true;
            p.StartInfo.FileName = Application.StartupPath + "\\EPlug.exe";
            p.StartInfo.Arguments = "Q17A24 BDR \"" + Global.ApplicationDataFolder + "\" \"" + ExactFolder + "\"";
            if (ExactType == enmExactType.ExactDos)
            {
                // For ExactDos the tool runs in the parent of the DOS folder, and for ExactWin in
                // the application folder. ExactToCSV uses the same rule.
                p.StartInfo.WorkingDirectory = Directory.GetParent(Global.ExactDOSfolder).FullName;
            }
            else
            {
                p.StartInfo.WorkingDirectory = Application.StartupPath;
            }

            p.StartInfo.CreateNoWindow = true; //don't show window
            p.Start();
            // Blocks the calling thread until the tool ends, with no timeout.
            p.WaitForExit();

            // The result path is fixed, so the tool is expected to write company.txt into the temp
            // folder it was given as an argument.
            string ResultFile = Global.ApplicationDataFolder + "\\temp\\"+OUTPUTFILE+".txt";

            FileInfo fi = new FileInfo(ResultFile);
            // Missing output, for example when the tool failed, gives null rather than an empty
            // table.
            if (!fi.Exists) { return null; }

            DataTable dt = new DataTable();
            dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("dbname");
            dt.Columns.Add("adminnr");

            StreamReader sr = new StreamReader(ResultFile);

            string regel = "";
            // The first line is read and dropped as a header. The loop reads the next line at its
            // top, so the null check below is what stops it at end of file.
            regel = sr.ReadLine();
            while (regel != null)
            {
                regel = sr.ReadLine();

                if (regel != null)
                {
                    // Lines are expected in the form "dbname";"name". For "001";"Demo" the
                    // separator starts at index 4, so dbname is characters 1 to 3, which is 001.
                    // Name starts at index 7 as Demo" and loses its trailing quote on the next
                    // line but one.
                    int i = regel.IndexOf("\";\"");
                    DataRow dr;
                    dr = dt.NewRow();
                    dr["dbname"] = regel.Substring(1, i - 1);
                    dr["name"] = regel.Substring(i + 3);
                    dr["name"] = dr["name"].ToString().Substring(0, dr["name"].ToString().Length - 1);
                    dr["adminnr"] = dr["dbname"];
                    dt.Rows.Add(dr);
                }
            }

            sr.Close();
            // Marks every row as unchanged, so the returned table reports no pending changes.
            dt.AcceptChanges();
            return dt;

        }

        #region START get table data from Exact

        /// <summary>
        /// Writes the parameter files for the table and the administration, then runs EPlug.exe and
        /// waits for it to finish. Nothing here checks the tool's result or which files it
        /// produced.
        /// </summary>
        public void ExactToCSV(Plug.Tables Table, string AdminNr)
        {
            // The parameter files are written before the tool starts. Their names use AdminNr
            // exactly as given, while the argument below pads it.
            CreateIDDATAIniFiles(Table, AdminNr);

            Cursor.Current = Cursors.WaitCursor;

            Process p = new Process();
            p.EnableRaisingEvents = true;
            p.StartInfo.FileName = Application.StartupPath + "\\EPlug.exe";
            // AdminNr is left-padded with zeros to three characters, so 7 becomes 007. Longer
            // values pass unchanged.
            p.StartInfo.Arguments = "Q17A24 " + AdminNr.PadLeft(3, '0') + " \"" + Global.ApplicationDataFolder + "\" \"" + ExactFolder + "\"";
            if (ExactType == enmExactType.ExactDos)
            {
                p.StartInfo.WorkingDirectory = Directory.GetParent(Global.ExactDOSfolder).FullName;
            }
            else
            {
                p.StartInfo.WorkingDirectory = Application.StartupPath;
            }

            p.StartInfo.CreateNoWindow = true; //don't show window
            p.Start();
            p.WaitForExit();
            // Restores the cursor and processes the messages that queued up while WaitForExit
            // blocked this thread.
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            return;
        }

        #endregion

        /// <summary>
        /// Starts KeepBtrieve from the application folder through the shell and stores it in procPE
        /// without waiting, so the finalizer can stop it later. Any failure to start is ignored.
        /// </summary>
        public void StartPervasiveEngine()
        {
            #region StartPervasiveEngine
            try
            {
                procPE = new Process();
                procPE.StartInfo.FileName = Application.StartupPath + "\\KeepBtrieve";
                procPE.StartInfo.WorkingDirectory = Application.StartupPath;
                procPE.StartInfo.CreateNoWindow = true;
                procPE.StartInfo.UseShellExecute = true;
                procPE.Start();

            }
            catch { }
            #endregion
        }

        /// <summary>
        /// Writes three parameter files into temp, named SA-ConnectorDS or SA-ConnectorWN followed
        /// by AdminNr. The .INI file holds eleven settings, ending with the range; the .IN file
        /// lists the tables to export for Table; the .OUT file lists all fourteen tables.
        /// CreateText overwrites any existing file.
        /// </summary>
        private void CreateIDDATAIniFiles(Plug.Tables Table, string AdminNr)
        {
            FileInfo fiTemp;
            if (ExactType == enmExactType.ExactDos)
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorDS" + AdminNr + ".INI");
            }
            else
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorWN" + AdminNr + ".INI");
            }
            StreamWriter swTemp = fiTemp.CreateText();

            swTemp.WriteLine("5"); //param 1
            swTemp.WriteLine(Global.ApplicationDataFolder + "\\temp\\"); //param 2
            swTemp.WriteLine("TRUE"); //param 3
            swTemp.WriteLine("TRUE"); //param 4
            swTemp.WriteLine("TRUE"); //param 5
            swTemp.WriteLine("TRUE"); //param 6
            swTemp.WriteLine("5"); //param 7
            swTemp.WriteLine("01-01-1990"); //param 8
            swTemp.WriteLine("01-01-2099"); //param 9
            // Start of the range, for example year 2023 and period 1 give 2023-01.
            swTemp.WriteLine(FinancialYearFrom.ToString().PadLeft(4, '0') + "-" + FinancialPeriodFrom.ToString().PadLeft(2, '0')); //param 10
            // Open ends get defaults: a till year of 0 and a till period of -1 give 2100-99. These
            // assignments go through the property setters. When they change a value, they also
            // delete the temp .txt files and reset htBTWbedrag before the .IN file checks for
            // gbkmut.txt.
            if (FinancialPeriodTill == -1) { FinancialPeriodTill = 99; }
            if (FinancialYearTill == 0) { FinancialYearTill = 2100; }
            swTemp.WriteLine(FinancialYearTill.ToString().PadLeft(4, '0') + "-" + FinancialPeriodTill.ToString().PadLeft(2, '0')); //param 11
            swTemp.Close();

            // The .IN file shares the prefix and administration number of the .INI file.
            if (ExactType == enmExactType.ExactDos)
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorDS" + AdminNr + ".IN");
            }
            else
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorWN" + AdminNr + ".IN");
            }
            swTemp = fiTemp.CreateText();
            // A Table value with no case here leaves the .IN file empty.
            switch (Table)
            {
                case Plug.Tables.CostCenter:
                    swTemp.WriteLine("kstpl (Kostenplaatsen account)");
                    break;
                case Plug.Tables.CostType:
                    swTemp.WriteLine("kstdr (Kostendragers)");
                    break;
                case Plug.Tables.Customer:
                    swTemp.WriteLine("debitr (Debiteuren)");
                    swTemp.WriteLine("betcd (Betalingscondities)");
                    swTemp.WriteLine("btwdc (Extra BTW Crd/Debgegevens)");
                    break;
                case Plug.Tables.CustomerMutation:
                    swTemp.WriteLine("debmut (Debiteurenmutaties)");
                    // gbkmut is added only when gbkmut.txt is not yet in temp, because the VAT
                    // totals that CorrectCustomerMutation reads come from ledger mutation rows.
                    if (!IsGbkmutAlreadyExported()) { swTemp.WriteLine("gbkmut (Grootboekmutaties)"); }
                    break;
                case Plug.Tables.Journal:
                    swTemp.WriteLine("dagbk (Dagboeken)");
                    break;
                case Plug.Tables.Ledger:
                    swTemp.WriteLine("grtbk (Grootboekrekeningen)");
                    break;
                case Plug.Tables.LedgerMutation:
                    swTemp.WriteLine("gbkmut (Grootboekmutaties)");
                    break;
                case Plug.Tables.Supplier:
                    swTemp.WriteLine("credit (Crediteuren)");
                    swTemp.WriteLine("betcd (Betalingscondities)");
                    swTemp.WriteLine("btwdc (Extra BTW Crd/Debgegevens)");
                    break;
                case Plug.Tables.SupplierMutation:
                    swTemp.WriteLine("crdmut (Crediteurenmutaties)");
                    // Same condition as for customer mutations, so the ledger mutations are
                    // exported at most once per range.
                    if (!IsGbkmutAlreadyExported()) { swTemp.WriteLine("gbkmut (Grootboekmutaties)"); }
                    break;
                case Plug.Tables.VATcode:
                    swTemp.WriteLine("btwtrs (BTW-codes)");
                    break;
                case Plug.Tables.AccountsPayable:
                    swTemp.WriteLine("cropen (Openstaande Crediteuren)");
                    break;
                case Plug.Tables.AccountsReceivable:
                    swTemp.WriteLine("dbopen (Openstaande Debiteuren)");
                    break;
            }
            swTemp.Close();

            // Unlike the .IN file, the .OUT list is the same whatever the Table is.
            if (ExactType == enmExactType.ExactDos)
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorDS" + AdminNr + ".OUT");
            }
            else
            {
                fiTemp = new FileInfo(Global.ApplicationDataFolder + "\\temp\\SA-ConnectorWN" + AdminNr + ".OUT");
            }
            swTemp = fiTemp.CreateText();
            swTemp.WriteLine("betcd (Betalingscondities)");
            swTemp.WriteLine("btwdc (Extra BTW Crd/Debgegevens)");
            swTemp.WriteLine("btwtrs (BTW-codes)");
            swTemp.WriteLine("crdmut (Crediteurenmutaties)");
            swTemp.WriteLine("credit (Crediteuren)");
            swTemp.WriteLine("cropen (Openstaande posten crediteuren)");
            swTemp.WriteLine("dagbk (Dagboeken)");
            swTemp.WriteLine("dbopen (Openstaande posten debiteuren)");
            swTemp.WriteLine("debitr (Debiteuren)");
            swTemp.WriteLine("debmut (Debiteurenmutaties)");
            swTemp.WriteLine("gbkmut (Grootboekmutaties)");
            swTemp.WriteLine("grtbk (Grootboekrekeningen)");
            swTemp.WriteLine("kstdr (Kostendragers)");
            swTemp.WriteLine("kstpl (Kostenplaatsen account)");
            swTemp.Close();
        }

        /// <summary>
        /// True when temp\gbkmut.txt exists, meaning ledger mutations were exported after the last
        /// DeleteTemporaryFiles.
        /// </summary>
        public bool IsGbkmutAlreadyExported()
        {
            return File.Exists((Global.ApplicationDataFolder + "\\temp\\gbkmut.txt"));
        }

        /// <summary>
        /// Builds an empty table whose TableName is the exported file name. Each column has the
        /// target name as ColumnName and the source column name as Caption, and the columns with
        /// empty captions are the ones CorrectRow fills. For Customer and Supplier it also builds
        /// the payment-term lookup, and for ExactDos the VAT-number lookup, from the temp files.
        /// </summary>
        public DataTable GetEmptyDataTableAndLookupTables(Plug.Tables Table)
        {
            DataTable dtBlank = new DataTable();
            switch (Table)
            {
                case Plug.Tables.Customer:
                    dtBlank.TableName = "debitr.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "debnr"));
                    dtBlank.Columns.Add(CreateDataColumn("Name", "naam"));
                    dtBlank.Columns.Add(CreateDataColumn("Address", "Adres1"));
                    dtBlank.Columns.Add(CreateDataColumn("ZipCode", "Postcode"));
                    dtBlank.Columns.Add(CreateDataColumn("City", "Woonpl"));
                    dtBlank.Columns.Add(CreateDataColumn("Telephone", "Telnr"));
                    dtBlank.Columns.Add(CreateDataColumn("FaxNumber", "Faxnr"));
                    dtBlank.Columns.Add(CreateDataColumn("BankAccount", "Banknr"));
                    dtBlank.Columns.Add(CreateDataColumn("BankAccount2", "Pstbanknrd"));
                    dtBlank.Columns.Add(CreateDataColumn("betcond", "betcond"));
                    dtBlank.Columns.Add(CreateDataColumn("TermsOfPayment", ""));
                    // For ExactDos, VATnumber has no source column and CorrectCustomer fills it
                    // from btwdc through htBTWnummer. For ExactWin it maps to btw_nummer.
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("VATnumber", ""));
                        htBTWnummer = CreateLookupTableBTWnummer();

                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("VATnumber", "btw_nummer"));
                    }
                    // Rebuilt on every call, so it reflects the betcd.txt currently in temp.
                    htBetaaltermijn = CreateLookupTableBetaaltermijn();
                    break;
                case Plug.Tables.Supplier:
                    // Same layout as Customer, but with supplier source names such as crdnr and
                    // Banknr1.
                    dtBlank.TableName = "credit.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "crdnr"));
                    dtBlank.Columns.Add(CreateDataColumn("Name", "naam"));
                    dtBlank.Columns.Add(CreateDataColumn("Address", "Adres1"));
                    dtBlank.Columns.Add(CreateDataColumn("ZipCode", "Postcode"));
                    dtBlank.Columns.Add(CreateDataColumn("City", "Woonpl"));
                    dtBlank.Columns.Add(CreateDataColumn("Telephone", "Telnr"));
                    dtBlank.Columns.Add(CreateDataColumn("FaxNumber", "Faxnr"));
                    dtBlank.Columns.Add(CreateDataColumn("BankAccount", "Banknr1"));
                    dtBlank.Columns.Add(CreateDataColumn("BankAccount2", "Pstbanknrc"));
                    dtBlank.Columns.Add(CreateDataColumn("betcond", "betcond"));
                    dtBlank.Columns.Add(CreateDataColumn("TermsOfPayment", ""));
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("VATnumber", ""));
                        htBTWnummer = CreateLookupTableBTWnummer();
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("VATnumber", "btw_nummer"));
                    }
                    htBetaaltermijn = CreateLookupTableBetaaltermijn();
                    break;
                case Plug.Tables.Ledger:
                    dtBlank.TableName = "grtbk.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "reknr"));
                    // The description column differs by type: oms25 for ExactDos and oms25_0 for
                    // ExactWin. Journal, CostCenter and CostType follow the same rule.
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25_0"));
                    }
                    dtBlank.Columns.Add(CreateDataColumn("LedgerTypeID", "bal_vw"));
                    break;
                case Plug.Tables.Journal:
                    dtBlank.TableName = "dagbk.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "dagbknr"));
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25_0"));
                    }
                    dtBlank.Columns.Add(CreateDataColumn("JournalTypeID", "type_dgbk"));
                    dtBlank.Columns.Add(CreateDataColumn("LedgerCode", "reknr"));
                    break;
                case Plug.Tables.CostCenter:
                    dtBlank.TableName = "kstpl.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "kstplcode"));
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25_0"));
                    }
                    break;
                case Plug.Tables.CostType:
                    dtBlank.TableName = "kstdr.txt";
                    dtBlank.Columns.Add(CreateDataColumn("Code", "kstdrcode"));
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms25_0"));
                    }
                    break;
                case Plug.Tables.VATcode:
                    dtBlank.TableName = "btwtrs.txt";
                    // Both the code and the name source columns differ by type here.
                    if (ExactType == enmExactType.ExactDos)
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Code", "btwtrscode"));
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms30"));
                    }
                    else
                    {
                        dtBlank.Columns.Add(CreateDataColumn("Code", "btwtrans"));
                        dtBlank.Columns.Add(CreateDataColumn("Name", "oms30_0"));
                    }
                    dtBlank.Columns.Add(CreateDataColumn("Percentage", "btwper"));
                    dtBlank.Columns.Add(CreateDataColumn("LedgerCodeReceivableVAT", "reknr"));
                    dtBlank.Columns.Add(CreateDataColumn("LedgerCodePayableVAT", "rek_btw_vk"));
                    break;
                case Plug.Tables.LedgerMutation:
                    dtBlank.TableName = "gbkmut.txt";
                    dtBlank.Columns.Add(CreateDataColumn("LedgerCode", "reknr"));
                    dtBlank.Columns.Add(CreateDataColumn("JournalEntryNumber", "bkstnr"));
                    dtBlank.Columns.Add(CreateDataColumn("JournalCode", "dagbknr"));
                    dtBlank.Columns.Add(CreateDataColumn("Date", "datum"));
                    dtBlank.Columns.Add(CreateDataColumn("SupplierCode", "crdnr"));
                    dtBlank.Columns.Add(CreateDataColumn("CustomerCode", "debnr"));
                    dtBlank.Columns.Add(CreateDataColumn("CostCenterCode", "kstplcode"));
                    dtBlank.Columns.Add(CreateDataColumn("CostTypeCode", "kstdrcode"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialYear", "bkjrcode"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialPeriod", "periode"));
                    // Amount keeps the signed source value. CorrectLedgerMutationRow splits
                    // DebitAmount and CreditAmount from it.
                    dtBlank.Columns.Add(CreateDataColumn("Amount", "bdr_hfl"));
                    dtBlank.Columns.Add(CreateDataColumn("DebitAmount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("CreditAmount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("Description", "oms25"));
                    // VATamount, together with the relation codes, JournalEntryNumber and
                    // JournalCode, feeds UpdateLookupTableBTWbedrag.
                    dtBlank.Columns.Add(CreateDataColumn("VATcode", "btw_code"));
                    dtBlank.Columns.Add(CreateDataColumn("VATamount", "btw_bdr_3"));
                    break;
                case Plug.Tables.CustomerMutation:
                    dtBlank.TableName = "debmut.txt";
                    dtBlank.Columns.Add(CreateDataColumn("CustomerCode", "debnr"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialYear", "bkjrcode"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialPeriod", "periode"));
                    dtBlank.Columns.Add(CreateDataColumn("JournalCode", "dagbknr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceNumber", "bkstnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceDate", "datum"));
                    dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    dtBlank.Columns.Add(CreateDataColumn("TotalAmount", "bdr_hfl"));
                    // CorrectCustomerMutation fills VATamount and NettAmount. bkstnr_fa is the
                    // entry number it uses to find the VAT total.
                    dtBlank.Columns.Add(CreateDataColumn("VATamount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("NettAmount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("bkstnr_fa", "bkstnr_fa"));
                    break;
                case Plug.Tables.SupplierMutation:
                    dtBlank.TableName = "crdmut.txt";
                    // The supplier code is read from lev_crdnr. CorrectSupplierMutation uses it in
                    // the S key.
                    dtBlank.Columns.Add(CreateDataColumn("SupplierCode", "lev_crdnr"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialYear", "bkjrcode"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialPeriod", "periode"));
                    dtBlank.Columns.Add(CreateDataColumn("JournalCode", "dagbknr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceNumber", "bkstnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceDate", "datum"));
                    dtBlank.Columns.Add(CreateDataColumn("Name", "oms25"));
                    dtBlank.Columns.Add(CreateDataColumn("TotalAmount", "bdr_hfl"));
                    dtBlank.Columns.Add(CreateDataColumn("VATamount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("NettAmount", ""));
                    dtBlank.Columns.Add(CreateDataColumn("bkstnr_fa", "bkstnr_fa"));
                    break;
                case Plug.Tables.AccountsPayable:
                    dtBlank.TableName = "cropen.txt";
                    dtBlank.Columns.Add(CreateDataColumn("SupplierCode", "crdnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceNumber", "bkstnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceDate", "datum"));
                    dtBlank.Columns.Add(CreateDataColumn("DueDate", "vervdatfak"));
                    dtBlank.Columns.Add(CreateDataColumn("Description", "oms25"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialYear", "bkjrcode"));
                    // InvoiceAmount and InvoiceAmountCurrency both read oorsprbdr.
                    // CorrectAccountsPayable then multiplies only InvoiceAmount by Koers.
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceAmount", "oorsprbdr"));
                    dtBlank.Columns.Add(CreateDataColumn("OpenAmount", "bdr_na_vrw"));
                    dtBlank.Columns.Add(CreateDataColumn("CurrencyCode", "valcode"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceAmountCurrency", "oorsprbdr"));
                    dtBlank.Columns.Add(CreateDataColumn("OpenAmountCurrency", "val_na_vrw"));
                    dtBlank.Columns.Add(CreateDataColumn("Koers", "Koers"));
                    break;
                case Plug.Tables.AccountsReceivable:
                    dtBlank.TableName = "dbopen.txt";
                    dtBlank.Columns.Add(CreateDataColumn("CustomerCode", "debnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceNumber", "bkstnr"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceDate", "datum"));
                    dtBlank.Columns.Add(CreateDataColumn("DueDate", "vervdatfak"));
                    dtBlank.Columns.Add(CreateDataColumn("Description", "oms25"));
                    dtBlank.Columns.Add(CreateDataColumn("FinancialYear", "bkjrcode"));
                    // Same as AccountsPayable, plus ReminderCode from aanm.
                    dtBlank.Columns.Add(CreateDataColumn("ReminderCode", "aanm"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceAmount", "oorsprbdr"));
                    dtBlank.Columns.Add(CreateDataColumn("OpenAmount", "bdr_na_vrw"));
                    dtBlank.Columns.Add(CreateDataColumn("CurrencyCode", "valcode"));
                    dtBlank.Columns.Add(CreateDataColumn("InvoiceAmountCurrency", "oorsprbdr"));
                    dtBlank.Columns.Add(CreateDataColumn("OpenAmountCurrency", "val_na_vrw"));
                    dtBlank.Columns.Add(CreateDataColumn("Koers", "Koers"));
                    break;
            }
            return dtBlank;
        }

        /// <summary>
        /// ColumnName is the target name. Caption holds the source column name, or is empty when
        /// there is none. The column keeps the default string data type.
        /// </summary>
        private DataColumn CreateDataColumn(string ColumnName, string Caption)
        {
            DataColumn dc = new DataColumn(ColumnName);
            dc.Caption = Caption;
            return dc;
        }

        /// <summary>
        /// Sends the row to the correction for its table and returns it, with the row's fields
        /// changed in place. CostCenter, CostType and any unlisted table pass through unchanged.
        /// Customer and Supplier rows need the lookups built by GetEmptyDataTableAndLookupTables.
        /// </summary>
        public DataRow CorrectRow(Plug.Tables Table, DataRow dr)
        {
            switch (Table)
            {
                case Plug.Tables.Customer:
                    dr = CorrectCustomer(dr);
                    break;
                case Plug.Tables.Supplier:
                    dr = CorrectSupplier(dr);
                    break;
                case Plug.Tables.Ledger:
                    dr = CorrectLedger(dr);
                    break;
                case Plug.Tables.Journal:
                    dr = CorrectJournal(dr);
                    break;
                case Plug.Tables.VATcode:
                    dr = CorrectVATcode(dr);
                    break;
                case Plug.Tables.CustomerMutation:
                    dr = CorrectCustomerMutation(dr);
                    break;
                case Plug.Tables.SupplierMutation:
                    dr = CorrectSupplierMutation(dr);
                    break;
                case Plug.Tables.AccountsReceivable:
                    dr = CorrectAccountsReceivable(dr);
                    break;
                case Plug.Tables.AccountsPayable:
                    dr = CorrectAccountsPayable(dr);
                    break;
                case Plug.Tables.LedgerMutation:
                    // Each ledger mutation row adds its VAT to htBTWbedrag, so all of them must
                    // pass through here before customer or supplier mutation rows, which read
                    // those totals.
                    UpdateLookupTableBTWbedrag(dr);
                    dr = CorrectLedgerMutationRow(dr);
                    break;
                default:
                    break;
            }
            return dr;
        }

        /// <summary>
        /// Fills TermsOfPayment from htBetaaltermijn using the row's betcond, untrimmed; if nothing
        /// matches, the field keeps its value. For ExactDos, VATnumber comes from the btwdc entry
        /// keyed D plus the trimmed code, such as D|1001.
        /// </summary>
        private DataRow CorrectCustomer(DataRow dr)
        {
            string sBetaaltermijn = "";
            sBetaaltermijn = dr["betcond"].ToString();
            if (htBetaaltermijn.ContainsKey(sBetaaltermijn))
            {
                dr["TermsOfPayment"] = htBetaaltermijn[sBetaaltermijn];
            }
            if (ExactType == enmExactType.ExactDos)
            {
                string sBTWnummerKey = "D|" + dr["Code"].ToString().Trim();
                if (htBTWnummer.ContainsKey(sBTWnummerKey))
                {
                    dr["VATnumber"] = htBTWnummer[sBTWnummerKey];
                }
            }
            return dr;
        }

        /// <summary>
        /// Same as CorrectCustomer, but btwdc keys use the C prefix, such as C|2001.
        /// </summary>
        private DataRow CorrectSupplier(DataRow dr)
        {
            string sBetaaltermijn = "";
            sBetaaltermijn = dr["betcond"].ToString();
            if (htBetaaltermijn.ContainsKey(sBetaaltermijn))
            {
                dr["TermsOfPayment"] = htBetaaltermijn[sBetaaltermijn];
            }

            if (ExactType == enmExactType.ExactDos)
            {
                string sBTWnummerKey = "C|" + dr["Code"].ToString().Trim();
                if (htBTWnummer.ContainsKey(sBTWnummerKey))
                {
                    dr["VATnumber"] = htBTWnummer[sBTWnummerKey];
                }
            }

            return dr;
        }

        private DataRow CorrectJournal(DataRow dr)
        {
            //Journal Types:
            //InvTypeManual = 1
            //InvTypeReceipt = 2
            //InvTypeCreditCard = 3
            //InvTypeMemorial = 4
            //Exact Globe Journal Type :
            //I = Inkoop -> InvTypeReceipt
            //V = Verkoop -> InvTypeCreditCard
            //M = Memoriaal -> InvTypeMemorial
            //O = Open balances (only used in financial year 0)
            switch (dr["JournalTypeID"].ToString().ToUpper())
            {
                case "I":
                    dr["JournalTypeID"] = "2";
                    break;
                case "V":
                    dr["JournalTypeID"] = "3";
                    break;
                case "M":
                    dr["JournalTypeID"] = "4";
                    break;
                // Every other letter, including O and an empty value, becomes 1.
                default:
                    dr["JournalTypeID"] = "1";
                    break;
            }
            return dr;
        }

        private DataRow CorrectLedger(DataRow dr)
        {
            // Only B, in either case, maps to 1. Everything else, including an empty value, maps
            // to 2.
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "B":
                    //balans
                    dr["LedgerTypeID"] = "1";
                    break;
                default:
                    //winst- en verliesrekening
                    dr["LedgerTypeID"] = "2";
                    break;
            }
            return dr;
        }

        private DataRow CorrectVATcode(DataRow dr)
        {
            try
            {
                int i = 0;
                // Only whole numbers parse: 21 becomes 0.21, while 21,5, an empty value or other
                // text throws and leaves the value as it was read.
                i = int.Parse(dr["Percentage"].ToString());
                dr["Percentage"] = i / 100m;
            }
            catch { }
            return dr;
        }

        private DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            string s = dr["Amount"].ToString();
            // Any minus sign marks a credit. -125,50 gives debit 0 and credit 125,50, while 125,50
            // gives credit 0 and debit 125,50. Zero counts as a debit. Amount itself is left
            // unchanged.
            if (s.IndexOf("-") != -1) //negative amount, move from Amount field to Credit field
            {
                dr["DebitAmount"] = "0";
                dr["CreditAmount"] = s.Replace("-", "");
            }
            else
            {
                dr["CreditAmount"] = "0";
                dr["DebitAmount"] = dr["Amount"];
            }
            return dr;
        }

        /// <summary>
        /// Sets VATamount to the VAT total collected from ledger mutations for this customer,
        /// bkstnr_fa and journal, or to 0 if there is none. NettAmount becomes TotalAmount minus
        /// that total, so TotalAmount 121,00 with a stored total of 21 gives 100.
        /// </summary>
        private DataRow CorrectCustomerMutation(DataRow dr)
        {
            dr["VATamount"] = "0";

            // Matches bkstnr_fa, not InvoiceNumber, against the JournalEntryNumber of ledger
            // mutation rows, with a key such as C|1001|2300015|70.
            string sInvoiceNumberPK = CreatePrimaryKeyForCustomerInvoiceVATamount(dr["CustomerCode"].ToString().Trim(), dr["bkstnr_fa"].ToString().Trim(), dr["JournalCode"].ToString().Trim());
            if (htBTWbedrag.ContainsKey(sInvoiceNumberPK))
            {
                dr["VATamount"] = htBTWbedrag[sInvoiceNumberPK];
            }

            try
            {
                // TotalAmount is parsed with nfi; VATamount is stored by the row in the current
                // culture and parsed with it. On failure NettAmount falls back
                // to TotalAmount.
                dr["NettAmount"] = Decimal.Parse(dr["TotalAmount"].ToString(), nfi) - Decimal.Parse(dr["VATamount"].ToString());
            }
            catch { dr["NettAmount"] = dr["TotalAmount"]; }
            return dr;
        }

        /// <summary>
        /// Mirror of CorrectCustomerMutation, using the S key prefix and SupplierCode.
        /// </summary>
        private DataRow CorrectSupplierMutation(DataRow dr)
        {
            dr["VATamount"] = "0";

            string sInvoiceNumberPK = CreatePrimaryKeyForSupplierInvoiceVATamount(dr["SupplierCode"].ToString().Trim(), dr["bkstnr_fa"].ToString().Trim(), dr["JournalCode"].ToString().Trim());
            if (htBTWbedrag.ContainsKey(sInvoiceNumberPK))
            {
                dr["VATamount"] = htBTWbedrag[sInvoiceNumberPK];
            }

            try
            {
                // Same parsing and fallback to TotalAmount as in CorrectCustomerMutation.
                dr["NettAmount"] = Decimal.Parse(dr["TotalAmount"].ToString(), nfi) - Decimal.Parse(dr["VATamount"].ToString());
            }
            catch { dr["NettAmount"] = dr["TotalAmount"]; }
            return dr;
        }

        /// <summary>
        /// When Koers parses above zero, InvoiceAmount becomes InvoiceAmount times Koers, written
        /// back with a comma decimal: 100,00 at 1,10 gives 110,0000. OpenAmount and the currency
        /// columns are left as they are. A zero, negative or unparsable Koers, or an unparsable
        /// amount, leaves the row unchanged.
        /// </summary>
        private DataRow CorrectAccountsReceivable(DataRow dr)
        {
            try
            {
                decimal dKoers = decimal.Parse(dr["Koers"].ToString(), nfi);
                if (dKoers > 0)
                {
                    decimal dInvoiceAmount = decimal.Parse(dr["InvoiceAmount"].ToString(), nfi);
                    decimal dInvoiceAmountCorrected = dInvoiceAmount * dKoers;
                    // decimal.ToString uses the current culture, so a dot decimal is turned into a
                    // comma to match the format nfi parses.
                    dr["InvoiceAmount"] = dInvoiceAmountCorrected.ToString().Replace(".", ",");
                }
            }
            catch
            { }
            return dr;
        }

        /// <summary>
        /// Same conversion as CorrectAccountsReceivable, applied to payables.
        /// </summary>
        private DataRow CorrectAccountsPayable(DataRow dr)
        {
            try
            {
                decimal dKoers = decimal.Parse(dr["Koers"].ToString(), nfi);
                if (dKoers > 0)
                {
                    decimal dInvoiceAmount = decimal.Parse(dr["InvoiceAmount"].ToString(), nfi);
                    decimal dInvoiceAmountCorrected = dInvoiceAmount * dKoers;
                    dr["InvoiceAmount"] = dInvoiceAmountCorrected.ToString().Replace(".", ",");
                }
            }
            catch
            { }

            return dr;
        }

        #region NEW - LOOKUP TABLES
        /// <summary>
        /// Reads temp\betcd.txt row by row until GetNextRow returns null and maps betcond to
        /// termijn. The first row for each betcond wins. A file that does not open gives an empty
        /// table, and CloseFile is called either way.
        /// </summary>
        private Hashtable CreateLookupTableBetaaltermijn()
        {
            Hashtable htBetaaltermijn = new Hashtable();
            DataRow dr;
            CSVFile csv = new CSVFile();

            #region FILL TABLE betcd (betaaltermijnen)
            //  → betcond -> termijn

            if (csv.OpenFile(Global.ApplicationDataFolder + "\\temp\\betcd.txt"))
            {
                dr = csv.GetNextRow();
                while (dr != null)
                {
                    if (!htBetaaltermijn.ContainsKey(dr["betcond"]))
                    {
                        htBetaaltermijn.Add(dr["betcond"], dr["termijn"]);
                    }
                    dr = csv.GetNextRow();
                }
            }
            #endregion

            csv.CloseFile();
            csv = null;
            return htBetaaltermijn;
        }

        /// <summary>
        /// Reads temp\btwdc.txt the same way. Each key is the trimmed, upper-cased code_dc, a bar,
        /// and the trimmed nummer_dc, such as D|1001. The first row for each key wins.
        /// </summary>
        private Hashtable CreateLookupTableBTWnummer()
        {
            Hashtable htBTWnummer = new Hashtable();
            DataRow dr;
            CSVFile csv = new CSVFile();

            #region FILL TABLE btwdc 
            // → crediteur+debnr -> btw_nummer

            if (csv.OpenFile(Global.ApplicationDataFolder + "\\temp\\btwdc.txt"))
            {
                dr = csv.GetNextRow();
                while (dr != null)
                {
                    string sKey = dr["code_dc"].ToString().Trim().ToUpper() + "|" + dr["nummer_dc"].ToString().Trim();
                    if (!htBTWnummer.ContainsKey(sKey))
                    {
                        htBTWnummer.Add(sKey, dr["btw_nummer"]);
                    }
                    dr = csv.GetNextRow();
                }
            }
            #endregion
            csv.CloseFile();
            csv = null;
            return htBTWnummer;
        }

        /// <summary>
        /// Adds one ledger mutation's VAT to the running total for its invoice key. Rows that lack
        /// an entry number or a VAT amount, or whose amount is zero or unparsable, add nothing.
        /// </summary>
        private void UpdateLookupTableBTWbedrag(DataRow drLedgerMutation)
        {
            //For the debmut/crdmut table, we need to look up the amount of VAT for each
            //Invoice created through CustomerCode/InvoiceNumber

            if (htBTWbedrag == null)
            {
                // The constructor already sets this through DeleteTemporaryFiles, so this only
                // covers a null value.
                htBTWbedrag = new Hashtable();
            }

            if (drLedgerMutation["JournalEntryNumber"].ToString().Trim() == "" || drLedgerMutation["VATamount"].ToString().Trim() == "")
            {
                return;
            }

            // The sign is flipped: a VATamount of -21,00 is stored as 21, and 21,00 as -21.
            decimal dVATamount = new decimal(0);
            try
            {
                // The parse uses nfi. An unparsable amount stays 0 and is skipped,
                // like a real zero.
                dVATamount = new decimal(-1) * (decimal.Parse(drLedgerMutation["VATamount"].ToString(), nfi));
            }
            catch { }
            if (dVATamount == 0) { return; }


            string sInvoiceNumberPK = "";
            // A row with a customer code adds to its C key. Two rows for customer 1001, entry
            // 2300015 and journal 70 with VAT -15,00 and -6,00 end at 21 under C|1001|2300015|70.
            if (drLedgerMutation["CustomerCode"].ToString().Trim() != "")
            {
                sInvoiceNumberPK = CreatePrimaryKeyForCustomerInvoiceVATamount(drLedgerMutation["CustomerCode"].ToString().Trim(), drLedgerMutation["JournalEntryNumber"].ToString().Trim(), drLedgerMutation["JournalCode"].ToString().Trim());
                if (htBTWbedrag.ContainsKey(sInvoiceNumberPK))
                {
                    dVATamount = dVATamount + (decimal)htBTWbedrag[sInvoiceNumberPK];
                    htBTWbedrag[sInvoiceNumberPK] = dVATamount;
                }
                else
                {
                    htBTWbedrag.Add(sInvoiceNumberPK, dVATamount);
                }

            }

            // A row with a supplier code updates its S key in the same way, starting from
            // dVATamount as it stands at this point.
            if (drLedgerMutation["SupplierCode"].ToString().Trim() != "")
            {
                sInvoiceNumberPK = CreatePrimaryKeyForSupplierInvoiceVATamount(drLedgerMutation["SupplierCode"].ToString().Trim(), drLedgerMutation["JournalEntryNumber"].ToString().Trim(), drLedgerMutation["JournalCode"].ToString().Trim());
                if (htBTWbedrag.ContainsKey(sInvoiceNumberPK))
                {
                    dVATamount = dVATamount + (decimal)htBTWbedrag[sInvoiceNumberPK];
                    htBTWbedrag[sInvoiceNumberPK] = dVATamount;
                }
                else
                {
                    htBTWbedrag.Add(sInvoiceNumberPK, dVATamount);
                }
            }

        }

        /// <summary>
        /// Public so that callers can build the same keys that htBTWbedrag uses.
        /// </summary>
        public string CreatePrimaryKeyForCustomerInvoiceVATamount(string CustomerCode, string InvoiceNumber, string JournalCode)
        {
            return CreatePrimaryKeyForInvoiceVATamount("C", CustomerCode, InvoiceNumber, JournalCode);
        }
        public string CreatePrimaryKeyForSupplierInvoiceVATamount(string SupplierCode, string InvoiceNumber, string JournalCode)
        {
            return CreatePrimaryKeyForInvoiceVATamount("S", SupplierCode, InvoiceNumber, JournalCode);
        }
        /// <summary>
        /// Joins the type letter, relation code, entry number and journal with bars, so S, 2001,
        /// 2300020 and 60 give S|2001|2300020|60. Inputs are used as given, and the callers in this
        /// class trim them first.
        /// </summary>
        private string CreatePrimaryKeyForInvoiceVATamount(string Code, string RelationCode, string InvoiceNumber, string JournalCode)
        {
            return Code + "|" + RelationCode + "|" + InvoiceNumber + "|" + JournalCode;
        }

        #endregion
    }


}
