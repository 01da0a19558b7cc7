// Stand-in for the DevExpress WinForms suite (XtraBars): the ribbon form, ribbon pages, the dock
// manager and the bars localizer.
using DevExpress.Utils.Localization;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
    }

    /// <summary>The pages of a ribbon.</summary>
    public class RibbonPageCollection
    {
    }
}

namespace DevExpress.XtraBars.Docking
{
    /// <summary>Keeps the dock panels of a form.</summary>
    public class DockManager
    {
    }
}

namespace DevExpress.XtraBars.Localization
{
    public enum BarString
    {
    }

    /// <summary>Texts of the bars; Active is the one in use (the base has no texts of its own).</summary>
    public class BarLocalizer : XtraLocalizer<BarString, BarLocalizer>
    {
    }
}
