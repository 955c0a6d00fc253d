/*
 * Extends HttpEngine so that the response body is parsed after each request according to its
 * content type. XML goes into XmlBackend, JSON into the JsonCache dom, and any other body is
 * passed as one string to OnCharacters. The UseXml flag records which parser last ran, and most
 * accessors dispatch on it, returning empty values for XML-only features in JSON mode. A non-empty
 * cacheKey works as an error probe: if that path exists in the parsed response, it is selected and
 * its text is thrown as an EngineException2. Engine and parser callbacks are relayed to the owning
 * object when that object implements IRestComponent.
 */
using System;
using System.Text;

namespace FtpClient {
  /*
   * SessionHandler Class
   * 
   * Purpose:
   *   Sends requests and exposes the response through XML or JSON parsing.
   * 
   */
  sealed partial class SessionHandler : HttpEngine, IMimeMessage, ICacheAccess {
    /// <summary>
    /// UseXml starts true and is switched by PrepareXmlCache and ParseJSON, so accessors answer
    /// from the parser that handled the latest response.
    /// </summary>
    protected internal XmlTextParser XmlBackend;
    private JsonCache dom;
    private IRestComponent listener;
    private string cacheKey;
    protected internal bool UseXml = true;
    /// <summary>
    /// Kept in the range 0 to 3 by SetProcessingOptions. The JSON parser receives it unchanged,
    /// while XML receives a reduced 0 or 1.
    /// </summary>
    private int processingOptions = 0;

    /*
     * Constructor.
     */

    public SessionHandler(Object mainClass, Object eventInterface) : base(mainClass, eventInterface) {
      // listener stays null when mainClass does not implement IRestComponent, and every On* relay
      // then does nothing.
      if (mainClass is IRestComponent) listener = (IRestComponent) mainClass;
      // initiate our XML processing object
      XmlBackend = new XmlTextParser(this, syncRoot);
      // our JSON processing object
      dom = new JsonCache(this, syncRoot);
      // start from default values
      try {
        // Reset uses XmlBackend and dom, so both must exist before this call. An EngineException2
        // raised while applying defaults during construction is ignored.
        Reset();
      }
      catch (EngineException2) {
      }
    }

    /*
     * Dispose() method that overrides the base Dispose()
     */
    public override void Dispose(bool logRelease) {
      // Both parsers are released before the base engine is disposed.
      if (XmlBackend != null) {
        XmlBackend.Dispose();
      }
      if (dom != null) {
        dom.Dispose();
      }

      base.Dispose(logRelease);
    }

    /*
     * Various inherited abstract class implementations
     */
    protected internal override string ReadOption(SettingAccessor cfg) {
      // Each option returns its current value when cfg.IsQuery() is true and is written otherwise.
      // A handled write falls through to return an empty string.
      if (cfg.Is("From")) {
        if (cfg.IsQuery()) return base.GetSender() ?? "";
        base.SetSender(cfg.GetString());
      }
      else if (cfg.Is("CacheContent")) {
        if (cfg.IsQuery()) return XmlBackend.GetCacheContent().ToString() ?? "";
        XmlBackend.SetCacheContent(cfg.GetBool());
      }
      else if (cfg.Is("ParseJSON")) {
        // ParseJSON is write-only: setting it re-parses the current response as JSON whatever its
        // content type, and a query returns an empty string.
        if (!cfg.IsQuery()) {
          ParseJSON();
        }
      }
      else if (cfg.Is("AttachedFile")) {
        if (cfg.IsQuery()) return GetAttachment();
        this.SetAttachment(cfg.GetFileName());
      }
      else if (cfg.Is("StringProcessingOptions")) {
        if (cfg.IsQuery()) return GetProcessingOptions().ToString() ?? "";
        SetProcessingOptions(cfg.GetInt());
      }
      // not handled by this class, send to base class
      else {
        return base.ReadOption(cfg);
      }

      // base class will throw exceptions if necessary
      return "";
    }

    /*
     * method Reset()
     * 
     * Purpose:
     *   Restores default settings.
     */
    public override void Reset() {
      // Defaults are a timeout of -1, an empty cacheKey, processing option 0, the default headers
      // and an Accept of text/xml.
      base.SetTimeout(-1L);
      cacheKey = "";
      processingOptions = 0;
      base.ConfigDefaultHeaders(ISyncRootProvider.DefaultHeaders);
      base.SendMessage(4);

      base.SetAccept("text/xml");

      // Fully clear both parser implementations, our private instances
      XmlBackend.ResetForNewInput();
      // Both parsers are cleared so that no tree from an earlier response survives the reset.
      dom.Reset();
    }

    /// <summary>
    /// The three public starters differ only in the action code handed to the base SendMessage: 1,
    /// 2 and 5.
    /// </summary>
    public override void StartRequest(string url) {
      SendMessage(url, 1);
    }

    public override void StartUpload(string url) {
      SendMessage(url, 2);
    }

    public override void StartSecure(string url) {
      SendMessage(url, 5);
    }

    private void SendMessage(string url, int action) {
      EngineException2 exception = null;
      // store URL
      base.SetUrl(url);

      // send message through base implementation
      try {
        // A send failure is held rather than thrown, so the response body, which may describe the
        // error, is still parsed and its events are raised.
        base.SendMessage(action);
      }
      catch(EngineException2 e) {
        exception = e;
      }

      // If parsing also fails after a send failure, the send failure is the one thrown. A parsing
      // failure surfaces only when the send succeeded.
      try {
        // Content types are matched by substring, and xml is tested first, so a type containing
        // both xml and json is parsed as XML.
        if(GetContentType().IndexOf("xml", StringComparison.Ordinal) > -1) {
          // use XML setup
          PrepareXmlCache();
        }
        else if(GetContentType().IndexOf("json", StringComparison.Ordinal) > -1) {
          // use JSON setup
          ParseJSON();
        }
        else {
          // Other content is decoded with the response charset and delivered in one OnCharacters
          // call; no tree is built and UseXml keeps its previous value.
          OnCharacters(ByteArrayHelper.BytesToString(this.ResponseText(), this.GetResponseCharset()));
        }
      }
      catch(EngineException2 e) {
        // we already have an exception, ignore the new one
        if(exception == null)
          throw e;
      }

      // see if we have exceptions to deal with
      if(exception != null)
        throw exception;
    }

    /*
     * Wrappers around implementation publics
     */
    protected internal void PrepareXmlCache() {
      this.UseXml = true;
      XmlBackend.ResetForNewInput();
      // Options 0 and 1 map to XML string option 0, and 2 and 3 map to 1. For example,
      // processingOptions 2 gives XML option 1, while JSON would receive 2.
      XmlBackend.SetStringOptions(processingOptions <= 1 ? 0 : 1);
      // The XML parser reads the body through the default string conversion, not through the
      // response charset used for non-XML content.
      XmlBackend.AppendLiteral(ByteArrayHelper.BytesToDefaultString(this.ResponseText()));
      // set the starting element path
      if (cacheKey.Length > 0) {
        // When the cacheKey path exists, the response is treated as an error document and the
        // selected node's text becomes the exception message. When the path is absent, parsing
        // completes normally.
        if (XmlBackend.HasPath(cacheKey)) {
          XmlBackend.ValidatePath(cacheKey);
          // we have an error
          throw new EngineException2(0, XmlBackend.GetNodeText());
        }
      }
    }

    private void ParseJSON() {
      this.UseXml = false;
      dom.Reset();
      dom.SetStringOptions(processingOptions);
      dom.Parse(ByteArrayHelper.BytesToDefaultString(this.ResponseText()));
      // set starting node
      if (cacheKey.Length > 0) {
        // The same error probe as in the XML case, applied to the JSON tree.
        if (dom.HasPath(cacheKey)) {
          dom.SelectPath(cacheKey);
          // we have an error
          throw new EngineException2(0, dom.GetNodeText());
        }
      }
    }

    /// <summary>
    /// GetValue, GetContent, GetBody, GetEntries and GetHeaders have no JSON counterpart and return
    /// empty values when UseXml is false.
    /// </summary>
    public string GetValue(string path) {
      // we can only provide results for XML evaluation
      return (this.UseXml ? XmlBackend.LookupAttribute(path) : "");
    }

    public bool HasEntry(string path) {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.ExistsPath(path) : dom.HasPath(path));
    }

    public bool IsStale(string path) {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.TrySelectPath(path) : dom.AttributeExists(path));
    }

    /// <summary>
    /// HasPendingData and SetIgnoreCase always work on XmlBackend, whatever UseXml holds.
    /// </summary>
    public bool HasPendingData() {
      return XmlBackend.IsWellFormed();
    }

    public void SetIgnoreCase(bool newVal) {
      XmlBackend.SetWellFormed(newVal);
    }

    public bool IsCached() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetBuildTree() : dom.GetBuildTree());
    }

    /// <summary>
    /// Applies to both parsers so the setting holds for whichever one handles the next response,
    /// while IsCached reads only the active parser.
    /// </summary>
    public void SetEnabled(bool newVal) {
      XmlBackend.SetBuildTree(newVal);
      dom.SetBuildTree(newVal);
    }

    public int GetProcessingOptions() {
      return processingOptions;
    }

    public void SetProcessingOptions(int newVal) {
      // A value outside 0 to 3 raises error 202 and leaves the current value unchanged.
      if (newVal < 0 || newVal > 3)
        throw new EngineException2(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
      else
        processingOptions = newVal;
    }

    public DirEntryList2 GetEntries() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetNamespaceList() : new DirEntryList2());
    }

    public DirEntryList2 GetItems() {
      if (this.UseXml) {
        return XmlBackend.GetNodeAttributes();
      }

      // JSON-based, need to create from individual node objects
      DirEntryList2 nodeList = dom.GetNodes();
      DirEntryList2 retVal = new DirEntryList2();
      // Each JSON node is wrapped in an XmlNode that carries only its name and text, so callers
      // get the same element type in both modes. Namespace, prefix and attribute lists stay empty.
      for (int i = 0; i < nodeList.Count; i++) {
        StoredItem aNode = (StoredItem)nodeList[i];
        XmlNode eNode = new XmlNode(null, "", aNode.GetName(), "", "", new DirEntryList2(), new DirEntryList2(), 0, 0);
        eNode.SetText(aNode.GetText());
        retVal.Add(eNode);
      }
      return retVal;
    }

    public string GetVersion() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetNodeName() : dom.GetNodeName());
    }

    public string GetContent() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetNodePrefix() : "");
    }

    public string GetCharset() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetParentName() : dom.GetParentName());
    }

    public string GetKeyName() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetLastValue() : dom.GetNodeValue());
    }

    /// <summary>
    /// Selects val as the path in the active parser. PrepareXmlCache and ParseJSON make the same
    /// call and read GetNodeText right after it.
    /// </summary>
    public void SetCharset(string val) {
      // determine active implemenation
      if(this.UseXml) {
        XmlBackend.ValidatePath(val);
      }
      else {
        dom.SelectPath(val);
      }
    }

    public string GetBody() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetNodeNamespace() : "");
    }

    public string GetHeaderText() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetTagText() : dom.GetTagText());
    }

    public string GetMessage() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetNodeText() : dom.GetNodeText());
    }

    public DirEntryList2 GetHeaders() {
      // determine active implemenation
      return (this.UseXml ? XmlBackend.GetAttributeList() : new DirEntryList2());
    }

    public string GetCacheKey() {
      return cacheKey;
    }

    /// <summary>
    /// cacheKey is read only by PrepareXmlCache and ParseJSON, so a change takes effect on the next
    /// parse, not on the tree already built.
    /// </summary>
    public void SetCacheKey(string val) {
      cacheKey = val;
    }

    public override void OnConnected(int statusCode, string description) {
      if (listener != null) {
        listener.FireConnected(statusCode, description);
      }
    }

    public override void OnStartTransfer(int direction) {
      if (listener != null) {
        listener.FireStartTransfer(direction);
      }
    }

    public override void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (listener != null) {
        listener.FireTransfer(direction, bytesTransferred, percentDone, text);
      }
    }

    public override void OnEndTransfer(int direction) {
      if (listener != null) {
        listener.FireEndTransfer(direction);
      }
    }

    /// <summary>
    /// The details argument is not forwarded to the listener.
    /// </summary>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string details) {
      if (listener != null) {
        listener.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void OnRedirect(string location, bool[] accept) {
      if (listener != null)
        listener.FireRedirect(location, accept);
    }

    public override void OnDisconnected(int statusCode, string description) {
      if (listener != null) {
        listener.FireDisconnected(statusCode, description);
      }
    }

    /// <summary>
    /// Header and cookie events are forwarded only while CustomEvent is null.
    /// </summary>
    public override void OnHeader(string field, string value) {
      if (listener != null && this.CustomEvent == null) {
        listener.FireHeader(field, value);
      }
    }

    public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (listener != null && this.CustomEvent == null) {
        listener.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }

    public override void OnError(int errorCode, string description) {
      if (listener != null) {
        listener.FireError(errorCode, description);
      }
    }

    public override void OnStatus(string httpVersion, int statusCode, string description) {
      if (listener != null) {
        listener.FireStatus(httpVersion, statusCode, description);
      }
    }

    public override void OnLog(int logLevel, string message, string logType) {
      if (listener != null) {
        listener.FireLog(logLevel, message, logType);
      }
    }

    /*
     * Parsing event implementations
     */
    public void OnCharacters(string val) {
      if (listener != null) {
        listener.FireCharacters(val);
      }
    }

    public void OnComment(string val) {
      if (listener != null) {
        listener.FireComment(val);
      }
    }

    public void OnEndElement(string uri, string localName, string name, bool nsSupported) {
      if (listener != null) {
        listener.FireEndElement(uri, localName, name, nsSupported);
      }
    }

    /// <summary>
    /// The name-only element events reuse the listener's full element events, passing localName
    /// with an empty uri and name and nsSupported set to false.
    /// </summary>
    public void OnEndElementName(string localName) {
      if (listener != null) {
        listener.FireEndElement("", localName, "", false);
      }
    }

    public void OnEndPrefixMapping(string val) {
      if (listener != null) {
        listener.FireEndPrefixMapping(val);
      }
    }

    public void OnEvalEntity(string val, string[] newVal) {
      if (listener != null) {
        listener.FireEvalEntity(val, newVal);
      }
    }

    public void OnIgnorableWhitespace(string val) {
      if (listener != null) {
        listener.FireIgnorableWhitespace(val);
      }
    }

    public void OnMeta(string val) {
      if (listener != null) {
        listener.FireMeta(val);
      }
    }

    public void OnProcessingInstruction(string val) {
      if (listener != null) {
        listener.FirePI(val);
      }
    }

    public void OnSpecialSection(string name, string val) {
      if (listener != null) {
        listener.FireSpecialSection(name, val);
      }
    }

    public void OnStartElement(string uri, string localName, string name, bool nsSupported) {
      if (listener != null) {
        listener.FireStartElement(uri, localName, name, nsSupported);
      }
    }

    public void OnStartElementName(string localName) {
      if (listener != null) {
        listener.FireStartElement("", localName, "", false);
      }
    }

    public void OnStartPrefixMapping(string val, string newVal) {
      if (listener != null) {
        listener.FireStartPrefixMapping(val, newVal);
      }
    }

    public void ClearProcessingInstruction() {
    }

    public void ClearComment() {
    }

  }
}
