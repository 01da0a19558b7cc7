/*
 * Shared static helpers for the main window's tab workspace. They hold folder paths relative to
 * the startup folder, lock editors into a read-only look, fetch generated codes through stored
 * procedures, and build recursive tree queries. OpenBill and OpenLog pick a control type from a
 * type string, create it by reflection and pass it to OpenForm. OpenForm docks the control's "tb"
 * page into Global.tc, wires its "btnClose" button to CloseForm, and restores any grid and layout
 * XML saved under the page text. CloseForm saves the grid layout under that same name before
 * removing the page, so the tab caption keys a save/restore pair. Failures are shown in message
 * boxes instead of being thrown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraCharts;
using DevExpress.XtraTab;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.UI;
using DevExpress.XtraGrid.Views.Grid;
using System.IO;
using LORLENO.Public.Data;

namespace LORLENO.Public.Common
{
    /// <summary>
    /// 界面辅助方法
    /// </summary>
    public class Local
    {
        public Local()
        {
        }

        public static bool bLogin = false;
        /// <summary>
        /// These paths are built from Application.StartupPath when the class is first used.
        /// sDataPath, sGridPath and sLayoutPath end in a backslash, so a file name is appended
        /// directly, as in sGridPath + tb.Text + ".xml".
        /// </summary>
        public static string sTmpFile = Application.StartupPath + @"\temp.jpg";
        public static string sDataPath = Application.StartupPath + "\\Data\\";
        public static string sGridPath = Application.StartupPath + "\\Grid\\";
        public static string sLayoutPath = Application.StartupPath + "\\Layout\\";
        /// <summary>
        /// GetBill and GetCode declare their own local sSQL, which hides this field inside those
        /// methods.
        /// </summary>
        public static string sSQL = "";

        /// <summary>
        ///		将底层下的所有控件设置为只读
        /// </summary>
        public static void ReadOnly(Control ctrl)
        {
            // A null control is ignored, and this is also where the recursion bottoms out.
            if (ctrl == null) return;

            for (int i = 0; i < ctrl.Controls.Count; i++)
            {
                // DateEdit and ComboBoxEdit are tested before TextEdit because both derive from
                // TextEdit in DevExpress. If TextEdit were tested first, a DateEdit would take
                // that branch and its calendar button would stay enabled.
                if (ctrl.Controls[i] is ComboBoxEdit)
                {
                    (ctrl.Controls[i] as ComboBoxEdit).Properties.ReadOnly = true;
                    (ctrl.Controls[i] as ComboBoxEdit).BackColor = Global.cReadOly;
                }
                else if (ctrl.Controls[i] is DateEdit)
                {
                    (ctrl.Controls[i] as DateEdit).Properties.ReadOnly = true;
                    (ctrl.Controls[i] as DateEdit).BackColor = Global.cReadOly;
                    (ctrl.Controls[i] as DateEdit).Properties.Buttons[0].Enabled = false;	//日历按钮
                }
                else if (ctrl.Controls[i] is TextEdit)
                {
                    (ctrl.Controls[i] as TextEdit).Properties.ReadOnly = true;
                    (ctrl.Controls[i] as TextEdit).BackColor = Global.cReadOly;
                }
                else if (ctrl.Controls[i] is LORLENO.Public.Editors.ComboxEdit)
                {
                    (ctrl.Controls[i] as LORLENO.Public.Editors.ComboxEdit).ReadOnly = true;
                    (ctrl.Controls[i] as LORLENO.Public.Editors.ComboxEdit).BackColor = Global.cReadOly;
                }
                else if (ctrl.Controls[i] is LORLENO.Public.Editors.PopupEdit)
                {
                    (ctrl.Controls[i] as LORLENO.Public.Editors.PopupEdit).ReadOnly = true;
                    (ctrl.Controls[i] as LORLENO.Public.Editors.PopupEdit).BackColor = Global.cReadOly;
                }

                // The method recurses into every child that has children, whether or not the child
                // itself matched. This reaches editors nested inside panels, group boxes or layout
                // controls at any depth.
                if (ctrl.Controls[i].Controls.Count > 0)
                {
                    ReadOnly(ctrl.Controls[i]);
                }
            }
        }

        /// <summary>
        ///		取单据编码
        /// </summary>
        public static string GetBill(string sType)
        {
            // Calls the bill-code procedure with the bill type. The output parameter starts empty,
            // and the code the call returns in ret.Value is converted to a string.
            string sSQL = "sp_get_billcode";
            Result ret;

            ret = SQL.SQLProc(sSQL, new ProcParam("@blctype", SqlDbType.VarChar, sType),
                new ProcParam("@billno", SqlDbType.NVarChar, ParameterDirection.Output, ""));

            // On failure the error is shown and an empty string is returned, so callers get text
            // either way and must check for emptiness themselves.
            if (!ret.Ret)
            {
                XtraMessageBox.Show(ret.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return "";
            }
            else
                return ret.Value.ToString();
        }

        /// <summary>
        ///		取商品编码
        /// </summary>
        public static string GetCode(string sCode)
        {
            // Same pattern as GetBill: the goods procedure receives sCode, and the returned value
            // is turned into a string.
            string sSQL = "sp_get_goodscode";
            Result ret;

            ret = SQL.SQLProc(sSQL, new ProcParam("@code", SqlDbType.VarChar, sCode),
                new ProcParam("@gdicode", SqlDbType.VarChar, ParameterDirection.Output, ""));

            if (!ret.Ret)
            {
                XtraMessageBox.Show(ret.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return "";
            }
            else
                return ret.Value.ToString();
        }

        /// <summary>
        ///		关闭标签
        /// </summary>
        public static void CloseForm(object sender, EventArgs e)
        {
            // sender is ignored, so this always closes the currently selected page, not
            // necessarily the page whose button raised the event.
            XtraTabPage tb = Global.tc.TabPages[Global.tc.SelectedTabPageIndex];
            GridControl gc = (GridControl)Utils.GetControl(tb, "gc");

            // The grid layout is saved before the page is removed, while tb.Text still names the
            // file. OpenForm reads that file back when a page with the same caption opens again.
            // Only Views[0] is saved, cast to GridView.
            if (gc != null)
                ((GridView)gc.Views[0]).SaveLayoutToXml(sGridPath + tb.Text + ".xml");

            int index = Global.tc.SelectedTabPageIndex;

            // The page is removed from the tab control first and then disposed, which releases the
            // hosted controls.
            Global.tc.TabPages.Remove(Global.tc.TabPages[index]);
            tb.Dispose();

			// Selects the tab to the left of the closed one: closing index 3 selects 2. Closing
			// index 0 leaves the choice to the tab control.
			if(index > 0)
				Global.tc.SelectedTabPageIndex = index - 1;

        }

        /// <summary>
        ///		打开窗口
        /// </summary>
        public static void OpenForm(ref Control ctrl)
        {
            // The control passed in must contain an XtraTabPage named "tb" with a SimpleButton
            // "btnClose". If either is missing, the next lines fail. The ref parameter is never
            // reassigned.
            XtraTabPage tb = (XtraTabPage)Utils.GetControl(ctrl, "tb");

            tb.ShowCloseButton = DevExpress.Utils.DefaultBoolean.True;
            ((SimpleButton)Utils.GetControl(tb, "btnClose")).Click += new EventHandler(CloseForm);

            // The new page is appended and then selected as the last page.
            Global.tc.TabPages.Add(tb);
            Global.tc.SelectedTabPageIndex = Global.tc.TabPages.Count - 1;

            GridControl gc = (GridControl)Utils.GetControl(tb, "gc");

            // A saved grid layout is applied only if the file exists, so the first time a page
            // opens it keeps its designer layout.
            if (gc != null)
                if (System.IO.File.Exists(sGridPath + tb.Text + ".xml"))
                    ((GridView)gc.Views[0]).RestoreLayoutFromXml(sGridPath + tb.Text + ".xml");

            LayoutControl lc = (LayoutControl)Utils.GetControl(tb, "lc");

            if (lc != null)
            {
                // Hides the customization form's Load button and points its default save folder at
                // sLayoutPath, the folder this method restores from.
                lc.OptionsCustomizationForm.ShowLoadButton = false;
                lc.OptionsCustomizationForm.DefaultSaveDirectory = sLayoutPath;

                if (System.IO.File.Exists(sLayoutPath + tb.Text + ".xml"))
                    lc.RestoreLayoutFromXml(sLayoutPath + tb.Text + ".xml");
            }
        }

        /// <summary>
        ///		弹出窗口
        /// </summary>
        public static LayoutControl GetLayout(Editors.PopupEdit.Fields field, string code)
        {
            // Maps the popup field to a type in the LORLENO.Info assembly. If no branch matches,
            // or Type.GetType cannot resolve the name, ct stays null and CreateInstance throws
            // inside the try.
            Type ct = null;
            Forms.BaseDiaglog form;

            if (field == Editors.PopupEdit.Fields.Customer)
                ct = Type.GetType("LORLENO.Info.CustInfoMod, LORLENO.Info, Version=1.0.0.0");
            if (field == Editors.PopupEdit.Fields.Supplier)
                ct = Type.GetType("LORLENO.Info.SuppInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Branch)
                ct = Type.GetType("LORLENO.Info.BranchInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Express)
                ct = Type.GetType("LORLENO.Info.ExprInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Employee)
                ct = Type.GetType("LORLENO.Info.EmplInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Goods)
                ct = Type.GetType("LORLENO.Info.GoodsInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Store)
                ct = Type.GetType("LORLENO.Info.StoreInfoMod, LORLENO.Info, Version=1.0.0.0");
            else if (field == Editors.PopupEdit.Fields.Subject)
                ct = Type.GetType("LORLENO.Info.SubjectInfoMod, LORLENO.Info, Version=1.0.0.0");

            try
            {
                // The dialog is created with a constructor taking the single code argument. Only
                // its layout control "lc" is handed back; the dialog itself is not shown here.
                form = (Forms.BaseDiaglog)Activator.CreateInstance(ct, code);
                return (LayoutControl)Utils.GetControl(form, "lc");
            }
            catch
            {
                // Any failure, including a null type, ends here: a message box appears and null is
                // returned, so callers must handle a null layout.
                XtraMessageBox.Show("打开窗体失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return null;
            }
        }

        /// <summary>
        ///		获取分类条件
        /// </summary>
        public static string GetClass(string sParent)
        {
            // An empty parent yields an empty string instead of a query. A null parent would throw
            // on Length.
            if (sParent.Length == 0)
                return "";

            // Builds a recursive CTE as text. The anchor selects rows whose parent is sParent, and
            // each pass joins in the children of rows already found. The result is every
            // descendant at any depth, without the parent row itself. For example, parent 01 with
            // child 0101 and grandchild 010101 returns both of those rows. The query is only
            // returned, not run.
            string sSQL = "with t as (select * from classinfo where cliparent = '" +
                            sParent +
                            "' union all select classinfo.* from t inner join classinfo on t.clicode = classinfo.cliparent) select * from t";
            return sSQL;
        }

        /// <summary>
        ///		获取科目条件
        /// </summary>
        public static string GetSubject(string sParent)
        {
            if (sParent.Length == 0)
                return "";

            // Same recursive descendant query as GetClass, over subjectinfo and its
            // sbicode/sbiparent columns.
            string sSQL = "with t as (select * from subjectinfo where sbiparent = '" +
                            sParent +
                            "' union all select subjectinfo.* from t inner join subjectinfo on t.sbicode = subjectinfo.sbiparent) select * from t";
            return sSQL;
        }

        /// <summary>
        ///		单据窗口
        /// </summary>
        public static void OpenBill(string type, params string[] args)
        {
            Type ct = null;
            Control ctrl;

            // The type string is compared against Global constants in order, and the first match
            // wins. An unknown type leaves ct null, so CreateInstance fails and the catch reports
            // it.
            if (type == Global.FLG_BILL_TYPE_JHDD)//代客订货
                ct = Type.GetType("LORLENO.Goods.OrderRecv, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_XSDD)//订货
                ct = Type.GetType("LORLENO.Goods.OrderSend, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_JHRK)//代客进货
                ct = Type.GetType("LORLENO.Goods.GoodsRecv, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_XSCK)//进货
                ct = Type.GetType("LORLENO.Goods.GoodsSend, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_SKD)//付款单
                ct = Type.GetType("LORLENO.Money.MoneySend, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_FKD)//收款单
                ct = Type.GetType("LORLENO.Money.MoneyRecv, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_JHTH)//代客退货
                ct = Type.GetType("LORLENO.Goods.RejectRecv, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_XSTH)//退货
                ct = Type.GetType("LORLENO.Goods.RejectSend, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_JHHH)//代客换货
                ct = Type.GetType("LORLENO.Goods.ExchRecv, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_XSHH)//换货
                ct = Type.GetType("LORLENO.Goods.ExchSend, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_BSD)//商品报损单
                ct = Type.GetType("LORLENO.Goods.GoodsLost, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_BYD)//商品报溢单
                ct = Type.GetType("LORLENO.Goods.GoodsSpill, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QTRK)//其他入库
                ct = Type.GetType("LORLENO.Goods.OtherRecv, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QTCK)//其他出库
                ct = Type.GetType("LORLENO.Goods.OtherSend, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_TJDB)//仓库调拨单
                ct = Type.GetType("LORLENO.Goods.GoodsMove, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QTSR)//其他收入单
                ct = Type.GetType("LORLENO.Money.OtherIncome, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_XJFY)//直接费用单
                ct = Type.GetType("LORLENO.Money.CashCost, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_YBFY)//其他支出单
                ct = Type.GetType("LORLENO.Money.OtherCost, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_ZZZZ)//资金调拨单
                ct = Type.GetType("LORLENO.Money.MoneyMove, LORLENO.Money, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_PDD)//商品盘点单
                ct = Type.GetType("LORLENO.Goods.GoodsCheck, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_CBTJ)//商品达成单
                ct = Type.GetType("LORLENO.Goods.GoodsCost, LORLENO.Goods, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QCKC)//期初库存
                ct = Type.GetType("LORLENO.Info.InitGoods, LORLENO.Info, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QCWL)//期初往来欠款
                ct = Type.GetType("LORLENO.Info.InitDebit, LORLENO.Info, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_QCXJ)//期初资金
                ct = Type.GetType("LORLENO.Info.InitCash, LORLENO.Info, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_TYPE_YFD)//快递对账单
                ct = Type.GetType("LORLENO.Money.ExpressCost, LORLENO.Money, Version=1.0.0.0");

            try
            {
                // args become the constructor arguments, so the chosen bill control must have a
                // constructor taking that many strings. Exceptions thrown inside OpenForm are
                // caught and shown here as well.
                ctrl = (Control)Activator.CreateInstance(ct, args);
                OpenForm(ref ctrl);
            }
            catch (Exception e)
            {
                // The exception text is placed before the generic failure message.
                XtraMessageBox.Show(e.Message + "打开窗体失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        ///		流水窗口
        /// </summary>
        public static void OpenLog(string type, params object[] args)
        {
            // Same dispatch as OpenBill, but args are objects, so these query controls may take
            // non-string constructor values.
            Type ct = null;
            Control ctrl;

            if (type == Global.FLG_BILL_MONEYLOG)//资金日记账
                ct = Type.GetType("LORLENO.Query.MoneyLogQry, LORLENO.Query, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_GOODSLOG)//库存变化表
                ct = Type.GetType("LORLENO.Query.GoodsLogQry, LORLENO.Query, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_DEBTLOG)//往来账
                ct = Type.GetType("LORLENO.Query.DeptDebtDetail, LORLENO.Query, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_RECVLOG)//商品进货明细表
                ct = Type.GetType("LORLENO.Query.GoodsRecvDetail, LORLENO.Query, Version=1.0.0.0");
            else if (type == Global.FLG_BILL_SENDLOG)//商品销售明细表
                ct = Type.GetType("LORLENO.Query.GoodsSendDetail, LORLENO.Query, Version=1.0.0.0");

            try
            {
                ctrl = (Control)Activator.CreateInstance(ct, args);
                OpenForm(ref ctrl);
            }
            catch (Exception e)
            {
                XtraMessageBox.Show(e.Message + "打开窗体失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// 取网址
        /// </summary>
        public static string GetUrl(string page)
        {
            // Appends Global.sAppCode, Global.sVersion and page to a fixed address in that order,
            // with the values inserted as they are.
            return @"http://studio.example/link.php?app=" +
                Global.sAppCode +
                "&ver=" +
                Global.sVersion +
                "&page=" +
                page;
        }

        /// <summary>
        /// 转到网址
        /// </summary>
        public static void WebTo(string url)
        {
            // Selects the first tab before navigating Global.wb. new Uri throws for a malformed
            // string, and nothing here catches it.
            Global.tc.SelectedTabPageIndex = 0;
            Global.wb.Url = new Uri(url);
        }
    }
}
