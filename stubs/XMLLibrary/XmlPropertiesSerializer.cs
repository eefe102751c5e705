/*
 * Stand-in for the outside XML configuration library's settings section: writes the public
 * read/write properties of one object under <nodeName> and, on reading, sets them back on that same
 * object (the models keep holding it). Same value format as XMLObjectSerializer.
 */
namespace OblaLia.XMLLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class XmlPropertiesSerializer : IExtendedXmlSerializable, IXmlSerializable
    {
        private readonly object target;
        private readonly string nodeName;

        public XmlPropertiesSerializer(object target, string nodeName)
        {
            this.target = target;
            this.nodeName = nodeName;
        }

        public void ReadXml(XmlNode parentNode)
        {
            XmlNode node = parentNode == null ? null : parentNode[nodeName];
            if (node != null)
                ObjectXml.ReadProperties(node, target);
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            ObjectXml.WriteProperties(writer, target, null, null, new List<object>());
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }
    }
}
