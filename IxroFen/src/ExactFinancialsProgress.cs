/*
 * Reads financial data over ODBC row by row for a schema whose table names carry a configurable
 * prefix and whose logon can use a password typed into the location dialog. GetAdministrations
 * always shows that dialog first and returns null on cancel, then retries the logon until it works
 * or the dialog is cancelled. LogOn and the year and period fields must be set before InitTable,
 * which fills placeholders, including [Prefix], and checks for rows. GetNextRow then runs the
 * query again and returns one corrected, shared row per call until it returns null.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;


namespace IxroFen
{
	public class ExactFinancialsProgress
	{
		OdbcConnection con;
		OdbcDataReader rdr = null;
		DataTable dtTable = null;
		Plug.Tables CurrentTable;

		string CurrentSQL;

		smGrid smProgress;

		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;

		private string AdminCode = "";
		/// <summary>
		/// Set only when the location dialog is confirmed, and used only by connect method "1",
		/// where it is appended to the DSN string.
		/// </summary>
		private string Password = "";


		public ExactFinancialsProgress(smGrid _smProgress)
		{
			smProgress = _smProgress;
			// The ExactFinancialsProgress fields in Global are filled only while this connect
			// method is empty, so they are set once per run unless something clears the method.
			if (Global.ExactFinancialsProgressConnectMethod == "")
			{

				Global.ExactFinancialsProgressConnectMethod = "2"; // Default method: ODBC with hardcoded connectstring

				RegistryKey key;
				key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");
				string[] ss = key.GetValueNames();
				key.Close();
				// Every matching driver name overwrites the previous one, so the last match in the
				// registry list is kept.
				for (int i = ss.GetLowerBound(0); i <= ss.GetUpperBound(0); i++)
				{
					if (ss[i].ToLower().StartsWith("oracle"))
					{
						Global.ExactFinancialsProgressODBCDriver = ss[i];
					}
				}
				Global.ExactFinancialsProgressDbName = "exac";
				Global.ExactFinancialsProgressDbUID = "progress";
				Global.ExactFinancialsProgressDbPWD = "<db-password>";
			}
		}

		/// <summary>
		/// Set the database location from a dialog
		/// </summary>
		/// <returns>True if the database location has been set</returns>
		public bool SetDatabaseLocation()
		{

			bool Result = false;

			frmExactFinancialsProgress fDBL = new frmExactFinancialsProgress();
			if (fDBL.ShowDialog() == DialogResult.OK)
			{
				Result = true;
				// The password box is read only on OK; a cancelled dialog leaves the previous
				// password in place.
				Password = fDBL.txtPassword.Text;
			}

			fDBL.Close();
			fDBL = null;

			return Result;

		}

		public DataTable GetAdministrations()
		{
			// The dialog comes before any logon attempt, so a password is available to method "1";
			// cancelling here returns null without connecting.
			if (!SetDatabaseLocation())
			{
				return null;

			}

			// After the first dialog, each failed logon reopens it until a logon works or the
			// dialog is cancelled.
			while (!LogOnToDatabase() && SetDatabaseLocation())
			{
				// Keep trying
			}

			if (con.State != ConnectionState.Open)
			{
				Global.MsgBox("10089");
				return null;
			}


			// Column names are double-quoted because they contain hyphens. The trimmed prefix is
			// joined directly to admdat with nothing in between, so a prefix of pub. produces
			// pub.admdat.
			string select =
					@"SELECT ""adm-nr"" AdminNr,
							 ""adm-nr"" dbname,
							 ""adm-name"" name
						FROM " + Global.ExactFinancialsProgressPrefix.Trim() + @"admdat
						ORDER BY ""adm-name""";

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
		/// Use Global.ExactFinancialsProgressDSN as the DSN.
		/// Use Global.ExactFinancialsProgressDbUID as the User ID.
		/// Use Global.ExactFinancialsProgressDbPWD as the Password
		/// </summary>
		public bool LogOnToDatabase()
		{

			string strConnectionString = "";

			// "1" is a DSN plus the dialog password, "2" a driver string built from the
			// constructor's defaults, and "3" a complete connection string; any other value leaves
			// the string empty.
			switch (Global.ExactFinancialsProgressConnectMethod)
			{
				case "1":
					strConnectionString = "DSN=" + Global.ExactFinancialsProgressDSN + ";PWD=" + Password;
					break;
				case "2":
					strConnectionString = string.Format("Driver={0};DBQ={1};UID={2};PWD={3}",
                                                          "{" + Global.ExactFinancialsProgressODBCDriver + "}",
                                                         Global.ExactFinancialsProgressDbName,
                                                         Global.ExactFinancialsProgressDbUID,
                                                         Global.ExactFinancialsProgressDbPWD);
					break;
				case "3":
					strConnectionString = Global.ExactFinancialsProgressConnectString;
					break;
			}

			try
			{
				con = new OdbcConnection(strConnectionString);
				con.Open();
			}
			catch (OdbcException)
			{
				// An ODBC failure just returns false so that GetAdministrations can reopen the
				// dialog; con still holds the connection that failed to open.
				return false;
			}

			return (con.State == System.Data.ConnectionState.Open);

		}

		public bool LogOn(string _AdminCode)
		{
			// The code is only stored for InitTable's quoting; the method never fails.
			AdminCode = _AdminCode;
			return true;
		}

		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{

			// Any reader left from an earlier table is closed, so GetNextRow starts the new query
			// fresh.
			CloseTable();

			CurrentTable = Table;

			// Single quotes inside the code are doubled before it is wrapped in quotes, so A'B
			// becomes 'A''B'.
			Query = Query.Replace("[AdminCode]", "'" + (AdminCode ?? "").Replace("'", "''") + "'");
			Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
			Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace(@"[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			// [Prefix] receives the same trimmed value that GetAdministrations puts in front of
			// admdat.
			Query = Query.Replace("[Prefix]", Global.ExactFinancialsProgressPrefix.Trim());

			

			CurrentSQL = Query;

			OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);

			cmd.CommandTimeout = 0;

			// This pass only tests and counts rows; GetNextRow later executes CurrentSQL on a
			// reader of its own.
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
					// With 999 rows only the final call reports 999; with 3000 rows the loop
					// reports 1000, 2000 and 3000, and the final call reports 3000 again.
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
				// Lets the form repaint during the count; errors from the grid are ignored.
				Application.DoEvents();

			}
			catch
			{
			}

		}


		public DataRow[] GetNextRow()
		{
			// A null reader means a fresh start: the stored query runs again and the row table is
			// rebuilt from its field names.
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
				// The error is reported, and the read then ends like the end of the rows.
				Global.MsgBox("10049", e.Message);
				CloseTable();
				return null;
			}

			if (dtTable == null)
			{

				dtTable = new DataTable();

				for (int i = 0; i < rdr.FieldCount; i++)
				{
					dtTable.Columns.Add(rdr.GetName(i));
				}

				// Ledger queries may name the date MutationDate; renaming it lets
				// CorrectLedgerMutationRow find "Date".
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

			// The same DataRow is reused for every record, so callers must finish with one row
			// before asking for the next.
			DataRow dr = dtTable.Rows[0];

			for (int i = 0; i < rdr.FieldCount; i++)
			{
				// opvulling veilig maken doordat alle velden null worden gemaakt.
				// Voorkomt problemen bij ontbrekende velden.

				dr[i] = DBNull.Value;

				if (!rdr.IsDBNull(i))
				{
					dr[i] = rdr.GetValue(i);
				}

			}

			// Laatste fases van het ophalen van de rij. Velden verwijderen, hercalculeren ed.

			dr = CorrectRow(dr);

			DataRow[] drs = new DataRow[1];
			drs[0] = dr;

			// Always a single-element array; the end of the rows, an empty result and a read error
			// all return null instead.
			return drs;
		}
		public void CloseTable()
		{
			try
			{
				// Closing a null reader throws, and that exception is swallowed, so this is
				// harmless when nothing is open.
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
			// Dispatches on the table type given to InitTable; unlisted types return unchanged.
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

			// Maps the source codes to four groups: 1 to 3 become "1", 7 "2", 8 "3", and every
			// other code "4".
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
			// For Amount -40 the row gets DebitAmount 0 and CreditAmount 40; for positive amounts
			// only CreditAmount is zeroed. An unparsable Amount throws out of GetNextRow.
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

			// NettAmount becomes TotalAmount minus VATAmount, so 60 and 10 give 50; any parse or
			// column error is swallowed and the queried value is kept.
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

			// Only the invoice and due dates are converted to the connector format.
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}


	}
}
