// Stand-in for the DevExpress WinForms suite (XtraCharts.Localization): the charts localizer.
using System.Collections.Generic;

namespace DevExpress.XtraCharts.Localization
{
    public enum ChartStringId
    {
        DefaultSeriesName,
        DefaultChartTitle,
        PieSeriesLabel,
        IncorrectSeriesCollection
    }

    /// <summary>Texts of the charts; Active is the one in use, the base gives the default English texts.</summary>
    public class ChartLocalizer
    {
        private static ChartLocalizer active;

        private static readonly Dictionary<ChartStringId, string> texts = new Dictionary<ChartStringId, string>
        {
            { ChartStringId.DefaultSeriesName, "Series" },
            { ChartStringId.DefaultChartTitle, "Chart Title" },
            { ChartStringId.PieSeriesLabel, "{0}: {1}" },
            { ChartStringId.IncorrectSeriesCollection, "The series collection is not valid." }
        };

        public static ChartLocalizer Active
        {
            get { return active ?? (active = new ChartLocalizer()); }
            set { active = value; }
        }

        public virtual string GetLocalizedString(ChartStringId id)
        {
            string s;
            return texts.TryGetValue(id, out s) ? s : "";
        }
    }
}
