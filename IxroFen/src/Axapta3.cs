/*
 * Reads financial data from an Axapta company through the COM connector and hands it out one
 * mapped row at a time. GetAdministrations asks for connection settings, logs on and lists the
 * company data areas, and LogOn stores the chosen company code. InitTable then builds the date
 * range and runs a table-specific select with record, record2 and record3 bound to %1, %2 and %3.
 * It also fills htTable with mappings from output column to source field. GetNextRow walks those
 * records, copies the mapped fields into a single reused row and passes it through CorrectRow for
 * per-table derived values. The calls must come in that order, because each step relies on fields
 * set by the one before.
 */
using System;
using System.Data;
using IxroFen;
using AxaptaCOMConnector;

namespace IxroFen
{


	public class Axapta3
	{

		#region Axapta3 Internal properties

		/// <summary>
		/// CreateEmptyTable is the only shown code that assigns from this enum, recording which
		/// table layout it built.
		/// </summary>
		enum FunctionId
		{

			Init = 1,
			GetAdministrations = 2,
			OpenAdministration = 3,
			GetLedger = 4,
			GetSupplier = 5,
			GetCustomer = 6,
			GetJournal = 7,
			GetCostCenter = 8,
			GetVATcode = 10,
			GetLedgerMutation = 11,
			GetCustomerMutation = 12,
			GetSupplierMutation = 13,
			CloseAdministration = 14

		}

		/// <summary>
		/// Primary cursor bound to %1 by the Init methods; GetNextRow advances it and stops once
		/// its Found is false.
		/// </summary>
		IAxaptaRecord record = null;
		/// <summary>
		/// record2 and record3 are the joined records bound to %2 and %3; GetNextRow advances each
		/// of them only when it has been set.
		/// </summary>
		IAxaptaRecord record2 = null;
		IAxaptaRecord record3 = null;

		/// <summary>
		/// Set by InitTable and read by CorrectRow to pick the per-table correction.
		/// </summary>
		private Plug.Tables CurrentTable ;
		/// <summary>
		/// Maps each output column name to a source spec of the form "%n.FIELD", where n picks
		/// record, record2 or record3, or to the bare text "null" for columns filled later or left
		/// empty.
		/// </summary>
		private System.Collections.Hashtable htTable;
		private IxroFen.smGrid smProgress;
		private DataTable dtData = null;
		/// <summary>
		/// One-row buffer that GetNextRow builds from htTable's keys; null means the next
		/// GetNextRow call is the first for the current query, so CloseTable doubles as a reset.
		/// </summary>
		private DataTable dtTable ;
		private DataRow drRow ;
		/// <summary>
		/// Taken from the settings dialog and passed to Logon2; unlike the other connection
		/// settings it is kept in this field rather than written to Global.
		/// </summary>
		private string Password;
		private FunctionId CurrentFunctionId ;
		private int CurrentPeriod ;
		private DateTime CurrentDate ;
		private System.Windows.Forms.ProgressBar pbProgress;
		private System.Windows.Forms.Label lblProgress;

		private string AdminCode = "";
		private bool EOF = false;

		private int CurrentRow;
		/// <summary>
		/// Year and period bounds the caller sets before InitTable; periods are month numbers, and
		/// 0 means unset, which InitTable turns into 1.
		/// </summary>
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;

		public string StartDate;
		public string EndDate;
		private Axapta2Class objAxapta ;
		private int ProgressInterval = 0;

		#endregion

		#region Constructors

		/// <summary>
		/// Only stores the progress controls; no connection is made until GetAdministrations.
		/// </summary>
		public Axapta3(IxroFen.smGrid _smProgress, System.Windows.Forms.ProgressBar _pbProgress, System.Windows.Forms.Label _lblProgress)
		{
			
			smProgress = _smProgress ;
			pbProgress = _pbProgress ;
			lblProgress = _lblProgress;
		
		}

		~Axapta3()
		{

			try
			{

				// objAxapta is null if GetAdministrations never logged on; the empty catch
				// swallows that and any logoff failure during finalization.
				objAxapta.Logoff();

			}
			catch{}

		}

		#endregion

		#region Axapta3 connectivity

		/// <summary>
		/// Shows the connection dialog seeded from the saved Global settings. On OK it copies the
		/// trimmed entries back, saves them and returns true; any other result leaves Global and
		/// Password untouched and returns false.
		/// </summary>
		public bool SetDatabaseLocation()
		{


			bool bRes = false;

			frmAxapta3 frmAxapta3 = new frmAxapta3(Global.Axapta3User, Global.Axapta3ServerManager, Global.Axapta3ObjectServer, Global.Axapta3Configuration, Global.Axapta3UseFile, Global.Axapta3UseConfigFileName);

			frmAxapta3.ShowDialog();

			if (frmAxapta3.DialogResult == System.Windows.Forms.DialogResult.OK)
			{

				Global.Axapta3User = frmAxapta3.txtUser.Text.Trim();
				Global.Axapta3ServerManager = frmAxapta3.txtServerManager.Text.Trim();
				Global.Axapta3ObjectServer = frmAxapta3.txtObjectServer.Text.Trim();
				Global.Axapta3Configuration = frmAxapta3.cmbConfiguration.Text.Trim();
				Global.Axapta3UseFile = frmAxapta3.chkUseConfigurationFile.Checked;
				Global.Axapta3UseConfigFileName = frmAxapta3.txtConfigurationFileName.Text.Trim();
				Password = frmAxapta3.txtPassword.Text.Trim();

				Global.SaveSettings();

				bRes = true;

			}

			frmAxapta3.Close();
			frmAxapta3 = null;

			// Processes pending window messages so the closed dialog is cleared from the screen
			// before the caller continues.
			System.Windows.Forms.Application.DoEvents();

			return bRes;

		}

		/// <summary>
		/// Returns null when the dialog is not confirmed or logon fails. Otherwise it returns one
		/// row per DATAAREA record, with AdminNr and dbname both holding its ID and FinancialYear
		/// and BrokenFinancialYear left empty.
		/// </summary>
		public DataTable GetAdministrations()
		{

			if (!SetDatabaseLocation())
			{

				return null;

			}

			try
			{

				objAxapta = new Axapta2Class();
				// The connection is created only here; every Init method and the finalizer use
				// this objAxapta, so GetAdministrations must succeed before InitTable.
				objAxapta.Logon2(Global.Axapta3User, Password, "", "", Global.Axapta3ServerManager, Global.Axapta3ObjectServer, Global.Axapta3Configuration,false,null,null);

			}

			catch (Exception ex)
			{

				// Any failure creating or logging on the connector is reported with its message
				// and ends the call with null.
				Global.MsgBox("10184", ex.Message);
				return null;

			}

			// This local record is separate from the record field that GetNextRow reads.
			IAxaptaRecord record = objAxapta.CreateRecord("DATAAREA");

			objAxapta.ExecuteStmt("SELECT * FROM %1", record, null, null, null, null, null);



			DataTable dtTable = new DataTable();

			dtTable.Columns.Add("name");
			dtTable.Columns.Add("AdminNr");
			dtTable.Columns.Add("dbname");

			dtTable.Columns.Add("FinancialYear");
			dtTable.Columns.Add("BrokenFinancialYear");

			try
			{

				// ExecuteStmt positions record on the first match; Found turns false once Next
				// passes the last one, which ends the loop.
				while (record.Found)
				{

					DataRow drRow = dtTable.NewRow();

					// Columns are set by name; DataColumnCollection falls back to a
					// case-insensitive match, so "Name" and "DbName" reach the "name" and "dbname"
					// columns.
					drRow["Name"] = record.get_field("NAME").ToString();

					drRow["DbName"] = record.get_field("ID").ToString();
					drRow["AdminNr"] = record.get_field("ID").ToString();

					dtTable.Rows.Add(drRow);

					record.Next();

				}

			}
			catch (Exception ex)
			{

				// A read failure logs off but still returns the rows collected so far.
				System.Windows.Forms.MessageBox.Show(ex.Message);
				objAxapta.Logoff();

			}

			// Marks the collected rows as Unchanged rather than Added.
			dtTable.AcceptChanges();

			return dtTable;

		}

		/// <summary>
		/// Only records the company code; each Init method later assigns it to record.Company so
		/// the select runs against that company.
		/// </summary>
		public bool LogOn(string _AdminCode)
		{

			AdminCode = _AdminCode;

			return true;

		}

		public bool InitTable(IxroFen.Plug.Tables Table)
		{

			CurrentTable = Table;
			// Dropping the row buffer makes the next GetNextRow start as a first call for the new
			// query.
			CloseTable();

			// Unset periods default to 1.
			if (FinancialPeriodFrom == 0)
			{

				FinancialPeriodFrom = 1;

			}

			if (FinancialPeriodTill == 0)
			{

				FinancialPeriodTill = 1;

			}

			// Only the end period is clamped to 12, which keeps DaysInMonth below in range; a
			// start period above 12 reaches StartDate unchanged.
			if (FinancialPeriodTill > 12)
			{

				FinancialPeriodTill = 12;

			}

			// Builds day\month\year text for the query, with no zero padding. For example period 3
			// of 2004 gives 01\3\2004 and 31\3\2004. The end day is the last day of the end month,
			// 31 while no year is set (before the wizard's check step).
			StartDate =	"01" +	"\\" + FinancialPeriodFrom.ToString() + "\\" + FinancialYearFrom.ToString();
			EndDate =	(FinancialYearTill > 0 ? DateTime.DaysInMonth(FinancialYearTill, FinancialPeriodTill) : 31).ToString() +	"\\" + FinancialPeriodTill.ToString() + "\\" + FinancialYearTill.ToString();

			// Tables without a case leave record, htTable and the query from any earlier InitTable
			// in place.
			switch (CurrentTable)
			{

				case IxroFen.Plug.Tables.Ledger: // Grootboekrekening
					InitLedger();
					break;
				case IxroFen.Plug.Tables.Supplier: // Crediteur
					InitCreditors();
					break;
				case IxroFen.Plug.Tables.Customer: // Debiteur
					InitCustomer();
					break;
				case IxroFen.Plug.Tables.Journal: // Dagboek
					InitJournals();
					break;
				case IxroFen.Plug.Tables.VATcode: // Btw-Code
					InitVATCode();
					break;
				case IxroFen.Plug.Tables.LedgerMutation: // Grootboek-mutatie
					InitLedgerMutation();
					break;
				case IxroFen.Plug.Tables.CustomerMutation: // Debiteur-Mutatie
					InitCustomerMutation();
					break;
				case IxroFen.Plug.Tables.SupplierMutation: // Crediteur-Mutatie 
					InitSupplierMutation();
					break;
				case IxroFen.Plug.Tables.CostCenter: // Kostenplaats
					InitCostCenter();
					break;
				default:
					break;
			}
			
			// Always returns true; errors from CreateRecord or ExecuteStmt in the Init methods are
			// not caught and reach the caller as exceptions.
			return true;

		}

		/// <summary>
		/// Resets only the row buffer; records, mappings and the connection are kept.
		/// </summary>
		public void CloseTable()
		{

			try
			{

				dtTable = null;



			}
			catch {}

		}

		/// <summary>
		/// Streams one mapped row per call and returns null once the primary record is exhausted.
		/// The first call reads the record positioned by ExecuteStmt; each later call moves on first.
		/// </summary>
		public DataRow[] GetNextRow()
		{

			// Decided before the buffer is built, because building it makes dtTable non-null.
			bool firstRow = dtTable == null;

			if (dtTable == null)
			{
			
				dtTable = new DataTable();

				// Hashtable key order is unspecified, so column order follows the hash layout
				// rather than the order of the htTable.Add calls.
				foreach (object key in htTable.Keys)
				{

					dtTable.Columns.Add(key.ToString());

				}

				// The buffer holds exactly one row, which every call overwrites and returns.
				dtTable.Rows.Add(dtTable.NewRow());
				dtTable.AcceptChanges();

			}

			try
			{
				if (!firstRow)
				{
					// ExecuteStmt already placed the records on the first match, so only later
					// calls advance; the joined records move in step with record.
					record.Next() ;  
					if (record2!=null) 
					{
						record2.Next();
					}

					if (record3!=null) 
					{
						record3.Next();
					}
				}

				// End of data resets the buffer; since record.Found stays false, any further call
				// also returns null.
				if (!record.Found) 
				{
				CloseTable();
				return null;
				}

			}
			catch (Exception ex)
			{

				// Read errors are reported as message 10049 and end the stream the same way as
				// running out of records.
				Global.MsgBox("10049", ex.Message);
				CloseTable();
				return null;

			}

			// Restores a row if the caller removed it from the buffer between calls.
			if (dtTable.Rows.Count == 0)
			{

				DataRow dr = dtTable.NewRow();

				dtTable.Rows.Add(dr);

			}

			DataRow drRow = dtTable.Rows[0];

			// A row the caller marked deleted cannot be written, so the buffer is cleared and a
			// fresh row is used.
			if (drRow.RowState == DataRowState.Deleted)
			{

				// Clear array
				dtTable.Rows.Clear();

				// Add new row
				drRow = dtTable.NewRow();
				dtTable.Rows.Add(drRow);

			}

			foreach (object key in htTable.Keys)
			{

				// Splits a spec such as "%1.ACCOUNTNUM" into prefix "%1" and field "ACCOUNTNUM".
				// The bare spec "null" gives prefix "nu", which matches no case. That column is
				// therefore not written here and keeps its previous value (DBNull on a first call)
				// unless CorrectRow sets it.
				string tablename = htTable[key].ToString().Substring(0, 2) ;
				string fieldname = htTable[key].ToString().Substring(3);

				switch (tablename)
				{

					//Primairy table
					case "%1":

						// Applies to a spec written as "%1.null", which sets the column to null
						// instead of reading a field.
						if (fieldname != "null")
							drRow[key.ToString()] = record.get_field(fieldname).ToString();
						else
							drRow[key.ToString()] = null;
						break;

					// Secondairy table
					case "%2":

						drRow[key.ToString()] = record2.get_field(fieldname).ToString();
						break;

					// Tertiary table
					case "%3":

						drRow[key.ToString()] = record3.get_field(fieldname).ToString();
						break;

					default:
						break;

				}

			}

			// Correct row if needed
			drRow = CorrectRow(drRow);

			// The same DataRow instance comes back on every call, so callers must copy its values
			// before asking for the next row.
			DataRow[] drArray = new DataRow[1]; 
			drArray[0] = drRow;
			
			return drArray;

		}

		/// <summary>
		/// Selects ledger accounts whose ACCOUNTPLTYPE is 0 or 3; CorrectLedgerRow later turns
		/// those into type codes 2 and 1.
		/// </summary>
		private void InitLedger()
		{

			record = objAxapta.CreateRecord("LEDGERTABLE");
			record.Company = AdminCode;

			string strStmt = "SELECT * FROM %1 WHERE (%1.ACCOUNTPLTYPE == 0 || %1.ACCOUNTPLTYPE == 3)";


			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("Code", "%1.ACCOUNTNUM");
			htTable.Add("Name", "%1.ACCOUNTNAME");
			htTable.Add("LedgerTypeId", "%1.ACCOUNTPLTYPE");


		}

		/// <summary>
		/// Reads vendors with their bank account (%2, joined on BANKACCOUNT) and payment term (%3,
		/// joined on PAYTERMID), so GetNextRow can fill Bankaccount and TermsOfPayment from the
		/// joined records.
		/// </summary>
		private void InitCreditors()
		{

			record = objAxapta.CreateRecord("VENDTABLE");
			record.Company = AdminCode;

			record2 = objAxapta.CreateRecord("VENDBANKACCOUNT");
			record2.Company = AdminCode;

			record3 = objAxapta.CreateRecord("PAYMTERM");
			record3.Company = AdminCode;

			// OUTER JOIN keeps vendors that have no matching bank account or payment term.
			string strStmt = "SELECT * FROM %1 OUTER JOIN %2 WHERE %1.BANKACCOUNT == %2.ACCOUNTID OUTER JOIN %3 WHERE %3.PAYMTERMID == %1.PAYTERMID";

			objAxapta.ExecuteStmt(strStmt, record, record2, record3, null, null, null);
			
			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("Code", "%1.ACCOUNTNUM");
			htTable.Add("Name", "%1.NAME");
			htTable.Add("Address", "%1.ADDRESS");
			htTable.Add("ZipCode", "%1.ZIPCODE");
			htTable.Add("City", "%1.CITY");
			htTable.Add("Telephone", "%1.PHONE");
			htTable.Add("FaxNumber", "%1.TELEFAX");
			htTable.Add("TermsOfPayment", "%3.NUMOFDAYS");
			htTable.Add("Vatnumber", "%1.VATNUM");
			htTable.Add("Bankaccount", "%2.ACCOUNTNUM");

		}

		/// <summary>
		/// Same query shape and mappings as InitCreditors, but against the customer tables.
		/// </summary>
		private void InitCustomer()
		{

			record = objAxapta.CreateRecord("CUSTTABLE");
			record.Company = AdminCode;

			record2 = objAxapta.CreateRecord("CUSTBANKACCOUNT");
			record2.Company = AdminCode;

			record3 = objAxapta.CreateRecord("PAYMTERM");
			record3.Company = AdminCode;

			string strStmt = "SELECT * FROM %1 OUTER JOIN %2 WHERE %1.BANKACCOUNT == %2.ACCOUNTID OUTER JOIN %3 WHERE %3.PAYMTERMID == %1.PAYTERMID";

			objAxapta.ExecuteStmt(strStmt, record, record2, record3, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("Code", "%1.ACCOUNTNUM");
			htTable.Add("Name", "%1.NAME");
			htTable.Add("Address", "%1.ADDRESS");
			htTable.Add("ZipCode", "%1.ZIPCODE");
			htTable.Add("City", "%1.CITY");
			htTable.Add("Telephone", "%1.PHONE");
			htTable.Add("FaxNumber", "%1.TELEFAX");
			htTable.Add("TermsOfPayment", "%3.NUMOFDAYS");
			htTable.Add("Vatnumber", "%1.VATNUM");
			htTable.Add("Bankaccount", "%2.ACCOUNTNUM");

		}

		/// <summary>
		/// Reads four journal fields; CorrectJournalRow then replaces every JournalTypeId with 4.
		/// </summary>
		private void InitJournals()
		{

			record = objAxapta.CreateRecord("LEDGERJOURNALTABLE");
			record.Company = AdminCode;

			string strStmt = "SELECT %1.NAME, %1.JOURNALTYPE, %1.JOURNALNUM, %1.OFFSETACCOUNT FROM %1";

			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("JournalTypeId", "%1.JOURNALTYPE");
			htTable.Add("Code", "%1.JOURNALNUM");
			htTable.Add("Name", "%1.NAME");
			htTable.Add("LedgerCode", "%1.OFFSETACCOUNT");


		}

		/// <summary>
		/// Inner join, so a tax code appears once per matching TAXDATA row and codes without tax
		/// data are left out.
		/// </summary>
		private void InitVATCode()
		{

			record = objAxapta.CreateRecord("TAXTABLE");
			record.Company = AdminCode;

			record2 = objAxapta.CreateRecord("TAXDATA");
			record2.Company = AdminCode;

			string strStmt = "SELECT %1.TAXCODE, %1.TAXNAME, %2.TAXVALUE FROM %1 JOIN %2 WHERE %1.TAXCODE == %2.TAXCODE";

			objAxapta.ExecuteStmt(strStmt, record, record2, null, null, null, null);



			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("Code", "%1.TAXCODE");
			htTable.Add("Name", "%1.TAXNAME");
			htTable.Add("Percentage", "%2.TAXVALUE");


		}

		/// <summary>
		/// Needs the StartDate and EndDate that InitTable builds before calling this, pasted into
		/// the statement as literal dates; with periods 1 to 3 of 2004 the condition reads
		/// TRANSDATE &gt;= 01\1\2004 &amp;&amp; TRANSDATE &lt;= 31\3\2004.
		/// </summary>
		private void InitLedgerMutation()
		{

			record = objAxapta.CreateRecord("LEDGERTRANS");
			record.Company = AdminCode;

			string strStmt = "SELECT * FROM %1 WHERE (%1.TRANSDATE >= " + StartDate + " && %1.TRANSDATE <= " + EndDate + ")";

			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			// FinancialPeriod is read from PERIODCODE but CorrectLedgerMutationRow overwrites it
			// with the month of TRANSDATE; DebitCredit carries CREDITING for the debit/credit
			// split.
			htTable.Add("LedgerCode", "%1.ACCOUNTNUM");
			htTable.Add("CostCenterCode", "null");
			htTable.Add("Date", "%1.TRANSDATE");
			htTable.Add("Amount", "%1.AMOUNTMST");
			htTable.Add("DebitAmount", "null");
			htTable.Add("CreditAmount", "null");
			htTable.Add("Description", "%1.TXT");
			htTable.Add("JournalCode", "%1.JOURNALNUM");
			htTable.Add("JournalEntryNumber", "%1.VOUCHER");
			htTable.Add("FinancialPeriod", "%1.PERIODCODE");
			htTable.Add("DebitCredit", "%1.CREDITING");


			htTable.Add("FinancialYear", "null");
			htTable.Add("SupplierCode", "null");
			htTable.Add("CustomerCode", "null");
			htTable.Add("CostTypeCode", "null");
			htTable.Add("VATcode", "null");
			htTable.Add("VATamount", "null");


		}

		/// <summary>
		/// Customer transactions in the same date window; NettAmount and TotalAmount both take
		/// AMOUNTMST, and the year and period come from InvoiceDate in CorrectSubAdministrationRow.
		/// </summary>
		private void InitCustomerMutation()
		{

			record = objAxapta.CreateRecord("CUSTTRANS");
			record.Company = AdminCode;

			string strStmt = "SELECT * FROM %1 WHERE (%1.TRANSDATE >= " + StartDate + " && %1.TRANSDATE <= " + EndDate + ")";

			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("JournalCode", "%1.VOUCHER");
			htTable.Add("CustomerCode", "%1.ACCOUNTNUM");
			htTable.Add("FinancialYear", "null");
			htTable.Add("FinancialPeriod", "null");
			htTable.Add("InvoiceNumber", "%1.INVOICE");
			htTable.Add("InvoiceDate", "%1.TRANSDATE");
			htTable.Add("DueDate", "null");
			htTable.Add("EntryDate", "null");
			htTable.Add("Name", "null");
			htTable.Add("Reference", "%1.TXT");
			htTable.Add("NettAmount", "%1.AMOUNTMST");
			htTable.Add("VATAmount", "null");
			htTable.Add("TotalAmount", "%1.AMOUNTMST");
			


		}

		/// <summary>
		/// Supplier counterpart of InitCustomerMutation, with identical mappings apart from
		/// SupplierCode.
		/// </summary>
		private void InitSupplierMutation()
		{

			record = objAxapta.CreateRecord("VENDTRANS");
			record.Company = AdminCode;

			string strStmt = "SELECT * FROM %1 WHERE (%1.TRANSDATE >= " + StartDate + " && %1.TRANSDATE <= " + EndDate + ")";

			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("JournalCode", "%1.VOUCHER");
			htTable.Add("SupplierCode", "%1.ACCOUNTNUM");
			htTable.Add("FinancialYear", "null");
			htTable.Add("FinancialPeriod", "null");
			htTable.Add("InvoiceNumber", "%1.INVOICE");
			htTable.Add("InvoiceDate", "%1.TRANSDATE");
			htTable.Add("DueDate", "null");
			htTable.Add("EntryDate", "null");
			htTable.Add("Name", "null");
			htTable.Add("Reference", "%1.TXT");
			htTable.Add("NettAmount", "%1.AMOUNTMST");
			htTable.Add("VATAmount", "null");
			htTable.Add("TotalAmount", "%1.AMOUNTMST");
			

		}

		/// <summary>
		/// Cost centers need no correction step; CorrectRow has no case for them.
		/// </summary>
		private void InitCostCenter()
		{

			record = objAxapta.CreateRecord("CACCENTER");
			record.Company = AdminCode;

			string strStmt = "SELECT %1.COSTCENTERNUMBER, %1.COSTCENTERNAME FROM %1";

			objAxapta.ExecuteStmt(strStmt, record, null, null, null, null, null);

			// Create column mappings

			htTable = new System.Collections.Hashtable();

			htTable.Add("Code", "%1.COSTCENTERNUMBER");
			htTable.Add("Name", "%1.COSTCENTERNAME");


		}

		/// <summary>
		/// Builds an empty column layout for the given table and, as a side effect, sets
		/// CurrentFunctionId; unlisted tables give a table with no columns.
		/// </summary>
		private DataTable CreateEmptyTable(IxroFen.Plug.Tables Table)
		{

			DataTable dtTable = new DataTable();

			switch (Table)
			{

				case IxroFen.Plug.Tables.Ledger: // Grootboekrekening
					CurrentFunctionId = FunctionId.GetLedger;

					dtTable.Columns.Add("Code");
					dtTable.Columns.Add("Name");
					dtTable.Columns.Add("LedgerTypeID");

					#region Ledger-types

					// 1 = balanceledger
					// 2 = Result ledger
					// 3 = Fiscal Ledger	
					// 4 = Memorative Ledger	
					// 5 = Footer Ledger
					// 6 = Misc charged Ledger
					// 7 = Compensation Ledger
					// 8 = Employee Ledger
					// 9 = Statistic Ledger
					// 10 = Ledger Rest
					// 11 = Liquidity Ledger
					#endregion

					break;

				case IxroFen.Plug.Tables.Customer: // Debiteur
					CurrentFunctionId = FunctionId.GetCustomer;

					dtTable.Columns.Add("Code");			// Debiteurcode
					dtTable.Columns.Add("Name");			// Naam
					dtTable.Columns.Add("Adress");			// Adres
					dtTable.Columns.Add("ZipCode");			// Postcode
					dtTable.Columns.Add("City");			// Plaats
					dtTable.Columns.Add("Telephone");		// Telefoonnummer
					dtTable.Columns.Add("FaxNumber");		// Faxnummer
					dtTable.Columns.Add("TermsOfPayment");	// Betalingscondities
					dtTable.Columns.Add("Vatnumber");		// Btw-nummer

					break;

				case IxroFen.Plug.Tables.Supplier: // Creditrs
					CurrentFunctionId = FunctionId.GetSupplier;

					dtTable.Columns.Add("Code");			// Crediteurcode
					dtTable.Columns.Add("Name");			// Naam
					dtTable.Columns.Add("Adress");			// Adres
					dtTable.Columns.Add("ZipCode");			// Postcode
					dtTable.Columns.Add("City");			// Plaats
					dtTable.Columns.Add("Telephone");		// Telefoonnummer
					dtTable.Columns.Add("FaxNumber");		// Faxnummer
					dtTable.Columns.Add("TermsOfPayment");	// Betalingscondities

					break;

				case IxroFen.Plug.Tables.CostCenter: // Kostenplaats
					CurrentFunctionId = FunctionId.GetCostCenter;

					dtTable.Columns.Add("Code");
					dtTable.Columns.Add("Name");

					break;


				case IxroFen.Plug.Tables.Journal: // Dagboek
					CurrentFunctionId = FunctionId.GetJournal;

					dtTable.Columns.Add("Code");			// Dagboekcode
					dtTable.Columns.Add("Name");			// Beschrijving
					dtTable.Columns.Add("JournalTypeID");	// Dagboeksoort
					dtTable.Columns.Add("LedgerCode");		// Tegenrekening


					// Dagboek-types
					// 1 = Financieel
					// 2 = Voorbereidingen
					// 3 = Leggen
					// 4 = Onbekend
					// 5 = Factureren

					break;

				case IxroFen.Plug.Tables.VATcode: // Btw-Code

					CurrentFunctionId = FunctionId.GetVATcode;

					dtTable.Columns.Add("Code");				// Btw-Code
					dtTable.Columns.Add("Name");				// Beschrijving
					dtTable.Columns.Add("Percentage");			// Percentage
					dtTable.Columns.Add("LedgerCodePayableVAT");// Grootboekrekening Af te dragen btw
					dtTable.Columns.Add("LedgerCodeReceivableVAT");// Grootboekrekening Te vorderen btw

					break;

				case IxroFen.Plug.Tables.LedgerMutation: // Grootboek-mutatie

					CurrentFunctionId = FunctionId.GetLedgerMutation;

					dtTable.Columns.Add("LedgerCode");			// Grootboekrekeningcode
					dtTable.Columns.Add("JournalEntryNumber");	// Boekstuknummer
					dtTable.Columns.Add("JournalCode");			// Dagboek
					dtTable.Columns.Add("Date");				// Datum
					dtTable.Columns.Add("FinancialYear");		// Boekjaar
					dtTable.Columns.Add("FinancialPeriod");		// Boekperiode
					dtTable.Columns.Add("Description");			// Boekomschrijving
					// In this layout only the amount columns are typed decimal; the other columns
					// hold strings.
					dtTable.Columns.Add("Amount", System.Type.GetType("System.Decimal"));			// Bedrag
					dtTable.Columns.Add("DebitAmount", System.Type.GetType("System.Decimal"));		// Debet
					dtTable.Columns.Add("CreditAmount", System.Type.GetType("System.Decimal"));		// Credit
					dtTable.Columns.Add("SupplierCode");		// Crediteurcode	
					dtTable.Columns.Add("CustomerCode");		// Debiteurcode
					dtTable.Columns.Add("CostCenterCode");		// Kostenplaats
					dtTable.Columns.Add("CostTypeCode");		// Kostendrager
					dtTable.Columns.Add("VATcode");				// Btw-code
					dtTable.Columns.Add("VATamount", System.Type.GetType("System.Decimal"));			// Btw-Bedrag
					dtTable.Columns.Add("DebitCredit");		// DebetCredit
					
					break;

				case IxroFen.Plug.Tables.CustomerMutation: // Debiteur-Mutatie

					CurrentFunctionId = FunctionId.GetCustomerMutation;

					dtTable.Columns.Add("CustomerCode");		// Debiteurencode
					dtTable.Columns.Add("JournalCode");			// Dagboek
					dtTable.Columns.Add("InvoiceNumber");		// Factuurnummer
					dtTable.Columns.Add("InvoiceDate");			// Factuurdatum
					dtTable.Columns.Add("FinancialYear");		// Boekjaar
					dtTable.Columns.Add("FinancialPeriod");		// Boekperiode
					dtTable.Columns.Add("DueDate");				// Vervaldatum
					dtTable.Columns.Add("Betaaltermijn");		// Betaaltermijn
					dtTable.Columns.Add("Name");				// Naam
					dtTable.Columns.Add("Reference");			// Boekomschrijving
					dtTable.Columns.Add("NettAmount");			// Bedrag
					dtTable.Columns.Add("VatAmount");			// Btw-Bedrag
					dtTable.Columns.Add("TotalAmount");			// TotaalBedrag
					dtTable.Columns.Add("ReductionAmount");		// Kortingsbedrag

					break;

				case IxroFen.Plug.Tables.SupplierMutation: // Crediteur-Mutatie 

					CurrentFunctionId = FunctionId.GetSupplierMutation;

					dtTable.Columns.Add("SupplierCode");		// Crediteurencode
					dtTable.Columns.Add("JournalCode");			// Dagboek
					dtTable.Columns.Add("InvoiceNumber");		// Factuurnummer
					dtTable.Columns.Add("InvoiceDate");			// Factuurdatum
					dtTable.Columns.Add("FinancialYear");		// Boekjaar
					dtTable.Columns.Add("FinancialPeriod");		// Boekperiode
					dtTable.Columns.Add("DueDate");				// Vervaldatum
					dtTable.Columns.Add("Betaaltermijn");		// Betaaltermijn
					dtTable.Columns.Add("Name");				// Naam
					dtTable.Columns.Add("Reference");			// Boekomschrijving
					dtTable.Columns.Add("NettAmount");			// Bedrag
					dtTable.Columns.Add("VatAmount");			// Btw-Bedrag
					dtTable.Columns.Add("TotalAmount");			// TotaalBedrag
					dtTable.Columns.Add("ReductionAmount");		// Kortingsbedrag

					break;

				default:
					break;

			}


			return dtTable;

		}
		
		/// <summary>
		/// Returns null without querying.
		/// </summary>
		private DataTable GetLedgerList()
		{

			
			return null;

		}

		/// <summary>
		/// Recodes the Axapta account type: "3" becomes "1", and anything else, including "0" from
		/// the ledger query, becomes "2".
		/// </summary>
		private DataRow CorrectLedgerRow(DataRow drRow)
		{

				#region Ledger-types

				// 1 = balanceledger
				// 2 = Result ledger
				// 3 = Fiscal Ledger	
				// 4 = Memorative Ledger	
				// 5 = Footer Ledger
				// 6 = Misc charged Ledger
				// 7 = Compensation Ledger
				// 8 = Employee Ledger
				// 9 = Statistic Ledger
				// 10 = Ledger Rest
				// 11 = Liquidity Ledger
				#endregion
			switch (drRow["LedgerTypeID"].ToString().ToUpper())
			{

				// Balanceledger
				case "3": // Fiscal Ledger
					drRow["LedgerTypeID"] = "1";
					break;

				default:
					drRow["LedgerTypeID"] = "2";
					break;

			}
		

			return drRow;

		}

		/// <summary>
		/// The switch has only a default, so every journal gets type "4" whatever JOURNALTYPE held.
		/// </summary>
		private DataRow CorrectJournalRow(DataRow drRow)
		{

			// 1 = Financieel
			// 2 = Voorbereidingen
			// 3 = Leggen
			// 4 = Onbekend
			// 5 = Factureren

			switch (drRow["JournalTypeID"].ToString().ToUpper())
			{

				default:
					drRow["JournalTypeID"] = "4";
					break;

			}

			return drRow;

		}

		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{


			// Parses with the current culture's decimal separator and rounds to two places using
			// decimal.Round's default to-even rule, so 12.345 becomes 12.34 and 12.355 becomes
			// 12.36.
			decimal bedrag = decimal.Parse(dr["Amount"].ToString(), System.Globalization.NumberStyles.Float);
			bedrag = decimal.Round(bedrag, 2);

			dr["Amount"] = bedrag;

			// CREDITING "1" puts the negated amount in CreditAmount, so an amount of -50.00 gives
			// DebitAmount 0 and CreditAmount 50.00; any other value puts the amount as is in
			// DebitAmount.
			if (dr["DebitCredit"].ToString() == "1") 
			{
				dr["DebitAmount"] = 0;
				dr["CreditAmount"] = bedrag * -1;
			}
			else
			{
				dr["DebitAmount"] = bedrag;
				dr["CreditAmount"] = 0;
			}

			// Year and period come from the transaction date, parsed in the current culture,
			// replacing the PERIODCODE value mapped into FinancialPeriod; a transaction on 15
			// March 2004 gives 2004 and 3.
			DateTime Date = DateTime.Parse(dr["Date"].ToString().Trim());

			dr["FinancialYear"] = Date.Year.ToString();
			dr["FinancialPeriod"] = Date.Month.ToString();


			return dr;

		}

		/// <summary>
		/// Shared by customer and supplier mutations; it fills year and month from InvoiceDate,
		/// which holds TRANSDATE.
		/// </summary>
		private DataRow CorrectSubAdministrationRow(DataRow dr)
		{

			DateTime Date = DateTime.Parse(dr["InvoiceDate"].ToString().Trim());

			dr["FinancialYear"] = Date.Year.ToString();
			dr["FinancialPeriod"] = Date.Month.ToString();


			return dr;

		}

		/// <summary>
		/// Mutation column layouts kept apart from those in CreateEmptyTable; every column here is
		/// an untyped string column.
		/// </summary>
		private DataTable CreateDataTableLedgerMutation()
		{


			DataTable dt = new DataTable();

			dt.Columns.Add("LedgerCode");
			dt.Columns.Add("SupplierCode");		
			dt.Columns.Add("CustomerCode");
			dt.Columns.Add("JournalCode");			
			dt.Columns.Add("JournalEntryNumber");	
			dt.Columns.Add("CostCenterCode");
			dt.Columns.Add("CostTypeCode");		
			dt.Columns.Add("EffectiveDate");
			dt.Columns.Add("Date");				// Datum
			dt.Columns.Add("Amount");			// Bedrag
			dt.Columns.Add("Description");			// Boekomschrijving
			dt.Columns.Add("FinancialYear");		// Boekjaar
			dt.Columns.Add("FinancialPeriod");		// Boekperiode
			dt.Columns.Add("VATCode");				// Btw-code
			dt.Columns.Add("VATAmount");			// Btw-Bedrag	
			dt.Columns.Add("EmployeeCode");
			

			return dt;

		}

		private DataTable CreateDataTableSupplierMutation()
		{


			DataTable dt = new DataTable();

			dt.Columns.Add("SupplierCode");		// Crediteurencode
			dt.Columns.Add("JournalCode");			// Dagboek
			dt.Columns.Add("FinancialYear");		// Boekjaar
			dt.Columns.Add("FinancialPeriod");		// Boekperiode
			dt.Columns.Add("InvoiceNumber");		// Factuurnummer
			dt.Columns.Add("InvoiceDate");			// Factuurdatum
			dt.Columns.Add("DueDate");				// Vervaldatum
			dt.Columns.Add("EntryDate");			// Entry date
			dt.Columns.Add("Name");					// Naam
			dt.Columns.Add("Reference");			// Boekomschrijving
			dt.Columns.Add("NettAmount");			// Bedrag
			dt.Columns.Add("VATAmount");			// Btw-Bedrag
			dt.Columns.Add("ReductionAmount");		// Kortingsbedrag
			dt.Columns.Add("TotalAmount");			// TotaalBedrag
			dt.Columns.Add("EmployeeCode");
			

			return dt;

		}

		private DataTable CreateDataTableCustomerMutation()
		{


			DataTable dt = new DataTable();

			dt.Columns.Add("SupplierCode");		// Debiteurencode
			dt.Columns.Add("JournalCode");			// Dagboek
			dt.Columns.Add("FinancialYear");		// Boekjaar
			dt.Columns.Add("FinancialPeriod");		// Boekperiode
			dt.Columns.Add("InvoiceNumber");		// Factuurnummer
			dt.Columns.Add("InvoiceDate");			// Factuurdatum
			dt.Columns.Add("DueDate");				// Vervaldatum
			dt.Columns.Add("EntryDate");				// Entry date
			dt.Columns.Add("Name");					// Naam
			dt.Columns.Add("Reference");			// Boekomschrijving
			dt.Columns.Add("NettAmount");			// Bedrag
			dt.Columns.Add("VATAmount");			// Btw-Bedrag
			dt.Columns.Add("ReductionAmount");		// Kortingsbedrag
			dt.Columns.Add("TotalAmount");			// TotaalBedrag
			dt.Columns.Add("EmployeeCode");			// Mederwerker
			

			return dt;

		}

		/// <summary>
		/// Pushes a row count to the grid's "Rows" value and pumps messages so the window stays
		/// responsive; any failure, including a null grid, is ignored.
		/// </summary>
		private void ShowProgress(int i)
		{

		try 
		{


			smProgress.SetValue("Rows", i);
			smProgress.Refresh();

			System.Windows.Forms.Application.DoEvents();
		}
		catch{}
		}

		/// <summary>
		/// A MaxValue of 0 zeroes the bar. Otherwise CurrentValue must lie between the bar's
		/// Minimum and MaxValue, as ProgressBar.Value throws outside that range and nothing here
		/// catches it.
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

				pbProgress.Maximum= MaxValue;
				pbProgress.Value = CurrentValue;

			}

			System.Windows.Forms.Application.DoEvents();
		}
		#endregion

	
		#region Extra functions

		/// <summary>
		/// Dispatches on the CurrentTable set by InitTable; suppliers, customers, VAT codes and
		/// cost centers pass through unchanged.
		/// </summary>
		public DataRow CorrectRow(DataRow drRow)
		{

			switch (CurrentTable)
			{

				case  Plug.Tables.Ledger: // Grootboekrekening
					drRow = CorrectLedgerRow(drRow);
					break;

				case  Plug.Tables.Journal: // Dagboek
					drRow = CorrectJournalRow(drRow);
					break;

				case  Plug.Tables.LedgerMutation: // Grootboek-mutatie

					drRow = CorrectLedgerMutationRow(drRow);
					break;

				case  Plug.Tables.CustomerMutation: // Debiteur-Mutatie

					drRow = CorrectSubAdministrationRow(drRow);
					break;

				case  Plug.Tables.SupplierMutation: // Crediteur-Mutatie

					drRow = CorrectSubAdministrationRow(drRow);
					break;

			}


			return drRow;

		}
		#endregion

	}
}
