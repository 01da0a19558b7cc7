/*
 * Runs the library's jobs once each against a SQL Server book. Main takes the connection settings
 * from the arguments, then the environment, then built-in defaults. It creates the book, opens the
 * SQL connection and loads demo.sql only when the book is new. It then installs the Chinese
 * localizers and runs MainForm. Every SQL-backed control is built after SQL.Open succeeds.
 * MainForm shares its tab control and browser through Global and passes Report a copy of the
 * grid's lines plus the parameters held in its layout control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraTab;
using LORLENO.Public.Common;
using LORLENO.Public.Data;
using LORLENO.Public.Editors;
using LORLENO.Public.Reports;

namespace LORLENO.Example
{
    /// <summary>
    /// The example: does a caller's part of LORLENO.Public once for each of its jobs.
    /// Usage: Example.exe [server [book [user [password]]]]; a missing one is read from
    /// LORLENO_SERVER, LORLENO_BOOK, LORLENO_USER, LORLENO_PASSWORD.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Each value is resolved as argument, then environment variable, then default. For
            // example, with no arguments and LORLENO_BOOK unset, book is "demo".
            string server = Setting(args, 0, "LORLENO_SERVER", "127.0.0.1,14330");
            string book = Setting(args, 1, "LORLENO_BOOK", "demo");
            string user = Setting(args, 2, "LORLENO_USER", "sa");
            string password = Setting(args, 3, "LORLENO_PASSWORD", "Example#2026");

            // This is set before any form or localizer exists, so every control created later on
            // this thread sees the zh-CN UI culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            Application.EnableVisualStyles();

            // A new book gets the demo rows once; -5 is a book made by an earlier run.
            long status = Core.CreateBookE(server, book, user, password);
            // Any status other than 0 or -5 ends the program with exit code 1 before a connection
            // is tried.
            if (status != 0 && status != -5)
            {
                MessageBox.Show("建立账套失败，状态 " + status, "错误");
                return 1;
            }
            // All four connection settings must be in place before SQL.Open(book) reads them.
            SQL.DataSource = server;
            SQL.Authentication = "SQL Server";
            SQL.UserID = user;
            SQL.Password = password;
            // A failed open exits with code 1; Main shows no message of its own.
            if (!SQL.Open(book))
                return 1;
            // Demo rows load only for status 0, so a rerun on an existing book (-5) does not load
            // them twice. A load failure is reported, but the program goes on.
            if (status == 0)
            {
                Result ret = SQL.SQLExec(File.ReadAllText(Path.Combine(Application.StartupPath, "demo.sql")));
                if (!ret.Ret)
                    MessageBox.Show("装入示例数据失败，" + ret.Message, "错误");
            }

            // Each Active setter replaces the localizer in use, so these must run before MainForm
            // builds its editors.
            DevExpress.XtraEditors.Controls.Localizer.Active = new LORLENO.Public.Localizer.XtraEditors();
            DevExpress.XtraBars.Localization.BarLocalizer.Active = new LORLENO.Public.Localizer.XtraBars();
            DevExpress.XtraCharts.Localization.ChartLocalizer.Active = new LORLENO.Public.Localizer.XtraCharts();
            DevExpress.XtraLayout.Localization.LayoutLocalizer.Active = new LORLENO.Public.Localizer.XtraLayout();
            Global.sAppCode = "example";
            Global.sVersion = "1.0";

            // Run blocks until MainForm closes; only then is the connection closed and 0 returned.
            Application.Run(new MainForm());
            SQL.Close();
            return 0;
        }

        /// <summary>
        /// An argument is used whenever it is present, even if it is empty. An environment variable
        /// is used only if it is non-empty.
        /// </summary>
        static string Setting(string[] args, int index, string name, string value)
        {
            if (args.Length > index)
                return args[index];
            string env = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(env) ? value : env;
        }

        /// <summary>Adds a visible column of the field to the view, edited by edit when given.</summary>
        public static GridColumn AddColumn(GridView view, string name, string field, string caption, RepositoryItem edit)
        {
            // VisibleIndex is taken from the count before the add, so columns show in the order
            // added: the first gets 0, the second 1, and so on.
            GridColumn c = new GridColumn { Name = name, FieldName = field, Caption = caption, ColumnEdit = edit };
            c.VisibleIndex = view.Columns.Count;
            view.Columns.Add(c);
            return c;
        }
    }

    /// <summary>The main window: a start page with the browser and a page with the editors.</summary>
    class MainForm : RibbonForm
    {
        /// <summary>
        /// This is the editor page; the grid, the parameter panel, the pickers and the buttons are
        /// all docked onto it.
        /// </summary>
        readonly XtraTabPage page = new XtraTabPage();
        /// <summary>
        /// The grid is bound to this table, and it is also the source that Lines copies for every
        /// report call.
        /// </summary>
        readonly DataTable lines = new DataTable("lines");
        /// <summary>
        /// It holds the report parameter editors that Params reads.
        /// </summary>
        readonly LayoutControl lc = new LayoutControl();

        public MainForm()
        {
            Text = "LORLENO.Public 示例";
            Size = new Size(1180, 760);

            // Global.tc and Global.wb are shared statics. Page 0 is the browser's start page and
            // page 1 is the editor page.
            Global.tc = new XtraTabControl { Dock = DockStyle.Fill };
            XtraTabPage start = new XtraTabPage { Text = "首页" };
            Global.wb = new WebBrowser { Dock = DockStyle.Fill };
            start.Controls.Add(Global.wb);
            Global.tc.TabPages.Add(start);
            page.Text = "编辑器";
            Global.tc.TabPages.Add(page);
            Controls.Add(Global.tc);

            // The grid of bill lines; each code editor writes its pick into the row's "code".
            lines.Columns.Add("code");
            lines.Columns.Add("name");
            lines.Columns.Add("sricode");
            lines.Columns.Add("sriname");
            lines.Columns.Add("price", typeof(decimal));
            lines.Rows.Add("01010001", "十字螺丝", "01", "总仓", 0.5m);
            lines.Rows.Add("020001", "插座", "02", "门店仓", 25m);
            // This empty row, with a DBNull price, is a blank line for trying the editors on.
            lines.Rows.Add("", "", "", "", DBNull.Value);
            GridControl grid = new GridControl { Dock = DockStyle.Fill };
            GridView view = new GridView();
            grid.MainView = view;
            // colGoods, colSubject and colAccount all bind to "code", so picking in any of the
            // three overwrites the same cell. The store column binds to "sriname" instead.
            Program.AddColumn(view, "colGoods", "code", "商品编码", new GoodsEdit());
            Program.AddColumn(view, "colName", "name", "名称", null);
            Program.AddColumn(view, "colStore", "sriname", "仓库", new StoreEdit());
            Program.AddColumn(view, "colPrice", "price", "单价", new PriceEdit(Global.FLG_PRICE_SELL));
            Program.AddColumn(view, "colSubject", "code", "科目编码", new SubjectEdit(""));
            Program.AddColumn(view, "colAccount", "code", "账户编码", new AccountEdit());
            grid.DataSource = lines;
            page.Controls.Add(grid);

            // The report parameters: AddParams takes each edt… editor under its caption.
            lc.AddItem("金额", new CalcEdit { Name = "edtAmount", Value = 500m });
            lc.AddItem("日期", new DateEdit { Name = "edtDate", DateTime = DateTime.Today });
            lc.AddItem("制表", new TextEdit { Name = "edtMaker", Text = "陈会计" });
            // The right dock takes 260 pixels; the grid, docked Fill, gets the rest of the page.
            lc.Dock = DockStyle.Right;
            lc.Width = 260;
            page.Controls.Add(lc);

            // A picker with its default for each field that has a panel, and a list from SQL.
            Panel pickers = new Panel { Dock = DockStyle.Top, Height = 136 };
            // fields and captions are parallel arrays of 12, paired by index i; adding to one
            // needs the same add to the other.
            PopupEdit.Fields[] fields = { PopupEdit.Fields.Goods, PopupEdit.Fields.Class, PopupEdit.Fields.Subject,
                PopupEdit.Fields.Department, PopupEdit.Fields.Supplier, PopupEdit.Fields.Customer, PopupEdit.Fields.Account,
                PopupEdit.Fields.Store, PopupEdit.Fields.Employee, PopupEdit.Fields.Express, PopupEdit.Fields.Branch,
                PopupEdit.Fields.ExpressBill };
            string[] captions = { "商品", "分类", "科目", "部门", "供应商", "客户", "账户", "仓库", "职员", "快递", "机构", "快递单" };
            for (int i = 0; i < fields.Length; i++)
            {
                // The name comes from the enum member name, for example "popGoods".
                PopupEdit edit = new PopupEdit { Name = "pop" + fields[i], Width = 160, Field = fields[i] };
                edit.ShowDefault = true;
                AddLabeled(pickers, i, captions[i], edit);
            }
            // The store list takes slot fields.Length = 12, which is column 0 of row 3.
            ComboxEdit stores = new ComboxEdit { Name = "cmbStore", Width = 160 };
            stores.SetValue("select sricode,sriname from storeinfo");
            AddLabeled(pickers, fields.Length, "仓库列表", stores);
            page.Controls.Add(pickers);

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            AddButton(buttons, "单据编号", delegate { XtraMessageBox.Show(Local.GetBill(Global.FLG_BILL_TYPE_JHRK), "单据编号"); });
            AddButton(buttons, "商品编号", delegate { XtraMessageBox.Show(Local.GetCode("0101"), "商品编号"); });
            // Preview, Print and Design each build a fresh copy of the lines and a fresh parameter
            // list at click time, so they see the grid's current edits.
            AddButton(buttons, "预览", delegate { Report.Preview("bill", Lines(), Params()); });
            AddButton(buttons, "打印", delegate
            {
                Report.Print("bill", Lines(), Params());
                // This only chooses the folder named in the message: LORLENO_PRINT_DIR if set,
                // otherwise Print under the startup folder.
                string dir = Environment.GetEnvironmentVariable("LORLENO_PRINT_DIR");
                XtraMessageBox.Show("已打印到 " + (string.IsNullOrEmpty(dir) ? Path.Combine(Application.StartupPath, "Print") : dir), "打印");
            });
            AddButton(buttons, "设计", delegate { Report.Design("bill", Lines(), Params()); });
            AddButton(buttons, "只读", delegate { Local.ReadOnly(page); });
            AddButton(buttons, "商品列表", delegate
            {
                // The variable is passed by ref, so OpenForm may assign a different control to it.
                Control module = new GoodsList();
                Local.OpenForm(ref module);
            });
            AddButton(buttons, "进货单", delegate { Local.OpenBill(Global.FLG_BILL_TYPE_JHRK, "0320260101001"); });
            AddButton(buttons, "资金日记账", delegate { Local.OpenLog(Global.FLG_BILL_MONEYLOG); });
            AddButton(buttons, "帮助", delegate { Local.WebTo(Local.GetUrl("help")); });
            page.Controls.Add(buttons);

            // Runs after both pages are added so that index 1 exists; the window opens on the
            // editor page.
            Global.tc.SelectedTabPageIndex = 1;
            new Imm32().SetFormImeToHangul(this);
        }

        static void AddLabeled(Control parent, int index, string caption, Control edit)
        {
            Label label = new Label { Text = caption, TextAlign = ContentAlignment.MiddleRight };
            // Slots run four per row: the column is index % 4 and the row is index / 4. For
            // example, index 5 gives a label at (290, 42) and its editor at x = 290 + 80 + 6 =
            // 376.
            label.SetBounds(10 + index % 4 * 280, 12 + index / 4 * 30, 80, 20);
            edit.Location = new Point(label.Right + 6, label.Top);
            parent.Controls.Add(label);
            parent.Controls.Add(edit);
        }

        static void AddButton(Control parent, string text, EventHandler click)
        {
            SimpleButton button = new SimpleButton { Text = text, AutoSize = true };
            button.Click += click;
            parent.Controls.Add(button);
        }

        /// <summary>
        /// A DataTable can belong to only one DataSet. Adding lines itself would tie it to the
        /// first set and make the next call throw, so a copy of its structure and rows is added
        /// instead.
        /// </summary>
        DataSet Lines()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(lines.Copy());
            return ds;
        }

        /// <summary>
        /// rp starts null and goes by ref; what is returned is whatever AddParams leaves in it from
        /// lc's editors.
        /// </summary>
        List<ReportParams> Params()
        {
            List<ReportParams> rp = null;
            Report.AddParams(ref rp, lc, "");
            return rp;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a user close asks for confirmation; any answer but Yes cancels. Other close
            // reasons, such as Application.Exit, close without asking.
            if (e.CloseReason == CloseReason.UserClosing
                && XtraMessageBox.Show("退出示例吗？", "提示", MessageBoxButtons.YesNo) != DialogResult.Yes)
                e.Cancel = true;
            base.OnFormClosing(e);
        }
    }

    /// <summary>A module as the callers build them: a page tb with a grid gc and a btnClose.</summary>
    class GoodsList : XtraUserControl
    {
        /// <summary>
        /// The controls are named tb, gc and btnClose, so code searching by name, such as
        /// Utils.GetControl, finds them at any depth.
        /// </summary>
        public GoodsList()
        {
            XtraTabControl tabs = new XtraTabControl();
            XtraTabPage tb = new XtraTabPage { Name = "tb", Text = "商品列表" };
            GridControl gc = new GridControl { Name = "gc", Dock = DockStyle.Fill };
            GridView gv = new GridView();
            gc.MainView = gv;
            Program.AddColumn(gv, "colCode", "gdicode", "编码", null);
            Program.AddColumn(gv, "colName", "gdiname", "名称", null);
            DataTable dt = new DataTable();
            SQL.SQLQuery("select gdicode,gdiname from goodsinfo", ref dt);
            gc.DataSource = dt;
            SimpleButton btnClose = new SimpleButton { Name = "btnClose", Text = "关闭", Dock = DockStyle.Bottom };
            tb.Controls.Add(gc);
            // gc is added first and btnClose second. Docking works from the last control in the
            // collection, so the button takes the bottom edge and the grid fills what remains.
            tb.Controls.Add(btnClose);
            tabs.TabPages.Add(tb);
            Controls.Add(tabs);
        }
    }
}
