/*
 * Stands for the outside WPF control toolkit imported as Microsoft.Windows.Controls (by
 * ParametersCalculator.cs). Nothing of it is used, so only this placeholder keeps the namespace in
 * existence.
 */
namespace Microsoft.Windows.Controls
{
    internal static class Placeholder
    {
    }
}
