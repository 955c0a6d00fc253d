/*
 * Wraps a dictionary enumerator so that keys pass through unchanged and each value is passed to
 * the supplied converter when it is read, while movement and reset go straight to the wrapped
 * enumerator.
 */
using MMq = CertificateTools.ObjectTransform;
using System;
using System.Collections;

namespace talriBex
{
	internal sealed class ConvertingDictionaryEnumerator : IDictionaryEnumerator, IEnumerator
	{
		private MMq converter;
		private System.Collections.IDictionaryEnumerator inner = null;

		internal ConvertingDictionaryEnumerator(System.Collections.IDictionaryEnumerator enumerator, MMq valueConverter)
		{
			inner = enumerator;
			converter = valueConverter;
		}

		protected object Convert(object value)
		{
			// Null values skip the converter and stay null.
			return value == null ? null : converter.Invoke(value);
		}

		// IDictionaryEnumerator

		public System.Collections.DictionaryEntry Entry
		{
			// Builds a new entry on each read, so the converter runs again every time Entry or
			// Current is used; results are not cached.
			get { return new DictionaryEntry(Key, Value); }
		}

		public object Key
		{
			get { return inner.Key; }
		}

		public object Value
		{
			get { return Convert(inner.Value); }
		}

		// IEnumerator

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public void Reset()
		{
			inner.Reset();
		}

		public object Current { get { return Entry; } }
	}
}
