/*
 * Wraps an inner bucket record in a public S3Bucket with read-only properties, and exposes lists
 * of those records as a typed S3BucketList. The list stores only the inner
 * TlsHandshake.Credentials objects: values going in pass through UnwrapHelper, and values coming
 * out pass through WrapHelper, which builds a new S3Bucket around them. S3BucketEnumerator applies
 * the same wrap step to each element during iteration. A read-only flag, fixed when the list is
 * built, blocks every mutating call with NotSupportedException, while reads still pass through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
    ///<summary>The S3Bucket type is used to store information about a bucket.</summary>
    public class S3Bucket: TlsHandshake.IDescriptor, ICloneable, IDisposable
    {
    

		/// <summary>
		/// The single backing record; every property reads from it, and Dispose sets it to null,
		/// after which a property read throws NullReferenceException because only MailException is
		/// caught.
		/// </summary>
		private TlsHandshake.Credentials obj;

        ///<summary> 
        ///  <para>Creates a new instance of this type.</para> 
        ///</summary>
        public S3Bucket() {
            obj = new TlsHandshake.Credentials();
        }

		///<summary>This constructor sets the bucket properties during instantiation.</summary>
		public S3Bucket(string name, string creationDate, string ownerId, string ownerDisplayName)
		{
			obj = new TlsHandshake.Credentials(name, creationDate, ownerId, ownerDisplayName);
		}

		/// <summary>
		/// Shares the given inner object rather than copying it, so list wrappers and this instance
		/// see the same data.
		/// </summary>
		internal S3Bucket(TlsHandshake.Credentials obj) {
            this.obj = obj;
        }

		internal TlsHandshake.Credentials Unwrap() { return obj; }

        /// <summary>
        ///   <para>The timestamp indicating when the bucket was created.</para>
        ///</summary>
        [DefaultValue("")]
        public string CreationDate {
            get {
				try{
					// CreationDate has no setter and takes its value from the inner object's
					// GetSecretAccessKey; the inner MailException is rethrown as IPWorksException,
					// as in every getter here.
					return obj.GetSecretAccessKey();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The name of the bucket.</para>
        ///</summary>
        [DefaultValue("")]
        public string Name {
            get {
				try{
					// Name is read through GetAccessKeyId on the inner object.
					return obj.GetAccessKeyId();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The screen name of the owner, used for display purposes only.</para>
        ///</summary>
        [DefaultValue("")]
        public string OwnerDisplayName {
            get {
				try{
					// OwnerDisplayName is read through GetRefreshToken on the inner object.
					return obj.GetRefreshToken();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The canonical id that identifies the owner of the bucket.</para>
        ///</summary>
        [DefaultValue("")]
        public string OwnerId {
            get {
				try{
					// OwnerId is read through GetSessionToken on the inner object.
					return obj.GetSessionToken();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }


		/// <summary>
		///  <para>Releases the wrapped bucket information.</para>
		/// </summary>
		public void Dispose() {
			// Safe to call twice, because the second call sees obj as null and only clears it
			// again.
			if (obj != null && obj is System.IDisposable){
		        ((System.IDisposable) obj).Dispose();
			}
			obj = null;
		}
		/// <summary>
		///  <para>Returns a string array containing the properties of this class that are non-default and should be serialized.</para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Returns an empty array when the inner object does not implement IDescriptor,
			// including after Dispose, when obj is null.
			if (obj is TlsHandshake.IDescriptor)
			{
				return (obj as TlsHandshake.IDescriptor).GetDescriptiveProps();
			}
			return new string[0];
		}
		/// <summary>
		///  <para>Returns true if the class has non-default properties that should be serialized.</para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			return (obj is TlsHandshake.IDescriptor && (obj as TlsHandshake.IDescriptor).GetShouldSerialize());
		}


		/// <summary>
		///  <para>Copies all the property values of this S3Bucket to a new copy.</para>
		/// </summary>
		public object Clone()
		{
			// The copy gets its own inner object from obj.Clone, so changes to the copy do not
			// reach this instance.
			return new S3Bucket((TlsHandshake.Credentials) obj.Clone());
		}

		
	}

    ///<summary>A simple list of S3Bucket.</summary>
	public sealed class S3BucketList : ICloneable, IList<S3Bucket>, IList
	{

		/// <summary>
		/// Holds inner Credentials objects, never S3Bucket wrappers, so wrappers are rebuilt on
		/// every read.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal S3BucketList (IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<S3Bucket> Members

		public void Add(S3Bucket value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		
		public bool Contains(S3Bucket value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(S3Bucket value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, S3Bucket value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(S3Bucket value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Membership is checked before removing so the method can report whether anything was
			// removed, because IList.Remove returns nothing.
			bool result = m_List.Contains(UnwrapHelper(value));
			// Unwrapping makes the comparison run against the inner object, so a different wrapper
			// around the same inner instance still matches.
			m_List.Remove(UnwrapHelper(value)); return result;
		}

		public void CopyTo(S3Bucket[] array, int index) {
			IEnumerator ator = GetEnumerator();
			// Copying stops quietly when the array is full; for example, with 5 items, a 3-slot
			// array and index 1, only the first 2 items are copied.
			while (ator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(ator.Current), index++);
		}

		public IEnumerator<S3Bucket> GetEnumerator() {
			return new S3BucketEnumerator(m_List.GetEnumerator(), Wrap);
		}

		#endregion

		#region IList Members
		
		public int Add(object value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		/// <summary>
		/// The non-generic indexer returns a fresh wrapper on each read, so two reads of the same
		/// slot give different S3Bucket instances over one inner object.
		/// </summary>
		object IList.this[int index] {
			get {
				return WrapHelper(m_List[index]);
			}
			set {
				if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}


		public void Remove(object value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator ator = ((IEnumerable) m_List).GetEnumerator();
			while (ator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(ator.Current), index++);
		}

		#endregion

		/// <summary>
		/// Accepts either form, so the generic enumerator's elements, which are already S3Bucket,
		/// pass through unchanged when copied; any other type fails the cast with
		/// InvalidCastException.
		/// </summary>
		static object Wrap(object o) {
			return (o is S3Bucket) ? o : new S3Bucket((TlsHandshake.Credentials) o);
		}
		/// <summary>
		/// Accepts either form, so callers may add inner objects or wrappers; both are stored as
		/// inner objects.
		/// </summary>
		static object Unwrap(object o) {
			return (o is TlsHandshake.Credentials) ? o : ((S3Bucket) o).Unwrap();
		}

		/// <summary>
		/// Null entries stay null instead of reaching Wrap, where a null would fail the cast.
		/// </summary>
		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}

		#region ICollection Members

		public int Count { get { return m_List.Count; } }
		int ICollection<S3Bucket>.Count { get { return this.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }

		/// <summary>
		/// Adds clones, so this list and coll do not share inner objects; it throws
		/// NotSupportedException on the first item when this list is read-only.
		/// </summary>
		public void AddRange(S3BucketList coll) {
            foreach (S3Bucket item in coll) Add((S3Bucket) item.Clone());
		}

		public void Clear() {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		} 
		void ICollection<S3Bucket>.Clear() {
			this.Clear();
		}
		void IList.Clear() {
			this.Clear();
		}
		#endregion

		#region IList Members
	
		/// <summary>
		/// Size and synchronization properties report the backing list's values, while IsReadOnly
		/// reports this wrapper's own flag.
		/// </summary>
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }
		bool ICollection<S3Bucket>.IsReadOnly { get { return this.IsReadOnly; } }
		bool IList.IsReadOnly { get { return this.IsReadOnly; } }

		public void RemoveAt(int index) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void IList<S3Bucket>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public S3Bucket this[int index] {
			get {
				return (S3Bucket) WrapHelper(m_List[index]);
			}
			set {
				if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
            }
		}
		#endregion
		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			// The non-generic enumerator uses the shared WrappingEnumerator with the same Wrap
			// function, so both enumeration paths yield S3Bucket items.
			return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
		}

		#endregion

		#region ICloneable Members

		///<summary>Copies this S3BucketList and all the objects in it.</summary>
		public object Clone() {
			// The copy keeps the read-only flag and holds cloned inner objects, with null slots
			// kept as null; for example, a list of [A, null] becomes [A', null].
			Common.ObjectList clonedObjects = new Common.ObjectList();
			for(int i = 0; i < this.Count; i++)
				clonedObjects.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new S3BucketList(clonedObjects, readOnly);
		}

		#endregion
	}
	/// <summary>
	/// A simple enumerator of S3Buckets.
	/// </summary>
	public class S3BucketEnumerator : IEnumerator<S3Bucket>
    {
		private IEnumerator m_Enumerator;
		/// <summary>
		/// The conversion applied to each raw element when Current is read.
		/// </summary>
		private TlsHandshake.WrapDelegate Wrap;

		internal S3BucketEnumerator (IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		#region IEnumerator<S3Bucket> Members

		/// <summary>
		/// Wraps on each read, so repeated reads of Current return different wrappers around the
		/// same inner object.
		/// </summary>
		public S3Bucket Current { get { return (S3Bucket) WrapHelper(m_Enumerator.Current); } }
		
		#endregion

		#region IEnumerator Members

		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }

		#endregion

		#region IDisposable Members

		public void Dispose() {
			// Drops the inner enumerator without disposing it; any later MoveNext, Reset or
			// Current call throws NullReferenceException.
			m_Enumerator = null;
		}

		#endregion
	}
}
