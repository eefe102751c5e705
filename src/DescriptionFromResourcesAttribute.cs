/*
 * Provides a description attribute whose text is looked up once, at construction, from a resource
 * type and key through ResourceHelper. The description is empty when the lookup throws.
 */
namespace CanSnifferWPF
{
    using System;
    using System.ComponentModel;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DescriptionFromResourcesAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Protected so the auto-updating subclass can overwrite it after a culture change.
        /// </summary>
        protected string description;

        public DescriptionFromResourcesAttribute(Type resourceType, string resourceName)
        {
            try
            {
                description = ResourceHelper.GetResourceLookup(resourceType, resourceName);
            }
            catch
            {
                description = string.Empty;
            }
        }

        /// <summary>
        /// Returns the stored field, so the text comes from the resource lookup alone.
        /// </summary>
        public override string Description
        {
            get
            {
                return description;
            }
        }
    }
}
