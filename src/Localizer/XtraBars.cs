/*
 * Bar localizer that passes every string id to the base class unchanged, so installing it alters
 * no bar text.
 */
using DevExpress.XtraBars.Localization;

namespace LORLENO.Public.Localizer
{
    public class XtraBars : BarLocalizer
    {
        public override string GetLocalizedString(BarString id)
        {
            return base.GetLocalizedString(id);
        }
    }
}
