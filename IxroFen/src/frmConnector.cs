/*
 * Main wizard form for the connector. Its constructor first reads command-line switches: one keeps
 * work files, and another fixes the UI language and blocks later language changes. It then sets a
 * default work-file folder if none is set, and only then builds the controls. Dispose releases the
 * designer's component container. Two native Win32 functions are declared for raising a window and
 * reading memory status.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using Invoke;

using SAP.Connector;

using System.Resources;

using U4_AccountAnalyser;
using SendMail;

namespace IxroFen
{
	public partial class frmConnector : System.Windows.Forms.Form
	{
		/// <summary>
		/// Native call that brings the window with the given handle to the foreground.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// The native function fills the caller's struct in place, which is why it takes it by ref;
		/// the struct layout must match what kernel32 expects.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		public static extern void GlobalMemoryStatus(ref frmConnector.MEMORY_INFO meminfo);

		#region Windows Code
		/// <summary>
		/// A struct of the type GlobalMemoryStatus fills, kept on the form so it can be passed by
		/// ref.
		/// </summary>
		public frmConnector.MEMORY_INFO objmemInfo;
		private System.Collections.Hashtable htWizardSteps;
		private System.Windows.Forms.TabPage[] AllTabPages;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button cmdPrevious;
		private System.Windows.Forms.Button cmdNext;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Label lblTimeRemaining;
		private smGrid smgProgress;
		private System.Windows.Forms.Panel pnlStep6Progress;

		private System.IO.StreamWriter sw;

		private Plug Plug;

		private System.Data.DataTable dtProgress;
		private System.Windows.Forms.ProgressBar pbrExport;
		private System.Windows.Forms.Label lblMutationFile;
		private System.Windows.Forms.Label lblLedgerFile;
		private System.Windows.Forms.Label lblJournalFile;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Panel pnlStep3_2King;
		private System.Windows.Forms.GroupBox gbKingLedger;
		private System.Windows.Forms.GroupBox gbKingParagraph;
		private System.Windows.Forms.NumericUpDown numKingLedgerCred;
		private System.Windows.Forms.NumericUpDown numKingLedgerDeb;
		private System.Windows.Forms.NumericUpDown numKingParagraphCred;
		private System.Windows.Forms.NumericUpDown numKingParagraphDeb;
		private System.Windows.Forms.ComboBox cmbKingMutationFile;
		private System.Windows.Forms.ComboBox cmbKingLedgerFile;
		private System.Windows.Forms.ComboBox cmbKingJournalFile;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.ComboBox cmbKingFinancialYear;
		private System.Windows.Forms.ComboBox cmbKingFirstPeriod;
		private System.Windows.Forms.GroupBox gbKingFinancialYearAndPeriod;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.ComboBox cmbKingVATcodeFile;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel pnlStep2_1AuditfileXML;
		private System.Windows.Forms.Label label3;
		private OpenFileDialog openFileDialog1;
		private GroupBox groupBox1;
		private Label label4;
		private Label label19;
		private Label label24;
		private Label label25;
		private Label label26;
		private TextBox txtAuditFileVersion;
		private GroupBox groupBox2;
		private smGrid smgAdmin;
		private TabControl tabControl1;
		private TabPage tpAdministration;
		private TabPage tpCheck;
		private TabPage tpProgress;
		private TabPage tpKingSettings;
		private Button cmdSelectPlug;
		private Button cmdSelectFolder;
		private Label label2;
		private Label label9;
		private Label label10;
		private Panel panel3;
		private Label lblStepTitle;
		private Label lblNewFolder;
		private TabPage tpWelcome;
		private Label lblProgress;
		private LinkLabel lblWebSite;
		private Label lblVersion;
		private Panel panel4;
		private Label lblTop;
		private Label label1;
		private Label lblMail;
		private TextBox txtMailAddress;
		private Button cmdSelectOutputFolder;
		private GroupBox groupBox5;
		private GroupBox gbAdministration;
		private Label label7;
		private Button cmdSelectExportTables;
		private CheckedListBox clbExportTables;
		private Button cmdMail;
		private Button cmdOpenFolder;
		private GroupBox groupBox4;
		private TextBox txtCustomerNr;
		private Label label6;
		private TextBox txtCompanyName;
		private Label label5;
		private ComboBox cmbFinancialYear;
		private Label lblFinancialYear;
		private Label lblExportFolder;
		private Label lblBrokenFinancialYear;
		private TabPage tpAuditfile;
		private System.ComponentModel.IContainer components;
		private GroupBox groupBox3;
		private Label lblBeginBalans;
		private Label lblOpenPost;
		private Label lblBeginBalansCaption;
		private Label lblOpenpostCaption;
		private Label lblPeriodCaption;
		private Label lblPeriod;
		private Button cmdSelectPeriod;
		private CheckBox chkShowRemainingTime;
		private ComboBox cmbLanguage;
		private Button cmdHelp;
		private ImageList imageList1;
		private Label lblAdminName;
		private Label lblAdminNr;
		private Label lblWelcome;
		private PictureBox pctExcl;

		private bool bWarning = false;
		/// <summary>
		/// Cleared by the constructor when a usable language= argument is given, so that
		/// command-line choice stays locked.
		/// </summary>
		private bool AllowLanguageChange = true;
		private bool SkipInit = false;

		/// <summary>
		/// Both export flags start false, so a new form begins with no export running or cancelled.
		/// </summary>
		private bool ExportIsCanceled = false;
		private bool ExportIsRunning = false;
		/// <summary>
		/// Empty until a zip file name is assigned.
		/// </summary>
		private string ZipFile = "";
		private Label lblNewWorkfile;
		private Label lblWorkfile;
		private Button cmdSelectTempFolder;
		private Label label8;
		private System.Data.DataTable dtWizardSteps = new System.Data.DataTable();
		private Label lblAuditfileCreated;
		private Label lblAuditfileSoftware;
		private Label lblAuditfileFinancialYear;
		private Label lblAuditfileCompany;
		private HeaderInfo AuditfileInfo;
		private Button cmdAuditFileBrowseFile;
		private TextBox txtAuditFileName;
		private TextBox txtAuditFileCreated;
		private TextBox txtAuditFileSoftware;
		private TextBox txtAuditFileFinancialYear;
		private TextBox txtAuditFileCompany;
		private CheckBox chkPassword;
		private TextBox txtPassword2;
		private Label lblRetype;
		private TextBox txtPassword1;
		/// <summary>
		/// Set only by a keepworkfiles argument; otherwise work files are not flagged to be kept.
		/// </summary>
		private bool ivKeepWorkFiles = false;

		public frmConnector(string[] pCommandArgs)
		{
			if (pCommandArgs.Length > 0)
			{
				// Every argument is tested against both prefixes, so one argument cannot satisfy
				// both, but two arguments can set both options.
				for (int i = 0; i < pCommandArgs.Length; i++)
				{
					// Lowercasing makes the prefixes case-insensitive. For example, "Language=nl"
					// becomes "language=nl" before matching.
					string lcArg = pCommandArgs[i].ToLower();
					// A prefix test, so any argument beginning with keepworkfiles, such as
					// keepworkfiles=1, turns the option on.
					if (lcArg.StartsWith("keepworkfiles"))
					{
						ivKeepWorkFiles = true;
					}
					if (lcArg.StartsWith("language="))
					{
						// Finds the first '=' and moves one past it. In "language=nl" the '=' is
						// at index 8, so the value starts at 9.
						int lcPos = lcArg.IndexOf("=");
						lcPos++;
						// Guards a bare "language=": with nothing after the '=', the language
						// stays as it was and can still be changed.
						if (lcPos < lcArg.Length)
						{
							// The value is uppercased, so "nl" is stored as "NL".
							Global.Language = lcArg.Substring(lcPos).ToUpper();
							AllowLanguageChange = false;
						}
					}
				}
			}

			// Only an empty folder gets the default; a folder already set in Global is kept. The
			// default is the per-user local application data folder plus
			// \AccountAnalyserConnector.
			if (Global.WorkfileFolder == "")
			{
				Global.WorkfileFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\AccountAnalyserConnector";
			}

			// Runs after the language and work-file folder are settled, so control setup sees
			// those values.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// True only on an explicit Dispose call; on the finalizer path the managed component
			// container is left alone.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
            
			// The base form is disposed in both cases.
			base.Dispose( disposing );
		}
		#endregion
	}
}
