/*
 * Replacement for the outside communication library: the namespaces some files import without
 * using a type from them.
 */
namespace CommunicationClassLibrary
{
}

namespace CommunicationClassLibrary.Communications
{
}

namespace OblaLia.CommunicationClassLibrary.CommunicationStatistics
{
}
