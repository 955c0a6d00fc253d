/*
 * Presents a non-generic enumerator as an IEnumerator of QWCFileInfo, forwarding MoveNext and
 * Reset and passing each element through Wrap when Current is read.
 */
namespace nsoftware.ZenviRio {
    using System.Collections;
    using System.Collections.Generic;
	public class QWCFileInfoEnumerator : IEnumerator<QWCFileInfo> {
		private App.Transactions.WrapDelegate Wrap;
		
		private IEnumerator m_Enumerator = null;
		internal QWCFileInfoEnumerator(IEnumerator enumerator, App.Transactions.WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			return (o == null)? null: Wrap(o);
		}
		/// <summary>
		/// Wrap runs again on every read, with no caching; if it returns something other than a
		/// QWCFileInfo, the cast throws InvalidCastException.
		/// </summary>
		public QWCFileInfo Current { get {
					return (QWCFileInfo)WrapHelper(m_Enumerator.Current);
			} }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		public void Dispose() { m_Enumerator = null; }
	}
}
