/*
 * Stand-in for the outside XML configuration library's object serializer: writes an object as an
 * element that names its type and holds one child element per public read/write property, and
 * reads such an element back into a new object. Values with a text converter (numbers, strings,
 * enums, colours and brushes...) are written as invariant text; other objects are nested the same
 * way. Properties marked [XmlIgnore], indexers and collections are left out.
 */
namespace OblaLia.XMLLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;

    public class XMLObjectSerializer
    {
        /// <summary>
        /// Writes obj as &lt;elementName Type="..."&gt; with its properties. When propertyNames is
        /// given only those properties are written; excludedPropertyNames are never written.
        /// </summary>
        public void Save(XmlWriter writer, object obj, string elementName, string[] propertyNames, string[] excludedPropertyNames = null)
        {
            if (obj == null)
                return;
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(ObjectXml.TypeAttribute, ObjectXml.TypeName(obj.GetType()));
            ObjectXml.WriteProperties(writer, obj, propertyNames, excludedPropertyNames, new List<object>());
            writer.WriteEndElement();
        }

        /// <summary>Reads a new object from an element written by Save; null when that fails.</summary>
        public object Read(XmlNode node)
        {
            return Read(node, null);
        }

        /// <summary>
        /// Reads a new object from an element written by Save. The object is made with a
        /// constructor that takes creationArguments when there is one, else with the parameterless
        /// one. Null when the type is unknown or cannot be made.
        /// </summary>
        public object Read(XmlNode node, object[] creationArguments)
        {
            if (node == null)
                return null;
            Type type = ObjectXml.ReadType(node);
            object obj = type == null ? null : ObjectXml.Create(type, creationArguments);
            if (obj != null)
                ObjectXml.ReadProperties(node, obj);
            return obj;
        }
    }

    /// <summary>The property-by-property format shared by XMLObjectSerializer and XmlPropertiesSerializer.</summary>
    internal static class ObjectXml
    {
        public static readonly string TypeAttribute = "Type";

        public static string TypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public static Type ReadType(XmlNode node)
        {
            var attribute = node.Attributes == null ? null : node.Attributes[TypeAttribute];
            if (attribute == null)
                return null;
            try
            {
                return Type.GetType(attribute.Value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static object Create(Type type, object[] creationArguments)
        {
            try
            {
                if (creationArguments != null && creationArguments.Length > 0)
                {
                    try
                    {
                        return Activator.CreateInstance(type, creationArguments);
                    }
                    catch (MissingMethodException)
                    {
                    }
                }
                return Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Public instance properties with a public getter and setter, no index and no [XmlIgnore]; one per name.</summary>
        public static IEnumerable<PropertyInfo> SavedProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0
                    && !Attribute.IsDefined(p, typeof(XmlIgnoreAttribute), true))
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());
        }

        public static void WriteProperties(XmlWriter writer, object obj, string[] propertyNames, string[] excludedPropertyNames, List<object> path)
        {
            path.Add(obj);
            foreach (var property in SavedProperties(obj.GetType()))
            {
                if ((propertyNames != null && !propertyNames.Contains(property.Name))
                    || (excludedPropertyNames != null && excludedPropertyNames.Contains(property.Name)))
                    continue;
                object value;
                try
                {
                    value = property.GetValue(obj, null);
                }
                catch (Exception)
                {
                    continue;
                }
                if (value == null || path.Any(x => ReferenceEquals(x, value)))
                    continue;

                TypeConverter converter = TextConverter(property.PropertyType);
                if (converter != null)
                {
                    string text;
                    try
                    {
                        text = converter.ConvertToInvariantString(value);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    writer.WriteElementString(property.Name, text);
                }
                else if (!(value is IEnumerable) && !value.GetType().IsValueType && value.GetType().GetConstructor(Type.EmptyTypes) != null)
                {
                    writer.WriteStartElement(property.Name);
                    writer.WriteAttributeString(TypeAttribute, TypeName(value.GetType()));
                    WriteProperties(writer, value, null, null, path);
                    writer.WriteEndElement();
                }
            }
            path.RemoveAt(path.Count - 1);
        }

        /// <summary>Sets each property named by a child element of node on target; a value that fails is skipped.</summary>
        public static void ReadProperties(XmlNode node, object target)
        {
            var properties = SavedProperties(target.GetType()).ToDictionary(p => p.Name);
            foreach (XmlNode child in node.ChildNodes)
            {
                PropertyInfo property;
                if (child.NodeType != XmlNodeType.Element || !properties.TryGetValue(child.Name, out property))
                    continue;
                try
                {
                    Type nestedType = ReadType(child);
                    if (nestedType != null)
                    {
                        if (!property.PropertyType.IsAssignableFrom(nestedType))
                            continue;
                        object nested = Create(nestedType, null);
                        if (nested == null)
                            continue;
                        ReadProperties(child, nested);
                        property.SetValue(target, nested, null);
                    }
                    else
                    {
                        TypeConverter converter = TextConverter(property.PropertyType);
                        if (converter != null)
                            property.SetValue(target, converter.ConvertFromInvariantString(child.InnerText), null);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static TypeConverter TextConverter(Type type)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter == null || converter.GetType() == typeof(TypeConverter) || converter is ReferenceConverter
                || !converter.CanConvertTo(typeof(string)) || !converter.CanConvertFrom(typeof(string)))
                return null;
            return converter;
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }
    }
}
