/*
 * Gives typed SalesOrderItem access over an untyped enumerator: the inner enumerator does all the
 * stepping, while Current converts its raw element with the Wrap delegate and leaves null as null.
 */
namespace nsoftware.ZenviRio {
    using System.Collections;
    using System.Collections.Generic;
	public class SalesOrderItemEnumerator : IEnumerator<SalesOrderItem> {
		private App.Transactions.WrapDelegate Wrap;
		
		private IEnumerator m_Enumerator = null;
		internal SalesOrderItemEnumerator(IEnumerator enumerator, App.Transactions.WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			return (o == null)? null: Wrap(o);
		}
		public SalesOrderItem Current { get {
					return (SalesOrderItem)WrapHelper(m_Enumerator.Current);
			} }
		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the reference to the inner enumerator, so any call made after this throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
}
