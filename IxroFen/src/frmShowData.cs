namespace IxroFen
{
  using System;
  using System.Data;
  using System.Windows.Forms;

  /// <summary>
  /// Shows the rows of one table of the selected plug, read the way the export reads them, so the
  /// user can check the data before exporting.
  /// </summary>
  public class frmShowData : frmDialog
  {
    public Plug oPlug;
    public Plug.Tables Table;
    private smGrid smgData;

    /// <param name="_Caption">The name of the table, shown as the title</param>
    public frmShowData(string _Caption)
    {
      InitializeComponent();
      this.Text = _Caption;
    }

    private void InitializeComponent()
    {
      this.smgData = new IxroFen.smGrid();
      ((System.ComponentModel.ISupportInitialize)(this.smgData)).BeginInit();
      this.SuspendLayout();
      // 
      // smgData
      // 
      this.smgData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.smgData.Location = new System.Drawing.Point(8, 8);
      this.smgData.Name = "smgData";
      this.smgData.Size = new System.Drawing.Size(624, 392);
      this.smgData.TabIndex = 0;
      // 
      // frmShowData
      // 
      this.Name = "frmShowData";
      this.Text = "Show data";
      this.cmdOK.Text = "Close";
      this.cmdCancel.Visible = false;
      this.CancelButton = this.cmdOK;
      this.FormBorderStyle = FormBorderStyle.Sizable;
      this.ClientSize = new System.Drawing.Size(640, 408 + panel1.Height);
      this.Controls.Add(this.smgData);
      ((System.ComponentModel.ISupportInitialize)(this.smgData)).EndInit();
      this.ResumeLayout(false);
    }

    protected override void OnLoad(EventArgs e)
    {
      // The title is the table name the caller passed; only the button text is translated.
      string caption = Text;
      base.OnLoad(e);
      Text = caption;
      MinimumSize = new System.Drawing.Size(320, 200);
      smgData.GroupByBoxVisible = false;
      smgData.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.False;
      Cursor = Cursors.WaitCursor;
      smgData.SetDataSource(ReadRows());
      Cursor = Cursors.Default;
    }

    /// <summary>
    /// King and the first audit file format give the whole table, which is corrected row by row;
    /// the other plugs stream it through InitTable and GetNextRow. Rows the plug drops (deleted or
    /// detached) are left out, and so are the internal "xxx_" columns, as in the export.
    /// </summary>
    private DataTable ReadRows()
    {
      DataTable dt = null;
      if (oPlug.CurrentPlug == Plug.Plugs.Plug2King || oPlug.CurrentPlug == Plug.Plugs.Plug7AuditFileXML)
      {
        DataTable dtTable = oPlug.GetRows(Table);
        if (dtTable != null)
        {
          dt = dtTable.Clone();
          for (int i = 0; i < dtTable.Rows.Count; i++) AddRow(dt, oPlug.CorrectRow(dtTable.Rows[i], Table));
        }
      }
      else if (oPlug.InitTable(Table, false))
      {
        for (DataRow[] rows = oPlug.GetNextRow(); rows != null; rows = oPlug.GetNextRow())
        {
          foreach (DataRow dr in rows)
          {
            if (dt == null) dt = dr.Table.Clone();
            AddRow(dt, dr);
          }
        }
      }
      if (dt == null) return new DataTable();
      for (int i = dt.Columns.Count - 1; i >= 0; i--)
      {
        if (dt.Columns[i].ColumnName.StartsWith("xxx_")) dt.Columns.RemoveAt(i);
      }
      return dt;
    }

    private static void AddRow(DataTable dt, DataRow dr)
    {
      if (dr.RowState != DataRowState.Deleted && dr.RowState != DataRowState.Detached) dt.Rows.Add(dr.ItemArray);
    }
  }
}
