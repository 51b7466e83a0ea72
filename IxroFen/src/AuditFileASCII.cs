/*
 * Reads a fixed-width ASCII audit file through the Jet OLE DB text driver and hands its records
 * back one at a time as DataRows reshaped for the package that produced the file. SetAuditFile
 * parses the file's first line into drHeader, detects the source package from the product field,
 * normalises the financial year and copies the file to AuditFile.txt in the same folder. InitTable
 * opens a connection on that folder, writes schema.ini with the column layout, runs the rewritten
 * query and builds an empty string-typed DataTable from the result's column names. GetNextRow then
 * re-runs the stored query, fills one reused row per call and passes it through a per-table
 * correction that may reject it with Delete. Software, FinancialYear, the period bounds,
 * CurrentSQL, dtTable and the open reader are shared across these calls, so SetAuditFile must run
 * first and InitTable must succeed before GetNextRow.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using SA_Addin_for_Excel;
using Xceed.Zip;
using U4_AccountAnalyser;

namespace IxroFen
{
    public class AuditFileASCII
    {
        /// <summary>
        /// Table kind chosen in InitTable; GetNextRow switches on it to pick which correction
        /// method reshapes each row.
        /// </summary>
        Plug.Tables CurrentTable;
        /// <summary>
        /// Query text after InitTable's rewrites; GetNextRow executes it again when it opens its
        /// own reader.
        /// </summary>
        string CurrentSQL;
        /// <summary>
        /// Reader that GetNextRow keeps open across calls; null means the next call must open a new
        /// connection and reader.
        /// </summary>
        OleDbDataReader rdr = null;
        /// <summary>
        /// Schema-only table built in InitTable; GetNextRow reuses its single row as a buffer, so a
        /// caller must read a returned row before asking for the next one.
        /// </summary>
        DataTable dtTable = null;
        /// <summary>
        /// Detached header row filled from the file's first line; SetFinancialYear later rewrites
        /// fiscalYear to a four-digit year.
        /// </summary>
        public DataRow drHeader;
        /// <summary>
        /// After a successful SetAuditFile this holds the copy's name, which doubles as the table
        /// name in queries and the section name in schema.ini; an empty value means no file is
        /// loaded.
        /// </summary>
        string AuditFileName="";
        /// <summary>
        /// Folder of the chosen file; used as the Jet Data Source, so every file in it is visible
        /// as a table.
        /// </summary>
        string AuditFileFolder="";
        /// <summary>
        /// Holds the current year until SetFinancialYear replaces it with the year taken from the
        /// header.
        /// </summary>
        public int FinancialYear = DateTime.Now.Year;
        /// <summary>
        /// With both bounds left at -1, any period of 0 or more is greater than
        /// FinancialPeriodTill, so callers must set both before reading ledger mutations or every
        /// row is rejected.
        /// </summary>
        public int FinancialPeriodFrom = -1;
        public int FinancialPeriodTill = -1;
        /// <summary>
        /// Connection opened by OpenConnection; InitTable and GetNextRow each open a fresh one.
        /// </summary>
        OleDbConnection oCon;
        /// <summary>
        /// Detected source package; it drives the schema.ini date column type, the journal query
        /// and every correction branch.
        /// </summary>
        SoftwareType Software;
	    /// <summary>
	    /// Grid that ShowProgress writes the running row count into.
	    /// </summary>
	    smGrid smProgress;

        public AuditFileASCII(smGrid _smProgress)
        {
	        // Only stores the grid; nothing is read from disk until SetAuditFile.
	        smProgress = _smProgress;
        }

        /*
         *	Deconstructor
         * 
         */
        ~AuditFileASCII()
        {
            // Runs when the garbage collector finalizes the object, so the copied file stays on
            // disk until then unless SetAuditFile replaces it first.
            RemoveCopyOfAuditFile();
        }

        /// <summary>
        /// Deletes the copy only when the current name ends in .txt; the initial empty name, and
        /// the name cleared after a failed header read, have no extension, so nothing is deleted in
        /// those states.
        /// </summary>
        void RemoveCopyOfAuditFile()
        {
            if (System.IO.Path.GetExtension(AuditFileName).ToLower() == ".txt")
            {
                System.IO.File.Delete(AuditFileFolder + "\\" + AuditFileName);
            }
        }

        /// <summary>
        /// Always returns a one-row table: an audit file holds a single administration, listed
        /// under a fixed name with dbname "1"; AcceptChanges leaves the row Unchanged.
        /// </summary>
        public DataTable GetAdministrations()
        {
            DataTable dt = new DataTable();
            dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("dbname");
            DataRow dr = dt.NewRow();
            dr["name"] = "Auditfile ASCII";
            dr["dbname"] = "1";
            dt.Rows.Add(dr);
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>
        /// Returns false after showing a message if the header can't be parsed or the copy fails;
        /// an unrecognised product only shows a message inside SetSoftwareType and still returns
        /// true.
        /// </summary>
        public bool SetAuditFile(string ASCIIauditFile)
        {
            // Must run before the name fields change, because afterwards the previous copy's name
            // is lost.
            RemoveCopyOfAuditFile();

            AuditFileName = System.IO.Path.GetFileName(ASCIIauditFile);
            AuditFileFolder = System.IO.Path.GetDirectoryName(ASCIIauditFile);
            try
            {
                // Reads the original file, since no copy exists yet; a too-short or empty first
                // line, a short product field or a non-numeric year throws inside these calls and
                // lands in the catch below.
                ReadHeaderInfo();
                SetSoftwareType();
                SetFinancialYear();
            }
            catch
            {
                Global.MsgBox("10075");
                // Clearing the name keeps RemoveCopyOfAuditFile from deleting anything for this
                // failed file.
                AuditFileName = "";
                return false;
            }

            try
            {
                AuditFileName = System.IO.Path.GetFileNameWithoutExtension(AuditFileName) + ".txt";
                // The copy always gets this fixed name, whatever the input was called;
                // schema.ini's section, the query placeholder and the .txt check in
                // RemoveCopyOfAuditFile all rely on it, and an existing file of that name is
                // overwritten.
                AuditFileName = "AuditFile.txt";
                System.IO.File.Copy(ASCIIauditFile, AuditFileFolder + "\\" + AuditFileName, true);
            }
	        catch
            {
                Global.MsgBox("10076");
		        return false;
	        }
            return true;
        }

        private void OpenConnection()
        {
            string sSQL = "";
            try
            {
                // Jet's text driver treats the folder as the database and each file as a table;
                // the column layout itself comes from the schema.ini written after the connection
                // opens.
                sSQL = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + AuditFileFolder + ";Extended Properties='text;FMT=FixedLength;HDR=YES'";
                oCon = new OleDbConnection(sSQL);
            }
            catch (Exception e)
            {
								// A malformed connection string is reported and leaves oCon null;
								// the caller then fails when it uses the connection.
								Global.MsgBox("10077", e.Message, sSQL);
                oCon = null;
                return;
            }
            // Open sits outside the try, so a failure here propagates to InitTable or GetNextRow
            // and on to their callers.
            oCon.Open();
            CreateSchemaIni();
        }


        /// <summary>
        /// Writes the layout for AuditFile.txt only, because the section header is the file name: a
        /// header line followed by 32 fixed-width columns totalling 496 characters per record.
        /// </summary>
        public void CreateSchemaIni()
        {
            DeleteSchemaIni();

            System.IO.FileInfo f = new System.IO.FileInfo(AuditFileFolder + @"\schema.ini");
            System.IO.StreamWriter sw = f.CreateText();
            sw.WriteLine("[" + AuditFileName + "]");
            // The file's first line is the header that ReadHeaderInfo parsed, so the driver must
            // skip it as data.
            sw.WriteLine("ColNameHeader=True");
            sw.WriteLine("Format=FixedLength");
            sw.WriteLine("MaxScanRows=0");
            sw.WriteLine("CharacterSet=ANSI");
            sw.WriteLine("DecimalSymbol=.");
            sw.WriteLine("Col1=Dagboekcode text width 20");
            sw.WriteLine("Col2=Dagboekomschrijving text width 30");
            sw.WriteLine("Col3=Periode text width 5");
            sw.WriteLine("Col4=Volgnummer text width 10");
            sw.WriteLine("Col5=Regelnummer short width 5");
            sw.WriteLine("Col6=Identificatie_Journaalpost text width 20");
            // For these two source types the Datum column arrives as its raw string; the Cash
            // branch of CorrectLedgerMutationRow parses that string itself, and the Syntess branch
            // rebuilds Date from MutatieDatum.
            if ((Software == SoftwareType.Cash) || (Software == SoftwareType.Syntess))
            {
                sw.WriteLine("Col7=Datum text width 10");				// date as string
            }
            else
            {
                // For every other type the driver converts the field to a DateTime, which then
                // becomes a culture-formatted string in the string-typed dtTable.
                sw.WriteLine("Col7=Datum DateTime width 10");			// or date as date
            }

            sw.WriteLine("Col8=Grootboekrekeningcode text width 15");
            sw.WriteLine("Col9=Soort_Grootboekrekening text width 5");
            sw.WriteLine("Col10=Cluster_Grootboekrekening text width 15");
            sw.WriteLine("Col11=Grootboekrekeningnaam text width 30");
            sw.WriteLine("Col12=Mutatiedatum text width 10");
            sw.WriteLine("Col13=Boekstuknummer text width 15");
            sw.WriteLine("Col14=Soort_mutatie text width 5");
            sw.WriteLine("Col15=Relatie_andere_administraties text width 15");
            sw.WriteLine("Col16=Kostenplaats text width 15");
            sw.WriteLine("Col17=Kostensoort text width 15");
            sw.WriteLine("Col18=Kostendragen text width 15");
            sw.WriteLine("Col19=Omschrijving text width 30");
            // Amounts are read as text and converted later by CorrectLedgerMutationRow, which
            // strips separators and divides by 100.
            sw.WriteLine("Col20=Debet_bedrag text width 16");
            sw.WriteLine("Col21=Credit_bedrag text width 16");
            sw.WriteLine("Col22=BTW_code text width 5");
            sw.WriteLine("Col23=Valuta text width 10");
            sw.WriteLine("Col24=Koers text width 13");
            sw.WriteLine("Col25=DebCred_nummer text width 15");
            sw.WriteLine("Col26=DebCred_soort text width 5");
            sw.WriteLine("Col27=DebCred_fiscaalnummer text width 16");
            sw.WriteLine("Col28=DebCred_naam text width 30");
            sw.WriteLine("Col29=DebCred_adres text width 30");
            sw.WriteLine("Col30=DebCred_postcode text width 10");
            sw.WriteLine("Col31=DebCred_plaats text width 30");
            sw.WriteLine("Col32=DebCred_land text width 15");
            sw.Close();
        }

        /// <summary>
        /// Does nothing when no schema.ini exists.
        /// </summary>
        private void DeleteSchemaIni()
        {
            System.IO.FileInfo f = new System.IO.FileInfo(AuditFileFolder + @"\schema.ini");
            if (f.Exists)
            {
                f.Delete();
            }
            f = null;
        }

        /// <summary>
        /// Requires oCon to be non-null, otherwise Close throws.
        /// </summary>
        private void CloseConnection()
        {
            oCon.Close();
            DeleteSchemaIni();
            oCon = null;
        }


        /// <summary>
        /// Returns false when the query yields no rows; dtTable then stays null, so GetNextRow must
        /// only be called after a true result.
        /// </summary>
        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            CurrentTable = Table;
            // Drops any reader left from an earlier pass so the next GetNextRow opens a fresh one
            // with the new CurrentSQL.
            CloseTable();
            OpenConnection();

            // Jet SQL uses <> for inequality, and the literal token AuditFileName is replaced
            // textually, so a query such as SELECT * FROM AuditFileName ends up reading SELECT *
            // FROM AuditFile.txt.
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("AuditFileName", AuditFileName);
            CurrentSQL = Query;
            //	iMuis: there is now real tables. We must create one
            if ((Software == SoftwareType.iMuis) && (CurrentTable == Plug.Tables.Journal))
            {
                // Builds the journal list from the mutation lines themselves: each distinct
                // Dagboekcode becomes Code, the first matching Dagboekomschrijving becomes Name,
                // and every journal gets the constant JournalTypeID '4'.
                CurrentSQL = "SELECT DISTINCT j.Dagboekcode as Code, (SELECT TOP 1 j2.Dagboekomschrijving from "
                    + AuditFileName + " j2 where j2.Dagboekcode=j.Dagboekcode) as Name,  '4' as JournalTypeID FROM "
                    + AuditFileName + " as j";
            }
            
            OleDbCommand cmdSelect;
            OleDbDataReader reader;

            cmdSelect = new System.Data.OleDb.OleDbCommand(CurrentSQL, oCon);
            reader = cmdSelect.ExecuteReader();

            if (reader.HasRows == false)
            {
                return false;
            }


            // Columns.Add with only a name creates string columns, so every value GetNextRow
            // stores is converted to text.
            dtTable = new DataTable();
            for (Int32 i=0; i<reader.FieldCount; i++)
            {
                string sName = reader.GetName(i);
                if (sName == "Datum")
                    sName = "Date";
                dtTable.Columns.Add(sName);
            }


            // Reads through the result only to count it, reporting every 1000 rows and once at the
            // end; with 2500 rows the grid shows 1000, 2000 and then 2500, and the rows themselves
            // are discarded.
            if (CountRows)
            {
                int i = 0;
                while (reader.Read())
                {
                    i++;
                    if (i % 1000 == 0)
                        ShowProgress(i);
                }
                ShowProgress(i);
            }
            // This reader is never reused; GetNextRow starts its own from CurrentSQL.
            reader.Close();
            reader = null;

            return true;
        }

        /// <summary>
        /// Writes the count into the grid's Rows cell and pumps Windows messages so the UI repaints
        /// during long scans; any exception, for example from a grid that isn't shown, is ignored
        /// so counting continues.
        /// </summary>
        private void ShowProgress(int i)
        {
	        // If grid is visible
	        try 
            {
                smProgress.SetValue("Rows", i);
		        smProgress.Refresh();				// on grid
		        System.Windows.Forms.Application.DoEvents();
	        } 
            catch
            {
	        }
        }

        /// <summary>
        /// Returns a one-element array per record, or null at the end of data, when the query is
        /// empty or when Read fails; after a null the table is closed and a new InitTable is
        /// needed.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            OleDbCommand cmdSelect;

            if (rdr == null)
            {
                // The first call after InitTable or CloseTable opens a new connection, which also
                // rewrites schema.ini, and runs CurrentSQL again.
                OpenConnection();

                cmdSelect = new OleDbCommand(CurrentSQL, oCon);
                rdr = cmdSelect.ExecuteReader();

                if (rdr.HasRows == false)
                {
                    CloseTable();
                    return null;
                }
            }

            DataRow dr;
            // Read the data from OleDB database and insert it into non-constrained datarow
            try
            {
                // A failing Read, for example a field the driver cannot convert, is reported and
                // then ends the pass exactly like the end of data.
                if (rdr.Read() == false)
                {
                    CloseTable();
                    return null;
                }
            }
            catch (Exception e)
            {
						    Global.MsgBox("10049", e.Message);
                CloseTable();
                return null;
            }

            // A row rejected by the previous call's Delete may still sit in the table marked
            // Deleted; committing removes it, so Rows.Count drops to 0 and a fresh row is added
            // below.
            dtTable.AcceptChanges();
            if (dtTable.Rows.Count == 0)
            {
                dtTable.Rows.Add(dtTable.NewRow());
            }
            dr = dtTable.Rows[0];


            // Each field is reset to DBNull first because the row is reused; without that, a null
            // field would keep the previous record's value.
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                dr[i] = DBNull.Value;
                if (rdr.IsDBNull(i) == false)
                {
                    dr[i] = rdr.GetValue(i);
                }
            }

            // Rows of any other table kind, such as journals, are returned exactly as read.
            switch (CurrentTable)
            {
                case Plug.Tables.Ledger:
                    dr = CorrectLedgerRow(dr);
                    break;

                case Plug.Tables.Customer:
                    dr = CorrectCustomerRow(dr);
                    break;

                case Plug.Tables.Supplier:
                    dr = CorrectSupplierRow(dr);
                    break;

                case Plug.Tables.LedgerMutation:
                    dr = CorrectLedgerMutationRow(dr);
                    break;
            }
            DataRow[] Rows = new DataRow[1];
            Rows[0] = dr;
            return Rows;
        }


        /// <summary>
        /// Each step swallows its own exception, so calling this when rdr is already null just
        /// clears the fields; the connection is left as it is.
        /// </summary>
        public void CloseTable()
        {
            try
            {
                rdr.Close();
            }
            catch
            { }
            try
            {
                rdr = null;
            }
            catch
            { }
            try
            { 
                dtTable = null;
            }
            catch
            { }
        }

        /// <summary>
        /// Fixed character offsets on the first line: version at 0 for 12, product at 12 for 50,
        /// fiscal year at 82 for 15, company name at 112 for 50, city at 192 for 30 and creation
        /// date at 232 for 10; values keep their padding.
        /// </summary>
        void ReadHeaderInfo()
        {
            string strLine;
            System.IO.StreamReader sr = new System.IO.StreamReader(AuditFileFolder + @"\" + AuditFileName);
            // An empty file yields null here, and a line shorter than 222 characters makes the
            // Substring calls below throw; both end in SetAuditFile's catch.
            strLine = sr.ReadLine();
            sr.Close();

            DataTable dt = new DataTable();
            dt.Columns.Add("CompanyName");
            dt.Columns.Add("CompanyCity");
            dt.Columns.Add("fiscalYear");
            dt.Columns.Add("startDate");
            dt.Columns.Add("endDate");
            dt.Columns.Add("ProductID");
            dt.Columns.Add("ProductVersion");
            dt.Columns.Add("dateCreated");
            dt.Columns.Add("AuditFileVersion");

            drHeader = dt.NewRow();
            drHeader["CompanyName"] = strLine.Substring(112, 50);
            drHeader["CompanyCity"] = strLine.Substring(192, 30);
            drHeader["fiscalYear"] = strLine.Substring(82, 15);
            drHeader["startDate"] = "";
            drHeader["endDate"] = "";
            drHeader["ProductID"] = strLine.Substring(12, 50);
            drHeader["ProductVersion"] = "";
            drHeader["dateCreated"] = "";
            try
            {
                // The creation date is optional: a line shorter than 242 characters leaves the
                // empty string set above.
                drHeader["dateCreated"] = strLine.Substring(232, 10);
            }
            catch
            {
            }
            drHeader["AuditFileVersion"] = (strLine.Substring(0, 12));
        }

        /// <summary>
        /// Matches the trimmed, lower-cased product field against known prefixes in a fixed order,
        /// and the first match wins.
        /// </summary>
        void SetSoftwareType()
        {
            Software = SoftwareType.Unknown;
            // DataRow column lookup falls back to a case-insensitive match, so "ProductId" finds
            // the ProductID column.
            string sProduct = drHeader["ProductId"].ToString().Trim().ToLower();
            Global.AuditfileTag = drHeader["ProductId"].ToString();
            // Set to Y up front and switched to N only when no prefix matches at the end.
            Global.AuditfileSupported = "Y";

            if (sProduct.StartsWith("multivers"))
            {
                Software = SoftwareType.Multivers;
                return;
            }
            if (sProduct.StartsWith("accountview"))
            {
                Software = SoftwareType.AccountView;
                return;
            }
            if (sProduct.StartsWith("exact voor windows") || sProduct.StartsWith("exact globe"))
            {
                Software = SoftwareType.ExactWindows;
                return;
            }
            if (sProduct.StartsWith("nl 2.60.e"))
            {
                Software = SoftwareType.Navision;
                return;
            }
            // This longer prefix also starts with the prefix tested next for SoftwareType.Cash, so
            // it must stay before that test or those files would be classified as Cash.
            if (sProduct.StartsWith("cash&pay 10"))
            {
                Software = SoftwareType.CASHANDPAY;
                return;
            }
            if (sProduct.StartsWith("cash2000") | sProduct.StartsWith("cash.l07") | sProduct.StartsWith("cash"))
            {
                Software = SoftwareType.Cash;
                return;
            }
            if (sProduct.StartsWith("unit 4 / multivers cb"))
            {
                Software = SoftwareType.MultiversCB;
                return;
            }
            if (sProduct.StartsWith("sneldagboek"))
            {
                Software = SoftwareType.SnelstartDOS;
                return;
            }
            if (sProduct.StartsWith("minox"))
            {
                Software = SoftwareType.MINOX;
                return;
            }
            if (sProduct.StartsWith("freepack"))
            {
                Software = SoftwareType.FreePack;
                return;
            }
            if (sProduct.StartsWith("syntess"))
            {
                Software = SoftwareType.Syntess;
                return;
            }
            if (sProduct.StartsWith("company"))
            {
                Software = SoftwareType.CompAny;
                return;
            }
            if (sProduct.StartsWith("snelstart!boek"))
            {
                Software = SoftwareType.SnelStart653;
                // Compares characters 16 to 21 of the product text; a product string shorter than
                // 22 characters throws here, and SetAuditFile treats that as a failed file.
                if (string.Compare(sProduct.Substring(16, 6), "v7.44.") == 0)
                {
                    Software = SoftwareType.SnelStart744;
                }
                return;
            }
            if (sProduct.StartsWith("ijsselsoftware/datafin"))
            {
                Software = SoftwareType.DataFin9810;
                return;
            }
            if (sProduct.StartsWith("unit 4 multivers extended"))
            {
                Software = SoftwareType.MultiversExtended33;
                return;
            }
            if (sProduct.StartsWith("accis"))
            {
                Software = SoftwareType.AccisKluwer;
                return;
            }
            if (sProduct.StartsWith("imuis"))
            {
                Software = SoftwareType.iMuis;
                return;
            }
            if (sProduct.StartsWith("k&s software bv"))
            {
                Software = SoftwareType.KS_Software;
                return;
            }
            if (sProduct.StartsWith("fortuna"))
            {
                Software = SoftwareType.Fortuna707;
                return;
            }
            if (sProduct.StartsWith("nl 3.60"))
            {
                Software = SoftwareType.Navision360;
                return;
            }
            if (sProduct.StartsWith("afas dos financieel") || sProduct.StartsWith("afas dos financieel"))
            {
                Software = SoftwareType.AfasDos;
                return;
            }
            if (sProduct.StartsWith("plus integration"))
            {
                Software = SoftwareType.PlusIntTrans;
                return;
            }
            // A blank product with ".." after the first character of the fiscal year field is
            // classified as Finalist; this test must come before the plain blank-product test
            // below.
            if (sProduct.ToString().Trim() == "" && drHeader["fiscalYear"].ToString().IndexOf("..") > 0)
            {
                // '07.09.2006 - 07.09.2006'
                Software = SoftwareType.Finalist;
                return;
            }
            if (sProduct.ToString().Trim() == "")
            {
                Software = SoftwareType.EmptyName;
                return;
            }
            if (sProduct.StartsWith("adme-plus"))
            {
                Software = SoftwareType.ADMEPLUS;
                return;
            }
            if (sProduct.StartsWith("sera"))
            {
                Software = SoftwareType.Sera;
                return;
            }
            if (sProduct.StartsWith("baanerp 5.0c"))
            {
                Software = SoftwareType.BaanERP;
                return;
            }
            if (sProduct.StartsWith("versie 2006i"))
            {
                Software = SoftwareType.ROWAN;
                return;
            }
            if (sProduct.StartsWith("supportwin"))
            {
                Software = SoftwareType.SUPWIN;
                return;
            }
            if (sProduct.StartsWith("komas 7.0"))
            {
                Software = SoftwareType.KOMAS70;
                return;
            }
            if (sProduct.StartsWith("finas 54"))
            {
                Software = SoftwareType.FINAS54;
                return;
            }
            if (sProduct.StartsWith("intramed 4"))
            {
                Software = SoftwareType.INTRAMED445;
                return;
            }
            if (sProduct.StartsWith("accept f"))
            {
                Software = SoftwareType.Accept;
                return;
            }
            if (sProduct.StartsWith("twinfield "))
            {
                Software = SoftwareType.Twinfield;
                return;
            }
            if (sProduct.StartsWith("reeleezee"))
            {
                Software = SoftwareType.Reeleezee;
                return;
            }

            // No prefix matched: Software stays Unknown, the defaults in the correction methods
            // apply, and no exception is raised.
            Global.AuditfileSupported = "N";
            Global.MsgBox("10078", sProduct);
        }

        /// <summary>
        /// Turns the 15-character fiscal year field into a four-digit year, stores it in
        /// FinancialYear and writes it back to drHeader.
        /// </summary>
        void SetFinancialYear()
        {
            if (Software == SoftwareType.EmptyName)
            {
                // With no product name the field holds a date range; when index 1 is a dash, four
                // characters from index 5 are taken, otherwise four from index 6, and the generic
                // parse below reads them.
                if (drHeader["fiscalYear"].ToString().Substring(1, 1) == "-")
                {
                    // 01-02-2006 - 31-01-2007 -> 2007(??)
                    string s = drHeader["fiscalYear"].ToString().Substring(5, 4);
                    drHeader["fiscalYear"] = s;
                }
                else
                {
                    // 18-6-'98 - 17-6-'99
                    string s = drHeader["fiscalYear"].ToString().Substring(6, 4);
                    drHeader["fiscalYear"] = s;
                }
            }
            // Runs for every type, including those overridden below, so the first four characters
            // must parse as an integer or SetAuditFile fails; a value of 0 falls back to the
            // current year.
            FinancialYear = int.Parse(drHeader["fiscalYear"].ToString().Substring(0, 4));
            if (FinancialYear == 0)
            {
                FinancialYear = System.DateTime.Now.Year;
            }
            if (Software == SoftwareType.SnelStart744)
            {
                // For these types the year is read as two digits at index 4, or at index 0 for the
                // two types after them, and widened below.
                FinancialYear = int.Parse(drHeader["fiscalYear"].ToString().Substring(4, 2));
            }
            if (Software == SoftwareType.SnelStart653)
            {
                FinancialYear = int.Parse(drHeader["fiscalYear"].ToString().Substring(4, 2));
            }
            if (Software == SoftwareType.PlusIntTrans)
            {
                FinancialYear = int.Parse(drHeader["fiscalYear"].ToString().Substring(0, 2));
            }
            if (Software == SoftwareType.CASHANDPAY)
            {
                FinancialYear = int.Parse(drHeader["fiscalYear"].ToString().Substring(0, 2));
            }

            // Two-digit years below 90 become 20xx and 90 to 99 become 19xx: 7 becomes 2007 and 95
            // becomes 1995, while four-digit years pass both tests unchanged.
            if (FinancialYear < 90)
                FinancialYear = 2000 + FinancialYear;
            if (FinancialYear < 100)
                FinancialYear = 1900 + FinancialYear;
            drHeader["fiscalYear"] = FinancialYear.ToString();
        }



        /// <summary>
        /// Rewrites LedgerTypeID to "1" or "2" from the first letter of the source code; the query
        /// must expose a LedgerTypeID column or the lookup throws.
        /// </summary>
        DataRow CorrectLedgerRow(DataRow dr)
        {
            //
            //	Set the LedgerTypeID to value 1 [balance] or 2 [profit/loss]
            //
            string sLedgerType = dr["LedgerTypeID"].ToString().Trim().ToLower();

            switch (Software)
            {
                case SoftwareType.DataFin9810:
                    if (sLedgerType.StartsWith("a") || sLedgerType.StartsWith("p"))
                        dr["LedgerTypeID"] = "1";
                    else
                        dr["LedgerTypeID"] = "2";
                    break;

                case SoftwareType.MultiversExtended33:
                    if (sLedgerType.StartsWith("a") || sLedgerType.StartsWith("b"))
                        dr["LedgerTypeID"] = "1";
                    else
                        dr["LedgerTypeID"] = "2";
                    break;

                case SoftwareType.iMuis:
                    if (sLedgerType.StartsWith("a") || sLedgerType.StartsWith("p"))
                        dr["LedgerTypeID"] = "1";
                    else
                        dr["LedgerTypeID"] = "2";
                    break;



                // Only codes starting with b count as balance here; anything else, including an
                // empty code, becomes profit/loss.
                default:
                    if (sLedgerType.StartsWith("b"))
                        dr["LedgerTypeID"] = "1";
                    else
                        dr["LedgerTypeID"] = "2";
                    break;
            }

            return dr;
        }

        /// <summary>
        /// Keeps a row only when GetRelationType classifies its debcred_soort as Debtor; the switch
        /// below changes nothing, so the classification alone decides.
        /// </summary>
        DataRow CorrectCustomerRow(DataRow dr)
        {
            //
            // Debitors only
            //
            string sCreditDebetType = dr["debcred_soort"].ToString().Trim().ToLower();

            switch (Software)
            {
                case SoftwareType.AccountView:
                    // 1 = debitor
                    break;

                case SoftwareType.Multivers:
                    // 1 = debitor
                    break;

                case SoftwareType.ExactWindows:
                    // Debitoren = 2
                    break;

                case SoftwareType.Navision:
                    // Debiteur = 2
                    break;

                case SoftwareType.Cash:
                    // D = debitor
                    break;

                case SoftwareType.MultiversCB:
                    // 1 = debitor
                    break;

                case SoftwareType.SnelstartDOS:
                    // D = debitor
                    break;

                case SoftwareType.MINOX:
                    // D = debitor
                    break;


                case SoftwareType.FreePack:
                    // D = debitor
                    break;

                case SoftwareType.Syntess:
                    // 1 = debitor
                    break;

                case SoftwareType.CompAny:
                    break;

                case SoftwareType.SnelStart653:
                    break;

                case SoftwareType.SnelStart744:
                    break;

                case SoftwareType.DataFin9810:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.MultiversExtended33:
                    // D -> 1 = debitor
                    break;

                case SoftwareType.AccisKluwer:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.iMuis:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.KS_Software:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.Fortuna707:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.FINAS54:
                    // 1 = debiteur	
                    break;

                case SoftwareType.CASHANDPAY:
                    // D = debiteur	
                    break;
            }

            RelationType sType = GetRelationType(sCreditDebetType);
            if (sType != RelationType.Debtor)
            {
                // The rejected row is still returned, and the caller sees it through its RowState.
                dr.Delete();
            }
            return dr;
        }



        /// <summary>
        /// Mirror of CorrectCustomerRow: keeps only rows that GetRelationType classifies as Credtor
        /// and marks all others deleted.
        /// </summary>
        DataRow CorrectSupplierRow(DataRow dr)
        {
            //
            // Credetors only
            //
            string sCreditDebetType = dr["debcred_soort"].ToString().Trim().ToLower();

            switch (Software)
            {
                case SoftwareType.AccountView:
                    // 1 = debitor
                    break;

                case SoftwareType.Multivers:
                    // 1 = debitor
                    break;

                case SoftwareType.ExactWindows:
                    // Debitoren = 2
                    break;

                case SoftwareType.Navision:
                    // Debiteur = 2
                    break;

                case SoftwareType.Cash:
                    // D = debitor
                    break;

                case SoftwareType.MultiversCB:
                    // 1 = debitor
                    break;

                case SoftwareType.SnelstartDOS:
                    // D = debitor
                    break;

                case SoftwareType.MINOX:
                    // D = debitor
                    break;


                case SoftwareType.FreePack:
                    // D = debitor
                    break;

                case SoftwareType.Syntess:
                    // 1 = debitor
                    break;

                case SoftwareType.CompAny:
                    break;

                case SoftwareType.SnelStart653:
                    break;

                case SoftwareType.SnelStart744:
                    break;

                case SoftwareType.DataFin9810:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.MultiversExtended33:
                    // D -> 1 = debitor
                    break;

                case SoftwareType.AccisKluwer:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.iMuis:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.KS_Software:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.Fortuna707:
                    // "D", -> 2: debiteur	
                    break;

                case SoftwareType.FINAS54:
                    // 2 = crediteur	
                    break;

                case SoftwareType.CASHANDPAY:
                    // adj   2: crediteur	
                    break;
            }

            RelationType sType = GetRelationType(sCreditDebetType);
            if (sType != RelationType.Credtor)
            {
                dr.Delete();
            }
            return dr;
        }


        /// <summary>
        /// Unknown covers codes that fit neither side; CorrectLedgerMutationRow clears both
        /// relation codes for those rows.
        /// </summary>
        public enum RelationType
        { Unknown, Debtor, Credtor };

        /// <summary>
        /// The listed types use exact codes, and an unlisted code falls through to Unknown without
        /// trying the prefix rule; all other types classify by a leading c or d, so "k" is a
        /// creditor only for SoftwareType.DataFin9810 and SoftwareType.PlusIntTrans.
        /// </summary>
        RelationType GetRelationType(string Type)
        {
            Type = Type.ToLower();

            switch (Software)
            {
                case SoftwareType.SnelStart744:
                    if (Type == "cblid")
                        return RelationType.Credtor;
                    if (Type == "cred")
                        return RelationType.Debtor;
                    break;

                case SoftwareType.INTRAMED445:
                    // Every relation code is Unknown for this type, so its customer and supplier
                    // rows are all rejected.
                    return RelationType.Unknown;

                case SoftwareType.SnelStart653:
                    if (Type == "cred")
                        return RelationType.Credtor;
                    if (Type == "deb")
                        return RelationType.Debtor;
                    break;

                case SoftwareType.KOMAS70:
                    if (Type == "i")
                        return RelationType.Credtor;
                    if (Type == "v")
                        return RelationType.Debtor;
                    break;

                case SoftwareType.DataFin9810:
                case SoftwareType.PlusIntTrans:
                    if (Type == "k")
                        return RelationType.Credtor;
                    if (Type == "d")
                        return RelationType.Debtor;
                    break;

                default:
                    if (Type.StartsWith("c"))
                        return RelationType.Credtor;
                    if (Type.StartsWith("d"))
                        return RelationType.Debtor;
                    break;
            }
            return RelationType.Unknown;
        }

        /// <summary>
        /// Stamps the year, normalises Date and FinancialPeriod for the detected package, rejects
        /// rows outside the period bounds, clears the relation code on the wrong side and converts
        /// amounts from cents. Parse errors outside the try blocks propagate out of GetNextRow to
        /// its caller.
        /// </summary>
        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            // The header year is the default; the Cash, PlusIntTrans and ROWAN branches overwrite
            // it per row.
            dr["FinancialYear"] = FinancialYear;

            string sDate = "";
            if (dr["Date"] != (DBNull.Value))
            {
                // Because dtTable columns are strings, a Datum the driver typed as DateTime
                // arrives here as its culture-formatted text, which is what the DateTime.Parse
                // calls below read back.
                sDate = dr["Date"].ToString().Trim();
                dr["Date"] = sDate;
            }

            if (Software == SoftwareType.CASHANDPAY)
            {
                dr["Date"] = dr["MutatieDatum"];
                string s = dr["FinancialPeriod"].ToString();
                // Keeps characters 2 and 3 of the period field, so "1203" becomes "03", which the
                // range check later parses as 3.
                dr["FinancialPeriod"] = s.Substring(2, 2);
            }


            if (Software == SoftwareType.Cash)
            {
                if (dr["Date"] != (DBNull.Value))
                {
                    string s = dr["Date"].ToString();
                    int y = 0;
                    int m = 0;
                    int d = 0;
                    // Six characters are read as yymmdd with a two-digit year below 80 becoming
                    // 20xx (79 becomes 2079, 80 becomes 1980); other lengths are read as ddmm
                    // followed by a four-digit year, or year 2000 after a message when the length
                    // isn't 8.
                    if (s.Length == 6)
                    {
                        m = int.Parse(s.Substring(2, 2));
                        d = int.Parse(s.Substring(4, 2));
                        y = int.Parse(s.Substring(0, 2));
                        if (y < 80)
                            y = y + 2000;
                        else
                            y = y + 1900;
                    }
                    else
                    {
                        m = int.Parse(s.Substring(2, 2));
                        d = int.Parse(s.Substring(0, 2));
                        if (s.Length == 8)
                        {
                            y = int.Parse(s.Substring(4, 4));
                        }
                        else
                        {
                            Global.MsgBox("10079");
                            y = 2000;
                        }
                    }
                    DateTime dt = new DateTime(y, m, d);
                    dr["Date"] = dt;
                }
                // The period field packs year and period as yyPP: 9912 gives year 99, so 1999, and
                // period 12; 512 gives year 5, so 2005, and period 12.
                int y2 = int.Parse(dr["FinancialPeriod"].ToString()) / 100;
                if (y2 < 80)
                    y2 = y2 + 2000;
                else
                    y2 = y2 + 1900;
                dr["FinancialYear"] = y2.ToString();
                dr["FinancialPeriod"] = int.Parse(dr["FinancialPeriod"].ToString()) % 100;
            }
            if (Software == SoftwareType.Navision)
            {
                try
                {
                    // Parsing uses the current culture; the month becomes the period, and an
                    // unparsable date is reported with every column:value pair and the row is
                    // rejected.
                    DateTime dt = DateTime.Parse(sDate);
                    int pm = dt.Month;
                    dr["FinancialPeriod"] = pm;
                }
                catch
                {
                    string sText = "";
                    foreach (DataColumn dc in dr.Table.Columns)
                    {
                        sText = sText + dc.ColumnName + ":" + dr[dc].ToString() + "\r\n";
                    }
                    Global.MsgBox("10080", sText);
                    dr.Delete();
                    return dr;
                }
            }

            if (Software == SoftwareType.SnelstartDOS)
            {
                // Lines without a ledger code are rejected silently, before the date is examined.
                if (dr["LedgerCode"] == DBNull.Value)
                {
                    dr.Delete();
                    return dr;
                }
                try
                {
                    // Mutatiedatum is read as ddmmyyyy and rebuilt with dashes before parsing, and
                    // its month becomes the period.
                    sDate = dr["Mutatiedatum"].ToString().Substring(0, 2)
                        + "-" + dr["Mutatiedatum"].ToString().Substring(2, 2)
                        + "-" + dr["Mutatiedatum"].ToString().Substring(4, 4);
                    dr["Date"] = sDate;
                    DateTime dt = DateTime.Parse(sDate);
                    int pm = dt.Month;
                    dr["FinancialPeriod"] = pm;
                }
                catch
                {
                    string sText = "";
                    foreach (DataColumn dc in dr.Table.Columns)
                    {
                        sText = sText + dc.ColumnName + ":" + dr[dc].ToString() + "\r\n";
                    }
                    Global.MsgBox("10080", sText);
                    dr.Delete();
                    return dr;
                }
            }
            if (Software == SoftwareType.FreePack)
            {
                try
                {
                    sDate = dr["Mutatiedatum"].ToString().Substring(0, 2)
                        + "-" + dr["Mutatiedatum"].ToString().Substring(2, 2)
                        + "-" + dr["Mutatiedatum"].ToString().Substring(4, 4);
                    dr["Date"] = sDate;
                    DateTime dt = DateTime.Parse(sDate);
                    int pm = dt.Month;
                    dr["FinancialPeriod"] = pm;
                }
                catch
                {
                    string sText = "";
                    foreach (DataColumn dc in dr.Table.Columns)
                    {
                        sText = sText + dc.ColumnName + ":" + dr[dc].ToString() + "\r\n";
                    }
                    Global.MsgBox("10080", sText);
                    dr.Delete();
                    return dr;
                }
            }
            if (Software == SoftwareType.Syntess)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt;
                // FinancialPeriod = 0401 -> '401'
                // FinancialPeriod = 1201 -> '1201'
                try
                {
                    // Pads to four digits and takes the last two, so "401" becomes "0401" and then
                    // period 1, while "1201" gives period 1 as well.
                    int m3 = int.Parse((dr["FinancialPeriod"].ToString().PadLeft(4, '0')).Substring(2, 2));
                    dr["FinancialPeriod"] = m3.ToString();
                }
                catch
                {
                    string sText = "";
                    foreach (DataColumn dc in dr.Table.Columns)
                    {
                        sText = sText + dc.ColumnName + ":" + dr[dc].ToString() + "\r\n";
                    }
                    Global.MsgBox("10080", sText);
                    dr.Delete();
                    return dr;
                }
            }
            if (Software == SoftwareType.CompAny)
            {
                try
                {
                    DateTime dt = DateTime.Parse(sDate);
                    int pm = dt.Month;
                    dr["FinancialPeriod"] = pm;
                }
                catch
                {
                    // An unparsable date gives period 0, which the range check below rejects
                    // unless FinancialPeriodFrom is 0 or less.
                    dr["FinancialPeriod"] = 0;
                }
            }
            // Date is rebuilt from Mutatiedatum read as ddmmyyyy and stored as dd-MM-yyyy, and its
            // month becomes the period.
            if (Software == SoftwareType.SnelStart744)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
                dr["FinancialPeriod"] = m;
            }
            if (Software == SoftwareType.SnelStart744)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
                dr["FinancialPeriod"] = m;
            }

            // For this and the next two types only the date is rebuilt, in the same ddmmyyyy form;
            // the period keeps the value read from the file.
            if (Software == SoftwareType.DataFin9810)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
            }

            if (Software == SoftwareType.MultiversExtended33)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
            }

            if (Software == SoftwareType.AccisKluwer)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(4, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
            }

            if (Software == SoftwareType.KS_Software)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                // Here Mutatiedatum has separators, so day, month and year are read from offsets
                // 0, 3 and 6.
                int m = int.Parse(s.Substring(3, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(6, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
            }

            if (Software == SoftwareType.EmptyName)
            {
                // Whichever of the two date columns is blank is copied from the other before the
                // separated dd?mm?yyyy form is parsed.
                if (dr["MutatieDatum"].ToString().Trim() == "")
                    dr["MutatieDatum"] = dr["Date"];
                if (dr["Date"].ToString().Trim() == "")
                    dr["Date"] = dr["MutatieDatum"];

                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(3, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(6, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
            }

            // Same separated layout as above; the month also becomes the period.
            if (Software == SoftwareType.Finalist)
            {
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(3, 2));
                int d = int.Parse(s.Substring(0, 2));
                int y = int.Parse(s.Substring(6, 4));
                DateTime dt = new DateTime(y, m, d);
                dr["Date"] = dt.ToString("dd-MM-yyyy");
                dr["FinancialPeriod"] = m;
            }

            if (Software == SoftwareType.PlusIntTrans)
            {
                // The period field is read as yymm: "0703" gives year 7, so 2007, and period 3.
                string s = dr["FinancialPeriod"].ToString().Trim();
                int m = int.Parse(s.Substring(2, 2));
                int y = int.Parse(s.Substring(0, 2));
                if (y < 80)
                    y = y + 2000;
                else
                    y = y + 1900;
                dr["FinancialPeriod"] = m;
                dr["FinancialYear"] = y;
            }

            if (Software == SoftwareType.ROWAN)
            {
                // Same as the previous branch but with a separator at index 2, so the month is
                // read from offset 3.
                string s = dr["FinancialPeriod"].ToString().Trim();
                int m = int.Parse(s.Substring(3, 2));
                int y = int.Parse(s.Substring(0, 2));
                if (y < 80)
                    y = y + 2000;
                else
                    y = y + 1900;
                dr["FinancialPeriod"] = m;
                dr["FinancialYear"] = y;
            }

            if (Software == SoftwareType.FINAS54)
            {
                string s = dr["FinancialPeriod"].ToString().Trim();
                // Keeps the first two characters of the period field as the period, here and in
                // the next branch.
                int m = int.Parse(s.Substring(0, 2));
                dr["FinancialPeriod"] = m;
            }

            if (Software == SoftwareType.KOMAS70)
            {
                string s = dr["FinancialPeriod"].ToString().Trim();
                int m = int.Parse(s.Substring(0, 2));
                dr["FinancialPeriod"] = m;
            }

            if (Software == SoftwareType.INTRAMED445)
            {
                // The period is the month taken from offset 3 of the separated Mutatiedatum.
                string s = dr["MutatieDatum"].ToString().Trim();
                int m = int.Parse(s.Substring(3, 2));
                dr["FinancialPeriod"] = m;
            }

            int per = 0;
            try
            {
                // An empty or non-numeric period leaves per at 0.
                per = int.Parse(dr["FinancialPeriod"].ToString());
            }
            catch
            {
            }

            // Both bounds are inclusive: with From 1 and Till 3, periods 1 to 3 pass and 0 or 4
            // are rejected.
            if ((per < FinancialPeriodFrom) || (per > FinancialPeriodTill))
            {
                dr.Delete();
                return dr;
            }




            //
            // Correct bookings on debtor / creditor side
            //

            string sCreditDebetType = dr["DebCred_soort"].ToString().Trim().ToLower();
            // A debtor line clears SupplierCode and a creditor line clears CustomerCode; an
            // Unknown line clears both, so at most one code survives.
            switch (GetRelationType(sCreditDebetType))
            {
                case RelationType.Debtor:
                    dr["SupplierCode"] = "";
                    break;
                case RelationType.Credtor:
                    dr["CustomerCode"] = "";
                    break;
                case RelationType.Unknown:
                    dr["CustomerCode"] = "";
                    dr["SupplierCode"] = "";
                    break;
            }

            //
            // Change Debit and Credit amounts
            // 
            string sDebit = dr["DebitAmount"].ToString().Trim();
            // Both separators are removed and the digits are read as cents: "1.234,56" becomes
            // 123456 and then 1234.56; an empty or unparsable amount counts as 0.
            sDebit = sDebit.Replace(".", "");
            sDebit = sDebit.Replace(",", "");
            string sCredit = dr["CreditAmount"].ToString().Trim();
            sCredit = sCredit.Replace(".", "");
            sCredit = sCredit.Replace(",", "");

            decimal dbDebit = 0;
            decimal dbCredit = 0;
            try
            {
                dbDebit = decimal.Parse(sDebit);
            }
            catch { }
            try
            {
                dbCredit = decimal.Parse(sCredit);
            }
            catch { }

            // Amount is debit minus credit, so a credit-only line is negative: credit 5000 cents
            // gives -50.
            decimal dbAmount = (dbDebit - dbCredit) / 100;
            // decimal.ToString uses the current culture, so the stored text follows its decimal
            // separator.
            dr["Amount"] = dbAmount.ToString();
            dbDebit = dbDebit / 100;
            dr["DebitAmount"] = dbDebit.ToString();
            dbCredit = dbCredit / 100;
            dr["CreditAmount"] = dbCredit.ToString();

            // Commits the edits so the reused row is Unchanged when GetNextRow's next
            // AcceptChanges runs.
            dr.AcceptChanges();

            return dr;
        }

        public string GetPlugSpecificMessage()
        {
            // Looks up the text for this message code through Global.TL.
            return Global.TL("10081");
        }

        /// <summary>
        /// One member per recognised product prefix, plus Unknown when nothing matched and
        /// EmptyName or Finalist when the product field is blank.
        /// </summary>
        public enum SoftwareType
        {
            Unknown, AccountView, Multivers, ExactWindows, Navision, Cash, MultiversCB, SnelstartDOS, MINOX,
            FreePack, Syntess, CompAny, SnelStart653, SnelStart744, DataFin9810, MultiversExtended33,
            AccisKluwer, iMuis, KS_Software, Fortuna707, Finalist, Navision360, AfasDos, PlusIntTrans, EmptyName,
            ADMEPLUS, Sera, BaanERP, ROWAN, SUPWIN, KOMAS70, FINAS54, CASHANDPAY, INTRAMED445, Accept, Twinfield,
            Reeleezee
        };


    }
}
