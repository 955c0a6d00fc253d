using System.Linq;
using System.Xml;

namespace PaymentGateway {
  /// <summary>
  /// Parsed XML document with a current element chosen by a simple XPath: "/a/b[2]/" steps down by name and
  /// position, "[3]" takes the third child whatever its name, "/" is the root element.
  /// </summary>
  internal partial class XmlResponseReader {
    private XmlDocument document;
    private XmlElement current;

    public XmlResponseReader(object owner, object syncRoot) {}

    // The document is always checked for well-formedness and kept as a DOM.
    public void SetValidate(bool value) {}
    public void SetBuildDom(bool value) {}

    public void Parse(string xml) {
      XmlDocument parsed = new XmlDocument();
      // Names are read without namespaces, so a name such as "_1:code" is an ordinary element name.
      try { parsed.Load(new XmlTextReader(new System.IO.StringReader(xml)) { Namespaces = false }); } catch (XmlException e) { throw new GatewayException(e, 101, "Invalid XML: " + e.Message); }
      document = parsed;
      current = parsed.DocumentElement;
    }

    // The element events of h(); the reader itself does nothing on them.
    public virtual void Reset() {}
    public virtual void HandleStartTag(string namespaceUri, string name, string qualifiedName, bool empty) {}
    public virtual void HandleEndTag(string namespaceUri, string name, string qualifiedName, bool empty) {}
    public virtual void AppendText(string text) {}

    public void SetXPath(string path) { current = Find(path); }
    public bool HasXPath(string path) {
      try { Find(path); return true; } catch (GatewayException) { return false; }
    }
    public int GetChildCount() { return current.ChildNodes.OfType<XmlElement>().Count(); }
    public string GetElementName() { return current.Name; }
    public string GetElementText() { return current.InnerText; }

    private XmlElement Find(string path) {
      if (document == null) throw new GatewayException(102, "No XML document has been parsed.");
      // A path that does not start with "/" is read from the current element; ".." steps up to the parent.
      XmlNode node = path.Length == 0 || path.StartsWith("/") || current == null ? (XmlNode)document : current;
      foreach (string step in path.Split('/')) {
        if (step.Length == 0) continue;
        if (step == "..") { node = node.ParentNode is XmlElement ? node.ParentNode : node; continue; }
        string name = step;
        int position = 1, open = step.IndexOf('[');
        if (open >= 0 && step.EndsWith("]")) {
          int.TryParse(step.Substring(open + 1, step.Length - open - 2), out position);
          name = step.Substring(0, open);
        }
        node = node.ChildNodes.OfType<XmlElement>().Where(e => name.Length == 0 || NameIs(e, name)).ElementAtOrDefault(position - 1);
        if (node == null) throw new GatewayException(103, "XPath does not exist: " + path);
      }
      return node as XmlElement ?? document.DocumentElement;
    }
  }


}
