/*
 * Drives an SMTP session and also defines an SSH server connection record, a typed SSH key list
 * and an event-args class carrying an error code and description. SmtpComponent keeps its settings
 * in fields until Connect, which builds a fresh TElSMTPClient through ConfigureClient, opens it
 * and logs in when a user name is set. The client's send and receive callbacks feed a small state
 * machine that reports commands, replies and message data to the owner's listener. The Send
 * methods need a prior Connect, which EnsureConnected checks by testing the client reference
 * against null, and Disconnect frees the client so a new Connect can run.
 */
using CadesSigning;



namespace nsoftware.SecureBlackbox {
/// <summary>
/// Completion arguments whose two values are written through internal fields and exposed read-only.
/// </summary>
public class SmtpclientAsyncCompletedEventArgs : System.EventArgs {

		internal int _ErrorCode;
		/// <summary>
		/// Error information (if any).
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		/// <summary>
		/// Additional information about the error (if any).
		/// </summary>
		public string Description {
			get { return _Description; }
		}

		public SmtpclientAsyncCompletedEventArgs() { }
	}

}
namespace CadesSigning {
using System.Collections;

/// <summary>
/// Connection record whose own fields hold address, port and session id, while everything
/// negotiated lives in an SshSettings instance created by each constructor.
/// </summary>
public class SshServerConnection : SettingsItem {
		protected internal string Address;
		protected internal int Port;
		protected internal long SessionId;
		protected internal SshSettings Settings;
		
		/// <summary>
		/// Rejects any source that is not an SshServerConnection before copying. Settings are
		/// copied into this object's own SshSettings instead of sharing the source's instance.
		/// </summary>
		public override void CopyFrom(SettingsItem source) {
  		if (!((object)source is SshServerConnection)) {
			ErrorUtils.ThrowInvalidCast();
		}
		SessionId = ((object)source as SshServerConnection).SessionId;
		Address = ((object)source as SshServerConnection).Address;
		Port = ((object)source as SshServerConnection).Port;
		// Needs a non-null Settings on both sides; both constructors guarantee this until
		// ReleaseSettings runs.
		Settings.CopyFrom((SettingsItem)((object)source as SshServerConnection).Settings);
	}
		
		public override SettingsItem CreateEmpty() {
			SettingsItem item = new SshServerConnection();
			return item;
		}
		
		public string GetAddress() {
			string result = Address;
			return result;
		}
		
		public long GetSessionId() {
			long result = SessionId;
			return result;
		}
		
		public int GetPort() {
			int result = Port;
			return result;
		}
		
		/// <summary>
		/// This getter and the ones below return fields of the shared Settings object, so they
		/// reflect the latest CopyFrom or ImportFromInternalInfo.
		/// </summary>
		public string GetServerName() {
			string result = Settings.ServerName;
			return result;
		}

		public string GetBanner() {
			string result = Settings.Banner;
			return result;
		}

		public int GetWindowSize() {
			int result = Settings.WindowSize;
			return result;
		}

		public int GetPacketSize() {
			int result = Settings.PacketSize;
			return result;
		}

		public string GetHostName() {
			string result = Settings.HostName;
			return result;
		}

		public string GetUserLogin() {
			string result = Settings.UserLogin;
			return result;
		}

		public string GetServerKey() {
			string result = Settings.ServerKey;
			return result;
		}

		public string GetVersionString() {
			string result = Settings.VersionString;
			return result;
		}

		public string GetProtocolName() {
			string result = Settings.ProtocolName;
			return result;
		}

		public int GetChannelCount() {
			int result = Settings.ChannelCount;
			return result;
		}

		public string GetSessionTag() {
			string result = Settings.SessionTag;
			return result;
		}

		public int GetRetryCount() {
			int result = Settings.RetryCount;
			return result;
		}

		public string GetLocale() {
			string result = Settings.Locale;
			return result;
		}

		public int GetTimeout() {
			int result = Settings.Timeout;
			return result;
		}

		public string GetHostCipher() {
			string result = Settings.HostCipher;
			return result;
		}

		public string GetMacName() {
			string result = Settings.MacName;
			return result;
		}


		public int GetKeyExchangeLimit() {
			int result = Settings.KeyExchangeLimit;
			return result;
		}


		public string GetSignature() {
			string result = Settings.Signature;
			return result;
		}

		public long GetBytesInLimit() {
			long result = Settings.BytesInLimit;
			return result;
		}

		public long GetBytesOutLimit() {
			long result = Settings.BytesOutLimit;
			return result;
		}

		public string GetCloseState() {
			string result = Settings.CloseState;
			return result;
		}

		public string GetReason() {
			string result = Settings.Reason;
			return result;
		}

		/// <summary>
		/// Turns numeric algorithm indices from the internal connection info into names by indexing
		/// the SSH2 string tables. Each index is range-checked first, so a negative or too-large
		/// index yields an empty string instead of an out-of-range exception. For example, an
		/// EncryptionAlgorithmSC of -1 leaves CipherServerToClient empty.
		/// </summary>
		public void ImportFromInternalInfo(SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo Info) {
		Address = Info.Address;
		Port = Info.Port;
		if ((Info.EncryptionAlgorithmSC >= 0) && (Info.EncryptionAlgorithmSC <= 36)) {
			Settings.CipherServerToClient = SBSSHConstants.__Global.SSH2CipherStrings[Info.EncryptionAlgorithmSC];
		} else {
			Settings.CipherServerToClient = "";
		}
		if ((Info.EncryptionAlgorithmCS >= 0) && (Info.EncryptionAlgorithmCS <= 36)) {
			Settings.CipherClientToServer = SBSSHConstants.__Global.SSH2CipherStrings[Info.EncryptionAlgorithmCS];
		} else {
			Settings.CipherClientToServer = "";
		}
		Settings.KeyBitsServerToClient = Info.EncryptionKeyBitsSC;
		Settings.KeyBitsClientToServer = Info.EncryptionKeyBitsCS;
		if ((Info.MacAlgorithmSC >= 0) && (Info.MacAlgorithmSC <= 36)) {
			Settings.MacServerToClient = SBSSHConstants.__Global.SSH2MacStrings[Info.MacAlgorithmSC];
		} else {
			Settings.MacServerToClient = "";
		}
		if ((Info.MacAlgorithmCS >= 0) && (Info.MacAlgorithmCS <= 20)) {
			Settings.MacClientToServer = SBSSHConstants.__Global.SSH2MacStrings[Info.MacAlgorithmCS];
		} else {
			Settings.MacClientToServer = "";
		}
		if ((Info.KexAlgorithm >= 0) && (Info.KexAlgorithm <= 28)) {
			Settings.KexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[Info.KexAlgorithm];
		} else {
			Settings.KexAlgorithm = "";
		}
		Settings.KexBits = Info.KexBits;
		if ((Info.PublicKeyAlgorithm >= 0) && (Info.PublicKeyAlgorithm <= 40)) {
			Settings.PublicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[Info.PublicKeyAlgorithm];
		} else {
			Settings.PublicKeyAlgorithm = "";
		}
		if ((Info.CompressionAlgorithmSC >= 0) && (Info.CompressionAlgorithmSC <= 2)) {
			Settings.CompressionServerToClient = SBSSHConstants.__Global.SSH2CompStrings[Info.CompressionAlgorithmSC];
		} else {
			Settings.CompressionServerToClient = "";
		}
		if ((Info.CompressionAlgorithmCS >= 0) && (Info.CompressionAlgorithmCS <= 2)) {
			Settings.CompressionClientToServer = SBSSHConstants.__Global.SSH2CompStrings[Info.CompressionAlgorithmCS];
		} else {
			Settings.CompressionClientToServer = "";
		}
		// Version, traffic counters, key-exchange lines and close reason are copied as they are,
		// without lookup.
		Settings.Version = Info.Version;
		Settings.ClientSoftwareName = Info.ClientSoftwareName;
		Settings.TotalBytesSent = Info.TotalBytesSent;
		Settings.TotalBytesReceived = Info.TotalBytesReceived;
		Settings.KexLines = Info.KexLines;
		Settings.CloseReason = Info.CloseReason;
	}
		public SshServerConnection() {
			Settings = new SshSettings();
		}
		
		/// <summary>
		/// Sets only the identity fields; the Settings stay at their defaults until an import or
		/// copy fills them.
		/// </summary>
		public SshServerConnection(long sessionId,System.String address,int port) {
			Settings = new SshSettings();
			SessionId = sessionId;
			Address = address;
			Port = port;
		}
		
		/// <summary>
		/// Frees Settings through a boxed reference and writes back whatever FreeObject leaves in
		/// it, then lets the base release its own state.
		/// </summary>
		public override void ReleaseSettings() {
  	object settings = Settings;
		ErrorUtils.FreeObject(ref settings);
		Settings = (SshSettings)settings;
		base.ReleaseSettings();
	}
}
}
namespace CadesSigning {
using System.Collections;

/// <summary>
/// Key list whose element type is SshKey. The two factory overrides return the list and item types
/// matching this class.
/// </summary>
[AttributeNames("SSHKeyList","SSHKey")]
public class SshKeyList : KeyListBase, System.Collections.IList {
		
		public override KeyListBase CreateList() {
  		KeyListBase list = new SshKeyList();
  		return list;
	}
		
		public override SettingsItem CreateItem() {
  		SettingsItem item = new SshKey();
  		return item;
	}
		
		/// <summary>
		/// Casts the base item to SshKey, so an item of another type raises InvalidCastException.
		/// </summary>
		public SshKey GetKey(int index) {
		SshKeyList list = this;
		SshKey key = (SshKey)list.GetItem(index);
		return key;
	}
		
		public SshKeyList() : base() {}
		
		public override void ReleaseResources() {
  	base.ReleaseResources();
	}
		
		/// <summary>
		/// Only another SshKeyList is accepted; the base then performs the actual copy.
		/// </summary>
		public override void AssignFrom(KeyListBase source) {
  		if (!((object)source is SshKeyList)) {
			ErrorUtils.ThrowInvalidCast();
		}
		base.AssignFrom(source);
	}
	
	
		/// <summary>
		/// IndexerName makes the indexer appear as Keys rather than Item to other .NET languages;
		/// it is read-only and delegates to GetKey.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public SshKey this[int index] {
			get {
				SshKeyList list = this;
				return list.GetKey(index);
			}
		}
	
}
}
namespace CadesSigning {
/// <summary>
///  SMTPClient class
/// </summary>
public class SmtpComponent : ComponentBase {
	/// <summary>
	/// Listener for every forwarded event. It is set only when the owner passed to the constructor
	/// implements this interface, so each handler checks it for null.
	/// </summary>
	protected internal IFtpClientEvents Events;
protected internal string DomainName;
/// <summary>
/// LastCommand, InDataMode and ReplyPending together track where the SMTP exchange stands, so that
/// outgoing bytes are reported either as a command or as message data.
/// </summary>
protected internal string LastCommand;
protected internal bool InDataMode;
protected internal bool ReplyPending;
protected internal MailMessageData CurrentMessage;
protected internal string PasswordValue;
protected internal SmtpExtensionInfo StatusTracker;
protected internal string UserNameValue;
protected internal string AuthMethods;
/// <summary>
/// Settings that are copied onto the client in ConfigureClient and can also be read and written by
/// name through GetSetting and SetSetting.
/// </summary>
protected internal int BinaryChunkSize;
protected internal bool BinaryMode;
/// <summary>
/// Bit flags: 1 is SUCCESS, 2 is FAILURE and 4 is DELAY, as produced by ParseDsnOptions.
/// DsnReturnInfo holds 1 for FULL or 2 for HEADERS.
/// </summary>
protected internal short DsnOptions;
protected internal short DsnReturnInfo;
protected internal bool ForceLogin;
protected internal bool RemoveBcc;
protected internal int SendBufferSize;
protected internal string TempPath;
/// <summary>
/// Null while disconnected; Connect, EnsureConnected and the setters all decide what to do from
/// this reference.
/// </summary>
protected internal SBSMTPClient.TElSMTPClient FClient;
	/// <summary>
	/// For proxy type 3 only, the web tunnel's response headers and body are copied into ProxyInfo
	/// before the general connection details are taken from the client.
	/// </summary>
	protected internal void CopyClientInfo() {
		if (ProxyInfo.ProxyType == 3) {
			ProxyInfo.WebTunnelResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
			ProxyInfo.WebTunnelResponseBody = FClient.WebTunnelResponseBody;
		}
		ClientInfoHelper.TakeInfo(FClient, ConnectionInfo);
	}

/// <summary>
/// Converts the order of AuthMethods into priorities, with earlier entries ranked higher: each
/// entry gets count minus its position. With "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5", count is 4, so
/// LOGIN gets 4, PLAIN gets 3, DIGEST-MD5 gets 2 and CRAM-MD5 gets 1. The overall SASL priority
/// takes the value of the first SASL entry, which is 2 here.
/// </summary>
protected internal void ApplyAuthPriorities() {
		if (FClient == null) {
			return;
		}
		// Every priority is zeroed and the SASL list is cleared first, so a method missing from
		// AuthMethods stays disabled.
		FClient.AuthPlainPriority = 0;
		FClient.AuthLoginPriority = 0;
		FClient.AuthSASLPriority = 0;
		FClient.ClearSASLMechanisms();
		System.String[] methods = SBStrUtils.__Global.StringSplit(AuthMethods, ',');
		int count = (((System.Array)(methods)).Length);
		int i, last;
		System.String method;
		last = count - 1;
		i = 0;
		// Counting loop in which last is raised by one so the do-while stops after exactly count
		// passes; an empty list skips it.
		if (i <= last) {
			last++;
			do {
				method = methods[i];
				if (SBStrUtils.__Global.StringEquals(method, "PLAIN")) {
					FClient.AuthPlainPriority = count - i;
				} else if (SBStrUtils.__Global.StringEquals(method, "LOGIN")) {
					FClient.AuthLoginPriority = count - i;
				} else {
					// Only the first SASL entry sets the overall SASL priority; later ones only
					// enable their mechanism and set its own rank.
					if (FClient.AuthSASLPriority == 0) {
						FClient.AuthSASLPriority = count - i;
					}
					FClient[method] = true;
					FClient.set_SASLMechanismPriorities(method, count - i);
				}
				i = i + 1;
			} while (!(i == last));
		}
	}

/// <summary>
/// Builds a new client for each connection and resets command tracking. Event handlers and stored
/// settings are attached before any TLS mode is chosen.
/// </summary>
protected internal void ConfigureClient(System.String address,int port) {
		SmtpComponent self = this;
		LastCommand = ErrorUtils.EmptyString();
		InDataMode = false;
		ReplyPending = false;
		FClient = new SBSMTPClient.TElSMTPClient();
		self.SetupTLSClientEvents((SBSimpleSSL.TElCustomSimpleSSLClient)FClient);
		FClient.OnError += new SBUtils.TSBErrorEvent(OnError);
		FClient.OnProgress += new SBTypes.TSBProgressEvent(OnProgress);
		FClient.OnReceived += new SBUtils.TSBReceivedTextDataEvent(OnReceived);
		FClient.OnSent += new SBUtils.TSBSentTextDataEvent(OnSent);
		((SBSimpleSSL.TElSimpleSSLClient)FClient).Address = address;
		FClient.AllowBinaryMode = BinaryMode;
		FClient.BinaryChunkSize = BinaryChunkSize;
		FClient.Domain = DomainName;
		FClient.DSNOptions = DsnOptions;
		FClient.DSNReturnType = DsnReturnInfo;
		((SBSimpleSSL.TElSimpleSSLClient)FClient).Port = port;
		FClient.RemoveBCC = RemoveBcc;
		FClient.SendBufferSize = SendBufferSize;
		self.ApplyTLSClientSettings((SBSimpleSSL.TElCustomSimpleSSLClient)FClient);
		// Runs after ApplyTLSClientSettings, so UseSSL and SSLMode are set last here. Mode 0
		// chooses by port: 465 gives implicit TLS, 587 gives explicit TLS and any other port gives
		// none. Mode 1 turns TLS off, mode 2 forces explicit TLS and mode 3 forces implicit TLS.
		switch (ConnectionModes.TlsMode) {
			case 0:
				if (port == 465) {
					FClient.UseSSL = true;
					FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
				} else if (port == 587) {
					FClient.UseSSL = true;
					FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
				} else {
					FClient.UseSSL = false;
				}
			break;
			case 1:
				FClient.UseSSL = false;
			break;
			case 2:
				FClient.UseSSL = true;
				FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
			break;
			case 3:
				FClient.UseSSL = true;
				FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
			break;
		}

		// Authentication priorities and socket settings are applied last, once the client object
		// exists.
		self.ApplyAuthPriorities();
		self.ApplySocketSettings();
	}

protected internal void EnsureConnected() {
		if (FClient == null) {
			ErrorUtils.RaiseError(1048579, "The client is not connected");
		}
	}

/// <summary>
/// These overrides relay TLS callbacks unchanged to the listener. The bool arrays act as boxes, so
/// the listener can set accept or abort.
/// </summary>
protected internal override void OnExternalSign(System.String operationId,System.String hashAlgorithm,System.String pars,System.String data,System.String[] signedData) {
		if (Events != null) {
			Events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	}

protected internal override void OnTlsCertValidate(System.String serverHost,System.String serverIP,bool[] accept) {
		if (Events != null) {
			Events.FireTLSCertValidate(serverHost, serverIP, accept);
		}
	}

protected internal override void OnTlsCertNeeded(System.String host,System.String caNames) {
		if (Events != null) {
			Events.FireTLSCertNeeded(host, caNames);
		}
	}

protected internal override void OnTlsPsk(System.String host,System.String hint) {
		if (Events != null) {
			Events.FireTLSPSK(host, hint);
		}
	}

protected internal override void OnTlsHandshake(System.String host,bool[] abort) {
		if (Events != null) {
			Events.FireTLSHandshake(host, abort);
		}
	}

protected internal override void OnTlsEstablished(System.String host,System.String version,System.String ciphersuite,byte[] connectionId,bool[] abort) {
		if (Events != null) {
			Events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}
	}

protected internal override void OnTlsShutdown(System.String host) {
		if (Events != null) {
			Events.FireTLSShutdown(host);
		}
	}

protected internal override void OnCertificateStatus(System.String host,System.String status) {
		if (Events != null) {
			// The host and status are packed into one notification value separated by a semicolon,
			// for example "mail.example;good".
			Events.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}
	}

/// <summary>
/// Serves the ConnectionInfo byte-count query and gives 0 when no client exists; the next method
/// does the same for received bytes.
/// </summary>
protected internal long GetTotalBytesSent(System.Object sender) {
		long total;
		if (FClient == null) {
			total = 0L;
		} else {
			total = FClient.TotalBytesSent;
		}
		return total;
	}

protected internal long GetTotalBytesReceived(System.Object sender) {
		long total;
		if (FClient == null) {
			total = 0L;
		} else {
			total = FClient.TotalBytesReceived;
		}
		return total;
	}

protected internal void OnProgress(System.Object sender,long current,long total,ref bool cancel) {
		if (Events == null) {
			return;
		} 
		// The ref flag is boxed into an array so the listener can request cancellation; the
		// possibly changed value is then written back for the client.
		bool[] cancelBox = ErrorUtils.ToBoolArray(cancel);
		Events.FireProgress(current, total, cancelBox);
		cancel = ErrorUtils.FromBoolArray(cancelBox);
	}

/// <summary>
/// Only the error code is passed on, with an empty description; the fatal and remote flags are
/// dropped.
/// </summary>
protected internal void OnError(System.Object sender,int errorCode,bool fatal,bool remote) {
		if (Events != null) {
			Events.FireError(errorCode, "");
		}
	}

/// <summary>
/// Reports each server reply against the last command, with the trailing CRLF stripped. State
/// changes happen only when a listener is present, because of the early return.
/// </summary>
protected internal void OnReceived(System.Object sender,byte[] data) {
		if (Events == null) {
			return;
		} 
		// A second reply while in data mode ends the data phase. After DATA, the 354 reply only
		// sets ReplyPending, and the message body is then reported as data. The final reply after
		// the body finds ReplyPending already set and clears InDataMode.
		if (InDataMode && ReplyPending) {
			InDataMode = false;
		}
		ReplyPending = true;
		System.String reply = SBUtils.__Global.StringOfBytes(data);
		if (SBStrUtils.__Global.StringEndsWith(reply, "\r\n")) {
			reply = SBStrUtils.__Global.StringSubstring(reply, ErrorUtils.StringStartIndex(), SBStrUtils.__Global.StringLength(reply) - 2);
		}
		Events.FireCommandReply(LastCommand, reply);
	}

/// <summary>
/// In data mode, sent bytes are reported as data under the DATA or BDAT command. Otherwise the
/// bytes become the new LastCommand and are reported as a command.
/// </summary>
protected internal void OnSent(System.Object sender,byte[] data) {
		if (Events == null) {
			return;
		} 
		if (InDataMode) {
			Events.FireCommandData(LastCommand, SBUtils.__Global.StringOfBytes(data));
		} else {
			LastCommand = SBUtils.__Global.StringOfBytes(data);
			if (SBStrUtils.__Global.StringEndsWith(LastCommand, "\r\n")) {
				SmtpComponent self = this;
				self.LastCommand = SBStrUtils.__Global.StringSubstring(self.LastCommand, ErrorUtils.StringStartIndex(), SBStrUtils.__Global.StringLength(self.LastCommand) - 2);
			}
			Events.FireCommand(LastCommand);
			// A new command is waiting for its reply, which OnReceived uses to detect the end of
			// the data phase.
			ReplyPending = false;
			if (SBStrUtils.__Global.StringEquals(LastCommand, "DATA") || SBStrUtils.__Global.StringStartsWith(LastCommand, "BDAT ")) {
				InDataMode = true;
			}
		}
	}

/// <summary>
/// Validates and upper-cases a comma-separated method list. Each non-empty trimmed entry other than
/// PLAIN or LOGIN is tested by creating a SASL client for it and freeing it at once. For example, "
/// login , cram-md5 ,, " becomes "LOGIN,CRAM-MD5". An input that is blank or has only empty entries
/// raises.
/// </summary>
protected internal System.String NormalizeAuthMethods(System.String text) {
		text = SBStrUtils.__Global.StringTrim(text);
		if (ErrorUtils.IsEmpty(text)) {
			ErrorUtils.RaiseError(1048577, "No authentication method(s) specified");
		}
		System.String[] parts = SBStrUtils.__Global.StringSplit(text, ',', true);
		int count = parts != null ? parts.Length : 0;
		int i, last;
		SBSASL.TElSASLClient saslClient;
		System.String result = ErrorUtils.EmptyString();
		last = count - 1;
		i = 0;
		if (i <= last) {
			last++;
			do {
				text = SBStrUtils.__Global.StringTrim(parts[i]);
				if (ErrorUtils.IsEmpty(text)) {
				} else {
					if ((!SBStrUtils.__Global.StringEqualsIgnoreCase(text, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(text, "LOGIN"))) {
						saslClient = SBSASL.__Global.CreateSASLClient(text);
						// A null client means the mechanism name is unknown, so the whole setting
						// is rejected.
						if (saslClient == null) {
							ErrorUtils.RaiseErrorFmt(1048577, "The following authentication method is not supported: {0}", new System.Object[]{text});
						}
						object clientObject = saslClient;
						ErrorUtils.FreeObject(ref clientObject);
						saslClient = (SBSASL.TElSASLClient)clientObject;
					}
					if (ErrorUtils.IsEmpty(result)) {
						result = SBStrUtils.__Global.StringToUpper(text);
					} else {
						result = result + "," + SBStrUtils.__Global.StringToUpper(text);
					}
				}
				i = i + 1;
			} while (!(i == last));
		}
		if (ErrorUtils.IsEmpty(result)) {
			ErrorUtils.RaiseError(1048577, "No authentication method(s) specified");
		}
		return result;
	}
	
	/// <summary>
	/// Parses a list such as "success, delay" into flags 1|4 = 5. Matching ignores case, an empty
	/// or blank text gives 0, and any unknown entry raises.
	/// </summary>
	protected internal short ParseDsnOptions(System.String text) {
		System.String value;
		System.String[] parts;
		int count, i, last;
		short flags = (short)0;
		value = ErrorUtils.Trim(text);
		if (ErrorUtils.IsEmpty(value)) {
			return flags;
		}
		parts = SBStrUtils.__Global.StringSplit(value, ',', true);
		count = parts != null ? parts.Length : 0;
		last = count - 1;
		i = 0;
		if (i <= last) {
			last++;
			do {
				value = ErrorUtils.Trim(parts[i]);
				if (ErrorUtils.SameText(value, "SUCCESS")) {
					flags |= 1;
				} else if (ErrorUtils.SameText(value, "FAILURE")) {
					flags |= 2;
				} else if (ErrorUtils.SameText(value, "DELAY")) {
					flags |= 4;
				} else {
					ErrorUtils.RaiseErrorFmt(1048577, "Unsupported DSN options value: {0}", new System.Object[]{value});
				}
				i = i + 1;
			} while (!(i == last));
		}
		return flags;
	}

/// <summary>
/// Accepts only "headers" (2) or "full" (1), ignoring case; anything else raises, including an
/// empty value.
/// </summary>
protected internal short ParseDsnReturnInfo(System.String text) {
		System.String value = ErrorUtils.Trim(text);
		short result = 0;
		if (ErrorUtils.SameText(value, "headers")) {
			result = ((short)(2));
		} else if (ErrorUtils.SameText(value, "full")) {
			result = ((short)(1));
		} else {
			ErrorUtils.RaiseErrorFmt(1048577, "Unsupported value for DSN return info: {0}", new System.Object[]{value});
		}
		return result;
	}
	
	/// <summary>
	/// Builds the text from the set bits and then removes the trailing comma. Flags 5 give
	/// "SUCCESS,DELAY,", which ends as "SUCCESS,DELAY". Zero returns early so the removal never
	/// runs on an empty string.
	/// </summary>
	protected internal System.String FormatDsnOptions(short flags) {
		System.String result = ErrorUtils.EmptyString();
		if (flags == 0) {
			return result;
		}
		if ((1 & flags) > 0) {
			result = result + "SUCCESS" + ",";
		}
		if ((2 & flags) > 0) {
			result = result + "FAILURE" + ",";
		}
		if ((4 & flags) > 0) {
			result = result + "DELAY" + ",";
		}

		result = SBStrUtils.__Global.StringRemove(result, SBStrUtils.__Global.StringLength(result) - 1, 1);
		return result;
	}

/// <summary>
/// Any value other than 1 is shown as HEADERS, including the default of 2.
/// </summary>
protected internal System.String FormatDsnReturnInfo(short returnInfo) {
		System.String result;
		if (returnInfo == 1) {
			result = "FULL";
		} else {
			result = "HEADERS";
		}
		return result;
	}
	
	/// <summary>
	/// Setting names are matched ignoring case and converted to text with the class converter.
	/// Names not listed here are passed to the base component.
	/// </summary>
	protected internal override System.String GetSetting(System.String name) {
		SmtpComponent self = this;
		System.String result;
		if (ErrorUtils.SameText(name, "Authentications")) {
			result = AuthMethods;
		} else if (ErrorUtils.SameText(name, "BinaryChunkSize")) {
			result = GetClassInfo().IntToValue(BinaryChunkSize);
		} else if (ErrorUtils.SameText(name, "BinaryMode")) {
			result = GetClassInfo().BoolToValue(BinaryMode);
		} else if (ErrorUtils.SameText(name, "DSNOptions")) {
			result = GetClassInfo().StringToValue(self.FormatDsnOptions(DsnOptions));
		} else if (ErrorUtils.SameText(name, "DSNReturnInfo")) {
			result = GetClassInfo().StringToValue(self.FormatDsnReturnInfo(DsnReturnInfo));
		} else if (ErrorUtils.SameText(name, "ForceLogin")) {
			result = GetClassInfo().BoolToValue(ForceLogin);
		} else if (ErrorUtils.SameText(name, "RemoveBCC")) {
			result = GetClassInfo().BoolToValue(RemoveBcc);
		} else if (ErrorUtils.SameText(name, "SendBufferSize")) {
			result = GetClassInfo().IntToValue(SendBufferSize);
		} else if (ErrorUtils.SameText(name, "TempPath")) {
			result = GetClassInfo().StringToValue(TempPath);
		} else {
			result = base.GetSetting(name);
		}
		return result;
	}
	
	protected internal override void SetSetting(System.String name,System.String value) {
		SmtpComponent self = this;
		if (ErrorUtils.SameText(name, "Authentications")) {
			// Authentications is checked by NormalizeAuthMethods before it is stored, so an
			// invalid list raises and leaves the old value unchanged.
			AuthMethods = self.NormalizeAuthMethods(GetClassInfo().ValueToString(value));
		} else if (ErrorUtils.SameText(name, "BinaryChunkSize")) {
			BinaryChunkSize = GetClassInfo().ValueToInt(value);
		} else if (ErrorUtils.SameText(name, "BinaryMode")) {
			BinaryMode = GetClassInfo().ValueToBool(value);
		} else if (ErrorUtils.SameText(name, "DSNOptions")) {
			DsnOptions = self.ParseDsnOptions(GetClassInfo().ValueToString(value));
		} else if (ErrorUtils.SameText(name, "DSNReturnInfo")) {
			DsnReturnInfo = self.ParseDsnReturnInfo(GetClassInfo().ValueToString(value));
		} else if (ErrorUtils.SameText(name, "ForceLogin")) {
			ForceLogin = GetClassInfo().ValueToBool(value);
		} else if (ErrorUtils.SameText(name, "RemoveBCC")) {
			RemoveBcc = GetClassInfo().ValueToBool(value);
		} else if (ErrorUtils.SameText(name, "SendBufferSize")) {
			SendBufferSize = GetClassInfo().ValueToInt(value);
		} else if (ErrorUtils.SameText(name, "TempPath")) {
			TempPath = GetClassInfo().ValueToString(value);
		} else {
			base.SetSetting(name, value);
		}
	}
	
	/// <summary>
	/// The listener is taken from the owner when possible. Byte-count queries on ConnectionInfo are
	/// routed to this instance, and they report 0 until a client exists.
	/// </summary>
	public SmtpComponent(object owner, object context) : base(owner, context) {
	
		if (owner is IFtpClientEvents) {
			Events = (IFtpClientEvents)owner;
		}
		FClient = null;
		DomainName = ErrorUtils.EmptyString();
		LastCommand = ErrorUtils.EmptyString();
		InDataMode = false;
		ReplyPending = false;
		CurrentMessage = null;
		PasswordValue = ErrorUtils.EmptyString();
		StatusTracker = new SmtpExtensionInfo();
		UserNameValue = ErrorUtils.EmptyString();
		// Default order of the methods; ApplyAuthPriorities turns it into descending priorities.
		AuthMethods = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5";
		BinaryChunkSize = 65536;
		BinaryMode = false;
		DsnOptions = 0;
		DsnReturnInfo = 2;
		ForceLogin = true;
		RemoveBcc = true;
		SendBufferSize = 1048576;
		TempPath = ErrorUtils.EmptyString();
		ConnectionInfo.TotalBytesSentQuery += new SizeProvider(GetTotalBytesSent);
		ConnectionInfo.TotalBytesReceivedQuery += new SizeProvider(GetTotalBytesReceived);
	}
	
	/// <summary>
	/// Disconnect runs first; the message and status objects are freed in finally, so they are
	/// released even when disconnecting fails.
	/// </summary>
	public override void ReleaseResources() {
		SmtpComponent self = this;
		try {
			self.Disconnect();
		} finally {
			object item = CurrentMessage;
			ErrorUtils.FreeObject(ref item);
			CurrentMessage = (MailMessageData)item;
			item = StatusTracker;
			ErrorUtils.FreeObject(ref item);
			StatusTracker = (SmtpExtensionInfo)item;
			base.ReleaseResources();
		}
	}
	
	public static void RegisterClass() {
		RegisterComponent(SmtpComponent.ClassRegistration.Instance);
	}
	
	public static void UnregisterClass() {
		UnregisterComponent(SmtpComponent.ClassRegistration.Instance);
	}
	
	/// <summary>
	/// Raises when a client already exists, so Disconnect must run before connecting again. The
	/// hooks receive the client before it opens and after it opens.
	/// </summary>
	public void Connect(System.String address,int port) {
		SmtpComponent self = this;
		if (FClient != null) {
			ErrorUtils.RaiseError(1048579, "The component is already connected");
		}
		self.ConfigureClient(address, port);
		self.InvokeHook(0, "SMTPClient.BeforeConnect.Client", FClient);
		System.Exception error;
		try {
			FClient.Open();
		} catch (System.Exception e) {
			error = e;
			ErrorLogger.HandleException(error);
		}

		self.CopyClientInfo();
		StatusTracker.Update(FClient);
		self.InvokeHook(0, "SMTPClient.AfterConnect.Client", FClient);
		if (Events != null) {
			// The listener is notified before any login attempt, and the user name and password
			// setters push their values straight into the existing client.
			Events.FireBeforeAuth();
		}
		// Login is tried only when a user name is set; with an empty user name the session stays
		// ubribemexated.
		if (!ErrorUtils.IsEmpty(UserNameValue)) {
			// ForceLogin decides whether the client must authenticate. The password is either
			// passed as it is or, with the prefix, used for token-based login.
			try {
				FClient.AllowAuthentication = true;
				FClient.ForceAuthentication = ForceLogin;
				FClient.Username = UserNameValue;
				// For a password starting with "oauth:", every other method is disabled and only
				// XOAUTH2 is enabled. This replaces the priorities set by ApplyAuthPriorities. The
				// first six characters are removed, so "oauth:abc" sends "abc".
				if (!SBStrUtils.__Global.StringStartsWith(PasswordValue, "oauth:", true)) {
					FClient.Password = PasswordValue;
				} else {
					FClient.AuthLoginPriority = 0;
					FClient.AuthPlainPriority = 0;
					FClient.AuthSASLPriority = 10;
					FClient.ClearSASLMechanisms();
					FClient["XOAUTH2"] = true;
					FClient.set_SASLMechanismPriorities("XOAUTH2", 100);
					FClient.Password = SBStrUtils.__Global.StringSubstring(PasswordValue, ErrorUtils.StringStartIndex() + 6);
				}
				FClient.Login();
			} catch (System.Exception e) {
				error = e;
				ErrorLogger.HandleException(error);
			}
		}
	}
	
	/// <summary>
	/// Does nothing when there is no client. Close errors are handled without skipping the cleanup
	/// in finally, which clears command tracking and TLS state and frees the client.
	/// </summary>
	public void Disconnect() {
		SmtpComponent self = this;
		if (FClient == null) {
			return;
		}
		StatusTracker.ResetState();
		try {
			try {
				SessionCache.Clear();
				FClient.Close(false);
			} catch (System.Exception e) {
				ErrorLogger.HandleException(e);
			}
		} finally {
			LastCommand = ErrorUtils.EmptyString();
			InDataMode = false;
			ReplyPending = false;
			self.ResetTlsState();
			object client = FClient;
			ErrorUtils.FreeObject(ref client);
			// Connect and EnsureConnected test this reference against null, so the value
			// FreeObject leaves here decides whether the component counts as connected.
			FClient = (SBSMTPClient.TElSMTPClient)client;
		}
	}

/// <summary>
/// Needs a non-empty file name and an open client. The file stream is freed even if sending fails;
/// BlackboxException passes through unchanged, and other exceptions go to the error handler.
/// </summary>
public void SendFile(System.String fileName) {
		SmtpComponent self = this;
		if (ErrorUtils.IsEmpty(fileName)) {
			ErrorUtils.RaiseError(1048577, "The filename is not set");
		}
		self.EnsureConnected();
		try {
			System.IO.Stream stream = ErrorLogger.OpenFileForRead(fileName);
			try {
				FClient.Send(stream);
			} finally {
				object streamObject = stream;
				ErrorUtils.FreeObject(ref streamObject);
				stream = (System.IO.Stream)streamObject;
			}
		} catch (BlackboxException) {
			throw;
		} catch (System.Exception e) {
			ErrorLogger.HandleException(e);
		}
	}

	/// <summary>
	/// Serializes CurrentMessage with a MessageWriter and sends it. With TempPath set, it goes
	/// through a GUID-named file that is deleted afterwards even on failure; otherwise it goes
	/// through memory.
	/// </summary>
	public void SendMessage() {
		SmtpComponent self = this;
		if (CurrentMessage == null) {
			ErrorUtils.RaiseError(1048578, "No mail message has been provided");
		}
		self.EnsureConnected();
		try {
			MessageWriter writer;
			System.String tempFile;
			System.IO.Stream stream;
			object item;
			if (!ErrorUtils.IsEmpty(TempPath)) {
				tempFile = SBStrUtils.__Global.PathConcatenate(TempPath, SBUtils.__Global.GenerateGUID());
				try {
					writer = new MessageWriter(null, null);
					try {
						writer.Message = CurrentMessage;
						writer.SaveToFile(tempFile);
					} finally {
						item = writer;
						ErrorUtils.FreeObject(ref item);
						writer = (MessageWriter)item;
					}
					self.SendFile(tempFile);
				} finally {
					ErrorUtils.DeleteFile(tempFile);
				}
			} else {
				stream = new System.IO.MemoryStream();
				try {
					writer = new MessageWriter(null, null);
					try {
						writer.Message = CurrentMessage;
						writer.SaveToStream(stream);
					} finally {
						item = writer;
						ErrorUtils.FreeObject(ref item);
						writer = (MessageWriter)item;
					}
					// The stream position is at the end after writing, so it is rewound before
					// sending.
					SBStreams.__Global.StreamRewind(stream);
					self.SendStream(stream);
				} finally {
					item = stream;
					ErrorUtils.FreeObject(ref item);
					stream = (System.IO.Stream)item;
				}
			}
		} catch (BlackboxException) {
			throw;
		} catch (System.Exception e) {
			ErrorLogger.HandleException(e);
		}
	}
	
	public void SendStream(System.IO.Stream stream) {
		SmtpComponent self = this;
		if (stream == null) {
			ErrorUtils.RaiseError(1048577, "No input stream provided");
		}
		self.EnsureConnected();
		try {
			FClient.Send(stream);
		} catch (System.Exception e) {
			ErrorLogger.HandleException(e);
		}
	}
	
	/// <summary>
	/// Wraps the bytes in a stream and sends it with the same error handling as SendFile.
	/// </summary>
	public void SendBytes(byte[] data) {
		SmtpComponent self = this;
		self.EnsureConnected();
		try {
			System.IO.Stream stream = ErrorLogger.CreateStreamFromBytes(data);
			try {
				FClient.Send(stream);
			} finally {
				object streamObject = stream;
				ErrorUtils.FreeObject(ref streamObject);
				stream = (System.IO.Stream)streamObject;
			}
		} catch (BlackboxException) {
			throw;
		} catch (System.Exception e) {
			ErrorLogger.HandleException(e);
		}
	}

	public System.String GetDomain() {
		System.String result = DomainName;
		return result;
	}
	
	public MailMessageData GetCurrentMessage() {
		MailMessageData result = CurrentMessage;
		return result;
	}
	
	public System.String GetPassword() {
		System.String result = PasswordValue;
		return result;
	}

	public SmtpExtensionInfo GetStatusTracker() {
		SmtpExtensionInfo result = StatusTracker;
		return result;
	}
	
	public System.String GetUserName() {
		System.String result = UserNameValue;
		return result;
	}
	
	public void SetDomain(System.String domain) {
		DomainName = domain;
	}
	
	/// <summary>
	/// The same reference returns early, so a message is never copied onto itself. Null frees the
	/// held message. Any other value is copied into the component's own instance, created on first
	/// use.
	/// </summary>
	public void SetCurrentMessage(MailMessageData message) {
		if (message == CurrentMessage) {
			return;
		}
		if (message == null) {
			object item = CurrentMessage;
			ErrorUtils.FreeObject(ref item);
			CurrentMessage = (MailMessageData)item;
		} else {
			if (CurrentMessage == null) {
				CurrentMessage = new MailMessageData();
			}
			CurrentMessage.CopyFrom((SettingsItem)message);
		}
	}
	
	/// <summary>
	/// The value is stored for the next Connect and is also applied to a live client at once;
	/// SetUserName works the same way.
	/// </summary>
	public void SetPassword(System.String password) {
		PasswordValue = password;
		if (FClient != null) {
			FClient.Password = password;
		}
	}
	
	public void SetUserName(System.String userName) {
		UserNameValue = userName;
		if (FClient != null) {
			FClient.Username = userName;
		}
	}
	
	public System.String Domain {
		get {
			SmtpComponent self = this;
			return self.GetDomain();
		}
		set {
			SmtpComponent self = this;
			self.SetDomain(value);
		}
	}

	/// <summary>
	/// Setting this property copies the message through SetCurrentMessage rather than keeping the
	/// caller's object.
	/// </summary>
	public MailMessageData Message {
		get {
			SmtpComponent self = this;
			return self.GetCurrentMessage();
		}
		set {
			SmtpComponent self = this;
			self.SetCurrentMessage(value);
		}
	}

	public System.String Password {
		get {
			SmtpComponent self = this;
			return self.GetPassword();
		}
		set {
			SmtpComponent self = this;
			self.SetPassword(value);
		}
	}

	/// <summary>
	/// Read-only view of the status object that Connect updates from the client and Disconnect
	/// resets.
	/// </summary>
	public SmtpExtensionInfo Status {
		get {
			SmtpComponent self = this;
			return self.GetStatusTracker();
		}
	}

	public System.String UserName {
		get {
			SmtpComponent self = this;
			return self.GetUserName();
		}
		set {
			SmtpComponent self = this;
			self.SetUserName(value);
		}
	}

	/// <summary>
	/// Returns the shared ClassRegistration singleton, which serves as the value converter for
	/// GetSetting and SetSetting.
	/// </summary>
	public override ComponentHost.ValueConverter GetClassInfo() {
		return SmtpComponent.ClassRegistration.Instance;
	}
	
	public static void RegisterComponent(ComponentHost.ValueConverter converter) {
		((ComponentBase.ComponentFactory)converter).Registration.Register();
	}
	
	public static void UnregisterComponent(ComponentHost.ValueConverter converter) {
		((ComponentBase.ComponentFactory)converter).Registration.Unregister();
	}
	
	/// <summary>
	/// Factory singleton for this component type: it creates instances for an owner and context,
	/// and its Register and Unregister go through the static helpers above.
	/// </summary>
	public class ClassRegistration : ComponentBase.ComponentFactory {
		public static readonly SmtpComponent.ClassRegistration Instance;
		protected internal ClassRegistration() : base() {
		}
		static ClassRegistration() {
			Instance = new SmtpComponent.ClassRegistration();
		}
		
		public override System.Type GetComponentType() {
			return typeof(SmtpComponent);
		}
		
		public override System.Object CreateInstance(System.Object owner,System.Object context) {
			return new SmtpComponent(owner, context);
		}
		
		public override void Register() {
			SmtpComponent.RegisterComponent(this);
		}
		
		public override void Unregister() {
			SmtpComponent.UnregisterComponent(this);
		}
	}
}
}
