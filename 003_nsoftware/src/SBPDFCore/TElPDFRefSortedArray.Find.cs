// The other half of TElPDFRefSortedArray (absent from the repo), written from its callers: the references kept in
// FSortedList ordered by object and generation number for Find, RemoveRef and AddRef.
namespace SBPDFCore
{
	internal partial class TElPDFRefSortedArray
	{
		static long Key(int ObjNumber, int GenNumber)
		{
			return ((long)ObjNumber << 16) | (uint)GenNumber;
		}

		protected internal int InternalFind(int ObjNumber, int GenNumber)
		{
			long k = Key(ObjNumber, GenNumber);
			int lo = 0, hi = FSortedList.Count - 1;
			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				TElPDFRef r = (TElPDFRef)FSortedList[mid];
				long mk = Key(r.ObjNumber, r.GenNumber);
				if (mk == k) return mid;
				if (mk < k) lo = mid + 1; else hi = mid - 1;
			}
			return -1;
		}

		protected internal void AddRef(TElPDFObject v)
		{
			if (v == null)
				return;
			if (!(v is TElPDFRef))
				throw new EElPDFTypeError(720905, "Invalid type {0} in Root object list", SBUtils.__Global.GetObjectClassName(v));
			TElPDFRef r = (TElPDFRef)v;
			long k = Key(r.ObjNumber, r.GenNumber);
			int i = FSortedList.Count;
			while (i > 0)
			{
				TElPDFRef p = (TElPDFRef)FSortedList[i - 1];
				if (Key(p.ObjNumber, p.GenNumber) <= k) break;
				i--;
			}
			FSortedList.Insert(i, r);
			if (k > FMaxValue) FMaxValue = k;
		}
	}
}
