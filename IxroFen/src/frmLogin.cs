namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Asks for a login name and password; the caller reads both text boxes after OK.
  /// </summary>
  public class frmLogin : frmDialog
  {
    public System.Windows.Forms.TextBox txtLoginName;
    public System.Windows.Forms.TextBox txtPassword;

    public frmLogin(string _LoginName, string _Password)
    {
      InitializeComponent();
      txtLoginName.Text = _LoginName;
      txtPassword.Text = _Password;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "frmLogin";
      this.Text = "Login";
      this.ClientSize = new System.Drawing.Size(340, 100);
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
      // The name is usually known already, so the password is asked first.
      if (txtLoginName.Text != "") txtPassword.Select(); else txtLoginName.Select();
    }
  }
}
