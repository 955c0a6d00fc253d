/*
 * Implements a WebDAV client on top of an HTTP connection: LOCK, UNLOCK, MKCOL, GET, PUT-style
 * upload, form POST, COPY, MOVE, DELETE, HEAD, PROPFIND, PROPPATCH and arbitrary methods. Each
 * request method first calls PrepareRequest to reset the base request while keeping credentials,
 * cookies and handler settings. It then builds a header block from CreateRequestBuilder, sets the
 * method, URL and body, and awaits a base transfer, clearing the method (and usually the post
 * data) in a finally block. XML bodies are generated from the shared namespaces and properties
 * lists. Multistatus responses stream through OnTransferAsync into multistatusParser, and
 * directory entries arrive through AddDirListEntry. Connection, header, status, transfer and error
 * callbacks are forwarded to the owner when it implements IResourceEvents.
 */
using System;
using System.Threading.Tasks;
using FtpLogging;

#pragma warning disable 1591 // Supress warnings for missing documentation
#pragma warning disable 1633 
namespace FtpClient
{
/// <summary>
/// The request-URI accessors of the base class are overridden so that, through this class, they
/// carry a block of extra header lines; the real request line is set with base.SetRequestUri inside
/// each request method.
/// </summary>
class DavClient : HttpConnection
{
  #region Constants

    /// <summary>
    /// Written at the start of the PROPFIND, PROPPATCH and LOCK bodies built here;
    /// PropFindNamesAsync writes the same declaration inline.
    /// </summary>
    protected internal const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
    private const string PropFindElement = "propfind";
    private const string PropertyUpdateElement = "propertyupdate";
    private const string PropElement = "prop";
    private const string LockInfoElement = "lockinfo";
    private const string LockScopeElement = "lockscope";
    private const string LockTypeElement = "locktype";
    private const string OwnerElement = "owner";
    private const string HrefElement = "href";
    private const string PropNameElement = "propname";
    private const string AllPropElement = "allprop";
    /// <summary>
    /// Namespace URI that EnsureDavNamespace guarantees is declared and that GetNamespacePrefix
    /// searches for when choosing the element prefix.
    /// </summary>
    protected internal const string DavNamespace = "DAV:";
    private const string XmlnsPrefix = "xmlns";
    private const string ExclusiveScope = "exclusive";
    private const string SharedScope = "shared";
    private const string WriteLockType = "write";
    /// <summary>
    /// None and Active are the two values of currentOperation; None is also compared against each
    /// property's operation in BuildPropPatchBody, where it means the property is left out of the
    /// PROPPATCH.
    /// </summary>
    private const int None = 0;
    private const int Active = 1;
    #region Constants
    /// <summary>
    /// Error codes passed to OAuthException by this class: ServerErrorCode for a 207 reply to
    /// MKCOL, DELETE, COPY or MOVE, NoSuchPropertyCode from the property lookups,
    /// LockTokenMissingCode and UnknownResponseCode from LockAsync, and NoPropertyOperationCode
    /// from BuildPropPatchBody.
    /// </summary>
    public const int 
    ServerErrorCode = 471,
    NoSuchPropertyCode = 472,
    ConflictErrorCode = 473,
    ForbiddenErrorCode = 474,
    PreconditionErrorCode = 475,
    LockTokenMissingCode = 476,
    NoPropertyOperationCode = 477,
    UnknownResponseCode = 9999;
    #endregion
    #region PropertyIDs
    public const int 
    ScopeZero = 0,
    ScopeOne = 1,
    ScopeTwo = 2;
    #endregion
    #endregion


    #region Fields
    /// <summary>
    /// True only while PropFindAllAsync is sending its request; the finally block there sets it
    /// back to false even when the transfer throws.
    /// </summary>
    public bool IsEnumerating;
    // Member Variables
    private int depth;
    /// <summary>
    /// Set to Active by SendXmlRequestAsync for the duration of its transfer and back to None in
    /// its finally block; OnTransferAsync feeds response chunks to the multistatus parser only
    /// while it is Active.
    /// </summary>
    private int currentOperation;
    /// <summary>
    /// Constructed with this client and fed each body chunk of a successful XML request by
    /// ParseResponseChunk; reset before every SendXmlRequestAsync transfer and disposed in
    /// Dispose4.
    /// </summary>
    private MultistatusParser multistatusParser;
    /// <summary>
    /// Holds the DOM of the last XML response loaded by SendAsync; the X* configuration properties
    /// in ResolvePropertyAsync read and navigate it.
    /// </summary>
    private XmlParser xmlParser;
    private bool overwrite;
    /// <summary>
    /// The owner cast to IResourceEvents, or null when the owner does not implement it; every event
    /// forwarder checks it for null before firing.
    /// </summary>
    private IResourceEvents events;
    #endregion


    /// <summary>
    /// Normalized extra header lines returned by GetRequestUri; CreateRequestBuilder uses them as
    /// the start of every request's header block.
    /// </summary>
    private string otherHeaders = "";
    /// <summary>
    /// Sent as the request body of COPY and MOVE when it is not empty.
    /// </summary>
    private string copyBody = "";
    private string lockToken = "";
    private string lockScope = "";
    /// <summary>
    /// Starts as "write", but Reset assigns "" to it along with the other lock fields; LockAsync
    /// also overwrites it with the type the server reports.
    /// </summary>
    private string lockType = "write";
    private string lockOwner = "";
    private string lockTimeout = "";
    /// <summary>
    /// XmlAttribute namespace declarations written into the root element of each generated XML
    /// body; SendXmlRequestAsync clears it before every transfer and Reset clears it too.
    /// </summary>
    protected internal ObjectList namespaces = new ObjectList();
    /// <summary>
    /// ResourceProperty slots used to build PROPFIND and PROPPATCH bodies; a slot may hold null,
    /// which EnsurePropertyExists replaces with an empty ResourceProperty on first access.
    /// </summary>
    private ObjectList properties = new ObjectList();
    /// <summary>
    /// DavResource entries collected by AddDirListEntry; PropFindAllAsync clears it, Reset does
    /// not.
    /// </summary>
    private ObjectList resources = new ObjectList();
    /// <summary>
    /// Extra element names appended after allprop by PropFindAllAsync; set and read as a
    /// comma-separated list through the QueryPropertyNames configuration property.
    /// </summary>
    public ParameterList propertyNames = new ParameterList();
    /// <summary>
    /// Limit on stored directory entries: -1 stores every entry, 0 stores none, and a positive
    /// value stops storing once that many are held.
    /// </summary>
    private int maxResources = -1;
    /// <summary>
    /// Text form of the content length of the most recent directory entry passed to
    /// AddDirListEntry.
    /// </summary>
    private string dirListContentLength = "";
    protected internal string contentType = "";
    /// <summary>
    /// Body sent by UploadAsync and PostAsync; GetResourceAsync replaces it with the downloaded
    /// data, so after a GET it holds the response.
    /// </summary>
    protected internal byte[] requestBody = Defaults.EmptyBytes;
    /// <summary>
    /// Credentials are kept here rather than in the base request because PrepareRequest resets the
    /// base request and then copies these values back into it.
    /// </summary>
    private string userName = "";
    private string password = "";
    // Constructors
    public DavClient(object owner, object syncObject)
    : base(owner, syncObject)
    {
      #region Setup
      // Only owners implementing IResourceEvents receive events; any other owner leaves events
      // null.
      if(owner is IResourceEvents) events = (IResourceEvents) owner;
      try {
        // ResetAsync only calls the synchronous Reset; an OAuthException raised while starting it
        // is caught and ignored, so construction continues.
        BackgroundTasks.Run(ResetAsync());
      } catch(OAuthException) {
      } 

      // Defaults
      SetTransferredDataLimit(0);

      // Initialize subcomponents
      multistatusParser = new MultistatusParser(this, syncObject);
      // Built with the owner rather than this client, unlike multistatusParser.
      xmlParser = new XmlParser(owner, syncObject);
      #endregion
    }

    #region Properties

    /// <summary>
    /// The multistatus parser is disposed before the base class releases its own resources.
    /// </summary>
    public override void Dispose4(bool disposing) {
        if(multistatusParser !=null) {
            multistatusParser.Dispose();
        }
        base.Dispose4(disposing);
    }
    /// <summary>
    /// Stores the value as extra headers after normalization instead of forwarding it to the base
    /// request; use SetBaseRequestUri to reach the base setter.
    /// </summary>
    public override void SetRequestUri(string value)
    {
      otherHeaders = StringUtil.NormalizeHeaders(value);
    }

    protected internal void SetBaseRequestUri(string value)
    {
      base.SetRequestUri(value);
    }
    /// <summary>
    /// Returns the stored header block, not the base request URI.
    /// </summary>
    public override string GetRequestUri()
    {
      return otherHeaders;
    }
    public void SetDepth(int value)
    {
      depth = value;
    }
    public int GetDepth()
    {
      return depth;
    }
    /// <summary>
    /// Depth is stored one above the header value. For example, SetDepth(1) sends "Depth: 0", 2
    /// sends "Depth: 1", 3 sends "Depth: infinity", and 0 or any other value sends no Depth header.
    /// </summary>
    private void AppendDepthHeader(TextBuilder headers)
    {
      switch(depth)
      {
		      case 0:
          break;
        case 1:
          headers.Append("Depth: 0\r\n");
          break;
        case 2:
          headers.Append("Depth: 1\r\n");
          break;
        case 3:
          headers.Append("Depth: infinity\r\n");
          break;
		  }
    }
    // Accessors
    public override string GetUserName()
    {
      return userName;
    }
    public override void SetUserName(string value)
    {
      // A null name is stored as an empty string, so GetUserName never returns null.
      userName = StringUtil.NullToEmpty(value);
    }
    public override string GetPassword()
    {
      return password;
    }
    public override void SetPassword(string value)
    {
      password = StringUtil.NullToEmpty(value);
    }
    public override string GetContentType()
    {
      return contentType;
    }
    public override void SetContentType(string value)
    {
      // The content type is written under syncRoot; the other setters here take no lock.
      lock(syncRoot){
        contentType = StringUtil.NullToEmpty(value);
      }
    }
    public byte[] GetRequestBody()
    {
      return requestBody;
    }
    public void SetRequestBody(byte[] value)
    {
      requestBody = value;
    }
    public override async Task DeleteAsyncOverride(ByteStream stream)
    {
      await base.DeleteAsyncOverride(stream);
      // The content type set for a request is cleared after a delete only when a stream was
      // supplied.
      if(stream!=null) contentType = "";
    }
    public override async Task ExecuteAsync(ByteStream stream)
    {
      await base.ExecuteAsync(stream);
      // The content type is cleared after execution only when the base left an output stream set.
      if(outputStream!=null) contentType = "";
    }
    public void SetLockToken(string value)
    {
      // Null is stored as "", so Length checks in the request builders are safe to call.
      lockToken = value!=null?value:"";
    }
    public string GetLockToken()
    {
      return lockToken;
    }
    public void SetLockScope(string value)
    {
      lockScope = value!=null?value:"";
    }
    public string GetLockScope()
    {
      return lockScope;
    }
    public void SetLockType(string value)
    {
      lockType = value!=null?value:"";
    }
    public string GetLockType()
    {
      return lockType;
    }
    public void SetLockOwner(string value)
    {
      lockOwner = value!=null?value:"";
    }
    public string GetLockOwner()
    {
      return lockOwner;
    }
    public void SetLockTimeout(int seconds)
    {
      // Maps seconds to the WebDAV Timeout header value. For example, 300 gives "Second-300", -1
      // gives "Infinite", and 0 gives "", which makes LockAsync omit the header.
      lockTimeout = seconds == 0 ? "" : (seconds == -1 ? "Infinite" : "Second-" + seconds);
    }
    public int GetLockTimeoutSeconds()
    {
      // The comparison lowercases the stored value, so a server reply such as "Second-3600" yields
      // 3600. Int64.Parse throws if the digits after the dash are not a valid number.
      if(lockTimeout.ToLower(System.Globalization.CultureInfo.
         InvariantCulture).StartsWith("second-", StringComparison.Ordinal))
        return (int) Int64.Parse(StringUtil.SubstringFrom(lockTimeout,"second-".Length));
      else if(lockTimeout.ToLower(System.Globalization.CultureInfo.
              InvariantCulture).Equals("infinite"))
        return -1;
      else
        return 0;
    }
    public ObjectList GetNamespaces()
    {
      return namespaces;
    }
    public int GetNamespaceCount()
    {
      return namespaces.Count;
    }
    public void AddNamespace(XmlAttribute attribute)
    {
      namespaces.Add(attribute);
    }
    public void RemoveNamespace(string prefix)
    {
      // The prefix is compared with case-sensitive Equals.
      for(int i = 0;i < namespaces.Count;i++)
      {
			  if(((XmlAttribute) namespaces[i]).GetPrefix().Equals(prefix))
          namespaces.RemoveAt(i);
      }
    }
    /// <summary>
    /// Ensures some declaration maps to DAV:; if none does, it adds an entry with prefix "xmlns"
    /// and URI DAV:. GetNamespacePrefix skips that prefix, so elements stay unprefixed in that
    /// case.
    /// </summary>
    protected internal virtual void EnsureDavNamespace()
    {
      for(int i = 0;i < namespaces.Count;i++)
      {
			  XmlAttribute attr = (XmlAttribute) namespaces[i];
		    if(DavNamespace.Equals(attr.GetNamespaceUri()))
          return;
      }
      namespaces.Add(new XmlAttribute(DavNamespace,XmlnsPrefix));
    }
    protected internal string BuildNamespaceDeclarations()
    {
      TextBuilder builder = new TextBuilder();
      // Called first so the generated root element declares DAV: even when the caller added no
      // namespaces.
      EnsureDavNamespace();
      try {
        for(int i = 0;i < namespaces.Count;i++)
        {
			    XmlAttribute attr = (XmlAttribute) namespaces[i];
          // Each declaration is preceded by a space because the result is appended directly after
          // the root element name inside its start tag.
          builder.Append(" " + attr.ToString());
        }
      }
      catch(OAuthException){}
      return builder.Build();
    }
    #endregion


    #region PropertyColl
    public ResourceProperty GetProperty(int index)
    {
      // Throws code 202 for an index outside the list; a null slot in range is filled with an
      // empty property before being returned.
      EnsurePropertyExists(index);
      return (ResourceProperty)properties[index];
    }
    internal void EnsurePropertyExists(int index)
    {
      if(index<0 || index>=properties.Count)
      {
        throw new OAuthException(202, "Invalid DAVPropertyIndex.");
      }
      if(properties[index] == null)
      {
        properties.SetAt(new ResourceProperty(), index);
      }
    }
    internal void ClearProperties()
    {
      properties.Clear();
    }
    public ObjectList GetProperties()
    {
      return properties;
    }
    public int GetPropertyCount()
    {
      return properties.Count;
    }
    internal void ResizeProperties(int size)
    {
      // Shrinking, or keeping the same size, goes through SetSize. Growing appends empty
      // ResourceProperty objects, so with 2 entries and size 5, three are added at indexes 2 to 4.
      if(size <= properties.Count)//Existing data, or valid, indexed placeholder
      {
        properties.SetSize(size);
      }
      else/*Create empty PropertyIDs to fill out the collection properly*/
      {
        for(int i = properties.Count;i<size;i++)
        {
          properties.Add(new ResourceProperty());
        }
      }
    }

    public void AddProperty(ResourceProperty property)
    {
      properties.Add(property);
    }

    public void RemoveProperty(int index)
    {
      properties.RemoveAt(index);
    }
  #endregion
    #region ResourceColl
    public DavResource GetResource(int index)
    {
      // Same pattern as GetProperty: an out-of-range index throws code 202 and a null slot becomes
      // an empty DavResource.
      EnsureResourceExists(index);
      return (DavResource)resources[index];
    }
    private void EnsureResourceExists(int index)
    {
      if(index < 0 || index >= GetResourceCount())
      {
        throw new OAuthException(202, "Invalid DAVResourceIndex.");
      }
      if(resources[index] == null)
      {
        resources.SetAt(new DavResource(), index);
      }
    }
    public ObjectList GetResources()
    {
      return resources;
    }
    public int GetResourceCount()
    {
      return resources.Count;
    }
  #endregion


    // Methods
    protected internal async override Task<string> ResolvePropertyAsync(ConfigLine e)
    {

    #region PropertyColl

      // Each branch handles one configuration name; a name not listed here, or an operation a
      // branch does not handle (such as setting IsDir or DirListContentLength), falls through to
      // the base resolver.
      if (e.Is("MaxResources"))
      {
        if (!e.IsGet())
        {// @set

          // The integer value is cast to int, so any value is accepted, including -1 for no limit
          // and 0 to store no entries.
          maxResources = (int)e.GetIntValue();
          return "";
        }
        else// @get
        {

          return maxResources.ToString();
        }
      }
      else if (e.Is("IsDir"))
      {
        if (e.IsGet())
        {// @get

          // Resource index comes from the configuration line; an invalid index throws through
          // EnsureResourceExists.
          int index = e.GetIndex();
          EnsureResourceExists(index);
          return ((DavResource)resources[index]).IsDirectory().ToString();
        }
      }
      else if (e.Is("QueryPropertyNames"))
      {
        if (!e.IsGet())
        {// @set

          // Setting replaces the whole list; the value is split on commas, so "a:x,b:y" yields two
          // names.
          propertyNames.Clear();
          string[] names = StringUtil.Split(e.GetValue(), ",",true);
          for (int i = 0; i < names.Length; i++)
            propertyNames.Add(names[i]);
          return "";
        }
        else// @get
        {

          // Rejoins the names with commas and no spaces; an empty list gives "".
          System.Text.StringBuilder result = new System.Text.StringBuilder();
          if (propertyNames.Count() > 0)
          {
            result.Append(propertyNames.Get(0));
            for (int i = 1; i < propertyNames.Count(); i++)
            {
              result.Append(",");
              result.Append(propertyNames.Get(i));
            }

          }
          return result.ToString();
        }
      }
      else if (e.Is("XChildCount"))
      {
        if (e.IsGet())
        {// @get

          int count = xmlParser.GetChildCount();
          return count.ToString();
        }
        return "";
      }
      else if (e.Is("XChildName"))
      {
        if (e.IsGet())
        {// @get

          int index = e.GetIndex();
          // An out-of-range child index returns "" instead of throwing, unlike the resource and
          // property lookups.
          if (index < 0 || index >= xmlParser.GetChildCount())
            return "";
          return ((JsonNode)xmlParser.GetChildren()[index]).GetName();
        }
        return "";
      }
      else if (e.Is("XChildXText"))
      {
        if (e.IsGet())
        {//@ get

          int index = e.GetIndex();
          if (index < 0 || index >= xmlParser.GetChildCount())
            return "";
          return ((JsonNode)xmlParser.GetChildren()[index]).GetXText();
        }
        return "";
      }
      else if (e.Is("XElement"))
      {
        if (e.IsGet())
        {// @get

          return xmlParser.GetElement();
        }
        return "";
      }
      else if (e.Is("XParent"))
      {
        if (e.IsGet())
        {// @get

          return xmlParser.GetParent();
        }
        return "";
      }
      else if (e.Is("XPath"))
      {
        if (e.IsGet())//get
          return xmlParser.GetPath();
        else//set
          xmlParser.SetPath(e.GetRawValue());
        return "";
      }
      else if (e.Is("XSubTree"))
      {
        if (e.IsGet())
        {// @get

          return xmlParser.GetSubTree();
        }
        return "";
      }
      else if (e.Is("XText"))
      {
        if (e.IsGet())
        {// @get

          return xmlParser.GetText();
        }
        return "";
      }
      else if (e.Is("TransferredDataLimit"))
      {
        if (e.IsGet())
        {
          //get
          long limit = GetTransferredDataLimit();

          return limit.ToString();
        }
        else
          SetTransferredDataLimit(e.GetLongValue()); //set
        return "";
      }
      else if (e.Is("DirListContentLength"))
      {
        if (e.IsGet())
        {// @get

          return dirListContentLength;
        }

      }
	  #endregion
    // Configuration names not handled above are resolved by the base class.
    return await base.ResolvePropertyAsync(e);
    }

    public int FindPropertyIndex(string name)
    {
      // Matching ignores case, and calling GetProperty fills any null slots it passes with empty
      // properties.
      for(int id=0; id<properties.Count; id++) {
        if(StringUtil.EqualsIgnoreCase(name,GetProperty(id).GetName()))
          return id;
      }
      return -1;
    }

    public int FindEmptyPropertyIndex()
    {
      // Returns the first slot whose name is empty, ignoring its value; -1 when every slot has a
      // name.
      for(int id=0; id<properties.Count; id++) {
        if(StringUtil.EqualsIgnoreCase("",GetProperty(id).GetName()))
          return id;
      }
      return -1;
    }

    /// <summary>
    /// Reuses an existing property with the same name, otherwise an empty slot with an empty value,
    /// otherwise appends a new DAV: property with operation 0. The loop checks each slot in order
    /// and takes the first one whose name and value are both empty.
    /// </summary>
    public async Task SetPropertyAsync(string name, string value)
    {
      int id = FindPropertyIndex(name);
      if (id == -1)
      {
        for (int ix = 0; ix < properties.Count; ix++)
        {
          if (StringUtil.EqualsIgnoreCase("",GetProperty(ix).GetName()) && GetProperty(ix).GetValue().Equals(""))
          {
            id = ix;
            break;
          }
        }
      }
      if (id == -1)
        properties.Add(new ResourceProperty(DavNamespace, name, 0, "",value, ""));
      else
      {
        // A reused slot keeps its namespace and operation; only its name and value change.
        GetProperty(id).SetName(name);
        GetProperty(id).SetValue(value);
      }
    }

    /// <summary>
    /// Synchronous twin of SetPropertyAsync with the same slot selection.
    /// </summary>
    public void SetProperty(string name, string value)
    {
      int id = FindPropertyIndex(name);
      if (id == -1)
      {
        for (int ix = 0; ix < properties.Count; ix++)
        {
          if (StringUtil.EqualsIgnoreCase("",GetProperty(ix).GetName()) && GetProperty(ix).GetValue().Equals(""))
          {
            id = ix;
            break;
          }
        }
      }
      if (id == -1)
        properties.Add(new ResourceProperty(DavNamespace, name, 0, "",value, ""));
      else
      {
        GetProperty(id).SetName(name);
        GetProperty(id).SetValue(value);
      }
    }

    public async Task AddNamespaceAsync(string prefix, string namespaceUri)
    {
      // XmlAttribute takes the namespace URI first and the prefix second.
      namespaces.Add(new XmlAttribute(namespaceUri,prefix));
    }

    public void AddNamespaceDeclaration(string prefix, string namespaceUri)
    {
      namespaces.Add(new XmlAttribute(namespaceUri,prefix));
    }
  
    public async Task<string> GetPropertyAsync(string name)
    {
      for(int id=0; id<properties.Count; id++) {
        // Matching here is case-sensitive, unlike FindPropertyIndex, and the first matching slot
        // wins.
        if(GetProperty(id).GetName().Equals(name))
          return GetProperty(id).GetValue();
      }
      // An unmatched name raises NoSuchPropertyCode rather than returning null.
      throw new OAuthException(NoSuchPropertyCode, "No such property: " + name + ".");
    }

    /// <summary>
    /// Synchronous twin of GetPropertyAsync with the same matching and error.
    /// </summary>
    public string GetPropertyValue(string name)
    {
      for(int id=0; id<properties.Count; id++) {
        if(GetProperty(id).GetName().Equals(name))
          return GetProperty(id).GetValue();
      }
      throw new OAuthException(NoSuchPropertyCode, "No such property: " + name + ".");
    }

    public override async Task ResetAsync()
    {
      Reset();
    }

    /// <summary>
    /// Resets the base request, sets a 60-second timeout and clears headers, lock fields, content
    /// type, depth, overwrite, properties, namespaces and query names. The resource list and
    /// maxResources are not touched.
    /// </summary>
    protected internal void Reset()
    {
      base.ResetRequest();
      SetTimeout(60);
      otherHeaders = copyBody = lockToken = lockScope = lockType = lockOwner = lockTimeout = "";
      contentType = "";
      depth = 0;
      overwrite=false;
      properties.Clear();
      namespaces.Clear();
      propertyNames.Clear();
      dirListContentLength="";
    }
	
    public void SetOverwrite(bool value)
    {
      overwrite = value;
    }
    public bool GetOverwrite()
    {
      return overwrite;
    }
    public async Task LockAsync(string url)
    {
      TextBuilder headers = CreateRequestBuilder();
      AppendDepthHeader(headers);
      if(lockTimeout.Length>0) headers.Append("Timeout: ").Append(lockTimeout).Append("\r\n");
      // When a token is already held, it is sent in an If header and, at the next step, no
      // lockinfo body is sent, so the request refreshes the existing lock.
      if(lockToken.Length>0) headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
      PrepareRequest();
      base.SetUrl(url);
      SetHttpMethod("LOCK");
      base.SetRequestUri(headers.Build());
      if(lockToken.Length == 0)
        SetPostData(StringUtil.GetBytes(BuildLockBody()));
      try
      {
        // Method and post data are cleared whether or not the transfer throws, so they do not
        // carry over into the next request.
        await base.TransferAsync(2);//doTransfer
      }
      finally
      {
        SetHttpMethod("");
        SetPostData(Defaults.EmptyBytes);
      }
      // Only 200 or 201 counts as success; any other status throws UnknownResponseCode with the
      // status line.
      if(GetStatusCode(GetStatusLine()).Equals("200") ||
		    GetStatusCode(GetStatusLine()).Equals("201"))
      {
        XmlParser response = new XmlParser(null, syncRoot);
        await response.ParseAsync(textEncoding.Decode(GetTransferredData()),true);
		    // "[1]" selects the first child of locktype, whose element name is the type, such as
		    // write; each lock field is overwritten by the server's value or set to "" when the
		    // path is absent.
		    if(response.HasPath("/prop/lockdiscovery/activelock/locktype/[1]"))
        {
          response.SetPath("/prop/lockdiscovery/activelock/locktype/[1]");
          lockType = response.GetElementName();
        }
        else
          lockType = "";
		    if(response.HasPath("/prop/lockdiscovery/activelock/lockscope/[1]"))
        {
          response.SetPath("/prop/lockdiscovery/activelock/lockscope/[1]");
          lockScope = response.GetElementName();
        }
        else
          lockScope = "";
		    if(response.HasPath("/prop/lockdiscovery/activelock/owner/href"))
        {
          response.SetPath("/prop/lockdiscovery/activelock/owner/href");
          lockOwner = response.GetText();
        }
        else
          lockOwner = "";
		    if(response.HasPath("/prop/lockdiscovery/activelock/timeout"))
        {
          response.SetPath("/prop/lockdiscovery/activelock/timeout");
          lockTimeout = response.GetText();
        }
        else
          lockTimeout = "";
		    // A successful LOCK must return a token; without one the call throws
		    // LockTokenMissingCode after the other fields have already been updated.
		    if(response.HasPath("/prop/lockdiscovery/activelock/locktoken/href"))
        {
          response.SetPath("/prop/lockdiscovery/activelock/locktoken/href");
          lockToken = response.GetText();
        }
		    else
          throw new OAuthException(LockTokenMissingCode,
                  "Server did not return a locktoken value.");
        response = null;
      }
      else
        throw new OAuthException(UnknownResponseCode,
                "Unknown server response: " + GetStatusLine() + ".");
    }
	
    public async Task UnlockAsync(string url)
    {
      TextBuilder headers = CreateRequestBuilder();
      // The stored token is sent, and cleared once UNLOCK succeeds.
      if(lockToken.Length>0) headers.Append("Lock-Token: <").Append(lockToken).Append(">\r\n");
      PrepareRequest();
      base.SetRequestUri(headers.Build());
      base.SetUrl(url);
      SetHttpMethod("UNLOCK");
      try
      {
        await base.TransferAsync(2);//doTransfer
      }
      finally
      {
        SetHttpMethod("");
      }
      // Reached only when the transfer returned without throwing.
      lockToken = "";
    }
	
    /// <summary>
    /// Creates a collection; a 207 reply is treated as a failure and throws ServerErrorCode with
    /// the status line.
    /// </summary>
    public async Task MakeCollectionAsync(string url)
    {
      PrepareRequest();
      base.SetRequestUri(CreateRequestBuilder().Build());
      base.SetUrl(url);
      SetHttpMethod("MKCOL");
      try
      {
        await base.TransferAsync(2);//doTransfer
      }
      finally
      {
        SetHttpMethod("");
      }
      if(GetStatusCode(GetStatusLine()).Equals("207"))
        throw new OAuthException(ServerErrorCode ,
                "Server error: " + GetStatusLine());
    }
	
    public async Task GetResourceAsync(string url)
    {
      try
      {
        PrepareRequest();
        // The content type is applied to the base request only for this transfer and cleared in
        // the finally block.
        base.SetContentType(contentType);
        base.SetRequestUri(CreateRequestBuilder().Build());
        base.SetUrl(url);
        await base.TransferAsync(1);//doTransfer
      }
      finally
      {
        base.SetContentType("");
      }
      // Runs only after a successful transfer and replaces requestBody with the downloaded bytes.
      requestBody = GetTransferredData();
    }
	
    public async Task UploadAsync(string url)
    {
      try
      {
        PrepareRequest();
        SetPostData(requestBody);
        base.SetRequestUri(CreateRequestBuilder().Build());
        // The URL is passed to TransferFileAsync rather than set with SetUrl; post data is cleared
        // afterward even on failure.
        await base.TransferFileAsync(url);//doTransferFile
      }
      finally
      {
        SetPostData(Defaults.EmptyBytes);
      }
    }
	
    public async Task PostAsync(string url)
    {
      try
      {
        PrepareRequest();
        // Both the form content type and post data are restored to empty after the transfer,
        // whether or not it throws.
        SetFormContentType(contentType);
        SetPostData(requestBody);
        base.SetRequestUri(CreateRequestBuilder().Build());
        await base.TransferFileFormAsync(url);//doTransferFileForm
      }
      finally
      {
        SetFormContentType("");
        SetPostData(Defaults.EmptyBytes);
      }
    }
    public async Task CopyAsync(string sourceUrl,string destinationUrl)
    {
      await CopyOrMoveAsync("COPY", sourceUrl, destinationUrl);
    }
    public async Task MoveAsync(string sourceUrl, string destinationUrl)
    {
      await CopyOrMoveAsync("MOVE", sourceUrl, destinationUrl);
    }
    /// <summary>
    /// Same flow as MakeCollectionAsync with DELETE; a 207 multistatus reply throws
    /// ServerErrorCode.
    /// </summary>
    public async Task DeleteAsync(string url)
    {
      PrepareRequest();
      base.SetRequestUri(CreateRequestBuilder().Build());
      base.SetUrl(url);
      SetHttpMethod("DELETE");
      try
      {
        await base.TransferAsync(2);//doTransfer
      }
      finally
      {
        SetHttpMethod("");
      }
      if(GetStatusCode(GetStatusLine()).Equals("207"))
        throw new OAuthException(ServerErrorCode ,
                "Server error: " + GetStatusLine());
    }
	
    public async Task PropFindNamesAsync(string url)
    {
    string prefix,body;
      prefix = GetNamespacePrefix();
      // Builds a propname request using the DAV prefix and declarations, asking the server for
      // property names only.
      body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + prefix + 
                        PropFindElement + BuildNamespaceDeclarations() + "><" + 
                         prefix + "propname/></" + 
                        prefix + "propfind>";
      await SendXmlRequestAsync(url,"PROPFIND",body);
    }
	
    public async Task PropFindPropsAsync(string url)
    {
      // The body is built before SendXmlRequestAsync runs, which matters because that method
      // empties the properties and namespaces the body is built from.
      await SendXmlRequestAsync(url,"PROPFIND",BuildPropFindBody());
    }
    public async Task PatchPropertiesAsync(string url)
    {
      // BuildPropPatchBody throws NoPropertyOperationCode before any request is sent when no
      // property has an operation.
      await SendXmlRequestAsync(url,"PROPPATCH",BuildPropPatchBody());
    }
    public async Task PropFindAllAsync(string url)
    {
      // IsEnumerating is reset in a finally block, so it does not stay true if the request throws.
      IsEnumerating = true;
      resources.Clear();
      string body = "";
      // With no extra names the body stays "", so an empty body is sent. Otherwise each name is
      // written as an element after allprop, for example "x:foo" becomes "<x:foo/>".
      if(propertyNames.Count() > 0)
      {
        TextBuilder builder = new TextBuilder();
        builder.Append(XmlDeclaration);
        string prefix = GetNamespacePrefix();
        builder.Append("<" + prefix + PropFindElement + BuildNamespaceDeclarations() + ">")
               .Append("<" + prefix + "allprop/>");
        for(int i = 0; i < propertyNames.Count(); i++)
        {
          builder.Append("<").Append(propertyNames.Get(i)).Append("/>");
        }
        builder.Append("</" + prefix + "propfind>");
        body = builder.Build();
      }
      try
      {
        await SendXmlRequestAsync(url,"PROPFIND",body);
      }
      finally
      {
        IsEnumerating = false;
      }
    }
    /// <summary>
    /// Sends HEAD. A failure carrying a 404 status returns false and any other failure is rethrown;
    /// otherwise only a 200 status returns true, so 204 returns false.
    /// </summary>
    public async Task<bool> ExistsAsync(string url)
    {
      PrepareRequest();
      base.SetRequestUri(CreateRequestBuilder().Build());
      base.SetUrl(url);
      SetHttpMethod("HEAD");
      try
      {
        try
        {
          await base.TransferAsync(3);//doTransfer
        }
        catch(OAuthException)
        {
          if(!StringUtil.IsBlank(GetStatusLine()) &&
             GetStatusCode(GetStatusLine()).Equals("404"))
            return false;
          throw;
        }
      }
      finally
      {
        SetHttpMethod("");
      }
      return GetStatusCode(GetStatusLine()).Equals("200");
    }
    /// <summary>
    /// Sends any method with an optional body encoded with textEncoding; an empty body sends no
    /// post data.
    /// </summary>
    public virtual async Task SendAsync(string method, string url, string body)
    {
      try
      {
        PrepareRequest();
        SetHttpMethod(method);
        SetFormContentType(contentType);
        base.SetRequestUri(CreateRequestBuilder().Build());
        base.SetUrl(url);
        if(body.Length > 0)
          SetPostData(textEncoding.Encode(body));
        await base.TransferAsync(2);//doTransfer
        // The parser is reset after every transfer, so the X* properties reflect only this
        // response and are empty when it is not XML.
        await xmlParser.ResetAsync();
        // The DOM is loaded only when the response content type contains text/xml or
        // application/xml and BodyBuilder reports a nonzero document type.
        if(GetResponseContentType().Contains("text/xml") || GetResponseContentType().Contains("application/xml"))
        {
          BodyBuilder document = new BodyBuilder();
          document.Parse(textEncoding.Decode(GetTransferredData()));
          if(document.GetDocumentType()!=0)
          {
            xmlParser.SetBuildDom(true);
            await xmlParser.LoadAsync(document.GetContent());
          }
        }
      }
      finally
      {
        SetFormContentType("");
        SetHttpMethod("");
        SetPostData(Defaults.EmptyBytes);
      }
    }
    /// <summary>
    /// Starts from the extra header lines and adds "Cache-Control: no-cache" whenever a proxy
    /// server is configured.
    /// </summary>
    protected internal TextBuilder CreateRequestBuilder()
    {
      TextBuilder headers = new TextBuilder(otherHeaders);
      if(GetHandlerConfig().GetProxyServer().Length > 0)
        headers.Append("Cache-Control: no-cache\r\n");
      return headers;
    }
    private async Task CopyOrMoveAsync(string method, string sourceUrl, string destinationUrl)
    {
      TextBuilder headers = CreateRequestBuilder();
      // The destination is URL-encoded only when URL encoding is enabled.
      headers.Append("Destination: ").Append(IsUrlEncodingEnabled() ? StringUtil.EncodeUrl(destinationUrl): destinationUrl).Append("\r\n");
      AppendDepthHeader(headers);
      // "Overwrite: T" is sent only when overwrite is true; otherwise no Overwrite header is sent.
      if(overwrite)
        headers.Append("Overwrite: ").Append("T").Append("\r\n");
      if(lockToken.Length>0)
        headers.Append("If: (<").Append(lockToken).Append(">)\r\n");
      if(copyBody.Length > 0)
        SetPostData(StringUtil.GetBytes(copyBody));
      PrepareRequest();
      SetHttpMethod(method);
      base.SetUrl(sourceUrl);
      base.SetRequestUri(headers.Build());
      try
      {
        await base.TransferAsync(2);//doTransfer
      }
      finally
      {
        SetHttpMethod("");
      }
      // As with DELETE, a 207 reply throws ServerErrorCode.
      if(GetStatusCode(GetStatusLine()).Equals("207"))
        throw new OAuthException(ServerErrorCode ,
                "Server error: " + GetStatusLine());
    }

    /// <summary>
    /// Builds the lockinfo body. Only the standard values exclusive, shared and write get the DAV
    /// prefix; with prefix "D:", scope exclusive gives
    /// "&lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;", while other values such as
    /// "x:custom" are written unchanged.
    /// </summary>
    private string BuildLockBody()
    {
      TextBuilder body = new TextBuilder();
      string prefix = GetNamespacePrefix();
      body
           .Append(XmlDeclaration)
           .Append("<" + prefix +
            LockInfoElement + BuildNamespaceDeclarations() + ">");
      if(lockScope.Length>0)
      {
        string scope = lockScope;
        if(scope.Equals(ExclusiveScope) || scope.Equals(SharedScope))
          scope = prefix + scope;
        body
            .Append("<" + prefix + "lockscope>")
              .Append("<").Append(scope).Append("/>")
            .Append("</" + prefix + "lockscope>");
      }
      if(lockType.Length>0)
      {
        string type = lockType;
        if(type.Equals(WriteLockType))
          type = prefix + type;
        body
            .Append("<" + prefix + "locktype>")
              .Append("<").Append(type).Append("/>")
            .Append("</" + prefix + "locktype>");
      }
      // The owner element is written even when lockOwner is empty.
      body
          .Append("<" + prefix + "owner>")
            .Append("<" + prefix + "href>").Append(lockOwner).Append("</" + prefix + "href>")
          .Append("</" + prefix + "owner>");
      body.Append("</" + prefix + "lockinfo>");
      return body.Build();
    }
    /// <summary>
    /// Returns the prefix plus a colon, for example "D:", from a DAV: declaration whose prefix is
    /// neither empty nor "xmlns"; the loop does not stop, so the last such declaration wins, and ""
    /// is returned when none qualifies.
    /// </summary>
    protected internal virtual string GetNamespacePrefix()
    {
    string prefix="";
    XmlAttribute attr;
      for(int id=0; id<namespaces.Count; id++) {
        attr= (XmlAttribute)namespaces[id];
        if(attr.GetNamespaceUri().Equals(DavNamespace) &&
           attr.GetPrefix().Length>0 &&
		   !attr.GetPrefix().Equals(XmlnsPrefix))
          prefix = ((XmlAttribute)namespaces[id]).GetPrefix() + ":";
      }
      return prefix;
    }
    /// <summary>
    /// Indexed by property operation: 1 gives set and 2 gives remove; 0 is None and is never
    /// written.
    /// </summary>
    private static string[] PatchOperationNames = new string[]{"","set","remove"};
    private string BuildPropFindBody()
    {
      TextBuilder body = new TextBuilder();
      body.Append(XmlDeclaration);
      string prefix = GetNamespacePrefix();
      body.Append("<" + prefix + PropFindElement + BuildNamespaceDeclarations() + ">");
      // With no properties the request asks for allprop; otherwise it lists each property as an
      // empty element under prop.
      if(properties.Count == 0)
      {
        body.Append("<" + prefix + "allprop/>");
      }
      else
      {
        body.Append("<" + prefix + "prop>");
        for(int id=0; id<properties.Count; id++) {
          ResourceProperty property = GetProperty(id);
          body
             .Append("<")
              .Append(
                (property.GetNamespace().Length > 0) ? GetPrefixForNamespace(property.GetNamespace()) : prefix)
              .Append(property.GetName() + "/>");
        }
        body.Append("</" + prefix + "prop>");
      }
       body.Append("</" + prefix + "propfind>");
      return body.Build();
    }

    /// <summary>
    /// Returns the first declaration matching the URI whose prefix is not "xmlns", with a colon
    /// appended; an undeclared namespace yields "", leaving the element unprefixed.
    /// </summary>
    private string GetPrefixForNamespace(string namespaceUri)
    {
    XmlAttribute attr;
      for(int id=0; id<namespaces.Count; id++)
      {
        attr = (XmlAttribute)namespaces[id];
        if(attr.GetNamespaceUri().Equals(namespaceUri) && !attr.GetPrefix().Equals(XmlnsPrefix))
          return attr.GetPrefix() + ":";
      }
      return "";
    }
    private string BuildPropPatchBody()
    {
    TextBuilder body = new TextBuilder();
    string prefix = GetNamespacePrefix();
    string value;
      body.Append(XmlDeclaration);
      body.Append("<" + prefix + PropertyUpdateElement + BuildNamespaceDeclarations() + ">");
      bool hasOperation=false;
      // For example, a property with operation 1, name "status", value "draft", no namespace and
      // prefix "D:" produces "<D:set><D:prop><D:status>draft</D:status></D:prop></D:set>"; an
      // empty value produces a self-closing element instead.
      for(int id=0; id<properties.Count; id++) {
        int operation = GetProperty(id).GetOperation();
		    if(operation!=None)
        {
          hasOperation=true;
          ResourceProperty property = GetProperty(id);
          body
            .Append("<" + prefix + PatchOperationNames[operation] + ">")
			  .Append("<" + prefix + PropElement + ">")
			    .Append("<").Append((property.GetNamespace().Length > 0) ? GetPrefixForNamespace(property.GetNamespace()) : prefix)
				  .Append(property.GetName());
          if(property.GetValue().Length>0)
          {
              value=property.GetValue();
              body
                .Append(">" + value + "</")
                  .Append((property.GetNamespace().Length > 0) ? GetPrefixForNamespace(property.GetNamespace()) : prefix)
                  .Append(property.GetName() + ">");
          }
          else
            body.Append("/>");
          body.Append("</" + prefix + PropElement + ">").Append("</" + prefix + PatchOperationNames[operation] + ">");
        }
      }
      // A PROPPATCH with nothing to set or remove is rejected here, before any request is sent.
      if(!hasOperation)
        throw new OAuthException(NoPropertyOperationCode ,
                "PatchProperties cannot be performed when no property operations are specified.");
      body.Append("</" + prefix + PropertyUpdateElement + ">");
      return body.Build();
    }
	

    // Methods
    protected internal async Task SendXmlRequestAsync(string url, string method, string body)
    {
      PrepareRequest();
      TextBuilder headers = CreateRequestBuilder();
      AppendDepthHeader(headers);
      base.SetRequestUri(headers.Build());
      // Every XML request is sent as UTF-8 text/xml, matching the GetUtf8Bytes encoding of the
      // body.
      SetContentTypeHeader("text/xml; charset=\"utf-8\"");
      SetHttpMethod(method);
      base.SetUrl(url);
      SetPostData(StringUtil.GetUtf8Bytes(body));
      // The properties and namespaces are emptied and the multistatus parser reset before the
      // transfer, so parsing of this response starts from empty state; callers must therefore
      // build the body before calling.
      currentOperation = Active;
      properties.SetSize(0);
      namespaces.Clear();
      await multistatusParser.ResetAsync();
    try
    {
      await base.TransferAsync(2);//doTransfer
    }
    finally
    {
      SetPostData(Defaults.EmptyBytes);
      SetHttpMethod("");
      // Restored even when the transfer throws, so later transfers are not fed to the multistatus
      // parser.
      currentOperation = None;
    }
    }

    protected internal void PrepareRequest()
    {
    // Snapshots the settings that ResetRequest would discard, resets the request, then restores
    // them; if cloning the handler config throws, config stays null and the reset config is kept.
    HttpHandlerConfig config=null;
    string from = GetFrom();
      try
      {
        config = (HttpHandlerConfig)GetHandlerConfig().Clone();
      }
      catch(Exception) {}

      int authScheme = GetAuthScheme();
      string accept = GetAccept();
      string incomingAuthorization = GetIncomingAuthorization();
      string sessiondat = base.GetSessionData();
      ObjectList cookies = new ObjectList();
      // Cookies are copied into a new list before the reset so they can be restored after it.
      cookies.AddRange(GetCookies());
      base.ResetRequest();
      SetFrom(from);
      // Credentials come from this class's fields, so values set through the overridden setters
      // take effect on every request.
      base.SetUserName(userName);
      base.SetPassword(password);
      SetAuthScheme(authScheme);
      SetAccept(accept);
      SetIncomingAuthorization(incomingAuthorization);
      base.SetSessionData(sessiondat);
      SetCookies(cookies);
      if(config!=null)
        SetHandlerConfig(config);
    }
    private void ParseResponseChunk(string data)
    {
      // Parsing is incremental: each call hands one chunk of text to the parser.
      multistatusParser.Feed(data);
    }
    // Helpers
    public async override Task OnTransferAsync(int index,long length, byte[] bytes) {
      if(events!=null) {      
        // Transfer progress is reported for every chunk, before and regardless of response
        // parsing.
        events.FireTransfer(index,length,(transferProgress[index].GetPercentDone(length)),bytes); 
      } 	   
      try
      {
        // Only index 1 of an active XML request with a 2xx status is parsed; for example, a 207
        // multistatus qualifies because its code starts with "2".
        if(index == 1 &&
           currentOperation==Active &&
		       GetStatusCode(GetStatusLine()).StartsWith("2", StringComparison.Ordinal))
        {
			    try
          {
            // Each chunk is converted to a string on its own before being fed to the parser.
            string document = StringUtil.GetString(bytes);
			      ParseResponseChunk(document);
          }
          catch(OAuthException ex){
		    	  // Parse errors are reported through ReportError instead of ending the transfer;
		    	  // any other OAuthException raised in this block is caught and ignored.
		    	  ReportError(ex);
		    	}	
        }
      }
      catch(OAuthException){}
    }
    //events
    public override void OnConnectionStatus(string connectionId, int statusCode, string description, string serverCertificate)
    {
    	if(events!=null)
    	{
        // The server certificate argument is not forwarded to the event.
        events.FireConnectionStatus(connectionId,statusCode,description);
      }
    }	
    public override async Task OnConnectedAsync(int connectionId, string host) {
    if (events != null)
    {
        events.FireConnected(connectionId, host);
    } 
    }
    public override async Task OnDisconnectedAsync(int connectionId, string host) {
      // The base handler runs before the event is fired.
      await base.OnDisconnectedAsync(connectionId,host);
    if (events != null)
    {
        events.FireDisconnected(connectionId, host);
    } 
    }	
    public override void OnHeader(string field, string value) {
    // Headers are forwarded only when innerRequest is null.
    if(events != null && innerRequest == null) {
      events.FireHeader(field,value);
    }  
    }
    public override void OnRedirect(string location, bool[] accept) {
    if(events != null) {      
      events.FireRedirect(location,accept);
    }  
    }
    public override void OnStatus(string httpVersion, int statusCode, string description) {
    if(events != null) {      
      events.FireStatus(httpVersion,statusCode,description);
    } 
    }
    public override void OnLog(int level, string logType, string message) {
    if(events != null) {      
      events.FireLog(level,logType,message);
    }  
    }
    public override void OnStartTransfer(int direction) {
    if(events != null) {      
      events.FireStartTransfer(direction);
    } 
    }
    public override void OnEndTransfer(int direction) {
    if(events != null) {      
      events.FireEndTransfer(direction);
    }  
    }	  
    public override void OnError(int errorCode, string errorDescription) {
    if(events != null) {            
      events.FireError(errorCode,errorDescription);
    } 
    }
    public override void OnSetCookie(string name, string value, string expires, 
                               string domain, string path, bool secure) {
    // Like headers, cookies are forwarded only when innerRequest is null.
    if(events != null && innerRequest == null) {      
      events.FireSetCookie(name, value, expires, 
                              domain, path, secure);
    } 
    }	
    public void OnResourceProperties(string resourceUri, string resourceProperties)
    {
      if(events != null) {      
        events.FireResourceProperties(resourceUri,resourceProperties); 
      } 
    }
    public virtual void AddDirListEntry(string resourceUri, string displayName, 
                               string resourceType, long contentLength, string lastModified, string eTag,
                               bool isDir)
    {
		// With maxResources 2, the third and later entries are not stored; with 0, none are
		// stored. The event still fires for every entry.
		if(maxResources==-1 || (maxResources>0 && resources.Count<maxResources))
		{
			DavResource resource = new DavResource(resourceUri,displayName, 
                              resourceType,contentLength,lastModified,eTag,isDir);
        resources.Add(resource);
    }
    // Updated for every entry, including ones not stored because of the limit.
    dirListContentLength = contentLength.ToString();
      if(events != null) {      
        events.FireDirList(resourceUri,displayName, 
                           resourceType,contentLength,lastModified,eTag);
      }
    }	

}
}
