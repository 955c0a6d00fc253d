/*
 * Runs an IMAP client session and keeps local state about it: the selected mailbox, a cached list
 * of message summaries, and a session log. M builds a fresh SBIMAPClient.TElIMAPClient through
 * SetupClient, opens the connection, may upgrade it to TLS, and then runs Login. Login tries
 * authentication methods in the order of authMethods until one succeeds or the AuthFailed handler
 * stops asking for retries. Mailbox methods work on currentMailbox, guarded by mailboxLock, and on
 * messageInfos, guarded by messageInfosLock. FetchMessageInfos fills messageInfos, and IDLE
 * updates, appends, expunges and flag stores then keep it and the mailbox counters in step without
 * asking the server again. HandleLog turns the client's protocol log into command and reply events
 * and C:/S: log lines, hiding credentials while Login runs. EQ and S read and write settings by
 * string name.
 */
using aN = velsaNo.mK;
using sbx = velsaNo;
using System;
using System.IO;
using System.Text;

namespace velsaNo
{
	public class JeX : Jfw
	{
		protected sbx.IIMAPClientEvents eventSink; // Event Sink
		protected string oauthToken; // String

		/// <summary>
		/// Set to true only when FetchMessageInfos finishes with first and last both zero and no
		/// list criteria, so the cache holds a full listing. The expunge method and
		/// UpdateAfterAppend change mailbox counters or add entries only while it is set.
		/// </summary>
		protected bool messageInfosComplete; // Bool

		/// <summary>
		/// A null value means no mailbox is selected, and CheckMailboxSelected rejects the call.
		/// Code that reads or replaces it elsewhere holds mailboxLock.
		/// </summary>
		protected Jeb currentMailbox; // TSBIMAPMessageBox
		protected SBThreading.TElCriticalSection mailboxLock; // TElCriticalSection
		protected JdX message; // MailMessageInfo
		/// <summary>
		/// Holds one Jel entry per message fetched. Writers take messageInfosLock first, because
		/// IDLE callbacks and user calls both change the list.
		/// </summary>
		protected JeG messageInfos; // TSBIMAPMessageInfoCollection
		protected SBThreading.TElCriticalSection messageInfosLock; // TElCriticalSection
		protected string password; // String
		protected JeT serverInfo; // TSBIMAPSupportedMechanismCollection
		protected string sessionLog; // String
		protected string userName; // String
		/// <summary>
		/// A comma-separated list in preference order. Login may put XOAUTH2 at the front, and that
		/// change stays for later connections.
		/// </summary>
		protected string authMethods; // String
		protected bool idleAuto; // Bool
		protected int idleTimeout; // Integer
		protected string listCriteria; // String
		protected int maxLineLength; // Integer
		protected bool selectInbox; // Bool
		protected int sendingBufferSize; // Integer
		protected int sessionLogDetails; // Integer
		protected string tempPath; // String
		/// <summary>
		/// Set to true only while Login is running. HandleLog reads it to hide credentials in
		/// logged commands unless sessionLogDetails is 2.
		/// </summary>
		protected bool authenticating; // Bool
		protected SBIMAPClient.TElIMAPClient client; // TElIMAPClient
		/// <summary>
		/// currentCommand and expectingCommand form the state of HandleLog: while expectingCommand
		/// is true, the next client line starts a new command. A server line that begins with the
		/// client's last tag ends that command and sets the flag back to true.
		/// </summary>
		protected string currentCommand; // String
		protected bool expectingCommand; // Bool
		/// <summary>
		/// Left unset by SetupClient when sessionLogDetails is 0, so no C:/S: lines are collected.
		/// CloseClient copies its text into sessionLog before it is handed to aT.j.
		/// </summary>
		protected SBStringList.TElStringList sessionLogLines; // TElStringList
		/// <summary>
		/// SetOtherHeaders builds extraHeaders and fetchItems together. fetchItems is the item list
		/// sent with every Fetch of message summaries, and extraHeaders is passed to each new Jel.
		/// </summary>
		protected string[] extraHeaders;
		protected string fetchItems; // String

		/// <summary>
		/// The constructor and xN call this to go back to defaults. ResetMailbox is in the finally
		/// block, so mailbox state is cleared even when closing the client throws.
		/// </summary>
		private void Reset()
		{
			try
			{
				CloseClient(true);
			}
			finally
			{
				ResetMailbox();
			}
			messageInfos.Clear();
			serverInfo.L();
			object obj = message;
			aT.j(ref obj);
			message = (JdX)obj;
			oauthToken = aT.e();
			messageInfosComplete = false;
			currentCommand = aT.e();
			expectingCommand = true;
			password = aT.e();
			sessionLog = aT.e();
			userName = aT.e();
			// This is the default preference order. SelectAuthMethod takes the first entry the
			// server also offers, so earlier names win.
			authMethods = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,AUTH-LOGIN,PLAIN,LOGIN";
			idleAuto = false;
			idleTimeout = 1740;
			maxLineLength = 10000;
			selectInbox = true;
			sendingBufferSize = 65536;
			sessionLogDetails = 1;
			tempPath = aT.e();
			// An empty value makes fetchItems ask only for the five standard header fields and
			// clears extraHeaders.
			SetOtherHeaders("");
		}

		protected void UpdateConnectionInfo()
		{
			// Only when fax.k equals 3 are the client's web tunnel response headers and body
			// copied into fax.
			if (fax.k == 3)
			{
				fax.D(client.WebTunnelResponseHeaders.Text);
				fax.z(client.WebTunnelResponseBody);
			}
			JUi.U(client, fbf);
		}

		/// <summary>
		/// GetSupportedAuthMethods supplies the server side and authMethods supplies the preference
		/// order. Each pass sets up the client for exactly one method and calls client.Login. It
		/// returns on the first success.
		/// </summary>
		protected void Login()
		{
			string serverMethods = GetSupportedAuthMethods();
			if (aT.a(serverMethods))
			{
				// An empty intersection stops before any attempt is made. Example: a server that
				// offers only GSSAPI, with no SASL client for it and LOGIN not added, gives an
				// empty list.
				aT.Ed(92174, "No authentication methods supported by both the client and the server");
			}
			string[] supported = SBStrUtils.__Global.StringSplit(serverMethods, ',', true);
			string[] preferred;
			// XOAUTH2 is moved to the front only when a token has been set and the server offers
			// the mechanism. A token alone changes nothing on servers without XOAUTH2.
			if (!aT.a(oauthToken) && IsSupported("XOAUTH2", supported))
			{
				preferred = SBStrUtils.__Global.StringSplit(authMethods, ',', true);
				if (!IsListed("XOAUTH2", preferred))
				{
					authMethods = "XOAUTH2," + authMethods;
				}
			}
			if (eventSink != null)
			{
				eventSink.FireAuthStart(serverMethods);
			}
			authenticating = true;
			try
			{
				while (true)
				{
					preferred = SBStrUtils.__Global.StringSplit(authMethods, ',', true);
					string method = SelectAuthMethod(preferred, supported);
					if (aT.a(method))
					{
						aT.Ed(92174, "No more authentication methods to try");
					}
					// Every attempt resets both priorities to 0, clears all SASL mechanisms and
					// blanks the password. Only the chosen method is then given priority 10, so
					// settings from an earlier failed attempt do not carry over.
					client.Username = userName;
					client.Password = aT.e();
					client.PlainLoginPriority = 0;
					client.SASLLoginPriority = 0;
					client.ClearSASLMechanisms();
					// "LOGIN" means the plain IMAP LOGIN command, which uses PlainLoginPriority.
					// "AUTH-LOGIN" is the SASL LOGIN mechanism under another name, and
					// GetSupportedAuthMethods renames it the same way.
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
					{
						client.PlainLoginPriority = 10;
						client.Password = password;
					}
					else
					{
						string mechanism;
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "AUTH-LOGIN"))
						{
							mechanism = "LOGIN";
						}
						else
						{
							mechanism = method;
						}
						client.SASLLoginPriority = 10;
						client[mechanism] = true;
						client.set_SASLMechanismPriorities(mechanism, 10);
						// For XOAUTH2 the OAuth token goes in the password slot. Every other
						// method sends the stored password.
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "XOAUTH2"))
						{
							client.Password = oauthToken;
						}
						else
						{
							client.Password = password;
						}
					}
					try
					{
						U(0, "IMAPClient.BeforeLogin.Client", client);
						client.Login();
						serverInfo.kJ(client);
						if (eventSink != null)
						{
							eventSink.FireAuthSucceeded(method);
						}
						return;
					}
					catch (SBBaseClasses.ESecureBlackboxError ex)
					{
						// When no event sink is present, there is nobody to ask about a retry, so
						// the error goes straight to zq.kW.
						if (eventSink == null)
						{
							zq.kW(ex);
						}
						bool[] retry = aT.qg(false);
						int errorCode;
						// The supplementary code is reported when it is nonzero. Otherwise the
						// main ErrorCode is used. Example: SupplErrorCode 0 and ErrorCode 5
						// reports 5.
						if (ex.SupplErrorCode != 0)
						{
							errorCode = ex.SupplErrorCode;
						}
						else
						{
							errorCode = ex.ErrorCode;
						}
						// retry is a one-element array, so the handler can set it. If it comes
						// back false, the exception is passed to zq.kW instead of starting another
						// pass of the loop.
						eventSink.FireAuthFailed(method, errorCode, ex.Message, client.LastReply, retry);
						if (!aT.qm(retry))
						{
							zq.kW(ex);
						}
					}
					catch (System.Exception ex)
					{
						zq.kW(ex);
					}
				}
			}
			finally
			{
				// The flag is cleared in finally, so log masking stops on both success and
				// failure.
				authenticating = false;
			}
		}

		/// <summary>
		/// Clears all per-session state before a new client object exists. Event handlers are
		/// attached before any connection is made, so the greeting and TLS traffic already reach
		/// HandleLog and the other handlers.
		/// </summary>
		protected void SetupClient(string address, int port)
		{
			object obj = message;
			aT.j(ref obj);
			message = (JdX)obj;
			ResetMailbox();
			serverInfo.L();
			currentCommand = aT.e();
			expectingCommand = true;
			messageInfos.Clear();
			messageInfosComplete = false;
			sessionLog = aT.e();
			// A log level of 0 disables collection. Otherwise an earlier list is reused and
			// emptied, so each session's log starts fresh.
			if (sessionLogDetails == 0)
			{
				obj = sessionLogLines;
				aT.j(ref obj);
				sessionLogLines = (SBStringList.TElStringList)obj;
			}
			else if (sessionLogLines == null)
			{
				sessionLogLines = new SBStringList.TElStringList();
			}
			else
			{
				sessionLogLines.Clear();
			}
			client = new SBIMAPClient.TElIMAPClient();
			client.IdleAuto = idleAuto;
			client.IdleTimeout = idleTimeout;
			P(client);
			client.OnError += new SBUtils.TSBErrorEvent(HandleError);
			client.OnIdle += new SBIMAPClient.TSBIMAPIdleEvent(HandleIdle);
			client.OnLog += new SBIMAPClient.TSBIMAPLogEvent(HandleLog);
			client.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			client.Address = address;
			client.AutoCAPA = SBIMAPClient.TSBIMAPAutoCAPAMode.capaBoth;
			client.MaxLineLength = maxLineLength;
			client.Port = port;
			client.SendingBufferSize = sendingBufferSize;
			e(client);
			// faz.Q picks the TLS mode. 0 decides by port: 993 uses implicit TLS, and any other
			// port, such as 143, has TLS turned off. 1 never uses TLS, 2 uses explicit TLS, and 3
			// always uses implicit TLS. An unlisted value leaves the client's defaults.
			switch (faz.Q)
			{
				case 0:
					if (port == 993)
					{
						client.UseSSL = true;
						client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else
					{
						client.UseSSL = false;
					}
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
			e();
		}

		/// <summary>
		/// The connection is judged only by whether a client object exists. M creates one and
		/// CloseClient gives it up.
		/// </summary>
		protected void CheckConnected()
		{
			if (client == null)
			{
				aT.Ed(1048579, "The client is not connected");
			}
		}

		protected void CheckMailboxSelected()
		{
			if (currentMailbox == null)
			{
				aT.Ed(1048579, "No current mailbox");
			}
		}

		/// <summary>
		/// The two locks are taken one after the other, never both at once here. Callers that
		/// already hold mailboxLock, such as c and s, call this while still holding it.
		/// </summary>
		protected void ResetMailbox()
		{
			mailboxLock.Acquire();
			try
			{
				object obj = currentMailbox;
				aT.j(ref obj);
				currentMailbox = (Jeb)obj;
			}
			finally
			{
				mailboxLock.Release();
			}
			messageInfosLock.Acquire();
			try
			{
				messageInfos.Clear();
				messageInfosComplete = false;
			}
			finally
			{
				messageInfosLock.Release();
			}
		}

		/// <summary>
		/// Runs a search in the selected mailbox and joins the returned IDs with single spaces.
		/// Example: hits 3, 7 and 12 give "3 7 12". Empty criteria become "ALL", and no hits leave
		/// the initial result.
		/// </summary>
		protected string Search(string criteria)
		{
			CheckConnected();
			CheckMailboxSelected();
			string result = aT.e();
			string query;
			if (aT.a(criteria))
			{
				query = "ALL";
			}
			else
			{
				query = criteria;
			}
			try
			{
				SBIMAPClient.TElIMAPFetchResponse response = client.Search(true, query);
				try
				{
					if (response != null && response.Count != 0)
					{
						StringBuilder ids = new StringBuilder();
						for (int i = 0; i < response.Count; i++)
						{
							if (ids.Length != 0)
							{
								ids.Append(' ');
							}
							ids.Append(response[i].ID);
						}
						result = ids.ToString();
					}
				}
				finally
				{
					object obj = response;
					aT.j(ref obj);
				}
			}
			catch (aY)
			{
				// Exceptions of type aY are rethrown as they are. Every other exception is passed
				// to zq.kW, and the other methods that catch aY follow the same pattern.
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
			return result;
		}

		/// <summary>
		/// A linear scan that compares each entry's v() with uid. It returns -1 when no entry
		/// matches. Callers hold messageInfosLock.
		/// </summary>
		protected int IndexOfMessage(int uid)
		{
			for (int i = 0; i < messageInfos.get_Count(); i++)
			{
				if (messageInfos.L(i).v() == uid)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Keeps only the server mechanisms for which a SASL client can be created, and renames
		/// LOGIN to AUTH-LOGIN so it is not confused with the plain LOGIN command. Example: a
		/// server list "PLAIN, LOGIN, FOO" with no SASL client for FOO gives "PLAIN,AUTH-LOGIN".
		/// ",LOGIN" is then appended when bit 1 of serverInfo.b() is clear.
		/// </summary>
		protected string GetSupportedAuthMethods()
		{
			string result = aT.e();
			string[] mechanisms = SBStrUtils.__Global.StringSplit(serverInfo.K(), ',', true);
			int count = mechanisms != null ? mechanisms.Length : 0;
			for (int i = 0; i < count; i++)
			{
				string mechanism = SBStrUtils.__Global.StringTrim(mechanisms[i]);
				SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(mechanism);
				if (sasl != null)
				{
					object obj = sasl;
					aT.j(ref obj);
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(mechanism, "LOGIN"))
					{
						mechanism = "AUTH-LOGIN";
					}
					if (aT.a(result))
					{
						result = mechanism;
					}
					else
					{
						result = result + "," + mechanism;
					}
				}
			}
			if ((serverInfo.b() & 1L) == 0L)
			{
				if (aT.a(result))
				{
					result = "LOGIN";
				}
				else
				{
					result += ",LOGIN";
				}
			}
			return result;
		}

		/// <summary>
		/// Fetches one message by UID and adds its summary under messageInfosLock.
		/// UpdateAfterAppend calls it so a full listing still covers a newly appended message. An
		/// empty response adds nothing.
		/// </summary>
		protected void AddMessageInfo(int uid)
		{
			try
			{
				SBIMAPClient.TElIMAPFetchResponse response = client.Fetch(uid, uid, true, fetchItems);
				object obj;
				try
				{
					if (response.Count == 0)
					{
						return;
					}
					Jel info = new Jel();
					try
					{
						info.e(response.Get(0), extraHeaders);
						messageInfosLock.Acquire();
						try
						{
							messageInfos.Add(info);
						}
						finally
						{
							messageInfosLock.Release();
						}
					}
					finally
					{
						obj = info;
						aT.j(ref obj);
					}
				}
				finally
				{
					obj = response;
					aT.j(ref obj);
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// graceful is passed to client.Close. Errors from closing go to zq.kW, but the finally
		/// block still clears command state, saves the session log text into sessionLog and gives
		/// up the client. After that, CheckConnected fails until M runs again.
		/// </summary>
		protected void CloseClient(bool graceful)
		{
			if (client == null)
			{
				return;
			}
			serverInfo.L();
			ResetMailbox();
			try
			{
				try
				{
					fbd.Clear();
					client.Close(graceful);
				}
				catch (System.Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				currentCommand = aT.e();
				expectingCommand = false;
				base.s();
				object obj;
				if (sessionLogLines != null)
				{
					sessionLog = sessionLogLines.Text;
					obj = sessionLogLines;
					aT.j(ref obj);
					sessionLogLines = (SBStringList.TElStringList)obj;
				}
				obj = client;
				aT.j(ref obj);
				client = (SBIMAPClient.TElIMAPClient)obj;
			}
		}

		/// <summary>
		/// Holds messageInfosLock for the whole search-and-fetch round trip. The list is cleared
		/// first, so a failed or empty search leaves it empty and not complete. Only w(0, 0) with
		/// no ListCriteria marks the result as complete. Example: w(1, 50) never does.
		/// </summary>
		protected void FetchMessageInfos(int first, int last)
		{
			CheckConnected();
			CheckMailboxSelected();
			string criteria = JTa.o(listCriteria, first, last);
			messageInfosLock.Acquire();
			try
			{
				messageInfos.Clear();
				messageInfosComplete = false;
				try
				{
					SBIMAPClient.TElIMAPFetchResponse found = client.Search(true, criteria);
					object obj;
					try
					{
						if (found == null || found.Count == 0)
						{
							return;
						}
						SBIMAPClient.TElIMAPFetchResponse fetched = client.Fetch(found, fetchItems);
						try
						{
							for (int i = 0; i < fetched.Count; i++)
							{
								Jel info = new Jel();
								try
								{
									info.e(fetched.Get(i), extraHeaders);
									messageInfos.Add(info);
								}
								finally
								{
									obj = info;
									aT.j(ref obj);
								}
							}
							// A range or criteria may leave messages out, so only the unfiltered
							// case counts as a full listing.
							messageInfosComplete = first == 0 && last == 0 && aT.a(listCriteria);
						}
						finally
						{
							obj = fetched;
							aT.j(ref obj);
						}
					}
					finally
					{
						obj = found;
						aT.j(ref obj);
					}
				}
				catch (aY)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				messageInfosLock.Release();
			}
		}

		/// <summary>
		/// INBOX is compared without regard to case. After renaming, a selected INBOX gets its
		/// counters reloaded. If o() then reads zero, the cached message list is dropped as well.
		/// </summary>
		protected void RenameInbox(string newName)
		{
			CheckConnected();
			try
			{
				client.RenameBox("INBOX", newName);
				mailboxLock.Acquire();
				try
				{
					if (currentMailbox != null && SBStrUtils.__Global.StringEqualsIgnoreCase(currentMailbox.Y(), "INBOX"))
					{
						client.Check();
						SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(currentMailbox.Y(), 31);
						try
						{
							currentMailbox.q(state);
						}
						finally
						{
							object obj = state;
							aT.j(ref obj);
						}
						if (currentMailbox.o() == 0)
						{
							messageInfosLock.Acquire();
							try
							{
								messageInfos.Clear();
								messageInfosComplete = false;
							}
							finally
							{
								messageInfosLock.Release();
							}
						}
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Unlike the INBOX path, the selected mailbox name is compared with case. On a match, the
		/// selected mailbox object takes the new name before its counters are reloaded under that
		/// name.
		/// </summary>
		protected void RenameOtherMailbox(string oldName, string newName)
		{
			CheckConnected();
			try
			{
				client.RenameBox(oldName, newName);
				mailboxLock.Acquire();
				try
				{
					if (currentMailbox != null && SBStrUtils.__Global.StringEquals(currentMailbox.Y(), oldName))
					{
						client.Check();
						currentMailbox.I(newName);
						SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(newName, 31);
						try
						{
							currentMailbox.q(state);
						}
						finally
						{
							object obj = state;
							aT.j(ref obj);
						}
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		protected bool IsStartTLSSupported()
		{
			// A plain substring search in the capability text. A closed session reports false.
			return client != null && client.Capabilities.IndexOf("STARTTLS") >= 0;
		}

		protected override void r(string host, string address, string certificate, string status, string[] details)
		{
		}

		/// <summary>
		/// The TLS overrides below pass their arguments on unchanged. Array arguments such as
		/// accept and abort let the handler write back a decision. Nothing happens without a sink.
		/// </summary>
		protected override void m(string host, string address, bool[] accept)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertValidate(host, address, accept);
			}
		}

		protected override void Q(string host, string caNames)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertNeeded(host, caNames);
			}
		}

		protected override void l(string host, string hint)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSPSK(host, hint);
			}
		}

		protected override void F(string host, bool[] abort)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSHandshake(host, abort);
			}
		}

		protected override void O(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}

		protected override void El(string host)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSShutdown(host);
			}
		}

		/// <summary>
		/// Status and details are joined with ";" under a fixed event id, so "good" and "ok" arrive
		/// as "good;ok".
		/// </summary>
		protected override void i(string status, string details)
		{
			if (eventSink != null)
			{
				eventSink.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
			}
		}

		/// <summary>
		/// HandleIdle also sends its MessageDeleted, MessageUpdated and MessageAdded notices
		/// through here.
		/// </summary>
		protected override void Eu(string eventId, string eventParam)
		{
			if (eventSink != null)
			{
				eventSink.FireNotification(eventId, eventParam);
			}
		}

		/// <summary>
		/// Registered with fbf in the constructor, so it may be called when no session exists. It
		/// then returns 0.
		/// </summary>
		protected long GetTotalBytesSent(object sender)
		{
			if (client == null)
			{
				return 0L;
			}
			return client.TotalBytesSent;
		}

		protected long GetTotalBytesReceived(object sender)
		{
			if (client == null)
			{
				return 0L;
			}
			return client.TotalBytesReceived;
		}

		/// <summary>
		/// cancel is wrapped in a one-element array so the handler can set it, then copied back
		/// into the ref parameter the client reads.
		/// </summary>
		protected void HandleProgress(object sender, long total, long current, ref bool cancel)
		{
			if (eventSink == null)
			{
				return;
			}
			bool[] cancelRef = aT.qg(cancel);
			eventSink.FireProgress(total, current, cancelRef);
			cancel = aT.qm(cancelRef);
		}

		/// <summary>
		/// Only errorCode is passed on, with an empty message text.
		/// </summary>
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (eventSink != null)
			{
				eventSink.FireError(errorCode, "");
			}
		}

		/// <summary>
		/// Client lines that start a command are recorded as "C: " lines and raise a Command event.
		/// Later client lines for the same command only raise CommandData and are not written to
		/// the log. Server lines are always logged as "S: ". Lines starting with "*" or "+" and
		/// lines starting with the last tag raise CommandReply, and the tagged line also ends the
		/// command. Other server lines raise CommandReplyData.
		/// </summary>
		protected void HandleLog(object sender, SBIMAPClient.TSBIMAPLogDirection direction, string line)
		{
			if (eventSink == null && sessionLogLines == null)
			{
				return;
			}
			// Masking applies only during Login and only below the full log level (2).
			bool hideSecrets = authenticating && sessionLogDetails != 2;
			if (direction == SBIMAPClient.TSBIMAPLogDirection.ldClient)
			{
				if (expectingCommand)
				{
					string command;
					if (hideSecrets)
					{
						// Example: "A1 LOGIN user secret" becomes "A1 LOGIN [hidden]". "A2
						// AUTHENTICATE PLAIN data" becomes "A2 AUTHENTICATE PLAIN [hidden]". "A2
						// AUTHENTICATE PLAIN" has exactly three parts, carries no secret and is
						// kept whole.
						string[] parts = SBStrUtils.__Global.StringSplit(line, ' ', true);
						int count = parts != null ? parts.Length : 0;
						if (count < 2)
						{
							command = line;
						}
						else if (aT.EW(parts[1], "LOGIN"))
						{
							command = parts[0] + " LOGIN " + "[hidden]";
						}
						else if (aT.EW(parts[1], "AUTHENTICATE"))
						{
							if (count == 3)
							{
								command = line;
							}
							else
							{
								command = parts[0] + " " + parts[1] + " " + parts[2] + " " + "[hidden]";
							}
						}
						else
						{
							command = line;
						}
					}
					else
					{
						command = line;
					}
					currentCommand = command;
					expectingCommand = false;
					if (sessionLogLines != null)
					{
						sessionLogLines.Add("C: " + command);
					}
					if (eventSink != null)
					{
						eventSink.FireCommand(command);
					}
				}
				else if (eventSink != null)
				{
					// Continuation lines sent during authentication can carry credentials, so any
					// non-empty one is replaced while masking is active.
					if (hideSecrets && !aT.a(line))
					{
						eventSink.FireCommandData(currentCommand, "[hidden]");
					}
					else
					{
						eventSink.FireCommandData(currentCommand, line);
					}
				}
			}
			else
			{
				if (sessionLogLines != null)
				{
					sessionLogLines.Add("S: " + line);
				}
				if (SBStrUtils.__Global.StringStartsWith(line, "*") || SBStrUtils.__Global.StringStartsWith(line, "+"))
				{
					if (eventSink != null)
					{
						eventSink.FireCommandReply(currentCommand, line);
					}
				}
				else if (SBStrUtils.__Global.StringStartsWith(line, client.LastTag))
				{
					if (eventSink != null)
					{
						eventSink.FireCommandReply(currentCommand, line);
					}
					expectingCommand = true;
					currentCommand = aT.e();
				}
				else if (eventSink != null)
				{
					eventSink.FireCommandReplyData(currentCommand, line);
				}
			}
		}

		/// <summary>
		/// Handles one kind of update per call, in priority order: expunges first, then flag
		/// changes, then a larger message total. Only the first entry of each list is used. Events
		/// are raised after the lock is released, so handlers run without holding messageInfosLock.
		/// </summary>
		protected void HandleIdle(object sender, SBIMAPClient.TElIMAPIdleUpdate update)
		{
			long sequenceNumber;
			int uid;
			int index;
			Jel info;
			if (update.ExpungedMessages.Count != 0)
			{
				uid = -1;
				messageInfosLock.Acquire();
				try
				{
					sequenceNumber = update.ExpungedMessages[0].ID;
					index = 0;
					// Entries whose h() equals the expunged number are removed without advancing
					// the index. Every other entry is passed that number through info.L.
					while (index < messageInfos.get_Count())
					{
						info = messageInfos.P(index);
						if (info.h() == sequenceNumber)
						{
							uid = info.v();
							messageInfos.RemoveAt(index);
						}
						else
						{
							info.L(sequenceNumber);
							index++;
						}
					}
				}
				finally
				{
					messageInfosLock.Release();
				}
				if (uid >= 0)
				{
					Eu("MessageDeleted", aT.qC(uid));
				}
				return;
			}
			if (update.ChangedMessages.Count != 0)
			{
				uid = -1;
				messageInfosLock.Acquire();
				try
				{
					// Only the first cached entry whose h() equals the changed message's number
					// gets the update. If no entry matches, no event is raised.
					sequenceNumber = update.ChangedMessages[0].ID;
					for (index = 0; index < messageInfos.get_Count(); index++)
					{
						info = messageInfos.P(index);
						if (info.h() == sequenceNumber)
						{
							uid = info.v();
							info.Y(update.ChangedMessages[0]);
							break;
						}
					}
				}
				finally
				{
					messageInfosLock.Release();
				}
				if (uid >= 0)
				{
					Eu("MessageUpdated", aT.qC(uid));
				}
				return;
			}
			bool added = false;
			long total = update.MailBoxState.TotalMessages;
			mailboxLock.Acquire();
			try
			{
				// Only a rise in the total counts as new mail. Example: a stored count of 10 and a
				// reported total of 12 store 12 and raise MessageAdded with 12. A lower or equal
				// total raises nothing.
				if (currentMailbox.o() < total)
				{
					currentMailbox.h((int)total);
					added = true;
				}
			}
			finally
			{
				mailboxLock.Release();
			}
			if (added)
			{
				Eu("MessageAdded", aT.qj(total));
			}
		}

		/// <summary>
		/// Checks every listed method and returns the list in upper case, joined by commas. PLAIN
		/// is accepted without a check. AUTH-LOGIN is checked as the SASL LOGIN mechanism, and any
		/// other name must yield a SASL client. Example: " cram-md5, plain " gives
		/// "CRAM-MD5,PLAIN". A list made only of commas or blanks is rejected at the end.
		/// </summary>
		protected string NormalizeAuthMethods(string value)
		{
			string method = SBStrUtils.__Global.StringTrim(value);
			if (aT.a(method))
			{
				aT.Ed(1048577, "No authentication method(s) specified");
			}
			string[] methods = SBStrUtils.__Global.StringSplit(method, ',', true);
			int count = methods != null ? methods.Length : 0;
			string result = aT.e();
			for (int i = 0; i < count; i++)
			{
				method = SBStrUtils.__Global.StringTrim(methods[i]);
				if (!aT.a(method))
				{
					if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN"))
					{
						SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(SBStrUtils.__Global.StringEqualsIgnoreCase(method, "AUTH-LOGIN") ? "LOGIN" : method);
						if (sasl == null)
						{
							aT.T(1048577, "The following authentication method is not supported: {0}", new object[] { method });
						}
						object obj = sasl;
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
			}
			if (aT.a(result))
			{
				aT.Ed(1048577, "No authentication method(s) specified");
			}
			return result;
		}

		/// <summary>
		/// An empty value fetches "UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[HEADER.FIELDS (FROM
		/// TO DATE SUBJECT X-PRIORITY)]". "*" fetches "BODY.PEEK[HEADER]" in place of the field
		/// list. BODY.PEEK reads headers without making IMAP set the message's Seen flag.
		/// </summary>
		protected void SetOtherHeaders(string value)
		{
			string fields;
			if (aT.a(value))
			{
				extraHeaders = null;
				fields = string.Format("HEADER.FIELDS ({0})", "FROM TO DATE SUBJECT X-PRIORITY");
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", fields);
			}
			else if (value == "*")
			{
				extraHeaders = new string[1];
				extraHeaders[0] = "*";
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", "HEADER");
			}
			else
			{
				extraHeaders = null;
				string[] requested = SBStrUtils.__Global.StringSplit(value, ',', true);
				string[] standard = SBStrUtils.__Global.StringSplit("FROM TO DATE SUBJECT X-PRIORITY", ' ', true);
				int count = requested != null ? requested.Length : 0;
				// Each requested name is trimmed and upper-cased. A name is appended to
				// extraHeaders only when JTa.P(standard, name) is false. If nothing is added, the
				// field list stays the standard five.
				for (int i = 0; i < count; i++)
				{
					fields = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(requested[i]));
					if (!JTa.P(standard, fields))
					{
						int length = extraHeaders != null ? extraHeaders.Length : 0;
						extraHeaders = aT.Ei(extraHeaders, length + 1);
						extraHeaders[length] = fields;
					}
				}
				fields = aT.Ep(extraHeaders, ' ');
				if (aT.a(fields))
				{
					fields = "FROM TO DATE SUBJECT X-PRIORITY";
				}
				else
				{
					fields = "FROM TO DATE SUBJECT X-PRIORITY " + fields;
				}
				fields = string.Format("HEADER.FIELDS ({0})", fields);
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", fields);
			}
		}

		/// <summary>
		/// Maps "none" to 0, empty or "default" to 1 and "full" to 2. Any other text is rejected.
		/// LogLevelToString maps these values back.
		/// </summary>
		protected int ParseLogLevel(string value)
		{
			int level = 0;
			if (aT.EW(value, "none"))
			{
				level = 0;
			}
			else if (aT.a(value) || aT.EW(value, "default"))
			{
				level = 1;
			}
			else if (aT.EW(value, "full"))
			{
				level = 2;
			}
			else
			{
				aT.Ed(1048580, "Invalid value");
			}
			return level;
		}

		/// <summary>
		/// Reads one header of one cached message. aT.P must split the name into exactly two parts,
		/// or the result stays at its initial value. parts[1] is the list index, and an index out
		/// of range also returns the initial value.
		/// </summary>
		protected string GetMessageHeader(string name)
		{
			string result = aT.e();
			if (messageInfos == null)
			{
				return result;
			}
			string[] parts = aT.P(name);
			int count = parts != null ? parts.Length : 0;
			if (count != 2)
			{
				return result;
			}
			messageInfosLock.Acquire();
			try
			{
				// The leading 13 + aT.f() characters of the first part are skipped. The remainder
				// is the header name passed to info.P.
				string header = SBStrUtils.__Global.StringSubstring(parts[0], 13 + aT.f(), 1000);
				int index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
				if (index >= 0 && index < messageInfos.get_Count())
				{
					Jel info = messageInfos.c(index) as Jel;
					result = xT().xA(info.P(header));
				}
			}
			finally
			{
				messageInfosLock.Release();
			}
			return result;
		}

		protected string GetOtherHeaders()
		{
			int count = extraHeaders != null ? extraHeaders.Length : 0;
			if (count == 0)
			{
				return aT.e();
			}
			// Joined with commas, so the "*" form comes back as "*". Empty when the standard set
			// is in use.
			return xT().xA(aT.Ep(extraHeaders, ','));
		}

		protected string LogLevelToString(int level)
		{
			switch (level)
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
		/// Looks up a setting by name and falls back to the base class for unknown names. Names
		/// that start with MessageHeader are routed to GetMessageHeader.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "Authentications")) return authMethods;
			else if (aT.EW(name, "IdleAuto")) return xT().xA(idleAuto);
			else if (aT.EW(name, "IdleTimeout")) return xT().xA((long)idleTimeout);
			else if (aT.EW(name, "ListCriteria")) return xT().xA(listCriteria);
			else if (aT.EW(name, "MaxLineLength")) return xT().xA((long)maxLineLength);
			else if (aT.EW(name, "OtherHeaders")) return GetOtherHeaders();
			else if (aT.EW(name, "SelectInbox")) return xT().xA(selectInbox);
			else if (aT.EW(name, "SendingBufferSize")) return xT().xA((long)sendingBufferSize);
			else if (aT.EW(name, "SessionLogDetails")) return LogLevelToString(sessionLogDetails);
			else if (aT.EW(name, "TempPath")) return xT().xA(tempPath);
			else if (SBStrUtils.__Global.StringStartsWith(name, "MessageHeader", true)) return GetMessageHeader(name);
			else return base.EQ(name);
		}

		/// <summary>
		/// IdleAuto and IdleTimeout are also pushed into a live client when their value changes.
		/// MaxLineLength and SendingBufferSize reach the client only through SetupClient, so they
		/// apply from the next connection.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "Authentications"))
			{
				authMethods = NormalizeAuthMethods(value);
			}
			else if (aT.EW(name, "IdleAuto"))
			{
				bool auto = xT().q(value);
				if (idleAuto != auto)
				{
					idleAuto = auto;
					if (client != null)
					{
						client.IdleAuto = auto;
					}
				}
			}
			else if (aT.EW(name, "IdleTimeout"))
			{
				int timeout = xT().K(value);
				if (idleTimeout != timeout)
				{
					idleTimeout = timeout;
					if (client != null)
					{
						client.IdleTimeout = timeout;
					}
				}
			}
			else if (aT.EW(name, "ListCriteria")) listCriteria = xT().L(value);
			else if (aT.EW(name, "MaxLineLength")) maxLineLength = xT().K(value);
			else if (aT.EW(name, "OtherHeaders")) SetOtherHeaders(value);
			else if (aT.EW(name, "SelectInbox")) selectInbox = xT().q(value);
			else if (aT.EW(name, "SendingBufferSize")) sendingBufferSize = xT().K(value);
			else if (aT.EW(name, "SessionLogDetails")) sessionLogDetails = ParseLogLevel(value);
			else if (aT.EW(name, "TempPath")) tempPath = xT().L(value);
			else base.S(name, value);
		}

		protected override void xN()
		{
			base.xN();
			Reset();
		}

		/// <summary>
		/// The locks, serverInfo and messageInfos must exist before Reset runs, because
		/// ResetMailbox and Reset use them. The byte counters are registered with fbf once, here.
		/// </summary>
		public JeX(object owner, object context) : base(owner, context)
		{
			if (owner is IIMAPClientEvents)
			{
				// The owner receives events only when it implements IIMAPClientEvents; otherwise eventSink stays
				// null and every Fire call below is skipped.
				eventSink = (IIMAPClientEvents)owner;
			}
			client = null;
			sessionLogLines = null;
			currentMailbox = null;
			mailboxLock = new SBThreading.TElCriticalSection();
			serverInfo = new JeT();
			message = null;
			messageInfos = new JeG();
			messageInfosLock = new SBThreading.TElCriticalSection();
			fbf.aX(new TotalBytesHandler(GetTotalBytesSent));
			fbf.aN(new TotalBytesHandler(GetTotalBytesReceived));
			Reset();
		}

		/// <summary>
		/// Closes gracefully first. ResetMailbox runs before the locks are handed to aT.j, because
		/// it acquires them. base.xC runs last.
		/// </summary>
		public override void xC()
		{
			try
			{
				CloseClient(true);
			}
			finally
			{
				ResetMailbox();
				object obj = mailboxLock;
				aT.j(ref obj);
				mailboxLock = (SBThreading.TElCriticalSection)obj;
				obj = serverInfo;
				aT.j(ref obj);
				serverInfo = (JeT)obj;
				obj = messageInfos;
				aT.j(ref obj);
				messageInfos = (JeG)obj;
				obj = messageInfosLock;
				aT.j(ref obj);
				messageInfosLock = (SBThreading.TElCriticalSection)obj;
				obj = message;
				aT.j(ref obj);
				message = (JdX)obj;
				base.xC();
			}
		}

		/// <summary>
		/// Closes the selected mailbox on the server and clears local mailbox state. It does
		/// nothing when no mailbox is selected.
		/// </summary>
		public void R()
		{
			if (currentMailbox == null)
			{
				return;
			}
			CheckConnected();
			try
			{
				client.CloseBox();
				ResetMailbox();
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Connect sequence: SetupClient, Open, then an optional STARTTLS upgrade and Login. A
		/// failed Open closes the client abruptly and ignores errors from that close, so the
		/// original exception is the one passed to zq.kW.
		/// </summary>
		public void M(string address, int port)
		{
			if (aT.a(address))
			{
				aT.Ed(1048577, "No address specified");
			}
			if (client != null)
			{
				aT.Ed(1048579, "The component is already connected");
			}
			SetupClient(address, port);
			U(0, "IMAPClient.BeforeConnect.Client", client);
			try
			{
				client.Open();
			}
			catch (System.Exception ex)
			{
				try
				{
					CloseClient(false);
				}
				catch (System.Exception)
				{
				}
				zq.kW(ex);
			}
			UpdateConnectionInfo();
			serverInfo.kJ(client);
			U(0, "IMAPClient.AfterConnect.Client", client);
			// When the server disables login and offers no STARTTLS, the session stays open but
			// unauthenticated. Only TLS mode 2 performs the upgrade here.
			if (client.LoginDisabled)
			{
				if (!IsStartTLSSupported())
				{
					return;
				}
				if (faz.Q == 2)
				{
					client.EstablishSSLSession();
					JUi.U(client, fbf);
					serverInfo.kJ(client);
					U(0, "IMAPClient.SSLEstablished.Client", client);
				}
			}
			// LoginDisabled is checked again after the possible TLS upgrade. Login runs only if
			// the server now allows it.
			if (!client.LoginDisabled)
			{
				Login();
			}
			serverInfo.kJ(client);
			U(0, "IMAPClient.AfterLogin.Client", client);
		}

		/// <summary>
		/// Copies a single message, with uid as both ends of the range, into the named mailbox.
		/// </summary>
		public void P(int uid, string mailbox)
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				client.Copy(uid, uid, true, mailbox, (SBIMAPClient.TElIMAPCopyResult)null);
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		public void e(string name)
		{
			CheckConnected();
			try
			{
				client.CreateBox(name);
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// If the mailbox being deleted is the selected one (compared with case), it is closed and
		/// local state is cleared before DELETE is sent.
		/// </summary>
		public void s(string name)
		{
			CheckConnected();
			mailboxLock.Acquire();
			try
			{
				if (currentMailbox != null && SBStrUtils.__Global.StringEquals(currentMailbox.Y(), name))
				{
					client.CloseBox();
					ResetMailbox();
				}
			}
			finally
			{
				mailboxLock.Release();
			}
			try
			{
				client.DeleteBox(name);
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Closes abruptly, unlike Reset and xC, which close gracefully.
		/// </summary>
		public void K()
		{
			CloseClient(false);
		}

		/// <summary>
		/// Only the "search" action is handled here. Its parameters are the search criteria, and
		/// the result is the space-separated ID list. Other actions go to the base class.
		/// </summary>
		public override string B(string action, string parameters)
		{
			if (aT.EW(action, "search"))
			{
				return Search(parameters);
			}
			return base.B(action, parameters);
		}

		/// <summary>
		/// Queries any mailbox and reports its counters through FireMailboxInfo. currentMailbox is
		/// not changed.
		/// </summary>
		public void q(string name)
		{
			CheckConnected();
			try
			{
				SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(name, 31);
				try
				{
					if (eventSink != null)
					{
						eventSink.FireMailboxInfo(name, state.TotalMessages, state.RecentMessages, state.UnseenMessages, state.NextUID, state.UIDValidity);
					}
				}
				finally
				{
					object obj = state;
					aT.j(ref obj);
				}
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Lists every mailbox with an empty reference and the "*" pattern, and raises MailboxFound
		/// for each. If the selected mailbox is not among the results, local mailbox state is
		/// cleared. It returns the names as the text of a string list.
		/// </summary>
		public string a()
		{
			CheckConnected();
			SBIMAPClient.TElIMAPMailBoxesList boxes = new SBIMAPClient.TElIMAPMailBoxesList();
			SBStringList.TElStringList names = new SBStringList.TElStringList();
			try
			{
				try
				{
					client.List("", "*", boxes);
				}
				catch (System.Exception ex)
				{
					zq.kW(ex);
				}
				bool currentFound = false;
				for (int i = 0; i < boxes.Count; i++)
				{
					SBIMAPClient.TElIMAPMailBoxInfo info = boxes.Get(i);
					names.Add(info.Name);
					int attributes = JTa.kU(info.Attributes);
					if (eventSink != null)
					{
						eventSink.FireMailboxFound(info.Name, info.Delimiter, attributes);
					}
					if (!currentFound && currentMailbox != null && aT.EW(info.Name, currentMailbox.Y()))
					{
						currentFound = true;
					}
				}
				if (currentMailbox != null && !currentFound)
				{
					ResetMailbox();
				}
				return names.Text;
			}
			finally
			{
				object obj = names;
				aT.j(ref obj);
				obj = boxes;
				aT.j(ref obj);
			}
		}

		public void w(int first, int last)
		{
			FetchMessageInfos(first, last);
		}

		/// <summary>
		/// ExamineBox opens the mailbox read-only and SelectBox opens it for changes. A new Jeb is
		/// built from the client's mailbox state. Its unseen value comes from a separate StatusBox
		/// query, whose UnseenMessages is passed to z.
		/// </summary>
		public void c(string name, bool readOnly)
		{
			CheckConnected();
			try
			{
				if (readOnly)
				{
					client.ExamineBox(name);
				}
				else
				{
					client.SelectBox(name);
				}
				mailboxLock.Acquire();
				try
				{
					ResetMailbox();
					currentMailbox = new Jeb(name);
					currentMailbox.a(client.MailBoxState);
					SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(name, 2);
					try
					{
						currentMailbox.z(state.UnseenMessages);
					}
					finally
					{
						object obj = state;
						aT.j(ref obj);
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		public void s()
		{
			CheckConnected();
			try
			{
				client.Noop();
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Appends raw message bytes to the selected mailbox while holding mailboxLock. An empty
		/// date sends no date. UpdateAfterAppend then adjusts the local counters.
		/// </summary>
		public void q(byte[] data, int flags, string date)
		{
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				SBIMAPClient.TElIMAPAppendResult result = new SBIMAPClient.TElIMAPAppendResult();
				object obj;
				try
				{
					try
					{
						System.IO.Stream stream = zq.a(data);
						try
						{
							if (aT.a(date))
							{
								client.Append(currentMailbox.Y(), JTa.ka(flags), stream, result);
							}
							else
							{
								client.Append(currentMailbox.Y(), JTa.ka(flags), aT.e(date), stream, result);
							}
						}
						finally
						{
							obj = stream;
							aT.j(ref obj);
						}
					}
					catch (aY)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						zq.kW(ex);
					}
					UpdateAfterAppend(flags, result);
				}
				finally
				{
					obj = result;
					aT.j(ref obj);
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Same as the byte-array overload, with the message read from the named file. An empty
		/// name is rejected before the connection checks.
		/// </summary>
		public void F(string fileName, int flags, string date)
		{
			if (aT.a(fileName))
			{
				aT.Ed(1048577, "The filename is not set");
			}
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				SBIMAPClient.TElIMAPAppendResult result = new SBIMAPClient.TElIMAPAppendResult();
				object obj;
				try
				{
					try
					{
						System.IO.Stream stream = zq.f(fileName);
						try
						{
							if (aT.a(date))
							{
								client.Append(currentMailbox.Y(), JTa.ka(flags), stream, result);
							}
							else
							{
								client.Append(currentMailbox.Y(), JTa.ka(flags), aT.e(date), stream, result);
							}
						}
						finally
						{
							obj = stream;
							aT.j(ref obj);
						}
					}
					catch (aY)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						zq.kW(ex);
					}
					UpdateAfterAppend(flags, result);
				}
				finally
				{
					obj = result;
					aT.j(ref obj);
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Serializes the message through Jef before appending it. If tempPath is set, a file named
		/// by a new GUID is written there, appended through F and deleted in finally. Otherwise a
		/// memory stream is used.
		/// </summary>
		public void q(int flags, string date)
		{
			if (message == null)
			{
				aT.Ed(1048578, "No mail message has been provided");
			}
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				Jef writer;
				object obj;
				if (!aT.a(tempPath))
				{
					string fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
					try
					{
						writer = new Jef(null, null);
						try
						{
							writer.kj(message);
							writer.c(fileName);
						}
						finally
						{
							obj = writer;
							aT.j(ref obj);
						}
						F(fileName, flags, date);
					}
					finally
					{
						aT.qT(fileName);
					}
				}
				else
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					try
					{
						writer = new Jef(null, null);
						try
						{
							writer.kj(message);
							writer.L(stream);
						}
						finally
						{
							obj = writer;
							aT.j(ref obj);
						}
						// The writer leaves the stream at its end. Without the rewind, Append
						// would read nothing from it.
						SBStreams.__Global.StreamRewind(stream);
						R(stream, flags, date);
					}
					finally
					{
						obj = stream;
						aT.j(ref obj);
					}
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Appends whatever the caller's stream holds from its current position. Only result is
		/// handed to aT.j here, not the stream.
		/// </summary>
		public void R(System.IO.Stream stream, int flags, string date)
		{
			if (stream == null)
			{
				aT.Ed(1048577, "No input stream provided");
			}
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				SBIMAPClient.TElIMAPAppendResult result = new SBIMAPClient.TElIMAPAppendResult();
				try
				{
					try
					{
						if (aT.a(date))
						{
							client.Append(currentMailbox.Y(), JTa.ka(flags), stream, result);
						}
						else
						{
							client.Append(currentMailbox.Y(), JTa.ka(flags), aT.e(date), stream, result);
						}
					}
					catch (System.Exception ex)
					{
						zq.kW(ex);
					}
					UpdateAfterAppend(flags, result);
				}
				finally
				{
					object obj = result;
					aT.j(ref obj);
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Updates the counters locally instead of asking the server again. A new message counts as
		/// recent, and as unseen unless the Seen bit (32) is in its flags, including zero flags.
		/// </summary>
		private void UpdateAfterAppend(int flags, SBIMAPClient.TElIMAPAppendResult result)
		{
			currentMailbox.h(currentMailbox.o() + 1);
			currentMailbox.X(currentMailbox.G() + 1);
			if ((flags & 32) == 0)
			{
				currentMailbox.z(currentMailbox.X() + 1);
			}
			// A UIDValidity of zero is taken to mean the server reported none, so the stored value
			// is kept.
			if (result.UIDValidity != 0)
			{
				currentMailbox.s(result.UIDValidity);
			}
			// A new entry is fetched only when the cache is a full listing and the server returned
			// exactly one UID in UID form. Otherwise the complete cache would miss the new
			// message, or there would be no single message to fetch.
			if (messageInfosComplete && result.UIDs.UID && result.UIDs.Count == 1)
			{
				AddMessageInfo(result.UIDs.Get(0).ID);
			}
		}

		/// <summary>
		/// Expunges the selected mailbox, then drops cached entries with bit 2 in X() to match. The
		/// counters change only for a full listing, since a partial cache cannot count every
		/// removed message. Example: three entries removed, one with bit 16 and two without bit 32,
		/// lowers the total by 3, recent by 1 and unseen by 2.
		/// </summary>
		public void q()
		{
			CheckConnected();
			CheckMailboxSelected();
			messageInfosLock.Acquire();
			try
			{
				try
				{
					client.Expunge(null);
					if (messageInfos.get_Count() == 0)
					{
						return;
					}
					int index = 0;
					int removed = 0;
					int removedRecent = 0;
					int removedUnseen = 0;
					while (index < messageInfos.get_Count())
					{
						Jel info = messageInfos.L(index);
						if ((info.X() & 2) == 0)
						{
							index++;
						}
						else
						{
							removed++;
							if ((info.X() & 16) != 0)
							{
								removedRecent++;
							}
							if ((info.X() & 32) == 0)
							{
								removedUnseen++;
							}
							messageInfos.RemoveAt(index);
						}
					}
					if (messageInfosComplete)
					{
						mailboxLock.Acquire();
						try
						{
							currentMailbox.h(currentMailbox.o() - removed);
							currentMailbox.X(currentMailbox.G() - removedRecent);
							currentMailbox.z(currentMailbox.X() - removedUnseen);
						}
						finally
						{
							mailboxLock.Release();
						}
					}
				}
				catch (aY)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				messageInfosLock.Release();
			}
		}

		/// <summary>
		/// Downloads the whole message into memory and returns its bytes. The result stays null
		/// unless the fetch completes.
		/// </summary>
		public byte[] I(int uid)
		{
			CheckConnected();
			CheckMailboxSelected();
			byte[] result = null;
			try
			{
				System.IO.Stream stream = new System.IO.MemoryStream();
				try
				{
					client.FetchMessage(uid, true, stream);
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
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
			return result;
		}

		/// <summary>
		/// Downloads the whole message into the file that zq.s opens for fileName.
		/// </summary>
		public void b(int uid, string fileName)
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				System.IO.Stream stream = zq.s(fileName);
				try
				{
					client.FetchMessage(uid, true, stream);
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
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// The stored message is dropped before the checks, so a failed call still leaves none. The
		/// download goes through a GUID-named temp file when tempPath is set, or through memory
		/// otherwise. It is parsed with JeH and stored through R(JdX).
		/// </summary>
		public void h(int uid)
		{
			object obj = message;
			aT.j(ref obj);
			message = (JdX)obj;
			CheckConnected();
			CheckMailboxSelected();
			JeH reader;
			if (!aT.a(tempPath))
			{
				string fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
				try
				{
					b(uid, fileName);
					reader = new JeH(null, null);
					try
					{
						reader.le(fileName);
						R(reader.Kv());
					}
					finally
					{
						obj = reader;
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
				System.IO.Stream stream = new System.IO.MemoryStream();
				try
				{
					Y(uid, stream);
					// Y leaves the stream positioned after the data, so it is rewound before JeH
					// reads it.
					SBStreams.__Global.StreamRewind(stream);
					reader = new JeH(null, null);
					try
					{
						reader.lk(stream);
						R(reader.Kv());
					}
					finally
					{
						obj = reader;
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

		/// <summary>
		/// Writes the message into the caller's stream, starting at its current position.
		/// </summary>
		public void Y(int uid, System.IO.Stream stream)
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				client.FetchMessage(uid, true, stream);
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Reloads every counter of the selected mailbox from the server: TotalMessages,
		/// RecentMessages, UnseenMessages, NextUID and UIDValidity, in that order.
		/// </summary>
		public void v()
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				mailboxLock.Acquire();
				try
				{
					SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(currentMailbox.Y(), 31);
					try
					{
						currentMailbox.h(state.TotalMessages);
						currentMailbox.X(state.RecentMessages);
						currentMailbox.z(state.UnseenMessages);
						currentMailbox.P(state.NextUID);
						currentMailbox.s(state.UIDValidity);
					}
					finally
					{
						object obj = state;
						aT.j(ref obj);
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// INBOX is matched without regard to case and has its own rename path. Other names use
		/// RenameOtherMailbox.
		/// </summary>
		public void G(string oldName, string newName)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(oldName, "INBOX"))
			{
				RenameInbox(newName);
			}
			else
			{
				RenameOtherMailbox(oldName, newName);
			}
		}

		/// <summary>
		/// Clears flags first, then sets them, so a flag present in both masks ends up set. The
		/// response is cleared before each Store, so it holds only the reply to the last Store
		/// sent.
		/// </summary>
		public void W(int uid, int flagsToSet, int flagsToClear)
		{
			CheckConnected();
			CheckMailboxSelected();
			SBIMAPClient.TElIMAPFetchResponse response = new SBIMAPClient.TElIMAPFetchResponse(true);
			try
			{
				if (flagsToClear != 0)
				{
					response.Clear();
					client.Store(uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapRemoveFlags, JTa.ka(flagsToClear), false, response);
				}
				if (flagsToSet != 0)
				{
					response.Clear();
					client.Store(uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapAddFlags, JTa.ka(flagsToSet), false, response);
				}
				messageInfosLock.Acquire();
				try
				{
					// Local state changes only when the server returned exactly one item and the
					// message is cached. Example: setting bit 32 on a message that lacked it
					// lowers the unseen count by one.
					if (messageInfos.get_Count() != 0 && response.Count == 1)
					{
						int index = IndexOfMessage(uid);
						if (index >= 0)
						{
							Jel info = messageInfos.L(index);
							bool wasRecent = (info.X() & 16) != 0;
							bool wasSeen = (info.X() & 32) != 0;
							SBIMAPClient.TElIMAPFetchResponseItem flagsItem = response.Get(0).GetByName("FLAGS");
							if (flagsItem != null)
							{
								info.M(JTa.kP(flagsItem.Flags));
								mailboxLock.Acquire();
								try
								{
									if (wasRecent && (info.X() & 16) == 0)
									{
										currentMailbox.X(currentMailbox.G() - 1);
									}
									if (!wasRecent && (info.X() & 16) != 0)
									{
										currentMailbox.X(currentMailbox.G() + 1);
									}
									if (wasSeen && (info.X() & 32) == 0)
									{
										currentMailbox.z(currentMailbox.X() + 1);
									}
									if (!wasSeen && (info.X() & 32) != 0)
									{
										currentMailbox.z(currentMailbox.X() - 1);
									}
								}
								finally
								{
									mailboxLock.Release();
								}
							}
						}
					}
				}
				finally
				{
					messageInfosLock.Release();
				}
			}
			finally
			{
				object obj = response;
				aT.j(ref obj);
			}
		}

		public string OL()
		{
			return this.oauthToken;
		}

		public Jeb OO()
		{
			return this.currentMailbox;
		}

		public JdX OP()
		{
			return this.message;
		}

		public JeG Ox()
		{
			return this.messageInfos;
		}

		public string OE()
		{
			return this.password;
		}

		public JeT OT()
		{
			return this.serverInfo;
		}

		/// <summary>
		/// While a session collects log lines, the live text is returned. After CloseClient, the
		/// text saved at close is returned.
		/// </summary>
		public string OJ()
		{
			if (sessionLogLines != null)
			{
				sessionLog = sessionLogLines.Text;
			}
			return sessionLog;
		}

		public string Of()
		{
			return this.userName;
		}

		public void w(string value)
		{
			this.oauthToken = value;
		}

		/// <summary>
		/// Nothing happens when the same instance is passed again. null drops the stored message.
		/// Any other value is copied into this class's own JdX through ES, and the caller's object
		/// is never kept.
		/// </summary>
		public void R(JdX value)
		{
			if (value == this.message)
			{
				return;
			}
			if (value == null)
			{
				object current = this.message;
				aT.j(ref current);
				this.message = (JdX)current;
			}
			else
			{
				if (this.message == null)
				{
					this.message = new JdX();
				}
				this.message.ES((aw)value);
			}
		}

		/// <summary>
		/// The password also goes to a live client. Login still sets client.Password for each
		/// method it tries.
		/// </summary>
		public void z(string value)
		{
			this.password = value;
			if (this.client != null)
			{
				this.client.Password = value;
			}
		}

		public void DA(string value)
		{
			this.userName = value;
			if (this.client != null)
			{
				this.client.Username = value;
			}
		}

		public override aN.sd xT()
		{
			return JeX.so.Instance;
		}

		/// <summary>
		/// Returns true as soon as aT.EW matches method against an element. A null or empty array
		/// gives false.
		/// </summary>
		private bool IsListed(string method, string[] methods)
		{
			bool found = true;
			string[] list = methods;
			int length;
			if (methods != null)
			{
				length = list.Length;
			}
			else
			{
				length = 0;
			}
			int last = length - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (aT.EW(method, methods[index]))
					{
						return found;
					}
					index++;
				} while (index != last);
			}
			return false;
		}

		private bool IsSupported(string method, string[] methods)
		{
			bool found = true;
			string[] list = methods;
			int length;
			if (methods != null)
			{
				length = list.Length;
			}
			else
			{
				length = 0;
			}
			int last = length - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (aT.EW(method, methods[index]))
					{
						return found;
					}
					index++;
				} while (index != last);
			}
			return false;
		}

		/// <summary>
		/// Preference order decides. Example: preferred "XOAUTH2,PLAIN" and supported
		/// "PLAIN,XOAUTH2" give "XOAUTH2". If no entry matches, the initial value is returned, and
		/// Login treats that as no method left.
		/// </summary>
		private string SelectAuthMethod(string[] preferred, string[] supported)
		{
			string[] list = preferred;
			int length;
			if (preferred != null)
			{
				length = list.Length;
			}
			else
			{
				length = 0;
			}
			int last = length - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (IsSupported(preferred[index], supported))
					{
						string method = preferred[index];
						return method;
					}
					index++;
				} while (index != last);
			}
			return aT.e();
		}

		/// <summary>
		/// Factory registered through Jfw.sV. xH reports JeX as the created type, p builds a new
		/// JeX for the given owner and context, and xT hands out the static Instance.
		/// </summary>
		public class so : Jfw.sV
		{
			internal static readonly JeX.so Instance;

			public so()
			{
			}

			public override Type xH()
			{
				return typeof(sbx.JeX);
			}

			static so()
			{
				Instance = new JeX.so();
			}


			public override object p(object owner, object context)
			{
				return new sbx.JeX(owner, context);
			}
		}
	}
}
