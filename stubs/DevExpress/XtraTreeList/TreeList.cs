// Stand-in for the DevExpress WinForms suite (XtraTreeList): an unbound tree of nodes holding one
// value per column, shown on a WinForms TreeView by the first visible column's value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; private set; }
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
        private readonly TreeView view;
        private TreeListNode focusedNode;
        private int nextId;
        private bool syncing;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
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

        public TreeListColumnCollection Columns { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        /// <summary>The TreeView that shows the nodes.</summary>
        public TreeView TreeView
        {
            get { return view; }
        }

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value == focusedNode)
                    return;
                TreeListNode old = focusedNode;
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
                    FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(old, value));
            }
        }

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

        public TreeListNode FindNodeByID(int id)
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

        internal IEnumerable<TreeListNode> AllNodes()
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(Nodes.GetEnumerator());
            while (stack.Count > 0)
            {
                IEnumerator e = stack.Peek();
                if (!e.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                TreeListNode n = (TreeListNode)e.Current;
                yield return n;
                stack.Push(n.Nodes.GetEnumerator());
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

        /// <summary>Called after nodes were removed: a removed focused node loses the focus.</summary>
        internal void OnNodesRemoved()
        {
            if (Nodes.Count == 0)
                nextId = 0;
            if (focusedNode != null && !focusedNode.IsInTree())
                FocusedNode = null;
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private int visibleIndex = -1;
        private string fieldName = "";

        internal TreeList TreeList;

        public string Name { get; set; } = "";
        public string Caption { get; set; } = "";
        public int MinWidth { get; set; } = 20;
        public int Width { get; set; } = 75;

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value ?? ""; Changed(); }
        }

        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set
            {
                if (value != Visible)
                {
                    visibleIndex = value ? 0 : -1;
                    Changed();
                }
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { visibleIndex = value < 0 ? -1 : value; Changed(); }
        }

        private void Changed()
        {
            if (TreeList != null)
                TreeList.RefreshTexts();
        }
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeList owner;

        internal TreeListColumnCollection(TreeList owner)
        {
            this.owner = owner;
        }

        public TreeListColumn this[string fieldName]
        {
            get
            {
                foreach (TreeListColumn c in this)
                {
                    if (c.FieldName == fieldName)
                        return c;
                }
                return null;
            }
        }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn c in columns)
                Add(c);
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            item.TreeList = owner;
            base.InsertItem(index, item);
            owner.RefreshTexts();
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

        public TreeList TreeList { get; private set; }
        public int Id { get; private set; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; private set; }
        internal TreeNode ViewNode { get; private set; }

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
            ViewNode.Text = Convert.ToString(GetValue(TreeList.DisplayColumnIndex()));
        }

        internal bool IsInTree()
        {
            TreeListNode n = this;
            while (n.ParentNode != null)
                n = n.ParentNode;
            return TreeList.Nodes.Contains(n);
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

        public int Count
        {
            get { return list.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return list[index]; }
        }

        public bool Contains(TreeListNode node)
        {
            return list.Contains(node);
        }

        internal void AddNode(TreeListNode node)
        {
            node.ParentNode = owner;
            list.Add(node);
            node.UpdateText();
            tree.ViewNodes(owner).Add(node.ViewNode);
        }

        public void Clear()
        {
            list.Clear();
            tree.ViewNodes(owner).Clear();
            tree.OnNodesRemoved();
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
