/*
 * Zy with code 310, caught as cancellation during archive writes and extraction.
 */
using System.Security.Cryptography;

using nsoftware.RalnoLor;
using nsoftware.Async;

namespace ipz220c{
    internal sealed class DDG: Zy
	{
		public DDG(string v): base (310, v) {}
	}
}
