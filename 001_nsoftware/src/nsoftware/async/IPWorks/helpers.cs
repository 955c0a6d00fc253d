/*
 * Exposes a dictionary of internal DtlsConnection objects as an IDictionary of public
 * DTLSConnection wrappers. It also provides a snapshot collection for the values and enumerators
 * for both. Values are unwrapped to DtlsConnection when stored and wrapped in a new DTLSConnection
 * when read, with null passed through unchanged. Keys are stored and returned as given. The map
 * makes no read-only checks of its own and leaves that to the underlying dictionary, while the
 * values collection enforces its own readOnly flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Common;
using TlsHandshake;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	public sealed class DTLSConnectionMap : ICloneable, System.Collections.Generic.IDictionary<object,DTLSConnection> {
		/// <summary>
		/// The backing dictionary passed to the constructor and used without copying.
		/// </summary>
		private IDictionary map;

		public void Add(Object key, DTLSConnection value) {
			// The stored value is the inner connection, not the wrapper that was passed in.
			map.Add(key, UnwrapHelper(value));
		}

		public void Add(KeyValuePair<object,DTLSConnection> item) {
			Add(item.Key, item.Value);
		}

		public bool ContainsKey(Object key) {
			return map.Contains(key);
		}

		public bool Contains(KeyValuePair<object,DTLSConnection> item) {
			// Only the key is checked; the value in item is not compared.
			return map.Contains(item.Key);
		}

		public System.Collections.Generic.ICollection<Object> Keys {
			// Built over the map's key collection, with true passed as the second argument.
			get {return new KeyCollection(map.Keys, true);}
		}
		
		public bool Remove(Object key) {
			// Checked first because IDictionary.Remove returns nothing. Removing an absent key
			// leaves the map unchanged and returns false.
			bool existed = ContainsKey(key);
			map.Remove(key);
			return existed;
		}

		public bool TryGetValue(Object key, out DTLSConnection value) {
			bool existed = ContainsKey(key);
			// The indexer is read even when the key is absent. Whatever the backing dictionary
			// returns is wrapped, and null stays null.
			value = this[key];
			return existed;
		}

		public void CopyTo(KeyValuePair<object,DTLSConnection>[] array, int index) {
			// Writes each wrapped pair starting at index with no bounds check of its own. If the
			// array is too short, SetValue throws partway through.
			foreach (KeyValuePair<object,DTLSConnection> o in this)
				array.SetValue(o, index++);
		}

		public bool Remove(KeyValuePair<object,DTLSConnection> item) {
			// Both sides are unwrapped before object.Equals, so the comparison is between inner
			// connections. For example, a pair whose key exists but whose value wraps a different
			// connection leaves the map unchanged and returns false.
			bool existed = ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
			if (existed) map.Remove(item.Key);
			return existed;
		}

		IEnumerator<KeyValuePair<object,DTLSConnection>> IEnumerable<KeyValuePair<object,DTLSConnection>>.GetEnumerator() {
			// Generic enumeration yields key/value pairs, with each value wrapped.
			return new DTLSConnectionMapEnumerator(map.GetEnumerator(), new WrapDelegate(Wrap));
		}

		public System.Collections.Generic.ICollection<DTLSConnection> Values {
			// Values are copied into a new read-only DTLSConnectionList. The result is a snapshot:
			// later map changes do not show in it, and it cannot be edited.
			get {return new DTLSConnectionList(map.Values, true);}
		}

		public IEnumerator GetEnumerator() {
			// Non-generic enumeration goes through WrappingEnumerator2 with the same Wrap
			// function.
			return new WrappingEnumerator2(map.GetEnumerator(), new WrapDelegate(Wrap));
		}

		internal DTLSConnectionMap(IDictionary map) {
			this.map = map;
		}

		/// <summary>
		/// Already wrapped objects pass through. Anything else must be a DtlsConnection or the cast
		/// throws InvalidCastException.
		/// </summary>
		private static Object Wrap(Object o) {
			if (o is DTLSConnection)
				return o;
			return new DTLSConnection((DtlsConnection) o);
		}
		/// <summary>
		/// Raw connections pass through. Any other non-null value must be a DTLSConnection or the
		/// cast throws InvalidCastException.
		/// </summary>
		private static Object Unwrap(Object o) {
			if (o is DtlsConnection)
				return o;
			return ((DTLSConnection) o).Unwrap();
		}
		/// <summary>
		/// Null stays null in both directions.
		/// </summary>
		private object WrapHelper(Object o) {
			if (o != null)
				return Wrap(o);
			return null;
		}
		private object UnwrapHelper(Object o) {
			if (o != null)
				return Unwrap(o);
			return null;
		}

        public void Clear() {
            map.Clear();
        }

        public bool IsReadOnly {
            // Reported from the backing dictionary. Add, Clear and the indexer here do not check
            // it themselves.
            get {return map.IsReadOnly;}
        }

        public DTLSConnection this[object key] {
            get {return (DTLSConnection) WrapHelper(map[key]);}
            // Assigning null stores null. Each read wraps the stored connection in a new
            // DTLSConnection.
            set {map[key] = UnwrapHelper(value);}
        }

        public int Count {
            get {return map.Count;}
        }

        /// <summary>
        /// Each value is cloned; a null value stays null. The new Hashtable holds raw connections,
        /// as this map does.
        /// </summary>
        public object Clone() {
            // Reads each value through the indexer twice, so each value is wrapped twice before
            // its clone is unwrapped. The result is backed by a Hashtable, whatever type the
            // original backing dictionary was.
            Hashtable clone = new Hashtable();
            foreach (Object o in Keys)
                clone.Add(o, this[o] == null ? null : UnwrapHelper(this[o].Clone()));
            return new DTLSConnectionMap(clone);
        }
    }

    /// <summary>
    /// A collection of wrappers over a private ArrayList copy of the source collection. The map's
    /// Values property uses it as a read-only snapshot.
    /// </summary>
    public sealed class DTLSConnectionList : System.Collections.Generic.ICollection<DTLSConnection> {
        private IList m_List;
        private bool readOnly;
        
        internal DTLSConnectionList(ICollection list, bool readOnly) {
			// This copy is what detaches the collection from the dictionary it came from.
			m_List = new ArrayList(list);
            this.readOnly = readOnly;
		}

        public void Add(DTLSConnection value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Add(UnwrapHelper(value));
        }

        public bool Contains(DTLSConnection value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        public bool Remove(DTLSConnection value) {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            bool existed = m_List.Contains(UnwrapHelper(value));
            m_List.Remove(UnwrapHelper(value));
            return existed;
        }

        public void CopyTo(DTLSConnection[] array, int index) {
            System.Collections.IEnumerator enumerator = this.GetEnumerator();
            // Elements from this enumerator are already wrapped, so WrapHelper passes them
            // through. Copying stops silently when the array is full.
            while (enumerator.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(enumerator.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<DTLSConnection> GetEnumerator() {
            return new DTLSConnectionEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }
        
        private static Object Wrap(Object o) {
            if (o is DTLSConnection)
				return o;

            return new DTLSConnection((DtlsConnection) o);
        }
        private static Object Unwrap(Object o) {
            if (o is DtlsConnection)
				return o;

            return ((DTLSConnection) o).Unwrap();
    }
        private object WrapHelper(Object o) {
            if (o != null)
                return Wrap(o);

            return null;
        }
        private object UnwrapHelper(Object o) {
            if (o != null)
				return Unwrap(o);
            
            return null;
        }

        public int Count { 
            get {return m_List.Count;}
        }

        public void Clear() {
            if (readOnly)
                throw new NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }

        public bool IsReadOnly { 
            get {return readOnly;}
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }
    }
    
    /// <summary>
    /// Same pass-through enumerator as the attachment one, producing DTLSConnection wrappers.
    /// </summary>
    public class DTLSConnectionEnumerator : System.Collections.Generic.IEnumerator<DTLSConnection> {
        private System.Collections.IEnumerator m_Enumerator;
        private WrapDelegate Wrap;
        
        internal DTLSConnectionEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }
        
        protected object WrapHelper(Object o) {
            if (o != null)
                return Wrap(o);

            return null;
        }

        public DTLSConnection Current {
            get {return (DTLSConnection) WrapHelper(m_Enumerator.Current);}
        }
        object System.Collections.IEnumerator.Current {
            get {return WrapHelper(m_Enumerator.Current);}
        }
        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }
        public void Reset() {
            m_Enumerator.Reset();
        }
        public void Dispose() {
            m_Enumerator = null;
        }
    }

    /// <summary>
    /// Enumerates a non-generic dictionary's DictionaryEntry items and turns each one into a
    /// key/value pair with the value wrapped.
    /// </summary>
    public class DTLSConnectionMapEnumerator : System.Collections.Generic.IEnumerator<KeyValuePair<object,DTLSConnection>> {
        private System.Collections.IEnumerator m_Enumerator;
        private WrapDelegate Wrap;

        internal DTLSConnectionMapEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(Object o) {
            if (o != null)
                return Wrap(o);

            return null;
        }

        public KeyValuePair<object,DTLSConnection> Current {
            get {
                // The inner enumerator must yield DictionaryEntry values, or the unboxing cast
                // throws InvalidCastException.
                DictionaryEntry e = ((DictionaryEntry)m_Enumerator.Current);
                return new KeyValuePair<object,DTLSConnection>(e.Key, (DTLSConnection)WrapHelper(e.Value));
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                DictionaryEntry e = ((DictionaryEntry)m_Enumerator.Current);
                // The non-generic Current returns only the wrapped value; the key is dropped.
                return WrapHelper(e.Value);
            }
        }
        public bool MoveNext() {
            return m_Enumerator.MoveNext();
        }
        public void Reset() {
            m_Enumerator.Reset();
        }
        public void Dispose() {
            // Only the reference is released, so later calls have no enumerator to use.
            m_Enumerator = null;
        }
    }
}
