/*
 * Finds a Pervasive-based accounting installation and turns its data into DataRows for an
 * importer. It reads a fixed-layout binary file directly to list administrations, VAT codes and
 * the financial year, and uses an ODBC connection for everything else. The expected call order is
 * LogOn, which loads the VAT codes and year and opens the connection, then InitTable for each
 * table, then GetNextRow repeatedly until it returns null. GetNextRow re-runs the query that
 * InitTable stored and reuses one buffer row. It passes each row through per-table corrections,
 * and for ledger mutations it expands one row into counter-entry and VAT rows. VAT codes come from
 * memory, not the database.
 */
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using Microsoft.Win32;

namespace IxroFen
{
	/// <summary>
	/// This class connects to the DOS (Pervasive) version of AFAS
	/// Reads the tables and converts them to a format that the import can read
	/// </summary>
	public class AFASDOS
	{
		/// <summary>
		/// Opened lazily by GetNextRow and cleared by CloseTable; while it is null, the next
		/// GetNextRow executes CurrentSQL again from the start.
		/// </summary>
		OdbcDataReader rdr = null;
		OdbcConnection con = null;
		/// <summary>
		/// Buffer table whose columns come from the current reader; its row 0 is overwritten on
		/// every GetNextRow, so a returned row must be consumed before the next call.
		/// </summary>
		DataTable dtTable = null;
		Label lblProgress;
		smGrid smProgress;
		/// <summary>
		/// Filled by InitializeAdministration from the binary file and substituted into queries.
		/// The period bounds stay -1 until the caller sets them.
		/// </summary>
		public int FinancialYear = 0;
		public int FinancialPeriodFrom = -1;
		public int FinancialPeriodTill = -1;
		/// <summary>
		/// Path of the binary file that InitializeAdministration reads; GetAdministrations and
		/// LogOn both overwrite it, so the last one to run decides which file is read.
		/// </summary>
		private string AdminFile = "";
		private const string AFAS0000 = "afas0000.exe";
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		/// <summary>
		/// Number of VAT code rows already handed out by GetNextVATcode; InitTable resets it to
		/// zero.
		/// </summary>
		private int VATcodeRecordCounter;

		private DataTable dtVATcodes;
		/// <summary>
		/// Maps a VAT id string to its account number string. A duplicate id makes Add throw, and
		/// InitializeAdministration then reports the error and returns false.
		/// </summary>
		private Hashtable htVATcodes;

		public AFASDOS(Label _lblProgress, smGrid _smProgress)
		{
			this.lblProgress = _lblProgress;
			this.smProgress = _smProgress;

			// A missing driver only produces a warning; construction continues.
			if (!IsOdbcDriverInstalled())
			{
				Global.MsgBox("10066");
			}

			// A folder found by the automatic search is stored only if it also contains the
			// executable.
			if(!IsValidFolder(Global.AFASDOSfolder))
			{
				string Folder = Global.AutomaticFindFolderSimple(AFAS0000, "AFAS");
				if (IsValidFolder(Folder))
				{
					Global.AFASDOSfolder = Folder;
				}
			}
		}


		/// <summary>
		/// states whether needed ODBC driver for Pervasive is installed
		/// </summary>
		private bool IsOdbcDriverInstalled()
		{
			RegistryKey rk;
			string driver = "";
			try
			{
				// OpenSubKey or GetValue returns null when the key or value is missing, and the
				// following ToString then throws; the empty catch turns that into false.
				rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");
				driver = rk.GetValue("Pervasive ODBC Client Interface").ToString();
				if (driver != "")
				{
					return true;
				}
			}
			catch{}

			return false;
		}


		/// <summary>
		/// Shows a window to set the database location for the Pervasive database
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool Result = false;
			frmDatabaseLocation frmSetDatabase = new frmDatabaseLocation(Global.TL("10067", AFAS0000), AFAS0000, Global.AFASDOSfolder, false, "", "");
			// The chosen folder is not checked here; callers test it again with IsValidFolder.
			if(frmSetDatabase.ShowDialog() == DialogResult.OK && frmSetDatabase.SelectedFolder != "")
			{
				Result = true;
				Global.AFASDOSfolder = frmSetDatabase.SelectedFolder;
			}
			frmSetDatabase.Close();

			return Result;
		}

		/// <summary>
		/// states whether folder exists and contains the afas0000.exe file
		/// </summary>
		private bool IsValidFolder(string Folder)
		{
			// A malformed path makes FileInfo throw, and that case counts as an invalid folder.
			try
			{
				FileInfo fiDos000 =new FileInfo(Folder + "\\" + AFAS0000);
				return fiDos000.Exists;
			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// gets the administrations out of the AFASD004.DAT files in the subfolders
		/// </summary>
		public DataTable GetAdministrations()
		{
			// eerst controleren of database wel ingegeven is
			if(!IsValidFolder(Global.AFASDOSfolder))
			{
				// The user is asked once; if the folder is still invalid, null is returned instead
				// of a table.
				SetDatabaseLocation();
				if(!IsValidFolder(Global.AFASDOSfolder))
				{
					return null;
				}
			}


			// Counts only subfolders that contain the file, and refreshes the label at every 25th
			// one, e.g. 25 and 50.
			int rCount = 0;
			// create empty datatable
			DataTable dtTable = new DataTable();
			dtTable = new DataTable();
			dtTable.Columns.Add("name");
			dtTable.Columns.Add("dbname");
			dtTable.Columns.Add("adminnr");
			dtTable.Columns.Add("FinancialYear");


			// read the AFASD004.DAT file of each subfolder and populate the table
			DirectoryInfo dbDir;
			try
			{
				dbDir = new DirectoryInfo(Global.AFASDOSfolder);
				if(!dbDir.Exists)
				{
					return null;
				}
			}
			catch{return null;}

			// Only immediate subfolders are searched; each one is treated as one administration.
			DirectoryInfo[] SubDirs = dbDir.GetDirectories();

			// loop
			for(int i=SubDirs.GetLowerBound(0); i<=SubDirs.GetUpperBound(0); i++)
            {
				AdminFile = SubDirs[i].FullName + @"\" + "AFASD004.DAT";
				string strBezig = Global.TL("10068");
            	// check of AFASD004.DAT file wel bestaat
            	if(File.Exists(AdminFile))
            	{
					// Any read or parse error skips that subfolder silently, so the table holds
					// only the administrations that could be read.
					try
					{	
						rCount++;
						if ((rCount % 25) == 0)
						{
							try
							{
								lblProgress.Text = rCount.ToString() + " " + strBezig;
								Application.DoEvents();
							}
							catch{}
						}

						FileStream afsDos004 = new FileStream(AdminFile, FileMode.Open, FileAccess.Read);
						BinaryReader afsDOS004dat = new BinaryReader(afsDos004);
						
						// Naam -------------------------------------------------------------
						afsDOS004dat.BaseStream.Seek(0 + 40000, SeekOrigin.Begin );
						string Naam = "";
						// The name is 24 characters starting at byte 40000 and is padded, hence
						// the Trim.
						char[] chrNaam = afsDOS004dat.ReadChars(24);
						for(int c=chrNaam.GetLowerBound(0); c<=chrNaam.GetUpperBound(0); c++)
						{
							Naam += "" + chrNaam[c].ToString();
						}
						Naam = Naam.Trim();

						// FinancialYear ----------------------------------------------------
						afsDOS004dat.BaseStream.Seek(0 + 40000 + 94, SeekOrigin.Begin );
						// The year is a 16-bit integer at byte 40094; InitializeAdministration
						// reads the same position.
						int FinancialYear = Int32.Parse(afsDOS004dat.ReadInt16().ToString());

						// close file
						afsDOS004dat.Close();
						afsDos004.Close();
						
						// Vullen tabel
						DataRow drRow = dtTable.NewRow();
						// The display text is the trimmed name followed by the year in
						// parentheses; adminnr is the subfolder name.
						drRow["name"] = Naam + " (" + FinancialYear.ToString() + ")";
						drRow["dbname"] = SubDirs[i].FullName;
						drRow["adminnr"] = SubDirs[i].Name;
						drRow["FinancialYear"] = FinancialYear.ToString();
						dtTable.Rows.Add(drRow);
					}
					catch{}
				}
			}
			dtTable.AcceptChanges();
			return dtTable;
		}

		/// <summary>
		/// Logon to the Pervasive database
		/// </summary>
		public bool LogOn(string AdminFolder)
		{
			// Check if DDF file are present in admin location
			string DefFolder = Application.StartupPath + "\\" + "AFAS-DOS";
			// All three DDF files must be present in the administration folder. If any is missing
			// and the application's AFAS-DOS folder has all three, the user is offered a copy;
			// otherwise the message names that default folder.
			if(File.Exists(AdminFolder + "\\" + "FILE.DDF") == false 
				|| File.Exists(AdminFolder + "\\" + "FIELD.DDF") == false
				|| File.Exists(AdminFolder + "\\" + "INDEX.DDF") == false)
			{
				string strError = Global.TL("10069");
				if(File.Exists(DefFolder + "\\" + "FILE.DDF") == true
					&& File.Exists(DefFolder + "\\" + "FIELD.DDF") == true
					&& File.Exists(DefFolder + "\\" + "INDEX.DDF") == true)
				{
					strError += Global.TL("10070");
					if(Global.MsgBoxYesNo(strError, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
					{
						File.Copy(DefFolder + "\\" + "FILE.DDF", AdminFolder + "\\" + "FILE.DDF");
						File.Copy(DefFolder + "\\" + "FIELD.DDF", AdminFolder + "\\" + "FIELD.DDF");
						File.Copy(DefFolder + "\\" + "INDEX.DDF", AdminFolder + "\\" + "INDEX.DDF");
					}
				}
				else
				{
					strError += Global.TL("10071");
					Global.MsgBox(strError, DefFolder);
				}
			}
			// Checked again because the user may have declined the copy.
			if(File.Exists(AdminFolder + "\\" + "FILE.DDF") == false 
				|| File.Exists(AdminFolder + "\\" + "FIELD.DDF") == false
				|| File.Exists(AdminFolder + "\\" + "INDEX.DDF") == false)
			{
				return false;
			}


			// Must be set before InitializeAdministration, which reads this field.
			AdminFile = AdminFolder + "\\" + "AFASD004.DAT";
			try
			{
				if(InitializeAdministration())
				{
					OpenConnection(AdminFolder);
					// OpenConnection reports and swallows ODBC errors, so the connection state
					// decides the result.
					return (con.State == ConnectionState.Open);
				}
			}
			catch{}
			return false;
		}



		private void OpenConnection(string AdminFolder)
		{
			string strMachine = "";
			// For a UNC path the machine becomes ServerName and only the last path segment becomes
			// DBQ. For example, \\srv\data\adm01 gives ServerName=srv and DBQ=adm01. A local path
			// is passed whole as DBQ. A path such as \\srv with no later backslash makes Substring
			// throw, and LogOn's catch turns that into false.
			if(AdminFolder.StartsWith(@"\\"))
			{
				int extraIndexOf = AdminFolder.IndexOf(@"\",2);
				strMachine = AdminFolder.Substring(2, extraIndexOf-2);
			}
			string ConString;
			ConString = "Driver={Pervasive ODBC Client Interface};";
			if(strMachine != "")
			{
				ConString += "ServerName=" + strMachine + ";";
				int firstindex = AdminFolder.LastIndexOf(@"\")+1;
				AdminFolder = AdminFolder.Substring(firstindex);
			}
			ConString += "DBQ=" + AdminFolder;

			con = new OdbcConnection(ConString);

			try
			{
				con.Open();
			}
			catch(OdbcException ex)
			{
				string strError = Global.TL("10072");
				// The extra text is added only when the driver's message contains the IM002 state
				// code after its first character.
				if (ex.Message.IndexOf("IM002")>0)
				{
					strError += Global.TL("10073");
				}
				Global.MsgBox(strError, ex.Message);
			}
		}



		/// <summary>
		/// Gets info from AFASD004.DAT file about the Administration
		/// </summary>
		public bool InitializeAdministration()
		{
			// Create VATcode datatable
			dtVATcodes = new DataTable();
			// Rebuilt on every call, so a new logon discards the codes of the previous
			// administration.
			dtVATcodes.Columns.Add("Code");
			dtVATcodes.Columns.Add("Omschrijving");
			dtVATcodes.Columns.Add("Percentage");
			dtVATcodes.Columns.Add("AfTeDragenBTW");
			dtVATcodes.Columns.Add("TeVorderenBTW");
			htVATcodes = new Hashtable();

			// read data from that AFASD004.DAT file
			try
			{
				FileStream afsDos004 = new FileStream(AdminFile, FileMode.Open, FileAccess.Read);
				BinaryReader afsDOS004dat = new BinaryReader(afsDos004);

				// certain data as VATcode and FinancialYear
				afsDOS004dat.BaseStream.Seek(0, SeekOrigin.Begin );
				afsDOS004dat.ReadBytes(1);
		
				// VATcode ----------------------------------------------------------
				for(int i=0; i<60; i++)
				{
					// Up to 60 slots of 40 bytes start at offset 1; for example, slot 2 starts at
					// byte 81. Each slot holds an id byte (0 means empty), one skipped byte, a
					// float percentage, 4 skipped bytes, a 16-bit account, 13 skipped bytes and a
					// side flag.
					long VATPos = 1 + (i * 40);
					afsDOS004dat.BaseStream.Seek(VATPos, SeekOrigin.Begin );
					
					string VATid = afsDOS004dat.ReadByte().ToString().Trim();
					if(VATid != "0")
					{
						DataRow drVATcode = dtVATcodes.NewRow();
						drVATcode["Code"] = VATid;
						afsDOS004dat.ReadByte();
						drVATcode["Percentage"] = afsDOS004dat.ReadSingle().ToString();
						afsDOS004dat.ReadBytes(4);
						string AccountNr = afsDOS004dat.ReadInt16().ToString();
						afsDOS004dat.ReadBytes(13);
						char SaldoPos = afsDOS004dat.ReadChar();
						// The flag 'V' puts the account in the payable column and any other value
						// in the receivable one. The description ends with the percentage, e.g. a
						// percentage of 21 gives "Af te dragen BTW 21%".
						if(SaldoPos == 'V')
						{
							drVATcode["AfTeDragenBTW"] = AccountNr;
							drVATcode["Omschrijving"] = "Af te dragen BTW ";
						}
						else
						{
							drVATcode["TeVorderenBTW"] = AccountNr;
							drVATcode["Omschrijving"] = "Te vorderen BTW ";
						}
						drVATcode["Omschrijving"] = drVATcode["Omschrijving"] + drVATcode["Percentage"].ToString().Trim() + "%";

						dtVATcodes.Rows.Add(drVATcode);
						// GetSupplementaryRowsLedgerMutation uses these account numbers both to
						// post VAT rows and to recognise counter accounts that are VAT accounts.
						htVATcodes.Add(VATid, AccountNr);
					}
				}

				// FinancialYear ----------------------------------------------------
				afsDOS004dat.BaseStream.Seek(0 + 40000 + 94, SeekOrigin.Begin );
				FinancialYear = Int32.Parse(afsDOS004dat.ReadInt16().ToString());

				// Close file and lines
				afsDOS004dat.Close();
				afsDos004.Close();
				dtVATcodes.AcceptChanges();

				return true;
			}
			catch(Exception ex)
			{
				// Any failure, including a short file or a duplicate id, returns false, so LogOn
				// opens no connection.
				Global.MsgBox("10074", ex.Message);
				return false;
			}
		}


		/// <summary>
		/// Query the file required to select records
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			// Close previous table first
			CloseTable();

			// Determine Current table
			CurrentTable = Table;
			// VAT codes need no query; the in-memory table is replayed from its first row.
			if(CurrentTable == Plug.Tables.VATcode)
			{
				VATcodeRecordCounter = 0;
				return true;
			}

			// Correct where and order by in query

			Query = Query.Replace("!=", "<>");
			Query = Query.Replace("[FinancialYear]", FinancialYear.ToString());
			Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			CurrentSQL = Query;

			// Execute query
			OdbcCommand sqlCommand = new OdbcCommand(CurrentSQL, con);
			sqlCommand.CommandTimeout=0; // 0 betekend onbeperkte wachttijd
			// This execution only tests for rows and optionally counts them. The reader is closed
			// afterwards, and GetNextRow executes the query again.
			OdbcDataReader OldDataReader = sqlCommand.ExecuteReader();
			System.Threading.Thread.Sleep(100);
			if(OldDataReader.HasRows == false)
			{
				OldDataReader.Close();
				OldDataReader = null;
				return false;
			}

			//Count rows
			if(CountRows)
			{
				int Counter = 0;
				while(OldDataReader.Read())
				{
					Counter++;
					// Progress is shown every 1000 rows and once more with the final count.
					if(Counter % 1000  == 0)
					{
						ShowProgress(Counter);
					}
				}
				ShowProgress(Counter);
			}


			OldDataReader.Close();
			OldDataReader = null;
			return true;
		}



		/// <summary>
		/// UI failures are ignored so that a display problem does not stop the read.
		/// </summary>
		private void ShowProgress(int i)
		{
			try
			{
				this.smProgress.SetValue("Rows", i);
				this.smProgress.Refresh();
				Application.DoEvents();
			}
			catch{}
		}



		/// <summary>
		/// Gets next row
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if(CurrentTable == Plug.Tables.VATcode)
			{
				return GetNextVATcode();
			}


			// If it is the first time, the DataReader must be initialized
			if(rdr == null )
			{
				// This is the first call after InitTable or after a close. Clearing dtTable makes
				// the columns be rebuilt from this reader.
				OdbcCommand sqlCommand = new OdbcCommand(CurrentSQL, con);
				sqlCommand.CommandTimeout=0; // 0 betekend onbeperkte wachttijd
				rdr = sqlCommand.ExecuteReader();
				dtTable=null;
				if(rdr.HasRows == false)
				{
					CloseTable();
					return null;
				}
			}

			// Ask for next Record
			try
			{
				// The end of data or a read error closes the reader. Callers should stop at the
				// first null, because a further call would run the query from the start again.
				if(rdr.Read() == false)
				{
					// Close reader on last record
					CloseTable();
					return null;
				}
			}
			catch(Exception ex)
			{
				Global.MsgBox("10049", ex.Message);
				CloseTable();
				return null;
			}

			// First get new table
			if(dtTable == null)
			{
				// Columns are created by name only, in the reader's field order, so drRow[i]
				// matches rdr field i.
				dtTable = new DataTable();
				for(int i=0; i<rdr.FieldCount; i++)
				{
					dtTable.Columns.Add(rdr.GetName(i));
				}
			}

			// Marks the reused row Unchanged, so the RowState check below reflects only what
			// CorrectRow did. It also drops a row that a correction deleted on the previous call;
			// in that case a fresh empty row is added below.
			dtTable.AcceptChanges();
			if(dtTable.Rows.Count == 0)
			{
				// Add empty record otherwise empty records will get 
				// te same value as last inserted record
				dtTable.Rows.Add(dtTable.NewRow());
			}


			DataRow drRow = dtTable.Rows[0];


			// Fill table
			for(int i=0; i<rdr.FieldCount; i++)
			{
				// First put default value
				drRow[i] = DBNull.Value;

				// then look it the field really has a value
				if(rdr.IsDBNull(i) == false)
				{
					drRow[i] = rdr.GetValue(i);
				}
			}

			// Make correction to row
			drRow = CorrectRow(drRow);


			// offset and contra boekingen
			if( (CurrentTable == Plug.Tables.LedgerMutation)
				&& (drRow.RowState != DataRowState.Deleted) && (drRow.RowState != DataRowState.Added) )
			{
				return GetSupplementaryRowsLedgerMutation(drRow);
			}

			DataRow[] drExpRow = {drRow};
			return drExpRow;
		}

	


		/// <summary>
		/// Hands out dtVATcodes rows in order; with 3 codes it returns rows 0, 1 and 2, then null.
		/// </summary>
		private DataRow[] GetNextVATcode()
		{
			if(VATcodeRecordCounter >= dtVATcodes.Rows.Count)
			{
				return null;
			}
			VATcodeRecordCounter++;
			DataRow[] drVAT = {dtVATcodes.Rows[VATcodeRecordCounter-1]};
			return drVAT;
		}



		public void CloseTable()
		{
			// When no reader is open, Close throws on null and the catch swallows it, so this can
			// be called at any time.
			try
			{
				rdr.Close();
			}
			catch{}
			try
			{
				rdr = null;
			}
			catch{}
			try
			{
				dtTable = null;
			}
			catch{}
		}


		public DataRow CorrectRow(DataRow drRow)
		{
			// Rows of other tables pass through unchanged.
			switch(CurrentTable)
			{
				case Plug.Tables.Ledger:
					drRow = CorrectLedgerRow(drRow);
					break;
				case Plug.Tables.Journal:
					drRow = CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					drRow = CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation: // sub admin boekingen
				case Plug.Tables.SupplierMutation: // sub admin boekingen
					drRow = CorrectSubMutationRow(drRow);
					break;
			}
			return drRow;
		}

		private DataRow CorrectLedgerRow(DataRow dr)
		{
			// Source value 0 becomes 1 and 1 becomes 2; any other value is left as it is.
			switch(dr["LedgerTypeID"].ToString().ToUpper())
			{
				case "0": // debet
					dr["LedgerTypeID"] = 1;
					break;

				case "1": // credit
					dr["LedgerTypeID"] = 2;
					break;
				default:
					break;
			}
			return dr;
		}

		private DataRow CorrectJournalRow(DataRow dr)
		{
			// Codes are left-padded to two digits, e.g. "5" becomes "05"; types map 0 to 1, 1 to
			// 3, 2 to 2 and anything else to 4.
			dr["Code"] = dr["Code"].ToString().PadLeft(2,'0');
			switch(dr["JournalTypeID"].ToString().ToUpper())
			{
				case "0":
					dr["JournalTypeID"] = 1;
					break;
				case "1":
					dr["JournalTypeID"] = 3;
					break;
				case "2":
					dr["JournalTypeID"] = 2;
					break;
				default:
					dr["JournalTypeID"] = 4;
					break;
			}
			return dr;
		}


		public DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			// The ten-digit zero-padded form holds the period in its first two digits and the
			// journal code in the next two. For example, 312000045 becomes "0312000045", which
			// gives period 3 and journal "12".
			string Yyyymmdd = dr["FinancialPeriod"].ToString().PadLeft(10,'0');

			// check dates
			int Year = Int32.Parse(Yyyymmdd.Substring(0,2));
			// Rows outside FinancialPeriodFrom..FinancialPeriodTill are deleted. With both bounds
			// left at -1, every row is deleted, so callers must set them before reading mutations.
			if(Year < this.FinancialPeriodFrom
				|| Year > this.FinancialPeriodTill)
			{
				dr.Delete();
				return dr;
			}


			dr["FinancialYear"] = this.FinancialYear;
			dr["FinancialPeriod"] = Year;

			string Date = dr["Date"].ToString().Trim();
			// The date text holds day, month and a two-digit year. Years 81 to 99 are placed in
			// the 1900s and 00 to 80 in the 2000s, and the result is written as
			// day-month-fourdigityear.
			int Y2k = Int32.Parse(Date.Substring(4,2));
			if(Y2k > 80)
			{
				Y2k = Y2k + 1900;
			}
			else
			{
				Y2k = Y2k + 2000;
			}
			dr["Date"] = Date.Substring(0,2) + "-" + Date.Substring(2,2) + "-" + Y2k;

			dr["JournalCode"] = Yyyymmdd.Substring(2,2);
			


			// A non-zero subadministration account means the entry number is taken from the
			// invoice number.
			if(dr["Rekeningnummer_Subad"].ToString() != "0")
			{
				dr["JournalEntryNumber"] = dr["Factuurnummer"];
			}

			// A negative amount becomes a credit of its absolute value with debit 0, e.g. -150
			// gives credit 150. Otherwise credit is 0 and debit keeps the value from the query.
			if(Decimal.Parse(dr["Amount"].ToString()) < 0)
			{
				dr["DebitAmount"] = 0;
				dr["CreditAmount"] = Decimal.Parse(dr["Amount"].ToString()) * -1;
			}
			else
			{
				dr["CreditAmount"] = 0;
			}

			// Leaves the row Unchanged, so GetNextRow's state check lets it be expanded into
			// supplementary rows.
			dr.AcceptChanges();

			return dr;
		}

		private DataRow CorrectSubMutationRow(DataRow dr)
		{
			// Uses the same period filter and date conversion as CorrectLedgerMutationRow, applied
			// to InvoiceDate; EntryDate gets the converted InvoiceDate.
			string Yyyymmdd = dr["FinancialPeriod"].ToString().PadLeft(10,'0');

			// check dates
			int Year = Int32.Parse(Yyyymmdd.Substring(0,2));
			if(Year < this.FinancialPeriodFrom
				|| Year > this.FinancialPeriodTill)
			{
				dr.Delete();
				return dr;
			}


			dr["FinancialYear"] = this.FinancialYear;
			dr["FinancialPeriod"] = Year;

			string Date = dr["InvoiceDate"].ToString().Trim();
			int Y2k = Int32.Parse(Date.Substring(4,2));
			if(Y2k > 80)
			{
				Y2k = Y2k + 1900;
			}
			else
			{
				Y2k = Y2k + 2000;
			}
			dr["InvoiceDate"] = Date.Substring(0,2) + "-" + Date.Substring(2,2) + "-" + Y2k;
			dr["EntryDate"] = dr["InvoiceDate"];
			
			dr["JournalCode"] = Yyyymmdd.Substring(2,2);

			// An empty or unparsable VAT amount counts as 0. The sign is flipped and the net
			// amount is the total minus the flipped VAT; for example, VAT -21 with total 121 gives
			// VAT 21 and net 100.
			decimal vat = 0;
			try
			{
				vat = decimal.Parse(dr["VATamount"].ToString());
			}
			catch{}
			vat = vat * -1;
			dr["VATamount"] = vat;
			dr["NettAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) - vat;

			dr.AcceptChanges();

			return dr;
		}


		/// <summary>
		/// Returns new rows appended to the buffer table, not the row passed in. They are a copy of
		/// the mutation without VAT, a counter-entry row on Tegenrekening for Tegenboeking, and,
		/// when VATamount is non-zero, a third row on the VAT code's account.
		/// </summary>
		public DataRow[] GetSupplementaryRowsLedgerMutation(DataRow dr)
		{
			string VatCode = dr["VATcode"].ToString();
			string VatAmount = dr["VATamount"].ToString();

			DataRow[] dr2 = new DataRow[2];
			if(Global.IsNonZero(dr["VATamount"]))
			{
				dr2 = new DataRow[3];
			}

			dr2[0] = dr.Table.NewRow();
			dr2[0].ItemArray = dr.ItemArray;
			// VAT is stripped from the main copy so that the amount is posted only once, on the
			// VAT row.
			dr2[0]["VATcode"] = DBNull.Value;
			dr2[0]["VATamount"] = DBNull.Value;
			dr.Table.Rows.Add(dr2[0]);

			dr2[1] = dr.Table.NewRow();
			dr2[1].ItemArray = dr.ItemArray;
			dr2[1]["LedgerCode"] = dr["Tegenrekening"];
			dr2[1]["Amount"] = dr["Tegenboeking"];
			dr2[1]["DebitAmount"] = dr["Tegenboeking"];
			dr2[1]["CreditAmount"] = dr["Tegenboeking"];

			// Splits the amount into debit and credit by sign, as CorrectLedgerMutationRow does.
			if(Decimal.Parse(dr2[1]["Amount"].ToString()) < 0)
			{
				dr2[1]["DebitAmount"] = 0;
				dr2[1]["CreditAmount"] = Decimal.Parse(dr2[1]["Amount"].ToString()) * -1;
			}
			else
			{
				dr2[1]["CreditAmount"] = 0;
			}

			// contraboeking is btw rekening
			if(htVATcodes.ContainsValue(dr["Tegenrekening"].ToString().Trim()) == true)
			{
				dr2[1]["VATcode"] = DBNull.Value;
				dr2[1]["VATamount"] = DBNull.Value;
			}
			else
			{
				dr2[1]["VATcode"] = VatCode;
				dr2[1]["VATamount"] = VatAmount;
			}
			
			dr.Table.Rows.Add(dr2[1]);

			// dit is geen denkbeeldige regel, als er een vat bedrag is, dan komt hier een aanvullende regel bij
			if(Global.IsNonZero(dr["VATamount"]))
			{
				dr2[2] = dr.Table.NewRow();
				dr2[2].ItemArray = dr.ItemArray;
				try
				{
					// An unknown VAT code makes the lookup return null and ToString throw; the row
					// then keeps the original ledger code.
					dr2[2]["LedgerCode"] = htVATcodes[dr["VATcode"].ToString().Trim()].ToString();
				}
				catch{}
				dr2[2]["Amount"] = dr["VATamount"];
				dr2[2]["DebitAmount"] = dr["VATamount"];
				dr2[2]["CreditAmount"] = dr["VATamount"];
				if(Decimal.Parse(dr2[2]["Amount"].ToString()) < 0)
				{
					dr2[2]["DebitAmount"] = 0;
					dr2[2]["CreditAmount"] = Decimal.Parse(dr2[2]["Amount"].ToString()) * -1;
				}
				else
				{
					dr2[2]["CreditAmount"] = 0;
				}
				dr2[2]["VATcode"] = DBNull.Value;
				dr2[2]["VATamount"] = DBNull.Value;

				dr.Table.Rows.Add(dr2[2]);
			}

			return dr2;
		}
	}
}
