using TlsHandshake;
using Common;

using System;
using System.ComponentModel;


namespace nsoftware.@async.IPWorks {
    /// <summary>
    ///   The AtomChannel type represents fields on a platform-independent channel that represents an information source that may be syndicated.
    /// </summary>
    /// <remarks>
    ///   The AtomChannel type represents fields on a platform-independent channel that represents an information source that may be syndicated.
    /// <para>
    /// AtomChannel is an alternative form of Channel, which follows the Atom specification.
    /// </para>
    /// </remarks>
    public class AtomChannel : System.ICloneable, System.IDisposable, TlsHandshake.IDescriptor {
        /// <summary>
        /// All state lives in obj, and this class keeps no copy of any field, so reads always show
        /// the inner object's current values.
        /// </summary>
        private AtomFeed obj;

        public AtomChannel() {
            obj = new AtomFeed();
        }
        /// <summary>
        /// Shares the given AtomFeed instead of copying it. The list builds its wrappers this way,
        /// so a property set through a wrapper read from a list changes the element the list holds.
        /// </summary>
        internal AtomChannel(AtomFeed obj) {
            this.obj = obj;
        }
        /// <summary>
        /// Returns the live inner object. The list stores this object, so its lookups compare inner
        /// objects, not wrappers.
        /// </summary>
        internal AtomFeed Unwrap() {
            return obj;
        }

        /// <summary>The email address for the author.</summary>
        /// <remarks>
        /// The email address of the author of this channel.
        /// 
        /// This should be in the format <b>user@domain.&lt;tt&gt;com/org/edu&lt;/tt&gt;</b>.
        /// </remarks>
        [DefaultValue("")]
        public string AuthorEmail {
            get {
                // Every accessor in this class follows this pattern. A MailException from the
                // inner AtomFeed is rethrown as IPWorksException wrapping it, so callers catch one
                // exception type for feed errors. Any other exception type passes through
                // untouched.
                try {
                    return obj.ReadAuthorEmail();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAuthorEmail(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The name of the author.</summary>
        /// <remarks>
        /// The name of the author of this Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string AuthorName {
            get {
                try {
                    return obj.ReadAuthorName();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAuthorName(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The uri for the author.</summary>
        /// <remarks>
        /// A URI associated with the author of this Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string AuthorUri {
            get {
                try {
                    return obj.ReadAuthorUri();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetAuthorUri(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>This label category for the category.</summary>
        /// <remarks>
        /// This defines a long form label that defines the category.
        /// </remarks>
        [DefaultValue("")]
        public string CategoryLabel {
            get {
                try {
                    return obj.ReadCategoryLabel();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetCategoryLabel(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The scheme for the category.</summary>
        /// <remarks>
        /// This is a URI used to give a hint for the scheme or system for the <i>category</i> of this Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string CategoryScheme {
            get {
                try {
                    return obj.ReadCategoryScheme();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetCategoryScheme(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The term for the category.</summary>
        /// <remarks>
        /// This defines the category for the Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string CategoryTerm {
            get {
                try {
                    return obj.ReadCategoryTerm();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetCategoryTerm(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The email address for the contributor.</summary>
        /// <remarks>
        /// The email address for the contributor of this channel.
        /// 
        /// This should be in the format <b>user@domain.&lt;tt&gt;com/org/edu&lt;/tt&gt;</b>.
        /// </remarks>
        [DefaultValue("")]
        public string ContributorEmail {
            get {
                try {
                    return obj.ReadContributorEmail();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetContributorEmail(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The name of the contributor.</summary>
        /// <remarks>
        /// This is the contributor of this Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string ContributorName {
            get {
                try {
                    return obj.ReadContributorName();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetContributorName(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The uri for the contributor.</summary>
        /// <remarks>
        /// A URI associated with the contributor of this Channel element.
        /// </remarks>
        [DefaultValue("")]
        public string ContributorUri {
            get {
                try {
                    return obj.ReadContributorUri();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetContributorUri(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>Program or process that generated this feed.</summary>
        /// <remarks>
        /// This will contain the data source which generated the feed.
        /// </remarks>
        [DefaultValue("")]
        public string Generator {
            get {
                try {
                    return obj.ReadGenerator();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetGenerator(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>Icon that can represent the channel.</summary>
        /// <remarks>
        /// This will contain a URI that references an icon for the channel.
        /// </remarks>
        [DefaultValue("")]
        public string Icon {
            get {
                try {
                    return obj.ReadIcon();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetIcon(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>An ID that uniquely identifies the channel data set represented by this element.</summary>
        /// <remarks>
        /// This will contain a URI that uniquely identifies this instance of the feed.
        /// </remarks>
        [DefaultValue("")]
        public string Id {
            get {
                try {
                    return obj.ReadId();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetId(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The URL of the channel.</summary>
        /// <remarks>
        /// This is the URL of the channel. This should represent a navigable resource on the Internet (Web Page, RSS document, Atom feed, etc.).
        /// </remarks>
        [DefaultValue("")]
        public string LinkHref {
            get {
                try {
                    return obj.ReadLinkHref();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkHref(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The language for the channel.</summary>
        /// <remarks>
        /// This is the language of the channel (2 letter language code).
        /// </remarks>
        [DefaultValue("")]
        public string LinkHrefLang {
            get {
                try {
                    return obj.ReadLinkHreflang();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkHreflang(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The length for the channel.</summary>
        /// <remarks>
        /// This is the length of the channel, in bytes.
        /// </remarks>
        [DefaultValue("")]
        public string LinkLength {
            get {
                try {
                    // The length stays a string. Nothing here parses or checks it, so any text,
                    // including an empty string, passes through.
                    return obj.ReadLinkLength();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkLength(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The relationship to the channel.</summary>
        /// <remarks>
        /// This defines the relationship to the channel. Examples: 'alternate', 'related', 'self', 'via'.
        /// </remarks>
        [DefaultValue("")]
        public string LinkRel {
            get {
                try {
                    return obj.ReadLinkRel();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkRel(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The channel title.</summary>
        /// <remarks>
        /// This is a human readable title of the channel.
        /// </remarks>
        [DefaultValue("")]
        public string LinkTitle {
            get {
                try {
                    return obj.ReadLinkTitle();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkTitle(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The content type for the channel.</summary>
        /// <remarks>
        /// This defines the type of content that the channel reference.  This has the same semantic meaning as an HTTP Content-type (text/plain, image/jpeg, etc.)
        /// </remarks>
        [DefaultValue("")]
        public string LinkType {
            get {
                try {
                    return obj.ReadLinkType();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLinkType(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>Logo that can be used to visually identify the channel.</summary>
        /// <remarks>
        /// This will contain a URI that references an logo that can be used to visually identify the channel.
        /// </remarks>
        [DefaultValue("")]
        public string Logo {
            get {
                try {
                    return obj.ReadLogo();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetLogo(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The copyright notice for the channel.</summary>
        /// <remarks>
        /// This defines the copyright notice for the content in the channel.
        /// </remarks>
        [DefaultValue("")]
        public string Rights {
            get {
                try {
                    return obj.ReadRights();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetRights(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The format of the text in RightsText.</summary>
        /// <remarks>
        /// Denotes whether the text for RightsText is plain text or XHTML.
        /// </remarks>
        [DefaultValue(ChannelRightsTextTypes.ttText)]
        public ChannelRightsTextTypes RightsTextType {
            get {
                try {
                    // The int from the inner object is cast without a range check. A number with
                    // no matching member comes back as that raw value, not as an error.
                    return (ChannelRightsTextTypes)obj.ReadRightsType();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    // Passes the enum's underlying int. A value cast from an arbitrary int reaches
                    // the inner object unchanged.
                    obj.SetRightsType((int)value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>A subtitle or description of the Channel.</summary>
        /// <remarks>
        /// The subtitle or description of this channel instance (tag line).
        /// </remarks>
        [DefaultValue("")]
        public string Subtitle {
            get {
                try {
                    return obj.ReadSubtitle();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetSubtitle(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>Format of the subtitle text.</summary>
        /// <remarks>
        /// The format of the text in SubtitleText.
        /// </remarks>
        [DefaultValue(ChannelSubtitleTextTypes.ttText)]
        public ChannelSubtitleTextTypes SubtitleTextType {
            get {
                try {
                    // Same unchecked int-to-enum cast as RightsTextType.
                    return (ChannelSubtitleTextTypes)obj.ReadSubtitleType();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetSubtitleType((int)value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The title of the Channel.</summary>
        /// <remarks>
        /// This is the title for the channel. The title is required for Channel types in RSS and Atom. It is recommended in all other formats.
        /// </remarks>
        [DefaultValue("")]
        public string Title {
            get {
                try {
                    return obj.ReadTitle();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetTitle(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>Format of the title text.</summary>
        /// <remarks>
        /// The format of the text in TitleText.
        /// </remarks>
        [DefaultValue(ChannelTitleTextTypes.ttText)]
        public ChannelTitleTextTypes TitleTextType {
            get {
                try {
                    // Same unchecked int-to-enum cast as RightsTextType.
                    return (ChannelTitleTextTypes)obj.ReadTitleType();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetTitleType((int)value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>The updated date for the channel.</summary>
        /// <remarks>
        /// This is the last updated time of this channel instance character string.
        /// </remarks>
        [DefaultValue("")]
        public string Updated {
            get {
                try {
                    return obj.ReadUpdated();
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
            set {
                try {
                    obj.SetUpdated(value);
                } catch (MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }


        /// <summary>
        /// Dispose of the object.
        /// </summary>
        public void Dispose() {
            // After this, obj is null. Unwrap then returns null, and every property and Clone
            // throw NullReferenceException, which the MailException handlers do not translate. A
            // second call does nothing. A wrapper read from a list shares its inner object with
            // that list, so disposing it also disposes the list's element.
            if (obj != null && obj is IDisposable) { ((IDisposable)obj).Dispose(); }
            obj = null;
        }

        public object Clone() {
            // Wraps the result of AtomFeed.Clone in a new wrapper instead of sharing obj. The
            // list's Clone and AddRange rely on this for per-element copies. Throws
            // NullReferenceException after Dispose.
            return new AtomChannel((AtomFeed)obj.Clone());
        }

        /// <summary>
        /// Reserved. Returns a list of properties that should be serialized at design time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
          // Falls back to an empty array, never null. This also happens after Dispose, because a
          // null obj is not an IDescriptor.
          if (obj is IDescriptor) {
            return ((IDescriptor)obj).GetDescriptiveProps();
          } else {
            return new string[0];
          }
        }

        /// <summary>
        /// Reserved. Returns true if any of the object's properties should be serialized at design time.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
          // False both when the inner object lacks IDescriptor and after Dispose.
          return obj is IDescriptor && ((IDescriptor)obj).GetShouldSerialize();
        }
    }

    /// <summary>
    /// A list of AtomChannel items.
    /// </summary>
    public sealed class AtomChannelList : System.ICloneable, System.Collections.Generic.IList<AtomChannel>, System.Collections.IList {
        /// <summary>
        /// Holds unwrapped items: AtomFeed objects.
        /// </summary>
        private System.Collections.IList m_List;
        /// <summary>
        /// Enforced only by this class. IsReadOnly reports this flag, not m_List.IsReadOnly, and
        /// the backing list stays writable for anyone else holding it.
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// Takes the caller's list without copying it, so changes made here and through the
        /// caller's reference are visible to each other.
        /// </summary>
        internal AtomChannelList(System.Collections.IList list, bool readOnly) {
            this.m_List = list;
            this.readOnly = readOnly;
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="value">The item to be added.</param>
        public void Add(AtomChannel value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Stores the inner AtomFeed, not the wrapper, and stores null as null.
            m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether the collection contains a specific item.
        /// </summary>
        /// <param name="value">The item to locate.</param>
        /// <returns>
        /// true if the collection contains the specified item; otherwise, false.
        /// </returns>
        public bool Contains(AtomChannel value) {
            // Compares unwrapped objects, so two distinct wrappers around the same AtomFeed count
            // as the same item.
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the collection.
        /// </summary>
        /// <param name="value">The item to locate.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of value in the entire collection, if found; otherwise, -1.
        /// </returns>
        public int IndexOf(AtomChannel value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts an element into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The item to insert.</param>
        public void Insert(int index, AtomChannel value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }

        /// <summary>
        /// Removes the first occurrence of a specific item from the collection.
        /// </summary>
        /// <param name="value">The item to remove from the collection.</param>
        /// <returns>
        /// True if value was removed from the collection; otherwise, false.
        /// </returns>
        public bool Remove(AtomChannel value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // The non-generic IList.Remove returns nothing, so the result comes from a Contains
            // check first, and the list is scanned twice. The read-only check comes first, so a
            // read-only list throws even when the item is absent.
            bool valueContained = m_List.Contains(UnwrapHelper(value));  // mimic behavior of List<>
            m_List.Remove(UnwrapHelper(value));
            return valueContained;
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(AtomChannel[] array, int index) {
            System.Collections.IEnumerator e = this.GetEnumerator();
            // Stops without error when the array is full, and later elements are dropped. For
            // example, 5 items copied into a 4-slot array at index 2 fill slots 2 and 3 and skip
            // the last three. A negative index makes SetValue throw. Items from this enumerator
            // are already wrappers, so WrapHelper returns them unchanged.
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        public System.Collections.Generic.IEnumerator<AtomChannel> GetEnumerator() {
            // Wraps each backing element as it is read. No snapshot is taken.
            return new AtomChannelEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="value">The object to add to the collection.</param>
        /// <returns>
        /// The position into which the new element was inserted, or -1 to indicate that the item was not inserted into the collection.
        /// </returns>
        public int Add(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            // Returns the position reported by the backing list.
            return m_List.Add(UnwrapHelper(value));
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>
        /// true if the Object is found in the collection; otherwise, false.
        /// </returns>
        public bool Contains(object value) {
            return m_List.Contains(UnwrapHelper(value));
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a value in the collection.
        /// </summary>
        /// <param name="value">The object to locate in the collection.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of value within the entire collection, if found; otherwise, -1.
        /// </returns>
        public int IndexOf(object value) {
            return m_List.IndexOf(UnwrapHelper(value));
        }

        /// <summary>
        /// Inserts a value into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The object to insert into the collection.</param>
        public void Insert(int index, object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Insert(index, UnwrapHelper(value));
        }        

        /// <summary>
        /// Same wrapping and read-only rule as the typed indexer. The setter accepts either an
        /// AtomChannel or an AtomFeed.
        /// </summary>
        object System.Collections.IList.this[int index] {
            get { return WrapHelper(m_List[index]); }
            set {
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value);
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The object to remove from the collection.</param>
        public void Remove(object value) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Remove(UnwrapHelper(value));
        }

        /// <summary>
        /// Copies the elements of the collection to an Array, starting at a particular Array index.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(System.Array array, int index) {
            // Same early stop as the typed overload. This one reads m_List directly, so each
            // element is wrapped exactly once here.
            System.Collections.IEnumerator e = m_List.GetEnumerator();
            while (e.MoveNext() && index < array.Length)
                array.SetValue(WrapHelper(e.Current), index++);
        }

        //private
        private static object Wrap(object o) {
            // The reverse of Unwrap. An element that is already an AtomChannel comes back
            // unchanged. A stored AtomFeed
            // gets a fresh wrapper on every read, so two reads of one index give different wrapper
            // references over the same inner object.
            if (o is AtomChannel)
                return o;
            return new AtomChannel((AtomFeed)o);
        }
        /// <summary>
        /// Accepts both the inner AtomFeed and the wrapper. Add, Insert, Clone and
        /// the setters store unwrapped AtomFeed objects. Any other element type fails the cast with
        /// InvalidCastException.
        /// </summary>
        private static object Unwrap(object o) {
            if (o is AtomFeed)
                return o;
            return ((AtomChannel)o).Unwrap();
        }

        private object WrapHelper(object o) {
            if (o != null)
                return AtomChannelList.Wrap(o);
            return null;
        }
        private object UnwrapHelper(object o) {
            // Needed because Unwrap on null would throw NullReferenceException, and Wrap on null
            // would build a wrapper with no inner object. Null entries therefore round-trip as
            // null.
            if (o != null)
                return AtomChannelList.Unwrap(o);
            return null;
        }

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count { get { return m_List.Count; } }
        int System.Collections.Generic.ICollection<AtomChannel>.Count { get { return Count; } }
        int System.Collections.ICollection.Count { get { return Count; } }
        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized (thread-safe).
        /// </summary>
        /// <value>
        /// true if access to the collection is synchronized (thread-safe); otherwise, false.
        /// </value>
        public bool IsSynchronized { get { return m_List.IsSynchronized; } }
        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        /// <value>
        /// An object that can be used to synchronize access to the collection.
        /// </value>
        public object SyncRoot { get { return m_List.SyncRoot; } }

        /// <summary>
        /// Clones another collection into this one.
        /// This methods steps through each object in the other collection and clones it into a new object in this collection.
        /// </summary>
        public void AddRange(AtomChannelList coll) {
            // Adds a copy of each item, so this list does not share elements with coll. A
            // read-only list throws NotSupportedException at the first item, and an empty coll
            // adds nothing.
            foreach (AtomChannel o in coll)
                this.Add((AtomChannel)o.Clone());
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear() {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.Clear();
        }
        void System.Collections.Generic.ICollection<AtomChannel>.Clear() { this.Clear(); }
        void System.Collections.IList.Clear() { this.Clear(); }

        /// <summary>
        /// Gets a value indicating whether the collection has a fixed size.
        /// </summary>
        /// <value>
        /// true if the collection has a fixed size; otherwise, false.
        /// </value>
        public bool IsFixedSize { get { return m_List.IsFixedSize; } }
        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        /// <value>
        /// true if the collection is read-only; otherwise, false.
        /// </value>
        public bool IsReadOnly { get { return readOnly; } }
        bool System.Collections.IList.IsReadOnly { get { return IsReadOnly; } }
        bool System.Collections.Generic.ICollection<AtomChannel>.IsReadOnly { get { return IsReadOnly; } }

        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index) {
            if (readOnly)
                throw new System.NotSupportedException("Operation prohibited: list is read-only.");
            m_List.RemoveAt(index);
        }
        void System.Collections.Generic.IList<AtomChannel>.RemoveAt(int index) { this.RemoveAt(index); }
        void System.Collections.IList.RemoveAt(int index) { this.RemoveAt(index); }

        /// <summary>
        /// Gets or sets the element at the specified index (zero-based).
        /// </summary>
        public AtomChannel this[int index] {
            // Returns a new wrapper on each read of an AtomFeed element. Find items through
            // Contains or IndexOf, not by comparing references.
            get { return (AtomChannel)WrapHelper(m_List[index]); }
            set { 
                if (readOnly)
                    throw new System.NotSupportedException("Operation prohibited: list is read-only.");
                m_List[index] = UnwrapHelper(value); 
            }
        }

        // IEnumerable
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            // Uses the same Wrap delegate as the typed enumerator, so both enumeration paths yield
            // the same items.
            return new WrappingEnumerator(m_List.GetEnumerator(), new WrapDelegate(Wrap));
        }
        // ICloneable
        public object Clone() {
            // The copy keeps the read-only flag, so cloning a read-only list gives a read-only
            // list. Each element is copied through AtomChannel.Clone and stored unwrapped, as an
            // AtomFeed.
            ObjectList l = new ObjectList();
            for (int i = 0; i < this.Count; ++i)
                l.Add(this[i] == null ? null : UnwrapHelper(((AtomChannel)this[i]).Clone()));
            return new AtomChannelList(l, this.readOnly); 
        }
    }

    /// <summary>
    /// Adapts a non-generic enumerator to IEnumerator&lt;AtomChannel&gt; by passing each Current
    /// through the given delegate. It holds no copy of the list.
    /// </summary>
    public class AtomChannelEnumerator : System.Collections.Generic.IEnumerator<AtomChannel> {
        private System.Collections.IEnumerator m_Enumerator;
        private WrapDelegate Wrap;

        internal AtomChannelEnumerator(System.Collections.IEnumerator enumerator, WrapDelegate wrap) {
            m_Enumerator = enumerator;
            this.Wrap = wrap;
        }

        protected object WrapHelper(object o) {
            if (o != null)
                return this.Wrap(o);
            return null;
        }

        /// <summary>
        /// Builds a wrapper on each read, so reading Current twice at one position gives two
        /// objects over one element.
        /// </summary>
        public AtomChannel Current { get { return (AtomChannel)WrapHelper(m_Enumerator.Current); } }
        object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
        public bool MoveNext() { return m_Enumerator.MoveNext(); }
        public void Reset() { m_Enumerator.Reset(); }
        /// <summary>
        /// Only drops the reference. MoveNext, Reset or Current afterwards throw
        /// NullReferenceException.
        /// </summary>
        public void Dispose() { m_Enumerator = null; }
    }
}
