/*
 * Runs the server side of TFTP over UDP. kG receives each datagram, and HandlePacket decodes it
 * under the shared wgj() lock and dispatches on its opcode, while a UEj entry per client in the
 * connections table carries each transfer from request to close. Read requests send blocks out of
 * a local path or another object the connection yields, and wait for an ACK after each one; write
 * requests ACK incoming DATA after writing it. A background thread started by uM(true) polls all
 * connections every 500 ms and resends the last DATA block or ends the transfer once its deadline
 * passes. Every outgoing packet is built in the one shared outPacket buffer, and outcomes reach
 * the owner through its Fire events.
 */
namespace ipw240T
{
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;

using nsoftware.ipworks240T.System;

	internal sealed class UED : UZZ {

		/// <summary>
		/// Receives every event forwarded at the end of the class; it stays null when the component
		/// passed to the constructor is not a ULa, and then all events are dropped.
		/// </summary>
		private ULa owner = null;

		/// <summary>
		/// Together with retryTimeout this sets the give-up point: a transfer ends after
		/// (maxRetries + 1) intervals without progress. The interval is the client's timeout when
		/// positive, otherwise retryTimeout, so 3 and 5 add (3 + 1) * 5 * 1000 = 20000 to XXY.h().
		/// </summary>
		private int maxRetries = 3;
		private int retryTimeout = 5;
		/// <summary>
		/// Used when the client sends no blksize option or one below 8.
		/// </summary>
		private int defaultBlockSize = 512;
		/// <summary>
		/// Starting rollover for each connection; a client rollover option replaces it, and the
		/// DefaultRollOverNumber setting changes it.
		/// </summary>
		private int defaultRollOver = 0;

		/// <summary>
		/// Maps GetConnectionId(host, port) to that client's UEj; an entry exists from an accepted
		/// request until CloseConnection removes it.
		/// </summary>
		private Hashtable connections = new Hashtable();

		/// <summary>
		/// Parse and build buffers reused for every packet, which is why HandlePacket and every
		/// Send method hold the wgj() lock while they use them.
		/// </summary>
		private UvN inPacket = new UvN();
		private UvN outPacket = new UvN();

		/// <summary>
		/// Base directory for requested file names; ResolveLocalPath treats an empty value as the
		/// current directory.
		/// </summary>
		private string localDir = "";

		/// <summary>
		/// When false, a D or E that came from the connection's C() or x() is left open at close;
		/// objects opened here from a path are always closed.
		/// </summary>
		private bool closeStreamAfterTransfer = true;

		// resending thread
		private Thread resendThread = null;

		/// <summary>
		/// When true, a client's timeout option is neither applied nor echoed in the OACK, so
		/// retryTimeout governs that transfer.
		/// </summary>
		private bool ignoreClientTimeout = false;

		public UED(object component, object host) : base(component, host) {
			if (component is ULa) {
				this.owner = (ULa) component;
			}

			this.sF(69);
		}

		/// <summary>
		/// y and g switch the server on and off through uM, whose override also starts the resend
		/// thread when switching on.
		/// </summary>
		public void y() {
			this.uM(true);
		}
		public void g() {
			this.uM(false);
		}

		/// <summary>
		/// Returns the same flag ResendLoop polls, so the resend thread runs only while this is
		/// true.
		/// </summary>
		public bool E() {
			return this.Gu();
		}

		public int J() {
			return this.maxRetries;
		}
		public void w(int value) {
			this.maxRetries = value;
		}

		public int V() {
			return this.retryTimeout;
		}
		public void p(int value) {
			this.retryTimeout = value;
		}

		public string N() {
			return this.localDir;
		}
		public void S(string value) {
			this.localDir = value;
		}

		public Hashtable q() {
			return this.connections;
		}

		/// <summary>
		/// Entry point for each received datagram; any exception from handling is passed to jk
		/// rather than escaping to the caller.
		/// </summary>
		public override void kG(byte[] data, string host, int port) {
			try {
				this.HandlePacket(data, host, port);
			}
			catch (Exception ex) {
				this.jk(ex);
			}
		}

		/// <summary>
		/// Holds the wgj() lock for the whole packet, so it never interleaves with ResendLoop or
		/// another datagram; CloseConnection and the Send methods lock again, which C# monitors
		/// allow on the same thread. An opcode outside 1 to 5 matches no case and gets no reply.
		/// </summary>
		private void HandlePacket(byte[] data, string host, int port) {
			lock (this.wgj()) {
				this.inPacket.F(data);
				this.inPacket.E();

				switch (this.inPacket.w()) {
					// RRQ
					case (0x0001): {
						string remoteFile = this.ReadString(this.inPacket); // remote filename
						string mode = this.ReadString(this.inPacket); // transfer mode

						// Options arrive as zero-terminated name and value pairs; accepted ones
						// are copied into options in order so the OACK echoes them.
						int blockSize = this.defaultBlockSize;         // default block size
						int rollOver = this.defaultRollOver; // default roll over
						int timeout = -1;              // default time out
						bool sizeRequested = false;         // tsize = 0

						XXw options = new XXw();

						while (this.inPacket.V() > 0) {
							try {
								string option = this.ReadString(this.inPacket); // option
								string value = this.ReadString(this.inPacket); // value

								// blksize is clamped: 100000 becomes 65464 and the echoed value is
								// rewritten to match, while 4 reverts to defaultBlockSize and is
								// left out of the OACK, because continue skips the Add calls. A
								// non-numeric value is swallowed by the inner catch and also not
								// echoed.
								if (option.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
									try {
										blockSize = int.Parse(value);
										if (blockSize < 8) {
											blockSize = this.defaultBlockSize;
											continue;
										}
										if (blockSize > 65464) {
											blockSize = 65464;
											value = "65464";
										}
										options.Add(option);
										options.Add(value);
									}
									catch (Exception) {
										// ignore
									}
								}
								else if (option.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
									// A non-numeric rollover or timeout value throws to the outer
									// catch, which raises error 124 and stops option parsing;
									// pairs collected before it are still acknowledged.
									rollOver = int.Parse(value);
									options.Add(option);
									options.Add(value);
								}
								else if (option.ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
									// The client's value is echoed as sent unless the source is
									// opened from a path further down, where it is replaced by the
									// size figure.
									sizeRequested = true;
									
									options.Add(option);
									options.Add(value);
								}
								else if (option.ToLower(CultureInfo.InvariantCulture).Equals("timeout")) {
									if (!this.ignoreClientTimeout) {
										timeout = int.Parse(value);

										options.Add(option);
										options.Add(value);
									}
								}
							}
							catch (Exception ex) {
								this.et(124, "Failed to read options：" + XUZ.w(ex));
								break;
							}
						}

						// Only an existing entry that has D set but vlo still null is restarted;
						// any other existing entry for this host and port makes the RRQ be
						// ignored.
						string connId = this.GetConnectionId(host, port);
						if (this.connections.ContainsKey(connId)) {
							UEj pending = (UEj) XXa.J(this.connections, connId);
							if (pending == null || pending.D == null || pending.vlo != null) {
								this.LogInfo(connId, "Ignore [RRQ] packet because the connection already be connected.");
								return;
							}
							// the client repeated its request before any data was sent (its OACK was lost): start it over
							this.CloseConnection(connId, 0, "Request repeated.");
						}
						this.LogPacket(connId, false, "[RRQ]", data);
						// Passed as a one-element array so FireConnectionRequest handlers can set
						// it to false to refuse. A read request is reported with direction 0 here,
						// but StartTransfer below gets direction 1.
						bool[] accept = { true };
						this.x(host, port, remoteFile, mode, 0, accept);
						if (!accept[0]) {
							this.SendError(host, port, 0, "server refuse the client");
						}
						else {
							// The connection gets the clamped block size, the rollover and the
							// client timeout, which is -1 when absent or ignored.
							UEj conn = new UEj(connId, host, port, 
								this.ResolveLocalPath(remoteFile),
								null, null, remoteFile, mode, true, blockSize, rollOver, timeout);
							XXa.o(this.connections, connId, conn);
							this.U(connId, 0, "OK");
						
							this.LogInfo(connId, "[CONNECTED] OK");
							this.m(connId, 1);

							// Source choice: a non-empty K() is wrapped in XRa; otherwise C() is
							// used when set; otherwise the path from g() is opened, and an empty
							// path or an IOException answers with error 1 and closes with 126.
							if (conn.K() == null || conn.K().Length == 0) {
								if (conn.C() == null) {
									if (conn.g().Length == 0) {
										this.SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
										this.CloseConnection(connId, 126, "A valid local file must be provided for RRQ operations.");
										return;
									}
									try {
										conn.D = new XXo(new XRU(conn.g()));
									}
									catch (IOException) {
										this.SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
										this.CloseConnection(connId, 126, "A valid local file must be provided for RRQ operations.");
										return;
									}								

									if (sizeRequested) {
										// options holds names at even indexes and values at odd
										// ones, hence the step of 2 and the write at index + 1.
										string fileSize = new XXN(conn.g()).b().ToString() ?? "";

										for (int index = 0; index < options.Count; index += 2) {
											if (((string) options[index]).ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
												options.F(fileSize, index + 1);
												break;
											}
										}
									}								
								}
								else {
									conn.D = conn.C();
								}
							}
							else {
								conn.D = new XRa(conn.K());
							}
							// Any failure here is swallowed; c then keeps its prior value, and
							// SendNextBlock reports -1 percent whenever c is not positive.
							try {
								conn.c = conn.D.YL();
							}
							catch (Exception) {
							}

							// With options, the first DATA waits for the client's ACK of block 0.
							// SetIdleDeadline makes vln equal y, so if that ACK never arrives, the
							// resend loop ends the transfer with Timeout instead of resending the
							// OACK.
							if (options.Count > 0) {
								this.SendOptionAck(conn, host, port, options);
								this.SetIdleDeadline(conn);
							}
							else {
								// With no options accepted, the first DATA block is sent at once.
								this.SendNextBlock(conn, false);
							}
						}
						break;
					}
						
					// WRQ
					case (0x0002): {
						string remoteFile = this.ReadString(this.inPacket); // remote filename
						string mode = this.ReadString(this.inPacket); // transfer mode
						
						int blockSize = this.defaultBlockSize;         // default block size
						int rollOver = this.defaultRollOver; // default roll over
						int timeout = -1;              // default time out
						
						XXw options = new XXw();

						while (this.inPacket.V() > 0) {
							try {
								string option = this.ReadString(this.inPacket); // option
								string value = this.ReadString(this.inPacket); // value
								
								if (option.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
									try {
										blockSize = int.Parse(value);
										if (blockSize < 8) {
											blockSize = this.defaultBlockSize;
											continue;
										}
										if (blockSize > 65464) {
											blockSize = 65464;
											value = "65464";
										}
										options.Add(option);
										options.Add(value);
									}
									catch (Exception) {
										// ignore
									}
								}
								else if (option.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
									rollOver = int.Parse(value);
									options.Add(option);
									options.Add(value);
								}
								else if (option.ToLower(CultureInfo.InvariantCulture).Equals("timeout")) {
									if (!this.ignoreClientTimeout) {
										timeout = int.Parse(value);

										options.Add(option);
										options.Add(value);
									}
								}
							}
							catch (Exception ex) {
								this.et(124, "Failed to read options：" + XUZ.w(ex));
								break;
							}
						}
						
						// Unlike RRQ, any existing entry for this host and port makes a repeated
						// WRQ be ignored.
						string connId = this.GetConnectionId(host, port);
						if (this.connections.ContainsKey(connId)) {
							this.LogInfo(connId, "Ignore [WRQ] packet because the connection already be connected.");
							return;
						}
						this.LogPacket(connId, false, "[WRQ]", data);
						bool[] accept = { true };
						// Direction 1 marks a write request here, while StartTransfer below
						// reports it with direction 0.
						this.x(host, port, remoteFile, mode, 1, accept);
						if (!accept[0]) {
							this.SendError(host, port, 0, "server refuse the client");
						}
						else {
							UEj conn = new UEj(connId, host, port, this.ResolveLocalPath(remoteFile), null, null, remoteFile, mode, false, blockSize, rollOver, timeout);
							XXa.o(this.connections, connId, conn);
							this.U(connId, 0, "OK");
						
							this.LogInfo(connId, "[CONNECTED] OK");
							this.m(connId, 0);
						
							// Sink choice: x() when set; otherwise the path from g() is opened
							// with XRX, and an empty path or an IOException gets error 1 and close
							// code 126.
							if (conn.x() == null) {
								if (conn.g().Length == 0) {
									this.SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
									this.CloseConnection(connId, 126, "A valid local file must be provided for WRQ operations.");
									return;
								}
								try {
									conn.E = new XRX(conn.g());
								}
								catch (IOException) {
									this.SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
									this.CloseConnection(connId, 126, "A valid local file must be provided for WRQ operations.");
									return;
								}
							}
							else {
								conn.E = conn.x();
							}
							// Each accepted DATA renews this deadline; because vln equals y,
							// silence for (maxRetries + 1) intervals ends the upload with Timeout.
							this.SetIdleDeadline(conn);

							// Answers either with an OACK of the accepted options or, when there
							// are none, with ACK 0 to invite the first DATA.
							if (options.Count > 0) {
								this.SendOptionAck(conn, host, port, options);
							}
							else {
								this.SendAck(host, port, 0);
							}
						}

						break;
					}
						
					// DATA
					case (0x0003): {
						string connId = this.GetConnectionId(host, port);
						int block = (int) (this.inPacket.kJ(2) & 0xFFFFFFFF);
						byte[] blockData = this.inPacket.T();

						// DATA from a client with no entry gets error 0 rather than being silently
						// dropped.
						if (!this.connections.ContainsKey(connId)) {
							this.LogInfo(connId, "Ignore [DATA]<" + block + "> packet because the connection does not exist.");
							this.SendError(host, port, 0, "the connection does not exist");
							return;
						}
					
						this.LogPacket(connId, false, "[DATA]<" + block + ">", data);
						UEj conn = (UEj) XXa.J(this.connections, connId);

						try {
							// The expected block is Q + 1, or W once Q is 0xFFFF, matching
							// IncrementBlock. With Q at 4, a repeated block 4 is ACKed again and
							// not written, which covers a lost ACK.
							if (block != (conn.Q == 0xFFFF ? conn.W : conn.Q + 1)) {
								this.et(124, "[" + connId + "] Ignore duplicate block <" + block + "> on the connection");
								this.SendAck(host, port, block);
								break;
							}

							// The write comes before the ACK, so a failing write never gets
							// acknowledged; the catch sends error 0 and closes with 128.
							conn.E.GZ(blockData);

							this.SendAck(host, port, block);
						
							this.IncrementBlock(conn);
							this.SetIdleDeadline(conn);
							// Progress counts the earlier full blocks plus this one: block 3
							// holding 100 bytes, with A() at 512, gives 2 * 512 + 100 = 1124.
							this.Rt(connId, 0, (block-1) * conn.A() + blockData.Length,
								-1, blockData);

							// A block shorter than A() ends the upload after its ACK; with 512, a
							// 511-byte or empty block closes the connection with status 0.
							if (blockData.Length < conn.A()) {
								this.CloseConnection(connId, 0, "OK");
							}
						}
						catch (Exception ex) {
							string message = "[" + connId + "] Failed to write file: " + XUZ.w(ex);
							this.SendError(host, port, 0, message);
							this.CloseConnection(connId, 128, message);
							return;
						}
					
						break;
					}

					// ACK
					case (0x0004): {	
						string connId = this.GetConnectionId(host, port);
						int block = (int) (this.inPacket.kJ(2) & 0xFFFFFFFF);

						if (this.connections.ContainsKey(connId)) {
							this.LogPacket(connId, false, "[ACK]<" + block + ">", data);
						
							UEj conn = (UEj) XXa.J(this.connections, connId);
						
							// An ACK for the current block moves on: block 0 with nothing sent yet
							// starts the download after an OACK, and a current block shorter than
							// A() means the final block was acknowledged.
							if (block == conn.Q) { // confirm
								if (block == 0 && conn.vlo == null) {
									// first request only
									this.SendNextBlock(conn, false);
								}
								else {
									if (conn.vlo.Length < conn.A()) {
										// this is terminating packet, end

										this.CloseConnection(connId, 0, "OK");
									}
									else {
										this.SendNextBlock(conn, false);
									}
								}
							}
							else if (block == conn.Q - 1) {
								// previous ack, maybe the last ack packet lost
								// try to resend current data packet
							
								this.LogInfo(conn.vlm, "resend the [DATA]<" + conn.Q + "> packet (previous ACK is received again)...");
							
								string remoteHost = conn.h();
								int remotePort = conn.r();
								this.SendDataPacket(remoteHost, remotePort, conn.Q, conn.vlo);
							
							}
							// else ignore ack
						}
						else {
							this.LogInfo(connId, "Ignore [ACK] packet because the connection does not exist.");
						}
					
						break;
					}

					// ERROR
					case (0x0005): {
						string connId = this.GetConnectionId(host, port);

						int errorCode = this.inPacket.w();
					
						// When a single byte remains, it is consumed so the message falls back to
						// the standard text for the code; otherwise the zero-terminated message is
						// read.
						if (this.inPacket.V() == 1) this.inPacket.r(1);
						string message = (this.inPacket.V() == 0) ? this.GetErrorMessage(errorCode) : this.ReadString(this.inPacket);
					
						if (this.connections.ContainsKey(connId)) {
							this.LogPacket(connId, false, "[ERROR]", data);
						
							this.CloseConnection(connId, errorCode, message);
						}
						else {
							this.LogInfo(connId, "Ignore [ERROR] packet because the connection does not exist.");
						}
					
						break;
					}
				}
			}

		}

		/// <summary>
		/// Returns localDir joined with the request only when the full path stays under the full
		/// base directory. With localDir "files", a request for "../x.txt" or for an absolute path
		/// elsewhere yields empty, as does any exception from path parsing. The prefix gets a
		/// trailing separator so "files2" does not count as inside "files", and the comparison
		/// ignores case. The result keeps localDir as given, so it stays relative when localDir is.
		/// </summary>
		private string ResolveLocalPath(string remoteFile) {
			try {
				string baseDir = Path.GetFullPath(string.IsNullOrEmpty(this.localDir) ? "." : this.localDir);
				string fullPath = Path.GetFullPath(Path.Combine(baseDir, remoteFile));
				string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
				if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
					return "";
				}
				return Path.Combine(this.localDir ?? "", remoteFile);
			}
			catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// The id is the hash of "host:port", made non-negative by the mask and written in decimal;
		/// a hash of -1 becomes "4294967295".
		/// </summary>
		private string GetConnectionId(string host, int port) {
			unchecked {
				return ((host + ":" + port).GetHashCode() & 0xFFFFFFFF).ToString() ?? "";
			}
		}
		
		/// <summary>
		/// Does nothing for an unknown id, so a second close of the same id has no effect.
		/// EndTransfer fires first, the streams are closed next, and nonzero codes raise an error
		/// event; the entry is then removed and Disconnected fires.
		/// </summary>
		private void CloseConnection(string connId, int errorCode, string description) {
			lock (this.wgj()) {
				if (this.connections.ContainsKey(connId)) {
					UEj conn = (UEj) XXa.J(this.connections, connId);
					
					// vlp keeps the description only for failures; status 0 clears it.
					conn.vlp = errorCode == 0 ? "" : description;
					this.T(connId, conn.i() ? 1 : 0);
					
					// The finally clears D even when YM throws, and E below follows the same
					// pattern.
					if (conn.D != null && (conn.C() == null || this.closeStreamAfterTransfer)) {
						try {
							try {
								conn.D.YM();
							}
							catch (Exception) {
								// ignore
							}
						}
						finally {
							conn.D = null;
						}
					}
					if (conn.E != null && (conn.x() == null || this.closeStreamAfterTransfer)) {
						try {
							try {
								conn.E.YM();
							}
							catch (Exception) {
								// ignore
							}
						}
						finally {
							conn.E = null;
						}
					}
					if (errorCode != 0) {
						this.et(errorCode, "[" + connId + "] Error: " + description);
					}
								
					// Removed before Disconnected fires, so handlers of that event no longer find
					// the id in the table that q() returns.
					this.connections.Remove(connId);
					this.g(connId, errorCode, description);
					this.LogInfo(connId, "[DISCONNECT] " + description);
				}
			}
		}
		
		/// <summary>
		/// ERROR carries opcode 5, the code and a zero-terminated message; host and port go to aQ
		/// and sN before the bytes are passed to r.
		/// </summary>
		private void SendError(string host, int port, int errorCode, string message) {
			lock (this.wgj()) {
				this.outPacket.Dj();
				this.outPacket.kE(0x0005);
				this.outPacket.kE(errorCode);
				this.WriteString(this.outPacket, message);
				
				this.aQ(host);
				this.sN(port);
				
				this.r(this.outPacket.b());
				this.LogPacket(this.GetConnectionId(host, port), true, "[ERROR]", this.outPacket.b());
			}
		}
		
		/// <summary>
		/// ACK carries only opcode 4 and the block number.
		/// </summary>
		private void SendAck(string host, int port, int block) {
			lock (this.wgj()) {
				this.outPacket.Dj();
				this.outPacket.kE(0x0004);
				this.outPacket.kE(block);
				
				this.aQ(host);
				this.sN(port);
				
				this.r(this.outPacket.b());
				this.LogPacket(this.GetConnectionId(host, port), true, "[ACK]<" + block + ">", this.outPacket.b());
			}
		}

		/// <summary>
		/// With resend false, reads the next chunk into vlo and sends it under the next block
		/// number; with resend true, repeats vlo unchanged unless the give-up point has been
		/// reached. With maxRetries 3, retryTimeout 5 and no client timeout: sent at 0, vln is 5000
		/// and y is 20000; resends near 5000, 10000 and 15000 push vln to 20000, and the next poll
		/// closes with Timeout, after three resends.
		/// </summary>
		private void SendNextBlock(UEj conn, bool resend) {
			lock (this.wgj()) {
				string host = conn.h();
				int port = conn.r();

				// The buffer is sized once from A(); a short read replaces it with a shorter copy,
				// and the ACK handler takes that shorter length as the sign of the final block.
				if (conn.vlo == null)
					conn.vlo = new byte[conn.A()];
					
				if (!resend) {
					try {
						int read = conn.D.Gs(conn.vlo);
						if (read < conn.vlo.Length)
							conn.vlo = XUq.C(conn.vlo, 0, read);

						this.IncrementBlock(conn);
						this.SendDataPacket(host, port, conn.Q, conn.vlo);

						// vln schedules the next resend one interval ahead, and y is the give-up
						// point (maxRetries + 1) intervals ahead.
						conn.vln = XXY.h() + (((conn.d > 0) ? conn.d : this.V()) * 1000);

						if (conn.d > 0) {
							conn.y = XXY.h() + ((this.J() + 1) * conn.d * 1000);
						}
						else {
							conn.y = XXY.h() + ((this.J() + 1) * this.V() * 1000);
						}

						conn.I = 1;
						conn.f += read;

						// Percent is 100 * f / c, so 1024 of 4096 gives 25, or -1 when c is not
						// positive.
						this.Rt(conn.vlm, 1, conn.f, 
							(conn.c > 0) ? (int) ((100 * conn.f) / conn.c) : -1, 
							conn.vlo);
					}
					catch (Exception ex) {
						// A read failure sends error 0 to the client and closes with 129.
						string message = 
							"[" + conn.vlm + "] Failed to read file: " + XUZ.w(ex);
							
						this.SendError(host, port, 0, message);
						this.CloseConnection(conn.vlm, 129, message);
					}
				}
				else {
					if (conn.vln >= conn.y) {
						this.SendError(host, port, 0, "Timeout.");
						this.CloseConnection(conn.vlm, 124, "Timeout.");
						return;
					}
					this.LogInfo(conn.vlm, "resend the [DATA]<" + conn.Q + "> packet (ACK is not received)...");

					this.SendDataPacket(host, port, conn.Q, conn.vlo);

					conn.vln = XXY.h() + (((conn.d > 0) ? conn.d : this.V()) * 1000);
				}
			}
		}

		/// <summary>
		/// OACK is opcode 6 followed by every accepted name and value as zero-terminated strings,
		/// in the order they were collected.
		/// </summary>
		private void SendOptionAck(UEj conn, string host, int port, XXw options) {
			lock (this.wgj()) {
				string optionText = "";
				this.outPacket.Dj();
				this.outPacket.kE(0x0006);
				for (int index = 0; index < options.Count; index++) {
					this.WriteString(this.outPacket, (string) options[index]);
					optionText += options[index] + " ";
				}
				this.aQ(host);
				this.sN(port);
				this.r(this.outPacket.b());
				this.LogPacket(this.GetConnectionId(host, port), true, "[OACK]", this.outPacket.b());
			}
		}

		/// <summary>
		/// DATA is opcode 3, the block number, then the raw block bytes with no terminator.
		/// </summary>
		private void SendDataPacket(string host, int port, int block, byte[] blockData) {
			lock (this.wgj()) {
				this.outPacket.Dj();
				this.outPacket.kE(0x0003);
				this.outPacket.kE(block);
				this.outPacket.w(blockData);
				
				this.aQ(host);
				this.sN(port);
				
				this.r(this.outPacket.b());
				this.LogPacket(this.GetConnectionId(host, port), true, "[DATA]<" + block + ">", this.outPacket.b());
			}
		}

		/// <summary>
		/// Sets vln equal to y, so the next time the resend loop reaches this connection it finds
		/// vln &gt;= y and closes it with Timeout. It is used while waiting on the client, not
		/// after sending data.
		/// </summary>
		private void SetIdleDeadline(UEj conn) {
			int interval = (conn.d > 0) ? conn.d : this.V();
			conn.y = XXY.h() + ((this.J() + 1) * interval * 1000);
			conn.vln = conn.y;
		}

		/// <summary>
		/// Block numbers run up to 0xFFFF and then restart at W.
		/// </summary>
		private void IncrementBlock(UEj conn) {
			conn.Q += 1;
			if (conn.Q > (0xFFFF)) {
				conn.Q = conn.W;
			}
		}

		/// <summary>
		/// Scans from the current position for a zero byte, reads the bytes before it, skips the
		/// terminator, then decodes with XUq.bk.
		/// </summary>
		private string ReadString(UvN packet) {
			int length = 0;
			int start = packet.F();
			while (packet.E(start + length) != 0) length++;

			byte[] bytes = packet.kp(length);
			packet.r(1);

			return XUq.bk(bytes);
		}

		/// <summary>
		/// Mirror of ReadString: the encoded bytes followed by one zero byte.
		/// </summary>
		private void WriteString(UvN packet, string value) {
			byte[] bytes = XUq.bo(value);
			packet.w(bytes);
			packet.z(0);
		}

		private void LogInfo(string connId, string message) {
			this.w(connId, 1, message, "Info");
		}
		
		/// <summary>
		/// Packet traces use log level 3 and type PITrail, with a direction word, the byte count
		/// and XUM's dump of the bytes.
		/// </summary>
		private void LogPacket(string connId, bool outgoing, string label, byte[] packet) {
			XUM dump = new XUM();
			dump.Dy(packet);
			this.w(connId, 3, label + (outgoing ? " Send " : " Recv ") + 
				packet.Length + " bytes\r\n" + dump.o(), "PITrail");
		}

		// resending thread

		private void StartResendThread() {
			// Starts at most one thread; ResendLoop clears the field in its finally, so a later
			// activation can start a new one.
			lock (this.wgj()) {
				if (this.resendThread == null) {
					this.resendThread = new Thread(this.ResendLoop);
					this.resendThread.IsBackground = this.tkl;
					this.resendThread.Name = "TFTPServer-Resender-Thread";
					this.resendThread.Start();

					this.LogInfo("", "start sender thread.");
				}
			}
		}
		/// <summary>
		/// While Gu() is true, takes the wgj() lock every 500 ms and resends for each connection
		/// whose vln is positive and has been reached; a vln of 0 is never acted on.
		/// </summary>
		private void ResendLoop() {
		
			try {
				while (this.Gu()) {
					lock (this.wgj()) {
						IEnumerator keys = XXa.Ov(this.connections);
						while (keys.MoveNext()) {
							object key = keys.Current;
						
							UEj conn
								= null;
							try {
								// A failed lookup leaves conn null, and that key is skipped.
								conn = (UEj) XXa.J(this.connections, key);
							}
							catch (Exception) {}
						
							if (conn != null && conn.vln > 0) {
								if (XXY.h() >= conn.vln) {
									this.SendNextBlock(conn, true);
								}
							}
						}
					}
					try {
						Thread.Sleep(500);
					}
					catch (Exception) {}
				}
			}
			finally {
				this.resendThread = null;
				this.LogInfo("", "stop sender thread.");
			}
		}

		/// <summary>
		/// Text for codes 0 to 7, used when an ERROR packet carries no message.
		/// </summary>
		private string GetErrorMessage(int errorCode) {
			switch (errorCode) {
				case (0x0000): { return "Not defined."; }
				case (0x0001): { return "File not found."; }
				case (0x0002): { return "Access violation."; }
				case (0x0003): { return "Disk full or allocation exceeded."; }
				case (0x0004): { return "Illegal TFTP operation."; }
				case (0x0005): { return "Unknown transfer ID."; }
				case (0x0006): { return "File already exists."; }
				case (0x0007): { return "No such user."; }
				default: { return "Unknown."; }
			}
		}

		// protocol

		public override void uM(bool active) {
			// The thread is started only on activation; after deactivation ResendLoop exits on its
			// own once Gu() is false.
			base.uM(active);
			if (active) this.StartResendThread();
		}

		/// <summary>
		/// Handles three extra settings: when J() is true the current value is returned as text,
		/// otherwise the new value is stored and an empty string returned. Any other name goes to
		/// the base class.
		/// </summary>
		protected internal override string Ys(XUL setting) {
			if (setting.N("DefaultRollOverNumber")) {
				if (setting.J()) return this.defaultRollOver.ToString() ?? "";
				this.defaultRollOver = setting.l();
			}
			else if (setting.N("CloseStreamAfterTransfer")) {
				if (setting.J()) return this.closeStreamAfterTransfer.ToString() ?? "";
				this.closeStreamAfterTransfer = setting.b();
			}
			else if (setting.N("IgnoreClientTimeout")) {
				if (setting.J()) return this.ignoreClientTimeout.ToString() ?? "";
				this.ignoreClientTimeout = setting.b();
			}
			else {
			  return base.Ys(setting);
			}

			return "";
		}

		// events

		public void U(string connectionId, int statusCode, string description) {
			// Each event helper forwards to the owner's Fire method and does nothing when owner is
			// null; for x, the shared accept array is how a refusal reaches HandlePacket.
			if (this.owner != null) this.owner.FireConnected(connectionId, statusCode, description);
		}
		public void x(string remoteHost, int remotePort, string fileName, string transferMode, int direction, bool[] accept) {
			if (this.owner != null) this.owner.FireConnectionRequest(remoteHost, remotePort, fileName, transferMode, direction, accept);
		}
		public void g(string connectionId, int statusCode, string description) {
			if (this.owner != null) this.owner.FireDisconnected(connectionId, statusCode, description);
		}
		public override void et(int errorCode, string description) {
			if (this.owner != null) this.owner.FireError(errorCode, description);
		}
		public void m(string connectionId, int direction) {
			if (this.owner != null) this.owner.FireStartTransfer(connectionId, direction);
		}
		public void Rt(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (this.owner != null) this.owner.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
		}
		public void T(string connectionId, int direction) {
			if (this.owner != null) this.owner.FireEndTransfer(connectionId, direction);
		}
		public void w(string connectionId, int logLevel, string message, string logType) {
			if (this.owner != null) this.owner.FireLog(connectionId, logLevel, message, logType);
		}
	}
}
