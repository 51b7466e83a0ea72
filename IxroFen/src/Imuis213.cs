/*
 * Reads accounting data from Interbase databases through the Borland data provider and turns each
 * record into rows for a caller that pulls them one at a time. SetDatabaseLocation gathers server,
 * folder and login from the registry, an ini file and a login dialog. GetAdministrations opens the
 * system database and lists administrations with their database names. LogOn then opens one
 * administration database and loads its VAT ledger map and the Kb ledger code. InitTable fills the
 * placeholders in a query, and GetNextRow reruns it, corrects codes and dates per table and
 * expands each ledger mutation into its entry lines.
 */
using System;
using System.Data;
using System.Windows.Forms;

using System.Collections;

using Borland.Data.Common;
using Borland.Data.Provider;


namespace IxroFen
{
    public class Imuis213
    {
        /// <summary>
        /// Administration database opened by LogOn. It serves the VAT codes, the Kb ledger and
        /// every table except the user tables.
        /// </summary>
        private BdpConnection conBdp;
        /// <summary>
        /// System database opened by GetAdministrations. GetConnectionForCurrentTable sends the
        /// user tables here, so GetAdministrations must run before those are read.
        /// </summary>
        private BdpConnection conBdpMain;
        private BdpDataReader rdr = null;
        private Plug.Tables CurrentTable;
        /// <summary>
        /// Buffer whose row 0 every GetNextRow call overwrites. Ledger mutation expansion also
        /// appends its new rows to this table.
        /// </summary>
        private DataTable dtTable = null;
        private string CurrentBdp;

        private smGrid smProgress;

        private int AdmNr;
        /// <summary>
        /// Extension of the database files. GetInfoFromIniFile switches it to "IB" when the ini
        /// version compares above 2.1.4.
        /// </summary>
        private string InterbaseExt = "GDB";
        /// <summary>
        /// Maps a trimmed VAT code NR to the trimmed GRB value, which becomes the ledger code of
        /// the VAT line. SetVATCodes fills it during LogOn.
        /// </summary>
        private Hashtable htVATcodes;
        private int i1 = 0;
        private int i2 = 0;
        private int i3 = 0;
        private int i4 = 0;
        private int i5 = 0;

        /// <summary>
        /// Ledger code for the Kb line of a ledger mutation. SetLedgerNumbers reads it, and it is 0
        /// when it could not be read.
        /// </summary>
        private int LedgerCodeKb = 0;
        public int FinancialYearFrom = 0;
        public int FinancialYearTill = 0;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;
        private DateTime FinancialDateFrom = DateTime.MinValue;
        private DateTime FinancialDateTill = DateTime.MaxValue;

        private bool MWSYSzz_Inlog_ok = false;

        private string DbName = "";
        private string Password = "";

        public Imuis213(smGrid _smProgress)
        {
            smProgress = _smProgress;
            SetDatabaseLocation();
        }



        public bool SetDatabaseLocation()
        {
            bool ShowInputBox = false;

            // The settings are filled in a fixed order: the registry path when no folder is known,
            // the default login name, then the ini file, which can override folder and server, and
            // last the dialog prefilled with the result.
            if (Global.Imuis213Folder == "")
            {
                try
                {
                    // A missing key or value throws, and the throw is ignored, which leaves the
                    // folder empty.
                    Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\MUIS\\Settings");
                    Global.Imuis213Folder = k.GetValue("Path").ToString();
                    k.Close();
                }
                catch { }
            }

            if (Global.Imuis213LoginName == "") Global.Imuis213LoginName = "SYSDBA";


            GetInfoFromIniFile();


            frmInterbaseLogin LoginForm = new frmInterbaseLogin(Global.Imuis213Server, Global.Imuis213Folder, Global.Imuis213LoginName, Password, "IB");
            // Only a confirmed dialog stores the trimmed values and returns true. Cancelling keeps
            // the previous settings and returns false.
            if (LoginForm.ShowDialog() == DialogResult.OK)
            {
                Global.Imuis213Server = LoginForm.txtServer.Text.Trim();
                Global.Imuis213Folder = LoginForm.txtDataBaseFolder.Text.Trim();
                Global.Imuis213LoginName = LoginForm.txtLoginName.Text.Trim();
                Password = LoginForm.txtPassword.Text.Trim();
                AdmNr = 0;		//Only the MWSYS.IB/GDB will be used to obtain a list of Administration, after a selection the needed Database will be used
                DbName = "";
                ShowInputBox = true;
            }
            LoginForm.Close();
            LoginForm = null;
            Application.DoEvents();
            return ShowInputBox;
        }


        private string GetInfoFromIniFile()
        {
            // The folder must end in a backslash for this path to resolve; a PATH line read below
            // gets one appended.
            string Path = Global.Imuis213Folder + "exe\\imuis.ini";
            if (System.IO.File.Exists(Path))
            {
                // The folder is cleared before reading, so it is rebuilt from the first PATH=
                // line. A file without such a line leaves it empty.
                Global.Imuis213Folder = "";
                System.IO.StreamReader sr = System.IO.File.OpenText(Path);
                string line = sr.ReadLine();
                while (line != null)
                {
                    // A server is taken from the file only when none is known yet. Everything from
                    // the first colon on is dropped, so SERVER=host:x gives host.
                    if (Global.Imuis213Server.Trim() == "" && line.ToUpper().StartsWith("SERVER="))
                    {
                        Global.Imuis213Server = line.Substring(7).Trim();
                        if (Global.Imuis213Server.ToString().IndexOf(":") > 0)
                        {
                            int p = Global.Imuis213Server.ToString().IndexOf(":");
                            string newServerName = Global.Imuis213Server.Substring(0, p).Trim();
                            Global.Imuis213Server = newServerName;
                        }
                    }
                    if (line.ToUpper().StartsWith("PATH=") && Global.Imuis213Folder == "")
                    {
                        Global.Imuis213Folder = line.Substring(5).Trim() + "\\";
                    }
                    if (line.ToUpper().StartsWith("VERSION="))
                    {
                        // Takes at most five characters after VERSION=, so VERSION=3.5.01 yields
                        // 3.5.0.
                        string version = line.Substring(8, Math.Min(5, line.Length - 8)).Trim();
                        // String comparison with 2.1.4: 2.1.5 and 3.5.0 compare higher and switch
                        // the extension to IB, while 2.1.3 keeps GDB.
                        int cresult = version.CompareTo("2.1.4");
                        if (cresult > 0)
                        {
                            InterbaseExt = "IB";
                        }

                        // Any version other than 2.1.3, 2.1.5 or one starting with 3.5 raises
                        // message 10173 with the supported list and the version found. Reading
                        // still continues.
                        if (version != "2.1.3" && version != "2.1.5")
                        {
                            if (!version.StartsWith("3.5"))
                            {
                                Global.MsgBox("10173", "2.1.3/2.1.5/3.5", version);
                            }
                        }
                    }
                    line = sr.ReadLine();
                }
                sr.Close();
            }
            // Always returns an empty string; the results stay in Global and InterbaseExt.
            return "";
        }




        private BdpConnection LogonToInterbaseDatabase(string DatabaseName)
        {
            // Database takes the form server:path, with the login name and password from the
            // dialog.
            string strconnectionstring = "Provider=interbase;" +
                "Assembly=Borland.Data.Interbase,Version=1.5.0.0,Culture=neutral,PublicKeyToken=91d62ebb5b0d1b1b;" +
                "Database=" + Global.Imuis213Server.Trim() + ":" + DatabaseName +
                ";UserName=" + Global.Imuis213LoginName.Trim() +
                ";Password=" + Password.Trim() + ";";

            BdpConnection conBdp = new BdpConnection(strconnectionstring);

            try
            {
                conBdp.Open();
            }
            catch (Exception e)
            {
                // A failed open is only reported as message 10103. The unopened connection is
                // still returned, and callers detect the failure by its State.
                Global.MsgBox("10103", strconnectionstring, e.Message);
            }

            return conBdp;
        }

        public DataTable GetAdministrations()
        {
            DataTable dtTable = new DataTable();
            string DatabaseName = Global.Imuis213Folder + "\\adm\\MWSYS." + InterbaseExt;
            conBdpMain = LogonToInterbaseDatabase(DatabaseName);
            if (conBdpMain.State != ConnectionState.Open)
            {
                return null;
            }
            try
            {
                string SQLtxt = "SELECT NR as AdminNr, NM as name, Server FROM ADMXU";
                BdpDataAdapter Adap = new BdpDataAdapter(SQLtxt, conBdpMain);
                Adap.Fill(dtTable);
                dtTable.Columns.Add("dbname");
                foreach (DataRow dr in dtTable.Rows)
                {
                    // dbname is MW followed by the administration number padded to six digits, so
                    // number 12 gives MW000012. LogOn opens the file with that name.
                    dr["dbname"] = "MW" + dr["AdminNr"].ToString().PadLeft(6, '0');
                }
            }
            catch (Exception e)
            {
                // On a failed query the system connection is closed, message 10104 is shown, and
                // null is returned.
                conBdpMain.Close();
                Global.MsgBox("10104", e.Message);
                return null;
            }
            return dtTable;
        }


        public bool LogOn(string DbName)
        {
            // The VAT map and the Kb ledger code are loaded only when this connection opens.
            // Ledger mutation expansion relies on both.
            string DatabaseName = Global.Imuis213Folder + "\\adm\\" + DbName + "." + InterbaseExt;
            conBdp = LogonToInterbaseDatabase(DatabaseName);
            if (conBdp.State != ConnectionState.Open)
            {
                return false;
            }
            SetVATCodes();
            SetLedgerNumbers();
            return true;
        }


        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            CloseTable();
            CurrentTable = Table;
            // Only != and the two period and two year placeholders are replaced here.
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());

            CurrentBdp = Query;

            BdpCommand Command = new BdpCommand(CurrentBdp, GetConnectionForCurrentTable());
            // Local reader used only for counting. The rdr field stays null, so GetNextRow
            // executes the query again. The result is true even for an empty query.
            BdpDataReader rdr = Command.ExecuteReader();

            if (CountRows)
            {
                int i = 0;
                while (rdr.Read())
                {
                    i++;
                    if (i % 1000 == 0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }

            rdr.Close();
            rdr = null;

            return true;
        }

        private void ShowProgress(int i)
        {
            // Display failures are swallowed so they cannot stop a read. DoEvents keeps the window
            // responsive during long counts.
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                Application.DoEvents();
            }
            catch { }
        }

        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                // The query runs on the connection chosen by CurrentTable. An empty result ends at
                // the first Read below.
                BdpCommand Command = new BdpCommand(CurrentBdp, GetConnectionForCurrentTable());
                rdr = Command.ExecuteReader();
                dtTable = null;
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
                // A read failure is reported as message 10049 and treated like the end of the
                // data.
                Global.MsgBox("10049", e.Message);
                CloseTable();
                return null;
            }

            if (dtTable == null)
            {
                dtTable = new DataTable();
                for (int i = 0; i < rdr.FieldCount; i++)
                {
                    string ColName = rdr.GetName(i);
                    // DATUM becomes DATE. CorrectLedgerMutationRow reads it as "Date", which finds
                    // it because column lookup falls back to a case-insensitive match.
                    if (ColName.ToUpper() == "DATUM")
                    {
                        ColName = "DATE";
                    }
                    dtTable.Columns.Add(ColName);
                }
            }
            // Only row 0 is kept: it is added once and overwritten on every call, with database
            // nulls stored as DBNull.
            if (dtTable.Rows.Count == 0) dtTable.Rows.Add(dtTable.NewRow());

            DataRow dr = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                dr[i] = DBNull.Value;
                if (!rdr.IsDBNull(i))
                {
                    dr[i] = rdr.GetValue(i);
                }
            }
            dr = CorrectRow(dr);

            // Row 0 belongs to dtTable, so it is neither deleted nor detached. For ledger
            // mutations the caller gets the expanded entry lines instead of this raw record.
            if (CurrentTable == Plug.Tables.LedgerMutation && dr.RowState != DataRowState.Deleted && dr.RowState != DataRowState.Detached)
            {
                return GetSupplementaryRowsLedgerMutation(dr);
            }
            else
            {
                DataRow[] rows = { dr };
                return rows;
            }
        }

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

        public DataRow CorrectRow(DataRow drRow)
        {
            // The table set by InitTable picks the correction. Tables not listed pass through
            // unchanged.
            switch (CurrentTable)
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
            // A or P give 1; every other value, including B and L, gives 2.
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
            i3++;
            dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
            return dr;
        }
        public DataRow CorrectSubMutationRow(DataRow dr)
        {
            // Each date goes through Global.DateToConnectorFormat, so the row must have all three
            // columns.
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

        public DataRow[] GetSupplementaryRowsLedgerMutation(DataRow dr)
        {
            // Example with IsOpBoek not j, AmountIncl 121, Amount 100, VATAmount 21 and an empty
            // AmountKb. Three rows come back: TegRek with -121 (CreditAmount 121), LedgerCode with
            // 100 (DebitAmount 100), and the VAT ledger with 21 (DebitAmount 21), which sum to
            // zero.
            int RowCount = 2; //At least two rows are needed for the two legs of the entry
            int i = 0;
            // Empty values and values that parse to zero, such as "0.00", add no row.
            if (Global.IsNonZero(dr["VATAmount"]))
            {
                RowCount += 1; //Add an additional row for the VAT entry
            }
            if (Global.IsNonZero(dr["AmountKb"]))
            {
                RowCount += 1; //Add an additional row for the Kb entry
            }

            DataRow[] rows = new DataRow[RowCount];

            //Primary leg
            rows[i] = dr.Table.NewRow();
            // Each line starts as a copy of the whole record. Columns not set afterwards,
            // including any DebitAmount or CreditAmount from the query, keep the record's values.
            rows[i].ItemArray = dr.ItemArray;
            rows[i]["CustomerCode"] = DBNull.Value;
            rows[i]["SupplierCode"] = DBNull.Value;
            rows[i]["CostCenterCode"] = DBNull.Value;
            rows[i]["CostTypeCode"] = DBNull.Value;
            rows[i]["Amount"] = rows[i]["AmountIncl"];
            rows[i]["VATAmount"] = DBNull.Value;
            rows[i]["VATCode"] = DBNull.Value;

            // IsOpBoek decides which leg gets TegRek. Any value other than j, in either case, puts
            // TegRek here with AmountIncl negated. j puts LedgerCode here with AmountIncl
            // unchanged.
            if (dr["IsOpBoek"].ToString().ToLower() != "j")
            {
                rows[i]["LedgerCode"] = dr["TegRek"];
                rows[i]["Amount"] = decimal.Parse(dr["AmountIncl"].ToString()) * -1;
            }
            else
            {
                rows[i]["LedgerCode"] = dr["LedgerCode"];
                rows[i]["Amount"] = dr["AmountIncl"];
            }
            // A negative amount goes to CreditAmount as a positive value; zero or positive goes to
            // DebitAmount. Every line below uses the same split.
            if (decimal.Parse(rows[i]["Amount"].ToString()) < 0) rows[i]["CreditAmount"] = decimal.Parse(rows[i]["Amount"].ToString()) * -1;
            else rows[i]["DebitAmount"] = decimal.Parse(rows[i]["Amount"].ToString());
            // New rows are appended to dr's table, so that table grows with each expanded record
            // while row 0 stays the reused buffer.
            dr.Table.Rows.Add(rows[i]);
            i++;

            //Secondary leg
            rows[i] = dr.Table.NewRow();
            rows[i].ItemArray = dr.ItemArray;
            // The second leg carries the net Amount and the VAT amount and code. It keeps the
            // customer and supplier codes except the text "0", which is cleared.
            rows[i]["Amount"] = decimal.Parse(dr["Amount"].ToString()) * -1;

            if (rows[i]["SupplierCode"].ToString().Trim() == "0") rows[i]["SupplierCode"] = DBNull.Value;
            if (rows[i]["CustomerCode"].ToString().Trim() == "0") rows[i]["CustomerCode"] = DBNull.Value;

            if (dr["IsOpBoek"].ToString().ToLower() == "j")
            {
                rows[i]["LedgerCode"] = dr["TegRek"];
                rows[i]["Amount"] = decimal.Parse(dr["Amount"].ToString()) * -1;
            }
            else
            {
                rows[i]["LedgerCode"] = dr["LedgerCode"];
                rows[i]["Amount"] = dr["Amount"];
            }
            if (decimal.Parse(rows[i]["Amount"].ToString()) < 0) rows[i]["CreditAmount"] = decimal.Parse(rows[i]["Amount"].ToString()) * -1;
            else rows[i]["DebitAmount"] = decimal.Parse(rows[i]["Amount"].ToString());

            rows[i]["VATAmount"] = dr["VATAmount"];
            rows[i]["VATCode"] = dr["VATCode"];
            dr.Table.Rows.Add(rows[i]);


            //Add VAT entry
            if (Global.IsNonZero(dr["VATamount"]))
            {
                i++;
                rows[i] = dr.Table.NewRow();
                rows[i].ItemArray = dr.ItemArray;
                try
                {
                    // For an unknown VAT code the indexer gives null and ToString throws. The
                    // throw is swallowed, so LedgerCode keeps the value copied from the record.
                    rows[i]["LedgerCode"] = htVATcodes[dr["VATCode"].ToString().Trim()].ToString();
                }
                catch { }

                rows[i]["Amount"] = dr["VATamount"];
                rows[i]["VATAmount"] = DBNull.Value;
                rows[i]["VATCode"] = DBNull.Value;
                rows[i]["CustomerCode"] = DBNull.Value;
                rows[i]["SupplierCode"] = DBNull.Value;
                rows[i]["CostCenterCode"] = DBNull.Value;
                rows[i]["CostTypeCode"] = DBNull.Value;
                if (decimal.Parse(rows[i]["Amount"].ToString()) < 0) rows[i]["CreditAmount"] = decimal.Parse(rows[i]["Amount"].ToString()) * -1;
                else rows[i]["DebitAmount"] = decimal.Parse(rows[i]["Amount"].ToString());

                dr.Table.Rows.Add(rows[i]);
            }


            //Add Kb entry
            if (Global.IsNonZero(dr["AmountKb"]))
            {
                i++;
                rows[i] = dr.Table.NewRow();
                rows[i].ItemArray = dr.ItemArray;

                try
                {
                    // LedgerCodeKb is 0 when it could not be read, so the line then gets ledger
                    // "0".
                    rows[i]["LedgerCode"] = LedgerCodeKb.ToString();
                }
                catch { }

                rows[i]["Amount"] = dr["AmountKb"];
                rows[i]["VATAmount"] = DBNull.Value;
                rows[i]["VATCode"] = DBNull.Value;
                rows[i]["CustomerCode"] = DBNull.Value;
                rows[i]["SupplierCode"] = DBNull.Value;
                rows[i]["CostCenterCode"] = DBNull.Value;
                rows[i]["CostTypeCode"] = DBNull.Value;
                if (decimal.Parse(rows[i]["Amount"].ToString()) < 0) rows[i]["CreditAmount"] = decimal.Parse(rows[i]["Amount"].ToString()) * -1;
                else rows[i]["DebitAmount"] = decimal.Parse(rows[i]["Amount"].ToString());

                dr.Table.Rows.Add(rows[i]);
            }

            // RowCount came from the same IsNonZero checks as the optional lines, so every slot of
            // the array is filled.
            return rows;
        }

        private void SetVATCodes()
        {
            string SQLtxt = "SELECT NR, GRB FROM BTWXU";
            DataTable dtTable = new DataTable();

            try
            {
                BdpDataAdapter da = new BdpDataAdapter(SQLtxt, conBdp);
                da.Fill(dtTable);
            }
            catch (Exception e)
            {
                // After a failure the message is shown and the map stays empty, so VAT lines keep
                // their copied LedgerCode.
                Global.MsgBox(e.Message);
            }
            htVATcodes = new Hashtable();
            foreach (DataRow dr in dtTable.Rows)
            {
                // NR values must be unique after trimming, since Hashtable.Add throws on a
                // duplicate key.
                htVATcodes.Add(dr["NR"].ToString().Trim(), dr["GRB"].ToString().Trim());
            }
        }

        private void SetLedgerNumbers()
        {
            string SQLtxt = "SELECT REKKB FROM BASFINXU";
            // The query runs on the administration connection. If it fails or returns no value,
            // LedgerCodeKb is left at 0.
            LedgerCodeKb = 0;
            try
            {
                object value = new BdpCommand(SQLtxt, conBdp).ExecuteScalar();
                // TryParse sets the value to 0 when the text is not a whole number, so non-numeric
                // values also leave 0.
                if (value != null) int.TryParse(value.ToString(), out LedgerCodeKb);
            }
            catch (BdpException) { }
        }

        private string ConvertAmount(string Bedrag)
        {
            // Dots are removed and the value is divided by 100, so "12.345" becomes 12345 and then
            // 123.45.
            Bedrag = Bedrag.ToString().Trim().Replace(".", "");
            return (decimal.Parse(Bedrag.ToString().Trim().Replace(".", "")) / 100).ToString();
        }

        private BdpConnection GetConnectionForCurrentTable()
        {
            // The user tables live in the system database; every other table is read from the
            // administration database.
            if (CurrentTable == Plug.Tables.User ||
                CurrentTable == Plug.Tables.UserGroup ||
                CurrentTable == Plug.Tables.UserGroupUser ||
                CurrentTable == Plug.Tables.UserGroupRight)
            {
                return conBdpMain;
            }
            else
            {
                return conBdp;
            }
        }
        public string ExecuteScalar(string query)
        {
            // The query runs on the connection chosen by the last InitTable's table. It returns
            // the first column of the first row as text, or null when the provider throws
            // BdpException.
            BdpCommand cmd = new BdpCommand(query, GetConnectionForCurrentTable());
            try
            {
                object ReturnObject = cmd.ExecuteScalar();
                return ReturnObject.ToString();
            }
            catch (BdpException)
            {
                return null;
            }
        }
    }
}
