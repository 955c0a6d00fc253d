// Written from their callers (the certificate validator): the position of a response object in the storage and the
// read lock the validator takes around its searches.
namespace SBOCSPStorage
{
	public partial class TElOCSPResponseStorage
	{
		readonly System.Threading.ReaderWriterLockSlim FValidatorLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

		public int IndexOf(SBOCSPClient.TElOCSPResponse Response)
		{
			for (int i = 0; i < Count; i++)
				if (ReferenceEquals(this[i], Response))
					return i;
			return -1;
		}

		public void BeginRead() { FValidatorLock.EnterReadLock(); }

		public void EndRead() { FValidatorLock.ExitReadLock(); }
	}
}
