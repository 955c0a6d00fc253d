/*
 * Presents an internal untyped IList of KeyContainer2 objects as a typed list of ECCKey. Incoming
 * keys are stored as their inner KeyContainer2, and outgoing ones are wrapped in a new ECCKey over
 * that same container, so setting properties on a returned key changes the stored entry. A
 * read-only flag fixed at construction makes every add, insert, set, remove and clear throw
 * NotSupportedException. ECCKeyEnumerator applies the same wrapping each time Current is read.
 */
namespace nsoftware.@async.IPWorksEncrypt
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using XmlEncryption;

	public sealed class ECCKeyList : ICloneable, IList<ECCKey>, IList
	{
		/// <summary>
		/// Holds KeyContainer2 objects or null, never ECCKey wrappers. It is the caller's list,
		/// kept by reference.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Set only in the constructor. Contains, IndexOf, Count and CopyTo still work when it is
		/// true.
		/// </summary>
		private bool readOnly = false;

		internal ECCKeyList(IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(ECCKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(ECCKey value)
		{
			// Matching runs on the unwrapped containers, so any wrapper around a stored
			// KeyContainer2 is found.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(ECCKey value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, ECCKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(ECCKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// The membership test runs before removal because IList.Remove has no return value.
			// False means nothing matched and nothing was removed.
			bool tempInList = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return tempInList;
		}

		public void CopyTo(ECCKey[] array, int index)
		{
			IEnumerator ie = GetEnumerator();
			// The loop ends when either the items or the array run out. With Length 2 and index 0,
			// a list of five copies only its first two keys.
			while (ie.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(ie.Current), index++);
		}

		public IEnumerator<ECCKey> GetEnumerator()
		{
			return new ECCKeyEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}

		public int Add(object value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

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
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index)
		{
			IEnumerator ie = m_List.GetEnumerator();
			while (ie.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(ie.Current), index++);
		}

		/// <summary>
		/// Already-wrapped keys pass through. A KeyContainer2 gets a new ECCKey that shares it
		/// rather than copying it.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is ECCKey)
				return o;
			else
				return new ECCKey((KeyContainer2)o);
		}

		/// <summary>
		/// A KeyContainer2 passes through, and an ECCKey gives back its container. Other types
		/// raise InvalidCastException at the cast.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is KeyContainer2)
				return o;
			else
				return ((ECCKey)o).Unwrap();
		}

		private object WrapHelper(object o)
		{
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o)
		{
			return o == null ? null : Unwrap(o);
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
		/// Each source key is cloned first, so later edits to one list do not reach the other. A
		/// read-only target throws on the first element.
		/// </summary>
		public void AddRange(ECCKeyList coll)
		{
			foreach (ECCKey eCCKey in coll)
			{
				Add((ECCKey)eCCKey.Clone());
			}
		}

		public void Clear()
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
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
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public ECCKey this[int index]
		{
			get
			{
				return (ECCKey)WrapHelper(m_List[index]);
			}
			set
			{
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new IsTls13Supported(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}

		public object Clone()
		{
			// Each non-null key is cloned and stored unwrapped in a new EntryList, and null
			// entries remain null. The copy keeps this list's read-only setting.
			EntryList l = new EntryList();
			for (int i = 0; i < Count; i++)
			{
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new ECCKeyList(l, readOnly);
		}
	}

	/// <summary>
	/// Wraps the inner enumerator's current item on every read. Dispose only clears the inner
	/// reference.
	/// </summary>
	public class ECCKeyEnumerator : IEnumerator<ECCKey>
	{
		private WrapDelegate Wrap;
		private IEnumerator m_Enumerator = null;

		internal ECCKeyEnumerator(IEnumerator enumerator, WrapDelegate wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			return o == null ? null : Wrap(o);
		}

		public ECCKey Current
		{
			get
			{
				return (ECCKey)WrapHelper(m_Enumerator.Current);
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return WrapHelper(m_Enumerator.Current);
			}
		}

		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose()
		{
			m_Enumerator = null;
		}
	}
}
