/*
 * Wraps an HTTP client so it can open and run a WebSocket connection. Connect copies request
 * settings onto FClient and starts the upgrade with StartWS. On status 101 it hands the resulting
 * WebSocket client and socket to a WebSocketReaderThread kept in Session. A callback that runs
 * before the WebSocket client is used adds the requested subprotocols and extensions and
 * subscribes the pong, text and binary handlers. Those handlers, like the TLS and signing
 * overrides, forward to EventSink4 only when a sink is set. Session acts as the connected flag:
 * the send methods refuse to run while it is null, and DisposeSession terminates and clears it.
 */
namespace Core {
  using System;

  public class HttpWebSocketClient : HttpRequestClient {
    /// <summary>
    /// While this is null, all of the forwarding methods below do nothing, so events are dropped.
    /// </summary>
    internal IWebSocketEvents EventSink4;

    /// <summary>
    /// Filled by StartWS in Connect through an out argument, then used for sending and pinging and
    /// checked by IsConnected.
    /// </summary>
    protected internal SBWebSocketClient.TElWebSocketClient FWSClient;

    protected internal SBSocket.TElSocket FWSSocket;

    /// <summary>
    /// Non-null only between a successful Connect and DisposeSession; the send methods and
    /// IsConnected treat null as not connected.
    /// </summary>
    protected internal WebSocketReaderThread Session;

    /// <summary>
    /// A comma-separated list taken from Connect's protocols argument; each entry may carry
    /// parameters after a ';', which SetProtocolsAndExtensions splits off.
    /// </summary>
    protected internal string RequestedProtocols;

    /// <summary>
    /// Same format as RequestedProtocols, but set only through the Extensions config value.
    /// </summary>
    protected internal string RequestedExtensions;

    /// <summary>
    /// Empty strings here make SetProtocolsAndExtensions add nothing; called from the constructor
    /// and from ClearState.
    /// </summary>
    internal void ResetState11() {
      this.RequestedProtocols  =  "";
      this.RequestedExtensions  =  "";
    }

    /// <summary>
    /// The accept array is the slot in which the sink's handler writes its decision; with no sink
    /// the array is left as the caller filled it.
    /// </summary>
    protected internal override void ReportCertificateValidation(string serverHost, string serverIP, bool[] accept) {
      if (this.EventSink4 != null) {
        this.EventSink4.FireTLSCertValidate(serverHost, serverIP, accept);
      }
    }

    /// <summary>
    /// signedData is an output slot for the sink to fill; without a sink it stays untouched.
    /// </summary>
    protected internal override void RequestSignature(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (this.EventSink4 != null) {
        this.EventSink4.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
      }
    }

    protected internal void HandlePong(object sender) {
      if (this.EventSink4 != null) {
        this.EventSink4.FireKeepAliveResponse();
      }
    }

    /// <summary>
    /// text and last are passed through unchanged, so fragments are not joined here.
    /// </summary>
    protected internal void HandleTextData(object sender, string text, bool last) {
      if (this.EventSink4 != null) {
        this.EventSink4.FireTextData(text, last);
      }
    }

    protected internal void HandleBinaryData(object sender, byte[] buffer, bool last) {
      if (this.EventSink4 != null) {
        this.EventSink4.FireBinaryData(buffer, last);
      }
    }

    /// <summary>
    /// Wired to OnBeforeWebSocketClientUsed in SetupClientEvents. It first registers the requested
    /// subprotocols and extensions, then subscribes the pong, text and binary handlers so that
    /// incoming frames reach EventSink4.
    /// </summary>
    protected internal void tsbhttpBeforeWebSocketClientUsedEventCallback(object Sender, SBWebSocketClient.TElWebSocketClient WSClient, SBHTTPSClient.TElHTTPSClient HTTPClient) {
      this.SetProtocolsAndExtensions(WSClient);
      WSClient.OnPong+=(new SBWebSocketCommon.TSBWSPongEvent(this.HandlePong));
      WSClient.OnTextData+=(new SBWebSocketCommon.TSBWSTextDataEvent(this.HandleTextData));
      WSClient.OnBinaryData+=(new SBWebSocketCommon.TSBWSBinaryDataEvent(this.HandleBinaryData));
    }

    /// <summary>
    /// Every redirect is accepted whatever the URLs, and newUrl is left unchanged.
    /// </summary>
    protected internal override void OnRedirection(object sender, string oldUrl, ref string newUrl, ref bool allowRedirection) {
      allowRedirection = true;
    }

    /// <summary>
    /// Can be called repeatedly: after the first call Session is null and the body is skipped.
    /// </summary>
    protected internal void DisposeSession() {
      if (this.Session != null) {
        this.Session.Terminate();
        this.Session  =  null;
      }
    }

    /// <summary>
    /// Parses both lists the same way: split on ',', trim each entry, then split it at its first
    /// ';' when that is past position zero. For "chat; v=2, superchat" this adds chat with
    /// parameters "v=2" and superchat with none. An entry without a ';', or with one at position
    /// zero, keeps its whole text as the name. Every entry is added as active.
    /// </summary>
    protected internal void SetProtocolsAndExtensions(SBWebSocketClient.TElWebSocketClient WSClient) {
      int index;
      int separatorPos;
      string item;
      string name;
      string parameters;
      string[] items;
      if (!SBStrUtils.__Global.StringIsEmpty(this.RequestedProtocols)) {
        items  =  SBStrUtils.__Global.StringSplit(this.RequestedProtocols, ',', true);
        if (items  !=  null) {
          {
            index  =  0;
            while (index  <  items.Length) {
              item  =  ValueUtilities.TrimOrEmpty(items[index]);
              separatorPos  =  ValueUtilities.IndexOfOrdinal(item, (new string(';', 1)));
              if (separatorPos  >  ValueUtilities.Zero()) {
                name  =  ValueUtilities.SubstringSafe(item, ValueUtilities.Zero(), separatorPos  +  ValueUtilities.One()  -  1);
                parameters  =  ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(item, separatorPos  +  1));
              }
              else {
                name  =  item;
                parameters  =  "";
              }
              SBWebSocketCommon.TElWebSocketSubProtocol subProtocol  =  new SBWebSocketCommon.TElWebSocketSubProtocol();
              subProtocol.Name = name;
              subProtocol.Active = true;
              subProtocol.ParamStr = parameters;
              WSClient.SubProtocols.Add(subProtocol);
              index++;
            }
          }
        }
      }
      // Extensions go through the same parsing and land in WSClient.Extensions.
      if (!SBStrUtils.__Global.StringIsEmpty(this.RequestedExtensions)) {
        items  =  SBStrUtils.__Global.StringSplit(this.RequestedExtensions, ',', true);
        if (items  !=  null) {
          {
            index  =  0;
            while (index  <  items.Length) {
              item  =  ValueUtilities.TrimOrEmpty(items[index]);
              separatorPos  =  ValueUtilities.IndexOfOrdinal(item, (new string(';', 1)));
              if (separatorPos  >  ValueUtilities.Zero()) {
                name  =  ValueUtilities.SubstringSafe(item, ValueUtilities.Zero(), separatorPos  +  ValueUtilities.One()  -  1);
                parameters  =  ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(item, separatorPos  +  1));
              }
              else {
                name  =  item;
                parameters  =  "";
              }
              SBWebSocketCommon.TElWebSocketExtension extension  =  new SBWebSocketCommon.TElWebSocketExtension();
              extension.Name = name;
              extension.Active = true;
              extension.ParamStr = parameters;
              WSClient.Extensions.Add(extension);
              index++;
            }
          }
        }
      }
    }

    /// <summary>
    /// A sink of any other type is ignored and the previous EventSink4 is kept; owner is not used.
    /// </summary>
    protected internal override void SetEventSink(object sink, object owner) {
      if (sink is IWebSocketEvents) {
        this.EventSink4  =  (IWebSocketEvents)(sink);
      }
    }

    /// <summary>
    /// Adds the redirection, WebSocket setup, header, cookie and TLS error handlers to the base
    /// HTTP handlers; the WebSocket setup hook is what runs SetProtocolsAndExtensions.
    /// </summary>
    protected internal override void SetupClientEvents() {
      this.SetupHTTPClientEvents(this.FClient);
      this.FClient.OnRedirection+=(new SBHTTPSClient.TSBHTTPRedirectionEvent(this.OnRedirection));
      this.FClient.OnBeforeWebSocketClientUsed+=(new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(this.tsbhttpBeforeWebSocketClientUsedEventCallback));
      this.FClient.OnReceivingHeaders+=(new SBHTTPSCommon.TSBHTTPHeadersEvent(this.HandleReceivedHeaders));
      this.FClient.OnPreparedHeaders+=(new SBHTTPSCommon.TSBHTTPHeadersEvent(this.HandlePreparedHeaders));
      this.FClient.OnCookie+=(new SBHTTPSClient.TSBHTTPCookieEvent(this.OnCookie));
      this.FClient.OnError+=(new SBUtils.TSBErrorEvent(this.OnTlsError));
    }

    /// <summary>
    /// Copies RequestHolder onto FClient.RequestParameters, skipping strings that are null or empty
    /// and numbers that are not above zero, so those leave the client's own values in place. The
    /// Date, IfModifiedSince and IfUnmodifiedSince strings are parsed into date values first.
    /// </summary>
    protected internal void ApplyRequestParameters() {
      int cookiesLength;
      cookiesLength  =  0;
      if (this.RequestHolder.Cookie !=  null) {
        cookiesLength  =  this.RequestHolder.Cookie.Length;
      }
      if (cookiesLength  >  0) {
        this.FClient.RequestParameters.Cookies.Text = this.RequestHolder.Cookie;
      }
      int contentTypeLength;
      contentTypeLength  =  0;
      if (this.RequestHolder.ContentType !=  null) {
        contentTypeLength  =  this.RequestHolder.ContentType.Length;
      }
      if (contentTypeLength  >  0) {
        this.FClient.RequestParameters.ContentType = this.RequestHolder.ContentType;
      }
      // For the numeric fields, zero counts as not set.
      if (this.RequestHolder.ContentLength  >  0) {
        this.FClient.RequestParameters.ContentLength = this.RequestHolder.ContentLength;
      }
      if (this.RequestHolder.ContentRangeStart  >  0) {
        this.FClient.RequestParameters.ContentRangeStart = this.RequestHolder.ContentRangeStart;
      }
      if (this.RequestHolder.ContentRangeEnd  >  0) {
        this.FClient.RequestParameters.ContentRangeEnd = this.RequestHolder.ContentRangeEnd;
      }
      if (this.RequestHolder.ContentRangeFullSize  >  0) {
        this.FClient.RequestParameters.ContentRangeFullSize = this.RequestHolder.ContentRangeFullSize;
      }
      int dateLength;
      dateLength  =  0;
      if (this.RequestHolder.Date !=  null) {
        dateLength  =  this.RequestHolder.Date.Length;
      }
      if (dateLength  >  0) {
        this.FClient.RequestParameters.Date = ValueUtilities.ParseDateTime(this.RequestHolder.Date);
      }
      int acceptLength;
      acceptLength  =  0;
      if (this.RequestHolder.Accept !=  null) {
        acceptLength  =  this.RequestHolder.Accept.Length;
      }
      if (acceptLength  >  0) {
        this.FClient.RequestParameters.Accept = this.RequestHolder.Accept;
      }
      int acceptCharsetLength;
      acceptCharsetLength  =  0;
      if (this.RequestHolder.AcceptCharset !=  null) {
        acceptCharsetLength  =  this.RequestHolder.AcceptCharset.Length;
      }
      if (acceptCharsetLength  >  0) {
        this.FClient.RequestParameters.AcceptCharset = this.RequestHolder.AcceptCharset;
      }
      int acceptLanguageLength;
      acceptLanguageLength  =  0;
      if (this.RequestHolder.AcceptLanguage !=  null) {
        acceptLanguageLength  =  this.RequestHolder.AcceptLanguage.Length;
      }
      if (acceptLanguageLength  >  0) {
        this.FClient.RequestParameters.AcceptLanguage = this.RequestHolder.AcceptLanguage;
      }
      int authorizationLength;
      authorizationLength  =  0;
      if (this.RequestHolder.Authorization !=  null) {
        authorizationLength  =  this.RequestHolder.Authorization.Length;
      }
      if (authorizationLength  >  0) {
        this.FClient.RequestParameters.Authorization = this.RequestHolder.Authorization;
      }
      int connectionLength;
      connectionLength  =  0;
      if (this.RequestHolder.Connection !=  null) {
        connectionLength  =  this.RequestHolder.Connection.Length;
      }
      if (connectionLength  >  0) {
        this.FClient.RequestParameters.Connection = this.RequestHolder.Connection;
      }
      int ifMatchLength;
      ifMatchLength  =  0;
      if (this.RequestHolder.IfMatch !=  null) {
        ifMatchLength  =  this.RequestHolder.IfMatch.Length;
      }
      if (ifMatchLength  >  0) {
        this.FClient.RequestParameters.IfMatch = this.RequestHolder.IfMatch;
      }
      int ifModifiedSinceLength;
      ifModifiedSinceLength  =  0;
      if (this.RequestHolder.IfModifiedSince !=  null) {
        ifModifiedSinceLength  =  this.RequestHolder.IfModifiedSince.Length;
      }
      if (ifModifiedSinceLength  >  0) {
        this.FClient.RequestParameters.IfModifiedSince = ValueUtilities.ParseDateTime(this.RequestHolder.IfModifiedSince);
      }
      int ifNoneMatchLength;
      ifNoneMatchLength  =  0;
      if (this.RequestHolder.IfNoneMatch !=  null) {
        ifNoneMatchLength  =  this.RequestHolder.IfNoneMatch.Length;
      }
      if (ifNoneMatchLength  >  0) {
        this.FClient.RequestParameters.IfNoneMatch = this.RequestHolder.IfNoneMatch;
      }
      int ifUnmodifiedSinceLength;
      ifUnmodifiedSinceLength  =  0;
      if (this.RequestHolder.IfUnmodifiedSince !=  null) {
        ifUnmodifiedSinceLength  =  this.RequestHolder.IfUnmodifiedSince.Length;
      }
      if (ifUnmodifiedSinceLength  >  0) {
        this.FClient.RequestParameters.IfUnmodifiedSince = ValueUtilities.ParseDateTime(this.RequestHolder.IfUnmodifiedSince);
      }
      int fromLength;
      fromLength  =  0;
      if (this.RequestHolder.From !=  null) {
        fromLength  =  this.RequestHolder.From.Length;
      }
      if (fromLength  >  0) {
        this.FClient.RequestParameters.From = this.RequestHolder.From;
      }
      int usernameLength;
      usernameLength  =  0;
      if (this.RequestHolder.Username !=  null) {
        usernameLength  =  this.RequestHolder.Username.Length;
      }
      if (usernameLength  >  0) {
        this.FClient.RequestParameters.Username = this.RequestHolder.Username;
      }
      int passwordLength;
      passwordLength  =  0;
      if (this.RequestHolder.Password !=  null) {
        passwordLength  =  this.RequestHolder.Password.Length;
      }
      if (passwordLength  >  0) {
        this.FClient.RequestParameters.Password = this.RequestHolder.Password;
      }
      int refererLength;
      refererLength  =  0;
      if (this.RequestHolder.Referer !=  null) {
        refererLength  =  this.RequestHolder.Referer.Length;
      }
      if (refererLength  >  0) {
        this.FClient.RequestParameters.Referer = this.RequestHolder.Referer;
      }
      int userAgentLength;
      userAgentLength  =  0;
      if (this.RequestHolder.UserAgent !=  null) {
        userAgentLength  =  this.RequestHolder.UserAgent.Length;
      }
      if (userAgentLength  >  0) {
        this.FClient.RequestParameters.UserAgent = this.RequestHolder.UserAgent;
      }
      int hostLength;
      hostLength  =  0;
      if (this.RequestHolder.Host !=  null) {
        hostLength  =  this.RequestHolder.Host.Length;
      }
      if (hostLength  >  0) {
        this.FClient.RequestParameters.Host = this.RequestHolder.Host;
      }
      // Either bound above zero creates exactly one range at index 0: the start is set with
      // set_RangeStart and the end through the indexer. For start 0 and end 499 the single range
      // runs from 0 to 499.
      if (this.RequestHolder.AcceptRangeStart  >  0 || this.RequestHolder.AcceptRangeEnd  >  0) {
        this.FClient.RequestParameters.AcceptRanges.RangeCount = 1;
        this.FClient.RequestParameters.AcceptRanges.set_RangeStart(0, this.RequestHolder.AcceptRangeStart);
        this.FClient.RequestParameters.AcceptRanges[0] = this.RequestHolder.AcceptRangeEnd;
      }
      int customHeadersLength;
      customHeadersLength  =  0;
      if (this.RequestHolder.CustomHeaders !=  null) {
        customHeadersLength  =  this.RequestHolder.CustomHeaders.Length;
      }
      if (customHeadersLength  >  0) {
        string[] headers;
        // Custom headers come one per line, and each line is trimmed before it is added, so "A:
        // 1\nB: 2" adds two headers.
        headers  =  ValueUtilities.SplitByChar(this.RequestHolder.CustomHeaders, '\n', true);
        if (headers  !=  null) {
          {
            int headerIndex;
            headerIndex  =  0;
            while (headerIndex  <  headers.Length) {
              this.FClient.RequestParameters.CustomHeaders.Add(ValueUtilities.TrimOrEmpty(headers[headerIndex]));
              headerIndex++;
            }
          }
        }
      }
    }

    /// <summary>
    /// All three must hold: a reader session exists, a WebSocket client exists, and that client
    /// still reports Active.
    /// </summary>
    public bool IsConnected() {
      bool connected = this.Session != null && this.FWSClient != null && this.FWSClient.Active;
      return connected;
    }

    /// <summary>
    /// Only the Extensions name is handled here, case-insensitively, and it is formatted through
    /// the class converter; any other name goes to the base.
    /// </summary>
    protected internal override string GetConfig(string name) {
      string value;
      if (ValueUtilities.EqualsIgnoreCase(name, "Extensions")) {
        value  =  this.GetConverter().FormatString(this.RequestedExtensions);
      }
      else {
        value  =  base.GetConfig(name);
      }
      return value;
    }

    /// <summary>
    /// Stores Extensions in raw form for SetProtocolsAndExtensions to parse at connect time; other
    /// names go to the base.
    /// </summary>
    protected internal override void SetConfig(string name, string value) {
      if (ValueUtilities.EqualsIgnoreCase(name, "Extensions")) {
        this.RequestedExtensions  =  this.GetConverter().FormatRaw(value);
      }
      else {
        base.SetConfig(name, value);
      }
    }

    /// <summary>
    /// Base state is cleared first, then the requested protocol and extension lists are emptied.
    /// </summary>
    protected internal override void ClearState() {
      base.ClearState();
      this.ResetState11();
    }

    public HttpWebSocketClient(object container, object args) : base(container, args) {
      this.ResetState11();
    }

    /// <summary>
    /// The reader session is terminated before the base disposes its own resources.
    /// </summary>
    public override void DisposeManaged() {
      this.DisposeSession();
      base.DisposeManaged();
    }

    /// <summary>
    /// Request parameters are applied and RequestedProtocols is stored before StartWS, so the
    /// WebSocket setup callback can read them. Only status 101, the HTTP Switching Protocols reply,
    /// counts as success; any other status becomes the thrown error code. On failure the session is
    /// torn down. Library errors are rethrown as they are, and other exceptions are wrapped with
    /// "Connection failed".
    /// </summary>
    public void Connect(string url, string protocols) {
      if (ValueUtilities.IsNullOrEmptyString(url)) {
        ValueUtilities.ThrowWithCode(1048577, "No address specified");
      }
      this.BeginSession();
      try {
        this.ApplyRequestParameters();
        this.RequestedProtocols  =  protocols;
        // Gives interceptors the HTTP client before the upgrade request is sent.
        this.RaiseIntercept(0, "CWebSocketClient.BeforeConnect.HTTPSClient", this.FClient);
        int status = this.FClient.StartWS(url, out FWSClient, out FWSSocket);
        if (status  !=  101) {
          ValueUtilities.ThrowWithCode(status, "Connection failed");
        }
        // The reader gets the sink as it is at this moment; Resume is called only after Session is
        // assigned.
        this.Session  =  new WebSocketReaderThread(this.FWSClient, this.FWSSocket, this.EventSink4);
        this.Session.Resume();
      }
      catch (SecureBlackboxErrorBase) {
        this.DisposeSession();
        throw;
      }
      catch (Exception ex) {
        this.DisposeSession();
        StreamUtils.ThrowWithMessage(ex, "Connection failed");
      }
    }

    /// <summary>
    /// The intercept runs before the session is terminated.
    /// </summary>
    public void Disconnect() {
      this.RaiseIntercept(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", this.FClient);
      this.DisposeSession();
    }

    /// <summary>
    /// Throws the not-connected error while Session is null; send failures are rethrown wrapped as
    /// "Failed to send data".
    /// </summary>
    public void SendText(string text) {
      if (this.Session == null) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      try {
        this.FWSClient.SendText(text);
      }
      catch (Exception ex) {
        StreamUtils.ThrowWithMessage(ex, "Failed to send data");
      }
    }

    /// <summary>
    /// Same guard and wrapping as SendText, for a binary payload.
    /// </summary>
    public void SendData(byte[] data) {
      if (this.Session == null) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      try {
        this.FWSClient.SendData(data);
      }
      catch (Exception ex) {
        StreamUtils.ThrowWithMessage(ex, "Failed to send data");
      }
    }

    /// <summary>
    /// Returns true once Ping completes; a failure is rethrown wrapped with the same message as the
    /// send methods. A pong, if one arrives, comes back through HandlePong as a keep-alive response
    /// event.
    /// </summary>
    public bool Ping() {
      if (this.Session == null) {
        ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
      }
      bool result;
      try {
        this.FWSClient.Ping();
        result  =  true;
      }
      catch (Exception ex) {
        result  =  false;
        StreamUtils.ThrowWithMessage(ex, "Failed to send data");
      }
      return result;
    }

    /// <summary>
    /// Every instance shares the one factory as its value converter.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
      return HttpWebSocketClient.HttpWebSocketClientFactory.Instance72;
    }

    /// <summary>
    /// Singleton descriptor that creates HttpWebSocketClient instances and also serves as their
    /// value converter through GetConverter.
    /// </summary>
    public class HttpWebSocketClientFactory : HttpRequestClient.ClassDescriptor {
      public static readonly HttpWebSocketClient.HttpWebSocketClientFactory Instance72;

      /// <summary>
      /// Instance72 is built once, when the class is first used.
      /// </summary>
      static  HttpWebSocketClientFactory() {
        HttpWebSocketClient.HttpWebSocketClientFactory.Instance72  =  new HttpWebSocketClient.HttpWebSocketClientFactory();
      }

      protected internal HttpWebSocketClientFactory() : base() {
      }

      public override Type GetComponentType() {
        return typeof (HttpWebSocketClient);
      }

      public override object CreateComponent(object container, object args) {
        return new HttpWebSocketClient(container, args);
      }
    }
  }
}
