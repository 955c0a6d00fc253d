// Minimal declaration (issue 21): the CAdES processor Core.MailWriter2's remote-signing callback names. The first-commit SBCAdES
// processor is not in the build; the callback is only reached from the S/MIME handler, which is a declaration that raises
// "unsupported", so no processor is ever made. Creating a signature raises "unsupported".
namespace SBCAdES
{
	public delegate void TSBCAdESRemoteSignEvent(object Sender, byte[] Hash, ref byte[] Signature);

	public class TElCAdESSignatureProcessor
	{
		public class TRemoteSigningParams
		{
			public bool ExternalHashCalculation;
			public SBPublicKeyCrypto.TSBRemoteSignatureType SignatureType;
		}

		public class TSignature
		{
			public bool UsePSS;
		}

		public event TSBCAdESRemoteSignEvent OnRemoteSign;
		public bool RemoteSigningMode;
		public readonly TRemoteSigningParams RemoteSigningParams = new TRemoteSigningParams();
		public readonly TSignature Signature = new TSignature();

		public void CreateBaselineB(SBX509.TElX509Certificate Certificate)
		{
			Core.ValueUtilities.ThrowNotSupported();
		}
	}
}
