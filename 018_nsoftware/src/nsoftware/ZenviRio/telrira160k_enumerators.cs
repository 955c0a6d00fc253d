/*
 * Three enumerators adapt an untyped IEnumerator into typed sequences of LineItem, ObjSearchResult
 * and SearchCriteria. Each one forwards MoveNext and Reset to the inner enumerator. Each passes
 * every non-null current element through the WrapDelegate given at construction, then casts the
 * result to its element type.
 */
using System.Collections;
using System.Collections.Generic;
using App.Transactions;
namespace nsoftware.ZenviRio {
	public class LineItemEnumerator
		: IEnumerator<LineItem>, System.Collections.IEnumerator 
		{
		private IEnumerator m_Enumerator = null;
		private WrapDelegate Wrap;
		internal LineItemEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			// A null element comes back as null without calling Wrap, so the delegate never
			// receives null.
			return o == null ? null : Wrap.Invoke(o);
		}
		public LineItem Current { 
			// Wrap runs again on every read of Current, so nothing is cached between reads; if
			// Wrap returns some other type, this cast throws InvalidCastException.
			get { return (nsoftware.ZenviRio.LineItem)WrapHelper(m_Enumerator.Current);}}
		object System.Collections.IEnumerator.Current { 
			// The untyped Current returns the wrapped object without the cast.
			get { return WrapHelper(m_Enumerator.Current);}}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}
		public void Dispose() {
			// Dispose only drops the inner reference, so any later MoveNext, Reset or Current
			// throws NullReferenceException.
			m_Enumerator = null;
		}
	}

	public class ObjSearchResultEnumerator
		: IEnumerator<ObjSearchResult>, System.Collections.IEnumerator 
		{
		private IEnumerator m_Enumerator = null;
		private WrapDelegate Wrap;
		internal ObjSearchResultEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap.Invoke(o);
		}
		public ObjSearchResult Current { 
			// Same wrap-then-cast rule as LineItemEnumerator.Current.
			get { return (nsoftware.ZenviRio.ObjSearchResult)WrapHelper(m_Enumerator.Current);}}
		object System.Collections.IEnumerator.Current { 
			get { return WrapHelper(m_Enumerator.Current);}}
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

	public class SearchCriteriaEnumerator
		: IEnumerator<SearchCriteria>, System.Collections.IEnumerator 
		{
		private IEnumerator m_Enumerator = null;
		private WrapDelegate Wrap;
		internal SearchCriteriaEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap.Invoke(o);
		}
		public SearchCriteria Current { 
			// Same wrap-then-cast rule as LineItemEnumerator.Current.
			get { return (nsoftware.ZenviRio.SearchCriteria)WrapHelper(m_Enumerator.Current);}}
		object System.Collections.IEnumerator.Current { 
			get { return WrapHelper(m_Enumerator.Current);}}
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
