using System;
using System.Globalization;
using System.Text;

namespace CertificateTools {
  /// <summary>
  /// JSON document reader with a DOM of PathNodes and XPath-style navigation, as the OAuth and
  /// JWK code use it. The document root is the element "json" ("/" selects it); array items are
  /// unnamed ("[1]" is the first). Each node's value field holds its JSON type (0 object, 1 array,
  /// 2 string, 3 number, 4 bool, 5 null) and its path name the scalar text.
  /// </summary>
  internal class HttpClient {
    public const int TypeObject = 0, TypeArray = 1, TypeString = 2, TypeNumber = 3, TypeBool = 4, TypeNull = 5;
    private const int ErrorInvalidJson = 204, ErrorInvalidXPath = 207, ErrorDomNotBuilt = 210;

    private readonly object sink, owner;
    private bool buildDom = true, relaxed;
    private int stringOptions = 1;
    private PathNode document, root;
    public PathNode CurrentNode;
    private string text;
    private int pos, created;

    public HttpClient(object sink, object owner) { this.sink = sink; this.owner = owner; }

    public void Reset() { document = root = CurrentNode = null; }
    public void Clear() { Reset(); }
    public void Dispose() { Reset(); }
    public void SetBuildDom(bool value) { buildDom = value; }
    public bool GetBuildDom() { return buildDom; }
    public void SetRelaxed(bool value) { relaxed = value; }
    // 0: one JSON document; other formats carry several documents in a row (delimited records), so
    // data after the first document is not an error.
    private int inputFormat;
    public void SetInputFormat(int format) { inputFormat = format; }
    /// <summary>Bit 1: string values are stored with their escapes decoded (otherwise as written).</summary>
    public void SetStringProcessingOptions(int options) { stringOptions = options; }
    public void _zPG(int options) { SetStringProcessingOptions(options); }
    public void _gxC(bool value) { SetBuildDom(value); }
    public void _nfE(bool value) { SetRelaxed(value); }
    public void _Tib(string json) { Parse(json); }
    public bool _eXf(string path) { return TryXPath(path); } // the JWK import reads the selected kty next
    public void _uLG(string path) { SetXPath(path); }
    public string _Mxi() { return GetText(); }
    // The OData engine's names: a validating parse is a strict one; the node the selection rests on.
    public void SetValidate(bool value) { SetRelaxed(!value); }
    public void Input(string json) { Parse(json); }
    public bool TrySetXPath(string path) { return TryXPath(path); }
    public string GetNodeText() { return GetText(); }
    public string GetNodeName() { return GetElement(); }
    public int GetNodeType() { return Current().GetValue(); }
    public PathNode currentNode { get { return Current(); } }
    public PathNode selectedNode { get { return Current(); } }
    public Asn1Support.ObjectList _5Q() { return GetChildren(); }
    public int _48() { return Current().GetValue(); }

    // ---- parsing ----
    public void Parse(string json) {
      text = json; pos = 0; created = 0;
      document = new PathNode(null, "", 0);
      root = ParseValue(document, "json");
      SkipSpace();
      if (pos < text.Length && !relaxed && inputFormat == 0) Fail("Unexpected data after the JSON document");
      if (buildDom) { document.AddChild(root); CurrentNode = root; }
      else document = root = CurrentNode = null;
    }

    private void Fail(string message) { throw new NativeException(ErrorInvalidJson, message + " at position " + pos + "."); }
    private void SkipSpace() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }
    private char Peek() { SkipSpace(); if (pos >= text.Length) Fail("Unexpected end of JSON"); return text[pos]; }
    private void Expect(char c) { if (Peek() != c) Fail("'" + c + "' expected"); pos++; }

    private PathNode ParseValue(PathNode parent, string name) {
      PathNode node = new PathNode(parent, name, ++created);
      char c = Peek();
      if (c == '{') {
        pos++; node.SetValueField(TypeObject);
        if (Peek() != '}') {
          do {
            string member = ReadString(true);
            Expect(':');
            node.AddChild(ParseValue(node, member));
          } while (Separator('}'));
        }
        Expect('}');
      } else if (c == '[') {
        pos++; node.SetValueField(TypeArray);
        if (Peek() != ']') {
          do node.AddChild(ParseValue(node, "")); while (Separator(']'));
        }
        Expect(']');
      } else if (c == '"') {
        node.SetValueField(TypeString);
        node.SetPathName(ReadString((stringOptions & 1) != 0));
      } else {
        int start = pos;
        while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || "+-.".IndexOf(text[pos]) >= 0)) pos++;
        string word = text.Substring(start, pos - start);
        double number;
        if (word == "true" || word == "false") node.SetValueField(TypeBool);
        else if (word == "null") node.SetValueField(TypeNull);
        else if (word.Length > 0 && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) node.SetValueField(TypeNumber);
        else { pos = start; Fail("Invalid JSON value"); }
        node.SetPathName(word);
      }
      return node;
    }

    /// <summary>After an item: true on ',' (another item follows), false before the closing bracket.
    /// Relaxed mode lets a trailing comma stand before the bracket.</summary>
    private bool Separator(char close) {
      char c = Peek();
      if (c == close) return false;
      if (c != ',') Fail("',' or '" + close + "' expected");
      pos++;
      if (relaxed && Peek() == close) return false;
      return true;
    }

    private string ReadString(bool decode) {
      Expect('"');
      StringBuilder sb = new StringBuilder();
      while (true) {
        if (pos >= text.Length) Fail("Unterminated string");
        char c = text[pos++];
        if (c == '"') return sb.ToString();
        if (c != '\\') { sb.Append(c); continue; }
        if (pos >= text.Length) Fail("Unterminated string");
        char e = text[pos++];
        if (!decode) { sb.Append('\\').Append(e); continue; }
        switch (e) {
          case 'b': sb.Append('\b'); break;
          case 'f': sb.Append('\f'); break;
          case 'n': sb.Append('\n'); break;
          case 'r': sb.Append('\r'); break;
          case 't': sb.Append('\t'); break;
          case 'u':
            if (pos + 4 > text.Length) Fail("Invalid escape");
            sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            pos += 4; break;
          default: sb.Append(e); break;
        }
      }
    }

    // ---- navigation ----
    private PathNode Current() {
      if (CurrentNode == null) throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the document.");
      return CurrentNode;
    }
    private PathNode Find(string path) {
      if (document == null) return null;
      if (path == "/") return root;
      return path.StartsWith("/") ? document.Select(path.Substring(1)) : Current().Select(path);
    }
    public bool HasXPath(string path) { return Find(path) != null; }
    /// <summary>Selects the path if it exists; false (selection unchanged) if not.</summary>
    public bool TryXPath(string path) {
      if (!HasXPath(path)) return false;
      SetXPath(path);
      return true;
    }
    public void SetXPath(string path) {
      PathNode node = Find(path);
      if (node == null) throw new NativeException(ErrorInvalidXPath, "XPath does not exist: " + path + ".");
      CurrentNode = node;
    }
    public string GetXPath() { return PathOf(Current()); }
    public string GetElement() { return Current().GetName(); }
    public string GetParent() { PathNode p = Current().GetParent(); return p == null || p == document ? "" : PathOf(p); }
    // A node's path from the root element ("/json/a/[2]", array items by their 1-based place); the
    // unnamed document node above the root is not part of it.
    private static string PathOf(PathNode node) {
      if (node.GetParent() == null) return "";
      string segment = node.GetName();
      if (segment.Length == 0) {
        int i = 1;
        for (PathNode p = node.GetPreviousSibling(); p != null; p = p.GetPreviousSibling()) i++;
        segment = "[" + i + "]";
      }
      return PathOf(node.GetParent()) + "/" + segment;
    }
    public int GetChildCount() { return Current().GetChildCount(); }
    public Asn1Support.ObjectList GetChildren() {
      Asn1Support.ObjectList list = new Asn1Support.ObjectList();
      for (PathNode n = Current().GetFirstChild(); n != null; n = n.GetNextSibling()) list.Add(n);
      return list;
    }
    /// <summary>A scalar's text; an object's or array's JSON.</summary>
    public string GetText() {
      PathNode node = Current();
      return node.GetValue() <= TypeArray ? GetSubTree() : node.GetPathName();
    }
    public string GetSubTree() { StringBuilder sb = new StringBuilder(); Write(Current(), sb); return sb.ToString(); }

    private static void Write(PathNode node, StringBuilder sb) {
      int type = node.GetValue();
      if (type == TypeObject || type == TypeArray) {
        sb.Append(type == TypeObject ? '{' : '[');
        for (PathNode n = node.GetFirstChild(); n != null; n = n.GetNextSibling()) {
          if (n != node.GetFirstChild()) sb.Append(',');
          if (type == TypeObject) { Quote(n.GetName(), sb); sb.Append(':'); }
          Write(n, sb);
        }
        sb.Append(type == TypeObject ? '}' : ']');
      } else if (type == TypeString) Quote(node.GetPathName(), sb);
      else sb.Append(node.GetPathName());
    }
    private static void Quote(string s, StringBuilder sb) {
      sb.Append('"');
      foreach (char c in s) {
        if (c == '"' || c == '\\') sb.Append('\\').Append(c);
        else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
        else sb.Append(c);
      }
      sb.Append('"');
    }
  }
}
