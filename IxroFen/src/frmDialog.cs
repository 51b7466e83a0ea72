namespace IxroFen
{
  using System;
  using System.Drawing;
  using System.IO;
  using System.Windows.Forms;

  /// <summary>
  /// Base of the small connection dialogs: frmForm's look (a LightSteelBlue form with the white
  /// button panel) with OK and Cancel in the panel, and a maker for label + field rows.
  /// OK closes with DialogResult.OK only when CheckInput agrees.
  /// </summary>
  public class frmDialog : frmForm
  {
    protected System.Windows.Forms.Button cmdOK;
    protected System.Windows.Forms.Button cmdCancel;
    /// <summary>Top of the next row that AddRow places.</summary>
    protected int RowTop = 8;
    private int NextTabIndex = 0;
    protected const int FieldLeft = 150;

    public frmDialog()
    {
      InitializeDialog();
    }

    private void InitializeDialog()
    {
      this.cmdOK = new System.Windows.Forms.Button();
      this.cmdCancel = new System.Windows.Forms.Button();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // cmdOK
      // 
      this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdOK.Location = new System.Drawing.Point(8, 11);
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Size = new System.Drawing.Size(96, 27);
      this.cmdOK.TabIndex = 100;
      this.cmdOK.Text = "OK";
      this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
      // 
      // cmdCancel
      // 
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cmdCancel.Location = new System.Drawing.Point(112, 11);
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.Size = new System.Drawing.Size(88, 27);
      this.cmdCancel.TabIndex = 101;
      this.cmdCancel.Text = "Cancel";
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.cmdOK);
      this.panel1.Controls.Add(this.cmdCancel);
      this.panel1.TabIndex = 99;
      // 
      // frmDialog
      // 
      this.AcceptButton = this.cmdOK;
      this.CancelButton = this.cmdCancel;
      this.ControlBox = false;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.ClientSize = new System.Drawing.Size(400, 100);
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// A text across the whole width at the current row, for the caller's explanation.
    /// </summary>
    protected Label AddInfo(string text, int height)
    {
      Label lbl = new Label();
      lbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lbl.BackColor = Color.Transparent;
      lbl.Location = new Point(8, RowTop);
      lbl.Size = new Size(ClientSize.Width - 16, height);
      lbl.Tag = "NoTL";
      lbl.Text = text;
      Controls.Add(lbl);
      RowTop += height + 4;
      return lbl;
    }

    /// <summary>
    /// A caption at the left and the field beside it, at the current row; the next row goes below.
    /// </summary>
    protected T AddRow<T>(string caption, T field, int width) where T : Control
    {
      Label lbl = new Label();
      lbl.Location = new Point(8, RowTop + 3);
      lbl.Size = new Size(FieldLeft - 12, 16);
      lbl.Text = caption;
      field.Location = new Point(FieldLeft, RowTop);
      field.Width = width;
      field.TabIndex = NextTabIndex++;
      Controls.Add(lbl);
      Controls.Add(field);
      RowTop += Math.Max(26, field.Height + 6);
      return field;
    }

    /// <summary>
    /// A control across the whole width at the current row (a check box, a radio button).
    /// </summary>
    protected T AddLine<T>(T ctl, string text) where T : Control
    {
      ctl.Location = new Point(8, RowTop);
      ctl.Size = new Size(ClientSize.Width - 16, 20);
      ctl.Text = text;
      ctl.TabIndex = NextTabIndex++;
      Controls.Add(ctl);
      RowTop += 24;
      return ctl;
    }

    /// <summary>
    /// A small "..." button right of a field.
    /// </summary>
    protected Button AddBrowse(Control field, EventHandler click)
    {
      Button cmd = new Button();
      cmd.BackColor = Color.White;
      // 22 high: at 20 Mono leaves the dots out.
      cmd.Location = new Point(field.Right + 4, field.Top - 1);
      cmd.Size = new Size(25, 22);
      cmd.Text = "...";
      cmd.TabIndex = NextTabIndex++;
      cmd.Click += click;
      Controls.Add(cmd);
      return cmd;
    }

    /// <summary>
    /// Makes the form high enough for the rows placed so far and the button panel.
    /// </summary>
    protected void EndRows()
    {
      ClientSize = new Size(ClientSize.Width, RowTop + 4 + panel1.Height);
    }

    /// <summary>
    /// True when the folder holds the file; the file may be a pattern such as "*_*.mdb".
    /// </summary>
    public static bool FolderHasFile(string folder, string file)
    {
      try
      {
        if (file.IndexOf('*') >= 0 || file.IndexOf('?') >= 0)
          return Directory.Exists(folder) && Directory.GetFiles(folder, file).Length > 0;
        return File.Exists(Path.Combine(folder, file));
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Lets the user pick a folder for the text box, starting at its current folder.
    /// </summary>
    protected void BrowseFolder(TextBox txt, string description)
    {
      FolderBrowserDialog fbd = new FolderBrowserDialog();
      fbd.Description = description;
      if (Directory.Exists(txt.Text)) fbd.SelectedPath = txt.Text;
      if (fbd.ShowDialog(this) == DialogResult.OK) txt.Text = fbd.SelectedPath;
    }

    /// <summary>
    /// Called on OK; returns false to keep the dialog open.
    /// </summary>
    protected virtual bool CheckInput()
    {
      return true;
    }

    private void cmdOK_Click(object sender, EventArgs e)
    {
      if (!CheckInput()) return;
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Translates captions, buttons and the title; what the user types or the caller fills in is
    /// left alone.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      Translate(this);
      base.OnLoad(e);
    }

    private static void Translate(Control ctl)
    {
      if (ctl is TextBoxBase || ctl is ListControl || ctl is UpDownBase) return;
      // The caller's own texts come translated already.
      if ("NoTL".Equals(ctl.Tag)) return;
      ctl.Text = Global.TL(ctl.Text);
      foreach (Control child in ctl.Controls) Translate(child);
    }
  }
}
