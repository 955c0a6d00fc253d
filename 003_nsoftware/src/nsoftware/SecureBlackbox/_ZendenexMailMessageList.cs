using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Typed list view of mail messages that stores unwrapped core objects and wraps them again on
  /// every read, so two reads of one index give different wrapper instances.
  /// </summary>
  public sealed class MailMessageList : ICloneable, IList {
    private IList m_List;
    private Core.MailMessageStore m_ListObj;

    private bool readOnly;

    /// <summary>
    /// A list made here owns a fresh store, so GetUnderlyingObject returns it; the IList
    /// constructor leaves that at null.
    /// </summary>
    public MailMessageList() {
      this.m_ListObj = new Core.MailMessageStore();
      this.m_List = this.m_ListObj;
      this.readOnly = false;
    }

		internal MailMessageList(IList list, bool readOnly) {
			this.m_ListObj = null;
			this.m_List = list;
			this.readOnly = readOnly;
		}

    /// <summary>
    /// The unused int parameter only makes this overload differ from the IList one when the
    /// argument is a store.
    /// </summary>
    internal MailMessageList (Core.MailMessageStore list, bool readOnly, int dummy) {
			this.m_ListObj = list;
			this.m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		/// <summary>
		/// Values are unwrapped before storing, so the inner list only ever holds core objects or
		/// null.
		/// </summary>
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
      // An item that is already a wrapper is passed through unchanged, so lists built from
      // wrappers still enumerate.
      if (o is MailMessage) return o;
      return new MailMessage((Core.MimeMessage)o);
    }

    private static object Unwrap(object o) {
      if (o is Core.MimeMessage) return o;
      return ((MailMessage)o).Unwrap();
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
    /// Each item is cloned before adding, so the two lists share no message objects; this throws if
    /// this list is read-only.
    /// </summary>
    public void AddRange(MailMessageList coll) {
			foreach (MailMessage item in coll) {
				Add((MailMessage)item.Clone());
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
   
    public MailMessage this[int index] {
      get { return (MailMessage)WrapHelper(this.m_List[index]); }
      set {
        if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(this.m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// The copy is backed by a plain ArrayList with no store, so its GetUnderlyingObject returns
    /// null, and it keeps the read-only flag.
    /// </summary>
    public object Clone() {
      ArrayList list = new ArrayList();
      for (int i = 0; i < Count; i++)
        list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new MailMessageList(list, readOnly);
    }
  }

}

namespace Core {
    /// <summary>
    /// Store whose CreateItem makes the core message objects that the wrapper list unwraps to.
    /// </summary>
    public class MailMessageStore : ObjectCollection, IList {
      public override ObjectCollection CreateInstance() {
        ObjectCollection instance = new MailMessageStore();
        return instance;
      }

      public override CloneableItem CreateItem() {
        CloneableItem instance = new MimeMessage();
        return instance;
      }

      public MailMessageStore() { }

      public override void DisposeManaged() { base.DisposeManaged(); }
    } // MailMessageStore
} // Core
