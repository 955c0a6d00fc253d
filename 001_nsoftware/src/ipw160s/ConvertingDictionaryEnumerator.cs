/*
 * Wraps a dictionary enumerator so keys pass through unchanged while each non-null value goes
 * through a supplied converter delegate. Moving and resetting are forwarded to the inner
 * enumerator, which holds the only position state.
 */
using QQy = CertificateTools.ObjectTransform;
using System.Collections;

namespace ipw160s {
sealed class ConvertingDictionaryEnumerator : IDictionaryEnumerator {
	private QQy converter;
	private IDictionaryEnumerator inner = null;

	internal ConvertingDictionaryEnumerator(IDictionaryEnumerator innerEnumerator, QQy valueConverter) {
		inner = innerEnumerator;
		converter = valueConverter;
	}

	protected object ConvertValue(object value) {
		// Null values never reach the converter and stay null.
		return value == null ? null : converter(value);
	}

    public DictionaryEntry Entry {
        get {
            return new DictionaryEntry(Key, Value);
        }
    }

    public object Key {
        get {
            return inner.Key;
        }
    }

    /// <summary>
    /// The converter runs again on every read, not once per entry.
    /// </summary>
    public object Value {
        get {
            return ConvertValue(inner.Value);
        }
    }

	public bool MoveNext() {
        return inner.MoveNext();
    }

	public void Reset() {
        inner.Reset();
    }

    /// <summary>
    /// Returns a boxed DictionaryEntry built from Entry, so its value is converted.
    /// </summary>
    public object Current {
        get {
            return Entry;
        }
	}
}
}
