/*
 * Writes dashboard control view models to XML and rebuilds them from it. Each control becomes a
 * wrapper element holding the serializer's output for the view model under controlViewModel,
 * followed by a parameters element. The parameters element stores Parameter values by numeric id.
 * On reading, each id is resolved through ParameterIdManager and set back on the property with the
 * same name. The static WriteControls and ReadControlsDirectlyFromNode add no enclosing element,
 * so other savers can embed them, while the instance methods wrap them in an element named by
 * nodeName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MPProject.MPXMLLibrary;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Reflection;
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class DashboardControlsXMlSaver : IExtendedXmlSerializable, IXmlSerializable
    {
        /// <summary>
        /// Default names: ViewModelNode wraps one control, ParametersNode holds its parameter ids,
        /// and TypeAttribute carries the concrete class of a list-valued property.
        /// </summary>
        public static readonly string ViewModelNode = "ViewModelNode";
        public static readonly string ParametersNode = "Parameters";
        public static readonly string TypeAttribute = "Type";

        /// <summary>
        /// Name of the element WriteXml opens and ReadXml looks for among the children of the node
        /// it is given.
        /// </summary>
        string nodeName;

        /// <summary>
        /// Holds the controls to write, or those read by the last ReadXml that found its element;
        /// ReadXml leaves it unchanged when the element is missing.
        /// </summary>
        public IEnumerable<CanSnifferControlViewModel> Controls { get; set; }

        public DashboardControlsXMlSaver(string nodeName)
        {
            this.nodeName = nodeName;
        }

        /// <summary>
        /// Wczytuje kontrolki bezpośrednio z dzieci podanego XmlNode
        /// </summary>
        /// <param name="myXmlNode"></param>
        /// <returns></returns>
        public static IEnumerable<CanSnifferControlViewModel> ReadControlsDirectlyFromNode(XmlNode myXmlNode)
        {
            return ReadControlsDirectlyFromNode(myXmlNode, ParametersNode, TypeAttribute);
        }

        /// <summary>
        /// Each child of myXmlNode is one control, whatever its element name. Children without a
        /// controlViewModel child, or whose content the serializer does not turn into a
        /// CanSnifferControlViewModel, are skipped. A control without a parameters element is still
        /// returned with whatever the serializer restored.
        /// </summary>
        public static IEnumerable<CanSnifferControlViewModel> ReadControlsDirectlyFromNode(XmlNode myXmlNode, string parametersNodeName, string typeAttributeName)
        {
            XMLObjectSerializer serializer = new XMLObjectSerializer();

            List<CanSnifferControlViewModel> controls = new List<CanSnifferControlViewModel>();

            foreach (XmlNode node in myXmlNode.ChildNodes)
            {
                XmlNode controlViewModel = node["controlViewModel"];

                if (controlViewModel != null)
                {
                    // The view model is restored first and the parameter properties are applied
                    // afterwards, so ids under the parameters element override Parameter values
                    // the serializer set.
                    CanSnifferControlViewModel viewModel = serializer.Read(controlViewModel) as CanSnifferControlViewModel;

                    if (viewModel != null)
                    {
                        PropertyInfo[] props = viewModel.GetType().GetProperties();

                        XmlNode parameters = node[parametersNodeName];

                        if (parameters != null)
                        {
                            foreach (XmlNode parameterNode in parameters.ChildNodes)
                            {
                                // Elements are matched to public properties by exact,
                                // case-sensitive name; unmatched elements and indexers are
                                // ignored.
                                PropertyInfo prop = props.FirstOrDefault(x => x.Name == parameterNode.Name);

                                if (prop != null && prop.GetIndexParameters().Count() == 0)
                                {
                                    if (prop.PropertyType == typeof(Parameter))
                                    {
                                        if (prop.CanWrite)
                                        {
                                            ulong id;

                                            // NumberStyles.Any with the invariant culture accepts
                                            // surrounding whitespace, so " 42 " parses to 42; text
                                            // such as "abc" or "-1" fails and leaves the property
                                            // as it was.
                                            if (parameterNode.InnerText != null && ulong.TryParse(parameterNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out id))
                                            {
                                                Parameter parameter;

                                                // The "0" written for a null parameter is looked up
                                                // like any other id; the property is set only when
                                                // the manager holds that id.
                                                if (ParameterIdManager.Instance.Parameters.TryGetValue(id, out parameter))
                                                {
                                                    prop.SetValue(viewModel, parameter, null);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ids are collected before writability is checked so both
                                        // branches share them; ids that fail to parse or are not
                                        // in the manager are dropped, so the list can come back
                                        // shorter.
                                        List<Parameter> parameterList = new List<Parameter>();

                                        foreach (XmlNode idNode in parameterNode.ChildNodes)
                                        {
                                            ulong id;

                                            if (idNode.InnerText != null && ulong.TryParse(idNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out id))
                                            {
                                                Parameter parameter;

                                                if (ParameterIdManager.Instance.Parameters.TryGetValue(id, out parameter))
                                                    parameterList.Add(parameter);
                                            }
                                        }

                                        if (prop.CanWrite)
                                        {
                                            XmlAttribute att = parameterNode.Attributes[typeAttributeName];

                                            if (att != null)
                                            {
                                                IList<Parameter> recreatedList;

                                                try
                                                {
                                                    // The type is used only if it resolves, implements
                                                    // IList<Parameter> and is assignable to the
                                                    // property; otherwise, or if resolving or creating
                                                    // it throws, continue moves to the next parameter
                                                    // element and the property is left untouched.
                                                    Type listType = Type.GetType(att.Value);

                                                    if (listType == null
                                                        || !typeof(IList<Parameter>).IsAssignableFrom(listType)
                                                        || !prop.PropertyType.IsAssignableFrom(listType))
                                                    {
                                                        continue;
                                                    }

                                                    recreatedList = Activator.CreateInstance(listType) as IList<Parameter>;
                                                }
                                                catch
                                                {
                                                    continue;
                                                }


                                                if (recreatedList != null)
                                                {
                                                    foreach (Parameter p in parameterList)
                                                    {
                                                        recreatedList.Add(p);
                                                    }

                                                    try
                                                    {
                                                        prop.SetValue(viewModel, recreatedList, null);    
                                                    }
                                                    catch (Exception)
                                                    {
                                                        
                                                    }
                                                    
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (prop.CanRead)
                                            {
                                                // A read-only list property is filled in place: ids
                                                // are appended after anything the list already
                                                // holds, and a null getter result restores nothing.
                                                IList<Parameter> recreatedList = prop.GetValue(viewModel, null) as IList<Parameter>;
                                                if (recreatedList != null)
                                                {
                                                    foreach (Parameter p in parameterList)
                                                    {
                                                        recreatedList.Add(p);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        controls.Add(viewModel);
                    }
                }
            }

            return controls;
        }

        /// <summary>
        /// Zapisuje kontrolki do podanego writera - kontrolki nie są opakowywane w aujaki element
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="controls"></param>
        public static void WriteControls(XmlWriter writer, IEnumerable<CanSnifferControlViewModel> controls)
        {
            WriteControls(writer, controls, ViewModelNode, ParametersNode, TypeAttribute);
        }

        /// <summary>
        /// Writes one viewModelNode element per non-null control at the writer's current position;
        /// a null sequence writes nothing. The names passed here must match those given to
        /// ReadControlsDirectlyFromNode.
        /// </summary>
        public static void WriteControls(XmlWriter writer, IEnumerable<CanSnifferControlViewModel> controls, string viewModelNode, string parametersNodeName, string typeAttributeName)
        {
            if (controls != null)
            {
                XMLObjectSerializer serializer = new XMLObjectSerializer();
                foreach (CanSnifferControlViewModel item in controls)
                {
                    if (item != null)
                    {
                        writer.WriteStartElement(viewModelNode);
                        // The element name controlViewModel is fixed and is the one
                        // ReadControlsDirectlyFromNode looks for, so both sides must change
                        // together.
                        serializer.Save(writer, item, "controlViewModel", null, new string[] { "Inverse" });

                        // A property Speed holding a parameter with id 17 is written as
                        // <Speed>17</Speed>; a null value is written as "0".
                        PropertyInfo[] parameters = (from x in item.GetType().GetProperties()
                                                     where x.PropertyType == typeof(Parameter) && x.CanRead
                                                     select x).ToArray();

                        writer.WriteStartElement(parametersNodeName);

                        foreach (var prop in parameters)
                        {
                            Parameter par = prop.GetValue(item, null) as Parameter;
                            writer.WriteElementString(prop.Name, par == null ? "0" : par.id.ToString(CultureInfo.InvariantCulture));
                        }

                        // Every readable non-indexed property is checked, but only those whose
                        // current value is an IList<Parameter> are written, so the Parameter
                        // properties above are not written twice.
                        PropertyInfo[] listProperties = (from x in item.GetType().GetProperties()
                                                         where x.CanRead && x.GetIndexParameters().Count() == 0
                                                         select x).ToArray();

                        foreach (var prop in listProperties)
                        {
                            IList<Parameter> list = prop.GetValue(item, null) as IList<Parameter>;

                            if (list != null)
                            {
                                writer.WriteStartElement(prop.Name);

                                // The runtime type name followed by its assembly's display name,
                                // the "Type, Assembly" form Type.GetType accepts, lets the reader
                                // recreate the same list class.
                                writer.WriteAttributeString(typeAttributeName, list.GetType().ToString() + ", " + list.GetType().Assembly);

                                foreach (Parameter par in list)
                                {
                                    writer.WriteElementString("Parameter", par == null ? "0" : par.id.ToString(CultureInfo.InvariantCulture));
                                }

                                writer.WriteEndElement();
                            }
                        }

                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                }
            }
        }

        #region IExtendedXmlSerializable Members

        /// <summary>
        /// Expects the node that contains the nodeName element, which matches the layout WriteXml
        /// produces.
        /// </summary>
        public void ReadXml(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                XmlNode specificXMLNode = xmlNode[nodeName];

                if (specificXMLNode != null)
                {
                    Controls = ReadControlsDirectlyFromNode(specificXMLNode);
                }
            }
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null Controls writes an empty nodeName element.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            WriteControls(writer, Controls);
            writer.WriteEndElement();
        }

        #endregion
    }
}
