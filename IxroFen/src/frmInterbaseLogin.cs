namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for the InterBase server, the folder of the package's databases on it, and the login.
  /// The caller reads the four text boxes after OK.
  /// </summary>
  public class frmInterbaseLogin : frmDialog
  {
    public System.Windows.Forms.TextBox txtServer;
    public System.Windows.Forms.TextBox txtDataBaseFolder;
    public System.Windows.Forms.TextBox txtLoginName;
    public System.Windows.Forms.TextBox txtPassword;

    /// <param name="_DbType">The database kind the caller connects to ("IB"); this dialog serves InterBase only</param>
    public frmInterbaseLogin(string _Server, string _DataBaseFolder, string _LoginName, string _Password, string _DbType)
    {
      InitializeComponent();
      txtServer.Text = _Server;
      txtDataBaseFolder.Text = _DataBaseFolder;
      txtLoginName.Text = _LoginName;
      txtPassword.Text = _Password;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmInterbaseLogin";
      this.Text = "Interbase login";
      this.ClientSize = new System.Drawing.Size(460, 100);
      this.txtServer = AddRow("Server", new TextBox(), 260);
      this.txtServer.Name = "txtServer";
      this.txtDataBaseFolder = AddRow("Database folder", new TextBox(), 260);
      this.txtDataBaseFolder.Name = "txtDataBaseFolder";
      AddBrowse(this.txtDataBaseFolder, new EventHandler(this.cmdFolder_Click));
      this.txtLoginName = AddRow("Login name", new TextBox(), 180);
      this.txtLoginName.Name = "txtLoginName";
      this.txtPassword = AddRow("Password", new TextBox(), 180);
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.PasswordChar = '*';
      EndRows();
      this.ResumeLayout(false);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      txtPassword.Select();
    }

    private void cmdFolder_Click(object sender, EventArgs e)
    {
      BrowseFolder(txtDataBaseFolder, "");
    }
  }
}
