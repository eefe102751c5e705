/*
 * Stands for the outside dashboard library (DragAndDropLib): the property panel's editors. A
 * PropertyEditor is a control with a two-way Value that the panel binds to one view model
 * property. The colour editor picks a named colour; the count, font-size and format editors are
 * editable lists whose text is parsed into Value. The PropertyInspector counterparts are named
 * in attributes only.
 */
using System;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DragAndDrop
{
    /// <summary>
    /// Base of the property panel's editors: Value binds two-way by default.
    /// </summary>
    public class PropertyEditor : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object),
            typeof(PropertyEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PropertyEditor)d).OnValueChanged(e.NewValue)));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected virtual void OnValueChanged(object newValue)
        {
        }
    }

    /// <summary>
    /// Value is a SolidColorBrush of one of the named colours.
    /// </summary>
    public class ColorPropertyEditor : PropertyEditor
    {
        private readonly ComboBox combo = new ComboBox();
        private bool updating;

        public ColorPropertyEditor()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var color = (Color)property.GetValue(null, null);
                var row = new StackPanel { Orientation = Orientation.Horizontal };
                row.Children.Add(new Rectangle { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), Stroke = Brushes.Gray, Fill = new SolidColorBrush(color) });
                row.Children.Add(new TextBlock { Text = property.Name });
                combo.Items.Add(new ComboBoxItem { Content = row, Tag = color });
            }
            combo.SelectionChanged += (sender, e) =>
            {
                var item = combo.SelectedItem as ComboBoxItem;
                if (!updating && item != null)
                    Value = new SolidColorBrush((Color)item.Tag);
            };
            Content = combo;
        }

        protected override void OnValueChanged(object newValue)
        {
            var brush = newValue as SolidColorBrush;
            updating = true;
            combo.SelectedItem = brush == null ? null : combo.Items.Cast<ComboBoxItem>().FirstOrDefault(x => (Color)x.Tag == brush.Color);
            updating = false;
        }
    }

    /// <summary>
    /// An editable list: the text typed or picked is parsed into Value when it is picked, on Enter
    /// and when the editor loses focus; text that does not parse is replaced by the current Value.
    /// </summary>
    public abstract class TextListPropertyEditor : PropertyEditor
    {
        private readonly ComboBox combo = new ComboBox { IsEditable = true };
        private bool updating;

        protected TextListPropertyEditor(IEnumerable<string> items)
        {
            foreach (string item in items)
                combo.Items.Add(item);
            combo.SelectionChanged += (sender, e) =>
            {
                if (combo.SelectedItem is string)
                    Commit((string)combo.SelectedItem);
            };
            combo.KeyUp += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    Commit(combo.Text);
            };
            combo.LostKeyboardFocus += (sender, e) => Commit(combo.Text);
            Content = combo;
        }

        protected abstract bool TryParse(string text, out object value);

        protected override void OnValueChanged(object newValue)
        {
            updating = true;
            combo.Text = Convert.ToString(newValue, CultureInfo.CurrentCulture);
            updating = false;
        }

        private void Commit(string text)
        {
            if (updating)
                return;
            object value;
            if (TryParse(text, out value))
            {
                updating = true;
                Value = value;
                updating = false;
            }
            else
            {
                OnValueChanged(Value);
            }
        }

        protected static bool TryParseUInt(string text, uint minimum, out object value)
        {
            uint number;
            bool parsed = uint.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out number) && number >= minimum;
            value = number;
            return parsed;
        }
    }

    /// <summary>
    /// Value is a uint count (of scale lines).
    /// </summary>
    public class CountPropertyEditor : TextListPropertyEditor
    {
        public CountPropertyEditor()
            : base(Enumerable.Range(0, 21).Select(x => x.ToString(CultureInfo.CurrentCulture)))
        {
        }

        protected override bool TryParse(string text, out object value)
        {
            return TryParseUInt(text, 0, out value);
        }
    }

    /// <summary>
    /// Value is a uint font size, at least 1.
    /// </summary>
    public class FontSizePropertyEditor : TextListPropertyEditor
    {
        public FontSizePropertyEditor()
            : base(new[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 30, 36, 48, 60, 72 }.Select(x => x.ToString(CultureInfo.CurrentCulture)))
        {
        }

        protected override bool TryParse(string text, out object value)
        {
            return TryParseUInt(text, 1, out value);
        }
    }

    /// <summary>
    /// Value is a number format string such as "0.00" (two decimals); the empty string leaves the
    /// format to the parameter.
    /// </summary>
    public class ZerosFormatEditor : TextListPropertyEditor
    {
        public ZerosFormatEditor()
            : base(new[] { "", "0" }.Concat(Enumerable.Range(1, 6).Select(x => "0." + new string('0', x))))
        {
        }

        protected override bool TryParse(string text, out object value)
        {
            value = text ?? "";
            return true;
        }
    }

    /// <summary>
    /// The PropertyInspector counterparts: named in [Editor] attributes only; no property grid
    /// here builds them.
    /// </summary>
    public class ColorEditor : PropertyValueEditor
    {
    }

    public class CountEditor : PropertyValueEditor
    {
    }

    public class FontSizeEditor : PropertyValueEditor
    {
    }

    public class NoZerosEditor : PropertyValueEditor
    {
    }
}
