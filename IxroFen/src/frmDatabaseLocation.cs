namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for the folder of the package; the folder must hold the file the caller names. When the
  /// caller allows it, a SQL server, database and administration can be given instead. After OK the
  /// caller reads SelectedFolder ("" when only a database was given) and the Selected* database
  /// values ("" when not filled in).
  /// </summary>
  public class frmDatabaseLocation : frmDialog
  {
    private System.Windows.Forms.Label lblInfo;
    private System.Windows.Forms.TextBox txtFolder;
    private System.Windows.Forms.Label lblDbInfo;
    private System.Windows.Forms.TextBox txtDbServer;
    private System.Windows.Forms.TextBox txtDbName;
    private System.Windows.Forms.TextBox txtAdminNr;
    private System.Windows.Forms.TextBox txtAdminName;
    protected string InfoText;
    protected string FileName;
    private bool AllowDb;

    public string SelectedFolder = "";
    public string SelectedDbServer = "";
    public string SelectedDbName = "";
    public string SelectedAdminNr = "";
    public string SelectedAdminName = "";

    /// <param name="_InfoText">What to look for, shown at the top</param>
    /// <param name="_FileName">The file (or pattern) the folder must hold</param>
    /// <param name="_Folder">Current folder</param>
    /// <param name="_AllowDb">Also offer a server and database</param>
    /// <param name="_DbServer">Current server</param>
    /// <param name="_DbInfoText">Text above the server and database</param>
    public frmDatabaseLocation(string _InfoText, string _FileName, string _Folder, bool _AllowDb, string _DbServer, string _DbInfoText)
    {
      InfoText = _InfoText;
      FileName = _FileName;
      AllowDb = _AllowDb;
      InitializeComponent();
      lblInfo.Text = _InfoText;
      txtFolder.Text = _Folder;
      if (AllowDb)
      {
        lblDbInfo.Text = _DbInfoText;
        txtDbServer.Text = _DbServer;
      }
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmDatabaseLocation";
      this.Text = "Database location";
      this.ClientSize = new System.Drawing.Size(460, 100);
      this.lblInfo = AddInfo("", 56);
      this.txtFolder = AddRow("Database folder", new TextBox(), 260);
      this.txtFolder.Name = "txtFolder";
      AddBrowse(this.txtFolder, new EventHandler(this.cmdFolder_Click));
      if (AllowDb)
      {
        RowTop += 8;
        this.lblDbInfo = AddInfo("", 44);
        this.txtDbServer = AddRow("Server", new TextBox(), 260);
        this.txtDbServer.Name = "txtDbServer";
        AddBrowse(this.txtDbServer, new EventHandler(this.cmdServer_Click));
        this.txtDbName = AddRow("Database name", new TextBox(), 260);
        this.txtDbName.Name = "txtDbName";
        this.txtAdminNr = AddRow("Administration number", new TextBox(), 100);
        this.txtAdminNr.Name = "txtAdminNr";
        this.txtAdminName = AddRow("Administration name", new TextBox(), 260);
        this.txtAdminName.Name = "txtAdminName";
      }
      EndRows();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// A folder without the file is refused, unless a database was given: then the folder is
    /// not needed and is handed back empty.
    /// </summary>
    protected override bool CheckInput()
    {
      string folder = txtFolder.Text.Trim();
      string dbName = AllowDb ? txtDbName.Text.Trim() : "";
      if (!FolderHasFile(folder, FileName))
      {
        if (dbName == "")
        {
          Global.MsgBox("The folder '{0}' does not contain the file '{1}'.", new string[] { folder, FileName });
          txtFolder.Select();
          return false;
        }
        folder = "";
      }
      SelectedFolder = folder;
      if (dbName != "")
      {
        SelectedDbServer = txtDbServer.Text.Trim();
        SelectedDbName = dbName;
        SelectedAdminNr = txtAdminNr.Text.Trim();
        SelectedAdminName = txtAdminName.Text.Trim();
      }
      return true;
    }

    private void cmdFolder_Click(object sender, EventArgs e)
    {
      BrowseFolder(txtFolder, InfoText);
    }

    private void cmdServer_Click(object sender, EventArgs e)
    {
      frmSQLServerList frm = new frmSQLServerList();
      if (frm.ShowDialog(this) == DialogResult.OK) txtDbServer.Text = frm.lbList.SelectedItem.ToString();
      frm.Close();
    }
  }
}
