namespace LORLENO.Public.Panels {
	partial class Subject {
		private DevExpress.XtraTreeList.TreeList tl;
		private DevExpress.XtraTreeList.Columns.TreeListColumn sbiname;
		private DevExpress.XtraTreeList.Columns.TreeListColumn sbicode;

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.pcc = new DevExpress.XtraEditors.PopupContainerControl();
			this.tl = new DevExpress.XtraTreeList.TreeList();
			this.sbiname = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.sbicode = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			((System.ComponentModel.ISupportInitialize)(this.pcc)).BeginInit();
			this.pcc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tl)).BeginInit();
			this.SuspendLayout();
			// 
			// pcc
			// 
			this.pcc.Controls.Add(this.tl);
			this.pcc.Location = new System.Drawing.Point(0, 0);
			this.pcc.Name = "pcc";
			this.pcc.Size = new System.Drawing.Size(200, 240);
			this.pcc.TabIndex = 0;
			// 
			// tl
			// 
			this.tl.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
				this.sbiname,
				this.sbicode});
			this.tl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tl.Location = new System.Drawing.Point(0, 0);
			this.tl.Name = "tl";
			this.tl.BeginUnboundLoad();
			this.tl.AppendNode(new object[] {
				"所有科目",
				null}, -1);
			this.tl.EndUnboundLoad();
			this.tl.OptionsBehavior.Editable = false;
			this.tl.OptionsView.ShowColumns = false;
			this.tl.OptionsView.ShowIndicator = false;
			this.tl.Size = new System.Drawing.Size(200, 240);
			this.tl.TabIndex = 16;
			this.tl.DoubleClick += new System.EventHandler(this.tl_DoubleClick);
			// 
			// sbiname
			// 
			this.sbiname.Caption = "选择会计科目";
			this.sbiname.FieldName = "sbiname";
			this.sbiname.MinWidth = 38;
			this.sbiname.Name = "sbiname";
			this.sbiname.Visible = true;
			this.sbiname.VisibleIndex = 0;
			// 
			// sbicode
			// 
			this.sbicode.Caption = "科目编号";
			this.sbicode.FieldName = "sbicode";
			this.sbicode.Name = "sbicode";
			// 
			// Subject
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pcc);
			this.Name = "Subject";
			this.Size = new System.Drawing.Size(200, 240);
			((System.ComponentModel.ISupportInitialize)(this.pcc)).EndInit();
			this.pcc.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tl)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
