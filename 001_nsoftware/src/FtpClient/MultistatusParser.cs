/*
 * Parses a WebDAV multistatus XML body as it streams in and passes what it finds to the owning
 * DavClient. Text is fed one character at a time to the base parser, which calls back
 * StartElement, EndElement, AppendText and the namespace methods. A state value (0 outside, 1 in
 * multistatus, 2 in response, 3 in propstat, 4 in prop) and skipDepth track where the parser is.
 * In enumerating mode, the DAV displayname, content language, length, type and last-modified
 * values, plus names matched through client.propertyNames, are gathered per propstat and sent to
 * AddDirListEntry. Otherwise each property's raw inner XML becomes a ResourceProperty, and each
 * response's raw text goes to OnResourceProperties.
 */
using System;
using System.Threading.Tasks;
namespace FtpClient {
  using FtpLogging;
  internal class MultistatusParser : XmlParser {
    /// <summary>
    /// State values; the methods below compare state with the literals 0 to 4 rather than with
    /// these names.
    /// </summary>
    private const int StateNone = 0;
    /// <summary>
    /// Set during enumeration when a DAV:collection element closes two levels below DAV:prop, as
    /// inside resourcetype; it is reported with the entry and cleared at each propstat end.
    /// </summary>
    private bool isCollection;
    private const int StateMultistatus = 1;
    private const int StateResponse = 2;
    private const int StatePropStat = 3;
    private const int StateProp = 4;
    private DavClient client;
    private int state;
    /// <summary>
    /// In states 0 to 3 this is the nesting depth of ignored elements. In state 4 it counts depth
    /// below DAV:prop instead: 0 means directly inside prop, and 1 means inside one property
    /// element.
    /// </summary>
    private int skipDepth;
    /// <summary>
    /// Buffer that AppendText and AppendCData write into. Every StartElement sets it to null, so
    /// text is collected only for the most recently opened element that was given a buffer.
    /// </summary>
    private TextBuilder currentText;
    /// <summary>
    /// Per-response and per-propstat values; the enumeration fields are replaced with fresh
    /// builders at each propstat end.
    /// </summary>
    private TextBuilder href = new TextBuilder();
    private TextBuilder status = new TextBuilder();
    private TextBuilder responseDescription = new TextBuilder();
    private TextBuilder displayName = new TextBuilder();
    private TextBuilder contentLanguage = new TextBuilder();
    private TextBuilder contentLength = new TextBuilder();
    private TextBuilder contentType = new TextBuilder();
    private TextBuilder lastModified = new TextBuilder();
    /// <summary>
    /// Property count when the current propstat opened, so its status description goes only to
    /// properties added since then; -1 outside a propstat.
    /// </summary>
    private int propStatStart = -1;
    /// <summary>
    /// Raw text of the property being captured in non-enumerating mode, starting with a rebuilt
    /// opening tag; null when no property is being captured.
    /// </summary>
    private TextBuilder propertyXml;
    /// <summary>
    /// Raw text of the current DAV:response, started with a rebuilt start tag and then extended by
    /// Feed; null outside a response.
    /// </summary>
    private ByteCollector responseBytes;
    /// <summary>
    /// Parallel lists: uris[i] is the URI currently bound to prefixes[i].
    /// </summary>
    private ObjectList prefixes = new ObjectList();
    private ObjectList uris = new ObjectList();
    /// <summary>
    /// Copy of the inherited _mXg list taken by the last BuildNamespaceAttributes call; used to
    /// rebuild a property's attribute string when the property closes.
    /// </summary>
    private ObjectList lastAttributes = new ObjectList();

    /// <summary>
    /// Keeps the owning client, whose property list, namespace list and mode flags every callback
    /// reads or changes.
    /// </summary>
    internal MultistatusParser(DavClient owner, Object context): base(null, context) {
      client = owner;
      _RtG(false);
      _eQD(true);
    }

    /// <summary>
    /// Does the same per-character copying as Feed, awaiting the base parser for each character.
    /// </summary>
    public override async Task FeedAsync(String text) {
      if (text == null || text.Length == 0) {
        return;
      }
      // Each character is copied into propertyXml and responseBytes before the base parser
      // receives it. Anything the base reports for that character is therefore already in the
      // copies, and EndElement can slice the capture up to its last '<'.
      for (int i=0;i<text.Length;i+=1) {
        char c = text[i];
        if (propertyXml != null) {
          propertyXml._Fne(c);
        }
        if (responseBytes != null) {
          responseBytes._MSE(c);
        }
        await base.FeedAsync(StringUtil._q0h(text, i, i + 1));
      }
    }

    public override void Feed(String text) {
      if (text == null || text.Length == 0) {
        return;
      }
      for (int i=0;i<text.Length;i+=1) {
        char c = text[i];
        if (propertyXml != null) {
          propertyXml._Fne(c);
        }
        if (responseBytes != null) {
          responseBytes._MSE(c);
        }
        base.Feed(StringUtil._q0h(text, i, i + 1));
      }
    }

    /// <summary>
    /// Only the element state goes back to 0 here; skipDepth and the collected buffers keep their
    /// current values.
    /// </summary>
    public override void Reset() {
      base.Reset();
      state = 0;
    }

    public override async Task ResetAsync() {
      await base.ResetAsync();
      state = 0;
    }

    /// <summary>
    /// Rebuilds the namespace declarations and attributes in scope, so that a fragment copied out
    /// of the document can still resolve its prefixes. For example, with prefix "D" bound to "DAV:"
    /// the result starts with ' xmlns:D="DAV:"'. It then adds one ' prefix:name="value"' per _mXg
    /// entry, or ' name="value"' when _k0A is empty.
    /// </summary>
    private String BuildNamespaceAttributes() {
      TextBuilder result = new TextBuilder();
      for (int i=0;i<prefixes.Count;i+=1) {
        try {
          result._jvF(" xmlns:")._jvF((String)(prefixes[i]))._jvF("=\"")._jvF((String)(uris[i]))._jvF("\"");
        }
        catch (Exception) {
        }
      }
      for (int i=0;i<_mXg.Count;i+=1) {
        SecurityToken attribute = (SecurityToken)(_mXg[i]);
        try {
          result._jvF(" ")._jvF(String.IsNullOrEmpty(attribute._k0A()) ? "" : attribute._k0A() + ":")._jvF(attribute._N4B())._jvF("=\"")._jvF(attribute._j5H())._jvF("\"");
        }
        catch (OAuthException ex) {
          _g2A(ex);
        }
      }
      // This snapshot is what EndElement turns into the property's attribute string.
      lastAttributes = (ObjectList)(_mXg.Clone());
      return result._DHf();
    }

    /// <summary>
    /// Advances the state machine on known DAV elements and counts every other element into
    /// skipDepth, which the matching EndElement undoes. Names are compared as namespace URI plus
    /// local name, so D:response with D bound to "DAV:" becomes "DAV:response".
    /// </summary>
    public override void StartElement(String namespaceUri, String localName, String qualifiedName, bool isEmpty) {
      currentText = null;
      // Outside state 4, all descendants of an ignored element only deepen the skip. State 4 keeps
      // processing so that nested property content can be tracked.
      if (skipDepth > 0 && state != 4) {
        skipDepth+=1;
        return;
      }
      String fullName = namespaceUri + localName;
      switch (state) {
        case 0: 
          if (fullName.Equals("DAV:multistatus")) {
            state = 1;
          }
          else {
            skipDepth+=1;
          }
          break;
        case 1: 
          // Each response clears the client's properties and starts a fresh raw copy, which opens
          // with the rebuilt start tag and its in-scope namespaces.
          if (fullName.Equals("DAV:response")) {
            state = 2;
            client.ClearProperties();
            responseBytes = new ByteCollector();
            href = new TextBuilder();
            responseBytes._kEE("<")._kEE(qualifiedName)._kEE(BuildNamespaceAttributes())._kEE(">");
          }
          else {
            skipDepth+=1;
          }
          break;
        case 2: 
          // href text is collected, but href still falls through to skipDepth below, so its end
          // tag is consumed as a skip and the state stays 2.
          if (fullName.Equals("DAV:href")) {
            currentText = href;
          }
          else if (fullName.Equals("DAV:propstat")) {
            state = 3;
            propStatStart = client.GetPropertyCount();
            status = new TextBuilder();
            break;
          }
          skipDepth+=1;
          break;
        case 3: 
          if (fullName.Equals("DAV:status")) {
            currentText = status;
          }
          else if (fullName.Equals("DAV:prop")) {
            state = 4;
            break;
          }
          else if (fullName.Equals("DAV:responsedescription")) {
            currentText = responseDescription;
          }
          skipDepth+=1;
          break;
        case 4: 
          // Only elements directly under DAV:prop (skipDepth 0) are considered; deeper ones only
          // add to skipDepth. Names that match nothing get no buffer, so their text is dropped.
          if (skipDepth == 0) {
            if (client.IsEnumerating) {
              if (fullName.Equals("DAV:displayname")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontentlanguage")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontentlength")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontenttype")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getlastmodified")) {
                currentText = new TextBuilder();
              }
              else if (client.propertyNames._9Ic(localName) >= 0) {
                currentText = new TextBuilder();
              }
            }
            else {
              // Outside enumeration, every direct child is captured. An empty element gets "/>",
              // so its capture has no inner content.
              propertyXml = new TextBuilder();
              propertyXml._jvF("<")._jvF(qualifiedName)._jvF(BuildNamespaceAttributes())._jvF(isEmpty ? "/>" : ">");
            }
          }
          // Always counted, so a property's end tag is seen with skipDepth 1 and the end of
          // DAV:prop with skipDepth 0.
          skipDepth+=1;
          break;
      }
    }

    /// <summary>
    /// Reverses StartElement. Closing multistatus, response or propstat steps the state back and
    /// publishes data. In state 4, skipDepth decides whether a property, a nested element or
    /// DAV:prop itself closed.
    /// </summary>
    public override void EndElement(String namespaceUri, String localName, String qualifiedName, bool isEmpty) {
      if (skipDepth > 0 && state != 4) {
        skipDepth-=1;
        return;
      }
      switch (state) {
        case 1: 
          state = 0;
          break;
        case 2: 
          state = 1;
          if (!client.IsEnumerating) {
            // Outside enumeration, each finished response is handed over with its href and raw
            // text, and both are then dropped.
            client.OnResourceProperties(href._DHf(), responseBytes._VBH());
          }
          href = null;
          responseBytes = null;
          break;
        case 3: 
          state = 2;
          if (client.IsEnumerating) {
            // One directory entry is added each time a propstat closes, using whatever the fields
            // collected. An empty content length reports 0; otherwise the text goes through
            // StringUtil._ze.
            client.AddDirListEntry(href._DHf(), displayName._DHf(), contentLanguage._DHf(), contentLength._cOg == 0 ? 0L : StringUtil._ze(contentLength._DHf()), contentType._DHf(), lastModified._DHf(), isCollection);
          }
          else {
            try {
              // Both parsers fall back to "200" or "OK". For a non-200 code, a collected
              // responsedescription is appended, giving for example "Not Found: no such property".
              String code = ParseStatusCode(status._DHf());
              String description = ParseStatusDescription(status._DHf());
              if (!code.Equals("200") && responseDescription._cOg > 0) {
                description = description + ": " + responseDescription._DHf();
              }
              // The description is applied to each property added since this propstat opened, so
              // properties from an earlier propstat of the same response keep their own.
              if (propStatStart > -1 && status._cOg > 0) {
                for (int i=propStatStart;i<client.GetPropertyCount();i+=1) {
                  client.GetProperty(i)._26G(description);
                }
              }
            }
            catch (OAuthException) {
            }
          }
          displayName = new TextBuilder();
          contentLanguage = new TextBuilder();
          contentLength = new TextBuilder();
          contentType = new TextBuilder();
          lastModified = new TextBuilder();
          isCollection = false;
          // When specific property names were requested during enumeration, the properties
          // gathered for this entry are cleared after it has been reported.
          if (client.propertyNames._31c() > 0 && client.IsEnumerating) {
            client.ClearProperties();
          }
          propStatStart = -1;
          status = new TextBuilder();
          break;
        case 4: 
          // skipDepth 0 here means DAV:prop itself is closing.
          if (skipDepth == 0) {
            state = 3;
          }
          else {
            skipDepth-=1;
            // Back to 0 means a direct child of DAV:prop has closed, so its collected text is
            // stored.
            if (skipDepth == 0) {
              String fullName = namespaceUri + localName;
              try {
                if (client.IsEnumerating) {
                  if (fullName.Equals("DAV:displayname")) {
                    displayName = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontentlanguage")) {
                    contentLanguage = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontentlength")) {
                    contentLength = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontenttype")) {
                    contentType = currentText;
                  }
                  else if (fullName.Equals("DAV:getlastmodified")) {
                    lastModified = currentText;
                  }
                  else if (client.propertyNames._9Ic(localName) >= 0) {
                    // A requested custom property becomes a new ResourceProperty at the end of the
                    // client's list. ResizeProperties grows the list by one, so GetProperty(index)
                    // is the new slot.
                    int index = client.GetPropertyCount();
                    client.ResizeProperties(index + 1);
                    ResourceProperty property = client.GetProperty(index);
                    property._jAG(localName);
                    property._IZG(namespaceUri);
                    property._N6D(currentText == null ? "" : currentText._DHf());
                  }
                }
                else {
                  int index = client.GetPropertyCount();
                  client.ResizeProperties(index + 1);
                  ResourceProperty property = client.GetProperty(index);
                  // Attributes are rebuilt from lastAttributes as space-separated
                  // prefix:name="value" pairs, always with a colon; lastAttributes is then
                  // cleared.
                  String attributes = "";
                  for (int i=0;i<lastAttributes.Count;i+=1) {
                    if (i > 0) {
                      attributes+=" ";
                    }
                    SecurityToken attribute = (SecurityToken)(lastAttributes[i]);
                    attributes = attributes + attribute._k0A() + ":" + attribute._N4B() + "=\"" + attribute._j5H() + "\"";
                  }
                  lastAttributes.Clear();
                  // The namespace comes from the prefix of the qualified name, looked up in the
                  // client's list. For example, "D:getetag" gives "D", and an unprefixed name
                  // looks up "".
                  String prefix = qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0 ? StringUtil._q0h(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";
                  property._wGD(attributes);
                  property._jAG(localName);
                  property._IZG(FindNamespaceUri(prefix));
                  String xml = propertyXml._DHf();
                  // The value is the text between the first '>' and the last '<' of the capture.
                  // "<D:getetag>\"x1\"</D:getetag>" gives "\"x1\"", while in a self-closed
                  // "<D:getetag/>" the only '<' is at 0, so no value is set.
                  int start = xml.IndexOf(">", StringComparison.Ordinal) + 1;
                  int end = xml.LastIndexOf("<", StringComparison.Ordinal);
                  if (start > 0 && end > start) {
                    property._N6D(StringUtil._q0h(xml, start, end));
                  }
                  propertyXml = null;
                }
              }
              catch (OAuthException) {
              }
            }
            else if (skipDepth == 1 && client.IsEnumerating && (namespaceUri + localName).Equals("DAV:collection")) {
              isCollection = true;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Async counterpart of EndElement with the same logic; a change to one must be made in both.
    /// </summary>
    public override async Task EndElementAsync(String namespaceUri, String localName, String qualifiedName, bool isEmpty) {
      if (skipDepth > 0 && state != 4) {
        skipDepth-=1;
        return;
      }
      switch (state) {
        case 1: 
          state = 0;
          break;
        case 2: 
          state = 1;
          if (!client.IsEnumerating) {
            client.OnResourceProperties(href._DHf(), responseBytes._VBH());
          }
          href = null;
          responseBytes = null;
          break;
        case 3: 
          state = 2;
          if (client.IsEnumerating) {
            client.AddDirListEntry(href._DHf(), displayName._DHf(), contentLanguage._DHf(), contentLength._cOg == 0 ? 0L : StringUtil._ze(contentLength._DHf()), contentType._DHf(), lastModified._DHf(), isCollection);
          }
          else {
            try {
              String code = ParseStatusCode(status._DHf());
              String description = ParseStatusDescription(status._DHf());
              if (!code.Equals("200") && responseDescription._cOg > 0) {
                description = description + ": " + responseDescription._DHf();
              }
              if (propStatStart > -1 && status._cOg > 0) {
                for (int i=propStatStart;i<client.GetPropertyCount();i+=1) {
                  client.GetProperty(i)._26G(description);
                }
              }
            }
            catch (OAuthException) {
            }
          }
          displayName = new TextBuilder();
          contentLanguage = new TextBuilder();
          contentLength = new TextBuilder();
          contentType = new TextBuilder();
          lastModified = new TextBuilder();
          isCollection = false;
          if (client.propertyNames._31c() > 0 && client.IsEnumerating) {
            client.ClearProperties();
          }
          propStatStart = -1;
          status = new TextBuilder();
          break;
        case 4: 
          if (skipDepth == 0) {
            state = 3;
          }
          else {
            skipDepth-=1;
            if (skipDepth == 0) {
              String fullName = namespaceUri + localName;
              try {
                if (client.IsEnumerating) {
                  if (fullName.Equals("DAV:displayname")) {
                    displayName = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontentlanguage")) {
                    contentLanguage = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontentlength")) {
                    contentLength = currentText;
                  }
                  else if (fullName.Equals("DAV:getcontenttype")) {
                    contentType = currentText;
                  }
                  else if (fullName.Equals("DAV:getlastmodified")) {
                    lastModified = currentText;
                  }
                  else if (client.propertyNames._9Ic(localName) >= 0) {
                    int index = client.GetPropertyCount();
                    client.ResizeProperties(index + 1);
                    ResourceProperty property = client.GetProperty(index);
                    property._jAG(localName);
                    property._IZG(namespaceUri);
                    property._N6D(currentText == null ? "" : currentText._DHf());
                  }
                }
                else {
                  int index = client.GetPropertyCount();
                  client.ResizeProperties(index + 1);
                  ResourceProperty property = client.GetProperty(index);
                  String attributes = "";
                  for (int i=0;i<lastAttributes.Count;i+=1) {
                    if (i > 0) {
                      attributes+=" ";
                    }
                    SecurityToken attribute = (SecurityToken)(lastAttributes[i]);
                    attributes = attributes + attribute._k0A() + ":" + attribute._N4B() + "=\"" + attribute._j5H() + "\"";
                  }
                  lastAttributes.Clear();
                  String prefix = qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0 ? StringUtil._q0h(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";
                  property._wGD(attributes);
                  property._jAG(localName);
                  property._IZG(FindNamespaceUri(prefix));
                  String xml = propertyXml._DHf();
                  int start = xml.IndexOf(">", StringComparison.Ordinal) + 1;
                  int end = xml.LastIndexOf("<", StringComparison.Ordinal);
                  if (start > 0 && end > start) {
                    property._N6D(StringUtil._q0h(xml, start, end));
                  }
                  propertyXml = null;
                }
              }
              catch (OAuthException) {
              }
            }
            else if (skipDepth == 1 && client.IsEnumerating && (namespaceUri + localName).Equals("DAV:collection")) {
              isCollection = true;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Turns an entity name into text: the five predefined XML entities, and decimal references
    /// such as "#65", which gives 'A'. int.Parse accepts no hex, so "#x41" throws and nothing is
    /// written. The _cOg check then writes the reference back literally as "&amp;#x41;", as it does
    /// for any unknown name.
    /// </summary>
    public override void ResolveEntity(String name, TextBuilder output) {
      output._cWe(0);
      if (name.Equals("lt")) {
        output._jvF("<");
      }
      else if (name.Equals("gt")) {
        output._jvF(">");
      }
      else if (name.Equals("amp")) {
        output._jvF("&");
      }
      else if (name.Equals("apos")) {
        output._jvF("'");
      }
      else if (name.Equals("quot")) {
        output._jvF("\"");
      }
      else if (name.StartsWith("#", StringComparison.Ordinal)) {
        try {
          char c = (char)(int.Parse(StringUtil._tvh(name, 1)));
          output._Fne(c);
        }
        catch (Exception) {
        }
      }
      if (output._cOg == 0) {
        output._jvF("&" + name + ";");
      }
    }

    /// <summary>
    /// Async counterpart of ResolveEntity with the same mapping.
    /// </summary>
    public override async Task ResolveEntityAsync(String name, TextBuilder output) {
      output._cWe(0);
      if (name.Equals("lt")) {
        output._jvF("<");
      }
      else if (name.Equals("gt")) {
        output._jvF(">");
      }
      else if (name.Equals("amp")) {
        output._jvF("&");
      }
      else if (name.Equals("apos")) {
        output._jvF("'");
      }
      else if (name.Equals("quot")) {
        output._jvF("\"");
      }
      else if (name.StartsWith("#", StringComparison.Ordinal)) {
        try {
          char c = (char)(int.Parse(StringUtil._tvh(name, 1)));
          output._Fne(c);
        }
        catch (Exception) {
        }
      }
      if (output._cOg == 0) {
        output._jvF("&" + name + ";");
      }
    }

    /// <summary>
    /// Returns the _umG of the first client namespace entry whose _YGd equals the prefix, or ""
    /// when none matches. The client list keeps only the first prefix recorded for each URI.
    /// </summary>
    private String FindNamespaceUri(String prefix) {
      for (int i=0;i<client.GetNamespaces().Count;i+=1) {
        XmlAttribute entry = (XmlAttribute)(client.GetNamespaces()[i]);
        if (entry._YGd().Equals(prefix)) {
          return entry._umG();
        }
      }
      return "";
    }

    /// <summary>
    /// Returns the value of the second _SDe call on the status line. Any exception while splitting
    /// yields "200", so an unreadable status line counts as success.
    /// </summary>
    protected internal String ParseStatusCode(String statusLine) {
      DotSplitter splitter = new DotSplitter(statusLine);
      try {
        splitter._SDe();
        return splitter._SDe();
      }
      catch (Exception) {
        return "200";
      }
    }

    /// <summary>
    /// Finds the first occurrence of the code in the line and returns what follows it after one
    /// separator character. If "404" is found at index 9, start is 9 + 3 + 1 = 13. In a
    /// 12-character line, start passes the end and "OK" is returned, as it is on any exception.
    /// </summary>
    protected internal String ParseStatusDescription(String statusLine) {
      DotSplitter splitter = new DotSplitter(statusLine);
      try {
        splitter._SDe();
        String code = splitter._SDe();
        int start = statusLine.IndexOf(code, StringComparison.Ordinal) + code.Length + 1;
        if (start < statusLine.Length) {
          return StringUtil._tvh(statusLine, start);
        }
        return "OK";
      }
      catch (Exception) {
        return "OK";
      }
    }

    /// <summary>
    /// Async counterpart of StartElement; the two must be kept in step.
    /// </summary>
    public override async Task StartElementAsync(String namespaceUri, String localName, String qualifiedName, bool isEmpty) {
      currentText = null;
      if (skipDepth > 0 && state != 4) {
        skipDepth+=1;
        return;
      }
      String fullName = namespaceUri + localName;
      switch (state) {
        case 0: 
          if (fullName.Equals("DAV:multistatus")) {
            state = 1;
          }
          else {
            skipDepth+=1;
          }
          break;
        case 1: 
          if (fullName.Equals("DAV:response")) {
            state = 2;
            client.ClearProperties();
            responseBytes = new ByteCollector();
            href = new TextBuilder();
            responseBytes._kEE("<")._kEE(qualifiedName)._kEE(BuildNamespaceAttributes())._kEE(">");
          }
          else {
            skipDepth+=1;
          }
          break;
        case 2: 
          if (fullName.Equals("DAV:href")) {
            currentText = href;
          }
          else if (fullName.Equals("DAV:propstat")) {
            state = 3;
            propStatStart = client.GetPropertyCount();
            status = new TextBuilder();
            break;
          }
          skipDepth+=1;
          break;
        case 3: 
          if (fullName.Equals("DAV:status")) {
            currentText = status;
          }
          else if (fullName.Equals("DAV:prop")) {
            state = 4;
            break;
          }
          else if (fullName.Equals("DAV:responsedescription")) {
            currentText = responseDescription;
          }
          skipDepth+=1;
          break;
        case 4: 
          if (skipDepth == 0) {
            if (client.IsEnumerating) {
              if (fullName.Equals("DAV:displayname")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontentlanguage")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontentlength")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getcontenttype")) {
                currentText = new TextBuilder();
              }
              else if (fullName.Equals("DAV:getlastmodified")) {
                currentText = new TextBuilder();
              }
              else if (client.propertyNames._9Ic(localName) >= 0) {
                currentText = new TextBuilder();
              }
            }
            else {
              propertyXml = new TextBuilder();
              propertyXml._jvF("<")._jvF(qualifiedName)._jvF(BuildNamespaceAttributes())._jvF(isEmpty ? "/>" : ">");
            }
          }
          skipDepth+=1;
          break;
      }
    }

    /// <summary>
    /// Does the same bookkeeping as DeclareNamespace.
    /// </summary>
    public override async Task DeclareNamespaceAsync(String prefix, String uri) {
      XmlAttribute entry = new XmlAttribute(uri, prefix);
      bool found = false;
      for (int i=0;i<client.GetNamespaces().Count;i+=1) {
        if (((XmlAttribute)(client.GetNamespaces()[i]))._umG().Equals(uri)) {
          found = true;
        }
      }
      if (!found) {
        client.GetNamespaces().Add(entry);
      }
      int index = (prefixes.IndexOf(prefix));
      if (index < 0) {
        prefixes.Add(prefix);
        uris.Add(uri);
      }
      else {
        uris._PKf(uri, index);
      }
    }

    /// <summary>
    /// Records a binding in two places. The client's namespace list gains an entry only for a URI
    /// it lacks, so it keeps the first prefix seen. The local prefix table is updated so that a
    /// redeclared prefix maps to its newest URI, set through _PKf at the same index.
    /// </summary>
    public override void DeclareNamespace(String prefix, String uri) {
      ObjectList namespaces = client.GetNamespaces();
      bool found = false;
      for (int i=0;i<namespaces.Count;i+=1) {
        if (((XmlAttribute)(namespaces[i]))._umG().Equals(uri)) {
          found = true;
        }
      }
      if (!found) {
        client.GetNamespaces().Add(new XmlAttribute(uri, prefix));
      }
      int index = (prefixes.IndexOf(prefix));
      if (index < 0) {
        prefixes.Add(prefix);
        uris.Add(uri);
      }
      else {
        uris._PKf(uri, index);
      }
    }

    /// <summary>
    /// Drops the prefix from the local table only; the client's namespace list keeps its entry, so
    /// FindNamespaceUri can still resolve it.
    /// </summary>
    public override void RemoveNamespace(String prefix) {
      int index = (prefixes.IndexOf(prefix));
      if (index > -1) {
        prefixes.RemoveAt(index);
        uris.RemoveAt(index);
      }
    }

    public override async Task RemoveNamespaceAsync(String prefix) {
      int index = (prefixes.IndexOf(prefix));
      if (index > -1) {
        prefixes.RemoveAt(index);
        uris.RemoveAt(index);
      }
    }

    /// <summary>
    /// Text outside a tracked element is discarded, because currentText is null there.
    /// </summary>
    public override void AppendText(String text) {
      if (currentText != null) {
        currentText._jvF(text);
      }
    }

    public override async Task AppendTextAsync(String text) {
      if (currentText != null) {
        currentText._jvF(text);
      }
    }

    /// <summary>
    /// Only sections whose kind is "CDATA" are kept; other kinds passed here are ignored.
    /// </summary>
    public override void AppendCData(String kind, String text) {
      if (currentText != null && kind.Equals("CDATA")) {
        currentText._jvF(text);
      }
    }

    public override async Task AppendCDataAsync(String kind, String text) {
      if (currentText != null && kind.Equals("CDATA")) {
        currentText._jvF(text);
      }
    }
  }
}
