/*
 * Wraps native objects in public .NET types and exposes lists, a dictionary and enumerators over
 * them. Each collection keeps native objects (DescribedEntry, NativeWSConnection,
 * NativeXmlAttribute) in an inner non-generic collection. Values are unwrapped on the way in
 * through UnwrapHelper and wrapped in a new public object on the way out through WrapHelper, and
 * null passes through both unchanged. Enumerators receive the owning collection's static Wrap as
 * an ObjectTransform and apply it to each element only when Current is read. Lists take a
 * read-only flag at construction that each list mutator checks first, and the wrapper properties
 * turn NativeException into IPWorksException.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;

namespace nsoftware.IPWorks {
	/// <summary>A list of TraceHop objects.</summary>
	public sealed class TraceHopList : System.Collections.Generic.IList<TraceHop>, System.Collections.IList, ICloneable {
		/// <summary>
		/// Inner list of unwrapped DescribedEntry objects, kept by reference rather than copied, so
		/// changes made here reach every other holder of that list.
		/// </summary>
		System.Collections.IList m_List;
		/// <summary>
		/// Fixed at construction. When true, each method that would change the list throws
		/// NotSupportedException before the inner list is touched, while reads still work.
		/// </summary>
		bool readOnly;
		internal TraceHopList(System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// Stores the native object behind the wrapper, so the list and the caller's TraceHop then
		/// share one DescribedEntry. Only this method turns a NativeException from the inner list
		/// into IPWorksException; the other mutators let such exceptions through unchanged.
		/// </summary>
		public void Add(TraceHop value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				m_List.Add(this.UnwrapHelper(value));
			} catch (NativeException e) {
				throw new IPWorksException(e);
			}
    }
		/// <summary>
		/// Comparison runs on unwrapped objects, so two different TraceHop wrappers over the same
		/// DescribedEntry both match under the inner list's equality test.
		/// </summary>
		public bool Contains(TraceHop value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}
		public int IndexOf(TraceHop value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}
		public void Insert(int index, TraceHop value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}
		/// <summary>
		/// IList.Remove returns nothing, so presence is tested first to produce the bool result;
		/// removing an absent value returns false.
		/// </summary>
		public bool Remove(TraceHop value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			bool r = m_List.Contains(this.UnwrapHelper(value));
			m_List.Remove(this.UnwrapHelper(value));
			return r;
		}
		/// <summary>
		/// Copies until either the list or the array runs out, with no error when the array is too
		/// short: with 4 items, an array of length 5 and index 3, items 0 and 1 land in slots 3 and
		/// 4 and the rest are skipped. The enumerator already yields TraceHop objects, and Wrap
		/// returns a TraceHop as it is, so the second wrap changes nothing.
		/// </summary>
		public void CopyTo(TraceHop[] array, int index) {
			System.Collections.IEnumerator en = this.GetEnumerator();
			while (en.MoveNext() && (index < array.Length)) {
				  array.SetValue(this.WrapHelper(en.Current), index++);
			}
		}
		/// <summary>
		/// Wrapping happens in TraceHopEnumerator.Current, so each read of Current creates a fresh
		/// TraceHop over the stored DescribedEntry.
		/// </summary>
		public System.Collections.Generic.IEnumerator<TraceHop> GetEnumerator() {
			return new TraceHopEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		/// <summary>
		/// Non-generic entry point that accepts either a TraceHop or a DescribedEntry, because
		/// Unwrap passes native objects through. It returns the index reported by the inner list.
		/// </summary>
		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(this.UnwrapHelper(value));
		}
		public bool Contains(object value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}
		public int IndexOf(object value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}
		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}
		/// <summary>
		/// Non-generic indexer. Each read builds a new TraceHop, and a write accepts a TraceHop, a
		/// DescribedEntry or null.
		/// </summary>
		object System.Collections.IList.this[int index] {
			get {
				return this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(this.UnwrapHelper(value));
		}
		/// <summary>
		/// Unlike the generic overload, this enumerates the inner list directly, so WrapHelper is
		/// the only wrapping step; it stops when the array is full in the same way.
		/// </summary>
		public void CopyTo(Array array, int index) {
			System.Collections.IEnumerator en = m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) {
				  array.SetValue(this.WrapHelper(en.Current), index++);
			}
		}
		/// <summary>
		/// Turns an inner element into its public form. A TraceHop is returned as is, which makes
		/// wrapping twice harmless; anything else must be a DescribedEntry, or the cast throws
		/// InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is TraceHop) {
				return o;
			} else {
				return new TraceHop((DescribedEntry)o);
			}
		}
		/// <summary>
		/// Inverse of Wrap. A DescribedEntry passes through, a TraceHop yields its inner object,
		/// and any other type fails the cast with InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			if (o is DescribedEntry) {
				return o;
			} else {
				return ((TraceHop)o).Unwrap();
			}
		}
		/// <summary>
		/// Null-tolerant front for Wrap, so null entries come back as null instead of failing the
		/// cast.
		/// </summary>
		object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		/// <summary>
		/// Null-tolerant front for Unwrap, so null is stored and searched for as null.
		/// </summary>
		object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;
		}
		/// <summary>The number of items in the list.</summary>
		public int Count {
			get {
				return m_List.Count;
			}
		}
		int System.Collections.Generic.ICollection<TraceHop>.Count {
			get {
				return m_List.Count;
			}
		}
		int System.Collections.ICollection.Count {
			get {
				return m_List.Count;
			}
		}
		/// <summary>
		/// Reports the inner list's synchronization; locking SyncRoot guards the shared backing
		/// list, not only this wrapper.
		/// </summary>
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
		/// <summary>Adds a list of TraceHop objects to the end of the list.</summary>
		public void AddRange(TraceHopList coll) {
			// Each source item is cloned before it is added, so the two lists do not share native
			// objects. Add runs once per item, so on a read-only target the call throws at the
			// first item.
			foreach (TraceHop i in coll) {
				this.Add((TraceHop) (i.Clone()));
			}
		}
		/// <summary>Removes all items from the list.</summary>
		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		/// <summary>
		/// The explicit interface versions forward to the public Clear, so the read-only check
		/// applies on every path.
		/// </summary>
		void System.Collections.Generic.ICollection<TraceHop>.Clear() {
			Clear();
		}
		void System.Collections.IList.Clear() {
			Clear();
		}
		/// <summary>Indicates whether the structure is fixed length or not.</summary>
		public bool IsFixedSize {
			// Comes from the inner list and does not depend on the read-only flag, so a list can
			// report read-only and still not be fixed size.
			get {
				return m_List.IsFixedSize;
			}
		}
		/// <summary>Indicates whether the structure is read only.</summary>
		public bool IsReadOnly {
			// Returns this wrapper's own flag, not the inner list's IsReadOnly.
			get {
				return readOnly;
			}
		}
		bool System.Collections.Generic.ICollection<TraceHop>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		bool System.Collections.IList.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		/// <summary>Removes the item at the specified index.</summary>
		public void RemoveAt(int index) {
			// Index range checks are left to the inner list.
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}
		/// <summary>
		/// Both explicit RemoveAt forms go through the public method and its read-only check.
		/// </summary>
		void System.Collections.IList.RemoveAt(int index) {
			RemoveAt(index);
		}
		void System.Collections.Generic.IList<TraceHop>.RemoveAt(int index) {
			RemoveAt(index);
		}
		/// <summary>The item at the specified index.</summary>
		public TraceHop this[int index] {
			// Each read wraps the stored DescribedEntry in a new TraceHop, so two reads of one
			// index return different instances that share one native object.
			get {
				return (TraceHop)this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		/// <summary>
		/// The non-generic enumeration passes this class's Wrap to WrappingEnumerator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		/// <summary>Returns a copy of this collection.</summary>
		public object Clone() {
			// Copies into a new ObjectList that keeps the read-only flag. The copy holds each item's
			// clone unwrapped, as this list holds its items. A null entry
			// stays null.
			ObjectList c = new ObjectList();
			// Each item is wrapped by the indexer, cloned, and then unwrapped again, so the copy
			// holds its own native entries in the same order.
			for (int i = 0; i < Count; i++) {
				c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new TraceHopList(c, this.readOnly);
		}
	}

	/// <summary>An enumerator for TraceHop objects.</summary>
	public class TraceHopEnumerator : System.Collections.Generic.IEnumerator<TraceHop>, System.Collections.IEnumerator {
		/// <summary>
		/// Inner enumerator over native objects; Dispose sets it to null.
		/// </summary>
		System.Collections.IEnumerator m_Enumerator;
		/// <summary>
		/// Transform supplied by the owning list, which passes its static Wrap; it runs on each
		/// element when Current is read.
		/// </summary>
		ObjectTransform Wrap;
		internal TraceHopEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		/// <summary>Returns the current item.</summary>
		public TraceHop Current { 
			// Builds a new TraceHop on every read, so reading Current twice at one position gives
			// two wrappers over one native entry, and a null element comes back as null.
			get {
				return (TraceHop)this.WrapHelper(m_Enumerator.Current);
			}
		}
		object System.Collections.IEnumerator.Current { 
			get {
				return this.WrapHelper(m_Enumerator.Current);
			}
		}
		/// <summary>Moves to the next item.</summary>
		public bool MoveNext() {
			// Advances the inner enumerator directly, so that enumerator's rules about changes to
			// the underlying list apply unchanged.
			return m_Enumerator.MoveNext();
		}
		/// <summary>Resets to the start of the enumeration.</summary>
		public void Reset() {
			m_Enumerator.Reset();
		}
		#region IDisposable Members
			/// <summary>Performs object clean up.</summary>
		public void Dispose() {
			// Releases the reference to the inner enumerator without disposing it.
			m_Enumerator = null;
		}
		#endregion
	}

	
#region WSConnection

	/// <summary>
	///  The WSConnection type.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class WSConnection : System.ICloneable, System.IDisposable, IDescriptiveProps {

		/// <summary>
		/// The wrapped native connection. Every property reads through it, and it is null after
		/// Dispose.
		/// </summary>
		NativeWSConnection obj;
		/// <summary>
		/// Keeps the given native object without copying it, so several WSConnection wrappers, such
		/// as those made by repeated reads from a map, can share one native connection.
		/// </summary>
		internal WSConnection(NativeWSConnection obj) {
			this.obj = obj;
		}
		internal NativeWSConnection Unwrap() {
			return this.obj;
		}
			
		/// <summary>
		/// Each getter forwards to the native object and rethrows NativeException as
		/// IPWorksException. The DefaultValue attributes only inform designers and serializers and
		/// set nothing.
		/// </summary>
		[DefaultValue(true)]
		public bool AcceptData { 
			get {
				try {
					return obj.getAcceptData();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue(0)]
		public int BytesSent { 
			get {
				try {
					return obj.getBytesSent();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Connected { 
			get {
				try {
					return obj.getConnected();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string ConnectionId { 
			get {
				try {
					return obj.getConnectionId();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		/// <summary>
		/// The native side stores the format as an int, so the getter casts it to DataFormats and
		/// the setter casts it back. An int with no matching member comes back as an undefined
		/// DataFormats value rather than failing.
		/// </summary>
		[DefaultValue(DataFormats.dfAutomatic)]
		public DataFormats DataFormat { 
			get {
				try {
					return (DataFormats) obj.getDataFormat();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
			set {
				try {
					obj.setDataFormat((int) value);
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string Host { 
			get {
				try {
					return obj.getHost();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue(false)]
		public bool LineMode { 
			get {
				try {
					return obj.getLineMode();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string LocalAddress { 
			get {
				try {
					return obj.getLocalAddress();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string Origin { 
			get {
				try {
					return obj.getOrigin();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ReadyToSend { 
			get {
				try {
					return obj.getReadyToSend();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string RemoteHost { 
			get {
				try {
					return obj.getRemoteHost();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue(0)]
		public int RemotePort { 
			get {
				try {
					return obj.getRemotePort();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string RequestHeaders { 
			get {
				try {
					return obj.getRequestHeaders();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string RequestURI { 
			get {
				try {
					return obj.getRequestURI();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string SubProtocols { 
			get {
				try {
					return obj.getSubProtocols();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		/// <summary>
		/// Besides DataFormat, this is the only settable property of the type. The value goes to
		/// the native object with no check on this side, so any rejection surfaces as
		/// IPWorksException from the native call.
		/// </summary>
		[DefaultValue(0)]
		public int Timeout { 
			get {
				try {
					return obj.getTimeout();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
			set {
				try {
					obj.setTimeout(value);
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		

		#region IDisposable Members

		/// <summary>
		/// Disposes the native connection and drops the reference, so a second Dispose does
		/// nothing. Because wrappers can share one native object, disposing one wrapper disposes
		/// the connection behind every other wrapper over it.
		/// </summary>
		public void Dispose() {
			if (obj != null) 
				((System.IDisposable)obj).Dispose();
			obj = null;
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clones the native object, so the copy is separate from this wrapper and can be disposed
		/// on its own.
		/// </summary>
		public object Clone() {
			return new WSConnection((NativeWSConnection) (this.obj).Clone());
		}

		#endregion
		
#region Serialization

		/// <summary>
		///  Returns the serialization properties for the current object
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Forwards to the native object when it implements IDescriptiveProps; otherwise,
			// including after Dispose when obj is null, an empty array comes back.
			if ((object)obj is IDescriptiveProps)
				return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
			return new string[0];
		}

		/// <summary>
		///  Returns true if the current object has any non-default properties assigned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false when the native object lacks IDescriptiveProps or is null after
			// Dispose; otherwise it returns the native answer.
			return ((object)obj is IDescriptiveProps) && ((IDescriptiveProps)(object)obj).GetShouldSerialize();
		}

#endregion

	}
	/// <summary>
	///  A dictionary of WSConnection objects.
	/// </summary>
	public sealed class WSConnectionMap : System.Collections.Generic.IDictionary<object, WSConnection>, ICloneable {
		/// <summary>
		/// Inner dictionary of caller-supplied keys and NativeWSConnection values. It is shared,
		/// not copied, so changes here appear in the dictionary passed to the constructor.
		/// </summary>
		System.Collections.IDictionary map;
		
		/// <summary>
		/// Stores the native connection behind the wrapper. The inner IDictionary decides how
		/// duplicate and null keys are handled.
		/// </summary>
		public void Add(object key, WSConnection value) {
			map.Add(key, this.UnwrapHelper(value));
		}

		/// <summary>
		/// Routes through the interface so it reaches the same Add as the two-argument overload.
		/// </summary>
		public void Add(System.Collections.Generic.KeyValuePair<object, WSConnection> item) {
			((System.Collections.Generic.IDictionary<object, WSConnection>) this).Add(item.Key, item.Value);
		}

		public bool ContainsKey(object key) {
			return map.Contains(key);
		}

		/// <summary>
		/// Looks up only the key; the value in item plays no part in the result.
		/// </summary>
		public bool Contains(System.Collections.Generic.KeyValuePair<object, WSConnection> item) {
			return map.Contains(item.Key);
		}

		public System.Collections.Generic.ICollection<object> Keys {
			get {
				return new KeyCollection(map.Keys, true);
			}
		}

		/// <summary>
		/// The key is tested before removal, so the result tells whether anything was removed;
		/// IDictionary.Remove alone returns nothing.
		/// </summary>
		public bool Remove(object key) {
			bool r = this.ContainsKey(key);
			map.Remove(key);
			return r;
		}

		/// <summary>
		/// The result is the presence test made before the read. The value is whatever the indexer
		/// yields through WrapHelper, so a stored null comes back as null together with true.
		/// </summary>
		public bool TryGetValue(object key, out WSConnection value) {
			bool r = this.ContainsKey(key);
			value = this[key];
			return r;
		}

		/// <summary>
		/// Copies each pair in the map's enumeration order into consecutive slots starting at
		/// index.
		/// </summary>
		public void CopyTo(System.Collections.Generic.KeyValuePair<object, WSConnection>[] array, int index) {
			foreach (System.Collections.Generic.KeyValuePair<object, WSConnection> item in this) {
				array.SetValue(item, index++);
			}
		}

		int System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<object, WSConnection>>.Count {
			get {
				return this.Count;
			}
		}

		/// <summary>
		/// Removes only when the key exists and the stored value equals the given one, and the
		/// comparison runs on native objects. UnwrapHelper leaves the stored NativeWSConnection as
		/// it is and unwraps item.Value, so any wrapper over that same native connection matches
		/// under object.Equals. A null value matches only a stored null.
		/// </summary>
		public bool Remove(System.Collections.Generic.KeyValuePair<object, WSConnection> item) {
			bool r = this.ContainsKey(item.Key) && object.Equals(UnwrapHelper(map[item.Key]), UnwrapHelper(item.Value));
			if (r) map.Remove(item.Key);
			return r;
		}

		/// <summary>
		/// Yields KeyValuePair items whose value is a fresh WSConnection built from the stored
		/// native object.
		/// </summary>
		System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<object, WSConnection>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, WSConnection>>.GetEnumerator() {
			return new WSConnectionMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// Returns a snapshot. WSConnectionList copies the inner value collection into a new
		/// ArrayList and is marked read-only, so adding to it throws and later map changes do not
		/// appear in it.
		/// </summary>
		public System.Collections.Generic.ICollection<WSConnection> Values {
			get {
				return new WSConnectionList(map.Values, true);
			}
		}

		/// <summary>
		/// The public non-generic enumeration passes this class's Wrap to WrappingMapEnumerator.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {
			return new WrappingMapEnumerator(map.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// Takes the dictionary by reference. The constructor is internal, so only this assembly
		/// can build a map this way.
		/// </summary>
		internal WSConnectionMap(System.Collections.IDictionary map) {
			this.map = map;
		}
		/// <summary>
		/// Same rule as the lists. A WSConnection passes through, and anything else must be a
		/// NativeWSConnection, or the cast throws.
		/// </summary>
		static object Wrap(object o) {
			if (o is WSConnection) {
				return o;
			} else {
				return new WSConnection((NativeWSConnection)o);
			}
		}
		/// <summary>
		/// A NativeWSConnection passes through, a WSConnection yields its native object, and any
		/// other type throws InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			if (o is NativeWSConnection) {
				return o;
			} else {
				return ((WSConnection)o).Unwrap();
			}
		}
		object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;
		}
		/// <summary>Removes all items from the dictionary.</summary>
		public void Clear() {
			map.Clear();
		}
		/// <summary>
		/// Reports the inner dictionary's flag. The map keeps no read-only flag of its own and does
		/// not check this one before writing.
		/// </summary>
		public bool IsReadOnly {
			get {
				return map.IsReadOnly;
			}
		}
		/// <summary>
		/// Each read wraps the stored native object in a new WSConnection. A write stores the
		/// native object behind the value, or null.
		/// </summary>
		public WSConnection this[object key] {
			get {
				return (WSConnection)this.WrapHelper(map[key]);
			}
			set {
				map[key] = this.UnwrapHelper(value);
			}
		}
		public int Count {
			get {
				return map.Count;
			}
		}
		/// <summary>
		/// Builds a copy in a new Hashtable and clones each value's native connection, so disposing
		/// an entry in one map leaves the other intact. Keys are shared, not cloned.
		/// </summary>
		public object Clone() {
			System.Collections.IDictionary c = new System.Collections.Hashtable();
			foreach (object key in this.Keys) {
				c.Add(key, UnwrapHelper(this[key].Clone()));
			}
			return new WSConnectionMap(c);
		}
	}

	/// <summary>
	///  A list of WSConnection objects.
	/// </summary>
	public sealed class WSConnectionList : System.Collections.Generic.ICollection<WSConnection> {
		/// <summary>
		/// Private ArrayList copy of the source collection, so this list never writes back to the
		/// collection it was built from.
		/// </summary>
		System.Collections.IList m_List;
		bool readOnly;
		/// <summary>
		/// Copies the given collection at once. For the map's Values, this freezes the values as
		/// they were when Values was read.
		/// </summary>
		internal WSConnectionList (System.Collections.ICollection list, bool readOnly) {
			m_List = new ArrayList(list);
			this.readOnly = readOnly;
		}
		/// <summary>
		/// Stores the native object. It throws NotSupportedException when the list was built
		/// read-only, as Values builds it.
		/// </summary>
		public void Add(WSConnection value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Add(this.UnwrapHelper(value));
		}
		public bool Contains(WSConnection value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}
		/// <summary>
		/// Presence is checked first because IList.Remove returns nothing, which gives the bool
		/// that ICollection requires.
		/// </summary>
		public bool Remove(WSConnection value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			bool r = m_List.Contains(this.UnwrapHelper(value));
			m_List.Remove(this.UnwrapHelper(value));
			return r;
		}
		/// <summary>
		/// Copies until the list or the array runs out, with no error for a short array. The second
		/// wrap leaves already wrapped items unchanged.
		/// </summary>
		public void CopyTo(WSConnection[] array, int index) {
			System.Collections.IEnumerator en = this.GetEnumerator();
			while (en.MoveNext() && (index < array.Length)) {
				  array.SetValue(this.WrapHelper(en.Current), index++);
			}
		}
		/// <summary>
		/// WSConnectionEnumerator wraps elements only as Current is read.
		/// </summary>
		public System.Collections.Generic.IEnumerator<WSConnection> GetEnumerator() {
			return new WSConnectionEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		static object Wrap(object o) {
			if (o is WSConnection) {
				return o;
			} else {
				return new WSConnection((NativeWSConnection)o);
			}
		}
		/// <summary>
		/// A NativeWSConnection passes through, a WSConnection yields its native object, and any
		/// other type throws InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			if (o is NativeWSConnection) {
				return o;
			} else {
				return ((WSConnection)o).Unwrap();
			}
		}
		object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;
		}
		public int Count {
			get {
				return m_List.Count;
			}
		}
		/// <summary>Removes all items from the list.</summary>
		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}

		/// <summary>
		/// The non-generic enumeration passes the same Wrap to WrappingEnumerator.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

	}
	/// <summary>An enumerator for WSConnection objects.</summary>
	public class WSConnectionEnumerator : System.Collections.Generic.IEnumerator<WSConnection> {
		/// <summary>
		/// Inner enumerator over native connections; Dispose sets it to null.
		/// </summary>
		System.Collections.IEnumerator m_Enumerator;
		ObjectTransform Wrap;
		internal WSConnectionEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		/// <summary>
		/// Each read builds a new WSConnection, so wrappers read at one position share one native
		/// connection, and disposing any of them disposes it.
		/// </summary>
		public WSConnection Current { 
			get {
				return (WSConnection)this.WrapHelper(m_Enumerator.Current);
			}
		}
		object System.Collections.IEnumerator.Current { 
			get {
				return this.WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the reference to the inner enumerator without disposing it.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

		#endregion
	}

	/// <summary>An enumerator for WSConnectionMap objects.</summary>
	public class WSConnectionMapEnumerator : System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<object, WSConnection>> {
		/// <summary>
		/// Inner dictionary enumerator, whose Current is a DictionaryEntry holding a native value.
		/// </summary>
		System.Collections.IEnumerator m_Enumerator;
		ObjectTransform Wrap;
		internal WSConnectionMapEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		/// <summary>
		/// Unpacks the DictionaryEntry and wraps only the value; the key is returned as stored.
		/// </summary>
		public System.Collections.Generic.KeyValuePair<object, WSConnection> Current {
			get {
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)m_Enumerator.Current;
				return new System.Collections.Generic.KeyValuePair<object, WSConnection>(entry.Key, (WSConnection)this.WrapHelper(entry.Value));
			}
		}
		/// <summary>
		/// The non-generic Current gives only the wrapped value and not a key/value pair, so
		/// callers on this path do not see the key.
		/// </summary>
		object System.Collections.IEnumerator.Current { 
			get {
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)m_Enumerator.Current;
				return this.WrapHelper(entry.Value);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the reference to the inner enumerator without disposing it.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

		#endregion
	}

#endregion

#region XMLAttribute

	/// <summary>
	///  The XMLAttribute type.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XMLAttribute : System.ICloneable, System.IDisposable, IDescriptiveProps {

		/// <summary>
		/// Native attribute behind the wrapper; it is null after Dispose.
		/// </summary>
		NativeXmlAttribute obj;
		/// <summary>
		/// The public constructor creates its own new native attribute. Every property here is
		/// read-only, so such an instance only reports what that native object holds.
		/// </summary>
		public  XMLAttribute() {
			obj = new NativeXmlAttribute();
		}

		/// <summary>
		/// Used by Wrap in XMLAttributeList; shares the given native object rather than copying it.
		/// </summary>
		internal XMLAttribute(NativeXmlAttribute obj) {
			this.obj = obj;
		}
		internal NativeXmlAttribute Unwrap() {
			return this.obj;
		}
			
		/// <summary>
		/// Each getter forwards to the native attribute and rethrows NativeException as
		/// IPWorksException. None of the four properties has a setter.
		/// </summary>
		[DefaultValue("")]
		public string Name { 
			get {
				try {
					return obj.getName();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string Namespace { 
			get {
				try {
					return obj.getNamespace();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string Prefix { 
			get {
				try {
					return obj.getPrefix();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		
		[DefaultValue("")]
		public string Value { 
			get {
				try {
					return obj.getValue();
				}catch(NativeException e) {
					throw new IPWorksException(e); 
				}
			}
		}
		

		#region IDisposable Members

		/// <summary>
		/// Unlike WSConnection.Dispose, this checks that the native object implements IDisposable
		/// before disposing it. Either way obj is cleared, so repeated calls do nothing more.
		/// </summary>
		public void Dispose() {
			if (obj != null && (object)obj is System.IDisposable)
				((System.IDisposable)(object)obj).Dispose();
			obj = null;
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clones the native attribute, so the copy keeps no shared state with this instance.
		/// </summary>
		public object Clone() {
			return new XMLAttribute((NativeXmlAttribute) (this.obj).Clone());
		}

		#endregion
		
#region Serialization

		/// <summary>
		///  Returns the serialization properties for the current object
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Returns an empty array when the native object lacks IDescriptiveProps or obj is null
			// after Dispose.
			if ((object)obj is IDescriptiveProps)
				return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
			return new string[0];
		}

		/// <summary>
		///  Returns true if the current object has any non-default properties assigned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false when the native object lacks IDescriptiveProps or is null.
			return ((object)obj is IDescriptiveProps) && ((IDescriptiveProps)(object)obj).GetShouldSerialize();
		}

#endregion

	}
	/// <summary>
	///  A list of XMLAttribute objects.
	/// </summary>
	public sealed class XMLAttributeList : System.Collections.Generic.IList<XMLAttribute>, System.Collections.IList , ICloneable {
		/// <summary>
		/// Inner list of NativeXmlAttribute objects, kept by reference, so changes here reach other
		/// holders of that list.
		/// </summary>
		System.Collections.IList m_List;
		bool readOnly;
		internal XMLAttributeList (System.Collections.IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}
		/// <summary>
		/// Unwraps to the native attribute before adding. Of this list's mutators, only this one
		/// turns a NativeException into IPWorksException.
		/// </summary>
		public void Add(XMLAttribute value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				m_List.Add(this.UnwrapHelper(value));
			} catch (NativeException e) {
				throw new IPWorksException(e);
			}
		}
		public bool Contains(XMLAttribute value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}
		public int IndexOf(XMLAttribute value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}
		public void Insert(int index, XMLAttribute value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}
		/// <summary>
		/// The presence test comes first because IList.Remove returns nothing, and absent values
		/// give false.
		/// </summary>
		public bool Remove(XMLAttribute value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			bool r = m_List.Contains(this.UnwrapHelper(value));
			m_List.Remove(this.UnwrapHelper(value));
			return r;
		}
		/// <summary>
		/// Copies until the list or the array runs out; items that do not fit are skipped without
		/// an error.
		/// </summary>
		public void CopyTo(XMLAttribute[] array, int index) {
			System.Collections.IEnumerator en = this.GetEnumerator();
			while (en.MoveNext() && (index < array.Length)) {
				  array.SetValue(this.WrapHelper(en.Current), index++);
			}
		}
		public System.Collections.Generic.IEnumerator<XMLAttribute> GetEnumerator() {
			return new XMLAttributeEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(this.UnwrapHelper(value));
		}
		public bool Contains(object value) {
			return m_List.Contains(this.UnwrapHelper(value));
		}
		public int IndexOf(object value) {
			return m_List.IndexOf(this.UnwrapHelper(value));
		}
		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, this.UnwrapHelper(value));
		}
		object System.Collections.IList.this[int index] {
			get {
				return this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = this.UnwrapHelper(value);
			}
		}
		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(this.UnwrapHelper(value));
		}
		public void CopyTo(Array array, int index) {
			System.Collections.IEnumerator en = m_List.GetEnumerator();
			while (en.MoveNext() && index < array.Length) {
				  array.SetValue(this.WrapHelper(en.Current), index++);
			}
		}
		/// <summary>
		/// An XMLAttribute passes through, and anything else must be a NativeXmlAttribute, or the
		/// cast throws InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			if (o is XMLAttribute) {
				return o;
			} else {
				return new XMLAttribute((NativeXmlAttribute)o);
			}
		}
		/// <summary>
		/// A NativeXmlAttribute passes through, an XMLAttribute yields its native object, and any
		/// other type throws.
		/// </summary>
		static object Unwrap(object o) {
			if (o is NativeXmlAttribute) {
				return o;
			} else {
				return ((XMLAttribute)o).Unwrap();
			}
		}
		object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		object UnwrapHelper(object o) {
			if (o != null) {
				return Unwrap(o);
			}
			return null;
		}
		/// <summary>The number of items in the list.</summary>
		public int Count {
			get {
				return m_List.Count;
			}
		}
		int System.Collections.Generic.ICollection<XMLAttribute>.Count {
			get {
				return m_List.Count;
			}
		}
		int System.Collections.ICollection.Count {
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
		/// <summary>Adds a list of XMLAttribute objects to the end of the list.</summary>
		public void AddRange(XMLAttributeList coll) {
			// Each item is cloned before it is added, so the lists do not share native attributes.
			// A read-only target throws at the first item.
			foreach (XMLAttribute i in coll) {
				this.Add((XMLAttribute) (i.Clone()));
			}
		}
		/// <summary>Removes all items from the list.</summary>
		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		void System.Collections.Generic.ICollection<XMLAttribute>.Clear() {
			Clear();
		}
		void System.Collections.IList.Clear() {
			Clear();
		}
		/// <summary>Indicates whether the structure is fixed length or not.</summary>
		public bool IsFixedSize {
			get {
				return m_List.IsFixedSize;
			}
		}
		/// <summary>
		/// Returns this wrapper's own flag, not the inner list's.
		/// </summary>
		public bool IsReadOnly {
			get {
				return readOnly;
			}
		}
		bool System.Collections.Generic.ICollection<XMLAttribute>.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		bool System.Collections.IList.IsReadOnly {
			get {
				return IsReadOnly;
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}
		void System.Collections.Generic.IList<XMLAttribute>.RemoveAt(int index) {
			RemoveAt(index);
		}
		void System.Collections.IList.RemoveAt(int index) {
			RemoveAt(index);
		}
		/// <summary>Returns an item at the specified index.</summary>
		public XMLAttribute this[int index] {
			get {
				// Each read creates a new XMLAttribute over the stored native attribute.
				return (XMLAttribute)this.WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));

		}
		public object Clone() {
			// Copies into a new ObjectList that keeps the read-only flag; a null entry stays
			// null.
			ObjectList c = new ObjectList();
			// Each item is wrapped by the indexer, cloned, and unwrapped again, so the copy holds
			// its own native attributes in the same order.
			for (int i = 0; i < Count; i++) {
				c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new XMLAttributeList(c, readOnly);

		}
	}
	/// <summary>An enumerator for XMLAttribute objects.</summary>
	public class XMLAttributeEnumerator : System.Collections.Generic.IEnumerator<XMLAttribute>, System.Collections.IEnumerator {
		System.Collections.IEnumerator m_Enumerator;
		ObjectTransform Wrap;
		internal XMLAttributeEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}
		protected object WrapHelper(object o) {
			if (o != null) {
				return Wrap(o);
			}
			return null;
		}
		/// <summary>
		/// Each read builds a new XMLAttribute over the current native element; a null element
		/// comes back as null.
		/// </summary>
		public XMLAttribute Current { 
			get {
				return (XMLAttribute)this.WrapHelper(m_Enumerator.Current);
			}
		}
		object System.Collections.IEnumerator.Current { 
			get {
				return this.WrapHelper(m_Enumerator.Current);
			}
		}
		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}
		public void Reset() {
			m_Enumerator.Reset();
		}

		#region IDisposable Members

		/// <summary>
		/// Releases the reference to the inner enumerator without disposing it.
		/// </summary>
		public void Dispose() {
			m_Enumerator = null;
		}

		#endregion
	}


#endregion
}
