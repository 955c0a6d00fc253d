namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>The DER-encoded issuer Name (written from its callers: the Office CryptoAPI signature's IssuerBlob).</summary>
		public byte[] WriteIssuer()
		{
			return FIssuerRDN.SaveToBuffer();
		}
	}
}
