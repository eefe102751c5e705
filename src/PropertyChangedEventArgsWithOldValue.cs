/*
 * Extends property-change event data with the property's previous value, so handlers can compare
 * old against new.
 */
namespace CanSnifferWPF
{
    using System.ComponentModel;

    public class PropertyChangedEventArgsWithOldValue : PropertyChangedEventArgs
    {
        public object OldValue
        { get; private set; }

        public PropertyChangedEventArgsWithOldValue(string propertyName, object oldValue) : base(propertyName)
        {
            OldValue = oldValue;
        }
    }
}
