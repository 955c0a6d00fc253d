/*
 * Lazily creates one process-wide SSL session cache. The first caller builds and registers it
 * under the global lock, and later calls return the same instance.
 */
#region Import directives

using SBSimpleSSL;
using SBUtils;

#endregion

namespace SBSSLSessionCache
{
#pragma warning disable 109
    public class __Global
    {
        public const int DefaultPurgeInterval = 60;

		public static TElSSLSessionCache SSLSessionCache() {
			if (G_SSLSessionCache == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try {
				// This second null test stops two threads that race past the first test from each
				// creating an instance.
				if (G_SSLSessionCache == null)
				{
				G_SSLSessionCache = new TElSSLSessionCache();
				SBUtils.__Global.RegisterGlobalObject(G_SSLSessionCache);
				}
				}
				finally { SBUtils.__Global.ReleaseGlobalLock(); }
			}
			TElSSLSessionCache result = G_SSLSessionCache;
			return result;
		}

        internal static TElSSLSessionCache G_SSLSessionCache = null;
    }

#pragma warning restore 109
}
