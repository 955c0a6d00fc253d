using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace XmlEncryption {
  /// <summary>
  /// Base of the transform pipes, the signature helpers and the XML processors (written from its callers):
  /// the log and format helpers under the names these files call, and the reads of a parsed element tree.
  /// </summary>
  internal class PipeBase : AlgorithmNameMapper {
    public PipeBase() {}
    public PipeBase(object owner, object context) : base(context ?? new object()) {}

    public virtual void ResetPipe() {}
    public override void Reset() { ResetPipe(); }
    public void yR() { ResetPipe(); }

    public IXmlSink2 GetProcessor() { return GetSink(); }
    public void SetProcessor(IXmlSink2 value) { SetSink(value); }
    public void l(string text) { U(text); }
    public void LogStatus(string text) { U(text); }

    public string c(string format, string first, string second) { return FormatTwo(format, first, second); }
    public string Y(string format, string first, string second, int value) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, first, second, value); }
    public string Format(string format, string value) { return FormatOne(format, value); }
    public bool NameEquals(string first, string second) { return IsMatch(first, second); }
    public static bool p(string first, string second) { return string.Equals(first, second, StringComparison.Ordinal); }

    public void v(wwp reader, string path, string attribute, ByteBuffer value) { ReadAttributeValue(reader, path, attribute, value); }
    public void l(wwp reader, string path, ByteBuffer value) { ReadAttributeText(reader, path, value); }
    /// <summary>The markup inside an element.</summary>
    public void n(wwp reader, string path, ByteBuffer value) {
      if (!reader.kp(path)) return;
      reader.kC(path);
      value.l(reader.InnerXml());
    }
    /// <summary>A transform URI gives its name, a name its URI.</summary>
    public void G(string transform, ByteBuffer result) {
      MapCanonicalizationUri(transform, result);
      if (result.AA(transform)) UnmapCanonicalizationName(transform, result);
    }
  }

  /// <summary>An element of a parsed tree: its name, attributes, child elements and markup.</summary>
  internal sealed class XmlElementNode {
    public readonly string Name;
    public readonly ArrayList Attributes = new ArrayList(), Children = new ArrayList();
    public readonly StringBuilder Text = new StringBuilder(), Inner = new StringBuilder();
    public XmlElementNode(string name) { Name = name; }
    public string k() { return Name; }
  }

  /// <summary>
  /// A parsed XML text read by paths (written from its callers): "/a/b" from the root element, "b[2]" the second b,
  /// "[3]" the third child element. Names match with or without their prefix. Parsing hands on to the framework's
  /// XmlTextReader, namespace checks off.
  /// </summary>
  internal class wwp {
    private XmlElementNode root, current;
    public wwp(object owner, object context) {}

    /// <summary>Namespace checks stay off here; the setting is kept for the callers.</summary>
    public void kw(bool value) {}

    public void OF(string xml) {
      root = current = null;
      XmlTextReader reader = new XmlTextReader(new StringReader(xml)) { Namespaces = false, DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
      Stack open = new Stack();
      try {
        while (reader.Read()) {
          XmlElementNode parent = open.Count > 0 ? (XmlElementNode)open.Peek() : null;
          if (reader.NodeType == XmlNodeType.Element) {
            XmlElementNode node = new XmlElementNode(reader.Name);
            bool empty = reader.IsEmptyElement;
            StringBuilder tag = new StringBuilder("<").Append(reader.Name);
            while (reader.MoveToNextAttribute()) {
              node.Attributes.Add(new string[] { reader.Name, reader.Value });
              tag.Append(' ').Append(reader.Name).Append("=\"").Append(SecurityElementEscape(reader.Value)).Append('"');
            }
            tag.Append(empty ? "/>" : ">");
            foreach (XmlElementNode ancestor in open) ancestor.Inner.Append(tag);
            if (parent == null) root = node; else parent.Children.Add(node);
            if (!empty) open.Push(node);
          }
          else if (reader.NodeType == XmlNodeType.EndElement) {
            open.Pop();
            foreach (XmlElementNode ancestor in open) ancestor.Inner.Append("</").Append(reader.Name).Append('>');
          }
          else if (parent != null && (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)) {
            parent.Text.Append(reader.Value);
            foreach (XmlElementNode ancestor in open) ancestor.Inner.Append(SecurityElementEscape(reader.Value));
          }
        }
      }
      catch (XmlException ex) { throw new EngineException(ex, 303, "Invalid XML: " + ex.Message); }
      current = root;
    }

    public bool kp(string path) { return Find(path) != null; }

    public void kC(string path) {
      XmlElementNode node = Find(path);
      if (node == null) throw new EngineException(303, "XPath not found: " + path);
      current = node;
    }

    public int Ah() { return current == null ? 0 : current.Children.Count; }
    public ArrayList AM() { return current == null ? new ArrayList() : current.Children; }
    public string AB() { return current == null ? "" : current.Text.ToString(); }
    public string InnerXml() { return current == null ? "" : current.Inner.ToString(); }

    /// <summary>The value of an attribute of the current element ("" when absent); names match without case.</summary>
    public string e(string attribute) {
      if (current != null)
        foreach (string[] pair in current.Attributes)
          if (NameMatches(pair[0], attribute)) return pair[1];
      return "";
    }

    private XmlElementNode Find(string path) {
      if (root == null || path == null) return null;
      XmlElementNode node = null;
      foreach (string segment in path.Split('/')) {
        if (segment.Length == 0) continue;
        string name = segment;
        int index = 1;
        int open = segment.IndexOf('[');
        if (open >= 0) {
          name = segment.Substring(0, open);
          if (!int.TryParse(segment.Substring(open + 1).TrimEnd(']'), out index)) return null;
        }
        if (node == null) {
          if (!NameMatches(root.Name, name) || index != 1) return null;
          node = root;
          continue;
        }
        XmlElementNode found = null;
        int seen = 0;
        foreach (XmlElementNode child in node.Children)
          if ((name.Length == 0 || NameMatches(child.Name, name)) && ++seen == index) { found = child; break; }
        if (found == null) return null;
        node = found;
      }
      return node;
    }

    private static bool NameMatches(string qualifiedName, string name) {
      return string.Equals(qualifiedName, name, StringComparison.OrdinalIgnoreCase)
        || qualifiedName.EndsWith(":" + name, StringComparison.OrdinalIgnoreCase);
    }

    private static string SecurityElementEscape(string value) { return System.Security.SecurityElement.Escape(value); }
  }

  /// <summary>The reader of a signature element.</summary>
  internal sealed class XmlBaseWriter : wwp {
    public XmlBaseWriter(object owner, object context) : base(owner, context) {}
  }
}
