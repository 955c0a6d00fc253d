// Minimal declaration written for SBX509 (issue 21): TElMemoryCertStorage is absent from the first commit (the storage family,
// TElCustomCertStorage, is absent too). Only the members SBX509 calls on the PKCS#7/#12 messages' certificate lists: the list
// itself (Add copies the certificate, as a storage does); chain building and lookup raise EElCertStorageError "unsupported".
namespace SBCustomCertStorage
{
	public class TElMemoryCertStorage : SBBaseClasses.TSBDisposableBase
	{
		readonly System.Collections.Generic.List<SBX509.TElX509Certificate> FList = new System.Collections.Generic.List<SBX509.TElX509Certificate>();

		public int Count
		{
			get { return FList.Count; }
		}

		public SBX509.TElX509Certificate this[int Index]
		{
			get { return FList[Index]; }
		}

		public int Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey)
		{
			SBX509.TElX509Certificate Copy = new SBX509.TElX509Certificate(null);
			Certificate.Clone(Copy, CopyPrivateKey);
			FList.Add(Copy);
			return FList.Count - 1;
		}

		public int ChainCount
		{
			get { throw new EElCertStorageError("Certificate chains are not supported"); }
		}

		public int get_Chains(int Index)
		{
			throw new EElCertStorageError("Certificate chains are not supported");
		}

		public int FindFirst(TElCertificateLookup Lookup)
		{
			throw new EElCertStorageError("Certificate lookup is not supported");
		}
	}
}
