/*
 * Supplies chart interface strings. The simplified-Chinese branch (LCID 2052) is empty, so every
 * id falls through to the base localizer.
 */
using DevExpress.XtraCharts.Localization;
using System.Threading;
using System.Resources;

namespace LORLENO.Public.Localizer
{
	public class XtraCharts : ChartLocalizer
	{
		#region Implementation
		public override string GetLocalizedString(ChartStringId id)
		{
			int intLocaleID = Thread.CurrentThread.CurrentUICulture.LCID;	//获得语言ID
			//简体中文
			if (intLocaleID == 2052)
			{
			}
			return base.GetLocalizedString(id);
		}
		#endregion
	}
}
