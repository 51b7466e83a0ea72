/*
 * Fills a sorted list with the SQL Server instances that SqlDataSourceEnumerator finds once the
 * window shows, and lets OK close only with an item selected. A failed search is logged and, like
 * an empty one, ends in a message; otherwise the first server in sorted order is preselected.
 */
namespace IxroFen
{
  using System;
  using System.Data;
  using System.Windows.Forms;

  /// <summary>
  /// Lists the SQL Server instances that answer on the network; the caller reads
  /// lbList.SelectedItem after OK (OK needs a selection).
  /// </summary>
  public class frmSQLServerList : frmDialog
  {
    public System.Windows.Forms.ListBox lbList;

    public frmSQLServerList()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.lbList = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // lbList
      // 
      this.lbList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.lbList.IntegralHeight = false;
      this.lbList.Location = new System.Drawing.Point(8, 8);
      this.lbList.Name = "lbList";
      this.lbList.Size = new System.Drawing.Size(264, 240);
      this.lbList.Sorted = true;
      this.lbList.TabIndex = 0;
      this.lbList.DoubleClick += new System.EventHandler(this.lbList_DoubleClick);
      // 
      // frmSQLServerList
      // 
      this.Name = "frmSQLServerList";
      this.Text = "SQL servers";
      this.ClientSize = new System.Drawing.Size(280, 256 + panel1.Height);
      this.Controls.Add(this.lbList);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// The search takes some seconds, so it runs once the window shows.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      Cursor = Cursors.WaitCursor;
      // Lets the wait cursor and the newly shown window paint before GetDataSources blocks the UI
      // thread.
      Application.DoEvents();
      try
      {
        DataTable dt = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();
        foreach (DataRow dr in dt.Rows)
        {
          // A named instance is addressed as server\instance.
          string server = dr["ServerName"].ToString();
          if (dr["InstanceName"].ToString() != "") server += "\\" + dr["InstanceName"].ToString();
          lbList.Items.Add(server);
        }
      }
      catch (Exception ex)
      {
        Global.LogFileWrite("Zoeken naar SQL servers mislukt: " + ex.Message);
      }
      Cursor = Cursors.Default;
      if (lbList.Items.Count == 0) Global.MsgBox("No SQL servers were found.");
      else lbList.SelectedIndex = 0;
    }

    protected override bool CheckInput()
    {
      return lbList.SelectedItem != null;
    }

    private void lbList_DoubleClick(object sender, EventArgs e)
    {
      // PerformClick goes through cmdOK_Click, so CheckInput still decides whether the dialog
      // closes.
      if (lbList.SelectedItem != null) cmdOK.PerformClick();
    }
  }
}
