/*
 * Represents one OData entry in either of two forms. When built from a PathNode tree carrying
 * @odata annotations, it is DOM-backed and answers value, id, title, type and property queries
 * from that tree. When built from an Atom ElementNode, it defers to the AtomEntry base class and
 * reads properties and links from the XML elements. Properties and links are parsed lazily into
 * cached lists, which LoadXml and SetValue clear. SerializeToJson and SerializeAtom both sort the
 * properties by name and write nested output per path segment, through JsonWriter or an XmlWriter.
 */
using System;
using System.Text;
using System.Xml;
using Asn1Support;

namespace CertificateTools {
internal class ResourceEntry : AtomEntry
{
  /// <summary>
  /// Cached property list. Null means not yet read; LoadXml and SetValue reset it to null so the
  /// next read rebuilds it.
  /// </summary>
  private ObjectList _properties;
  /// <summary>
  /// Cached link list. ReadLinksFromDom adds nothing to it and only fills _etag and _editLink.
  /// </summary>
  private ObjectList _links;
  private string _editLink;
  /// <summary>
  /// The first non-empty ETag found is kept. The link scans never overwrite an ETag already set,
  /// including one set through SetETag.
  /// </summary>
  private string _etag;
  private string _sourcePathPrefix;
  /// <summary>
  /// Set only by the PathNode constructor; every overridden accessor branches on it.
  /// </summary>
  private bool _isDomBacked = false;
  private PathNode _rootNode;
  private int _entryIndex;
  private int _metadataLevel;
  private string _contextUrl;
  private string _sourceText = "";

  private const int AuthorFull = 0;
  private const int AuthorName = 1;
  private const int AuthorEmail = 2;

  /// <summary>
  /// Kind codes returned by PathNode.ReadValue for array, number and boolean nodes.
  /// </summary>
  private const int NodeKindArray = 1;
  private const int NodeKindNumber = 3;
  private const int NodeKindBoolean = 4;

  /// <summary>
  /// Version code that selects the OASIS namespaces below, and the GetContentType value meaning XML
  /// content.
  /// </summary>
  private const int ODataVersion4 = 2;
  private const int ContentTypeXml = 3;

  private const string TitleName = "title";
  private const string MetadataMarker = "$metadata#";
  private const string IdAnnotation = "@odata.id";
  private const string TypeAnnotation = "@odata.type";
  private const string EtagAnnotation = "@odata.etag";
  private const string EditLinkAnnotation = "@odata.editLink";
  private const string MediaEtagAnnotation = "@odata.mediaEtag";
  private const string MediaEditLinkAnnotation = "@odata.mediaEditLink";

  internal ResourceEntry(PathNode rootNode, int entryIndex, string sourceText, string sourcePathPrefix, int metadataLevel, string contextUrl, string editLink) {
    _sourcePathPrefix = sourcePathPrefix;
    _rootNode = rootNode;
    _entryIndex = entryIndex;
    _sourceText = sourceText;
    _metadataLevel = metadataLevel;
    _contextUrl = contextUrl;
    _editLink = editLink;
    _isDomBacked = true;
  }

  /// <summary>
  /// Checks "full" before "none". Full gives 1, none gives 2, and anything else, including no
  /// metadata parameter at all, gives 0.
  /// </summary>
  public static int DetectMetadataLevel(string contentType)
  {
    if(contentType.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0)
      return 1;
    if(contentType.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0)
      return 2;
    return 0;
  }


  public bool IsDomBacked()
  {
    return _isDomBacked;
  }

  public override string GetValue(string path)
  {
    if(_isDomBacked)
      return SelectValue(path);
    else
      return base.GetValue(path);
  }

  public override string GetId()
  {
    if(_isDomBacked) {
      if(_metadataLevel == 1)
        return SelectValue(IdAnnotation);
      else
        return BuildIdFromContext();
    } else
      return base.GetId();
  }

  public override string GetTitle()
  {
    if(_isDomBacked)
      return SelectValue(TitleName);
    else
      return base.GetTitle();
  }

  /// <summary>
  /// A DOM-backed entry returns the source text it was built with, unchanged even after SetValue
  /// edits the tree.
  /// </summary>
  public override string ToXml()
  {
    if(_isDomBacked)
      return _sourceText;
    else
      return base.ToXml();
  }

  public override string GetCategoryTerm()
  {
    if(_isDomBacked)
      return SelectValue(TypeAnnotation);
    else
      return base.GetCategoryTerm();
  }

  public ObjectList GetLinks()
  {
    if(_isDomBacked)
      return ReadLinksFromDom();
    else
      return ReadLinksFromXml();
  }

  public ObjectList GetEntryProperties()
  {
    if(_isDomBacked)
      return ReadPropertiesFromDom();
    else
      return ReadPropertiesFromXml();
  }

  public ObjectList ReadPropertiesFromDom()
  {
    // The list is built only once. With no root node it stays null, and callers get null.
    if(_properties == null && _rootNode != null) {
      _properties = new ObjectList();
      if(_rootNode != null) {
        ReadPropertiesFromNode(_rootNode, "");
      }
    }
    return _properties;
  }

  public ObjectList ReadLinksFromDom()
  {
    if(_links == null) {
      _links = new ObjectList();
      if(_rootNode != null) {
        // Only direct children of the root are scanned, and only names starting with '@' are
        // considered.
        for(PathNode node = _rootNode.GetFirstChild(); node != null; node = node.GetNextSibling()) {
          string name = node.GetName();
          string value = node.GetPathName();
          if(!StringUtil.IsEmpty(name) && name[0] == '@') {
            if(name.Equals(EtagAnnotation)) {
              if(!ODataServiceClient.IsNullOrEmpty(value) && ODataServiceClient.IsNullOrEmpty(_etag))
                _etag = value;
            } else if(name.Equals(EditLinkAnnotation)) {
              // An @odata.editLink annotation replaces any edit link that was passed to the
              // constructor.
              _editLink = value;
              // FindSiblingValue searches forward only. An ETag annotation before the edit-link
              // annotation is read by its own branch above.
              string etag = FindSiblingValue(node, EtagAnnotation);
              if(!ODataServiceClient.IsNullOrEmpty(etag) && ODataServiceClient.IsNullOrEmpty(_etag))
                _etag = etag;
            } else if(name.Equals(MediaEditLinkAnnotation)) {
              // A media edit link contributes only a media ETag found at or after it, and only
              // when no ETag has been found yet.
              string mediaEtag = FindSiblingValue(node, MediaEtagAnnotation);
              if(!ODataServiceClient.IsNullOrEmpty(mediaEtag) && ODataServiceClient.IsNullOrEmpty(_etag))
                _etag = mediaEtag;
            }
          }
        }
      }
    }
    return _links;
  }

  private string FindSiblingValue(PathNode start, string name)
  {
    // The search starts at the given node itself and returns null when no later sibling has the
    // name.
    PathNode current = start;
    while(current != null) {
      if(current.GetName().Equals(name))
        return current.GetPathName();
      current = current.GetNextSibling();
    }
    return null;
  }

  private string BuildIdFromContext()
  {
    // A context "svc/$metadata#Products/$entity" with entry index 3 gives
    // "svc/Products(3)/$entity". Without a context, or without "$metadata#", the result is empty.
    if(StringUtil.IsEmpty(_contextUrl))
      return "";
    int markerIndex = _contextUrl.IndexOf(MetadataMarker, StringComparison.Ordinal);
    if(markerIndex >= 0) {
      int slashIndex = _contextUrl.IndexOf('/', markerIndex);
      if(slashIndex < 0)
        slashIndex = _contextUrl.Length;
      StringBuilder builder = new StringBuilder();
      builder.Append(StringUtil.SubstringRange(_contextUrl, 0, markerIndex));
      builder.Append(StringUtil.SubstringRange(_contextUrl, markerIndex + MetadataMarker.Length, slashIndex));
      builder.Append('(');
      builder.Append(_entryIndex);
      builder.Append(')');
      builder.Append(StringUtil.SubstringFrom(_contextUrl, slashIndex));
      return builder.ToString();
    }
    return "";
  }

  private string SelectValue(string path)
  {
    // A missing node gives an empty string rather than null.
    PathNode node = _rootNode.Select(path);
    if(node == null)
      return "";
    return node.GetPathName();
  }

  private void ReadPropertiesFromNode(PathNode parent, string parentPath)
  {
    if(parent == null)
      return ;

    int arrayIndex = 0;
    string path = parentPath;
    // The root call has an empty parent path, so top-level names get no prefix and the root is
    // never numbered as an array.
    if(!ODataServiceClient.IsNullOrEmpty(path)) {
      // Inside an array the path gains a 1-based index: parent "Tags" gives "Tags/[1]" for the
      // first child, and the step at the loop's end moves it on to "[2]", "[3]" and so on.
      if(parent.ReadValue() == NodeKindArray)
        path += "/[" + ++arrayIndex + "]";
      else if(! parentPath.EndsWith("/", StringComparison.Ordinal))
        path += "/";
    }

    PathNode node = parent.GetFirstChild();
    string annotatedName = null;
    string annotatedType = null;
    string typeName = null;
    while(node != null) {
      if(node.GetChildCount() > 0) {
        // Child names are appended directly to the path, so under an array the name follows the
        // "[n]" index with no separator.
        ReadPropertiesFromNode(node, path + node.GetName());
      } else {
        // Names starting with '@', such as @odata.etag, describe the entry itself and are skipped
        // rather than read as properties.
        string name = node.GetName();
        //  skip annotations
        if(!StringUtil.IsEmpty(name) && name[0] == '@') {
          node = node.GetNextSibling();
          continue;
        }
        if(name.IndexOf('@') > 0) {
          if(StringUtil.SubstringFrom(name, name.IndexOf('@')).Equals(TypeAnnotation)) {
            annotatedName = StringUtil.SubstringRange(name, 0, name.IndexOf('@'));
            annotatedType = node.GetPathName();
          }
          node = node.GetNextSibling();
          continue;
        } else if(annotatedName != null && name.Equals(annotatedName)) {
          typeName = annotatedType;
          if(typeName != null && typeName.StartsWith("#", StringComparison.Ordinal))
            typeName = StringUtil.SubstringFrom(typeName, 1);
          annotatedName = null;
          annotatedType = null;
        } else {
          // Unannotated properties take their type from the node kind. Every number node becomes
          // Edm.Int32 and every boolean becomes Edm.Boolean. Anything else has no type.
          switch(node.ReadValue()) {
          case NodeKindNumber:
            typeName = "Edm.Int32";
            break;
          case NodeKindBoolean:
            typeName = "Edm.Boolean";
            break;
          default:
            typeName = null;
            break;
          }
        }

        string value = node.GetPathName();
        EntryProperty property = new EntryProperty();
        property.SetName(path + name);
        property.SetValue(value);
        // SetIsNull runs after SetValue, so an empty string stays a non-null empty value. Only the
        // text "null", in any letter case, marks the property null and clears its value.
        property.SetIsNull(ODataServiceClient.EqualsIgnoreCase(value, "null"));
        property.SetTypeName(typeName);
        property.SetSourcePath(_sourcePathPrefix + path + name);
        // Tree nodes carry no attribute text, so the raw value is null for every property read
        // here.
        property.SetRawValue(null);
        _properties.Add(property);
      }

      // Annotation nodes leave through the continue statements above, so they do not advance the
      // array index.
      if(arrayIndex > 0)
        path = parentPath + "/[" + ++arrayIndex + "]";
      node = node.GetNextSibling();
    }
  }

  internal ResourceEntry()
  {
  }

  /// <summary>
  /// Atom form: the base class parses the entry element, and only the source-path prefix is kept
  /// here.
  /// </summary>
  internal ResourceEntry(ElementNode entryNode, ElementNode parentNode, int version, string contextUrl, string sourcePathPrefix) : base(entryNode, parentNode, version, contextUrl) {
    _sourcePathPrefix = sourcePathPrefix;
  }

  /// <summary>
  /// The empty string is stored before the scan. An entry without an ETag then returns "", and
  /// later calls skip rescanning.
  /// </summary>
  public string GetETag()
  {
    if(_etag == null) {
      _etag = "";
      GetLinks();
    }
    return _etag;
  }

  public void SetETag(string etag) {
    _etag = etag;
  }

  /// <summary>
  /// A non-null edit link from the DOM constructor is returned as is. Otherwise "" is stored first
  /// so a failed scan is not repeated.
  /// </summary>
  public string GetEditLink()
  {
    if(_editLink == null) {
      _editLink = "";
      GetLinks();
    }
    return _editLink;
  }

  public override void LoadXml(string xml)
  {
    // Both caches are dropped so properties and links are read again from the newly loaded XML.
    base.LoadXml(xml);
    _properties = null;
    _links = null;
  }

  public string GetAuthorPart(int part)
  {
    // The full form joins name and email as "N <E>". With an empty name it starts " <E>"; with an
    // empty email it is just the name; with both empty it is "".
    if(part == AuthorFull) {
      string result = "";
      string authorName = GetAuthorName();
      string authorEmail = GetAuthorEmail();
      if(!ODataServiceClient.IsNullOrEmpty(authorName) )
        result += authorName;
      if(!ODataServiceClient.IsNullOrEmpty(authorEmail) ) {
        result += " <";
        result += authorEmail;
        result += ">";
      }
      return result;
    } else if(part == AuthorName) {
      return GetAuthorName();
    } else if(part == AuthorEmail) {
      return GetAuthorEmail();
    }
    return "";
  }

  public void SetAuthorPart(int part, string value)
  {
    if(part == AuthorFull) {
      // The full form expects "N <E>": text before " <" becomes the name, and text between it and
      // ">" becomes the email. If either marker is missing, the whole value becomes the name and
      // the email is cleared.
      int openIndex = value.IndexOf(" <", StringComparison.Ordinal);
      int closeIndex = value.IndexOf(">", StringComparison.Ordinal);
      if(openIndex == -1 || closeIndex == -1) {
        SetAuthorName(value);
        SetAuthorEmail("");
        return;
      }
      SetAuthorName(StringUtil.SubstringRange(value, 0, openIndex));
      SetAuthorEmail(StringUtil.SubstringRange(value, openIndex + 2, closeIndex));
    } else if(part == AuthorName) {
      SetAuthorName(value);
    } else if(part == AuthorEmail) {
      SetAuthorEmail(value);
    }
  }

  public ObjectList ReadLinksFromXml()
  {
    if(_links == null) {
      _links = new ObjectList();
      if(EntryNode != null) {
        // Only direct "link" children of the entry element are read. A rel with the schemas prefix
        // checked below becomes an EntryLink, "edit" sets the edit link and ETag, "edit-media"
        // sets only the ETag, and any other rel is ignored.
        for(ElementNode node = EntryNode.GetFirstChild(); node != null; node = node.GetNextSibling()) {
          if(ODataServiceClient.EqualsIgnoreCase("link", node.GetBaseUri())) {
            string rel = GetAttribute(node, "rel");
            string href = GetAttribute(node, "href");
            if(rel != null) {
              if(rel.StartsWith("http://schemas.microsoft.com", StringComparison.Ordinal)) {
                EntryLink link = new EntryLink(GetAttribute(node, "title"), href, rel);
                _links.Add(link);
              } else if(rel.Equals("edit")) {
                _editLink = href;
                if(!ODataServiceClient.IsNullOrEmpty(GetAttribute(node, "etag")) && ODataServiceClient.IsNullOrEmpty(_etag))
                  _etag = GetAttribute(node, "etag");
              } else if(rel.Equals("edit-media")) {
                if(!ODataServiceClient.IsNullOrEmpty(GetAttribute(node, "etag")) && ODataServiceClient.IsNullOrEmpty(_etag))
                  _etag = GetAttribute(node, "etag");
              }
            }
          }
        }
      }
    }
    return _links;
  }

  public byte[] SerializeToJson()
  {
    JsonWriter writer = new JsonWriter();
    // Loads the cached properties. The null check in the loop covers a DOM entry with no root,
    // which then yields "{}".
    GetEntryProperties(); //  make sure the properties are loaded
    ObjectList values = new ObjectList();
    for(int index = 0; _properties != null && index < _properties.Count; index++) {
      EntryProperty property = (EntryProperty)_properties[index];
      // GetTypeCode decides the quoting: Edm number and boolean types are written bare, and
      // everything else as a quoted string.
      JsonPropertyValue value = new JsonPropertyValue(property.GetName(), property.GetValue(), property.GetTypeCode());
      values.Add(value);
    }
    return writer.SerializeProperties(values);
  }

  public byte[] SerializeAtom(ObjectList namespaces, bool includeLinks, int version)
  {
    XmlWriter writer = new XmlWriter(null, new object());
    writer.SetIndent(" ");

    string metadataNamespace = GetMetadataNamespace(version);
    string dataNamespace = GetDataNamespace(version);

    // A null or empty list gets the Atom default namespace, plus "d" for data and "m" for
    // metadata. An empty list passed in is filled in place.
    if(namespaces == null || namespaces.Count <= 0) {
      if(namespaces == null)
        namespaces = new ObjectList();
      namespaces.Add(new NamespaceDeclaration("http://www.w3.org/2005/Atom", ""));
      namespaces.Add(new NamespaceDeclaration(dataNamespace, "d"));
      namespaces.Add(new NamespaceDeclaration(metadataNamespace, "m"));
    }
    string atomPrefix = "";
    string dataPrefix = "";
    string metadataPrefix = "";
    writer.WriteStartDocument("1.0", true, true);
    // An entry node without a namespace is given the Atom namespace, which changes the node
    // itself.
    if(ODataServiceClient.IsNullOrEmpty(EntryNode.GetValue())) {
      EntryNode.SetValue("http://www.w3.org/2005/Atom");
    }
    writer.WriteStartElement(EntryNode.GetName(), EntryNode.GetValue());
    // Each declaration is written as xmlns or xmlns:prefix, and the prefixes bound to the Atom,
    // data and metadata namespaces are remembered. A colon is added below only to non-empty
    // prefixes, so a default namespace yields bare element names.
    for(int index = 0; index < namespaces.Count; index++) {
      NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[index];
      string attributeName = "xmlns";
      if(!ODataServiceClient.IsNullOrEmpty(declaration.GetPrefix())) {
        attributeName += ":" + declaration.GetPrefix();
      }
      writer.WriteAttribute(attributeName, "", declaration.GetNamespaceUri());
      if(ODataServiceClient.EqualsIgnoreCase(declaration.GetNamespaceUri(), "http://www.w3.org/2005/Atom")) {
        atomPrefix = declaration.GetPrefix();
      } else if(ODataServiceClient.EqualsIgnoreCase(declaration.GetNamespaceUri(), dataNamespace)) {
        dataPrefix = declaration.GetPrefix();
      } else if(ODataServiceClient.EqualsIgnoreCase(declaration.GetNamespaceUri(), metadataNamespace)) {
        metadataPrefix = declaration.GetPrefix();
      }
    }
    if(!ODataServiceClient.IsNullOrEmpty(atomPrefix)) {
      atomPrefix += ":";
    }
    if(!ODataServiceClient.IsNullOrEmpty(dataPrefix)) {
      dataPrefix += ":";
    }
    if(!ODataServiceClient.IsNullOrEmpty(metadataPrefix)) {
      metadataPrefix += ":";
    }

    // The element order is fixed: id when non-empty, title always, summary when non-empty, author
    // with the name always and the email when non-empty, links, category, then content.
    string text = GetId();
    if(!ODataServiceClient.IsNullOrEmpty(text)) {
      writer.WriteElementString(atomPrefix + IdPath, "http://www.w3.org/2005/Atom", text);
    }

    writer.WriteStartElement(atomPrefix + TitleName,  "http://www.w3.org/2005/Atom");
    writer.WriteAttribute("type", "http://www.w3.org/2005/Atom", "text");
    writer.WriteText(GetTitle());
    writer.WriteEndElement();

    text = GetSummary();
    if(!ODataServiceClient.IsNullOrEmpty(text)) {
      writer.WriteStartElement(atomPrefix + SummaryPath, "http://www.w3.org/2005/Atom");
      writer.WriteAttribute("type", "http://www.w3.org/2005/Atom", "text");
      writer.WriteText(text);
      writer.WriteEndElement();
    }

    text = GetAuthorEmail();
    writer.WriteStartElement(atomPrefix + "author", "http://www.w3.org/2005/Atom");
    writer.WriteElementString(atomPrefix + "name", "http://www.w3.org/2005/Atom", GetAuthorName());
    if(!ODataServiceClient.IsNullOrEmpty(text)) {
      writer.WriteElementString(atomPrefix + "email", "http://www.w3.org/2005/Atom", text);
    }
    writer.WriteEndElement();

    if(includeLinks) {
      // Only links held in the cached list are written, and ReadLinksFromDom adds none.
      GetLinks(); //  make sure the meta data is loaded
      for(int index = 0; index < _links.Count; index++) {
        EntryLink link = (EntryLink)_links[index];
        writer.WriteStartElement(atomPrefix + "link", "http://www.w3.org/2005/Atom");
        writer.WriteAttribute("rel", "http://www.w3.org/2005/Atom", link.GetRel());
        writer.WriteAttribute("title", "http://www.w3.org/2005/Atom", link.GetTitle());
        writer.WriteAttribute("href", "http://www.w3.org/2005/Atom", link.GetHref());
        writer.WriteAttribute("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
        writer.WriteEndElement();
      }
    }

    text = GetCategoryTerm();
    // A leading '#' on the type, as in "#Model.Product", is dropped before the type becomes the
    // category term.
    if ( !ODataServiceClient.IsNullOrEmpty( text ) && text[0] == '#')
      text = StringUtil.SubstringFrom(text, 1);
    if(!ODataServiceClient.IsNullOrEmpty(text)) {
      writer.WriteStartElement(atomPrefix + "category", "http://www.w3.org/2005/Atom");
      writer.WriteAttribute("term", "http://www.w3.org/2005/Atom", text);
      writer.WriteAttribute("scheme", "http://www.w3.org/2005/Atom", GetSchemeNamespace(version));
      writer.WriteEndElement();
    }

    writer.WriteStartElement(atomPrefix + ContentPath, "http://www.w3.org/2005/Atom");
    writer.WriteAttribute("type", "http://www.w3.org/2005/Atom", "application/xml");
    writer.WriteStartElement(metadataPrefix + "properties", metadataNamespace);

    GetEntryProperties();
    // Sorting reorders the cached list in place, so later GetEntryProperties calls see the sorted
    // order.
    if(_properties.Count > 0) {
      SortProperties(_properties);
      ObjectList openElements = new ObjectList();
      for(int index = 0; index < _properties.Count; index++) {
        EntryProperty property = (EntryProperty)_properties[index];
        // After this call the property's own element is the open one, so the type and null
        // attributes and the text below land on it. It stays open until the next property's path
        // closes it.
        OpenPropertyPath(writer, dataPrefix, property.GetName(), openElements, version);
        if(!ODataServiceClient.IsNullOrEmpty(property.GetTypeName())) {
          writer.WriteAttribute(metadataPrefix + "type", metadataNamespace, property.GetTypeName());
        }
        if(property.IsNull()) {
          writer.WriteAttribute(metadataPrefix + "null", metadataNamespace, "true");
        } else {
          writer.WriteText(property.GetValue());
        }
      }
      // Closes the elements left open by the last property. The three ends that follow close
      // properties, content and the entry element.
      while(openElements.Count > 0) {
        writer.WriteEndElement();
        openElements.RemoveAt(openElements.Count - 1);
      }
    }

    writer.WriteEndElement();
    writer.WriteEndElement();
    writer.WriteEndElement();

    return writer.GetBytes();
  }

  private void OpenPropertyPath(XmlWriter writer, string prefix, string name, ObjectList openElements, int version)
  {
    if(ODataServiceClient.IsNullOrEmpty(name)) {
      throw new NativeException(906, "Name cannot be empty.");
    }
    // Example: with Address and City open, "Address/Zip" matches one segment, closes City and
    // opens Zip. A duplicate name matches every open element, so nothing is closed or opened.
    string[] parts = StringUtil.Split(name, "/");
    int matched;
    //  count of subpaths that are already open, which means we don't need to close
    //  the paths at openElements[matched]

    for(matched = 0; matched < openElements.Count && matched < parts.Length; matched++) {
      if(!ODataServiceClient.EqualsIgnoreCase(parts[matched], (string)openElements[matched]))
        break;
    }

    //  close paths until we no longer have more on openElements
    while(openElements.Count > matched ) {
      writer.WriteEndElement();
      openElements.RemoveAt(openElements.Count - 1);
    }

    while(matched < parts.Length) {
      // Every element is written in the data namespace for the version, under the data prefix.
      writer.WriteStartElement(prefix + parts[matched], GetDataNamespace(version));
      openElements.Add(parts[matched++]);
    }
  }

  private void SortProperties(ObjectList properties)
  {
    // Same stable, in-place bubble sort as JsonWriter.SortByName, using an ordinal comparison of
    // property names.
    if(properties == null || properties.Count <= 1) {
      return ;
    }
    int last = properties.Count - 1;
    bool swapped = false;
    string previousName;
    for(int outer = 0; outer < last; outer++) {
      swapped = false;
      for(int inner = last; inner > outer; inner--) {
        string currentName = ((EntryProperty)properties[inner]).GetName();
        previousName = ((EntryProperty)properties[inner - 1]).GetName();
        if(string.Compare(currentName, previousName, StringComparison.Ordinal) < 0) {
          object item = properties[inner];
          properties.RemoveAt(inner);
          properties.InsertAt(item, inner - 1);
          swapped = true;
        }
      }
      if(!swapped) {
        break;
      }
    }
  }

  public override void SetValue(string path, string value)
  {
    if(_isDomBacked) {
      // Walks the slash-separated path from the root, creating each missing child, and stores the
      // value on the last node. For example, "Address/City" on a tree without Address adds both
      // nodes.
      string[] parts = StringUtil.Split(path, "/");
      PathNode current = _rootNode;
      for(int index = 0; index < parts.Length; index++) {
        string part = parts[index];
        if(current.FindChild(part) != null) {
          current = current.FindChild(part);
        } else {
          PathNode child = new PathNode();
          child.SetNameField(part);
          current.AddChild(child);
          current = current.FindChild(part);
        }
      }
      current.SetPathName(value);
      IsDirty = true;
    } else {
      base.SetValue(path, value);
    }
    // The cache is cleared in both modes, so the next property read reflects the change.
    _properties = null;
  }

  public ObjectList ReadPropertiesFromXml()
  {
    if(_properties == null && EntryNode != null) {
      _properties = new ObjectList();

      if(EntryNode != null) {
        for(ElementNode node = EntryNode.GetFirstChild(); node != null; node = node.GetNextSibling()) {
          // Properties come from the first content element whose content type is XML, or else from
          // a properties element directly under the entry. The loop stops at the first of these it
          // meets, and the third argument sets the source path recorded on each property.
          if(ODataServiceClient.EqualsIgnoreCase(ContentPath, node.GetBaseUri()) && GetContentType() == ContentTypeXml) {
            ReadPropertiesFromElement(node.FindChild("properties"), "", "/content/properties/");
            break;
          } else if(ODataServiceClient.EqualsIgnoreCase("properties", node.GetBaseUri())) {
            ReadPropertiesFromElement(node, "", "/properties/");
            break;
          }
        }
      }
    }
    return _properties;
  }

  /// <summary>
  /// Leaf elements become properties, and elements with children are recursed into, e.g. Address
  /// containing City gives Address/City. SetIsNull runs after SetValue, so only m:null="true" marks
  /// a property null and an empty element stays an empty string.
  /// </summary>
  private void ReadPropertiesFromElement(ElementNode parent, string parentPath, string sourcePath)
  {
    if(parent == null)
      return ;

    if(! ODataServiceClient.IsNullOrEmpty(parentPath) && !parentPath.EndsWith("/", StringComparison.Ordinal))
      parentPath += "/";

    for(ElementNode node = parent.GetFirstChild(); node != null; node = node.GetNextSibling()) {
      if(node.GetCount() > 0) {
        ReadPropertiesFromElement(node, parentPath + node.GetBaseUri(), sourcePath);
      } else {
        EntryProperty property = new EntryProperty();
        property.SetName(parentPath + node.GetBaseUri());
        // An absent type attribute gives an empty type name, which SerializeAtom then leaves out.
        property.SetTypeName(GetAttribute(node, "type"));
        property.SetValue(node.GetText());
        property.SetIsNull(ODataServiceClient.EqualsIgnoreCase(GetAttribute(node, "null"), "true"));
        // The raw value keeps every attribute of the element as text, in the form built by
        // GetAttributesText.
        property.SetRawValue(GetAttributesText(node));
        property.SetSourcePath(_sourcePathPrefix + sourcePath + parentPath + node.GetBaseUri());
        _properties.Add(property);
      }
    }
  }

  private string GetAttribute(ElementNode node, string name)
  {
    NativeXmlAttribute attribute = FindAttribute(node.Attributes, name);
    // A missing attribute yields an empty string, so callers cannot tell it apart from an empty
    // value.
    if(attribute == null)
      return "";
    return attribute.GetValue();
  }

  private string GetAttributesText(ElementNode node)
  {
    string result = "";
    for(int index = 0; index < node.Attributes.Count; index++) {
      NativeXmlAttribute attribute = (NativeXmlAttribute)node.Attributes[index];
      // Each attribute adds name="value" and a space. Trim drops the final space, and an element
      // with no attributes gives an empty string.
      result = result + attribute.GetName() + "=\"" + attribute.GetValue() + "\" ";
    }
    return result.Trim();
  }

  private string GetDataNamespace(int version)
  {
    // Version code 2 selects the OASIS namespace; any other value selects the dataservices
    // namespace.
    if ( version == ODataVersion4)
      return "http://docs.oasis-open.org/odata/ns/data";
    else
      return "http://schemas.microsoft.com/ado/2007/08/dataservices";
  }
  
  /// <summary>
  /// Uses the same version rule as GetDataNamespace.
  /// </summary>
  private string GetMetadataNamespace(int version)
  {
    if ( version == ODataVersion4)
      return "http://docs.oasis-open.org/odata/ns/metadata";
    else
      return "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
  }
  
  /// <summary>
  /// Uses the same version rule as GetDataNamespace.
  /// </summary>
  private string GetSchemeNamespace(int version)
  {
    if ( version == ODataVersion4)
      return "http://docs.oasis-open.org/odata/ns/scheme";
    else
      return "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
  }
}
}
