// Written from their callers (SBCMS' revocation values and ATS hash index): CRL comparison and hash.
namespace SBCRL
{
	public abstract partial class TElAbstractCRL
	{
		/// <summary>Whether Other has the same DER encoding.</summary>
		public bool SameCRL(TElAbstractCRL Other)
		{
			return Other != null && SBBufferUtils.__Global.CompareContent(SaveToBuffer(), Other.SaveToBuffer());
		}

		/// <summary>The hash of the CRL's DER with HashAlgorithm.</summary>
		public byte[] GetCRLHash(int HashAlgorithm)
		{
			byte[] data = SaveToBuffer();
			SBHashFunction.TElHashFunction hf = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			hf.Update(data, 0, data == null ? 0 : data.Length);
			return hf.Finish();
		}
	}
}
