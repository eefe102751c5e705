/*
 * Provides a category attribute whose name comes from resources. The constructor passes the result
 * of ResourceHelper.TryGetResourceLookup to the base class as the category value and keeps the key
 * for a second lookup when the category is localized.
 */
namespace CanSnifferWPF
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class CategoryFromResourcesAttribute : CategoryAttribute
    {
        private Type resourceType;
        private string resourceName;

        public CategoryFromResourcesAttribute(Type resourceType, string resourceName)
            : base(ResourceHelper.TryGetResourceLookup(resourceType, resourceName))
        {
            this.resourceType = resourceType;
            this.resourceName = resourceName;
        }

        /// <summary>
        /// A non-empty lookup result wins; an empty one falls back to the base class's own
        /// localization of the passed value.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            string categoryFromResources = ResourceHelper.TryGetResourceLookup(resourceType, resourceName);

            if (categoryFromResources != string.Empty)
                return categoryFromResources;

            return base.GetLocalizedString(value);
        }
    }
}
