// Written from its callers (TElCertificateRevocationList's load, assign and edit paths; SBCRL.__Global.CRLObjectFactory): the CRL
// object factory is absent from the first commit. Only the members called. It shares no copies: LoadAndAcquireCRL loads the CRL
// itself (uncached), so a CRL never gets a cached object; ReleaseCRL and MakeMutableCRL detach a CRL that has one, and
// AssignAndAcqureCRL (reached only through such a CRL) reloads the target from the source's binary.
namespace SBCRL
{
	public partial class TElCRLObjectFactory : SBBaseClasses.TSBDisposableBase
	{
		// The global setting Core.ProviderSettings reads and writes; this factory keeps no shared copies, so it is only held.
		public bool UseObjectCaching;

		public int LoadAndAcquireCRL(TElAbstractCRL CRL, byte[] Buffer, int StartIndex, int Size)
		{
			return CRL.LoadFromBufferUncached(Buffer, StartIndex, Size);
		}

		public void ReleaseCRL(TElAbstractCRL CRL)
		{
			CRL.FCachedObject = null;
		}

		/// <summary>Gives the CRL its own copy of the data it read through its cached object.</summary>
		public void MakeMutableCRL(TElAbstractCRL CRL)
		{
			TElAbstractCRL Cached = CRL.FCachedObject;
			if (Cached == null)
				return;
			CRL.FCachedObject = null;
			byte[] Binary = Cached.FCRLBinary;
			CRL.LoadFromBufferUncached(Binary, 0, Binary == null ? 0 : Binary.Length);
		}

		public void AssignAndAcqureCRL(TElAbstractCRL Source, TElAbstractCRL Dest)
		{
			byte[] Binary = Source.CRLBinary;
			Dest.LoadFromBufferUncached(Binary, 0, Binary == null ? 0 : Binary.Length);
		}
	}
}
