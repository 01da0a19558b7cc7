// Stand-in for the DevExpress WinForms suite (XtraEditors): form, user control, split container
// and the message box whose button captions come from the active editors localizer.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance.Changed += delegate
            {
                if (Appearance.Options.UseFont)
                    Font = Appearance.Font;
            };
        }

        /// <summary>The font of the control (applied when set).</summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>Two panels with a splitter; SplitterPosition is the width of Panel1.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        private int splitterPosition = -1;

        public SplitContainerControl()
        {
            SplitterMoved += delegate { splitterPosition = SplitterDistance; };
        }

        public int SplitterPosition
        {
            get { return splitterPosition < 0 ? SplitterDistance : splitterPosition; }
            set { splitterPosition = value; ApplyPosition(); }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            ApplyPosition();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            int total = Orientation == Orientation.Vertical ? Width : Height;
            if (splitterPosition >= Panel1MinSize && splitterPosition <= total - Panel2MinSize - SplitterWidth
                && SplitterDistance != splitterPosition)
                SplitterDistance = splitterPosition;
        }
    }

    /// <summary>
    /// A modal message box shown as a normal Form named "XtraMessageBoxForm" (so a test finds it in
    /// Application.OpenForms); its buttons carry the localized captions as their Text.
    /// </summary>
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            using (Form f = CreateForm(text, caption, buttons, icon, defaultButton))
            {
                return f.ShowDialog();
            }
        }

        /// <summary>The box with Yes and No for YesNo, else with OK.</summary>
        private static Form CreateForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton)
        {
            // Any buttons value other than YesNo gets a single OK button in this stub;
            // XtraMessageBox shows the buttons the value names, as MessageBox does.
            bool yesNo = buttons == MessageBoxButtons.YesNo;
            DialogResult[] results = yesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
            StringId[] ids = yesNo ? new[] { StringId.XtraMessageBoxYesButtonText, StringId.XtraMessageBoxNoButtonText }
                : new[] { StringId.XtraMessageBoxOkButtonText };

            Form f = new XtraForm();
            f.Name = "XtraMessageBoxForm";
            f.Text = caption ?? "";
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.MinimizeBox = false;
            f.MaximizeBox = false;
            f.ShowInTaskbar = false;

            int x = 12;
            // Only Warning draws an icon in this stub; XtraMessageBox also shows the error,
            // information and question icons.
            bool warning = icon == MessageBoxIcon.Warning;
            if (warning)
            {
                PictureBox pb = new PictureBox();
                pb.Name = "icon";
                pb.Image = SystemIcons.Warning.ToBitmap();
                pb.SizeMode = PictureBoxSizeMode.AutoSize;
                pb.Location = new Point(12, 12);
                f.Controls.Add(pb);
                x = 12 + 32 + 12;
            }
            Label label = new Label();
            label.Name = "message";
            label.Text = text ?? "";
            label.AutoSize = true;
            label.MaximumSize = new Size(480, 0);
            label.Location = new Point(x, 16);
            f.Controls.Add(label);
            Size textSize = label.PreferredSize;

            int bw = 80, bh = 26, gap = 8;
            int buttonsWidth = results.Length * bw + (results.Length - 1) * gap;
            int width = Math.Max(x + textSize.Width + 12, buttonsWidth + 24);
            int top = Math.Max(16 + textSize.Height, warning ? 12 + 32 : 0) + 16;
            int left = width - 12 - buttonsWidth;
            int accept = Math.Min((int)defaultButton / 0x100, results.Length - 1);
            for (int i = 0; i < results.Length; i++)
            {
                Button b = new Button();
                b.Name = "button" + results[i];
                b.Text = Localizer.Active.GetLocalizedString(ids[i]);
                b.DialogResult = results[i];
                b.Bounds = new Rectangle(left + i * (bw + gap), top, bw, bh);
                f.Controls.Add(b);
                if (i == accept)
                {
                    f.AcceptButton = b;
                    f.ActiveControl = b;
                }
            }
            if (!yesNo)
                f.CancelButton = f.AcceptButton;
            f.ClientSize = new Size(width, top + bh + 12);
            return f;
        }
    }
}
