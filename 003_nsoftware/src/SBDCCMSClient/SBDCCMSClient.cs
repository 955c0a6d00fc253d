/*
 * Before- and after-signing callbacks that receive the CMS signature, plus the pkcs7
 * signature-type name and a not-found message.
 */
using SBCustomCertStorage;
using SBX509;
using SBCMS;

namespace SBDCCMSClient
{
	public delegate void TSBDCAfterCMSSignEvent(object Sender, SBCMS.TElCMSSignature Sig);

	public delegate void TSBDCBeforeCMSSignEvent(object Sender, SBCMS.TElCMSSignature Sig);

	public static class __Global
	{
		public const string SB_DC_SIGTYPE_PKCS7 = "pkcs7";
		public const string SNoSigningCertificateFound = "No signing certificate found"/* Do not localize */;
	}

}
