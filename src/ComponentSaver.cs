/*
 * Saves a tree of Component objects to XML and rebuilds it. Each node is wrapped in a Composite or
 * Leaf element whose Type attribute names the runtime type and whose first child is that object
 * serialized by XmlSerializer. WriteXmlComponent and TryReadComponentFromXml walk the tree in the
 * same layout, so changing one needs the matching change in the other. Pluggable
 * IAdditionalComponentSavingModule instances add data beside a leaf's serialized element, and get
 * a Read call for every rebuilt composite or leaf. The two modules here re-register identifiers:
 * composites go through CompositeIdManager, and leaf parameters with their formula settings go
 * through ParameterIdManager.
 */
using Calmelia.CanSnifferFormula;
using OblaLia.XMLLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CanSnifferWPF
{
    /// <summary>
    /// Wraps one root component under an element named by nodeName so it can sit inside a larger
    /// XML document. The Component setter raises PropertyChanged so a bound view sees a freshly
    /// loaded tree.
    /// </summary>
    public class ComponentSaver : IExtendedXmlSerializable, IXmlSerializable, INotifyPropertyChanged
    {
        private Component component;
        /// <summary>
        /// Element and attribute names are shared by writing and reading, so renaming one stops
        /// files already saved from loading.
        /// </summary>
        private static readonly String CompositeElement = "Composite";
        private static readonly String LeafElement = "Leaf";
        private static readonly String TypeAttribute = "Type";
        private String nodeName;
        public Component Component
        {
            get
            {
                return component;
            }
            set
            {
                component = value;
                NotifyPropertyChange("Component");
            }
        }

        /// <summary>
        /// Modules are consulted in list order for every node on read and for leaves on write. The
        /// list starts empty, so only the serialized objects themselves are saved unless callers
        /// add modules.
        /// </summary>
        public List<IAdditionalComponentSavingModule> AdditionalComponentSavers {get; private set;}

        public ComponentSaver(String nodeName)
        {
            this.nodeName = nodeName;
            AdditionalComponentSavers = new List<IAdditionalComponentSavingModule>();
        }

        /// <summary>
        /// Loads from the child element named nodeName, using its first child as the root Composite
        /// or Leaf element. Component is replaced, and PropertyChanged raised, only when the root
        /// reads successfully; otherwise the previous tree stays. A child that fails to read is
        /// skipped without failing the load.
        /// </summary>
        public void ReadXml(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                XmlNode componentNode = xmlNode[nodeName];
                if (componentNode != null && componentNode.FirstChild != null)
                {
                    Component newComponent;
                    if (TryReadComponentFromXml(componentNode.FirstChild,null, out newComponent, AdditionalComponentSavers))
                    {
                        Component = newComponent;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds one node and, for a composite, its subtree. Returns true only when the element
        /// name matches the deserialized kind: a Composite element with a Composite, or a Leaf
        /// element with a Leaf. When parent is not null the node is added to it, so the caller gets
        /// it both through the out parameter and among the parent's children.
        /// </summary>
        public static bool TryReadComponentFromXml(XmlNode xmlNode, Composite parent, out Component component, IEnumerable<IAdditionalComponentSavingModule> additionalSavingModules)
        {
            component = null;
            Type type = null;

            // A missing Type attribute, or a name that makes Type.GetType throw, fails the node. A
            // name that resolves to nothing leaves type null, so nothing is deserialized and the
            // method falls through to return false.
            if (xmlNode.Attributes[TypeAttribute] != null)
            {
                try
                {
                    type = Type.GetType(xmlNode.Attributes[TypeAttribute].Value);
                }
                catch
                {
                    return false;
                }
            }
            else
                return false;

            // Rejects types outside the Component hierarchy before an XmlSerializer is built for
            // them.
            if (type != null && !typeof(Component).IsAssignableFrom(type))
                return false;

            // The serialized object is the element's first child. Its OuterXml is deserialized on
            // its own, so later siblings (child nodes or module data) are left for the steps
            // below.
            if (type != null && xmlNode.FirstChild != null)
            {
                XmlSerializer serializer = new XmlSerializer(type);
                StringReader stringReader = new StringReader(xmlNode.FirstChild.OuterXml);
                try
                {
                    component = serializer.Deserialize(stringReader) as Component;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    stringReader.Dispose();
                }
            }

            if (component != null)
            {
                // Modules run first. Then each later child element is read recursively with this
                // composite as parent, so the children add themselves to it before it is attached
                // to its own parent and sorted.
                if (xmlNode.Name == CompositeElement && component is Composite)
                {
                    IAdditionalComponentSavingModule _componentManager;
                    foreach (var additionalModule in additionalSavingModules)
                    {
                        _componentManager = additionalModule;
                        if (_componentManager != null)
                            _componentManager.Read(xmlNode, component);
                    }

                    foreach (XmlNode node in xmlNode)
                    {
                        // Skips the first child, which holds the composite's own serialized state;
                        // the return value is ignored, so a bad child is simply dropped.
                        if (node != xmlNode.FirstChild)
                        {
                            Component _childrenComponent;
                            ComponentSaver.TryReadComponentFromXml(node, component as Composite, out _childrenComponent, additionalSavingModules);
                        }
                    }

                    if (parent != null)
                        parent.Add(component);

                    (component as Composite).Sort();
                    return true;
                }
                else if (xmlNode.Name == LeafElement && component is Leaf)
                {
                    // Modules read their extra data, such as the FormulaItem element, from the
                    // same Leaf element once the leaf object exists.
                    if (additionalSavingModules != null)
                    {
                        foreach (var additionalModule in additionalSavingModules)
                        {
                            IAdditionalComponentSavingModule _componentManager = additionalModule;
                            if (_componentManager != null)
                            {
                                _componentManager.Read(xmlNode, component);
                            }
                        }
                    }

                    if (parent != null)
                        parent.Add(component);

                    return true;
                }
            }

            // Reached when deserialization yields no Component or the element name and object kind
            // disagree, e.g. a Leaf element whose Type names a Composite.
            return false;
        }


        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Only the XmlNode overload loads; this XmlReader overload throws, while WriteXml still
        /// works.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            ComponentSaver.WriteXmlComponent(writer, component, AdditionalComponentSavers);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes component in the layout TryReadComponentFromXml expects; a component that is
        /// neither Leaf nor Composite writes nothing. The Type attribute is GetType().ToString(),
        /// the full type name that Type.GetType resolves on read.
        /// </summary>
        public static void WriteXmlComponent(XmlWriter writer, Component component, IEnumerable<IAdditionalComponentSavingModule> additionalSavingModules)
        {
            if (component is Leaf)
            {
                writer.WriteStartElement(LeafElement);
                writer.WriteAttributeString(TypeAttribute, component.GetType().ToString());
                XmlSerializer _leafSerializer = new XmlSerializer(component.GetType());
                try
                {
                    // An exception from serializing is swallowed, so the Leaf element is still
                    // closed and sibling nodes keep being written.
                    _leafSerializer.Serialize(writer, component);
                }
                catch
                {

                }

                // Module output follows the serialized leaf, so the leaf stays the first child,
                // which the reader depends on.
                if (additionalSavingModules != null)
                {
                    foreach (IAdditionalComponentSavingModule module in additionalSavingModules)
                    {
                        if (module != null)
                        {
                            module.Write(writer, component);
                        }
                    }
                }

                writer.WriteEndElement();
            }
            // Composites get no module Write call. Their serialized state is followed directly by
            // one nested element per child, in ComponetsList order.
            if (component is Composite)
            {
                writer.WriteStartElement(CompositeElement);
                writer.WriteAttributeString(TypeAttribute, component.GetType().ToString());
                XmlSerializer componentSerializer = new XmlSerializer(component.GetType());
                try
                {
                    componentSerializer.Serialize(writer, component);
                }
                catch
                {

                }
                foreach (var _childComponent in (component as Composite).ComponetsList)
                {
                    ComponentSaver.WriteXmlComponent(writer, _childComponent, additionalSavingModules);
                }
                writer.WriteEndElement();
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so an unsubscribe between the check
        /// and the call cannot leave a null delegate.
        /// </summary>
        protected void NotifyPropertyChange(String propertyName)
        {
            PropertyChangedEventHandler _notificator = this.PropertyChanged;
            if (_notificator != null)
                _notificator(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Adds nothing to the XML. On read, it passes each SpecializedComposite whose Type is
    /// ParameterTypes.None to CompositeIdManager.Instance.AssignId, so loaded composites are
    /// registered again.
    /// </summary>
    public class SpecializedCompositeSaver : IAdditionalComponentSavingModule
    {
        public void Read(XmlNode xmlNode, Component component)
        {
            SpecializedComposite composite = component as SpecializedComposite;
            if (composite != null && composite.Type == ParameterTypes.None)
            {
                CompositeIdManager.Instance.AssignId(composite);
            }
        }

        public void Write(XmlWriter writer, Component component)
        {

        }
    }

    /// <summary>
    /// Stores a leaf parameter's FormulaInputItem and its user variables in a FormulaItem element
    /// inside the Leaf element. On read, restores them and registers the parameter with
    /// ParameterIdManager.
    /// </summary>
    public class LeafWithParameterSaver : IAdditionalComponentSavingModule
    {
        private static readonly String NodeName = "FormulaItem";
        private static readonly string VariablesPerFormula = "Variables";
        /// <summary>
        /// Runs only for a LeafWithParameter that has a Parameter after deserialization. If the
        /// FormulaInputItem cannot be deserialized the method returns early: the parameter keeps
        /// whatever item it had, and no id is assigned.
        /// </summary>
        public void Read(XmlNode xmlNode, Component component)
        {
            LeafWithParameter leafWithParameter = component as LeafWithParameter;
            if (leafWithParameter != null && leafWithParameter.Parameter != null)
            {
                XmlNode formulaNode = xmlNode[NodeName];
                if (formulaNode != null && formulaNode.FirstChild != null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FormulaInputItem));
                    StringReader stringReader = new StringReader(formulaNode.FirstChild.OuterXml);
                    try
                    {
                        leafWithParameter.Parameter.FormulaInputItem = (FormulaInputItem)serializer.Deserialize(stringReader);

                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        stringReader.Dispose();
                    }

                    // Variables are added after the item is replaced, so they land on the freshly
                    // loaded item; a variable that fails to deserialize is skipped.
                    if (formulaNode[VariablesPerFormula] != null)
                    {
                        XmlSerializer variableSerializer = new XmlSerializer(typeof(UserVariableConfig));
                        foreach (XmlNode variableNode in formulaNode[VariablesPerFormula])
                        {
                            stringReader = new StringReader(variableNode.OuterXml);
                            UserVariableConfig variable;
                            try
                            {
                                 variable = (UserVariableConfig)variableSerializer.Deserialize(stringReader);

                            }
                            catch
                            {
                                continue;
                            }
                            finally
                            {
                                stringReader.Dispose();
                            }
                            leafWithParameter.Parameter.FormulaInputItem.AddVariable(variable);
                        }
                    }

                    // With the empty-prefix overload the id read from XML is kept when it is
                    // nonzero and unused; otherwise a fresh random id is given.
                    if (leafWithParameter.Parameter != null)
                    {
                        ParameterIdManager.Instance.AssignId(leafWithParameter.Parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Writes nothing unless the leaf has a parameter with a FormulaInputItem. The order here,
        /// item first and then Variables, is what Read expects: FirstChild for the item and lookup
        /// by name for the variables.
        /// </summary>
        public void Write(XmlWriter writer, Component component)
        {
            LeafWithParameter leafWithParameter = component as LeafWithParameter;
            if (leafWithParameter != null && leafWithParameter.Parameter != null && leafWithParameter.Parameter.FormulaInputItem != null)
            {
                writer.WriteStartElement(NodeName);
                XmlSerializer serializer = new XmlSerializer(typeof(FormulaInputItem));
                XmlSerializer variableSerializer = new XmlSerializer(typeof(UserVariableConfig));
                serializer.Serialize(writer, leafWithParameter.Parameter.FormulaInputItem);
                writer.WriteStartElement(VariablesPerFormula);
                foreach (var variable in leafWithParameter.Parameter.FormulaInputItem.UserVariablesConfig)
                {
                    variableSerializer.Serialize(writer, variable);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
