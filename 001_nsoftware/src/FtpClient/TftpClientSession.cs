/*
 * Runs a TFTP client transfer over a packet connection supplied by the base class. A read or write
 * request is built in a send buffer, sent, and resent until a matching reply arrives or the
 * retries run out. Incoming datagrams reach ProcessPacketAsync, which filters them by host and
 * port, copies the matching one into the receive buffer and records its opcode for the waiting
 * sender. RunTransferAsync drives a get or put as a lockstep exchange of data and ack packets
 * against a local file or a caller-supplied stream. When the owner implements IFileEvents, it
 * receives start, progress, end and error events. The busy check and the current-action state are
 * guarded by locking _tFf, so only one transfer runs at a time.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient
{
	class TftpClientSession : ConnectionBase
	{
		public const int MaxBlockSizeLimit = 8000;
		public const int ErrorPacketTooLarge = 122;
		public const int ErrorWrongServerResponse = 123;
		public const int ErrorServerError = 124;
		public const int ErrorInvalidServerResponse = 125;
		public const int ErrorNoLocalFile = 126;
		public const int ErrorOpenLocalFile = 127;
		public const int ErrorWriteLocalFile = 128;
		public const int ErrorReadLocalFile = 129;
		public const int ErrorBusy = 130;
		public const int ErrorUnknownBlockSize = 131;
		public const int ErrorCodeLimit = 8127;
		private const string BlockSizeOptionName = "blksize";
		private const string RolloverOptionName = "rollover";
		private const string TimeoutOptionName = "timeout";
		private const int DefaultPort = 69;
		private const bool DefaultCloseStreamAfterTransfer = true;
		private const int ActionNone = 0;
		private const int ActionGet = 1;
		private const int ActionPut = 2;
		private const int MaxBlockSize = 65464;
		private const int MinBlockSize = 8;
		private const int DefaultBlockSize = 512;
		private const int HeaderSize = 4;
		/// <summary>
		/// Sized for the largest data packet, which is the 4-byte header plus MaxBlockSize. A full
		/// 65464-byte block therefore fits in either buffer without overflow.
		/// </summary>
		private const int BufferSize = 65464 + 4;
		/// <summary>
		/// Each opcode is sent and read as a two-byte big-endian field whose first byte is always
		/// 0.
		/// </summary>
		private const byte OpcodeReadRequest = 1;
		private const byte OpcodeWriteRequest = 2;
		private const byte OpcodeData = 3;
		private const byte OpcodeAck = 4;
		private const byte OpcodeError = 5;
		private const byte OpcodeOptionAck = 6;
		public const int ModeOctet = 0;
		public const int ModeNetascii = 1;

		/// <summary>
		/// Holds ActionNone while idle. RunTransferAsync sets it under the lock before a transfer
		/// starts and clears it in its finally block.
		/// </summary>
		private int _currentAction;
		private FtpLogging.ByteStream _uploadStream;
		private FtpLogging.ByteStream _downloadStream;
		private bool _closeStreamAfterTransfer = DefaultCloseStreamAfterTransfer;
		private int _sendLength;
		private int _receivedLength;
		private int _serverPort;
		private int _blockSize = DefaultBlockSize;
		private IFileEvents _events;
		private byte[] _receiveBuffer = new byte[BufferSize];
		private byte[] _sendBuffer = new byte[BufferSize];
		private string _localFile = "";
		private string _remoteFile = "";
		private int _retryCount = 3;
		private int _remotePort = DefaultPort;
		/// <summary>
		/// SendPacketAsync clears this flag before each send, and ProcessPacketAsync sets it when a
		/// reply matches. While it is set, further datagrams are dropped.
		/// </summary>
		private bool _packetAccepted;
		private int _timeoutSeconds = 5;
		private int _lastOpcode;
		/// <summary>
		/// Block number that the next expected reply must carry, and the number written into
		/// outgoing data or ack packets.
		/// </summary>
		private int _blockNumber;
		/// <summary>
		/// Value the block counter wraps to after 65535. SetRollOverNumber limits it to 0 or 1.
		/// </summary>
		private int _rollOverNumber;
		private bool _sendRolloverOption;
		private int _transferMode;
		private int _timeoutOption;

		/// <summary>
		/// Events are only raised when the owner implements IFileEvents. Otherwise the On* methods
		/// do nothing.
		/// </summary>
		public TftpClientSession(Object owner, Object context) : base (owner, context)
		{
			if (owner is IFileEvents)
			{
				_events = (IFileEvents)owner;
			}
			ResetState();
		}

		public override async Task ResetAsync()
		{
			ResetState();
		}

		/// <summary>
		/// _blockSize and _timeoutOption are not touched here, so a reset keeps their current
		/// values.
		/// </summary>
		private void ResetState() // handles (re)setting our configuration properties and initializing our properties
		{
			_currentAction = ActionNone;
			_uploadStream = null;
			_downloadStream = null;
			_closeStreamAfterTransfer = DefaultCloseStreamAfterTransfer;
			_receiveBuffer = new byte [BufferSize];
			_sendBuffer = new byte [BufferSize];
			_sendLength = 0;
			_receivedLength = 0;
			_serverPort = 0;
			_localFile = "";
			_remoteFile = "";
			_retryCount = 3;
			_remotePort = DefaultPort;
			_timeoutSeconds = 5;
			_packetAccepted = false;
			_lastOpcode = 0;
			_blockNumber = 0;
			_rollOverNumber = 0;
			_sendRolloverOption = false;
			_transferMode = 0;
			_TWi(60);
		}

		public async Task GetAsync()
		{
				await StartTransferAsync(ActionGet);
		}

		public async Task PutAsync()
		{
				await StartTransferAsync(ActionPut);
		}

		/// <summary>
		/// A non-null stream clears the local file path, so a stream and a path are not both active
		/// for a direction. SetLocalFilePath does the reverse.
		/// </summary>
		public async Task SetDownloadStreamAsync(FtpLogging.ByteStream stream)
		{
			_downloadStream = stream; 
			if (stream != null)
				_localFile = "";
		}

		public void SetDownloadStream(FtpLogging.ByteStream stream)
		{
			_downloadStream = stream; 
			if (stream != null) _localFile = "";
		}

		public async Task SetUploadStreamAsync(FtpLogging.ByteStream stream)
		{
			_uploadStream = stream; 
			if (stream != null)
				_localFile = "";
		}

		public void SetUploadStream(FtpLogging.ByteStream stream)
		{
			_uploadStream = stream; 
			if (stream != null) _localFile = "";
		}

		/// <summary>
		/// When line._odf() is true, the current value is returned as text. Otherwise the value is
		/// read from the line, stored, and an empty string is returned. Names not handled here fall
		/// through to the base class.
		/// </summary>
		protected internal override async Task<String> ProcessOptionAsync(ConfigLine line)
		{
			if (line._I0d("CloseStreamAfterTransfer"))
			{
				if (!line._odf()) { _closeStreamAfterTransfer = line._irB(); return ""; }
				return _closeStreamAfterTransfer.ToString() ?? "";
			}
			else if (line._I0d("TransferMode"))
			{
				if (line._odf()) { return GetTransferMode().ToString() ?? ""; }
				SetTransferMode(line._TOg());
			}
			else if (line._I0d("BlockSize"))
			{
				if (line._odf()) { return GetBlockSize().ToString() ?? ""; }
				SetBlockSize(line._TOg());
			}
			else if (line._I0d("RollOverNumber"))
			{
				if (line._odf()) { return GetRollOverNumber().ToString() ?? ""; }
				SetRollOverNumber(line._TOg());
			}
			else if (line._I0d("SendRolloverOption"))
			{
				if (line._odf()) { return GetSendRolloverOption().ToString() ?? ""; }
				SetSendRolloverOption(line._irB());
			}
			else if (line._I0d("TimeoutOption"))
			{
				if (line._odf()) { return GetTimeoutOption().ToString() ?? ""; }
				SetTimeoutOption(line._TOg());
			}
			else
			{
				return await base.ProcessOptionAsync(line);
			}
			return "";
		}

		public String GetLocalFilePath()
		{
			return _localFile;
		}

		/// <summary>
		/// A non-empty path drops both streams, so the next transfer opens this file instead.
		/// </summary>
		public void SetLocalFilePath( String value)
		{
			_localFile = StringUtil._T5G(value); if (_localFile.Length != 0) { _downloadStream = null; _uploadStream = null; }
		}
		public String GetRemoteFileName()
		{
			return _remoteFile;
		}

		public void SetRemoteFileName( String value)
		{
			 _remoteFile = value != null ? value : "";
		}
		public String GetHost()
		{
			return _8uE();
		}
		public void SetHost( String value)
		{
			_rje(value);
		}

		public int GetRetryCount()
		{
			return _retryCount;
		}
		public void SetRetryCount( int value)
		{
			// Negative values become 0. With 0, the packet is sent once and waits through a single
			// timeout window. With 3, it is sent once and resent three times, so it can wait about
			// four timeouts before failing.
			_retryCount = value < 0 ? 0 : value;
		}

		public int GetTimeoutSeconds()
		{
			return _timeoutSeconds;
		}
		public void SetTimeoutSeconds( int value)
		{
			_timeoutSeconds = value;
		}

		public int GetWindowSize()
		{
			return _remotePort;
		}
		public void SetWindowSize( int value)
		{
			 _remotePort = value;
		}

		public int GetTransferMode()
    {
		return _transferMode;
	}
		public void SetTransferMode( int value) {

 _transferMode = value;
		}
		public bool IsIdle()
		{
			return _currentAction == ActionNone;
		}

		public async Task StartTransferAsync(int action)
		{
			await RunTransferAsync(action);
		}

		/// <summary>
		/// With a rollover number of 0, block 65535 is followed by 0. With 1, it is followed by 1.
		/// </summary>
		private void IncrementBlockNumber() // rolls over to the roll over number after block 65535
		{
			_blockNumber++;
			if (_blockNumber > 65535)
			{
				_blockNumber = GetRollOverNumber();
			}
		}

		/// <summary>
		/// ActionNone only calls _WKB and returns. Any other action claims the session under the
		/// lock and throws ErrorBusy if a transfer is already running. If the connection setup
		/// fails, the action is cleared again before the exception is rethrown.
		/// </summary>
		private async Task RunTransferAsync(int action)
		{
			if (action == ActionNone)
			{
				await _WKB();
				return;
			}
			lock (_tFf)
			{
				if (_currentAction != ActionNone)
				{
					throw new OAuthException(ErrorBusy, "Busy performing current action.");
				}
				_ulH();
				_currentAction = action;
			}
			try
			{
				_sBE(0);
				_7mD(_remotePort);
				await _FGB(true);
			}
			catch
			{
				lock (_tFf)
				{
					_currentAction = ActionNone;
				}
				throw;
			}
			FtpLogging.ByteStream localTarget = null;
			FtpLogging.ByteStream localSource = null;
			int requestedBlockSize = 0;
			OAuthException closeError = null;
			bool completed = false;
			try
			{
				switch (action)
				{
					case ActionGet:
						if (_downloadStream == null)
						{
							if ((_localFile.Length == 0))
							{
								throw new OAuthException(ErrorNoLocalFile, "A valid local file must be provided for put operations.");
							}
							try
							{
								localTarget = FtpLogging.ByteStream._gJg(new FtpLogging.ReadStreamAdapter(FtpLogging.ByteStream._Vtf(new FtpLogging.FileReadSource(_localFile))));
							}
							catch (IOException e)
							{
								String s = "Cannot open local file: " + OAuthException._1TE(e);
								throw new OAuthException(ErrorOpenLocalFile, s);
							}
						}
						else
						{
							localTarget = _downloadStream;
						}
						// Resetting the server port lets the first reply fix the port this
						// transfer talks to. Block 1 is the first data block a read expects.
						_serverPort = 0;
						_blockNumber = 1;
						await SendRequestAsync(OpcodeReadRequest);
						// A server that ignores options answers with plain data in 512-byte blocks.
						if (_lastOpcode == OpcodeData && GetBlockSize() != DefaultBlockSize)
						{
							requestedBlockSize = GetBlockSize();
							_blockSize = DefaultBlockSize;
						}
						// Acking block 0 confirms the server's option ack. SendAckAsync then
						// advances the counter to 1, so the first data block is accepted.
						if (_lastOpcode == OpcodeOptionAck)
						{ // Checks if options were accepted by the server
							_blockNumber = 0;
							await SendAckAsync(true);
						}
						if (_lastOpcode != OpcodeData)
						{
							throw new OAuthException(ErrorWrongServerResponse, "Wrong response from server.");
						}
						lock (_tFf)
						{
							OnStartTransfer(1);
							OnTransfer(1, 0, -1, Defaults._fJg);
						}
						while (true)
						{
							// The payload follows the 4-byte header. For example, a 516-byte
							// packet carries 512 data bytes.
							int received = _receivedLength - HeaderSize;
							byte[] data;
							if (localTarget == null)
							{
								data = new byte[received];
								System.Array.Copy(_receiveBuffer, 4, data, 0, data.Length);
							}
							else
							{
								try
								{
									await localTarget._CXd(_receiveBuffer, 4, received);
								}
								catch (IOException e)
								{
									String s = "Cannot write to local file: " + OAuthException._1TE(e);
									throw new OAuthException(ErrorWriteLocalFile, s);
								}
								// When a target receives the data, the progress event gets an
								// empty array instead of a copy of the bytes.
								data = Defaults._fJg;
							}
							lock (_tFf)
							{
								// Gives the byte offset after this block. For example, block 3
								// holding 200 bytes with 512-byte blocks gives 2*512+200 = 1224.
								OnTransfer(1, (_blockNumber - 1) * GetBlockSize() + received, -1, data);
							}
							// A short block ends the transfer. The final ack is sent without
							// waiting, because no further data follows.
							if (received < GetBlockSize())
							{
								await SendAckAsync(false);
								break;
							}
							// Acks the current block and advances the counter, then waits for the
							// next data block.
							await SendAckAsync(true);
							if (_lastOpcode != OpcodeData)
							{
								throw new OAuthException(ErrorWrongServerResponse, "Wrong response from server.");
							}
						}
						lock (_tFf)
						{
							OnEndTransfer(1);
						}
						break;

					case ActionPut:
						long fileSize = 0;
						if (_uploadStream == null)
						{
							if ((_localFile.Length == 0))
							{
								throw new OAuthException(ErrorNoLocalFile, "A valid local file must be provided for put operations.");
							}
							try
							{
								localSource = FtpLogging.ByteStream._gJg(new FtpLogging.ReadStreamWrapper(FtpLogging.ByteStream._Vtf(new FtpLogging.BodyStream(_localFile))));
							}
							catch (IOException e)
							{
								String s = "Cannot open local file: " + OAuthException._1TE(e);
								throw new OAuthException(ErrorOpenLocalFile, s);
							}
						}
						else
						{
							localSource = _uploadStream;
						}
						// If the size cannot be read, fileSize stays 0 and every progress event
						// reports 100 percent.
						try
						{
							fileSize = localSource._LKd();
						}
						catch (Exception )
						{}
						_serverPort = 0;
						// Block 0 is expected because a plain server acks a write request with
						// block number 0.
						_blockNumber = 0;
						await SendRequestAsync(OpcodeWriteRequest);
						// Without an option ack the server ignored the options, so blocks of 512
						// bytes are sent.
						if (_lastOpcode != OpcodeOptionAck && GetBlockSize() != DefaultBlockSize)
						{
							requestedBlockSize = GetBlockSize();
							_blockSize = DefaultBlockSize;
						}
						// Accepts only an option ack, or a plain ack whose big-endian block number
						// in bytes 2 and 3 is zero.
						if (_lastOpcode != OpcodeOptionAck && ((_lastOpcode != OpcodeAck) || ((_receiveBuffer[2] * 256 + _receiveBuffer[3]) != 0)))
						{
							throw new OAuthException(ErrorInvalidServerResponse, "Invalid server response.");
						}
						lock (_tFf)
						{
							OnStartTransfer(0);
							OnTransfer(0, 0, 0, Defaults._fJg);
						}
						_sendBuffer[0] = 0;
						_sendBuffer[1] = OpcodeData;
						// Starting read at the block size makes the loop run at least once.
						int read = GetBlockSize();
						_blockNumber = 1;
						// If the source length is an exact multiple of the block size, the last
						// pass reads 0 bytes and sends a 4-byte data packet that ends the
						// transfer.
						while (read == GetBlockSize())
						{ // TFTP closes session after sending a datagram smaller than the block size
							// Block number in big-endian order. For example, block 300 becomes
							// bytes 1 and 44.
							_sendBuffer[2] = (byte)(_blockNumber / 256);
							_sendBuffer[3] = (byte)(_blockNumber % 256);
							try
							{
								read = 0;
								// Reads repeat until the block is full or the source returns -1.
								// This lets a source that returns short reads still produce full
								// blocks.
								while (read != GetBlockSize())// block size is usually 512 bytes, but it can be set up to 65464
								{
									int count = await localSource._ueB(_sendBuffer, 4 + read, GetBlockSize() - read);
									if (count == -1)
									{
										break;
									}
									read += count;
								}
							}
							catch (IOException e)
							{
								String s = "Cannot read from local file: " + OAuthException._1TE(e);
								throw new OAuthException(ErrorReadLocalFile, s);
							}
							_sendLength = 4 + read;
							// Waits for an ack whose number matches this block. An error reply is
							// also accepted, and then fails the opcode check below.
							await SendPacketAsync(true);
							if (_lastOpcode != OpcodeAck)
							{
								throw new OAuthException(ErrorInvalidServerResponse, "Invalid server response.");
							}
							byte[] data = new byte [read];
							System.Array.Copy(_sendBuffer, 4, data, 0, data.Length);
							lock (_tFf)
							{
								// Percent done is computed in integer arithmetic. For example, a
								// 1500-byte file after block 2 gives sent = 1024 and 100*1024/1500
								// = 68.
								long sent = ((_blockNumber - 1) * GetBlockSize() + read);
								OnTransfer(0, (int)sent, ((fileSize == 0) ? 100 : (int)(100 * sent / fileSize)), data);
							}
							IncrementBlockNumber();
						}
						lock (_tFf)
						{
							OnEndTransfer(0);
						}
						break;
				}
				completed = true;
			}
			finally
			{
				// A target is closed when the caller supplied no stream or asked for streams to be
				// closed. A close failure is kept rather than thrown at once.
				if (_downloadStream == null || _closeStreamAfterTransfer) {
					if (localTarget != null)
					{
						try
						{
							localTarget._9fB();
						}
						catch (IOException e)
						{
							String s = "Cannot write to local file: " + OAuthException._1TE(e);
							closeError = new OAuthException(ErrorWriteLocalFile, s);
						}
					}
				}
				// Errors while closing the source are ignored.
				if (_uploadStream == null || _closeStreamAfterTransfer) {
					if (localSource != null)
					{
						try
						{
							localSource._9fB();
						}
						catch (IOException )
						{}
					}
				}
				await _FGB(false);
				lock (_tFf)
				{
					_currentAction = ActionNone;
					_Wbi();
				}
				// Restores the block size the caller asked for if it was lowered to 512 for a
				// server that ignored options.
				if (requestedBlockSize != 0)
				{
					_blockSize = requestedBlockSize;
				}
				// A close error is only thrown after a completed transfer, so it never hides the
				// exception that stopped an unfinished one.
				if (completed && closeError != null)
				{
					throw closeError;
				}
			}
		}

		public int GetCurrentAction()
		{
			return _currentAction;
		}

		/// <summary>
		/// Appends the name, a NUL byte, the value as decimal text and another NUL. For example,
		/// block size 1024 appends "blksize", 0, "1024", 0.
		/// </summary>
		private void AppendOption(string name, int value)
		{
			byte[] bytes = StringUtil._UtH(name);
			System.Array.Copy(bytes, 0, _sendBuffer, _sendLength, bytes.Length);
			_sendLength += bytes.Length;
			_sendBuffer[_sendLength++] = 0;
			bytes = StringUtil._UtH(value.ToString() ?? "");
			System.Array.Copy(bytes, 0, _sendBuffer, _sendLength, bytes.Length);
			_sendLength += bytes.Length;
			_sendBuffer[_sendLength++] = 0;
		}

		/// <summary>
		/// Builds the packet as 0, opcode, file name, 0, mode, 0, followed by any options. The
		/// blksize option is only sent for a non-default size, rollover only when enabled, and
		/// timeout only when it is above 0.
		/// </summary>
		internal async Task SendRequestAsync(byte opcode)
		{
			_sendLength = 0;
			_sendBuffer[_sendLength++] = 0;
			_sendBuffer[_sendLength++] = opcode;
			byte[] fileName = StringUtil._UtH(_remoteFile);
			System.Array.Copy(fileName, 0, _sendBuffer, _sendLength, fileName.Length);
			_sendLength += fileName.Length;
			_sendBuffer[_sendLength++] = 0;
			byte[] mode = StringUtil._UtH(GetTransferMode() == ModeNetascii ? "netascii" : "octet");
			System.Array.Copy(mode, 0, _sendBuffer, _sendLength, mode.Length);
			_sendLength += mode.Length;
			_sendBuffer[_sendLength++] = 0;
			if (DefaultBlockSize != GetBlockSize())
			{
				AppendOption(BlockSizeOptionName, GetBlockSize());
			}
			if (GetSendRolloverOption())
			{
				AppendOption(RolloverOptionName, GetRollOverNumber());
			}
			if (GetTimeoutOption() > 0)
			{
				AppendOption(TimeoutOptionName, GetTimeoutOption());
			}
			await SendPacketAsync(true);
			// An error reply carries its code in bytes 2 and 3 and its text from byte 4. The
			// trailing NUL is left out of the message.
			if (_lastOpcode == OpcodeError)
			{
				int code = StringUtil._cCd(_receiveBuffer, 2, 2);
				String message = "Server error. [" + code.ToString() + "] ";
				message = message + StringUtil._l1D(_receiveBuffer, 4, Math.Max(0, _receivedLength - 4 - 1)) + ".";
				throw new OAuthException(ErrorServerError, message);
			}
		}

		internal async Task SendAckAsync(bool waitForReply)
		{
			_sendLength = 0;
			_sendBuffer[_sendLength++] = 0;
			_sendBuffer[_sendLength++] = OpcodeAck;
			// The ack carries the current block number. The counter is advanced afterwards only if
			// the previous reply was accepted, so the next reply must carry the following number.
			_sendBuffer[_sendLength++] = (byte)(_blockNumber / 256);
			_sendBuffer[_sendLength++] = (byte)(_blockNumber % 256);
			if (_packetAccepted)
			{
				IncrementBlockNumber();
			}
			await SendPacketAsync(waitForReply);
			if (waitForReply && _lastOpcode == OpcodeError)
			{
				int code = StringUtil._cCd(_receiveBuffer, 2, 2);
				String message = "Server error. [" + code.ToString() + "] ";
				message = message + StringUtil._l1D(_receiveBuffer, 4, Math.Max(0, _receivedLength - 4)) + ".";
				throw new OAuthException(ErrorServerError, message);
			}
		}

		internal async Task SendPacketAsync(bool useTimeout)
		{
			// A fresh retry budget and a cleared acceptance flag are needed for each send, so an
			// earlier reply cannot satisfy this one.
			int retriesLeft = _retryCount;
			_packetAccepted = false;
			try
			{
				await _A5e(_sendBuffer, 0, _sendLength);
				await _5mf(true);
				if (_packetAccepted)
				{
					await _nnB(1);
				}
				// Without a timeout, the packet is sent once and the method returns without
				// waiting for a reply.
				if (!useTimeout)
				{
					return;
				}
				long deadline = FtpLogging.Clock._6eB() + _timeoutSeconds * 1000;
				while (!_packetAccepted && retriesLeft >= 0)
				{
					_Wbi();
					await _nnB(_timeoutSeconds * 1000 + 1);
					// Each time the deadline passes, the packet is resent with a new deadline
					// while retries remain. The budget is counted down once more beyond zero,
					// which ends the loop.
					if (FtpLogging.Clock._6eB() >= deadline)
					{
						if (retriesLeft > 0)
						{
							await _A5e(_sendBuffer, 0, _sendLength);
							deadline = FtpLogging.Clock._6eB() + _timeoutSeconds * 1000;
						}
						retriesLeft--;
					}
				}
				if (!_packetAccepted)
				{
					throw new OAuthException(201, "Timeout.");
				}
			}
			finally
			{
				await _5mf(false);
			}
		}

		public override async Task ProcessPacketAsync(byte[] packet, String host, int port)
		{
			// Datagrams from other hosts and ones shorter than the 4-byte header are ignored.
			if (!host.Equals(_QxH()))
			{
				return;
			}
			if (packet.Length < HeaderSize)
			{
				return;
			}
			// A packet larger than the buffer is always rejected. A packet larger than header plus
			// block size is also rejected, except an option ack, whose length is not tied to the
			// block size.
			if (packet.Length > _receiveBuffer.Length || (packet.Length > 4 + GetBlockSize() && StringUtil._cCd(packet, 0, 2) != OpcodeOptionAck))
			{
				OnError(ErrorPacketTooLarge, "Packet too large.");
				return;
			}
			// The first reply fixes the server's port and re-targets the connection to it. After
			// that, packets from any other port are dropped.
			if (_serverPort != port)
			{
				if (_serverPort != 0)
				{
					return;
				}
				_serverPort = port;
				try
				{
					_7mD(_serverPort);
				}
				catch (OAuthException)
				{}
			}
			// Once the awaited reply is in, later packets are left until the next send.
			if (_packetAccepted)
			{
				return;
			}
			_receivedLength = packet.Length;
			System.Array.Copy(packet, 0, _receiveBuffer, 0, _receivedLength);
			_lastOpcode = StringUtil._cCd(_receiveBuffer, 0, 2);
			// A reply matches when it is an error, an option ack, or carries the expected block
			// number.
			_packetAccepted = _lastOpcode == OpcodeError || _blockNumber == StringUtil._cCd(_receiveBuffer, 2, 2) || _lastOpcode == OpcodeOptionAck;
			if (DefaultBlockSize != GetBlockSize() && _lastOpcode == OpcodeOptionAck)
			{
				// The option name must fill bytes 2 to 8 as "blksize", followed by a NUL at byte
				// 9, so the value text starts at byte 10.
				if (_receivedLength < 10 || !StringUtil.EqualsIgnoreCase(StringUtil._XwC(_receiveBuffer, 2, 7), BlockSizeOptionName))
				{
					OnError(ErrorUnknownBlockSize, "Unknown blocksize ack package.");
					return;
				}
				byte[] digits = new byte[5];
				int digitCount = 0;
				// Collects up to five digits until a NUL or the end of the packet. For example,
				// "blksize",0,"1024",0 gives 1024.
				for (int i = 0; i < digits.Length; i++)
				{
					if (10 + i >= _receivedLength || _receiveBuffer[10 + i] == 0)
					{
						break;
					}
					digitCount++;
					digits[i] = _receiveBuffer[10 + i];
				}
				try
				{
					// A value that does not parse, or falls outside 8 to 65464, raises an error
					// event instead of changing the block size.
					int size = int.Parse(StringUtil._XwC(digits, 0, digitCount));
					SetBlockSize(size);
				}
				catch (Exception)
				{
					OnError(ErrorUnknownBlockSize, "Unknown blocksize number.");
					return;
				}
			}
			if (_packetAccepted)
			{
				await _5mf(false);
				ArrayUtil._t1h(_tFf);
			}
		}

		public virtual void OnStartTransfer(int direction) {
			if (_events != null)
			{
				_events.FireStartTransfer(direction);
			}
		}
		public virtual void OnTransfer(int direction, int bytesTransferred, int percentDone, byte[] text) {
			if (_events != null)
			{
				_events.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}
		public virtual void OnEndTransfer(int direction) {
			if (_events != null)
			{
				_events.FireEndTransfer(direction);
			}
		}
		public override void OnError(int errorCode, String description) {
			if (_events != null)
			{
				_events.FireError(errorCode, description);
			}
		}

		public int GetBlockSize()
		{
			return _blockSize;
		}
		public void SetBlockSize( int value)
		{
			// The valid range is 8 to 65464 inclusive. An out-of-range value throws and leaves the
			// block size unchanged.
			if ((value > MaxBlockSize) || (value < MinBlockSize)) {
				throw new OAuthException("Block size must be between " + MinBlockSize.ToString() + " and " + MaxBlockSize.ToString() + " .");
			}
			_blockSize = value;
		}

		public int GetRollOverNumber()
		{
			return _rollOverNumber;
		}
		public void SetRollOverNumber( int value)
		{
			if ((value != 0) && (value != 1))
			{
				throw new OAuthException("RollOverNumber must be 1 or 0 ");
			}
			_rollOverNumber = value;
		}

		public int GetTimeoutOption()
		{
			return _timeoutOption;
		}
		/// <summary>
		/// A value of 0 or less leaves the timeout option out of requests.
		/// </summary>
		public void SetTimeoutOption( int value)
		{
			_timeoutOption = value;
		}

		public bool GetSendRolloverOption()
		{
			return _sendRolloverOption;
		}
		public void SetSendRolloverOption( bool value)
		{
			_sendRolloverOption = value;
		}
	}

}
