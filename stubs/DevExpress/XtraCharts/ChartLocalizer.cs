// Stand-in for the DevExpress WinForms suite (XtraCharts.Localization): the charts localizer.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraCharts.Localization
{
    public enum ChartStringId
    {
    }

    /// <summary>Texts of the charts; Active is the one in use (the base has no texts of its own).</summary>
    public class ChartLocalizer : XtraLocalizer<ChartStringId, ChartLocalizer>
    {
    }
}
