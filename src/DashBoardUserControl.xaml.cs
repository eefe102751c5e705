/*
 * The dashboard panel (DataContext: DashboardViewModel2). It shows the view model's controls on a
 * DesignerCanvas and keeps both in step: each control view model gets an item showing its view,
 * a control dropped from the palette is added to the view model's collection, and one deleted,
 * cut or undone from the canvas is removed from it. Whenever the collection is replaced (another
 * view, an import) a new canvas is made, with its own undo history and properties panel, which
 * hands FrameSource's frames to the text-value controls dropped from the toolbox. The
 * views of the controls are enabled as their view models' IsEnabled says (off in edit mode).
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Calmelia.CanSnifferModel;

namespace CanSnifferWPF
{
    /// <summary>
    /// Interaction logic for DashBoardUserControl.xaml
    /// </summary>
    public partial class DashBoardUserControl : ExplicitBindingUserControl
    {
        public static readonly DependencyProperty DesignerCanvasProperty = DependencyProperty.Register("DesignerCanvas",
            typeof(DesignerCanvas), typeof(DashBoardUserControl));

        public static readonly DependencyProperty PropertiesPanelProperty = DependencyProperty.Register("PropertiesPanel",
            typeof(PropertiesPanelViewModel<FrameLLC>), typeof(DashBoardUserControl));

        private const double CanvasWidth = 1920;
        private const double CanvasHeight = 1080;

        private DashboardViewModel2 viewModel;
        private ObservableCollection<CanSnifferControlViewModel> controls;
        /// <summary>
        /// True while this control changes the canvas or the collection itself, so the change is
        /// not mirrored back.
        /// </summary>
        private bool synchronizing;
        private Point dragStart;
        private Type pressedType;

        public DashBoardUserControl()
        {
            CanvasViewModel = new DashboardCanvasViewModel();
            InitializeComponent();
            DataContextChanged += (sender, e) => Attach(e.NewValue as DashboardViewModel2);
            Loaded += (sender, e) => Attach(DataContext as DashboardViewModel2);
            Unloaded += (sender, e) => Attach(null);
        }

        /// <summary>
        /// The canvas commands (select all, cut, copy, delete, undo, redo, zoom).
        /// </summary>
        public DashboardCanvasViewModel CanvasViewModel { get; private set; }

        /// <summary>
        /// The canvas showing the current collection; the canvas commands take it as parameter.
        /// </summary>
        public DesignerCanvas DesignerCanvas
        {
            get { return (DesignerCanvas)GetValue(DesignerCanvasProperty); }
            private set { SetValue(DesignerCanvasProperty, value); }
        }

        /// <summary>
        /// The received frames, handed by the code that builds the panel to the controls dropped
        /// from the toolbox of text-value controls.
        /// </summary>
        public IFrameDeliverable<FrameLLC> FrameSource { get; set; }

        /// <summary>
        /// The selection and properties panel state of the current canvas.
        /// </summary>
        public PropertiesPanelViewModel<FrameLLC> PropertiesPanel
        {
            get { return (PropertiesPanelViewModel<FrameLLC>)GetValue(PropertiesPanelProperty); }
            private set { SetValue(PropertiesPanelProperty, value); }
        }

        private void Attach(DashboardViewModel2 newViewModel)
        {
            if (newViewModel == viewModel)
                return;
            if (viewModel != null)
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            viewModel = newViewModel;
            if (viewModel != null)
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            CanvasViewModel.InEditionMode = viewModel != null && viewModel.IsEditionMode;
            Rebuild();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ControlsViewModelCollection":
                    if (synchronizing)
                        Hook(viewModel.ControlsViewModelCollection);
                    else
                        Rebuild();
                    break;
                case "IsEditionMode":
                    CanvasViewModel.InEditionMode = viewModel.IsEditionMode;
                    if (!viewModel.IsEditionMode && DesignerCanvas != null)
                        DesignerCanvas.DeselectAll();
                    break;
            }
        }

        private void Hook(ObservableCollection<CanSnifferControlViewModel> collection)
        {
            if (controls != null)
                controls.CollectionChanged -= OnControlsChanged;
            controls = collection;
            if (controls != null)
                controls.CollectionChanged += OnControlsChanged;
        }

        /// <summary>
        /// A change of the collection made elsewhere is shown by building the canvas again.
        /// </summary>
        private void OnControlsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!synchronizing)
                Rebuild();
        }

        /// <summary>
        /// Replaces the canvas and its properties panel by new ones showing the current collection.
        /// </summary>
        private void Rebuild()
        {
            Hook(viewModel == null ? null : viewModel.ControlsViewModelCollection);
            if (PropertiesPanel != null)
                PropertiesPanel.Dispose();
            if (DesignerCanvas != null)
            {
                DesignerCanvas.ItemAdded -= OnItemAdded;
                DesignerCanvas.ItemDeleted -= OnItemDeleted;
            }
            if (viewModel == null)
            {
                PropertiesPanel = null;
                DesignerCanvas = null;
                return;
            }
            var canvas = new DesignerCanvas { Width = CanvasWidth, Height = CanvasHeight };
            canvas.SetBinding(DesignerCanvas.IsEditableProperty, new Binding("IsEditionMode") { Source = viewModel });
            PropertiesPanel = new PropertiesPanelViewModel<FrameLLC>(canvas, FrameSource);
            foreach (var control in controls ?? Enumerable.Empty<CanSnifferControlViewModel>())
            {
                DesignerItem item = DesignerCanvas.CreateItem(control);
                if (item != null)
                {
                    Prepare(item, control);
                    canvas.AddItem(item);
                }
            }
            canvas.ItemAdded += OnItemAdded;
            canvas.ItemDeleted += OnItemDeleted;
            DesignerCanvas = canvas;
        }

        /// <summary>
        /// The view is enabled while its view model is, which is while the dashboard is not edited.
        /// </summary>
        private void Prepare(DesignerItem item, CanSnifferControlViewModel control)
        {
            control.IsEnabled = !viewModel.IsEditionMode;
            var view = item.Content as FrameworkElement;
            if (view != null)
                view.SetBinding(IsEnabledProperty, new Binding("IsEnabled") { Source = control });
        }

        private static CanSnifferControlViewModel ControlOf(DesignerItem item)
        {
            var view = item == null ? null : item.Content as FrameworkElement;
            return view == null ? null : view.DataContext as CanSnifferControlViewModel;
        }

        /// <summary>
        /// A dropped (or undone, or redone) control joins the collection.
        /// </summary>
        private void OnItemAdded(object sender, DesignerItemEventArgs e)
        {
            CanSnifferControlViewModel control = ControlOf(e.DesignerItem);
            if (synchronizing || viewModel == null || control == null)
                return;
            Prepare(e.DesignerItem, control);
            synchronizing = true;
            try
            {
                if (viewModel.ControlsViewModelCollection == null)
                    viewModel.ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>();
                if (!controls.Contains(control))
                    controls.Add(control);
            }
            finally
            {
                synchronizing = false;
            }
        }

        /// <summary>
        /// A control deleted from the canvas (delete, cut, undo) leaves the collection.
        /// </summary>
        private void OnItemDeleted(object sender, DesignerItemEventArgs e)
        {
            CanSnifferControlViewModel control = ControlOf(e.DesignerItem);
            if (synchronizing || controls == null || control == null)
                return;
            synchronizing = true;
            try
            {
                controls.Remove(control);
            }
            finally
            {
                synchronizing = false;
            }
        }

        private void Palette_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(null);
            var element = e.OriginalSource as FrameworkElement;
            pressedType = element == null ? null : element.DataContext as Type;
        }

        /// <summary>
        /// Dragging a palette entry hands its view model type to the canvas.
        /// </summary>
        private void Palette_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (pressedType == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector moved = e.GetPosition(null) - dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            Type type = pressedType;
            pressedType = null;
            DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(DesignerCanvas.ViewModelTypeFormat, type), DragDropEffects.Copy);
        }
    }
}
