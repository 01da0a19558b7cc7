/*
 * Drives the report entry points (preview, print, design, the missing-template message and
 * parameter gathering) with one small two-row goods table and two named parameters. xUnit builds a
 * new instance for each test, so the constructor and Dispose set up and undo the template copy,
 * the print folder variable and Global.sAppCode around every test. Preview and print are checked
 * both by the texts they produce and by dark pixels at computed page positions. Design and the
 * missing-template case pass the blocking call as the last argument to Ui.Modal, whose timer
 * handles the modal window that call opens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraReports.UI;
using LORLENO.Public.Common;
using LORLENO.Public.Reports;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>
    /// Report.cs reads Application.StartupPath\Report\name.repx; under vstest that is the test
    /// host's folder, so each test copies tests/Report/lrtest.repx there and removes it after.
    /// Printed pages go to a temporary LORLENO_PRINT_DIR.
    /// </summary>
    public class ReportTests : IDisposable
    {
        const string Rn = "lrtest";
        readonly string dir = Path.Combine(Application.StartupPath, "Report");
        /// <summary>
        /// The GUID suffix gives each test its own print folder; it is not created here, so it
        /// exists only if something was printed.
        /// </summary>
        readonly string file, printDir = Path.Combine(Path.GetTempPath(), "lrprint-" + Guid.NewGuid().ToString("N"));
        readonly bool madeDir;

        public ReportTests()
        {
            // Recorded so Dispose removes the Report folder only when this test created it.
            madeDir = !Directory.Exists(dir);
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, Rn + ".repx");
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // Overwrite is true so a copy left by an earlier aborted run does not make File.Copy
            // throw.
            File.Copy(Path.Combine(here, "Report", Rn + ".repx"), file, true);
            Environment.SetEnvironmentVariable("LORLENO_PRINT_DIR", printDir);
        }

        public void Dispose()
        {
            // PrintWritesPages sets the app code; clearing it keeps the extra footer label out of
            // later tests.
            Global.sAppCode = "";
            Environment.SetEnvironmentVariable("LORLENO_PRINT_DIR", null);
            File.Delete(file);
            if (madeDir)
                Directory.Delete(dir);
            if (Directory.Exists(printDir))
                Directory.Delete(printDir, true);
        }

        /// <summary>
        /// The decimal qty values 12m and 7.5m are expected to render as "12" and "7.5", with no
        /// trailing zeros.
        /// </summary>
        static DataSet Data()
        {
            DataTable t = new DataTable("goods");
            t.Columns.Add("gdiname");
            t.Columns.Add("qty", typeof(decimal));
            t.Rows.Add("螺丝", 12m);
            t.Rows.Add("螺母", 7.5m);
            DataSet ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        static List<ReportParams> Params()
        {
            // The template uses these names; "maker" feeds the footer label "制表 [?maker]", which
            // renders as "制表 张三".
            return new List<ReportParams> { new ReportParams("p1", "三月"), new ReportParams("maker", "张三") };
        }

        /// <summary>Whether some pixel inside r is dark (the page is white where nothing is drawn).</summary>
        static bool Dark(Bitmap b, Rectangle r)
        {
            // Scans column by column and stops at the first pixel below half brightness; GetPixel
            // throws if r reaches outside the bitmap.
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (b.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            return false;
        }

        [Fact]
        public void PreviewShowsRowsAndParameters()
        {
            Report.Preview(Rn, Data(), Params());
            ReportPreviewForm f = Application.OpenForms.OfType<ReportPreviewForm>().Single();
            Application.DoEvents();
            // Expected order: the title carrying p1, the two column headers, each row's name then
            // qty, then the footer carrying maker.
            Assert.Equal(new[] { "出库清单 三月", "商品", "数量", "螺丝", "12", "螺母", "7.5", "制表 张三" }, f.Texts);
            Bitmap image = (Bitmap)((PictureBox)f.Controls[0].Controls[0]).Image;
            Assert.True(Dark(image, new Rectangle(50, 115, 200, 23)));   // the first row (see below)
            f.Close();
            // Closing must remove the form from OpenForms, or Single() in a later preview test
            // would find two.
            Assert.Empty(Application.OpenForms.OfType<ReportPreviewForm>());
        }

        [Theory]
        [InlineData("aimslite", true)]
        [InlineData("", false)]
        public void PrintWritesPages(string appCode, bool footer)
        {
            // "aimslite" adds a label to the report footer; an empty code leaves that area blank.
            Global.sAppCode = appCode;
            Report.Print(Rn, Data(), Params());
            using (Bitmap page = new Bitmap(Path.Combine(printDir, Rn + "-1.png")))
            {
                Assert.Equal(new Size(827, 500), page.Size);
                // margin 50; report header 40 and page header 25 tall, so the first row is at y 115,
                // two rows of 25, then the report footer, whose top-left the aimslite label takes
                Assert.True(Dark(page, new Rectangle(50, 115, 200, 23)));
                // The footer top is at y 165, which is 115 + 2 × 25 after the two rows, so this
                // area is dark only when the label is drawn.
                Assert.Equal(footer, Dark(page, new Rectangle(50, 165, 100, 23)));
            }
            // Everything fits on one page, so a second image would mean the layout overflowed.
            Assert.False(File.Exists(Path.Combine(printDir, Rn + "-2.png")));
        }

        [Fact]
        public void DesignSavesTheChangedLabel()
        {
            Ui.Modal(f => f is Designer, f =>
            {
                Designer d = (Designer)f;
                // Single throws unless exactly one grid row holds the footer's text.
                DataGridViewRow row = d.Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Text"].Value == "制表 [?maker]");
                row.Cells["Text"].Value = "审核 [?maker]";
                d.btnOK.PerformClick();
            }, () => Report.Design(Rn, Data(), Params()));
            // Reloading from disk rather than reading the designer shows that clicking OK wrote
            // the change to the template file.
            XtraReport report = XtraReport.FromFile(file, true);
            Assert.Equal("审核 [?maker]", report.Bands[BandKind.ReportFooter].Controls[0].Text);
            // The parameter value passed to Design is saved with the template too.
            Assert.Equal("张三", report.Parameters["maker"].Value);
        }

        [Fact]
        public void MissingTemplateShowsMessage()
        {
            string text = null, caption = null;
            Ui.Modal(f => f.Name == "XtraMessageBoxForm", f =>
            {
                text = f.Controls["message"].Text;
                caption = f.Text;
                f.Close();
            }, () => Report.Print("nosuch", Data(), Params()));
            Assert.Equal("nosuch的报表模板不存在", text);
            Assert.Equal("错误", caption);
            // No print folder means Print stopped at the message before writing any page.
            Assert.False(Directory.Exists(printDir));
        }

        [Fact]
        public void AddParamsTakesEdtItems()
        {
            LayoutControl lc = new LayoutControl();
            CalcEdit calc = new CalcEdit();
            calc.Name = "edtQty";
            calc.Value = 3.5m;
            DateEdit date = new DateEdit();
            date.Name = "edtDate";
            date.DateTime = new DateTime(2024, 3, 1);
            TextEdit text = new TextEdit();
            text.Name = "edtMemo";
            text.Text = "备注一";
            TextEdit other = new TextEdit();
            other.Name = "txtOther";
            other.Text = "skipped";
            // The label has surrounding spaces; the expected "q_数量" shows it is trimmed and then
            // prefixed.
            lc.Root.AddItem(" 数量 ", calc);
            lc.Root.AddItem("日期", date);
            lc.Root.AddItem("备注", text);
            lc.Root.AddItem("其他", other);

            // rp starts as null, so AddParams must create the list through the ref argument.
            List<ReportParams> rp = null;
            Report.AddParams(ref rp, lc, "q_");
            // The txtOther item is expected to be left out; only the three items whose control
            // names begin with "edt" become parameters, in layout order.
            Assert.Equal(new[] { "q_数量", "q_日期", "q_备注" }, rp.Select(p => p.Name));
            // Each value keeps its editor's type: decimal from CalcEdit, DateTime from DateEdit,
            // string from TextEdit.
            Assert.Equal(new object[] { 3.5m, new DateTime(2024, 3, 1), "备注一" }, rp.Select(p => p.Value));
        }
    }
}
