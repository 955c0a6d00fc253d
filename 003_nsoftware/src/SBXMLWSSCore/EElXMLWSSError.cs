// Written from its callers (absent from the first commit): the WS-Security unit's error class (its __Global's
// Id helpers, in Core/XMLFormatSettings.cs, raise it).
namespace SBXMLWSSCore
{
	public class EElXMLWSSError : SBXMLDefs.EElXMLError
	{
		public EElXMLWSSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElXMLWSSError(int AErrorCode, string AFormat, params object[] AArgs) : base(AErrorCode, string.Format(AFormat, AArgs)) { }
	}
}
