// Stand-in for the DevExpress WinForms suite (XtraEditors.Repository): the settings objects
// ("repository items") of the editors. An editor's Properties is one of these; a grid column's
// ColumnEdit is one too, and the grid's in-place editor shares it as its Properties.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        private int initCount;

        public RepositoryItem()
        {
            Appearance.Changed += delegate { OnPropertiesChanged(); };
        }

        /// <summary>Raised when the editor (its text box or one of its buttons) is clicked.</summary>
        public event EventHandler Click;

        /// <summary>Raised when a setting that the editors show changes.</summary>
        internal event EventHandler PropertiesChanged;

        public string Name { get; set; } = "";
        public bool AutoHeight { get; set; } = true;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; OnPropertiesChanged(); }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            OnPropertiesChanged();
        }

        internal void RaiseClick(object sender)
        {
            if (Click != null)
                Click(sender, EventArgs.Empty);
        }

        internal void OnPropertiesChanged()
        {
            if (initCount == 0 && PropertiesChanged != null)
                PropertiesChanged(this, EventArgs.Empty);
        }

        /// <summary>Creates an editor control whose Properties is this item (null when none).</summary>
        internal virtual TextEdit CreateEditor()
        {
            return null;
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private string nullValuePrompt = "";

        public string NullValuePrompt
        {
            get { return nullValuePrompt; }
            set { nullValuePrompt = value ?? ""; OnPropertiesChanged(); }
        }

        internal override TextEdit CreateEditor()
        {
            return new TextEdit(this);
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles textEditStyle;

        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection(this);
            Buttons.Add(new EditorButton(DefaultButtonKind) { AutoCreated = true });
        }

        /// <summary>Raised for every press of one of the editor's buttons.</summary>
        public event ButtonPressedEventHandler ButtonClick;

        public EditorButtonCollection Buttons { get; private set; }

        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set { textEditStyle = value; OnPropertiesChanged(); }
        }

        internal virtual ButtonPredefines DefaultButtonKind
        {
            get { return ButtonPredefines.Ellipsis; }
        }

        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (ButtonClick != null)
                ButtonClick(sender, e);
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        /// <summary>Raised when the popup closes.</summary>
        public event CloseUpEventHandler CloseUp;

        public bool CloseOnOuterMouseClick { get; set; } = true;

        /// <summary>Index of the button that opens the popup (clamped to the existing buttons).</summary>
        public int ActionButtonIndex { get; set; }

        internal override ButtonPredefines DefaultButtonKind
        {
            get { return ButtonPredefines.Combo; }
        }

        internal void RaiseCloseUp(object sender)
        {
            if (CloseUp != null)
                CloseUp(sender, new CloseUpEventArgs());
        }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public PopupContainerControl PopupControl { get; set; }

        internal override TextEdit CreateEditor()
        {
            return new PopupContainerEdit(this);
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public Collection<object> Items { get; } = new Collection<object>();
    }

    /// <summary>Check box settings: the values stored for checked and unchecked.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public CheckStyles CheckStyle { get; set; }
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public string DisplayValueChecked { get; set; } = "";
        public string DisplayValueUnchecked { get; set; } = "";
        public string DisplayValueGrayed { get; set; } = "";
    }
}
