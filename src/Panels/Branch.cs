/*
 * Lists the rows of branchinfo, ordered by bricode, in a read-only grid inside pcc, the container
 * that a PopupContainerEdit shows as its popup. A double-click copies the focused row's bricode
 * into the owner editor's Tag and its briname into the Text, then closes the popup. GetDefault
 * supplies the branch with the lowest code as an initial value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using LORLENO.Public.Common;
using LORLENO.Public.Data;

namespace LORLENO.Public.Panels
{
    public class Branch : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// 初始化Branch类的新实例
        /// </summary>
        public Branch()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it binds gc. A failed query leaves the grid
            // empty, but the constructor still completes.
            Query();
        }

        /// <summary>
        /// 从表branchinfo中查询数据
        /// </summary>
        private void Query()
        {
            string sSQL;
            Result result;

            sSQL = "select * from branchinfo";
            sSQL += " order by bricode";

            result = SQL.SQLQuery(sSQL, ref ds);
            if (!result.Ret)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            gc.DataSource = ds.Tables[0];
        }

        public static void GetDefault(ref string code, ref string text)
        {
            string sSQL;
            Result result;

            // top 1 with order by bricode picks the branch with the lowest code, which is also the
            // first row of the popup list.
            sSQL = "select top 1 bricode,briname from branchinfo order by bricode";

            result = SQL.SQLValue(sSQL, ref code, ref text);
            // On failure only a message is shown; the caller continues with whatever code and text
            // then hold.
            if (!result.Ret)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }
        }

        /// <summary>
        /// 双击事件处理过程
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void gv_DoubleClick(object sender, EventArgs e)
        {
            DataRowView dr = (DataRowView)gv.GetRow(gv.FocusedRowHandle);
            if (dr != null)
            {
                // Tag receives the raw column object, which PopupEdit.Code turns into a string.
                pcc.OwnerEdit.Tag = dr["bricode"];
                pcc.OwnerEdit.Text = dr["briname"].ToString();
            }
            // The popup closes even when no row is focused, leaving the previous selection in
            // place.
            pcc.OwnerEdit.ClosePopup();
        }

        #region Component_
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 释放Branch类的实例的资源
        /// </summary>
        /// <param name="disposing">如果为true，则释放托管资源和非托管资源；如果为false，则仅释放非托管资源</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public DevExpress.XtraEditors.PopupContainerControl pcc;
        public DevExpress.XtraGrid.GridControl gc;
        private DevExpress.XtraGrid.Views.Grid.GridView gv;
        /// <summary>
        /// Only briname is made visible and column headers are hidden, so the list shows names
        /// alone while the code stays in each row.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn bricode;
        private DevExpress.XtraGrid.Columns.GridColumn briname;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;

        private System.Data.DataSet ds;                         // 数据集

        private void InitializeComponent()
        {
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraGrid.GridControl();
            this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.bricode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.briname = new DevExpress.XtraGrid.Columns.GridColumn();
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
            this.bricode,
            this.briname});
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
            // bricode
            // 
            this.bricode.Caption = "编号";
            this.bricode.FieldName = "bricode";
            this.bricode.Name = "bricode";
            this.bricode.OptionsFilter.AllowFilter = false;
            this.bricode.Width = 60;
            // 
            // briname
            // 
            this.briname.Caption = "名称";
            this.briname.FieldName = "briname";
            this.briname.Name = "briname";
            this.briname.Visible = true;
            this.briname.VisibleIndex = 0;
            this.briname.Width = 150;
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
            // Branch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Branch";
            this.Size = new System.Drawing.Size(200, 120);
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
            this.pcc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
