/*
 * Reads Exact DOS data from the folder that holds the bedryf file and hands it out one row at a
 * time. The ExactDOSandWindows helper does the actual work: it lists administrations, exports a
 * table to a CSV file under the temp folder and supplies an empty table whose name is that file's
 * name. LogOn normalises the administration number and clears old temporary files. InitTable
 * exports the table and can count its rows. GetNextRow then maps each CSV record into one reused
 * row until it returns null, which also closes the file.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;

namespace IxroFen
{
	public class ExactDos
	{
		private Plug.Tables CurrentTable;
		private DataTable dtTable = null;
		private const string BEDRYF = "bedryf"; // Tables in this folder
		private smGrid smProgress;
		private CSVFile csv;
		private string AdminNr = "";
		private ExactDOSandWindows edw;

		public ExactDos(smGrid _smProgress)
		{
			smProgress = _smProgress;
			// When the stored folder lacks bedryf, an automatic search is tried, and the setting
			// is only replaced if the folder found is valid.
			if (!IsValidFolder(Global.ExactDOSfolder))
			{
				string FoundFolder = Global.AutomaticFindFolderSimple(BEDRYF,"exact"); // Try to find folder
				if (IsValidFolder(FoundFolder))
				{
					Global.ExactDOSfolder = FoundFolder;
				}
			}
			edw = new ExactDOSandWindows(ExactDOSandWindows.enmExactType.ExactDos);
		}

		public bool SetDatabaseLocation()
		{
			bool FolderChanged = false;
			string Title = Global.TL("10088",new string[] {BEDRYF});
			frmDatabaseLocation f = new frmDatabaseLocation(Title,BEDRYF,Global.ExactDOSfolder,false,"","");
			if (f.ShowDialog() == DialogResult.OK && f.SelectedFolder != "")
			{
				FolderChanged = true;
				Global.ExactDOSfolder = f.SelectedFolder;
			}
			f.Close();
			return FolderChanged;
		}

		private bool IsValidFolder(string Folder)
		{
			try
			{
				// Validity means a file named bedryf exists in the folder; a path that FileInfo
				// rejects counts as invalid instead of throwing.
				FileInfo fi = new FileInfo(Folder + "\\" + BEDRYF);
				return fi.Exists;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The financial year and period settings live in the helper, so they are read there during
		/// export.
		/// </summary>
		public int FinancialYearFrom
		{
			get {return edw.FinancialYearFrom;}
			set {edw.FinancialYearFrom = value;}
		}
		public int FinancialYearTill
		{
			get {return edw.FinancialYearTill;}
			set {edw.FinancialYearTill = value;}
		}
		public int FinancialPeriodFrom
		{
			get {return edw.FinancialPeriodFrom;}
			set {edw.FinancialPeriodFrom = value;}
		}
		public int FinancialPeriodTill
		{
			get {return edw.FinancialPeriodTill;}
			set {edw.FinancialPeriodTill = value;}
		}

		public DataTable GetAdministrations()
		{
			if (!IsValidFolder(Global.ExactDOSfolder))
			{
				// No Folder specified
				SetDatabaseLocation();
				if (!IsValidFolder(Global.ExactDOSfolder))
				{
					return null;
				}
			}
			return edw.GetAdministrations();
		}

		public bool LogOn(string admin)
		{
			AdminNr = admin;
			// Up to two leading zeros are stripped: "005" becomes "05" and then "5", while "010"
			// becomes "10".
			if (AdminNr.StartsWith("0"))
				AdminNr = AdminNr.Substring(1,2);
			if (AdminNr.StartsWith("0"))
				AdminNr = AdminNr.Substring(1,1);
			edw.DeleteTemporaryFiles();
			return true;
		}

		public bool InitTable(Plug.Tables Table, bool CountRows)
		{
			CurrentTable = Table;
			// CloseTable discards any earlier CSV reader, so the next GetNextRow opens the newly
			// exported file from its first record.
			CloseTable();
			edw.ExactToCSV(Table,AdminNr);
			dtTable = edw.GetEmptyDataTableAndLookupTables(Table);
			// The single row added here is the one GetNextRow overwrites for every record.
			dtTable.Rows.Add(dtTable.NewRow());
			if (CountRows)
			{
				// Counting uses its own CSV reader, so the field reader used by GetNextRow is not
				// moved forward.
				CSVFile csv = new CSVFile();
				if (csv.OpenFile(Global.ApplicationDataFolder + "\\temp\\" + dtTable.TableName))
				{
					int counter = 0;
					while(csv.GetNextRow() != null)
					{
						counter++;
						if (counter % 1000 == 0)
						{
							ShowProgress(counter);
						}
					}
					ShowProgress(counter);
				}
				csv.CloseFile();
				csv = null;
			}
			return true;
		}

		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows",i);
				smProgress.Refresh();
				Application.DoEvents();
			}
			catch{}
		}

		public DataRow[] GetNextRow()
		{
			if (csv == null)
			{
				csv = new CSVFile();
				if (!csv.OpenFile(Global.ApplicationDataFolder + "\\temp\\" + dtTable.TableName))
				{
					CloseTable();
					return null;
				}
			}
			DataRow dr = csv.GetNextRow();
			if (dr == null) // No Item
			{
				CloseTable();
				return null;
			}
			DataRow drNew = dtTable.Rows[0];
			// The one row is reused, so each record starts empty, as a new row does.
			drNew.ItemArray = dtTable.NewRow().ItemArray;
			foreach (DataColumn dc in dtTable.Columns)
			{
				// Only columns with a caption are filled, each from the CSV field of that name;
				// the others keep their default values.
				if (dc.Caption != "")
				{
					drNew[dc] = dr[dc.Caption];
				}
			}
			drNew = edw.CorrectRow(CurrentTable,drNew);
			DataRow[] drr = new DataRow[1];
			drr[0] = drNew;
			return drr;
		}

		public void CloseTable()
		{
			try
			{
				csv.CloseFile();
			}
			catch {}
			try
			{
				csv = null;
			}
			catch {}
			try
			{
				dtTable = null;
			}
			catch {}
		}

		public string DecimalSeparator
		{
			// Always a comma, whatever the system's regional settings.
			get {return ",";}
		}
	}
}
