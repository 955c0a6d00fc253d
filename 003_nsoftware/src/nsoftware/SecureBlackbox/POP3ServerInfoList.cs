/*
 * Presents a list of POP3 server entries as a non-generic IList of POP3ServerInfo while storing
 * the underlying core Pop3ServerState objects. Every value going in passes through UnwrapHelper
 * and every value coming out through WrapHelper or Wrap, so callers see only wrapper objects and
 * the stored list holds only core ones. Members that change the list check readOnly first and
 * throw NotSupportedException when it is set, while reads and searches go straight to the inner
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace nsoftware.SecureBlackbox {
  public sealed class POP3ServerInfoList: System.ICloneable, System.Collections.IList {
    /// <summary>
    /// The list actually read and written; the same object as m_ListObj when built around a
    /// ServerInfoListCore.
    /// </summary>
    private System.Collections.IList m_List;
    /// <summary>
    /// The core collection returned by GetUnderlyingObject; null when the list was built from a
    /// plain IList, as clones are.
    /// </summary>
    private Core.ServerInfoListCore m_ListObj;
    private bool readOnly;

    public POP3ServerInfoList() {
      this.m_ListObj = new Core.ServerInfoListCore();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

    internal POP3ServerInfoList(System.Collections.IList list, bool readOnly) {
      this.m_ListObj = null;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// The unused int only tells this overload apart from the IList one, so a ServerInfoListCore
    /// keeps its m_ListObj.
    /// </summary>
    internal POP3ServerInfoList(Core.ServerInfoListCore list, bool readOnly, int dummy) {
      this.m_ListObj = list;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject() {
      return this.m_ListObj;
    }

    public Int32 Add(object value) {
      if (this.readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      return this.m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Searching unwraps the argument so it is compared with the stored core objects, not with
    /// wrapper instances.
    /// </summary>
    public bool Contains(object value) {
      return this.m_List.Contains(UnwrapHelper(value));
    }

    public Int32 IndexOf(object value) {
      return this.m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(Int32 index, object value) {
      if (this.readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Insert(index, UnwrapHelper(value));
    }

    object System.Collections.IList.this[Int32 index]
    {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (this.readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (this.readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, Int32 index) {
      IEnumerator ie = m_List.GetEnumerator();
      // Copying stops at the end of the array instead of throwing; e.g. 5 items, array length 4,
      // index 2 copies only the first 2 items.
      while (ie.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(ie.Current), index++);
      }
    }

    /// <summary>
    /// A value that is already a wrapper passes through; anything else is taken as a core state and
    /// wrapped in a new POP3ServerInfo each time it is read.
    /// </summary>
    static object Wrap(object o) {
      if (o is POP3ServerInfo) { return o; }
      return new POP3ServerInfo((Core.Pop3ServerState)o);
    }

    /// <summary>
    /// The inverse of Wrap: core objects pass through, and wrappers give up their core through
    /// Unwrap.
    /// </summary>
    static object Unwrap(object o) {
      if (o is Core.Pop3ServerState) { return o; }
      return ((POP3ServerInfo)o).Unwrap();
    }

    /// <summary>
    /// Null maps to null in both directions, so null entries survive reads and writes.
    /// </summary>
    object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }


    public int Count { get { return m_List.Count; } }

    public bool IsSynchronized { get { return m_List.IsSynchronized; } }

    public object SyncRoot { get { return m_List.SyncRoot; } }

    public void AddRange(POP3ServerInfoList coll) {
      // Each item is cloned before adding, so the two lists do not share entries; Add still throws
      // if this list is read-only.
      foreach(POP3ServerInfo item in coll) {
        this.Add((POP3ServerInfo)item.Clone());
      }
    }

    public void Clear() {
      if (this.readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Clear();
    }

    public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }

    public bool IsReadOnly { get { return this.readOnly; } }

    public void RemoveAt(int index) {
      if (this.readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.RemoveAt(index);
    }

    public POP3ServerInfo this[int index]
    {
      get {
        return (POP3ServerInfo) WrapHelper(m_List[index]);
      }
      set {
        if (this.readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }


    IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      // Enumeration wraps each element through Wrap as it is visited, rather than building a
      // wrapped copy up front.
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(POP3ServerInfoList.Wrap));
    }

    public object Clone() {
      // The clone holds cloned core objects in a plain ObjectList and keeps the read-only flag;
      // since it uses the IList constructor, its GetUnderlyingObject returns null.
      Core.ObjectList clone = new Core.ObjectList();
      for (int i = 0; i < this.Count; i++) {
        clone.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new POP3ServerInfoList(clone, this.readOnly);
    }
  }
}
namespace Core
{
	public class ServerInfoListCore : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection result = new ServerInfoListCore();
			return result;
		}
		public override CloneableItem CreateItem()
		{
			// Items the collection creates are Pop3ServerState objects, the type the public list
			// wraps.
			CloneableItem result = new Pop3ServerState();
			return result;
		}
		public ServerInfoListCore()
		{
		}
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
	}
}
