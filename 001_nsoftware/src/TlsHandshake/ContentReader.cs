/*
 * Runs HTTP requests and parses the response body as XML through a DocumentLoader or as JSON
 * through a JsonPathReader, then answers queries from whichever parser last ran. Each public
 * request method passes a numeric request code to PerformRequestAsync. That method navigates to
 * the URL, performs the request, and picks a parser by looking for "xml" or "json" in GetAccept();
 * if neither appears, the body goes to the characters event. UseXml records which parser ran, and
 * the query methods branch on it. Callbacks are forwarded to an IXmlEvents handler only when the
 * constructor's first argument implements that interface.
 */
namespace TlsHandshake {

using System;

internal class ContentReader : HttpConnection, IRemoteCommands, IAsyncStringOps {
  /// <summary>
  /// Named values for the 0 to 3 range that SetProcessingOptions accepts.
  /// </summary>
  protected internal const int ModeDefault = 0;
  protected internal const int ModeBasic = 1;
  protected internal const int ModeExtended = 2;
  protected internal const int ModeFull = 3;

  /// <summary>
  /// XML parser whose state the query methods read while UseXml is true.
  /// </summary>
  protected internal DocumentLoader XmlEngine;

  private JsonPathReader _jsonReader;

  private IXmlEvents _events;

  /// <summary>
  /// Path checked after each parse, where an empty string skips the check. On a match, the matched
  /// node's text is thrown as a MailException with code 0.
  /// </summary>
  private string _pendingText;

  /// <summary>
  /// Kept within 0 to 3 by SetProcessingOptions. ProcessJson passes it to the JSON reader, and
  /// ProcessXml maps it to a maximum depth.
  /// </summary>
  private int _processingOptions;
  /// <summary>
  /// Starts true, so queries go to XmlEngine until ProcessJson runs.
  /// </summary>
  protected internal bool UseXml = true;

  public ContentReader(object e, object o) : base(e, o) {
    // When e does not implement IXmlEvents, _events stays null and every event forwarder below
    // returns without doing anything.
    if (e is IXmlEvents) _events = (IXmlEvents)e;
    XmlEngine = new DocumentLoader(this, _pMe);
    _jsonReader = new JsonPathReader(this, _pMe);
    InitDefaults();
  }

  /// <summary>
  /// Sets the same defaults that InterruptAsync restores, apart from its base call and the parser
  /// resets.
  /// </summary>
  private void InitDefaults() {
    SetRangeOffset(-1);
    _pendingText = "";
    _processingOptions = 0;
    SetBody(LicenseChecker.Empty);
    SetUserAgent("text/xml");
    _2(60);
  }

  public override void Dispose3(bool e) {
    if (XmlEngine != null) XmlEngine.Dispose();
    if (_jsonReader != null) _jsonReader.Dispose();
    base.Dispose3(e);
  }

  /// <summary>
  /// An entry where IsFlag() is true is a read and returns the current value as text. Any other
  /// entry applies its value and returns "". Keys not matched here are passed to the base class.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task<string> HandleRequestAsync(ConfigEntry e) {
    if (e.KeyEquals("From")) {
      if (e.IsFlag()) return base.GetRequestMethod() ?? "";
      base.SetRequestMethod(e.GetRawValue());
    }
    else if (e.KeyEquals("CacheContent")) {
      // A bool prints as "True" or "False".
      if (e.IsFlag()) return XmlEngine.GetCollectText().ToString() ?? "";
      XmlEngine.SetCollectText(e.GetBool());
    }
    else if (e.KeyEquals("ParseJSON")) {
      if (e.IsFlag()) return "";
      // Setting ParseJSON parses the current body as JSON at once; the entry's value is not read.
      ProcessJson();
    }
    else if (e.KeyEquals("AttachedFile")) {
      if (e.IsFlag()) return _3zj();
      _YND(e.GetValue());
    }
    else if (e.KeyEquals("StringProcessingOptions")) {
      if (e.IsFlag()) return GetProcessingOptions().ToString() ?? "";
      // Values outside 0 to 3 throw from SetProcessingOptions, and the old setting is kept.
      SetProcessingOptions(e.GetInt());
    }
    else return await base.HandleRequestAsync(e).ConfigureAwait(false);
    return "";
  }

  /// <summary>
  /// The base RespondToChallengeAsync(4) runs after the body is cleared and before the user agent
  /// is set again. Both parsers are reset last, so queries made after the await see empty parsers.
  /// </summary>
  public override async System.Threading.Tasks.Task InterruptAsync() {
    SetRangeOffset(-1);
    _pendingText = "";
    _processingOptions = 0;
    SetBody(LicenseChecker.Empty);
    await base.RespondToChallengeAsync(4).ConfigureAwait(false);
    SetUserAgent("text/xml");
    _2(60);
    await XmlEngine.ReadAllAsync().ConfigureAwait(false);
    _jsonReader._6Xe();
  }

  public override async System.Threading.Tasks.Task FetchAsync(string e) {
    await PerformRequestAsync(e, 1).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task PutAsync(string e) {
    await PerformRequestAsync(e, 2).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task DeleteAsync(string e) {
    await PerformRequestAsync(e, 5).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task HeadAsync(string e) {
    await PerformRequestAsync(e, 7).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task OptionsAsync(string e) {
    await PerformRequestAsync(e, 8).ConfigureAwait(false);
  }

  /// <summary>
  /// o is the request code: 1 from FetchAsync, 2 from PutAsync, 5 from DeleteAsync, 7 from
  /// HeadAsync and 8 from OptionsAsync.
  /// </summary>
  private async System.Threading.Tasks.Task PerformRequestAsync(string e,
    int o) {
    // A request failure is held instead of thrown, so any body that did arrive is still parsed and
    // its events raised before the error surfaces.
    MailException error = null;
    NavigateTo(e);
    try {
      await RespondToChallengeAsync(o).ConfigureAwait(false);
    }
    catch (MailException ex) {
      error = ex;
    }
    try {
      // The match is ordinal and case-sensitive, and "xml" is checked first: a value containing
      // both "xml" and "json" goes to ProcessXml.
      if (GetAccept().IndexOf("xml", StringComparison.Ordinal) >= 0) {
        ProcessXml();
      }
      else if (GetAccept().IndexOf("json", StringComparison.Ordinal) >= 0) {
        ProcessJson();
      }
      else {
        await OnCharactersAsync(StringUtil._wf(GetRequestBody(), _fiE()),
          _NRH()).ConfigureAwait(false);
      }
    }
    catch (MailException) {
      // When both the request and the parse fail, the parse error is dropped and the request error
      // is rethrown below. A parse failure on its own propagates from here.
      if (error == null) throw;
    }
    if (error != null) throw error;
  }

  public async System.Threading.Tasks.Task<string> ReadTextAsync(string e) {
    return UseXml ? XmlEngine.GetAttribute(e) : "";
  }

  /// <summary>
  /// Switches queries to JSON, resets the reader, applies the options and loads the body text. If
  /// _pendingText is non-empty and _NwF finds it, the reader is positioned there with _V7F, and
  /// _WPD() becomes the exception message.
  /// </summary>
  private void ProcessJson() {
    UseXml = false;
    _jsonReader._6Xe();
    _jsonReader._nqj(_processingOptions);
    _jsonReader._0sI(StringUtil._FXI(GetRequestBody()));
    if ((_pendingText.Length > 0) && _jsonReader._NwF(_pendingText)) {
      _jsonReader._V7F(_pendingText);
      throw new MailException(0, _jsonReader._WPD());
    }
  }

  /// <summary>
  /// Attribute text exists only in XML mode; in JSON mode this returns "".
  /// </summary>
  public string ReadText(string e) {
    if (!UseXml) return "";
    return XmlEngine.GetAttribute(e);
  }

  public async System.Threading.Tasks.Task<bool> IsValidAsync(string e) {
    return UseXml ? XmlEngine.HasElement(e) : _jsonReader._NwF(e);
  }

  protected internal void ProcessXml() {
    UseXml = true;
    XmlEngine.ReadAll();
    // Options 0 and 1 give a max depth of 0, and options 2 and 3 give 1.
    XmlEngine.SetMaxDepth((_processingOptions <= 1) ? 0 : 1);
    XmlEngine.WriteText(StringUtil._FXI(GetRequestBody()));
    // Same pending-path check as ProcessJson, using XPath matching on the loaded document.
    if ((_pendingText.Length > 0) && XmlEngine.HasXPathMatch(_pendingText)) {
      XmlEngine.ValidateXPath(_pendingText);
      throw new MailException(0, XmlEngine.GetNodeInnerText());
    }
  }

  public async System.Threading.Tasks.Task<bool> HasEntryAsync(string e) {
    return UseXml ? XmlEngine.CanAcceptChild(e) : _jsonReader._3fc(e);
  }

  public bool IsValid(string e) {
    if (!UseXml) return _jsonReader._NwF(e);
    return XmlEngine.HasElement(e);
  }

  /// <summary>
  /// Reads XmlEngine whatever the current mode is.
  /// </summary>
  public bool IsComplete() {
    return XmlEngine.WasDomBuilt();
  }

  public bool HasEntry(string e) {
    if (!UseXml) return _jsonReader._3fc(e);
    return XmlEngine.CanAcceptChild(e);
  }

  public bool IsEmpty() {
    if (!UseXml) return _jsonReader._nxE();
    return XmlEngine.IsBuildingDom();
  }

  public void SetComplete(bool e) {
    XmlEngine.SetDomWasBuilt(e);
  }

  public int GetProcessingOptions() {
    return _processingOptions;
  }

  /// <summary>
  /// The flag goes to both parsers, so it still holds after the mode switches.
  /// </summary>
  public void SetOptionFlag(bool e) {
    XmlEngine.SetBuildDom(e);
    _jsonReader._WAg(e);
  }

  public void SetProcessingOptions(int e) {
    // For example, -1 or 4 throws code 202 and leaves the previous value unchanged.
    if ((e < 0) || (e > 3)) {
      throw new MailException(202, "StringProcessingOptions may be "
        + "set to 0, 1, 2, or 3.");
    }
    _processingOptions = e;
  }

  public Common.ObjectList GetNodes() {
    return UseXml ? XmlEngine.GetNamespaceList() : new Common.ObjectList();
  }

  /// <summary>
  /// In JSON mode, each PathNode is wrapped in an XmlNode so callers get one result type.
  /// GetName7() is the third constructor argument, GetRawName() is set as content, and the
  /// remaining arguments are empty strings, empty lists and zeros.
  /// </summary>
  public Common.ObjectList GetElements() {
    if (UseXml) return XmlEngine.GetElements();
    Common.ObjectList nodes = _jsonReader._PIj();
    Common.ObjectList ret = new Common.ObjectList();
    for (int ctr = 0; ctr < nodes.Count; ctr++) {
      PathNode that = (PathNode)(nodes[ctr]);
      XmlNode stat =
        new XmlNode(null, "", that.GetName7(), "", "", new Common.ObjectList(),
        new Common.ObjectList(), 0, 0);
      stat.SetContent(that.GetRawName());
      ret.Add(stat);
    }
    return ret;
  }

  public string GetLocalName() {
    return (!UseXml) ? _jsonReader._DwH() : XmlEngine.GetNodeValue();
  }

  public void SetNamespacePrefix(string e) {
    // The four namespace and identifier setters accept only values for which StringUtil._Hch
    // returns true; any other value throws with code _AQF.
    if (!StringUtil._Hch(e)) throw new MailException(_AQF, "Not yet implemented.");
  }

  public string GetRawText() {
    return UseXml ? XmlEngine.GetNodeLocalName() : "";
  }

  public void SetNamespaceUri(string e) {
    if (!StringUtil._Hch(e)) throw new MailException(_AQF, "Not yet implemented.");
  }

  public string GetValue() {
    return UseXml ? XmlEngine.GetParentValue() : _jsonReader._ANG();
  }

  public string GetFileName() {
    return UseXml ? XmlEngine.GetCurrentXPath() : _jsonReader._Wlb();
  }

  /// <summary>
  /// Repositions the active parser with the same call the parse steps use to select a pending-path
  /// match.
  /// </summary>
  public void WriteContent(string e) {
    if (UseXml) XmlEngine.ValidateXPath(e);
    else _jsonReader._V7F(e);
  }

  public string GetPrefix() {
    return UseXml ? XmlEngine.GetNodeNamespace() : "";
  }

  public void SetSystemId(string e) {
    if (!StringUtil._Hch(e)) throw new MailException(_AQF, "Not yet implemented.");
  }

  public string GetTail() {
    return UseXml ? XmlEngine.GetNodeRawValue() : _jsonReader._xyE();
  }

  public string GetError() {
    return UseXml ? XmlEngine.GetNodeInnerText() : _jsonReader._WPD();
  }

  public void SetPublicId(string e) {
    if (!StringUtil._Hch(e)) throw new MailException(_AQF, "Not yet implemented.");
  }

  public Common.ObjectList GetAttributeNodes() {
    return UseXml ? XmlEngine.GetAttributeList() : new Common.ObjectList();
  }

  public string GetPendingText() {
    return _pendingText;
  }

  public void SetPendingText(string e) {
    _pendingText = e;
  }

  /// <summary>
  /// Each forwarder awaits its IXmlEvents method only when _events is set. Forwarders given no
  /// token pass _NRH() instead.
  /// </summary>
  public override async System.Threading.Tasks.Task ReportStatusAsync(int e,
    string o) {
    if (_events != null) await _events.FireConnected(e, o, _NRH()).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task WaitForReplyAsync(int e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireStartTransfer(e, o).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task WriteBlockAsync(
    int e, long o, int @as, byte[] by,
    System.Threading.CancellationToken ce) {
    if (_events != null) {
      await _events.FireTransfer(e, o, @as, by,
        ce).ConfigureAwait(false);
    }
  }

  public override async System.Threading.Tasks.Task ReadHeaderAsync(int e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireEndTransfer(e, o).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task SendRequestAsync(
    string e, int o, string @as, string by,
    System.Threading.CancellationToken ce) {
    if (_events != null) {
      await _events.FireConnectionStatus(e, o, @as,
        ce).ConfigureAwait(false);
    }
  }

  public override async System.Threading.Tasks.Task SendFlagsAsync(string e,
    bool[] o, System.Threading.CancellationToken @as) {
    if (_events != null) await _events.FireRedirect(e, o, @as).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task SendResponseAsync(int e,
    string o) {
    if (_events != null) await _events.FireDisconnected(e, o, _NRH()).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task ApplyCredentialsAsync(
    string e, string o, System.Threading.CancellationToken @as) {
    // Header events are also suppressed while _1TB is non-null; the cookie forwarder below follows
    // the same rule.
    if (_events != null && _1TB == null) await _events.FireHeader(e, o, @as).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task OpenConnectionAsync(
    string e, string o, string @as, string by, string ce, bool dn,
    System.Threading.CancellationToken @do) {
    if (_events != null && _1TB == null) await _events.FireSetCookie(e, o, @as, by, ce,
      dn, @do).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task OnErrorAsync(int e,
    string o, System.Threading.CancellationToken @as) {
    if (_events != null) await _events.FireError(e, o, @as).ConfigureAwait(false);
  }

  public override void RaiseError(int e, string o) {
    // Blocks the caller until the asynchronous error event completes.
    if (_events != null) Common.SyncExtensions.WaitSync(_events.FireError(e, o, _NRH()));
  }

  public override async System.Threading.Tasks.Task ExecuteCommandAsync(string e,
    int o, string @as, System.Threading.CancellationToken by) {
    if (_events != null) await _events.FireStatus(e, o, @as, by).ConfigureAwait(false);
  }

  public override async System.Threading.Tasks.Task ExchangeAsync(
    int e, string o, string @as,
    System.Threading.CancellationToken by) {
    if (_events != null) {
      await _events.FireLog(e, o, @as, by).ConfigureAwait(false);
    }
  }

  public override void RaiseLog(int e, string o, string @as) {
    // Synchronous log variant, which blocks on the async event in the same way.
    if (_events != null) Common.SyncExtensions.WaitSync(_events.FireLog(e, o, @as,
      _NRH()));
  }

  public virtual async System.Threading.Tasks.Task OnCharactersAsync(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireCharacters(e, o).ConfigureAwait(false);
  }

  /// <summary>
  /// Both interfaces route through the virtual OnCharactersAsync, so one override in a subclass
  /// covers both.
  /// </summary>
  System.Threading.Tasks.Task IRemoteCommands.RemoveFile(string e,
    System.Threading.CancellationToken o) {
    return OnCharactersAsync(e, o);
  }

  System.Threading.Tasks.Task IAsyncStringOps.DeleteFile(string e,
    System.Threading.CancellationToken o) {
    return OnCharactersAsync(e, o);
  }

  public virtual async System.Threading.Tasks.Task CreateDirectory(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireComment(e, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task ChangeAttributes(string e,
    string o, string @as, bool by,
    System.Threading.CancellationToken ce) {
    if (_events != null) {
      await _events.FireEndElement(e, o, @as, by,
        ce).ConfigureAwait(false);
    }
  }

  public virtual async System.Threading.Tasks.Task CopyFile(string e,
    System.Threading.CancellationToken o) {
    // This one-argument overload raises an end-element event with empty strings for the other
    // parts and false for the flag.
    if (_events != null) await _events.FireEndElement("", e, "", false, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task RemoveDirectory(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireEndPrefixMapping(e, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task ExecuteCommand(string e,
    string[] o, System.Threading.CancellationToken @as) {
    if (_events != null) await _events.FireEvalEntity(e, o, @as).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task OnIgnorableWhitespaceAsync(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireIgnorableWhitespace(e, o).ConfigureAwait(false);
  }

  /// <summary>
  /// Both interfaces route through the virtual OnIgnorableWhitespaceAsync, so one override covers
  /// both.
  /// </summary>
  System.Threading.Tasks.Task IRemoteCommands.ChangeDirectory(string e,
    System.Threading.CancellationToken o) {
    return OnIgnorableWhitespaceAsync(e, o);
  }

  System.Threading.Tasks.Task IAsyncStringOps.MoveFile(string e,
    System.Threading.CancellationToken o) {
    return OnIgnorableWhitespaceAsync(e, o);
  }

  public virtual async System.Threading.Tasks.Task ListDirectory(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FireMeta(e, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task GetFileSize(string e,
    System.Threading.CancellationToken o) {
    if (_events != null) await _events.FirePI(e, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task RenameFile(string e,
    string o, System.Threading.CancellationToken @as) {
    if (_events != null) await _events.FireSpecialSection(e, o, @as).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task OpenFile(string e,
    string o, string @as, bool by,
    System.Threading.CancellationToken ce) {
    if (_events != null) {
      await _events.FireStartElement(e, o, @as, by,
        ce).ConfigureAwait(false);
    }
  }

  public virtual async System.Threading.Tasks.Task RenameFile(string e,
    System.Threading.CancellationToken o) {
    // This one-argument overload raises a start-element event, filling the other parts the same
    // way as the one-argument CopyFile.
    if (_events != null) await _events.FireStartElement("", e, "", false, o).ConfigureAwait(false);
  }

  public virtual async System.Threading.Tasks.Task CopyFile(string e,
    string o, System.Threading.CancellationToken @as) {
    if (_events != null) await _events.FireStartPrefixMapping(e, o, @as).ConfigureAwait(false);
  }

  /// <summary>
  /// Both session hooks finish at once without doing any work.
  /// </summary>
  public async System.Threading.Tasks.Task ConnectSession(
    System.Threading.CancellationToken e) {
  }

  public async System.Threading.Tasks.Task DisconnectSession(
    System.Threading.CancellationToken e) {
  }
}
}
