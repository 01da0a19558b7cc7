/*
 * Popup panel that lists departments with their receivable and payable balances and lets the user
 * filter them by typing. Each text change reruns Query, which rebuilds the SQL and rebinds the
 * grid. A double-click or Enter copies the focused department's code into the owning edit's Tag
 * and its name into its Text, then closes the popup. The static GetDefault gives the lowest-coded
 * department as a starting value.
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

    public class Department : XtraUserControl
    {
        private IContainer components;
        public GridControl gc;
        private GridColumn dpicode;
        private GridColumn dpiname;
        private GridView gv;
        private DataSet ds;
        public PopupContainerControl pcc;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private ButtonEdit edtQuery;
        private GridColumn dpirecv;
        private GridColumn dpisend;

        public Department()
        {
            // Query needs the grid and search box built by InitializeComponent, so this order
            // matters.
            this.InitializeComponent();
            this.Query();
        }

        private void Query()
        {
            // The subquery sums money items on subjects 0201 and 0104 per department. A
            // D-direction item adds debit minus credit to dpirecv, and a C-direction item adds
            // credit minus debit to dpisend; debit 100 and credit 30 on a D subject raise dpirecv
            // by 70. Departments with no such items get 0 through isnull.
            string strSQL = "select dpicode,dpiname,isnull(dpirecv,0) as dpirecv,isnull(dpisend,0) as dpisend from deptinfo left join (select trbdept,sum(case sbidirect when 'D' then mnidebit-mnicredit else 0 end) as dpirecv,sum(case sbidirect when 'C' then mnicredit-mnidebit else 0 end) as dpisend from vnormalbill,moneyitem,subjectinfo where trbcode = mnibill and mnisubject = sbicode and (mnisubject = '0201' or mnisubject = '0104') group by trbdept) a on dpicode = a.trbdept";
            if (this.edtQuery.Text.Length > 0)
            {
                // Quotes are doubled so input like O'B stays inside the literal as O''B; the WHERE
                // lands after the join's ON clause and matches code, name or the uppercased
                // spelling field.
                string filter = this.edtQuery.Text.Replace("'", "''");
                strSQL = strSQL + " where (dpicode like '%" + filter + "%' or dpiname like '%" + filter + "%' or dpispell like '%" + filter.ToUpper() + "%')";
            }
            strSQL = strSQL + " order by dpicode";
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

        public static void GetDefault(ref string code, ref string text)
        {
            // No filter here, so the default ignores the search box.
            string strSQL = "select top 1 dpicode,dpiname from deptinfo order by dpicode";
            LORLENO.Public.Common.Result result = SQL.SQLValue(strSQL, ref code, ref text);
            if (!result.Ret)
            {
                XtraMessageBox.Show(result.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void gv_DoubleClick(object sender, EventArgs e)
        {
            DataRowView focusRow = (DataRowView) this.gv.GetRow(this.gv.FocusedRowHandle);
            if (focusRow != null)
            {
                this.pcc.OwnerEdit.Tag = focusRow["dpicode"];
                this.pcc.OwnerEdit.Text = focusRow["dpiname"].ToString();
            }
            this.pcc.OwnerEdit.ClosePopup();
        }

        private void edtQuery_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter takes whatever row has focus, as a double-click would, and closes the
                // popup even if the list is empty.
                this.gv_DoubleClick(sender, e);
            }
        }

        private void edtQuery_Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // The Delete button clears the text, which raises TextChanged and reloads the
            // unfiltered list; a click in the text only places the caret.
            if (e.Button.Kind == ButtonPredefines.Delete)
                this.edtQuery.Text = "";
        }

        private void edtQuery_TextChanged(object sender, EventArgs e)
        {
            // Runs a database query on every keystroke.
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

        /// <summary>
        /// The grid is added to pcc before the search box, so the box docks to the top first and
        /// the grid fills the space below; reversing the order would let the grid cover the box.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Department));
            SerializableAppearanceObject serializableAppearanceObject1 = new SerializableAppearanceObject();
            this.pcc = new PopupContainerControl();
            this.gc = new GridControl();
            this.gv = new GridView();
            this.dpicode = new GridColumn();
            this.dpiname = new GridColumn();
            this.dpirecv = new GridColumn();
            this.dpisend = new GridColumn();
            this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            this.edtQuery = new ButtonEdit();
            ((ISupportInitialize) this.pcc).BeginInit();
            this.pcc.SuspendLayout();
            ((ISupportInitialize) this.gc).BeginInit();
            ((ISupportInitialize) this.gv).BeginInit();
            ((ISupportInitialize) this.repositoryItemCheckEdit1).BeginInit();
            ((ISupportInitialize) this.edtQuery.Properties).BeginInit();
            base.SuspendLayout();
            this.pcc.Controls.Add(this.gc);
            this.pcc.Controls.Add(this.edtQuery);
            this.pcc.Location = new Point(0, 0);
            this.pcc.Name = "pcc";
            this.pcc.Size = new Size(400, 240);
            this.pcc.TabIndex = 0;
            this.gc.Dock = DockStyle.Fill;
            this.gc.Location = new Point(0, 22);
            this.gc.MainView = this.gv;
            this.gc.Name = "gc";
            this.gc.RepositoryItems.AddRange(new RepositoryItem[] { this.repositoryItemCheckEdit1 });
            this.gc.Size = new Size(400, 218);
            this.gc.TabIndex = 6;
            this.gc.ViewCollection.AddRange(new BaseView[] { this.gv });
            this.gv.Columns.AddRange(new GridColumn[] { this.dpicode, this.dpiname, this.dpirecv, this.dpisend });
            this.gv.GridControl = this.gc;
            this.gv.Name = "gv";
            this.gv.OptionsBehavior.Editable = false;
            this.gv.OptionsView.EnableAppearanceEvenRow = true;
            this.gv.OptionsView.ShowGroupPanel = false;
            this.gv.OptionsView.ShowIndicator = false;
            this.gv.DoubleClick += new EventHandler(this.gv_DoubleClick);
            this.dpicode.Caption = "编号";
            this.dpicode.FieldName = "dpicode";
            this.dpicode.Name = "dpicode";
            this.dpicode.OptionsFilter.AllowFilter = false;
            this.dpicode.Visible = true;
            this.dpicode.VisibleIndex = 0;
            this.dpicode.Width = 60;
            this.dpiname.Caption = "单位名称";
            this.dpiname.FieldName = "dpiname";
            this.dpiname.Name = "dpiname";
            this.dpiname.Visible = true;
            this.dpiname.VisibleIndex = 1;
            this.dpiname.Width = 156;
            this.dpirecv.Caption = "应收余额";
            this.dpirecv.DisplayFormat.FormatString = "N2";
            this.dpirecv.DisplayFormat.FormatType = FormatType.Numeric;
            this.dpirecv.FieldName = "dpirecv";
            this.dpirecv.Name = "dpirecv";
            this.dpirecv.Visible = true;
            this.dpirecv.VisibleIndex = 2;
            this.dpirecv.Width = 90;
            this.dpisend.Caption = "应付余额";
            this.dpisend.DisplayFormat.FormatType = FormatType.Numeric;
            this.dpisend.FieldName = "dpisend";
            this.dpisend.Name = "dpisend";
            this.dpisend.Visible = true;
            this.dpisend.VisibleIndex = 3;
            this.dpisend.Width = 90;
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.CheckStyle = (CheckStyles) (-1);
            this.repositoryItemCheckEdit1.DisplayFormat.FormatType = FormatType.Custom;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.ValueChecked = "Y";
            this.repositoryItemCheckEdit1.ValueUnchecked = "N";
            this.edtQuery.Dock = DockStyle.Top;
            this.edtQuery.Location = new Point(0, 0);
            this.edtQuery.Name = "edtQuery";
            this.edtQuery.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton((ButtonPredefines) 7),
                new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, true, (ImageLocation) 2, (Image) resources.GetObject("edtQuery.Properties.Buttons"), new KeyShortcut(Keys.None), serializableAppearanceObject1, "", null, null, true) });
            this.edtQuery.Properties.NullValuePrompt = "请输入查询条件";
            this.edtQuery.Properties.ButtonClick += new ButtonPressedEventHandler(this.edtQuery_Properties_ButtonClick);
            this.edtQuery.Size = new Size(400, 22);
            this.edtQuery.TabIndex = 5;
            this.edtQuery.KeyDown += new KeyEventHandler(this.edtQuery_KeyDown);
            this.edtQuery.TextChanged += new EventHandler(this.edtQuery_TextChanged);
            base.AutoScaleDimensions = new SizeF(7f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.pcc);
            base.Name = "Department";
            base.Size = new Size(400, 240);
            ((ISupportInitialize) this.pcc).EndInit();
            this.pcc.ResumeLayout(false);
            ((ISupportInitialize) this.gc).EndInit();
            ((ISupportInitialize) this.gv).EndInit();
            ((ISupportInitialize) this.repositoryItemCheckEdit1).EndInit();
            ((ISupportInitialize) this.edtQuery.Properties).EndInit();
            base.ResumeLayout(false);
        }
    }
}
