// Written from its callers (SBX509Ext, SBX509): EElCertificateError is absent from the first commit.
namespace SBX509Ext
{
	public class EElCertificateError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCertificateError(string AMessage) : base(AMessage) { }
		public EElCertificateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
