/*
 * Wraps a DevExpress combo box in a user control that shows display texts while keeping a parallel
 * list of hidden values, matched by index. Both SetValue overloads clear the lists, fill values
 * and display items in step, then select the first entry. Value reads the hidden value at the
 * combo's selected index. Text, SelectIndex, ReadOnly and BackColor pass straight through to the
 * inner combo. A text change in the combo is raised to callers as ValueChanged, with this control
 * as sender.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using LORLENO.Public.Common;
using LORLENO.Public.Data;
using System.Data;

namespace LORLENO.Public.Editors
{
    /// <summary>
    /// 下拉列表框,包含text和value
    /// </summary>
    public class ComboxEdit : DevExpress.XtraEditors.XtraUserControl
    {
        public delegate void TextValueChanged(object sender, EventArgs e);
        public event TextValueChanged ValueChanged;
        /// <summary>
        /// Hidden values, index-aligned with the combo's items; null until Clear runs, which Value
        /// and its setter treat as nothing selected.
        /// </summary>
        List<string> values;

        private DevExpress.XtraEditors.ComboBoxEdit cmb;
        private System.ComponentModel.IContainer components = null;

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Value")]
        [System.ComponentModel.Description("")]
        public string Value
        {
            get
            {
                if (values == null) return "";
                if (values.Count <= 0) return "";
                // SelectedIndex is -1 when nothing is selected; an index past the end of values
                // yields an empty string rather than an exception.
                if (cmb.SelectedIndex < 0 || cmb.SelectedIndex >= values.Count) return "";
                return values[cmb.SelectedIndex];
            }
            set
            {
                // Selects the entry with this value; with no list loaded, or no such value, nothing
                // is selected.
                cmb.SelectedIndex = values == null ? -1 : values.IndexOf(value);
            }
        }

        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Category("SelectIndex")]
        [System.ComponentModel.Description("")]
        public int SelectIndex
        {
            get
            {
                return cmb.SelectedIndex;
            }
            set
            {
                cmb.SelectedIndex = value;
            }
        }

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Text")]
        [System.ComponentModel.Description("")]
        public override string Text
        {
            get
            {
                return cmb.Text;
            }
            set
            {
                cmb.Text = value;
            }
        }

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("")]
        [System.ComponentModel.Category("ReadOnly")]
        public bool ReadOnly
        {
            get
            {
                return cmb.Properties.ReadOnly;
            }
            set
            {
                cmb.Properties.ReadOnly = value;
            }
        }

        [System.ComponentModel.Category("BackColor")]
        [System.ComponentModel.Description("")]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return cmb.BackColor;
            }
            set
            {
                cmb.BackColor = value;
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Replacing the list rather than clearing it also covers the case where values is
            // still null.
            values = new List<string>();
            cmb.Properties.Items.Clear();
            cmb.Text = "";
        }

        /// <summary>
        /// 设置值,必须为不重复字符
        /// </summary>
        /// <param name="s"></param>
        public void SetValue(string s)
        {
            DataSet ds = new DataSet();
            // The query text in s is run through SQL.SQLQuery, which fills ds; on failure its
            // message is shown and the current items are kept.
            Result ret = SQL.SQLQuery(s, ref ds);
            if (ret.Ret == false)
            {
                XtraMessageBox.Show(ret.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            else
            {
                Clear();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {

                    // A one-column result adds display texts only, so values stays empty and Value
                    // returns an empty string; with two or more columns, column 0 is the value,
                    // column 1 the text, and later columns are ignored.
                    if (ds.Tables[0].Columns.Count == 1)
                    {
                        cmb.Properties.Items.Add(ds.Tables[0].Rows[i][0].ToString());
                    }
                    else if (ds.Tables[0].Columns.Count > 1)
                    {
                        values.Add(ds.Tables[0].Rows[i][0].ToString());
                        cmb.Properties.Items.Add(ds.Tables[0].Rows[i][1].ToString());
                    }
                }
                if (cmb.Properties.Items.Count > 0)
                    cmb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 参数为数组类型 string[]，格式value&text。如果blank=true,列表头添加一个空行
        /// </summary>
        /// <param name="s"></param>
        public void SetValue(string[] s, bool blank)
        {
            Clear();
            if (s == null) return;
            if (blank)
            {
                // The blank row keeps values aligned with items and gives index 0 an empty value.
                values.Add("");
                cmb.Properties.Items.Add("");
            }
            for (int i = 0; i < s.Length; i++)
            {
                // Example: "01&Beijing" gives value "01" and text "Beijing"; "Beijing" alone gives
                // that text with an empty value; "a&b&c" keeps only a and b.
                string[] array = s[i].Split('&');
                if (array.Length == 1)
                {
                    values.Add("");
                    cmb.Properties.Items.Add(s[i]);
                }
                else if (array.Length > 1)
                {
                    values.Add(array[0]);
                    cmb.Properties.Items.Add(array[1]);
                }

            }
            if (cmb.Properties.Items.Count > 0)
                cmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Relays each text change, including those made by SetValue, Clear and the Text setter.
        /// </summary>
        private void cmb_TextChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this,e);
            }
        }

   
        public ComboxEdit()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// DisableTextEditor blocks typing, so the text comes from the list or the Text setter.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmb = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cmb.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmb
            // 
            this.cmb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmb.Location = new System.Drawing.Point(0, 0);
            this.cmb.Name = "cmb";
            this.cmb.Properties.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cmb.Properties.Appearance.Options.UseFont = true;
            this.cmb.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmb.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmb.Size = new System.Drawing.Size(103, 20);
            this.cmb.TabIndex = 0;
            this.cmb.TextChanged += new System.EventHandler(this.cmb_TextChanged);
            // 
            // ComboxEdit
            // 
            this.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmb);
            this.Name = "ComboxEdit";
            this.Size = new System.Drawing.Size(103, 17);
            ((System.ComponentModel.ISupportInitialize)(this.cmb.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
