// Written from its callers (the SBSharedResource unit is absent from the first commit): the pool the units take
// their reader/writer locks from (FTP listing cache, SSH forwarding, OCSP/trusted-list factories): Acquire hands out a
// lock, a released one is kept for the next Acquire.
using System.Collections.Generic;

namespace SBSharedResource
{
	public class TElSharedResourcePool
	{
		readonly Stack<TElSharedResource> FFree = new Stack<TElSharedResource>();

		public TElSharedResource Acquire()
		{
			lock (FFree)
				return FFree.Count > 0 ? FFree.Pop() : new TElSharedResource();
		}

		public void ReleaseAndNil(ref TElSharedResource Resource)
		{
			if (Resource != null)
			{
				lock (FFree)
					FFree.Push(Resource);
			}
			Resource = null;
		}

		public void NeoReleaseAndNil(ref TElSharedResource Resource)
		{
			ReleaseAndNil(ref Resource);
		}
	}

	public class __Global
	{
		static readonly TElSharedResourcePool FPool = new TElSharedResourcePool();

		public static TElSharedResourcePool SharedResourcePool()
		{
			return FPool;
		}
	}
}
