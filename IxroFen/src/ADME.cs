/*
 * Reads bookkeeping data from an external COBOL runtime and turns it into ADO.NET rows. The
 * constructor finds the folder that holds wruncbl.exe and copies ANALYSE.COB there. Each later
 * request goes through CallCobol, which runs that program with a two-digit function code and reads
 * back a status and a fixed-width data string. GetAdministrations loads the runtime and lists the
 * administrations, and LogOn opens one of them. After that, InitTable picks a table and GetNextRow
 * is called until it returns null. Each call decodes one record by character position into a
 * single reused DataRow.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using Invoke;

namespace IxroFen
{
    /// <summary>
    /// Keeps one COBOL runtime handle and one table cursor, so only one table can be read at a
    /// time. The call order is GetAdministrations (which loads the runtime), LogOn, InitTable, then
    /// GetNextRow repeatedly.
    /// </summary>
    public class ADME
    {
        private const string WRUNCBL = "wruncbl.exe";
        /// <summary>
        /// The runtime wrapper is created in the constructor. LoadCobol loads and initialises it,
        /// and UnloadCobol exits and frees it.
        /// </summary>
        private Cobol cb;
        private Label lblProgress;
        private smGrid smProgress;
        public int FinancialYear;                       // 2004 ,set by ADME
        /// <summary>
        /// Both periods start at -1 and are only read by CallCobol to build the parameter for the
        /// three mutation functions, so a caller sets them before reading mutations.
        /// </summary>
        public int FinancialPeriodFrom = -1;            // 1
        public int FinancialPeriodTill = -1;            // 12
        /// <summary>
        /// Set by CreateEmptyTable and read by InitTable and GetNextRow, so it decides which COBOL
        /// function every next-row call runs.
        /// </summary>
        private FunctionId CurrentFunctionId;
        /// <summary>
        /// Holds the most recent COBOL result. InitTable, GetNextRow and CloseTable share it.
        /// </summary>
        private ADMEcobolData acd;
        private Plug.Tables CurrentTable;
        private DataTable dtTable;
        /// <summary>
        /// The only row of dtTable. GetNextRow overwrites it for every record.
        /// </summary>
        private DataRow drRow;

        public ADME(Label _lblProgress, smGrid _smProgress)
        {
            // A folder counts as valid only if it contains wruncbl.exe. If the stored folder
            // fails, an automatic search is tried, and the setting is replaced only when the
            // folder found also passes the check.
            if (!IsValidFolder(FinAppFolder))
            {
                string sFolder = Global.AutomaticFindFolderSimple(WRUNCBL, "OMEGON");
                if (IsValidFolder(sFolder))
                    FinAppFolder = sFolder;
            }

            // subproject variable
            lblProgress = _lblProgress;
            smProgress = _smProgress;
            // get our analyse.cob file

            // copy the analyse.cob file

            try
            {
                // ANALYSE.COB ships next to the application and must sit in the administration
                // folder, because CallCobol runs it from there.
                FileInfo FIsource = new FileInfo(Application.StartupPath + @"\ANALYSE.COB");
                FileInfo FIdestin = new FileInfo(FinAppFolder + @"\ANALYSE.COB");

                // but first unlock the analyse.cob file
                if (FIdestin.Exists)
                    FIdestin.Attributes = FIdestin.Attributes & FileAttributes.Normal;

                // Masking the attributes with Normal clears the read-only flag, so the overwrite
                // can replace an existing copy. A failure is shown to the user but does not stop
                // construction.
                FIsource.CopyTo(FIdestin.FullName, true);
            }
            catch (Exception ex)
            {
                Global.MsgBox("10054", FinAppFolder, ex.Message);
            }

            // The runtime is only created here. It is not loaded until LoadCobol runs from
            // GetAdministrations.
            cb = new Cobol();


        }

        ~ADME()
        {
            // Runs when the object is collected and closes any open administration before the
            // runtime is released.
            UnloadCobol();
        }

        #region METHODS

        // folder of the financieel beheer administraties.
        private string FinAppFolder
        {
            // The same property serves two plugs: plug id 10 reads and writes the MKB folder, and
            // every other id uses the ADME folder.
            get
            {
                if (Global.PlugId == 10)
                    return Global.MKBfolder;
                else
                    return Global.ADMEfolder;
            }
            set
            {
                if (Global.PlugId == 10)
                    Global.MKBfolder = value;
                else
                    Global.ADMEfolder = value;

            }
        }

        /// <summary>
        /// Returns true only when the user confirms the dialog with a non-empty folder, which then
        /// becomes the stored folder. The chosen folder is not checked here; GetAdministrations
        /// checks it again afterwards.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool bResult = false;
            string sMessage = Global.TL("10055", WRUNCBL);
            frmDatabaseLocation frm = new frmDatabaseLocation(sMessage, WRUNCBL, FinAppFolder, false, "", "");
            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (frm.SelectedFolder != "")
                {
                    // 09-07-2007 add check to Folder before using it.
                    bResult = true;
                    FinAppFolder = frm.SelectedFolder;
                }
            }
            frm.Close();
            return bResult;

        }

        /// <summary>
        /// Any exception while building the path, such as illegal path characters, is treated as an
        /// invalid folder.
        /// </summary>
        private bool IsValidFolder(string Folder)
        {
            try
            {
                FileInfo FIsource = new FileInfo(Folder + @"\" + WRUNCBL);
                return FIsource.Exists;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The close call's errors are swallowed, but an exception from Exit or Free propagates to
        /// the caller. LoadCobol guards against that.
        /// </summary>
        private void UnloadCobol()
        {
            // 14-07-2005: workaround, administration should always be closed.
            try
            {
                CallCobol(FunctionId.CloseAdministration);
            }
            catch { }

            cb.Exit();
            cb.Free();

        }

        /// <summary>
        /// Unloads first, so calling this repeatedly does not stack runtime instances.
        /// </summary>
        private void LoadCobol()
        {
            try { UnloadCobol(); }
            catch { }

            try
            {
                // The runtime is loaded with the administration folder as working directory, and
                // the working directory is set back to the application folder afterwards.
                Environment.CurrentDirectory = FinAppFolder;

                // A non-zero result from Load or Init counts as failure. Init is only tried when
                // Load succeeded, and it gets the cblconfi file in the administration folder as a
                // -c argument.
                if (cb.Load("WRUN32.DLL") != 0)
                {
                    Global.MsgBox("10057");
                }
                else if (cb.Init(@"-c " + FinAppFolder + @"\cblconfi") != 0)
                {
                    Global.MsgBox("10056");
                    return;
                }
            }
            catch
            {
            }

            Environment.CurrentDirectory = Application.StartupPath;
        }

        /// <summary>
        /// Only the ledger, supplier and customer mutation functions get a parameter; every other
        /// function receives an empty string.
        /// </summary>
        private ADMEcobolData CallCobol(FunctionId FuncId)
        {
            // it's easier to get all data at once.
            string sParameter = "";
            switch (FuncId)
            {
                case FunctionId.GetLedgerMutation:
                case FunctionId.GetSupplierMutation:
                case FunctionId.GetCustomerMutation:
                    // With periods 1 to 12 the parameter is "0112" followed by sixteen zeros, 20
                    // characters in total.
                    sParameter += FinancialPeriodFrom.ToString().PadLeft(2, '0');
                    sParameter += FinancialPeriodTill.ToString().PadLeft(2, '0');
                    sParameter += "00000000";   // DateFrom (not used)
                    sParameter += "00000000";   // DateTill (not used)            
                    break;
            }

            return CallCobol(FuncId, sParameter);
        }

        /// <summary>
        /// Sends the function as a two-digit code, for example GetLedgerMutation is 11 and goes as
        /// "11". Status and data come back through the ref arguments.
        /// </summary>
        private ADMEcobolData CallCobol(FunctionId FuncId, string parameter)
        {
            ADMEcobolData data = new ADMEcobolData();
            string sStatus = "00";
            string sFunctionId = ((int)FuncId).ToString().PadLeft(2, '0');
            string sData = parameter;
            try
            {
                // All three strings are passed by reference. Afterwards sStatus holds the
                // two-character result code and sData holds the record the program returned.
                data.ReturnValue = cb.Execute(FinAppFolder + @"\ANALYSE.COB",
                   ref sStatus,    //  Two char Statuscode
                   ref sFunctionId,    //  Number denoting the function
                   ref sData); //  a datastring

                data.Status = sStatus;
                data.Data = sData;

            }
            catch
            {
                // An exception becomes ReturnValue -1 with an empty status. Every loop that waits
                // for "00" therefore stops instead of seeing the exception.
                data.ReturnValue = -1;
                data.Status = "";
                data.Data = "";

            }

            /*
                00  OK
                04  EOF
                05  OPEN ERROR
                07  ADMIN NOT YET OPEN
                09  USER 3?                
             */
            return data;
        }

        // Returns datatable with the following columns.
        // name         - company name of the administration.
        // AdminNr      - looks like 0.1, 0.3, 0.33 etc.
        // dbname       - a 7 char field
        // FinancialYear- eg: 2003
        // BrokenFinancialYear - mostly "G". The last administration of a broken financial year.s
        public DataTable GetAdministrations()
        {
            // check first, 
            // if the folder with data is still OK.
            if (!IsValidFolder(FinAppFolder))
            {
                // The user is asked for a folder once. If the folder still has no wruncbl.exe,
                // null is returned and the runtime is not loaded.
                SetDatabaseLocation();
                if (!IsValidFolder(FinAppFolder))
                {
                    return null;
                }
            }

            LoadCobol();

            // 07-02-2005 fix: table was not initialize, only defined.
            DataTable table = new DataTable();

            table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("AdminNr");
            table.Columns.Add("dbname");
            table.Columns.Add("FinancialYear");
            table.Columns.Add("BrokenFinancialYear");

            int iRows = 0;
            try
            {
                // The first call passes the folder path as its parameter and later calls pass
                // nothing. The loop stops at the first status other than "00", for example the
                // end-of-file code "04".
                for (ADMEcobolData data = CallCobol(FunctionId.GetAdministrations, FinAppFolder);
                    data.Status == "00";
                    data = CallCobol(FunctionId.GetAdministrations))
                {
                    //
                    // 07-02-2005 nothing else than a slight offset in retrieval of data.
                    //
                    iRows++;
                    // The label is updated every 25 rows, and DoEvents keeps the window responsive
                    // during a long read.
                    if ((iRows % 25) == 0)
                    {
                        try
                        {
                            this.lblProgress.Text = iRows.ToString() + " administraties ingelezen";
                            Application.DoEvents();
                        }
                        catch { }
                    }

                    DataRow row = table.NewRow();
                    // The record is fixed width: name in characters 0-39, administration number in
                    // 40-45, a sub-number in 46, year in 47-50 and the broken-year flag in 51.
                    row["name"] = data.Data.Substring(0, 40).Trim();
                    // dbname - first int the admin nr (_1.2), 
                    // financial year, beginning 47
                    // (if yearnotation is 2003/2004, financial year will be 2004)

                    int iAdministrationNumber = int.Parse(data.Data.Substring(40, 6).Trim());
                    // For chars 40-46 "     13", the number parses as 1, dbname is "     13" with
                    // its spaces and AdminNr becomes "1.3".
                    row["dbname"] = data.Data.Substring(40, 7);
                    row["FinancialYear"] = data.Data.Substring(47, 4).PadLeft(4, '0');
                    row["AdminNr"] = iAdministrationNumber.ToString() + "." + data.Data.Substring(46, 1);
                    row["BrokenFinancialYear"] = data.Data.Substring(51, 1);
                    // Administrations with the flag "G" in either case get " (G)" after their
                    // name, so they can be told apart in the list.
                    if (row["BrokenFinancialYear"].ToString().ToUpper() == "G")
                    {
                        row["name"] = row["name"].ToString() + " (G)";
                    }



                    table.Rows.Add(row);
                }
            }
            catch
            {
                // Any parsing failure, such as a record shorter than 52 characters or a
                // non-numeric administration number, discards every row read so far and returns
                // null.
                return null;
            }

            // Marks the new rows as unchanged, so the returned table has no pending changes.
            table.AcceptChanges();

            return table;
        }

        /// <summary>
        /// Returns true when the open call ends with status "00", or with "09", which is forced to
        /// success. A year shorter than two characters or a non-numeric year throws out of this
        /// method.
        /// </summary>
        public bool LogOn(string dbname, string ADMEFinancialYear)
        {
            try
            {
                // workaround:
                // 14-07-2005: To prevent an existing connection, we first try to close
                //             any open administration.
                CallCobol(FunctionId.CloseAdministration);
            }
            catch { }

            // FinancialYear is overwritten by every logon, and GetNextRow copies it into each
            // mutation row.
            FinancialYear = int.Parse(ADMEFinancialYear);

            //
            // if FinancialYear is 03 (financial year of 2003), we need 
            // to parse it into 2003
            //
            int iYearOld = int.Parse(ADMEFinancialYear.Substring(0, 2));
            // A leading pair above 80 is read as 19xx and any other two-digit year as 20xx. For
            // example, "98" gives 1998, "03" gives 2003 and "26" gives 2026. A four-digit "2004"
            // starts with "20", falls in neither range and stays 2004.
            if ((iYearOld > 80) || (iYearOld < 19) || (FinancialYear < 100))
            {
                if (iYearOld > 80)
                {
                    FinancialYear = 1900 + iYearOld;
                }
                else
                {
                    FinancialYear = 2000 + iYearOld;
                }

            }



            // The open request is the database name directly followed by the year as passed in,
            // padded with spaces to 40 characters.
            string s = dbname + ADMEFinancialYear;
            s = s.PadRight(40, ' ');

            ADMEcobolData data = CallCobol(FunctionId.OpenAdministration, s);

            // Status "07" and any unknown code show a message and make the method return false.
            switch (data.Status)
            {
                case "07":
                    Global.MsgBox("10058");
                    break;
                case "09":
                    Global.MsgBox("10178");
                    // 24-05-2005 workaround to force connect again
                    // if an error 09 in analyse.cob is generated.
                    data.Status = "00";
                    break;
                case "00":
                    break;
                default:
                    Global.MsgBox("10059");
                    break;
            }

            return (data.Status == "00");
        }

        // *************************************
        private DataTable CreateEmptyTable(Plug.Tables Table)
        {
            // Besides building the columns, each case sets CurrentFunctionId, which GetNextRow
            // later uses to choose the COBOL function and the record layout. A table value not
            // listed here leaves that id as it was and returns a table with no columns.
            DataTable table = new DataTable();
            switch (Table)
            {
                case Plug.Tables.Ledger:
                    {
                        CurrentFunctionId = FunctionId.GetLedger;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                        table.Columns.Add("LedgerTypeID");
                    }
                    break;
                case Plug.Tables.Customer:
                    {
                        CurrentFunctionId = FunctionId.GetCustomer;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                    }
                    break;
                case Plug.Tables.Supplier:
                    {
                        CurrentFunctionId = FunctionId.GetSupplier;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                    }
                    break;
                case Plug.Tables.CostCenter:
                    {
                        CurrentFunctionId = FunctionId.GetCostCenter;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                    }
                    break;
                case Plug.Tables.Journal:
                    {
                        CurrentFunctionId = FunctionId.GetJournal;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                        table.Columns.Add("JournalTypeID");
                        table.Columns.Add("LedgerCode");
                    }
                    break;
                case Plug.Tables.VATcode:
                    {
                        CurrentFunctionId = FunctionId.GetVATcode;

                        table.Columns.Add("Code");
                        table.Columns.Add("Name");
                        table.Columns.Add("Percentage");
                        table.Columns.Add("LedgerCodePayableVAT");
                        table.Columns.Add("LedgerCodeReceivableVAT");
                    }
                    break;
                case Plug.Tables.LedgerMutation:
                    {
                        CurrentFunctionId = FunctionId.GetLedgerMutation;

                        table.Columns.Add("LedgerCode");
                        table.Columns.Add("JournalEntryNumber");
                        table.Columns.Add("JournalCode");
                        table.Columns.Add("Date");
                        table.Columns.Add("FinancialYear"); // pad with zeros
                        table.Columns.Add("FinancialPeriod");
                        table.Columns.Add("Description");
                        // Only the ledger mutation table gives its amount columns the decimal
                        // type. In the customer and supplier mutation tables every column is left
                        // at the default type.
                        table.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
                        table.Columns.Add("DebitAmount", System.Type.GetType("System.Decimal"));
                        table.Columns.Add("CreditAmount", System.Type.GetType("System.Decimal"));
                        table.Columns.Add("SupplierCode");
                        table.Columns.Add("CustomerCode");
                        table.Columns.Add("CostCenterCode");
                        table.Columns.Add("CostTypeCode");
                        table.Columns.Add("VATcode");
                        table.Columns.Add("VATamount", System.Type.GetType("System.Decimal"));
                    }
                    break;
                case Plug.Tables.CustomerMutation:
                    {
                        CurrentFunctionId = FunctionId.GetCustomerMutation;
                        table.Columns.Add("CustomerCode");
                        table.Columns.Add("JournalCode");
                        table.Columns.Add("InvoiceNumber");
                        table.Columns.Add("InvoiceDate");
                        table.Columns.Add("FinancialYear"); // pad with zeros
                        table.Columns.Add("FinancialPeriod");
                        table.Columns.Add("DueDate");
                        table.Columns.Add("Betaaltermijn");
                        table.Columns.Add("Name");
                        table.Columns.Add("Reference");
                        table.Columns.Add("NettAmount");
                        table.Columns.Add("VatAmount");
                        table.Columns.Add("TotalAmount");
                        table.Columns.Add("ReductionAmount");
                    }
                    break;
                case Plug.Tables.SupplierMutation:
                    {
                        CurrentFunctionId = FunctionId.GetSupplierMutation;
                        table.Columns.Add("SupplierCode");
                        table.Columns.Add("JournalCode");
                        table.Columns.Add("InvoiceNumber");
                        table.Columns.Add("InvoiceDate");
                        table.Columns.Add("FinancialYear"); // pad with zeros
                        table.Columns.Add("FinancialPeriod");
                        table.Columns.Add("DueDate");
                        table.Columns.Add("Betaaltermijn");
                        table.Columns.Add("Name");
                        table.Columns.Add("Reference");
                        table.Columns.Add("NettAmount");
                        table.Columns.Add("VatAmount");
                        table.Columns.Add("TotalAmount");
                        table.Columns.Add("ReductionAmount");
                    }
                    break;

            }
            return table;
        }

        // returns true if  ADME has values for this plug,
        // else return false.
        public bool InitTable(Plug.Tables Table, bool CountRows)
        {
            // CloseTable drops the previous result and table before the new empty table is built.
            CurrentTable = Table;

            CloseTable();

            dtTable = CreateEmptyTable(Table);
            // A single row is added once and then reused by every GetNextRow call.
            dtTable.Rows.Add(dtTable.NewRow());
            drRow = dtTable.Rows[0];

            // Counting calls the table's function until the status is no longer "00", and progress
            // is shown every 1000 rows and once at the end. The records counted here come from the
            // same function calls GetNextRow makes later.
            if (CountRows)
            {
                int iRows = 0;
                acd = CallCobol(CurrentFunctionId);
                while (acd.Status == "00")
                {
                    iRows++;
                    if ((iRows % 1000) == 0) ShowProgress(iRows);

                    acd = CallCobol(CurrentFunctionId);
                }
                ShowProgress(iRows);
            }

            // Always returns true, whatever was counted.
            return true;
        }

        /// <summary>
        /// Progress errors are ignored, so a missing or disposed grid does not stop a read.
        /// </summary>
        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows", i);
                this.smProgress.Refresh();
                Application.DoEvents();
            }
            catch { }

        }

        /// <summary>
        /// Returns the same DataRow object on every call, inside a new one-element array, so a
        /// caller must copy its values before asking for the next row. A status other than "00"
        /// ends the cursor and returns null.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            try
            {
                acd = CallCobol(CurrentFunctionId);
                if (acd.Status != "00")
                {
                    CloseTable();
                    return null;
                }
            }
            catch (Exception ex)
            {
                Global.MsgBox("10060", ex.Message);
            }

            switch (this.CurrentFunctionId)
            {
                case FunctionId.GetLedger:
                    {
                        // Codes and names are taken as fixed-width slices, 25 and 40 characters,
                        // with their padding spaces kept.
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);
                        drRow["LedgerTypeID"] = acd.Data.Substring(65, 1);
                        break;
                    }
                case FunctionId.GetCustomer:
                    {
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);
                        break;
                    }
                case FunctionId.GetSupplier:
                    {
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);
                        break;
                    }
                case FunctionId.GetCostCenter:
                    {
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);
                        break;
                    }
                case FunctionId.GetVATcode:
                    {
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);
                        drRow["LedgerCodePayableVAT"] = acd.Data.Substring(65, 25);
                        drRow["LedgerCodeReceivableVAT"] = acd.Data.Substring(90, 25);
                        // The percentage is four digits with an implied decimal point, for example
                        // "2100" becomes "21,00".
                        drRow["Percentage"] = acd.Data.Substring(115, 2) + "," + acd.Data.Substring(117, 2);
                        break;
                    }
                case FunctionId.GetJournal:
                    {
                        drRow["Code"] = acd.Data.Substring(0, 25);
                        drRow["Name"] = acd.Data.Substring(25, 40);

                        // The two-digit journal kind is mapped to the plug's type ids: "01" gives
                        // 2, "02" gives 3, "03" gives 1 and any other value gives 4.
                        switch (acd.Data.Substring(65, 2))
                        {
                            case "01": // Inkoopboek
                                {
                                    drRow["JournalTypeID"] = 2;
                                    break;
                                }
                            case "02": // Verkoopboek
                                {
                                    drRow["JournalTypeID"] = 3;
                                    break;
                                }
                            case "03": // Bank
                                {
                                    drRow["JournalTypeID"] = 1;
                                    break;
                                }
                            default:
                                {
                                    drRow["JournalTypeID"] = 4;
                                    break;
                                }
                        }
                        drRow["LedgerCode"] = acd.Data.Substring(67, 25);

                        break;
                    }
                case FunctionId.GetLedgerMutation:
                    {
                        drRow["LedgerCode"] = acd.Data.Substring(0, 25);
                        drRow["JournalEntryNumber"] = acd.Data.Substring(25, 20);
                        drRow["JournalCode"] = acd.Data.Substring(45, 25);
                        // The eight-character date at position 70 is turned into day-month-year.
                        // The year written to the row comes from FinancialYear set at logon, not
                        // from the record.
                        drRow["Date"] = ToDate(acd.Data.Substring(70, 8));
                        drRow["FinancialYear"] = this.FinancialYear;
                        drRow["FinancialPeriod"] = acd.Data.Substring(82, 2);
                        drRow["Description"] = acd.Data.Substring(84, 40);

                        // Debit starts at position 124 and credit at 140, both 16 digits in cents.
                        // Amount is the debit when its first 15 digits are not all zero; otherwise
                        // it is the negated credit, so a credit of "0000000000005000" gives
                        // -50.00.
                        if (acd.Data.Substring(124, 15) != "000000000000000")
                            drRow["Amount"] = (decimal.Parse(acd.Data.Substring(124, 16)) / 100);
                        else
                            drRow["Amount"] = (decimal.Parse(acd.Data.Substring(140, 16)) / -100);

                        // Debit and credit are also stored separately, both as positive values.
                        drRow["DebitAmount"] = (decimal.Parse(acd.Data.Substring(124, 16)) / 100);
                        drRow["CreditAmount"] = (decimal.Parse(acd.Data.Substring(140, 16)) / 100);
                        drRow["SupplierCode"] = acd.Data.Substring(156, 25);
                        drRow["CustomerCode"] = acd.Data.Substring(181, 25);
                        drRow["CostCenterCode"] = acd.Data.Substring(206, 25);
                        drRow["CostTypeCode"] = acd.Data.Substring(231, 25);
                        drRow["VATcode"] = acd.Data.Substring(256, 25);
                        // not sure what VATamount is.
                        drRow["VATamount"] = (decimal.Parse(acd.Data.Substring(281, 16)) / 100);

                        break;
                    }
                case FunctionId.GetCustomerMutation:
                    {
                        drRow["CustomerCode"] = acd.Data.Substring(0, 25);
                        drRow["JournalCode"] = acd.Data.Substring(25, 25);
                        drRow["InvoiceNumber"] = acd.Data.Substring(50, 15);
                        drRow["InvoiceDate"] = ToDate(acd.Data.Substring(65, 8));
                        drRow["FinancialYear"] = this.FinancialYear;
                        drRow["FinancialPeriod"] = acd.Data.Substring(77, 2);
                        drRow["DueDate"] = "";
                        // The payment term is three characters starting at position 87, right
                        // after the period (77-78) and the eight characters that follow it.
                        drRow["Betaaltermijn"] = acd.Data.Substring(77 + 2 + 8, 3);
                        drRow["Name"] = acd.Data.Substring(90, 40);
                        drRow["Reference"] = acd.Data.Substring(130, 40);
                        // The four amounts are 16-digit fields in cents, for example
                        // "0000000000012345" gives 123.45.
                        drRow["NettAmount"] = (decimal.Parse(acd.Data.Substring(170, 16)) / 100);
                        drRow["VATamount"] = (decimal.Parse(acd.Data.Substring(186, 16)) / 100);
                        drRow["TotalAmount"] = (decimal.Parse(acd.Data.Substring(202, 16)) / 100);
                        drRow["ReductionAmount"] = (decimal.Parse(acd.Data.Substring(218, 16)) / 100);

                        break;
                    }
                case FunctionId.GetSupplierMutation:
                    {
                        drRow["SupplierCode"] = acd.Data.Substring(0, 25);
                        drRow["JournalCode"] = acd.Data.Substring(25, 25);
                        drRow["InvoiceNumber"] = acd.Data.Substring(50, 15);
                        drRow["InvoiceDate"] = ToDate(acd.Data.Substring(65, 8));
                        drRow["FinancialYear"] = this.FinancialYear;
                        drRow["FinancialPeriod"] = acd.Data.Substring(77, 2);
                        drRow["DueDate"] = "";
                        drRow["Betaaltermijn"] = acd.Data.Substring(77 + 2 + 8, 3);
                        drRow["Name"] = acd.Data.Substring(90, 40);
                        drRow["Reference"] = acd.Data.Substring(130, 40);
                        // The supplier layout is the same as the customer one, but the amounts are
                        // divided by -100, so "0000000000010000" becomes -100.00.
                        drRow["NettAmount"] = (decimal.Parse(acd.Data.Substring(170, 16)) / -100);
                        drRow["VATamount"] = (decimal.Parse(acd.Data.Substring(186, 16)) / -100);
                        drRow["TotalAmount"] = (decimal.Parse(acd.Data.Substring(202, 16)) / -100);
                        drRow["ReductionAmount"] = (decimal.Parse(acd.Data.Substring(218, 16)) / -100);

                        break;
                    }
            }
            DataRow[] arrRow = new DataRow[1];
            arrRow[0] = drRow;

            return arrRow;
        }

        /// <summary>
        /// Drops the last result and the table. The reused row stays referenced by drRow until the
        /// next InitTable.
        /// </summary>
        public void CloseTable()
        {
            try
            {
                acd = null;
            }
            catch { }

            try
            {
                dtTable = null;
            }
            catch { }
        }
        // *************************************

        private string ToDate(string sDate)
        {
            try
            {
                // Turns "yyyyMMdd" into "dd-MM-yyyy", for example "20040315" becomes "15-03-2004".
                // A string shorter than eight characters gives an empty result.
                return sDate.Substring(6, 2) + "-" +    
                     sDate.Substring(4, 2) + "-" +
                     sDate.Substring(0, 4);
            }
            catch
            {
                return "";
            }
        }

        public string GetPlugSpecificMessage()
        {
            // Returns the translated text with key 10061.
            return Global.TL("10061");
        }

        // **************************************


        #endregion

        private enum FunctionId : int
        {
            Init = 1,
            /// <summary>
            /// Values are sent to the COBOL program as two-digit codes. Numbering runs on from Init
            /// = 1, so GetAdministrations is 2, GetCostCenter is 8 and CloseAdministration is 14,
            /// and 9 is skipped because GetVATcode is fixed at 10.
            /// </summary>
            GetAdministrations,
            OpenAdministration,
            GetLedger,
            GetSupplier,
            GetCustomer,
            GetJournal,
            GetCostCenter,
            GetVATcode = 10,
            GetLedgerMutation,
            GetCustomerMutation,
            GetSupplierMutation,
            CloseAdministration,
        }
    }
    /// <summary>
    /// Holds the result of one COBOL call: the runtime's return value (-1 when the call threw), the
    /// two-character status and the returned record string.
    /// </summary>
    public class ADMEcobolData
    {
        public int ReturnValue;
        public string Status;
        public string Data;

    }
}
