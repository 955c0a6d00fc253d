// Written from its callers (TElCertificateRequest raises it with a message): the SBPKCS10 unit's error class is absent from the
// first commit.
namespace SBPKCS10
{
	public class EElCertificateRequestError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCertificateRequestError(string AMessage) : base(AMessage) { }
	}
}
