/*
 * The configuration section of the terminal's formulas: under mainNode one FormulaItem per
 * formula, holding its FormulaInputItem and its Variables (the same layout as a parameter's
 * formula). Reading replaces the manager's formulas with those of the file.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using OblaLia.XMLLibrary;

    /// <summary>
    /// Saves the manager's formulas under an element named mainNode. Each formula becomes a
    /// FormulaItem element holding the serialized FormulaInputItem, followed by a Variables element
    /// with one serialized UserVariableConfig per variable; the variables are written separately
    /// because UserVariablesConfig is not serialized with the item. ReadXml(XmlNode) first empties
    /// the manager and then rebuilds one item per readable FormulaItem. The XmlReader overload is
    /// not used for reading.
    /// </summary>
    public class FormulaManagerXmlSaver : IExtendedXmlSerializable
    {
        private const string ItemNode = "FormulaItem";
        private const string VariablesNode = "Variables";
        private static readonly XmlSerializer ItemSerializer = new XmlSerializer(typeof(FormulaInputItem));
        private static readonly XmlSerializer VariableSerializer = new XmlSerializer(typeof(UserVariableConfig));

        private readonly FormulaManager formulaManager;
        private readonly string mainNode;

        public FormulaManagerXmlSaver(FormulaManager formulaManager, string mainNode)
        {
            this.formulaManager = formulaManager;
            this.mainNode = mainNode;
        }

        public void WriteXml(XmlWriter writer)
        {
            // The empty namespace list keeps the serializer from adding xmlns attributes to each
            // item and variable.
            var noNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            writer.WriteStartElement(mainNode);
            foreach (var item in formulaManager.FormulaItems.ToList())
            {
                writer.WriteStartElement(ItemNode);
                ItemSerializer.Serialize(writer, item.FormulaInputItem, noNamespaces);
                writer.WriteStartElement(VariablesNode);
                foreach (var variable in item.FormulaInputItem.UserVariablesConfig)
                    VariableSerializer.Serialize(writer, variable, noNamespaces);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public void ReadXml(XmlNode parentNode)
        {
            // Removing goes through Remove so each old item is disposed. This happens before the
            // section is looked up, so a file without the section leaves no formulas.
            while (formulaManager.FormulaItems.Any())
                formulaManager.Remove(formulaManager.FormulaItems.First());
            XmlNode formulas = parentNode[mainNode];
            if (formulas == null)
                return;
            foreach (XmlNode formulaNode in formulas.ChildNodes)
            {
                XmlNode itemNode = formulaNode.FirstChild;
                // A child that is not a FormulaItem, or whose first child is no FormulaInputItem,
                // is skipped rather than failing the whole read.
                if (formulaNode.Name != ItemNode || itemNode == null || !ItemSerializer.CanDeserialize(new XmlNodeReader(itemNode)))
                    continue;
                var item = (FormulaInputItem)ItemSerializer.Deserialize(new XmlNodeReader(itemNode));
                // Variables are added through AddVariable so the item hears their changes; a
                // variable node that cannot be deserialized is dropped.
                if (formulaNode[VariablesNode] != null)
                    foreach (XmlNode variableNode in formulaNode[VariablesNode].ChildNodes)
                        if (VariableSerializer.CanDeserialize(new XmlNodeReader(variableNode)))
                            item.AddVariable((UserVariableConfig)VariableSerializer.Deserialize(new XmlNodeReader(variableNode)));
                // The item is added only after its variables, so the receive item built here sees
                // the full variable list.
                formulaManager.Add(item);
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotImplementedException();
        }
    }
}
