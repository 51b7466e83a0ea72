/*
 * Reads financial data over ODBC one row at a time and reshapes each row for the table type the
 * caller names. The constructor fills shared connection defaults in Global once.
 * GetAdministrations logs on, asking for a location through a dialog until a logon works or the
 * dialog is cancelled, and then lists the administrations. After LogOn stores the chosen
 * administration and the year and period fields are set, InitTable fills placeholders in a query
 * and checks that it returns rows. GetNextRow then runs the stored query and hands back one
 * corrected row per call until it returns null.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;


namespace IxroFen
{
	public class ExactFinancials
	{
		/// <summary>
		/// Replaced by each LogOnToDatabase call; InitTable and GetNextRow run their commands on
		/// whichever connection was made last.
		/// </summary>
		OdbcConnection con;
		/// <summary>
		/// Reader used by GetNextRow; while it is null, the next call runs CurrentSQL again from
		/// the first row.
		/// </summary>
		OdbcDataReader rdr = null;
		/// <summary>
		/// One-row table whose single DataRow is refilled for each record, so a row returned by
		/// GetNextRow is overwritten by the next call.
		/// </summary>
		DataTable dtTable = null;
		Plug.Tables CurrentTable;

		/// <summary>
		/// Query with all placeholders filled by InitTable; GetNextRow executes it again when it
		/// opens its own reader.
		/// </summary>
		string CurrentSQL;

		smGrid smProgress;

		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;

		private string AdminCode = "";

		public ExactFinancials(smGrid _smProgress)
		{
			smProgress = _smProgress;
			// Defaults are written only while the connect method is still empty, so later
			// instances keep values that were set through the dialog or elsewhere.
			if (Global.ExactFinancialsConnectMethod == "")
			{

				Global.ExactFinancialsConnectMethod = "2"; // Default method: ODBC with hardcoded connectstring

				RegistryKey key;
				key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");
				string[] ss = key.GetValueNames();
				key.Close();
				// The loop does not stop at the first match, so when several driver names start
				// with the tested prefix the last one listed is used.
				for (int i = ss.GetLowerBound(0); i <= ss.GetUpperBound(0); i++)
				{
					if (ss[i].ToLower().StartsWith("oracle"))
					{
						Global.ExactFinancialsODBCDriver = ss[i];
					}
				}
				Global.ExactFinancialsDbName = "exac";
				Global.ExactFinancialsDbUID = "progress";
				Global.ExactFinancialsDbPWD = "<db-password>";
			}
		}

		/// <summary>
		/// Set the database location from a dialog
		/// </summary>
		/// <returns>True if the database location has been set</returns>
		public bool SetDatabaseLocation()
		{

			bool Result = false;

			frmExactFinancials fDBL = new frmExactFinancials();
			if (fDBL.ShowDialog() == DialogResult.OK)
			{
				Result = true;
			}

			fDBL.Close();
			fDBL = null;

			return Result;

		}

		public DataTable GetAdministrations()
		{

			// Each failed logon opens the location dialog; the loop ends when a logon works or the
			// dialog is cancelled, and the state check below handles the cancelled case.
			while (!LogOnToDatabase() && SetDatabaseLocation())
			{
				// Keep trying
			}

			// LogOnToDatabase assigns con before calling Open, so con is set even after an attempt
			// that failed with an ODBC error.
			if (con.State != ConnectionState.Open)
			{
				Global.MsgBox("10089");
				return null;
			}

			// AdminNr and dbname both come from ADM_NR, so callers get the administration number
			// under either name.
			string select =
					@"SELECT ADM_NR AdminNr,
							 ADM_NR dbname,
							 ADM_NAME as name
						FROM ADMDAT
						ORDER BY ADM_NAME";

			DataTable dt = new DataTable();
			try
			{
				OdbcDataAdapter _oda = new OdbcDataAdapter(select, con);
				_oda.Fill(dt);
			}
			catch (OdbcException ex)
			{
				Global.MsgBox("10090", ex.Message);
				return null;
			}

			return dt;
		}

		/// <summary>
		/// Logon to the connector database.
		/// Use Global.ExactFinancialsDSN as the DSN.
		/// Use Global.ExactFinancialsDbUID as the User ID.
		/// Use Global.ExactFinancialsDbPWD as the Password
		/// </summary>
		public bool LogOnToDatabase()
		{

			string strConnectionString = "";

			// Method "1" uses a named DSN, "2" builds a driver string from the Global fields the
			// constructor fills, with the driver name wrapped in braces, and "3" takes a complete
			// connection string; any other value leaves the string empty.
			switch (Global.ExactFinancialsConnectMethod)
			{
				case "1":
					strConnectionString = "DSN=" + Global.ExactFinancialsDSN;
					break;
				case "2":
					strConnectionString = string.Format("Driver={0};DBQ={1};UID={2};PWD={3}",
                                                          "{" + Global.ExactFinancialsODBCDriver + "}",
                                                         Global.ExactFinancialsDbName,
                                                         Global.ExactFinancialsDbUID,
                                                         Global.ExactFinancialsDbPWD);
					break;
				case "3":
					strConnectionString = Global.ExactFinancialsConnectString;
					break;
			}

			try
			{
				con = new OdbcConnection(strConnectionString);
				con.Open();
			}
			catch (OdbcException)
			{
				// Only ODBC errors are turned into false; any other exception from creating or
				// opening the connection reaches the caller.
				return false;
			}

			return (con.State == System.Data.ConnectionState.Open);

		}

		public bool LogOn(string _AdminCode)
		{
			// Only stores the code for InitTable's [AdminCode] placeholder; nothing is checked
			// against the database, so the result is always true.
			AdminCode = _AdminCode;
			return true;
		}

		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{

			// Dropping any open reader and row table makes the next GetNextRow start this new
			// query from its first row.
			CloseTable();

			CurrentTable = Table;

			// The code is quoted and any quotes inside it are doubled, so O'Neil becomes 'O''Neil'
			// and a null code becomes ''. Replace is case-sensitive, so placeholders must match
			// exactly.
			Query = Query.Replace("[AdminCode]", "'" + (AdminCode ?? "").Replace("'", "''") + "'");
			// Every "!=" in the text is rewritten as "<>", including any that appear inside string
			// literals.
			Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
			Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace(@"[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));

			CurrentSQL = Query;


			OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);

			cmd.CommandTimeout = 0;

			// This reader only tests for rows and optionally counts them; it is closed before
			// returning, and GetNextRow runs the query again.
			OdbcDataReader drdr = cmd.ExecuteReader();

			if (!drdr.HasRows)
			{
				//	No data returned
				drdr.Close();
				drdr = null;
				return false;
			}


			if (CountRows)

			{
				int Count = 0;
				while (drdr.Read())
				{
					Count++;
					// Progress is shown every 1000 rows and once at the end, so 2500 rows report
					// 1000, 2000 and then 2500.
					if (Count % 1000 == 0)
						ShowProgress(Count);
				}
				ShowProgress(Count);
			}

			drdr.Close();
			drdr = null;

			return true;

		}

		private void ShowProgress(int i)
		{

			try
			{

				smProgress.SetValue("Rows", i);
				smProgress.Refresh();
				// DoEvents lets the window repaint during a long count; any error from the
				// progress grid is ignored so that counting continues.
				Application.DoEvents();

			}
			catch
			{
			}

		}


		public DataRow[] GetNextRow()
		{
			// The first call after InitTable or CloseTable executes CurrentSQL; a query that
			// returns no rows ends at once with null.
			if (rdr == null)
			{

				OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);

				cmd.CommandTimeout = 0;

				rdr = cmd.ExecuteReader();
				dtTable = null;
				if (!rdr.HasRows)
				{
					//	No data returned
					CloseTable();
					return null;
				}

			}

			try
			{
				if (!rdr.Read())
				{
					// End of file
					CloseTable();
					return null;
				}
			}
			catch (Exception e)
			{
				// A read error is shown and then ends the read like the end of the rows.
				Global.MsgBox("10049", e.Message);
				CloseTable();
				return null;
			}

			if (dtTable == null)
			{

				dtTable = new DataTable();

				for (int i = 0; i < rdr.FieldCount; i++)
				{
					// Columns are added in the reader's order, so dr[i] below matches reader field
					// i.
					dtTable.Columns.Add(rdr.GetName(i));
				}

				// The rename lets CorrectLedgerMutationRow read and write a "Date" column.
				if (CurrentTable == Plug.Tables.LedgerMutation && dtTable.Columns.Contains("MutationDate"))
                {
                    dtTable.Columns["MutationDate"].ColumnName = "Date"; // De kolomnaam van de datum moet "Date" zijn dus vandaar deze truc
				}



			}

			// Since dtTable exists it contains dynamic columns that can be read
			// It dtTable itself contains a single row. CorrectRow can remove or change columnvalues.

			if (dtTable.Rows.Count == 0)
			{
				dtTable.Rows.Add(dtTable.NewRow());		// De datarow moet eerst gecreeerd worden
			}


			DataRow dr = dtTable.Rows[0];

			for (int i = 0; i < rdr.FieldCount; i++)
			{
				// opvulling veilig maken doordat alle velden null worden gemaakt.
				// Voorkomt problemen bij ontbrekende velden.

				dr[i] = DBNull.Value;

				// Null fields stay DBNull, which the ToString calls in the Correct methods read as
				// an empty string.
				if (!rdr.IsDBNull(i))
				{
					dr[i] = rdr.GetValue(i);
				}

			}

			// Laatste fases van het ophalen van de rij. Velden verwijderen, hercalculeren ed.

			dr = CorrectRow(dr);

			// Callers receive an array that holds this one shared row.
			DataRow[] drs = new DataRow[1];
			drs[0] = dr;

			return drs;
		}
		public void CloseTable()
		{
			try
			{
				// When no reader is open, rdr is null and the exception from Close is swallowed,
				// so CloseTable can be called at any time.
				rdr.Close();
			}
			catch
			{
			}
			try
			{
				rdr = null;
			}
			catch
			{
			}
			try
			{
				dtTable = null;
			}
			catch
			{
			}
		}

		public DataRow CorrectRow(DataRow drRow)
		{
			// Table types without a case here, CostCenter and CostType included, are returned
			// exactly as read.
			switch (CurrentTable)
			{
				case Plug.Tables.Journal:
					drRow = CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					drRow = CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
					drRow = CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.AccountsPayable:
				case Plug.Tables.AccountsReceivable:
					drRow = CorrectOpenAccountsRow(drRow);
					break;

				case Plug.Tables.CostCenter:
					break;
				case Plug.Tables.CostType:
					break;

			}
			return drRow;
		}

		private DataRow CorrectJournalRow(DataRow dr)
		{

			// Source types 1, 2 and 3 collapse to "1", 7 becomes "2" and 8 becomes "3"; anything
			// else, including an empty or DBNull value, becomes "4".
			switch (dr["JournalTypeID"].ToString().ToUpper())
			{
				case "1":
				case "2":
				case "3":
					dr["JournalTypeID"] = "1";
					break;
				case "7":
					dr["JournalTypeID"] = "2";		// Kas
					break;
				case "8":
					dr["JournalTypeID"] = "3";		// Bank
					break;
				default:
					dr["JournalTypeID"] = "4";		// Rest
					break;
			}

			return dr;
		}

		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{

			dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString()); // De datum veilig maken tegen verkeerd formaat in grootboek opgeslagen als char
			// A negative amount is booked as credit, so an Amount of -125.50 gives DebitAmount 0
			// and CreditAmount 125.50. Otherwise CreditAmount is set to 0 and DebitAmount keeps
			// its queried value. A null or non-numeric Amount makes decimal.Parse throw, and that
			// exception leaves GetNextRow.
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
		private DataRow CorrectSubMutationRow(DataRow dr)
		{

			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());

			// NettAmount is TotalAmount minus VATAmount, so 121.00 and 21.00 give 100.00. If
			// either value is null or not numeric, or if a column is missing, the exception is
			// swallowed and NettAmount keeps its queried value.
			decimal TA = 0;
			decimal VA = 0;
			try
			{
				TA = decimal.Parse(dr["TotalAmount"].ToString());
				VA = decimal.Parse(dr["VATAmount"].ToString());
				dr["NettAmount"] = TA - VA;
			}
			catch { }

			return dr;
		}

		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{

			// Open-account rows only have their two dates converted; all other fields pass through
			// unchanged.
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}


	}
}
