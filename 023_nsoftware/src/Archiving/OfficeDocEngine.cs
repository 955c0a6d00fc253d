using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Archiving {
  /// <summary>
  /// Engine of the OfficeDoc component: an Open XML package (a zip of parts) with its
  /// [Content_Types].xml, relationships (_rels/*.rels), package properties and XML parts. A part
  /// is parsed with events, navigated by XPath, extracted or replaced.
  /// </summary>
  internal class OfficeDocEngine : ByteConstants, IDisposable {
    private const int ErrNotOpen = 401, ErrNoPart = 402, ErrBadPackage = 403, ErrXPath = 404, ErrConfig = 405, ErrNotParsed = 406;
    private const string PackageRelNs = "http://schemas.openxmlformats.org/package/2006/relationships";
    private const string ContentTypesNs = "http://schemas.openxmlformats.org/package/2006/content-types";

    private readonly IFullArchiveListener listener;
    private string productCode = "", buildNumber = "";
    private string packagePath = "";
    private byte[] partData = EmptyBytes;
    private string partName = "";
    private bool validate = true;
    private string xpath = "";
    private ArchiveException2 eventError;

    private System.IO.Compression.ZipArchive package;
    private readonly ItemList contentTypes = new ItemList();
    private readonly ItemList namespaces = new ItemList();
    private readonly ItemList properties = new ItemList();
    private readonly ItemList relationships = new ItemList();
    private readonly ItemList xattributes = new ItemList();
    private readonly ItemList xchildren = new ItemList();
    private XmlDocument document;
    private XmlElement current;

    public OfficeDocEngine(IFullArchiveListener listener, object syncRoot) : base(syncRoot) {
      this.listener = listener;
    }

    public void SetProductCode(string value) { productCode = value; }
    public void SetBuildNumber(string value) { buildNumber = value; }
    public string G() { return GetCharset(); }
    public object q() { return GetSyncRoot(); }
    public void HandleEventError(ArchiveException2 e) { eventError = e; }

    public IList GetContentTypes() { return contentTypes; }
    public IList GetNamespaces() { return namespaces; }
    public IList GetPackageProperties() { return properties; }
    public IList GetRelationships() { return relationships; }
    public IList GetXAttributes() { return xattributes; }
    public IList GetXChildren() { return xchildren; }
    public string GetPackagePath() { return packagePath; }
    public void SetPackagePath(string value) { packagePath = value ?? ""; }
    public byte[] GetPartData() { return partData; }
    public void SetPartData(byte[] value) { partData = value; }
    public string GetPartName() { return partName; }
    public void SetPartName(string value) { partName = value ?? ""; }
    public bool GetValidate() { return validate; }
    public void SetValidate(bool value) { validate = value; }
    public string GetXPath() { return xpath; }

    /// <summary>Selects the element of the parsed part that the XPath names.</summary>
    public void SetXPath(string value) {
      if (document == null) throw new ArchiveException2(ErrNotParsed, "No part has been parsed.");
      XmlNamespaceManager nsm = new XmlNamespaceManager(document.NameTable);
      foreach (XmlAttribute a in document.SelectNodes("//namespace::*")) {
        if (a.Prefix == "xmlns" && nsm.LookupNamespace(a.LocalName) == null) nsm.AddNamespace(a.LocalName, a.Value);
      }
      XmlElement found;
      try {
        found = document.SelectSingleNode(value, nsm) as XmlElement;
      } catch (System.Xml.XPath.XPathException e) {
        throw new ArchiveException2(e, ErrXPath, "Invalid XPath: " + value);
      }
      if (found == null) throw new ArchiveException2(ErrXPath, "XPath does not match an element: " + value);
      xpath = value;
      Select(found);
    }

    public string GetXElement() { return current == null ? "" : current.LocalName; }
    public string GetXNamespace() { return current == null ? "" : current.NamespaceURI; }
    public string GetXParent() { return current != null && current.ParentNode is XmlElement ? current.ParentNode.LocalName : ""; }
    public string GetXPrefix() { return current == null ? "" : current.Prefix; }
    public string GetXSubTree() { return current == null ? "" : current.OuterXml; }
    public string GetXText() { return current == null ? "" : current.InnerText; }

    public string Config(string configurationString) {
      string name = configurationString, value = null;
      int eq = configurationString.IndexOf('=');
      if (eq >= 0) { name = configurationString.Substring(0, eq).Trim(); value = configurationString.Substring(eq + 1).Trim(); }
      if (string.Equals(name, "Charset", StringComparison.OrdinalIgnoreCase)) {
        if (value == null) return GetCharset();
        SetCharset(value);
        return "";
      }
      throw new ArchiveException2(ErrConfig, "Unknown configuration setting: " + name);
    }

    /// <summary>Opens the package: reads the content types and the package properties.</summary>
    public void Open() {
      Close();
      try {
        package = ZipFile.OpenRead(packagePath);
      } catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException) {
        throw new ArchiveException2(e, ErrBadPackage, "Cannot open package " + packagePath + ": " + e.Message);
      }
      contentTypes.Clear();
      XmlDocument types = LoadXml("/[Content_Types].xml");
      if (types == null) throw new ArchiveException2(ErrBadPackage, "The package has no [Content_Types].xml.");
      foreach (XmlElement e in types.DocumentElement.ChildNodes.OfType()) {
        if (e.LocalName == "Default") contentTypes.Add(new NativeContentType(false, e.GetAttribute("ContentType"), e.GetAttribute("Extension")));
        else if (e.LocalName == "Override") contentTypes.Add(new NativeContentType(true, e.GetAttribute("ContentType"), e.GetAttribute("PartName")));
      }
      ReadProperties();
    }

    public void Close() {
      if (package != null) package.Dispose();
      package = null;
    }

    /// <summary>Lists every part of the package in ContentTypes with the content type it resolves to.</summary>
    public void ListParts() {
      CheckOpen();
      ArrayList parts = new ArrayList();
      foreach (ZipArchiveEntry entry in package.Entries) {
        if (entry.FullName.EndsWith("/") || entry.FullName == "[Content_Types].xml") continue;
        string name = "/" + entry.FullName;
        parts.Add(new NativeContentType(true, Resolve(name), name));
      }
      contentTypes.Clear();
      contentTypes.AddRange(parts);
    }

    /// <summary>Reads the relationships of PartName (of the package when PartName is empty or "/").</summary>
    public void ReadRelationships() {
      CheckOpen();
      relationships.Clear();
      relationships.AddRange(ReadRels(partName));
    }

    /// <summary>The part that a relationship of this type points to, searched from the package down.</summary>
    public string FindPartByType(string typeUri) {
      CheckOpen();
      ArrayList sources = new ArrayList { "/" };
      foreach (ZipArchiveEntry entry in package.Entries) {
        if (entry.FullName.EndsWith(".rels") && entry.FullName != "_rels/.rels") {
          string dir = Path.GetDirectoryName(Path.GetDirectoryName(entry.FullName)).Replace('\\', '/');
          sources.Add("/" + (dir.Length > 0 ? dir + "/" : "") + Path.GetFileNameWithoutExtension(entry.FullName));
        }
      }
      foreach (string source in sources) {
        foreach (NativeRelationship r in ReadRels(source)) {
          if (r.GetTypeURI() == typeUri) return r.GetPartName();
        }
      }
      return "";
    }

    public string GetPropertyValue(string propName, string propNamespace) {
      foreach (NativePackageProperty p in properties) {
        if (p.o() == propName && (string.IsNullOrEmpty(propNamespace) || p.c() == propNamespace)) return p.G();
      }
      throw new ArchiveException2(ErrNoPart, "Property not found: " + propName);
    }

    public string ResolveContentType() {
      CheckOpen();
      return Resolve(NormalPartName(partName));
    }

    /// <summary>PartData becomes the bytes of PartName, as stored.</summary>
    public void ExtractPart() {
      CheckOpen();
      string name = NormalPartName(partName);
      bool[] skip = new bool[1];
      Fire(() => listener.FireBeginFile(0, skip));
      if (skip[0]) return;
      partData = ReadPart(name);
      Fire(() => listener.FireProgress(partData, name, partData.Length, 100));
      Fire(() => listener.FireEndFile(0));
    }

    /// <summary>Parses PartName as XML, firing the parse events; afterwards XPath navigates it.</summary>
    public void ParsePart() {
      CheckOpen();
      string name = NormalPartName(partName);
      byte[] data = ReadPart(name);
      XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, IgnoreWhitespace = false };
      XmlDocument doc = new XmlDocument();
      try {
        using (XmlReader reader = XmlReader.Create(new MemoryStream(data), settings)) {
          while (reader.Read()) Announce(reader);
        }
        doc.Load(new MemoryStream(data));
      } catch (XmlException e) {
        Fire(() => listener.FireError(ErrBadPackage, e.Message));
        throw new ArchiveException2(e, ErrBadPackage, "Part " + name + " is not well-formed XML: " + e.Message);
      }
      document = doc;
      partData = Encoding.UTF8.GetBytes(doc.OuterXml);
      xpath = "/";
      Select(doc.DocumentElement);
    }

    /// <summary>Writes PartData into the package as PartName (a new part or a replacement).</summary>
    public void ReplacePart() {
      string name = NormalPartName(partName);
      Close();
      try {
        using (System.IO.Compression.ZipArchive zip = ZipFile.Open(packagePath, ZipArchiveMode.Update)) {
          ZipArchiveEntry old = zip.GetEntry(name.Substring(1));
          if (old != null) old.Delete();
          using (Stream s = zip.CreateEntry(name.Substring(1)).Open()) s.Write(partData ?? EmptyBytes, 0, (partData ?? EmptyBytes).Length);
        }
      } catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException) {
        throw new ArchiveException2(e, ErrBadPackage, "Cannot update package " + packagePath + ": " + e.Message);
      }
      Open();
    }

    public void Reset() {
      Close();
      packagePath = ""; partName = ""; partData = EmptyBytes; xpath = ""; validate = true;
      document = null; current = null; eventError = null;
      contentTypes.Clear(); namespaces.Clear(); properties.Clear(); relationships.Clear(); xattributes.Clear(); xchildren.Clear();
    }

    public void Dispose() { Close(); }

    private void CheckOpen() {
      if (package == null) throw new ArchiveException2(ErrNotOpen, "No package is open.");
    }

    private static string NormalPartName(string name) {
      if (string.IsNullOrEmpty(name)) throw new ArchiveException2(ErrNoPart, "PartName is not set.");
      return name.StartsWith("/") ? name : "/" + name;
    }

    private byte[] ReadPart(string name) {
      ZipArchiveEntry entry = package.GetEntry(name.Substring(1));
      if (entry == null) throw new ArchiveException2(ErrNoPart, "Part not found: " + name);
      MemoryStream data = new MemoryStream();
      using (Stream s = entry.Open()) s.CopyTo(data);
      return data.ToArray();
    }

    private XmlDocument LoadXml(string name) {
      if (package.GetEntry(name.Substring(1)) == null) return null;
      XmlDocument doc = new XmlDocument();
      try {
        using (XmlReader r = XmlReader.Create(new MemoryStream(ReadPart(name)), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit })) doc.Load(r);
      } catch (XmlException e) {
        throw new ArchiveException2(e, ErrBadPackage, "Part " + name + " is not well-formed XML: " + e.Message);
      }
      return doc;
    }

    /// <summary>The content type of a part: its Override, else the Default of its extension.</summary>
    private string Resolve(string name) {
      XmlDocument types = LoadXml("/[Content_Types].xml");
      string ext = Path.GetExtension(name).TrimStart('.');
      string byDefault = "";
      foreach (XmlElement e in types.DocumentElement.ChildNodes.OfType()) {
        if (e.LocalName == "Override" && string.Equals(e.GetAttribute("PartName"), name, StringComparison.OrdinalIgnoreCase)) return e.GetAttribute("ContentType");
        if (e.LocalName == "Default" && string.Equals(e.GetAttribute("Extension"), ext, StringComparison.OrdinalIgnoreCase)) byDefault = e.GetAttribute("ContentType");
      }
      return byDefault;
    }

    /// <summary>The relationships of a source part ("" or "/" for the package).</summary>
    private ArrayList ReadRels(string source) {
      string baseDir, relsName;
      if (string.IsNullOrEmpty(source) || source == "/") {
        baseDir = "/";
        relsName = "/_rels/.rels";
      } else {
        source = NormalPartName(source);
        int slash = source.LastIndexOf('/');
        baseDir = source.Substring(0, slash + 1);
        relsName = baseDir + "_rels/" + source.Substring(slash + 1) + ".rels";
      }
      ArrayList result = new ArrayList();
      XmlDocument rels = LoadXml(relsName);
      if (rels == null) return result;
      foreach (XmlElement e in rels.DocumentElement.ChildNodes.OfType()) {
        if (e.LocalName != "Relationship" || e.NamespaceURI != PackageRelNs) continue;
        string target = e.GetAttribute("Target");
        bool external = e.GetAttribute("TargetMode") == "External";
        string part = external ? target : new Uri(new Uri("pack://p" + baseDir), target).AbsolutePath;
        result.Add(new NativeRelationship(e.GetAttribute("Id"), e.GetAttribute("Type"), part, external ? "" : Resolve(part)));
      }
      return result;
    }

    /// <summary>Core, extended and custom properties of the package, found through its relationships.</summary>
    private void ReadProperties() {
      properties.Clear();
      foreach (NativeRelationship r in ReadRels("/")) {
        if (!r.GetTypeURI().EndsWith("-properties")) continue;
        XmlDocument doc = LoadXml(r.GetPartName());
        if (doc == null) continue;
        foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType()) {
          if (e.LocalName == "property" && e.HasAttribute("fmtid")) {
            XmlElement v = e.FirstChild as XmlElement;
            properties.Add(new NativePackageProperty(e.GetAttribute("name"), e.NamespaceURI, v == null ? e.InnerText : v.InnerText,
              v == null ? "" : v.LocalName, e.GetAttribute("pid"), e.GetAttribute("fmtid")));
          } else if (!(e.FirstChild is XmlElement)) {
            properties.Add(new NativePackageProperty(e.LocalName, e.NamespaceURI, e.InnerText,
              e.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"), "", ""));
          }
        }
      }
    }

    private void Select(XmlElement element) {
      current = element;
      xattributes.Clear();
      xchildren.Clear();
      namespaces.Clear();
      foreach (XmlAttribute a in element.Attributes) {
        if (a.Prefix == "xmlns" || a.Name == "xmlns") continue;
        xattributes.Add(new XmlAttributeNode(a.LocalName, a.NamespaceURI, a.Prefix, a.Value));
      }
      foreach (XmlElement c in element.ChildNodes.OfType()) xchildren.Add(new XmlElementNode(c.LocalName, c.NamespaceURI, c.Prefix, c.InnerText));
      for (XmlNode n = element; n is XmlElement; n = n.ParentNode) {
        foreach (XmlAttribute a in n.Attributes) {
          if (a.Prefix == "xmlns") namespaces.Add(new NativeXmlNamespace(a.Value, a.LocalName));
          else if (a.Name == "xmlns") namespaces.Add(new NativeXmlNamespace(a.Value, ""));
        }
      }
    }

    /// <summary>Fires the event that matches the reader's current node.</summary>
    private void Announce(XmlReader r) {
      switch (r.NodeType) {
        case XmlNodeType.Element:
          bool empty = r.IsEmptyElement;
          string ns = r.NamespaceURI, local = r.LocalName, qname = r.Name;
          ArrayList prefixes = new ArrayList();
          if (r.MoveToFirstAttribute()) {
            do {
              if (r.Prefix == "xmlns" || r.Name == "xmlns") {
                string prefix = r.Prefix == "xmlns" ? r.LocalName : "", uri = r.Value;
                prefixes.Add(prefix);
                Fire(() => listener.FireStartPrefixMapping(prefix, uri));
              }
            } while (r.MoveToNextAttribute());
            r.MoveToElement();
          }
          Fire(() => listener.FireStartElement(ns, local, qname, empty));
          if (empty) {
            Fire(() => listener.FireEndElement(ns, local, qname, true));
            foreach (string p in prefixes) Fire(() => listener.FireEndPrefixMapping(p));
          }
          break;
        case XmlNodeType.EndElement:
          string ens = r.NamespaceURI, elocal = r.LocalName, eq = r.Name;
          Fire(() => listener.FireEndElement(ens, elocal, eq, false));
          break;
        case XmlNodeType.Text: { string t = r.Value; Fire(() => listener.FireCharacters(t)); break; }
        case XmlNodeType.CDATA: { string t = r.Value; Fire(() => listener.FireSpecialSection("CDATA", t)); break; }
        case XmlNodeType.Comment: { string t = r.Value; Fire(() => listener.FireComment(t)); break; }
        case XmlNodeType.Whitespace:
        case XmlNodeType.SignificantWhitespace: { string t = r.Value; Fire(() => listener.FireIgnorableWhitespace(t)); break; }
        case XmlNodeType.XmlDeclaration: { string t = r.Value; Fire(() => listener.FireMeta(t)); break; }
        case XmlNodeType.ProcessingInstruction: { string t = r.Name + " " + r.Value; Fire(() => listener.FirePI(t)); break; }
      }
    }

    /// <summary>Runs one event; an error its handler raised is thrown once it returns.</summary>
    private void Fire(Action fire) {
      eventError = null;
      fire();
      if (eventError != null) {
        ArchiveException2 e = eventError;
        eventError = null;
        throw e;
      }
    }
  }

  internal static class XmlNodeListExtensions {
    /// <summary>The element nodes of a child list.</summary>
    public static System.Collections.Generic.IEnumerable<XmlElement> OfType(this XmlNodeList nodes) {
      foreach (XmlNode n in nodes) if (n is XmlElement) yield return (XmlElement)n;
    }
  }
}
