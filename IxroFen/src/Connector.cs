/*
 * Two modal dialogs are defined here. frmSelectDSN gathers ODBC data source names from the machine
 * and user registry lists and from .dsn files in the default folder into one DataTable, tagging
 * each row with Type 0, 1 or 2, and shows only the rows whose Type matches the selected tab. It
 * hands the chosen name back through SelectedDSN. frmSelectExportTables binds its grid to the
 * caller's Plug.dtTables, copies each Export flag into a check box and lists only enabled tables.
 * It can open a preview of the current table, and on OK it writes the check states back into
 * Export.
 */
namespace IxroFen
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Windows.Forms;
    using Microsoft.Win32;

/// <summary>
/// Dialog that lets the user select a DSN
/// </summary>
public class frmSelectDSN : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button cmdCancel;
	private System.Windows.Forms.Button cmdOK;
	private smGrid smgDSN;
	private System.Windows.Forms.Label lblInfotext;
	private System.Windows.Forms.TabControl tabControl1;
	private System.Windows.Forms.TabPage tpSystemDSN;
	private System.Windows.Forms.TabPage tpUserDSN;
	private System.Windows.Forms.TabPage tpFileDSN;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.GroupBox groupBox2;
	private System.ComponentModel.Container components = null;
  // Keep reference to form parameters
	private string InfoText;							// Infomational text for this form
	/// <summary>
	/// Read by the caller after the dialog closes. It is also read in Load to pick the starting tab
	/// and in FilterDSN to move to the matching row. An empty string means there is no current
	/// value.
	/// </summary>
	public string SelectedDSN = "";				// A placeholder for the selected DSN

  /// <summary>
  /// Dialog that lets the user select a DSN
  /// </summary>
	/// <param name="_InfoText">Infomational text for this form</param>
	/// <param name="_CurrentDSN">Current value</param>
  public frmSelectDSN(string _InfoText, string _CurrentDSN)
	{
		InitializeComponent();
		InfoText = _InfoText;
		// Starts as the current value, so on Cancel the caller gets the value it passed in.
		SelectedDSN = _CurrentDSN;
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if(disposing && components != null) components.Dispose();
		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code

	// <summary>
	// Required method for Designer support - do not modify
	// the contents of this method with the code editor.
	// </summary>
	private void InitializeComponent() {
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.smgDSN = new IxroFen.smGrid();
			this.lblInfotext = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpSystemDSN = new System.Windows.Forms.TabPage();
			this.tpUserDSN = new System.Windows.Forms.TabPage();
			this.tpFileDSN = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.smgDSN)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(112, 8);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 27);
			this.cmdCancel.TabIndex = 6;
			this.cmdCancel.Text = "Cancel";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(8, 8);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(96, 27);
			this.cmdOK.TabIndex = 5;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// smgDSN
			// 
			this.smgDSN.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
			this.smgDSN.AllowSorting = true;
			this.smgDSN.AlternatingColors = true;
			this.smgDSN.AlternatingRowFormatStyle.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(234)), ((System.Byte)(251)));
			this.smgDSN.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.smgDSN.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><GroupByBoxInfo /></L" +
				"ocalizableData>";
			this.smgDSN.ColumnAutoResize = true;
			this.smgDSN.ControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgDSN.Cursor = System.Windows.Forms.Cursors.Default;
			this.smgDSN.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgDSN.EmptyRows = true;
			this.smgDSN.FocusCellFormatStyle.BackColor = System.Drawing.Color.Yellow;
			this.smgDSN.FocusStyle = Janus.Windows.GridEX.FocusStyle.ColumnHeader;
			this.smgDSN.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.smgDSN.GridLineStyle = Janus.Windows.GridEX.GridLineStyle.Solid;
			this.smgDSN.GroupMode = Janus.Windows.GridEX.GroupMode.Collapsed;
			this.smgDSN.GroupRowVisualStyle = Janus.Windows.GridEX.GroupRowVisualStyle.Standard;
			this.smgDSN.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgDSN.HideSelection = Janus.Windows.GridEX.HideSelection.Highlight;
			this.smgDSN.Location = new System.Drawing.Point(14, 75);
			this.smgDSN.Name = "smgDSN";
			this.smgDSN.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgDSN.Size = new System.Drawing.Size(431, 317);
			this.smgDSN.TabIndex = 7;
			this.smgDSN.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2003;
			// 
			// lblInfotext
			// 
			this.lblInfotext.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblInfotext.BackColor = System.Drawing.Color.Transparent;
			this.lblInfotext.ForeColor = System.Drawing.Color.Black;
			this.lblInfotext.Location = new System.Drawing.Point(8, 0);
			this.lblInfotext.Name = "lblInfotext";
			this.lblInfotext.Size = new System.Drawing.Size(443, 47);
			this.lblInfotext.TabIndex = 8;
			this.lblInfotext.Text = "label1";
			this.lblInfotext.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tpSystemDSN);
			this.tabControl1.Controls.Add(this.tpUserDSN);
			this.tabControl1.Controls.Add(this.tpFileDSN);
			this.tabControl1.Location = new System.Drawing.Point(6, 53);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(446, 345);
			this.tabControl1.TabIndex = 9;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tpSystemDSN
			// 
			this.tpSystemDSN.BackColor = System.Drawing.Color.Transparent;
			this.tpSystemDSN.Location = new System.Drawing.Point(4, 22);
			this.tpSystemDSN.Name = "tpSystemDSN";
			this.tpSystemDSN.Size = new System.Drawing.Size(438, 319);
			this.tpSystemDSN.TabIndex = 0;
			this.tpSystemDSN.Text = "System DSN";
			// 
			// tpUserDSN
			// 
			this.tpUserDSN.BackColor = System.Drawing.Color.Transparent;
			this.tpUserDSN.Location = new System.Drawing.Point(4, 22);
			this.tpUserDSN.Name = "tpUserDSN";
			this.tpUserDSN.Size = new System.Drawing.Size(438, 319);
			this.tpUserDSN.TabIndex = 1;
			this.tpUserDSN.Text = "UserDSN";
			// 
			// tpFileDSN
			// 
			this.tpFileDSN.BackColor = System.Drawing.Color.Transparent;
			this.tpFileDSN.Location = new System.Drawing.Point(4, 22);
			this.tpFileDSN.Name = "tpFileDSN";
			this.tpFileDSN.Size = new System.Drawing.Size(438, 319);
			this.tpFileDSN.TabIndex = 2;
			this.tpFileDSN.Text = "File DSN";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.cmdOK);
			this.panel1.Controls.Add(this.cmdCancel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 401);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(458, 42);
			this.panel1.TabIndex = 10;
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(51)), ((System.Byte)(153)));
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(458, 2);
			this.groupBox2.TabIndex = 31;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "groupBox2";
			// 
			// frmSelectDSN
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ClientSize = new System.Drawing.Size(458, 443);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblInfotext);
			this.Controls.Add(this.smgDSN);
			this.Controls.Add(this.tabControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectDSN";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please select a DSN";
			this.Load += new System.EventHandler(this.frmSelectDSN_Load);
			((System.ComponentModel.ISupportInitialize)(this.smgDSN)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

	}
	#endregion

  /// <summary>
  /// Grid columns are added before the DataTable is bound, and its column names match the grid's
  /// data members (Name, Driver, Type).
  /// </summary>
  private void frmSelectDSN_Load(object sender, System.EventArgs e)
  {
    // The dialog cannot be resized smaller than its designed size.
    this.MinimumSize = this.Size;
    // Setup the form
    lblInfotext.Text = InfoText;
    smgDSN.GroupByBoxVisible = false;
		smgDSN.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.False;
    Janus.Windows.GridEX.GridEXColumn c;
    c = smgDSN.AddColumn("Name", "Name");
    c = smgDSN.AddColumn("Driver", "Driver");
    // Type stays hidden but must exist, because FilterDSN filters on it.
    c = smgDSN.AddColumn("Type", "Type"); c.Visible = false;
    //
    DataTable dtDSN = new DataTable();
    dtDSN.Columns.Add("Name");
    dtDSN.Columns.Add("Driver");
    dtDSN.Columns.Add("Type");
    // The same variable is reassigned by each of the three registry reads below.
    RegistryKey oDSNkey;
    // Get System DSN
    try
    {
      // If the key is missing, OpenSubKey returns null and the call below throws. The empty catch
      // then leaves this kind of DSN out of the list.
      oDSNkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources");
      string[] DataSource;
      DataSource = oDSNkey.GetValueNames();
      for(int f=DataSource.GetLowerBound(0); f<=DataSource.GetUpperBound(0);f++)
      {
        DataRow oRow = dtDSN.NewRow();
        oRow["Name"]   = DataSource[f];
        // The Driver text is the data stored under each data source name in that registry key.
        oRow["Driver"] = oDSNkey.GetValue(DataSource[f]).ToString();
        oRow["Type"]   = "0";
        dtDSN.Rows.Add(oRow);
      }
      oDSNkey.Close();
    }
    catch {}
    // Get User DSN
    try
    {
      oDSNkey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources");
      string[] DataSource;
      DataSource = oDSNkey.GetValueNames();
      for(int f=DataSource.GetLowerBound(0); f<=DataSource.GetUpperBound(0);f++)
      {
        DataRow oRow = dtDSN.NewRow();
        oRow["Name"]   = DataSource[f];
        oRow["Driver"] = oDSNkey.GetValue(DataSource[f]).ToString();
        oRow["Type"]   = "1";
        dtDSN.Rows.Add(oRow);
      }
      oDSNkey.Close();
    }
    catch {}
    // Get File DSN's
    try
    {
      oDSNkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC File DSN");
      string s_DefaultDSNdir;
      // The registry gives only the folder for file DSNs, and file rows never get a Driver value.
      s_DefaultDSNdir = oDSNkey.GetValue("DefaultDSNDir").ToString();
      oDSNkey.Close();
      string[] FileNames;
      // GetFiles returns full paths, which is why the loop strips the folder. It searches only
      // that folder, not its subfolders.
      FileNames = System.IO.Directory.GetFiles(s_DefaultDSNdir, "*.dsn");
      for(int f=FileNames.GetLowerBound(0); f<=FileNames.GetUpperBound(0);f++)
      {
        DataRow oRow = dtDSN.NewRow();
        string sTemp;
        sTemp = FileNames[f];
        // Strips the folder and the extension, e.g. "C:\DSN\Sales.dsn" becomes "Sales". The
        // "*.dsn" pattern means every name has a dot.
        sTemp = sTemp.Substring(sTemp.LastIndexOf("\\")+1);
        oRow["Name"] = sTemp.Substring(0, sTemp.LastIndexOf("."));
        oRow["Type"] = "2";
        dtDSN.Rows.Add(oRow);
      }
    }
    catch {}
    // Rows are bound before the tab switch below, because that switch raises SelectedIndexChanged
    // and FilterDSN then searches the grid rows for SelectedDSN.
    smgDSN.SetDataSource(dtDSN);
    // With no current value, the tab stays at index 0, the System tab.
    if (SelectedDSN!="")
    {
      foreach(DataRow oRow in dtDSN.Rows)
      {
        if (oRow["Name"].ToString()==SelectedDSN)
        {
          // Tab indexes double as the Type codes (System 0, User 1, File 2), so the tab order must
          // match them. A name present as both a system and a user DSN opens the System tab, since
          // system rows are added first.
          tabControl1.SelectedIndex = int.Parse(oRow["Type"].ToString());
          break;
        }
      }
    }
    // Still needed after the tab switch above, because SelectedIndexChanged does not fire when the
    // index stays 0 or no row matches.
    FilterDSN();
    Global.TranslateControls(this);
 }

  /// <summary>
  /// Takes Name from the grid's current row. When the grid returns no value, the dialog stays open
  /// and SelectedDSN keeps its old value.
  /// </summary>
  private void cmdOK_Click(object sender, System.EventArgs e)
  {
    object oName = smgDSN.GetValue("Name");
    if (oName == null) return;
    SelectedDSN = oName.ToString();
    // cmdOK has no DialogResult set in the designer, so it is set here.
    DialogResult = DialogResult.OK;
    Close();
  }


  private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
  {
    FilterDSN();
  }

  /// <summary>
  /// Rebuilds a single Type filter for the current tab, then moves the grid's current row to
  /// SelectedDSN if that name is among the filtered rows.
  /// </summary>
  private void FilterDSN()
  {
    Janus.Windows.GridEX.GridEXFilterCondition oFilter = new Janus.Windows.GridEX.GridEXFilterCondition();
    oFilter.Column = smgDSN.RootTable.Columns["Type"];
    oFilter.ConditionOperator = Janus.Windows.GridEX.ConditionOperator.Equal;
    // Rows are shown by comparing their Type text to the tab index as text, e.g. tab 1 shows rows
    // with Type "1".
    oFilter.Value1 = tabControl1.SelectedIndex.ToString();
    // Earlier filters are removed first so that conditions from previous tabs do not stack.
    smgDSN.RemoveFilters();
    smgDSN.RootTable.ApplyFilter(oFilter);
    smgDSN.RootTable.Columns["Driver"].Visible = true;
    // File DSN rows never get a Driver value, so the column is hidden on that tab.
    if (tabControl1.SelectedIndex==2) smgDSN.RootTable.Columns["Driver"].Visible = false;
    // Find current DSN
    for(int f = 0; f < smgDSN.RowCount; f++)
    {
      Janus.Windows.GridEX.GridEXRow oRow;
      oRow = smgDSN.GetRow(f);
      if (oRow.Cells["Name"].Value.ToString()==SelectedDSN)
      {
        smgDSN.Row = f;
        break;
      }
    }
  }
    }

/// <summary>
/// Dialog that lets the user select the tables to be exported and preview their data
/// </summary>
public class frmSelectExportTables : System.Windows.Forms.Form
{
  /// <summary>
  /// Shared with the caller. Edits land directly in its dtTables, and the preview form receives the
  /// same object.
  /// </summary>
  public Plug oPlug;
  private smGrid smgTable;
  private System.Windows.Forms.Label label20;
	private System.Windows.Forms.Button cmdOK;
	private System.Windows.Forms.Button cmdShowData;
	private System.Windows.Forms.Button cmdCancel;
	private System.ComponentModel.Container components = null;

  public frmSelectExportTables(Plug _plg)
  {
    InitializeComponent();
    oPlug = _plg;
  }

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if(disposing && components != null) components.Dispose();
		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
			this.smgTable = new IxroFen.smGrid();
			this.label20 = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdShowData = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.smgTable)).BeginInit();
			this.SuspendLayout();
			// 
			// smgTable
			// 
			this.smgTable.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
			this.smgTable.AllowSorting = true;
			this.smgTable.AlternatingColors = true;
			this.smgTable.AlternatingRowFormatStyle.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(234)), ((System.Byte)(251)));
			this.smgTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.smgTable.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><GroupByBoxInfo /></L" +
				"ocalizableData>";
			this.smgTable.ColumnAutoResize = true;
			this.smgTable.ControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgTable.Cursor = System.Windows.Forms.Cursors.Default;
			this.smgTable.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgTable.EmptyRows = true;
			this.smgTable.FocusCellFormatStyle.BackColor = System.Drawing.Color.Yellow;
			this.smgTable.FocusStyle = Janus.Windows.GridEX.FocusStyle.ColumnHeader;
			this.smgTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.smgTable.GridLineStyle = Janus.Windows.GridEX.GridLineStyle.Solid;
			this.smgTable.GroupMode = Janus.Windows.GridEX.GroupMode.Collapsed;
			this.smgTable.GroupRowVisualStyle = Janus.Windows.GridEX.GroupRowVisualStyle.Standard;
			this.smgTable.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgTable.HideSelection = Janus.Windows.GridEX.HideSelection.Highlight;
			this.smgTable.Location = new System.Drawing.Point(8, 28);
			this.smgTable.Name = "smgTable";
			this.smgTable.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgTable.Size = new System.Drawing.Size(294, 297);
			this.smgTable.TabIndex = 8;
			this.smgTable.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2003;
			// 
			// label20
			// 
			this.label20.Location = new System.Drawing.Point(8, 12);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(341, 24);
			this.label20.TabIndex = 9;
			this.label20.Text = "Please select the tables to be exported:";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(8, 332);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(96, 34);
			this.cmdOK.TabIndex = 58;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdShowData
			// 
			this.cmdShowData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdShowData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdShowData.Location = new System.Drawing.Point(206, 332);
			this.cmdShowData.Name = "cmdShowData";
			this.cmdShowData.Size = new System.Drawing.Size(96, 34);
			this.cmdShowData.TabIndex = 59;
			this.cmdShowData.Text = "Show data";
			this.cmdShowData.Click += new System.EventHandler(this.cmdShowData_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(112, 332);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 34);
			this.cmdCancel.TabIndex = 113;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// frmSelectExportTables
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(310, 372);
			this.ControlBox = false;
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdShowData);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.smgTable);
			this.Controls.Add(this.label20);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmSelectExportTables";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Specify the data to be exported";
			this.Load += new System.EventHandler(this.frmSelectExportTables_Load);
			((System.ComponentModel.ISupportInitialize)(this.smgTable)).EndInit();
			this.ResumeLayout(false);

	}
	#endregion

  private void frmSelectExportTables_Load(object sender, System.EventArgs e)
  {
    // Setup the control
    smgTable.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.False;
    smgTable.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.True;
    smgTable.GroupByBoxVisible = false;
    smgTable.ColumnAutoResize = false;
    smgTable.EnterKeyBehavior = Janus.Windows.GridEX.EnterKeyBehavior.None;
    Janus.Windows.GridEX.GridEXColumn c;
    // The selector column holds the check boxes the user ticks. Its width is fixed at 20 and
    // cannot be resized.
    c = smgTable.AddColumn("",      "Selector"); c.Selectable = true; c.ActAsSelector = true; c.AllowSize = false; c.Width = 20;
    c = smgTable.AddColumn("Table", "Name");
    // Key is read by cmdShowData_Click and Enabled by the filter below. Both stay hidden but must
    // be present in dtTables.
    c = smgTable.AddColumn("",      "Key");     c.Visible = false;
    c = smgTable.AddColumn("",      "Enabled"); c.Visible = false;
    smgTable.ColumnAutoResize = true;
    // dtTables must also carry an Export column holding a bool in every row, since the loop below
    // casts it directly.
    smgTable.SetDataSource(oPlug.dtTables);
    // Setup the rows
    for(int f = 0; f < smgTable.RowCount; f++)
    {
      Janus.Windows.GridEX.GridEXRow oGridRow;
      oGridRow = smgTable.GetRow(f);
      DataRow oRow = oPlug.dtTables.Rows[f];
      // Grid row f matches dtTables row f only because the grid is not yet filtered or sorted at
      // this point.
      oGridRow.IsChecked = (bool)oRow["Export"];
    }
    // Filtering
    Janus.Windows.GridEX.GridEXFilterCondition oFilter = new Janus.Windows.GridEX.GridEXFilterCondition();
    oFilter.Column = smgTable.RootTable.Columns["Enabled"];
    oFilter.ConditionOperator = Janus.Windows.GridEX.ConditionOperator.Equal;
    // Only tables whose Enabled value is true are listed.
    oFilter.Value1 = true;
    smgTable.RootTable.ApplyFilter(oFilter);
    Global.TranslateControls(this);
  }

  /// <summary>
  /// Opens a modal preview for the grid's current row, whatever its check state.
  /// </summary>
  private void cmdShowData_Click(object sender, System.EventArgs e)
  {
    // Key holds a numeric Plug.Tables value.
    Plug.Tables  oTable = (Plug.Tables)short.Parse(smgTable.GetValue("Key").ToString());
    // The table name goes to the constructor, while oPlug and Table are set on the form before
    // ShowDialog.
    frmShowData f = new frmShowData(smgTable.GetValue("Name").ToString());
    f.oPlug = oPlug;
    f.Table = oTable;
    f.ShowDialog();
    // Gives focus back to the grid after the preview closes.
    smgTable.Select();
  }

  private void cmdOK_Click(object sender, System.EventArgs e)
  {
    // Check states exist only in the grid until the loop below copies them into dtTables.
    Janus.Windows.GridEX.GridEXRow[] oSelectedRows = smgTable.GetCheckedRows();
    // Only checked rows visible under the Enabled filter are counted.
    if (oSelectedRows.Length == 0)
    {
      Global.MsgBox("10042");
      return;
    }
    // The filter and any sort are removed so RowCount covers every table and grid row f lines up with dtTables
    // row f again. Hidden tables get their current check state written back unchanged.
    smgTable.RootTable.RemoveFilter();
    smgTable.RootTable.SortKeys.Clear();
    // Map settings back to datatable
    for(int f = 0; f < smgTable.RowCount; f++)
    {
      Janus.Windows.GridEX.GridEXRow oGridRow;
      oGridRow = smgTable.GetRow(f);
      DataRow oRow = oPlug.dtTables.Rows[f];
      oRow["Export"] = oGridRow.IsChecked;
    }
    // OK tells the caller that the Export values in dtTables are the user's choice.
    DialogResult = DialogResult.OK;
    Close();
  }

  /// <summary>
  /// Nothing is copied back here, so the Export values in dtTables stay as they were when the
  /// dialog opened.
  /// </summary>
  private void cmdCancel_Click(object sender, System.EventArgs e)
  {
    DialogResult = DialogResult.Cancel;
    Close();
  }
}
}
