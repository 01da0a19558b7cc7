using System.Threading;

namespace LORLENO.Public.Localizer {
  using DevExpress.XtraEditors.Controls;

  /// <summary>
  /// Gives Chinese yes/no captions only when the UI culture is 2052 (Chinese, PRC). Other ids and
  /// cultures fall back to the base.
  /// </summary>
  public class XtraEditors : DevExpress.XtraEditors.Controls.Localizer {
      private const StringId YesButtonText = (StringId)61;
      private const StringId NoButtonText = (StringId)62;

      public override string GetLocalizedString(StringId id) {
          if(Thread.CurrentThread.CurrentUICulture.LCID==2052) {
              switch(id) {
                  case YesButtonText: return "是(&Y)";
                  case NoButtonText: return "否(&N)";
              }
           }
           return base.GetLocalizedString(id);
       }
  }
}
