/*
 * Replaces the editors' localizer so that, under a UI culture with LCID 2052, message-box Yes and
 * No buttons get captions from this class; every other case uses the base strings.
 */
using System.Threading;

namespace LORLENO.Public.Localizer {
  using DevExpress.XtraEditors.Controls;

  public class XtraEditors : DevExpress.XtraEditors.Controls.Localizer {
      public override string GetLocalizedString(StringId id) {
          if(Thread.CurrentThread.CurrentUICulture.LCID==2052) {
              switch(id) {
                  case StringId.XtraMessageBoxYesButtonText: return "是(&Y)";
                  case StringId.XtraMessageBoxNoButtonText: return "否(&N)";
              }
           }
           return base.GetLocalizedString(id);
       }
  }
}
