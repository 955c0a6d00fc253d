// Written from its caller (issue 21, TElIMAPClient.GetStreamFromMessage): the SBMIME unit's error class, absent from every
// file of the repo. Only the constructor called; it forwards to ESecureBlackboxError.
namespace SBMIME
{
	public class EElMIMEError : SBBaseClasses.ESecureBlackboxError
	{
		public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	}
}
