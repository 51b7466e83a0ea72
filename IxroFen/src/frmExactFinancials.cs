/*
 * Edits one set of ODBC settings kept in Global. The public constructor loads them through
 * ShowSettings, RadioButton_CheckedChanged opens only the fields of the checked method, and
 * CheckInput, called by frmDialog on OK, writes every field back and never refuses. The protected
 * constructor builds the controls without loading anything, so a subclass can pass _Progress to
 * add the password and prefix rows and then call ShowSettings with its own values.
 */
namespace IxroFen
{
  using System;
  using System.Windows.Forms;
  using Microsoft.Win32;

  /// <summary>
  /// Asks how to reach the database over ODBC: through a DSN (method "1"), through an installed
  /// driver with database, user and password (method "2") or through a full connection string
  /// (method "3"). It starts from the saved settings and saves them again on OK; the caller then
  /// logs on with them.
  /// </summary>
  public class frmExactFinancials : frmDialog
  {
    protected System.Windows.Forms.RadioButton rbDSN;
    protected System.Windows.Forms.TextBox txtDSN;
    private System.Windows.Forms.Button cmdDSN;
    protected System.Windows.Forms.RadioButton rbDefault;
    protected System.Windows.Forms.ComboBox cmbODBCDriver;
    protected System.Windows.Forms.TextBox txtDatabase;
    protected System.Windows.Forms.TextBox txtUID;
    protected System.Windows.Forms.TextBox txtPWD;
    protected System.Windows.Forms.RadioButton rbConnectionString;
    protected System.Windows.Forms.TextBox txtConnectString;
    /// <summary>The password that goes with the DSN; only in frmExactFinancialsProgress.</summary>
    public System.Windows.Forms.TextBox txtPassword;
    /// <summary>The prefix of the table names; only in frmExactFinancialsProgress.</summary>
    protected System.Windows.Forms.TextBox txtPrefix;

    public frmExactFinancials() : this(false)
    {
      ShowSettings(Global.ExactFinancialsConnectMethod, Global.ExactFinancialsDSN, Global.ExactFinancialsODBCDriver,
        Global.ExactFinancialsDbName, Global.ExactFinancialsDbUID, Global.ExactFinancialsDbPWD, Global.ExactFinancialsConnectString);
    }

    protected frmExactFinancials(bool _Progress)
    {
      InitializeComponent(_Progress);
      // The installed ODBC drivers are the value names under this key.
      try
      {
        // When the key is absent OpenSubKey returns null, the next line throws, and the empty
        // catch leaves the driver list empty; a driver name can still be typed.
        RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");
        foreach (string driver in key.GetValueNames()) cmbODBCDriver.Items.Add(driver);
        key.Close();
      }
      catch { }
    }

    private void InitializeComponent(bool _Progress)
    {
      this.SuspendLayout();
      this.Name = "frmExactFinancials";
      this.Text = "Database location";
      this.ClientSize = new System.Drawing.Size(460, 100);
      this.rbDSN = AddLine(new RadioButton(), "Select an ODBC connection already configured on this workstation (DSN)");
      this.rbDSN.Name = "rbDSN";
      this.rbDSN.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      this.txtDSN = AddRow("DSN", new TextBox(), 260);
      this.txtDSN.Name = "txtDSN";
      this.cmdDSN = AddBrowse(this.txtDSN, new EventHandler(this.cmdDSN_Click));
      if (_Progress)
      {
        this.txtPassword = AddRow("Password", new TextBox(), 180);
        this.txtPassword.Name = "txtPassword";
        this.txtPassword.PasswordChar = '*';
      }
      RowTop += 6;
      this.rbDefault = AddLine(new RadioButton(), "Connect using the connection data specified below");
      this.rbDefault.Name = "rbDefault";
      this.rbDefault.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      this.cmbODBCDriver = AddRow("ODBC Driver", new ComboBox(), 260);
      this.cmbODBCDriver.Name = "cmbODBCDriver";
      this.cmbODBCDriver.Sorted = true;
      this.txtDatabase = AddRow("Database name", new TextBox(), 260);
      this.txtDatabase.Name = "txtDatabase";
      this.txtUID = AddRow("User name", new TextBox(), 180);
      this.txtUID.Name = "txtUID";
      this.txtPWD = AddRow("Password", new TextBox(), 180);
      this.txtPWD.Name = "txtPWD";
      this.txtPWD.PasswordChar = '*';
      RowTop += 6;
      this.rbConnectionString = AddLine(new RadioButton(), "Connect using the connection string specified below");
      this.rbConnectionString.Name = "rbConnectionString";
      this.rbConnectionString.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      this.txtConnectString = AddRow("Connection string:", new TextBox(), 300);
      this.txtConnectString.Name = "txtConnectString";
      if (_Progress)
      {
        RowTop += 6;
        this.txtPrefix = AddRow("Table prefix", new TextBox(), 100);
        this.txtPrefix.Name = "txtPrefix";
      }
      EndRows();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Fills the controls; an unknown method counts as the DSN.
    /// </summary>
    protected void ShowSettings(string _ConnectMethod, string _DSN, string _OdbcDriver, string _DbName, string _DbUID, string _DbPWD, string _ConnectString)
    {
      // Checked first so that any method other than "2" or "3" ends on the DSN; radio buttons in
      // one container uncheck each other, so a later Checked = true wins.
      rbDSN.Checked = true;
      if (_ConnectMethod == "2") rbDefault.Checked = true;
      if (_ConnectMethod == "3") rbConnectionString.Checked = true;
      txtDSN.Text = _DSN;
      cmbODBCDriver.Text = _OdbcDriver;
      txtDatabase.Text = _DbName;
      txtUID.Text = _DbUID;
      txtPWD.Text = _DbPWD;
      txtConnectString.Text = _ConnectString;
      // Called directly so the Enabled states match the final radio choice, whichever
      // CheckedChanged events fired above.
      RadioButton_CheckedChanged(null, null);
    }

    protected string ConnectMethod
    {
      // The reverse of ShowSettings: rbConnectionString checked gives "3", and with no button
      // checked the result is "1".
      get { return rbDefault.Checked ? "2" : rbConnectionString.Checked ? "3" : "1"; }
    }

    protected override bool CheckInput()
    {
      Global.ExactFinancialsConnectMethod = ConnectMethod;
      Global.ExactFinancialsDSN = txtDSN.Text.Trim();
      Global.ExactFinancialsODBCDriver = cmbODBCDriver.Text.Trim();
      Global.ExactFinancialsDbName = txtDatabase.Text.Trim();
      Global.ExactFinancialsDbUID = txtUID.Text.Trim();
      // Unlike the other fields, the password is kept untrimmed, so leading or trailing spaces
      // stay part of it.
      Global.ExactFinancialsDbPWD = txtPWD.Text;
      Global.ExactFinancialsConnectString = txtConnectString.Text.Trim();
      return true;
    }

    /// <summary>
    /// Only the fields of the chosen method are open for input.
    /// </summary>
    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      txtDSN.Enabled = rbDSN.Checked;
      cmdDSN.Enabled = rbDSN.Checked;
      // txtPassword exists only when the form was built with _Progress true.
      if (txtPassword != null) txtPassword.Enabled = rbDSN.Checked;
      cmbODBCDriver.Enabled = rbDefault.Checked;
      txtDatabase.Enabled = rbDefault.Checked;
      txtUID.Enabled = rbDefault.Checked;
      txtPWD.Enabled = rbDefault.Checked;
      txtConnectString.Enabled = rbConnectionString.Checked;
    }

    private void cmdDSN_Click(object sender, EventArgs e)
    {
      frmSelectDSN frm = new frmSelectDSN(Global.TL("10039", new string[] { Global.PlugName }), txtDSN.Text);
      if (frm.ShowDialog(this) == DialogResult.OK) txtDSN.Text = frm.SelectedDSN;
    }
  }
}
