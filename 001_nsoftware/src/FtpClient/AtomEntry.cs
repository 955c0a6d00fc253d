/*
 * Wraps one OData entry that comes either from a JSON object or from an Atom XML element, and
 * answers the same questions about it in both cases: id, title, type name, ETag, edit link, author
 * and a flat list of properties. The isJson flag, set only by the JSON constructor, sends each
 * getter to the JSON reader or to the XML base class. Properties and links are built lazily into
 * cached lists, which are cleared by ResetCachedValues and, for properties, by SetPropertyValue.
 * WriteEntryAsync then turns the entry back into an Atom entry, nesting slash-separated property
 * names into nested XML elements.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace FtpClient {

  internal class AtomEntry : ODataWriterBase {
    /// <summary>
    /// Lazily built list of ODataProperty items; null means not yet built, so the next
    /// GetProperties rebuilds it from the JSON or XML source.
    /// </summary>
    private CredentialTypes.ObjectList properties;
    /// <summary>
    /// Lazily built link list; building it also fills editLink and etag as a side effect.
    /// </summary>
    private CredentialTypes.ObjectList links;
    private string editLink;
    /// <summary>
    /// Null means not yet looked up; an empty string is treated as no ETag, so the first non-empty
    /// ETag found while building links is the one kept.
    /// </summary>
    private string etag;
    private string basePath;
    private bool isJson;
    private JsonNode jsonNode;
    /// <summary>
    /// Key placed in parentheses when BuildEntryId builds an id from the context.
    /// </summary>
    private int key;
    /// <summary>
    /// Holds one of the three Metadata constants below, as returned by ParseMetadataLevel.
    /// </summary>
    private int metadataLevel;
    private string context;
    private const int MetadataMinimal = 0;
    private const int MetadataFull = 1;
    private const int MetadataNone = 2;
    private const string TitleElement = "title";
    private const string MetadataMarker = "$metadata#";
    private const string ODataId = "@odata.id";
    private const string ODataType = "@odata.type";
    private const string ODataETag = "@odata.etag";
    private const string ODataEditLink = "@odata.editLink";
    private const string ODataMediaETag = "@odata.mediaEtag";
    private const string ODataMediaEditLink = "@odata.mediaEditLink";
    private const string AtomNamespace = "http://www.w3.org/2005/Atom";
    private string entryName = "";

    /// <summary>
    /// JSON entry: the only constructor that sets isJson, so every getter on this instance reads
    /// from node instead of the XML element.
    /// </summary>
    internal AtomEntry(JsonNode node, int key, string name, string basePath, int metadataLevel, string context, string editLink) {
      this.basePath = basePath;
      jsonNode = node;
      this.key = key;
      entryName = name;
      this.metadataLevel = metadataLevel;
      this.context = context;
      this.editLink = editLink;
      isJson = true;
    }

    /// <summary>
    /// Leaves isJson false and every source null, so getters fall through to the base class.
    /// </summary>
    internal AtomEntry() {
    }

    internal AtomEntry(NodeScope element, NodeScope feed, int index, string name, string basePath) : base(element, feed, index, name) {
      this.basePath = basePath;
    }

    /// <summary>
    /// Looks for the full marker first, then none, and otherwise defaults to minimal; for example
    /// "application/json;odata.metadata=full" gives MetadataFull, and a type with neither marker
    /// gives MetadataMinimal.
    /// </summary>
    public static int ParseMetadataLevel(string contentType) {
      if (contentType.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0) {
        return MetadataFull;
      }
      if (contentType.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0) {
        return MetadataNone;
      }
      return MetadataMinimal;
    }

    public bool IsOwnEntry() {
      return isJson;
    }

    public override string GetPropertyValue(string name) {
      if (isJson) {
        return GetJsonValue(name);
      }
      return base.GetPropertyValue(name);
    }

    public override string GetEntryId() {
      if (isJson) {
        if (metadataLevel == MetadataFull) {
          return GetJsonValue(ODataId);
        }
        return BuildEntryId();
      }
      return base.GetEntryId();
    }

    public override string GetTitle() {
      if (isJson) {
        return GetJsonValue(TitleElement);
      }
      return base.GetTitle();
    }

    public override string GetEntryName() {
      if (isJson) {
        return entryName;
      }
      return base.GetEntryName();
    }

    public override string GetTypeName() {
      if (isJson) {
        return GetJsonValue(ODataType);
      }
      return base.GetTypeName();
    }

    public CredentialTypes.ObjectList GetLinks() {
      if (isJson) {
        return BuildLinks();
      }
      return BuildLinksFromXml();
    }

    public CredentialTypes.ObjectList GetProperties() {
      if (isJson) {
        return BuildProperties();
      }
      return BuildPropertiesFromXml();
    }

    /// <summary>
    /// Fills the cache only once, and only when a JSON node exists; otherwise the current cache,
    /// possibly null, is returned.
    /// </summary>
    public CredentialTypes.ObjectList BuildProperties() {
      if (properties == null && jsonNode != null) {
        properties = new CredentialTypes.ObjectList();
        if (jsonNode != null) {
          CollectJsonProperties(jsonNode, "");
        }
      }
      return properties;
    }

    /// <summary>
    /// Scans only the top-level annotation children (names starting with '@') and records the edit
    /// link and ETag found there; an ETag is only taken while none has been stored yet, so the
    /// first non-empty one wins.
    /// </summary>
    public CredentialTypes.ObjectList BuildLinks() {
      if (links == null) {
        links = new CredentialTypes.ObjectList();
        if (jsonNode != null) {
          for (JsonNode child = jsonNode.FirstChild(); child != null; child = child.NextSibling()) {
            string name = child.GetName();
            string value = child.GetValue();
            if (!StringUtil.IsBlank(name) && name[0] == '@') {
              if (name.Equals(ODataETag)) {
                if (!NullableString.IsEmpty(value) && NullableString.IsEmpty(etag)) {
                  etag = value;
                }
              } else if (name.Equals(ODataEditLink)) {
                editLink = value;
                // The ETag is looked up from this annotation onward, so an @odata.etag placed
                // before the edit link is found only by the branch above.
                string linkETag = FindSiblingValue(child, ODataETag);
                if (!NullableString.IsEmpty(linkETag) && NullableString.IsEmpty(etag)) {
                  etag = linkETag;
                }
              } else if (name.Equals(ODataMediaEditLink)) {
                string mediaETag = FindSiblingValue(child, ODataMediaETag);
                if (!NullableString.IsEmpty(mediaETag) && NullableString.IsEmpty(etag)) {
                  etag = mediaETag;
                }
              }
            }
          }
        }
      }
      return links;
    }

    /// <summary>
    /// Checks start itself and then each later sibling, returning the first value whose name
    /// matches, or null when none does.
    /// </summary>
    private string FindSiblingValue(JsonNode start, string name) {
      for (JsonNode node = start; node != null; node = node.NextSibling()) {
        if (node.GetName().Equals(name)) {
          return node.GetValue();
        }
      }
      return null;
    }

    /// <summary>
    /// Rebuilds an entity id from the context by dropping the metadata marker and inserting the key
    /// after the entity set name. Example: context "svc/$metadata#Products/$entity" with key 5: the
    /// marker is found, end is the '/' before "$entity", and the result is
    /// "svc/Products(5)/$entity"; with no '/' after the marker, end is the string length and the
    /// result is "svc/Products(5)".
    /// </summary>
    private string BuildEntryId() {
      if (StringUtil.IsBlank(context)) {
        return "";
      }
      int marker = context.IndexOf(MetadataMarker, StringComparison.Ordinal);
      if (marker >= 0) {
        int end = context.IndexOf('/', marker);
        if (end < 0) {
          end = context.Length;
        }
        StringBuilder id = new StringBuilder();
        id.Append(StringUtil.SubstringRange(context, 0, marker));
        id.Append(StringUtil.SubstringRange(context, marker + MetadataMarker.Length, end));
        id.Append('(');
        id.Append(key);
        id.Append(')');
        id.Append(StringUtil.SubstringFrom(context, end));
        return id.ToString();
      }
      return "";
    }

    /// <summary>
    /// Returns an empty string rather than null when the named node is absent.
    /// </summary>
    private string GetJsonValue(string name) {
      JsonNode node = jsonNode.FindNode(name);
      if (node == null) {
        return "";
      }
      return node.GetValue();
    }

    private void CollectJsonProperties(JsonNode node, string path) {
      if (node == null) {
        return;
      }
      int arrayIndex = 0;
      string prefix = path;
      if (!NullableString.IsEmpty(prefix)) {
        // For a node of type 1 the children are numbered instead of separated by '/': a path "A"
        // with children "x" and "y" gives "A/[1]x" and then "A/[2]y", the counter advancing after
        // each child below.
        if (node.GetNodeType() == 1) {
          arrayIndex = arrayIndex + 1;
          prefix = path + "/[" + arrayIndex.ToString() + "]";
        } else if (!path.EndsWith("/", StringComparison.Ordinal)) {
          prefix += "/";
        }
      }
      JsonNode child = node.FirstChild();
      string annotatedName = null;
      string annotatedType = null;
      string type = null;
      while (child != null) {
        if (child.ChildCount() > 0) {
          CollectJsonProperties(child, prefix + child.GetName());
        } else {
          string name = child.GetName();
          if (!StringUtil.IsBlank(name) && name[0] == '@') {
            child = child.NextSibling();
            continue;
          }
          int at = name.IndexOf('@');
          // A name with '@' after its first character is an annotation on another property; only
          // the @odata.type annotation is kept, and every such annotation is itself left out of
          // the list.
          if (at > 0) {
            if (StringUtil.SubstringFrom(name, at).Equals(ODataType)) {
              annotatedName = StringUtil.SubstringRange(name, 0, at);
              annotatedType = child.GetValue();
            }
            child = child.NextSibling();
            continue;
          }
          // The stored annotation applies only to a sibling whose name matches, and is cleared
          // once used so it types just that one property; a leading '#' on the type is removed.
          if (annotatedName != null && name.Equals(annotatedName)) {
            type = annotatedType;
            if (type != null && type.StartsWith("#", StringComparison.Ordinal)) {
              type = StringUtil.SubstringFrom(type, 1);
            }
            annotatedName = null;
            annotatedType = null;
          } else {
            // Without a type annotation, node type 3 maps to Edm.Int32 and 4 to Edm.Boolean. Every other
            // node type leaves the property untyped.
            switch (child.GetNodeType()) {
              case 3:
                type = "Edm.Int32";
                break;
              case 4:
                type = "Edm.Boolean";
                break;
              default:
                type = null;
                break;
            }
          }
          string value = child.GetValue();
          ODataProperty property = new ODataProperty();
          property.SetName(prefix + name);
          property.SetValue(value);
          // The JSON literal null arrives as the text "null", which is what marks the property
          // null here.
          property.SetIsNull(NullableString.AreEqual(value, "null"));
          property.SetPropertyType(type);
          // The full path adds basePath in front of the entry-relative name.
          property.SetFullPath(basePath + prefix + name);
          property.SetAttributes(null);
          properties.Add(property);
        }
        if (arrayIndex > 0) {
          arrayIndex = arrayIndex + 1;
          prefix = path + "/[" + arrayIndex.ToString() + "]";
        }
        child = child.NextSibling();
      }
    }

    /// <summary>
    /// Sets the field to an empty string before building links, so later calls return the cached
    /// value without scanning again even when no ETag exists.
    /// </summary>
    public string GetETag() {
      if (etag == null) {
        etag = "";
        GetLinks();
      }
      return etag;
    }

    public void SetETag(string value) {
      etag = value;
    }

    /// <summary>
    /// Same lazy pattern as GetETag: marks the edit link as looked up, then lets link building fill
    /// it if present.
    /// </summary>
    public string GetEditLink() {
      if (editLink == null) {
        editLink = "";
        GetLinks();
      }
      return editLink;
    }

    /// <summary>
    /// Clears both lazy caches so they are rebuilt on next use.
    /// </summary>
    public override void ResetCachedValues(string value) {
      base.ResetCachedValues(value);
      properties = null;
      links = null;
    }

    /// <summary>
    /// Field 0 combines both parts as "name &lt;email&gt;": name "N" and email "e" give "N
    /// &lt;e&gt;", email alone gives " &lt;e&gt;", and name alone gives just "N". Fields 1 and 2
    /// return one part, and any other value gives an empty string.
    /// </summary>
    public string GetAuthorValue(int field) {
      if (field == 0) {
        string author = "";
        string name = GetAuthorName();
        string email = GetAuthorEmail();
        if (!NullableString.IsEmpty(name)) {
          author += name;
        }
        if (!NullableString.IsEmpty(email)) {
          author += " <";
          author += email;
          author += ">";
        }
        return author;
      }
      if (field == 1) {
        return GetAuthorName();
      }
      if (field == 2) {
        return GetAuthorEmail();
      }
      return "";
    }

    /// <summary>
    /// Reverse of GetAuthorValue for field 0: "N &lt;e&gt;" has " &lt;" at 1 and "&gt;" at 4, so
    /// the name becomes "N" and the email the text between positions 3 and 4, "e". When either
    /// marker is missing, the whole value becomes the name and the email is cleared. Other field
    /// numbers change nothing.
    /// </summary>
    public void SetAuthorValue(int field, string value) {
      if (field == 0) {
        int open = value.IndexOf(" <", StringComparison.Ordinal);
        int close = value.IndexOf(">", StringComparison.Ordinal);
        if (open == -1 || close == -1) {
          SetAuthorName(value);
          SetAuthorEmail("");
          return;
        }
        SetAuthorName(StringUtil.SubstringRange(value, 0, open));
        SetAuthorEmail(StringUtil.SubstringRange(value, open + 2, close));
        return;
      }
      if (field == 1) {
        SetAuthorName(value);
        return;
      }
      if (field == 2) {
        SetAuthorEmail(value);
      }
    }

    /// <summary>
    /// Reads the link children of the Atom entry: links whose rel starts with the Microsoft schemas
    /// prefix are kept as AtomLink items, while "edit" and "edit-media" links only supply the edit
    /// link and an ETag.
    /// </summary>
    public CredentialTypes.ObjectList BuildLinksFromXml() {
      if (links == null) {
        links = new CredentialTypes.ObjectList();
        if (entryElement != null) {
          for (NodeScope child = entryElement.FirstChild(); child != null; child = child.NextSibling()) {
            if (NullableString.AreEqual("link", child.GetLocalName())) {
              string rel = GetAttribute(child, "rel");
              string href = GetAttribute(child, "href");
              if (rel != null) {
                if (rel.StartsWith("http://schemas.microsoft.com", StringComparison.Ordinal)) {
                  links.Add(new AtomLink(GetAttribute(child, "title"), href, rel));
                } else if (rel.Equals("edit")) {
                  editLink = href;
                  if (!NullableString.IsEmpty(GetAttribute(child, "etag")) && NullableString.IsEmpty(etag)) {
                    etag = GetAttribute(child, "etag");
                  }
                } else if (rel.Equals("edit-media") && !NullableString.IsEmpty(GetAttribute(child, "etag")) && NullableString.IsEmpty(etag)) {
                  etag = GetAttribute(child, "etag");
                }
              }
            }
          }
        }
      }
      return links;
    }

    /// <summary>
    /// GetProperties is called for its side effect of filling the properties field, which the loop
    /// then reads directly.
    /// </summary>
    public byte[] SerializeProperties() {
      EntrySerializer serializer = new EntrySerializer();
      GetProperties();
      CredentialTypes.ObjectList serialized = new CredentialTypes.ObjectList();
      for (int i = 0; i < properties.Count; i++) {
        ODataProperty property = (ODataProperty)properties[i];
        SerializedProperty item = new SerializedProperty(property.GetName(), property.GetValue(), property.GetValueKind());
        serialized.Add(item);
      }
      return serializer.Serialize(serialized);
    }

    /// <summary>
    /// Builds a complete Atom XML entry and returns its bytes: id, title, optional summary, author,
    /// optional links, optional category, then the properties inside content. version 2 selects the
    /// OASIS namespaces and any other value the older Microsoft ones.
    /// </summary>
    public async Task<byte[]> WriteEntryAsync(CredentialTypes.ObjectList namespaces, bool writeLinks, int version) {
      AsyncXmlWriter writer = new AsyncXmlWriter(null, new object());
      writer.SetIndent(" ");
      string metadataNamespace = GetMetadataNamespace(version);
      string dataNamespace = GetDataNamespace(version);
      // When the caller passes an empty list, the default declarations are added to that same
      // list: Atom as the default namespace, data as "d" and metadata as "m".
      if (namespaces == null || namespaces.Count <= 0) {
        if (namespaces == null) {
          namespaces = new CredentialTypes.ObjectList();
        }
        namespaces.Add(new XmlAttribute(AtomNamespace, ""));
        namespaces.Add(new XmlAttribute(dataNamespace, "d"));
        namespaces.Add(new XmlAttribute(metadataNamespace, "m"));
      }
      string atomPrefix = "";
      string dataPrefix = "";
      string metadataPrefix = "";
      await writer.WriteStartDocumentAsync("1.0", true, true);
      if (NullableString.IsEmpty(entryElement.GetNamespace())) {
        entryElement.SetNamespace(AtomNamespace);
      }
      await writer.WriteStartElementAsync(entryElement.GetQualifiedName(), entryElement.GetNamespace());
      // Each declaration is written on the entry element, and its prefix is remembered by URI so
      // later element names can be qualified with it.
      for (int i = 0; i < namespaces.Count; i++) {
        XmlAttribute ns = (XmlAttribute)namespaces[i];
        string attributeName = "xmlns";
        if (!NullableString.IsEmpty(ns.GetPrefix())) {
          attributeName = string.Concat(attributeName, ":", ns.GetPrefix());
        }
        await writer.WriteAttributeAsync(attributeName, "", ns.GetUri());
        if (NullableString.AreEqual(ns.GetUri(), AtomNamespace)) {
          atomPrefix = ns.GetPrefix();
        } else if (NullableString.AreEqual(ns.GetUri(), dataNamespace)) {
          dataPrefix = ns.GetPrefix();
        } else if (NullableString.AreEqual(ns.GetUri(), metadataNamespace)) {
          metadataPrefix = ns.GetPrefix();
        }
      }
      // A colon is added only to non-empty prefixes, so names become "d:Name" with a prefix and
      // stay bare in a default namespace.
      if (!NullableString.IsEmpty(atomPrefix)) {
        atomPrefix += ":";
      }
      if (!NullableString.IsEmpty(dataPrefix)) {
        dataPrefix += ":";
      }
      if (!NullableString.IsEmpty(metadataPrefix)) {
        metadataPrefix += ":";
      }

      string value = GetEntryId();
      if (!NullableString.IsEmpty(value)) {
        await writer.WriteElementStringAsync(string.Concat(atomPrefix, "id"), AtomNamespace, value);
      }
      // The title element is always written, even when the title is empty, while summary and email
      // are written only when present.
      await writer.WriteStartElementAsync(string.Concat(atomPrefix, TitleElement), AtomNamespace);
      await writer.WriteAttributeAsync("type", AtomNamespace, "text");
      await writer.WriteTextAsync(GetTitle());
      await writer.WriteEndElementAsync();

      value = GetSummary();
      if (!NullableString.IsEmpty(value)) {
        await writer.WriteStartElementAsync(string.Concat(atomPrefix, "summary"), AtomNamespace);
        await writer.WriteAttributeAsync("type", AtomNamespace, "text");
        await writer.WriteTextAsync(value);
        await writer.WriteEndElementAsync();
      }

      value = GetAuthorEmail();
      await writer.WriteStartElementAsync(string.Concat(atomPrefix, "author"), AtomNamespace);
      await writer.WriteElementStringAsync(string.Concat(atomPrefix, "name"), AtomNamespace, GetAuthorName());
      if (!NullableString.IsEmpty(value)) {
        await writer.WriteElementStringAsync(string.Concat(atomPrefix, "email"), AtomNamespace, value);
      }
      await writer.WriteEndElementAsync();

      if (writeLinks) {
        GetLinks();
        for (int i = 0; i < links.Count; i++) {
          AtomLink link = (AtomLink)links[i];
          await writer.WriteStartElementAsync(string.Concat(atomPrefix, "link"), AtomNamespace);
          await writer.WriteAttributeAsync("rel", AtomNamespace, link.GetRel());
          await writer.WriteAttributeAsync(TitleElement, AtomNamespace, link.GetTitle());
          await writer.WriteAttributeAsync("href", AtomNamespace, link.GetHref());
          await writer.WriteAttributeAsync("type", AtomNamespace, "application/atom+xml;type=entry");
          await writer.WriteEndElementAsync();
        }
      }

      // A leading '#' on the type name is removed before it becomes the category term.
      value = GetTypeName();
      if (!NullableString.IsEmpty(value) && value[0] == '#') {
        value = StringUtil.SubstringFrom(value, 1);
      }
      if (!NullableString.IsEmpty(value)) {
        await writer.WriteStartElementAsync(string.Concat(atomPrefix, "category"), AtomNamespace);
        await writer.WriteAttributeAsync("term", AtomNamespace, value);
        await writer.WriteAttributeAsync("scheme", AtomNamespace, GetSchemeNamespace(version));
        await writer.WriteEndElementAsync();
      }

      await writer.WriteStartElementAsync(string.Concat(atomPrefix, "content"), AtomNamespace);
      await writer.WriteAttributeAsync("type", AtomNamespace, "application/xml");
      await writer.WriteStartElementAsync(string.Concat(metadataPrefix, "properties"), metadataNamespace);
      GetProperties();
      if (properties.Count > 0) {
        // Sorting by name places properties that share a path prefix next to each other, which
        // lets WritePathAsync keep their common parent elements open; it also reorders the cached
        // list itself.
        SortProperties(properties);
        CredentialTypes.ObjectList openPath = new CredentialTypes.ObjectList();
        for (int i = 0; i < properties.Count; i++) {
          ODataProperty property = (ODataProperty)properties[i];
          await WritePathAsync(writer, dataPrefix, property.GetName(), openPath, version);
          if (!NullableString.IsEmpty(property.GetPropertyType())) {
            await writer.WriteAttributeAsync(string.Concat(metadataPrefix, "type"), metadataNamespace, property.GetPropertyType());
          }
          if (property.IsNull()) {
            await writer.WriteAttributeAsync(string.Concat(metadataPrefix, "null"), metadataNamespace, "true");
          } else {
            await writer.WriteTextAsync(property.GetValue());
          }
        }
        // Closes whatever property path elements are still open before the three closes below,
        // which end properties, content and the entry in that order.
        while (openPath.Count > 0) {
          await writer.WriteEndElementAsync();
          openPath.RemoveAt(openPath.Count - 1);
        }
      }
      await writer.WriteEndElementAsync();
      await writer.WriteEndElementAsync();
      await writer.WriteEndElementAsync();
      return writer.GetBytes();
    }

    /// <summary>
    /// Keeps pathSegments as the stack of currently open property elements. It finds how many
    /// leading segments of path match that stack, closes the deeper open elements, and opens the
    /// remaining segments. Example: open [Address, City] and path "Address/Zip" match one segment,
    /// so City is closed and Zip opened. The last element is left open for the caller to write its
    /// attributes and text.
    /// </summary>
    private async Task WritePathAsync(AsyncXmlWriter writer, string prefix, string path, CredentialTypes.ObjectList pathSegments, int version) {
      if (NullableString.IsEmpty(path)) {
        throw new OAuthException(906, "Name cannot be empty.");
      }
      string[] segments = StringUtil.Split(path, "/");
      int index = 0;
      while (index < pathSegments.Count && index < segments.Length) {
        if (!NullableString.AreEqual(segments[index], (string)pathSegments[index])) {
          break;
        }
        index++;
      }
      while (pathSegments.Count > index) {
        await writer.WriteEndElementAsync();
        pathSegments.RemoveAt(pathSegments.Count - 1);
      }
      for (; index < segments.Length; index++) {
        await writer.WriteStartElementAsync(string.Concat(prefix, segments[index]), GetDataNamespace(version));
        pathSegments.Add(segments[index]);
      }
    }

    /// <summary>
    /// Bubble sort by ordinal name comparison: each pass moves the smallest remaining name from the
    /// end down to position i, and sorting stops after a pass with no swap. Ordinal order puts
    /// uppercase names before lowercase ones.
    /// </summary>
    private void SortProperties(CredentialTypes.ObjectList list) {
      if (list == null || list.Count <= 1) {
        return;
      }
      int last = list.Count - 1;
      for (int i = 0; i < last; i++) {
        bool swapped = false;
        for (int j = last; j > i; j--) {
          string current = ((ODataProperty)list[j]).GetName();
          string previous = ((ODataProperty)list[j - 1]).GetName();
          if (string.Compare(current, previous, StringComparison.Ordinal) < 0) {
            object item = list[j];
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
    /// In JSON mode walks the slash-separated name from the entry root, creating any missing child
    /// nodes, sets the value on the last one and marks the entry modified. In both modes the
    /// property cache is dropped so the next read reflects the change.
    /// </summary>
    public override void SetPropertyValue(string name, string value) {
      if (isJson) {
        string[] segments = StringUtil.Split(name, "/");
        JsonNode current = jsonNode;
        for (int i = 0; i < segments.Length; i++) {
          string segment = segments[i];
          if (current.GetChild(segment) != null) {
            current = current.GetChild(segment);
          } else {
            JsonNode child = new JsonNode();
            child.SetName(segment);
            current.AddChild(child);
            current = current.GetChild(segment);
          }
        }
        current.SetValue(value);
        modified = true;
      } else {
        base.SetPropertyValue(name, value);
      }
      properties = null;
    }

    /// <summary>
    /// Stops at the first direct child that holds properties: either the content element, when the
    /// content kind is 3, with its properties child, or a properties element directly under the
    /// entry. The location string records which of the two was used in each full path.
    /// </summary>
    public CredentialTypes.ObjectList BuildPropertiesFromXml() {
      if (properties == null && entryElement != null) {
        properties = new CredentialTypes.ObjectList();
        if (entryElement != null) {
          for (NodeScope child = entryElement.FirstChild(); child != null; child = child.NextSibling()) {
            if (NullableString.AreEqual(contentName, child.GetLocalName()) && GetContentKind() == 3) {
              CollectXmlProperties(child.GetChild("properties"), "", "/content/properties/");
              break;
            }
            if (NullableString.AreEqual("properties", child.GetLocalName())) {
              CollectXmlProperties(child, "", "/properties/");
              break;
            }
          }
        }
      }
      return properties;
    }

    /// <summary>
    /// Same recursion as the JSON version: a child with children adds a path segment, and each leaf
    /// becomes a property whose type comes from its "type" attribute and whose null flag is set
    /// when its "null" attribute is "true".
    /// </summary>
    private void CollectXmlProperties(NodeScope element, string path, string location) {
      if (element == null) {
        return;
      }
      if (!NullableString.IsEmpty(path) && !path.EndsWith("/", StringComparison.Ordinal)) {
        path += "/";
      }
      for (NodeScope child = element.FirstChild(); child != null; child = child.NextSibling()) {
        if (child.ChildCount() > 0) {
          CollectXmlProperties(child, path + child.GetLocalName(), location);
        } else {
          ODataProperty property = new ODataProperty();
          property.SetName(path + child.GetLocalName());
          property.SetPropertyType(GetAttribute(child, "type"));
          property.SetValue(child.GetText());
          property.SetIsNull(NullableString.AreEqual(GetAttribute(child, "null"), "true"));
          property.SetAttributes(GetAttributeString(child));
          property.SetFullPath(basePath + location + path + child.GetLocalName());
          properties.Add(property);
        }
      }
    }

    /// <summary>
    /// Returns an empty string when the element has no attribute of that name.
    /// </summary>
    private string GetAttribute(NodeScope element, string name) {
      SecurityToken attribute = FindAttribute(element.Attributes, name);
      if (attribute == null) {
        return "";
      }
      return attribute.GetValue();
    }

    /// <summary>
    /// Joins every attribute as name="value" separated by spaces, with the trailing space trimmed;
    /// an element with no attributes gives an empty string.
    /// </summary>
    private string GetAttributeString(NodeScope element) {
      string result = "";
      for (int i = 0; i < element.Attributes.Count; i++) {
        SecurityToken attribute = (SecurityToken)element.Attributes[i];
        result = result + attribute.GetName() + "=\"" + attribute.GetValue() + "\" ";
      }
      return result.Trim();
    }

    private string GetDataNamespace(int version) {
      if (version != 2) {
        return "http://schemas.microsoft.com/ado/2007/08/dataservices";
      }
      return "http://docs.oasis-open.org/odata/ns/data";
    }

    private string GetMetadataNamespace(int version) {
      if (version != 2) {
        return "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
      }
      return "http://docs.oasis-open.org/odata/ns/metadata";
    }

    private string GetSchemeNamespace(int version) {
      if (version != 2) {
        return "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
      }
      return "http://docs.oasis-open.org/odata/ns/scheme";
    }
  }
}
