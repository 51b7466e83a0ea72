/*
 * Reads bookkeeping data through an ODBC data source chosen by DSN and hands it out one row at a
 * time under fixed column names. A caller picks the source with SetDatabaseLocation, can list
 * administrations with GetAdministrations, sets administration and year with LogOn, then calls
 * InitTable with a query. InitTable fills in placeholders and runs the query once, to build a
 * one-row DataTable whose columns are renamed for the table kind and, if asked, to count rows for
 * the progress grid. GetNextRow then runs the stored query again on its own reader, copies each
 * record into that one shared row and passes it through CorrectRow, which fixes codes, amounts,
 * dates and addresses for the table kind. LogOnToOmniversDatabase closes and reopens the
 * connection before each query, and CloseTable drops the reader and the table.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

namespace IxroFen
{
	public class Omnivers85
	{
		/// <summary>
		/// Set by InitTable; it picks both the column renaming and the per-row correction in
		/// CorrectRow.
		/// </summary>
		private Plug.Tables CurrentTable;
		/// <summary>
		/// Null means the query has not yet been run for the current table, so the next GetNextRow
		/// call opens a new reader.
		/// </summary>
		OdbcDataReader rdr = null;
		OdbcConnection con = null;
		/// <summary>
		/// Holds exactly one row, which is reused for every record, so each GetNextRow result is
		/// the same DataRow object and is overwritten on the next call.
		/// </summary>
		DataTable dtTable = null;
		/// <summary>
		/// The query after placeholder substitution, kept so that GetNextRow can run it again.
		/// </summary>
		string CurrentSQL;
		private string	AdminNr;
		public int		FinancialYear = DateTime.Now.Year;
		/// <summary>
		/// Stays -1 until a caller sets it, and is then put into the query as it stands through
		/// [PeriodFrom] and [PeriodTill].
		/// </summary>
		public int		FinancialPeriodFrom = -1;
		public int		FinancialPeriodTill = -1;
		private smGrid smProgress;
		/// <summary>
		/// These carry VAT data from one ledger mutation row to a later BTT row. They keep their
		/// values across GetNextRow calls.
		/// </summary>
		private string savVATCode = "";
		private decimal savVATAmount = 0;
		/// <summary>
		/// While empty, the next connect shows the login dialog. Once it is set, later connects
		/// reuse it without asking.
		/// </summary>
		private string PassWord = "";

		public Omnivers85(smGrid _smProgress)
		{
				smProgress = _smProgress;
		}

		/// <summary>
		/// Replaces the global DSN only when the dialog returns OK, and returns whether it did.
		/// </summary>
		public bool SetDatabaseLocation()
		{
				bool b = false;
				string sInfo = Global.TL("10200");

				frmSelectDSN frm = new frmSelectDSN(sInfo, Global.Omnivers8DSN);
				if (frm.ShowDialog() == DialogResult.OK) {
						b = true;
						Global.Omnivers8DSN	= frm.SelectedDSN;
				}
				frm.Close();

				return b;
		}

		/// <summary>
		/// Returns a table with AdminNr, Name and DbName columns, or null when the connection or
		/// the query fails.
		/// </summary>
		public DataTable GetAdministrations()
		{
				if (!LogOnToOmniversDatabase()) return null;

				string sSQL = "SELECT cdadmin, naam FROM PUB.\"sb-02\"";

				DataTable dtAdministrations = new DataTable();
				try 
				{
						OdbcDataAdapter odCommand = new OdbcDataAdapter(sSQL, con);
						odCommand.Fill(dtAdministrations);
				} 
				catch (OdbcException ex) 
				{
						Global.MsgBox("10122", ex.Message);
						return null;
				}

				// Rename column names
				dtAdministrations.Columns["cdadmin"].ColumnName		= "AdminNr";
				dtAdministrations.Columns["naam"].ColumnName		= "Name";
				// DbName is filled with the same value as AdminNr, so admin "001" also gets DbName
				// "001".
				dtAdministrations.Columns.Add("DbName");
				
				foreach (DataRow drRow in dtAdministrations.Rows) {
						drRow["DbName"] = drRow["AdminNr"];
				}

				// Marks the renamed and filled rows as unchanged, so the returned table reports no
				// pending edits.
				dtAdministrations.AcceptChanges();
				return dtAdministrations;		
		}

		/// <summary>
		/// Returns true only if the new connection ends up open. A failed Open shows message 10195
		/// and leaves the state Closed, so the result is false.
		/// </summary>
		private bool LogOnToOmniversDatabase()
		{
				// The empty catch covers the first call, when con is still null.
				try {con.Close();} catch {}

				if (Global.Omnivers8DSN == "") SetDatabaseLocation();

				// Ask for username and password
				if (PassWord == "") 
				{
						frmLogin frm = new frmLogin(Global.OmniversLoginName, PassWord);
						// If the dialog is cancelled, PassWord stays empty: this attempt connects
						// with an empty password, and the next call asks again.
						if (frm.ShowDialog() == DialogResult.OK) {
								Global.OmniversLoginName	= frm.txtLoginName.Text;
								PassWord					= frm.txtPassword.Text;
						}
						frm.Close();
						frm = null;
				}

				// open connection database
				string sConnnection	= "DSN=" + Global.Omnivers8DSN + ";UID=" + Global.OmniversLoginName + ";PWD=" + PassWord + ";";
				try 
				{
						con = new OdbcConnection(sConnnection);
						con.Open();
				} 
				catch (OdbcException ex) 
				{
						Global.MsgBox("10195", ex.Message);
				}

				return (con.State == ConnectionState.Open);
		}

		/// <summary>
		/// Only stores the administration and year and always returns true; it does not connect.
		/// int.Parse throws on a year that is not numeric.
		/// </summary>
		public bool LogOn(string _AdminNr, string _FinancialYear)
		{
				AdminNr			= _AdminNr;
				FinancialYear	= int.Parse(_FinancialYear);

				return true;
		}

		/// <summary>
		/// Returns false when the query yields no rows, and in that case builds no table.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
				CurrentTable = Table;
				CloseTable();

				// The result is not checked; the command below runs on whatever connection is
				// left.
				LogOnToOmniversDatabase();

				// replace filter sign '
				Query = Query.Replace("'", "\"");
				// The order matters. Single quotes first become double quotes for identifiers,
				// then $ becomes a single quote for literals, so "'dagboek' = $M$" ends up as
				// "\"dagboek\" = 'M'". Doing it the other way round would turn the literals into
				// double quotes too.
				Query = Query.Replace("$", "'");

				Query = Query.Replace("!=", "<>");
				// Runs after the quote swaps, so the quotes it adds stay. Embedded single quotes
				// are doubled and null becomes '', so O'B becomes 'O''B'.
				Query = Query.Replace("[Admin]", "'" + (AdminNr ?? "").Replace("'", "''") + "'");
				Query = Query.Replace("[FinancialYear]", FinancialYear.ToString());
				Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
				Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
				Query = Query.Replace("[PeilDatum]", "'" + Global.DateToQueryFormatProgress9(Global.OpenAccountsDate) + "'");

				CurrentSQL = Query;
				Global.LogFileWrite("Omnivers Query : " + Query);

				OdbcCommand cmd		= new OdbcCommand(CurrentSQL, con);
				// A timeout of 0 means the command waits without limit.
				cmd.CommandTimeout	= 0;
				// This reader only supplies column names and the optional row count. GetNextRow
				// runs the query again to get the data.
				OdbcDataReader reader = cmd.ExecuteReader();

				if (!reader.HasRows) 
				{
						return false;
				}

				// Build table
				dtTable = new DataTable();
			
				for (int i=0; i<reader.FieldCount; i++)
				{
						string sColumn = reader.GetName(i);
						
						// A repeated name gets the first free suffix from 1 to 9, so a second
						// "cdsub" becomes "cdsub1" and a third "cdsub2". The renaming methods
						// depend on these suffixed names. If all nine are taken, the name stays a
						// duplicate and Add throws.
						if (dtTable.Columns.Contains(sColumn))
						{
								for (int j=1; j<10; j++)
								{
										if (!dtTable.Columns.Contains(sColumn + j)) 
										{
												sColumn = sColumn + j;
												break;
										}
								}
						}

						// Columns added by name alone are typed as string.
						dtTable.Columns.Add(sColumn);
				}

				// The single row that GetNextRow overwrites for every record.
				dtTable.Rows.Add(dtTable.NewRow());

				// rename column names that have to be imported
				switch (CurrentTable) 
				{
						// Each rename looks columns up by their source name. If the query lacks
						// one, the indexer returns null and setting ColumnName throws.
						case Plug.Tables.Ledger				: dtTable	= RenameColumnNamesLedger(dtTable); 
								break;
						case Plug.Tables.Journal			: dtTable	= RenameColumnNamesJournal(dtTable); 
								break;
						case Plug.Tables.Customer			: dtTable	= RenameColumnNamesCustomer(dtTable); 
								break;
						case Plug.Tables.Supplier			: dtTable	= RenameColumnNamesSupplier(dtTable); 
								break;
						case Plug.Tables.CostCenter			: dtTable	= RenameColumnNamesCostCenter(dtTable); 
								break;
						case Plug.Tables.CostType			: dtTable	= RenameColumnNamesCostType(dtTable); 
								break;
						case Plug.Tables.VATcode			: dtTable	= RenameColumnNamesVATCodes(dtTable); 
								break;
						case Plug.Tables.User				: dtTable	= RenameColumnNamesUsers(dtTable); 
								break;
						case Plug.Tables.UserGroup			: dtTable	= RenameColumnNamesUserGroups(dtTable); 
								break;
						case Plug.Tables.LedgerMutation		: dtTable	= RenameColumnNamesLedgerMutation(dtTable); 
								break;
						case Plug.Tables.CustomerMutation	: dtTable	= RenameColumnNamesCustomerMutation(dtTable); 
								break;
						case Plug.Tables.SupplierMutation	: dtTable	= RenameColumnNamesSupplierMutation(dtTable); 
								break;
						case Plug.Tables.AccountsReceivable	: dtTable	= RenameColumnNamesAccountsReceivable(dtTable); 
								break;
						case Plug.Tables.AccountsPayable	: dtTable	= RenameColumnNamesAccountsPayable(dtTable); 
								break;
				}

				// count rows
				if (CountRows) 
				{
						// For 2500 rows the grid shows 1000, then 2000, then the final 2500.
						int i=0;
						while (reader.Read()) 
						{
								i++;
								if (i % 1000 == 0) ShowProgress(i);
						}
						ShowProgress(i);
				}

				reader.Close();
				reader = null;

				return true;
		}

		/// <summary>
		/// Errors are swallowed, so a missing grid never stops the import. DoEvents keeps the form
		/// responsive during long counts.
		/// </summary>
		private void ShowProgress(int i)
		{
				try 
				{
						smProgress.SetValue("Rows", i);
						smProgress.Refresh();
						Application.DoEvents();
				} 
				catch {}
		}

		/// <summary>
		/// Returns a one-element array holding the shared row, or null at the end, when there are
		/// no rows, or on a read error. Each null result also closes the table.
		/// </summary>
		public DataRow[] GetNextRow()
		{
				if (rdr == null) 
				{
						// Reconnecting closes the connection InitTable used; its reader was
						// already closed there.
						LogOnToOmniversDatabase();

						OdbcCommand cmd		= new OdbcCommand(CurrentSQL, con);
						cmd.CommandTimeout	= 0;
						rdr = cmd.ExecuteReader();

						if (!rdr.HasRows) 
						{
								CloseTable();
								return null;
						}
				}

				try 
				{
						// exit if EOF
						if (!rdr.Read()) 
						{
								CloseTable();
								return null;
						}
				} 
				catch (System.Exception ex) 
				{
						Global.MsgBox("10049", ex.Message);
						CloseTable();
						return null;
				}

				// add row in DataTable
				DataRow drRow = dtTable.Rows[0];

				// Fields are copied by position. Columns added after the query's columns, such as
				// DebitAmount, are not touched here and keep the previous record's values until
				// CorrectRow sets them.
				for (int i=0; i<rdr.FieldCount; i++) 
				{
						// The reset is needed because the row is shared. Without it, a NULL field
						// would keep the previous record's value.
						drRow[i] = System.DBNull.Value;
						if(!rdr.IsDBNull(i)) {
								drRow[i] = rdr.GetValue(i);
						}
				}

				drRow = CorrectRow(drRow);

				return new DataRow[] {drRow};
		}		

		/// <summary>
		/// The empty catches allow calls when no reader is open.
		/// </summary>
		public void CloseTable()
		{
				try {rdr.Close();}	catch {}
				try {rdr = null;} catch {}
				try {dtTable = null;} catch {}
		}

		private DataTable RenameColumnNamesLedger(DataTable dt)
		{
				// The source names here are matched case-insensitively by DataColumnCollection, so
				// "Grbreknr" finds "grbreknr".
				dt.Columns["Grbreknr"].ColumnName			= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";
				dt.Columns["cdreksrt"].ColumnName			= "LedgerTypeID";

				return dt;
		}

		private DataTable RenameColumnNamesJournal(DataTable dt)
		{
				dt.Columns["dagboek"].ColumnName			= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";
				dt.Columns["cdsrtdagboek"].ColumnName		= "JournalTypeID";
				dt.Columns["grbreknr"].ColumnName			= "LedgerCode";

				return dt;
		}

		private DataTable RenameColumnNamesSupplier(DataTable dt)
		{
				dt.Columns["cdcred"].ColumnName				= "Code";
				dt.Columns["naamorg"].ColumnName			= "Name";
				dt.Columns["adres"].ColumnName				= "Address";
				dt.Columns["postcode"].ColumnName			= "ZipCode";
				dt.Columns["Plaats"].ColumnName				= "City";
				dt.Columns["btwnr"].ColumnName				= "VATnumber";
				dt.Columns["vervaldgnbet"].ColumnName		= "TermsOfPayment";
				
				return dt;
		}

		private DataTable RenameColumnNamesCustomer(DataTable dt)
		{
				dt.Columns["cddeb"].ColumnName				= "Code";
				dt.Columns["naamorg"].ColumnName			= "Name";
				dt.Columns["adres"].ColumnName				= "Address";
				dt.Columns["postcode"].ColumnName			= "ZipCode";
				dt.Columns["Plaats"].ColumnName				= "City";
				dt.Columns["btwnr"].ColumnName				= "VATnumber";
				dt.Columns["vervaldgnbet"].ColumnName		= "TermsOfPayment";

				return dt;
		}

		private DataTable RenameColumnNamesCostCenter(DataTable dt)
		{
				dt.Columns["kostenplaats"].ColumnName		= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";

				return dt;
		}

		private DataTable RenameColumnNamesCostType(DataTable dt)
		{
				dt.Columns["kostendrager"].ColumnName		= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";
	
				return dt;
		}

		private DataTable RenameColumnNamesVATCodes(DataTable dt)
		{
				dt.Columns["EXPR1"].ColumnName				= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";
				dt.Columns["perc-btw"].ColumnName			= "Percentage";
				dt.Columns["grbreknr"].ColumnName			= "LedgerCodePayableVAT";

				return dt;
		}

		private DataTable RenameColumnNamesUsers(DataTable dt)
		{
				dt.Columns["gebruiker"].ColumnName			= "Code";
				dt.Columns["naam"].ColumnName				= "Name";

				return dt;
		}

		private DataTable RenameColumnNamesUserGroups(DataTable dt)
		{
				dt.Columns["cdautogrp"].ColumnName			= "Code";
				dt.Columns["omschr-30"].ColumnName			= "Name";

				return dt;
		}

		private DataTable RenameColumnNamesLedgerMutation(DataTable dt)
		{
				dt.Columns["grbreknr"].ColumnName			= "LedgerCode";
				dt.Columns["boekstuk"].ColumnName			= "JournalEntryNumber";
				dt.Columns["dagboek"].ColumnName			= "Journalcode";
				dt.Columns["datum-boeken"].ColumnName		= "Date";
				dt.Columns["boekjaar"].ColumnName			= "FinancialYear";
				dt.Columns["periode"].ColumnName			= "FinancialPeriod";
				dt.Columns["omschr-30"].ColumnName			= "Description";
				// The names with 1 and 2 suffixes come from the duplicate-name step in InitTable.
				// The query must return the repeated source columns in the order these pairs
				// assume.
				dt.Columns["cddebcred"].ColumnName			= "dc";
				dt.Columns["mutatie-bdrg"].ColumnName		= "Amount";
				dt.Columns["kostenplaats"].ColumnName		= "CostCenterCode";
				dt.Columns["kostendrager"].ColumnName		= "CostTypeCode";
				dt.Columns["cddebcred1"].ColumnName			= "dc2";
				dt.Columns["mutatie-bdrg1"].ColumnName		= "Bedrag2";
				dt.Columns["cdsub"].ColumnName				= "CustomerCode";
				dt.Columns["cdsub1"].ColumnName				= "SupplierCode";
				dt.Columns["cdrefbasis"].ColumnName			= "VATcode";
				dt.Columns["mutatie-bdrg2"].ColumnName		= "VATAmount";
				dt.Columns["SYS-USER"].ColumnName			= "EmployeeCode";

				// Appended after all query columns, so the positional copy in GetNextRow never
				// writes them; CorrectLedgerMutationRow fills both for every row.
				dt.Columns.Add("DebitAmount");
				dt.Columns.Add("CreditAmount");
				
				return dt;
		}

		private DataTable RenameColumnNamesCustomerMutation(DataTable dt)
		{
				dt.Columns["cddeb"].ColumnName				= "CustomerCode";
				dt.Columns["dagboek"].ColumnName			= "JournalCode";
				dt.Columns["boekjaar"].ColumnName			= "FinancialYear";
				dt.Columns["periode"].ColumnName			= "FinancialPeriod";
				dt.Columns["factnr"].ColumnName				= "InvoiceNumber";
				dt.Columns["factdatum"].ColumnName			= "InvoiceDate";
				dt.Columns["SYS-DATE"].ColumnName			= "EntryDate";
				dt.Columns["omschr-30"].ColumnName			= "Name";
				dt.Columns["betkenm"].ColumnName			= "Reference";
				dt.Columns["TOTAL"].ColumnName				= "VATamount";
				dt.Columns["factbdr-lv"].ColumnName			= "NettAmount";
				dt.Columns["factbdr-lv1"].ColumnName		= "TotalAmount";
				// Renames the column to its own name, so the query must already return a column
				// called ReductionAmount.
				dt.Columns["ReductionAmount"].ColumnName		= "ReductionAmount";
				dt.Columns["SYS-USER"].ColumnName			= "EmployeeCode";

				return dt;
		}

		private DataTable RenameColumnNamesSupplierMutation(DataTable dt)
		{
				dt.Columns["cdcred"].ColumnName				= "SupplierCode";
				dt.Columns["dagboek"].ColumnName			= "JournalCode";
				dt.Columns["boekjaar"].ColumnName			= "FinancialYear";
				dt.Columns["periode"].ColumnName			= "FinancialPeriod";
				dt.Columns["factnr"].ColumnName				= "InvoiceNumber";
				dt.Columns["factdatum"].ColumnName			= "InvoiceDate";
				dt.Columns["SYS-DATE"].ColumnName			= "EntryDate";
				dt.Columns["omschr-30"].ColumnName			= "Name";
				dt.Columns["betkenm"].ColumnName			= "Reference";
				dt.Columns["TOTAL"].ColumnName				= "VATamount";
				dt.Columns["factbdr-lv"].ColumnName			= "NettAmount";
				dt.Columns["factbdr-lv1"].ColumnName		= "TotalAmount";
				// The query must return a column literally named "0.00" for this lookup to
				// succeed.
				dt.Columns["0.00"].ColumnName				= "ReductionAmount";
				dt.Columns["SYS-USER"].ColumnName			= "EmployeeCode";

				return dt;
		}

		/// <summary>
		/// Leaves the table unchanged, so the query must already use the names
		/// CorrectOpenAccountsRow reads, such as InvoiceAmount and OpenAmountCurrency.
		/// </summary>
		public DataTable RenameColumnNamesAccountsReceivable(DataTable dt)
		{
				return dt;
		}

		public DataTable RenameColumnNamesAccountsPayable(DataTable dt)
		{
				return dt;
		}

		//*****************************************************************************
		//*
		//* Correct row
		//*
		//*****************************************************************************
		public DataRow CorrectRow(DataRow drRow)
		{
				// Table kinds without a case here, such as CostCenter, VATcode and User, are
				// returned unchanged.
				switch (CurrentTable) 
				{
						case Plug.Tables.Ledger				: drRow = CorrectLedgerRow(drRow);
								break;
						case Plug.Tables.LedgerMutation		: drRow = CorrectLedgerMutationRow(drRow);
								break;
						case Plug.Tables.Customer			: 
						case Plug.Tables.Supplier			: drRow = CorrectCustomerSupplier(drRow);
								break;
						case Plug.Tables.Journal			: drRow = CorrectJournalRow(drRow);
								break;
						case Plug.Tables.CustomerMutation	: 
						case Plug.Tables.SupplierMutation	: drRow = CorrectSubMutationRow(drRow);
								break;
						case Plug.Tables.AccountsPayable	:
						case Plug.Tables.AccountsReceivable	: drRow = CorrectOpenAccountsRow(drRow);
								break;
				}

				return drRow;
		}

		/// <summary>
		/// Case-insensitive: "a" or "B" gives "1", and every other value, including "R" and empty,
		/// gives "2".
		/// </summary>
		private DataRow CorrectLedgerRow(DataRow dr)
		{
				// ledger type
				switch (dr["LedgerTypeID"].ToString().ToUpper()) 
				{
						case "A" : case "B" : dr["LedgerTypeID"]	= "1"; break;
						case "R"			: dr["LedgerTypeID"]	= "2"; break;
						default				: dr["LedgerTypeID"]	= "2"; break;
				}

				return dr;
		}

		/// <summary>
		/// Rebuilds the address from the tagged "adresdelen" field. The text after ADS= runs up to
		/// the next tag or the end, then the text after HNR= is appended with no separator (the end
		/// of the field reads as a tag). For example,
		/// "ADS=Main StHNR=12PCD=..." gives "Main St12".
		/// </summary>
		private DataRow CorrectCustomerSupplier(DataRow dr)
		{
				// address
				string sAddress = dr["adresdelen"].ToString();
				int iStartPos = sAddress.IndexOf("ADS=");
				string sCorrectAddress = "";

				if (iStartPos != -1)
				{
						iStartPos = iStartPos + 4;
				}

				while (iStartPos != -1)
				{
						// Appending "ADS=" acts as an end marker, so the four-character Substring
						// never runs past the text and the loop stops at the end.
						string sCheck = (sAddress + "ADS=").Substring(iStartPos, 4);
						if ((sCheck != "ADS=") && (sCheck != "HNR=") && (sCheck != "PCD=") && (sCheck != "PLT="))
						{
								sCorrectAddress = sCorrectAddress + sAddress.Substring(iStartPos, 1);
								iStartPos++;
						}
						else
						{
								iStartPos = -1;
						}
				}

				// Only the first HNR= is used, and its text is appended even if it comes before
				// ADS= in the field.
				iStartPos = sAddress.IndexOf("HNR=");
				if (iStartPos != -1)
				{
						iStartPos = iStartPos + 4;
				}

				while (iStartPos != -1)
				{
						string sCheck = (sAddress + "ADS=").Substring(iStartPos, 4);
						if ((sCheck != "ADS=") && (sCheck != "HNR=") && (sCheck != "PCD=") && (sCheck != "PLT="))
						{
								sCorrectAddress = sCorrectAddress + sAddress.Substring(iStartPos, 1);
								iStartPos++;
						}
						else
						{
								iStartPos = -1;
						}
				}

				// When neither tag gives text, the Address value from the query is kept.
				if (sCorrectAddress != "")
				{
						dr["Address"] = sCorrectAddress;
				}
				
				return dr;
		}

		/// <summary>
		/// "K", "B" or "G" give "1", "I" gives "2", "V" gives "3", and anything else, including
		/// empty, gives "4".
		/// </summary>
		private DataRow CorrectJournalRow(DataRow dr)
		{
				// journal type
				switch (dr["JournalTypeID"].ToString().ToUpper()) 
				{
						case "K" : case "B" : case "G"	: dr["JournalTypeID"] = "1"; break;
						case "I"						: dr["JournalTypeID"] = "2"; break;
						case "V"						: dr["JournalTypeID"] = "3"; break;
						default							: dr["JournalTypeID"] = "4"; break;
				}

				return dr;
		}

		/// <summary>
		/// Also reads cdsrtdagboek, transnummer, cdsubadm and cdrefjp, which keep their source
		/// names, so the query must return them.
		/// </summary>
		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
		
				// For other journal kinds, year, journal and transnummer are joined with
				// underscores, so 15, M and 7 give "15_M_7".
				if ((dr["cdsrtdagboek"].ToString().ToUpper() != "V") && (dr["cdsrtdagboek"].ToString().ToUpper() != "I")) 
				{
						dr["JournalEntryNumber"]	= dr["FinancialYear"].ToString() + "_" + dr["Journalcode"].ToString() + "_" + dr["transnummer"].ToString();
				}

				// "C" clears CustomerCode and keeps SupplierCode, "D" does the reverse, and any
				// other value clears both.
				switch (dr["cdsubadm"].ToString().ToUpper())
				{
						case "C"	: dr["CustomerCode"] = ""; break;
						case "D"	: dr["SupplierCode"] = ""; break;
						default		: dr["CustomerCode"] = ""; dr["SupplierCode"] = ""; break;
				}

				// corrections for cost accounting
				if (dr["CostCenterCode"].ToString() != "") 
				{
						dr["Amount"]	= dr["Bedrag2"];
						dr["dc"]		= dr["dc2"];
				}

				// amounts
				decimal dAmount = decimal.Parse(dr["Amount"].ToString());

				// amounts
				if (dr["dc"].ToString().ToUpper() == "C") 
				{
						dr["CreditAmount"]	= dAmount.ToString().Trim();
						dr["DebitAmount"]	= "0";
						dr["Amount"] = dAmount * -1;
				} 
				else 
				{
						dr["DebitAmount"]	= dAmount.ToString().Trim();
						dr["CreditAmount"]	= "0";
				}

				//-----------------------------------------------
				// date
				// Omnivers - 10-12-2002 - dd-mm-yy
				//-----------------------------------------------
				dr["Date"]  = Global.DateToConnectorFormat(dr["Date"].ToString());

				//-----------------------------------------------
				// VAT
				//-----------------------------------------------
				string sVatCode = dr["VATcode"].ToString().ToUpper();

				// Every row is cleared first; only BTT rows get VAT values.
				dr["VATcode"]		= "";
				dr["VATAmount"]	= 0;

				// A BT1, BT3 or BT5 row stores its code joined with cdrefjp, so "BT1" and "h" give
				// "BT1-H", together with its already signed Amount. The next BTT row takes both
				// and resets them, so row order from the query matters. A BTT row with nothing
				// stored gets "" and 0.
				switch (sVatCode)
				{
						case "BT1"	:
						case "BT3"	:   
						case "BT5"	:   savVATCode		= sVatCode + "-" + dr["cdrefjp"].ToString().ToUpper();
												savVATAmount	= decimal.Parse(dr["Amount"].ToString());
												break;
						// create the basis transaction
						case "BTT"	:   dr["VATcode"]		= savVATCode;        
												dr["VATAmount"]	= savVATAmount;

												savVATCode		= "";
												savVATAmount	= 0;
												break;
						default		:   break;
				}

				return dr;
		}

		public DataRow CorrectSubMutationRow(DataRow dr)
		{
				// Amounts that fail to parse count as 0.
				decimal dTotalAmount = 0;
				try 
				{
						dTotalAmount = decimal.Parse(dr["TotalAmount"].ToString());
				}
				catch
				{
				}

				decimal dReduction = 0;
				try 
				{
						dReduction = decimal.Parse(dr["ReductionAmount"].ToString());
				}
				catch
				{
				}

				decimal dVAT = 0;
				try 
				{
						dVAT = decimal.Parse(dr["VATamount"].ToString());
				}
				catch
				{
				}

				// With total 121, reduction 2 and VAT 21, TotalAmount becomes 123 and NettAmount
				// 123 - 2 - 21 = 100. NettAmount is therefore always the original total minus VAT.
				dTotalAmount += dReduction;

				// total value
				dr["TotalAmount"]	= dTotalAmount;
				// turnover
				dr["NettAmount"]	= dTotalAmount - dReduction - dVAT;

				// dates
				dr["InvoiceDate"]	= Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
				dr["EntryDate"]		= Global.DateToConnectorFormat(dr["EntryDate"].ToString());
				
				return dr;
		}

		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{
				// These two parses are not protected, so a non-numeric invoice amount throws out
				// of GetNextRow.
				decimal dInvoiceAmount = decimal.Parse(dr["InvoiceAmount"].ToString());
				decimal dInvoiceAmountCurrency = decimal.Parse(dr["InvoiceAmountCurrency"].ToString());
				// A zero currency amount falls back to the invoice amount.
				if (dInvoiceAmountCurrency == 0) {
						dInvoiceAmountCurrency = dInvoiceAmount;
				}
				dr["InvoiceAmountCurrency"] = dInvoiceAmountCurrency.ToString();

				if (dr["InvoiceAmount"] == dr["InvoiceAmountCurrency"])
				{
						dr["OpenAmount"]	= dr["OpenAmountCurrency"];
				}
				else
				{
						try 
						{
								// With open 50, invoice 200 and currency 100, OpenAmount becomes
								// 100.00. decimal.Round uses banker's rounding, and a parse error
								// or zero divisor leaves OpenAmount unchanged.
								decimal dFactor = decimal.Parse(dr["OpenAmountCurrency"].ToString()) * (dInvoiceAmount / dInvoiceAmountCurrency);
								dr["OpenAmount"]	= decimal.Round(dFactor, 2).ToString();
						}
						catch 
						{
						}
				}

				return dr;
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetPlugSpecificMessage()
		{
				return "";
		}

		//*****************************************************************************
		//*
		//* Execute a query and return the number of records found
		//*
		//*****************************************************************************
		private object ExecuteScalar(string query)
		{
				// Runs on the current connection without reconnecting, and returns the first
				// column of the first row, or null on an ODBC error.
				OdbcCommand myCommand = new OdbcCommand(query, con);
				myCommand.CommandTimeout = 0;

				try 
				{
						return myCommand.ExecuteScalar();
				}
				catch (OdbcException) 
				{
						return null;
				}
		}
	}
}
