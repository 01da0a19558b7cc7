// Stand-in for the DevExpress WinForms suite (XtraEditors.Controls): editor buttons, editor
// event arguments, combo items and the editors localizer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        Default,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Glyph = 0,
        Down = 1,
        Up = 2,
        Left = 3,
        Right = 4,
        Ellipsis = 5,
        Combo = 6,
        Delete = 7,
        Close = 8,
        OK = 9,
        Plus = 10,
        Minus = 11,
        Redo = 12,
        Undo = 13,
        SpinUp = 14,
        SpinDown = 15,
        DropDown = 16,
        Search = 17,
        Clear = 18
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor,
        HideTextEditor
    }

    public enum CheckStyles
    {
        Standard,
        Style1,
        Style2,
        UserDefined
    }

    /// <summary>A button shown at the side of a ButtonEdit.</summary>
    public class EditorButton
    {
        private ButtonPredefines kind;
        private string caption = "";
        private bool enabled = true;
        private bool visible = true;
        private int width = -1;
        private Image image;

        internal EditorButtonCollection Collection;
        internal bool AutoCreated;

        public EditorButton()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
            : this(kind, "")
        {
        }

        public EditorButton(ButtonPredefines kind, string caption)
        {
            this.kind = kind;
            this.caption = caption ?? "";
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible,
            bool isLeft, ImageLocation imageLocation, Image image, KeyShortcut shortcut,
            AppearanceObject appearance, string toolTip, object tag, object superTip,
            bool enableImageTransparency)
            : this(kind, caption)
        {
            this.width = width;
            this.enabled = enabled;
            this.visible = visible;
            IsLeft = isLeft;
            ImageLocation = imageLocation;
            this.image = image;
            Shortcut = shortcut;
            Appearance = appearance ?? new SerializableAppearanceObject();
            ToolTip = toolTip ?? "";
            Tag = tag;
        }

        public ButtonPredefines Kind
        {
            get { return kind; }
            set { kind = value; Changed(); }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value ?? ""; Changed(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; Changed(); }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Changed(); }
        }

        public bool IsLeft { get; set; }
        public ImageLocation ImageLocation { get; set; }
        public KeyShortcut Shortcut { get; set; }
        public AppearanceObject Appearance { get; set; } = new SerializableAppearanceObject();
        public string ToolTip { get; set; } = "";
        public object Tag { get; set; }

        private void Changed()
        {
            if (Collection != null)
                Collection.OnChanged();
        }
    }

    /// <summary>
    /// The buttons of a ButtonEdit. A new editor holds one automatic default button; the first
    /// button added explicitly replaces it (as designer code adds the default itself).
    /// </summary>
    public class EditorButtonCollection : Collection<EditorButton>
    {
        private readonly RepositoryItem owner;

        internal EditorButtonCollection(RepositoryItem owner)
        {
            this.owner = owner;
        }

        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton b in buttons)
                Add(b);
        }

        internal void OnChanged()
        {
            if (owner != null)
                owner.OnPropertiesChanged();
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            if (!item.AutoCreated)
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i].AutoCreated)
                    {
                        this[i].Collection = null;
                        base.RemoveItem(i);
                        if (index > i)
                            index--;
                    }
                }
            }
            item.Collection = this;
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void SetItem(int index, EditorButton item)
        {
            this[index].Collection = null;
            item.Collection = this;
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void ClearItems()
        {
            foreach (EditorButton b in this)
                b.Collection = null;
            base.ClearItems();
            OnChanged();
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; private set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public enum PopupCloseMode
    {
        Normal,
        Cancel,
        Immediate
    }

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value)
            : this(value, true, PopupCloseMode.Normal)
        {
        }

        public CloseUpEventArgs(object value, bool acceptValue, PopupCloseMode closeMode)
        {
            Value = value;
            AcceptValue = acceptValue;
            CloseMode = closeMode;
        }

        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; private set; }
    }

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class ComboBoxItemCollection : Collection<object>
    {
        public void AddRange(object[] items)
        {
            foreach (object o in items)
                Add(o);
        }
    }

    /// <summary>Ids of the editors' texts. 61 and 62 are the message box's Yes and No captions.</summary>
    public enum StringId
    {
        XtraMessageBoxCancelButtonText = 59,
        XtraMessageBoxOkButtonText = 60,
        XtraMessageBoxYesButtonText = 61,
        XtraMessageBoxNoButtonText = 62,
        XtraMessageBoxAbortButtonText = 63,
        XtraMessageBoxRetryButtonText = 64,
        XtraMessageBoxIgnoreButtonText = 65
    }

    /// <summary>
    /// Texts of the editors. Active is the localizer in use; a subclass set as Active replaces
    /// some texts and hands the rest on to this base, which returns the default English text.
    /// </summary>
    public class Localizer
    {
        private static Localizer active;

        private static readonly Dictionary<StringId, string> texts = new Dictionary<StringId, string>
        {
            { StringId.XtraMessageBoxCancelButtonText, "Cancel" },
            { StringId.XtraMessageBoxOkButtonText, "OK" },
            { StringId.XtraMessageBoxYesButtonText, "&Yes" },
            { StringId.XtraMessageBoxNoButtonText, "&No" },
            { StringId.XtraMessageBoxAbortButtonText, "&Abort" },
            { StringId.XtraMessageBoxRetryButtonText, "&Retry" },
            { StringId.XtraMessageBoxIgnoreButtonText, "&Ignore" }
        };

        public static Localizer Active
        {
            get { return active ?? (active = new Localizer()); }
            set { active = value; }
        }

        public virtual string GetLocalizedString(StringId id)
        {
            string s;
            return texts.TryGetValue(id, out s) ? s : "";
        }
    }
}
