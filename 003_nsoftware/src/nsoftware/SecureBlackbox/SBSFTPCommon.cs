/*
 * Provides two list wrappers and one item wrapper, so callers work with public types while storage
 * stays in sbx220w objects. SSHClientEntryList and XMLNamespaceList each hold an IList of inner
 * objects. Every write turns the public item into its inner object through UnwrapHelper, and every
 * read turns it back through WrapHelper, which builds a new wrapper unless the stored object
 * already is one. A readOnly flag set at construction makes every mutating member throw
 * NotSupportedException, while reads and enumeration keep working. XMLNamespace holds one
 * sbx220w.QGf, forwards its two string properties to it, and rethrows sbx220w.zi exceptions as
 * SecureBlackboxException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using nsoftware.SecureBlackbox;


namespace nsoftware.SecureBlackbox {
	public sealed class SSHClientEntryList : System.ICloneable, System.Collections.Generic.IList<SSHClientEntry>, System.Collections.Generic.ICollection<SSHClientEntry>, System.Collections.Generic.IEnumerable<SSHClientEntry>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable {
		/// <summary>
		/// This is the backing store for all operations, and it may be any IList when the list is
		/// built through the internal IList constructor.
		/// </summary>
		private System.Collections.IList m_List = null;
        /// <summary>
        /// Only the public constructor and the iE constructor set this field. It stays null for
        /// lists built from a plain IList, including Clone results, so GetUnderlyingObject returns
        /// null for those lists.
        /// </summary>
        private sbx220w.iE m_ListObj = null;

		private bool readOnly = false;

        /// <summary>
        /// Creates a writable list backed by a new sbx220w.iE, which serves both as the IList and
        /// as the underlying object.
        /// </summary>
        public SSHClientEntryList() {
            m_ListObj = new sbx220w.iE();
			m_List = m_ListObj;
			readOnly = false;
		}
        
        /// <summary>
        /// Keeps a reference to the given list rather than a copy, so writes through this wrapper
        /// change that list.
        /// </summary>
        internal SSHClientEntryList(System.Collections.IList list, bool readOnly) {
            m_ListObj = null;
			m_List = list;
			this.readOnly= readOnly;
		}

        /// <summary>
        /// The int parameter is never read. It only separates this overload from the IList
        /// constructor, so the iE instance can be kept as the underlying object too.
        /// </summary>
        internal SSHClientEntryList(sbx220w.iE list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }
        
        public void Add(SSHClientEntry value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Stores the inner object rather than the wrapper, and a null value is stored as null.
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(SSHClientEntry value) {
			// Compares inner objects, so a different SSHClientEntry wrapping the same inner object
			// is reported as present.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(SSHClientEntry value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, SSHClientEntry value) {
			  if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(SSHClientEntry value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is checked before removal so the bool result can report a match, because
			// IList.Remove returns nothing.
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}

		public void CopyTo(SSHClientEntry[] array, int index) {
			// Copies from index until either the list or the array runs out, and drops leftover
			// items without error. For example, 5 items copied into a 3-slot array at index 1 fill
			// only slots 1 and 2.
			System.Collections.IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); 
		}

		public System.Collections.Generic.IEnumerator<SSHClientEntry> GetEnumerator() {
			return new SSHClientEntryEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
		}
        
        internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		/// <summary>
		/// This is the non-generic IList entry point, and it returns the index reported by the
		/// backing list.
		/// </summary>
		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		object System.Collections.IList.this[int index] {
			get {
				// A new wrapper is built on every read, so two reads of the same slot return
				// different SSHClientEntry objects.
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); 
		}

		/// <summary>
		/// Accepts either an existing wrapper, which is returned as is, or an sbx220w.im, which is
		/// wrapped anew. Any other type fails the cast with InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if (o is SSHClientEntry) return o;
			else return new SSHClientEntry((sbx220w.im)o);
		}
		/// <summary>
		/// This is the inverse of Wrap. Inner objects pass through and wrappers give up their inner
		/// object, which normalises mixed input arriving through the non-generic members.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is sbx220w.im) return o;
			else return ((SSHClientEntry)o).Unwrap();
		}

		/// <summary>
		/// Null passes through in both directions, so null slots stay null in the backing list and
		/// come back as null.
		/// </summary>
		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}

		public int Count {
			get {
				return m_List.Count;
			}
		}
		
		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}
		
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}

		/// <summary>
		/// Adds the result of each item's Clone() instead of the item itself. On a read-only list
		/// the first Add throws.
		/// </summary>
		public void AddRange(SSHClientEntryList coll) {
			foreach (SSHClientEntry item in coll) {
				this.Add((SSHClientEntry)item.Clone());
			}
		}

		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		/// <summary>
		/// Reports only the constructor flag, not whether the backing list is itself read-only.
		/// </summary>
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public SSHClientEntry this[int index] {
			get { 
				return (SSHClientEntry)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
		}
        
		/// <summary>
		/// Fills a new sbx220w.QyG with the unwrapped clone of each item, keeps null slots as null,
		/// and copies the readOnly flag. The copy is built through the IList constructor, so its
		/// GetUnderlyingObject returns null.
		/// </summary>
		public object Clone() {
			sbx220w.QyG newList = new sbx220w.QyG();
			for (int i = 0; i < this.Count; i++) {
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new SSHClientEntryList(newList, readOnly);
		}
	}

    /// <summary>
    /// Lets property grids expand this object and show Prefix and URI as nested properties.
    /// </summary>
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class XMLNamespace : ICloneable, IDisposable, sbx220w.zx {
        /// <summary>
        /// Every member forwards to this object, and Dispose sets it to null.
        /// </summary>
        private sbx220w.QGf obj = null;

        public XMLNamespace() {
            this.obj = new sbx220w.QGf();
        }
        
        /// <summary>
        /// Adopts an existing inner object as is; XMLNamespaceList's Wrap builds wrappers this way.
        /// </summary>
        internal XMLNamespace(sbx220w.QGf obj) {
            this.obj = obj;
        }

        internal sbx220w.QGf Unwrap() {
			return obj;
		}

        /// <summary>
        /// DefaultValue tells designers that an empty string is the default, so an empty prefix is
        /// not treated as changed.
        /// </summary>
        [DefaultValue("")]
        public string Prefix {
            get {
                try {
                    return obj.l();
                }
			    catch (sbx220w.zi ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.O(value);
                }
			    catch (sbx220w.zi ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [DefaultValue("")]
        public string URI {
            get {
                try {
                    return obj.Q();
                }
			    catch (sbx220w.zi ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.H(value);
                }
			    catch (sbx220w.zi ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        public void Dispose() {
            // Disposes the inner object and drops the reference, so any later member call reaches
            // a null obj.
            if (!(obj == null)) { ((IDisposable)(obj)).Dispose(); }; obj = null;
        }

        public object Clone() {
            // The new wrapper holds whatever Q() returns on the sbx220w.zs view of the inner
            // object, cast back to QGf.
            return new XMLNamespace((sbx220w.QGf)((sbx220w.zs)obj).Q());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Delegates only when the inner object implements sbx220w.zx, and otherwise reports no
            // descriptive properties.
            if (obj is sbx220w.zx) {
                return ((sbx220w.zx)obj).GetDescriptiveProps();
            }
            else return new string[0]; 
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns false unless the inner object implements sbx220w.zx and returns true itself.
            if (obj is sbx220w.zx) {
                return ((sbx220w.zx)obj).GetShouldSerialize();
            }
            else return false;
        }
    }

	/// <summary>
	/// Has the same structure as SSHClientEntryList but stores sbx220w.QGf objects and builds
	/// XMLNamespace wrappers on read. The QGU constructor plays the part that the iE constructor
	/// plays there.
	/// </summary>
	public sealed class XMLNamespaceList : System.ICloneable, System.Collections.Generic.IList<XMLNamespace>, System.Collections.Generic.ICollection<XMLNamespace>, System.Collections.Generic.IEnumerable<XMLNamespace>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable {
		private System.Collections.IList m_List = null;
        private sbx220w.QGU m_ListObj = null;

		private bool readOnly = false;

        public XMLNamespaceList() {
            m_ListObj = new sbx220w.QGU();
			m_List = m_ListObj;
			readOnly = false;
		}
        
        internal XMLNamespaceList(System.Collections.IList list, bool readOnly) {
            m_ListObj = null;
			m_List = list;
			this.readOnly= readOnly;
		}

        internal XMLNamespaceList(sbx220w.QGU list, bool readOnly, int dummy) {
            m_ListObj = list;
            m_List = list;
            this.readOnly = readOnly;
        }
        
        public void Add(XMLNamespace value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(XMLNamespace value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(XMLNamespace value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, XMLNamespace value) {
			  if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(XMLNamespace value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Checks presence first because IList.Remove gives no result to report.
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}

		public void CopyTo(XMLNamespace[] array, int index) {
			// Uses the wrapping enumerator, so WrapHelper then meets objects that are already
			// XMLNamespace and returns them unchanged.
			System.Collections.IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); 
		}

		public System.Collections.Generic.IEnumerator<XMLNamespace> GetEnumerator() {
			return new XMLNamespaceEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
		}
        
        internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		public int Add(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		
		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		
		object System.Collections.IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); 
		}

		private static object Wrap(object o) {
			if (o is XMLNamespace) return o;
			else return new XMLNamespace((sbx220w.QGf)o);
		}
		/// <summary>
		/// A disposed XMLNamespace returns null from Unwrap(), so adding one stores a null slot.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is sbx220w.QGf) return o;
			else return ((XMLNamespace)o).Unwrap();
		}

		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}

		public int Count {
			get {
				return m_List.Count;
			}
		}
		
		public bool IsSynchronized {
			get {
				return m_List.IsSynchronized;
			}
		}
		
		public object SyncRoot {
			get {
				return m_List.SyncRoot;
			}
		}

		public void AddRange(XMLNamespaceList coll) {
			foreach (XMLNamespace item in coll) {
				// Each XMLNamespace.Clone result is a new wrapper around whatever Q() returns, so
				// this list never holds coll's own wrapper instances.
				this.Add((XMLNamespace)item.Clone());
			}
		}

		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}

		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		public XMLNamespace this[int index] {
			get { 
				return (XMLNamespace)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new sbx220w.TransformingEnumerator(m_List.GetEnumerator(), new sbx220w.QyQ(Wrap));
		}
        
		public object Clone() {
			sbx220w.QyG newList = new sbx220w.QyG();
			for (int i = 0; i < this.Count; i++) {
				// Each clone is unwrapped again, so the QyG holds QGf objects as Wrap and Unwrap
				// expect.
				newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			// The copy keeps this list's readOnly flag, and because it is built from a plain IList
			// its GetUnderlyingObject returns null.
			return new XMLNamespaceList(newList, readOnly);
		}
	}
}
