using System;
using System.Collections;
using System.Collections.Generic;

namespace NamedPipes {
  // Enumerates the values of a dictionary, passed through a converter.
  internal class WrappingEnumerator : IEnumerator {
    private IDictionaryEnumerator inner;
    private ObjectTransform wrap;
    public WrappingEnumerator(IDictionaryEnumerator e, ObjectTransform w) { inner = e; wrap = w; }
    public object Current { get { object o = inner.Value; return o == null ? null : wrap(o); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  // Enumerates a list, passing each element through a converter.
  internal class WrappingListEnumerator : IEnumerator {
    private IEnumerator inner;
    private ObjectTransform wrap;
    public WrappingListEnumerator(IEnumerator e, ObjectTransform w) { inner = e; wrap = w; }
    public object Current { get { object o = inner.Current; return o == null ? null : wrap(o); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  // Generic view over a non-generic collection (dictionary keys).
  internal class KeyCollectionView : ICollection<object> {
    private ICollection inner;
    private bool readOnly;
    public KeyCollectionView(ICollection c, bool readOnly) { inner = c; this.readOnly = readOnly; }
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
