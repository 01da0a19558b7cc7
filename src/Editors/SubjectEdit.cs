/*
 * Builds a repository editor whose drop-down shows the popup container of a Subject panel. When
 * the drop-down closes inside a grid, the editor's text is written into the focused row's "code"
 * column.
 */
using LORLENO.Public.Panels;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;

namespace LORLENO.Public.Editors
{
	public class SubjectEdit : RepositoryItemPopupContainerEdit
	{
		public SubjectEdit(string parent)
		{
			Subject subject = new Subject(parent, true);
			this.PopupControl = subject.pcc;
			this.AutoHeight = false;					//是否为默认高度
			this.CloseOnOuterMouseClick = false;		//是否允许在下拉窗口的外部点击关闭下拉窗口
			this.TextEditStyle = TextEditStyles.Standard;	//文本框的格式
			this.CloseUp += new CloseUpEventHandler(Edit_CloseUp);
			// The button at index 1 is the one that opens the drop-down.
			this.ActionButtonIndex = 1;
		}

		void Edit_CloseUp(object sender, CloseUpEventArgs e)
		{
			// This only runs when the editor sits directly in a GridControl; elsewhere, closing
			// updates no cell.
			if (this.PopupControl.OwnerEdit.Parent is GridControl)
			{
				GridControl gridControl = (GridControl)this.PopupControl.OwnerEdit.Parent;
				((GridView)gridControl.FocusedView).SetFocusedRowCellValue("code", this.PopupControl.OwnerEdit.Text);
			}
		}
	}
}
