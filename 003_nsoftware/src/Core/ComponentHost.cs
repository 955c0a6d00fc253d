// Written from its callers: the marker interface of a public component that hosts an engine (PDFVerifier
// declares it; Core.PdfVerifier takes such an owner as its validation listener). It has no members.
namespace Core
{
	public interface ComponentHost
	{
	}
}
