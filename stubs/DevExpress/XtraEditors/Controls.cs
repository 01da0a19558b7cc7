// Stand-in for the DevExpress WinForms suite (XtraEditors.Controls): editor buttons, editor
// event arguments and the editors localizer.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Localization;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        MiddleCenter = 5
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Glyph = 0,
        Ellipsis = 5,
        Combo = 6,
        Delete = 7,
        Plus = 10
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
        UserDefined = 3
    }

    /// <summary>A button shown at the side of a ButtonEdit.</summary>
    public class EditorButton
    {
        private bool enabled = true;

        internal RepositoryItem Owner;
        internal bool AutoCreated;
        internal readonly bool Visible = true;
        internal readonly int Width = -1;
        internal readonly bool IsLeft;
        internal readonly Image Image;
        internal readonly string ToolTip = "";

        public EditorButton(ButtonPredefines kind)
            : this(kind, "")
        {
        }

        public EditorButton(ButtonPredefines kind, string caption)
        {
            Kind = kind;
            Caption = caption ?? "";
        }

        /// <summary>The designer's form; the location, shortcut, appearance, tag and super tip are looks only here.</summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible,
            bool isLeft, ImageLocation imageLocation, Image image, KeyShortcut shortcut,
            AppearanceObject appearance, string toolTip, object tag, object superTip,
            bool enableImageTransparency)
            : this(kind, caption)
        {
            Width = width;
            this.enabled = enabled;
            Visible = visible;
            IsLeft = isLeft;
            Image = image;
            ToolTip = toolTip ?? "";
        }

        public ButtonPredefines Kind { get; private set; }
        public string Caption { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (Owner != null)
                    Owner.OnPropertiesChanged();
            }
        }
    }

    /// <summary>
    /// The buttons of a ButtonEdit. A new editor holds one automatic default button; the first
    /// button added explicitly replaces it (as designer code adds the default itself).
    /// </summary>
    public class EditorButtonCollection : OwnedCollection<RepositoryItem, EditorButton>
    {
        internal EditorButtonCollection(RepositoryItem owner)
            : base(owner, (b, o) => b.Owner = o, owner.OnPropertiesChanged)
        {
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            if (!item.AutoCreated)
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (this[i].AutoCreated)
                    {
                        this[i].Owner = null;
                        Items.RemoveAt(i);
                        if (index > i)
                            index--;
                    }
                }
            }
            base.InsertItem(index, item);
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

    public class CloseUpEventArgs : EventArgs
    {
    }

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    /// <summary>Ids of the editors' texts: the message box's button captions.</summary>
    public enum StringId
    {
        XtraMessageBoxOkButtonText = 60,
        XtraMessageBoxYesButtonText = 61,
        XtraMessageBoxNoButtonText = 62
    }

    /// <summary>
    /// Texts of the editors. Active is the localizer in use; a subclass set as Active replaces
    /// some texts and hands the rest on to this base, which returns the default English text.
    /// </summary>
    public class Localizer : XtraLocalizer<StringId, Localizer>
    {
        public Localizer()
            : base(new Dictionary<StringId, string>
            {
                { StringId.XtraMessageBoxOkButtonText, "OK" },
                { StringId.XtraMessageBoxYesButtonText, "&Yes" },
                { StringId.XtraMessageBoxNoButtonText, "&No" }
            })
        {
        }
    }
}
