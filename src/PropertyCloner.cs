/*
 * Builds a new object of the source's runtime type and copies every public, read-write,
 * non-indexed property value across. A null source yields null.
 */
namespace CanSnifferWPF
{
    using System;
    using System.Linq;
    using System.Reflection;

    public class PropertyCloner : ICloner
    {
        public object Clone(object toBecloned, params object[] constructorParams)
        {
            if (toBecloned != null)
            {
                // The extra arguments choose which constructor runs, so they must match one on the
                // source's type.
                object cloned = Activator.CreateInstance(toBecloned.GetType(), constructorParams);

                foreach (var property in toBecloned.GetType()
                    .GetProperties()
                    .Where(x => x.CanRead && x.CanWrite && !x.GetIndexParameters().Any()))
                {
                    // Passes what the getter returns straight to the setter, with no deep copying
                    // of its own.
                    property.SetValue(cloned, property.GetValue(toBecloned, null), null);
                }

                return cloned;
            }
            else
            {
                return null;
            }
        }
    }
}
