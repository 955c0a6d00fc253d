// Written from the XAdES processor's callers: the index of the certificate with a given SHA-1 hash, or -1.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		public int FindByHashSHA1(SBTypes.TMessageDigest160 Hash)
		{
			for (int i = 0; i < Count; i++)
				if (SBBufferUtils.__Global.CompareMD160(this[i].GetHashSHA1(), Hash))
					return i;
			return -1;
		}
	}
}
