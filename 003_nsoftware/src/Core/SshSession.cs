/*
 * Wraps a TElSimpleSSHClient as an SSH session that connects, checks the server key against a
 * trusted-keys file, authenticates, runs commands and moves text or bytes over the session.
 * InitializeClient builds the client, terminal info, SshTerminal wrapper and KeyProxy, and wires
 * the client's callbacks; these copy negotiated details into sessionInfo and forward events to the
 * owner when it implements ISshClientEvents. In blocking mode the Send and Receive methods call
 * the client directly. In async mode they only touch shared byte buffers and a ';'-separated
 * command queue under FAsyncWriteLock and FAsyncReadLock, while RunWorkerLoop opens the
 * connection, drains the queue and pending output, and fills the input buffers. ConfigureClient
 * pushes all settings into the client, so Connect and ConnectAndExec call it before opening;
 * GetConfig and SetConfig expose further named settings as strings.
 */
using System;
using SBUtils;
using SBSimpleSSH;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBStringList;
using SBSSHConstants;
using SBStrUtils;
using SBTypes;
using SBDateUtils;
using SBThreading;
using SBSSHTerm;
using SBSharedResource;
using SBBufferUtils;
namespace Core
{
	/// <summary>
	/// Marks the class with the SSHClient type name; the nested SshSessionFactory creates instances
	/// and is also the value converter that GetConfig and SetConfig use to parse and format values.
	/// </summary>
	[TypeInfoAttribute("SSHClient", 1541, "")]
	public class SshSession : ProviderSettings
	{
		/// <summary>
		/// Delegate fields behind the public events declared at the end of the class; each add
		/// accessor combines into its field and each remove accessor takes the delegate back out.
		/// </summary>
		protected internal KeyAlgorithmEvent knownKeyReceivedHandler;
		protected internal KeyFingerprintEvent unknownKeyReceivedHandler;
		protected internal AuthenticationTypeEvent authFailedHandler;
		protected internal SimpleEventHandler authSucceededHandler;
		protected internal AuthTypeEvent authAttemptHandler;
		protected internal TextLanguageEvent bannerHandler;
		protected internal PasswordPromptEvent passwordChangeRequestHandler;
		protected internal SkipEvent privateKeyNeededHandler;
		protected internal CloseReasonEvent closeConnectionHandler;
		/// <summary>
		/// Set by the constructor only when the owner implements ISshClientEvents; every callback
		/// checks it for null, so without such an owner no events fire and prompts keep the values
		/// the library passed in.
		/// </summary>
		protected internal ISshClientEvents eventHandler;
		/// <summary>
		/// The wrapped client; InitializeClient replaces it with a new instance, so a reference
		/// taken before ClearState points to the replaced client.
		/// </summary>
		protected internal SBSimpleSSH.TElSimpleSSHClient FClient;
		protected internal SBSSHTerm.TElTerminalInfo FTermInfo;
		protected internal SshTerminal clientWrapper;
		/// <summary>
		/// Created once by the constructor and handed to each new FClient; ConfigureClient clears
		/// it and adds at most the current private key before every open.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage FKeyStorage;
		protected internal ProxyOptions proxySettings;
		protected internal SocketSettingsStore connectionSettings;
		protected internal SshSettings algorithms;
		protected internal ConnectionInfoData sessionInfo;
		protected internal KeyProxy sessionChannel;
		protected internal ExternalCryptoSettings connectionStats;
		/// <summary>
		/// Exit status, message and signal are filled by OnCommandCompleted and by the close
		/// callback, and reset to 0 and empty strings by ConfigureClient and InitializeClient.
		/// </summary>
		protected internal int exitStatus;
		protected internal string exitMessage;
		protected internal string exitSignal;
		/// <summary>
		/// Path of the public-key file read during server key validation; when it is empty or the
		/// file is absent, every server key is treated as unknown.
		/// </summary>
		protected internal string trustedKeysPath;
		protected internal SshKey privateKey;
		protected internal SshKey serverKey;
		/// <summary>
		/// Written by OnClientError and readable or writable as ErrorOrigin and ErrorSeverity
		/// through GetConfig and SetConfig.
		/// </summary>
		protected internal int errorOrigin;
		protected internal int errorSeverity;
		/// <summary>
		/// Chooses between direct client calls and the buffered worker path; SetAsyncMode refuses
		/// to change it while inWorkingState is true.
		/// </summary>
		protected internal bool asyncMode;
		/// <summary>
		/// True from Connect until CloseTransport or the end of RunWorkerLoop; Connect and
		/// ConnectAndExec refuse to start while it is set, and Poll refuses to run while it is
		/// clear.
		/// </summary>
		protected internal bool inWorkingState;
		protected internal SshWorkerThread workerThread;
		/// <summary>
		/// Bytes queued by Send and SendBytes in async mode; only the first pendingOutputCount
		/// bytes are valid, and the worker removes sent bytes from the front.
		/// </summary>
		protected internal byte[] outputBuffer;
		/// <summary>
		/// Standard and extended data gathered by the worker; only the first inputCount and
		/// extendedInputCount bytes are valid, and the Receive methods consume from the front.
		/// </summary>
		protected internal byte[] inputBuffer;
		protected internal byte[] extendedInputBuffer;
		protected internal int pendingOutputCount;
		protected internal int inputCount;
		protected internal int extendedInputCount;
		/// <summary>
		/// Special command names joined by ';', appended by Disconnect, Ping and SendSpecial and
		/// taken one per pass by RunWorkerLoop.
		/// </summary>
		protected internal string pendingCommands;
		/// <summary>
		/// FAsyncReadLock guards the two input buffers and their counts; FAsyncWriteLock guards
		/// outputBuffer, pendingOutputCount and pendingCommands. Both come from the shared pool in
		/// the constructor and go back in DisposeManaged.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FAsyncReadLock;
		protected internal SBSharedResource.TElSharedResource FAsyncWriteLock;
		/// <summary>
		/// Size used for the three buffers allocated in InitializeClient and for the worker's
		/// per-pass send and receive buffers; settable as BlockSize through SetConfig.
		/// </summary>
		protected internal int blockSize;

		/// <summary>
		/// Rebuilds the client objects and returns every setting and buffer to its default; called
		/// from the constructor and from ClearState, so it must cope with both null and existing
		/// fields.
		/// </summary>
		internal void InitializeClient()
		{
			SshSession session = this;
			// Clear special objects and events
			FKeyStorage.Clear();
			// initialize the terminal info
			if (FTermInfo != null)
			{
				// The old terminal info is disposed before a fresh one is made, so each reset
				// starts with default terminal settings.
				object __mol0 = FTermInfo;
				ValueUtilities.DisposeAndNull(ref __mol0);
				FTermInfo = (SBSSHTerm.TElTerminalInfo)__mol0;
			}
			FTermInfo = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component)null);
			// The client is rebuilt after FTermInfo because the new one is given that terminal
			// info; a new client starts with no handlers, so every callback is wired again below.
			if (FClient != null)
			{
				object __mol1 = FClient;
				ValueUtilities.DisposeAndNull(ref __mol1);
				FClient = (SBSimpleSSH.TElSimpleSSHClient)__mol1;
			}
			FClient = new SBSimpleSSH.TElSimpleSSHClient();
			FClient.KeyStorage = FKeyStorage;
			FClient.TerminalInfo = FTermInfo;
			// Each library callback is routed to a method of this class that records state in the
			// session and then forwards to eventHandler.
			FClient.OnError += new SBUtils.TSBErrorEvent(OnClientError);
			FClient.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(tsshKeyValidateEventCallback);
			FClient.ObribeMexationFailed +=
				new SBSSHCommon.TSSHAuthenticationFailedEvent(OnAuthFailed);
			FClient.ObribeMexationSuccess += new SBTypes.TNotifyEvent(OnAuthSucceeded);
			FClient.ObribeMexationAttempt +=
				new SBSSHCommon.TSSHAuthenticationAttemptEvent(OnAuthAttempt);
			FClient.OnBanner += new SBSSHCommon.TSSHBannerEvent(OnBanner);
			FClient.OnPasswordChangeRequest +=
				new SBSSHCommon.TSSHPasswordChangeRequestEvent(OnPasswordChangeRequest);
			FClient.OnPrivateKeyNeeded +=
				new SBSSHCommon.TSSHPrivateKeyNeededEvent(tsshPrivateKeyNeededEventCallback);
			FClient.ObribeMexationStart +=
				new SBSSHCommon.TSSHAuthenticationStartEvent(OnAuthStart);
			FClient.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(tsshKexInitReceivedEventCallback);
			FClient.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(tsbCloseConnectionEventCallback);
			FClient.OnSendCommandRequest +=
				new SBSSHCommon.TSSHCommandExecutionEvent(OnCommandStart);
			FClient.OnCommandCompleted +=
				new SBSSHCommon.TSSHCommandCompletedEvent(OnCommandCompleted);
			// clientWrapper wraps the new FClient and sessionChannel attaches to clientWrapper, so
			// both must be rebuilt after the client and in this order.
			if (clientWrapper != null)
			{
				object __mol2 = clientWrapper;
				ValueUtilities.DisposeAndNull(ref __mol2);
				clientWrapper = (SshTerminal)__mol2;
			}
			clientWrapper = new SshTerminal(FClient);
			if (sessionChannel != null)
			{
				object __mol3 = sessionChannel;
				ValueUtilities.DisposeAndNull(ref __mol3);
				sessionChannel = (KeyProxy)__mol3;
			}
			sessionChannel  = new KeyProxy();
			sessionChannel.Attach(clientWrapper);
			// The settings objects are reset in place rather than replaced, so objects handed out
			// earlier by the getters remain the live ones and now show defaults.
			proxySettings.ResetDefaults();
			connectionSettings.ResetDefaults();
			algorithms.ResetDefaults();
			sessionInfo.SetDefaults();
			connectionStats.ResetDefaults();
			// Clear not special objects
			session.SetPrivateKey(null);
			if (serverKey != null)
			{
				object __mol4 = serverKey;
				ValueUtilities.DisposeAndNull(ref __mol4);
				serverKey = (SshKey)__mol4;
			}
			asyncMode = false;
			inWorkingState = false;
			// 0xfeb0 is 65200 bytes; each buffer starts at this size and Send, SendBytes and the
			// worker loop grow them when queued or received data needs more room.
			blockSize = 0x0000feb0;
			outputBuffer = new byte[blockSize];
			inputBuffer = new byte[blockSize];
			extendedInputBuffer = new byte[blockSize];
			// Zeroing the counts discards anything buffered by a previous session, so no stale
			// data is returned after a reset.
			pendingOutputCount = 0;
			inputCount = 0;
			extendedInputCount = 0;
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}

		/// <summary>
		///  
		///		  Releases the worker thread reference.
		///		 
		/// </summary>
		protected internal void ClearWorker()
		{
			workerThread = null;
		}

		/// <summary>
		/// Takes an event-style sender argument; copies the user name, password and attempt limit
		/// into the client and keeps the path for the next server key check.
		/// </summary>
		protected internal void SetCredentials(object sender, string user, string pass, string keysPath, int attempts)
		{
			FClient.Username = user;
			FClient.Password = pass;
			trustedKeysPath = keysPath;
			FClient.AuthAttempts = attempts;
		}

		/// <summary>
		/// Hooked to sessionInfo.InfoUpdated in the constructor, so sessionInfo pulls live byte
		/// counters and the server's close reason from FClient through these ref parameters.
		/// </summary>
		protected internal void GetTrafficStats(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason)
		{
			bytesSent = FClient.TotalBytesSent;
			bytesReceived = FClient.TotalBytesReceived;
			closeReason = FClient.ServerCloseReason;
		}

		/// <summary>
		/// Records the error's severity and origin, then reports it; the event fires before the
		/// fatal check, so listeners also see the error that ends the connection.
		/// </summary>
		protected internal void OnClientError(object sender, int errorCode, bool fatal, bool remote)
		{
			// Severity is 2 for fatal and 1 otherwise, origin is 1 for remote and 0 for local; a
			// fatal error raised by the server gives severity 2 and origin 1.
			if (fatal)
			{
				errorSeverity = 2;
			}
			else
			{
				errorSeverity = 1;
			}
			if (remote)
			{
				errorOrigin = 1;
			}
			else
			{
				errorOrigin = 0;
			}
			if (eventHandler != null)
			{
				eventHandler.FireError(errorCode, "");
			}
			if (fatal)
			{
				// Re-throw the exception to break the connection 
				ValueUtilities.ThrowWithCode(errorCode, "SSH protocol error");
			}
		}

		/// <summary>
		/// Decides whether the server key is accepted; Validate starts false, so any path that does
		/// not set it rejects the key.
		/// </summary>
		protected internal void tsshKeyValidateEventCallback(object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate)
		{
			SshSession session = this;
			Validate = false;
			// The serverKey wrapper is created once and reused, and the key is assigned into it so
			// GetServerKey returns it after this callback.
			if (serverKey == null)
			{
				serverKey = new SshKey();
			}
			serverKey.AssignKey(ServerKey);
			// The SHA-256 fingerprint and key size are stored in sessionInfo before any decision,
			// so they are available even when the key is rejected.
			sessionInfo.ServerKeyFingerprint = ServerKey.FingerprintSHA256String;
			sessionInfo.ServerKeyBits = ServerKey.Bits;
			bool known;
			// A temporary storage holds the trusted keys only for this check and is disposed in
			// the finally block.
			SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component)null);
			try
			{
				known = false;
				// The file is read only when the path is set and exists; otherwise the list stays
				// empty and the key is unknown. A load failure becomes error 34603009 and aborts
				// validation.
				if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysPath) && System.IO.File.Exists(trustedKeysPath))
				{
					try
					{
						trustedKeys.LoadPublic(trustedKeysPath);
					}
					catch (Exception)
					{
						ValueUtilities.ThrowWithCode(34603009, "Failed to loaded the trusted keys");
					}
				}
				int keyCount = trustedKeys.Count;
				for (int i = 0; i < keyCount; i++)
				{
					// A match needs the same algorithm and an equal SHA-1 fingerprint, while the
					// events report the SHA-256 fingerprint.
					if (trustedKeys[i].Algorithm == ServerKey.Algorithm && SBStrUtils.__Global.StringEquals(trustedKeys[i].FingerprintSHA1String, ServerKey.FingerprintSHA1String))
					{
						known = true;
						break;
					}
				}
				// A known key is accepted even when no eventHandler exists.
				if (known)
				{
					if (eventHandler != null)
					{
						eventHandler.FireKnownKeyReceived(KeyAlgorithmMapper.GetKeyAlgorithmName(ServerKey.Algorithm), ServerKey.Bits, ServerKey.FingerprintSHA256String);
					}
					Validate = true;
				}
				else if (eventHandler != null)
				{
					// action starts at 3 and is packed into a one-element array so the handler can
					// replace it; 1 accepts for this connection, 2 accepts and stores the key, any
					// other value leaves Validate false. An unknown key with no eventHandler is
					// rejected.
					int action = 3;
					int[] actionRef = ValueUtilities.PackInt(action);
					eventHandler.FireUnknownKeyReceived(KeyAlgorithmMapper.GetKeyAlgorithmName(ServerKey.Algorithm), ServerKey.Bits, ServerKey.FingerprintSHA256String, actionRef);
					action = ValueUtilities.UnpackInt(actionRef);
					switch (action)
					{
						case 1:
							Validate = true;
							break;
						case 2:
							// The key is appended to the list just loaded and the whole list is
							// saved back, so existing entries survive; its comment is blanked
							// first. With an empty path the key is accepted but not stored.
							if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysPath))
							{
								trustedKeys.Add(ServerKey);
								trustedKeys[trustedKeys.Count - 1].Comment = "";
								trustedKeys.SavePublic(trustedKeysPath);
							}
							Validate = true;
							break;
					}
				}
			}
			finally
			{
				object holder = trustedKeys;
				ValueUtilities.DisposeAndNull(ref holder);
				trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)holder;
			}
		}

		protected internal void OnAuthFailed(object sender, int authType)
		{
			if (eventHandler != null)
			{
				eventHandler.FireAuthFailed(authType);
			}
		}

		protected internal void OnAuthSucceeded(object sender)
		{
			if (eventHandler != null)
			{
				eventHandler.FireAuthSucceeded();
			}
		}

		/// <summary>
		/// Type 2 is the flag ConfigureClient adds to AuthenticationTypes when a private key is
		/// set; the client key's algorithm, fingerprint and size are recorded in sessionInfo before
		/// the event fires.
		/// </summary>
		protected internal void OnAuthAttempt(object sender, int authType, object data)
		{
			if ((authType == 2) && (privateKey != null))
			{
				sessionInfo.ClientKeyAlgorithm = privateKey.AlgorithmName;
				sessionInfo.ClientKeyFingerprint = privateKey.FingerprintSha256;
				sessionInfo.ClientKeyBits = privateKey.Bits;
			}
			if (eventHandler != null)
			{
				eventHandler.FireAuthAttempt(authType);
			}
		}

		protected internal void OnBanner(object sender, byte[] text, byte[] language)
		{
			if (eventHandler != null)
			{
				eventHandler.FireBanner(text, language);
			}
		}

		protected internal void OnPasswordChangeRequest(object sender, string prompt, ref string newPassword, ref bool cancel)
		{
			// The one-element arrays let the handler replace the new password and the cancel flag;
			// without a handler both ref values keep what the library passed in.
			string[] passwordRef = null;
			bool[] cancelRef = null;

			if (eventHandler != null)
			{
				passwordRef = ValueUtilities.PackString(newPassword);
				cancelRef = ValueUtilities.PackBool(cancel);
				eventHandler.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
				newPassword = ValueUtilities.UnpackString(passwordRef);
				cancel = ValueUtilities.UnpackBool(cancelRef);
			}
		}

		/// <summary>
		/// Copies the requested key into privateKey, lets the handler change it, then copies it
		/// back into Key by ref so the library uses the result. Without a handler Key and Skip are
		/// left untouched.
		/// </summary>
		protected internal void tsshPrivateKeyNeededEventCallback(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Skip)
		{
			if (eventHandler != null)
			{
				bool[] skipRef = ValueUtilities.PackBool(Skip);
				// Get the key
				if (privateKey == null)
				{
					privateKey = new SshKey();
				}
				privateKey.AssignKey(Key);
				// Perform the callback
				eventHandler.FirePrivateKeyNeeded(skipRef);
				privateKey.NativeKey.Copy(ref Key);
				Skip = ValueUtilities.UnpackBool(skipRef);
			}
		}

		/// <summary>
		/// Runs when authentication begins, after key exchange, so the negotiated algorithms are
		/// read from the client and stored by code in sessionInfo.
		/// </summary>
		protected internal void OnAuthStart(object sender, int authTypes)
		{
			sessionInfo.SetEncryptionOutboundByCode(FClient.EncryptionAlgorithmClientToServer);
			// Cipher key sizes are looked up in SSH2CipherKeyLengths indexed by the same algorithm
			// code; KexBits is always written as 0.
			sessionInfo.OutboundKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[FClient.EncryptionAlgorithmClientToServer];
			sessionInfo.SetEncryptionInboundByCode(FClient.EncryptionAlgorithmServerToClient);
			sessionInfo.InboundKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[FClient.EncryptionAlgorithmServerToClient];
			sessionInfo.SetMacOutboundByCode(FClient.MacAlgorithmClientToServer);
			sessionInfo.SetMacInboundByCode(FClient.MacAlgorithmServerToClient);
			sessionInfo.SetCompressionOutboundByCode(FClient.CompressionAlgorithmClientToServer);
			sessionInfo.SetCompressionInboundByCode(FClient.CompressionAlgorithmServerToClient);
			sessionInfo.SetKexAlgorithmByCode(FClient.KexAlgorithm);
			sessionInfo.KexBits = 0;
			sessionInfo.SetPublicKeyAlgorithmByCode(FClient.PublicKeyAlgorithm);
		}
		/// <summary>
		/// Keeps the key exchange lines and the server's software name for sessionInfo when the
		/// server's key exchange message arrives.
		/// </summary>
		protected internal void tsshKexInitReceivedEventCallback(object Sender, TElStringList KexLines)
		{
			sessionInfo.KexLines = KexLines.Text;
			sessionInfo.ServerSoftwareName = FClient.ServerSoftwareName;
		}

		/// <summary>
		/// Exit data is copied from the client that raised the event even when no handler exists;
		/// crError reports 0, crClose reports 1, and any other reason fires no event.
		/// </summary>
		protected internal void tsbCloseConnectionEventCallback(object Sender, TSBCloseReason CloseReason)
		{
			exitStatus = ((SBSimpleSSH.TElSimpleSSHClient)Sender).ExitStatus;
			exitMessage = ((SBSimpleSSH.TElSimpleSSHClient)Sender).ExitMessage;
			exitSignal = ((SBSimpleSSH.TElSimpleSSHClient)Sender).ExitSignal;

			if (eventHandler != null)
			{
				TSBCloseReason reason = CloseReason;
				switch (reason)
				{
					case SBUtils.TSBCloseReason.crError:
						eventHandler.FireDisconnect(0);
						break;

					case SBUtils.TSBCloseReason.crClose:
						eventHandler.FireDisconnect(1);
						break;
				}
			}

		}

		protected internal void OnCommandStart(object sender, string command, int index)
		{
			if (eventHandler != null)
			{
				eventHandler.FireCommandStart(command);
			}
		}

		protected internal void OnCommandCompleted(object sender, string command, int status, string message, string signal)
		{
			// The exit fields follow the most recently completed command, so GetExitStatus
			// reflects the last command rather than the first.
			exitStatus = status;
			exitMessage = message;
			exitSignal = signal;
			if (eventHandler != null)
			{
				eventHandler.FireCommandCompleted(command, status, message, signal);
			}
		}

		/// <summary>
		/// Tears down the connection and the worker; each step sits in its own try that discards
		/// exceptions, so the final line always runs and clears inWorkingState.
		/// </summary>
		protected internal void CloseTransport()
		{
			try
			{
				if (FClient.Active)
				{
					// Closes with false only when the client is still active; DisposeNow uses
					// Close(true) before calling this method.
					FClient.Close(false);
				}
			}
			catch (Exception)
			{
			}
			try
			{
				if (workerThread != null)
				{
					try
					{
						// The reference is cleared in finally, so it is dropped even when
						// Terminate throws.
						workerThread.Terminate();
					}
					finally
					{
						workerThread = null;
					}
				}
			}
			catch (Exception)
			{
			}
			inWorkingState = false;
		}

		/// <summary>
		///  
		///		  Creates and run the thread.
		///		 
		/// </summary>
		protected internal void StartWorker()
		{
			// RunWorkerLoop keeps looping only while this reference is non-null and not
			// Terminated, so it is set before Resume.
			workerThread = new SshWorkerThread(this);
			workerThread.Resume();
		}

		/// <summary>
		/// Opens the connection, then each pass either sends one queued command or one chunk of
		/// output, drains receivable data into the input buffers and sleeps. Any exception,
		/// termination or a cleared worker reference ends the loop; the finally block always clears
		/// the worker and inWorkingState.
		/// </summary>
		protected internal void RunWorkerLoop()
		{
			SshSession session = this;
			byte[] dataBuffer;
			byte[] extDataBuffer;
			int sendSize, remaining, dataSize, extDataSize;
			int dataTotal = -1;
			int extDataTotal = -1;
			try
			{
				uint elapsed, lastActivity, now, delay;
				string command;
				int separatorIndex;
				try
				{
					// A failed open returns silently; the finally blocks still run, so in async
					// mode the failure shows only as no connect event and inWorkingState turning
					// false.
					FClient.Open();
				}
				catch (Exception)
				{
					return;
				}
				finally
				{
					// Type 3 is the web tunnel branch of ConfigureClient; its response headers and
					// body are copied back even when Open failed, so they can be inspected.
					if (proxySettings.ProxyType == 3)
					{
						proxySettings.ResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
						proxySettings.ResponseBody = FClient.WebTunnelResponseBody;
					}
				}
				// create the receive buffers
				dataBuffer = new byte[blockSize];
				extDataBuffer = new byte[blockSize];
				// clear the pending commands
				pendingCommands = "";
				if (eventHandler != null)
				{
					eventHandler.FireConnect();
				}
				// lastActivity is updated after each send and each receive and drives the throttle
				// delay below.
				lastActivity = SBDateUtils.__Global.GetTickCount();
				while ((workerThread != null) && (!workerThread.Terminated))
				{
					sendSize = 0;
					command = "";
					// Under the write lock a queued command takes priority; when a command is
					// taken, no output bytes move this pass.
					FAsyncWriteLock.WaitToWrite();
					try
					{
						if (pendingCommands != null && pendingCommands.Length > 0)
						{
							// For a queue of "keepalive;eof" this pass takes "keepalive" and
							// leaves "eof"; the next pass takes "eof" and leaves an empty queue.
							separatorIndex = SBStrUtils.__Global.StringIndexOf(pendingCommands, ';');
							if (separatorIndex >= 0)
							{
								command = SBStrUtils.__Global.StringSubstring(pendingCommands, 0, separatorIndex - 0);
								pendingCommands = SBStrUtils.__Global.StringSubstring(pendingCommands,
									separatorIndex + 1);
							}
							else
							{
								command = pendingCommands;
								pendingCommands = "";
							}
						}
						else
						{
							if (pendingOutputCount > 0)
							{
								// sendSize is the smaller of the pending count and the chunk size:
								// with 100000 bytes pending and a 65200-byte chunk, 65200 are
								// taken and the remaining 34800 are moved to the front of
								// outputBuffer.
								sendSize = (int)SBUtils.__Global.Min((long)pendingOutputCount, dataBuffer != null ? (long)dataBuffer.Length : 0);
								if (sendSize > 0)
								{
									ValueUtilities.CopyBytes(outputBuffer, 0, dataBuffer, 0, sendSize);
									ValueUtilities.CopyBytes(outputBuffer, sendSize, outputBuffer, 0, pendingOutputCount - sendSize);
									pendingOutputCount -= sendSize;
								}
							}
						}
					}
					finally
					{
						FAsyncWriteLock.Done();
					}
					// The command or data is sent after the lock is released, so Send callers are
					// not held up while the client writes.
					if (command != null && command.Length > 0)
					{
						session.SendSpecialCommand(command);
					}
					else
					{
						if (sendSize > 0)
						{
							FClient.SendData(dataBuffer, 0, sendSize);
							// The remaining count is read under the lock because other threads may
							// have queued more since the chunk was taken; it is reported with the
							// bytes just sent.
							FAsyncWriteLock.WaitToRead();
							try
							{
								remaining = pendingOutputCount;
							}
							finally
							{

								FAsyncWriteLock.Done();
							}
							if (eventHandler != null)
							{

								eventHandler.FireDataSent(sendSize, remaining);
							}
							// update the last activity time
							lastActivity = SBDateUtils.__Global.GetTickCount();
						}
					}
					// Keeps reading while CanReceive(200) reports data, so one pass drains
					// everything available before the throttle sleep.
					while (FClient.CanReceive(200))
					{
						// The sizes are reset before each read because ReceiveData returns the
						// counts actually read through the same ref variables and may replace the
						// arrays.
						dataSize = dataBuffer != null ? dataBuffer.Length : 0;
						extDataSize = extDataBuffer != null ? extDataBuffer.Length : 0;
						FClient.ReceiveData(ref dataBuffer, ref dataSize, ref extDataBuffer, ref extDataSize);

						FAsyncReadLock.WaitToWrite();
						try
						{
							if (dataSize > 0)
							{
								// Growth example: capacity 65200, inputCount 60000, 10000 new
								// bytes need 70000, so the buffer becomes 86384 bytes, leaving
								// 16384 spare.
								if ((inputBuffer != null ? inputBuffer.Length : 0) < inputCount + dataSize)
								{
									inputBuffer = ValueUtilities.ResizeBytes(inputBuffer, inputCount + dataSize + 16384);
								}
								ValueUtilities.CopyBytes(dataBuffer, 0, inputBuffer, inputCount, dataSize);
								inputCount += dataSize;
								// The total is captured inside the lock so the event reports the
								// buffered amount at the moment this data was added; it stays -1
								// until data arrives.
								dataTotal = inputCount;
							}
							if (extDataSize > 0)
							{
								if ((extendedInputBuffer != null ? extendedInputBuffer.Length : 0) < extendedInputCount + extDataSize)
								{
									extendedInputBuffer = ValueUtilities.ResizeBytes(extendedInputBuffer, extendedInputCount + extDataSize + 16384);
								}
								ValueUtilities.CopyBytes(extDataBuffer, 0, extendedInputBuffer, extendedInputCount, extDataSize);
								extendedInputCount += extDataSize;
								extDataTotal = extendedInputCount;
							}
						}
						finally
						{
							FAsyncReadLock.Done();
						}

						// Events fire after the lock is released, so a handler can call the
						// Receive methods, which take the same lock.
						if (eventHandler != null)
						{
							if (dataSize > 0)
							{
								eventHandler.FireDataReceived(0, dataSize, dataTotal);
							}
							if (extDataSize > 0)
							{
								eventHandler.FireDataReceived(1, extDataSize, extDataTotal);
							}
						}
						// update the last activity time
						lastActivity = SBDateUtils.__Global.GetTickCount();
					}
					// if throttle control is enabled
					if (FClient.ThrottleControl)
					{
						// get current tick count
						now = SBDateUtils.__Global.GetTickCount();
						// calculate the time elapsed since last data was received
						elapsed = SBDateUtils.__Global.TickDiff(lastActivity, now);
						if (elapsed > 10000)
						{ // if no data came in over 10 seconds
							delay = 500;	// sleep 500 ms
						}
						else
						{
							if (elapsed > 2000)
							{	// if no data came in over 2 seconds
								delay = 300;	// sleep 300 ms
							}
							else
							{
								delay = 0;
							}
						}
						SBThreading.__Global.Sleep((int)delay);
					}
					else
					{
						// Without throttling Sleep(0) only yields the thread between passes.
						SBThreading.__Global.Sleep(0);
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs however the loop ended, so after a failure or disconnect the session can be
				// connected again.
				session.ResetWorker();
				inWorkingState = false;
			}
		}

		/// <summary>
		/// Pushes the stored settings into FClient before an open; Connect and ConnectAndExec call
		/// it first, and it drops the previous server key and exit data.
		/// </summary>
		protected internal void ConfigureClient(string address, int port)
		{
			if (serverKey != null)
			{
				object __mol5 = serverKey;
				ValueUtilities.DisposeAndNull(ref __mol5);
				serverKey = (SshKey)__mol5;
			}
			// clear the key storage
			FKeyStorage.Clear();
			// apply the algorithm settings
			algorithms.Apply(FClient.InternalClient);
			// set up the address
			FClient.Address = address;
			// use the default port
			if (port == 0)
			{
				// 0x16 is port 22, the standard SSH port, used when the caller passes 0.
				FClient.Port = 0x00000016;
			}
			else
			{
				FClient.Port = port;
			}
			// set up the key storage and authentication types
			if (privateKey != null)
			{
				FKeyStorage.Add(privateKey.NativeKey);
				FClient.AuthenticationTypes = FClient.AuthenticationTypes | 2;
			}
			else
			{
				FClient.AuthenticationTypes = FClient.AuthenticationTypes & 65533;
			}
			// Type 4 throws 1048578; types 1 and 2 use SOCKS, with version 1 for type 2 and 0 for
			// type 1 and authentication only when a user name is set; type 3 uses the web tunnel;
			// any other value clears both sets.
			switch (proxySettings.ProxyType)
			{
				case 4:
					ValueUtilities.ThrowWithCode(1048578, "Cannot use the HTTP proxy server");
					break;
				case 1:
				case 2:
					FClient.UseSocks = true;
					FClient.SocksUserCode = proxySettings.Username;
					FClient.SocksPassword = proxySettings.Password;
					FClient.SocksServer = proxySettings.Address;
					FClient.SocksPort = proxySettings.Port;

					if (SBStrUtils.__Global.StringIsEmpty(proxySettings.Username) == false)
					{
						FClient.SocksAuthentication = 1;
					}
					else
					{
						FClient.SocksAuthentication = 0;
					}
					FClient.SocksUseIPv6 = proxySettings.UseIPv6;
					if (proxySettings.ProxyType == 2)
					{
						FClient.SocksVersion = 1;
					}
					else
					{
						FClient.SocksVersion = 0;
					}
					break;
				case 3:
					FClient.WebTunnelUserId = proxySettings.Username;
					FClient.WebTunnelPassword = proxySettings.Password;
					FClient.WebTunnelAddress = proxySettings.Address;
					FClient.WebTunnelPort = proxySettings.Port;
					FClient.WebTunnelRequestHeaders.Text = proxySettings.RequestHeaders;
					FClient.WebTunnelAuthentication = proxySettings.AuthenticationMode;
					break;
				default:
					// disable proxy
					FClient.UseSocks = false;
					FClient.SocksUserCode = "";
					FClient.SocksPassword = "";
					FClient.SocksServer = "";
					FClient.SocksPort = 0;
					FClient.SocksAuthentication = 0;
					FClient.SocksUseIPv6 = false;
					FClient.WebTunnelUserId = "";
					FClient.WebTunnelPassword = "";
					FClient.WebTunnelAddress = "";
					FClient.WebTunnelPort = 0;
					FClient.WebTunnelRequestHeaders.Text = "";
					FClient.WebTunnelResponseHeaders.Text = "";
					FClient.WebTunnelAuthentication = 0;
					break;
			}
			// Local binding, timeout, speed limits and IPv6 choice are applied whatever proxy is
			// chosen.
			FClient.LocalAddress = connectionSettings.LocalAddress;
			FClient.LocalPort = connectionSettings.LocalPort;
			FClient.SocketTimeout = connectionSettings.Timeout;
			FClient.IncomingSpeedLimit = connectionSettings.IncomingSpeedLimit;
			FClient.OutgoingSpeedLimit = connectionSettings.OutgoingSpeedLimit;
			FClient.UseIPv6 = connectionSettings.UseIPv6;
			// Clear exit status, message and signal
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}

		/// <summary>
		/// Returns the wrapper's line-ending bytes when they are non-empty, otherwise a single line
		/// feed byte (10).
		/// </summary>
		protected internal byte[] GetEolBytes()
		{
			byte[] eol = clientWrapper.GetBytesValue1();
			byte[] result;
			if (eol != null && eol.Length > 0)
			{
				result = clientWrapper.GetBytesValue1();
			}
			else
			{
				result = new byte[1];
				result[0] = 10;
			}
			return result;
		}

		/// <summary>
		/// Used by the read methods: it lets reads continue after the client is no longer active as
		/// long as CanReceive(-2) still returns true, so data left after a close can be read.
		/// </summary>
		protected internal void EnsureConnected()
		{
			if ((FClient.Active == false) && (FClient.CanReceive(-2) == false))
			{
				ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
			}
		}

		/// <summary>
		/// Used by the write methods, which need the client to be active.
		/// </summary>
		protected internal void RequireConnected()
		{
			if (FClient.Active == false)
			{
				ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
			}
		}

		/// <summary>
		///  
		///		  Releases the worker thread reference.
		///		 
		/// </summary>
		protected internal void ResetWorker()
		{
			try
			{
			}
			finally
			{
				// Only drops the reference, the same as ClearWorker; RunWorkerLoop calls it on
				// exit.
				workerThread = null;
			}
		}

		/// <summary>
		/// Username for authentication.
		/// </summary>
		public string GetUsername()
		{
			string result = FClient.Username;
			return result;
		}

		/// <summary>
		/// Username for authentication.
		/// </summary>
		public void SetUsername(string value)
		{
			FClient.Username = value;
		}

		/// <summary>
		/// Password for authentication.
		/// </summary>
		public string GetPassword()
		{
			string result = FClient.Password;
			return result;
		}

		/// <summary>
		/// Password for authentication.
		/// </summary>
		public void SetPassword(string value)
		{
			FClient.Password = value;
		}

		/// <summary>
		/// The private key used for client public key authentication.
		/// </summary>
		public SshKey GetPrivateKey()
		{
			SshKey result = privateKey;
			return result;
		}

		/// <summary>
		/// The private key used for client public key authentication.
		/// </summary>
		public void SetPrivateKey(SshKey value)
		{
			// The session keeps its own SshKey instance and assigns the caller's native key into
			// it; null disposes the stored key and leaves the field null.
			if (value == null)
			{
				if (privateKey != null)
				{
					object __mol6 = privateKey;
					ValueUtilities.DisposeAndNull(ref __mol6);
					privateKey = (SshKey)__mol6;
				}
			}
			else
			{
				if (privateKey == null)
				{
					privateKey = new SshKey();
				}
				privateKey.AssignKey(value.NativeKey);
			}
		}

		/// <summary>
		/// The server's public key.
		/// </summary>
		public SshKey GetServerKey()
		{
			// Null until the first key validation after a reset; ConfigureClient disposes it
			// before each open.
			SshKey result = serverKey;
			return result;
		}

		/// <summary>
		/// Proxy and web tunnel settings.
		/// </summary>
		public ProxyOptions GetProxySettings()
		{
			ProxyOptions result = proxySettings;
			return result;
		}

		/// <summary>
		/// Local binding settings.
		/// </summary>
		public SocketSettingsStore GetConnectionSettings()
		{
			SocketSettingsStore result = connectionSettings;
			return result;
		}

		/// <summary>
		/// Encryption and security settings.
		/// </summary>
		public SshSettings GetAlgorithms()
		{
			SshSettings result = algorithms;
			return result;
		}

		/// <summary>
		/// Terminal-related settings.
		/// </summary>
		public KeyProxy GetSessionChannel()
		{
			KeyProxy result = sessionChannel;
			return result;
		}

		/// <summary>
		/// External crypto settings.
		/// </summary>
		public ExternalCryptoSettings GetConnectionStats()
		{
			ExternalCryptoSettings result = connectionStats;
			return result;
		}

		/// <summary>
		/// Connection information.
		/// </summary>
		public ConnectionInfoData GetSessionInfo()
		{
			ConnectionInfoData result = sessionInfo;
			return result;
		}

		/// <summary>
		/// Forces the connection to use compression. Some servers do not support compression, thus this parameter should be False by default.
		/// </summary>
		public bool GetForceCompression()
		{
			bool result = FClient.ForceCompression;
			return result;
		}

		/// <summary>
		/// Forces the connection to use compression. Some servers do not support compression, thus this parameter should be False by default.
		/// </summary>
		public void SetForceCompression(bool value)
		{
			FClient.ForceCompression = value;
		}

		/// <summary>
		/// Whether client should accept UTF-8 strings.
		/// </summary>
		public bool GetUseUtf8()
		{
			return FClient.UseUTF8;
		}

		/// <summary>
		/// Whether client should accept UTF-8 strings.
		/// </summary>
		public void SetUseUtf8(bool value)
		{
			FClient.UseUTF8 = value;
		}

		/// <summary>
		/// Maximum number of failed authentication attempts (1 to 100).
		/// </summary>
		public int GetAuthAttempts()
		{
			int result = FClient.AuthAttempts;
			return result;
		}

		/// <summary>
		/// Maximum number of failed authentication attempts (1 to 100).
		/// </summary>
		public void SetAuthAttempts(int value)
		{
			FClient.AuthAttempts = value;
		}

		/// <summary>
		/// Indicates the connection state.
		/// </summary>
		public bool GetIsActive()
		{
			bool result = FClient.Active;
			return result;
		}

		/// <summary>
		/// A path to a file with public keys used to identify server. 
		/// </summary>
		/// <remarks>If this value is set, all the keys offered by server during authentication will be checked against the keys stored in a file specified. 
		/// The connection will continue only if there's a match. If there's no match, an event handler will be fired that allow user to verify the server's key manually.</remarks>
		public string GetTrustedKeysPath()
		{
			string result = trustedKeysPath;
			return result;
		}

		/// <summary>
		/// A path to a file with public keys used to identify server. 
		/// </summary>
		/// <remarks>If this value is set, all the keys offered by server during authentication will be checked against the keys stored in a file specified. 
		/// The connection will continue only if there's a match. If there's no match, an event handler will be fired that allow user to verify the server's key manually.</remarks>
		public void SetTrustedKeysPath(string value)
		{
			trustedKeysPath = value;
		}

		/// <summary>
		/// Subsystem to execute.
		/// </summary>
		public string GetSubsystem()
		{
			string result = FClient.Subsystem;
			return result;
		}

		/// <summary>
		/// Subsystem to execute.
		/// </summary>
		public void SetSubsystem(string value)
		{
			FClient.Subsystem = value;
		}

		/// <summary>
		/// Commands to execute.
		/// </summary>
		public string GetCommands()
		{
			string result = FClient.Commands.Text;
			return result;
		}

		/// <summary>
		/// Commands to execute.
		/// </summary>
		public void SetCommands(string value)
		{
			FClient.Commands.Text = value;
		}

		/// <summary>
		/// Reads/writes data in blocking/non-blocking mode.
		/// </summary>
		public bool GetAsyncMode()
		{
			bool result = asyncMode;
			return result;
		}

		/// <summary>
		/// Reads/writes data in blocking/non-blocking mode.
		/// </summary>
		public void SetAsyncMode(bool value)
		{
			// The mode cannot change while inWorkingState is true, because the worker and the
			// buffers depend on it for the whole connection.
			if (inWorkingState)
			{
				ValueUtilities.ThrowWithCode(34603010, "Cannot change mode when active");
			}
			else
			{
				asyncMode = value;
			}
		}

		/// <summary>
		/// Local charset
		/// </summary>
		public string GetLocalCharset()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Local charset
		/// </summary>
		public void SetLocalCharset(string value)
		{
		}

		/// <summary>
		/// Remote charset
		/// </summary>
		public string GetRemoteCharset()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Remote charset
		/// </summary>
		public void SetRemoteCharset(string value)
		{
		}

		/// <summary>
		/// Contains the exit signal sent by the server when the client terminated the session.
		/// </summary>
		public string GetExitSignal()
		{
			// The exit fields hold the last completed command or close, reset by ConfigureClient
			// on each open.
			string result = exitSignal;
			return result;
		}

		/// <summary>
		/// Contains the message sent by the server when the client terminated the session.
		/// </summary>
		public string GetExitMessage()
		{
			string result = exitMessage;
			return result;
		}

		/// <summary>
		/// Contains the exit code sent by the server when the client closed the connection.
		/// </summary>
		public int GetExitStatus()
		{
			int result = exitStatus;
			return result;
		}

		/// <summary>
		/// Sends special characters.
		/// </summary>
		public void SendSpecialCommand(string value)
		{
			SshSession session = this;
			session.RequireConnected();
			string command = SBStrUtils.__Global.StringToLower(value);
			try
			{
				if (command == "eof")
				{
					FClient.SendEOF();
				}
				else
				{
					if (command == "keepalive")
					{
						FClient.SendKeepAlive();
					}
					else
					{
						if (command == "disconnect")
						{
							// DisconnectNow ends in CloseTransport, which terminates and clears
							// workerThread, so when the worker runs this command its loop stops
							// after the pass.
							session.DisconnectNow();
						}
						else
						{
							ValueUtilities.ThrowWithCode(1048577, "Unsupported special character");
						}
					}
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithCode(ex, 34603013,
					"Failed to write data to the connection");
			}
		}

		/// <summary>
		/// Closes with true and ignores any close error; the finally block then runs CloseTransport
		/// so the worker and state are cleared even when the close fails.
		/// </summary>
		public void DisconnectNow()
		{
			SshSession session = this;
			try
			{
				try
				{
					FClient.Close(true);
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				session.CloseTransport();
			}
		}

		/// <summary>
		/// Looks names up without regard to case, formats values through the factory converter, and
		/// hands unknown names to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			SshSession session = this;
			TElStringList algorithmList = null;
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin"))
			{
				result = GetConverter().FormatLong(errorOrigin);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name,
					"ErrorSeverity"))
				{
					result = GetConverter().FormatLong(errorSeverity);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name,
						"SendCommandEOF"))
					{

						result = GetConverter().FormatBool(FClient.SendCommandEOF);
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name,
							"ThrottleControl"))
						{
							result = GetConverter().FormatBool(FClient.ThrottleControl);
						}
						else
						{
							if (ValueUtilities.EqualsIgnoreCase(name,
								"LocalCharset"))
							{
								result = session.GetLocalCharset();
							}
							else
							{
								if (ValueUtilities.EqualsIgnoreCase(name,
									"RemoteCharset"))
								{
									result = session.GetRemoteCharset();
								}
								else
								{
									if (ValueUtilities.EqualsIgnoreCase(name,
										"BlockSize"))
									{
										result = GetConverter().FormatLong(blockSize);
									}
									else
									{
										if (ValueUtilities.EqualsIgnoreCase(name,
											"CommandTimeout"))
										{
											result = GetConverter().FormatLong(FClient.CommandTimeout);
										}
										else
										{
											if (ValueUtilities.EqualsIgnoreCase(name,
												"EarlyIdString"))
											{
												result = GetConverter().FormatBool(FClient.EarlyIdString);
											}
											else
											{
												if (ValueUtilities.EqualsIgnoreCase(name,
													"KexAlgorithms"))
												{
													// Each algorithm name passes its own group index to
													// GetClientAlgorithmString; AllAlgorithms instead
													// fills a temporary list that is disposed after its
													// text is taken.
													result = GetConverter().FormatString(algorithms.GetClientAlgorithmString(true, 0));
												}
												else
												{
													if (ValueUtilities.EqualsIgnoreCase(name,
														"PublicKeyAlgorithms"))
													{

														result = GetConverter().FormatString(algorithms.GetClientAlgorithmString(true, 1));

													}

													else
													{
														if (ValueUtilities.EqualsIgnoreCase(name,
															"EncryptionAlgorithms"))
														{

															result = GetConverter().FormatString(algorithms.GetClientAlgorithmString(true, 2));

														}

														else
														{
															if (ValueUtilities.EqualsIgnoreCase(name,
																"MacAlgorithms"))
															{
																result = GetConverter().FormatString(algorithms.GetClientAlgorithmString(true, 4));
															}
															else
															{
																if (ValueUtilities.EqualsIgnoreCase(name,
																	"CompressionAlgorithms"))
																{
																	result = GetConverter().FormatString(algorithms.GetClientAlgorithmString(true, 6));
																}
																else
																{
																	if (ValueUtilities.EqualsIgnoreCase(name,
																		"AllAlgorithms"))
																	{
																		algorithmList = new TElStringList();
																		try
																		{
																			algorithms.GetAlgorithmStrings(true, algorithmList);
																			result = GetConverter().FormatString(algorithmList.Text);
																		}
																		finally
																		{
																			object __mol8 = algorithmList;
																			ValueUtilities.DisposeAndNull(ref __mol8);
																			algorithmList = (SBStringList.TElStringList)__mol8;
																		}
																	}
																	else
																	{
																		if (ValueUtilities.EqualsIgnoreCase(name,
																			"UseStrictKeyExchange"))
																		{
																			// The client's strict key exchange mode is converted
																			// by KeyAlgorithmMapper to a number; SetConfig
																			// converts the parsed number back the same way.
																			result = GetConverter().FormatLong(KeyAlgorithmMapper.ConvertStrictKexMode(FClient.StrictKexMode));
																		}
																		else
																		{
																			return base.GetConfig(name);
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Parses values through the factory converter; names are matched without regard to case
		/// and unknown names go to the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			SshSession session = this;
			if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin"))
			{
				errorOrigin = GetConverter().ParseIntValue(value);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name,
					"ErrorSeverity"))
				{
					errorSeverity = GetConverter().ParseIntValue(value);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name,
						"SendCommandEOF"))
					{

						FClient.SendCommandEOF = GetConverter().ParseBoolValue(value);
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name,
							"ThrottleControl"))
						{
							FClient.ThrottleControl = GetConverter().ParseBoolValue(value);
						}
						else
						{
							if (ValueUtilities.EqualsIgnoreCase(name,
								"LocalCharset"))
							{
								session.SetLocalCharset(value);
							}
							else
							{
								if (ValueUtilities.EqualsIgnoreCase(name,
									"RemoteCharset"))
								{
									session.SetRemoteCharset(value);
								}
								else
								{
									if (ValueUtilities.EqualsIgnoreCase(name,
										"BlockSize"))
									{
										// Only the field changes; the worker's chunk buffers use
										// it at the next connection, and InitializeClient sets it
										// back to 65200.
										blockSize = GetConverter().ParseIntValue(value);
									}
									else
									{
										if (ValueUtilities.EqualsIgnoreCase(name,
											"CommandTimeout"))
										{
											FClient.CommandTimeout = GetConverter().ParseIntValue(value);
										}
										else
										{
											if (ValueUtilities.EqualsIgnoreCase(name,
												"EarlyIdString"))
											{
												FClient.EarlyIdString = GetConverter().ParseBoolValue(value);
											}
											else
											{
												if (ValueUtilities.EqualsIgnoreCase(name,
													"UseStrictKeyExchange"))
												{
													FClient.StrictKexMode = KeyAlgorithmMapper.ConvertStrictKexMode(GetConverter().ParseIntValue(value));
												}
												else
												{
													base.SetConfig(name, value);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The base state is cleared first, then InitializeClient rebuilds the client and restores
		/// every default.
		/// </summary>
		protected internal override void ClearState()
		{
			SshSession session = this;
			base.ClearState();
			session.InitializeClient();
		}

		/// <summary>
		/// Sets up the settings objects, key storage and locks, then calls InitializeClient, which
		/// builds the client objects.
		/// </summary>
		public SshSession(object owner, object context) : base(owner, context)
		{
			SshSession session = this;
			if (owner is ISshClientEvents)
			{
				eventHandler = (ISshClientEvents)owner;
			}
			// create special objects
			FKeyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component)null);
			// The client objects start null so the dispose checks in InitializeClient skip them on
			// the first call.
			FTermInfo = null;
			FClient = null;
			clientWrapper = null;
			sessionChannel = null;
			proxySettings = new ProxyOptions();
			connectionSettings = new SocketSettingsStore();
			algorithms = new SshSettings();
			sessionInfo = new ConnectionInfoData();
			// sessionInfo gets its traffic counters and close reason from the client through
			// GetTrafficStats.
			sessionInfo.InfoUpdated += new ConnectionStatsEvent(GetTrafficStats);
			connectionStats = new ExternalCryptoSettings();
			// Each lock comes from the shared pool and is returned in DisposeManaged.
			FAsyncReadLock = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FAsyncWriteLock = SBSharedResource.__Global.SharedResourcePool().Acquire();
			privateKey = null;
			serverKey = null;
			// set up the default parameters
			session.InitializeClient();
		}

		/// <summary>
		/// Detaches the channel from the wrapper before disposing the channel, then disposes the
		/// client, key storage, terminal info, settings and keys, returns both locks to the pool,
		/// and calls the base last.
		/// </summary>
		public override void DisposeManaged()
		{
			sessionChannel.Detach();
			clientWrapper = null;
			object __mol9 = sessionChannel;
			ValueUtilities.DisposeAndNull(ref __mol9);
			sessionChannel = (KeyProxy)__mol9;
			object __mol10 = FClient;
			ValueUtilities.DisposeAndNull(ref __mol10);
			FClient = (SBSimpleSSH.TElSimpleSSHClient)__mol10;
			object __mol11 = FKeyStorage;
			ValueUtilities.DisposeAndNull(ref __mol11);
			FKeyStorage = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)__mol11;
			object __mol12 = FTermInfo;
			ValueUtilities.DisposeAndNull(ref __mol12);
			FTermInfo = (SBSSHTerm.TElTerminalInfo)__mol12;
			object __mol13 = proxySettings;
			ValueUtilities.DisposeAndNull(ref __mol13);
			proxySettings = (ProxyOptions)__mol13;
			object __mol14 = connectionSettings;
			ValueUtilities.DisposeAndNull(ref __mol14);
			connectionSettings = (SocketSettingsStore)__mol14;
			object __mol15 = algorithms;
			ValueUtilities.DisposeAndNull(ref __mol15);
			algorithms = (SshSettings)__mol15;
			object __mol16 = sessionInfo;
			ValueUtilities.DisposeAndNull(ref __mol16);
			sessionInfo = (ConnectionInfoData)__mol16;
			object __mol17 = connectionStats;
			ValueUtilities.DisposeAndNull(ref __mol17);
			connectionStats = (ExternalCryptoSettings)__mol17;
			if (serverKey != null)
			{
				object __mol18 = serverKey;
				ValueUtilities.DisposeAndNull(ref __mol18);
				serverKey = (SshKey)__mol18;
			}
			if (privateKey != null)
			{
				object __mol19 = privateKey;
				ValueUtilities.DisposeAndNull(ref __mol19);
				privateKey = (SshKey)__mol19;
			}
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FAsyncReadLock);
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FAsyncWriteLock);
			base.DisposeManaged();
		}

		/// <summary>
		/// A single shared instance creates sessions and also serves as the converter returned by
		/// GetConverter.
		/// </summary>
		public class SshSessionFactory  : ProviderSettings.ProviderFactory
		{
			public static readonly SshSessionFactory Instance19 = new SshSessionFactory();

			protected internal SshSessionFactory()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(SshSession);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new SshSession(owner, context);
			}

			public override void Open2()
			{
				SshSession.RegisterWith(this);
			}

			public override void Close2()
			{
				SshSession.UnregisterWith(this);
			}
		}

		public static void RegisterDefault()
		{
			// Passes the shared factory instance to RegisterWith.
			RegisterWith(SshSessionFactory.Instance19);
		}

		public static void UnregisterDefault()
		{
			UnregisterWith(SshSessionFactory.Instance19);
		}

		public static void RegisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterWith(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Checks the address and state, configures the client and passes it to the BeforeOpen
		/// intercept before opening.
		/// </summary>
		[MethodInfoAttribute("Connect")]
		public void Connect(string address, int port)
		{
			SshSession session = this;
			if (ValueUtilities.IsNullOrEmptyString(address))
			{
				ValueUtilities.ThrowWithCode(1048577, "No address specified");
			}
			if (FClient.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The component is already connected");
			}
			if (inWorkingState)
			{
				ValueUtilities.ThrowWithCode(34603010, "Component is in working state");
			}
			session.ConfigureClient(address, port);
			// Call BeforeOpen event
			session.RaiseIntercept(0, "SSHClient.BeforeOpen.SSHClient", FClient);
			// Set before opening, so a second Connect, ConnectAndExec or SetAsyncMode is refused
			// until CloseTransport or the worker clears it.
			inWorkingState = true;
			if (asyncMode)
			{
				// In async mode Connect returns as soon as the worker starts; the open happens in
				// RunWorkerLoop and success shows through the connect event and IsActive.
				session.StartWorker();
			}
			else
			{
				try
				{
					FClient.Open();
				}
				catch (Exception ex)
				{
					// A failed blocking open runs CloseTransport, which clears inWorkingState, and
					// the error is rethrown with the message "Connection failed".
					session.CloseTransport();
					StreamUtils.ThrowWithMessage(ex, "Connection failed");
					return;
				}
				finally
				{
					if (proxySettings.ProxyType == 3)
					{
						proxySettings.ResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
						proxySettings.ResponseBody = FClient.WebTunnelResponseBody;
					}
				}
			}
		}

		[MethodInfoAttribute("Disconnect")]
		public void Disconnect()
		{
			SshSession session = this;
			// Requires an active client.
			if (FClient.Active == false)
			{
				ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
			}
			// In async mode Connect adds disconnect after any queued commands, so it returns
			// before the connection closes; otherwise the session closes at once.
			if (asyncMode)
			{
				FAsyncWriteLock.WaitToWrite();
				try
				{
					if (pendingCommands != null && pendingCommands.Length > 0)
					{
						pendingCommands = pendingCommands + ";" + "disconnect";
					}
					else
					{
						pendingCommands = "disconnect";
					}
				}
				finally
				{
					FAsyncWriteLock.Done();
				}
			}
			else
			{
				session.DisconnectNow();
			}
		}

		/// <summary>
		/// Uses the same checks and ConfigureClient as Connect, but never sets inWorkingState or
		/// starts the worker.
		/// </summary>
		[MethodInfoAttribute("ConnectAndExec")]
		public byte[] ConnectAndExec(string address, int port, string command, bool returnData, bool includeExtended)
		{
			SshSession session = this;
			if (ValueUtilities.IsNullOrEmptyString(address))
			{
				ValueUtilities.ThrowWithCode(1048577, "No address specified");
			}
			if (FClient.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The component is already connected");
			}
			if (inWorkingState)
			{
				ValueUtilities.ThrowWithCode(34603010, "Component is in working state");
			}
			session.ConfigureClient(address, port);
			// Call BeforeExecuteCommand event
			session.RaiseIntercept(0, "SSHClient.BeforeExecuteCommand.SSHClient", FClient);
			byte[] output, result = default(byte[]);
			try
			{
				// returnData picks the ExecuteCommand overload; the other overload fills an output
				// array by ref, which is cloned before being returned.
				if (returnData)
				{
					result = FClient.ExecuteCommand(command, includeExtended);
				}
				else
				{
					output = new byte[0];
					FClient.ExecuteCommand(command, ref output);
					result = ValueUtilities.CloneBytes(output);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithCode(ex, 34603011, "Command execution failed");
			}
			return result;
		}

		[MethodInfoAttribute("Ping")]
		public void Ping()
		{
			SshSession session = this;
			if (FClient.Active == false)
			{
				ValueUtilities.ThrowWithCode(1048579, "The client is not connected");
			}
			// In async mode the keepalive is queued behind any earlier commands; otherwise it is
			// sent at once.
			if (asyncMode)
			{
				FAsyncWriteLock.WaitToWrite();
				try
				{
					if (pendingCommands != null && pendingCommands.Length > 0)
					{
						pendingCommands = pendingCommands + ";" + "keepalive";
					}
					else
					{
						pendingCommands = "keepalive";
					}
				}
				finally
				{
					FAsyncWriteLock.Done();
				}
			}
			else
			{
				session.SendSpecialCommand("keepalive");
			}
		}

		[MethodInfoAttribute("Poll")]
		public bool Poll(int timeout)
		{
			SshSession session = this;
			bool result = false;
			// Throws when inWorkingState is false, so Poll needs a prior Connect that has not yet
			// been torn down.
			session.EnsureConnected();
			if (!inWorkingState)
			{
				ValueUtilities.ThrowWithCode(34603010, "Component is in working state");
			}
			// Async mode checks the buffered counts, and if both are zero sleeps the full timeout
			// once before checking again; Poll(1000) with data arriving after 100 ms still waits
			// 1000 ms.
			if (asyncMode)
			{
				FAsyncReadLock.WaitToRead();
				try
				{
					result = (inputCount > 0) || (extendedInputCount > 0);
				}
				finally
				{
					FAsyncReadLock.Done();
				}
				if (!result)
				{
					SBThreading.__Global.Sleep(timeout);
					FAsyncReadLock.WaitToRead();
					try
					{
						result = (inputCount > 0) || (extendedInputCount > 0);
					}
					finally
					{
						FAsyncReadLock.Done();
					}
				}
			}
			else
			{
				try
				{
					result = FClient.CanReceive(timeout);
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					// A non-library failure still returns true when CanReceive(-2) reports data;
					// otherwise it is rethrown with code 34603012.
					if (FClient.CanReceive(-2))
					{
						result = true;
					}
					else
					{
						StreamUtils.ThrowWithCode(ex, 34603012,
							"Failed to read data from the connection");
					}
				}
			}
			return result;
		}

		[MethodInfoAttribute("Receive")]
		public string Receive()
		{
			SshSession session = this;
			string result;
			session.EnsureConnected();
			// Async mode returns the whole standard buffer, decoded as UTF-8 or one character per
			// byte, and empties it; the extended buffer is untouched. The write side is taken
			// because the count is reset.
			if (asyncMode)
			{
				FAsyncReadLock.WaitToWrite();
				try
				{
					if (inputCount > 0)
					{
						if (FClient.UseUTF8)
						{
							result = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(inputBuffer, 0, inputCount));
						}
						else
						{
							result = SBUtils.__Global.StringOfBytes(inputBuffer,
								0, inputCount);
						}
						inputCount = 0;
					}
					else
					{
						result = "";
					}
				}
				finally
				{
					FAsyncReadLock.Done();
				}
			}
			else
			{
				try
				{
					// Blocking mode reads through ReceiveText; library errors pass through and
					// others are rethrown with code 34603012.
					result = FClient.ReceiveText();
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603012,
						"Failed to read data from the connection");
					result = null;
				}
			}
			return result;
		}

		[MethodInfoAttribute("ReceiveBytes")]
		public byte[] ReceiveBytes(int maxCount)
		{
			SshSession session = this;
			session.EnsureConnected();
			int dataSize, extSize, copySize;
			byte[] extData, data;
			byte[] result;
			if (asyncMode)
			{
				FAsyncReadLock.WaitToWrite();
				try
				{
					if (inputCount > 0)
					{
						// Copies up to maxCount bytes from the front and shifts the rest down:
						// with 5000 buffered and maxCount 1024, 1024 bytes return and 3976 move to
						// index 0.
						copySize = (int)SBUtils.__Global.Min((long)maxCount, (long)inputCount);
						data = new byte[copySize];
						ValueUtilities.CopyBytes(inputBuffer, 0, data, 0, copySize);
						ValueUtilities.CopyBytes(inputBuffer, copySize, inputBuffer, 0, inputCount - copySize);
						inputCount -= copySize;
					}
					else
					{
						data = ValueUtilities.EmptyBytes();
					}
				}
				finally
				{
					FAsyncReadLock.Done();
				}
			}
			else
			{
				extSize = 0;
				dataSize = maxCount;
				// Blocking mode reads into a maxCount-byte array with no extended buffer, then
				// trims the array to the count actually read.
				data = new byte[dataSize];
				extData = null;
				try
				{
					FClient.ReceiveData(ref data, ref dataSize, ref extData, ref extSize);
					data = ValueUtilities.ResizeBytes(data, dataSize);
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				} catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603012,
						"Failed to read data from the connection");
				}
			}
			result = data;
			return result;
		}

		[MethodInfoAttribute("ReceiveFrom")]
		public string ReceiveFrom(int channel)
		{
			SshSession session = this;
			session.EnsureConnected();
			string result;
			if (asyncMode)
			{
				FAsyncReadLock.WaitToWrite();
				try
				{
					// Channel 0 reads standard data; any other value reads the extended buffer.
					if (channel == 0)
					{
						if (inputCount > 0)
						{
							if (FClient.UseUTF8)
							{
								result = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(inputBuffer, 0, inputCount));
							}
							else
							{
								result = SBUtils.__Global.StringOfBytes(inputBuffer,
									0, inputCount);
							}
							inputCount = 0;
						}
						else
						{
							result = "";
						}
					}
					else
					{
						if (extendedInputCount > 0)
						{
							if (FClient.UseUTF8)
							{
								result = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArrayPtr(extendedInputBuffer, 0, extendedInputCount));
							}
							else
							{
								result = SBUtils.__Global.StringOfBytes(extendedInputBuffer,
									0, extendedInputCount);
							}
							extendedInputCount = 0;
						}
						else
						{
							result = "";
						}
					}
				}
				finally
				{
					FAsyncReadLock.Done();
				}
			}
			else
			{
				try
				{
					if (channel == 0)
					{
						result = FClient.ReceiveText();
					}
					else
					{
						result = FClient.ReceiveExtendedText();
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603012,
						"Failed to read data from the connection");
					result = null;
				}
			}
			return result;
		}

		[MethodInfoAttribute("ReceiveBytesFrom")]
		public byte[] ReceiveBytesFrom(int channel, int maxCount)
		{
			SshSession session = this;
			session.EnsureConnected();
			int dataSize, otherSize, copySize;
			byte[] otherData, data;
			byte[] result;
			if (asyncMode)
			{
				FAsyncReadLock.WaitToWrite();
				try
				{
					// Channel 0 reads standard data; any other value reads the extended buffer,
					// with the same front copy and shift as ReceiveBytes.
					if (channel == 0)
					{
						if (inputCount > 0)
						{
							copySize = (int)SBUtils.__Global.Min((long)maxCount, (long)inputCount);
							data = new byte[copySize];
							ValueUtilities.CopyBytes(inputBuffer, 0, data, 0, copySize);
							ValueUtilities.CopyBytes(inputBuffer, copySize, inputBuffer, 0, inputCount - copySize);
							inputCount -= copySize;
						}
						else
						{
							data = ValueUtilities.EmptyBytes();
						}
					}
					else
					{
						if (extendedInputCount > 0)
						{
							copySize = (int)SBUtils.__Global.Min((long)maxCount, (long)extendedInputCount);
							data = new byte[copySize];
							ValueUtilities.CopyBytes(extendedInputBuffer, 0, data, 0, copySize);
							ValueUtilities.CopyBytes(extendedInputBuffer, copySize, extendedInputBuffer, 0, extendedInputCount - copySize);
							extendedInputCount -= copySize;
						}
						else
						{
							data = ValueUtilities.EmptyBytes();
						}
					}
				}
				finally
				{
					FAsyncReadLock.Done();
				}
			}
			else
			{
				otherSize = 0;
				dataSize = maxCount;
				data = new byte[dataSize];
				otherData = null;
				try
				{
					if (channel == 0)
					{
						FClient.ReceiveData(ref data, ref dataSize, ref otherData, ref otherSize);
						data = ValueUtilities.ResizeBytes(data, dataSize);
					}
					else
					{
						// For the extended channel the argument pairs are swapped, so the extended
						// data lands in the array that is returned.
						FClient.ReceiveData(ref otherData, ref otherSize, ref data, ref dataSize);
						data = ValueUtilities.ResizeBytes(data, dataSize);
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603012,
						"Failed to read data from the connection");
				}
			}
			result = data;
			return result;
		}

		[MethodInfoAttribute("Send")]
		public void Send(string value, bool appendEol)
		{
			SshSession session = this;
			session.RequireConnected();
			byte[] eolBytes;
			// Async mode encodes the text as UTF-8 or one byte per character and queues it for the
			// worker.
			if (asyncMode)
			{
				byte[] valueBytes;
				if (FClient.UseUTF8)
				{
					valueBytes = SBStrUtils.__Global.StrToUTF8(value);
				}
				else
				{
					valueBytes = SBUtils.__Global.BytesOfString(value);
				}
				if (appendEol)
				{
					eolBytes = session.GetEolBytes();
				}
				else
				{
					eolBytes = ValueUtilities.EmptyBytes();
				}
				int valueSize = valueBytes != null ? valueBytes.Length : 0;
				int eolSize = eolBytes != null ? eolBytes.Length : 0;
				if (valueSize + eolSize > 0)
				{
					// Text and line ending are copied under one hold of the lock, so they sit next
					// to each other in the queue.
					FAsyncWriteLock.WaitToWrite();
					try
					{
						// Growth example: 65000 bytes pending in a 65200-byte buffer plus 300 text
						// bytes and 1 line-ending byte need 65301, so the buffer becomes 81685
						// bytes.
						if (pendingOutputCount + valueSize + eolSize > (outputBuffer != null ? outputBuffer.Length : 0))
						{
							outputBuffer = ValueUtilities.ResizeBytes(outputBuffer, pendingOutputCount + valueSize + eolSize + 16384);
						}
						if (valueSize > 0)
						{
							ValueUtilities.CopyBytes(valueBytes, 0,
								outputBuffer, pendingOutputCount, valueSize);
						}
						if (eolSize > 0)
						{
							ValueUtilities.CopyBytes(eolBytes, 0,
								outputBuffer, pendingOutputCount + valueSize, eolSize);
						}
						pendingOutputCount += valueSize;
						pendingOutputCount += eolSize;
					}
					finally
					{
						FAsyncWriteLock.Done();
					}
				}
			}
			else
			{
				try
				{
					// Blocking mode sends the text through SendText, then sends the line ending as
					// separate data.
					FClient.SendText(value);
					if (appendEol)
					{
						eolBytes = session.GetEolBytes();
						if (eolBytes != null && eolBytes.Length > 0)
						{
							FClient.SendData(eolBytes, 0, eolBytes != null ? eolBytes.Length : 0);
						}
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603013,
						"Failed to write data to the connection");
				}
			}
		}

		[MethodInfoAttribute("SendBytes")]
		public void SendBytes(byte[] value)
		{
			SshSession session = this;
			session.RequireConnected();
			if (asyncMode)
			{
				// A null or empty array queues nothing in async mode.
				int valueSize = value != null ? value.Length : 0;
				if (valueSize > 0)
				{
					FAsyncWriteLock.WaitToWrite();
					try
					{
						if (pendingOutputCount + valueSize > (outputBuffer != null ? outputBuffer.Length : 0))
						{
							outputBuffer = ValueUtilities.ResizeBytes(outputBuffer, pendingOutputCount + valueSize + 16384);
						}
						ValueUtilities.CopyBytes(value, 0,
							outputBuffer, pendingOutputCount, valueSize);
						pendingOutputCount += valueSize;
					}
					finally
					{
						FAsyncWriteLock.Done();
					}
				}
			}
			else
			{
				try
				{
					// Blocking mode sends the array directly, with length 0 for null; library
					// errors pass through and others are rethrown with code 34603013.
					FClient.SendData(value, 0, value != null ? value.Length : 0);
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithCode(ex, 34603013,
						"Failed to write data to the connection");
				}
			}
		}

		[MethodInfoAttribute("SendSpecial")]
		public void SendSpecial(string value)
		{
			SshSession session = this;
			session.RequireConnected();
			string command = SBStrUtils.__Global.StringToLower(value);
			// The name is checked before queuing, because an unsupported name in the queue would
			// make SendSpecialCommand throw inside the worker loop, which ends the loop.
			bool supported = (command == "eof") || (command == "disconnect") || (command == "keepalive");
			if (supported == false)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported special character");
			}
			if (asyncMode)
			{
				FAsyncWriteLock.WaitToWrite();
					try
					{
						if (pendingCommands != null && pendingCommands.Length > 0)
						{
							// The lowercased name is queued behind any earlier commands with a ';'
							// separator.
							pendingCommands =  pendingCommands + ";" + command;
						}
						else
						{
							pendingCommands = command;
						}
					}
					finally
					{
						FAsyncWriteLock.Done();
					}
				}
			else
			{
				// Blocking mode passes the original value; SendSpecialCommand lowercases it again.
				session.SendSpecialCommand(value);
			}
		}

		/// <summary>
		/// Username for authentication.
		/// </summary>
		public string Username
		{
			// The public properties only forward to the matching Get and Set methods above.
			get
			{
				SshSession session = this;
				return session.GetUsername();
			}
			set
			{
				SshSession session = this;
				session.SetUsername(value);
			}
		}

		/// <summary>
		/// Password for authentication.
		/// </summary>
		public string Password
		{
			get
			{
				SshSession session = this;
				return session.GetPassword();
			}
			set
			{
				SshSession session = this;
				session.SetPassword(value);
			}
		}

		/// <summary>
		/// The private key used for client public key authentication.
		/// </summary>
		public SshKey PrivateKey
		{
			get
			{
				SshSession session = this;
				return session.GetPrivateKey();
			}
			set
			{
				SshSession session = this;
				session.SetPrivateKey(value);
			}
		}

		/// <summary>
		/// The server's public key.
		/// </summary>
		public SshKey ServerKey
		{
			get
			{
				SshSession session = this;
				return session.GetServerKey();
			}
		}

		/// <summary>
		/// Proxy and web tunnel settings.
		/// </summary>
		public ProxyOptions ProxySettings
		{
			get
			{
				SshSession session = this;
				return session.GetProxySettings();
			}
		}

		/// <summary>
		/// Local binding settings.
		/// </summary>
		public SocketSettingsStore ConnectionSettings
		{
			get
			{
				SshSession session = this;
				return session.GetConnectionSettings();
			}
		}

		/// <summary>
		/// Encryption and security settings.
		/// </summary>
		public SshSettings Algorithms
		{
			get
			{
				SshSession session = this;
				return session.GetAlgorithms();
			}
		}

		/// <summary>
		/// Terminal-related settings.
		/// </summary>
		public KeyProxy SessionChannel
		{
			get
			{
				SshSession session = this;
				return session.GetSessionChannel();
			}
		}

		/// <summary>
		/// Connection information.
		/// </summary>
		public ConnectionInfoData SessionInfo
		{
			get
			{
				SshSession session = this;
				return session.GetSessionInfo();
			}
		}

		/// <summary>
		/// External crypto settings.
		/// </summary>
		public ExternalCryptoSettings ConnectionStats
		{
			get
			{
				SshSession session = this;
				return session.GetConnectionStats();
			}
		}

		/// <summary>
		/// Forces the connection to use compression. Some servers do not support compression, thus this parameter should be False by default.
		/// </summary>
		public bool ForceCompression
		{
			get
			{
				SshSession session = this;
				return session.GetForceCompression();
			}
			set
			{
				SshSession session = this;
				session.SetForceCompression(value);
			}
		}
		/// <summary>
		/// Maximum number of failed authentication attempts (1 to 100).
		/// </summary>
		public int AuthAttempts
		{
			get
			{
				SshSession session = this;
				return session.GetAuthAttempts();
			}
			set
			{
				SshSession session = this;
				session.SetAuthAttempts(value);
			}
		}

		/// <summary>
		/// Subsystem to execute.
		/// </summary>
		public string Subsystem
		{
			get
			{
				SshSession session = this;
				return session.GetSubsystem();
			}
			set
			{
				SshSession session = this;
				session.SetSubsystem(value);
			}
		}

		/// <summary>
		/// Commands to execute.
		/// </summary>
		public string Commands
		{
			get
			{
				SshSession session = this;
				return session.GetCommands();
			}
			set
			{
				SshSession session = this;
				session.SetCommands(value);
			}
		}

		/// <summary>
		/// Indicates the connection state.
		/// </summary>
		public bool IsActive
		{
			get
			{
				SshSession session = this;
				return session.GetIsActive();
			}
		}
		/// <summary>
		/// A path to a file with public keys used to identify server. 
		/// </summary>
		/// <remarks>If this value is set, all the keys offered by server during authentication will be checked against the keys stored in a file specified. 
		/// The connection will continue only if there's a match. If there's no match, an event handler will be fired that allow user to verify the server's key manually.</remarks>
		public string TrustedKeysPath
		{
			get
			{
				SshSession session = this;
				return session.GetTrustedKeysPath();
			}
			set
			{
				SshSession session = this;
				session.SetTrustedKeysPath(value);
			}
		}

		/// <summary>
		/// The event accessors only combine into or remove from the handler fields declared at the
		/// top of the class.
		/// </summary>
		[EventInfoAttribute("KnownKeyReceived")]
		public event KeyAlgorithmEvent KnownKeyReceived
		{
			add
			{
				knownKeyReceivedHandler =
					Delegate.Combine(knownKeyReceivedHandler, value) as KeyAlgorithmEvent;
			}
			remove
			{
				knownKeyReceivedHandler =
					Delegate.Remove(knownKeyReceivedHandler, value) as KeyAlgorithmEvent;
			}
		}

		[EventInfoAttribute("UnknownKeyReceived")]
		public event KeyFingerprintEvent UnknownKeyReceived
		{
			add
			{
				unknownKeyReceivedHandler =
					Delegate.Combine(unknownKeyReceivedHandler, value) as KeyFingerprintEvent;
			}
			remove
			{
				unknownKeyReceivedHandler =
					Delegate.Remove(unknownKeyReceivedHandler, value) as KeyFingerprintEvent;
			}
		}

		[EventInfoAttribute("AuthFailed")]
		public event AuthenticationTypeEvent AuthFailed
		{
			add
			{
				authFailedHandler =
					Delegate.Combine(authFailedHandler, value) as AuthenticationTypeEvent;
			}
			remove
			{
				authFailedHandler =
					Delegate.Remove(authFailedHandler, value) as AuthenticationTypeEvent;
			}
		}

		[EventInfoAttribute("AuthSucceeded")]
		public event SimpleEventHandler AuthSucceeded
		{
			add
			{
				authSucceededHandler =
					Delegate.Combine(authSucceededHandler, value) as SimpleEventHandler;
			}
			remove
			{
				authSucceededHandler =
					Delegate.Remove(authSucceededHandler, value) as SimpleEventHandler;
			}
		}

		[EventInfoAttribute("AuthAttempt")]
		public event AuthTypeEvent AuthAttempt
		{
			add
			{
				authAttemptHandler =
					Delegate.Combine(authAttemptHandler, value) as AuthTypeEvent;
			}
			remove
			{
				authAttemptHandler =
					Delegate.Remove(authAttemptHandler, value) as AuthTypeEvent;
			}
		}

		[EventInfoAttribute("Banner")]
		public event TextLanguageEvent Banner
		{
			add
			{
				bannerHandler =
					Delegate.Combine(bannerHandler, value) as TextLanguageEvent;
			}
			remove
			{
				bannerHandler =
					Delegate.Remove(bannerHandler, value) as TextLanguageEvent;
			}
		}

		[EventInfoAttribute("PasswordChangeRequest")]
		public event PasswordPromptEvent PasswordChangeRequest
		{
			add
			{
				passwordChangeRequestHandler =
					Delegate.Combine(passwordChangeRequestHandler, value) as PasswordPromptEvent;
			}
			remove
			{
				passwordChangeRequestHandler =
					Delegate.Remove(passwordChangeRequestHandler, value) as PasswordPromptEvent;
			}
		}

		[EventInfoAttribute("PrivateKeyNeeded")]
		public event SkipEvent PrivateKeyNeeded
		{
			add
			{
				privateKeyNeededHandler =
					Delegate.Combine(privateKeyNeededHandler, value) as SkipEvent;
			}
			remove
			{
				privateKeyNeededHandler =
					Delegate.Remove(privateKeyNeededHandler, value) as SkipEvent;
			}
		}

		[EventInfoAttribute("CloseConnection")]
		public event CloseReasonEvent CloseConnection
		{
			add
			{
				closeConnectionHandler =
					Delegate.Combine(closeConnectionHandler, value) as CloseReasonEvent;
			}
			remove
			{
				closeConnectionHandler =
					Delegate.Remove(closeConnectionHandler, value) as CloseReasonEvent;
			}
		}

		/// <summary>
		/// Returns the shared factory instance, which GetConfig and SetConfig use to format and
		/// parse values.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return SshSessionFactory.Instance19;
		}
	}
}
