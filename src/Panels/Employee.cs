/*
 * Popup user control that lists employees from emplinfo in a grid sorted by code, hosted in a
 * popup editor through its pcc container. The constructor loads the data at once. Double-clicking
 * a row writes the row's code into the owning editor's Tag and its name into the editor's Text,
 * then closes the popup. GetDefault separately reads the first employee by code for callers that
 * need an initial value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Data;
using LORLENO.Public.Common;
using LORLENO.Public.Data;

namespace LORLENO.Public.Panels
{
	/// <summary>
	///		Employee 的摘要说明。
	/// </summary>
	public class Employee : DevExpress.XtraEditors.XtraUserControl
	{
        public DevExpress.XtraEditors.PopupContainerControl pcc;
        public DevExpress.XtraGrid.GridControl gc;
        private DevExpress.XtraGrid.Views.Grid.GridView gv;
        private DevExpress.XtraGrid.Columns.GridColumn emicode;
        private DevExpress.XtraGrid.Columns.GridColumn eminame;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;

		/// <summary>
		/// Filled by Query through SQL.SQLQuery; its first table becomes the grid's data source.
		/// </summary>
		private DataSet ds = null;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Employee()
		{
			// 该调用是 Windows.Forms 窗体设计器所必需的。
			InitializeComponent();

            // The database is queried during construction, so every new instance reloads the full
            // employee list.
            Query();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraGrid.GridControl();
            this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.emicode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.eminame = new DevExpress.XtraGrid.Columns.GridColumn();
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
            this.emicode,
            this.eminame});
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
            // emicode
            // 
            this.emicode.Caption = "编号";
            this.emicode.FieldName = "emicode";
            this.emicode.Name = "emicode";
            this.emicode.OptionsFilter.AllowFilter = false;
            this.emicode.Width = 60;
            // 
            // eminame
            // 
            this.eminame.Caption = "名称";
            this.eminame.FieldName = "eminame";
            this.eminame.Name = "eminame";
            this.eminame.Visible = true;
            this.eminame.VisibleIndex = 0;
            this.eminame.Width = 150;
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
            // Employee
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Employee";
            this.Size = new System.Drawing.Size(200, 120);
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
            this.pcc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        #region .   查询和保存数据

        private void Query()
        {
            string sSQL = @"select * from emplinfo";

            sSQL += " order by emicode";

            // On failure the message is shown and the grid keeps no data source.
            Result ret = SQL.SQLQuery(sSQL, ref ds);

            if (!ret.Ret)
            {
                XtraMessageBox.Show(ret.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            else
                gc.DataSource = ds.Tables[0];
        }

        public static void GetDefault(ref string code, ref string text)
        {
            // Takes the lowest emicode, the same row that appears first in Query's ordering. Code
            // and name come back through the ref parameters.
            string sSQL = "select top 1 emicode,eminame from emplinfo order by emicode";

            Result ret = SQL.SQLValue(sSQL, ref code, ref text);
            if (ret.Ret == false)
            {
                XtraMessageBox.Show(ret.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        private void gv_DoubleClick(object sender, System.EventArgs e)
        {
            // drv is null when no row is focused. In that case only the popup is closed.
            DataRowView drv = (DataRowView)gv.GetRow(gv.FocusedRowHandle);

            if (drv != null)
            {
                // Tag receives the raw field value and Text the display name. This assumes pcc is
                // attached to an owner editor.
                pcc.OwnerEdit.Tag = drv["emicode"];
                pcc.OwnerEdit.Text = drv["eminame"].ToString();
            }

            pcc.OwnerEdit.ClosePopup();
        }
    }
}
