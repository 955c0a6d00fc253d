/*
 * Wraps an HTTP client base class to read, edit, build and send Atom feeds and entries. A feed is
 * held as FeedDocument trees, a FeedSettings object and an EntryCollection, and is reset by _qfc
 * before every load. Bytes, files and HTTP responses are parsed through LoadContent, ParseFeed or
 * LoadFeed, while BuildFeed turns namespaces and settings back into XML bytes. The send methods
 * first call PrepareHeaders, pick a content type and send either a file or the serialized current
 * entry; the posting methods then parse the reply into entryDocument and replace the entries.
 * EntryCollection copies list edits onto its feed node so the list and the XML tree stay in step,
 * and HTTP callbacks are passed on to the owner when it implements IHttpClientEvents2.
 */
using System;
using System.IO;
using System.Globalization;
using Filtering;


namespace App.Cryptography {
    internal class AtomClient : AtomClientBase {
        /// <summary>
        /// Error code used for every rejected property name in GetPropertyValue and AddProperty.
        /// </summary>
        public const int InvalidPropertyCode = 501;

        private const string EntryElement = "entry";

        private const string AtomNamespace = "http://www.w3.org/2005/Atom";

        /// <summary>
        /// Rebuilt by _qfc from settings._KUH() and replaced on every parse, so its node is the one
        /// that Add, Clear and Remove edit.
        /// </summary>
        private EntryCollection entries;

        /// <summary>
        /// Parsed feed; GetPropertyValue moves its cursor with _Mhf and sets it back to "/" after a
        /// successful read.
        /// </summary>
        protected internal FeedDocument feedDocument;

        /// <summary>
        /// Receives the server reply of PostMedia and PostEntryBody, from which the new current
        /// entry is built.
        /// </summary>
        protected internal FeedDocument entryDocument;

        /// <summary>
        /// Stays null when the owner does not implement IHttpClientEvents2; each On* handler checks
        /// this before firing.
        /// </summary>
        private IHttpClientEvents2 events;

        /// <summary>
        /// Replaced by the declarations read from a parsed document; EnsureAtomNamespace may append
        /// the default Atom declaration.
        /// </summary>
        private ObjectList namespaces = new ObjectList();

        private FeedSettings settings = new FeedSettings();

        private FeedEntry currentEntry = new FeedEntry();

        /// <summary>
        /// Last loaded, built or received bytes, returned by GetContent when nothing is marked
        /// modified.
        /// </summary>
        private byte[] content = Constants._ztH;

        private string filePath = "";

        private string slug = "";

        private string title = "";

        /// <summary>
        /// Caller's own content type, kept apart from the base class value, which is only set from
        /// this field or ApplyContentType at send time.
        /// </summary>
        private string contentType = "";

        /// <summary>
        /// -1 means no limit; otherwise parsing keeps only the first maxEntries entry children,
        /// e.g. 2 out of five.
        /// </summary>
        private int maxEntries = -1;
        
        /// <summary>
        /// The documents are created before _qfc runs because _qfc configures both; an
        /// AtomException thrown by _qfc is caught and dropped.
        /// </summary>
        public AtomClient(object owner, object context):
            base(owner,context)
        {
            {
                if (owner is IHttpClientEvents2)
                {
                    events = (IHttpClientEvents2)owner;
                }
                _l9E(0);
                feedDocument = new FeedDocument(this,context);
                entryDocument = new FeedDocument(this,context);
                Encodings._RQH("UTF-8");
                try
                {
                    _qfc();
                }
                catch (AtomException)
                {
                }
            }
        }
        
        /// <summary>
        /// Disposes the two documents before handing disposal to the base class.
        /// </summary>
        public override void _d7F(bool disposing)
        {
            if (feedDocument != null)
            {
                feedDocument.Dispose();
            }
            if (feedDocument != null)
            {
                entryDocument.Dispose();
            }
            base._d7F(disposing);
        }
        
        /// <summary>
        /// Resets all feed state. The namespace list is cleared in place rather than replaced, and
        /// both documents get the Atom namespace URI.
        /// </summary>
        public override void _qfc()
        {
            settings = new FeedSettings();
            entries = new EntryCollection(settings._KUH());
            currentEntry = new FeedEntry();
            content = Constants._ztH;
            namespaces.Clear();
            feedDocument._1MB();
            feedDocument._mTc(true);
            entryDocument._1MB();
            entryDocument._mTc(true);
            feedDocument._kZF(AtomNamespace);
            entryDocument._kZF(AtomNamespace);
        }
        
        /// <summary>
        /// Converts the bytes with DeviceInfoCodec._LQB and parses them; earlier feed state is
        /// discarded by LoadContent.
        /// </summary>
        public void LoadFromBytes(byte[] data)
        {
            LoadContent(DeviceInfoCodec._LQB(data));
        }
        
        /// <summary>
        /// Rebuilds only when something is marked modified. If BuildFeed throws an AtomException,
        /// content is replaced by the encoded exception text and that is what gets returned.
        /// </summary>
        public byte[] GetContent()
        {
            if (IsModified())
            {
                try
                {
                    BuildFeed();
                }
                catch (AtomException ex)
                {
                    content = Encodings._On(ex._2FB());
                }
            }
            return content;
        }
        
        /// <summary>
        /// True if the settings flag or the _UMg flag of any entry is set; with the settings flag
        /// clear and no entries it returns false.
        /// </summary>
        private bool IsModified()
        {
            if (settings._2n)
            {
                return true;
            }
            for (int i = 0; i < entries._iaC(); i++)
            {
                if (((FeedEntry)entries._vPC(i))._UMg)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Writes one value to the settings and to every entry in the collection at call time;
        /// entries added later keep their own flag.
        /// </summary>
        private void SetModified(bool modified)
        {
            settings._2n = modified;
            for (int i = 0; i < entries._iaC(); i++)
            {
                ((FeedEntry)entries._vPC(i))._UMg = modified;
            }
        }
        
        /// <summary>
        /// Returns the live list, so changes reach the next BuildFeed and entry serialization.
        /// </summary>
        public ObjectList GetNamespaces()
        {
            return namespaces;
        }
        
        public int GetNamespaceCount()
        {
            return namespaces.Count;
        }
        
        public FeedSettings GetSettings()
        {
            return settings;
        }
        
        /// <summary>
        /// Marks the new settings so the next GetContent rebuilds; the entry collection stays bound
        /// to its old node.
        /// </summary>
        public void SetSettings(FeedSettings value)
        {
            settings = value;
            settings._2n = true;
        }
        
        /// <summary>
        /// Only stores the value; the base content type is set when a request is prepared.
        /// </summary>
        public override void SetContentType(string value)
        {
            contentType = value;
        }
        
        public override string GetContentType()
        {
            return contentType;
        }
        
        /// <summary>
        /// Direct access to the base class content type, which is the value actually sent.
        /// </summary>
        protected internal void SetBaseContentType(string value)
        {
            base.SetContentType(value);
        }
        
        protected internal string GetBaseContentType()
        {
            return base.GetContentType();
        }
        
        public ObjectList GetEntries()
        {
            return entries;
        }
        
        public int GetEntryCount()
        {
            return entries._iaC();
        }
        
        /// <summary>
        /// The title is stored after passing through DeviceInfoCodec._Pze; PrepareHeaders later
        /// builds the base title from it.
        /// </summary>
        public override void SetTitle(string value)
        {
            title = DeviceInfoCodec._Pze(value);
        }
        
        public override string GetTitle()
        {
            return title;
        }
        
        /// <summary>
        /// The base title carries the built header text from PrepareHeaders, not the plain title.
        /// </summary>
        protected internal void SetBaseTitle(string value)
        {
            base.SetTitle(value);
        }
        
        protected internal string GetBaseTitle()
        {
            return base.GetTitle();
        }
        
        public string GetSlug()
        {
            return slug;
        }
        
        public void SetSlug(string value)
        {
            slug = value;
        }
        
        public FeedEntry GetCurrentEntry()
        {
            return currentEntry;
        }
        
        public void SetCurrentEntry(FeedEntry value)
        {
            currentEntry = value;
        }
        
        public string GetFilePath()
        {
            return filePath;
        }
        
        public void SetFilePath(string value)
        {
            filePath = value;
        }
        
        /// <summary>
        /// Handles "MaxEntries" and passes any other name to the base. When _w8c() is true the
        /// current limit is returned as text, e.g. "-1"; otherwise _e7g() is stored and ""
        /// returned.
        /// </summary>
        protected internal override string GetConfigValue(ConfigArgs args)
        {
            if (args._eoe("MaxEntries"))
            {
                if (args._w8c())
                {
                    return maxEntries.ToString();
                }
                maxEntries = args._e7g();
            }
            else
            {
                return base.GetConfigValue(args);
            }
            return "";
        }
        
        public void AddNamespace(string prefix, string namespaceUri)
        {
            // The constructor takes the URI first and the prefix second; duplicates are not
            // checked.
            namespaces.Add(new NamespaceDeclaration(namespaceUri, prefix));
        }
        
        /// <summary>
        /// Sends with an empty body through _9Sd, using the local content type as it stands, even
        /// when it is empty.
        /// </summary>
        public void PostEntry(string url)
        {
            PrepareHeaders();
            base.SetContentType(contentType);
            _AhE(Constants._ztH);
            _9Sd(url);
        }
        
        /// <summary>
        /// With slug "photo" the builder gets "Slug: photo" plus _TjG appended to the title text;
        /// an empty slug adds nothing.
        /// </summary>
        private void PrepareHeaders()
        {
            EntryBuilder builder = new EntryBuilder(title);
            if (slug.Length > 0)
            {
                builder._CJF("Slug: " + slug + _TjG);
            }
            base.SetTitle(builder._yJd());
        }
        
        /// <summary>
        /// Absolute names must start with "/feed/" or "/entry/"; relative names pass unchecked. A
        /// trailing '@' part selects an attribute: "/feed/link@href" reads href of /feed/link.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            // Binds the document to the settings node the first time a property is read with no
            // current node.
            if (feedDocument._ywh == null)
            {
                feedDocument._HMD(settings._KUH());
            }
            if (name.StartsWith("/", StringComparison.Ordinal) && !name.StartsWith("/feed/", StringComparison.Ordinal) && !name.StartsWith("/entry/", StringComparison.Ordinal))
            {
                throw new AtomException(InvalidPropertyCode, "Invalid property name");
            }
            string attribute = "";
            string result;
            // An '@' at position 0 is not treated as an attribute marker.
            if (name.IndexOf("@", StringComparison.Ordinal) > 0)
            {
                int index = name.IndexOf("@", StringComparison.Ordinal);
                // If the character before the first '@' is '[', that '@' belongs to a predicate,
                // so "/feed/link[@rel='x']@href" takes its attribute from the second '@'; with no
                // second '@' the whole name is used.
                if (DeviceInfoCodec._Y4h(name, index - 1, index) == "[")
                {
                    if (name.IndexOf("@", index + 1, StringComparison.Ordinal) > index)
                    {
                        index = name.IndexOf("@", index + 1, StringComparison.Ordinal);
                        attribute = DeviceInfoCodec._7Hf(name, index + 1);
                        name = DeviceInfoCodec._Y4h(name, 0, index);
                    }
                }
                else
                {
                    attribute = DeviceInfoCodec._7Hf(name, index + 1);
                    name = DeviceInfoCodec._Y4h(name, 0, index);
                }
            }
            try
            {
                // Any navigation failure is reported as the same invalid-name AtomException.
                feedDocument._Mhf(name);
            }
            catch (Exception)
            {
                throw new AtomException(InvalidPropertyCode, "Invalid property name");
            }
            result = "";
            if (attribute.Length > 0)
            {
                // Looks the attribute up among the properties of the node the cursor now points
                // at; a missing attribute is an error, not "".
                FeedProperty property = FindProperty(feedDocument._3LE, attribute);
                if (property == null)
                {
                    throw new AtomException(InvalidPropertyCode, "Invalid property name");
                }
                result = property._5RF();
            }
            else
            {
                result = feedDocument._EJ();
            }
            feedDocument._Mhf("/");
            return result;
        }
        
        /// <summary>
        /// Linear search with exact, case-sensitive Equals; the first match wins and null means not
        /// found.
        /// </summary>
        private FeedProperty FindProperty(ObjectList properties, string name)
        {
            for (int i = 0; i < properties.Count; i++)
            {
                if (((FeedProperty)properties[i])._PUf().Equals(name))
                {
                    return (FeedProperty)properties[i];
                }
            }
            return null;
        }
        
        /// <summary>
        /// Fetches with _TXd and keeps the reply bytes. Each header whose name matches
        /// "content-type" and whose value matches "application/atom+xml" under _RCd triggers
        /// LoadContent, which resets and re-parses the feed.
        /// </summary>
        public void UpdateEntry(string url)
        {
            PrepareHeaders();
            base.SetContentType(contentType);
            _TXd(url);
            content = _8wb();
            for (int i = 0; i < _3Cf.Count; i++)
            {
                HttpHeader header = (HttpHeader)_3Cf[i];
                if (header != null && DeviceInfoCodec._RCd((header._KVD()), "content-type") && DeviceInfoCodec._RCd((header._09f()), "application/atom+xml"))
                {
                    LoadContent(_8wb());
                }
            }
        }
        
        /// <summary>
        /// Order of choice: explicit contentType, then the extension of an existing file, else
        /// "application/atom+xml" when no file is set. An existing file with an unlisted extension
        /// leaves the base value unchanged; a file path that does not exist sets the base value to
        /// contentType, which is empty here.
        /// </summary>
        private void ApplyContentType()
        {
            if (contentType.Length > 0)
            {
                base.SetContentType(contentType);
                return;
            }
            if (filePath.Length > 0 && (new FileChecker(filePath))._8qf())
            {
                // With no '.' LastIndexOf gives -1, so the whole path becomes the extension;
                // "Photo.PNG" gives "png" through the invariant lowercase.
                string extension = (DeviceInfoCodec._7Hf(filePath, (filePath.LastIndexOf('.')) + 1)).ToLower((CultureInfo.InvariantCulture));
                if (extension.Equals("htm"))
                {
                    base.SetContentType("text/html");
                    return;
                }
                if (extension.Equals("txt"))
                {
                    base.SetContentType("text/plain");
                    return;
                }
                if (extension.Equals("jpg"))
                {
                    base.SetContentType("image/jpg");
                    return;
                }
                if (extension.Equals("gif"))
                {
                    base.SetContentType("image/gif");
                    return;
                }
                if (extension.Equals("bmp"))
                {
                    base.SetContentType("image/bmp");
                    return;
                }
                if (extension.Equals("png"))
                {
                    base.SetContentType("image/png");
                    return;
                }
                if (extension.Equals("exe"))
                {
                    base.SetContentType("application/stream");
                    return;
                }
            }
            else if (filePath.Length > 0)
            {
                base.SetContentType(contentType);
                return;
            }
            else
            {
                base.SetContentType("application/atom+xml");
            }
        }
        
        /// <summary>
        /// With a file path, the file must exist and is set as the body source through _Ove only
        /// for the _0Ab call. Without one, the current entry is serialized and the reply becomes
        /// the new current entry and the only collection entry.
        /// </summary>
        public void PostMedia(string url)
        {
            PrepareHeaders();
            ApplyContentType();
            if (filePath.Length > 0)
            {
                if (!(new FileChecker(filePath))._8qf())
                {
                    // _VUF is the error code used for a missing file.
                    throw new AtomException(_VUF, "Cannot find file \"" + filePath + "\".");
                }
                _Ove(filePath);
                _AhE(Constants._ztH);
                _0Ab(url);
                _Ove("");
            }
            else
            {
                EnsureAtomNamespace();
                // The entry gets a copy of the namespace list, so it does not share the client's
                // list.
                currentEntry._KvB((ObjectList)(namespaces.Clone()));
                XmlBuilder builder = new XmlBuilder();
                currentEntry._k4C(builder);
                _AhE(builder._6VF());
                _0Ab(url);
                entryDocument._Wo(Encodings._clc(_8wb()));
                // currentEntry and the entry added below are two separate FeedEntry objects over
                // the same reply root.
                currentEntry = new FeedEntry(entryDocument._ywh, entryDocument._ywh._Htb(), -1, entryDocument._4DD());
                // Clear also removes every "entry" child from the collection's node, and Add then
                // appends the new entry's node there.
                entries.Clear();
                entries.Add(new FeedEntry(entryDocument._ywh, entryDocument._ywh._Htb(), -1, entryDocument._4DD()));
            }
            // In both branches the raw reply bytes become the content returned by GetContent.
            content = _8wb();
        }

        /// <summary>
        /// Same flow as PostMedia, except the request is sent through _VIE instead of _0Ab.
        /// </summary>
        public void PostEntryBody(string url)
        {
            PrepareHeaders();
            ApplyContentType();
            if (filePath.Length > 0)
            {
                if (!(new FileChecker(filePath))._8qf())
                {
                    throw new AtomException(_VUF, "Cannot find file \"" + filePath + "\".");
                }
                _Ove(filePath);
                _AhE(Constants._ztH);
                _VIE(url);
                _Ove("");
            }
            else
            {
                EnsureAtomNamespace();
                currentEntry._KvB((ObjectList)(namespaces.Clone()));
                XmlBuilder builder = new XmlBuilder();
                currentEntry._k4C(builder);
                _AhE(builder._6VF());
                _VIE(url);
                entryDocument._Wo(Encodings._clc(_8wb()));
                currentEntry = new FeedEntry(entryDocument._ywh, entryDocument._ywh._Htb(), -1, entryDocument._4DD());
                entries.Clear();
                entries.Add(new FeedEntry(entryDocument._ywh, entryDocument._ywh._Htb(), -1, entryDocument._4DD()));
            }
            content = _8wb();
        }
        
        /// <summary>
        /// "/feed/title" is stored as "title"; any other absolute name is rejected, and relative
        /// names pass through unchanged.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            if (name.StartsWith("/", StringComparison.Ordinal))
            {
                if (!name.StartsWith("/feed/", StringComparison.Ordinal))
                {
                    throw new AtomException(InvalidPropertyCode, "Invalid property name");
                }
                name = DeviceInfoCodec._7Hf(name, ("/feed/").Length);
            }
            settings._AnC(name, value);
        }
        
        /// <summary>
        /// BuildFeed clears the modified flags, so GetContent returns the freshly built bytes. They
        /// are written through a CompressionStream chain, and an IOException becomes an
        /// AtomException with code _XMH.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            BuildFeed();
            try
            {
                OutputWriter writer = OutputWriter._uyd(new CompressionStream(OutputWriter._4wh(new WritableFileStream(fileName))));
                byte[] data = GetContent();
                writer._7oc(data, 0, data.Length);
                writer._NRd();
            }
            catch (IOException)
            {
                throw new AtomException(_XMH, "Can't write to file \"" + fileName + "\".");
            }
        }
        
        /// <summary>
        /// Loads from a file and expects a feed root, unlike ParseFeed, which also accepts a bare
        /// entry. The modified flags are cleared both before loading and after the new entries are
        /// added.
        /// </summary>
        public void LoadFeed(string fileName)
        {
            {
                _qfc();
                SetModified(false);
                feedDocument._NkE(fileName);
                feedDocument._Mhf("/");
                namespaces = feedDocument._9Re();
                feedDocument._Mhf("/feed");
                settings._d1f(feedDocument._ywh);
                entries = new EntryCollection(feedDocument._ywh);
                FeedNode node = (feedDocument._ywh)._FsA();
                // Counts every child, not just entries, so with children title, entry, entry the
                // entries get indices 1 and 2.
                int index = 0;
                while (node != null)
                {
                    if (DeviceInfoCodec._RCd(EntryElement, node._Ijd()))
                    {
                        if ((maxEntries == -1 || entries._iaC() < maxEntries))
                        {
                            // AddRaw is used because the node is already in the tree and must not
                            // be inserted again.
                            entries.AddRaw(new FeedEntry(node, feedDocument._ywh, index, ""));
                        }
                    }
                    node = node._F5C();
                    index++;
                }
                SetModified(false);
            }
        }
        
        /// <summary>
        /// Fetches with _TXd; the feed is re-parsed only for a non-empty body, and otherwise the
        /// old feed stays while content holds the empty reply.
        /// </summary>
        public void RetrieveFeed(string url)
        {
            PrepareHeaders();
            base.SetContentType(contentType);
            _TXd(url);
            content = _8wb();
            if (content != null && content.Length != 0)
            {
                LoadContent(content);
            }
        }
        
        /// <summary>
        /// Keeps the raw bytes, including any BOM, as content; the three Utf8Bom bytes are skipped
        /// only for the text that gets parsed.
        /// </summary>
        protected internal void LoadContent(byte[] data)
        {
            _qfc();
            content = data;
            if (XmlBuilder._QnF(data, Utf8Bom))
            {
                ParseFeed(Encodings._CfF(data, Utf8Bom.Length, (data.Length - Utf8Bom.Length)));
                return;
            }
            ParseFeed(Encodings._clc(data));
        }
        
        /// <summary>
        /// A root named "entry" becomes a single entry with index 0 and leaves the settings
        /// unloaded. Otherwise a "/feed" root is required and its entry children are collected up
        /// to maxEntries.
        /// </summary>
        private void ParseFeed(string xml)
        {
            SetModified(false);
            feedDocument._Wo(xml);
            feedDocument._Mhf("/");
            namespaces = feedDocument._9Re();
            if (((feedDocument._WGh()).Equals(EntryElement, StringComparison.Ordinal)))
            {
                feedDocument._Mhf("/entry");
                entries = new EntryCollection(feedDocument._ywh);
                entries.AddRaw(new FeedEntry(feedDocument._ywh, feedDocument._ywh, 0, ""));
            }
            else
            {
                try
                {
                    feedDocument._Mhf("/feed");
                }
                catch (Exception)
                {
                    // Navigation failure is reported as a missing feed element.
                    throw new AtomException("Invalid feed: feed element not found.");
                }
                settings._d1f(feedDocument._ywh);
                entries = new EntryCollection(feedDocument._ywh);
                FeedNode node = (feedDocument._ywh)._FsA();
                int index = 0;
                while (node != null)
                {
                    if (DeviceInfoCodec._RCd(EntryElement, node._Ijd()))
                    {
                        if ((maxEntries == -1 || entries._iaC() < maxEntries))
                        {
                            entries.AddRaw(new FeedEntry(node, feedDocument._ywh, index, ""));
                        }
                    }
                    node = node._F5C();
                    index++;
                }
            }
            SetModified(false);
        }
        
        /// <summary>
        /// An existing declaration counts if it uses the Atom URI or the XmlnsPrefix prefix;
        /// otherwise the Atom URI is added as the default namespace.
        /// </summary>
        private void EnsureAtomNamespace()
        {
            for (int i = 0; i < namespaces.Count; i++)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[i];
                if (AtomNamespace.Equals(declaration._9oA(), StringComparison.Ordinal) || XmlnsPrefix.Equals(declaration._OKf(), StringComparison.Ordinal))
                {
                    return;
                }
            }
            namespaces.Add(new NamespaceDeclaration(AtomNamespace , XmlnsPrefix));
        }
        
        /// <summary>
        /// Writes the XML header, opens &lt;feed with one attribute per declaration and lets
        /// settings._Aah write the body. A prefix equal to XmlnsPrefix gives xmlns="uri", while
        /// prefix "media" gives xmlns:media="uri".
        /// </summary>
        private void BuildFeed()
        {
            XmlBuilder builder = new XmlBuilder();
            builder._Uzf("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
            EnsureAtomNamespace();
            for (int i = 0; i < namespaces.Count; i++)
            {
                NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[i];
                builder._ncB(" xmlns");
                if (!(declaration._OKf()).Equals(XmlnsPrefix))
                {
                    builder._ncB(":");
                    builder._ncB(declaration._OKf());
                }
                builder._ncB("=\"");
                builder._ncB(declaration._9oA());
                builder._ncB("\"");
            }
            builder._ncB(">");
            settings._Aah(builder);
            builder._ncB("\r\n</feed>");
            content = builder._6VF();
            // Clears the flags so later GetContent calls reuse these bytes until something
            // changes.
            SetModified(false);
        }
        
        public override void OnConnected(int statusCode, string description)
        {
            if (events != null)
            {
                events.FireConnected(statusCode, description);
            }
        }
        
        /// <summary>
        /// The extra argument is not passed to the event.
        /// </summary>
        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
        {
            if (events != null)
            {
                events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        
        public override void OnDisconnected(int statusCode, string description)
        {
            // The base class handles the disconnect before the event fires.
            base.OnDisconnected(statusCode, description);
            if (events != null)
            {
                events.FireDisconnected(statusCode, description);
            }
        }
        
        public override void OnStartTransfer(int direction)
        {
            if (events != null)
            {
                events.FireStartTransfer(direction);
            }
        }
        
        public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
        {
            if (events != null)
            {
                // The third argument is computed from _JTD[direction] with the byte count.
                events.FireTransfer(direction, bytesTransferred, (_JTD[direction])._hzb(bytesTransferred), text);
            }
        }
        
        public override void OnEndTransfer(int direction)
        {
            if (events != null)
            {
                events.FireEndTransfer(direction);
            }
        }
        
        public override void OnError(int errorCode, string description)
        {
            if (events != null)
            {
                events.FireError(errorCode, description);
            }
        }
        
		public override void OnHeader(string field,string value) {
			if (events != null) {
				events.FireHeader(field, value);
			}
		}
        
        public override void OnRedirect(string location, bool[] accept)
        {
            if (events != null)
            {
                // The accept array goes to the handler as the same array object, so the handler
                // can change its elements.
                events.FireRedirect(location, accept);
            }
        }
        
        public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (events != null)
            {
                events.FireSetCookie(name, value, expires, domain, path, secure);
            }
        }
        
        public override void OnStatus(string httpVersion, int statusCode, string description)
        {
            if (events != null)
            {
                events.FireStatus(httpVersion, statusCode, description);
            }
        }
        
        public override void OnLog(int logLevel, string message, string logType)
        {
            if (events != null)
            {
                events.FireLog(logLevel, message, logType);
            }
        }
        
        

        /// <summary>
        /// Compared against the start of loaded data in LoadContent.
        /// </summary>
        private static byte[] Utf8Bom = new byte[]{(byte)(char)0xef, (byte)(char)0xbb, (byte)(char)0xbf};

        /// <summary>
        /// Prefix that marks the default namespace: BuildFeed writes it without ":prefix".
        /// </summary>
        private static string XmlnsPrefix = "xmlns";
    }

    /// <summary>
    /// List of FeedEntry objects whose edits are repeated on the children of feedNode. List
    /// position i maps to child position first + i, where first is the index of the first "entry"
    /// child.
    /// </summary>
    internal class EntryCollection : ObjectList, ICloneable {
        internal FeedNode feedNode;

        internal EntryCollection(FeedNode node)
        {
            feedNode = node;
        }
        
        /// <summary>
        /// With children title, id, entry it returns 2. With no "entry" child it returns 0, so
        /// inserts then go before every other child.
        /// </summary>
        private int FindFirstEntryIndex()
        {
            int index = 0;
            int count = feedNode._2F();
            while (index < count)
            {
                if (feedNode._WGf(index)._Ijd().Equals("entry"))
                {
                    break;
                }
                index++;
            }
            if (index != count)
            {
                return index;
            }
            return 0;
        }
        
        public void SetNode(FeedNode node)
        {
            feedNode = node;
        }
        
        /// <summary>
        /// With first = 2, Insert(1, e) puts e's node at child 3 and e at list index 1.
        /// </summary>
        public override void Insert(int index, object value)
        {
            int first = FindFirstEntryIndex();
            feedNode._i8D(((FeedEntry)value)._rjF(), first + index);
            base.Insert(index, value);
        }
        
        /// <summary>
        /// Appends the entry's node as the last child, after any non-entry children.
        /// </summary>
        public override int Add(object value) {
			feedNode._VwC(((FeedEntry) value)._rjF());
			return base.Add(value);
        }
        
        /// <summary>
        /// Adds to the list only, for nodes already in the tree.
        /// </summary>
        public void AddRaw(object value)
        {
            base.Add(value);
        }
        
        public override void Clear()
        {
            // Removes "entry" children one by one until the lookup returns null, including any not
            // held in this list.
            while (feedNode._hsb("entry") != null)
            {
                feedNode._hNd("entry");
            }
            base.Clear();
        }
        
        /// <summary>
        /// Removes by the entry's own node, not by position.
        /// </summary>
        internal override bool Remove(object value)
        {
            feedNode._B1F(((FeedEntry)value)._rjF());
            return base.Remove(value);
        }
        
        /// <summary>
        /// The tree index is offset by the first entry child, just as in Insert.
        /// </summary>
        internal override void RemoveAt(int index)
        {
            int first = FindFirstEntryIndex();
            feedNode._UgH(first + index);
            base.RemoveAt(index);
        }
        
        /// <summary>
        /// Same mapping as Insert, with the value and index arguments in the other order.
        /// </summary>
        internal override void InsertItem(object value, int index)
        {
            int first = FindFirstEntryIndex();
            feedNode._i8D(((FeedEntry)value)._rjF(), first + index);
            base.InsertItem(value, index);
        }
    }
}
