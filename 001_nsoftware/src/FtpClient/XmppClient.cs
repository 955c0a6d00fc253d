/*
 * Holds the settings, credentials, connection state and contact collections of an XMPP client, and
 * exposes them through getter and setter pairs. The constructor creates two HeaderReader and two
 * XmlParser instances: the secure pair receives this object as owner and the input pair receives
 * null. It then applies defaults through InitializeDefaults, which ends by calling ResetState to
 * clear every negotiation flag and counter. Contacts are kept in a Hashtable keyed by name, filled
 * one at a time or by ParseContacts reading the children of /iq/query. Buddies are kept in an
 * ObjectList whose empty slots EnsureBuddy fills on first access. The secret password, subject,
 * status and state setters write under _syncLock.
 */
using System;
using System.Security.Cryptography.X509Certificates;
namespace FtpClient{
internal partial class XmppClient: ImapSessionBase, IFtpCommands {
#region Fields
/// <summary>
/// Error codes carried by OAuthException. In the code here, ErrorAlreadyConnected is thrown by
/// SetUserName and SetResource while a request is pending, and ErrorInvalidXml is thrown by
/// ParseContacts.
/// </summary>
public const int ErrorConnectFailed = 600;
public const int ErrorAuthFailed = 601;
public const int ErrorAlreadyConnected = 602;
public const int ErrorInvalidXml = 603;
public const int ErrorTimeout = 604;
public const int ErrorNotConnected = 605;
public const int ErrorInvalidArgument = 606;
public const int ErrorUnsupported = 607;
public const int ErrorBuddyIndex = 610;
public const int ErrorBuddyExists = 611;
public const int ErrorSessionClosed = 612;
public const int ErrorSecure = 613;
/// <summary>
/// Values kept in _state through SetState and read back by GetState.
/// </summary>
public const int StateDisconnected = 0;
public const int StateConnecting = 1;
public const int StateConnected = 2;
public const int StateAuthenticated = 3;
private const string StreamEndTag = "</stream:stream>";
private HeaderReader _inputReader;
private HeaderReader _secureReader;
private XmlParser _inputWriter;
private XmlParser _secureWriter;
private bool _isSecure;
private bool _isBound;
private const string TlsNamespace = "urn:ietf:params:xml:ns:xmpp-tls";
private const string SaslNamespace = "urn:ietf:params:xml:ns:xmpp-sasl";
private const string BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";
private const string SessionNamespace = "urn:ietf:params:xml:ns:xmpp-session";
private const string StreamsNamespace = "http://etherx.jabber.org/streams";
private const string AuthNamespace = "jabber:iq:auth";
private const string RegisterNamespace = "jabber:iq:register";
private const string RosterNamespace = "jabber:iq:roster";
private const string DataNamespace = "jabber:x:data";
private const string CompressNamespace = "http://jabber.org/features/compress";
private const string PingNamespace = "urn:xmpp:ping";
private const string DiscoInfoNamespace = "http://jabber.org/protocol/disco#info";
private const string SiNamespace = "http://jabber.org/protocol/si";
private const string IbbNamespace = "http://jabber.org/protocol/ibb";
private const string ReceiptsNamespace = "urn:xmpp:receipts";
private const string DelayNamespace = "urn:xmpp:delay";
private const int ChannelPlain = 0;
private const int ChannelSecure = 1;
private int streamVersion;
private bool bindAvailable;
private bool sessionAvailable;
private bool saslCompleted;
private bool IgnorePresence;
private bool UseCompression;
private bool tlsAvailable;
private bool _serverHostAutoSet;
private const int SaslStepNone = 0;
private const int SaslStepAuth = 1;
private const int SaslStepChallenge = 2;
private const int SaslStepSuccess = 3;
private const int SaslStepFailure = 4;
private bool IsAvailable;
private const string SaslDigestMd5 = "SASL/DIGEST-MD5";
private const string SaslCramMd5 = "SASL/CRAM-MD5";
private const string SaslPlain = "SASL/PLAIN";
private const string SaslNtlm = "SASL/NTLM";
private const string SaslGssapi = "SASL/GSSAPI";
private const string SaslFacebookPlatform = "SASL/X-FACEBOOK-PLATFORM";
private const string SaslMessengerOAuth2 = "SASL/X-MESSENGER-OAUTH2";
private const string SaslExternal = "SASL/EXTERNAL";
private const string DigestAuthMethod = "AuthIQ/Digest";
private const string PlaintextAuthMethod = "AuthIQ/Plaintext";
private const int DefaultPort = 5222;
private const int DefaultSecurePort = 5223;
internal const int PresenceNone = 0;
internal const int PresenceAvailable = 1;
internal const int PresenceAway = 2;
internal const int PresenceExtendedAway = 3;
internal const int PresenceDoNotDisturb = 4;
private FtpLogging.TextBuilder _clientNonceSource;
private FtpLogging.TextBuilder _serverNonceSource;
private const char Separator1 = '\u0001';
private const char Separator2 = '\u0002';
private const char Separator3 = '\u0003';
private const char Separator4 = '\u0004';
private const char Separator5 = '\u0005';
private bool ParseHtml;
private bool inPreformatted;
public const int SubscriptionNone = 0;
public const int SubscriptionTo = 1;
public const int SubscriptionFrom = 2;
public const int SubscriptionBoth = 3;
public const int SubscriptionRemove = 4;
private int _state;
private int iqCounter;
private int requestCounter;
private bool featuresReceived;
private bool awaitingReply;
private string[] expectedElements;
private string[] expectedTypes;
private CompressionSession _session;
private EventSink _sessionHost;
private FtpLogging.ByteStream _readBuffer;
private FtpLogging.ByteStream _writeBuffer;
private bool Overwrite;
private bool EnableMessageDeliveryReceipts;
private int _retryCount;
private bool RetrieveRoster = true;
/// <summary>
/// Holds node, domain and resource. SetCredentials resets and re-parses it, and GetUserName,
/// GetResource and GetTag read their values from it.
/// </summary>
private Jid _userJid = new Jid("", "", "");
private string _server = "";
private string _userName = "";
private string _serverHost = "";
private string _password = "";
private string _authorizationId = "";
private string _pendingText = "";
private string _tag = "";
private int _version = 1;
/// <summary>
/// The default method is the second entry of _defaultMethodNames.
/// </summary>
private string _authMethod = _defaultMethodNames[1];
/// <summary>
/// Starts as a reference to the shared _allMethods array itself. GetAuthMethods relies on that
/// reference identity to report "*".
/// </summary>
private string[] _authMethods = _allMethods;
/// <summary>
/// Starts with the digest method first, then plaintext.
/// </summary>
private string[] _authIqMethods = new string[]{DigestAuthMethod, PlaintextAuthMethod};
private FtpLogging.ObjectList _buddyIndexes = new FtpLogging.ObjectList();
private FtpLogging.ObjectList _pendingBuddies = new FtpLogging.ObjectList();
private System.Collections.Hashtable _contacts = new System.Collections.Hashtable();
private FtpLogging.ObjectList _buddies = new FtpLogging.ObjectList();
private FtpLogging.TextBuilder _secretPassword = new FtpLogging.TextBuilder();
private string _subject = "";
private string _status = "";
private string _sessionId = "";
private string _cookie = "";
private string _nonce = "";
private string _realm = "";
private string FireAsMessage = "";
private string pendingIqId = "";
private bool SendSubscriptionResponse = true;
private string AccessToken = "";
private string ClientId = "";
private bool EscapeNameAndGroup = true;
private string _language = "";
private string _description = "";
private string _errorType = "";
private FtpLogging.ObjectList pendingRequests = new FtpLogging.ObjectList();
private int _bufferSize = 4096;
private string MessageDeliveryReceiptId = "";
/// <summary>
/// Each semaphore starts at 1 with a maximum of 1, so only one holder can enter at a time.
/// </summary>
private System.Threading.SemaphoreSlim _readSemaphore = new System.Threading.SemaphoreSlim(1, 1);
private System.Threading.SemaphoreSlim _writeSemaphore = new System.Threading.SemaphoreSlim(1, 1);
#endregion
#region Authentication method lists
/// <summary>
/// "*" returns the shared _allMethods array itself, not a copy. Any other value is split on commas,
/// and each piece is compared case-insensitively with every entry of _allMethods. On a match, the
/// canonical spelling from _allMethods is kept. Output order follows the input, a name repeated in
/// the input appears twice, and unknown names are dropped. If every name is unknown, the result is
/// an empty array.
/// </summary>
public static string[] ParseAuthMethods(string value) {
  if (value.Equals("*")) {
    return _allMethods;
  }
  string[] names = StringUtil._37E(value, ",", true);
  FtpLogging.ObjectList methods = new FtpLogging.ObjectList();
  for (int i = 0; i < names.Length; i++) {
    string name = names[i];
    for (int j = 0; j < _allMethods.Length; j++) {
      if (StringUtil.EqualsIgnoreCase(name, _allMethods[j])) {
        methods.Add((object)_allMethods[j]);
      }
    }
  }
  return (string[])methods.ToArray(typeof(string));
}
#endregion
#region Constructors
/// <summary>
/// The owner becomes _sessionHost only when it is an EventSink. Each reader and parser is switched
/// with _VO(false) before InitializeDefaults runs.
/// </summary>
public XmppClient(object owner, object context) : base(owner, context) {
  if (owner is EventSink)
    this._sessionHost = (EventSink) owner;

  TextCodec._1x("utf-8");
  TextCodec._umc("utf-8");

  _inputReader = new HeaderReader(null, context);
  _inputReader._VO(false);

  _secureReader = new HeaderReader(this, context);
  _secureReader._VO(false);

  _inputWriter = new XmlParser(null, context);
  _inputWriter._VO(false);

  _secureWriter = new XmlParser(this, context);
  _secureWriter._VO(false);

  // An OAuthException from InitializeDefaults is swallowed, so construction still completes, but
  // any default after the failing step is left unapplied.
  try {
    InitializeDefaults();
  }catch (OAuthException) {}
}
/// <summary>
/// A host that is not an EventSink leaves the previous _sessionHost in place. The host is passed to
/// the base class in every case.
/// </summary>
public override void SetSessionHost(object host) {
  if (host is EventSink) {
    _sessionHost = (EventSink) host;
  }
  base.SetSessionHost(host);
}
#endregion
#region Dispose
/// <summary>
/// Cleans up the class.
/// </summary>
public override void Dispose(bool disposing) {
  // Each reader and parser is disposed only if it is non-null, and the base class is disposed
  // last.
  if (_inputReader != null ) { _inputReader.Dispose(); }
  if (_secureReader != null ) { _secureReader.Dispose(); }
  if (_inputWriter != null ) { _inputWriter.Dispose(); }
  if (_secureWriter != null ) { _secureWriter.Dispose(); }
  base.Dispose(disposing);
}
#endregion
#region Contacts
/// <summary>
/// Looks the contact up by name. If it is absent and create is true, a RosterItem with an empty
/// value is stored and returned. If it is absent and create is false, the result is null.
/// </summary>
public global::RosterItem GetOrAddContact(string name, bool create) {
  global::RosterItem contact = (global::RosterItem)ArrayUtil._gnH(_contacts, name);
  if ((contact == null) && create) {
    contact = new global::RosterItem(name, "");
    ArrayUtil._oJH(_contacts, name, contact);
  }
  return contact;
}
/// <summary>
/// Returns the live table, so changes made by the caller change this client's contacts.
/// </summary>
public System.Collections.Hashtable GetContacts() {
  return _contacts;
}
#endregion
#region UserIM properties
public string GetServer() {
  return _server;
}
public void SetServer(string value) {
  _server = value;
}
#endregion
#region UserInformation properties
public string GetJid() {
  string jid = _userJid.Node;
  string domain = "";
  if (_password.Length > 0) {
    domain = _password;
  } else
  if (!StringUtil.EqualsIgnoreCase(_userName, GetServerHost())) {
    domain = _userName;
  } else
  if (!StringUtil.EqualsIgnoreCase(_serverHost, GetDefaultHost())) {
    domain = _serverHost;
  }
  if (domain.Length > 0) {
    jid = jid + "@" + domain;
  }
  return jid;
}
public string GetUserName() {
  return _userJid.Node;
}
/// <summary>
/// Refused while a request is pending. Otherwise the JID is rebuilt with the new user, the current
/// GetPassword() value as the domain argument, and the current resource.
/// </summary>
public void SetUserName(string user) {
  if (HasPendingRequest()) {
    throw new OAuthException(ErrorAlreadyConnected, "Cannot change User while connected.");
  }
  SetCredentials(user, GetPassword(), GetResource());
}
/// <summary>
/// _userName takes precedence over the domain parsed into _userJid.
/// </summary>
public string GetDomain() {
  if (_userName.Length > 0) {
    return _userName;
  }
  return _userJid.Domain;
}
public void SetDomain(string value) {
  _userName = value != null ? value : "";
}
/// <summary>
/// An empty server host falls back to GetDefaultHost().
/// </summary>
public string GetServerHost() {
  if (_serverHost.Length > 0) {
    return _serverHost;
  }
  return GetDefaultHost();
}
/// <summary>
/// Marks the value as set by the caller, so a later SetHost will not clear it.
/// </summary>
public void SetServerHost(string host) {
  _serverHost = host != null ? host : "";
  _serverHostAutoSet = false;
}
public string GetPassword() {
  return _password;
}
public void SetPassword(string value) {
  _password = value != null ? value : "";
}
public string GetAuthorizationId() {
  return _authorizationId;
}
public void SetAuthorizationId(string value) {
  _authorizationId = value;
}
public string GetResource() {
  return _userJid.Resource;
}
/// <summary>
/// Refused while a request is pending. The current user and GetDomain() value are kept while the
/// resource is replaced.
/// </summary>
public void SetResource(string resource) {
  if (HasPendingRequest()) {
    throw new OAuthException(ErrorAlreadyConnected, "Cannot change Resource while connected.");
  }
  SetCredentials(GetUserName(), GetDomain(), resource);
}
public Jid CreateJid(string user) {
  return new Jid(user, GetDomain());
}
public string GetTag() {
  return _userJid.FullJid;
}
/// <summary>
/// Reset runs before Parse so that no part of the previous JID survives.
/// </summary>
public void SetCredentials(string user, string domain, string resource) {
  _userJid.Reset();
  _userJid.Parse(user, domain, resource);
}
public int GetVersion() {
  return _version;
}
public bool IsSecure() {
  return IsAvailable;
}
public string GetAuthMethod() {
  return _authMethod;
}
public string GetAuthMethods() {
  // This is a reference comparison: only the array returned for "*" is reported as "*". A list
  // that names every method explicitly is joined with commas instead.
  if (_authMethods == _allMethods) {
    return "*";
  }
  return StringUtil._nQi(_authMethods, ",");
}
/// <summary>
/// _authMethods is replaced before the empty check, so after the code 202 exception the field holds
/// the empty array.
/// </summary>
public void SetAuthMethods(string value) {
  _authMethods = ParseAuthMethods(value);
  if (_authMethods.Length == 0) {
    string message = "Invalid argument: authentication method list contained no recognizable methods.";
    throw new OAuthException(202, message);
  }
}
public string GetAuthIqMethods() {
  return StringUtil._nQi(_authIqMethods, ",");
}
/// <summary>
/// Unlike SetAuthMethods, an empty result is stored without error.
/// </summary>
public void SetAuthIqMethods(string value) {
  _authIqMethods = ParseAuthMethods(value);
}
public string GetDefaultHost() {
  return _RJe();
}
/// <summary>
/// The two host names checked here set the server host to "gmail.com" and mark it as auto-set. For
/// any other host, an auto-set value is cleared, while a value set through SetServerHost stays. For
/// example, SetHost("talk.google.com") followed by SetHost("xmpp.example") leaves the server host
/// as "".
/// </summary>
public void SetHost(string host) {
  _Y5b(host);
  if (StringUtil.EqualsIgnoreCase(host, "talk.google.com") || StringUtil.EqualsIgnoreCase(host, "talkx.l.google.com")) {
    SetServerHost("gmail.com");
    _serverHostAutoSet = true;
    return;
  }
  if (_serverHostAutoSet) {
    SetServerHost("");
    _serverHostAutoSet = false;
  }
}
public int GetIdleTimeout() {
  return _U2h();
}
public void SetPort(int port) {
  _Lxh(port);
}
public string GetSecretPassword() {
  return _secretPassword._DHf();
}
/// <summary>
/// The builder is emptied with _cWe(0) and then refilled under the lock. A null value is stored as
/// an empty string.
/// </summary>
public void SetSecretPassword(string value) {
  lock (_syncLock) {
    _secretPassword._cWe(0);
    _secretPassword._jvF(value == null ? "" : value);
  }
}
public string GetSubject() {
  return _subject;
}
public void SetSubject(string value) {
  lock (_syncLock) {
    _subject = value;
  }
}
public string GetStatus() {
  return _status;
}
public void SetStatus(string value) {
  lock (_syncLock) {
    _status = value;
  }
}
public int GetState() {
  return _state;
}
public void SetState(int state) {
  lock (_syncLock) {
    _state = state;
  }
}
public string GetSessionId() {
  return _sessionId;
}
public void SetSessionId(string value) {
  _sessionId = value;
}
public string GetCookie() {
  return _cookie;
}
/// <summary>
/// When ParseHtml is set, fresh builders replace both nonce sources before
/// _secureWriter._EFE(value) runs. Their text afterwards becomes _cookie and _sessionId
/// respectively. Otherwise the value is stored unchanged.
/// </summary>
public void SetCookie(string value) {
  if (ParseHtml) {
    _serverNonceSource = new FtpLogging.TextBuilder();
    _clientNonceSource = new FtpLogging.TextBuilder();
    _secureWriter._EFE(value);
    _cookie = _serverNonceSource._DHf();
    _sessionId = _clientNonceSource._DHf();
    return;
  }
  _cookie = value;
}
public string GetNonce() {
  return _nonce;
}
public string GetRealm() {
  return _realm;
}
public override string GetLanguage() {
  return _language;
}
public override void SetLanguage(string language) {
  _language = language;
}
public string GetDescription() {
  return _description;
}
public void SetDescription(string description) {
  _description = description;
}
/// <summary>
/// EnsureBuddy validates the index and fills an empty slot first, so a valid index never yields
/// null.
/// </summary>
public RosterItem GetBuddy(int index) {
  EnsureBuddy(index);
  return (RosterItem) _buddies[index];
}
private void SetBuddy(int index, RosterItem buddy) {
  EnsureBuddy(index);
  _buddies._PKf(buddy, index);
}
/// <summary>
/// Valid indexes run from 0 to Count minus 1. The list is never grown here: an index outside that
/// range throws code 202. A null slot is replaced by a new RosterItem owned by this client.
/// </summary>
private void EnsureBuddy(int index) {
  if ((index < 0) || (index >= _buddies.Count)) {
    throw new OAuthException(202, "Invalid XMPPBuddyIndex.");
  }
  if (_buddies[index] == null) {
    _buddies._PKf(new RosterItem(this), index);
  }
}
public FtpLogging.ObjectList GetBuddies() {
  return _buddies;
}
public int GetBuddyCount() {
  return (_buddies.Count);
}
#endregion
#region XmppBuddy.Config()-wrappers
public int GetProtocolVersion() {
  return GetVersion();
}
#endregion
#region Defaults
/// <summary>
/// Order matters. SetResource goes through SetCredentials, and SetHost("") clears any auto-set
/// server host. The port becomes DefaultPort (5222), and ResetState runs last on top of those
/// settings.
/// </summary>
private void InitializeDefaults() {
  SetResource("IPWorks XMPP Agent");
  _UZA(true);
  _TWi(20);
  _uHh = 2;
  SetHost("");
  _hyg(3);
  SetPort(DefaultPort);
  ResetState();
}
#endregion
#region Reset State
/// <summary>
/// Both readers and the input parser are reset and reconfigured. After that, negotiation flags, the
/// iq counter and the pending iq id go back to their starting values, so the next stream
/// negotiation begins from nothing.
/// </summary>
private void ResetState() {
  _secureReader._zwG();
  _secureReader._RtG(false);
  _secureReader._eQD(true);
  _inputReader._zwG();
  _inputReader._RtG(false);
  _inputReader._eQD(true);
  _inputWriter._zwG();
  _inputWriter._xdH(true);
  _inputWriter._RtG(true);
  _tag = "";
  streamVersion = 0;
  bindAvailable = false;
  sessionAvailable = false;
  tlsAvailable = false;
  saslCompleted = false;
  featuresReceived = false;
  iqCounter = 0;
  pendingIqId = "";
  _Bzi = "";
  awaitingReply = false;
  _isSecure = false;
  _isBound = false;
  _buddyIndexes._7nd(0);
  _pendingBuddies._7nd(0);
}
#endregion
#region Contact parsing
/// <summary>
/// The table is cleared before parsing, so a failure partway leaves only the contacts read so far.
/// Any OAuthException is rethrown as ErrorInvalidXml with the original message appended.
/// </summary>
private void ParseContacts() {
  try {
    _contacts.Clear();
    _inputWriter._s2f("/iq/query");
    // The child count is read once before the loop. Indexes start at 1 because they are used
    // inside the bracketed path.
    for (int count = _inputWriter._nj().Count, i = 1; i <= count; i++) {
      _inputWriter._s2f("/iq/query/[" + i.ToString() + "]");
      string name = _inputWriter._NDH();
      // Children named "instructions" are skipped, as are those for which MatchesElement("x",
      // DataNamespace) is true. Each other child becomes a RosterItem named after the element,
      // with _gkf() as its value.
      if (!StringUtil.EqualsIgnoreCase(name, "instructions") && !MatchesElement("x", DataNamespace)) {
        ArrayUtil._oJH(_contacts, name, new global::RosterItem(name, _inputWriter._gkf()));
      }
    }
  }catch (OAuthException ex) {
    string message = "XML data is invalid: " + OAuthException._1TE(ex);
    throw new OAuthException(ErrorInvalidXml, message);
  }
}
public void AddContact(string name, string value) {
  ArrayUtil._oJH(_contacts, name, new global::RosterItem(name, value));
}
#endregion
#region Dependents
/// <summary>
/// Scans the buddies in order and returns the first whose Equals accepts the Jid, or null if none
/// does. Because it goes through GetBuddy, empty slots are filled with new RosterItem entries
/// during the scan.
/// </summary>
private RosterItem FindBuddy(Jid jid) {
  for (int i = 0; i < GetBuddyCount(); ++i) {
    if (GetBuddy(i).Equals((object)jid)) {
      return GetBuddy(i);
    }
  }
  return null;
}
#endregion
}}
