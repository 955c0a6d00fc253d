/*
 * Public list facade over an internal OcspEntryList or any IList holding CrlEntryInfo objects.
 * Reads wrap each stored item in a new CRLEntryInfo, and writes unwrap CRLEntryInfo values before
 * they reach the inner list, so the inner list holds only internal entries. A readOnly flag set at
 * construction makes every mutating member throw NotSupportedException. Reads, searches and
 * enumeration still work on a read-only list.
 */
using Core;
using nsoftware.SecureBlackbox;
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
	public sealed class CRLEntryInfoList : ICloneable, IList
	{
		/// <summary>
		/// The list every operation acts on; it may be m_ListObj or an arbitrary IList.
		/// </summary>
		private IList m_List;

		/// <summary>
		/// Set only by the public and the OcspEntryList constructors. It stays null for lists built
		/// from a plain IList, clones included, and GetUnderlyingObject then returns null.
		/// </summary>
		private OcspEntryList m_ListObj = null;

		private bool readOnly;

		public CRLEntryInfoList()
		{
			m_ListObj = new OcspEntryList();
			m_List = m_ListObj;
			readOnly = false;
		}

		internal CRLEntryInfoList(IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The unused int parameter only separates this overload from the IList one, so the
		/// OcspEntryList reference stays available to GetUnderlyingObject.
		/// </summary>
		internal CRLEntryInfoList(OcspEntryList list, bool readOnly, int dummy)
		{
			m_ListObj = list;
			m_List = list;
			this.readOnly = readOnly;
		}

		internal object GetUnderlyingObject()
		{
			return m_ListObj;
		}

		public int Add(object value)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(UnwrapHelper(value));
		}

		/// <summary>
		/// Searches with the unwrapped entry, so a match depends on how the inner list compares
		/// CrlEntryInfo objects.
		/// </summary>
		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index]
		{
			get
			{
				return WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}

		/// <summary>
		/// Copies wrapped entries starting at index and stops at the end of the array instead of
		/// throwing. For example, 5 items copied into a 3-slot array at index 1 fill only slots 1
		/// and 2.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length)
			{
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}

		/// <summary>
		/// Public entries pass through unchanged. Anything else is cast to CrlEntryInfo and
		/// wrapped, so an unrelated item type throws InvalidCastException.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is CRLEntryInfo)
			{
				return o;
			}
			return new CRLEntryInfo((CrlEntryInfo)o);
		}

		/// <summary>
		/// The inverse of Wrap: internal entries pass through, public wrappers give back their
		/// internal entry, and other types fail the cast.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is CrlEntryInfo)
			{
				return o;
			}
			return ((CRLEntryInfo)o).Unwrap();
		}

		/// <summary>
		/// Null stays null in both directions instead of being wrapped or unwrapped.
		/// </summary>
		private object WrapHelper(object o)
		{
			if (o == null)
			{
				return null;
			}
			return CRLEntryInfoList.Wrap(o);
		}

		private object UnwrapHelper(object o)
		{
			if (o == null)
			{
				return null;
			}
			return CRLEntryInfoList.Unwrap(o);
		}

		public int Count
		{
			get
			{
				return m_List.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_List.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return m_List.SyncRoot;
			}
		}

		/// <summary>
		/// Adds a clone of each entry, so the two lists share no wrappers. It goes through Add, so
		/// a read-only target throws on the first item.
		/// </summary>
		public void AddRange(CRLEntryInfoList coll)
		{
			IEnumerator enumerator = ((IEnumerable)coll).GetEnumerator();
			while (enumerator.MoveNext())
			{
				CRLEntryInfo entry = (CRLEntryInfo)enumerator.Current;
				Add((CRLEntryInfo)entry.Clone());
			}
		}

		public void Clear()
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}

		public bool IsFixedSize
		{
			get
			{
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
			{
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}

		public CRLEntryInfo this[int index]
		{
			get
			{
				return (CRLEntryInfo)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly)
				{
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// Enumeration wraps each item lazily through ConvertingEnumerator and calls Wrap directly,
		/// not WrapHelper.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(CRLEntryInfoList.Wrap));
		}

		/// <summary>
		/// Deep copy: each public entry is cloned and unwrapped into a new ObjectList, keeping null
		/// slots and the readOnly flag. The clone is built with the IList constructor, so its
		/// GetUnderlyingObject returns null.
		/// </summary>
		public object Clone()
		{
			ObjectList list = new ObjectList();
			for (int i = 0; i < Count; i++)
			{
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new CRLEntryInfoList((IList)list, readOnly);
		}
	}
}
