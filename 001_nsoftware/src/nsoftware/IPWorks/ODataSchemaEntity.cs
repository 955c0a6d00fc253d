/*
 * Presents an inner EntityReference as a read-only ODataSchemaEntity, together with a list and an
 * enumerator that store bare EntityReference objects and wrap them on the way out. Each getter
 * forwards to one inner method and rethrows NativeException as IPWorksException. The list unwraps
 * every incoming value and wraps every outgoing one through Wrap. When the list is built
 * read-only, every mutating call throws NotSupportedException. The enumerator wraps lazily, on
 * each Current read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;


namespace nsoftware.IPWorks{
	[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
	public class ODataSchemaEntity: System.ICloneable, System.IDisposable, IDescriptiveProps {
		/// <summary>
		/// This field is null after Dispose, and later getters or Clone then throw
		/// NullReferenceException, which the catch blocks do not translate.
		/// </summary>
		private EntityReference obj;
    
		public ODataSchemaEntity() {
			this.obj = new EntityReference();
		}

		/// <summary>
		/// Keeps the given EntityReference without copying it, so wrappers made by the list share
		/// the stored object.
		/// </summary>
		internal ODataSchemaEntity(EntityReference obj) {
			this.obj = obj;
		}
		
		internal EntityReference Unwrap() { return obj; }
	
		/// <summary>
		/// DefaultValue informs designers and serializers only; the value always comes from the
		/// inner object.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetLongDescription();
				}
				catch (NativeException e) {
					// Only NativeException is translated, and the original is passed to
					// IPWorksException as its cause.
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Name {
			get {
				try {
					return obj.GetName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Summary {
			get {
				try {
					return obj.GetSummary();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A second call is harmless because it sees null. If EntityReference is disposable,
		/// disposing a wrapper read from a list also disposes the object that list still holds.
		/// </summary>
		public void Dispose() 
		{
			if (obj != null && obj is System.IDisposable) 
			{
				((System.IDisposable)obj).Dispose(); 
			}
			obj = null;
		}

		public Object Clone() {
			// The new wrapper gets its own copy from EntityReference.Clone instead of the shared
			// reference.
			return new ODataSchemaEntity((EntityReference)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public String[] GetDescriptiveProps() {
			// When the inner object lacks IDescriptiveProps, this falls back to an empty array and
			// GetShouldSerialize falls back to false.
			if (obj is IDescriptiveProps) {
				return ((IDescriptiveProps)obj).GetDescriptiveProps();
			} else {
				return new string[0];
			}
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return ((obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize());
		}
	}

	/// <summary>
	/// Views any non-generic IList of EntityReference objects without copying it. The readOnly flag
	/// given here, not the inner list's own, decides whether mutating members throw.
	/// </summary>
	public sealed class ODataSchemaEntityList: System.ICloneable, System.Collections.Generic.IList<ODataSchemaEntity>, System.Collections.IList {
		System.Collections.IList m_List;
		private bool readOnly;

		internal ODataSchemaEntityList(System.Collections.IList list, bool readOnly) { 
			this.m_List = list; 
			this.readOnly = readOnly;
		}
		public void Add(ODataSchemaEntity value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				// NativeException is translated only in this Add; the other members let it
				// propagate unchanged.
				m_List.Add(UnwrapHelper(value));
			}
			catch(NativeException e) {
				throw new IPWorksException(e);
			}
		}
		public bool Contains(ODataSchemaEntity value)  { 
			// Lookup uses the unwrapped EntityReference, so a wrapper read from this list is found
			// because it shares the stored object.
			return m_List.Contains(UnwrapHelper(value)); 
		}
		public int IndexOf(ODataSchemaEntity value) { 
			return m_List.IndexOf(UnwrapHelper(value)); 
		}
		public void Insert(int index, ODataSchemaEntity value) { 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value)); 
		}
		public Boolean Remove(ODataSchemaEntity value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			// The inner Remove returns nothing, so presence is tested first; removing an absent
			// item returns false and changes nothing.
			Boolean containsValue = m_List.Contains(UnwrapHelper(value)); 
			m_List.Remove(UnwrapHelper(value)); 
			return containsValue;
		}
		public void CopyTo(ODataSchemaEntity[] array, int index) {
			System.Collections.IEnumerator enumerator = GetEnumerator();
			// Copying stops quietly once index reaches array.Length: 3 items copied into a
			// length-3 array at index 1 fill slots 1 and 2 with the first two items. WrapHelper
			// leaves these already-wrapped items unchanged.
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}
		public IEnumerator<ODataSchemaEntity> GetEnumerator() {
			return new ODataSchemaEntityEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		public int Add(Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Anything other than an EntityReference or an ODataSchemaEntity fails the cast in
			// Unwrap with InvalidCastException.
			return m_List.Add(UnwrapHelper(value));
		}
		public bool Contains(Object value)  { 
			return m_List.Contains(UnwrapHelper(value)); 
		}
		public int IndexOf(Object value) { return m_List.IndexOf(UnwrapHelper(value)); }
		public void Insert(int index, Object value) { 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value)); 
		}
		Object System.Collections.IList.this[int index] {
			get { return WrapHelper(m_List[index]); }
			set {
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		public void Remove(Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value));
		}
		public void CopyTo(System.Array array, int index) {
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}

		/// <summary>
		/// Each call makes a new wrapper over the stored object, so two reads of one index give
		/// different wrappers sharing one EntityReference; an existing wrapper is returned as is.
		/// </summary>
		private static object Wrap(object o) {
			if (o is ODataSchemaEntity) {
				return o;
			} else {
				return new ODataSchemaEntity((EntityReference)o);
			}
		}

		private static object Unwrap(object o) {
			if (o is EntityReference) {
				return o;
			} else {
				return ((ODataSchemaEntity)o).Unwrap();
			}
		}

		/// <summary>
		/// Null passes both ways untouched, so null entries survive storage and retrieval.
		/// </summary>
		private object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			} else {
				return null;
			}
		}

		private object UnwrapHelper(Object o) {
			if (o != null) {
				return Unwrap(o);
			} else {
				return null;
			}
		}

		public int Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		int System.Collections.ICollection.Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		
		int System.Collections.Generic.ICollection<ODataSchemaEntity>.Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }
		/// <summary>
		/// Items are cloned before they are added, so the two lists share no inner objects. A
		/// read-only target throws at the first Add, and a null item throws NullReferenceException
		/// at Clone.
		/// </summary>
		public void AddRange(ODataSchemaEntityList coll) { foreach (object o in coll) Add((ODataSchemaEntity)((ODataSchemaEntity)o).Clone()); }
		public void Clear() 
		{ 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear(); 
		}
		
		void System.Collections.Generic.ICollection<ODataSchemaEntity>.Clear() {
			this.Clear();
		}
		void System.Collections.IList.Clear() {
			this.Clear();
		}
		
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		
		/// <summary>
		/// Reports only the flag given to the constructor.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }
		
		bool System.Collections.Generic.ICollection<ODataSchemaEntity>.IsReadOnly {
			get { return this.readOnly; }
		}
		bool System.Collections.IList.IsReadOnly {
			get { return this.readOnly; }
		}
		public void RemoveAt(int index) 
		{ 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index); 
		}
		void System.Collections.IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void System.Collections.Generic.IList<ODataSchemaEntity>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		
        public ODataSchemaEntity this[int index] { 
            get { return (ODataSchemaEntity)WrapHelper(m_List[index]);  }
			
            set { 
				if (readOnly) {
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value); 
			}
        }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}

		/// <summary>
		/// The copy holds the unwrapped clones, as this list holds its items, and it keeps
		/// the read-only flag.
		/// </summary>
		public object Clone() {
			ObjectList ncoll = new ObjectList();
			for(int i = 0; i < this.Count; i++) {
				// For [a, null, b], the copy holds [clone of a, null, clone of b] at the same
				// indices.
				ncoll.Add(this[i] == null ? null : UnwrapHelper(((ODataSchemaEntity)(this[i])).Clone()));
			}
			return new ODataSchemaEntityList(ncoll, this.readOnly);
		}
	}

	/// <summary>
	/// Applies the list's Wrap delegate on every Current read; MoveNext and Reset go straight to
	/// the inner enumerator.
	/// </summary>
	public class ODataSchemaEntityEnumerator: IEnumerator<ODataSchemaEntity> {
		System.Collections.IEnumerator m_Enumerator;
		ObjectTransform Wrap;
		
		internal ODataSchemaEntityEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		// Helper function to wrap an object based on the wrapper delegate that
		// was passed in to this class in the constructor
		protected object WrapHelper(Object o) {
			if (o != null) {
				return Wrap(o);
			} else {
				return null;
			}
		}

        public ODataSchemaEntity Current { get { return (ODataSchemaEntity)WrapHelper(m_Enumerator.Current); } }
		Object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the reference, without disposing the inner enumerator; any later MoveNext,
		/// Reset or Current throws NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
}
