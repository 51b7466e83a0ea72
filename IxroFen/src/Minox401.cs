/*
 * Reads accounting data from a DataFlex-based installation over ODBC and hands it out row by row
 * in converted form. GetAdministrations must run first: it finds the install folder, parses
 * Minox.ws for the data paths and file list, opens the main connection and lists the
 * administrations. LogOn then opens the connection for one administration, derives FinancialYear
 * and loads the payment-condition lookup. InitTable substitutes placeholders into a query and
 * checks it for rows. Repeated GetNextRow calls then stream rows through CorrectRow, which
 * rewrites codes and amounts per table type, and CloseTable resets the reader.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.IO;
using Microsoft.Win32;

namespace IxroFen
{
	public class Minox401
	{

		#region Private Fields

		/// <summary>
		/// Reader kept open between GetNextRow calls; null means the next call runs CurrentSQL
		/// again from the start.
		/// </summary>
		private System.Data.Odbc.OdbcDataReader rdr = null;
		private System.Data.Odbc.OdbcConnection con = null;
		private System.Data.Odbc.OdbcConnection conMain = null;
		/// <summary>
		/// Scratch table whose first row is overwritten on every GetNextRow call, so callers
		/// receive the same DataRow instance each time.
		/// </summary>
		private System.Data.DataTable dtTable = null;
		private Plug.Tables CurrentTable;
		/// <summary>
		/// DataPath keeps the raw DATAPATH value; the parts before and after its first semicolon go
		/// to DataPath1 and DataPath2.
		/// </summary>
		private string DataPath, DataPath1, DataPath2;
		private string FileList;
		private string MainFolder;
		private string DataFolder;
		private string sFolder;
		/// <summary>
		/// Set when LogOn copied a Filelist.cfg into the administration folder; the finalizer
		/// deletes that copy.
		/// </summary>
		private bool FileCopySwitch = false;
		private string AdminFolder = "";
		private string CurrentSQL;
		/// <summary>
		/// Maps BETCONDNR to DAGEN, both as trimmed strings; filled by SetBetCond during LogOn and
		/// read by the customer and supplier corrections.
		/// </summary>
		private Hashtable htBetCond;
		private string MINOX_EXE = "minox.exe";	
		private smGrid smProgress;
		#endregion

		#region Public fields
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		/// <summary>
		/// Substituted as they stand into [PeriodFrom] and [PeriodTill], so -1 reaches the query
		/// when no range was set.
		/// </summary>
		public int FinancialPeriodFrom = -1;
		public int FinancialPeriodTill = -1;
		public int FinancialYear = 0;
		#endregion
		
		#region Constructor/destructor
		/// <summary>
		/// The search for minox.exe runs only when the global folder is empty, so a folder chosen
		/// earlier is kept.
		/// </summary>
		public Minox401(smGrid _smProgress)
		{
			smProgress = _smProgress;

			if (Global.Minox401folder == "")
			{
				Global.Minox401folder = Global.AutomaticFindFolderSimple(this.MINOX_EXE, "");
			}
						
		}

		/// <summary>
		/// Each connection is closed in its own try, so a null or failed one does not stop the
		/// other. The copied Filelist.cfg is deleted after a collection and a one-second wait, and
		/// a failure is shown in a message box.
		/// </summary>
		~Minox401()
		{
			try
			{
				con.Close();
				con.Dispose();
				con = null;
			}
			catch{}
			try
			{
				conMain.Close();
				conMain.Dispose();
				conMain = null;
			}
			catch{}
			if (FileCopySwitch)
			{
				try
				{
					GC.Collect();
					System.Threading.Thread.Sleep(1000);
					File.Delete(this.DataFolder + "\\Filelist.cfg");
				}
				catch(Exception exc)
				{
					System.Windows.Forms.MessageBox.Show(exc.Message);
				}
			}
		}

		#endregion

		#region SetDatabaseLocation()
		/// <summary>
		/// Returns true only when the dialog ends with OK and the chosen folder holds minox.exe;
		/// only then is Global.Minox401folder replaced.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool Fout = false;

			string strDescription = Global.TL("10109", this.MINOX_EXE);
			frmDatabaseLocation frm = new frmDatabaseLocation(strDescription, this.MINOX_EXE,
				Global.Minox401folder, false, "", "");
			if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
				frm.SelectedFolder != "" && IsValidFolder(frm.SelectedFolder))
			{
				Fout = true;
				Global.Minox401folder = frm.SelectedFolder;
			}
			frm.Close();
			return Fout;
		}

		/// <summary>
		/// True when Folder\minox.exe exists; an exception while building the path gives false.
		/// </summary>
		private bool IsValidFolder(string Folder)
		{
			try
			{
				FileInfo fi = null;
				fi = new FileInfo(Folder + "\\" + this.MINOX_EXE);
				return fi.Exists;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region CheckIfDataFlexDriverPresent()
		/// <summary>
		/// True when the ODBC driver list under HKLM has a "DataFlex Driver" value; a missing key
		/// or value throws inside the try and yields false.
		/// </summary>
		private bool CheckIfDataFlexDriverPresent()
		{
			try
			{
				RegistryKey rkOdbc = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBCINST.INI\\ODBC DRIVERS");
				string driver = (rkOdbc.GetValue("DataFlex Driver")).ToString().Trim();
				rkOdbc.Close();
				return true;
			}
			catch{}
			return false;
		}
		#endregion

		#region OpenConnection()
		/// <summary>
		/// Open failures are shown and not rethrown, so the caller may get a closed connection;
		/// LogOn checks State for this.
		/// </summary>
		private System.Data.Odbc.OdbcConnection OpenConnection(string Folder)
		{
			string ConnectionString = "DRIVER=DataFlex Driver;ReadOnly=No;DBQ=" + Folder;
			System.Data.Odbc.OdbcConnection con = new System.Data.Odbc.OdbcConnection(ConnectionString);
			try
			{
				con.Open();
			}
			catch(Exception exc)
			{
				Global.MsgBox("10110", exc.Message);
			}
			return con;
		}
		#endregion
		
		#region GetAdministrations
		/// <summary>
		/// Returns null when the driver is absent, no valid folder is chosen, Minox.ws is missing
		/// or the ADMLIJST query fails.
		/// </summary>
		public DataTable GetAdministrations()
		{

			if (!CheckIfDataFlexDriverPresent())
			{
				Global.MsgBox("10111");
				return null;
			}
			if (!IsValidFolder(Global.Minox401folder))
			{
				SetDatabaseLocation();
				if (!IsValidFolder(Global.Minox401folder))
				{
					return null;
				}
			}
			string MinoxFilePath = Global.Minox401folder + "\\Minox.ws";
			FileInfo fi = new FileInfo(MinoxFilePath);
			if (!fi.Exists)
			{
				Global.MsgBox("10176");
				return null;
			}
			
			// The key match ignores case and the value starts after the nine-character key; when a
			// key repeats, the last line wins.
			StreamReader Reader = File.OpenText(MinoxFilePath);
			string Line = Reader.ReadLine();
			this.DataPath = "";
			this.FileList = "";
			while (Line != null)
			{
				if(Line.ToUpper().StartsWith("DATAPATH="))
				{
					this.DataPath = Line.Substring(9).Trim();
				}
				if(Line.ToUpper().StartsWith("FILELIST=")) 
				{
					FileList = Line.Substring(9).Trim();
				}
				Line=Reader.ReadLine();
			}
			Reader.Close();
			// Example: "DATAPATH=.\Prog; .\Main" gives DataPath1 ".\Prog" and DataPath2 ".\Main".
			int nPos = DataPath.IndexOf(";");
			this.DataPath1 = DataPath.Substring(0, nPos).Trim();
			this.DataPath2 = DataPath.Substring(nPos+1).Trim();

			// This changes the process working directory to the parent of the install folder;
			// MainFolder receives it as an absolute path.
			System.Environment.CurrentDirectory = Global.Minox401folder + "\\..";
			this.MainFolder = Environment.CurrentDirectory;

			// A leading "." is replaced by MainFolder, so ".\Main" becomes MainFolder + "\Main".
			if(this.DataPath1.Substring(0, 1)==".")
			{
				this.DataPath1=this.MainFolder+this.DataPath1.Substring(1).Trim();
			}
			if(this.DataPath2.Substring(0, 1)==".")
			{
				this.DataPath2=this.MainFolder+this.DataPath2.Substring(1).Trim();
			}
			if(this.FileList.Substring(0, 1)==".")
			{
				this.FileList=this.MainFolder+this.FileList.Substring(1).Trim();
			}
			// Connection on DataPath2, used for ADMLIJST here and for the user tables later.
			this.conMain = this.OpenConnection(this.DataPath2);
			string strSQL = "SELECT ADMNR as AdminNr, ADMINNAAM AS NAME, BOEKJAAR as Bkjaar, '' as DBNAME FROM ADMLIJST";
			System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(strSQL, this.conMain);
			System.Data.DataSet ds = new DataSet();
			try
			{
				da.Fill(ds);
			}
			catch(Exception exc)
			{
				Global.MsgBox("10112", exc.Message);
				return null;
			}
			foreach (DataRow dr  in ds.Tables[0].Rows) 
			{
				// Example: AdminNr 12 and Bkjaar 2023 give "A" + "00012" + "23" = "A0001223".
				// LogOn reads the year from characters 6 and 7 of its folder name, the place this
				// format puts it.
				dr["DBNAME"] = "A" + dr["AdminNr"].ToString().PadLeft(5, '0') + dr["Bkjaar"].ToString().Substring(2, 2);
			}
			return ds.Tables[0];
		}
		#endregion


		#region LogOn()
		/// <summary>
		/// Depends on DataPath2 and FileList, which only GetAdministrations sets. When the
		/// administration folder has no Filelist.cfg, the configured file list is copied in and
		/// flagged for deletion.
		/// </summary>
		public bool LogOn(string Folder)
		{
			this.sFolder = Folder;
			this.AdminFolder = Global.Minox401folder;
			AdminFolder = AdminFolder.Trim();
			this.DataFolder = DataPath2 + "\\..\\Data\\";

			this.FileCopySwitch = false;
			if (!File.Exists(DataFolder + Folder + "\\Filelist.cfg"))
			{
				File.Copy(FileList, DataFolder + Folder + "\\Filelist.cfg");
				this.FileCopySwitch = true;
			}

			try
			{
				DataFolder = DataFolder + Folder;
				con = OpenConnection(DataFolder);
			}
			catch(Exception exc)
			{
				Global.MsgBox("10110", exc.Message);
				return false;
			}
			if(con.State == ConnectionState.Open)
			{
				// Example: Folder "A0001223" gives "20" + "23" = 2023.
				this.FinancialYear = int.Parse("20" + Folder.Substring(6, 2));
				SetBetCond();
				return true;
			}
			return false;
		}
		#endregion
		
		#region InitTable()
		/// <summary>
		/// Runs the query once to test for rows and, when CountRows is set, to count them,
		/// reporting progress every 1000 rows. GetNextRow executes the same SQL again, so this pass
		/// only checks and counts.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			this.CloseTable();
			this.CurrentTable = Table;
			// "!=" is rewritten to "<>" before the placeholders are replaced.
			Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[FinancialYear]", this.FinancialYear.ToString());
			Query = Query.Replace("[PeriodFrom]", this.FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeriodTill]", this.FinancialPeriodTill.ToString());
			Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			this.CurrentSQL = Query;
			OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(this.CurrentSQL, GetConnectionForCurrentTable());
			// Zero removes the command time limit.
			cmd.CommandTimeout = 0;
			OdbcDataReader Rdr = cmd.ExecuteReader();
			if(!Rdr.HasRows)
			{
				Rdr.Close();
				Rdr = null;
				return false;
			}
			if(CountRows)
			{
				int i=0;
				while(Rdr.Read())
				{
					i++;
					if(i%1000==0)
						ShowProgress(i);
				}
				ShowProgress(i);
			}
			Rdr.Close();
			Rdr = null;
			return true;	
		}
		#endregion
		
		#region ShowProgress
		/// <summary>
		/// Writes the count into the "Rows" cell and pumps window messages so the grid redraws
		/// during long loops; errors are ignored.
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
		#endregion

		#region GetNextRow()
		/// <summary>
		/// Returns null at the end of the data, on an empty result or on a read error, closing the
		/// table each time so the next call starts over.
		/// </summary>
		public System.Data.DataRow[] GetNextRow()
		{
			if (rdr == null)
			{
				OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(CurrentSQL, GetConnectionForCurrentTable());
				cmd.CommandTimeout = 0;
				rdr = cmd.ExecuteReader();
				this.dtTable = null;
				if(!rdr.HasRows)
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

			// Columns are built from the reader names on the first row and stay untyped.
			if (this.dtTable==null)
			{
				this.dtTable = new DataTable();
				for (int i=0;i<rdr.FieldCount;i++)
					this.dtTable.Columns.Add(rdr.GetName(i));
			}
			
			// Row 0 is refilled in place on each call; the ledger mutation path returns a separate
			// copy instead.
			this.dtTable.AcceptChanges();
			if (this.dtTable.Rows.Count==0)
				this.dtTable.Rows.Add(dtTable.NewRow());
			DataRow dr=this.dtTable.Rows[0];
			
			for (int i=0;i<rdr.FieldCount;i++) 
			{
				dr[i] = DBNull.Value;
				if (!rdr.IsDBNull(i))
					dr[i] = rdr.GetValue(i);
			}
			
			dr = CorrectRow(dr);

			if (this.CurrentTable == Plug.Tables.LedgerMutation &&
				dr.RowState!=DataRowState.Deleted && dr.RowState!=DataRowState.Detached)
			{
				return GetSupplementaryRowsLedgerMutation(dr);
			}
			
			DataRow[] ret = new DataRow[1];
			ret[0] = dr;
			return ret;
		}

		#endregion
		
		#region CloseTable
		public void CloseTable()
		{
			try
			{
				this.rdr.Close();
			}
			catch{}
			try
			{
				this.rdr=null;
			}
			catch{}
			try
			{
				this.dtTable = null;
			}
			catch{}
		}
		#endregion

		#region CorrectRow
		/// <summary>
		/// Tables not listed in the switch are returned unchanged.
		/// </summary>
		public DataRow CorrectRow(DataRow drRow)
		{
			switch(this.CurrentTable)
			{
				case Plug.Tables.Customer:
					 drRow = this.CorrectCustomer(drRow);
					break;
				case Plug.Tables.Supplier:
					drRow = this.CorrectSupplier(drRow);
					break;
				case Plug.Tables.Ledger:
					drRow = this.CorrectLedgerRow(drRow);
					break;
				case Plug.Tables.Journal:
					drRow = this.CorrectJournalRow(drRow);
					break;
				case Plug.Tables.VATcode:
					drRow = this.CorrectVATcodeRow(drRow);
					break;
					 
				case Plug.Tables.LedgerMutation:
					 drRow = this.CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
					
					 drRow = this.CorrectSubMutationRow(drRow);
					break;
				case Plug.Tables.AccountsPayable:
				case Plug.Tables.AccountsReceivable:
					
					 drRow = this.CorrectOpenAccountsRow(drRow);
					break;
			}
			return drRow;
		}

		/// <summary>
		/// A known payment-condition number is replaced by its DAGEN value, and an unknown one is
		/// kept. htBetCond must already be loaded by LogOn.
		/// </summary>
		private DataRow CorrectCustomer(DataRow dr)
		{
			string TermsOfPayment = "";
			TermsOfPayment = dr["TermsOfPayment"].ToString();
			if (htBetCond.ContainsKey(TermsOfPayment))
			{
				dr["TermsOfPayment"] = htBetCond[TermsOfPayment];
			}
			return dr;
		}
		private DataRow CorrectSupplier(DataRow dr)
		{
			string TermsOfPayment = "";
			TermsOfPayment = dr["TermsOfPayment"].ToString();
			if (htBetCond.ContainsKey(TermsOfPayment))
			{
				dr["TermsOfPayment"] = htBetCond[TermsOfPayment];
			}
			return dr;
		}
		private DataRow CorrectJournalRow(DataRow dr)
		{
			string strJournalTypeID = dr["JournalTypeID"].ToString(); 
			switch (strJournalTypeID)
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
		/// <summary>
		/// Correct ledger row
		/// </summary>
		private DataRow CorrectLedgerRow(DataRow dr)
		{
			// Example: 80 becomes "2" and 450 becomes "1". A value that is not a number in Int16
			// range throws.
			if(Int16.Parse(dr["LedgerTypeID"].ToString())<100)
			{
				dr["LedgerTypeID"] = "2";
			}
			else if(Int16.Parse(dr["LedgerTypeID"].ToString())>99)
			{
				dr["LedgerTypeID"] = "1";
			}
			return dr;
		}

		/// <summary>
		/// V clears the payable VAT ledger, while A and X1 to X5 clear the receivable one; other
		/// types keep both.
		/// </summary>
		private DataRow CorrectVATcodeRow(DataRow dr)
		{
			dr["Percentage"] = ConvertAmount(dr["Percentage"].ToString());
			switch(dr["vat_type"].ToString()) 
			{
				case "V" :
					dr["LedgerCodePayableVAT"] = System.DBNull.Value;
					break;
				case "A" :
				case "X1" :
				case "X2" :
				case "X3" :
				case "X4" :
				case "X5" :
					dr["LedgerCodeReceivableVAT"] = System.DBNull.Value;
					break;
			}
			return dr;
		}

		/// <summary>
		/// Drops dots and commas, then divides by 100. Example: "1.234,56" becomes "123456", giving
		/// 1234.56, and "1234" gives 12.34. An empty value throws.
		/// </summary>
		private string ConvertAmount(string Bedrag)
		{
			Bedrag = Bedrag.ToString().Trim().Replace(".", "");
			return (decimal.Parse(Bedrag.ToString().Trim().Replace(",", ""))/100).ToString();
		}

		/// <summary>
		/// Correct LedgerMutation
		/// </summary>
		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			// The converted strings are parsed again, so Amount is debit minus credit: debit
			// 150.00 and credit 20.00 give 130.00.
			dr["DebitAmount"] = this.ConvertAmount(dr["DebitAmount"].ToString());
			dr["CreditAmount"] = this.ConvertAmount(dr["CreditAmount"].ToString());
			dr["Amount"] = decimal.Parse(dr["DebitAmount"].ToString().Trim()) - decimal.Parse(dr["CreditAmount"].ToString().Trim());
			dr["VATAmount"] = this.ConvertAmount(dr["VATAmount"].ToString());
			dr["FinancialYear"] = this.FinancialYear;
			
			// For "d" the LedgerCode column holds the customer and LedgerCode2 the ledger; "c"
			// does the same for suppliers; "g" clears both parties. Other letters leave the codes
			// as they are.
			if (dr["LedgerType"].ToString().ToLower()=="d")
			{
				dr["CustomerCode"] = dr["LedgerCode"];
				dr["LedgerCode"] = dr["LedgerCode2"];
				dr["SupplierCode"] = System.DBNull.Value;
			}
			if (dr["LedgerType"].ToString().ToLower()=="c")
			{
				dr["SupplierCode"] = dr["LedgerCode"];
				dr["LedgerCode"] = dr["LedgerCode2"];
				dr["CustomerCode"] = System.DBNull.Value;
			}
			if (dr["LedgerType"].ToString().ToLower()=="g")
			{
				dr["CustomerCode"] = System.DBNull.Value;
				dr["SupplierCode"] = System.DBNull.Value;
			}
			// Commits the edits so the row state is Unchanged when GetNextRow checks it.
			dr.AcceptChanges();
			return dr;
		}

		/// <summary>
		/// Correct mutation for Customer / supplier
		/// </summary>
		public DataRow CorrectSubMutationRow(DataRow dr)
		{
			dr["NettAmount"] = this.ConvertAmount(dr["NettAmount"].ToString());
			dr["VATAmount"] = this.ConvertAmount(dr["VATAmount"].ToString());
			dr["TotalAmount"] = this.ConvertAmount(dr["TotalAmount"].ToString());
			dr["DebitAmount"] = this.ConvertAmount(dr["DebitAmount"].ToString());
			dr["CreditAmount"] = this.ConvertAmount(dr["CreditAmount"].ToString());
			// Nett and total both end as converted debit minus converted credit.
			dr["NettAmount"] = decimal.Parse(dr["DebitAmount"].ToString().Trim()) - decimal.Parse(dr["CreditAmount"].ToString().Trim());
			dr["TotalAmount"] = decimal.Parse(dr["DebitAmount"].ToString().Trim()) - decimal.Parse(dr["CreditAmount"].ToString().Trim());
			dr["FinancialYear"] = this.FinancialYear;
			dr.AcceptChanges();
			return dr;
		}

		/// <summary>
		/// Correct OpenAccounts Amount
		/// </summary>
		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{
			// Unlike the mutation corrections, this one leaves the edits uncommitted.
			dr["FinancialYear"] = this.FinancialYear;
			dr["InvoiceAmount"] = this.ConvertAmount(dr["InvoiceAmount"].ToString());
			dr["VATAmount"] = this.ConvertAmount(dr["VATAmount"].ToString());
			dr["OpenAmount"] = this.ConvertAmount(dr["OpenAmount"].ToString());
			dr["InvoiceAmountCurrency"] = this.ConvertAmount(dr["InvoiceAmountCurrency"].ToString());
			dr["OpenAmountCurrency"] = this.ConvertAmount(dr["OpenAmountCurrency"].ToString());
			return dr;
		}

		/// <summary>
		/// Copies the row into a new row added to the same table, so it stays valid after row 0 is
		/// refilled. The table grows by one row per call until CloseTable drops it.
		/// </summary>
		public DataRow[] GetSupplementaryRowsLedgerMutation(DataRow dr)
		{
			int Records = 1; 
			DataRow[] Result = new DataRow[Records];
          
			int iIndex = 0;

			Result[iIndex] = dr.Table.NewRow();
			Result[iIndex].ItemArray = dr.ItemArray;
			dr.Table.Rows.Add(Result[iIndex]);
			
			return Result;
		}

		#endregion CorrectRow

		#region GetConnectionForCurrentTable()
		/// <summary>
		/// User, UserGroup and UserGroupUser are read through the main connection; all other tables
		/// go through the administration connection.
		/// </summary>
		private System.Data.Odbc.OdbcConnection GetConnectionForCurrentTable()
		{
			if (this.CurrentTable == Plug.Tables.User || 
				this.CurrentTable == Plug.Tables.UserGroup ||
				this.CurrentTable == Plug.Tables.UserGroupUser)
			{
				return this.conMain;
			}
			else
			{
				return this.con;
			}
		}
		#endregion

		#region SetBetCond()
		/// <summary>
		/// A failed load is ignored and leaves the map empty; a BETCONDNR repeated after trimming
		/// makes Hashtable.Add throw.
		/// </summary>
		private void SetBetCond()
		{
			string strSQL = "SELECT BETCONDNR, DAGEN FROM BETCOND";
			DataTable dt = new DataTable();
			try
			{
				OdbcDataAdapter da = new OdbcDataAdapter(strSQL, this.con);
				da.Fill(dt);
			}
			catch{}
			this.htBetCond = new Hashtable();
			foreach (DataRow dr in dt.Rows) 
			{
				this.htBetCond.Add(dr["BETCONDNR"].ToString().Trim(), dr["DAGEN"].ToString().Trim());
			}
			return;
		}
		#endregion



	}
}
