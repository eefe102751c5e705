/*
 * Provides a display-name attribute whose text is looked up once, at construction, from a resource
 * type and key through ResourceHelper. The name is empty when the lookup throws.
 */
namespace CanSnifferWPF
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DisplayNameFromResourcesAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Protected so the auto-updating subclass can overwrite it after a culture change.
        /// </summary>
        protected string displayName;

        public DisplayNameFromResourcesAttribute(Type resourceType, string resourceName)
        {
            try
            {
                displayName = ResourceHelper.GetResourceLookup(resourceType, resourceName);
            }
            catch
            {
                displayName = string.Empty;
            }
        }

        /// <summary>
        /// Returns the stored field, so the name comes from the resource lookup alone.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return displayName;
            }
        }
    }
}
