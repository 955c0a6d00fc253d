/*
 * Adapts a non-generic enumerator into a typed SevenZipFile enumerator. MoveNext and Reset are
 * forwarded unchanged, and each item read through Current is passed through the supplied filter
 * and then cast.
 */
using System;
using System.Collections;
using Archiving;

namespace nsoftware.@async.RalnoLor {
	/// <summary>
	/// Enumerator class for SevenZipFile objects.	
	/// </summary>
	public class SevenZipFileEnumerator : System.Collections.Generic.IEnumerator<SevenZipFile>, IDisposable {
		private ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
	
			
		internal SevenZipFileEnumerator(System.Collections.IEnumerator enumerator, ObjectFilter wrap)		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			// Null items skip the filter and stay null; a non-null item goes through the filter
			// again on every read of Current.
			return (o == null) ? null : Wrap(o);
		}
	
		public SevenZipFile Current {
			get { return (SevenZipFile) WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {  return m_Enumerator.MoveNext(); }
			
		public void Reset() { m_Enumerator.Reset(); }

		public void Dispose() { m_Enumerator = null; }
	}
}
