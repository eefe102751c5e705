/*
 * Stand-in for the outside XML configuration library (imported as OblaLia.XMLLibrary and as
 * MPProject.XMLLibrary): the contracts of a configuration file and its sections.
 */
namespace MPProject.XMLLibrary
{
    public interface ISaveable
    {
        bool Save();
    }
}

namespace OblaLia.XMLLibrary
{
    using System.Xml;
    using System.Xml.Serialization;

    public interface ISaveableWithFileName : MPProject.XMLLibrary.ISaveable
    {
        string FileName { get; set; }

        bool Read();
    }

    /// <summary>
    /// One section of a configuration file: WriteXml writes its elements under the file's root, and
    /// ReadXml(XmlNode) gets that root back.
    /// </summary>
    public interface IExtendedXmlSerializable : IXmlSerializable
    {
        void ReadXml(XmlNode parentNode);
    }
}
