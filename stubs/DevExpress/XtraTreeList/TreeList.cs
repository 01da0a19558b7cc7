// Stand-in for the DevExpress WinForms suite (XtraTreeList): an unbound tree of nodes holding one
// value per column, shown on a WinForms TreeView by the first visible column's value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Only the newly focused node is carried here. The DevExpress event arguments also give the
    /// previously focused node as OldNode.
    /// </summary>
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        public bool InvertSelection { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumns { get; set; } = true;
    }

    public class TreeList : Control, ISupportInitialize
    {
        /// <summary>
        /// A plain TreeView shows the nodes, so this stub draws no column headers or row indicator.
        /// The DevExpress control draws them when ShowColumns and ShowIndicator are set.
        /// </summary>
        private readonly TreeView view;
        private TreeListNode focusedNode;
        private int nextId;
        private bool syncing;

        public TreeList()
        {
            Columns = new ColumnCollection<TreeList, TreeListColumn>(this, (c, o) => c.TreeList = o, RefreshTexts);
            Nodes = new TreeListNodes(this, null);
            view = new TreeView();
            view.Name = "treeView";
            view.Dock = DockStyle.Fill;
            view.HideSelection = false;
            view.FullRowSelect = true;
            view.AfterSelect += delegate(object s, TreeViewEventArgs e)
            {
                if (!syncing)
                    FocusedNode = e.Node == null ? null : e.Node.Tag as TreeListNode;
            };
            view.MouseDoubleClick += delegate { OnDoubleClick(EventArgs.Empty); };
            Controls.Add(view);
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        public ColumnCollection<TreeList, TreeListColumn> Columns { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value == focusedNode)
                    return;
                focusedNode = value;
                syncing = true;
                try
                {
                    view.SelectedNode = value == null ? null : value.ViewNode;
                }
                finally
                {
                    syncing = false;
                }
                if (FocusedNodeChanged != null)
                    FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas the DevExpress control holds back
        /// layout and updates between the two calls.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUnboundLoad()
        {
            view.BeginUpdate();
        }

        public void EndUnboundLoad()
        {
            view.EndUpdate();
        }

        /// <summary>Adds a node with the values (one per column, by index) under parentNode (null: root).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            object[] values = nodeData as object[] ?? new object[] { nodeData };
            TreeListNode node = new TreeListNode(this, nextId++, values);
            (parentNode == null ? Nodes : parentNode.Nodes).AddNode(node);
            if (focusedNode == null)
                FocusedNode = node;
            return node;
        }

        /// <summary>Adds a node under the node of that Id (-1: root).</summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, parentNodeId < 0 ? null : FindNodeByID(parentNodeId));
        }

        private TreeListNode FindNodeByID(int id)
        {
            foreach (TreeListNode n in AllNodes())
            {
                if (n.Id == id)
                    return n;
            }
            return null;
        }

        /// <summary>The first node (depth first) whose value of that field equals value.</summary>
        public TreeListNode FindNodeByFieldValue(string fieldName, object value)
        {
            foreach (TreeListNode n in AllNodes())
            {
                object v = n.GetValue(fieldName);
                if (Equals(v, value) || (v != null && value != null && v.ToString() == value.ToString()))
                    return n;
            }
            return null;
        }

        public void ExpandAll()
        {
            view.ExpandAll();
        }

        /// <summary>Acts as a double click on the focused node.</summary>
        public void PerformDoubleClick()
        {
            OnDoubleClick(EventArgs.Empty);
        }

        /// <summary>Every node, depth first.</summary>
        internal IEnumerable<TreeListNode> AllNodes()
        {
            return AllNodes(Nodes);
        }

        private static IEnumerable<TreeListNode> AllNodes(TreeListNodes nodes)
        {
            foreach (TreeListNode n in nodes)
            {
                yield return n;
                foreach (TreeListNode c in AllNodes(n.Nodes))
                    yield return c;
            }
        }

        internal TreeNodeCollection ViewNodes(TreeListNode parent)
        {
            return parent == null ? view.Nodes : parent.ViewNode.Nodes;
        }

        /// <summary>The column whose value a node shows: the first visible one by VisibleIndex.</summary>
        internal int DisplayColumnIndex()
        {
            int best = -1;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Visible && (best < 0 || Columns[i].VisibleIndex < Columns[best].VisibleIndex))
                    best = i;
            }
            return best < 0 ? 0 : best;
        }

        internal void RefreshTexts()
        {
            foreach (TreeListNode n in AllNodes())
                n.UpdateText();
        }

        /// <summary>Called after all nodes were removed: ids start again, no node has the focus.</summary>
        internal void OnNodesCleared()
        {
            nextId = 0;
            FocusedNode = null;
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn : ColumnBase
    {
        internal TreeList TreeList;

        public int MinWidth { get; set; } = 20;

        internal override int NextVisibleIndex()
        {
            return 0;
        }

        internal override void Changed()
        {
            if (TreeList != null)
                TreeList.RefreshTexts();
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly object[] values;

        internal TreeListNode(TreeList tree, int id, object[] values)
        {
            TreeList = tree;
            Id = id;
            this.values = values;
            Nodes = new TreeListNodes(tree, this);
            ViewNode = new TreeNode();
            ViewNode.Tag = this;
        }

        internal readonly TreeList TreeList;
        internal readonly int Id;
        internal readonly TreeListNodes Nodes;
        internal readonly TreeNode ViewNode;

        /// <summary>The value of a column given by FieldName, TreeListColumn or index; null if none.</summary>
        public object GetValue(object column)
        {
            int i = IndexOf(column);
            return i >= 0 && i < values.Length ? values[i] : null;
        }

        private int IndexOf(object column)
        {
            if (column is int)
                return (int)column;
            TreeListColumn c = column as TreeListColumn ?? TreeList.Columns[Convert.ToString(column)];
            return c == null ? -1 : TreeList.Columns.IndexOf(c);
        }

        internal void UpdateText()
        {
            // Each node shows the value of one column only, as its TreeView text. The DevExpress
            // tree list draws a cell for every visible column.
            ViewNode.Text = Convert.ToString(GetValue(TreeList.DisplayColumnIndex()));
        }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> list = new List<TreeListNode>();
        private readonly TreeList tree;
        private readonly TreeListNode owner;

        internal TreeListNodes(TreeList tree, TreeListNode owner)
        {
            this.tree = tree;
            this.owner = owner;
        }

        internal void AddNode(TreeListNode node)
        {
            list.Add(node);
            node.UpdateText();
            tree.ViewNodes(owner).Add(node.ViewNode);
        }

        /// <summary>Removes the nodes (callers reach only the tree's top-level nodes).</summary>
        public void Clear()
        {
            list.Clear();
            tree.ViewNodes(owner).Clear();
            tree.OnNodesCleared();
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
