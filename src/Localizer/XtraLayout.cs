/*
 * Supplies strings for DevExpress layout controls; as the code stands, every id under every UI
 * culture returns the base localizer's string.
 */
using DevExpress.XtraLayout.Localization;
using DevExpress.XtraLayout;
namespace LORLENO.Public.Localizer
{
    public class XtraLayout : LayoutLocalizer
    { 
        /// <summary>
        /// 多语言支持
        /// </summary>
        public override string GetLocalizedString(LayoutStringId id)
        {
            //如果是中文简体默认采用的方式
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.LCID == 2052)//中文
            { }
            return base.GetLocalizedString(id);
        }
    }
}
