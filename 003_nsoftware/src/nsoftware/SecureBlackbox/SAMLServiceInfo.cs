/*
 * Presents a non-generic IList of SamlServiceCore records as a list of SAMLServiceInfo wrappers.
 * Values going in are unwrapped to records and values coming out are wrapped again, so the inner
 * list only ever holds records. A read-only flag blocks every mutating member with
 * NotSupportedException. SamlServiceInfoCollection is the typed collection of records, with an
 * item factory that creates SamlServiceCore.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using Core;

namespace nsoftware.SecureBlackbox {
  public sealed class SAMLServiceInfoList : ICloneable, System.Collections.IList{
    private SamlServiceInfoCollection m_ListObj;
    /// <summary>
    /// Every operation goes through m_List. m_ListObj is kept only when the list was built from a
    /// SamlServiceInfoCollection, and stays null for a plain IList.
    /// </summary>
    private IList m_List;
    private bool readOnly;
    
    // constructors
    public
    SAMLServiceInfoList() {
      m_ListObj = new SamlServiceInfoCollection();
      m_List = m_ListObj;
      readOnly = false;
    }
    
    internal
    SAMLServiceInfoList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// The unused int parameter only separates this overload from the IList constructor.
    /// </summary>
    internal
    SAMLServiceInfoList(SamlServiceInfoCollection list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    

    internal object GetUnderlyingObject() {
      return m_ListObj;
    }

    public int Add(object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      
        return m_List.Add(UnwrapHelper(value));
    }
    
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    
    public void Insert(int index, object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        
        m_List.Insert(index, UnwrapHelper(value));
    }
    
    object System.Collections.IList.this[int index] {
      get {
        // A new wrapper is created on every read, so two reads of the same slot return different
        // objects around the same record.
        return WrapHelper(m_List[index]);
      }
      
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        
        m_List[index] = UnwrapHelper(value);
      }
    }
    
    public void Remove(object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      
        m_List.Remove(UnwrapHelper(value));
    }
    
    /// <summary>
    /// Copying stops quietly when the array is full, instead of throwing.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator enumerator = this.m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }
    
    /// <summary>
    /// Accepts an existing wrapper as-is; anything else must be a SamlServiceCore, or the cast
    /// throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is SAMLServiceInfo) return o;
      return new SAMLServiceInfo((SamlServiceCore) o);
    }
    
    /// <summary>
    /// The reverse of Wrap: raw records pass through unchanged, and anything else must be a
    /// SAMLServiceInfo.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is SamlServiceCore) return o;
      return ((SAMLServiceInfo) o).Unwrap();
    }

    private object WrapHelper(object o) {
      if (null != o) return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (null != o) return Unwrap(o);
      return null;
    }

    public int Count {
      get {
        return m_List.Count;
      }
    }
    
    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }
    
    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }
    
    /// <summary>
    /// Adds clones, so the added items stay independent of the source list's records. It still
    /// throws if this list is read-only.
    /// </summary>
    public void AddRange(SAMLServiceInfoList coll) {
      foreach (SAMLServiceInfo obj in coll) {
        this.Add(((SAMLServiceInfo) obj.Clone()));
      }
    }
    
    public void Clear() {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      
      m_List.Clear();
    }
    
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }
    
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    

    public void RemoveAt(int index) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      
      m_List.RemoveAt(index);
    }

    public SAMLServiceInfo this[int index] {
      get {
        return (SAMLServiceInfo) this.WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        
        this.m_List[index] = this.UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new ConvertingEnumerator(m_List.GetEnumerator(),
                                      new ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// Builds a new list over an ObjectList of cloned records with the same read-only flag. Because
    /// that constructor takes a plain IList, GetUnderlyingObject returns null for the clone.
    /// </summary>
    public object Clone() {
      ObjectList newColl = new ObjectList();
      for(int i = 0; i < this.Count; ++i){
        newColl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new SAMLServiceInfoList(newColl, readOnly);
    }
  }
  
}
namespace Core {
public class SamlServiceInfoCollection: ObjectCollection, IList {
  public override ObjectCollection CreateInstance() { ObjectCollection _retVal = new SamlServiceInfoCollection(); return _retVal; }
  public override CloneableItem CreateItem() { CloneableItem _retVal = new SamlServiceCore(); return _retVal; }
  public SamlServiceCore GetServiceInfo(int index) { SamlServiceCore _retVal = (SamlServiceCore)(this.GetItem(index)); return _retVal; }
  public SamlServiceInfoCollection()  { }
  public override void DisposeManaged()  { base.DisposeManaged(); }
  /// <summary>
  /// Rejects sources of other types before the base class copies the items.
  /// </summary>
  public override void CopyFrom(ObjectCollection source)  { if (!(source is SamlServiceInfoCollection)) ValueUtilities.ThrowInvalidObjectType(); base.CopyFrom(source); }
  /// <summary>
  /// IndexerName gives this typed indexer the member name ServiceItem instead of the default Item.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("ServiceItem")] public SamlServiceCore this[int index] { get { return (this.GetServiceInfo(index)); } }
};
}
