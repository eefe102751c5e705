/*
 * The dashboard's design surface. Its children are DesignerItems. While IsEditable is true a click
 * selects an item (Ctrl adds or removes it, a click on the empty canvas clears the selection),
 * dragging moves the selected items, and a drop from the palette adds an item; each move and
 * drop is recorded in UndoRedo. Any item added to or removed from Children raises ItemAdded or
 * ItemDeleted. While IsEditable is false, clicks go to the controls themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DragAndDrop;

namespace CanSnifferWPF
{
    public class DesignerCanvas : Canvas
    {
        /// <summary>
        /// Drop format of a palette entry: the view model Type of a dashboard control.
        /// </summary>
        public const string ViewModelTypeFormat = "DRAGANDDROP_VIEWMODEL_TYPE";

        /// <summary>
        /// Drop format of the older palette: a control saved as XAML text.
        /// </summary>
        public const string XamlFormat = "DATA_OBJECT";

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool),
            typeof(DesignerCanvas), new FrameworkPropertyMetadata(true));

        private Point dragStart;
        private Dictionary<DesignerItem, Point> dragged;

        public DesignerCanvas()
        {
            Background = Brushes.Transparent;
            AllowDrop = true;
            UndoRedo = new UndoRedo { Container = this };
        }

        public event EventHandler<DesignerItemEventArgs> ItemAdded;

        public event EventHandler<DesignerItemEventArgs> ItemDeleted;

        public UndoRedo UndoRedo { get; private set; }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public IEnumerable<DesignerItem> SelectedItems
        {
            get { return Children.OfType<DesignerItem>().Where(x => x.IsSelected).ToList(); }
        }

        /// <summary>
        /// An item showing the view the model's DragAndDropView attribute names (else GetView()),
        /// with the attribute's style, sized and placed by the model.
        /// </summary>
        public static DesignerItem CreateItem(DragAndDropBasicControlViewModel viewModel)
        {
            var attribute = viewModel.GetType().GetCustomAttributes(typeof(DragAndDropViewAttribute), true).FirstOrDefault() as DragAndDropViewAttribute;
            Type viewType = attribute != null && attribute.View != null ? attribute.View : viewModel.GetView();
            var view = viewType == null ? null : Activator.CreateInstance(viewType) as FrameworkElement;
            if (view == null)
                return null;
            view.DataContext = viewModel;
            if (attribute != null && !string.IsNullOrEmpty(attribute.Style))
            {
                var style = view.TryFindResource(attribute.Style) as Style ?? GaugeStyles.Find(attribute.Style);
                if (style != null)
                    view.Style = style;
            }
            var item = new DesignerItem { Content = view };
            item.SetBinding(WidthProperty, new Binding("Width") { Source = viewModel });
            item.SetBinding(HeightProperty, new Binding("Height") { Source = viewModel });
            item.SetBinding(LeftProperty, new Binding("Left") { Source = viewModel, Mode = BindingMode.TwoWay });
            item.SetBinding(TopProperty, new Binding("Top") { Source = viewModel, Mode = BindingMode.TwoWay });
            return item;
        }

        public void AddItem(DesignerItem item)
        {
            Children.Add(item);
        }

        public void DeleteItem(DesignerItem item)
        {
            item.IsSelected = false;
            Children.Remove(item);
        }

        public void SetItemPosition(DesignerItem item, double left, double top)
        {
            SetLeft(item, left);
            SetTop(item, top);
        }

        public void DeselectAll()
        {
            foreach (DesignerItem item in Children.OfType<DesignerItem>())
                item.IsSelected = false;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualRemoved is DesignerItem)
                ItemDeleted?.Invoke(this, new DesignerItemEventArgs((DesignerItem)visualRemoved));
            if (visualAdded is DesignerItem)
                ItemAdded?.Invoke(this, new DesignerItemEventArgs((DesignerItem)visualAdded));
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (!IsEditable)
                return;
            DesignerItem item = ItemOf(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                if (e.OriginalSource == this)
                    DeselectAll();
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                item.IsSelected = !item.IsSelected;
            }
            else if (!item.IsSelected)
            {
                DeselectAll();
                item.IsSelected = true;
            }
            if (item.IsSelected)
            {
                dragStart = e.GetPosition(this);
                dragged = SelectedItems.ToDictionary(x => x, x => new Point(Position(GetLeft(x)), Position(GetTop(x))));
                CaptureMouse();
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragged != null && IsMouseCaptured)
            {
                Vector offset = e.GetPosition(this) - dragStart;
                foreach (var pair in dragged)
                    SetItemPosition(pair.Key, Math.Max(0, pair.Value.X + offset.X), Math.Max(0, pair.Value.Y + offset.Y));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            EndMove();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            EndMove();
        }

        /// <summary>
        /// Records the finished move, with each item's place before it, as one undo step.
        /// </summary>
        private void EndMove()
        {
            var moved = dragged;
            dragged = null;
            if (moved == null)
                return;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            var states = moved.Where(x => Position(GetLeft(x.Key)) != x.Value.X || Position(GetTop(x.Key)) != x.Value.Y)
                .Select(x => UndoRedo.CreateObject(x.Key, ActionType.Move, x.Value.X, x.Value.Y)).ToList();
            if (states.Count > 0)
                UndoRedo.InsertToUndoRedo(states);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            bool accepted = IsEditable && (e.Data.GetDataPresent(ViewModelTypeFormat) || e.Data.GetDataPresent(XamlFormat));
            e.Effects = accepted ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Adds the dropped control where it was dropped, selected, as one undo step.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (!IsEditable)
                return;
            DesignerItem item = null;
            var type = e.Data.GetData(ViewModelTypeFormat) as Type;
            if (type != null && typeof(DragAndDropBasicControlViewModel).IsAssignableFrom(type) && !type.IsAbstract)
            {
                item = CreateItem((DragAndDropBasicControlViewModel)Activator.CreateInstance(type));
            }
            else if (e.Data.GetData(XamlFormat) is string)
            {
                // The text names the control's type but holds no bindings (XamlWriter writes their
                // current values), so a new control of that type, bound as its XAML says, is added.
                var content = XamlReader.Parse((string)e.Data.GetData(XamlFormat)) as FrameworkElement;
                if (content != null)
                    item = new DesignerItem { Content = (FrameworkElement)Activator.CreateInstance(content.GetType()) };
            }
            if (item == null)
                return;
            Point place = e.GetPosition(this);
            SetItemPosition(item, place.X, place.Y);
            AddItem(item);
            DeselectAll();
            item.IsSelected = true;
            UndoRedo.InsertToUndoRedo(new List<ChangeObjectState> { UndoRedo.CreateObject(item, ActionType.Insert) });
            e.Handled = true;
        }

        /// <summary>
        /// The item of this canvas that holds the element, or null.
        /// </summary>
        private DesignerItem ItemOf(DependencyObject element)
        {
            while (element != null && element != this)
            {
                var item = element as DesignerItem;
                if (item != null && item.Parent == this)
                    return item;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        private static double Position(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }
    }
}
