// Minimal declaration (issue 21): the remote-signing request settings the MessageSigner engine (Core.SignerComponent's
// InitiateAsyncSign) fills; held as values. The first-commit SBDCSec files rest on the absent distributed-cryptography units.
namespace SBDCSec
{
	public class TElDCClientPSKRequestSignatureHandler : SBBaseClasses.TSBDisposableBase
	{
		public string KeyID, KeySecret;
	}

	public class TElDCSecurityParameters
	{
		public TElDCClientPSKRequestSignatureHandler SignatureHandler;
		public bool UseAuthenticatedRequests;
		public int HashAlgorithm;
	}

	public class TElDCParameters : SBBaseClasses.TSBDisposableBase
	{
		public readonly SBRDN.TElRelativeDistinguishedName Parameters = new SBRDN.TElRelativeDistinguishedName();
		public readonly TElDCSecurityParameters SecurityParameters = new TElDCSecurityParameters();
		public Messaging.TSBDCAsyncSignMethod AsyncSignMethod;
		public Messaging.TSBDCRequestedCertificatesOption RequestedCertificates;
		public int PublicKeyAlgorithm;
		public string DocumentID;
	}
}
