// The hash OID the DC X.509 sign handler sets for the DigestInfo prefix (SBDCPSKServer.cs); it is the
// crypto's hash algorithm by OID.
namespace SBPublicKeyCrypto
{
	public partial class TElRSAPublicKeyCrypto
	{
		public byte[] HashFuncOID
		{
			get { return SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm); }
			set { HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value); }
		}
	}
}
