/*
 * Drives a POP3 session through the SecureBlackbox TElPOP3Client and relays its events to the
 * owning JsP. The o method runs the whole connect sequence: CreateClient builds and configures the
 * client, Open connects, and Authenticate picks a login method. After that, j, P, b, U and c list,
 * delete, download and undelete messages by their position in messageList. HandleLog keeps a
 * session transcript and hides credentials while a login is in progress. CloseClient saves the
 * transcript text and releases the client. CheckConnected and o test pop3Client against null, so
 * that field marks whether a session is open.
 */
using System;
using System.IO;
using SBSimpleSSL;
namespace velsaNo
{
public class JsN : Jfw
{
	/// <summary>
	/// Assigned only in the constructor, when the owner is a JsP; it stays null for any other
	/// owner.
	/// </summary>
	protected JsP pop3Events;
	protected String oauthToken;
	protected JdX currentMessage;
	protected Jsk messageList;
	protected  String lastCommand;
	/// <summary>
	/// Stays -1 when no RETR body is being counted; otherwise holds the bytes of message data
	/// logged so far.
	/// </summary>
	protected  long messageDataSize;
	/// <summary>
	/// Is false until the first server line after a command arrives, which splits the status line
	/// from the multi-line data that follows.
	/// </summary>
	protected  bool replyStarted;
	protected  String userPassword;
	protected  Jsi serverInfo;
	protected  String sessionLogText;
	protected  String userName;
	/// <summary>
	/// Set only while Authenticate runs, so that HandleLog masks login commands in the transcript
	/// and in events.
	/// </summary>
	protected  bool hideCredentials;
	protected  String authMethods;
	protected  int maxLineLength;
	protected  bool requestUIDs;
	/// <summary>
	/// Holds 0 for none, 1 for default and 2 for full; see ParseSessionLogDetails.
	/// </summary>
	protected  int sessionLogDetails;
	protected  String tempPath;
	protected  SBPOP3Client.TElPOP3Client pop3Client;
	protected  SBStringList.TElStringList sessionLog;
	/// <summary>
	/// Restores every setting to its default; the constructor and xN call it. U closes any open
	/// client first, and its exceptions are swallowed so the reset still completes.
	/// </summary>
	private void ResetState()
	{
		try
		{
			U();
		}
		catch (Exception)
		{
		}
		if (currentMessage != null)
		{
			object obj = currentMessage;
			aT.j(ref obj);
			currentMessage = (JdX)obj;
		}
		lastCommand = aT.e();
		messageDataSize = -1;
		replyStarted = false;
		userPassword = aT.e();
		userName = aT.e();
		hideCredentials = false;
		// Authenticate tries these in this order and uses the first one the server also offers.
		authMethods = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,APOP,PLAIN,USER";
		maxLineLength = 10000;
		requestUIDs = false;
		sessionLogDetails = 1;
		tempPath = aT.e();
	}
	/// <summary>
	/// Copies the web tunnel headers and body only when fax.k is 3; JUi.U then runs with the client
	/// in every case.
	/// </summary>
	protected void UpdateTunnelResponses()
	{
		if (fax.k == 3)
		{
			fax.D(pop3Client.WebTunnelResponseHeaders.Text);
			fax.z(pop3Client.WebTunnelResponseBody);
		}
		JUi.U(pop3Client, fbf);
	}
	/// <summary>
	/// Builds the list of methods that both sides support and logs in with the first one from
	/// authMethods that is also on that list. A failed login fires AuthFailed, and the loop retries
	/// only if the handler sets retry to true. Each pass splits authMethods again, so a handler
	/// that changes the setting changes the next choice. Credentials stay hidden from the log until
	/// the method exits, whether it succeeds or fails.
	/// </summary>
	protected  void Authenticate()
	{
		String  supported = GetSupportedAuthMethods();
		if (aT.a(supported))
		{
			aT.Ed(108555,"No authentication methods supported by both the client and the server");
		}
		String [] supportedList = SBStrUtils.__Global.StringSplit(supported,',',true);
		String [] preferredList;
		// When a token is set and the server offers XOAUTH2, it is put at the front, so
		// "PLAIN,USER" becomes "XOAUTH2,PLAIN,USER".
		if (!aT.a(oauthToken) && IsMethodSupported("XOAUTH2",supportedList))
		{
			preferredList = SBStrUtils.__Global.StringSplit(authMethods,',',true);
			if (!ListContains("XOAUTH2",preferredList))
			{
				authMethods = "XOAUTH2," + authMethods;
			}
		}
		if (pop3Events != null)
		{
			pop3Events.FireAuthStart(supported);
		}
		hideCredentials = true;
		try
		{
			while (true)
			{
				preferredList = SBStrUtils.__Global.StringSplit(authMethods,',',true);
				String  method = SelectMethod(preferredList,supportedList);
				// All three authorization kinds are switched off and the SASL list is cleared on
				// every pass, so only the chosen method is enabled, at priority 10.
				pop3Client.Username = userName;
				pop3Client.Password = "";
				pop3Client.set_Authorization(1,false);
				pop3Client.set_AuthorizationPriorities(1,0);
				pop3Client.set_Authorization(2,false);
				pop3Client.set_AuthorizationPriorities(2,0);
				pop3Client.set_Authorization(4,false);
				pop3Client.set_AuthorizationPriorities(4,0);
				pop3Client.ClearSASLMechanisms();
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(method,"USER"))
				{
					pop3Client.set_Authorization(1,true);
					pop3Client.set_AuthorizationPriorities(1,10);
					pop3Client.Password = userPassword;
				}
				else
				{
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(method,"APOP"))
					{
						pop3Client.set_Authorization(2,true);
						pop3Client.set_AuthorizationPriorities(2,10);
						pop3Client.Password = userPassword;
					}
					else
					{
						pop3Client.set_Authorization(4,true);
						pop3Client.set_AuthorizationPriorities(4,10);
						// Any method other than USER or APOP is treated as a SASL mechanism.
						// XOAUTH2 sends the OAuth token in place of the password.
						pop3Client[method] = true;
						pop3Client.set_SASLMechanismPriorities(method,10);
						if (aT.EW(method,"XOAUTH2"))
						{
							pop3Client.Password = oauthToken;
						}
						else
						{
							pop3Client.Password = userPassword;
						}
					}
				}
				try
				{
					U(0,"POP3Client.BeforeLogin.Client",pop3Client);
					pop3Client.Login();
					serverInfo.kJ(pop3Client);
					if (pop3Events !=  null)
					{
						pop3Events.FireAuthSucceeded(method);
					}
					return;
				}
				catch (SBBaseClasses.ESecureBlackboxError ex)
				{
					if (pop3Events ==  null)
					{
						zq.kW(ex);
					}
					bool[] retry = aT.qg(false);
					// Uses SupplErrorCode if it is not zero and ErrorCode otherwise.
					pop3Events.FireAuthFailed(method, ex.SupplErrorCode!=0 ? ex.SupplErrorCode : ex.ErrorCode, ex.Message, pop3Client.LastReply, retry);
					if (!aT.qm(retry))
					{
						zq.kW(ex);
					}
				}
				catch (Exception ex)
				{
					zq.kW(ex);
				}
			}
		}
		finally
		{
			hideCredentials = false;
		}
	}
	/// <summary>
	/// Starts each connection from a clean state: the current message is released, the server info
	/// and message list are cleared, and the transcript is reset. A new client is then created with
	/// the logging, error and progress handlers attached. CreateClient must run before Open.
	/// </summary>
	protected  void CreateClient(String  address, int port)
	{
		object obj = currentMessage;
		aT.j(ref obj);
		currentMessage = (JdX)obj;
		serverInfo.U();
		messageList.Clear();
		sessionLogText = "";
		// With detail level 0 no transcript object is kept, so HandleLog writes nothing.
		if (sessionLogDetails == 0)
		{
			obj = sessionLog;
			aT.j(ref obj);
			sessionLog = (SBStringList.TElStringList)obj;
		}
		else
		{
			if (sessionLog ==  null)
			{
				sessionLog = new SBStringList.TElStringList();
			}
			else
			{
				sessionLog.Clear();
			}
		}
		pop3Client = new SBPOP3Client.TElPOP3Client();
		P((TElCustomSimpleSSLClient)pop3Client);
		pop3Client.OnError += HandleError;
		pop3Client.OnLog += HandleLog;
		pop3Client.OnProgress += HandleProgress;
		pop3Client.Address = address;
		pop3Client.AutoCAPA = SBPOP3Client.TSBPOP3AutoCAPAMode.capaBoth;
		pop3Client.MaxLineLength = maxLineLength;
		pop3Client.Port = port;
		e((TElCustomSimpleSSLClient)pop3Client);
		// Mode 0 chooses from the port: 995, the standard POP3S port, gets implicit TLS, and any
		// other port is plain. Mode 1 is always plain, mode 2 uses STARTTLS-style explicit TLS,
		// and mode 3 uses implicit TLS.
		switch (faz.Q)
		{
			case 0:
			{
				if (port == 995)
				{
					pop3Client.UseSSL = true;
					pop3Client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
				}
				else
				{
					pop3Client.UseSSL = false;
				}
				break;
			}
			case 1:
			{
				pop3Client.UseSSL = false;
				break;
			}
			case 2:
			{
				pop3Client.UseSSL = true;
				pop3Client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
				break;
			}
			case 3:
			{
				pop3Client.UseSSL = true;
				pop3Client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
				break;
			}
		}
		base.e();
	}
	protected  void CheckConnected()
	{
		if (pop3Client ==  null)
		{
			aT.Ed(1048579,"The client is not connected");
		}
	}
	/// <summary>
	/// Lists only the SASL mechanisms from the server's capabilities that the library can create a
	/// client for, then adds APOP and USER if the server supports them. For example, PLAIN plus an
	/// unknown mechanism, with APOP and USER supported, gives "PLAIN,APOP,USER".
	/// </summary>
	protected  String  GetSupportedAuthMethods()
	{
		String  result = "";
		String [] mechanisms = pop3Client.ExtSASLMechanisms;
		int last = (mechanisms != null ? mechanisms.Length : 0) - 1;
		for (int i = 0; i <= last; i++)
		{
			SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[i]);
			if (saslClient !=  null)
			{
				object obj = saslClient;
				aT.j(ref obj);
				if (aT.a(result))
				{
					result = mechanisms[i];
				}
				else
				{
					result = result + "," + mechanisms[i];
				}
			}
		}
		if (pop3Client.ExtAPOPSupported)
		{
			if (aT.a(result))
			{
				result = "APOP";
			}
			else
			{
				result += ",APOP";
			}
		}
		if (pop3Client.ExtUSERSupported)
		{
			if (aT.a(result))
			{
				result = "USER";
			}
			else
			{
				result += ",USER";
			}
		}
		return result;
	}
	/// <summary>
	/// Does nothing when no client exists. The finally block copies the transcript into
	/// sessionLogText before releasing it, so ks can still return it after the session ends.
	/// </summary>
	protected  void CloseClient(bool silent)
	{
		if (pop3Client ==  null)
		{
			return;
		}
		serverInfo.U();
		messageList.Clear();
		try
		{
			fbd.Clear();
			pop3Client.Close(silent);
		}
		catch (Exception ex)
		{
			zq.kW(ex);
		}
		finally
		{
			object obj;
			if (sessionLog !=  null)
			{
				sessionLogText = sessionLog.Text;
				obj = sessionLog;
				aT.j(ref obj);
				sessionLog = (SBStringList.TElStringList)obj;
			}
			base.s();
			obj = pop3Client;
			aT.j(ref obj);
			pop3Client = (SBPOP3Client.TElPOP3Client)obj;
		}
	}
	/// <summary>
	/// The TLS callbacks below only pass through to pop3Events. Array parameters such as accept,
	/// abort and signedData let a handler send a value back.
	/// </summary>
	protected override void r(String  operation, String  hashAlgorithm, String  parameters, String  data, String [] signedData)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireExternalSign(operation,hashAlgorithm,parameters,data,signedData);
		}
	}
	protected override void m(String  serverHost, String  serverIP, bool[] accept)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSCertValidate(serverHost,serverIP,accept);
		}
	}
	protected override void Q(String  host, String  caNames)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSCertNeeded(host,caNames);
		}
	}
	protected override void l(String  host, String  hint)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSPSK(host,hint);
		}
	}
	protected override void F(String  host, bool[] abort)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSHandshake(host,abort);
		}
	}
	protected override void O(String  host, String  version, String  ciphersuite, byte[] connectionId, bool[] abort)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSEstablished(host,version,ciphersuite,connectionId,abort);
		}
	}
	protected override void El(String  host)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireTLSShutdown(host);
		}
	}
	/// <summary>
	/// Both values are joined with ";" into one notification.
	/// </summary>
	protected override void i(String  first, String  second)
	{
		if (pop3Events !=  null)
		{
			pop3Events.FireNotification("TLSExtensions.CertificateStatus",first + ";" + second);
		}
	}
	/// <summary>
	/// Registered with fbf in the constructor. This counter and the one below return 0 while no
	/// client exists.
	/// </summary>
	protected  long GetBytesSent(Object sender)
	{
		if (pop3Client ==  null)
		{
			return 0;
		}
		return pop3Client.TotalBytesSent;
	}
	protected  long GetBytesReceived(Object sender)
	{
		if (pop3Client ==  null)
		{
			return 0;
		}
		return pop3Client.TotalBytesReceived;
	}
	protected  void HandleProgress(Object sender, long total, long current, ref bool cancel)
	{
		if (pop3Events ==  null)
		{
			return;
		}
		// cancel goes into cancelHolder through aT.qg, and afterwards it is reassigned from
		// aT.qm(cancelHolder).
		bool[] cancelHolder = aT.qg(cancel);
		pop3Events.FireProgress(total,current,cancelHolder);
		cancel = aT.qm(cancelHolder);
	}
	protected  void HandleError(Object sender, int errorCode, bool fatal, bool remote)
	{
		if (pop3Events !=  null)
		{
			// Only the error code is passed on, with an empty message; fatal and remote are
			// dropped.
			pop3Events.FireError(errorCode,"");
		}
	}
	/// <summary>
	/// Builds the "C:" and "S:" transcript and the Command, CommandReply and CommandReplyData
	/// events. The first server line after each command is the reply, and any further lines are
	/// reply data.
	/// </summary>
	protected  void HandleLog(Object sender, SBPOP3Client.TSBPOP3LogDirection direction, String  line)
	{
		if (pop3Events ==  null && sessionLog ==  null)
		{
			return;
		}
		String  entry;
		if (direction == SBPOP3Client.TSBPOP3LogDirection.ldRequest)
		{
			replyStarted = false;
			// At detail level 2 login commands are logged in full. Otherwise USER, PASS and APOP
			// keep only the keyword. "AUTH PLAIN <data>" becomes "AUTH PLAIN [hidden]", while
			// "AUTH PLAIN" with no data stays as it is.
			if (hideCredentials && sessionLogDetails != 2)
			{
				entry = "";
				if (SBStrUtils.__Global.StringStartsWith(line,"USER ",true))
				{
					entry = "USER [hidden]";
				}
				else if (SBStrUtils.__Global.StringStartsWith(line,"PASS ",true))
				{
					entry = "PASS [hidden]";
				}
				else if (SBStrUtils.__Global.StringStartsWith(line,"APOP ",true))
				{
					entry = "APOP [hidden]";
				}
				else if (SBStrUtils.__Global.StringStartsWith(line,"AUTH ",true))
				{
					String [] parts = SBStrUtils.__Global.StringSplit(line,' ',true);
					int partCount = parts != null ? parts.Length : 0;
					if (partCount == 2)
					{
						entry = line;
					}
					else
					{
						entry = parts[0] + " " + parts[1] + " " + "[hidden]";
					}
				}
				if (!aT.a(entry))
				{
					lastCommand = entry;
				}
				else
				{
					// Any other non-empty line sent during login, such as a SASL continuation
					// line, is logged as "[hidden]", and lastCommand keeps the previous masked
					// command.
					if (!aT.a(line))
					{
						entry = "[hidden]";
					}
				}
			}
			else
			{
				lastCommand = line;
				entry = line;
				if (SBStrUtils.__Global.StringStartsWith(line,"RETR ",true))
				{
					// A RETR command starts the byte count for the message body that follows.
					messageDataSize = 0;
				}
			}
			if (sessionLog !=  null)
			{
				sessionLog.Add("C: " + entry);
			}
			if (pop3Events !=  null)
			{
				pop3Events.FireCommand(entry);
			}
		}
		else
		{
			if (!replyStarted)
			{
				replyStarted = true;
				if (sessionLog !=  null)
				{
					sessionLog.Add("S: " + line);
				}
				if (pop3Events !=  null)
				{
					pop3Events.FireCommandReply(lastCommand,line);
				}
			}
			else
			{
				if (sessionLog !=  null)
				{
					// While a body is being counted, its lines are not logged. Each line adds its
					// length plus 2 for CRLF, so the lines "abc" and "hello" add 5 + 7 = 12. The
					// "." terminator then logs the total and stops the count.
					if (messageDataSize < 0)
					{
						sessionLog.Add("S: " + line);
					}
					else
					{
						if (line == ".")
						{
							entry = "S: [message data " + aT.qj(messageDataSize) + " bytes]";
							sessionLog.Add(entry);
							sessionLog.Add("S: " + line);
							messageDataSize = -1;
						}
						else
						{
							messageDataSize = messageDataSize + ((line != null ? line.Length : 0) + 2);
						}
					}
				}
				if (pop3Events !=  null)
				{
					pop3Events.FireCommandReplyData(lastCommand,line);
				}
			}
		}
	}
	/// <summary>
	/// Normalizes a comma-separated list: blank items are dropped and names are made upper case.
	/// APOP and USER are accepted as they are; any other name must be one the library can create a
	/// SASL client for. For example, " plain, ,apop" becomes "PLAIN,APOP". If nothing is left,
	/// error 1048577 is raised.
	/// </summary>
	protected  String  ValidateAuthMethods(String  value)
	{
		String  method = SBStrUtils.__Global.StringTrim(value);
		if (aT.a(method))
		{
			aT.Ed(1048577,"No authentication method(s) specified");
		}
		String [] methods = SBStrUtils.__Global.StringSplit(method,',',true);
		int count = methods != null ? methods.Length : 0;
		String  result = "";
		int last = count - 1;
		for (int i = 0; i <= last; i++)
		{
			method = SBStrUtils.__Global.StringTrim(methods[i]);
			if (aT.a(method))
			{
				continue;
			}
			if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method,"APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method,"USER"))
			{
				SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(method);
				if (saslClient ==  null)
				{
					aT.T(1048577,"The following authentication method is not supported: {0}",new object[]{method});
				}
				object obj = saslClient;
				aT.j(ref obj);
			}
			if (aT.a(result))
			{
				result = SBStrUtils.__Global.StringToUpper(method);
			}
			else
			{
				result = result + "," + SBStrUtils.__Global.StringToUpper(method);
			}
		}
		if (aT.a(result))
		{
			aT.Ed(1048577,"No authentication method(s) specified");
		}
		return result;
	}
	/// <summary>
	/// Maps "none" to 0, an empty value or "default" to 1, and "full" to 2. Any other text goes to
	/// aT.Ed with code 1048580.
	/// </summary>
	protected  int ParseSessionLogDetails(String  value)
	{
		if (aT.EW(value,"none"))
		{
			return 0;
		}
		else
		{
			if (aT.a(value) || aT.EW(value,"default"))
			{
				return 1;
			}
			else
			{
				if (aT.EW(value,"full"))
				{
					return 2;
				}
				else
				{
					aT.Ed(1048580,"Invalid value");
				}
			}
		}
		return 0;
	}
	protected  String  SessionLogDetailsToString(int value)
	{
		switch (value)
		{
			case 0:
			{
				return "none";
			}
			case 1:
			{
				return "default";
			}
			case 2:
			{
				return "full";
			}
		}
		return "";
	}
	/// <summary>
	/// Reads the settings this class owns; any other name goes to the base class. Values are
	/// formatted through the converter returned by xT.
	/// </summary>
	protected override String  EQ(String  name)
	{
		if (aT.EW(name,"Authentications"))
		{
			return authMethods;
		}
		else
		{
			if (aT.EW(name,"MaxLineLength"))
			{
				return xT().xA((long) maxLineLength);
			}
			else
			{
				if (aT.EW(name,"RequestUIDs"))
				{
					return xT().xA(requestUIDs);
				}
				else
				{
					if (aT.EW(name,"SessionLogDetails"))
					{
						return SessionLogDetailsToString(sessionLogDetails);
					}
					else
					{
						if (aT.EW(name,"TempPath"))
						{
							return xT().xA(tempPath);
						}
						else
						{
							return base.EQ(name);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Writes the same settings as EQ. Authentications is checked by ValidateAuthMethods before it
	/// is stored.
	/// </summary>
	protected override void S(String  name, String  value)
	{
		if (aT.EW(name,"Authentications"))
		{
			authMethods = ValidateAuthMethods(value);
		}
		else
		{
			if (aT.EW(name,"MaxLineLength"))
			{
				maxLineLength = xT().K(value);
			}
			else
			{
				if (aT.EW(name,"RequestUIDs"))
				{
					requestUIDs = xT().q(value);
				}
				else
				{
					if (aT.EW(name,"SessionLogDetails"))
					{
						sessionLogDetails = ParseSessionLogDetails(value);
					}
					else
					{
						if (aT.EW(name,"TempPath"))
						{
							tempPath = xT().L(value);
						}
						else
						{
							base.S(name,value);
						}
					}
				}
			}
		}
	}
	protected override void xN()
	{
		base.xN();
		ResetState();
	}
	/// <summary>
	/// Registers the byte counters, creates an empty message list and server info, and then applies
	/// the defaults in ResetState.
	/// </summary>
	public JsN(Object owner, Object parameters)
		: base(owner, parameters)
	{
		if (owner is JsP)
		{
			pop3Events = (JsP)owner;
		}
		pop3Client =  null;
		sessionLog =  null;
		currentMessage = null;
		messageList = new Jsk();
		serverInfo = new Jsi();
		fbf.aX(new TotalBytesHandler(GetBytesSent));
		fbf.aN(new TotalBytesHandler(GetBytesReceived));
		ResetState();
	}
	/// <summary>
	/// The fields are released in finally, so they are released even if closing the client throws.
	/// </summary>
	public override void xC()
	{
		try
		{
			CloseClient(true);
		}
		finally
		{
			object obj = serverInfo;
			aT.j(ref obj);
			serverInfo = (Jsi)obj;
			obj = currentMessage;
			aT.j(ref obj);
			currentMessage = (JdX)obj;
			obj = messageList;
			aT.j(ref obj);
			messageList = (Jsk)obj;
			base.xC();
		}
	}
	/// <summary>
	/// Rejects an empty address and an existing session. If Open fails, the partly built client is
	/// closed quietly before the error is passed on, so a later o call is not refused as already
	/// connected. Authentication runs only after the AfterConnect hook.
	/// </summary>
	public  void o(String  address, int port)
	{
		if (aT.a(address))
		{
			aT.Ed(1048577,"No address specified");
		}
		if (pop3Client != null)
		{
			aT.Ed(1048579,"The component is already connected");
		}
		CreateClient(address,port);
		U(0,"POP3Client.BeforeConnect.Client",pop3Client);
		try
		{
			pop3Client.Open();
		}
		catch (Exception ex)
		{
			try { CloseClient(true); } catch (Exception) { }
			zq.kW(ex);
		}
		UpdateTunnelResponses();
		serverInfo.kJ(pop3Client);
		U(0,"POP3Client.AfterConnect.Client",pop3Client);
		Authenticate();
		U(0,"POP3Client.AfterLogin.Client",pop3Client);
	}
	/// <summary>
	/// The entry at list position index supplies the message number sent to the server. The entry
	/// is then removed from the local list.
	/// </summary>
	public  void P(int index)
	{
		CheckConnected();
		int messageIndex = messageList.U(index).e();
		pop3Client.DeleteMessage(messageIndex);
		messageList.RemoveAt(index);
	}
	public  void U()
	{
		CloseClient(false);
	}
	/// <summary>
	/// Rebuilds messageList from the server's size list. The list is cleared before the connection
	/// check, so it is empty even when that check fails. UIDs are fetched only when requestUIDs is
	/// set and the server supports UIDL; they are matched to entries by position.
	/// </summary>
	public  void j()
	{
		SBPOP3Client.TSBPOP3MessageSize[] sizes = null;
		SBPOP3Client.TSBPOP3MessageID[] ids = null;
		messageList.Clear();
		CheckConnected();
		try
		{
			pop3Client.GetMessageList(ref sizes);
		}
		catch (Exception ex)
		{
			zq.kW(ex);
		}
		int last = (sizes != null ? sizes.Length : 0) - 1;
		for (int i = 0; i <= last; i++)
		{
			JsM entry = new JsM();
			entry.I(sizes[i].Index);
			entry.a(sizes[i].Size);
			messageList.h(entry);
		}
		if (requestUIDs && pop3Client.ExtUIDLSupported)
		{
			pop3Client.GetMessageIDList(ref ids);
			last = (ids != null ? ids.Length : 0) - 1;
			for (int i = 0; i <= last; i++)
			{
				messageList.U(i).X(ids[i].ID);
			}
		}
	}
	public  void M()
	{
		CheckConnected();
		pop3Client.Ping();
	}
	/// <summary>
	/// Writes the message at position index to the stream that zq.s returns for fileName. aY
	/// exceptions are rethrown as they are; any other exception goes to zq.kW.
	/// </summary>
	public  void b(int index, String  fileName)
	{
		CheckConnected();
		try
		{
			Stream stream = zq.s(fileName);
			try
			{
				pop3Client.ReceiveMessage(messageList.U(index).e(), stream);
			}
			finally
			{
				object obj = stream;
				aT.j(ref obj);
			}
		}
		catch (aY)
		{
			throw;
		}
		catch (Exception ex)
		{
			zq.kW(ex);
		}
	}
	/// <summary>
	/// Downloads and parses the message at index into currentMessage, after releasing any earlier
	/// message. When tempPath is set, the data goes through a file in tempPath named with a new
	/// GUID, and aT.qT is called with that name even if the download or parsing fails. Otherwise
	/// the data goes into memory.
	/// </summary>
	public  void j(int index)
	{
		object obj = currentMessage;
		aT.j(ref obj);
		currentMessage = (JdX)obj;
		CheckConnected();
		JeH parser;
		if (!aT.a(tempPath))
		{
			String  fileName = SBStrUtils.__Global.PathConcatenate(tempPath,SBUtils.__Global.GenerateGUID());
			try
			{
				b(index,fileName);
				parser = new JeH(null,null);
				try
				{
					parser.le(fileName);
					Y(parser.Kv());
				}
				finally
				{
					obj = parser;
					aT.j(ref obj);
				}
			}
			finally
			{
				aT.qT(fileName);
			}
		}
		else
		{
			Stream stream = new MemoryStream();
			try
			{
				P(index,stream);
				// The stream has to be rewound, because after writing its position is at the end
				// and parsing would see no data.
				SBStreams.__Global.StreamRewind(stream);
				parser = new JeH(null,null);
				try
				{
					parser.lk(stream);
					Y(parser.Kv());
				}
				finally
				{
					obj = parser;
					aT.j(ref obj);
				}
			}
			finally
			{
				obj = stream;
				aT.j(ref obj);
			}
		}
	}
	public  void P(int index, Stream stream)
	{
		CheckConnected();
		try
		{
			pop3Client.ReceiveMessage(messageList.U(index).e(), stream);
		}
		catch (Exception ex)
		{
			zq.kW(ex);
		}
	}
	public  byte[] U(int index)
	{
		CheckConnected();
		byte[] result = null;
		try
		{
			Stream stream = new MemoryStream();
			try
			{
				pop3Client.ReceiveMessage(messageList.U(index).e(), stream);
				result = zq.j(stream);
			}
			finally
			{
				object obj = stream;
				aT.j(ref obj);
			}
		}
		catch (aY)
		{
			throw;
		}
		catch (Exception ex)
		{
			zq.kW(ex);
		}
		return result;
	}
	/// <summary>
	/// The list is reloaded because P removed deleted entries from the local list.
	/// </summary>
	public  void c()
	{
		CheckConnected();
		pop3Client.Undelete();
		j();
	}
	public  String  L()
	{
		return oauthToken;
	}
	public  JdX X()
	{
		return currentMessage;
	}
	public  Jsk h()
	{
		return messageList;
	}
	public  String  v()
	{
		return userPassword;
	}
	public  Jsi kf()
	{
		return serverInfo;
	}
	/// <summary>
	/// Returns the live transcript while it exists; otherwise it returns the text saved by
	/// CloseClient, or "" after CreateClient at detail level 0.
	/// </summary>
	public  String  ks()
	{
		if (sessionLog !=  null)
		{
			sessionLogText = sessionLog.Text;
		}
		return sessionLogText;
	}
	public  String  ke()
	{
		return userName;
	}
	public  void v(String  value)
	{
		oauthToken = value;
	}
	/// <summary>
	/// Passing the current object does nothing, and null releases it. Otherwise ES is called on
	/// currentMessage, created first if needed, so the caller's object itself is never stored.
	/// </summary>
	public  void Y(JdX message)
	{
		if (ReferenceEquals(message, currentMessage))
		{
			return;
		}
		if (message ==  null)
		{
			object obj = currentMessage;
			aT.j(ref obj);
			currentMessage = (JdX)obj;
		}
		else
		{
			if (currentMessage ==  null)
			{
				currentMessage = new JdX();
			}
			currentMessage.ES(message);
		}
	}
	/// <summary>
	/// Also updates a live client, but Authenticate sets the client password again for each
	/// attempt.
	/// </summary>
	public  void D(String  value)
	{
		userPassword = value;
		if (pop3Client !=  null)
		{
			pop3Client.Password = value;
		}
	}
	public  void L(String  value)
	{
		userName = value;
		if (pop3Client !=  null)
		{
			pop3Client.Username = value;
		}
	}
	public override aN.sd xT()
	{
		return JsN.HJ.s;
	}
	/// <summary>
	/// Compares each item through aT.EW. This method and IsMethodSupported have the same body.
	/// </summary>
	private  bool ListContains(String  name, String [] list)
	{
		bool found = true;
		int last = (list != null ? list.Length : 0) - 1;
		for (int i = 0; i <= last; i++)
		{
			if (aT.EW(name,list[i]))
			{
				return found;
			}
		}
		return false;
	}
	private  bool IsMethodSupported(String  name, String [] list)
	{
		bool found = true;
		int last = (list != null ? list.Length : 0) - 1;
		for (int i = 0; i <= last; i++)
		{
			if (aT.EW(name,list[i]))
			{
				return found;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the first preferred name that is in supported, or "" if none matches.
	/// </summary>
	private  String  SelectMethod(String [] preferred, String [] supported)
	{
		int last = (preferred != null ? preferred.Length : 0) - 1;
		for (int i = 0; i <= last; i++)
		{
			if (IsMethodSupported(preferred[i],supported))
			{
				String  method = preferred[i];
				return method;
			}
		}
		return "";
	}
	/// <summary>
	/// Factory that xT returns through the shared instance s; p creates a new JsN for an owner.
	/// </summary>
	public class HJ : Jfw.sV
	{
		internal static readonly JsN.HJ s = new JsN.HJ();
		public HJ() { }
		public override Type xH()
		{
			return typeof(JsN);
		}
		public override Object p(Object owner, Object parameters)
		{
			return new JsN(owner,parameters);
		}
		public override void xd()
		{
			base.xd();
		}
		public override void xS()
		{
			base.xS();
		}
	}
}
}
