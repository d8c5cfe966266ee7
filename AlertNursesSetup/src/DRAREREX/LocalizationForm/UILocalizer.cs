using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace DRAREREX.LocalizationForm
{
    /// <summary>
    /// Applies a control's resources (its .resx and the satellite of the current UI culture) to the
    /// control and to every child control by name.
    /// </summary>
    public class UILocalizer
    {
        private static readonly UILocalizer _instance = new UILocalizer();

        public static UILocalizer Get()
        {
            return _instance;
        }

        public void Localize(Control control)
        {
            ComponentResourceManager resources = new ComponentResourceManager(control.GetType());
            try
            {
                resources.ApplyResources(control, "$this", CultureInfo.CurrentUICulture);
                localizeChildren(resources, control);
            }
            catch (MissingManifestResourceException)
            {
                // A control without resources keeps the texts it was built with.
            }
        }

        private static void localizeChildren(ComponentResourceManager resources, Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (!string.IsNullOrEmpty(child.Name))
                    resources.ApplyResources(child, child.Name, CultureInfo.CurrentUICulture);
                // A nested user control's children come from its own resources.
                if (!(child is UserControl))
                    localizeChildren(resources, child);
            }
        }
    }
}
