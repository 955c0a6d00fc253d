// Written from its callers (Core.ArrayCache in SBCryptoProvBuiltIn/SBCryptoProvBuiltin.cs): the SBSharedResource unit is absent
// from the first commit. A shared resource is a reader/writer lock; the pool hands them out. Only the members that file calls.
using System.Threading;

namespace SBSharedResource
{
	public class TElSharedResource
	{
		readonly ReaderWriterLockSlim FLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		public void WaitToWrite()
		{
			FLock.EnterWriteLock();
		}

		/// <summary>Ends the access begun last by this thread.</summary>
		public void Done()
		{
			if (FLock.IsWriteLockHeld)
				FLock.ExitWriteLock();
			else if (FLock.IsReadLockHeld)
				FLock.ExitReadLock();
		}
	}

	public class TElSharedResourcePool
	{
		public TElSharedResource Acquire()
		{
			return new TElSharedResource();
		}

		public void NeoReleaseAndNil(ref TElSharedResource Resource)
		{
			Resource = null;
		}
	}

	public static class __Global
	{
		static readonly TElSharedResourcePool FPool = new TElSharedResourcePool();

		public static TElSharedResourcePool SharedResourcePool()
		{
			return FPool;
		}
	}
}
