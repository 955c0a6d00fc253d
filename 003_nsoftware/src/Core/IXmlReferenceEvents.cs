// Written from its callers (issue 21): the event sink Core.XmlSignerComponent hands its events to (XMLSigner implements it).
// Its members are those of the copy in Collections (Collections/_defs_.cs, not built), in the namespace the callers name.
namespace Core
{
	public interface IXmlReferenceEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireResolveReference(int ReferenceIndex, string URI);
		void FireFormatText(string[] Text, int TextType, int Level, string Path);
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
		void FireNotification(string EventID, string EventParam);
	}
}
