/*
 * Provides a GridEX grid with preset read-only styling, plus helpers to bind a DataTable and build
 * columns in code. The constructor fixes the look and behaviour. SetDataSource first runs
 * PreProcessGrid once, which passes each existing column caption through Global.TL. AddColumn
 * creates the root table on demand and sets formatting and alignment from the format string.
 * AllowSorting pushes its value onto the columns present when it is set.
 */
using System;
using Janus.Windows.GridEX;


using System.Data;
namespace IxroFen
{
	
	public class smGrid : Janus.Windows.GridEX.GridEX
	{
		private System.ComponentModel.Container components;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public  smGrid()
		{
            InitializeComponent();
            // Editing is off and grouping is disabled. The focus cell is yellow and alternate rows
            // get a light blue.
            this.AllowEdit = Janus.Windows.GridEX.InheritableBoolean.False;
            this.ColumnAutoResize = true;
            this.EmptyRows = true;
            this.GroupByBoxInfoText = "";
            this.GroupMode = Janus.Windows.GridEX.GroupMode.Disabled;
            this.HideColumnsWhenGrouped = Janus.Windows.GridEX.InheritableBoolean.True;
            this.HideSelection = Janus.Windows.GridEX.HideSelection.Highlight;
            this.RecordNavigator = false;
            this.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.True;
            this.FocusCellFormatStyle.BackColor = System.Drawing.Color.Yellow;
            this.AlternatingRowFormatStyle.BackColor = System.Drawing.Color.FromArgb(199, 234, 251);
            this.AlternatingColors = true;
            this.GridLineStyle = GridLineStyle.Solid;
            this.VisualStyle = VisualStyle.Office2003;
            this.GroupRowVisualStyle = GroupRowVisualStyle.Outlook;
            this.FocusStyle = FocusStyle.Solid;
		}

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
        }


        /// <summary>
        /// Set only after a non-empty column set has been processed, so captions are never passed
        /// through Global.TL twice.
        /// </summary>
        bool IsPreprocessed = false;
        public void PreProcessGrid()
        {
            if (IsPreprocessed) return;
            // RootTable may be null; the resulting exception is swallowed and the flag stays
            // false, so a later call can retry.
            try
            {
                if (this.RootTable.Columns.Count == 0) return;
            }
            catch { return; }
            IsPreprocessed = true;
            foreach (GridEXColumn c in this.RootTable.Columns)
            {
                c.Caption = Global.TL(c.Caption);
                // A column appears in the field chooser only if it is visible at this moment.
                c.ShowInFieldChooser = c.Visible;
            }

        }

        /// <summary>
        /// With a null table, DataMember is cleared. Otherwise DataMember takes the table name,
        /// such as "Orders", and a root table bound to it is created only when the grid has no
        /// tables yet.
        /// </summary>
        public void SetDataSource(System.Data.DataTable dt)
        {
            PreProcessGrid();
            this.DataSource = dt;
            if (dt == null) this.DataMember = "";
            else
            {
                this.DataMember = dt.TableName;
                if (this.Tables.Count == 0)
                {
                    GridEXTable t = new Janus.Windows.GridEX.GridEXTable();
                    t.DataMember = this.DataMember;
                    this.RootTable = t;
                }
            }
        }

        public GridEXColumn AddColumn(string Caption, string DataMember, string FormatString)
        {
            GridEXColumn c = new Janus.Windows.GridEX.GridEXColumn();

            c.Caption = Caption;
            // Dots are replaced, so "Customer.Name" becomes "Customer@Name", which also serves as
            // the column key. DataMember and FormatString must not be null.
            c.DataMember = DataMember.Replace(".", "@");
            c.Key =c.DataMember;
            c.Selectable = false;
            c.FormatString = FormatString;

            c.DefaultGroupFormatString = FormatString;
            c.TotalFormatString = FormatString;
            c.WordWrap = true;
            // A '#' in the format, such as "#,##0.00", right-aligns the header, and the cell text
            // follows the header alignment.
            if (FormatString.IndexOf("#") >= 0)
                c.HeaderAlignment = TextAlignment.Far;
            c.TextAlignment = c.HeaderAlignment;
            if (RootTable == null)
            {
                Janus.Windows.GridEX.GridEXTable t = new Janus.Windows.GridEX.GridEXTable();
                RootTable = t;
            
            }
            RootTable.Columns.Add(c);
            return c;
        }

        public GridEXColumn AddColumn(string Caption, string DataMember)
        {
            return AddColumn(Caption, DataMember, "");
        }

    

        bool _AllowSorting = true;
        public bool AllowSorting
        {
            get { return this._AllowSorting; }
            // Only columns present now are updated; columns added later keep their own AllowSort
            // setting.
            set
            {
                _AllowSorting = value;
                if (RootTable != null) { 
                foreach (GridEXColumn c in RootTable.Columns)
                {
                    c.AllowSort = _AllowSorting;
                    
                }
                }
            }
        }
	}
}
