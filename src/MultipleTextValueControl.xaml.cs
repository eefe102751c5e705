/*
 * Dashboard display for several text values, marked with IsUsed false; the constructor only loads
 * its XAML.
 */
using System.Windows.Controls;

namespace CanSnifferWPF;

/// <summary>
/// Interaction logic for MultipleTextValueControl.xaml
/// </summary>
[DashboardControl(false)]
public partial class MultipleTextValueControl : UserControl
{
    #region ctor

    public MultipleTextValueControl()
    {
        InitializeComponent();
    }

    #endregion
}
