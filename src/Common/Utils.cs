/*
 * Static helpers for the library. They find a nested control by name, append a date- and
 * time-stamped line to LORLENO.log in the startup folder, give the current date and time as text,
 * and add one quoted condition at a time to a SQL string.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace LORLENO.Public.Common
{
    /// <summary>
    /// 通用辅助方法
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// 按名称查找容器中任意层的控件，找不到返回null
        /// </summary>
        public static Control GetControl(Control ctrl, string name)
        {
            // The search covers all descendants, and the first match found is returned.
            Control[] found = ctrl.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// 写日志，每行带日期和时间
        /// </summary>
        public static void WriteLog(string sText)
        {
            File.AppendAllText(Application.StartupPath + "\\LORLENO.log", GetDate() + " " + GetTime() + " " + sText + Environment.NewLine);
        }

        /// <summary>
        /// 取当前日期
        /// </summary>
        public static string GetDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 取当前时间
        /// </summary>
        public static string GetTime()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// 添加查询条件，值为空时不加；值中的单引号加倍
        /// </summary>
        public static string SQLMake(string sSQL, string sField, string sSymbol, string sValue)
        {
            if (sValue == null || sValue.Length == 0)
                return sSQL;

            // The test is for " where " with spaces, ignoring case. For example, "select * from t"
            // with ("a", "=", "x'y") gives "select * from t where a = 'x''y'"; a second call adds
            // " and ".
            sSQL += sSQL.IndexOf(" where ", StringComparison.OrdinalIgnoreCase) >= 0 ? " and " : " where ";
            return sSQL + sField + " " + sSymbol + " '" + sValue.Replace("'", "''") + "'";
        }
    }
}
