/*
 * Wraps a dictionary enumerator so that keys come through unchanged while each value is passed
 * through a selector delegate whenever it is read. Movement and reset go straight to the wrapped
 * enumerator, and Current yields a fresh entry. A separate class holds a static string-to-int
 * table.
 */
using System.Collections;
using System.Collections.Generic;

namespace ipw200K
{
	internal sealed class SelectingDictionaryEnumerator : IDictionaryEnumerator, IEnumerator
	{
		private SelectorMethod selector;
		private IDictionaryEnumerator inner = null;

		internal SelectingDictionaryEnumerator(IDictionaryEnumerator source, SelectorMethod selector)
		{
			inner = source;
			this.selector = selector;
		}

		private object Select(object o)
		{
			// Null values skip the selector, so the delegate never receives null.
			return o == null ? null : this.selector(o);
		}

		public DictionaryEntry Entry
		{
			get { return new DictionaryEntry(Key, Value); }
		}

		public object Key
		{
			get { return inner.Key; }
		}

		public object Value
		{
			get { return Select(inner.Value); }
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public void Reset()
		{
			inner.Reset();
		}

		public object Current
		{
			get { return Entry; }
		}
	}

	internal sealed class KeywordTable
	{
		internal static Dictionary<string, int> Lookup;
	}
}
