/*
 * Presents an IDictionary of native connection objects, keyed by arbitrary objects, as a
 * dictionary of PipeConnection. The underlying dictionary is shared, not copied. Values are
 * unwrapped on write and wrapped on each read. Values returns a read-only snapshot list. Clone
 * builds an independent Hashtable whose connections are cloned too.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.RalsaZa {
  public sealed class PipeConnectionMap : ICloneable, IDictionary<object, PipeConnection> {    
    /* IDictionary implementation */
    private IDictionary map;

    public void Add(object key, PipeConnection value) { map.Add(key, UnwrapHelper(value)); }
    public void Add(KeyValuePair<object, PipeConnection> item) { Add(item.Key, item.Value); }
    public bool ContainsKey(object key) { return map.Contains(key); }
    /// <summary>
    /// Checks only the key and ignores the value, whereas Remove with a pair also compares the
    /// value.
    /// </summary>
    public bool Contains(KeyValuePair<object, PipeConnection> item) { return map.Contains(item.Key); }
    public ICollection<object> Keys { get { return new NamedPipes.KeyCollectionView(map.Keys, true); } }

    public bool Remove(object key) {
      bool result = ContainsKey(key);
      map.Remove(key);
      return result;
    }

    public bool TryGetValue(object key, out PipeConnection value) {
      bool result = ContainsKey(key);
      // The indexer is read even when the key is absent, so the out value comes from the
      // underlying dictionary's lookup regardless of the result.
      value = this[key];
      return result;
    }

    public void CopyTo(KeyValuePair<object, PipeConnection>[] array, int index) {
      foreach (KeyValuePair<object, PipeConnection> e in this) array.SetValue(e, index++);
    }
    
    public bool Remove(KeyValuePair<object, PipeConnection> item) {
      // Removes the pair only when the key exists and the stored native object equals the
      // unwrapped given value.
      bool result = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
      if (result) map.Remove(item.Key);
      return result;
    }
    
    IEnumerator<KeyValuePair<object, PipeConnection>> IEnumerable<KeyValuePair<object, PipeConnection>>.GetEnumerator() {
      return new PipeConnectionMapEnumerator(map.GetEnumerator(), new NamedPipes.ObjectTransform(Wrap));
    }
    /// <summary>
    /// Copies the values at call time into a read-only list, so later changes to the map do not
    /// reach it.
    /// </summary>
    public ICollection<PipeConnection> Values { get { return new PipeConnectionList(map.Values, true); } }
    public IEnumerator GetEnumerator(){ 
      return new NamedPipes.WrappingEnumerator(map.GetEnumerator(), new NamedPipes.ObjectTransform(Wrap));
    }
    internal PipeConnectionMap(IDictionary map){
      this.map = map;
    }
    private static Object Wrap(Object o) {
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

    public void Clear() { map.Clear(); }
    public bool IsReadOnly { get { return map.IsReadOnly; } }
    public PipeConnection this[object key] {
      get { return (PipeConnection)WrapHelper(map[key]); }
      set { map[key] = UnwrapHelper(value); }
    }
    public int Count { get { return map.Count; } }
    public Object Clone() {
      Hashtable map = new Hashtable();
      // Keys are shared with the original while each non-null connection is cloned, duplicating
      // its native object; null values stay null.
      foreach (Object key in this.Keys) map.Add(key, this[key] == null ? null : this[key].Clone());
      return new PipeConnectionMap(map);
    }
  }
}
