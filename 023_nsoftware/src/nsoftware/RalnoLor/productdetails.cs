/*
 * These classes put public wrappers around three kinds of inner nodes: XmlAttributeNode,
 * XmlElementNode and ArchiveEntry. Each wrapper property forwards to a getter or setter on its
 * node and turns ArchiveException2 into RalnoLorException. Each list class sits over a
 * caller-supplied non-generic IList of nodes. It unwraps wrappers to nodes on the way in and
 * builds wrappers on the way out, and a read-only flag blocks its mutating members. The list
 * enumerators take the list's static Wrap delegate and apply it on every Current read, so
 * iteration and indexing give the same kind of wrapper.
 */
using System;
using System.Collections.Generic;
using nsoftware.RalnoLor;

namespace nsoftware.RalnoLor {
	/// <summary>
	/// Wraps one XmlAttributeNode. The ExpandableObjectConverter lets a property grid show its
	/// properties as an expandable node.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] 
	public class XMLAttribute : System.ICloneable, IDisposable, Archiving.IDescriptiveProps {
		/// <summary>
		/// The wrapped node. It is shared with any list slot it came from, and it is null after
		/// Dispose.
		/// </summary>
		Archiving.XmlAttributeNode obj = null;
		/// <summary>
		/// The public constructor creates its own empty node.
		/// </summary>
		public XMLAttribute() {
			obj = new Archiving.XmlAttributeNode();
		}

		/// <summary>
		/// Keeps the given node itself without copying it, so a wrapper built by a list reads and
		/// changes the node that the list still holds.
		/// </summary>
		internal XMLAttribute(Archiving.XmlAttributeNode obj) { 
			this.obj = obj;
		}

		/// <summary>
		/// Returns the same node instance. The list classes use it to store nodes rather than
		/// wrappers.
		/// </summary>
		internal Archiving.XmlAttributeNode Unwrap() { 
			return obj;
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Name { 
			get {
				// Only ArchiveException2 is turned into RalnoLorException, and any other
				// exception passes through unchanged. After Dispose obj is null, so this getter
				// throws NullReferenceException instead.
				try {
					return obj.GetName(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Namespace { 
			get {
				try {
					return obj.GetNamespace(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Prefix { 
			get {
				try {
					return obj.GetPrefix(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Value { 
			get {
				try {
					return obj.GetValue(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}

		/// <summary>
		/// Disposes the node only if it implements IDisposable. A wrapper read from a list shares
		/// that list's node, so disposing it also affects the node left in the list.
		/// </summary>
		public void Dispose() { 
			if(obj != null && (object)obj is System.IDisposable) {
				((System.IDisposable)(object)obj).Dispose();
			}	
			// A second Dispose finds obj null and skips the inner call. Clone and every accessor
			// then throw NullReferenceException.
			obj = null;
		}

		/// <summary>
		/// The new wrapper owns the result of the node's own Clone, so XmlAttributeNode.Clone
		/// decides how deep the copy goes.
		/// </summary>
		public object Clone() {
			return new XMLAttribute((Archiving.XmlAttributeNode)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public string[] GetDescriptiveProps() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			}
			else
				return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public bool GetShouldSerialize() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetShouldSerialize();
			}
			else
				return false;
		}
	}

	/// <summary>
	/// A typed view over an IList of XmlAttributeNode values that can also be used as a non-generic
	/// IList. Reads wrap, writes unwrap, and the read-only flag is enforced here rather than by the
	/// inner list.
	/// </summary>
	public sealed class XMLAttributeList : System.ICloneable, System.Collections.Generic.IList<XMLAttribute>, System.Collections.IList {
		/// <summary>
		/// The caller's list, which is stored without copying, so changes made through this view
		/// are visible to every other holder of it.
		/// </summary>
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Checked only by the mutating members of this class. The inner list itself may still
		/// accept changes made by code that holds it directly.
		/// </summary>
		private bool readOnly = false;

		internal XMLAttributeList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// A null value is stored as null, because UnwrapHelper passes null through.
		/// </summary>
		public void Add(XMLAttribute value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		/// <summary>
		/// Searches for the unwrapped node, so any wrapper around a node that is in the list is
		/// found, whatever wrapper instance is passed.
		/// </summary>
		public bool Contains(XMLAttribute value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(XMLAttribute value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, XMLAttribute value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// IList.Remove returns nothing, so Contains is asked first to give the bool result. The
		/// inner Remove then takes out the first matching slot only, leaving any duplicates.
		/// </summary>
		public bool Remove(XMLAttribute value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool itemExisted = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return itemExisted;
		}
		/// <summary>
		/// Copies until either the list or the array runs out, and throws nothing for a short
		/// array. For example, with 5 items, an array of length 4 and index 2, items 0 and 1 fill
		/// slots 2 and 3 and the rest are dropped.
		/// </summary>
		public void CopyTo(XMLAttribute[] array, int index) {
			System.Collections.IEnumerator myEnumerator = GetEnumerator();
			// The typed enumerator's Current is already an XMLAttribute, and Wrap returns a
			// wrapper unchanged, so the second wrap adds nothing.
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue((XMLAttribute)WrapHelper(myEnumerator.Current), index++);
		}
		/// <summary>
		/// Wrapping happens lazily on each Current read, not when the enumerator is created.
		/// </summary>
		public System.Collections.Generic.IEnumerator<XMLAttribute> GetEnumerator() {
			return new XMLAttributeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// The non-generic overload returns the index reported by the inner list. A value that is
		/// neither a wrapper nor a node fails the cast in Unwrap with InvalidCastException.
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
		/// <summary>
		/// The explicit IList indexer behaves like the typed one, but its setter takes any object
		/// and relies on Unwrap's cast.
		/// </summary>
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
		/// <summary>
		/// Wraps straight from the inner enumerator. The array's element type must accept
		/// XMLAttribute, or Array.SetValue throws InvalidCastException.
		/// </summary>
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator myEnumerator = m_List.GetEnumerator();
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(myEnumerator.Current), index++);
			}

	
		// wrapping support
		private static object Wrap(object o) {
			// A slot may already hold a wrapper. Returning it as
			// is keeps the same instance on each read and avoids wrapping twice.
			if(o is XMLAttribute) return o;
			else return new XMLAttribute((Archiving.XmlAttributeNode)o);
		}

		/// <summary>
		/// Nodes pass through unchanged and wrappers give up their node. Any other type throws
		/// InvalidCastException at the cast.
		/// </summary>
		private static object Unwrap(object o) {
			if(o is Archiving.XmlAttributeNode) return o;
			else return ((XMLAttribute)o).Unwrap();
		}

		/// <summary>
		/// Keeps a null slot as null. Wrap(null) would instead build a wrapper around a null node,
		/// whose every property would throw.
		/// </summary>
		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		/// <summary>
		/// Maps null to null. Unwrap(null) would cast to XMLAttribute and then throw
		/// NullReferenceException on the Unwrap call.
		/// </summary>
		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}		


		public int Count {
			get { return m_List.Count; }
		}
	
		public bool IsSynchronized { 
			get { return m_List.IsSynchronized; }
		}
		/// <summary>
		/// Locking SyncRoot synchronizes with other users of the same inner list, since it is that
		/// list's own object.
		/// </summary>
		public object SyncRoot { 
			get { return m_List.SyncRoot; }
		}
		/// <summary>
		/// Adds a clone of each item, so this list never shares nodes with coll. On a read-only
		/// list the first Add throws before anything is added, and a null item throws
		/// NullReferenceException after the earlier items are already in.
		/// </summary>
		public void AddRange(XMLAttributeList coll) {
			foreach (XMLAttribute c in coll) {
				Add((XMLAttribute)c.Clone());
			}
		}
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		public bool IsFixedSize {
			get { return m_List.IsFixedSize; }
		}
		/// <summary>
		/// Reports this wrapper's flag, not the inner list's IsReadOnly.
		/// </summary>
		public bool IsReadOnly { 
			get { return readOnly; }
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		/// <summary>
		/// Each read of a slot holding a node builds a new wrapper. Two reads of the same index
		/// therefore give different objects over one node, and reference comparison between them is
		/// false.
		/// </summary>
		public XMLAttribute this[int index] { 
			get {
				return (XMLAttribute)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		/// <summary>
		/// The non-generic enumerator uses the same static Wrap as the typed one.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Archiving.NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// Deep copy: each item is cloned, and the new list keeps this list's read-only flag. Its
		/// inner list holds the unwrapped clones, as this list does.
		/// </summary>
		public object Clone() {
			Archiving.ItemList l = new Archiving.ItemList();
			for (int i = 0; i < Count; i++) {
				// A null slot is copied as null. Otherwise the clone is unwrapped back to a node,
				// so l holds nodes in the same form as m_List.
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLAttributeList(l, readOnly);
		}
	}

	/// <summary>
	/// Adapts a non-generic enumerator over nodes into a typed one, calling the supplied wrap
	/// delegate on every Current read.
	/// </summary>
	public class XMLAttributeEnumerator : System.Collections.Generic.IEnumerator<XMLAttribute> {
		private System.Collections.IEnumerator m_Enumerator = null;
		
		#pragma warning disable 169 
		/// <summary>
		/// The delegate passed in is the owning list's static Wrap, so a slot already holding a
		/// wrapper comes back as that same wrapper.
		/// </summary>
		internal XMLAttributeEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc wrap) {       
		#pragma warning restore 169 
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		/// <summary>
		/// Null slots come back as null instead of being passed to the delegate.
		/// </summary>
		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		private Archiving.WrapFunc Wrap;
		public XMLAttribute Current {
			get {
				return (XMLAttribute)WrapHelper(m_Enumerator.Current);
			}
		}
		
		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		/// <summary>
		/// Position and end-of-list handling belong entirely to the inner enumerator.
		/// </summary>
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Drops the inner enumerator without disposing it. MoveNext, Reset and Current then throw
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

	/// <summary>
	/// Wraps one XmlElementNode, with the same ownership, Dispose and Clone rules as XMLAttribute.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] 
	public class XMLElement : System.ICloneable, IDisposable, Archiving.IDescriptiveProps {
		Archiving.XmlElementNode obj = null;
		public XMLElement() {
			obj = new Archiving.XmlElementNode();
		}

		/// <summary>
		/// Shares the node passed in, so changes reach whichever list holds it.
		/// </summary>
		internal XMLElement(Archiving.XmlElementNode obj) { 
			this.obj = obj;
		}

		internal Archiving.XmlElementNode Unwrap() { 
			return obj;
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Name { 
			get {
				try {
					return obj.GetName(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Namespace { 
			get {
				try {
					return obj.GetNamespace(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String Prefix { 
			get {
				try {
					return obj.GetPrefix(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String XText { 
			get {
				try {
					return obj.GetText(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}

		/// <summary>
		/// Disposes the shared node only when it implements IDisposable, then clears the reference
		/// so later calls throw NullReferenceException.
		/// </summary>
		public void Dispose() { 
			if(obj != null && (object)obj is System.IDisposable) {
				((System.IDisposable)(object)obj).Dispose();
			}	
			obj = null;
		}

		public object Clone() {
			return new XMLElement((Archiving.XmlElementNode)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public string[] GetDescriptiveProps() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			}
			else
				return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public bool GetShouldSerialize() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetShouldSerialize();
			}
			else
				return false;
		}
	}

	/// <summary>
	/// The element counterpart of XMLAttributeList: a typed view over the caller's IList of
	/// XmlElementNode values, with a read-only flag enforced only here.
	/// </summary>
	public sealed class XMLElementList : System.ICloneable, System.Collections.Generic.IList<XMLElement>, System.Collections.IList {
		private System.Collections.IList m_List = null;
		private bool readOnly = false;

		internal XMLElementList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(XMLElement value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(XMLElement value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(XMLElement value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, XMLElement value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// Returns whether the node was present before removal. Only the first matching slot is
		/// removed.
		/// </summary>
		public bool Remove(XMLElement value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool itemExisted = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return itemExisted;
		}
		/// <summary>
		/// Stops silently once the array is full.
		/// </summary>
		public void CopyTo(XMLElement[] array, int index) {
			System.Collections.IEnumerator myEnumerator = GetEnumerator();
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue((XMLElement)WrapHelper(myEnumerator.Current), index++);
		}
		public System.Collections.Generic.IEnumerator<XMLElement> GetEnumerator() {
			return new XMLElementEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// Any value that is not an XMLElement or an XmlElementNode fails Unwrap's cast.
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
			System.Collections.IEnumerator myEnumerator = m_List.GetEnumerator();
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(myEnumerator.Current), index++);
			}

	
		// wrapping support
		private static object Wrap(object o) {
			// A slot that already holds a wrapper is returned as the same instance. A node gets a
			// new wrapper each time.
			if(o is XMLElement) return o;
			else return new XMLElement((Archiving.XmlElementNode)o);
		}

		private static object Unwrap(object o) {
			if(o is Archiving.XmlElementNode) return o;
			else return ((XMLElement)o).Unwrap();
		}

		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}		


		public int Count {
			get { return m_List.Count; }
		}
	
		public bool IsSynchronized { 
			get { return m_List.IsSynchronized; }
		}
		public object SyncRoot { 
			get { return m_List.SyncRoot; }
		}
		/// <summary>
		/// Clones each item before adding, so the two lists keep separate nodes.
		/// </summary>
		public void AddRange(XMLElementList coll) {
			foreach (XMLElement c in coll) {
				Add((XMLElement)c.Clone());
			}
		}
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		public bool IsFixedSize {
			get { return m_List.IsFixedSize; }
		}
		public bool IsReadOnly { 
			get { return readOnly; }
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		/// <summary>
		/// The getter builds a new wrapper per read unless the slot already holds one.
		/// </summary>
		public XMLElement this[int index] { 
			get {
				return (XMLElement)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Archiving.NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// Builds a new inner list of cloned nodes with the same read-only flag. Null slots stay
		/// null.
		/// </summary>
		public object Clone() {
			Archiving.ItemList l = new Archiving.ItemList();
			for (int i = 0; i < Count; i++) {
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLElementList(l, readOnly);
		}
	}

	/// <summary>
	/// Typed enumerator for element lists. It wraps lazily through the supplied delegate on each
	/// Current read.
	/// </summary>
	public class XMLElementEnumerator : System.Collections.Generic.IEnumerator<XMLElement> {
		private System.Collections.IEnumerator m_Enumerator = null;
		
		#pragma warning disable 169 
		internal XMLElementEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc wrap) {       
		#pragma warning restore 169 
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		private Archiving.WrapFunc Wrap;
		public XMLElement Current {
			get {
				return (XMLElement)WrapHelper(m_Enumerator.Current);
			}
		}
		
		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Drops the inner enumerator reference without disposing it. Later use throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

	/// <summary>
	/// Wraps one ArchiveEntry. It exposes names, dates, sizes, CRC, compression settings and the
	/// input source as properties that forward to the entry and convert ArchiveException2.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] 
	public class SevenZipFile : System.ICloneable, IDisposable, Archiving.IDescriptiveProps {
		Archiving.ArchiveEntry obj = null;
		/// <summary>
		/// Each public constructor builds a new entry of its own. Unlike the property accessors,
		/// none of them catch ArchiveException2, so errors from the entry constructors propagate
		/// unchanged.
		/// </summary>
		public SevenZipFile() {
			obj = new Archiving.ArchiveEntry();
		}

		public SevenZipFile(String decompressedName) {
			obj = new Archiving.ArchiveEntry(decompressedName);
		}

		public SevenZipFile(String compressedName, String decompressedName) {
			obj = new Archiving.ArchiveEntry(compressedName, decompressedName);
		}

		/// <summary>
		/// The stream is given to the entry through an explicit cast to ArchiveStream2, and the
		/// shown code does no other conversion. An exception thrown by the cast here is not caught.
		/// </summary>
		public SevenZipFile(String compressedName, System.IO.Stream inputStream) {
			obj = new Archiving.ArchiveEntry(compressedName, (Archiving.ArchiveStream2)inputStream);
		}

		/// <summary>
		/// Shares the given entry, so a wrapper produced by SevenZipFileList changes the entry that
		/// the list holds.
		/// </summary>
		internal SevenZipFile(Archiving.ArchiveEntry obj) { 
			this.obj = obj;
		}

		internal Archiving.ArchiveEntry Unwrap() { 
			return obj;
		}
		[System.ComponentModel.DefaultValueAttribute(0)] 
		public int Attributes { 
			get {
				try {
					return obj.GetAttributes(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetAttributes(value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		/// <summary>
		/// DefaultValueAttribute only tells designers and serializers what counts as the default.
		/// It does not set the stored value.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(0)] 
		public long CompressedDate { 
			get {
				try {
					return obj.GetCompressedDate(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetCompressedDate(value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String CompressedName { 
			get {
				try {
					return obj.GetCompressedName(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetCompressedName(value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		/// <summary>
		/// Read-only through this wrapper. The -1 default is only a designer hint, as on
		/// DecompressedSize.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(-1)] 
		public long CompressedSize { 
			get {
				try {
					return obj.GetCompressedSize(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute(-1)] 
		public int CompressionLevel { 
			get {
				try {
					return obj.GetCompressionLevel(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetCompressionLevel(value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		/// <summary>
		/// The getter casts the entry's int index straight to the enum, and C# does not check that
		/// cast, so an index with no named member still comes back as an enum value. The setter
		/// stores the enum's underlying int.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(nsoftware.RalnoLor.SevenZipCompressionMethods.cmszLzma)] 
		public nsoftware.RalnoLor.SevenZipCompressionMethods CompressionMethod { 
			get {
				try {
					return (nsoftware.RalnoLor.SevenZipCompressionMethods)obj.GetIndex(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetIndex((int)value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute(0)] 
		public long CRC { 
			get {
				try {
					return obj.GetCrc(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute("")] 
		public String DecompressedName { 
			get {
				try {
					return obj.GetDecompressedName(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetDecompressedName(value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		[System.ComponentModel.DefaultValueAttribute(-1)] 
		public long DecompressedSize { 
			get {
				try {
					return obj.GetDecompressedSize(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		/// <summary>
		/// The setter stores a clone of the caller's array, so later changes to that array do not
		/// reach the entry. Null is passed on as null.
		/// </summary>
		public byte[] InputDataB { 
			get {
				try {
					return obj.GetInputData(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetInputData(value != null ? (byte[])value.Clone() : null);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}
		/// <summary>
		/// The text form of the same input data. It is decoded and encoded with the entry's
		/// encoding, which is read through an Archiving.ICodecSource cast that throws
		/// InvalidCastException, uncaught here, if the entry doesn't implement it.
		/// </summary>
		public string InputData { 
			get {
				try {
					return Archiving.TextCodec2.Decode(obj.GetInputData(), ((Archiving.ICodecSource)obj).GetEncoding()); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetInputData(Archiving.TextCodec2.Encode(value, ((Archiving.ICodecSource)obj).GetEncoding()));
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}

		/// <summary>
		/// Forwards offset and length without cloning, unlike the InputDataB setter.
		/// </summary>
		public void SetInputData(byte[] inputData, int offset, int length) {
			try {
				obj.SetInputData(inputData, offset, length);
			}
			catch(Archiving.ArchiveException2 ex) {
				throw new RalnoLorException(ex);
			}
		}

		/// <summary>
		/// Hidden from property grids and excluded from designer serialization. The setter passes
		/// the value through a cast to ArchiveStream2, and only ArchiveException2 is converted.
		/// </summary>
		[System.ComponentModel.Browsable(false)] 
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)] 
		public System.IO.Stream InputStream { 
			get {
				try {
					return (System.IO.Stream) obj.GetInputStream(); 
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
			set {
				try {
					obj.SetInputStream((Archiving.ArchiveStream2)value);
				}
				catch(Archiving.ArchiveException2 ex) {
					throw new RalnoLorException(ex);
				}
			} 
		}

		/// <summary>
		/// Disposes the entry only if it implements IDisposable. A wrapper read from
		/// SevenZipFileList shares its entry with the list.
		/// </summary>
		public void Dispose() { 
			if(obj != null && (object)obj is System.IDisposable) {
				((System.IDisposable)(object)obj).Dispose();
			}	
			obj = null;
		}

		/// <summary>
		/// After Dispose obj is null, so Clone throws NullReferenceException.
		/// </summary>
		public object Clone() {
			return new SevenZipFile((Archiving.ArchiveEntry)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public string[] GetDescriptiveProps() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetDescriptiveProps();
			}
			else
				return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)] 
		public bool GetShouldSerialize() {
			if((object)obj is Archiving.IDescriptiveProps) {
				return ((Archiving.IDescriptiveProps)(object)obj).GetShouldSerialize();
			}
			else
				return false;
		}
	}

	/// <summary>
	/// The ArchiveEntry counterpart of the other list views, over the caller's IList, with
	/// read-only enforcement only in this class.
	/// </summary>
	public sealed class SevenZipFileList : System.ICloneable, System.Collections.Generic.IList<SevenZipFile>, System.Collections.IList {
		private System.Collections.IList m_List = null;
		private bool readOnly = false;

		internal SevenZipFileList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		public void Add(SevenZipFile value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(SevenZipFile value) {
			return m_List.Contains(UnwrapHelper(value));
		}
		public int IndexOf(SevenZipFile value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}
		public void Insert(int index, SevenZipFile value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}
		/// <summary>
		/// Contains runs first because the inner Remove gives no result. Only the first match is
		/// removed.
		/// </summary>
		public bool Remove(SevenZipFile value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool itemExisted = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return itemExisted;
		}
		/// <summary>
		/// Copies only as many items as fit from index onward, with no error for a short array.
		/// </summary>
		public void CopyTo(SevenZipFile[] array, int index) {
			System.Collections.IEnumerator myEnumerator = GetEnumerator();
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue((SevenZipFile)WrapHelper(myEnumerator.Current), index++);
		}
		public System.Collections.Generic.IEnumerator<SevenZipFile> GetEnumerator() {
			return new SevenZipFileEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// A value that is neither a SevenZipFile nor an ArchiveEntry throws InvalidCastException
		/// in Unwrap.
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
			System.Collections.IEnumerator myEnumerator = m_List.GetEnumerator();
			while (myEnumerator.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(myEnumerator.Current), index++);
			}

	
		// wrapping support
		private static object Wrap(object o) {
			// A slot holding a wrapper is returned as is. An entry gets a new wrapper on every
			// read.
			if(o is SevenZipFile) return o;
			else return new SevenZipFile((Archiving.ArchiveEntry)o);
		}

		private static object Unwrap(object o) {
			if(o is Archiving.ArchiveEntry) return o;
			else return ((SevenZipFile)o).Unwrap();
		}

		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		/// <summary>
		/// Null passes through, so a null slot is stored and read as null.
		/// </summary>
		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}		


		public int Count {
			get { return m_List.Count; }
		}
	
		public bool IsSynchronized { 
			get { return m_List.IsSynchronized; }
		}
		public object SyncRoot { 
			get { return m_List.SyncRoot; }
		}
		/// <summary>
		/// Each item is cloned before Add. A null item in coll throws NullReferenceException after
		/// the earlier items have been added.
		/// </summary>
		public void AddRange(SevenZipFileList coll) {
			foreach (SevenZipFile c in coll) {
				Add((SevenZipFile)c.Clone());
			}
		}
		public void Clear() {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}
		public bool IsFixedSize {
			get { return m_List.IsFixedSize; }
		}
		public bool IsReadOnly { 
			get { return readOnly; }
		}
		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		/// <summary>
		/// Two reads of one index can give distinct wrappers over the same entry.
		/// </summary>
		public SevenZipFile this[int index] { 
			get {
				return (SevenZipFile)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new Archiving.NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
		}

		/// <summary>
		/// The copy owns cloned entries in a new inner list and keeps this list's read-only flag.
		/// Null slots stay null.
		/// </summary>
		public object Clone() {
			Archiving.ItemList l = new Archiving.ItemList();
			for (int i = 0; i < Count; i++) {
				l.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new SevenZipFileList(l, readOnly);
		}
	}

	/// <summary>
	/// Typed enumerator for SevenZipFileList. It wraps each entry on every Current read through the
	/// list's static Wrap.
	/// </summary>
	public class SevenZipFileEnumerator : System.Collections.Generic.IEnumerator<SevenZipFile> {
		private System.Collections.IEnumerator m_Enumerator = null;
		
		#pragma warning disable 169 
		internal SevenZipFileEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc wrap) {       
		#pragma warning restore 169 
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}
		private Archiving.WrapFunc Wrap;
		public SevenZipFile Current {
			get {
				return (SevenZipFile)WrapHelper(m_Enumerator.Current);
			}
		}
		
		object System.Collections.IEnumerator.Current {
			get {
				return WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Only drops the inner enumerator. Any later MoveNext, Reset or Current throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}
	}

}
