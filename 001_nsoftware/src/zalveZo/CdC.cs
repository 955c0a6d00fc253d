/*
 * Implements a TFTP server on top of the Eh base class. Incoming datagrams enter through t, which
 * holds processLock and dispatches on the opcode in HandlePacket. Each client endpoint gets a CdX
 * connection in the connections table, keyed by a hash of its address and port. Read requests
 * stream a source out block by block, and write requests store incoming blocks into a target. All
 * outgoing packets are built in one shared sendBuffer under sendLock. Once listening starts, a
 * background loop polls every 500 ms to resend unacknowledged blocks or close connections whose
 * deadline has passed, and it takes the same processLock so it never overlaps packet handling.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace zalveZo
{
    internal sealed class CdC : Eh {

		/// <summary>
		/// Every event is relayed here; when the sender passed to the constructor is not a CAX this
		/// stays null and the forwarding methods below do nothing.
		/// </summary>
		private CAX component = null;
		/// <summary>
		/// Together with timeout this sets the overall give-up window, which is (retries + 1) ×
		/// timeout seconds (see RefreshWriteTimeout).
		/// </summary>
		private int retries = 3;
		private int timeout = 5;
		/// <summary>
		/// Used when the client sends no blksize option or asks for one below 8.
		/// </summary>
		private int defaultBlockSize = 512;
		private int defaultRollOverNumber = 0;
		/// <summary>
		/// Maps the string from GetConnectionId to its CdX and is shared between packet handling
		/// and the sender loop.
		/// </summary>
		private Hashtable connections = new Hashtable();
		/// <summary>
		/// Only touched inside HandlePacket, which runs under processLock, so one buffer serves
		/// every incoming packet.
		/// </summary>
		private pW receiveBuffer = new pW();
		/// <summary>
		/// Shared by every Send method; each one clears and refills it while holding sendLock, so
		/// two sends never interleave their bytes.
		/// </summary>
		private pW sendBuffer = new pW();
		private string localDir = "";
		/// <summary>
		/// When false, CloseConnection leaves streams supplied through connection.V() or
		/// connection.c() open; streams the server opened itself are always closed.
		/// </summary>
		private bool closeStreamAfterTransfer = true;
		private Thread senderThread = null;
		/// <summary>
		/// Serializes packet handling in t with the timeout checks in SenderLoop, since both read
		/// and change the same connection fields.
		/// </summary>
		private readonly SemaphoreSlim processLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// When true, a client's timeout option is neither applied nor echoed, and the server
        /// timeout is used instead.
        /// </summary>
        private bool ignoreClientTimeout = false;
		private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);


        public CdC(Object sender, Object args) : base(sender, args) {
	        if(sender is CAX) {this.component = (CAX)sender;}
			Z(69);
        }
        

		/// <summary>
		/// The accept array lets the handler veto a request: HandlePacket passes { true } and
		/// rejects the client if the handler sets element 0 to false.
		/// </summary>
		public void x(String iD, int port, String RemoteHost, String request, int rKW, bool[] qA) {

			if (component != null) component.FireConnectionRequest(iD,port,RemoteHost,request,rKW,qA);
		}

		public void l(String iD, int port, String description) {

			if (component != null) component.FireConnected(iD,port,description);
		}

		public void B(String iD, int port, String description) {

			if (component != null) component.FireDisconnected(iD,port,description);
		}

		public override void m(int errorCode, String description) {

			if (component != null) component.FireError(errorCode,description);
		}

		public void g(String iD, int direction) {

			if (component != null) component.FireStartTransfer(iD,direction);
		}

		public void e(String iD, int direction, long bytesTransferred, int percentDone, byte[] text) {

			if (component != null) component.FireTransfer(iD,direction,bytesTransferred,percentDone,text);
		}

		public void F(String iD, int direction) {

			if (component != null) component.FireEndTransfer(iD,direction);
		}

		public void o(String connectionID, int logType, String message, String logLevel) {

			if (component != null) component.FireLog(connectionID,logType,message,logLevel);
		}


		/**
		 * Starts listening for connections.
		 */
		public async Task y() {
			await W(true);
		}
                
		/**
		 * Stops listening for connections.
		 */
		public async Task M() {
			await W(false);
		}
		
		public bool K() {
			return this.mE();
		}

		/**
		 * Starts or stops listening for connections.
		 */
		public async Task e(bool listen) {
			await W(listen);
		}
		
        /**
         * Number of retries in case of timeouts.
         */
        public int R() {
	        return retries;
	    }
        
        public void R(int value) {
			retries = value;
		}
		
        /**
         * The amount of time in seconds that can elapse before a packet is resent.
         */
        public int o() {
	        return this.timeout;
	    }
        
        public void u(int value) {
			this.timeout = value;
		}
		
        /**
         * Folder in which requested files are looked up and received files are stored.
         */
        public string D() {
	        return localDir;
	    }
        
        public void l(string value) {
			localDir = value;
		}

		/**
		 * Active connections by connection ID.
		 */
		public Hashtable e() {
			return connections;
		}

		/**
		 * Handles a received packet, passing any failure on as an error.
		 */
		public override async Task t(byte[] packet, string remoteHost, int remotePort) {
			// Any exception raised while handling a packet goes to x rather than escaping, so one
			// malformed datagram does not stop the receive path.
			await processLock.WaitAsync();
			try {
				await HandlePacket(packet, remoteHost, remotePort);
			} catch (Exception ex) {
				x(ex);
			} finally {
				processLock.Release();
			}
		}
		
		private async Task HandlePacket(byte[] packet, string remoteHost, int remotePort) {
			// Loads the datagram and resets the read position, then reads the two-byte opcode that
			// selects the case below.
			receiveBuffer.y(packet);
			receiveBuffer.B();
			short o = receiveBuffer.V();
			switch (o) {
				case 1: // RRQ
					// parse packet
					String filename = ReadString(receiveBuffer);
					String mode = ReadString(receiveBuffer);
					
					// options
					int blockSize = defaultBlockSize;
					int rolloverNumber = defaultRollOverNumber;
					int timeoutValue = -1;
					bool sendFileSize = false;
					Cpm result = new Cpm();
					// Options come as alternating null-terminated name and value strings until the
					// buffer is used up; names are compared case-insensitively with the invariant
					// culture, and unknown options are skipped without being echoed.
					while (receiveBuffer.i() > 0) {
						try {
							String field = ReadString(receiveBuffer);
							String value = ReadString(receiveBuffer);
							if (field.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
								try {
									blockSize = int.Parse(value);
									// A size under 8 is dropped rather than echoed, so the client
									// falls back to the default; for example, blksize "4" yields
									// 512 with no blksize in the OACK.
									if (blockSize < 8) {
										blockSize = defaultBlockSize;
										continue;
									}
									// A larger request is capped and the echoed value is
									// rewritten, so "100000" is answered with "65464".
									if (blockSize > 65464) {
										blockSize = 65464;
										value = "65464";
									}
									result.Add(field);
									result.Add(value);
								} catch (Exception) {
								}
							} else if (field.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
								rolloverNumber = int.Parse(value);
								result.Add(field);
								result.Add(value);
							} else if (field.ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
								// The client's tsize value is echoed for now and replaced with the
								// real file size once the file is opened.
								sendFileSize = true;
								result.Add(field);
								result.Add(value);
							} else if (field.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
								timeoutValue = int.Parse(value);
								result.Add(field);
								result.Add(value);
							}
						} catch (Exception ex) {
							m(124, "Failed to read options：" + CpJ.s(ex));
							break;
						}
					}

					// notify
					String ID = GetConnectionId(remoteHost, remotePort);
					// A repeated RRQ from a known endpoint is honoured only while the connection
					// has a source (jsh) but no block buffer (jsg), meaning no DATA was sent yet;
					// it then closes the old connection and starts over, otherwise the packet is
					// ignored.
					if (connections.ContainsKey(ID)) {
						CdX pending = (CdX)JK.s(connections, ID);
						if (pending == null || pending.jsh == null || pending.jsg != null) {
							LogInfo(ID, "Ignore [RRQ] packet because the connection already be connected.");
							break;
						}
						// the client repeated its request before any data was sent (its OACK was lost): start it over
						CloseConnection(ID, 0, "Request repeated.");
					}
					LogPacket(ID, false, "[RRQ]", packet);
					bool[] accept = { true };
					x(remoteHost, remotePort, filename, mode, 0, accept);
					if (!accept[0]) {
						await SendError(remoteHost, remotePort, 0, "server refuse the client");
						break;
					}

					// create connection obj and return result for error
					CdX connection = new CdX(ID, remoteHost, remotePort, ResolveLocalPath(filename), null as COS, null as COS, filename, mode, true, blockSize, rolloverNumber, timeoutValue);
					JK.e(connections, ID, connection);
					l(ID, 0, "OK");
					LogInfo(ID, "[CONNECTED] OK");

					// Direction 1 marks an outgoing transfer; the WRQ branch uses 0.
					g(ID, 1);
					// define sourceObject
					if (connection.i() == null || connection.i().Length == 0) {
						if (connection.V() == null) {
							if (connection.s().Length == 0) {
								await SendError(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.");
								CloseConnection(ID, 126, "A valid local file must be provided for RRQ operations.");
								break;
							} else {
								try {
									connection.jsh = (COS)(Stream)new COC(new COI(connection.s()));
								} catch (IOException) {
									await SendError(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.");
									CloseConnection(ID, 126, "A valid local file must be provided for RRQ operations.");
									break;
								}
								
								// return result for filesize
								if (sendFileSize) {
									String fileSize = new Cpp(connection.s()).ch().ToString() ?? "";
									for (int i = 0; i < result.Count; i += 2) {
										if (((String)result[i]).ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
											result.fr(fileSize, i + 1);
											break;
										}
									}
								}
							}
						} else {
							connection.jsh = connection.V();
						}

					} else {
						connection.jsh = new COE(connection.i());
					}

					// total size of the source if available
					try {
						connection.g = connection.jsh.Sv();
					} catch (Exception) {
					}

					// return result
					if (result.Count > 0) {
						RefreshWriteTimeout(connection);
						await SendOptionAck(connection, remoteHost, remotePort, result);
					} else {
						await SendNextBlock(connection, false);
					}
					break;
				case 2: // WRQ
					// parse packet
					String filename12 = ReadString(receiveBuffer);
					String mode12 = ReadString(receiveBuffer);
					
					// option
					int blockSize12 = defaultBlockSize;
					int rolloverNumber12 = defaultRollOverNumber;
					int timeoutValue12 = -1;
					Cpm result12 = new Cpm();
					while (receiveBuffer.i() > 0) {
						try {
							String field = ReadString(receiveBuffer);
							String value = ReadString(receiveBuffer);
							if (field.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
								try {
									blockSize12 = int.Parse(value);
									if (blockSize12 < 8) {
										blockSize12 = defaultBlockSize;
										continue;
									}
									if (blockSize12 > 65464) {
										blockSize12 = 65464;
										value = "65464";
									}
									result12.Add(field);
									result12.Add(value);
								} catch (Exception) {
								}
							} else if (field.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
								rolloverNumber12 = int.Parse(value);
								result12.Add(field);
								result12.Add(value);
							} else if (field.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
								timeoutValue12 = int.Parse(value);
								result12.Add(field);
								result12.Add(value);
							}
						} catch (Exception ex) {
							m(124, "Failed to read options：" + CpJ.s(ex));
							break;
						}
					}

					// notify
					String ID12 = GetConnectionId(remoteHost, remotePort);
					// Unlike RRQ, a repeated WRQ from a known endpoint is always ignored.
					if (connections.ContainsKey(ID12)) {
						LogInfo(ID12, "Ignore [WRQ] packet because the connection already be connected.");
						break;
					}

					LogPacket(ID12, false, "[WRQ]", packet);
					bool[] accept12 = { true };
					x(remoteHost, remotePort, filename12, mode12, 1, accept12);
					if (!accept12[0]) {
						await SendError(remoteHost, remotePort, 0, "server refuse the client");
						break;
					}

					// create connection obj and return result for error
					CdX connection12 = new CdX(ID12, remoteHost, remotePort, ResolveLocalPath(filename12), null as COS, null as COS, filename12, mode12, false, blockSize12, rolloverNumber12, timeoutValue12);
					JK.e(connections, ID12, connection12);
					l(ID12, 0, "OK");
					LogInfo(ID12, "[CONNECTED] OK");

					g(ID12, 0);

					// define targetObject
					if (connection12.c() == null) {
						if (connection12.s().Length == 0) {
							await SendError(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.");
							CloseConnection(ID12, 126, "A valid local file must be provided for WRQ operations.");
							break;
						} else {
							try {
								connection12.t = new COg(connection12.s());
							} catch (IOException) {
								await SendError(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.");
								CloseConnection(ID12, 126, "A valid local file must be provided for WRQ operations.");
								break;
							}
						}
					} else {
						connection12.t = connection12.c();
					}
					// Sets both deadlines to the same instant, so the sender loop closes the
					// connection with a timeout if no DATA arrives within (retries + 1) × timeout
					// seconds; each accepted block renews it.
					RefreshWriteTimeout(connection12);

					// return result
					if (result12.Count > 0) {
						await SendOptionAck(connection12, remoteHost, remotePort, result12);
					} else {
						await SendAck(remoteHost, remotePort, 0);
					}
					break;
				case 3: // DATA
					String ID122 = GetConnectionId(remoteHost, remotePort);
					// The mask keeps the value non-negative when read into an int.
					int blockNumber = (int)(receiveBuffer.qe(2) & 0xFFFFFFFFL);
					byte[] blockData = receiveBuffer.e();
					if (!connections.ContainsKey(ID122)) {
						LogInfo(ID122, "Ignore [DATA]<" + blockNumber + "> packet because the connection does not exist.");
						// A DATA packet from an unknown endpoint gets an error reply, which stops
						// a client that is still sending after the connection was closed.
						await SendError(remoteHost, remotePort, 0, "the connection does not exist");
						break;
					}
					LogPacket(ID122, false, "[DATA]<" + blockNumber + ">", packet);
					
					CdX connection122 = (CdX)JK.s(connections, ID122);
					try {
						// ignore duplicate packet
						if (blockNumber != (connection122.u == 0xFFFF ? connection122.B : connection122.u + 1)) {
							m(124, "[" + ID122 + "] Ignore duplicate block <" + blockNumber + "> on the connection");
							await SendAck(remoteHost, remotePort, blockNumber);
							break;
						}
						
						// The block is written before the ACK, so a write failure reaches the
						// catch below and the client gets an ERROR instead of an acknowledgement.
						connection122.t.St(blockData);
						
						await SendAck(remoteHost, remotePort, blockNumber);
						
						AdvanceBlock(connection122);
						RefreshWriteTimeout(connection122);
						// The byte count assumes full blocks before this one; for example, block 3
						// of size 512 carrying 100 bytes reports 2 × 512 + 100 = 1124, with
						// percent -1 because the total size is unknown.
						e(ID122, 0, (long)((blockNumber - 1) * connection122.Q() + blockData.Length), -1, blockData);
						
						// transfer is done
						if (blockData.Length < connection122.Q()) {
							CloseConnection(ID122, 0, "OK");
						}
					} catch (Exception ex) {
						String errorMsg = "[" + ID122 + "] Failed to write file: " + CpJ.s(ex);
						await SendError(remoteHost, remotePort, 0, errorMsg);
						CloseConnection(ID122, 128, errorMsg);
					}
					break;
				case 4: // ACK
					String ID1222 = GetConnectionId(remoteHost, remotePort);
					int blockNumber1 = (int)(receiveBuffer.qe(2) & 0xFFFFFFFFL);
					
					if (connections.ContainsKey(ID1222)) {
						LogPacket(ID1222, false, "[ACK]<" + blockNumber1 + ">", packet);
						CdX connection1222 = (CdX)JK.s(connections, ID1222);
						// An ACK for u either starts the transfer (block 0 after an OACK, when jsg
						// is still null) or confirms the last block sent; if that block was short
						// the transfer is complete, otherwise the next is read and sent.
						if (blockNumber1 == connection1222.u) {
							if (blockNumber1 == 0 && connection1222.jsg == null) {
								await SendNextBlock(connection1222, false);
							}
							// all data are sent
							else if (connection1222.jsg.Length < connection1222.Q()) {
								CloseConnection(ID1222, 0, "OK");
							} else {
								await SendNextBlock(connection1222, false);
							}
						} else if (blockNumber1 == connection1222.u - 1) {
							LogInfo(connection1222.jsb, "resend the [DATA]<" + connection1222.u + "> packet (previous ACK is received again)...");
							String ipaddr = connection1222.o();
							int port = connection1222.n();
							await SendData(ipaddr, port, connection1222.u, connection1222.jsg);
						}
					} else {
						LogInfo(ID1222, "Ignore [ACK] packet because the connection does not exist.");
					}
					break;
				case 5: // ERROR
					String ID12222 = GetConnectionId(remoteHost, remotePort);
					// An ERROR carries a code and an optional message; a lone terminator byte is
					// skipped, so an empty message falls back to the standard text from
					// GetErrorText.
					int errCode = receiveBuffer.V();
					if (receiveBuffer.i() == 1) receiveBuffer.e(1);
					String description = receiveBuffer.i() == 0 ? GetErrorText(errCode) : ReadString(receiveBuffer);
					if (connections.ContainsKey(ID12222)) {
						LogPacket(ID12222, false, "[ERROR]", packet);
						CloseConnection(ID12222, errCode, description);
					} else {
						LogInfo(ID12222, "Ignore [ERROR] packet because the connection does not exist.");
					}
					break;
				default:
					// unusual operation... ignore...
					break;
			}
		}
		
		#region " Protocol Specific Functions - send "
		/**
		 * Send error packet.
		 *
		 * @param addr             The address of the client.
		 * @param port             The port of the client-side tftp on which the client is listening.
		 * @param errCode          TFTP error code.
		 * @param msg              Error message.
		 */
		private async Task SendError(string addr, int port, int errCode, string msg) {
			// Each send clears sendBuffer, writes opcode and fields, sets r and Ne, and then
			// passes the bytes to mN, all under sendLock because the buffer is shared.
			await sendLock.WaitAsync();
			try {
			sendBuffer.SY();
			sendBuffer.qP(5);
			sendBuffer.qP(errCode);
			WriteString(sendBuffer, msg);
			r(addr);
			Ne(port);
			await mN(sendBuffer.c());
			LogPacket(GetConnectionId(addr, port), true, "[ERROR]", sendBuffer.c());
			} finally { sendLock.Release(); }
		}


		/**
		 * Send data packet.
		 *
		 * @param addr             The address of the client.
		 * @param port             The port of the client-side tftp on which the client is listening
		 * @param blockNumber      block id
		 * @param blockData        data
		 */
		private async Task SendData(string addr, int port, int blockNumber, byte[] blockData) {
			await sendLock.WaitAsync();
			try {
			sendBuffer.SY();
			sendBuffer.qP(3);
			sendBuffer.qP(blockNumber);
			sendBuffer.c(blockData);
			r(addr);
			Ne(port);
			await mN(sendBuffer.c());
			LogPacket(GetConnectionId(addr, port), true, "[DATA]<" + blockNumber + ">", sendBuffer.c());
			} finally { sendLock.Release(); }
		}

		/**
		 * Send acknowledgement packet.
		 *
		 * @param addr             The address of the client
		 * @param port             The port of the client-side tftp on which the client is listening
		 */
		private async Task SendAck(String addr, int port, int blockNumber) {
			await sendLock.WaitAsync();
			try {
			sendBuffer.SY();
			sendBuffer.qP(4);
			sendBuffer.qP(blockNumber);
			r(addr);
			Ne(port);
			await mN(sendBuffer.c());
			LogPacket(GetConnectionId(addr, port), true, "[ACK]<" + blockNumber + ">", sendBuffer.c());
			} finally { sendLock.Release(); }
		}
		#endregion
		
		#region " connection utilities "
		/**
		 * Move to the next block number, rolling over after 65535.
		 */
		private void AdvanceBlock(CdX c) {
			c.u++;
			if (c.u > 65535) {
				c.u = c.B;
			}
		}

		/// <summary>
		/// Both deadlines are set to CpF.e() + (retries + 1) × timeout × 1000, using the
		/// connection's jse when positive; with 3 retries and a 5-second timeout this adds 20000.
		/// </summary>
		private void RefreshWriteTimeout(CdX c) {
			c.e = CpF.e() + (R() + 1) * (c.jse > 0 ? c.jse : o()) * 1000;
			c.jsd = c.e;
		}

		/**
		 * Read String field from buffer terminated by null character.
		 *
		 * @return terminated string.
		 */
		private String ReadString(pW b) {
			// Counts bytes from the current position up to the first zero byte, reads exactly that
			// many, and then skips the zero; "ab\0" yields "ab" and leaves the position after the
			// terminator.
			int rollback = 0;
			int position = b.s();
			while (b.M(position + rollback) != 0x00) {
				rollback++;
			}

			byte[] result = b.qD(rollback);
			
			// ignore the terminate symbol
			b.e(1);
			
			return CpX.sO(result);
		}

		/**
		 * Write String field to buffer with tail 0x00.
		 *
		 * @param buffer           buffer used.
		 * @param value            write value.
		 */
		private void WriteString(pW buffer, String value) {
			// Each string is encoded by CpX.sh and followed by a single zero byte, matching what
			// ReadString expects.
			byte[] newValue = CpX.sh(value);
			buffer.c(newValue);
			buffer.qb(0x00);
		}
		
		/**
		 * Combine a requested file name with the local folder; returns an empty
		 * string if the result does not lie inside the local folder.
		 */
		private string ResolveLocalPath(string filename) {
			// Both the folder and the combined path are made absolute before the ordinal,
			// case-insensitive prefix test; with localDir "files", "../x" resolves outside and
			// yields "", while "a/b.txt" yields "files/a/b.txt" (relative, as given). An empty
			// localDir means the current directory.
			string dir = string.IsNullOrEmpty(localDir) ? "" : localDir;
			string baseDir = Path.GetFullPath(dir.Length == 0 ? "." : dir);
			string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(baseDir, filename));
			if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
				return "";
			}
			return Path.Combine(dir, filename);
		}

		private String GetConnectionId(String addr, int port) {
			// The hash of "addr:port" is masked to an unsigned 32-bit value and rendered as
			// decimal; string hash codes in .NET are only guaranteed stable within one process, so
			// IDs are not meant to persist.
			return (("" + addr + ":" + port).GetHashCode() & 0xFFFFFFFFL).ToString() ?? "";
		}

		/**
		 * Write record to log.
		 * @param message          message to write.
		 */
		private void LogInfo(String connectionId, String message) {
			o(connectionId, 1, message, "Info");
		}
		
		/**
		 * Write packet trace to log.
		 * @param isSend           this packet is sent.
		 * @param information      additional information for printing.
		 * @param data             packet to print.
		 */
		private void LogPacket(string connectionID, bool isSend, string information, byte[] data) {
			// Logs at type 3 with level "PITrail", adding the packet length and the text CpY
			// produces from the bytes.
			CpY c = new CpY();
			c.ow(data);
			o(connectionID, 3, information + (isSend ? " Send " : " Recv ") + data.Length + " bytes\r\n" + c.c(), "PITrail");
		}
		#endregion
		
		#region " protocol specific utility "
		/**
		 * Remove connectionId and set its status.
		 *
		 * @param connectionId     identity of connection
		 * @param errCode          0 = success, otherwise the error code
		 * @param description      description for error
		 */
		private void CloseConnection(String connectionId, int errCode, String description) {
			// Held under bjo, and a no-op when the ID is already gone, so closing twice is
			// harmless.
			lock (bjo) {
				if (connections.ContainsKey(connectionId)) {
					CdX c = (CdX)JK.s(connections, connectionId);
					// jsi keeps the description only for failures; a successful close leaves it
					// empty.
					c.jsi = (errCode == 0 ? "" : description);
					F(connectionId, c.H() ? 1 : 0);
					// Stream Close errors are swallowed and the field is nulled in finally, so a
					// failing close never blocks removal of the connection.
					if (c.jsh != null && (c.V() == null || closeStreamAfterTransfer)) { try {
							try { c.jsh.St(); } catch (Exception) {} 
						} finally { c.jsh = null; } 
					} // Close input stream
					if (c.t != null && (c.c() == null || closeStreamAfterTransfer)) { try {
							try { c.t.St(); } catch (Exception) {} 
						} finally { c.t = null; } 
					} // Close output stream
					
					// Only nonzero codes are raised as errors, tagged with the connection ID.
					if (errCode != 0) {
						m(errCode, "[" + connectionId + "] Error: " + description);
					}
					// The entry is removed before the Disconnected event fires, with errCode
					// passed as its second argument.
					connections.Remove(connectionId);
					B(connectionId, errCode, description);
					LogInfo(connectionId, "[DISCONNECT] " + description);
				}
			}
		} 

		
		/**
		 * Send the next block of a file to the client, or resend the last one on timeout.
		 *
		 * @param c                the connection
		 * @param useTimeoutCheck  resend the current block instead of reading a new one
		 */
		private async Task SendNextBlock(CdX c, bool useTimeoutCheck) {
			// This is called in two modes: normal sends read the next chunk from jsh, and timeout
			// mode (from SenderLoop) resends jsg or gives up.
			string ipaddr = c.o();
			int port = c.n();
			// The buffer is allocated once per connection at the negotiated block size; jsg being
			// null also tells the ACK handler that no DATA has been sent yet.
			if (c.jsg == null) c.jsg = new byte[c.Q()];

			if(useTimeoutCheck) {
				// check timeout
				if(c.jsd >= c.e) {
					await SendError(ipaddr, port, 0, "Timeout.");
					CloseConnection(c.jsb, 124, "Timeout.");
					return;
				}

				// resend packet
				LogInfo(c.jsb, "resend the [DATA]<" + c.u + "> packet (ACK is not received)...");
				await SendData(ipaddr, port, c.u, c.jsg);

				c.jsd = CpF.e() + (c.jse > 0 ? c.jse : o()) * 1000;
				return;
			}
			try {
				// A short read trims jsg to the bytes read, so the packet's length signals the
				// last block and later ACK checks see that length.
				int readLength = await c.jsh.SS(c.jsg);
				if (readLength < c.jsg.Length) c.jsg = CpX.H(c.jsg, 0, readLength);
				
				AdvanceBlock(c);
				await SendData(ipaddr, port, c.u, c.jsg);
					
				// reset timeout
				c.jsd = CpF.e() + (c.jse > 0 ? c.jse : o()) * 1000;
				if (c.jse <= 0) {
					c.e = CpF.e() + (R() + 1) * o() * 1000;
				} else {
					c.e = CpF.e() + (R() + 1) * c.jse * 1000;
				}
				
				c.jsc = 1;
				c.jsf += readLength;
				
				// Percent uses integer division; for example, 1024 of 4096 bytes gives 25, and -1
				// is reported while the total size is not positive.
				e(c.jsb, 1, c.jsf, c.g > 0 ? 100 * c.jsf / c.g : -1, c.jsg);
			} catch (Exception ex) {
				string errorMsg = "[" + c.jsb + "] Failed to read file: " + CpJ.s(ex);
				await SendError(ipaddr, port, 0, errorMsg);
				CloseConnection(c.jsb, 129, errorMsg);
			}
		}

		
		/**
		 * Send option acknowledgement packet.
		 */
		private async Task SendOptionAck(CdX c, String ipaddr, int port, Cpm option) {
			await sendLock.WaitAsync();
			try {
			sendBuffer.SY();
			// Opcode 6 is the OACK; the list alternates names and values, so each entry is written
			// as its own null-terminated string.
			sendBuffer.qP(0x06);
			for (int i = 0; i < option.Count; i++) {
				WriteString(sendBuffer, (String)option[i]);
			}
			r(ipaddr);
			Ne(port);
			await mN(sendBuffer.c());
			LogPacket(GetConnectionId(ipaddr, port), true, "[OACK]", sendBuffer.c());
			} finally { sendLock.Release(); }
		}

		/// <summary>
		/// These texts are used only when an incoming ERROR carries no message.
		/// </summary>
		private string GetErrorText(int errCode) {
			switch (errCode) {
				case 0:
					return "Not defined.";
				case 1:
					return "File not found.";
				case 2:
					return "Access violation.";
				case 3:
					return "Disk full or allocation exceeded.";
				case 4:
					return "Illegal TFTP operation.";
				case 5:
					return "Unknown transfer ID.";
				case 6:
					return "File already exists.";
				case 7:
					return "No such user.";
				default:
					return "Unknown.";
			}
		}

		#endregion

		#region " receive "

		/**
		 * Start or stop listening; the sender thread is started along with listening.
		 */
		public override async Task W(bool listen) {
			// Listening is started or stopped by the base first; the sender loop is started only
			// on listen and ends by itself once mE turns false.
			await base.W(listen);
			if (listen) StartSender(); // start sender thread
		}
		
		/**
		 * Start a new thread to send packets.
		 */
		private void StartSender() {
			// Runs RunSender on the thread pool while holding bjo.
			lock (bjo) {
				if (senderThread == null) {
		            Task sendThread = Task.Run(() => RunSender());
					LogInfo("", "start sender thread.");
				}
			}
		}
		
		private async Task RunSender() {
			await SenderLoop();
		}

		/**
		 * Sender loop. Resends blocks whose acknowledgement has timed out while listening.
		 */
		private async Task SenderLoop() {
			try {
				// The loop runs while mE is true; for each connection whose resend deadline jsd
				// has passed, it calls SendNextBlock in timeout mode. A jsd of 0 means no deadline
				// is set.
				while (mE()) {
					IEnumerator keys = JK.g(connections);
					while (keys.MoveNext()) {
						Object key = keys.Current;
						CdX c = null;
						try {
							c = (CdX)JK.s(connections, key);
						} catch (Exception) {
						}
						// timeout control
						await processLock.WaitAsync();
						try {
							if (c != null && c.jsd > 0 && CpF.e() >= c.jsd) {
								await SendNextBlock(c, true); 
							}
						} finally {
							processLock.Release();
						}
					}
					
					try {
						// Polling every 500 ms means deadlines are honoured to within about half a
						// second.
						Thread.Sleep(500);
					} catch (Exception) {
					}
				}
			} finally {
				// Clears senderThread and logs the stop even if the loop exits through an
				// exception.
				senderThread = null;
				LogInfo("", "stop sender thread.");
			}
		}
		#endregion

		#region " --- Configuration settings --- "
		/// <summary>
		/// Each known setting returns its current value as a string when config.y() is true;
		/// otherwise it stores the new value and returns "". Other names are passed to the base
		/// class.
		/// </summary>
		protected internal override async Task<string> Y(Chn config) {
		    if (config.Uj("DefaultRollOverNumber")) {
		        if (config.y()) {
					return defaultRollOverNumber.ToString() ?? "";
				} else {
					defaultRollOverNumber = config.o();
				}
		        return "";
		    }
		    if (config.Uj("CloseStreamAfterTransfer")) {
		        if (config.y()) {
					return closeStreamAfterTransfer.ToString() ?? "";
				} else {
					closeStreamAfterTransfer = config.s();
				}
		        return "";
		    }
		    if (config.Uj("IgnoreClientTimeout")) {
		        if (config.y()) {
					return ignoreClientTimeout.ToString() ?? "";
				} else {
					ignoreClientTimeout = config.s();
				}
		        return "";
		    }
		    return await base.Y(config);
		}
	    #endregion
	 
	}
}
