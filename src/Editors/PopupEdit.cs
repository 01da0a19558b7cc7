/*
 * Wraps a DevExpress PopupContainerEdit as a picker whose selected code lives in the inner
 * editor's Tag and whose display name lives in its Text. The Field setting decides which Panels
 * list is built each time the popup opens, and which Panels GetDefault call fills an initial
 * value. The selection itself is written back by the panel through its pcc.OwnerEdit, as Branch's
 * double-click does. ShowDefault and Field both trigger GetDefault, which only fills an empty
 * code. Delete or Backspace wipes code and text together, and each text change is re-raised as
 * ValueChanged with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LORLENO.Public.Common;

namespace LORLENO.Public.Editors
{
    public class PopupEdit : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Inner editor that holds all the state: Tag is the code and Text is the display name.
        /// InitializeComponent gives it an ellipsis button and turns off closing on an outer mouse
        /// click, so a click outside the popup does not dismiss it.
        /// </summary>
        private DevExpress.XtraEditors.PopupContainerEdit Edit;
        /// <summary>
        /// Backs ShowDefault; while it is true, each Field assignment reloads the default.
        /// </summary>
        private bool bShowDefault = false;

        /// <summary>
        /// 初始化PopupEdit类的新实例
        /// </summary>
        public PopupEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 释放PopupEdit类的实例的资源
        /// </summary>
        /// <param name="disposing">如果为true，则释放托管资源和非托管资源；如果为false，则仅释放非托管资源</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Edit = new DevExpress.XtraEditors.PopupContainerEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Edit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Edit
            // 
            this.Edit.Dock = System.Windows.Forms.DockStyle.Top;
            this.Edit.EditValue = "";
            this.Edit.Location = new System.Drawing.Point(0, 0);
            this.Edit.Name = "Edit";
            this.Edit.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Edit.Properties.Appearance.Options.UseFont = true;
            this.Edit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)});
            this.Edit.Properties.CloseOnOuterMouseClick = false;
            this.Edit.Size = new System.Drawing.Size(120, 20);
            this.Edit.TabIndex = 0;
            this.Edit.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.Edit_QueryPopUp);
            this.Edit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PopupEdit_KeyDown);
            this.Edit.TextChanged += new EventHandler(Edit_TextChanged);
            // 
            // PopupEdit
            // 
            this.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Edit);
            this.Name = "PopupEdit";
            this.Size = new System.Drawing.Size(120, 20);
            this.Load += new System.EventHandler(this.PopupEdit_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PopupEdit_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.Edit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        [System.ComponentModel.Category("Code"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue("")]
        public string Code
        {
            get
            {
                // A never-assigned Tag reads as an empty string rather than null. ToString is
                // needed because Tag may hold a non-string, such as the raw column value Branch
                // writes.
                if (this.Edit.Tag == null)
                    return "";
                else
                    return this.Edit.Tag.ToString();
            }
            set
            {
                this.Edit.Tag = value;
            }
        }

        /// <summary>
        /// Forwards to the inner editor, so setting Text here raises ValueChanged through
        /// Edit_TextChanged when the text changes; it leaves Code untouched.
        /// </summary>
        [System.ComponentModel.Category("Text"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue("")]
        public override string Text
        {
            get
            {
                return this.Edit.Text;
            }
            set
            {
                this.Edit.Text = value;
            }
        }

        [System.ComponentModel.Category("ReadOnly"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue(false)]
        public bool ReadOnly
        {
            get
            {
                return this.Edit.Properties.ReadOnly;
            }
            set
            {
                this.Edit.Properties.ReadOnly = value;
            }
        }

        [System.ComponentModel.Category("ShowDefault"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue(false)]
        public bool ShowDefault
        {
            get
            {
                return bShowDefault;
            }
            set
            {
                bShowDefault = value;
                // Setting false does not clear a default that is already loaded.
                if (bShowDefault)
                {
                    // Order with Field does not matter. If ShowDefault is set first, GetDefault
                    // runs with Field None and writes an empty code, so the Tag guard in
                    // GetDefault still lets the later Field assignment load the real default.
                    GetDefault();
                }
            }
        }

        /// <summary>
        /// 数据范围
        /// </summary>
        public string sRange = "";

        /// <summary>
        /// 数据范围
        /// </summary>
        [System.ComponentModel.Category("Range"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue("")]
        public string Range
        {
            get
            {
                return sRange;
            }
            set
            {
                sRange = value;
            }
        }

        /// <summary>
        /// 哪些字段
        /// </summary>
        public enum Fields
        {
            None,
            Goods,
            Class,
            Department,
            /// <summary>
            /// The explicit 5 leaves 4 unused and renumbers everything after it; for example
            /// Account is 6, Branch 15 and ExpressBill 16.
            /// </summary>
            Subject=5,
            Account,
            Supplier,
            Customer,
            RecvOrder,
            SendOrder,
            Store,
            Employee,
            Plan,
            Express,
            Branch,
            ExpressBill
        };

        private Fields field = Fields.None;

        [System.ComponentModel.Category("Field"),
        System.ComponentModel.Description(""),
        System.ComponentModel.DefaultValue(Fields.None)]
        public Fields Field
        {
            get
            {
                return field;
            }
            set
            {
                field = value;
                if (bShowDefault)
                {
                    GetDefault();
                }
            }
        }

        public delegate void TextValueChanged(object sender, System.EventArgs e);
        private event TextValueChanged m_TextValueChanged;
        /// <summary>
        /// Public wrapper over the private event. It is raised only from Edit_TextChanged, so it
        /// fires for Clear, GetDefault and panel selections as well as typing, whenever the text
        /// actually changes.
        /// </summary>
        public event TextValueChanged ValueChanged
        {
            add { m_TextValueChanged += value; }
            remove { m_TextValueChanged -= value; }
        }

        public void Clear()
        {
            // Setting Tag to an empty string counts as no code, so GetDefault will fill it again
            // on its next call.
            this.Edit.Tag = "";
            this.Edit.Text = "";
        }

        /// <summary>
        /// 取默认的编码和名称
        /// </summary>
        public void GetDefault()
        {
            string sCode, sText;
            // Skipped in the designer so no Panels lookup runs at design time.
            if (DesignMode)
                return;

            // An existing code is never overwritten; an empty string counts as no code.
            if (this.Edit.Tag != null && this.Edit.Tag.ToString().Length > 0)
                return;

            sCode = "";
            sText = "";

            // Goods, Class and every field without a branch here, such as None, Plan or
            // ExpressBill, leave both values empty, and that still overwrites Text below. Example:
            // with Field Store and no code, Panels.Store.GetDefault is called, and the code and
            // name it returns become Tag and Text.
            if (field == Fields.Goods)
            {
            }
            else if (field == Fields.Class)
            {
            }
            else if (field == Fields.Subject)
            {
                Panels.Subject.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Department)
            {
                Panels.Department.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Store)
            {
                Panels.Store.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Customer)
            {
                Panels.Customer.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Account)
            {
                Panels.Account.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Supplier)
            {
                Panels.Supplier.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Employee)
            {
                Panels.Employee.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Express)
            {
                Panels.Express.GetDefault(ref sCode, ref sText);
            }
            else if (field == Fields.Branch)
            {
                Panels.Branch.GetDefault(ref sCode, ref sText);
            }

            this.Edit.Tag = sCode;
            this.Edit.Text = sText;
        }

        private void PopupEdit_Load(object sender, EventArgs e)
        {
            // Applied at Load, after the designer properties are set, so the outer control's
            // TabStop decides whether Tab reaches the inner editor.
            this.Edit.TabStop = base.TabStop;
        }

        /// <summary>
        /// A new panel is built on every popup request, so the list reflects current data each
        /// time. For example, Branch queries the database in its constructor. Fields with no branch
        /// here, such as None, Plan, RecvOrder and SendOrder, keep whatever PopupControl was set
        /// before; a replaced one is disposed.
        /// </summary>
        private void Edit_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (DesignMode)
                return;

            DevExpress.XtraEditors.PopupContainerControl old = Edit.Properties.PopupControl;

            if (field == Fields.Goods)
            {
                Panels.Goods pGoods = new Panels.Goods(false);
                Edit.Properties.PopupControl = pGoods.pcc;
            }
            else if (field == Fields.Class)
            {
                Panels.Class pClass = new Panels.Class();
                Edit.Properties.PopupControl = pClass.pcc;
            }
            else if (field == Fields.Subject)
            {
                Panels.Subject pSubject = new Panels.Subject("",false);
                Edit.Properties.PopupControl = pSubject.pcc;
            }
            else if (field == Fields.Department)
            {
                Panels.Department pDepartment = new Panels.Department();
                Edit.Properties.PopupControl = pDepartment.pcc;
            }
            else if (field == Fields.Supplier)
            {
                Panels.Supplier pSupplier = new Panels.Supplier();
                Edit.Properties.PopupControl = pSupplier.pcc;
            }
            else if (field == Fields.Customer)
            {
                Panels.Customer pCustomer = new Panels.Customer();
                Edit.Properties.PopupControl = pCustomer.pcc;
            }
            else if (field == Fields.Account)
            {
                Panels.Account pAccount = new Panels.Account(false);
                Edit.Properties.PopupControl = pAccount.pcc;
            }
            else if (field == Fields.Store)
            {
                Panels.Store pStore = new Panels.Store(false);
                Edit.Properties.PopupControl = pStore.pcc;
            }
            else if (field == Fields.Employee)
            {
                Panels.Employee pEmployee = new Panels.Employee();
                Edit.Properties.PopupControl = pEmployee.pcc;
            }
            else if (field == Fields.Express)
            {
                Panels.Express pExpress = new Panels.Express();
                Edit.Properties.PopupControl = pExpress.pcc;
            }
            else if (field == Fields.Branch)
            {
                Panels.Branch pBranch = new Panels.Branch();
                Edit.Properties.PopupControl = pBranch.pcc;
            }
            else if (field == Fields.ExpressBill)
            {
                // ExpressBill uses Panels.Bill; GetDefault has no default for this field.
                Panels.Bill pBill = new Panels.Bill();
                Edit.Properties.PopupControl = pBill.pcc;
            }

            // The identity check stops disposal when no branch ran and the same container is still
            // assigned.
            if (old != null && old != Edit.Properties.PopupControl)
                old.Dispose();
        }

        private void Edit_TextChanged(object sender, EventArgs e)
        {
            if (m_TextValueChanged != null)
            {
                // The sender is this control, not the inner editor.
                m_TextValueChanged(this, e);
            }
        }

        private void PopupEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Wired to both this control and the inner editor. Either key wipes code and text at
            // once instead of deleting one character, so code and name are removed together.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                this.Clear();
            }
        }
    }
}
