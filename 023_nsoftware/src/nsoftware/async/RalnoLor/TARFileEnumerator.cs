/*
 * Gives TARFile typing to a non-generic enumerator, forwarding MoveNext and Reset and filtering
 * each non-null item on every read of Current.
 */
using System;
using System.Collections;
using Archiving;

namespace nsoftware.@async.RalnoLor {
	/// <summary>
	/// Enumerator class for TARFile objects.	
	/// </summary>
	public class TARFileEnumerator : System.Collections.Generic.IEnumerator<TARFile>, IDisposable {
		private ObjectFilter Wrap;
		private System.Collections.IEnumerator m_Enumerator = null;
	
			
		internal TARFileEnumerator(System.Collections.IEnumerator enumerator, ObjectFilter wrap)		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return (o == null) ? null : Wrap(o);
		}
	
		public TARFile Current {
			// If the filter returns something other than a TARFile, this cast throws
			// InvalidCastException.
			get { return (TARFile) WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {  return m_Enumerator.MoveNext(); }
			
		public void Reset() { m_Enumerator.Reset(); }

		/// <summary>
		/// After Dispose the inner enumerator is gone, so any later call throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
}
