// Minimal declaration (issue 21): the S/MIME part handler the mail engines name. The first-commit SBSMIMECore unit is not in the
// build (it needs the CMS message and certificate storage units), so a handler cannot be made: its constructor raises
// "unsupported", and signed or encrypted mail is not written or opened.
namespace SBSMIMECore
{
	public class TElMessagePartHandlerSMime : SBMIME.TElMessagePartHandler
	{
		public TElMessagePartHandlerSMime(object Owner)
		{
			Core.ValueUtilities.ThrowNotSupported();
		}

		// What Core.MailLoader reads from a handler that decoded a signed or encrypted part; never reached, as no handler is made.
		public bool IsError;
		public int ResultCode, Errors, DecoderCryptAlgorithm, DecoderHashAlgorithm;
		public bool DecoderSignIsCorrectly;
		public System.DateTime DecoderSignTime;
		public SBLists.ArrayList DecoderCertIDs;
		public SBCustomCertStorage.TElCustomCertStorage DecoderSignCertStorage, CertificatesStorage;
		public SBMIME.TElMessagePart DecodedPart;

		public bool DecoderIsCrypted() { return false; }

		public bool DecoderIsSigned() { return false; }

		public int Decode(bool bForce)
		{
			Core.ValueUtilities.ThrowNotSupported();
			return 0;
		}
	}
}
