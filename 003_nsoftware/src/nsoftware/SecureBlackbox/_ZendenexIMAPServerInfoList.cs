using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Typed list of server descriptions; it works like the mail message list, storing core objects
  /// and wrapping them again on every read.
  /// </summary>
  public sealed class IMAPServerInfoList : ICloneable, IList {
    private IList m_List;
    private Core.IMAPServerStore m_ListObj;

    private bool readOnly;

    /// <summary>
    /// A list made here owns its store; the IList constructor leaves GetUnderlyingObject returning
    /// null.
    /// </summary>
    public IMAPServerInfoList() {
      this.m_ListObj = new Core.IMAPServerStore();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

		internal IMAPServerInfoList(IList list, bool readOnly) {
			this.m_ListObj = null;
			this.m_List = list;
			this.readOnly = readOnly;
		}

    /// <summary>
    /// The unused int parameter only makes this overload differ from the IList one.
    /// </summary>
    internal IMAPServerInfoList (Core.IMAPServerStore list, bool readOnly, int dummy) {
			this.m_ListObj = list;
			this.m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

			return this.m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
      return this.m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
      return this.m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

      this.m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {
				return WrapHelper(this.m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}

				this.m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

      this.m_List.Remove(UnwrapHelper(value));
		}

    // members of ICollection

		public void CopyTo(Array array, int index) {
			IEnumerator it = this.m_List.GetEnumerator();
			// Copying stops at the end of the target array without raising an error, so extra
			// items are dropped silently.
			while (it.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(it.Current), index++);
			}
    }

    #region Wrappers
    private static object Wrap(object o) {
      if (o is IMAPServerInfo) return o;
      return new IMAPServerInfo((Core.ImapServerData)o);
    }

    private static object Unwrap(object o) {
      if (o is Core.ImapServerData) return o;
      return ((IMAPServerInfo)o).Unwrap();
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

    #endregion
    
    // members of ICollection
    public int Count { get { return this.m_List.Count; } }
		public bool IsSynchronized { get { return this.m_List.IsSynchronized; } }
		public object SyncRoot { get { return this.m_List.SyncRoot; } }

    #region Additional members of the specific interface
    /// <summary>
    /// Items are cloned, so the lists share no objects; this throws if the list is read-only.
    /// </summary>
    public void AddRange(IMAPServerInfoList coll) {
			foreach (IMAPServerInfo item in coll) {
				Add((IMAPServerInfo)item.Clone());
			}
		}

		public void Clear() {
      if (this.readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Clear();
		}
    #endregion

		// members of IList
		public bool IsFixedSize { get { return this.m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return readOnly; } }

		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}

      this.m_List.RemoveAt(index);
    }
   
    public IMAPServerInfo this[int index] {
      get { return (IMAPServerInfo)WrapHelper(this.m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(this.m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// The clone is backed by an ArrayList with no store, and it keeps the read-only flag.
    /// </summary>
    public object Clone() {
      ArrayList list = new ArrayList();
      for (int i = 0; i < Count; i++)
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new IMAPServerInfoList(list, readOnly);
    }
  }

}

namespace Core {
    /// <summary>
    /// Store whose CreateItem makes ImapServerData, the type Unwrap expects.
    /// </summary>
    public class IMAPServerStore : ObjectCollection, IList {
      public IMAPServerStore() { }

      public override void DisposeManaged() { base.DisposeManaged(); }
      public override ObjectCollection CreateInstance() {
        ObjectCollection instance = new IMAPServerStore();
        return instance;
      }

      public override CloneableItem CreateItem() {
        CloneableItem instance = new ImapServerData();
        return instance;
      }
    } // IMAPServerStore
} // Core
