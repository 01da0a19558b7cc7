/*
 * Loads a .repx template from the Report folder next to the executable, binds the first table of a
 * given DataSet and merges name/value parameters into the template. It then previews the report,
 * opens it in a designer dialog or prints it. Preview, Design and Print repeat the same setup
 * steps and differ only in the final action. FindParam decides, for each supplied value, whether
 * to overwrite a template parameter or add a new one. AddParams builds such a parameter list from
 * the edit fields of a LayoutControl.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using LORLENO.Public.Common;
using LORLENO.Public.Data;

using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;

using System.Drawing;

namespace LORLENO.Public.Reports
{
    /// <summary>
    /// Name/value pair handed to Preview, Design or Print. A Name that matches a template parameter
    /// replaces its value; otherwise a new parameter is added.
    /// </summary>
    public class ReportParams
    {
        public string Name;
        public object Value;

        /// <summary>
        /// 初始化ReportParams类的新实例。
        /// </summary>
        public ReportParams(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class Report
    {
        /// <summary>
        /// Linear, case-sensitive search by name; an empty collection gives false.
        /// </summary>
        private static bool FindParam(ParameterCollection param,string name)
        {
            bool bFind = false;
            for (int i = 0; i < param.Count; i++)
            {
                if (param[i].Name == name)
                {
                    bFind = true;
                    break;
                }
            }
            return bFind;
        }

        /// <summary>
        /// 预览报表
        /// </summary>
        /// <param name="rn">报表名称</param>
        /// <param name="ds">数据表</param>
        /// <param name="rp">参数</param>
        public static void Preview(string rn, DataSet ds, List<ReportParams> rp)
        {
            // The report name is used verbatim; for example, rn Sales gives
            // StartupPath\Report\Sales.repx. A missing file shows an error and nothing else
            // happens.
            string sFile = Application.StartupPath + "\\Report\\" + rn + ".repx";
            if (!File.Exists(sFile))
            {
                XtraMessageBox.Show(rn + "的报表模板不存在", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            XtraReport report = XtraReport.FromFile(sFile,true);
            if (ds != null)
            {
                // Renames the caller's DataSet. Only Tables[0] is bound, so any further tables are
                // ignored, and a null ds leaves the template's own data source in place.
                ds.DataSetName = "数据";
                report.DataSource = ds.Tables[0];
            }

            // rp must not be null. A duplicate name is added on its first occurrence and
            // overwritten by the next, so the last value wins.
            for (int i = 0; i < rp.Count; i++)
            {
                if (FindParam(report.Parameters, rp[i].Name))
                {
                    report.Parameters[rp[i].Name].Value = rp[i].Value;
                }
                else
                {
                    Parameter p = new Parameter();
                    p.Name = rp[i].Name;
                    p.Value = rp[i].Value;
                    report.Parameters.Add(p);
                }
            }

            // For one application code only, a fixed label is placed at the top-left of the report
            // footer band, 100 by 23 units in size.
            if (Global.sAppCode == "aimslite")
            {
                XRLabel text = new XRLabel();
                text.LocationF = new DevExpress.Utils.PointFloat(0, 0);
                text.SizeF = new SizeF(100, 23);
                text.Text = "示例进销存 www.stocksoft.example";
                report.Bands[BandKind.ReportFooter].Controls.Add(text);
            }

            // Suppresses the parameter prompt so the values set above are used directly.
            report.RequestParameters = false;
            report.ShowPreview();
        }

        /// <summary>
        /// 设计报表
        /// </summary>
        /// <param name="rn">报表名称</param>
        /// <param name="ds">数据表</param>
        /// <param name="rp">参数</param>
        public static void Design(string rn, DataSet ds, List<ReportParams> rp)
        {
            string sFile = Application.StartupPath + "\\Report\\" + rn + ".repx";
            if (!File.Exists(sFile))
            {
                XtraMessageBox.Show(rn + "的报表模板不存在", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            XtraReport report = XtraReport.FromFile(sFile,true);
            if (ds != null)
            {
                ds.DataSetName = "数据";
                report.DataSource = ds.Tables[0];
            }

            for (int i = 0; i < rp.Count; i++)
            {
                if (FindParam(report.Parameters, rp[i].Name))
                {
                    report.Parameters[rp[i].Name].Value = rp[i].Value;
                }
                else
                {
                    Parameter p = new Parameter();
                    p.Name = rp[i].Name;
                    p.Value = rp[i].Value;
                    report.Parameters.Add(p);
                }
            }

            if (Global.sAppCode == "aimslite")
            {
                XRLabel text = new XRLabel();
                text.LocationF = new DevExpress.Utils.PointFloat(0, 0);
                text.SizeF = new SizeF(100, 23);
                text.Text = "示例进销存 www.stocksoft.example";
                report.Bands[BandKind.ReportFooter].Controls.Add(text);
            }

            report.RequestParameters = false;
            // The designer is opened on the prepared report with the template path as its file
            // name. It is shown modally and disposed after it closes.
            Designer designer = new Designer();
            designer.FileName = sFile;
            designer.OpenReport(report);
            designer.ShowDialog();
            designer.Dispose();
        }

        /// <summary>
        /// 打印报表
        /// </summary>
        /// <param name="rn">报表名称</param>
        /// <param name="ds">数据表</param>
        /// <param name="rp">参数</param>
        public static void Print(string rn, DataSet ds, List<ReportParams> rp)
        {
            string sFile = Application.StartupPath + "\\Report\\" + rn + ".repx";
            if (!File.Exists(sFile))
            {
                XtraMessageBox.Show(rn + "的报表模板不存在", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            XtraReport report = XtraReport.FromFile(sFile,true);
            if (ds != null)
            {
                ds.DataSetName = "数据";
                report.DataSource = ds.Tables[0];
            }

            for (int i = 0; i < rp.Count; i++)
            {
                if (FindParam(report.Parameters, rp[i].Name))
                {
                    report.Parameters[rp[i].Name].Value = rp[i].Value;
                }
                else
                {
                    Parameter p = new Parameter();
                    p.Name = rp[i].Name;
                    p.Value = rp[i].Value;
                    report.Parameters.Add(p);
                }
            }

            if (Global.sAppCode == "aimslite")
            {
                XRLabel text = new XRLabel();
                text.LocationF = new DevExpress.Utils.PointFloat(0, 0);
                text.SizeF = new SizeF(100, 23);
                text.Text = "示例进销存 www.stocksoft.example";
                report.Bands[BandKind.ReportFooter].Controls.Add(text);
            }

            report.RequestParameters = false;
            report.Print();
            // The report is disposed once Print returns.
            report.Dispose();
        }

        /// <summary>
        /// 将布局中的所有编辑框加到参数中
        /// </summary>
        /// <param name="rp">参数变量</param>
        /// <param name="lc">布局</param>
        /// <param name="sPrefix">参数名前缀</param>
        public static void AddParams(ref List<ReportParams> rp, LayoutControl lc,string sPrefix)
        {
            // A null layout returns at once without creating a list, so rp may still be null
            // afterwards.
            if (lc == null)
                return;

            // Because rp is passed by ref, the caller sees a list created here.
            if (rp == null)
            {
                rp = new List<ReportParams>();
            }

            for (int i = 0; i < lc.Items.Count; i++)
            {
                if (lc.Items[i] is LayoutControlItem)
                {
                    LayoutControlItem item = (LayoutControlItem)lc.Items[i];
                    // Only controls whose names start with edt count. The length check keeps
                    // Substring from throwing on names shorter than three characters.
                    if (item.Control != null && item.Control.Name.Length >= 3 && item.Control.Name.Substring(0, 3) == "edt")
                    {
                        // The parameter name is sPrefix plus the trimmed item caption; for
                        // example, prefix p and caption "Date " give pDate. CalcEdit passes its
                        // numeric Value, DateEdit its DateTime, and any other control its Text.
                        if (item.Control is CalcEdit)
                        {
                            CalcEdit edt = (CalcEdit)item.Control;
                            rp.Add(new ReportParams(sPrefix+lc.Items[i].Text.Trim(), edt.Value));
                        }
                        else if (item.Control is DateEdit)
                        {
                            DateEdit edt = (DateEdit)item.Control;
                            rp.Add(new ReportParams(sPrefix+lc.Items[i].Text.Trim(), edt.DateTime));
                        }
                        else
                        {
                            rp.Add(new ReportParams(sPrefix+lc.Items[i].Text.Trim(), item.Control.Text));
                        }
                    }
                }
            }
        }
    }
}
