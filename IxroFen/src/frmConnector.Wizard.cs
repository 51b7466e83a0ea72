using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace IxroFen
{
	/// <summary>
	/// The wizard: the handlers the designer wires, and the order of the steps per plug.
	/// </summary>
	public partial class frmConnector : System.Windows.Forms.Form
	{
		/// <summary>
		/// True once SetCurrentPlug has accepted a plug; Welcome cannot be left without it.
		/// </summary>
		private bool PlugIsChosen = false;

		#region Wizard steps

		/// <summary>
		/// The step after Step. From Welcome the audit-file plugs go to the Auditfile step, King to
		/// its own step and all other plugs to the administrations; each of those leads to Check,
		/// and Check to the export.
		/// </summary>
		internal static enmWizardSteps NextStep(Plug.Plugs CurrentPlug, enmWizardSteps Step)
		{
			switch (Step)
			{
				case enmWizardSteps.StepWelcome:
					switch (CurrentPlug)
					{
						case Plug.Plugs.Plug7AuditFileXML:
						case Plug.Plugs.Plug10AuditFileASCII:
						case Plug.Plugs.Plug35AuditFileXML:
						case Plug.Plugs.Plug37AuditFileXML30:
							return enmWizardSteps.StepAuditfile;
						case Plug.Plugs.Plug2King:
							return enmWizardSteps.StepKing;
						default:
							return enmWizardSteps.StepAdmin;
					}
				case enmWizardSteps.StepCheck:
				case enmWizardSteps.StepProgress:
					return enmWizardSteps.StepProgress;
				default:
					return enmWizardSteps.StepCheck;
			}
		}

		/// <summary>
		/// The step before Step: Check goes back to the plug's own step, the export to Check and
		/// every other step to Welcome.
		/// </summary>
		internal static enmWizardSteps PreviousStep(Plug.Plugs CurrentPlug, enmWizardSteps Step)
		{
			switch (Step)
			{
				case enmWizardSteps.StepCheck:
					return NextStep(CurrentPlug, enmWizardSteps.StepWelcome);
				case enmWizardSteps.StepProgress:
					return enmWizardSteps.StepCheck;
				default:
					return enmWizardSteps.StepWelcome;
			}
		}

		private enmWizardSteps CurrentStep
		{
			get
			{
				return GetWizardStepFromTabpageTag(this.tabControl1.SelectedTab.Tag);
			}
		}

		/// <summary>
		/// Shows only the page of Step, sets the buttons for it and fills the page.
		/// </summary>
		private void ShowStep(enmWizardSteps Step)
		{
			TabPage Page = (TabPage)htWizardSteps[Step];
			this.tabControl1.TabPages.Clear();
			this.tabControl1.TabPages.Add(Page);
			this.tabControl1.SelectedTab = Page;
			this.lblStepTitle.Text = Page.Text;

			this.cmdSelectPlug.Visible = (Step == enmWizardSteps.StepWelcome);
			this.cmdSelectFolder.Visible = (Step == enmWizardSteps.StepAdmin) || (Step == enmWizardSteps.StepKing);
			this.cmdPrevious.Enabled = (Step != enmWizardSteps.StepWelcome) && (Step != enmWizardSteps.StepProgress);
			this.cmdNext.Enabled = (Step != enmWizardSteps.StepProgress);

			switch (Step)
			{
				case enmWizardSteps.StepAdmin:
					// Coming back from Check keeps the list and the chosen row.
					if (!SkipInit)
						FillAdministrations();
					break;
				case enmWizardSteps.StepKing:
					if (!SkipInit)
						FillKingFiles();
					break;
				case enmWizardSteps.StepCheck:
					this.txtMailAddress.Text = Global.MailTo;
					this.chkShowRemainingTime.Checked = Global.ShowRemainingTime;
					ShowExportSettings();
					break;
			}
		}

		/// <summary>
		/// The work of leaving Step forwards. False keeps the wizard on Step.
		/// </summary>
		private bool LeaveStep(enmWizardSteps Step)
		{
			switch (Step)
			{
				case enmWizardSteps.StepWelcome:
					if (!PlugIsChosen)
					{
						Global.MsgBox("Please select the financial software first.");
						return false;
					}
					Global.CustomerNr = this.txtCustomerNr.Text.Trim();
					Global.CustomerName = this.txtCompanyName.Text.Trim();
					Global.SaveSettings();
					return true;

				case enmWizardSteps.StepAdmin:
					return LogOnAdministration();

				case enmWizardSteps.StepAuditfile:
					if (this.txtAuditFileName.Text == "")
					{
						Global.MsgBox("Please select an auditfile first.");
						return false;
					}
					this.lblAdminNr.Text = "";
					this.lblAdminName.Text = this.txtAuditFileCompany.Text.Trim();
					SetFinancialYear(this.Plug.GetFinancialYear());
					return true;

				case enmWizardSteps.StepKing:
					return SetKingSettings();

				case enmWizardSteps.StepCheck:
					string Message = CheckExportSettings();
					if (Message != "")
					{
						Global.MsgBox(Message);
						return false;
					}
					Global.MailTo = this.txtMailAddress.Text.Trim();
					Global.ShowRemainingTime = this.chkShowRemainingTime.Checked;
					this.Plug.SetMutationSelectionCriteria(Global.FinancialYearFrom, Global.FinancialYearTill,
						Global.FinancialPeriodFrom, Global.FinancialPeriodTill, Global.StartDate, Global.EndDate);
					return true;

				default:
					return true;
			}
		}

		/// <summary>
		/// What keeps the Check step from starting the export: a password that the retype box does
		/// not repeat, or an export folder that does not exist. "" when the export may start.
		/// </summary>
		internal string CheckExportSettings()
		{
			if (this.chkPassword.Checked && this.txtPassword1.Text != this.txtPassword2.Text)
				return "The password and its retype differ.";
			if (Global.Exportfolder == "" || !Directory.Exists(Global.Exportfolder))
				return "Please select an existing export folder.";
			return "";
		}

		private void SetFinancialYear(int Year)
		{
			Global.FinancialYearFrom = Year;
			Global.FinancialYearTill = Year;
		}

		#endregion Wizard steps

		#region Wizard pages

		/// <summary>
		/// Selects the plug by its Id. A plug that cannot be set leaves the wizard on Welcome.
		/// </summary>
		internal bool SelectPlug(int Id)
		{
			PlugIsChosen = false;
			try
			{
				PlugIsChosen = this.Plug.SetCurrentPlug(Id);
			}
			catch (System.Exception ex)
			{
				Global.LogFileWrite("SetCurrentPlug " + Id.ToString() + ": " + ex.Message);
			}
			this.txtAuditFileName.Text = "";
			this.lblAdminNr.Text = "";
			this.lblAdminName.Text = "";
			ShowTitleInTitleBar();
			return PlugIsChosen;
		}

		private void FillAdministrations()
		{
			this.Plug.GetAdministrations();
			this.smgAdmin.SetDataSource(this.Plug.dtAdmins);
			// A connector that knows no year yet (0) gets a list around the current year.
			int Year = this.Plug.GetFinancialYear();
			FillFinancialYears(this.cmbFinancialYear, Year > 0 ? Year : DateTime.Now.Year);
		}

		private static void FillFinancialYears(ComboBox cmb, int Year)
		{
			cmb.Items.Clear();
			for (int y = Year - 5; y <= Year + 1; y++)
				cmb.Items.Add(y);
			cmb.SelectedItem = Year;
		}

		/// <summary>
		/// A column of the chosen administration row; "" when the connector has no such column.
		/// </summary>
		private string AdminValue(string Column)
		{
			if (!this.Plug.dtAdmins.Columns.Contains(Column))
				return "";
			object Value = this.smgAdmin.GetValue(Column);
			return (Value == null) ? "" : Value.ToString();
		}

		/// <summary>
		/// Logs on to the chosen administration and takes its number, name and year: the row's own,
		/// else the one chosen in the combo.
		/// </summary>
		private bool LogOnAdministration()
		{
			if (this.Plug.dtAdmins == null || this.Plug.dtAdmins.Rows.Count == 0 || this.smgAdmin.Row < 0)
				return false;
			// A connector whose administrations carry no year gets the year chosen in the combo.
			string Year = AdminValue("FinancialYear");
			if (Year == "" && this.cmbFinancialYear.SelectedItem != null)
				Year = this.cmbFinancialYear.SelectedItem.ToString();
			if (!this.Plug.LogOn(AdminValue("dbserver"), AdminValue("dbname"), Year, AdminValue("SpareArea")))
				return false;
			this.lblAdminNr.Text = this.Plug.dtAdmins.Columns.Contains("AdminNr") ? AdminValue("AdminNr") : AdminValue("dbname");
			this.lblAdminName.Text = AdminValue("name");
			int FinancialYear;
			if (int.TryParse(Year, out FinancialYear))
				SetFinancialYear(FinancialYear);
			return true;
		}

		private void FillKingFiles()
		{
			ArrayList Files = new ArrayList();
			if (Global.Kingfolder != "" && Directory.Exists(Global.Kingfolder))
			{
				foreach (string FilePath in Directory.GetFiles(Global.Kingfolder))
				{
					string Name = Path.GetFileName(FilePath);
					if (Name.ToLower() != "schema.ini")
						Files.Add(Name);
				}
			}
			Files.Sort();
			foreach (ComboBox cmb in new ComboBox[] { cmbKingJournalFile, cmbKingLedgerFile, cmbKingMutationFile, cmbKingVATcodeFile })
			{
				cmb.Items.Clear();
				cmb.Items.AddRange(Files.ToArray());
			}
			FillFinancialYears(this.cmbKingFinancialYear, DateTime.Now.Year);
			if (this.cmbKingFirstPeriod.SelectedIndex < 0)
				this.cmbKingFirstPeriod.SelectedIndex = 0;
		}

		private bool SetKingSettings()
		{
			if (cmbKingJournalFile.Text == "" || cmbKingLedgerFile.Text == "" || cmbKingMutationFile.Text == "" || cmbKingVATcodeFile.Text == "")
			{
				Global.MsgBox("Please select the King files first.");
				return false;
			}
			int Year = (int)this.cmbKingFinancialYear.SelectedItem;
			this.Plug.SetKingParameters(Global.Kingfolder,
				(int)this.numKingParagraphDeb.Value, (int)this.numKingParagraphCred.Value,
				(int)this.numKingLedgerDeb.Value, (int)this.numKingLedgerCred.Value,
				Year, this.cmbKingFirstPeriod.SelectedIndex + 1);
			SetKingFiles(this.Plug.dtTables, cmbKingJournalFile.Text, cmbKingLedgerFile.Text, cmbKingMutationFile.Text, cmbKingVATcodeFile.Text);
			this.Plug.GetAdministrations();
			this.lblAdminNr.Text = "";
			this.lblAdminName.Text = this.Plug.dtAdmins.Rows[0]["name"].ToString();
			SetFinancialYear(Year);
			return true;
		}

		/// <summary>
		/// Fills each King table's File: journals, ledger scheme and VAT codes from their own
		/// files, LedgerMutation as "mutationfile*journalfile" as King.GetRows reads it, and the
		/// other tables from the mutation file.
		/// </summary>
		internal static void SetKingFiles(DataTable dtTables, string JournalFile, string LedgerFile, string MutationFile, string VATcodeFile)
		{
			foreach (DataRow dr in dtTables.Rows)
			{
				switch ((Plug.Tables)int.Parse(dr["Key"].ToString()))
				{
					case Plug.Tables.Journal:
						dr["File"] = JournalFile;
						break;
					case Plug.Tables.Ledger:
						dr["File"] = LedgerFile;
						break;
					case Plug.Tables.VATcode:
						dr["File"] = VATcodeFile;
						break;
					case Plug.Tables.LedgerMutation:
						dr["File"] = MutationFile + "*" + JournalFile;
						break;
					default:
						dr["File"] = MutationFile;
						break;
				}
			}
		}

		/// <summary>
		/// Reads the chosen audit file into the plug and shows its header.
		/// </summary>
		internal bool SetAuditFile(string FileName)
		{
			this.txtAuditFileName.Text = "";
			this.txtAuditFileCompany.Text = "";
			this.txtAuditFileFinancialYear.Text = "";
			this.txtAuditFileSoftware.Text = "";
			this.txtAuditFileCreated.Text = "";
			this.txtAuditFileVersion.Text = "";
			if (!this.Plug.SetAuditFileName(FileName))
				return false;
			this.txtAuditFileName.Text = FileName;

			if (this.Plug.CurrentPlug == Plug.Plugs.Plug35AuditFileXML || this.Plug.CurrentPlug == Plug.Plugs.Plug37AuditFileXML30)
			{
				AuditfileInfo = this.Plug.GetAuditFileHeaderInfo2();
				this.txtAuditFileCompany.Text = AuditfileInfo.CompanyName;
				this.txtAuditFileFinancialYear.Text = AuditfileInfo.FiscalYear;
				this.txtAuditFileSoftware.Text = (AuditfileInfo.ProductID + " " + AuditfileInfo.ProductVersion).Trim();
				this.txtAuditFileCreated.Text = AuditfileInfo.DateCreated;
				this.txtAuditFileVersion.Text = AuditfileInfo.AuditFileVersion;
			}
			else
			{
				DataRow dr = this.Plug.GetAuditFileHeaderInfo();
				this.txtAuditFileCompany.Text = HeaderValue(dr, "companyName");
				this.txtAuditFileFinancialYear.Text = HeaderValue(dr, "fiscalYear");
				this.txtAuditFileSoftware.Text = (HeaderValue(dr, "productID") + " " + HeaderValue(dr, "productVersion")).Trim();
				this.txtAuditFileCreated.Text = HeaderValue(dr, "dateCreated");
				this.txtAuditFileVersion.Text = HeaderValue(dr, "auditfileVersion");
			}
			return true;
		}

		private static string HeaderValue(DataRow dr, string Column)
		{
			if (!dr.Table.Columns.Contains(Column))
				return "";
			return dr[Column].ToString();
		}

		private void ShowExportSettings()
		{
			this.lblPeriod.Text = Global.FinancialYearFrom.ToString() + "/" + Global.FinancialPeriodFrom.ToString().PadLeft(2, '0')
				+ " t/m " + Global.FinancialYearTill.ToString() + "/" + Global.FinancialPeriodTill.ToString().PadLeft(2, '0');
			this.lblOpenPost.Text = Global.OpenAccountsDate.ToShortDateString();
			this.clbExportTables.Items.Clear();
			foreach (DataRow dr in this.Plug.dtTables.Rows)
			{
				this.clbExportTables.Items.Add(dr["Name"].ToString(), (bool)dr["Export"]);
			}
			this.lblWorkfile.Text = Global.WorkfileFolder;
			this.lblExportFolder.Text = Global.Exportfolder;
		}

		private void FillLanguages()
		{
			DataTable dtLanguages = new DataTable();
			dtLanguages.Columns.Add("LanguageCode");
			// Entry 0 is no choice.
			dtLanguages.Rows.Add(new object[] { "" });
			DataSet ds = new DataSet();
			ds.ReadXml(Application.StartupPath + @"\Translations-connector.xml");
			foreach (DataColumn dc in ds.Tables[0].Columns)
			{
				if (dc.ColumnName != "KEY")
					dtLanguages.Rows.Add(new object[] { dc.ColumnName });
			}
			this.cmbLanguage.DisplayMember = "LanguageCode";
			this.cmbLanguage.DataSource = dtLanguages;
			for (int i = 1; i < dtLanguages.Rows.Count; i++)
			{
				if (dtLanguages.Rows[i]["LanguageCode"].ToString() == Global.Language)
					this.cmbLanguage.SelectedIndex = i;
			}
			this.cmbLanguage.Enabled = AllowLanguageChange;
		}

		#endregion Wizard pages

		#region Wizard events

		private void frmConnector_Load(object sender, System.EventArgs e)
		{
			this.Plug = new Plug(this.lblProgress, this.lblTimeRemaining, this.smgProgress, this.pbrExport);
			Global.TranslateControls(this);

			this.lblVersion.Text = this.lblVersion.Text.Trim() + " " + Application.ProductVersion;
			// The web site comes from the translations; without one the link stays hidden.
			this.lblWebSite.Text = Global.TL("WebSite");
			this.lblWebSite.Visible = (this.lblWebSite.Text != "WebSite");
			this.txtCustomerNr.Text = Global.CustomerNr;
			this.txtCompanyName.Text = Global.CustomerName;
			this.lblAdminNr.Text = "";
			this.lblAdminName.Text = "";
			FillLanguages();

			AllTabPages = new TabPage[this.tabControl1.TabPages.Count];
			htWizardSteps = new Hashtable();
			for (int i = 0; i < AllTabPages.Length; i++)
			{
				AllTabPages[i] = this.tabControl1.TabPages[i];
				htWizardSteps[GetWizardStepFromTabpageTag(AllTabPages[i].Tag)] = AllTabPages[i];
			}

			if (Global.PlugId > 0 && this.Plug.dtPlugs != null)
				SelectPlug(Global.PlugId);
			ShowTitleInTitleBar();
			ShowStep(enmWizardSteps.StepWelcome);
		}

		private void cmdPlug_Click(object sender, System.EventArgs e)
		{
			if (this.Plug.dtPlugs == null)
				return;
			frmSelectPlug f = new frmSelectPlug(this.Plug.dtPlugs);
			if (f.ShowDialog() == DialogResult.OK)
				SelectPlug(Global.PlugId);
		}

		private void cmdSelectFolder_Click(object sender, System.EventArgs e)
		{
			this.Plug.SetDatabaseLocation();
			if (CurrentStep == enmWizardSteps.StepKing)
				FillKingFiles();
			else
				FillAdministrations();
		}

		private void cmdNext_Click(object sender, System.EventArgs e)
		{
			enmWizardSteps Step = CurrentStep;
			if (!LeaveStep(Step))
				return;
			Step = NextStep(this.Plug.CurrentPlug, Step);
			ShowStep(Step);
			if (Step == enmWizardSteps.StepProgress)
				ExportStart();
		}

		private void cmdPrevious_Click(object sender, System.EventArgs e)
		{
			SkipInit = true;
			ShowStep(PreviousStep(this.Plug.CurrentPlug, CurrentStep));
			SkipInit = false;
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			// During the export the loop stops at the next row; otherwise the wizard closes.
			if (ExportIsRunning)
			{
				ExportIsCanceled = true;
				return;
			}
			this.Close();
		}

		private void cmdBrowseFile_Click(object sender, System.EventArgs e)
		{
			this.openFileDialog1.Filter = "Auditfile|*.xml;*.xaf;*.txt|*.*|*.*";
			this.openFileDialog1.CheckFileExists = true;
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
				SetAuditFile(this.openFileDialog1.FileName);
		}

		private void cmdSelectPeriod_Click(object sender, System.EventArgs e)
		{
			frmSelectPeriod f = new frmSelectPeriod();
			if (f.ShowDialog() == DialogResult.OK)
				ShowExportSettings();
		}

		private void cmdSelectExportTables_Click(object sender, System.EventArgs e)
		{
			frmSelectExportTables f = new frmSelectExportTables(this.Plug);
			if (f.ShowDialog() == DialogResult.OK)
				ShowExportSettings();
		}

		private void cmdSelectOutput_Click(object sender, System.EventArgs e)
		{
			string Folder = Global.BrowseForFolder(this.lblNewFolder.Text, Global.Exportfolder);
			// "" means cancelled or unchanged.
			if (Folder != "")
			{
				Global.Exportfolder = Folder;
				ShowExportSettings();
			}
		}

		private void lblWebSite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(this.lblWebSite.Text);
			}
			catch
			{
			}
		}

		#endregion Wizard events
	}
}
