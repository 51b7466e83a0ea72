/*
 * Edits and tests an ODBC connection to Oracle in one of three ways: a DSN, driver details with
 * user and password, or a raw connection string. The caller sets the public properties before the
 * form loads. frmOdbcOracle_Load then copies them into the controls, fills the driver list from
 * the registry and checks the radio button that matches ConnectMethod. The radio buttons switch
 * the tab page, and cmdTest_Click tries to open a connection built from the current controls.
 * cmdOK_Click writes the chosen method's fields back to the properties, which the caller reads
 * after the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SA_Invoke;

namespace IxroFen
{
/// <summary>
/// Dialog that edits how the Oracle ODBC connection is made. ConnectMethod holds "1" (DSN), "2"
/// (driver, database, user and password) or "3" (full connection string).
/// </summary>
public class frmOdbcOracle : frmForm
	{
    private System.Windows.Forms.Panel pnlTop;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label lblInfo;
    public System.Windows.Forms.RadioButton rbDSN;
    public System.Windows.Forms.RadioButton rbConnectionString;
    private System.Windows.Forms.Button cmdTest;
    private System.Windows.Forms.Button cmdOK;
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tpDSN;
    private System.Windows.Forms.Button cmdDSN;
    private System.Windows.Forms.Label lblDSN;
    private System.Windows.Forms.TabPage tpConnectionString;
    private System.Windows.Forms.TextBox txtConnectString;
    private System.Windows.Forms.Label label10;
    public System.Windows.Forms.ComboBox cmbODBCDriver;
    public System.Windows.Forms.TextBox txtPWD;
    private System.Windows.Forms.Label label8;
    public System.Windows.Forms.TextBox txtUID;
    private System.Windows.Forms.Label label7;
    public System.Windows.Forms.TextBox txtDatabase;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label5;
    public System.Windows.Forms.RadioButton rbDefault;
    private System.Windows.Forms.TabPage tpDefault;
        /// <summary>
        /// Method "2" is the default, so a new dialog opens on the driver-details page.
        /// </summary>
        string _ConnectMethod = "2";
        /// <summary>
        /// These backing fields start empty. They are copied into the controls only in
        /// frmOdbcOracle_Load and written back only in cmdOK_Click.
        /// </summary>
        string _OdbcDriver = "";
        string _DbUser = "";
        string _DbPWD = "";
        string _DbName = "";
        string _DSN = "";
        string _ConnectString = "";
    private System.ComponentModel.IContainer components = null;
    public frmOdbcOracle()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true on an explicit Dispose call, and only then are the designer
			// components released; the base cleanup runs in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent()
    {
      this.pnlTop = new System.Windows.Forms.Panel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.lblInfo = new System.Windows.Forms.Label();
      this.rbDSN = new System.Windows.Forms.RadioButton();
      this.rbDefault = new System.Windows.Forms.RadioButton();
      this.rbConnectionString = new System.Windows.Forms.RadioButton();
      this.cmdTest = new System.Windows.Forms.Button();
      this.cmdOK = new System.Windows.Forms.Button();
      this.cmdCancel = new System.Windows.Forms.Button();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tpDSN = new System.Windows.Forms.TabPage();
      this.cmdDSN = new System.Windows.Forms.Button();
      this.lblDSN = new System.Windows.Forms.Label();
      this.tpConnectionString = new System.Windows.Forms.TabPage();
      this.txtConnectString = new System.Windows.Forms.TextBox();
      this.label10 = new System.Windows.Forms.Label();
      this.tpDefault = new System.Windows.Forms.TabPage();
      this.cmbODBCDriver = new System.Windows.Forms.ComboBox();
      this.txtPWD = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.txtUID = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.txtDatabase = new System.Windows.Forms.TextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.pnlTop.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tpDSN.SuspendLayout();
      this.tpConnectionString.SuspendLayout();
      this.tpDefault.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.cmdTest);
      this.panel1.Controls.Add(this.cmdOK);
      this.panel1.Controls.Add(this.cmdCancel);
      this.panel1.Location = new System.Drawing.Point(0, 302);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(444, 48);
      this.panel1.Controls.SetChildIndex(this.cmdCancel, 0);
      this.panel1.Controls.SetChildIndex(this.cmdOK, 0);
      this.panel1.Controls.SetChildIndex(this.cmdTest, 0);
      // 
      // pnlTop
      // 
      this.pnlTop.BackColor = System.Drawing.Color.White;
      this.pnlTop.Controls.Add(this.groupBox1);
      this.pnlTop.Controls.Add(this.lblInfo);
      this.pnlTop.Controls.Add(this.rbDSN);
      this.pnlTop.Controls.Add(this.rbDefault);
      this.pnlTop.Controls.Add(this.rbConnectionString);
      this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.pnlTop.Location = new System.Drawing.Point(0, 0);
      this.pnlTop.Name = "pnlTop";
      this.pnlTop.Size = new System.Drawing.Size(444, 154);
      this.pnlTop.TabIndex = 10;
      // 
      // groupBox1
      // 
      this.groupBox1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(51)), ((System.Byte)(153)));
      this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.groupBox1.Location = new System.Drawing.Point(0, 152);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(444, 2);
      this.groupBox1.TabIndex = 31;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "groupBox1";
      // 
      // lblInfo
      // 
      this.lblInfo.Location = new System.Drawing.Point(13, 11);
      this.lblInfo.Name = "lblInfo";
      this.lblInfo.Size = new System.Drawing.Size(414, 65);
      this.lblInfo.TabIndex = 1;
      this.lblInfo.Text = "Vul onderstaande gegevens in ";
      // 
      // rbDSN
      // 
      this.rbDSN.Checked = true;
      this.rbDSN.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbDSN.Location = new System.Drawing.Point(60, 78);
      this.rbDSN.Name = "rbDSN";
      this.rbDSN.Size = new System.Drawing.Size(380, 22);
      this.rbDSN.TabIndex = 0;
      this.rbDSN.TabStop = true;
      this.rbDSN.Text = "Select an ODBC connection already configured on this workstation (DSN)";
      this.rbDSN.CheckedChanged += new System.EventHandler(this.RadioButton_Click);
      // 
      // rbDefault
      // 
      this.rbDefault.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbDefault.Location = new System.Drawing.Point(60, 98);
      this.rbDefault.Name = "rbDefault";
      this.rbDefault.Size = new System.Drawing.Size(321, 22);
      this.rbDefault.TabIndex = 2;
      this.rbDefault.Text = "Connect using the connection data specified below";
      this.rbDefault.CheckedChanged += new System.EventHandler(this.RadioButton_Click);
      // 
      // rbConnectionString
      // 
      this.rbConnectionString.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbConnectionString.Location = new System.Drawing.Point(60, 118);
      this.rbConnectionString.Name = "rbConnectionString";
      this.rbConnectionString.Size = new System.Drawing.Size(366, 22);
      this.rbConnectionString.TabIndex = 3;
      this.rbConnectionString.Text = "Connect using the connection string specified below";
      this.rbConnectionString.CheckedChanged += new System.EventHandler(this.RadioButton_Click);
      // 
      // cmdTest
      // 
      this.cmdTest.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.cmdTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdTest.Location = new System.Drawing.Point(348, 11);
      this.cmdTest.Name = "cmdTest";
      this.cmdTest.Size = new System.Drawing.Size(92, 27);
      this.cmdTest.TabIndex = 8;
      this.cmdTest.Text = "Test connection";
      this.cmdTest.Click += new System.EventHandler(this.cmdTest_Click);
      // 
      // cmdOK
      // 
      this.cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdOK.Location = new System.Drawing.Point(8, 11);
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Size = new System.Drawing.Size(92, 27);
      this.cmdOK.TabIndex = 6;
      this.cmdOK.Text = "OK";
      this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
      // 
      // cmdCancel
      // 
      this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdCancel.Location = new System.Drawing.Point(108, 11);
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.Size = new System.Drawing.Size(92, 27);
      this.cmdCancel.TabIndex = 7;
      this.cmdCancel.Text = "Cancel";
      this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tpDSN);
      this.tabControl1.Controls.Add(this.tpConnectionString);
      this.tabControl1.Controls.Add(this.tpDefault);
      this.tabControl1.Location = new System.Drawing.Point(-3, 130);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(454, 185);
      this.tabControl1.TabIndex = 11;
      this.tabControl1.TabStop = false;
      // 
      // tpDSN
      // 
      this.tpDSN.Controls.Add(this.cmdDSN);
      this.tpDSN.Controls.Add(this.lblDSN);
      this.tpDSN.Location = new System.Drawing.Point(4, 22);
      this.tpDSN.Name = "tpDSN";
      this.tpDSN.Size = new System.Drawing.Size(446, 159);
      this.tpDSN.TabIndex = 0;
      this.tpDSN.Text = "DSN";
      // 
      // cmdDSN
      // 
      this.cmdDSN.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdDSN.Location = new System.Drawing.Point(158, 44);
      this.cmdDSN.Name = "cmdDSN";
      this.cmdDSN.Size = new System.Drawing.Size(121, 21);
      this.cmdDSN.TabIndex = 2;
      this.cmdDSN.Text = "Select a connection";
      this.cmdDSN.Click += new System.EventHandler(this.cmdDSN_Click);
      // 
      // lblDSN
      // 
      this.lblDSN.Location = new System.Drawing.Point(109, 75);
      this.lblDSN.Name = "lblDSN";
      this.lblDSN.Size = new System.Drawing.Size(222, 19);
      this.lblDSN.TabIndex = 0;
      this.lblDSN.Text = "DSN";
      // 
      // tpConnectionString
      // 
      this.tpConnectionString.Controls.Add(this.txtConnectString);
      this.tpConnectionString.Controls.Add(this.label10);
      this.tpConnectionString.Location = new System.Drawing.Point(4, 22);
      this.tpConnectionString.Name = "tpConnectionString";
      this.tpConnectionString.Size = new System.Drawing.Size(446, 159);
      this.tpConnectionString.TabIndex = 2;
      this.tpConnectionString.Text = "ConnectionString";
      this.tpConnectionString.Visible = false;
      // 
      // txtConnectString
      // 
      this.txtConnectString.AcceptsReturn = true;
      this.txtConnectString.Location = new System.Drawing.Point(75, 24);
      this.txtConnectString.Multiline = true;
      this.txtConnectString.Name = "txtConnectString";
      this.txtConnectString.Size = new System.Drawing.Size(288, 111);
      this.txtConnectString.TabIndex = 4;
      this.txtConnectString.Text = "";
      // 
      // label10
      // 
      this.label10.Location = new System.Drawing.Point(76, 10);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(250, 19);
      this.label10.TabIndex = 3;
      this.label10.Text = "Connection string:";
      // 
      // tpDefault
      // 
      this.tpDefault.Controls.Add(this.cmbODBCDriver);
      this.tpDefault.Controls.Add(this.txtPWD);
      this.tpDefault.Controls.Add(this.label8);
      this.tpDefault.Controls.Add(this.txtUID);
      this.tpDefault.Controls.Add(this.label7);
      this.tpDefault.Controls.Add(this.txtDatabase);
      this.tpDefault.Controls.Add(this.label6);
      this.tpDefault.Controls.Add(this.label5);
      this.tpDefault.Location = new System.Drawing.Point(4, 22);
      this.tpDefault.Name = "tpDefault";
      this.tpDefault.Size = new System.Drawing.Size(446, 159);
      this.tpDefault.TabIndex = 1;
      this.tpDefault.Text = "xxx";
      this.tpDefault.Visible = false;
      // 
      // cmbODBCDriver
      // 
      this.cmbODBCDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbODBCDriver.Location = new System.Drawing.Point(170, 28);
      this.cmbODBCDriver.Name = "cmbODBCDriver";
      this.cmbODBCDriver.Size = new System.Drawing.Size(195, 21);
      this.cmbODBCDriver.TabIndex = 6;
      // 
      // txtPWD
      // 
      this.txtPWD.Location = new System.Drawing.Point(170, 80);
      this.txtPWD.Name = "txtPWD";
      this.txtPWD.PasswordChar = '*';
      this.txtPWD.Size = new System.Drawing.Size(144, 20);
      this.txtPWD.TabIndex = 12;
      this.txtPWD.Text = "";
      // 
      // label8
      // 
      this.label8.Location = new System.Drawing.Point(78, 80);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(88, 21);
      this.label8.TabIndex = 11;
      this.label8.Text = "Password";
      this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtUID
      // 
      this.txtUID.Location = new System.Drawing.Point(170, 56);
      this.txtUID.Name = "txtUID";
      this.txtUID.Size = new System.Drawing.Size(144, 20);
      this.txtUID.TabIndex = 10;
      this.txtUID.Text = "";
      // 
      // label7
      // 
      this.label7.Location = new System.Drawing.Point(78, 56);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(88, 21);
      this.label7.TabIndex = 9;
      this.label7.Text = "User name";
      this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtDatabase
      // 
      this.txtDatabase.Location = new System.Drawing.Point(170, 103);
      this.txtDatabase.Name = "txtDatabase";
      this.txtDatabase.Size = new System.Drawing.Size(144, 20);
      this.txtDatabase.TabIndex = 13;
      this.txtDatabase.Text = "";
      // 
      // label6
      // 
      this.label6.Location = new System.Drawing.Point(78, 103);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(88, 21);
      this.label6.TabIndex = 7;
      this.label6.Text = "Database name";
      this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(78, 28);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(88, 21);
      this.label5.TabIndex = 5;
      this.label5.Text = "ODBC Driver";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // frmOdbcOracle
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(444, 350);
      this.Controls.Add(this.pnlTop);
      this.Controls.Add(this.tabControl1);
      this.Name = "frmOdbcOracle";
      this.Text = "Database location";
      this.Load += new System.EventHandler(this.frmOdbcOracle_Load);
      this.Controls.SetChildIndex(this.tabControl1, 0);
      this.Controls.SetChildIndex(this.pnlTop, 0);
      this.Controls.SetChildIndex(this.panel1, 0);
      this.panel1.ResumeLayout(false);
      this.pnlTop.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.tpDSN.ResumeLayout(false);
      this.tpConnectionString.ResumeLayout(false);
      this.tpDefault.ResumeLayout(false);
      this.ResumeLayout(false);
    }
		#endregion
	  /// <summary>
	  /// Everything read here comes from the properties, so they must be set before the form is
	  /// shown; values set later never reach the controls.
	  /// </summary>
	  private void frmOdbcOracle_Load(object sender, System.EventArgs e)
	    {
        lblInfo.Text = "10038";
        lblInfo.Text = Global.TL("10038", Global.PlugName);

		    // Each tab page takes the form's background colour so the pages match the rest of the
		    // dialog.
		    foreach (TabPage tp in tabControl1.TabPages) tp.BackColor = BackColor;

		    // The tab control starts at y=130 and pnlTop is 154 high, so bringing the panel to the
		    // front covers the tab headers. The radio buttons then become the only way to switch
		    // pages.
		    pnlTop.BringToFront();
		    Global.TranslateControls(this);
		    // Appends a space and the plugin name to whatever title the form has at this point,
		    // e.g. "Database location" becomes "Database location X" for plugin X.
		    Text = Text + " " + Global.PlugName;
        //---------------------------------------------------------------------
		    Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
		        @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");

		    // The installed driver names are the value names under this key.
		    string[] driverslist = root.GetValueNames();

		    // The names are already in the array, so the key can be closed before the loop.
		    root.Close();

		    // GetValueNames returns a zero-based array, so this visits each name once; with no
		    // drivers installed the list stays empty.
		    for (int i = driverslist.GetLowerBound(0); i <= driverslist.GetUpperBound(0); i++)
		      {
		        cmbODBCDriver.Items.Add(driverslist[i]);
            // Used only when no driver is stored. Each later driver name starting with "oracle"
            // (any case) replaces the earlier one, so the last match wins.
            if (OdbcDriver == "" && driverslist[i].ToLower().StartsWith("oracle")) cmbODBCDriver.Text = driverslist[i];
		      }
		    // Checking rbDSN first makes DSN the fallback for "1" or any unknown method. Each
		    // change fires RadioButton_Click, which shows the matching page.
		    rbDSN.Checked = true;
		    if (ConnectMethod == "2") rbDefault.Checked = true;
		    if (ConnectMethod == "3") rbConnectionString.Checked = true;

		    // All pages are filled, not just the chosen one, so switching the radio button also
		    // shows the stored values of the other methods.
		    lblDSN.Text = DSN;
		    cmbODBCDriver.Text = OdbcDriver;
		    txtUID.Text = DbUser;
		    txtPWD.Text = DbPWD;
		    txtDatabase.Text = DbName;
		    txtConnectString.Text = ConnectString;
		  }
	  private void cmdDSN_Click(object sender, System.EventArgs e)
	    {
        // Until OK copies it into DSN, the chosen DSN exists only in the label, and a picker
        // result other than OK leaves the label unchanged.
        frmSelectDSN frm = new frmSelectDSN(Global.TL("10039", Global.PlugName), lblDSN.Text);
        if (frm.ShowDialog() == DialogResult.OK)
          {
            lblDSN.Text = frm.SelectedDSN;
          }
	    }
    private void cmdOK_Click(object sender, System.EventArgs e)
      {
        // Only the fields of the chosen method are copied back. The other properties keep the
        // values they were given before the dialog opened.
        if (rbDSN.Checked == true)
          {
            // The three radio buttons share pnlTop, so only one is checked and only one of these
            // blocks runs.
            ConnectMethod = "1";
            DSN = lblDSN.Text;
          }
        if (rbDefault.Checked == true)
          {
            ConnectMethod = "2";
            OdbcDriver = cmbODBCDriver.Text;
            DbName = txtDatabase.Text;
            DbUser = txtUID.Text;
            DbPWD = txtPWD.Text;
          }
        if (rbConnectionString.Checked == true)
          {
            ConnectMethod = "3";
            ConnectString = txtConnectString.Text; 
          }
        // cmdOK already carries DialogResult.OK from the designer, but the result is set here as
        // well before the form closes.
        DialogResult = DialogResult.OK; 
        Close();
      }
    private void cmdCancel_Click(object sender, System.EventArgs e)
    {
        // Nothing is copied back, so the properties keep the values they had before the dialog
        // opened.
        DialogResult = DialogResult.Cancel;
        Close();
    }
    private void cmdTest_Click(object sender, System.EventArgs e)
      {
        // LogOnToDatabase shows its own message on failure, so only the success message is raised
        // here.
        if (LogOnToDatabase() == true)
        {
            Global.MsgBox("10032", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }
    }
    private bool LogOnToDatabase()
      {
        Cursor = Cursors.WaitCursor;

        string constr = "";

        // The string is built from the current controls rather than the saved properties, so
        // unsaved edits can be tested.
        if (rbDSN.Checked == true) constr = "DSN=" + lblDSN.Text;
        if (rbDefault.Checked == true)
          {
            constr = "Driver={0};DBQ={1};UID={2};PWD={3};";
            // The driver name is wrapped in braces so spaces in it are accepted. For example,
            // driver "Ora X", database "DB1", user "u1" and password "p" give "Driver={Ora
            // X};DBQ=DB1;UID=u1;PWD=p;".
            constr = String.Format(constr, "{" + cmbODBCDriver.Text + "}", txtDatabase.Text, txtUID.Text, txtPWD.Text);
          }
        // The text box content is used as typed, including any line breaks, because the box
        // accepts Return.
        if (rbConnectionString.Checked == true) constr = txtConnectString.Text;

        System.Data.Odbc.OdbcConnection orcon;
        try
          {
            // The constructor rejects a malformed string with ArgumentException, and Open reports
            // driver or server failures with OdbcException. Both handlers below show the built
            // string and the error text.
            orcon = new System.Data.Odbc.OdbcConnection(constr);
            orcon.Open();
          }
        catch (System.Data.Odbc.OdbcException err)
          {
            // OdbcException and ArgumentException are caught here. The wait cursor is reset before
            // the message box appears.
            Cursor = Cursors.Default;
            Global.MsgBox("10040", Global.PlugName, constr, err.Message);
            return false;
          }
        catch (System.ArgumentException err)
          {
            Cursor = Cursors.Default;
            Global.MsgBox("10040", Global.PlugName, constr, err.Message);
            return false;
          }
        Cursor = Cursors.Default;
        // The result is true only when Open left the connection in the Open state.
        bool isOpen = orcon.State == System.Data.ConnectionState.Open;
        // The connection serves only as a test and is released here, whatever state it ended in.
        orcon.Dispose();
        return isOpen;
      }
    /// <summary>
    /// This handler is wired to CheckedChanged on all three buttons, so it also fires for the
    /// button being unchecked. The Checked tests decide which page is shown.
    /// </summary>
    private void RadioButton_Click(object sender, System.EventArgs e)
      {
        if (rbDSN.Checked == true) tabControl1.SelectedTab = tpDSN;
        if (rbDefault.Checked == true) tabControl1.SelectedTab = tpDefault;
        if (rbConnectionString.Checked == true) tabControl1.SelectedTab = tpConnectionString;
      }
    //--------------------------------------------------------------------------
    public string ConnectMethod { get { return _ConnectMethod; } set { _ConnectMethod = value; } }
    public string OdbcDriver { get { return _OdbcDriver; } set { _OdbcDriver = value; } }
    public string DbUser { get { return _DbUser; } set { _DbUser = value; } }
    public string DbPWD { get { return _DbPWD; } set { _DbPWD = value; } }
    public string DbName { get { return _DbName; } set { _DbName = value; } }
    public string DSN { get { return _DSN; } set { _DSN = value; } }
    public string ConnectString { get { return _ConnectString; } set { _ConnectString = value; } }
    //--------------------------------------------------------------------------
  }
}
