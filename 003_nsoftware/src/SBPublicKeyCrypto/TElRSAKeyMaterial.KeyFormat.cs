namespace SBPublicKeyCrypto
{
	// Written from its caller (CertificateManager's engine): the key format the provider key reports.
	public partial class TElRSAKeyMaterial
	{
		public TSBRSAKeyFormat KeyFormat
		{
			get
			{
				byte[] f = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KEYFORMAT, null);
				if (SBBufferUtils.__Global.CompareContent(f, (byte[])SBCryptoProvBuiltInPKI.__Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
					return TSBRSAKeyFormat.rsaPSS;
				if (SBBufferUtils.__Global.CompareContent(f, (byte[])SBCryptoProvBuiltInPKI.__Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
					return TSBRSAKeyFormat.rsaOAEP;
				return TSBRSAKeyFormat.rsaPKCS1;
			}
		}
	}
}
