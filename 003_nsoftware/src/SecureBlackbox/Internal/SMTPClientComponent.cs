/*
 * Drives one SMTP session through a client object created per connection. Connect builds the
 * client from the stored settings, opens it, snapshots the server's capabilities, and logs in when
 * ForceLogin, a username or a token calls for it. The Send methods then push message bytes through
 * the client. Client callbacks feed a session log, with authentication payloads masked, and an
 * optional event sink supplied as the owner. Named configuration strings are parsed into fields,
 * most of which reach the client only in SetupClient. CloseClient tears everything down, keeps a
 * text snapshot of the log and nulls the client, which is the disconnected state.
 */
using System;
using System.IO;
using SBSASL;
using SBSMTPClient;
using SBStringList;

namespace SecureBlackbox.Internal
{
	public class SMTPClientComponent : TLSClientComponent
	{
		/// <summary>
		/// Null unless the owner passed to the constructor implements SMTPClientEventSink; every
		/// event forward checks it first.
		/// </summary>
		protected SMTPClientEventSink events;
		protected string oauthToken;
		protected string domain;
		/// <summary>
		/// Last command line sent outside message data; it labels replies in FireCommandReply and
		/// is checked for DATA or BDAT.
		/// </summary>
		protected string lastCommand;
		/// <summary>
		/// Set when DATA or a BDAT command is sent; while it is set, outgoing bytes are treated as
		/// message content rather than commands.
		/// </summary>
		protected bool inDataTransfer;
		/// <summary>
		/// Set by every received reply and cleared by every command sent, so HandleReceived can
		/// tell the first reply after DATA from the one that follows the message.
		/// </summary>
		protected bool replyReceived;
		protected MailMessageData message;
		/// <summary>
		/// Running count of message bytes in the current transfer, kept only while a session log
		/// exists.
		/// </summary>
		protected long dataBytesSent;
		protected string password;
		protected SMTPServerInfo serverInfo;
		/// <summary>
		/// Text snapshot of the log, refreshed by GetSessionLog and by CloseClient before the line
		/// list is freed.
		/// </summary>
		protected string sessionLog;
		protected string username;
		protected bool authenticating;
		protected string authentications;
		protected int binaryChunkSize;
		protected bool binaryMode;
		/// <summary>
		/// Bit set built by ParseDSNOptions: 1 SUCCESS, 2 FAILURE, 4 DELAY.
		/// </summary>
		protected short dsnOptions;
		/// <summary>
		/// 1 means FULL and 2 means HEADERS, as mapped by ParseDSNReturnInfo.
		/// </summary>
		protected short dsnReturnType;
		protected bool forceLogin;
		protected bool removeBcc;
		protected int sendBufferSize;
		/// <summary>
		/// 0 keeps no log, 1 logs with authentication lines masked, 2 logs them unmasked.
		/// </summary>
		protected int sessionLogDetails;
		protected string tempPath;
		protected TElSMTPClient client;
		/// <summary>
		/// Null when sessionLogDetails is 0 or after CloseClient; the send and receive handlers
		/// append to it only when it exists.
		/// </summary>
		protected TElStringList sessionLogLines;

		/// <summary>
		/// Returns every setting to its default, closing any live client first and ignoring errors
		/// from that close; the default method list puts the SCRAM mechanisms first and PLAIN last.
		/// </summary>
		private void InitializeDefaults()
		{
			try
			{
				CloseClient(true);
			}
			catch (Exception)
			{
			}
			SetMessage(null);
			oauthToken = Utils.EmptyString();
			domain = Utils.EmptyString();
			lastCommand = Utils.EmptyString();
			inDataTransfer = false;
			replyReceived = false;
			password = Utils.EmptyString();
			sessionLog = Utils.EmptyString();
			username = Utils.EmptyString();
			authentications = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
			binaryChunkSize = 65536;
			binaryMode = false;
			dsnOptions = 0;
			dsnReturnType = 2;
			forceLogin = true;
			removeBcc = true;
			sendBufferSize = 1048576;
			sessionLogDetails = 1;
			tempPath = Utils.EmptyString();
		}

		protected void UpdateConnectionInfo()
		{
			// For proxy kind 3 the web tunnel response headers and body are copied into the proxy
			// settings before the connection info is refreshed.
			if (proxySettings.Kind == 3)
			{
				proxySettings.SetResponseHeaders(client.WebTunnelResponseHeaders.Text);
				proxySettings.SetResponseBody(client.WebTunnelResponseBody);
			}
			ConnectionInfoUtils.Update(client, connectionInfo);
		}

		/// <summary>
		/// Tries methods in the client's preference order against what the server offers, looping
		/// for as long as the AuthFailed handler sets its retry flag. Username, password, token and
		/// the method list are read again on each pass, so a handler that changes them before
		/// asking for a retry affects the next attempt. The authenticating flag stays set for the
		/// whole loop so HandleSent masks credentials in the log.
		/// </summary>
		protected void Authenticate()
		{
			string supported = GetSupportedAuthMethods();
			if (Utils.IsEmpty(supported))
				Utils.RaiseError(169990, "No authentication methods supported by both the client and the server");
			string[] serverMethods = SBStrUtils.__Global.StringSplit(supported, ',', true);
			string[] clientMethods;
			// With a token and server support, XOAUTH2 is put first in the method list unless
			// already listed; this change persists in the authentications field.
			if (!Utils.IsEmpty(oauthToken) && IsMethodInList("XOAUTH2", serverMethods))
			{
				clientMethods = SBStrUtils.__Global.StringSplit(authentications, ',', true);
				if (!ListContains("XOAUTH2", clientMethods))
					authentications = string.Concat("XOAUTH2,", authentications);
			}
			if (events != null)
				events.FireAuthStart(supported);
			client.AllowAuthentication = true;
			client.ForceAuthentication = forceLogin;
			authenticating = true;
			try
			{
				while (true)
				{
					clientMethods = SBStrUtils.__Global.StringSplit(authentications, ',', true);
					// Picks the first client method the server also lists: the default list
					// against a server offering "PLAIN,LOGIN" gives LOGIN.
					string method = SelectAuthMethod(clientMethods, serverMethods);
					client.Username = username;
					// All priorities and mechanisms are cleared before exactly one is enabled, so
					// each pass can only use the method chosen for it.
					client.Password = Utils.EmptyString();
					client.AuthPlainPriority = 0;
					client.AuthLoginPriority = 0;
					client.AuthSASLPriority = 0;
					client.ClearSASLMechanisms();
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN"))
					{
						client.AuthPlainPriority = 10;
						client.Password = password;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
					{
						client.AuthLoginPriority = 10;
						client.Password = password;
					}
					else
					{
						client.AuthSASLPriority = 10;
						client[method] = true;
						client.set_SASLMechanismPriorities(method, 10);
						// XOAUTH2 sends the token where other methods send the password.
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "XOAUTH2"))
							client.Password = oauthToken;
						else
							client.Password = password;
					}
					try
					{
						CallHook(0, "SMTPClient.BeforeLogin.Client", client);
						client.Login();
						serverInfo.Load(client);
						if (events != null)
							events.FireAuthSucceeded(method);
						return;
					}
					catch (SBBaseClasses.ESecureBlackboxError ex)
					{
						// With no event sink there is nobody to ask about retrying, so the error
						// goes straight to Helpers.HandleException.
						if (events == null)
							Helpers.HandleException(ex);
						bool[] retry = Utils.MakeRef(false);
						int errorCode;
						// A nonzero supplementary error code is reported in preference to the main
						// one.
						if (ex.SupplErrorCode != 0)
							errorCode = ex.SupplErrorCode;
						else
							errorCode = ex.ErrorCode;
						events.FireAuthFailed(method, errorCode, ex.Message, client.LastReply, retry);
						// Only an explicit retry from the handler loops back; otherwise the error
						// is handed to Helpers.HandleException.
						if (!Utils.GetRef(retry))
							Helpers.HandleException(ex);
					}
					catch (Exception ex)
					{
						// Errors of any other type are never retried.
						Helpers.HandleException(ex);
					}
				}
			}
			finally
			{
				authenticating = false;
			}
		}

		/// <summary>
		/// Resets per-session state and builds a fresh client from the stored settings, so settings
		/// changed later reach the client only on the next Connect.
		/// </summary>
		protected void SetupClient(string address, int port)
		{
			authenticating = false;
			lastCommand = Utils.EmptyString();
			inDataTransfer = false;
			replyReceived = false;
			sessionLog = Utils.EmptyString();
			// Log level 0 frees any existing list so no lines are recorded; otherwise the list is
			// created or emptied for the new session.
			if (sessionLogDetails == 0)
			{
				object obj = sessionLogLines;
				Utils.FreeAndNil(ref obj);
				sessionLogLines = (TElStringList)obj;
			}
			else if (sessionLogLines == null)
				sessionLogLines = new TElStringList();
			else
				sessionLogLines.Clear();
			client = new TElSMTPClient();
			AttachClient(client);
			client.OnError += new SBUtils.TSBErrorEvent(HandleError);
			client.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			client.OnReceived += new SBUtils.TSBReceivedTextDataEvent(HandleReceived);
			client.OnSent += new SBUtils.TSBSentTextDataEvent(HandleSent);
			client.Address = address;
			client.AllowBinaryMode = binaryMode;
			client.BinaryChunkSize = binaryChunkSize;
			client.Domain = domain;
			client.DSNOptions = dsnOptions;
			client.DSNReturnType = dsnReturnType;
			client.Port = port;
			client.RemoveBCC = removeBcc;
			client.SendBufferSize = sendBufferSize;
			ApplyTLSSettings(client);
			// Mode 0 chooses by port: 465 gets implicit TLS, 587 explicit TLS, and any other port
			// none. Modes 1, 2 and 3 force no TLS, explicit TLS and implicit TLS.
			switch (tlsSettings.TLSMode)
			{
				case 0:
					if (port == 465)
					{
						client.UseSSL = true;
						client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else if (port == 587)
					{
						client.UseSSL = true;
						client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					}
					else
						client.UseSSL = false;
					break;
				case 1:
					client.UseSSL = false;
					break;
				case 2:
					client.UseSSL = true;
					client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				case 3:
					client.UseSSL = true;
					client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
			}
			ApplyConnectionSettings();
		}

		protected void CheckConnected()
		{
			if (client == null)
				Utils.RaiseError(1048579, "The client is not connected");
		}

		/// <summary>
		/// Lists each advertised SASL mechanism that CreateSASLClient can instantiate, freeing the
		/// probe at once, then appends LOGIN and PLAIN if advertised. A server offering CRAM-MD5,
		/// an unknown mechanism and AUTH LOGIN gives "CRAM-MD5,LOGIN".
		/// </summary>
		protected string GetSupportedAuthMethods()
		{
			string result = Utils.EmptyString();
			string[] mechanisms = client.ExtSASLMechanisms;
			int count = mechanisms != null ? mechanisms.Length : 0;
			for (int i = 0; i < count; i++)
			{
				TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(mechanisms[i]);
				if (sasl != null)
				{
					object obj = sasl;
					Utils.FreeAndNil(ref obj);
					if (Utils.IsEmpty(result))
						result = mechanisms[i];
					else
						result = result + "," + mechanisms[i];
				}
			}
			if (client.ExtensionAuthLoginSupported)
			{
				if (Utils.IsEmpty(result))
					result = "LOGIN";
				else
					result += ",LOGIN";
			}
			if (client.ExtensionAuthPlainSupported)
			{
				if (Utils.IsEmpty(result))
					result = "PLAIN";
				else
					result += ",PLAIN";
			}
			return result;
		}

		/// <summary>
		/// Returns at once when no client exists. The finally block runs even if closing fails, so
		/// the client is always nulled and the state reset.
		/// </summary>
		protected void CloseClient(bool silent)
		{
			if (client == null)
				return;
			serverInfo.Reset();
			try
			{
				try
				{
					dataBuffers.Clear();
					client.Close(silent);
				}
				catch (Exception ex)
				{
					Helpers.HandleException(ex);
				}
			}
			finally
			{
				lastCommand = Utils.EmptyString();
				inDataTransfer = false;
				replyReceived = false;
				object obj;
				if (sessionLogLines != null)
				{
					// The log text is captured before the list is freed so GetSessionLog still
					// returns it after disconnecting.
					sessionLog = sessionLogLines.Text;
					obj = sessionLogLines;
					Utils.FreeAndNil(ref obj);
					sessionLogLines = (TElStringList)obj;
				}
				ReleaseClient();
				obj = client;
				Utils.FreeAndNil(ref obj);
				client = (TElSMTPClient)obj;
			}
		}

		/// <summary>
		/// This and the following Do overrides forward library callbacks to the event sink and do
		/// nothing when no sink is set.
		/// </summary>
		protected override void DoExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (events != null)
				events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}

		protected override void DoTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (events != null)
				events.FireTLSCertValidate(serverHost, serverIP, accept);
		}

		protected override void DoTLSCertNeeded(string host, string caNames)
		{
			if (events != null)
				events.FireTLSCertNeeded(host, caNames);
		}

		protected override void DoTLSPSK(string host, string hint)
		{
			if (events != null)
				events.FireTLSPSK(host, hint);
		}

		protected override void DoTLSHandshake(string serverHost, bool[] abort)
		{
			if (events != null)
				events.FireTLSHandshake(serverHost, abort);
		}

		protected override void DoTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (events != null)
				events.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}

		protected override void DoTLSShutdown(string host)
		{
			if (events != null)
				events.FireTLSShutdown(host);
		}

		protected override void DoCertificateStatus(string host, string status)
		{
			if (events != null)
				events.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}

		/// <summary>
		/// These byte counters report 0 while no client exists and otherwise read the current
		/// client's totals.
		/// </summary>
		protected long GetBytesSent(object sender)
		{
			if (client == null)
				return 0L;
			return client.TotalBytesSent;
		}

		protected long GetBytesReceived(object sender)
		{
			if (client == null)
				return 0L;
			return client.TotalBytesReceived;
		}

		protected void HandleProgress(object sender, long total, long current, ref bool cancel)
		{
			if (events == null)
				return;
			// The cancel flag goes through a one-element array so the handler can set it; the
			// result is copied back to the ref parameter.
			bool[] cancelRef = Utils.MakeRef(cancel);
			events.FireProgress(total, current, cancelRef);
			cancel = Utils.GetRef(cancelRef);
		}

		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (events != null)
				events.FireError(errorCode, "");
		}

		/// <summary>
		/// Logs a server reply with "S: ", after stripping one trailing CRLF.
		/// </summary>
		protected void HandleReceived(object sender, byte[] data)
		{
			if (events == null && sessionLogLines == null)
				return;
			// The first reply after DATA leaves the flag set; the next reply, after the message
			// has been sent, ends the transfer, because data sends never clear replyReceived.
			if (inDataTransfer && replyReceived)
				inDataTransfer = false;
			replyReceived = true;
			string text = SBUtils.__Global.StringOfBytes(data);
			if (SBStrUtils.__Global.StringEndsWith(text, "\r\n"))
			{
				int length = text != null ? text.Length : 0;
				text = SBStrUtils.__Global.StringSubstring(text, Utils.StringStartIndex(), length - 2);
			}
			if (sessionLogLines != null)
				sessionLogLines.Add("S: " + text);
			if (events != null)
				events.FireCommandReply(lastCommand, text);
		}

		/// <summary>
		/// Outgoing bytes are either message content, summarised in the log, or command lines,
		/// logged with "C: " and possibly masked.
		/// </summary>
		protected void HandleSent(object sender, byte[] data)
		{
			if (events == null && sessionLogLines == null)
				return;
			string text;
			if (inDataTransfer)
			{
				text = SBUtils.__Global.StringOfBytes(data);
				if (sessionLogLines != null)
				{
					int length = data != null ? data.Length : 0;
					// A chunk ending in CRLF, dot, CRLF closes the message, and the 3 bytes of the
					// dot line are not counted. A 100-byte final chunk adds 97 before the total
					// and a separate "C: ." line are logged.
					if (SBStrUtils.__Global.StringEndsWith(text, "\r\n.\r\n"))
					{
						dataBytesSent = dataBytesSent + (length - 3);
						sessionLogLines.Add("C: [message data " + Utils.LongToString(dataBytesSent) + " bytes]");
						sessionLogLines.Add("C: .");
					}
					else
						dataBytesSent = dataBytesSent + length;
				}
				if (events != null)
					events.FireCommandData(lastCommand, text);
			}
			else
			{
				text = SBUtils.__Global.StringOfBytes(data);
				if (SBStrUtils.__Global.StringEndsWith(text, "\r\n"))
				{
					int length = text != null ? text.Length : 0;
					text = SBStrUtils.__Global.StringSubstring(text, Utils.StringStartIndex(), length - 2);
				}
				// Unless the log level is 2, credentials are masked while authenticating. "AUTH
				// <method> <data>" keeps its first two words, and any other non-empty line, such
				// as a SASL response, becomes "[hidden]" without updating lastCommand.
				if (authenticating && sessionLogDetails != 2)
				{
					if (!Utils.IsEmpty(text))
					{
						if (SBStrUtils.__Global.StringStartsWith(text, "AUTH ", true))
						{
							string[] parts = SBStrUtils.__Global.StringSplit(text, ' ', true);
							int partCount = parts != null ? parts.Length : 0;
							if (partCount == 3)
								text = string.Concat(new string[] { parts[0], " ", parts[1], " ", "[hidden]" });
							lastCommand = text;
						}
						else
							text = "[hidden]";
					}
				}
				else
					lastCommand = text;
				if (sessionLogLines != null)
					sessionLogLines.Add("C: " + text);
				if (events != null)
					events.FireCommand(text);
				// Clearing this lets HandleReceived recognise the first reply to the command just
				// sent.
				replyReceived = false;
				// DATA or BDAT switches the following sends to message-content mode and restarts
				// the byte count.
				if (SBStrUtils.__Global.StringEquals(lastCommand, "DATA") || SBStrUtils.__Global.StringStartsWith(lastCommand, "BDAT "))
				{
					inDataTransfer = true;
					dataBytesSent = 0L;
				}
			}
		}

		/// <summary>
		/// Checks and canonicalises a comma-separated method list. Blank items are skipped, PLAIN
		/// and LOGIN are accepted as they are, any other name must be creatable by
		/// CreateSASLClient, and each name is uppercased, so " plain , scram-sha-1" gives
		/// "PLAIN,SCRAM-SHA-1". A list that is all blanks raises an error.
		/// </summary>
		protected string NormalizeAuthentications(string value)
		{
			string method = SBStrUtils.__Global.StringTrim(value);
			if (Utils.IsEmpty(method))
				Utils.RaiseError(1048577, "No authentication method(s) specified");
			string[] methods = SBStrUtils.__Global.StringSplit(method, ',', true);
			int count = methods != null ? methods.Length : 0;
			string result = Utils.EmptyString();
			for (int i = 0; i < count; i++)
			{
				method = SBStrUtils.__Global.StringTrim(methods[i]);
				if (Utils.IsEmpty(method))
					continue;
				if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
				{
					TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(method);
					if (sasl == null)
						Utils.RaiseErrorFormat(1048577, "The following authentication method is not supported: {0}", new object[] { method });
					object obj = sasl;
					Utils.FreeAndNil(ref obj);
				}
				if (Utils.IsEmpty(result))
					result = SBStrUtils.__Global.StringToUpper(method);
				else
					result = result + "," + SBStrUtils.__Global.StringToUpper(method);
			}
			if (Utils.IsEmpty(result))
				Utils.RaiseError(1048577, "No authentication method(s) specified");
			return result;
		}

		/// <summary>
		/// Combines SUCCESS, FAILURE and DELAY into bits 1, 2 and 4: "success, delay" gives 5, an
		/// empty string gives 0, and any other item raises an error.
		/// </summary>
		protected short ParseDSNOptions(string value)
		{
			short options = 0;
			string option = Utils.TrimString(value);
			if (Utils.IsEmpty(option))
				return options;
			string[] items = SBStrUtils.__Global.StringSplit(option, ',', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				option = Utils.TrimString(items[i]);
				if (Utils.SameText(option, "SUCCESS"))
					options |= 1;
				else if (Utils.SameText(option, "FAILURE"))
					options |= 2;
				else if (Utils.SameText(option, "DELAY"))
					options |= 4;
				else
					Utils.RaiseErrorFormat(1048577, "Unsupported DSN options value: {0}", new object[] { option });
			}
			return options;
		}

		/// <summary>
		/// "headers" maps to 2 and "full" to 1; anything else raises an error.
		/// </summary>
		protected short ParseDSNReturnInfo(string value)
		{
			string info = Utils.TrimString(value);
			short result;
			if (Utils.SameText(info, "headers"))
				result = 2;
			else if (Utils.SameText(info, "full"))
				result = 1;
			else
			{
				result = 1;
				Utils.RaiseErrorFormat(1048577, "Unsupported value for DSN return info: {0}", new object[] { info });
			}
			return result;
		}

		/// <summary>
		/// An empty string counts as "default" (1); unrecognised text raises an error.
		/// </summary>
		protected int ParseLogDetails(string value)
		{
			int result = 0;
			if (Utils.SameText(value, "none"))
				result = 0;
			else if (Utils.IsEmpty(value) || Utils.SameText(value, "default"))
				result = 1;
			else if (Utils.SameText(value, "full"))
				result = 2;
			else
				Utils.RaiseError(1048580, "Invalid value");
			return result;
		}

		/// <summary>
		/// Appends each set name with a trailing comma and then removes the last character: 5 gives
		/// "SUCCESS,DELAY," and then "SUCCESS,DELAY".
		/// </summary>
		protected string FormatDSNOptions(short options)
		{
			string result = Utils.EmptyString();
			if (options == 0)
				return result;
			if ((1 & options) > 0)
				result = string.Concat(result, "SUCCESS", ",");
			if ((2 & options) > 0)
				result = string.Concat(result, "FAILURE", ",");
			if ((4 & options) > 0)
				result = string.Concat(result, "DELAY", ",");
			int length = result != null ? result.Length : 0;
			return SBStrUtils.__Global.StringRemove(result, length - 1, 1);
		}

		/// <summary>
		/// Any value other than 1 formats as HEADERS.
		/// </summary>
		protected string FormatDSNReturnInfo(short returnType)
		{
			if (returnType == 1)
				return "FULL";
			return "HEADERS";
		}

		protected string FormatLogDetails(int details)
		{
			switch (details)
			{
				case 0:
					return "none";
				case 1:
					return "default";
				case 2:
					return "full";
				default:
					return "";
			}
		}

		/// <summary>
		/// Names are matched with Utils.SameText, and unknown ones go to the base class;
		/// SessionLogDetails is returned as its plain word without FormatValue.
		/// </summary>
		protected override string GetConfigValue(string name)
		{
			if (Utils.SameText(name, "Authentications"))
				return authentications;
			else if (Utils.SameText(name, "BinaryChunkSize"))
				return GetClassInfo().FormatValue((long)binaryChunkSize);
			else if (Utils.SameText(name, "BinaryMode"))
				return GetClassInfo().FormatValue(binaryMode);
			else if (Utils.SameText(name, "DSNOptions"))
				return GetClassInfo().FormatValue(FormatDSNOptions(dsnOptions));
			else if (Utils.SameText(name, "DSNReturnInfo"))
				return GetClassInfo().FormatValue(FormatDSNReturnInfo(dsnReturnType));
			else if (Utils.SameText(name, "ForceLogin"))
				return GetClassInfo().FormatValue(forceLogin);
			else if (Utils.SameText(name, "RemoveBCC"))
				return GetClassInfo().FormatValue(removeBcc);
			else if (Utils.SameText(name, "SendBufferSize"))
				return GetClassInfo().FormatValue((long)sendBufferSize);
			else if (Utils.SameText(name, "SessionLogDetails"))
				return FormatLogDetails(sessionLogDetails);
			else if (Utils.SameText(name, "TempPath"))
				return GetClassInfo().FormatValue(tempPath);
			else
				return base.GetConfigValue(name);
		}

		/// <summary>
		/// Values copied into the client in SetupClient take effect on the next Connect, while
		/// ForceLogin and SessionLogDetails are also read during a live session.
		/// </summary>
		protected override void SetConfigValue(string name, string value)
		{
			if (Utils.SameText(name, "Authentications"))
				authentications = NormalizeAuthentications(GetClassInfo().ParseString(value));
			else if (Utils.SameText(name, "BinaryChunkSize"))
				binaryChunkSize = GetClassInfo().ParseInt(value);
			else if (Utils.SameText(name, "BinaryMode"))
				binaryMode = GetClassInfo().ParseBool(value);
			else if (Utils.SameText(name, "DSNOptions"))
				dsnOptions = ParseDSNOptions(GetClassInfo().ParseString(value));
			else if (Utils.SameText(name, "DSNReturnInfo"))
				dsnReturnType = ParseDSNReturnInfo(GetClassInfo().ParseString(value));
			else if (Utils.SameText(name, "ForceLogin"))
				forceLogin = GetClassInfo().ParseBool(value);
			else if (Utils.SameText(name, "RemoveBCC"))
				removeBcc = GetClassInfo().ParseBool(value);
			else if (Utils.SameText(name, "SendBufferSize"))
				sendBufferSize = GetClassInfo().ParseInt(value);
			else if (Utils.SameText(name, "SessionLogDetails"))
				sessionLogDetails = ParseLogDetails(value);
			else if (Utils.SameText(name, "TempPath"))
				tempPath = GetClassInfo().ParseString(value);
			else
				base.SetConfigValue(name, value);
		}

		protected override void ResetState()
		{
			base.ResetState();
			InitializeDefaults();
		}

		/// <summary>
		/// The byte-count getters are bound once here and read whichever client is current when
		/// called.
		/// </summary>
		public SMTPClientComponent(object owner, object parent) : base(owner, parent)
		{
			if (owner is SMTPClientEventSink)
				events = (SMTPClientEventSink)owner;
			client = null;
			sessionLogLines = null;
			message = null;
			serverInfo = new SMTPServerInfo();
			connectionInfo.SetBytesSentGetter(new Int64Getter(GetBytesSent));
			connectionInfo.SetBytesReceivedGetter(new Int64Getter(GetBytesReceived));
			InitializeDefaults();
		}

		/// <summary>
		/// The message and server info are freed even if closing the client fails.
		/// </summary>
		public override void Destroy()
		{
			try
			{
				CloseClient(true);
			}
			finally
			{
				object obj = message;
				Utils.FreeAndNil(ref obj);
				message = (MailMessageData)obj;
				obj = serverInfo;
				Utils.FreeAndNil(ref obj);
				serverInfo = (SMTPServerInfo)obj;
				base.Destroy();
			}
		}

		/// <summary>
		/// Only one connection at a time: a second Connect raises an error until Disconnect. If
		/// Open fails, the half-built client is closed silently and the original error goes to
		/// HandleException. Login follows when ForceLogin is set, which is the default, or a
		/// username or token is present.
		/// </summary>
		public void Connect(string address, int port)
		{
			if (client != null)
				Utils.RaiseError(1048579, "The component is already connected");
			SetupClient(address, port);
			CallHook(0, "SMTPClient.BeforeConnect.Client", client);
			try
			{
				client.Open();
			}
			catch (Exception ex)
			{
				try
				{
					CloseClient(true);
				}
				catch (Exception)
				{
				}
				Helpers.HandleException(ex);
			}
			UpdateConnectionInfo();
			serverInfo.Load(client);
			CallHook(0, "SMTPClient.AfterConnect.Client", client);
			if (forceLogin || !Utils.IsEmpty(username) || !Utils.IsEmpty(oauthToken))
				Authenticate();
		}

		public void Disconnect()
		{
			// Closes with silent false, unlike the silent close used by reset, destroy and a
			// failed Connect.
			CloseClient(false);
		}

		/// <summary>
		/// The file stream is freed whether or not sending succeeds; ComponentException passes
		/// through unchanged, and other errors go to HandleException.
		/// </summary>
		public void SendFile(string fileName)
		{
			if (Utils.IsEmpty(fileName))
				Utils.RaiseError(1048577, "The filename is not set");
			CheckConnected();
			try
			{
				Stream stream = Helpers.OpenFileStream(fileName);
				try
				{
					client.Send(stream);
				}
				finally
				{
					object obj = stream;
					Utils.FreeAndNil(ref obj);
				}
			}
			catch (ComponentException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Helpers.HandleException(ex);
			}
		}

		/// <summary>
		/// With TempPath set, the message is written to a file named by a new GUID in that folder,
		/// sent, and the file deleted afterwards even on failure; otherwise it is built in a memory
		/// stream.
		/// </summary>
		public void SendMessage()
		{
			if (message == null)
				Utils.RaiseError(1048578, "No mail message has been provided");
			CheckConnected();
			try
			{
				MailWriter writer;
				object obj;
				if (!Utils.IsEmpty(tempPath))
				{
					string tempFile = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
					try
					{
						writer = new MailWriter(null, null);
						try
						{
							writer.SetMessage(message);
							writer.SaveToFile(tempFile);
						}
						finally
						{
							obj = writer;
							Utils.FreeAndNil(ref obj);
						}
						SendFile(tempFile);
					}
					finally
					{
						Utils.DeleteFile(tempFile);
					}
				}
				else
				{
					Stream stream = new MemoryStream();
					try
					{
						writer = new MailWriter(null, null);
						try
						{
							writer.SetMessage(message);
							writer.SaveToStream(stream);
						}
						finally
						{
							obj = writer;
							Utils.FreeAndNil(ref obj);
						}
						// Rewinding makes sending start at the first byte written, not at the
						// position the writer left.
						SBStreams.__Global.StreamRewind(stream);
						SendStream(stream);
					}
					finally
					{
						obj = stream;
						Utils.FreeAndNil(ref obj);
					}
				}
			}
			catch (ComponentException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Helpers.HandleException(ex);
			}
		}

		/// <summary>
		/// The caller's stream is not freed here; the caller keeps ownership.
		/// </summary>
		public void SendStream(Stream stream)
		{
			if (stream == null)
				Utils.RaiseError(1048577, "No input stream provided");
			CheckConnected();
			try
			{
				client.Send(stream);
			}
			catch (Exception ex)
			{
				Helpers.HandleException(ex);
			}
		}

		public void SendBytes(byte[] data)
		{
			CheckConnected();
			try
			{
				// The bytes are wrapped in a temporary stream that is freed after sending.
				Stream stream = Helpers.CreateMemoryStream(data);
				try
				{
					client.Send(stream);
				}
				finally
				{
					object obj = stream;
					Utils.FreeAndNil(ref obj);
				}
			}
			catch (ComponentException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Helpers.HandleException(ex);
			}
		}

		public string GetOAuthToken()
		{
			return oauthToken;
		}

		public string GetDomain()
		{
			return domain;
		}

		public MailMessageData GetMessage()
		{
			return message;
		}

		public string GetPassword()
		{
			return password;
		}

		public SMTPServerInfo GetServerInfo()
		{
			return serverInfo;
		}

		/// <summary>
		/// While connected the live line list is read; after CloseClient the saved snapshot is
		/// returned.
		/// </summary>
		public string GetSessionLog()
		{
			if (sessionLogLines != null)
				sessionLog = sessionLogLines.Text;
			return sessionLog;
		}

		public string GetUsername()
		{
			return username;
		}

		public void SetOAuthToken(string value)
		{
			oauthToken = value;
		}

		public void SetDomain(string value)
		{
			domain = value;
		}

		/// <summary>
		/// The component keeps its own MailMessageData and Assigns the value into it rather than
		/// storing the caller's reference. Null frees that instance, and passing the stored
		/// instance itself does nothing.
		/// </summary>
		public void SetMessage(MailMessageData value)
		{
			if (ReferenceEquals(value, message))
				return;
			if (value == null)
			{
				object obj = message;
				Utils.FreeAndNil(ref obj);
				message = (MailMessageData)obj;
			}
			else
			{
				if (message == null)
					message = new MailMessageData();
				message.Assign(value);
			}
		}

		public void SetPassword(string value)
		{
			// Also pushed to a live client, though Authenticate sets the client's password again
			// on every attempt.
			password = value;
			if (client != null)
				client.Password = value;
		}

		public void SetUsername(string value)
		{
			username = value;
			if (client != null)
				client.Username = value;
		}

		public override ComponentBase.ComponentClassInfo GetClassInfo()
		{
			return SMTPClientClassInfo.Instance;
		}

		private bool ListContains(string name, string[] list)
		{
			int count = list != null ? list.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (Utils.SameText(name, list[i]))
					return true;
			}
			return false;
		}

		private bool IsMethodInList(string method, string[] methods)
		{
			int count = methods != null ? methods.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (Utils.SameText(method, methods[i]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Client order decides the choice; the result is an empty string when nothing matches.
		/// </summary>
		private string SelectAuthMethod(string[] clientMethods, string[] serverMethods)
		{
			int count = clientMethods != null ? clientMethods.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (IsMethodInList(clientMethods[i], serverMethods))
					return clientMethods[i];
			}
			return Utils.EmptyString();
		}

		/// <summary>
		/// Registration metadata and factory for the component; GetClassInfo returns the shared
		/// Instance.
		/// </summary>
		public class SMTPClientClassInfo : TLSClientComponent.TLSClientClassInfo
		{
			internal static readonly SMTPClientClassInfo Instance = new SMTPClientClassInfo();

			public SMTPClientClassInfo()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(SMTPClientComponent);
			}

			public override object CreateInstance(object owner, object parent)
			{
				return new SMTPClientComponent(owner, parent);
			}

			public override void Register()
			{
				base.Register();
			}

			public override void Unregister()
			{
				base.Unregister();
			}
		}
	}
}
