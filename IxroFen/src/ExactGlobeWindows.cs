/*
 * Reads accounting data from SQL Server databases and hands it out one row at a time. On
 * construction it looks for an hfs.ini file, reads its Server= line and probes that server for a
 * master database, storing both in Global; SetDatabaselocation lets the user choose a folder or a
 * single database by hand instead. GetAdministrations lists the administrations to choose from,
 * and LogOn opens the connection kept in conSQL and reads the default language. InitTable then
 * fills in and checks a query, and GetNextRow streams it, passing each row through CorrectRow for
 * the table type InitTable recorded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using U4_AccountAnalyser;

namespace IxroFen
{
	public class ExactGlobeWindows
	{
		/// <summary>
		/// The ini file searched for during automatic detection, and the file expected inside a
		/// folder the user picks.
		/// </summary>
		private const string ExactGlobeWindowsIni = "hfs.ini";

		/// <summary>
		/// Opened by LogOn; InitTable and GetNextRow run their queries on it, so LogOn must succeed
		/// first.
		/// </summary>
		private SqlConnection conSQL;
		/// <summary>
		/// Set by InitTable and read by CorrectRow to choose the per-table conversion.
		/// </summary>
		private Plug.Tables CurrentTable;
		/// <summary>
		/// The query after placeholder substitution; GetNextRow executes it again whenever rdr is
		/// null.
		/// </summary>
		private string CurrentSQL;
		/// <summary>
		/// Reader used by GetNextRow; null means the next call starts CurrentSQL over from the
		/// first row.
		/// </summary>
		private System.Data.SqlClient.SqlDataReader rdr = null;
		/// <summary>
		/// One-row table whose single row is overwritten on every GetNextRow call; its columns are
		/// the reader's field names.
		/// </summary>
		private System.Data.DataTable dtTable = null;
		/// <summary>
		/// Bounds substituted for [YearFrom], [YearTill], [PeriodFrom] and [PeriodTill]; they must
		/// be set before InitTable, since 0 is substituted otherwise.
		/// </summary>
		public int FinancialYearFrom = 0;
		public int FinancialYearTill = 0;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;
		/// <summary>
		/// Substituted for [language]; stays "0" unless LogOn reads a value from Settings.
		/// </summary>
		private string Language = "0";
		/// <summary>
		/// When true, GetAdministrations returns the one hand-picked database instead of querying
		/// the master database.
		/// </summary>
		private bool ManualSelectedDatabase = false;
		private string ManualSelectedDbServer = "";
		private string ManualSelectedDbName = "";
		private string ManualSelectedAdminNr = "";
		private string ManualSelectedAdminName = "";
		private smGrid smProgress;

		/// <summary>
		/// Detection runs only while Global has no master database name, so later instances reuse
		/// settings found earlier.
		/// </summary>
		public ExactGlobeWindows(smGrid _smProgress)
		{
			smProgress = _smProgress;
			if (Global.ExactGlobeWindowsMasterDbName == "")
			{
				AutomaticDetermineDbServerAndMasterDb();
			}
			else
			{
				Global.LogFileWrite("Hergebruik van eerder opgeslagen Exact instellingen:'" + Global.ExactGlobeWindowsMasterDbName + "'");
			}
		}
		/// <summary>
		/// Returns true when the user chose a folder or a database. A folder turns manual mode off
		/// and reprocesses that folder's ini file; a database name turns manual mode on. If both
		/// are filled, the database choice is applied last and manual mode wins.
		/// </summary>
		public bool SetDatabaselocation()
		{
			bool blnNewSetting = false;
			string strHelpFile = Global.TL("10094");
			string strManualText = Global.TL("10095");
			frmDatabaseLocation frmSelectDatabaseLocation = new frmDatabaseLocation(strHelpFile, ExactGlobeWindowsIni, "", true, Global.ExactGlobeWindowsDbServer, strManualText);
			if (frmSelectDatabaseLocation.ShowDialog() == DialogResult.OK)
			{
				if (frmSelectDatabaseLocation.SelectedFolder != "")
				{
					ManualSelectedDatabase = false;
					blnNewSetting = true;
					string strFilename = frmSelectDatabaseLocation.SelectedFolder + "\\" + ExactGlobeWindowsIni;
					ProcessINIfile(strFilename);
				}
				if (frmSelectDatabaseLocation.SelectedDbName != "")
				{
					blnNewSetting = true;
					ManualSelectedDatabase = true;
					ManualSelectedDbServer = frmSelectDatabaseLocation.SelectedDbServer;
					ManualSelectedDbName = frmSelectDatabaseLocation.SelectedDbName;
					ManualSelectedAdminNr = frmSelectDatabaseLocation.SelectedAdminNr;
					ManualSelectedAdminName = frmSelectDatabaseLocation.SelectedAdminName;
				}
			}
			frmSelectDatabaseLocation.Close();
			return blnNewSetting;
		}
		/// <summary>
		/// Reads the machine-wide Path variable from the registry and, for each existing folder on
		/// it, looks for the ini file in that folder's parent, stopping at the first hit; for
		/// example, a Path entry C:\X\bin leads to C:\X\hfs.ini. A root folder has no parent, so
		/// that entry throws and is skipped by the inner catch.
		/// </summary>
		private void AutomaticDetermineDbServerAndMasterDb()
		{
			string strExactPath = "";
			// If the loop tests no folder, this starting value is what the File.Exists check below
			// tests.
			string strIniFile = strExactPath + "\\" + ExactGlobeWindowsIni;
			try
			{
				RegistryKey oKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Session Manager\\Environment");
				string strPath = oKey.GetValue("Path").ToString();
				oKey.Close();
				string[] arrPaths = strPath.Split(';');
				for (int i = arrPaths.GetLowerBound(0); i <= arrPaths.GetUpperBound(0); i++)
				{
					try
					{
						DirectoryInfo oFolder = new DirectoryInfo(arrPaths[i]);
						if (oFolder.Exists)
						{
							strExactPath = oFolder.Parent.FullName;
							strIniFile = strExactPath + "\\" + ExactGlobeWindowsIni;
							if (File.Exists(strIniFile))
							{
								break;
							}
						}
					}
					catch { }
				}
			}
			catch {	}
			// Reached when the Path scan found nothing, including when the loop ended on a folder
			// without the ini file.
			if (!File.Exists(strIniFile))
			{
				Global.LogFileWrite("Automatisch(simpel) bepalen van de ExactGlobeWindows.ini folder");
				strExactPath = Global.AutomaticFindFolderSimple(ExactGlobeWindowsIni, "exact");
				strIniFile = strExactPath + "\\" + ExactGlobeWindowsIni;
			}
			// If no ini file is found either way, Global stays empty and GetAdministrations will
			// ask the user.
			if (File.Exists(strIniFile))
			{
				ProcessINIfile(strIniFile);
			}
		}
		/// <summary>
		/// Stores the server first and the master database second; on either failure it shows a
		/// message and returns, so the server may be stored while the master name is still empty.
		/// </summary>
		private void ProcessINIfile(string INIfile)
		{
			string strDbServer = GetDatabaseServerFromIniFile(INIfile);
			if (strDbServer == "")
			{
				Global.MsgBox("Kan geen databaseserver vinden in het ini bestand '{0}'", new string[] { INIfile });
				return;
			}
			Global.ExactGlobeWindowsDbServer = strDbServer;
			string strMasterDatabase = GetExactMasterDatabase(Global.ExactGlobeWindowsDbServer);
			if (strMasterDatabase == "")
			{
				Global.MsgBox("10096", new string[] { Global.ExactGlobeWindowsDbServer });
				return;
			}
			Global.ExactGlobeWindowsMasterDbName = strMasterDatabase;
		}
		/// <summary>
		/// Returns the trimmed text after the first line that starts exactly with "Server=", so
		/// "Server= SQL01 " gives "SQL01"; the match is case-sensitive and leading spaces defeat
		/// it. Returns "" if the file or the line is missing.
		/// </summary>
		private string GetDatabaseServerFromIniFile(string INIfile)
		{
			if (File.Exists(INIfile))
			{
				StreamReader oReader = File.OpenText(INIfile);
				string strLine = oReader.ReadLine();
				while (strLine != null)
				{
					if (strLine.StartsWith("Server="))
					{
						return strLine.Substring(7).Trim();
					}
					strLine = oReader.ReadLine();
				}
				oReader.Close();
			}
			return "";
		}

		/// <summary>
		/// Tries a database named ExactMaster holding a bedryf object first. Otherwise it scans the
		/// remaining databases and returns the first one that IsExactMasterDatabase accepts, in the
		/// order sysdatabases returns them. Returns "" if the connection fails or nothing matches.
		/// </summary>
		private string GetExactMasterDatabase(string DbServer)
		{
			U4_SqlConnector oSql = new U4_SqlConnector();
			oSql.AllowManualLogin = true;
			SqlConnection conDbServer = oSql.OpenConnection(DbServer, "master", "sa", "");
			if (conDbServer.State != ConnectionState.Open)
			{
				return "";
			}
			string strSql = "SELECT 1 FROM [ExactMaster].dbo.sysobjects WHERE name='bedryf'";
			object objResult;
			try
			{
				// No row or a failed query gives null, whose ToString throws; the catch treats
				// that as "not found" and moves on to the scan.
				objResult = ExecuteScalar(conDbServer, strSql);
				if (objResult.ToString() == "1")
				{
					return "ExactMaster";
				}
			}
			catch { }
			// In LIKE the underscore matches any single character, so names starting with EfW
			// followed by at least one more character are excluded. Only the DbName column is read
			// below.
			strSql = "SELECT name as DbName, name as AdminNr, name as AdminName " +
																		"FROM sysdatabases " +
																		"WHERE name not in ('master','tempdb','model','msdb','pubs','northwind') " +
																		"AND name not like 'EfW_%'";
			DataTable dtAdministration = SQLselect(conDbServer, strSql);
			// SQLselect returns null on a SqlException, which counts as "not found".
			if (dtAdministration == null)
			{
				return "";
			}
			foreach (DataRow drAdmin in dtAdministration.Rows)
			{
				string strDbName = drAdmin["DbName"].ToString();
				if (IsExactMasterDatabase(conDbServer, strDbName))
				{
					return strDbName;
				}
			}
			return "";
		}
		/// <summary>
		/// Doubling ']' keeps the name inside the bracketed identifier, e.g. a]b becomes [a]]b].
		/// Any query error or missing object gives false.
		/// </summary>
		private bool IsExactMasterDatabase(SqlConnection conDbServer, string DbName)
		{
			string strSql = "SELECT 1 FROM [" + DbName.Replace("]", "]]") + "].dbo.sysobjects WHERE name='efwGetBedryf'";
			try
			{
				object objResult = ExecuteScalar(conDbServer, strSql);
				if (objResult.ToString() == "1")
				{
					return true;
				}
			}
			catch { }
			return false;
		}
		/// <summary>
		/// Asks for a location when none is known, then returns null if there is still none, if the
		/// connection or query fails, or if no rows result. Manual mode gives one row; otherwise
		/// there is one row per bedryf entry, sorted by bedrnr. Each row carries dbserver and
		/// dbname for LogOn.
		/// </summary>
		public DataTable GetAdministrations()
		{
			if (Global.ExactGlobeWindowsMasterDbName == "" && ManualSelectedDatabase == false)
			{
				SetDatabaselocation();
			}
			if (Global.ExactGlobeWindowsMasterDbName == "" && ManualSelectedDatabase == false)
			{
				return null;
			}
			DataTable dtAdministration=new DataTable();
			if (ManualSelectedDatabase == true)
			{
				dtAdministration.Columns.Add("dbserver");
				dtAdministration.Columns.Add("dbname");
				dtAdministration.Columns.Add("AdminNr");
				dtAdministration.Columns.Add("name");
				DataRow dr = dtAdministration.NewRow();
				dr["dbserver"] = ManualSelectedDbServer;
				dr["dbname"] = ManualSelectedDbName;
				// DataTable column lookup falls back to a case-insensitive match, so this fills
				// the AdminNr column.
				dr["adminnr"] = ManualSelectedAdminNr;
				dr["name"] = ManualSelectedAdminName;
				dtAdministration.Rows.Add(dr);
				Global.LogFileWrite("Administratielijst op basis van handmatig gekozen Server en database (" + ManualSelectedDbServer + ")");
			}
			else
			{
				U4_SqlConnector oSql = new U4_SqlConnector();
				oSql.AllowManualLogin = true;
				oSql.ShowError = false;
				SqlConnection conMaster = oSql.OpenConnection(Global.ExactGlobeWindowsDbServer, Global.ExactGlobeWindowsMasterDbName, "sa", "");
				oSql = null;
				if (conMaster.State != ConnectionState.Open)
				{
					return null;
				}
				// Single quotes in the server name are doubled so it can sit inside a string
				// literal; dbname is built as 'efw_' followed by bedrnr.
				string strSql = "SELECT '"+Global.ExactGlobeWindowsDbServer.Replace("'", "''")+"' as dbserver, " +
																			"       'efw_'+bedrnr as dbname, " +
																			"       bedrnr as AdminNr, bedrnm as name " +
																			"FROM bedryf " +
																			"ORDER BY bedrnr";
				try
				{
					SqlDataAdapter da = new SqlDataAdapter(strSql, conMaster);
					da.Fill(dtAdministration);

				}
				catch (SqlException err)
				{
					Global.MsgBox("10097", new string[] { err.Message });
					return null;
				}
			}
			if (dtAdministration.Rows.Count == 0)
			{
				return null;
			}
			return dtAdministration;
		}
		/// <summary>
		/// Opens conSQL and, on success, reads the default language as MIN(LongValue)-1, so a
		/// stored 2 gives "1". A missing row (MIN returns NULL) or any error keeps "0". The result
		/// is the connection state.
		/// </summary>
		public bool LogOn(string DbServer, string DbName)
		{
			U4_SqlConnector oSql = new U4_SqlConnector();
			oSql.AllowManualLogin = true;
			oSql.ShowError = true;
			conSQL = oSql.OpenConnection(DbServer, DbName, "sa", "");
			if (conSQL.State == ConnectionState.Open)
			{
				Language = "0";
				try
				{
					string strSql = "SELECT MIN(LongValue)-1 FROM Settings WHERE SettingGroup='language' AND SettingName='deflang'";
					SqlCommand oCmd = new SqlCommand(strSql, conSQL);
					object objLanguage = oCmd.ExecuteScalar();
					if (objLanguage != null && objLanguage != DBNull.Value)
					{
						Language = objLanguage.ToString();
					}
				}
				catch 
				{

				}
			}
			return (conSQL.State == ConnectionState.Open);
		}

		/// <summary>
		/// Rewrites != to &lt;&gt; and fills the placeholders, e.g. FinancialPeriodFrom 3 turns
		/// [PeriodFrom] into 3. It runs the query once to check for rows and, with CountRows,
		/// counts them for progress. rdr here is a local, so the field stays null after CloseTable
		/// and GetNextRow re-executes CurrentSQL. Returns false on a SQL error or an empty result.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable = Table;
			Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[YearFrom]", this.FinancialYearFrom.ToString());
			Query = Query.Replace("[YearTill]", this.FinancialYearTill.ToString());
			Query = Query.Replace("[PeriodFrom]", this.FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeriodTill]", this.FinancialPeriodTill.ToString());
			Query = Query.Replace("[language]", this.Language);
			CurrentSQL = Query;
			SqlCommand cmdSQL = new SqlCommand(CurrentSQL, conSQL);
			// The timeout is in seconds.
			cmdSQL.CommandTimeout = 9000;
			SqlDataReader rdr = null;
			try
			{
				rdr = cmdSQL.ExecuteReader();
			}
			catch (SqlException err)
			{
				Global.MsgBox("10098", new string[] { err.Message, CurrentSQL});
				rdr = null;
				return false;
			}
			if (rdr == null || rdr.HasRows == false)
			{
				rdr.Close();
				rdr = null;
				return false;
			}
			// Progress is reported every 1000 rows plus once with the total; for 2500 rows that is
			// 1000, 2000 and 2500.
			if (CountRows)
			{
				int intRowcount = 0;
				while (rdr.Read())
				{
					intRowcount++;
					if ((intRowcount % 1000) == 0)
					{
						ShowProgress(intRowcount);
					}
				}
				ShowProgress(intRowcount);
			}
			rdr.Close();
			rdr = null;
			return true;
		}
		/// <summary>
		/// Updates the Rows cell in the progress grid and pumps pending window messages so the UI
		/// repaints during long loops; any failure is ignored.
		/// </summary>
		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows", i);
				smProgress.Refresh();
				Application.DoEvents();
			}
			catch { }
		}

		/// <summary>
		/// The first call after InitTable or CloseTable executes CurrentSQL with no timeout (0
		/// means unlimited). Each call returns a one-element array around the same reused DataRow,
		/// so callers must copy values before calling again. It returns null after CloseTable at
		/// the end of data or on error.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if (rdr == null)
			{
				SqlCommand cmdSQL = new SqlCommand(CurrentSQL, conSQL);
				cmdSQL.CommandTimeout = 0;
				try
				{
					rdr = cmdSQL.ExecuteReader();
				}
				catch (SqlException err)
				{
					Global.MsgBox("10099", new string[] { err.Message, CurrentSQL });
					CloseTable();
					return null;
				}
				// Forces the columns to be rebuilt from this reader's fields.
				dtTable = null;
				if (rdr.HasRows == false)
				{
					CloseTable();
					return null;
				}
			}
			try
			{
				if (rdr.Read() == false)
				{
					CloseTable();
					return null;
				}
			}
			catch (Exception err)
			{
				Global.MsgBox("10049", new string[] { err.Message });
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
			if (dtTable.Rows.Count == 0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			DataRow drRow = dtTable.Rows[0];
			for (int i = 0; i < rdr.FieldCount; i++)
			{
				// Resetting first keeps a NULL field from showing the previous row's value.
				drRow[i] = DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					drRow[i] = rdr.GetValue(i);
				}
			}
			drRow = CorrectRow(drRow);
			return new DataRow[] { drRow };
		}
		public void CloseTable()
		{
			try
			{
				rdr.Close();
			}
			catch { }
			try
			{
				rdr = null;
			}
			catch { }
			try
			{
				dtTable = null;
			}
			catch { }
		}
        /// <summary>
        /// Tables not handled in the switch come back unchanged.
        /// </summary>
        public DataRow CorrectRow(DataRow drRow)
		{
			switch (CurrentTable)
			{
				case Plug.Tables.Ledger: drRow = CorrectLedgerRow(drRow); break;
				case Plug.Tables.Journal: drRow = CorrectJournalRow(drRow); break;
				case Plug.Tables.LedgerMutation: drRow = CorrectLedgerMutationRow(drRow); break;
				case Plug.Tables.CustomerMutation: drRow = CorrectCustomerMutationRow(drRow); break;
				case Plug.Tables.SupplierMutation: drRow = CorrectSupplierMutationRow(drRow); break;
				case Plug.Tables.AccountsReceivable: drRow = CorrectAccountsReceivableRow(drRow); break;
				case Plug.Tables.AccountsPayable: drRow = CorrectAccountsPayableRow(drRow); break;
				case Plug.Tables.Supplier: break;
				case Plug.Tables.Customer: break;
				case Plug.Tables.CostCenter: break;
				case Plug.Tables.CostType: break;
			}
			return drRow;
		}
		private DataRow CorrectJournalRow(DataRow dr)
		{
			switch(dr["JournalTypeID"].ToString().ToUpper())
			{
				case "I": dr["JournalTypeID"] = "2";break;
				case "V": dr["JournalTypeID"] = "3";break;
				case "M": dr["JournalTypeID"] = "4";break;
				default: dr["JournalTypeID"] = "1";break;
			}
			return dr;
		}
		/// <summary>
		/// B, in either case, becomes 1 and every other value becomes 2.
		/// </summary>
		private DataRow CorrectLedgerRow(DataRow dr)
		{
			switch( dr["LedgerTypeID"].ToString().ToUpper())
			{
				case "B": dr["LedgerTypeID"] = "1"; break;
				default: dr["LedgerTypeID"] = "2"; break;
			}
			return dr;
		}
		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			// A negative Amount sets DebitAmount to 0 and CreditAmount to its absolute value, so
			// -150.25 gives a credit of 150.25. Otherwise CreditAmount is 0 and DebitAmount keeps
			// what the query returned.
			dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
			//Only xxx_amount columns with DebitAmount or CreditAmount
			if ( decimal.Parse(dr["Amount"].ToString()) < 0)		
			{
				dr["DebitAmount"] = 0;
				dr["CreditAmount"] = decimal.Parse(dr["Amount"].ToString()) * -1;
			}
			else
			{
				dr["CreditAmount"] =  0;
			}
			return dr;
		}
		/// <summary>
		/// NettAmount is TotalAmount minus VATamount, e.g. 121 - 21 = 100; if either value fails to
		/// parse, NettAmount takes TotalAmount. Both dates go through the connector format.
		/// </summary>
		private DataRow CorrectCustomerMutationRow(DataRow dr)
		{
			try
			{
				dr["NettAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) - decimal.Parse(dr["VATamount"].ToString());
			}
			catch { dr["NettAmount"] = dr["TotalAmount"]; }
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}
		/// <summary>
		/// Same net calculation as for customers, but only InvoiceDate is converted.
		/// </summary>
		private DataRow CorrectSupplierMutationRow(DataRow dr)
		{
			try
			{
				dr["NettAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) - decimal.Parse(dr["VATamount"].ToString());
			}
			catch { dr["NettAmount"] = dr["TotalAmount"]; }
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			return dr;
		}
		/// <summary>
		/// A positive Koers multiplies InvoiceAmount, so 100 at 1.1 gives 110. A zero, negative or
		/// unparsable rate leaves the amount as it is. Parsing uses the current culture.
		/// </summary>
		private DataRow CorrectAccountsReceivableRow(DataRow dr)
		{
			try
			{
				decimal decRate = decimal.Parse(dr["Koers"].ToString());
				if (decRate > 0 )
				{
					decimal decAmount = decimal.Parse(dr["InvoiceAmount"].ToString());
					dr["InvoiceAmount"] = decAmount * decRate;
				}
			}
			catch { }
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}
		/// <summary>
		/// Same rate conversion as for receivables, but only InvoiceDate is converted.
		/// </summary>
		private DataRow CorrectAccountsPayableRow(DataRow dr)
		{
			try
			{
				decimal decRate = decimal.Parse(dr["Koers"].ToString());
				if (decRate > 0)
				{
					decimal decAmount = decimal.Parse(dr["InvoiceAmount"].ToString());
					dr["InvoiceAmount"] = decAmount * decRate;
				}
			}
			catch { }
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			return dr;
		}


		/// <summary>
		/// Returns the first result table, or null on a SqlException; other exceptions reach the
		/// caller.
		/// </summary>
		public DataTable SQLselect(SqlConnection con, string select)
		{
			try
			{
				DataSet dsSet = new DataSet();
				SqlDataAdapter da = new SqlDataAdapter(select, con);
				da.Fill(dsSet);
				return dsSet.Tables[0];
			}
			catch(SqlException)
			{
				return null;
			}
		}
		/// <summary>
		/// Runs with no timeout and returns null both on a SqlException and when the query yields
		/// no row.
		/// </summary>
		public object ExecuteScalar(SqlConnection con, string query)
		{
			SqlCommand oCmd = new SqlCommand(query, con);
			oCmd.CommandTimeout = 0;
			try
			{
				return oCmd.ExecuteScalar();
			}
			catch(SqlException)
			{
				return null;
			}
		}
	}
}
