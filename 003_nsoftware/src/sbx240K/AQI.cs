/*
 * Wraps an SSH client connection in a component with a synchronous mode and an asynchronous,
 * buffered mode. ResetClient builds the client, terminal and terminal settings objects, and it
 * wires the client's events to handlers that record negotiated details in connectionInfo, decide
 * host-key trust against a trusted-keys file, and forward notifications to the owner. Connect,
 * ConnectAndExec and the other fn-tagged methods first apply settings through PrepareConnection.
 * In synchronous mode they then call the client directly. In asynchronous mode BB starts a worker
 * object, and RunWorker loops while that worker exists, moving outBuffer and queued specials to
 * the client and filling inBuffer and errBuffer from it under outLock and inLock. Named
 * configuration values are read and written through Ah and o, and BV passes every owned object
 * through fo.v.
 */
using System;
using System.ComponentModel;
namespace sbx240k
{
	[fX("SSHClient", 1541, "")]
	public class AQI : fp
	{
		/// <summary>
		/// Set only when the constructor's component is an AQl. Every handler checks it for null,
		/// so without an owner the events are dropped and HandleKeyValidate leaves an unknown host
		/// key rejected.
		/// </summary>
		protected internal AQl owner;
		/// <summary>
		/// ResetClient recreates this on every reset and attaches all the handlers below to the new
		/// instance, so values set on the old client through the accessors do not carry over.
		/// </summary>
		protected internal SBSimpleSSH.TElSimpleSSHClient client;
		protected internal SBSSHTerm.TElTerminalInfo terminalInfo;
		protected internal AQz terminal;
		/// <summary>
		/// Given to the client as its KeyStorage. ResetClient and PrepareConnection clear it, and
		/// PrepareConnection then adds clientKey's key when one is set.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage keyStorage;
		protected internal lC proxySettings;
		protected internal IB connectionSettings;
		protected internal AAE sshSettings;
		protected internal zG connectionInfo;
		protected internal AAt terminalSettings;
		protected internal AAp extraSettings;
		/// <summary>
		/// Filled from the client when the connection closes and after each completed command.
		/// ResetClient and PrepareConnection reset them to 0 and empty strings, so after several
		/// commands they hold the values of the last one.
		/// </summary>
		protected internal int exitStatus;
		protected internal string exitMessage;
		protected internal string exitSignal;
		/// <summary>
		/// Read in HandleKeyValidate and rewritten there for action 2. When it is empty, no file is
		/// loaded and accepted keys are not saved.
		/// </summary>
		protected internal string trustedKeysFile;
		/// <summary>
		/// Instances owned by this component. R and HandlePrivateKeyNeeded load clientKey through
		/// H, HandleKeyValidate loads the server's key into serverKey, and both pass through fo.v
		/// when cleared and in BV.
		/// </summary>
		protected internal St clientKey;
		protected internal St serverKey;
		/// <summary>
		/// Set by HandleError: origin is 0 for local and 1 for remote, severity is 1 for non-fatal
		/// and 2 for fatal. Both can also be written through the ErrorOrigin and ErrorSeverity
		/// configuration names.
		/// </summary>
		protected internal int errorOrigin;
		protected internal int errorSeverity;
		/// <summary>
		/// Every send and receive method branches on this flag, choosing between direct client
		/// calls and the buffered worker path. s does not store a new value while working is true.
		/// </summary>
		protected internal bool asyncMode;
		/// <summary>
		/// BB sets this just before opening. Cleanup clears it, and so do a failed or aborted
		/// RunWorker. Poll calls fo.m when it is false, and BB and U call fo.m when it is true.
		/// </summary>
		protected internal bool working;
		protected internal AQf worker;
		/// <summary>
		/// outBuffer holds bytes that Send and SendBytes queue for the worker. inBuffer and
		/// errBuffer hold received standard and extended data for the receive methods. The matching
		/// Length field counts the valid bytes from index 0, and the array's capacity can exceed
		/// it.
		/// </summary>
		protected internal byte[] outBuffer;
		protected internal byte[] inBuffer;
		protected internal byte[] errBuffer;
		protected internal int outLength;
		protected internal int inLength;
		protected internal int errLength;
		/// <summary>
		/// A semicolon-separated queue of special names such as "keepalive;disconnect", consumed
		/// one entry per worker pass. outLock guards it together with outBuffer and outLength.
		/// </summary>
		protected internal string pendingSpecials;
		/// <summary>
		/// inLock guards inBuffer, errBuffer and their lengths, and outLock guards outBuffer,
		/// outLength and pendingSpecials. Changes use WaitToWrite and pure reads use WaitToRead,
		/// and each is released with Done in a finally.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource inLock;
		protected internal SBSharedResource.TElSharedResource outLock;
		/// <summary>
		/// ResetClient sets this back to 65200. A value written through the BlockSize name only
		/// sizes the worker's dataBuffer and extBuffer the next time RunWorker starts.
		/// </summary>
		protected internal int blockSize;
		/// <summary>
		/// Rebuilds the connection objects in dependency order: terminalInfo and the client first,
		/// then the terminal on top of the client, then terminalSettings bound to that terminal.
		/// Each old instance passes through fo.v before it is replaced. The settings objects are
		/// not recreated, only reset through their own calls, so they must already exist, which is
		/// why the constructor creates them before calling this.
		/// </summary>
		private void ResetClient()
		{
			keyStorage.Clear();
			object disposable;
			if (terminalInfo != null)
			{
				disposable = terminalInfo;
				fo.v(ref disposable);
				terminalInfo = (SBSSHTerm.TElTerminalInfo)disposable;
			}
			terminalInfo = new SBSSHTerm.TElTerminalInfo(null);
			if (client != null)
			{
				disposable = client;
				fo.v(ref disposable);
				client = (SBSimpleSSH.TElSimpleSSHClient)disposable;
			}
			// The new client receives the shared keyStorage and terminalInfo and every handler
			// below. Leaving out a subscription would stop the matching owner event or
			// connectionInfo update without any error.
			client = new SBSimpleSSH.TElSimpleSSHClient();
			client.KeyStorage = keyStorage;
			client.TerminalInfo = terminalInfo;
			client.OnError += new SBUtils.TSBErrorEvent(HandleError);
			client.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(HandleKeyValidate);
			client.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(HandleAuthenticationFailed);
			client.ObribeMexationSuccess += new SBTypes.TNotifyEvent(HandleAuthenticationSuccess);
			client.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(HandleAuthenticationAttempt);
			client.OnBanner += new SBSSHCommon.TSSHBannerEvent(HandleBanner);
			client.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(HandlePasswordChangeRequest);
			client.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(HandlePrivateKeyNeeded);
			client.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(HandleAuthenticationStart);
			client.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(HandleKexInitReceived);
			client.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleCloseConnection);
			client.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(HandleSendCommandRequest);
			client.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(HandleCommandCompleted);
			if (terminal != null)
			{
				disposable = terminal;
				fo.v(ref disposable);
				terminal = (AQz)disposable;
			}
			// The terminal is built from the client just created, so this must come after the
			// client's creation. terminalSettings must come after the terminal because it is bound
			// to it.
			terminal = new AQz(client);
			if (terminalSettings != null)
			{
				disposable = terminalSettings;
				fo.v(ref disposable);
				terminalSettings = (AAt)disposable;
			}
			terminalSettings = new AAt();
			terminalSettings.v(terminal);
			proxySettings.J();
			connectionSettings.c();
			sshSettings.yE();
			connectionInfo.sY();
			extraSettings.u();
			// R(null) drops any client key, and the previous connection's serverKey goes through
			// fo.v below.
			R(null);
			if (serverKey != null)
			{
				disposable = serverKey;
				fo.v(ref disposable);
				serverKey = (St)disposable;
			}
			asyncMode = false;
			working = false;
			// All three buffers start with 65200 bytes of capacity and zero valid bytes, and the
			// exit values start at 0 and empty strings.
			blockSize = 65200;
			outBuffer = new byte[blockSize];
			inBuffer = new byte[blockSize];
			errBuffer = new byte[blockSize];
			outLength = 0;
			inLength = 0;
			errLength = 0;
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}
		/// <summary>
		/// The constructor registers this with connectionInfo. It reports the client's running byte
		/// totals and the server's close reason through the ref parameters whenever connectionInfo
		/// calls it.
		/// </summary>
		protected internal void HandleConnectionStats(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason)
		{
			bytesSent = client.TotalBytesSent;
			bytesReceived = client.TotalBytesReceived;
			closeReason = client.ServerCloseReason;
		}
		/// <summary>
		/// Severity and origin are stored before the owner's error event, so a handler can read
		/// them through the ErrorOrigin and ErrorSeverity names. Only a fatal error leads to fo.m,
		/// and that happens after the owner has been notified. The message given to the owner is
		/// empty.
		/// </summary>
		protected internal void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
				errorSeverity = 2;
			else
				errorSeverity = 1;
			if (remote)
				errorOrigin = 1;
			else
				errorOrigin = 0;
			if (owner != null)
				owner.FireError(errorCode, "");
			if (fatal)
				fo.m(errorCode, "SSH protocol error");
		}
		/// <summary>
		/// Decides whether the server's host key is accepted. The key is copied into serverKey, and
		/// its SHA-256 fingerprint and bit count are stored in connectionInfo before any decision,
		/// so they are available even when the key is rejected. Trusted entries are matched by
		/// algorithm plus SHA-1 fingerprint, while the owner events receive the SHA-256
		/// fingerprint.
		/// </summary>
		protected internal void HandleKeyValidate(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool validate)
		{
			// The key is rejected by default; only the accepting paths below set this to true.
			validate = false;
			if (serverKey == null)
				serverKey = new St();
			serverKey.H(key);
			connectionInfo.Qw(key.FingerprintSHA256String);
			connectionInfo.QY(key.Bits);
			SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage(null);
			try
			{
				bool known = false;
				// An empty or missing path leaves trustedKeys empty, so every key falls through to
				// the unknown-key branch. A file that exists but fails LoadPublic goes to fo.m
				// with the load-failure code.
				if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysFile) && System.IO.File.Exists(trustedKeysFile))
				{
					try
					{
						trustedKeys.LoadPublic(trustedKeysFile);
					}
					catch (System.Exception)
					{
						fo.m(34603009, "Failed to loaded the trusted keys");
					}
				}
				int count = trustedKeys.Count;
				for (int i = 0; i < count; i++)
				{
					// A trusted entry counts only when both the algorithm and the SHA-1
					// fingerprint match; the same fingerprint under a different algorithm is not a
					// match.
					if (trustedKeys[i].Algorithm == key.Algorithm && SBStrUtils.__Global.StringEquals(trustedKeys[i].FingerprintSHA1String, key.FingerprintSHA1String))
					{
						known = true;
						break;
					}
				}
				if (known)
				{
					if (owner != null)
						owner.FireKnownKeyReceived(SV.H(key.Algorithm), key.Bits, key.FingerprintSHA256String);
					validate = true;
				}
				else if (owner != null)
				{
					// The starting action is 1 or 3, depending on gH().yW(). The owner can change
					// it through the array from fo.y, and fo.b reads it back. Action 1 accepts for
					// this connection only. Action 2 accepts and, when a path is set, appends the
					// key with an empty comment to trustedKeysFile. Any other value leaves the key
					// rejected.
					int action;
					if (gH().yW())
						action = 1;
					else
						action = 3;
					int[] actionRef = fo.y(action);
					owner.FireUnknownKeyReceived(SV.H(key.Algorithm), key.Bits, key.FingerprintSHA256String, actionRef);
					action = fo.b(actionRef);
					if (action == 1)
						validate = true;
					else if (action == 2)
					{
						if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysFile))
						{
							trustedKeys.Add(key);
							trustedKeys[trustedKeys.Count - 1].Comment = "";
							trustedKeys.SavePublic(trustedKeysFile);
						}
						validate = true;
					}
				}
			}
			finally
			{
				// trustedKeys goes through fo.v on every path, including when LoadPublic or
				// SavePublic fails.
				object disposable = trustedKeys;
				fo.v(ref disposable);
				trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)disposable;
			}
		}
		protected internal void HandleAuthenticationFailed(object sender, int authType)
		{
			if (owner != null)
				owner.FireAuthFailed(authType);
		}
		protected internal void HandleAuthenticationSuccess(object sender)
		{
			if (owner != null)
				owner.FireAuthSucceeded();
		}
		/// <summary>
		/// authType 2 is the bit PrepareConnection adds to AuthenticationTypes when a client key is
		/// set. For that type, the key's details are copied into connectionInfo before the owner
		/// hears about the attempt.
		/// </summary>
		protected internal void HandleAuthenticationAttempt(object sender, int authType, object authParam)
		{
			if (authType == 2 && clientKey != null)
			{
				connectionInfo.Qn(clientKey.lO());
				connectionInfo.Qk(clientKey.lh());
				connectionInfo.QG(clientKey.lK());
			}
			if (owner != null)
				owner.FireAuthAttempt(authType);
		}
		protected internal void HandleBanner(object sender, byte[] text, byte[] language)
		{
			if (owner != null)
				owner.FireBanner(text, language);
		}
		/// <summary>
		/// The ref values go to the owner in the arrays made by fo.Hs and fo.HA and are read back
		/// afterwards, so an owner handler can supply the new password or cancel. Without an owner,
		/// both keep the values the client passed in.
		/// </summary>
		protected internal void HandlePasswordChangeRequest(object sender, string prompt, ref string newPassword, ref bool cancel)
		{
			if (owner != null)
			{
				string[] passwordRef = fo.Hs(newPassword);
				bool[] cancelRef = fo.HA(cancel);
				owner.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
				newPassword = fo.HM(passwordRef);
				cancel = fo.HH(cancelRef);
			}
		}
		/// <summary>
		/// clientKey is loaded from the requested key, the owner may change it during
		/// FirePrivateKeyNeeded, and clientKey.e_ is then copied back into key, so the client sees
		/// the owner's version. Without an owner nothing runs, and skip keeps its incoming value.
		/// </summary>
		protected internal void HandlePrivateKeyNeeded(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool skip)
		{
			if (owner != null)
			{
				bool[] skipRef = fo.HA(skip);
				if (clientKey == null)
					clientKey = new St();
				clientKey.H(key);
				owner.FirePrivateKeyNeeded(skipRef);
				clientKey.e_.Copy(ref key);
				skip = fo.HH(skipRef);
			}
		}
		/// <summary>
		/// Copies the client's negotiated algorithms into connectionInfo when authentication
		/// starts. Each direction's cipher key length is looked up in SSH2CipherKeyLengths using
		/// the algorithm's numeric value as the index.
		/// </summary>
		protected internal void HandleAuthenticationStart(object sender, int supportedAuths)
		{
			connectionInfo.BS(client.EncryptionAlgorithmClientToServer);
			connectionInfo.QQ(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmClientToServer]);
			connectionInfo.Bl(client.EncryptionAlgorithmServerToClient);
			connectionInfo.QX(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmServerToClient]);
			connectionInfo.BI(client.MacAlgorithmClientToServer);
			connectionInfo.Bf(client.MacAlgorithmServerToClient);
			connectionInfo.Bz(client.CompressionAlgorithmClientToServer);
			connectionInfo.Qp(client.CompressionAlgorithmServerToClient);
			connectionInfo.QA(client.KexAlgorithm);
			connectionInfo.Qt(0);
			connectionInfo.QB(client.PublicKeyAlgorithm);
		}
		/// <summary>
		/// Stores the raw text of the server's key-exchange lines and the server software name.
		/// </summary>
		protected internal void HandleKexInitReceived(object sender, SBStringList.TElStringList kexLines)
		{
			connectionInfo.QE(kexLines.Text);
			connectionInfo.Qr(client.ServerSoftwareName);
		}
		/// <summary>
		/// The exit values come from the closing client itself. Only crError and crClose raise
		/// Disconnect, with 0 and 1 respectively; any other reason updates the exit values without
		/// an owner event.
		/// </summary>
		protected internal void HandleCloseConnection(object sender, SBUtils.TSBCloseReason reason)
		{
			exitStatus = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
			exitMessage = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
			exitSignal = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
			if (owner != null)
			{
				switch (reason)
				{
					case SBUtils.TSBCloseReason.crError:
						owner.FireDisconnect(0);
						break;
					case SBUtils.TSBCloseReason.crClose:
						owner.FireDisconnect(1);
						break;
				}
			}
		}
		protected internal void HandleSendCommandRequest(object sender, string command, int index)
		{
			if (owner != null)
				owner.FireCommandStart(command);
		}
		/// <summary>
		/// The exit values are overwritten per command, so after a run with several commands they
		/// describe the last completed one.
		/// </summary>
		protected internal void HandleCommandCompleted(object sender, string command, int status, string message, string signal)
		{
			exitStatus = status;
			exitMessage = message;
			exitSignal = signal;
			if (owner != null)
				owner.FireCommandCompleted(command, status, message, signal);
		}
		/// <summary>
		/// Each step has its own catch, so a failing Close does not stop the worker from being
		/// terminated. worker becomes null even when Terminate throws, which ends RunWorker's loop,
		/// and working is cleared on every path.
		/// </summary>
		protected internal void Cleanup()
		{
			try
			{
				if (client.Active)
					client.Close(false);
			}
			catch (System.Exception)
			{
			}
			try
			{
				if (worker != null)
				{
					try
					{
						worker.Terminate();
					}
					finally
					{
						worker = null;
					}
				}
			}
			catch (System.Exception)
			{
			}
			working = false;
		}
		/// <summary>
		/// Creates the worker for the asynchronous path with this instance and resumes it. BB
		/// returns without waiting for the connection to open.
		/// </summary>
		protected internal void StartWorker()
		{
			worker = new AQf(this);
			worker.Resume();
		}
		/// <summary>
		/// Opens the connection, raises Connect, then loops until worker is null or terminated.
		/// Each pass does at most one send action under outLock, and a queued special takes
		/// priority over data. It then reads everything the client has ready. An exception in the
		/// loop clears working, and worker is set to null at the end in every case.
		/// </summary>
		protected internal void RunWorker()
		{
			// -1 means nothing has been received on that stream yet. After each append the value
			// is the total number of bytes buffered for the stream, which FireDataReceived reports
			// beside the chunk size.
			int stdoutTotal = -1;
			int stderrTotal = -1;
			try
			{
				try
				{
					try
					{
						client.Open();
					}
					catch (System.Exception)
					{
						// A failed open ends the worker without firing Connect and clears working.
						// The finally block below still records the web tunnel response.
						working = false;
						return;
					}
				}
				finally
				{
					// For proxy type 3 the web tunnel response is recorded whether Open succeeded
					// or failed, so the owner can inspect a rejected tunnel.
					if (proxySettings.A == 3)
					{
						proxySettings.O(client.WebTunnelResponseHeaders.Text);
						proxySettings.HH(client.WebTunnelResponseBody);
					}
				}
				// These are allocated once per run from the current blockSize. Sends are cut to
				// this size, so a larger amount of queued output takes several passes.
				byte[] dataBuffer = new byte[blockSize];
				byte[] extBuffer = new byte[blockSize];
				pendingSpecials = "";
				if (owner != null)
					owner.FireConnect();
				uint lastActivity = SBDateUtils.__Global.GetTickCount();
				while (worker != null && !worker.Terminated)
				{
					int sendCount = 0;
					string special = "";
					outLock.WaitToWrite();
					try
					{
						int pendingLength = pendingSpecials != null ? pendingSpecials.Length : 0;
						if (pendingLength > 0)
						{
							// Only one special is handled per pass. With "keepalive;disconnect"
							// queued, this pass takes "keepalive" and leaves "disconnect" for the
							// next pass.
							int separator = SBStrUtils.__Global.StringIndexOf(pendingSpecials, ';');
							if (separator >= 0)
							{
								special = SBStrUtils.__Global.StringSubstring(pendingSpecials, 0, separator);
								pendingSpecials = SBStrUtils.__Global.StringSubstring(pendingSpecials, separator + 1);
							}
							else
							{
								special = pendingSpecials;
								pendingSpecials = "";
							}
						}
						else if (outLength > 0)
						{
							// Up to dataBuffer.Length bytes are taken from the front of outBuffer
							// and the rest is moved down. For example, with 70000 bytes queued and
							// a 65200-byte buffer, 65200 are sent now and outLength becomes 4800.
							long available = outLength;
							int capacity = dataBuffer != null ? dataBuffer.Length : 0;
							sendCount = (int)SBUtils.__Global.Min(available, capacity);
							if (sendCount > 0)
							{
								fo.H(outBuffer, 0, dataBuffer, 0, sendCount);
								fo.H(outBuffer, sendCount, outBuffer, 0, outLength - sendCount);
								outLength -= sendCount;
							}
						}
					}
					finally
					{
						outLock.Done();
					}
					// The send happens after outLock is released, so code queuing output through
					// outLock is not held up by the network write.
					int specialLength = special != null ? special.Length : 0;
					if (specialLength > 0)
						e(special);
					else if (sendCount > 0)
					{
						client.SendData(dataBuffer, 0, sendCount);
						// remaining is read under the lock after the send, so it also counts
						// anything queued in the meantime.
						outLock.WaitToRead();
						int remaining;
						try
						{
							remaining = outLength;
						}
						finally
						{
							outLock.Done();
						}
						if (owner != null)
							owner.FireDataSent(sendCount, remaining);
						lastActivity = SBDateUtils.__Global.GetTickCount();
					}
					// Each check waits up to 200 ms, and the loop keeps reading while data keeps
					// arriving, so a busy incoming stream delays the next send pass.
					while (client.CanReceive(200))
					{
						int dataCount = dataBuffer != null ? dataBuffer.Length : 0;
						int extCount = extBuffer != null ? extBuffer.Length : 0;
						client.ReceiveData(ref dataBuffer, ref dataCount, ref extBuffer, ref extCount);
						inLock.WaitToWrite();
						try
						{
							if (dataCount > 0)
							{
								int capacity = inBuffer != null ? inBuffer.Length : 0;
								// Growth adds 16384 bytes beyond what is needed. For example, with
								// 65000 bytes buffered, 1000 arriving and a capacity of 65200,
								// fo.v is asked for 66000 + 16384 = 82384.
								if (capacity < inLength + dataCount)
									inBuffer = fo.v(inBuffer, inLength + dataCount + 16384);
								fo.H(dataBuffer, 0, inBuffer, inLength, dataCount);
								inLength += dataCount;
								stdoutTotal = inLength;
							}
							if (extCount > 0)
							{
								int capacity = errBuffer != null ? errBuffer.Length : 0;
								if (capacity < errLength + extCount)
									errBuffer = fo.v(errBuffer, errLength + extCount + 16384);
								fo.H(extBuffer, 0, errBuffer, errLength, extCount);
								errLength += extCount;
								stderrTotal = errLength;
							}
						}
						finally
						{
							inLock.Done();
						}
						if (owner != null)
						{
							if (dataCount > 0)
								owner.FireDataReceived(0, dataCount, stdoutTotal);
							if (extCount > 0)
								owner.FireDataReceived(1, extCount, stderrTotal);
						}
						lastActivity = SBDateUtils.__Global.GetTickCount();
					}
					// With throttle control on, the pause depends on how long ago the last send or
					// receive was. More than 10000 ms of idle time gives a 500 ms sleep, more than
					// 2000 ms gives 300 ms, and otherwise 0; for example, 5000 ms idle sleeps 300
					// ms. With throttle control off, the loop only yields with Sleep(0).
					if (client.ThrottleControl)
					{
						uint now = SBDateUtils.__Global.GetTickCount();
						uint idle = SBDateUtils.__Global.TickDiff(lastActivity, now);
						uint delay;
						if (idle > 10000U)
							delay = 500U;
						else if (idle > 2000U)
							delay = 300U;
						else
							delay = 0U;
						SBThreading.__Global.Sleep((int)delay);
					}
					else
						SBThreading.__Global.Sleep(0);
				}
			}
			catch (System.Exception)
			{
				working = false;
			}
			finally
			{
				worker = null;
			}
		}
		/// <summary>
		/// Copies every setting onto the client before an open; BB and U call it after their state
		/// checks. It clears the previous server key and the key storage, applies sshSettings, the
		/// address and the port, sets the authentication-type bits, then the proxy, local socket
		/// and DNS options, and finally resets the exit values.
		/// </summary>
		protected internal void PrepareConnection(string address, int port)
		{
			if (serverKey != null)
			{
				object disposable = serverKey;
				fo.v(ref disposable);
				serverKey = (St)disposable;
			}
			keyStorage.Clear();
			sshSettings.up(client.InternalClient);
			client.Address = address;
			// A port of 0 means the default SSH port, 22.
			if (port == 0)
				client.Port = 22;
			else
				client.Port = port;
			// Bit 2 is set when a client key exists and cleared otherwise. 65533 is 0xFFFD, every
			// bit of the low sixteen except that one, so the mask also drops any bits above the
			// sixteenth. Bit 128 follows sshSettings.yv() in the same way, using the mask 65407
			// (0xFF7F).
			if (clientKey != null)
			{
				keyStorage.Add(clientKey.e_);
				client.AuthenticationTypes = client.AuthenticationTypes | 2;
			}
			else
				client.AuthenticationTypes = client.AuthenticationTypes & 65533;
			if (sshSettings.yv())
				client.AuthenticationTypes = client.AuthenticationTypes | 128;
			else
				client.AuthenticationTypes = client.AuthenticationTypes & 65407;
			// Proxy type 4 goes to fo.m with the HTTP proxy message. Types 1 and 2 configure
			// SOCKS, with SocksVersion 1 for type 2 and 0 for type 1. Type 3 configures the web
			// tunnel. Any other value empties every SOCKS and web tunnel field. SOCKS
			// authentication is turned on only when a user name is set.
			switch (proxySettings.A)
			{
				case 4:
					fo.m(1048578, "Cannot use the HTTP proxy server");
					break;
				case 1:
				case 2:
					client.UseSocks = true;
					client.SocksUserCode = proxySettings.u();
					client.SocksPassword = proxySettings.W();
					client.SocksServer = proxySettings.sC();
					client.SocksPort = proxySettings.ss();
					if (!SBStrUtils.__Global.StringIsEmpty(proxySettings.u()))
						client.SocksAuthentication = 1;
					else
						client.SocksAuthentication = 0;
					client.SocksUseIPv6 = proxySettings.sh();
					if (proxySettings.A == 2)
						client.SocksVersion = 1;
					else
						client.SocksVersion = 0;
					break;
				case 3:
					client.WebTunnelUserId = proxySettings.u();
					client.WebTunnelPassword = proxySettings.W();
					client.WebTunnelAddress = proxySettings.sC();
					client.WebTunnelPort = proxySettings.ss();
					client.WebTunnelRequestHeaders.Text = proxySettings.sM();
					client.WebTunnelAuthentication = proxySettings.sN();
					break;
				default:
					client.UseSocks = false;
					client.SocksUserCode = "";
					client.SocksPassword = "";
					client.SocksServer = "";
					client.SocksPort = 0;
					client.SocksAuthentication = 0;
					client.SocksUseIPv6 = false;
					client.WebTunnelUserId = "";
					client.WebTunnelPassword = "";
					client.WebTunnelAddress = "";
					client.WebTunnelPort = 0;
					client.WebTunnelRequestHeaders.Text = "";
					client.WebTunnelResponseHeaders.Text = "";
					client.WebTunnelAuthentication = 0;
					break;
			}
			client.LocalAddress = connectionSettings.Z();
			client.LocalPort = connectionSettings.un();
			client.SocketTimeout = connectionSettings.H();
			client.IncomingSpeedLimit = connectionSettings.uu();
			client.OutgoingSpeedLimit = connectionSettings.uj();
			client.UseIPv6 = connectionSettings.uf();
			client.DNS.Port = (ushort)connectionSettings.uy();
			connectionSettings.Bj(client.DNS.Servers);
			client.DNS.QueryTimeout = connectionSettings.uw();
			client.DNS.TotalTimeout = connectionSettings.uv();
			// DNS mode 1 turns the resolver off. Mode 2 turns it on without security and with
			// AllowStatuses 11. Mode 3 turns it on with security and with AllowStatuses 8. Other
			// values leave the DNS flags as they were.
			switch (connectionSettings.p)
			{
				case 1:
					client.DNS.Enabled = false;
					break;
				case 2:
					client.DNS.Enabled = true;
					client.DNS.AllowStatuses = 11;
					client.DNS.UseSecurity = false;
					break;
				case 3:
					client.DNS.Enabled = true;
					client.DNS.AllowStatuses = 8;
					client.DNS.UseSecurity = true;
					break;
			}
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}
		/// <summary>
		/// Returns the terminal's configured line ending when it is non-empty; otherwise a single
		/// LF byte (10).
		/// </summary>
		protected internal byte[] GetLineEnding()
		{
			byte[] configured = terminal.XA();
			int length = configured != null ? configured.Length : 0;
			byte[] lineEnding;
			if (length > 0)
				lineEnding = terminal.XA();
			else
			{
				lineEnding = new byte[1];
				lineEnding[0] = 10;
			}
			return lineEnding;
		}
		/// <summary>
		/// A client that is no longer active still passes this check while CanReceive(-2) is true,
		/// so the receive methods can keep reading after the connection drops.
		/// </summary>
		protected internal void CheckCanReceive()
		{
			if (!client.Active && !client.CanReceive(-2))
				fo.m(1048579, "The client is not connected");
		}
		protected internal void CheckConnected()
		{
			if (!client.Active)
				fo.m(1048579, "The client is not connected");
		}
		/// <summary>
		/// These accessors read and write properties of the current client directly. Because
		/// ResetClient replaces the client, values set through them do not survive a reset.
		/// </summary>
		public string W()
		{
			return client.Username;
		}
		public void y(string value)
		{
			client.Username = value;
		}
		public string u()
		{
			return client.Password;
		}
		public void v(string value)
		{
			client.Password = value;
		}
		public St y()
		{
			return clientKey;
		}
		/// <summary>
		/// A null value passes the current clientKey through fo.v. Otherwise the argument's e_ is
		/// loaded through H into a clientKey owned by this component, so the caller's St stays a
		/// separate object from the stored one.
		/// </summary>
		public void R(St value)
		{
			if (value == null)
			{
				if (clientKey != null)
				{
					object disposable = clientKey;
					fo.v(ref disposable);
					clientKey = (St)disposable;
				}
			}
			else
			{
				if (clientKey == null)
					clientKey = new St();
				clientKey.H(value.e_);
			}
		}
		public St P()
		{
			return serverKey;
		}
		public lC q()
		{
			return proxySettings;
		}
		public IB c()
		{
			return connectionSettings;
		}
		public AAE gH()
		{
			return sshSettings;
		}
		public AAt gg()
		{
			return terminalSettings;
		}
		public AAp gS()
		{
			return extraSettings;
		}
		public zG gF()
		{
			return connectionInfo;
		}
		public int ge()
		{
			return client.AuthAttempts;
		}
		public void T(int value)
		{
			client.AuthAttempts = value;
		}
		public bool gN()
		{
			return client.Active;
		}
		public string gJ()
		{
			return trustedKeysFile;
		}
		public void q(string value)
		{
			trustedKeysFile = value;
		}
		public string gX()
		{
			return client.Subsystem;
		}
		public void D(string value)
		{
			client.Subsystem = value;
		}
		public string gM()
		{
			return client.Commands.Text;
		}
		public void K(string value)
		{
			client.Commands.Text = value;
		}
		public bool gB()
		{
			return asyncMode;
		}
		/// <summary>
		/// While working is true the new value is not stored, because the buffers and worker of the
		/// current mode are already in use.
		/// </summary>
		public void s(bool value)
		{
			if (working)
				fo.m(34603010, "Cannot change mode when active");
			else
				asyncMode = value;
		}
		/// <summary>
		/// The LocalCharset and RemoteCharset names route to these accessors; reads return an empty
		/// string and writes store nothing.
		/// </summary>
		public string gD()
		{
			return "";
		}
		public void i(string value)
		{
		}
		public string gt()
		{
			return "";
		}
		public void O(string value)
		{
		}
		public string gl()
		{
			return exitSignal;
		}
		public string gW()
		{
			return exitMessage;
		}
		public int gu()
		{
			return exitStatus;
		}
		/// <summary>
		/// Performs one special action immediately; RunWorker also calls it for queued specials.
		/// Names match regardless of case. fI exceptions pass through unchanged, and any other
		/// failure goes to IM.m with the write-failure code.
		/// </summary>
		public void e(string special)
		{
			CheckConnected();
			string name = SBStrUtils.__Global.StringToLower(special);
			try
			{
				if (name == "eof")
					client.SendEOF();
				else if (name == "keepalive")
					client.SendKeepAlive();
				else if (name == "disconnect")
					gr();
				else
					fo.m(1048577, "Unsupported special character");
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.m(ex, 34603013, "Failed to write data to the connection");
			}
		}
		/// <summary>
		/// Errors from Close(true) are swallowed, and Cleanup runs in the finally, so the worker is
		/// stopped and working is cleared even when closing fails.
		/// </summary>
		public void gr()
		{
			try
			{
				client.Close(true);
			}
			catch (System.Exception)
			{
			}
			finally
			{
				Cleanup();
			}
		}
		/// <summary>
		/// Handles reads of named configuration values, converted through BM()'s Bw; names not
		/// listed fall to the base class. For AllAlgorithms, the temporary string list goes through
		/// fo.v even when filling or converting it throws.
		/// </summary>
		protected override string Ah(string name)
		{
			if (fo.e(name, "ErrorOrigin"))
				return this.BM().Bw(errorOrigin);
			else if (fo.e(name, "ErrorSeverity"))
				return this.BM().Bw(errorSeverity);
			else if (fo.e(name, "SendCommandEOF"))
				return this.BM().Bw(client.SendCommandEOF);
			else if (fo.e(name, "ThrottleControl"))
				return this.BM().Bw(client.ThrottleControl);
			else if (fo.e(name, "LocalCharset"))
				return gD();
			else if (fo.e(name, "RemoteCharset"))
				return gt();
			else if (fo.e(name, "BlockSize"))
				return this.BM().Bw(blockSize);
			else if (fo.e(name, "CommandTimeout"))
				return this.BM().Bw(client.CommandTimeout);
			else if (fo.e(name, "EarlyIdString"))
				return this.BM().Bw(client.EarlyIdString);
			else if (fo.e(name, "KexAlgorithms"))
				return this.BM().Bw(sshSettings.T(true, 0));
			else if (fo.e(name, "PublicKeyAlgorithms"))
				return this.BM().Bw(sshSettings.T(true, 1));
			else if (fo.e(name, "EncryptionAlgorithms"))
				return this.BM().Bw(sshSettings.T(true, 2));
			else if (fo.e(name, "MacAlgorithms"))
				return this.BM().Bw(sshSettings.T(true, 4));
			else if (fo.e(name, "CompressionAlgorithms"))
				return this.BM().Bw(sshSettings.T(true, 6));
			else if (fo.e(name, "AllAlgorithms"))
			{
				SBStringList.TElStringList algorithms = new SBStringList.TElStringList();
				try
				{
					sshSettings.y(true, algorithms);
					return this.BM().Bw(algorithms.Text);
				}
				finally
				{
					object disposable = algorithms;
					fo.v(ref disposable);
					algorithms = (SBStringList.TElStringList)disposable;
				}
			}
			else if (fo.e(name, "UseStrictKeyExchange"))
				return this.BM().Bw(SV.F(client.StrictKexMode));
			else
				return base.Ah(name);
		}
		/// <summary>
		/// Handles writes of named configuration values. AllAlgorithms and the per-category
		/// algorithm names are not handled here for writing and fall through to base.o.
		/// </summary>
		protected override void o(string name, string value)
		{
			if (fo.e(name, "ErrorOrigin"))
				errorOrigin = this.BM().q(value);
			else if (fo.e(name, "ErrorSeverity"))
				errorSeverity = this.BM().q(value);
			else if (fo.e(name, "SendCommandEOF"))
				client.SendCommandEOF = this.BM().y(value);
			else if (fo.e(name, "ThrottleControl"))
				client.ThrottleControl = this.BM().y(value);
			else if (fo.e(name, "LocalCharset"))
				i(value);
			else if (fo.e(name, "RemoteCharset"))
				O(value);
			else if (fo.e(name, "BlockSize"))
				blockSize = this.BM().q(value);
			else if (fo.e(name, "CommandTimeout"))
				client.CommandTimeout = this.BM().q(value);
			else if (fo.e(name, "EarlyIdString"))
				client.EarlyIdString = this.BM().y(value);
			else if (fo.e(name, "UseStrictKeyExchange"))
				client.StrictKexMode = SV.v(this.BM().q(value));
			else
				base.o(name, value);
		}
		/// <summary>
		/// The base reset runs first, and then ResetClient brings back a new client, terminal,
		/// buffers and the 65200 block size.
		/// </summary>
		protected override void Bh()
		{
			base.Bh();
			ResetClient();
		}
		/// <summary>
		/// The settings objects, locks and keyStorage are created before ResetClient because it
		/// uses them. terminalInfo, client, terminal and terminalSettings start as null, so
		/// ResetClient skips fo.v for them on this first call.
		/// </summary>
		public AQI(object component, object context) : base(component, context)
		{
			if (component is AQl)
				owner = (AQl)component;
			keyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage(null);
			terminalInfo = null;
			client = null;
			terminal = null;
			terminalSettings = null;
			proxySettings = new lC();
			connectionSettings = new IB();
			sshSettings = new AAE();
			connectionInfo = new zG();
			connectionInfo.QU(new zn(HandleConnectionStats));
			extraSettings = new AAp();
			inLock = new SBSharedResource.TElSharedResource();
			outLock = new SBSharedResource.TElSharedResource();
			clientKey = null;
			serverKey = null;
			ResetClient();
		}
		/// <summary>
		/// terminalSettings.Z() runs while the terminal still exists. The terminal reference is
		/// then dropped, and each owned object passes through fo.v, the client before the
		/// keyStorage and terminalInfo it was given in ResetClient. base.BV runs last.
		/// </summary>
		public override void BV()
		{
			terminalSettings.Z();
			terminal = null;
			object disposable = terminalSettings;
			fo.v(ref disposable);
			terminalSettings = (AAt)disposable;
			disposable = client;
			fo.v(ref disposable);
			client = (SBSimpleSSH.TElSimpleSSHClient)disposable;
			disposable = keyStorage;
			fo.v(ref disposable);
			keyStorage = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)disposable;
			disposable = terminalInfo;
			fo.v(ref disposable);
			terminalInfo = (SBSSHTerm.TElTerminalInfo)disposable;
			disposable = proxySettings;
			fo.v(ref disposable);
			proxySettings = (lC)disposable;
			disposable = connectionSettings;
			fo.v(ref disposable);
			connectionSettings = (IB)disposable;
			disposable = sshSettings;
			fo.v(ref disposable);
			sshSettings = (AAE)disposable;
			disposable = connectionInfo;
			fo.v(ref disposable);
			connectionInfo = (zG)disposable;
			disposable = extraSettings;
			fo.v(ref disposable);
			extraSettings = (AAp)disposable;
			if (serverKey != null)
			{
				disposable = serverKey;
				fo.v(ref disposable);
				serverKey = (St)disposable;
			}
			if (clientKey != null)
			{
				disposable = clientKey;
				fo.v(ref disposable);
				clientKey = (St)disposable;
			}
			disposable = inLock;
			fo.v(ref disposable);
			inLock = (SBSharedResource.TElSharedResource)disposable;
			disposable = outLock;
			fo.v(ref disposable);
			outLock = (SBSharedResource.TElSharedResource)disposable;
			base.BV();
		}
		/// <summary>
		/// Checks the address, the client's active state and the working flag through fo.m,
		/// prepares the client, and calls m with it before opening. In synchronous mode a failed
		/// Open runs Cleanup and then IM.AM with the exception. In asynchronous mode the open
		/// happens in RunWorker and this method returns at once.
		/// </summary>
		[fn("Connect")]
		public void BB(string address, int port)
		{
			if (fo.H(address))
				fo.m(1048577, "No address specified");
			if (client.Active)
				fo.m(1048579, "The component is already connected");
			if (working)
				fo.m(34603010, "Component is in working state");
			PrepareConnection(address, port);
			m(0, "SSHClient.BeforeOpen.SSHClient", client);
			// working is set before opening. In async mode the worker's own failed open clears
			// it.
			working = true;
			if (asyncMode)
				StartWorker();
			else
			{
				try
				{
					try
					{
						client.Open();
					}
					catch (System.Exception ex)
					{
						Cleanup();
						IM.AM(ex, "Connection failed");
					}
				}
				finally
				{
					// As in RunWorker, the web tunnel response is recorded whether the open
					// succeeded or not.
					if (proxySettings.A == 3)
					{
						proxySettings.O(client.WebTunnelResponseHeaders.Text);
						proxySettings.HH(client.WebTunnelResponseBody);
					}
				}
			}
		}
		/// <summary>
		/// In asynchronous mode the disconnect is queued behind any pending specials and RunWorker
		/// performs it after them. In synchronous mode gr closes at once.
		/// </summary>
		[fn("Disconnect")]
		public void go()
		{
			if (!client.Active)
				fo.m(1048579, "The client is not connected");
			if (asyncMode)
			{
				outLock.WaitToWrite();
				try
				{
					int pendingLength = pendingSpecials != null ? pendingSpecials.Length : 0;
					if (pendingLength > 0)
						pendingSpecials = pendingSpecials + ";" + "disconnect";
					else
						pendingSpecials = "disconnect";
				}
				finally
				{
					outLock.Done();
				}
			}
			else
				gr();
		}
		/// <summary>
		/// Runs one command through the client's ExecuteCommand without touching the worker, the
		/// buffers or the working flag. With returnStdOut, the method returns ExecuteCommand's
		/// result, passing includeStdErr on. Otherwise the byte array that ExecuteCommand fills
		/// through its ref argument becomes the result through fo.HP.
		/// </summary>
		[fn("ConnectAndExec")]
		public byte[] U(string address, int port, string command, bool returnStdOut, bool includeStdErr)
		{
			if (fo.H(address))
				fo.m(1048577, "No address specified");
			if (client.Active)
				fo.m(1048579, "The component is already connected");
			if (working)
				fo.m(34603010, "Component is in working state");
			PrepareConnection(address, port);
			m(0, "SSHClient.BeforeExecuteCommand.SSHClient", client);
			byte[] result = default;
			try
			{
				if (returnStdOut)
					result = client.ExecuteCommand(command, includeStdErr);
				else
				{
					byte[] errorData = new byte[0];
					client.ExecuteCommand(command, ref errorData);
					result = fo.HP(errorData);
				}
			}
			catch (fI)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				IM.m(ex, 34603011, "Command execution failed");
			}
			return result;
		}
		/// <summary>
		/// Follows the same queue-or-send pattern as Disconnect, using "keepalive".
		/// </summary>
		[fn("Ping")]
		public void gI()
		{
			if (!client.Active)
				fo.m(1048579, "The client is not connected");
			if (asyncMode)
			{
				outLock.WaitToWrite();
				try
				{
					int pendingLength = pendingSpecials != null ? pendingSpecials.Length : 0;
					if (pendingLength > 0)
						pendingSpecials = pendingSpecials + ";" + "keepalive";
					else
						pendingSpecials = "keepalive";
				}
				finally
				{
					outLock.Done();
				}
			}
			else
				e("keepalive");
		}
		/// <summary>
		/// Calls fo.m when working is false. In asynchronous mode it checks both buffers, sleeps
		/// for the full timeout once if they are empty and checks again, so it does not return
		/// early when data arrives during the wait. In synchronous mode it asks the client, and a
		/// failed check still reports true when CanReceive(-2) does.
		/// </summary>
		[fn("Poll")]
		public bool c(int timeout)
		{
			bool available = false;
			CheckCanReceive();
			if (!working)
				fo.m(34603010, "Component is in working state");
			if (asyncMode)
			{
				inLock.WaitToRead();
				try
				{
					available = inLength > 0 || errLength > 0;
				}
				finally
				{
					inLock.Done();
				}
				if (!available)
				{
					SBThreading.__Global.Sleep(timeout);
					inLock.WaitToRead();
					try
					{
						available = inLength > 0 || errLength > 0;
					}
					finally
					{
						inLock.Done();
					}
				}
			}
			else
			{
				try
				{
					available = client.CanReceive(timeout);
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					if (client.CanReceive(-2))
						available = true;
					else
						IM.m(ex, 34603012, "Failed to read data from the connection");
				}
			}
			return available;
		}
		/// <summary>
		/// In asynchronous mode it returns all buffered standard data as one string and empties
		/// inBuffer, decoding as UTF-8 only when the client's UseUTF8 is set; errBuffer is left
		/// untouched. WaitToWrite is used because the count is reset.
		/// </summary>
		[fn("Receive")]
		public string gk()
		{
			CheckCanReceive();
			string text = default;
			if (asyncMode)
			{
				inLock.WaitToWrite();
				try
				{
					if (inLength > 0)
					{
						if (client.UseUTF8)
							text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(inBuffer, 0, inLength));
						else
							text = SBUtils.__Global.StringOfBytes(inBuffer, 0, inLength);
						inLength = 0;
					}
					else
						text = "";
				}
				finally
				{
					inLock.Done();
				}
			}
			else
			{
				try
				{
					text = client.ReceiveText();
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603012, "Failed to read data from the connection");
				}
			}
			return text;
		}
		[fn("ReceiveBytes")]
		public byte[] H(int maxLength)
		{
			CheckCanReceive();
			int count;
			byte[] data;
			if (asyncMode)
			{
				inLock.WaitToWrite();
				try
				{
					// For example, with 10 bytes buffered and maxLength 4, count is 4, the
					// remaining 6 bytes move to the front and inLength becomes 6.
					if (inLength > 0)
					{
						count = (int)SBUtils.__Global.Min(maxLength, inLength);
						data = new byte[count];
						fo.H(inBuffer, 0, data, 0, count);
						fo.H(inBuffer, count, inBuffer, 0, inLength - count);
						inLength -= count;
					}
					else
						data = fo.b();
				}
				finally
				{
					inLock.Done();
				}
			}
			else
			{
				// data is allocated at maxLength and then passed to fo.v together with the count
				// actually received. Extended data is not requested here.
				int extCount = 0;
				int dataCount = maxLength;
				data = new byte[dataCount];
				byte[] extData = null;
				try
				{
					client.ReceiveData(ref data, ref dataCount, ref extData, ref extCount);
					data = fo.v(data, dataCount);
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603012, "Failed to read data from the connection");
				}
			}
			return data;
		}
		/// <summary>
		/// Stream 0 reads standard data and any other value reads extended data. In asynchronous
		/// mode each call drains the chosen buffer completely.
		/// </summary>
		[fn("ReceiveFrom")]
		public string Z(int stream)
		{
			CheckCanReceive();
			string text = default;
			if (asyncMode)
			{
				inLock.WaitToWrite();
				try
				{
					if (stream == 0)
					{
						if (inLength > 0)
						{
							if (client.UseUTF8)
								text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(inBuffer, 0, inLength));
							else
								text = SBUtils.__Global.StringOfBytes(inBuffer, 0, inLength);
							inLength = 0;
						}
						else
							text = "";
					}
					else if (errLength > 0)
					{
						if (client.UseUTF8)
							text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(errBuffer, 0, errLength));
						else
							text = SBUtils.__Global.StringOfBytes(errBuffer, 0, errLength);
						errLength = 0;
					}
					else
						text = "";
				}
				finally
				{
					inLock.Done();
				}
			}
			else
			{
				try
				{
					if (stream == 0)
						text = client.ReceiveText();
					else
						text = client.ReceiveExtendedText();
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603012, "Failed to read data from the connection");
				}
			}
			return text;
		}
		/// <summary>
		/// Like ReceiveBytes, but it can read either buffer: stream 0 selects standard data and any
		/// other value selects extended data. Both support partial reads of up to maxLength bytes.
		/// </summary>
		[fn("ReceiveBytesFrom")]
		public byte[] BQ(int stream, int maxLength)
		{
			CheckCanReceive();
			int count;
			byte[] data;
			if (asyncMode)
			{
				inLock.WaitToWrite();
				try
				{
					if (stream == 0)
					{
						if (inLength > 0)
						{
							count = (int)SBUtils.__Global.Min(maxLength, inLength);
							data = new byte[count];
							fo.H(inBuffer, 0, data, 0, count);
							fo.H(inBuffer, count, inBuffer, 0, inLength - count);
							inLength -= count;
						}
						else
							data = fo.b();
					}
					else if (errLength > 0)
					{
						count = (int)SBUtils.__Global.Min(maxLength, errLength);
						data = new byte[count];
						fo.H(errBuffer, 0, data, 0, count);
						fo.H(errBuffer, count, errBuffer, 0, errLength - count);
						errLength -= count;
					}
					else
						data = fo.b();
				}
				finally
				{
					inLock.Done();
				}
			}
			else
			{
				int dataCount = maxLength;
				int otherCount = 0;
				data = new byte[dataCount];
				byte[] otherData = null;
				try
				{
					if (stream == 0)
					{
						client.ReceiveData(ref data, ref dataCount, ref otherData, ref otherCount);
						data = fo.v(data, dataCount);
					}
					else
					{
						// The ref pairs are swapped here, so the client's second (extended) output
						// lands in data while the standard output goes to otherData and is not
						// returned.
						client.ReceiveData(ref otherData, ref otherCount, ref data, ref dataCount);
						data = fo.v(data, dataCount);
					}
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603012, "Failed to read data from the connection");
				}
			}
			return data;
		}
		/// <summary>
		/// In asynchronous mode the encoded text and the line ending are appended to outBuffer in
		/// one locked step, so the worker never sends one without the other, and nothing is queued
		/// when both are empty. In synchronous mode the text goes through SendText and the ending
		/// through a separate SendData.
		/// </summary>
		[fn("Send")]
		public void BX(string text, bool appendLineEnding)
		{
			CheckConnected();
			byte[] textData;
			byte[] lineEnding;
			if (asyncMode)
			{
				if (client.UseUTF8)
					textData = SBStrUtils.__Global.StrToUTF8(text);
				else
					textData = SBUtils.__Global.BytesOfString(text);
				if (appendLineEnding)
					lineEnding = GetLineEnding();
				else
					lineEnding = fo.b();
				int textLength = textData != null ? textData.Length : 0;
				int endingLength = lineEnding != null ? lineEnding.Length : 0;
				if (textLength + endingLength > 0)
				{
					outLock.WaitToWrite();
					try
					{
						// For example, with 65000 bytes queued, 500 bytes of text and a 1-byte
						// ending, 65501 exceeds 65200, so fo.v is asked for 65501 + 16384 = 81885.
						int required = outLength + textLength + endingLength;
						int capacity = outBuffer != null ? outBuffer.Length : 0;
						if (required > capacity)
							outBuffer = fo.v(outBuffer, outLength + textLength + endingLength + 16384);
						if (textLength > 0)
							fo.H(textData, 0, outBuffer, outLength, textLength);
						if (endingLength > 0)
							fo.H(lineEnding, 0, outBuffer, outLength + textLength, endingLength);
						outLength += textLength;
						outLength += endingLength;
					}
					finally
					{
						outLock.Done();
					}
				}
			}
			else
			{
				try
				{
					client.SendText(text);
					if (appendLineEnding)
					{
						lineEnding = GetLineEnding();
						int endingLength = lineEnding != null ? lineEnding.Length : 0;
						if (endingLength > 0)
							client.SendData(lineEnding, 0, endingLength);
					}
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603013, "Failed to write data to the connection");
				}
			}
		}
		/// <summary>
		/// In asynchronous mode a null or empty array queues nothing. In synchronous mode a null
		/// array is passed to SendData with a length of 0.
		/// </summary>
		[fn("SendBytes")]
		public void un(byte[] data)
		{
			CheckConnected();
			if (asyncMode)
			{
				int length = data != null ? data.Length : 0;
				if (length > 0)
				{
					outLock.WaitToWrite();
					try
					{
						int required = outLength + length;
						int capacity = outBuffer != null ? outBuffer.Length : 0;
						if (required > capacity)
							outBuffer = fo.v(outBuffer, outLength + length + 16384);
						fo.H(data, 0, outBuffer, outLength, length);
						outLength += length;
					}
					finally
					{
						outLock.Done();
					}
				}
			}
			else
			{
				try
				{
					int length = data != null ? data.Length : 0;
					client.SendData(data, 0, length);
				}
				catch (fI)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					IM.m(ex, 34603013, "Failed to write data to the connection");
				}
			}
		}
		/// <summary>
		/// Names are checked before queuing, so an unsupported name fails for the caller rather
		/// than later in the worker. The lowercase form is what gets queued.
		/// </summary>
		[fn("SendSpecial")]
		public void uu(string special)
		{
			CheckConnected();
			string name = SBStrUtils.__Global.StringToLower(special);
			if (!(name == "eof" || name == "disconnect" || name == "keepalive"))
				fo.m(1048577, "Unsupported special character");
			if (asyncMode)
			{
				outLock.WaitToWrite();
				try
				{
					int pendingLength = pendingSpecials != null ? pendingSpecials.Length : 0;
					if (pendingLength > 0)
						pendingSpecials = pendingSpecials + ";" + name;
					else
						pendingSpecials = name;
				}
				finally
				{
					outLock.Done();
				}
			}
			else
				e(special);
		}
		/// <summary>
		/// Returns the shared descriptor whose converter Ah and o use for every named value.
		/// </summary>
		public override fj.wB BM()
		{
			return AQI.wS.Instance;
		}
		/// <summary>
		/// Describes the AQI type through a single static Instance: Bo reports AQI as the described
		/// type, and S constructs a new AQI for a component and context.
		/// </summary>
		public class wS : fp.wA
		{
			internal static readonly AQI.wS Instance;
			public wS()
			{
			}
			public override System.Type Bo()
			{
				return typeof(AQI);
			}
			static wS()
			{
				Instance = new AQI.wS();
			}
			public override object S(object component, object context)
			{
				return new AQI(component, context);
			}
			public override void BS()
			{
				base.BS();
			}
			public override void Bl()
			{
				base.Bl();
			}
		}
	}
}
