/*
 * Adapts an untyped enumerator into a typed one: MoveNext and Reset pass straight through, while
 * every read of Current runs the raw element through the transform given at construction,
 * returning null for null elements without calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
namespace nsoftware.IPWorks {
	public class CardAddressbookInfoEnumerator : System.Collections.Generic.IEnumerator<CardAddressbookInfo>  {

		internal CardAddressbookInfoEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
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
		public CardAddressbookInfo Current {
			get {
				return (CardAddressbookInfo) this.WrapHelper(m_Enumerator.Current);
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
		/// Only drops the inner reference; any later MoveNext, Reset or Current call dereferences
		/// null and throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			this.m_Enumerator = null;
		}
		#endregion
	}
}
