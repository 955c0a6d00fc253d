/*
 * Lazily builds one shared PKI cache under the global lock and reuses it while it stays alive.
 * Init runs before the instance is stored in G_PKICache, so other callers never see an
 * uninitialized cache.
 */
#region Import directives

using SBBaseClasses;
using SBPKIFormatProvider;
using SBPKIGlobal;
using SBStrUtils;
using SBStructure;
using SBUtils;
using SBX509;
using System.Runtime;

#endregion

namespace SBPKICache
{
#pragma warning disable 109
    public class __Global
    {
        public const string PKI_LIST_FILENAME = "sbbpki.lst";
        public const string PKI_LIST_FILENAME_BAK = "sbbpki.bak";

		internal static TElPKICache G_PKICache;

		public static TElPKICache PKICache() {
			if (!SBUtils.__Global.IsAlive(G_PKICache)) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
				// Checked again inside the lock because another thread may have created the cache
				// while this one waited.
				if (!SBUtils.__Global.IsAlive(G_PKICache)) {
				TElPKICache cache = new TElPKICache();
				SBUtils.__Global.RegisterGlobalObject(cache, 110, null);
				cache.Init();
				G_PKICache = cache;
				}
				}
				finally { SBUtils.__Global.ReleaseGlobalLock(); }
			}
			TElPKICache result = G_PKICache;
			return result;
		}
    }

#pragma warning restore 109
}
