// Written from its callers (SBOCSPClient's issuer name/key hashes): the OID form of TElHashFunction's constructor with a
// provider only.
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TElHashFunction(byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: this(OID, null, null, CryptoProvider)
		{
		}
	}
}
