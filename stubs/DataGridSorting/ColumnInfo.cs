/*
 * Replacement of the outside data grid library (DataGridSorting): the column layout of a grid
 * (order, width, visibility and sort of each column, by the column's index in the grid's Columns)
 * and its "DataGridSettings" configuration section. Plain data, so it is read and written without
 * WPF.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using OblaLia.XMLLibrary;

namespace DataGridSorting
{
    /// <summary>
    /// The state of one column.
    /// </summary>
    public class ColumnState
    {
        public int DisplayIndex { get; set; }

        /// <summary>
        /// The width as DataGridLength writes it: "Auto", "SizeToHeader", "120", "1*".
        /// </summary>
        public string Width { get; set; }

        public bool Visible { get; set; } = true;

        public ListSortDirection? SortDirection { get; set; }
    }

    /// <summary>
    /// The layout of all columns; Columns[i] belongs to the grid's i-th column.
    /// </summary>
    public class ColumnInfo
    {
        public List<ColumnState> Columns { get; } = new List<ColumnState>();
    }

    /// <summary>
    /// Saves ColumnInfo as one Column element per column under the section element; a file
    /// without the section, or with no columns in it, leaves ColumnInfo null.
    /// </summary>
    public class ColumnInfoXmlSaver : IExtendedXmlSerializable
    {
        private const string ColumnNode = "Column";
        private readonly string nodeName;

        public ColumnInfoXmlSaver(string nodeName)
        {
            this.nodeName = nodeName;
        }

        public ColumnInfo ColumnInfo { get; set; }

        public void ReadXml(XmlNode parentNode)
        {
            XmlNode node = parentNode == null ? null : parentNode[nodeName];
            ColumnInfo = null;
            if (node == null)
                return;
            var info = new ColumnInfo();
            foreach (XmlNode column in node.SelectNodes(ColumnNode))
            {
                var state = new ColumnState { Width = column.Attributes["Width"]?.Value };
                int index;
                if (int.TryParse(column.Attributes["DisplayIndex"]?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    state.DisplayIndex = index;
                bool visible;
                if (bool.TryParse(column.Attributes["Visible"]?.Value, out visible))
                    state.Visible = visible;
                ListSortDirection direction;
                if (Enum.TryParse(column.Attributes["Sort"]?.Value, out direction))
                    state.SortDirection = direction;
                info.Columns.Add(state);
            }
            ColumnInfo = info.Columns.Count > 0 ? info : null;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            if (ColumnInfo != null)
            {
                foreach (ColumnState state in ColumnInfo.Columns)
                {
                    writer.WriteStartElement(ColumnNode);
                    writer.WriteAttributeString("DisplayIndex", state.DisplayIndex.ToString(CultureInfo.InvariantCulture));
                    if (state.Width != null)
                        writer.WriteAttributeString("Width", state.Width);
                    writer.WriteAttributeString("Visible", state.Visible.ToString());
                    if (state.SortDirection != null)
                        writer.WriteAttributeString("Sort", state.SortDirection.ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }
    }
}
