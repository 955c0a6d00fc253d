// Written from its caller (absent from the part): the enumerator SalesReceiptItemList hands out, as the
// other item lists have theirs (EstimateItemEnumerator): it wraps each native line as it is reached.
namespace nsoftware.ZenviRio {
	using System.Collections;
	using System.Collections.Generic;
	using App.Transactions;

	public class SalesReceiptItemEnumerator : IEnumerator<SalesReceiptItem> {
		private WrapDelegate Wrap;
		private IEnumerator m_Enumerator = null;

		internal SalesReceiptItemEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		public SalesReceiptItem Current { get { return (SalesReceiptItem)(m_Enumerator.Current == null ? null : Wrap.Invoke(m_Enumerator.Current)); } }
		object IEnumerator.Current { get { return Current; } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		public void Dispose() { m_Enumerator = null; }
	}
}
