using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks
{
	// Represents an RSS item.
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class RSSItem : System.ICloneable, System.IDisposable, CertificateTools.IDescriptiveProps
	{
		/// <summary>
		/// Every property below forwards to this object and turns a NativeException into
		/// IPWorksException, so callers see only the library's public exception type.
		/// </summary>
		private CertificateTools.RssItem obj;
		
		public RSSItem()
		{
			obj = new CertificateTools.RssItem();
		}
		
		public RSSItem(string title, string description)
		{
			obj = new CertificateTools.RssItem(title, description);
		}

		/// <summary>
		/// Shares the given object rather than copying it. The list wrappers build items this way,
		/// so property changes on a wrapped element reach the stored item.
		/// </summary>
		internal RSSItem(CertificateTools.RssItem obj)
		{
			this.obj = obj;
		}

		internal CertificateTools.RssItem Unwrap()
		{
			return obj;
		}

		/// <summary>
		/// Email address of the author of this item.
		/// </summary>
		[DefaultValue("")]
		public string Author 
		{
			// Exceptions other than NativeException are not translated, including the
			// NullReferenceException raised after Dispose.
			get {
				try {
					return obj.GetAuthor();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetAuthor(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Includes the item in one or more categories.
		/// </summary>
		[DefaultValue("")]
		public string Category 
		{
			get {
				try {
					return obj.GetCategory();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCategory(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// URL or domain name that describes the category's taxonomy.
		/// </summary>
		[DefaultValue("")]
		public string CategoryDomain 
		{
			get {
				try {
					return obj.GetCategoryDomain();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCategoryDomain(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// URL of a page for comments relating to the item, if any.
		/// </summary>
		[DefaultValue("")]
		public string Comments 
		{
			get {
				try {
					return obj.GetComments();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetComments(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The item's description, which contains the main body of text
		/// </summary>
		[DefaultValue("")]
		public string Description 
		{
			get {
				try {
					return obj.GetDescription();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetDescription(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The size of the file in enclosure URL, in bytes.
		/// </summary>
		[DefaultValue("")]
		public string EnclosureLength 
		{
			// Kept as a string and passed through untouched. No numeric parsing or range check
			// happens here.
			get {
				try {
					return obj.GetEnclosureLength();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetEnclosureLength(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The standard MIME type of the file in enclosure URL.
		/// </summary>
		/// <remarks>
		/// The enclosure Type (or MIME Type, or Media Type) is optional and should only be set if it is well known. If it is unknown the best case is to leave this property as an empty string, and worst case is to use application/octet-stream, which is the MIME type for binary files. Other common values are audio/mpeg for MP3 files and image/jpeg for JPG files.
		/// </remarks>
		[DefaultValue("")]
		public string EnclosureType 
		{
			get {
				try {
					return obj.GetEnclosureType();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetEnclosureType(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// URL of the file that this item references.
		/// </summary>
		[DefaultValue("")]
		public string EnclosureUrl 
		{
			get {
				try {
					return obj.GetEnclosureUrl();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetEnclosureUrl(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A string that uniquely identifies the item.
		/// </summary>
		[DefaultValue("")]
		public string Guid 
		{
			get {
				try {
					return obj.GetGuid();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetGuid(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Unlike the string fields, this defaults to true. It maps to the inner IsPermaLink flag.
		/// </summary>
		[DefaultValue(true)]
		public bool GuidIsPermaLink 
		{
			get {
				try {
					return obj.GetIsPermaLink();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetIsPermaLink(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Allows the entire item XML to be set or read. Use this to set multiple fields into the element or to access the entire element.
		/// </summary>
		/// <remarks>
		/// If your desired value contains more than just character data, use the ItemXML property. This allows you to set multiple fields into the element at once, or to access the entire element. If you wish to set ItemXML, pass an XML-formatted string containing tags for the attributes you need.
		/// <para></para>
		/// The returned/passed-in value should be constructed as in this example:
		/// <para></para>
		/// &lt;item&gt;
		/// <para></para>
		/// &nbsp;&nbsp;&lt;title&gt;&lt;![CDATA[My <b>Test</b> Title]]>&lt;/title&gt;
		/// <para></para>
		/// &nbsp;&nbsp;&lt;description&gt;&lt;![CDATA[The <b>Description</b> is a long string]]>&lt;/description&gt;
		/// <para></para>
		/// &nbsp;&nbsp;&lt;category&gt;&lt;![CDATA[Software Design]]>&lt;/category&gt;
		/// <para></para>
		/// &nbsp;&nbsp;&lt;pubDate&gt;Tue, 19 May 2015 14:01:56 GMT&lt;/pubDate&gt;
		/// <para></para>
		/// &lt;/item&gt;
		/// <para></para>
		/// The ItemXML will always start with &lt;item&gt; and end with &lt;/item&gt;. It may contain any or all of the following tags: title, description, item, comments, pubdate, guid, source, author, and category.
		/// </remarks>
		[DefaultValue("")]
		public string ItemXML 
		{
			get {
				try {
					return obj.GetXml();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					// Loads the whole element in one call, so several fields can change at once. A
					// failure reported by the native layer surfaces as IPWorksException.
					obj.LoadXml(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// URL of the web page for the item.
		/// </summary>
		[DefaultValue("")]
		public string Link 
		{
			get {
				try {
					return obj.GetLink();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetLink(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Date of the item's publication.
		/// </summary>
		[DefaultValue("")]
		public string PubDate 
		{
			get {
				try {
					return obj.GetPubDate();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetPubDate(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A string to describe the RSS feed of the item.
		/// </summary>
		/// <remarks>
		/// If the item was copied from an existing RSS feed, you can use this element to indicate the feed's original source and give attribution for the content.
		/// </remarks>
		[DefaultValue("")]
		public string Source 
		{
			get {
				try {
					return obj.GetSource();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetSource(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The URL of the RSS channel where this item first appeared.
		/// </summary>
		/// <remarks>
		/// If the item was copied from an existing RSS feed, you can use this element to indicate where the feed's original source is hosted.
		/// </remarks>
		[DefaultValue("")]
		public string SourceURL 
		{
			get {
				try {
					return obj.GetSourceUrl();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetSourceUrl(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The title of the item.
		/// </summary>
		[DefaultValue("")]
		public string Title 
		{
			get {
				try {
					return obj.GetTitle();
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetTitle(value);
				}
				catch(CertificateTools.NativeException e)
				{
					throw new IPWorksException(e);
				}
			}
		}


		public void Dispose() 
		{
			// Setting obj to null makes a second Dispose a no-op. Any later property access or
			// Clone fails with NullReferenceException.
			if((obj != null) && (obj is System.IDisposable))
				((System.IDisposable)obj).Dispose();
			obj = null;		
		}

		public object Clone()
		{
			// Wraps a clone of the inner object rather than sharing it with this item.
			return new RSSItem((CertificateTools.RssItem)obj.Clone());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Hidden from IntelliSense. Returns an empty array when the inner object does not
			// implement IDescriptiveProps, which includes after Dispose, since null fails the type
			// test.
			if(obj is CertificateTools.IDescriptiveProps)
				return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps();
			return new string[] {};
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			if(obj is CertificateTools.IDescriptiveProps)
				return ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize();
			// Uses the same fallback as above: false when the interface is unsupported or the item
			// is disposed.
			return false;
		}



	}

	// Strongly typed collection of RSSItem
	public sealed class RSSItemList : System.ICloneable, IList<RSSItem>, IList
	{
		// Private members
		private IList m_List;
		/// <summary>
		/// Follows the same design as RSSChannelList: stores unwrapped CertificateTools.RssItem
		/// objects, and readOnly is a wrapper-only flag.
		/// </summary>
		private bool readOnly;

		// Public functions
		
		internal RSSItemList(IList list, bool readOnly) 
		{
			// Keeps the list by reference, not as a copy, so changes are shared with whoever built
			// the list.
			m_List = list;
			this.readOnly = readOnly;
		}

		// IList<T> interface
		public void Add(RSSItem value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Only this Add translates NativeException. Insert, Remove and the indexer setter let
			// it pass unchanged.
			try
			{
				m_List.Add(UnwrapHelper(value));
			}
			catch(CertificateTools.NativeException e)
			{
				throw new IPWorksException(e);
			}			
		}

		public bool Contains(RSSItem value)
		{
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(RSSItem value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, RSSItem value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(RSSItem value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			// Presence is checked first because IList.Remove returns nothing. An absent item
			// returns false and changes nothing.
			bool ret = m_List.Contains(UnwrapHelper(value));
		    m_List.Remove(UnwrapHelper(value));
			return ret;
		}

		public void CopyTo(RSSItem[] array, int index)
		{
			IEnumerator e = this.GetEnumerator();
			// Ends silently when the array runs out instead of throwing. Elements past the end are
			// skipped.
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);						
		}

		// IEnumerable<T>
		public IEnumerator<RSSItem> GetEnumerator()
		{
			// Each Current read builds an RSSItem around the stored object, so two reads need not
			// return the same reference.
			return new RSSItemEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(RSSItemList.Wrap));
		}

		// IList interface
		public int Add(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));	
		}

		public bool Contains(object value)
		{
			return m_List.Contains(UnwrapHelper(value));	
		}

		public int IndexOf(object value)
		{
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));			
		}

		object IList.this[int index]  
		{
			get 
			{
				return WrapHelper(m_List[index]);				
			}
			set 
			{
				if (readOnly)
					throw new System.NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
				
			}
		}

		public void Remove(object value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(System.Array array, int index)
		{
			IEnumerator e = m_List.GetEnumerator();
			while (e.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(e.Current), index++);									
		}

		// Helper methods
		static object Wrap(object o)
		{
			// Values that are already wrapped pass through, as do raw ones in Unwrap. Any other
			// type throws InvalidCastException.
			if (o is RSSItem)
				return o;
			else
				return new RSSItem((CertificateTools.RssItem)o);
		}
		
		static object Unwrap(object o)
		{
			if (o is CertificateTools.RssItem)
				return o;
			else
				return ((RSSItem)o).Unwrap();
		}

		/// <summary>
		/// Null stays null in both directions.
		/// </summary>
		object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		object UnwrapHelper(object o)
		{
			if (o != null)
				return Unwrap(o);
			else
				return null;
		}

		// Properties

		// ICollection interface
		public int get_Count()
		{
			return m_List.Count;
		}

		int ICollection<RSSItem>.Count  
		{
			get => this.get_Count();
		}

		int ICollection.Count  
		{
			get => this.get_Count();
		}

		public bool get_IsSynchronized()
		{
			return m_List.IsSynchronized;
		}

		bool ICollection.IsSynchronized  
		{
			get => this.get_IsSynchronized();
		}

		public object get_SyncRoot()
		{
			return m_List.SyncRoot;
		}

		object ICollection.SyncRoot  
		{
			get => this.get_SyncRoot();
		}

		// Additional convenience functions
		
		public void AddRange(RSSItemList coll)
		{
			// Adds clones, so no element is shared between lists. On a read-only list the first
			// Add throws.
			foreach (RSSItem item in coll)
				Add((RSSItem)item.Clone());
		}

		public void Clear()
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");

			m_List.Clear();
		}

		void ICollection<RSSItem>.Clear() => this.Clear();
		void IList.Clear() => this.Clear();
		public bool get_IsFixedSize()
		{
			return m_List.IsFixedSize;
		}

		bool IList.IsFixedSize  
		{
			get => this.get_IsFixedSize();
		}

		public bool get_IsReadOnly()
		{
			// Reflects only the wrapper flag, not the underlying list.
			return readOnly;
		}

		bool ICollection<RSSItem>.IsReadOnly  
		{
			get => this.get_IsReadOnly();
		}

		bool IList.IsReadOnly  
		{
			get => this.get_IsReadOnly();
		}

		public void RemoveAt(int index)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void IList<RSSItem>.RemoveAt(int index) => this.RemoveAt(index);
		void IList.RemoveAt(int index) => this.RemoveAt(index);
		/***********************************************************************************/
		// Strongly typed element access, named for aesthetics.

		public RSSItem get_Item(int index)
		{
			return (RSSItem)WrapHelper(m_List[index]);
		}

		public void set_Item(int index, RSSItem value)
		{
			if (readOnly)
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			m_List[index] = UnwrapHelper(value);
		}

		RSSItem IList<RSSItem>.this[int index]  
		{
			get => this.get_Item(index);
			set => this.set_Item(index, value);
		}

		// IEnumerable Interface
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new CertificateTools.WrappingEnumerator(m_List.GetEnumerator(), new CertificateTools.ObjectTransform(Wrap));
		}

		public object Clone()
		{
			// Makes a deep copy with the same read-only flag, so a clone of a read-only list is
			// read-only too.
			Asn1Support.ObjectList list = new Asn1Support.ObjectList();			
			for(int i = 0; i < this.get_Count(); i++) {
				list.Add(this.get_Item(i) == null ? null : UnwrapHelper(this.get_Item(i).Clone()));
			}
			return new RSSItemList(list, this.readOnly);
		}
	}

	public class RSSItemEnumerator : IEnumerator<RSSItem>
	{

		// Private members
		private IEnumerator m_Enumerator;
		private CertificateTools.ObjectTransform Wrap;
		
		// IEnumerator interface
		internal RSSItemEnumerator(IEnumerator enumerator, CertificateTools.ObjectTransform wrap)
		{
			m_Enumerator = enumerator;			
			Wrap = wrap;
		}

		protected object WrapHelper(object o)
		{
			if (o != null)
				return Wrap(o);
			else
				return null;
		}

		public RSSItem get_Current()
		{
			return (RSSItem)WrapHelper(m_Enumerator.Current);
		}

		RSSItem IEnumerator<RSSItem>.Current => this.get_Current();
		object IEnumerator.Current => WrapHelper(m_Enumerator.Current);
		public bool MoveNext()
		{
			return m_Enumerator.MoveNext();
		}

		public void Reset()
		{
			m_Enumerator.Reset();
		}

		public void Dispose()
		{
			// Only drops the reference, so the enumerator can't be used after this.
			m_Enumerator = null;
		}
	}

}
