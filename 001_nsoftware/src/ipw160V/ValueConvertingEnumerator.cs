/*
 * Wraps a dictionary enumerator so keys and position pass through unchanged, while each value goes
 * through the converter whenever it is read.
 */
using ggB = CertificateTools.ObjectTransform;
using System.Collections;

namespace ipw160V {
  /// <summary>
  /// Dictionary enumerator that converts each value on access.
  /// </summary>
  internal sealed class ValueConvertingEnumerator: IDictionaryEnumerator {
  	
  	private ggB converter;
  	private IDictionaryEnumerator inner = null;
    
    internal ValueConvertingEnumerator(IDictionaryEnumerator source, ggB valueConverter) {
      inner = source;
      converter = valueConverter;
  	}

  	protected object ConvertValue(object value)  {
  		// Null values come back as null without calling the converter, so the converter never
  		// receives null.
  		return value == null ? null : converter.Invoke(value);
  	}
  	
    public DictionaryEntry Entry { get { return new DictionaryEntry(Key, Value); } }
    public object Key { get { return inner.Key; } }
    public object Value { get { return ConvertValue(inner.Value); } }

    public bool MoveNext() {
      return inner.MoveNext();
    }
    
    public void Reset() {
      inner.Reset();
    }

    /// <summary>
    /// Entry rebuilds the pair on each read and nothing is cached, so each read of Current or Entry
    /// runs the converter again.
    /// </summary>
    public object Current { get { return Entry; } }
  }

}
