/*
 * Reads data from a Navision database over ODBC and hands it out one corrected row at a time.
 * GetAdministrations opens a connection with no company and lists the companies. LogOn then
 * reconnects to the chosen company and builds a table of accounting periods. InitTable stores a
 * query with its placeholders filled in and tests it for rows. Repeated GetNextRow calls then run
 * that query, read it row by row into a reused one-row table, and pass each row through
 * CorrectRow, which reshapes it by table type and marks mutation rows Deleted when they fall
 * outside the public year and period bounds.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;

namespace IxroFen
{
	/*
	==========================================================================================
	Class declaration
	==========================================================================================
	*/
	
	public class Navision370
	{
		
		/*
		==========================================================================================
		Variable declarations
		==========================================================================================
		*/
		string AdminName;
		/// <summary>
		/// Shared connection used by every query in the class; LogOn closes it and replaces it.
		/// </summary>
		System.Data.Odbc.OdbcConnection conODBC;
		/// <summary>
		/// Chooses which branch CorrectRow takes for each row that GetNextRow reads.
		/// </summary>
		Plug.Tables CurrentTable;
		string CurrentSQL;
		/// <summary>
		/// Reader kept open between GetNextRow calls; null means the next call starts the query
		/// over.
		/// </summary>
		OdbcDataReader rdr = null;
		/// <summary>
		/// Buffer table whose single row is overwritten on every GetNextRow call, so callers must
		/// use a row before asking for the next.
		/// </summary>
		DataTable dtTable = null;
		/// <summary>
		/// Accounting periods sorted by start date descending, so after filtering, the first entry
		/// is the latest period starting on or before a date.
		/// </summary>
		DataView dvPeriod;

		/// <summary>
		/// Inclusive bounds used to filter mutation rows. If they are left at 0, every mutation
		/// with a real year is deleted.
		/// </summary>
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;

		/// <summary>
		/// Year and period of the row being corrected. GetFinancialPeriods also uses them as
		/// running counters.
		/// </summary>
		int FinancialYear;
		int FinancialPeriod;

		smGrid smProgress;

		/*
		==========================================================================================
		Constructor (everything starts here)
		==========================================================================================
		*/
		public Navision370()
			{
			}
		
		
/*
		==========================================================================================
		Procedures and functions
		==========================================================================================
		*/

		/*
		==========================================================================================
		Procedure: GetAdministrations
		Arguments: 
		Function:  
		==========================================================================================
		*/
		public DataTable GetAdministrations()
			{
				
			// An empty company name connects without a CN part, which is enough to read the
			// Company table.
			if (!LogOnToDatabase(""))
				return null;

			DataTable dt;
			try
			{

				string SQL="SELECT Name dbname, Name FROM Company ORDER BY Name";
				System.Data.Odbc.OdbcCommand cmdTable=new System.Data.Odbc.OdbcCommand(SQL, conODBC);
				System.Data.Odbc.OdbcDataReader rdr=cmdTable.ExecuteReader();
				if (rdr.HasRows) 
				{
					// Adds one string column per query alias (dbname, Name) and copies the rows as
					// strings.
					dt = CreateTableFromReader(rdr);

					while (rdr.Read()) 
					{
						DataRow tableRow = dt.NewRow();
						for (int i = 0; i < rdr.FieldCount; i++)
						{
							tableRow[i] = rdr.GetString(i);
						}
						dt.Rows.Add(tableRow);
					}
				}
				else 
				{
					return null;
				}
			}
			catch (System.Data.Odbc.OdbcException e)
			{
				Global.MsgBox("10118", e.Message);
				return null;
			}
		
			return dt;
			}

		private DataTable CreateTableFromReader(System.Data.Odbc.OdbcDataReader rdr)
			{
			DataTable dt = new DataTable();
			for (int i = 0; i < rdr.FieldCount; i++)
			{
				dt.Columns.Add(rdr.GetName(i));
			}

			while (rdr.Read()) 
			{
				DataRow tableRow = dt.NewRow();
				for (int i = 0; i < rdr.FieldCount; i++)
				{
					tableRow[i] = rdr.GetString(i);
				}
				dt.Rows.Add(tableRow);
			}

			return dt;
			
			}


		/*
		==========================================================================================
		Procedure: LogOnToDatabase
		Arguments: Bool = Logged on succesful?
		Function:  
		==========================================================================================
		*/
		private bool LogOnToDatabase(string CompanyName)
			{
			string ConnectionString;
            ConnectionString = "DSN=Navision3.60;";

			// Adds the company to the DSN so that later queries run against that company's data.
			if (CompanyName!="")
				ConnectionString=ConnectionString + "CN=" + CompanyName + ";";

			try
				{
				conODBC = new System.Data.Odbc.OdbcConnection(ConnectionString);
				conODBC.Open();

				}
			catch (System.Data.Odbc.OdbcException e)
				{
				Global.MsgBox("10110", e.Message);
				}
			// If Open threw, the message has already been shown and the state is not Open, so the
			// method returns false.
			if (conODBC.State==System.Data.ConnectionState.Open)
				{
				return true;
				}
			else
				{
				return false;
				}
			}

		public bool LogOn(string _AdminName)
			{
			// Needs an existing connection object, so GetAdministrations or an earlier LogOn must
			// have run first.
			conODBC.Close();
			AdminName=_AdminName;
			if (!LogOnToDatabase(AdminName))
				return false;

			// Must run after connecting, because SetFinancialYearAndPeriod relies on the dvPeriod
			// it builds.
			GetFinancialPeriods();
			return true;
			}




		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
			{

			CloseTable();

			CurrentTable = Table;
			
			// Translates the != operator to <> and fills the [AdminName] and [PeilDatum]
			// placeholders with the company name and the open-accounts date.
			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[AdminName]", AdminName);
			Query=Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			CurrentSQL = Query;

			System.Data.Odbc.OdbcCommand cmd=new System.Data.Odbc.OdbcCommand(CurrentSQL, conODBC);
			cmd.CommandTimeout = 9000;
			// This local reader only tests for rows and counts them. The field reader stays null
			// after CloseTable, so GetNextRow runs CurrentSQL again from the start.
			System.Data.Odbc.OdbcDataReader rdr=cmd.ExecuteReader();

			if (rdr.HasRows)
				{
				if (CountRows)
					{
					int i =0;
					while(rdr.Read()) 
						{
						i++;
						// Updates the display every 1000 rows, then once more with the final
						// total.
						if (i % 1000 == 0)
							ShowProgress(i);
						}
					ShowProgress(i);
					}
				rdr.Close();
				rdr = null;
				return true;
				}
			else
				{
				rdr.Close();
				rdr = null;
				return false;
				}		
			}


		private void ShowProgress(int i)
		{
			// Any failure while updating the display is ignored, so counting continues.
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
		
		public DataRow[] GetNextRow()
			{
			// The first call after InitTable or CloseTable opens a new reader and starts a fresh
			// buffer table.
			if (rdr == null)
				{
				System.Data.Odbc.OdbcCommand cmd=new System.Data.Odbc.OdbcCommand(CurrentSQL, conODBC);
				cmd.CommandTimeout = 9000;
				rdr=cmd.ExecuteReader();
				dtTable = null;
				if (!rdr.HasRows)
					{
					CloseTable();
					return null;
					}
				}
			
			try
				{
				// If Read throws, the message is shown and no row is returned.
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
			if (dtTable == null) 
				{
				dtTable = new DataTable();
				for (int i = 0; i < rdr.FieldCount; i++)
					{
					dtTable.Columns.Add(rdr.GetName(i));
					}
				}

			// Commits the previous row's edits and removes a row that CorrectRow deleted, so the
			// check below then adds a fresh row.
			dtTable.AcceptChanges();
				
			if (dtTable.Rows.Count == 0)
				dtTable.Rows.Add(dtTable.NewRow());
				
			DataRow tableRow = dtTable.Rows[0];
			for (int i = 0; i < rdr.FieldCount; i++)
				{
				// Resets each field first, so a database null never keeps the previous row's
				// value.
				tableRow[i]=System.DBNull.Value;
				if (!rdr.IsDBNull(i))
					tableRow[i] = rdr.GetValue(i);
				}
			// The result may be a row marked Deleted, meaning it is out of range. For user tables
			// it is instead a row in a separate new table.
			tableRow = CorrectRow(tableRow);
			DataRow[] drRows = new DataRow[1];
			drRows[0]=tableRow;
			return drRows;
			}

		public void CloseTable()
			{
			// Each step has its own try so that a null reader does not stop the fields from being
			// cleared.
			try 
				{
				rdr.Close();
				}
			catch {}
			try 
				{
				rdr=null;
				}
			catch {}
			try 
				{
				dtTable=null;
				}
			catch {}
			}

		public DataRow CorrectRow(DataRow drRow)
			{
			switch (CurrentTable)
				{
				case Plug.Tables.User:
					drRow = CorrectUserRow(drRow);
					break;
				case Plug.Tables.UserGroup:
					drRow = CorrectUserGroupRow(drRow);
					break;
				case Plug.Tables.UserGroupRight:
					drRow = CorrectUserGroupRight(drRow);
					break;
				case Plug.Tables.Journal:
					drRow = CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					// The year and period must be set before the row is corrected, because the
					// Correct methods read them.
					SetFinancialYearAndPeriod(drRow["EffectiveDate"].ToString());
					drRow = CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
					SetFinancialYearAndPeriod(drRow["InvoiceDate"].ToString());
					drRow = CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.SupplierMutation:
					SetFinancialYearAndPeriod(drRow["InvoiceDate"].ToString());
					drRow = CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.AccountsReceivable:
				case Plug.Tables.AccountsPayable:
					drRow = CorrectOpenAccountRow(drRow);
					break;
				}
			return drRow;
			}

		private DataRow CorrectJournalRow(DataRow dr)
			{
			// Correctie omdat journaalsoorten niet altijd juist in de Navision administratie staan:
			switch (dr["JournalTypeID"].ToString().ToUpper())
				{
				// Examples: "1" becomes "3", "11" or "12" becomes "1", and any other value,
				// including empty, becomes "4".
				case "1":
					dr["JournalTypeID"] = "3";
					break;

				case "2":
					dr["JournalTypeID"] = "2";
					break;

				case "11":
				case "12":
					dr["JournalTypeID"] = "1";
					break;

				default:
					dr["JournalTypeID"] = "4";
					break;
				};

			// Type "0" keeps LedgerCode, type "3" takes Tegenrekening2, and any other type clears
			// it.
			switch (dr["TypeTegenrekening"].ToString().ToUpper())
				{
				case "0":
					dr["LedgerCode"] = dr["LedgerCode"];
					break;

				case "3":
					dr["LedgerCode"] = dr["Tegenrekening2"];
					break;

				default:
					dr["LedgerCode"] = System.DBNull.Value;
					break;
				};
			return dr;
			}

		private DataRow CorrectUserRow(DataRow dr)
			{
			// Builds a new row from positions 1 and 3, so the query's column order must match.
			DataTable dtNew = new DataTable();
			dtNew.Columns.Add("Code");
			dtNew.Columns.Add("Name");
			DataRow drNew = dtNew.NewRow();
			drNew["Code"] = dr[1];
			drNew["Name"] = dr[3];
			dtNew.Rows.Add(drNew);
			return drNew;
			}
		private DataRow CorrectUserGroupRow(DataRow dr)
			{
			DataTable dtNew = new DataTable();
			dtNew.Columns.Add("Code");
			dtNew.Columns.Add("Name");
			DataRow drNew = dtNew.NewRow();
			drNew["Code"] = dr[1];
			drNew["Name"] = dr[2];
			dtNew.Rows.Add(drNew);
			return drNew;
			}
		private DataRow CorrectUserGroupRight(DataRow dr)
			{
			DataTable dtNew = new DataTable();
			dtNew.Columns.Add("UsergroupCode");
			dtNew.Columns.Add("SubjectCode");
			dtNew.Columns.Add("Lezen");
			dtNew.Columns.Add("Invoegen");
			dtNew.Columns.Add("Wijzigen");
			dtNew.Columns.Add("Verwijderen");
			dtNew.Columns.Add("Uitvoeren");
			DataRow drNew = dtNew.NewRow();
			// Copies positions 1 and 3 through 8; position 2 is skipped.
			drNew["UsergroupCode"] = dr[1];
			drNew["SubjectCode"] = dr[3];
			drNew["Lezen"] = dr[4];
			drNew["Invoegen"] = dr[5];
			drNew["Wijzigen"] = dr[6];
			drNew["Verwijderen"] = dr[7];
			drNew["Uitvoeren"] = dr[8];
			dtNew.Rows.Add(drNew);
			return drNew;
			}


		private DataRow CorrectLedgerMutationRow(DataRow dr)
			{
			// Mutaties mogen ook toch geen boekjaren bevatten waar geen saldi op bestaan.
			if (FinancialYear < FinancialYearFrom || FinancialYear > FinancialYearTill)
				{
				dr.Delete();
				return dr;
				}
			// The period bounds apply only to a single-year range. For example, with From = Till =
			// 2005 and periods 3 to 6, period 7 is deleted, and so is period 999 unless PeriodTill
			// reaches it.
			if (FinancialYearFrom ==FinancialYearTill)
				{
				if (FinancialPeriod < FinancialPeriodFrom || FinancialPeriod > FinancialPeriodTill)
					{
					dr.Delete();
					return dr;
					}
				}

			// Dates are converted only after the range checks, so deleted rows are never touched.
			dr["FinancialYear"] = FinancialYear.ToString();
			dr["FinancialPeriod"] = FinancialPeriod.ToString();
			dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
			dr["EffectiveDate"] = Global.DateToConnectorFormat(dr["EffectiveDate"].ToString());
			return dr;
			}

		private DataRow CorrectSubMutationRow(DataRow dr)
			{
			// Mutaties mogen ook toch geen boekjaren bevatten waar geen saldi op bestaan.
			if (FinancialYear < FinancialYearFrom || FinancialYear > FinancialYearTill)
				{
				dr.Delete();
				return dr;
				}
			// Uses the same range rule as ledger mutations, with the year and period taken from
			// InvoiceDate.
			if (FinancialYearFrom ==FinancialYearTill)
				{
				if (FinancialPeriod < FinancialPeriodFrom || FinancialPeriod > FinancialPeriodTill)
					{
					dr.Delete();
					return dr;
					}
				}

			dr["FinancialYear"] = FinancialYear.ToString();
			dr["FinancialPeriod"] = FinancialPeriod.ToString();
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());

			return dr;
			}


		private DataRow CorrectOpenAccountRow(DataRow dr)
			{
			// Open items get no year or period check; only their dates are converted.
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());

			return dr;
			}

		private void GetFinancialPeriods()
			{
			// Reconstruct financial period array
			string SQL = "SELECT [Starting Date] as StartDate,        [New Fiscal Year] as NewFiscalYear " +
				" FROM [" + AdminName.Replace("]", "]]") + "$Accounting Period] ORDER BY [Starting Date] ";

			// Right brackets in the company name are doubled so that the bracketed table name
			// stays intact.
			OdbcDataAdapter da = new OdbcDataAdapter(SQL, conODBC);
			DataTable dtFinancialPeriods = new DataTable();
			da.Fill(dtFinancialPeriods);

			dtFinancialPeriods.Columns.Add("FinancialYear");
			dtFinancialPeriods.Columns.Add("FinancialPeriod");
			dtFinancialPeriods.Columns.Add("LastPeriodInYear");
			if (dtFinancialPeriods.Rows.Count >0)
				{
				DateTime dtDatum = (DateTime)dtFinancialPeriods.Rows[0]["StartDate"];
				FinancialYear = dtDatum.Year;
				FinancialPeriod = 1;
				}


			for (int i=0; i < dtFinancialPeriods.Rows.Count; i++)
				{
				DataRow dr = dtFinancialPeriods.Rows[i];
				dtFinancialPeriods.Rows[i]["LastPeriodInYear"]="0";
				// A new fiscal year restarts numbering at the year of its start date. For example,
				// periods Jan through Dec 2004 get 1 to 12, and a new-year row in Jan 2005 becomes
				// 2005/1 and flags the Dec 2004 row as LastPeriodInYear. The final row is never
				// flagged.
				if (dr["NewFiscalYear"].ToString()=="1")
					{
					DateTime dtDatum = (DateTime)dr["StartDate"];
					FinancialYear = dtDatum.Year;
					FinancialPeriod = 1;
					if (i > 0)
						dtFinancialPeriods.Rows[i-1]["LastPeriodInYear"] = "1";
					}
				dr["FinancialYear"]=FinancialYear;
				dr["FinancialPeriod"]=FinancialPeriod;
				dr.AcceptChanges();
				FinancialPeriod ++;
				}
			dvPeriod = new DataView(dtFinancialPeriods);
			dvPeriod.Sort="StartDate DESC";
			}

		private void SetFinancialYearAndPeriod(string Datum)
			{
			// Get last financial year by searching starting dates smaller than or equal to this date
			string Filter = "StartDate<='" + Datum + "'";
			// If the date string matches the previous call, the year and period already set are
			// still correct. If no period starts on or before the date, the old values also
			// remain.
			if (Filter != dvPeriod.RowFilter)
				{
				dvPeriod.RowFilter = Filter;
				if (dvPeriod.Count > 0)
					{
					FinancialYear = int.Parse(dvPeriod[0]["FinancialYear"].ToString());
					FinancialPeriod = int.Parse(dvPeriod[0]["FinancialPeriod"].ToString());
					if (dvPeriod[0]["LastPeriodInYear"].ToString() == "1")
						{
						DateTime cDate = DateTime.Parse(Datum);
						// A time of 23:59:59 in the last period of a year gets period 999, which
						// sets it apart from the period's ordinary entries.
						if (cDate.Hour == 23 && cDate.Minute == 59 && cDate.Second == 59)
							{
							FinancialPeriod = 999;
							}
						}
					}
				}                        
			}
		}
}
