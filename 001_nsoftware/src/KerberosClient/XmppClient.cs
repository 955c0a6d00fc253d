/*
 * Implements an XMPP client over a base connection class. DoLogin opens the XML stream, negotiates
 * TLS, authenticates by SASL or IQ auth, optionally starts compression, binds a resource and
 * session, fetches the roster and announces presence. Outgoing stanzas are built as strings and
 * sent through SendXml. Incoming bytes go through ProcessIncoming into _incomingXml, which calls
 * HandleStreamOpen and ProcessIncomingXml for each stanza. ProcessIncomingXml dispatches to the
 * presence, message and IQ handlers and clears _awaitingResponse when a stanza matches, which
 * releases the blocking SendAndWaitFor used by every login step.
 */
using System;
using IPWorks.KeyChecks;
namespace KerberosClient {
	internal class XmppClient: ImapProtocolBase, IMailSettings {
		   /// <summary>
		   /// Error codes carried by MailException for this protocol: 600 to 607 cover protocol,
		   /// connection, state, XML, response, TLS/SSL and authentication failures, and 610 to 613
		   /// cover file-transfer failures.
		   /// </summary>
		   public const int ErrorProtocol = 600;
		   public const int ErrorDisconnected = 601;
		   public const int ErrorInvalidState = 602;
		   public const int ErrorInvalidXml = 603;
		   public const int ErrorInvalidResponse = 604;
		   public const int ErrorTlsRequired = 605;
		   public const int ErrorSslRequired = 606;
		   public const int ErrorAuthFailed = 607;
		   public const int ErrorEmptyFile = 610;
		   public const int ErrorFileTransfer = 611;
		   public const int ErrorUnknownTransfer = 612;
		   public const int ErrorNotSupported = 613;
		   public const int ModeDefault = 0;
		   public const int ModeSecure = 1;
		   public const int ModePlain = 2;
		   public const int ModeCustom = 3;
		   /// <summary>
		   /// Sent by CloseStream as the last outgoing text, so the server sees the document end
		   /// before the socket closes.
		   /// </summary>
		   private const string StreamCloseTag = "</stream:stream>";
		   /// <summary>
		   /// Every outgoing string is fed through _outgoingXml (no owner, so no callbacks) before
		   /// it is sent; _incomingXml has this object as owner and delivers stream-open, stanza
		   /// and stream-close callbacks.
		   /// </summary>
		   private XmlStreamWriter _outgoingXml;
		   private XmlStreamWriter _incomingXml;
		   private HtmlParser _stanzaParser;
		   private HtmlParser _htmlParser;
		   /// <summary>
		   /// _streamOpen is true between OpenStream and CloseStream, and DoLogout only sends a
		   /// closing tag while it is set; _streamHeaderReceived is one of the two conditions
		   /// OpenStream waits for.
		   /// </summary>
		   private bool _streamOpen;
		   private bool _streamHeaderReceived;
		   /// <summary>
		   /// Namespace URIs compared by IsElement and HasNamespace against incoming elements; a
		   /// tag with the wrong namespace does not count as a match.
		   /// </summary>
		   private const string NsTls = "urn:ietf:params:xml:ns:xmpp-tls";
		   private const string NsSasl = "urn:ietf:params:xml:ns:xmpp-sasl";
		   private const string NsBind = "urn:ietf:params:xml:ns:xmpp-bind";
		   private const string NsSession = "urn:ietf:params:xml:ns:xmpp-session";
		   private const string NsStreams = "http://etherx.jabber.org/streams";
		   private const string NsIqAuth = "jabber:iq:auth";
		   private const string NsIqRegister = "jabber:iq:register";
		   private const string NsIqRoster = "jabber:iq:roster";
		   private const string NsXData = "jabber:x:data";
		   private const string NsCompress = "http://jabber.org/features/compress";
		   private const string NsPing = "urn:xmpp:ping";
		   private const string NsDiscoInfo = "http://jabber.org/protocol/disco#info";
		   private const string NsSi = "http://jabber.org/protocol/si";
		   private const string NsIbb = "http://jabber.org/protocol/ibb";
		   private const string NsReceipts = "urn:xmpp:receipts";
		   private const string NsDelay = "urn:xmpp:delay";
		   private const int StreamVersionLegacy = 0;
		   private const int StreamVersion1 = 1;
		   /// <summary>
		   /// Set to 1 by HandleStreamOpen only when the server header says version 1.0;
		   /// ParseFeatures ignores the features element unless this is at least 1.
		   /// </summary>
		   private int _streamVersion = 0;
		   /// <summary>
		   /// Capabilities learned from the current stream's features. ResetState clears them all,
		   /// because every restarted stream (after TLS, SASL or compression) announces its own
		   /// feature set.
		   /// </summary>
		   private bool _bindSupported = false;
		   private bool _sessionSupported = false;
		   /// <summary>
		   /// While true, ParseFeatures adds no SASL mechanisms from a features element; ResetState
		   /// sets it back to false.
		   /// </summary>
		   private bool _mechanismsLocked = false;
		   private bool _ignorePresence = false;
		   private bool _useCompression = false;
		   private bool _tlsOffered = false;
		   /// <summary>
		   /// True only while _host was filled in by SetServerName, so that a later change of
		   /// server can clear that automatic host without touching one the caller set through
		   /// SetHost.
		   /// </summary>
		   private bool _hostFromServer = false;
		   private const int LoginStepNone = 0;
		   private const int LoginStepConnect = 1;
		   private const int LoginStepStream = 2;
		   private const int LoginStepAuth = 3;
		   private const int LoginStepDone = 4;
		   private bool _available = false;
		   /// <summary>
		   /// Turns a comma list into canonical method names. "*" returns the shared AllAuthMethods
		   /// array itself, which GetAuthMethods later spots by reference. Other names are matched
		   /// without case against AllAuthMethods and added in their canonical spelling, in input
		   /// order; unknown names are dropped. Example: "sasl/plain,bogus" gives ["SASL/PLAIN"]. A
		   /// name listed twice is added twice.
		   /// </summary>
		   public static string[] ParseMethods(string methods) {
			  if (methods.Equals("*")) {
				 return AllAuthMethods;
			  }
			  string[] names = TextUtil.Split(methods, ",", true);
			  ObjectList result = new ObjectList();
			  for (int i = 0; i < names.Length; i++) {
				 string name = names[i];
				 for (int j = 0; j < AllAuthMethods.Length; j++) {
					if (TextUtil.EqualsIgnoreCase(name, AllAuthMethods[j])) {
					   result.Add(AllAuthMethods[j]);
					}
				 }
			  }
			  return ((string[])result.ToArray(typeof(string)));
		   }
		   private bool _retrieveRoster = true;
		   /// <summary>
		   /// Account JID; user, domain and resource are replaced through SetJid, and HandleIq
		   /// overwrites it with the JID the server returns after resource binding.
		   /// </summary>
		   private JabberId _jid = new JabberId("", "", "");
		   private string _authorizationIdentity = "";
		   private string _domain = "";
		   private string _host = "";
		   private string _realm = "";
		   private string _password = "";
		   /// <summary>
		   /// Server authentication data taken from the second DIGEST-MD5 challenge by
		   /// AuthenticateSasl.
		   /// </summary>
		   private string _serverAuth = "";
		   /// <summary>
		   /// Stream id from the server's stream header; ComputeDigest combines it with the
		   /// password for IQ digest authentication.
		   /// </summary>
		   private string _streamId = "";
		   /// <summary>
		   /// Presence code, an index into PresenceShowValues and PresenceDescriptions; 1 starts
		   /// the client as available for chat with the matching description.
		   /// </summary>
		   private int _presence = 1;
		   private string _presenceStatus = XmppClient.PresenceDescriptions[1];
		   /// <summary>
		   /// Starts as the very AllAuthMethods instance, so GetAuthMethods reports "*" until
		   /// SetAuthMethods is called with a list.
		   /// </summary>
		   private string[] _authMethods = AllAuthMethods;
		   private string[] _defaultAuthMethods = new string[] {
				 "AuthIQ/Digest",
				 "AuthIQ/Plaintext"
			  };
		   /// <summary>
		   /// Method names the server offers, filled from the features element or, for a pre-1.0
		   /// stream, by HandleStreamOpen; emptied by ResetState on each new stream.
		   /// </summary>
		   private ObjectList _serverAuthMethods = new ObjectList();
		   private ObjectList _compressionMethods = new ObjectList();
		   /// <summary>
		   /// Registration form fields keyed by element name, filled by ParseRegistrationFields and
		   /// AddRegistrationField and serialized by SubmitRegistration.
		   /// </summary>
		   private System.Collections.Hashtable _fields = new System.Collections.Hashtable();
		   private ObjectList _buddies = new ObjectList();
		   /// <summary>
		   /// Extra XML appended to an outgoing message after the body; SendMessage empties it
		   /// after building each message.
		   /// </summary>
		   private TextBuffer _messageBody = new TextBuffer();
		   private string _thread = "";
		   private string _subject = "";
		   private string _body = "";
		   private string _rawBody = "";
		   private string _receivedXml = "";
		   private string _delayStamp = "";
		   /// <summary>
		   /// Stored with a leading and trailing comma, for example ",404,503,", so HandleMessage
		   /// can look for ",code," without matching a code inside a longer one.
		   /// </summary>
		   private string _fireAsMessage = "";
		   /// <summary>
		   /// Id of the most recent IQ or message, set by NextIqId and NextMessageId; when no tags
		   /// are expected, ProcessIncomingXml matches an iq result against this value.
		   /// </summary>
		   private string _lastId = "";
		   private bool _sendSubscriptionResponse = true;
		   private string _accessToken = "";
		   private string _clientId = "";
		   private bool _escapeNameAndGroup = true;
		   private string _localFile = "";
		   private string _outputPath = "";
		   private string _sendFileName = "";
		   private ObjectList _transfers = new ObjectList();
		   /// <summary>
		   /// Bytes read per outgoing in-band data block; also announced as block-size in the open
		   /// request.
		   /// </summary>
		   private int _blockSize = 4096;
		   private string _receiptId = "";
		   /// <summary>
		   /// Presence codes; they are indexes into PresenceShowValues and PresenceDescriptions, so
		   /// only 0 to 4 are valid.
		   /// </summary>
		   public const int PresenceOffline = 0;
		   public const int PresenceChat = 1;
		   public const int PresenceAway = 2;
		   public const int PresenceXa = 3;
		   public const int PresenceDnd = 4;
		   private int _messageType;
		   /// <summary>
		   /// Counters behind NextIqId and NextMessageId; ResetState zeroes only the IQ counter,
		   /// and MessageId can set the message counter.
		   /// </summary>
		   private int _iqCounter = 0;
		   private int _messageCounter = 0;
		   private bool _featuresReceived = false;
		   /// <summary>
		   /// While _awaitingResponse is true, _expectedTags[i] and _expectedNamespaces[i] form
		   /// pairs that an incoming stanza must match; empty arrays mean "an iq result with
		   /// _lastId, or any non-iq stanza".
		   /// </summary>
		   private bool _awaitingResponse = false;
		   private bool _parseHtml = false;
		   private string[] _expectedTags;
		   private string[] _expectedNamespaces;
		   /// <summary>
		   /// Non-null after StartCompression: SendXml compresses every outgoing string and
		   /// ProcessIncoming decompresses every received block. It is closed by CloseStream and
		   /// RaiseDisconnected.
		   /// </summary>
		   private ZlibCompressor _compressor = null;
		   private IClientEvents _events;
		   private bool _inPre = false;
		   private DataSource _sendStream = null;
		   private DataSource _receiveStream = null;
		   private bool _overwrite = false;
		   private bool _deliveryReceipts = false;
		   /// <summary>
		   /// Connection phase used by RaiseConnected to report success only once when SSL starts
		   /// right after the socket opens.
		   /// </summary>
		   private int _connectState;
		   private const char MarkerLt = '\u0001';
		   private const char MarkerGt = '\u0002';
		   private const char MarkerAmp = '\u0003';
		   private const char MarkerNbsp = '\u0004';
		   private const char MarkerQuot = '\u0005';
		   private static byte[] StreamCloseBytes = TextUtil.GetBytes("</stream:stream>");
		   /// <summary>
		   /// Empty arrays that SendIq passes as the expected tags, which switches
		   /// ProcessIncomingXml to id-based matching.
		   /// </summary>
		   private static string[] NoTags = new string[0];
		   /// <summary>
		   /// Each tags array is paired by index with the namespaces array after it;
		   /// ProcessIncomingXml matches a stanza only when both the tag and its namespace at the
		   /// same index agree.
		   /// </summary>
		   private static string[] DigestTags = new string[] {
				 "success",
				 "challenge",
				 "failure"
			  };
		   private static string[] DigestNamespaces = new string[] {
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl"
			  };
		   private static string[] SaslResultTags = new string[] {
				 "success",
				 "failure"
			  };
		   private static string[] SaslResultNamespaces = new string[] {
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl"
			  };
		   private static string[] NtlmTags = new string[] {
				 "success",
				 "challenge",
				 "failure"
			  };
		   private static string[] NtlmNamespaces = new string[] {
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl"
			  };
		   private static string[] GssapiTags = new string[] {
				 "success",
				 "challenge",
				 "failure"
			  };
		   private static string[] GssapiNamespaces = new string[] {
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl"
			  };
		   /// <summary>
		   /// SendAndWaitFor compares by reference against these two arrays: a caller that passes
		   /// them is expecting the server to end the stream, and a disconnect is then not reported
		   /// as an error.
		   /// </summary>
		   private static string[] StreamErrorTags = new string[] {
				 "stream:error"
			  };
		   private static string[] StreamErrorNamespaces = new string[] {
				 "http://etherx.jabber.org/streams"
			  };
		   private static string[] CramTags = new string[] {
				 "success",
				 "challenge",
				 "failure"
			  };
		   private static string[] CramNamespaces = new string[] {
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl",
				 "urn:ietf:params:xml:ns:xmpp-sasl"
			  };
		   /// <summary>
		   /// Method names as stored in _authMethods; the "SASL/" prefix matches the one
		   /// ParseFeatures puts before each mechanism name the server lists.
		   /// </summary>
		   private const string AuthSaslDigestMd5 = "SASL/DIGEST-MD5";
		   private const string AuthSaslCramMd5 = "SASL/CRAM-MD5";
		   private const string AuthSaslPlain = "SASL/PLAIN";
		   private const string AuthSaslNtlm = "SASL/NTLM";
		   private const string AuthSaslGssapi = "SASL/GSSAPI";
		   private const string AuthSaslFacebook = "SASL/X-FACEBOOK-PLATFORM";
		   private const string AuthSaslMessengerOAuth2 = "SASL/X-MESSENGER-OAUTH2";
		   private const string AuthSaslExternal = "SASL/EXTERNAL";
		   private const string AuthIqDigest = "AuthIQ/Digest";
		   private const string AuthIqPlaintext = "AuthIQ/Plaintext";
		   /// <summary>
		   /// DoLogin treats 5222 as the plain port needing STARTTLS and, in SslNone mode, any
		   /// other port as implicit SSL.
		   /// </summary>
		   private const int DefaultPort = 5222;
		   private const int DefaultSslPort = 5223;
		   /// <summary>
		   /// Values compared with GetSslStartMode in DoLogin and ParseFeatures.
		   /// </summary>
		   internal const int SslNone = 0;
		   internal const int SslTls = 1;
		   internal const int SslAuto = 2;
		   internal const int SslDisabled = 3;
		   internal const int SslAlways = 4;
		   /// <summary>
		   /// Indexed by presence code: SendPresence writes the show value, and HandlePresence maps
		   /// an incoming show back to its index.
		   /// </summary>
		   private static string[] PresenceShowValues = new string[] {
				 "offline",
				 "chat",
				 "away",
				 "xa",
				 "dnd"
			  };
		   private static string[] PresenceDescriptions = new string[] {
				 "Offline.",
				 "Available for Chat.",
				 "Away.",
				 "Extended Away.",
				 "Do Not Disturb."
			  };
		   /// <summary>
		   /// Also the preference order: Authenticate walks _authMethods first, so with "*"
		   /// DIGEST-MD5 is tried before PLAIN when the server offers both.
		   /// </summary>
		   private static string[] AllAuthMethods = new string[] {
				 "SASL/DIGEST-MD5",
				 "AuthIQ/Digest",
				 "SASL/PLAIN",
				 "AuthIQ/Plaintext",
				 "SASL/NTLM",
				 "SASL/GSSAPI",
				 "SASL/X-FACEBOOK-PLATFORM",
				 "SASL/X-MESSENGER-OAUTH2",
				 "SASL/EXTERNAL",
				 "SASL/CRAM-MD5"
			  };
		   /// <summary>
		   /// Index into this array becomes RosterItem.Subscription; index 4, "remove", makes
		   /// UpdateBuddy drop the roster entry.
		   /// </summary>
		   internal static string[] SubscriptionValues = new string[] {
				 "none",
				 "to",
				 "from",
				 "both",
				 "remove"
			  };
		   /// <summary>
		   /// Message type index used by SendMessage and HandleMessage; index 4, "error", makes
		   /// HandleMessage report an error instead of a message unless FireAsMessage lists the
		   /// code.
		   /// </summary>
		   private static string[] MessageTypeValues = new string[] {
				 "normal",
				 "chat",
				 "groupchat",
				 "headline",
				 "error"
			  };
		   /// <summary>
		   /// Takes the owner as event sink when it implements IClientEvents, fixes both charsets
		   /// to UTF-8, and creates the two writers and two parsers with validation off before
		   /// InitDefaults runs.
		   /// </summary>
		   public XmppClient(object owner, object context): base(owner, context) {
			  if (owner is IClientEvents) {
				 _events = (IClientEvents) owner;
			  }
			  MimeEncoding.SetInputCharset("utf-8");
			  MimeEncoding.SetOutputCharset("utf-8");
			  _outgoingXml = new XmlStreamWriter(null, context);
			  _outgoingXml.SetValidate(false);
			  _incomingXml = new XmlStreamWriter(this, context);
			  _incomingXml.SetValidate(false);
			  _stanzaParser = new HtmlParser(null, context);
			  _stanzaParser.SetValidate(false);
			  _htmlParser = new HtmlParser(this, context);
			  _htmlParser.SetValidate(false);
			  // A MailException from InitDefaults is dropped, so construction never fails on a
			  // default that cannot be applied.
			  try {
				 InitDefaults();
			  } catch (MailException) {
			  }
		   }
		   /// <summary>
		   /// Called before a connection is opened: clears per-stream state and sets a 60 second
		   /// timeout for the connect.
		   /// </summary>
		   public override void PrepareConnection() {
			  ResetState();
			  SetTimeout(60);
		   }
		   /// <summary>
		   /// A listener that implements IClientEvents replaces the current event sink; the base
		   /// class is told about every listener in either case.
		   /// </summary>
		   public override void AttachListener(object listener) {
			  if (listener is IClientEvents) {
				 _events = (IClientEvents) listener;
			  }
			  base.AttachListener(listener);
		   }
		   public override void ReleaseStreams(bool disposing) {
			  if (_outgoingXml != null) {
				 _outgoingXml.Dispose();
			  }
			  if (_incomingXml != null) {
				 _incomingXml.Dispose();
			  }
			  if (_stanzaParser != null) {
				 _stanzaParser.Dispose();
			  }
			  if (_htmlParser != null) {
				 _htmlParser.Dispose();
			  }
			  base.ReleaseStreams(disposing);
		   }
		   /// <summary>
		   /// Looks a registration field up by name; with create set, a missing field is added with
		   /// an empty value, so the result is then never null.
		   /// </summary>
		   public AuthField GetField(string name, bool create) {
			  AuthField field = (AuthField) PlatformHelper.DictionaryGet(_fields, name);
			  if (field == null && create) {
				 field = new AuthField(name, "");
				 PlatformHelper.DictionarySet(_fields, name, field);
			  }
			  return field;
		   }
		   public System.Collections.Hashtable GetFields() {
			  return _fields;
		   }
		   public string GetAuthorizationIdentity() {
			  return _authorizationIdentity;
		   }
		   public void SetAuthorizationIdentity(string identity) {
			  _authorizationIdentity = identity;
		   }
		   public string BuildLoginJid() {
			  string jid = _jid.User;
			  string realm = "";
			  if (_realm.Length > 0) {
				 realm = _realm;
			  } else if (!TextUtil.EqualsIgnoreCase(_domain, GetHost())) {
				 realm = _domain;
			  } else if (!TextUtil.EqualsIgnoreCase(_host, GetDefaultHost())) {
				 realm = _host;
			  }
			  if (realm.Length > 0) {
				 jid = jid + "@" + realm;
			  }
			  return jid;
		   }
		   public string GetUserName() {
			  return _jid.User;
		   }
		   /// <summary>
		   /// Refused while connected; otherwise rebuilds _jid from the new user, the current realm
		   /// and the current resource.
		   /// </summary>
		   public void SetUserName(string user) {
			  if (IsConnected()) {
				 throw new MailException(ErrorInvalidState, "Cannot change User while connected.");
			  }
			  SetJid(user, GetRealm(), GetResource());
		   }
		   /// <summary>
		   /// An explicit domain wins; otherwise the domain part of _jid is returned.
		   /// </summary>
		   public string GetDomain() {
			  if (this._domain.Length > 0) {
				 return _domain;
			  }
			  return _jid.Domain;
		   }
		   public void SetDomain(string domain) {
			  _domain = domain != null ? domain : "";
		   }
		   /// <summary>
		   /// An explicit host wins; otherwise the remote server name is used, which OpenStream
		   /// writes into the stream's to attribute.
		   /// </summary>
		   public string GetHost() {
			  if (this._host.Length > 0) {
				 return _host;
			  }
			  return GetDefaultHost();
		   }
		   public void SetHost(string host) {
			  _host = host != null ? host : "";
			  _hostFromServer = false;
		   }
		   public string GetRealm() {
			  return _realm;
		   }
		   public void SetRealm(string realm) {
			  _realm = realm != null ? realm : "";
		   }
		   public string GetPassword() {
			  return _password;
		   }
		   public void SetPassword(string password) {
			  _password = password;
		   }
		   public string GetResource() {
			  return _jid.Resource;
		   }
		   public void SetResource(string resource) {
			  if (IsConnected()) {
				 throw new MailException(ErrorInvalidState, "Cannot change Resource while connected.");
			  }
			  SetJid(GetUserName(), GetDomain(), resource);
		   }
		   public JabberId ToJabberId(string jid) {
			  return new JabberId(jid, GetDomain());
		   }
		   public string GetFullJid() {
			  return _jid.FullJid;
		   }
		   public void SetJid(string user, string domain, string resource) {
			  _jid.Clear();
			  _jid.Set(user, domain, resource);
		   }
		   public int GetPresence() {
			  return _presence;
		   }
		   /// <summary>
		   /// Looks up the description by index, so a value outside 0 to 4 throws before anything
		   /// is stored or sent.
		   /// </summary>
		   public void SetPresence(int presence) {
			  ApplyPresence(presence, PresenceDescriptions[presence]);
		   }
		   public bool GetAvailable() {
			  return _available;
		   }
		   /// <summary>
		   /// When connected and presence is not ignored, becoming available sends a bare presence
		   /// and then the current show and status, and becoming unavailable sends an unavailable
		   /// presence only if the client was available. The flag is stored in every case.
		   /// </summary>
		   public void SetAvailable(bool available) {
			  if (IsConnected() && !_ignorePresence) {
				 if (available) {
					SendXml("<presence/>");
					ApplyPresence(_presence, _presenceStatus);
				 } else if (_available) {
					SendXml("<presence type='unavailable'/>");
				 }
			  }
			  _available = available;
		   }
		   public string GetPresenceStatus() {
			  return _presenceStatus;
		   }
		   public void SetPresenceStatus(string status) {
			  ApplyPresence(_presence, status);
		   }
		   /// <summary>
		   /// Returns "*" only when _authMethods is the AllAuthMethods instance itself, not a list
		   /// that happens to hold the same names.
		   /// </summary>
		   public string GetAuthMethods() {
			  if (_authMethods == AllAuthMethods) {
				 return "*";
			  }
			  return TextUtil.Join(_authMethods, ",");
		   }
		   /// <summary>
		   /// _authMethods is replaced before the check, so a list with no known names leaves it
		   /// empty and then throws code 202.
		   /// </summary>
		   public void SetAuthMethods(string methods) {
			  _authMethods = ParseMethods(methods);
			  if (_authMethods.Length == 0) {
				 string message = "Invalid argument: authentication method list contained no recognizable methods.";
				 throw new MailException(202, message);
			  }
		   }
		   public string GetDefaultAuthMethods() {
			  return TextUtil.Join(_defaultAuthMethods, ",");
		   }
		   public void SetDefaultAuthMethods(string methods) {
			  _defaultAuthMethods = ParseMethods(methods);
		   }
		   public string GetDefaultHost() {
			  return GetRemoteHost();
		   }
		   /// <summary>
		   /// For the two server names listed, the host is set to a fixed domain and marked as
		   /// automatic. For any other server, only an automatic host is cleared, so an explicit
		   /// SetHost survives.
		   /// </summary>
		   public void SetServerName(string server) {
			  SetRemoteHost(server);
			  if (TextUtil.EqualsIgnoreCase(server, "talk.google.com") || TextUtil.EqualsIgnoreCase(server, "talkx.l.google.com")) {
				 SetHost("gmail.com");
				 _hostFromServer = true;
			  } else {
				 if (_hostFromServer) {
					SetHost("");
					_hostFromServer = false;
				 }
			  }
		   }
		   public int GetPort() {
			  return GetRemotePort();
		   }
		   public void SetPort(int port) {
			  SetRemotePort(port);
		   }
		   public string GetMessageBody() {
			  return _messageBody.GetText();
		   }
		   /// <summary>
		   /// The message fields are written under SyncRoot, the lock SendMessage holds while it
		   /// reads and clears them.
		   /// </summary>
		   public void SetMessageBody(string body) {
			  lock (SyncRoot) {
				 _messageBody.SetLength(0);
				 _messageBody.Append(body == null ? "" : body);
			  }
		   }
		   public string GetThread() {
			  return _thread;
		   }
		   public void SetThread(string thread) {
			  lock (SyncRoot) {
				 _thread = thread;
			  }
		   }
		   public string GetSubject() {
			  return _subject;
		   }
		   public void SetSubject(string subject) {
			  lock (SyncRoot) {
				 _subject = subject;
			  }
		   }
		   public int GetMessageType() {
			  return _messageType;
		   }
		   public void SetMessageType(int type) {
			  lock (SyncRoot) {
				 _messageType = type;
			  }
		   }
		   public string GetBody() {
			  return _body;
		   }
		   public void SetBody(string body) {
			  _body = body;
		   }
		   public string GetRawBody() {
			  return _rawBody;
		   }
		   /// <summary>
		   /// With ParseHTML on, new plain and HTML buffers are created and the HTML parser is run
		   /// over the input; its callbacks fill both buffers, giving the HTML form as _rawBody and
		   /// the text form as _body. Without it, the value is stored unchanged.
		   /// </summary>
		   public void SetRawBody(string rawBody) {
			  if (_parseHtml) {
				 _htmlText = new TextBuffer();
				 _plainText = new TextBuffer();
				 _htmlParser.Input(rawBody);
				 _rawBody = _htmlText.GetText();
				 _body = _plainText.GetText();
			  } else {
				 _rawBody = rawBody;
			  }
		   }
		   public string GetReceivedXml() {
			  return _receivedXml;
		   }
		   public string GetDelayStamp() {
			  return _delayStamp;
		   }
		   public override string GetLocalFile() {
			  return _localFile;
		   }
		   public override void SetLocalFile(string localFile) {
			  _localFile = localFile;
		   }
		   public string GetOutputPath() {
			  return _outputPath;
		   }
		   public void SetOutputPath(string outputPath) {
			  _outputPath = outputPath;
		   }
		   /// <summary>
		   /// Throws code 202 for an index outside the list; a null slot is replaced by an empty
		   /// RosterItem before it is returned.
		   /// </summary>
		   public RosterItem GetBuddy(int index) {
			  EnsureBuddy(index);
			  return (RosterItem) _buddies[index];
		   }
		   private void SetBuddyAt(int index, RosterItem buddy) {
			  EnsureBuddy(index);
			  _buddies.SetElementAt(buddy, index);
		   }
		   private void EnsureBuddy(int index) {
			  if (index < 0 || index >= _buddies.Count) {
				 throw new MailException(202, "Invalid XMPPBuddyIndex.");
			  }
			  if (_buddies[index] == null) {
				 _buddies.SetElementAt(new RosterItem(this), index);
			  }
		   }
		   public ObjectList GetBuddies() {
			  return _buddies;
		   }
		   public int GetBuddyCount() {
			  return _buddies.Count;
		   }
		   public int GetPresenceCode() {
			  return GetPresence();
		   }
		   public void SetPresenceCode(int presence) {
			  SetPresence(presence);
		   }
		   public void SetPresenceText(string status) {
			  SetPresenceStatus(status);
		   }
		   /// <summary>
		   /// Merges the buddy's groups with any entry already held for the same JID and sends a
		   /// roster set; the local list changes only when the server pushes the update back.
		   /// </summary>
		   public void AddBuddy(RosterItem buddy) {
			  UpsertBuddy(buddy.GetJid(), buddy.GetName(), buddy.GetGroups());
		   }
		   /// <summary>
		   /// An empty group list makes RemoveBuddyGroups send a roster remove for the whole entry.
		   /// </summary>
		   public void RemoveBuddy(int index) {
			  RemoveBuddyGroups(GetBuddy(index).GetJid(), "", "");
		   }
		   /// <summary>
		   /// One entry point for named settings: a bare name returns the current value, and a name
		   /// with a value stores it and returns "". MessageXML, MessageDeliveryReceiptId and
		   /// MessageDelayTimestamp are read-only, and unknown names go to the base class.
		   /// </summary>
		   protected internal override string GetSetOption(SettingEntry setting) {
			  if (setting.NameMatches("MessageXML")) {
				 if (setting.IsBare()) {
					return GetReceivedXml();
				 }
			  } else if (setting.NameMatches("ParseHTML")) {
				 if (setting.IsBare()) {
					return _parseHtml + "";
				 }
				 _parseHtml = setting.GetBool();
			  } else if (setting.NameMatches("AuthorizationIdentity")) {
				 if (setting.IsBare()) {
					return GetAuthorizationIdentity();
				 }
				 SetAuthorizationIdentity(setting.GetValue());
			  } else if (setting.NameMatches("DefaultAuthMethods")) {
				 if (setting.IsBare()) {
					return GetDefaultAuthMethods();
				 }
				 SetDefaultAuthMethods(setting.GetValue());
			  } else if (setting.NameMatches("IgnorePresence")) {
				 if (setting.IsBare()) {
					return _ignorePresence + "";
				 }
				 _ignorePresence = setting.GetBool();
			  } else if (setting.NameMatches("RetrieveRoster")) {
				 if (setting.IsBare()) {
					return _retrieveRoster + "";
				 }
				 _retrieveRoster = setting.GetBool();
			  } else if (setting.NameMatches("UseCompression")) {
				 if (setting.IsBare()) {
					return _useCompression + "";
				 }
				 _useCompression = setting.GetBool();
			  } else if (setting.NameMatches("SendSubscriptionResponse")) {
				 if (setting.IsBare()) {
					return _sendSubscriptionResponse + "";
				 }
				 _sendSubscriptionResponse = setting.GetBool();
			  } else if (setting.NameMatches("FireAsMessage")) {
				 // Strips the commas added when the value was stored: ",404,503," is returned as
				 // "404,503".
				 if (setting.IsBare()) {
					if (_fireAsMessage.Length <= 0) {
					   return _fireAsMessage;
					}
					return TextUtil.Substring(_fireAsMessage, 1, _fireAsMessage.Length - 1);
				 }
				 _fireAsMessage = "," + setting.GetValue() + ",";
			  } else if (setting.NameMatches("FacebookAccessToken") || setting.NameMatches("AccessToken")) {
				 if (setting.IsBare()) {
					return _accessToken;
				 }
				 _accessToken = setting.GetValue();
			  } else if (setting.NameMatches("FacebookAppId") || setting.NameMatches("ClientId")) {
				 if (setting.IsBare()) {
					return _clientId;
				 }
				 _clientId = setting.GetValue();
			  } else if (setting.NameMatches("EscapeNameAndGroup")) {
				 if (setting.IsBare()) {
					return _escapeNameAndGroup + "";
				 }
				 _escapeNameAndGroup = setting.GetBool();
			  } else if (setting.NameMatches("Overwrite")) {
				 if (setting.IsBare()) {
					return _overwrite + "";
				 }
				 _overwrite = setting.GetBool();
			  } else if (setting.NameMatches("BlockSize")) {
				 if (setting.IsBare()) {
					return _blockSize + "";
				 }
				 _blockSize = setting.GetInt();
			  } else if (setting.NameMatches("EnableMessageDeliveryReceipts")) {
				 if (setting.IsBare()) {
					return _deliveryReceipts + "";
				 }
				 _deliveryReceipts = setting.GetBool();
			  } else if (setting.NameMatches("MessageDeliveryReceiptId")) {
				 if (setting.IsBare()) {
					return _receiptId;
				 }
			  } else if (setting.NameMatches("MessageId")) {
				 if (setting.IsBare()) {
					return _messageCounter + "";
				 }
				 _messageCounter = setting.GetInt();
			  } else if (setting.NameMatches("MessageDelayTimestamp")) {
				 if (setting.IsBare()) {
					return GetDelayStamp();
				 }
			  } else {
				 return base.GetSetOption(setting);
			  }
			  return "";
		   }
		   public override void ConnectDefault() {
			  ConnectAs(GetUserName(), GetPassword());
		   }
		   /// <summary>
		   /// Clears the JID's domain, stores the credentials and runs the whole login. On a
		   /// MailException, DoLogout runs so the connection does not stay half open, and the error
		   /// is thrown again.
		   /// </summary>
		   public void ConnectAs(string user, string password) {
			  _jid.Domain = "";
			  SetUserName(user);
			  SetPassword(password);
			  StartTimeout();
			  try {
				 DoLogin();
			  } catch (MailException ex) {
				 DoLogout();
				 throw ex;
			  }
		   }
		   /// <summary>
		   /// Sets the default resource, keep-alive, a 20 second timeout, an empty server name and
		   /// port 5222, then clears stream state.
		   /// </summary>
		   private void InitDefaults() {
			  SetResource("IPWorks XMPP Agent");
			  SetKeepAlive(true);
			  SetTimeout(20);
			  _readMode = 2;
			  SetServerName("");
			  SetProtocolMode(3);
			  SetPort(DefaultPort);
			  ResetState();
		   }
		   /// <summary>
		   /// Called before every stream start (login, after TLS, after SASL success, after
		   /// compression and for temporary registration connections), because the server then
		   /// sends a new header and features. _compressor is left alone, so compression survives
		   /// the restart.
		   /// </summary>
		   private void ResetState() {
			  _incomingXml.Reset();
			  _incomingXml.SetBuildDom(false);
			  _incomingXml.SetStreamMode(true);
			  _outgoingXml.Reset();
			  _outgoingXml.SetBuildDom(false);
			  _outgoingXml.SetStreamMode(true);
			  _stanzaParser.Reset();
			  _stanzaParser.SetIgnoreWhitespace(true);
			  _stanzaParser.SetBuildDom(true);
			  _streamId = "";
			  _streamVersion = 0;
			  _bindSupported = false;
			  _sessionSupported = false;
			  _tlsOffered = false;
			  _mechanismsLocked = false;
			  _featuresReceived = false;
			  _iqCounter = 0;
			  _lastId = "";
			  _currentXml = "";
			  _awaitingResponse = false;
			  _streamOpen = false;
			  _streamHeaderReceived = false;
			  _serverAuthMethods.SetSize(0);
			  _compressionMethods.SetSize(0);
		   }
		   /// <summary>
		   /// Connecting runs the full login; disconnecting goes to the base class only when a
		   /// connection exists.
		   /// </summary>
		   public override void ChangeConnection(bool connect) {
			  if (connect) {
				 DoLogin();
			  } else if (IsConnected()) {
				 base.ChangeConnection(false);
			  }
		   }
		   /// <summary>
		   /// Runs every login step in order while holding SyncRoot, each step blocking until its
		   /// reply arrives; the timeout started by the caller is stopped whether the login
		   /// succeeds or throws.
		   /// </summary>
		   public void DoLogin() {
			  lock (this.SyncRoot) {
				 try {
					ResetState();
					_bytesReceived = 0;
					// Example: in SslNone mode, port 5223 gives an implicit SSL connect, while
					// port 5222 gives a plain connect that must upgrade through STARTTLS below.
					bool implicitSsl = GetSslStartMode() == SslTls || (GetSslStartMode() == SslNone && !(GetRemotePort() == DefaultPort));
					RaiseTrace(2, "Connecting to server.");
					// State 1 makes RaiseConnected hold back the socket-level success and report
					// only the one after SSL.
					_connectState = implicitSsl ? 1 : 0;
					OpenConnection(true, true);
					if (implicitSsl) {
					   StartSsl();
					}
					RaiseTrace(2, "Opening XML streams.");
					OpenStream();
					// STARTTLS is required when SslAuto is set or when SslNone is used on port
					// 5222; a server that did not offer it makes the login fail with
					// ErrorSslRequired.
					if (GetSslStartMode() == SslAuto || (GetSslStartMode() == SslNone && GetRemotePort() == DefaultPort)) {
					   if (_tlsOffered) {
						  StartTls();
					   } else {
						  throw new MailException(ErrorSslRequired, "User requires SSL, but the server does not support it.");
					   }
					}
					Authenticate();
					// Compression is started only after authentication and only when the option is
					// on and the server listed at least one method.
					if (_useCompression && _compressionMethods.Count > 0) {
					   StartCompression();
					}
					if (_bindSupported) {
					   RaiseTrace(2, "Binding resource.");
					   BindResource();
					}
					if (_sessionSupported) {
					   RaiseTrace(2, "Initiating IM session.");
					   OpenImSession();
					}
					if (_retrieveRoster) {
					   RequestRoster();
					}
					RaiseTrace(2, "Setting status to 'available'.");
					SetAvailable(true);
					RaiseTrace(2, "Login complete.");
				 } finally {
					StopTimeout();
				 }
			  }
		   }
		   /// <summary>
		   /// Does nothing unless a stream is open and connected. Otherwise it aborts transfers,
		   /// sends unavailable presence and closes the stream; the base logout then runs even if
		   /// those steps throw, and events are pumped until the connection is gone.
		   /// </summary>
		   public override void DoLogout() {
			  lock (this.SyncRoot) {
				 if (_streamOpen && IsConnected()) {
					try {
					   StartTimeout();
					   AbortTransfers();
					   SetAvailable(false);
					   CloseStream();
					} finally {
					   base.DoLogout();
					   while (IsConnected()) {
						  DoEvents();
					   }
					   _lastActivity = 0;
					}
				 }
			  }
		   }
		   /// <summary>
		   /// Sends the stream header and blocks until the server's header and features have both
		   /// arrived. A pre-1.0 header sets the features flag by itself, because such a server
		   /// sends no features element.
		   /// </summary>
		   public void OpenStream() {
			  string header = "<?xml version='1.0'?><stream:stream to='" + GetHost() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
			  SendXml(header);
			  _streamOpen = true;
			  lock (this.SyncRoot) {
				 while (!_streamHeaderReceived || !_featuresReceived) {
					DoEvents();
				 }
			  }
		   }
		   /// <summary>
		   /// Stream mode is turned off on both writers before the closing tag is sent. The
		   /// compressor is closed only after that, so the closing tag still goes out compressed
		   /// when compression is active.
		   /// </summary>
		   public void CloseStream() {
			  if (_streamOpen) {
				 _outgoingXml.SetStreamMode(false);
				 _incomingXml.SetStreamMode(false);
				 SendXml(StreamCloseTag);
				 _streamOpen = false;
				 if (_compressor != null) {
					_compressor.Close();
					_compressor = null;
				 }
			  }
		   }
		   /// <summary>
		   /// Without a connection, a temporary one is opened to the given server and closed again
		   /// in the finally block. The reply is handled by HandleIq, which fills _fields through
		   /// ParseRegistrationFields before SendAndWait returns.
		   /// </summary>
		   public void RequestRegistrationForm(string server) {
			  lock (this.SyncRoot) {
				 bool temporary = !IsConnected();
				 if (temporary) {
					ResetState();
					StartTimeout();
					SetServerName(server);
					OpenConnection(true, true);
					OpenStream();
				 }
				 // The to attribute is added only when a host was set explicitly.
				 string request = "<iq type='get' id='" + NextIqId();
				 if (_host != null && _host.Length > 0) {
					request = request + "' to='" + GetHost();
				 }
				 request += "'>" + "<query xmlns='jabber:iq:register'/></iq>";
				 try {
					SendAndWait(request, "iq", "", false);
				 } finally {
					if (temporary) {
					   DoLogout();
					}
				 }
			  }
		   }
		   /// <summary>
		   /// Rebuilds _fields from the children of the register query; XPath child indexes start
		   /// at 1. The instructions element and a data form child are skipped, and a parser error
		   /// is reported as invalid XML.
		   /// </summary>
		   private void ParseRegistrationFields() {
			  try {
				 _fields.Clear();
				 _stanzaParser.SetXPath("/iq/query");
				 int count = _stanzaParser.GetChildren().Count;
				 for (int i = 1; i <= count; i++) {
					_stanzaParser.SetXPath("/iq/query/[" + i + "]");
					string name = _stanzaParser.GetTagName();
					if (!TextUtil.EqualsIgnoreCase(name, "instructions") && !IsElement("x", NsXData)) {
					   PlatformHelper.DictionarySet(_fields, name, new AuthField(name, _stanzaParser.GetText()));
					}
				 }
			  } catch (MailException ex) {
				 string message = "XML data is invalid: " + MailException.GetMessage(ex);
				 throw new MailException(ErrorInvalidXml, message);
			  }
		   }
		   public void AddRegistrationField(string name, string value) {
			  PlatformHelper.DictionarySet(_fields, name, new AuthField(name, value));
		   }
		   /// <summary>
		   /// Opens a temporary connection when needed, fills empty username and password fields
		   /// from the account, and sends every field that has a value. The Hashtable decides the
		   /// order of the elements.
		   /// </summary>
		   public void SubmitRegistration(string server) {
			  lock (this.SyncRoot) {
				 bool temporary = !IsConnected();
				 if (temporary) {
					ResetState();
					StartTimeout();
					SetServerName(server);
					OpenConnection(true, true);
					OpenStream();
				 }
				 AuthField userField = GetField("username", true);
				 if (userField.GetValue().Length == 0) {
					userField.SetValue(this._jid.User);
				 }
				 AuthField passwordField = GetField("password", true);
				 if (passwordField.GetValue().Length == 0) {
					passwordField.SetValue(this._password);
				 }
				 TextBuffer fieldsXml = new TextBuffer();
				 System.Collections.IEnumerator keys = PlatformHelper.GetDictionaryEnumerator(_fields);
				 string request;
				 while (keys.MoveNext()) {
					AuthField field = (AuthField) PlatformHelper.DictionaryGet(_fields, keys.Current);
					if (field.Value.Length > 0) {
					   fieldsXml.Append("<" + field.Name + ">" + field.Value + "</" + field.Name + ">");
					}
				 }
				 request = "<iq type='set' to='" + GetHost() + "' id='" + NextIqId() + "'><query xmlns='jabber:iq:register'>" + fieldsXml.GetText() + "</query></iq>";
				 try {
					SendAndWait(request, "iq", "", false);
				 } finally {
					if (temporary) {
					   DoLogout();
					}
				 }
			  }
		   }
		   /// <summary>
		   /// Waits with the stream-error arrays, so the server closing the stream after removing
		   /// the account does not count as a failure; the client then logs out.
		   /// </summary>
		   public void CancelRegistration() {
			  string request = "<iq type='set' id='" + NextIqId() + "'>" + "<query xmlns='jabber:iq:register'><remove/></query></iq>";
			  SendAndWaitFor(request, StreamErrorTags, StreamErrorNamespaces, true);
			  DoLogout();
		   }
		   /// <summary>
		   /// First asks the server which auth fields it wants, then sends a set that answers each
		   /// requested field. Fails with ErrorAuthFailed when the server offers neither digest nor
		   /// password, or only a form that the flags do not allow.
		   /// </summary>
		   public void AuthenticateIq(bool useDigest, bool usePlain) {
			  string query = "<iq type='get' id='" + NextIqId() + "'>" + "<query xmlns='jabber:iq:auth'>" + "<username>" + GetUserName() + "</username>" + "</query></iq>";
			  SendIq(query);
			  _stanzaParser.SetXPath("/iq/query/");
			  bool digestOffered = _stanzaParser.HasElement("digest");
			  bool passwordOffered = _stanzaParser.HasElement("password");
			  if (!digestOffered && !passwordOffered) {
				 string message = "Cannot authenticate using known IQ authentication methods.";
				 throw new MailException(ErrorAuthFailed, message);
			  }
			  // Example: the server offers only password while useDigest is true and usePlain is
			  // false; this check throws the digest error.
			  if (!usePlain && !digestOffered) {
				 string message = "Cannot authenticate using digest IQ authentication.";
				 throw new MailException(ErrorAuthFailed, message);
			  }
			  if (!useDigest && !passwordOffered) {
				 string message = "Cannot authenticate using plaintext IQ authentication.";
				 throw new MailException(ErrorAuthFailed, message);
			  }
			  int count = _stanzaParser.GetChildren().Count;
			  TextBuffer request = new TextBuffer();
			  request.Append("<iq type='set' id='" + NextIqId() + "'>");
			  request.Append("<query xmlns='jabber:iq:auth'>");
			  // Walks the fields of the server's query: resource and username come from the
			  // account, digest is sent when digest is wanted, and password is sent when digest is
			  // not wanted or not offered. Any other field with text is echoed back unchanged.
			  for (int i = 1; i <= count; i++) {
				 _stanzaParser.SetXPath("[" + i + "]");
				 if (IsTag("resource")) {
					if (GetResource().Length > 0) {
					   request.Append("<resource>" + GetResource() + "</resource>");
					} else {
					   request.Append("<resource/>");
					}
				 } else if (IsTag("username")) {
					request.Append("<username>" + GetUserName() + "</username>");
				 } else if (IsTag("digest") & useDigest) {
					request.Append("<digest>" + ComputeDigest() + "</digest>");
				 } else if (IsTag("password") && (!useDigest || !digestOffered)) {
					request.Append("<password>" + GetPassword() + "</password>");
				 } else if (_stanzaParser.GetText().Length > 0) {
					string tag = _stanzaParser.GetTagName();
					request.Append("<" + tag + ">" + _stanzaParser.GetText() + "</" + tag + ">");
				 }
				 // Returns to the query element so the next index is taken from the same parent.
				 _stanzaParser.SetXPath("..");
			  }
			  request.Append("</query>");
			  request.Append("</iq>");
			  SendIq(request.GetText());
		   }
		   /// <summary>
		   /// Runs the exchange for one SASL mechanism. Every branch ends with the server's last
		   /// stanza in _stanzaParser, which the code after the branches checks for failure or
		   /// success.
		   /// </summary>
		   private void AuthenticateSasl(string method) {
			  RaiseTrace(2, "Authenticating using " + method + ".");
			  if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslPlain)) {
				 // PLAIN: the PlaibribeMexator token is sent inside auth, and the reply must be
				 // success or failure.
				 PlaibribeMexator plain = new PlaibribeMexator();
				 plain.SetSecurityLayer(1);
				 string token = plain.BuildAuthorization(BuildLoginJid(), GetPassword(), _authorizationIdentity);
				 SendAndWaitFor("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + token + "</auth>", XmppClient.SaslResultTags, XmppClient.SaslResultNamespaces, false);
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslDigestMd5)) {
				 // DIGEST-MD5: the first challenge is parsed with a digest URI of "xmpp/" plus the
				 // host, and line breaks are removed from the answer so it fits in one XML text
				 // node.
				 SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", XmppClient.NsSasl, false);
				 DigestAuthenticator digest = new DigestAuthenticator();
				 digest.SetSecurityLayer(1);
				 digest.SetDigestUri("xmpp/" + GetHost());
				 digest.ParseChallenge(_stanzaParser.GetText());
				 string authorization = digest.BuildAuthorization(GetUserName(), GetPassword(), _authorizationIdentity);
				 string prefix = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
				 string response = authorization.Replace(LineBreak, "");
				 string suffix = "</response>";
				 SendAndWaitFor(prefix + response + suffix, DigestTags, DigestNamespaces, false);
				 // A second challenge carries the server's authentication data; it is stored in
				 // _serverAuth and acknowledged with an empty response.
				 if (IsElement("challenge", NsSasl)) {
					digest.ParseChallenge(_stanzaParser.GetText());
					_serverAuth = digest.GetServerAuth();
					SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultTags, SaslResultNamespaces, false);
				 }
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslNtlm)) {
				 // NTLM: answers challenges until the server sends something else; a challenge of
				 // "=" is passed on as empty.
				 SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", XmppClient.NsSasl, false);
				 while (IsElement("challenge", XmppClient.NsSasl)) {
					string challenge = _stanzaParser.GetText();
					if (challenge.Equals("=")) {
					   challenge = "";
					}
					string token = BuildAuthToken("NTLM", GetUserName(), GetPassword(), GetHost(), challenge);
					SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", NtlmTags, NtlmNamespaces, false);
				 }
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslGssapi)) {
				 // GSSAPI: the service principal defaults to "XMPP/" plus the remote host. At most
				 // two challenge rounds follow: the first is answered with "=", and the second
				 // goes through ProcessSecurityLayer.
				 string principal = GetServicePrincipal();
				 if (principal == null || principal.Length == 0) {
					principal = "XMPP/" + GetRemoteHost();
				 }
				 string token = BuildAuthToken("Kerberos", GetUserName(), GetPassword(), principal, "");
				 SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", XmppClient.NsSasl, false);
				 if (IsElement("challenge", XmppClient.NsSasl)) {
					SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", XmppClient.GssapiTags, XmppClient.GssapiNamespaces, false);
					if (IsElement("challenge", XmppClient.NsSasl)) {
					   token = ProcessSecurityLayer(_stanzaParser.GetText(), GetUserName());
					   SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", XmppClient.GssapiTags, XmppClient.GssapiNamespaces, false);
					}
				 }
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslFacebook)) {
				 // The challenge is decoded, any trailing '&' is removed, and access_token and
				 // api_key are appended before the whole query is encoded the same way and
				 // returned. Example: "a=1&b=2&" becomes "a=1&b=2&access_token=T&api_key=C".
				 SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", XmppClient.NsSasl, false);
				 ParseLogger query = new ParseLogger();
				 query.Set(TextUtil.DecodeString(1, _stanzaParser.GetText()));
				 query.TrimEnd('&');
				 query.AppendChar('&');
				 query.Append("access_token=");
				 query.Append(TextUtil.EncodeString(3, _accessToken));
				 query.AppendChar('&');
				 query.Append("api_key=");
				 query.Append(TextUtil.EncodeString(3, _clientId));
				 SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + TextUtil.EncodeString(1, query.ToText()) + "</response>", SaslResultTags, SaslResultNamespaces, false);
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslMessengerOAuth2)) {
				 // Sends the access token unchanged as the initial response.
				 SendAndWaitFor("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + _accessToken + "</auth>", SaslResultTags, SaslResultNamespaces, false);
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslExternal)) {
				 // EXTERNAL: the login JID from BuildLoginJid, encoded, is the only data sent.
				 SendAndWaitFor("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + TextUtil.EncodeValue(1, BuildLoginJid()) + "</auth>", SaslResultTags, SaslResultNamespaces, false);
			  } else if (TextUtil.EqualsIgnoreCase(method, XmppClient.AuthSaslCramMd5)) {
				 // CRAM-MD5: each challenge is decoded by FromBase64, signed by HMAC with the
				 // password as key, and answered as "user hexdigest" passed through
				 // ToBase64String.
				 SendAndWaitFor("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CramTags, CramNamespaces, false);
				 while (IsElement("challenge", XmppClient.NsSasl)) {
					string challenge = _stanzaParser.GetText();
					byte[] digest = PlatformInfo.EmptyBytes;
					try {
					   digest = CertificateSigner.ComputeHmac("hmacmd5", TextUtil.GetBytes(GetPassword()), TextUtil.FromBase64(challenge));
					} catch (Exception ex) {
					   throw new MailException(ex);
					}
					string response = GetUserName() + " " + TextUtil.ToHex(digest);
					SendAndWaitFor("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + TextUtil.ToBase64String(TextUtil.GetBytes(response)) + "</response>", CramTags, CramNamespaces, false);
				 }
			  }
			  // After SASL success the server expects a new stream, so state is reset and
			  // OpenStream waits for the new features before binding.
			  if (IsElement("failure", NsSasl)) {
				 throw new MailException(ErrorAuthFailed, "SASL authentication failed.");
			  }
			  if (IsElement("success", NsSasl)) {
				 RaiseTrace(2, "SASL authentication succeeded. Reopening XML streams.");
				 ResetState();
				 OpenStream();
				 return;
			  }
			  throw new MailException(ErrorInvalidResponse, "Invalid server response during SASL authentication.");
		   }
		   /// <summary>
		   /// The client's order wins: the first entry of _authMethods that the server also lists
		   /// is used, and only that one. If nothing matches, IQ authentication is still tried when
		   /// the client allows either IQ method; otherwise it fails.
		   /// </summary>
		   private void Authenticate() {
			  for (int i = 0; i < _authMethods.Length; i++) {
				 for (int j = 0; j < _serverAuthMethods.Count; j++) {
					if (TextUtil.EqualsIgnoreCase(_authMethods[i], (string) _serverAuthMethods[j])) {
					   string method = _authMethods[i];
					   if (TextUtil.EqualsIgnoreCase(method, AuthSaslDigestMd5) || TextUtil.EqualsIgnoreCase(method, AuthSaslPlain) || TextUtil.EqualsIgnoreCase(method, AuthSaslNtlm) || TextUtil.EqualsIgnoreCase(method, AuthSaslGssapi) || TextUtil.EqualsIgnoreCase(method, AuthSaslFacebook) || TextUtil.EqualsIgnoreCase(method, AuthSaslMessengerOAuth2) || TextUtil.EqualsIgnoreCase(method, AuthSaslExternal) || TextUtil.EqualsIgnoreCase(method, AuthSaslCramMd5)) {
						  AuthenticateSasl(method);
						  return;
					   } else if (TextUtil.EqualsIgnoreCase(method, AuthIqDigest) || TextUtil.EqualsIgnoreCase(method, AuthIqPlaintext)) {
						  AuthenticateIq(TextUtil.EqualsIgnoreCase(method, AuthIqDigest), TextUtil.EqualsIgnoreCase(method, AuthIqPlaintext));
					   }
					   return;
					}
				 }
			  }
			  bool useDigest = false;
			  bool usePlain = false;
			  for (int i = 0; i < _authMethods.Length; i++) {
				 if (TextUtil.EqualsIgnoreCase(_authMethods[i], AuthIqDigest)) {
					useDigest = true;
				 } else if (TextUtil.EqualsIgnoreCase(_authMethods[i], AuthIqPlaintext)) {
					usePlain = true;
				 }
			  }
			  if (!useDigest && !usePlain) {
				 string message = "Cannot authenticate using current AuthMethods.";
				 throw new MailException(ErrorAuthFailed, message);
			  }
			  AuthenticateIq(useDigest, usePlain);
		   }
		   /// <summary>
		   /// For a zlib offer, sends the compress request, which SendIq treats as answered by the
		   /// first non-iq stanza. It then turns on the compressor and restarts the stream, so
		   /// everything after this point is compressed.
		   /// </summary>
		   private void StartCompression() {
			  for (int i = 0; i < _compressionMethods.Count; i++) {
				 if (TextUtil.EqualsIgnoreCase("zlib", (string) _compressionMethods[i])) {
					SendIq("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					_compressor = new ZlibCompressor();
					ResetState();
					OpenStream();
				 }
			  }
		   }
		   /// <summary>
		   /// Asks the server to bind the configured resource, or to pick one when it is empty;
		   /// HandleIq replaces _jid with the JID the server returns.
		   /// </summary>
		   public void BindResource() {
			  string start = "<iq type='set' id='" + NextIqId() + "'>";
			  string bind = "";
			  string resource = GetResource();
			  if (resource.Length > 0) {
				 bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + resource + "</resource></bind>";
			  } else {
				 bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			  }
			  string end = "</iq>";
			  SendIq(start + bind + end);
		   }
		   public void OpenImSession() {
			  string request = "<iq type='set' id ='" + NextIqId() + "'>" + "<session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			  SendIq(request);
		   }
		   /// <summary>
		   /// The reply is handled by HandleRoster, which replaces the buddy list and fires the
		   /// sync event.
		   /// </summary>
		   public void RequestRoster() {
			  RaiseTrace(2, "Retrieving roster (buddy list).");
			  string request = "<iq id='" + NextIqId() + "' type='get'" + "><query xmlns='jabber:iq:roster'/></iq>";
			  SendIq(request);
		   }
		   /// <summary>
		   /// Builds the stanza from the pending fields and clears them, then sends it. When not
		   /// connected, it logs in first and logs out afterwards, pumping events once so pending
		   /// input is handled. Returns the generated message id.
		   /// </summary>
		   public string SendMessage(string to) {
			  lock (this.SyncRoot) {
				 bool temporary = !IsConnected();
				 string toAttr = " to='" + ToJabberId(to).FullJid + "'";
				 string fromAttr = " from='" + GetFullJid() + "'";
				 string typeAttr = " type='" + MessageTypeValues[_messageType] + "'";
				 string id = "XMPPMessage" + NextMessageId();
				 string thread = "";
				 string subject = "";
				 string body = "";
				 string receipt = "";
				 if (_thread.Length > 0) {
					thread = "<thread>" + _thread + "</thread>";
				 }
				 if (_subject.Length > 0) {
					subject = "<subject>" + EscapeXml(_subject) + "</subject>";
				 }
				 // Raw body content needs an empty body element when there is no text body.
				 if (_body.Length > 0) {
					body = "<body>" + EscapeXml(_body) + "</body>";
				 } else if (_rawBody.Length > 0) {
					body = "<body/>";
				 }
				 if (_deliveryReceipts) {
					receipt = "<request xmlns='urn:xmpp:receipts'/>";
				 }
				 // The children follow a fixed order: thread, subject, body, raw body, extra
				 // message XML, then the receipt request.
				 string message = "<message" + toAttr + fromAttr + typeAttr + " id='" + id + "'>" + thread + subject + body + _rawBody + _messageBody.GetText() + receipt + "</message>";
				 _thread = "";
				 _subject = "";
				 _rawBody = "";
				 _body = "";
				 _messageBody.SetLength(0);
				 if (temporary) {
					DoLogin();
				 }
				 SendXml(message);
				 if (temporary) {
					DoEvents();
					DoLogout();
				 }
				 return id;
			  }
		   }
		   public void SendRaw(string xml) {
			  SendXml(xml);
		   }
		   /// <summary>
		   /// Sends subscribed and then the client's own presence to the bare JID, so the new
		   /// contact also learns the current status.
		   /// </summary>
		   public void AcceptSubscription(string jid) {
			  jid = ToJabberId(jid).BareJid;
			  SendXml("<presence to='" + jid + "' type='subscribed'/>");
			  SendXml("<presence to='" + jid + "'/>");
		   }
		   public void DenySubscription(string jid) {
			  SendXml("<presence to='" + ToJabberId(jid).BareJid + "' type='unsubscribed'/>");
		   }
		   public void RequestSubscription(string jid) {
			  SendXml("<presence to='" + ToJabberId(jid).BareJid + "' type='subscribe'/>");
		   }
		   public void CancelSubscription(string jid) {
			  SendXml("<presence to='" + ToJabberId(jid).BareJid + "' type='unsubscribe'/>");
		   }
		   public void SetBuddyStatus(int index, string status) {
			  GetBuddy(index).SetStatus(status);
		   }
		   /// <summary>
		   /// Sends a roster set for one item. Groups are split on commas into group elements, and
		   /// the name, nickname and groups are escaped only while EscapeNameAndGroup is on.
		   /// </summary>
		   public void SendRosterUpdate(RosterItem buddy) {
			  TextBuffer groups = new TextBuffer();
			  if (buddy.Groups.Length > 0) {
				 StringTokenizer tokens = new StringTokenizer(buddy.Groups, ",");
				 while (tokens.HasMoreTokens()) {
					string group = tokens.NextToken();
					if (_escapeNameAndGroup) {
					   group = EscapeXml(group);
					}
					groups.Append("<group>" + group + "</group>");
				 }
			  }
			  string request = "<iq from='" + GetFullJid() + "' type='set'" + " id='" + NextIqId() + "'>" + "<query xmlns='jabber:iq:roster'>" + "<item jid='" + buddy.Jid.BareJid + "'" + (buddy.Name.Length > 0 ? " name='" + (_escapeNameAndGroup ? EscapeXml(buddy.Name) : buddy.Name) + "'" : "") + (buddy.Nickname.Length > 0 ? " nickname='" + (_escapeNameAndGroup ? EscapeXml(buddy.Nickname) : buddy.Nickname) + "'" : "") + ">" + groups.GetText() + "</item></query></iq>";
			  SendIq(request);
		   }
		   /// <summary>
		   /// Linear search that uses RosterItem.Equals against the JID; returns null when no entry
		   /// matches.
		   /// </summary>
		   private RosterItem FindBuddy(JabberId jid) {
			  for (int i = 0; i < GetBuddyCount(); i++) {
				 if (GetBuddy(i).Equals(jid)) {
					return GetBuddy(i);
				 }
			  }
			  return null;
		   }
		   /// <summary>
		   /// Example: existing groups "Work,Friends" plus "Friends,Family" give
		   /// "Work,Friends,Family"; duplicates are kept once. A JID not in the list gets a new
		   /// entry that is sent to the server but not added locally.
		   /// </summary>
		   public void UpsertBuddy(string jid, string name, string groups) {
			  JabberId id = ToJabberId(jid);
			  RosterItem buddy = FindBuddy(id);
			  if (buddy == null) {
				 buddy = new RosterItem(this);
				 buddy.Jid = id;
				 buddy.Name = name;
			  }
			  string[] existing = TextUtil.SplitList(buddy.GetGroups(), ",");
			  string[] added = TextUtil.SplitList(groups, ",");
			  ObjectList merged = new ObjectList();
			  for (int i = 0; i < existing.Length; i++) {
				 if (merged.IndexOf(existing[i]) < 0) {
					merged.Add(existing[i]);
				 }
			  }
			  for (int i = 0; i < added.Length; i++) {
				 if (merged.IndexOf(added[i]) < 0) {
					merged.Add(added[i]);
				 }
			  }
			  buddy.Groups = TextUtil.Join((string[]) merged.ToArray(typeof(string)), ",");
			  SendRosterUpdate(buddy);
		   }
		   /// <summary>
		   /// An unknown JID is ignored. Empty groups remove the entry from the roster; otherwise
		   /// the named groups are taken out of the buddy's groups. Example: "Work,Friends" minus
		   /// "Work" gives "Friends".
		   /// </summary>
		   public void RemoveBuddyGroups(string jid, string name, string groups) {
			  JabberId id = ToJabberId(jid);
			  RosterItem buddy = FindBuddy(id);
			  if (buddy == null) {
				 return;
			  }
			  if (groups == null || groups.Length == 0) {
				 string request = "<iq from ='" + GetFullJid() + "' type='set'" + " id='" + NextIqId() + "'><query xmlns='jabber:iq:roster'>" + "<item jid='" + id.BareJid + "' subscription='remove'/>" + "</query></iq>";
				 SendIq(request);
				 return;
			  }
			  string[] existing = TextUtil.SplitList(buddy.GetGroups(), ",");
			  string[] removed = TextUtil.SplitList(groups, ",");
			  ObjectList remaining = new ObjectList();
			  for (int i = 0; i < existing.Length; i++) {
				 if (remaining.IndexOf(existing[i]) < 0) {
					remaining.Add(existing[i]);
				 }
			  }
			  for (int i = 0; i < removed.Length; i++) {
				 remaining.Remove(removed[i]);
			  }
			  buddy.Groups = TextUtil.Join((string[]) remaining.ToArray(typeof(string)), ",");
			  SendRosterUpdate(buddy);
		   }
		   /// <summary>
		   /// The new password is escaped with SecurityElement.Escape before it is placed in the
		   /// register query.
		   /// </summary>
		   public void ChangePassword(string newPassword) {
			  string request = "<iq from='" + GetFullJid() + "' type='set'" + " id='" + NextIqId() + "'>" + "<query xmlns='jabber:iq:register'>" + "<username>" + _jid.User + "</username>" + "<password>" + System.Security.SecurityElement.Escape(newPassword) + "</password></query></iq>";
			  SendIq(request);
		   }
		   /// <summary>
		   /// A null or empty status falls back to the standard description for the code; presence
		   /// is sent only when connected.
		   /// </summary>
		   public void ApplyPresence(int presence, string status) {
			  _presence = presence;
			  if (TextUtil.IsNullOrEmpty(status)) {
				 status = PresenceDescriptions[presence];
			  }
			  _presenceStatus = status;
			  if (IsConnected()) {
				 SendPresence();
			  }
		   }
		   public void SendProbe(string jid) {
			  SendXml("<presence type='probe' to='" + ToJabberId(jid).FullJid + "'/>");
		   }
		   /// <summary>
		   /// Offers a file by stream initiation. After the offer is sent the transfer waits in
		   /// _transfers; the peer's result is handled in HandleStreamInitiation, and each later iq
		   /// result drives SendNextBlock.
		   /// </summary>
		   public override void SendFile(string to) {
			  if (_localFile == null || _localFile.Length <= 0) {
				 if (_sendStream == null) {
					throw new MailException(ErrorEmptyFile, "LocalFile and SendStream cannot both empty.");
				 }
			  }
			  string toAttr = " to='" + ToJabberId(to).FullJid + "'";
			  string fromAttr = " from='" + GetFullJid() + "'";
			  // Direction 0 marks an outgoing transfer and 1 an incoming one; FindTransfer filters
			  // on these values.
			  FileTransfer transfer = new FileTransfer(0);
			  // Two separate ids: IqId matches the peer's reply, and SessionId names the data
			  // stream in every later open, data and close.
			  transfer.IqId = NextIqId();
			  transfer.SessionId = NextIqId();
			  try {
				 transfer.OpenForSend(_localFile, _sendStream, _sendFileName);
			  } catch (System.IO.IOException ex) {
				 transfer.Abort(_deletePartialFiles);
				 throw new MailException(ErrorFileTransfer, "Cannot send file: " + ex.Message);
			  }
			  // One-element arrays let the event handler decline the offer or change the file
			  // name.
			  bool[] accept = new bool[] {
				 true
			  };
			  string[] fileName = new string[] {
				 transfer.FileName
			  };
			  RaiseStartTransfer(transfer.Direction, transfer.SessionId, to, fileName, transfer.Date, transfer.Size, accept);
			  transfer.FileName = fileName[0];
			  // A declined offer ends quietly; an empty file name ends the transfer and then
			  // throws.
			  if (!accept[0] || transfer.FileName == null || transfer.FileName.Length <= 0) {
				 EndTransfer(transfer, null, false, false);
				 if (transfer.FileName == null || transfer.FileName.Length <= 0) {
					throw new MailException(ErrorFileTransfer, "Cannot send file: filename cannot be empty.");
				 }
				 return;
			  }
			  string file = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
			  file = file + " name='" + EscapeXml(transfer.FileName) + "'";
			  if (transfer.Date != null && transfer.Date.Length > 0) {
				 file = file + " date='" + transfer.Date + "'";
			  }
			  file = file + " size='" + transfer.Size + "'/>";
			  string request = "<iq type='set' id='" + transfer.IqId + "'" + toAttr + fromAttr + "><si xmlns='http://jabber.org/protocol/si' id='" + transfer.SessionId + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" + file + "<feature xmlns='http://jabber.org/protocol/feature-neg'>" + "<x xmlns='jabber:x:data' type='form'>" + "<field var='stream-method' type='list-single'>" + "<option><value>http://jabber.org/protocol/ibb</value></option></field>" + "</x></feature>" + "</si></iq>";
			  try {
				 SendXml(request);
				 lock (this.SyncRoot) {
					_transfers.Add(transfer);
				 }
			  } catch (MailException ex) {
				 EndTransfer(transfer, null, false, false);
				 throw ex;
			  }
		   }
		   /// <summary>
		   /// A non-null stream clears LocalFile, so the stream is used instead of a file.
		   /// </summary>
		   public void SetSendStream(DataSource stream, string fileName) {
			  _sendStream = stream;
			  _sendFileName = fileName;
			  if (_sendStream != null) {
				 _localFile = "";
			  }
		   }
		   public override void SetReceiveStream(DataSource stream) {
			  _receiveStream = stream;
		   }
		   public override void CancelTransfers() {
			  AbortTransfers();
			  base.CancelTransfers();
		   }
		   private void AbortTransfers() {
			  for (int i = 0; i < _transfers.Count; i++) {
				 ((FileTransfer) _transfers[i]).Abort(_deletePartialFiles);
			  }
			  _transfers.Clear();
		   }
		   /// <summary>
		   /// The expectation is recorded before anything is sent, so a fast reply cannot arrive
		   /// before the match is set up.
		   /// </summary>
		   private void ExpectResponse(string[] tags, string[] namespaces) {
			  _expectedTags = tags;
			  _expectedNamespaces = namespaces;
			  _awaitingResponse = true;
			  StartTimeout();
		   }
		   /// <summary>
		   /// Throws only for an iq of type error; a result or any other stanza returns silently.
		   /// </summary>
		   private void CheckIqError() {
			  _stanzaParser.SetXPath("/");
			  if (IsTag("iq")) {
				 string type = _stanzaParser.GetAttribute("type");
				 if (TextUtil.EqualsIgnoreCase(type, "result")) {
					return;
				 } else if (TextUtil.EqualsIgnoreCase(type, "error")) {
					ThrowIqError();
				 }
			  }
		   }
		   /// <summary>
		   /// Increments the counter, transforms its bytes into the id string and records it as
		   /// _lastId for reply matching.
		   /// </summary>
		   private string NextIqId() {
			  return _lastId = TextUtil.BytesToString(TextUtil.Transform(8, TextUtil.IntToBytes(++_iqCounter)));
		   }
		   private string NextMessageId() {
			  return _lastId = TextUtil.BytesToString(TextUtil.Transform(8, TextUtil.IntToBytes(++_messageCounter)));
		   }
		   private void SendAndWait(string xml, string tag, string ns, bool allowDisconnect) {
			  SendAndWaitFor(xml, new string[] {
				 tag
			  }, new string[] {
				 ns
			  }, allowDisconnect);
		   }
		   /// <summary>
		   /// Holds SyncRoot, records the expected reply, sends, and pumps events until
		   /// ProcessIncomingXml clears _awaitingResponse or the connection drops. On a drop, a
		   /// stream error or iq error is raised first; otherwise allowDisconnect decides between a
		   /// state reset and ErrorDisconnected.
		   /// </summary>
		   private void SendAndWaitFor(string xml, string[] tags, string[] namespaces, bool allowDisconnect) {
			  lock (this.SyncRoot) {
				 ExpectResponse(tags, namespaces);
				 SendXml(xml);
				 while (_awaitingResponse && IsConnected()) {
					DoEvents();
				 }
			  }
			  if (!IsConnected() && (object) tags != (object) StreamErrorTags && (object) namespaces != (object) StreamErrorNamespaces) {
				 _stanzaParser.SetXPath("/");
				 if (IsTag("stream:error")) {
					HandleStreamError(true);
				 } else {
					CheckIqError();
				 }
				 if (allowDisconnect) {
					ResetState();
				 } else {
					throw new MailException(ErrorDisconnected, "Server disconnected.");
				 }
			  }
			  _lastActivity = 0;
		   }
		   private void SendIq(string xml) {
			  SendAndWaitFor(xml, NoTags, NoTags, false);
		   }
		   /// <summary>
		   /// Throws any error stored by an earlier callback before sending anything. The text goes
		   /// through _outgoingXml, which is reset after every call so each string is handled on
		   /// its own, and is then traced and sent.
		   /// </summary>
		   private void SendXml(string xml) {
			  ThrowPendingError();
			  lock (this.SyncRoot) {
				 try {
					_outgoingXml.Input(xml);
				 } finally {
					_outgoingXml.Reset();
				 }
				 if (IsConnected()) {
					ParseLogger masked = new ParseLogger();
					// With masking on, a PLAIN auth is traced with its token hidden, and a
					// password element keeps only its tags. Example: "<password>pw</password>" is
					// cut after index+10, the length of "<password>", and MaskText replaces "pw".
					if (MaskSensitiveData()) {
					   if (xml.StartsWith("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>", StringComparison.Ordinal)) {
						  masked.Set("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>******</auth>");
					   } else if (xml.Contains("<password>")) {
						  masked.Set(TextUtil.Substring(xml, 0, xml.IndexOf("<password>", StringComparison.Ordinal) + 10));
						  masked.Append(MaskText);
						  masked.Append(TextUtil.SubstringFrom(xml, xml.IndexOf("</password>", StringComparison.Ordinal)));
					   }
					}
					RaiseTrace(0, masked.GetLength() == 0 ? xml : masked.ToText());
					_currentXml = "";
					// The text is converted with the UTF-8 charset set in the constructor, then
					// compressed when a compressor is active.
					if (_compressor != null) {
					   byte[] compressed = _compressor.Compress(MimeEncoding.ToBytes(xml));
					   SendBytes(compressed);
					} else {
					   byte[] data = MimeEncoding.ToBytes(xml);
					   SendBytes(data);
					}
				 }
			  }
		   }
		   private void SendPresence() {
			  SendXml("<presence><show>" + PresenceShowValues[_presence] + "</show>" + "<status>" + _presenceStatus + "</status></presence>");
		   }
		   /// <summary>
		   /// Builds the message from the first child's tag name plus any text element. Example:
		   /// "conflict: Replaced". The error is reported and stored as pending, and thrown at once
		   /// only when throwError is set.
		   /// </summary>
		   private void HandleStreamError(bool throwError) {
			  int code = ErrorProtocol;
			  string message = "XMPP protocol error.";
			  _stanzaParser.SetXPath("/");
			  if (_stanzaParser.GetChildren().Count > 0) {
				 _stanzaParser.SetXPath("[1]");
				 message = _stanzaParser.GetTagName();
				 _stanzaParser.SetXPath("..");
			  }
			  if (_stanzaParser.HasElement("str:text")) {
				 _stanzaParser.SetXPath("str:text");
				 message = (message.Length > 0 ? message + ": " : "") + _stanzaParser.GetText();
				 _stanzaParser.SetXPath("..");
			  }
			  ReportError(new MailException(code, message));
			  SetPendingError(_lastError);
			  if (throwError) {
				 ThrowPendingError();
			  }
		   }
		   private void ThrowIqError() {
			  HandleStanzaError(true);
		   }
		   /// <summary>
		   /// Reads the error child of the current stanza. Example: a code of 404 with text "Not
		   /// found" gives "XMPP protocol error (404): Not found". A cancel error with one
		   /// condition child and no text gives "XMPP protocol error (item-not-found).". Parser
		   /// failures become invalid XML errors.
		   /// </summary>
		   private void HandleStanzaError(bool throwError) {
			  string message = "XMPP protocol error";
			  MailException error = null;
			  try {
				 _stanzaParser.SetXPath("error");
				 string code = _stanzaParser.GetAttribute("code");
				 string type = _stanzaParser.GetAttribute("type");
				 if (code.Length > 0) {
					message = message + " (" + code + ")";
				 } else if (type.Equals("cancel") && _stanzaParser.GetChildCount() == 1) {
					XmlErrorElement condition = (XmlErrorElement) _stanzaParser.GetChildren()[0];
					message = message + " (" + condition.GetName() + ")";
				 }
				 if (_stanzaParser.HasElement("text")) {
					_stanzaParser.SetXPath("text");
				 }
				 string text = _stanzaParser.GetText();
				 if (text.Length > 0) {
					message = message + ": " + text;
				 } else {
					message += ".";
				 }
				 error = new MailException(ErrorProtocol, message);
			  } catch (MailException ex) {
				 message = "XML data is invalid: " + MailException.GetMessage(ex);
				 error = new MailException(ex, ErrorInvalidXml, message);
			  }
			  if (throwError) {
				 throw error;
			  }
			  SetPendingError(error);
		   }
		   /// <summary>
		   /// Records the mechanisms, bind, session, STARTTLS and compression support from the
		   /// features element, then sets _featuresReceived, which ends the wait in OpenStream.
		   /// </summary>
		   private void ParseFeatures() {
			  if (_streamVersion >= 1) {
				 for (int i = 1; i <= _stanzaParser.GetChildren().Count; i++) {
					_stanzaParser.SetXPath("[" + i + "]");
					if (IsElement("mechanisms", XmppClient.NsSasl)) {
					   for (int j = 1; j <= _stanzaParser.GetChildren().Count && !_mechanismsLocked; j++) {
						  _stanzaParser.SetXPath("mechanism[" + j + "]");
						  _serverAuthMethods.Add("SASL/" + _stanzaParser.GetText());
						  _stanzaParser.SetXPath("..");
					   }
					} else if (IsElement("auth", XmppClient.NsIqAuth)) {
					   _serverAuthMethods.Add((object) AuthIqPlaintext);
					   _serverAuthMethods.Add((object) AuthIqDigest);
					} else if (IsElement("bind", XmppClient.NsBind)) {
					   _bindSupported = true;
					} else if (IsElement("session", XmppClient.NsSession)) {
					   _sessionSupported = true;
					} else if (IsElement("starttls", XmppClient.NsTls)) {
					   // A server that requires TLS fails the login here when SSL is not allowed
					   // or has been disabled, before any authentication is tried.
					   if (_stanzaParser.HasElement("required")) {
						  if (!IsSslAllowed()) {
							 throw new MailException(ErrorTlsRequired, "TLS required but component is operating in plaintext mode.");
						  }
						  if (GetSslStartMode() == SslDisabled) {
							 throw new MailException(ErrorTlsRequired, "TLS required but SSL has been disabled.");
						  }
					   }
					   if (IsSslAllowed()) {
						  _tlsOffered = true;
					   }
					} else if (IsElement("compression", XmppClient.NsCompress)) {
					   for (int j = 1; j <= _stanzaParser.GetChildren().Count; j++) {
						  _stanzaParser.SetXPath("method[" + j + "]");
						  _compressionMethods.Add((object) _stanzaParser.GetText());
						  _stanzaParser.SetXPath("..");
					   }
					}
					_stanzaParser.SetXPath("..");
				 }
			  }
			  _featuresReceived = true;
		   }
		   private bool IsTag(string tag) {
			  return IsElement(tag, "");
		   }
		   /// <summary>
		   /// An empty namespace accepts any namespace; otherwise both the namespace and the tag
		   /// must match exactly.
		   /// </summary>
		   private bool IsElement(string tag, string ns) {
			  if (ns.Length > 0 && !_stanzaParser.GetNamespace().Equals(ns)) {
				 return false;
			  }
			  return _stanzaParser.GetTagName().Equals(tag);
		   }
		   private bool HasNamespace(string ns) {
			  return _stanzaParser.GetNamespace().Equals(ns);
		   }
		   /// <summary>
		   /// Waits for proceed, upgrades the socket, then resets state and reopens the stream,
		   /// because features offered before TLS are no longer valid.
		   /// </summary>
		   private void StartTls() {
			  SendAndWait("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", XmppClient.NsTls, false);
			  RaiseTrace(2, "Starting TLS negotiation.");
			  NegotiateTls();
			  RaiseTrace(2, "TLS negotiation succeeded. Reopening XML streams.");
			  ResetState();
			  OpenStream();
		   }
		   internal override void MarkStreamReady() {
			  _connectionState = 3;
		   }
		   /// <summary>
		   /// Presence of type error is reported without an event. A subscribe request is passed to
		   /// the subscription event and then accepted or denied, unless SendSubscriptionResponse
		   /// is off, in which case it is treated like other presence.
		   /// </summary>
		   private void HandlePresence() {
			  string from = _stanzaParser.GetAttribute("from");
			  string to = _stanzaParser.GetAttribute("to");
			  string type = _stanzaParser.GetAttribute("type");
			  if (TextUtil.EqualsIgnoreCase(type, "error")) {
				 HandleStanzaError(false);
				 return;
			  }
			  if (TextUtil.EqualsIgnoreCase(type, "subscribe") && _sendSubscriptionResponse) {
				 bool[] accept = new bool[1];
				 RaiseSubscriptionRequest(from, accept);
				 if (accept[0]) {
					AcceptSubscription(from);
				 } else {
					DenySubscription(from);
				 }
				 return;
			  }
			  // Any type attribute starts at 0 and no type starts at 1, before a show element
			  // overrides it. Example: a show of "away" with no status gives 2 and "Away.".
			  int presence = (type.Length) > 0 ? 0 : 1;
			  string status = "";
			  int count = _stanzaParser.GetChildren().Count;
			  for (int i = 1; i <= count; i++) {
				 _stanzaParser.SetXPath("[" + i + "]");
				 string tag = _stanzaParser.GetTagName();
				 if (TextUtil.EqualsIgnoreCase(tag, "show")) {
					string show = _stanzaParser.GetText();
					for (int j = 0; j < PresenceShowValues.Length; j++) {
					   if (TextUtil.EqualsIgnoreCase(show, PresenceShowValues[j])) {
						  presence = j;
						  if (status.Length == 0) {
							 status = PresenceDescriptions[j];
						  }
					   }
					}
				 } else if (TextUtil.EqualsIgnoreCase(tag, "status")) {
					status = _stanzaParser.GetText();
				 }
				 _stanzaParser.SetXPath("..");
			  }
			  if (status.Length == 0) {
				 status = PresenceDescriptions[presence];
			  }
			  RaisePresence(from, presence, status);
		   }
		   /// <summary>
		   /// Works out the message type, reports error messages, and collects body, thread, HTML,
		   /// subject and other children into one message event. Receipt requests are answered
		   /// here, and receipt ids and delay stamps are exposed while the event runs.
		   /// </summary>
		   private void HandleMessage() {
			  string from = _stanzaParser.GetAttribute("from");
			  string to = _stanzaParser.GetAttribute("to");
			  string id = _stanzaParser.GetAttribute("id");
			  string type = _stanzaParser.GetAttribute("type");
			  int messageType = 0;
			  for (int i = 0; i < MessageTypeValues.Length; i++) {
				 if (TextUtil.EqualsIgnoreCase(type, MessageTypeValues[i])) {
					messageType = i;
					break;
				 }
			  }
			  string errorKey = "";
			  // An error message is always reported through NotifyError; it is also fired as a
			  // message only when its code is in FireAsMessage. Example: option "404" is stored as
			  // ",404,", which error code 404 matches.
			  if (messageType == 4) {
				 _stanzaParser.SetXPath("error");
				 // DefaultErrorCode remains when the code attribute is missing or not a number.
				 int code = DefaultErrorCode;
				 try {
					code = int.Parse(_stanzaParser.GetAttribute("code"));
				 } catch (System.FormatException) {
				 }
				 string text = _stanzaParser.GetSubtreeText();
				 NotifyError(code, text);
				 errorKey = "," + code + ",";
			  }
			  if (messageType != 4 || (errorKey.Length > 0 && _fireAsMessage.IndexOf(errorKey, StringComparison.Ordinal) >= 0)) {
				 string subject = "";
				 string thread = "";
				 string body = "";
				 string html = "";
				 TextBuffer other = new TextBuffer();
				 _stanzaParser.SetXPath("/message");
				 int count = _stanzaParser.GetChildren().Count;
				 for (int i = 1; i <= count; i++) {
					_stanzaParser.SetXPath("/message/[" + i + "]");
					string tag = _stanzaParser.GetTagName();
					if (TextUtil.EqualsIgnoreCase(tag, "body")) {
					   body = _stanzaParser.GetText();
					} else if (TextUtil.EqualsIgnoreCase(tag, "thread")) {
					   thread = _stanzaParser.GetText();
					} else if (TextUtil.EqualsIgnoreCase(tag, "html")) {
					   html = _stanzaParser.GetOuterXml();
					} else if (TextUtil.EqualsIgnoreCase(tag, "subject")) {
					   subject = _stanzaParser.GetText();
					} else if (_deliveryReceipts && IsElement("received", NsReceipts)) {
					   _receiptId = _stanzaParser.GetAttribute("id");
					} else if (_deliveryReceipts && IsElement("request", NsReceipts)) {
					   // A receipt request is answered at once with from and to swapped and the
					   // original id.
					   SendXml("<message from='" + to + "' to='" + from + "' id='XMPPMessage" + NextMessageId() + "'" + "><received xmlns='urn:xmpp:receipts' id='" + id + "'/></message>");
					} else if (IsElement("delay", NsDelay)) {
					   _delayStamp = _stanzaParser.GetAttribute("stamp");
					} else {
					   other.Append(_stanzaParser.GetOuterXml());
					}
				 }
				 // The raw stanza is available through MessageXML only while the event runs; it is
				 // cleared afterwards along with the receipt id and delay stamp.
				 lock (this.SyncRoot) {
					_receivedXml = _currentXml;
					RaiseMessageIn(id, from, messageType, subject, thread, body, html, other.GetText());
					_receivedXml = "";
					_receiptId = "";
					_delayStamp = "";
				 }
			  }
		   }
		   /// <summary>
		   /// The IQ event runs first and can mark the stanza as ignored. Otherwise an error closes
		   /// any transfer with that id and throws. Known children are handled, pings are answered,
		   /// and stream initiation and IBB are passed on.
		   /// </summary>
		   private void HandleIq() {
			  string id = "";
			  string type = "";
			  string from = "";
			  id = _stanzaParser.GetAttribute("id");
			  type = _stanzaParser.GetAttribute("type");
			  from = _stanzaParser.GetAttribute("from");
			  bool[] ignore = new bool[1];
			  RaiseIq(_currentXml, id, from, type, ignore);
			  if (!ignore[0]) {
				 if (TextUtil.EqualsIgnoreCase(type, "error")) {
					FinishTransfer(FindTransfer(id, false, -1), from, false, false, false);
					ThrowIqError();
				 }
				 bool handled = false;
				 try {
					if (_stanzaParser.GetChildren().Count > 0) {
					   _stanzaParser.SetXPath("[1]");
					   if (IsElement("query", NsIqRoster)) {
						  HandleRoster(type);
					   } else if (IsElement("query", NsIqRegister)) {
						  ParseRegistrationFields();
					   } else if (IsElement("bind", NsBind)) {
						  _stanzaParser.SetXPath("jid");
						  SetJid(_stanzaParser.GetText(), "", "");
					   } else if (IsElement("query", NsDiscoInfo)) {
						  HandleDiscoInfo(id, type, from);
					   } else if (IsElement("ping", NsPing)) {
						  handled = true;
						  SendXml("<iq from='" + GetFullJid() + "' to='" + (from.Length > 0 ? from : GetHost()) + "' id='" + id + "' type='result'/>");
					   } else if (IsElement("si", NsSi)) {
						  handled = true;
						  HandleStreamInitiation(id, type, from);
					   } else if (HasNamespace(NsIbb)) {
						  handled = true;
						  HandleIbb(id, from);
					   }
					}
				 } catch (Exception) {
					if (TextUtil.EqualsIgnoreCase(type, "set")) {
					   if (id.Length > 0) {
						  SendXml("<iq from='" + GetFullJid() + "' to='" + GetHost() + "' id='" + id + "' type='error'/>");
					   }
					}
					return;
				 }
				 // An unhandled result whose id matches an outgoing transfer's last IqId sends the
				 // next block, so each acknowledgement sets the pace for the next data stanza.
				 if (TextUtil.EqualsIgnoreCase(type, "result")) {
					if (!handled) {
					   FileTransfer transfer = FindTransfer(id, false, 0);
					   if (transfer != null) {
						  SendNextBlock(transfer, from);
					   }
					}
					return;
				 }
				 // An unhandled set is acknowledged with an empty result so the sender does not
				 // wait.
				 if (!handled && TextUtil.EqualsIgnoreCase(type, "set")) {
					if (id.Length > 0) {
					   SendXml("<iq from='" + GetFullJid() + "' to='" + GetHost() + "' id='" + id + "' type='result'/>");
					}
				 }
			  }
		   }
		   /// <summary>
		   /// Reads up to _blockSize bytes and sends them as the next numbered data stanza with a
		   /// new IqId. A read of 0 closes the transfer as a success. Example: 10000 bytes with
		   /// 4096 per block gives 4096, 4096 and 1808, then the close.
		   /// </summary>
		   private void SendNextBlock(FileTransfer transfer, string to) {
			  byte[] buffer = new byte[this._blockSize];
			  try {
				 int read = transfer.Read(buffer);
				 if (read > 0) {
					bool[] cancel = new bool[1];
					RaiseTransfer(transfer.Direction, transfer.SessionId, transfer.FileName, transfer.Transferred, transfer.GetPercent(), PlatformInfo.EmptyBytes, cancel);
					if (cancel[0]) {
					   EndTransfer(transfer, to, false, true);
					   return;
					}
					transfer.IqId = NextIqId();
					string request = "<iq from='" + GetFullJid() + "' to='" + (to.Length > 0 ? to : GetHost()) + "' id='" + transfer.IqId + "' type='set'>" + "<data xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.SessionId + "' seq='" + transfer.Sequence + "'>" + TextUtil.BytesToString(TextUtil.Base64Encode(buffer, 0, read, false)) + "</data></iq>";
					transfer.Sequence++;
					SendXml(request);
				 } else {
					EndTransfer(transfer, to, true, true);
				 }
			  } catch (System.IO.IOException ex) {
				 EndTransfer(transfer, to, false, true);
				 NotifyError(ErrorFileTransfer, "Read file error: " + MailException.GetMessage(ex));
			  }
		   }
		   /// <summary>
		   /// Finds the incoming transfer by sid and handles open, data or close. Unknown sessions
		   /// get item-not-found, and failed opens, cancels or write errors get not-acceptable and
		   /// end the transfer; other stanzas are acknowledged at the end.
		   /// </summary>
		   private void HandleIbb(string id, string from) {
			  if (from == null || from.Length <= 0) {
				 from = GetHost();
			  }
			  FileTransfer transfer = FindTransfer(_stanzaParser.GetAttribute("sid"), true, 1);
			  if (transfer == null) {
				 NotifyError(ErrorUnknownTransfer, "XMPP file transfer protocol error: Unknown file transfer session.");
				 SendIqError(id, from, "item-not-found");
				 return;
			  }
			  if (IsTag("open")) {
				 try {
					transfer.OpenForReceive(_outputPath, _receiveStream, _overwrite);
				 } catch (MailException ex) {
					SendIqError(id, from, "not-acceptable");
					EndTransfer(transfer, from, false, false);
					NotifyError(ex.ErrorCode(), ex.DescriptiveMessage());
					return;
				 }
			  } else if (IsTag("data")) {
				 byte[] data = TextUtil.FromBase64(_stanzaParser.GetText());
				 bool[] cancel = new bool[1];
				 // Received bytes are handed to the event only when the transfer has no target
				 // file; progress counts the new block before it is written.
				 RaiseTransfer(transfer.Direction, transfer.SessionId, transfer.FileName, transfer.Transferred + data.Length, transfer.ComputePercent(transfer.Transferred + data.Length), transfer.TargetFile == null ? data : PlatformInfo.EmptyBytes, cancel);
				 if (cancel[0]) {
					SendIqError(id, from, "not-acceptable");
					EndTransfer(transfer, from, false, false);
					return;
				 }
				 try {
					transfer.Write(data);
				 } catch (System.IO.IOException ex) {
					SendIqError(id, from, "not-acceptable");
					EndTransfer(transfer, from, false, false);
					NotifyError(ErrorFileTransfer, "Write file error: " + MailException.GetMessage(ex));
					return;
				 }
			  } else if (IsTag("close")) {
				 EndTransfer(transfer, from, true, true);
			  }
			  SendXml("<iq from='" + GetFullJid() + "' to='" + System.Security.SecurityElement.Escape(from) + "' id='" + System.Security.SecurityElement.Escape(id) + "' type='result'/>");
		   }
		   private void EndTransfer(FileTransfer transfer, string to, bool success, bool throwOnError) {
			  FinishTransfer(transfer, to, success, throwOnError, true);
		   }
		   /// <summary>
		   /// Sends an IBB close only for a transfer still marked open, and only when asked. Errors
		   /// during close are dropped or rethrown as the flag says. The end event reports success
		   /// only if nothing failed and all Size bytes were transferred, and the transfer always
		   /// leaves _transfers.
		   /// </summary>
		   private void FinishTransfer(FileTransfer transfer, string to, bool success, bool throwOnError, bool sendClose) {
			  if (transfer != null) {
				 try {
					if (transfer.IsOpen) {
					   transfer.IsOpen = false;
					   transfer.IqId = NextIqId();
					   if (sendClose) {
						  string request = "<iq from='" + GetFullJid() + "' to='" + (to.Length > 0 ? to : GetHost()) + "' id='" + transfer.IqId + "' type='set'>" + "<close xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.SessionId + "'/></iq>";
						  SendXml(request);
					   }
					}
				 } catch (MailException) {
				 }
				 try {
					transfer.Close(_deletePartialFiles);
				 } catch (System.IO.IOException ex) {
					success = false;
					if (throwOnError) {
					   throw new MailException(ex);
					}
				 } finally {
					RaiseEndTransfer(transfer.Direction, transfer.SessionId, transfer.FileName, (success && !(transfer.Transferred < transfer.Size)));
					lock (this.SyncRoot) {
					   if (_transfers.Contains(transfer)) {
						  _transfers.RemoveElement(transfer);
					   }
					}
				 }
			  }
		   }
		   /// <summary>
		   /// Matches on IqId or on SessionId as asked; direction -1 accepts both directions.
		   /// Returns the first match or null.
		   /// </summary>
		   private FileTransfer FindTransfer(string id, bool bySession, int direction) {
			  for (int i = 0; i < _transfers.Count; i++) {
				 FileTransfer transfer = (FileTransfer) _transfers[i];
				 if (!bySession && transfer.IqId.Equals(id)) {
					if (direction == -1 || transfer.Direction == direction) {
					   return transfer;
					}
				 }
				 if (bySession && transfer.SessionId.Equals(id)) {
					if (direction == -1 || transfer.Direction == direction) {
					   return transfer;
					}
				 }
			  }
			  return null;
		   }
		   /// <summary>
		   /// A set is an incoming offer: it must name a file and offer IBB, and the event may
		   /// decline it or rename the file. An accepted offer is answered and tracked. A result
		   /// accepts an earlier offer, and the open request then starts the block exchange.
		   /// </summary>
		   private void HandleStreamInitiation(string id, string type, string from) {
			  if (from == null || from.Length <= 0) {
				 from = GetHost();
			  }
			  FileTransfer transfer = null;
			  string response = "";
			  if (TextUtil.EqualsIgnoreCase(type, "set")) {
				 transfer = new FileTransfer(1);
				 transfer.SessionId = _stanzaParser.GetAttribute("id");
				 if (!_stanzaParser.TrySetXPath("/iq/si/file")) {
					SendIqError(id, from, "");
					return;
				 }
				 _stanzaParser.HasElement("/iq/si/file/range");
				 transfer.FileName = _stanzaParser.GetAttribute("name");
				 transfer.Date = _stanzaParser.GetAttribute("date");
				 transfer.IqId = id;
				 transfer.Size = TextUtil.ParseLong(_stanzaParser.GetAttribute("size"));
				 if (!_stanzaParser.TrySetXPath("/iq/si/feature/x/field")) {
					NotifyError(ErrorFileTransfer, "XMPP file transfer protocol error: Miss field element.");
					SendIqError(id, from, "");
					return;
				 }
				 if (_stanzaParser.GetOuterXml().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0) {
					NotifyError(ErrorFileTransfer, "XMPP file transfer protocol error: Cannot found IBB protocol.");
					SendIqError(id, from, "service-unavailable");
					return;
				 }
				 string[] fileName = new string[] {
				 transfer.FileName
				 };
				 bool[] accept = new bool[] {
				 true
				 };
				 RaiseStartTransfer(transfer.Direction, transfer.SessionId, from, fileName, transfer.Date, transfer.Size, accept);
				 transfer.FileName = fileName[0];
				 if (!accept[0] || transfer.FileName == null || transfer.FileName.Length <= 0) {
					SendIqError(id, from, "not-acceptable");
					EndTransfer(transfer, from, false, false);
					if (transfer.FileName == null || transfer.FileName.Length <= 0) {
					   throw new MailException(ErrorFileTransfer, "Cannot send file: filename cannot be empty.");
					}
					return;
				 }
				 response = "<iq type='result' id='" + System.Security.SecurityElement.Escape(id) + "' to='" + System.Security.SecurityElement.Escape(from) + "' from='" + GetFullJid() + "'>" + "<si xmlns='http://jabber.org/protocol/si'>" + "<feature xmlns='http://jabber.org/protocol/feature-neg'>" + "<x xmlns='jabber:x:data' type='submit'>" + "<field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field>" + "</x></feature>" + "</si></iq>";
				 SendXml(response);
				 lock (this.SyncRoot) {
					_transfers.Add(transfer);
				 }
			  } else if (TextUtil.EqualsIgnoreCase(type, "result")) {
				 transfer = FindTransfer(id, false, 0);
				 if (transfer == null) {
					NotifyError(ErrorUnknownTransfer, "XMPP file transfer protocol error: Unknown file transfer session.");
					SendIqError(id, from, "item-not-found");
					return;
				 }
				 if (!(_stanzaParser.TrySetXPath("/iq/si/feature/x/field") && _stanzaParser.GetOuterXml().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) >= 0)) {
					SendIqError(id, from, "service-unavailable");
					NotifyError(ErrorFileTransfer, "Unsupported file transfer protocol.");
					EndTransfer(transfer, from, false, true);
					return;
				 }
				 transfer.IqId = NextIqId();
				 response = "<iq type='set' id='" + transfer.IqId + "' to='" + from + "' from='" + GetFullJid() + "'>" + "<open xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.SessionId + "' " + "block-size='" + _blockSize + "'/></iq>";
				 SendXml(response);
				 transfer.IsOpen = true;
			  }
		   }
		   /// <summary>
		   /// Sends an iq error to the given JID; an empty condition gives an error iq with no
		   /// error element.
		   /// </summary>
		   private void SendIqError(string id, string to, string condition) {
			  string response = "<iq from='" + GetFullJid() + "' to='" + to + "' id='" + id + "' type='error'>";
			  if (condition != null && condition.Length > 0) {
				 response += "<error type='cancel'>" + "<";
				 response += condition;
				 response += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			  }
			  response += "</iq>";
			  SendXml(response);
		   }
		   /// <summary>
		   /// Answers only get requests, listing the features this client supports; receipts are
		   /// listed only while delivery receipts are on.
		   /// </summary>
		   private void HandleDiscoInfo(string id, string type, string from) {
			  if (TextUtil.EqualsIgnoreCase(type, "get")) {
				 string response = "<iq type='result' id='" + System.Security.SecurityElement.Escape(id) + "' to='" + (from.Length > 0 ? System.Security.SecurityElement.Escape(from) : GetHost()) + "' from='" + GetFullJid() + "'>" + "<query xmlns='http://jabber.org/protocol/disco#info'>" + "<feature var='http://jabber.org/protocol/disco#info'/>" + "<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>" + "<feature var='http://jabber.org/protocol/ibb'/>" + "<feature var='urn:xmpp:jingle:1'/>";
				 if (_deliveryReceipts) {
					  response += "<feature var='urn:xmpp:receipts'/>";
				 }
				 response += "</query></iq>";
				 SendXml(response);
			  }
		   }
		   /// <summary>
		   /// A result replaces the whole buddy list, while a set (a roster push) updates entries
		   /// one at a time; both end with the sync event.
		   /// </summary>
		   private void HandleRoster(string type) {
			  int count = _stanzaParser.GetChildren().Count;
			  if (TextUtil.EqualsIgnoreCase(type, "result")) {
				 _buddies.Clear();
			  }
			  for (int i = 0; i < count; i++) {
				 RosterItem buddy = ParseRosterItem(i);
				 if (TextUtil.EqualsIgnoreCase(type, "result")) {
					_buddies.Add(buddy);
				 } else if (TextUtil.EqualsIgnoreCase(type, "set")) {
					UpdateBuddy(buddy);
				 }
			  }
			  RaiseSync();
		   }
		   /// <summary>
		   /// Takes a 0-based index and moves to child index+1. Throws when the child is not an
		   /// item or any of its children is not a group. Groups are joined with commas.
		   /// </summary>
		   private RosterItem ParseRosterItem(int index) {
			  RosterItem buddy = new RosterItem(this);
			  _stanzaParser.SetXPath("[" + ++index + "]");
			  if (!IsTag("item")) {
				 string message = "XML data is invalid: expected \"item\" tag but found \"" + _stanzaParser.GetTagName() + "\".";
				 throw new MailException(ErrorInvalidXml, message);
			  }
			  buddy.Jid = ToJabberId(_stanzaParser.GetAttribute("jid"));
			  buddy.Name = _stanzaParser.GetAttribute("name");
			  buddy.Ask = _stanzaParser.GetAttribute("ask");
			  buddy.Nickname = _stanzaParser.GetAttribute("nickname");
			  string subscription = _stanzaParser.GetAttribute("subscription");
			  for (int i = 0; i < SubscriptionValues.Length; i++) {
				 if (TextUtil.EqualsIgnoreCase(subscription, SubscriptionValues[i])) {
					buddy.Subscription = i;
				 }
			  }
			  int count = _stanzaParser.GetChildren().Count;
			  int group = 1;
			  for (; group <= count; group++) {
				 _stanzaParser.SetXPath("[" + group + "]");
				 if (!IsTag("group")) {
					string message = "XML data is invalid: expected \"group\" tag but found \"" + _stanzaParser.GetTagName() + "\".";
					throw new MailException(ErrorInvalidXml, message);
				 }
				 buddy.Groups = buddy.Groups + (group > 1 ? "," : "") + _stanzaParser.GetText();
				 _stanzaParser.SetXPath("..");
			  }
			  _stanzaParser.SetXPath("..");
			  return buddy;
		   }
		   /// <summary>
		   /// An entry not found gets a new slot at the end. A remove subscription replaces the
		   /// entry, fires the update so listeners see it one last time, and then deletes it; an
		   /// unknown entry with remove is ignored.
		   /// </summary>
		   private void UpdateBuddy(RosterItem buddy) {
			  int index = 0;
			  for (; index < GetBuddyCount(); index++) {
				 if (GetBuddy(index).Equals(buddy)) {
					break;
				 }
			  }
			  if (buddy.Subscription != 4) {
				 if (index == GetBuddyCount()) {
					_buddies.Add(new RosterItem(this));
				 }
				 SetBuddyAt(index, buddy);
				 RaiseBuddyUpdate(index);
				 return;
			  }
			  if (index == _buddies.Count) {
				 return;
			  }
			  SetBuddyAt(index, buddy);
			  RaiseBuddyUpdate(index);
			  _buddies.RemoveAt(index);
		   }
		   /// <summary>
		   /// Concatenates the stream id and the password and runs two transforms over the bytes,
		   /// so the result changes with every stream.
		   /// </summary>
		   private string ComputeDigest() {
			  byte[] data = TextUtil.GetBytes(_streamId + _password);
			  data = TextUtil.Transform(7, data);
			  data = TextUtil.Transform(8, data);
			  return TextUtil.BytesToString(data);
		   }
		   /// <summary>
		   /// Decompresses when compression is active, then feeds the text to _incomingXml, whose
		   /// callbacks do all stanza handling. Errors are reported rather than thrown to the
		   /// reader.
		   /// </summary>
		   public override void ProcessIncoming(byte[] data, bool last) {
			  try {
				 if (_compressor != null) {
					data = _compressor.Decompress(data, 0, data.Length);
				 }
				 _incomingXml.Input(MimeEncoding.ToText(data));
			  } catch (MailException ex) {
				 ReportError(ex);
			  }
		   }
		   /// <summary>
		   /// Any version other than 1.0 means a legacy server: only the IQ auth methods are
		   /// assumed and features count as received, since none will follow.
		   /// </summary>
		   public void HandleStreamOpen(string xml) {
			  RaiseTrace(1, xml);
			  _streamId = _incomingXml.GetAttribute("id");
			  if (_incomingXml.GetAttribute("version").Equals("1.0")) {
				 _streamVersion = 1;
			  } else {
				 _serverAuthMethods.Add((object) AuthIqPlaintext);
				 _serverAuthMethods.Add((object) AuthIqDigest);
				 _featuresReceived = true;
			  }
			  _streamHeaderReceived = true;
		   }
		   public void HandleStreamClose(string xml) {
			  RaiseTrace(1, xml);
			  CloseStream();
		   }
		   /// <summary>
		   /// Parses each stanza, decides whether it answers the reply SendAndWaitFor is waiting
		   /// for, then dispatches it by tag. A matched stanza's errors are reported, while others
		   /// are stored and thrown by the next SendXml.
		   /// </summary>
		   public void ProcessIncomingXml(string xml) {
			  _currentXml = xml;
			  RaiseTrace(1, xml);
			  _stanzaParser.Parse(xml, true);
			  string tag = _stanzaParser.GetTagName();
			  string parentTag = _stanzaParser.GetParentTag();
			  string ns = _stanzaParser.GetNamespace();
			  bool matched = false;
			  if (_awaitingResponse) {
				 if ((_expectedTags != null && _expectedTags.Length != 0) || (_expectedNamespaces != null && _expectedNamespaces.Length != 0)) {
					// Pairs are compared by index. Example: with DigestTags, a "challenge" in the
					// SASL namespace matches at index 1, while a "challenge" in any other
					// namespace does not.
					for (int i = 0; i < _expectedNamespaces.Length && !matched; i++) {
					   if (TextUtil.EqualsIgnoreCase(ns, _expectedNamespaces[i])) {
						  matched = TextUtil.EqualsIgnoreCase(tag, _expectedTags[i]);
					   }
					}
				 } else {
					_stanzaParser.SetXPath("/");
					if (IsTag("iq")) {
					   string id = _stanzaParser.GetAttribute("id");
					   string type = _stanzaParser.GetAttribute("type");
					   matched = (TextUtil.EqualsIgnoreCase(id, _lastId) && TextUtil.EqualsIgnoreCase(type, "result"));
					} else {
					   matched = true;
					}
				 }
			  }
			  try {
				 if (TextUtil.EqualsIgnoreCase(tag, "stream:features")) {
					ParseFeatures();
				 } else if (TextUtil.EqualsIgnoreCase(tag, "presence")) {
					HandlePresence();
				 } else if (TextUtil.EqualsIgnoreCase(tag, "message")) {
					HandleMessage();
				 } else if (TextUtil.EqualsIgnoreCase(tag, "iq")) {
					HandleIq();
				 } else if (TextUtil.EqualsIgnoreCase(tag, "stream:error") && !matched) {
					HandleStreamError(false);
				 } else if (TextUtil.EqualsIgnoreCase(parentTag, "stream:stream")) {
					string message = "XML data is invalid: encountered unknown root element tag \"" + _stanzaParser.GetTagName() + "\".";
					ReportError(new MailException(ErrorInvalidXml, message));
				 }
			  } catch (MailException ex) {
				 if (matched) {
					ReportError(ex);
				 } else {
					SetPendingError(ex);
				 }
			  }
			  // The wait is released only after the handler has run, so the waiting thread sees
			  // _stanzaParser already positioned on the answer; PulseAll wakes any thread waiting
			  // on SyncRoot.
			  if (_awaitingResponse & matched) {
				 _expectedTags = _expectedNamespaces = null;
				 _awaitingResponse = false;
			  }
			  PlatformHelper.PulseAll(SyncRoot);
		   }
		   public void RaiseBuddyUpdate(int index) {
			  if (_events != null) {
				 _events.FireBuddyUpdate(index);
			  }
		   }
		   public override void RaiseConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
			  if (_events != null) {
				 _events.FireConnectionStatus(connectionEvent, statusCode, description);
			  }
		   }
		   /// <summary>
		   /// Non-zero status codes are always fired. For success: state 0 or 2 moves to 3 and
		   /// fires, state 1 moves to 2 silently, and state 3 stays silent. With implicit SSL, the
		   /// first success is held back and the second one is reported.
		   /// </summary>
		   public override void RaiseConnected(int statusCode, string description) {
			  if (statusCode == 0) {
				 if (_connectState == 0) {
					_connectState = 3;
				 } else if (_connectState == 2) {
					_connectState = 3;
				 } else if (_connectState == 1) {
					_connectState = 2;
					return;
				 } else if (_connectState == 3) {
					return;
				 }
			  }
			  if (_events != null) {
				 _events.FireConnected(statusCode, description);
			  }
		   }
		   /// <summary>
		   /// The compressor is dropped here as well, so a new connection starts without
		   /// compression.
		   /// </summary>
		   public override void RaiseDisconnected(int statusCode, string description) {
			  if (_compressor != null) {
				 _compressor.Close();
				 _compressor = null;
			  }
			  if (_events != null) {
				 _events.FireDisconnected(statusCode, description);
			  }
		   }
		   public override void RaiseReadyToSend() {
			  if (_events != null) {
				 _events.FireReadyToSend();
			  }
		   }
		   public override void RaiseError(int errorCode, string description) {
			  if (_events != null) {
				 _events.FireError(errorCode, description);
			  }
		   }
		   /// <summary>
		   /// The sender's full JID is split into user, domain and resource before the event fires.
		   /// </summary>
		   public void RaiseMessageIn(string messageId, string from, int messageType, string subject, string thread, string body, string html, string other) {
			  if (_events != null) {
				 JabberId sender = new JabberId(from);
				 _events.FireMessageIn(messageId, sender.User, sender.Domain, sender.Resource, messageType, subject, thread, body, html, other);
			  }
		   }
		   public override void RaiseTrace(int direction, string text) {
			  if (_events != null) {
				 _events.FirePITrail(direction, text);
			  }
		   }
		   public void RaiseIq(string iq, string id, string from, string type, bool[] ignore) {
			  if (_events != null) {
				 _events.FireIQ(iq, id, from, type, ignore);
			  }
		   }
		   public void RaiseSync() {
			  if (_events != null) {
				 _events.FireSync();
			  }
		   }
		   public void RaisePresence(string from, int presence, string status) {
			  if (_events != null) {
				 JabberId sender = new JabberId(from);
				 _events.FirePresence(sender.User, sender.Domain, sender.Resource, presence, status);
			  }
		   }
		   public void RaiseSubscriptionRequest(string from, bool[] accept) {
			  if (_events != null) {
				 JabberId sender = new JabberId(from);
				 _events.FireSubscriptionRequest(sender.User, sender.Domain, accept);
			  }
		   }
		   public void RaiseStartTransfer(int direction, string sessionId, string peer, string[] fileName, string date, long size, bool[] accept) {
			  if (_events != null) {
				 JabberId peerId = new JabberId(peer);
				 _events.FireStartTransfer(direction, sessionId, peerId.User, peerId.Domain, peerId.Resource, fileName, date, size, accept);
			  }
		   }
		   public void RaiseTransfer(int direction, string sessionId, string fileName, long transferred, int percent, byte[] data, bool[] cancel) {
			  if (_events != null) {
				 _events.FireTransfer(direction, sessionId, fileName, transferred, percent, data, cancel);
			  }
		   }
		   public void RaiseEndTransfer(int direction, string sessionId, string fileName, bool success) {
			  if (_events != null) {
				 _events.FireEndTransfer(direction, sessionId, fileName, success);
			  }
		   }
		   /// <summary>
		   /// Replaces the five XML special characters with entities; every other character is
		   /// copied unchanged.
		   /// </summary>
		   private string EscapeXml(string text) {
			  TextBuffer result = new TextBuffer();
			  for (int i = 0; i < text.Length; i++) {
				 char c = text[i];
				 switch (c) {
				 case '<':
					result.Append("&lt;");
					 continue;
				 case '>':
					result.Append("&gt;");
					 continue;
				 case '\'':
					result.Append("&apos;");
					 continue;
				 case '"':
					result.Append("&quot;");
					 continue;
				 case '&':
					result.Append("&amp;");
					 continue;
				 }
				 result.AppendChar(c);
			  }
			  return result.GetText();
		   }
		   private static void AppendTo(TextBuffer buffer, string text) {
			  if (buffer != null) {
				 buffer.Append(text);
			  }
		   }
		   private static void AppendCharTo(TextBuffer buffer, char c) {
			  if (buffer != null) {
				 buffer.AppendChar(c);
			  }
		   }
		   /// <summary>
		   /// HTML parser text callback: marker characters become the real character in plain text
		   /// and the entity in HTML. Whitespace is kept in HTML; outside PRE, a run of spaces
		   /// collapses to one space in plain text. Example: "a \n b" gives plain "a b".
		   /// </summary>
		   public void AppendText(string text) {
			  bool lastWasSpace = false;
			  if (this._body.Length > 0) {
				 char last = this._body[this._body.Length - 1];
				 if (last == ' ' || last == '\n') {
					lastWasSpace = true;
				 }
			  }
			  for (int i = 0; i < text.Length; i++) {
				 char c = text[i];
				 switch (c) {
				 case '\u0001':
					AppendCharTo(_plainText, '<');
					lastWasSpace = false;
					AppendTo(this._htmlText, "&lt;");
					 continue;
				 case '\u0002':
					AppendCharTo(_plainText, '>');
					lastWasSpace = false;
					AppendTo(this._htmlText, "&gt;");
					 continue;
				 case '\u0003':
					AppendCharTo(_plainText, '&');
					lastWasSpace = false;
					AppendTo(this._htmlText, "&amp;");
					 continue;
				 case '\u0004':
					AppendCharTo(this._plainText, ' ');
					lastWasSpace = true;
					AppendTo(this._htmlText, "&nbsp;");
					 continue;
				 case '\u0005':
					AppendCharTo(_plainText, '"');
					lastWasSpace = false;
					AppendTo(this._htmlText, "&quot;");
					 continue;
				 }
				 if (c == ' ' || c == '\t' || c == '\n' || c == '\r') {
					AppendCharTo(this._htmlText, c);
					if (this._inPre) {
					   AppendCharTo(this._plainText, c);
					} else if (!lastWasSpace) {
					   AppendCharTo(_plainText, ' ');
					}
					lastWasSpace = true;
				 } else {
					AppendCharTo(this._plainText, c);
					lastWasSpace = false;
					AppendCharTo(this._htmlText, c);
				 }
			  }
		   }
		   public void OnTagNameUnknown(string tag, string text) {}
		   public void OnEmptyTag(string tag) {}
		   /// <summary>
		   /// Adds a space to plain text first when _body is not empty and does not end in a space
		   /// or newline, then copies the text to HTML unchanged.
		   /// </summary>
		   public void AppendHtmlText(string text) {
			  if (this._body.Length > 0) {
				 char last = this._body[_body.Length - 1];
				 if (last != ' ' && last != '\n') {
					AppendCharTo(_plainText, ' ');
				 }
			  }
			  AppendTo(this._htmlText, text);
		   }
		   /// <summary>
		   /// Maps only five entities to marker characters; any other entity leaves result[0]
		   /// untouched for the parser to handle.
		   /// </summary>
		   public void ResolveEntity(string entity, string[] result) {
			  if (TextUtil.EqualsIgnoreCase(entity, "lt")) {
				 result[0] = "\u0001";
				 return;
			  }
			  if (TextUtil.EqualsIgnoreCase(entity, "gt")) {
				 result[0] = "\u0002";
				 return;
			  }
			  if (TextUtil.EqualsIgnoreCase(entity, "amp")) {
				 result[0] = "\u0003";
				 return;
			  }
			  if (TextUtil.EqualsIgnoreCase(entity, "nbsp")) {
				 result[0] = "\u0004";
				 return;
			  }
			  if (TextUtil.EqualsIgnoreCase(entity, "quot")) {
				 result[0] = "\u0005";
				 return;
			  }
		   }
		   /// <summary>
		   /// Writes the start tag to HTML again. An attribute value is quoted with ' when it holds
		   /// a " after its first character, and with " otherwise, and markers become entities.
		   /// Block tags add line breaks to plain text and list or cell tags add indentation.
		   /// </summary>
		   public void WriteStartTag(string ns, string prefix, string tag, bool empty) {
			  AppendTo(_htmlText, "<" + tag);
			  if (TextUtil.EqualsIgnoreCase(tag, "PRE")) {
				 _inPre = true;
			  }
			  for (int i = 0; i < this._htmlParser.Attributes.Count; i++) {
				 HtmlAttribute attribute = (HtmlAttribute) this._htmlParser.Attributes[i];
				 string name = attribute.GetName();
				 string value = attribute.GetValue();
				 AppendTo(this._htmlText, " " + name);
				 if (value.Length > 0) {
					char quote = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
					AppendTo(this._htmlText, "=" + quote);
					char[] chars = value.ToCharArray();
					for (int j = 0; j < chars.Length; j++) {
					   switch (chars[j]) {
					   case '\u0001':
						  AppendTo(this._htmlText, "&lt;");
						  continue;
					   case '\u0002':
						  AppendTo(this._htmlText, "&gt;");
						  continue;
					   case '\u0003':
						  AppendTo(this._htmlText, "&amp;");
						  continue;
					   case '\u0004':
						  AppendTo(_htmlText, "&nbsp;");
						  continue;
					   case '\u0005':
						  AppendTo(_htmlText, "&quot;");
						  continue;
					   }
					   AppendCharTo(_htmlText, chars[j]);
					}
					AppendCharTo(this._htmlText, quote);
				 }
			  }
			  AppendTo(this._htmlText, ">");
			  if (TextUtil.EqualsIgnoreCase(tag, "P")) {
				 AppendTo(_plainText, "\r\n\r\n");
			  } else if (TextUtil.EqualsIgnoreCase(tag, "BR") || TextUtil.EqualsIgnoreCase(tag, "LI") || TextUtil.EqualsIgnoreCase(tag, "DT") || TextUtil.EqualsIgnoreCase(tag, "DD") || TextUtil.EqualsIgnoreCase(tag, "UL") || TextUtil.EqualsIgnoreCase(tag, "H1") || TextUtil.EqualsIgnoreCase(tag, "H2") || TextUtil.EqualsIgnoreCase(tag, "H3") || TextUtil.EqualsIgnoreCase(tag, "H4") || TextUtil.EqualsIgnoreCase(tag, "H5") || TextUtil.EqualsIgnoreCase(tag, "H6") || TextUtil.EqualsIgnoreCase(tag, "H7") || TextUtil.EqualsIgnoreCase(tag, "H8") || TextUtil.EqualsIgnoreCase(tag, "H9") || TextUtil.EqualsIgnoreCase(tag, "DIV") || TextUtil.EqualsIgnoreCase(tag, "OL") || TextUtil.EqualsIgnoreCase(tag, "TR")) {
				 AppendTo(this._plainText, LineBreak);
			  }
			  if (TextUtil.EqualsIgnoreCase(tag, "TD") || TextUtil.EqualsIgnoreCase(tag, "TH") || TextUtil.EqualsIgnoreCase(tag, "LI") || TextUtil.EqualsIgnoreCase(tag, "DT") || TextUtil.EqualsIgnoreCase(tag, "DD")) {
				 AppendTo(this._plainText, "  ");
			  }
		   }
		   /// <summary>
		   /// Leaving PRE turns whitespace collapsing back on in AppendText.
		   /// </summary>
		   public void WriteEndTag(string ns, string prefix, string tag, bool empty) {
			  if (TextUtil.EqualsIgnoreCase(tag, "PRE")) {
				 _inPre = false;
			  }
			  AppendTo(this._htmlText, "</" + tag + ">");
		   }
		   public void WriteProcessingInstruction(string text) {
			  AppendTo(this._htmlText, "<?" + text + ">");
		   }
		   public void WriteComment(string text) {
			  AppendTo(this._htmlText, "<!--" + text + "-->");
		   }
		   public void WriteConditionalComment(string condition, string text) {
			  AppendTo(this._htmlText, "<![ " + condition + " [" + text + "]]>");
		   }
		   public void WriteDeclaration(string text) {
			  AppendTo(this._htmlText, "<!" + text + ">");
		   }
		   /// <summary>
		   /// Created by SetRawBody for each HTML parse; while they are null, AppendTo and
		   /// AppendCharTo skip writing.
		   /// </summary>
		   private TextBuffer _plainText;
		   private TextBuffer _htmlText;
		}
}
