/*
 * Presents an inner Association object as a read-only ODataSchemaAssociation, and supplies a list
 * and an enumerator that store bare Association objects but hand out wrappers. Each property
 * getter forwards to one Association method and rethrows NativeException as IPWorksException. The
 * list converts values at its boundary: incoming values are unwrapped, and outgoing ones from the
 * indexers, enumerators and CopyTo are wrapped through Wrap. Every mutating call first checks the
 * read-only flag fixed at construction. The enumerator applies the same Wrap delegate on each
 * Current read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CertificateTools;
using Asn1Support;


namespace nsoftware.IPWorks{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand an instance to show its properties.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
	public class ODataSchemaAssociation: System.ICloneable, System.IDisposable, IDescriptiveProps {
		/// <summary>
		/// Every getter reads this inner object; after Dispose sets it to null, the getters and
		/// Clone throw NullReferenceException, which the NativeException catch blocks do not
		/// translate.
		/// </summary>
		private Association obj;
    
		public ODataSchemaAssociation() {
			// The public constructor builds a fresh Association that belongs to this wrapper
			// alone.
			this.obj = new Association();
		}

		/// <summary>
		/// Keeps the given Association without copying it, so several wrappers, such as those the
		/// list makes for one index, share one inner object and see each other's changes or
		/// disposal.
		/// </summary>
		internal ODataSchemaAssociation(Association obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the inner object itself; the list stores and compares these bare Association
		/// values.
		/// </summary>
		internal Association Unwrap() { return obj; }
	
		/// <summary>
		/// DefaultValue only tells designers and serializers what counts as the default; the actual
		/// value always comes from the inner object.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool ContainsTarget {
			get {
				try {
					return obj.GetContainsTarget();
				}
				catch (NativeException e) {
					// Only NativeException is caught, and it is passed to IPWorksException as the
					// inner cause; other exceptions pass through unchanged.
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Description {
			get {
				try {
					return obj.GetLongDescription();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string EntityType {
			get {
				try {
					return obj.GetTypeName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string FromRole {
			get {
				try {
					return obj.GetFromRole();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// This getter reads GetSchemaName; several getters below also forward to inner methods
		/// named differently from the property, so check the mapping before changing one.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string FromRoleDescription {
			get {
				try {
					return obj.GetSchemaName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string FromRoleEntity {
			get {
				try {
					return obj.GetTargetName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(AssociationMultiplicities.nmZeroOne)]
		public AssociationMultiplicities FromRoleMultiplicity {
			get {
				try {
					// The cast does not check the number against the enum's defined members, so an
					// unexpected value comes back as an unnamed enum value rather than an error.
					return (AssociationMultiplicities) obj.GetEndOrder();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string FromRoleSummary {
			get {
				try {
					return obj.GetContainerName();
				}
				catch (NativeException e) {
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

		[System.ComponentModel.DefaultValue(true)]
		public bool Nullable {
			get {
				try {
					return obj.IsNullable();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(AssociationDeleteActions.daNone)]
		public AssociationDeleteActions OnDelete {
			get {
				try {
					// The same unchecked cast applies here; an undefined number yields an unnamed
					// AssociationDeleteActions value.
					return (AssociationDeleteActions) obj.GetDeleteAction();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Partner {
			get {
				try {
					return obj.GetPartner();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public int RefConstraintCount {
			get {
				try {
					return obj.GetConstraintCount();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// This is the only settable property; the setter passes the value to SetCurrentIndex with
		/// no range check here, and any NativeException it raises becomes IPWorksException.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		public int RefConstraintIndex {
			get {
				try {
					return obj.GetCurrentIndex();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCurrentIndex(value);
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string RefConstraintProperty {
			get {
				try {
					return obj.GetProperty();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string RefConstraintReferencedProperty {
			get {
				try {
					return obj.GetReferencedProperty();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string Relationship {
			get {
				try {
					return obj.GetRelationship();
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

		[System.ComponentModel.DefaultValue("")]
		public string ToRole {
			get {
				try {
					return obj.GetToRole();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ToRoleDescription {
			get {
				try {
					return obj.GetReferencedName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ToRoleEntity {
			get {
				try {
					return obj.GetScopeName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue(AssociationMultiplicities.nmZeroOne)]
		public AssociationMultiplicities ToRoleMultiplicity {
			get {
				try {
					return (AssociationMultiplicities) obj.GetToMultiplicity();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string ToRoleSummary {
			get {
				try {
					return obj.GetBaseName();
				}
				catch (NativeException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Dispose can be called again safely, because a second call sees null and only reassigns
		/// it. If Association is disposable, disposing a wrapper read from a list also disposes the
		/// object that list still holds.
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
			// The new wrapper gets the copy returned by Association.Clone and not this wrapper's
			// reference, so the two do not share an inner object.
			return new ODataSchemaAssociation((Association)obj.Clone());
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public String[] GetDescriptiveProps() {
			// When the inner object does not implement IDescriptiveProps, this falls back to an
			// empty array and GetShouldSerialize falls back to false.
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
	/// Views any non-generic IList of Association objects without copying it. The readOnly flag,
	/// not the inner list's own IsReadOnly, decides whether mutating members throw
	/// NotSupportedException.
	/// </summary>
	public sealed class ODataSchemaAssociationList: System.ICloneable, System.Collections.Generic.IList<ODataSchemaAssociation>, System.Collections.IList {
		System.Collections.IList m_List;
		private bool readOnly;

		internal ODataSchemaAssociationList(System.Collections.IList list, bool readOnly) { 
			this.m_List = list; 
			this.readOnly = readOnly;
		}
		public void Add(ODataSchemaAssociation value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
				// Only this Add converts NativeException from the inner list; Insert, the indexers
				// and the Object overloads let it propagate unchanged.
				m_List.Add(UnwrapHelper(value));
			}
			catch(NativeException e) {
				throw new IPWorksException(e);
			}
		}
		public bool Contains(ODataSchemaAssociation value)  { 
			// Contains and IndexOf compare the unwrapped Association, so a wrapper read from this
			// list is found again because it shares the stored object; a null value is looked up
			// as null.
			return m_List.Contains(UnwrapHelper(value)); 
		}
		public int IndexOf(ODataSchemaAssociation value) { 
			return m_List.IndexOf(UnwrapHelper(value)); 
		}
		public void Insert(int index, ODataSchemaAssociation value) { 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value)); 
		}
		public Boolean Remove(ODataSchemaAssociation value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			// The inner Remove returns nothing, so presence is tested first; removing a wrapper
			// whose inner object is absent returns false and leaves the list unchanged.
			Boolean containsValue = m_List.Contains(UnwrapHelper(value)); 
			m_List.Remove(UnwrapHelper(value)); 
			return containsValue;
		}
		public void CopyTo(ODataSchemaAssociation[] array, int index) {
			System.Collections.IEnumerator enumerator = GetEnumerator();
			// Copying stops without error once index reaches array.Length: with 5 items, an array
			// of length 4 and a start index of 2, only the first two items land, in slots 2 and 3.
			// Items from this enumerator are already wrapped, and WrapHelper returns them
			// unchanged.
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}
		public IEnumerator<ODataSchemaAssociation> GetEnumerator() {
			return new ODataSchemaAssociationEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
		}
		public int Add(Object value) {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			// A value that is neither an Association nor an ODataSchemaAssociation fails the cast
			// in Unwrap with InvalidCastException before anything is added.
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
			// This overload reads the inner enumerator directly, unlike the generic one, so
			// WrapHelper does the actual wrapping here.
			System.Collections.IEnumerator enumerator = m_List.GetEnumerator();
			while (enumerator.MoveNext() && index < array.Length) {
				array.SetValue(WrapHelper(enumerator.Current), index++);
			}
		}

		/// <summary>
		/// Each read makes a new wrapper around the stored Association, so two reads of the same
		/// index return different wrapper objects that share one inner object. Values that are
		/// already wrapped pass through unchanged.
		/// </summary>
		private static object Wrap(object o) {
			if (o is ODataSchemaAssociation) {
				return o;
			} else {
				return new ODataSchemaAssociation((Association)o);
			}
		}

		/// <summary>
		/// Mirrors Wrap: a bare Association passes through, and anything else must be an
		/// ODataSchemaAssociation or the cast throws.
		/// </summary>
		private static object Unwrap(object o) {
			if (o is Association) {
				return o;
			} else {
				return ((ODataSchemaAssociation)o).Unwrap();
			}
		}

		/// <summary>
		/// Null is stored and returned as null, so the list can hold null entries without Wrap or
		/// Unwrap dereferencing them.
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

		/// <summary>
		/// All three Count members read the inner list through ICollection and return the same
		/// number.
		/// </summary>
		public int Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		int System.Collections.ICollection.Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		
		int System.Collections.Generic.ICollection<ODataSchemaAssociation>.Count { get { return ((System.Collections.ICollection)m_List).Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }
		/// <summary>
		/// Each item of coll is cloned before it is added, so the two lists share no inner objects.
		/// Adding goes through Add, so a read-only target throws at the first item, and a null item
		/// in coll throws NullReferenceException at Clone.
		/// </summary>
		public void AddRange(ODataSchemaAssociationList coll) { foreach (object o in coll) Add((ODataSchemaAssociation)((ODataSchemaAssociation)o).Clone()); }
		public void Clear() 
		{ 
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear(); 
		}
		
		void System.Collections.Generic.ICollection<ODataSchemaAssociation>.Clear() {
			this.Clear();
		}
		void System.Collections.IList.Clear() {
			this.Clear();
		}
		
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		
		/// <summary>
		/// Reports the flag given at construction, not the inner list's IsReadOnly.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }
		
		bool System.Collections.Generic.ICollection<ODataSchemaAssociation>.IsReadOnly {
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
		
		void System.Collections.Generic.IList<ODataSchemaAssociation>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void System.Collections.IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		
        public ODataSchemaAssociation this[int index] { 
            get { return (ODataSchemaAssociation)WrapHelper(m_List[index]);  }
			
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
		/// The new ObjectList stores the unwrapped Association objects, as this list does.
		/// The copy keeps the read-only flag and shares no items with this list.
		/// </summary>
		public object Clone() {
			ObjectList ncoll = new ObjectList();
			for(int i = 0; i < this.Count; i++) {
				// For a list holding [a, null, b], the copy holds [clone of a, null, clone of b]
				// at the same indices.
				ncoll.Add(this[i] == null ? null : UnwrapHelper(((ODataSchemaAssociation)(this[i])).Clone()));
			}
			return new ODataSchemaAssociationList(ncoll, this.readOnly);
		}
	}

	/// <summary>
	/// Adapts a non-generic enumerator by applying the given ObjectTransform delegate to each
	/// Current read; MoveNext and Reset go straight to the inner enumerator.
	/// </summary>
	public class ODataSchemaAssociationEnumerator: IEnumerator<ODataSchemaAssociation> {
		System.Collections.IEnumerator m_Enumerator;
		ObjectTransform Wrap;
		
		internal ODataSchemaAssociationEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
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

        /// <summary>
        /// Wrapping happens on every read, so reading Current twice in one step yields two wrappers
        /// over the same inner object.
        /// </summary>
        public ODataSchemaAssociation Current { get { return (ODataSchemaAssociation)WrapHelper(m_Enumerator.Current); } }
		Object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Dispose only drops the reference and does not dispose the inner enumerator; any later
		/// MoveNext, Reset or Current throws NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
}
