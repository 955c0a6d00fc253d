/*
 * Posts form variables over an HTTP connection and passes connection events on to an owner.
 * Variables gathered in formVars go out in one of three layouts picked by SetEncodingType: a
 * url-encoded body, a multipart body built with the HttpEngine, or a query string appended to the
 * URL. The Execute methods all run through RunTransferAsync. For modes 1 and 2 it uses
 * currentAction, under a lock on _tFf, so that only one such action runs at a time. Every event
 * override forwards only when the owner implements IFtpEvents.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using nsoftware.async;

namespace FtpClient {
internal class FormPostClient : HttpConnection {
  // FormDataType constants
  protected internal const int EncodingUrlEncoded = 0;
  protected internal const int EncodingMultipart = 1;
  protected internal const int EncodingNone = 2;

  // InputDataType constants
  internal const int ModeUrlEncoded = 0;
  internal const int ModeMultipart = 1;
  internal const int ModeNone = 2;

  /// <summary>
  /// Zero while idle, otherwise the mode of the RunTransferAsync call now running; it is read and
  /// written only inside lock(_tFf).
  /// </summary>
  private int currentAction      = 0;
  private int encodingType        = 0;
  private HttpEngine engine;
  private IFtpEvents events;
  /// <summary>
  /// Slots may be null after SetFormVarCount grows the list; EnsureFormVar fills them on first
  /// access.
  /// </summary>
  private FtpHelpers.ObjectList formVars = new FtpHelpers.ObjectList();

  /// <summary>
  /// events stays null unless owner implements IFtpEvents, and then every event forward below does
  /// nothing.
  /// </summary>
  public FormPostClient(object owner, object config) : base(owner, config) {
    if (owner is IFtpEvents) {
      events = (IFtpEvents)owner;
    }

    // The engine gets a null owner; this class uses it only to assemble multipart parts and in
    // mode 2.
    engine = new HttpEngine(null, config);
    engine._2sE(-1);
  }

  public override void Dispose2(bool disposing) {
    if (engine != null) {
      engine.Dispose();
    }

    base.Dispose2(disposing);
  }

  public async System.Threading.Tasks.Task AddFormVarAsync(string name, string value) {
    formVars.Add(new FormVar(name, value));
  }

  public void AddFormVar(string name, string value) 
  {
    formVars.Add(new FormVar(name, value));
  }

  public override async System.Threading.Tasks.Task ExecuteAsync() 
  {

    await RunTransferAsync(0);
  }

  public override async System.Threading.Tasks.Task ExecuteFormAsync() 
  {

    await RunTransferAsync(2);
  }
 
  public async System.Threading.Tasks.Task ExecuteMultipartAsync() 
  {

    await RunTransferAsync(1);
  }

  public async System.Threading.Tasks.Task ExecuteCommandAsync(string text) 
  {

    _5UE(text);
    await RunTransferAsync(1);
  }
  
  /// <summary>
  /// Joins each pair as name=value with '&amp;' only between pairs, so two variables give
  /// name0=value0&amp;name1=value1 with no trailing '&amp;'; with no variables the result is empty.
  /// </summary>
  private string BuildQueryString() 
  {
  FtpHelpers.TextBuilder builder = new FtpHelpers.TextBuilder();
  
    for (int z = 0; z < GetFormVarCount(); z++) {
      FormVar formVar = GetFormVar(z);
      builder._jvF(StringUtil.Substring(3, formVar._UHd()));
      builder._Fne('=');
      builder._jvF(StringUtil.Substring(3, formVar._pDc()));
      if (z < GetFormVarCount() - 1) {
        builder._Fne('&');
      }
    }
    return builder._DHf();
  }
  
  protected internal override async 
  #pragma warning disable
  System.Threading.Tasks.Task<
  #pragma warning restore
  string> GetValueAsync(ConfigLine config) 
  {
    #pragma warning disable
    // The usePlatformURLEncoder setting is answered here: "false" when _odf() is true, otherwise
    // an empty string; every other setting is passed to the base class.
    return
    #pragma warning restore
    config._I0d("usePlatformURLEncoder") 
      ? config._odf() ? "false" : "" 
      : await base.GetValueAsync(config);
  }  

  public override async System.Threading.Tasks.Task SendLineAsync(string text) {

    _5UE(text);
    await base._ipE(1);
  }

  public override async System.Threading.Tasks.Task SendTextAsync(string text) 
  {

    _5UE(text);
    await base._ipE(3);
  }

  public override async System.Threading.Tasks.Task SendBodyAsync(string text) 
  {

    _5UE(text);
    await base._ipE(2);
  }
  
  public override async System.Threading.Tasks.Task SendRawAsync(string text) 
  {

    _5UE(text);
    await base._ipE(6);
  }

  /// <summary>
  /// Mode 0 goes straight to _WKB. Modes 1 and 2 first claim currentAction; any other value is
  /// treated like mode 1.
  /// </summary>
  public async System.Threading.Tasks.Task RunTransferAsync(int mode) 
  {
    if (mode == 0) {
      await _WKB();
      return;
    }
    
    lock(_tFf) {      
      // A second mode 1 or 2 call made while one is running throws code 143 at once instead of
      // waiting.
      if (currentAction != 0) {
        throw new OAuthException(143, "Busy performing other action.");
      }

      _ulH();

      currentAction = mode;
    }    
    
    try {
      // Mode 2 empties formVars before sending, so variables added earlier are dropped.
      if (mode == 2) {
        formVars.Clear();
        await engine._ZXd(5);
        await base._ipE(4);
        
        // Because of this reset, a following mode 1 call url-encodes unless SetEncodingType is
        // called again.
        SetEncodingType(EncodingUrlEncoded);
        _TWi(60);
      } else {
        switch (encodingType) {
          case(EncodingUrlEncoded):
            {
              // The query string built from formVars is handed to _2cH after passing through
              // StringUtil._UtH.
              _2cH(StringUtil._UtH(BuildQueryString()));
              await base._ipE(2); 
              break;
            }
          case(EncodingMultipart):
            {
              await engine._ZXd(5);
              FtpHelpers.ObjectList parts = engine._qfg();
              // Each variable becomes one part whose Content-Disposition header carries its name;
              // the variable objects themselves are added to the engine's list.
              for (int z = 0; z < GetFormVarCount(); z++) {
                FormVar formVar = GetFormVar(z);
                formVar._lNH(StringUtil._UtH(formVar._pDc()));
                formVar._BSh(0);
                formVar._big("Content-Disposition: form-data; name=\"" + formVar._UHd() + "\"\r\n");
                parts.Add(formVar);
              }
              await engine._ZXd(4);
              // Adds the engine's boundary, in quotes, to the content type, replacing the plain
              // multipart/form-data value that SetEncodingType set.
              _8sf("multipart/form-data; boundary=\"" + engine._7pe() + "\"");
              _2cH(engine._3o());
              await base._ipE(2); 
              break;
            }
          case(EncodingNone):
            {
              // The '?' is always added, even with no variables; for example, /p with pairs a=1
              // and b=2 becomes /p?a=1&b=2.
              _5UE(_ped() + "?" + BuildQueryString());
              await base._ipE(1);
              break;
            }
        }
      }
    } finally {
      // Runs even when the transfer throws, so a failure still frees the client for the next
      // action.
      lock(_tFf) {
        currentAction = 0;
      }
    }
  }

  /// <summary>
  /// Values outside 0 to 2 are stored but leave the content type as it was, and RunTransferAsync
  /// then sends nothing for modes 1 and 2.
  /// </summary>
  public void SetEncodingType(int value) {
    encodingType = value;
    switch(encodingType) {
      case(EncodingUrlEncoded): {
        _8sf("application/x-www-form-urlencoded");
        break;
      }
      case(EncodingMultipart): {
        _8sf("multipart/form-data");
        break;
      }
      case(EncodingNone): {
        _8sf("");
        break;
      }
    }
  }

  public int GetEncodingType() {
    return encodingType;
  }
  
  public FormVar GetFormVar(int index) 
  {
    EnsureFormVar(index);
    return (FormVar)(formVars[index]);
  }
  
  /// <summary>
  /// Throws code 202 for an index outside 0 to Count-1, and puts an empty FormVar into a null slot
  /// so that callers never receive null.
  /// </summary>
  internal void EnsureFormVar(int index) 
  {
    if ((index < 0) || (index >= formVars.Count)) {
      throw new OAuthException(202, "Invalid FormVarIndex.");  
    }
    if (formVars[index] == null) {
      formVars._PKf(new FormVar(), index);        
    }
  }

  public FtpHelpers.ObjectList GetFormVars() {

    return formVars;
  }

  public int GetFormVarCount() {

    return formVars.Count;
  }

  public void SetFormVarCount(int count) 
  {
    // Only negative counts are rejected here; zero is allowed.
    if ((count < 0)) {
      throw new OAuthException(202, "Invalid FormVarCount.");
    }
    formVars._7nd(count);
  }
 
  public override async System.Threading.Tasks.Task ConnectAsync(int statusCode, string description) {

    if (events != null) {
      events.FireConnected(statusCode, description);
    }
  }
  
  public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {

    if (events != null) {
      events.FireConnectionStatus(connectionEvent, statusCode, description);
    }
  }

  public override void OnRedirect(string location, bool[] accept) {

   if (events != null) {
      events.FireRedirect(location, accept);
    }
  }

  public override async System.Threading.Tasks.Task DisconnectAsync(int statusCode, string description) {

    // The base disconnect finishes before Disconnected fires, so handlers see the connection
    // already closed.
    await base.DisconnectAsync(statusCode, description);
    
    if (events != null) {
      events.FireDisconnected(statusCode, description);
    }
  }
  
  public override void OnHeader(string field, string value) {

    // Headers and cookies are forwarded only while _eHI is null.
    if (events != null && _eHI == null)
    {
      events.FireHeader(field, value);
    }
  }

  public override void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) {

    if (events != null && _eHI == null)
    {
      events.FireSetCookie(name, value, expires, domain, path, secure);
    }
  }

  public override void OnStartTransfer(int direction) {

    if (events != null) {
      events.FireStartTransfer(direction);
    }
  }

  public override async System.Threading.Tasks.Task TransferAsync(int direction, long bytesTransferred, byte[] text) {

    if (events != null) {
      // direction indexes _byE, so it must be a valid index into that array.
      events.FireTransfer(direction, bytesTransferred, _byE[direction]._MGG(bytesTransferred), text);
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

  public override void OnLog(int logLevel, string message, string logType) {

    if (events != null) {
      events.FireLog(logLevel, message, logType);
    }
  }

  public override void OnStatus(string httpVersion, int statusCode, string description) {

    if (events != null) {
      events.FireStatus(httpVersion, statusCode, description);
    }
  }
}

}
