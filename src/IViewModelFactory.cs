/*
 * Create returns a view model typed as object, so callers must cast it, and
 * DisposeCurrentViewModel releases the current one.
 */
using System.Windows;

namespace CanSnifferWPF
{
    /// <summary>
    /// Defines a contract for a simple MVVM model ,in the way, a ViewModel is created according to given type
    /// </summary>
    public interface IViewModelFactory 
    {                
        object Create();
        void DisposeCurrentViewModel();
    }
}
