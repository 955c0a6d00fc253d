/*
 * Presents one feed entry, parsed either from Atom XML or from an OData JSON tree, through a
 * single set of readers for id, title, category, links, etag and flattened properties. The JSON
 * constructor sets a flag that sends each overridden reader to lookups on a PathNode tree, while
 * XML entries fall through to the base class. Properties and links are read lazily into cached
 * lists, and the link pass is also what fills the etag and edit link, so their getters start that
 * pass on first use. LoadXml and SetPathText drop cached state so that the next read parses again.
 * WriteFeedAsync builds a new Atom entry document from these readers, writing the properties as
 * nested elements under content.
 */
namespace TlsHandshake {
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;

    internal class AtomEntry : AtomEntry2 {
        /// <summary>
        /// Flattened leaf properties as ScalarProperty items, each holding its slash-separated
        /// path. Null means not built yet; LoadXml and SetPathText reset it to null.
        /// </summary>
        private Common.ObjectList _properties;
        /// <summary>
        /// Cached result of the link pass. Null means the pass has not run, and that same pass also
        /// sets _etag and _editLink.
        /// </summary>
        private Common.ObjectList _links;
        /// <summary>
        /// Null means not loaded yet. GetEditLink turns null into "" before it runs the link pass.
        /// </summary>
        private string _editLink;
        /// <summary>
        /// Null means not loaded. The link passes store a value here only while it is still empty,
        /// so the first non-empty etag they find is kept.
        /// </summary>
        private string _etag;
        /// <summary>
        /// Put in front of every property's annotation path, so the path points to the property
        /// inside the larger response.
        /// </summary>
        private string _pathPrefix;
        private bool _isJson;
        private PathNode _jsonRoot;
        /// <summary>
        /// Key value that BuildIdFromContext places in parentheses after the entity-set name.
        /// </summary>
        private int _index;
        /// <summary>
        /// Holds 0, 1 or 2 as returned by DetectMetadataLevel, matching the three constants below.
        /// </summary>
        private int _metadataLevel;
        private string _contextUrl;
        private const int MetadataMinimal = 0;
        private const int MetadataFull = 1;
        private const int MetadataNone = 2;
        private const String TitleName = "title";
        private const String MetadataMarker = "$metadata#";
        private const String IdAnnotation = "@odata.id";
        private const String TypeAnnotation = "@odata.type";
        private const String EtagAnnotation = "@odata.etag";
        private const String EditLinkAnnotation = "@odata.editLink";
        private const String MediaEtagAnnotation = "@odata.mediaEtag";
        private const String MediaEditLinkAnnotation = "@odata.mediaEditLink";
        /// <summary>
        /// Raw JSON for this entry, which GetXml returns unchanged in JSON mode.
        /// </summary>
        private String _jsonText = "";

        /// <summary>
        /// Only constructor that sets _isJson. Every override then reads from root, and _editLink
        /// can arrive already filled from the caller.
        /// </summary>
        internal AtomEntry(PathNode root, int index, String jsonText, String pathPrefix, int metadataLevel, String contextUrl, String editLink) {
            this._pathPrefix = pathPrefix;
            this._jsonRoot = root;
            this._index = index;
            this._jsonText = jsonText;
            this._metadataLevel = metadataLevel;
            this._contextUrl = contextUrl;
            this._editLink = editLink;
            this._isJson = true;
        }

        /// <summary>
        /// Uses ordinal, case-sensitive substring tests. "full" is checked first, so a header
        /// holding both markers gives 1. A header such as "application/json;odata.metadata=none"
        /// gives 2, and a header with neither marker gives 0.
        /// </summary>
        public static int DetectMetadataLevel(String contentType) {
            if (contentType.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0) {
                return 1;
            } else if (contentType.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0) {
                return 2;
            } else {
                return 0;
            }
        }

        public bool IsJson() {
            return this._isJson;
        }

        public override String ReadPathText(String path) {
            if (this._isJson) {
                return this.ReadJsonText(path);
            } else {
                return base.ReadPathText(path);
            }
        }

        /// <summary>
        /// The id annotation is read only at full metadata. At minimal or none metadata the id is
        /// built from the context URL and the entry's index.
        /// </summary>
        public override String ReadId() {
            if (this._isJson) {
                if (this._metadataLevel == 1) {
                    return this.ReadJsonText(AtomEntry.IdAnnotation);
                } else {
                    return this.BuildIdFromContext();
                }
            } else {
                return base.ReadId();
            }
        }

        public override String ReadTitle() {
            if (this._isJson) {
                return this.ReadJsonText(AtomEntry.TitleName);
            } else {
                return base.ReadTitle();
            }
        }

        public override String GetXml() {
            if (this._isJson) {
                return this._jsonText;
            } else {
                return base.GetXml();
            }
        }

        /// <summary>
        /// In JSON mode this returns the type annotation as written, which may start with '#'.
        /// WriteFeedAsync removes that character.
        /// </summary>
        public override String ReadCategoryTerm() {
            if (this._isJson) {
                return this.ReadJsonText(AtomEntry.TypeAnnotation);
            } else {
                return base.ReadCategoryTerm();
            }
        }

        public Common.ObjectList GetLinks() {
            if (this._isJson) {
                return this.LoadJsonLinks();
            } else {
                return this.LoadXmlLinks();
            }
        }

        public Common.ObjectList GetProperties() {
            if (this._isJson) {
                return this.EnsureJsonProperties();
            } else {
                return this.LoadXmlProperties();
            }
        }

        /// <summary>
        /// Leaves _properties null when there is no JSON root, so callers can get null back. The
        /// inner root check repeats the outer one.
        /// </summary>
        public Common.ObjectList EnsureJsonProperties() {
            if (this._properties == null && this._jsonRoot != null) {
                this._properties = new Common.ObjectList();
                if (this._jsonRoot != null) {
                    this.LoadJsonProperties(this._jsonRoot, "");
                }
            }
            return this._properties;
        }

        /// <summary>
        /// Looks only at direct children of the root and reacts only to names that start with '@'.
        /// No entries are added to the list, so in JSON mode this pass only sets the etag and edit
        /// link.
        /// </summary>
        public Common.ObjectList LoadJsonLinks() {
            if (this._links == null) {
                this._links = new Common.ObjectList();
                if (this._jsonRoot != null) {
                    PathNode node;
                    for (node = this._jsonRoot.GetFirstChild(); node != null; node = node.GetNextSibling()) {
                        String name = node.GetName7();
                        String value = node.GetRawName();
                        if (!StringUtil.IsEmpty(name) && name[0] == '@') {
                            // An etag annotation is used only when it is non-empty and no etag has
                            // been stored yet.
                            if (name.Equals(AtomEntry.EtagAnnotation)) {
                                if (!ODataConnection.IsEmptyString(value) && ODataConnection.IsEmptyString(this._etag)) {
                                    this._etag = value;
                                }
                            } else if (name.Equals(AtomEntry.EditLinkAnnotation)) {
                                // A later edit-link annotation replaces an earlier one, unlike the
                                // etag.
                                this._editLink = value;
                                // The etag is looked up only among the siblings that follow the
                                // link annotation; one placed before "@odata.editLink" is read by
                                // its own branch above. The first non-empty etag wins, and a later
                                // one never overwrites it.
                                String linkEtag = this.FindSiblingValue(node, AtomEntry.EtagAnnotation);
                                if (!ODataConnection.IsEmptyString(linkEtag) && ODataConnection.IsEmptyString(this._etag)) {
                                    this._etag = linkEtag;
                                }
                            } else if (name.Equals(AtomEntry.MediaEditLinkAnnotation)) {
                                String mediaEtag = this.FindSiblingValue(node, AtomEntry.MediaEtagAnnotation);
                                if (!ODataConnection.IsEmptyString(mediaEtag) && ODataConnection.IsEmptyString(this._etag)) {
                                    this._etag = mediaEtag;
                                }
                            }
                        }
                    }
                }
            }
            return this._links;
        }

        /// <summary>
        /// The search starts at start itself, then moves to later siblings only, never earlier
        /// ones. It returns the raw value of the first name that matches exactly, or null when none
        /// does.
        /// </summary>
        private String FindSiblingValue(PathNode start, String name) {
            PathNode node;
            for (node = start; node != null; node = node.GetNextSibling()) {
                if (node.GetName7().Equals(name)) {
                    return node.GetRawName();
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the context URL at the "$metadata#" marker. The entity-set name that follows, up
        /// to the next '/', is placed back before the marker with the index in parentheses.
        /// Example: "svc/$metadata#People/$entity" with index 3 gives "svc/" + "People" + "(3)" +
        /// "/$entity" = "svc/People(3)/$entity". The result is "" when the context is empty or has
        /// no marker.
        /// </summary>
        private String BuildIdFromContext() {
            if (StringUtil.IsEmpty(this._contextUrl)) {
                return "";
            } else {
                int markerPos = this._contextUrl.IndexOf(AtomEntry.MetadataMarker, StringComparison.Ordinal);
                if (markerPos >= 0) {
                    // With no later '/', the name runs to the end of the URL and nothing is added
                    // after the parentheses.
                    int slashPos = this._contextUrl.IndexOf('/', markerPos);
                    if (slashPos < 0) {
                        slashPos = this._contextUrl.Length;
                    }
                    StringBuilder builder = new StringBuilder();
                    builder.Append(StringUtil.Substring(this._contextUrl, 0, markerPos));
                    builder.Append(StringUtil.Substring(this._contextUrl, markerPos + AtomEntry.MetadataMarker.Length, slashPos));
                    builder.Append('(');
                    builder.Append(this._index);
                    builder.Append(')');
                    builder.Append(StringUtil.SubstringFrom(this._contextUrl, slashPos));
                    return "" + builder;
                } else {
                    return "";
                }
            }
        }

        /// <summary>
        /// A path that is not found gives "", so callers cannot tell a missing value from an empty
        /// one.
        /// </summary>
        private String ReadJsonText(String path) {
            PathNode node = this._jsonRoot.SelectText(path);
            if (node == null) {
                return "";
            } else {
                return node.GetRawName();
            }
        }

        /// <summary>
        /// Walks the tree depth first. A node with children is entered again with its name added to
        /// the path, and each leaf becomes a ScalarProperty. Top-level leaves have paths with no
        /// leading slash, such as "Name", and nested ones look like "Address/City".
        /// </summary>
        private void LoadJsonProperties(PathNode parent, String path) {
            if (parent == null) {
                return;
            }
            int arrayIndex = 0;
            String currentPath = path;
            if (!ODataConnection.IsEmptyString(currentPath)) {
                // When the parent's score is 1, children get bracketed positions starting at one.
                // For a parent at "Tags", the first child's path is "Tags/[1]" plus its name, and
                // the step at the end of the loop moves the next child to "Tags/[2]".
                if (parent.ReadScore() == 1) {
                    currentPath = currentPath + "/[" + (++arrayIndex) + "]";
                } else if (!path.EndsWith("/", StringComparison.Ordinal)) {
                    currentPath = currentPath + "/";
                }
            }
            PathNode child = parent.GetFirstChild();
            String annotatedName = null;
            String annotatedType = null;
            String edmType = null;
            while (child != null) {
                // This branch still reaches the bracket step below, so a child with children of
                // its own also uses up a position.
                if (child.CountChildren() > 0) {
                    this.LoadJsonProperties(child, currentPath + child.GetName7());
                } else {
                    String name = child.GetName7();
                    // Standalone annotations, such as "@odata.etag", are not properties and are
                    // skipped.
                    if (!StringUtil.IsEmpty(name) && name[0] == '@') {
                        child = child.GetNextSibling();
                        continue;
                    }
                    int atPos = name.IndexOf('@');
                    if (atPos > 0) {
                        if (StringUtil.SubstringFrom(name, atPos).Equals(AtomEntry.TypeAnnotation)) {
                            annotatedName = StringUtil.Substring(name, 0, atPos);
                            annotatedType = child.GetRawName();
                        }
                        child = child.GetNextSibling();
                        continue;
                    }
                    if (annotatedName != null && name.Equals(annotatedName)) {
                        edmType = annotatedType;
                        // Removes the leading '#' from type names such as "#Edm.Decimal", so the
                        // result matches the bare Edm names used below.
                        if (edmType != null && edmType.StartsWith("#", StringComparison.Ordinal)) {
                            edmType = StringUtil.SubstringFrom(edmType, 1);
                        }
                        annotatedName = null;
                        annotatedType = null;
                    } else {
                        // With no annotation, the type is guessed from the node's score. Every
                        // other score leaves the type null, and WriteFeedAsync then writes no type
                        // attribute.
                        switch (child.ReadScore()) {
                            case 3:
                                edmType = "Edm.Int32";
                                break;
                            case 4:
                                edmType = "Edm.Boolean";
                                break;
                            default:
                                edmType = null;
                                break;
                        }
                    }

                    String value = child.GetRawName();
                    ScalarProperty property = new ScalarProperty();
                    property.SetPrefix(currentPath + name);
                    property.SetValue(value);
                    // The null flag depends only on the text, compared without regard to case, so
                    // a value reading "null" is marked null.
                    property.SetNull(ODataConnection.EqualsIgnoreCase(value, "null"));
                    property.SetEdmType(edmType);
                    property.SetAnnotation(this._pathPrefix + currentPath + name);
                    property.SetName(null);
                    this._properties.Add(property);
                }
                // Runs for every child when the parent is indexed, building the next position from
                // the unchanged parent path.
                if (arrayIndex > 0) {
                    currentPath = path + "/[" + (++arrayIndex) + "]";
                }
                child = child.GetNextSibling();
            }
        }

        /// <summary>
        /// Leaves _isJson false with no element, so every call goes to the base class.
        /// </summary>
        internal AtomEntry() {
        }

        /// <summary>
        /// An XML-backed entry. _isJson stays false, so each override passes through to the base
        /// class or to the XML loaders.
        /// </summary>
        internal AtomEntry(XmlNode node, XmlNode document, int kind, String source, String pathPrefix) : base(node, document, kind, source) {
            this._pathPrefix = pathPrefix;
        }

        /// <summary>
        /// Setting "" before the pass lets the pass's "still empty" check accept the first etag it
        /// finds. If the link list is already cached, the pass does nothing, so the etag stays ""
        /// and is not looked up again.
        /// </summary>
        public String GetEtag() {
            if (this._etag == null) {
                this._etag = "";
                this.GetLinks();
            }
            return this._etag;
        }

        public void SetEtag(String value) {
            this._etag = value;
        }

        /// <summary>
        /// Same pattern as GetEtag. An edit link passed to the JSON constructor is returned without
        /// running the link pass.
        /// </summary>
        public String GetEditLink() {
            if (this._editLink == null) {
                this._editLink = "";
                this.GetLinks();
            }
            return this._editLink;
        }

        /// <summary>
        /// All four caches are cleared so the next getter parses the new document again.
        /// </summary>
        public override void LoadXml(String xml) {
            base.LoadXml(xml);
            this._properties = null;
            this._links = null;
            this._etag = null;
            this._editLink = null;
        }

        /// <summary>
        /// Part 0 joins name and email as "N &lt;E&gt;". With no email it is just "N", and with no
        /// name it becomes " &lt;E&gt;" with a leading space. Parts 1 and 2 return one field, and
        /// any other part gives "".
        /// </summary>
        public String GetAuthorPart(int part) {
            if (part == 0) {
                String result = "";
                String name = this.ReadAuthorName();
                String email = this.ReadAuthorEmail();
                if (!ODataConnection.IsEmptyString(name)) {
                    result += name;
                }
                if (!ODataConnection.IsEmptyString(email)) {
                    result += " <";
                    result += email;
                    result += ">";
                }
                return result;
            } else if (part == 1) {
                return this.ReadAuthorName();
            } else if (part == 2) {
                return this.ReadAuthorEmail();
            } else {
                return "";
            }
        }

        /// <summary>
        /// Reverses GetAuthorPart. For part 0 the text is split at the first " &lt;" and the first
        /// "&gt;", so "N &lt;E&gt;" becomes name "N" and email "E". Text missing either marker
        /// becomes the whole name and clears the email. Other part values change nothing.
        /// </summary>
        public void SetAuthorPart(int part, String value) {
            int openPos;
            int closePos;
            if (part == 0) {
                openPos = value.IndexOf(" <", StringComparison.Ordinal);
                closePos = value.IndexOf(">", StringComparison.Ordinal);
                if (openPos == -1 || closePos == -1) {
                    this.SetAuthorName(value);
                    this.SetAuthorEmail("");
                    return;
                }
                this.SetAuthorName(StringUtil.Substring(value, 0, openPos));
                this.SetAuthorEmail(StringUtil.Substring(value, openPos + 2, closePos));
            } else if (part == 1) {
                this.SetAuthorName(value);
            } else if (part == 2) {
                this.SetAuthorEmail(value);
            }
        }

        /// <summary>
        /// Scans only the direct child elements of the entry whose local name is "link", compared
        /// without regard to case.
        /// </summary>
        public Common.ObjectList LoadXmlLinks() {
            if (this._links == null) {
                this._links = new Common.ObjectList();
                if (this.Element != null) {
                    XmlNode node;
                    for (node = this.Element.GetFirstChild(); node != null; node = node.GetNextSibling()) {
                        if (ODataConnection.EqualsIgnoreCase("link", node.GetLocalName())) {
                            String rel = this.GetAttributeValue(node, "rel");
                            String href = this.GetAttributeValue(node, "href");
                            if (rel != null) {
                                // Only links whose rel starts with this fixed schema prefix go
                                // into the list, stored as title, href and rel. The "edit" and
                                // "edit-media" links only set fields, and all other rels are
                                // ignored.
                                if (rel.StartsWith("http://schemas.microsoft.com", StringComparison.Ordinal)) {
                                    this._links.Add(new QualifiedName2(this.GetAttributeValue(node, AtomEntry.TitleName), href, rel));
                                } else if (rel.Equals("edit")) {
                                    // The last "edit" link wins for the href, but its etag is used
                                    // only when none has been stored yet.
                                    this._editLink = href;
                                    if (!ODataConnection.IsEmptyString(this.GetAttributeValue(node, "etag")) && ODataConnection.IsEmptyString(this._etag)) {
                                        this._etag = this.GetAttributeValue(node, "etag");
                                    }
                                } else if (rel.Equals("edit-media") && !ODataConnection.IsEmptyString(this.GetAttributeValue(node, "etag")) && ODataConnection.IsEmptyString(this._etag)) {
                                    this._etag = this.GetAttributeValue(node, "etag");
                                }
                            }
                        }
                    }
                }
            }
            return this._links;
        }

        /// <summary>
        /// Turns each cached property into a path, value and type-code entry in its current list
        /// order. That order is the sorted order if WriteFeedAsync has already run, because it
        /// sorts the list in place.
        /// </summary>
        public byte[] SerializeToBytes() {
            JsonPayloadWriter writer = new JsonPayloadWriter();
            this.GetProperties();
            Common.ObjectList entries = new Common.ObjectList();
            for (int i = 0; i < this._properties.Count; i++) {
                ScalarProperty property = (ScalarProperty)this._properties[i];
                PropertyEntry entry = new PropertyEntry(property.GetPrefix(), property.GetValue(), property.GetTypeCode());
                entries.Add(entry);
            }
            return writer.SerializeProperties(entries);
        }

        /// <exception cref="MailException">MailException</exception>
        public async Task<byte[]> WriteFeedAsync(Common.ObjectList namespaces, bool withLinks, int version) {
            AsyncXmlWriter writer = new AsyncXmlWriter(null, new Object());
            writer.SetIndentChars(" ");
            String metadataNs = this.GetMetadataNamespace(version);
            String dataNs = this.GetDataNamespace(version);
            // A null or empty list is replaced with defaults: Atom as the default namespace, "d"
            // for data and "m" for metadata. An empty list passed in by the caller is filled in
            // place.
            if (namespaces == null || namespaces.Count <= 0) {
                if (namespaces == null) {
                    namespaces = new Common.ObjectList();
                }
                namespaces.Add(new XmlNamespace("http://www.w3.org/2005/Atom", ""));
                namespaces.Add(new XmlNamespace(dataNs, "d"));
                namespaces.Add(new XmlNamespace(metadataNs, "m"));
            }
            // Prefixes are found by matching namespace URIs without regard to case. With the
            // defaults, Atom elements are unprefixed and the others get "d:" and "m:".
            String atomPrefix = "";
            String dataPrefix = "";
            String metadataPrefix = "";
            await writer.WriteXmlDeclarationAsync("1.0", true, true).ConfigureAwait(false);
            // Sets the entry element's own namespace to Atom when it is empty, which changes the
            // element for later use.
            if (ODataConnection.IsEmptyString(this.Element.GetValue())) {
                this.Element.SetValue("http://www.w3.org/2005/Atom");
            }
            await writer.WriteStartElementAsync(this.Element.GetName5(), this.Element.GetValue()).ConfigureAwait(false);

            for (int i = 0; i < namespaces.Count; i++) {
                XmlNamespace ns = (XmlNamespace)namespaces[i];
                String attributeName = "xmlns";
                if (!ODataConnection.IsEmptyString(ns.GetPrefix())) {
                    attributeName = attributeName + ":" + ns.GetPrefix();
                }
                await writer.WriteAttributeStringAsync(attributeName, "", ns.GetUri()).ConfigureAwait(false);
                if (ODataConnection.EqualsIgnoreCase(ns.GetUri(), "http://www.w3.org/2005/Atom")) {
                    atomPrefix = ns.GetPrefix();
                } else if (ODataConnection.EqualsIgnoreCase(ns.GetUri(), dataNs)) {
                    dataPrefix = ns.GetPrefix();
                } else if (ODataConnection.EqualsIgnoreCase(ns.GetUri(), metadataNs)) {
                    metadataPrefix = ns.GetPrefix();
                }
            }

            if (!ODataConnection.IsEmptyString(atomPrefix)) {
                atomPrefix = atomPrefix + ":";
            }
            if (!ODataConnection.IsEmptyString(dataPrefix)) {
                dataPrefix = dataPrefix + ":";
            }
            if (!ODataConnection.IsEmptyString(metadataPrefix)) {
                metadataPrefix = metadataPrefix + ":";
            }
            // The id and summary are written only when non-empty. The title, author and author
            // name are always written, even when empty.
            String text = this.ReadId();
            if (!ODataConnection.IsEmptyString(text)) {
                await writer.WriteElementStringAsync(atomPrefix + "id", "http://www.w3.org/2005/Atom", text).ConfigureAwait(false);
            }
            await writer.WriteStartElementAsync(atomPrefix + AtomEntry.TitleName, "http://www.w3.org/2005/Atom").ConfigureAwait(false);
            await writer.WriteAttributeStringAsync("type", "http://www.w3.org/2005/Atom", "text").ConfigureAwait(false);
            await writer.WriteStringAsync(this.ReadTitle()).ConfigureAwait(false);
            await writer.WriteEndElementAsync().ConfigureAwait(false);
            text = this.ReadSummary();
            if (!ODataConnection.IsEmptyString(text)) {
                await writer.WriteStartElementAsync(atomPrefix + "summary", "http://www.w3.org/2005/Atom").ConfigureAwait(false);
                await writer.WriteAttributeStringAsync("type", "http://www.w3.org/2005/Atom", "text").ConfigureAwait(false);
                await writer.WriteStringAsync(text).ConfigureAwait(false);
                await writer.WriteEndElementAsync().ConfigureAwait(false);
            }

            text = this.ReadAuthorEmail();
            await writer.WriteStartElementAsync(atomPrefix + "author", "http://www.w3.org/2005/Atom").ConfigureAwait(false);
            await writer.WriteElementStringAsync(atomPrefix + "name", "http://www.w3.org/2005/Atom", this.ReadAuthorName()).ConfigureAwait(false);
            if (!ODataConnection.IsEmptyString(text)) {
                await writer.WriteElementStringAsync(atomPrefix + "email", "http://www.w3.org/2005/Atom", text).ConfigureAwait(false);
            }
            await writer.WriteEndElementAsync().ConfigureAwait(false);

            // The JSON link pass adds no entries, so only XML entries produce link elements here.
            // Each stored triple is written back as its rel, title and href.
            if (withLinks) {
                this.GetLinks();
                for (int i = 0; i < this._links.Count; i++) {
                    QualifiedName2 link = (QualifiedName2)this._links[i];
                    await writer.WriteStartElementAsync(atomPrefix + "link", "http://www.w3.org/2005/Atom").ConfigureAwait(false);
                    await writer.WriteAttributeStringAsync("rel", "http://www.w3.org/2005/Atom", link.GetAlias()).ConfigureAwait(false);
                    await writer.WriteAttributeStringAsync(AtomEntry.TitleName, "http://www.w3.org/2005/Atom", link.GetNamespaceName()).ConfigureAwait(false);
                    await writer.WriteAttributeStringAsync("href", "http://www.w3.org/2005/Atom", link.GetTypeName()).ConfigureAwait(false);
                    await writer.WriteAttributeStringAsync("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry").ConfigureAwait(false);
                    await writer.WriteEndElementAsync().ConfigureAwait(false);
                }
            }

            // A leading '#' is removed first, so a term that was only "#" writes no category.
            text = this.ReadCategoryTerm();
            if (!ODataConnection.IsEmptyString(text) && text[0] == '#') {
                text = StringUtil.SubstringFrom(text, 1);
            }
            if (!ODataConnection.IsEmptyString(text)) {
                await writer.WriteStartElementAsync(atomPrefix + "category", "http://www.w3.org/2005/Atom").ConfigureAwait(false);
                await writer.WriteAttributeStringAsync("term", "http://www.w3.org/2005/Atom", text).ConfigureAwait(false);
                await writer.WriteAttributeStringAsync("scheme", "http://www.w3.org/2005/Atom", this.GetSchemeNamespace(version)).ConfigureAwait(false);
                await writer.WriteEndElementAsync().ConfigureAwait(false);
            }

            await writer.WriteStartElementAsync(atomPrefix + "content", "http://www.w3.org/2005/Atom").ConfigureAwait(false);
            await writer.WriteAttributeStringAsync("type", "http://www.w3.org/2005/Atom", "application/xml").ConfigureAwait(false);
            await writer.WriteStartElementAsync(metadataPrefix + "properties", metadataNs).ConfigureAwait(false);
            // Sorting in place by path keeps paths that share a start next to each other.
            // EnsurePathAsync can then reuse elements that are already open instead of closing and
            // reopening them.
            this.GetProperties();
            if (this._properties.Count > 0) {
                this.SortByName(this._properties);
                Common.ObjectList openPath = new Common.ObjectList();
                for (int i = 0; i < this._properties.Count; i++) {
                    ScalarProperty property = (ScalarProperty)this._properties[i];
                    await this.EnsurePathAsync(writer, dataPrefix, property.GetPrefix(), openPath, version).ConfigureAwait(false);
                    // EnsurePathAsync leaves the leaf element open, so the type, null flag or text
                    // go onto it. It stays open until the next property's path, or the loop below,
                    // closes it.
                    if (!ODataConnection.IsEmptyString(property.GetEdmType())) {
                        await writer.WriteAttributeStringAsync(metadataPrefix + "type", metadataNs, property.GetEdmType()).ConfigureAwait(false);
                    }
                    if (property.IsNull()) {
                        await writer.WriteAttributeStringAsync(metadataPrefix + "null", metadataNs, "true").ConfigureAwait(false);
                    } else {
                        await writer.WriteStringAsync(property.GetValue()).ConfigureAwait(false);
                    }
                }
                // Closes whatever nesting the last property left open.
                while (openPath.Count > 0) {
                    await writer.WriteEndElementAsync().ConfigureAwait(false);
                    openPath.RemoveAt(openPath.Count - 1);
                }
            }
            // These three close properties, content and the entry root, in that order.
            await writer.WriteEndElementAsync().ConfigureAwait(false);
            await writer.WriteEndElementAsync().ConfigureAwait(false);
            await writer.WriteEndElementAsync().ConfigureAwait(false);

            return writer.GetBufferBytes();
        }

        /// <exception cref="MailException">MailException</exception>
        private async Task EnsurePathAsync(AsyncXmlWriter writer, String prefix, String path, Common.ObjectList openPath, int version) {
            if (ODataConnection.IsEmptyString(path)) {
                throw new MailException(906, "Name cannot be empty.");
            }
            String[] segments = StringUtil.Split(path, "/");
            int common;
            for (common = 0; common < segments.Length && common < openPath.Count && ODataConnection.EqualsIgnoreCase(segments[common], (String)openPath[common]); common++) {
                ;
            }
            // A path whose segments are all open still gets its own element for the last segment.
            if (common == segments.Length && common > 0) {
                common--;
            }
            // Closes the elements that do not match, innermost first, before opening the new
            // segments.
            while (openPath.Count > common) {
                await writer.WriteEndElementAsync().ConfigureAwait(false);
                openPath.RemoveAt(openPath.Count - 1);
            }
            while (common < segments.Length) {
                await writer.WriteStartElementAsync(prefix + segments[common], this.GetDataNamespace(version)).ConfigureAwait(false);
                openPath.Add(segments[common]);
                ++common;
            }
        }

        /// <summary>
        /// Bubble sort in ascending ordinal order of path, moving smaller items toward the front on
        /// each pass. It stops early after a pass with no swaps. It swaps only when an item is
        /// strictly less, so equal paths keep their order.
        /// </summary>
        private void SortByName(Common.ObjectList list) {
            if (list == null || list.Count <= 1) {
                return;
            }
            int last = list.Count - 1;
            bool swapped = false;
            for (int pass = 0; pass < last; pass++) {
                swapped = false;
                for (int j = last; j > pass; j--) {
                    String current = ((ScalarProperty)list[j]).GetPrefix();
                    String previous = ((ScalarProperty)list[j - 1]).GetPrefix();
                    if (String.Compare(current, previous, StringComparison.Ordinal) < 0) {
                        Object item = list[j];
                        list.RemoveAt(j);
                        list.InsertAt(item, j - 1);
                        swapped = true;
                    }
                }
                if (!swapped) {
                    return;
                }
            }
        }

        /// <summary>
        /// In JSON mode the path is split on "/", and the walk reuses a child with each name or
        /// appends a new one. The last node gets the value, and the entry is marked dirty. Only the
        /// property cache is cleared, so the links, etag and edit link keep their values.
        /// </summary>
        public override void SetPathText(String path, String value) {
            if (this._isJson) {
                String[] segments = StringUtil.Split(path, "/");
                PathNode node = this._jsonRoot;
                for (int i = 0; i < segments.Length; ++i) {
                    String segment = segments[i];
                    if (node.FindChild(segment) != null) {
                        node = node.FindChild(segment);
                    } else {
                        PathNode child = new PathNode();
                        child.SetName(segment);
                        node.AppendChild(child);
                        node = node.FindChild(segment);
                    }
                }
                node.SetRawName(value);
                this.IsXmlDirty = true;
            } else {
                base.SetPathText(path, value);
            }
            this._properties = null;
        }

        /// <summary>
        /// Only the first matching child element is used. A content element counts only when the
        /// base reports content type 3. The base path recorded in the annotations tells which of
        /// the two places the properties came from.
        /// </summary>
        public Common.ObjectList LoadXmlProperties() {
            if (this._properties == null && this.Element != null) {
                this._properties = new Common.ObjectList();
                if (this.Element != null) {
                    XmlNode node;
                    for (node = this.Element.GetFirstChild(); node != null; node = node.GetNextSibling()) {
                        if (ODataConnection.EqualsIgnoreCase(ContentPath, node.GetLocalName()) && base.ReadContentType() == 3) {
                            this.LoadXmlPropertiesFrom(node.FindChildByName("properties"), "", "/content/properties/");
                            break;
                        } else if (ODataConnection.EqualsIgnoreCase("properties", node.GetLocalName())) {
                            this.LoadXmlPropertiesFrom(node, "", "/properties/");
                            break;
                        }
                    }
                }
            }
            return this._properties;
        }

        /// <summary>
        /// Flattens XML in the same way as the JSON loader. Elements with children are entered with
        /// their local name added to the path, and leaves become properties. Each leaf's type and
        /// null flag come from its "type" and "null" attributes, and its Name holds all of its
        /// attributes as text.
        /// </summary>
        private void LoadXmlPropertiesFrom(XmlNode parent, String path, String basePath) {
            if (parent == null) {
                return;
            }
            if (!ODataConnection.IsEmptyString(path) && !path.EndsWith("/", StringComparison.Ordinal)) {
                path = path + "/";
            }

            for (XmlNode child = parent.GetFirstChild(); child != null; child = child.GetNextSibling()) {
                if (child.CountChildren() > 0) {
                    this.LoadXmlPropertiesFrom(child, path + child.GetLocalName(), basePath);
                } else {
                    ScalarProperty property = new ScalarProperty();
                    property.SetPrefix(path + child.GetLocalName());
                    property.SetEdmType(this.GetAttributeValue(child, "type"));
                    property.SetValue(child.GetContent());
                    property.SetNull(ODataConnection.EqualsIgnoreCase(this.GetAttributeValue(child, "null"), "true"));
                    property.SetName(this.GetAttributesText(child));
                    property.SetAnnotation(this._pathPrefix + basePath + path + child.GetLocalName());
                    this._properties.Add(property);
                }
            }
        }

        /// <summary>
        /// Returns "" rather than null when the attribute is missing, so callers can use the result
        /// without checking for null.
        /// </summary>
        private String GetAttributeValue(XmlNode node, String name) {
            AttributeEntry2 attribute = this.FindAttribute(node.attributes, name);
            if (attribute == null) {
                return "";
            } else {
                return attribute.GetValue();
            }
        }

        /// <summary>
        /// Builds text such as a="1" b="2" from local names and values as stored, and trims the
        /// trailing space. An element with no attributes gives "".
        /// </summary>
        private String GetAttributesText(XmlNode node) {
            String result = "";
            for (int i = 0; i < node.attributes.Count; i++) {
                AttributeEntry2 attribute = (AttributeEntry2)node.attributes[i];
                result = result + attribute.GetLocalName() + "=\"" + attribute.GetValue() + "\" ";
            }
            return result.Trim();
        }

        /// <summary>
        /// Version 2 selects the newer namespace URI, and any other version selects the older one.
        /// The two helpers below follow the same rule.
        /// </summary>
        private String GetDataNamespace(int version) {
            if (version == 2) {
                return "http://docs.oasis-open.org/odata/ns/data";
            } else {
                return "http://schemas.microsoft.com/ado/2007/08/dataservices";
            }
        }

        private String GetMetadataNamespace(int version) {
            if (version == 2) {
                return "http://docs.oasis-open.org/odata/ns/metadata";
            } else {
                return "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
            }
        }

        private String GetSchemeNamespace(int version) {
            if (version == 2) {
                return "http://docs.oasis-open.org/odata/ns/scheme";
            } else {
                return "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
            }
        }
    }
}
