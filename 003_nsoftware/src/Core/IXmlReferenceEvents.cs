// The event sink Core.XmlSignerComponent hands its events to (XMLSigner implements it), under the name the callers use:
// its members are the first-commit App.Events.IXmlReferenceEvents'.
namespace Core
{
	public interface IXmlReferenceEvents : App.Events.IXmlReferenceEvents
	{
	}
}
