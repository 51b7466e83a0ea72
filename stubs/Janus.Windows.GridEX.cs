// Stand-in for the Janus GridEX grid control (namespace Janus.Windows.GridEX), an outside library that no
// package registry serves. Written from its callers in IxroFen (smGrid, frmConnector, frmSelectDSN,
// frmSelectExportTables, frmSelectPlug and the connectors' progress calls), with only the members they use.
// It shows a bound DataTable in a WinForms DataGridView; filtering, the checked rows and the current row are
// kept here, over the table's rows in the order of the table's DefaultView sort.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Janus.Windows.GridEX
{
	public enum InheritableBoolean { True, False }
	public enum ButtonAppearance { Regular }
	public enum FocusStyle { Solid, ColumnHeader, Dotted }
	public enum GridLineStyle { Solid, Dotted }
	public enum GroupMode { Collapsed, Disabled }
	public enum GroupRowVisualStyle { Outlook2003, Office2003, Standard, Outlook }
	public enum HideSelection { Highlight }
	public enum VisualStyle { Office2003, Office2007 }
	public enum EnterKeyBehavior { None, NextCell }
	public enum TabKeyBehavior { NextControl }
	public enum ConditionOperator { Equal, BeginsWith }
	/// <summary>Near is the default; Far right-aligns.</summary>
	public enum TextAlignment { Near, Far }

	/// <summary>A style the designers set a colour on.</summary>
	public class GridEXFormatStyle
	{
		public Color BackColor { get; set; }
	}

	/// <summary>A style the designers set a button appearance on.</summary>
	public class GridEXControlStyle
	{
		public ButtonAppearance ButtonAppearance { get; set; }
	}

	/// <summary>
	/// The grid: a DataGridView showing the rows of the bound DataTable that pass the root table's filter.
	/// </summary>
	public class GridEX : UserControl, ISupportInitialize
	{
		private readonly DataGridView view = new DataGridView();
		private object dataSource;
		private DataView data;
		private readonly List<DataRow> rows = new List<DataRow>();
		private readonly HashSet<DataRow> checkedRows = new HashSet<DataRow>();
		private readonly GridEXRow filterRow;
		private GridEXTable rootTable;
		private int row = -1;
		private bool building, filling;
		private InheritableBoolean allowEdit = InheritableBoolean.False;
		private bool columnAutoResize = true;

		public GridEX()
		{
			filterRow = new GridEXRow(this, null);
			view.Dock = DockStyle.Fill;
			view.AllowUserToAddRows = false;
			view.AllowUserToDeleteRows = false;
			view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			view.MultiSelect = false;
			view.BackgroundColor = SystemColors.Window;
			view.CurrentCellChanged += ViewCurrentCellChanged;
			view.CellMouseClick += ViewCellMouseClick;
			view.CellValueChanged += ViewCellValueChanged;
			view.ColumnHeaderMouseClick += ViewColumnHeaderMouseClick;
			view.DoubleClick += delegate(object s, EventArgs e) { OnDoubleClick(e); };
			Controls.Add(view);
		}

		void ISupportInitialize.BeginInit() { ((ISupportInitialize)view).BeginInit(); }
		void ISupportInitialize.EndInit() { ((ISupportInitialize)view).EndInit(); }

		public event EventHandler SelectionChanged;
		public event CancelEventHandler ApplyingFilter;

		#region Properties the designers set

		public InheritableBoolean AllowEdit
		{
			get { return allowEdit; }
			set { allowEdit = value; ApplyColumns(); }
		}
		public bool ColumnAutoResize
		{
			get { return columnAutoResize; }
			set { columnAutoResize = value; ApplyColumns(); }
		}
		public InheritableBoolean RowHeaders
		{
			get { return view.RowHeadersVisible ? InheritableBoolean.True : InheritableBoolean.False; }
			set { view.RowHeadersVisible = value == InheritableBoolean.True; }
		}
		public bool AlternatingColors { get; set; }
		public GridEXFormatStyle AlternatingRowFormatStyle { get; } = new GridEXFormatStyle();
		/// <summary>
		/// In this stub this style and every setting after it down to TabKeyBehavior are only
		/// stored and change nothing in the view, unlike GridEX, where they set its focus look,
		/// grouping, navigator, visual style and key handling.
		/// </summary>
		public GridEXFormatStyle FocusCellFormatStyle { get; } = new GridEXFormatStyle();
		public GridEXControlStyle ControlStyle { get; } = new GridEXControlStyle();
		public GridEXControlStyle EditorsControlStyle { get; } = new GridEXControlStyle();
		public string BuiltInTextsData { get; set; }
		public bool EmptyRows { get; set; }
		public FocusStyle FocusStyle { get; set; }
		public GridLineStyle GridLineStyle { get; set; }
		public GroupMode GroupMode { get; set; }
		public GroupRowVisualStyle GroupRowVisualStyle { get; set; }
		public InheritableBoolean HideColumnsWhenGrouped { get; set; }
		public HideSelection HideSelection { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public string GroupByBoxInfoText { get; set; }
		public bool GroupByBoxVisible { get; set; }
		public bool RecordNavigator { get; set; }
		public EnterKeyBehavior EnterKeyBehavior { get; set; }
		public TabKeyBehavior TabKeyBehavior { get; set; }

		#endregion

		#region Binding and columns

		/// <summary>A DataTable (or null). Binding keeps the root table's columns, or makes one per data column when it has none.</summary>
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				DataTable dt = value as DataTable;
				// This stub binds only a DataTable and throws for any other source, unlike GridEX,
				// which also binds DataSets, DataViews and lists.
				if (value != null && dt == null) throw new ArgumentException("The grid binds to a DataTable.");
				dataSource = value;
				data = dt == null ? null : new DataView(dt, dt.DefaultView.RowFilter, dt.DefaultView.Sort, DataViewRowState.CurrentRows);
				checkedRows.Clear();
				if (rootTable == null) RootTable = new GridEXTable();
				else Rebuild();
			}
		}

		/// <summary>
		/// Stored but never read in this stub, unlike GridEX, which uses it to choose the member of
		/// the data source to show.
		/// </summary>
		public string DataMember { get; set; }

		public GridEXTable RootTable
		{
			get { return rootTable; }
			set
			{
				if (rootTable != null) rootTable.Grid = null;
				rootTable = value;
				if (value != null) value.Grid = this;
				Rebuild();
			}
		}

		public IList<GridEXTable> Tables
		{
			get { return rootTable == null ? new GridEXTable[0] : new GridEXTable[] { rootTable }; }
		}

		/// <summary>Remakes the view's columns from the root table, then its rows.</summary>
		internal void Rebuild()
		{
			if (building) return;
			building = true;
			try
			{
				filling = true;
				view.Columns.Clear();
				if (rootTable != null)
				{
					if (rootTable.Columns.Count == 0 && data != null)
						foreach (DataColumn dc in data.Table.Columns)
							rootTable.Columns.Add(new GridEXColumn { Key = dc.ColumnName, Caption = dc.ColumnName, DataMember = dc.ColumnName });
					foreach (GridEXColumn c in rootTable.Columns)
					{
						c.ViewColumn = c.ActAsSelector ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
						ApplyColumn(c);
						view.Columns.Add(c.ViewColumn);
					}
				}
			}
			finally { building = false; filling = false; }
			FillRows();
		}

		internal void ColumnChanged(GridEXColumn c)
		{
			if (building) return;
			if (c.ViewColumn == null || c.ViewColumn.DataGridView != view || (c.ViewColumn is DataGridViewCheckBoxColumn) != c.ActAsSelector)
				Rebuild();
			else
				ApplyColumn(c);
		}

		private void ApplyColumns()
		{
			if (rootTable == null) return;
			foreach (GridEXColumn c in rootTable.Columns)
				if (c.ViewColumn != null) ApplyColumn(c);
		}

		private void ApplyColumn(GridEXColumn c)
		{
			DataGridViewColumn v = c.ViewColumn;
			v.Name = c.Key;
			v.HeaderText = c.Caption;
			v.Visible = c.Visible;
			// The check column is toggled by the grid itself (ViewCellMouseClick), never by the view.
			v.ReadOnly = c.ActAsSelector || !(allowEdit == InheritableBoolean.True && c.Selectable);
			v.SortMode = c.AllowSort && !c.ActAsSelector ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
			v.Resizable = c.AllowSize ? DataGridViewTriState.True : DataGridViewTriState.False;
			if (c.Width > 0) { v.Width = c.Width; v.FillWeight = c.Width; }
			v.AutoSizeMode = columnAutoResize && c.AllowSize ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
			v.DefaultCellStyle.Format = c.FormatString;
			v.DefaultCellStyle.WrapMode = c.WordWrap ? DataGridViewTriState.True : DataGridViewTriState.False;
			v.DefaultCellStyle.Alignment = c.TextAlignment == TextAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
			v.HeaderCell.Style.Alignment = c.HeaderAlignment == TextAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
		}

		private static string Member(GridEXColumn c)
		{
			return string.IsNullOrEmpty(c.DataMember) ? c.Key : c.DataMember;
		}

		private GridEXColumn ColumnAt(int viewIndex)
		{
			if (rootTable != null)
				foreach (GridEXColumn c in rootTable.Columns)
					if (c.ViewColumn != null && c.ViewColumn.DataGridView == view && c.ViewColumn.Index == viewIndex) return c;
			return null;
		}

		#endregion

		#region Rows and values

		/// <summary>Fills the view with the bound rows that pass the filter; the current row stays on its data row when it still shows.</summary>
		internal void FillRows()
		{
			DataRow current = CurrentDataRow;
			rows.Clear();
			if (data != null)
				foreach (DataRowView v in data)
					if (rootTable == null || rootTable.Filter == null || rootTable.Filter.Matches(this, v.Row))
						rows.Add(v.Row);
			filling = true;
			try
			{
				view.Rows.Clear();
				if (view.Columns.Count > 0)
					foreach (DataRow r in rows) view.Rows.Add(Values(r));
				view.AlternatingRowsDefaultCellStyle.BackColor = AlternatingColors ? AlternatingRowFormatStyle.BackColor : Color.Empty;
			}
			finally { filling = false; }
			row = current != null ? rows.IndexOf(current) : -1;
			if (row < 0 && rows.Count > 0) row = 0;
			ShowRow();
			if (CurrentDataRow != current) OnSelectionChanged(EventArgs.Empty);
		}

		private object[] Values(DataRow r)
		{
			object[] values = new object[rootTable.Columns.Count];
			for (int i = 0; i < values.Length; i++) values[i] = CellValue(r, rootTable.Columns[i]);
			return values;
		}

		internal object CellValue(DataRow r, GridEXColumn c)
		{
			if (c.ActAsSelector) return checkedRows.Contains(r);
			string member = Member(c);
			return r.Table.Columns.Contains(member) ? r[member] : null;
		}

		internal void SetCellValue(DataRow r, GridEXColumn c, object value)
		{
			if (c.ActAsSelector) SetChecked(r, value is bool && (bool)value);
			else r[Member(c)] = value ?? DBNull.Value;
			ShowCell(r, c);
		}

		internal bool IsChecked(DataRow r) { return checkedRows.Contains(r); }

		internal void SetChecked(DataRow r, bool value)
		{
			if (value) checkedRows.Add(r); else checkedRows.Remove(r);
			foreach (GridEXColumn c in rootTable.Columns)
				if (c.ActAsSelector) ShowCell(r, c);
		}

		private void ShowCell(DataRow r, GridEXColumn c)
		{
			int i = rows.IndexOf(r);
			if (i < 0 || c.ViewColumn == null || c.ViewColumn.DataGridView != view) return;
			filling = true;
			try { view[c.ViewColumn.Index, i].Value = CellValue(r, c); }
			finally { filling = false; }
		}

		/// <summary>Shows the current row in the view.</summary>
		private void ShowRow()
		{
			filling = true;
			try
			{
				DataGridViewColumn first = null;
				foreach (DataGridViewColumn c in view.Columns)
					if (c.Visible) { first = c; break; }
				view.CurrentCell = row >= 0 && first != null ? view[first.Index, row] : null;
			}
			finally { filling = false; }
		}

		private DataRow CurrentDataRow
		{
			get { return row >= 0 && row < rows.Count ? rows[row] : null; }
		}

		/// <summary>Index of the current row among the shown rows, -1 for none.</summary>
		public int Row
		{
			get { return row; }
			set
			{
				if (value < -1 || value >= rows.Count) throw new ArgumentOutOfRangeException("value", value, "No such row in the grid.");
				if (value == row) return;
				row = value;
				ShowRow();
				OnSelectionChanged(EventArgs.Empty);
			}
		}

		public int RowCount
		{
			get { return rows.Count; }
		}

		/// <summary>The value of the current row for the column with this key; with no such column, the bound field of that name.</summary>
		/// <summary>The current row's value in this column, or null when there is no current row.</summary>
		public object GetValue(string columnKey)
		{
			DataRow r = CurrentDataRow;
			if (r == null) return null;
			GridEXColumn c = rootTable == null ? null : rootTable.Columns[columnKey];
			return c != null ? CellValue(r, c) : r[columnKey];
		}

		public void SetValue(string columnKey, object value)
		{
			DataRow r = CurrentDataRow ?? throw new InvalidOperationException("The grid has no current row.");
			GridEXColumn c = rootTable == null ? null : rootTable.Columns[columnKey];
			if (c != null) SetCellValue(r, c, value);
			else r[columnKey] = value ?? DBNull.Value;
		}

		public GridEXRow GetRow(int index)
		{
			return new GridEXRow(this, rows[index]);
		}

		public GridEXRow[] GetCheckedRows()
		{
			List<GridEXRow> result = new List<GridEXRow>();
			foreach (DataRow r in rows)
				if (checkedRows.Contains(r)) result.Add(new GridEXRow(this, r));
			return result.ToArray();
		}

		/// <summary>Reads every shown value again from the bound rows, then repaints.</summary>
		public override void Refresh()
		{
			if (rootTable != null && view.Columns.Count == rootTable.Columns.Count)
			{
				filling = true;
				try
				{
					for (int i = 0; i < rows.Count && i < view.Rows.Count; i++)
						for (int j = 0; j < rootTable.Columns.Count; j++)
							view[rootTable.Columns[j].ViewColumn.Index, i].Value = CellValue(rows[i], rootTable.Columns[j]);
				}
				finally { filling = false; }
			}
			base.Refresh();
		}

		#endregion

		#region Filtering

		/// <summary>The filter row: its cells hold the values typed to filter on (null when empty).</summary>
		public GridEXRow FilterRow
		{
			get { return filterRow; }
		}

		public void RemoveFilters()
		{
			filterRow.FilterValues.Clear();
			if (rootTable != null) rootTable.RemoveFilter();
		}

		/// <summary>
		/// A filter row cell changed: raises ApplyingFilter. Unless a handler cancels it or applies a filter
		/// itself, every filled cell then filters its column on values that begin with it.
		/// </summary>
		internal void FilterRowChanged()
		{
			CancelEventArgs e = new CancelEventArgs();
			GridEXFilterCondition before = rootTable == null ? null : rootTable.Filter;
			OnApplyingFilter(e);
			if (e.Cancel || rootTable == null || rootTable.Filter != before) return;
			GridEXFilterCondition set = new GridEXFilterCondition();
			foreach (KeyValuePair<GridEXColumn, object> kv in filterRow.FilterValues)
				set.AddCondition(new GridEXFilterCondition { Column = kv.Key, ConditionOperator = ConditionOperator.BeginsWith, Value1 = kv.Value });
			rootTable.ApplyFilter(set);
		}

		#endregion

		#region Events

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			EventHandler h = SelectionChanged;
			if (h != null) h(this, e);
		}

		protected virtual void OnApplyingFilter(CancelEventArgs e)
		{
			CancelEventHandler h = ApplyingFilter;
			if (h != null) h(this, e);
		}

		private void ViewCurrentCellChanged(object sender, EventArgs e)
		{
			// A click or a key makes its row current; filling guards the program's own changes.
			if (filling) return;
			int i = view.CurrentCell == null ? -1 : view.CurrentCell.RowIndex;
			if (i == row || i >= rows.Count) return;
			row = i;
			OnSelectionChanged(EventArgs.Empty);
		}

		private void ViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (filling || e.RowIndex < 0 || e.RowIndex >= rows.Count) return;
			GridEXColumn c = ColumnAt(e.ColumnIndex);
			if (c == null) return;
			try { SetCellValue(rows[e.RowIndex], c, view[e.ColumnIndex, e.RowIndex].Value); }
			catch (ArgumentException) { ShowCell(rows[e.RowIndex], c); }
		}

		private void ViewCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.RowIndex >= rows.Count) return;
			GridEXColumn c = ColumnAt(e.ColumnIndex);
			if (c != null && c.ActAsSelector && c.Selectable) SetChecked(rows[e.RowIndex], !IsChecked(rows[e.RowIndex]));
		}

		internal void ClearSort()
		{
			if (data == null) return;
			data.Sort = data.Table.DefaultView.Sort;
			FillRows();
		}

		private void ViewColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			GridEXColumn c = ColumnAt(e.ColumnIndex);
			if (c == null || !c.AllowSort || c.ActAsSelector || data == null || !data.Table.Columns.Contains(Member(c))) return;
			string sort = "[" + Member(c).Replace("]", "\\]") + "]";
			data.Sort = data.Sort == sort ? sort + " DESC" : sort;
			FillRows();
		}

		#endregion
	}

	/// <summary>The grid's table: its columns and its filter.</summary>
	public class GridEXTable
	{
		public GridEXTable() { Columns = new GridEXColumnCollection(this); SortKeys = new GridEXSortKeyCollection(this); }

		public string DataMember { get; set; }
		public GridEXColumnCollection Columns { get; private set; }
		public GridEXSortKeyCollection SortKeys { get; private set; }
		internal GridEX Grid { get; set; }
		internal GridEXFilterCondition Filter { get; private set; }

		public void ApplyFilter(GridEXFilterCondition condition)
		{
			Filter = condition;
			if (Grid != null) Grid.FillRows();
		}

		public void RemoveFilter()
		{
			Filter = null;
			if (Grid != null) Grid.FillRows();
		}
	}

	/// <summary>The sort the user chose with a header click; Clear puts back the bound table's order.</summary>
	public class GridEXSortKeyCollection
	{
		private readonly GridEXTable table;

		internal GridEXSortKeyCollection(GridEXTable table) { this.table = table; }

		public void Clear()
		{
			if (table.Grid != null) table.Grid.ClearSort();
		}
	}

	public class GridEXColumnCollection : Collection<GridEXColumn>
	{
		private readonly GridEXTable table;

		internal GridEXColumnCollection(GridEXTable table) { this.table = table; }

		/// <summary>The column with this key (case-insensitive), or null.</summary>
		public GridEXColumn this[string key]
		{
			get
			{
				foreach (GridEXColumn c in this)
					if (string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)) return c;
				return null;
			}
		}

		protected override void InsertItem(int index, GridEXColumn item)
		{
			base.InsertItem(index, item);
			item.Table = table;
			if (table.Grid != null) table.Grid.Rebuild();
		}
	}

	public class GridEXColumn
	{
		private string caption, formatString;
		private bool visible = true, selectable = true, wordWrap, allowSort = true, actAsSelector, allowSize = true;
		private int width;
		private TextAlignment headerAlignment, textAlignment;

		internal GridEXTable Table { get; set; }
		internal DataGridViewColumn ViewColumn { get; set; }

		private void Set<T>(ref T field, T value)
		{
			field = value;
			if (Table != null && Table.Grid != null) Table.Grid.ColumnChanged(this);
		}

		public string Key { get; set; }
		public string DataMember { get; set; }
		public string Caption { get { return caption; } set { Set(ref caption, value); } }
		public bool Visible { get { return visible; } set { Set(ref visible, value); } }
		public int Width { get { return width; } set { Set(ref width, value); } }
		public bool Selectable { get { return selectable; } set { Set(ref selectable, value); } }
		public string FormatString { get { return formatString; } set { Set(ref formatString, value); } }
		public bool WordWrap { get { return wordWrap; } set { Set(ref wordWrap, value); } }
		public TextAlignment HeaderAlignment { get { return headerAlignment; } set { Set(ref headerAlignment, value); } }
		public TextAlignment TextAlignment { get { return textAlignment; } set { Set(ref textAlignment, value); } }
		public bool AllowSort { get { return allowSort; } set { Set(ref allowSort, value); } }
		/// <summary>The column shows and sets the rows' check marks (GridEXRow.IsChecked).</summary>
		public bool ActAsSelector { get { return actAsSelector; } set { Set(ref actAsSelector, value); } }
		public bool AllowSize { get { return allowSize; } set { Set(ref allowSize, value); } }
		/// <summary>
		/// These four are only stored in this stub, while GridEX uses them for its field chooser,
		/// its group and total rows and the lines a row may take.
		/// </summary>
		public bool ShowInFieldChooser { get; set; }
		public string DefaultGroupFormatString { get; set; }
		public string TotalFormatString { get; set; }
		public int MaxLines { get; set; }
	}

	/// <summary>A shown row of the grid (over its bound DataRow), or the grid's filter row.</summary>
	public class GridEXRow
	{
		private readonly GridEX grid;
		internal readonly DataRow DataRow;
		internal readonly Dictionary<GridEXColumn, object> FilterValues = new Dictionary<GridEXColumn, object>();

		internal GridEXRow(GridEX grid, DataRow dataRow)
		{
			this.grid = grid;
			DataRow = dataRow;
			Cells = new GridEXCellCollection(grid, this);
		}

		public GridEXCellCollection Cells { get; private set; }

		public bool IsChecked
		{
			get { return DataRow != null && grid.IsChecked(DataRow); }
			set { if (DataRow != null) grid.SetChecked(DataRow, value); }
		}
	}

	public class GridEXCellCollection
	{
		private readonly GridEX grid;
		private readonly GridEXRow row;

		internal GridEXCellCollection(GridEX grid, GridEXRow row) { this.grid = grid; this.row = row; }

		public GridEXCell this[string key]
		{
			get
			{
				GridEXColumn c = grid.RootTable == null ? null : grid.RootTable.Columns[key];
				if (c == null) throw new ArgumentException("The grid has no column '" + key + "'.", "key");
				return new GridEXCell(grid, row, c);
			}
		}

		public GridEXCell this[GridEXColumn column]
		{
			get { return new GridEXCell(grid, row, column); }
		}
	}

	public class GridEXCell
	{
		private readonly GridEX grid;
		private readonly GridEXRow row;
		private readonly GridEXColumn column;

		internal GridEXCell(GridEX grid, GridEXRow row, GridEXColumn column) { this.grid = grid; this.row = row; this.column = column; }

		/// <summary>A data row's value in the column; in the filter row, the value to filter on (null when empty).</summary>
		public object Value
		{
			get
			{
				if (row.DataRow != null) return grid.CellValue(row.DataRow, column);
				object v;
				return row.FilterValues.TryGetValue(column, out v) ? v : null;
			}
			set
			{
				if (row.DataRow != null) { grid.SetCellValue(row.DataRow, column, value); return; }
				if (value == null || value == DBNull.Value || value as string == "") row.FilterValues.Remove(column);
				else row.FilterValues[column] = value;
				grid.FilterRowChanged();
			}
		}
	}

	/// <summary>A filter: a test of one column's value, and/or a set of conditions that must all hold.</summary>
	public class GridEXFilterCondition
	{
		private readonly List<GridEXFilterCondition> conditions = new List<GridEXFilterCondition>();

		public GridEXColumn Column { get; set; }
		public ConditionOperator ConditionOperator { get; set; }
		public object Value1 { get; set; }

		public void AddCondition(GridEXFilterCondition condition)
		{
			conditions.Add(condition);
		}

		internal bool Matches(GridEX grid, DataRow r)
		{
			if (Column != null)
			{
				object v = grid.CellValue(r, Column);
				string text = Convert.ToString(v), wanted = Convert.ToString(Value1);
				bool ok = ConditionOperator == ConditionOperator.BeginsWith
					? text.StartsWith(wanted, StringComparison.CurrentCultureIgnoreCase)
					: (v != null && v.Equals(Value1)) || string.Equals(text, wanted, StringComparison.CurrentCultureIgnoreCase);
				if (!ok) return false;
			}
			foreach (GridEXFilterCondition c in conditions)
				if (!c.Matches(grid, r)) return false;
			return true;
		}
	}
}
