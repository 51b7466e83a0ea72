using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.IO;

namespace IxroFen
{
	/// <summary>
	/// Reads one administration of the FoxPro-based package through the Visual FoxPro ODBC driver.
	/// Every folder in the AccountView folder (and that folder itself) that holds .dbf tables is
	/// one administration.
	/// </summary>
	public class AccountView
	{
		#region Members
		OdbcDataReader rdr=null;
		OdbcConnection con=null;
		Plug.Tables CurrentTable;
		string CurrentSQL;
		DataTable dtTable=null;
		smGrid smProgress;
		#endregion Members

		#region Properties
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = -1;
		public int FinancialPeriodTill = -1;

		/// <summary>
		/// The package keeps no current year that is read here: this is the selected year once the
		/// selection is set, and the current calendar year before.
		/// </summary>
		public int FinancialYear
		{
			get { return FinancialYearFrom != 0 ? FinancialYearFrom : DateTime.Now.Year; }
		}
		#endregion Properties

		#region Init
		public AccountView(smGrid _smProgress)
		{
			this.smProgress = _smProgress;
		}

		/// <summary>
		/// Returns true only when the user picks another folder that holds an administration; a
		/// cancelled dialog leaves Global.AccountViewfolder unchanged.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			string NewDir = Global.BrowseForFolder("Selecteer de map met de AccountView administraties", Global.AccountViewfolder);
			if (NewDir != "" && IsValidFolder(NewDir))
			{
				Global.AccountViewfolder = NewDir;
				return true;
			}
			return false;
		}

		private bool IsValidFolder(string Folder)
		{
			try
			{
				return GetAdministrationFolders(Folder).Length > 0;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The folder itself and its sub-folders, those of them that hold .dbf tables.
		/// </summary>
		private string[] GetAdministrationFolders(string Folder)
		{
			List<string> Folders = new List<string>(Directory.GetDirectories(Folder));
			Folders.Insert(0, Folder);
			return Folders.FindAll(s => Directory.GetFiles(s, "*.dbf").Length > 0).ToArray();
		}
		#endregion Init

		#region OdbcConnection
		/// <summary>
		/// Open errors are shown, not thrown, so callers must check the returned connection's
		/// State.
		/// </summary>
		private OdbcConnection OpenConnection(string Folder)
		{
			string connectstring = "Driver={Microsoft Visual FoxPro Driver};SourceType=DBF;SourceDB=" + Folder + ";Exclusive=No";
			OdbcConnection con = new OdbcConnection(connectstring);
			try
			{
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
		/// <summary>
		/// Asks for the folder once when it holds no administration; returns null if it still
		/// holds none. name is the folder name, dbname its full path.
		/// </summary>
		public DataTable GetAdministrations()
		{
			if (!this.IsValidFolder(Global.AccountViewfolder))
			{
				this.SetDatabaseLocation();
				if (!this.IsValidFolder(Global.AccountViewfolder))
				{
					return null;
				}
			}

			DataTable dt = new DataTable();
			dt.Columns.Add("name");
			dt.Columns.Add("dbname");
			foreach (string s in GetAdministrationFolders(Global.AccountViewfolder))
			{
				DataRow dr = dt.NewRow();
				dr["name"] = new DirectoryInfo(s).Name;
				dr["dbname"] = s;
				dt.Rows.Add(dr);
			}
			dt.AcceptChanges();
			return dt;
		}

		public bool LogOn(string Folder)
		{
			this.con = OpenConnection(Folder.Trim());
			// OpenConnection swallows open errors, so the state check is what detects a failed
			// logon.
			return this.con.State == System.Data.ConnectionState.Open;
		}
		#endregion Administrations

		#region Performing Sql
		/// <summary>
		/// The placeholders of the Opera connector: the numbers are pasted unquoted. Returns false
		/// when the query yields no rows.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			this.CurrentTable=Table;
			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[FinancialYear]", FinancialYear.ToString());
			Query=Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query=Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			Query=Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query=Query.Replace("[YearTill]", FinancialYearTill.ToString());

			CurrentSQL=Query;
			// This reader is used only for the empty check and the optional count; GetNextRow runs
			// the query again to stream rows.
			OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);
			cmd.CommandTimeout=0;
			OdbcDataReader dr = cmd.ExecuteReader();
			if (dr.HasRows == false)
			{
				dr.Close(); dr=null;
				return false;
			}
			int i=0;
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
		/// Returns one row per call and null at the end. The same DataRow instance is overwritten
		/// every time, so callers must copy values before calling again.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if (rdr==null)
			{
				OdbcCommand cmd = new OdbcCommand(CurrentSQL, con);
				cmd.CommandTimeout=0;
				rdr = cmd.ExecuteReader();
				dtTable=null;
				if (rdr.HasRows == false){
					this.CloseTable();
					return null;}
			}
			try
			{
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
				dr[i]=DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i]=rdr.GetValue(i);
				}
			}
			dr=CorrectRow(dr);
			return new DataRow[1]{dr};
		}

		public void CloseTable()
		{
			try{rdr.Close();}catch{;}
			rdr=null;
			dtTable=null;
		}
		#endregion Performing Sql

		#region Correct Rows
		/// <summary>
		/// The queries give the standard codes; only dates and the debit/credit split are done
		/// here, as in the Opera connector.
		/// </summary>
		public DataRow CorrectRow(DataRow drRow)
		{
			switch (CurrentTable)
			{
				case Plug.Tables.LedgerMutation       : drRow=CorrectLedgerMutationRow(drRow);   break;
				case Plug.Tables.CustomerMutation     :
				case Plug.Tables.SupplierMutation     : drRow=CorrectSubMutationRow(drRow);      break;
				case Plug.Tables.AccountsPayable      :
				case Plug.Tables.AccountsReceivable   : drRow=CorrectOpenAccountsRow(drRow);     break;
			}
			return drRow;
		}

		/// <summary>
		/// The signed Amount is split into two positive columns: -12.50 gives Debit 0 and Credit
		/// 12.50; zero counts as debit.
		/// </summary>
		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
			decimal Amount = decimal.Parse(dr["Amount"].ToString());
			if (Amount < 0)
			{
				dr["DebitAmount"] = 0;
				dr["CreditAmount"] = Amount * -1;
			}
			else
			{
				dr["CreditAmount"] = 0;
				dr["DebitAmount"] = Amount;
			}
			dr.AcceptChanges();
			return dr;
		}

		public DataRow CorrectSubMutationRow(DataRow dr)
		{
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
	}
}
