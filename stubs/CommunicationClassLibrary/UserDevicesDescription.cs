/*
 * Replacement for the outside communication library's store of the user's own text about each
 * device: the texts by device key, the linker that puts them on every newly scanned device and
 * takes the user's edits back, and the "devices" section of devices.xml that keeps them.
 */
namespace OblaLia.CommunicationClassLibrary.PortFinder
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using Calmelia.CanSnifferModel;
    using OblaLia.XMLLibrary;

    /// <summary>
    /// The user's text by device key (CalmeliaSnifferDeviceSpec.Key).
    /// </summary>
    public class UserDevicesDescription
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public string this[string key]
        {
            get
            {
                lock (texts)
                    return key != null && texts.TryGetValue(key, out string text) ? text : null;
            }
            set
            {
                lock (texts)
                {
                    if (string.IsNullOrEmpty(value))
                        texts.Remove(key);
                    else
                        texts[key] = value;
                }
            }
        }

        public KeyValuePair<string, string>[] Items
        {
            get
            {
                lock (texts)
                    return texts.ToArray();
            }
        }

        public void Clear()
        {
            lock (texts)
                texts.Clear();
        }
    }

    /// <summary>
    /// On every scan, gives each found device its stored text before anyone else hears of the
    /// devices, then stores each text the user edits.
    /// </summary>
    public class UserDescriptionLinker
    {
        private readonly UserDevicesDescription descriptions;

        public UserDescriptionLinker(IATMXDeviceScannner scanner, UserDevicesDescription descriptions)
        {
            this.descriptions = descriptions;
            scanner.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(IATMXDeviceScannner.COMs))
                    Link(scanner.COMs);
            };
            Link(scanner.COMs);
        }

        private void Link(IEnumerable<CalmeliaSnifferDeviceSpec> devices)
        {
            foreach (var device in devices)
            {
                device.UserDescription = descriptions[device.Key];
                device.PropertyChanged -= OnDeviceChanged;
                device.PropertyChanged += OnDeviceChanged;
            }
        }

        private void OnDeviceChanged(object sender, PropertyChangedEventArgs e)
        {
            var device = (CalmeliaSnifferDeviceSpec)sender;
            if (e.PropertyName == nameof(CalmeliaSnifferDeviceSpec.UserDescription))
                descriptions[device.Key] = device.UserDescription;
        }
    }

    /// <summary>
    /// The section &lt;nodeName&gt;&lt;device key="..."&gt;text&lt;/device&gt;...&lt;/nodeName&gt;.
    /// Reading fills the same UserDeviceDescription object; a missing section leaves it empty.
    /// </summary>
    public class UserDevicesDescriptionXMLSaver : IExtendedXmlSerializable
    {
        private const string DeviceNode = "device";
        private const string KeyAttribute = "key";
        private readonly string nodeName;

        public UserDevicesDescriptionXMLSaver(string nodeName)
        {
            this.nodeName = nodeName;
            UserDeviceDescription = new UserDevicesDescription();
        }

        public UserDevicesDescription UserDeviceDescription { get; private set; }

        public void ReadXml(XmlNode parentNode)
        {
            UserDeviceDescription.Clear();
            var node = parentNode?[nodeName];
            if (node == null)
                return;
            foreach (XmlElement device in node.ChildNodes.OfType<XmlElement>().Where(x => x.Name == DeviceNode))
            {
                string key = device.GetAttribute(KeyAttribute);
                if (key.Length > 0)
                    UserDeviceDescription[key] = device.InnerText;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            foreach (var item in UserDeviceDescription.Items)
            {
                writer.WriteStartElement(DeviceNode);
                writer.WriteAttributeString(KeyAttribute, item.Key);
                writer.WriteString(item.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException("Read through ReadXml(XmlNode).");
        }
    }
}
