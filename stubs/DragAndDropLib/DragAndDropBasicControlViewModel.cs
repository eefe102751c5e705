/*
 * Stands for the outside dashboard library (DragAndDropLib): the base view model of a dashboard
 * control. It holds the control's size and its place on the canvas, raises PropertyChanged, copies
 * size and place in the copy constructor, names its view through its DragAndDropView attribute, and
 * writes its plain properties as an XElement.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DragAndDrop
{
    public abstract class DragAndDropBasicControlViewModel : INotifyPropertyChanged
    {
        private double width;
        private double height;
        private bool propChange;
        private double left;
        private double top;

        protected DragAndDropBasicControlViewModel()
        {
        }

        /// <summary>
        /// Copies size and place; the derived constructors copy their own properties.
        /// </summary>
        protected DragAndDropBasicControlViewModel(DragAndDropBasicControlViewModel source)
        {
            Width = source.Width;
            Height = source.Height;
            left = source.left;
            top = source.top;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual double Width
        {
            get { return width; }
            set { width = value; OnPropertyChanged("Width"); }
        }

        public virtual double Height
        {
            get { return height; }
            set { height = value; OnPropertyChanged("Height"); }
        }

        /// <summary>
        /// True when the control keeps its proportions on a resize.
        /// </summary>
        public virtual bool PropChange
        {
            get { return propChange; }
            set { propChange = value; }
        }

        /// <summary>
        /// Distance of the control from the canvas's left edge.
        /// </summary>
        public double Left
        {
            get { return left; }
            set
            {
                if (left != value)
                {
                    left = value;
                    OnPropertyChanged("Left");
                }
            }
        }

        /// <summary>
        /// Distance of the control from the canvas's top edge.
        /// </summary>
        public double Top
        {
            get { return top; }
            set
            {
                if (top != value)
                {
                    top = value;
                    OnPropertyChanged("Top");
                }
            }
        }

        public abstract DragAndDropBasicControlViewModel CopyModel(DragAndDropBasicControlViewModel model);

        /// <summary>
        /// The control type named by the class's DragAndDropView attribute, or null without one.
        /// </summary>
        public virtual Type GetView()
        {
            var attribute = GetType().GetCustomAttribute<DragAndDropViewAttribute>(true);
            return attribute == null ? null : attribute.View;
        }

        /// <summary>
        /// Writes every public read-write property whose type converts to and from text, except
        /// those marked XmlIgnore, as a child element named after the property.
        /// </summary>
        public XElement ParseToXElement()
        {
            var element = new XElement(GetType().Name);
            foreach (var property in GetType().GetProperties())
            {
                TypeConverter converter = TextConverter(property);
                object value = converter == null ? null : property.GetValue(this, null);
                if (value != null)
                {
                    element.Add(new XElement(property.Name, converter.ConvertToString(null, CultureInfo.InvariantCulture, value)));
                }
            }
            return element;
        }

        /// <summary>
        /// Reads a control back from its XElement; the program's controls override it.
        /// </summary>
        public virtual bool InitializeFormXElement(XElement element)
        {
            return true;
        }

        private static TypeConverter TextConverter(PropertyInfo property)
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0
                || property.IsDefined(typeof(XmlIgnoreAttribute), true))
                return null;
            TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)) ? converter : null;
        }
    }
}
