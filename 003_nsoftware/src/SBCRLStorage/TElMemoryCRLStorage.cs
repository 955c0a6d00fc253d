// Absent from the first commit, written from its callers (SBPKCS7's messages, SBMessages, TElCRLCacheStorage's
// FList): the in-memory CRL storage over the first-commit TElCustomCRLStorage. It holds copies of the CRLs added to it.
namespace SBCRLStorage
{
	public class TElMemoryCRLStorage : TElCustomCRLStorage
	{
		protected internal SBLists.ArrayList FList = new SBLists.ArrayList();

		public TElMemoryCRLStorage() : base()
		{
		}

		public TElMemoryCRLStorage(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}

		protected internal override int GetCount()
		{
			return FList.Count;
		}

		public override SBCRL.TElAbstractCRL GetCRL(int Index)
		{
			return FList[Index] as SBCRL.TElAbstractCRL;
		}

		public override int Add(SBCRL.TElAbstractCRL CRL)
		{
			SBCRL.TElCertificateRevocationList Copy = new SBCRL.TElCertificateRevocationList();
			Copy.Assign(CRL);
			return FList.Add(Copy);
		}

		public override void Remove(int Index)
		{
			object c = FList[Index];
			FList.RemoveAt(Index);
			SBUtils.__Global.FreeAndNil(ref c);
		}

		public override void Clear()
		{
			while (FList.Count > 0)
				Remove(FList.Count - 1);
		}

		public override int IndexOf(SBCRL.TElAbstractCRL Crl)
		{
			return FList.IndexOf(Crl);
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}
