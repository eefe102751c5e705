/*
 * Saves and restores a DashboardViewsDic, which maps composites to collections of dashboard views.
 * Writing emits one Entry per key, with the key's id when it is a SpecializedComposite and always
 * its name. Inside each Entry it writes one DashboardView per view, with the view's Name attribute
 * and its controls written by DashboardControlsXMlSaver.WriteControls. Reading resolves each Entry
 * to a composite of the parameters model, first by id and then by name, rebuilds its views and
 * adds them to the dictionary.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using MPProject.MPXMLLibrary;
using DocumentXMLLibrary;
using System.Collections.ObjectModel;
using System.Xml.Schema;
using MPProject.XMLLibrary;

namespace CanSnifferWPF
{
    public class DashboardViewsDicXmlSaver : IExtendedXmlSerializable, IXmlSerializable
    {
        private static readonly string EntryId = "EntryId";
        private static readonly string EntryName = "EntryName";
        private static readonly string Entry = "Entry";
        private static readonly string DashboardViewNode = "DashboardView";
        private static readonly string DashboardViewName = "Name";

        /// <summary>
        /// Nazwa węzła w XMLu
        /// </summary>
        string nodeName;
        /// <summary>
        /// Dictionary filled by ReadXml and written by WriteXml; parametersModel supplies the
        /// composites that entries are matched against.
        /// </summary>
        DashboardViewsDic dashboardViewDic;
        ParametersModel parametersModel;

        public DashboardViewsDicXmlSaver(string nodeName, DashboardViewsDic dashboardViewDic, ParametersModel parametersModel)
        {
            this.nodeName = nodeName;
            this.dashboardViewDic = dashboardViewDic;
            this.parametersModel = parametersModel;
        }

        #region IExtendedXmlSerializable Members

        public void ReadXml(XmlNode xmlNode)
        {
            //tworz słownik
            if (xmlNode != null)
            {
                XmlNode specificXmlNode = xmlNode[nodeName];

                if (specificXmlNode != null)
                {
                    foreach (XmlNode node in specificXmlNode.ChildNodes)
                    {
                        //odczytaj identyfikator
                        XmlAttribute idAttribute = node.Attributes[EntryId];

                        uint id = 0;
                        string name = null;

                        bool readAsLong = false;
                        if (idAttribute != null)
                        {
                            // Without an EntryId attribute, or with text that is not an unsigned
                            // integer, readAsLong stays false and only the name lookup is tried.
                            readAsLong = uint.TryParse(idAttribute.Value, out id);
                        }

                        //odczytaj tez nazwe: wezel, ktory nie wczyta sie po Id, wczytuje sie po nazwie
                        XmlAttribute nameAttribute = node.Attributes[EntryName];
                        if (nameAttribute != null)
                        {
                            name = nameAttribute.Value;
                        }

                        Composite composite = null;

                        //jeśli udało się wczytać Id z pliku examinera
                        if (readAsLong)
                        {
                            // Only SpecializedComposite items are compared by Id, and the first
                            // match is taken; for example, EntryId="5" picks the first such item
                            // with Id 5.
                            composite = (from x in parametersModel.MainComponent.ComponetsList where x is SpecializedComposite && ((x as SpecializedComposite).Id == id) select x).FirstOrDefault() as Composite;
                        }

                        //jeśli jakiś węzeł nie wczyta się po Id
                        if (composite == null && name != null)
                        {
                            // The name fallback compares components of any type and takes the
                            // first match. A match that is not a Composite becomes null, and an
                            // entry still unresolved is skipped along with its views.
                            composite = (from x in parametersModel.MainComponent.ComponetsList where x.Name == name select x).FirstOrDefault() as Composite;
                        }

                        if (composite != null)
                        {
                            //stwórz nowy obserwable collection dla tego node i sprawdz czy jest juz w slowniku 
                            var collection = new ObservableCollection<DashboardView>();
                            // Every child of an Entry is read as one view, and that view's own
                            // children are the control wrappers written by WriteControls.
                            foreach (XmlNode viewNode in node.ChildNodes)
                            {
                                var newView = new DashboardView()
                                {
                                    ControlsViewModelCollection = DashboardControlsXMlSaver.ReadControlsDirectlyFromNode(viewNode)
                                };
                              
                                var attrView = viewNode.Attributes[DashboardViewName];

                                if (attrView != null)
                                    newView.Name = attrView.Value;
                                collection.Add(newView);
                            }
                            // A composite already in the dictionary keeps its existing views, and
                            // the ones just read are discarded.
                            if (!dashboardViewDic.DashboardViews.ContainsKey(composite))
                                dashboardViewDic.DashboardViews.Add(composite, collection);
                        }

                    }
                }
            }
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            foreach (var item in dashboardViewDic.DashboardViews)
            {
                writer.WriteStartElement(Entry);
                if (item.Key is SpecializedComposite)
                {
                    // EntryId is written only for SpecializedComposite keys; EntryName is always
                    // written, so entries can still be matched by name when ids do not resolve.
                    writer.WriteAttributeString(EntryId, (item.Key as SpecializedComposite).Id.ToString());
                }
                writer.WriteAttributeString(EntryName, item.Key.Name);
                foreach (var view in item.Value)
                {

                    writer.WriteStartElement(DashboardViewNode);
                    writer.WriteAttributeString(DashboardViewName, view.Name);
                    DashboardControlsXMlSaver.WriteControls(writer, view.ControlsViewModelCollection);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
