// Stand-in for the DevExpress WinForms suite (XtraTab): a tab control and its pages, on the
// WinForms TabControl and TabPage.
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
        /// <summary>Whether the page header shows a close button (looks only here).</summary>
        public DefaultBoolean ShowCloseButton { get; set; }
    }

    /// <summary>The pages of an XtraTabControl (a typed view of TabControl.TabPages).</summary>
    public class XtraTabPageCollection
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
            // Mono's TabControl reads the old selected index after removing the selected page,
            // so the selection moves off it first.
            int i = owner.TabPages.IndexOf(page);
            if (i >= 0 && i == owner.SelectedIndex && owner.TabPages.Count > 1)
                owner.SelectedIndex = i > 0 ? i - 1 : 1;
            owner.TabPages.Remove(page);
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
