using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;
using System.Collections;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
    ///<summary>
    ///  <para>The RSSItem type is used to model an item to publish.</para>
    ///</summary>
    public class RSSItem: TlsHandshake.IDescriptor, ICloneable, IDisposable
    {
    

		/// <summary>
		/// The internal item that every property reads and writes. It is null after Dispose, so
		/// from then on the accessors and Clone throw NullReferenceException instead of
		/// IPWorksException.
		/// </summary>
		private TlsHandshake.RssItem obj;

        ///<summary> 
        ///  <para>Creates a new instance of this type.</para>
        ///</summary>
        public RSSItem() {
            obj = new TlsHandshake.RssItem();
        }
        #pragma warning disable

		///<summary>This constructor is provided to allow simple setting of common RSS item properties during instantiation.</summary>
		public RSSItem(string title, string description)
		{
			obj = new TlsHandshake.RssItem(title, description);
		}
		#pragma warning restore

        /// <summary>
        /// Wraps the given internal item without copying it. Edits made through this wrapper show
        /// up wherever that same item is held, such as in a list's backing store.
        /// </summary>
        internal RSSItem(TlsHandshake.RssItem obj) {
            this.obj = obj;
        }

		/// <summary>
		/// Returns the same internal instance, not a copy. Lists store this object rather than the
		/// wrapper.
		/// </summary>
		internal TlsHandshake.RssItem Unwrap() { return obj; }

        /// <summary>
        ///   <para>The email address of the author of this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the email address of the author of this item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Author {
            get {
				// Only MailException is turned into IPWorksException here; any other exception
				// passes through unchanged. Every accessor below follows the same pattern.
				try{
					return obj.GetAuthor();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetAuthor(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>Include the item in one or more categories.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string used to list the categories that this item belongs to.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Category {
            get {
				try{
					return obj.GetCategory();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetCategory(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>A URL specifying the location of the category taxonomy this item belongs to.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying a URL to the taxonomy document that defines the list of categories from which the <see cref='RSSItem.Category'/>
		/// is chosen.  See the description of <see cref='RSSItem.Category'/> for more information.</para>
        ///</remarks>
        [DefaultValue("")]
        public string CategoryDomain {
            get {
				try{
					return obj.GetCategoryDomain();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetCategoryDomain(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>A URL specifying the location of comments and discussion concerning this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the URL of the item's comments page.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Comments {
            get {
				try{
					return obj.GetComments();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetComments(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The description of the item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying a description of the item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Description {
            get {
				try{
					return obj.GetDescription();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetDescription(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The file size of the media enclosure contained in this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the size (in bytes) of the media enclosure contained within this item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string EnclosureLength {
            get {
				try{
					return obj.GetEnclosureLength();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetEnclosureLength(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The MIME type of the media enclosure contained in this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the MIME type of the media enclosure contained within this item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string EnclosureType {
            get {
				try{
					return obj.GetEnclosureType();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetEnclosureType(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>A URL pointing to the media enclosure contained in this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying a URL pointing to the media enclosure contained within this item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string EnclosureUrl {
            get {
				try{
					return obj.GetEnclosureUrl();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetEnclosureUrl(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>A globally unique identifier for this item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying a globally unique identifier for this item.</para>
        ///  <para>This property can also be specified as a URL (see <see cref='RSSItem.GuidIsPermaLink'/>).</para>
        ///</remarks>
        [DefaultValue("")]
        public string Guid {
            get {
				try{
					return obj.GetGuid();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetGuid(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>Specifies if the <see cref='RSSItem.Guid'/> is a URL.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A Boolean value indicating if the <see cref='RSSItem.Guid'/> is a URL. The default value is <b>true</b>, indicating the <see cref='RSSItem.Guid'/> is a URL.</para>
        ///</remarks>
        [DefaultValue(true)]
        public bool GuidIsPermaLink {
            get {
				try{
					return obj.GetGuidIsPermaLink();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetGuidIsPermaLink(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The raw item XML to publish.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string containing the raw XML for the RSS item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string ItemXML {
            get {
				try{
					return obj.GetXml();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            // Writes go through ParseXml rather than storing the string. A parse failure reported
            // as MailException therefore surfaces as IPWorksException, like any other setter
            // error.
            set {
				try{
					obj.ParseXml(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The URL of the item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the URL of the item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Link {
            get {
				try{
					return obj.GetLink();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetLink(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>Indicates when this item was published.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string indicating when this item was published.</para>
        ///</remarks>
        [DefaultValue("")]
        public string PubDate {
            get {
				try{
					return obj.GetPubDate();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetPubDate(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The name of the RSS which this item originated from.</para>
        ///</summary>
        [DefaultValue("")]
        public string Source {
            get {
				try{
					return obj.GetSource();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetSource(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The XML URL to the RSS that this item originated from.</para>
        ///</summary>
        [DefaultValue("")]
        public string SourceURL {
            get {
				try{
					return obj.GetSourceUrl();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetSourceUrl(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }

        /// <summary>
        ///   <para>The title of the item.</para>
        ///</summary>
        /// <remarks>
        ///  <para>A string specifying the title of the item.</para>
        ///</remarks>
        [DefaultValue("")]
        public string Title {
            get {
				try{
					return obj.GetTitle();
				}catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
            set {
				try{
					obj.SetTitle(value);
				}
				catch(TlsHandshake.MailException ex){
					throw new IPWorksException((TlsHandshake.MailException) ex);
				}
            }
        }


		/// <summary>
		///  <para>Releases the wrapped item.</para>
		/// </summary>
		public void Dispose() {
			// The internal item is disposed only when it implements IDisposable. A wrapper taken
			// from a list shares that instance with the list, so disposing it also disposes the
			// entry the list still holds. A second call does nothing because obj is already null.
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
			// After Dispose, obj is null, the type test fails and an empty array is returned.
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
			// Returns false when obj is null or does not implement IDescriptor.
			return (obj is TlsHandshake.IDescriptor && (obj as TlsHandshake.IDescriptor).GetShouldSerialize());
		}


		/// <summary>
		///  <para>Copies all the property values of this RSSItem to a new copy.</para>
		/// </summary>
		public object Clone()
		{
			// Wraps the internal item's own clone, so the result holds a different internal
			// instance from this one.
			return new RSSItem((TlsHandshake.RssItem) obj.Clone());
		}

		
	}

    ///<summary>A simple list of RSSItem.</summary>
	public sealed class RSSItemList : ICloneable, IList<RSSItem>, IList
	{

		/// <summary>
		/// Holds internal RssItem objects, never RSSItem wrappers. Items are unwrapped on the way
		/// in and wrapped on the way out.
		/// </summary>
		private IList m_List;
		/// <summary>
		/// Fixed at construction. Every mutating member checks it first and throws
		/// NotSupportedException, while reads always work.
		/// </summary>
		private bool readOnly;

		internal RSSItemList (IList list, bool readOnly)
		{
			m_List = list;
			this.readOnly = readOnly;
		}

		#region IList<RSSItem> Members

		public void Add(RSSItem value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Add(UnwrapHelper(value));
		}

		
		public bool Contains(RSSItem value) {
			// Compares the unwrapped internal objects. A different wrapper built over the same
			// internal item as a list entry is therefore still found.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(RSSItem value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, RSSItem value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(RSSItem value) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			// The non-generic Remove returns nothing, so presence is checked first to produce the
			// bool result.
			bool result = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value)); return result;
		}

		public void CopyTo(RSSItem[] array, int index) {
			IEnumerator ator = GetEnumerator();
			// Stops at the end of the array without throwing, and entries that do not fit are left
			// out. The typed enumerator already yields RSSItem, and Wrap passes those through
			// unchanged.
			while (ator.MoveNext() && index < array.Length) 
				array.SetValue(WrapHelper(ator.Current), index++);
		}

		public IEnumerator<RSSItem> GetEnumerator() {
			return new RSSItemEnumerator(m_List.GetEnumerator(), Wrap);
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
		/// Builds a new wrapper on every call. Repeated reads of one index give distinct RSSItem
		/// instances over the same internal item.
		/// </summary>
		static object Wrap(object o) {
			return (o is RSSItem) ? o : new RSSItem((TlsHandshake.RssItem) o);
		}
		/// <summary>
		/// Accepts either form, so both internal items and wrappers can be passed in. Any other
		/// type fails the cast with InvalidCastException.
		/// </summary>
		static object Unwrap(object o) {
			return (o is TlsHandshake.RssItem) ? o : ((RSSItem) o).Unwrap();
		}

		/// <summary>
		/// Null maps to null in both directions, so null entries can be stored and read back.
		/// </summary>
		private object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		private object UnwrapHelper(object o) {
			return o == null ? null : Unwrap(o);
		}

		#region ICollection Members

		public int Count { get { return m_List.Count; } }
		int ICollection<RSSItem>.Count { get { return this.Count; } }
		public bool IsSynchronized { get { return m_List.IsSynchronized; } }
		public object SyncRoot { get { return m_List.SyncRoot; } }

		public void AddRange(RSSItemList coll) {
            // Each item is cloned before it is added, so this list receives copies rather than the
            // source's internal items. On a read-only list, Add throws on the first item, but an
            // empty source adds nothing and does not throw.
            foreach (RSSItem item in coll) Add((RSSItem) item.Clone());
		}

		public void Clear() {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		} 
		void ICollection<RSSItem>.Clear() {
			this.Clear();
		}
		void IList.Clear() {
			this.Clear();
		}
		#endregion

		#region IList Members
	
		public bool IsFixedSize { get { return m_List.IsFixedSize; } }

		public bool IsReadOnly { get { return readOnly; } }
		bool ICollection<RSSItem>.IsReadOnly { get { return this.IsReadOnly; } }
		bool IList.IsReadOnly { get { return this.IsReadOnly; } }

		public void RemoveAt(int index) {
			if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		void IList<RSSItem>.RemoveAt(int index) {
			this.RemoveAt(index);
		}
		public RSSItem this[int index] {
			get {
				// Only the wrapper is new on each read. Setting properties on the returned RSSItem
				// changes the stored entry.
				return (RSSItem) WrapHelper(m_List[index]);
			}
			set {
				if(readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
            }
		}
		#endregion
		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator() {
			return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), Wrap);
		}

		#endregion

		#region ICloneable Members

		///<summary>Copies this RSSItemList and all the objects in it.</summary>
		public object Clone() {
			// Builds a fresh backing list of cloned items and keeps the read-only flag, so the
			// copy is as writable or read-only as this list.
			Common.ObjectList clonedObjects = new Common.ObjectList();
			for(int i = 0; i < this.Count; i++)
				clonedObjects.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			return new RSSItemList(clonedObjects, readOnly);
		}

		#endregion
	}
	/// <summary>
	/// A simple enumerator of RSSItems.
	/// </summary>
	public class RSSItemEnumerator : IEnumerator<RSSItem>
    {
		private IEnumerator m_Enumerator;
		/// <summary>
		/// Applied to each element as it is read. For the lists above, this is their static Wrap.
		/// </summary>
		private TlsHandshake.WrapDelegate Wrap;

		internal RSSItemEnumerator (IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
			m_Enumerator = enumerator;
			Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			return o == null ? null : Wrap(o);
		}

		#region IEnumerator<RSSItem> Members

		/// <summary>
		/// Wraps on every read, so two reads of Current at the same position return different
		/// wrapper instances.
		/// </summary>
		public RSSItem Current { get { return (RSSItem) WrapHelper(m_Enumerator.Current); } }
		
		#endregion

		#region IEnumerator Members

		object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public bool MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }

		#endregion

		#region IDisposable Members

		public void Dispose() {
			// Only drops the reference. Calling MoveNext, Current or Reset afterwards throws
			// NullReferenceException.
			m_Enumerator = null;
		}

		#endregion
	}
}
