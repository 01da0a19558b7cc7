// Stand-in for the DevExpress WinForms suite (XtraTab): a tab control and its pages, on the
// WinForms TabControl and TabPage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        public XtraTabPage()
        {
        }

        public XtraTabPage(string text)
            : base(text)
        {
        }

        /// <summary>Whether the page header shows a close button (Default: the control decides).</summary>
        public DefaultBoolean ShowCloseButton { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>The pages of an XtraTabControl (a typed view of TabControl.TabPages).</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        private readonly TabControl owner;

        internal XtraTabPageCollection(TabControl owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return owner.TabPages.Count; }
        }

        public XtraTabPage this[int index]
        {
            get { return (XtraTabPage)owner.TabPages[index]; }
        }

        public void Add(XtraTabPage page)
        {
            owner.TabPages.Add(page);
        }

        public XtraTabPage Add(string text)
        {
            XtraTabPage page = new XtraTabPage(text);
            Add(page);
            return page;
        }

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (XtraTabPage p in pages)
                Add(p);
        }

        public void Remove(XtraTabPage page)
        {
            owner.TabPages.Remove(page);
        }

        public void RemoveAt(int index)
        {
            owner.TabPages.RemoveAt(index);
        }

        public bool Contains(XtraTabPage page)
        {
            return owner.TabPages.Contains(page);
        }

        public int IndexOf(XtraTabPage page)
        {
            return owner.TabPages.IndexOf(page);
        }

        public void Clear()
        {
            owner.TabPages.Clear();
        }

        public IEnumerator<XtraTabPage> GetEnumerator()
        {
            foreach (TabPage p in owner.TabPages)
                yield return (XtraTabPage)p;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class XtraTabControl : TabControl
    {
        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
        }

        public new XtraTabPageCollection TabPages { get; private set; }

        public int SelectedTabPageIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }
    }
}
