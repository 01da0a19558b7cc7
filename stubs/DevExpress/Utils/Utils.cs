// Stand-in for the DevExpress WinForms suite (DevExpress.Utils): appearance, format, small value
// types, and the bases that the editors, grids, tree and localizers of this stand-in share
// (collections, columns, data-bound controls, localizers).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True
    }

    public enum FormatType
    {
        None,
        Numeric,
        Custom
    }

    /// <summary>How a value is turned into display text (a .NET format string by type).</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        internal string GetDisplayText(object value)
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
    }

    /// <summary>The font an editor or control takes when it is set.</summary>
    public class AppearanceObject
    {
        private Font font;

        internal event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Font Font
        {
            get { return font ?? Control.DefaultFont; }
            set
            {
                font = value;
                Options.UseFont = value != null;
                if (Changed != null)
                    Changed(this, EventArgs.Empty);
            }
        }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    /// <summary>A key that presses a button (the stand-in does not handle shortcuts).</summary>
    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
        }
    }

    /// <summary>A float point that converts to System.Drawing.PointF.</summary>
    public struct PointFloat
    {
        private readonly PointF point;

        public PointFloat(float x, float y)
        {
            point = new PointF(x, y);
        }

        public static implicit operator PointF(PointFloat p)
        {
            return p.point;
        }
    }

    /// <summary>A collection with AddRange (an item already in is not added again).</summary>
    public class ItemCollection<T> : Collection<T>
    {
        public void AddRange(T[] items)
        {
            foreach (T i in items)
            {
                if (!Contains(i))
                    Add(i);
            }
        }
    }

    /// <summary>
    /// A collection whose items point back at its owner: attach gives an added item the owner
    /// (and null on removal), and changed tells the owner after each change.
    /// </summary>
    public class OwnedCollection<TOwner, T> : ItemCollection<T>
        where TOwner : class
    {
        private readonly TOwner owner;
        private readonly Action<T, TOwner> attach;
        private readonly Action changed;

        internal OwnedCollection(TOwner owner, Action<T, TOwner> attach, Action changed)
        {
            this.owner = owner;
            this.attach = attach;
            this.changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            attach(item, owner);
            base.InsertItem(index, item);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            attach(this[index], null);
            base.RemoveItem(index);
            Changed();
        }

        protected override void ClearItems()
        {
            foreach (T i in this)
                attach(i, null);
            base.ClearItems();
            Changed();
        }

        internal void Changed()
        {
            if (changed != null)
                changed();
        }
    }

    /// <summary>A caption and the name of the field shown; a change tells the owner (Changed).</summary>
    public abstract class FieldItem
    {
        private string caption = "";
        private string fieldName = "";

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Changed(); }
        }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value ?? ""; Changed(); }
        }

        internal abstract void Changed();
    }

    /// <summary>
    /// What the columns of the grid and of the tree share: a field item with a Name and a visible
    /// position (Visible is VisibleIndex &gt;= 0).
    /// </summary>
    public abstract class ColumnBase : FieldItem
    {
        internal int visibleIndex = -1;

        public string Name { get; set; } = "";

        public bool Visible
        {
            get { return visibleIndex >= 0; }
            set
            {
                if (value == Visible)
                    return;
                visibleIndex = value ? NextVisibleIndex() : -1;
                Changed();
            }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { visibleIndex = value < 0 ? -1 : value; Changed(); }
        }

        /// <summary>The VisibleIndex that a column made visible takes.</summary>
        internal abstract int NextVisibleIndex();
    }

    /// <summary>The columns of a grid or tree; a column is also found by its FieldName.</summary>
    public class ColumnCollection<TOwner, T> : OwnedCollection<TOwner, T>
        where TOwner : class
        where T : ColumnBase
    {
        internal ColumnCollection(TOwner owner, Action<T, TOwner> attach, Action changed)
            : base(owner, attach, changed)
        {
        }

        /// <summary>The column of that FieldName, or null.</summary>
        public T this[string fieldName]
        {
            get
            {
                foreach (T c in this)
                {
                    if (c.FieldName == fieldName)
                        return c;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// A control that shows its DataSource: RefreshData runs when DataSource is set and at
    /// EndInit, and does nothing between BeginInit and EndInit (Initializing).
    /// </summary>
    public abstract class DataControl : Control, ISupportInitialize
    {
        private object dataSource;
        private int initCount;

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshData(); }
        }

        internal bool Initializing
        {
            get { return initCount > 0; }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            RefreshData();
        }

        /// <summary>Acts as a double click on the focused row.</summary>
        public virtual void PerformDoubleClick()
        {
            OnDoubleClick(EventArgs.Empty);
        }

        internal abstract void RefreshData();
    }
}


namespace DevExpress.Utils.Localization
{
    /// <summary>
    /// The base of the localizers: Active is the one in use (a new TSelf until one is set), and
    /// GetLocalizedString gives the default text of an id from the table a subclass hands in (""
    /// for an id without one). A subclass set as Active overrides GetLocalizedString.
    /// </summary>
    public class XtraLocalizer<TId, TSelf>
        where TSelf : XtraLocalizer<TId, TSelf>, new()
    {
        private static TSelf active;
        private readonly IDictionary<TId, string> texts;

        protected XtraLocalizer(IDictionary<TId, string> texts = null)
        {
            this.texts = texts;
        }

        public static TSelf Active
        {
            get { return active ?? (active = new TSelf()); }
            set { active = value; }
        }

        public virtual string GetLocalizedString(TId id)
        {
            string s;
            return texts != null && texts.TryGetValue(id, out s) ? s : "";
        }
    }
}
