/*
 * The software filters as text and as a section of the configuration file.
 *
 * Text: one filter a line, "header data;comment": the header pattern, then the data pattern (the
 * rest of the words), then after the separator a comment. Filters read from text are used; an
 * unused filter is written as a commented-out line (separator first) and read back as such when
 * its first word is a valid header pattern. Other lines that start with the separator, and empty
 * lines, are comments only.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using OblaLia.XMLLibrary;

    public class TextToSoftwareFiltersManagerConverter
    {
        private readonly SoftwareFiltersManager manager;
        private readonly char separator;

        public TextToSoftwareFiltersManagerConverter(SoftwareFiltersManager manager, char separator)
        {
            this.manager = manager;
            this.separator = separator;
            Text = string.Empty;
        }

        public string Text { get; private set; }

        /// <summary>
        /// Replaces the manager's filters with those of the text, which is kept as it is.
        /// </summary>
        public void Update(string text)
        {
            var newFilters = (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(ParseLine).Where(x => x != null).ToList();
            manager.Clear();
            foreach (var filter in newFilters)
                manager.Add(filter);
            Text = text ?? string.Empty;
        }

        /// <summary>
        /// Writes the manager's filters into Text.
        /// </summary>
        public void UpdateText()
        {
            Text = string.Join(Environment.NewLine, manager.Filters.ToList().Select(FormatLine));
        }

        private string FormatLine(Filter filter)
        {
            string line = (filter.IsUsed ? string.Empty : separator.ToString()) + filter.Header.Trim();
            if (filter.Data.Trim().Length > 0)
                line += " " + filter.Data.Trim();
            if (filter.Comment.Length > 0)
                line += separator + filter.Comment;
            return line;
        }

        private Filter ParseLine(string line)
        {
            string rest = line.Trim();
            bool used = !rest.StartsWith(separator.ToString());
            if (!used)
                rest = rest.Substring(1);
            int commentStart = rest.IndexOf(separator);
            string comment = commentStart >= 0 ? rest.Substring(commentStart + 1).Trim() : string.Empty;
            string[] words = (commentStart >= 0 ? rest.Substring(0, commentStart) : rest)
                .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || (!used && manager.ComparerFactory.Create(words[0]) == null))
                return null;
            return new Filter(words[0], string.Join(" ", words.Skip(1))) { Comment = comment, IsUsed = used };
        }
    }

    /// <summary>
    /// The section "SoftwareFilters" of the configuration: the filter type and every filter.
    /// </summary>
    public class SoftwareFiltersXmlSaver : IExtendedXmlSerializable
    {
        private const string NodeName = "SoftwareFilters";
        private readonly SoftwareFiltersManager manager;

        public SoftwareFiltersXmlSaver(SoftwareFiltersManager manager)
        {
            this.manager = manager;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the section from the file's root; without the section nothing changes.
        /// </summary>
        public void ReadXml(XmlNode parentNode)
        {
            XmlNode node = parentNode?[NodeName];
            if (node == null)
                return;
            manager.Clear();
            if (Enum.TryParse(node.Attributes?["FilterType"]?.Value, out SoftwareFilterType filterType))
                manager.FilterType = filterType;
            foreach (XmlElement element in node.ChildNodes.OfType<XmlElement>().Where(x => x.Name == "Filter"))
            {
                manager.Add(new Filter(element.GetAttribute("Header"), element.GetAttribute("Data"))
                {
                    Comment = element.GetAttribute("Comment"),
                    IsUsed = element.GetAttribute("IsUsed") == "true"
                });
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(NodeName);
            writer.WriteAttributeString("FilterType", manager.FilterType.ToString());
            foreach (var filter in manager.Filters.ToList())
            {
                writer.WriteStartElement("Filter");
                writer.WriteAttributeString("Header", filter.Header);
                writer.WriteAttributeString("Data", filter.Data);
                writer.WriteAttributeString("Comment", filter.Comment);
                writer.WriteAttributeString("IsUsed", filter.IsUsed ? "true" : "false");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
