/*
 * Presents a non-generic dictionary and list of AeadCipher.ServerConnection objects as generic
 * collections of PipeConnection. Values are stored unwrapped. Every write goes through Unwrap,
 * which keeps a ServerConnection as is or calls PipeConnection.Unwrap. Every read goes through
 * Wrap, which builds a PipeConnection around a stored ServerConnection. The map works directly on
 * the IDictionary given to its constructor, while Values hands out a read-only PipeConnectionList
 * copy. The two enumerator classes apply the supplied Wrap callback to each element as it is read,
 * and null passes through unchanged.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.RalsaZa {
	public sealed class PipeConnectionMap: System.ICloneable, IDictionary<object, PipeConnection>
	{
		/// <summary>
		/// Holds unwrapped values or null, because Add and the indexer setter pass values through
		/// UnwrapHelper first.
		/// </summary>
		IDictionary map;
	
		public void Add(object key, PipeConnection value)
		{
			map.Add(key, UnwrapHelper(value));
		}
	
		public void Add(KeyValuePair<object, PipeConnection> item)
		{
			Add(item.Key, item.Value);
		}

		public bool ContainsKey(object key)
		{
			return map.Contains(key);
		}
	
		public bool Contains(KeyValuePair<object, PipeConnection> item)
		{
			// Matches on the key alone, so the value in item is not compared here, unlike in
			// Remove(KeyValuePair).
			return map.Contains(item.Key);
		}
	
		public ICollection<object> Keys {
			get { return new AeadCipher.ObjectCollection(map.Keys, true); }
		}
	
		public bool Remove(object key)
		{
			// The result reports whether the key was present before removal, because the
			// non-generic IDictionary.Remove returns nothing.
			bool ret = ContainsKey(key);
			map.Remove(key);
			return ret;
		}
		
		public bool TryGetValue(object key, out PipeConnection value)
		{
			// When the key is absent, value is whatever the inner indexer returns for it, wrapped
			// if it is not null.
			bool ret = ContainsKey(key);
			value = this[key];
			return ret;
		}
	
		public void CopyTo(KeyValuePair<object, PipeConnection>[] array, int index)
		{
			foreach (KeyValuePair<object, PipeConnection> item in this)
				array.SetValue(item, index++);
		}

		public bool Remove(KeyValuePair<object, PipeConnection> item)
		{
			// The stored and given values are both unwrapped before comparing, so a separate
			// PipeConnection wrapper around the same underlying object still matches.
			bool ret = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
			if (ret) map.Remove(item.Key);
			return ret;
		}
		
		IEnumerator<KeyValuePair<object, PipeConnection>> IEnumerable<KeyValuePair<object, PipeConnection>>.GetEnumerator()
		{
			// Yields key/value pairs in which only the value is wrapped, at the time each pair is
			// read.
			return new PipeConnectionMapEnumerator(map.GetEnumerator(), new AeadCipher.ObjectFilterCallback(Wrap));
		}
	
		public ICollection<PipeConnection> Values {
			get { return new PipeConnectionList(map.Values, true); }
		}
	
		public IEnumerator GetEnumerator()
		{
			return new AeadCipher.DictionaryValueEnumerator(map.GetEnumerator(), new AeadCipher.ObjectFilterCallback(Wrap));
		}
	
		internal PipeConnectionMap(IDictionary map)
		{
			this.map = map;
		}
	
		/// <summary>
		/// Builds a new PipeConnection on each call, so two reads of one key return different
		/// wrapper objects over the same stored connection.
		/// </summary>
		static object Wrap(object o)
		{
			if (o is PipeConnection)
				return o;
			return new PipeConnection((AeadCipher.ServerConnection)o);
		}
	
		/// <summary>
		/// Any object that is neither a ServerConnection nor a PipeConnection throws
		/// InvalidCastException at the cast.
		/// </summary>
		static object Unwrap(object o)
		{
			if (o is AeadCipher.ServerConnection)
				return o;
			return ((PipeConnection)o).Unwrap();
		}
	
		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}
	
		/// <summary>
		/// Null bypasses Unwrap, so null values can be stored and read back as null.
		/// </summary>
		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public void Clear()
		{
			map.Clear();
		}

		public bool IsReadOnly {
			get { return map.IsReadOnly; }
		}

		public PipeConnection this[object key] {
			get { return (PipeConnection)WrapHelper(map[key]); }
			set { map[key] = UnwrapHelper(value); }
		}

		public int Count {
			get { return map.Count; }
		}
		
		// Deep Copy
		public object Clone()
		{
			// The copy shares the keys but clones each non-null value through
			// PipeConnection.Clone, and null values stay null.
			Hashtable t = new Hashtable();
			IEnumerator e = ((IEnumerable<object>)Keys).GetEnumerator();
			while (e.MoveNext())
			{
				object key = e.Current;
				t.Add(key, this[key] == null ? null : ((PipeConnection)(this[key])).Clone());
			}
			return new PipeConnectionMap(t);
		}
	}


	public sealed class PipeConnectionList: ICollection<PipeConnection>
	{
		IList m_List;
		bool readOnly = false;
		
		/// <summary>
		/// The ArrayList copies the source collection's elements, so the list is a snapshot: later
		/// changes to the source are not seen here, and changes here don't reach the source.
		/// </summary>
		internal PipeConnectionList(ICollection list, bool readOnly) 
		{
			m_List = new ArrayList(list);
			this.readOnly = readOnly;
		}

		public void Add(PipeConnection value) 
		{
			if (readOnly) 
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(PipeConnection value) 
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public bool Remove(PipeConnection value)
		{
			if (readOnly) 
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is checked before removal because IList.Remove returns nothing, and it
			// removes only the first matching element.
			bool ret = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return ret;
		}

		public void CopyTo(PipeConnection[] array, int index) 
		{
			IEnumerator e = GetEnumerator();
			// Copying stops at the end of the array instead of throwing, so any items that do not
			// fit are dropped. GetEnumerator already wraps each item, and Wrap returns a
			// PipeConnection unchanged.
			while (e.MoveNext() && (index < array.Length))
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<PipeConnection> GetEnumerator() 
		{
			return new PipeConnectionEnumerator(m_List.GetEnumerator(), new AeadCipher.ObjectFilterCallback(Wrap));
		}

		static object Wrap(object o) 
		{
			if (o is PipeConnection)
				return o;
			return new PipeConnection((AeadCipher.ServerConnection)o);
		}

		static object Unwrap(object o) 
		{
			if (o is AeadCipher.ServerConnection)
				return o;
			return ((PipeConnection)o).Unwrap();
		}
	
		private object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}
	
		private object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			return null;
		}

		public int Count
		{
			get { return m_List.Count; }
		}

		public void Clear() 
		{
			if (readOnly) 
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsReadOnly 
		{
			get { return readOnly; }
		}

		IEnumerator IEnumerable.GetEnumerator() 
		{
			return new AeadCipher.WrappingEnumerator(m_List.GetEnumerator(), new AeadCipher.ObjectFilterCallback(Wrap));
		}
	}
	
	public class PipeConnectionEnumerator: IEnumerator<PipeConnection>
	{
		IEnumerator m_Enumerator;
		AeadCipher.ObjectFilterCallback Wrap;
	
		/// <summary>
		/// The wrap callback comes from the owning collection and turns each stored element into a
		/// PipeConnection.
		/// </summary>
		internal PipeConnectionEnumerator(IEnumerator enumerator, AeadCipher.ObjectFilterCallback wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}
	
		public PipeConnection Current 
		{
			get { return (PipeConnection)WrapHelper(m_Enumerator.Current); }
		}

		object IEnumerator.Current 
		{
			get { return WrapHelper(m_Enumerator.Current); }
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
			// Clears the inner enumerator, so MoveNext, Reset or Current on this object afterwards
			// throws NullReferenceException.
			m_Enumerator = null;
		}
	}

	public class PipeConnectionMapEnumerator: IEnumerator<KeyValuePair<object, PipeConnection>>
	{
		IEnumerator m_Enumerator;
		AeadCipher.ObjectFilterCallback Wrap;
	
		internal PipeConnectionMapEnumerator(IEnumerator enumerator, AeadCipher.ObjectFilterCallback wrap)
		{
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			return null;
		}
	
		public KeyValuePair<object, PipeConnection> Current 
		{
			get {
				// The inner enumerator must yield DictionaryEntry items, as IDictionary
				// enumerators do. The key passes through unchanged and only the value is wrapped.
				DictionaryEntry entry = (DictionaryEntry)(m_Enumerator.Current);
				return new KeyValuePair<object, PipeConnection>(entry.Key, (PipeConnection)WrapHelper(entry.Value));
			}
		}

		object IEnumerator.Current 
		{
			get { 
				// The non-generic Current returns only the wrapped value, not the key/value pair.
				DictionaryEntry entry = (DictionaryEntry)(m_Enumerator.Current);
				return WrapHelper(entry.Value); 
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
	
#pragma warning restore 1591
