/*
 * Keeps a single process-wide kEN in the static field kEi.f and creates it on first request. T
 * checks that field twice, before and after taking the global lock, so only one instance is built
 * and registered. F reports the ready flag, which the constructor always sets.
 */
using SBUtils;
using SBConstants;
using sbx220a;
using SBArrayList;
using SBStrUtils;
using SBX509;
using SBSocket;
using SBPEM;
using SBSSLCommon;
using SBSSLServer;
using SBSSLClient;
using SBPKCS7;
namespace sbx220a
{
	public class kEN
	{
		private bool isReady;

		private void MarkReady()
		{
			this.isReady = true;
		}

		public kEN()
			: base()
		{
			this.MarkReady();
		}

		public static kEN T()
		{
			// The first check avoids taking the lock once the instance exists, and the second
			// check under the lock stops two racing callers from each creating one.
			if (kEi.f == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (kEi.f == null)
					{
						kEi.f = new kEN();
						SBUtils.__Global.RegisterGlobalObject(kEi.f);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return kEi.f;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool F()
		{
			return this.isReady;
		}
	}
}
