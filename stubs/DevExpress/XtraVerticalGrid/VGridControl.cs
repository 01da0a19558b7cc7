// Stand-in for the DevExpress WinForms suite (XtraVerticalGrid): a vertical grid whose rows show
// a caption and a value, the value taken by FieldName from a record of the bound table (or the
// row's own Value when unbound) and formatted by the row's Format. Shown on a ListView.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    public class VGridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class VGridControl : Control, ISupportInitialize
    {
        private readonly ListView list;
        private object dataSource;
        private BaseRow focusedRow;
        private int initCount;
        private bool syncing;

        public VGridControl()
        {
            Rows = new VGridRows(this);
            list = new ListView();
            list.Name = "rowList";
            list.View = View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            list.MultiSelect = false;
            list.HeaderStyle = ColumnHeaderStyle.None;
            list.Dock = DockStyle.Fill;
            list.Columns.Add("Caption", 94);
            list.Columns.Add("Value", 100);
            list.SelectedIndexChanged += delegate
            {
                if (!syncing && list.SelectedIndices.Count > 0)
                    FocusedRow = list.Items[list.SelectedIndices[0]].Tag as BaseRow;
            };
            list.MouseDoubleClick += delegate { OnDoubleClick(EventArgs.Empty); };
            Controls.Add(list);
        }

        public VGridRows Rows { get; private set; }
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();

        public int RowHeaderWidth
        {
            get { return list.Columns[0].Width; }
            set { list.Columns[0].Width = value; }
        }

        /// <summary>The ListView that shows the rows.</summary>
        public ListView RowList
        {
            get { return list; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshRows(); }
        }

        /// <summary>The focused row (the first row once rows exist).</summary>
        public BaseRow FocusedRow
        {
            get { return focusedRow; }
            set
            {
                focusedRow = value;
                SyncSelection();
            }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            RefreshRows();
        }

        /// <summary>The row's value in the record: the bound field, or the row's Value when unbound.</summary>
        public object GetCellValue(BaseRow row, int recordIndex)
        {
            DataTable t = Table();
            string field = row.Properties.FieldName;
            if (t != null && field.Length > 0)
            {
                if (recordIndex < 0 || recordIndex >= t.Rows.Count || !t.Columns.Contains(field))
                    return null;
                return t.Rows[recordIndex][field];
            }
            return row.Properties.Value;
        }

        public string GetCellDisplayText(BaseRow row, int recordIndex)
        {
            return row.Properties.Format.GetDisplayText(GetCellValue(row, recordIndex));
        }

        /// <summary>Acts as a double click on the focused row.</summary>
        public void PerformDoubleClick()
        {
            OnDoubleClick(EventArgs.Empty);
        }

        private DataTable Table()
        {
            if (dataSource is DataView)
                return ((DataView)dataSource).ToTable();
            return dataSource as DataTable;
        }

        /// <summary>Shows each row's caption and display text of the first record.</summary>
        internal void RefreshRows()
        {
            if (initCount > 0)
                return;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (BaseRow r in Rows)
            {
                ListViewItem item = new ListViewItem(r.Properties.Caption);
                item.SubItems.Add(GetCellDisplayText(r, 0));
                item.Tag = r;
                list.Items.Add(item);
            }
            list.EndUpdate();
            if ((focusedRow == null || !Rows.Contains(focusedRow)) && Rows.Count > 0)
                focusedRow = Rows[0];
            SyncSelection();
        }

        private void SyncSelection()
        {
            syncing = true;
            try
            {
                foreach (ListViewItem item in list.Items)
                    item.Selected = item.Tag == focusedRow;
            }
            finally
            {
                syncing = false;
            }
        }
    }

    public class VGridRows : Collection<BaseRow>
    {
        private readonly VGridControl grid;

        internal VGridRows(VGridControl grid)
        {
            this.grid = grid;
        }

        public void AddRange(BaseRow[] rows)
        {
            foreach (BaseRow r in rows)
                Add(r);
        }

        protected override void InsertItem(int index, BaseRow item)
        {
            item.Grid = grid;
            base.InsertItem(index, item);
            grid.RefreshRows();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            grid.RefreshRows();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            grid.RefreshRows();
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    public class RowProperties
    {
        private string caption = "";
        private string fieldName = "";
        private object value;

        internal BaseRow Row;

        public RowProperties()
        {
            Format.FormatType = FormatType.None;
        }

        public string CustomizationCaption { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Changed(); }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value ?? ""; Changed(); }
        }

        /// <summary>The row's value when the grid has no bound field for it.</summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; Changed(); }
        }

        private void Changed()
        {
            if (Row != null && Row.Grid != null)
                Row.Grid.RefreshRows();
        }
    }

    public class BaseRow
    {
        public BaseRow()
        {
            Properties = new RowProperties();
            Properties.Row = this;
        }

        public string Name { get; set; } = "";
        public RowProperties Properties { get; private set; }
        public VGridControl Grid { get; internal set; }
    }

    public class EditorRow : BaseRow
    {
    }
}
