/*
 * The frames terminal: a grid over the current display manager's frames with its tool bar and
 * counters. The grid's selected items go to TerminalViewModel.SelectedItems, which copy and
 * add-to-script read; a DataGrid's SelectedItems cannot be bound, so the code hands the live
 * collection over on every selection change. ScrolledItem scrolls a DataGrid to the item a
 * ScrollManager names.
 */
using System.Windows;
using System.Windows.Controls;

namespace CanSnifferWPF
{
    public partial class TerminalUserControl : UserControl
    {
        #region Attached properties
        public static readonly DependencyProperty ScrolledItemProperty = DependencyProperty.RegisterAttached("ScrolledItem", typeof(object),
            typeof(TerminalUserControl), new PropertyMetadata(null, OnScrolledItemChanged));

        public static object GetScrolledItem(DependencyObject element)
        {
            return element.GetValue(ScrolledItemProperty);
        }

        public static void SetScrolledItem(DependencyObject element, object value)
        {
            element.SetValue(ScrolledItemProperty, value);
        }

        /// <summary>
        /// A null item, or an element that is no DataGrid, scrolls nothing.
        /// </summary>
        private static void OnScrolledItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as DataGrid;
            if (grid != null && e.NewValue != null)
                grid.ScrollIntoView(e.NewValue);
        }
        #endregion

        #region Constructor
        public TerminalUserControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mainViewModel = DataContext as MainViewModel;
            if (mainViewModel != null && mainViewModel.TerminalViewModel != null)
                mainViewModel.TerminalViewModel.SelectedItems = listBox.SelectedItems;
        }
        #endregion
    }
}
