/*
 * Saves and restores a Window's width and height as two attributes on a child element named by
 * nodeName. ReadXml(XmlNode) finds that child under the given node and applies each attribute that
 * parses to both the window and the Width/Height properties. WriteXml writes the window's restore
 * size, or its own size while it has none. The XmlReader overload and GetSchema throw, so reading
 * works only through the XmlNode path.
 */
using System;
using MPProject.XMLLibrary;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;

namespace CanSnifferWPF
{
    public class WindowSizeXmlSaver : IExtendedXmlSerializable, IXmlSerializable
    {
        private static readonly string WidthAttributeName = "Width";
        private static readonly string HeightAttributeName = "Height";
        public double Width
        {
            get;
            private set;
        }

        public double Height
        {
            get;
            private set;
        }

        private Window window;

        private string nodeName;

        public WindowSizeXmlSaver(Window window, string nodeName)
        {
            this.window = window;
            this.nodeName = nodeName;
        }

        public void ReadXml(XmlNode xmlNode)
        {
            if (xmlNode != null)
            {
                var node = xmlNode[nodeName];
                if (node != null)
                {
                    double dimension;
                    // Each attribute is handled on its own; a missing or unparsable value leaves
                    // that window dimension unchanged. The value is parsed with the current
                    // culture, the same culture ToString used when writing it.
                    if (node.Attributes[WidthAttributeName] != null && double.TryParse(node.Attributes[WidthAttributeName].Value, out dimension))
                    {
                        window.Width = dimension;
                        Width = dimension;
                    }
                    if (node.Attributes[HeightAttributeName] != null && double.TryParse(node.Attributes[HeightAttributeName].Value, out dimension))
                    {
                        window.Height = dimension;
                        Height = dimension;
                    }
                }
            }
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            // RestoreBounds gives the normal-state size, so a maximized or minimized window still
            // saves the size it returns to. Before the window is shown and after it is closed
            // RestoreBounds is empty (infinite sizes), so the window's own size is saved then.
            Size size = window.RestoreBounds.IsEmpty ? new Size(window.Width, window.Height) : window.RestoreBounds.Size;
            writer.WriteAttributeString(WidthAttributeName, size.Width.ToString());
            writer.WriteAttributeString(HeightAttributeName, size.Height.ToString());
            writer.WriteEndElement();
            Width = size.Width;
            Height = size.Height;
        }
    }
}
