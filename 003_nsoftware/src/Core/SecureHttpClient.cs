/*
 * Wraps a native HTTPS client (FClient) as a component: it builds and rebuilds that client, relays
 * its callbacks to an optional IHttpClientEvents sink, and exposes status, headers, keep-alive,
 * authentication and configuration values. ResetState6 disposes and recreates the client, rewires
 * its events and binds new request and response holders to it; the constructor and ClearState both
 * call it. During a request the native client calls HandlePreparedHeaders and
 * HandleReceivedHeaders, which copy header lists into PreparedHeaders and ReceivedHeaders. The
 * prepared list is written back to the client after the sink has seen it. Cookie state can live in
 * an owned manager (FCookies) that persists across requests when caching mode is local, and it is
 * exported or imported as a string through the Cookies setting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.Cache;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
namespace Core {
#region SecureHttpClient
/// <summary>
/// Derives TLS settings handling from TlsClientSettingsBase and overrides its report and request
/// hooks so each one forwards to EventSink when a sink is set; with no sink those hooks do nothing.
/// </summary>
public class SecureHttpClient : TlsClientSettingsBase  {

    /// <summary>
    /// Receiver of all Fire calls; SetEventSink sets it only when the owner implements
    /// IHttpClientEvents, otherwise it stays null and every forwarding method returns without doing
    /// anything.
    /// </summary>
    protected internal IHttpClientEvents EventSink;
    /// <summary>
    /// Delegate fields backing the public events below; the add and remove accessors combine into
    /// and remove from them, so a null field means no subscribers.
    /// </summary>
    protected internal SimpleEventHandler HeadersReceivedHandler;
    protected internal SimpleEventHandler HeadersPreparedHandler;
    protected internal ByteProgressEvent ProgressHandler;
    protected internal RedirectEvent RedirectionHandler;
    protected internal AcceptEvent CertificateValidateHandler;
    protected internal CookieEventHandler CookieHandler;
    protected internal SimpleEventHandler DocumentBeginHandler;
    protected internal SimpleEventHandler DocumentEndHandler;

    /// <summary>
    /// EventInfoAttribute names each event, and the custom accessors keep all subscribers in the
    /// matching protected field instead of a compiler-generated one.
    /// </summary>
    [EventInfoAttribute("HeadersReceived")]
    public event SimpleEventHandler HeadersReceived {
      add { HeadersReceivedHandler = Delegate.Combine(HeadersReceivedHandler, value) as SimpleEventHandler; }
      remove { HeadersReceivedHandler = Delegate.Remove(HeadersReceivedHandler, value) as SimpleEventHandler; }
    }
    [EventInfoAttribute("HeadersPrepared")]
    public event SimpleEventHandler HeadersPrepared {
      add { HeadersPreparedHandler = Delegate.Combine(HeadersPreparedHandler, value) as SimpleEventHandler; }
      remove { HeadersPreparedHandler = Delegate.Remove(HeadersPreparedHandler, value) as SimpleEventHandler; }
    }
    [EventInfoAttribute("Progress")]
    public event ByteProgressEvent Progress {
      add { ProgressHandler = Delegate.Combine(ProgressHandler, value) as ByteProgressEvent; }
      remove { ProgressHandler = Delegate.Remove(ProgressHandler, value) as ByteProgressEvent; }
    }
    [EventInfoAttribute("Redirection")]
    public event RedirectEvent Redirection {
      add { RedirectionHandler = Delegate.Combine(RedirectionHandler, value) as RedirectEvent; }
      remove { RedirectionHandler = Delegate.Remove(RedirectionHandler, value) as RedirectEvent; }
    }
    [EventInfoAttribute("CertificateValidate")]
    public event AcceptEvent CertificateValidate {
      add { CertificateValidateHandler = Delegate.Combine(CertificateValidateHandler, value) as AcceptEvent; }
      remove { CertificateValidateHandler = Delegate.Remove(CertificateValidateHandler, value) as AcceptEvent; }
    }
    [EventInfoAttribute("Cookie")]
    public event CookieEventHandler Cookie {
      add { CookieHandler = Delegate.Combine(CookieHandler, value) as CookieEventHandler; }
      remove { CookieHandler = Delegate.Remove(CookieHandler, value) as CookieEventHandler; }
    }
    [EventInfoAttribute("DocumentBegin")]
    public event SimpleEventHandler DocumentBegin {
      add { DocumentBeginHandler = Delegate.Combine(DocumentBeginHandler, value) as SimpleEventHandler; }
      remove { DocumentBeginHandler = Delegate.Remove(DocumentBeginHandler, value) as SimpleEventHandler; }
    }
    [EventInfoAttribute("DocumentEnd")]
    public event SimpleEventHandler DocumentEnd {
      add { DocumentEndHandler = Delegate.Combine(DocumentEndHandler, value) as SimpleEventHandler; }
      remove { DocumentEndHandler = Delegate.Remove(DocumentEndHandler, value) as SimpleEventHandler; }
    }
    /// <summary>
    /// Native client that performs the requests; ResetState6 replaces it, after which the holders
    /// and event wiring are rebuilt for the new instance.
    /// </summary>
    protected internal SBHTTPSClient.TElHTTPSClient FClient;
    /// <summary>
    /// Cookie manager owned by this object, created on demand by SetupCookieCaching in local mode
    /// or by setting Cookies; it is null until then.
    /// </summary>
    protected internal SBCookieMgr.TElCookieManager FCookies;
    /// <summary>
    /// Remembered values for IgnoreCookieSecureFlag and DefClientCookieFmt, kept so that
    /// SetupCookieCaching can apply them to whichever cookie manager it attaches later; a format of
    /// 0 means no format is forced.
    /// </summary>
    protected internal bool IgnoreCookieSecure;
    protected internal int DefaultCookieFormat;
    /// <summary>
    /// Returns the component to its initial state. The holders are disposed before the client they
    /// were built on, then a fresh client is created, its events are wired, and new holders are
    /// bound to it. PreparedHeaders and ReceivedHeaders must already exist, which is why the
    /// constructor creates them before calling this.
    /// </summary>
    internal void ResetState6() {
      // DisposeAndNull takes a ref object, so each field passes through a local and is cast back
      // from it after the call.
      object a = RequestHolder;
      ValueUtilities.DisposeAndNull(ref a);
      RequestHolder = (RequestParameterStore) a;
      a = ConnectionHolder;
      ValueUtilities.DisposeAndNull(ref a);
      ConnectionHolder = (HttpResponseAdapter) a;
      a = FClient;
      ValueUtilities.DisposeAndNull(ref a);
      FClient = (SBHTTPSClient.TElHTTPSClient) a;
      FClient = new SBHTTPSClient.TElHTTPSClient(null);
      SetupClientEvents();
      RequestHolder = new RequestParameterStore(FClient);
      ConnectionHolder = new HttpResponseAdapter(FClient);
      PreparedHeaders.Clear();
      ReceivedHeaders.Clear();
      a = FCookies;
      ValueUtilities.DisposeAndNull(ref a);
      FCookies = (SBCookieMgr.TElCookieManager) a;
      // The owned cookies are dropped entirely; a later SetupCookieCaching in local mode or a
      // Cookies setting creates a new manager on demand.
      FCookies = null;
      TempPath = "";
      KeepConnectionOpen = false;
      IgnoreCookieSecure = false;
      DefaultCookieFormat = 0;
    }
    /// <summary>
    /// Converts a raw header list into name/value pairs. The first line is kept whole as a name
    /// with an empty value. Each later line is split at a colon, and the name is trimmed on both
    /// sides while the value is trimmed only at its start, so "Content-Type:  text/html" becomes
    /// ("Content-Type", "text/html"). A null or empty source leaves the destination cleared or
    /// untouched, as ClearDestination asks.
    /// </summary>
    protected internal void CopyStringList(SBStringList.TElStringList Source, StringNameValuePairCollection Destination, bool ClearDestination)
    {
      string prop = null;
      string val = null;

      if (ClearDestination)
        Destination.Clear();

      if (Source == null || Source.Count == 0)
        return;

      // Entry 0 is the request or status line, which can itself contain colons, so it is stored
      // unsplit.
      Destination.AddPair(Source[0], ValueUtilities.Empty());

      for (int i = 1; i < Source.Count; i++)
      {
        // When the split fails the line has no colon, so the whole line becomes the name and the
        // value is empty.
        if (!SBStrUtils.__Global.StringSplitPV(Source[i], out prop, out val, ':'))
        {
          prop = Source[i];
          val = "";
        }
        prop = SBStrUtils.__Global.StringTrim(prop);
        val = SBStrUtils.__Global.StringTrimStart(val);
        Destination.AddPair(prop, val);
      }
    }
    /// <summary>
    /// Prepares a request: clears both header collections so they hold only this exchange, pushes
    /// certificate stores to the native client, applies the HTTP settings to FClient, and only then
    /// raises the BeforeOpenSession intercept, so interceptors see a fully configured client.
    /// </summary>
    protected internal void BeginSession()
    {
      SecureHttpClient o = this;
      PreparedHeaders.Clear();
      ReceivedHeaders.Clear();
      o.CopyStoresToNative();
      o.ApplyHTTPClientSettings(FClient);
      o.RaiseIntercept(0, "HTTPSClient.BeforeOpenSession.HTTPSClient", FClient);
    }
    /// <summary>
    /// Clears the native store copies that BeginSession made through CopyStoresToNative.
    /// </summary>
    protected internal void StartSession()
    {
      SecureHttpClient o = this;
      o.ClearNativeStores();
    }
    /// <summary>
    /// Each override below forwards a base-class TLS hook to the matching sink event unchanged;
    /// array arguments are passed through so the sink can write values back into them.
    /// </summary>
    protected internal override void RequestSignature(string s0, string s1, string s2, string s3, string[] args2d)
    {
      if (EventSink != null)
        EventSink.FireExternalSign(s0, s1, s2, s3, args2d);
    }
    protected internal override void ReportCertificateValidation(string s, string s2, bool[] variant)
    {
      if (EventSink != null)
        EventSink.FireTLSCertValidate(s, s2, variant);
    }
    protected internal override void RequestClientCertificate(string s, string s2)
    {
      if (EventSink != null)
        EventSink.FireTLSCertNeeded(s, s2);
    }
    protected internal override void ReportPskIdentity(string s, string s2)
    {
      if (EventSink != null)
        EventSink.FireTLSPSK(s, s2);
    }
    protected internal override void ReportSessionInit(string s, bool[] variant)
    {
      if (EventSink != null)
        EventSink.FireTLSHandshake(s, variant);
    }
    protected internal override void ReportHandshakeEstablished(string s, string s2, string s3, byte[] b, bool[] variant)
    {
      if (EventSink != null)
        EventSink.FireTLSEstablished(s, s2, s3, b, variant);
    }
    protected internal override void ReportSessionClosed(string s)
    {
      if (EventSink != null)
        EventSink.FireTLSShutdown(s);
    }
    /// <summary>
    /// Certificate status is reported as a single notification whose value joins both parts with a
    /// semicolon, so "a" and "b" give "a;b".
    /// </summary>
    protected internal override void ReportOcspStatus(string s0, string s1)
    {
      if (EventSink != null)
        EventSink.FireNotification("TLSExtensions.CertificateStatus", s0 + ";" + s1);
    }
    protected internal override void LogTlsParameter(string s, string s2)
    {
      if (EventSink != null)
        EventSink.FireNotification(s, s2);
    }
    /// <summary>
    /// Acts only on server hello extensions. A non-empty PSK identity hint is stored in
    /// HandshakeData, announced as a notification, and then offered to the sink through the TLSPSK
    /// event together with the host name the converter derives from Sender. Other dispositions and
    /// empty hints are ignored.
    /// </summary>
    protected internal override void HandleExtensionsReceived(Object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
    {
      if (Disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello)
      {
        string psk_hint = (FClient.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
        if (!ValueUtilities.IsNullOrEmptyString(psk_hint))
        {
          HandshakeData.PreSharedIdentityHint = psk_hint;
          if (EventSink != null)
          {
            EventSink.FireNotification("TLSExtensions.PreSharedIdentityHint", psk_hint);
            EventSink.FireTLSPSK(((TlsClientSettingsBase.ClientHelper)GetConverter()).GetHostName(Sender), psk_hint);
          }
        }
      }
    }
    /// <summary>
    /// Callbacks registered in the constructor so that HandshakeData can read traffic totals from
    /// the current FClient; the sender argument is not used.
    /// </summary>
    protected internal long GetBytesSent(object sender)
    {
      long r = FClient.TotalBytesSent;
      return r;
    }
    protected internal long GetBytesReceived(object sender)
    {
      long r = FClient.TotalBytesReceived;
      return r;
    }
    /// <summary>
    /// Reports a native TLS error to the sink with the code in decimal and in hex, plus the fatal
    /// and remote flags; without a sink nothing is reported.
    /// </summary>
    protected internal void OnTlsError(object sender, int eC, bool fatal, bool remote)
    {
      if (EventSink != null)
        EventSink.FireError(eC, "TLS connection error " + ValueUtilities.IntToString(eC) + " (0x" + ValueUtilities.ToHexString(eC, 8) + ") (fatal: " + ValueUtilities.BoolToString(fatal) + ", remote: " + ValueUtilities.BoolToString(remote) + ")");
    }
    /// <summary>
    /// Relays transfer progress and lets the sink cancel. A total of zero triggers a refresh of the
    /// handshake data from the connection, and with AutoValidate on a secure connection the server
    /// chain is also copied into ReceivedStore; HandlePreparedHeaders does the same refresh.
    /// </summary>
    protected internal void OnProgress(object sender, long current, long total, ref bool cancel)
    {
      SecureHttpClient o = this;
      if (total == 0)
      {
        HandshakeData.Load(FClient.ConnectionInfo);
        if (o.SessionSettings.AutoValidate && FClient.ConnectionInfo.SecureConnection)
          StorageCopier.CopyCertificates(FClient.ConnectionInfo.ServerChain, ReceivedStore, true);
      }
      if (EventSink != null)
      {
        // The cancel flag is packed into an array so the sink can change it, and the result is
        // unpacked back into the ref parameter.
        bool[] b = ValueUtilities.PackBool(cancel);
        EventSink.FireProgress(current, total, b);
        cancel = ValueUtilities.UnpackBool(b);
      }
    }
    /// <summary>
    /// Lets the sink see the redirection from s and rewrite s2 and f3, which are both passed by ref
    /// and packed into arrays for the call; with no sink, both keep the values the client gave
    /// them.
    /// </summary>
    protected internal virtual void OnRedirection(object sender, string s, ref string s2, ref bool f3)
    {
      if (EventSink != null)
      {
        bool[] r;
        string[] a = ValueUtilities.PackString(s2);
        r = ValueUtilities.PackBool(f3);
        EventSink.FireRedirection(s, a, r);
        s2 = ValueUtilities.UnpackString(a);
        f3 = ValueUtilities.UnpackBool(r);
      }
    }
    protected internal void OnCookie(object sender, string s)
    {
      if (EventSink != null)
        EventSink.FireCookie(s);
    }
    protected internal void OnDocumentBegin(object sender)
    {
      if (EventSink != null)
        EventSink.FireDocumentBegin();
    }
    protected internal void OnDocumentEnd(object sender)
    {
      if (EventSink != null)
        EventSink.FireDocumentEnd();
    }
    /// <summary>
    /// Appends received header lines to ReceivedHeaders without clearing it, so several header
    /// blocks in one exchange accumulate until BeginSession or ResetState6 clears them; the sink is
    /// notified after the copy.
    /// </summary>
    protected internal void HandleReceivedHeaders(Object Sender, SBStringList.TElStringList Headers)
    {
      SecureHttpClient o = this;
      o.CopyStringList(Headers, ReceivedHeaders, false);
      if (EventSink != null)
        EventSink.FireHeadersReceived();
    }
    /// <summary>
    /// Gives the sink a chance to edit outgoing headers. The native list is copied into a cleared
    /// PreparedHeaders, handshake data is refreshed, and the sink is notified. The native list is
    /// then rebuilt from PreparedHeaders, so any pairs the sink added, changed or removed are what
    /// gets sent.
    /// </summary>
    protected internal void HandlePreparedHeaders(Object Sender, SBStringList.TElStringList Headers)
    {
      SecureHttpClient o = this;

      o.CopyStringList(Headers, PreparedHeaders, true);

      // For proxy type 3, the tunnel response headers and body from the native client are saved
      // into ProtocolState.
      if (ProtocolState.proxyType == 3)
      {
        ProtocolState.responseHeaders = FClient.WebTunnelResponseHeaders.Text;
        ProtocolState.responseBody = FClient.WebTunnelResponseBody;
      }

      HandshakeData.Load(FClient.ConnectionInfo);
      if (o.SessionSettings.AutoValidate && FClient.ConnectionInfo.SecureConnection)
        StorageCopier.CopyCertificates(FClient.ConnectionInfo.ServerChain, ReceivedStore, true);

      if (EventSink != null)
        EventSink.FireHeadersPrepared();
      // The native list is emptied and refilled in collection order, so entry 0 stays first.
      Headers.Clear();
      if (PreparedHeaders != null)
      {
        for (int i = 0; i < PreparedHeaders.Count; i++)
        {
          if (i == 0 && SBStrUtils.__Global.StringStartsWith(PreparedHeaders.ItemAt(i).Value, "//"))
          {
            Headers.Add(PreparedHeaders.ItemAt(i).Name + ":" + PreparedHeaders.ItemAt(i).Value);
          }
          else
          {
            // Entries with an empty value, including the first line as CopyStringList stores it,
            // are written as the name alone.
            if (!SBStrUtils.__Global.StringIsEmpty(PreparedHeaders.ItemAt(i).Value))
              Headers.Add(PreparedHeaders.ItemAt(i).Name + ": " + PreparedHeaders.ItemAt(i).Value);
            else
              Headers.Add(PreparedHeaders.ItemAt(i).Name);                        
          }
        }
      }
    }
    /// <summary>
    /// Outgoing and incoming headers of the current exchange, created once in the constructor and
    /// cleared rather than replaced until disposal, so the collections returned by the getters stay
    /// live.
    /// </summary>
    protected internal StringNameValuePairCollection PreparedHeaders;
    protected internal StringNameValuePairCollection ReceivedHeaders;
    /// <summary>
    /// Request parameters and response access, both bound to the current FClient and recreated with
    /// it in ResetState6.
    /// </summary>
    protected internal RequestParameterStore RequestHolder;
    protected internal HttpResponseAdapter ConnectionHolder;

    public int GetStatusCode() {
      int r = FClient.ServerStatusCode;
      return r;
    }
    public string GetReasonPhrase() {
      string r = FClient.ServerReasonPhrase;
      return r;
    }
    public StringNameValuePairCollection GetPreparedHeaders() {
      StringNameValuePairCollection a = PreparedHeaders;
      return a;
    }
    public StringNameValuePairCollection GetReceivedHeaders() {
      StringNameValuePairCollection a = ReceivedHeaders;
      return a;
    }
    public RequestParameterStore GetRequestHolder() {
      RequestParameterStore r = RequestHolder;
      return r;
    }
    /// <summary>
    /// Copies the given values into the existing holder instead of storing the argument, so the
    /// holder stays bound to FClient.
    /// </summary>
    public void SetRequestHolder(RequestParameterStore a) {
      RequestHolder.CopyFrom((CloneableItem) a);
    }
    public HttpResponseAdapter GetConnectionHolder() {
      HttpResponseAdapter r = ConnectionHolder;
      return r;
    }
    /// <summary>
    /// Maps the native keep-alive enum to the numbers 0 to 3, in the same order SetKeepAlivePolicy
    /// uses; any other native value raises an error.
    /// </summary>
    public int GetKeepAlivePolicy() {
      int r;
      switch (FClient.KeepAlivePolicy)
      {
        case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined: r = 0; break;
        case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive: r = 1; break;
        case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer: r = 2; break;
        case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled: r = 3; break;
        default: r = -1; ValueUtilities.ThrowWithCode(0x1300001, "Unsupported keep-alive policy"); break;
      }
      return r;
    }
    /// <summary>
    /// Inverse of GetKeepAlivePolicy; a value outside 0 to 3 raises an error and leaves the policy
    /// unchanged.
    /// </summary>
    public void SetKeepAlivePolicy([LabelAttribute("KeepAlivePolicyEnum")] int a) {
      switch (a)
      {
        case 0: FClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined; break;
        case 1: FClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive; break;
        case 2: FClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer; break;
        case 3: FClient.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled; break;
        default: ValueUtilities.ThrowWithCode(0x100004, "Unsupported keep-alive policy"); break;
      }
    }
    public bool GetUseKerberosAuth() {
      bool r = FClient.UseKerberosAuth;
      return r;
    }
    public void SetUseKerberosAuth(bool a) {
      FClient.UseKerberosAuth = a;
    }
    /// <summary>
    /// Bit 1 is always set, and each other bit reflects one native flag: 2 digest, 4 NTLM, 8
    /// Kerberos, 16 OAuth2. With digest and Kerberos on, the result is 1 | 2 | 8 = 11.
    /// </summary>
    public int GetAuthFlags() {
      int r = 1;

      if (FClient.UseDigestAuth)
        r |= 2;
      if (FClient.UseNTLMAuth)
        r |= 4;
      if (FClient.UseKerberosAuth)
        r |= 8;
      if (FClient.UseOAuth2)
        r |= 16;

      return r;
    }
    /// <summary>
    /// Sets all four native flags from the mask at once, so a cleared bit turns that method off;
    /// bit 1 and higher bits are ignored. For example, 11 enables digest and Kerberos and disables
    /// NTLM and OAuth2.
    /// </summary>
    public void SetAuthFlags(int a) {
      FClient.UseDigestAuth = ((a & 2) == 2);
      FClient.UseNTLMAuth = ((a & 4) == 4);
      FClient.UseKerberosAuth = ((a & 8) == 8);
      FClient.UseOAuth2 = ((a & 16) == 16);
    }
    /// <summary>
    /// Returns a setting as text, matching names without regard to case; names not handled here go
    /// to the base class. Values are formatted by the shared converter, and most are read straight
    /// from FClient, so they reflect the live client.
    /// </summary>
    protected internal override string GetConfig(string name) {
      SecureHttpClient o = this;
      string r;
      if (ValueUtilities.EqualsIgnoreCase(name, "RequestCompressionLevel"))
        r = GetConverter().FormatLong(FClient.RequestCompressionLevel);
      else if (ValueUtilities.EqualsIgnoreCase(name, "RequestCompressionGZip"))
        r = GetConverter().FormatBool(FClient.RequestCompressionGZip);
      else if (ValueUtilities.EqualsIgnoreCase(name, "MaxRedirections"))
        r = GetConverter().FormatLong(FClient.MaxRedirections);
      else if (ValueUtilities.EqualsIgnoreCase(name, "SuppressRedirectionContent"))
        r = GetConverter().FormatBool(FClient.SuppressRedirectionContent);
      else if (ValueUtilities.EqualsIgnoreCase(name, "SendBufferSize"))
        r = GetConverter().FormatLong(FClient.SendBufferSize);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseCompression"))
        r = GetConverter().FormatBool(FClient.UseCompression);
      else if (ValueUtilities.EqualsIgnoreCase(name, "Use100Continue"))
        r = GetConverter().FormatBool(FClient.Use100Continue);
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreUnknownTransferEncodings"))
        r = GetConverter().FormatBool(FClient.IgnoreUnknownTransferEncodings);
      else if (ValueUtilities.EqualsIgnoreCase(name, "ForceNTLMAuth"))
        r = GetConverter().FormatBool(FClient.ForceNTLMAuth);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseKerberosAuth"))
        r = GetConverter().FormatBool(o.GetUseKerberosAuth());
      else if (ValueUtilities.EqualsIgnoreCase(name, "AuthStickToLastURL"))
        r = GetConverter().FormatBool(FClient.AuthStickToLastURL);
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
        r = GetConverter().FormatString(TempPath);
      else if (ValueUtilities.EqualsIgnoreCase(name, "Cookies"))
      {
        // Cookies serialize the owned manager into a memory stream and return its bytes as a
        // string; with no owned manager the result is empty, even when the client uses another
        // cookie manager.
        if (FCookies != null)
        {
          MemoryStream ms = new MemoryStream();
          try
          {
            FCookies.SaveToStream(ms);

            byte[] buf = SBStreams.__Global.StreamReadAll(ms);

            r = SBUtils.__Global.StringOfBytes(buf);
          }
          finally
          {
            object f = ms;
            ValueUtilities.DisposeAndNull(ref f);
            ms = (MemoryStream) f;
          }
        }
        else 
        {
          r = ValueUtilities.Empty();          
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "KeepConnectionOpen"))
        r = GetConverter().FormatBool(KeepConnectionOpen);
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCookieSecureFlag"))
      {
        // Reads from the manager attached to the client if there is one, and otherwise from the
        // value remembered for later managers.
        if (FClient.CookieManager != null)
          r = GetConverter().FormatBool(FClient.CookieManager.IgnoreSecureFlag);
        else
          r = GetConverter().FormatBool(IgnoreCookieSecure);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefClientCookieFmt"))
      {
        int fmt;
        if (FClient.CookieManager != null)
          fmt = FClient.CookieManager.DefClientCookieFmt;
        else
          fmt = DefaultCookieFormat;

        // Codes 1 to 4 map to format names; 0 and any other code read back as "undefined".
        if (fmt == 1)
          r = "netscape";
        else if (fmt == 2)
          r = "rfc2109";
        else if (fmt == 3)
          r = "rfc2965";
        else if (fmt == 4)
          r = "rfc6265";
        else
          r = "undefined";
      }
      else
        r = base.GetConfig(name);
      return r;
    }
    /// <summary>
    /// Applies a setting from text, using the same case-insensitive name matching as GetConfig;
    /// unknown names go to the base class. Most values are parsed by the shared converter and
    /// written straight to FClient, so they take effect on the live client.
    /// </summary>
    protected internal override void SetConfig(string name, string value) {
      SecureHttpClient o = this;
      if (ValueUtilities.EqualsIgnoreCase(name, "RequestCompressionLevel"))
        FClient.RequestCompressionLevel = GetConverter().ParseIntValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "RequestCompressionGZip"))
        FClient.RequestCompressionGZip = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "MaxRedirections"))
        FClient.MaxRedirections = GetConverter().ParseIntValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "SuppressRedirectionContent"))
        FClient.SuppressRedirectionContent = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "SendBufferSize"))
        FClient.SendBufferSize = GetConverter().ParseIntValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseCompression"))
        FClient.UseCompression = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "Use100Continue"))
        FClient.Use100Continue = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreUnknownTransferEncodings"))
        FClient.IgnoreUnknownTransferEncodings = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
        TempPath = GetConverter().FormatRaw(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "KeepConnectionOpen"))
        KeepConnectionOpen = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "ForceNTLMAuth"))
        FClient.ForceNTLMAuth = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseKerberosAuth"))
        o.SetUseKerberosAuth(GetConverter().ParseBoolValue(value));
      else if (ValueUtilities.EqualsIgnoreCase(name, "AuthStickToLastURL"))
        FClient.AuthStickToLastURL = GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "Cookies"))
      {
        // An empty value clears existing cookies but keeps the manager. A non-empty value is
        // loaded into the manager, which is created first if needed; the value's bytes go into a
        // memory stream that is rewound to position 0 so loading starts at the beginning.
        if (ValueUtilities.IsNullOrEmptyString(value))
        {
          if (FCookies != null)
            FCookies.Clear();
        }
        else
        {
          if (FCookies == null)
            FCookies = new SBCookieMgr.TElCookieManager();

          byte[] buf = SBUtils.__Global.BytesOfString(value);
          MemoryStream ms = new MemoryStream();
          try
          {
            SBStreams.__Global.StreamWrite(ms, buf);
            SBStreams.__Global.SetStreamPosition(ms, 0);
            try
            {
              FCookies.LoadFromStream(ms);
            }
            catch (Exception E)
            {
              // Loading failures are passed to StreamUtils.RethrowIfError instead of propagating
              // directly.
              StreamUtils.RethrowIfError(E);
            }
          }
          finally
          {
            object f = ms;
            ValueUtilities.DisposeAndNull(ref f);
            ms = (MemoryStream) f;
          }
        }
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreCookieSecureFlag"))
      {
        // The flag is applied to the client's current manager, if any, and is also remembered so
        // SetupCookieCaching applies it to managers attached later; an unparsable value falls back
        // to the remembered setting.
        if (FClient.CookieManager != null)
          FClient.CookieManager.IgnoreSecureFlag = GetConverter().ParseBoolValueOr(value, IgnoreCookieSecure);

        IgnoreCookieSecure = GetConverter().ParseBoolValueOr(value, IgnoreCookieSecure);
      }
      else if (ValueUtilities.EqualsIgnoreCase(name, "DefClientCookieFmt"))
      {
        // Accepted names, compared without regard to case, map to codes 1 to 4; any other name
        // raises an error.
        int fmt = 0;
        if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "netscape") == 0)
          fmt = 1;
        else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "rfc2109") == 0)
          fmt = 2;
        else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "rfc2965") == 0)
          fmt = 3;
        else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "rfc6265") == 0)
          fmt = 4;
        else
          ValueUtilities.ThrowWithCode(0x100001, "Invalid value");

        if (FClient.CookieManager != null)
          FClient.CookieManager.DefClientCookieFmt = fmt;

        DefaultCookieFormat = fmt;
      }
      else
        base.SetConfig(name, value);
    }
    /// <summary>
    /// The base state is cleared first, and then ResetState6 rebuilds the client and drops the
    /// cookies.
    /// </summary>
    protected internal override void ClearState()
    {
      SecureHttpClient o = this;
      base.ClearState();
      o.ResetState6();
    }
    /// <summary>
    /// The mode "local", in any case, selects caching in the owned FCookies manager as mode 1;
    /// every other mode is left to the base class.
    /// </summary>
    protected internal override void SetCookieCaching(string mode)
    {
      if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "local"))
        CookieCachingMode = 1;
      else
        base.SetCookieCaching(mode);
    }
    /// <summary>
    /// In local mode, attaches the owned manager, creating it if needed, so cookies persist across
    /// requests and appear in the Cookies setting; other modes use the base setup. The remembered
    /// secure flag is then applied to whatever manager the client ended up with, and the default
    /// format is applied only when it is non-zero.
    /// </summary>
    protected internal override void SetupCookieCaching(SBHTTPSClient.TElHTTPSClient Client)
    {
      if (CookieCachingMode == 1)
      {
        if (FCookies == null)
          FCookies = new SBCookieMgr.TElCookieManager();
        Client.CookieManager = FCookies;
      }
      else
        base.SetupCookieCaching(Client);

      if (FClient.CookieManager != null)
      {
        FClient.CookieManager.IgnoreSecureFlag = IgnoreCookieSecure;
        if (DefaultCookieFormat != 0)
          FClient.CookieManager.DefClientCookieFmt = DefaultCookieFormat;
      }
    }
    /// <summary>
    /// Read and written through the TempPath and KeepConnectionOpen settings; ResetState6 resets
    /// both.
    /// </summary>
    protected internal string TempPath;
    protected internal bool KeepConnectionOpen;
    /// <summary>
    /// Order matters here: the sink is chosen first, the traffic callbacks are attached to
    /// HandshakeData, and the header collections are created before ResetState6, which clears them
    /// and builds the native client.
    /// </summary>
    public SecureHttpClient(object owner, object context) : base(owner, context) {
      SecureHttpClient o = this;
      SetEventSink(owner, context);
      HandshakeData.SentBytesHandler += new SenderLengthHandler(GetBytesSent);
      HandshakeData.ReceivedBytesHandler += new SenderLengthHandler(GetBytesReceived);
      PreparedHeaders = new StringNameValuePairCollection();
      ReceivedHeaders = new StringNameValuePairCollection();
      o.ResetState6();
    }
    /// <summary>
    /// Virtual so derived classes can choose the sink differently; here it is the owner, when the
    /// owner implements IHttpClientEvents.
    /// </summary>
    protected internal virtual void SetEventSink(object owner, object context) {
      if (owner is IHttpClientEvents)
        EventSink = (IHttpClientEvents) owner;
    }
    /// <summary>
    /// Wires the base HTTP events and this class's handlers onto the current FClient; ResetState6
    /// calls it for each new client.
    /// </summary>
    protected internal virtual void SetupClientEvents() {
      SecureHttpClient o = this;
      o.SetupHTTPClientEvents(FClient);
      FClient.OnReceivingHeaders += HandleReceivedHeaders;
      FClient.OnPreparedHeaders += HandlePreparedHeaders;
      FClient.OnProgress += OnProgress;
      FClient.OnRedirection += OnRedirection;
      FClient.OnCookie += OnCookie;
      FClient.OnDocumentBegin += OnDocumentBegin;
      FClient.OnDocumentEnd += OnDocumentEnd;
      FClient.OnError += OnTlsError;
    }
    /// <summary>
    /// Disposes the native client, the owned cookie manager, both holders and both header
    /// collections, then lets the base class dispose its own state.
    /// </summary>
    public override void DisposeManaged() {
      object a = FClient;
      ValueUtilities.DisposeAndNull(ref a);
      FClient = (SBHTTPSClient.TElHTTPSClient) a;
      a = FCookies;
      ValueUtilities.DisposeAndNull(ref a);
      FCookies = (SBCookieMgr.TElCookieManager) a;
      a = RequestHolder;
      ValueUtilities.DisposeAndNull(ref a);
      RequestHolder = (RequestParameterStore) a;
      a = ConnectionHolder;
      ValueUtilities.DisposeAndNull(ref a);
      ConnectionHolder = (HttpResponseAdapter) a;
      a = PreparedHeaders;
      ValueUtilities.DisposeAndNull(ref a);
      PreparedHeaders = (StringNameValuePairCollection) a;
      a = ReceivedHeaders;
      ValueUtilities.DisposeAndNull(ref a);
      ReceivedHeaders = (StringNameValuePairCollection) a;
      base.DisposeManaged();
    }
    /// <summary>
    /// All formatting and parsing in GetConfig and SetConfig goes through this single shared
    /// ClientFactory instance.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
      return ClientFactory.Instance40;
    }
    /// <summary>
    /// Factory and converter for this component. The static constructor creates the one shared
    /// instance, and CreateComponent builds a new SecureHttpClient for a given owner and context.
    /// </summary>
    public class ClientFactory : TlsClientSettingsBase.ClientHelper  {
      public static readonly ClientFactory Instance40;
      protected internal ClientFactory(){
      }
      static ClientFactory(){
        Instance40 = new ClientFactory();
      }
      public override Type GetComponentType() {
        return typeof(SecureHttpClient);
      }
      public override Object CreateComponent(Object owner, Object context) {
        return new SecureHttpClient(owner, context);
      }
    }
}
#endregion
} // Core
