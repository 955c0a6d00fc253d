/*
 * Holds an RSS feed as a channel, a list of items and a list of XML namespaces, and converts
 * between that model and raw feed bytes. Bytes arrive from a string, a local file or an HTTP fetch
 * through the inherited connection. ParseRssData decodes them, runs them through the DOM-building
 * parser and walks the tree with ParseCommonNode to fill the model. Property reads and writes
 * address elements by paths such as "item[2]/title@attr", and edits set the modified flag or an
 * item's dirty flag. GetContentText regenerates the bytes with CreateRssData only when something
 * changed, and connection and OPML callbacks go to an optional event sink taken from the sender.
 */
namespace TlsHandshake
{
    using Common;
    using System;
    using System.IO;
    using System.Collections;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Builds on HttpConnection, whose FetchAsync, GetRequestBody, SetBody and DeleteAsync carry
    /// feed bytes over HTTP, while the feed model lives in the instance fields below.
    /// </summary>
    internal class RssFeed : HttpConnection, IFeedCore, IRemoteCommands
    {

        #region Constants and Types

        // Error/Exception constants
        public const int ErrorBadFormat = 230;
        public const int ErrorBadValue = 231;
        /// <summary>
        /// ErrorIndexOutOfRange is raised by CheckIndex, EnsureNamespace and FindElement;
        /// ErrorInvalidProperty is raised by path lookups that match no element or attribute.
        /// </summary>
        public const int ErrorIndexOutOfRange = 232;
        public const int ErrorInvalidProperty = 233;
        private const int DefaultErrorCode = 230;
        /// <summary>
        /// A fixed prefix that ParseRssData strips from the decoded text before parsing, when the
        /// text begins with it.
        /// </summary>
        private const string LclString = "ȹƇƑ";

        // RSS protocol versions
        private const int RssVersionNone = 0;
        /// <summary>
        /// Version indices are positions in rssVersions; SetRssVersion accepts 0 to 3, and 3 is the
        /// default set by Init, InterruptAsync and ParseRssData.
        /// </summary>
        private const int RssVersion091 = 1;
        private const int RssVersion092 = 2;

        // Value format constants
        public const int KindNone = 0;
        /// <summary>
        /// Only KindNone and KindSingle are accepted by SetValueFormat; the other kinds raise error
        /// 202 there.
        /// </summary>
        public const int KindSingle = 1;
        public const int KindCompound = 2;
        public const int KindRepeatable = 4;

        public const int FormatStandard = 0;
        public const int FormatAlternate = 1;

        /// <summary>
        /// Indexed by rssVersion: CreateRssData writes the entry as the version attribute, and
        /// ParseRssData maps a parsed version attribute back to its index.
        /// </summary>
        private static string[] rssVersions;

        private static int[] formatValues;

        /* Stream type constants */
        private const int StreamNone = 0;
        private const int StreamFile = 1;
        private const int StreamMemory = 2;
        private const int StreamNetwork = 3;

        /// <summary>
        /// Tables filled once by the static constructor; each maps an element name, including slash
        /// paths such as image/url, to an IntBounds pair.
        /// </summary>
        private static Hashtable channelProperties;
        private static Hashtable reservedProperties;
        private static Hashtable extraProperties;
        private static Hashtable itemProperties;

        static RssFeed()
        {

            // Index 0 is empty, so version 0 writes no version attribute, and a parsed empty
            // version attribute value maps back to 0.
            rssVersions = new string[]{
                "",
                "0.91",
                "0.92",
                Http20Version
            };

            formatValues = new int[]{
                KindNone,
                KindSingle,
                KindCompound,
                KindRepeatable
            };

            channelProperties = new Hashtable();

            reservedProperties = new Hashtable();
            extraProperties = new Hashtable();
            itemProperties = new Hashtable();

            // Channel element names, with image and textInput children registered under slash
            // paths; the IntBounds arguments are stored as given.
            NetworkHelpers.SyncSet(channelProperties, "title", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "link", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "description", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "language", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "copyright", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "managingEditor", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "webMaster", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "pubDate", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "lastBuildDate", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "docs", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "ttl", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(channelProperties, "generator", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(channelProperties, "rating", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "skipHours", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "skipDays", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "category", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(channelProperties, "cloud", new IntBounds(2, 0));
            NetworkHelpers.SyncSet(channelProperties, "image/description", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "image/url", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "image/title", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "image/link", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "image/width", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "image/height", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(channelProperties, "textInput/title", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "textInput/description", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "textInput/name", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(channelProperties, "textInput/link", new IntBounds(1, 1));

            // Item element names use the same table format as the channel entries.
            NetworkHelpers.SyncSet(itemProperties, "title", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(itemProperties, "description", new IntBounds(1, 1));
            NetworkHelpers.SyncSet(itemProperties, "link", new IntBounds(1, 0));
            NetworkHelpers.SyncSet(itemProperties, "author", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(itemProperties, "comments", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(itemProperties, "pubDate", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(itemProperties, "source", new IntBounds(2, 0));
            NetworkHelpers.SyncSet(itemProperties, "category", new IntBounds(2, 0));
            NetworkHelpers.SyncSet(itemProperties, "guid", new IntBounds(4, 0));
            NetworkHelpers.SyncSet(itemProperties, "enclosure",
                new IntBounds(2, 0));

        }

        #endregion


        /// <summary>
        /// The channel and items form the model that CreateRssData serializes; namespaces lists the
        /// xmlns declarations written on the rss root and is replaced by the parser's list on each
        /// parse.
        /// </summary>
        private RssChannel channel = new RssChannel();
        private ObjectList namespaces = new ObjectList();
        private ObjectList items = new ObjectList();

        /// <summary>
        /// Caps how many item elements ParseCommonNode keeps; -1 means no limit. Init does not
        /// reset it, so it carries over to later loads.
        /// </summary>
        private int maxItems = -1;
        /// <summary>
        /// When non-empty, written in place of the default XML declaration.
        /// </summary>
        private string xmlProlog = "";
        /// <summary>
        /// Raw bytes of the feed last loaded, set or generated; GetContentText decodes them.
        /// </summary>
        private byte[] data = LicenseChecker.Empty;
        private int rssVersion;
        private bool checkContentType = true;
        /// <summary>
        /// Set by most edits made through this class; items carry their own dirty flag, and
        /// IsModified checks both.
        /// </summary>
        private bool modified;
        /// <summary>
        /// Created in the constructor before Init runs, because Init configures it to build a DOM.
        /// </summary>
        private DocumentLoader parser;
        private OpmlImporter importer;
        /// <summary>
        /// Null unless the sender implements IOpmlEvents; every event override below does nothing
        /// while it is null.
        /// </summary>
        private IOpmlEvents events;

        /// <summary>
        /// Passed to each dirty item through SetFormatMode just before that item is written.
        /// </summary>
        public int valueFormat;

		#region Constructors


		/// <summary>
		/// Order matters: the parser must exist before Init, which calls parser.SetBuildDom, and
		/// UTF-8 is the decoding used until a parsed declaration names another encoding.
		/// </summary>
		public RssFeed(object sender, object control) : base(sender, control)
		{
			if (sender is IOpmlEvents)
			{
				events = (IOpmlEvents)sender;
			}

			SetRangeOffset(0L);

			parser = new DocumentLoader(this, control);    // XMLParser
			
			TextEncoding.SetEncoding("UTF-8");
			importer = new OpmlImporter(this, control); // HttpClient

			Init();
		}

		/// <summary>
		/// Returns the model to empty defaults: no channel values, items, namespaces or data,
		/// version 3, default prolog, value format 0 and a timeout of 60. maxItems and
		/// checkContentType are left as they are.
		/// </summary>
		private void Init()
		{
			channel.Reset();
			items.Clear();
			data = LicenseChecker.Empty;
			rssVersion = 3;
			namespaces.Clear();
			parser.SetBuildDom(true);
			xmlProlog = "";
			modified = false;
			SetValueFormat(KindNone);
			SetTimeout(60);
		}

		/// <summary>
		/// Disposes the parser and importer before handing on to the base connection.
		/// </summary>
		public override void Dispose3(bool disposing)
		{
			if (parser != null)
			{
				parser.Dispose();
			}

			if (importer != null)
			{
				importer.Dispose();
			}

			base.Dispose3(disposing);
		}


		#endregion


		#region Public Methods

		/// <summary> Sets RSS data. </summary>
		/// <param name="Data"> A string containing the RSS data to set. </param>
		public void SetContent(string Data)
		{

			// The string becomes the raw data, and ParseRssData then replaces the whole model from
			// it.
			data = StringUtil.ToBytes(Data);
			ParseRssData();

		}

		/// <summary> Returns the RSS data. </summary>
		/// <returns> The RSS data. </returns>
		public string GetContentText()
		{

			// Regenerates only when the model or an item has changed; otherwise the stored bytes
			// come back exactly as loaded. If generation throws MailException, the error message
			// text replaces the data and is what the caller receives.
			if (IsModified())
			{
				try
				{
					CreateRssData();
				}
				catch (MailException ex)
				{
					data = StringUtil.ToBytes(ex.GetErrorMessage());
				}
			}
			return TextEncoding.GetString(data);

		}

		/// <summary>
		/// True when the flag is set or any item is dirty, so an item's own dirty flag triggers
		/// regeneration even while modified is false.
		/// </summary>
		private bool IsModified()
		{
			if (modified)
			{
				return true;
			}

			for (int i = 0; i < items.Count; i++)
			{
				if (GetItem(i).IsDirty)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary> Set the RSS version to export as. </summary>
		/// <param name="Value"> Index into the list of supported RSS versions (0 to 3). </param>
		public void SetRssVersion(int Value)
		{

			// Values outside 0 to 3 raise error 230; a valid change sets modified so the next
			// GetContentText rewrites the version attribute.
			if (Value < 0 || Value > 3)
			{
				throw new MailException(ErrorBadFormat, "Invalid RSS version.");
			}
			rssVersion = Value;
			modified = true;

		}

		/// <summary> Returns the RSS version being exported. </summary>
		public int GetRssVersion()
		{

			return rssVersion;

		}

		/// <summary> Read details about a namespace. </summary>
		/// <param name="Index"> The namespace to get. </param>
		public XmlNamespace GetNamespaceAt(int Index)
		{

			// Any null slot is filled with an empty namespace before it is returned.
			EnsureNamespace(Index);
			return (XmlNamespace) namespaces[Index];

		}

		/// <summary> Creates a new namespace[i]. </summary>
		/// <param name="i"> The index of the collection item. </param>
		internal void EnsureNamespace(int i)
		{

			// Only indices already in the list are valid; this method never grows the list.
			if (i < 0 || i >= namespaces.Count)
			{
				throw new MailException(ErrorIndexOutOfRange, "Invalid array index.");
			}

			if (namespaces[i] == null)
			{
				namespaces.SetAt(new XmlNamespace(), i);
			}

		}

		public ObjectList GetNamespaces()
		{
			return namespaces;
		}

		/// <summary> Retrieves the members of the rss Channel element. </summary>
		/// <returns> An RSSChannel object. </returns>
		public RssChannel GetChannel()
		{
			return channel;
		}

		/// <summary> Replaces the members of the rss channel element
		///  with the members of the provided RSSChannel object. </summary>
		/// <param name="ChannelItem"> An RSSChannel object. </param>
		public void SetChannel(RssChannel ChannelItem)
		{
			channel = ChannelItem;
		}

		/// <summary> Returns the items contained in the rss channel element. </summary>
		public ObjectList GetItems()
		{
			return items;
		}

		/// <summary> Returns the number of item elements in the RSS data. </summary>
		public int GetItemCount()
		{

			return items.Count;

		}

		/// <summary> Check the index. </summary>
		/// <param name="Index"> The index to check. </param>
		private void CheckIndex(int Index)
		{

			if (Index < 0 || Index >= items.Count)
			{
				throw new MailException(ErrorIndexOutOfRange, "Invalid array index.");
			}

		}

		/// <summary> Get an item from the collection. </summary>
		/// <param name="Index"> The index of the item. </param>
		private RssItem GetItem(int Index)
		{
			CheckIndex(Index);
			return (RssItem) items[Index];
		}

		/// <summary> Sets the value format. Only 0 and 1 are accepted. </summary>
		public void SetValueFormat(int Value)
		{

			// Only 0 and 1 pass; 2 or 4, though defined as constants, raise error 202.
			if (Value == KindNone || Value == KindSingle)
			{
				valueFormat = Value;
				return;
			}
			throw new MailException(202, "Invalid value for ValueFormat.");

		}

		/// <summary> Gets the value of the ValueFormat property. </summary>
		public int GetValueFormat()
		{
			return valueFormat;
		}

		/// <summary>
		/// Handles configuration keys for this class and passes any other key to the base. For most
		/// keys, when Entry.IsFlag() is true the current value comes back as text; otherwise the
		/// new value is stored and an empty string is returned.
		/// </summary>
		protected internal override async Task<string> HandleRequestAsync(ConfigEntry Entry)
		{
			if (Entry.KeyEquals("ValueFormat"))
			{
				if (Entry.IsFlag())
				{
					return GetValueFormat().ToString();
				}
				SetValueFormat(Entry.GetInt());
				return "";
			}
			if (Entry.KeyEquals("GetPropertyCount"))
			{
				// Takes a path such as item[1]/category and returns, as text, the count of
				// children with that name in the addressed element.
				return GetPropertyCount(Entry.GetRawValue());
			}
			if (Entry.KeyEquals("MaxItems"))
			{
				if (Entry.IsFlag())
				{
					return maxItems.ToString();
				}
				// Affects only parses run afterwards; items already loaded are not trimmed.
				maxItems = Entry.GetInt();
				return "";
			}
			if (Entry.KeyEquals("XMLProlog"))
			{
				if (Entry.IsFlag())
				{
					return xmlProlog;
				}
				xmlProlog = Entry.GetValue();
				// Setting a prolog marks the feed modified so the next output uses it.
				modified = true;
				return "";
			}
			// Set-only: an index outside the item list is ignored and still returns an empty
			// string.
			if (Entry.KeyEquals("ItemAdditionalData") && !Entry.IsFlag())
			{
				int i = Entry.GetIndex();
				if (i >= 0 && i < items.Count)
				{
					((RssItem) items[i]).SetExtraXml(Entry.GetValue());
				}
				return "";
			}
			if (Entry.KeyEquals("CheckContentType"))
			{
				if (Entry.IsFlag())
				{
					return checkContentType.ToString();
				}
				checkContentType = Entry.GetBool();
				return "";
			}

			return await base.HandleRequestAsync(Entry).ConfigureAwait(false);
		}

		/// <summary> Returns the number of items and attributes of a property. </summary>
		/// <param name="Index"> Name of the property. For example, "Channel/Title" or "Item[2]/Description". </param>
		private string GetPropertyCount(string Index)
		{
			// Any attribute part of the path, parts[2], is ignored here.
			string[] parts = SplitPropertyName(Index);

			return FindElement(parts[0]).CountChildrenNamed(parts[1]);

		}

		/// <summary> Breaks name into three strings, separated from left to right by '/' and '@' characters. </summary>
		/// <param name="Value"> The property name. </param>
		/// <returns> An array with the element name, the property name and the attribute name (or empty string if none exists). </returns>
		private string[] SplitPropertyName(string Value)
		{

			// For example, "item[2]/enclosure@url" gives item[2], enclosure and url, and "Title"
			// with no slash gives channel, Title and an empty attribute.
			string[] result = new string[3];

			int pos = Value.IndexOf("/", StringComparison.Ordinal);
			// A name with no slash, or whose first slash is its first character, addresses the
			// channel and keeps the whole name; only the first slash splits, so
			// "channel/image/url" yields channel and image/url.
			if (pos <= 0)
			{
				result[0] = "channel";
				pos = 0;
			}
			else if (pos > 0)
			{
				result[0] = StringUtil.Substring(Value, 0, pos);
				Value = StringUtil.SubstringFrom(Value, pos + 1);
			}

			// Only the first @ splits the rest; everything after it becomes the attribute name.
			pos = Value.IndexOf("@", StringComparison.Ordinal);
			if (pos < 0)
			{
				result[1] = Value;
				result[2] = "";
			}
			else
			{
				result[1] = StringUtil.Substring(Value, 0, pos);
				result[2] = StringUtil.SubstringFrom(Value, pos + 1);
			}

			return result;

		}

		/// <summary> Returns the property value, including attributes. </summary>
		/// <param name="PropertyName"> Name of the property. </param>
		/// <returns> The value of the property. </returns>
		public async Task<string> GetPropertyAsync(string PropertyName)
		{
			return GetProperty3(PropertyName);
		}

		/// <summary> Returns the property value, including attributes. </summary>
		/// <param name="PropertyName"> Name of the property. </param>
		/// <returns> The value of the property. </returns>
		public string GetProperty3(string PropertyName)
		{
			// Image and textInput names are channel children stored under slash paths, so
			// "image/url" becomes "channel/image/url", which splits into channel and image/url.
			// The check ignores case and the original casing is kept.
			if (PropertyName.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) ||
				PropertyName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)
				)
			{
				PropertyName = "channel/" + PropertyName;
			}

			string[] parts = SplitPropertyName(PropertyName);
			FeedElement element = FindElement(parts[0]).FindChild(parts[1]);

			// An unknown child raises 233, and an attribute lookup that returns null also raises
			// 233 rather than returning an empty value.
			if ((object) element == null)
			{
				throw new MailException(ErrorInvalidProperty, "Invalid property name (" + PropertyName + ").");
			}
			else if (parts[2].Length > 0)
			{
				string res = element.GetAttributeValue(parts[2]);
				if (res == null)
				{
					throw new MailException(ErrorInvalidProperty, "Invalid attribute name (" + PropertyName + ").");
				}
				return res;
			}
			else
			{
				return element.GetElementValue();
			}

		}

		/// <summary> Sets the property value, including attributes (for simple properties only). </summary>
		/// <param name="PropertyName"> Name of the property. </param>
		/// <param name="Value"> Value of the property. </param>
		public async Task SetPropertyAsync(string PropertyName, string Value)
		{
			SetProperty(PropertyName, Value);
		}

		/// <summary> Sets the property value, including attributes (for simple properties only). </summary>
		/// <param name="PropertyName"> Name of the property. </param>
		/// <param name="Value"> Value of the property. </param>
		public void SetProperty(string PropertyName, string Value)
		{
			// Resolves the path the same way as GetProperty3, including the channel prefix for
			// image and textInput names.
			if (PropertyName.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) ||
				PropertyName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal)
				)
			{
				PropertyName = "channel/" + PropertyName;
			}

			string[] parts = SplitPropertyName(PropertyName);
			FeedElement element = FindElement(parts[0]).FindChild(parts[1]);

			if ((object) element == null)
			{
				throw new MailException(ErrorInvalidProperty, "Invalid property name (" + PropertyName + ").");
			}
			else if (parts[2].Length > 0)
			{
				element.SetAttribute(parts[2], Value);
			}
			else
			{
				element.SetElementValue(Value);
			}

			// The owning item is marked dirty too, so it is written again rather than from its
			// stored XML.
			modified = true;
			FindElement(parts[0]).IsDirty = true;
		}


		/// <summary> Requests the file at the specified URL and keeps the received data. </summary>
		/// <param name="URLPath"> The URL of a RSS file. </param>
		public async Task LoadFileBytesAsync(string URLPath)
		{

			// The response body is copied into data but not parsed; LoadFeedAsync adds the parse.
			await FetchAsync(URLPath).ConfigureAwait(false);
			data = StringUtil.Copy(GetRequestBody());

		}

		/// <summary> Sends the current RSS data to the specified URL. </summary>
		public override async Task DeleteAsync(string URLPath)
		{
			// Serializes the current model, regenerating it if changed, into the request body,
			// then keeps a copy of GetRequestBody() after the base call as the new data, without
			// parsing it.
			SetBody(TextEncoding.GetBytes(GetContentText()));
			await base.DeleteAsync(URLPath).ConfigureAwait(false);
			data = StringUtil.Copy(GetRequestBody());
		}

		/// <summary> Requests the RSS file at the specified URL and parses it. </summary>
		public async Task LoadFeedAsync(string URLPath)
		{
			await LoadFileBytesAsync(URLPath).ConfigureAwait(false);
			// When checkContentType is on and GetAccept() equals application/atom+xml, ignoring
			// case, error 230 is raised; the fetched bytes are already in data but the model is
			// left unchanged.
			if (checkContentType && StringUtil.EqualsIgnoreCase(GetAccept(), "application/atom+xml"))
			{
				throw new MailException(ErrorBadFormat, "Cannot parse Atom data.");
			}
			ParseRssData();
		}

		public async Task PrependItemAsync(string Title)
		{
			// Inserts a new item carrying only a title at index 0.
			await InsertItemAsync(0, Title, "", "").ConfigureAwait(false);
		}

		public async Task AddItemAsync(string Title, string Description, string Link)
		{
			await InsertItemAsync(0, Title, Description, Link).ConfigureAwait(false);
		}

		public async Task InsertItemAsync(int Index, string Title, string Description, string Link)
		{
			// With no items only index 0 passes; with three items 0, 1 and 2 pass, and 3 raises
			// error 202.
			if (Index < 0 || GetItemCount() > 0 && Index >= GetItemCount())
			{
				throw new MailException(202, "Index must be between 0 and ItemCount.");
			}
			items.InsertAt(new RssItem(Title, Description, Link), Index);
			modified = true;
		}

		public void RemoveItem(int Index)
		{
			// A bad index raises error 232.
			CheckIndex(Index);
			items.RemoveAt(Index);
		}

		public async Task AddPropertyAsync(string Prefix, string Uri)
		{
			// Appends a declaration without checking for an existing prefix; FindNamespaceIndex
			// later finds only the first of any duplicates.
			namespaces.Add((object) new XmlNamespace(Uri, Prefix));
			modified = true;
		}

		public void AddProperty(string Prefix, string Uri)
		{
			namespaces.Add((object) new XmlNamespace(Uri, Prefix));
			modified = true;
		}

		internal int FindNamespaceIndex(string Prefix)
		{
			for (int i = 0; i < namespaces.Count; i++)
			{
				// Prefix comparison is case-sensitive; the first match wins and -1 means none.
				if (GetNamespaceAt(i).GetPrefix().Equals(Prefix))
				{
					return i;
				}
			}
			return -1;
		}

		public async Task SetNamespaceAsync(string Prefix, string Uri)
		{
			// An empty prefix targets the default namespace in slot 0, which must already exist or
			// error 232 is raised; an unknown prefix is appended as a new declaration.
			if (Prefix.Length == 0)
			{
				GetNamespaceAt(0).SetUri(Uri);
			}
			else
			{
				int index;
				if ((index = FindNamespaceIndex(Prefix)) >= 0)
				{
					GetNamespaceAt(index).SetUri(Uri);
				}
				else
				{
					await AddPropertyAsync(Prefix, Uri).ConfigureAwait(false);
				}
			}
			modified = true;
		}

		/// <summary> Resets the component. </summary>
		public override async Task InterruptAsync()
		{

			// Performs the same reset as Init, and also awaits parser.ReadAllAsync and
			// importer.InitializeAsync so parser input and importer state are cleared too.
			channel.Reset();
			items.Clear();
			data = LicenseChecker.Empty;
			rssVersion = 3;
			namespaces.Clear();
			await parser.ReadAllAsync().ConfigureAwait(false);
			parser.SetBuildDom(true);
			xmlProlog = "";
			modified = false;
			SetValueFormat(KindNone);
			await importer.InitializeAsync().ConfigureAwait(false); // clear status variables, other needed states
			SetTimeout(60);

		}

		public async Task<string> ConvertTextAsync(string Value)
		{
			// Both conversion methods delegate to the importer's ReadNodeText.
			return importer.ReadNodeText(Value);
		}

		public string Translate(string Value)
		{

			return importer.ReadNodeText(Value);

		}

		public async Task ImportTranscodedAsync(string Name)
		{
			// Delegates the whole import to the importer.
			await importer.ImportFromUrlAsync(Name).ConfigureAwait(false);
		}

		/// <summary> Parses the RSS file located at the specified path. </summary>
		/// <param name="InputFile"> The path to a RSS file. </param>
		public async Task LoadFileAsync(string InputFile)
		{

			// Collects the file into a growing buffer in 16384-byte reads until a read returns 0;
			// data and the model change only after the whole file has been read.
			ByteBuffer output = new ByteBuffer();
			StreamAdapter input = null;

			try
			{

				try
				{
					input = StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(InputFile))));

					byte[] buffer = new byte[16384];
					int rc;

					while ((rc = await input.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
					{
						output.AppendRange(buffer, 0, rc);
					}
				}
				catch (IOException)
				{
					// IO failures while opening or reading become error 305 naming the file.
					throw new MailException(305, "Can't read file \"" + InputFile + "\".");
				}
			}
			finally
			{
				if (input != null)
				{
					try
					{
						// Close errors are swallowed so they cannot hide the outcome of the read.
						input.Close();
					}
					catch (IOException)
					{ /* best effort */
					}
				}
			}

			data = output.ToArray();
			ParseRssData();

		}

		/// <summary> Writes the RSS data to the specified file. </summary>
		/// <param name="LocalFile"> The path of the file to write. </param>
		public async Task SaveFileAsync(string LocalFile)
		{

			StreamAdapter output = null;

			try
			{
				try
				{
					output = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(LocalFile))));

					// GetContentText regenerates the feed first if needed, and the text is encoded
					// with the current TextEncoding before writing.
					byte[] buf = TextEncoding.GetBytes(GetContentText());
					await output.WriteAsync(buf, 0, buf.Length).ConfigureAwait(false);
				}
				catch (IOException)
				{
					// IO failures while opening or writing become error 304 naming the file.
					throw new MailException(304, "Can't write to file \"" + LocalFile + "\".");
				}
			}
			finally
			{
				if (output != null)
				{
					try
					{
						output.Close();
					}
					catch (IOException)
					{
						/* ignore */
					}
				}
			}

		}

		#endregion


		/// <summary>
		/// Resolves the element part of a path: "channel" in any case gives the channel; otherwise
		/// the name must start with "item" followed by a 1-based index in brackets. For "item[2]"
		/// the closing bracket is at 6, the text between positions 5 and 6 is "2", and the result
		/// is items[1]. A bare "item" raises 232, and names such as "items" raise 233.
		/// </summary>
		private FeedElement FindElement(string PropertyName)
		{
			if (StringUtil.EqualsIgnoreCase(PropertyName, "channel"))
				return channel;

			if (!PropertyName.ToLower(CultureInfo.InvariantCulture).StartsWith("item", StringComparison.Ordinal))
			{
				throw new MailException(ErrorInvalidProperty, "Invalid property name (" + PropertyName + ").");
			}

			int i = -1;
			if (PropertyName.Length > 4)
			{
				if (PropertyName[4] != '[')
				{
					throw new MailException(ErrorInvalidProperty, "Invalid property name (" + PropertyName + ").");
				}
				i = PropertyName.IndexOf("]", 4, StringComparison.Ordinal);
			}

			if (i > -1)
			{
				i = Int32.Parse(StringUtil.Substring(PropertyName, 5, i)) - 1;
			}
			else
			{
				throw new MailException(ErrorIndexOutOfRange, "Invalid array index.");
			}

			return (FeedElement) items[i];
		}


		private void CreateRssData()
		{
			// Version 0 leaves the rss tag without a version attribute; otherwise the attribute
			// holds the rssVersions entry.
			string temp = (rssVersion != RssVersionNone) ? "version=\"" + rssVersions[rssVersion] + "\"" : "";
			// An empty generator is filled with a fixed string before writing, and that value
			// stays on the channel afterwards.
			if (channel.GetGenerator().Equals(""))
			{
				channel.SetGenerator("IPWorks Version 7.0 RSS Component");
			}

			TextBuilder buf = new TextBuilder();

			// A custom prolog gets a line terminator appended if it lacks one; otherwise a UTF-8
			// declaration is written.
			if (xmlProlog != null && xmlProlog.Length > 0)
			{
				buf.AppendString(xmlProlog);
				if (!xmlProlog.EndsWith(LineTerminator, StringComparison.Ordinal))
				{
					buf.AppendString(LineTerminator);
				}

			}
			else
			{
				buf.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}

			buf.AppendString("<rss " + temp);
			for (int i = 0; i < namespaces.Count; i++)
			{
				XmlNamespace ns = GetNamespaceAt(i);

				// Each namespace becomes xmlns="uri", or xmlns:prefix="uri" when it has a prefix.
				buf.AppendString(" xmlns");
				if (ns.GetPrefix().Length > 0)
				{
					buf.AppendString(":");
					buf.AppendString(ns.GetPrefix());
				}
				buf.AppendString("=\"");
				buf.AppendString(ns.GetUri());
				buf.AppendString("\"");
			}

			buf.AppendString(">\r\n");

			// Channel parts go in this order: start tag, its children, image, textInput; items
			// follow inside the channel, and its end tag closes them.
			channel.WriteStartTag(buf);
			channel.WriteChildren(buf);
			channel.WriteImage(buf);
			channel.WriteTextInput(buf);

			for (int i = 0; i < items.Count; i++)
			{
				// Dirty items are rebuilt with the current value format; clean items are copied
				// from the XML captured when they were parsed, so untouched items keep their
				// original text.
				if (GetItem(i).IsDirty)
				{
					((FeedElement) items[i]).SetFormatMode(GetValueFormat()); // sets the format to convert Item values to
					((FeedElement) items[i]).WriteTo(buf);
				}
				else
				{
					buf.AppendString(GetItem(i).GetXml());
				}
			}

			channel.WriteEndTag(buf);

			buf.AppendString("</rss>\r\n");


			// The generated text becomes the new data and the model counts as unchanged again.
			data = StringUtil.ToBytes(buf.ToText());
			modified = false;
		}

		private void ParseRssData()
		{
			// The bytes are first decoded with the current encoding only to look for an encoding
			// declaration; encPos then moves past the 10 characters of encoding=" to the start of
			// the name.
			string sTmp = TextEncoding.GetString(data);

			int cfgPos = sTmp.IndexOf("<?xml", StringComparison.Ordinal);
			int encPos = sTmp.IndexOf("encoding=\"", StringComparison.Ordinal);
			encPos = (encPos > 0) ? encPos + 10 : encPos;

			byte[] buffer;

			// The name is used only when it lies inside the first <?xml ...> tag; for
			// encoding="ISO-8859-1" the text up to the next quote, ISO-8859-1, becomes the
			// encoding and the bytes are decoded again with it.
			if (cfgPos >= 0 && encPos > 0 && encPos < sTmp.IndexOf(">", cfgPos, StringComparison.Ordinal))
			{
				string encodingName = StringUtil.Substring(sTmp, encPos, sTmp.IndexOf("\"", encPos, StringComparison.Ordinal));
				TextEncoding.SetEncoding(encodingName);
				sTmp = TextEncoding.GetString(data);
			}
			// The bytes are copied aside because Init below empties data; they are restored right
			// after, so data still holds the original input.
			buffer = StringUtil.Copy(data);

			parser.ReadAll(); // clear stream to get ready for another assignment

			importer.Reset(); // clear buffer

			// Init also resets the version, namespaces, prolog and value format, so a parse
			// discards any earlier edits.
			Init();        // fully clear + reset to default all properties

			data = buffer; // restore stream

			if (sTmp != null && sTmp.Length > 0)
			{

				if (sTmp.StartsWith(LclString, StringComparison.Ordinal))
				{
					sTmp = StringUtil.SubstringFrom(sTmp, LclString.Length);

				}

				parser.WriteText(sTmp);
				// The version stays 3 unless the root's version attribute equals one of the
				// rssVersions entries; the last matching index wins.
				rssVersion = 3;
				parser.ValidateXPath("/");
				// The namespace list comes from the parser, replacing the list Init cleared.
				namespaces = parser.GetNamespaceList();
				string v = parser.GetAttribute("version");
				for (int i = 0; i < rssVersions.Length; i++)
				{
					if (rssVersions[i].Equals(v))
					{
						rssVersion = i;
					}
				}

				// Walking starts at the root with no parent, so top-level elements other than
				// channel, image, textInput and item are dropped.
				ParseCommonNode(null, parser.RootNode);

			}

			// The freshly parsed model counts as unchanged, so GetContentText returns the loaded
			// bytes until something is edited.
			modified = false;
		}

		/// <summary>
		/// Recursively walks the children of e, attaching plain elements to o, with names matched
		/// ignoring case. A channel node initializes the shared channel and recurses with it as
		/// parent; image and textInput also recurse with the channel as parent, so their children
		/// are added to the channel. Each item becomes an RssItem kept in items while maxItems is
		/// -1 or not yet reached; items past the limit are still walked but not kept.
		/// </summary>
		private void ParseCommonNode(FeedElement o, XmlNode e)
		{

			for (XmlNode node = e.GetFirstChild(); node != null; node = node.GetNextSibling())
			{
				string name = node.GetName5();

				FeedElement element = null;

				if (StringUtil.EqualsIgnoreCase(name, "channel"))
				{

					channel.InitializeFrom(parser, node, false);

					ParseCommonNode(channel, node);
				}
				else if (StringUtil.EqualsIgnoreCase(name, "image"))
				{
					ParseCommonNode(channel, node);
				}
				else if (StringUtil.EqualsIgnoreCase(name, "textInput"))
				{
					ParseCommonNode(channel, node);
				}
				else if (StringUtil.EqualsIgnoreCase(name, "item"))
				{
					element = new RssItem(parser, node, false);
					if (maxItems == -1 || items.Count < maxItems)
					{
						items.Add((object) element);
					}

					ParseCommonNode(element, node);
				}
				else
				{
					// Other elements are wrapped with no further ParseCommonNode call, and are
					// kept only when there is a parent to add them to.
					element = new FeedElement(parser, node, true);

					if ((object) o != null)
					{
						o.Add((object) element);
					}
				}
			}
		}


		#region Events

		/// <summary>
		/// Each event override forwards to the matching IOpmlEvents method and does nothing when no
		/// sink was supplied; for example, ReportStatusAsync raises FireConnected.
		/// </summary>
		public override async Task ReportStatusAsync(int StatusCode, string Description)
		{
			if (events != null)
			{
				await events.FireConnected(StatusCode, Description, GetCancellationToken()).ConfigureAwait(false);
			}
		}

		public override async Task SendRequestAsync(string ConnectionEvent, int StatusCode, string Description, string Extra, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireConnectionStatus(ConnectionEvent, StatusCode, Description, Token).ConfigureAwait(false);
			}
		}

		public override async Task SendResponseAsync(int StatusCode, string Description)
		{
			if (events != null)
			{
				await events.FireDisconnected(StatusCode, Description, GetCancellationToken()).ConfigureAwait(false);
			}
		}

		public override async Task WaitForReplyAsync(int Direction, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireStartTransfer(Direction, Token).ConfigureAwait(false);
			}
		}

		public override async Task WriteChunkAsync(int Direction, long BytesTransferred, byte[] Text, CancellationToken Token)
		{
			if (events != null)
			{
				// The percent done comes from the transfer tracker for that direction.
				await events.FireTransfer(Direction, BytesTransferred, Transfers[Direction].GetPercentDone(BytesTransferred), Text, Token).ConfigureAwait(false);
			}
		}

		public override async Task ReadHeaderAsync(int Direction, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireEndTransfer(Direction, Token).ConfigureAwait(false);
			}
		}

		public override async Task OnErrorAsync(int ErrorCode, string Description, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireError(ErrorCode, Description, Token).ConfigureAwait(false);
			}
		}

		public override void RaiseError(int ErrorCode, string Description)
		{
			if (events != null)
			{
				// The synchronous variants block on the event task with WaitSync.
				SyncExtensions.WaitSync(events.FireError(ErrorCode, Description, GetCancellationToken()));
			}
		}

		public override async Task ApplyCredentialsAsync(string Field, string Value, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireHeader(Field, Value, Token).ConfigureAwait(false);
			}
		}

		public override async Task SendFlagsAsync(string Location, bool[] Accept, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireRedirect(Location, Accept, Token).ConfigureAwait(false);
			}
		}

		public override async Task OpenConnectionAsync(string Name, string Value, string Expires, string Domain, string Path, bool Secure, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireSetCookie(Name, Value, Expires, Domain, Path, Secure, Token).ConfigureAwait(false);
			}
		}

		public override async Task ExecuteCommandAsync(string HttpVersion, int StatusCode, string Description, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireStatus(HttpVersion, StatusCode, Description, Token).ConfigureAwait(false);
			}
		}

		public override async Task ExchangeAsync(int LogLevel, string Message, string LogType, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireLog(LogLevel, Message, LogType, Token).ConfigureAwait(false);
			}
		}

		public override void RaiseLog(int LogLevel, string Message, string LogType)
		{
			if (events != null)
			{
				SyncExtensions.WaitSync(events.FireLog(LogLevel, Message, LogType, GetCancellationToken()));
			}
		}

		/// <summary>
		/// OPML callbacks are forwarded the same way.
		/// </summary>
		public async Task OnOpmlHeaderAsync(string Field, string Value, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireOPMLHeader(Field, Value, Token).ConfigureAwait(false);
			}
		}

		public async Task OnOpmlOutlineAsync(int Level, string Text, string TypeName, string Title, string URL, string XMLURL, string HTMLURL, string Created, string Description, string OtherAttrs, CancellationToken Token)
		{
			if (events != null)
			{
				await events.FireOPMLOutline(Level, Text, TypeName, Title, URL, XMLURL, HTMLURL, Created, Description, OtherAttrs, Token).ConfigureAwait(false);
			}
		}

		#endregion


		#region Remote Commands

		public async Task RemoveFile(string FileName, CancellationToken Token)
		{
		}

		public async Task CreateDirectory(string DirectoryName, CancellationToken Token)
		{
		}

		public async Task ChangeAttributes(string FileName, string Owner, string Permissions, bool Recursive, CancellationToken Token)
		{
		}

		public async Task RemoveDirectory(string DirectoryName, CancellationToken Token)
		{
		}

		public async Task ExecuteCommand(string Command, string[] Arguments, CancellationToken Token)
		{
		}

		public async Task ChangeDirectory(string DirectoryName, CancellationToken Token)
		{
		}

		public async Task ListDirectory(string DirectoryName, CancellationToken Token)
		{
		}

		/// <summary> Appends a processing instruction to the XML prolog. </summary>
		public async Task GetFileSize(string Instruction, CancellationToken Token)
		{
			// Appends the instruction wrapped in <?...?> plus CRLF to the prolog, so "a b" adds
			// "<?a b?>\r\n". Because a non-empty prolog replaces the default declaration in
			// CreateRssData, output built after this starts with the prolog text rather than the
			// UTF-8 declaration.
			xmlProlog = xmlProlog + "<?" + Instruction + "?>\r\n";
		}

		public async Task RenameFile(string OldName, string NewName, CancellationToken Token)
		{
		}

		public async Task OpenFile(string FileName, string Mode, string Permissions, bool Create, CancellationToken Token)
		{
		}

		public async Task CopyFile(string Source, string Destination, CancellationToken Token)
		{
		}

		#endregion

	}
}
