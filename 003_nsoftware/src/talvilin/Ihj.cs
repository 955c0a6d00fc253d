/*
 * Mutable record that ties an IQy entry to an owning Ihv, a long index and a marked flag. Owner
 * and index have only setters, while entry and marked can be both read and written.
 */
using System.Net.Sockets;

using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

namespace talvilin
{
	internal sealed class Ihj
	{
		protected internal Ihv owner = null;

		protected internal long index = 0;

		protected internal IQy entry = null;

		protected internal bool marked = false;

		public void Y(Ihv value)
		{
			this.owner = value;
		}

		public void U(long value)
		{
			this.index = value;
		}

		public IQy K()
		{
			return this.entry;
		}

		public void f(IQy value)
		{
			this.entry = value;
		}

		public bool B()
		{
			return this.marked;
		}

		public void A(bool value)
		{
			this.marked = value;
		}
	}
}
