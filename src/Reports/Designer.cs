/*
 * A report design window that sets its caption to 报表设计 on construction.
 */
using DevExpress.XtraReports.UserDesigner;

namespace LORLENO.Public.Reports
{
    /// <summary>
    /// 报表设计窗体
    /// </summary>
    public class Designer : XRDesignForm
    {
        public Designer()
        {
            Text = "报表设计";
        }
    }
}
