// Written from its caller (TElCertificateRequest's remote signing hands the hash to OnRemoteSign and reads the signature back):
// the event type is absent from the first commit.
namespace SBPKCS10
{
	public delegate void TSBCSRRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
}
