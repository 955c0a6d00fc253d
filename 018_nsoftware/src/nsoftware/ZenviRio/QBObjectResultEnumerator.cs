/*
 * Adapts an untyped enumerator into a typed one over QBObjectResult: stepping is forwarded
 * unchanged, and each element is converted through the supplied Wrap delegate when read.
 */
namespace nsoftware.ZenviRio {
    using System.Collections;
    using System.Collections.Generic;
	public class QBObjectResultEnumerator : IEnumerator<QBObjectResult> {
		private App.Transactions.WrapDelegate Wrap;
		
		private IEnumerator m_Enumerator = null;
		internal QBObjectResultEnumerator(IEnumerator enumerator, App.Transactions.WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		/// <summary>
		/// Null elements bypass Wrap and come back as null, so the delegate is only ever handed
		/// non-null objects.
		/// </summary>
		protected object WrapHelper(object o) {
			return (o == null)? null: Wrap(o);
		}
		public QBObjectResult Current { get {
					return (QBObjectResult)WrapHelper(m_Enumerator.Current);
			} }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		public void Dispose() { m_Enumerator = null; }
	}
}
