/*
 * Returns the localized text of a named entry in the project's Resources class, found by
 * reflection. When no readable string property of that name exists, it falls back to the requested
 * name itself.
 */
namespace CanSnifferWPF
{
    using System.Reflection;
    using CanSnifferWPF.Properties;

    public class StringGetterFromResources : IUserInfoTextable
    {
        public string GetString(string labelName)
        {
            PropertyInfo propertyInfo = typeof(Resources).GetProperty(labelName);
            if (propertyInfo != null && propertyInfo.CanRead)
            {
                // Passes no target object, so the property found must be static.
                string value = propertyInfo.GetValue(null, null) as string;
                if (value != null)
                {
                    return value;
                }
                else
                {
                    return labelName;
                }
            }
            else
            {
                return labelName;
            }
        }
    }
}
