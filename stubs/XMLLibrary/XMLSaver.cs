/*
 * Stand-in for the outside XML configuration library's file saver: one XML file with a named root
 * and a list of sections (IExtendedXmlSerializable). Save writes each section under the root in the
 * order they were added; Read hands the root to each section in that order. A missing or broken
 * file reads as nothing, and a save that fails leaves the old file and throws to its caller.
 */
namespace OblaLia.XMLLibrary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Xml;

    public class XMLSaver : ISaveableWithFileName
    {
        private readonly List<IExtendedXmlSerializable> sections = new List<IExtendedXmlSerializable>();
        private readonly string rootName;

        public XMLSaver(string fileName, string rootName)
        {
            FileName = fileName;
            this.rootName = rootName;
        }

        public string FileName { get; set; }

        public IEnumerable<IExtendedXmlSerializable> XMLSavers
        {
            get { return sections.AsReadOnly(); }
        }

        /// <summary>Raised at the start of Save, before any section is written.</summary>
        public event PropertyChangedEventHandler FilePreviewSaved;
        /// <summary>Raised after the file has been written.</summary>
        public event PropertyChangedEventHandler FileSaved;
        /// <summary>Raised by Read() after the last section has read the file.</summary>
        public event PropertyChangedEventHandler FileRead;

        public void Add(IExtendedXmlSerializable section)
        {
            sections.Add(section);
        }

        /// <summary>
        /// Reads every section in the order added, then raises FileRead. False, with no section
        /// called, when the file is missing or broken; false also when a section fails (the
        /// others still read).
        /// </summary>
        public bool Read()
        {
            XmlNode root = LoadRoot();
            if (root == null)
                return false;
            bool allRead = true;
            foreach (var section in sections.ToArray())
                allRead &= ReadSection(section, root);
            Raise(FileRead);
            return allRead;
        }

        /// <summary>Reads the file again into one section only; FileRead is not raised.</summary>
        public bool Read(IExtendedXmlSerializable section)
        {
            XmlNode root = LoadRoot();
            return root != null && ReadSection(section, root);
        }

        /// <summary>
        /// Raises FilePreviewSaved, writes the root and every section to the file, then raises
        /// FileSaved. The document is built in memory first, so a failing section or a file that
        /// cannot be written leaves the old file as it was and throws to the caller.
        /// </summary>
        public bool Save()
        {
            Raise(FilePreviewSaved);
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(rootName);
                    foreach (var section in sections)
                        section.WriteXml(writer);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                File.WriteAllBytes(FileName, stream.ToArray());
            }
            Raise(FileSaved);
            return true;
        }

        private XmlNode LoadRoot()
        {
            try
            {
                if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName))
                    return null;
                var document = new XmlDocument();
                var settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true };
                using (XmlReader reader = XmlReader.Create(FileName, settings))
                    document.Load(reader);
                return document[rootName];
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool ReadSection(IExtendedXmlSerializable section, XmlNode root)
        {
            try
            {
                section.ReadXml(root);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Raise(PropertyChangedEventHandler handler)
        {
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(nameof(FileName)));
        }
    }
}
