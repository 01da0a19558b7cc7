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
// and PageFooter (every page), Detail (once per row of DataSource; once if there is no
// DataSource), ReportFooter (once, after the last row). Sizes, positions and Type are optional.
// In a label's text, [name] is the field `name` of the row being printed (outside Detail: the
// first row) and [?name] the value of parameter `name`; an unknown name is left as written.
// Dates print as yyyy-MM-dd (with the time when it is not midnight).
// Print() stands in for the printer: it runs a System.Drawing.Printing.PrintDocument's page loop
// on bitmaps (see PageDocument) and writes each page as <name>-<n>.png, with its filled texts in
// <name>-<n>.txt (one per line), into the folder named by the environment variable
// LORLENO_PRINT_DIR (default: Print beside the program).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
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

    public class ParameterCollection : Collection<Parameter>
    {
        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter p in this)
                    if (p.Name == name)
                        return p;
                return null;
            }
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { ReportHeader, PageHeader, Detail, ReportFooter, PageFooter }

    public class XRLabel
    {
        public PointF LocationF;
        public SizeF SizeF = new SizeF(100, 23);
        public string Text = "";
    }

    public class Band
    {
        public BandKind Kind;
        public float HeightF = 25;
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
    public class ReportPage
    {
        public readonly List<RectangleF> Bounds = new List<RectangleF>();
        public readonly List<string> Texts = new List<string>();
    }

    public class XtraReport
    {
        public string Name = "";
        public object DataSource;
        public bool RequestParameters = true;   // the stand-in never prompts; callers set false
        public float PageWidth = 827, PageHeight = 1169, Margin = 50;
        public readonly ParameterCollection Parameters = new ParameterCollection();
        public readonly BandCollection Bands = new BandCollection();
        public Font Font = new Font(FontFamily.GenericSansSerif, 9.75f);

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
        public void SaveLayout(string path)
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
        public string Fill(string text, DataRow row)
        {
            return Regex.Replace(text ?? "", @"\[(\?)?([^\[\]]+)\]", m =>
            {
                string name = m.Groups[2].Value;
                if (m.Groups[1].Success)
                    return Parameters[name] == null ? m.Value : Format(Parameters[name].Value);
                if (row != null && row.Table.Columns.Contains(name))
                    return Format(row[name]);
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
        public List<ReportPage> CreatePages()
        {
            List<KeyValuePair<Band, DataRow>> seq = new List<KeyValuePair<Band, DataRow>>();
            DataTable t = DataSource as DataTable;
            DataRow first = t != null && t.Rows.Count > 0 ? t.Rows[0] : null;
            if (Bands[BandKind.ReportHeader] != null)
                seq.Add(new KeyValuePair<Band, DataRow>(Bands[BandKind.ReportHeader], first));
            if (Bands[BandKind.Detail] != null)
            {
                if (t == null)
                    seq.Add(new KeyValuePair<Band, DataRow>(Bands[BandKind.Detail], null));
                else
                    foreach (DataRow r in t.Rows)
                        seq.Add(new KeyValuePair<Band, DataRow>(Bands[BandKind.Detail], r));
            }
            if (Bands[BandKind.ReportFooter] != null)
                seq.Add(new KeyValuePair<Band, DataRow>(Bands[BandKind.ReportFooter], first));

            Band ph = Bands[BandKind.PageHeader], pf = Bands[BandKind.PageFooter];
            float bottom = PageHeight - Margin - (pf == null ? 0 : pf.HeightF);
            List<ReportPage> pages = new List<ReportPage>();
            ReportPage page = null;
            float y = 0, top = 0;
            foreach (KeyValuePair<Band, DataRow> kv in seq)
            {
                bool rh = kv.Key.Kind == BandKind.ReportHeader;   // comes before the page header
                if (page == null || (y + kv.Key.HeightF > bottom && y > top))
                {
                    if (page != null && pf != null)
                        Place(page, pf, first, bottom);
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
            if (page != null && pf != null)
                Place(page, pf, first, bottom);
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

        /// <summary>Draws one page; used by the preview (on a bitmap) and by Print.</summary>
        public void DrawPage(Graphics g, ReportPage page)
        {
            using (StringFormat f = new StringFormat(StringFormatFlags.LineLimit))   // wrap, whole lines only
                for (int i = 0; i < page.Texts.Count; i++)
                    g.DrawString(page.Texts[i], Font, Brushes.Black, page.Bounds[i], f);
        }

        /// <summary>A page as a white bitmap, one pixel per 1/100 inch.</summary>
        public Bitmap RenderPage(ReportPage page)
        {
            Bitmap b = new Bitmap((int)PageWidth, (int)PageHeight);
            b.SetResolution(100, 100);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.White);
                DrawPage(g, page);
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
            List<ReportPage> pages = CreatePages();
            PageDocument pd = new PageDocument();
            pd.DocumentName = Name;
            int n = 0;
            pd.PrintPage += (s, e) =>
            {
                if (n < pages.Count)
                    DrawPage(e.Graphics, pages[n]);
                n++;
                e.HasMorePages = n < pages.Count;
            };
            string dir = Environment.GetEnvironmentVariable("LORLENO_PRINT_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Application.StartupPath, "Print");
            Directory.CreateDirectory(dir);
            List<Bitmap> images = pd.PrintToBitmaps((int)PageWidth, (int)PageHeight);
            for (int i = 0; i < images.Count; i++)
            {
                string file = Path.Combine(dir, Name + "-" + (i + 1));
                images[i].Save(file + ".png", ImageFormat.Png);
                images[i].Dispose();
                File.WriteAllLines(file + ".txt", i < pages.Count ? pages[i].Texts.ToArray() : new string[0]);
            }
        }
    }

    /// <summary>Runs a PrintDocument's page loop (BeginPrint, PrintPage until HasMorePages is false,
    /// EndPrint) on white bitmaps, as PreviewPrintController does; that controller and Print()
    /// refuse to start while no printer is installed, and here there is none.</summary>
    class PageDocument : PrintDocument
    {
        public List<Bitmap> PrintToBitmaps(int width, int height)
        {
            List<Bitmap> list = new List<Bitmap>();
            Rectangle bounds = new Rectangle(0, 0, width, height);
            OnBeginPrint(new PrintEventArgs());
            PrintPageEventArgs e;
            do
            {
                Bitmap b = new Bitmap(width, height);
                b.SetResolution(100, 100);
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.White);
                    e = new PrintPageEventArgs(g, bounds, bounds, DefaultPageSettings);
                    OnPrintPage(e);
                }
                list.Add(b);
            }
            while (e.HasMorePages && !e.Cancel);
            OnEndPrint(new PrintEventArgs());
            return list;
        }
    }

    /// <summary>The preview window: the page images one under another; Texts holds the filled texts.</summary>
    public class ReportPreviewForm : Form
    {
        public readonly XtraReport Report;
        public readonly List<string> Texts = new List<string>();

        public ReportPreviewForm(XtraReport report)
        {
            Report = report;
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
