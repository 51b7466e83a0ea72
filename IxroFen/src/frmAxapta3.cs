/*
 * Collects the object server logon in a dialog. The constructor fills the controls from the values
 * passed in, then sets which configuration controls are enabled. When the form is shown, focus
 * goes to the password if a user name is already filled in, else to the user name. The checkbox
 * handler keeps the choice by name and the choice by file apart.
 */
namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for the logon to the object server: user, password, server manager, object server and
  /// the client configuration (by name, or a configuration file). The caller reads the controls
  /// after OK.
  /// </summary>
  public class frmAxapta3 : frmDialog
  {
    public System.Windows.Forms.TextBox txtUser;
    public System.Windows.Forms.TextBox txtPassword;
    public System.Windows.Forms.TextBox txtServerManager;
    public System.Windows.Forms.TextBox txtObjectServer;
    public System.Windows.Forms.ComboBox cmbConfiguration;
    public System.Windows.Forms.CheckBox chkUseConfigurationFile;
    public System.Windows.Forms.TextBox txtConfigurationFileName;
    private System.Windows.Forms.Button cmdConfigurationFile;

    public frmAxapta3(string _User, string _ServerManager, string _ObjectServer, string _Configuration, bool _UseFile, string _ConfigFileName)
    {
      InitializeComponent();
      txtUser.Text = _User;
      txtServerManager.Text = _ServerManager;
      txtObjectServer.Text = _ObjectServer;
      cmbConfiguration.Text = _Configuration;
      chkUseConfigurationFile.Checked = _UseFile;
      txtConfigurationFileName.Text = _ConfigFileName;
      // Setting Checked to false, its default, raises no CheckedChanged event, so the handler is
      // run once here to match the enabled controls to the starting value; it does not use its
      // arguments.
      chkUseConfigurationFile_CheckedChanged(null, null);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmAxapta3";
      this.Text = "Axapta logon";
      this.ClientSize = new System.Drawing.Size(460, 100);
      this.txtUser = AddRow("User name", new TextBox(), 180);
      this.txtUser.Name = "txtUser";
      this.txtPassword = AddRow("Password", new TextBox(), 180);
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.PasswordChar = '*';
      this.txtServerManager = AddRow("Server manager", new TextBox(), 260);
      this.txtServerManager.Name = "txtServerManager";
      this.txtObjectServer = AddRow("Object server", new TextBox(), 260);
      this.txtObjectServer.Name = "txtObjectServer";
      this.cmbConfiguration = AddRow("Configuration", new ComboBox(), 260);
      this.cmbConfiguration.Name = "cmbConfiguration";
      this.chkUseConfigurationFile = AddLine(new CheckBox(), "Use configuration file");
      this.chkUseConfigurationFile.Name = "chkUseConfigurationFile";
      this.chkUseConfigurationFile.CheckedChanged += new System.EventHandler(this.chkUseConfigurationFile_CheckedChanged);
      this.txtConfigurationFileName = AddRow("Configuration file", new TextBox(), 260);
      this.txtConfigurationFileName.Name = "txtConfigurationFileName";
      this.cmdConfigurationFile = AddBrowse(this.txtConfigurationFileName, new EventHandler(this.cmdConfigurationFile_Click));
      EndRows();
      this.ResumeLayout(false);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (txtUser.Text != "") txtPassword.Select(); else txtUser.Select();
    }

    /// <summary>
    /// Either a configuration by name or a configuration file.
    /// </summary>
    private void chkUseConfigurationFile_CheckedChanged(object sender, EventArgs e)
    {
      cmbConfiguration.Enabled = !chkUseConfigurationFile.Checked;
      txtConfigurationFileName.Enabled = chkUseConfigurationFile.Checked;
      cmdConfigurationFile.Enabled = chkUseConfigurationFile.Checked;
    }

    private void cmdConfigurationFile_Click(object sender, EventArgs e)
    {
      OpenFileDialog ofd = new OpenFileDialog();
      // Configuration files (*.axc) are offered first, then all files.
      ofd.Filter = "*.axc|*.axc|*.*|*.*";
      ofd.FileName = txtConfigurationFileName.Text;
      // A cancelled dialog leaves the file name as it was; OK puts in the chosen full path.
      if (ofd.ShowDialog(this) == DialogResult.OK) txtConfigurationFileName.Text = ofd.FileName;
    }
  }
}
