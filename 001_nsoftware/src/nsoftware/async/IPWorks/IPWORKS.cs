/*
 * Public wrapper types (GroupInfo lists, Header, HTMLImage, HTTPCookie) sit over inner objects
 * (NativeGroupInfo, Directive, BinaryValue, Cookie), and typed list views sit over untyped IList
 * stores of those inner objects. The lists unwrap each value on the way in and wrap it on the way
 * out. The backing store therefore holds inner objects, while callers only handle wrappers. Every
 * list mutator first checks a read-only flag fixed at construction. Wrapper properties forward to
 * the inner object and rethrow MailException as IPWorksException. The enumerators convert elements
 * lazily, one read of Current at a time.
 */
using System;
using System.Runtime.CompilerServices;

namespace nsoftware.@async.IPWorks {
	using TlsHandshake;
	using Common;
	using Cookie = CertificateTools.Cookie;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::System.ComponentModel;
	using global::System;

	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Typed view over a backing IList of NativeGroupInfo objects. Writes and lookups unwrap the
	/// argument, and reads wrap the stored element. Only internal code can construct it, so the
	/// creator chooses both the store and whether it is read-only.
	/// </summary>
	public sealed class GroupInfoList: ICloneable, IList<GroupInfo>, ICollection, IList {
		/// <summary>
		/// The constructor stores the caller's IList reference rather than a copy. Changes made
		/// here are seen by every other holder of that list, and the reverse is also true.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// No member changes this flag after construction. Each mutator checks it first and throws
		/// NotSupportedException. Contains, IndexOf, the indexer getter, Count, CopyTo and
		/// enumeration remain usable on a read-only list.
		/// </summary>
		private bool readOnly;
		internal GroupInfoList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }
		/// <summary>
		/// A null value is stored as null because UnwrapHelper passes null through without calling
		/// Unwrap.
		/// </summary>
		public void Add(GroupInfo value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Add(UnwrapHelper(value)); }
		/// <summary>
		/// The comparison runs on inner objects, so the result depends on how the backing list
		/// compares NativeGroupInfo values, not on which wrapper instance was passed.
		/// </summary>
		public bool Contains(GroupInfo value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(GroupInfo value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, GroupInfo value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		/// <summary>
		/// IList.Remove returns nothing, so Contains is called first to produce the bool. Removing
		/// an absent item returns false and still calls the backing Remove. On a read-only list it
		/// throws before either call.
		/// </summary>
		public bool Remove(GroupInfo value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } bool r = (m_List.Contains(UnwrapHelper(value))); m_List.Remove(UnwrapHelper(value)); return r; }
		/// <summary>
		/// Elements arrive already wrapped through the typed enumerator. Copying stops when the
		/// array runs out instead of throwing. For example, 5 elements, an array of length 4 and
		/// index 2 write array[2] and array[3], and the other 3 elements are skipped.
		/// </summary>
		public void CopyTo(GroupInfo[] array, int index) { IEnumerator enumerator = (IEnumerator)this.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(enumerator.Current, index++); }
		/// <summary>
		/// The static Wrap is passed as a WrapDelegate, so each element is converted only when
		/// Current is read.
		/// </summary>
		public IEnumerator<GroupInfo> GetEnumerator() { return new GroupInfoEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		/// <summary>
		/// Returns the index reported by the backing list. Unwrap casts any value that is not a
		/// NativeGroupInfo to GroupInfo, so an object of another type throws InvalidCastException.
		/// </summary>
		public int Add(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } return (m_List.Add(UnwrapHelper(value))); }
		public bool Contains(Object value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(Object value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		/// <summary>
		/// Uses the same conversions and read-only check as the typed indexer, for callers that
		/// hold the list as a non-generic IList.
		/// </summary>
		Object IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		public void Remove(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Remove(UnwrapHelper(value)); }
		/// <summary>
		/// Walks the backing list directly and wraps each element itself. It stops early at the end
		/// of the array, like the typed overload.
		/// </summary>
		public void CopyTo(Array array, int index) { IEnumerator enumerator = m_List.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
		/// <summary>
		/// A GroupInfo already in the store is returned unchanged. Anything else is cast to
		/// NativeGroupInfo and wrapped in a new GroupInfo, so two reads of the same slot yield two
		/// wrapper instances.
		/// </summary>
		private static object Wrap(object o) { if(o is GroupInfo) return (GroupInfo)o; else return new GroupInfo((NativeGroupInfo)o); }
		/// <summary>
		/// The reverse of Wrap, with no null check of its own. Callers go through UnwrapHelper,
		/// which adds the null check.
		/// </summary>
		private static object Unwrap(object o) { if(o is NativeGroupInfo) return (NativeGroupInfo)o; else return ((GroupInfo)o).Unwrap(); }
		/// <summary>
		/// Both helpers map null to null before Wrap or Unwrap would dereference it.
		/// </summary>
		private object WrapHelper(object o) { if (o == null) { return null; } return Wrap(o); }
		private object UnwrapHelper(object o) { if (o == null) { return null; } return Unwrap(o); }
		public int Count { get { return m_List.Count; } }
		int ICollection<GroupInfo>.Count { get { return this.Count; } }
		int ICollection.Count { get { return this.Count; } }
		/// <summary>
		/// IsSynchronized and SyncRoot come from the backing list, so locking SyncRoot locks the
		/// shared store.
		/// </summary>
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }             
		public object SyncRoot { get { return m_List.SyncRoot; } }                       
		/// <summary>
		/// Adds a clone of each source item, not the caller's instances. Because each item goes
		/// through Add, a read-only target throws on the first item, while an empty source returns
		/// without error. A null entry in coll throws NullReferenceException at v.Clone().
		/// </summary>
		public void AddRange(GroupInfoList coll) { foreach (GroupInfo v in coll) Add((GroupInfo)v.Clone()); }
		public void Clear() { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Clear(); }
		void System.Collections.Generic.ICollection<GroupInfo>.Clear() { this.Clear(); }
		void System.Collections.IList.Clear() { this.Clear(); }
		/// <summary>
		/// Reflects the backing list's fixed-size setting, which is separate from the read-only
		/// flag of this view.
		/// </summary>
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return readOnly; } }
		bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }
		bool System.Collections.Generic.ICollection<GroupInfo>.IsReadOnly { get { return this.IsReadOnly; } }
		/// <summary>
		/// Whether an out-of-range index throws is decided by the backing list.
		/// </summary>
		public void RemoveAt(int index) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.RemoveAt(index); }
		void System.Collections.Generic.IList<GroupInfo>.RemoveAt(int index) { this.RemoveAt(index); }
		void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }
		/// <summary>
		/// The getter wraps the stored element on every read. The setter unwraps the value and
		/// stores the inner object, and it is rejected on a read-only list.
		/// </summary>
		public GroupInfo this[int index] { get { return (GroupInfo)WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		/// <summary>
		/// Non-generic enumeration goes through WrappingEnumerator with the same Wrap function, so
		/// it also yields GroupInfo objects.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		/// <summary>
		/// Builds a new ObjectList holding the unwrapped clone of each element, keeps null entries
		/// as null and copies the read-only flag. The result shares no store with the source, and
		/// cloning a read-only list of 3 gives a read-only list of 3.
		/// </summary>
		public Object Clone() { ObjectList encl = new ObjectList(); for (int i = 0; i < this.Count; i++) { encl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); } return new GroupInfoList(encl, readOnly); }
	}
	#pragma warning restore 1591, 0108, 0114



	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Adapts an untyped enumerator of inner objects into GroupInfo values. Conversion happens on
	/// each read of Current, so reading Current twice builds two wrappers.
	/// </summary>
	public class GroupInfoEnumerator: IEnumerator<GroupInfo>, System.IDisposable {
		private IEnumerator m_Enumerator;
		private WrapDelegate Wrap;
		internal GroupInfoEnumerator(IEnumerator enumerator, WrapDelegate wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		/// <summary>
		/// Null elements are returned as null without calling the delegate.
		/// </summary>
		protected object WrapHelper(object o) { if (o == null) { return null; } return this.Wrap((object)o); }
		public GroupInfo Current { get { return (GroupInfo)(this.WrapHelper(m_Enumerator.Current)); } }
		object IEnumerator.Current { get { return this.WrapHelper(m_Enumerator.Current); } }
		/// <summary>
		/// MoveNext and Reset forward to the underlying enumerator, which decides whether Reset is
		/// supported.
		/// </summary>
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the reference and does not dispose the underlying enumerator. Any later
		/// MoveNext, Reset or Current throws NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
	#pragma warning restore 1591, 0108, 0114



	/// <summary>
	/// Use this object to set additional request headers in customized HTTP requests.
	/// </summary>
	/// <remarks>
	/// Use this object to set additional request headers in customized HTTP requests.
	/// <para/>HTTP uses headers to transfer information between clients and servers. When making requests, the client may use headers to indicate certain options or preferences. These request headers inform the recipient of capabilities for some feature, or to describe the object to be sent.
	/// </remarks>
	#pragma warning disable 1591, 0108, 0114
	public class Header: ICloneable, IDescriptor, System.IDisposable {
		/// <summary>
		/// Every property forwards to this inner Directive. Dispose sets it to null.
		/// </summary>
		private Directive obj;
		public Header() { obj = new Directive(); }
		public Header(string field, string value) { obj = new Directive(field, value); }
		/// <summary>
		/// Adopts an existing Directive without copying it. HeaderList.Wrap uses this constructor,
		/// so editing a Header read from a list edits the stored element.
		/// </summary>
		internal Header(Directive obj) { this.obj = obj;}
		/// <summary>
		/// Returns the adopted instance itself. After Dispose this is null.
		/// </summary>
		internal Directive Unwrap() { return obj; }
		/// <summary>
		/// The name of the request header.
		/// </summary>
		[DefaultValue("")]
		public string Field { 
			// The getter reads GetName11 while the setter writes SetName. Only MailException is
			// translated to IPWorksException, and any other exception propagates unchanged.
			get { try { return obj.GetName11(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetName(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The value to assign to the request header.
		/// </summary>
		[DefaultValue("")]
		public string Value { 
			// Value reads and writes the inner value with the same
			// MailException-to-IPWorksException translation as Field.
			get { try { return obj.GetValue(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetValue(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Disposes the inner object only when it implements IDisposable, then drops it. A second
		/// Dispose does nothing. A property read after Dispose throws NullReferenceException, which
		/// the MailException handlers do not catch.
		/// </summary>
		public void Dispose() { if(obj!=null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose(); obj = null; }
		/// <summary>
		/// Wraps a clone of the inner Directive instead of sharing the same instance.
		/// </summary>
		public object Clone() { return new Header((Directive)obj.Clone()); }
		/// <summary>
		/// Returns an empty array when the inner object does not implement IDescriptor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps(); return new string[0]; }
		/// <summary>
		/// Returns false when the inner object does not implement IDescriptor. Otherwise it returns
		/// the inner object's own answer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize(); }
	}
	#pragma warning restore 1591, 0108, 0114



	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Same list pattern as GroupInfoList, but the backing store holds Directive objects and
	/// callers see Header wrappers.
	/// </summary>
	public sealed class HeaderList: ICloneable, IList<Header>, ICollection, IList {
		private IList m_List;
		private bool readOnly;
		internal HeaderList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }
		public void Add(Header value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Add(UnwrapHelper(value)); }
		public bool Contains(Header value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(Header value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, Header value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		/// <summary>
		/// Produces the bool with a Contains check before the void IList.Remove. It returns false
		/// for an absent header.
		/// </summary>
		public bool Remove(Header value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } bool r = (m_List.Contains(UnwrapHelper(value))); m_List.Remove(UnwrapHelper(value)); return r; }
		/// <summary>
		/// Stops at the end of the array instead of throwing, so headers beyond it are skipped.
		/// </summary>
		public void CopyTo(Header[] array, int index) { IEnumerator enumerator = (IEnumerator)this.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(enumerator.Current, index++); }
		public IEnumerator<Header> GetEnumerator() { return new HeaderEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		public int Add(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } return (m_List.Add(UnwrapHelper(value))); }
		public bool Contains(Object value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(Object value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		Object IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		public void Remove(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Remove(UnwrapHelper(value)); }
		public void CopyTo(Array array, int index) { IEnumerator enumerator = m_List.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
		/// <summary>
		/// Header.Unwrap returns the exact Directive the Header was built around. Wrapping and then
		/// unwrapping therefore gives back the stored instance, which lets Contains and IndexOf
		/// locate a header read from this list.
		/// </summary>
		private static object Wrap(object o) { if(o is Header) return (Header)o; else return new Header((Directive)o); }
		private static object Unwrap(object o) { if(o is Directive) return (Directive)o; else return ((Header)o).Unwrap(); }
		private object WrapHelper(object o) { if (o == null) { return null; } return Wrap(o); }
		private object UnwrapHelper(object o) { if (o == null) { return null; } return Unwrap(o); }
		public int Count { get { return m_List.Count; } }
		int ICollection<Header>.Count { get { return this.Count; } }
		int ICollection.Count { get { return this.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }             
		public object SyncRoot { get { return m_List.SyncRoot; } }                       
		/// <summary>
		/// Adds clones of the source headers. A read-only target throws on the first item.
		/// </summary>
		public void AddRange(HeaderList coll) { foreach (Header v in coll) Add((Header)v.Clone()); }
		public void Clear() { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Clear(); }
		void System.Collections.IList.Clear() { this.Clear(); }
		void System.Collections.Generic.ICollection<Header>.Clear() { this.Clear(); }
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		/// <summary>
		/// Reports this view's flag, not any read-only state of the backing list.
		/// </summary>
		public bool IsReadOnly { get { return readOnly; } }
		bool System.Collections.Generic.ICollection<Header>.IsReadOnly { get { return this.IsReadOnly; } }
		bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }
		public void RemoveAt(int index) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.RemoveAt(index); }
		void System.Collections.Generic.IList<Header>.RemoveAt(int index) { this.RemoveAt(index); }
		void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }
		/// <summary>
		/// Each read builds a new Header over the stored Directive, and a set stores the value's
		/// inner Directive.
		/// </summary>
		public Header this[int index] { get { return (Header)WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		/// <summary>
		/// Deep-copies through Header.Clone into a new ObjectList and keeps null entries and the
		/// read-only flag.
		/// </summary>
		public Object Clone() { ObjectList encl = new ObjectList(); for (int i = 0; i < this.Count; i++) { encl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); } return new HeaderList(encl, readOnly); }
	}
	#pragma warning restore 1591, 0108, 0114



	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Converts Directive elements to Header objects when Current is read.
	/// </summary>
	public class HeaderEnumerator: IEnumerator<Header>, System.IDisposable {
		private IEnumerator m_Enumerator;
		private WrapDelegate Wrap;
		internal HeaderEnumerator(IEnumerator enumerator, WrapDelegate wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(object o) { if (o == null) { return null; } return this.Wrap((object)o); }
		public Header Current { get { return (Header)(this.WrapHelper(m_Enumerator.Current)); } }
		object IEnumerator.Current { get { return this.WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Drops the reference only. Using the enumerator afterwards throws NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}
	#pragma warning restore 1591, 0108, 0114



	/// <summary>
	/// Describes how to load and display an inline image.
	/// </summary>
	#pragma warning disable 1591, 0108, 0114
	public class HTMLImage: ICloneable, IDescriptor, System.IDisposable {
		/// <summary>
		/// DataB, Data, SetData, File, Id and ImageType all read or write this single BinaryValue.
		/// </summary>
		private BinaryValue obj;
		public HTMLImage() { obj = new BinaryValue(); }
		/// <summary>
		/// Passes the path to the BinaryValue constructor. How it is stored is decided by
		/// BinaryValue.
		/// </summary>
		public HTMLImage(string file) { obj = new BinaryValue(file); }
		internal HTMLImage(BinaryValue obj) { this.obj = obj;}
		internal BinaryValue Unwrap() { return obj; }
		/// <summary>
		/// The setter stores a copy of the caller's array, so later edits to that array do not
		/// change the stored data. A null value is passed on as null.
		/// </summary>
		public byte[] DataB { 
			get { try { return obj.GetBytes(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetBytes(value!=null ? (byte[])value.Clone() : null); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Provides raw image data.
		/// </summary>
		/// <remarks>
		/// Use one of either File or Data to provide image data.
		/// </remarks>
		public string Data { 
			// Text view of the same bytes as DataB. It decodes and encodes through TextCodec with
			// the inner GetName() value as the second argument, so setting Data replaces what
			// DataB returns.
			get { try { return TextCodec.DecodeText(obj.GetBytes(), obj.GetName()); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetBytes(TextCodec.EncodeText(value, obj.GetName())); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Passes the array, offset and length straight to SetBytesRange. This method neither
		/// copies the array nor checks the bounds.
		/// </summary>
		public void SetData(byte[] data, int offset, int length) {
			try { obj.SetBytesRange(data, offset, length); }
			catch(MailException _e) { throw new IPWorksException(_e); }
		}

		/// <summary>
		/// The path to a local file containing the image.
		/// </summary>
		/// <remarks>
		/// Use one of either File or Data to provide image data.
		/// </remarks>
		[DefaultValue("")]
		public string File { 
			// File maps to the inner label accessors, GetLabel and SetLabel.
			get { try { return obj.GetLabel(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetLabel(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The image id.
		/// </summary>
		[DefaultValue("")]
		public string Id { 
			// Id maps to the inner source accessors, GetSource and SetSource.
			get { try { return obj.GetSource(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetSource(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The image type.
		/// </summary>
		/// <remarks>
		/// This property represents the type of image that File or Data refer to.
		/// 
		/// This value is the MIME-type to display in the HTML.
		/// </remarks>
		[DefaultValue("")]
		public string ImageType { 
			// ImageType maps to the inner content accessors, GetContent and SetContent.
			get { try { return obj.GetContent(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetContent(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Same disposal rule as Header. After Dispose, property reads throw
		/// NullReferenceException.
		/// </summary>
		public void Dispose() { if(obj!=null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose(); obj = null; }
		/// <summary>
		/// Wraps a clone of the inner BinaryValue.
		/// </summary>
		public object Clone() { return new HTMLImage((BinaryValue)obj.Clone()); }
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps(); return new string[0]; }
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize(); }
	}
	#pragma warning restore 1591, 0108, 0114



	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Same list pattern as GroupInfoList, but the store holds BinaryValue objects and callers see
	/// HTMLImage wrappers.
	/// </summary>
	public sealed class HTMLImageList: ICloneable, IList<HTMLImage>, ICollection, IList {
		private IList m_List;
		private bool readOnly;
		internal HTMLImageList(IList list, bool readOnly) { m_List = list; this.readOnly = readOnly; }
		public void Add(HTMLImage value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Add(UnwrapHelper(value)); }
		public bool Contains(HTMLImage value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(HTMLImage value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, HTMLImage value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		public bool Remove(HTMLImage value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } bool r = (m_List.Contains(UnwrapHelper(value))); m_List.Remove(UnwrapHelper(value)); return r; }
		public void CopyTo(HTMLImage[] array, int index) { IEnumerator enumerator = (IEnumerator)this.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(enumerator.Current, index++); }
		public IEnumerator<HTMLImage> GetEnumerator() { return new HTMLImageEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		public int Add(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } return (m_List.Add(UnwrapHelper(value))); }
		public bool Contains(Object value) { return (m_List.Contains(UnwrapHelper(value))); }
		public int IndexOf(Object value) { return (m_List.IndexOf(UnwrapHelper(value))); }
		public void Insert(int index, Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Insert(index, UnwrapHelper(value)); }
		Object IList.this[int index] { get { return WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		public void Remove(Object value) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Remove(UnwrapHelper(value)); }
		public void CopyTo(Array array, int index) { IEnumerator enumerator = m_List.GetEnumerator(); while(enumerator.MoveNext() && index < array.Length) array.SetValue(WrapHelper(enumerator.Current), index++); }
		/// <summary>
		/// Wrapping builds an HTMLImage around the stored BinaryValue, and unwrapping returns the
		/// adopted BinaryValue.
		/// </summary>
		private static object Wrap(object o) { if(o is HTMLImage) return (HTMLImage)o; else return new HTMLImage((BinaryValue)o); }
		private static object Unwrap(object o) { if(o is BinaryValue) return (BinaryValue)o; else return ((HTMLImage)o).Unwrap(); }
		private object WrapHelper(object o) { if (o == null) { return null; } return Wrap(o); }
		private object UnwrapHelper(object o) { if (o == null) { return null; } return Unwrap(o); }
		public int Count { get { return m_List.Count; } }
		int ICollection<HTMLImage>.Count { get { return this.Count; } }
		int ICollection.Count { get { return this.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }             
		public object SyncRoot { get { return m_List.SyncRoot; } }                       
		/// <summary>
		/// Adds clones of the source images. A read-only target throws on the first item.
		/// </summary>
		public void AddRange(HTMLImageList coll) { foreach (HTMLImage v in coll) Add((HTMLImage)v.Clone()); }
		public void Clear() { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.Clear(); }
		void System.Collections.Generic.ICollection<HTMLImage>.Clear() { this.Clear(); }
		void System.Collections.IList.Clear() { this.Clear(); }
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }
		public bool IsReadOnly { get { return readOnly; } }
		bool System.Collections.Generic.ICollection<HTMLImage>.IsReadOnly { get { return this.IsReadOnly; } }
		bool System.Collections.IList.IsReadOnly { get { return this.IsReadOnly; } }
		public void RemoveAt(int index) { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List.RemoveAt(index); }
		void System.Collections.Generic.IList<HTMLImage>.RemoveAt(int index) { this.RemoveAt(index); }
		void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }
		public HTMLImage this[int index] { get { return (HTMLImage)WrapHelper(m_List[index]); } set { if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); } m_List[index] = UnwrapHelper(value); } }
		IEnumerator IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap)); }
		/// <summary>
		/// Copies each image through HTMLImage.Clone and keeps null entries and the read-only flag.
		/// </summary>
		public Object Clone() { ObjectList encl = new ObjectList(); for (int i = 0; i < this.Count; i++) { encl.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); } return new HTMLImageList(encl, readOnly); }
	}
	#pragma warning restore 1591, 0108, 0114



	#pragma warning disable 1591, 0108, 0114
	/// <summary>
	/// Converts BinaryValue elements to HTMLImage objects when Current is read. Dispose only drops
	/// the reference.
	/// </summary>
	public class HTMLImageEnumerator: IEnumerator<HTMLImage>, System.IDisposable {
		private IEnumerator m_Enumerator;
		private WrapDelegate Wrap;
		internal HTMLImageEnumerator(IEnumerator enumerator, WrapDelegate wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(object o) { if (o == null) { return null; } return this.Wrap((object)o); }
		public HTMLImage Current { get { return (HTMLImage)(this.WrapHelper(m_Enumerator.Current)); } }
		object IEnumerator.Current { get { return this.WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		public void Dispose() { m_Enumerator = null; }
	}
	#pragma warning restore 1591, 0108, 0114



	/// <summary>
	/// Object representing an HTTP cookie.
	/// </summary>
	/// <remarks>
	/// An HTTP cookie is a name/value pair sent by the server, which the client is expected to store and return on subsequent transactions.
	/// </remarks>
	#pragma warning disable 1591, 0108, 0114
	public class HTTPCookie: ICloneable, IDescriptor, System.IDisposable {
		/// <summary>
		/// Cookie resolves to CertificateTools.Cookie through the using alias at the top of the
		/// namespace.
		/// </summary>
		private Cookie obj;
		public HTTPCookie() { obj = new Cookie(); }
		public HTTPCookie(string name, string value) { obj = new Cookie(name, value); }
		/// <summary>
		/// Adopts the given Cookie without copying it, so edits made through this wrapper change
		/// that instance.
		/// </summary>
		internal HTTPCookie(Cookie obj) { this.obj = obj;}
		internal Cookie Unwrap() { return obj; }
		/// <summary>
		/// The cookie domain.
		/// </summary>
		[DefaultValue("")]
		public string Domain { 
			// Domain, Expiration, Path and Secure have getters only. Name and Value are the only
			// members that can change the cookie.
			get { try { return obj.GetDomain(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The expiration date of the cookie.
		/// </summary>
		[DefaultValue("")]
		public string Expiration { 
			// The expiration is returned exactly as GetExpires gives it, as a string, with no
			// parsing into a date here.
			get { try { return obj.GetExpires(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The cookie name.
		/// </summary>
		[DefaultValue("")]
		public string Name { 
			get { try { return obj.GetName(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetName(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The cookie path.
		/// </summary>
		[DefaultValue("")]
		public string Path { 
			get { try { return obj.GetPath(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Whether the cookie must be sent through a secure protocol.
		/// </summary>
		[DefaultValue(false)]
		public bool Secure { 
			// Secure is read from IsSecure and is wrapped with the same
			// MailException-to-IPWorksException translation as the other getters.
			get { try { return obj.IsSecure(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// The cookie value.
		/// </summary>
		[DefaultValue("")]
		public string Value { 
			get { try { return obj.GetValue(); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
			set { try { obj.SetValue(value); } 
					catch(MailException _e) { throw new IPWorksException(_e); } }
		}
		/// <summary>
		/// Disposes the inner Cookie only if it implements IDisposable, then drops it.
		/// </summary>
		public void Dispose() { if(obj!=null && (object)obj is System.IDisposable) ((System.IDisposable)(object)obj).Dispose(); obj = null; }
		/// <summary>
		/// Wraps a clone of the inner Cookie rather than sharing it.
		/// </summary>
		public object Clone() { return new HTTPCookie((Cookie)obj.Clone()); }
		/// <summary>
		/// Returns an empty array when the inner Cookie does not implement IDescriptor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string[] GetDescriptiveProps() { if ((object)obj is IDescriptor) return ((IDescriptor)(object)obj).GetDescriptiveProps(); return new string[0]; }
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool GetShouldSerialize() { return ((object)obj is IDescriptor) && ((IDescriptor)(object)obj).GetShouldSerialize(); }
	}
	#pragma warning restore 1591, 0108, 0114
}
