/*
 * Tests helpers that need no database: ComboxEdit item strings, Local.ReadOnly over nested
 * controls, the message-box localizer, the IME key handler, opening modules and pages by name, and
 * OpenForm keeping grid and layout settings across a close. Several tests set static fields of
 * Global and Local and put them back in finally blocks, because other tests read the same statics.
 * The grid test builds a small module with Module, opens it, changes columns, closes it through
 * its button and opens a fresh copy under the same title to check the saved settings.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraTab;
using LORLENO.Public.Common;
using LORLENO.Public.Editors;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>The jobs that need no database: combo items, read-only, subtree SQL, localizer,
    /// IME digits and tabbed windows.</summary>
    public class LocalTests
    {
        [Fact]
        public void ComboxEditTakesValueAndTextStrings()
        {
            ComboxEdit c = new ComboxEdit();
            int changed = 0;
            c.ValueChanged += (s, e) => changed++;
            // Each string is value&text, and fields after the second are dropped. A string without
            // & gives an empty value and the whole string as text. With true the list gains a
            // leading item at index 0 with an empty value, so "1&现金" sits at index 1 and "2&银行&x"
            // at index 2.
            c.SetValue(new[] { "1&现金", "2&银行&x", "其他" }, true);
            Assert.Equal(0, c.SelectIndex);
            Assert.Equal("", c.Value);
            c.SelectIndex = 2;
            Assert.Equal("2", c.Value);
            Assert.Equal("银行", c.Text);
            c.SelectIndex = 3;
            Assert.Equal("", c.Value);
            Assert.Equal("其他", c.Text);
            // Changing SelectIndex must raise ValueChanged at least once.
            Assert.True(changed > 0);
        }

        [Fact]
        public void ReadOnlyReachesEveryEditor()
        {
            Panel outer = new Panel(), inner = new Panel();
            TextEdit text = new TextEdit();
            DateEdit date = new DateEdit();
            ComboBoxEdit combo = new ComboBoxEdit();
            ComboxEdit combox = new ComboxEdit();
            PopupEdit popup = new PopupEdit();
            outer.Controls.Add(text);
            outer.Controls.Add(inner);
            inner.Controls.AddRange(new Control[] { date, combo, combox, popup });

            // One call on the outer panel must also reach editors inside the nested panel.
            Local.ReadOnly(outer);

            Assert.True(text.Properties.ReadOnly && date.Properties.ReadOnly && combo.Properties.ReadOnly);
            Assert.True(combox.ReadOnly && popup.ReadOnly);
            // On a DateEdit the drop-down button is disabled as well as the text.
            Assert.False(date.Properties.Buttons[0].Enabled);
            // PopupEdit is left out of the colour check; only its ReadOnly was asserted.
            foreach (Control c in new Control[] { text, date, combo, combox })
                Assert.Equal(Global.cReadOly, c.BackColor);
        }

        [Fact]
        public void MessageBoxCaptionsFollowTheLocalizer()
        {
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            // The project's localizer is made active before any captions are read. The finally
            // puts back only the thread's UI culture.
            DevExpress.XtraEditors.Controls.Localizer.Active = new LORLENO.Public.Localizer.XtraEditors();
            try
            {
                string[] zh = Captions(new CultureInfo("zh-CN"));
                string[] en = Captions(new CultureInfo("en-US"));
                // zh-CN gives the project's own captions with &Y and &N accelerators.
                Assert.Equal(new[] { "是(&Y)", "否(&N)" }, zh);
                DevExpress.XtraEditors.Controls.Localizer plain = new DevExpress.XtraEditors.Controls.Localizer();
                // en-US must match what a stock DevExpress localizer returns for the same two ids,
                // so the project's localizer falls back to the defaults outside zh-CN.
                Assert.Equal(new[] { plain.GetLocalizedString((DevExpress.XtraEditors.Controls.StringId)61), plain.GetLocalizedString((DevExpress.XtraEditors.Controls.StringId)62) }, en);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        static string[] Captions(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
            string[] captions = null;
            // The handler finds the box by its form name, reads the button texts in control order
            // and closes the form so that Show returns.
            Ui.Modal(f => f.Name == "XtraMessageBoxForm", f =>
            {
                captions = f.Controls.OfType<Button>().Select(b => b.Text).ToArray();
                f.Close();
            }, () => XtraMessageBox.Show("删除吗？", "提示", MessageBoxButtons.YesNo));
            return captions;
        }

        [Fact]
        public void ImeHelperTurnsFullWidthDigitsToAscii()
        {
            RibbonForm form = new RibbonForm();
            Panel panel = new Panel();
            TextEdit edit = new TextEdit();
            panel.Controls.Add(edit);
            form.Controls.Add(panel);
            // The IME setup is applied to the form, and the keys below go to an edit two
            // containers further down.
            new Imm32().SetFormImeToHangul(form);

            // OnKeyPress is protected, so reflection calls it directly. A handler may rewrite
            // e.KeyChar, which is read back after each call.
            MethodInfo press = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
            string typed = "";
            foreach (char ch in "１２。．a")
            {
                KeyPressEventArgs e = new KeyPressEventArgs(ch);
                press.Invoke(edit, new object[] { e });
                typed += e.KeyChar;
            }
            // Full-width digits turn into ASCII digits. Both the ideographic full stop and the
            // full-width period turn into '.', and the plain 'a' is unchanged.
            Assert.Equal("12..a", typed);
        }

        [Fact]
        public void ModulesOpenByNameAndWebToShowsTheStartPage()
        {
            // Opening a bill or a log whose form cannot be loaded must end in the 打开窗体失败 text.
            Assert.EndsWith("打开窗体失败", Ui.Message(() => Local.OpenBill(Global.FLG_BILL_TYPE_JHRK, "0320260101001")));
            Assert.EndsWith("打开窗体失败", Ui.Message(() => Local.OpenLog(Global.FLG_BILL_MONEYLOG, "0101")));
            LayoutControl lc = new LayoutControl();
            // GetLayout gives null on failure, which overwrites the LayoutControl assigned
            // beforehand.
            Assert.Equal("打开窗体失败", Ui.Message(() => lc = Local.GetLayout(PopupEdit.Fields.Goods, "01010001")));
            Assert.Null(lc);

            Global.sAppCode = "aimslite";
            Global.sVersion = "1.0";
            Global.tc = new XtraTabControl();
            Global.tc.TabPages.Add(new XtraTabPage());
            Global.tc.TabPages.Add(new XtraTabPage());
            // Page 1 is selected so the check below can see WebTo switch back to page 0.
            Global.tc.SelectedTabPageIndex = 1;
            Global.wb = new WebBrowser();
            try
            {
                // GetUrl fills app and ver from Global.sAppCode and Global.sVersion and page from
                // its argument.
                Assert.Equal("http://studio.example/link.php?app=aimslite&ver=1.0&page=help", Local.GetUrl("help"));
                Local.WebTo(Local.GetUrl("help"));
                Assert.Equal(0, Global.tc.SelectedTabPageIndex);
            }
            finally
            {
                Global.sAppCode = "";
                Global.tc = null;
                Global.wb = null;
            }
        }

        /// <summary>A caller's module: a page tb holding a grid gc and a button btnClose.</summary>
        static Control Module(out GridView view)
        {
            // The module's page is named tb and holds a grid gc and a button btnClose; OpenForm
            // looks these up by name.
            UserControl module = new UserControl();
            XtraTabControl tabs = new XtraTabControl();
            XtraTabPage tb = new XtraTabPage();
            tb.Name = "tb";
            // A unique title keeps each run's saved grid file apart, since the file is named after
            // this text.
            tb.Text = "测试窗口" + Guid.NewGuid().ToString("N");
            SimpleButton close = new SimpleButton();
            close.Name = "btnClose";
            GridControl gc = new GridControl();
            gc.Name = "gc";
            view = new GridView();
            gc.MainView = view;
            gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { view });
            GridColumn code = new GridColumn(), name = new GridColumn();
            code.FieldName = "code";
            code.Visible = true;
            code.VisibleIndex = 0;
            name.FieldName = "name";
            name.Visible = true;
            name.VisibleIndex = 1;
            view.Columns.AddRange(new[] { code, name });
            DataTable t = new DataTable();
            t.Columns.Add("code");
            t.Columns.Add("name");
            t.Rows.Add("01", "螺丝");
            gc.DataSource = t;
            LayoutControl lc = new LayoutControl();
            lc.Name = "lc";
            // The item is named itemName so a layout file can address it by Name.
            lc.Root.AddItem("名称", new TextEdit()).Name = "itemName";
            tb.Controls.Add(lc);
            tb.Controls.Add(close);
            tb.Controls.Add(gc);
            tabs.TabPages.Add(tb);
            module.Controls.Add(tabs);
            return module;
        }

        [Fact]
        public void OpenFormAndCloseFormKeepTheGridLayout()
        {
            // Grid files go to a fresh temporary folder. The previous sGridPath and sLayoutPath
            // are kept and restored in finally.
            string dir = Path.Combine(Path.GetTempPath(), "lrgrid-" + Guid.NewGuid().ToString("N"));
            string gridPath = Local.sGridPath, layoutPath = Local.sLayoutPath;
            Directory.CreateDirectory(dir);
            Local.sGridPath = dir + "/";
            Global.tc = new XtraTabControl();
            Global.tc.TabPages.Add(new XtraTabPage());
            Form host = new Form();
            host.Controls.Add(Global.tc);
            // The host is shown so the close button can take focus and its click is handled.
            host.Show();
            try
            {
                GridView view;
                Control module = Module(out view);
                string title = ((XtraTabPage)Utils.GetControl(module, "tb")).Text;
                // OpenForm adds the module's page to Global.tc as page 1 and selects it.
                Local.OpenForm(ref module);
                Assert.Equal(2, Global.tc.TabPages.Count);
                Assert.Equal(1, Global.tc.SelectedTabPageIndex);
                // Swapping the column order and widening code to 222 are the changes closing must
                // save.
                view.Columns["name"].VisibleIndex = 0;
                view.Columns["code"].Width = 222;
                view.Columns["code"].VisibleIndex = 1;

                SimpleButton close = (SimpleButton)Utils.GetControl(Global.tc.TabPages[1], "btnClose");
                close.Focus();
                // DoEvents lets work queued by the click run before the page count is checked.
                close.PerformClick();
                Application.DoEvents();
                Assert.Equal(1, Global.tc.TabPages.Count);
                Assert.Equal(0, Global.tc.SelectedTabPageIndex);
                // Closing removed the page, selected page 0 and wrote title.xml into sGridPath.
                Assert.True(File.Exists(Path.Combine(dir, title + ".xml")));

                GridView again;
                // The second module gets the first one's title so the saved grid file and the
                // layout file below are found by that name.
                Control second = Module(out again);
                ((XtraTabPage)Utils.GetControl(second, "tb")).Text = title;
                Local.sLayoutPath = dir + "/layout/";
                Directory.CreateDirectory(Local.sLayoutPath);
                // This layout file changes the caption of itemName, and OpenForm reads it from
                // sLayoutPath.
                File.WriteAllText(Local.sLayoutPath + title + ".xml", "<LayoutControl><Item Name=\"itemName\" Text=\"商品名称\"/></LayoutControl>");
                Local.OpenForm(ref second);
                Assert.Equal("商品名称", ((LayoutControl)Utils.GetControl(Global.tc, "lc")).Items[1].Text);
                // Width 222 and the swapped order come back from the file saved at close.
                Assert.Equal(222, again.Columns["code"].Width);
                GridControl shown = (GridControl)Utils.GetControl(Global.tc, "gc");
                // At width 600 the 222-pixel code column must draw more than twice as wide as
                // name, so the restored widths reach the DataGridView inside the GridControl.
                shown.Width = 600;
                DataGridView shownGrid = shown.Controls.OfType<DataGridView>().First();
                Assert.True(shownGrid.Columns["code"].Width > 2 * shownGrid.Columns["name"].Width, "the restored widths are shown");
                Assert.Equal(0, again.Columns["name"].VisibleIndex);
                Assert.Equal(1, again.Columns["code"].VisibleIndex);
            }
            finally
            {
                host.Close();
                Global.tc = null;
                Local.sGridPath = gridPath;
                Local.sLayoutPath = layoutPath;
                Directory.Delete(dir, true);
            }
        }
    }
}
