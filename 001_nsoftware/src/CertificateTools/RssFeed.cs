/*
 * Keeps an RSS document as an editable model, made of one RssChannel, a list of items and a list
 * of namespace declarations, and converts between that model and the serialized bytes held in
 * data. LoadFromString, LoadFile and LoadAndValidate fill data and then call ParseData, which
 * decodes it, runs it through XmlParser and rebuilds channel, items, namespaces and version via
 * LoadChildren. Edits through WriteProperty, the item and namespace methods or the XMLProlog
 * property set modified or an item's isDirty flag. ToXmlString, which SaveFile and Put also use,
 * rebuilds data with BuildXml only when one of those flags is set. Connection, transfer and OPML
 * callbacks are relayed to the first constructor argument when it implements IOpmlEvents.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>
    /// Extends HttpClient2 so a feed can be fetched with Get and posted with Put. The HTTP
    /// callbacks it overrides are relayed through events.
    /// </summary>
    internal class RssFeed : HttpClient2, IFieldWriter, IFileOperations
    {
        #region Disposable

        /// <summary>
        /// Disposes the parser and the OPML reader before the base client. The null checks let
        /// Dispose run even if construction failed before they were created.
        /// </summary>
        public override void Dispose(bool pClearObject)
        {
            if (xmlParser != null)
            {
                xmlParser.Dispose();
            }

            if (opmlReader != null)
            {
                opmlReader.Dispose();
            }

            base.Dispose(pClearObject);
        }
        #endregion

        #region static
        /// <summary>
        /// Indexed by version. Entry 0 is empty, so BuildXml writes no version attribute for it,
        /// and ParseData maps a document's version attribute back to the index whose entry equals
        /// it.
        /// </summary>
        private static string[] versionNames; // version will look like versionNames[RSSVersion]
        private static int[] versionMasks; /* mapping of mask to version */

        /// <summary>
        /// Codes carried by NativeException. Several checks below use the literal numbers 232 and
        /// 233, which equal ErrorInvalidIndex and ErrorInvalidProperty.
        /// </summary>
        public const int ErrorInvalidVersion = 230;
        public const int ErrorValueFormat = 231;
        public const int ErrorInvalidIndex = 232;
        public const int ErrorInvalidProperty = 233;

        public const int FieldKindNone = 0x0;
        public const int FieldKindText = 0x1;
        public const int FieldKindList = 0x2;
        public const int FieldKindNumeric = 0x4;

        private static Hashtable channelFields; // tagname/attribute name -> attrdesc 
        private static Hashtable channelAttributes; // tagname -> attrdesc
        private static Hashtable itemAttributes; // tagname/attrib -> attrdesc
        private static Hashtable itemFields; // tagname -> attrdesc

        /// <summary>
        /// ParseData removes this fixed three-character prefix from the decoded text when the text
        /// starts with it, before the text reaches the parser.
        /// </summary>
        private const string LeadingMarker = "\u0239\u0187\u0191";

        /// <summary>
        /// Runs once, before first use of the class, to fill the lookup tables. Channel children of
        /// image and textInput are keyed by slash paths, the same form RssChannel uses for its
        /// value keys.
        /// </summary>
        static RssFeed()
        {
            versionNames	= new string[]{ "", "0.91", "0.92", _aAc }; // version will look like versionNames[RSSVersion]
            versionMasks	= new int[]{	 0, 1, 2, 4 }; /* mapping of mask to version */
            channelFields	= new Hashtable();	// tagname -> attrdesc
            channelAttributes		= new Hashtable();	// tagname -> attrdesc
            itemAttributes	= new Hashtable();	// tagname/attrib -> attrdesc
            itemFields	= new Hashtable();	// tagname -> attrdesc

            channelFields["title"]					= new ValueRange( 1, 1 ); 
            channelFields["link"]					= new ValueRange( 1, 1 ); 
            channelFields["description"]				= new ValueRange( 1, 1 ); 
            channelFields["language"]				= new ValueRange( 1, 1 ); 
            channelFields["copyright"]				= new ValueRange( 1, 0x0 ); 
            channelFields["managingEditor"]			= new ValueRange( 1, 0x0 ); 
            channelFields["webMaster"]				= new ValueRange( 1, 0x0 ); 
            channelFields["pubDate"]					= new ValueRange( 1, 0x0 ); 
            channelFields["lastBuildDate"]			= new ValueRange( 1, 0x0 ); 
            channelFields["docs"]					= new ValueRange( 1, 0x0 ); 
            channelFields["ttl"]						= new ValueRange( 4, 0x0 ); 
            channelFields["generator"]				= new ValueRange( 4, 0x0 ); 
            channelFields["rating"]					= new ValueRange( 0x1, 0x0 ); 
            channelFields["skipHours"]				= new ValueRange( 1, 0x0 ); 
            channelFields["skipDays"]				= new ValueRange( 1, 0x0 ); 
            channelFields["category"]				= new ValueRange( 4, 0x0 ); 
            channelFields["cloud"]					= new ValueRange( 2, 0x0 ); 

            channelFields["image/description"]		= new ValueRange( 1, 1 );
            channelFields["image/url"]				= new ValueRange( 1, 1 );
            channelFields["image/title"]				= new ValueRange( 1, 1 );
            channelFields["image/link"]				= new ValueRange( 1, 1 );
            channelFields["image/width"]				= new ValueRange( 1, 0x0 );
            channelFields["image/height"]			= new ValueRange( 1, 0x0 );

            channelFields["textInput/title"]			= new ValueRange( 1, 1 );
            channelFields["textInput/description"]	= new ValueRange( 1, 1 );
            channelFields["textInput/name"]			= new ValueRange( 1, 1 );
            channelFields["textInput/link"]			= new ValueRange( 1, 1 );

            itemFields["title"]					= new ValueRange( 1, 1 );
            itemFields["description"]				= new ValueRange( 1, 1 );
            itemFields["link"]					= new ValueRange( 1, 0x0 );
            itemFields["author"]					= new ValueRange( 4, 0x0 );
            itemFields["comments"]				= new ValueRange( 4, 0x0 );
            itemFields["pubDate"]					= new ValueRange( 4, 0x0 );
            itemFields["source"]					= new ValueRange( 2, 0x0 );
            itemFields["category"]				= new ValueRange( 2, 0x0 );
            itemFields["guid"]					= new ValueRange( 4, 0x0 );
            itemFields["enclosure"]				= new ValueRange( 2, 0x0 );
        }
        #endregion

        #region members
        private RssChannel channel = new RssChannel(); // Channel
        private ObjectList namespaces = new ObjectList(); // Namespaces
        private ObjectList items = new ObjectList(); // Items
        /// <summary>
        /// Index into versionNames. It is 3 after Initialize or Reset, and ParseData sets it from
        /// the document's version attribute.
        /// </summary>
        private int version;
        /// <summary>
        /// A value of -1 lets LoadChildren keep every parsed item. Any other value caps how many
        /// parsed items are added to items. It is set through the MaxItems property.
        /// </summary>
        private int maxItems = -1;
        /// <summary>
        /// Holds ValueFormatPlain or ValueFormatEncoded only when set through SetValueFormat.
        /// BuildXml passes it to each dirty item as its indent level, so by the rule noted at
        /// RssChannel.EscapeText, plain values are escaped and encoded values are written raw.
        /// </summary>
        public int valueFormat;

        public const int ValueFormatPlain = 0;
        public const int ValueFormatEncoded = 1;


        /// <summary>
        /// Together with each item's isDirty flag, this decides in NeedsRebuild whether data is
        /// stale. BuildXml, ParseData, Initialize and Reset clear it.
        /// </summary>
        private bool modified;
        /// <summary>
        /// When non-empty, this is written before the rss element in place of the default XML
        /// declaration. CheckExists appends processing instructions to it.
        /// </summary>
        private string xmlProlog = ""; // prolog
        private XmlParser xmlParser;
        private OpmlReader opmlReader;
        /// <summary>
        /// Serialized form of the feed. It holds the loaded bytes, the last built document, or the
        /// body of the last HTTP response, whichever was stored most recently.
        /// </summary>
        private byte[] data = ByteConstants._yQc; // byte[0]
        /// <summary>
        /// When true, LoadAndValidate refuses a response whose content type matches
        /// application/atom+xml. It is read and written through the CheckContentType property.
        /// </summary>
        private bool checkContentType = true;
        /// <summary>
        /// Null unless the first constructor argument implements IOpmlEvents. Every event override
        /// checks it, so without it all callbacks do nothing.
        /// </summary>
        private IOpmlEvents events;
        #endregion

        public RssFeed(object pSI, object pCP)
            : base(pSI, pCP)
        {
            if (pSI is IOpmlEvents)
                events	= (IOpmlEvents)pSI;

            SetTransferredDataLimit(0);
            // The parser and the reader must exist before Initialize runs, because Initialize
            // calls xmlParser.SetBuildDom.
            xmlParser					= new XmlParser(this, pCP);
            TextEncoder._n1e("UTF-8"); // default encoding
            opmlReader = new OpmlReader(this, pCP);
            Initialize();
        }

        /// <summary>
        /// Empties the model and resets the flags, but does not clear the parser or the OPML
        /// reader. ParseData clears those itself just before calling this, and Reset is the public
        /// counterpart that clears them too.
        /// </summary>
        private void Initialize()
        {
            channel.Reset();
            items.Clear();
            data					= ByteConstants._yQc; // byte[0]
            version					= 3;
            namespaces.Clear();
            // A DOM is needed because ParseData walks xmlParser.rootNode after parsing.
            xmlParser.SetBuildDom(true);
            xmlProlog					= "";
            modified					= false;
            SetValueFormat( 0 );

            _A1D(60);
        }

        #region INPORTANT PUBLIC APIS
        /// <summary>
        /// Sets the entire data itemset from an encoded string (e.g. the file contents).
        /// </summary>
        /// <remarks>
        ///	The string parameter __isn't a file name or URL__; it is a string containing
        /// the contents of an RSS document.
        /// </remarks>
        /// <param name="pItemSet">The string to use as the itemset.</param>
        public void LoadFromString(string pItemSet)
        {
            // The whole model is replaced at once, including any unsaved edits. An empty string
            // leaves an empty model, because ParseData skips parsing when the text is empty.
            data = StringUtil._txA(pItemSet);
            ParseData();
        }

        /// <summary>
        /// This property contains the current RSS header, channel, and items serialized into an encoded string.
        /// </summary>
        /// <remarks>
        ///	Reading this property returns the string of the encoded RSS struct.
        /// </remarks>
        /// <returns>The RSS header, channel, and items serialized into a string.</returns>
        public string ToXmlString()
        {
            // If nothing changed since the last load or build, data is returned as it is, so a
            // loaded feed comes back without being rebuilt.
            if (NeedsRebuild())
            {
                try
                {
                    BuildXml();
                }
                catch(NativeException e)
                {
                    // On failure, the feed text becomes the string returned by the exception's
                    // _UFE. modified stays true because BuildXml clears it only at its end, so the
                    // next call tries to build again.
                    data = StringUtil._txA( e._UFE() );
                }
            }

            return TextEncoder._EgB(data);
        }

        /// <summary>
        /// True when the feed-level flag is set or any item is dirty. A single edited item is
        /// enough to make BuildXml regenerate the whole document.
        /// </summary>
        private bool NeedsRebuild()
        {
            if (modified)
                return true;

            for (int n = 0; n < items.Count; n++)
            {
                if (GetItem(n).isDirty)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the RSS version.
        /// </summary>
        ///	<param name="pVersion">An index into the list of known RSS versions (0 to 3).</param>
        public void SetVersion(int pVersion)
        {
            // The range 0 to 3 matches the four entries of versionNames. Setting the version marks
            // the feed for rebuilding even if the value is unchanged.
            if (pVersion < 0 || pVersion > 3)
                throw new NativeException(ErrorInvalidVersion, "Invalid RSS version." );

            version			= pVersion;
            modified			= true;

            
        }
        
        ///	<summary>
        /// Returns the RSS version.
        ///	</summary>
        /// <returns>The RSS version used.</returns>
        public int GetVersion()
        {
            return version;
        }

        ///	<summary>
        /// Returns the namespace declaration at the given index.
        ///	</summary>
        /// <param name="pIndex">The index of the declaration to retrieve.</param>
        /// <returns>The namespace declaration.</returns>
        public NamespaceDeclaration GetNamespace(int pIndex)
        {
            EnsureNamespace(pIndex);
            return (NamespaceDeclaration) namespaces[pIndex];
        }
        #endregion

        #region Namespaces

        /// <summary>
        /// Rejects indexes outside 0 to Count-1 with code 232. It then fills a null slot with an
        /// empty NamespaceDeclaration, so GetNamespace never hands back null.
        /// </summary>
        internal void EnsureNamespace(int pIndex)
        {
            if (pIndex < 0 || pIndex >= namespaces.Count)
                throw new NativeException(232, "Invalid array index." );

            if (namespaces[pIndex] == null)
                namespaces._jNC( new NamespaceDeclaration(), pIndex);
        }

        #endregion

        #region interal APIs
        /// <summary>
        /// Returns the field itself. Changes made through these accessors do not set modified, so
        /// ToXmlString notices them only if something else marks the feed or an item.
        /// </summary>
        public ObjectList GetNamespaces()
        {
            return namespaces;
        }
        public RssChannel GetChannel()
        {
            return channel;
        }

        /// <summary>
        /// Replaces the channel object without setting modified. A following ToXmlString rebuilds
        /// only if another change is pending.
        /// </summary>
        public void SetChannel(RssChannel pChannel)
        {
            channel = pChannel;
        }

        public ObjectList GetItems()
        {
            return items;
        }

        #endregion

        #region 
        public int GetItemCount()
        {
            return items.Count;
        }

        /// <summary>
        /// Shared guard for item access, using code 232 for any index below zero or at or beyond
        /// the item count.
        /// </summary>
        void CheckItemIndex( int pIndex)
        {
            if (pIndex < 0 || pIndex >= items.Count)
                throw new NativeException(232, "Invalid array index." );
        }

        RssItem GetItem(int pIndex) // returns null if the item is not created
        { 
            CheckItemIndex(pIndex);
            return (RssItem) items[pIndex];
        }

        /// <summary>
        /// Only 0 and 1 are accepted. Any other value throws 202 and leaves the previous format in
        /// place.
        /// </summary>
        public void SetValueFormat(int pValueFormat)
        {
            if (pValueFormat == ValueFormatPlain || pValueFormat == ValueFormatEncoded)
                valueFormat = pValueFormat;
            else
                throw new NativeException(202, "Invalid value for ValueFormat." );
        }

        public int GetValueFormat()
        {
            return valueFormat;
        }
        #endregion

        const string PropertyCountKey = "GetPropertyCount";
        /// <summary>
        /// Dispatches by key through _iZd. Within a branch, _5We selects reading, which returns the
        /// value as text. Otherwise the incoming value is stored and execution reaches the final
        /// return of an empty string. Unknown keys go to the base client.
        /// </summary>
        protected internal override string HandleProperty(PropertyRequest pOidKey)
        {
            if (pOidKey._iZd("ValueFormat"))
            {
                if (pOidKey._5We())
                    return GetValueFormat().ToString() ?? "";
                else
                    SetValueFormat(pOidKey._oSg());
            }
            else if (pOidKey._iZd(PropertyCountKey)) 
                return GetChildCount(pOidKey._wic());
            else if (pOidKey._iZd("MaxItems"))
            {
                // Stored without validation and without setting modified, since it only affects
                // the next parse.
                if (pOidKey._5We())
                    return maxItems.ToString() ?? "";
                else 
                    maxItems = pOidKey._oSg();
            }
            else if (pOidKey._iZd("XMLProlog"))
            {
                if (pOidKey._5We())
                    return xmlProlog;
                else
                {
                    // Changing the prolog marks the feed for rebuilding so the next ToXmlString
                    // writes it.
                    xmlProlog = pOidKey._ZKc();
                    modified = true;
                }
            }
            else if (pOidKey._iZd("ItemAdditionalData") && !pOidKey._5We())
            {
                // An index outside the current items is ignored silently. When _5We is true, this
                // branch is skipped and the key reaches base.HandleProperty.
                int lIndex = pOidKey._73g();
                if (lIndex >= 0 && lIndex < items.Count)
                    ((RssItem)items[lIndex]).SetExtraXml(pOidKey._ZKc());
            }
            else if (pOidKey._iZd("CheckContentType"))
            {
                               if (pOidKey._5We())
                    return checkContentType.ToString() ?? "";
                else
                    checkContentType = pOidKey._lqH();
            }
            else
                return base.HandleProperty(pOidKey);

            return "";
        }

        /// <summary>
        /// Resolves the element part of the name through FindElement and asks that element to count
        /// children named by the child part. The attribute part is not used.
        /// </summary>
        string GetChildCount(string pPropName)
        {
            string[] tn = SplitPropertyName( pPropName );
            return FindElement(tn[0]).CountChildren(tn[1]);
        }

        /// <summary>
        /// For example, with "title" there is no '/' and no '@', so the result is element
        /// "channel", child "title" and an empty attribute.
        /// </summary>
        private string[] SplitPropertyName(string pPropName) // returns element name, child name and attribute name
        {
            string[] tn = new string[3];
            int pos = pPropName.IndexOf("/", StringComparison.Ordinal);
            
            // A name with no '/' is treated as channel-level, and so is one that begins with '/'.
            // In the second case the name keeps its leading slash.
            if (pos <= 0)
            {
                tn[0] = "channel";
                pos = 0;
            }
            else if (pos > 0)
            {
                tn[0] = StringUtil._kUA(pPropName, 0, pos);
                pPropName = StringUtil._Oob(pPropName, pos + 1);
            }

            pos = pPropName.IndexOf("@", StringComparison.Ordinal);
            if (pos < 0)
            {
                tn[1] = pPropName;
                tn[2] = "";
            }
            else
            {
                tn[1] = StringUtil._kUA(pPropName, 0, pos);
                tn[2] = StringUtil._Oob(pPropName, pos+1);
            }

            return tn;
        }

        /// <summary>
        /// Resolves the name to an element and child, then returns either the child's text or one
        /// of its attributes. An unknown element or child, or a missing attribute, throws 233.
        /// </summary>
        public string ReadProperty(string pPropName)
        {
            // Image and textInput fields live on the channel under slash keys. The prefix makes
            // the element part channel and keeps the image/ or textInput/ path for the child
            // lookup. The test ignores case.
            if (pPropName.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || pPropName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal))
                pPropName = "channel/" + pPropName;

            string[] tn = SplitPropertyName( pPropName );
            FeedElement item = FindElement(tn[0]).FindChild(tn[1]);
            if (item == null)
                throw new NativeException(233, "Invalid property name (" + pPropName + ")." );

            // A non-empty attribute part means the name contained '@', as in "category@domain".
            if (tn[2].Length > 0) // attribute
            {
                string atr = item.GetAttribute(tn[2]);
                if(atr==null)
                    throw new NativeException(233, "Invalid attribute name (" + pPropName + ")." );

                return atr;
            }
            else
                return item.GetText();
        }

        /// <summary>
        /// Uses the same name resolution as ReadProperty. An unknown element or child throws 233
        /// before anything is written.
        /// </summary>
        public void WriteProperty(string pPropName, string pValue)
        {
            if (pPropName.ToLower(CultureInfo.InvariantCulture).StartsWith("image", StringComparison.Ordinal) || pPropName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput", StringComparison.Ordinal))
                pPropName = "channel/" + pPropName;

            string[] tn = SplitPropertyName( pPropName );
            FeedElement item = FindElement(tn[0]).FindChild(tn[1]);
            if (item == null)
                throw new NativeException(233, "Invalid property name (" + pPropName + ")." );

            // Unlike ReadProperty, the attribute name is not checked against existing attributes
            // before it is set.
            if (tn[2].Length > 0) // attribute
                item.SetAttribute(tn[2], pValue);
            else
                item.SetText(pValue);

            // Any successful write forces a rebuild on the next ToXmlString, and the owning item is
            // marked dirty so it is written again rather than from its stored XML.
            modified = true;
            FindElement(tn[0]).isDirty = true;
        }
        #region Serialization

        

        /// <summary>
        /// Only fetches. data holds the response body, but the model is untouched until ParseData
        /// runs, as it does in LoadAndValidate.
        /// </summary>
        public void LoadFromText( string pRSSFeed )
        {
            Get( pRSSFeed );
            data = StringUtil._npi( GetResponseBody() );
        }

        /// <summary>
        /// The body sent is ToXmlString's output, so pending edits are built first. Afterward data
        /// holds the server's response. Because BuildXml cleared modified, a later ToXmlString with
        /// no dirty item returns that response instead of the feed.
        /// </summary>
        public override void Put( string pRSSFeed )
        {
            SetPostData(TextEncoder._LSE(ToXmlString()));
            base.Put( pRSSFeed );
            data = StringUtil._npi(GetResponseBody());
        }

        /// <summary>
        /// Loads an RSS file that resides on a Web server.  The
        /// component will fetch the file from the Web server and initialize the
        /// properties from the contents of the file.
        /// </summary>
        ///	<remarks>
        ///	Atom content is refused while the content type check is enabled.
        ///	</remarks>
        /// <param name="pRSSFeed">The URL of the feed to parse.</param>
        public void LoadAndValidate(string pRSSFeed)
        {
            // The content type is checked after the fetch and before parsing. A refused response
            // therefore leaves the response body in data but the previous model in place.
            LoadFromText(pRSSFeed);
            if (checkContentType && StringUtil._8pC(GetReturnedContentType(), "application/atom+xml"))
                throw new NativeException(ErrorInvalidVersion, "Cannot parse Atom data.");

            ParseData();
        }

        /// <summary>
        /// Inserts a single RSS item at the first position of the Items collection.
        /// </summary>
        /// <param name="pData">The raw item data.</param>
        public void AddItem(string pData)
        {
            // New items go to the front, so the most recently added item is items[0]. Missing link
            // and description are passed as empty strings.
            InsertItem(0, pData, "", "");
        }

        public void AddItemFields(string pData, string pLink, string pDescription)
        {
            InsertItem(0, pData, pLink, pDescription);
        }

        /// <summary>
        ///	Inserts an item into the Items collection at the given index.
        /// </summary>
        /// <remarks>
        ///	To remove an item, use the Remove method.
        /// </remarks>
        public void InsertItem(int pIndex, string pItemData, string pLink, string pDescription)
        {
            // With an empty list, only negative indexes are rejected. With a non-empty list, the
            // index must be from 0 to ItemCount - 1.
            if (pIndex < 0 || (GetItemCount() > 0 && pIndex >= GetItemCount()))
                throw new NativeException(202, "Index must be between 0 and ItemCount.");

            items._LdE(new RssItem( pItemData, pLink, pDescription), pIndex );
            modified = true;
        }

        /// <summary>
        /// Removes a single RSS item from the RSS object's Items collection.
        /// </summary>
        public void RemoveItem(int pIndex)
        {
            // Bounds are checked before removal, so a bad index throws 232 and leaves the list
            // unchanged.
            CheckItemIndex(pIndex);
            items.RemoveAt(pIndex);
            modified = true;
        }

        /// <summary>
        /// Adds a namespace declaration to the rss element.
        /// </summary>
        /// <param name="pPrefix">The prefix of the namespace you are adding.</param>
        /// <param name="pLink">The namespace URI.</param>
        public void AddNamespace(string pPrefix, string pLink)
        {
            // No prefix check is made, so adding a prefix that already exists creates a second
            // declaration. SetNamespace updates an existing prefix instead.
            namespaces.Add(new NamespaceDeclaration(pLink, pPrefix));
            modified = true;
        }

        /// <summary>
        /// Compares prefixes with ordinal, case-sensitive equality and returns the first match.
        /// Because it uses GetNamespace, any null slot it passes is filled with an empty
        /// declaration.
        /// </summary>
        internal int FindNamespaceIndex(string pPrefix) // returns -1 if no such item
        {
            for (int n = 0; n < namespaces.Count; n++)
            {
                if ( GetNamespace(n).GetPrefix().Equals(pPrefix))
                    return n;
            }
            
            return -1;
        }

        /// <summary>
        /// Adds or sets a namespace declaration of the rss element.
        /// </summary>
        /// <param name="pPrefix">The prefix of the namespace you are adding or setting.</param>
        /// <param name="pLink">The namespace URI.</param>
        public void SetNamespace(string pPrefix, string pLink)
        {
            // An empty prefix updates the first declaration, whatever its prefix. With no
            // declarations, GetNamespace throws 232.
            if (pPrefix.Length == 0)
                GetNamespace(0).SetNamespaceUri(pLink);
            else
            {
                int index = 0;
                if ((index = FindNamespaceIndex(pPrefix)) >= 0)
                    GetNamespace(index).SetNamespaceUri(pLink);
                else
                    AddNamespace(pPrefix, pLink);
            }

            modified = true;
        }

        /// <summary>
        /// Clears all fields of the control.
        /// </summary>		
        public override void Reset()
        {
             // Does what Initialize does, and also clears the parser and the OPML reader, so no
             // state from an earlier parse survives.
             channel.Reset();
            items.Clear();
            data				= ByteConstants._yQc;// byte[0]
            version				= 3;
            namespaces.Clear();
            xmlParser.Clear();
            xmlParser.SetBuildDom(true);
            xmlProlog				= "";
            modified				= false;
            SetValueFormat( 0 );

            // clean the on-the-fly parsing part
            opmlReader.Reset();
            SetRetryCount(60);
        }
        #endregion

        #region OPML
        /// <summary>
        /// Both methods delegate to the OPML reader, which receives this instance at construction.
        /// Reading returns an attribute by name, and writing passes the whole string to the reader.
        /// </summary>
        public string ReadContextValue( string pProperty )
        {
            return opmlReader.GetAttribute( pProperty );
        }
        public void WriteContextValue( string pProperty )
        {
            opmlReader.ReadFromString( pProperty );
        }
        #endregion

        #region Files
        /// <summary>
        /// data and the model are replaced only after the whole file has been read. A read error
        /// leaves both unchanged.
        /// </summary>
        public void LoadFile(string pLocalFile)
        {
            ByteBuffer2 content = new ByteBuffer2();
            ByteStream lFile = null;
            try
            {
                // The whole file is read into memory in buffers of BufferSize bytes before parsing. A
                // read failure becomes a NativeException, and errors on close are ignored.
                lFile = ByteStream.FromStream(new RewindableStream(ByteStream.ToStream(new FileReadStream(pLocalFile))));
                byte[] buffer = new byte[BufferSize];
                int done = 0;
                while ((done = lFile.ReadRange(buffer, 0, buffer.Length)) > 0)
                    content._fBg(buffer, 0, done);
            }
            catch (IOException)
            {
                throw new NativeException(ErrorFileAccess, "Can't read file \"" + pLocalFile + "\".");
            }
            finally
            {
                if (lFile != null)
                {
                    try
                    {
                        lFile.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            // Parsing runs outside the try block, so parser errors propagate as they are and are
            // not reported as file-access errors.
            data = content._abG();
            ParseData();
        }

        /// <summary>
        /// Writes the UTF-encoded result of ToXmlString to the local file. An IOException while
        /// opening or writing becomes a NativeException, and errors on close are ignored.
        /// </summary>
        public void SaveFile(string pLocalFile)
        {
            ByteStream lFile = null;
            try
            {
                lFile = ByteStream.FromStream(new ForwardingStream(ByteStream.ToStream(new FileWriteStream(pLocalFile))));
                // ToXmlString builds first if anything changed, so the file reflects pending
                // edits. If building fails, the text from the exception is written instead.
                byte[] src = TextEncoder._LSE(ToXmlString());
                lFile.WriteRange(src, 0, src.Length);
            }
            catch (IOException)
            {
                throw new NativeException(ErrorFileAccess, "Can't write to file \"" + pLocalFile + "\".");
            }
            finally
            {
                if (lFile != null)
                {
                    try
                    {
                        lFile.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Maps the element part of a property name to the channel or to one item. An item needs a
        /// bracketed, one-based index; the parsed number is reduced by one, so "item[1]" selects
        /// items[0].
        /// </summary>
        FeedElement FindElement( string pName )
        {
            if (StringUtil._8pC(pName, "channel"))
                return channel;
            else if(pName.ToLower(CultureInfo.InvariantCulture).StartsWith("item", StringComparison.Ordinal))
            {
                int index = -1;
                // Exactly "item" has no index and throws 232. A fifth character other than '['
                // throws 233.
                if (pName.Length > 4)
                {
                    if(pName[4]!='[')
                        throw new NativeException(233, "Invalid property name (" + pName + ")." );
                    index = pName.IndexOf("]", 4, StringComparison.Ordinal);
                }

                // A missing ']' leaves index at -1 and throws 232. Non-numeric text between the
                // brackets makes int.Parse throw FormatException.
                if (index > -1)
                    index = int.Parse(StringUtil._kUA(pName, 5, index)) - 1;
                else
                    throw new NativeException(ErrorInvalidIndex, "Invalid array index." );

                return (FeedElement) items[index];
            }
            else
                throw new NativeException(233, "Invalid property name (" + pName + ")." );
        }

        /// <summary>
        /// Regenerates the whole document into data from the model, then clears modified. Items
        /// that are not dirty are copied from their stored XML text instead of being rewritten.
        /// </summary>
        private void BuildXml()
        {
            // Version 0 maps to the empty entry, so the rss element gets no version attribute.
            string verStr = version != 0 ? "version=\"" + versionNames[version] + "\"" : "";
            // Fills in a default generator only when it has been set to empty. The channel's Reset
            // supplies a different default string.
            if (channel.GetGenerator().Equals(""))
                channel.SetGenerator("IPWorks Version 7.0 RSS Component");

            TextBuffer lData = new TextBuffer();
            // A custom prolog replaces the default declaration. _rxG is appended after it unless
            // the prolog already ends with it.
            if (xmlProlog != null && xmlProlog.Length > 0)
            {
                lData.AppendString(xmlProlog);
                if(!xmlProlog.EndsWith(_rxG, StringComparison.Ordinal))
                    lData.AppendString(_rxG);
            }
            else
                lData.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");

            lData.AppendString("<rss " + verStr);

            // An empty prefix produces a default xmlns attribute. Any other prefix produces
            // xmlns:prefix. Values are written as stored.
            for( int pos = 0; pos < namespaces.Count; pos++)
            {
                NamespaceDeclaration pd = GetNamespace(pos);
                lData.AppendString(" xmlns");
                if (pd.GetPrefix().Length > 0)
                {
                    lData.AppendString(":");
                    lData.AppendString(pd.GetPrefix());
                }

                lData.AppendString("=\"");
                lData.AppendString(pd.GetNamespaceUri());
                lData.AppendString("\"");
            }

            lData.AppendString(">\r\n");

            // header section
            channel.WriteStart(lData);
            // The channel's own fields come first, then the image and textInput blocks, then the
            // items. WriteEnd follows them, so the items sit inside the channel element.
            channel.WriteContent(lData);
            channel.WriteImageXml(lData);
            channel.WriteTextInputXml(lData);

            //Body
            for (int n = 0; n < items.Count; n++)
            {
                // Dirty items are rewritten with the value format as their indent level. Clean
                // ones reuse the XML they were loaded from.
                if(GetItem(n).isDirty)
                {
                    ((FeedElement)items[n]).SetIndentLevel(GetValueFormat());
                    ((FeedElement) items[n]).Write(lData);
                }
                else
                    lData.AppendString(GetItem(n).GetXml());
            }
            
            // Tails
            channel.WriteEnd(lData);

            // Ending
            lData.AppendString("</rss>\r\n");
            // Clearing modified only after data is assigned means a failure anywhere above leaves
            // the feed marked for another build.
            data = StringUtil._txA(lData.ToText());
            modified = false;
        }

        /// <summary>
        /// Decodes data, switching to the encoding named in the XML declaration if there is one. It
        /// then resets the model, parses the text, and rebuilds the model from the DOM.
        /// </summary>
        private void ParseData()
        {
            string isStr = TextEncoder._EgB(data);
            int ppos = isStr.IndexOf("<?xml", StringComparison.Ordinal);
            int pencoding = isStr.IndexOf("encoding=\"", StringComparison.Ordinal);
            // Ten is the length of encoding=", so pencoding moves to the first character of the
            // encoding name. A value of -1, meaning not found, is left as it is.
            pencoding = pencoding > 0 ? pencoding + 10 : pencoding;

            // The encoding is used only when it appears before the first '>' after "<?xml", that
            // is, inside the declaration. For <?xml version="1.0" encoding="utf-8"?> the name is
            // taken up to the next quote.
            if (ppos >= 0 && (pencoding > 0 && pencoding < isStr.IndexOf(">", ppos, StringComparison.Ordinal))) // encoding specified
            {
                string enc = StringUtil._kUA(isStr,
					  pencoding, isStr.IndexOf("\"", pencoding, StringComparison.Ordinal));

                System.Text.Encoding feedEncoding = TextEncoder._n1e(enc);
                isStr = feedEncoding.GetString(data);
            }

            // data is saved before Initialize, which empties it, and restored afterward so
            // ToXmlString can return the loaded bytes.
            byte[] src = StringUtil._npi( data );
            xmlParser.Clear();
            opmlReader.Reset();
            Initialize();
            data = src;
            if (isStr != null && isStr.Length > 0)
            {
                if (isStr.StartsWith(LeadingMarker, StringComparison.Ordinal))
                    isStr = StringUtil._Oob(isStr ,LeadingMarker.Length);

                xmlParser.Write(isStr);
                version = 3;
                // The namespaces list is replaced by the parser's declarations rather than merged
                // with earlier ones.
                xmlParser.ValidateXPath("/");
                namespaces	= xmlParser.GetNamespaces();
                string sversion = xmlParser.GetAttribute("version");

                // If the version attribute matches no entry, version stays at 3.
                for(int pos = 0; pos < versionNames.Length; pos++)
                {
                    if (versionNames[pos].Equals(sversion))
                        version = pos;
                }

                LoadChildren(null, xmlParser.rootNode);
            }

            // Set last so a freshly parsed feed is not rebuilt by the next ToXmlString unless an
            // item reports itself dirty.
            modified = false;
        }

        /// <summary>
        /// Walks the children of pNode. The channel is loaded and descended into. Children of image
        /// and textInput are added directly to the channel. Each item becomes an RssItem whose
        /// children are loaded into it. Anything else becomes a FeedElement added to parent.
        /// </summary>
        private void LoadChildren( FeedElement parent, ElementNode pNode)
        {
            for (ElementNode temp = pNode.GetFirstChild(); temp != null; temp = temp.GetNextSibling())
            {
                string name = temp.GetName();
                FeedElement node = null;
                if (StringUtil._8pC(name, "channel"))
                {
                    channel.Load(xmlParser, temp, false);
                    LoadChildren(channel, temp);
                }
                else if (StringUtil._8pC(name, "image"))
                    LoadChildren(channel, temp);
                else if (StringUtil._8pC(name, "textInput"))
                    LoadChildren(channel, temp);
                else if (StringUtil._8pC(name, "item"))
                {
                    node = new RssItem(xmlParser, temp, false);
                    // Past the maxItems cap the item is still built and its children loaded, but
                    // it is not added to items.
                    if(maxItems == -1 || items.Count < maxItems)
                        items.Add(node);
                    LoadChildren(node, temp);
                }
                else 
                {
                    // This method does not descend into these elements. With a null parent, which
                    // happens at the top level, the element is dropped.
                    node = new FeedElement( xmlParser, temp, true);

                    if (parent != null)
                        parent.Add(node);
                }
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Each override below relays a base-client callback to events with the same arguments, and
        /// does nothing when events is null.
        /// </summary>
        public override void OnConnected(int pConnectionId, string pDescription)
        {
            if (events != null)
                events.FireConnected(pConnectionId, pDescription);
        }
        
        /// <summary>
        /// The security argument pSec is not passed on to the handler.
        /// </summary>
        public override void OnConnectionStatus(string pHost, int pPort, String pDescription, string pSec)
        {
            if (events != null)
                events.FireConnectionStatus(pHost, pPort, pDescription);
        }
        
        public override void OnDisconnected(int pConnectionId, string pDescription)
        {
            if (events != null)
                events.FireDisconnected(pConnectionId, pDescription);
        }

        
        public override void OnStartTransfer(int pConnectionId)
        {
            if (events != null)
                events.FireStartTransfer(pConnectionId);
        }

        public override void OnTransfer(int pConnectionId, Int64 pPos, byte[] pBytes)
        {
            // The handler also receives a value computed from connection pConnectionId's entry in
            // _Aw by _LJB for position pPos.
            if (events!=null)
                events.FireTransfer(pConnectionId, pPos, _Aw[pConnectionId]._LJB(pPos), pBytes);
        }
        public override void OnEndTransfer(int pConnectionId)
        {
            if (events != null)
                events.FireEndTransfer(pConnectionId);
        }

        
        public override void OnError8(int pErrorCode, string pDescription)
        {
            if (events != null)
                events.FireError(pErrorCode, pDescription);
        }
        
        public override void FireHeader(string pField, string pValue)
        {
            if (events != null)
                events.FireHeader(pField, pValue);
        }
        
        public override void FireRedirect(string pLocation, Boolean[] pAccept)
        {
            // The pAccept array is passed through, so a value the handler stores in it is seen by
            // the caller.
            if (events != null)
                events.FireRedirect(pLocation, pAccept);
        }
        
        public override void FireSetCookie(string pName, string pValue, string pExpires, string pDomain, string pPath, Boolean pSecure)
        {
            if (events != null)
                events.FireSetCookie(pName, pValue, pExpires, pDomain, pPath, pSecure);
        }
        
        public override void FireStatus(string pHttpVersion, int pStatusCode, string pDescription)
        {
            if (events != null)
                events.FireStatus(pHttpVersion, pStatusCode, pDescription);
        }
        
        public override void OnLog(int pLogLevel, string pMessage, string pLogType)
        {
            if (events != null)
                events.FireLog(pLogLevel, pMessage, pLogType);
        }

        /// <summary>
        /// Relays the OPML header, as title and generator, to the handler.
        /// </summary>
        public void SetField(string pTitle, string pGenerator)
        {
            if (events != null)
                events.FireOPMLHeader(pTitle, pGenerator);
        }

        /// <summary>
        /// Relays one OPML outline entry, with its nesting level and attributes, to the handler.
        /// </summary>
        public void WriteRecord(int pLevel, string pText, string pType, string pIsComment, string pURL, string pLanguage, string pTitle, string pXmlURL, string pHtmlURL, string pOutlineData)
        {
            if (events != null)
                events.FireOPMLOutline(pLevel, pText, pType, pIsComment, pURL, pLanguage, pTitle, pXmlURL, pHtmlURL, pOutlineData);
        }
        #endregion

        #region Empty Event
        /// <summary>
        /// These members have no body, apart from CheckExists.
        /// </summary>
        public void DeleteFile(string pDTDName) { }
        public void MakeDirectory(string pDetails) { }
        public void CopyFile(string pName, string pValue, string pAttributes, bool pSystem) { }
        public void RemoveDirectory(string pDetails) {}
        public void ListNames(string pName, string[] pAttrs) { }
        public void ChangeDirectory(string pDetails) {}
        public void GetFileInfo(string pContent) {}
        /// <summary>
        /// Each call adds one processing-instruction line to the prolog that BuildXml writes. It
        /// does not set modified, and Initialize and Reset clear the prolog.
        /// </summary>
        public void CheckExists(string pContent) { xmlProlog = xmlProlog + "<?" + pContent + "?>\r\n"; }
        public void MoveFile(string pName, string pSystemId) {}
        public void AppendFile(string pDetails, string pName, string pValue, bool pSystem) {}
        public void RenameEntry(string pDetails, string pName) {}
        #endregion
    }

    /// <summary>
    /// The channel element.
    /// </summary>
    internal class RssChannel : FeedElement
    {
        /// <summary>
        /// Keys passed to GetValue and SetValue. They are the same slash paths as the channelFields
        /// table, plus "category@domain" for the category's domain attribute.
        /// </summary>
        private const string CategoryKey = "category";
        private const string CategoryDomainKey = "category@domain";
        private const string CopyrightKey = "copyright";
        private const string DescriptionKey = "description";
        private const string DocsKey = "docs";
        private const string GeneratorKey = "generator";
        private const string ImageDescriptionKey = "image/description";
        private const string ImageHeightKey = "image/height";
        private const string ImageLinkKey = "image/link";
        private const string ImageTitleKey = "image/title";
        private const string ImageUrlKey = "image/url";
        private const string ImageWidthKey = "image/width";
        private const string LanguageKey = "language";
        private const string LastBuildDateKey = "lastBuildDate";
        private const string LinkKey = "link";
        private const string ManagingEditorKey = "managingEditor";
        private const string PubDateKey = "pubDate";
        private const string SkipDaysKey = "skipDays";
        private const string SkipHoursKey = "skipHours";
        private const string TextInputDescriptionKey = "textInput/description";
        private const string TextInputLinkKey = "textInput/link";
        private const string TextInputNameKey = "textInput/name";
        private const string TextInputTitleKey = "textInput/title";
        private const string TitleKey = "title";
        private const string TtlKey = "ttl";
        private const string WebMasterKey = "webMaster";

        #region public APIs
        public RssChannel() 
            : this("", "")
        {
        }

        /// <summary>
        /// Reset runs first so the default generator and docs values are present. Then the channel
        /// is marked dirty and given the title and description.
        /// </summary>
        public RssChannel( string pTitle, string pDescription) :
            base("channel", "")
        {
            Reset();

            isDirty = true;
            SetTitle(pTitle);
            SetDescription(pDescription);
        }

        /// <summary>
        /// After the base reset, the generator and docs fields get fixed default strings. A channel
        /// cleared this way is therefore never fully empty.
        /// </summary>
        public override void Reset() // override to set built-in values
        {
            base.Reset();
            SetGenerator("IPWorks Version 8.0 RSS Component");
            SetDocs("http://backend.userland.com/rss2");
        }

        #region properties
        /// <summary>
        /// Each getter reads the channel value stored under its key constant through GetValue.
        /// </summary>
        public string GetCategory()
        {
            return GetValue(CategoryKey);
        }

        public string GetCategoryDomain()
        {
            return GetValue(CategoryDomainKey);
        }

        public string GetCopyright()
        {
            return GetValue(CopyrightKey);
        }

        public string GetDescription()
        {
            return GetValue(DescriptionKey);
        }

        public string GetDocs()
        {
            return GetValue(DocsKey);
        }

        public string GetGenerator()
        {
            return GetValue(GeneratorKey);
        }

        public string GetImageDescription()
        {
            return GetValue(ImageDescriptionKey);
        }

        public string GetImageHeight()
        {
            return GetValue(ImageHeightKey);
        }

        public string GetImageLink()
        {
            return GetValue(ImageLinkKey);
        }

        public string GetImageTitle()
        {
            return GetValue(ImageTitleKey);
        }

        public string GetImageUrl()
        {
            return GetValue(ImageUrlKey);
        }

        public string GetImageWidth()
        {
            return GetValue(ImageWidthKey);
        }

        public string GetLanguage()
        {
            return GetValue(LanguageKey);
        }

        public string GetLastBuildDate()
        {
            return GetValue(LastBuildDateKey);
        }

        public string GetLink()
        {
            return GetValue(LinkKey);
        }

        public string GetManagingEditor()
        {
            return GetValue(ManagingEditorKey);
        }

        public string GetPubDate()
        {
            return GetValue(PubDateKey);
        }

        public string GetSkipDays()
        {
            return GetValue(SkipDaysKey);
        }

        public string GetSkipHours()
        {
            return GetValue(SkipHoursKey);
        }

        public string GetTextInputDescription()
        {
            return GetValue(TextInputDescriptionKey);
        }

        public string GetTextInputLink()
        {
            return GetValue(TextInputLinkKey);
        }

        public string GetTextInputName()
        {
            return GetValue(TextInputNameKey);
        }

        public string GetTextInputTitle()
        {
            return GetValue(TextInputTitleKey);
        }

        public string GetTitle()
        {
            return GetValue(TitleKey);
        }

        public string GetTtl()
        {
            return GetValue(TtlKey);
        }

        public string GetWebMaster()
        {
            return GetValue(WebMasterKey);
        }
        #endregion

        #region properties
        /// <summary>
        /// Each setter stores a value under its key constant through SetValue. None of them touch
        /// the feed's modified flag.
        /// </summary>
        public void SetCategory(string pValue)
        {
            SetValue(CategoryKey, pValue);
        }

        public void SetCategoryDomain(string pValue)
        {
            SetValue(CategoryDomainKey, pValue);
        }

        public void SetCopyright(string pValue)
        {
            SetValue(CopyrightKey, pValue);
        }

        public void SetDescription(string pValue)
        {
            SetValue(DescriptionKey, pValue);
        }

        public void SetDocs(string pValue)
        {
            SetValue(DocsKey, pValue);
        }

        public void SetGenerator(string pValue)
        {
            SetValue(GeneratorKey, pValue);
        }

        public void SetImageDescription(string pValue)
        {
            SetValue(ImageDescriptionKey, pValue);
        }

        public void SetImageHeight(string pValue)
        {
            SetValue(ImageHeightKey, pValue);
        }

        public void SetImageLink(string pValue)
        {
            SetValue(ImageLinkKey, pValue);
        }

        public void SetImageTitle(string pValue)
        {
            SetValue(ImageTitleKey, pValue);
        }

        public void SetImageUrl(string pValue)
        {
            SetValue(ImageUrlKey, pValue);
        }

        public void SetImageWidth(string pValue)
        {
            SetValue(ImageWidthKey, pValue);
        }

        public void SetLanguage(string pValue)
        {
            SetValue(LanguageKey, pValue);
        }

        public void SetLastBuildDate(string pValue)
        {
            SetValue(LastBuildDateKey, pValue);
        }

        public void SetLink(string pValue)
        {
            SetValue(LinkKey, pValue);
        }

        public void SetManagingEditor(string pValue)
        {
            SetValue(ManagingEditorKey, pValue);
        }

        public void SetPubDate(string pValue)
        {
            SetValue(PubDateKey, pValue);
        }

        public void SetSkipDays(string pValue)
        {
            SetValue(SkipDaysKey, pValue);
        }

        public void SetSkipHours(string pValue)
        {
            SetValue(SkipHoursKey, pValue);
        }

        public void SetTextInputDescription(string pValue)
        {
            SetValue(TextInputDescriptionKey, pValue);
        }

        public void SetTextInputLink(string pValue)
        {
            SetValue(TextInputLinkKey, pValue);
        }

        public void SetTextInputName(string pValue)
        {
            SetValue(TextInputNameKey, pValue);
        }

        public void SetTextInputTitle(string pValue)
        {
            SetValue(TextInputTitleKey, pValue);
        }

        public void SetTitle(string pValue)
        {
            SetValue(TitleKey, pValue);
        }

        public void SetTtl(string pValue)
        {
            SetValue(TtlKey, pValue);
        }

        public void SetWebMaster(string pValue)
        {
            SetValue(WebMasterKey, pValue);
        }
        #endregion
        #endregion

        #region interal APIs
        /// <summary>
        /// The image block is written only when title, url and link are all non-empty. Description,
        /// height and width are added only when they have values.
        /// </summary>
        public void WriteImageXml(TextBuffer pData)
        {
            if(GetImageTitle().Length == 0 ||GetImageUrl().Length == 0||GetImageLink().Length == 0)
                return;

            pData.AppendString("<image>\r\n<title>" + EscapeText(GetImageTitle()) + "</title>\r\n");
            pData.AppendString("<url>" + EscapeText(GetImageUrl()) + "</url>\r\n");
            pData.AppendString("<link>" + EscapeText(GetImageLink()) + "</link>\r\n");

            if (GetImageDescription().Length > 0)
                pData.AppendString("<description>" + EscapeText(GetImageDescription()) + "</description>\r\n");
            // Height and width are written without EscapeText.
            if (GetImageHeight().Length > 0)
                pData.AppendString("<height>" + GetImageHeight() + "</height>\r\n");
            if (GetImageWidth().Length > 0)
                pData.AppendString("<width>" + GetImageWidth() + "</width>\r\n");

            pData.AppendString("</image>\r\n");
        }

        /// <summary>
        /// The block is written only when all four of description, link, name and title are
        /// non-empty.
        /// </summary>
        public void WriteTextInputXml( TextBuffer pData)
        {
            if (GetTextInputDescription().Length == 0 || GetTextInputLink().Length == 0 || GetTextInputName().Length == 0 || GetTextInputTitle().Length == 0)
                return;

            // The element written here is named textinput in lowercase, while the value keys use
            // textInput.
            pData.AppendString("<textinput>\r\n<description>" + EscapeText(GetTextInputDescription()) + "</description>\r\n");
            pData.AppendString("<link>" + EscapeText(GetTextInputLink()) + "</link>\r\n");
            pData.AppendString("<name>" + EscapeText(GetTextInputName()) + "</name>\r\n");
            pData.AppendString("<title>" + EscapeText(GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
        }

        // Same rule as element text (FeedElement.WriteContent): escaped at level 0, raw at any other.
        private string EscapeText(string value)
        {
            return IndentLevel == 0 ? Escape(value, false) : value;
        }
        #endregion

        #region Clonable
        /// <summary>
        /// Builds a new channel, clears the defaults its constructor set, then copies each child by
        /// index below _ZFH().
        /// </summary>
        public override object Clone()
        {
            RssChannel cln = new RssChannel();
            cln.Clear();
            for (int n = 0; n < _ZFH(); n++)
            {
                // A child that implements ICloneable is cloned. Any other child is added as the
                // same object, so the original and the clone share it.
                if (_NQj(n) is System.ICloneable)
                    cln.Add(((FeedElement)_NQj(n)).Clone());
                else
                    cln.Add(_NQj(n));
            }

            return cln;
        }
        #endregion
    }
}
