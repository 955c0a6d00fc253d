/*
 * Implements a WebDAV client on top of HttpClient2. Each request method first calls PreserveState,
 * then puts its own headers, URL, method and body onto the base class, runs ExecuteMethod, and
 * clears the method and post data again in a finally block. PROPFIND and PROPPATCH bodies are
 * built from the namespaces and properties lists and sent by SendXmlRequest. That method sets
 * parseState so that OnTransfer streams 2xx response text into responseParser, while LOCK parses
 * its own response with a separate XmlParser. Directory-listing callbacks arrive through OnDirList
 * and fill resources, and most transport events are forwarded to the listener when the
 * constructor's first argument implements IWebDavEventListener.
 */
using System;
using System.Text;




namespace CertificateTools
{
  internal class DavClient : HttpClient2 {


    public const int ServerErrorCode = 471;  //server error
    public const int PropertyNotFoundCode = 472;  //no such property
    public const int InvalidIndexCode = 473;
    public const int UnusedCode474 = 474;
    public const int UnusedCode475 = 475;
    public const int MissingLockTokenCode = 476;  //no lock token returned from server
    public const int NoPatchOperationsCode = 477;  //operation requires at least one PropertyOperation to be set
    public const int UnknownResponseCode = 9999;  //unexpected server response
    /// <summary>
    /// Option values passed to base ExecuteMethod: GetFile uses OptionFirst, most other requests
    /// use OptionSecond, and Exists passes 3 directly.
    /// </summary>
    public const int OptionNone = 0;
    public const int OptionFirst = 1;
    public const int OptionSecond = 2;

    protected internal const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
#region WebDAV constants
#pragma warning disable 219
/// <summary>
/// Element names that the body builders join with the prefix from GetDavPrefix, for example "D:" +
/// "propfind".
/// </summary>
const string PropFindElement = "propfind";
const string PropertyUpdateElement = "propertyupdate";
const string PropElement = "prop";
const string LockInfoElement = "lockinfo";
const string LockScopeElement = "lockscope";
const string LockTypeElement = "locktype";
const string OwnerElement = "owner";
const string HrefElement = "href";
const string PropNameElement = "propname";
const string AllPropElement = "allprop";
#pragma warning restore 219
/// <summary>
/// EnsureDavNamespace adds a declaration for this URI when none exists, and GetDavPrefix looks for
/// it to choose the element prefix.
/// </summary>
protected internal const string DavNamespaceUri = "DAV:";
/// <summary>
/// A declaration whose prefix equals this value is treated as the unprefixed default namespace:
/// GetDavPrefix and GetNamespacePrefix skip it, so its elements get no "prefix:" part.
/// </summary>
const string XmlnsPrefix = "xmlns";
/// <summary>
/// Only these scope values and the write lock type get the DAV prefix in BuildLockInfo; any other
/// scope or type text is written unprefixed, exactly as given.
/// </summary>
const string ExclusiveScope = "exclusive";
const string SharedScope = "shared";
const string WriteLockType = "write";
/// <summary>
/// Shared zero/one markers: ValueNone means no depth, no active parsing, or a property kind with no
/// patch operation; ValueFirst means active parsing, a transfer direction, or the depth code for
/// "Depth: 0".
/// </summary>
const int ValueNone = 0;
const int ValueFirst = 1;
#endregion

    /// <summary>
    /// Indexed by DavProperty.GetKind() in BuildPropertyUpdate: kind 1 writes a set block and kind
    /// 2 a remove block, while kind 0 is skipped before indexing.
    /// </summary>
    private static string[] PatchOperations = new string[] { "", "set", "remove" };

    /// <summary>
    /// True only while PropFindSelected is running, because its finally block resets it even when
    /// the request throws.
    /// </summary>
    public bool IsListingResources = false;

    /// <summary>
    /// Depth code read by AppendDepthHeader: 1 becomes "Depth: 0", 2 becomes "Depth: 1", 3 becomes
    /// "Depth: infinity", and any other value sends no Depth header.
    /// </summary>
    private int depth = ValueNone;
    /// <summary>
    /// Set to ValueFirst only for the duration of SendXmlRequest, and OnTransfer feeds
    /// responseParser only while it holds that value.
    /// </summary>
    private int parseState = 0;
    private DavResponseParser responseParser = null;
    /// <summary>
    /// Holds the DOM built by SendRequest from XML responses, which the X* entries in
    /// HandleProperty query.
    /// </summary>
    private XmlParser xmlParser = null;

    /// <summary>
    /// When true, COPY and MOVE requests carry "Overwrite: T"; when false, no Overwrite header is
    /// sent at all.
    /// </summary>
    private bool overwrite = false;
    private IWebDavEventListener listener = null;

    /// <summary>
    /// Extra headers kept here instead of in the base class, because every request rebuilds the
    /// base header text from this field through CreateRequestBuffer.
    /// </summary>
    private string otherHeaders = "";
    /// <summary>
    /// Sent as the COPY/MOVE request body only when it is non-empty.
    /// </summary>
    private string copyBody = "";
    /// <summary>
    /// Sent in an If header by LOCK, COPY and MOVE and in a Lock-Token header by UNLOCK; a
    /// successful Lock replaces it with the server's token and Unlock clears it.
    /// </summary>
    private string lockToken = "";
    private string lockScope = "";
    private string lockType = "write";
    private string lockOwner = "";
    /// <summary>
    /// Stored in header form: "" (no header), "Infinite", or "Second-N"; after Lock it holds
    /// whatever text the server returned.
    /// </summary>
    private string lockTimeout = "";
    /// <summary>
    /// NamespaceDeclaration entries used when writing root elements. SendXmlRequest clears this
    /// list after the caller has built the body, so declarations apply to a single XML request.
    /// </summary>
    protected internal Asn1Support.ObjectList namespaces = new Asn1Support.ObjectList();
    /// <summary>
    /// DavProperty entries used to build PROPFIND and PROPPATCH bodies; SendXmlRequest truncates
    /// the list to zero before the response is read.
    /// </summary>
    private Asn1Support.ObjectList properties = new Asn1Support.ObjectList();
    /// <summary>
    /// LockInfo entries collected by OnDirList, capped by maxResources; only PropFindSelected
    /// clears the list.
    /// </summary>
    private Asn1Support.ObjectList resources = new Asn1Support.ObjectList();
    /// <summary>
    /// Element names for PropFindSelected, filled from the comma-separated QueryPropertyNames
    /// setting.
    /// </summary>
    public StringList PropertyNames = new StringList();
    /// <summary>
    /// -1 stores every directory entry, 0 stores none, and a positive value caps how many entries
    /// OnDirList keeps.
    /// </summary>
    private int maxResources = -1;
    private string dirListContentLength = "";
    protected internal string contentType = "";
    /// <summary>
    /// Serves as the request body for PutFile and PostFile, and GetFile overwrites it with the
    /// response body.
    /// </summary>
    protected internal byte[] contentBytes = ByteConstants._yQc;
    private string user = "";
    private string password = "";

    /// <summary>
    /// The listener is captured before ResetState8 runs, and because ResetState8 clears lockType, a
    /// new instance starts with an empty lock type rather than the field's initial "write".
    /// </summary>
    public DavClient(object e, object o) : base(e, o) {

      if (e is IWebDavEventListener) {
        listener = ((IWebDavEventListener)e);
      }

      ResetState8();
      SetTransferredDataLimit(0);
      responseParser = new DavResponseParser(this, o);
      xmlParser = new XmlParser(e, o);
    }

    //Disposes the object and frees resources.
    public override void Dispose(bool e)
    {
      // responseParser is created in the constructor, so the null check covers only disposal of an
      // instance whose construction did not finish.
      if (responseParser != null) 
      {
        responseParser.Dispose();
      }
      base.Dispose(e);
    }

    /// <summary>
    /// Only the local copy is updated (after _XXj normalizes it); the base class receives the
    /// headers later, when a request method passes CreateRequestBuffer output to
    /// base.SetOtherHeaders.
    /// </summary>
    public override void SetOtherHeaders(String e) 
    {
      otherHeaders = StringUtil._XXj(e);
    }

    /// <summary>
    /// Writes the value straight into the base class's header setting, bypassing the local
    /// otherHeaders field; the next request method overwrites it again.
    /// </summary>
    protected internal void SetUrlDirect(String e)
    {
      base.SetOtherHeaders(e);
    }

    public override String GetOtherHeaders() 
    {
      return otherHeaders;
    }

    public void SetDepth(int e)
    {
      depth = e;
    }

    public int GetDepth() 
    {
      return depth;
    }

    /// <summary>
    /// Example: with depth 2 this appends "Depth: 1\r\n"; with depth 0 or 5 nothing is appended and
    /// the server's default depth applies.
    /// </summary>
    private void AppendDepthHeader(Asn1Support.TextBuffer e)
    {
      switch (depth) 
      {
        default:
          {
            return;
          }
        case ValueFirst:
          {
            e.AppendString("Depth: 0\r\n");
            return;
          }
        case 2:
          {
            e.AppendString("Depth: 1\r\n");
            return;
          }
        case 3:
          {
            e.AppendString("Depth: infinity\r\n");
            return;
          }
      }
    }

    public override String GetUsername()
    {
      return user;
    }

    /// <summary>
    /// Kept locally; PreserveState copies user and password into the base class before every
    /// request.
    /// </summary>
    public override void SetUsername(String e)
    {
      user = StringUtil._RQC(e);
    }

    public override String GetPassword() 
    {
      return password;
    }

    public override void SetPassword(String e)
    {
      password = StringUtil._RQC(e);
    }

    public override String GetContentType3()
    {
      return contentType;
    }

    /// <summary>
    /// The content type is stored under the _lxD lock; GetFile and the other senders later pass
    /// this value to the base class only for the length of one request.
    /// </summary>
    public override void SetContentType3(string e)
    {
      lock(_lxD) 
      {
        contentType = StringUtil._RQC(e);
      }
    }
  
    public byte[] GetContentBytes() 
    {
      return contentBytes;
    }

    public void SetContentBytes(byte[] e) 
    {
      contentBytes = e;
    }

    /// <summary>
    /// Attaching a download stream clears the stored content type; passing null leaves it
    /// unchanged.
    /// </summary>
    public override void SetDownloadStream(Asn1Support.ByteStream e)
    {
      base.SetDownloadStream(e);
      if (e != null) 
      {
        contentType = "";
      }
    }

    /// <summary>
    /// Checks the base field _uFh after the base call, rather than the argument, before clearing
    /// the content type.
    /// </summary>
    public override void SetUploadStream(Asn1Support.ByteStream e) 
    {
      base.SetUploadStream(e);
      if (_uFh != null) 
      {
        contentType = "";
      }
    }

    /// <summary>
    /// A null token is stored as "", and "" means no If or Lock-Token header is sent.
    /// </summary>
    public void SetLockToken(String e)
    {
      lockToken = e != null ? e : "";
    }

    public string GetLockToken()
    {
      return lockToken;
    }

    public void SetLockScope(string e) 
    {
      lockScope = e != null ? e : "";
    }

    public string GetLockScope() 
    {
      return lockScope;
    }

    public void SetLockType(string e)
    {
      lockType = e != null ? e : "";
    }

    public string GetLockType()
    {
      return lockType;
    }

    public void SetLockOwner(String e) 
    {
      lockOwner = e != null ? e : "";
    }

    public string GetLockOwner() 
    {
      return lockOwner;
    }

    /// <summary>
    /// Examples: 0 gives "" (no Timeout header), -1 gives "Infinite", and 300 gives "Second-300".
    /// </summary>
    public void SetLockTimeout(int e)
    {
      lockTimeout = e == 0 ? "" : (e == -1 ? "Infinite" : (new StringBuilder("Second-")).Append(e.ToString()).ToString());
    }

    /// <summary>
    /// Reverses SetLockTimeout without regard to case. For "Second-300" the value and 7, the prefix
    /// length, go to _Oob, the result is parsed as a long and cast to int, giving 300. "Infinite"
    /// gives -1 and anything else gives 0. Text after the prefix that is not numeric makes
    /// long.Parse throw.
    /// </summary>
    public int GetLockTimeoutSeconds()
    {
      if (lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
        return (int)long.Parse(StringUtil._Oob(lockTimeout, 7));
      }
      else {
        return lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite") ? -1 : 0;
      }
    }

    public Asn1Support.ObjectList GetNamespaces() 
    {
      return namespaces;
    }

    public int GetNamespaceCount() 
    {
      return namespaces.Count;
    }

    public void AddNamespace(NamespaceDeclaration e) 
    {
      namespaces.Add(e);
    }

    /// <summary>
    /// Prefixes are matched with case-sensitive Equals.
    /// </summary>
    public void RemoveNamespace(String e)
    {
      for (int o = 0; o < namespaces.Count; o++) 
      {
        if (((NamespaceDeclaration)namespaces[o]).GetPrefix().Equals(e)) 
        {
          namespaces.RemoveAt(o);
        }
      }
    }

    /// <summary>
    /// Adds a default-namespace declaration for "DAV:" only when no declaration for that URI exists
    /// yet, whatever its prefix.
    /// </summary>
    protected internal virtual void EnsureDavNamespace() 
    {
      for (int e = 0; e < namespaces.Count; e++) 
      {
        NamespaceDeclaration o = (NamespaceDeclaration)namespaces[e];
        if (DavNamespaceUri.Equals(o.GetNamespaceUri())) 
        {
          return;
        }
      }
      namespaces.Add(new NamespaceDeclaration(DavNamespaceUri, XmlnsPrefix));
    }

    /// <summary>
    /// Each declaration's ToString() is appended after a space so the result can be placed directly
    /// inside a root start tag. A NativeException stops the loop and returns what has been built so
    /// far.
    /// </summary>
    protected internal String BuildNamespaceDeclarations() 
    {
      Asn1Support.TextBuffer e = new Asn1Support.TextBuffer();
      EnsureDavNamespace();
      try {
        for (int o = 0; o < namespaces.Count; o++) {
          NamespaceDeclaration @as = (NamespaceDeclaration)(namespaces[o]);
          e.AppendString(" " + @as.ToString());
        }
      }
      catch (NativeException ) {
      }
      return e.ToText();
    }

    public DavProperty GetProperty2(int e) 
    {
      // EnsurePropertyAt validates the index and fills a null slot first, so the cast never sees
      // null.
      EnsurePropertyAt(e);
      return (DavProperty)(properties[e]);
    }

    /// <summary>
    /// Throws error 202 for an index outside the list; otherwise a null slot is given a new empty
    /// DavProperty through _jNC, so later reads always get an object.
    /// </summary>
    internal void EnsurePropertyAt(int e)
    {
      if (e < 0 || e >= properties.Count) 
      {
        throw new NativeException(202, "Invalid DAVPropertyIndex.");
      }
      if (properties[e] == null) 
      {
        properties._jNC(new DavProperty(), e);
      }
    }

    internal void ClearProperties()
    {
      properties.Clear();
    }

    public Asn1Support.ObjectList GetProperties()
    {
      return properties;
    }

    public int GetPropertyCount()
    {
      return properties.Count;
    }

    /// <summary>
    /// Shrinks through _Egj or grows with empty properties; for example, resizing from 2 to 5
    /// appends three new DavProperty objects.
    /// </summary>
    internal void ResizeProperties(int e) 
    {
      if (e <= properties.Count) 
      {
        properties._Egj(e);
      }
      else 
      {
        for (int o = properties.Count; o < e; o++) 
        {
          properties.Add(new DavProperty());
        }
      }
    }

    public void AddProperty(DavProperty e)
    {
      properties.Add(e);
    }

    public void RemovePropertyAt(int e)
    {
      properties.RemoveAt(e);
    }

    /// <summary>
    /// Throws 202 when the index is out of range, and fills a null slot with an empty LockInfo
    /// before returning it.
    /// </summary>
    public LockInfo GetResource(int e) 
    {
      EnsureResourceAt(e);
      return (LockInfo)(resources[e]);
    }

    private void EnsureResourceAt(int e)
    {
      if (e < 0 || e >= GetResourceCount()) 
      {
        throw new NativeException(202, "Invalid DAVResourceIndex.");
      }
      if (resources[e] == null) 
      {
        resources._jNC(new LockInfo(), e);
      }
    }

    public Asn1Support.ObjectList GetResources()
    {
      return resources;
    }

    public int GetResourceCount() 
    {
      return resources.Count;
    }

    /// <summary>
    /// Handles configuration settings by name. When _5We() is false the call assigns a value and
    /// returns "", otherwise it returns the current value. The X* names and TransferredDataLimit
    /// that are handled here but produce no value fall through to the final return "", and names
    /// not listed here are passed to the base class.
    /// </summary>
    protected internal override String HandleProperty(PropertyRequest e)
    {
      if (e._iZd("MaxResources")) 
      {
        if (!e._5We()) 
        {
          maxResources = e._oSg();
          return "";
        }
        return maxResources.ToString() ?? "";
      }
      // Validates the index with EnsureResourceAt, so an out-of-range index throws 202, then
      // returns IsShared() of that LockInfo as text.
      if (e._iZd("IsDir") && e._5We()) 
      {
        int o = e._73g();
        EnsureResourceAt(o);
        return ((LockInfo)resources[o]).IsShared().ToString() ?? "";
      }
      if (e._iZd("QueryPropertyNames")) 
      {
        // Assigning replaces the whole list: the value is split on commas by _uvI, so "a:x,b:y"
        // stores two names.
        if (!e._5We()) {
          PropertyNames._A6D();
          string[] by = StringUtil._uvI(e._wic(), ",", true);
          for (int ce = 0; ce < by.Length; ce++) {
            PropertyNames._bxA(by[ce]);
          }
          return "";
        }
        else {
          // Reading joins the names back with commas and no spaces, returning "" when the list is
          // empty.
          StringBuilder dn = new StringBuilder();
          if (PropertyNames._DQB() > 0) {
            dn.Append(PropertyNames._7Ei(0));
            for (int @do = 1; @do < PropertyNames._DQB(); @do++) {
              dn.Append(",");
              dn.Append(PropertyNames._7Ei(@do));
            }
          }
          return dn.ToString();
        }
      }
      if (e._iZd("XChildCount")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetNodeDepth().ToString() ?? "";
        }
      }
      else if (e._iZd("XChildName")) 
      {
        if (e._5We()) 
        {
          // An index outside 0 to GetNodeDepth()-1 returns "" rather than throwing.
          int @if = e._73g();
          return @if >= 0 && @if < xmlParser.GetNodeDepth() ? ((PathNode)(xmlParser.GetChildNodes()[@if])).GetName() : "";
        }
      }
      else if (e._iZd("XChildXText")) 
      {
        if (e._5We()) 
        {
          int @in = e._73g();
          return @in >= 0 && @in < xmlParser.GetNodeDepth() ? ((PathNode)(xmlParser.GetChildNodes()[@in])).GetPathName() : "";
        }
      }
      else if (e._iZd("XElement")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetNodeFullText();
        }
      }
      else if (e._iZd("XParent")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetParentNodeFullText();
        }
      }
      else if (e._iZd("XPath")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetSelectedValue();
        }
        // Assigning XPath validates and selects the path in xmlParser; later reads of XElement,
        // XText and similar entries then refer to that selection.
        xmlParser.ValidateXPath(e._ZKc());
      }
      else if (e._iZd("XSubTree")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetNodeStartText();
        }
      }
      else if (e._iZd("XText")) 
      {
        if (e._5We()) 
        {
          return xmlParser.GetNodeName();
        }
      }
      else if (e._iZd("TransferredDataLimit")) 
      {
        if (e._5We()) 
        {
          return GetTransferredDataLimit().ToString() ?? "";
        }
        SetTransferredDataLimit(e._aBd());
      }
      else
      { 
        // DirListContentLength is read-only here; assigning it falls through to the base class.
        if (e._iZd("DirListContentLength") && e._5We()) {
          return dirListContentLength;
        }
        return base.HandleProperty(e);
      }
      return "";
    }

    /// <summary>
    /// Returns the first index whose local name matches according to _8pC, or -1. Reading through
    /// GetProperty2 also fills any null slots it passes.
    /// </summary>
    public int IndexOfProperty(string e)
    {
      for (int o = 0; o < properties.Count; o++) 
      {
        if (StringUtil._8pC(e, GetProperty2(o).GetLocalName())) 
        {
          return o;
        }
      }
      return -1;
    }

    public int FindEmptyPropertySlot() 
    {
      for (int e = 0; e < properties.Count; e++) 
      {
        if (StringUtil._8pC("", GetProperty2(e).GetLocalName())) 
        {
          return e;
        }
      }
      return -1;
    }

    /// <summary>
    /// Resolution order: an existing property with this name, else the first slot whose name and
    /// culture are both empty, else a new DAV-namespace property with kind ValueNone is appended.
    /// The value is stored with SetCulture, the field that GetPropertyValueByName reads and
    /// BuildPropertyUpdate writes as element text.
    /// </summary>
    public void SetPropertyValue(String e, String o) 
    {
      int @as = IndexOfProperty(e);
      if (@as == -1) 
      {
        for (int by = 0; by < properties.Count; by++) 
        {
          if (StringUtil._8pC("", GetProperty2(by).GetLocalName()) && GetProperty2(by).GetCulture().Equals("")) 
          {
            @as = by;
            break;
          }
        }
      }
      if (@as == -1) 
      {
        properties.Add(new DavProperty(DavNamespaceUri, e, ValueNone, "", o, ""));
      }
      else 
      {
        GetProperty2(@as).SetLocalName(e);
        GetProperty2(@as).SetCulture(o);
      }
    }

    /// <summary>
    /// The first argument is the prefix and the second is the URI, which is the reverse of the
    /// NamespaceDeclaration constructor's order.
    /// </summary>
    public void AddNamespacePrefix(String e, String o) 
    {
      namespaces.Add(new NamespaceDeclaration(o, e));
    }

    /// <summary>
    /// Matches local names exactly and returns the first match's culture field; when no name
    /// matches it throws PropertyNotFoundCode (472).
    /// </summary>
    public string GetPropertyValueByName(string e) 
    {
      for (int o = 0; o < properties.Count; o++) {
        if (GetProperty2(o).GetLocalName().Equals(e)) {
          return GetProperty2(o).GetCulture();
        }
      }
      throw new NativeException(PropertyNotFoundCode, (new StringBuilder("No such property: ")).Append(e).Append(".").ToString());
    }

    public override void Reset()
    {
      ResetState8();
    }

    /// <summary>
    /// Clears request settings, lock fields, properties, namespaces and query names. It leaves
    /// resources, maxResources, user and password unchanged.
    /// </summary>
    protected internal void ResetState8()
    {
      base.ResetRedirect();
      _A1D(60);
      otherHeaders = copyBody = lockToken = lockScope = lockType = lockOwner = lockTimeout = "";
      contentType = "";
      depth = ValueNone;
      overwrite = false;
      properties.Clear();
      namespaces.Clear();
      PropertyNames._A6D();
      dirListContentLength = "";
    }

    public void SetOverwrite(bool e) 
    {
      overwrite = e;
    }

    public bool GetOverwrite() 
    {
      return overwrite;
    }

    /// <summary>
    /// Sends a LOCK request. With no token it sends a lockinfo body and creates a new lock; with a
    /// token it sends only an If header and refreshes that lock. A 200 or 201 reply is parsed with
    /// its own XmlParser, and lock type, scope, owner and timeout are refreshed from the activelock
    /// element, each becoming "" when absent. A missing locktoken throws 476, and any other status
    /// throws 9999.
    /// </summary>
    public void Lock(String e)
    {
      Asn1Support.TextBuffer o = CreateRequestBuffer();
      AppendDepthHeader(o);
      if (lockTimeout.Length > 0) {
        o.AppendString("Timeout: ").AppendString(lockTimeout).AppendString(_rxG);
      }
      if (lockToken.Length > 0) {
        o.AppendString("If: (<").AppendString(lockToken).AppendString(">)\r\n");
      }
      PreserveState();
      base.SetUrl(e);
      SetRequestMethod("LOCK");
      base.SetOtherHeaders(o.ToText());
      if (lockToken.Length == 0) 
      {
        SetPostData(StringUtil._eXH(BuildLockInfo()));
      }
      try {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetRequestMethod("");
        SetPostData(ByteConstants._yQc);
      }
      // The status is checked only after the finally block, so post data and method are already
      // reset when either exception is thrown.
      if (ParseStatusCode(GetStatusLine()).Equals("200") || ParseStatusCode(GetStatusLine()).Equals("201")) {
        XmlParser @as = new XmlParser(null, _lxD);
        @as.WriteElement(TextEncoder._EgB(GetResponseBody()), true);
        if (@as.HasXPathMatch("/prop/lockdiscovery/activelock/locktype/[1]")) {
          @as.ValidateXPath("/prop/lockdiscovery/activelock/locktype/[1]");
          lockType = @as.GetNodeInnerValue();
        }
        else {
          lockType = "";
        }
        if (@as.HasXPathMatch("/prop/lockdiscovery/activelock/lockscope/[1]")) {
          @as.ValidateXPath("/prop/lockdiscovery/activelock/lockscope/[1]");
          lockScope = @as.GetNodeInnerValue();
        }
        else {
          lockScope = "";
        }
        if (@as.HasXPathMatch("/prop/lockdiscovery/activelock/owner/href")) {
          @as.ValidateXPath("/prop/lockdiscovery/activelock/owner/href");
          lockOwner = @as.GetNodeName();
        }
        else {
          lockOwner = "";
        }
        if (@as.HasXPathMatch("/prop/lockdiscovery/activelock/timeout")) {
          @as.ValidateXPath("/prop/lockdiscovery/activelock/timeout");
          lockTimeout = @as.GetNodeName();
        }
        else {
          lockTimeout = "";
        }
        if (@as.HasXPathMatch("/prop/lockdiscovery/activelock/locktoken/href")) {
          @as.ValidateXPath("/prop/lockdiscovery/activelock/locktoken/href");
          lockToken = @as.GetNodeName();
        }
        else {
          throw new NativeException(MissingLockTokenCode, "Server did not return a locktoken value.");
        }
      }
      else {
        throw new NativeException(UnknownResponseCode, (new StringBuilder("Unknown server response: ")).Append(GetStatusLine()).Append(".").ToString());
      }
    }

    /// <summary>
    /// lockToken is cleared only after ExecuteMethod returns; if the request throws, the token is
    /// kept for a retry.
    /// </summary>
    public void Unlock(string e) 
    {
      Asn1Support.TextBuffer o = CreateRequestBuffer();
      if (lockToken.Length > 0) 
      {
        o.AppendString("Lock-Token: <").AppendString(lockToken).AppendString(">\r\n");
      }
      PreserveState();
      base.SetOtherHeaders(o.ToText());
      base.SetUrl(e);
      SetRequestMethod("UNLOCK");
      try 
      {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetRequestMethod("");
      }
      lockToken = "";
    }

    public void MakeCollection(string e) {
      PreserveState();
      base.SetOtherHeaders(CreateRequestBuffer().ToText());
      base.SetUrl(e);
      SetRequestMethod("MKCOL");
      try {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetRequestMethod("");
      }
      // A 207 multistatus reply is treated as failure and reported as ServerErrorCode (471) with
      // the status line.
      if (ParseStatusCode(GetStatusLine()).Equals("207")) {
        throw new NativeException(ServerErrorCode, (new StringBuilder("Server error: ")).Append(GetStatusLine()).ToString());
      }
    }

    /// <summary>
    /// Uses OptionFirst and passes the stored content type to the base class only for this request.
    /// The response body replaces contentBytes.
    /// </summary>
    public void GetFile(string e)
    {
      try {
        PreserveState();
        base.SetContentType3(contentType);
        base.SetOtherHeaders(CreateRequestBuffer().ToText());
        base.SetUrl(e);
        base.ExecuteMethod(OptionFirst);
        contentBytes = GetResponseBody();
      }
      finally {
        base.SetContentType3("");
      }
    }

    /// <summary>
    /// Sends contentBytes through base.Post; the finally block empties the post data even if the
    /// request throws.
    /// </summary>
    public void PutFile(String e) 
    {
      PreserveState();
      SetPostData(contentBytes);
      base.SetOtherHeaders(CreateRequestBuffer().ToText());
      try {
        base.Post(e);
      }
      finally {
        SetPostData(ByteConstants._yQc);
      }
    }

    /// <summary>
    /// Sends contentBytes through base.Put with the stored content type applied through _NvA, and
    /// the finally block clears both again.
    /// </summary>
    public void PostFile(String e)
    {
      try {
        PreserveState();
        _NvA(contentType);
        SetPostData(contentBytes);
        base.SetOtherHeaders(CreateRequestBuffer().ToText());
        base.Put(e);
      }
      finally {
        _NvA("");
        SetPostData(ByteConstants._yQc);
      }
    }

    public void CopyResource(String e, String o) 
    {
      SendCopyOrMove("COPY", e, o);
    }

    public void MoveResource(String e, String o)
    {
      SendCopyOrMove("MOVE", e, o);
    }

    public void DeleteResource(String e)
    {
      PreserveState();
      base.SetOtherHeaders(CreateRequestBuffer().ToText());
      base.SetUrl(e);
      SetRequestMethod("DELETE");
      try {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetRequestMethod("");
      }
      // As with MKCOL, a 207 reply means part of the operation failed and is raised as
      // ServerErrorCode.
      if (ParseStatusCode(GetStatusLine()).Equals("207")) {
        throw new NativeException(ServerErrorCode, (new StringBuilder("Server error: ")).Append(GetStatusLine()).ToString());
      }
    }

    public void PropFindNames(string e) 
    {
      string o = GetDavPrefix();
      // GetDavPrefix runs before BuildNamespaceDeclarations adds the default DAV declaration, so
      // with no user declarations the prefix is "" and the elements stay unprefixed.
      string @as = (((("<?xml version=\"1.0\" encoding=\"utf-8\"?><" + o) + PropFindElement) + BuildNamespaceDeclarations()) + "><") + o + "propname/></" + o + "propfind>";
      SendXmlRequest(e, "PROPFIND", @as);
    }

    public void PropFindAll(String e) 
    {
      SendXmlRequest(e, "PROPFIND", BuildPropFind());
    }

    public void PropPatch(string e) 
    {
      SendXmlRequest(e, "PROPPATCH", BuildPropertyUpdate());
    }

    /// <summary>
    /// Clears resources before sending, so the listing reflects only this request. With no
    /// PropertyNames the body is the empty string; otherwise it is allprop followed by each name as
    /// a bare empty element.
    /// </summary>
    public void PropFindSelected(String e) 
    {
      IsListingResources = true;
      resources.Clear();
      String o = "";
      if (PropertyNames._DQB() > 0) {
        Asn1Support.TextBuffer @as = new Asn1Support.TextBuffer();
        @as.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        string by = GetDavPrefix();
        @as.AppendString("<" + by + PropFindElement + BuildNamespaceDeclarations() + ">").AppendString("<" + by + AllPropElement + "/>");
        for (int ce = 0; ce < PropertyNames._DQB(); ce++) {
          @as.AppendString("<").AppendString(PropertyNames._7Ei(ce)).AppendString("/>");
        }
        @as.AppendString("</" + by + PropFindElement + ">");
        o = @as.ToText();
      }
      try {
        SendXmlRequest(e, "PROPFIND", o);
      }
      finally {
        IsListingResources = false;
      }
    }

    /// <summary>
    /// Sends HEAD with option 3. If the request throws while the status line shows 404, the method
    /// returns false; any other failure is rethrown. On success only 200 gives true, so 204 gives
    /// false.
    /// </summary>
    public bool Exists(String e) 
    {
      PreserveState();
      base.SetOtherHeaders(CreateRequestBuffer().ToText());
      base.SetUrl(e);
      SetRequestMethod("HEAD");
      try {
        base.ExecuteMethod(3);
      }
      catch(NativeException key) {
        if (!StringUtil._jEb(GetStatusLine()) && ParseStatusCode(GetStatusLine()).Equals("404")) {
          return false;
        } else {
          throw key;
        }
      }
      finally {
        SetRequestMethod("");
      }
      return ParseStatusCode(GetStatusLine()).Equals("200");
    }

    /// <summary>
    /// Sends any method with an optional UTF-8 text body. If the reply's content type contains
    /// text/xml or application/xml, its body is loaded into xmlParser as a DOM. An empty body
    /// returns before parsing, but the finally block still resets content type, method and post
    /// data.
    /// </summary>
    public virtual void SendRequest(String e, String o, String @as) 
    {
      try {
        PreserveState();
        SetRequestMethod(e);
        _NvA(contentType);
        base.SetOtherHeaders(CreateRequestBuffer().ToText());
        base.SetUrl(o);
        if (@as.Length > 0) {
          SetPostData(TextEncoder._LSE(@as));
        }
        base.ExecuteMethod(OptionSecond);
        // xmlParser is cleared after every request, so the X* settings never return data left over
        // from an earlier response.
        xmlParser.Clear();
        if (GetReturnedContentType().Contains("text/xml") || GetReturnedContentType().Contains("application/xml")) 
        {
          TextBuffer wsp = new TextBuffer();
          wsp._aQj(TextEncoder._EgB(GetResponseBody()));
          if (wsp._jEh() == 0) 
          {
            return;
          }
          xmlParser.SetBuildDom(true);
          xmlParser.Write(wsp._qsj());
        }
      }
      finally {
        _NvA("");
        SetRequestMethod("");
        SetPostData(ByteConstants._yQc);
      }
    }

    /// <summary>
    /// Starts from the user's extra headers each time. When a proxy host is set, "Cache-Control:
    /// no-cache" is added so the proxy does not answer from cache.
    /// </summary>
    protected internal Asn1Support.TextBuffer CreateRequestBuffer()
    {
      Asn1Support.TextBuffer e = new Asn1Support.TextBuffer(otherHeaders);
      if (GetProxySettings().GetHost().Length > 0) 
      {
        e.AppendString("Cache-Control: no-cache\r\n");
      }
      return e;
    }

    /// <summary>
    /// Builds headers in this order: Destination (URL-encoded through _dZA when GetEncodeUrl is
    /// on), Depth, Overwrite, If. copyBody is set as post data before PreserveState and the URL are
    /// applied. A 207 reply throws ServerErrorCode.
    /// </summary>
    private void SendCopyOrMove(String e, String o, String @as)
    {
      Asn1Support.TextBuffer by = CreateRequestBuffer();
      by.AppendString((new StringBuilder("Destination: ")).Append((GetEncodeUrl() ?  StringUtil._dZA(@as) : @as)).Append(_rxG).ToString());
      AppendDepthHeader(by);
      if (overwrite) 
      {
        by.AppendString((new StringBuilder("Overwrite: ")).Append("T").Append(_rxG).ToString());
      }
      if (lockToken.Length > 0) 
      {
        by.AppendString("If: (<").AppendString(lockToken).AppendString(">)\r\n");
      }
      if (copyBody.Length > 0) 
      {
        SetPostData(StringUtil._eXH(copyBody));
      }
      PreserveState();
      SetRequestMethod(e);
      base.SetUrl(o);
      base.SetOtherHeaders(by.ToText());
      try {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetRequestMethod("");
      }
      if (ParseStatusCode(GetStatusLine()).Equals("207")) {
        throw new NativeException(ServerErrorCode, (new StringBuilder("Server error: ")).Append(GetStatusLine()).ToString());
      }
    }

    /// <summary>
    /// Example with prefix "D:" and scope "exclusive":
    /// &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;. Scope and type elements are
    /// omitted when empty, but the owner/href element is always written, even with an empty owner.
    /// </summary>
    private String BuildLockInfo()
    {
      Asn1Support.TextBuffer e = new Asn1Support.TextBuffer();
      string o = GetDavPrefix();
      e.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>").AppendString("<" + o + LockInfoElement + BuildNamespaceDeclarations() + ">");
      if (lockScope.Length > 0) {
        string @as = lockScope;
        if (@as.Equals(ExclusiveScope) || @as.Equals(SharedScope)) {
          @as = o + @as;
        }
        e.AppendString("<" + o + LockScopeElement + ">").AppendString("<").AppendString(@as).AppendString("/>").AppendString("</" + o + LockScopeElement + ">");
      }
      if (lockType.Length > 0) {
        string by = lockType;
        if (by.Equals(WriteLockType)) {
          by = o + by;
        }
        e.AppendString("<" + o + LockTypeElement + ">").AppendString("<").AppendString(by).AppendString("/>").AppendString("</" + o + LockTypeElement + ">");
      }
      e.AppendString("<" + o + OwnerElement + ">").AppendString("<" + o + HrefElement + ">").AppendString(lockOwner).AppendString("</" + o + HrefElement + ">").AppendString("</" + o + OwnerElement + ">");
      e.AppendString("</" + o + LockInfoElement + ">");
      return e.ToText();
    }

    /// <summary>
    /// Returns "prefix:" for a DAV declaration with a real prefix, or "" when there is only a
    /// default declaration or none. The loop does not stop early, so the last matching declaration
    /// wins.
    /// </summary>
    protected internal virtual String GetDavPrefix() 
    {
      String e = "";
      for (int o = 0; o < namespaces.Count; o++) {
        NamespaceDeclaration @as = (NamespaceDeclaration)namespaces[o];
        if (@as.GetNamespaceUri().Equals(DavNamespaceUri) && @as.GetPrefix().Length > 0 && !@as.GetPrefix().Equals(XmlnsPrefix)) {
          e = (((NamespaceDeclaration)namespaces[o]).GetPrefix() + ":");
        }
      }
      return e;
    }

    /// <summary>
    /// With no properties the body asks for allprop. Otherwise each property is written inside prop
    /// as an empty element, prefixed through GetNamespacePrefix when it has a namespace URI or with
    /// the DAV prefix when it has none.
    /// </summary>
    private String BuildPropFind() 
    {
      Asn1Support.TextBuffer e = new Asn1Support.TextBuffer();
      e.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      String o = GetDavPrefix();
      e.AppendString("<" + o + PropFindElement + BuildNamespaceDeclarations() + ">");
      if (properties.Count == 0) {
        e.AppendString("<" + o + AllPropElement + "/>");
      }
      else {
        e.AppendString("<" + o + PropElement + ">");
        for (int @as = 0; @as < properties.Count; @as++) {
          DavProperty by = GetProperty2(@as);
          e.AppendString("<").AppendString(by.GetNamespaceUri().Length > 0 ? (new StringBuilder(GetNamespacePrefix(by.GetNamespaceUri()))).Append(by.GetLocalName()).Append("/>").ToString() : ((new StringBuilder(o)).Append(by.GetLocalName()) as StringBuilder + "/>"));
        }
        e.AppendString("</" + o + PropElement + ">");
      }
      e.AppendString("</" + o + PropFindElement + ">");
      return e.ToText();
    }

    /// <summary>
    /// Returns the first non-default prefix declared for the URI, with ":" added, or "" when none
    /// is declared. A property in an undeclared namespace therefore goes out unprefixed.
    /// </summary>
    private String GetNamespacePrefix(string e) 
    {
      for (int o = 0; o < namespaces.Count; o++) 
      {
        NamespaceDeclaration @as = (NamespaceDeclaration)namespaces[o];
        if (@as.GetNamespaceUri().Equals(e) && !@as.GetPrefix().Equals(XmlnsPrefix)) 
        {
          return (new StringBuilder(@as.GetPrefix())).Append(":").ToString();
        }
      }
      return "";
    }

    /// <summary>
    /// Each property with a nonzero kind gets its own set or remove block. Example with prefix
    /// "D:", kind 1, name "displayname" and value "x":
    /// &lt;D:set&gt;&lt;D:prop&gt;&lt;D:displayname&gt;x&lt;/D:displayname&gt;&lt;/D:prop&gt;&lt;/D:set&gt;.
    /// An empty value produces a self-closing element, and if no property has an operation it
    /// throws 477.
    /// </summary>
    private String BuildPropertyUpdate() 
    {
      Asn1Support.TextBuffer e = new Asn1Support.TextBuffer();
      string o = GetDavPrefix();
      e.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      e.AppendString("<" + o + PropertyUpdateElement + BuildNamespaceDeclarations() + ">");
      bool @as = false;
      for (int ce = 0; ce < properties.Count; ce++) 
      {
        int dn = GetProperty2(ce).GetKind();
        if (dn != ValueNone) 
        {
          @as = true;
          DavProperty @do = GetProperty2(ce);
          e.AppendString("<" + o + PatchOperations[dn] + ">").AppendString("<" + o + PropElement + ">").AppendString("<").AppendString(@do.GetNamespaceUri().Length > 0 ? GetNamespacePrefix(@do.GetNamespaceUri()) : o).AppendString(@do.GetLocalName());
          if (@do.GetCulture().Length > 0) {
            e.AppendString((new StringBuilder(">")).Append(@do.GetCulture()).Append("</").ToString()).AppendString(@do.GetNamespaceUri().Length > 0 ? GetNamespacePrefix(@do.GetNamespaceUri()) : o).AppendString(@do.GetLocalName() + ">");
          }
          else {
            e.AppendString("/>");
          }
          e.AppendString("</" + o + PropElement + ">").AppendString("</" + o + PatchOperations[dn] + ">");
        }
      }
      if (@as) {
        e.AppendString("</" + o + PropertyUpdateElement + ">");
        return e.ToText();
      }
      else {
        throw new NativeException(NoPatchOperationsCode, "PatchProperties cannot be performed when no property operations are specified.");
      }
    }

    /// <summary>
    /// The body arrives already built, so clearing properties and namespaces here cannot change it;
    /// they are emptied so that only the response fills them. parseState is raised before
    /// ExecuteMethod so OnTransfer parses the reply, and it is lowered in finally.
    /// </summary>
    protected internal void SendXmlRequest(String e, String o, String @as)
    {
      PreserveState();
      Asn1Support.TextBuffer by = CreateRequestBuffer();
      AppendDepthHeader(by);
      base.SetOtherHeaders(by.ToText());
      SetContentType("text/xml; charset=\"utf-8\"");
      SetRequestMethod(o);
      base.SetUrl(e);
      SetPostData(StringUtil._sWE(@as));
      parseState = ValueFirst;
      properties._Egj(ValueNone);
      namespaces.Clear();
      responseParser.ResetParser();
      try {
        base.ExecuteMethod(OptionSecond);
      }
      finally {
        SetPostData(ByteConstants._yQc);
        SetRequestMethod("");
        parseState = ValueNone;
      }
    }

    /// <summary>
    /// Saves authorization, proxy, port, scheme, host, range and cookies, calls base.ResetRedirect,
    /// and then restores them so they survive the call. Cookies are copied into a new list before
    /// the reset. Credentials come from the local user and password fields.
    /// </summary>
    protected internal void PreserveState()
    {
      ProxyConfiguration proxy = null;
      String authorization = GetAuthorizationString();
      try {
        // If cloning the proxy settings throws, proxy stays null and the proxy settings are not
        // restored afterwards.
        proxy = (ProxyConfiguration) GetProxySettings().Clone();
      }
      catch (System.Exception) 
      {
      }
      int port = GetPort();
      string scheme = GetScheme();
      string host = GetHost();
      string range = base.GetRange();
      Asn1Support.ObjectList cookies = new Asn1Support.ObjectList();
      cookies.AddRange(GetCookies());
      base.ResetRedirect();
      SetAuthorizationString(authorization);
      base.SetUsername(user);
      base.SetPassword(password);
      SetPort(port);
      SetScheme(scheme);
      SetHost(host);
      base.SetRange(range);
      SetCookies(cookies);
      if (proxy != null) 
      {
        SetProxySettings(proxy);
      }
    }

    private void ParseResponseText(string e)
    {
      responseParser.WriteText(e);
    }

    /// <summary>
    /// Every transfer is forwarded to the listener. Response text is parsed only when the direction
    /// is ValueFirst, an XML request is active, and the status is 2xx: 207 qualifies, 404 does not.
    /// Parser errors are passed to _iQC, and a NativeException from status parsing is ignored.
    /// </summary>
    public override void OnTransfer(int e, long o, byte[] @as)
    {
      if (listener != null)
      {
        listener.FireTransfer(e, o, _Aw[e]._LJB(o), @as);
      }
      try 
      {
        if (e == ValueFirst && parseState == ValueFirst && ParseStatusCode(GetStatusLine()).StartsWith("2", StringComparison.Ordinal)) 
        {
          try 
          {
            string by = StringUtil._JMG(@as);
            ParseResponseText(by);
          }
          catch (NativeException ce) 
          {
            _iQC(ce);
          }
        }
      }
      catch(NativeException ) 
      {
      }
    }

    public override void OnConnectionStatus(string e, int o, string @as, string by) 
    {
      if (listener != null) 
      {
        listener.FireConnectionStatus(e, o, @as);
      }
    }

    public override void OnConnected(int e, string o) 
    {
      if (listener != null) 
      {
        listener.FireConnected(e, o);
      }
    }

    public override void OnDisconnected(int e, string o)
    {
      // The base handler runs before the listener is notified.
      base.OnDisconnected(e, o);
      if (listener != null) 
      {
        listener.FireDisconnected(e, o);
      }
    }

    public override void FireHeader(String e, String o) 
    {
      // Headers reach the listener only while _BvD is null; FireSetCookie uses the same check.
      if (listener != null && _BvD == null) 
      {
        listener.FireHeader(e, o);
      }
    }

    public override void FireRedirect(String e, bool[] o) 
    {
      if (listener != null) 
      {
        listener.FireRedirect(e, o);
      }
    }

    public override void FireStatus(string e, int o, string @as) 
    {
      if (listener != null) 
      {
        listener.FireStatus(e, o, @as);
      }
    }

    public override void OnLog(int e, string o, string @as) 
    {
      if (listener != null) 
      {
        listener.FireLog(e, o, @as);
      }
    }

    public override void OnStartTransfer(int e) 
    {
      if (listener != null) 
      {
        listener.FireStartTransfer(e);
      }
    }

    public override void OnEndTransfer(int e) 
    {
      if (listener != null) 
      {
        listener.FireEndTransfer(e);
      }
    }

    public override void OnError9(int e, string o) 
    {
      if (listener != null) 
      {
        listener.FireError(e, o);
      }
    }

    public override void FireSetCookie(string e, string o, string @as, string by, string ce, bool dn)
    {
      if (listener != null && _BvD == null) 
      {
        listener.FireSetCookie(e, o, @as, by, ce, dn);
      }
    }

    public void OnResourceProperties(String e, String o) 
    {
      if (listener != null) 
      {
        listener.FireResourceProperties(e, o);
      }
    }

    /// <summary>
    /// Example with maxResources 2: the third entry is not stored, but dirListContentLength is
    /// still updated and the listener still fires. With maxResources 0, no entries are stored.
    /// </summary>
    public virtual void OnDirList(String e, String o, String @as, long by, String ce, String dn, bool @do)
    {
      if (maxResources == -1 || (maxResources > 0 && resources.Count < maxResources)) 
      {
        LockInfo @for = new LockInfo(e, o, @as, by, ce, dn, @do);
        resources.Add(@for);
      }
      dirListContentLength = by.ToString() ?? "";
      if (listener != null) 
      {
        listener.FireDirList(e, o, @as, by, ce, dn);
      }
    }
  }
}
