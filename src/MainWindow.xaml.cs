/*
 * Builds the main window by running base setup before and after the XAML components load, starts
 * on the terminal panel, and keeps the sliding menu tooltip localized.
 */
using System.Windows;
using System.Windows.Controls;
using Utilities;
using System.Windows.Interop;
using System.Windows.Forms;
using CanSnifferWPF;
using System.Windows.Media.Animation;
using Infralution.Localization.Wpf;

namespace CanSnifferWPF
{
  /// <summary>
  /// MainWindow.xaml
  /// </summary>
  public partial class MainWindow : WindowBase
  {
    public MainWindow()
    {
      InitializeBeforeUIComponents();
      InitializeComponent();
      // Reassigned on each UI culture change so the arrow tooltip follows the new language.
      CultureManager.UICultureChanged += (sender, e) => slidingMenu.RightPanel.ToolTip = Properties.Resources.SlideMenuArrowTooltip;
      InitializeAfterUIComponents(PanelTypes.Terminal);
    }
  }
}
