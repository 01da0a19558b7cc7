/*
 * Loads the accounting subjects under one parent code from the subjectinfo table into a popup
 * tree, and writes the double-clicked subject into the edit that owns the popup. The constructor
 * stores the parent and display mode, then fills the tree at once; the static default lookup needs
 * no instance.
 */
#region using

using System;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using LORLENO.Public.Common;
using LORLENO.Public.Data;

#endregion

namespace LORLENO.Public.Panels {
	/// <summary>
	/// 科目选择
	/// </summary>
	public partial class Subject : XtraUserControl {
		/// <summary>
		/// OwnerEdit is the editor that receives the chosen subject and whose popup is closed after
		/// a double-click.
		/// </summary>
		public PopupContainerControl pcc;
		
		string sParent = "";	// 父节点
		bool bCode = false;		// 显示科目编号，否则显示科目编号和科目名称

		/// <summary>
		/// 构函数
		/// </summary>
		/// <param name="parent">父节点编号</param>
		/// <param name="code">显示科目编号，否则显示科目编号和科目名称</param>
		public Subject(string parent, bool code) {	
			// Must run before ShowTree, which fills the tree created here.
			InitializeComponent();
			
			sParent = parent;
			bCode = code;

			ShowTree();
		}

		/// <summary>
		/// 显示科目树
		/// </summary>
		void ShowTree() {
			string sql = "select * from subjectinfo";
			sql = Utils.SQLMake(sql, "sbiparent", "=", sParent);
			sql += " order by sbiparent,sbicode";

			DataSet ds = new DataSet();
			Result r = SQL.SQLQuery(sql, ref ds);
			if (!r.Ret) {
				XtraMessageBox.Show(r.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			} else {	// 显示
				// Also removes the designer's placeholder root, which stays only when the query
				// fails.
				tl.Nodes.Clear();
				for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
					// Each row goes under the node whose sbicode equals its sbiparent; if none has
					// been appended yet, the null result makes it a root node.
					DevExpress.XtraTreeList.Nodes.TreeListNode node =
						tl.FindNodeByFieldValue("sbicode", ds.Tables[0].Rows[i]["sbiparent"].ToString());
					tl.AppendNode(new object[] { ds.Tables[0].Rows[i]["sbiname"].ToString(), ds.Tables[0].Rows[i]["sbicode"].ToString() }, node);
				}
				tl.ExpandAll();
			}
		}

		/// <summary>
		/// 获取默认的科目
		/// </summary>
		/// <param name="code">科目编号</param>
		/// <param name="text">科目名称</param>
		public static void GetDefault(ref string code, ref string text) {
			// Picks the subject with the lowest sbicode.
			string sql = "select top 1 sbicode,sbiname from subjectinfo order by sbicode";
			Result r = SQL.SQLValue(sql, ref code, ref text);	// 读取第一个科目
			if (!r.Ret) {
				XtraMessageBox.Show(r.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			}
		}

		/// <summary>
		/// 双击发生
		/// </summary>
		void tl_DoubleClick(object sender, EventArgs e) {
			// The placeholder node has a null code, so double-clicking it does nothing.
			if (tl.FocusedNode == null || tl.FocusedNode.GetValue("sbicode") == null) {
				return;
			}
			if (bCode) {	// 只需科目编号
				pcc.OwnerEdit.Text = tl.FocusedNode.GetValue("sbicode").ToString();
			} else {	// 现需科目代码和名称
				pcc.OwnerEdit.Tag = tl.FocusedNode.GetValue("sbicode").ToString();
				pcc.OwnerEdit.Text = tl.FocusedNode.GetValue("sbiname").ToString();
			}
			pcc.OwnerEdit.ClosePopup();
		}
	}
}
