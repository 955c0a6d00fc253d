// Minimal declaration (issue 21): the universal certificate storage (certificates of a crypto provider: KMIP, Apple, key vault)
// is absent from the first commit; those providers are declarations whose creation raises "unsupported", so it never holds a
// certificate. Only the members the storage engine names; opening raises.
namespace SBUniversalCertStorage
{
	public class TElUniversalCertificateLookup : SBCustomCertStorage.TElCertificateLookup
	{
		public TElUniversalCertificateLookup(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}
	}

	public class TElUniversalCertStorage : SBBaseClasses.TSBDisposableBase
	{
		static void Unsupported() { throw new EElUniversalCertStorageError("Universal certificate storages are not supported"); }

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider { get; set; }
		public bool ReadOnly { get; set; }
		public int Count { get { return 0; } }
		public SBX509.TElX509Certificate this[int Index] { get { throw new System.ArgumentOutOfRangeException("Index"); } }
		public void Open() { Unsupported(); }
		public void Open(string ID) { Unsupported(); }
		public int Add(SBX509.TElX509Certificate Certificate) { Unsupported(); return -1; }
		public int Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey) { Unsupported(); return -1; }
		public void Remove(int Index) { Unsupported(); }
		public void Clear() { }
		public int FindFirst(TElUniversalCertificateLookup Lookup) { return -1; }
		public int FindNext(TElUniversalCertificateLookup Lookup) { return -1; }
		public SBX509.TElX509CertificateChain BuildChain(SBX509.TElX509Certificate Certificate) { Unsupported(); return null; }
	}
}
