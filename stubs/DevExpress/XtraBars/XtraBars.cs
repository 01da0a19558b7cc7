// Stand-in for the DevExpress WinForms suite (XtraBars): the ribbon form, ribbon pages, the dock
// manager and the bars localizer.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
    }

    /// <summary>A page of a ribbon (its caption is Text).</summary>
    public class RibbonPage
    {
        public string Text { get; set; } = "";
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
    }
}

namespace DevExpress.XtraBars.Docking
{
    /// <summary>Keeps the dock panels of a form (its Form).</summary>
    public class DockManager : Component
    {
        public ContainerControl Form { get; set; }
    }
}

namespace DevExpress.XtraBars.Localization
{
    public enum BarString
    {
        None,
        CustomizeButton,
        CustomizeWindowCaption,
        ResetBar,
        ResetButton,
        AddOrRemove
    }

    /// <summary>Texts of the bars; Active is the one in use, the base gives the default English texts.</summary>
    public class BarLocalizer
    {
        private static BarLocalizer active;

        private static readonly Dictionary<BarString, string> texts = new Dictionary<BarString, string>
        {
            { BarString.None, "" },
            { BarString.CustomizeButton, "&Customize..." },
            { BarString.CustomizeWindowCaption, "Customization" },
            { BarString.ResetBar, "Are you sure you want to reset the changes made to the '{0}' toolbar?" },
            { BarString.ResetButton, "&Reset Toolbar" },
            { BarString.AddOrRemove, "&Add or Remove Buttons" }
        };

        public static BarLocalizer Active
        {
            get { return active ?? (active = new BarLocalizer()); }
            set { active = value; }
        }

        public virtual string GetLocalizedString(BarString id)
        {
            string s;
            return texts.TryGetValue(id, out s) ? s : "";
        }
    }
}
