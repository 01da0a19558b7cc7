// Stand-in for the DevExpress WinForms suite (XtraGrid): the grid control. It hosts a
// DataGridView for its main view and, when its level tree has a node, a second DataGridView below
// that shows the focused row's child rows of the node's relation.
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataControl
    {
        internal const int InvalidRowHandle = int.MinValue;

        private readonly DataGridView mainGrid;
        private DataGridView detailGrid;
        private Splitter detailSplitter;
        private BaseView mainView;
        private BaseView focusedView;
        private GridView detailView;

        public GridControl()
        {
            Views = new OwnedCollection<GridControl, BaseView>(this, (v, o) => v.GridControl = o, null);
            LevelTree = new GridLevelNode();
            RepositoryItems = new ItemCollection<RepositoryItem>();
            mainGrid = CreateGrid("mainGrid");
            mainGrid.Dock = DockStyle.Fill;
            Controls.Add(mainGrid);
        }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null)
                {
                    value.GridControl = this;
                    if (!Views.Contains(value))
                        Views.Insert(0, value);
                }
                RefreshData();
            }
        }

        /// <summary>All views of the grid; the main view is the first.</summary>
        public OwnedCollection<GridControl, BaseView> Views { get; private set; }

        public OwnedCollection<GridControl, BaseView> ViewCollection
        {
            get { return Views; }
        }

        /// <summary>The view that last had the focus (the main view at first).</summary>
        public BaseView FocusedView
        {
            get { return focusedView ?? MainView; }
            internal set { focusedView = value; }
        }

        public GridLevelNode LevelTree { get; private set; }

        public ItemCollection<RepositoryItem> RepositoryItems { get; private set; }

        /// <summary>The grid that shows the detail level (null without a level node).</summary>
        public DataGridView DetailGrid
        {
            get { return detailGrid; }
        }

        /// <summary>Acts as a double click on the focused row of the main view.</summary>
        public override void PerformDoubleClick()
        {
            RaiseDoubleClick(MainView as GridView);
        }

        internal void RaiseDoubleClick(GridView view)
        {
            if (view != null)
                view.RaiseDoubleClick();
            OnDoubleClick(EventArgs.Empty);
        }

        /// <summary>Binds the main view to DataSource and sets up the detail level.</summary>
        internal override void RefreshData()
        {
            if (Initializing)
                return;
            GridView main = MainView as GridView;
            if (main == null && Views.Count > 0)
                main = Views[0] as GridView;
            if (main == null)
                return;
            main.Attach(mainGrid, ToDataView(DataSource));

            GridLevelNode node = null;
            foreach (GridLevelNode n in LevelTree.Nodes)
            {
                if (n.LevelTemplate is GridView)
                {
                    node = n;
                    break;
                }
            }
            detailView = node == null ? null : (GridView)node.LevelTemplate;
            if (detailView != null && detailGrid == null)
            {
                detailGrid = CreateGrid("detailGrid");
                detailGrid.Dock = DockStyle.Bottom;
                detailGrid.Height = Math.Max(60, Height / 3);
                detailSplitter = new Splitter();
                detailSplitter.Dock = DockStyle.Bottom;
                Controls.Add(detailSplitter);
                Controls.Add(detailGrid);
                mainGrid.BringToFront();
            }
            if (detailView != null)
            {
                detailView.GridControl = this;
                UpdateDetail();
            }
        }

        /// <summary>Shows the focused main row's child rows in the detail view.</summary>
        internal void UpdateDetail()
        {
            GridView main = MainView as GridView;
            if (detailView == null || main == null || detailGrid == null)
                return;
            DataView child = null;
            DataRowView row = main.GetRow(main.FocusedRowHandle) as DataRowView;
            GridLevelNode node = null;
            foreach (GridLevelNode n in LevelTree.Nodes)
            {
                if (n.LevelTemplate == detailView)
                    node = n;
            }
            if (row != null && node != null)
            {
                DataRelation rel = row.Row.Table.ChildRelations[node.RelationName];
                if (rel != null)
                    child = row.CreateChildView(rel);
            }
            detailView.Attach(detailGrid, child);
        }

        private static DataView ToDataView(object source)
        {
            if (source is DataView)
                return (DataView)source;
            if (source is DataTable)
                return new DataView((DataTable)source);
            return null;
        }

        private DataGridView CreateGrid(string name)
        {
            DataGridView g = new DataGridView();
            g.Name = name;
            g.VirtualMode = true;
            g.AutoGenerateColumns = false;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.AllowUserToOrderColumns = true;
            g.AllowUserToResizeRows = false;
            g.MultiSelect = false;
            g.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            g.RowHeadersWidth = 24;
            g.BackgroundColor = System.Drawing.SystemColors.Window;
            g.Enter += delegate
            {
                GridView v = g.Tag as GridView;
                if (v != null)
                    focusedView = v;
            };
            return g;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BaseView v in Views)
                    v.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A level of the grid: the detail view (LevelTemplate) shown for the rows of the named
    /// relation. The grid's LevelTree is the root node.
    /// </summary>
    public class GridLevelNode
    {
        public GridLevelNode()
        {
            Nodes = new ItemCollection<GridLevelNode>();
        }

        public string RelationName { get; set; } = "";
        public BaseView LevelTemplate { get; set; }
        public ItemCollection<GridLevelNode> Nodes { get; private set; }
    }
}
