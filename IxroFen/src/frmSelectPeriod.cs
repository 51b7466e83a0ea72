/*
 * Lets the user pick a year range, a period range and a check date, all seeded from Global when
 * the form loads. OK unboxes the four selections into Global and stores the date only when it
 * changed. Cancel closes through its DialogResult and writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxroFen
{
	/// <summary>
	/// Lets the user choose the years and periods to export and the check date of the open items.
	/// OK writes them to the Global header properties.
	/// </summary>
	public class frmSelectPeriod : IxroFen.frmForm
	{
		private System.Windows.Forms.Label lblYear;
		private System.Windows.Forms.Label lblPeriod;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.Label lblTill;
		private System.Windows.Forms.Label lblOpenAccounts;
		private System.Windows.Forms.ComboBox cmbYearFrom;
		private System.Windows.Forms.ComboBox cmbYearTill;
		private System.Windows.Forms.ComboBox cmbPeriodFrom;
		private System.Windows.Forms.ComboBox cmbPeriodTill;
		private System.Windows.Forms.DateTimePicker dtpOpenAccounts;
		/// <summary>
		/// Has no DialogResult of its own, so its click handler runs and writes Global before the
		/// form closes.
		/// </summary>
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;

		public frmSelectPeriod()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblYear = new System.Windows.Forms.Label();
			this.lblPeriod = new System.Windows.Forms.Label();
			this.lblFrom = new System.Windows.Forms.Label();
			this.lblTill = new System.Windows.Forms.Label();
			this.lblOpenAccounts = new System.Windows.Forms.Label();
			this.cmbYearFrom = new System.Windows.Forms.ComboBox();
			this.cmbYearTill = new System.Windows.Forms.ComboBox();
			this.cmbPeriodFrom = new System.Windows.Forms.ComboBox();
			this.cmbPeriodTill = new System.Windows.Forms.ComboBox();
			this.dtpOpenAccounts = new System.Windows.Forms.DateTimePicker();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cmdCancel);
			this.panel1.Controls.Add(this.cmdOK);
			this.panel1.Size = new System.Drawing.Size(292, 48);
			// 
			// lblFrom, lblTill
			// 
			this.lblFrom.Location = new System.Drawing.Point(100, 8);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(80, 16);
			this.lblFrom.Text = "From";
			this.lblTill.Location = new System.Drawing.Point(190, 8);
			this.lblTill.Name = "lblTill";
			this.lblTill.Size = new System.Drawing.Size(80, 16);
			this.lblTill.Text = "Till";
			// 
			// lblYear, cmbYearFrom, cmbYearTill
			// 
			this.lblYear.Location = new System.Drawing.Point(8, 30);
			this.lblYear.Name = "lblYear";
			this.lblYear.Size = new System.Drawing.Size(90, 16);
			this.lblYear.Text = "Financial year";
			this.cmbYearFrom.Location = new System.Drawing.Point(100, 28);
			this.cmbYearFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbYearFrom.Name = "cmbYearFrom";
			this.cmbYearFrom.Size = new System.Drawing.Size(80, 20);
			this.cmbYearFrom.TabIndex = 1;
			this.cmbYearTill.Location = new System.Drawing.Point(190, 28);
			this.cmbYearTill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbYearTill.Name = "cmbYearTill";
			this.cmbYearTill.Size = new System.Drawing.Size(80, 20);
			this.cmbYearTill.TabIndex = 2;
			// 
			// lblPeriod, cmbPeriodFrom, cmbPeriodTill
			// 
			this.lblPeriod.Location = new System.Drawing.Point(8, 58);
			this.lblPeriod.Name = "lblPeriod";
			this.lblPeriod.Size = new System.Drawing.Size(90, 16);
			this.lblPeriod.Text = "Period";
			this.cmbPeriodFrom.Location = new System.Drawing.Point(100, 56);
			this.cmbPeriodFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPeriodFrom.Name = "cmbPeriodFrom";
			this.cmbPeriodFrom.Size = new System.Drawing.Size(80, 20);
			this.cmbPeriodFrom.TabIndex = 3;
			this.cmbPeriodTill.Location = new System.Drawing.Point(190, 56);
			this.cmbPeriodTill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbPeriodTill.Name = "cmbPeriodTill";
			this.cmbPeriodTill.Size = new System.Drawing.Size(80, 20);
			this.cmbPeriodTill.TabIndex = 4;
			// 
			// lblOpenAccounts, dtpOpenAccounts
			// 
			this.lblOpenAccounts.Location = new System.Drawing.Point(8, 92);
			this.lblOpenAccounts.Name = "lblOpenAccounts";
			this.lblOpenAccounts.Size = new System.Drawing.Size(90, 16);
			this.lblOpenAccounts.Text = "Check date AR/AP";
			this.dtpOpenAccounts.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpOpenAccounts.Location = new System.Drawing.Point(100, 90);
			this.dtpOpenAccounts.Name = "dtpOpenAccounts";
			this.dtpOpenAccounts.Size = new System.Drawing.Size(170, 20);
			this.dtpOpenAccounts.TabIndex = 5;
			// 
			// cmdOK
			// 
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(8, 8);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(96, 34);
			this.cmdOK.TabIndex = 6;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(112, 8);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 34);
			this.cmdCancel.TabIndex = 7;
			this.cmdCancel.Text = "Cancel";
			// 
			// frmSelectPeriod
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(292, 176);
			this.Controls.Add(this.lblFrom);
			this.Controls.Add(this.lblTill);
			this.Controls.Add(this.lblYear);
			this.Controls.Add(this.cmbYearFrom);
			this.Controls.Add(this.cmbYearTill);
			this.Controls.Add(this.lblPeriod);
			this.Controls.Add(this.cmbPeriodFrom);
			this.Controls.Add(this.cmbPeriodTill);
			this.Controls.Add(this.lblOpenAccounts);
			this.Controls.Add(this.dtpOpenAccounts);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmSelectPeriod";
			this.Text = "Period";
			this.Load += new System.EventHandler(this.frmSelectPeriod_Load);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void frmSelectPeriod_Load(object sender, System.EventArgs e)
		{
			// Years run from five before the first year to one after the last; with from equal to
			// till, each list holds seven years.
			for (int y = Global.FinancialYearFrom - 5; y <= Global.FinancialYearTill + 1; y++)
			{
				this.cmbYearFrom.Items.Add(y);
				this.cmbYearTill.Items.Add(y);
			}
			// Periods 0 through 53, so each list has 54 entries.
			for (int p = 0; p <= 53; p++)
			{
				this.cmbPeriodFrom.Items.Add(p);
				this.cmbPeriodTill.Items.Add(p);
			}
			// The selection is found by value among the boxed ints added above.
			this.cmbYearFrom.SelectedItem = Global.FinancialYearFrom;
			this.cmbYearTill.SelectedItem = Global.FinancialYearTill;
			this.cmbPeriodFrom.SelectedItem = Global.FinancialPeriodFrom;
			this.cmbPeriodTill.SelectedItem = Global.FinancialPeriodTill;
			this.dtpOpenAccounts.Value = Global.OpenAccountsDate.Date;
			Global.TranslateControls(this);
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// An unchanged date is not stored, so it keeps following the period till.
			DateTime OpenAccountsDate = Global.OpenAccountsDate.Date;
			// Unboxes the int items added in Load.
			Global.FinancialYearFrom = (int)this.cmbYearFrom.SelectedItem;
			Global.FinancialYearTill = (int)this.cmbYearTill.SelectedItem;
			Global.FinancialPeriodFrom = (int)this.cmbPeriodFrom.SelectedItem;
			Global.FinancialPeriodTill = (int)this.cmbPeriodTill.SelectedItem;
			// Compares dates only, so the time of day never counts as a change.
			if (this.dtpOpenAccounts.Value.Date != OpenAccountsDate)
				Global.OpenAccountsDate = this.dtpOpenAccounts.Value.Date;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
