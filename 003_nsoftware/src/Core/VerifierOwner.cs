// Written from its callers (absent from the first commit): the marker the XAdESVerifier component carries so that
// its engine (Core.XAdesVerifier.AttachOwner) routes the signature validation events to it.
namespace Core
{
	public interface VerifierOwner
	{
	}
}
