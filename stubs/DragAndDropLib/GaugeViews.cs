/*
 * Stands for the outside dashboard library (DragAndDropLib): the plain views of the dashboard
 * controls. Each view's DataContext is its gauge view model; the views bind by property name to
 * what the view model offers (Param.CurrentValue, Description, colours, FontSize, FormatString,
 * TextHeader, scale settings) and show it without any art.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DragAndDrop
{
    /// <summary>
    /// Turns [value, view model format, parameter format] into the shown text: the view model's
    /// format wins unless it is empty; a format holding "{0" is a composite format, any other a
    /// number format such as "0.00". No value gives an empty text.
    /// </summary>
    public class ValueTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object value = values.Length > 0 ? values[0] : null;
            string format = values.Length > 1 ? values[1] as string : null;
            if (string.IsNullOrEmpty(format) && values.Length > 2)
                format = values[2] as string;
            return Format(value == DependencyProperty.UnsetValue ? null : value, format);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static string Format(object value, string format)
        {
            if (value == null)
                return "";
            try
            {
                if (!string.IsNullOrEmpty(format))
                {
                    if (format.Contains("{0"))
                        return string.Format(CultureInfo.CurrentCulture, format, value);
                    if (value is IFormattable)
                        return ((IFormattable)value).ToString(format, CultureInfo.CurrentCulture);
                }
            }
            catch (FormatException)
            {
            }
            return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Shows a unit enum value by its Description attribute; the enum's zero value (no unit) shows
    /// nothing.
    /// </summary>
    public class UnitTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var unit = value as Enum;
            if (unit == null || System.Convert.ToInt64(unit, CultureInfo.InvariantCulture) == 0)
                return "";
            FieldInfo field = unit.GetType().GetField(unit.ToString());
            var description = field == null ? null : field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            return description != null ? description.Description : unit.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal static class ViewBindings
    {
        public static readonly ValueTextConverter ValueText = new ValueTextConverter();

        public static void Bind(this FrameworkElement element, DependencyProperty property, string path)
        {
            element.SetBinding(property, new Binding(path));
        }

        /// <summary>
        /// The parameter's current value formatted by the view model's FormatString, or by the
        /// parameter's StringFormat when that is empty.
        /// </summary>
        public static void BindValueText(this TextBlock text, string formatPath)
        {
            var binding = new MultiBinding { Converter = ValueText };
            binding.Bindings.Add(new Binding("Param.CurrentValue"));
            binding.Bindings.Add(new Binding(formatPath ?? "Param.StringFormat"));
            binding.Bindings.Add(new Binding("Param.StringFormat"));
            text.SetBinding(TextBlock.TextProperty, binding);
        }
    }

    /// <summary>
    /// A group frame: the header text (TextHeader, FontSize, FontColor) over a frame drawn in
    /// Foreground on Background.
    /// </summary>
    public class BorderBox : UserControl
    {
        public BorderBox()
        {
            var header = new TextBlock();
            header.Bind(TextBlock.TextProperty, "TextHeader");
            header.Bind(TextBlock.FontSizeProperty, "FontSize");
            header.Bind(TextBlock.ForegroundProperty, "FontColor");
            var frame = new GroupBox { Header = header, BorderThickness = new Thickness(2) };
            frame.Bind(Control.BorderBrushProperty, "Foreground");
            frame.Bind(Control.BackgroundProperty, "Background");
            Content = frame;
        }
    }

    /// <summary>
    /// A static text label: TextHeader in FontSize and FontColor on Background.
    /// </summary>
    public class LabelControl : UserControl
    {
        public LabelControl()
        {
            var text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            text.Bind(TextBlock.TextProperty, "TextHeader");
            text.Bind(TextBlock.FontSizeProperty, "FontSize");
            text.Bind(TextBlock.ForegroundProperty, "FontColor");
            var border = new Border { Child = text };
            border.Bind(Border.BackgroundProperty, "Background");
            Content = border;
        }
    }

    /// <summary>
    /// A status text: the Description and the parameter's current value, in Foreground on
    /// Background.
    /// </summary>
    public class TextControl : UserControl
    {
        public TextControl()
        {
            var description = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            description.Bind(TextBlock.TextProperty, "Description");
            description.Bind(TextBlock.ForegroundProperty, "Foreground");
            var value = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
            value.BindValueText(null);
            value.Bind(TextBlock.ForegroundProperty, "Foreground");
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(description);
            panel.Children.Add(value);
            var border = new Border { Child = panel, Padding = new Thickness(4) };
            border.Bind(Border.BackgroundProperty, "Background");
            Content = border;
        }
    }

    /// <summary>
    /// A digital display: the Description over the parameter's value (FormatString, FontSize,
    /// Foreground) and its unit, on Background.
    /// </summary>
    public class SimpleDisplayGaugeView : UserControl
    {
        public SimpleDisplayGaugeView()
        {
            var description = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            description.Bind(TextBlock.TextProperty, "Description");
            description.Bind(TextBlock.ForegroundProperty, "Foreground");
            var value = new TextBlock();
            value.BindValueText("FormatString");
            value.Bind(TextBlock.FontSizeProperty, "FontSize");
            value.Bind(TextBlock.ForegroundProperty, "Foreground");
            var unit = new TextBlock { Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Bottom };
            unit.SetBinding(TextBlock.TextProperty, new Binding("Param.Unit") { Converter = new UnitTextConverter() });
            unit.Bind(TextBlock.ForegroundProperty, "Foreground");
            var line = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            line.Children.Add(value);
            line.Children.Add(unit);
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(description);
            panel.Children.Add(line);
            var border = new Border { Child = panel, Padding = new Thickness(4) };
            border.Bind(Border.BackgroundProperty, "Background");
            Content = border;
        }
    }

    /// <summary>
    /// The input and request/answer gauges. Its look comes from a style of GaugeStyles:
    /// "valueInputStyle" (the default) or "reqReciveStyle".
    /// </summary>
    public class ValueInputGauge : UserControl
    {
        public ValueInputGauge()
        {
            Style = GaugeStyles.Find("valueInputStyle");
        }
    }

    /// <summary>
    /// An analogue gauge: a 270 degree scale from the parameter's range, or from LocalMin/LocalMax
    /// when UseLocalRange is set, with NumberOfScaleLines labelled marks, NumberOfMinorScaleLines
    /// marks between two of them, and a needle at the parameter's current value.
    /// </summary>
    public class ArcGauge : UserControl
    {
        public ArcGauge()
        {
            var dial = new Dial();
            dial.Bind(Dial.ValueProperty, "Param.CurrentValue");
            dial.Bind(Dial.ParamMinProperty, "Param.MinValue");
            dial.Bind(Dial.ParamMaxProperty, "Param.MaxValue");
            dial.Bind(Dial.ParamFormatProperty, "Param.StringFormat");
            dial.Bind(Dial.LocalMinProperty, "LocalMin");
            dial.Bind(Dial.LocalMaxProperty, "LocalMax");
            dial.Bind(Dial.UseLocalRangeProperty, "UseLocalRange");
            dial.Bind(Dial.ScaleLinesProperty, "NumberOfScaleLines");
            dial.Bind(Dial.MinorScaleLinesProperty, "NumberOfMinorScaleLines");
            dial.Bind(Dial.FormatProperty, "FormatString");
            dial.Bind(Dial.DescriptionProperty, "Description");
            dial.Bind(Dial.LineBrushProperty, "Foreground");
            dial.Bind(Dial.FillProperty, "Background");
            dial.Bind(Dial.FontBrushProperty, "FontColor");
            Content = dial;
        }
    }

    internal class Dial : FrameworkElement
    {
        private const double StartAngle = 225, Sweep = 270;

        public static readonly DependencyProperty ValueProperty = Register("Value", typeof(object), null);
        public static readonly DependencyProperty ParamMinProperty = Register("ParamMin", typeof(double), 0d);
        public static readonly DependencyProperty ParamMaxProperty = Register("ParamMax", typeof(double), 1d);
        public static readonly DependencyProperty LocalMinProperty = Register("LocalMin", typeof(double), 0d);
        public static readonly DependencyProperty LocalMaxProperty = Register("LocalMax", typeof(double), 1d);
        public static readonly DependencyProperty UseLocalRangeProperty = Register("UseLocalRange", typeof(bool), false);
        public static readonly DependencyProperty ScaleLinesProperty = Register("ScaleLines", typeof(uint), 7u);
        public static readonly DependencyProperty MinorScaleLinesProperty = Register("MinorScaleLines", typeof(uint), 0u);
        public static readonly DependencyProperty FormatProperty = Register("Format", typeof(string), "");
        public static readonly DependencyProperty ParamFormatProperty = Register("ParamFormat", typeof(string), "");
        public static readonly DependencyProperty DescriptionProperty = Register("Description", typeof(string), "");
        public static readonly DependencyProperty LineBrushProperty = Register("LineBrush", typeof(Brush), Brushes.Black);
        public static readonly DependencyProperty FillProperty = Register("Fill", typeof(Brush), null);
        public static readonly DependencyProperty FontBrushProperty = Register("FontBrush", typeof(Brush), Brushes.Black);

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(Dial), new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        private T Get<T>(DependencyProperty property)
        {
            return (T)GetValue(property);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 2;
            if (radius <= 0)
                return;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            bool local = Get<bool>(UseLocalRangeProperty);
            double min = local ? Get<double>(LocalMinProperty) : Get<double>(ParamMinProperty);
            double max = local ? Get<double>(LocalMaxProperty) : Get<double>(ParamMaxProperty);
            string format = Get<string>(FormatProperty);
            if (string.IsNullOrEmpty(format))
                format = Get<string>(ParamFormatProperty);
            var line = new Pen(Get<Brush>(LineBrushProperty), Math.Max(1, radius / 60));
            Brush fontBrush = Get<Brush>(FontBrushProperty);
            double fontSize = Math.Max(6, radius / 8);

            dc.DrawEllipse(Get<Brush>(FillProperty), line, center, radius, radius);
            int majors = (int)Math.Max(2, Get<uint>(ScaleLinesProperty));
            int minors = (int)Get<uint>(MinorScaleLinesProperty);
            int steps = (majors - 1) * (minors + 1);
            for (int i = 0; i <= steps; i++)
            {
                bool major = i % (minors + 1) == 0;
                double fraction = (double)i / steps;
                dc.DrawLine(line, At(center, radius * (major ? 0.8 : 0.88), fraction), At(center, radius * 0.95, fraction));
                if (major)
                    DrawText(dc, ValueTextConverter.Format(min + (max - min) * fraction, string.IsNullOrEmpty(format) ? "0.##" : format), At(center, radius * 0.65, fraction), fontSize, fontBrush);
            }

            DrawText(dc, Get<string>(DescriptionProperty), new Point(center.X, center.Y - radius * 0.3), fontSize, fontBrush);
            object value = GetValue(ValueProperty);
            DrawText(dc, ValueTextConverter.Format(value, format), new Point(center.X, center.Y + radius * 0.45), fontSize * 1.4, fontBrush);
            double number;
            if (value != null && max != min && TryNumber(value, out number))
            {
                double fraction = Math.Max(-0.02, Math.Min(1.02, (number - min) / (max - min)));
                dc.DrawLine(new Pen(line.Brush, line.Thickness * 3), center, At(center, radius * 0.78, fraction));
            }
            dc.DrawEllipse(line.Brush, null, center, radius / 15, radius / 15);
        }

        private static bool TryNumber(object value, out double number)
        {
            try
            {
                number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                return !double.IsNaN(number);
            }
            catch (Exception)
            {
                number = 0;
                return false;
            }
        }

        /// <summary>
        /// The point at the given distance from the centre for a fraction of the scale: 0 lies
        /// bottom left, 1 bottom right, clockwise over the top.
        /// </summary>
        private static Point At(Point center, double distance, double fraction)
        {
            double angle = (StartAngle - Sweep * fraction) * Math.PI / 180;
            return new Point(center.X + distance * Math.Cos(angle), center.Y - distance * Math.Sin(angle));
        }

        private void DrawText(DrawingContext dc, string text, Point middle, double size, Brush brush)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"),
                size, brush ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(formatted, new Point(middle.X - formatted.Width / 2, middle.Y - formatted.Height / 2));
        }
    }
}
