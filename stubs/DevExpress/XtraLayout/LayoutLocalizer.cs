// Stand-in for the DevExpress WinForms suite (XtraLayout.Localization): the layout localizer.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraLayout.Localization
{
    public enum LayoutStringId
    {
    }

    /// <summary>Texts of the layout control; Active is the one in use (the base has no texts of its own).</summary>
    public class LayoutLocalizer : XtraLocalizer<LayoutStringId, LayoutLocalizer>
    {
    }
}
