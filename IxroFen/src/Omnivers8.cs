/*
 * Reads bookkeeping data from an ODBC data source, one query at a time, and hands it out row by
 * row under connector column names. SetDatabaseLocation picks the DSN, GetAdministrations lists
 * the administrations, and LogOn stores the administration and year that InitTable puts into a
 * query's placeholders. InitTable runs the query once to build a one-row DataTable with renamed
 * columns, and it can also count the rows. GetNextRow then runs the stored query again and copies
 * each record into that same row, and CorrectRow rewrites codes, amounts and dates for the current
 * table type. The connection, reader, buffer table and saved VAT values are instance state shared
 * by these calls, so InitTable has to run before GetNextRow.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

namespace IxroFen
{
	public class Omnivers8
	{
		/// <summary>
		/// Reader used only by GetNextRow. Null means the stored query has not yet been run for
		/// reading, and CloseTable sets it back to null.
		/// </summary>
		private OdbcDataReader	    rdr	        =	null;
		/// <summary>
		/// Single connection shared by all queries. Each call to LogOnToOmniversDatabase closes it
		/// and opens a new one.
		/// </summary>
		private OdbcConnection	    con	        =	null;
		/// <summary>
		/// Buffer built by InitTable with one row that GetNextRow overwrites for every record. It
		/// is null after CloseTable.
		/// </summary>
		private DataTable		    dtTable	    =	null;
		/// <summary>
		/// Chooses which rename method InitTable applies and which correction CorrectRow applies.
		/// </summary>
		private Plug.Tables         CurrentTable;
		/// <summary>
		/// Query text after placeholder substitution. GetNextRow runs it again from the start.
		/// </summary>
		private string              CurrentSQL;

        /// <summary>
        /// Substituted for [FinancialYear]. It starts at the current year until LogOn sets it.
        /// </summary>
        public int                  FinancialYear       =   DateTime.Now.Year;
        private string              AdminNr;

        /// <summary>
        /// Substituted unchanged for [PeriodFrom] and [PeriodTill], so an unset period puts -1 into
        /// the query text.
        /// </summary>
        public int                  FinancialPeriodFrom = -1;
        public int                  FinancialPeriodTill = -1;

        private smGrid              smProgress;

        /// <summary>
        /// Carry the VAT code and amount of a BT1, BT3 or BT5 ledger mutation row to the next BTT
        /// row. They are never reset by InitTable, so they persist across tables and calls.
        /// </summary>
        private string              savVATCode = "";
        private decimal             savVATAmount = 0;

        /// <summary>
        /// The grid is used only by ShowProgress to display the row count.
        /// </summary>
        public Omnivers8(smGrid _smProgress)
        {
            smProgress                          =   _smProgress;
        }
        /// <summary>
        /// Returns true and stores the chosen DSN in Global.Omnivers8DSN only when the dialog
        /// closes with OK. Otherwise the previous DSN is kept.
        /// </summary>
        public bool SetDatabaseLocation()
        {
            bool                        blnRetVal = false;
            string                      TestType = Global.TL("10123");
            frmSelectDSN frm = new frmSelectDSN(TestType, Global.Omnivers8DSN);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                blnRetVal = true;
                Global.Omnivers8DSN = frm.SelectedDSN;
            }
            frm.Close();

            return blnRetVal;
        }
        /// <summary>
        /// Returns null when the connection cannot be opened or the query fails. A message is shown
        /// for a query failure.
        /// </summary>
        public DataTable GetAdministrations()
        {
            if (!LogOnToOmniversDatabase()) return null;

            string                      strSQL = "SELECT cdadmin, naam FROM sb-02";
            DataTable                   dt = new DataTable();

            try
            {
                OdbcDataAdapter da = new OdbcDataAdapter(strSQL, con);
                da.Fill(dt);
            }
            catch (OdbcException e)
            {
                Global.MsgBox("10122", new string[]{e.Message});
                return null;
            }

            // The caller gets three fixed columns: AdminNr, Name, and DbName copied from AdminNr.
            // AcceptChanges marks the copied values as unchanged.
            dt.Columns["cdadmin"].ColumnName    =   "AdminNr";
            dt.Columns["naam"].ColumnName       =   "Name";
            dt.Columns.Add("DbName");

            foreach (DataRow dr in dt.Rows)
                dr["DbName"]                    =   dr["AdminNr"];

            dt.AcceptChanges();

            return dt;
        }
        /// <summary>
        /// Builds the connection string from the configured DSN, or uses the DSN name Omnivers when
        /// the setting is blank or whitespace.
        /// </summary>
        private bool LogOnToOmniversDatabase()
        {
            string          strReturnMsg = "DSN=Omnivers;";
            if (Global.Omnivers8DSN.Trim() != "")
                strReturnMsg = "DSN=" + Global.Omnivers8DSN + ";";
            
            // Closing first releases the previous connection. On the first call con is null, and
            // the resulting exception is swallowed by the empty catch.
            try
            {
                con.Close();
                con             =   null;
            }
            catch
            {}
            try
            {
                con             =   new OdbcConnection(strReturnMsg);
                con.Open();
            }
            catch (OdbcException e)
            {
                Global.MsgBox("10124", new string[]{e.Message});
            }
            return con.State    ==  ConnectionState.Open;
        }
        /// <summary>
        /// Stores the administration and year for later placeholder substitution without contacting
        /// the database. int.Parse throws on a non-numeric year; otherwise the method returns true.
        /// </summary>
        public bool LogOn(string _AdminNr, string _FinancialYear)
        {
            AdminNr             =   _AdminNr;
            FinancialYear       =   int.Parse(_FinancialYear);

            return true;

        }
        /// <summary>
        /// Prepares a table for reading. Returns false if the connection fails or the query yields
        /// no rows, and true once the buffer is built. With CountRows, the whole result is read
        /// once just to report a count, and the query runs again in GetNextRow.
        /// </summary>
        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            CurrentTable        =   Table;
            CloseTable();
            if (!LogOnToOmniversDatabase())
                return false;

            // Placeholders are replaced as text: != becomes <>, and [Admin] becomes a quoted
            // literal with inner quotes doubled, so 0'1 gives '0''1' and null gives ''. The year
            // and period fields are inserted as plain integers.
            Query               =   Query.Replace("!=", "<>");
            Query               =   Query.Replace("[Admin]", "'" + (AdminNr ?? "").Replace("'", "''") + "'");
            Query               =   Query.Replace("[FinancialYear]", FinancialYear.ToString());
            Query               =   Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query               =   Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());

            CurrentSQL          =   Query;

            OdbcCommand dbcmdData   =   new OdbcCommand(CurrentSQL, con);
            // A timeout of zero lets the command run without a time limit.
            dbcmdData.CommandTimeout =   0;
            OdbcDataReader rdrData  =   dbcmdData.ExecuteReader();

            if (!rdrData.HasRows)
                return false;

            dtTable             =   new DataTable();

            // Column names come from the reader, and a repeated name gets the first free suffix
            // from 1 to 9. A second mutatie-bdrg becomes mutatie-bdrg1 and a third becomes
            // mutatie-bdrg2, which are the names the rename methods expect.
            for (int i = 0; i < rdrData.FieldCount; i++ )
            {
                string                      clname1 = rdrData.GetName(i);
                if (dtTable.Columns.Contains(clname1))
                {
                    for (int x = 1; x < 10; x++)
                    {
                        if (!dtTable.Columns.Contains(clname1 + x.ToString()))
                        {
                            clname1         +=  x.ToString();
                            break;
                        }
                    }
                }

                // Columns are added without a type, so they are string columns and each copied
                // value is held as text.
                dtTable.Columns.Add(clname1);
            }

            // This single row is the buffer GetNextRow fills, and callers receive the same DataRow
            // object for every record.
            dtTable.Rows.Add(dtTable.NewRow());

            // Renaming keeps column positions, so GetNextRow can still copy by index. The query
            // must return every source column the chosen method names, or looking that column up
            // throws.
            switch (CurrentTable)
            {
                case Plug.Tables.Ledger:
                    dtTable                         = RenameColumnNamesLedger(dtTable);
                    break;
                case Plug.Tables.Journal:
                    dtTable                         = RenameColumnNamesJournal(dtTable);
                    break;
                case Plug.Tables.Customer:
                    dtTable                         = RenameColumnNamesCustomer(dtTable);
                    break;
                case Plug.Tables.Supplier:
                    dtTable                         = RenameColumnNamesSupplier(dtTable);
                    break;
                case Plug.Tables.CostCenter:
                    dtTable                         = RenameColumnNamesCostCenter(dtTable);
                    break;
                case Plug.Tables.CostType:
                    dtTable                         = RenameColumnNamesCostType(dtTable);
                    break;
                case Plug.Tables.VATcode:
                    dtTable                         = RenameColumnNamesVATCodes(dtTable);
                    break;
                case Plug.Tables.User:
                    dtTable                         = RenameColumnNamesUsers(dtTable);
                    break;
                case Plug.Tables.UserGroup:
                    dtTable                         = RenameColumnNamesUserGroups(dtTable);
                    break;
                case Plug.Tables.LedgerMutation:
                    dtTable                         = RenameColumnNamesLedgerMutation(dtTable);
                    break;
                case Plug.Tables.CustomerMutation:
                    dtTable                         = RenameColumnNamesCustomerMutation(dtTable);
                    break;
                case Plug.Tables.SupplierMutation:
                    dtTable                         = RenameColumnNamesSupplierMutation(dtTable);
                    break;
                case Plug.Tables.AccountsReceivable:
                    dtTable                         = RenameColumnNamesAccountsReceivable(dtTable);
                    break;
                case Plug.Tables.AccountsPayable:
                    dtTable                         = RenameColumnNamesAccountsPayable(dtTable);
                    break;
            }
            // Counting drains this reader and updates the progress every 1000 rows and once at the
            // end. For example, 2500 rows report 1000, 2000 and 2500.
            if (CountRows)
            {
                int                         rows = 0;
                while (rdrData.Read())
                {
                    rows++;
                    if (rows%1000 == 0)
                    {
                        ShowProgress(rows);
                    }
                }
                ShowProgress(rows);
            }
            rdrData.Close();
            rdrData = null;

            return true;
        }
        /// <summary>
        /// Errors from the grid or the message pump are ignored, so showing progress cannot stop a
        /// load. DoEvents keeps the window responsive during long reads.
        /// </summary>
        private void ShowProgress(int i)
        {
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                System.Windows.Forms.Application.DoEvents();
            }
            catch
            {}
        }
        /// <summary>
        /// Returns the next record as a one-element array, or null at the end, when the connection
        /// fails or when a read fails. The first call after InitTable reconnects and reruns
        /// CurrentSQL. Because CloseTable clears dtTable, InitTable has to run again before more
        /// rows can be read after null is returned.
        /// </summary>
        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                // Logging on again replaces the connection InitTable used.
                if (!LogOnToOmniversDatabase())
                {
                    CloseTable();
                    return null;
                }
                OdbcCommand dbcmdData   =   new OdbcCommand(CurrentSQL, con);
                dbcmdData.CommandTimeout =   0;
                rdr                 =   dbcmdData.ExecuteReader();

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
                // After a read error the message is shown and reading ends as if no rows remain.
                Global.MsgBox("10049", new string[]{e.Message});
                CloseTable();
                return null;
            }
            // Copies by position into the shared buffer row. Each field is first reset to DBNull,
            // so a null source value does not keep the previous record's text. Columns past
            // FieldCount, such as DebitAmount and CreditAmount, are left for CorrectRow to set.
            DataRow                     dr = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                dr[i]                               =   System.DBNull.Value;
                if (!rdr.IsDBNull(i))
                    dr[i]                           =   rdr.GetValue(i);
            }
            // Corrections modify the buffer row in place before it is returned.
            dr                                      =   CorrectRow(dr);
            return new DataRow[]{dr};
        }
		/// <summary>
		/// Each step is wrapped so closing also works when nothing is open. The connection itself
		/// stays open.
		/// </summary>
		public void CloseTable()
		{
            try{rdr.Close();}
            catch{}
            try	{rdr		    =	null;}
            catch{}
            try {dtTable        =   null;}
            catch {}
        }
		
        /// <summary>
        /// Each rename method maps source column names to connector names for one table type. The
        /// names must match those built by InitTable, including the suffixes for repeated names.
        /// </summary>
        private DataTable RenameColumnNamesLedger(DataTable dt)
		{
            dt.Columns["Grbreknr"].ColumnName           =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            // The raw letter is kept here, and CorrectLedgerRow turns it into a numeric code.
            dt.Columns["cdreksrt"].ColumnName           =   "LedgerTypeID";

            return dt;
        }
        private DataTable RenameColumnNamesJournal(DataTable dt)
        {
            dt.Columns["dagboek"].ColumnName            =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            // The raw letter is kept here, and CorrectJournalRow turns it into a numeric code.
            dt.Columns["cdsrtdagboek"].ColumnName       =   "JournalTypeID";
            dt.Columns["grbreknr"].ColumnName           =   "LedgerCode";
  
            return dt;
        }
        private DataTable RenameColumnNamesSupplier(DataTable dt)
        {
            dt.Columns["cdcred"].ColumnName             =   "Code";
            dt.Columns["naamorg"].ColumnName            =   "Name";
            dt.Columns["adres"].ColumnName              =   "Address";
            dt.Columns["postcode"].ColumnName           =   "ZipCode";
            dt.Columns["Plaats"].ColumnName             =   "City";
            dt.Columns["btwnr"].ColumnName              =   "VATnumber";
            dt.Columns["vervaldgnbet"].ColumnName       =   "TermsOfPayment";
            return dt;
        }
        private DataTable RenameColumnNamesCustomer(DataTable dt)
        {
            dt.Columns["cddeb"].ColumnName              =   "Code";
            dt.Columns["naamorg"].ColumnName            =   "Name";
            dt.Columns["adres"].ColumnName              =   "Address";
            dt.Columns["postcode"].ColumnName           =   "ZipCode";
            dt.Columns["Plaats"].ColumnName             =   "City";
            dt.Columns["btwnr"].ColumnName              =   "VATnumber";
            dt.Columns["vervaldgnbet"].ColumnName       =   "TermsOfPayment";

            return dt;
        }
        private DataTable RenameColumnNamesCostCenter(DataTable dt)
        {
            dt.Columns["kostenplaats"].ColumnName       =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";

            return dt;
        }
        private DataTable RenameColumnNamesCostType(DataTable dt)
        {
            dt.Columns["kostendrager"].ColumnName       =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";

            return dt;
        }
        private DataTable RenameColumnNamesVATCodes(DataTable dt)
        {
            dt.Columns["EXPR_1"].ColumnName             =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            dt.Columns["perc-btw"].ColumnName           =   "Percentage";
            dt.Columns["grbreknr"].ColumnName           =   "LedgerCodePayableVAT";

            return dt;
        }
        private DataTable RenameColumnNamesUsers(DataTable dt)
        {
            dt.Columns["gebruiker"].ColumnName          =   "Code";
            dt.Columns["naam"].ColumnName               =   "Name";

            return dt;
        }
        private DataTable RenameColumnNamesUserGroups(DataTable dt)
        {
            dt.Columns["cdautogrp"].ColumnName          =   "Code";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            return dt;
        }
        /// <summary>
        /// Besides renaming, this adds DebitAmount and CreditAmount, which CorrectLedgerMutationRow
        /// fills. Source columns such as cdsrtdagboek, transnummer, cdsubadm and cdrefjp keep their
        /// names and are read there.
        /// </summary>
        private DataTable RenameColumnNamesLedgerMutation(DataTable dt)
        {
            dt.Columns["grbreknr"].ColumnName           =   "LedgerCode";
            dt.Columns["boekstuk"].ColumnName           =   "JournalEntryNumber";
            dt.Columns["dagboek"].ColumnName            =   "Journalcode";
            dt.Columns["datum-boeken"].ColumnName       =   "Date";
            dt.Columns["boekjaar"].ColumnName           =   "FinancialYear";
            dt.Columns["periode"].ColumnName            =   "FinancialPeriod";
            dt.Columns["omschr-30"].ColumnName          =   "Description";
            dt.Columns["cddebcred"].ColumnName          =   "dc";
            dt.Columns["mutatie-bdrg"].ColumnName       =   "Amount";
            dt.Columns["kostenplaats"].ColumnName       =   "CostCenterCode";
            dt.Columns["kostendrager"].ColumnName       =   "CostTypeCode";
            // These suffixed columns are later occurrences of the same source fields.
            // CorrectLedgerMutationRow uses dc2 and Bedrag2 instead of dc and Amount when a cost
            // center is present.
            dt.Columns["cddebcred1"].ColumnName         =   "dc2";
            dt.Columns["mutatie-bdrg1"].ColumnName      =   "Bedrag2";
            dt.Columns["cdsub"].ColumnName              =   "CustomerCode";
            dt.Columns["cdsub1"].ColumnName             =   "SupplierCode";
            dt.Columns["cdrefbasis"].ColumnName         =   "VATcode";
            dt.Columns["mutatie-bdrg2"].ColumnName      =   "VATAmount";
            dt.Columns["SYS-USER"].ColumnName           =   "EmployeeCode";

            dt.Columns.Add("DebitAmount");
            dt.Columns.Add("CreditAmount");

            return dt;
        }
        /// <summary>
        /// Customer and supplier mutations share target names except for the code column, so
        /// CorrectSubMutationRow handles both.
        /// </summary>
        private DataTable RenameColumnNamesCustomerMutation(DataTable dt)
        {
            dt.Columns["cddeb"].ColumnName              =   "CustomerCode";
            dt.Columns["dagboek"].ColumnName            =   "JournalCode";
            dt.Columns["boekjaar"].ColumnName           =   "FinancialYear";
            dt.Columns["periode"].ColumnName            =   "FinancialPeriod";
            dt.Columns["factnr"].ColumnName             =   "InvoiceNumber";
            dt.Columns["factdatum"].ColumnName          =   "InvoiceDate";
            dt.Columns["SYS-DATE"].ColumnName           =   "EntryDate";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            dt.Columns["betkenm"].ColumnName            =   "Reference";
            dt.Columns["TOTAL"].ColumnName              =   "VATamount";
            dt.Columns["factbdr-lv"].ColumnName         =   "NettAmount";
            dt.Columns["factbdr-lv1"].ColumnName        =   "TotalAmount";
            dt.Columns["0.00"].ColumnName               =   "ReductionAmount";
            dt.Columns["SYS-USER"].ColumnName           =   "EmployeeCode";
            return dt;
        }
        private DataTable RenameColumnNamesSupplierMutation(DataTable dt)
        {
            dt.Columns["cdcred"].ColumnName             =   "SupplierCode";
            dt.Columns["dagboek"].ColumnName            =   "JournalCode";
            dt.Columns["boekjaar"].ColumnName           =   "FinancialYear";
            dt.Columns["periode"].ColumnName            =   "FinancialPeriod";
            dt.Columns["factnr"].ColumnName             =   "InvoiceNumber";
            dt.Columns["factdatum"].ColumnName          =   "InvoiceDate";
            dt.Columns["SYS-DATE"].ColumnName           =   "EntryDate";
            dt.Columns["omschr-30"].ColumnName          =   "Name";
            dt.Columns["betkenm"].ColumnName            =   "Reference";
            dt.Columns["TOTAL"].ColumnName              =   "VATamount";
            dt.Columns["factbdr-lv"].ColumnName         =   "NettAmount";
            dt.Columns["factbdr-lv1"].ColumnName        =   "TotalAmount";
            dt.Columns["0.00"].ColumnName               =   "ReductionAmount";
            dt.Columns["SYS-USER"].ColumnName           =   "EmployeeCode";
            return dt;
        }
        /// <summary>
        /// Customer and supplier open items share target names except for the code column and
        /// ReminderCode, so CorrectOpenAccountsRow handles both.
        /// </summary>
        public DataTable RenameColumnNamesAccountsReceivable(DataTable dt)
        {
            dt.Columns["cddeb"].ColumnName              =   "CustomerCode";
            dt.Columns["factnr"].ColumnName             =   "InvoiceNumber";
            dt.Columns["factdatum"].ColumnName          =   "InvoiceDate";
            dt.Columns["vervaldatum2"].ColumnName       =   "DueDate";
            dt.Columns["factbdr-lv"].ColumnName         =   "InvoiceAmount";
            dt.Columns["TOTAL"].ColumnName              =   "VATamount";
            dt.Columns["factsaldo"].ColumnName          =   "OpenAmount";
            dt.Columns["omschr-30"].ColumnName          =   "Description";
            dt.Columns["SYS-USER"].ColumnName           =   "EmployeeCode";
            dt.Columns["boekjaar"].ColumnName           =   "FinancialYear";
            dt.Columns["periode"].ColumnName            =   "FinancialPeriod";
            dt.Columns["datum-manen"].ColumnName        =   "ReminderCode";
            dt.Columns["cdvaluta"].ColumnName           =   "CurrencyCode";
            dt.Columns["factbdr-vv"].ColumnName         =   "InvoiceAmountCurrency";
            dt.Columns["factsaldo1"].ColumnName         =   "OpenAmountCurrency";

            return dt;
        }
        public DataTable RenameColumnNamesAccountsPayable(DataTable dt)
        {
            dt.Columns["cdcred"].ColumnName             =   "SupplierCode";
            dt.Columns["factnr"].ColumnName             =   "InvoiceNumber";
            dt.Columns["factdatum"].ColumnName          =   "InvoiceDate";
            dt.Columns["vervaldatum2"].ColumnName       =   "DueDate";
            dt.Columns["factbdr-lv"].ColumnName         =   "InvoiceAmount";
            dt.Columns["TOTAL"].ColumnName              =   "VATamount";
            dt.Columns["factsaldo"].ColumnName          =   "OpenAmount";
            dt.Columns["omschr-30"].ColumnName          =   "Description";
            dt.Columns["SYS-USER"].ColumnName           =   "EmployeeCode";
            dt.Columns["boekjaar"].ColumnName           =   "FinancialYear";
            dt.Columns["periode"].ColumnName            =   "FinancialPeriod";
            dt.Columns["cdvaluta"].ColumnName           =   "CurrencyCode";
            dt.Columns["factbdr-vv"].ColumnName         =   "InvoiceAmountCurrency";
            dt.Columns["factsaldo1"].ColumnName         =   "OpenAmountCurrency";

            return dt;
        }
        /// <summary>
        /// Applies the per-table correction. Customer, Supplier, CostCenter, CostType, VATcode,
        /// User and UserGroup rows pass through unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
        {
            switch (CurrentTable)
            {
                case Plug.Tables.Ledger:
                    drRow               =   CorrectLedgerRow(drRow);
                    break;
                case Plug.Tables.Journal:
                    drRow               =   CorrectJournalRow(drRow);
                    break;
                case Plug.Tables.LedgerMutation:
                    drRow               =   CorrectLedgerMutationRow(drRow);
                    break;
                case Plug.Tables.CustomerMutation:
                case Plug.Tables.SupplierMutation:
                    drRow               =   CorrectSubMutationRow(drRow);
                    break;
                case Plug.Tables.AccountsReceivable:
                case Plug.Tables.AccountsPayable:
                    drRow               =   CorrectOpenAccountsRow(drRow);
                    break;
            }

            return drRow;
        }
        /// <summary>
        /// Maps the ledger type letter without regard to case. A or B give 1, R gives 2, and
        /// anything else, including an empty value, gives an empty string.
        /// </summary>
        private DataRow CorrectLedgerRow(DataRow dr)
        {
            switch (dr["LedgerTypeID"].ToString().ToUpper())
            {
                case "A":
                case "B":
                    dr["LedgerTypeID"]          =   "1";
                    break;
                case "R":
                    dr["LedgerTypeID"]          =   "2";
                    break;
                default:
                    dr["LedgerTypeID"]          =   "";
                    break;
            }

            return dr;
        }
        private DataRow CorrectJournalRow(DataRow dr)
        {
            string          JournalTypeID = dr["JournalTypeID"].ToString().ToUpper();

            switch (JournalTypeID)
            {
                case "K":
                case "B":
                case "G":
                    dr["JournalTypeID"]         =   "1";
                    break;
                case "I":
                    dr["JournalTypeID"]         =   "2";
                    break;
                case "V":
                    dr["JournalTypeID"]         =   "3";
                    break;
                default:
                    dr["JournalTypeID"]         =   "4";
                    break;
            }
            return dr;
        }
        /// <summary>
        /// Rewrites one ledger mutation row in place. The VAT step depends on the order rows arrive
        /// in, because it uses state saved from earlier rows.
        /// </summary>
        public DataRow CorrectLedgerMutationRow(DataRow dr)
        {
            decimal                     Amount;
            string                      VATtype;

            // For journal types other than V and I, the entry number is rebuilt as
            // FinancialYear_Journalcode_transnummer. For example, year 1, journal 70 and
            // transaction 12 give 1_70_12.
            if (dr["cdsrtdagboek"].ToString().ToUpper() != "V"
                && dr["cdsrtdagboek"].ToString().ToUpper() != "I")
                    dr["JournalEntryNumber"]    =   dr["FinancialYear"].ToString() + "_" +
                                                    dr["Journalcode"].ToString() + "_" +
                                                    dr["transnummer"].ToString();
            
            // cdsubadm C clears CustomerCode, D clears SupplierCode, and any other value clears
            // both.
            switch (dr["cdsubadm"].ToString().ToUpper())
            {
                case "C":    
                    dr["CustomerCode"]          =   "";
                    break;
                case "D":
                    dr["SupplierCode"]          =   "";
                    break;
                default:
                    dr["CustomerCode"]          =   "";
                    dr["SupplierCode"]          =   "";

                    break;
            }
            // When a cost center is present, the amount and its debit/credit sign come from the
            // second occurrences of those source columns.
            if (dr["CostCenterCode"].ToString() != "")
            {
                dr["Amount"]                    =   dr["Bedrag2"];
                dr["dc"]                        =   dr["dc2"];
            }
            // decimal.Parse throws on an empty amount. That exception leaves GetNextRow, whose
            // catch covers only Read.
            Amount                              =   decimal.Parse(dr["Amount"].ToString());
            // A C sign puts the amount in CreditAmount and negates Amount; any other sign puts it
            // in DebitAmount. For example, 125.50 with C gives Credit 125.50, Debit 0 and Amount
            // -125.50.
            if (dr["dc"].ToString().ToUpper() == "C")
            {
                dr["CreditAmount"]              =   Amount.ToString().Trim();
                dr["DebitAmount"]               =   "0";
                dr["Amount"]                    =   Amount * -1;
            }
            else
            {
                dr["DebitAmount"]               =   Amount.ToString().Trim();
                dr["CreditAmount"]              =   "0";
            }
            dr["Date"]                          = Global.DateToConnectorFormat(dr["Date"].ToString());
            // VATcode and VATAmount are cleared on every row and filled only on BTT rows.
            VATtype                             =   dr["VATcode"].ToString().ToUpper();
            dr["VATcode"]                       =   "";
            dr["VATAmount"]                     =   0;                                        
            switch (VATtype)
            {
                // A BT1, BT3 or BT5 row saves its code joined with cdrefjp and its already signed
                // Amount. For example, bt1 with cdrefjp h and a credit of 21 saves BT1-H and -21.
                // The next BTT row receives these and clears them. A BTT row with nothing saved
                // gets an empty code and 0, and a second BT row before a BTT overwrites the first.
                case "BT1":
                case "BT3":
                case "BT5":
                    savVATCode                     =   VATtype + "-" + dr["cdrefjp"].ToString().ToUpper();
                    savVATAmount                   =   decimal.Parse(dr["Amount"].ToString());
                    break;
                case "BTT":
                    dr["VATcode"]                   =   savVATCode;
                    dr["VATAmount"]                 =   savVATAmount;
                    savVATCode                      =   "";
                    savVATAmount                    =   0;

                    break;
            }
            return dr;
        }
        /// <summary>
        /// Any amount that fails to parse, such as an empty one, counts as 0.
        /// </summary>
        public DataRow CorrectSubMutationRow(DataRow dr)
        {
            decimal             Amount = 0;
            try
            {
                Amount          =   decimal.Parse(dr["TotalAmount"].ToString());
            }
            catch
            {}
            decimal             Reduction = 0;
            try
            {
                Reduction       =   decimal.Parse(dr["ReductionAmount"].ToString());
            }
            catch
            {}
            decimal             VatAmount = 0;
            try
            {
                VatAmount       =   decimal.Parse(dr["VATamount"].ToString());
            }
            catch
            {}

            // TotalAmount becomes the read total plus the reduction, and NettAmount works out to
            // the read total minus VAT. For example, total 121, reduction 2 and VAT 21 give
            // TotalAmount 123 and NettAmount 100.
            Amount              +=  Reduction;

            dr["TotalAmount"]   =   Amount;
            dr["NettAmount"]    =   Amount - Reduction - VatAmount;
            dr["InvoiceDate"]   =   Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
            dr["EntryDate"]     =   Global.DateToConnectorFormat(dr["EntryDate"].ToString());
            return dr;
        }
        /// <summary>
        /// InvoiceAmount and InvoiceAmountCurrency must parse, or the exception leaves GetNextRow.
        /// </summary>
        public DataRow CorrectOpenAccountsRow(DataRow dr)
        {
            decimal             InvoiceAmount = decimal.Parse(dr["InvoiceAmount"].ToString());
            decimal             InvoiceAmountCurrency = decimal.Parse(dr["InvoiceAmountCurrency"].ToString());

            // A zero currency amount is replaced by the local amount, which makes the ratio below
            // equal to 1.
            if (InvoiceAmountCurrency == 0)
                InvoiceAmountCurrency   =   InvoiceAmount;
            dr["InvoiceAmountCurrency"] =   InvoiceAmountCurrency.ToString();
            // When the two amount texts match, the open amount is copied directly. Otherwise the
            // currency open amount is scaled by InvoiceAmount / InvoiceAmountCurrency and rounded
            // to two decimals, with midpoints going to even. For example, invoice 110, currency
            // 100 and open 50 give 55.00. Texts that differ only in format give a ratio of 1, and
            // a parse failure leaves OpenAmount as read.
            if (dr["InvoiceAmount"].ToString() == dr["InvoiceAmountCurrency"].ToString())
                dr["OpenAmount"]        =   dr["OpenAmountCurrency"];
            else
            {
                try
                {
                    decimal     DRNAmount = decimal.Parse(dr["OpenAmountCurrency"].ToString());
                    DRNAmount           *=  (InvoiceAmount / InvoiceAmountCurrency);
                    dr["OpenAmount"]    =   decimal.Round(DRNAmount, 2).ToString();
                }
                catch 
                {}
            }

            return dr;
        }
        /// <summary>
        /// Returns an empty string, so this source adds no extra message.
        /// </summary>
        public string GetPlugSpecificMessage()
        {
            return "";
        }
        /// <summary>
        /// Runs a single-value query on the current connection without a time limit. It returns
        /// null both when there are no rows and when an ODBC error occurs.
        /// </summary>
        private object ExecuteScalar(string query)
        {
            OdbcCommand dbcmdScalar         =   new OdbcCommand(query, con);
            dbcmdScalar.CommandTimeout          =   0;

            try
            {
                return dbcmdScalar.ExecuteScalar();
            }
            catch (OdbcException)
            {
                return null;
            }
        }
    }
}
