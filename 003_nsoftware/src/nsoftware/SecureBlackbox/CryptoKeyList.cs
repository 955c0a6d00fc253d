using System;
using System.Collections;
using Core;
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Exposes CryptoKey wrappers to callers while storing unwrapped CryptoKey2 items in the
	/// underlying list. Reads wrap, writes unwrap, and every mutator throws NotSupportedException
	/// when the list is read-only.
	/// </summary>
	public sealed class CryptoKeyList : System.ICloneable, System.Collections.IList
	{
		private System.Collections.IList m_List;
		/// <summary>
		/// Null when the list was built from a plain IList, so GetUnderlyingObject returns null in
		/// that case.
		/// </summary>
		private CryptoKeyCollection m_ListObj;
		// this defaults to false which is compatible with .NET collections
		private bool readOnly;

		/* Default constructor */
		public CryptoKeyList()
		{
			m_ListObj = new CryptoKeyCollection();
			m_List = m_ListObj;
			readOnly = false;
		}
		/// <summary>
		/// Wraps an existing list without copying it, so changes made through either reference are
		/// visible through the other.
		/// </summary>
		internal CryptoKeyList(System.Collections.IList list, bool readOnly)
		{
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// The dummy argument only tells this overload apart from the IList one, so the typed
		/// collection is kept in m_ListObj as well.
		/// </summary>
		internal CryptoKeyList(CryptoKeyCollection list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}
		/* Add value to the collection. If value is a managed .NET wrapper,
		 * it is unwrapped before being stored in the underlying collection */
		public int Add(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Storing the unwrapped object means the list holds CryptoKey2 items regardless of
			// which type the caller passed.
			return m_List.Add(UnwrapHelper(value));
		}
		/* Returns true if value is found in the collection. If value is
		 * a managed .NET wrapper, it is unwrapped before being searched */
		public bool Contains(object value)
		{
			// Searching by the unwrapped item means a CryptoKey and the CryptoKey2 it wraps are
			// looked up as the same item.
			return m_List.Contains(UnwrapHelper(value));
		}
		/* Returns the index of value in the collection; -1 if not found */
		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}
		/* Inserts value into the middle of collection.
		 * If value is a managed .NET wrapper, it is unwrapped
		 * before being stored in the underlying collection */
		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/* Returns the object at the specified index. If the object is
		 * an unmanaged object, it is wrapped in a managed .NET wrapper */
		object System.Collections.IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		/* Removes value from the collection. If value is a managed
		 * .NET wrapper, it is unwrapped before being removed */
		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		/* Copies the collection, starting at the specified index,
		 * to the specified array. Values are copied as managed
		 * .NET wrappers. */
		public void CopyTo(System.Array array, int index)
		{
			// Copies stop silently once the array is full rather than throwing, so a short array
			// receives only the first items.
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (index >= array.Length)
					break;
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}

		/* If o is a non-null unmanaged object, this function returns
		 * a managed .NET wrapper around it. */
		static object Wrap(object o)
		{
			// Items that are already CryptoKey pass through unchanged, so a list holding either
			// type can be read.
			if (o is CryptoKey)	return o;
			// Any other type makes the cast throw InvalidCastException, and each read creates a
			// new wrapper.
			return new CryptoKey((CryptoKey2)o);
		}
		/* If o is a non-null managed .NET wrapper, this function returns
		 * the underlying unmanaged object wrapped by it. */
		static object Unwrap(object o)
		{
			// Items that are already CryptoKey2 are stored as they are, so either type can be
			// written.
			if (o is CryptoKey2) return o;
			return ((CryptoKey)o).Unwrap();
		}
		/* This function is the same as Wrap, except that if o is null
		 * we return null (instead of formulating new null managed wrapper) */
		object WrapHelper(object o)
		{
			if (o != null) return Wrap(o); else return null;
		}
		/* This function is the same as Unwrap, except that if o is null
		 * we return null (instead of formulating new null unmanaged object) */
		object UnwrapHelper(object o)
		{
			if (o != null) return Unwrap(o); else return null;
		}

		/* Returns the number of elements in the collection */
		public int Count { get { return m_List.Count; } }
		/* Returns true if access to the collection is synchronized (thread-safe) */
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		/* Return an object that can be used to synchronize access to the collection */
		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Adds clones rather than the source items. A read-only target still throws on the first
		/// Add.
		/// </summary>
		public void AddRange(CryptoKeyList coll)
		{
			// Enumerates the source list, so each item reaches here already wrapped as a
			// CryptoKey.
			foreach (CryptoKey item in coll)
				Add(item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return readOnly; } }
		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		/* Returns the object at the specified index. If the object is
		 * an unmanaged object, it is wrapped in a managed .NET wrapper */
		public CryptoKey this[int index]
		{
			get
			{
				return (CryptoKey)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// The enumerator wraps each item as it is read. Wrap is used instead of WrapHelper, so
		/// null items are passed to the CryptoKey2 cast.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
		}

		/* The following function returns a unique copy of the collection.
		 * The returned copy contains colection elements cloned from our
		 * corresponding collection elements. */
		public object Clone() {
			// The copy keeps the read-only flag, but its items are clones, so changes to them
			// never reach this list.
			ObjectList NC_tmp1 = new ObjectList();
			for (int i=0; i<Count; ++i) {
				// Goes through the typed indexer; a null item is kept as null.
				NC_tmp1.Add(this[i] == null ? null : UnwrapHelper((CryptoKey)this[i].Clone()));
			}
			// Built over an ObjectList, so GetUnderlyingObject on the copy returns null.
			return new CryptoKeyList((System.Collections.IList)NC_tmp1, readOnly);
		}
	} // class
}
namespace Core
{
	/// <summary>
	/// Typed storage for CryptoKey2 items. CreateInstance and CreateItem let the base collection
	/// make new instances of this type.
	/// </summary>
	[ClassInfo("CryptoKeyList", "CryptoKey")]
	public class CryptoKeyCollection : ObjectCollection, System.Collections.IList
	{
		public override ObjectCollection CreateInstance()
		{
			ObjectCollection NC_tmp1 = (ObjectCollection)new CryptoKeyCollection();
			return NC_tmp1;
		}

		public override CloneableItem CreateItem()
		{
			CloneableItem NC_tmp1 = (CloneableItem)new CryptoKey2();
			return NC_tmp1;
		}

		/* Typed indexer, "mixing-in" */
		public CryptoKey2 GetItem5(int i)
		{
			CryptoKeyCollection NC_tmp1 = this;
			CryptoKey2 NC_tmp2 = (CryptoKey2)NC_tmp1.GetItem((int)i);
			return NC_tmp2;
		}

		/* Typed constructor, currently blank */
		public CryptoKeyCollection() : base() {}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		/* Typed CopyFrom(), "mixing-in" */
		public override void CopyFrom(ObjectCollection source)
		{
			// Only another CryptoKeyCollection is accepted, so two collections of different item
			// types are never mixed.
			if (!(source is CryptoKeyCollection)) {
				ValueUtilities.ThrowInvalidObjectType();
			}
			base.CopyFrom(source);
		}

#region Mixed-in definitions
		/* Indexer */
		[System.Runtime.CompilerServices.IndexerName("KeyItem")]
		public CryptoKey2 this[int i]
		{
			get
			{
				CryptoKeyCollection NC_tmp1 = this;
				return (CryptoKey2)NC_tmp1.GetItem5((int)i);
			}
		}
#endregion
	} // class
}
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutCryptoKeyStorageTypeEditor : TypeEditorBase
	{
	} // class
}
