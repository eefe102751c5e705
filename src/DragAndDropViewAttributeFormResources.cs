/*
 * Supplies a drag-and-drop view attribute whose Name comes from a localized resource and is read
 * again whenever the UI culture changes. Both constructors store the resource type and key, set
 * View and Style, subscribe to CultureManager.UICultureChanged, and then do the first lookup.
 * OnCultureChanged repeats the same lookup later.
 */
namespace CanSnifferWPF
{
    using DragAndDrop;
    using System;
    using Infralution.Localization.Wpf;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DragAndDropViewAttributeFormResources : DragAndDropViewAttribute
    {
        /// <summary>
        /// Kept so that OnCultureChanged can repeat the lookup with the same type and key.
        /// </summary>
        private Type resourceType;
        private string resourceName;

        public DragAndDropViewAttributeFormResources(Type view, Type resourceType, string resourceName, string style)
        {
            this.resourceType = resourceType;
            this.resourceName = resourceName;
            View = view;
            Style = style;
            CultureManager.UICultureChanged += OnCultureChanged;

            try
            {
                // Any lookup failure leaves Name empty, so the exception does not escape attribute
                // construction.
                Name = ResourceHelper.GetResourceLookup(this.resourceType, this.resourceName);
            }
            catch
            {
                Name = string.Empty;
            }
        }

        public DragAndDropViewAttributeFormResources(Type view, Type resourceType, string resourceName)
        {
            this.resourceType = resourceType;
            this.resourceName = resourceName;
            View = view;
            // Without a style argument, Style is the empty string.
            Style = "";
            CultureManager.UICultureChanged += OnCultureChanged;

            try
            {
                Name = ResourceHelper.GetResourceLookup(this.resourceType, this.resourceName);
            }
            catch
            {
                Name = string.Empty;
            }
        }

        private void OnCultureChanged(object sender, EventArgs e)
        {
            try
            {
                // A failed lookup after a culture change also empties Name, as the constructors
                // do.
                Name = ResourceHelper.GetResourceLookup(resourceType, resourceName);
            }
            catch
            {
                Name = string.Empty;
            }
        }
    }
}
