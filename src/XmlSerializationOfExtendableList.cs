/*
 * Saves and restores the items of an ExtendableList as XML: each item is written as an "element"
 * child under a container node named by mainNode, and read back from that node's children. Items
 * whose runtime type is assignable to any entry of ExcludedTypes are skipped both ways.
 * CreationArguments are handed to the serializer when each item is rebuilt.
 */
using MPLibXML = OblaLia.XMLLibrary;
using System;
using System.Linq;
using OblaLia.Classes.Base;
using System.Reflection;
using System.Xml;
using OblaLia.GeneralUtils.XMLUtils;

namespace CanSnifferWPF

{
  public class XmlSerializationOfExtendableList : MPLibXML.IExtendedXmlSerializable, System.Xml.Serialization.IXmlSerializable
  {
    ExtendableList extendableList;

    string mainNode;

    public object[] CreationArguments {private get; set; }
    public Type[] ExcludedTypes { private get; set; }

    public XmlSerializationOfExtendableList() { }
    public XmlSerializationOfExtendableList(ExtendableList loopRunner, string mainNode)
    {
      extendableList = loopRunner;
      this.mainNode = mainNode;
    }
    
    public void ReadXml(XmlNode xmlNode)
    {
      XmlNode listNode = xmlNode[mainNode];
      // Cleared before the lookup, so a missing container node leaves the list empty rather than
      // unchanged.
      extendableList.Clear();
      if (listNode != null)
      {
        MPLibXML.XMLObjectSerializer ObjectSerialize = new MPLibXML.XMLObjectSerializer();
        foreach (XmlNode elementNode in listNode.ChildNodes)
        {
          var element = ObjectSerialize.Read(elementNode, CreationArguments);
          if (element != null)
          {
            if (ExcludedTypes == null)
              extendableList.Add(element);
            else
            {
              // Excluding a base type also drops its subclasses, since IsAssignableFrom matches
              // derived types.
              if (ExcludedTypes.FirstOrDefault( x => x.IsAssignableFrom(element.GetType()))== null)
              {
                extendableList.Add(element);
              }
            }
          }
        }
      }
    }

    public System.Xml.Schema.XmlSchema GetSchema()
    {
      throw new NotImplementedException();
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
      throw new NotImplementedException();
    }

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement(mainNode);
      MPLibXML.XMLObjectSerializer SerializeHelper = new MPLibXML.XMLObjectSerializer();
      foreach (var x in extendableList.Collection)
        if (ExcludedTypes == null)
          SerializeHelper.Save(writer, x, "element", null);
        else
          if (ExcludedTypes.FirstOrDefault(y => y.IsAssignableFrom(x.GetType())) == null)
            SerializeHelper.Save(writer, x, "element", null);
      // Closes the container opened above, so an empty list still writes an empty mainNode
      // element.
      writer.WriteEndElement();
    }
  }
}
