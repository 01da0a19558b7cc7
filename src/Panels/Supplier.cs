/*
 * Provides a searchable supplier picker for a DevExpress popup: a filter box above a read-only
 * grid listing deptinfo rows of type '1' or '2' with receivable and payable balances. Every change
 * to the filter text re-runs Query, which rebuilds the SQL and rebinds the grid. Double-click or
 * Enter writes the focused supplier's code to the owner editor's Tag and its name to its text,
 * then closes the popup. A button on the filter box opens an add-supplier dialog by reflection and
 * refreshes the list afterwards.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraGrid;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using LORLENO.Public.Common;
using LORLENO.Public.Forms;
using LORLENO.Public.Data;

namespace LORLENO.Public.Panels
{
    public class Supplier : XtraUserControl
    {
        public DevExpress.XtraEditors.PopupContainerControl pcc;
        public DevExpress.XtraGrid.GridControl gc;
        private DevExpress.XtraGrid.Views.Grid.GridView gv;
        private DevExpress.XtraGrid.Columns.GridColumn dpicode;
        private DevExpress.XtraGrid.Columns.GridColumn dpiname;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        /// <summary>
        /// Three buttons: Plus clears the text, the captioned one opens the add dialog, and the
        /// uncaptioned third one falls through the click handler without effect.
        /// </summary>
        private DevExpress.XtraEditors.ButtonEdit edtQuery;
        private DevExpress.XtraGrid.Columns.GridColumn dpirecv;
        private DevExpress.XtraGrid.Columns.GridColumn dpisend;
        private DevExpress.XtraGrid.Columns.GridColumn dpiman;
        private DevExpress.XtraGrid.Columns.GridColumn dpitel;
        private DevExpress.XtraGrid.Columns.GridColumn dpimobile;
        private DevExpress.XtraGrid.Columns.GridColumn dpifax;
        private DevExpress.XtraGrid.Columns.GridColumn dpiemail;
        private DevExpress.XtraGrid.Columns.GridColumn dpiweb;
        private DevExpress.XtraGrid.Columns.GridColumn dpiqq;
        private DevExpress.XtraGrid.Columns.GridColumn dpimsn;
        private DevExpress.XtraGrid.Columns.GridColumn dpiww;
        private DevExpress.XtraGrid.Columns.GridColumn dpiskype;
        private DevExpress.XtraGrid.Columns.GridColumn dpiaddr;
        private DevExpress.XtraGrid.Columns.GridColumn dpimemo;
        private DataSet ds;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Supplier));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraGrid.GridControl();
            this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.dpicode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiname = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpirecv = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpisend = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiman = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpitel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpimobile = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpifax = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiemail = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiweb = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiqq = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpimsn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiww = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiskype = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpiaddr = new DevExpress.XtraGrid.Columns.GridColumn();
            this.dpimemo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.edtQuery = new DevExpress.XtraEditors.ButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).BeginInit();
            this.pcc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtQuery.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pcc
            // 
            this.pcc.Controls.Add(this.gc);
            this.pcc.Controls.Add(this.edtQuery);
            this.pcc.Location = new System.Drawing.Point(0, 0);
            this.pcc.Name = "pcc";
            this.pcc.Size = new System.Drawing.Size(400, 240);
            this.pcc.TabIndex = 0;
            // 
            // gc
            // 
            this.gc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gc.Location = new System.Drawing.Point(0, 22);
            this.gc.MainView = this.gv;
            this.gc.Name = "gc";
            this.gc.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.gc.Size = new System.Drawing.Size(400, 218);
            this.gc.TabIndex = 6;
            this.gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv});
            // 
            // gv
            // 
            this.gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.dpicode,
            this.dpiname,
            this.dpirecv,
            this.dpisend,
            this.dpiman,
            this.dpitel,
            this.dpimobile,
            this.dpifax,
            this.dpiemail,
            this.dpiweb,
            this.dpiqq,
            this.dpimsn,
            this.dpiww,
            this.dpiskype,
            this.dpiaddr,
            this.dpimemo});
            this.gv.GridControl = this.gc;
            this.gv.Name = "gv";
            this.gv.OptionsBehavior.Editable = false;
            this.gv.OptionsView.ColumnAutoWidth = false;
            this.gv.OptionsView.EnableAppearanceEvenRow = true;
            this.gv.OptionsView.ShowGroupPanel = false;
            this.gv.OptionsView.ShowIndicator = false;
            this.gv.DoubleClick += new System.EventHandler(this.gv_DoubleClick);
            // 
            // dpicode
            // 
            this.dpicode.Caption = "编号";
            this.dpicode.FieldName = "dpicode";
            this.dpicode.Name = "dpicode";
            this.dpicode.OptionsFilter.AllowFilter = false;
            this.dpicode.Visible = true;
            this.dpicode.VisibleIndex = 0;
            this.dpicode.Width = 60;
            // 
            // dpiname
            // 
            this.dpiname.Caption = "供应商名称";
            this.dpiname.FieldName = "dpiname";
            this.dpiname.Name = "dpiname";
            this.dpiname.Visible = true;
            this.dpiname.VisibleIndex = 1;
            this.dpiname.Width = 120;
            // 
            // dpirecv
            // 
            this.dpirecv.Caption = "应收余额";
            this.dpirecv.DisplayFormat.FormatString = "N2";
            this.dpirecv.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.dpirecv.FieldName = "dpirecv";
            this.dpirecv.Name = "dpirecv";
            this.dpirecv.Visible = true;
            this.dpirecv.VisibleIndex = 2;
            this.dpirecv.Width = 90;
            // 
            // dpisend
            // 
            this.dpisend.Caption = "应付余额";
            this.dpisend.DisplayFormat.FormatString = "N2";
            this.dpisend.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.dpisend.FieldName = "dpisend";
            this.dpisend.Name = "dpisend";
            this.dpisend.Visible = true;
            this.dpisend.VisibleIndex = 3;
            this.dpisend.Width = 90;
            // 
            // dpiman
            // 
            this.dpiman.Caption = "联系人";
            this.dpiman.FieldName = "dpiman";
            this.dpiman.Name = "dpiman";
            this.dpiman.Visible = true;
            this.dpiman.VisibleIndex = 4;
            // 
            // dpitel
            // 
            this.dpitel.Caption = "电话";
            this.dpitel.FieldName = "dpitel";
            this.dpitel.Name = "dpitel";
            this.dpitel.Visible = true;
            this.dpitel.VisibleIndex = 5;
            this.dpitel.Width = 90;
            // 
            // dpimobile
            // 
            this.dpimobile.Caption = "手机";
            this.dpimobile.FieldName = "dpimobile";
            this.dpimobile.Name = "dpimobile";
            this.dpimobile.Visible = true;
            this.dpimobile.VisibleIndex = 6;
            this.dpimobile.Width = 90;
            // 
            // dpifax
            // 
            this.dpifax.Caption = "传真";
            this.dpifax.FieldName = "dpifax";
            this.dpifax.Name = "dpifax";
            this.dpifax.Visible = true;
            this.dpifax.VisibleIndex = 7;
            this.dpifax.Width = 90;
            // 
            // dpiemail
            // 
            this.dpiemail.Caption = "电子邮箱";
            this.dpiemail.FieldName = "dpiemail";
            this.dpiemail.Name = "dpiemail";
            this.dpiemail.Visible = true;
            this.dpiemail.VisibleIndex = 8;
            this.dpiemail.Width = 120;
            // 
            // dpiweb
            // 
            this.dpiweb.Caption = "网站";
            this.dpiweb.FieldName = "dpiweb";
            this.dpiweb.Name = "dpiweb";
            this.dpiweb.Visible = true;
            this.dpiweb.VisibleIndex = 9;
            this.dpiweb.Width = 120;
            // 
            // dpiqq
            // 
            this.dpiqq.Caption = "QQ";
            this.dpiqq.FieldName = "dpiqq";
            this.dpiqq.Name = "dpiqq";
            this.dpiqq.Visible = true;
            this.dpiqq.VisibleIndex = 10;
            // 
            // dpimsn
            // 
            this.dpimsn.Caption = "MSN";
            this.dpimsn.FieldName = "dpimsn";
            this.dpimsn.Name = "dpimsn";
            this.dpimsn.Visible = true;
            this.dpimsn.VisibleIndex = 11;
            // 
            // dpiww
            // 
            this.dpiww.Caption = "旺旺";
            this.dpiww.FieldName = "dpiww";
            this.dpiww.Name = "dpiww";
            this.dpiww.Visible = true;
            this.dpiww.VisibleIndex = 12;
            // 
            // dpiskype
            // 
            this.dpiskype.Caption = "Skype";
            this.dpiskype.FieldName = "dpiskype";
            this.dpiskype.Name = "dpiskype";
            this.dpiskype.Visible = true;
            this.dpiskype.VisibleIndex = 13;
            // 
            // dpiaddr
            // 
            this.dpiaddr.Caption = "地址";
            this.dpiaddr.FieldName = "dpiaddr";
            this.dpiaddr.Name = "dpiaddr";
            this.dpiaddr.Visible = true;
            this.dpiaddr.VisibleIndex = 14;
            this.dpiaddr.Width = 150;
            // 
            // dpimemo
            // 
            this.dpimemo.Caption = "备注";
            this.dpimemo.FieldName = "dpimemo";
            this.dpimemo.Name = "dpimemo";
            this.dpimemo.Visible = true;
            this.dpimemo.VisibleIndex = 15;
            this.dpimemo.Width = 150;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Standard;
            this.repositoryItemCheckEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = "Y";
            this.repositoryItemCheckEdit1.ValueUnchecked = "N";
            // 
            // edtQuery
            // 
            this.edtQuery.Dock = System.Windows.Forms.DockStyle.Top;
            this.edtQuery.Location = new System.Drawing.Point(0, 0);
            this.edtQuery.Name = "edtQuery";
            this.edtQuery.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "清余查询条件", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "新增供应商", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "新增供应商", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("edtQuery.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
            this.edtQuery.Properties.NullValuePrompt = "请输入查询条件";
            this.edtQuery.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edtQuery_Properties_ButtonClick);
            this.edtQuery.Size = new System.Drawing.Size(400, 22);
            this.edtQuery.TabIndex = 5;
            this.edtQuery.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edtQuery_KeyDown);
            this.edtQuery.TextChanged += new System.EventHandler(this.edtQuery_TextChanged);
            // 
            // Supplier
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Supplier";
            this.Size = new System.Drawing.Size(400, 240);
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
            this.pcc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtQuery.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Supplier()
        {
            InitializeComponent();
            Query();
        }

        private void Query()
        {
            // The subquery totals money items per mnidept for subjects '0201' and '0104' only. 'D'
            // subjects add debit minus credit to dpirecv, and 'C' subjects add credit minus debit
            // to dpisend. A 'D' item with debit 500 and credit 200 adds 300 to dpirecv. The left
            // join keeps suppliers with no items, and isnull turns their totals into 0.
            string sSQL = "select deptinfo.*,isnull(dpirecv,0) as dpirecv,isnull(dpisend,0) as dpisend from deptinfo " + 
                          "left join (select mnidept,sum(case sbidirect when 'D' then mnidebit-mnicredit else 0 end) as dpirecv," +
                          "sum(case sbidirect when 'C' then mnicredit-mnidebit else 0 end) as dpisend from vnormalbill,moneyitem,subjectinfo where trbcode = mnibill and mnisubject = sbicode " +
                          "and (mnisubject = '0201' or mnisubject = '0104') group by mnidept) a on dpicode = a.mnidept where (dpitype = '2' or dpitype = '1')";
            Result rs;
            if (edtQuery.Text.Length > 0)
            {
                // Doubles single quotes so the key stays inside the SQL string literal, e.g.
                // O'Neil becomes O''Neil.
                string sKey = edtQuery.Text.Replace("'", "''");
                // Matches the key anywhere in any listed field; only the dpispell comparison uses
                // the upper-cased key.
                sSQL += " and (dpicode like '%" + sKey + "%' or dpiname like '%" + sKey + "%'" +
                        " or dpispell like '%" + sKey.ToUpper() + "%' or dpiman like '%" + sKey + "%'" +
                        " or dpitel like '%" + sKey + "%' or dpimobile like '%" + sKey + "%'" +
                        " or dpifax like '%" + sKey + "%' or dpiemail like '%" + sKey + "%'" +
                        " or dpiweb like '%" + sKey + "%' or dpiqq like '%" + sKey + "%'" +
                        " or dpimsn like '%" + sKey + "%' or dpiww like '%" + sKey + "%'" +
                        " or dpiskype like '%" + sKey + "%' or dpiaddr like '%" + sKey + "%'" +
                        " or dpimemo like '%" + sKey + "%')";
            }
            sSQL += " order by dpicode";
            rs = SQL.SQLQuery(sSQL, ref ds);
            if (!rs.Ret)
            {
                XtraMessageBox.Show(rs.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            else
            {
                gc.DataSource = ds.Tables[0];
            }
        }

        /// <summary>
        /// Uses the same type filter as the list but no balances: the row with the smallest dpicode
        /// goes through SQL.SQLValue into code and text.
        /// </summary>
        public static void GetDefault(ref string code, ref string text)
        {
            string sSQL = "select top 1 dpicode,dpiname from deptinfo where dpitype = '2' or dpitype = '1' order by dpicode";
            Result rs = SQL.SQLValue(sSQL, ref code, ref text);
            if (!rs.Ret)
            {
                XtraMessageBox.Show(rs.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void gv_DoubleClick(object sender, EventArgs e)
        {
            DataRowView drv = (DataRowView)gv.GetRow(gv.FocusedRowHandle);
            if (drv != null)
            {
                // There is no mode switch here: the code always goes to Tag and the name to text.
                pcc.OwnerEdit.Tag = drv["dpicode"];
                pcc.OwnerEdit.Text = drv["dpiname"].ToString();
            }
            pcc.OwnerEdit.ClosePopup();
        }

        /// <summary>
        /// Every keystroke issues a fresh database query, and clearing the box with the Plus button
        /// also lands here.
        /// </summary>
        private void edtQuery_TextChanged(object sender, EventArgs e)
        {
            Query();
        }

        private void edtQuery_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (e.Button.Kind == ButtonPredefines.Plus)
                edtQuery.Text = "";
            else if (e.Button.Caption.Length > 0)
            {
                // If the assembly or type cannot be found this yields null, CreateInstance then
                // throws, and the catch below reports it.
                Type type = Type.GetType("LORLENO.Info.SuppInfoAdd, LORLENO.Info, Version=1.0.0.0");
                try
                {
                    // The dialog takes the string "True" as its single constructor argument.
                    BaseDiaglog bd = (BaseDiaglog)Activator.CreateInstance(type, new object[] { bool.TrueString });
                    // A Retry result disposes the closed dialog and opens a fresh one, so several
                    // suppliers can be added in a row; any other result ends the loop.
                    while (bd.ShowDialog() == DialogResult.Retry)
                    {
                        bd.Dispose();
                        bd = (BaseDiaglog)Activator.CreateInstance(type, new object[] { bool.TrueString });
                    }
                    bd.Dispose();
                    // Reloads the list with the current filter text so suppliers just added
                    // appear.
                    Query();
                }
                catch
                {
                    // Any exception while creating or showing the dialog ends here with one
                    // generic message.
                    XtraMessageBox.Show("打开窗体失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Enter picks the focused row exactly as a double-click does, including closing the popup.
        /// </summary>
        private void edtQuery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                gv_DoubleClick(sender, e);
        }
    }
}
