/*
 * Saves and restores one dashboard's chosen dictionary, chosen view and name as attributes of a
 * single XML element named by nodeName. WriteXml builds that element from the DictionaryChooser of
 * DashboardViewModel. ReadXml(XmlNode) searches the children of the parent node it is given for
 * the matching element. It then resolves the dictionary against the ParametersModel component list
 * and the view against DashboardViewsDic, and puts both back into the chooser. The factory,
 * parameters model and views dictionary must be set before ReadXml whenever they will be reached.
 * The XmlReader-based members and GetSchema throw NotSupportedException.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using OblaLia.XMLLibrary;

namespace CanSnifferWPF
{
    public class DashboardXmlSaver : IExtendedXmlSerializable
    {
        /// <summary>
        /// WriteXml writes an element with this name and ReadXml looks for one; several dashboards
        /// can share the same name and are told apart by their Name attribute.
        /// </summary>
        private string nodeName;
        public DashboardViewModel2 DashboardViewModel { get; set; }

        /// <summary>
        /// Used only by ReadXml, and only when no view model was passed in; it is set-only, so it
        /// can be injected but not read back.
        /// </summary>
        public IViewModelFactory DashboardViewModelFactory { private get; set; }

        public DashboardViewsDic DashboardViewsDic { private get; set; }

        public ParametersModel ParametersModel { private get; set; }

        /// <summary>
        /// These attribute names are shared by WriteXml and ReadXml. MultipleDashboardsXmlSaver
        /// also reads NameAttribute to decide which elements get a named saver.
        /// </summary>
        public static readonly string NameAttribute = "Name";
        public static readonly string DictionaryAttribute = "Dictionary";
        public static readonly string DictionaryIdAttribute = "DictionaryId";
        public static readonly string DashboardViewAttribute = "DashboardView";

        /// <summary>
        /// Reads and writes straight through to the view model, so DashboardViewModel must be
        /// non-null before this property is used.
        /// </summary>
        public string DashboardName
        {
            get { return DashboardViewModel.Name; }
            set { DashboardViewModel.Name = value; }
        }

        public DashboardXmlSaver(string nodeName)
        {
            this.nodeName = nodeName;
        }

        public DashboardXmlSaver(string nodeName, DashboardViewModel2 dashboardViewModel) : this(nodeName)
        {
            this.DashboardViewModel = dashboardViewModel;
        }

        public void ReadXml(XmlNode xmlNode)
        {
            // The cast uses as, so a factory product that is not a DashboardViewModel2 leaves
            // DashboardViewModel null.
            if (DashboardViewModel == null)
                DashboardViewModel = (DashboardViewModelFactory.Create() as DashboardViewModel2);

            if (xmlNode != null)
            {
                XmlNode dashboardNode = null;
                // With no name, the XmlNode indexer takes the first child element named nodeName.
                // Otherwise the loop takes the first child whose Name attribute equals
                // DashboardName: for "Panel2" it skips Name="Panel1" and stops at Name="Panel2".
                // If nothing matches, the view model is left unchanged.
                if (DashboardName == null || DashboardName == string.Empty)
                    dashboardNode = xmlNode[nodeName];
                else
                {
                    foreach (XmlNode node in xmlNode.ChildNodes)
                    {
                        if (node.Name == nodeName)
                        {
                            var nameAttribute = node.Attributes[NameAttribute];
                            if (nameAttribute != null && nameAttribute.Value == DashboardName)
                            {
                                dashboardNode = node;
                                break;
                            }
                        }
                    }
                }
                if (dashboardNode != null)
                {
                    var dictionaryAttribute = dashboardNode.Attributes[DictionaryAttribute];
                    var dictionaryIdAttribute = dashboardNode.Attributes[DictionaryIdAttribute];
                    // id_defined is true only when DictionaryId parses as a uint. A value such as
                    // "abc" or "-1" leaves it false, so only the Dictionary name is tried.
                    uint id = 0;
                    string name = null;
                    Composite result = null;
                    bool id_defined = false;
                    if (dictionaryIdAttribute != null)
                    {
                        id_defined = uint.TryParse(dictionaryIdAttribute.Value, out id);
                    }
                    if (dictionaryAttribute != null)
                    {
                        name = dictionaryAttribute.Value;
                    }
                    // The id lookup runs first and considers only SpecializedComposite items. The
                    // name lookup runs only if that finds nothing. An element carrying both
                    // attributes therefore resolves by id when it can and by name otherwise.
                    if (id_defined)
                        result = ParametersModel.MainComponent.ComponetsList.FirstOrDefault(x => x is SpecializedComposite && (x as SpecializedComposite).Id == id) as Composite;
                    if (result == null && name != null)
                        result = ParametersModel.MainComponent.ComponetsList.FirstOrDefault(x => x.Name == name) as Composite;
                    // The view is restored only after a dictionary has been chosen, because views
                    // are looked up by the chosen composite.
                    if (result != null && DashboardViewModel.DictionaryChooser != null)
                    {
                        DashboardViewModel.DictionaryChooser.ChosenComposite = result;
                        var viewAttribute = dashboardNode.Attributes[DashboardViewAttribute];
                        if (viewAttribute != null && DashboardViewModel.DictionaryChooser.ChosenComposite != null)
                        {
                            ObservableCollection<DashboardView> views;
                            DashboardView view = null;
                            // Picks the first view with the stored name in the list for that
                            // composite. If the dictionary is missing, the composite has no entry,
                            // or no name matches, ChosenView is left as it was.
                            if (DashboardViewsDic != null &&
                                DashboardViewsDic.DashboardViews.TryGetValue(
                                    DashboardViewModel.DictionaryChooser.ChosenComposite, out views)
                                     &&
                                     (view = views.FirstOrDefault(x => x.Name == viewAttribute.Value)) != null)
                            {
                                DashboardViewModel.DictionaryChooser.ChosenView = view;
                            }
                        }
                    }
                }
            }
        }

        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The element is always written, and is empty when there is no view model. DictionaryId is
        /// written only for a SpecializedComposite, and DashboardView only when a dictionary is
        /// chosen.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nodeName);
            if (DashboardViewModel != null)
            {
                if (DashboardViewModel.DictionaryChooser != null && DashboardViewModel.DictionaryChooser.ChosenComposite != null)
                {
                    writer.WriteAttributeString(DictionaryAttribute,
                                                DashboardViewModel.DictionaryChooser.ChosenComposite.Name);
                    var composite = DashboardViewModel.DictionaryChooser.ChosenComposite as SpecializedComposite;
                    if (composite != null) writer.WriteAttributeString(DictionaryIdAttribute, composite.Id.ToString());
                    if (DashboardViewModel.DictionaryChooser.ChosenView != null)
                    {
                        writer.WriteAttributeString(DashboardViewAttribute,
                                                    DashboardViewModel.DictionaryChooser.ChosenView.Name);
                    }
                }
                // A null check only: an empty name is written as Name="", which ReadXml then
                // treats as unnamed and matches to the first element.
                if (DashboardName != null)
                {
                    writer.WriteAttributeString(NameAttribute, DashboardName);    
                }
            }
            
            writer.WriteEndElement();
        }
    }       
}
