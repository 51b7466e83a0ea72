// Stand-in for MinimumDifference.Extensions (its Helper.LocalizeForm), written from its caller in
// IxroFen (frmSAP.cs). It applies the form resources of the given type, for the current UI culture,
// to the form ("$this") and to each of its controls by Name, recursively, through ComponentResourceManager.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace MinimumDifference.Extensions
{
    public static class Helper
    {
        public static void LocalizeForm(Form form, Type type)
        {
            ComponentResourceManager resources = new ComponentResourceManager(type);
            CultureInfo culture = CultureInfo.CurrentUICulture;
            resources.ApplyResources(form, "$this", culture);
            ApplyToControls(resources, form.Controls, culture);
        }

        private static void ApplyToControls(ComponentResourceManager resources, Control.ControlCollection controls, CultureInfo culture)
        {
            foreach (Control control in controls)
            {
                if (!string.IsNullOrEmpty(control.Name))
                {
                    resources.ApplyResources(control, control.Name, culture);
                }
                ApplyToControls(resources, control.Controls, culture);
            }
        }
    }
}
