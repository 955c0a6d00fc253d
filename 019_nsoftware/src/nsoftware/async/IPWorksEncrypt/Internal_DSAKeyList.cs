/*
 * Presents an internal untyped IList of NativeDsaKey objects as a typed list of DSAKey. Values
 * going in are unwrapped to their native object, and values coming out are wrapped in a new DSAKey
 * around that same object, so changes made through a returned key alter the stored entry. A
 * read-only flag set at construction makes every mutating member throw NotSupportedException.
 * DSAKeyEnumerator wraps each element on every read of Current.
 */
namespace nsoftware.@async.IPWorksEncrypt
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using XmlEncryption;

	public sealed class DSAKeyList : ICloneable, IList<DSAKey>, IList
	{
		/// <summary>
		/// Stores native keys or null, never wrappers. The list passed to the constructor is kept
		/// by reference, not copied.
		/// </summary>
		private IList m_List = null;
		/// <summary>
		/// Every mutating member checks this flag first. Reads, lookups and CopyTo ignore it.
		/// </summary>
		private bool readOnly = false;

		internal DSAKeyList(IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(DSAKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(DSAKey value)
		{
			// Lookups compare unwrapped native objects, so two different wrappers over one
			// NativeDsaKey match the same entry.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(DSAKey value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, DSAKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(DSAKey value)
		{
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// IList.Remove returns nothing, so membership is tested first. The result is true only
			// when a matching entry existed before the removal.
			bool tempInList = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return tempInList;
		}

		public void CopyTo(DSAKey[] array, int index)
		{
			IEnumerator ie = GetEnumerator();
			// Copying stops quietly once the array is full. With Length 3 and index 1, two items
			// are copied and the rest are skipped without an exception.
			while (ie.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(ie.Current), index++);
		}

		public IEnumerator<DSAKey> GetEnumerator()
		{
			return new DSAKeyEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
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
		/// Each call makes a fresh DSAKey over the same native object, so two reads of one index
		/// give two different wrappers that share one key.
		/// </summary>
		private static object Wrap(object o)
		{
			if (o is DSAKey)
				return o;
			else
				return new DSAKey((NativeDsaKey)o);
		}

		/// <summary>
		/// Native objects pass through and a DSAKey yields its inner object. Any other type fails
		/// the cast with InvalidCastException.
		/// </summary>
		private static object Unwrap(object o)
		{
			if (o is NativeDsaKey)
				return o;
			else
				return ((DSAKey)o).Unwrap();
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
		/// Each key is cloned, so the two lists share no native objects. If this list is read-only,
		/// the first item throws.
		/// </summary>
		public void AddRange(DSAKeyList coll)
		{
			foreach (DSAKey dSAKey in coll)
			{
				Add((DSAKey)dSAKey.Clone());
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

		public DSAKey this[int index]
		{
			get
			{
				return (DSAKey)WrapHelper(m_List[index]);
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
			// Makes a deep copy: each non-null key is cloned and stored unwrapped, null entries
			// stay null, and the read-only flag carries over.
			EntryList l = new EntryList();
			for (int i = 0; i < Count; i++)
			{
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new DSAKeyList(l, readOnly);
		}
	}

	/// <summary>
	/// MoveNext and Reset go straight to the inner enumerator. Dispose only drops the reference to
	/// it.
	/// </summary>
	public class DSAKeyEnumerator : IEnumerator<DSAKey>
	{
		private WrapDelegate Wrap;
		private IEnumerator m_Enumerator = null;

		internal DSAKeyEnumerator(IEnumerator enumerator, WrapDelegate wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			return o == null ? null : Wrap(o);
		}

		public DSAKey Current
		{
			get
			{
				return (DSAKey)WrapHelper(m_Enumerator.Current);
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
