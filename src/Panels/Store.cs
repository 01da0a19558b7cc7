/*
 * Provides a store picker meant to sit inside a DevExpress popup. The constructor loads every
 * storeinfo row into a read-only grid, and a double-click copies the focused store into the editor
 * that owns the popup. The bCode flag decides whether that editor gets the code as its text, or
 * the name as its text with the code in Tag.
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
    public class Store : XtraUserControl
    {
        public DevExpress.XtraEditors.PopupContainerControl pcc;
        public DevExpress.XtraGrid.GridControl gc;
        private DevExpress.XtraGrid.Views.Grid.GridView gv;
        private DevExpress.XtraGrid.Columns.GridColumn sricode;
        private DevExpress.XtraGrid.Columns.GridColumn sriname;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        /// <summary>
        /// Filled by reference through SQL.SQLQuery in Query; its first table becomes the grid's
        /// data source.
        /// </summary>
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
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraGrid.GridControl();
            this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.sricode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.sriname = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).BeginInit();
            this.pcc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // pcc
            // 
            this.pcc.Controls.Add(this.gc);
            this.pcc.Location = new System.Drawing.Point(0, 0);
            this.pcc.Name = "pcc";
            this.pcc.Size = new System.Drawing.Size(200, 120);
            this.pcc.TabIndex = 0;
            // 
            // gc
            // 
            this.gc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gc.Location = new System.Drawing.Point(0, 0);
            this.gc.MainView = this.gv;
            this.gc.Name = "gc";
            this.gc.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.gc.Size = new System.Drawing.Size(200, 120);
            this.gc.TabIndex = 6;
            this.gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv});
            // 
            // gv
            // 
            this.gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.sricode,
            this.sriname});
            this.gv.GridControl = this.gc;
            this.gv.Name = "gv";
            this.gv.OptionsBehavior.Editable = false;
            this.gv.OptionsCustomization.AllowFilter = false;
            this.gv.OptionsView.EnableAppearanceEvenRow = true;
            this.gv.OptionsView.ShowColumnHeaders = false;
            this.gv.OptionsView.ShowGroupPanel = false;
            this.gv.OptionsView.ShowIndicator = false;
            this.gv.DoubleClick += new System.EventHandler(this.gv_DoubleClick);
            // 
            // sricode
            // 
            this.sricode.Caption = "编号";
            this.sricode.FieldName = "sricode";
            this.sricode.Name = "sricode";
            this.sricode.OptionsFilter.AllowFilter = false;
            this.sricode.Width = 60;
            // 
            // sriname
            // 
            this.sriname.Caption = "名称";
            this.sriname.FieldName = "sriname";
            this.sriname.Name = "sriname";
            this.sriname.Visible = true;
            this.sriname.VisibleIndex = 0;
            this.sriname.Width = 150;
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
            // Store
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Store";
            this.Size = new System.Drawing.Size(200, 120);
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
            this.pcc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set once by the constructor and read only in gv_DoubleClick to pick which value goes
        /// into the owner editor.
        /// </summary>
        bool bCode = false;

        public Store(bool code)
        {
            InitializeComponent();
            bCode = code;
            // Query must run after InitializeComponent because it binds to gc, which only exists
            // once the designer code has built it.
            Query();
        }

        private void Query()
        {
            string sSQL = "select sricode,sriname from storeinfo";
            sSQL += " order by sricode";
            Result rs = SQL.SQLQuery(sSQL, ref ds);
            if (!rs.Ret)
            {
                XtraMessageBox.Show(rs.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            else
            {
                // Only sriname is given a visible index, so the grid shows names alone; sricode is
                // still bound and read from the row on double-click.
                gc.DataSource = ds.Tables[0];
            }
        }

        /// <summary>
        /// Works without building the control: it selects the store with the smallest sricode and
        /// hands both references to SQL.SQLValue, and a failed result only shows its message.
        /// </summary>
        public static void GetDefault(ref string code, ref string text)
        {
            string sSQL = "select top 1 sricode,sriname from storeinfo order by sricode";
            Result rs = SQL.SQLValue(sSQL, ref code, ref text);
            if (!rs.Ret)
            {
                XtraMessageBox.Show(rs.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void gv_DoubleClick(object sender, EventArgs e)
        {
            DataRowView drv = (DataRowView)gv.GetRow(gv.FocusedRowHandle);
            // With no focused data row drv is null and the editor's values are left untouched.
            if (drv != null)
            {
                if(bCode)
                    pcc.OwnerEdit.Text = drv["sricode"].ToString();
                else
                {
                    pcc.OwnerEdit.Tag = drv["sricode"];
                    pcc.OwnerEdit.Text = drv["sriname"].ToString();
                }
            }
            // Runs whether or not a row was picked, so a double-click on empty space still
            // dismisses the popup.
            pcc.OwnerEdit.ClosePopup();
        }
    }
}
