using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks{
	/// <summary>
	///   The RSSChannel type is used to represent an RSS channel and all of the pertinant information associated with that RSS Channel.
	/// </summary>
	/// <remarks>This type is used to send and receive RSS Channel objects.</remarks>
	public class RSSChannel : System.ICloneable, IDisposable, IDescriptor {
		/// <summary>
		/// The properties read and write this internal object directly. It becomes null after
		/// Dispose, and from then on every property and Clone throw NullReferenceException.
		/// </summary>
		private RssChannel obj;

		/// <summary>
		///   Creates a new instance of the type.
		/// </summary>
		public RSSChannel() {
			obj = new RssChannel();
		}

		/// <summary>
		///   Creates a new instance of the type and initializes it with the given values.
		/// </summary>
		public RSSChannel(string title, string description) {
			obj = new RssChannel(title, description);
		}

		/// <summary>
		/// Wraps the given object without copying it, so this RSSChannel shares state with every
		/// other holder of the same RssChannel, including a list it was read from.
		/// </summary>
		internal RSSChannel(RssChannel obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Returns the live internal object, not a copy. RSSChannelList stores this object rather
		/// than the wrapper.
		/// </summary>
		internal RssChannel Unwrap() {
			return obj;
		}

		/// <summary>
		/// Specifies one or more categories that the channel belongs to.
		/// </summary>
		/// <remarks>
		/// This property specifies one or more categories that the channel belongs to. 
		/// 
		/// Specifies one or more categories that the channel belongs to. If specifying a hierarchic category, separate each category with a slash (/).
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Category {
			// A hierarchic category stays one string with slashes inside it, for example
			// "News/Science". This wrapper does not split it.
			get {
				try {
					// Only MailException is translated into IPWorksException, and any other
					// exception type passes through unchanged. Every property below follows the
					// same pattern.
					return obj.GetCategory();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCategory(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Specifies a string that identifies the categorization taxonomy.
		/// </summary>
		/// <remarks>
		/// Specifies a string that identifies the categorization taxonomy.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string CategoryDomain {
			get {
				try {
					return obj.GetCategoryDomain();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCategoryDomain(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The copyright notice for content in the channel.
		/// </summary>
		/// <remarks>
		/// Stores the copyright notice for content in the channel.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Copyright {
			get {
				try {
					return obj.GetCopyright();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetCopyright(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Describes the channel.
		/// </summary>
		/// <remarks>
		/// Stores a description about the channel.
		///  
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Description {
			get {
				try {
					return obj.GetDescription();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetDescription(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The URL that points to the documentation of the format used in the RSS file.
		/// </summary>
		/// <remarks>
		/// This property stores the URL that points to the documentation of the format used in the RSS file. 
		/// 
		/// </remarks>
		[DefaultValueAttribute("http://backend.userland.com/rss2")]
		public string Docs {
			// DefaultValueAttribute only informs designers and serializers and never assigns Docs.
			// The starting value comes from the RssChannel constructors.
			get {
				try {
					return obj.GetDocs();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetDocs(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The RSS Creator.
		/// </summary>
		/// <remarks>
		/// Indicates the RSS Creator.
		/// </remarks>
		[DefaultValueAttribute("IPWorks Version 8.0 RSS Component")]
		public string Generator {
			// As with Docs, the attribute does not set Generator. The starting value comes from
			// the RssChannel constructors.
			get {
				try {
					return obj.GetGenerator();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetGenerator(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Describes the channel image.
		/// </summary>
		/// <remarks>
		/// This property describes the channel image.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageDescription {
			get {
				try {
					return obj.GetImageDescription();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageDescription(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the height of the image.
		/// </summary>
		/// <remarks>
		/// Specifies the height of the image in pixels. The maximum value for Height is 400.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageHeight {
			get {
				// Held as a string and passed through unparsed. This wrapper checks neither the
				// 400-pixel limit from the remarks nor that the text is numeric.
				try {
					return obj.GetImageHeight();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageHeight(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The url for the link for the channel image.
		/// </summary>
		/// <remarks>
		/// Specifies the URL to associate with the channel image in RSS Aggregators or similar program.  When an RSS Aggregator processes the RSS Feed, it can use this URL to associate this URL with the RSS Feed. 
		/// 
		///   For example, when displaying the RSS Channel's image, the RSS Aggregator may use this URL as a link to the user's RSSChannel.Link specified above.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageLink {
			get {
				try {
					return obj.GetImageLink();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageLink(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The image's title.
		/// </summary>
		/// <remarks>
		/// This property gives the image's title.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageTitle {
			get {
				try {
					return obj.GetImageTitle();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageTitle(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The URL for the image to associate with the RSS channel.
		/// </summary>
		/// <remarks>
		/// Specifies the URL for the image containing information about the Channel that an RSS Aggregator may access.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageUrl {
			get {
				try {
					return obj.GetImageUrl();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageUrl(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the width of the image.
		/// </summary>
		/// <remarks>
		/// Specifies the width of the image in pixels.  The maximum value for this property is 144.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ImageWidth {
			get {
				// Held as a string and passed through unparsed. This wrapper checks neither the
				// 144-pixel limit from the remarks nor that the text is numeric.
				try {
					return obj.GetImageWidth();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetImageWidth(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The language the channel is written in.
		/// </summary>
		/// <remarks>
		/// Specifies the language the channel is written in.
		///  
		/// This property is optional. If it is not stored, it will not be part of the RSS feed.
		/// 
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Language {
			get {
				try {
					return obj.GetLanguage();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetLanguage(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The last time the content in the channel changed.
		/// </summary>
		/// <remarks>
		/// Indicates the last time the content in the channel changed.
		///  
		/// This elements uses the RFC 822 Date and Time specification for the format.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string LastBuildDate {
			get {
				// Expected in RFC 822 form, but this wrapper passes the text on without parsing
				// it.
				try {
					return obj.GetLastBuildDate();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetLastBuildDate(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// Contains a URL that points to the HTML website corresponding to the RSS feed.
		/// </summary>
		/// <remarks>
		/// This property contains a URL that points to the HTML website corresponding to the RSS feed.
		/// 
		/// If specified, this property requires a fully qualifed URL.  Ensure the URL contains the parent protocol such as http:// otherwise the feed will not show up on all RSS readers.
		/// 
		/// Additionally, if you use this property, make sure the URL is accessible.  Some RSS container readers will load this property and dig further in to your RSS feed.  If they do not find the page accessible, they will not load under any circumstances.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Link {
			get {
				// The text is passed on as given. A URL without a scheme is not rejected or
				// completed here.
				try {
					return obj.GetLink();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetLink(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The e-mail address of the editor for the RSS file.
		/// </summary>
		/// <remarks>
		/// This property stores the e-mail address of the editor for the RSS file. 
		/// 
		/// Stores the e-mail address for the person responsible for the editorial content
		/// </remarks>
		[DefaultValueAttribute("")]
		public string ManagingEditor {
			get {
				try {
					return obj.GetManagingEditor();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetManagingEditor(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The publication date for the content in the RSS feed.
		/// </summary>
		/// <remarks>
		/// This property stores the publication date for the content in the RSS feed. 
		/// 
		/// Indicates when the channel was published.  This element uses the RFC 822 Date and Time specification for the format.  For example, 'Mon, 29 Jan 2007 08:00:00 PST'.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string PubDate {
			get {
				// Expected in RFC 822 form, such as the example in the remarks, but this wrapper
				// does not parse or validate it.
				try {
					return obj.GetPubDate();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetPubDate(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A list of days the RSS Aggregator should skip.
		/// </summary>
		/// <remarks>
		/// This property stores a list of days the RSS Aggregator should skip. 
		/// 
		/// These days are not polled by an RSS Aggregator.  For example: Monday, Tuesday, and Wednesday.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string SkipDays {
			get {
				try {
					// Held as one string, and this wrapper enforces no separator or day-name
					// format.
					return obj.GetSkipDays();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetSkipDays(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// A list of hours the RSS Aggregator should skip.
		/// </summary>
		/// <remarks>
		/// Specifies the hours between 0 and 23 in GMT (Greenwich Mean Time).
		///  
		/// RSS Aggregators should not poll the channel during the specified hours.
		///  
		/// For example: "19,20,21"
		/// </remarks>
		[DefaultValueAttribute("")]
		public string SkipHours {
			get {
				// One comma-separated string such as "19,20,21", meaning the hours 19:00 to 21:59
				// GMT are skipped. Values outside 0 to 23 are not rejected here.
				try {
					return obj.GetSkipHours();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetSkipHours(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The Title of the channel.
		/// </summary>
		/// <remarks>
		/// Specifies the title of the channel.
		/// 
		/// An example of a channel title is, 'Most Recent Content'.
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Title {
			get {
				try {
					return obj.GetTitle();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetTitle(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// "Time to Live:" the number of minutes that indicates how long a channel can be cached before checking for an update.
		/// </summary>
		/// <remarks>
		/// This property specifies how long an RSS File can be cached before checking for an update.
		/// 
		/// Time to Live in minutes.
		///  
		/// For example, "65".
		/// </remarks>
		[DefaultValueAttribute("")]
		public string Ttl {
			get {
				// Minutes as a string: "65" means re-check after 65 minutes. Not parsed here, so
				// non-numeric text is passed on as given.
				try {
					return obj.GetTtl();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetTtl(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		/// The e-mail address of the person responsible for technical issues regarding the Channel.
		/// </summary>
		/// <remarks>
		/// This property stores the e-mail address of the person responsible for technical issues regarding the Channel. 
		/// 
		/// Stores the e-mail address for the person responsible for technical issues relating to the channel. 
		/// </remarks>
		[DefaultValueAttribute("")]
		public string WebMaster {
			get {
				try {
					return obj.GetWebMaster();
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
			set {
				try {
					obj.SetWebMaster(value);
				}
				catch (MailException e) {
					throw new IPWorksException(e);
				}
			}
		}

		/// <summary>
		///   Disposes of the type and makes it available for re-use.
		/// </summary>
		/// <remarks>
		///   Disposes of the type and makes it available for re-use.
		///   This method performs the same function as setting the type to null.
		/// </remarks>
		public void Dispose() {
			// The is test is false for null, so a second call only clears obj again.
			if (obj is IDisposable) {
				((IDisposable) obj).Dispose();
			}
			obj = null;
		}

		/// <summary>
		///   Clones the type.
		/// </summary>
		/// <remarks>
		///   Clones the type.  This method is not the same as setting one type to
		///   another.  Please see the Remarks section on IPWorks types for more
		///   information.
		/// </remarks>
		/// <returns>A clone of the type.</returns>
		public object Clone() {
			// The new RSSChannel wraps the object returned by RssChannel.Clone, not this one.
			// After Dispose this throws NullReferenceException.
			return new RSSChannel((RssChannel) obj.Clone());
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// After Dispose obj is null, so this test fails and an empty array is returned.
			if (obj is IDescriptor) {
				return ((IDescriptor) obj).GetDescriptiveProps();
			}
			return new string[0];
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// Returns false after Dispose, or when the internal object is not an IDescriptor.
			return ((obj is IDescriptor) && ((IDescriptor) obj).GetShouldSerialize());
		}
	}

	/// <summary>
	/// A typed view over a list that holds RssChannel objects. Every RSSChannel going in is
	/// unwrapped, and every element coming out is wrapped in a new RSSChannel. The read-only flag
	/// blocks only changes to the list: elements read out can still be changed through their
	/// properties.
	/// </summary>
	public sealed class RSSChannelList : System.ICloneable, IList<RSSChannel>, ICollection, IList {
		private IList m_List;
		private bool readOnly;
		internal RSSChannelList(IList list, bool readOnly) {
			m_List = list;
			this.readOnly = readOnly;
		}

		public void Add(RSSChannel value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			// Stores the wrapper's own internal object, not a copy, so later changes made through
			// value show up in the list. AddRange clones instead.
			m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(RSSChannel value) {
			// Compares internal objects, so two distinct RSSChannel instances wrapping the same
			// RssChannel count as equal.
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(RSSChannel value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, RSSChannel value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		public bool Remove(RSSChannel value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			// IList.Remove returns nothing, so presence is checked first to report whether
			// anything was removed.
			bool contains = m_List.Contains(UnwrapHelper(value));
			m_List.Remove(UnwrapHelper(value));
			return contains;
		}

		public void CopyTo(RSSChannel[] array, int index) {
			// GetEnumerator already wraps each element, and Wrap passes an RSSChannel through
			// unchanged, so nothing is wrapped twice.
			IEnumerator e = this.GetEnumerator();
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		public IEnumerator<RSSChannel> GetEnumerator() {
			return new RSSChannelEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}


		public int Add(object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			return m_List.Add(UnwrapHelper(value));
		}

		public bool Contains(object value) {
			return m_List.Contains(UnwrapHelper(value));
		}

		public int IndexOf(object value) {
			return m_List.IndexOf(UnwrapHelper(value));
		}

		public void Insert(int index, object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Insert(index, UnwrapHelper(value));
		}

		object IList.this[int index] {
			get {return WrapHelper(m_List[index]);}
			set {
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper(value);
			}
		}

		public void Remove(object value) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Remove(UnwrapHelper(value));
		}

		public void CopyTo(Array array, int index) {
			IEnumerator e = m_List.GetEnumerator();;
			// Copying stops without error when the array is full. For example, five elements
			// copied into a length-3 array at index 1 fill only slots 1 and 2.
			while(e.MoveNext() && index < array.Length)
				array.SetValue(WrapHelper(e.Current), index++);
		}

		/// <summary>
		/// Wrap and Unwrap accept objects already in the target form. Any other type throws
		/// InvalidCastException.
		/// </summary>
		private static object Wrap(object o) {
			if(o is RSSChannel) return o;
			return new RSSChannel((RssChannel) o);
		}
		private static object Unwrap(object o) {
			if(o is RssChannel) return o;
			return ((RSSChannel) o).Unwrap();
		}
		/// <summary>
		/// Null passes through in both directions, so null elements can be stored and read back.
		/// </summary>
		private object WrapHelper(object o) {
			if(o == null) return null;
			return Wrap(o);
		}
		private object UnwrapHelper(object o) {
			if(o == null) return null;
			return Unwrap(o);
		}

		public int Count {
			get {return m_List.Count;}
		}
		int ICollection<RSSChannel>.Count {
			get {return Count;}
		}
		int ICollection.Count {
			get {return Count;}
		}

		public bool IsSynchronized {
			get {return m_List.IsSynchronized;}
		}

		public object SyncRoot {
			get {return m_List.SyncRoot;}
		}

		public void AddRange(RSSChannelList coll) {
			// Each item is cloned, so the added entries are independent of the ones in coll.
			foreach(RSSChannel o in coll) {
				Add((RSSChannel)o.Clone());
			}
		}


		public void Clear() {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.Clear();
		}

		void ICollection<RSSChannel>.Clear() {
			Clear();
		}

		void IList.Clear() {
			Clear();
		}

		public bool IsFixedSize {
			get {return m_List.IsFixedSize;}
		}

		/// <summary>
		/// Reports the flag given at construction, not m_List.IsReadOnly.
		/// </summary>
		public bool IsReadOnly {
			get {return readOnly;}
		}
		bool ICollection<RSSChannel>.IsReadOnly {
			get {return IsReadOnly;}
		}
		bool IList.IsReadOnly {
			get {return IsReadOnly;}
		}

		public void RemoveAt(int index) {
			if(readOnly)
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			m_List.RemoveAt(index);
		}

		void IList<RSSChannel>.RemoveAt(int index) {
			RemoveAt(index);
		}
		void IList.RemoveAt(int index) {
			RemoveAt(index);
		}


		public RSSChannel this[int index] {
			// Every read creates a new RSSChannel, so two reads of the same index are different
			// instances over one stored object. Compare them with Contains or IndexOf, not by
			// reference.
			get {return (RSSChannel) WrapHelper(m_List[index]);}
			set {
				if(readOnly)
					throw new NotSupportedException("Operation prohibited: list is read-only.");
				m_List[index] = UnwrapHelper((RSSChannel) value);
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
		}


		public object Clone() {
			ObjectList list = new ObjectList();
			for(int i = 0; i < Count; i++) {
				// Each element is copied through RSSChannel.Clone, and the new list keeps this
				// list's read-only flag.
				list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
			}
			return new RSSChannelList(list, this.readOnly);
		}

	}

	/// <summary>
	/// Wraps each element only when Current is read, using the Wrap delegate supplied by the list.
	/// </summary>
	public class RSSChannelEnumerator : IEnumerator<RSSChannel> {
		private IEnumerator m_Enumerator;
		private WrapDelegate Wrap;
		internal RSSChannelEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
			m_Enumerator = enumerator;
			this.Wrap = wrap;
		}

		protected object WrapHelper(object o) {
			if(o == null) return null;
			return Wrap(o);
		}

		public RSSChannel Current {
			get {return (RSSChannel) WrapHelper(m_Enumerator.Current);}
		}
		object IEnumerator.Current {
			get {return WrapHelper(m_Enumerator.Current);}
		}

		public bool MoveNext() {
			return m_Enumerator.MoveNext();
		}

		public void Reset() {
			m_Enumerator.Reset();
		}

		public void Dispose() {
			// Drops the inner enumerator without disposing it. After this, MoveNext, Reset or
			// Current throw NullReferenceException.
			m_Enumerator = null;
		}
	}

}
