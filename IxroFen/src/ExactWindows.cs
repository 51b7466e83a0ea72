/*
 * Reads accounting data from a folder that holds bedryf.btr and delegates most of the work to an
 * ExactDOSandWindows helper. The constructor settles the folder, using the stored one if valid and
 * a simple search otherwise, and calls StartPervasiveEngine on the helper; the financial range
 * properties pass straight through to it. InitTable makes the helper export the chosen table to a
 * CSV file in the application's temp folder and build an empty table whose column captions name
 * CSV columns. GetNextRow then streams that file into one reused row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace IxroFen
{
	public class ExactWindows
	{
		/// <summary>
		/// A folder counts as valid only if it contains this file.
		/// </summary>
		private const string BEDRYF="bedryf.btr";

		private Plug.Tables CurrentTable;
		private CSVFile csv;
		private ExactDOSandWindows edw;
		private DataTable dtTable = null;
		private string AdminNr = "";
		private smGrid smProgress;

		public ExactWindows(smGrid _smProgress)
		{
			smProgress = _smProgress;
			if (!IsValidFolder(Global.ExactWindowsfolder))
			{
				string strFolder = Global.AutomaticFindFolderSimple(BEDRYF, "exact");
				if (IsValidFolder(strFolder))
				{
					Global.ExactWindowsfolder = strFolder;
				}
			}
			edw = new ExactDOSandWindows(ExactDOSandWindows.enmExactType.ExactWin);
			edw.StartPervasiveEngine();
		}
		/// <summary>
		/// Returns true only when a folder was chosen; that folder is stored in Global.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool blnNewSetting = false;
			string strHelpFile = Global.TL("10100", new string[] {BEDRYF});
			frmDatabaseLocation frmSelectDatabaseLocation = new frmDatabaseLocation(strHelpFile, BEDRYF, Global.ExactWindowsfolder, false, "", "");
			if (frmSelectDatabaseLocation.ShowDialog() == DialogResult.OK)
			{
				if (frmSelectDatabaseLocation.SelectedFolder != "")
				{
					blnNewSetting = true;
					Global.ExactWindowsfolder = frmSelectDatabaseLocation.SelectedFolder;
				}
			}
			frmSelectDatabaseLocation.Close();
			return blnNewSetting;
		}
		/// <summary>
		/// A malformed path throws and is treated as invalid.
		/// </summary>
		private bool IsValidFolder(string Folder)
		{
			try
			{
				FileInfo f = new FileInfo(Folder + "\\" + BEDRYF);
				return f.Exists;
			}
			catch 
			{
				return false;
			}
		}
		public int FinancialYearFrom
		{
			get { return edw.FinancialYearFrom; }
			set { edw.FinancialYearFrom = value; }
		}
		public int FinancialYearTill
		{
			get { return edw.FinancialYearTill; }
			set { edw.FinancialYearTill = value; }
		}
		public int FinancialPeriodFrom
		{
			get { return edw.FinancialPeriodFrom; }
			set { edw.FinancialPeriodFrom = value; }
		}
		public int FinancialPeriodTill
		{
			get { return edw.FinancialPeriodTill; }
			set { edw.FinancialPeriodTill = value; }
		}



		public DataTable GetAdministrations()
		{
			return edw.GetAdministrations();
		}
		/// <summary>
		/// Strips up to two leading zeros from a three-character number, so "007" becomes "7" and
		/// "012" becomes "12". It always returns true after the helper deletes its temporary files.
		/// </summary>
		public bool LogOn(string admin)
		{
			this.AdminNr = admin;
			if (AdminNr.StartsWith("0"))
			{
				AdminNr = AdminNr.Substring(1, 2);
			}
			if (AdminNr.StartsWith("0"))
			{
				AdminNr = AdminNr.Substring(1, 1);
			}
			edw.DeleteTemporaryFiles();
			return true;
		}
		/// <summary>
		/// Always returns true. The CSV file it counts is the same one GetNextRow will read.
		/// </summary>
		public bool InitTable(Plug.Tables Table, bool CountRows)
		{
			CurrentTable = Table;
			CloseTable();
			edw.ExactToCSV(Table,AdminNr);
			dtTable = edw.GetEmptyDataTableAndLookupTables(Table);
			// Adds the single row that GetNextRow reuses for every record.
			dtTable.Rows.Add(dtTable.NewRow());
			if (CountRows)
			{
				CSVFile fil = new CSVFile();
				if (fil.OpenFile(Global.ApplicationDataFolder + "\\temp\\" + dtTable.TableName))
				{
					int intRowcount = 0;
					while (fil.GetNextRow()!=null)
					{
						intRowcount++;
						if ((intRowcount % 1000) == 0)
						{
							ShowProgress(intRowcount);
						}
					}
					ShowProgress(intRowcount);
				}
				fil.CloseFile();
				fil = null;
			}
			return true;
		}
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
		/// Opens the CSV file on the first call and returns null after CloseTable at end of file or
		/// if the file can't be opened. The returned row is the same object on every call.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if (csv == null)
			{
				csv = new CSVFile();
				if (csv.OpenFile(Global.ApplicationDataFolder + "\\temp\\" + dtTable.TableName) == false)
				{
					CloseTable();
					return null;
				}
			}
			DataRow drCsvRow = csv.GetNextRow();
			if (drCsvRow == null)
			{
				CloseTable();
				return null;
			}
			DataRow drRow = dtTable.Rows[0];
			// The one row is reused, so each record starts empty, as a new row does.
			drRow.ItemArray = dtTable.NewRow().ItemArray;
			foreach (DataColumn dc in dtTable.Columns)
			{
				if (dc.Caption != "")		//Empty columnnames are ignored
				{
					drRow[dc] = drCsvRow[dc.Caption];
				}
			}

			//Correct woorden die Exact niet kent
			drRow = edw.CorrectRow(CurrentTable, drRow);
			return new DataRow[] {drRow};
		}
		/// <summary>
		/// Also drops dtTable, so InitTable must run again before the next GetNextRow.
		/// </summary>
		public void CloseTable()
		{
			try
			{
				csv.CloseFile();
			}
			catch { }
			try
			{
				csv = null;
			}
			catch { }
			try
			{
				dtTable = null;
			}
			catch { }
		}
		/// <summary>
		/// Always a comma, whatever the machine's culture.
		/// </summary>
		public string DecimalSeparator { get { return ","; } }
	}
}
