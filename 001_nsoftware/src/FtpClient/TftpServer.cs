/*
 * Runs a TFTP server over the base connection's datagram send and receive, keeping one Packet
 * record per client in a table keyed by the client's host and port. Incoming datagrams pass
 * through ReceiveAsync into HandlePacketAsync, which opens read or write transfers after option
 * negotiation, then advances them block by block on DATA and ACK packets and ends them on short
 * blocks or errors. A background thread started with the server polls every connection for
 * retransmit and idle deadlines. The shared in and out buffers and the base's remote endpoint are
 * used by every send, so every handler and the polling loop hold sendLock while working.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.IO;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient {
	/// <summary>
	/// Events reach the owner only if it implements ITftpEvents; otherwise every Raise method does
	/// nothing.
	/// </summary>
	internal class TftpServer : ConnectionBase {
		private const int OpRead = 1;		// OP_RRQ
		private const int OpWrite = 2;		// OP_WRQ
		private const int OpData = 3;		// OP_DATA
		private const int OpAck = 4;		// OP_ACK
		private const int OpError = 5;		// OP_ERROR
		private const int OpOack = 6;		// OP_OACK

		private const int PiTrailNotSecure = 0;
		private const int PiTrailInfo = 1;
		private const int PiTrailLocalError = 2;
		private const int PiTrailRequest = 3;
		private const int PiTrailResponse = 4;
		private const int PiTrailHeaders = 5;
		private const int PiTrailData = 6;
		private const int PiTrailError = 7;

		private const int OperationGet = 0;		// GET
		private const int OperationPut = 1;		// PUT

		private ITftpEvents events;
		private int defaultRollover = 0;			// DefaultRollOverNumber
		private bool ignoreClientTimeout = false;		// IgnoreClientTimeout
		private Thread senderThread;
		private bool closeStreamAfterTransfer = true;		// CloseStreamAfterTransfer
		/// <summary>
		/// Maps the string from GetConnectionKey to the Packet that tracks that client's transfer;
		/// entries are added on an accepted RRQ or WRQ and removed only by CloseConnection.
		/// </summary>
		private Hashtable connections = new Hashtable();
		private int maxRetries = 3;
		private int timeoutSeconds = 5;
		private int defaultBlockSize = 512;
		/// <summary>
		/// Both buffers are reused by every packet, so parsing and sending must never overlap;
		/// sendLock is what enforces that.
		/// </summary>
		private ByteBuffer2 inBuffer = new ByteBuffer2();
		private ByteBuffer2 outBuffer = new ByteBuffer2();
		/// <summary>
		/// A one-slot async lock held around HandlePacketAsync and around each send from the
		/// timeout loop, because Send methods overwrite outBuffer and the base's remote host and
		/// port before sending.
		/// </summary>
		private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
		/// <summary>
		/// An empty value is treated as the process's current directory when paths are checked.
		/// </summary>
		private string rootDirectory = "";		// Directory that uploaded files are saved to and downloaded files are read from

		public TftpServer(object owner, object context)
			: base(owner, context) {
			if (owner is ITftpEvents)
				events = (ITftpEvents)owner;
			SetEventMask(69);
		}

		public async Task StartAsync() {
			await SetActiveAsync(true);
		}

		public async Task StopAsync() {
			await SetActiveAsync(false);
		}

		public bool IsRunning() {
			return IsActive();
		}

		public async Task SetRunningAsync(bool running) {
			await SetActiveAsync(running);
		}

		public int GetMaxRetries() {
			return maxRetries;
		}

		public void SetMaxRetries(int value) {
			maxRetries = value;
		}

		public int GetTimeoutSeconds() {
			return timeoutSeconds;
		}

		public void SetTimeoutSeconds(int value) {
			timeoutSeconds = value;
		}

		public string GetRootDirectory() {
			return rootDirectory;
		}

		public void SetRootDirectory(string value) {
			rootDirectory = value;
		}

		public Hashtable GetConnections() {
			return connections;
		}

		/// <summary>
		/// Entry point for every received datagram; any exception from handling is reported instead
		/// of propagating, and the lock is always released so later packets and the timeout loop
		/// are not blocked.
		/// </summary>
		public override async Task ReceiveAsync(byte[] data, string remoteHost, int remotePort) {
			await sendLock.WaitAsync();
			try {
				await HandlePacketAsync(data, remoteHost, remotePort);
			} catch (Exception ex) {
				ReportException(ex);
			} finally {
				sendLock.Release();
			}
		}

		/// <summary>
		/// Hashes "host:port" and masks it into the range 0 to 4294967295, so the key is always a
		/// non-negative decimal string; since string hash codes vary between processes, keys are
		/// only meaningful within one running server.
		/// </summary>
		private string GetConnectionKey(string remoteHost, int remotePort) {
			return ((remoteHost + ":" + remotePort.ToString()).GetHashCode() & 0xffffffff).ToString();
		}

		/// <summary>
		/// Tears down one transfer: raises EndTransfer, closes the streams, raises Error for
		/// nonzero codes, removes the entry, then raises Disconnected and logs. A call for an
		/// unknown key does nothing, so calling it twice is harmless.
		/// </summary>
		private void CloseConnection(string key, int code, string message) {
			lock (syncRoot) {
				if (connections.ContainsKey(key)) {
					Packet connection = (Packet)ArrayUtil.Get(connections, key);
					// A zero code means normal completion, so no note is kept.
					connection.Note = code == 0 ? "" : message;
					RaiseEndTransfer(key, connection.IsCompressed() ? 1 : 0);
					// The read stream is kept open when it came from GetDestination, unless
					// CloseStreamAfterTransfer is set; a close failure is ignored and the
					// reference is cleared either way.
					if (connection.PrimaryHop != null) {
						if (connection.GetDestination() == null || closeStreamAfterTransfer)
							try {
								connection.PrimaryHop.Close();
							} catch (Exception _) {
							} finally {
								connection.PrimaryHop = null;
							}
					}
					// Same rule for the write side: a stream supplied through GetSource stays open
					// unless CloseStreamAfterTransfer is set.
					if (connection.SecondaryHop != null) {
						if (connection.GetSource() == null || closeStreamAfterTransfer)
							try {
								connection.SecondaryHop.Close();
							} catch (Exception _) {
							} finally {
								connection.SecondaryHop = null;
							}
					}
					if (code != 0)
						RaiseError(code, "[" + key + "] Error: " + message);
					connections.Remove(key);
					RaiseDisconnected(key, code, message);
					LogInfo(key, "[DISCONNECT] " + message);
				}
			}
		}

		/// <summary>
		/// Builds an ERROR packet as opcode 5, a 16-bit code and a NUL-terminated message, then
		/// points the base at the client and sends it; the caller must hold sendLock.
		/// </summary>
		private async Task SendErrorAsync(string remoteHost, int remotePort, int errorCode, string errorMessage) {
			outBuffer.Clear();
			outBuffer.WriteUInt16(OpError);
			outBuffer.WriteUInt16(errorCode);
			WriteString(outBuffer, errorMessage);
			SetRemoteHost(remoteHost);
			SetRemotePort(remotePort);
			await SendPacketAsync(outBuffer.ToArray());
			LogPacket(GetConnectionKey(remoteHost, remotePort), true, "[ERROR]", outBuffer.ToArray());
		}

		/// <summary>
		/// An ACK is just opcode 4 and the 16-bit block number, with no payload.
		/// </summary>
		private async Task SendAckAsync(string remoteHost, int remotePort, int blockNumber) {
			outBuffer.Clear();
			outBuffer.WriteUInt16(OpAck);
			outBuffer.WriteUInt16(blockNumber);
			SetRemoteHost(remoteHost);
			SetRemotePort(remotePort);
			await SendPacketAsync(outBuffer.ToArray());
			LogPacket(GetConnectionKey(remoteHost, remotePort), true, "[ACK]<" + blockNumber.ToString() + ">", outBuffer.ToArray());
		}

		/// <summary>
		/// Sends the next data block of a read transfer, or with retransmit set resends the block
		/// already held in Data. Timestamp holds the retransmit time and Sequence the give-up time,
		/// both in Clock milliseconds.
		/// </summary>
		private async Task SendDataBlockAsync(Packet connection, bool retransmit) {
			string remoteHost;
			int remotePort;
			int bytesRead;

			remoteHost = connection.GetOrigin();
			remotePort = connection.GetPriority();

			// Data is allocated once at the block size and reused for every read, so after each
			// read it holds the only copy of the current block for any resend.
			if (connection.Data == null)
				connection.Data = new byte[connection.GetBufferSize()];

			if (retransmit) {
				// With three retries and five seconds, Sequence sits 20000 ms after the first send
				// and each resend pushes Timestamp 5000 ms further, so resends happen near 5, 10
				// and 15 seconds and the next due check, with Timestamp at or past 20000, times
				// out.
				if (connection.Timestamp >= connection.Sequence) {
					await SendErrorAsync(remoteHost, remotePort, 0, "Timeout.");
					CloseConnection(connection.Label, 124, "Timeout.");
				} else {
					LogInfo(connection.Label, "resend the [DATA]<" + connection.Offset.ToString() + "> packet (ACK is not received)...");
					await SendDataAsync(remoteHost, remotePort, connection.Offset, connection.Data);
					// A positive GroupId, taken as the per-connection timeout in seconds,
					// overrides the server's default timeout.
					connection.Timestamp = Clock.Now() + (connection.GroupId > 0 ? connection.GroupId : GetTimeoutSeconds()) * 1000;
				}
				return;
			}

			try {
				bytesRead = await connection.PrimaryHop.ReadAsync(connection.Data);
				if (bytesRead < connection.Data.Length)
					connection.Data = StringUtil.SubArray(connection.Data, 0, bytesRead);
				// The block number advances only after the read succeeds, so a failed read leaves
				// Offset at the last block sent.
				NextBlock(connection);
				await SendDataAsync(remoteHost, remotePort, connection.Offset, connection.Data);
				connection.Timestamp = Clock.Now() + (connection.GroupId > 0 ? connection.GroupId : GetTimeoutSeconds()) * 1000;
				if (connection.GroupId <= 0)
					connection.Sequence = Clock.Now() + (GetMaxRetries() + 1) * GetTimeoutSeconds() * 1000;
				else
					connection.Sequence = Clock.Now() + (GetMaxRetries() + 1) * connection.GroupId * 1000;
				// The give-up deadline is reset on every new block, so it limits the time spent on
				// a single block, not on the whole transfer.
				connection.Retries = 1;
				connection.Length += bytesRead;
				// Checksum holds the total length when known, giving a percentage; for example
				// 1024 of 4096 bytes reports 25, and an unknown length reports -1.
				RaiseTransfer(connection.Label, 1, connection.Length, connection.Checksum > 0 ? (100 * connection.Length) / connection.Checksum : -1, connection.Data);
			} catch (System.Exception ex) {
				string message = "[" + connection.Label + "] Failed to read file: " + OAuthException.GetMessage(ex);
				await SendErrorAsync(remoteHost, remotePort, 0, message);
				CloseConnection(connection.Label, 129, message);
			}
		}

		/// <summary>
		/// Sets only the give-up deadline, with Timestamp left as it is; the timeout loop closes a
		/// connection whose Timestamp is not positive once this time passes.
		/// </summary>
		private void SetIdleDeadline(Packet connection) {
			connection.Sequence = Clock.Now() + (GetMaxRetries() + 1) * (connection.GroupId <= 0 ? GetTimeoutSeconds() : connection.GroupId) * 1000;
		}

		/// <summary>
		/// Block numbers are 16 bits; after 65535 the counter wraps to the connection's rollover
		/// value, so with rollover 0 the next block is 0, with rollover 1 it is 1.
		/// </summary>
		private void NextBlock(Packet connection) {
			connection.Offset++;
			if (connection.Offset > 65535)
				connection.Offset = connection.Revision;		// Rollover
		}

		/// <summary>
		/// A DATA packet is opcode 3, the 16-bit block number and the raw block bytes; an empty
		/// array gives the 4-byte packet that ends a transfer whose size is a multiple of the block
		/// size.
		/// </summary>
		private async Task SendDataAsync(string remoteHost, int remotePort, int blockNumber, byte[] blockData) {
			outBuffer.Clear();
			outBuffer.WriteUInt16(OpData);
			outBuffer.WriteUInt16(blockNumber);
			outBuffer.WriteBytes(blockData);
			SetRemoteHost(remoteHost);
			SetRemotePort(remotePort);
			await SendPacketAsync(outBuffer.ToArray());
			LogPacket(GetConnectionKey(remoteHost, remotePort), true, "[DATA]<" + blockNumber.ToString() + ">", outBuffer.ToArray());
		}

		/// <summary>
		/// Scans from the current position to the next zero byte, reads the bytes before it and
		/// steps over the terminator, leaving the buffer positioned at the following field. A
		/// missing terminator makes the scan run past the data, and the option loops catch that.
		/// </summary>
		private string ReadString(ByteBuffer2 buffer) {
			int length = 0;
			for (int start = buffer.Position(); buffer.ByteAt(start + length) != 0; length++) ;
			byte[] bytes = buffer.ReadBytes(length);
			buffer.Skip(1);
			return StringUtil.FromBytes(bytes);
		}

		/// <summary>
		/// Writes the string bytes followed by the single zero byte TFTP uses as a field
		/// terminator.
		/// </summary>
		private void WriteString(ByteBuffer2 buffer, string value) {
			byte[] bytes = StringUtil.ToBytes(value);
			buffer.WriteBytes(bytes);
			buffer.WriteByte(0);
		}

		/// <summary>
		/// The options list holds alternating names and values, each written as its own
		/// NUL-terminated string after opcode 6; the connection argument is not read.
		/// </summary>
		private async Task SendOackAsync(Packet connection, string remoteHost, int remotePort, ObjectList options) {
			outBuffer.Clear();
			outBuffer.WriteUInt16(OpOack);
			for (int index = 0; index < options.Count; index++) {
				WriteString(outBuffer, (string)options[index]);
			}
			SetRemoteHost(remoteHost);
			SetRemotePort(remotePort);
			await SendPacketAsync(outBuffer.ToArray());
			LogPacket(GetConnectionKey(remoteHost, remotePort), true, "[OACK]", outBuffer.ToArray());
		}

		private void LogInfo(string key, string message) {
			RaiseLog(key, PiTrailInfo, message, "Info");
		}

		/// <summary>
		/// Logs a hex or text dump of the whole packet at the request trail level, tagged as sent
		/// or received with its byte count.
		/// </summary>
		private void LogPacket(string key, bool sent, string label, byte[] data) {
			BodyBuilder dump = new BodyBuilder();
			dump.Append(data);
			RaiseLog(key, PiTrailRequest, label + (sent ? " Send " : " Recv ") + data.Length.ToString() + " bytes\r\n" + dump.Build(), "PITrail");
		}

		/// <summary>
		/// Creates at most one sender thread; it runs the async loop synchronously on a dedicated
		/// background thread, so it never keeps the process alive, and the loop clears the field on
		/// exit so a later start creates a new one.
		/// </summary>
		private void StartSenderThread() {
			lock (syncRoot) {
				if (senderThread == null) {
					senderThread = new Thread(() => RunSenderAsync().GetAwaiter().GetResult());
					senderThread.IsBackground = true;
					senderThread.Start();
					LogInfo("", "start sender thread.");
				}
			}
		}

		/// <summary>
		/// Polls all connections every 500 ms while the server is active. The key list is copied
		/// under sendLock so the table can change while the loop works outside it.
		/// </summary>
		private async Task RunTimeoutLoopAsync() {
			try {
				while (IsActive()) {
					ArrayList keyList;
					await sendLock.WaitAsync();
					try {
						keyList = new ArrayList(connections.Keys);
					} finally {
						sendLock.Release();
					}
					IEnumerator keys = keyList.GetEnumerator();
					while (keys.MoveNext()) {
						Packet connection = null;
						try {
							// A key may be removed between the copy and this lookup; the lookup
							// result is then null or an exception, and either way the entry is
							// skipped.
							connection = (Packet)ArrayUtil.Get(connections, keys.Current);
						} catch (Exception _) {
						}
						// A connection with no retransmit time but a passed give-up deadline is
						// idle: typically an upload waiting for data, or a download whose OACK got
						// no reply. The client is told of the timeout and the transfer is closed.
						if (connection != null && connection.Timestamp <= 0L && connection.Sequence > 0L && Clock.Now() >= connection.Sequence) {
							await sendLock.WaitAsync();
							try {
								await SendErrorAsync(connection.GetOrigin(), connection.GetPriority(), 0, "Timeout.");
								CloseConnection(connection.Label, 124, "Timeout.");
							} finally {
								sendLock.Release();
							}
							continue;
						}
						// Otherwise only connections whose retransmit time has arrived are
						// touched, and SendDataBlockAsync decides between resending and giving up.
						if (connection == null || connection.Timestamp <= 0L || Clock.Now() < connection.Timestamp)
							continue;
						await sendLock.WaitAsync();
						try {
							await SendDataBlockAsync(connection, true);
						} finally {
							sendLock.Release();
						}
					}
					try {
						// Thread.Sleep blocks this dedicated thread between passes, which sets the
						// polling granularity and so the possible lateness of each deadline.
						Thread.Sleep(500);
					} catch (Exception _) {
					}
				}
			} finally {
				senderThread = null;
				LogInfo("", "stop sender thread.");
			}
		}

		private async Task RunSenderAsync() {
			await RunTimeoutLoopAsync();
		}

		/// <summary>
		/// The base is switched first so IsActive is already true when the sender loop checks it;
		/// stopping needs no extra step because the loop ends once IsActive turns false.
		/// </summary>
		public override async Task SetActiveAsync(bool active) {
			await base.SetActiveAsync(active);
			if (active)
				StartSenderThread();
		}

		/// <summary>
		/// Handles three server-specific settings: a query returns the current value as text, a set
		/// stores it and returns an empty string, and any other name goes to the base.
		/// </summary>
		protected internal override async Task<string> ResolveSettingAsync(ConfigLine settings) {
			if (settings.Is("DefaultRollOverNumber")) {
				if (settings.IsQuery())
					return defaultRollover.ToString();
				defaultRollover = settings.IntValue();
				return "";
			}
			if (settings.Is("CloseStreamAfterTransfer")) {
				if (settings.IsQuery())
					return closeStreamAfterTransfer.ToString();
				closeStreamAfterTransfer = settings.BoolValue();
				return "";
			}
			if (settings.Is("IgnoreClientTimeout")) {
				if (settings.IsQuery())
					return ignoreClientTimeout.ToString();
				ignoreClientTimeout = settings.BoolValue();
				return "";
			}
			return await base.ResolveSettingAsync(settings);
		}

		public void RaiseConnected(string connectionId, int statusCode, string description) {
			if (events != null)
				events.FireConnected(connectionId, statusCode, description);
		}

		/// <summary>
		/// The accept array is a one-element out parameter: a handler sets accept[0] to false to
		/// refuse the request.
		/// </summary>
		public void RaiseConnectionRequest(string remoteHost, int remotePort, string fileName, string transferMode, int operation, bool[] accept) {
			if (events != null)
				events.FireConnectionRequest(remoteHost, remotePort, fileName, transferMode, operation, accept);
		}

		public void RaiseDisconnected(string connectionId, int statusCode, string description) {
			if (events != null)
				events.FireDisconnected(connectionId, statusCode, description);
		}

		public override void RaiseError(int errorCode, string description) {
			if (events != null)
				events.FireError(errorCode, description);
		}

		public void RaiseStartTransfer(string connectionId, int direction) {
			if (events != null)
				events.FireStartTransfer(connectionId, direction);
		}

		public void RaiseTransfer(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (events != null)
				events.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
		}

		public void RaiseEndTransfer(string connectionId, int direction) {
			if (events != null)
				events.FireEndTransfer(connectionId, direction);
		}

		public void RaiseLog(string connectionId, int logLevel, string message, string logType) {
			if (events != null)
				events.FireLog(connectionId, logLevel, message, logType);
		}

		/// <summary>
		/// Dispatches on the leading 16-bit opcode. Requests create connections; DATA, ACK and
		/// ERROR are matched to an existing connection by sender address. Unknown opcodes are
		/// dropped silently.
		/// </summary>
		private async Task HandlePacketAsync(byte[] packet, string remoteHost, int remotePort) {
			string key;
			int blockNumber;
			byte[] blockData;

			inBuffer.SetData(packet);
			inBuffer.Rewind();
			switch (inBuffer.ReadUInt16()) {
				case OpRead:		// OP_RRQ
					string fileName = ReadString(inBuffer);
					string mode = ReadString(inBuffer);
					int blockSize = defaultBlockSize;
					int rollover = this.defaultRollover;
					int timeout = -1;
					bool tsizeRequested = false;
					ObjectList options = new ObjectList();

					// Options are read as name and value pairs until the packet is used up;
					// unknown names are consumed but neither applied nor echoed, so the OACK lists
					// only accepted options.
					while (inBuffer.Remaining() > 0)
						try {
							{
								string name = ReadString(inBuffer);
								string value = ReadString(inBuffer);

								if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
									try {
										blockSize = int.Parse(value);
										// A block size below 8 keeps the default and leaves the
										// option out of the OACK, so the client falls back to
										// 512-byte blocks.
										if (blockSize < 8) {
											blockSize = defaultBlockSize;
											continue;
										}
										// Larger requests are capped and the OACK reports the
										// capped value, for example 70000 becomes 65464.
										if (blockSize > 65464) {
											blockSize = 65464;
											value = "65464";
										}
										options.Add(name);
										options.Add(value);
									} catch (Exception _) {
										continue;
									}
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
									rollover = int.Parse(value);
									options.Add(name);
									options.Add(value);
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
									tsizeRequested = true;
									options.Add(name);
									options.Add(value);
								}
								else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
									timeout = int.Parse(value);
									options.Add(name);
									options.Add(value);
								}
							}
						} catch (Exception ex) {
							RaiseError(124, "Failed to read options：" + OAuthException.GetMessage(ex));
							break;
						}

					key = GetConnectionKey(remoteHost, remotePort);
					if (connections.ContainsKey(key)) {
						Packet pending = (Packet)ArrayUtil.Get(connections, key);
						// Only an entry that has its read stream open but has sent no data yet is
						// replaced; any other entry for this address causes the repeated RRQ to be
						// ignored.
						if (pending == null || pending.PrimaryHop == null || pending.Data != null) {
							LogInfo(key, "Ignore [RRQ] packet because the connection already be connected.");
							break;
						}
						// the client repeated its request before any data was sent (its OACK was lost): start it over
						CloseConnection(key, 0, "Request repeated.");
					}
					LogPacket(key, false, "[RRQ]", packet);
					bool[] accepted = new bool[] { true };
					RaiseConnectionRequest(remoteHost, remotePort, fileName, mode, OperationGet, accepted);
					if (!accepted[0]) {
						await SendErrorAsync(remoteHost, remotePort, 0, "server refuse the client");
						break;
					}

					// Path.Combine returns the file name unchanged when it is rooted, so absolute
					// names are judged by the root check below just like relative ones.
					string readPath = Path.Combine(rootDirectory, fileName);
					if (!IsWithinRootDirectory(readPath)) {
						await SendErrorAsync(remoteHost, remotePort, 2, GetErrorText(2));
						break;
					}

					Packet readConnection = new Packet(key, remoteHost, remotePort, readPath, null, null, fileName, mode, true, blockSize, rollover, timeout);
					ArrayUtil.Put(connections, key, readConnection);

					RaiseConnected(key, 0, "OK");
					LogInfo(key, "[CONNECTED] OK");
					RaiseStartTransfer(key, 1);
					// The source of the read stream is chosen in order: payload bytes, then a
					// stream from GetDestination, then the local file named by GetSender.
					if (readConnection.GetPayload() != null && readConnection.GetPayload().Length > 0)
						readConnection.PrimaryHop = new FileReader2(readConnection.GetPayload());
					else if (readConnection.GetDestination() != null)
						readConnection.PrimaryHop = readConnection.GetDestination();
					else {
						if (readConnection.GetSender().Length == 0) {
							await SendErrorAsync(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.");
							CloseConnection(key, 126, "A valid local file must be provided for RRQ operations.");
							break;
						}
						try {
							readConnection.PrimaryHop = ByteStream.FromReader(new ReadStreamWrapper(ByteStream.FromStream(new BodyStream(readConnection.GetSender()))));
						} catch (IOException _) {
							await SendErrorAsync(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.");
							CloseConnection(key, 126, "A valid local file must be provided for RRQ operations.");
							break;
						}
						// A tsize option from the client is answered with the actual file size,
						// replacing the value at the slot after the name in the name and value
						// list.
						if (tsizeRequested) {
							string fileSize = new ByteBufferStream(readConnection.GetSender()).Length.ToString();
							for (int index = 0; index < options.Count; index += 2) {
								if (((string)options[index]).ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
									options.SetAt(fileSize, index + 1);
									break;
								}
							}
						}
					}
					try {
						// The total length is only used for progress percentages, so a stream that
						// cannot report it is tolerated.
						readConnection.Checksum = readConnection.PrimaryHop.GetLength();
					} catch (Exception _) {
					}
					// The give-up deadline is set before the first send so a client that never
					// answers the OACK is still timed out by the polling loop.
					SetIdleDeadline(readConnection);
					// When options were accepted, the first data block waits for the client's ACK
					// of block 0; without options, block 1 goes out at once.
					if (options.Count > 0) {
						await SendOackAsync(readConnection, remoteHost, remotePort, options);
						break;
					}
					await SendDataBlockAsync(readConnection, false);
					break;
				case OpWrite:		// OP_WRQ
					string writeFileName = ReadString(inBuffer);
					string writeMode = ReadString(inBuffer);
					int writeBlockSize = defaultBlockSize;
					int writeRollover = defaultRollover;
					int writeTimeout = -1;

					ObjectList writeOptions = new ObjectList();
					// Same option parsing as for reads, except that tsize is not recognised, so a
					// tsize option in a write request is not echoed.
					while (inBuffer.Remaining() > 0)
						try {
							string name = ReadString(inBuffer);
							string value = ReadString(inBuffer);
							if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
								try {
									writeBlockSize = int.Parse(value);
									if (writeBlockSize < 8) {
										writeBlockSize = defaultBlockSize;
										continue;
									}
									if (writeBlockSize > 65464) {
										writeBlockSize = 65464;
										value = "65464";
									}
									writeOptions.Add(name);
									writeOptions.Add(value);
								} catch (Exception _) {
									continue;
								}
							}
							else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
								writeRollover = int.Parse(value);
								writeOptions.Add(name);
								writeOptions.Add(value);
							}
							else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
								writeTimeout = int.Parse(value);
								writeOptions.Add(name);
								writeOptions.Add(value);
							}
						} catch (Exception ex) {
							RaiseError(124, "Failed to read options：" + OAuthException.GetMessage(ex));
							break;
						}

					key = GetConnectionKey(remoteHost, remotePort);
					// Any existing entry for this address blocks a new write request, unlike the
					// RRQ case, which may restart a pending request.
					if (connections.ContainsKey(key)) {
						LogInfo(key, "Ignore [WRQ] packet because the connection already be connected.");
						break;
					}
					LogPacket(key, false, "[WRQ]", packet);
					bool[] acceptedWrite = new bool[] { true };
					RaiseConnectionRequest(remoteHost, remotePort, writeFileName, writeMode, OperationPut, acceptedWrite);
					if (!acceptedWrite[0]) {
						await SendErrorAsync(remoteHost, remotePort, 0, "server refuse the client");
						break;
					}

					string writePath = Path.Combine(rootDirectory, writeFileName);
					if (!IsWithinRootDirectory(writePath)) {
						await SendErrorAsync(remoteHost, remotePort, 2, GetErrorText(2));
						break;
					}

					Packet writeConnection = new Packet(key, remoteHost, remotePort, writePath, null, null, writeFileName, writeMode, false, writeBlockSize, writeRollover, writeTimeout);
					ArrayUtil.Put(connections, key, writeConnection);

					RaiseConnected(key, 0, "OK");
					LogInfo(key, "[CONNECTED] OK");
					RaiseStartTransfer(key, 0);
					// The upload target is a stream from GetSource when there is one, otherwise a
					// file opened at GetSender, and an empty name is refused with error code 1.
					if (writeConnection.GetSource() == null) {
						if (writeConnection.GetSender().Length == 0) {
							await SendErrorAsync(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.");
							CloseConnection(key, 126, "A valid local file must be provided for WRQ operations.");
							break;
						}
						try {
							writeConnection.SecondaryHop = new FileReadSource(writeConnection.GetSender());
						} catch (IOException _) {
							await SendErrorAsync(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.");
							CloseConnection(key, 126, "A valid local file must be provided for WRQ operations.");
							break;
						}
					}
					else {
						writeConnection.SecondaryHop = writeConnection.GetSource();
					}

					SetIdleDeadline(writeConnection);
					if (writeOptions.Count > 0) {
						await SendOackAsync(writeConnection, remoteHost, remotePort, writeOptions);
						break;
					}
					// Without options the transfer is accepted with ACK 0, and the client then
					// sends block 1.
					await SendAckAsync(remoteHost, remotePort, 0);
					break;
				case OpData:		// OP_DATA
					key = GetConnectionKey(remoteHost, remotePort);
					// Masking the unsigned 16-bit value keeps it in 0 to 65535 before the int
					// cast.
					blockNumber = (int)(inBuffer.ReadUnsigned(2) & 0xffffffff);
					blockData = inBuffer.ReadRemaining();

					if (!connections.ContainsKey(key)) {
						LogInfo(key, "Ignore [DATA]<" + blockNumber.ToString() + "> packet because the connection does not exist.");
						await SendErrorAsync(remoteHost, remotePort, 0, "the connection does not exist");
						break;
					}

					LogPacket(key, false, "[DATA]<" + blockNumber.ToString() + ">", packet);

					Packet connection = (Packet)ArrayUtil.Get(connections, key);
					try {
						// The expected block is one past Offset, except that after 65535 it is the
						// rollover value; anything else is treated as a duplicate and only
						// re-acknowledged, so data is never written twice.
						if (blockNumber != (connection.Offset == 65535 ? connection.Revision : connection.Offset + 1)) {
							RaiseError(124, "[" + key + "] Ignore duplicate block <" + blockNumber.ToString() + "> on the connection");
							// retransmit the [ACK].
							await SendAckAsync(remoteHost, remotePort, blockNumber);
						}
						else {
							connection.SecondaryHop.Write(blockData);
							// The block is written before the ACK is sent, so a write failure is
							// reported as an error instead of being acknowledged.
							await SendAckAsync(remoteHost, remotePort, blockNumber);
							NextBlock(connection);
							SetIdleDeadline(connection);
							// The byte count assumes full blocks before this one: block 3 of 100
							// bytes with 512-byte blocks reports 1124. The count does not account
							// for block numbers that have rolled over.
							RaiseTransfer(key, 0, (blockNumber - 1) * connection.GetBufferSize() + blockData.Length, -1, blockData);
							// A block shorter than the negotiated size is the last one, and a
							// zero-length block ends a file whose size is an exact multiple.
							if (blockData.Length < connection.GetBufferSize()) {
								CloseConnection(key, 0, "OK");
							}
						}
					} catch (Exception ex) {
						string message = "[" + key + "] Failed to write file: " + OAuthException.GetMessage(ex);
						await SendErrorAsync(remoteHost, remotePort, 0, message);
						CloseConnection(key, 128, message);
					}
					break;
				case OpAck:		// OP_ACK
					string ackKey = GetConnectionKey(remoteHost, remotePort);
					int ackNumber = (int)(inBuffer.ReadUnsigned(2) & 0xffffffff);

					if (!connections.ContainsKey(ackKey)) {
						LogInfo(ackKey, "Ignore [ACK] packet because the connection does not exist.");
						break;
					}
					LogPacket(ackKey, false, "[ACK]<" + ackNumber.ToString() + ">", packet);

					Packet ackConnection = (Packet)ArrayUtil.Get(connections, ackKey);
					// An ACK for the current block moves the download forward; an ACK for block 0
					// with no Data yet is the reply to the OACK.
					if (ackNumber == ackConnection.Offset) {
						if (ackNumber == 0 && ackConnection.Data == null) {
							// transfer the first block.
							await SendDataBlockAsync(ackConnection, false);
							break;
						}
						// Data was trimmed on the final short read, so a short Data here means the
						// client has confirmed the last block.
						if (ackConnection.Data.Length < ackConnection.GetBufferSize()) {
							// last block is ACKed, the transfer completed.
							CloseConnection(ackKey, 0, "OK");
							break;
						}
						// read next block and send it.
						await SendDataBlockAsync(ackConnection, false);
					}
					else if (ackNumber == ackConnection.Offset - 1) {
						LogInfo(ackConnection.Label, "resend the [DATA]<" + ackConnection.Offset.ToString() + "> packet (previous ACK is received again)...");
						string resendHost = ackConnection.GetOrigin();
						int resendPort = ackConnection.GetPriority();
						await SendDataAsync(resendHost, resendPort, ackConnection.Offset, ackConnection.Data);
					}
					break;
				case OpError:		// OP_ERROR
					string errorKey = GetConnectionKey(remoteHost, remotePort);
					int errorCode = inBuffer.ReadUInt16();
					// A lone remaining byte is just the terminator of an empty message, which is
					// skipped so the standard text for the code is used instead.
					if (inBuffer.Remaining() == 1)
						inBuffer.Skip(1);
					string errorMessage = inBuffer.Remaining() == 0 ? GetErrorText(errorCode) : ReadString(inBuffer);
					if (connections.ContainsKey(errorKey)) {
						LogPacket(errorKey, false, "[ERROR]", packet);
						CloseConnection(errorKey, errorCode, errorMessage);
					}
					else {
						LogInfo(errorKey, "Ignore [ERROR] packet because the connection does not exist.");
					}
					break;
			}
		}

		/// <summary>
		/// Resolves both paths to full form and accepts the root itself or anything under it. For
		/// example, with root /srv/tftp, the name ../etc/x resolves to /srv/etc/x and is rejected.
		/// Appending the separator stops a sibling such as /srv/tftpx from matching, and paths that
		/// cannot be resolved count as outside.
		/// </summary>
		private bool IsWithinRootDirectory(string path) {
			try {
				string root = Path.GetFullPath(string.IsNullOrEmpty(rootDirectory) ? "." : rootDirectory);
				string full = Path.GetFullPath(path);
				string trimmedRoot = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Equals(trimmedRoot, StringComparison.Ordinal))
					return true;
				return full.StartsWith(trimmedRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			} catch (Exception _) {
				return false;
			}
		}

		/// <summary>
		/// Standard TFTP error texts for codes 0 to 7, used when a client's ERROR packet has no
		/// message and when the server reports an access violation.
		/// </summary>
		private string GetErrorText(int errorCode) {
			switch (errorCode) {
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
	}
}
