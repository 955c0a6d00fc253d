// Written from its callers (SBErrors.TElErrorList): TElCriticalSection is absent from the first commit. Only the members called:
// a re-entrant lock (System.Threading.Monitor).
namespace SBThreading
{
	public class TElCriticalSection : SBBaseClasses.TSBDisposableBase
	{
		readonly object FLock = new object();

		public void Acquire()
		{
			System.Threading.Monitor.Enter(FLock);
		}

		public void Release()
		{
			System.Threading.Monitor.Exit(FLock);
		}
	}
}
