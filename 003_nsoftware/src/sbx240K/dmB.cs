/*
 * Wraps an SSH client object (Y) in a component based on zw. It offers connect, one-shot command
 * execution, send and receive, ping and disconnect, and forwards the client's events to an owning
 * dmw. fhd selects one of two modes before connecting. In direct mode each public call works on Y
 * on the caller's thread. In buffered mode Connect starts a dmn worker (pY), and pv pumps data:
 * outgoing bytes (fhe) and queued specials (g) are guarded by D, while incoming stdout (d) and
 * stderr (f) are guarded by fhg. N copies proxy, socket and DNS settings into Y before every open.
 */
namespace sbx240K {
	/// <summary>
	/// InitializeClient builds a fresh Y and wires its events to the handlers below. It runs from
	/// the constructor and again from ve.
	/// </summary>
	[an("SSHClient", 1541, "")]
	public class dmB : zw {
		/// <summary>
		/// Set only when the owner passed to the constructor is a dmw; every event forward below is
		/// skipped while it is null.
		/// </summary>
		protected internal dmw n;

		protected internal SBSimpleSSH.TElSimpleSSHClient Y;

		protected internal SBSSHTerm.TElTerminalInfo fgs;

		protected internal dmp fgt;

		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage fgu;

		protected internal aY fgv;

		protected internal @as m;

		protected internal dfG v;

		protected internal zO K;

		protected internal dYY fgw;

		protected internal ddJ l;

		/// <summary>
		/// U, C and fgx hold the exit status, message and signal. They are filled by the close and
		/// command-completed handlers and cleared by N before each connection.
		/// </summary>
		protected internal int U;

		protected internal string C;

		protected internal string fgx;

		protected internal string fgy;

		/// <summary>
		/// fgz holds the configured private key, which N adds to the key storage. fha holds the
		/// last server host key seen by the key-validate handler.
		/// </summary>
		protected internal Ki fgz;

		protected internal Ki fha;

		/// <summary>
		/// fhb is 1 for a remote error and 0 for a local one. fhc is 2 for fatal and 1 otherwise.
		/// Both are read and written through the ErrorOrigin and ErrorSeverity settings.
		/// </summary>
		protected internal int fhb;

		protected internal int fhc;

		/// <summary>
		/// fhd chooses buffered mode when true and direct mode when false. y is true from Connect
		/// until pC runs, and u refuses to change fhd while it is set.
		/// </summary>
		protected internal bool fhd;

		protected internal bool y;

		/// <summary>
		/// B is the buffered-mode worker. pv keeps looping only while it is non-null and not
		/// Terminated.
		/// </summary>
		protected internal dmn B;

		/// <summary>
		/// fhe holds outgoing bytes, with fhf of them pending. d and f hold received stdout and
		/// stderr, with p and r bytes held respectively.
		/// </summary>
		protected internal byte[] fhe;

		protected internal byte[] d;

		protected internal byte[] f;

		protected internal int fhf;

		protected internal int p;

		protected internal int r;

		/// <summary>
		/// g is the queue of special commands (eof, keepalive, disconnect) joined by ';'. pv
		/// consumes it under lock D.
		/// </summary>
		protected internal string g;

		/// <summary>
		/// fhg guards d, f, p and r. D guards fhe, fhf and g, so the worker and caller threads
		/// never touch the same buffer at once.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource fhg;

		protected internal SBSharedResource.TElSharedResource D;

		/// <summary>
		/// fhh is the block size; the BlockSize setting reads and writes it.
		/// </summary>
		protected internal int fhh;


		/// <summary>
		/// Each existing object is passed to Qe.G before it is replaced. Y is given the shared key
		/// storage and terminal info before its handlers are attached.
		/// </summary>
		private void InitializeClient() {
			fgu.Clear();
			object obj;
			if (fgs != null) {
				obj = fgs;
				Qe.G(ref obj);
				fgs = (SBSSHTerm.TElTerminalInfo) obj;
			}
			fgs = new SBSSHTerm.TElTerminalInfo((System.ComponentModel.Component) null);
			if (this.Y != null) {
				obj = this.Y;
				Qe.G(ref obj);
				this.Y = (SBSimpleSSH.TElSimpleSSHClient) obj;
			}
			this.Y = new SBSimpleSSH.TElSimpleSSHClient();
			this.Y.KeyStorage = fgu;
			this.Y.TerminalInfo = fgs;
			this.Y.OnError += new SBUtils.TSBErrorEvent(J);
			this.Y.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(q);
			this.Y.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(W);
			this.Y.ObribeMexationSuccess += new SBTypes.TNotifyEvent(c);
			this.Y.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(J);
			this.Y.OnBanner += new SBSSHCommon.TSSHBannerEvent(x);
			this.Y.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(x);
			this.Y.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(b);
			this.Y.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(F);
			this.Y.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(X);
			this.Y.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(M);
			this.Y.OnSendCommandRequest += new SBSSHCommon.TSSHCommandExecutionEvent(this.a);
			this.Y.OnCommandCompleted += new SBSSHCommon.TSSHCommandCompletedEvent(q);
			if (fgt != null) {
				obj = fgt;
				Qe.G(ref obj);
				fgt = (dmp) obj;
			}
			// fgt is built around the new Y and handed to fgw, so both must be recreated after Y
			// is.
			fgt = new dmp(this.Y);
			if (fgw != null) {
				obj = fgw;
				Qe.G(ref obj);
				fgw = (dYY) obj;
			}
			fgw = new dYY();
			fgw.vW(fgt);
			fgv.Jb();
			this.m.dH();
			v.dL();
			K.yf();
			l.J();
			// Clearing the private key via M(null) means a reinitialised component starts without
			// client key authentication.
			this.M((Ki) null);
			if (fha != null) {
				obj = fha;
				Qe.G(ref obj);
				fha = (Ki) obj;
			}

			// Both mode and working flags reset, so after reinitialisation the component is in
			// direct mode and idle.
			fhd = false;
			y = false;
			// All three buffers start at fhh bytes with zero counts. This discards anything queued
			// or received before, and it resets a BlockSize set earlier.
			fhh = 65200;
			fhe = new byte[fhh];
			this.d = new byte[fhh];
			f = new byte[fhh];
			fhf = 0;
			p = 0;
			r = 0;
			U = 0;
			this.C = "";
			fgx = "";

		}

		/// <summary>
		/// Supplies the traffic totals and close reason from Y when the client asks for
		/// connection-close statistics.
		/// </summary>
		protected internal void q(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason) {
			bytesSent = this.Y.TotalBytesSent;
			bytesReceived = this.Y.TotalBytesReceived;
			closeReason = this.Y.ServerCloseReason;
		}

		/// <summary>
		/// Records severity and origin so they can be queried afterwards, then passes the code to
		/// the owner with an empty message. Only fatal errors go on to Qe.y.
		/// </summary>
		protected internal void J(object sender, int errorCode, bool fatal, bool remote) {
			if (fatal) fhc = 2;
			else fhc = 1;
			if (remote) fhb = 1;
			else fhb = 0;
			if (this.n != null) this.n.FireError(errorCode, "");
			if (fatal) Qe.y(errorCode, "SSH protocol error");
		}

		/// <summary>
		/// The host key is rejected by default, and it is accepted only if it is found in the
		/// trusted-key file or the owner accepts it. The key is also stored in fha and its SHA-256
		/// fingerprint and bit length go to K.
		/// </summary>
		protected internal void q(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool validate) {
			validate = false;
			if (fha == null) fha = new Ki();
			fha.W(key);
			K.yG(key.FingerprintSHA256String);
			K.yM(key.Bits);
			SBSSHKeyStorage.TElSSHMemoryKeyStorage trustedKeys = new SBSSHKeyStorage.TElSSHMemoryKeyStorage(
				(System.ComponentModel.Component) null);
			try {
				bool known = false;
				// If fgy is empty or the file does not exist, trustedKeys stays empty and the loop
				// below finds no match.
				if (!SBStrUtils.__Global.StringIsEmpty(fgy) && System.IO.File.Exists(fgy)) {
					try {
						trustedKeys.LoadPublic(fgy);
					} catch (System.Exception) {
						Qe.y(34603009, "Failed to loaded the trusted keys");
					}
				}

				int count = trustedKeys.Count;
				for (int i = 0; i < count; i++) {
					// A trusted entry matches only when both the algorithm and the SHA-1
					// fingerprint are equal. The events, by contrast, report the SHA-256
					// fingerprint.
					if ((trustedKeys[i].Algorithm == key.Algorithm) &&
					    SBStrUtils.__Global.StringEquals(trustedKeys[i].FingerprintSHA1String, key.FingerprintSHA1String)) {
						known = true;
						break;
					}
				}

				if (known) {
					if (this.n != null)
						this.n.FireKnownKeyReceived(Kp.J(key.Algorithm), key.Bits, key.FingerprintSHA256String);
					validate = true;
				} else if (this.n != null) {
					int action;
					// The default action offered to the owner is 1 when v.dn() is true and 3
					// otherwise. Action 1 accepts once, action 2 accepts and appends the key to
					// fgy, and any other value leaves validate false. For example, if v.dn() is
					// false and the handler leaves the value untouched, 3 comes back and the key
					// is refused.
					if (this.pe().dn()) action = 1;
					else action = 3;
					int[] actionRef = Qe.vX(action);
					this.n.FireUnknownKeyReceived(Kp.J(key.Algorithm), key.Bits, key.FingerprintSHA256String, actionRef);
					action = Qe.vt(actionRef);
					if (action == 1) {
						validate = true;
					} else if (action == 2) {
						// The key's comment is cleared before the file is saved. If fgy is empty,
						// the key is accepted but not saved.
						if (!SBStrUtils.__Global.StringIsEmpty(fgy)) {
							trustedKeys.Add(key);
							trustedKeys[trustedKeys.Count - 1].Comment = "";
							trustedKeys.SavePublic(fgy);
						}

						validate = true;
					}
				}
			} finally {
				object storage = trustedKeys;
				Qe.G(ref storage);
				trustedKeys = (SBSSHKeyStorage.TElSSHMemoryKeyStorage) storage;
			}
		}

		protected internal void W(object sender, int authType) {
			if (this.n != null) this.n.FireAuthFailed(authType);
		}

		protected internal void c(object sender) {
			if (this.n != null) this.n.FireAuthSucceeded();
		}

		/// <summary>
		/// authType 2 is the same flag N sets when a private key is configured. Only for that type,
		/// and only when fgz exists, are fgz's details pushed into K before the owner is notified.
		/// </summary>
		protected internal void J(object sender, int authType, object data) {
			if (authType == 2 && fgz != null) {
				K.yI(fgz.LO());
				K.yd(fgz.Ld());
				K.yf(fgz.Lq());
			}

			if (this.n != null) this.n.FireAuthAttempt(authType);
		}

		protected internal void x(object sender, byte[] text, byte[] language) {
			if (this.n != null) this.n.FireBanner(text, language);
		}

		/// <summary>
		/// The ref parameters are wrapped in one-element arrays for the owner's event and unwrapped
		/// afterwards. With no owner, the password and cancel flag are left unchanged.
		/// </summary>
		protected internal void x(object sender, string prompt, ref string newPassword, ref bool cancel) {
			if (this.n != null) {
				string[] passwordRef = Qe.vN(newPassword);
				bool[] cancelRef = Qe.vq(cancel);
				this.n.FirePasswordChangeRequest(prompt, passwordRef, cancelRef);
				newPassword = Qe.va(passwordRef);
				cancel = Qe.vj(cancelRef);
			}
		}

		/// <summary>
		/// fgz is loaded with the requested key so the owner can inspect or replace it. Afterwards
		/// fgz.C is copied back into the client's key. With no owner, skip is left as given.
		/// </summary>
		protected internal void b(object sender, SBSSHKeyStorage.TElSSHKey key, ref bool skip) {
			if (this.n != null) {
				bool[] skipRef = Qe.vq(skip);
				if (fgz == null) fgz = new Ki();
				fgz.W(key);
				this.n.FirePrivateKeyNeeded(skipRef);
				fgz.C.Copy(ref key);
				skip = Qe.vj(skipRef);
			}
		}

		/// <summary>
		/// Records the negotiated algorithms in K when authentication starts. The cipher key
		/// lengths are looked up in SSH2CipherKeyLengths, indexed by each direction's encryption
		/// algorithm value.
		/// </summary>
		protected internal void F(object sender, int supportedAuths) {
			K.c(this.Y.EncryptionAlgorithmClientToServer);
			K.yo(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) this.Y.EncryptionAlgorithmClientToServer]);
			K.V(this.Y.EncryptionAlgorithmServerToClient);
			K.yS(SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) this.Y.EncryptionAlgorithmServerToClient]);
			K.T(this.Y.MacAlgorithmClientToServer);
			K.h(this.Y.MacAlgorithmServerToClient);
			K.yX(this.Y.CompressionAlgorithmClientToServer);
			K.yy(this.Y.CompressionAlgorithmServerToClient);
			K.yB(this.Y.KexAlgorithm);
			K.yW(0);
			K.yU(this.Y.PublicKeyAlgorithm);
		}

		protected internal void X(object sender, SBStringList.TElStringList algorithms) {
			K.yJ(algorithms.Text);
			K.yL(this.Y.ServerSoftwareName);
		}

		/// <summary>
		/// Captures the exit information from the closing client. The owner receives Disconnect(0)
		/// for crError and Disconnect(1) for crClose; other reasons fire nothing.
		/// </summary>
		protected internal void M(object sender, SBUtils.TSBCloseReason reason) {
			SBSimpleSSH.TElSimpleSSHClient client = sender as SBSimpleSSH.TElSimpleSSHClient;
			U = client.ExitStatus;
			this.C = client.ExitMessage;
			fgx = client.ExitSignal;
			if (this.n != null) {
				if (reason == SBUtils.TSBCloseReason.crError)
					this.n.FireDisconnect(0);
				else if (reason == SBUtils.TSBCloseReason.crClose)
					this.n.FireDisconnect(1);
			}
		}

		protected internal void a(object sender, string command, int index) {
			if (this.n != null) this.n.FireCommandStart(command);
		}

		/// <summary>
		/// Keeps the last command's exit details so DY, DC and pz report the most recent command.
		/// </summary>
		protected internal void q(object sender, string command, int exitStatus, string exitMessage, string exitSignal) {
			U = exitStatus;
			this.C = exitMessage;
			fgx = exitSignal;
			if (this.n != null) this.n.FireCommandCompleted(command, exitStatus, exitMessage, exitSignal);
		}

		/// <summary>
		/// Closes Y and stops the worker; failures in either step are ignored so teardown always
		/// finishes. B is cleared even if Terminate throws, and y is reset so a new Connect is
		/// allowed.
		/// </summary>
		protected internal void pC() {
			try {
				if (this.Y.Active) this.Y.Close(false);
			} catch (System.Exception) {
			}

			try {
				if (this.B != null) {
					try {
						this.B.Terminate();
					} finally {
						this.B = null;
					}
				}
			} catch (System.Exception) {
			}

			y = false;
		}

		/// <summary>
		/// Starts buffered mode. In this mode Connect returns right away and the client is opened
		/// by pv, not by Connect.
		/// </summary>
		protected internal void pY() {
			this.B = new dmn(this);
			this.B.Resume();
		}

		/// <summary>
		/// Buffered-mode pump. It opens Y, then repeats three steps until B is cleared or
		/// terminated: send one special or one block of queued data, drain everything receivable,
		/// then sleep. If the open fails it clears y and returns; any later exception also clears
		/// y. pK always runs at the end.
		/// </summary>
		protected internal void pv() {
			int stdoutTotal = -1;
			int stderrTotal = -1;
			try {
				try {
					try {
						this.Y.Open();
					} catch (System.Exception) {
						y = false;
						return;
					}
				} finally {
					// The web-tunnel response is recorded in fgv whether or not the open
					// succeeded, so a failed tunnel handshake can still be inspected.
					if (fgv.o_ == 3) {
						fgv.G(this.Y.WebTunnelResponseHeaders.Text);
						fgv.Z(this.Y.WebTunnelResponseBody);
					}
				}

				byte[] dataBuffer = new byte[fhh];
				byte[] extBuffer = new byte[fhh];
				g = "";
				if (this.n != null) this.n.FireConnect();
				uint lastActivity = SBDateUtils.__Global.GetTickCount();
				while ((this.B != null) && !this.B.Terminated) {
					int sendCount = 0;
					string special = "";
					D.WaitToWrite();
					try {
						// Queued specials take priority over data, and only one is handled per
						// pass. For example, g = "keepalive;eof" yields special "keepalive" and
						// leaves "eof" for the next pass.
						if (g != null && g.Length > 0) {
							int separator = SBStrUtils.__Global.StringIndexOf(g, ';');
							if (separator >= 0) {
								special = SBStrUtils.__Global.StringSubstring(g, 0, separator);
								g = SBStrUtils.__Global.StringSubstring(g, separator + 1);
							} else {
								special = g;
								g = "";
							}
						}
						else if (fhf > 0) {
							int capacity = dataBuffer != null ? dataBuffer.Length : 0;
							// At most one buffer-length of data is sent per pass. With fhf 100000
							// and a 65200-byte buffer, 65200 bytes go out now and fhf drops to
							// 34800.
							sendCount = (int) SBUtils.__Global.Min((long) fhf, (long) capacity);
							if (sendCount > 0) {
								Qe.n(fhe, 0, dataBuffer, 0, sendCount);
								Qe.n(fhe, sendCount, fhe, 0, fhf - sendCount);
								fhf -= sendCount;
							}
						}
					} finally {
						D.Done();
					}

					if (special != null && special.Length > 0) this.Q(special);
					else if (sendCount > 0) {
						this.Y.SendData(dataBuffer, 0, sendCount);
						// The pending count is read under its own lock after SendData, because
						// callers may have queued more bytes while the lock was released.
						D.WaitToRead();
						int pending;
						try {
							pending = fhf;
						} finally {
							D.Done();
						}

						if (this.n != null) this.n.FireDataSent(sendCount, pending);
						lastActivity = SBDateUtils.__Global.GetTickCount();

					}

					// Each CanReceive call waits up to 200 and the loop repeats until nothing is
					// left, so incoming data is drained before the next send pass.
					while (this.Y.CanReceive(200)) {
						int dataLen = dataBuffer != null ? dataBuffer.Length : 0;
						int extLen = extBuffer != null ? extBuffer.Length : 0;
						this.Y.ReceiveData(ref dataBuffer, ref dataLen, ref extBuffer, ref extLen);
						fhg.WaitToWrite();
						try {
							if (dataLen > 0) {
								int size = this.d != null ? this.d.Length : 0;
								// d grows with 16384 bytes of slack when the new data would not
								// fit. With p 60000, dataLen 10000 and size 65200, Qe.P is given
								// 86384.
								if (size < p + dataLen) this.d = Qe.P(this.d, p + dataLen + 16384);
								Qe.n(dataBuffer, 0, this.d, p, dataLen);
								p += dataLen;
								// The totals reported to the owner are the bytes now held and not
								// yet read (p or r), not a lifetime count. They start at -1 until
								// the first chunk arrives.
								stdoutTotal = p;
							}

							if (extLen > 0) {
								int size = f != null ? f.Length : 0;
								if (size < r + extLen) f = Qe.P(f, r + extLen + 16384);
								Qe.n(extBuffer, 0, f, r, extLen);
								r += extLen;
								stderrTotal = r;
							}
						} finally {
							fhg.Done();
						}

						if (this.n != null) {
							if (dataLen > 0) this.n.FireDataReceived(0, dataLen, stdoutTotal);
							if (extLen > 0) this.n.FireDataReceived(1, extLen, stderrTotal);
						}

						lastActivity = SBDateUtils.__Global.GetTickCount();
					}

					// With throttling on, an idle link sleeps longer between passes: idle over
					// 10000 sleeps 500, idle over 2000 sleeps 300, and anything less sleeps 0.
					if (this.Y.ThrottleControl) {
						uint now = SBDateUtils.__Global.GetTickCount();
						uint idle = SBDateUtils.__Global.TickDiff(lastActivity, now);
						uint delay;
						if (idle > 10000U) delay = 500U;
						else if (idle > 2000U) delay = 300U;
						else delay = 0U;
						SBThreading.__Global.Sleep((int) delay);
					} else SBThreading.__Global.Sleep(0);
				}
			} catch (System.Exception) {
				y = false;
			} finally {
				this.pK();
			}
		}

		/// <summary>
		/// Prepares Y for a new connection. It drops the previous host key, reloads the key
		/// storage, sets address and port (0 becomes 22), and chooses the authentication flags. It
		/// then copies proxy, socket and DNS settings and clears the previous exit information.
		/// </summary>
		protected internal void N(string address, int port) {
			if (fha != null) {
				object obj = fha;
				Qe.G(ref obj);
				fha = (Ki) obj;
			}

			fgu.Clear();
			v.Jw(this.Y.InternalClient);
			this.Y.Address = address;
			if (port == 0) this.Y.Port = 22;
			else this.Y.Port = port;
			// Flag 2 is set when a private key is present and cleared otherwise, and flag 128
			// follows v.dB(). The masks 65533 and 65407 keep the other low 16 bits.
			if (fgz != null) {
				fgu.Add(fgz.C);
				this.Y.AuthenticationTypes = this.Y.AuthenticationTypes | 2;
			} else this.Y.AuthenticationTypes = this.Y.AuthenticationTypes & 65533;
			if (v.dB()) this.Y.AuthenticationTypes = this.Y.AuthenticationTypes | 128;
			else this.Y.AuthenticationTypes = this.Y.AuthenticationTypes & 65407;
			// fgv.o_ selects the proxy kind. 4 goes to Qe.y; 1 and 2 configure SOCKS, with
			// SocksVersion 1 for 2 and 0 for 1; 3 configures a web tunnel; any other value clears
			// all proxy settings.
			switch (fgv.o_) {
				case 4:
					Qe.y(1048578, "Cannot use the HTTP proxy server");
					break;
				case 1:
				case 2:
					this.Y.UseSocks = true;
					this.Y.SocksUserCode = fgv.Jg();
					this.Y.SocksPassword = fgv.Ja();
					this.Y.SocksServer = fgv.JM();
					this.Y.SocksPort = fgv.JY();
					if (!SBStrUtils.__Global.StringIsEmpty(fgv.Jg())) this.Y.SocksAuthentication = 1;
					else this.Y.SocksAuthentication = 0;
					this.Y.SocksUseIPv6 = fgv.JR();
					if (fgv.o_ == 2) this.Y.SocksVersion = 1;
					else this.Y.SocksVersion = 0;
					break;
				case 3:
					this.Y.WebTunnelUserId = fgv.Jg();
					this.Y.WebTunnelPassword = fgv.Ja();
					this.Y.WebTunnelAddress = fgv.JM();
					this.Y.WebTunnelPort = fgv.JY();
					this.Y.WebTunnelRequestHeaders.Text = fgv.Ju();
					this.Y.WebTunnelAuthentication = fgv.JO();
					break;
				default:
					this.Y.UseSocks = false;
					this.Y.SocksUserCode = "";
					this.Y.SocksPassword = "";
					this.Y.SocksServer = "";
					this.Y.SocksPort = 0;
					this.Y.SocksAuthentication = 0;
					this.Y.SocksUseIPv6 = false;
					this.Y.WebTunnelUserId = "";
					this.Y.WebTunnelPassword = "";
					this.Y.WebTunnelAddress = "";
					this.Y.WebTunnelPort = 0;
					this.Y.WebTunnelRequestHeaders.Text = "";
					this.Y.WebTunnelResponseHeaders.Text = "";
					this.Y.WebTunnelAuthentication = 0;
					break;
			}

			this.Y.LocalAddress = this.m.dC();
			this.Y.LocalPort = this.m.de();
			this.Y.SocketTimeout = this.m.dm();
			this.Y.IncomingSpeedLimit = this.m.ds();
			this.Y.OutgoingSpeedLimit = this.m.dG();
			this.Y.UseIPv6 = this.m.dr();
			this.Y.DNS.Port = (ushort) (this.m.du());
			this.m.JJ(this.Y.DNS.Servers);
			this.Y.DNS.QueryTimeout = this.m.dX();
			this.Y.DNS.TotalTimeout = this.m.dt();
			// DNS mode 1 disables the resolver, and 2 and 3 enable it with different status masks
			// and security. Any other value leaves the DNS settings as they were.
			switch (this.m.C) {
				case 1:
					this.Y.DNS.Enabled = false;
					break;
				case 2:
					this.Y.DNS.Enabled = true;
					this.Y.DNS.AllowStatuses = 11;
					this.Y.DNS.UseSecurity = false;
					break;
				case 3:
					this.Y.DNS.Enabled = true;
					this.Y.DNS.AllowStatuses = 8;
					this.Y.DNS.UseSecurity = true;
					break;
			}

			U = 0;
			this.C = "";
			fgx = "";
		}

		/// <summary>
		/// Returns the line ending from fgt when it is non-empty; otherwise it returns a single
		/// byte 10 (LF).
		/// </summary>
		protected internal byte[] pg() {
			byte[] lineEnd = fgt.gi();
			if (lineEnd != null && lineEnd.Length > 0) return fgt.gi();
			return new byte[] { 10 };
		}

		/// <summary>
		/// Reads are allowed even after the client goes inactive, as long as CanReceive(-2) is
		/// true, so data left after a close can still be fetched. pD, used for writes, requires
		/// Active.
		/// </summary>
		protected internal void pp() {
			if (!this.Y.Active && !this.Y.CanReceive(-2))
				Qe.y(1048579, "The client is not connected");
		}

		protected internal void pD() {
			if (!this.Y.Active) Qe.y(1048579, "The client is not connected");
		}

		/// <summary>
		/// Runs when pv ends, clearing B so a later pC or Connect does not see a stale worker.
		/// </summary>
		protected internal void pK() {
			try {
			} finally {
				this.B = null;
			}
		}

		public string pH() {
			return this.Y.Username;
		}

		public void G(string value) {
			this.Y.Username = value;
		}

		public string pS() {
			return this.Y.Password;
		}

		public void P(string value) {
			this.Y.Password = value;
		}

		public Ki po() {
			return fgz;
		}

		/// <summary>
		/// Passing null drops fgz. Otherwise fgz is created if needed and loaded from value.C, so
		/// the caller's Ki is not kept.
		/// </summary>
		public void M(Ki value) {
			if (value == null) {
				if (fgz != null) {
					object obj = fgz;
					Qe.G(ref obj);
					fgz = (Ki) obj;
				}
			} else {
				if (fgz == null) fgz = new Ki();
				fgz.W(value.C);
			}
		}

		public Ki pn() {
			return fha;
		}

		public aY pU() {
			return fgv;
		}

		public @as pm() {
			return this.m;
		}

		public dfG pe() {
			return v;
		}

		public dYY pl() {
			return fgw;
		}

		public ddJ pf() {
			return l;
		}

		public zO pr() {
			return K;
		}

		public int pq() {
			return this.Y.AuthAttempts;
		}

		public void E(int value) {
			this.Y.AuthAttempts = value;
		}

		public bool pw() {
			return this.Y.Active;
		}

		public string pB() {
			return fgy;
		}

		public void b(string value) {
			fgy = value;
		}

		public string pa() {
			return this.Y.Subsystem;
		}

		public void O(string value) {
			this.Y.Subsystem = value;
		}

		public string pj() {
			return this.Y.Commands.Text;
		}

		public void L(string value) {
			this.Y.Commands.Text = value;
		}

		public bool pi() {
			return fhd;
		}

		/// <summary>
		/// The mode can only change while y is false, which is before Connect or after pC.
		/// </summary>
		public void u(bool value) {
			if (y)
				Qe.y(34603010,
					"Cannot change mode when active");
			else fhd = value;
		}

		public string px() {
			return "";
		}

		public void A(string value) {
		}

		public string pt() {
			return "";
		}

		public void X(string value) {
		}

		public string pz() {
			return fgx;
		}

		public string DC() {
			return this.C;
		}

		public int DY() {
			return U;
		}

		/// <summary>
		/// Runs one special on Y directly: eof, keepalive, or disconnect (through Dv). The name is
		/// lowercased first, so "EOF" also matches.
		/// </summary>
		public void Q(string special) {
			this.pD();
			string kind = SBStrUtils.__Global.StringToLower(special);
			try {
				if ((kind == "eof"))
					this.Y.SendEOF();
				else if ((kind == "keepalive"))
					this.Y.SendKeepAlive();
				else if ((kind == "disconnect"))
					this.Dv();
				else
					Qe.y(1048577, "Unsupported special character");
			} catch (Qr) {
				throw;
			} catch (System.Exception ex) {
				zs.l(ex, 34603013, "Failed to write data to the connection");
			}
		}

		/// <summary>
		/// Close(true) failures are ignored; pC runs regardless so the worker and flags are always
		/// reset.
		/// </summary>
		public void Dv() {
			try {
				try {
					this.Y.Close(true);
				} catch (System.Exception) {
				}
			} finally {
				this.pC();
			}
		}

		/// <summary>
		/// Reads named extra settings. Algorithm lists come from v.R with a category number,
		/// AllAlgorithms builds one combined list, and unknown names fall through to the base
		/// class.
		/// </summary>
		protected override string Yi(string name) {
			if (Qe.d(name, "ErrorOrigin"))
				return vl().vo((long) fhb);
			else if (Qe.d(name, "ErrorSeverity"))
				return vl().vo((long) fhc);
			else if (Qe.d(name, "SendCommandEOF"))
				return vl().vo(this.Y.SendCommandEOF);
			else if (Qe.d(name, "ThrottleControl"))
				return vl().vo(this.Y.ThrottleControl);
			else if (Qe.d(name, "LocalCharset"))
				return this.px();
			else if (Qe.d(name, "RemoteCharset"))
				return this.pt();
			else if (Qe.d(name, "BlockSize"))
				return vl().vo((long) fhh);
			else if (Qe.d(name, "CommandTimeout"))
				return vl().vo((long) this.Y.CommandTimeout);
			else if (Qe.d(name, "EarlyIdString"))
				return vl().vo(this.Y.EarlyIdString);
			else if (Qe.d(name, "KexAlgorithms"))
				return vl().vo(v.R(true, 0));
			else if (Qe.d(name, "PublicKeyAlgorithms"))
				return vl().vo(v.R(true, 1));
			else if (Qe.d(name, "EncryptionAlgorithms"))
				return vl().vo(v.R(true, 2));
			else if (Qe.d(name, "MacAlgorithms"))
				return vl().vo(v.R(true, 4));
			else if (Qe.d(name, "CompressionAlgorithms"))
				return vl().vo(v.R(true, 6));
			else if (Qe.d(name, "AllAlgorithms")) {
				SBStringList.TElStringList list = new SBStringList.TElStringList();
				try {
					v.k(true, list);
					return vl().vo(list.Text);
				} finally {
					object obj = list;
					Qe.G(ref obj);
					list = (SBStringList.TElStringList) obj;
				}
			} else if (Qe.d(name, "UseStrictKeyExchange"))
				return vl().vo((long) Kp.E(this.Y.StrictKexMode));
			else
				return base.Yi(name);
		}

		/// <summary>
		/// Writes named extra settings. A new BlockSize only affects pv's send and receive buffers
		/// the next time pv starts, and InitializeClient resets it to 65200.
		/// </summary>
		protected override void q(string name, string value) {
			if (Qe.d(name, "ErrorOrigin"))
				fhb = vl().W(value);
			else if (Qe.d(name, "ErrorSeverity"))
				fhc = vl().W(value);
			else if (Qe.d(name, "SendCommandEOF"))
				this.Y.SendCommandEOF = vl().V(value);
			else if (Qe.d(name, "ThrottleControl"))
				this.Y.ThrottleControl = vl().V(value);
			else if (Qe.d(name, "LocalCharset"))
				this.A(value);
			else if (Qe.d(name, "RemoteCharset"))
				this.X(value);
			else if (Qe.d(name, "BlockSize"))
				fhh = vl().W(value);
			else if (Qe.d(name, "CommandTimeout"))
				this.Y.CommandTimeout = vl().W(value);
			else if (Qe.d(name, "EarlyIdString"))
				this.Y.EarlyIdString = vl().V(value);
			else if (Qe.d(name, "UseStrictKeyExchange"))
				this.Y.StrictKexMode = Kp.R(vl().W(value));
			else
				base.q(name, value);
		}

		/// <summary>
		/// Reinitialisation runs the base version first and then replaces the client and resets
		/// every buffer and mode flag.
		/// </summary>
		protected override void ve() {
			base.ve();
			this.InitializeClient();
		}

		/// <summary>
		/// Helper objects and the two shared resources are created once here. Only the
		/// client-dependent objects are rebuilt by InitializeClient.
		/// </summary>
		public dmB(object owner, object context) : base(owner, context) {
			if (owner is dmw)
				this.n = (dmw) owner;
			fgu = new SBSSHKeyStorage.TElSSHMemoryKeyStorage(
				(System.ComponentModel.Component) null);
			fgs = null;
			this.Y = null;
			fgt = null;
			fgw = null;
			fgv = new aY();
			this.m = new @as();
			v = new dfG();
			K = new zO();
			K.yQ(new zL(q));
			l = new ddJ();
			fhg = SBSharedResource.__Global.SharedResourcePool().Acquire();
			D = SBSharedResource.__Global.SharedResourcePool().Acquire();
			fgz = null;
			fha = null;
			this.InitializeClient();
		}

		/// <summary>
		/// fgw.y() is called and fgt dropped before Y is passed to Qe.G, because fgw was handed
		/// fgt, which wraps Y. The two shared resources go back to the pool before base.vo.
		/// </summary>
		public override void vo() {
			fgw.y();
			fgt = null;
			object obj = fgw;
			Qe.G(ref obj);
			fgw = (dYY) obj;
			obj = this.Y;
			Qe.G(ref obj);
			this.Y = (SBSimpleSSH.TElSimpleSSHClient) obj;
			obj = fgu;
			Qe.G(ref obj);
			fgu = (SBSSHKeyStorage.TElSSHMemoryKeyStorage) obj;
			obj = fgs;
			Qe.G(ref obj);
			fgs = (SBSSHTerm.TElTerminalInfo) obj;
			obj = fgv;
			Qe.G(ref obj);
			fgv = (aY) obj;
			obj = this.m;
			Qe.G(ref obj);
			this.m = (@as) obj;
			obj = v;
			Qe.G(ref obj);
			v = (dfG) obj;
			obj = K;
			Qe.G(ref obj);
			K = (zO) obj;
			obj = l;
			Qe.G(ref obj);
			l = (ddJ) obj;
			if (fha != null) {
				obj = fha;
				Qe.G(ref obj);
				fha = (Ki) obj;
			}

			if (fgz != null) {
				obj = fgz;
				Qe.G(ref obj);
				fgz = (Ki) obj;
			}

			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref fhg);
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref D);
			base.vo();
		}

		/// <summary>
		/// Connect validates the address and state, prepares Y through N, and marks the component
		/// working. In buffered mode it only starts the worker; in direct mode it opens Y inline,
		/// and on failure pC resets the state before zs.u runs.
		/// </summary>
		[aJ("Connect")]
		public void G(string address, int port) {
			if (Qe.W(address)) Qe.y(1048577, "No address specified");
			if (this.Y.Active) Qe.y(1048579, "The component is already connected");
			if (y) Qe.y(34603010, "Component is in working state");
			this.N(address, port);
			this.J(0, "SSHClient.BeforeOpen.SSHClient", (object) this.Y);
			y = true;
			if (fhd) this.pY();
			else {
				try {
					try {
						this.Y.Open();
					} catch (System.Exception ex) {
						this.pC();
						zs.u(ex, "Connection failed");
					}
				} finally {
					if (fgv.o_ == 3) {
						fgv.G(this.Y.WebTunnelResponseHeaders.Text);
						fgv.Z(this.Y.WebTunnelResponseBody);
					}
				}
			}
		}

		/// <summary>
		/// In buffered mode the disconnect is queued in g, so pv performs it on the worker thread
		/// between passes. In direct mode Dv closes at once.
		/// </summary>
		[aJ("Disconnect")]
		public void Dg() {
			if (!this.Y.Active) Qe.y(1048579, "The client is not connected");
			if (fhd) {
				D.WaitToWrite();
				try {
					if (g != null && g.Length > 0)
						g = g + ";" + "disconnect";
					else
						g = "disconnect";
				} finally {
					D.Done();
				}
			} else this.Dv();
		}

		/// <summary>
		/// Connects and runs one command without setting y. When returnOutput is true, the result
		/// is the command output, with stderr included if includeStdErr is set. Otherwise stderr is
		/// collected separately and the result is derived from it through Qe.WM. Qr exceptions pass
		/// through unchanged, and other exceptions go to zs.l.
		/// </summary>
		[aJ("ConnectAndExec")]
		public byte[] J(string address, int port, string command, bool returnOutput, bool includeStdErr) {
			if (Qe.W(address)) Qe.y(1048577, "No address specified");
			if (this.Y.Active) Qe.y(1048579, "The component is already connected");
			if (y) Qe.y(34603010, "Component is in working state");
			this.N(address, port);
			this.J(0, "SSHClient.BeforeExecuteCommand.SSHClient", (object) this.Y);
			byte[] result = null;
			try {
				if (returnOutput)
					result = this.Y.ExecuteCommand(command, includeStdErr);
				else {
					byte[] stdErr = new byte[0];
					this.Y.ExecuteCommand(command, ref stdErr);
					result = Qe.WM(stdErr);
				}
			} catch (Qr) {
				throw;
			} catch (System.Exception ex) {
				zs.l(ex, 34603011, "Command execution failed");
			}

			return result;
		}

		/// <summary>
		/// Sends a keepalive: queued in g for pv in buffered mode, sent directly through Q
		/// otherwise.
		/// </summary>
		[aJ("Ping")]
		public void Dp() {
			if (!this.Y.Active) Qe.y(1048579, "The client is not connected");
			if (fhd) {
				D.WaitToWrite();
				try {
					if (g != null && g.Length > 0)
						g = g + ";" + "keepalive";
					else
						g = "keepalive";
				} finally {
					D.Done();
				}
			} else this.Q("keepalive");
		}

		/// <summary>
		/// In buffered mode it checks whether any stdout or stderr bytes are held, and if none are,
		/// it sleeps the full timeout once and checks again. In direct mode it asks Y. If that
		/// throws, data already receivable (CanReceive(-2)) still counts as available.
		/// </summary>
		[aJ("Poll")]
		public bool s(int timeout) {
			bool available = false;
			this.pp();
			if (!y) Qe.y(34603010, "Component is in working state");
			if (fhd) {
				fhg.WaitToRead();
				try {
					available = p > 0 || r > 0;
				} finally {
					fhg.Done();
				}

				if (!available) {
					SBThreading.__Global.Sleep(timeout);
					fhg.WaitToRead();
					try {
						available = p > 0 || r > 0;
					} finally {
						fhg.Done();
					}
				}
			} else {
				try {
					available = this.Y.CanReceive(timeout);
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					if (this.Y.CanReceive(-2))
						available = true;
					else
						zs.l(ex, 34603012, "Failed to read data from the connection");
				}
			}

			return available;
		}

		/// <summary>
		/// In buffered mode it decodes all held stdout (UTF-8 when Y.UseUTF8 is set) and empties
		/// the buffer, returning "" when nothing is held. Stderr in f is left untouched.
		/// </summary>
		[aJ("Receive")]
		public string DD() {
			this.pp();
			string text = null;
			if (fhd) {
				fhg.WaitToWrite();
				try {
					if (p > 0) {
						if (this.Y.UseUTF8)
							text = SBStrUtils.__Global.UTF8ToStr(
								SBBufferUtils.__Global.CloneArrayPtr(this.d, 0, p));
						else text = SBUtils.__Global.StringOfBytes(this.d, 0, p);
						p = 0;
					} else
						text = "";
				} finally {
					fhg.Done();
				}
			} else {
				try {
					text = this.Y.ReceiveText();
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603012, "Failed to read data from the connection");
				}
			}

			return text;
		}

		/// <summary>
		/// The buffered mode returns count = min(maxLength, p) bytes and keeps the rest. With p 10
		/// and maxLength 4, four bytes are returned and p becomes 6. In direct mode, a buffer of
		/// maxLength is filled by ReceiveData and passed with the received length to Qe.P.
		/// </summary>
		[aJ("ReceiveBytes")]
		public byte[] nc(int maxLength) {
			this.pp();
			byte[] result;
			if (fhd) {
				fhg.WaitToWrite();
				try {
					if (p > 0) {
						int count = (int) SBUtils.__Global.Min((long) maxLength, (long) p);
						result = new byte[count];
						Qe.n(this.d, 0, result, 0, count);
						Qe.n(this.d, count, this.d, 0, p - count);
						p -= count;
					} else
						result = Qe.u();
				} finally {
					fhg.Done();
				}
			} else {
				int extLength = 0;
				int length = maxLength;
				result = new byte[length];
				byte[] extData = null;
				try {
					this.Y.ReceiveData(ref result, ref length, ref extData, ref extLength);
					result = Qe.P(result, length);
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603012, "Failed to read data from the connection");
				}
			}

			return result;
		}

		/// <summary>
		/// Stream 0 reads stdout, and any other value reads stderr. Buffered mode drains that
		/// stream's whole buffer.
		/// </summary>
		[aJ("ReceiveFrom")]
		public string nn(int stream) {
			this.pp();
			string text = null;
			if (fhd) {
				fhg.WaitToWrite();
				try {
					if (stream == 0) {
						if (p > 0) {
							if (this.Y.UseUTF8)
								text = SBStrUtils.__Global.UTF8ToStr(
									SBBufferUtils.__Global.CloneArrayPtr(this.d, 0, p));
							else text = SBUtils.__Global.StringOfBytes(this.d, 0, p);
							p = 0;
						} else
							text = "";
					} else if (r > 0) {
						if (this.Y.UseUTF8)
							text = SBStrUtils.__Global.UTF8ToStr(
								SBBufferUtils.__Global.CloneArrayPtr(f, 0, r));
						else text = SBUtils.__Global.StringOfBytes(f, 0, r);
						r = 0;
					} else
						text = "";
				} finally {
					fhg.Done();
				}
			} else {
				try {
					if (stream == 0)
						text = this.Y.ReceiveText();
					else
						text = this.Y.ReceiveExtendedText();
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603012, "Failed to read data from the connection");
				}
			}

			return text;
		}

		/// <summary>
		/// Same partial-read rule as ReceiveBytes, applied to d and p for stream 0 or to f and r
		/// otherwise. In direct mode the result array takes the stdout or stderr slot of
		/// ReceiveData, depending on the stream.
		/// </summary>
		[aJ("ReceiveBytesFrom")]
		public byte[] b(int stream, int maxLength) {
			this.pp();
			byte[] result;
			if (fhd) {
				fhg.WaitToWrite();
				try {
					if (stream == 0) {
						if (p > 0) {
							int count = (int) SBUtils.__Global.Min((long) maxLength, (long) p);
							result = new byte[count];
							Qe.n(this.d, 0, result, 0, count);
							Qe.n(this.d, count, this.d, 0, p - count);
							p -= count;
						} else
							result = Qe.u();
					} else if (r > 0) {
						int count = (int) SBUtils.__Global.Min((long) maxLength, (long) r);
						result = new byte[count];
						Qe.n(f, 0, result, 0, count);
						Qe.n(f, count, f, 0, r - count);
						r -= count;
					} else
						result = Qe.u();
				} finally {
					fhg.Done();
				}
			} else {
				int length = maxLength;
				int otherLength = 0;
				result = new byte[length];
				byte[] other = null;
				try {
					if (stream == 0) {
						this.Y.ReceiveData(ref result, ref length, ref other, ref otherLength);
						result = Qe.P(result, length);
					} else {
						this.Y.ReceiveData(ref other, ref otherLength, ref result, ref length);
						result = Qe.P(result, length);
					}
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603012, "Failed to read data from the connection");
				}
			}

			return result;
		}

		/// <summary>
		/// In buffered mode the encoded text and optional line ending are appended to fhe under D;
		/// sending "ls" with the default line end queues 3 bytes. If the line would overflow, fhe
		/// grows with 16384 spare: fhf 65000 plus 300 bytes into 65200 gives 81684. Direct mode
		/// sends the text and then the line end as separate writes.
		/// </summary>
		[aJ("Send")]
		public void R(string text, bool appendLineEnd) {
			this.pD();
			byte[] data, lineEnd;
			if (fhd) {
				if (this.Y.UseUTF8)
					data = SBStrUtils.__Global.StrToUTF8(text);
				else data = SBUtils.__Global.BytesOfString(text);
				if (appendLineEnd)
					lineEnd = this.pg();
				else
					lineEnd = Qe.u();
				int dataLength = data != null ? data.Length : 0;
				int lineEndLength = lineEnd != null ? lineEnd.Length : 0;
				if (dataLength + lineEndLength > 0) {
					D.WaitToWrite();
					try {
						int capacity = fhe != null ? fhe.Length : 0;
						if (fhf + dataLength + lineEndLength > capacity) fhe = Qe.P(fhe, fhf + dataLength + lineEndLength + 16384);
						if (dataLength > 0) Qe.n(data, 0, fhe, fhf, dataLength);
						if (lineEndLength > 0) Qe.n(lineEnd, 0, fhe, fhf + dataLength, lineEndLength);
						fhf += dataLength;
						fhf += lineEndLength;
					} finally {
						D.Done();
					}
				}
			} else {
				try {
					this.Y.SendText(text);
					if (appendLineEnd) {
						lineEnd = this.pg();
						if (lineEnd != null && lineEnd.Length > 0) {
							this.Y.SendData(lineEnd, 0, lineEnd.Length);
						}
					}
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603013, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// Buffered mode queues the bytes in fhe, growing it with the same 16384 slack; empty or
		/// null input queues nothing. Direct mode passes the array straight to SendData.
		/// </summary>
		[aJ("SendBytes")]
		public void nG(byte[] data) {
			this.pD();
			if (fhd) {
				int length = data != null ? data.Length : 0;
				if (length > 0) {
					D.WaitToWrite();
					try {
						int capacity = fhe != null ? fhe.Length : 0;
						if (fhf + length > capacity) fhe = Qe.P(fhe, fhf + length + 16384);
						Qe.n(data, 0, fhe, fhf, length);
						fhf += length;
					} finally {
						D.Done();
					}
				}
			} else {
				try {
					this.Y.SendData(data, 0, data != null ? data.Length : 0);
				} catch (Qr) {
					throw;
				} catch (System.Exception ex) {
					zs.l(ex, 34603013, "Failed to write data to the connection");
				}
			}
		}

		/// <summary>
		/// Only eof, disconnect and keepalive are accepted, compared in lowercase. In buffered mode
		/// the lowercased name is appended to g for pv; otherwise Q runs it at once.
		/// </summary>
		[aJ("SendSpecial")]
		public void nj(string special) {
			this.pD();
			string kind = SBStrUtils.__Global.StringToLower(special);
			if (!(kind == "eof" || kind == "disconnect" || kind == "keepalive")) Qe.y(1048577, "Unsupported special character");
			if (fhd) {
				D.WaitToWrite();
				try {
					if (g != null && g.Length > 0)
						g = g + ";" + kind;
					else
						g = kind;
				} finally {
					D.Done();
				}
			} else this.Q(special);
		}

		/// <summary>
		/// Returns the single shared iN instance, which Yi and q use for value conversions.
		/// </summary>
		public override QH.Xe vl() {
			return dmB.iN.E;
		}

		/// <summary>
		/// Factory for this component. vf reports the dmB type, w creates a dmB for an owner and
		/// context, and E holds the only instance created by the static constructor.
		/// </summary>
		public class iN : zw.Xd {
			static iN() {
				E = new dmB.iN();
			}

			internal static readonly dmB.iN E;

			public iN() {
			}

			public override System.Type vf() {
				return (typeof(dmB));
			}

			public override object w(object owner, object context) {
				return new dmB(owner, context);
			}

			public override void vr() {
				base.vr();
			}

			public override void vq() {
				base.vq();
			}
		}
	}
}
