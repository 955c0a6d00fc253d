/*
 * Wraps a native header pair as a Header with field and value properties, and keeps such headers
 * in HeaderList, a typed list over a backing IList of Header2 items. Header forwards each property
 * to the Header2 it holds and rethrows native errors as BribeNexException. HeaderList unwraps each
 * Header before it reaches the backing list. It wraps stored items again on every read, whether
 * through the indexers, CopyTo or HeaderEnumerator. A read-only flag fixed at construction blocks
 * each mutating member with NotSupportedException, and nulls pass through unchanged in both
 * directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using System.ComponentModel;
using System.Xml.Serialization;
using Asn1Support;

namespace nsoftware.BribeNex {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Header : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// The Header2 that holds the field and the value; Header adds no state of its own.
		/// </summary>
		Header2 obj;

		public Header() {
			
			obj = new Header2();
		}

		/// <summary>
		/// Builds the underlying pair directly from the given field name and value.
		/// </summary>
		public Header(string field, string value) {
			
			obj = new Header2(field, value);
		}

		/// <summary>
		/// Wraps an existing Header2 without copying it, so a Header read from a list edits the
		/// stored entry.
		/// </summary>
		internal Header(Header2 obj) { this.obj = obj; }
		internal Header2 Unwrap() { return obj; }

		[DefaultValue("")]
		
		public string Field {
			get {
				// Errors from the native layer reach callers as a BribeNexException built from the
				// caught NativeException.
				try {
					return obj.GetHeaderName();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetHeaderName( value );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}

		[DefaultValue("")]
		
		public string Value {
			// Value maps to the header-value accessors of the wrapped pair, just as Field maps to
			// the header-name accessors.
			get {
				try {
					return obj.GetHeaderValue();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetHeaderValue( value );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}
		/// <summary>
		/// Disposes the wrapped pair only when it implements IDisposable, then drops it, so later
		/// member calls find no pair.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable)	((IDisposable)(object)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// The copy wraps a clone of the pair; AddRange and HeaderList.Clone rely on this to keep
		/// two lists from sharing entries.
		/// </summary>
		public object Clone() {
			return new Header((Header2)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveProps) return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
			else return new string[]{};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Without IDescriptiveProps on the pair, nothing is reported as worth serializing.
			if (obj is IDescriptiveProps) return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
			else return false;
		}
	}

	public sealed class HeaderList : ICloneable, IList<Header>, IEnumerable<Header>, IList {
		/// <summary>
		/// Holds Header2 items; the Header objects handed out are made fresh by Wrap on each
		/// access.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal HeaderList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(Header value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
			// Native failures during the add are rethrown as BribeNexException.
			m_List.Add(UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e) { throw new BribeNexException(e); }
		}

		public bool Contains(Header value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(Header value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, Header value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(Header value) {
			  if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Checked first because the backing Remove returns nothing; the result is true only if
			// the pair was present.
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}

		public void CopyTo(Header[] array, int index) {
			IEnumerator e = this.GetEnumerator();
			// Stops once the array is full rather than throwing: copying two headers into an array
			// of length 2 at index 1 writes only the first header, at position 1.
			while (e.MoveNext() && index < array.Length) {
	  		  array.SetValue(WrapHelper(e.Current), index++); 
			}
		}

		public IEnumerator<Header> GetEnumerator() {
			// Items are wrapped as the caller reads Current, not ahead of time.
			return new HeaderEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));  
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));  
		}

		public void Insert(int index, object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));  
		}

		object IList.this[int index]
		{
			get {
				return WrapHelper(m_List[index]);
			}
			
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Remove(UnwrapHelper(value)); 
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) {
	  		  array.SetValue(WrapHelper(e.Current), index++); 
			}
		}

		/// <summary>
		/// Passes an existing Header through; otherwise casts to Header2 and wraps it, throwing
		/// InvalidCastException for any other type.
		/// </summary>
		static private object Wrap(object o) {	
			if (o is Header) {			
		  		return o;
		  	}
			return new Header((Header2)o); 
		}

		/// <summary>
		/// The reverse of Wrap, so either form can be passed to any list member.
		/// </summary>
		static private object Unwrap(object o) {	
			if (o is Header2) {			
		  		return o;
		  	}
			return ((Header)o).Unwrap();  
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
		int ICollection<Header>.Count {
			get {
				return Count;
			}
		}
		int ICollection.Count {
			get {
				return Count;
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
		/// Each header is cloned before Add, and Add also applies the read-only check.
		/// </summary>
		public void AddRange(HeaderList coll) {
			foreach (Header i in coll) {
				this.Add((Header)i.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		void IList.Clear() {
			this.Clear();
		}
		void ICollection<Header>.Clear() {
			this.Clear();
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
		bool ICollection<Header>.IsReadOnly {
			get {
				return this.IsReadOnly; 
			}
		}
		bool IList.IsReadOnly {
			get {
				return this.IsReadOnly;
			}
		}
		public void RemoveAt(int index) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.RemoveAt(index);
		}
		void IList<Header>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public Header this[int index] {
			get {
				return (Header)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		/// <summary>
		/// Passes the same Wrap transform as the generic enumerator does, here to
		/// WrappingEnumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		/// <summary>
		/// Builds a new ObjectList of cloned pairs, keeps nulls as nulls and copies the read-only
		/// flag.
		/// </summary>
		public object Clone() {
			ObjectList copyList = new ObjectList(); 
			for (int i = 0; i < this.Count; i++)  {
				copyList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); 
			}
			return new HeaderList(copyList, this.readOnly);
		}
	}

	public class HeaderEnumerator : IEnumerator<Header> 
	{
		private IEnumerator m_Enumerator; 
		private ObjectTransform Wrap; 

		internal HeaderEnumerator(IEnumerator enumerator, ObjectTransform wrap)  
		{
			m_Enumerator = enumerator; 
			this.Wrap = wrap; 
		}
	  
		protected object WrapHelper(object o)
		{      
			if (o != null)
			{
				return Wrap(o); 
			}
			return null;      
		}

		public Header Current {
			get {
				return (Header)WrapHelper(m_Enumerator.Current);
			} 
		}
		
		object IEnumerator.Current
		{
			get {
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

		/// <summary>
		/// Drops the inner enumerator reference without calling anything on it.
		/// </summary>
		public void Dispose() 
		{
			m_Enumerator = null; 
		}
	}
}
