using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using Common;

namespace TlsHandshake
{
	internal partial class XmppSession : TransferSession, IRemoteCommands
	{
		public const int ErrorConnectionFailed = 600;
		public const int ErrorAuthenticationFailed = 601;
		public const int ErrorAlreadyConnected = 602;
		public const int BadXmlErrorCode = 603;
		public const int ErrorStreamFailed = 604;
		public const int TlsRequiredErrorCode = 605;
		public const int ErrorInvalidMode = 606;
		public const int ErrorNotSupported = 607;
		public const int ErrorRegistrationFailed = 610;
		public const int ErrorSubscriptionFailed = 611;
		public const int ErrorDeliveryFailed = 612;
		public const int ErrorStreamRejected = 613;

		public const int AuthStageNone = 0;
		public const int AuthStageStarted = 1;
		public const int AuthStageChallenge = 2;
		public const int AuthStageComplete = 3;

		public const int ModeDefault = 0;
		public const int ModeIPv4 = 1;
		public const int ModeIPv6 = 2;
		public const int ModeIPv4First = 3;
		public const int ModeIPv6First = 4;
		
		XmppStreamHandler plainStreamIn;
		XmppStreamHandler plainStreamOut;

		DocumentLoader reader;
		DocumentLoader xmlOut;

		bool isSecure = false;
		bool isCompressed = false;

		const string NamespaceTls = "urn:ietf:params:xml:ns:xmpp-tls";
		const string NamespaceSasl = "urn:ietf:params:xml:ns:xmpp-sasl";
		const string BindNamespace = "urn:ietf:params:xml:ns:xmpp-bind";
		const string NamespaceSession = "urn:ietf:params:xml:ns:xmpp-session";
		const string StreamsNamespace = "http://etherx.jabber.org/streams";
		const string AuthNamespace = "jabber:iq:auth";
		const string RegisterNamespace = "jabber:iq:register";
		const string RosterNamespace = "jabber:iq:roster";
		const string DataFormNamespace = "jabber:x:data";
		const string CompressNamespace = "http://jabber.org/features/compress";
		const string PingNamespace = "urn:xmpp:ping";
		const string DiscoInfoNamespace = "http://jabber.org/protocol/disco#info";
		const string StreamInitNamespace = "http://jabber.org/protocol/si";
		const string IbbNamespace = "http://jabber.org/protocol/ibb";
		const string ReceiptsNamespace = "urn:xmpp:receipts";
		const string DelayNamespace = "urn:xmpp:delay";
		const string StreamCloseTag2 = "</stream:stream>";

		const int StreamVersionLegacy = 0;
		const int StreamVersion1 = 1;
		int streamVersion;

		bool bindSupported = false;
		bool sessionSupported = false;
		bool saslComplete = false;
		bool compressionOffered = false;
		bool hasQueuedMessages = false;
		bool tlsActive = false;
		bool serverNameDerived = false;

		const int StageNone = 0;
		const int StageStream = 1;
		const int StageAuth = 2;
		const int StageBind = 3;
		const int StageReady = 4;

		bool isSessionReady = false;

		/// <summary>
		/// "*" returns the shared AuthMechanismNames array itself. GetAuthMethods tests for that
		/// same reference to report "*", so a copy would be reported as a comma list. The argument
		/// must not be null.
		/// </summary>
		public static string[] ParseAuthMethods(string e)
		{
			if (e.Equals("*"))
			{
				return AuthMechanismNames;
			}

			// Result order follows the input and uses the canonical spelling, so
			// "sasl/plain,SASL/PLAIN" yields two copies. Unknown names are dropped without error.
			string[] o = StringUtil.Split(e, ",", true);
			Common.ObjectList @as = new ObjectList();
			for (int by = 0; by < o.Length; by++)
			{
				string ce = o[by];
				for (int dn = 0; dn < AuthMechanismNames.Length; dn++)
				{
					if (StringUtil.EqualsIgnoreCase(ce, AuthMechanismNames[dn]))
					{
						@as.Add(AuthMechanismNames[dn]);
					}
				}
			}

			return (string[]) @as.ToArray(typeof(string));
		}

		const string SaslDigestMd5 = "SASL/DIGEST-MD5";
		const string SaslCramMd5 = "SASL/CRAM-MD5";
		const string SaslPlain = "SASL/PLAIN";
		const string SaslNtlm = "SASL/NTLM";
		const string SaslGssapi = "SASL/GSSAPI";
		const string SaslFacebookPlatform = "SASL/X-FACEBOOK-PLATFORM";
		const string SaslMessengerOAuth2 = "SASL/X-MESSENGER-OAUTH2";
		const string SaslExternal = "SASL/EXTERNAL";
		const string AuthIqDigest = "AuthIQ/Digest";
		const string AuthIqPlaintext = "AuthIQ/Plaintext";
		const int DefaultPort = 5222;
		const int DefaultSslPort = 5223;

		internal const int StateDisconnected = 0;
		internal const int StateConnecting = 1;
		internal const int StateConnected = 2;
		internal const int StateFailed = 3;
		internal const int StateClosed = 4;

		Common.TextBuilder digestIn;
		Common.TextBuilder digestOut;

		bool setAvailable = true;
		string password = "";
		Jid jid = new Jid("", "", "");
		string domainName = "";
		string serverName = "";
		string proxyHost = "";
		string proxyUser = "";
		string proxyPassword = "";
		string lastError = "";

		// authentication
		int port = 1;
		string resourceName = PresenceStatusTexts[1];
		string[] authMethods = AuthMechanismNames;
		string[] defaultAuthMethods = new string[2] { AuthIqDigest, AuthIqPlaintext };

		Common.ObjectList saslMechanisms = new ObjectList();
		Common.ObjectList compressionMethods = new ObjectList();

		// roster management
		System.Collections.Hashtable entries = new System.Collections.Hashtable();
		Common.ObjectList buddies = new ObjectList();
		Common.TextBuilder vcardData = new TextBuilder();
		string avatarType = "";
		string avatarData = "";
		string proxyDigest = "";
		string nonce = "";
		string clientId = "";
		string serverKey = "";
		int sessionState = 0;
		string streamId = "";
		string lastRequestId = "";
		bool sendInitialPresence = true;
		string registrationUser = "";
		string registrationPassword = "";
		bool requestRosterOnLogin = true;
		bool awaitingReply = false;

		string statusText = "";
		string statusShow = "";

		string lastStanza = "";

		Common.ObjectList pendingRequests = new ObjectList();
		int bufferSize = 4096;
		string lastMessage = "";

		SemaphoreSlim readLock = new(1, 1);
		SemaphoreSlim writeLock = new(1, 1);

		public XmppSession(object owner, object callback)
			: base(owner, callback)
		{
			if (owner is ErrorEventSource)
			{
				errorSink = (ErrorEventSource) owner;
			}

			EncodingHelper.SetInputEncoding("utf-8");
			EncodingHelper.SetOutputEncoding("utf-8");
			plainStreamIn = new XmppStreamHandler(null, callback);
			plainStreamIn.SetRecordNamespaces(false);
			plainStreamOut = new XmppStreamHandler(this, callback);
			plainStreamOut.SetRecordNamespaces(false);
			reader = new DocumentLoader(null, callback);
			reader.SetRecordNamespaces(false);
			xmlOut = new DocumentLoader(this, callback);
			xmlOut.SetRecordNamespaces(false);

			// Initialize needs the four parsers above, because ResetState resets them. A
			// MailException raised inside it does not abort construction.
			try
			{
				Initialize();
			}
			catch (MailException)
			{

			}
		}

		ErrorEventSource errorSink;

		public override void SetOwner(object e)
		{
			if (e is ErrorEventSource)
			{
				errorSink = (ErrorEventSource) e;
			}

			base.SetOwner(e);
		}

		public override void OnGuiAvailable(bool e)
		{
			// The parsers are released before the base handler runs. Each is checked for null
			// first.
			if (plainStreamIn != null)
			{
				plainStreamIn.Dispose();
			}

			if (plainStreamOut != null)
			{
				plainStreamOut.Dispose();
			}

			if (reader != null)
			{
				reader.Dispose();
			}

			if (xmlOut != null)
			{
				xmlOut.Dispose();
			}

			base.OnGuiAvailable(e);
		}

	#region XMPP Functions

		public NameValuePair2 GetEntry(string e, bool o)
		{
			NameValuePair2 @as = (NameValuePair2)NetworkHelpers.SyncGet(entries, e);
			// Only when o is true is a missing name created with an empty value and stored.
			// Otherwise null is returned.
			if (@as == null & o)
			{
				@as = new NameValuePair2(e, "");
				NetworkHelpers.SyncSet(entries, e, @as);
			}

			return @as;
		}

		public System.Collections.Hashtable GetEntries() {
		    return entries;
		}

		public string GetPassword()
		{
			return password;
		}

		public void SetPassword(string e)
		{
			password = e;
		}

		public string GetJid()
		{
			string e = jid.Node;
			string o = "";
			// The domain part comes from the proxy host first, then the domain name if it differs
			// from the server name, then the server name if it differs from the host. If none
			// applies, the bare node is returned.
			if (proxyHost.Length > 0)
				o = proxyHost;
			else if (!StringUtil.EqualsIgnoreCase(domainName, GetServerName2()))
				o = domainName;
			else if (!StringUtil.EqualsIgnoreCase(serverName, GetServerHost()))
				o = serverName;

			if (o.Length > 0)
				e = e + "@" + o;
			return e;
		}

		public string GetUserName()
		{
			return jid.Node;
		}

		public void SetUserName(string e)
		{
			// The whole JID is rebuilt from its current parts, and changing it while connected
			// raises error 602.
			if (IsConnected3())
			{
				throw new MailException(ErrorAlreadyConnected, "Cannot change User while connected.");
			}
			SetJid(e, GetProxyHost2(), GetResource());
		}

		public string GetDomainName()
		{
			// An explicit domain name overrides the domain parsed into the JID.
			if (domainName.Length > 0)
				return domainName;
			return jid.Domain;
		}

		public void SetDomainName(string e)
		{
			// Null is stored as empty text, so the Length checks in GetJid and GetDomainName never
			// see null.
			domainName = e != null ? e : "";
		}
		
		public string GetServerName2()
		{
			// When no server name is set, the remote host is used.
			if (serverName.Length > 0)
				return serverName;
			return GetServerHost();
		}

		public void SetServerName3(string e)
		{
			serverName = e != null ? e : "";
			serverNameDerived = false;
		}

		public string GetProxyHost2()
		{
			return proxyHost;
		}

		public void SetProxyHost2(string e)
		{
			proxyHost = e != null ? e : "";
		}

		public string GetProxyUser()
		{
			return proxyUser;
		}

		public void SetProxyUser(string e)
		{
			proxyUser = e;
		}

		public string GetResource()
		{
			return jid.Resource;
		}

		public void SetResource(string e)
		{
			if (IsConnected3())
			{
				throw new MailException(ErrorAlreadyConnected, "Cannot change Resource while connected.");
			}
			SetJid(GetUserName(), GetDomainName(), e);
		}

		public Jid CreateJid(string e)
		{
			return new Jid(e, GetDomainName());
		}

		public string GetJidDomain()
		{
			return jid.FullJid;
		}

		public void SetJid(string e, string o, string @as)
		{
			jid.Reset();
			jid.Parse(e, o, @as);
		}

		public int GetPortValue()
		{
			return port;
		}

		public bool IsSessionReady()
		{
			return isSessionReady;
		}

		public string GetResourceName()
		{
			return resourceName;
		}

		public string GetAuthMethods()
		{
			// The reference comparison is intended, matching the shared array returned by
			// ParseAuthMethods for "*".
			if (authMethods == AuthMechanismNames)
				return "*";
			return StringUtil.Join(authMethods, ",");
		}

		public void SetAuthMethods(string e)
		{
			authMethods = ParseAuthMethods(e);
			// An empty result is rejected with error 202, while SetDefaultAuthMethods accepts an
			// empty list.
			if (authMethods.Length == 0)
			{
				string o = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new MailException(202, o);
			}
		}

		public string GetDefaultAuthMethods()
		{
			return StringUtil.Join(defaultAuthMethods, ",");
		}

		public void SetDefaultAuthMethods(string e)
		{
			defaultAuthMethods = ParseAuthMethods(e);
		}

		public string GetServerHost()
		{
			return GetRemoteHost();
		}

		public void SetServerAndProxy(string e)
		{
			SetRemoteHost(e);
			// A server name filled in here is marked as derived, so moving to any other host
			// clears it again. A name set directly through SetServerName3 clears the flag and
			// survives later host changes.
			if (StringUtil.EqualsIgnoreCase(e, "talk.google.com") || StringUtil.EqualsIgnoreCase(e, "talkx.l.google.com"))
			{
				SetServerName3("gmail.com");
				serverNameDerived = true;
			}
			else
			{
				if (serverNameDerived)
				{
					SetServerName3("");
					serverNameDerived = false;
				}
			}
		}

		public int GetServerPort()
		{
			return GetRemotePort();
		}

		public void SetPortValue(int e)
		{
			SetRemotePort(e);
		}
		
		public string GetVCardData()
		{
			return vcardData.ToText();
		}
		
		public void SetVCardData(string e)
		{
			lock (syncRoot)
			{
				vcardData.SetLength(0);
				// Null is stored as empty text.
				vcardData.AppendString(e == null ? "" : e);
			}
		}

		public string GetAvatarType()
		{
			return avatarType;
		}

		public void SetAvatarType(string e)
		{
			lock (syncRoot)
			{
				avatarType = e;
			}
		}

		public string GetAvatarData()
		{
			return avatarData;
		}

		public void SetAvatarData(string e)
		{
			lock (syncRoot)
			{
				avatarData = e;
			}
		}

		public int GetSessionState()
		{
			return sessionState;
		}

		public void SetSessionState(int e)
		{
			lock (syncRoot)
			{
				sessionState = e;
			}
		}

		public string GetProxyDigest()
		{
			return proxyDigest;
		}

		public void SetProxyDigest(string e)
		{
			proxyDigest = e;
		}

		public string GetNonce()
		{
			return nonce;
		}

		public void SetNonce(string e)
		{
			if (parseNonce)
			{
				// Fresh builders are installed before the write, so what they hold afterwards
				// comes from this value only. The nonce and proxy digest are then read back from
				// them.
				digestOut = new Common.TextBuilder();
				digestIn = new Common.TextBuilder();
				xmlOut.WriteRaw(e);
				nonce = digestOut.ToText();
				proxyDigest = digestIn.ToText();
			}
			else
			{
				nonce = e;
			}
		}

		public string GetClientId()
		{
			return clientId;
		}

		public string GetServerKey()
		{
			return serverKey;
		}

		public override string GetRemotePath()
		{
			return statusText;
		}

		public override void SetRemotePath(string e)
		{
			statusText = e;
		}

		public string GetStatusShow()
		{
			return statusShow;
		}

		public void SetStatusShow(string e)
		{
			statusShow = e;
		}

		public RosterItem GetBuddy(int e)
		{
			EnsureBuddy(e);
			return (RosterItem) buddies[e];
		}

		private void SetBuddy(int e, RosterItem o)
		{
			EnsureBuddy(e);
			buddies.SetAt(o, e);
		}

		private void EnsureBuddy(int e)
		{
			// Indexes run from 0 to Count - 1. Anything outside that raises error 202 instead of
			// growing the list.
			if (e < 0 || e >= buddies.Count)
			{
				throw new MailException(202, "Invalid XMPPBuddyIndex.");
			}
			// Empty slots are filled on first access, so GetBuddy never returns null.
			if (buddies[e] == null)
			{
				buddies.SetAt(new RosterItem(this), e);
			}
		}

		public Common.ObjectList GetBuddies()
		{
			return buddies;
		}

		public int GetBuddyCount()
		{
			return buddies.Count;
		}

		public int GetPortNumber()
		{
			return GetPortValue();
		}

	#endregion
	#region Private Functions

		private void Initialize()
		{
			// The resource is set before anything connects, because SetResource refuses while
			// connected.
			SetResource("BribeNex XMPP Agent");
			SetBlocking(true);
			SetTimeout8(20);
			defaultMode = 2;
			SetServerAndProxy("");
			SetIpVersion(ModeIPv4First);
			SetPortValue(DefaultPort);
			// ResetState runs last so the session starts from a clean negotiation state.
			ResetState();
		}

		const char TagStream = (char)1;
		const char TagIq = (char)2;
		const char TagMessage = (char)3;
		const char TagPresence = (char)4;
		const char TagStreamEnd = (char)5;

		bool parseNonce = false;
		bool preserveWhitespace = false;

		private void ResetState()
		{
			plainStreamOut.ResetParser();
			// The stream handlers only stream. The reader alone builds a DOM and collects text,
			// because the roster parser reads node names and inner text from it.
			plainStreamOut.SetBuildDom(false);
			plainStreamOut.SetDomWasBuilt(true);
			plainStreamIn.ResetParser();
			plainStreamIn.SetBuildDom(false);
			plainStreamIn.SetDomWasBuilt(true);
			reader.ResetParser();
			reader.SetCollectText(true);
			reader.SetBuildDom(true);
			lastError = "";
			// Negotiated flags, counters and the offered mechanism lists are cleared, so a
			// reconnect negotiates from scratch.
			streamVersion = 0;
			bindSupported = false;
			sessionSupported = false;
			tlsActive = false;
			saslComplete = false;
			featuresReceived = false;
			authCounter = 0;
			lastRequestId = "";
			ResponseText = "";
			awaitingReply = false;
			isSecure = false;
			isCompressed = false;
			saslMechanisms.SetSize(0);
			compressionMethods.SetSize(0);
		}

		int authCounter = AuthStageNone;

		int iqCounter;

		int retryCount;

		bool restartPending;

		bool closePending;


		string[] expectedNamespaces;
		DeflateCodec tlsState;
		Common.StreamAdapter inputStats;
		Common.StreamAdapter credentials;


		bool featuresReceived = false;
		string[] expectedNames = null;

		private void ParseRosterResponse()
		{
			string e = "";
			// Entries are cleared before parsing, so a reply that fails midway leaves only the
			// entries read so far.
			entries.Clear();
			try
			{
				reader.ValidateXPath("/iq/query");
				int count = reader.GetElements().Count;
				// XPath child indexes are 1-based, so a query with three children is read as [1],
				// [2] and [3].
				for (int n = 1; n <= count; n++)
				{
					reader.ValidateXPath("/iq/query/[" + n.ToString() + "]");
					e = reader.GetNodeValue();
					// Instruction text and the data-form block are not fields. A repeated element
					// name overwrites the earlier entry.
					if (!StringUtil.EqualsIgnoreCase(e, "instructions") && !MatchElement("x", DataFormNamespace))
					{
						NetworkHelpers.SyncSet(entries, e, new NameValuePair2(e, reader.GetNodeInnerText()));
					}
				}
			}
			catch (MailException e2)
			{
				string @as = "XML data is invalid: " + MailException.GetMessage(e2);
				throw new MailException(BadXmlErrorCode, @as);
			}
		}

		public void AddEntry(string e, string o)
		{
			NetworkHelpers.SyncSet(entries, e, new NameValuePair2(e, o));
		}

		private RosterItem FindBuddy(Jid e)
		{
			// GetBuddy fills empty slots as the scan passes them. The first equal entry wins, and
			// null means no match.
			for (int o = 0; o < GetBuddyCount(); o++)
			{
				if (GetBuddy(o).Equals((object) e))
				{
					return GetBuddy(o);
				}
			}
			return null;
		}
	}

	#endregion
}
