/*
 * Adapts an untyped enumerator into an IEnumerator<LDAPAttribute>: each non-null element goes
 * through the supplied transform whenever Current is read, while moving and resetting go straight
 * to the inner enumerator.
 */
namespace nsoftware.IPWorks {
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public class LDAPAttributeEnumerator : IEnumerator<LDAPAttribute>
	{
		IEnumerator m_Enumerator;
		CertificateTools.ObjectTransform Wrap;

		internal LDAPAttributeEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o != null ? this.Wrap(o) : null;
		}

		public LDAPAttribute Current {
			get { return (LDAPAttribute) WrapHelper(m_Enumerator.Current); }
		}

		object System.Collections.IEnumerator.Current {
			get { return WrapHelper(m_Enumerator.Current); }
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		public void Dispose() {
			// Drops the inner enumerator without disposing it; the instance can't be used
			// afterwards.
			m_Enumerator = null;
		}
	}

}
