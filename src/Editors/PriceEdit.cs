/*
 * A grid cell editor for prices. Pressing its button asks its Price panel to query using Flag and
 * the focused row's code. Closing its drop-down writes the editor text into that row's price
 * column.
 */
using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using LORLENO.Public.Panels;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace LORLENO.Public.Editors
{
    public class PriceEdit : RepositoryItemPopupContainerEdit
    {
        public string Flag = "";
        Price pnl = null;
        
        /// <summary>
        /// flag is stored in Flag and passed unchanged to every Price.Query call the button makes.
        /// </summary>
        public PriceEdit(string flag)
        {
            this.pnl = new Price();
            this.PopupControl = pnl.pcc;
            this.AutoHeight = false;
            this.CloseOnOuterMouseClick = false;
            this.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;

            this.CloseUp += new CloseUpEventHandler(Edit_CloseUp);
            this.ButtonClick += new ButtonPressedEventHandler(Edit_ButtonClick);
            this.ActionButtonIndex = 1;
            this.Flag = flag;
        }

        private void Edit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            
            // Outside a GridControl the button does nothing. With no focused view, the panel is
            // queried with an empty code, and a null code cell also becomes "" through
            // Convert.ToString.
            if (this.PopupControl.OwnerEdit.Parent is GridControl)
            {
                GridControl gc = (GridControl)this.PopupControl.OwnerEdit.Parent;
                GridView gv=(GridView)gc.FocusedView;
                if (gv == null)
                {
                    pnl.Query(Flag, "");
                }
                else
                {
                    pnl.Query(Flag, Convert.ToString(gv.GetFocusedRowCellValue("code")));
                }
            }
            
        }

        private void Edit_CloseUp(object sender, CloseUpEventArgs e)
        {
            if (this.PopupControl.OwnerEdit.Parent is GridControl)
            {
                GridControl gc = (GridControl)this.PopupControl.OwnerEdit.Parent;
                ((GridView)gc.FocusedView).SetFocusedRowCellValue("price", this.PopupControl.OwnerEdit.Text);
            }
        }
    }
}
