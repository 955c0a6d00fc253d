/*
 * Wraps one OData entry that comes either from a JSON object (a ck node) or from an Atom XML
 * element held by the kQ base, and answers the same questions for both: id, title, type, etag,
 * edit link, links and a flat list of dJH properties. The JSON constructor sets isJson, and the
 * public accessors branch on it, otherwise deferring to the base or to the Atom readers P() and
 * s(). Properties and links are built lazily into shared caches on first use, and etag and
 * editLink are filled as a side effect of the link scan. yy(string) clears both caches and jU
 * clears the property cache. n() writes the entry back out as Atom XML, sorting properties so that
 * slash-separated paths become nested elements, and b() serializes the property list through dJu.
 */
namespace ipw240P {
  using System;
  using System.Security;
  using System.Security.Permissions;
  using System.Text;
  using System.Threading.Tasks;
  using System.Windows.Forms;
  using nsoftware.async;


  internal sealed class dJV : kQ {
    /// <summary>
    /// Property cache shared by the JSON reader w() and the Atom reader s(); null means it is
    /// rebuilt on the next read.
    /// </summary>
    private dSJ properties = null;
    /// <summary>
    /// Link cache filled by d() or P(); the JSON scan d() adds no entries to it and only sets etag
    /// and editLink from annotations.
    /// </summary>
    private dSJ links = null;
    private string editLink = null;
    /// <summary>
    /// Null means not looked up yet; o() sets it to "" before scanning, so the lookup is not
    /// started again.
    /// </summary>
    private string etag = null;
    private string basePath = null;
    private bool isJson = false;
    private ck jsonNode = null;
    /// <summary>
    /// Index placed in parentheses by BuildEntryId when the id is built from the context URL.
    /// </summary>
    private int entryIndex = 0;
    private string entryName = "";
    private int metadataLevel = MetadataMinimal;
    private string contextUrl = null;

    /// <summary>
    /// JSON entry constructor; the Atom constructor further down leaves isJson false.
    /// </summary>
    internal dJV(ck node, int index, string name, string path, int metadata, string context, string link) {
      basePath = path;
      jsonNode = node;
      entryIndex = index;
      this.entryName = name;
      metadataLevel = metadata;
      this.contextUrl = context;
      editLink = link;
      isJson = true;
    }

    private static int MetadataMinimal = 0;
    private static int MetadataFull = 1;
    private static int MetadataNone = 2;

    private const int JsonArrayNode = 1;
    private const int JsonNumberNode = 3;
    private const int JsonBooleanNode = 4;

    /// <summary>
    /// Ordinal substring search on the content type, with full tested before none; anything else,
    /// including a type with no odata.metadata parameter, gives MetadataMinimal. Example:
    /// "application/json;odata.metadata=none" returns 2.
    /// </summary>
    public static int w(string contentType) {
      if (contentType.IndexOf("odata.metadata=full", StringComparison.Ordinal) >= 0) return MetadataFull; else if (contentType.IndexOf("odata.metadata=none", StringComparison.Ordinal) >= 0) return MetadataNone; else return MetadataMinimal;
    }

    public bool F() {
      return isJson;
    }

    public override string yN(string key) {
      if (isJson) {
        return GetJsonValue(key);
      } else return base.yN(key);
    }

    private static string TitleKey = "title";

    public override string yy() {
      if (isJson) {
        if (metadataLevel == MetadataFull) return GetJsonValue(ODataIdKey); else return BuildEntryId();
      } else return base.yy();
    }

    public override string yB() {
      if (isJson) {
        return GetJsonValue(TitleKey);
      } else return base.yB();
    }

    public override string yp() {
      if (isJson) {
        return this.entryName;
      } else return base.yp();
    }

    public override string yN() {
      if (isJson) {
        return GetJsonValue(ODataTypeKey);
      } else return base.yN();
    }

    /// <summary>
    /// Runs the link scan for the current source; o() and h() call it for its side effect of
    /// setting etag and editLink.
    /// </summary>
    public dSJ u() {
      if (isJson) {
        return this.d();
      } else return this.P();
    }

    public dSJ q() {
      if (isJson) {
        return this.w();
      } else return s();
    }

    /// <summary>
    /// Builds the JSON property list once; with no jsonNode the cache stays null and null is
    /// returned.
    /// </summary>
    public dSJ w() {
      if (properties == null && jsonNode != null) {
        properties = new dSJ();
        if (jsonNode != null) {
          ReadJsonProperties(jsonNode, "");
        }
      }
      return properties;
    }

    public dSJ d() {
      // The scan runs once per cache lifetime; yy(string) sets links back to null so the next call
      // scans again.
      if (links == null) {
        links = new dSJ();
        if (jsonNode != null) {
          for (ck child = jsonNode.h(); child != null; child = child.n()) {
            string key = child.l();
            string value = child.u();
            if (!dxa.RR(key) && key[0] == '@') {
              if (key.Equals(ODataEtagKey)) {
                if (!zz.JL(value) && zz.JL(etag)) {
                  etag = value;
                }
              } else if (key.Equals(ODataEditLinkKey)) {
                editLink = value;
                // FindSiblingValue searches forward from the link node only; an etag before its
                // link is read by its own branch above.
                string linkEtag = FindSiblingValue(child, ODataEtagKey);
                if (!zz.JL(linkEtag) && zz.JL(etag)) {
                  etag = linkEtag;
                }
              } else if (key.Equals(ODataMediaEditLinkKey)) {
                string mediaEtag = FindSiblingValue(child, ODataMediaEtagKey);
                if (!zz.JL(mediaEtag) && zz.JL(etag)) {
                  etag = mediaEtag;
                }
              }
            }
          }
        }
      }

      return links;
    }

    /// <summary>
    /// Tests start itself first, then each later sibling reached through n(), and returns the value
    /// of the first whose key matches, or null.
    /// </summary>
    private string FindSiblingValue(ck start, string key) {
      for (ck node = start; node != null; node = node.n()) {
        if (node.l().Equals(key)) return node.u();
      }

      return null;
    }

    /// <summary>
    /// Uses the text after the $metadata# marker up to the next '/' as the set name. Example: for
    /// context "svc/$metadata#People" the marker is at 4 and no '/' follows it, so end is the
    /// length, 20. The id joins dxa.t over 0..4 and 14..20, then "(" + entryIndex + ")", then
    /// dxa.sa from 20.
    /// </summary>
    private string BuildEntryId() {
      if (dxa.RR(this.contextUrl)) return "";
      int marker = this.contextUrl.IndexOf(MetadataMarker, StringComparison.Ordinal);
      if (marker >= 0) {
        int end = this.contextUrl.IndexOf('/', marker);
        if (end < 0) end = this.contextUrl.Length;
        StringBuilder id = new StringBuilder();
        id.Append(dxa.t(this.contextUrl, 0, marker));
        id.Append(dxa.t(this.contextUrl, marker + MetadataMarker.Length, end));
        id.Append('(');
        id.Append(entryIndex);
        id.Append(')');
        id.Append(dxa.sa(this.contextUrl, end));
        return id.ToString();
      } else return "";
    }

    /// <summary>
    /// A missing key gives "" rather than null, so the JSON accessors always return a string.
    /// </summary>
    private string GetJsonValue(string key) {
      ck node = jsonNode.pT(key);
      if (node == null) return ""; else return node.u();
    }

    /// <summary>
    /// Flattens the JSON tree into dJH entries whose names are slash-joined paths, recursing into
    /// children where o() is above zero.
    /// </summary>
    private void ReadJsonProperties(ck node, string path) {
      if (node == null) return;
      int index = 0;
      string current = path;
      // Non-empty paths gain a separator. For an array node the separator carries a position: path
      // "Tags" becomes "Tags/[1]" for the first child, and the step below advances it to [2], [3]
      // and so on.
      if (!zz.JL(current)) {
        if (node.R() == JsonArrayNode) {
          current += "/[" + ++index + "]";
        } else if (!path.EndsWith("/", StringComparison.Ordinal)) {
          current += "/";
        }
      }

      string annotated = null;
      string annotatedType = null;
      string type = null;
      for (ck child = node.h(); child != null; child = child.n()) {
        if (child.o() > 0) {
          ReadJsonProperties(child, current + child.l());
        } else {
          string name = child.l();
          // Names that begin with '@' are skipped, so no dJH is made for them.
          if (!dxa.RR(name) && name[0] == '@') {
            continue;
          }

          int at = name.IndexOf('@');
          if (at > 0) {
            if (dxa.sa(name, at).Equals("@odata.type")) {
              annotated = dxa.t(name, 0, at);
              annotatedType = child.u();
            }

            continue;
          } else if (annotated != null && name.Equals(annotated)) {
            // The pending type applies to one matching property only and is then cleared; a
            // leading '#' is dropped, so "#Edm.Decimal" becomes "Edm.Decimal".
            type = annotatedType;
            if (type != null && type.StartsWith("#", StringComparison.Ordinal)) type = dxa.sa(type, 1);
            annotated = null;
            annotatedType = null;
          } else {
            // With no type annotation, numbers are typed Edm.Int32 and booleans Edm.Boolean. Every other
            // value is left untyped.
            switch (child.R()) {
            case JsonNumberNode:
              type = "Edm.Int32";
              break;
            case JsonBooleanNode:
              type = "Edm.Boolean";
              break;
            default:
              type = null;
              break;
            }
          }

          // R gets the relative path and c the same path prefixed with basePath; s gets null where
          // the XML reader stores attribute text.
          string value = child.u();
          dJH property = new dJH();
          property.R(current + name);
          property.l(value);
          property.b(zz.b(value, "null"));
          property.F(type);
          property.c(basePath + current + name);
          property.s((string)null);
          properties.Add(property);
        }

        // Only array nodes set index, so only they rebuild current per child; object children keep
        // the same prefix.
        if (index > 0) {
          current = path + "/[" + ++index + "]";
        }
      }
    }

    internal dJV() { }

    internal dJV(dFJ entry, dFJ feed, int index, string name, string path) : base(entry, feed, index, name) {
      basePath = path;
    }

    /// <summary>
    /// The first call marks etag as "" and runs u(), so an etag found by the link scan is returned,
    /// and "" is returned when none was found.
    /// </summary>
    public string o() {
      if (etag == null) {
        etag = "";
        u();
      }

      return etag;
    }

    public void e(string value) {
      etag = value;
    }

    /// <summary>
    /// Same pattern as o(): the edit link is filled by the link scan on first request.
    /// </summary>
    public string h() {
      if (editLink == null) {
        editLink = "";
        u();
      }

      return editLink;
    }

    /// <summary>
    /// Replacing the base content drops both caches so properties and links are read again from the
    /// new data.
    /// </summary>
    public override void yy(string value) {
      base.yy(value);
      properties = null;
      links = null;
    }

    /// <summary>
    /// Format 0 joins i() with " &lt;" + R() + "&gt;" when R() has text; 1 and 2 return the parts
    /// alone, and any other format gives "".
    /// </summary>
    public string V(int format) {
      if (format == 0) {
        string text = "";
        string name = i();
        string email = R();
        if (!zz.JL(name)) {
          text += name;
        }

        if (!zz.JL(email)) {
          text += " <";
          text += email;
          text += ">";
        }

        return text;
      } else if (format == 1) {
        return i();
      } else if (format == 2) {
        return R();
      } else return "";
    }

    /// <summary>
    /// Format 0 splits at the first " &lt;" and the first "&gt;". Example: for "N &lt;E&gt;" open
    /// is 1 and close is 4, so t gets dxa.t(value, 0, 1) and base.w gets dxa.t(value, 3, 4).
    /// Without either marker the whole value goes to t and base.w gets "".
    /// </summary>
    public void R(int format, string value) {
      if (format == 0) {
        int open = value.IndexOf(" <", StringComparison.Ordinal);
        int close = value.IndexOf(">", StringComparison.Ordinal);
        if (open == -1 || close == -1) {
          t(value);
          base.w("");
        } else {
          t(dxa.t(value, 0, open));
          base.w(dxa.t(value, open + 2, close));
        }
      } else if (format == 1) {
        t(value);
      } else if (format == 2) {
        base.w(value);
      }
    }

    /// <summary>
    /// Atom link scan: only rel values under the schema prefix tested below are added to links;
    /// "edit" sets editLink and may set etag, and "edit-media" may only set etag.
    /// </summary>
    public dSJ P() {
      if (links == null) {
        links = new dSJ();
        if (base.Q != null) {
          for (dFJ child = base.Q.EC(); child != null; child = child.ET()) {
            if (zz.b("link", child.EE())) {
              string rel = GetAttribute(child, "rel");
              string href = GetAttribute(child, "href");
              if (rel != null) {
                if (rel.StartsWith("http://schemas.microsoft.com", StringComparison.Ordinal)) {
                  links.Add(new dJQ(GetAttribute(child, "title"), href, rel));
                } else if (rel.Equals("edit")) {
                  editLink = href;
                  if (!zz.JL(GetAttribute(child, "etag")) && zz.JL(etag)) {
                    etag = GetAttribute(child, "etag");
                  }
                } else if (rel.Equals("edit-media")) {
                  if (!zz.JL(GetAttribute(child, "etag")) && zz.JL(etag)) {
                    etag = GetAttribute(child, "etag");
                  }
                }
              }
            }
          }
        }
      }

      return links;
    }

    /// <summary>
    /// q() fills the properties before they are read.
    /// </summary>
    public byte[] b() {
      // Each property becomes a dJF built from R(), l() and m(), in list order, and the whole list
      // goes to dJu.Y.
      dJu serializer = new dJu();
      this.q();
      dSJ values = new dSJ();
      for (int index = 0; index < properties.Count; index++) {
        dJH property = (dJH)properties[index];
        dJF value = new dJF(property.R(), property.l(), property.m());
        values.Add(value);
      }

      return serializer.Y(values);
    }

    /// <summary>
    /// Writes the entry as an Atom XML document: id, title, optional summary, author, optional
    /// links, category from the type, then content holding the properties.
    /// </summary>
    public async Task<byte[]> n(dSJ namespaces, bool includeLinks, int metadata) {
      dFr writer = new dFr(null, new object());
      writer.X(" ");
      string metadataNs = GetMetadataNamespace(metadata), dataNs = GetDataNamespace(metadata);
      if (namespaces == null) namespaces = new dSJ();
      // When no namespaces are passed, the Atom, data and metadata namespaces are declared with
      // prefixes "", "d" and "m".
      if (namespaces == null || namespaces.Count <= 0) {
        namespaces.Add(new dFe(AtomNamespace, ""));
        namespaces.Add(new dFe(dataNs, "d"));
        namespaces.Add(new dFe(metadataNs, "m"));
      }

      string atomPrefix = "", dataPrefix = "", metadataPrefix = "";
      await writer.V("1.0", true, true);
      if (zz.JL(((kQ)this).Q.EB())) ((kQ)this).Q.k(AtomNamespace);
      await writer.g(((kQ)this).Q.Ey(), ((kQ)this).Q.EB());
      // Each declared namespace is matched against the three known URIs to learn which prefix
      // later elements must use.
      for (int index = 0; index < namespaces.Count; index++) {
        dFe ns = (dFe)namespaces[index];
        string attribute = "xmlns";
        if (!zz.JL(ns.X())) {
          attribute = attribute + ":" + ns.X();
        }

        await writer.e(attribute, "", ns.g());
        if (zz.b(ns.g(), AtomNamespace)) {
          atomPrefix = ns.X();
        } else if (zz.b(ns.g(), dataNs)) {
          dataPrefix = ns.X();
        } else if (zz.b(ns.g(), metadataNs)) {
          metadataPrefix = ns.X();
        }
      }

      // A non-empty prefix gets its ':' here, so an empty prefix writes unqualified names.
      if (!zz.JL(atomPrefix)) atomPrefix += ":";
      if (!zz.JL(dataPrefix)) dataPrefix += ":";
      if (!zz.JL(metadataPrefix)) metadataPrefix += ":";
      string text = yy();
      if (!zz.JL(text)) await writer.k(atomPrefix + "id", AtomNamespace, text);
      await writer.g(atomPrefix + "title", AtomNamespace);
      await writer.e("type", AtomNamespace, "text");
      await writer.i(yB());
      await writer.q();
      text = e();
      if (!zz.JL(text)) {
        await writer.g(atomPrefix + "summary", AtomNamespace);
        await writer.e("type", AtomNamespace, "text");
        await writer.i(text);
        await writer.q();
      }

      text = R();
      await writer.g(atomPrefix + "author", AtomNamespace);
      await writer.k(atomPrefix + "name", AtomNamespace, i());
      if (!zz.JL(text)) await writer.k(atomPrefix + "email", AtomNamespace, text);
      await writer.q();
      if (includeLinks) {
        u();
        for (int index = 0; index < links.Count; index++) {
          dJQ link = (dJQ)links[index];
          await writer.g(atomPrefix + "link", AtomNamespace);
          await writer.e("rel", AtomNamespace, link.k());
          await writer.e("title", AtomNamespace, link.X());
          await writer.e("href", AtomNamespace, link.V());
          await writer.e("type", AtomNamespace, "application/atom+xml;type=entry");
          await writer.q();
        }
      }

      text = yN();
      // The type from yN() may start with '#'; it is dropped before it is used as the category
      // term.
      if (!zz.JL(text) && text[0] == '#') text = dxa.sa(text, 1);
      if (!zz.JL(text)) {
        await writer.g(atomPrefix + "category", AtomNamespace);
        await writer.e("term", AtomNamespace, text);
        await writer.e("scheme", AtomNamespace, GetSchemeNamespace(metadata));
        await writer.q();
      }

      await writer.g(atomPrefix + "content", AtomNamespace);
      await writer.e("type", AtomNamespace, "application/xml");
      await writer.g(metadataPrefix + "properties", metadataNs);
      // q() fills the property cache before it is read, for both JSON and Atom entries.
      q();
      if (properties.Count > 0) {
        // Sorting by path keeps paths that share a prefix adjacent, so WritePropertyPath can keep
        // their common parent elements open.
        SortProperties(properties);
        dSJ openElements = new dSJ();
        for (int index = 0; index < properties.Count; index++) {
          dJH property = (dJH)properties[index];
          await WritePropertyPath(writer, dataPrefix, property.R(), openElements, metadata);
          if (!zz.JL(property.F())) {
            await writer.e(metadataPrefix + "type", metadataNs, property.F());
          }

          if (property.b()) {
            await writer.e(metadataPrefix + "null", metadataNs, "true");
          } else {
            await writer.i(property.l());
          }
        }

        // Closes the property path elements still left open after the last property.
        while (openElements.Count > 0) {
          await writer.q();
          openElements.RemoveAt(openElements.Count - 1);
        }
      }

      // These three q calls match the g calls for the root element, content and properties opened
      // above.
      await writer.q();
      await writer.q();
      await writer.q();
      byte[] result = writer.i();
      writer = null;
      return result;
    }

    /// <summary>
    /// openElements mirrors each path element opened with g and not yet closed with q. The leading
    /// parts that match it stay open, deeper ones are closed, and the remaining parts are opened.
    /// Example: with [a, b] open and parts [a, c], depth is 1, b is closed, and c is opened,
    /// leaving [a, c].
    /// </summary>
    private async Task WritePropertyPath(dFr writer, string prefix, string name, dSJ openElements, int metadata) {
      if (zz.JL(name)) {
        throw new dxQ(906, "Name cannot be empty.");
      }

      string[] parts = dxa.sQ(name, "/");
      int depth = 0;
      for (depth = 0; depth < openElements.Count && depth < parts.Length; depth++) {
        if (!zz.b(parts[depth], (string)openElements[depth])) break;
      }

      while (openElements.Count > depth) {
        await writer.q();
        openElements.RemoveAt(openElements.Count - 1);
      }

      for (; depth < parts.Length; depth++) {
        await writer.g(prefix + parts[depth], GetDataNamespace(metadata));
        openElements.Add(parts[depth]);
      }
    }

    /// <summary>
    /// Each pass walks from the end down toward pass. An item whose R() sorts before its
    /// predecessor's by ordinal comparison is removed and reinserted with Z at index - 1, and a
    /// pass with no such move ends the sort early.
    /// </summary>
    private void SortProperties(dSJ list) {
      if (list == null || list.Count <= 1) return;
      int last = list.Count - 1;
      bool swapped = false;
      string current, previous;
      for (int pass = 0; pass < last; pass++) {
        swapped = false;
        for (int index = last; index > pass; index--) {
          current = ((dJH)list[index]).R();
          previous = ((dJH)list[index - 1]).R();
          if (string.Compare(current, previous, StringComparison.Ordinal) < 0) {
            object item = list[index];
            list.RemoveAt(index);
            list.Z(item, index - 1);
            swapped = true;
          }
        }

        if (!swapped) return;
      }
    }

    /// <summary>
    /// For JSON, walks the path parts from jsonNode, adding a new ck child whenever pa finds none,
    /// sets the value on the last node and sets dqp. Either way the property cache is cleared.
    /// </summary>
    public override void jU(string path, string value) {
      if (isJson) {
        string[] parts = dxa.sQ(path, "/");
        ck node = jsonNode;
        for (int index = 0; index < parts.Length; index++) {
          string part = parts[index];
          if (node.pa(part) != null) {
            node = node.pa(part);
          } else {
            ck child = new ck();
            child.pD(part);
            node.pH(child);
            node = node.pa(part);
          }
        }

        node.pI(value);
        dqp = true;
      } else {
        base.jU(path, value);
      }
      properties = null;
    }

    /// <summary>
    /// Reads from a content element's properties only when g() returns 3; otherwise it reads a
    /// top-level properties element. The first match ends the loop.
    /// </summary>
    public dSJ s() {
      if (properties == null && base.Q != null) {
        properties = new dSJ();
        if (base.Q != null) {
          for (dFJ child = base.Q.EC(); child != null; child = child.ET()) {
            if (zz.b("content", child.EE()) && this.g() == 3) {
              ReadXmlProperties(child.kB("properties"), "", "/content/properties/");
              break;
            }
            if (zz.b("properties", child.EE())) {
              ReadXmlProperties(child, "", "/properties/");
              break;
            }
          }
        }
      }

      return properties;
    }

    /// <summary>
    /// Leaves become dJH entries named by their path below properties, for example "Address/City".
    /// xmlPath stays the same through the recursion, so c becomes basePath + "/properties/" +
    /// "Address/City".
    /// </summary>
    private void ReadXmlProperties(dFJ element, string path, string xmlPath) {
      if (element == null) return;
      if (!zz.JL(path) && !path.EndsWith("/", StringComparison.Ordinal)) path += "/";
      for (dFJ child = element.EC(); child != null; child = child.ET()) {
        if (child.EO() > 0) {
          ReadXmlProperties(child, path + child.EE(), xmlPath);
        } else {
          dJH property = new dJH();
          property.R(path + child.EE());
          property.F(GetAttribute(child, "type"));
          property.l(child.EH());
          property.b(zz.b(GetAttribute(child, "null"), "true"));
          property.s(this.GetAttributeText(child));
          property.c(basePath + xmlPath + path + child.EE());
          properties.Add(property);
        }
      }
    }

    private static string MetadataMarker = "$metadata#";
    private static string ODataIdKey = "@odata.id";
    private static string ODataTypeKey = "@odata.type";
    private static string ODataEtagKey = "@odata.etag";
    private static string ODataEditLinkKey = "@odata.editLink";
    private static string ODataMediaEtagKey = "@odata.mediaEtag";
    private static string ODataMediaEditLinkKey = "@odata.mediaEditLink";
    private static string AtomNamespace = "http://www.w3.org/2005/Atom";

    /// <summary>
    /// Returns "" when P finds no attribute of that name.
    /// </summary>
    private string GetAttribute(dFJ element, string name) {
      daI attribute = this.P(element.lux, name);
      if (attribute == null) return ""; else return attribute.q();
    }

    /// <summary>
    /// Builds name="value" pairs separated by spaces and trims the trailing space, for example
    /// a="1" b="2".
    /// </summary>
    private string GetAttributeText(dFJ element) {
      string text = "";
      for (int index = 0; index < element.lux.Count; index++) {
        daI attribute = (daI)element.lux[index];
        text = text + attribute.k() + "=\"" + attribute.q() + "\" ";
      }

      return text.Trim();
    }

    /// <summary>
    /// MetadataNone selects one namespace set, and the minimal and full levels select the other;
    /// the two sibling helpers below follow the same rule.
    /// </summary>
    private string GetDataNamespace(int metadata) {
      return metadata == MetadataNone ? "http://docs.oasis-open.org/odata/ns/data" : "http://schemas.microsoft.com/ado/2007/08/dataservices";
    }

    private string GetMetadataNamespace(int metadata) {
      return metadata == MetadataNone ? "http://docs.oasis-open.org/odata/ns/metadata" : "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
    }

    private string GetSchemeNamespace(int metadata) {
      return metadata == MetadataNone ? "http://docs.oasis-open.org/odata/ns/scheme" : "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
    }
  }
}
