/*
 * Wraps an SSH client object and exposes connect, command-execution, send and receive operations,
 * run either directly on the client or, in async mode, through a background worker and in-memory
 * buffers. PrepareConnection copies algorithm lists, key, proxy, socket and DNS settings into the
 * client before each connect, and the Handle* methods relay client events to the owner component
 * and into sshInfo. In async mode the send methods append to outBuffer or pendingCommands under
 * outputLock, WorkerExecute drains those and fills stdoutBuffer and stderrBuffer under inputLock,
 * and the receive methods consume those buffers. The working flag blocks a second connect and mode
 * changes until Cleanup or the worker's exit clears it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using sbx200N;
using sbx200Y;
namespace sbx200N {
	/// <summary>
	/// SSH Client component.
	/// </summary>
	[fW("SSHClient", 1541, "")]
	public class vvA : fl
	{
		/// <summary>
		/// Set only when the constructing component is a vvD; every Fire* call checks it for null,
		/// so without an owner events are dropped and decisions fall back to defaults.
		/// </summary>
		protected internal vvD owner;
		protected internal SBSimpleSSH.TElSimpleSSHClient client;
		protected internal SBSSHTerm.TElTerminalInfo terminalInfo;
		/// <summary>
		/// Built around client in the constructor; terminalSettings and GetLineTerminator read
		/// through it, and oh nulls it before releasing the rest.
		/// </summary>
		protected internal vHc clientWrapper;
		/// <summary>
		/// Attached as the client's KeyStorage; PrepareConnection clears it and adds clientKey.H
		/// when a client key is set.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage keyStorage;
		protected internal Wm firewall;
		protected internal WE socketSettings;
		protected internal ZP sshSettings;
		protected internal AH sshInfo;
		protected internal DZ terminalSettings;
		protected internal Zc additionalSettings;
		/// <summary>
		/// The three exit fields are reset by PrepareConnection and overwritten by
		/// HandleCloseConnection and HandleCommandCompleted, so they hold the most recent report.
		/// </summary>
		protected internal int exitStatus;
		protected internal string exitMessage;
		protected internal string exitSignal;
		protected internal string trustedKeysFile;
		protected internal kE clientKey;
		protected internal kE serverKey;
		/// <summary>
		/// HandleError sets origin 0 for local and 1 for remote errors, and severity 1 for
		/// non-fatal and 2 for fatal ones.
		/// </summary>
		protected internal int errorOrigin;
		protected internal int errorSeverity;
		/// <summary>
		/// Selects between direct client calls and the worker-and-buffer path; qS refuses to change
		/// it while working is set.
		/// </summary>
		protected internal bool asyncMode;
		/// <summary>
		/// Set by Connect just before opening; cleared by Cleanup, by a failed async open, and when
		/// WorkerExecute ends.
		/// </summary>
		protected internal bool working;
		/// <summary>
		/// WorkerExecute's loop runs only while this is non-null and not Terminated, so Cleanup
		/// nulling it also ends the loop.
		/// </summary>
		protected internal vvZ worker;
		/// <summary>
		/// For each buffer the matching count is the number of valid bytes at its front; capacity
		/// may be larger than the count.
		/// </summary>
		protected internal byte[] outBuffer;
		protected internal byte[] stdoutBuffer;
		protected internal byte[] stderrBuffer;
		protected internal int outCount;
		protected internal int stdoutCount;
		protected internal int stderrCount;
		/// <summary>
		/// Semicolon-separated queue of special action names; the worker takes one name per pass
		/// and handles it before any queued data.
		/// </summary>
		protected internal string pendingCommands;
		/// <summary>
		/// inputLock guards stdoutBuffer, stderrBuffer and their counts; outputLock guards
		/// outBuffer, outCount and pendingCommands.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource inputLock;
		protected internal SBSharedResource.TElSharedResource outputLock;
		/// <summary>
		/// Initial size of the three buffers and of the worker's per-pass buffers; a later change
		/// affects only buffers created after it.
		/// </summary>
		protected internal int blockSize;

		/// <summary>
		/// Applies a comma- or semicolon-separated list to public key algorithm indices 0 to 40. An
		/// item starts enabled and is disabled when the character at Di.g() is '-'; a '-' or '+'
		/// there causes the first character to be removed. "all" toggles every index, and unknown
		/// names are skipped. Only listed names change; each enabled match gets a priority one
		/// below the previous, so earlier items rank higher. Example: "a,-b,c" gives a 10000,
		/// disables b without using a priority, and gives c 9999.
		/// </summary>
		protected internal void SetPublicKeyAlgorithms(string list)
		{
			int priority = 10000;
			string item = SBStrUtils.__Global.StringReplace(list, ",", ";");
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				item = items[i];
				bool enable = true;
				if (item[Di.g()] == '-') enable = false;
				if (item[Di.g()] == '-' || item[Di.g()] == '+') item = SBStrUtils.__Global.StringRemove(item, 0, 1);
				if (item == "all")
				{
					// "all" sets state but no priorities; afterwards the name loop below still
					// runs for it.
					for (short alg = 0; alg <= 40; alg++)
						client.set_PublicKeyAlgorithms(alg, enable);
				}
				for (short alg = 0; alg <= 40; alg++)
				{
					if (SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2PublicStrings[alg], true))
					{
						client.set_PublicKeyAlgorithms(alg, enable);
						if (enable)
						{
							client.set_PublicKeyAlgorithmPriorities(alg, priority);
							priority--;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same list scheme as SetPublicKeyAlgorithms, over key exchange indices 0 to 28.
		/// </summary>
		protected internal void SetKexAlgorithms(string list)
		{
			int priority = 10000;
			string item = SBStrUtils.__Global.StringReplace(list, ",", ";");
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				item = items[i];
				bool enable = true;
				if (item[Di.g()] == '-') enable = false;
				if (item[Di.g()] == '-' || item[Di.g()] == '+') item = SBStrUtils.__Global.StringRemove(item, 0, 1);
				if (item == "all")
				{
					for (short alg = 0; alg <= 28; alg++)
						client.set_KexAlgorithms(alg, enable);
				}
				for (short alg = 0; alg <= 28; alg++)
				{
					if (SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2KexStrings[alg], true))
					{
						client.set_KexAlgorithms(alg, enable);
						if (enable)
						{
							client.set_KexAlgorithmPriorities(alg, priority);
							priority--;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same list scheme over cipher indices 0 to 36; enabling goes through the client's indexer
		/// rather than a named setter.
		/// </summary>
		protected internal void SetEncryptionAlgorithms(string list)
		{
			int priority = 10000;
			string item = SBStrUtils.__Global.StringReplace(list, ",", ";");
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				item = items[i];
				bool enable = true;
				if (item[Di.g()] == '-') enable = false;
				if (item[Di.g()] == '-' || item[Di.g()] == '+') item = SBStrUtils.__Global.StringRemove(item, 0, 1);
				if (item == "all")
				{
					for (short alg = 0; alg <= 36; alg++)
						client[alg] = enable;
				}
				for (short alg = 0; alg <= 36; alg++)
				{
					if (SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2CipherStrings[alg], true))
					{
						client[alg] = enable;
						if (enable)
						{
							client.set_EncryptionAlgorithmPriorities(alg, priority);
							priority--;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same list scheme over MAC indices 0 to 20.
		/// </summary>
		protected internal void SetMacAlgorithms(string list)
		{
			int priority = 10000;
			string item = SBStrUtils.__Global.StringReplace(list, ",", ";");
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				item = items[i];
				bool enable = true;
				if (item[Di.g()] == '-') enable = false;
				if (item[Di.g()] == '-' || item[Di.g()] == '+') item = SBStrUtils.__Global.StringRemove(item, 0, 1);
				if (item == "all")
				{
					for (short alg = 0; alg <= 20; alg++)
						client.set_MacAlgorithms(alg, enable);
				}
				for (short alg = 0; alg <= 20; alg++)
				{
					if (SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2MacStrings[alg], true))
					{
						client.set_MacAlgorithms(alg, enable);
						if (enable)
						{
							client.set_MacAlgorithmPriorities(alg, priority);
							priority--;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same list scheme over compression indices 0 to 2.
		/// </summary>
		protected internal void SetCompressionAlgorithms(string list)
		{
			int priority = 10000;
			string item = SBStrUtils.__Global.StringReplace(list, ",", ";");
			string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
			{
				item = items[i];
				bool enable = true;
				if (item[Di.g()] == '-') enable = false;
				if (item[Di.g()] == '-' || item[Di.g()] == '+') item = SBStrUtils.__Global.StringRemove(item, 0, 1);
				if (item == "all")
				{
					for (short alg = 0; alg <= 2; alg++)
						client.set_CompressionAlgorithms(alg, enable);
				}
				for (short alg = 0; alg <= 2; alg++)
				{
					if (SBStrUtils.__Global.StringEquals(item, SBSSHConstants.__Global.SSH2CompStrings[alg], true))
					{
						client.set_CompressionAlgorithms(alg, enable);
						if (enable)
						{
							client.set_CompressionAlgorithmPriorities(alg, priority);
							priority--;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Registered on sshInfo as an Av callback in the constructor, so traffic figures are read
		/// live from the client whenever sshInfo asks.
		/// </summary>
		protected internal void GetTrafficInfo(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason)
		{
			bytesSent = client.TotalBytesSent;
			bytesReceived = client.TotalBytesReceived;
			closeReason = client.ServerCloseReason;
		}

		/// <summary>
		/// Records severity and origin before notifying the owner, so handlers reading xm() or xi()
		/// see this error's values; the owner gets an empty message and fatal errors are then
		/// passed to Di.w with the same code.
		/// </summary>
		protected internal void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal) errorSeverity = 2; else errorSeverity = 1;
			if (remote) errorOrigin = 1; else errorOrigin = 0;
			if (this.owner != null) this.owner.FireError(errorCode, "");
			if (fatal) Di.w(errorCode, "SSH protocol error");
		}

		/// <summary>
		/// Decides whether the server host key is accepted; validate starts false and only the
		/// known-key path or owner actions 1 and 2 set it true. The key details go into serverKey
		/// and sshInfo first, and the trustedKeysFile is reloaded on every call.
		/// </summary>
		protected internal void HandleKeyValidate(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool validate)
		{
			validate = false;
			if (serverKey == null) serverKey = new kE();
			serverKey.P(key);
			sshInfo.mc(key.FingerprintSHA256String);
			sshInfo.mu(key.Bits);
			SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
			try
			{
				bool known = false;
				// Loading happens only for a non-empty name that exists on disk; with no file the
				// storage stays empty, keyCount is 0 and the key counts as unknown.
				if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysFile) && System.IO.File.Exists(trustedKeysFile))
				{
					try
					{
						trustedKeys.LoadPublic(trustedKeysFile);
					}
					catch (System.Exception )
					{
						Di.w(34603009, "Failed to loaded the trusted keys");
					}
				}
				int keyCount = trustedKeys.Count;
				for (int i = 0; i < keyCount; i++)
				{
					// Matching needs both the same algorithm and an equal SHA-1 fingerprint
					// string, although events and sshInfo report the SHA-256 fingerprint.
					if (trustedKeys[i].Algorithm == key.Algorithm && SBStrUtils.__Global.StringEquals(trustedKeys[i].FingerprintSHA1String, key.FingerprintSHA1String))
					{
						known = true;
						break;
					}
				}
				if (known)
				{
					if (this.owner != null) this.owner.FireKnownKeyReceived(key.Algorithm, key.Bits, key.FingerprintSHA256String);
					validate = true;
				}
				else if (this.owner != null)
				{
					int action;
					// The default action, 1 or 3 depending on the SSH settings' mW(), is passed in
					// a one-element array so the handler can replace it.
					if (L().mW()) action = 1; else action = 3;
					int[] actionRef = Di.j(action);
					this.owner.FireUnknownKeyReceived(key.Algorithm, key.Bits, key.FingerprintSHA256String, actionRef);
					action = Di.A(actionRef);
					// Action 1 accepts for this connection only, action 2 accepts and, when
					// trustedKeysFile is set, appends the key with an empty comment and saves the
					// file; any other value, including the default 3, leaves the key rejected.
					switch (action)
					{
						case 1:
							validate = true;
							break;
						case 2:
							if (!SBStrUtils.__Global.StringIsEmpty(trustedKeysFile))
							{
								trustedKeys.Add(key);
								trustedKeys[trustedKeys.Count - 1].Comment = "";
								trustedKeys.SavePublic(trustedKeysFile);
							}
							validate = true;
							break;
					}
				}
			}
			finally
			{
				// The temporary storage goes through Di.L in finally, whichever branch ran or
				// threw.
				object storage = trustedKeys;
				Di.L(ref storage);
				trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)storage;
			}
		}

		protected internal void HandleAuthFailed(object sender, int authType)
		{
			if (this.owner != null) this.owner.FireAuthFailed(authType);
		}

		protected internal void HandleAuthSucceeded(object sender)
		{
			if (this.owner != null) this.owner.FireAuthSucceeded();
		}

		/// <summary>
		/// For authType 2, the same flag value that PrepareConnection sets for key authentication,
		/// the client key's details are copied into sshInfo before the owner hears of the attempt.
		/// </summary>
		protected internal void HandleAuthAttempt(object sender, int authType, object authParam)
		{
			if (authType == 2 && clientKey != null)
			{
				sshInfo.mG(clientKey.wr());
				sshInfo.mx(clientKey.wU());
				sshInfo.mO(clientKey.wb());
			}
			if (this.owner != null) this.owner.FireAuthAttempt(authType);
		}

		protected internal void HandleBanner(object sender, byte[] text, byte[] language)
		{
			if (this.owner != null) this.owner.FireBanner(text, language);
		}

		/// <summary>
		/// Values travel to the handler in one-element arrays and are read back, so the handler can
		/// supply a new password or cancel; without an owner both stay as the client passed them.
		/// </summary>
		protected internal void HandlePasswordChangeRequest(object sender, string prompt, ref string newPassword, ref bool cancel)
		{
			if (this.owner != null)
			{
				string[] passwordRef = Di.xf(newPassword);
				bool[] cancelRef = Di.xx(cancel);
				this.owner.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
				newPassword = Di.xR(passwordRef);
				cancel = Di.xp(cancelRef);
			}
		}

		/// <summary>
		/// Loads the requested key into clientKey, lets the handler edit it, then copies
		/// clientKey.H back into key; without an owner neither key nor skip is touched.
		/// </summary>
		protected internal void HandlePrivateKeyNeeded(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool skip)
		{
			if (this.owner != null)
			{
				bool[] skipRef = Di.xx(skip);
				if (clientKey == null)
				{
					clientKey = new kE();
				}
				clientKey.P(key);
				this.owner.FirePrivateKeyNeeded(skipRef);
				clientKey.H.Copy(ref key);
				skip = Di.xp(skipRef);
			}
		}

		/// <summary>
		/// Snapshots the negotiated algorithms into sshInfo when authentication starts; the key
		/// lengths come from SSH2CipherKeyLengths indexed by the chosen cipher for each direction.
		/// </summary>
		protected internal void HandleAuthStart(object sender, int supportedAuths)
		{
			sshInfo.F(client.EncryptionAlgorithmClientToServer);
			sshInfo.mJ(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmClientToServer]);
			sshInfo.P(client.EncryptionAlgorithmServerToClient);
			sshInfo.mS(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int)client.EncryptionAlgorithmServerToClient]);
			sshInfo.E(client.MacAlgorithmClientToServer);
			sshInfo.Z(client.MacAlgorithmServerToClient);
			sshInfo.mb(client.CompressionAlgorithmClientToServer);
			sshInfo.mm(client.CompressionAlgorithmServerToClient);
			sshInfo.mh(client.KexAlgorithm);
			sshInfo.mW(0);
			sshInfo.mR(client.PublicKeyAlgorithm);
		}

		protected internal void HandleKexInitReceived(object sender, SBStringList.TElStringList kexLines)
		{
			sshInfo.mI(kexLines.Text);
			sshInfo.mT(client.ServerSoftwareName);
		}

		/// <summary>
		/// Exit details come from the sender, not from client; crError fires FireDisconnect(0),
		/// crClose fires FireDisconnect(1), and any other reason fires nothing, though the exit
		/// fields are still updated.
		/// </summary>
		protected internal void HandleCloseConnection(object sender, SBUtils.TSBCloseReason reason)
		{
			exitStatus = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitStatus;
			exitMessage = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitMessage;
			exitSignal = (sender as SBSimpleSSH.TElSimpleSSHClient).ExitSignal;
			if (this.owner != null)
			{
				switch (reason)
				{
					case SBUtils.TSBCloseReason.crError:
						this.owner.FireDisconnect(0);
						break;
					case SBUtils.TSBCloseReason.crClose:
						this.owner.FireDisconnect(1);
						break;
				}
			}
		}

		protected internal void HandleSendCommandRequest(object sender, string command, int index)
		{
			if (this.owner != null) this.owner.FireCommandStart(command);
		}

		/// <summary>
		/// With several commands run in sequence, the exit fields end up holding the last command's
		/// result.
		/// </summary>
		protected internal void HandleCommandCompleted(object sender, string command, int status, string message, string signal)
		{
			exitStatus = status;
			exitMessage = message;
			exitSignal = signal;
			if (this.owner != null) this.owner.FireCommandCompleted(command, status, message, signal);
		}

		/// <summary>
		/// Each step has its own try so a failing Close still lets the worker stop; worker is
		/// nulled even if Terminate throws, and working is cleared last, which lets a new connect
		/// proceed.
		/// </summary>
		protected internal void Cleanup()
		{
			try
			{
				if (client.Active)
				{
					client.Close(false);
				}
			}
			catch (System.Exception )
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
			catch (System.Exception )
			{
			}
			working = false;
		}

		/// <summary>
		/// The worker is created around this component and resumed; WorkerExecute's loop keys off
		/// this worker field.
		/// </summary>
		protected internal void StartWorker()
		{
			worker = new vvZ(this);
			worker.Resume();
		}

		/// <summary>
		/// Async connection loop. After opening, each pass takes either one queued special or up to
		/// dataBuf.Length bytes of outBuffer under outputLock, acts on it outside the lock, then
		/// drains incoming data into the stdout and stderr buffers under inputLock and finally
		/// sleeps according to throttling. stdoutTotal and stderrTotal report the buffered totals
		/// passed with data events.
		/// </summary>
		protected internal void WorkerExecute()
		{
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
					catch (System.Exception )
					{
						// A failed open clears the working flag so a new connect is accepted;
						// the finally below still copies the proxy reply, and the outer finally
						// clears worker.
						working = false;
						return ;
					}
				}
				finally
				{
					// The proxy reply is copied for mode 3 whether or not the open succeeded.
					if (firewall.dd_ == 3)
					{
						firewall.q(client.WebTunnelResponseHeaders.Text);
						firewall.E(client.WebTunnelResponseBody);
					}
				}
				byte[] dataBuf = new byte[blockSize];
				byte[] extBuf = new byte[blockSize];
				// Resetting the queue discards any specials left from an earlier session before
				// events start.
				pendingCommands = "";
				if (this.owner != null) this.owner.FireConnect();
				uint lastActivity = SBUtils.__Global.GetTickCount();
				while (worker != null && !worker.Terminated)
				{
					int toSend = 0;
					string command = "";
					this.outputLock.WaitToWrite();
					try
					{
						int pendingLength = pendingCommands != null ? pendingCommands.Length : 0;
						// Specials take precedence over data. Example: "eof;disconnect" yields
						// "eof" on this pass and leaves "disconnect" for the next.
						if (pendingLength > 0)
						{
							int separator = SBStrUtils.__Global.StringIndexOf(pendingCommands, ';');
							if (separator >= 0)
							{
								command = SBStrUtils.__Global.StringSubstring(pendingCommands, 0, separator);
								pendingCommands = SBStrUtils.__Global.StringSubstring(pendingCommands, separator + 1);
							}
							else
							{
								command = pendingCommands;
								pendingCommands = "";
							}
						}
						else if (outCount > 0)
						{
							int bufLength = dataBuf != null ? dataBuf.Length : 0;
							// Example: outCount 100000 with a 65200-byte dataBuf sends 65200 now;
							// outCount drops to 34800 for the remaining bytes moved to the front.
							toSend = (int)SBUtils.__Global.Min((long)outCount, (long)bufLength);
							if (toSend > 0)
							{
								Di.N(outBuffer, 0, dataBuf, 0, toSend);
								Di.N(outBuffer, toSend, outBuffer, 0, outCount - toSend);
								outCount -= toSend;
							}
						}
					}
					finally
					{
						this.outputLock.Done();
					}
					int commandLength = command != null ? command.Length : 0;
					// Runs outside the lock; a "disconnect" here leads through xF to Cleanup,
					// which nulls worker and ends the loop.
					if (commandLength > 0) qf(command);
					else if (toSend > 0)
					{
						client.SendData(dataBuf, 0, toSend);
						// outCount is re-read under the lock because the send methods may have
						// appended while data was being sent.
						this.outputLock.WaitToRead();
						int remaining;
						try
						{
							remaining = outCount;
						}
						finally
						{
							this.outputLock.Done();
						}
						if (this.owner != null) this.owner.FireDataSent(toSend, remaining);
						lastActivity = SBUtils.__Global.GetTickCount();
					}
					// Keeps reading while data arrives within 200; dataLength and extLength are
					// reset to full buffer sizes before every call because ReceiveData updates
					// them to the amounts received.
					while (client.CanReceive(200))
					{
						int dataLength = dataBuf != null ? dataBuf.Length : 0;
						int extLength = extBuf != null ? extBuf.Length : 0;
						client.ReceiveData(ref dataBuf, ref dataLength, ref extBuf, ref extLength);
						inputLock.WaitToWrite();
						try
						{
							if (dataLength > 0)
							{
								int capacity = stdoutBuffer != null ? stdoutBuffer.Length : 0;
								// Growth adds 16384 spare bytes: 60000 buffered plus 10000 new in
								// a 65200 buffer needs 70000, so Di.M is called for 86384.
								if (capacity < stdoutCount + dataLength) stdoutBuffer = Di.M(stdoutBuffer, stdoutCount + dataLength + 16384);
								Di.N(dataBuf, 0, stdoutBuffer, stdoutCount, dataLength);
								stdoutCount += dataLength;
								stdoutTotal = stdoutCount;
							}
							if (extLength > 0)
							{
								int capacity = stderrBuffer != null ? stderrBuffer.Length : 0;
								if (capacity < this.stderrCount + extLength) stderrBuffer = Di.M(stderrBuffer, this.stderrCount + extLength + 16384);
								Di.N(extBuf, 0, stderrBuffer, this.stderrCount, extLength);
								this.stderrCount += extLength;
								stderrTotal = this.stderrCount;
							}
						}
						finally
						{
							inputLock.Done();
						}
						if (this.owner != null)
						{
							// Channel 0 reports stdout and channel 1 reports stderr, each with its
							// chunk size and the buffered total.
							if (dataLength > 0) this.owner.FireDataReceived(0, dataLength, stdoutTotal);
							if (extLength > 0) this.owner.FireDataReceived(1, extLength, stderrTotal);
						}
						lastActivity = SBUtils.__Global.GetTickCount();
					}
					if (client.ThrottleControl)
					{
						uint now = SBUtils.__Global.GetTickCount();
						uint idle = SBUtils.__Global.TickDiff(lastActivity, now);
						uint delay;
						// Back-off grows with the tick difference since the last send or receive:
						// 1500 gives no sleep, 5000 gives 300 and 12000 gives 500.
						if (idle > 10000u) delay = 500u; else if (idle > 2000u) delay = 300u; else delay = 0u;
						SBThreading.__Global.Sleep((int)delay);
					}
					else SBThreading.__Global.Sleep(0);
				}
			}
			catch (System.Exception )
			{
			}
			finally
			{
				// Runs on every exit, including exceptions from a lost connection, which the empty
				// catch above swallows.
				worker = null;
				working = false;
			}
		}

		/// <summary>
		/// Copies component settings into the client before each connect: the old serverKey is
		/// released, algorithm lists are applied, then window, packet, handshake and naming
		/// options, the address, key authentication, proxy, socket and DNS options, and finally the
		/// exit fields are reset.
		/// </summary>
		protected internal void PrepareConnection(string address, int port)
		{
			if (serverKey != null)
			{
				object key = serverKey;
				Di.L(ref key);
				serverKey = (kE)key;
			}
			this.keyStorage.Clear();
			SetPublicKeyAlgorithms(sshSettings.mI());
			SetKexAlgorithms(sshSettings.md());
			SetEncryptionAlgorithms(sshSettings.ml());
			SetMacAlgorithms(sshSettings.mK());
			SetCompressionAlgorithms(sshSettings.mA());
			client.AutoAdjustCiphers = sshSettings.mY();
			client.CompressionLevel = sshSettings.mq();
			client.ForceCompression = sshSettings.mF();
			client.DefaultWindowSize = sshSettings.mv();
			client.MinWindowSize = sshSettings.mP();
			client.MaxSSHPacketSize = sshSettings.mE();
			client.ObfuscateHandshake = sshSettings.mn();
			client.ObfuscationPassword = sshSettings.mZ();
			client.SoftwareName = sshSettings.hb();
			client.RequestPasswordChange = sshSettings.hm();
			client.Address = address;
			// Port 0 selects 22.
			if (port == 0) client.Port = 22; else client.Port = port;
			// With a client key the flag value 2 is added to the authentication types; without one
			// the mask 65533 clears that flag.
			if (clientKey != null)
			{
				this.keyStorage.Add(clientKey.H);
				client.AuthenticationTypes = client.AuthenticationTypes | 2;
			}
			else client.AuthenticationTypes = client.AuthenticationTypes & 65533;
			// Mode 4 goes to Di.w with the HTTP proxy message; modes 1 and 2 set SOCKS options,
			// with 2 choosing SocksVersion 1; mode 3 sets web tunnel options; any other mode
			// clears both SOCKS and tunnel settings.
			switch (firewall.dd_)
			{
				case 4:
					Di.w(1048578, "Cannot use the HTTP proxy server");
					break;
				case 1:
				case 2:
					client.UseSocks = firewall.kf();
					client.SocksUserCode = firewall.kn();
					client.SocksPassword = firewall.kk();
					client.SocksServer = firewall.kR();
					client.SocksPort = firewall.kt();
					// SOCKS authentication is turned on only when a user code is present.
					if (!SBStrUtils.__Global.StringIsEmpty(firewall.kn())) client.SocksAuthentication = 1; else client.SocksAuthentication = 0;
					client.SocksUseIPv6 = firewall.kP();
					if (firewall.dd_ == 2) client.SocksVersion = 1; else client.SocksVersion = 0;
					break;
				case 3:
					client.WebTunnelUserId = firewall.kn();
					client.WebTunnelPassword = firewall.kk();
					client.WebTunnelAddress = firewall.kR();
					client.WebTunnelPort = firewall.kt();
					client.WebTunnelRequestHeaders.Text = firewall.ky();
					client.WebTunnelAuthentication = firewall.kU();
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
			client.LocalAddress = socketSettings.E();
			client.LocalPort = socketSettings.w();
			client.SocketTimeout = socketSettings.y();
			client.IncomingSpeedLimit = socketSettings.D();
			client.OutgoingSpeedLimit = socketSettings.Jc();
			client.UseIPv6 = socketSettings.JJ();
			client.DNS.Port = (ushort)socketSettings.JX();
			socketSettings.YA(client.DNS.Servers);
			client.DNS.QueryTimeout = socketSettings.JO();
			client.DNS.TotalTimeout = socketSettings.Jt();
			// Mode 1 turns the DNS resolver off, mode 2 turns it on without security and mode 3
			// with security, each with its own AllowStatuses; other modes leave DNS.Enabled
			// unchanged.
			switch (socketSettings.s)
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
		/// Uses the wrapper's terminator when it is non-empty, otherwise a single byte 10 (line
		/// feed).
		/// </summary>
		protected internal byte[] GetLineTerminator()
		{
			byte[] terminator = clientWrapper.pe();
			int length = terminator != null ? terminator.Length : 0;
			byte[] result;
			if (length > 0) result = clientWrapper.pe();
			else
			{
				result = new byte[1];
				result[0] = 10;
			}
			return result;
		}

		protected internal void CheckCanReceive()
		{
			// Reading is still allowed after the client is inactive as long as CanReceive(-2)
			// reports true.
			if (!client.Active && !client.CanReceive(-2)) Di.w(1048579, "The client is not connected");
		}

		protected internal void CheckConnected()
		{
			if (!client.Active) Di.w(1048579, "The client is not connected");
		}

		public string b()
		{
			return client.Username;
		}

		public void H(string value)
		{
			client.Username = value;
		}

		public string w()
		{
			return client.Password;
		}

		public void O(string value)
		{
			client.Password = value;
		}

		public kE O()
		{
			return clientKey;
		}

		/// <summary>
		/// Null releases any stored key through Di.L; otherwise value.H is loaded into a kE owned
		/// by this component rather than storing value itself.
		/// </summary>
		public void x(kE value)
		{
			if (value == null)
			{
				if (clientKey != null)
				{
					object key = clientKey;
					Di.L(ref key);
					clientKey = (kE)key;
				}
			}
			else
			{
				if (clientKey == null)
				{
					clientKey = new kE();
				}
				clientKey.P(value.H);
			}
		}

		public kE y()
		{
			return serverKey;
		}

		public Wm F()
		{
			return firewall;
		}

		public WE r()
		{
			return socketSettings;
		}

		public ZP L()
		{
			return sshSettings;
		}

		public DZ xS()
		{
			return terminalSettings;
		}

		public Zc xx()
		{
			return additionalSettings;
		}

		public AH xJ()
		{
			return sshInfo;
		}

		public int xp()
		{
			return client.AuthAttempts;
		}

		public void j(int value)
		{
			client.AuthAttempts = value;
		}

		public bool xH()
		{
			return client.Active;
		}

		public string xd()
		{
			return trustedKeysFile;
		}

		public void Z(string value)
		{
			trustedKeysFile = value;
		}

		public string xU()
		{
			return client.Subsystem;
		}

		public void qp(string value)
		{
			client.Subsystem = value;
		}

		public string xQ()
		{
			return client.Commands.Text;
		}

		public void qq(string value)
		{
			client.Commands.Text = value;
		}

		public int xm()
		{
			return errorOrigin;
		}

		public void qD([DX("ErrorOriginType")] int value)
		{
			errorOrigin = value;
		}

		public int xi()
		{
			return errorSeverity;
		}

		public void qA([DX("ErrorSeverityType")] int value)
		{
			errorSeverity = value;
		}

		public bool xa()
		{
			return asyncMode;
		}

		public void qS(bool value)
		{
			// Mode can only change while no connection is being worked, since the worker and the
			// buffers depend on it.
			if (working) Di.w(34603010, "Cannot change mode when active"); else asyncMode = value;
		}

		public bool xg()
		{
			return client.SendCommandEOF;
		}

		public void qG(bool value)
		{
			client.SendCommandEOF = value;
		}

		public bool xe()
		{
			return client.ThrottleControl;
		}

		public void qn(bool value)
		{
			client.ThrottleControl = value;
		}

		public string xK()
		{
			return "";
		}

		public void qR(string value)
		{
		}

		public string xb()
		{
			return "";
		}

		public void qm(string value)
		{
		}

		public int xw()
		{
			return client.CommandTimeout;
		}

		public void qB(int value)
		{
			client.CommandTimeout = value;
		}

		public string xO()
		{
			return "";
		}

		public string xv()
		{
			return "";
		}

		public int xy()
		{
			return 0;
		}

		/// <summary>
		/// Carries out a special action at once; the name is lowercased, so "EOF" works. DT
		/// exceptions pass through unchanged and other exceptions are wrapped by fQ.A with the
		/// write-failure code.
		/// </summary>
		public void qf(string special)
		{
			CheckConnected();
			string name = SBStrUtils.__Global.StringToLower(special);
			try
			{
				if (name == "eof") client.SendEOF();
				else if (name == "keepalive") client.SendKeepAlive();
				else if (name == "disconnect") xF();
				else Di.w(1048577, "Unsupported special character");
			}
			catch (DT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				fQ.A(ex, 1048834, "Failed to write data to the connection");
			}
		}

		/// <summary>
		/// Close errors are swallowed, and Cleanup runs in finally whether or not Close succeeds.
		/// </summary>
		public void xF()
		{
			try
			{
				try
				{
					client.Close(true);
				}
				catch (System.Exception )
				{
				}
			}
			finally
			{
				Cleanup();
			}
		}

		/// <summary>
		/// Reads a named setting; numbers and booleans are formatted through oB().oi, EarlyIdString
		/// uses the three-argument compare, and unmatched names go to the base class.
		/// </summary>
		protected override string td(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ErrorOrigin")) return oB().oi((long)GetErrorOrigin());
				else if (SBStrUtils.__Global.StringEquals(name, "ErrorSeverity")) return oB().oi((long)GetErrorSeverity());
				else if (SBStrUtils.__Global.StringEquals(name, "SendCommandEOF")) return oB().oi(GetSendCommandEOF());
				else if (SBStrUtils.__Global.StringEquals(name, "ThrottleControl")) return oB().oi(GetThrottleControl());
				else if (SBStrUtils.__Global.StringEquals(name, "LocalCharset")) return GetLocalCharset();
				else if (SBStrUtils.__Global.StringEquals(name, "RemoteCharset")) return GetRemoteCharset();
				else if (SBStrUtils.__Global.StringEquals(name, "BlockSize")) return oB().oi((long)blockSize);
				else if (SBStrUtils.__Global.StringEquals(name, "CommandTimeout")) return oB().oi((long)GetCommandTimeout());
				else if (SBStrUtils.__Global.StringEquals(name, "EarlyIdString", true)) return oB().oi(client.EarlyIdString);
				else return base.td(name);
		}

		/// <summary>
		/// Writes a named setting, parsing with the current value as the fallback passed to tY or
		/// b; unmatched names go to the base class.
		/// </summary>
		protected override void s(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ErrorOrigin")) SetErrorOrigin(oB().tY(value, GetErrorOrigin()));
				else if (SBStrUtils.__Global.StringEquals(name, "ErrorSeverity")) SetErrorSeverity(oB().tY(value, GetErrorSeverity()));
				else if (SBStrUtils.__Global.StringEquals(name, "SendCommandEOF")) SetSendCommandEOF(oB().b(value, GetSendCommandEOF()));
				else if (SBStrUtils.__Global.StringEquals(name, "ThrottleControl")) SetThrottleControl(oB().b(value, GetThrottleControl()));
				else if (SBStrUtils.__Global.StringEquals(name, "LocalCharset")) SetLocalCharset(value);
				else if (SBStrUtils.__Global.StringEquals(name, "RemoteCharset")) SetRemoteCharset(value);
				else if (SBStrUtils.__Global.StringEquals(name, "BlockSize")) blockSize = oB().tY(value, blockSize);
				else if (SBStrUtils.__Global.StringEquals(name, "CommandTimeout")) SetCommandTimeout(oB().tY(value, GetCommandTimeout()));
				else if (SBStrUtils.__Global.StringEquals(name, "EarlyIdString", true)) client.EarlyIdString = oB().b(value, client.EarlyIdString);
				else base.s(name, value);
		}

		/// <summary>
		/// Creates the client with its key storage and terminal info, subscribes every Handle*
		/// method to client events, then builds the settings objects and locks and allocates the
		/// three buffers at blockSize.
		/// </summary>
		public vvA(object component, object arguments) : base(component, arguments)
		{
			if (component is vvD) this.owner = (vvD)component;
			this.keyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((System.ComponentModel.Component)null);
			terminalInfo = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component)null);
			client = new SBSimpleSSH.TElSimpleSSHClient();
			client.KeyStorage = this.keyStorage;
			client.TerminalInfo = terminalInfo;
			client.OnError += new SBUtils.TSBErrorEvent(HandleError);
			client.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(HandleKeyValidate);
			client.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(this.HandleAuthFailed);
			client.ObribeMexationSuccess += new SBTypes.TNotifyEvent(HandleAuthSucceeded);
			client.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(HandleAuthAttempt);
			client.OnBanner += new SBSSHCommon.TSSHBannerEvent(this.HandleBanner);
			client.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(HandlePasswordChangeRequest);
			client.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(this.HandlePrivateKeyNeeded);
			client.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(this.HandleAuthStart);
			client.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(this.HandleKexInitReceived);
			client.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleCloseConnection);
			client.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(HandleSendCommandRequest);
			client.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(HandleCommandCompleted);
			clientWrapper = new vHc(client);
			firewall = new Wm();
			socketSettings = new WE();
			sshSettings = new ZP();
			sshInfo = new AH();
			sshInfo.md(new Av(this.GetTrafficInfo));
			terminalSettings = new DZ();
			terminalSettings.oX(clientWrapper);
			additionalSettings = new Zc();
			inputLock = new SBSharedResource.TElSharedResource();
			this.outputLock = new SBSharedResource.TElSharedResource();
			clientKey = null;
			serverKey = null;
			asyncMode = false;
			working = false;
			blockSize = 65200;
			outBuffer = new byte[blockSize];
			stdoutBuffer = new byte[blockSize];
			stderrBuffer = new byte[blockSize];
			outCount = 0;
			stdoutCount = 0;
			this.stderrCount = 0;
			exitStatus = 0;
			exitMessage = "";
			exitSignal = "";
		}

		/// <summary>
		/// Releases resources: terminalSettings.AX runs first and the wrapper is dropped, then each
		/// object is passed through Di.L and the result is stored back, keys only when present, and
		/// base.oh runs last.
		/// </summary>
		public override void oh()
		{
			terminalSettings.AX();
			clientWrapper = null;
			object item = terminalSettings;
			Di.L(ref item);
			terminalSettings = (DZ)item;
			item = client;
			Di.L(ref item);
			client = (SBSimpleSSH.TElSimpleSSHClient)item;
			item = this.keyStorage;
			Di.L(ref item);
			this.keyStorage = (SBSSHKeyStorage.TElSSHMemoryKeyStorage)item;
			item = terminalInfo;
			Di.L(ref item);
			terminalInfo = (SBSSHTerm.TElTerminalInfo)item;
			item = firewall;
			Di.L(ref item);
			firewall = (Wm)item;
			item = socketSettings;
			Di.L(ref item);
			socketSettings = (WE)item;
			item = sshSettings;
			Di.L(ref item);
			sshSettings = (ZP)item;
			item = sshInfo;
			Di.L(ref item);
			sshInfo = (AH)item;
			item = additionalSettings;
			Di.L(ref item);
			additionalSettings = (Zc)item;
			if (serverKey != null) {
				item = serverKey;
				Di.L(ref item);
				serverKey = (kE)item;
			}
			if (clientKey != null) {
				item = clientKey;
				Di.L(ref item);
				clientKey = (kE)item;
			}
			item = inputLock;
			Di.L(ref item);
			inputLock = (SBSharedResource.TElSharedResource)item;
			item = this.outputLock;
			Di.L(ref item);
			this.outputLock = (SBSharedResource.TElSharedResource)item;
			base.oh();
		}

		/// <summary>
		/// Connect. Rejects an empty address, an active client or a working component, prepares the
		/// client, calls the BeforeOpen hook and sets working. Async mode returns at once after
		/// starting the worker; sync mode opens in place, and on failure runs Cleanup before fQ.S
		/// reports it, with the proxy reply copied in either case.
		/// </summary>
		[fZ("Connect")]
		public void P(string address, int port)
		{
			if (Di.N(address)) Di.w(1048577, "No address specified");
			if (client.Active) Di.w(1048579, "The component is already connected");
			if (working) Di.w(34603010, "Component is in working state");
			PrepareConnection(address, port);
			O(0, "SSHClient.BeforeOpen.SSHClient", client);
			working = true;
			if (asyncMode) StartWorker();
				else
			{
				try
				{
					client.Open();
				}
				catch (System.Exception ex)
				{
					Cleanup();
					fQ.S(ex, "Connection failed");
				}
				finally
				{
					if (firewall.dd_ == 3)
					{
						firewall.q(client.WebTunnelResponseHeaders.Text);
						firewall.E(client.WebTunnelResponseBody);
					}
				}
			}
		}

		/// <summary>
		/// In async mode "disconnect" is queued behind earlier specials for the worker to carry
		/// out; in sync mode xF runs directly.
		/// </summary>
		[fZ("Disconnect")]
		public void xC()
		{
			if (!client.Active) Di.w(1048579, "The client is not connected");
			if (asyncMode)
			{
				this.outputLock.WaitToWrite();
				try
				{
					int pendingLength = pendingCommands != null ? pendingCommands.Length : 0;
					if (pendingLength > 0) pendingCommands = pendingCommands + ";" + "disconnect";
						else pendingCommands = "disconnect";
				}
				finally
				{
					this.outputLock.Done();
				}
			}
			else xF();
		}

		/// <summary>
		/// Runs one command on a fresh connection without setting working or starting a worker.
		/// includeStdOut is consulted only when includeStdErr is true; otherwise the stdout bytes
		/// from the ref overload go through Di.xE.
		/// </summary>
		[fZ("ConnectAndExec")]
		public byte[] c(string address, int port, string command, bool includeStdErr, bool includeStdOut)
		{
			if (Di.N(address)) Di.w(1048577, "No address specified");
			if (client.Active) Di.w(1048579, "The component is already connected");
			if (working) Di.w(34603010, "Component is in working state");
			PrepareConnection(address, port);
			O(0, "SSHClient.BeforeExecuteCommand.SSHClient", client);
			byte[] result = null;
			try
			{
				if (includeStdErr) result = client.ExecuteCommand(command, includeStdOut); else {
					byte[] output = new byte[0];
					client.ExecuteCommand(command, ref output);
					result = Di.xE(output);
				}
			}
			catch (DT)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				fQ.A(ex, 34603011, "Command execution failed");
			}
			return result;
		}

		/// <summary>
		/// Queues "keepalive" in async mode, or sends it at once through qf.
		/// </summary>
		[fZ("Ping")]
		public void xr()
		{
			if (!client.Active) Di.w(1048579, "The client is not connected");
			if (asyncMode)
			{
				this.outputLock.WaitToWrite();
				try
				{
					int pendingLength = pendingCommands != null ? pendingCommands.Length : 0;
					if (pendingLength > 0) pendingCommands = pendingCommands + ";" + "keepalive";
						else pendingCommands = "keepalive";
				}
				finally
				{
					this.outputLock.Done();
				}
			}
			else qf("keepalive");
		}

		/// <summary>
		/// Requires working. Async mode checks the buffers, sleeps the full timeout once if they
		/// are empty and checks again, with no early wake. Sync mode uses CanReceive(timeout), and
		/// after an exception still reports true when CanReceive(-2) shows data.
		/// </summary>
		[fZ("Poll")]
		public bool qv(int timeout)
		{
			bool available = false;
			CheckCanReceive();
			if (!working) Di.w(34603010, "Component is in working state");
			if (asyncMode)
			{
				inputLock.WaitToRead();
				try
				{
					available = stdoutCount > 0 || this.stderrCount > 0;
				}
				finally
				{
					inputLock.Done();
				}
				if (!available)
				{
					SBThreading.__Global.Sleep(timeout);
					inputLock.WaitToRead();
					try
					{
						available = stdoutCount > 0 || this.stderrCount > 0;
					}
					finally
					{
						inputLock.Done();
					}
				}
			}
			else
			{
				try
				{
					available = client.CanReceive(timeout);
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					if (client.CanReceive(-2)) available = true;
						else fQ.A(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return available;
		}

		/// <summary>
		/// Async mode returns all buffered stdout as text and empties it, decoding as UTF-8 or
		/// byte-to-char by client.UseUTF8; stderr is left alone. WaitToWrite is used because the
		/// count changes.
		/// </summary>
		[fZ("Receive")]
		public string xt()
		{
			CheckCanReceive();
			string text = null;
			if (asyncMode)
			{
				inputLock.WaitToWrite();
				try
				{
					if (stdoutCount > 0)
					{
						if (client.UseUTF8) text = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(stdoutBuffer, 0, stdoutCount)); else text = SBUtils.__Global.StringOfBytes(stdoutBuffer, 0, stdoutCount);
						stdoutCount = 0;
					}
					else text = "";
				}
				finally
				{
					inputLock.Done();
				}
			}
			else
			{
				try
				{
					text = client.ReceiveText();
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return text;
		}

		/// <summary>
		/// Async example: 5000 bytes buffered and maxLength 2048 returns 2048 bytes and leaves 2952
		/// at the front. Sync mode reads into a maxLength buffer and trims it with Di.M to the
		/// length ReceiveData reports.
		/// </summary>
		[fZ("ReceiveBytes")]
		public byte[] qE(int maxLength)
		{
			CheckCanReceive();
			int length;
			byte[] data;
			if (asyncMode)
			{
				inputLock.WaitToWrite();
				try
				{
					if (stdoutCount > 0)
					{
						length = (int)SBUtils.__Global.Min((long)maxLength, (long)stdoutCount);
						data = new byte[length];
						Di.N(stdoutBuffer, 0, data, 0, length);
						Di.N(stdoutBuffer, length, stdoutBuffer, 0, stdoutCount - length);
						stdoutCount -= length;
					}
					else data = Di.w();
				}
				finally
				{
					inputLock.Done();
				}
			}
			else
			{
				int extLength = 0;
				length = maxLength;
				data = new byte[length];
				byte[] extData = null;
				try
				{
					client.ReceiveData(ref data, ref length, ref extData, ref extLength);
					data = Di.M(data, length);
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return data;
		}

		/// <summary>
		/// Channel 0 reads stdout and any other value reads stderr, each emptied completely in
		/// async mode.
		/// </summary>
		[fZ("ReceiveFrom")]
		public string qi(int channel)
		{
			CheckCanReceive();
			string text = null;
			if (asyncMode)
			{
				inputLock.WaitToWrite();
				try
				{
					if (channel == 0)
					{
						if (stdoutCount > 0)
						{
							if (client.UseUTF8) text = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(stdoutBuffer, 0, stdoutCount)); else text = SBUtils.__Global.StringOfBytes(stdoutBuffer, 0, stdoutCount);
							stdoutCount = 0;
						}
						else text = "";
					}
					else if (this.stderrCount > 0)
					{
						if (client.UseUTF8) text = SBStrUtils.__Global.UTF8ToStr(SBUtils.__Global.CloneArray(stderrBuffer, 0, this.stderrCount)); else text = SBUtils.__Global.StringOfBytes(stderrBuffer, 0, this.stderrCount);
						this.stderrCount = 0;
					}
					else text = "";
				}
				finally
				{
					inputLock.Done();
				}
			}
			else
			{
				try
				{
					if (channel == 0) text = client.ReceiveText(); else text = client.ReceiveExtendedText();
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return text;
		}

		/// <summary>
		/// Like ReceiveBytes per channel; in sync mode the argument pairs are swapped so that the
		/// requested channel's bytes land in data.
		/// </summary>
		[fZ("ReceiveBytesFrom")]
		public byte[] g(int channel, int maxLength)
		{
			CheckCanReceive();
			int length;
			byte[] data;
			if (asyncMode)
			{
				inputLock.WaitToWrite();
				try
				{
					if (channel == 0)
					{
						if (stdoutCount > 0)
						{
							length = (int)SBUtils.__Global.Min((long)maxLength, (long)stdoutCount);
							data = new byte[length];
							Di.N(stdoutBuffer, 0, data, 0, length);
							Di.N(stdoutBuffer, length, stdoutBuffer, 0, stdoutCount - length);
							stdoutCount -= length;
						}
						else data = Di.w();
					}
					else if (this.stderrCount > 0)
					{
						length = (int)SBUtils.__Global.Min((long)maxLength, (long)this.stderrCount);
						data = new byte[length];
						Di.N(stderrBuffer, 0, data, 0, length);
						Di.N(stderrBuffer, length, stderrBuffer, 0, this.stderrCount - length);
						this.stderrCount -= length;
					}
					else data = Di.w();
				}
				finally
				{
					inputLock.Done();
				}
			}
			else
			{
				length = maxLength;
				int otherLength = 0;
				data = new byte[length];
				byte[] otherData = null;
				try
				{
					if (channel == 0)
					{
						client.ReceiveData(ref data, ref length, ref otherData, ref otherLength);
						data = Di.M(data, length);
					}
					else
					{
						client.ReceiveData(ref otherData, ref otherLength, ref data, ref length);
						data = Di.M(data, length);
					}
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048833, "Failed to read data from the connection");
				}
			}
			return data;
		}

		/// <summary>
		/// Async mode encodes the text, adds the terminator if asked and appends both to outBuffer.
		/// Example: 65000 queued, 300 text bytes and a 1-byte terminator need 65301, over 65200, so
		/// Di.M is called for 81685. Sync mode sends the text, then the terminator.
		/// </summary>
		[fZ("Send")]
		public void K(string text, bool appendLineEnd)
		{
			CheckConnected();
			byte[] textBytes;
			byte[] lineEnd;
			if (asyncMode)
			{
				if (client.UseUTF8) textBytes = SBStrUtils.__Global.StrToUTF8(text); else textBytes = SBUtils.__Global.BytesOfString(text);
				if (appendLineEnd) lineEnd = GetLineTerminator(); else lineEnd = Di.w();
				int textLength = textBytes != null ? textBytes.Length : 0;
				int lineEndLength = lineEnd != null ? lineEnd.Length : 0;
				if (textLength + lineEndLength > 0)
				{
					this.outputLock.WaitToWrite();
					try
					{
						int required = outCount + textLength + lineEndLength;
						int capacity = outBuffer != null ? outBuffer.Length : 0;
						if (required > capacity) outBuffer = Di.M(outBuffer, outCount + textLength + lineEndLength + 16384);
						if (textLength > 0) Di.N(textBytes, 0, outBuffer, outCount, textLength);
						if (lineEndLength > 0) Di.N(lineEnd, 0, outBuffer, outCount + textLength, lineEndLength);
						outCount += textLength;
						outCount += lineEndLength;
					}
					finally
					{
						this.outputLock.Done();
					}
				}
			}
			else
			{
				try
				{
					client.SendText(text);
					if (appendLineEnd)
					{
						lineEnd = GetLineTerminator();
						int lineEndLength = lineEnd != null ? lineEnd.Length : 0;
						if (lineEndLength > 0)
						{
							client.SendData(lineEnd, 0, lineEndLength);
						}
					}
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048834, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// Async mode appends to outBuffer with 16384 spare bytes on growth and ignores null or
		/// empty input; sync mode sends length 0 for null.
		/// </summary>
		[fZ("SendBytes")]
		public void qt(byte[] data)
		{
			CheckConnected();
			int length = data != null ? data.Length : 0;
			if (asyncMode)
			{
				if (length > 0)
				{
					this.outputLock.WaitToWrite();
					try
					{
						int required = outCount + length;
						int capacity = outBuffer != null ? outBuffer.Length : 0;
						if (required > capacity) outBuffer = Di.M(outBuffer, outCount + length + 16384);
						Di.N(data, 0, outBuffer, outCount, length);
						outCount += length;
					}
					finally
					{
						this.outputLock.Done();
					}
				}
			}
			else
			{
				try
				{
					client.SendData(data, 0, length);
				}
				catch (DT)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					fQ.A(ex, 1048834, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// The name is checked before either path, so the async queue only receives names the
		/// worker's qf accepts; the lowercased name is queued, while sync mode passes the original
		/// to qf.
		/// </summary>
		[fZ("SendSpecial")]
		public void qW(string special)
		{
			CheckConnected();
			string name = SBStrUtils.__Global.StringToLower(special);
			if (!(name == "eof" || name == "disconnect" || name == "keepalive")) Di.w(1048577, "Unsupported special character");
			if (asyncMode)
			{
				this.outputLock.WaitToWrite();
				try
				{
					int pendingLength = pendingCommands != null ? pendingCommands.Length : 0;
					if (pendingLength > 0) pendingCommands = pendingCommands + ";" + name;
						else pendingCommands = name;
				}
				finally
				{
					this.outputLock.Done();
				}
			}
			else qf(special);
		}

		/// <summary>
		/// These protected Get/Set pairs forward to the public accessors so td and s can read and
		/// write settings by name.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		protected int GetErrorOrigin()
		{
			return xm();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetErrorOrigin(int value)
		{
			qD(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected int GetErrorSeverity()
		{
			return xi();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetErrorSeverity(int value)
		{
			qA(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected bool GetSendCommandEOF()
		{
			return xg();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetSendCommandEOF(bool value)
		{
			qG(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected bool GetThrottleControl()
		{
			return xe();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetThrottleControl(bool value)
		{
			qn(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected string GetLocalCharset()
		{
			return xK();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetLocalCharset(string value)
		{
			qR(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected string GetRemoteCharset()
		{
			return xb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetRemoteCharset(string value)
		{
			qm(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected int GetCommandTimeout()
		{
			return xw();
		}

		[System.Runtime.CompilerServices.SpecialName]
		protected void SetCommandTimeout(int value)
		{
			qB(value);
		}

		/// <summary>
		/// td and s format and parse values through this shared instance.
		/// </summary>
		public override Dr.Az oB() => im.Instance;
		/// <summary>
		/// Factory that reports vvA as its type and creates new vvA instances from C; the single
		/// Instance is built in the static constructor.
		/// </summary>
		public class im : fl.Ay
		{
			internal static readonly vvA.im Instance;
			public im() { }
			public override System.Type oR() => typeof(vvA);
			static im() => Instance = new vvA.im();
			public override object C(object component, object arguments) => new vvA(component, arguments);
			public override void on() => base.on();
			public override void ov() => base.ov();
		}
	}
}
