// Stand-in for the DevExpress WinForms suite (XtraLayout): a layout control that lays its items
// out one under another as a caption and a control, and saves and restores the items' captions,
// order and visibility as XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public bool ShowLoadButton { get; set; } = true;
        public string DefaultSaveDirectory { get; set; } = "";
    }

    public class BaseLayoutItem
    {
        private string text = "";
        private bool visible = true;

        internal LayoutControl Owner;

        public string Name { get; set; } = "";

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public bool TextVisible { get; set; } = true;

        protected void Changed()
        {
            if (Owner != null)
                Owner.PerformLayout();
        }
    }

    /// <summary>An item that shows a control with its caption (Text) at the left.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;

        public Control Control
        {
            get { return control; }
            set
            {
                control = value;
                if (Owner != null && value != null && value.Parent != Owner)
                    Owner.Controls.Add(value);
                Changed();
            }
        }
    }

    /// <summary>A group of items; the layout control's Root is one.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup()
        {
            Items = new LayoutItemCollection(this);
        }

        public LayoutItemCollection Items { get; private set; }

        public LayoutControlItem AddItem(string text, Control control)
        {
            LayoutControlItem item = new LayoutControlItem();
            item.Name = control == null ? "" : "item" + control.Name;
            item.Text = text;
            Items.Add(item);
            item.Control = control;
            return item;
        }

        internal void SetOwner(LayoutControl owner)
        {
            Owner = owner;
            foreach (BaseLayoutItem i in Items)
            {
                i.Owner = owner;
                LayoutControlGroup g = i as LayoutControlGroup;
                if (g != null)
                    g.SetOwner(owner);
                LayoutControlItem c = i as LayoutControlItem;
                if (owner != null && c != null && c.Control != null && c.Control.Parent != owner)
                    owner.Controls.Add(c.Control);
            }
        }
    }

    public class LayoutItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutControlGroup group;

        internal LayoutItemCollection(LayoutControlGroup group)
        {
            this.group = group;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem i in items)
                Add(i);
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            group.SetOwner(group.Owner);
            if (group.Owner != null)
                group.Owner.PerformLayout();
        }
    }

    public class LayoutControl : Control, ISupportInitialize
    {
        private LayoutControlGroup root;

        public LayoutControl()
        {
            Root = new LayoutControlGroup();
            Root.Name = "Root";
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                root = value ?? new LayoutControlGroup();
                root.SetOwner(this);
                PerformLayout();
            }
        }

        /// <summary>Every item: Root and, depth first, the items of each group.</summary>
        public List<BaseLayoutItem> Items
        {
            get
            {
                List<BaseLayoutItem> list = new List<BaseLayoutItem>();
                Collect(root, list);
                return list;
            }
        }

        public LayoutControlItem AddItem(string text, Control control)
        {
            return root.AddItem(text, control);
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }

        /// <summary>Saves each item's Name, Text, Visible and position.</summary>
        public void SaveLayoutToXml(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement("LayoutControl");
            doc.AppendChild(e);
            List<BaseLayoutItem> items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                XmlElement x = doc.CreateElement("Item");
                x.SetAttribute("Name", items[i].Name);
                x.SetAttribute("Text", items[i].Text);
                x.SetAttribute("Visible", items[i].Visible ? "true" : "false");
                x.SetAttribute("Index", i.ToString(CultureInfo.InvariantCulture));
                e.AppendChild(x);
            }
            doc.Save(path);
        }

        /// <summary>Restores what SaveLayoutToXml saved: captions, visibility and the order in each group.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            Dictionary<BaseLayoutItem, int> order = new Dictionary<BaseLayoutItem, int>();
            List<BaseLayoutItem> items = Items;
            foreach (XmlElement x in doc.GetElementsByTagName("Item"))
            {
                BaseLayoutItem item = items.Find(i => i.Name.Length > 0 && i.Name == x.GetAttribute("Name"));
                if (item == null)
                    continue;
                item.Text = x.GetAttribute("Text");
                item.Visible = x.GetAttribute("Visible") != "false";
                int n;
                if (int.TryParse(x.GetAttribute("Index"), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    order[item] = n;
            }
            foreach (BaseLayoutItem i in items)
            {
                LayoutControlGroup g = i as LayoutControlGroup;
                if (g == null)
                    continue;
                List<BaseLayoutItem> sorted = new List<BaseLayoutItem>(g.Items);
                List<BaseLayoutItem> original = new List<BaseLayoutItem>(g.Items);
                sorted.Sort((a, b) =>
                {
                    int ka = order.ContainsKey(a) ? order[a] : int.MaxValue;
                    int kb = order.ContainsKey(b) ? order[b] : int.MaxValue;
                    return ka != kb ? ka.CompareTo(kb) : original.IndexOf(a).CompareTo(original.IndexOf(b));
                });
                for (int k = 0; k < sorted.Count; k++)
                    g.Items[k] = sorted[k];
            }
            PerformLayout();
            Invalidate();
        }

        private static void Collect(LayoutControlGroup g, List<BaseLayoutItem> list)
        {
            list.Add(g);
            foreach (BaseLayoutItem i in g.Items)
            {
                LayoutControlGroup sub = i as LayoutControlGroup;
                if (sub != null)
                    Collect(sub, list);
                else
                    list.Add(i);
            }
        }

        /// <summary>The control items in order, each with its caption width.</summary>
        private List<LayoutControlItem> Rows()
        {
            List<LayoutControlItem> rows = new List<LayoutControlItem>();
            foreach (BaseLayoutItem i in Items)
            {
                LayoutControlItem c = i as LayoutControlItem;
                if (c != null && c.Control != null && c.Visible)
                    rows.Add(c);
            }
            return rows;
        }

        private int CaptionWidth(List<LayoutControlItem> rows)
        {
            int w = 0;
            foreach (LayoutControlItem r in rows)
            {
                if (r.TextVisible && r.Text.Length > 0)
                    w = Math.Max(w, TextRenderer.MeasureText(r.Text, Font).Width + 6);
            }
            return w;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (root == null)
                return;
            foreach (BaseLayoutItem i in Items)
            {
                LayoutControlItem c = i as LayoutControlItem;
                if (c != null && c.Control != null && c.Control.Visible != c.Visible)
                    c.Control.Visible = c.Visible;
            }
            List<LayoutControlItem> rows = Rows();
            int left = 4 + CaptionWidth(rows), y = 4;
            foreach (LayoutControlItem r in rows)
            {
                Control c = r.Control;
                c.SetBounds(left, y, Math.Max(20, ClientSize.Width - left - 4), c.Height);
                y += c.Height + 4;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (LayoutControlItem r in Rows())
            {
                if (r.TextVisible && r.Text.Length > 0)
                {
                    Rectangle b = new Rectangle(4, r.Control.Top, r.Control.Left - 4, r.Control.Height);
                    TextRenderer.DrawText(e.Graphics, r.Text, Font, b, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                }
            }
        }
    }
}
