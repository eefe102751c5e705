/*
 * Stand-ins for namespaces of the outside XML, document and model libraries that some files import
 * but take no type from; each only has to exist. (A type in MPProject.MPModelLibrary.GUI.ViewModels
 * also makes MPProject.MPModelLibrary exist.)
 */
namespace OblaLia.GeneralUtils.XMLUtils
{
    internal static class XmlUtilsNamespace { }
}

namespace OblaLia.Classes.Base
{
    internal static class ClassesBaseNamespace { }
}

namespace MPProject.MPXMLLibrary
{
    internal static class MPXmlLibraryNamespace { }
}

namespace MPProject.MPModelLibrary.GUI.ViewModels
{
    internal static class MPModelViewModelsNamespace { }
}

namespace Calmelia.MpXml
{
    internal static class MpXmlNamespace { }
}

namespace DocumentXMLLibrary
{
    internal static class DocumentXmlLibraryNamespace { }
}
