// Stand-in for the DevExpress WinForms suite (XtraVerticalGrid): a vertical grid whose rows show
// a caption and a value, the value taken by FieldName from a record of the bound table (or the
// row's own Value when unbound) and formatted by the row's Format. Shown on a ListView.
using System;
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

    public class VGridControl : DataControl
    {
        private readonly ListView list;
        private BaseRow focusedRow;
        private bool syncing;

        public VGridControl()
        {
            Rows = new OwnedCollection<VGridControl, BaseRow>(this, (r, o) => r.Grid = o, RefreshData);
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

        public OwnedCollection<VGridControl, BaseRow> Rows { get; private set; }
        public VGridOptionsBehavior OptionsBehavior { get; } = new VGridOptionsBehavior();

        public int RowHeaderWidth
        {
            get { return list.Columns[0].Width; }
            set { list.Columns[0].Width = value; }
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

        /// <summary>The row's value in the record: the bound field, or the row's Value when unbound.</summary>
        private object GetCellValue(BaseRow row, int recordIndex)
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

        private DataTable Table()
        {
            if (DataSource is DataView)
                return ((DataView)DataSource).ToTable();
            return DataSource as DataTable;
        }

        /// <summary>Shows each row's caption and display text of the first record.</summary>
        internal override void RefreshData()
        {
            if (Initializing)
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
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    /// <summary>A row's caption, bound field (FieldName) or own Value, and display format.</summary>
    public class RowProperties : FieldItem
    {
        private object value;

        internal BaseRow Row;

        public string CustomizationCaption { get; set; }
        public FormatInfo Format { get; } = new FormatInfo();

        /// <summary>The row's value when the grid has no bound field for it.</summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; Changed(); }
        }

        internal override void Changed()
        {
            if (Row != null && Row.Grid != null)
                Row.Grid.RefreshData();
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
        internal VGridControl Grid;
    }

    public class EditorRow : BaseRow
    {
    }
}
