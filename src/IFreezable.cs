/*
 * Adds a settable Freeze flag to an object that raises property change events.
 */
using System.ComponentModel;

namespace CanSnifferWPF
{
    public interface IFreezable : INotifyPropertyChanged
    {
        bool Freeze { get; set; }
    }
}
