/*
 * Reads bookkeeping records from Access .mdb administration databases through the Jet OLE DB
 * provider, with the workgroup file named by SNELSTART as the system database. The constructor
 * finds the data folder in the registry and the program folder that holds the workgroup file.
 * GetAdministrations lists the databases, and LogOn opens one and reads its financial-year start.
 * InitTable then fills in the query placeholders and checks for rows, and repeated GetNextRow
 * calls stream the result one row at a time, each passed through CorrectRow to remap codes, derive
 * year and period, and reformat dates. The reader, the one-row DataTable and CurrentTable are
 * shared by these calls, so only one query can be read at a time.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.IO;

namespace IxroFen
{
	public partial class SnelstartV6
	{
		/// <summary>
		/// IsValidFolder and LogOn write this file name out literally, so all three places must
		/// agree.
		/// </summary>
		const string SNELSTART = "Snelstart.mdw";


		/// <summary>
		/// Reader created lazily by GetNextRow and released by CloseTable; null means the next
		/// GetNextRow call runs CurrentSQL from its first row.
		/// </summary>
		OleDbDataReader rdr=null;
		OleDbConnection con=null;
		DataTable dtTable=null;

		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		/// <summary>
		/// Substituted into [DateFrom] and [DateTill]; the month of DateFrom also sets where period
		/// 1 starts in CorrectYearAndPeriodInMutation.
		/// </summary>
		private DateTime DateFrom=DateTime.MinValue, DateTill=DateTime.MinValue;
		public DateTime FinancialYear;
		public int FinancialYearFrom=0,FinancialYearTill=0;
		public int FinancialPeriodFrom=-1,FinancialPeriodTill=-1;
		private string AdminFolder="";
		private smGrid smProgress;

		public SnelstartV6(smGrid _smProgress)
		{
			smProgress=_smProgress;

			// determin folder
			try
			{
				// If the key or value is missing, the resulting null throws, the empty catch
				// swallows it, and AdminFolder stays empty.
				RegistryKey rk1 = Registry.CurrentUser.OpenSubKey(@"Software\Snelstart\Mappen");
				AdminFolder = rk1.GetValue("Administraties").ToString();
				rk1.Close();
			}
			catch
			{
			}
			// The program folder lives in Global, so a value already set wins over the guess made
			// from the registry.
			if (Global.SnelStartV6folder == "" && AdminFolder != "")
			{
				DirectoryInfo parent =new DirectoryInfo(AdminFolder);
				// The program folder is taken as a sibling named Programma, e.g.
				// C:\App\Administraties gives C:\App\Programma; it is kept only if the workgroup
				// file is there.
				string path =parent.Parent + "\\Programma";
				if (IsValidFolder(path))
				{
					Global.SnelStartV6folder=path;
				}
			}
			if (Global.SnelStartV6folder == "")
			{
				Global.SnelStartV6folder = Global.AutomaticFindFolderSimple(SNELSTART,"snel");
			}

		}
		public bool IsSnelstartInstalled()
		{
			// The trimmed value is stored back, so GetAdministrations later lists files from the
			// trimmed path.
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

			String Query = Global.TL("10161", SNELSTART);
			frmDatabaseLocation frm=new frmDatabaseLocation(Query, SNELSTART, Global.SnelStartV6folder, false, "", "");
			// A folder without the workgroup file is rejected even after OK, leaving the global
			// setting unchanged and returning false.
			if (frm.ShowDialog()==DialogResult.OK && IsValidFolder(frm.SelectedFolder))
			{
				Ok=true;
				Global.SnelStartV6folder = frm.SelectedFolder;
			}
			frm.Close();
			return Ok;
		}
		private bool IsValidFolder(string Folder)
		{
			try
			{
				// Any exception while building the path, such as invalid characters, counts as not
				// valid.
				FileInfo fi =new FileInfo(Folder + "\\Snelstart.mdw");
				return fi.Exists;
			}
			catch
			{
				return false;
			}
		}
		public DataTable GetAdministrations()
		{
			// The check is on the program folder, but the files are listed from AdminFolder, so
			// both must be set.
			if (!IsValidFolder(Global.SnelStartV6folder))
			{
				// The dialog result is ignored; success is judged by checking the folder again,
				// and null tells the caller there is no list.
				SetDatabaseLocation();
				if (!IsValidFolder(Global.SnelStartV6folder))
				{
					return null;
				}
			}

			DataTable dt = new DataTable();
			dt.Columns.Add("name");
			dt.Columns.Add("dbname");
			foreach (string s in Directory.GetFiles(AdminFolder, "*.mdb"))
			{
				// get the admin name
				string n = s.Substring(s.LastIndexOf("\\") + 1);
				// E.g. C:\Data\Shop.mdb gives the name Shop, while dbname keeps the full path for
				// LogOn.
				string AdminName = n.Substring(0, n.IndexOf(".mdb"));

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
							$"Data Source={DbFile};Jet OLEDB:System Database={Global.SnelStartV6folder}\\Snelstart.mdw;";
			// open connection
			try
			{
				// LogOn relies on Global.SnelStartV6folder already pointing at the workgroup file.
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
				// True is returned even if reading the financial year failed, because
				// SetFinancialYear only shows messages.
				SetFinancialYear();
				return true;
			}
			return false;
		}
		private void SetFinancialYear()
		{
			string SQL =@"SELECT BoekDatumVanaf as FinancialYear FROM ADMINISTRATIEOPTIES";
			OleDbDataAdapter oleDA = new OleDbDataAdapter(SQL, con);
			DataSet res = new DataSet();
			try
			{
				oleDA.Fill(res);
			}
			catch (Exception e)
			{
				// After a failed Fill the DataSet has no tables, so the next block fails too and
				// shows 10163 with an empty s; FinancialYear keeps its old value.
				Global.MsgBox("10162", e.Message);
			}
			string s="";
			try
			{
				s = res.Tables[0].Rows[0]["FinancialYear"].ToString();
				FinancialYear = DateTime.Parse(s);
			}
			catch (Exception e)
			{
				Global.MsgBox("10163", e.Message, s);
			}
		}
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable=Table;

			// Runs before the replacements, so the placeholders receive whatever DateFrom and
			// DateTill hold after this call.
			ConvertPeriodsToDates();

			// Jet SQL uses <> for inequality, and dates become Jet literals, e.g. 1 March 2024
			// becomes #3-1-2024#.
			Query = Query.Replace("!=","<>");
			Query = Query.Replace("[DateFrom]","#" + DateFrom.ToString("M-d-yyyy") + "#");
			Query = Query.Replace("[DateTill]","#" + DateTill.ToString("M-d-yyyy") + "#");
			Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			CurrentSQL = Query;

			OleDbCommand cmd =new OleDbCommand(CurrentSQL, con);
			// Zero removes the command timeout, so a long query waits indefinitely.
			cmd.CommandTimeout=0;
			OleDbDataReader l =cmd.ExecuteReader();
			// This reader only tests for rows and optionally counts them; GetNextRow executes
			// CurrentSQL again to fetch the data.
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
					// With 2500 rows, progress shows 1000, then 2000, then 2500 from the final
					// call.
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
				// DoEvents lets the window repaint during a long count; errors from the progress
				// grid are ignored so they cannot stop counting.
				System.Windows.Forms.Application.DoEvents();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Returns null at the end, on a read error or when there are no rows, and resets the
		/// reader, so a further call starts the query over. The same DataRow object is returned
		/// every time with new values, so callers must use it before calling again.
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
					// The field named exactly datum becomes Date, the column read by the
					// LedgerMutation corrections.
					string s = rdr.GetName(i);
					// exception:
					if (s=="datum") s="Date";
					// Columns added by name only are string columns, so every value is held as
					// text and dates are parsed back from it.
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
				// Resetting to DBNull first stops a null field from keeping the previous row's
				// value.
				dr[i] = DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i] = rdr.GetValue(i);
				}
			}
			// CorrectRow may write FinancialYear and FinancialPeriod, so mutation queries must
			// return those columns.
			dr = CorrectRow(dr);

			r = new DataRow[1] { dr };

			// return
			return r;

		}

		public void CloseTable()
		{
			try
			{
				// Closing a null reader throws and is swallowed, so this is safe to call with
				// nothing open; the connection stays open.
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
			switch (CurrentTable)
			{
				case Plug.Tables.Ledger:
					drRow = CorrectLedgerRow(drRow);
					break;
				case Plug.Tables.Journal:
					drRow = CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					// The period is derived before CorrectLedgerMutationRow rewrites Date, so the
					// parse sees the value read from the database.
					drRow = CorrectYearAndPeriodInMutation(drRow, "Date");
					drRow = CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
					drRow = CorrectYearAndPeriodInMutation(drRow, "EntryDate");
					drRow = CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.Supplier:
					break;
				case Plug.Tables.Customer:
					break;
				case Plug.Tables.AccountsReceivable:
				case Plug.Tables.AccountsPayable:
					drRow = CorrectOpenAccountsRow(drRow);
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
			// Ledger type 1 becomes 2, and every other value, including empty, becomes 1.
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
			// Journal types 1, 2 and 3 become 1, 4 becomes 3, 5 becomes 2, and anything else
			// becomes 4.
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
			DateTime RowDate = DateTime.Parse(dr[DateColumn].ToString());
			// With DateFrom in July, a March 2024 row gives 3-7+1 = -3, so period 9 of 2023, while
			// a July 2024 row gives period 1 of 2024.
			int Per = RowDate.Month - DateFrom.Month + 1;
			if (Per < 1)
			{
				Per += 12;
				// The year comes from the row's own date.
				dr["FinancialYear"] = RowDate.Year-1;
			}
			else
			{
				dr["FinancialYear"] = RowDate.Year;
			}
			dr["FinancialPeriod"] = Per;
			return dr;
		}

		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			string code=dr["CustomerCode"].ToString();
			string s=dr["relatiesoort"].ToString();
			// Relation type 1 clears CustomerCode and every other value clears SupplierCode.
			if (s=="1")
			{
				dr["CustomerCode"] = DBNull.Value;
			}
			else
			{
				dr["SupplierCode"] = DBNull.Value;
			}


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

		public string GetPlugSpecificMessage()
		{
			return Global.TL("10164");
		}

	}
}
