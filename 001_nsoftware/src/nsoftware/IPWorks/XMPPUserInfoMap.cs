/*
 * Presents a non-generic dictionary of user-info fields as a dictionary from object keys to
 * XMPPUserInfo. Values are stored unwrapped as UserInfoField and wrapped in a new XMPPUserInfo
 * each time they are read, whether through the indexer, TryGetValue or enumeration. The map has no
 * read-only flag of its own, so IsReadOnly and any refusal to change come from the backing
 * dictionary. Values returns an XMPPUserInfoList, a read-only copy taken when the property is
 * read. XMPPUserInfoEnumerator wraps that list's items for typed iteration.
 */
using nsoftware.BribeNex;
using System;
using System.Collections;
using System.Collections.Generic;

using nsoftware.IPWorks;
using CertificateTools;

namespace nsoftware.IPWorks {
	public sealed class XMPPUserInfoMap : ICloneable, IDictionary<object, XMPPUserInfo> {
    /// <summary>
    /// Maps keys to UserInfoField objects or null.
    /// </summary>
    IDictionary map;

    public void Add(object key, XMPPUserInfo value) {
      map.Add(key, UnwrapHelper(value));
    }

    public void Add(KeyValuePair<object, XMPPUserInfo> item) {
      this.Add(item.Key, item.Value);
    }

    public bool ContainsKey(object key) {
      // IDictionary.Contains tests keys, so this matches on the key only.
      return map.Contains(key);
    }
    public bool Contains(KeyValuePair<object, XMPPUserInfo> item) {
      // Matches on the key alone. The value in the pair is ignored.
      return this.ContainsKey(item.Key);
    }

    public ICollection<object> Keys
    {
      get {
        return new KeyCollection(map.Keys, true);
      }
    }
    public bool Remove(object key) {
      // Presence is tested first because IDictionary.Remove returns nothing.
      Boolean contains = ContainsKey(key);
      map.Remove(key);
      return contains;
    }

    public bool TryGetValue(object key, out XMPPUserInfo value) {
      Boolean contains = ContainsKey(key);
      // The indexer runs even when the key is absent, so value receives whatever the backing
      // dictionary gives for that key, wrapped, or null.
      value = this[key];
      return contains;
    }
    public void CopyTo(KeyValuePair<object, XMPPUserInfo>[] array, int index) {
      // No length check is made, so SetValue throws once index passes the end of a too-short
      // array.
      foreach (KeyValuePair<object, XMPPUserInfo> kvp in this) array.SetValue(kvp, index++);
    }

    public bool Remove(KeyValuePair<object, XMPPUserInfo> item) {
      // Removes the entry only when the key exists and the stored field equals the pair's
      // unwrapped value by object.Equals. If the key holds field A and the pair carries a
      // different field B, the map stays unchanged and the call returns false.
      Boolean contains = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
      if (contains) map.Remove(item.Key);
      return contains;
    }

    IEnumerator<KeyValuePair<object, XMPPUserInfo>> IEnumerable<KeyValuePair<object, XMPPUserInfo>>.GetEnumerator() {
      return new XMPPUserInfoMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public ICollection<XMPPUserInfo> Values
    {
      get {
        // ArrayList's constructor copies the values, so the returned collection does not follow
        // later map changes and throws on Add, Remove and Clear.
        return new XMPPUserInfoList(map.Values, true);
      }
    }
    public IEnumerator GetEnumerator() {
      return new WrappingMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
    }

    internal XMPPUserInfoMap(IDictionary map) {
      this.map = map;
    }

    private static object Wrap(object o) {
      if (o is XMPPUserInfo) return o;
      return new XMPPUserInfo((UserInfoField) o);
    }

    private static object Unwrap(object o) {
      if (o is UserInfoField) return o;
      return (((XMPPUserInfo) o).Unwrap());
    }

    private object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }


    public void Clear() {
      map.Clear();
    }
    public bool IsReadOnly
    {
      get {
        return map.IsReadOnly;
      }
    }
    public XMPPUserInfo this[object key] {
      get {
        return (XMPPUserInfo) WrapHelper(map[key]);
      }
      set {
        // A null value is stored as null, and any other value is stored as its inner field.
        map[key] = UnwrapHelper(value);
      }
    }

    public int Count
    {
      get {
        return map.Count;
      }
    }
    public object Clone() {
      Hashtable clone = new Hashtable();
      // Keys are reused and each non-null value is replaced by its clone. The copy is a Hashtable,
      // so it is writable even when this map is not.
      foreach(object key in this.Keys) clone.Add(key, this[key] == null ? null : UnwrapHelper(((XMPPUserInfo)this[key]).Clone()));
      return new XMPPUserInfoMap(clone);
    }
	}

  public sealed class XMPPUserInfoList : ICollection<XMPPUserInfo> {
    private IList m_List;
    private Boolean readOnly;

    internal XMPPUserInfoList(ICollection list, bool readOnly) {
      // Takes a copy of the source, so the list is a snapshot of it.
      m_List = new System.Collections.ArrayList(list);
      this.readOnly = readOnly;
    }

    public void Add(XMPPUserInfo value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Runs only when readOnly is false; every list built by XMPPUserInfoMap.Values has it set,
      // so on those lists Add throws.
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(XMPPUserInfo value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public bool Remove(XMPPUserInfo value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Membership is tested before removing because IList.Remove returns nothing.
      Boolean contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMPPUserInfo[] array, int index) {
      // Stops at the end of the array instead of throwing; items are already wrapped, so
      // WrapHelper passes them through.
      IEnumerator it = GetEnumerator();
      while(it.MoveNext() && index < array.Length) array.SetValue(WrapHelper(it.Current), index++);
    }
    public IEnumerator<XMPPUserInfo> GetEnumerator() {
      return new XMPPUserInfoEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    /// <summary>
    /// Returns an existing XMPPUserInfo unchanged; otherwise the value is cast to UserInfoField and
    /// wrapped.
    /// </summary>
    private static object Wrap(object o) {
      if (o is XMPPUserInfo) return o;
      return new XMPPUserInfo((UserInfoField) o);
    }

    private static object Unwrap(object o) {
      if (o is UserInfoField) return o;
      return (((XMPPUserInfo) o).Unwrap());
    }

    private object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }


    public int Count
    {
      get {
        return m_List.Count;
      }
    }
    public void Clear() {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    public bool IsReadOnly
    {
      get {
        return readOnly;
      }
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

  }

  public class XMPPUserInfoEnumerator : IEnumerator<XMPPUserInfo> {
    private IEnumerator m_Enumerator;
    ObjectTransform Wrap;

    internal XMPPUserInfoEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    public XMPPUserInfo Current
    {
      get { return (XMPPUserInfo) WrapHelper(m_Enumerator.Current); }
    }
    object IEnumerator.Current
    {
      get { return WrapHelper(m_Enumerator.Current); }
    }


    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      // Only drops the inner reference, so using this enumerator afterward hits a null reference.
      m_Enumerator = null;
    }
  }
}
