/*
 * Stands for the outside helper library imported as Utilities (by MainWindow.xaml.cs). Nothing of
 * it is used, so only this placeholder keeps the namespace in existence.
 */
namespace Utilities
{
    internal static class Placeholder
    {
    }
}
