// Stand-in for the DevExpress WinForms suite (XtraReports end-user designer): a form listing the
// opened report's labels (band, text, position, size) in a grid where only the text is editable,
// beside a picture of the first filled page; OK writes the texts back and saves the report to
// FileName in the template form of XtraReport.cs, Cancel leaves the file alone.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignForm : Form
    {
        public string FileName;
        XtraReport report;
        public readonly DataGridView Grid = new DataGridView();
        public readonly Button btnOK = new Button();
        readonly Button btnCancel = new Button();
        readonly PictureBox picture = new PictureBox();

        public XRDesignForm()
        {
            Text = "Report Designer";
            Size = new Size(1100, 700);
            Grid.Dock = DockStyle.Left;
            Grid.Width = 520;
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            foreach (string c in new[] { "Band", "Text", "X", "Y", "Width", "Height" })
                Grid.Columns[Grid.Columns.Add(c, c)].ReadOnly = c != "Text";
            Grid.Columns["Text"].Width = 200;
            Grid.CellEndEdit += (s, e) => Apply();
            Panel right = new Panel();
            right.Dock = DockStyle.Fill;
            right.AutoScroll = true;
            right.Controls.Add(picture);
            picture.SizeMode = PictureBoxSizeMode.AutoSize;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            btnOK.Text = "OK";
            btnCancel.Text = "Cancel";
            btnOK.Click += (s, e) => { Apply(); report.SaveLayout(FileName); DialogResult = DialogResult.OK; };
            btnCancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            Controls.Add(right);
            Controls.Add(Grid);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public void OpenReport(XtraReport report)
        {
            this.report = report;
            Text += " - " + report.Name;
            Grid.Rows.Clear();
            foreach (Band b in report.Bands)
                foreach (XRLabel l in b.Controls)
                    Grid.Rows[Grid.Rows.Add(b.Kind, l.Text, l.LocationF.X, l.LocationF.Y, l.SizeF.Width, l.SizeF.Height)].Tag = l;
            ShowPage();
        }

        /// <summary>Writes the grid's texts into the report's labels and redraws the page.</summary>
        void Apply()
        {
            foreach (DataGridViewRow r in Grid.Rows)
                ((XRLabel)r.Tag).Text = Convert.ToString(r.Cells["Text"].Value);
            ShowPage();
        }

        void ShowPage()
        {
            if (picture.Image != null)
                picture.Image.Dispose();
            var pages = report.CreatePages();
            picture.Image = pages.Count > 0 ? report.RenderPage(pages[0]) : null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && picture.Image != null)
                picture.Image.Dispose();
            base.Dispose(disposing);
        }
    }
}
