/*
 * Adds a data folder row to the database location dialog and checks that folder before the base
 * dialog's own checks. OK fails on a missing data folder; otherwise the text is trimmed in place
 * and the base rules decide.
 */
namespace IxroFen
{
  using System;
  using System.IO;
  using System.Windows.Forms;

  /// <summary>
  /// The database location dialog with a second folder: where the administrations (*.mdb) are
  /// kept. It starts at the saved data folder; the caller reads txtDataFolder after OK.
  /// </summary>
  public class frmDatabaseLocationSS7Acc : frmDatabaseLocation
  {
    public System.Windows.Forms.TextBox txtDataFolder;

    public frmDatabaseLocationSS7Acc(string _InfoText, string _FileName, string _Folder, bool _AllowDb, string _DbServer, string _DbInfoText)
      : base(_InfoText, _FileName, _Folder, _AllowDb, _DbServer, _DbInfoText)
    {
      // Runs after the base layout, so the new row starts at the base's RowTop, and EndRows grows
      // the form to fit it.
      InitializeComponent();
      txtDataFolder.Text = Global.SnelStartV7accfolderData;
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.txtDataFolder = AddRow("Data folder", new TextBox(), 260);
      this.txtDataFolder.Name = "txtDataFolder";
      AddBrowse(this.txtDataFolder, new EventHandler(this.cmdDataFolder_Click));
      EndRows();
      this.Name = "frmDatabaseLocationSS7Acc";
      this.ResumeLayout(false);
    }

    protected override bool CheckInput()
    {
      if (!Directory.Exists(txtDataFolder.Text.Trim()))
      {
        Global.MsgBox("The folder '{0}' does not exist.", new string[] { txtDataFolder.Text.Trim() });
        txtDataFolder.Select();
        return false;
      }
      txtDataFolder.Text = txtDataFolder.Text.Trim();
      return base.CheckInput();
    }

    private void cmdDataFolder_Click(object sender, EventArgs e)
    {
      BrowseFolder(txtDataFolder, InfoText);
    }
  }
}
