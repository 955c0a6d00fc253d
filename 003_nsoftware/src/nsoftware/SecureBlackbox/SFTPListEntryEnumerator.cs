/*
 * Adapts a non-generic enumerator into a typed SFTPListEntry enumerator: MoveNext and Reset pass
 * straight through, and each read of Current converts the inner item with the supplied wrap
 * delegate.
 */
namespace nsoftware.SecureBlackbox
{
	public class SFTPListEntryEnumerator : System.Collections.Generic.IEnumerator<SFTPListEntry>
	{
		private sbx220w.WrapFunc Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal SFTPListEntryEnumerator(System.Collections.IEnumerator enumerator, sbx220w.WrapFunc wrap)
		{
			this.m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			// Null items stay null and never reach the delegate.
			return o == null? null : this.Wrap(o);
		}

		public SFTPListEntry Current
		{
			// The cast throws if the delegate returns something other than an SFTPListEntry.
			get { return (SFTPListEntry)this.WrapHelper(this.m_Enumerator.Current); }
		}
		object System.Collections.IEnumerator.Current
		{
			get { return this.WrapHelper(this.m_Enumerator.Current);}
		}

		public bool MoveNext()
		{
			return this.m_Enumerator.MoveNext();
		}

		public void  Reset()
		{
			this.m_Enumerator.Reset();
		}

		public void  Dispose()
		{
			this.m_Enumerator = null;
		}
	}
}
