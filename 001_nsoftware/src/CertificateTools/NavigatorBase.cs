/*
 * Wraps two XmlEngine instances for a transfer component. Document collects outgoing XML through
 * the Write* helpers, while Navigator parses response bodies and is walked by path for the Read*,
 * HasPath and TryCollect* helpers. HandleProperty exposes the navigator's position and contents as
 * string properties and passes any other name to the base class. ReportResponseBody resets and
 * reconfigures Navigator before each parse. The scratch buffer is shared by MatchesPattern,
 * ReadInt and ReadLong, and ResetState3 clears it.
 */
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace CertificateTools {
  using nsoftware.IPWorks;
  using Asn1Support;
  
  internal abstract class NavigatorBase : CryptoTransferBase {
    
    protected internal XmlEngine Document;
    
    protected internal XmlEngine Navigator;
    
    protected internal bool PreserveWhitespace;
    
    private  TextBuffer  scratch = new  TextBuffer ();

    // Initializes a new instance.
    public NavigatorBase(object e, object o) : 
            base(e, o) {
      // Both engines are built from the same two constructor arguments that are also passed to the
      // base class.
      Document = new XmlEngine(e, o);
      Navigator = new XmlEngine(e, o);
      // ResetState3 runs while PreserveWhitespace still holds its default false, so the navigator
      // is configured without whitespace preservation, and the assignment below keeps that value.
      ResetState3();
      PreserveWhitespace = false;
    }

    // initializes all internals.
    protected internal void ResetState3() {
      // The order is fixed: Document is reset for building, then Navigator is reset and configured
      // from the current PreserveWhitespace, then scratch is emptied.
      InitializeDocument();
      ConfigureNavigator();
      scratch.Clear();
    }

    public ObjectList GetChildren() {
      return Navigator.GetChildren();
    }

    public int GetChildCount() {
      return Navigator.GetChildCount();
    }

    public string GetElement() {
      return Navigator.GetElement();
    }

    public string GetParent() {
      return Navigator.GetParent();
    }

    public string GetPath() {
      return Navigator.GetXPath();
    }

    public void MoveToPath(string e) {
      Navigator.SetXPath(e);
    }

    public string GetSubTree() {
      return Navigator.GetSubTree();
    }

    public string GetText() {
      return Navigator.GetText();
    }
    
    public override void Reset() {
      base.Reset();
      ResetState3();
    }
    
    /// <summary>
    /// Read-only properties ignore a set and return an empty string. XPath and
    /// XMLPreserveWhitespace accept a set, and ResetBuilderAndParser resets on either a get or a
    /// set. The child properties are indexed, and an index outside 0..count-1 also yields an empty
    /// string; for example, XChildName[3] with three children gives "".
    /// </summary>
    protected internal override  string HandleProperty(PropertyRequest e) {
      if (e.IsProperty("XChildCount")) {
        if (e.IsGet()) {
          return ""+ this.GetChildCount();
        }
      }
      else if (e.IsProperty("XChildName")) {
        if (e.IsGet()) {
          int  index = e.GetIndex();
          if (((index >= 0) 
              && (index < this.GetChildCount()))) {
            return ((PathNode) (this.GetChildren()[index])).GetName();
          }
        }
      }
      else if (e.IsProperty("XChildXText")) {
        if (e.IsGet()) {
          int  index = e.GetIndex();
          if (((index >= 0) 
              && (index < this.GetChildCount()))) {
            return ((PathNode) (this.GetChildren()[index])).GetPathName();
          }
        }
      }
      else if (e.IsProperty("XElement")) {
        if (e.IsGet()) {
          return this.GetElement();
        }
      }
      else if (e.IsProperty("XParent")) {
        if (e.IsGet()) {
          return this.GetParent();
        }
      }
      else if (e.IsProperty("XPath")) {
        if (e.IsGet()) {
          return this.GetPath();
        }
        this.MoveToPath(e.GetValue());
      }
      else if (e.IsProperty("XSubTree")) {
        if (e.IsGet()) {
          return this.GetSubTree();
        }
      }
      else if (e.IsProperty("XText")) {
        if (e.IsGet()) {
          return this.GetText();
        }
      }
      else if (e.IsProperty("XMLPreserveWhitespace")) {
        if (e.IsGet()) {
          if ((this.PreserveWhitespace == false)) {
            return "False";
          }
          else {
            return "True";
          }
        }
        // A new PreserveWhitespace value reaches the parser only at the next ConfigureNavigator,
        // which runs on the next response body or on ResetBuilderAndParser.
        this.PreserveWhitespace = e.GetBoolValue();
      }
      else if (e.IsProperty("ResetBuilderAndParser")) {
        this.ResetState3();
      }
      else {
        return base.HandleProperty(e);
      }
      return "";
    } // HandleProperty

    protected internal bool MatchesPattern() {
      // The value of GetReturnedContentType goes through the shared scratch buffer before it is
      // matched against XmlContentType, so whatever ReadInt or ReadLong left there is overwritten.
      this.scratch.Set(this.GetReturnedContentType());
      return this.scratch.Matches(XmlContentType);
    }

    protected internal override void ReportResponseBody(TextBuffer e) {
      // Navigator is reset before the length check, so an empty body leaves it in its reset state
      // with nothing parsed.
      this.ConfigureNavigator();
      if ((e.Length() == 0)) {
        return;
      }
      this.Navigator.SetInputText(e.GetString());
      this.Navigator.Parse();
    }

    // resets and initiates document.
    internal void InitializeDocument() {
      this.Document.Reset();
      this.Document.SetBuildDom(true);
    }

    // adds an element to the document.
    internal void WriteAttribute(string e, string o) {
      this.Document.PutElement(e, "", o);
    }

    // adds an element to the document, if it has a value.
    internal void WriteNonEmptyAttribute(string e, string o) {
      // The write is skipped when either the name or the value is null or has a GetLength of zero
      // or less, so null or empty inputs produce no element.
      if (((e == null) 
          || ((this.GetLength(e) <= 0) 
              || ((o == null) 
              || (this.GetLength(o) <= 0))))) {
        return;
      }
      this.WriteAttribute(e, o);
    }

    internal void WriteBoolAttribute(string e, bool o) {
      this.WriteAttribute(e, ((o ? "true" : "false")));
    }

    internal void WriteIntAttribute(string e, int o) {
      this.WriteAttribute(e, ""+ o);
    }

    internal void WriteLongAttribute(string e, long o) {
      this.WriteAttribute(e, ""+ o);
    }

    // resets and initiates an xml parser.
    internal void ConfigureNavigator() {
      this.Navigator.Reset();
      this.Navigator.SetBuildDom(true);
      this.Navigator.SetMode(1);
      this.Navigator.SetPreserveWhitespace(this.PreserveWhitespace);
      this.Navigator.SetValidate(false);
    }

    internal bool ReadBool() {
      // Returns true only when CompareNoCase against "true" returns 0 for the current node text;
      // any other text reads as false.
      return (this.CompareNoCase("true", this.GetText()) == 0);
    }

    internal int ReadInt() {
      this.scratch.Set(this.GetText());
      return this.scratch.ToInt();
    }

    internal long ReadLong() {
      this.scratch.Set(this.GetText());
      return this.scratch.ToLong();
    }

    internal bool IsNullText() {
      return (this.CompareNoCase("null", this.GetText()) == 0);
    }

    internal void MoveToCombinedPath(string e, string o) {
      this.MoveToPath((e + o));
    }

    internal void MoveToIndexedPath(string e, int o) {
      this.MoveToIndexedPathWithSuffix(e, o, "");
    }

    internal void MoveToIndexedPathWithSuffix(string e, int o, string suffix) {
      // Builds the path as e + "/[" + o + "]" + suffix; for example, "/a", 2 and "/b" give
      // "/a/[2]/b".
      this.MoveToPath(((e + ("/[" + (o + ("]" + suffix))))));
    }

    internal bool HasPath(string e) {
      return this.Navigator.HasXPath(e);
    }

    internal bool HasCombinedPath(string e, string o) {
      return this.HasPath((e + o));
    }

    internal bool TryCollectValues(string e, string o, TextBuffer result) {
      // The current path is saved so that, after a successful move, the navigator goes back to
      // where the caller left it.
      string  saved = this.Navigator.GetXPath();
      if ((this.CanMoveToPath(e) == false)) {
        return false;
      }
      result.Set(this.Navigator.GetAttribute(o));
      this.Navigator.SetXPath(saved);
      // Success needs both the node and a non-empty value for attribute o, so an existing but
      // empty attribute gives false.
      return (result.Length() > 0);
    }

    internal bool TryCollectText(string e, TextBuffer o) {
      string  saved = this.Navigator.GetXPath();
      if ((this.CanMoveToPath(e) == false)) {
        return false;
      }
      o.Set(this.Navigator.GetText());
      this.Navigator.SetXPath(saved);
      // Unlike TryCollectValues, this returns true as soon as the node is found, even if its text
      // is empty.
      return true;
    }

    // sets the xml context to the specified node.
    internal bool CanMoveToPath(string e) {
      return this.Navigator.TryMoveToXPath(e);
    }

    internal bool CanMoveToCombinedPath(string e, string o) {
      return this.CanMoveToPath((e + o));
    }

    internal bool CanMoveToIndexedPath(string e, int o, string suffix) {
      return this.CanMoveToPath(((e + ("/[" + (o + ("]" + suffix))))));
    }
  }
}
