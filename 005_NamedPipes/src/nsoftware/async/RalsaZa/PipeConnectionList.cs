/*
 * Holds native connection objects in its own ArrayList and presents them as PipeConnection. Values
 * are unwrapped on the way in and wrapped again on every read, so each read yields a new wrapper
 * around the stored object. The read-only flag blocks Add, Remove and Clear but leaves reads and
 * enumeration open.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.RalsaZa {
  public sealed class PipeConnectionList : ICollection<PipeConnection> {
    
    /* ICollection implementation */
    
    internal PipeConnectionList(ICollection list, bool readOnly) {
      // Copies the source collection, so later changes to it do not show up in this list.
      m_List = new ArrayList(list);
      this.readOnly = readOnly;
    }
    
    private IList m_List;
    private bool readOnly;

    public void Add(PipeConnection value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }
    
    public bool Contains(PipeConnection value) { return m_List.Contains(UnwrapHelper(value)); }
    
    public bool Remove(PipeConnection value) {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      // The result comes from a membership check made before removal; both steps compare the
      // unwrapped native object, so any wrapper around the same object matches.
      bool result = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return result;
    }

    public void CopyTo(PipeConnection[] array, int index) {
      IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(e.Current), index++);
    }  
    
    public IEnumerator<PipeConnection> GetEnumerator() {
      return new PipeConnectionEnumerator(m_List.GetEnumerator(), new NamedPipes.ObjectTransform(Wrap));
    }
    
    private static Object Wrap(Object o) {
      // An element that is already a PipeConnection is returned as is, so a list holding either
      // kind still yields PipeConnection.
      if (o is PipeConnection) return o;
      else return new PipeConnection((NamedPipes.NativeConnection)o);
    }

    private static Object Unwrap(Object o) {
      if (o is NamedPipes.NativeConnection) return o;
      else return ((PipeConnection)o).Unwrap();
    }

    private Object WrapHelper(Object o) {
      if (o!=null) return Wrap(o);
      else return null;
    }

    private Object UnwrapHelper(Object o) {
      if (o!=null) return Unwrap(o);
      else return null;
    }

    public int Count { get { return m_List.Count; } }
    public void Clear() {
      if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsReadOnly { get { return readOnly; } }
    /// <summary>
    /// The non-generic path uses a different enumerator type but applies the same Wrap transform.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() { return new NamedPipes.WrappingListEnumerator(m_List.GetEnumerator(), new NamedPipes.ObjectTransform(Wrap)); }
  }
}
