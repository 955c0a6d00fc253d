/*
 * Pairs a numeric id and a name with an in-memory certificate storage filled from a JJN list. R
 * builds a new storage and copies each entry into it. L passes the storage to aT.j and then drops
 * the reference.
 */
using SBCustomCertStorage;
using SBX509;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	internal sealed class JNe
	{
		public SBCustomCertStorage.TElMemoryCertStorage A;

		public long y;

		public string C;

		/// <summary>
		/// A null list leaves the storage empty; otherwise each element's sT() result is added with
		/// false as the second argument, e.g. a count of 3 adds indices 0, 1 and 2.
		/// </summary>
		public void R(long id, string name, JJN certificates)
		{
			A = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			if (certificates != null)
			{
				int last = certificates.get_Count() - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						A.Add(certificates.Y(index).sT(), false);
						index++;
					}
					while (index != last);
				}
			}
			y = id;
			C = name;
		}

		public void L()
		{
			object storage = A;
			aT.j(ref storage);
			A = (SBCustomCertStorage.TElMemoryCertStorage)storage;
			A = null;
		}
	}
}
