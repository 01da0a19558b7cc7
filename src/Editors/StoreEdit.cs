/*
 * A grid cell editor whose drop-down is the pcc container of a Store panel built with false. On
 * close, it copies the chosen code from the editor's Tag into sricode and the displayed text into
 * sriname of the focused grid row.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using LORLENO.Public.Panels;

namespace LORLENO.Public.Editors
{
    public class StoreEdit : RepositoryItemPopupContainerEdit
    {
        public StoreEdit()
        {
            LORLENO.Public.Panels.Store sto=new LORLENO.Public.Panels.Store(false);  
            this.PopupControl = sto.pcc;
  
            this.AutoHeight = false;
            this.CloseOnOuterMouseClick = false;
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;

            this.CloseUp += new CloseUpEventHandler(Edit_CloseUp);

            this.ActionButtonIndex = 1;    //关闭下拉列表时选择当前行
            // This later assignment overrides the Standard style set above, so the text box is
            // hidden and only the editor's buttons show.
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        }

        private void Edit_CloseUp(object sender, CloseUpEventArgs e)
        {
            // Closing the drop-down changes no row when the editor is not hosted directly in a
            // GridControl.
            if (this.PopupControl.OwnerEdit.Parent is DevExpress.XtraGrid.GridControl)
            {
                // Tag carries the chosen store code; when it is empty or unset (closed without a
                // pick), the row is left as it was.
                if (System.Convert.ToString(this.PopupControl.OwnerEdit.Tag).Length > 0)
                {
                    DevExpress.XtraGrid.GridControl gc = (DevExpress.XtraGrid.GridControl)this.PopupControl.OwnerEdit.Parent;
                    ((DevExpress.XtraGrid.Views.Grid.GridView)gc.FocusedView).SetFocusedRowCellValue("sricode", this.PopupControl.OwnerEdit.Tag.ToString());
                    ((DevExpress.XtraGrid.Views.Grid.GridView)gc.FocusedView).SetFocusedRowCellValue("sriname", this.PopupControl.OwnerEdit.Text);
                }
            }
        }
    }
}
