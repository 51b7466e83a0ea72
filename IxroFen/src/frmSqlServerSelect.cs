namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for the name of the SQL server; "..." picks one from the servers found on the network.
  /// The caller reads SQLServer after OK.
  /// </summary>
  public class frmSqlServerSelect : frmDialog
  {
    private System.Windows.Forms.Label lblInfo;
    private System.Windows.Forms.TextBox txtServer;

    public frmSqlServerSelect(string _Server, string _InfoText)
    {
      InitializeComponent();
      lblInfo.Text = _InfoText;
      txtServer.Text = _Server;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmSqlServerSelect";
      this.Text = "Select SQL server";
      this.ClientSize = new System.Drawing.Size(420, 100);
      this.lblInfo = AddInfo("", 56);
      this.txtServer = AddRow("Server", new TextBox(), 220);
      this.txtServer.Name = "txtServer";
      AddBrowse(this.txtServer, new EventHandler(this.cmdServer_Click));
      EndRows();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// The server as typed, without surrounding blanks.
    /// </summary>
    public string SQLServer
    {
      get { return txtServer.Text.Trim(); }
    }

    private void cmdServer_Click(object sender, EventArgs e)
    {
      frmSQLServerList frm = new frmSQLServerList();
      if (frm.ShowDialog(this) == DialogResult.OK) txtServer.Text = frm.lbList.SelectedItem.ToString();
      frm.Close();
    }
  }
}
