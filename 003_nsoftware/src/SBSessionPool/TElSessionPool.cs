// Absent from the first commit: the TLS servers' session pool, written from its callers (Core/TlsServerHost.cs,
// the simple SSL server): the written TLS engine resumes no sessions, so the pool is held and stays empty.
using SBBaseClasses;

namespace SBSessionPool
{
	public class TElSessionPool : TSBDisposableBase
	{
	}
}
