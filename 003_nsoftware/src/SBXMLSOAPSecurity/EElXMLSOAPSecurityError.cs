// Written from its callers (absent from the first commit): the SOAP security error the signature handlers
// raise.
namespace SBXMLSOAPCore
{
	public class EElXMLSOAPSecurityError : EElXMLSOAPError
	{
		public EElXMLSOAPSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
