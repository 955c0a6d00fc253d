using System.Collections;
using System.Collections.Generic;

using nsoftware.RalnoLor;

namespace nsoftware.@async.RalnoLor {
	/// <summary>A type-safe enumerator for XMLNamespace.</summary>	
	public class XMLNamespaceEnumerator : IEnumerator<XMLNamespace> {
		private Archiving.ObjectFilter Wrap;
		private IEnumerator m_Enumerator = null;
		internal XMLNamespaceEnumerator(IEnumerator enumerator, Archiving.ObjectFilter wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}
		/// <summary>
		/// Null items are returned as null without calling the wrap delegate.
		/// </summary>
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		///<summary>The current item in the collection.</summary>
		public XMLNamespace Current {
			get {
				// The cast throws InvalidCastException if the wrap delegate returns something
				// other than an XMLNamespace.
				return (XMLNamespace) WrapHelper(m_Enumerator.Current);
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
