/*
 * A goods picker shown inside a popup: a category tree on the left filters a grid of goods, each
 * with its summed stock and a nested per-warehouse stock view. The constructor builds the controls
 * and then loads the tree from classinfo. Focusing a tree node, or changing the query text, reruns
 * Query against the focused category and rebinds the grid. Double-clicking the grid, or pressing
 * Enter in the query box, writes the focused goods into the popup's owner editor and closes the
 * popup. The shared DataSet carries a main table and a detail table joined by a relation whose
 * name matches the grid level's RelationName.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;

using DevExpress.XtraLayout;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;


namespace LORLENO.Public.Panels
{
    public class Goods : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        public DevExpress.XtraEditors.PopupContainerControl pcc;
		private DevExpress.XtraEditors.SplitContainerControl scc;
		private DevExpress.XtraTreeList.TreeList tl;
		private DevExpress.XtraTreeList.Columns.TreeListColumn cliname1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn clicode;
        public DevExpress.XtraGrid.GridControl gc;
		private DevExpress.XtraGrid.Views.Grid.GridView gv;
		private DevExpress.XtraGrid.Columns.GridColumn gdicode;
		private DevExpress.XtraGrid.Columns.GridColumn gdiname;
        private DevExpress.XtraGrid.Columns.GridColumn gdiunit;
        private DevExpress.XtraGrid.Columns.GridColumn gdispec;
        private DevExpress.XtraGrid.Columns.GridColumn gdimodel;
		private DevExpress.XtraGrid.Columns.GridColumn gdisellprice1;
		private DevExpress.XtraGrid.Columns.GridColumn stlnum;
		private DevExpress.XtraGrid.Columns.GridColumn gdifactory;
		private DevExpress.XtraGrid.Columns.GridColumn gdibarcode;
		private DevExpress.XtraGrid.Columns.GridColumn gdimemo;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit CheckEdit;
		private DevExpress.XtraEditors.ButtonEdit edtQuery;
		private DevExpress.XtraGrid.Columns.GridColumn gdispell;
		private DevExpress.XtraGrid.Columns.GridColumn gdibuyprice1;
		private DevExpress.XtraGrid.Columns.GridColumn gdiminprice;
		private DevExpress.XtraGrid.Columns.GridColumn gdimaxprice;
		private DevExpress.XtraGrid.Columns.GridColumn gdiminnum;
		private DevExpress.XtraGrid.Columns.GridColumn gdimaxnum;
		private DevExpress.XtraGrid.Views.Grid.GridView gv1;
		private DevExpress.XtraGrid.Columns.GridColumn sriname;
		private DevExpress.XtraGrid.Columns.GridColumn stlnum1;
		private DevExpress.XtraGrid.Columns.GridColumn gdisellprice2;
		private DevExpress.XtraGrid.Columns.GridColumn gdisellprice3;
		private DevExpress.XtraGrid.Columns.GridColumn gdibuyprice2;
		private DevExpress.XtraGrid.Columns.GridColumn gdibuyprice3;

        /// <summary>
        /// Set by the constructor; when true a selection writes the goods code into the owner
        /// editor's text, otherwise it writes the name to the text and the code to the editor's
        /// Tag.
        /// </summary>
        private bool bCode = false;

        /// <summary>
        /// Reused by every Query call; Query expects table 0 to hold goods and table 1 to hold
        /// per-warehouse stock after its two loads.
        /// </summary>
        private DataSet ds;

        public Goods(bool code)
        {
            InitializeComponent();
            bCode = code;

			// Runs after InitializeComponent so the real category rows replace the two placeholder
			// nodes the designer adds.
			ShowTree();			
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent() {
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LORLENO.Public.Panels.Goods));
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
			this.gv1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.sriname = new DevExpress.XtraGrid.Columns.GridColumn();
			this.stlnum1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gc = new DevExpress.XtraGrid.GridControl();
			this.gv = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gdicode = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdiname = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdiunit = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdispec = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdimodel = new DevExpress.XtraGrid.Columns.GridColumn();
			this.stlnum = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdisellprice1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdisellprice2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdisellprice3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdiminprice = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdibuyprice1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdibuyprice2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdibuyprice3 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdimaxprice = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdiminnum = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdimaxnum = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdifactory = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdibarcode = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdispell = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gdimemo = new DevExpress.XtraGrid.Columns.GridColumn();
			this.CheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
			this.scc = new DevExpress.XtraEditors.SplitContainerControl();
			this.tl = new DevExpress.XtraTreeList.TreeList();
			this.cliname1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.clicode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.edtQuery = new DevExpress.XtraEditors.ButtonEdit();
			((System.ComponentModel.ISupportInitialize)(this.gv1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gv)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pcc)).BeginInit();
			this.pcc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scc)).BeginInit();
			this.scc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtQuery.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// gv1
			// 
			this.gv1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.sriname,
            this.stlnum1});
			this.gv1.GridControl = this.gc;
			this.gv1.Name = "gv1";
			this.gv1.OptionsBehavior.Editable = false;
			this.gv1.OptionsView.ColumnAutoWidth = false;
			this.gv1.OptionsView.EnableAppearanceEvenRow = true;
			this.gv1.OptionsView.ShowGroupPanel = false;
			// 
			// sriname
			// 
			this.sriname.Caption = "仓库";
			this.sriname.FieldName = "sriname";
			this.sriname.Name = "sriname";
			this.sriname.Visible = true;
			this.sriname.VisibleIndex = 0;
			this.sriname.Width = 150;
			// 
			// stlnum1
			// 
			this.stlnum1.Caption = "库存数量";
			this.stlnum1.DisplayFormat.FormatString = "0.####";
			this.stlnum1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.stlnum1.FieldName = "stlnum";
			this.stlnum1.Name = "stlnum1";
			this.stlnum1.Visible = true;
			this.stlnum1.VisibleIndex = 1;
			// 
			// gc
			// 
			this.gc.Dock = System.Windows.Forms.DockStyle.Fill;
			gridLevelNode1.LevelTemplate = this.gv1;
			gridLevelNode1.RelationName = "<子表>";
			this.gc.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
			this.gc.Location = new System.Drawing.Point(0, 22);
			this.gc.MainView = this.gv;
			this.gc.Name = "gc";
			this.gc.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.CheckEdit});
			this.gc.Size = new System.Drawing.Size(634, 218);
			this.gc.TabIndex = 1;
			this.gc.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gv,
            this.gv1});
			this.gc.DoubleClick += new System.EventHandler(this.gc_DoubleClick);
			// 
			// gv
			// 
			this.gv.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gdicode,
            this.gdiname,
            this.gdiunit,
            this.gdispec,
            this.gdimodel,
            this.stlnum,
            this.gdisellprice1,
            this.gdisellprice2,
            this.gdisellprice3,
            this.gdiminprice,
            this.gdibuyprice1,
            this.gdibuyprice2,
            this.gdibuyprice3,
            this.gdimaxprice,
            this.gdiminnum,
            this.gdimaxnum,
            this.gdifactory,
            this.gdibarcode,
            this.gdispell,
            this.gdimemo});
			this.gv.GridControl = this.gc;
			this.gv.Name = "gv";
			this.gv.OptionsBehavior.Editable = false;
			this.gv.OptionsDetail.ShowDetailTabs = false;
			this.gv.OptionsView.ColumnAutoWidth = false;
			this.gv.OptionsView.EnableAppearanceEvenRow = true;
			this.gv.OptionsView.ShowGroupPanel = false;
			// 
			// gdicode
			// 
			this.gdicode.Caption = "商品编码";
			this.gdicode.FieldName = "gdicode";
			this.gdicode.Name = "gdicode";
			this.gdicode.OptionsColumn.AllowEdit = false;
			this.gdicode.Visible = true;
			this.gdicode.VisibleIndex = 0;
			// 
			// gdiname
			// 
			this.gdiname.Caption = "商品名称";
			this.gdiname.FieldName = "gdiname";
			this.gdiname.Name = "gdiname";
			this.gdiname.OptionsColumn.AllowEdit = false;
			this.gdiname.Visible = true;
			this.gdiname.VisibleIndex = 1;
			this.gdiname.Width = 150;
			// 
			// gdiunit
			// 
			this.gdiunit.Caption = "单位";
			this.gdiunit.FieldName = "gdiunit";
			this.gdiunit.Name = "gdiunit";
			this.gdiunit.OptionsColumn.AllowEdit = false;
			this.gdiunit.Visible = true;
			this.gdiunit.VisibleIndex = 2;
			this.gdiunit.Width = 60;
			// 
			// gdispec
			// 
			this.gdispec.Caption = "规格";
			this.gdispec.FieldName = "gdispec";
			this.gdispec.Name = "gdispec";
			this.gdispec.OptionsColumn.AllowEdit = false;
			this.gdispec.Visible = true;
			this.gdispec.VisibleIndex = 3;
			// 
			// gdimodel
			// 
			this.gdimodel.Caption = "型号";
			this.gdimodel.FieldName = "gdimodel";
			this.gdimodel.Name = "gdimodel";
			this.gdimodel.OptionsColumn.AllowEdit = false;
			this.gdimodel.Visible = true;
			this.gdimodel.VisibleIndex = 4;
			// 
			// stlnum
			// 
			this.stlnum.Caption = "库存数量";
			this.stlnum.DisplayFormat.FormatString = "0.####";
			this.stlnum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.stlnum.FieldName = "stlnum";
			this.stlnum.Name = "stlnum";
			this.stlnum.OptionsColumn.AllowEdit = false;
			this.stlnum.Visible = true;
			this.stlnum.VisibleIndex = 5;
			// 
			// gdisellprice1
			// 
			this.gdisellprice1.Caption = "预设售价１";
			this.gdisellprice1.DisplayFormat.FormatString = "0.####";
			this.gdisellprice1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdisellprice1.FieldName = "gdisellprice1";
			this.gdisellprice1.Name = "gdisellprice1";
			this.gdisellprice1.OptionsColumn.AllowEdit = false;
			this.gdisellprice1.Visible = true;
			this.gdisellprice1.VisibleIndex = 6;
			this.gdisellprice1.Width = 80;
			// 
			// gdisellprice2
			// 
			this.gdisellprice2.Caption = "预设售价２";
			this.gdisellprice2.DisplayFormat.FormatString = "0.####";
			this.gdisellprice2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdisellprice2.FieldName = "gdisellprice2";
			this.gdisellprice2.Name = "gdisellprice2";
			this.gdisellprice2.Visible = true;
			this.gdisellprice2.VisibleIndex = 7;
			this.gdisellprice2.Width = 80;
			// 
			// gdisellprice3
			// 
			this.gdisellprice3.Caption = "预设售价３";
			this.gdisellprice3.DisplayFormat.FormatString = "0.####";
			this.gdisellprice3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdisellprice3.FieldName = "gdisellprice3";
			this.gdisellprice3.Name = "gdisellprice3";
			this.gdisellprice3.Visible = true;
			this.gdisellprice3.VisibleIndex = 8;
			this.gdisellprice3.Width = 80;
			// 
			// gdiminprice
			// 
			this.gdiminprice.Caption = "最低售价";
			this.gdiminprice.DisplayFormat.FormatString = "0.####";
			this.gdiminprice.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdiminprice.FieldName = "gdiminprice";
			this.gdiminprice.Name = "gdiminprice";
			this.gdiminprice.Visible = true;
			this.gdiminprice.VisibleIndex = 9;
			// 
			// gdibuyprice1
			// 
			this.gdibuyprice1.Caption = "预设进价１";
			this.gdibuyprice1.DisplayFormat.FormatString = "0.####";
			this.gdibuyprice1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdibuyprice1.FieldName = "gdibuyprice1";
			this.gdibuyprice1.Name = "gdibuyprice1";
			this.gdibuyprice1.Visible = true;
			this.gdibuyprice1.VisibleIndex = 10;
			this.gdibuyprice1.Width = 80;
			// 
			// gdibuyprice2
			// 
			this.gdibuyprice2.Caption = "预设进价２";
			this.gdibuyprice2.DisplayFormat.FormatString = "0.####";
			this.gdibuyprice2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdibuyprice2.FieldName = "gdibuyprice2";
			this.gdibuyprice2.Name = "gdibuyprice2";
			this.gdibuyprice2.Visible = true;
			this.gdibuyprice2.VisibleIndex = 11;
			this.gdibuyprice2.Width = 80;
			// 
			// gdibuyprice3
			// 
			this.gdibuyprice3.Caption = "预设进价３";
			this.gdibuyprice3.DisplayFormat.FormatString = "0.####";
			this.gdibuyprice3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdibuyprice3.FieldName = "gdibuyprice3";
			this.gdibuyprice3.Name = "gdibuyprice3";
			this.gdibuyprice3.Visible = true;
			this.gdibuyprice3.VisibleIndex = 12;
			this.gdibuyprice3.Width = 80;
			// 
			// gdimaxprice
			// 
			this.gdimaxprice.Caption = "最高进价";
			this.gdimaxprice.DisplayFormat.FormatString = "0.####";
			this.gdimaxprice.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdimaxprice.FieldName = "gdimaxprice";
			this.gdimaxprice.Name = "gdimaxprice";
			this.gdimaxprice.Visible = true;
			this.gdimaxprice.VisibleIndex = 13;
			// 
			// gdiminnum
			// 
			this.gdiminnum.Caption = "最低库存";
			this.gdiminnum.DisplayFormat.FormatString = "0.####";
			this.gdiminnum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdiminnum.FieldName = "gdiminnum";
			this.gdiminnum.Name = "gdiminnum";
			this.gdiminnum.Visible = true;
			this.gdiminnum.VisibleIndex = 14;
			// 
			// gdimaxnum
			// 
			this.gdimaxnum.Caption = "最高库存";
			this.gdimaxnum.DisplayFormat.FormatString = "0.####";
			this.gdimaxnum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.gdimaxnum.FieldName = "gdimaxnum";
			this.gdimaxnum.Name = "gdimaxnum";
			this.gdimaxnum.Visible = true;
			this.gdimaxnum.VisibleIndex = 15;
			// 
			// gdifactory
			// 
			this.gdifactory.Caption = "生产厂家";
			this.gdifactory.FieldName = "gdifactory";
			this.gdifactory.Name = "gdifactory";
			this.gdifactory.OptionsColumn.AllowEdit = false;
			this.gdifactory.Visible = true;
			this.gdifactory.VisibleIndex = 16;
			this.gdifactory.Width = 150;
			// 
			// gdibarcode
			// 
			this.gdibarcode.Caption = "条形码";
			this.gdibarcode.FieldName = "gdibarcode";
			this.gdibarcode.Name = "gdibarcode";
			this.gdibarcode.OptionsColumn.AllowEdit = false;
			this.gdibarcode.Visible = true;
			this.gdibarcode.VisibleIndex = 17;
			// 
			// gdispell
			// 
			this.gdispell.Caption = "拼音码";
			this.gdispell.FieldName = "gdispell";
			this.gdispell.Name = "gdispell";
			this.gdispell.Visible = true;
			this.gdispell.VisibleIndex = 18;
			// 
			// gdimemo
			// 
			this.gdimemo.Caption = "备注";
			this.gdimemo.FieldName = "gdimemo";
			this.gdimemo.Name = "gdimemo";
			this.gdimemo.OptionsColumn.AllowEdit = false;
			this.gdimemo.Visible = true;
			this.gdimemo.VisibleIndex = 19;
			this.gdimemo.Width = 150;
			// 
			// CheckEdit
			// 
			this.CheckEdit.AutoHeight = false;
			this.CheckEdit.DisplayValueChecked = "Y";
			this.CheckEdit.DisplayValueGrayed = "A";
			this.CheckEdit.DisplayValueUnchecked = "N";
			this.CheckEdit.Name = "CheckEdit";
			this.CheckEdit.ValueChecked = "Y";
			this.CheckEdit.ValueUnchecked = "N";
			// 
			// pcc
			// 
			this.pcc.Controls.Add(this.scc);
			this.pcc.Location = new System.Drawing.Point(0, 0);
			this.pcc.Name = "pcc";
			this.pcc.Size = new System.Drawing.Size(800, 240);
			this.pcc.TabIndex = 0;
			// 
			// scc
			// 
			this.scc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scc.Location = new System.Drawing.Point(0, 0);
			this.scc.Name = "scc";
			// 
			// scc.Panel1
			// 
			this.scc.Panel1.Controls.Add(this.tl);
			// 
			// scc.Panel2
			// 
			this.scc.Panel2.Controls.Add(this.gc);
			this.scc.Panel2.Controls.Add(this.edtQuery);
			this.scc.Size = new System.Drawing.Size(800, 240);
			this.scc.SplitterPosition = 160;
			this.scc.TabIndex = 1;
			// 
			// tl
			// 
			this.tl.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.cliname1,
            this.clicode});
			this.tl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tl.Location = new System.Drawing.Point(0, 0);
			this.tl.Name = "tl";
			this.tl.BeginUnboundLoad();
			this.tl.AppendNode(new object[] {
            "所有分类",
            null}, -1);
			this.tl.AppendNode(new object[] {
            "子类",
            null}, 0);
			this.tl.EndUnboundLoad();
			this.tl.OptionsBehavior.Editable = false;
			this.tl.OptionsSelection.InvertSelection = true;
			this.tl.OptionsView.ShowIndicator = false;
			this.tl.Size = new System.Drawing.Size(160, 240);
			this.tl.TabIndex = 0;
			this.tl.TabStop = false;
			this.tl.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.tl_FocusedNodeChanged);
			// 
			// cliname1
			// 
			this.cliname1.Caption = "选择类别";
			this.cliname1.FieldName = "cliname";
			this.cliname1.MinWidth = 38;
			this.cliname1.Name = "cliname1";
			this.cliname1.Visible = true;
			this.cliname1.VisibleIndex = 0;
			// 
			// clicode
			// 
			this.clicode.Caption = "类别编号";
			this.clicode.FieldName = "clicode";
			this.clicode.Name = "clicode";
			// 
			// edtQuery
			// 
			this.edtQuery.Dock = System.Windows.Forms.DockStyle.Top;
			this.edtQuery.Location = new System.Drawing.Point(0, 0);
			this.edtQuery.Name = "edtQuery";
			this.edtQuery.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.edtQuery.Properties.Appearance.Options.UseFont = true;
			this.edtQuery.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "清除查询条件", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "新增商品", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "新增商品", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("edtQuery.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, "", null, null, true)});
			this.edtQuery.Properties.NullValuePrompt = "请输入查询条件";
			this.edtQuery.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edtQuery_Properties_ButtonClick);
			this.edtQuery.Size = new System.Drawing.Size(634, 22);
			this.edtQuery.TabIndex = 0;
			this.edtQuery.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edtQuery_KeyDown);
			this.edtQuery.TextChanged += new System.EventHandler(this.edtQuery_EditValueChanged);
			// 
			// Goods
			// 
			this.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pcc);
			this.Name = "Goods";
			this.Size = new System.Drawing.Size(800, 240);
			((System.ComponentModel.ISupportInitialize)(this.gv1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gv)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
			this.pcc.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scc)).EndInit();
			this.scc.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtQuery.Properties)).EndInit();
			this.ResumeLayout(false);

		}

        private void Query()
        {
            string strSql = null;
			string strTmp;
			string strText;
            LORLENO.Public.Common.Result r;

			// The recursive CTE gathers every descendant category of the focused node. For focused
			// A with child B and grandchild C, t holds B and C, and the filter keeps goods in A, B
			// or C. Goods without stock rows get 0 from isnull.
			strTmp = "with t as (select * from classinfo where cliparent = '" + tl.FocusedNode.GetValue("clicode").ToString() + "' union all select classinfo.* from t inner join classinfo on t.clicode = classinfo.cliparent) select goodsinfo.*,isnull(stlnum, 0) as stlnum from goodsinfo left join (select stlgoods,sum(stlnum) as stlnum from vstocklist group by stlgoods) a on gdicode = a.stlgoods where (gdiclass in (select clicode from t) or gdiclass = '" + tl.FocusedNode.GetValue("clicode").ToString() + "')";
			strSql = strTmp;

            if (edtQuery.Text.Length > 0)
            {
				// Doubling quotes keeps a typed apostrophe inside the SQL literal, so O'Neil
				// becomes O''Neil.
				strText = edtQuery.Text.Replace("'", "''");
				// The text is matched as a substring across nine columns; the pinyin column is
				// compared against the upper-cased text.
				strSql = strTmp + " and (gdicode like '%" + strText + "%' or gdiname like '%" + strText + "%' or gdispell like '%" + strText.ToUpper() + "%'" +
					" or gdibarcode like '%" + strText + "%' or gdiunit like '%" + strText + "%' or gdispec like '%" + strText + "%'" + 
					" or gdimodel like '%" + strText + "%' or gdifactory like '%" + strText + "%' or gdimemo like '%" + strText + "%')";
            }
			// Appended after the optional filter so the ORDER BY always comes last.
			strSql += " order by gdicode";

            r = LORLENO.Public.Data.SQL.SQLQuery(strSql, ref ds);
            if (!r.Ret)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(r.Message, "错误",
                                                                       MessageBoxButtons.OK,
                                                                       MessageBoxIcon.Warning,
                                                                       MessageBoxDefaultButton.Button1);
                return;
            }

			// Loads stock rows for all goods regardless of the filter; the relation below picks
			// out the rows for each goods code.
			strSql = "select stlgoods,sriname,stlnum from vstocklist,storeinfo where stlstore = sricode";

			r = LORLENO.Public.Data.SQL.SQLQuery(strSql, ref ds, true);

            if (!r.Ret)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(r.Message, "错误",
                                                                       MessageBoxButtons.OK,
                                                                       MessageBoxIcon.Warning,
                                                                       MessageBoxDefaultButton.Button1);
                return;
            }
            
			ds.Tables[0].TableName = "主表";
            ds.Tables[1].TableName = "子表";
            // With constraints turned off, stock rows whose goods are filtered out of the main
            // table do not make the relation fail.
            DataRelation relation = new DataRelation("<子表>", ds.Tables[0].Columns["gdicode"], ds.Tables[1].Columns["stlgoods"], false);

            // The DataSet is reused, so the previous relation of the same name must be removed
            // before adding it again.
            ds.Relations.Clear();
            ds.Relations.Add(relation);

            gc.DataSource = ds.Tables[0];
        }

		private void ShowTree(){
			string strSql;
			DataSet ds = new DataSet();
			LORLENO.Public.Common.Result r;		

			strSql = "select * from classinfo order by cliparent,clicode";

			r = LORLENO.Public.Data.SQL.SQLQuery(strSql, ref ds);

			if (!r.Ret){
				DevExpress.XtraEditors.XtraMessageBox.Show(r.Message, "错误", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}
			
			tl.Nodes.Clear();

			// A row whose parent code matches no node already in the tree gets a null parent and
			// is appended at the root level.
			for (int j = 0;j < ds.Tables[0].Rows.Count;j++){
				DevExpress.XtraTreeList.Nodes.TreeListNode n = tl.FindNodeByFieldValue("clicode", ds.Tables[0].Rows[j]["cliparent"].ToString());
				tl.AppendNode(new object[] {ds.Tables[0].Rows[j]["cliname"].ToString(), ds.Tables[0].Rows[j]["clicode"].ToString()}, n);
			}

			tl.ExpandAll();
		}

        private void tl_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            // Query reads FocusedNode, so it is skipped when focus leaves all nodes.
            if (e.Node == null)
            {
                return;
            }
            Query();
        }

        private void edtQuery_EditValueChanged(object sender, EventArgs e)
        {
            // Each keystroke reruns both database queries.
            Query();
        }

        private void edtQuery_Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
			Type t;
			LORLENO.Public.Forms.BaseDiaglog d;
			
			// Clearing the text raises TextChanged, which reruns the query with no text filter.
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Plus) {
				edtQuery.Text = "";
				return;
			}

			// Only a button with a caption opens the add-goods dialog; the captionless image
			// button does nothing here.
			if (e.Button.Caption.Length > 0) {
				// The dialog type is resolved by name at run time; if it cannot be found, t is
				// null and CreateInstance throws inside the try, so the error box is shown.
				t = Type.GetType("LORLENO.Info.GoodsInfoAdd, LORLENO.Info, Version=1.0.0.0");

				try {
					d = (LORLENO.Public.Forms.BaseDiaglog)Activator.CreateInstance(t, new object[] {tl.FocusedNode.GetValue("clicode").ToString(),tl.FocusedNode.GetValue("cliname").ToString(), true});
					// A Retry result opens a fresh dialog for the same category, letting several
					// goods be added in a row; any other result ends the loop.
					while (d.ShowDialog() == System.Windows.Forms.DialogResult.Retry) {
						d.Dispose();
						d = (LORLENO.Public.Forms.BaseDiaglog)Activator.CreateInstance(t, new object[] {tl.FocusedNode.GetValue("clicode").ToString(),tl.FocusedNode.GetValue("cliname").ToString(), true});
					}
					d.Dispose();
						
					// Reloads the grid so newly added goods appear.
					Query();
				} catch {
					DevExpress.XtraEditors.XtraMessageBox.Show("打开窗体失败", "错误", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);						
				}
			}
        }

        private void edtQuery_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) {
                // Enter acts like a double-click on the grid's focused row.
                gc_DoubleClick(sender, e);
            }
        }
        
        private void gc_DoubleClick(object sender, EventArgs e)
        {
            // GetRow gives null when no row is focused, for example in an empty grid; nothing is
            // written then.
            DataRowView dr = (DataRowView)this.gv.GetRow(gv.FocusedRowHandle);
			
            if (dr != null) {
                if (bCode) {
                    this.pcc.OwnerEdit.Text = dr["gdicode"].ToString();
                } else {
                    this.pcc.OwnerEdit.Tag = dr["gdicode"];
                    this.pcc.OwnerEdit.Text = dr["gdiname"].ToString();
                }
            }

			// The popup closes even when no row was chosen.
			this.pcc.OwnerEdit.ClosePopup();
        }
    }
}
