/*
 * Shows a caller-supplied table of financial software entries in a grid and stores the chosen
 * row's values in Global. On load, the columns are defined, the table's default view is sorted by
 * Seqnr and bound, and the row whose Id equals Global.PlugId becomes current. Moving between rows
 * shows or hides an info text for the current Id. OK and a double-click on the grid run the same
 * handler, which writes the selection to Global and closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Invoke;

namespace IxroFen
{
	/// <summary>
	/// Summary description for frmSelectPlug.
	/// </summary>
	public class frmSelectPlug : IxroFen.frmForm
	{
		/// <summary>
		/// Read only in Load. Its DefaultView is sorted in place, so the caller's table view is
		/// changed too.
		/// </summary>
		DataTable dtPlugs;

		private smGrid smgPlugs;
		private System.Windows.Forms.CheckBox chkDefault;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Label lblExtraText;
		private System.Windows.Forms.PictureBox picPict1;
		private System.ComponentModel.Container components = null;

		public frmSelectPlug(DataTable _dtPlugs)
		{
			InitializeComponent();
			dtPlugs = _dtPlugs;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSelectPlug));
			this.smgPlugs = new smGrid();
			this.chkDefault = new System.Windows.Forms.CheckBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.lblExtraText = new System.Windows.Forms.Label();
			this.picPict1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.smgPlugs)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cmdCancel);
			this.panel1.Controls.Add(this.cmdOK);
			this.panel1.Location = new System.Drawing.Point(0, 462);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(478, 56);
			this.panel1.Controls.SetChildIndex(this.cmdOK, 0);
			this.panel1.Controls.SetChildIndex(this.cmdCancel, 0);
			// 
			// smgPlugs
			// 
			this.smgPlugs.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
			this.smgPlugs.AllowSorting = true;
			this.smgPlugs.AlternatingColors = true;
			this.smgPlugs.AlternatingRowFormatStyle.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(199)), ((System.Byte)(234)), ((System.Byte)(251)));
			this.smgPlugs.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top));
			this.smgPlugs.BuiltInTextsData = "<LocalizableData ID=\"LocalizableStrings\" Collection=\"true\"><GroupByBoxInfo /></L" +
				"ocalizableData>";
			this.smgPlugs.ColumnAutoResize = true;
			this.smgPlugs.ControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgPlugs.Cursor = System.Windows.Forms.Cursors.Default;
			this.smgPlugs.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.smgPlugs.EmptyRows = true;
			this.smgPlugs.FocusCellFormatStyle.BackColor = System.Drawing.Color.Yellow;
			this.smgPlugs.FocusStyle = Janus.Windows.GridEX.FocusStyle.Dotted;
			this.smgPlugs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.smgPlugs.GridLineStyle = Janus.Windows.GridEX.GridLineStyle.Dotted;
			this.smgPlugs.GroupMode = Janus.Windows.GridEX.GroupMode.Collapsed;
			this.smgPlugs.GroupRowVisualStyle = Janus.Windows.GridEX.GroupRowVisualStyle.Office2003;
			this.smgPlugs.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgPlugs.HideSelection = Janus.Windows.GridEX.HideSelection.Highlight;
			this.smgPlugs.Location = new System.Drawing.Point(7, 8);
			this.smgPlugs.Name = "smgPlugs";
			this.smgPlugs.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.True;
			this.smgPlugs.Size = new System.Drawing.Size(463, 358);
			this.smgPlugs.TabIndex = 55;
			this.smgPlugs.VisualStyle = Janus.Windows.GridEX.VisualStyle.Office2007;
			this.smgPlugs.DoubleClick += new System.EventHandler(this.cmdOK_Click);
			this.smgPlugs.SelectionChanged += new System.EventHandler(this.smgPlugs_SelectionChanged);
			// 
			// chkDefault
			// 
			this.chkDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.chkDefault.Location = new System.Drawing.Point(7, 441);
			this.chkDefault.Name = "chkDefault";
			this.chkDefault.Size = new System.Drawing.Size(277, 17);
			this.chkDefault.TabIndex = 57;
			this.chkDefault.Text = "Use this financial software as default";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdOK.Location = new System.Drawing.Point(7, 16);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(96, 34);
			this.cmdOK.TabIndex = 59;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdCancel.Location = new System.Drawing.Point(112, 16);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 34);
			this.cmdCancel.TabIndex = 60;
			this.cmdCancel.Text = "Cancel";
			// 
			// lblExtraText
			// 
			this.lblExtraText.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.lblExtraText.Location = new System.Drawing.Point(47, 374);
			this.lblExtraText.Name = "lblExtraText";
			this.lblExtraText.Size = new System.Drawing.Size(417, 57);
			this.lblExtraText.TabIndex = 58;
			// 
			// picPict1
			// 
			this.picPict1.Image = ((System.Drawing.Image)(resources.GetObject("picPict1.Image")));
			this.picPict1.Location = new System.Drawing.Point(7, 375);
			this.picPict1.Name = "picPict1";
			this.picPict1.Size = new System.Drawing.Size(40, 40);
			this.picPict1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picPict1.TabIndex = 59;
			this.picPict1.TabStop = false;
			// 
			// frmSelectPlug
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(478, 518);
			this.Controls.Add(this.picPict1);
			this.Controls.Add(this.lblExtraText);
			this.Controls.Add(this.chkDefault);
			this.Controls.Add(this.smgPlugs);
			this.Name = "frmSelectPlug";
			this.Text = "Please select financial software";
			this.Load += new System.EventHandler(this.frmSelectPlug_Load);
			this.Controls.SetChildIndex(this.smgPlugs, 0);
			this.Controls.SetChildIndex(this.chkDefault, 0);
			this.Controls.SetChildIndex(this.lblExtraText, 0);
			this.Controls.SetChildIndex(this.picPict1, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.smgPlugs)).EndInit();
			this.ResumeLayout(false);

		}

		private void frmSelectPlug_Load(object sender, System.EventArgs e)
		{
			// The designed size is the smallest the dialog can shrink to.
			this.MinimumSize = this.Size;
			smgPlugs.EnterKeyBehavior = Janus.Windows.GridEX.EnterKeyBehavior.NextCell;
			smgPlugs.TabKeyBehavior = Janus.Windows.GridEX.TabKeyBehavior.NextControl;
			smgPlugs.GroupByBoxVisible = false;

			Janus.Windows.GridEX.GridEXColumn col;
			col = smgPlugs.AddColumn("Financial software","Name");
			col.Width = 300;
			col.WordWrap  = true;
			col.MaxLines = 5;
			col = smgPlugs.AddColumn("Id","Id");
			col.Visible = false;
			col = smgPlugs.AddColumn("DocId","DocId");
			col.Visible = false;
			col = smgPlugs.AddColumn("Seqnr","Seqnr");
			col.Visible = false;
			col = smgPlugs.AddColumn("Version","Version");
			col.Width = 150;
			col = smgPlugs.AddColumn("Database","Database");
			col.Width = 200;

			// Sort by Seqnr before binding so the grid lists packages in sequence order.
			dtPlugs.DefaultView.Sort = "Seqnr";
			smgPlugs.SetDataSource(dtPlugs);

			Global.TranslateControls(this);

			// Walks the sorted view rather than the raw rows, so index i matches the grid row
			// position. If no Id matches, the grid keeps its own current row.
			for (int i = 0; i < dtPlugs.DefaultView.Count; i++)
			{
				System.Data.DataRowView dtr = dtPlugs.DefaultView[i];
				// Compares the two as strings, so an Id cell holding 7 matches a PlugId of 7
				// whatever the column's type.
				if (dtr["Id"].ToString() == Global.PlugId.ToString())
				{
					smgPlugs.Row = i;
					break;
				}
			}
			smgPlugs.Select();
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Id must parse as an int, or this throws before any setting is changed.
			Global.PlugId = int.Parse(smgPlugs.GetValue("Id").ToString());
			// Reset first, so a failed Pversion lookup leaves the version empty instead of the
			// previous choice.
			Global.PlugVersion = "";
			try
			{
				Global.PlugVersion = smgPlugs.GetValue("Pversion").ToString();
			}
			catch{}

			// If DocId is missing or not a number, PlugDocId keeps its previous value.
			try
			{
				Global.PlugDocId = int.Parse(smgPlugs.GetValue("DocId").ToString());
			}
			catch{}

			// SavePlugId is set on every OK, whether the box is checked or not.
			Global.SavePlugId = chkDefault.Checked;
			// Settings are written only when the default box is checked.
			if (chkDefault.Checked) Global.SaveSettings();
			this.DialogResult = DialogResult.OK;
			this.Close();
			Application.DoEvents();

		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void smgPlugs_SelectionChanged(object sender, System.EventArgs e)
		{
			// The lookup key is built from the current Id, so Id 3 gives "Infotext-3".
			string strL =  "Infotext-" + smgPlugs.GetValue("Id").ToString();
			string strR =  Global.TL(strL);
			// Global.TL returns something other than the key only when an info text exists for
			// this Id. Otherwise the label and picture are hidden.
			if (strL != strR)
			{
				lblExtraText.Visible = true;
				picPict1.Visible = true;
				// With a text, the label starts at 47, to the right of the picture at 7. Without
				// one, it spans the full grid width from 7.
				lblExtraText.Left = 47;
				lblExtraText.Width = 423;
				lblExtraText.Text = Global.TL("Infotext-" + smgPlugs.GetValue("Id").ToString());
			}
			else
			{
				lblExtraText.Visible = false;
				picPict1.Visible = false;
				lblExtraText.Left = 7;
				lblExtraText.Width = 463;
				lblExtraText.Text = "";
			}
		}

	}
}
