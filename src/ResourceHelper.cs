/*
 * Looks up a text by key in a resource class such as Properties.Resources, through the static
 * property of that name, so the text follows the current UI culture.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Reflection;

    public static class ResourceHelper
    {
        /// <summary>
        /// Throws when the resource class has no such key.
        /// </summary>
        public static string GetResourceLookup(Type resourceType, string resourceName)
        {
            PropertyInfo property = resourceType.GetProperty(resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (property == null)
                throw new ArgumentException(resourceName, nameof(resourceName));
            return (string)property.GetValue(null, null);
        }

        /// <summary>
        /// Gives an empty string where GetResourceLookup throws.
        /// </summary>
        public static string TryGetResourceLookup(Type resourceType, string resourceName)
        {
            try
            {
                return GetResourceLookup(resourceType, resourceName) ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
