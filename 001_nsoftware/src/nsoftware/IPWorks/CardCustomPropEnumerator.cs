/*
 * Turns an untyped enumerator into one over CardCustomProp: MoveNext and Reset are forwarded
 * unchanged, and each read of Current passes the raw element through the supplied transform,
 * except that null is returned as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
namespace nsoftware.IPWorks {
	public class CardCustomPropEnumerator : System.Collections.Generic.IEnumerator<CardCustomProp>  {

		internal CardCustomPropEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
			this.m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected Object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}

		private IEnumerator m_Enumerator;
		private ObjectTransform Wrap;
		#region IEnumerator Methods
		public CardCustomProp Current {
			get {
				return (CardCustomProp) this.WrapHelper(m_Enumerator.Current);
			}
		}
		Object IEnumerator.Current {
			get {
				return this.WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Clears only the inner reference, so a later MoveNext, Reset or Current call throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			this.m_Enumerator = null;
		}
		#endregion
	}
}
