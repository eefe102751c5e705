/*
 * Stores which parameter group a CurrentParameterGroupManager has chosen as one XML element named
 * by nodeName, with the chosen composite's name in its Name attribute. Writing uses the XmlWriter
 * path. Reading uses the XmlNode overload, which looks the name up among the top-level components
 * of ParametersModel and assigns the match to ChosenComposite, so ParametersModel must be set
 * before reading or nothing is restored.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using OblaLia.XMLLibrary;
using System.Linq;

namespace CanSnifferWPF {
	public class CurrentParameterGroupManagerSaver : IExtendedXmlSerializable, IXmlSerializable {
		private string nodeName;
		private CurrentParameterGroupManager currentParameterGroupManager;
		private static readonly string NameAttribute = "Name";

		public ParametersModel ParametersModel {
			private get { return parametersModel; }
			set { parametersModel = value; }
		}

		public CurrentParameterGroupManagerSaver( string nodeName, CurrentParameterGroupManager currentParameterGroupManager ) {
			this.nodeName = nodeName;
			this.currentParameterGroupManager = currentParameterGroupManager;
		}

		public void ReadXml( XmlNode xmlNode ) {
			if( xmlNode != null ) {

				var node = xmlNode[nodeName];
				if( node != null ) {

					var attr = node.Attributes[NameAttribute];
					if( attr != null && ParametersModel != null && ParametersModel.MainComponent != null ) {
						// Only direct children of MainComponent are searched and the first name
						// match is taken; if that match is not a Composite the cast yields null
						// and the current choice stays as it was.
						var group = ParametersModel.MainComponent.ComponetsList.FirstOrDefault( x => x.Name == attr.Value ) as Composite;

						if( group != null ) {
							// Assigning here rebuilds the manager's parameter senders for this
							// group through the ChosenComposite setter.
							currentParameterGroupManager.ChosenComposite = group;
						}
					}
				}
			}
		}

		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml( XmlReader reader ) {
			// Reading through XmlReader is refused; the XmlNode overload above is the only read
			// path.
			throw new System.NotSupportedException();
		}

		public void WriteXml( XmlWriter writer ) {
			writer.WriteStartElement( nodeName );
			writer.WriteAttributeString( NameAttribute, currentParameterGroupManager.ChosenComposite != null ? currentParameterGroupManager.ChosenComposite.Name : string.Empty );
			writer.WriteEndElement();
		}
		private ParametersModel parametersModel;
	}
}
