using System.Collections;
using System.Collections.Generic;

using nsoftware.RalnoLor;

namespace nsoftware.@async.RalnoLor {
	/// <summary>A type-safe enumerator for JARFile.</summary>	
	public class JARFileEnumerator : IEnumerator<JARFile> {
		private Archiving.ObjectFilter Wrap;
		private IEnumerator m_Enumerator = null;
		internal JARFileEnumerator(IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}
		/// <summary>
		/// Null items pass through as null and never reach the wrap delegate.
		/// </summary>
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		///<summary>The current item in the collection.</summary>
		public JARFile Current {
			get {
				// The cast throws InvalidCastException if the wrap delegate returns something
				// other than a JARFile.
				return (JARFile) WrapHelper(m_Enumerator.Current);
			}
		}
		
		///<summary>The current item in the collection.</summary>
		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		
		///<summary>Advances to the next item in the collection.</summary>
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		
		///<summary>Restarts the enumeration.</summary>
		public void Reset() {
			m_Enumerator.Reset();
		}
		
		/// <summary>
		/// After this, every other member throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}
}
