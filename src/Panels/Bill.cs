/*
 * Popup panel for choosing a bill number. The constructor builds the read-only grid inside pcc,
 * then fills it once from vnormalbill. A double click writes the focused row's trbcode into the
 * editor that owns pcc and closes the popup. The grid is not reloaded after construction, so new
 * bills appear only in a new panel.
 */
using System;
using System.Data;
using System.Windows.Forms;
using LORLENO.Public.Common;
using LORLENO.Public.Data;

namespace LORLENO.Public.Panels
{
    /// <summary>
    /// Popup panel listing the normal bills of vnormalbill in trbcode order, for the ExpressBill
    /// picker. Only pcc is handed to the picker.
    /// </summary>
    public class Bill : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// 初始化Bill类的新实例
        /// </summary>
        public Bill()
        {
            InitializeComponent();
            // Query needs gc, which InitializeComponent creates, so it must run second.
            Query();
        }

        /// <summary>
        /// 从视图vnormalbill中查询数据
        /// </summary>
        private void Query()
        {
            // ds is never created beforehand; it is assigned only through the ref argument.
            Result result = SQL.SQLQuery("select * from vnormalbill order by trbcode", ref ds);
            if (!result.Ret)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                // On failure the grid keeps no data source and shows empty.
                return;
            }

            gc.DataSource = ds.Tables[0];
        }

        /// <summary>
        /// 双击事件处理过程
        /// </summary>
        private void gv_DoubleClick(object sender, EventArgs e)
        {
            // With no focused row, dr is null. The owner editor keeps its value, but the popup
            // still closes.
            DataRowView dr = (DataRowView)gv.GetRow(gv.FocusedRowHandle);
            if (dr != null)
            {
                // Tag keeps the field's value as an object, while Text gets its string form.
                pcc.OwnerEdit.Tag = dr["trbcode"];
                pcc.OwnerEdit.Text = dr["trbcode"].ToString();
            }
            pcc.OwnerEdit.ClosePopup();
        }

        public DevExpress.XtraEditors.PopupContainerControl pcc;
        public DevExpress.XtraGrid.GridControl gc;
        private DevExpress.XtraGrid.Views.Grid.GridView gv;
        private DevExpress.XtraGrid.Columns.GridColumn trbcode;
        private DevExpress.XtraGrid.Columns.GridColumn trbdept;

        private System.Data.DataSet ds;                         // 数据集

        private void InitializeComponent()
        {
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraGrid.GridControl();
            this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.trbcode = new DevExpress.XtraGrid.Columns.GridColumn();
            this.trbdept = new DevExpress.XtraGrid.Columns.GridColumn();
            this.pcc.Controls.Add(this.gc);
            this.pcc.Name = "pcc";
            this.pcc.Size = new System.Drawing.Size(250, 120);
            this.gc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gc.MainView = this.gv;
            this.gc.Name = "gc";
            this.gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv});
            this.gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.trbcode,
            this.trbdept});
            this.gv.GridControl = this.gc;
            this.gv.Name = "gv";
            this.gv.OptionsBehavior.Editable = false;
            this.gv.DoubleClick += new System.EventHandler(this.gv_DoubleClick);
            this.trbcode.Caption = "单号";
            this.trbcode.FieldName = "trbcode";
            this.trbcode.Visible = true;
            this.trbcode.VisibleIndex = 0;
            this.trbcode.Width = 130;
            this.trbdept.Caption = "单位";
            this.trbdept.FieldName = "trbdept";
            this.trbdept.Visible = true;
            this.trbdept.VisibleIndex = 1;
            this.trbdept.Width = 100;
            this.Controls.Add(this.pcc);
            this.Name = "Bill";
            this.Size = new System.Drawing.Size(250, 120);
        }
    }
}
