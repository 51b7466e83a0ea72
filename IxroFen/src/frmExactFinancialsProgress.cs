namespace IxroFen
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// The ODBC dialog of frmExactFinancials on the settings of the Progress database, with the
  /// password that goes with the DSN (the caller reads txtPassword after OK; it is not saved) and
  /// the prefix of the table names.
  /// </summary>
  public class frmExactFinancialsProgress : frmExactFinancials
  {
    public frmExactFinancialsProgress() : base(true)
    {
      this.Name = "frmExactFinancialsProgress";
      ShowSettings(Global.ExactFinancialsProgressConnectMethod, Global.ExactFinancialsProgressDSN, Global.ExactFinancialsProgressODBCDriver,
        Global.ExactFinancialsProgressDbName, Global.ExactFinancialsProgressDbUID, Global.ExactFinancialsProgressDbPWD, Global.ExactFinancialsProgressConnectString);
      txtPrefix.Text = Global.ExactFinancialsProgressPrefix;
    }

    protected override bool CheckInput()
    {
      Global.ExactFinancialsProgressConnectMethod = ConnectMethod;
      Global.ExactFinancialsProgressDSN = txtDSN.Text.Trim();
      Global.ExactFinancialsProgressODBCDriver = cmbODBCDriver.Text.Trim();
      Global.ExactFinancialsProgressDbName = txtDatabase.Text.Trim();
      Global.ExactFinancialsProgressDbUID = txtUID.Text.Trim();
      Global.ExactFinancialsProgressDbPWD = txtPWD.Text;
      Global.ExactFinancialsProgressConnectString = txtConnectString.Text.Trim();
      Global.ExactFinancialsProgressPrefix = txtPrefix.Text;
      return true;
    }
  }
}
