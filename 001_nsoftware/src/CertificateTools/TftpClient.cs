/*
 * Implements a TFTP client that downloads into, or uploads from, either a local file or a caller's
 * stream, one transfer at a time. Download and Upload call RunOperation, which marks the client
 * busy under syncRoot, activates the connection, sends a read or write request and then loops over
 * data blocks. Every packet goes out through SendAndWait. It blocks on syncRoot while OnDataIn,
 * called for each incoming datagram, stores the reply in receiveBuffer, sets lastOpcode and
 * ackReceived, and wakes the waiter. blockNumber links the two sides: a DATA or ACK reply counts
 * as the awaited one only when its block number equals blockNumber. Block size, rollover and
 * timeout options go out in the request, and a server's option acknowledgment can change blockSize
 * during the operation.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;

namespace CertificateTools
{
	internal class TftpClient: DataConnection 
	{
		public const int ErrorBase = 8000;

		public const int ErrorPacketTooLarge = 122;
		public const int ErrorWrongResponse = 123;
		public const int ErrorServer = 124;
		public const int ErrorInvalidResponse = 125;
		public const int ErrorNoLocalFile = 126;
		public const int ErrorOpenLocalFile = 127;
		public const int ErrorWriteLocalFile = 128;
		public const int ErrorReadLocalFile = 129;
		public const int ErrorBusy = 130;
		public const int ErrorUnknownBlockSize = 131;
		public const int ErrorMaximum = 8127;
		
		private const string BlockSizeOption = "blksize";
		private const string RolloverOption = "rollover";
		private const string TimeoutOptionName = "timeout";

		private const int DefaultPort = 69;
		private const bool WaitForAck = true;
		private const int Zero = 0;
		/// <summary>
		/// OperationGet and OperationDownload are both 1. OperationPut is 2, the same value as
		/// OpcodeWriteRequest, which is why the upload case in RunOperation is labelled with that
		/// opcode.
		/// </summary>
		private const int OperationGet = 1;
		private const int OperationPut = 2;

		/// <summary>
		/// BufferSize is MaxBlockSize plus the 4-byte header (65464 + 4 = 65468), so the largest
		/// allowed block fits in one packet.
		/// </summary>
		private const int MaxBlockSize = 65464;
		private const int MinBlockSize = 8;
		private const int DefaultBlockSize = 512;
		private const int HeaderLength = 4;
		private const int BufferSize = 65468;
		
		/// <summary>
		/// Packet opcodes, sent as a zero byte followed by the opcode byte. HeaderLength is also 4,
		/// equal to OpcodeAck, and the code uses it in both roles.
		/// </summary>
		private const byte OpcodeReadRequest = 1;
		private const byte OpcodeWriteRequest = 2;
		private const byte OpcodeData = 3;
		private const byte OpcodeAck = 4;
		private const byte OpcodeError = 5;
		private const byte OpcodeOptionAck = 6;
		
		public const int OperationNone = 0;
		public const int OperationDownload = 1;
		
		/// <summary>
		/// Zero while idle. RunOperation sets it under syncRoot, so a second transfer cannot start
		/// while one runs.
		/// </summary>
		private int operation = Zero;
		private Asn1Support.ByteStream inputStream, outputStream;

		private int sendLength, receiveLength, serverPort;
		private IFileTransferEvents events;
		private bool ackReceived = false;
		private int lastOpcode, blockNumber, rolloverNumber;
		private bool sendRolloverOption = false;
		private int transferMode = 0;
		private int timeoutOption = 0;
		private int blockSize = 512;

		private bool closeStreamAfterTransfer = true;
		private byte[] receiveBuffer = new byte[BufferSize], sendBuffer = new byte[BufferSize];
		private string localFileName = "";
		private string remoteFileName = "";
		private int retryCount = 3;
		private int port = DefaultPort;
		private int timeoutSeconds = 5;

		public TftpClient(object parent, object onWorkerThread) 
			:base(parent, onWorkerThread) 
		{
			if(parent is IFileTransferEvents)
			{
			    events = (IFileTransferEvents)parent;
			}
			Initialize();
		}
		
		public override void ResetState()
		{
			Initialize();
		}

		private void Initialize()
		{			
			operation = Zero;
			inputStream = outputStream = null;
			
			closeStreamAfterTransfer = true;
			receiveBuffer = new byte[BufferSize];
			sendBuffer = new byte[BufferSize];
			sendLength = receiveLength = serverPort = 0;
			localFileName = "";
			remoteFileName = "";
			retryCount = 3;
			port = DefaultPort;
			timeoutSeconds = 5;

			ackReceived = false;
			lastOpcode = blockNumber = rolloverNumber = 0;
			sendRolloverOption = false;
			transferMode = Zero;
			// This calls the base class's retry setting. It is separate from the retryCount field
			// that SendAndWait uses, which is reset to 3 above.
			base.SetRetryCount(60);
		}

		public void Download()
		{
			StartOperation(OperationDownload);
		}

		public void Upload()
		{
			StartOperation(OperationPut);
		}

		public void SetOutputStream(Asn1Support.ByteStream _par2val)
		{
			// A non-null stream clears the local file name, and a non-empty local file name clears
			// both streams, so whichever source was set last is the one used.
			outputStream=_par2val;
			if(_par2val!=null)
			    localFileName = "";
		}

		public void SetInputStream(Asn1Support.ByteStream _par2val)
		{
			inputStream=_par2val;
			if(_par2val!=null)
			    localFileName = "";
		}

		protected internal override System.String ApplySetting(PropertyRequest _pIC)
		{
			// Settings are matched by name. A get returns the current value as text, a set returns
			// an empty string, and unknown names go to the base class.
			if (_pIC.IsNamed("CloseStreamAfterTransfer"))
			{
				if (!_pIC.IsGet())
				{
					closeStreamAfterTransfer = _pIC.GetBool();
					return "";
				}
				return closeStreamAfterTransfer.ToString();
			}
			if (_pIC.IsNamed("TransferMode"))
			{
				if (_pIC.IsGet())
				{
					return GetTransferMode().ToString();
				}
				SetTransferMode(_pIC.GetInt());;
			}
			else if (_pIC.IsNamed("BlockSize"))
			{
				if (_pIC.IsGet())
				{
					return GetBlockSize().ToString();
				}
				SetBlockSize(_pIC.GetInt());
			}
			else if (_pIC.IsNamed("RollOverNumber"))
			{
				if (_pIC.IsGet())
				{
					return GetRolloverNumber().ToString();
				}
				SetRolloverNumber(_pIC.GetInt());
			}
			else if (_pIC.IsNamed("SendRolloverOption"))
			{
				if (_pIC.IsGet())
				{
					return GetSendRolloverOption().ToString();
				}
				SetSendRolloverOption(_pIC.GetBool());
			}
			else if (_pIC.IsNamed("TimeoutOption"))
			{
				if (_pIC.IsGet())
				{
					return GetTimeoutOption().ToString();
				}
				SetTimeoutOption(_pIC.GetInt());
			}
			else
			{
				return base.ApplySetting(_pIC);
			}
			return "";
		}

		public string GetLocalFileName()
		{
			return localFileName;
		}

		public void SetLocalFileName(string _File)
		{
			localFileName = StringUtil.Normalize(_File);
			if (localFileName.Length !=  0)
			{
				outputStream=inputStream=null;
			}
		}

		public void SetRemoteFileName(System.String _val)
		{
			remoteFileName = (_val != null) ? _val:"";
		}

		public string GetRemoteFileName()
		{
			return remoteFileName;
		}

		public void ConnectTo(string _val)
		{
			SetHostName(_val);
		}

		public string GetHost()
		{
			return GetHostName();
		}

		public void SetRetryCount(int _val)
		{
			// Negative values become 0. With 0, SendAndWait sends once and waits one timeout for
			// the reply.
			retryCount = (_val > 0) ? _val:0;
		}

		public int GetRetryCount()
		{
			return retryCount;
		}

		public void SetTimeoutSeconds(int _val)
		{
			timeoutSeconds = _val;
		}

		public int GetTimeoutSeconds()
		{
			return timeoutSeconds;
		}

		public void SetPort(int _val)
		{
			port = _val;
		}

		public int GetPort()
		{
			return port;
		}

		public int GetTransferMode()
		{
			return transferMode;
		}

		public void SetTransferMode(int _val)
		{
			transferMode = _val;
		}

		public bool IsIdle()
		{
			return operation == Zero;
		}

		public void StartOperation(int _Att)
		{
			RunOperation(_Att);
		}

		/// <summary>
		/// Block numbers are 16-bit. After 65535 the counter wraps to the rollover number, which is
		/// 0 or 1; with rolloverNumber 1, the block after 65535 is numbered 1.
		/// </summary>
		private void IncrementBlockNumber()
		{
			++blockNumber;
			if(blockNumber > 65535)
				blockNumber = GetRolloverNumber();
		}

		private void RunOperation(int _Att)
		{
			// An operation of zero raises the interrupted event instead of starting a transfer.
			if(_Att == Zero)
			{
				RaiseInterrupted();
				return;
			}
			lock(syncRoot)
			{
				if(operation != Zero)
					throw new NativeException(ErrorBusy, "Busy performing current action.");
				ResetSession4();
				operation=_Att;
			}

            if (_Att != Zero) 
			{ 
				try
				{
					SetLocalPort(0); 
					SetServerPort(port); 
					SetActive(true); 
				}
				catch
				{
					// If activating the connection fails, the busy mark is cleared before
					// rethrowing, so later calls are not rejected as busy.
					lock(syncRoot)
					{
						operation = Zero;
					}
					throw;
				}
			} 
			// _requestedBlockSize keeps a block size the server did not take up, so finally can
			// restore it. _completed stops a close error from replacing an exception that is
			// already in flight.
			Asn1Support.ByteStream _strm = null, _CFStream = null;
			int _requestedBlockSize = Zero;
			NativeException _closeError = null;
			bool _completed = false;
			try 
			{
				switch (_Att) 
				{ 
						// get 
					case OperationGet: 
						if(outputStream == null) 
						{ 
							if (localFileName.Length == 0) 
							{ 
								throw new NativeException(ErrorNoLocalFile, "A valid local file must be provided for put operations."); 
							} 
							try 
							{
								_strm = Asn1Support.ByteStream.FromStream(new Asn1Support.ForwardingStream(Asn1Support.ByteStream.ToStream(new Asn1Support.FileWriteStream(localFileName))));
							}
							catch (System.IO.IOException _Exc)
							{
								string msg = "Cannot open local file: "+NativeException.GetMessage(_Exc);
								throw new NativeException(ErrorOpenLocalFile, msg);    
							}
						} 
						else 
						{ 
							_strm=outputStream; 
						} 
						
						// serverPort is cleared so that OnDataIn adopts the port of the first
						// reply. blockNumber starts at 1, so DATA block 1 from the server is the
						// awaited reply.
						serverPort = Zero; 
						blockNumber = OperationGet; 
						SendRequest(OpcodeReadRequest);
						// A server that ignores options answers with plain data in 512-byte blocks.
						if (lastOpcode == OpcodeData && GetBlockSize() != DefaultBlockSize)
						{
							// A server that answers with DATA has ignored the options, so the
							// transfer runs at 512 and the requested size is put back in finally.
							_requestedBlockSize = GetBlockSize();
							blockSize = DefaultBlockSize;
						}
						if (lastOpcode == OpcodeOptionAck) 
						{
							// An option acknowledgment is answered with ACK 0. SendAck then
							// advances blockNumber to 1 and waits for the first DATA block.
							blockNumber = 0;
							SendAck(true);
						}
							// Whichever path was taken, the last reply must be DATA; an ERROR
							// reply has already thrown inside SendRequest or SendAck.
							if (lastOpcode != OpcodeData) 
							{ 
								throw new NativeException(ErrorWrongResponse, "Wrong response from server."); 
							} 
						
						// callback
						lock(syncRoot) 
						{ 
							OnStartTransfer(OperationGet); 
							OnTransfer(OperationGet, 0, -1, ByteConstants.Empty); 
						} 
						
						while (true) 
						{ 
							// Payload length is the packet length less the 4-byte header.
							int _CasyReceived = receiveLength - HeaderLength; 
							byte[] _AReceived; 
							if (_strm != null) 
							{ 
								try 
								{ 
									_strm.WriteRange(receiveBuffer, HeaderLength, _CasyReceived); 
									_AReceived =ByteConstants.Empty; 
								} 
								catch (System.IO.IOException _Exc) 
								{
									string msg = "Cannot write to local file: "+NativeException.GetMessage(_Exc);
									throw new NativeException(ErrorWriteLocalFile, msg);    
								} 
							} 
							else 
							{ 
								_AReceived = new byte[_CasyReceived]; 
								Asn1Support.ArrayUtil.Copy(receiveBuffer, HeaderLength, _AReceived, 0, _AReceived.Length); 
							} 
							
							// callback 
							lock(syncRoot) 
							{ 
								// Bytes so far, computed from the block just received. With
								// 512-byte blocks, block 3 carrying 100 bytes gives 2 * 512 + 100
								// = 1124.
								OnTransfer(OperationGet, (blockNumber-1)* GetBlockSize()+_CasyReceived, -1, _AReceived); 
							} 
							
							// A block shorter than the block size, including an empty one, ends
							// the transfer. The final ACK is sent without waiting, because no
							// reply follows it.
							if (_CasyReceived < GetBlockSize()) 
							{ 
								SendAck(false); 
								break; 
							} 
							else 
							{ 
								// A full block is acknowledged, and the call waits for the next
								// DATA block, whose number SendAck has already advanced to.
								SendAck(WaitForAck); 
							} 
							
							if (lastOpcode != OpcodeData) 
							{ 
								throw new NativeException(ErrorWrongResponse, "Wrong response from server."); 
							} 
						} 

						// callback 
						lock(syncRoot) 
						{ 
							OnEndTransfer(OperationGet); 
						} 
						break; 
						// put 
					case OpcodeWriteRequest: 
						long _CFSize = Zero; 
						
						if(inputStream == null) 
						{ 
							if (localFileName.Length == 0) 
							{ 
								throw new NativeException(ErrorNoLocalFile, "A valid local file must be provided for put operations."); 
							} 
							try 
							{
								_CFStream = Asn1Support.ByteStream.FromStream(new Asn1Support.RewindableStream(Asn1Support.ByteStream.ToStream(new Asn1Support.FileReadStream(localFileName))));
							}
							catch (System.IO.IOException _Exc) 
							{
								string msg = "Cannot open local file: "+NativeException.GetMessage(_Exc);
								throw new NativeException(ErrorOpenLocalFile, msg);    
							} 
						} 
						else 
						{ 
							_CFStream=inputStream; 
						}
						
						try 
						{
							// If AvailableBytes fails, the size stays 0, and progress then reports
							// 100 percent.
							_CFSize = _CFStream.AvailableBytes();
						}
						catch(System.Exception _ignore) 
						{
						}
						
						serverPort = Zero; 
						// blockNumber is 0 so that the server's ACK of the write request, block 0,
						// counts as the awaited reply.
						blockNumber = Zero; 
						SendRequest(OpcodeWriteRequest); 
						if (lastOpcode != OpcodeOptionAck) 
						{ 
							// Without an option acknowledgment the server uses 512-byte blocks, so
							// a different requested size is dropped for this transfer and restored
							// in finally.
							if (GetBlockSize() != DefaultBlockSize)
							{
								_requestedBlockSize = GetBlockSize();
								blockSize = DefaultBlockSize;
							}
							// The reply must be an ACK (opcode 4, the value of HeaderLength) for
							// block 0.
							if (lastOpcode != HeaderLength || (receiveBuffer[2] * 256 + receiveBuffer[3]) != 0) 
							{ 
								throw new NativeException(ErrorInvalidResponse, "Invalid server response."); 
							} 
						} 
							
						// callback 
						lock(syncRoot) 
						{ 
							OnStartTransfer(Zero); 
							OnTransfer(Zero, 0, 0, ByteConstants.Empty); 
						} 
						
						// The opcode bytes stay fixed for the whole upload; only the block number
						// bytes change per block.
						sendBuffer[0] = (byte)Zero; 
						sendBuffer[1] = (byte)OpcodeData; 
						int _CasySent = GetBlockSize(); 
						blockNumber = OperationGet; 
					
						// The loop runs while the last block was full, so the data always ends
						// with a short block. For example, 1024 bytes with 512-byte blocks go out
						// as blocks 1 and 2 of 512 bytes each, then block 3 with no data.
						while (_CasySent == GetBlockSize()) 
						{ 
							sendBuffer[2] = (byte)(blockNumber/256); 
							sendBuffer[3] = (byte)(blockNumber%256); 
							try 
							{ 
								_CasySent = 0; 
								// Reads repeat until the block is full or ReadRange returns -1 at
								// end of stream, so short reads from the stream do not end the
								// transfer early.
								while (_CasySent != GetBlockSize()) 
								{ 
									int _n = _CFStream.ReadRange(sendBuffer, HeaderLength + _CasySent, GetBlockSize() - _CasySent); 
									if (_n == -1) break; 
									_CasySent += _n;
								} 
							} 
							catch (System.IO.IOException _Exc) 
							{
								string msg = "Cannot read from local file: "+NativeException.GetMessage(_Exc);
								throw new NativeException(ErrorReadLocalFile, msg);    
							} 
							
							sendLength = HeaderLength + _CasySent; 
							// Waits for the server's ACK carrying this block's number.
							SendAndWait(WaitForAck);
							
							if (lastOpcode != HeaderLength) 
							{ 
								throw new NativeException(ErrorInvalidResponse, "Invalid server response."); 
							} 
						
							// callback 
							byte[] _CDataRecieved = new byte[_CasySent]; 
							Asn1Support.ArrayUtil.Copy(sendBuffer, HeaderLength, _CDataRecieved, 0, _CDataRecieved.Length); 
						
							lock(syncRoot)
							{ 
								long _Cread = (blockNumber-1) * GetBlockSize() + _CasySent; 
								// Percentage is bytes sent over the size found at the start; for
								// example, 1024 of 2048 gives 50.
								OnTransfer(Zero, (int) _Cread, (_CFSize == 0) ? 100 : (int) (100 * _Cread/_CFSize), _CDataRecieved); 
							}
							
							IncrementBlockNumber(); 
						} 
						
						// callback 
						lock(syncRoot) 
						{ 
							OnEndTransfer(Zero); 
						} 
						break; 
				} 
				_completed = true;
			}
			finally
			{ 
				// A stream opened here from localFileName is always closed. A caller's stream is
				// closed only when CloseStreamAfterTransfer is set.
				if(outputStream == null || closeStreamAfterTransfer)
				{			
					if(_strm != null)
					{
						try 
						{
							_strm.Close();				
						}
						catch (System.IO.IOException _Exc)
						{
							string msg = "Cannot write to local file: "+NativeException.GetMessage(_Exc);
							// The close error is kept rather than thrown, so the remaining cleanup
							// still runs.
							_closeError = new NativeException(ErrorWriteLocalFile, msg);    
						}
					}
				}

				if(inputStream == null || closeStreamAfterTransfer)
				{			
					if(_CFStream != null) 
					{ 
						try 
						{
							_CFStream.Close();				
						}
						catch (System.IO.IOException _ignore){}
					} 
				}

				// Cleanup runs whether or not the transfer succeeded. The connection is
				// deactivated and the client marked idle before any block size is restored or any
				// close error is raised.
				SetActive(false); 
				lock(syncRoot) 
				{ 
					operation = Zero; 
					ProcessEvents(); 
				} 
				if (_requestedBlockSize != Zero)
				{
					blockSize = _requestedBlockSize;
				}
				// A close error is raised only after an otherwise successful transfer, so it never
				// replaces the exception that ended a failed one.
				if (_completed && _closeError != null)
				{
					throw _closeError;
				}
			} 
		}

		public int GetOperation()
		{
			return operation;
		}

		private void AppendOption(string _Name, int _Para)
		{
			// Appends the option name, a zero byte, the value as decimal text and another zero
			// byte; for example, blksize, 0, "1024", 0.
			byte[] _Bridge = StringUtil.GetBytes(_Name);
			Asn1Support.ArrayUtil.Copy(_Bridge, 0, sendBuffer, sendLength, _Bridge.Length);

			sendLength += _Bridge.Length;
			sendBuffer[sendLength++] = Zero;

			// para
			_Bridge = StringUtil.GetBytes(_Para.ToString());
			Asn1Support.ArrayUtil.Copy(_Bridge, 0, sendBuffer, sendLength, _Bridge.Length);

			sendLength += _Bridge.Length;
			sendBuffer[sendLength++] = Zero;
		}

		internal void SendRequest(byte _AOptCode)
		{
			// set up request
            sendLength = Zero;
            // Request layout: 0, opcode, file name, 0, mode, 0, then any options.
            sendBuffer[sendLength++] = (byte)Zero;
            sendBuffer[sendLength++] = (byte)_AOptCode;
            byte[] _Bridge = StringUtil.GetBytes(remoteFileName);
            Asn1Support.ArrayUtil.Copy(_Bridge, 0, sendBuffer, sendLength, _Bridge.Length);

			sendLength += _Bridge.Length;
			sendBuffer[sendLength++] = Zero;

			// mode
			_Bridge = StringUtil.GetBytes((GetTransferMode() == OperationDownload) ? "netascii" : "octet");
			// TransferMode 1 selects netascii; any other value selects octet.
			Asn1Support.ArrayUtil.Copy(_Bridge, 0, sendBuffer, sendLength, _Bridge.Length);

			sendLength += _Bridge.Length;
			sendBuffer[sendLength++] = Zero;

			// Each option is sent only when it differs from its default.
			if (DefaultBlockSize != GetBlockSize()) 
			{
				AppendOption(BlockSizeOption, GetBlockSize());
			}
			if (GetSendRolloverOption()) 
			{
				AppendOption(RolloverOption, GetRolloverNumber());
			}

			if (GetTimeoutOption() > 0) 
			{
				AppendOption(TimeoutOptionName, GetTimeoutOption());
			}
			
			SendAndWait(WaitForAck);
			if (lastOpcode == OpcodeError) 
			{
				// An error packet carries its code in bytes 2 and 3 and its message from byte 4.
				// The trailing zero byte is left out of the message, and a negative length is
				// clamped to 0.
				int _ErrCode = StringUtil.ReadInt(receiveBuffer, 2, 2);
				string errStr = "Server error. [" + _ErrCode + "] ";
				int _msgLen = receiveLength - HeaderLength - 1;
				if (_msgLen < 0) _msgLen = 0;
				errStr += StringUtil.GetString(receiveBuffer, HeaderLength, _msgLen) + ".";

				throw new NativeException(ErrorServer, errStr);
			}
		}

		internal void SendAck(bool _par2val)
		{
			// set up ACK
			sendLength = Zero;
			// ACK layout: 0, then 4 (the ACK opcode, written as HeaderLength), then the block
			// number's high and low bytes; block 300 gives 1, 44.
			sendBuffer[sendLength++] = (byte)Zero; 
			sendBuffer[sendLength++] = (byte)HeaderLength; 
			sendBuffer[sendLength++] = (byte)(blockNumber/256); 
			sendBuffer[sendLength++] = (byte)(blockNumber%256); 

			// ackReceived still holds the result of the previous wait. When that reply was
			// matched, the counter moves on after this ACK is built, so the wait that follows
			// expects the next block.
			if (ackReceived) 
			{
				IncrementBlockNumber();
			}

			SendAndWait(_par2val);			
			// With no wait there is no reply to inspect.
			if (!_par2val) 
			{
				return;
			}

			if (lastOpcode == OpcodeError) 
			{
				int _ErrCode = StringUtil.ReadInt(receiveBuffer, 2, 2);
				string errStr = "Server error. [" + _ErrCode + "] ";
				errStr += StringUtil.GetString(receiveBuffer, HeaderLength, receiveLength - HeaderLength) + ".";

				throw new NativeException(ErrorServer, errStr);
			}
		}

		internal void SendAndWait(bool _AWait4Ack)
		{
			try 
			{ 
				int _tries = retryCount; 
				// Cleared before sending, so only a reply that arrives after this send can end the
				// wait.
				ackReceived = false; 
				SendPacket(sendBuffer, 0, sendLength); 
				SetWaiting(true); 
	
				if (ackReceived) 
				{ 
					WaitFor(1); 
				} 
	
				if (!_AWait4Ack) 
				{ 
					return; 
				} 

				// Resends each time timeoutSeconds pass. With 3 retries and 5 seconds the packet
				// goes out 4 times, and the timeout comes about 20 seconds after the first send.
				long _t1 = Asn1Support.ArrayUtil.CurrentTimeMillis() + timeoutSeconds*1000; 
				while (!ackReceived && _tries >= 0) 
				{ 
					ProcessEvents(); 
					lock(syncRoot) 
					{ 
						// Waits on syncRoot for at most one timeout period. The Notify in OnDataIn
						// ends the wait as soon as a matching reply is stored.
						WaitFor(timeoutSeconds*1000+1); 
					} 
					// A resend happens only after a full period has passed, not on every wake-up.
					if (Asn1Support.ArrayUtil.CurrentTimeMillis() >= _t1) 
					{ 
						if (_tries > 0) 
						{ 
							SendPacket(sendBuffer, 0, sendLength); 
							_t1 = Asn1Support.ArrayUtil.CurrentTimeMillis() + timeoutSeconds*1000; 
						} 
						--_tries; 
					} 
				} 
				if (!ackReceived) 
				{ 
					// Raised with code 201 once every retry has timed out without a matching
					// reply.
					throw new NativeException(201, "Timeout."); 
				} 
			} /*try*/ 
			finally 
			{ 
				SetWaiting(false); 
			} 
		}

		public override void OnDataIn(byte[] _Adata, String _AremoteHost, int _AremotePort)
		{
			// Datagrams from any host other than the connected address are ignored.
			if (!_AremoteHost.Equals(GetRemoteAddress()))
			{
				return;
			}
			// ignore packets too short to carry opcode and block number
			if (_Adata.Length < HeaderLength)
			{
				return;
			}
			// make sure data not too long
			if (_Adata.Length > receiveBuffer.Length || ((_Adata.Length > (HeaderLength + GetBlockSize())) && ((int)StringUtil.ReadInt(_Adata, Zero, 2) != OpcodeOptionAck)))
			{
				// A packet larger than the buffer, or larger than one block plus the header,
				// raises ErrorPacketTooLarge and is dropped. Option acknowledgments are exempt
				// from the block limit, since their option text does not follow the block size.
				RaiseError(ErrorPacketTooLarge, "Packet too large.");
				return;
			}

			// The first reply after a request fixes the server port to the port it came from, and
			// packets from any other port are then ignored. A failure to set that port is ignored.
			if (serverPort != _AremotePort)
			{
				if (serverPort != Zero)
				{
					return;
				}
				serverPort = _AremotePort;
				try
				{
					SetServerPort(serverPort);
				} /*try*/
				catch (NativeException ignore)
				{
				}
			}

			// copy data out
			// Once the awaited reply is in, later packets are left until the next send.
			if (ackReceived)
			{
				return;
			}
			receiveLength = _Adata.Length;
			Asn1Support.ArrayUtil.Copy(_Adata, Zero, receiveBuffer, Zero, receiveLength);
			lastOpcode = (int) StringUtil.ReadInt(receiveBuffer, Zero, 2);
			
			// A reply is accepted when it is an error, an option acknowledgment, or carries the
			// awaited block number in bytes 2 and 3. A DATA or ACK packet with any other number is
			// still stored, but the wait goes on.
			ackReceived = (lastOpcode == OpcodeError || StringUtil.ReadInt(receiveBuffer, 2, 2) == blockNumber || lastOpcode == OpcodeOptionAck);
			if (DefaultBlockSize != GetBlockSize() && lastOpcode == OpcodeOptionAck)
			{
				// When a non-default block size was requested, the option acknowledgment must
				// start with the name blksize at byte 2.
				if (!StringUtil.EqualsIgnoreCase(StringUtil.BytesToString(receiveBuffer, 2, BlockSizeOption.Length), BlockSizeOption))
				{
					RaiseError(ErrorUnknownBlockSize, "Unknown blocksize ack package.");
					return;
				}
				byte[] _temp = new byte[5];
				int _pos = 0;
				// Reads up to five digits starting after the name's zero byte, at offset 2 + 7 + 1
				// = 10. It stops at the next zero byte or the end of the packet; the digits 1024
				// make the block size 1024.
				for (int k = 0; k < _temp.Length; k++)
				{
					if (2 + BlockSizeOption.Length + 1 + k >= receiveLength) break;
					if (receiveBuffer[2 + BlockSizeOption.Length + 1 + k] == '\0') break;
					++_pos;
					_temp[k] = receiveBuffer[2 + BlockSizeOption.Length + 1 + k];
				}
				try
				{
					int _blkSize = int.Parse(StringUtil.BytesToString(_temp, Zero, _pos));
					SetBlockSize(_blkSize);
				}
				catch (Exception en)
				{
					// A value that does not parse, or that SetBlockSize rejects as outside 8 to
					// 65464, is reported as ErrorUnknownBlockSize.
					RaiseError(ErrorUnknownBlockSize, "Unknown blocksize number.");
					return;
				}
			}
				
			if (ackReceived) 
			{ 
				// Ends the wait in SendAndWait.
				SetWaiting(false); 
				ThreadWaiter.Notify(syncRoot);  
			} 
		}

		public virtual void OnStartTransfer(int e) 
		{ 
			if(events != null) 
			 events.FireStartTransfer(e); 
		} 
		
		public virtual void OnTransfer(int e,int o,int @as,byte[] by) 
		{ 
			if(events != null) 
			 events.FireTransfer(e,o,@as,by); 
		} 
		
		public virtual void OnEndTransfer(int e) 
		{ 
			if(events != null) 
			 events.FireEndTransfer(e); 
		} 

		public override void RaiseError(int _ACode, string _ADesc)
		{
			if (events != null)
				events.FireError(_ACode, _ADesc);
		}

		public int GetBlockSize()
		{
			return blockSize;
		}

		public void SetBlockSize(int _par2val)
		{
			// Accepted range is 8 to 65464, the largest size that fits BufferSize with the header.
			if (_par2val > MaxBlockSize || _par2val < MinBlockSize)
			{
				throw new NativeException("Block size must be between " + (int)MinBlockSize +
					" and " + (int)MaxBlockSize + " .");
			}
			blockSize = _par2val;
		}

		public int GetRolloverNumber()
		{
			return rolloverNumber;
		}

		public void SetRolloverNumber(int _par2val)
		{
			// Only 0 or 1 is allowed; these are the values IncrementBlockNumber wraps to.
			if (_par2val != 1 && _par2val != 0)
			{
				throw new NativeException("RollOverNumber must be 1 or 0 ");
			}

			rolloverNumber = _par2val;
		}

		public int GetTimeoutOption()
		{
			return timeoutOption;
		}

		public void SetTimeoutOption(int _par2val)
		{
			timeoutOption = _par2val;
		}

		public bool GetSendRolloverOption()
		{
			return sendRolloverOption;
		}

		public void SetSendRolloverOption(bool _par2val)
		{
			sendRolloverOption = _par2val;
		}

	}
}
