/*
 * Serves TFTP transfers over a datagram connection. Each packet is decoded under syncRoot in
 * HandleDatagram and dispatched by opcode to read requests, write requests, data blocks,
 * acknowledgements or errors. Each transfer is a TftpTransferContext stored in connections under
 * an id hashed from the client's host and port. It is created on RRQ or WRQ and removed by
 * EndConnection, which also closes streams and raises the end and disconnect events. All sends
 * share one outBuffer. A background resender thread, started by ApplyRunState(true), polls every
 * 500 ms and calls SendNextBlock to retransmit or time out transfers whose deadline has passed.
 */
using System;
using System.Globalization;

namespace CertificateTools
{
	using Asn1Support;

	/// <summary>
	/// TFTPServer implementation.
	/// </summary>
	internal class TftpServer : DataConnection
	{
		/// <summary>
		/// Stays null when the first constructor argument is not an IServerEventListener; every
		/// Raise method then does nothing.
		/// </summary>
		private IServerEventListener listener;

		/// <summary>
		/// Packet opcodes; the dispatch switch uses the same numbers as literals.
		/// </summary>
		private const int OpReadRequest = 1;
		private const int OpWriteRequest = 2;
		private const int OpData = 3;
		private const int OpAck = 4;
		private const int OpError = 5;
		private const int OpOptionAck = 6;

		/// <summary>
		/// Error codes sent in ERROR packets; GetErrorText maps each one to its text.
		/// </summary>
		private const int ErrorNotDefined = 0;
		private const int ErrorFileNotFound = 1;
		private const int ErrorAccessViolation = 2;
		private const int ErrorDiskFull = 3;
		private const int ErrorIllegalOperation = 4;
		private const int ErrorUnknownTransferId = 5;
		private const int ErrorFileExists = 6;
		private const int ErrorNoSuchUser = 7;

		private const int DirectionReceive = 0;
		private const int DirectionSend = 1;

		public TftpServer(Object e, Object o) : base(e, o)
		{
			if (e is IServerEventListener)
				listener = (IServerEventListener)e;

			SetComponentId(69);
		}

		/// <summary>
		/// Activates the TFTPServer and causes it to listen on the specified <link TFTPServer.LocalHost>:<link TFTPServer.LocalPort>.
		/// </summary>
		public void Start()
		{
			ApplyRunState(true);
		}

		/// <summary>
		/// Deactivates the TFTPServer and causes it to stop listening.
		/// </summary>
		public void Stop()
		{
			ApplyRunState(false);
		}

		/// <summary>
		/// Indicates whether the socket is active.
		/// Setting this property to true is equivalent to calling <see cref="Start"/>(), while setting it off is equivalent to <see cref="Stop"/>().
		/// </summary>
		public bool IsRunning()
		{
			return IsActive();
		}

		/// <summary>
		/// Indicates whether the socket is active.
		/// Setting this property to true is equivalent to calling <see cref="Start"/>(), while setting it off is equivalent to <see cref="Stop"/>().
		/// </summary>
		public void SetRunning(bool run)
		{
			ApplyRunState(run);
		}

		/// <summary>
		/// Used in the overall deadline: (RetryCount()+1) times the timeout in seconds.
		/// </summary>
		private int retryCount = 3;

		/// <summary>
		/// Number of retransmissions of UDP packets to send.
		/// </summary>
		public int RetryCount()
		{
			return retryCount;
		}

		/// <summary>
		/// Number of retransmissions of UDP packets to send.
		/// </summary>
		public void SetRetryCount(int count)
		{
			retryCount = count;
		}

		/// <summary>
		/// Per-packet timeout, used only when a transfer's retryLimit is not positive.
		/// </summary>
		private int timeoutSeconds = 5;

		/// <summary>
		/// Resends unacknowledged packets every PacketResendInterval seconds.
		/// </summary>
		public int TimeoutSeconds()
		{
			return timeoutSeconds;
		}

		/// <summary>
		/// Resends unacknowledged packets every PacketResendInterval seconds.
		/// </summary>
		public void SetTimeoutSeconds(int seconds)
		{
			timeoutSeconds = seconds;
		}

		/// <summary>
		/// Directory path to the files in the TFTP server.
		/// </summary>
		public string RootDirectory()
		{
			return rootDirectory;
		}

		/// <summary>
		/// Directory path to the files in the TFTP server.
		/// </summary>
		public void SetRootDirectory(string directory)
		{
			rootDirectory = directory;
		}

		/// <summary>
		/// Block size for requests that carry no valid blksize option.
		/// </summary>
		private int defaultBlockSize = 512;
		private int defaultRollover;
		/// <summary>
		/// Maps the string from MakeConnectionId to that client's TftpTransferContext; it is
		/// changed both here and by the resender thread, always under syncRoot.
		/// </summary>
		private System.Collections.Hashtable connections = new System.Collections.Hashtable();
		private System.Threading.Thread resenderThread = null;

		/// <summary>
		/// Reused for every incoming packet, so it is only touched inside the syncRoot lock.
		/// </summary>
		private FrameBuffer inBuffer = new FrameBuffer();

		/// <summary>
		/// The collective connections.
		/// </summary>
		public System.Collections.Hashtable Connections()
		{
			return connections;
		}

		/// <summary>
		/// Handles an incoming datagram.
		/// </summary>
		public override void OnDataIn(byte[] data, string host, int port)
		{
			try
			{
				// Any exception while decoding goes to HandleException, so one bad packet does not
				// escape OnDataIn.
				HandleDatagram(data, host, port);
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
		}

		private void HandleDatagram(byte[] data, string host, int port)
		{
			lock (syncRoot)
			{
				inBuffer.Load(data);
				inBuffer.Rewind();

				// The first two bytes select the packet type; unknown opcodes fall through the
				// switch and are dropped.
				int opcode = inBuffer.ReadUInt16();

				switch (opcode)
				{
					case 1: //0x0001
						{
							// File name and mode are NUL-terminated strings, read in that order.
							string fileName = ReadString(inBuffer);
							string mode = ReadString(inBuffer);
							int blockSize = defaultBlockSize;
							int rollover = defaultRollover;
							// -1 marks that the client sent no timeout option.
							int timeout = -1;
							bool sizeRequested = false;

							// Accepted options as alternating name and value strings, in the order
							// received; SendOptionAck writes them back in the same order.
							ObjectList options = new ObjectList();
							while (inBuffer.Remaining() > 0)
							{
								try
								{
									string optionName = ReadString(inBuffer);
									string optionValue = ReadString(inBuffer);

									if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
									{
										try
										{
											// Example: blksize 70000 is clamped to 65464 and
											// echoed as "65464". Values below 8 and non-numeric
											// values are dropped and not acknowledged.
											blockSize = int.Parse(optionValue);
											if (blockSize < 8)
											{
												blockSize = defaultBlockSize;
												continue;
											}
											if (blockSize > 65464)
											{
												blockSize = 65464;
												optionValue = "65464";
											}
											options.Add(optionName);
											options.Add(optionValue);
											continue;
										}
										catch (Exception)
										{
											continue;
										}
									}

									if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
									{
										// A non-numeric rollover or timeout value reaches the
										// outer catch, which raises error 124 and stops reading
										// further options.
										rollover = int.Parse(optionValue);
										options.Add(optionName);
										options.Add(optionValue);
									}
									else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
									{
										// The client's value is echoed for now and later replaced
										// with the real file length.
										sizeRequested = true;
										options.Add(optionName);
										options.Add(optionValue);
									}
									else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
									{
										timeout = int.Parse(optionValue);
										options.Add(optionName);
										options.Add(optionValue);
									}
								}
								catch (Exception ex)
								{
									RaiseError(124, "Failed to read options：" + NativeException.GetMessage(ex));
									break;
								}
							}

							string connectionId = MakeConnectionId(host, port);
							// A repeated RRQ is ignored once a data block has been sent or no file
							// is open; otherwise the old transfer is ended and started over.
							if (connections.ContainsKey(connectionId))
							{
								TftpTransferContext pending = (TftpTransferContext)ThreadWaiter.Get(connections, connectionId);
								if ((pending == null) || (pending.fileHandle == null) || (pending.dataBuffer != null))
								{
									LogInfo(connectionId, "Ignore [RRQ] packet because the connection already be connected.");
									return;
								}
								// the client repeated its request before any data was sent (its OACK was lost): start it over
								EndConnection(connectionId, 0, "Request repeated.");
							}

							LogPacket(connectionId, false, "[RRQ]", data);

							// A one-element array lets the listener refuse the request by setting
							// it to false.
							bool[] accept = new bool[] { true };
							RaiseConnectionRequest(host, port, fileName, mode, 0, accept);
							if (!accept[0])
							{
								SendError(host, port, 0, "server refuse the client");
								return;
							}

							// Names that resolve outside the root directory are refused with an
							// access-violation error and no context is created.
							string localPath = ResolveLocalPath(fileName);
							if (localPath == null)
							{
								SendError(host, port, ErrorAccessViolation, GetErrorText(ErrorAccessViolation));
								return;
							}

							TftpTransferContext context = new TftpTransferContext(connectionId, host, port, localPath, null, null, fileName, mode, true, blockSize, rollover, timeout);
							ThreadWaiter.Put(connections, connectionId, context);
							RaiseConnected(connectionId, 0, "OK");
							LogInfo(connectionId, "[CONNECTED] OK");

							RaiseStartTransfer(connectionId, 1);

							// Picks the data source in priority order: a non-empty in-memory
							// block, then a caller-supplied output stream, then a file opened by
							// the remote file name.
							if ((context.GetDataBlock() == null) || (context.GetDataBlock().Length == 0))
							{
								if (context.GetOutputStream() == null)
								{
									if (context.GetRemoteFileName().Length == 0)
									{
										SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
										EndConnection(connectionId, 126, "A valid local file must be provided for RRQ operations.");
										return;
									}

									try
									{
										context.fileHandle = ByteStream.FromStream(new RewindableStream(ByteStream.ToStream(new FileReadStream(context.GetRemoteFileName()))));
									}
									catch (System.IO.IOException)
									{
										SendError(host, port, 1, "A valid local file must be provided for RRQ operations.");
										EndConnection(connectionId, 126, "A valid local file must be provided for RRQ operations.");
										return;
									}

									// Replaces the tsize value with the file's length; the options
									// list is scanned in steps of two because it holds name and
									// value pairs.
									if (sizeRequested)
									{
										ExpiryInfo fileInfo = new ExpiryInfo(context.GetRemoteFileName());
										string size = (fileInfo.Length.ToString() ?? "");
										for (int i = 0; i < options.Count; i += 2)
											if (((String)options[i]).ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
											{
												options.SetAt(size, i + 1);
												break;
											}
									}
								}
								else
									context.fileHandle = context.GetOutputStream();
							}
							else
								context.fileHandle = new ArrayStream(context.GetDataBlock());

							try
							{
								// The available byte count becomes the denominator for percentDone
								// in SendNextBlock; if it is zero, percent is reported as -1.
								context.lastBlock = context.fileHandle.AvailableBytes();
							}
							catch (Exception)
							{
							}


							// After an OACK, block 1 is sent only when the client's ACK 0 arrives;
							// without options, block 1 goes out at once.
							if (options.Count > 0)
							{
								SendOptionAck(context, host, port, options);
								RefreshWriteTimeout(context);
							}
							else
								SendNextBlock(context, false);

							break;
						}

					case 2: //0x0002
						{
							string fileName = ReadString(inBuffer);
							string mode = ReadString(inBuffer);
							int blockSize = defaultBlockSize;
							int rollover = defaultRollover;
							int timeout = -1;

							ObjectList options = new ObjectList();
							while (inBuffer.Remaining() > 0)
							{
								try
								{
									string optionName = ReadString(inBuffer);
									string optionValue = ReadString(inBuffer);

									if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
									{
										try
										{
											blockSize = int.Parse(optionValue);
											if (blockSize < 8)
											{
												blockSize = defaultBlockSize;
												continue;
											}
											if (blockSize > 65464)
											{
												blockSize = 65464;
												optionValue = "65464";
											}
											options.Add(optionName);
											options.Add(optionValue);
											continue;
										}
										catch (Exception)
										{
											continue;
										}
									}

									if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
									{
										rollover = int.Parse(optionValue);
										options.Add(optionName);
										options.Add(optionValue);
									}
									else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
									{
										timeout = int.Parse(optionValue);
										options.Add(optionName);
										options.Add(optionValue);
									}
								}
								catch (Exception ex)
								{
									RaiseError(124, "Failed to read options：" + NativeException.GetMessage(ex));
									break;
								}
							}

							string connectionId = MakeConnectionId(host, port);
							// Unlike RRQ, a repeated WRQ from a connected client is always
							// ignored.
							if (connections.ContainsKey(connectionId))
							{
								LogInfo(connectionId, "Ignore [WRQ] packet because the connection already be connected.");
								return;
							}

							LogPacket(connectionId, false, "[WRQ]", data);

							bool[] accept = new bool[] { true };
							RaiseConnectionRequest(host, port, fileName, mode, 1, accept);
							if (!accept[0])
							{
								SendError(host, port, 0, "server refuse the client");
								return;
							}

							string localPath = ResolveLocalPath(fileName);
							if (localPath == null)
							{
								SendError(host, port, ErrorAccessViolation, GetErrorText(ErrorAccessViolation));
								return;
							}

							TftpTransferContext context = new TftpTransferContext(connectionId, host, port, localPath, null, null, fileName, mode, false, blockSize, rollover, timeout);
							ThreadWaiter.Put(connections, connectionId, context);
							RaiseConnected(connectionId, 0, "OK");
							LogInfo(connectionId, "[CONNECTED] OK");

							RaiseStartTransfer(connectionId, 0);

							// Writes go to a caller-supplied input stream if one exists, otherwise
							// to a newly created file.
							if (context.GetInputStream() == null)
							{
								if (context.GetRemoteFileName().Length == 0)
								{
									SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
									EndConnection(connectionId, 126, "A valid local file must be provided for WRQ operations.");
									return;
								}

								try
								{
									context.streamHandle = new FileWriteStream(context.GetRemoteFileName());
								}
								catch (System.IO.IOException)
								{
									SendError(host, port, 1, "A valid local file must be provided for WRQ operations.");
									EndConnection(connectionId, 126, "A valid local file must be provided for WRQ operations.");
									return;
								}
							}
							else
								context.streamHandle = context.GetInputStream();

							// Starts the idle deadline before replying, so a client that never
							// sends data is timed out by the resender.
							RefreshWriteTimeout(context);
							if (options.Count > 0)
							{
								SendOptionAck(context, host, port, options);
							}
							else
								SendAck(host, port, 0);

							break;
						}

					case 3:	//0x0003
						{
							string connectionId = MakeConnectionId(host, port);
							// Block number is the 2-byte field after the opcode.
							int blockNumber = (int)(inBuffer.ReadNumber(2) & 0xffffffffL);
							byte[] blockData = inBuffer.ReadRemaining();

							if (!connections.ContainsKey(connectionId))
							{
								LogInfo(connectionId, "Ignore [DATA]<" + blockNumber.ToString() + "> packet because the connection does not exist.");
								SendError(host, port, 0, "the connection does not exist");
								return;
							}

							LogPacket(connectionId, false, "[DATA]<" + blockNumber.ToString() + ">", data);

							TftpTransferContext context = (TftpTransferContext)ThreadWaiter.Get(connections, connectionId);

							try
							{
								// Expects the block after errorNumber, or the retries value after
								// errorNumber hits 0xffff, matching IncrementBlock. Any other
								// block is acknowledged again but not written.
								if (blockNumber != (context.errorNumber == 0xffff ? context.retries : context.errorNumber + 1))
								{
									RaiseError(124, "[" + connectionId + "] Ignore duplicate block <" + blockNumber.ToString() + "> on the connection");
									SendAck(host, port, blockNumber);
									return;
								}

								context.streamHandle.WriteBytes(blockData);

								SendAck(host, port, blockNumber);
								IncrementBlock(context);
								RefreshWriteTimeout(context);

								// Byte offset reached. Example: block 3 of 100 bytes with blksize
								// 512 gives 2*512+100 = 1124.
								RaiseTransfer(connectionId, 0, (blockNumber - 1) * context.GetBlockSizeValue() + blockData.Length, -1, blockData);

								// A block shorter than the block size ends the upload, so a file
								// that is an exact multiple of the block size ends with an empty
								// block.
								if (blockData.Length < context.GetBlockSizeValue())
									EndConnection(connectionId, 0, "OK");
							}
							catch (Exception ex)
							{
								string message = "[" + connectionId + "] Failed to write file: " + NativeException.GetMessage(ex);
								SendError(host, port, 0, message);
								EndConnection(connectionId, 128, message);
							}

							break;
						}

					case 4: //0x0004
						{
							string connectionId = MakeConnectionId(host, port);
							int blockNumber = (int)(inBuffer.ReadNumber(2) & 0xffffffffL);

							if (connections.ContainsKey(connectionId))
							{
								LogPacket(connectionId, false, "[ACK]<" + blockNumber.ToString() + ">", data);

								TftpTransferContext context = (TftpTransferContext)ThreadWaiter.Get(connections, connectionId);

								// An ACK for the current block moves on. ACK 0 with no buffer yet
								// answers the OACK, and a short last buffer means the download is
								// complete.
								if (blockNumber == context.errorNumber)
								{
									if ((blockNumber == 0) && (context.dataBuffer == null))
									{
										SendNextBlock(context, false);
										break;
									}

									if (context.dataBuffer.Length < context.GetBlockSizeValue())
									{
										EndConnection(connectionId, 0, "OK");
										break;
									}

									SendNextBlock(context, false);
									break;
								}
								else if (blockNumber == (context.errorNumber - 1))
								{
									LogInfo(context.localFileName, "resend the [DATA]<" + context.errorNumber.ToString() + "> packet (previous ACK is received again)...");
									string remoteHost = context.GetRemoteHost();
									int remotePort = context.GetTransferKind();
									SendData(remoteHost, remotePort, context.errorNumber, context.dataBuffer);
								}

								break;
							}
							else
							{
								LogInfo(connectionId, "Ignore [ACK] packet because the connection does not exist.");
								break;
							}
						}

					case 5: //0x0005
						{
							string connectionId = MakeConnectionId(host, port);
							int errorCode = inBuffer.ReadUInt16();

							// A single remaining byte is the NUL of an empty message; skipping it
							// makes GetErrorText supply the text.
							if (inBuffer.Remaining() == 1)
								inBuffer.Skip(1);

							string errorText = (inBuffer.Remaining() == 0) ? GetErrorText(errorCode) : ReadString(inBuffer);

							if (connections.ContainsKey(connectionId))
							{
								LogPacket(connectionId, false, "[ERROR]", data);
								EndConnection(connectionId, errorCode, errorText);
								break;
							}
							else
							{
								LogInfo(connectionId, "Ignore [ERROR] packet because the connection does not exist.");
								break;
							}
						}
				}
			}
		}

		/// <summary>
		/// Builds the connection id from the host and port.
		/// </summary>
		private string MakeConnectionId(string host, int port)
		{
			// The id is the hash of "host:port" widened to a non-negative long. Example: a hash of
			// -1 yields "4294967295".
			string endpoint = host + ":" + port.ToString();
			return ((endpoint.GetHashCode() & 0xffffffffL).ToString() ?? "");
		}

		/// <summary>
		/// Resolves a requested file name to a full path inside the root directory, or null if it lies outside.
		/// </summary>
		private string ResolveLocalPath(string fileName)
		{
			// An empty root directory means the process's current directory.
			string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(rootDirectory) ? "." : rootDirectory);
			string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, fileName));
			// A trailing separator keeps a sibling such as root2 from matching root. Because the
			// comparison is ordinal, case must match, and a name resolving to the root itself is
			// refused.
			string prefix = root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? root : root + System.IO.Path.DirectorySeparatorChar;
			if (!path.StartsWith(prefix, StringComparison.Ordinal))
				return null;
			return path;
		}

		private void EndConnection(string connectionId, int code, string description)
		{
			lock (syncRoot)
			{
				if (connections.ContainsKey(connectionId))
				{
					TftpTransferContext context = (TftpTransferContext)ThreadWaiter.Get(connections, connectionId);

					// note holds the error description and is cleared on success.
					context.note = (code == 0) ? "" : description;

					RaiseEndTransfer(connectionId, (context.IsCloseAfterTransfer()) ? 1 : 0);

					// Streams the server opened itself are always closed; caller-supplied streams
					// are closed only when CloseStreamAfterTransfer is true.
					if (context.fileHandle != null)
						if ((context.GetOutputStream() == null) || (closeStreamAfterTransfer))
							try
							{
								context.fileHandle.Close();
							}
							catch (Exception)
							{
							}
							finally
							{
								context.fileHandle = null;
							}
					;

					if (context.streamHandle != null)
						if ((context.GetInputStream() == null) || (closeStreamAfterTransfer))
							try
							{
								context.streamHandle.Close();
							}
							catch (Exception)
							{
							}
							finally
							{
								context.streamHandle = null;
							}
					;

					if (code != 0)
						RaiseError(code, "[" + connectionId + "] Error: " + description);

					// The context is removed before the disconnect event is raised, so handlers no
					// longer find it in Connections().
					connections.Remove(connectionId);
					RaiseDisconnected(connectionId, code, description);
					LogInfo(connectionId, "[DISCONNECT] " + description);
				}
			};
		}

		private FrameBuffer outBuffer = new FrameBuffer();

		private void SendError(string host, int port, int code, string description)
		{
			lock (syncRoot)
			{
				// All send helpers share outBuffer, so each builds and sends its packet inside the
				// syncRoot lock.
				outBuffer.Clear();
				// ERROR layout: opcode 5, 2-byte code, then NUL-terminated text.
				outBuffer.WriteUInt16(5);
				outBuffer.WriteUInt16(code);
				WriteString(outBuffer, description);

				SetRemoteHost(host);
				SetRemotePort(port);
				SendBytes(outBuffer.ToArray());
				LogPacket(MakeConnectionId(host, port), true, "[ERROR]", outBuffer.ToArray());
			};
		}

		private void SendAck(string host, int port, int blockNumber)
		{
			lock (syncRoot)
			{
				outBuffer.Clear();
				outBuffer.WriteUInt16(4);
				outBuffer.WriteUInt16(blockNumber);

				SetRemoteHost(host);
				SetRemotePort(port);
				SendBytes(outBuffer.ToArray());
				LogPacket(MakeConnectionId(host, port), true, "[ACK]<" + blockNumber.ToString() + ">", outBuffer.ToArray());
			};
		}

		private void SendNextBlock(TftpTransferContext context, bool resend)
		{
			lock (syncRoot)
			{
				string host = context.GetRemoteHost();
				int port = context.GetTransferKind();

				if (context.dataBuffer == null)
				{
					// The buffer is allocated once at the block size; a short read shrinks it, and
					// the ACK handler treats that shorter length as the final block.
					context.dataBuffer = new byte[context.GetBlockSizeValue()];
				}

				if (!resend)
				{
					try
					{
						int count = context.fileHandle.ReadInto(context.dataBuffer);
						if (count < context.dataBuffer.Length)
							context.dataBuffer = StringUtil.SubArray(context.dataBuffer, 0, count);

						IncrementBlock(context);
						SendData(host, port, context.errorNumber, context.dataBuffer);

						// totalBytes is the next resend time and transferredBytes the give-up
						// time. With defaults of 3 retries and 5 seconds, these are now+5000 and
						// now+20000 ms.
						context.totalBytes = ArrayUtil.NowMillis() + ((context.retryLimit > 0) ? context.retryLimit : TimeoutSeconds()) * 1000;

						if (context.retryLimit <= 0)
							context.transferredBytes = ArrayUtil.NowMillis() + (RetryCount() + 1) * TimeoutSeconds() * 1000;
						else
							context.transferredBytes = ArrayUtil.NowMillis() + (RetryCount() + 1) * context.retryLimit * 1000;

						context.pendingCount = 1;
						context.counter += count;

						// Example: 1024 bytes sent of 4096 available gives 25 percent.
						RaiseTransfer(context.localFileName, 1, context.counter, (context.lastBlock > 0 ? (int)(100L * context.counter / context.lastBlock) : -1), context.dataBuffer);
					}
					catch (Exception ex)
					{
						string message = "[" + context.localFileName + "] Failed to read file: " + NativeException.GetMessage(ex);
						SendError(host, port, 0, message);
						EndConnection(context.localFileName, 129, message);
					}
				}
				else
				{
					// With the defaults, resends happen at 5, 10 and 15 seconds; at 20 seconds the
					// resend time reaches the give-up time and the transfer ends with a timeout.
					if (context.totalBytes >= context.transferredBytes)
					{
						SendError(host, port, 0, "Timeout.");
						EndConnection(context.localFileName, 124, "Timeout.");
						return;
					}

					LogInfo(context.localFileName, "resend the [DATA]<" + context.errorNumber.ToString() + "> packet (ACK is not received)...");
					SendData(host, port, context.errorNumber, context.dataBuffer);
					context.totalBytes = ArrayUtil.NowMillis() + ((context.retryLimit > 0) ? context.retryLimit : TimeoutSeconds()) * 1000;
				}
			};
		}

		private void SendOptionAck(TftpTransferContext context, string host, int port, ObjectList options)
		{
			lock (syncRoot)
			{
				outBuffer.Clear();
				outBuffer.WriteUInt16(6);
				// Each option name and value is written NUL-terminated, alternating as stored.
				for (int i = 0; i < options.Count; i++)
				{
					WriteString(outBuffer, (string)(options[i]));
				}

				SetRemoteHost(host);
				SetRemotePort(port);
				SendBytes(outBuffer.ToArray());
				LogPacket(MakeConnectionId(host, port), true, "[OACK]", outBuffer.ToArray());
			};
		}

		private void SendData(string host, int port, int blockNumber, byte[] blockData)
		{
			lock (syncRoot)
			{
				outBuffer.Clear();
				outBuffer.WriteUInt16(3);
				outBuffer.WriteUInt16(blockNumber);
				outBuffer.WriteBytes(blockData);

				SetRemoteHost(host);
				SetRemotePort(port);
				SendBytes(outBuffer.ToArray());
				LogPacket(MakeConnectionId(host, port), true, "[DATA]<" + blockNumber.ToString() + ">", outBuffer.ToArray());
			};
		}

		private void IncrementBlock(TftpTransferContext context)
		{
			context.errorNumber++;

			// After 65535, the block counter continues from the value in retries.
			if (context.errorNumber > 0xffff)
				context.errorNumber = context.retries;
		}

		private void RefreshWriteTimeout(TftpTransferContext context)
		{
			// Both deadlines are set to the same time, so the resender's first check after it
			// passes ends the transfer with a timeout instead of resending.
			context.transferredBytes = ArrayUtil.NowMillis() + (RetryCount() + 1) * ((context.retryLimit > 0) ? context.retryLimit : TimeoutSeconds()) * 1000;
			context.totalBytes = context.transferredBytes;
		}

		private string ReadString(FrameBuffer buffer)
		{
			int length = 0;
			// Scans ahead to the NUL terminator, reads the bytes before it, then skips the
			// terminator.
			for (int start = buffer.Position(); buffer.PeekByte(start + length) != 0; length++)
				;

			byte[] bytes = buffer.ReadBytes(length);
			buffer.Skip(1);

			return StringUtil.BytesToString(bytes);
		}

		private void WriteString(FrameBuffer buffer, string text)
		{
			byte[] bytes = StringUtil.StringToBytes(text);
			buffer.WriteBytes(bytes);
			buffer.WriteByte(0);
		}

		private void LogInfo(string connectionId, string message)
		{
			RaiseLog(connectionId, 1, message, "Info");
		}

		private void LogPacket(string connectionId, bool sent, string label, byte[] packet)
		{
			TextBuffer dump = new TextBuffer();
			dump.AppendBytes(packet);
			// Logged at level 3 under type PITrail, with the direction, size and packet bytes.
			RaiseLog(connectionId, 3, label + (sent ? " Send " : " Recv ") + packet.Length.ToString() + " bytes\r\n" + dump.GetText(), "PITrail");
		}

		private bool ignoreClientTimeout = false;

		private void StartResender()
		{
			lock (syncRoot)
			{
				// Only one resender thread runs; the loop resets the field on exit so a later
				// Start can create a new one.
				if (resenderThread == null)
				{
					resenderThread = new System.Threading.Thread(new System.Threading.ThreadStart(ResenderLoop));
					resenderThread.IsBackground = UseDaemonThreads;
					resenderThread.Name = "TFTPServer-Resender-Thread";
					resenderThread.Start();
					LogInfo("", "start sender thread.");
				}
			}
		}

		private void ResenderLoop()
		{
			try
			{
				while (IsActive())
				{
					lock (syncRoot)
					{
						// Iterates a copy of the keys because SendNextBlock may call
						// EndConnection, which removes entries from connections.
						for (System.Collections.IEnumerator keys = new System.Collections.ArrayList(connections.Keys).GetEnumerator(); keys.MoveNext();)
						{
							Object key = keys.Current;

							TftpTransferContext context = null;

							try
							{
								context = (TftpTransferContext)ThreadWaiter.Get(connections, key);
							}
							catch (Exception)
							{
							}

							// Contexts with no deadline set (totalBytes zero or less) are skipped.
							if ((context != null) && (context.totalBytes > 0) && (ArrayUtil.NowMillis() >= context.totalBytes))
								SendNextBlock(context, true);
						}
					}

					try
					{
						// Sleeps outside the lock so packets can be handled between polls.
						System.Threading.Thread.Sleep(500);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				resenderThread = null;
				LogInfo("", "stop sender thread.");
			}
		}

		private string GetErrorText(int code)
		{
			switch (code)
			{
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

		public override void ApplyRunState(bool run)
		{
			// The base class is switched first; the resender loop exits on its own once IsActive()
			// turns false.
			base.ApplyRunState(run);
			if (run)
				StartResender();
		}

		/// <summary>
		/// Handles getting and setting config values
		/// </summary>
		protected internal override String ApplySetting(PropertyRequest request)
		{
			if (request.IsNamed("DefaultRollOverNumber"))
			{
				// A get returns the current value as text; a set stores it and returns an empty
				// string.
				if (request.IsGet())
					return (defaultRollover.ToString() ?? "");
				defaultRollover = request.GetInt();
			}

			else if (request.IsNamed("CloseStreamAfterTransfer"))
			{
				if (request.IsGet())
					return (closeStreamAfterTransfer.ToString() ?? "");
				closeStreamAfterTransfer = request.GetBool();
			}

			else if (request.IsNamed("IgnoreClientTimeout"))
			{
				if (request.IsGet())
					return (ignoreClientTimeout.ToString() ?? "");
				ignoreClientTimeout = request.GetBool();
			}

			else
				return (base.ApplySetting(request));
			return "";
		}

		//Event Trigger Methods
		//Methods to raise each of the events

		public void RaiseConnected(String connectionId, int statusCode, String description)
		{
			if (listener != null)
				listener.FireConnected(connectionId, statusCode, description);
		}

		public void RaiseConnectionRequest(String host, int port, String fileName, String mode, int transferKind, bool[] accept)
		{
			if (listener != null)
				listener.FireConnectionRequest(host, port, fileName, mode, transferKind, accept);
		}

		public void RaiseDisconnected(String connectionId, int statusCode, String description)
		{
			if (listener != null)
				listener.FireDisconnected(connectionId, statusCode, description);
		}

		public override void RaiseError(int errorCode, String description)
		{
			if (listener != null)
				listener.FireError(errorCode, description);
		}

		public void RaiseStartTransfer(String connectionId, int direction)
		{
			if (listener != null)
				listener.FireStartTransfer(connectionId, direction);
		}

		public void RaiseTransfer(String connectionId, int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (listener != null)
				listener.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
		}

		public void RaiseEndTransfer(String connectionId, int direction)
		{
			if (listener != null)
				listener.FireEndTransfer(connectionId, direction);
		}

		public void RaiseLog(String connectionId, int logLevel, String message, String logType)
		{
			if (listener != null)
				listener.FireLog(connectionId, logLevel, message, logType);
		}

		/// <summary>
		/// When true, EndConnection also closes caller-supplied streams.
		/// </summary>
		private bool closeStreamAfterTransfer = true;

		/// <summary>
		/// Empty means ResolveLocalPath uses the current directory.
		/// </summary>
		private String rootDirectory = "";

	}
}
