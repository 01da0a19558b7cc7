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
        public XtraForm()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl()
        {
            Appearance.Changed += delegate { Appearance.ApplyTo(this); };
        }

        /// <summary>Font and colours of the control (applied when set).</summary>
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
        public static DialogResult Show(string text)
        {
            return Show(null, text, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(null, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton)
        {
            return Show(null, text, caption, buttons, icon, defaultButton);
        }

        private static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (Form f = CreateForm(text, caption, buttons, icon, defaultButton))
            {
                return owner == null ? f.ShowDialog() : f.ShowDialog(owner);
            }
        }

        private static Form CreateForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results;
            StringId[] ids;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    results = new[] { DialogResult.OK, DialogResult.Cancel };
                    ids = new[] { StringId.XtraMessageBoxOkButtonText, StringId.XtraMessageBoxCancelButtonText };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    results = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                    ids = new[] { StringId.XtraMessageBoxAbortButtonText, StringId.XtraMessageBoxRetryButtonText, StringId.XtraMessageBoxIgnoreButtonText };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                    ids = new[] { StringId.XtraMessageBoxYesButtonText, StringId.XtraMessageBoxNoButtonText, StringId.XtraMessageBoxCancelButtonText };
                    break;
                case MessageBoxButtons.YesNo:
                    results = new[] { DialogResult.Yes, DialogResult.No };
                    ids = new[] { StringId.XtraMessageBoxYesButtonText, StringId.XtraMessageBoxNoButtonText };
                    break;
                case MessageBoxButtons.RetryCancel:
                    results = new[] { DialogResult.Retry, DialogResult.Cancel };
                    ids = new[] { StringId.XtraMessageBoxRetryButtonText, StringId.XtraMessageBoxCancelButtonText };
                    break;
                default:
                    results = new[] { DialogResult.OK };
                    ids = new[] { StringId.XtraMessageBoxOkButtonText };
                    break;
            }

            Form f = new XtraForm();
            f.Name = "XtraMessageBoxForm";
            f.Text = caption ?? "";
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.MinimizeBox = false;
            f.MaximizeBox = false;
            f.ShowInTaskbar = false;

            int x = 12;
            Icon ic = IconOf(icon);
            if (ic != null)
            {
                PictureBox pb = new PictureBox();
                pb.Name = "icon";
                pb.Image = ic.ToBitmap();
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
            int top = Math.Max(16 + textSize.Height, ic != null ? 12 + 32 : 0) + 16;
            int left = width - 12 - buttonsWidth;
            for (int i = 0; i < results.Length; i++)
            {
                Button b = new Button();
                b.Name = "button" + results[i];
                b.Text = Localizer.Active.GetLocalizedString(ids[i]);
                b.DialogResult = results[i];
                b.Bounds = new Rectangle(left + i * (bw + gap), top, bw, bh);
                f.Controls.Add(b);
                if (results[i] == DialogResult.Cancel || results.Length == 1)
                    f.CancelButton = b;
                if (i == (int)defaultButton / 0x100 || (i == 0 && (int)defaultButton / 0x100 >= results.Length))
                {
                    f.AcceptButton = b;
                    f.ActiveControl = b;
                }
            }
            if (results.Length == 2 && results[1] == DialogResult.No)
                f.CancelButton = null;
            f.ClientSize = new Size(width, top + bh + 12);
            return f;
        }

        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                default: return null;
            }
        }
    }
}
