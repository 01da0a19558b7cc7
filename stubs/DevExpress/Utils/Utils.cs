// Stand-in for the DevExpress WinForms suite (DevExpress.Utils): appearance, format and small
// value types shared by the editors, grids and reports of this stand-in.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True = 0,
        False = 1,
        Default = 2
    }

    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }

    /// <summary>How a value is turned into display text (a .NET format string by type).</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            string fmt = FormatString;
            if (string.IsNullOrEmpty(fmt) || FormatType == FormatType.None)
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (FormatType == FormatType.Numeric && value is string)
            {
                decimal d;
                if (decimal.TryParse((string)value, NumberStyles.Any, CultureInfo.CurrentCulture, out d))
                    value = d;
            }
            else if (FormatType == FormatType.DateTime && value is string)
            {
                DateTime t;
                if (DateTime.TryParse((string)value, out t))
                    value = t;
            }
            IFormattable f = value as IFormattable;
            if (f != null)
            {
                try
                {
                    return f.ToString(fmt, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Font and colours a control applies when the matching Options flag is set.</summary>
    public class AppearanceObject
    {
        private Font font;
        private Color backColor = Color.Empty;
        private Color foreColor = Color.Empty;

        public event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Font Font
        {
            get { return font ?? Control.DefaultFont; }
            set { font = value; Options.UseFont = value != null; OnChanged(); }
        }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); }
        }

        /// <summary>Applies the used parts of this appearance to a control.</summary>
        public void ApplyTo(Control c)
        {
            if (Options.UseFont && font != null)
                c.Font = font;
            if (Options.UseBackColor && !backColor.IsEmpty)
                c.BackColor = backColor;
            if (Options.UseForeColor && !foreColor.IsEmpty)
                c.ForeColor = foreColor;
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; private set; }

        public bool IsExist
        {
            get { return Key != Keys.None; }
        }
    }

    /// <summary>A float point that converts to and from System.Drawing.PointF.</summary>
    public struct PointFloat
    {
        public PointFloat(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }

        public static implicit operator PointF(PointFloat p)
        {
            return new PointF(p.X, p.Y);
        }

        public static implicit operator PointFloat(PointF p)
        {
            return new PointFloat(p.X, p.Y);
        }

        public override string ToString()
        {
            return X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
