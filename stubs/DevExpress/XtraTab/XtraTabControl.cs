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

        public void Remove(XtraTabPage page)
        {
            owner.TabPages.Remove(page);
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
    }
}
