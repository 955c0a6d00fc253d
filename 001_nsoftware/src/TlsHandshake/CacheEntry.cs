/*
 * Holds a cached certificate list with its key and file timestamp.
 */
using Common;

namespace TlsHandshake
{
	internal class CacheEntry
	{
		public System.Collections.Generic.List<Certificate2> Pages;
		public long Version = 0;
		public string Key = "";
	}
}
