/*
 * Reads accounting data from FoxPro DBF tables through the Visual FoxPro ODBC driver and hands it
 * out one row at a time. The constructor finds the system folder holding seqco.dbf, first from the
 * registry and then by automatic search. GetAdministrations opens conMain on that folder and lists
 * the administrations. LogOn opens con on one administration's folder and reads its financial
 * year. InitTable fills placeholders in a query and checks that it returns rows; GetNextRow then
 * runs the stored query again and returns each row after CorrectRow converts it for CurrentTable.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace IxroFen
{
	public class Opera
	{
		#region Members
		/// <summary>
		/// Reader kept open across GetNextRow calls; null means the next call executes CurrentSQL
		/// from the start. CloseTable resets it.
		/// </summary>
		OdbcDataReader rdr=null;
		OdbcConnection con=null;
		/// <summary>
		/// Connection to the system folder, opened by GetAdministrations.
		/// GetConnectionForCurrentTable sends user and rights tables here and every other table to
		/// con, which LogOn opens.
		/// </summary>
		OdbcConnection conMain=null;
		Plug.Tables CurrentTable;
		string CurrentSQL;
		/// <summary>
		/// One-row table whose single row is overwritten on every GetNextRow call, so a returned
		/// row holds its values only until the next call.
		/// </summary>
		DataTable dtTable=null;
		Hashtable htVATCode;
		smGrid smProgress;
		#endregion Members

        #region Properties
        string AdminFolder="";
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = -1;
		public int FinancialPeriodTill = -1;
		public int FinancialYear = 0;
		/// <summary>
		/// A folder counts as the system folder only if this file exists in it.
		/// </summary>
		string SEQCO = "seqco.dbf";
        public string ADMIN_ID = "";

		#endregion Properties

		#region Init
		public Opera(smGrid _smProgress)
		{
			this.smProgress = _smProgress;
			// The registry is tried only when no folder is known yet. Any failure is swallowed and
			// falls through to the automatic search, including a missing key, where OpenSubKey
			// returns null and GetValue then throws.
			if (Global.OperaFolder == "")
			{
				try
				{
					RegistryKey operaKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Pegasus\Opera Client\System");
					// The registry value is the installation root; the tables are in its System
					// subfolder.
					string regFolder = operaKey.GetValue("PathToOpera").ToString().Trim() + "\\System";
					if(IsValidFolder(regFolder))
					{
						Global.OperaFolder = regFolder;
					}
					operaKey.Close();
				}
				catch{;}
			}
			if (Global.OperaFolder == "")
			{
                Global.OperaFolder = Global.AutomaticFindFolderSimple("seqco.dbf", "System");
			}
		}

		/// <summary>
		/// Global.OperaFolder changes only when the dialog returns OK and the chosen folder holds
		/// seqco.dbf; the result says whether that happened.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool Ok = false;
			string Qmsg = Global.TL("10053", new string[1] { this.SEQCO});
			frmDatabaseLocation frmDB = new frmDatabaseLocation(Qmsg, this.SEQCO , Global.OperaFolder, false, "", "");
			if (frmDB.ShowDialog()==DialogResult.OK)
			{
				if ((frmDB.SelectedFolder != "") && IsValidFolder(frmDB.SelectedFolder))
				{
					Ok = true;
					Global.OperaFolder = frmDB.SelectedFolder;
				}
			}
			frmDB.Close();
			return Ok;
		}
		
		/// <summary>
		/// An invalid path throws inside the try and gives false instead of propagating.
		/// </summary>
		private bool IsValidFolder(string Folder)
		{
			bool Ok = false;
			try
			{
				FileInfo fi = new FileInfo(Folder + "\\" + this.SEQCO);
				Ok = fi.Exists;
			}
			catch
			{
			}
			return Ok;
		}
		/// <summary>
		/// Only whether the driver's entry exists matters: a missing key or value throws inside the
		/// try and gives false.
		/// </summary>
		private bool CheckIfFoxProDriverPresent()
		{
			try
			{
				RegistryKey operaKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC DRIVERS");
				string version = operaKey.GetValue("Microsoft Visual FoxPro Driver").ToString().Trim();
                operaKey.Close();
				return true;
			}
			catch
			{
			}
			return false;
			
			
		}
		#endregion Init
		
		#region OdbcConnection
		private OdbcConnection OpenConnection(string Folder)
		{
			string SourceType="DBF";
			// A path ending in .dbc, in any case, opens as a database container; anything else
			// opens as a folder of free DBF tables.
			if (Folder.ToLower().EndsWith(".dbc")) {SourceType="DBC";}

			string connectstring = "Driver={Microsoft Visual FoxPro Driver};SourceType=" + SourceType + ";SourceDB=" + Folder + ";Exclusive=No";
			OdbcConnection con = new OdbcConnection(connectstring);
			try
			{
				// Open failures are shown to the user but not thrown, so callers must check the
				// connection's State, as LogOn does.
				con.Open();
			}
			catch (System.Exception exc)
			{
				Global.MsgBox("Er is een fout opgetreden bij het inloggen:\r\n{0}", exc.Message);
			}
			return con;
		}

		#endregion OdbcConnection

		#region Administrations
		public DataTable GetAdministrations()
		{
			if (!this.CheckIfFoxProDriverPresent())
			{
				Global.MsgBox("De ODBC driver 'Microsoft Visual FoxPro Driver' is niet aanwezig op dit systeem.\r\nDeze is vereist om de gegevens uit te kunnen lezen.");
				return null;
			}

			// An invalid stored folder gets one chance to be picked in the dialog; if the folder
			// is still invalid, null is returned.
			if (!this.IsValidFolder(Global.OperaFolder))
			{
				this.SetDatabaseLocation();
				if (!this.IsValidFolder(Global.OperaFolder))
				{
					return null;
				}
			}

			conMain=OpenConnection(Global.OperaFolder);
            // CO_CODE appears twice, as AdminNr and as SpareArea. LogOn lowercases its SpareArea
            // argument into ADMIN_ID, the prefix of per-administration table names.
            string query = "SELECT CO_CODE as AdminNr, CO_NAME AS NAME, CO_SUBDIR AS DBNAME, CO_CODE as SpareArea FROM seqco.dbf";
			OdbcDataAdapter da = new OdbcDataAdapter(query, conMain);
			DataSet ds = new DataSet();
			try
			{
				da.Fill(ds);
			}
			catch(System.Exception exc)
			{
				Global.MsgBox("Er is een fout opgetreden bij het inventariseren van de aanwezige Opera adminisraties:\r\n{0}", exc.Message);
				return null;
			}
			return ds.Tables[0];
		}

		/// <summary>
		/// Opens con on the administration folder and then loads FinancialYear. It returns false
		/// when the connection is not open, so rows from non-user tables can be read only after a
		/// successful LogOn.
		/// </summary>
		public bool LogOn(string Folder, string SpareArea)
		{
			this.AdminFolder=Folder.Trim();
			this.ADMIN_ID=SpareArea.ToLower();

			try
			{
				if (!new DirectoryInfo(this.AdminFolder).Exists){
					this.AdminFolder=Folder.Trim();
				}
			}
			catch{this.AdminFolder=Folder.Trim();}

			try
			{
				this.con=OpenConnection(this.AdminFolder);
			}
			catch (System.Exception exc)
			{
				Global.MsgBox("Er is een fout opgetreden bij het inloggen:\r\n{0}", exc.Message);
				return false;
			}

			if (this.con.State != System.Data.ConnectionState.Open) {return false;}

			this.SetFinancialYear();
			return true;
		}
		#endregion Administrations

		#region Performing Sql
		private OdbcConnection GetConnectionForCurrentTable()
		{
			if (
				CurrentTable == Plug.Tables.User ||
				CurrentTable == Plug.Tables.UserGroup ||
				CurrentTable == Plug.Tables.UserGroupUser ||
				CurrentTable == Plug.Tables.Right ||
				CurrentTable == Plug.Tables.UserGroupRight
				)
			{
				return conMain;
			}
			else
			{
				return con;
			}
		}
		
		/// <summary>
		/// Placeholders are replaced by plain text substitution. For example, with ADMIN_ID "x1"
		/// the text "[admin_id]nparm.dbf" becomes "x1_nparm.dbf", and an unset FinancialPeriodFrom
		/// puts -1 in place of [PeriodFrom].
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			// Any reader left from a previous table is closed, so the next GetNextRow starts the
			// new query.
			CloseTable();
			this.CurrentTable=Table;
			// Queries may use !=; it is rewritten to <> before execution.
			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[FinancialYear]", FinancialYear.ToString());
			Query=Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query=Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			
			Query=Query.Replace("[admin_id]", ADMIN_ID + "_");	
			
			Query=Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query=Query.Replace("[YearTill]", FinancialYearTill.ToString());

			CurrentSQL=Query;
			OdbcCommand cmd = new OdbcCommand(CurrentSQL, GetConnectionForCurrentTable());
			cmd.CommandTimeout=0;
			// This reader only tests for rows and, if asked, counts them. GetNextRow executes the
			// query again with its own reader.
			OdbcDataReader dr = cmd.ExecuteReader();
			System.Threading.Thread.Sleep(250);
			if (dr.HasRows == false)
			{
				dr.Close(); dr=null;
				return false;
			}
			int i=0;
			// Counting reads every row. Progress shows every 1000 rows and once more with the
			// total; for example, 2500 rows gives updates at 1000, 2000 and 2500.
			if (CountRows)
			{
				while (dr.Read())
				{
					i+=1;
					if (i%1000==0){ShowProgress(i);}
				}
				ShowProgress(i);
			}
			dr.Close(); dr=null;
			return true;
		}
		
		/// <summary>
		/// DoEvents lets the window repaint during long counts. Any error from the progress grid is
		/// ignored.
		/// </summary>
		private void ShowProgress(int i)
		{
			try{
				this.smProgress.SetValue("Rows", i);
				this.smProgress.Refresh();
				Application.DoEvents();
			}
			catch{;}
		}
		
		/// <summary>
		/// Returns a one-element array with the next row, or null when the rows run out or a read
		/// fails. The first call after InitTable or CloseTable executes CurrentSQL anew.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if (rdr==null)
			{
				OdbcCommand cmd = new OdbcCommand(CurrentSQL, GetConnectionForCurrentTable());
				cmd.CommandTimeout=0;
				rdr = cmd.ExecuteReader();
				dtTable=null;
				if (rdr.HasRows == false){
                    this.CloseTable();
					return null;}
			}
			try
			{
				// A read error is shown and then ends the read like the end of the rows.
				if (!rdr.Read())
				{
					CloseTable();
					return null;
				}
			}
			catch(System.Exception exc)
			{
				Global.MsgBox("10049", exc.Message);
				CloseTable();
				return null;
			}

			// Columns are built once per query from the reader's field names. Without a type they
			// are string columns, so every value is stored as text; this is why the correction
			// methods parse values back.
			if (dtTable==null)
			{
				dtTable = new DataTable();
				for( int i=0; i< rdr.FieldCount; i++){dtTable.Columns.Add(rdr.GetName(i));}
			}
			
			if (dtTable.Rows.Count==0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			
			DataRow dr = dtTable.Rows[0];
			
			for( int i=0; i< rdr.FieldCount; i++)
			{
				// Each field is reset to DBNull first, so a null in this row does not keep the
				// value from the previous row.
				dr[i]=DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i]=rdr.GetValue(i);
				}
			}
			dr=CorrectRow(dr);
			return new DataRow[1]{dr};
		}
		
		/// <summary>
		/// Can be called when no reader is open: closing a null reader throws, and the exception is
		/// swallowed.
		/// </summary>
		public void CloseTable()
		{
			try{rdr.Close();}catch{;}
			try{rdr=null;}catch{;}
			try{dtTable=null;}catch{;}
		}
		#endregion Performing Sql
        
		#region Correct Rows
		/// <summary>
		/// Tables with no case, or with an empty case, pass through unchanged.
		/// </summary>
		public DataRow CorrectRow(DataRow drRow)
		{
			switch (CurrentTable)
			{
				case Plug.Tables.Ledger               : drRow=CorrectLedgerRow(drRow);           break;
				case Plug.Tables.Journal              : drRow=CorrectJournalRow(drRow);          break;
				case Plug.Tables.VATcode              : drRow=CorrectVATcodeRow(drRow);          break;
				case Plug.Tables.LedgerMutation       : drRow=CorrectLedgerMutationRow(drRow);   break;
				case Plug.Tables.CustomerMutation     : 
				case Plug.Tables.SupplierMutation     : drRow=CorrectSubMutationRow(drRow);      break;
				case Plug.Tables.AccountsPayable      : 
				case Plug.Tables.AccountsReceivable   : drRow=CorrectOpenAccountsRow(drRow);     break;
				case Plug.Tables.Supplier             : break;
				case Plug.Tables.Customer             : break;
				case Plug.Tables.CostCenter           : break;
				case Plug.Tables.CostType             : break;
			}
			return drRow;
		}

		private DataRow CorrectLedgerRow(DataRow drRow)
		{
		  // Codes 00 to 25 in steps of five map to 1, and every other code, including an empty
		  // one, maps to 2.
		  switch ( drRow["LedgerTypeID"].ToString().ToUpper() )
		  {
			  case "00": 
			  case "05":
			  case "10":
			  case "15":
			  case "20": 
			  case "25": drRow["LedgerTypeID"]="1"; break;
			  default  : drRow["LedgerTypeID"]="2"; break;
		  }
		  return drRow;
		}
		
		private DataRow CorrectJournalRow(DataRow dr)
		{
			// A, P and S map to 1, 2 and 3; the match is case-sensitive, and anything else becomes
			// 4.
			switch (dr["JournalTypeID"].ToString())
			{
				case "A" : dr["JournalTypeID"] = "1"; break;           
				case "P" : dr["JournalTypeID"] = "2"; break;           
				case "S" : dr["JournalTypeID"] = "3"; break;
				default  : dr["JournalTypeID"] = "4"; break;
			}
			return dr;
		}
		
		private DataRow CorrectVATcodeRow(DataRow dr)
		{
			return dr;
		}

		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
            // Splits the signed Amount into two non-negative columns. For example, -150.25 gives
            // Debit 0 and Credit 150.25, and 80 gives Credit 0 and Debit 80; zero goes to the
            // debit side. A null Amount makes decimal.Parse throw.
            if (decimal.Parse(dr["Amount"].ToString()) < 0)
            {
                dr["DebitAmount"] = 0;
                dr["CreditAmount"] = decimal.Parse(dr["Amount"].ToString()) * -1;
            }
            else
            {
                dr["CreditAmount"] = 0;
                dr["DebitAmount"] = decimal.Parse(dr["Amount"].ToString());
            }
            dr.AcceptChanges();
			return dr;
		}

        public DataRow CorrectSubMutationRow(DataRow dr)
		{
			// Global receives each date's string form and returns it in the connector's format.
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr.AcceptChanges();
			return dr;
		}
		
		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			return dr;
		}
		#endregion Correct Rows
		
		/// <summary>
		/// Reads NP_YEAR from the administration's table on con, whose name carries the ADMIN_ID
		/// prefix. On a query error a message is shown; if no row or number can be read,
		/// FinancialYear keeps its previous value.
		/// </summary>
		private void SetFinancialYear()
		{
            string query = "SELECT NP_YEAR FROM " + ADMIN_ID + "_nparm.dbf";
			OdbcDataAdapter da = new OdbcDataAdapter(query, con);
			DataSet ds = new DataSet();
			try
			{
				da.Fill(ds);
			}
			catch(System.Exception exc)
			{
				Global.MsgBox("10052", exc.Message);
			}
			try
			{
				this.FinancialYear=int.Parse(ds.Tables[0].Rows[0]["NP_YEAR"].ToString());
			}
			catch{;}
		}

		/// <summary>
		/// Builds a map from trimmed VAT code to account. A failed query leaves the map empty, and
		/// a repeated trimmed code makes Hashtable.Add throw.
		/// </summary>
		private void SetVATcodes()
		{
			string query = "SELECT vat_code, vat_acct FROM vat.dbf";
			DataTable dt = new DataTable();
			try
			{
				OdbcDataAdapter da = new OdbcDataAdapter(query, con);
				da.Fill(dt);
			}
			catch{;}
            
			htVATCode = new Hashtable();
			foreach(DataRow dr in dt.Rows)
			{
				htVATCode.Add(dr["vat_code"].ToString().Trim(), dr["vat_acct"].ToString().Trim());
			}
		}
    }
}
