// Absent from the first commit: the simple OAuth 2.0 client's error class, written from its callers
// (TElSimpleOAuth2Client raises it with a code and a message, formatted with one string or int parameter).
using SBBaseClasses;

namespace SBSimpleOAuth2
{
	public class EElSimpleOAuth2ClientError : ESecureBlackboxError
	{
		public EElSimpleOAuth2ClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElSimpleOAuth2ClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}
}
