/*
 * Collects a server and a database name on a frmDialog: InitializeComponent lays out the two rows,
 * the "..." buttons fill them from the network or the server, and frmDialog's OK handler calls
 * CheckInput before closing with DialogResult.OK. DbServer and DbName read the trimmed control
 * text on each call, so typed values count as much as picked ones.
 */
namespace IxroFen
{
  using System;
  using System.Data;
  using System.Data.SqlClient;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for a SQL server and a database on it. "..." beside the server picks one from the
  /// network, "..." beside the database lists the databases of that server. The caller reads
  /// DbServer and DbName after OK.
  /// </summary>
  public class frmDatabaseSelect : frmDialog
  {
    private System.Windows.Forms.Label lblInfo;
    private System.Windows.Forms.TextBox txtServer;
    private System.Windows.Forms.ComboBox cmbDatabase;

    /// <summary>
    /// The texts are set after InitializeComponent because the controls only exist from then on;
    /// lblInfo was made by AddInfo, so OnLoad does not translate it again.
    /// </summary>
    public frmDatabaseSelect(string _Server, string _InfoText)
    {
      InitializeComponent();
      lblInfo.Text = _InfoText;
      txtServer.Text = _Server;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmDatabaseSelect";
      this.Text = "Select database";
      this.ClientSize = new System.Drawing.Size(420, 100);
      this.lblInfo = AddInfo("", 56);
      this.txtServer = AddRow("Server", new TextBox(), 220);
      this.txtServer.Name = "txtServer";
      AddBrowse(this.txtServer, new EventHandler(this.cmdServer_Click));
      this.cmbDatabase = AddRow("Database name", new ComboBox(), 220);
      this.cmbDatabase.Name = "cmbDatabase";
      this.cmbDatabase.Sorted = true;
      AddBrowse(this.cmbDatabase, new EventHandler(this.cmdDatabase_Click));
      EndRows();
      this.ResumeLayout(false);
    }

    public string DbServer
    {
      get { return txtServer.Text.Trim(); }
      set { txtServer.Text = value; }
    }

    public string DbName
    {
      get { return cmbDatabase.Text.Trim(); }
    }

    protected override bool CheckInput()
    {
      // Both values are trimmed, so a field holding only spaces is refused too.
      if (DbServer == "" || DbName == "")
      {
        Global.MsgBox("Please enter a server and a database name.");
        return false;
      }
      return true;
    }

    private void cmdServer_Click(object sender, EventArgs e)
    {
      frmSQLServerList frm = new frmSQLServerList();
      if (frm.ShowDialog(this) == DialogResult.OK) txtServer.Text = frm.lbList.SelectedItem.ToString();
      frm.Close();
    }

    /// <summary>
    /// Fills the list with the user databases of the server; the login is asked when needed.
    /// </summary>
    private void cmdDatabase_Click(object sender, EventArgs e)
    {
      // Without a server there is nothing to list, so the click does nothing and the cursor is not
      // changed.
      if (DbServer == "") return;
      Cursor = Cursors.WaitCursor;
      U4_AccountAnalyser.U4_SqlConnector sc = new U4_AccountAnalyser.U4_SqlConnector();
      sc.AllowManualLogin = true;
      sc.ShowError = true;
      SqlConnection con = sc.OpenConnection(DbServer, "master", "", "");
      // When the connection did not open, the combo keeps its old items and only the cursor is
      // reset.
      if (con.State == ConnectionState.Open)
      {
        try
        {
          SqlCommand cmd = new SqlCommand("SELECT name FROM sysdatabases WHERE name NOT IN ('master','tempdb','model','msdb') ORDER BY name", con);
          SqlDataReader rdr = cmd.ExecuteReader();
          // Cleared only once ExecuteReader has returned, so a query that fails at once leaves the
          // earlier list in place.
          cmbDatabase.Items.Clear();
          while (rdr.Read()) cmbDatabase.Items.Add(rdr.GetString(0));
          rdr.Close();
        }
        catch (SqlException ex)
        {
          Global.MsgBox("10122", new string[] { ex.Message });
        }
        con.Close();
        if (cmbDatabase.Items.Count > 0) cmbDatabase.DroppedDown = true;
      }
      Cursor = Cursors.Default;
    }
  }
}
