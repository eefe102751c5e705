/*
 * Reads a Component's extra data from XML and writes it back.
 */
using System.Xml;

namespace CanSnifferWPF
{
    public interface IAdditionalComponentSavingModule
    {
        void Read(XmlNode xmlNode, Component component);
        void Write(XmlWriter writer, Component component);
    }
}
