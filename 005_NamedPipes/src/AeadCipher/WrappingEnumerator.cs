using System;
using System.Collections;
using System.Collections.Generic;

namespace AeadCipher {
  // Enumerates an inner enumerator, passing each element through a converter.
  internal class WrappingEnumerator : IEnumerator {
    protected IEnumerator inner;
    protected ObjectFilterCallback filter;
    public WrappingEnumerator(IEnumerator e, ObjectFilterCallback f) { inner = e; filter = f; }
    public virtual object Current { get { object o = inner.Current; return o == null ? null : filter(o); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  internal class ConvertingEnumerator2 : WrappingEnumerator {
    public ConvertingEnumerator2(IEnumerator e, ObjectFilterCallback f) : base(e, f) { }
  }

  // Enumerates the values of a dictionary, converted.
  internal class DictionaryValueEnumerator : WrappingEnumerator {
    public DictionaryValueEnumerator(IDictionaryEnumerator e, ObjectFilterCallback f) : base(e, f) { }
    public override object Current { get { object o = ((IDictionaryEnumerator)inner).Value; return o == null ? null : filter(o); } }
  }

  // Generic view over a non-generic collection (dictionary keys).
  internal class ObjectCollection : ICollection<object> {
    private ICollection inner;
    private bool readOnly;
    public ObjectCollection(ICollection c, bool readOnly) { inner = c; this.readOnly = readOnly; }
    public int Count { get { return inner.Count; } }
    public bool IsReadOnly { get { return readOnly; } }
    public void Add(object item) { throw new NotSupportedException(); }
    public void Clear() { throw new NotSupportedException(); }
    public bool Remove(object item) { throw new NotSupportedException(); }
    public bool Contains(object item) { foreach (object o in inner) if (Equals(o, item)) return true; return false; }
    public void CopyTo(object[] array, int index) { inner.CopyTo(array, index); }
    public IEnumerator<object> GetEnumerator() { foreach (object o in inner) yield return o; }
    IEnumerator IEnumerable.GetEnumerator() { return inner.GetEnumerator(); }
  }
}
