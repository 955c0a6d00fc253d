/*
 * Serves TFTP-style reads and writes. Bv hands each incoming packet to ProcessPacket, which
 * decodes it under the xtx lock and keeps one MSP per client host:port in the connections table.
 * Reads come from in-memory bytes, a caller stream or a local file and go out one block per
 * acknowledgement; writes are stored block by block and each is acknowledged. A background thread,
 * started when the component is activated, resends unacknowledged data and ends connections that
 * pass their deadline. Every event is forwarded to the owning MgI when one is set.
 */
namespace ipw240P {
using System;
using System.Collections;
using System.IO;

	internal sealed class MSk : eMS {
		private MgI owner = null;
		
		/// <summary>
		/// These two values set the deadlines. Each wait is resendTimeout*1000, or the client's
		/// timeout option when one was accepted, and the overall deadline allows u()+1 such waits.
		/// </summary>
		private int maxRetries = 3;
		private int resendTimeout = 5;
		private int defaultBlockSize = 512;
		private int defaultRollOver = 0;

		/// <summary>
		/// Keys come from GetConnectionId and values are MSP objects. Entries are added only for
		/// accepted read or write requests and removed only by Disconnect.
		/// </summary>
		private Hashtable connections = new Hashtable();
		/// <summary>
		/// Both packets are reused for every receive and send, which is why every use of them holds
		/// xtx; the resend thread sends through outPacket too.
		/// </summary>
		private MHx inPacket = new MHx();
		private MHx outPacket = new MHx();
		private string localDir = "";
		/// <summary>
		/// When this is false, Disconnect leaves caller-supplied streams open. Streams the server
		/// opened itself are always closed.
		/// </summary>
		private bool closeStreamAfterTransfer = true;
		private System.Threading.Thread resendThread = null;
		private bool ignoreClientTimeout = false;


		public MSk (object parent, object context) : base (parent, context) {
			if (parent is MgI) {
				owner = (MgI)parent;
			}
			LK(69);
		}


		public void k() {
			vv(true);
		}

		public void V() {
			vv(false);
		}

		public bool A() {
			return OK();
		}

		public int u() {
			return maxRetries;
		}
		
		public void vH(int value) {
			maxRetries=value;
		}

		public int Y() {
			return this.resendTimeout;
		}

		public void vG(int value) {
			this.resendTimeout=value;
		}
		
		public string F() {
			return localDir;
		}

		public void vr(string value) {
			localDir=value;
		}

		public Hashtable o() {
			return this.connections;
		}


		/// <summary>
		/// Exceptions thrown while processing go to Sp instead of escaping to the caller that
		/// delivered the packet.
		/// </summary>
		public override void Bv(byte[] data, string host, int port) {
			try {
				ProcessPacket(data, host, port);
			} catch(System.Exception ex) {
				Sp(ex);
			}
		}


		/// <summary>
		/// Dispatches on the opcode read by s(): 1 read request, 2 write request, 3 data, 4
		/// acknowledgement, 5 error. Any other opcode matches no case and is dropped.
		/// </summary>
		private void ProcessPacket(byte[] data, string host, int port) {
			lock(xtx) {
				inPacket.g(data);
				inPacket.X();
				switch(inPacket.s()) {
					case 1 :
						string fileName = ReadString(inPacket);
						string mode = ReadString(inPacket);
						int blockSize = defaultBlockSize;
						int rollOver = defaultRollOver;
						int clientTimeout = -1;
						bool sizeRequested = false;
						eaa options = new eaa();
						// Options arrive as name/value string pairs until h() reports no bytes
						// left. Only recognised options are echoed back later in the option
						// acknowledgement.
						while(inPacket.h() > 0) {
							try {
								string optionName = ReadString(inPacket);
								string optionValue = ReadString(inPacket);
								if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize")) {
									try {
										blockSize = int.Parse(optionValue);
										// For example, blksize 7 falls back to the default of 512
										// and is not echoed, while blksize 70000 is clamped to
										// 65464 and echoed as "65464". A non-numeric value is
										// swallowed by the inner catch, which drops the option.
										if(blockSize < 8) {
											blockSize = defaultBlockSize;
											continue;
										}
										if(blockSize > 65464) {
											blockSize = 65464;
											optionValue = "65464";
										}
										options.Add((object)optionName);
										options.Add((object)optionValue);
									} catch(System.Exception) {}
								} else if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover")) {
									// A non-numeric rollover or timeout value throws into the
									// outer catch. That raises error 124 and stops reading further
									// options, but keeps the ones already gathered.
									rollOver = int.Parse(optionValue);
									options.Add((object)optionName);
									options.Add((object)optionValue);
								} else if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize")) {
									sizeRequested = true;
									options.Add((object)optionName);
									options.Add((object)optionValue);
								} else if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
									clientTimeout = int.Parse(optionValue);
									options.Add((object)optionName);
									options.Add((object)optionValue);
								}
							} catch(System.Exception ex) {
								FireError(124, "Failed to read options：" + euS.R(ex));
								break;
							}
						}
						string connectionId = GetConnectionId(host, port);
						MSP pending = this.connections.ContainsKey(connectionId) ? (MSP)euI.q(connections, connectionId) : null;
						// A second request from the same endpoint is ignored once data has been
						// sent (C set) or no read stream exists. Otherwise the earlier, still-idle
						// connection is dropped and the request is handled again.
						if(this.connections.ContainsKey(connectionId) && (pending == null || pending.wxt == null || pending.C != null)) {
							LogInfo(connectionId, "Ignore [RRQ] packet because the connection already be connected.");
						} else {
							// the client repeated its request before any data was sent (its OACK was lost): start it over
							if(pending != null) Disconnect(connectionId, 0, "Request repeated.");
							LogPacket(connectionId, false, "[RRQ]", data);
							bool[] accepted = { true };
							// The request event can clear accepted[0] to refuse the client; the
							// client then gets error 0 and no connection is stored.
							X(host, port, fileName, mode, 0, accepted);
							if(!accepted[0]) {
								SendError(host, port, 0, "server refuse the client");
							} else {
								// ResolveLocalPath returns an empty string for names that leave
								// the base directory, and the empty path is then treated as a
								// missing file.
								MSP connection = new MSP(connectionId, host, port, ResolveLocalPath(fileName), null, null, fileName, mode, true, blockSize, rollOver, clientTimeout);
								euI.V(connections, connectionId, connection);
								u(connectionId, 0, "OK");
								LogInfo(connectionId, "[CONNECTED] OK");
								Dr(connectionId, 1);
								// These checks run after u and Dr have raised their events. The
								// source is chosen in order: non-empty in-memory bytes from s(),
								// then the stream from l(), then the local file named by g().
								if(connection.s() == null || connection.s().Length == 0) {
									if(connection.l() == null) {
										if(connection.g().Length == 0) {
											SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
											Disconnect(connectionId, 126, "A valid local file must be provided for RRQ operations.");
											return;
										} else {
											try {
												connection.wxt = (eax)(Stream)new ear(new eag(connection.g()));
											} catch(IOException) {
												SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
												Disconnect(connectionId, 126, "A valid local file must be provided for RRQ operations.");
												return;
											}
											// The echoed tsize value is replaced by the actual
											// file length, but only when the server opens the file
											// itself.
											if(sizeRequested) {
												string fileSize = new eaV(connection.g()).k() + "";
												for(int i = 0;i < options.Count;i+=2) {
													if(((string)options[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize")) {
														options.l(fileSize, i+1);
														break;
													}
												}
											}
										}
									} else {
										connection.wxt = connection.l();
									}
								} else {
									connection.wxt = new eaI(connection.s());
								}
								try {
									// G feeds the percent-done figure. If WK throws, G stays 0 and
									// SendData reports -1 as the percentage.
									connection.G = (int)connection.wxt.WK();
								} catch(System.Exception) {}
								// When options were accepted, the first data block waits for the
								// client's ACK of block 0 (case 4). The deadline is armed so that
								// a silent client times out.
								if(options.Count > 0) {
									RefreshWriteTimeout(connection);
									SendOptionAck(connection, host, port, options);
								} else {
									SendData(connection, false);
								}
							}
						}
						break;
					case 2 :
						string writeFileName = ReadString(inPacket);
						string writeMode = ReadString(inPacket);
						int writeBlockSize = defaultBlockSize;
						int writeRollOver = defaultRollOver;
						int writeClientTimeout = -1;
						eaa writeOptions = new eaa();
						while(inPacket.h() > 0) {
							try {
								string optionName = ReadString(inPacket);
								string optionValue = ReadString(inPacket);
								if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize")) {
									try {
										writeBlockSize = int.Parse(optionValue);
										if(writeBlockSize < 8) {
											writeBlockSize = defaultBlockSize;
											continue;
										}
										if(writeBlockSize > 65464) {
											writeBlockSize = 65464;
											optionValue = "65464";
										}
										writeOptions.Add((object)optionName);
										writeOptions.Add((object)optionValue);
									} catch(System.Exception) {}
								} else if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover")) {
									writeRollOver = int.Parse(optionValue);
									writeOptions.Add((object)optionName);
									writeOptions.Add((object)optionValue);
								} else if(optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
									writeClientTimeout = int.Parse(optionValue);
									writeOptions.Add((object)optionName);
									writeOptions.Add((object)optionValue);
								}
							} catch(System.Exception ex) {
								FireError(124, "Failed to read options：" + euS.R(ex));
								break;
							}
						}
						string writeConnectionId = GetConnectionId(host, port);
						// Unlike a read request, any existing entry for this endpoint causes the
						// write request to be ignored. The tsize option is not recognised here.
						if(this.connections.ContainsKey(writeConnectionId)) {
							LogInfo(writeConnectionId, "Ignore [WRQ] packet because the connection already be connected.");
						} else {
							LogPacket(writeConnectionId, false, "[WRQ]", data);
							bool[] writeAccepted = { true };
							X(host, port, writeFileName, writeMode, 1, writeAccepted);
							if(!writeAccepted[0]) {
								SendError(host, port, 0, "server refuse the client");
							} else {
								MSP writeConnection = new MSP(writeConnectionId, host, port, ResolveLocalPath(writeFileName), null, null, writeFileName, writeMode, false, writeBlockSize, writeRollOver, writeClientTimeout);
								euI.V(connections, writeConnectionId, writeConnection);
								u(writeConnectionId, 0, "OK");
								LogInfo(writeConnectionId, "[CONNECTED] OK");
								Dr(writeConnectionId, 0);
								if(writeConnection.e() == null) {
									if(writeConnection.g().Length == 0) {
										SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
										Disconnect(writeConnectionId, 126, "A valid local file must be provided for WRQ operations.");
										return;
									} else {
										try {
											writeConnection.I = new eaL(writeConnection.g());
										} catch(IOException) {
											SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
											Disconnect(writeConnectionId, 126, "A valid local file must be provided for WRQ operations.");
											return;
										}
									}
								} else {
									writeConnection.I = writeConnection.e();
								}
								// Armed before replying, and re-armed after every data block, so
								// this acts as an idle timeout: when it expires, the resend thread
								// reaches SendData's timeout branch.
								RefreshWriteTimeout(writeConnection);
								if(writeOptions.Count > 0) {
									SendOptionAck(writeConnection, host, port, writeOptions);
								} else {
									SendAck(host, port, 0);
								}
							}
						}
						break;
					case 3 :
						string dataConnectionId = GetConnectionId(host, port);
						int dataBlock = (int)(inPacket.hR(2) & 0xFFFFFFFF);
						byte[] blockData = inPacket.g();
						if(!this.connections.ContainsKey(dataConnectionId)) {
							LogInfo(dataConnectionId, "Ignore [DATA]<" + dataBlock + "> packet because the connection does not exist.");
							SendError(host, port, 0, "the connection does not exist");
						} else {
							LogPacket(dataConnectionId, false, "[DATA]<" + dataBlock + ">", data);
							MSP dataConnection = (MSP)euI.q(connections, dataConnectionId);
							try {
								// The expected block is wxs+1, except after 65535, when it is W.
								// With wxs at 4 only block 5 is written; any other number is
								// re-acknowledged without writing, which covers a client whose
								// earlier ACK was lost.
								if(dataBlock != (dataConnection.wxs == 65535 ? dataConnection.W : dataConnection.wxs + 1)) {
									FireError(124, "[" + dataConnectionId + "] Ignore duplicate block <" + dataBlock + "> on the connection");
									SendAck(host, port, dataBlock);
									break;
								}
								dataConnection.I.xj(blockData);
								SendAck(host, port, dataBlock);
								IncrementBlock(dataConnection);
								RefreshWriteTimeout(dataConnection);
								// The reported offset assumes full-size blocks before this one.
								// Block 3 of 100 bytes with a block size of 512 gives 2*512+100 =
								// 1124.
								n(dataConnectionId, 0, (dataBlock - 1) * dataConnection.X() + blockData.Length, -1, blockData);
								// A block shorter than the negotiated size ends the transfer. A
								// file whose length is an exact multiple of the block size ends
								// with a zero-length block.
								if(blockData.Length < dataConnection.X()) {
									Disconnect(dataConnectionId, 0, "OK");
								}
							} catch(System.Exception ex) {
								String message = "[" + dataConnectionId + "] Failed to write file: " + euS.R(ex);
								SendError(host, port, 0, message);
								Disconnect(dataConnectionId, 128, message);
								return;
							}
						}
						break;
					case 4 :
						string ackConnectionId = GetConnectionId(host, port);
						int ackBlock = (int)(inPacket.hR(2) & 0xFFFFFFFF);
						if(this.connections.ContainsKey(ackConnectionId)) {
							LogPacket(ackConnectionId, false, "[ACK]<" + ackBlock + ">", data);
							MSP ackConnection = (MSP)euI.q(connections, ackConnectionId);
							// An ACK for the current block either starts sending after the option
							// acknowledgement (block 0 with no data yet), finishes the transfer
							// when the last block sent was short, or sends the next block.
							if(ackBlock == ackConnection.wxs) {
								if(ackBlock == 0 && ackConnection.C == null) {
									SendData(ackConnection, false);
								} else if(ackConnection.C.Length < ackConnection.X()) {
									Disconnect(ackConnectionId, 0, "OK");
								} else {
									SendData(ackConnection, false);
								}
							} else if(ackBlock == ackConnection.wxs - 1) {
								LogInfo(ackConnection.y, "resend the [DATA]<" + ackConnection.wxs + "> packet (previous ACK is received again)...");
								string remoteHost = ackConnection.R();
								int remotePort = ackConnection.V();
								SendDataPacket(remoteHost, remotePort, ackConnection.wxs, ackConnection.C);
							}
						} else {
							LogInfo(ackConnectionId, "Ignore [ACK] packet because the connection does not exist.");
						}
						break;
					case 5 :
						string errorConnectionId = GetConnectionId(host, port);
						int errorCode = inPacket.s();
						// A single remaining byte is only the terminator of an empty message, so
						// it is skipped and the standard text for the code is used instead.
						if(inPacket.h() == 1) inPacket.R(1);
						string errorMessage = inPacket.h() == 0 ? GetErrorMessage(errorCode) : ReadString(inPacket);
						if(this.connections.ContainsKey(errorConnectionId)) {
							LogPacket(errorConnectionId, false, "[ERROR]", data);
							Disconnect(errorConnectionId, errorCode, errorMessage);
						} else {
							LogInfo(errorConnectionId, "Ignore [ERROR] packet because the connection does not exist.");
						}
						break;
				}
			}
		}

		/// <summary>
		/// Returns localDir combined with name only when the full path stays under the full base
		/// directory, compared without regard to case. For example, "../x" from base /srv resolves
		/// outside /srv/ and gives "". Any path exception also gives "".
		/// </summary>
		private string ResolveLocalPath(string name) {
			try {
				string baseDir = System.IO.Path.GetFullPath(localDir.Length == 0 ? "." : localDir);
				string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, name));
				string prefix = baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + System.IO.Path.DirectorySeparatorChar;
				if(fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
					return System.IO.Path.Combine(localDir, name);
				}
			} catch(System.Exception) {}
			return "";
		}

		private string GetConnectionId(string host, int port) {
			// The string hash of "host:port", masked to an unsigned 32-bit value in a long, so the
			// key is never negative (a hash of -1 becomes 4294967295).
			return (((host + ":" + port).GetHashCode() & 0xFFFFFFFF)+"");
		}


		/// <summary>
		/// Ends the transfer event, closes streams, reports the error if the code is nonzero,
		/// removes the entry, then raises the disconnected event. It does nothing when the id is
		/// unknown, so repeated calls are harmless.
		/// </summary>
		private void Disconnect(string connectionId, int code, string description) {
			lock(xtx) {
				if(this.connections.ContainsKey(connectionId)) {
					MSP connection = (MSP)euI.q(connections, connectionId);
					// B keeps the description only for failures; a zero code means a normal
					// finish.
					connection.B = ((code == 0) ? "" : description);
					Da(connectionId, (connection.P() ? 1 : 0));
					if(connection.wxt != null && (connection.l() == null || closeStreamAfterTransfer)) {
						try {
							try {
								connection.wxt.WL();
							} catch(System.Exception) {}
						} finally {
							connection.wxt = null;
						}
					}
					if(connection.I != null && (connection.e() == null || closeStreamAfterTransfer)) {
						try {
							try {
								connection.I.WL();
							} catch(System.Exception) {}
						} finally {
							connection.I = null;
						}
					}
					if(code != 0) {
						FireError(code, "[" + connectionId + "] Error: " + description);
					}
					connections.Remove(connectionId);
					Y(connectionId, code, description);
					LogInfo(connectionId, "[DISCONNECT] " + description);
				}
			}
		}

		/// <summary>
		/// Opcode 5, the code and a zero-terminated message. It needs no stored connection, so it
		/// is also used to reject unknown or refused clients.
		/// </summary>
		private void SendError(string host, int port, int code, string message) {
			lock(xtx) {
				outPacket.Tr();
				outPacket.q(5);
				outPacket.q(code);
				WriteString(outPacket, message);
				rf(host);
				this.La(port);
				q(outPacket.m());
				LogPacket(GetConnectionId(host, port), true, "[ERROR]", outPacket.m());
			}
		}

		private void SendAck(string host, int port, int block) {
			lock(xtx) {
				outPacket.Tr();
				outPacket.q(4);
				outPacket.q(block);
				rf(host);
				this.La(port);
				q(outPacket.m());
				LogPacket(GetConnectionId(host, port), true, "[ACK]<" + block + ">", outPacket.m());
			}
		}

		/// <summary>
		/// With resend false it reads and sends the next block and arms the timers. With resend
		/// true it only repeats C, unless the overall deadline has passed.
		/// </summary>
		private void SendData(MSP connection, bool resend) {
			lock(xtx) {
				string host = connection.R();
				int port = connection.V();
				// C is allocated once at the block size and reused, so each new read overwrites
				// the previous block.
				if(connection.C == null) connection.C = new byte[connection.X()];
				if(!resend) {
					try {
						int count = connection.wxt.OB(connection.C);
						// A short read shrinks C to the bytes read. For example, 100 bytes read
						// into a 512-byte buffer leaves C with 100 bytes, and that shorter C marks
						// the final block for the ACK handler.
						if(count < connection.C.Length) connection.C = euT.V(connection.C, 0, count);
						IncrementBlock(connection);
						SendDataPacket(host, port, connection.wxs, connection.C);
						// With resendTimeout 5 and maxRetries 3, n is now+5000 and wxq is
						// now+20000. A client timeout option replaces the 5 in both.
						connection.n = eaJ.n() + ((connection.wxr > 0) ? connection.wxr : this.Y()) * 1000;
						if(connection.wxr > 0) {
							connection.wxq = eaJ.n() + ((u() + 1) * connection.wxr * 1000);
						} else {
							connection.wxq = eaJ.n() + ((u() + 1) * this.Y() * 1000);
						}
						connection.f = 1;
						connection.K += count;
						// Percent done is 100*K/G; for example, 1024 of 4096 bytes gives 25.
						n(connection.y, 1, connection.K, ((connection.G > 0) ? 100 * connection.K / connection.G : -1), connection.C);
					} catch(System.Exception ex) {
						string message = "[" + connection.y + "] Failed to read file: " + euS.R(ex);
						SendError(host, port, 0, message);
						Disconnect(connection.y, 129, message);
					}
				} else {
					// Tracing the numbers above: resends happen at +5000, +10000 and +15000, each
					// pushing n forward 5000. At +20000 n reaches wxq, and the client gets a
					// timeout error with code 124.
					if(connection.n >= connection.wxq) {
						SendError(host, port, 0, "Timeout.");
						Disconnect(connection.y, 124, "Timeout.");
						return;
					}
					LogInfo(connection.y, "resend the [DATA]<" + connection.wxs + "> packet (ACK is not received)...");
					SendDataPacket(host, port, connection.wxs, connection.C);
					connection.n = eaJ.n() + ((connection.wxr > 0) ? connection.wxr : this.Y()) * 1000;
				}
			}
		}
		
		/// <summary>
		/// Writes opcode 6 followed by each option name and value as zero-terminated strings, in
		/// the order they were gathered.
		/// </summary>
		private void SendOptionAck(MSP connection, string host, int port, eaa options) {
			lock(xtx) {
				string optionsText = "";
				outPacket.Tr();
				outPacket.q(6);
				for(int i = 0;i < options.Count;i++) {
					WriteString(outPacket, (string)options[i]);
					optionsText += options[i] + " ";
				}
				rf(host);
				this.La(port);
				q(outPacket.m());
				LogPacket(GetConnectionId(host, port), true, "[OACK]", outPacket.m());
			}
		}

		private void SendDataPacket(string host, int port, int block, byte[] data) {
			lock(xtx) {
				outPacket.Tr();
				outPacket.q(3);
				outPacket.q(block);
				outPacket.k(data);
				rf(host);
				this.La(port);
				q(outPacket.m());
				LogPacket(GetConnectionId(host, port), true, "[DATA]<" + block + ">", outPacket.m());
			}
		}

		/// <summary>
		/// Block numbers are 16-bit. After 65535 the counter goes to the rollover value W instead
		/// of 65536, so with W at 0 the next block is 0.
		/// </summary>
		private void IncrementBlock(MSP connection) {
			connection.wxs++;
			if(connection.wxs > 0xFFFF) { 
				connection.wxs = connection.W;
			}
		}

		/// <summary>
		/// Sets n equal to the deadline, so the resend thread fires only once the whole window has
		/// passed. SendData then takes its timeout branch before touching C.
		/// </summary>
		private void RefreshWriteTimeout(MSP connection) {
			connection.wxq = eaJ.n() + (u() + 1) * ((connection.wxr > 0) ? connection.wxr : this.Y()) * 1000;
			connection.n = connection.wxq;
		}

		/// <summary>
		/// Scans from the current position b() to the next zero byte, reads that many bytes, and
		/// skips the terminator. A string with no terminator throws, which the option loop catches.
		/// </summary>
		private String ReadString(MHx packet) {
			int length = 0;
			int start = packet.b();
			while(packet.h(start + length) != 0) length++;
			byte[] bytes = packet.hJ(length);
			packet.R(1);
			return euT.JH(bytes);
		}

		/// <summary>
		/// Appends the encoded text and a single zero byte terminator.
		/// </summary>
		private void WriteString(MHx packet, String text) {
			byte[] bytes = euT.JN(text);
			packet.k(bytes);
			packet.t(0);
		}

		private void LogInfo(String connectionId, String message) {
			this.J(connectionId, 1, message, "Info");
		}

		/// <summary>
		/// Logs at level 3 with the direction, the byte count and the text that euH produces for
		/// the bytes.
		/// </summary>
		private void LogPacket(String connectionId, bool sent, string label, byte[] data) {
			euH dump = new euH();
			dump.fQ(data);
			this.J(connectionId, 3, (label + ((sent ? " Send " : " Recv ") + data.Length + " bytes\r\n" + dump.vT())), "PITrail");
		}


		/// <summary>
		/// Only one resend thread runs; the null check under xtx keeps repeated activations from
		/// starting another.
		/// </summary>
		private void StartResendThread() {
			lock(xtx) {
				if(resendThread == null) {
					resendThread = new System.Threading.Thread(new System.Threading.ThreadStart(ResendLoop));
					resendThread.IsBackground = base.A;
					resendThread.Name = "TFTPServer-Resender-Thread";
					resendThread.Start();
					LogInfo("", "start sender thread.");
				}
			}
		}

		/// <summary>
		/// Every 500 ms, while OK() holds, it resends to each connection whose n is set and due.
		/// Clearing the field in finally lets a later activation start a new thread.
		/// </summary>
		private void ResendLoop() {
			try {
				while(OK()) {
					lock(xtx) {
						IEnumerator keys = euI.ap(connections);
						while(keys.MoveNext()) {
							Object key = keys.Current;
							MSP connection = null;
							try {
								connection = (MSP)euI.q(connections, key);
							} catch(System.Exception) {}
							// Connections with n still 0 were never armed and are skipped.
							if(connection != null && connection.n > 0 && eaJ.n() >= connection.n) {
								SendData(connection, true);
							}
						}
					}
					try {
						System.Threading.Thread.Sleep(500);
					} catch(System.Exception) {}
				}
			} finally {
				resendThread = null;
				LogInfo("", "stop sender thread.");
			}
		}

		/// <summary>
		/// Supplies the message when an error packet carries no text; codes outside 0 to 7 give
		/// "Unknown.".
		/// </summary>
		private String GetErrorMessage(int code) {
			switch(code) {
				case 0 :
					return "Not defined.";
				case 1 :
					return "File not found.";
				case 2 :
					return "Access violation.";
				case 3 :
					return "Disk full or allocation exceeded.";
				case 4 :
					return "Illegal TFTP operation.";
				case 5 :
					return "Unknown transfer ID.";
				case 6 :
					return "File already exists.";
				case 7 :
					return "No such user.";
				default :
					return "Unknown.";
			}
		}

		/// <summary>
		/// Activating also starts the resend thread; deactivating only reaches the base, and the
		/// thread leaves its loop once OK() is false.
		/// </summary>
		public override void vv(bool active) {
			base.vv(active);
			if(active) StartResendThread();
		}


		/// <summary>
		/// When h() is true the named setting is read and returned as text; otherwise it is
		/// assigned and "" is returned. Unrecognised names go to the base class.
		/// </summary>
		protected internal override String WB(euk setting) {
			if(setting.P("DefaultRollOverNumber")) {
				if(setting.h()) {
					return defaultRollOver + "";
				} else {
					defaultRollOver = setting.P();
				}
			} else if(setting.P("CloseStreamAfterTransfer")) {
				if(setting.h()) {
					return closeStreamAfterTransfer + "";
				} else {
					closeStreamAfterTransfer = setting.J();
				}
			} else if(setting.P("IgnoreClientTimeout")) {
				if(setting.h()) {
					return ignoreClientTimeout + "";
				} else {
					ignoreClientTimeout = setting.J();
				}
			} else {
				return base.WB(setting);
			}
			return "";
		}


		/// <summary>
		/// Each of these wrappers forwards to the matching owner event and does nothing when no MgI
		/// owner was given at construction.
		/// </summary>
		public void u (string connectionId, int statusCode, string description) {
			if (owner != null) owner.FireConnected (connectionId, statusCode, description);
		}
		public void X (string host, int port, string fileName, string mode, int direction, bool[] accept) {
			if (owner != null) owner.FireConnectionRequest (host, port, fileName, mode, direction, accept);
		}
		public void Y (string connectionId, int statusCode, string description) {
			if (owner != null) owner.FireDisconnected (connectionId, statusCode, description);
		}
		public override void FireError (int errorCode, string description) {
			if (owner != null) owner.FireError (errorCode, description);
		}
		public void Dr (string connectionId, int direction) {
			if (owner != null) owner.FireStartTransfer (connectionId, direction);
		}
		public void n (string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (owner != null) owner.FireTransfer (connectionId, direction, bytesTransferred, percentDone, text);
		}
		public void Da (string connectionId, int direction) {
			if (owner != null) owner.FireEndTransfer (connectionId, direction);
		}
		public void J (string connectionId, int logLevel, string message, string logType) {
			if (owner != null) owner.FireLog (connectionId, logLevel, message, logType);
		}
		
	}
}
