/*
 * Grid cell editor that shows an Account panel's container as its popup; when the popup closes
 * inside a GridControl, the editor's text is written to the focused row's "code" cell.
 */
using DevExpress.XtraEditors.Repository;
using LORLENO.Public.Panels;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors.Controls;

namespace LORLENO.Public.Editors
{
    public class AccountEdit : RepositoryItemPopupContainerEdit
    {
        public AccountEdit()
        {
            Account pnl = new Account(true);
            // Only the panel's pcc container becomes the popup.
            this.PopupControl = pnl.pcc;
            this.AutoHeight = false;
            this.CloseOnOuterMouseClick = false;
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.CloseUp += new CloseUpEventHandler(Edit_CloseUp);
            this.ActionButtonIndex = 1;
        }

        private void Edit_CloseUp(object sender, CloseUpEventArgs e)
        {
            // Outside a GridControl, closing the popup writes nothing; the focused view is cast to
            // GridView.
            if (PopupControl.OwnerEdit.Parent is GridControl)
            {
                GridControl g = (GridControl)PopupControl.OwnerEdit.Parent;
                ((DevExpress.XtraGrid.Views.Grid.GridView)g.FocusedView).SetFocusedRowCellValue("code", PopupControl.OwnerEdit.Text);
            }
        }
    }
}
