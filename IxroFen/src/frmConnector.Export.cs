/*
 * Runs the export phase of the connector wizard, along with the form's help, mail, language, grid
 * and password handlers. ExportStart saves settings, clears the temp work folder and lists the
 * tables marked for export in a progress grid. It then hands each table to ExportTable or
 * ExportTable2, which write a semicolon-separated, quoted CSV through the shared sw writer via
 * WriteRow, report through ShowProgress, and encrypt the CSV into an .aac file. After the loop,
 * CreateXMLInfoFile writes AdmInfo.xml, and CreateZipFile packs the temp folder into the archive
 * named by GetZipFileName before CleanUpWorkFiles empties it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;
using Janus.Windows.GridEX;
using System.Security;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;

namespace IxroFen
{
	public partial class frmConnector : System.Windows.Forms.Form
	{

		#region GlobalMemoryStatus

		//This structure will obtain information about the system memory is usage.
		//To learn more about this structure search MSDN Help for MEMORY_INFO.
		public struct MEMORY_INFO 
		{
			/// <summary>
			/// Field order and uint widths follow the Win32 MEMORYSTATUS layout that
			/// GlobalMemoryStatus fills; dwLength is the structure size, by that API's convention
			/// set before the call.
			/// </summary>
			public uint dwLength				;
			public uint dwMemoryLoad			;
			public uint dwTotalPhys				;
			public uint dwAvailPhys				;
			public uint dwTotalPageFile			;
			public uint dwAvailPageFile			;
			public uint dwTotalVirtual			;
			public uint dwAvailVirtual			;

		} ;

		#endregion //GlobalMemoryStatus


		#region Variabelen

		/// <summary>
		/// The values match the numeric Tag of each wizard tab page, as read by
		/// GetWizardStepFromTabpageTag; no member has the value 5, so a tag of 5 casts to an
		/// unnamed value.
		/// </summary>
		internal enum enmWizardSteps
		{
			StepWelcome		= 1,
		    StepAdmin		= 2,
			StepAuditfile	= 3,
		    StepKing		= 4,
		    StepCheck		= 6,
		    StepProgress	= 7
		}

		#endregion //Variabelen



		#region Export

		/// <summary>
		/// Runs on the UI thread from start to finish, so the DoEvents calls here and in
		/// ShowProgress are what keep the window repainting and let a cancel click set
		/// ExportIsCanceled between rows.
		/// </summary>
		private void ExportStart()
		{
		    // Settings are stored before anything is written, so they persist even if the export
		    // fails or is cancelled.
		    Global.SaveSettings();
			//Delete all old files!

			DirectoryInfo di = new DirectoryInfo(Global.ApplicationDataFolderTemp);
			// For the two AuditFileXML plugs and the AuditFileXML30 plug, the old temp files stay
			// in place; every other plug empties the folder first, so stale CSV or .aac files from
			// an earlier run cannot end up in the new zip.
			FileInfo[] files = di.GetFiles();
			for(int curfile = files.GetLowerBound(0); curfile <= files.GetUpperBound(0); curfile++)
			{
				if(files[curfile].Exists)
				{
					if((this.Plug.CurrentPlug != Plug.Plugs.Plug35AuditFileXML) && 
						(this.Plug.CurrentPlug != Plug.Plugs.Plug7AuditFileXML)&&
                        (this.Plug.CurrentPlug != Plug.Plugs.Plug37AuditFileXML30))
						files[curfile].Delete();
				}
			}
			di = null;
			files = null;


			// ExportIsRunning stays true until the end of this method; it is set back only on the
			// normal path after the zip is made.
			ExportIsRunning = true;

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            smgProgress.Cursor = this.Cursor;

			//Alleen de tabellen die geëxporteerd moeten worden!
			this.dtProgress = new DataTable();
			// dtProgress is the grid's data source; ExportTable, ExportTable2 and ShowProgress
			// write the Rows and Ready cells of the current row, so its column names must match
			// theirs.
			this.dtProgress.Columns.Add("Key");
			this.dtProgress.Columns.Add("Name");
			this.dtProgress.Columns.Add("FileNameCSV");
			this.dtProgress.Columns.Add("Rows",System.Type.GetType("System.Int32"));
			this.dtProgress.Columns.Add("Ready",System.Type.GetType("System.Int32"));
			foreach(DataRow dr in this.Plug.dtTables.Rows)
			{
				// Only tables flagged Export are listed, and the order of rows here is the order
				// in which they are exported.
				if((bool)dr["Export"])
				{
					DataRow NewRow = dtProgress.NewRow();
					NewRow["Key"] = dr["Key"];
					NewRow["FileNameCSV"] = dr["FileNameCSV"];
					NewRow["Name"] = dr["Name"];
					NewRow["Rows"] = 0;
					NewRow["Ready"] = 0;
					dtProgress.Rows.Add(NewRow);
				}
			}
			// Once AcceptChanges has run, the added rows are Unchanged, so later edits to Rows and
			// Ready are plain value updates.
			dtProgress.AcceptChanges();
            this.smgProgress.SetDataSource(dtProgress);
            this.smgProgress.Row = 0;
            this.smgProgress.Refresh();
			this.smgProgress.Enabled = false;
			System.Windows.Forms.Application.DoEvents();
			foreach(DataRow dr in dtProgress.Rows)
			{
				// The King and AuditFileXML 7 plugs deliver a whole table at once through
				// ExportTable; every other plug streams batches through ExportTable2.
				if((this.Plug.CurrentPlug == Plug.Plugs.Plug2King)||
					(this.Plug.CurrentPlug == Plug.Plugs.Plug7AuditFileXML))
				{
					ExportTable(dr);
				}
				else
				{
					ExportTable2(dr);
				}
				if(ExportIsCanceled)
					break;
				// Advancing the grid row keeps smgProgress.Row pointing at the table being
				// exported, which ExportTable2 and ShowProgress rely on; moving past the last row
				// throws, and that is ignored.
				try
				{
					smgProgress.Row++;
				}
				catch
				{
					//Last row was already selected...
				}
			}
			smgProgress.Enabled = true;
			// The log is closed before the info file and zip are made, so the copy of
			// Connector.log below holds the finished log.
			Global.LogFileClose();

            this.lblStepTitle.Text = Global.TL("10019");
            this.lblTimeRemaining.Text = Global.TL("10020");

			// CreateXMLInfoFile must come before CreateZipFile: it writes AdmInfo.xml into the
			// temp folder and sanitizes the admin name label that GetZipFileName uses for the
			// archive name.
			CreateXMLInfoFile();
			CreateZipFile();

			// Copying the log is best effort; any failure is ignored and the export still counts
			// as finished.
			try
			{
				System.IO.File.Copy(Global.ApplicationDataFolder + @"\Connector.log",Global.Exportfolder + @"\Connector.log",true);
			}
			catch
			{
			}


			// After the export, the Cancel button becomes Close and the mail and open-folder
			// buttons appear, both of which act on ZipFile.
			this.cmdCancel.Text = Global.TL("Close");
			this.cmdMail.Visible = true;
            this.cmdOpenFolder.Visible = true;
			this.pbrExport.Visible = false;
			this.lblTimeRemaining.Visible = false;

			ExportIsRunning = false;
			this.Cursor = System.Windows.Forms.Cursors.Default;
            smgProgress.Cursor = this.Cursor;

            this.lblStepTitle.Text = Global.TL("Export finished!");
            Global.MsgBox("10021",new String[]{System.IO.Path.GetFileName(ZipFile)});
			this.cmdMail.Select();
		}

		/// <summary>
		/// Loads the full table with GetRows, writes one CSV line per row that CorrectRow keeps,
		/// then encrypts the file; a null or empty table returns before any file is created.
		/// </summary>
		private void ExportTable(DataRow drTable)
		{
			this.pbrExport.Value = 0;
            this.lblTimeRemaining.Text = Global.TL("10022");
			System.Windows.Forms.Application.DoEvents();

			DataRow	Dr;
			string FileName;

            // The Key cell holds the numeric table id, parsed as Int16 and cast to Plug.Tables.
            Plug.Tables CurTable = (Plug.Tables)Int16.Parse(drTable["Key"].ToString());

			#region Open database

			// Read the table to be exported from the database!
			DataTable dtTable = this.Plug.GetRows(CurTable);
            // Returning here leaves the Rows cell at 0 and produces no CSV or .aac for this table.
            if (dtTable == null) return;

			if(dtTable.Rows.Count == 0)
			{
				//Nothing to export
				return;
			}

			//Open the output file which will be encrypted and zipped

			FileName = Global.ApplicationDataFolderTemp + "\\" + drTable["FileNameCSV"].ToString() + ".csv";
			// Encoding.Default writes with the system's ANSI code page, not UTF-8.
			this.sw = new StreamWriter(System.IO.File.Create(FileName),System.Text.Encoding.Default);
			drTable["Rows"] = dtTable.Rows.Count;
			this.pbrExport.Maximum = dtTable.Rows.Count;
			// Progress updates are throttled to about 40 per table, clamped to 1..500 rows apart:
			// 10,000 rows gives 250, 30 rows gives 0 and so 1, and 100,000 rows gives 2,500 and so
			// 500.
			int RowDivisor = pbrExport.Maximum / 40;
			if(RowDivisor < 1)
				RowDivisor = 1;
			if(RowDivisor > 500)
				RowDivisor = 500;


            //Write the titles

			int CurCol = 0;

            // CurCol counts only written columns, so the separator goes before every column but
            // the first one written: columns A, xxx_B, C give "A";"C". Columns prefixed xxx_ never
            // appear in the output.
            foreach (DataColumn Dc in dtTable.Columns)
			{
				if (!Dc.ColumnName.StartsWith("xxx_"))
				{
					if (CurCol != 0)
						this.sw.Write(@";");
					this.sw.Write(@"""" + Dc.ColumnName + @"""");
					CurCol++;
				}
			}
			this.sw.WriteLine(@"");

			#endregion //Open database

            // Only the time of day is kept, so elapsed time in ShowProgress is measured within one
            // day.
            System.TimeSpan startTime = DateTime.Now.TimeOfDay;
            ShowProgress(startTime, 0);

            int recordCount = 0;

			//Write and correct all records
			for(int curRow = 0; curRow < dtTable.Rows.Count; curRow++)
			{
				Dr = dtTable.Rows[curRow];

				// Cancelling removes this table's partial CSV; .aac files already made for earlier
				// tables stay in the temp folder.
				if (ExportIsCanceled)
				{
					DiscardPartialCsv(FileName);
					return;
				}

                //Correct row before export
				Dr = this.Plug.CorrectRow(Dr,CurTable);
				// A filtered-out row that was never accepted leaves the table; the next row takes its index.
				if (Dr.RowState == DataRowState.Detached)
					curRow--;

                // Write row to export file
				if( (Dr.RowState != DataRowState.Deleted) && ( Dr.RowState != DataRowState.Detached) )
				{
                    // recordCount counts written rows only, so rows CorrectRow deletes or detaches
                    // do not raise the remaining-time estimate's progress.
                    recordCount++;
					WriteRow(Dr);
				}
				// The throttle tests the loop index, not recordCount; when a detached row makes
				// curRow step back, the same index can be tested again.
				if(curRow % RowDivisor == 0)
				{
                    ShowProgress(startTime, recordCount);
				}
			}
            ShowProgress(startTime, recordCount);

			#region Close the text file

			// The writer must be closed before encryption so that all buffered text is flushed to
			// the file EncodeFile reads.
			sw.Close();

			#endregion

            #region Encrypt file

            // Encrypt the CSV file
			EncryptFile encryptFile = new EncryptFile();
			// Swaps the four-character ".csv" extension for ".aac", e.g. Debtors.csv becomes
			// Debtors.aac next to it.
			string aacFileName = FileName.Remove(FileName.Length - 4,4);
			aacFileName += ".aac";
			// With the password box checked, the user's password from txtPassword1 is used;
			// otherwise the fixed built-in password string is used.
			if(this.chkPassword.Checked == true)
			{
				encryptFile.EncodeFile(FileName,aacFileName, txtPassword1.Text);
			}
			else
			{
				encryptFile.EncodeFile(FileName,aacFileName,"<ENCRYPTION_PASSWORD>");
			}

			// The plain CSV is removed once encrypted unless ivKeepWorkFiles is set, in which case
			// it stays and is zipped too.
			if(!ivKeepWorkFiles)
				System.IO.File.Delete(FileName);

			#endregion //Encrypt file
        }


        /// <summary>
        /// On cancel: closes and deletes the table's partial CSV, if one was opened, so that no
        /// unencrypted part goes into the zip.
        /// </summary>
        private void DiscardPartialCsv(string FileName)
        {
            // sw is null when ExportTable2 has not yet opened a file for this table; there is then
            // nothing to discard.
            if (this.sw == null)
                return;
            this.sw.Close();
            System.IO.File.Delete(FileName);
        }

        // Export for new plugs

        private void ExportTable2(DataRow drTable)
        {
            // Streams rows in batches from GetNextRow and opens the CSV only when the first row is
            // about to be written, so a table that yields no written rows leaves no file behind.
            pbrExport.Value = 0;
            this.lblTimeRemaining.Text = Global.TL("10022");
            System.Windows.Forms.Application.DoEvents();

            Plug.Tables CurTable = (Plug.Tables)Int16.Parse(drTable["Key"].ToString());

            // InitTable prepares the plug's row source; when it returns false, the table is
            // skipped and its grid row keeps Rows at 0.
            if (!this.Plug.InitTable(CurTable, this.chkShowRemainingTime.Checked)) return;

            string FileName = "";
			// Resetting sw is what makes the first written row open a new file, rather than
			// reusing the previous table's closed writer.
			this.sw = null;

            // Without the remaining-time option, progress is shown every 100 written records.
            int RowDivisor = 100;

			if(this.chkShowRemainingTime.Checked)
			{
				// The expected count comes from the Rows cell of the grid's current row, which
				// ExportStart keeps on this table's row.
				drTable["Rows"] = this.smgProgress.GetValue("Rows");
				pbrExport.Maximum = Int32.Parse(this.smgProgress.GetValue("Rows").ToString());
				RowDivisor = pbrExport.Maximum / 40;
				// Here a divisor below one becomes 500, not 1: with 30 expected rows, 30/40 is 0,
				// so progress appears at record 0 and then only every 500 records.
				if(RowDivisor < 1)
					RowDivisor = 500;
				if(RowDivisor > 500)
					RowDivisor = 500;
			}

			System.TimeSpan StartTime = System.DateTime.Now.TimeOfDay;
            ShowProgress(StartTime, 0);

            int RecordCount = 0;

            //Write and correct all records
            DataRow[] drRow = this.Plug.GetNextRow();
            while (drRow != null)
            {
                //Write and correct all records
                for (int curRow = drRow.GetLowerBound(0); curRow <= drRow.GetUpperBound(0); curRow++)
                {
					// For the SAP plug's LedgerMutation table, rows are pulled but not written, so
					// no CSV is created and the grid's row count is left alone.
					if(this.Plug.CurrentPlug != Plug.Plugs.Plug20SAP || CurTable != Plug.Tables.LedgerMutation)
					{
						// The header is built from the first row's own table columns; every later
						// batch is written against that same header.
						if (this.sw == null)
						{
							#region Open database

							// Read the table to be exported from the database!
							FileName = Global.ApplicationDataFolderTemp + "\\" + drTable["FileNameCSV"].ToString() + ".csv";
							this.sw = new StreamWriter(System.IO.File.Create(FileName),System.Text.Encoding.Default);

							//Write the titles
							for(int curColumn = 0; curColumn < drRow[curRow].Table.Columns.Count; curColumn++)
							{
								DataColumn Dc;
								Dc = drRow[curRow].Table.Columns[curColumn];
								if (!Dc.ColumnName.StartsWith("xxx_"))
								{
									if (curColumn != 0)
										this.sw.Write(@";");
									this.sw.Write(@"""" + Dc.ColumnName + @"""");
								}
							}
							this.sw.WriteLine(@"");

							#endregion //Open database

						}


						// The throttle checks RecordCount before the row is counted, so the first
						// call shows 0 and later calls follow every RowDivisor written records.
						if(RecordCount % RowDivisor == 0)
						{
                            ShowProgress(StartTime, RecordCount);
						}
                        // Only rows that are neither deleted nor detached are counted and written.
                        if ((drRow[curRow].RowState != DataRowState.Deleted) && (drRow[curRow].RowState != DataRowState.Detached))
                        {
                            RecordCount++;
                            WriteRow(drRow[curRow]);
                        }
					}

					// Cancel is checked after each row of a batch, including rows skipped for SAP
					// LedgerMutation.
					if (ExportIsCanceled)
					{
						DiscardPartialCsv(FileName);
						return;
					}


				}
				// GetNextRow returning null ends the stream; each non-null result is a batch that
				// may hold many rows.
				drRow = this.Plug.GetNextRow();
			}


			// The final count replaces the grid's expected Rows with the real number of records
			// written.
			if(this.Plug.CurrentPlug != Plug.Plugs.Plug20SAP || CurTable != Plug.Tables.LedgerMutation)
			{
				ShowProgress(StartTime, RecordCount);
				this.smgProgress.SetValue("Rows",RecordCount);
			}

			#region Close the text file

			// When no row was written, sw is still null, and the empty catch swallows the
			// resulting exception.
			try
			{
				this.sw.Close();
			}
			catch
			{
			}

			#endregion

			#region Encrypt file

			// Encrypt the CSV file
            if (System.IO.File.Exists(FileName))
            {
                // FileName is still empty when no file was opened, so File.Exists is false and no
                // .aac is produced.
                EncryptFile encryptFile = new EncryptFile();
                string aacFileName = FileName.Remove(FileName.Length - 4, 4);
                aacFileName += ".aac";
                if (this.chkPassword.Checked == true)
                {
                    encryptFile.EncodeFile(FileName, aacFileName, txtPassword1.Text);
                }
                else
                {
                    encryptFile.EncodeFile(FileName, aacFileName, "<ENCRYPTION_PASSWORD>");
                }
                if (!ivKeepWorkFiles)
                    System.IO.File.Delete(FileName);
            }                
            #endregion //Encrypt file
            
        }

        // Write a row to the export file
        private void WriteRow(DataRow drRow)
        {
            // Writes one line through the shared sw writer, which the caller must have opened with
            // the matching header; deleted rows produce no line.
            int CurCol = 0;

            if (drRow.RowState != DataRowState.Deleted)
            {
                foreach (DataColumn Dc in drRow.Table.Columns)
                {
                    if (!Dc.ColumnName.StartsWith("xxx_"))
                    {
                        if (CurCol != 0)
                            this.sw.Write(@";");

                        // String values have each double quote replaced by a single quote, so a
                        // value like ab"c is written as "ab'c" and cannot end the quoted field
                        // early; the replacement is also stored back into the DataRow.
                        if (Dc.DataType.FullName.ToLower() == "system.string")
                        {
                            drRow[Dc] = drRow[Dc].ToString().Replace("\"", "'");
                        }

                        // Every value, numbers included, is trimmed and wrapped in double quotes.
                        this.sw.Write(@"""" + drRow[Dc].ToString().Trim() + @"""");
                        CurCol++;
                    }
                }
                sw.WriteLine(@"");
            }
        }

        // Update progress info
        private void ShowProgress(System.TimeSpan startTime, int Rows)
        {
            // rows written so far
            this.smgProgress.SetValue("Ready", Rows);
			// Without the remaining-time option, only the Ready cell is updated, and DoEvents
			// still runs so the form stays responsive.
			if(!this.chkShowRemainingTime.Checked)
			{
				System.Windows.Forms.Application.DoEvents();
				return;
			}

			// update progressbar
			if(Rows < pbrExport.Maximum)
			{
				// Once Rows reaches the expected maximum, the bar is pinned full and the grid's
				// Rows cell is raised to the real count.
				pbrExport.Value = Rows;
			}
			else
			{
				pbrExport.Value = pbrExport.Maximum;
				this.smgProgress.SetValue("Rows",Rows);
			}
			
			// Refresh display
			this.smgProgress.Refresh();

			double seconds;
			int hours;
			int min;
			int sec;

			// calculate remaining seconds
			seconds = 0;
			hours = 0;
			min = 0;
			sec = 0;
			System.TimeSpan EindTijd;
            DateTime now = DateTime.Now;
			EindTijd = now.TimeOfDay;
			this.lblTimeRemaining.Text = @Global.TL("Remaining time") + @": ";
			
			// Elapsed seconds divided by rows done, times rows left: 20 s for 500 of 2,000 rows
			// gives 20/500 × 1,500 = 60, and the added 1 makes 61.
			seconds = System.Convert.ToDouble((EindTijd.TotalSeconds - startTime.TotalSeconds) / Rows * (pbrExport.Maximum - Rows));
			seconds = seconds + 1;

			// Display remaining seconds
			hours = (int)(seconds / 3600);
			// Continuing that example, 61 seconds gives 0 hours, 1 min and 1 sec, so the label
			// reads "Remaining time: 1 min 1 sec".
			min = (int)((seconds % 3600) / (60));
			sec = (int)(seconds % (60));

			if(hours > 0)
				this.lblTimeRemaining.Text = this.lblTimeRemaining.Text + " " + hours + " " + Global.TL("hour");
			if(min > 0)
				this.lblTimeRemaining.Text = this.lblTimeRemaining.Text + " " + min + " " + Global.TL("min");
			// Seconds are shown even when zero, so the label always ends with a seconds part.
			if(sec >= 0)
				this.lblTimeRemaining.Text = this.lblTimeRemaining.Text + " " + sec + " " + Global.TL("sec");
			System.Windows.Forms.Application.DoEvents();
		}


		#endregion Export



		#region Routines

		private void ShowTitleInTitleBar(object sender, System.EventArgs e)
		{
			ShowTitleInTitleBar();
		}

		/// <summary>
		/// Builds a title of the form "ClientConnector: &lt;plug&gt;: &lt;admin name&gt; (&lt;admin
		/// nr&gt;)", leaving out the admin parts whose labels are empty.
		/// </summary>
		private void ShowTitleInTitleBar()
		{
			try
			{
				this.Text = "ClientConnector: " + Global.PlugName;
				if (this.lblAdminName.Text != "")
					this.Text = this.Text + ": " + this.lblAdminName.Text;
				if (this.lblAdminNr.Text != "")
					this.Text = this.Text + " (" + this.lblAdminNr.Text.Trim() + ")";
			}
			catch
			{
			}
		}

		/// <summary>
		/// The tab page Tag must hold an integer; Int32.Parse throws on anything else, and the
		/// result is cast without range checking.
		/// </summary>
		private enmWizardSteps GetWizardStepFromTabpageTag(object TabpageTag)
		{
			Int32 TagId;
			TagId = Int32.Parse(TabpageTag.ToString());
			return (enmWizardSteps)TagId;
		}

        /// <summary>
        /// Writes AdmInfo.xml into the temp folder with two tables: a single General row describing
        /// the customer, administration and export settings, and an ExportedTables row for each
        /// table flagged Export.
        /// </summary>
        private void CreateXMLInfoFile()
		{
		    DataSet ds = new DataSet("AdministrationInformation");
			DataTable dt;

			// Create general information tab
			dt = ds.Tables.Add("General");
			dt.Columns.Add("PlugInId");
			dt.Columns.Add("PlugInName");
			dt.Columns.Add("PlugSpecificMessage");
			// The audit-file columns are added only for the AuditFileASCII and the two
			// AuditFileXML plugs, and the later block that fills them tests the same three plugs.
			if ((this.Plug.CurrentPlug == Plug.Plugs.Plug10AuditFileASCII)||
				(this.Plug.CurrentPlug == Plug.Plugs.Plug35AuditFileXML)||
				(this.Plug.CurrentPlug == Plug.Plugs.Plug37AuditFileXML30))
			{
				dt.Columns.Add("AuditfileTag");
				dt.Columns.Add("AuditfileSupported");
			}

			dt.Columns.Add("CustomerNr");
			dt.Columns.Add("CustomerName");
			dt.Columns.Add("ExportDateTime");
			dt.Columns.Add("AdminNr");
			dt.Columns.Add("AdminName");
			dt.Columns.Add("FinancialPeriod");
			dt.Columns.Add("CheckNumber");
			dt.Columns.Add("ComputerName");
			dt.Columns.Add("PeilDatumOpenAccounts");
			dt.Columns.Add("ConnectorVersie");		

			dt.Columns.Add("DecimalSeparator");
			dt.Columns.Add("Dimension1");
			dt.Columns.Add("Dimension2");


			DataRow drR;

			drR = dt.NewRow();
			drR["PlugInId"] = Global.PlugId;
			drR["PlugInName"] = Global.PlugName;
			drR["PlugSpecificMessage"] = this.Plug.GetPlugSpecificMessage();
			if((this.Plug.CurrentPlug == Plug.Plugs.Plug10AuditFileASCII)||
				(this.Plug.CurrentPlug == Plug.Plugs.Plug37AuditFileXML30)||
				(this.Plug.CurrentPlug == Plug.Plugs.Plug35AuditFileXML))
			{
				drR["AuditfileTag"] = Global.AuditfileTag;
				drR["AuditfileSupported"] = Global.AuditfileSupported;
			}
			drR["CustomerNr"] = Global.CustomerNr;
			drR["CustomerName"] = Global.CustomerName;
			drR["ExportDateTime"] = DateTime.Now.ToString();
			drR["AdminNr"] = this.lblAdminNr.Text.Trim();

			// Replace disallowed chars by space from Admin name
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('\\',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('/',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace(':',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('*',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('?',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('"',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('<',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('>',' ');
			this.lblAdminName.Text = this.lblAdminName.Text.Replace('|',' ');
			// The characters replaced above are those Windows forbids in file names; the sanitized
			// label text is kept on the form and later becomes part of the zip name in
			// GetZipFileName.
			drR["AdminName"] = this.lblAdminName.Text.Trim();
			// Periods are padded to two digits, so period 3 of a year through period 12 of a year
			// becomes "<year>03-<year>12".
			drR["FinancialPeriod"] = Global.FinancialYearFrom.ToString()
									 + Global.FinancialPeriodFrom.ToString().PadLeft(2,'0')
									 + "-"
									 + Global.FinancialYearTill.ToString()
									 + Global.FinancialPeriodTill.ToString().PadLeft(2,'0');
			// CheckNumber is written as an empty string.
			drR["CheckNumber"] = "";
			drR["ComputerName"] = System.Environment.MachineName;
			drR["PeilDatumOpenAccounts"] = Global.OpenAccountsDate.ToShortDateString();
			drR["ConnectorVersie"] = System.Windows.Forms.Application.ProductVersion;

			drR["DecimalSeparator"] = this.Plug.DecimalSeparator;
			drR["Dimension1"] = this.Plug.Dimension1;
			drR["Dimension2"] = this.Plug.Dimension2;

			dt.Rows.Add(drR);


			// Create export information tab
			dt = ds.Tables.Add("ExportedTables");
			dt.Columns.Add("TableName");
			dt.Columns.Add("RecordCount");
			dt.Columns.Add("TotalDebet");
			dt.Columns.Add("TotalCredit");

			// RecordCount, TotalDebet and TotalCredit are written as 0 for each listed table.
			foreach(DataRow dr in this.Plug.dtTables.Rows)
			{
				if((bool)dr["Export"])
				{
					drR = dt.NewRow();
					drR["TableName"] = dr["Name"];
					drR["RecordCount"] = 0;
					drR["TotalDebet"] = 0;
					drR["TotalCredit"] = 0;
					dt.Rows.Add(drR);
				}
			}
			// WriteXml writes the DataSet's data as XML, with the DataSet name as root element and
			// one element per row.
			ds.WriteXml(Global.ApplicationDataFolderTemp + "\\AdmInfo.xml");
		}

		/// <summary>
		/// Sets ZipFile to the archive path, zips everything currently in the temp folder (the .aac
		/// files, AdmInfo.xml, and any kept work files) and then empties the folder.
		/// </summary>
		private void CreateZipFile()
		{
			ZipLib ZipLib = new ZipLib();

			#region "Get .zip filename"

			ZipFile = GetZipFileName();

			#endregion "Get .zip filename"

			try
			{
				// The previous archive of the same name is removed first, unless work files are
				// kept; a failed delete is ignored.
				if(!ivKeepWorkFiles) System.IO.File.Delete(ZipFile);
			}
			catch
			{
			}

			// For the two AuditFileXML plugs, .txt files in the temp folder are removed before
			// zipping; failures are ignored one file at a time.
			if((this.Plug.CurrentPlug == Plug.Plugs.Plug35AuditFileXML)||
				(this.Plug.CurrentPlug == Plug.Plugs.Plug37AuditFileXML30))
			{
				// Delete all txt files!
				string[] filesZIP = System.IO.Directory.GetFiles(Global.ApplicationDataFolderTemp,"*.txt");
				for (int cF = filesZIP.GetLowerBound(0); cF <= filesZIP.GetUpperBound(0); cF++)
				{
					try
					{
						System.IO.File.Delete(filesZIP[cF]);
					}
					catch
					{
					}
				}
			}
			// The file list is read after the deletions above, so it holds only what is to be
			// zipped; lblTimeRemaining is handed to PutFilesInZipFile.
			string[] fileList = System.IO.Directory.GetFiles(Global.ApplicationDataFolderTemp);
            ZipLib.PutFilesInZipFile(fileList, ZipFile, lblTimeRemaining);

			CleanUpWorkFiles();
		}

        /// <summary>
        /// Called after zipping and again when the form closes, so it must cope with a folder that
        /// is already empty; each failed delete is ignored on its own.
        /// </summary>
        void CleanUpWorkFiles()
        {
			// delete all files from workfolder!
            string[] fileList = System.IO.Directory.GetFiles(Global.ApplicationDataFolderTemp);
            for (int curFile = fileList.GetLowerBound(0); curFile <= fileList.GetUpperBound(0); curFile++)
            {
                try
                {
					if(!ivKeepWorkFiles) 			System.IO.File.Delete(fileList[curFile]);
                }
                catch
                {
                }
            }
			// The work folder itself is removed only when Global.WorkFolderCreated is set.
			if (Global.WorkFolderCreated) Global.RemoveWorkFolder();
		}

		/// <summary>
		/// Builds the path as export folder, optional admin number with a dash, admin name, and the
		/// period without slashes in brackets: admin 001, name Demo, period 01/12 gives
		/// "001-Demo(0112).czp", or ".czq" when the password box is checked.
		/// </summary>
		string GetZipFileName()
		{
			string str = Global.Exportfolder + "\\";
			if (this.lblAdminNr.Text != "")
				str  = str + this.lblAdminNr.Text.Trim() + "-";
			if(chkPassword.Checked == true)
				str = str + this.lblAdminName.Text.Trim() + "(" + this.lblPeriod.Text.Replace("/","").Trim() + ").czq";
			else
				str = str + this.lblAdminName.Text.Trim() + "(" + this.lblPeriod.Text.Replace("/","").Trim() + ").czp";
			return str;
		}

		/// <summary>
		/// Warns before mailing a large archive, then hands ZipFile to SendMail with a caption and
		/// body built from the customer, administration, period and product version.
		/// </summary>
		private void cmdMail_Click(object sender, System.EventArgs e)
		{
			//Check whether file size is larger than 3 MB
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(ZipFile);
			Int64 FileLength = fileInfo.Length;
			double FileSizeKB;

			// Size in KB, rounded up by adding 0.5 before Math.Round: 3,100,000 bytes gives
			// 3,027.34 KB, then 3,027.84, which rounds to 3,028 and so triggers the question.
			FileSizeKB = Double.Parse(FileLength.ToString()) / 1024D;
			FileSizeKB = System.Math.Round(FileSizeKB + 0.5);

			if (FileSizeKB > 3000)
			{
				string Msg = Global.TL("10177",new String[] {FileSizeKB.ToString()});
				if (Global.MsgBox(Msg, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Cancel)
					return;
			}
			//Send mail

			string Caption = Global.TL("ClientConnector {0} ({1})", new String[] {Global.CustomerName.Trim(),Global.CustomerNr.Trim()});

			string Msg2 = Global.TL("10023",new String[] 
							{Global.CustomerName.Trim()
							,Global.CustomerNr.Trim()
							,this.lblAdminName.Text
							,this.lblAdminNr.Text
							,this.lblPeriod.Text
							,System.Windows.Forms.Application.ProductVersion});
			SendMail.SendMail SendMail = new SendMail.SendMail();
			string MailTo = "";
			// With no configured recipient, MailTo stays empty; otherwise it gets the SMTP:
			// prefix.
			if (Global.MailTo != "")
				MailTo = "SMTP:" + Global.MailTo;
			// A nonzero result from SendMailWithAttachment is treated as cancelled and reported
			// with message 10024.
			if (SendMail.SendMailWithAttachment(MailTo, Caption, Msg2, ZipFile) != 0)
				Global.MsgBox("10024");	// Cancelled

		}

        /// <summary>
        /// Process.Start on a directory path opens it in the shell; any failure is shown in an
        /// error box instead of being thrown.
        /// </summary>
        private void cmdOpenFolder_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(System.IO.Path.GetDirectoryName(ZipFile));
            }
            catch (Exception Err)
            {
                MessageBox.Show(Err.Message, @"Can't open the folder!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

		#region Form events

		/// <summary>
		/// Closing the form runs the same temp-folder cleanup as a finished export, so work files
		/// do not outlive the form unless ivKeepWorkFiles is set.
		/// </summary>
		private void frmConnector_Closed(object sender, System.EventArgs e)
		{
			CleanUpWorkFiles();
		}	

		/// <summary>
		/// Index 0 is ignored; a different language is saved at once, and message 10025 is shown
		/// only when the code actually changed.
		/// </summary>
		private void cmbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this.cmbLanguage.SelectedIndex == 0)
				return;

			DataRowView dr = (DataRowView)this.cmbLanguage.SelectedItem;
			if(Global.Language != dr["LanguageCode"].ToString())
			{
				Global.Language = dr["LanguageCode"].ToString();
				Global.SaveSettings();
				Global.MsgBox("10025");
			}
		}

        /// <summary>
        /// Looks for the help file in the current language and falls back to the English one; if
        /// neither exists, message 10026 names the missing file.
        /// </summary>
        private void cmdHelp_Click(object sender, System.EventArgs e)
        {
            string HelpFile = System.Windows.Forms.Application.StartupPath + @"\HELP\ClientConnector_" + Global.Language + @".chm";
            int CallingScreen;

            // File.Exists is checked first because ShowHelp is not given a chance to fail on a
            // missing file here.
            if (System.IO.File.Exists(HelpFile) == false)
            {
                HelpFile = System.Windows.Forms.Application.StartupPath + @"\HELP\ClientConnector_EN.chm";
                if (System.IO.File.Exists(HelpFile) == false)
                {
                    Global.MsgBox("10026", new string[] { HelpFile });
                    return;
                }
            }

            // With a plug chosen, the topic number is PlugDocId × 100 plus 2 on the check tab or 1
            // elsewhere: PlugDocId 12 on the check tab opens "1202.htm". Without a plug, topic
            // "1.htm" opens.
            if (Global.PlugId > 0)
            {
                if (tabControl1.SelectedTab == tpCheck)
                {
                    CallingScreen = Global.PlugDocId * 100 + 2;
                }
                else
                {
                    CallingScreen = Global.PlugDocId * 100 + 1;
                }
                try
                {
                    System.Windows.Forms.Help.ShowHelp(
                                  this,
                                  HelpFile,
                                  HelpNavigator.Topic,
                                  CallingScreen.ToString() + @".htm");
                }
                catch
                {
                    Global.MsgBox("10027", new string[] { HelpFile });
                }
            }
            else
            { 
                try
                {
                    System.Windows.Forms.Help.ShowHelp(
                                  this,
                                  HelpFile,
                                  HelpNavigator.Topic,
                                  @"1.htm");
                }
                catch
                {
                    Global.MsgBox("10027", new string[] { HelpFile });
                }
            }
        }

		/// <summary>
		/// F1 opens help; Alt+F1 shows the topic page name the help would use, computed the same
		/// way as in cmdHelp_Click.
		/// </summary>
		private void frmConnector_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(!e.Alt && e.KeyCode == Keys.F1)
			{
				cmdHelp_Click(sender, new EventArgs());
			}
			if(e.Alt && e.KeyCode == Keys.F1)
			{
				int CallingScreen;
				if (tabControl1.SelectedTab == tpCheck)
					{
					CallingScreen = Global.PlugDocId * 100 + 2;
					}
				else
					{
					CallingScreen = Global.PlugDocId * 100 + 1;
					}
				Global.MsgBox(Global.TL("Aanroep scherm is:") + CallingScreen.ToString() + ".htm");
			}
		}
        #endregion Form events

        #region SmartGrid events
        /// <summary>
        /// Builds one BeginsWith condition for each column whose filter-row cell has a value, and
        /// applies the combined set to the root table; columns left empty add nothing.
        /// </summary>
        private void smgAdmin_ApplyingFilter(object sender, System.ComponentModel.CancelEventArgs e)
		{
			GridEXFilterCondition FilterSet = new GridEXFilterCondition();
			foreach (GridEXColumn Col in this.smgAdmin.RootTable.Columns)
			{
				if (this.smgAdmin.FilterRow.Cells[Col].Value != null)
				{
					GridEXFilterCondition FilterCondition = new GridEXFilterCondition();
					FilterCondition.Column = Col;
					FilterCondition.ConditionOperator = Janus.Windows.GridEX.ConditionOperator.BeginsWith;
					FilterCondition.Value1 = this.smgAdmin.FilterRow.Cells[Col].Value;
					FilterSet.AddCondition(FilterCondition);
				}
			}
			this.smgAdmin.RootTable.ApplyFilter(FilterSet);
		}

		/// <summary>
		/// With no valid row selected, the Enter key does nothing; otherwise it moves to the next
		/// cell.
		/// </summary>
		private void smgAdmin_SelectionChanged(object sender, System.EventArgs e)
		{
			if(this.smgAdmin.Row < 0)
			{
				this.smgAdmin.EnterKeyBehavior = EnterKeyBehavior.None;
				return;
			}
			this.smgAdmin.EnterKeyBehavior = EnterKeyBehavior.NextCell;
		}
		#endregion SmartGrid events

		#region TabControl and Frame Controls

		/// <summary>
		/// The chosen folder becomes the work folder only when the dialog returns OK, and
		/// ShowExportSettings is called to redisplay the export settings.
		/// </summary>
		private void cmdSelectTempFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog FolderDialog = new FolderBrowserDialog();
			FolderDialog.ShowNewFolderButton = true;
			FolderDialog.Description = Global.TL("10185");
			FolderDialog.SelectedPath = Global.WorkfileFolder;
			if(FolderDialog.ShowDialog() == DialogResult.OK)
			{
				Global.WorkfileFolder = FolderDialog.SelectedPath;
				ShowExportSettings();
			}
		}

		private void lblExportFolder_Click(object sender, System.EventArgs e)
		{
		}
		#endregion TabControl and Frame Controls

		// Check wether the application is already running
		private bool AppIsAlreadyRunning()
		{
			// Another process counts only if it has the same process name, a different Id and the
			// same main module path, compared case-insensitively.
			Process current = Process.GetCurrentProcess();
			foreach (Process process in Process.GetProcessesByName(current.ProcessName))
			{
				if ((process.Id != current.Id) 
					&& (process.MainModule.FileName.ToLower().Equals(current.MainModule.FileName.ToLower()))) 
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Checking shows the password and retype boxes; unchecking hides them and clears both, so
        /// no old password is left for EncodeFile to pick up.
        /// </summary>
        private void chkPassword_CheckedChanged(object sender, EventArgs e)
        {
			if(chkPassword.Checked == true)
			{
				// bWarning is set on the first check, so message 10198 is shown only as long as
				// bWarning is still false.
				if (bWarning == false)
				{
					bWarning = true;
					Global.MsgBox("10198");
				}
				txtPassword1.Visible = true;
				txtPassword2.Visible = true;
				lblRetype.Visible = true;
				txtPassword1.Focus();
			}
			else
			{
				txtPassword1.Visible = false;
				txtPassword2.Visible = false;
				lblRetype.Visible = false;
				txtPassword1.Text = "";
				txtPassword2.Text = "";
			}
        }
    }
}
