/*
 * Collects how to reach an Oracle database. The constructor fills the controls from the saved
 * values and lists the dimension names, and the caller reads the public controls back after OK.
 * Both radio buttons share one handler, which opens either the five connection-data fields or the
 * connection string field.
 */
namespace IxroFen
{
  using System;
  using System.Data;
  using System.Windows.Forms;

  /// <summary>
  /// Asks how to reach the Oracle database directly: by server, port, SID, user and password
  /// (method "1") or by a full connection string (method "2"). The dimensions the connector reads
  /// are listed for information. The caller reads the controls after OK.
  /// </summary>
  public class frmOraDirect : frmDialog
  {
    public System.Windows.Forms.RadioButton rbConnectionData;
    public System.Windows.Forms.TextBox txtServer;
    public System.Windows.Forms.NumericUpDown numPort;
    public System.Windows.Forms.TextBox txtDatabase;
    public System.Windows.Forms.TextBox txtUID;
    public System.Windows.Forms.TextBox txtPWD;
    public System.Windows.Forms.RadioButton rbConnectionString;
    public System.Windows.Forms.TextBox txtConnectString;
    /// <summary>
    /// Read-only list: nothing in it can be selected and Tab skips it.
    /// </summary>
    private System.Windows.Forms.ListBox lbDimensions;

    public frmOraDirect(string _ConnectMethod, string _Server, string _Database, string _UID, string _PWD, string _Port, string _ConnectionString, DataTable _Dimensions)
    {
      InitializeComponent();
      // Any method other than "2", null included, leaves the connection-data choice.
      rbConnectionData.Checked = true;
      if (_ConnectMethod == "2") rbConnectionString.Checked = true;
      txtServer.Text = _Server;
      txtDatabase.Text = _Database;
      txtUID.Text = _UID;
      txtPWD.Text = _PWD;
      // Oracle's own listener port when none was saved yet.
      int port;
      // NumericUpDown throws when Value is set outside Minimum..Maximum, so the saved text is
      // checked first: "1522" gives 1522, while "", "abc" or "70000" give 1521.
      numPort.Value = int.TryParse(_Port, out port) && port >= numPort.Minimum && port <= numPort.Maximum ? port : 1521;
      txtConnectString.Text = _ConnectionString;
      if (_Dimensions != null)
      {
        foreach (DataRow dr in _Dimensions.Rows) lbDimensions.Items.Add(Global.TL(dr["Name"].ToString()));
      }
      // Called directly so the enabled fields match the first choice even when setting Checked
      // raised no event.
      RadioButton_CheckedChanged(null, null);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmOraDirect";
      this.Text = "Oracle logon";
      this.ClientSize = new System.Drawing.Size(460, 100);
      this.rbConnectionData = AddLine(new RadioButton(), "Connect using the connection data specified below");
      this.rbConnectionData.Name = "rbConnectionData";
      this.rbConnectionData.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      this.txtServer = AddRow("Server", new TextBox(), 260);
      this.txtServer.Name = "txtServer";
      this.numPort = new NumericUpDown();
      this.numPort.Maximum = 65535;
      this.numPort.Minimum = 1;
      this.numPort = AddRow("Port", this.numPort, 80);
      this.numPort.Name = "numPort";
      this.txtDatabase = AddRow("Database name", new TextBox(), 180);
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
      RowTop += 6;
      this.lbDimensions = new ListBox();
      this.lbDimensions.Height = 82;
      this.lbDimensions.IntegralHeight = false;
      this.lbDimensions.SelectionMode = SelectionMode.None;
      this.lbDimensions = AddRow("Dimensions", this.lbDimensions, 180);
      this.lbDimensions.Name = "lbDimensions";
      this.lbDimensions.TabStop = false;
      EndRows();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Only the fields of the chosen way are open for input.
    /// </summary>
    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      bool data = rbConnectionData.Checked;
      txtServer.Enabled = data;
      numPort.Enabled = data;
      txtDatabase.Enabled = data;
      txtUID.Enabled = data;
      txtPWD.Enabled = data;
      txtConnectString.Enabled = !data;
    }
  }
}
