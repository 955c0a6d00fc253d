/*
 * Runs a file-exchange server on top of TcpServerBase: it keeps server-wide settings, copies them
 * into each OftpConnection it creates for an accepted socket, and forwards per-connection commands
 * such as SendFile, Logoff and SendEndResponse to the connection looked up by its id. Certificates
 * sit in slots chosen by a type number and are checked against a trusted list that
 * LoadTrustedCerts fills. Config is a string-keyed getter and setter that reaches either these
 * server settings or one named connection. The Fire methods relay events to the application's
 * IIBESecondary sink when one was supplied.
 */
using System;
using System.Collections;
using System.Net.Sockets;

namespace ibe160C {

sealed class OftpServer : TcpServerBase {

	// provide events to the app
	private IIBESecondary EventHandler = null;

	/// <summary>
	/// Identity and password values are copied into each connection by CreateConnection, so
	/// changing them later affects only connections created after the change.
	/// </summary>
	private String   m_sServerSFIDCode = "";
	private String   m_sServerSSIDCode = "";
	private String   m_sServerPassword = "";
	/// <summary>
	/// Server-wide temp folder; setting it through Config also pushes it to every open connection,
	/// and ExchangeCertificate writes its exported certificate file here.
	/// </summary>
	private String   m_sTempPath = "";

	/// <summary>
	/// Source passed to CertUtil.LoadTrustedCerts; it is only read when LoadTrustedCerts runs, so
	/// changing it needs another LoadTrustedCerts call to take effect.
	/// </summary>
	private String   m_sTrustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";

	private bool     m_bFriendlyLogFormat = true;
	private bool     m_bDeleteOnError = true;
	/// <summary>
	/// Decides whether VerifyCertificate throws or only reports an error when a certificate fails
	/// the trust check.
	/// </summary>
	private bool     m_bFailOnUntrustedCert = true;
	private bool     m_bSignNERPCreator = true;
	private bool     m_bFireEndResponseOnSend = true;
	private bool     m_bDisconnectAfterEndSession = true;
	private bool     m_bAllowRouting = true;
	private bool     m_bSimplifyTransferEvent = false;
	private bool     m_bSendCDAfterEFPA = false;
	private String   m_sVirtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
	/// <summary>
	/// Store type and subject filter used by ExchangeCertificate when exporting the certificate to
	/// a temp file.
	/// </summary>
	private int      m_iExchangeCertStoreType = 8;
	private String   m_sExchangeCertSubject = "*";
	/// <summary>
	/// Default copied into each new connection; a connection can override it through Config with a
	/// connection id.
	/// </summary>
	private String   m_sReceivedFileNameFormat = "%VirtualFileName%";
	private int      m_iDefaultReceiptHashAlgorithm = 0; //sha1
	/// <summary>
	/// Selects which certificate slot the parameterless GetCertificate and SetCertificate work on.
	/// </summary>
	private int      m_iCertType = 0;
	private int      m_iRecipientCertType = 0;
	/// <summary>
	/// Passed to LoadTrustedCerts together with the proxy when fetching the trusted list.
	/// </summary>
	private int      m_iFollowRedirects = 0;

	/// <summary>
	/// One slot per certificate type number; GetCertificate maps types 0 and 1 to m_pCertificate
	/// and types 2, 3, 4 and 10 to the slot with that number.
	/// </summary>
	private Certificate m_pCertificate2 = null;
	private Certificate m_pCertificate10 = null;
	private Certificate m_pCertificate4 = null;
	private Certificate m_pCertificate3 = null;
	private Certificate m_pCertificate = null;

	/// <summary>
	/// Starts empty and stays empty until LoadTrustedCerts runs, so VerifyCertificate and
	/// CheckCertTrusted check against an empty list before that.
	/// </summary>
	private CertificateList m_pTrustedCerts = new CertificateList();

	public OftpServer(object eventSink, object context) : base(eventSink, context)
	{
		// A sink that does not implement IIBESecondary leaves EventHandler null, and every Fire
		// method then does nothing.
		if (eventSink is IIBESecondary) {
			EventHandler = (IIBESecondary)eventSink;
		}
		cointernal_init();
	}

	public override void cointernal_init()
	{
		// set defaults
		SetTimeout(60);
		SetLocalPort(3305);
	}

	public Certificate GetCertificate() {
		// With the default type 0 this returns m_pCertificate.
		return GetCertificate(m_iCertType);
	}

	public Certificate GetCertificate(int certType) {
		switch (certType) {
		case 0:
			return m_pCertificate;
		case 1:
			return m_pCertificate;
		case 2:
			return m_pCertificate2;
		case 3:
			return m_pCertificate3;
		case 4:
			return m_pCertificate4;
		case 10:
			return m_pCertificate10;
		default:
			// Any other type number, for example 5, returns null instead of throwing.
			return null;
		}
	}

	public void SetCertificate(Certificate cert)
	  {
		// Runs first, so with FailOnUntrustedCert set an untrusted certificate throws and no slot
		// is changed.
		VerifyCertificate(cert);
		switch (m_iCertType) {
		// Type 0 fills slots 1 through 4 with the same certificate and clears slot 10; a later
		// GetCertificate(10) then returns null until type 10 is set on its own.
		case 0:
			m_pCertificate4 = cert;
			m_pCertificate3 = cert;
			m_pCertificate2 = cert;
			m_pCertificate = cert;
			m_pCertificate10 = null;
			break;
		case 1:
			m_pCertificate = cert;
			break;
		case 2:
			m_pCertificate2 = cert;
			break;
		case 3:
			m_pCertificate3 = cert;
			break;
		case 4:
			m_pCertificate4 = cert;
			break;
		case 10:
			m_pCertificate10 = cert;
			break;
		}
	}

	public String GetServerSFIDCode() {
		return m_sServerSFIDCode;
	}

	public void SetServerSFIDCode(String val) {
		m_sServerSFIDCode = val;
	}

	public String GetServerSSIDCode() {
		return m_sServerSSIDCode;
	}

	public void SetServerSSIDCode(String val) {
		m_sServerSSIDCode = val;
	}

	public String GetServerPassword() {
		return m_sServerPassword;
	}

	public void SetServerPassword(String val) {
		m_sServerPassword = val;
	}

	/// <summary>
	/// SSL start mode 3 counts as off and every other mode counts as on; SetUseSSL writes 1 for
	/// true and 3 for false.
	/// </summary>
	public bool GetUseSSL() {
		return !(GetSSLStartMode() == 3);
	}

	public CertificateList GetTrustedCerts() {
		return m_pTrustedCerts;
	}

	public void SetUseSSL(bool val) {
		SetSSLStartMode(val ? 1 : 3);
	}

	public int GetCertificateType() {
		return m_iCertType;
	}

	public String GetVirtualFileDateFormat() {
		return m_sVirtualFileDateFormat;
	}

	public void SetCertificateType(int val) {
		m_iCertType = val;
	}

	public int GetRecipientCertificateType() {
		return m_iRecipientCertType;
	}

	public void SetRecipientCertificateType(int val) {
		m_iRecipientCertType = val;
	}

	public bool GetSignNERPCreator() {
		return m_bSignNERPCreator;
	}

	public bool GetFireEndResponseOnSend() {
		return m_bFireEndResponseOnSend;
	}

	public bool GetDisconnectAfterEndSession() {
		return m_bDisconnectAfterEndSession;
	}

	public bool GetAllowRouting() {
		return m_bAllowRouting;
	}

	public bool GetSimplifyTransferEvent() {
		return m_bSimplifyTransferEvent;
	}

	public bool GetSendCDAfterEFPA() {
		return m_bSendCDAfterEFPA;
	}

	public void SetSignNERPCreator(bool val) {
		m_bSignNERPCreator = val;
		// Pushes the new value into every open connection as well, because CreateConnection only
		// copies it when a connection is made.
		IEnumerator keys = CollectionUtil.Keys(m_oConnections);
		while (keys.MoveNext()) {
			OftpConnection conn = (OftpConnection)GetConnection(keys.Current);
			conn.SetSignNERPCreator(val);
		}
	}

	public bool GetFriendlyLogFormat() {
		return m_bFriendlyLogFormat;
	}

	public bool GetDeleteOnError() {
		return m_bDeleteOnError;
	}

	public void SendFile(String connectionId, String virtualFileName, String localFile, String fileInfo) {
		((OftpConnection)GetConnection(connectionId)).SendFile(virtualFileName, localFile, fileInfo);
	}

	public void ExchangeCertificate(String connectionId, String virtualFileName, String certificate, int certType) {
		bool exported = false;
		try {
			// certificate is reassigned from the caller's value to the path of the exported temp
			// file, and that path is what SendFile receives.
			certificate = CertUtil.ExportToFile(certificate, m_iExchangeCertStoreType, m_sExchangeCertSubject, m_sTempPath, m_oLock);
			exported = true;
			SendFile(connectionId, virtualFileName, certificate, CertTypes.GetName(certType));
		} finally {
			// The flag keeps the delete from running when the export threw, since certificate
			// would then still hold the caller's value rather than a temp file path.
			if (exported) {
				new TempFile(certificate).Delete();
			}
		}
	}

	public void Logoff(String connectionId) {
		((OftpConnection)GetConnection(connectionId)).Logoff();
	}

	public void SendEndResponse(String connectionId, String virtualFileName, String destination, String originator, String fileDate, String fileTime, int recordCount, String fileHash, String signature, String receiptHashAlgorithm) {
		((OftpConnection)GetConnection(connectionId)).SendEndResponse(virtualFileName, destination, originator, fileDate, fileTime, recordCount, fileHash, signature, receiptHashAlgorithm);
	}

	public void LoadTrustedCerts() {
		CertUtil.LoadTrustedCerts(m_sTrustedCertsData, m_pTrustedCerts, GetProxy(), m_iFollowRedirects);
	}

	public void VerifyCertificate(Certificate cert) {
		try {
			CertUtil.Verify(cert, m_pTrustedCerts);
		} catch (Exception e) {
			String msg = IBEException.GetMessage(e);
			if (m_bFailOnUntrustedCert) throw new IBEException(690, msg);
			FireError(690, msg);
		}
	}

	public override void SetListening(bool val) {
		// Trim makes a whitespace-only SSID count as unset; turning listening off is never
		// blocked.
		if (val && GetServerSSIDCode().Trim().Length == 0) {
			throw new IBEException(672, "ServerSSID must be set before Listening is set to true.");
		}
		base.SetListening(val);
	}

	private OftpConnection FindConnection(ConfigRequest request) {
		return (OftpConnection)GetConnection(request.GetConnectionId());
	}

	/// <summary>
	/// Each branch matches one key; a query returns the current value, a set stores it and falls to
	/// the final return of an empty string. Keys marked set-only or query-only that arrive in the
	/// other form fail their branch test and go on down the chain, ending in base.Config.
	/// </summary>
	protected internal override String Config(ConfigRequest request) {
		OftpConnection conn;
		if (request.Is("TempPath")) {
			// Without a connection id the server value changes and is copied into all open
			// connections; with an id only that connection changes.
			if (StringUtil.IsEmpty(request.GetConnectionId())) {
				if (request.IsQuery()) return m_sTempPath;
				m_sTempPath = request.GetValue();
				UpdateConnectionsTempPath();
			} else {
				conn = FindConnection(request);
				if (request.IsQuery()) return conn.GetTempPath();
				conn.SetTempPath(request.GetValue());
			}
		} else if (request.Is("TrustedCertsData")) {
			if (request.IsQuery()) return m_sTrustedCertsData;
			m_sTrustedCertsData = request.GetValue();
		} else if (request.Is("FriendlyLogFormat")) {
			if (request.IsQuery()) return m_bFriendlyLogFormat ? "True" : "False";
			m_bFriendlyLogFormat = request.GetBool();
		} else if (request.Is("DeleteOnError")) {
			if (request.IsQuery()) return m_bDeleteOnError ? "True" : "False";
			m_bDeleteOnError = request.GetBool();
		} else if (request.Is("FollowRedirects")) {
			if (request.IsQuery()) return "" + m_iFollowRedirects;
			m_iFollowRedirects = request.GetInt();
		} else if (request.Is("CertificateType")) {
			// A non-empty connection id reaches that connection's type; if no connection has the
			// id, nothing changes and an empty string comes back.
			if (request.GetConnectionId().Length > 0) {
				conn = FindConnection(request);
				if (conn != null) {
					if (request.IsQuery()) return "" + conn.GetCertificateType();
					conn.SetCertificateType(request.GetInt());
				}
			} else {
				if (request.IsQuery()) return "" + GetCertificateType();
				SetCertificateType(request.GetInt());
			}
		} else if (request.Is("CertificateStore") && !request.IsQuery()) {
			conn = FindConnection(request);
			if (conn != null) conn.SetCertificateStore(request.GetString());
		} else if (request.Is("CertificateStoreType") && !request.IsQuery()) {
			conn = FindConnection(request);
			if (conn != null) conn.SetCertificateStoreType(request.GetInt());
		} else if (request.Is("CertificatePassword") && !request.IsQuery()) {
			conn = FindConnection(request);
			if (conn != null) conn.SetCertificatePassword(request.GetString());
		} else if (request.Is("CertificateSubject") && !request.IsQuery()) {
			conn = FindConnection(request);
			if (conn != null) conn.SetCertificateSubject(request.GetString());
		} else if (request.Is("RecipientCertificateType")) {
			if (request.IsQuery()) return "" + GetRecipientCertificateType();
			SetRecipientCertificateType(request.GetInt());
		} else if (request.Is("FailOnUntrustedCert")) {
			if (request.IsQuery()) return m_bFailOnUntrustedCert ? "True" : "False";
			m_bFailOnUntrustedCert = request.GetBool();
		} else if (request.Is("AllowRouting")) {
			if (request.IsQuery()) return m_bAllowRouting ? "True" : "False";
			m_bAllowRouting = request.GetBool();
		} else if (request.Is("SimplifyTransferEvent")) {
			if (request.IsQuery()) return m_bSimplifyTransferEvent ? "True" : "False";
			m_bSimplifyTransferEvent = request.GetBool();
		} else if (request.Is("VirtualFileDateFormat")) {
			if (request.IsQuery()) return m_sVirtualFileDateFormat;
			m_sVirtualFileDateFormat = request.GetString();
		} else if (request.Is("ReceivedFileDescription") && request.IsQuery()) {
			conn = FindConnection(request);
			return conn == null ? "" : conn.GetReceivedFile().GetDescription();
		} else if (request.Is("ReceivedFileEncryptionAlg") && request.IsQuery()) {
			conn = FindConnection(request);
			// Unknown connection reports 0 as the algorithm.
			return conn == null ? "0" : "" + conn.GetReceivedFile().GetEncryptionAlgorithm();
		} else if (request.Is("SignNERPCreator")) {
			if (request.IsQuery()) return GetSignNERPCreator() ? "True" : "False";
			// Goes through SetSignNERPCreator so open connections get the new value too.
			SetSignNERPCreator(request.GetBool());
		} else if (request.Is("FireEndResponseOnSend")) {
			if (request.IsQuery()) return m_bFireEndResponseOnSend ? "True" : "False";
			m_bFireEndResponseOnSend = request.GetBool();
		} else if (request.Is("DisconnectAfterEndSession")) {
			if (request.IsQuery()) return m_bDisconnectAfterEndSession ? "True" : "False";
			m_bDisconnectAfterEndSession = request.GetBool();
		} else if (request.Is("ExchangeBufferSize")) {
			// These connection-scoped keys quietly do nothing and return an empty string when the
			// id matches no connection.
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetSessionParams().GetExchangeBufferSize();
				conn.GetSessionParams().SetExchangeBufferSize(request.GetInt());
			}
		} else if (request.Is("CreditCount")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetCreditCount();
				conn.SetCreditCount(request.GetInt());
			}
		} else if (request.Is("ConnectionType")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetSessionParams().GetConnectionType();
				conn.GetSessionParams().SetConnectionType(request.GetInt());
			}
		} else if (request.Is("ReceivedConnectionType")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetReceivedSessionParams().GetConnectionType();
				conn.GetReceivedSessionParams().SetConnectionType(request.GetInt());
			}
		} else if (request.Is("FileDescription")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return conn.GetFileDescription();
				conn.SetFileDescription(request.GetString());
			}
		} else if (request.Is("ServerSFIDCode")) {
			// Reads or changes one connection's copy, not the server-wide value that
			// CreateConnection copies into new connections.
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return conn.GetServerSFIDCode();
				conn.SetServerSFIDCode(request.GetString());
			}
		} else if (request.Is("ServerSSIDCode")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return conn.GetServerSSIDCode();
				conn.SetServerSSIDCode(request.GetString());
			}
		} else if (request.Is("ServerPassword")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return conn.GetServerPassword();
				conn.SetServerPassword(request.GetString());
			}
		} else if (request.Is("SendingFileDateTime")) {
			conn = FindConnection(request);
			if (conn != null) {
				// Passed on as the connection's own config string, using the "name=value" form for
				// a set.
				if (request.IsQuery()) return conn.Config("SendingFileDateTime");
				conn.Config("SendingFileDateTime=" + request.GetString());
			}
		} else if (request.Is("ReceivedFileDateTime") && request.IsQuery()) {
			conn = FindConnection(request);
			if (conn != null) {
				return conn.Config("ReceivedFileDateTime");
			}
		} else if (request.Is("CheckCertTrusted") && !request.IsQuery()) {
			// Returns the verification error message when the certificate is not trusted and an
			// empty string when it is; the server's FailOnUntrustedCert setting plays no part
			// here.
			try {
				Certificate cert = new Certificate(8, request.GetString(), "", "*");
				CertUtil.Verify(cert, m_pTrustedCerts);
			} catch (Exception e) {
				return IBEException.GetMessage(e);
			}
			return "";
		} else if (request.Is("CDAfterSendEndResponse")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetCDAfterSendEndResponse();
				conn.SetCDAfterSendEndResponse(request.GetBool());
			}
		} else if (request.Is("ChangeDirection") && request.IsQuery()) {
			// This action runs on the query form and the query returns an empty string.
			conn = FindConnection(request);
			if (conn != null) {
				conn.ChangeDirection();
			}
		} else if (request.Is("AllowRetry")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetAllowRetry();
				conn.SetAllowRetry(request.GetBool());
			}
		} else if (request.Is("Retry")) {
			conn = FindConnection(request);
			if (conn != null) {
				if (request.IsQuery()) return "" + conn.GetRetry();
				conn.SetRetry(request.GetBool());
			}
		} else if (request.Is("ExchangeCertStoreType")) {
			if (request.IsQuery()) return "" + m_iExchangeCertStoreType;
			m_iExchangeCertStoreType = request.GetInt();
		} else if (request.Is("ExchangeCertSubject")) {
			if (request.IsQuery()) return m_sExchangeCertSubject;
			m_sExchangeCertSubject = request.GetString();
		} else if (request.Is("ReceivedFileNameFormat")) {
			if (StringUtil.IsEmpty(request.GetConnectionId())) {
				if (request.IsQuery()) return m_sReceivedFileNameFormat;
				m_sReceivedFileNameFormat = request.GetString();
			} else {
				conn = FindConnection(request);
				if (conn != null) {
					if (request.IsQuery()) return "" + conn.GetReceivedFileNameFormat();
					conn.SetReceivedFileNameFormat(request.GetString());
				}
			}
		} else if (request.Is("ReceivedFileName") && request.IsQuery()) {
			conn = FindConnection(request);
			return conn == null ? "" : conn.GetReceivedFileName();
		} else if (request.Is("SendCDAfterEFPA")) {
			// Concatenating a bool gives "True" or "False", the same text the other boolean keys
			// return.
			if (request.IsQuery()) return "" + m_bSendCDAfterEFPA;
			m_bSendCDAfterEFPA = request.GetBool();
		} else if (request.Is("OutgoingERPReasonCode") && request.IsQuery()) {
			conn = FindConnection(request);
			return conn == null ? "" : "" + conn.GetOutgoingERPReasonCode();
		} else if (request.Is("OutgoingERPReasonText") && request.IsQuery()) {
			conn = FindConnection(request);
			return conn == null ? "" : conn.GetOutgoingERPReasonText();
		} else if (request.Is("DefaultReceiptHashAlgorithm")) {
			if (request.IsQuery()) return "" + m_iDefaultReceiptHashAlgorithm;
			int alg = request.GetInt();
			// Only 0, 1 and 2 are accepted; a value such as 3 throws error 682 and leaves the
			// stored value unchanged.
			if (alg < 0 || alg > 2) {
				throw new IBEException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			m_iDefaultReceiptHashAlgorithm = alg;
		} else {
			// Keys not handled here go to the base server's config.
			return base.Config(request);
		}
		return "";
	}

	protected internal override Connection CreateConnection(Socket socket, String connectionId) {
		// Each accepted socket gets a connection sharing the server's m_oLock; the server-wide
		// settings below are copied in at this moment.
		OftpConnection conn = new OftpConnection(this, socket, m_oLock, connectionId);
		conn.SetServerSFIDCode(m_sServerSFIDCode);
		conn.SetServerSSIDCode(m_sServerSSIDCode);
		conn.SetServerPassword(m_sServerPassword);
		conn.SetTempPath(m_sTempPath);
		conn.SetSignNERPCreator(m_bSignNERPCreator);
		conn.SetReceivedFileNameFormat(m_sReceivedFileNameFormat);
		conn.SetDefaultReceiptHashAlgorithm(m_iDefaultReceiptHashAlgorithm);
		return conn;
	}

	private void UpdateConnectionsTempPath() {
		// Holds m_oLock while walking the connection table.
		lock (m_oLock) {
			IEnumerator keys = CollectionUtil.Keys(GetConnections());
			try {
				while (keys.MoveNext()) {
					String key = (String)keys.Current;
					OftpConnection conn = (OftpConnection)CollectionUtil.Get(GetConnections(), key);
					conn.SetTempPath(m_sTempPath);
				}
			} catch (Exception) {
			}
		}
	}

	public void FireAcceptConnection(string hostip, string port, string conid, int timeout, int[] presponse, bool[] secure, int[] ratelimit, string[] certchain) {

		if (EventHandler != null) {
			EventHandler.FireAcceptConnection(hostip, port, conid, timeout, presponse, secure, ratelimit, certchain);
		}
	}

	public void FireAcceptFile(string conid, string origfile, string vfile, string desc, string sub, bool[] appendfile, string[] overwritefile, bool[] accept, int[] ovrwreason, string[] redirectfile) {

		if (EventHandler != null) {
			EventHandler.FireAcceptFile(conid, origfile, vfile, desc, sub, appendfile, overwritefile, accept, ovrwreason, redirectfile);
		}
	}

	protected internal override void FireConnectionRequest(String hostip,
	  int port,
	  bool[] accept) {

		if (EventHandler != null) {
			EventHandler.FireConnectionRequest(hostip, port, accept);
		}
	}

	protected internal override void FireConnected(String conid,
	  int port,
	  String agent) {

		if (EventHandler != null) {
			EventHandler.FireConnected(conid, port, agent);
		}
	}

	protected internal override void FireDisconnected(String conid,
	  int status,
	  String description) {

		if (EventHandler != null) {
			EventHandler.FireDisconnected(conid, status, description);
		}
	}

	protected internal override void FireError(String errorcode,
	  int errorcodetype,
	  String description) {

		if (EventHandler != null) {
			EventHandler.FireError(errorcode, errorcodetype, description);
		}
	}

	public void FireEndTransfer(String filename,
	  int mode,
	  String certiss,
	  String certserialnr,
	  String certsubject,
	  String certsecidcode,
	  String certtype,
	  int reason,
	  String desc,
	  long filesize,
	  String originalfrom,
	  bool[] accept) {

		if (EventHandler != null) {
			EventHandler.FireEndTransfer(filename, mode, certiss, certserialnr, certsubject, certsecidcode, certtype, reason, desc, filesize, originalfrom, accept);
		}
	}

	public void FirePITrail(String direction,
	  int eventid,
	  byte[] text,
	  int par,
	  String desc) {

		if (EventHandler != null) {
			EventHandler.FirePITrail(direction, eventid, text, par, desc);
		}
	}

	public override void FireReadyToSend(String conid) {
		if (EventHandler != null) {
			EventHandler.FireReadyToSend(conid);
		}
	}

	public void FireStartTransfer(String filename,
	  int mode,
	  String[] info,
	  String originalfilename,
	  String sub,
	  String messageid,
	  String contenttype) {

		if (EventHandler != null) {
			EventHandler.FireStartTransfer(filename, mode, info, originalfilename, sub, messageid, contenttype);
		}
	}

	public void FireTransfer(String filename,
	  int mode,
	  String certiss,
	  String certserialnr,
	  String certsubject,
	  String certsecidcode,
	  String certtype,
	  long bytestransferred,
	  byte[] text) {

		if (EventHandler != null) {
			EventHandler.FireTransfer(filename, mode, certiss, certserialnr, certsubject, certsecidcode, certtype, bytestransferred, text);
		}
	}

	public void FireCertificateReceived(String issuer, String securityidcode, int type) {
		if (EventHandler != null) {
			EventHandler.FireCertificateReceived(issuer, securityidcode, type);
		}
	}

	//OnEndResponse
	public void FireEndResponse(String eresponse,
	  String filename,
	  String virtualfilename,
	  String fromid,
	  String toid,
	  String certserialnr,
	  int status,
	  String mdn,
	  String[] misc,
	  String certsubject,
	  int filesize) {
		// Only fires when m_oParent is null as well as when a sink exists.
		if (m_oParent == null && EventHandler != null) {
			EventHandler.FireEndResponse(eresponse, filename, virtualfilename, fromid, toid, certserialnr, status, mdn, misc, certsubject, filesize);
		}
	}
}
}
