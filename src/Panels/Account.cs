/*
 * Popup panel that lists the accounts whose code is 0101 or whose parent is 0102, with their
 * balances, for a popup edit to pick from. The constructor loads the grid at once. A double-click
 * copies the focused row into the owning edit and closes the popup. The constructor flag chooses
 * what is copied. The static GetDefault reads the first account under the same filter, so an edit
 * can start with a value before the panel is ever shown.
 */
namespace LORLENO.Public.Panels
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using LORLENO.Public.Common;
    using LORLENO.Public.Data;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;

    public class Account : XtraUserControl
    {
        private IContainer components;
        /// <summary>
        /// True makes a pick write only the account code to the edit's text; false stores the code
        /// in Tag and shows the name.
        /// </summary>
        private bool bCode;
        public GridControl gc;
        private GridView gv;
        private DataSet ds;
        public PopupContainerControl pcc;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private GridColumn sbiname;
        private GridColumn mnlamt;
        private GridColumn sbicode;

        /// <summary>
        /// InitializeComponent must run before Query, which binds the grid it creates.
        /// </summary>
        public Account(bool code)
        {
            this.InitializeComponent();
            this.bCode = code;
            this.Query();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pcc = new PopupContainerControl();
            this.gc = new GridControl();
            this.gv = new GridView();
            this.sbicode = new GridColumn();
            this.sbiname = new GridColumn();
            this.mnlamt = new GridColumn();
            this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            ((ISupportInitialize) this.pcc).BeginInit();
            this.pcc.SuspendLayout();
            ((ISupportInitialize) this.gc).BeginInit();
            ((ISupportInitialize) this.gv).BeginInit();
            ((ISupportInitialize) this.repositoryItemCheckEdit1).BeginInit();
            base.SuspendLayout();
            this.pcc.Controls.Add(this.gc);
            this.pcc.Location = new Point(0, 0);
            this.pcc.Name = "pcc";
            this.pcc.Size = new Size(300, 120);
            this.pcc.TabIndex = 0;
            this.gc.Dock = DockStyle.Fill;
            this.gc.Location = new Point(0, 0);
            this.gc.MainView = this.gv;
            this.gc.Name = "gc";
            this.gc.RepositoryItems.AddRange(new RepositoryItem[] { this.repositoryItemCheckEdit1 });
            this.gc.Size = new Size(300, 120);
            this.gc.TabIndex = 6;
            this.gc.ViewCollection.AddRange(new BaseView[] { this.gv });
            this.gv.Columns.AddRange(new GridColumn[] { this.sbicode, this.sbiname, this.mnlamt });
            this.gv.GridControl = this.gc;
            this.gv.Name = "gv";
            this.gv.OptionsBehavior.Editable = false;
            this.gv.OptionsView.EnableAppearanceEvenRow = true;
            this.gv.OptionsView.ShowGroupPanel = false;
            this.gv.OptionsView.ShowIndicator = false;
            this.gv.DoubleClick += new EventHandler(this.gv_DoubleClick);
            this.sbicode.Caption = "账户编号";
            this.sbicode.FieldName = "sbicode";
            this.sbicode.Name = "sbicode";
            this.sbicode.OptionsFilter.AllowFilter = false;
            this.sbicode.Visible = true;
            this.sbicode.VisibleIndex = 0;
            this.sbicode.Width = 60;
            this.sbiname.Caption = "账户名称";
            this.sbiname.FieldName = "sbiname";
            this.sbiname.Name = "sbiname";
            this.sbiname.Visible = true;
            this.sbiname.VisibleIndex = 1;
            this.sbiname.Width = 136;
            this.mnlamt.Caption = "账户余额";
            this.mnlamt.DisplayFormat.FormatString = "N2";
            this.mnlamt.DisplayFormat.FormatType = FormatType.Numeric;
            this.mnlamt.FieldName = "mnlamt";
            this.mnlamt.Name = "mnlamt";
            this.mnlamt.Visible = true;
            this.mnlamt.VisibleIndex = 2;
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.CheckStyle = (CheckStyles) (-1);
            this.repositoryItemCheckEdit1.DisplayFormat.FormatType = FormatType.Custom;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = "Y";
            this.repositoryItemCheckEdit1.ValueUnchecked = "N";
            base.AutoScaleDimensions = new SizeF(7f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.pcc);
            base.Name = "Account";
            base.Size = new Size(300, 120);
            ((ISupportInitialize) this.pcc).EndInit();
            this.pcc.ResumeLayout(false);
            ((ISupportInitialize) this.gc).EndInit();
            ((ISupportInitialize) this.gv).EndInit();
            ((ISupportInitialize) this.repositoryItemCheckEdit1).EndInit();
            base.ResumeLayout(false);
        }

        private void Query()
        {
            // The left join keeps accounts that have no balance rows; their balance cell is then
            // empty.
            string strSQL = "select sbicode,sbiname,mnlamt from subjectinfo left join vmoneylist on sbicode = mnlsubject where sbicode = '0101' or sbiparent = '0102'";
            strSQL = strSQL + " order by sbicode";
            LORLENO.Public.Common.Result result = SQL.SQLQuery(strSQL, ref this.ds);
            if (!result.Ret)
            {
                XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            else
            {
                this.gc.DataSource = this.ds.Tables[0];
            }
        }

        /// <summary>
        /// Uses Query's filter and ordering, so the default is the row that would show first in the
        /// grid; on failure only an error box is shown.
        /// </summary>
        public static void GetDefault(ref string code, ref string text)
        {
            string strSQL = "select top 1 sbicode,sbiname from subjectinfo where sbicode = '0101' or sbiparent = '0102' order by sbicode";
            LORLENO.Public.Common.Result result = SQL.SQLValue(strSQL, ref code, ref text);
            if (!result.Ret)
            {
                XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void gv_DoubleClick(object sender, EventArgs e)
        {
            // The focused handle may point at no data row, for example in an empty grid, so GetRow
            // can yield null.
            DataRowView focusRow = (DataRowView) this.gv.GetRow(this.gv.FocusedRowHandle);
            if (focusRow != null)
            {
                if (this.bCode)
                {
                    this.pcc.OwnerEdit.Text = focusRow["sbicode"].ToString();
                }
                else
                {
                    this.pcc.OwnerEdit.Tag = focusRow["sbicode"];
                    this.pcc.OwnerEdit.Text = focusRow["sbiname"].ToString();
                }
            }
            // Runs even when no row was taken, so a double-click on empty space still closes the
            // popup.
            this.pcc.OwnerEdit.ClosePopup();
        }
    }
}
