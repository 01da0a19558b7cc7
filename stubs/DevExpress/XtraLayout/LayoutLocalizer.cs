// Stand-in for the DevExpress WinForms suite (XtraLayout.Localization): the layout localizer.
using System.Collections.Generic;

namespace DevExpress.XtraLayout.Localization
{
    public enum LayoutStringId
    {
        CustomizationFormTitle,
        SaveButtonText,
        LoadButtonText,
        DefaultItemText,
        DefaultGroupText
    }

    /// <summary>Texts of the layout control; Active is the one in use, the base gives the default English texts.</summary>
    public class LayoutLocalizer
    {
        private static LayoutLocalizer active;

        private static readonly Dictionary<LayoutStringId, string> texts = new Dictionary<LayoutStringId, string>
        {
            { LayoutStringId.CustomizationFormTitle, "Customization" },
            { LayoutStringId.SaveButtonText, "Save Layout" },
            { LayoutStringId.LoadButtonText, "Load Layout" },
            { LayoutStringId.DefaultItemText, "Item" },
            { LayoutStringId.DefaultGroupText, "Group" }
        };

        public static LayoutLocalizer Active
        {
            get { return active ?? (active = new LayoutLocalizer()); }
            set { active = value; }
        }

        public virtual string GetLocalizedString(LayoutStringId id)
        {
            string s;
            return texts.TryGetValue(id, out s) ? s : "";
        }
    }
}
