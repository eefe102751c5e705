/*
 * Holds a list of DashboardXmlSaver objects, one for each dashboard element named nodeName under a
 * shared parent. Add, Remove and Clear change the list from live view models. ReadXml replaces the
 * list from XML: it creates a fresh view model for each named element and lets that element's
 * saver restore its settings. Elements without a Name are given "PanelN" names. WriteXml writes
 * every saver in list order; Read fires after ReadXml and Written fires after WriteXml.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using OblaLia.XMLLibrary;

namespace CanSnifferWPF
{
    public class MultipleDashboardsXmlSaver : IExtendedXmlSerializable
    {
        private string nodeName;
        /// <summary>
        /// Savers returns this list object itself. ReadXml assigns a new list instead of clearing
        /// this one, so an enumerable obtained earlier keeps the old contents.
        /// </summary>
        List<DashboardXmlSaver> savers = new List<DashboardXmlSaver>();

        public event EventHandler Read;
        public event EventHandler Written;

        public IEnumerable<DashboardXmlSaver> Savers
        {
            get { return savers; }
        }

        public IViewModelFactory DashboardViewModelFactory { private get; set; }

        public MultipleDashboardsXmlSaver(string nodeName)
        {
            this.nodeName = nodeName;
        }

        public void Clear()
        {
            savers.Clear();
        }

        public void Add(DashboardViewModel2 dashboard)
        {
            savers.Add(new DashboardXmlSaver(nodeName, dashboard));
        }

        public void Remove(DashboardViewModel2 dashboard)
        {
            // Matches by reference on the view model and removes only the first match; an unknown
            // dashboard leaves the list unchanged.
            var saver = savers.FirstOrDefault(x => x.DashboardViewModel == dashboard);
            if (saver != null)
            {
                savers.Remove(saver);
            }
        }

        public void ReadXml(XmlNode xmlNode)
        {
            // Collects elements that have no Name attribute, to be named in a second pass once
            // every named saver exists.
            var nodes = new List<XmlNode>();

            if (xmlNode != null)
            {
                savers = new List<DashboardXmlSaver>();
                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    if (node.Name == nodeName)
                    {
                        var nameAttribute = node.Attributes[DashboardXmlSaver.NameAttribute];
                        if (nameAttribute != null)
                        {
                            var dashboard = (DashboardViewModelFactory.Create() as DashboardViewModel2);
                            dashboard.Name = nameAttribute.Value;
                            var saver = new DashboardXmlSaver(nodeName, dashboard)
                                            {
                                                ParametersModel = dashboard.ParamsModel,
                                                DashboardViewsDic = dashboard.DictionaryChooser != null
                                                    ? dashboard.DictionaryChooser.DashboardViewsDic 
                                                    : null,
                                                DashboardViewModelFactory = DashboardViewModelFactory
                                            };
                            // Passes the parent, not this node, so the saver finds its element
                            // again by Name. With duplicate names, each of those savers restores
                            // from the first element with that name.
                            saver.ReadXml(xmlNode);
                            savers.Add(saver);
                        }
                        else
                        {
                            nodes.Add(node);                           
                        }
                    }
                }

                // i is never reset between unnamed elements, so generated names skip any that are
                // taken. With savers named Panel1 and Panel3 and two unnamed elements, the first
                // gets Panel2 and the second, after Panel3 is rejected, gets Panel4.
                int i=1;
                foreach (XmlNode node in nodes)
                {
                    string nameCandidate;
                    while (true)
                    {
                        nameCandidate = "Panel" + i++;
                        var result = savers.Any(x => x.DashboardName == nameCandidate);
                        if (!result) { break;}
                    }
                    var candidate = (DashboardViewModelFactory.Create() as DashboardViewModel2);
                    candidate.Name = nameCandidate;
                    // Unnamed elements restore only their controls, read directly from the node;
                    // their dictionary and view are not read.
                    candidate.ControlsViewModelCollection = new ObservableCollection<CanSnifferControlViewModel>(
                        DashboardControlsXMlSaver.ReadControlsDirectlyFromNode(node));
                    savers.Add(new DashboardXmlSaver(node.Name, candidate)
                                   {
                                       ParametersModel = candidate.ParamsModel,
                                       DashboardViewsDic = candidate.DictionaryChooser != null
                                           ? candidate.DictionaryChooser.DashboardViewsDic
                                           : null,
                                       DashboardViewModelFactory = DashboardViewModelFactory
                                   });

                }                

            }
            // Raised even when xmlNode is null, in which case the saver list is left as it was.
            if (Read != null) Read(this, EventArgs.Empty);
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
        /// Each saver writes its own element at the writer's current position, with no wrapping
        /// element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (savers != null)
            {
                foreach (var saver in savers)
                {
                    saver.WriteXml(writer);   
                }
            }
            if (Written != null) Written(this, EventArgs.Empty);
        }
    }
}
