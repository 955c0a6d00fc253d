using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace PaymentGateway {
  // The XML reader's members under the names the multi-gateway engine calls them, and its event-driven pass.
  internal partial class XmlResponseReader {
    private bool strict = true, localNames;
    private string currentPath = "/";
    private LineItemList attributes = new LineItemList();

    /// <summary>Clears the document.</summary>
    public void T() { document = null; current = null; currentPath = "/"; }
    public void cc(bool buildDom) { SetBuildDom(buildDom); }
    /// <summary>With false, the text is read as HTML (tags need not be closed or well-formed).</summary>
    public void cO(bool value) { strict = value; }
    /// <summary>Element names are matched without their namespace prefixes.</summary>
    public void ns() { localNames = true; }

    /// <summary>Reads a document: the element events (HandleStartTag, AppendText, HandleEndTag) are raised in order,
    /// and in strict mode the document is kept for the XPath reads.</summary>
    public void h(string text) {
      Reset();
      if (strict) { Parse(text); Walk(document.DocumentElement); }
      else Scan(text ?? "");
    }

    private void Walk(XmlElement e) {
      attributes = new LineItemList();
      foreach (XmlAttribute a in e.Attributes) attributes.Add(new HtmlAttribute(a.Name, a.Value));
      HandleStartTag(e.NamespaceURI, Name(e), e.Name, !e.HasChildNodes);
      foreach (XmlNode n in e.ChildNodes) {
        if (n is XmlElement) Walk((XmlElement)n);
        else if (n is XmlText || n is XmlCDataSection) AppendText(n.Value);
      }
      HandleEndTag(e.NamespaceURI, Name(e), e.Name, !e.HasChildNodes);
    }

    private static readonly Regex Tag = new Regex(@"<!--.*?-->|<(/?)([A-Za-z][\w:.-]*)((?:[^>""']|""[^""]*""|'[^']*')*)>", RegexOptions.Singleline);
    private static readonly Regex Attribute = new Regex(@"([\w:.-]+)\s*(?:=\s*(""[^""]*""|'[^']*'|[^\s>]+))?");

    private void Scan(string html) {
      int at = 0;
      foreach (Match m in Tag.Matches(html)) {
        if (m.Index > at) AppendText(System.Web.HttpUtility.HtmlDecode(html.Substring(at, m.Index - at)));
        at = m.Index + m.Length;
        if (!m.Groups[2].Success) continue;
        string name = m.Groups[2].Value, rest = m.Groups[3].Value;
        bool empty = rest.TrimEnd().EndsWith("/");
        if (m.Groups[1].Value == "/") { HandleEndTag("", name, name, false); continue; }
        attributes = new LineItemList();
        foreach (Match a in Attribute.Matches(rest.TrimEnd('/'))) {
          string v = a.Groups[2].Success ? a.Groups[2].Value : "";
          if (v.Length >= 2 && (v[0] == '"' || v[0] == '\'')) v = v.Substring(1, v.Length - 2);
          attributes.Add(new HtmlAttribute(a.Groups[1].Value, System.Web.HttpUtility.HtmlDecode(v)));
        }
        HandleStartTag("", name, name, empty);
        if (empty) HandleEndTag("", name, name, true);
      }
      if (at < html.Length) AppendText(System.Web.HttpUtility.HtmlDecode(html.Substring(at)));
    }

    /// <summary>The attributes of the element being read (HtmlAttribute items, found by name).</summary>
    public LineItemList F() { return attributes; }

    private string Name(XmlElement e) { return localNames ? e.LocalName.Substring(e.LocalName.IndexOf(':') + 1) : e.Name; }
    private bool NameIs(XmlElement e, string name) { return Name(e) == name; }

    public void cg(string path) { SetXPath(path); currentPath = path; }
    public bool cD(string path) { return HasXPath(path); }
    public string Wm() { return GetElementText(); }
    public string Wi() { return Name(current); }
    public string Wu() { return currentPath; }
    public int Wb() { return GetChildCount(); }
    /// <summary>The child elements of the current element (ResultNode items).</summary>
    public LineItemList z() {
      LineItemList list = new LineItemList();
      foreach (XmlElement e in current.ChildNodes.OfType<XmlElement>()) list.Add(new ResultNode(Name(e), e.InnerText));
      return list;
    }
    /// <summary>An attribute of the current element.</summary>
    public string a(string name) {
      XmlAttribute at = current.Attributes.Cast<XmlAttribute>().FirstOrDefault(x => x.Name == name || (localNames && x.LocalName == name));
      if (at == null) throw new GatewayException(104, "Attribute does not exist: " + name);
      return at.Value;
    }
    public string v(string name) { return a(name); }
    /// <summary>The value of the index-th attribute of the current element.</summary>
    public string K(int index) {
      if (index >= current.Attributes.Count) throw new GatewayException(104, "Attribute does not exist: " + index);
      return current.Attributes[index].Value;
    }
  }

  /// <summary>An attribute of an element: found in lists by its name, C() gives the value.</summary>
  internal sealed class HtmlAttribute {
    private readonly string name, value;
    public HtmlAttribute(string name, string value) { this.name = name; this.value = value; }
    public string C() { return value; }
    public override bool Equals(object other) { return other is string ? name == (string)other : base.Equals(other); }
    public override int GetHashCode() { return name.GetHashCode(); }
  }

  /// <summary>A child element of the XML reader: F() name, o() text.</summary>
  internal sealed partial class ResultNode {
    private readonly string name, text;
    public ResultNode(string name, string text) { this.name = name; this.text = text; }
    public string F() { return name; }
    public string o() { return text; }
  }

  /// <summary>A child element of the JSON navigator: T() name, F() text.</summary>
  internal sealed class XElementNode {
    private readonly string name, text;
    public XElementNode(string name, string text) { this.name = name; this.text = text; }
    public string T() { return name; }
    public string F() { return text; }
  }

  /// <summary>
  /// A parsed JSON document read by paths: "/json" is the top value, "/json/a/b" steps into members by name,
  /// "[n]" takes the n-th member or array item whatever its name, "a[n]" the n-th member named a.
  /// </summary>
  internal sealed partial class JsonNavigator {
    private sealed class Node {
      public string Name = "json", Text = "", Raw = "";
      public bool Container;
      public readonly List<Node> Children = new List<Node>();
    }
    private Node root, current;
    private string currentPath = "/json";
    private bool rawText;

    public JsonNavigator(object owner, object syncRoot) {}

    /// <summary>Clears the document.</summary>
    public void L() { root = current = null; currentPath = "/json"; }
    /// <summary>True when the path exists ("/" when a document is loaded).</summary>
    public bool L(string path) { try { Find(path); return true; } catch (GatewayException) { return false; } }
    public bool aa(string path) { return L(path); }
    // The document is always validated and kept.
    public void C(bool validate) {}
    public void o(bool buildDom) {}
    /// <summary>With true, IR() of an object or array gives its JSON text.</summary>
    public void K(bool value) { rawText = value; }

    public void aI(string json) {
      int at = 0;
      try {
        root = Value(json, ref at, "json");
        Space(json, ref at);
        if (at != json.Length) throw new FormatException("Text after the JSON value.");
      } catch (Exception e) when (!(e is GatewayException)) {
        throw new GatewayException(e, 101, "Invalid JSON: " + e.Message);
      }
      current = root; currentPath = "/json";
    }

    public void aX(string path) { current = Find(path); currentPath = path; }
    public string IR() { return current.Container ? (rawText ? current.Raw : "") : current.Text; }
    public string IB() { return current.Name; }
    public string IC() { return currentPath; }
    public int Im() { return current.Children.Count; }
    public LineItemList Ia() {
      LineItemList list = new LineItemList();
      foreach (Node n in current.Children) list.Add(new XElementNode(n.Name, n.Container ? n.Raw : n.Text));
      return list;
    }

    private Node Find(string path) {
      if (root == null) throw new GatewayException(102, "No JSON document has been parsed.");
      Node node = null;
      foreach (string step in (path ?? "").Split('/')) {
        if (step.Length == 0) continue;
        if (node == null) {
          if (step != "json") throw new GatewayException(103, "Path does not exist: " + path);
          node = root; continue;
        }
        string name = step; int position = 1, open = step.IndexOf('[');
        if (open >= 0 && step.EndsWith("]")) { int.TryParse(step.Substring(open + 1, step.Length - open - 2), out position); name = step.Substring(0, open); }
        node = node.Children.Where(c => name.Length == 0 || c.Name == name).ElementAtOrDefault(position - 1);
        if (node == null) throw new GatewayException(103, "Path does not exist: " + path);
      }
      return node ?? root;
    }

    private static void Space(string s, ref int at) { while (at < s.Length && char.IsWhiteSpace(s[at])) at++; }

    private static Node Value(string s, ref int at, string name) {
      Space(s, ref at);
      if (at >= s.Length) throw new FormatException("Unexpected end of JSON.");
      Node node = new Node { Name = name };
      int start = at;
      char c = s[at];
      if (c == '{' || c == '[') {
        node.Container = true;
        char close = c == '{' ? '}' : ']';
        at++; Space(s, ref at);
        if (s[at] == close) at++;
        else for (;;) {
          string member = name;
          if (close == '}') { Space(s, ref at); member = String(s, ref at); Space(s, ref at); Expect(s, ref at, ':'); }
          node.Children.Add(Value(s, ref at, member));
          Space(s, ref at);
          if (s[at] == ',') { at++; continue; }
          Expect(s, ref at, close); break;
        }
      } else if (c == '"') node.Text = String(s, ref at);
      else {
        while (at < s.Length && "{}[],:".IndexOf(s[at]) < 0 && !char.IsWhiteSpace(s[at])) at++;
        node.Text = s.Substring(start, at - start);
        if (node.Text.Length == 0) throw new FormatException("Unexpected character '" + c + "'.");
        if (node.Text == "null") node.Text = "";
      }
      node.Raw = s.Substring(start, at - start);
      return node;
    }

    private static void Expect(string s, ref int at, char c) {
      if (at >= s.Length || s[at] != c) throw new FormatException("'" + c + "' expected at " + at + ".");
      at++;
    }

    private static string String(string s, ref int at) {
      Expect(s, ref at, '"');
      StringBuilder b = new StringBuilder();
      while (s[at] != '"') {
        char c = s[at++];
        if (c != '\\') { b.Append(c); continue; }
        c = s[at++];
        switch (c) {
          case 'n': b.Append('\n'); break;
          case 'r': b.Append('\r'); break;
          case 't': b.Append('\t'); break;
          case 'b': b.Append('\b'); break;
          case 'f': b.Append('\f'); break;
          case 'u': b.Append((char)int.Parse(s.Substring(at, 4), NumberStyles.HexNumber)); at += 4; break;
          default: b.Append(c); break;
        }
      }
      at++;
      return b.ToString();
    }
  }

  /// <summary>Builds a JSON object: F() opens it, d(name, value, type) adds a member, d() closes it, P() gives the text.
  /// Type 2 writes the value as a string; 0, 3 and 4 write it as it is (an object, array, number or boolean).</summary>
  internal sealed partial class JsonWriter {
    private readonly StringBuilder text = new StringBuilder();
    private readonly Stack<bool> first = new Stack<bool>();
    private bool afterName;

    public JsonWriter(object owner, object syncRoot) {}

    public void F() { Separator(); text.Append('{'); first.Push(true); }
    public void d() { text.Append('}'); if (first.Count > 0) first.Pop(); }
    public void d(string name, string value, int type) {
      Separator();
      text.Append(Quote(name)).Append(':').Append(type == 2 ? Quote(value) : (string.IsNullOrEmpty(value) ? "null" : value));
    }
    public string P() { return text.ToString(); }
    public void q() { text.Clear(); first.Clear(); }

    private void Separator() {
      // The value after a member name (m) takes no separator.
      if (afterName) { afterName = false; return; }
      if (first.Count == 0) return;
      if (first.Peek()) { first.Pop(); first.Push(false); } else text.Append(',');
    }

    internal static string Quote(string value) {
      StringBuilder b = new StringBuilder("\"");
      foreach (char c in value ?? "") {
        switch (c) {
          case '"': b.Append("\\\""); break;
          case '\\': b.Append("\\\\"); break;
          case '\n': b.Append("\\n"); break;
          case '\r': b.Append("\\r"); break;
          case '\t': b.Append("\\t"); break;
          default: if (c < ' ') b.AppendFormat("\\u{0:x4}", (int)c); else b.Append(c); break;
        }
      }
      return b.Append('"').ToString();
    }
  }

  /// <summary>Splits a text on any of the separator characters: B() tells whether a token is left, q() takes the next.</summary>
  internal sealed partial class QueryScanner {
    private string[] tokens = new string[0];
    private bool skipEmpty = true;
    private int index;
    public QueryScanner() {}
    public QueryScanner(string text, string separators, bool returnSeparators) { d(text, separators); }
    public void d(string text, string separators) { tokens = (text ?? "").Split((separators ?? "").ToCharArray()); index = 0; }
    /// <summary>With true (the default), empty tokens are skipped.</summary>
    public void S(bool value) { skipEmpty = value; }
    public bool B() {
      while (skipEmpty && index < tokens.Length && tokens[index].Length == 0) index++;
      return index < tokens.Length;
    }
    public string q() { return B() ? tokens[index++] : ""; }
  }
}
