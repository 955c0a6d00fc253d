/*
 * Presents an untyped list of sbx200N.vBD objects as a typed list of PDFPermissions, in both
 * generic and non-generic IList form. Values are unwrapped to vBD on the way in and wrapped in a
 * new PDFPermissions on the way out, and null passes through unchanged in both directions. Every
 * mutating member checks readOnly before touching m_List. Reads, counts and searches go straight
 * to m_List.
 */
using System; 
using sbx200N;

namespace nsoftware.SecureBlackbox {
	public sealed class PDFPermissionsList: System.ICloneable, System.Collections.Generic.IList < nsoftware.SecureBlackbox.PDFPermissions >, System.Collections.IList {
		/// <summary>
		/// Backing store that every member reads and writes; it is the same object as m_ListObj
		/// unless the plain IList constructor was used.
		/// </summary>
		private System.Collections.IList m_List = null;
		/// <summary>
		/// Kept only so GetUnderlyingObject can return it; it is null for lists built from a plain
		/// IList, including every list produced by Clone.
		/// </summary>
		private sbx200N.vBA m_ListObj = null;
		private bool readOnly = false;
		public PDFPermissionsList() {
			m_ListObj = new sbx200N.vBA();
			m_List = m_ListObj;
			readOnly = false;
		}
		/// <summary>
		/// Stores the given list reference itself, so changes made through either reference are
		/// seen by both; m_ListObj stays null.
		/// </summary>
		internal PDFPermissionsList(System.Collections.IList list, bool readOnly) {
			m_ListObj = null;
			m_List = list;
			this.readOnly = readOnly;
		}

		/// <summary>
		/// The dummy parameter is never read; it only gives this overload a signature distinct from
		/// the IList one.
		/// </summary>
		internal PDFPermissionsList( sbx200N.vBA list, bool readOnly, int dummy ) {
			m_ListObj = list;
			m_List = (System.Collections.IList)list;
			this.readOnly = readOnly;
		}

		public void Add(nsoftware.SecureBlackbox.PDFPermissions value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add( UnwrapHelper(value) );
		}
		/// <summary>
		/// Searches compare unwrapped values, so matching follows how m_List compares the stored
		/// vBD objects, not the wrapper that was passed in.
		/// </summary>
		public bool Contains(nsoftware.SecureBlackbox.PDFPermissions value) {
			return m_List.Contains( UnwrapHelper(value) );
		}
		public int IndexOf(nsoftware.SecureBlackbox.PDFPermissions value) {
			return m_List.IndexOf( UnwrapHelper(value) );
		}
		public void Insert(int index, nsoftware.SecureBlackbox.PDFPermissions value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert( index, UnwrapHelper(value) );
		}
		/// <summary>
		/// Presence is tested before removing, so the result is true only when the value was there;
		/// removing an absent item leaves the list unchanged and returns false.
		/// </summary>
		public bool Remove( nsoftware.SecureBlackbox.PDFPermissions value ) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			bool b = m_List.Contains( UnwrapHelper(value) );
			m_List.Remove( UnwrapHelper(value) );
			return b;
		}

		/// <summary>
		/// Copying starts at index and stops at whichever ends first, the list or the array, so a
		/// short array receives only the leading items and no error is raised for the rest.
		/// </summary>
		public void CopyTo(PDFPermissions[] array, int index ) {
			System.Collections.IEnumerator e = GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue( WrapHelper( e.Current ), index++ );
		}

		public System.Collections.Generic.IEnumerator< nsoftware.SecureBlackbox.PDFPermissions > GetEnumerator() {
			// Hands the raw enumerator and Wrap, not WrapHelper, to PDFPermissionsEnumerator.
			return new PDFPermissionsEnumerator( m_List.GetEnumerator(), new Ds( Wrap ) );
		}
		internal object GetUnderlyingObject() {
			return m_ListObj;
		}

		public int Add( object value ) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add( UnwrapHelper(value) );
		}
		public bool Contains( object value ) {
			return m_List.Contains( UnwrapHelper(value) );
		}
		public int IndexOf( object value ) {
			return m_List.IndexOf( UnwrapHelper(value) );
		}
		public void Insert(int index, object value) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert( index, UnwrapHelper(value) );
		}	
		object System.Collections.IList.this[ int index ] {
			get {
				return WrapHelper( m_List[ index ] );
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[ index ] = UnwrapHelper( value );
			}
		}
		public void Remove( object value ) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove( UnwrapHelper(value) );
		}	
		public void CopyTo(System.Array array, int index ) {
			System.Collections.IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length)
				array.SetValue( WrapHelper( e.Current ), index++ );
		}	

		/// <summary>
		/// An object that is already a PDFPermissions is returned as is; anything else is cast to
		/// vBD and given a fresh wrapper, so two reads of the same slot yield two distinct
		/// PDFPermissions objects.
		/// </summary>
		private static object Wrap( object o ) { 
			return o is nsoftware.SecureBlackbox.PDFPermissions? o : new PDFPermissions( (sbx200N.vBD)o );
		}
		/// <summary>
		/// Inverse of Wrap: a vBD passes through, and anything else must be a PDFPermissions and is
		/// replaced by what its Unwrap returns; other types fail the cast.
		/// </summary>
		private static object Unwrap( object o ) {
			return o is sbx200N.vBD? o : ((nsoftware.SecureBlackbox.PDFPermissions)o).Unwrap();
		}

		private object WrapHelper( object o ) {
			return o == null? null : Wrap(o);
		}
		private object UnwrapHelper( object o ) {
			return o == null? null : Unwrap(o);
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
		/// Adds the Clone of each element of coll through Add, not the element itself, so a
		/// read-only target rejects the first item.
		/// </summary>
		public void AddRange( PDFPermissionsList coll ) {
			using (System.Collections.Generic.IEnumerator<PDFPermissions> e = coll.GetEnumerator()) {
				while ( e.MoveNext() ) {
					PDFPermissions value = e.Current;
					Add( (PDFPermissions)value.Clone() );
				}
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
		/// Reports this wrapper's own flag rather than m_List's state, while IsFixedSize is taken
		/// from m_List.
		/// </summary>
		public bool IsReadOnly {
			get { return readOnly; }
		}

		public void RemoveAt(int index) {
			if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");	
			m_List.RemoveAt( index );		
		}


		/// <summary>
		/// Reads are allowed on a read-only list; only the setter is guarded.
		/// </summary>
		public PDFPermissions this[ int index ] {
			get {
				return (nsoftware.SecureBlackbox.PDFPermissions)WrapHelper( m_List[ index ] );
			}
			set {
				if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[ index ] = UnwrapHelper( value );
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new DW( m_List.GetEnumerator(), new Ds( Wrap ) );
		}

		/// <summary>
		/// Builds a Df of unwrapped clones, keeping null slots as null, and passes it to the IList
		/// constructor; the copy keeps readOnly, and its GetUnderlyingObject returns null.
		/// </summary>
		public object Clone() {
			Df newList = new Df();
		
			for ( int i = 0; i < Count; i++ ) {
				newList.Add(  this[ i ] == null ? null : UnwrapHelper(this[ i ].Clone()) );
			}
		
			return new PDFPermissionsList((System.Collections.IList)newList, readOnly);
		}
	}
}
