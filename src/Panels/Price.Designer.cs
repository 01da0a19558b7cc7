using DevExpress.XtraEditors;

namespace LORLENO.Public.Panels
{
	partial class Price
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
            this.gc = new DevExpress.XtraVerticalGrid.VGridControl();
            this.price1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.price2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.price3 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.price4 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.price5 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).BeginInit();
            this.pcc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gc)).BeginInit();
            this.SuspendLayout();
            // 
            // pcc
            // 
            this.pcc.Controls.Add(this.gc);
            this.pcc.Location = new System.Drawing.Point(0, 0);
            this.pcc.Name = "pcc";
            this.pcc.Size = new System.Drawing.Size(200, 120);
            this.pcc.TabIndex = 0;
            // 
            // gc
            // 
            this.gc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gc.Location = new System.Drawing.Point(0, 0);
            this.gc.Name = "gc";
            this.gc.OptionsBehavior.Editable = false;
            this.gc.RowHeaderWidth = 94;
            this.gc.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.price1,
            this.price2,
            this.price3,
            this.price4,
            this.price5});
            this.gc.Size = new System.Drawing.Size(200, 120);
            this.gc.TabIndex = 0;
            this.gc.DoubleClick += new System.EventHandler(this.gc_DoubleClick);
            // 
            // price1
            // 
            this.price1.Name = "price1";
            this.price1.Properties.Caption = "预设进价１";
            this.price1.Properties.CustomizationCaption = null;
            this.price1.Properties.FieldName = "price1";
            this.price1.Properties.Format.FormatString = "N4";
            this.price1.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // price2
            // 
            this.price2.Name = "price2";
            this.price2.Properties.Caption = "预设进价２";
            this.price2.Properties.CustomizationCaption = null;
            this.price2.Properties.FieldName = "price2";
            this.price2.Properties.Format.FormatString = "N4";
            this.price2.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // price3
            // 
            this.price3.Name = "price3";
            this.price3.Properties.Caption = "预设进价３";
            this.price3.Properties.CustomizationCaption = null;
            this.price3.Properties.FieldName = "price3";
            this.price3.Properties.Format.FormatString = "N4";
            this.price3.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // price4
            // 
            this.price4.Name = "price4";
            this.price4.Properties.Caption = "最新进价";
            this.price4.Properties.CustomizationCaption = null;
            this.price4.Properties.FieldName = "price4";
            this.price4.Properties.Format.FormatString = "N4";
            this.price4.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // price5
            // 
            this.price5.Name = "price5";
            this.price5.Properties.Caption = "最高进价";
            this.price5.Properties.CustomizationCaption = null;
            this.price5.Properties.FieldName = "price5";
            this.price5.Properties.Format.FormatString = "N4";
            this.price5.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // Price
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pcc);
            this.Name = "Price";
            this.Size = new System.Drawing.Size(200, 120);
            ((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
            this.pcc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gc)).EndInit();
            this.ResumeLayout(false);

		}
        #endregion

        public PopupContainerControl pcc;
        private DevExpress.XtraVerticalGrid.VGridControl gc;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow price1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow price3;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow price2;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow price4;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow price5;



    }
}
