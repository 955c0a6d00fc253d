/*
 * Exposes native binary payloads as HTMLImage objects and gathers them in HTMLImageList, a typed
 * list over a backing IList of payloads. HTMLImage forwards each property to an accessor of the
 * payload it holds and turns a NativeException into a BribeNexException. HTMLImageList unwraps
 * images to payloads on the way in. On the way out, through its indexers, CopyTo and
 * HTMLImageEnumerator, it builds fresh HTMLImage wrappers. Its read-only flag, set when the list
 * is built, makes each mutating member throw NotSupportedException before the backing list
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CertificateTools;
using System.ComponentModel;
using System.Xml.Serialization;
using Asn1Support;

namespace nsoftware.BribeNex {
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand an image and edit its properties in
	/// place.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HTMLImage : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// The payload that holds every property value; the class keeps no other state.
		/// </summary>
		BinaryPayload obj;

		public HTMLImage() {
			
			obj = new BinaryPayload();
		}

		public HTMLImage(string file) {
			
			obj = new BinaryPayload(file);
		}

		/// <summary>
		/// Used by the list to wrap a stored payload without copying it, so changes made through
		/// this object show in the list.
		/// </summary>
		internal HTMLImage(BinaryPayload obj) { this.obj = obj; }
		internal BinaryPayload Unwrap() { return obj; }

		public byte[] DataB {
			get {
				try {
					return obj.GetData();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					// The caller's array is cloned before it is handed over, so later edits to
					// that array do not reach the stored data; null is passed through as null.
					obj.SetData( value != null ? (byte[]) value.Clone() : null );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}

		public string Data {
			get {
				try {
					// A text view of the same bytes as DataB, decoded with the payload's own
					// encoding; setting it encodes the string with that encoding, so both
					// properties stay in step.
					return EncodingHelper.ToText(obj.GetData(), obj.GetEncoding());
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetData( EncodingHelper.ToBytes(value, obj.GetEncoding()));
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}
		/// <summary>
		/// Forwards the array together with an offset and a length to the payload, so the data can
		/// be set from part of a larger buffer.
		/// </summary>
		public void SetData(byte[] data, int offset, int length) {
			try {
				obj.SetDataRange( data, offset, length );
			}
			catch (NativeException e) { throw new BribeNexException(e); }
		}

		/// <summary>
		/// A DefaultValue of the empty string tells designers and serializers which value counts as
		/// unchanged.
		/// </summary>
		[DefaultValue("")]
		
		public string File {
			// Native errors in every property are rethrown as BribeNexException.
			get {
				try {
					return obj.GetName2();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetName2( value );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}

		[DefaultValue("")]
		
		public string Id {
			// Id is read and written through the payload's host accessors.
			get {
				try {
					return obj.GetHost();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetHost( value );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}

		[DefaultValue("")]
		
		public string ImageType {
			// ImageType is kept in the payload's value accessors.
			get {
				try {
					return obj.GetValue();
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
			set {
				try {
					obj.SetValue( value );
				}
				catch (NativeException e) { throw new BribeNexException(e); }
			}
		}
		/// <summary>
		/// Disposes the payload only if it implements IDisposable, then drops the reference, so
		/// members called afterwards have no payload to read.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is IDisposable)	((IDisposable)(object)obj).Dispose();
			obj = null;
		}

		/// <summary>
		/// Wraps a clone of the payload rather than the same payload, which is what lets list Clone
		/// and AddRange produce separate entries.
		/// </summary>
		public object Clone() {
			return new HTMLImage((BinaryPayload)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// Falls back to an empty array here, and to false below, when the payload does not
			// implement IDescriptiveProps.
			if (obj is IDescriptiveProps) return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
			else return new string[]{};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			if (obj is IDescriptiveProps) return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
			else return false;
		}
	}

	public sealed class HTMLImageList : ICloneable, IList<HTMLImage>, IEnumerable<HTMLImage>, IList {
		/// <summary>
		/// Stores BinaryPayload objects, never HTMLImage wrappers, because every value added passes
		/// through Unwrap.
		/// </summary>
		private IList m_List;
		private bool readOnly;

		internal HTMLImageList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(HTMLImage value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			try {
			m_List.Add(UnwrapHelper(value));
			}
			catch (CertificateTools.NativeException e) { throw new BribeNexException(e); }
		}

		public bool Contains(HTMLImage value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(HTMLImage value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, HTMLImage value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(HTMLImage value) {
			  if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Presence is checked before removing because the backing Remove gives no result; the
			// return value is true only if the payload was in the list.
			bool found = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return found;
		}

		public void CopyTo(HTMLImage[] array, int index) {
			IEnumerator e = this.GetEnumerator();
			// Stops at the end of the array: copying four images into an array of length 5 from
			// index 3 writes only two of them, at positions 3 and 4.
			while (e.MoveNext() && index < array.Length) {
	  		  array.SetValue(WrapHelper(e.Current), index++); 
			}
		}

		public IEnumerator<HTMLImage> GetEnumerator() {
			return new HTMLImageEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		public int Add(object value) {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			// Returns the position that the backing list reports for the new item.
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
		/// An existing HTMLImage passes through; any other non-null item is cast to BinaryPayload
		/// and gets a new wrapper on each call.
		/// </summary>
		static private object Wrap(object o) {	
			if (o is HTMLImage) {			
		  		return o;
		  	}
			return new HTMLImage((BinaryPayload)o); 
		}

		/// <summary>
		/// Accepts either form and returns the payload; any other type fails the HTMLImage cast
		/// with InvalidCastException.
		/// </summary>
		static private object Unwrap(object o) {	
			if (o is BinaryPayload) {			
		  		return o;
		  	}
			return ((HTMLImage)o).Unwrap();  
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
		int ICollection<HTMLImage>.Count {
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
		/// Clones each image first, so items in the two lists do not share payloads; the read-only
		/// check in Add applies to each item.
		/// </summary>
		public void AddRange(HTMLImageList coll) {
			foreach (HTMLImage i in coll) {
				this.Add((HTMLImage)i.Clone());
			}
		}

		public void Clear() {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List.Clear();
		}
		void ICollection<HTMLImage>.Clear() {
			this.Clear();
		}
		void IList.Clear() {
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
		bool ICollection<HTMLImage>.IsReadOnly {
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
		void IList<HTMLImage>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public HTMLImage this[int index] {
			get {
				return (HTMLImage)WrapHelper(m_List[index]);
			}
			set {
				if (readOnly) {
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				}
				m_List[index] = UnwrapHelper(value);
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap)); 
		}

		/// <summary>
		/// Copies element by element through Clone and Unwrap into a new ObjectList, keeping nulls
		/// and the read-only flag.
		/// </summary>
		public object Clone() {
			ObjectList copyList = new ObjectList(); 
			for (int i = 0; i < this.Count; i++)  {
				copyList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); 
			}
			return new HTMLImageList(copyList, this.readOnly);
		}
	}

	/// <summary>
	/// Wraps the current payload each time Current is read; moving and resetting go to the inner
	/// enumerator.
	/// </summary>
	public class HTMLImageEnumerator : IEnumerator<HTMLImage> 
	{
		private IEnumerator m_Enumerator; 
		private ObjectTransform Wrap; 

		internal HTMLImageEnumerator(IEnumerator enumerator, ObjectTransform wrap)  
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

		public HTMLImage Current {
			get {
				return (HTMLImage)WrapHelper(m_Enumerator.Current);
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
		/// Clears the inner enumerator reference without calling anything on it.
		/// </summary>
		public void Dispose() 
		{
			m_Enumerator = null; 
		}
	}
}
