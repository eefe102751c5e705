/*
 * Converters of the dashboard panel (DashBoardUserControl): the palette label of a dashboard
 * control, the rows of the properties panel for the selected control, and an empty text as no
 * command argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DragAndDrop;

namespace CanSnifferWPF
{
    /// <summary>
    /// A control view model type (or a view model) to the Name of its DragAndDropView attribute,
    /// the class name when the attribute has none.
    /// </summary>
    public class DragAndDropViewNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Type type = value as Type ?? (value == null ? null : value.GetType());
            if (type == null)
                return null;
            var attribute = type.GetCustomAttributes(typeof(DragAndDropViewAttribute), true).FirstOrDefault() as DragAndDropViewAttribute;
            return attribute != null && !string.IsNullOrEmpty(attribute.Name) ? attribute.Name : type.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An empty text to null, so a command that takes a name stays disabled while no name is typed.
    /// </summary>
    public class EmptyTextToNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? null : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// One row of the properties panel: the property's display name and category, and the editor
    /// bound two-way to the property.
    /// </summary>
    public class DashboardPropertyRow
    {
        public DashboardPropertyRow(string name, string category, FrameworkElement editor)
        {
            Name = name;
            Category = category;
            Editor = editor;
        }

        public string Name { get; private set; }

        public string Category { get; private set; }

        public FrameworkElement Editor { get; private set; }
    }

    /// <summary>
    /// A control view model to the rows of its [UserEditable] properties, grouped by category.
    /// A property's editor is the PropertyEditor its PropertyEditor attribute names, else a check
    /// box for a bool and a text box (written on Enter and on focus loss) for anything else.
    /// </summary>
    public class UserEditablePropertiesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            var rows = new List<DashboardPropertyRow>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
            {
                if (property.Attributes.OfType<UserEditableAttribute>().Any())
                    rows.Add(new DashboardPropertyRow(property.DisplayName, property.Category, CreateEditor(value, property)));
            }
            var view = new ListCollectionView(rows);
            view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            return view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static FrameworkElement CreateEditor(object source, PropertyDescriptor property)
        {
            var binding = new Binding(property.Name) { Source = source, Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            var editorAttribute = property.Attributes.OfType<PropertyEditorAttribute>().FirstOrDefault();
            if (editorAttribute != null && typeof(PropertyEditor).IsAssignableFrom(editorAttribute.EditorType))
            {
                var editor = (PropertyEditor)Activator.CreateInstance(editorAttribute.EditorType);
                editor.SetBinding(PropertyEditor.ValueProperty, binding);
                return editor;
            }
            if (property.PropertyType == typeof(bool))
            {
                var checkBox = new CheckBox();
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
                return checkBox;
            }
            var textBox = new TextBox { IsReadOnly = property.IsReadOnly };
            textBox.SetBinding(TextBox.TextProperty, binding);
            textBox.KeyUp += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            };
            return textBox;
        }
    }
}
