/*
 * Category picker popup. The constructor builds a tree of classinfo rows inside pcc and expands
 * it. A double click copies the focused node's clicode into the owner editor's Tag and its cliname
 * into Text, then closes the popup.
 */
#region using

using System;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using LORLENO.Public.Common;
using LORLENO.Public.Data;

#endregion

namespace LORLENO.Public.Panels {
	/// <summary>
	/// 商品分类选择
	/// </summary>
	public class Class : XtraUserControl {
		public PopupContainerControl pcc;
		private DevExpress.XtraTreeList.TreeList tl;
		private DevExpress.XtraTreeList.Columns.TreeListColumn cliname;
		private DevExpress.XtraTreeList.Columns.TreeListColumn clicode;

		/// <summary>
		/// 构函数
		/// </summary>
		public Class() {
			InitializeComponent();
			ShowTree();
		}

		/// <summary>
		/// 显示分类树
		/// </summary>
		void ShowTree() {
			DataSet ds = new DataSet();
			// Rows are sorted by cliparent then clicode. Each row's parent is looked up among the
			// nodes already appended. If it is not there yet, FindNodeByFieldValue gives null and
			// the row becomes a root node.
			Result r = SQL.SQLQuery("select * from classinfo order by cliparent,clicode", ref ds);
			if (!r.Ret) {
				XtraMessageBox.Show(r.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			} else {	// 显示
				tl.Nodes.Clear();
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
					DevExpress.XtraTreeList.Nodes.TreeListNode node =
						tl.FindNodeByFieldValue("clicode", ds.Tables[0].Rows[i]["cliparent"].ToString());
					// The value order (cliname, clicode) matches the column order set in
					// InitializeComponent.
					tl.AppendNode(new object[] { ds.Tables[0].Rows[i]["cliname"].ToString(), ds.Tables[0].Rows[i]["clicode"].ToString() }, node);
				}
				tl.ExpandAll();
			}
		}

		/// <summary>
		/// 双击发生
		/// </summary>
		void tl_DoubleClick(object sender, EventArgs e) {
			// Returning here leaves the popup open when nothing is focused.
			if (tl.FocusedNode == null || tl.FocusedNode.GetValue("clicode") == null) {
				return;
			}
			pcc.OwnerEdit.Tag = tl.FocusedNode.GetValue("clicode").ToString();
			pcc.OwnerEdit.Text = tl.FocusedNode.GetValue("cliname").ToString();
			pcc.OwnerEdit.ClosePopup();
		}

		private void InitializeComponent() {
			this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
			this.tl = new DevExpress.XtraTreeList.TreeList();
			this.cliname = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.clicode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.pcc.Controls.Add(this.tl);
			this.pcc.Name = "pcc";
			this.pcc.Size = new System.Drawing.Size(200, 240);
			this.tl.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
				this.cliname,
				this.clicode});
			this.tl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tl.Name = "tl";
			this.tl.DoubleClick += new System.EventHandler(this.tl_DoubleClick);
			this.cliname.Caption = "选择类别";
			this.cliname.FieldName = "cliname";
			this.cliname.Visible = true;
			this.cliname.VisibleIndex = 0;
			this.clicode.Caption = "类别编号";
			this.clicode.FieldName = "clicode";
			this.Controls.Add(this.pcc);
			this.Name = "Class";
			this.Size = new System.Drawing.Size(200, 240);
		}
	}
}
