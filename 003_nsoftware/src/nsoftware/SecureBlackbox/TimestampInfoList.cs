/*
 * Presents TimestampInfo wrappers over Core.TimestampDetails items kept in a
 * TimestampInfoCollection or any other IList. Inputs are unwrapped, outputs get a new wrapper on
 * every read, and null passes through both ways. A readOnly flag set at construction makes the
 * mutating members throw NotSupportedException. TimestampInfoCollection gives each item added
 * without an EntityName a name "T<n>", where n is one more than the highest such number among
 * items with the same ParentName. It also offers linear searches by EntityLabel, by TSP info and
 * by Bytes, each returning the first match or -1.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public sealed class TimestampInfoList : ICloneable, IList{
    private IList m_List;
    private Core.TimestampInfoCollection m_ListObj;
    private bool readOnly;
    public TimestampInfoList() {
      m_ListObj = new Core.TimestampInfoCollection();
      m_List = (IList)m_ListObj;
      readOnly = false;
    }
    /// <summary>
    /// Built over a plain IList, as Clone does, so m_ListObj is null and GetUnderlyingObject
    /// returns null.
    /// </summary>
    internal TimestampInfoList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The int parameter is never read; it only selects this overload, which keeps the typed
    /// collection for GetUnderlyingObject.
    /// </summary>
    internal TimestampInfoList(Core.TimestampInfoCollection list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject() {
      return m_ListObj;
    }
    public Int32 Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      return m_List.Add(UnwrapHelper(value));
    }
    /// <summary>
    /// Lookups compare the unwrapped core item, not the wrapper instance.
    /// </summary>
    public Boolean Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public Int32 IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(Int32 index, object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[Int32 index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }
    public void Remove(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Remove(UnwrapHelper(value));
    }
    /// <summary>
    /// Stops quietly at the end of the array instead of throwing, dropping the items that do not
    /// fit.
    /// </summary>
    public void CopyTo(Array array, Int32 index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

/// <summary>
/// A value that is neither a TimestampInfo nor a Core.TimestampDetails fails the cast. Each call
/// creates a new wrapper.
/// </summary>
private static object Wrap(object o) {
      if (o is TimestampInfo) {
        return o;
      }
      return new TimestampInfo((Core.TimestampDetails)o);
    }
    private static object Unwrap(object o) {
      if (o is Core.TimestampDetails) {
        return o;
      }
      return ((TimestampInfo)o).Unwrap();
    }
    private object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }
    private object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }
    public Int32 Count {
      get { return m_List.Count; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsSynchronized {
      get { return m_List.IsSynchronized; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }
    /// <summary>
    /// Adds clones, so the two lists share no items. A read-only target throws on the first Add.
    /// </summary>
    public void AddRange(TimestampInfoList coll) {
      foreach (TimestampInfo item in coll) {
        this.Add((TimestampInfo)item.Clone());
      }
    }
    public void Clear() {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsFixedSize {
      get { return m_List.IsFixedSize; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsReadOnly {
      get { return readOnly; }
    }
    public void RemoveAt(Int32 index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }
    public TimestampInfo this[Int32 index] {
      get {
        return (TimestampInfo)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

/// <summary>
/// foreach over this list, including AddRange's, wraps each item through Wrap.
/// </summary>
System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

/// <summary>
/// Deep-copies each slot via its wrapper's Clone, keeps null slots and the readOnly flag, and
/// returns a list whose underlying object is null.
/// </summary>
public object Clone() {
      Core.ObjectList newList = new Core.ObjectList();
      for (Int32 i = 0; i < this.Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new TimestampInfoList((IList)newList, readOnly);
    }
  }
}

namespace Core {
  [ClassInfo("TimestampInfoList", "TimestampInfo")]
  public class TimestampInfoCollection : ObjectCollection, System.Collections.IList {
    /// <summary>
    /// Runs after the base has handled the add and names only items whose EntityName is null or
    /// empty. For example, if siblings under the same ParentName are T0 and T1, the new item
    /// becomes "T2". Items that already have a name keep it.
    /// </summary>
    protected internal override void OnAdded(int index, object value) {
      base.OnAdded(index, value);
      TimestampDetails info = (TimestampDetails)value;
      if (ValueUtilities.IsNullOrEmptyString(info.EntityName)) {
        info.EntityName = "T" + ValueUtilities.IntToString(this.NextTimestampNumber(info.ParentName));
      }
    }

    public override ObjectCollection CreateInstance() {
      ObjectCollection result = new TimestampInfoCollection();
      return result;
    }

    public override CloneableItem CreateItem() {
      CloneableItem result = new TimestampDetails();
      return result;
    }

    public TimestampDetails GetItemAt(int index) {
      TimestampInfoCollection collection = this;
      TimestampDetails result = (TimestampDetails)collection.GetItem(index);
      return result;
    }

    /// <summary>
    /// Matches on EntityLabel, not on the EntityName that the numbering uses. Returns the first
    /// match, or -1 when nothing matches or the collection is empty.
    /// </summary>
    public int FindIndexByName(string name) {
      TimestampInfoCollection collection = this;
      int i;
      int result = -1;
      int lastIndex = collection.Count - 1;
      i = 0;
      // lastIndex is raised to Count so the do-while visits i = 0 .. Count-1. The guard skips the
      // loop for an empty collection. The same pattern recurs in the searches below.
      if (i <= lastIndex) {
        lastIndex++;

        do {
          if (collection.GetItemAt(i).EntityLabel == name) {
            result = i;
            break;
          }

          i++;
        } while (i != lastIndex);
      }
      return result;
    }

    /// <summary>
    /// Returns -1 at once when IsNotNull rejects TSPInfo. Otherwise returns the first item whose
    /// SameTimestamp reports a match.
    /// </summary>
    public int FindIndex(SBTSPClient.TElClientTSPInfo TSPInfo) {
      TimestampInfoCollection collection = this;
      int i;
      int result = -1;
      if (!StreamUtils.IsNotNull(TSPInfo)) {
        return result;
      }
      int lastIndex = collection.Count - 1;
      i = 0;
      if (i <= lastIndex) {
        lastIndex++;

        do {
          if (collection.GetItemAt(i).SameTimestamp(TSPInfo)) {
            result = i;
            break;
          }

          i++;
        } while (i != lastIndex);
      }
      return result;
    }

    /// <summary>
    /// Despite the name, this compares each item's Bytes in full with CompareMem and returns the
    /// first equal one. A rejected value gives -1.
    /// </summary>
    public int FindIndexByHash(TimestampDetails value) {
      TimestampInfoCollection collection = this;
      int i;
      int result = -1;
      if (!StreamUtils.IsNotNull(value)) {
        return result;
      }
      int lastIndex = collection.Count - 1;
      i = 0;
      if (i <= lastIndex) {
        lastIndex++;

        do {
          if (SBBufferUtils.__Global.CompareMem(value.Bytes, collection.GetItemAt(i).Bytes)) {
            result = i;
            break;
          }

          i++;
        } while (i != lastIndex);
      }
      return result;
    }

    public TimestampInfoCollection() {
    }

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    public override void CopyFrom(ObjectCollection source) {
      if (!(source is TimestampInfoCollection)) {
        ValueUtilities.ThrowInvalidObjectType();
      }

      base.CopyFrom(source);
    }

    [System.Runtime.CompilerServices.IndexerName("TimestampItem")]
    public TimestampDetails this[int index] {
      get {
        TimestampInfoCollection collection = this;
        return collection.GetItemAt(index);
      }
    }

    /// <summary>
    /// Only items whose ParentName equals name count. For example, siblings "T0", "T3" and "Tx"
    /// raise the result to 1, then 4, then leave it at 4, so 4 is returned. With no numbered
    /// siblings the result is 0. The item being added still has an empty name, so it never counts
    /// itself.
    /// </summary>
    internal int NextTimestampNumber(string name) {
      TimestampInfoCollection collection = this;
      string entityName;
      long number;
      int i;
      int nextNumber = 0;
      int lastIndex = collection.Count - 1;
      i = 0;
      if (i <= lastIndex) {
        lastIndex++;

        do {
          if (SBStrUtils.__Global.StringEquals(collection.GetItemAt(i).ParentName, name)) {
            entityName = collection.GetItemAt(i).EntityName;
            string nameCopy = entityName;
            int length;
            if (entityName != null) {
              length = nameCopy.Length;
            } else {
              length = 0;
            }

            // "T" alone, empty names and names that start with another letter are skipped.
            if (length > 1 && entityName[ValueUtilities.Zero()] == 'T') {
              // Unparsable text yields -1, which can never reach nextNumber because nextNumber
              // starts at 0.
              number = ValueUtilities.ParseLongOrDefault(ValueUtilities.SubstringFrom(entityName, ValueUtilities.Zero() + 1), -1);
              if (number >= nextNumber) {
                nextNumber = (int)number + 1;
              }
            }
          }

          i++;
        } while (i != lastIndex);
      }
      return nextNumber;
    }
  }
}
