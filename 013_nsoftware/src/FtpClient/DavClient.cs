/*
 * Implements a WebDAV client on top of HttpEngine. It sends LOCK, UNLOCK, MKCOL, COPY, MOVE,
 * DELETE, PROPFIND and PROPPATCH requests as well as plain GET, PUT and POST, and builds the XML
 * bodies from a namespace list and a property list. Each request method first calls PreserveState,
 * which resets the engine but keeps credentials, cookies and proxy settings. While a property
 * request runs, OnTransferData streams the response into DavMultiStatusParser. The parser walks
 * multistatus, response, propstat and prop with a state counter. It writes the results back into
 * the client's property, resource and namespace lists and fires the owner's events. IsQuerying
 * switches the parser between directory-listing mode and raw-property mode.
 */
using System;
namespace FtpClient {
internal sealed class DavClient : HttpEngine {
 /// <summary>
 /// Extra request header lines, stored normalized. CreateRequestBuffer uses them as the start of
 /// every request's headers.
 /// </summary>
 private string requestHead   = "";
 private string copyMoveBody  = "";
 private string lockToken     = "";
 private string lockScope     = "";
 private string lockType      = "write";
 private string lockOwner     = "";
 /// <summary>
 /// Holds a Timeout header value: "Second-N", "Infinite" or empty. It is set by SetTimeout and
 /// replaced by the server's own timeout text after a successful LOCK.
 /// </summary>
 private string lockTimeout   = "";
    /// <summary>
    /// True only while PropFindAll runs. The parser reads it to choose between building DavResource
    /// entries and capturing raw property XML.
    /// </summary>
    public bool IsQuerying = false;
    /// <summary>
    /// 0 sends no Depth header, 1 sends "0", 2 sends "1" and 3 sends "infinity". Any other value
    /// also sends no header.
    /// </summary>
    private int depth = 0;
    /// <summary>
    /// Set to 1 only for the duration of SendPropRequest. OnTransferData hands incoming data to the
    /// parser only while it is 1.
    /// </summary>
    private int parseMode = 0;
    private DavMultiStatusParser parser = null;
    /// <summary>
    /// Despite its name, every entry is cast to XmlNamespace. The list supplies the xmlns
    /// attributes of outgoing bodies, and after a property request it holds the namespaces the
    /// response declared.
    /// </summary>
    protected internal DirEntryList2 RequestHeaders = new DirEntryList2();
    /// <summary>
    /// Properties sent in PROPFIND/PROPPATCH bodies. The same list is emptied and refilled by the
    /// parser from each response.
    /// </summary>
    private DirEntryList2 davProperties = new DirEntryList2();
    private DirEntryList2 davResources = new DirEntryList2();
    public QueryPropertyList QueryProperties = new QueryPropertyList();
    /// <summary>
    /// -1 means no limit, 0 stores no resources and a positive value caps the resource list length
    /// in OnDirList.
    /// </summary>
    private int maxResources = -1;
    /// <summary>
    /// When true, SendCopyOrMove adds "Overwrite: T". In this class it is otherwise only cleared by
    /// ResetState.
    /// </summary>
    private bool overwrite = false;

    // Class Constructor

    public DavClient(object owner, object syncObject) : base(owner,syncObject) {
      // Only an owner that implements IProtocolComponent receives events. Otherwise events stays
      // null and every On* callback does nothing, including the response parsing in
      // OnTransferData.
      if (owner is IProtocolComponent) {
        events = (IProtocolComponent)owner;
      }
      // Any EngineException2 from the initial reset is swallowed so construction still completes.
      try {
        this.Reset();
      }
      catch (EngineException2) {
      }
      SetStartByte(0L);
      // The parser keeps a back reference to this client and writes its results into the client's
      // lists.
      parser = new DavMultiStatusParser(this, syncObject);
    }

    public override void Dispose(bool disposing) {
      // The parser is owned by this client and is disposed with it.
      if (parser!=null) {
        parser.Dispose();
      }
      base.Dispose(disposing);
    }
    public override void SetRequestHead(string value) {
      requestHead = ByteArrayHelper.NormalizeHeaders(value);
    }
    public override string GetRequestHead() {
      return requestHead;
    }

    public void SetDepth(int value) {
      depth = value;
    }
    public int GetDepth() {
      return depth;
    }
    private void AppendDepthHeader(HeaderBuilder headers) {
      // For example, SetDepth(3) produces "Depth: infinity". Depth 0 leaves the header out, so the
      // server applies its own default.
      switch (depth) {
      case 1: headers.Append("Depth: 0\r\n");       break;
      case 2: headers.Append("Depth: 1\r\n");       break;
      case 3: headers.Append("Depth: infinity\r\n");break;
      }
    }

 private string userName = "";
 public override string GetUserName() {
   return userName;
 }

 public override void SetUserName(string value) {
   // Kept here rather than only in the base engine because PreserveState resets the engine and
   // then re-applies these values.
   userName = ByteArrayHelper.NullToEmpty(value);
 }

 private string password = "";
 public override string GetPassword() {
   return password;
 }

 public override void SetPassword(string value) {
   password = ByteArrayHelper.NullToEmpty(value);
 }

    protected internal string RequestBody = "";
    public override string GetBody() {
      return RequestBody;
    }

    public override void SetBody(string value) {
      // The body is written under syncRoot. GetResource and PostResource read it when they send.
      lock(syncRoot){
        RequestBody = ByteArrayHelper.NullToEmpty(value);
      }
    }

    public override void SetRequestInfo(MessageStream stream) {
      base.SetRequestInfo(stream);
      // Attaching a non-null stream discards any string body set earlier.
      if (stream != null)
        this.RequestBody = "";
    }


    public override void ClearRequestInfo(MessageStream stream) {
      base.ClearRequestInfo(stream);
      // Checks the engine's uploadStream after the base call rather than the argument. The string
      // body is cleared only if an upload stream is still set.
      if (this.uploadStream != null)
        this.RequestBody = "";
    }

    private IProtocolComponent events = null;

    public void SetLockToken(string value) {
      // Null is stored as empty so the Length checks in LockResource, UnlockResource and
      // SendCopyOrMove never meet null.
      lockToken= value!=null ? value : "";
 }

 public string GetLockToken() {
   return lockToken;
 }

 public void SetLockScope(string value) {
   lockScope= value!=null ? value : "";
 }

 public string GetLockScope() {
   return lockScope;
 }

 public void SetLockType(string value) {
   lockType= value!=null ? value : "";
 }

 public string GetLockType() {
   return lockType;
 }

 public void SetLockOwner(string value) {
   lockOwner= value!=null ? value : "";
 }

 public string GetLockOwner() {
   return lockOwner;
 }

 public void SetTimeout(int seconds) {
   // 0 gives "" (no Timeout header), -1 gives "Infinite", and 600 gives "Second-600".
   lockTimeout= seconds==0 ? "" : seconds==-1 ? "Infinite" : "Second-" + seconds.ToString();
 }

 public int GetTimeout() {
    // Reverses SetTimeout case-insensitively: "Second-600" gives 600, "Infinite" gives -1, and
    // anything else, including "", gives 0. A non-numeric suffix makes long.Parse throw.
    if (lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("second-", StringComparison.Ordinal)) {
      return (int)long.Parse(lockTimeout.Substring("second-".Length));
    }
    else if (lockTimeout.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("infinite")) {
      return -1;
    }
    return 0;
 }
  

    // Public Implementations.
    public DirEntryList2 GetRequestHeaders() {
      return RequestHeaders;
    }
    protected internal void AddDavNamespace() {
      // Returns early if any entry already has the URI "DAV:". Otherwise it adds DAV: with the
      // prefix "xmlns", which GetDavPrefix and GetNamespacePrefix skip, so element names stay
      // unprefixed.
      for (int i = 0; i < RequestHeaders.Count; i++) {
        XmlNamespace ns = (XmlNamespace)RequestHeaders[i];
        if ("DAV:".Equals(ns.GetUri())) {
          return;
        }
      }
      RequestHeaders.Add(new XmlNamespace("DAV:", "xmlns"));
    }
    protected internal string BuildNamespaceAttributes() {
      // Produces the attribute text for a body's root start tag, with a leading space before each
      // entry's ToString. It adds DAV: first so every body declares it. An EngineException2 stops
      // the loop, but the text built so far is still returned.
      HeaderBuilder result = new HeaderBuilder();
      this.AddDavNamespace();
      try {
        for (int i = 0; i < RequestHeaders.Count; i++) {
          XmlNamespace ns = (XmlNamespace)RequestHeaders[i];
          result.Append(" " + ns.ToString());
        }
      }
      catch (EngineException2) {
      }
      return result.GetString();
    }

    public DavProperty GetDavProperty(int index) {
      // Throws error 202 for an index outside the list. A null slot is filled lazily with an empty
      // DavProperty, so callers never receive null.
      EnsureDavProperty(index);
      return(DavProperty)this.davProperties[index];
    }
    internal void EnsureDavProperty(int index)
    {
      if (index < 0 || !(index < this.davProperties.Count))
        throw new EngineException2(202, "Invalid DAVPropertyIndex.");
      if (this.davProperties[index] == null)
        this.davProperties.SetAt(new DavProperty(), index);
    }
    internal void ClearDavProperties() {
      this.davProperties.Clear();
    }
    public DirEntryList2 GetDavProperties() {
      return this.davProperties;
    }
    public int GetDavPropertyCount() {
      return this.davProperties.Count;
    }
    internal void SetDavPropertyCount(int count)
    {
      // Shrinking truncates through SetSize. Growing appends empty DavProperty objects; for
      // example, Count 3 with count 5 appends two.
      if (count <= this.davProperties.Count) { this.davProperties.SetSize(count); return; }
      for (int i = this.davProperties.Count; i < count; i++)
        this.davProperties.Add(new DavProperty());
    }
    private void EnsureDavResource(int index) {
      // Same rules as EnsureDavProperty: error 202 when out of range, and a lazy fill for null
      // slots.
      if (index < 0 || !(index < this.GetDavResourceCount()))
        throw new EngineException2(202, "Invalid DAVResourceIndex.");

      if (davResources[index] == null)
        davResources.SetAt(new DavResource(), index);
    }
    public DirEntryList2 GetDavResources() {
      return davResources;
    }
    public int GetDavResourceCount() {
      return davResources.Count;
    }

    protected internal override string GetServerProperty(SettingAccessor setting) {
      // Handles three settings here (MaxResources, IsDir and QueryPropertyNames) and passes every
      // other setting to the base. Setters return "".
      if (setting.IsName("MaxResources")) {
        if (!setting.IsGetter()) {
          maxResources = setting.GetIntValue();
          return "";
        }
        return maxResources.ToString();
      }
      else if (setting.IsName("IsDir") && setting.IsGetter()) {
        // IsDir is read-only and indexed. An invalid index throws 202 from EnsureDavResource.
        int index = setting.GetIndex();
        this.EnsureDavResource(index);
        return((DavResource)davResources[index]).GetIsDir().ToString();
      }
      else if (setting.IsName("QueryPropertyNames")) {
        if (!setting.IsGetter()) {
          // The setter replaces the whole list. For example, "a,b" yields two names, and the
          // getter joins them back as "a,b".
          QueryProperties.Clear();
          string[] names = ByteArrayHelper.Split(setting.GetValue(), ",", true);
          for (int i = 0; i < names.Length; i++) {
            QueryProperties.Add(names[i]);
          }
          return "";
        }
        else {
          System.Text.StringBuilder result = new System.Text.StringBuilder();
          if (QueryProperties.GetCount() > 0) {
            result.Append(QueryProperties.Get(0));
            for (int i = 1; i < QueryProperties.GetCount(); i++) {
              result.Append(",");
              result.Append(QueryProperties.Get(i));
            }
          }
          return result.ToString();
        }
      }
      return base.GetServerProperty(setting);
    }

    public int FindDavPropertyIndex(string name) {
      // Case-insensitive name match that returns the first hit or -1.
      for (int i = 0; i < this.davProperties.Count; i++) {
        if (ByteArrayHelper.EqualsIgnoreCase(name, GetDavProperty(i).GetName()))
          return i;
      }
      return-1;
    }
    public int FindEmptyPropertyIndex() {
      for (int i = 0; i < this.davProperties.Count; i++) {
        if (ByteArrayHelper.EqualsIgnoreCase("", GetDavProperty(i).GetName()))
          return i;
      }
      return-1;
    }

    public void SetDavProperty(string name, string value) {
      // Updates the first property with this name (case-insensitive). Failing that, it reuses the
      // first slot whose name and value are both empty; a reused slot keeps its namespace and
      // other fields. Only when neither exists does it append a new property in the DAV:
      // namespace.
      int index = this.FindDavPropertyIndex(name);

      if (index == -1) {
        for (int slot = 0; slot < this.davProperties.Count; slot++) {
          if(ByteArrayHelper.EqualsIgnoreCase("", GetDavProperty(slot).GetName()) && GetDavProperty(slot).GetValue().Equals("")) // check for available slots
          {
            index = slot;
            break;
          }
        }
      }
      if (index == -1) {
        this.davProperties.Add(new DavProperty("DAV:", name, 0, "", value, ""));
        return;
      }
      GetDavProperty(index).SetName(name);
      GetDavProperty(index).SetValue(value);
    }

    public void AddRequestHeader(string prefix, string uri) {
      // Appends without checking for duplicates. SendPropRequest clears this list after the body
      // is built, so added namespaces last only until the next XML request.
      RequestHeaders.Add(new XmlNamespace(uri, prefix));
    }

    public string GetDavPropertyValue(string name) {
      for (int i = 0; i < this.davProperties.Count; i++) {
        // Unlike FindDavPropertyIndex, this match is case-sensitive. A missing name throws 472.
        if (GetDavProperty(i).GetName().Equals(name)) {
          return GetDavProperty(i).GetValue();
        }
      }
      throw new EngineException2(472, "No such property: " + name + ".");
    }

    public override void Reset()
    {
      this.ResetState();
    }
    /// <summary>
    /// Clears all request settings, properties, namespaces and query names. userName, password,
    /// maxResources and the resource list are kept.
    /// </summary>
    protected internal void ResetState() {
      base.ResetEngine();
      RequestBody = "";
      copyMoveBody=lockTimeout = lockOwner = lockType = lockScope = lockToken =  requestHead = "";
      depth = 0;
      overwrite = false;
      this.davProperties.Clear();
      RequestHeaders.Clear();
      QueryProperties.Clear();
    }


 public  void LockResource(string url) {
        // With a lock token set, the request carries an If header and no body. Without a token, a
        // lockinfo XML body is sent.
        HeaderBuilder headers = this.CreateRequestBuffer();
        AppendDepthHeader(headers);
  if (lockTimeout.Length > 0)
   headers.Append("Timeout: ").Append(lockTimeout).Append("\r\n");
  if (lockToken.Length > 0)
   headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
      // Must come before SetUrl, SetHttpMethod and SetRequestHead, because it resets the engine
      // and would wipe them.
      this.PreserveState();
      base.SetUrl(url);
      SetHttpMethod("LOCK");
      base.SetRequestHead(headers.GetString());
      if (lockToken.Length == 0)
        SetPostData(ByteArrayHelper.ToBytes(this.BuildLockInfo()));
      // The method and post data are cleared even on failure, so a later plain request does not
      // reuse them.
      try {
        base.SendRequest(2);
      }
      finally {
        SetHttpMethod("");
        SetPostData(ISyncRootProvider.EmptyBytes);
      }
   // Only 200 and 201 responses are parsed, in a separate XmlTextParser. Each lock field is
   // overwritten from lockdiscovery/activelock, and a missing element leaves it empty. A missing
   // locktoken throws 476, and any other status throws 9999 with the status line.
   if (ParseStatusCode(this.GetStatusLine()).Equals("200") || ParseStatusCode(this.GetStatusLine()).Equals("201")) {
    XmlTextParser reader = new XmlTextParser(null, syncRoot);
    reader.WriteFragment(TextEncoding.ToText(this.GetTransferredData()), true);
    if (reader.HasPath("/prop/lockdiscovery/activelock/locktype/[1]")) {
     reader.ValidatePath("/prop/lockdiscovery/activelock/locktype/[1]");
     lockType = reader.GetNodeValue();
    } else lockType = "";
    if (reader.HasPath("/prop/lockdiscovery/activelock/lockscope/[1]")) {
     reader.ValidatePath("/prop/lockdiscovery/activelock/lockscope/[1]");
     lockScope = reader.GetNodeValue();
    } else lockScope = "";
    if (reader.HasPath("/prop/lockdiscovery/activelock/owner/href")) {
     reader.ValidatePath("/prop/lockdiscovery/activelock/owner/href");
     lockOwner = reader.GetNodeText();
    } else lockOwner = "";
    if (reader.HasPath("/prop/lockdiscovery/activelock/timeout")) {
     reader.ValidatePath("/prop/lockdiscovery/activelock/timeout");
     lockTimeout = reader.GetNodeText();
    } else lockTimeout = "";
    if (reader.HasPath("/prop/lockdiscovery/activelock/locktoken/href")) {
     reader.ValidatePath("/prop/lockdiscovery/activelock/locktoken/href");
     lockToken = reader.GetNodeText();
    } else throw new EngineException2(476, "Server did not return a locktokens value.");
   }
   else {
    throw new EngineException2(9999, "Unknown server response: " + this.GetStatusLine() + ".");
   }

 }

 public void UnlockResource(string url) {
  HeaderBuilder headers = this.CreateRequestBuffer();
  // The token goes in a Lock-Token header. It is cleared only when SendRequest returns without
  // throwing.
  if (lockToken.Length > 0)
   headers.Append("Lock-Token: <").Append(lockToken).Append(">\r\n");
      this.PreserveState();
      base.SetRequestHead(headers.GetString());
      base.SetUrl(url);
      SetHttpMethod("UNLOCK");
      try {
        base.SendRequest(2);
      }
      finally {
        SetHttpMethod("");
      }
      lockToken = "";

 }

/// <summary>
/// Only a 207 response is treated as an error (471). No other status is checked here.
/// </summary>
public void MakeCollection(string url) {
        this.PreserveState();
    base.SetRequestHead(this.CreateRequestBuffer().GetString());
    base.SetUrl(url);
 SetHttpMethod("MKCOL");
      try {
        base.SendRequest(2);
      }
      finally {
        SetHttpMethod("");
      }
   if(ParseStatusCode(this.GetStatusLine()).Equals("207")) {
    throw new EngineException2(471, "Server error: " + this.GetStatusLine());
   }

}

public void GetResource(string url) {
      // PreserveState runs inside the try so the base body is cleared in the finally even if it
      // throws.
      try {
        this.PreserveState();
        base.SetBody(this.RequestBody);
        base.SetRequestHead(this.CreateRequestBuffer().GetString());
        base.SetUrl(url);
        base.SendRequest(1);
      }
      finally {
        base.SetBody("");
      }

 }

 /// <summary>
 /// The data is passed as post data for PutUrl and replaced with EmptyBytes afterwards, even on
 /// failure.
 /// </summary>
 public void PutResource(string url, byte[] data) {
      this.PreserveState();
      SetPostData(data);
    base.SetRequestHead(this.CreateRequestBuffer().GetString());
      try {
        base.PutUrl(url);
      }
      finally {
        SetPostData(ISyncRootProvider.EmptyBytes);
      }
 }

 /// <summary>
 /// The string body is sent through SetPostString and reset to "" in the finally.
 /// </summary>
 public void PostResource(string url) {
       try {
        this.PreserveState();
        this.SetPostString(this.RequestBody);
    base.SetRequestHead(this.CreateRequestBuffer().GetString());
        base.PostUrl(url);
      }
      finally {
        this.SetPostString("");
      }
 }

 public void CopyResource(string source, string destination) {
  this.SendCopyOrMove("COPY", source, destination);
 }

 public void MoveResource(string source, string destination) {
  this.SendCopyOrMove("MOVE", source, destination);
 }

 /// <summary>
 /// As with MKCOL, only a 207 status raises error 471.
 /// </summary>
 public void DeleteResource(string url) {
      this.PreserveState();
      base.SetRequestHead(this.CreateRequestBuffer().GetString());
      base.SetUrl(url);
 SetHttpMethod("DELETE");
      try {
        base.SendRequest(2);
      }
      finally {
        SetHttpMethod("");
      }
   if(ParseStatusCode(this.GetStatusLine()).Equals("207")) {
    throw new EngineException2(471, "Server error: " + this.GetStatusLine());
   }
 }
 
 public void PropFindNames(string url) {
  // The prefix is read before BuildNamespaceAttributes can add DAV:. A DAV: it adds uses "xmlns",
  // which GetDavPrefix skips anyway, so the two stay consistent. The body is propfind wrapping an
  // empty propname element.
  string prefix = this.GetDavPrefix();
  string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + 
         "<" + prefix + "propfind" + this.BuildNamespaceAttributes() + ">" + 
         "<" + prefix + "propname/>" + 
         "</" + prefix + "propfind>";
  this.SendPropRequest(url, "PROPFIND", body);
 }

 public void PropFind(string url) {
        this.SendPropRequest(url, "PROPFIND", this.BuildPropFindBody());
 }

 public void PropPatch(string url) {
        this.SendPropRequest(url, "PROPPATCH", this.BuildPropPatchBody());
 }

 public void PropFindAll(string url) {
  // Clears the resource list and turns on query mode so the parser creates DavResource entries
  // through OnDirList. With no query names the body is empty.
  IsQuerying=true;
  davResources.Clear();
  string body = "";
  if (QueryProperties.GetCount() > 0) {
   HeaderBuilder request = new HeaderBuilder();
   request.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
   string prefix = this.GetDavPrefix();
   request.Append("<" + prefix + "propfind" + this.BuildNamespaceAttributes() + ">").Append("<" + prefix + "allprop/>");
   for (int i = 0; i < QueryProperties.GetCount(); i++) {
    // Query names are written as element names without any prefix. For example, "Z:foo" becomes
    // "<Z:foo/>".
    request.Append("<").Append(QueryProperties.Get(i)).Append("/>");
   }
   request.Append("</" + prefix + "propfind>");
   body = request.GetString();
  }
  try {
   this.SendPropRequest(url, "PROPFIND", body);
  }
  finally {
   // Reset in the finally so a failed request leaves the parser in property mode for later calls.
   IsQuerying=false;
  }


 }

 /// <summary>
 /// Starts from the user's extra headers and adds Cache-Control: no-cache when a proxy server is
 /// configured.
 /// </summary>
 protected  internal HeaderBuilder CreateRequestBuffer() {
  HeaderBuilder headers = new HeaderBuilder(requestHead);
  if (GetProxySettings().GetServer().Length>0)
   headers.Append("Cache-Control: no-cache\r\n");
  return headers;
 }

 private void SendCopyOrMove(string method, string url, string destination) {
      HeaderBuilder headers = this.CreateRequestBuffer();
       // The destination is URL-encoded only when GetEncodeUrl is true.
       headers.Append("Destination: ").Append(this.GetEncodeUrl() ? ByteArrayHelper.UrlEncode(destination) : destination).Append("\r\n");
       AppendDepthHeader(headers);
  if (overwrite)
   headers.Append("Overwrite: ").Append("T").Append("\r\n");
  if (lockToken.Length > 0)
   headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
  if (copyMoveBody.Length>0)
   SetPostData(ByteArrayHelper.ToBytes(copyMoveBody));
      this.PreserveState();
      SetHttpMethod(method);
      base.SetUrl(url);
    base.SetRequestHead(headers.GetString());
      try {
        base.SendRequest(2);
      }
      finally {
        SetHttpMethod("");
      }
   if(ParseStatusCode(this.GetStatusLine()).Equals("207")) {
    throw new EngineException2(471, "Server error: " + this.GetStatusLine());
   }
 }
 
 /// <summary>
 /// Empty scope or type leaves out that element, while owner/href is always written, even when
 /// empty. Only "exclusive", "shared" and "write" receive the DAV prefix; other values are used raw
 /// as element names. For example, prefix "D:" with scope "exclusive" gives
 /// &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;.
 /// </summary>
 private string BuildLockInfo() {
  HeaderBuilder result = new HeaderBuilder();
  string prefix = this.GetDavPrefix();
        result.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>").Append("<" + prefix + "lockinfo" + this.BuildNamespaceAttributes() + ">");
  if (lockScope.Length > 0) {
   string scope = lockScope;
   if (scope.Equals("exclusive") || scope.Equals("shared")) {
    scope = prefix + scope;
   }
   result.Append("<" + prefix + "lockscope>").Append("<").Append(scope).Append("/>").Append("</" + prefix + "lockscope>");
  }
  if (lockType.Length > 0) {
   string type = lockType;
   if (type.Equals("write")) {
    type = prefix + type;
   }
   result.Append("<" + prefix + "locktype>").Append("<").Append(type).Append("/>").Append("</" + prefix + "locktype>");
  }
        result.Append("<" + prefix + "owner>").Append("<" + prefix + "href>").Append(lockOwner).Append("</" + prefix + "href>").Append("</" + prefix + "owner>");
        result.Append("</" + prefix + "lockinfo>");
        return result.GetString();
 }
 
 protected internal string GetDavPrefix() {
  // The last entry with the URI "DAV:" and a real prefix wins. For example, an entry (DAV:, "D")
  // gives "D:". A prefix that is empty or "xmlns" gives "".
  string prefix = "";
   for (int i = 0; i < RequestHeaders.Count; i++) {
    XmlNamespace ns = (XmlNamespace)RequestHeaders[i];
    if (ns.GetUri().Equals("DAV:") && ns.GetPrefix().Length>0 && !ns.GetPrefix().Equals("xmlns")) {
     prefix = ((XmlNamespace)RequestHeaders[i]).GetPrefix() + ":";
    }
   }

  return prefix;
 }

 private string BuildPropFindBody() {

        HeaderBuilder result = new HeaderBuilder();
        result.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        string prefix = this.GetDavPrefix();
  result.Append("<" + prefix + "propfind" + this.BuildNamespaceAttributes() + ">");

   // With no properties listed, the body asks for allprop. Otherwise each property gets its
   // namespace's prefix, or the DAV prefix when it has no namespace.
   if (this.davProperties.Count == 0) {
    result.Append("<" + prefix + "allprop/>");
   }
   else {
    result.Append("<" + prefix + "prop>");
    for (int i = 0; i < this.davProperties.Count; i++) {
     DavProperty property = this.GetDavProperty(i);
     result.Append("<").Append( property.GetNamespace().Length>0 ? this.GetNamespacePrefix(property.GetNamespace()) : prefix).Append(property.GetName() + "/>");
    }
    result.Append("</" + prefix + "prop>");
   }
   result.Append("</" + prefix + "propfind>");
   return result.GetString();

 }

 private string GetNamespacePrefix(string uri) {
  // Returns the first non-default prefix bound to the URI, with a colon. Returns "" when none is
  // registered, which leaves the element name unprefixed.
  for (int i=0;i< RequestHeaders.Count;i++) {
   XmlNamespace ns = (XmlNamespace)RequestHeaders[i];
   if (ns.GetUri().Equals(uri) && !ns.GetPrefix().Equals("xmlns"))
    return ns.GetPrefix() + ":";
  }
  return "";
 }


 /// <summary>
 /// Indexed by DavProperty.GetOperation: 1 is set, 2 is remove, and 0 is skipped.
 /// </summary>
 private static string[] PropertyOperations = new string[] {"", 
                           "set", 
                           "remove" };
 
 /// <summary>
 /// Each property becomes its own set or remove block. For example, with prefix "D:", operation 1
 /// and value "x", author gives
 /// &lt;D:set&gt;&lt;D:prop&gt;&lt;D:author&gt;x&lt;/D:author&gt;&lt;/D:prop&gt;&lt;/D:set&gt;. An
 /// empty value gives a self-closing element. Throws 477 if every property has operation 0.
 /// </summary>
 private string BuildPropPatchBody() {

  HeaderBuilder result = new HeaderBuilder();
  string prefix = this.GetDavPrefix();
  result.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        result.Append("<" + prefix + "propertyupdate" + this.BuildNamespaceAttributes() + ">");
  bool hasOperation = false;
  for (int i = 0; i < this.davProperties.Count; i++) {
      int operation = this.GetDavProperty(i).GetOperation();
   if (operation == 0)
    continue; // invalid property operation
   hasOperation = true;

   DavProperty property = GetDavProperty(i);
   result.Append("<" + prefix + PropertyOperations[operation] + ">").Append("<" + prefix + "prop>").Append("<").Append( property.GetNamespace().Length>0 ? this.GetNamespacePrefix(property.GetNamespace()) : prefix).Append(property.GetName());
   if (property.GetValue().Length>0)
    result.Append(">" + property.GetValue() + "</").Append(property.GetNamespace().Length>0 ? this.GetNamespacePrefix(property.GetNamespace()) : prefix).Append(property.GetName() + ">");
   else
    result.Append("/>");
   result.Append("</" + prefix + "prop>").Append("</" + prefix + PropertyOperations[operation] + ">");
  }
  if (!hasOperation)
   throw new EngineException2(477, "PatchProperties cannot be performed when no property operations are specified.");
  result.Append("</" + prefix + "propertyupdate>");
  return result.GetString();
 }
 
 /// <summary>
 /// The body must be built before this call, because the property and namespace lists are cleared
 /// here so the parser can refill them from the response.
 /// </summary>
 protected internal void SendPropRequest(string url, string method, string body) {
  this.PreserveState();
  HeaderBuilder headers = this.CreateRequestBuffer();
  AppendDepthHeader(headers);
  base.SetRequestHead(headers.GetString());
  this.SetContentType("text/xml; charset=\"utf-8\"");
  SetHttpMethod(method);
  base.SetUrl(url);
  this.SetPostData(ByteArrayHelper.ToBytes(body));
        // Turns on parser feeding in OnTransferData until the finally.
        parseMode = 1;
        this.davProperties.SetSize(0);
        RequestHeaders.Clear();
  parser.ResetParser();
  try {
   base.SendRequest(2);  
  }
  finally {
   this.SetPostData(ISyncRootProvider.EmptyBytes);
    SetHttpMethod("");
    parseMode = 0;
  }

 }

 /// <summary>
 /// Snapshots the user agent, a proxy clone, the auth scheme, the authorization, the local host and
 /// a copy of the cookies, then resets the engine and restores them. This class's stored userName
 /// and password are applied too. If cloning the proxy throws, the proxy is not restored.
 /// </summary>
 protected internal void PreserveState() {
        AuthenticationInfo proxy = null;
        string userAgent = this.GetUserAgent();
        int authScheme;
        string authorization, localHost;
        DirEntryList2 cookies;
        try {
            proxy = (AuthenticationInfo)this.GetProxySettings().Clone();
        }
        catch (Exception) {
        }
        authScheme = this.GetAuthScheme();
        authorization = this.GetAuthorization();
        localHost = this.GetLocalHost();
        // The cookies are copied into a new list before ResetEngine, so the reset cannot empty the
        // list being restored.
        cookies = new DirEntryList2();
        cookies.AddRange(this.GetCookies());
        base.ResetEngine();
        base.SetUserAgent(userAgent);
        base.SetUserName(this.userName);
        base.SetPassword(this.password);
        this.SetAuthScheme(authScheme);
        this.SetAuthorization(authorization);
        this.SetLocalHost(localHost);
        this.SetCookies(cookies);
        if (proxy != null)
            this.SetProxySettings(proxy);
 }

 public override void OnTransferData(int direction, long bytesTransferred, byte[] data) {
  if (events != null) {
   events.FireTransfer(direction, bytesTransferred, this.transferProgress[direction].GetPercentDone(bytesTransferred), data);
   try {
      // Only incoming data (direction 1), during a property request, with a 2xx status, goes to
      // the parser. Parser errors are reported through ReportException. Errors from the status
      // check are swallowed.
      if (direction == 1 && this.parseMode == 1 && ParseStatusCode(this.GetStatusLine()).StartsWith("2", StringComparison.Ordinal)) {
          try {
            string text = ByteArrayHelper.ToText(data);
            this.parser.AppendText(text);
          }
          catch (EngineException2 ex) {
            this.ReportException(ex);
          }
      }
    }
    catch (EngineException2) {
    }
  }
 }

 public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
  if (events != null) {
   events.FireConnectionStatus(connectionEvent, statusCode, description);
  }
 }

 public override void OnConnected(int statusCode, string description) {
  if (events != null) {
   events.FireConnected(statusCode, description);
  }
 }

 public override void OnDisconnected(int statusCode, string description) {
  // The base handler runs before the event is fired.
  base.OnDisconnected(statusCode, description);
  if (events != null) {
   events.FireDisconnected(statusCode, description);
  }
 }

 public override void OnHeader(string field, string value) {
  // Header events are suppressed while NestedClient is set. Cookie events follow the same rule.
  if (events != null && (NestedClient == null) ) {
   events.FireHeader(field, value);
  }
 }

 public override void OnRedirect(string location, bool[] accept) {
  if (events != null) {
   events.FireRedirect(location, accept);
  }
 }

 public override void OnStatus(string httpVersion, int statusCode, string description) {
  if (events != null) {
   events.FireStatus(httpVersion, statusCode, description);
  }
 }

 public override void OnLog(int logLevel, string message, string logType) {
  if (events != null) {
   events.FireLog(logLevel, message, logType);
  }
 }
 
 public override void OnStartTransfer(int direction) {
  if (events != null) {
   events.FireStartTransfer(direction);
  }
 }

 public override void OnEndTransfer(int direction) {
  if (events != null) {
   events.FireEndTransfer(direction);
  }
 }

 public override void OnError(int errorCode, string description) {
  if (events != null) {
   events.FireError(errorCode, description);
  }
 }

 public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
  if (events != null && (NestedClient == null) ) {
   events.FireSetCookie(name, value, expires, domain, path, secure);
  }
 }

 /// <summary>
 /// Called by the parser at each response end, outside query mode, with the href and the response's
 /// raw XML.
 /// </summary>
 public void OnResourceProperties(string resourceUri, string resourceProperties) {
  if (events != null) {
   events.FireResourceProperties(resourceUri, resourceProperties);
  }

 }
 
 public void OnDirList(string resourceUri, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified, bool isDir) {
  // Stores the resource when there is no limit or the count is below a positive limit. With
  // maxResources 0 nothing is stored, but the event still fires. isDir is stored but not passed to
  // the event.
  if ((maxResources == -1 || (maxResources > 0 && davResources.Count < maxResources))) {
   DavResource resource = new DavResource(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified, isDir);
   davResources.Add(resource);
  }
  if (events!=null) {
      events.FireDirList(resourceUri, displayName, contentLanguage, contentLength, contentType, lastModified);
  }

 }
}
/// <summary>
/// A streaming multistatus parser built without a tree. state is 0 outside, 1 in multistatus, 2 in
/// response, 3 in propstat and 4 in prop. skipDepth counts the nesting of elements that are ignored
/// or being captured.
/// </summary>
internal sealed class DavMultiStatusParser : XmlTextParser {

    private DavClient client;
    private int skipDepth = 0;
    private HeaderBuilder href = new HeaderBuilder();
    private HeaderBuilder status = new HeaderBuilder();
    private HeaderBuilder responseDescription = new HeaderBuilder();
    private HeaderBuilder displayName = new HeaderBuilder();
    private HeaderBuilder contentLanguage = new HeaderBuilder();
    private HeaderBuilder contentLength = new HeaderBuilder();
    private HeaderBuilder contentType = new HeaderBuilder();
    private HeaderBuilder lastModified = new HeaderBuilder();
    private bool isCollection = false;
    private int state = 0;
    /// <summary>
    /// The client's property count when the current propstat began, so its status is applied only
    /// to properties added within it. -1 when no propstat is open.
    /// </summary>
    private int firstPropertyIndex = -1;
    /// <summary>
    /// Receives character data. While null, text is discarded.
    /// </summary>
    private HeaderBuilder currentText;
    /// <summary>
    /// The raw text of the current property element, used only outside query mode.
    /// </summary>
    private HeaderBuilder propertyXml;
    /// <summary>
    /// Parallel lists with nsUris, holding the namespace declarations currently in scope.
    /// </summary>
    private DirEntryList2 nsPrefixes = new DirEntryList2();
    private DirEntryList2 nsUris = new DirEntryList2();
    /// <summary>
    /// Attributes of the element last passed to BuildScopeAttributes. They are formatted when the
    /// property closes.
    /// </summary>
    private DirEntryList2 savedAttributes = new DirEntryList2();
    /// <summary>
    /// The raw text of the current response element, passed to OnResourceProperties.
    /// </summary>
    private BodyEncoder responseXml;

    internal DavMultiStatusParser(DavClient owner, object syncObject) : base(null, syncObject) {
      client = owner;
      this.SetBuildTree(false);
      this.SetWellFormed(true);
 }

 /// <summary>
 /// Feeds the base parser one character at a time, copying each character into the raw buffers
 /// first. This keeps propertyXml and responseXml in step with the callbacks the base parser fires.
 /// </summary>
 public override void AppendText(string text) {
        if ((object)text == null || text.Length == 0)
            return;
        for (int i = 0; i < text.Length; i++) {
            char c = text[i];
            if (this.propertyXml != null)
                this.propertyXml.Append(c);
            if (this.responseXml != null)
                this.responseXml.AppendChar(c);
            base.AppendText(ByteArrayHelper.Substring(text, i, i + 1));
        }
    }

    /// <summary>
    /// Returns the state to 0 before each property request.
    /// </summary>
    public override void ResetParser() {
        base.ResetParser();
        state = 0;
    }
 
 /// <summary>
 /// Writes the in-scope namespace declarations followed by the element's own attributes, so a
 /// captured fragment carries its namespaces. It also snapshots the attributes for OnElementEnd.
 /// </summary>
 private string BuildScopeAttributes() {
        HeaderBuilder result = new HeaderBuilder();
        for (int i = 0; i < nsPrefixes.Count; i++) {
            try {
                result.Append(" ").Append((string)nsPrefixes[i]).Append("=\"").Append((string)nsUris[i]).Append("\"");
            }
            catch (Exception) {
            }
        }
        for (int i = 0; i < this.attributeList.Count; i++) {
            XmlAttribute attribute = (XmlAttribute)attributeList[i];
            try {
                result.Append(" ").Append(attribute.GetName()).Append("=\"").Append(attribute.GetValue()).Append("\"");
            }
            catch (EngineException2 ex) {
                ReportException(ex);
            }
        }
        savedAttributes = (DirEntryList2)attributeList.Clone();
        return result.GetString();
 }
 
 /// <summary>
 /// Names are compared as namespace URI plus local name; for example, "DAV:" + "href" gives
 /// "DAV:href".
 /// </summary>
 public override void OnElementStart(string ns, string localName, string qualifiedName, bool isEmpty) {
  currentText = null;
  // Inside an ignored subtree, only the depth grows. State 4 is excluded because it tracks depth
  // itself.
  if (skipDepth > 0 && !(state == 4)) {
      skipDepth++;
      return;
  }
  string fullName = ns + localName;
  switch (state) {
  case 0:
   // A root element other than multistatus is skipped entirely.
   if (fullName.Equals("DAV:multistatus")) {
    state = 1;
   }
   else {
    skipDepth++;
   }
      break;
  case 1:
   // Every response clears the client's property list, so the list holds only the current
   // response's properties.
   if (fullName.Equals("DAV:response")) {
    state = 2;
    client.ClearDavProperties();
            this.responseXml = new BodyEncoder();
    href = new HeaderBuilder();
            this.responseXml.Append("<").Append(qualifiedName).Append(this.BuildScopeAttributes()).Append(">");
   }
   else {
    skipDepth++;
   }
      break;
  case 2:
   // href and unknown children fall through to skipDepth++, so their end tags only decrement the
   // depth. propstat breaks before the increment so its end tag reaches the state switch.
   if (fullName.Equals("DAV:href")) {
    currentText = href;
   }
   else if (fullName.Equals("DAV:propstat")) {
    state = 3;
    firstPropertyIndex = client.GetDavPropertyCount();
    status = new HeaderBuilder();
    break;
   }
   skipDepth++;
      break;
  case 3:
   // status and responsedescription collect text but still count as skipped depth. prop breaks and
   // moves to state 4.
   if (fullName.Equals("DAV:status")) {
    currentText = status;
   }
   else if (fullName.Equals("DAV:prop")) {
    state = 4;
    break;
   }
   else if (fullName.Equals("DAV:responsedescription")) {
    currentText=responseDescription;
   }
   skipDepth++;
      break;
  case 4:
   // At skipDepth 0 the element is a direct child of prop, that is, a property. In query mode, the
   // five DAV live properties and any query name (matched by local name alone) get a fresh text
   // buffer. Outside query mode the raw property XML is captured instead.
   if (skipDepth == 0) {
    if (client.IsQuerying) {
     if (fullName.Equals("DAV:displayname")) {
                this.currentText = new HeaderBuilder();
     }
     else if (fullName.Equals("DAV:getcontentlanguage")) {
                this.currentText = new HeaderBuilder();
     }
     else if (fullName.Equals("DAV:getcontentlength")) {
                this.currentText = new HeaderBuilder();
     }
     else if (fullName.Equals("DAV:getcontenttype")) {
                this.currentText = new HeaderBuilder();
     }
     else if (fullName.Equals("DAV:getlastmodified")) {
                this.currentText = new HeaderBuilder();
     }
     else if (!(client.QueryProperties.IndexOf(localName) < 0)) {
                this.currentText = new HeaderBuilder();
     }
    }
    else {
     propertyXml = new HeaderBuilder();
                propertyXml.Append("<").Append(qualifiedName).Append( this.BuildScopeAttributes()).Append( isEmpty ? "/>" : ">");
    }
   }
   // Always increments, so the property's own end tag and any nested elements are counted.
   skipDepth++;
      break;
  default:
            return;
  }
 }

    public override void OnElementEnd(string ns, string localName, string qualifiedName, bool isEmpty) {
        if (this.skipDepth > 0 && !(this.state == 4)) {
            this.skipDepth--;
            return;
        }
        switch (this.state) {
            case 1:
                // The end of multistatus returns the state to 0.
                this.state = 0;
                return;
            case 2:
                this.state = 1;
                // Outside query mode, the end of each response fires the event with its href and
                // raw XML.
                if (!this.client.IsQuerying) {
                    this.client.OnResourceProperties(this.href.GetString(), this.responseXml.GetString());
                }
                this.href = null;
                this.responseXml = null;
                return;
            case 3:
                this.state = 2;
                if (this.client.IsQuerying) {
                    this.client.OnDirList(this.href.GetString(), this.displayName.GetString(), this.contentLanguage.GetString(), this.contentLength.GetString(), this.contentType.GetString(), this.lastModified.GetString(), this.isCollection);
                }
                else {
                    try {
                        // For example, "HTTP/1.1 404 Not Found" gives code "404" and message "Not
                        // Found". A non-200 code with a description "x" gives "Not Found: x".
                        string code = this.GetStatusCode(this.status.GetString());
                        string message = this.GetStatusMessage(this.status.GetString());
                        if (!code.Equals("200") && this.responseDescription.GetLength() > 0) {
                            message = message + ": " + this.responseDescription.GetString();
                        }
                        if (this.firstPropertyIndex > -1) {
                            if (this.status.GetLength() > 0) {
                                for (int i = this.firstPropertyIndex; i < this.client.GetDavPropertyCount(); i++) {
                                    client.GetDavProperty(i).SetStatus(message);
                                }
                            }
                        }
                    }
                    catch (EngineException2) {
                    }
                }
                this.displayName = new HeaderBuilder();
                this.contentLanguage = new HeaderBuilder();
                this.contentLength = new HeaderBuilder();
                this.contentType = new HeaderBuilder();
                this.lastModified = new HeaderBuilder();
                this.isCollection = false;
                // In query mode with query names, properties are cleared after each propstat, once
                // OnDirList has fired.
                if (this.client.QueryProperties.GetCount() > 0 && this.client.IsQuerying) {
                    this.client.ClearDavProperties();
                }
                this.firstPropertyIndex = -1;
                this.status = new HeaderBuilder();
                return;
            case 4:
                // At depth 0 this is the end of prop, which returns the state to 3. Otherwise the
                // depth drops, and reaching 0 means a property element has closed.
                if (this.skipDepth == 0) {
                    this.state = 3;
                    return;
                }
                else {
                    this.skipDepth--;
                }
                if (this.skipDepth == 0) {
                    string fullName = ns + localName;
                    try {
                        if (client.IsQuerying) {
                            if (fullName.Equals("DAV:displayname")) {
                                this.displayName = this.currentText;
                            }
                            else if (fullName.Equals("DAV:getcontentlanguage")) {
                                this.contentLanguage = this.currentText;
                            }
                            else if (fullName.Equals("DAV:getcontentlength")) {
                                this.contentLength = this.currentText;
                            }
                            else if (fullName.Equals("DAV:getcontenttype")) {
                                this.contentType = this.currentText;
                            }
                            else if (fullName.Equals("DAV:getlastmodified")) {
                                this.lastModified = this.currentText;
                            }
                            else if (!(this.client.QueryProperties.IndexOf(localName) < 0)) {
                                // Appends a slot for a queried custom property, storing its local
                                // name, namespace URI and collected text.
                                int index = this.client.GetDavPropertyCount();
                                this.client.SetDavPropertyCount(index + 1);
                                DavProperty property = this.client.GetDavProperty(index);
                                property.SetName(localName);
                                property.SetNamespace(ns);
                                property.SetValue(this.currentText == null ? "" : this.currentText.GetString());
                            }
                        }
                        else {
                            int index = this.client.GetDavPropertyCount();
                            this.client.SetDavPropertyCount(index + 1);
                            DavProperty property = this.client.GetDavProperty(index);
                            string attributes = "";
                            // Attributes are joined by spaces in the form prefix:name="value".
                            for (int i = 0; i < savedAttributes.Count; i++) {
                                if (i > 0) {
                                    attributes += " ";
                                }
                                XmlAttribute attribute = (XmlAttribute)savedAttributes[i];
                                attributes = attributes + attribute.GetPrefix() + ":" + attribute.GetName() + "=\"" + attribute.GetValue() + "\"";
                            }
                            savedAttributes.Clear();
                            string prefix = qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0 ? ByteArrayHelper.Substring(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";
                            property.SetAttributes(attributes);
                            property.SetName(localName);
                            // The namespace comes from the element's prefix, looked up in the
                            // client's namespace list.
                            property.SetNamespace(this.LookupNamespaceUri(prefix));
                            string xml = this.propertyXml.GetString();
                            int start = xml.IndexOf(">", StringComparison.Ordinal) + 1;
                            int end = xml.LastIndexOf("<", StringComparison.Ordinal);
                            // The value is the inner text between the first '>' and the last '<'.
                            // For "<D:x/>", start is 6 and end is 0, so the value stays empty.
                            if (start > 0 && end > start) {
                                property.SetValue(ByteArrayHelper.Substring(xml, start, end));
                            }
                            this.propertyXml = null;
                        }
                    }
                    catch (EngineException2) {
                    }
                }
                else if (this.skipDepth == 1 && this.client.IsQuerying) {
                    string fullName = ns + localName;
                    if (fullName.Equals("DAV:collection"))
                        this.isCollection = true;
                }
                return;
            default:
                return;
        }
    }

 public override void OnEntityResolved(string entity, HeaderBuilder text) {
  // Handles the five predefined entities and decimal references: "#65" gives 'A'. A hex form such
  // as "#x41" fails int.Parse, leaves the text empty and is kept literally as "&#x41;", as is any
  // unknown name.
  text.SetLength(0);
  if (entity.Equals("lt")) {
   text.Append("<");
   return;
  }
  else if (entity.Equals("gt")) {
   text.Append(">");
   return;
  }
  else if (entity.Equals("amp")) {
   text.Append("&");
   return;
  }
  else if (entity.Equals("apos")) {
   text.Append("'");
   return;
  }
  else if (entity.Equals("quot")) {
   text.Append("\"");
   return;
  }
  else if (entity.StartsWith("#", StringComparison.Ordinal)) {
   try {
    char c = (char)int.Parse(ByteArrayHelper.SubstringFrom(entity, 1));
    text.Append(c);
   }
   catch(Exception) {
   }
  }
  if (text.GetLength() == 0) {
   text.Append("&" + entity + ";");
  }
 }

 private string LookupNamespaceUri(string prefix) {
  // Returns the URI of the first entry whose prefix matches exactly, or "" when none matches.
  for (int i=0;i<client.GetRequestHeaders().Count;i++) {
   XmlNamespace ns = (XmlNamespace)client.GetRequestHeaders()[i];
   if (ns.GetPrefix().Equals(prefix)) {
    return ns.GetUri();
   }
  }
  return "";
 }

 /// <summary>
 /// Returns the second whitespace token of the status line. Any exception gives "200".
 /// </summary>
 protected internal string GetStatusCode(string statusLine) {
  ElementReader reader = new ElementReader(statusLine);
  try {
   reader.NextToken();
   return reader.NextToken();  
  }
  catch (Exception) {
   return "200";
  }
 }

 /// <summary>
 /// Returns the text starting one character after the first occurrence of the code. If nothing
 /// follows the code, or parsing throws, it returns "OK".
 /// </summary>
 protected internal string GetStatusMessage(string statusLine) {
  ElementReader reader = new ElementReader(statusLine);
  try {
   reader.NextToken();
   string code = reader.NextToken();
   int start = statusLine.IndexOf(code, StringComparison.Ordinal) + code.Length + 1;
   if (start < statusLine.Length)
    return statusLine.Substring(start);
   return "OK";
  }
  catch (Exception) {
   return "OK";
  }
 }

 public override void OnNamespaceDeclared(string prefix, string uri) {
  // A URI is added to the client's list only once, so the first prefix seen for a URI is the one
  // kept.
  DirEntryList2 namespaces = client.GetRequestHeaders();
  bool found = false;
  for (int i = 0; i < namespaces.Count; i++) {
        if (((XmlNamespace)namespaces[i]).GetUri().Equals(uri)) {
    found = true;
   }
  }
  if (!found)
   client.GetRequestHeaders().Add(new XmlNamespace(uri, prefix));
        // Redeclaring a prefix that is already in scope replaces its URI in place.
        int index = this.nsPrefixes.IndexOf(prefix);
        if (index < 0) {
            nsPrefixes.Add(prefix);
            nsUris.Add(uri);
        }
        else {
            nsUris.SetAt(uri, index);
        }
 }
    public override void OnNamespaceEnded(string prefix) {
        // Removes the prefix when its scope ends, keeping the two parallel lists aligned.
        int index = this.nsPrefixes.IndexOf(prefix);
        if (index > -1) {
            this.nsPrefixes.RemoveAt(index);
            this.nsUris.RemoveAt(index);
        }
    }
 public override void OnTextRead(string text) {
        if (this.currentText != null)
        {
           currentText.Append(text);
        }
 }

 public override void OnSpecialNode(string kind, string text) {
  // Only CDATA is added to the current text. Other special node kinds are ignored.
  if (this.currentText != null) {
   if (kind.Equals("CDATA")) {
    this.currentText.Append(text);
   }
  }
 }
}}
