/*
 * Forwards MoveNext and Reset to an untyped enumerator and, on each read of Current, converts the
 * raw element to a CardReportFilter with the transform given at construction; null elements come
 * back as null without calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
namespace nsoftware.IPWorks {
	public class CardReportFilterEnumerator : System.Collections.Generic.IEnumerator<CardReportFilter>  {

		internal CardReportFilterEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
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
		public CardReportFilter Current {
			get {
				return (CardReportFilter) this.WrapHelper(m_Enumerator.Current);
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
		/// Drops the inner enumerator only; after this, any further call on the object throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			this.m_Enumerator = null;
		}
		#endregion
	}
}
