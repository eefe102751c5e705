/*
 * One control on the dashboard canvas: it holds the control's view as Content and shows a dashed
 * frame while IsSelected is true. DesignerCanvas selects and moves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CanSnifferWPF
{
    public class DesignerItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool),
            typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        private static ControlTemplate template;

        public DesignerItem()
        {
            Template = template ?? (template = CreateTemplate());
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The content with a frame over it that is visible only while the item is selected.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var frame = new FrameworkElementFactory(typeof(Rectangle), "frame");
            frame.SetValue(Shape.StrokeProperty, Brushes.DodgerBlue);
            frame.SetValue(Shape.StrokeThicknessProperty, 1.5);
            frame.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection { 4, 2 });
            frame.SetValue(UIElement.IsHitTestVisibleProperty, false);
            frame.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            grid.AppendChild(frame);
            var result = new ControlTemplate(typeof(DesignerItem)) { VisualTree = grid };
            var selected = new Trigger { Property = IsSelectedProperty, Value = true };
            selected.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, "frame"));
            result.Triggers.Add(selected);
            result.Seal();
            return result;
        }
    }
}
