/*
 * Wraps a TElSimpleSSHClient so a caller can connect to an SSH server, authenticate, run commands
 * and exchange text or bytes. When the owner is a ddM, it forwards the library's events to that
 * owner through eventSink. Before each connect, PrepareConnection copies the settings objects onto
 * the client and turns the algorithm strings into enable flags and priorities. With pollingMode
 * off, the send and receive methods call the client directly. With it on, they only touch
 * outBuffer, inBuffer and inExtBuffer under outLock and inLock, while a() opens the connection and
 * moves bytes between those buffers and the client in a loop. Special requests such as disconnect
 * and keepalive are queued in pendingSpecials as a semicolon-separated list, and that loop runs
 * them ahead of queued data.
 */
namespace sbx200D {
	/// <summary>
	///   The implementation of the SSH client.
	///   
	///   Connects to an SSH server, authenticates, executes commands and exchanges data,
	///   either directly or through a background polling thread.
	/// </summary>
	[rr("SSHClient", 1541, "")]
	public class ddZ : rL
	{
		#region TElSSHClient fields declarations
		/// <summary>
		/// Set only when the constructor's owner is a ddM. Every Fire call checks it for null, so
		/// with any other owner the events are silently dropped.
		/// </summary>
		protected internal ddM eventSink; // TElSSHClient
		protected internal SBSimpleSSH.TElSimpleSSHClient client; // TElSimpleSSHClient
		protected internal SBSSHTerm.TElTerminalInfo terminalInfo; // TElTerminalInfo
		/// <summary>
		/// Built over client in the constructor and handed to implementation. GetLineTerminator
		/// reads the line end from it through OD.
		/// </summary>
		protected internal dXd clientHandle; // TElSimpleSSHClientHandle
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage keyStorage; // TElSSHMemoryKeyStorage
		protected internal jS proxySettings; // TSSHProxySettings
		protected internal jK serverSettings; // TSSHServerSettings
		protected internal Zy protocolSettings; // TSSHProtocolSettings
		protected internal MN connectionInfo; // TSSHConnectionInfo
		protected internal Mo implementation; // TElSSHClientImplementation
		protected internal Zd certificateSettings; // TSSHCertificateSettings
		/// <summary>
		/// The exit fields are reset to 0 and empty strings by the constructor and by
		/// PrepareConnection. They are then filled either by HandleCloseConnection from the client
		/// or by HandleCommandCompleted from the event arguments.
		/// </summary>
		protected internal int exitStatus; // integer
		protected internal string exitMessage; // string
		protected internal string exitSignal; // string
		/// <summary>
		/// Path of the public key file that HandleKeyValidate reads to recognise server keys, and
		/// writes when a new key is accepted with action 2. When empty, no file is read or written.
		/// </summary>
		protected internal string knownKeysFile; // string
		/// <summary>
		/// Filled by M and by HandlePrivateKeyNeeded. When it is non-null at PrepareConnection, its
		/// key is offered and authentication bit 2 is switched on.
		/// </summary>
		protected internal VK clientKey; // TSSHClientKey
		/// <summary>
		/// Filled by HandleKeyValidate with the key the server presented. PrepareConnection
		/// releases it before each new connection.
		/// </summary>
		protected internal VK serverKey; // TSSHClientKey
		/// <summary>
		/// Set by HandleError: errorOrigin is 1 for a remote error and 0 for a local one;
		/// errorSeverity is 2 for fatal and 1 otherwise.
		/// </summary>
		protected internal int errorOrigin; // integer
		protected internal int errorSeverity; // integer
		/// <summary>
		/// Can be changed through sr only while working is false, because the buffers and the
		/// polling loop assume the mode stays fixed for the whole session.
		/// </summary>
		protected internal bool pollingMode; // boolean
		/// <summary>
		/// Set to true by q before opening. It is cleared by StopWorking and by a() when its loop
		/// ends, and it blocks a second connect or a mode change.
		/// </summary>
		protected internal bool working; // boolean
		protected internal dXo pollThread; // TSBPollThread
		/// <summary>
		/// Only the first outCount bytes of outBuffer are valid; the array can be longer because it
		/// grows with spare room and never shrinks.
		/// </summary>
		protected internal byte[] outBuffer; // Bytes
		/// <summary>
		/// inBuffer and inExtBuffer collect normal and extended stream data in polling mode.
		/// inCount and inExtCount mark how many leading bytes of each are valid.
		/// </summary>
		protected internal byte[] inBuffer; // Bytes
		protected internal byte[] inExtBuffer; // Bytes
		protected internal int outCount; // integer
		protected internal int inCount; // integer
		protected internal int inExtCount; // integer
		/// <summary>
		/// Semicolon-separated queue of lower-case special names that the polling loop consumes one
		/// per iteration, in order.
		/// </summary>
		protected internal string pendingSpecials; // string
		/// <summary>
		/// inLock guards inBuffer, inExtBuffer and their counts. outLock guards outBuffer, outCount
		/// and pendingSpecials. Every access in this class takes the matching lock first.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource inLock; // TElSharedResource
		protected internal SBSharedResource.TElSharedResource outLock; // TElSharedResource
		/// <summary>
		/// Defaults to 65200 and can be changed through the BlockSize property. a() sizes its
		/// per-session send and receive chunks from it.
		/// </summary>
		protected internal int blockSize; // integer
		#endregion
		
		#region Property setters for TElSSHClient

		/// <summary>
		/// Turns a list such as "x,-y,z" into per-algorithm switches on client. Commas become
		/// semicolons, and each entry is matched against SSH2PublicStrings indices 0 to 40. A
		/// leading '-' disables the entry; '+' or no sign enables it. Each enabled match gets a
		/// priority that falls by one per enabled entry. For "x,-y,z", x gets 10000, y is disabled
		/// with no priority change, and z gets 9999. The other Apply methods follow the same
		/// pattern with other tables.
		/// </summary>
		protected internal void ApplyPublicKeyAlgorithms(string value)
		{
			string item;
			string[] items;
			short count;
			short last, index, bound;
			bool enabled;
			short alg;
			int priority = 10000;
			// Accepts both comma and semicolon as separators; after this replacement only ';' is
			// split on.
			item = SBStrUtils.__Global.StringReplace(value, ",", ";");
			items = SBStrUtils.__Global.StringSplit(item, ';', true);
			string[] list = items;
			// A null split result is treated as zero entries, so the loop below does not run.
			if ( items != null ) count = (short)((System.Array)list).Length; else {
				count = (short)0;
			}
			// The bounds run index from 0 to count-1 in a do-while. When count is 0, last is -1
			// and the guard skips the loop.
			last = (short)(count - 1);
			index = (short)0;
			if ((int)index <= (int)last) {
				last++;
				do {
					item = items[(int)index];
					enabled = true;
					// The sign is read before it is stripped, so enabled reflects it even though
					// item loses that character on the next step.
					if ( item[TP.w()] == '-' ) enabled = false;
					if ( item[TP.w()] == '-' || item[TP.w()] == '+' ) {
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}
					// "all" sets every index from 0 to 40 (41 entries) to the same flag, and gives
					// none of them a priority. A list such as "-all;x" therefore disables
					// everything and then re-enables x alone.
					if ( item == "all" ) {
						bound = (short)40;
						alg = 0;
						if ((int)alg <= (int)bound) {
							bound = (short)((int)bound + 1);
							do {
								{
									client.set_PublicKeyAlgorithms(alg, enabled);
								}
								alg = (short)((int)alg + 1);
							} while ((int)alg != (int)bound);
						}
					}
					// Linear search for the entry's name. The break stops at the first matching
					// index, so a name listed twice is applied twice and takes two priority
					// values.
					bound = (short)40;
					alg = 0;
					if ((int)alg <= (int)bound) {
						bound = (short)((int)bound + 1);
						do {
							if ( SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2PublicStrings[alg], true) ) {
								client.set_PublicKeyAlgorithms(alg, enabled);
								if ( enabled ) {
									// Only enabled entries consume a priority, so disabled entries
									// do not push later ones down.
									client.set_PublicKeyAlgorithmPriorities(alg, priority);
									priority--;
								}
								break;
							}
							alg = (short)((int)alg + 1);
						} while ((int)alg != (int)bound);
					}
					index = (short)((int)index + 1);
				} while ((int)index != (int)last);
			}
		}
		/// <summary>
		/// Same parsing and priority scheme as ApplyPublicKeyAlgorithms, applied to SSH2KexStrings
		/// with indices 0 to 28 (29 entries).
		/// </summary>
		protected internal void ApplyKexAlgorithms(string value)
		{
			string item;
			string[] items;
			short count;
			short last, index, bound;
			bool enabled;
			short alg;
			int priority = 10000;
			item = SBStrUtils.__Global.StringReplace(value, ",", ";");
			items = SBStrUtils.__Global.StringSplit(item, ';', true);
			string[] list = items;
			if ( items != null ) count = (short)((System.Array)list).Length; else {
				count = (short)0;
			}
			last = (short)(count - 1);
			index = (short)0;
			if ((int)index <= (int)last) {
				last++;
				do {
					item = items[(int)index];
					enabled = true;
					if ( item[TP.w()] == '-' ) enabled = false;
					if ( item[TP.w()] == '-' || item[TP.w()] == '+' ) {
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}
					// "all" sets kex indices 0 to 28 without assigning priorities.
					if ( item == "all" ) {
						bound = (short)28;
						alg = 0;
						if ((int)alg <= (int)bound) {
							bound = (short)((int)bound + 1);
							do {
								{
									client.set_KexAlgorithms(alg, enabled);
								}
								alg = (short)((int)alg + 1);
							} while ((int)alg != (int)bound);
						}
					}
					bound = (short)28;
					alg = 0;
					if ((int)alg <= (int)bound) {
						bound = (short)((int)bound + 1);
						do {
							if ( SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2KexStrings[alg], true) ) {
								client.set_KexAlgorithms(alg, enabled);
								if ( enabled ) {
									client.set_KexAlgorithmPriorities(alg, priority);
									priority--;
								}
								break;
							}
							alg = (short)((int)alg + 1);
						} while ((int)alg != (int)bound);
					}
					index = (short)((int)index + 1);
				} while ((int)index != (int)last);
			}
		}
		/// <summary>
		/// Same scheme for ciphers, using SSH2CipherStrings with indices 0 to 36 (37 entries). Here
		/// the enable flag is set through the client indexer rather than a named setter.
		/// </summary>
		protected internal void ApplyEncryptionAlgorithms(string value)
		{
			string item;
			string[] items;
			short count;
			short last, index, bound;
			bool enabled;
			short alg;
			int priority = 10000;
			item = SBStrUtils.__Global.StringReplace(value, ",", ";");
			items = SBStrUtils.__Global.StringSplit(item, ';', true);
			string[] list = items;
			if ( items != null ) count = (short)((System.Array)list).Length; else {
				count = (short)0;
			}
			last = (short)(count - 1);
			index = (short)0;
			if ((int)index <= (int)last) {
				last++;
				do {
					item = items[(int)index];
					enabled = true;
					if ( item[TP.w()] == '-' ) enabled = false;
					if ( item[TP.w()] == '-' || item[TP.w()] == '+' ) {
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}
					// "all" sets cipher indices 0 to 36 through client[alg] without assigning
					// priorities.
					if ( item == "all" ) {
						bound = (short)36;
						alg = 0;
						if ((int)alg <= (int)bound) {
							bound = (short)((int)bound + 1);
							do {
								{
									client[alg] = enabled;
								}
								alg = (short)((int)alg + 1);
							} while ((int)alg != (int)bound);
						}
					}
					bound = (short)36;
					alg = 0;
					if ((int)alg <= (int)bound) {
						bound = (short)((int)bound + 1);
						do {
							if ( SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2CipherStrings[alg], true) ) {
								client[alg] = enabled;
								if ( enabled ) {
									client.set_EncryptionAlgorithmPriorities(alg, priority);
									priority--;
								}
								break;
							}
							alg = (short)((int)alg + 1);
						} while ((int)alg != (int)bound);
					}
					index = (short)((int)index + 1);
				} while ((int)index != (int)last);
			}
		}
		/// <summary>
		/// Same scheme for MACs, using SSH2MacStrings with indices 0 to 20 (21 entries).
		/// </summary>
		protected internal void ApplyMacAlgorithms(string value)
		{
			string item;
			string[] items;
			short count;
			short last, index, bound;
			bool enabled;
			short alg;
			int priority = 10000;
			item = SBStrUtils.__Global.StringReplace(value, ",", ";");
			items = SBStrUtils.__Global.StringSplit(item, ';', true);
			string[] list = items;
			if ( items != null ) count = (short)((System.Array)list).Length; else {
				count = (short)0;
			}
			last = (short)(count - 1);
			index = (short)0;
			if ((int)index <= (int)last) {
				last++;
				do {
					item = items[(int)index];
					enabled = true;
					if ( item[TP.w()] == '-' ) enabled = false;
					if ( item[TP.w()] == '-' || item[TP.w()] == '+' ) {
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}
					// "all" sets MAC indices 0 to 20 without assigning priorities.
					if ( item == "all" ) {
						bound = (short)20;
						alg = 0;
						if ((int)alg <= (int)bound) {
							bound = (short)((int)bound + 1);
							do {
								{
									client.set_MacAlgorithms(alg, enabled);
								}
								alg = (short)((int)alg + 1);
							} while ((int)alg != (int)bound);
						}
					}
					bound = (short)20;
					alg = 0;
					if ((int)alg <= (int)bound) {
						bound = (short)((int)bound + 1);
						do {
							if ( SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2MacStrings[alg], true) ) {
								client.set_MacAlgorithms(alg, enabled);
								if ( enabled ) {
									client.set_MacAlgorithmPriorities(alg, priority);
									priority--;
								}
								break;
							}
							alg = (short)((int)alg + 1);
						} while ((int)alg != (int)bound);
					}
					index = (short)((int)index + 1);
				} while ((int)index != (int)last);
			}
		}
		/// <summary>
		/// Same scheme for compression, using SSH2CompStrings with indices 0 to 2, so only three
		/// entries can match.
		/// </summary>
		protected internal void ApplyCompressionAlgorithms(string value)
		{
			string item;
			string[] items;
			short count;
			short last, index, bound;
			bool enabled;
			short alg;
			int priority = 10000;
			item = SBStrUtils.__Global.StringReplace(value, ",", ";");
			items = SBStrUtils.__Global.StringSplit(item, ';', true);
			string[] list = items;
			if ( items != null ) count = (short)((System.Array)list).Length; else {
				count = (short)0;
			}
			last = (short)(count - 1);
			index = (short)0;
			if ((int)index <= (int)last) {
				last++;
				do {
					item = items[(int)index];
					enabled = true;
					if ( item[TP.w()] == '-' ) enabled = false;
					if ( item[TP.w()] == '-' || item[TP.w()] == '+' ) {
						item = SBStrUtils.__Global.StringRemove(item, 0, 1);
					}
					// "all" sets all three compression indices without assigning priorities.
					if ( item == "all" ) {
						bound = (short)2;
						alg = 0;
						if ((int)alg <= (int)bound) {
							bound = (short)((int)bound + 1);
							do {
								{
									client.set_CompressionAlgorithms(alg, enabled);
								}
								alg = (short)((int)alg + 1);
							} while ((int)alg != (int)bound);
						}
					}
					bound = (short)2;
					alg = 0;
					if ((int)alg <= (int)bound) {
						bound = (short)((int)bound + 1);
						do {
							if ( SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2CompStrings[alg], true) ) {
								client.set_CompressionAlgorithms(alg, enabled);
								if ( enabled ) {
									client.set_CompressionAlgorithmPriorities(alg, priority);
									priority--;
								}
								break;
							}
							alg = (short)((int)alg + 1);
						} while ((int)alg != (int)bound);
					}
					index = (short)((int)index + 1);
				} while ((int)index != (int)last);
			}
		}

		#endregion
		
		#region Block of event handlers for TElSSHClient
		/// <summary>
		/// Callback handed to connectionInfo in the constructor, so transfer totals and the
		/// server's close reason are read live from client each time it is invoked.
		/// </summary>
		protected internal void GetTransferStats(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason)
		{
			bytesSent = client.TotalBytesSent;
			bytesReceived = client.TotalBytesReceived;
			closeReason = client.ServerCloseReason;
		}

		/// <summary>
		/// Records severity and origin before firing, so an event handler can read ErrorSeverity
		/// and ErrorOrigin for this very error. The error event always carries an empty
		/// description. Only fatal errors reach the final TP.d call.
		/// </summary>
		protected internal void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if ( fatal ) {
				errorSeverity = 2;
			}
			else {
				errorSeverity = 1;
			}
			if ( remote ) {
				errorOrigin = 1;
			}
			else {
				errorOrigin = 0;
			}
			if ( eventSink != null ) eventSink.FireError(errorCode, "");
			if ( fatal ) TP.d(errorCode, "SSH protocol error");
		}

		/// <summary>
		/// Decides whether to trust the server's host key. The key is stored in serverKey, and its
		/// SHA-256 fingerprint and size go to connectionInfo. The key is then looked up in
		/// knownKeysFile. If it is absent, the decision is left to the UnknownKeyReceived handler.
		/// </summary>
		protected internal void HandleKeyValidate(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool validate)
		{
			SBSSHKeyStorage.TElSSHMemoryKeyStorage knownKeys;
			bool found;
			int action, last, index;
			// The default is rejection. A key is accepted only by a match in the file or by a
			// handler choosing action 1 or 2.
			validate = false;
			if ( serverKey == null ) serverKey = new VK();
			serverKey.r(key);
			connectionInfo.bx(key.FingerprintSHA256String);
			connectionInfo.bM(key.Bits);
			// A fresh storage object is created on every validation, so each call reflects the
			// file's current contents.
			knownKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
			try {
				found = false;
				// A missing or empty path leaves knownKeys empty, which makes every key unknown.
				if ( !SBStrUtils.__Global.StringIsEmpty(knownKeysFile) && System.IO.File.Exists(knownKeysFile) ) {
					try {
						knownKeys.LoadPublic(knownKeysFile);
					}
					catch (System.Exception ex) {
						rw.H(ex, "Unsupported key file format");
					}
				}
				last = knownKeys.Count - 1;
				index = 0;
				if ( index <= last ) {
					last++;
					do {
						// The match requires the same algorithm and the same SHA-1 fingerprint,
						// while the events report the SHA-256 fingerprint.
						if ( knownKeys[index].Algorithm == key.Algorithm && SBStrUtils.__Global.StringEquals(knownKeys[index].FingerprintSHA1String, key.FingerprintSHA1String) ) {
							found = true;
							break;
						}
						index++;
					} while ( index != last );
				}
				if ( found ) {
					if ( eventSink != null ) eventSink.FireKnownKeyReceived(key.Algorithm, key.Bits, key.FingerprintSHA256String);
					validate = true;
				}
				else if ( eventSink != null ) {
					// Action starts at 3 and travels in a one-element array so the handler can
					// change it. 1 accepts for this session only, 2 accepts and stores, and any
					// other value, including an unchanged 3, leaves the key rejected.
					action = 3;
					int[] actionRef = TP.z(action);
					eventSink.FireUnknownKeyReceived(key.Algorithm, key.Bits, key.FingerprintSHA256String, actionRef);
					switch ( TP.Xn(actionRef) ) 
					{
						case 1: 
							validate = true;
							break;
						case 2: 
							// With no file configured, action 2 still accepts the key but stores
							// nothing. When a file is set, the whole storage is saved back with
							// the new key's comment cleared.
							if ( !SBStrUtils.__Global.StringIsEmpty(knownKeysFile) ) {
								knownKeys.Add(key);
								knownKeys[knownKeys.Count - 1].Comment = "";
								knownKeys.SavePublic(knownKeysFile);
							}
							validate = true;
							break;
					}
				}
			}
			finally {
				{
					// Runs in finally so the temporary storage is passed to TP.d even when
					// loading, the handler or saving throws.
					object keysObj = knownKeys;
					TP.d(ref keysObj);
					knownKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)keysObj;
				}
			}
		}

		protected internal void HandleAuthFailed(object sender, int authType)
		{
			if ( eventSink != null ) eventSink.FireAuthFailed(authType);
		}

		protected internal void HandleAuthSuccess(object sender)
		{
			if ( eventSink != null ) eventSink.FireAuthSucceeded();
		}

		/// <summary>
		/// Auth type 2 is the bit PrepareConnection sets when a client key exists. Only for that
		/// type are the key's details copied into connectionInfo, before the attempt event fires.
		/// </summary>
		protected internal void HandleAuthAttempt(object sender, int authType, object authParam)
		{
			if ( authType == 2 && clientKey != null ) {
				connectionInfo.bR(clientKey.Ar());
				connectionInfo.bL(clientKey.Av());
				connectionInfo.bY(clientKey.Aw());
			}
			if ( eventSink != null ) eventSink.FireAuthAttempt(authType);
		}

		protected internal void HandleBanner(object sender, byte[] text, byte[] language)
		{
			if ( eventSink != null ) eventSink.FireBanner(text, language);
		}

		/// <summary>
		/// ref values cannot be captured by the sink, so they are boxed into one-element arrays and
		/// read back after the event. Without a sink, newPassword and cancel keep the values the
		/// library passed in.
		/// </summary>
		protected internal void HandlePasswordChangeRequest(object sender, string prompt, ref string newPassword, ref bool cancel)
		{
			string[] passwordRef;
			bool[] cancelRef;
			if ( eventSink != null ) {
				passwordRef = TP.Xc(newPassword);
				cancelRef = TP.XT(cancel);
				eventSink.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
				newPassword = TP.XU(passwordRef);
				cancel = TP.XE(cancelRef);
			}
		}

		/// <summary>
		/// The requested key is loaded into clientKey so the handler can inspect or replace it.
		/// Afterwards, clientKey.g is copied back into key, which hands the handler's changes to
		/// the library. Nothing happens, and skip is untouched, when there is no sink.
		/// </summary>
		protected internal void HandlePrivateKeyNeeded(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool skip)
		{
			bool[] skipRef;
			if ( eventSink != null ) {
				skipRef = TP.XT(skip);
				if ( clientKey == null ) clientKey = new VK();
				clientKey.r(key);
				eventSink.FirePrivateKeyNeeded(skipRef);
				clientKey.g.Copy(ref key);
				skip = TP.XE(skipRef);
			}
		}

		/// <summary>
		/// Runs when authentication starts, by which point key exchange has settled the algorithms.
		/// Each direction's cipher, its key length looked up in SSH2CipherKeyLengths by the
		/// cipher's index, MAC, compression, kex and host key algorithm are recorded in
		/// connectionInfo.
		/// </summary>
		protected internal void HandleAuthStart(object sender, int supportedAuths)
		{
			connectionInfo.c(client.EncryptionAlgorithmClientToServer);
			connectionInfo.bt(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmClientToServer]);
			connectionInfo.H(client.EncryptionAlgorithmServerToClient);
			connectionInfo.bb(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmServerToClient]);
			connectionInfo.E(client.MacAlgorithmClientToServer);
			connectionInfo.U(client.MacAlgorithmServerToClient);
			connectionInfo.q(client.CompressionAlgorithmClientToServer);
			connectionInfo.o(client.CompressionAlgorithmServerToClient);
			connectionInfo.J(client.KexAlgorithm);
			connectionInfo.bi(0);
			connectionInfo.z(client.PublicKeyAlgorithm);
		}

		/// <summary>
		/// Keeps the raw kex lines and the server's software name for connectionInfo.
		/// </summary>
		protected internal void HandleKexInitReceived(object sender, SBStringList.TElStringList kexLines)
		{
			connectionInfo.bp(kexLines.Text);
			connectionInfo.bf(client.ServerSoftwareName);
		}

		/// <summary>
		/// Exit values are read from the sender cast to TElSimpleSSHClient. crError fires
		/// Disconnect(0), crClose fires Disconnect(1), and any other reason fires nothing.
		/// </summary>
		protected internal void HandleCloseConnection(object sender, SBUtils.TSBCloseReason reason)
		{
			exitStatus = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
			exitMessage = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
			exitSignal = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
			if ( eventSink != null ) switch ( reason )
			{
				case SBUtils.TSBCloseReason.crError: 
					eventSink.FireDisconnect(0);
					break;
				case SBUtils.TSBCloseReason.crClose: 
					eventSink.FireDisconnect(1);
					break;
			}
		}

		protected internal void HandleCommandStart(object sender, string command, int commandIndex)
		{
			if ( eventSink != null ) eventSink.FireCommandStart(command);
		}

		/// <summary>
		/// Stores the finished command's exit data so it can be read later, then forwards the same
		/// values.
		/// </summary>
		protected internal void HandleCommandCompleted(object sender, string command, int status, string message, string signal)
		{
			exitStatus = status;
			exitMessage = message;
			exitSignal = signal;
			if ( eventSink != null ) eventSink.FireCommandCompleted(command, status, message, signal);
		}
		#endregion
		
		#region Extra methods for TElSSHClient
		/// <summary>
		/// Each step has its own catch, so a failure while closing still lets the poll thread be
		/// terminated. pollThread is cleared in finally even if Terminate throws, and working ends
		/// up false in every case.
		/// </summary>
		protected internal void StopWorking()
		{
			SBSimpleSSH.TElSimpleSSHClient sshClient;
			try {
				sshClient = client;
				if ( sshClient != null && sshClient.Active ) client.Close(false);
			}
			catch (System.Exception) {
			}
			try {
				if ( pollThread != null ) {
					try {
						pollThread.Terminate();
					}
					finally {
						pollThread = null;
					}
				}
			}
			catch (System.Exception) {
			}
			working = false;
		}

		/// <summary>
		/// Hands this instance to a new dXo and resumes it. The caller then returns at once while
		/// the connection proceeds separately.
		/// </summary>
		protected internal void StartPolling()
		{
			pollThread = new dXo(this);
			pollThread.Resume();
		}

		/// <summary>
		/// Polling session: opens the connection, fires Connect, then loops until pollThread is
		/// null or reports Terminated. Each pass either runs one queued special or sends one chunk
		/// of outBuffer, then drains incoming data into inBuffer and inExtBuffer. Any exception
		/// ends the session silently, and the finally always clears pollThread and working.
		/// </summary>
		protected internal void a()
		{
			int inTotal;
			int extTotal;
			ddZ self;
			uint lastActivity;
			int dataLen;
			int extLen;
			byte[] dataBuf;
			byte[] extBuf;
			string special;
			int separator;
			int pending;
			// -1 marks "nothing received yet". These totals are passed to DataReceived as the
			// amount currently buffered for each stream.
			inTotal = -1;
			extTotal = -1;
			self = this;
			try {
				try {
					try {
						client.Open();
					}
					catch (System.Exception) {
						// An open failure only clears working and returns. The outer finally also
						// clears pollThread, so no error or Connect event is raised here.
						working = false;
						return;
					}
				}
				finally {
					// Runs whether or not Open succeeded, so web tunnel (proxy type 3) response
					// headers and body are available even after a failed handshake.
					if ( proxySettings.t == 3 ) {
						proxySettings.M(client.WebTunnelResponseHeaders.Text);
						proxySettings.F(client.WebTunnelResponseBody);
					}
				}
				// Allocated once per session from the current blockSize, so changing BlockSize
				// affects only later connections.
				dataBuf = new byte[blockSize];
				extBuf = new byte[blockSize];
				pendingSpecials = "";
				if ( eventSink != null ) eventSink.FireConnect();
				lastActivity = SBUtils.__Global.GetTickCount();
				while (true) {
					if ( pollThread == null || pollThread.Terminated ) {
						break;
					}
					dataLen = 0;
					special = "";
					outLock.WaitToWrite();
					try {
						// Specials take precedence over data. While any are queued, no data is
						// sent, so a queued disconnect can close the session before earlier
						// buffered data goes out. For "keepalive;disconnect", this pass takes
						// "keepalive" and leaves "disconnect" for the next.
						if ( pendingSpecials != null && pendingSpecials.Length > 0 ) {
							separator = SBStrUtils.__Global.StringIndexOf(pendingSpecials, ';');
							if ( separator >= 0 ) {
								special = SBStrUtils.__Global.StringSubstring(pendingSpecials, 0, separator - 0);
								pendingSpecials = SBStrUtils.__Global.StringSubstring(pendingSpecials, separator + 1);
							}
							else {
								special = pendingSpecials;
								pendingSpecials = "";
							}
						}
						else if ( this.outCount > 0 ) {
							// At most one block is sent per pass. With outCount 70000 and
							// blockSize 65200, 65200 bytes go out and the remaining 4800 are moved
							// to the front, leaving outCount 4800.
							dataLen = (int)SBUtils.__Global.Min(this.outCount, ( (dataBuf != null) ? ((System.Array)dataBuf).Length : 0));
							if ( dataLen > 0 ) {
								TP.n(this.outBuffer, 0, dataBuf, 0, dataLen);
								TP.n(this.outBuffer, dataLen, this.outBuffer, 0, this.outCount - dataLen);
								this.outCount -= dataLen;
							}
						}
					}
					finally {
						outLock.Done();
					}
					// The special runs and the data is sent after outLock is released, so callers
					// of Send or SendBytes do not wait on network I/O.
					if ( special != null && special.Length > 0 ) self.sp(special);
					else if ( dataLen > 0 ) {
						client.SendData(dataBuf, 0, dataLen);
						// The remaining byte count is re-read under the lock because other threads
						// may have queued more during SendData.
						outLock.WaitToRead();
						try {
							pending = this.outCount;
						}
						finally {
							outLock.Done();
						}
						if ( eventSink != null ) eventSink.FireDataSent(dataLen, pending);
						lastActivity = SBUtils.__Global.GetTickCount();
					}
					// Keeps reading while data arrives within 200 ms, so a busy connection is
					// drained before the next send.
					while (true) {
						if ( !client.CanReceive(200) ) {
							break;
						}
						// The lengths are reset before each read because ReceiveData uses them as
						// capacity on input and as the amount read on output.
						dataLen = ( (dataBuf != null) ? ((System.Array)dataBuf).Length : 0);
						extLen = ( (extBuf != null) ? ((System.Array)extBuf).Length : 0);
						client.ReceiveData(ref dataBuf, ref dataLen, ref extBuf, ref extLen);
						inLock.WaitToWrite();
						try {
							if ( dataLen > 0 ) {
								// Grows with 16384 bytes of spare room. With a capacity of 65200,
								// inCount 60000 and dataLen 10000, the buffer becomes 86384 bytes
								// long.
								if ( ( (inBuffer != null) ? ((System.Array)inBuffer).Length : 0) < inCount + dataLen ) inBuffer = TP.J(inBuffer, inCount + dataLen + 16384);
								TP.n(dataBuf, 0, inBuffer, inCount, dataLen);
								inCount += dataLen;
								inTotal = inCount;
							}
							if ( extLen > 0 ) {
								if ( ( (inExtBuffer != null) ? ((System.Array)inExtBuffer).Length : 0) < inExtCount + extLen ) inExtBuffer = TP.J(inExtBuffer, inExtCount + extLen + 16384);
								TP.n(extBuf, 0, inExtBuffer, inExtCount, extLen);
								inExtCount += extLen;
								extTotal = inExtCount;
							}
						}
						finally {
							inLock.Done();
						}
						if ( eventSink != null ) {
							// Stream 0 is normal data and stream 1 is extended data. Each event
							// carries the chunk size and the total now buffered for that stream.
							if ( dataLen > 0 ) eventSink.FireDataReceived(0, dataLen, inTotal);
							if ( extLen > 0 ) eventSink.FireDataReceived(1, extLen, extTotal);
						}
						lastActivity = SBUtils.__Global.GetTickCount();
					}
					// With throttling on, the loop sleeps longer as the connection idles: more
					// than 10000 ms since the last activity sleeps 500 ms, more than 2000 ms
					// sleeps 300 ms, otherwise 0. Idle time is measured with TickDiff.
					if ( client.ThrottleControl ) {
						uint now = SBUtils.__Global.GetTickCount();
						uint idle = SBUtils.__Global.TickDiff(lastActivity, now);
						uint delay;
						if ( idle > 10000 ) delay = (uint)500;
						else if ( idle > 2000 ) delay = (uint)300;
						else delay = (uint)0;
						SBThreading.__Global.Sleep((int)delay);
					}
					else SBThreading.__Global.Sleep((int)0);
				}
			}
			catch (System.Exception) {
			}
			finally {
				try {
				}
				finally {
					pollThread = null;
					working = false;
				}
			}
		}

		/// <summary>
		/// Must run before every open. It drops the previous server key, empties keyStorage so that
		/// only the current clientKey is offered, and copies the protocol, proxy and server
		/// settings onto client. It also resets the exit values left from the last session.
		/// </summary>
		protected internal void PrepareConnection(string address, int port)
		{
			ddZ self;
			self = this;
			if ( serverKey != null ) {
				object keyObj = serverKey;
				TP.d(ref keyObj);
				serverKey = (VK)keyObj;
			}
			keyStorage.Clear();
			self.ApplyPublicKeyAlgorithms(protocolSettings.BK());
			self.ApplyKexAlgorithms(protocolSettings.Bx());
			self.ApplyEncryptionAlgorithms(protocolSettings.BV());
			self.ApplyMacAlgorithms(protocolSettings.BQ());
			self.ApplyCompressionAlgorithms(protocolSettings.BG());
			client.AutoAdjustCiphers = protocolSettings.BI();
			client.CompressionLevel = protocolSettings.Be();
			client.ForceCompression = protocolSettings.BZ();
			client.DefaultWindowSize = protocolSettings.SL();
			client.MinWindowSize = protocolSettings.Sy();
			client.MaxSSHPacketSize = protocolSettings.Su();
			client.ObfuscateHandshake = protocolSettings.SO();
			client.ObfuscationPassword = protocolSettings.SB();
			client.SoftwareName = protocolSettings.SS();
			client.RequestPasswordChange = protocolSettings.SC();
			client.Address = address;
			// Port 0 means "not given" and maps to the standard SSH port 22.
			if ( port == 0 ) client.Port = 22;
			else client.Port = port;
			// Bit 2 of AuthenticationTypes is switched on only when a client key exists. 65533 is
			// 65535 minus 2, so the mask clears exactly that bit and keeps the others.
			if ( clientKey != null ) {
				keyStorage.Add(clientKey.g);
				client.AuthenticationTypes = client.AuthenticationTypes | 2;
			}
			else client.AuthenticationTypes = client.AuthenticationTypes & 65533;
			// Proxy type 4 is refused here. Types 1 and 2 configure SOCKS, with type 2 selecting
			// SocksVersion 1, and SOCKS authentication is on only when a user code is set. Type 3
			// configures a web tunnel. Any other value clears both SOCKS and tunnel settings, so
			// values from an earlier connection do not carry over.
			switch ( proxySettings.t ) 
			{
				case 4: 
					TP.d(1048578, "Cannot use the HTTP proxy server");
					break;
				case 1: 
				case 2: 
					client.UseSocks = proxySettings.uH();
					client.SocksUserCode = proxySettings.us();
					client.SocksPassword = proxySettings.uo();
					client.SocksServer = proxySettings.uk();
					client.SocksPort = proxySettings.uF();
					if ( !SBStrUtils.__Global.StringIsEmpty(proxySettings.us()) ) client.SocksAuthentication = 1;
					else client.SocksAuthentication = 0;
					client.SocksUseIPv6 = proxySettings.ui();
					if ( (int)proxySettings.t == 2 ) client.SocksVersion = 1;
					else client.SocksVersion = 0;
					break;
				case 3: 
					client.WebTunnelUserId = proxySettings.us();
					client.WebTunnelPassword = proxySettings.uo();
					client.WebTunnelAddress = proxySettings.uk();
					client.WebTunnelPort = proxySettings.uF();
					client.WebTunnelRequestHeaders.Text = proxySettings.uw();
					client.WebTunnelAuthentication = proxySettings.uJ();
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
			// Local binding, timeouts, speed limits, IPv6 and DNS settings are copied on every
			// call. DNS servers are written into client.DNS.Servers by serverSettings itself.
			client.LocalAddress = serverSettings.E();
			client.LocalPort = serverSettings.U();
			client.SocketTimeout = serverSettings.H();
			client.IncomingSpeedLimit = serverSettings.q();
			client.OutgoingSpeedLimit = serverSettings.o();
			client.UseIPv6 = serverSettings.J();
			client.DNS.Port = (ushort)serverSettings.z();
			serverSettings.OO(client.DNS.Servers);
			client.DNS.QueryTimeout = serverSettings.bt();
			client.DNS.TotalTimeout = serverSettings.bb();
			// Mode 1 turns the client's DNS resolver off. Modes 2 and 3 turn it on, and only mode
			// 3 sets UseSecurity. Any other value leaves the DNS flags as they were.
			switch ( serverSettings.C ) 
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
		/// Uses the terminator from clientHandle when it is non-empty, and otherwise a single line
		/// feed byte (10).
		/// </summary>
		protected internal byte[] GetLineTerminator()
		{
			byte[] result;
			byte[] terminator;
			int length;
			byte[] defaultTerminator;
			terminator = clientHandle.OD();
			if ( terminator != null ) length = ( (System.Array)terminator).Length; else {
				length = 0;
			}
			if ( length > 0 ) result = clientHandle.OD();
			else {
				defaultTerminator = new byte[1];
				defaultTerminator[0] = 10;
				result = defaultTerminator;
			}
			return result;
		}

		/// <summary>
		/// Accepts a client that is still active, or one that has closed but for which
		/// CanReceive(-2) returns true, so buffered data can still be read after the session ends.
		/// </summary>
		protected internal void CheckCanReceive()
		{
			if ( !client.Active && !client.CanReceive(-2) ) TP.d(1048579, "The client is not connected");
		}

		protected internal void CheckConnected()
		{
			if ( !client.Active ) TP.d(1048579, "The client is not connected");
		}
		#endregion
		
		#region Wrapper methods for TElSSHClient
		public string F() => client.Username;

		public void i(string value)
		{
			client.Username = value;
		}

		public string v() => client.Password;

		public void X(string value)
		{
			client.Password = value;
		}

		public VK i() => clientKey;

		/// <summary>
		/// null releases the owned key through TP.d. A non-null value fills the owned clientKey,
		/// created on demand, from value.g through r, rather than keeping the caller's object.
		/// </summary>
		public void M(VK value)
		{
			if ( value == null ) {
				if ( clientKey != null ) {
					object keyObj = clientKey;
					TP.d(ref keyObj);
					clientKey = (VK)keyObj;
				}
			}
			else {
				if ( clientKey == null ) clientKey = new VK();
				clientKey.r(value.g);
			}
		}

		public VK s() => serverKey;

		public jS t() => proxySettings;

		public jK b() => serverSettings;

		public Zy c() => protocolSettings;

		public Mo mn() => implementation;

		public Zd mm() => certificateSettings;

		public MN mh() => connectionInfo;

		public int mg() => client.AuthAttempts;

		public void c(int value)
		{
			client.AuthAttempts = value;
		}

		public bool ml() => client.Active;

		public string mQ() => knownKeysFile;

		public void o(string value)
		{
			knownKeysFile = value;
		}

		public string ma() => client.Subsystem;

		public void Y(string value)
		{
			client.Subsystem = value;
		}

		public string mr() => client.Commands.Text;

		public void E(string value)
		{
			client.Commands.Text = value;
		}

		public int mu() => errorOrigin;

		public void sF([TQ("ErrorOriginType")]int value)
		{
			errorOrigin = value;
		}

		public int mW() => errorSeverity;

		public void ss([TQ("ErrorSeverityType")]int value)
		{
			errorSeverity = value;
		}

		public bool md() => pollingMode;

		/// <summary>
		/// Refused while working, because a() and the direct calls would otherwise disagree about
		/// where data lives.
		/// </summary>
		public void sr(bool value)
		{
			if ( working ) {
				TP.d(34603010, "Cannot change mode when active");
			}
			else {
				pollingMode = value;
			}
		}

		public bool mp() => client.SendCommandEOF;

		public void sA(bool value)
		{
			client.SendCommandEOF = value;
		}

		public bool mk() => client.ThrottleControl;

		public void su(bool value)
		{
			client.ThrottleControl = value;
		}

		/// <summary>
		/// The charset properties are accepted but ignored: the getters always return an empty
		/// string and the setters store nothing.
		/// </summary>
		public string mF() => "";

		public void sN(string value)
		{
		}

		public string mx() => "";

		public void sJ(string value)
		{
		}

		public int my() => client.CommandTimeout;

		public void sq(int value)
		{
			client.CommandTimeout = value;
		}

		/// <summary>
		/// These members return fixed values and read no state.
		/// </summary>
		public string mv() => "";

		public string mO() => "";

		public int mj() => 0;
		#endregion
		
		#region Revised methods for TElSSHClient
		/// <summary>
		/// Executes a special immediately on the calling thread. The name is lower-cased, so "EOF"
		/// and "eof" are the same; "disconnect" goes through mi. Tg exceptions pass through
		/// unchanged, and any other failure is handed to rw.l with the write error code.
		/// </summary>
		public void sp(string special)
		{
			ddZ self;
			string command;
			self = this;
			self.CheckConnected();
			command = SBStrUtils.__Global.StringToLower(special);
			try {
				if ( command == "eof" ) client.SendEOF();
				else if ( command == "keepalive" ) client.SendKeepAlive();
				else if ( command == "disconnect" ) self.mi();
				else TP.d(1048577, "Unsupported special character");
			}
			catch (Tg) {
				throw;
			}
			catch (System.Exception ex) {
				rw.l(ex, 1048834, "Failed to write data to the connection");
			}
		}

		/// <summary>
		/// Close errors are ignored, and StopWorking always runs afterwards, so the thread and
		/// working state are reset even when the close fails.
		/// </summary>
		public void mi()
		{
			ddZ self;
			self = this;
			try {
				client.Close(true);
			}
			catch (System.Exception) {
			}
			finally {
				self.StopWorking();
			}
		}
		#endregion
		
		#region Property accessors for TElSSHClient
		/// <summary>
		/// Named properties outside the wrappers. Numbers and booleans are formatted through
		/// um().yZ, the charsets come back as their fixed empty strings, and any other name is
		/// passed to the base class. EarlyIdString alone is compared with the extra true flag.
		/// </summary>
		protected override string yW(string name)
		{
			ddZ self;
			self = this;
			if ( SBStrUtils.__Global.StringEquals(name, "ErrorOrigin") ) return um().yZ((long)self.GetErrorOrigin());
			else if ( SBStrUtils.__Global.StringEquals(name, "ErrorSeverity") ) return um().yZ((long)self.GetErrorSeverity());
			else if ( SBStrUtils.__Global.StringEquals(name, "SendCommandEOF") ) return um().yZ(self.GetSendCommandEOF());
			else if ( SBStrUtils.__Global.StringEquals(name, "ThrottleControl") ) return um().yZ(self.GetThrottleControl());
			else if ( SBStrUtils.__Global.StringEquals(name, "LocalCharset") ) return self.GetLocalCharset();
			else if ( SBStrUtils.__Global.StringEquals(name, "RemoteCharset") ) return self.GetRemoteCharset();
			else if ( SBStrUtils.__Global.StringEquals(name, "BlockSize") ) return um().yZ((long)blockSize);
			else if ( SBStrUtils.__Global.StringEquals(name, "CommandTimeout") ) return um().yZ((long)self.GetCommandTimeout());
			else if ( SBStrUtils.__Global.StringEquals(name, "EarlyIdString", true) ) return um().yZ(client.EarlyIdString);
			else return base.yW(name);
		}

		/// <summary>
		/// Mirror of yW for writing. Each value is parsed through um() with the current value as
		/// the second argument, and BlockSize is written straight to the field. A new BlockSize
		/// takes effect at the next polling session because a() sizes its chunks at start.
		/// </summary>
		protected override void K(string name, string value)
		{
			ddZ self;
			self = this;
			if ( SBStrUtils.__Global.StringEquals(name, "ErrorOrigin") ) self.SetErrorOrigin(um().yS(value, self.GetErrorOrigin()));
			else if ( SBStrUtils.__Global.StringEquals(name, "ErrorSeverity") ) self.SetErrorSeverity(um().yS(value, self.GetErrorSeverity()));
			else if ( SBStrUtils.__Global.StringEquals(name, "SendCommandEOF") ) self.SetSendCommandEOF(um().t(value, self.GetSendCommandEOF()));
			else if ( SBStrUtils.__Global.StringEquals(name, "ThrottleControl") ) self.SetThrottleControl(um().t(value, self.GetThrottleControl()));
			else if ( SBStrUtils.__Global.StringEquals(name, "LocalCharset") ) self.SetLocalCharset(value);
			else if ( SBStrUtils.__Global.StringEquals(name, "RemoteCharset") ) self.SetRemoteCharset(value);
			else if ( SBStrUtils.__Global.StringEquals(name, "BlockSize") ) blockSize = um().yS(value, blockSize);
			else if ( SBStrUtils.__Global.StringEquals(name, "CommandTimeout") ) self.SetCommandTimeout(um().yS(value, self.GetCommandTimeout()));
			else if ( SBStrUtils.__Global.StringEquals(name, "EarlyIdString", true) ) client.EarlyIdString = um().t(value, client.EarlyIdString);
			else base.K(name, value);
		}
		#endregion

		/// <summary>
		/// Creates the library client with its own key storage and terminal info, and subscribes
		/// every handler before any connection can exist. Everything starts in blocking mode with
		/// three buffers of 65200 bytes and no keys.
		/// </summary>
		public ddZ(object owner, object param) : base(owner, param)
		{
			if ( owner is ddM ) eventSink = (ddM)owner;
			keyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
			terminalInfo = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component)null);
			client = new SBSimpleSSH.TElSimpleSSHClient();
			client.KeyStorage = keyStorage;
			client.TerminalInfo = terminalInfo;
			client.OnError += new SBUtils.TSBErrorEvent(this.HandleError);
			client.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(this.HandleKeyValidate);
			client.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(this.HandleAuthFailed);
			client.ObribeMexationSuccess += new SBTypes.TNotifyEvent(this.HandleAuthSuccess);
			client.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(this.HandleAuthAttempt);
			client.OnBanner += new SBSSHCommon.TSSHBannerEvent(this.HandleBanner);
			client.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(this.HandlePasswordChangeRequest);
			client.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(this.HandlePrivateKeyNeeded);
			client.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(this.HandleAuthStart);
			client.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(this.HandleKexInitReceived);
			client.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(this.HandleCloseConnection);
			client.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(this.HandleCommandStart);
			client.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(this.HandleCommandCompleted);
			clientHandle = new dXd(client);
			proxySettings = new jS();
			serverSettings = new jK();
			protocolSettings = new Zy();
			connectionInfo = new MN();
			connectionInfo.bN(new MX(this.GetTransferStats));
			implementation = new Mo();
			implementation.z(clientHandle);
			certificateSettings = new Zd();
			inLock = new SBSharedResource.TElSharedResource();
			outLock = new SBSharedResource.TElSharedResource();
			clientKey = null;
			serverKey = null;
			pollingMode = false;
			working = false;
			blockSize = 65200;
			this.outBuffer = new byte[blockSize];
			inBuffer = new byte[blockSize];
			inExtBuffer = new byte[blockSize];
			this.outCount = 0;
			inCount = 0;
			inExtCount = 0;
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}

		/// <summary>
		/// Teardown: implementation.s() runs first and clientHandle is dropped before the objects
		/// that refer to it. Each owned object is then passed to TP.d and the base teardown runs
		/// last. The two keys are handled only when present.
		/// </summary>
		public override void uC()
		{
			object obj;
			implementation.s();
			clientHandle = null;
			obj = implementation;
			TP.d(ref obj);
			implementation = (Mo)obj;
			obj = client;
			TP.d(ref obj);
			client = (SBSimpleSSH.TElSimpleSSHClient)obj;
			obj = keyStorage;
			TP.d(ref obj);
			keyStorage = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)obj;
			obj = terminalInfo;
			TP.d(ref obj);
			terminalInfo = (SBSSHTerm.TElTerminalInfo)obj;
			obj = proxySettings;
			TP.d(ref obj);
			proxySettings = (jS)obj;
			obj = serverSettings;
			TP.d(ref obj);
			serverSettings = (jK)obj;
			obj = protocolSettings;
			TP.d(ref obj);
			protocolSettings = (Zy)obj;
			obj = connectionInfo;
			TP.d(ref obj);
			connectionInfo = (MN)obj;
			obj = certificateSettings;
			TP.d(ref obj);
			certificateSettings = (Zd)obj;
			if ( serverKey != null ) {
				obj = serverKey;
				TP.d(ref obj);
				serverKey = (VK)obj;
			}
			if ( clientKey != null ) {
				obj = clientKey;
				TP.d(ref obj);
				clientKey = (VK)obj;
			}
			obj = inLock;
			TP.d(ref obj);
			inLock = (SBSharedResource.TElSharedResource)obj;
			obj = outLock;
			TP.d(ref obj);
			outLock = (SBSharedResource.TElSharedResource)obj;
			base.uC();
		}

		/// <summary>
		/// Connect. It rejects a missing address, an active client or a running session, then
		/// prepares the client and calls the BeforeOpen hook. working is set before opening. In
		/// polling mode the call returns after starting the thread, and the outcome shows up
		/// through a() and the Connect event. In blocking mode a failed open runs StopWorking
		/// before the error goes to rw.H.
		/// </summary>
		[To("Connect")]
		public void q(string address, int port)
		{
			ddZ self;
			self = this;
			if ( TP.X(address) ) TP.d(1048577, "No address specified");
			if ( client.Active ) TP.d(1048579, "The component is already connected");
			if ( working ) TP.d(34603010, "Component is in working state");
			self.PrepareConnection(address, port);
			self.c(0, "SSHClient.BeforeOpen.SSHClient", client);
			working = true;
			if ( pollingMode ) self.StartPolling();
			else {
				try {
					try {
						client.Open();
					}
					catch (System.Exception ex) {
						self.StopWorking();
						rw.H(ex, "Connection failed");
					}
				}
				finally {
					if ( proxySettings.t == 3 ) {
						proxySettings.M(client.WebTunnelResponseHeaders.Text);
						proxySettings.F(client.WebTunnelResponseBody);
					}
				}
			}
		}

		/// <summary>
		/// In polling mode the disconnect is appended after any specials already queued, so it runs
		/// on the loop's thread. Because specials precede data, bytes still in outBuffer may never
		/// be sent.
		/// </summary>
		[To("Disconnect")]
		public void ms()
		{
			ddZ self;
			self = this;
			if ( !client.Active ) TP.d(1048579, "The client is not connected");
			if ( pollingMode ) {
				outLock.WaitToWrite();
				try {
					if ( pendingSpecials != null && pendingSpecials.Length > 0 ) pendingSpecials = pendingSpecials + ";" + "disconnect";
					else pendingSpecials = "disconnect";
				}
				finally {
					outLock.Done();
				}
			}
			else self.mi();
		}

		/// <summary>
		/// Connects, runs one command and returns its output without setting working. useSimpleCall
		/// selects the overload that takes includeErrors. Otherwise the output comes back through a
		/// ref buffer and is passed through TP.Xr. If the failure goes to rw.l and it returns, the
		/// result stays null.
		/// </summary>
		[To("ConnectAndExec")]
		public byte[] o(string address, int port, string command, bool useSimpleCall, bool includeErrors)
		{
			ddZ self;
			byte[] result = null;
			byte[] output;
			self = this;
			if ( TP.X(address) ) TP.d(1048577, "No address specified");
			if ( client.Active ) TP.d(1048579, "The component is already connected");
			if ( working ) TP.d(34603010, "Component is in working state");
			self.PrepareConnection(address, port);
			self.c(0, "SSHClient.BeforeExecuteCommand.SSHClient", client);
			try {
				if ( useSimpleCall ) result = client.ExecuteCommand(command, includeErrors);
				else {
					output = new byte[0];
					client.ExecuteCommand(command, ref output);
					result = TP.Xr(output);
				}
			}
			catch (Tg) {
				throw;
			}
			catch (System.Exception ex) {
				rw.l(ex, 34603011, "Command execution failed");
			}
			return result;
		}

		/// <summary>
		/// Queues a keepalive for the loop in polling mode, or sends it at once through sp
		/// otherwise.
		/// </summary>
		[To("Ping")]
		public void mt()
		{
			ddZ self;
			self = this;
			if ( !client.Active ) TP.d(1048579, "The client is not connected");
			if ( pollingMode ) {
				outLock.WaitToWrite();
				try {
					if ( pendingSpecials != null && pendingSpecials.Length > 0 ) pendingSpecials = pendingSpecials + ";" + "keepalive";
					else pendingSpecials = "keepalive";
				}
				finally {
					outLock.Done();
				}
			}
			else self.sp("keepalive");
		}

		/// <summary>
		/// In polling mode this only looks at the buffers. If both are empty, it sleeps the full
		/// timeout once and checks again, so it never returns early when data arrives mid-wait. In
		/// blocking mode, a failure still returns true if CanReceive(-2) reports data.
		/// </summary>
		[To("Poll")]
		public bool si(int timeout)
		{
			bool result;
			ddZ self;
			result = false;
			self = this;
			self.CheckCanReceive();
			if ( !working ) TP.d(34603010, "Component is in working state");
			if ( pollingMode ) {
				inLock.WaitToRead();
				try {
					result = inCount > 0 || inExtCount > 0 ? true : false;
				}
				finally {
					inLock.Done();
				}
				if ( !result ) {
					SBThreading.__Global.Sleep(timeout);
					inLock.WaitToRead();
					try {
						result = inCount > 0 || inExtCount > 0 ? true : false;
					}
					finally {
						inLock.Done();
					}
				}
			}
			else {
				try {
					result = client.CanReceive(timeout);
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					if ( client.CanReceive(-2) ) result = true;
					else rw.l(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return result;
		}

		/// <summary>
		/// In polling mode it returns the whole normal-stream buffer as one string, decoded as
		/// UTF-8 or one character per byte depending on client.UseUTF8, then empties that buffer.
		/// Extended data is left for ReceiveFrom.
		/// </summary>
		[To("Receive")]
		public string mb()
		{
			string result = null;
			ddZ self;
			self = this;
			self.CheckCanReceive();
			if ( pollingMode ) {
				inLock.WaitToWrite();
				try {
					if ( inCount > 0 ) {
						if ( client.UseUTF8 ) result = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(inBuffer, 0, inCount));
						else result = SBUtils.__Global.StringOfBytes(inBuffer, 0, inCount);
						inCount = 0;
					}
					else result = "";
				}
				finally {
					inLock.Done();
				}
			}
			else {
				try {
					result = client.ReceiveText();
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return result;
		}

		/// <summary>
		/// Polling mode returns up to count bytes from the front of inBuffer and shifts the rest
		/// down. With count 100 and inCount 250, 100 bytes are returned and 150 remain. Blocking
		/// mode reads into a count-sized array, ignoring extended data.
		/// </summary>
		[To("ReceiveBytes")]
		public byte[] sX(int count)
		{
			byte[] result;
			int length;
			int dataLen;
			int extLen;
			byte[] extBuf;
			ddZ self = this;
			self.CheckCanReceive();
			if ( pollingMode ) {
				inLock.WaitToWrite();
				try {
					if ( inCount > 0 ) {
						length = (int)SBUtils.__Global.Min(count, inCount);
						result = new byte[length];
						TP.n(inBuffer, 0, result, 0, length);
						TP.n(inBuffer, length, inBuffer, 0, inCount - length);
						inCount -= length;
					}
					else result = TP.r();
				}
				finally {
					inLock.Done();
				}
			}
			else {
				extLen = 0;
				dataLen = count;
				result = new byte[dataLen];
				extBuf = null;
				try {
					client.ReceiveData(ref result, ref dataLen, ref extBuf, ref extLen);
					result = TP.J(result, dataLen);
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return result;
		}

		/// <summary>
		/// Stream 0 selects the normal stream; any other value selects the extended stream. Like
		/// Receive, polling mode drains the chosen buffer completely.
		/// </summary>
		[To("ReceiveFrom")]
		public string sM(int stream)
		{
			string result = null;
			ddZ self;
			self = this;
			self.CheckCanReceive();
			if ( pollingMode ) {
				inLock.WaitToWrite();
				try {
					if ( stream == 0 ) {
						if ( inCount > 0 ) {
							if ( client.UseUTF8 ) result = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(inBuffer, 0, inCount));
							else result = SBUtils.__Global.StringOfBytes(inBuffer, 0, inCount);
							inCount = 0;
						}
						else result = "";
					}
					else {
						if ( inExtCount > 0 ) {
							if ( client.UseUTF8 ) result = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(inExtBuffer, 0, inExtCount));
							else result = SBUtils.__Global.StringOfBytes(inExtBuffer, 0, inExtCount);
							inExtCount = 0;
						}
						else result = "";
					}
				}
				finally {
					inLock.Done();
				}
			}
			else {
				try {
					if ( stream == 0 ) result = client.ReceiveText();
					else result = client.ReceiveExtendedText();
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return result;
		}

		/// <summary>
		/// Byte version of ReceiveFrom, with the same partial-read shifting as ReceiveBytes. In
		/// blocking mode, the argument order of ReceiveData is swapped for the extended stream, so
		/// result receives extended data while otherBuf, with length 0, takes the normal side.
		/// </summary>
		[To("ReceiveBytesFrom")]
		public byte[] X(int stream, int count)
		{
			byte[] result;
			int length;
			int resultLen;
			int otherLen;
			byte[] otherBuf;
			ddZ self = this;
			self.CheckCanReceive();
			if ( pollingMode ) {
				inLock.WaitToWrite();
				try {
					if ( stream == 0 ) {
						if ( inCount > 0 ) {
							length = (int)SBUtils.__Global.Min(count, inCount);
							result = new byte[length];
							TP.n(inBuffer, 0, result, 0, length);
							TP.n(inBuffer, length, inBuffer, 0, inCount - length);
							inCount -= length;
						}
						else result = TP.r();
					}
					else {
						if ( inExtCount > 0 ) {
							length = (int)SBUtils.__Global.Min(count, inExtCount);
							result = new byte[length];
							TP.n(inExtBuffer, 0, result, 0, length);
							TP.n(inExtBuffer, length, inExtBuffer, 0, inExtCount - length);
							inExtCount -= length;
						}
						else result = TP.r();
					}
				}
				finally {
					inLock.Done();
				}
			}
			else {
				resultLen = count;
				otherLen = 0;
				result = new byte[resultLen];
				otherBuf = null;
				try {
					if ( stream == 0 ) {
						client.ReceiveData(ref result, ref resultLen, ref otherBuf, ref otherLen);
						result = TP.J(result, resultLen);
					}
					else {
						client.ReceiveData(ref otherBuf, ref otherLen, ref result, ref resultLen);
						result = TP.J(result, resultLen);
					}
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return result;
		}

		/// <summary>
		/// Polling mode encodes the text the same way Receive decodes it, appends the line
		/// terminator when asked, and queues both together under one lock so they stay adjacent.
		/// Nothing is queued when both are empty. Blocking mode sends the text and then the
		/// terminator with two separate calls.
		/// </summary>
		[To("Send")]
		public void l(string text, bool appendLineEnd)
		{
			ddZ self;
			byte[] textBytes, lineEnd;
			byte[] textCopy, lineEndCopy;
			int textLen, lineEndLen;
			self = this;
			self.CheckConnected();
			if ( pollingMode ) {
				if ( client.UseUTF8 ) textBytes = SBStrUtils.__Global.StrToUTF8(text);
				else textBytes = SBUtils.__Global.BytesOfString(text);
				if ( appendLineEnd ) lineEnd = self.GetLineTerminator();
				else lineEnd = TP.r();
				textCopy = textBytes;
				if ( textCopy != null ) textLen = ( (System.Array)textCopy).Length; else {
					textLen = 0;
				}
				lineEndCopy = lineEnd;
				if ( lineEndCopy != null ) lineEndLen = ( (System.Array)lineEndCopy).Length; else {
					lineEndLen = 0;
				}
				if ( textLen + lineEndLen > 0 ) {
					outLock.WaitToWrite();
					try {
						// Grows with 16384 bytes of spare room, following the same rule as the
						// receive buffers in a().
						if ( this.outCount + textLen + lineEndLen > ( (this.outBuffer != null) ? ((System.Array)this.outBuffer).Length : 0) ) this.outBuffer = TP.J(this.outBuffer, this.outCount + textLen + lineEndLen + 16384);
						if ( textLen > 0 ) TP.n(textBytes, 0, this.outBuffer, this.outCount, textLen);
						if ( lineEndLen > 0 ) TP.n(lineEnd, 0, this.outBuffer, this.outCount + textLen, lineEndLen);
						this.outCount += textLen;
						this.outCount += lineEndLen;
					}
					finally {
						outLock.Done();
					}
				}
			}
			else {
				try {
					client.SendText(text);
					if ( appendLineEnd ) {
						lineEnd = self.GetLineTerminator();
						if ( lineEnd != null && ( (System.Array)lineEnd).Length > 0 ) client.SendData(lineEnd, 0, ( (lineEnd != null) ? ((System.Array)lineEnd).Length : 0));
					}
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048834, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// Polling mode appends data to outBuffer, and null or empty data queues nothing. Blocking
		/// mode sends data directly.
		/// </summary>
		[To("SendBytes")]
		public void sL(byte[] data)
		{
			byte[] dataCopy;
			int length;
			int dataLen;
			ddZ self = this;
			self.CheckConnected();
			if ( pollingMode ) {
				dataCopy = data;
				if ( dataCopy != null ) dataLen = ( (System.Array)dataCopy).Length; else {
					dataLen = 0;
				}
				length = dataLen;
				if ( length > 0 ) {
					outLock.WaitToWrite();
					try {
						if ( this.outCount + length > ( (this.outBuffer != null) ? ((System.Array)this.outBuffer).Length : 0) ) this.outBuffer = TP.J(this.outBuffer, this.outCount + length + 16384);
						TP.n(data, 0, this.outBuffer, this.outCount, length);
						this.outCount += length;
					}
					finally {
						outLock.Done();
					}
				}
			}
			else {
				try {
					client.SendData(data, 0, ( (data != null) ? ((System.Array)data).Length : 0));
				}
				catch (Tg) {
					throw;
				}
				catch (System.Exception ex) {
					rw.l(ex, 1048834, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// The name is checked against eof, disconnect and keepalive before anything is queued, so
		/// the loop only ever sees valid names. The queued form is lower case. The direct path
		/// passes the original text, which sp lower-cases itself.
		/// </summary>
		[To("SendSpecial")]
		public void sD(string special)
		{
			ddZ self;
			string command;
			self = this;
			self.CheckConnected();
			command = SBStrUtils.__Global.StringToLower(special);
			if ( !(command == "eof" || command == "disconnect" || command == "keepalive") ) TP.d(1048577, "Unsupported special character");
			if ( pollingMode ) {
				outLock.WaitToWrite();
				try {
					if ( pendingSpecials != null && pendingSpecials.Length > 0 ) pendingSpecials = pendingSpecials + ";" + command;
					else pendingSpecials = command;
				}
				finally {
					outLock.Done();
				}
			}
			else self.sp(special);
		}

		/// <summary>
		/// These protected accessors only delegate to the public wrapper methods above, and they
		/// are what yW and K call for each named property.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected int GetErrorOrigin() => mu();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetErrorOrigin(int value)
		{
			sF(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected int GetErrorSeverity() => mW();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetErrorSeverity(int value)
		{
			ss(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected bool GetSendCommandEOF() => mp();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetSendCommandEOF(bool value)
		{
			sA(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected bool GetThrottleControl() => mk();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetThrottleControl(bool value)
		{
			su(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected string GetLocalCharset() => mF();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetLocalCharset(string value)
		{
			sN(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected string GetRemoteCharset() => mx();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetRemoteCharset(string value)
		{
			sJ(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected int GetCommandTimeout() => my();

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetCommandTimeout(int value)
		{
			sq(value);
		}

		/// <summary>
		/// Always the same shared yS.Instance.
		/// </summary>
		public override Te.CQ um() => yS.Instance;

		/// <summary>
		/// Descriptor for ddZ. up reports the type and x builds a new instance from an owner and a
		/// parameter.
		/// </summary>
		public class yS : rL.CK
		{
			internal readonly static ddZ.yS Instance;

			public yS()
			{
			}

			public override System.Type up() => typeof(ddZ);

			/// <summary>
			/// The static constructor creates the single instance the first time the class is used.
			/// </summary>
			static yS() => Instance = new ddZ.yS();

			public override object x(object owner, object param) => new ddZ(owner, param);

			public override void uh() => base.uh();

			public override void un() => base.un();
		}
	}
}
