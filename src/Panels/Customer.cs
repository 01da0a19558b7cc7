/*
 * Provides a customer picker that lives inside a popup: a search box above a read-only grid of
 * customer rows with receivable and payable balances. The constructor loads the grid, and every
 * text change in the box reruns the query against the database. A double-click, or Enter in the
 * box, writes the focused row's code into the owner editor's Tag and its name into the editor's
 * Text, then closes the popup. The add button opens a dialog found by reflection and refreshes the
 * grid afterwards. GetDefault is a static lookup that fetches the first customer.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using LORLENO.Public.Panels;
using LORLENO.Public.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraGrid.Columns;

namespace LORLENO.Public.Panels
{
	public class Customer : DevExpress.XtraEditors.XtraUserControl
	{
		/// <summary>
		/// SQLQuery fills this DataSet through a ref argument, and Query binds its first table to
		/// the grid.
		/// </summary>
		private System.Data.DataSet ds;
		/// <summary>
		/// Callers read and place this popup. The selection handlers assume pcc.OwnerEdit is set,
		/// meaning the popup was opened from an owning editor.
		/// </summary>
		public DevExpress.XtraEditors.PopupContainerControl pcc;
		public DevExpress.XtraGrid.GridControl gc;
		private DevExpress.XtraGrid.Views.Grid.GridView gv;
		private DevExpress.XtraGrid.Columns.GridColumn dpicode;
		private DevExpress.XtraGrid.Columns.GridColumn dpiname;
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
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraEditors.ButtonEdit edtQuery;
		private System.ComponentModel.IContainer components = null;


		public Customer()
		{
			InitializeComponent();
			// The search box is still empty at this point, so the first load is unfiltered.
			Query();
		}

		/// <summary>
		/// The left join sums money items per mnidept for subjects 0201 and 0104. Items on a 'D'
		/// subject add debit minus credit to dpirecv, and items on a 'C' subject add credit minus
		/// debit to dpisend. For example, a 'D' item with debit 100 and credit 30 gives dpirecv 70.
		/// isnull turns customers with no items into 0 instead of NULL.
		/// </summary>
		private void Query()
		{
			// 查询
			String sql = "select deptinfo.*,isnull(dpirecv,0) as dpirecv,isnull(dpisend,0) as dpisend from deptinfo "
						 + "left join (select mnidept,sum(case sbidirect when 'D' then mnidebit-mnicredit else 0 end) as dpirecv,"
						 + "sum(case sbidirect when 'C' then mnicredit-mnidebit else 0 end) as dpisend from vnormalbill,moneyitem,subjectinfo "
						 + "where trbcode = mnibill and mnisubject = sbicode and (mnisubject = '0201' or mnisubject = '0104') group by mnidept) a on dpicode = a.mnidept "
						 + "where (dpitype = '2' or dpitype = '3')";
			// An empty box adds no filter, so every customer of type 2 or 3 is listed.
			if (edtQuery.Text.Length > 0)
			{
				// Doubling single quotes keeps the text inside the SQL literal. For example,
				// O'Neil becomes O''Neil.
				String q = edtQuery.Text.Replace("'", "''");
				// The OR group and the base WHERE's OR each sit in parentheses; without them the
				// filter would bind only to dpitype = '3'. The spell column is matched against the
				// upper-cased text.
				sql += " and (dpicode like '%" + q + "%' or dpiname like '%" + q + "%' or dpispell like '%" + q.ToUpper() + "%' or dpiman like '%" + q + "%' or dpitel like '%" + q + "%' or dpimobile like '%" + q + "%' or dpifax like '%" + q + "%' or dpiemail like '%" + q + "%' or dpiweb like '%" + q + "%' or dpiqq like '%" + q + "%' or dpimsn like '%" + q + "%' or dpiww like '%" + q + "%' or dpiskype like '%" + q + "%' or dpiaddr like '%" + q + "%' or dpimemo like '%" + q + "%')";
			}
			// ORDER BY is appended after the optional filter so it stays the last clause.
			sql += " order by dpicode";
			Result r = LORLENO.Public.Data.SQL.SQLQuery( sql, ref ds);

			// On failure, the grid keeps whatever DataSource it had before.
			if (r.Ret == false)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show(r.Message, "错误", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1);
			}
			else
			{
				// 绑定
				gc.DataSource = ds.Tables[0];
			}
		}

		/// <summary>
		/// Returns, through the ref arguments, the code and name of the customer with the lowest
		/// dpicode. The WHERE clause needs no parentheses here because it has no other condition.
		/// </summary>
		public static void GetDefault(ref string code, ref string text)
		{
			String sql = "select top 1 dpicode,dpiname from deptinfo where dpitype = '2' or dpitype = '3' order by dpicode";
			Result r = LORLENO.Public.Data.SQL.SQLValue(sql, ref code, ref text);

			if (r.Ret == false)
			{
				DevExpress.XtraEditors.XtraMessageBox.Show(r.Message, "错误", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1);
			}
		}

		private void gv_DoubleClick(object sender, System.EventArgs e)
		{
			// GetRow returns null when no row is focused, for example when the filter leaves the
			// grid empty. In that case nothing is written, but the popup still closes.
			System.Data.DataRowView dr = (System.Data.DataRowView)this.gv.GetRow(gv.FocusedRowHandle);
			if (dr != null)
			{
				pcc.OwnerEdit.Tag = dr["dpicode"];
				pcc.OwnerEdit.Text = dr["dpiname"].ToString();
			}
			pcc.OwnerEdit.ClosePopup();
		}

		private void edtQuery_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke, including the clearing done by the Delete button, triggers a full
			// database round trip.
			Query();
		}

		private void edtQuery_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Of the three buttons, only the second has a caption. The third glyph button matches
			// neither branch and does nothing.
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)
			{
				this.edtQuery.Text = "";
			}
			else if (e.Button.Caption.Length > 0)
			{
				// If the type cannot be resolved, GetType returns null and CreateInstance throws.
				// The catch below then reports the failure.
				Type display = Type.GetType("LORLENO.Info.CustInfoAdd, LORLENO.Info, Version=1.0.0.0");
				try
				{
					LORLENO.Public.Forms.BaseDiaglog f = (LORLENO.Public.Forms.BaseDiaglog)Activator.CreateInstance(display, new object[] { bool.TrueString });
					// A Retry result disposes the dialog and opens a fresh instance, so the user
					// can add another customer. Any other result ends the loop.
					while (f.ShowDialog() == DialogResult.Retry)
					{
						f.Dispose();
						f = (LORLENO.Public.Forms.BaseDiaglog)Activator.CreateInstance(display, new object[] { bool.TrueString });
					}
					f.Dispose();
					// Requerying makes a newly added customer appear under the current filter.
					Query();
				}
				catch
				{
					DevExpress.XtraEditors.XtraMessageBox.Show("打开窗体失败", "错误", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
			}
		}

		private void edtQuery_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter in the search box selects the focused grid row, the same as a double-click on
			// the grid.
			if (e.KeyCode == Keys.Return)
				this.gv_DoubleClick(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			// components is only created when the designer adds container-owned components, so it
			// may be null.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Customer));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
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
            this.gc.TabIndex = 7;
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
            this.dpiname.Caption = "客户名称";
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
            this.repositoryItemCheckEdit1.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-1));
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
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "清除查询条件", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "新增客户", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "新增客户", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("edtQuery.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
            this.edtQuery.Properties.NullValuePrompt = "请输入查询条件";
            this.edtQuery.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edtQuery_Properties_ButtonClick);
            this.edtQuery.Size = new System.Drawing.Size(400, 22);
            this.edtQuery.TabIndex = 5;
            this.edtQuery.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edtQuery_KeyDown);
            this.edtQuery.TextChanged += new System.EventHandler(this.edtQuery_TextChanged);
            // 
            // Customer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Customer";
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
	}
}
