// Written from its callers: the unit's exception is absent everywhere. TTalveLixManager/Signature raise it with
// a code from the unit's 0x2400 range and a message, or a message format with two integers.
namespace SBAuthenticode
{
	public class ETalveLixError : SBBaseClasses.ESecureBlackboxError
	{
		public ETalveLixError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public ETalveLixError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
