// Stand-in for the DevExpress WinForms suite (XtraGrid views and columns): a view shows the rows
// of a DataView in its visible columns (VisibleIndex order, DisplayFormat applied), keeps the
// focused row, hosts in-place editors built from a column's ColumnEdit, and saves its column
// layout as XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        protected int initCount;

        public GridControl GridControl { get; set; }
        public string Name { get; set; } = "";

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            OnLayoutChanged();
        }

        internal virtual void OnLayoutChanged()
        {
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        public bool ColumnAutoWidth { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        /// <summary>
        /// Only stored: this stub never draws a group panel, while in DevExpress a true value shows
        /// the panel above the column headers where columns are dragged to group rows.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        /// <summary>
        /// Only stored: this stub has no row filtering, so this and OptionsFilter.AllowFilter
        /// change nothing, unlike DevExpress, where they control the filter buttons in column
        /// headers.
        /// </summary>
        public bool AllowFilter { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        /// <summary>
        /// Only stored: this stub never draws detail tabs, unlike DevExpress, where a true value
        /// shows tabs naming the detail levels over a master row's expanded details.
        /// </summary>
        public bool ShowDetailTabs { get; set; } = true;
    }

    public class GridView : BaseView
    {
        private DataView data;
        private DataGridView grid;
        private int focused = GridControl.InvalidRowHandle;
        private bool building;
        private TextEdit activeEditor;
        private GridColumn editorColumn;
        private int editorRow;
        private string editorText;

        public GridView()
        {
            Columns = new ColumnCollection<GridView, GridColumn>(this, (c, o) => c.View = o, OnLayoutChanged);
        }

        public event EventHandler DoubleClick;

        public ColumnCollection<GridView, GridColumn> Columns { get; private set; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();

        public int RowCount
        {
            get { return data == null ? 0 : data.Count; }
        }

        private bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < RowCount;
        }

        public int FocusedRowHandle
        {
            get { return focused; }
            set
            {
                if (!IsValidRowHandle(value))
                    value = RowCount == 0 ? GridControl.InvalidRowHandle : Math.Max(0, Math.Min(value, RowCount - 1));
                SetFocus(value, true);
            }
        }

        public GridColumn FocusedColumn { get; set; }

        /// <summary>The in-place editor shown by ShowEditor (null when none).</summary>
        public TextEdit ActiveEditor
        {
            get { return activeEditor; }
        }

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? data[rowHandle] : null;
        }

        /// <summary>
        /// Private here, as is SetRowCellValue, while DevExpress makes GetRowCellValue and
        /// SetRowCellValue public members of the view.
        /// </summary>
        private object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRowView r = GetRow(rowHandle) as DataRowView;
            if (r == null || fieldName == null || !r.Row.Table.Columns.Contains(fieldName))
                return null;
            return r[fieldName];
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetRowCellValue(focused, fieldName);
        }

        /// <summary>Writes value into the row's field (converted to the column's type).</summary>
        private void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRowView r = GetRow(rowHandle) as DataRowView;
            DataRow row = r == null ? null : r.Row;
            if (row == null || fieldName == null || !row.Table.Columns.Contains(fieldName))
                return;
            DataColumn col = row.Table.Columns[fieldName];
            if (value == null || (value is string && ((string)value).Length == 0 && col.DataType != typeof(string)))
                value = DBNull.Value;
            else if (value != DBNull.Value && col.DataType != value.GetType())
            {
                try
                {
                    value = Convert.ChangeType(value, col.DataType, CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                }
            }
            row[fieldName] = value;
        }

        public void SetFocusedRowCellValue(string fieldName, object value)
        {
            SetRowCellValue(focused, fieldName, value);
        }

        /// <summary>
        /// Opens the in-place editor of the focused cell (FocusedColumn, or the first editable
        /// visible column): an editor made from the column's ColumnEdit (a text editor without
        /// one), whose Properties is that item, placed over the cell with the GridControl as Parent.
        /// </summary>
        public void ShowEditor()
        {
            CloseEditor(true);
            GridColumn col = FocusedColumn;
            if (col == null)
            {
                foreach (GridColumn c in VisibleColumns())
                {
                    if (c.OptionsColumn.AllowEdit)
                    {
                        col = c;
                        break;
                    }
                }
            }
            if (col == null || GridControl == null || !IsValidRowHandle(focused) || !OptionsBehavior.Editable
                || !col.OptionsColumn.AllowEdit)
                return;
            RepositoryItem item = col.ColumnEdit ?? new RepositoryItemTextEdit();
            TextEdit edit = item.CreateEditor();
            if (edit == null)
                return;
            FocusedColumn = col;
            edit.Name = "inplace_" + col.FieldName;
            edit.EditValue = GetRowCellValue(focused, col.FieldName);
            edit.Tag = null;
            Rectangle r = Rectangle.Empty;
            if (grid != null && col.GridIndex >= 0 && col.GridIndex < grid.Columns.Count && focused < grid.RowCount)
                r = grid.GetCellDisplayRectangle(col.GridIndex, focused, false);
            if (r.IsEmpty)
                r = new Rectangle(0, 0, Math.Max(col.Width, 60), edit.Height);
            if (grid != null)
                r.Offset(grid.Location);
            edit.Bounds = r;
            edit.KeyDown += Editor_KeyDown;
            GridControl.Controls.Add(edit);
            edit.BringToFront();
            activeEditor = edit;
            editorColumn = col;
            editorRow = focused;
            editorText = edit.Text;
            GridControl.FocusedView = this;
            if (GridControl.Visible && GridControl.IsHandleCreated)
                edit.Focus();
        }

        private void CloseEditor(bool post)
        {
            TextEdit edit = activeEditor;
            if (edit == null)
                return;
            activeEditor = null;
            if (post && edit.Text != editorText)
                SetRowCellValue(editorRow, editorColumn.FieldName, edit.EditValue);
            edit.KeyDown -= Editor_KeyDown;
            if (edit.Parent != null)
                edit.Parent.Controls.Remove(edit);
            edit.Dispose();
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            PopupBaseEdit p = sender as PopupBaseEdit;
            if (p != null && p.IsPopupOpen)
                return;
            if (e.KeyCode == Keys.Enter)
                CloseEditor(true);
            else if (e.KeyCode == Keys.Escape)
                CloseEditor(false);
        }

        internal void RaiseDoubleClick()
        {
            if (DoubleClick != null)
                DoubleClick(this, EventArgs.Empty);
        }

        /// <summary>Saves each column's Name, FieldName, VisibleIndex, Visible and Width.</summary>
        public void SaveLayoutToXml(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            List<GridColumn> visible = VisibleColumns();
            // Only the five column attributes named in the summary are written, in this stub's own
            // element layout, while DevExpress writes the view's layout, including sorting and
            // filtering, in its own XML format.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("GridLayout");
            doc.AppendChild(root);
            foreach (GridColumn c in Columns)
            {
                XmlElement e = doc.CreateElement("Column");
                e.SetAttribute("Name", c.Name);
                e.SetAttribute("FieldName", c.FieldName);
                e.SetAttribute("VisibleIndex", visible.IndexOf(c).ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("Visible", c.Visible ? "true" : "false");
                e.SetAttribute("Width", c.Width.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }
            doc.Save(path);
        }

        /// <summary>Restores what SaveLayoutToXml saved, matching columns by Name (or FieldName).</summary>
        public void RestoreLayoutFromXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement e in doc.GetElementsByTagName("Column"))
            {
                GridColumn c = null;
                string name = e.GetAttribute("Name");
                foreach (GridColumn x in Columns)
                {
                    if (name.Length > 0 ? x.Name == name : x.FieldName == e.GetAttribute("FieldName"))
                        c = x;
                }
                if (c == null)
                    continue;
                int w, vi;
                if (int.TryParse(e.GetAttribute("Width"), NumberStyles.Integer, CultureInfo.InvariantCulture, out w))
                    c.width = w;
                if (!int.TryParse(e.GetAttribute("VisibleIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out vi))
                    vi = -1;
                c.visibleIndex = e.GetAttribute("Visible") == "false" ? -1 : vi;
            }
            OnLayoutChanged();
        }

        /// <summary>The visible columns in VisibleIndex order.</summary>
        private List<GridColumn> VisibleColumns()
        {
            List<GridColumn> list = new List<GridColumn>();
            foreach (GridColumn c in Columns)
            {
                if (c.Visible)
                    list.Add(c);
            }
            List<GridColumn> order = new List<GridColumn>(Columns);
            list.Sort((a, b) => a.VisibleIndex != b.VisibleIndex ? a.VisibleIndex.CompareTo(b.VisibleIndex) : order.IndexOf(a).CompareTo(order.IndexOf(b)));
            return list;
        }

        internal void Attach(DataGridView target, DataView view)
        {
            CloseEditor(false);
            if (grid != target)
            {
                grid = target;
                grid.Tag = this;
                grid.CellValueNeeded += Grid_CellValueNeeded;
                grid.CellValuePushed += Grid_CellValuePushed;
                grid.CurrentCellChanged += Grid_CurrentCellChanged;
                grid.CellClick += Grid_CellClick;
                grid.DoubleClick += Grid_DoubleClick;
                grid.ColumnDisplayIndexChanged += Grid_ColumnChanged;
                grid.ColumnWidthChanged += Grid_ColumnChanged;
                grid.Scroll += delegate { CloseEditor(true); };
            }
            if (data != view)
            {
                if (data != null)
                    data.ListChanged -= Data_ListChanged;
                data = view;
                if (data != null)
                    data.ListChanged += Data_ListChanged;
            }
            Rebuild();
            SetFocus(RowCount > 0 ? 0 : GridControl.InvalidRowHandle, true);
        }

        internal override void OnLayoutChanged()
        {
            if (initCount == 0 && grid != null)
                Rebuild();
        }

        /// <summary>Rebuilds the grid's columns from the visible columns and applies the options.</summary>
        private void Rebuild()
        {
            if (grid == null)
                return;
            building = true;
            try
            {
                grid.RowCount = 0;
                grid.Columns.Clear();
                foreach (GridColumn c in Columns)
                    c.GridIndex = -1;
                foreach (GridColumn c in VisibleColumns())
                {
                    DataGridViewTextBoxColumn gc = new DataGridViewTextBoxColumn();
                    gc.Name = c.Name.Length > 0 ? c.Name : c.FieldName;
                    gc.HeaderText = c.Caption.Length > 0 ? c.Caption : c.FieldName;
                    gc.Width = Math.Max(c.Width, 5);
                    gc.FillWeight = gc.Width;
                    gc.MinimumWidth = 20;
                    gc.ReadOnly = !OptionsBehavior.Editable || !c.OptionsColumn.AllowEdit || c.ColumnEdit != null;
                    // Header clicks never sort in this stub, unlike DevExpress, where clicking a
                    // column header sorts the rows by default.
                    gc.SortMode = DataGridViewColumnSortMode.NotSortable;
                    gc.Tag = c;
                    c.GridIndex = grid.Columns.Add(gc);
                }
                grid.ReadOnly = !OptionsBehavior.Editable;
                grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
                grid.RowHeadersVisible = OptionsView.ShowIndicator;
                grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                grid.AlternatingRowsDefaultCellStyle.BackColor = OptionsView.EnableAppearanceEvenRow ? Color.FromArgb(240, 244, 250) : Color.Empty;
                grid.RowCount = grid.Columns.Count == 0 ? 0 : RowCount;
            }
            finally
            {
                building = false;
            }
            SyncCurrentCell();
        }

        private void SetFocus(int handle, bool syncGrid)
        {
            int old = focused;
            focused = handle;
            if (syncGrid)
                SyncCurrentCell();
            if (old != handle || syncGrid)
            {
                if (old != handle)
                    CloseEditor(true);
                if (GridControl != null && GridControl.MainView == this)
                    GridControl.UpdateDetail();
            }
        }

        private void SyncCurrentCell()
        {
            if (grid == null || !IsValidRowHandle(focused) || focused >= grid.RowCount || grid.Columns.Count == 0)
                return;
            DataGridViewCell cur = grid.CurrentCell;
            if (cur != null && cur.RowIndex == focused)
                return;
            int col = cur != null ? cur.ColumnIndex : 0;
            building = true;
            try
            {
                grid.CurrentCell = grid.Rows[focused].Cells[col];
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                building = false;
            }
        }

        private GridColumn ColumnAt(int index)
        {
            return index >= 0 && index < grid.Columns.Count ? grid.Columns[index].Tag as GridColumn : null;
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c != null && IsValidRowHandle(e.RowIndex))
                e.Value = c.DisplayFormat.GetDisplayText(GetRowCellValue(e.RowIndex, c.FieldName));
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c != null)
                SetRowCellValue(e.RowIndex, c.FieldName, e.Value);
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (building || grid.CurrentCell == null)
                return;
            FocusedColumn = ColumnAt(grid.CurrentCell.ColumnIndex);
            if (grid.CurrentCell.RowIndex != focused && IsValidRowHandle(grid.CurrentCell.RowIndex))
                SetFocus(grid.CurrentCell.RowIndex, false);
        }

        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (activeEditor != null && (c != editorColumn || e.RowIndex != editorRow))
                CloseEditor(true);
            if (c != null && e.RowIndex >= 0 && c.ColumnEdit != null && activeEditor == null)
            {
                FocusedColumn = c;
                ShowEditor();
            }
        }

        private void Grid_DoubleClick(object sender, EventArgs e)
        {
            if (GridControl != null)
                GridControl.RaiseDoubleClick(this);
            else
                RaiseDoubleClick();
        }

        private void Grid_ColumnChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (building)
                return;
            foreach (DataGridViewColumn dc in grid.Columns)
            {
                GridColumn c = dc.Tag as GridColumn;
                if (c != null)
                {
                    c.visibleIndex = dc.DisplayIndex;
                    c.width = dc.Width;
                }
            }
        }

        private void Data_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (grid == null)
                return;
            if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.NewIndex < grid.RowCount)
            {
                grid.InvalidateRow(e.NewIndex);
                return;
            }
            building = true;
            try
            {
                grid.RowCount = grid.Columns.Count == 0 ? 0 : RowCount;
            }
            finally
            {
                building = false;
            }
            grid.Invalidate();
            if (!IsValidRowHandle(focused))
                SetFocus(RowCount > 0 ? Math.Max(0, Math.Min(focused, RowCount - 1)) : GridControl.InvalidRowHandle, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseEditor(false);
                if (data != null)
                    data.ListChanged -= Data_ListChanged;
            }
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    /// <summary>A column of a GridView.</summary>
    public class GridColumn : ColumnBase
    {
        internal int width = 75;
        private RepositoryItem columnEdit;

        internal int GridIndex = -1;
        internal Views.Grid.GridView View;

        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        /// <summary>The repository item whose editor edits this column's cells in place.</summary>
        public RepositoryItem ColumnEdit
        {
            get { return columnEdit; }
            set { columnEdit = value; Changed(); }
        }

        /// <summary>A column made visible goes after the visible ones.</summary>
        internal override int NextVisibleIndex()
        {
            int n = 0;
            if (View != null)
            {
                foreach (GridColumn c in View.Columns)
                    n = Math.Max(n, c.visibleIndex + 1);
            }
            return n;
        }

        internal override void Changed()
        {
            if (View != null)
                View.OnLayoutChanged();
        }
    }
}
