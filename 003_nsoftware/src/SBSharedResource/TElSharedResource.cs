// Written from its callers (the SBSharedResource unit is absent from the first commit): the many-readers /
// one-writer lock the XML transform registry takes (WaitToRead / WaitToWrite, then Done).
using System.Threading;

namespace SBSharedResource
{
	public class TElSharedResource : SBBaseClasses.TSBDisposableBase
	{
		readonly ReaderWriterLockSlim FLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		/// <summary>The SSH client's thread-safety switch: held (the lock is always taken).</summary>
		public bool Enabled { get; set; } = true;

		public void WaitToRead() { FLock.EnterReadLock(); }

		public void WaitToWrite() { FLock.EnterWriteLock(); }

		// Releases the lock the calling thread took last.
		public void Done()
		{
			if (FLock.IsWriteLockHeld)
				FLock.ExitWriteLock();
			else if (FLock.IsReadLockHeld)
				FLock.ExitReadLock();
		}
	}
}
