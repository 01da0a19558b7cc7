/*
 * Shows one goods item's price fields in a read-only vertical grid inside a popup container. Query
 * picks the columns and captions for the price kind, runs the lookup and binds the first result
 * table. A double-click copies a value back into the editor that owns the popup and closes it.
 */
using System;
using System.Windows.Forms;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using LORLENO.Public.Data;
using LORLENO.Public.Common;

namespace LORLENO.Public.Panels
{
	public partial class Price : XtraUserControl
	{
		#region Fetch Data
		private DataSet ds;

		public void Query(string flag, string code)
		{
			// An empty code skips the lookup. It sets the first three rows' values to zero and
			// leaves the grid's data source as it was.
			if (code.Length == 0)
			{
				price1.Properties.Value = 0;
				price3.Properties.Value = 0;
				price2.Properties.Value = 0;
				return;
			}

			#region Logic
			string strSQL = "";
			// Doubling each single quote keeps the code inside the quoted SQL literal; for
			// example, A'B becomes A''B.
			string safeCode = code.Replace("'", "''");
            
			// FLG_PRICE_BUY ("1") selects purchase prices, FLG_PRICE_SELL ("2") sale prices and
			// FLG_PRICE_COST ("3") write-off prices; any other flag warns and leaves the grid as it was.
			switch (flag)
			{
				case Global.FLG_PRICE_BUY:
					#region 进价
					strSQL = "select gdibuyprice1 as price1,gdibuyprice2 as price2,gdibuyprice3 as price3,gdirecvprice as price4,gdimaxprice as price5 from goodsinfo where gdicode = '" + safeCode + "'";
					price1.Properties.Caption = "预设进价１";
					price2.Properties.Caption = "预设进价２";
					price3.Properties.Caption = "预设进价３";
					price4.Properties.Caption = "最新进价";
					price5.Properties.Caption = "最高进价";
					#endregion
					break;
				case Global.FLG_PRICE_SELL:
					#region 售价
					strSQL = "select gdisellprice1 as price1,gdisellprice2 as price2,gdisellprice3 as price3,gdisendprice as price4,gdiminprice as price5 from goodsinfo where gdicode = '" + safeCode + "'";
					price1.Properties.Caption = "预设售价１";
					price2.Properties.Caption = "预设售价２";
					price3.Properties.Caption = "预设售价３";
					price4.Properties.Caption = "最新售价";
					price5.Properties.Caption = "最低售价";
					#endregion
					break;
				case Global.FLG_PRICE_COST:
					#region 报损价
					// This query returns only three fields, so the last two rows get empty
					// captions.
					strSQL = "select gdicost as price1,gdibuyprice1 as price2,gdisellprice1 as price3 from vgoodsinfo where gdicode = '" + safeCode + "'";
					price1.Properties.Caption = "平均成本价";
					price2.Properties.Caption = "预设进价１";
					price3.Properties.Caption = "预设售价１";
					price4.Properties.Caption = "";
					price5.Properties.Caption = "";
					#endregion
					break;
				default:
					XtraMessageBox.Show("价格标志错误", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
			}

			Result rs = SQL.SQLQuery(strSQL, ref ds);
			// On failure the message is shown and the grid keeps its previous data source.
			if (!rs.Ret)
			{
				XtraMessageBox.Show(rs.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			else
			{
				gc.DataSource = ds.Tables[0];
			}
			#endregion
		}
		#endregion

		#region Constructor
		public Price()
		{
			InitializeComponent();
		}
		#endregion

		#region Method OverRide
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Event
		private void gc_DoubleClick(object sender, EventArgs e)
		{
			if (gc.FocusedRow != null)
			{
                // Copies the focused row's display text for record index 0, the first record of
                // the bound table, into the owning editor.
                pcc.OwnerEdit.Text = gc.GetCellDisplayText(gc.FocusedRow, 0);
            }
			// The popup closes even when no row is focused; in that case the editor's text is left
			// unchanged.
			pcc.OwnerEdit.ClosePopup();
		}
		#endregion
	}
}
