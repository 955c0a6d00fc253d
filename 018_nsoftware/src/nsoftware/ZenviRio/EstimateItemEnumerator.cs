/*
 * Presents a non-generic enumerator as a typed EstimateItem sequence. Each item is converted by
 * the wrap delegate on every read of Current, so reading Current twice calls the delegate twice.
 */
namespace nsoftware.ZenviRio{
	using System.Collections;
	using System.Collections.Generic;
	using App.Transactions;

	public class EstimateItemEnumerator : IEnumerator<EstimateItem> {
		
		private WrapDelegate Wrap;

		private System.Collections.IEnumerator m_Enumerator = null;
		
		internal EstimateItemEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap.Invoke(o);
		}
		
		public EstimateItem Current {
			get {
				// The cast throws InvalidCastException if the delegate returns something other
				// than an EstimateItem.
				return (EstimateItem)WrapHelper(m_Enumerator.Current);
			}
		}
		
		object IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		public void Dispose() {
			m_Enumerator = null;
		}

	}

}
