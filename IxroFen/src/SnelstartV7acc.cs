/*
 * Reads bookkeeping records from Access .mdb administrations through the Jet OLE DB provider, with
 * the workgroup file named by SNELSTART as the system database, and keeps the data folder and
 * program folder as separate Global settings. The constructor takes the data folder from the
 * registry, keeping it in step with Global, and searches for the program folder;
 * SetDatabaseLocation lets the user set both. LogOn opens a database, reads the financial-year
 * start and loads the opening-balance codes that CorrectLedgerMutationRow needs. InitTable and
 * GetNextRow then stream a query one reused row at a time, and CorrectRow remaps codes, derives
 * year and period, and reformats dates.
 */
using System;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Collections;

namespace IxroFen
{
	public partial class SnelstartV7acc
	{
		const string SNELSTART = "Snelstart.mdw";


		OleDbDataReader rdr=null;
		OleDbConnection con=null;
		DataTable dtTable=null;

		private string AdminFolder="";
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		private DateTime DateFrom=DateTime.MinValue, DateTill=DateTime.MinValue;
		public DateTime FinancialYear;
		public int FinancialYearFrom=0,FinancialYearTill=0;
		public int FinancialPeriodFrom=-1,FinancialPeriodTill=-1;
		/// <summary>
		/// Keys are ledger codes loaded by LogOn; CorrectLedgerMutationRow looks up each row's
		/// JournalCode here, so LogOn must run before mutation rows are read.
		/// </summary>
		private Hashtable htOpeningBalanceJournals;
		private smGrid smProgress;

		public SnelstartV7acc(smGrid _smProgress)
		{
			smProgress=_smProgress;

			// determin folder
			try
			{
				// A missing key or value throws inside the try and is ignored, leaving AdminFolder
				// empty.
				RegistryKey rk1 = Registry.CurrentUser.OpenSubKey(@"Software\Snelstart\V7\Administraties");
				AdminFolder = rk1.GetValue("JETFolder").ToString();
				rk1.Close();
			}
			catch
			{
			}
			// Registry and Global fill each other: the registry value seeds an empty global
			// setting, and a saved global value is used when the registry gave nothing.
			if (Global.SnelStartV7accfolderData=="")
			{
				Global.SnelStartV7accfolderData=AdminFolder;
			}
			if (AdminFolder=="")
			{
				AdminFolder=Global.SnelStartV7accfolderData;
			}

			// determine folder for mdw
			if (Global.SnelStartV7accfolder == "")
			{
				// The workgroup file is searched for separately from the data folder, which may be
				// elsewhere.
				Global.SnelStartV7accfolder = Global.AutomaticFindFolderSimple(SNELSTART,"snel");
			}

		}
		public bool IsSnelstartInstalled()
		{
			AdminFolder=AdminFolder.Trim();
			if (AdminFolder == "" || !Directory.Exists(AdminFolder))
			{
				Global.MsgBox("10160");
				return false;
			}
			return true;
		}
		public bool SetDatabaseLocation()
		{
			bool Ok=false;
			string Query = Global.TL("10161", SNELSTART);
			frmDatabaseLocationSS7Acc frm=new frmDatabaseLocationSS7Acc(Query, SNELSTART, Global.SnelStartV7accfolder, false, "", "");
			// On OK both folders are taken from the dialog as entered, with no check that either
			// exists.
			if (frm.ShowDialog()==DialogResult.OK)
			{
				Ok=true;
				Global.SnelStartV7accfolder = frm.SelectedFolder;
				Global.SnelStartV7accfolderData = frm.txtDataFolder.Text;
				AdminFolder = frm.txtDataFolder.Text;
			}
			frm.Close();
			return Ok;
		}
		public DataTable GetAdministrations()
		{
			// The dialog opens only when no program folder is set; the files are then listed from
			// AdminFolder, which must name an existing folder.
			if (Global.SnelStartV7accfolder == "")
			{
				SetDatabaseLocation();
			}
			DataTable dt = new DataTable();
			dt.Columns.Add("name");
			dt.Columns.Add("dbname");
			foreach (string s in Directory.GetFiles(AdminFolder, "*.mdb"))
			{
				// get the admin name
				string AdminName = Path.GetFileNameWithoutExtension(s);
				DataRow dr;
				dr = dt.NewRow();
				dr["name"] = AdminName;
				dr["dbname"] = s;
				dt.Rows.Add(dr);
			}
			dt.AcceptChanges();
			return dt;
		}
		public bool LogOn(string DbFile)
		{
			// get connection string
			string connString=@"Provider=Microsoft.Jet.OLEDB.4.0;" + 
				$"Data Source={DbFile};Jet OLEDB:System Database={Global.SnelStartV7accfolder}\\Snelstart.mdw;";
			// open connection
			try
			{
				// The workgroup file in the program folder serves as the Jet system database.
				con = new OleDbConnection(connString);
				con.Open();
			}
			catch (Exception e)
			{
				Global.MsgBox("10110", e.Message);
				return false;
			}
			if (con.State == ConnectionState.Open)
			{
				SetFinancialYear();
				// Codes load only when the connection opened, and after the financial year.
				htOpeningBalanceJournals = GetOpeningBalanceJournals();
				return true;
			}
			return false;
		}
		private void SetFinancialYear()
		{
			string SQL =@"SELECT fldBoekDatumVanaf as FinancialYear FROM tblInstelling";
			OleDbDataAdapter oleDA = new OleDbDataAdapter(SQL, con);
			DataSet res = new DataSet();
			try
			{
				oleDA.Fill(res);
			}
			catch (Exception e)
			{
				Global.MsgBox("10162", e.Message);
			}
			try
			{
				// Both a failed Fill and a missing or unparsable date show 10162; FinancialYear
				// then keeps its old value.
				FinancialYear = DateTime.Parse(res.Tables[0].Rows[0]["FinancialYear"].ToString());
			}
			catch (Exception e)
			{
				Global.MsgBox("10162", e.Message);
			}
		}
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable=Table;

			ConvertPeriodsToDates();

			Query = Query.Replace("!=", "<>");
			// All three placeholders become Jet literals, e.g. 15 June 2024 becomes #6-15-2024#.
			Query = Query.Replace("[DateFrom]", "#" + DateFrom.ToString("M-d-yyyy") + "#");
			Query = Query.Replace("[DateTill]", "#" + DateTill.ToString("M-d-yyyy") + "#");
			Query = Query.Replace("[PeilDatum]", "#" + Global.OpenAccountsDate.ToString("M-d-yyyy") + "#");
			CurrentSQL = Query;

			OleDbCommand cmd =new OleDbCommand(CurrentSQL, con);
			// Zero removes the command timeout.
			cmd.CommandTimeout=0;
			OleDbDataReader l =cmd.ExecuteReader();
			// This reader only tests for rows and optionally counts them; GetNextRow runs the
			// query again for the data.
			if (!l.HasRows)
			{
				l.Close();
				l=null;
				return false;
			}

			if (CountRows)
			{
				int i=0;
				while (l.Read())
				{
					i++;
					// Progress updates every 1000 rows, plus once for the final total.
					if (i % 1000 == 0)
					{
						ShowProgress(i);
					}
				}
				ShowProgress(i);
			}

			l.Close();
			l=null;
			return true;
		}

		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows",i);
				smProgress.Refresh();
				// Lets the window repaint; any progress error is ignored.
				System.Windows.Forms.Application.DoEvents();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Returns null at the end, on a read error or when there are no rows, then resets so the
		/// next call restarts the query. The same DataRow object is reused for every row, so its
		/// values change on the next call.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			DataRow[] r;

			if (rdr==null)
			{
				OleDbCommand cmd =new OleDbCommand(CurrentSQL, con);
				cmd.CommandTimeout=0;
				rdr =cmd.ExecuteReader();
				dtTable=null;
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
				Global.MsgBox("10049", e.Message);
				CloseTable();
				return null;
			}

			if (dtTable==null)
			{
				dtTable = new DataTable();
				for (int i=0;i<rdr.FieldCount; i++)
				{
					// The comparison ignores case, so Datum or DATUM also become Date, the column
					// read by the LedgerMutation branch.
					string s = rdr.GetName(i);
					// exception:
					if (s.ToLower()=="datum") s="Date";
					// Columns added by name only hold text, so dates are parsed back from their
					// string form.
					dtTable.Columns.Add(s);
				}
			}
			if (dtTable.Rows.Count == 0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}

			DataRow dr;
			dr = dtTable.Rows[0];
			for (int i=0; i<rdr.FieldCount; i++)
			{
				// Clearing first keeps a null field from showing the previous row's value.
				dr[i] = DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i] = rdr.GetValue(i);
				}
			}
			// Mutation and open-account queries must return FinancialYear and FinancialPeriod
			// columns for CorrectRow to write.
			dr = CorrectRow(dr);

			r = new DataRow[1] { dr };

			// return
			return r;

		}

		public void CloseTable()
		{
			try
			{
				// A null reader makes Close throw, which is swallowed; the connection stays open.
				rdr.Close();
			}
			catch
			{
			}
			try
			{
				rdr=null;
			}
			catch
			{
			}
			try
			{
				dtTable=null;
			}
			catch
			{
			}

		}

		public DataRow CorrectRow(DataRow drRow)
		{
			// Uses the table chosen in InitTable; tables without a case pass through unchanged.
			switch (CurrentTable)
			{
				case Plug.Tables.Ledger:
					drRow = CorrectLedgerRow(drRow);
					break;
				case Plug.Tables.Journal:
					drRow = CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					// Each period is derived before its date column is reformatted, so the parse
					// sees the database value.
					drRow = CorrectYearAndPeriodInMutation(drRow, "Date");
					drRow = CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
					drRow = CorrectYearAndPeriodInMutation(drRow, "EntryDate");
					drRow = CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.AccountsPayable:
				case Plug.Tables.AccountsReceivable:
					// Open-account rows also get year and period, counted from InvoiceDate.
					drRow = CorrectYearAndPeriodInMutation(drRow, "InvoiceDate");
					drRow = CorrectOpenAccountsRow(drRow);
					break;
				case Plug.Tables.Supplier:
					break;
				case Plug.Tables.Customer:
					break;
				case Plug.Tables.CostCenter:
					break;
				case Plug.Tables.CostType:
					break;
			}
			return drRow;
		}

		private DataRow CorrectLedgerRow(DataRow dr)
		{
			// Ledger type 1 becomes 2; every other value becomes 1.
			switch (dr["LedgerTypeID"].ToString().ToUpper())
			{
				case "1":
					dr["LedgerTypeID"]="2";
					break;
				default:
					dr["LedgerTypeID"]="1";
					break;
			}
			return dr;
		}
		private DataRow CorrectJournalRow(DataRow dr)
		{
			// Journal types 1 to 3 become 1, 4 becomes 3, 5 becomes 2, and anything else becomes
			// 4.
			switch (dr["JournalTypeID"].ToString())
			{
				case "1":
				case "2":
				case "3":
					dr["JournalTypeID"]="1";
					break;
				case "4":
					dr["JournalTypeID"]="3";
					break;
				case "5":
					dr["JournalTypeID"]="2";
					break;
				default:
					dr["JournalTypeID"]="4";
					break;
			}
			return dr;
		}

		public DataRow CorrectYearAndPeriodInMutation(DataRow dr, string DateColumn)
		{
			// With DateFrom in April, a January 2025 row gives 1-4+1 = -2, so period 10 of
			// financial year 2024; an April 2025 row gives period 1 of 2025.
			int Per = DateTime.Parse(dr[DateColumn].ToString()).Month - DateFrom.Month + 1;
			if (Per < 1)
			{
				Per += 12;
				dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year-1;
			}
			else
			{
				dr["FinancialYear"] = DateTime.Parse(dr[DateColumn].ToString()).Year;
			}
			dr["FinancialPeriod"] = Per;
			return dr;
		}

		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			string code=dr["CustomerCode"].ToString();
			string s=dr["relatiesoort"].ToString();
			// Relation types 1, 3, 5 and 7 keep CustomerCode and clear SupplierCode; all others
			// clear CustomerCode.
			if (s=="1" || s=="3" || s=="5" || s=="7")
			{
				dr["SupplierCode"] = DBNull.Value;
			}
			else
			{
				dr["CustomerCode"] = DBNull.Value;
			}
			// A matching JournalCode forces period 0, overriding the period CorrectRow set just
			// before.
			if (htOpeningBalanceJournals.ContainsKey(dr["JournalCode"].ToString()))
			{
				dr["FinancialPeriod"]="0";
			}

			// Date is reformatted last, after its period was derived.
			dr["Date"]=Global.DateToConnectorFormat(dr["Date"].ToString());
			return dr;
		}
		public DataRow CorrectSubMutationRow(DataRow dr)
		{
			dr["InvoiceDate"]=Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"]=Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr["EntryDate"]=Global.DateToConnectorFormat(dr["EntryDate"].ToString());
			return dr;
		}
		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{
			dr["InvoiceDate"]=Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"]=Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}

		/// <summary>
		/// Keys are codes of ledger accounts whose function ID is 8, each with an empty value; the
		/// result stays empty if the query fails.
		/// </summary>
		public Hashtable GetOpeningBalanceJournals()
		{
			Hashtable ht =new Hashtable();
			// select all ledger accounts with function is opening balance account
			string SQL=@"SELECT fldGrootboekID as Code FROM tblGrootboek WHERE fldGrootboekFunctieID=8";
			OleDbDataAdapter oleDA = new OleDbDataAdapter(SQL, con);
			DataSet res = new DataSet();
			try
			{
				oleDA.Fill(res);
			}
			catch (Exception e)
			{
				Global.MsgBox("10165", e.Message);
			}
			// After a failed Fill the DataSet has no tables, so an empty table is returned and no
			// row is moved to period 0.
			if (res == null || res.Tables.Count == 0)
			{
				return ht;
			}
			// fill the hashtable with the codes
			foreach (DataRow dr in res.Tables[0].Rows)
			{
				// Hashtable.Add throws if the same code appears twice.
				ht.Add(dr["Code"].ToString(), "");
			}
			return ht;
		}

		public string GetPlugSpecificMessage()
		{
			return Global.TL("10166");
		}
	}
}
