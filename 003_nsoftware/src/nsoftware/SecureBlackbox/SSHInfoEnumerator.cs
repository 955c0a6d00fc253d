/*
 * Presents a non-generic enumerator as a typed SSHInfo enumerator; moves and resets go to the
 * inner enumerator, and Current converts its item through the wrap delegate on every read, so
 * nothing is cached.
 */
namespace nsoftware.SecureBlackbox
{
	public class SSHInfoEnumerator : System.Collections.Generic.IEnumerator<SSHInfo>
	{
		private sbx220w.WrapFunc Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
		internal SSHInfoEnumerator(System.Collections.IEnumerator enumerator, sbx220w.WrapFunc wrap)
		{
			this.m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			return o == null? null : this.Wrap(o);
		}

		public SSHInfo Current
		{
			get { return (SSHInfo)this.WrapHelper(this.m_Enumerator.Current); }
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
			// Only drops the reference; the inner enumerator is neither reset nor disposed.
			this.m_Enumerator = null;
		}
	}
}
