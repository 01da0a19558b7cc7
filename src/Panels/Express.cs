/*
 * A popup picker that lists logistics companies (rows of deptinfo with type '4') in a read-only
 * grid, each with a receivable and a payable balance. Every change to the query text rebuilds and
 * reruns the SQL, so the grid is always filtered by the current text. A double-click on the grid,
 * or Enter in the query box, copies the focused row's code into the owner editor's Tag and its
 * name into its Text, then closes the popup. The add button opens an entry dialog through
 * reflection and then refreshes the list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using LORLENO.Public.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;

namespace LORLENO.Public.Panels
{
	/// <summary>
	/// 物流公司
	/// </summary>
	public class Express : DevExpress.XtraEditors.XtraUserControl
	{
        public DevExpress.XtraEditors.PopupContainerControl pcc;
        private DevExpress.XtraEditors.ButtonEdit edtQuery;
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
        private System.Data.DataSet ds;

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
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Express));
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
            this.dpiname.Caption = "物流公司名称";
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
            this.dpiweb.Caption = "查询网址";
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
            this.repositoryItemCheckEdit1.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.UserDefined;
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
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "新增物流公司", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "新增物流公司", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("edtQuery.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
            this.edtQuery.Properties.NullValuePrompt = "请输入查询条件";
            this.edtQuery.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edtQuery_Properties_ButtonClick);
            this.edtQuery.Size = new System.Drawing.Size(400, 22);
            this.edtQuery.TabIndex = 5;
            this.edtQuery.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edtQuery_KeyDown);
            this.edtQuery.TextChanged += new System.EventHandler(this.edtQuery_TextChanged);
            // 
            // Express
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Express";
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

		#region 自定义成员
        /// <summary>
        /// Stays null unless something assigns it; Dispose checks it before use.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
		/// 构造函数
		/// </summary>
        public Express()
        {
            InitializeComponent();

            // Loads the grid at construction, so the list is filled before the popup first opens.
            Query();
        }

        #region 数据库访问
        private void Query()
        {
            // The left join with isnull gives 0 balances to companies without entries. Only
            // subjects '0201' and '0104' count. For a row with direction 'D', debit 100 and credit
            // 30, dpirecv is 70 and dpisend gets 0.
            string sSQL = "select deptinfo.*,isnull(dpirecv,0) as dpirecv,isnull(dpisend,0) as dpisend from deptinfo left join (select mnidept,sum(case sbidirect when 'D' then mnidebit-mnicredit else 0 end) as dpirecv,sum(case sbidirect when 'C' then mnicredit-mnidebit else 0 end) as dpisend from vnormalbill,moneyitem,subjectinfo where trbcode = mnibill and mnisubject = sbicode and (mnisubject = '0201' or mnisubject = '0104') group by mnidept) a on dpicode = a.mnidept where dpitype = '4'";
            if (edtQuery.Text.Length > 0)
            {
                // Doubling single quotes keeps the typed key inside the quoted SQL literals below.
                string key = edtQuery.Text.Replace("'", "''");
                // The key is matched anywhere in each listed column. dpispell is compared with the
                // upper-cased key, so typing "ab" matches "%AB%".
                sSQL += " and (dpicode like '%" + key + "%' or dpiname like '%" + key + "%' or dpispell like '%" + key.ToUpper() + "%' or dpiman like '%" + key + "%' or dpitel like '%" + key + "%' or dpimobile like '%" + key + "%' or dpifax like '%" + key + "%' or dpiemail like '%" + key + "%' or dpiweb like '%" + key + "%' or dpiqq like '%" + key + "%' or dpimsn like '%" + key + "%' or dpiww like '%" + key + "%' or dpiskype like '%" + key + "%' or dpiaddr like '%" + key + "%' or dpimemo like '%" + key + "%')";
            }
            sSQL += " order by dpicode";
            // ds is filled through the ref argument; on success its first table becomes the grid's
            // data source.
            Result res = Data.SQL.SQLQuery(sSQL, ref ds);
            if (!res.Ret)
                DevExpress.XtraEditors.XtraMessageBox.Show(res.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            else
                gc.DataSource = ds.Tables[0];
        }

        /// <summary>
        /// 取缺省物流公司
        /// </summary>
        /// <param name="code">编码（返回）</param>
        /// <param name="text">名称（返回）</param>
        public static void GetDefault(ref string code, ref string text)
        {
            //缺省值定位
            string sSQL = "select top 1 dpicode,dpiname from deptinfo where dpitype = '4' order by dpicode";
            Result res = Data.SQL.SQLValue(sSQL, ref code, ref text);
            if (!res.Ret)
                DevExpress.XtraEditors.XtraMessageBox.Show(res.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }
        #endregion

        #region 事件
        private void gv_DoubleClick(object sender, System.EventArgs e)
        {
            // GetRow returns null when no row is focused, for example in an empty grid. The popup
            // still closes, and the owner editor keeps its old values.
            DataRowView dr = (DataRowView)gv.GetRow(gv.FocusedRowHandle);
            if (dr != null)
            {
                // pcc.OwnerEdit is used without a null check, so this control must be shown as the
                // popup of an owner editor.
                pcc.OwnerEdit.Tag = dr["dpicode"];
                pcc.OwnerEdit.Text = dr["dpiname"].ToString();
            }
            pcc.OwnerEdit.ClosePopup();
        }

        private void edtQuery_TextChanged(object sender, EventArgs e)
        {
            Query();
        }

        private void edtQuery_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Clearing the text raises TextChanged, which reruns the query without a filter.
            if (e.Button.Kind == ButtonPredefines.Delete)
                edtQuery.Text = "";
            else if (e.Button.Caption.Length > 0)
            {
                // Only the add button has a caption. The third button has none, so it does nothing
                // here. If the type cannot be loaded, ty is null and the CreateInstance call
                // throws into the catch below.
                Type ty = Type.GetType("LORLENO.Info.ExprInfoAdd, LORLENO.Info, Version=1.0.0.0");
                try
                {
                    Forms.BaseDiaglog dlg = (Forms.BaseDiaglog)Activator.CreateInstance(ty, new object[] { Boolean.TrueString });
                    // Each Retry result disposes the dialog and opens a fresh instance. Any other
                    // result ends the loop, and the list is requeried so new entries appear.
                    while (dlg.ShowDialog() == DialogResult.Retry)
                    {
                        dlg.Dispose();
                        dlg = (Forms.BaseDiaglog)Activator.CreateInstance(ty, new object[] { Boolean.TrueString });
                    }
                    dlg.Dispose();
                    Query();
                }
                catch
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("打开窗体失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }
        private void edtQuery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter picks the focused grid row, just as a double-click does.
                gv_DoubleClick(sender, e);
            }
        }
        #endregion
        #endregion
	}
}
