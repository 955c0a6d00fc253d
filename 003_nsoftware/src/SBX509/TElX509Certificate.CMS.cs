// Written from its callers (SBCMS' ATS hash index check): the certificate's hash.
namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>The hash of the certificate's DER with HashAlgorithm.</summary>
		public byte[] GetCertificateHash(int HashAlgorithm)
		{
			byte[] data = CertificateBinary;
			SBHashFunction.TElHashFunction hf = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			hf.Update(data, 0, data == null ? 0 : data.Length);
			return hf.Finish();
		}
	}
}
