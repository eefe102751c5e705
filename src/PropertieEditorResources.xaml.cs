/*
 * Event handlers for a XAML resource dictionary of property-editor templates, which
 * InitializeComponent loads. Most handlers first find the first DashBoardUserControl under the
 * main window and read its DashboardViewModel2. If either is missing, they do nothing. Combo
 * handlers fill their list with one of three parameter sources: all parameters, receive parameters
 * or transmit parameters. They then select the parameter held by the combo's PropertyValue. The
 * tree handlers work as a pair: PanelLoaded points a tree at the parameter model, and
 * SelectionChanged writes the chosen leaf's Parameter back into the PropertyValue.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.PropertyEditing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CanSnifferWPF
{
	public partial class PropertieEditorResources : ResourceDictionary
	{
		public PropertieEditorResources()
		{
			InitializeComponent();
		}

		private void ComboLoaded(object sender, RoutedEventArgs e)
		{
			var comboBox = sender as ComboBox;
			// The dashboard is found by searching the main window's visual tree, so this returns
			// nothing until that control is part of the loaded window.
			var item = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault();
			if (item != null && comboBox != null)
			{
				var viewModel = (item as DashBoardUserControl).DataContext as DashboardViewModel2;
				if (viewModel != null)
				{
					// The list comes from the ParameterIdManager singleton; the view model is only
					// checked for presence here.
					comboBox.ItemsSource = ParameterIdManager.Instance.ParametersOC;

					var prop = comboBox.DataContext as PropertyValue;
					// The selection is set after ItemsSource so the current value can match an
					// item in the list. A value that is not a Parameter selects nothing.
					comboBox.SelectedItem = prop.Value as Parameter;
				}
			}
		}
		private void PanelLoaded(object sender, RoutedEventArgs e)
		{
			var panel = sender as StackPanel;
			var dashBoard = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault() as DashBoardUserControl;
			if (dashBoard != null && panel != null)
			{
				var viewModel = dashBoard.DataContext as DashboardViewModel2;
				if (viewModel != null)
				{
					// The tree is found by its XAML name within the panel's name scope, and it is
					// bound to the dashboard's parameter model.
					var tree = panel.FindName("treeView") as TreeView;
					tree.DataContext = viewModel.ParamsModel;
				}
			}
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button != null)
			{
				// The popup is expected in the same StackPanel as the button, and it is looked up
				// there by name.
				var sp = button.Parent as StackPanel;
				if (sp != null)
				{
					var pop = sp.FindName("popup") as Popup;
					if (pop != null)
						pop.IsOpen = true;
				}
			}
		}

		private void SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var tree = sender as TreeView;
			if (tree != null)
			{
				// The tree's PropertyValue is read from its parent Border's data context, so the
				// template must keep the tree directly inside that Border.
				var border = tree.Parent as Border;
				if (border != null)
				{
					var paramPropertyValue = border.DataContext as PropertyValue;
					if (paramPropertyValue != null)
					{
						if (e.NewValue != null)
						{
							// Only leaves that carry a Parameter change the value. Selecting a
							// branch node, or clearing the selection, leaves the property
							// untouched.
							var param = e.NewValue as LeafWithParameter;
							if (param != null)
							{
								paramPropertyValue.Value = param.Parameter;
							}
						}
					}
				}
			}
		}

		private void ComboLoadedRX(object sender, RoutedEventArgs e)
		{
			var comboBox = sender as ComboBox;
			var item = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault();
			if (item != null && comboBox != null)
			{
				var viewModel = (item as DashBoardUserControl).DataContext as DashboardViewModel2;
				if (viewModel != null)
				{
					// Without a dictionary chooser the combo keeps its existing ItemsSource, but
					// the selection below is still applied.
					if (viewModel.DictionaryChooser != null)
						comboBox.ItemsSource = viewModel.DictionaryChooser.RxParameters;

					var prop = comboBox.DataContext as PropertyValue;
					comboBox.SelectedItem = prop.Value as Parameter;
				}
			}
		}

		private void ComboLoadedTX(object sender, RoutedEventArgs e)
		{
			var comboBox = sender as ComboBox;
			var item = VisualTreeHelpers.FindChildren(Application.Current.MainWindow, typeof(DashBoardUserControl)).FirstOrDefault();
			if (item != null && comboBox != null)
			{
				var viewModel = (item as DashBoardUserControl).DataContext as DashboardViewModel2;
				if (viewModel != null)
				{
					// This mirrors ComboLoadedRX, but uses the transmit-side parameter list.
					if (viewModel.DictionaryChooser != null)
						comboBox.ItemsSource = viewModel.DictionaryChooser.TxParameters;

					var prop = comboBox.DataContext as PropertyValue;
					comboBox.SelectedItem = prop.Value as Parameter;
				}
			}
		}
	}
}
