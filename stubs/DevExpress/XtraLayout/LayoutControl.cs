// Stand-in for the DevExpress WinForms suite (XtraLayout): a layout control that lays its items
// out one under another as a caption and a control, and restores the items' captions, order and
// visibility from XML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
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

        private void Changed()
        {
            if (Owner != null)
                Owner.PerformLayout();
        }
    }

    /// <summary>An item that shows a control with its caption (Text) at the left.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; internal set; }
    }

    /// <summary>The group of items that is the layout control's Root.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        internal readonly List<LayoutControlItem> Items = new List<LayoutControlItem>();

        public LayoutControlItem AddItem(string text, Control control)
        {
            LayoutControlItem item = new LayoutControlItem();
            item.Name = control == null ? "" : "item" + control.Name;
            item.Text = text;
            item.Control = control;
            item.Owner = Owner;
            Items.Add(item);
            if (control != null)
                Owner.Controls.Add(control);
            Owner.PerformLayout();
            return item;
        }
    }

    public class LayoutControl : Control
    {
        public LayoutControl()
        {
            Root = new LayoutControlGroup();
            Root.Name = "Root";
            Root.Owner = this;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public LayoutControlGroup Root { get; private set; }

        /// <summary>Every item: Root, then its items.</summary>
        public List<BaseLayoutItem> Items
        {
            get
            {
                List<BaseLayoutItem> list = new List<BaseLayoutItem>();
                list.Add(Root);
                list.AddRange(Root.Items);
                return list;
            }
        }

        public LayoutControlItem AddItem(string text, Control control)
        {
            return Root.AddItem(text, control);
        }

        /// <summary>
        /// Restores the items' captions, visibility and order from a file of the form
        /// &lt;LayoutControl&gt;&lt;Item Name="" Text="" Visible="true" Index="0"/&gt;...&lt;/LayoutControl&gt;,
        /// matching items by Name.
        /// </summary>
        public void RestoreLayoutFromXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            Dictionary<BaseLayoutItem, int> order = new Dictionary<BaseLayoutItem, int>();
            List<BaseLayoutItem> items = Items;
            // This stub reads only each item's caption, visibility and Index from its own simple
            // XML form. DevExpress's RestoreLayoutFromXml reads the file written by
            // SaveLayoutToXml and restores the whole layout, including item sizes and positions.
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
            List<LayoutControlItem> original = new List<LayoutControlItem>(Root.Items);
            Root.Items.Sort((a, b) =>
            {
                int ka = order.ContainsKey(a) ? order[a] : int.MaxValue;
                int kb = order.ContainsKey(b) ? order[b] : int.MaxValue;
                return ka != kb ? ka.CompareTo(kb) : original.IndexOf(a).CompareTo(original.IndexOf(b));
            });
            PerformLayout();
            Invalidate();
        }

        /// <summary>The visible items with a control, in order.</summary>
        private List<LayoutControlItem> Rows()
        {
            return Root.Items.FindAll(c => c.Control != null && c.Visible);
        }

        /// <summary>
        /// Here every visible item that has a control is stacked in one column, and all captions
        /// share the widest caption's width plus 10 pixels. The DevExpress control instead places
        /// items by the rows, columns and nested groups of its layout tree.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Root == null)
                return;
            foreach (LayoutControlItem c in Root.Items)
            {
                if (c.Control != null && c.Control.Visible != c.Visible)
                    c.Control.Visible = c.Visible;
            }
            List<LayoutControlItem> rows = Rows();
            int left = 4, y = 4;
            foreach (LayoutControlItem r in rows)
            {
                if (r.Text.Length > 0)
                    left = Math.Max(left, TextRenderer.MeasureText(r.Text, Font).Width + 10);
            }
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
                if (r.Text.Length > 0)
                {
                    Rectangle b = new Rectangle(4, r.Control.Top, r.Control.Left - 4, r.Control.Height);
                    TextRenderer.DrawText(e.Graphics, r.Text, Font, b, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                }
            }
        }
    }
}
