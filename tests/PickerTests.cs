/*
 * Drives the popup pickers, search panels, ComboxEdit on SQL queries, in-grid editors and the
 * price panel against the rows demo.sql loads into the shared book. Each test instance shows a
 * host Form so controls are created and can take focus, and Dispose closes it. Find walks child
 * controls to reach a panel's grid, tree or search box, and Pick chooses an entry the way a double
 * click does. Tests that insert rows delete them in finally, so later tests see only the demo
 * rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using LORLENO.Public.Data;
using LORLENO.Public.Editors;
using LORLENO.Public.Panels;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>Pickers, panels, combo and grid editors on the demo rows of the book.</summary>
    [Collection("book")]
    public class PickerTests : IDisposable
    {
        readonly Form host = new Form();

        /// <summary>
        /// The Book argument is unused. Taking it means the book has been created and SQL opened on
        /// it before these tests run.
        /// </summary>
        public PickerTests(Book book)
        {
            host.Show();
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Depth-first search in child order. It returns root itself if it is a T, otherwise the
        /// first T below it, or null when there is none.
        /// </summary>
        static T Find<T>(Control root) where T : Control
        {
            if (root is T)
                return (T)root;
            foreach (Control c in root.Controls)
            {
                T found = Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Picks in an open panel as a double click does: the last grid row, or the tree
        /// node of that code.</summary>
        static void Pick(Control panel, string code)
        {
            // The grid is checked before the vertical grid and the tree, so a panel holding both a
            // grid and a tree is picked through its grid.
            GridControl gc = Find<GridControl>(panel);
            VGridControl vg = Find<VGridControl>(panel);
            if (gc != null)
            {
                GridView view = (GridView)gc.MainView;
                // A grid pick always takes the last row, so code is ignored here; with 3 rows the
                // focused handle is 2.
                view.FocusedRowHandle = view.RowCount - 1;
                gc.PerformDoubleClick();
            }
            else if (vg != null)
            {
                // A vertical grid pick always takes its first row, which is how the price editor
                // is picked with an empty code.
                vg.FocusedRow = vg.Rows[0];
                vg.PerformDoubleClick();
            }
            else
            {
                TreeList tl = Find<TreeList>(panel);
                // Only a tree uses code, matched in the field of its second column. With no match
                // FocusedNode becomes null before the double click.
                tl.FocusedNode = tl.FindNodeByFieldValue(tl.Columns[1].FieldName, code);
                tl.PerformDoubleClick();
            }
        }

        /// <summary>
        /// Each case gives the field, the code and text ShowDefault must set (empty where there is
        /// none), then the code and text expected after the pick. For grid panels the expected pick
        /// is the panel's last row.
        /// </summary>
        [Theory]
        [InlineData(PopupEdit.Fields.Goods, "", "", "01020001", "六角螺母")]
        [InlineData(PopupEdit.Fields.Class, "", "", "0102", "螺母")]
        [InlineData(PopupEdit.Fields.Subject, "01", "资产", "0104", "客户往来")]
        [InlineData(PopupEdit.Fields.Department, "C001", "张记装修", "S001", "宏达五金厂")]
        [InlineData(PopupEdit.Fields.Supplier, "D001", "城东分店", "S001", "宏达五金厂")]
        [InlineData(PopupEdit.Fields.Customer, "C001", "张记装修", "D001", "城东分店")]
        [InlineData(PopupEdit.Fields.Account, "0101", "现金", "010202", "建设银行")]
        [InlineData(PopupEdit.Fields.Store, "01", "总仓", "02", "门店仓")]
        [InlineData(PopupEdit.Fields.Employee, "001", "陈会计", "002", "刘业务")]
        [InlineData(PopupEdit.Fields.Express, "E001", "顺风快递", "E001", "顺风快递")]
        [InlineData(PopupEdit.Fields.Branch, "01", "总部", "02", "城东分店")]
        [InlineData(PopupEdit.Fields.ExpressBill, "", "", "0420260102001", "0420260102001")]
        public void PopupEditPicksFromItsPanel(PopupEdit.Fields field, string code, string text, string pickCode, string pickText)
        {
            PopupEdit p = new PopupEdit();
            host.Controls.Add(p);
            int changed = 0;
            p.ValueChanged += (s, e) => changed++;
            p.Field = field;
            p.ShowDefault = true;
            // ShowDefault fills Code and Text at once for the field.
            Assert.Equal(code + "|" + text, p.Code + "|" + p.Text);
            PopupContainerEdit edit = (PopupContainerEdit)p.Controls[0];
            // OnKeyDown is protected, so reflection sends Delete to the inner PopupContainerEdit,
            // which must clear both Code and Text.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(edit, new object[] { new KeyEventArgs(Keys.Delete) });
            Assert.Equal("|", p.Code + "|" + p.Text);

            // The counter is reset so only the pick is counted.
            changed = 0;
            edit.ShowPopup();
            Assert.True(edit.IsPopupOpen);
            Pick(edit.Properties.PopupControl, pickCode);
            // The double click both writes the pick and closes the popup.
            Assert.False(edit.IsPopupOpen);
            Assert.Equal(pickCode + "|" + pickText, p.Code + "|" + p.Text);
            Assert.True(changed > 0);
            // ReadOnly on the PopupEdit must reach its inner editor.
            p.ReadOnly = true;
            Assert.True(edit.Properties.ReadOnly);
        }

        [Fact]
        public void GoodsPanelFiltersAndShowsStockPerStore()
        {
            Goods g = new Goods(false);
            host.Controls.Add(g);
            TreeList tl = Find<TreeList>(g);
            GridControl gc = g.gc;
            GridView view = (GridView)gc.MainView;
            // On load the first class, 01, is focused and the grid shows its 3 goods.
            Assert.Equal("01", tl.FocusedNode.GetValue("clicode"));
            Assert.Equal(3, view.RowCount);

            ButtonEdit query = Find<ButtonEdit>(g);
            // Setting Text filters the grid at once, and only 01020001 matches.
            query.Text = "六角";
            Assert.Equal("01020001", ((DataRowView)view.GetRow(0))["gdicode"]);
            // The glyph for Buttons[2] is on the left, so the typed text must start at or right of
            // its right edge.
            Control glyph = query.Controls.Cast<Control>().First(c => c.Tag == query.Properties.Buttons[2]);
            Assert.True(query.GetPositionFromCharIndex(0).X >= glyph.Right, "the text starts under the left button");
            Assert.Equal(1, view.RowCount);
            // Buttons[0] clears the search text.
            query.PerformClick(query.Properties.Buttons[0]);
            Assert.Equal("", query.Text);

            // Focusing class 0101 leaves its 2 goods.
            tl.FocusedNode = tl.FindNodeByFieldValue("clicode", "0101");
            Assert.Equal(2, view.RowCount);
            view.FocusedRowHandle = 0;
            // DetailGrid lists stock per store for the focused goods. The pairs are sorted so the
            // row order of the detail grid does not matter.
            Assert.Equal(new[] { "总仓 700", "门店仓 200" }, gc.DetailGrid.Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells[0].Value + " " + r.Cells[1].FormattedValue).OrderBy(s => s));

            // Buttons[1] tries to open a form and must end in 打开窗体失败.
            Assert.Equal("打开窗体失败", Ui.Message(() => query.PerformClick(query.Properties.Buttons[1])));

            // a class code is text: letters in it list that class's goods
            Assert.True(SQL.SQLExec("insert into classinfo values ('A1', '工具', ''); insert into goodsinfo (gdicode, gdiname, gdiclass) values ('A10001', '扳手', 'A1')").Ret);
            try
            {
                // A new panel is built so its tree loads the inserted class A1. The asserted null
                // means focusing A1 brings no message, and the grid then lists A10001.
                g = new Goods(false);
                host.Controls.Add(g);
                tl = Find<TreeList>(g);
                Assert.Null(Ui.Message(() => tl.FocusedNode = tl.FindNodeByFieldValue("clicode", "A1"), false));
                Assert.Equal("A10001", ((DataRowView)((GridView)g.gc.MainView).GetRow(0))["gdicode"]);
            }
            finally
            {
                // Goods are deleted before their class.
                SQL.SQLExec("delete from goodsinfo where gdicode = 'A10001'; delete from classinfo where clicode = 'A1'");
            }
        }

        [Fact]
        public void SearchBoxesFilterByTypeAndKeepTheText()
        {
            Customer c = new Customer();
            host.Controls.Add(c);
            ButtonEdit query = Find<ButtonEdit>(c);
            // ZJ leaves exactly one customer.
            query.Text = "ZJ";
            Assert.Equal(1, ((GridView)c.gc.MainView).RowCount);

            Department d = new Department();
            host.Controls.Add(d);
            query = Find<ButtonEdit>(d);
            GridView view = (GridView)Find<GridControl>(d).MainView;
            query.Text = "HD";
            // OnClick is protected. Clicking in the box must keep the typed HD and its one-row
            // filter.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(query, new object[] { EventArgs.Empty });
            Assert.Equal("HD", query.Text);
            Assert.Equal(1, view.RowCount);
            // Buttons[0] clears the text and brings back all 4 departments.
            query.PerformClick(query.Properties.Buttons[0]);
            Assert.Equal("", query.Text);
            Assert.Equal(4, view.RowCount);
        }

        [Fact]
        public void ComboxEditTakesOneOrTwoColumns()
        {
            ComboxEdit c = new ComboxEdit();
            // A Value set before any items exist is dropped.
            c.Value = "01";
            Assert.Equal("", c.Value);
            // With a one-column query the name is the text, the value stays empty, and the first
            // row is selected.
            c.SetValue("select sriname from storeinfo order by sricode");
            Assert.Equal("总仓", c.Text);
            Assert.Equal("", c.Value);
            // With two columns the first is the value and the second the text.
            c.SetValue("select sricode,sriname from storeinfo order by sricode");
            c.SelectIndex = 1;
            Assert.Equal("02 门店仓", c.Value + " " + c.Text);
            c.SelectIndex = 0;
            // Setting Value selects the item with that code, here moving from index 0 to 门店仓.
            c.Value = "02";
            Assert.Equal("02 门店仓", c.Value + " " + c.Text);
            // A failing query reports the database's error text, and the items already loaded
            // stay, so Text is still 门店仓.
            Assert.Contains("no such table", Ui.Message(() => c.SetValue("select * from nosuchtable")));
            Assert.Equal("门店仓", c.Text);
        }

        [Fact]
        public void GridEditorsWriteThePickIntoTheFocusedRow()
        {
            DataTable t = new DataTable();
            foreach (string name in new[] { "code", "sricode", "sriname", "price" })
                t.Columns.Add(name);
            // One blank row holds a column for each field the editors write.
            t.Rows.Add("", "", "", "");
            GridControl gc = new GridControl();
            GridView view = new GridView();
            gc.MainView = view;
            view.GridControl = gc;
            gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { view });
            host.Controls.Add(gc);
            gc.DataSource = t;

            // pickWith shows the given editor in a one-column grid on row 0, opens the popup with
            // Buttons[0], picks and returns what landed in that field of the row.
            Func<DevExpress.XtraEditors.Repository.RepositoryItem, string, string, string> pickWith = (item, field, code) =>
            {
                GridColumn column = new GridColumn();
                column.FieldName = field;
                column.Visible = true;
                column.ColumnEdit = item;
                view.Columns.Clear();
                view.Columns.AddRange(new[] { column });
                view.FocusedRowHandle = 0;
                view.FocusedColumn = column;
                view.ShowEditor();
                PopupContainerEdit edit = (PopupContainerEdit)view.ActiveEditor;
                // The in-place editor must sit directly on the GridControl.
                Assert.Same(gc, edit.Parent);
                edit.PerformClick(edit.Properties.Buttons[0]);
                Pick(edit.Properties.PopupControl, code);
                return (string)t.Rows[0][field];
            };
            Assert.Equal("01020001", pickWith(new GoodsEdit(), "code", "01020001"));
            Assert.Equal("0102", pickWith(new SubjectEdit("01"), "code", "0102"));
            Assert.Equal("010202", pickWith(new AccountEdit(), "code", "010202"));
            // StoreEdit on sriname writes the name and also fills sricode in the same row.
            Assert.Equal("门店仓", pickWith(new StoreEdit(), "sriname", "02"));
            Assert.Equal("02", t.Rows[0]["sricode"]);
            // PriceEdit reads the goods code from the row's code column. The price panel is a
            // vertical grid, so Pick takes its first row and the empty code is not used.
            t.Rows[0]["code"] = "020001";
            Assert.Equal("25.0000", pickWith(new PriceEdit("2"), "price", ""));

            // a click on another cell of the row posts the open editor and opens that cell's editor
            GridColumn store = new GridColumn(), goods = new GridColumn();
            store.FieldName = "sriname";
            store.Visible = true;
            store.ColumnEdit = new StoreEdit();
            goods.FieldName = "code";
            goods.Visible = true;
            goods.ColumnEdit = new GoodsEdit();
            view.Columns.Clear();
            view.Columns.AddRange(new[] { store, goods });
            view.FocusedColumn = store;
            // Opening and closing the popup without a pick leaves the earlier 门店仓 in place.
            view.ShowEditor();
            ((PopupContainerEdit)view.ActiveEditor).ShowPopup();
            ((PopupContainerEdit)view.ActiveEditor).ClosePopup();
            Assert.Equal("门店仓", t.Rows[0]["sriname"]);
            // DataGridViewCellEventArgs takes column then row, so this clicks the code cell of row
            // 0. The click must post 总仓 from the open store editor and open the code column's
            // editor.
            view.ActiveEditor.Text = "总仓";
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Find<DataGridView>(gc), new object[] { new DataGridViewCellEventArgs(1, 0) });
            Assert.Equal("总仓", t.Rows[0]["sriname"]);
            Assert.Equal("inplace_code", view.ActiveEditor.Name);
        }

        [Fact]
        public void PricePanelShowsTheFlagsPrices()
        {
            Price p = new Price();
            host.Controls.Add(p);
            VGridControl vg = Find<VGridControl>(p);
            // Joins each row's caption and its displayed value in column 0.
            Func<string> shown = () => string.Join(",", vg.Rows.Select(r => r.Properties.Caption + "=" + vg.GetCellDisplayText(r, 0)));
            // Flag 1 shows five rows, checked in full; flag 2 is checked only by prefix, so more
            // rows may follow.
            p.Query("1", "01010001");
            Assert.Equal("预设进价１=0.2000,预设进价２=0.0000,预设进价３=0.0000,最新进价=0.2500,最高进价=0.3000", shown());
            p.Query("2", "01010001");
            Assert.StartsWith("预设售价１=0.5000,预设售价２=0.0000,预设售价３=0.0000,最新售价=0.5500,最低售价=0.4000", shown());
            p.Query("3", "01010001");
            // Flag 3 starts with the average cost, then one purchase and one sale price, then a
            // row with an empty caption.
            Assert.StartsWith("平均成本价=0.2000,预设进价１=0.2000,预设售价１=0.5000,=", shown());
            p.Query("3", "020001");
            Assert.StartsWith("平均成本价=15.0000,", shown());
            // Two type-03 lines of 100 at 0.1 and 300 at 0.2 make the average (10 + 60) / 400 =
            // 0.175, shown as 0.1750.
            Assert.True(SQL.SQLExec("insert into tradebill (trbcode, trbtype, trbdate, trbdept, trbstate) values ('0320260104001', '03', '2026-01-04', 'S001', '正常');"
                + "insert into goodsitem values ('0320260104001', '01020001', '01', 100, 0.1), ('0320260104001', '01020001', '01', 300, 0.2)").Ret);
            try
            {
                p.Query("3", "01020001");
                Assert.StartsWith("平均成本价=0.1750,", shown());
            }
            finally
            {
                // The items are deleted before their bill, keeping demo.sql's rows for later
                // tests.
                SQL.SQLExec("delete from goodsitem where gsibill = '0320260104001'; delete from tradebill where trbcode = '0320260104001'");
            }
            // An unknown flag such as 9 must end in 价格标志错误.
            Assert.Equal("价格标志错误", Ui.Message(() => p.Query("9", "01010001")));
        }
    }
}
