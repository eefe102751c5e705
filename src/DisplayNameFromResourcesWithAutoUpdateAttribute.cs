/*
 * Extends the resource-backed display-name attribute so its text follows the UI culture. The base
 * constructor does the first lookup, and each CultureManager.UICultureChanged event reads the same
 * key again into the inherited displayName field.
 */
namespace CanSnifferWPF
{
    using System;
    using Infralution.Localization.Wpf;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DisplayNameFromResourcesWithAutoUpdateAttribute : DisplayNameFromResourcesAttribute
    {
        private Type resourceType;
        private string resourceName;

        public DisplayNameFromResourcesWithAutoUpdateAttribute(Type resourceType, string resourceName) : base(resourceType, resourceName)
        {
            // Stored again here because the base class keeps only the looked-up text, not the type
            // and key.
            this.resourceType = resourceType;
            this.resourceName = resourceName;
            CultureManager.UICultureChanged += OnCultureChanged;
        }

        private void OnCultureChanged(object sender, EventArgs e)
        {
            try
            {
                // A failed lookup empties the name, as the base constructor does.
                displayName = ResourceHelper.GetResourceLookup(resourceType, resourceName);
            }
            catch
            {
                displayName = string.Empty;
            }
        }
    }
}
