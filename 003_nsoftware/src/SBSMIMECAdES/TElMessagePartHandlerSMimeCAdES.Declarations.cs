using System;

// Minimal declaration (issue 21): the members Core.MailWriter2's S/MIME setup names. The first-commit Message.SMimeCAdES.cs is
// not in the build (SBSMIMECore, CMS and CAdES units); the handler's constructor (SBSMIMECore's declaration) raises
// "unsupported", so signing or encrypting a message fails before any setting is made.
namespace SBSMIMECAdES
{
	public delegate void TSBSMimeCAdESSign(object Sender, SBCAdES.TElCAdESSignatureProcessor Processor);

	public class TElMessagePartHandlerSMimeCAdES : SBSMIMECore.TElMessagePartHandlerSMime
	{
		public TElMessagePartHandlerSMimeCAdES(object Owner) : base(Owner)
		{
		}

		public bool EncoderSigned, EncoderSignOnlyClearFormat, EncoderSignBeforeCrypt, EncoderSignRootHeader, EncoderIgnoreCertAddress;
		public bool EncoderIncludeCertificate, EncoderIncludeIssuerCertificates, EncoderCrypted, EncoderAlignEncryptedKey, UseCAdES;
		public string EncoderMicalg;
		public DateTime EncoderSignTime;
		public int EncoderCryptBitsInKey, EncoderCryptAlgorithm, SigningCertIndex;
		public SBCustomCertStorage.TElMemoryCertStorage EncoderSignCertStorage, EncoderCryptCertStorage;
		public event TSBSMimeCAdESSign OnSign;
	}
}
