/*
 * Sends HTTP request data in stages and hands each response to one of two parsing engines, chosen
 * by content type. Types containing "xml" go to the native engine and types containing "json" go
 * to the managed engine. Any other response is decoded to text and raised as a characters event.
 * The UseNative flag records which engine took the last response, and the read, status and list
 * accessors ask that engine. Connection callbacks and the form and OAuth interface methods are
 * forwarded to the owner only when it implements IXmlEvents. ResetAsync restores the defaults and
 * clears both engines.
 */
using System;

namespace FtpClient {
  internal sealed class WebTransferClient : HttpClientConnection, IFormDataSink, IOauthClient {
    protected internal NativeEngine Native;
    private ManagedEngine managed;
    /// <summary>
    /// Set only when the owner implements IXmlEvents. Every forwarding method checks it for null
    /// first, so with a plain owner all events are dropped.
    /// </summary>
    private IXmlEvents events; // event implementer
    /// <summary>
    /// When non-empty, this name is looked up in the engine right after each response is handed
    /// over. On a match, its value is written and an EngineException with the engine's error
    /// message is thrown.
    /// </summary>
    private string pendingUrl;
    /// <summary>
    /// Defaults to true. ExecuteNative sets it and ResetManaged clears it, so it always names the
    /// engine that handled the latest dispatch.
    /// </summary>
    protected internal bool UseNative = true; // use core component?
    /// <summary>
    /// Kept in 0..3 by SetProcessingOptions. The managed engine receives it unchanged, while the
    /// native engine receives it collapsed to a two-value mode.
    /// </summary>
    private int processingOptions = 0;

    public WebTransferClient(Object owner, Object context) : base (owner, context) {
      // The owner is checked once, so the event target is fixed for the life of this object.
      if (owner is IXmlEvents) events = (IXmlEvents)owner;
      Native = new NativeEngine(this, Handle);
      managed = new ManagedEngine(this, Handle);
      // Reset runs synchronously here. Only EngineException is swallowed, so construction still
      // succeeds when a reset stage fails, but other exception types propagate.
      try {
        CommandSender.RunSync(ResetAsync());
      }
      catch (EngineException) {
      }
    }

    /// <summary>
    /// Both engines are disposed before the base connection.
    /// </summary>
    public override void Dispose(bool disposing) {
      if (Native != null)
        Native.Dispose();
      if (managed != null)
        managed.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Five command names are handled here and every other name goes to the base class. A get
    /// returns the value as text. A set returns an empty string after applying it.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> ProcessCommand(CommandArgs args) {
      if (args.IsEqualTo("From")) {
        if (args.IsGet()) {
          return base.GetFrom() ?? "";
        }
        else {
          base.SetFrom(args.GetValue());
        }
      } else if (args.IsEqualTo("CacheContent")) {
        if (args.IsGet()) {
          // Formats the bool as "True" or "False".
          return Native.GetCacheContent().ToString() ?? "";
        }
        else {
          Native.SetCacheContent(args.GetBoolValue());
        }
      } else if (args.IsEqualTo("ParseJSON")) {
        if (!args.IsGet()) {
          // Setting ParseJSON to any value re-parses the current response bytes with the managed
          // engine. This can throw when pendingUrl matches.
          ResetManaged();
        }
      } else if (args.IsEqualTo("AttachedFile")) {
        if (args.IsGet()) {
          return ((FileAttachable)this).GetAttachedFile();
        }
        else {
          ((FileAttachable)this).SetAttachedFile(args.GetText());
        }
      } else if (args.IsEqualTo("StringProcessingOptions")) {
        if (args.IsGet()) {
          return GetProcessingOptions().ToString() ?? "";
        }
        else {
          // Out-of-range values are rejected with error 202. For example, a value of 5 leaves the
          // current setting unchanged.
          SetProcessingOptions(args.GetIntValue());
        }
      }
      else {
        var result = await base.ProcessCommand(args);
        return result;
      }
      return "";
    }

    /// <summary>
    /// Local state is cleared first, then base stage 4 runs, and only after that is the content
    /// type set to text/xml and the engines cleared.
    /// </summary>
    public override async System.Threading.Tasks.Task ResetAsync() {
      SetContentLength(-1L);
      pendingUrl = "";
      processingOptions = 0;
      SetAccessMode(ILicenseGate.Default);
      await base.RunStage(4);
      SetContentType("text/xml");
      await Native.ClearAsync();
      managed.Reset();
    }

    /// <summary>
    /// Header, body and footer map to stages 1, 2 and 5 of the shared SendPart path.
    /// </summary>
    public override async System.Threading.Tasks.Task SendHeader(string data) {
      await SendPart(data, 1);
    }

    public override async System.Threading.Tasks.Task SendBody(string data) {
      await SendPart(data, 2);
    }

    public override async System.Threading.Tasks.Task SendFooter(string data) {
      await SendPart(data, 5);
    }

    /// <summary>
    /// Stores the data, then runs the stage. Any transfer error is captured so the response is
    /// still dispatched. When both steps fail, the transfer error is the one thrown. A dispatch
    /// error surfaces only if the transfer succeeded.
    /// </summary>
    private async System.Threading.Tasks.Task SendPart(string data, int stage) {
      EngineException error = null;
      SetRequestData(data);
      try {
        await RunStage(stage);
      }
      catch (EngineException ex) {
        error = ex;
      }
      try {
        // The match is ordinal and case-sensitive, and xml is tested first. "text/xml;
        // charset=utf-8" goes to native, "application/json" goes to managed, and a type containing
        // both goes to native.
        if (GetResponseContentType().IndexOf("xml", StringComparison.Ordinal) >= 0) {
          ExecuteNative();
        }
        else if (GetResponseContentType().IndexOf("json", StringComparison.Ordinal) >= 0) {
          ResetManaged();
        }
        else {
          // Any other type is decoded with the response charset and raised through AuthorizeAsync
          // as a characters event.
          await AuthorizeAsync(ByteSlicer.ToText(GetResponseBytes(), GetCharset()));
        }
      }
      catch (EngineException ex) {
        if (error == null) throw ex;
      }
      if (error != null) throw error;
    }

    protected internal void ExecuteNative() {
      UseNative = true;
      Native.Reset();
      // Options 0 and 1 map to mode 0, and options 2 and 3 map to mode 1. For example, with an
      // option of 3 the native engine parses in mode 1.
      Native.SetParsingMode(this.processingOptions <= 1 ? 0 : 1);
      // The engine is told the byte length of the stored response, not a count of characters.
      Native.SetDataLength(ByteSlicer.GetLength(GetResponseBytes()));
      if (pendingUrl.Length > 0) {
        if (Native.CheckIndex(pendingUrl)) {
          Native.WriteValue(pendingUrl);
          throw new EngineException(0, Native.GetErrorMessage());
        }
      }
    }

    /// <summary>
    /// Mirrors ExecuteNative for the managed engine. It passes the full option value, and the name
    /// is tested with HasValue instead of CheckIndex.
    /// </summary>
    private void ResetManaged() {
      UseNative = false;
      managed.Reset();
      managed.SetParsingMode(this.processingOptions);
      managed.SetDataLength(ByteSlicer.GetLength(GetResponseBytes()));
      if (pendingUrl.Length > 0) {
        if (managed.HasValue(pendingUrl)) {
          managed.WriteValue(pendingUrl);
          throw new EngineException(0, managed.GetErrorMessage());
        }
      }
    }

    /// <summary>
    /// These async methods contain no await, so they complete synchronously with the active
    /// engine's answer.
    /// </summary>
    public async System.Threading.Tasks.Task<string> ReadValueAsync(string name) {
      return UseNative ? Native.ReadValue(name) : managed.ReadValue(name);
    }

    public async System.Threading.Tasks.Task<bool> HasValueAsync(string name) {
      return UseNative ? Native.HasValue(name) : managed.HasValue(name);
    }

    public async System.Threading.Tasks.Task<bool> HasHeaderAsync(string name) {
      return UseNative ? Native.HasHeader(name) : managed.HasHeader(name);
    }

    public bool GetNativeFlag() {
      return Native.GetOption();
    }
    public void SetNativeFlag(bool val) {
      Native.SetOption(val);
    }

    public bool HasPendingData() {
      return UseNative ? Native.HasPendingData() : managed.HasPendingData();
    }
    /// <summary>
    /// Applied to both engines so the flag holds whichever engine parses the next response.
    /// </summary>
    public void SetFlag(bool val) {
      Native.SetFlag(val);
      managed.SetFlag(val);
    }

    public int GetProcessingOptions() {
      return this.processingOptions;
    }
    public void SetProcessingOptions(int val) {
      if(val < 0 || val > 3) throw new EngineException(202,"StringProcessingOptions may be set to 0, 1, 2, or 3.");
      this.processingOptions = val;
    }

    public ObjectList GetHeaders() {
      // Headers come only from the native engine, so after a JSON response this returns an empty
      // list. GetBody, GetRawText and GetCookies return empty values in the same way.
      return UseNative ? Native.GetHeaders(): new ObjectList();
    }
    public ObjectList GetNodes() {
      if (UseNative) {
        return Native.GetNodes();
      }
      else {
        // In managed mode, each item is expected to be a ListItem. It is wrapped in an XmlNode2
        // that carries only its content type and buffered content, and every other field is left
        // empty or zero.
        ObjectList items = managed.GetItems();
        ObjectList nodes = new ObjectList();
        for(int i = 0; i < items.Count; i++) {
          ListItem entity = (ListItem)items[i];
          XmlNode2 node = new XmlNode2(null, "", entity.GetContentType(), "", "", new ObjectList(), new ObjectList(), 0,0);
          node.SetContent(entity.GetBuffered());
          nodes.Add(node);
        }
        return nodes;
      }
    }

    public string GetStatus() {
      return UseNative ? Native.GetStatus() : managed.GetStatus();
    }

    public string GetBody() {
      return UseNative ? Native.GetBody(): "";
    }

    public string GetHeaderText() {
      return UseNative ? Native.GetHeaderText() : managed.GetHeaderText();
    }

    public string GetStatusText() {
      return UseNative ? Native.GetStatusText() : managed.GetStatusText();
    }

    public void WriteValue(string val) {
      if (UseNative) {
        Native.WriteValue(val);
      } else {
        managed.WriteValue(val);
      }
    }

    public string GetRawText() {
      return UseNative ? Native.GetRawText() : "";
    }

    public string GetDataText() {
      return UseNative ? Native.GetDataText() : managed.GetDataText();
    }

    public string GetErrorMessage() {
      return UseNative ? Native.GetErrorMessage() : managed.GetErrorMessage();
    }

    public ObjectList GetCookies() {
      return UseNative ? Native.GetCookies() : new ObjectList();
    }

    public string GetPendingUrl() {
      return pendingUrl;
    }
    public void SetPendingUrl(string val) {
      pendingUrl = val;
    }

    /// <summary>
    /// The following overrides forward base connection callbacks to the owner's matching events
    /// unchanged.
    /// </summary>
    public override async System.Threading.Tasks.Task OnConnected(int statusCode, string description) {
      if (events != null) {
        events.FireConnected(statusCode, description);
      }
    }

    public override void OnStartTransfer(int direction) {
      if (events != null) {
        events.FireStartTransfer(direction);
      }
    }

    public override void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (events != null) {
        events.FireTransfer(direction, bytesTransferred, percentDone, text);
      }
    }
    public override void OnEndTransfer(int direction) {
      if (events != null) {
        events.FireEndTransfer(direction);
      }
    }

    /// <summary>
    /// The extra argument is not passed on.
    /// </summary>
    public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null) {
        events.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }
    public override void OnRedirect(string location, bool[] accept) {
      if (events != null)
        events.FireRedirect(location, accept);
    }

    public override async System.Threading.Tasks.Task OnDisconnected(int statusCode, string description) {
      if (events != null) {
        events.FireDisconnected(statusCode, description);
      }
    }
    public override void OnHeader(string field, string value) {
      // Header and cookie events are suppressed while an OutputStream is set.
      if (events != null && OutputStream == null) {
        events.FireHeader(field, value);
      }
    }
    public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null && OutputStream == null) {
        events.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }
    /// <summary>
    /// Forwarded as the owner's error event.
    /// </summary>
    public override void SetScope(int errorCode, string description) {
      if (events != null) {
        events.FireError(errorCode, description);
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

    /// <summary>
    /// The interface methods below map onto the owner's XML events. SetClientId and AuthorizeAsync
    /// raise characters, and SetPassword raises a comment.
    /// </summary>
    public void SetClientId(string text) {
      if (events != null) {
        events.FireCharacters(text);
      }
    }
    public async System.Threading.Tasks.Task AuthorizeAsync(string text) {
      if (events != null) {
        events.FireCharacters(text);
      }
    }
    public void SetPassword(string text) {
      if (events != null) {
        events.FireComment(text);
      }
    }
    /// <summary>
    /// AddField raises an end-element event with all four values passed through.
    /// </summary>
    public void AddField(string ns, string element, string qName, bool isEmpty) {
      if (events != null) {
        events.FireEndElement(ns, element, qName, isEmpty);
      }
    }

    /// <summary>
    /// SetRedirectUri and RefreshTokenAsync raise an end-element event with an empty namespace and
    /// qualified name and isEmpty false.
    /// </summary>
    public void SetRedirectUri(string element) {
      if (events != null) {
        events.FireEndElement("", element, "", false);
      }
    }
    public async System.Threading.Tasks.Task RefreshTokenAsync(string element) {
      if (events != null) {
        events.FireEndElement("", element, "", false);
      }
    }
    /// <summary>
    /// SetFileName raises end-prefix-mapping, AddFile raises entity evaluation, SetState raises
    /// ignorable whitespace, SetBoundary raises meta and SetCharset raises a processing
    /// instruction.
    /// </summary>
    public void SetFileName(string prefix) {
      if (events != null) {
        events.FireEndPrefixMapping(prefix);
      }
    }
    public void AddFile(string entity, string[] value) {
      if (events != null) {
        events.FireEvalEntity(entity, value);
      }
    }
    public void SetState(string text) {
      if (events != null) {
        events.FireIgnorableWhitespace(text);
      }
    }
    public void SetBoundary(string text) {
      if (events != null) {
        events.FireMeta(text);
      }
    }
    public void SetCharset(string text) {
      if (events != null) {
        events.FirePI(text);
      }
    }
    /// <summary>
    /// Forwarded as a special-section event with the section id and text.
    /// </summary>
    public void SetHeader(string sectionId, string text) {
      if (events != null) {
        events.FireSpecialSection(sectionId, text);
      }
    }
    /// <summary>
    /// AddFieldWithHeader raises a start-element event with all four values, while SetAuthUrl
    /// passes only the element name.
    /// </summary>
    public void AddFieldWithHeader(string ns, string element, string qName, bool isEmpty) {
      if (events != null) {
        events.FireStartElement(ns, element, qName, isEmpty);
      }
    }
    public void SetAuthUrl(string element) {
      if (events != null) {
        events.FireStartElement("", element, "", false);
      }
    }
    /// <summary>
    /// Forwarded as a start-prefix-mapping event with the prefix and its URI.
    /// </summary>
    public void SetValue(string prefix, string uri) {
      if (events != null) {
        events.FireStartPrefixMapping(prefix, uri);
      }
    }
    public void ClearTokens() {
    }
    public void Reset() {
    }
    public async System.Threading.Tasks.Task LogoutAsync()
    {
    }
  }
}
