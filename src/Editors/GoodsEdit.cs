/*
 * A grid cell editor whose drop-down shows the pcc container of a Goods panel built with true.
 * When the drop-down closes, the editor writes its text into the code column of the focused grid
 * row.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using LORLENO.Public.Panels;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
namespace LORLENO.Public.Editors
{
    public class GoodsEdit : RepositoryItemPopupContainerEdit
    {
        public GoodsEdit()
        {

            LORLENO.Public.Panels.Goods pnl = new LORLENO.Public.Panels.Goods(true);
            this.PopupControl = pnl.pcc;

            this.AutoHeight = false;
            this.CloseOnOuterMouseClick = false;
            this.Buttons.Clear();
            this.Buttons.Add(new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph,"浏览"));
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.CloseUp += new CloseUpEventHandler(Edit_CloseUp);
            this.ActionButtonIndex = 1;    //关闭下拉列表时选择当前行
        }

        private void Edit_CloseUp(object sender, CloseUpEventArgs e)
        {
            // Only an editor hosted directly in a GridControl copies its value back; anywhere
            // else, closing the drop-down changes no row.
            if (this.PopupControl.OwnerEdit.Parent is GridControl)
            {
                GridControl gc = (GridControl)this.PopupControl.OwnerEdit.Parent;
                ((GridView)gc.FocusedView).SetFocusedRowCellValue("code", this.PopupControl.OwnerEdit.Text);
            }
        }
    }
}
