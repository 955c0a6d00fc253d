// Absent from the first commit, written from its callers (SBPKCS7's signed data and CRL/revocation-info reader and
// writer): the in-memory OCSP response storage. It owns the responses added to it.
namespace SBOCSPStorage
{
	public partial class TElOCSPResponseStorage : SBBaseClasses.TSBDisposableBase
	{
		readonly SBLists.ArrayList FList = new SBLists.ArrayList();

		public int Count { get { return FList.Count; } }

		[System.Runtime.CompilerServices.IndexerName("Responses")]
		public SBOCSPClient.TElOCSPResponse this[int Index] { get { return FList[Index] as SBOCSPClient.TElOCSPResponse; } }

		/// <summary>Adds copies of every response to Storage (SBCMS' timestamp validation data).</summary>
		public void ExportTo(TElOCSPResponseStorage Storage)
		{
			for (int i = 0; i < Count; i++)
			{
				SBOCSPClient.TElOCSPResponse r = new SBOCSPClient.TElOCSPResponse();
				r.Assign(this[i]);
				Storage.Add(r);
			}
		}

		public int Add(SBOCSPClient.TElOCSPResponse Response)
		{
			return FList.Add(Response);
		}

		public void Remove(int Index)
		{
			object r = FList[Index];
			FList.RemoveAt(Index);
			SBUtils.__Global.FreeAndNil(ref r);
		}

		public void Clear()
		{
			while (FList.Count > 0)
				Remove(FList.Count - 1);
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}
