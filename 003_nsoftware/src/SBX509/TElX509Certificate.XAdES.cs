// Written from its callers (SBXMLAdES's certificate IDs with the MD5 digest method).
namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// The MD5 hash of the whole encoded certificate.
		/// </summary>
		public SBTypes.TMessageDigest128 GetHashMD5()
		{
			return SBMD.__Global.HashMD5(CertificateBinary);
		}
	}
}
