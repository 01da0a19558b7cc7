// Stand-in for the DevExpress WinForms suite (XtraReports): a small report renderer that loads a
// template, fills it from a DataTable and parameters, lays it out on pages, previews, prints and
// saves it.
//
// Template (a .repx file here is this XML, not the real format):
//   <Report PageWidth="827" PageHeight="1169" Margin="50">
//     <Parameter Name="p1" Type="System.String" Value="..." />
//     <Band Kind="ReportHeader" Height="40">
//       <Label Text="Title [?p1]" X="0" Y="0" Width="300" Height="23" />
//     </Band>
//     <Band Kind="Detail" Height="25"> <Label Text="[gdiname]" ... /> </Band>
//     <Band Kind="ReportFooter" Height="30"> ... </Band>
//   </Report>
// Units are 1/100 inch (one preview pixel). Band kinds: ReportHeader (once, first page), PageHeader
// (every page), Detail (once per row of DataSource; once if there is no DataSource), ReportFooter
// (once, after the last row). Sizes, positions and Type are optional.
// In a label's text, [name] is the field `name` of the row being printed (outside Detail: the
// first row; empty when the table has no rows) and [?name] the value of parameter `name`; an
// unknown name is left as written. Dates print as yyyy-MM-dd (with the time when not midnight).
// Print() stands in for the printer: it writes each page as <name>-<n>.png into the folder named
// by the environment variable LORLENO_PRINT_DIR (default: Print beside the program).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name;
        public object Value;
    }

    public class ParameterCollection : List<Parameter>
    {
        public Parameter this[string name]
        {
            get { return Find(p => p.Name == name); }
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { ReportHeader, PageHeader, Detail, ReportFooter }

    public class XRLabel
    {
        public PointF LocationF;
        public SizeF SizeF = new SizeF(100, 23);
        public string Text = "";
    }

    public class Band
    {
        public BandKind Kind;
        internal float HeightF = 25;
        public readonly List<XRLabel> Controls = new List<XRLabel>();
    }

    public class BandCollection : List<Band>
    {
        /// <summary>The band of that kind, or null when the template has none.</summary>
        public Band this[BandKind kind]
        {
            get { return Find(b => b.Kind == kind); }
        }
    }

    /// <summary>One laid-out page: where each label goes and its filled text.</summary>
    class ReportPage
    {
        public readonly List<RectangleF> Bounds = new List<RectangleF>();
        public readonly List<string> Texts = new List<string>();
    }

    public class XtraReport : System.ComponentModel.Component
    {
        static readonly Font font = new Font(FontFamily.GenericSansSerif, 9.75f);
        internal string Name = "";
        public object DataSource;
        public bool RequestParameters = true;   // the stand-in never prompts; callers set false
        float PageWidth = 827, PageHeight = 1169, Margin = 50;
        public readonly ParameterCollection Parameters = new ParameterCollection();
        public readonly BandCollection Bands = new BandCollection();

        public static XtraReport FromFile(string path, bool loadState)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream s = File.OpenRead(path))
                doc.Load(s);
            XmlElement root = doc.DocumentElement;
            XtraReport r = new XtraReport();
            string n = path.Substring(Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1);
            r.Name = n.Contains(".") ? n.Substring(0, n.LastIndexOf('.')) : n;
            r.PageWidth = Num(root, "PageWidth", r.PageWidth);
            r.PageHeight = Num(root, "PageHeight", r.PageHeight);
            r.Margin = Num(root, "Margin", r.Margin);
            foreach (XmlElement e in root.SelectNodes("Parameter"))
            {
                Parameter p = new Parameter();
                p.Name = e.GetAttribute("Name");
                Type t = Type.GetType(e.GetAttribute("Type")) ?? typeof(string);
                p.Value = e.HasAttribute("Value") ? Convert.ChangeType(e.GetAttribute("Value"), t, CultureInfo.InvariantCulture) : null;
                r.Parameters.Add(p);
            }
            foreach (XmlElement e in root.SelectNodes("Band"))
            {
                Band b = new Band();
                b.Kind = (BandKind)Enum.Parse(typeof(BandKind), e.GetAttribute("Kind"));
                b.HeightF = Num(e, "Height", b.HeightF);
                foreach (XmlElement l in e.SelectNodes("Label"))
                {
                    XRLabel x = new XRLabel();
                    x.Text = l.GetAttribute("Text");
                    x.LocationF = new PointF(Num(l, "X", 0), Num(l, "Y", 0));
                    x.SizeF = new SizeF(Num(l, "Width", 100), Num(l, "Height", 23));
                    b.Controls.Add(x);
                }
                r.Bands.Add(b);
            }
            return r;
        }

        static float Num(XmlElement e, string name, float def)
        {
            return e.HasAttribute(name) ? float.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture) : def;
        }

        /// <summary>Writes the report (bands, labels as written, parameters) in the template form.</summary>
        internal void SaveLayout(string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Report");
            doc.AppendChild(root);
            Set(root, "PageWidth", PageWidth, "PageHeight", PageHeight, "Margin", Margin);
            foreach (Parameter p in Parameters)
            {
                XmlElement e = Add(root, "Parameter", "Name", p.Name);
                if (p.Value != null)
                    Set(e, "Type", p.Value.GetType().FullName, "Value", p.Value);
            }
            foreach (Band b in Bands)
            {
                XmlElement e = Add(root, "Band", "Kind", b.Kind, "Height", b.HeightF);
                foreach (XRLabel l in b.Controls)
                    Add(e, "Label", "Text", l.Text, "X", l.LocationF.X, "Y", l.LocationF.Y, "Width", l.SizeF.Width, "Height", l.SizeF.Height);
            }
            using (FileStream s = File.Create(path))
                doc.Save(s);
        }

        static XmlElement Add(XmlElement parent, string name, params object[] attrs)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(e);
            Set(e, attrs);
            return e;
        }

        static void Set(XmlElement e, params object[] attrs)
        {
            for (int i = 0; i < attrs.Length; i += 2)
                e.SetAttribute((string)attrs[i], Convert.ToString(attrs[i + 1], CultureInfo.InvariantCulture));
        }

        /// <summary>Fills [field] from the row and [?name] from the parameters.</summary>
        string Fill(string text, DataRow row)
        {
            return Regex.Replace(text ?? "", @"\[(\?)?([^\[\]]+)\]", m =>
            {
                string name = m.Groups[2].Value;
                if (m.Groups[1].Success)
                    return Parameters[name] == null ? m.Value : Format(Parameters[name].Value);
                if (DataSource is DataTable t && t.Columns.Contains(name))
                    return row == null ? "" : Format(row[name]);
                return m.Value;
            });
        }

        static string Format(object v)
        {
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
            }
            return Convert.ToString(v == DBNull.Value ? null : v);
        }

        /// <summary>Lays the bands out on pages, breaking a page when the next band does not fit.</summary>
        internal List<ReportPage> CreatePages()
        {
            List<KeyValuePair<Band, DataRow>> seq = new List<KeyValuePair<Band, DataRow>>();
            void add(Band band, DataRow row)
            {
                if (band != null)
                    seq.Add(new KeyValuePair<Band, DataRow>(band, row));
            }
            DataTable t = DataSource as DataTable;
            DataRow first = t != null && t.Rows.Count > 0 ? t.Rows[0] : null;
            add(Bands[BandKind.ReportHeader], first);
            if (t == null)
                add(Bands[BandKind.Detail], null);
            else
                foreach (DataRow r in t.Rows)
                    add(Bands[BandKind.Detail], r);
            add(Bands[BandKind.ReportFooter], first);

            Band ph = Bands[BandKind.PageHeader];
            float bottom = PageHeight - Margin;
            List<ReportPage> pages = new List<ReportPage>();
            ReportPage page = null;
            float y = 0, top = 0;
            foreach (KeyValuePair<Band, DataRow> kv in seq)
            {
                bool rh = kv.Key.Kind == BandKind.ReportHeader;   // comes before the page header
                if (page == null || (y + kv.Key.HeightF > bottom && y > top))
                {
                    page = new ReportPage();
                    pages.Add(page);
                    y = Margin;
                    if (ph != null && !rh)
                        y = Place(page, ph, first, y);
                    top = y;
                }
                y = Place(page, kv.Key, kv.Value, y);
                if (rh && ph != null)
                    top = y = Place(page, ph, first, y);
            }
            return pages;
        }

        float Place(ReportPage page, Band band, DataRow row, float y)
        {
            foreach (XRLabel l in band.Controls)
            {
                page.Bounds.Add(new RectangleF(Margin + l.LocationF.X, y + l.LocationF.Y, l.SizeF.Width, l.SizeF.Height));
                page.Texts.Add(Fill(l.Text, row));
            }
            return y + band.HeightF;
        }

        /// <summary>A page as a white bitmap, one pixel per 1/100 inch.</summary>
        internal Bitmap RenderPage(ReportPage page)
        {
            Bitmap b = new Bitmap((int)PageWidth, (int)PageHeight);
            b.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(b))
            using (StringFormat f = new StringFormat(StringFormatFlags.LineLimit))   // wrap, whole lines only
            {
                g.Clear(Color.White);
                for (int i = 0; i < page.Texts.Count; i++)
                    g.DrawString(page.Texts[i], font, Brushes.Black, page.Bounds[i], f);
            }
            return b;
        }

        /// <summary>Opens a (non-modal) preview window with the filled pages.</summary>
        public void ShowPreview()
        {
            new ReportPreviewForm(this).Show();
        }

        public void Print()
        {
            string dir = Environment.GetEnvironmentVariable("LORLENO_PRINT_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Application.StartupPath, "Print");
            Directory.CreateDirectory(dir);
            List<ReportPage> pages = CreatePages();
            for (int i = 0; i < pages.Count; i++)
                using (Bitmap b = RenderPage(pages[i]))
                    b.Save(Path.Combine(dir, Name + "-" + (i + 1) + ".png"), ImageFormat.Png);
        }
    }

    /// <summary>The preview window: the page images one under another; Texts holds the filled texts.</summary>
    public class ReportPreviewForm : Form
    {
        public readonly List<string> Texts = new List<string>();

        public ReportPreviewForm(XtraReport report)
        {
            Text = "Preview - " + report.Name;
            Size = new Size(900, 700);
            Panel panel = new Panel();
            panel.Dock = DockStyle.Fill;
            panel.AutoScroll = true;
            panel.BackColor = Color.Gray;
            Controls.Add(panel);
            int y = 10;
            foreach (ReportPage page in report.CreatePages())
            {
                Texts.AddRange(page.Texts);
                PictureBox pb = new PictureBox();
                pb.Image = report.RenderPage(page);
                pb.SizeMode = PictureBoxSizeMode.AutoSize;
                pb.Location = new Point(10, y);
                panel.Controls.Add(pb);
                y += pb.Height + 10;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (Control c in Controls[0].Controls)
                    ((PictureBox)c).Image.Dispose();
            base.Dispose(disposing);
        }
    }
}
