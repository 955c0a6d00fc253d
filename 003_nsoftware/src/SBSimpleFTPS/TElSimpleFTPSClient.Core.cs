// Written from its callers: the FTP protocol core of TElSimpleFTPSClient, absent from every file of the repo.
// The first-commit partials (TElSimpleFTPSClient.cs, .2 to .6) and Core.SecureFtpClient call these members; only those
// are written. Plain FTP over the control connection (RFC 959: commands and one- or multi-line replies), passive (PASV/
// EPSV) and active (PORT/EPRT) data connections, LIST parsing of the Unix and Windows forms and MLSD/MLST facts (RFC
// 3659). Both channels run through the SSL engine client (SBSSLClient.TElSSLClient) as the partials wire it; with TLS
// off it passes data through; turning TLS on (AUTH, implicit mode) fails at the engine, which is not in the build.
using System;
using System.IO;
using System.Text;

namespace SBSimpleFTPS
{
	public partial class TElSimpleFTPSClient
	{
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal bool FReceiveAllowZeroD;
		protected internal int FInBufferLen;

		public TElSimpleFTPSClient() : this(null)
		{
		}

		public TElSimpleFTPSClient(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			FClient = new SBSSLClient.TElSSLClient(this);
			FClient.OnSend += HandleSecureClientSend;
			FClient.OnReceive += HandleSecureClientReceive;
			FClient.OnData += HandleSecureClientData;
			FClient.OnCertificateValidate += HandleSecureClientCertificateValidate;
			FClient.OnCertificateNeededEx += HandleSecureClientCertificateNeededEx;
			FClient.OnError += HandleSecureClientError;
			FProxySettings = new TElFTPProxySettings();
			FDataSocketBinding = new SBSocket.TElClientSocketBinding();
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FCreatedPaths = new SBStringList.TElStringList();
			FSSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
			FFTPBufferSize = 65536;
			FFTPTextBufferSize = 16384;
			FFTPWriteBufferSize = 65536;
			FPassiveMode = true;
			FTransferType = TSBFtpTransferType.ftBinary;
			FUsername = "";
			FPassword = "";
			FAccountInfo = "";
			FVHostName = "";
			FRemoteCharset = "";
			FParamQuoteChar = '"';
			FParamQuoteMode = SBTypes.TSBParamQuoteMode.pqmNone;
			FZCompressionLevel = 6;
			FListenTimeout = 60000;
			FTransferTimeout = 60000;
			FCtlPollInterval = 500;
			FUseSIZECmd = true;
			FUseFEATCmd = true;
			FAdjustPasvAddress = true;
			FUseUTF8IfAvailable = true;
			FEncryptDataChannel = true;
			FConcurrentConnections = 1;
			FLocalNewLineConvention = new byte[] { 13, 10 };
			FOperationErrorHandling = SBTypes.TSBOperationErrorHandling.oehTryAllItems;
		}

		public override void Destroy()
		{
			if (FActive)
			{
				try
				{
					Close(true);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
			base.Destroy();
		}

		#region Connection

		/// <summary>Connects the control channel and reads the server's greeting (220, after any 120 "ready soon").</summary>
		public override void Open()
		{
			if (FActive)
				throw new EElFTPSError(96258, "Connection already established");
			FState = 0;
			FInBufferLen = 0;
			SBUtils.__Global.SetLength(ref FRecvBufferC, 0);
			FErrorOccuredC = false;
			FLastTLSError = 0;
			FLastGotString = "";
			FUsingUTF8 = false;
			FModeZSupported = FModeZSet = false;
			FExtSIZESupported = FExtRESTSupported = FExtMLSTSupported = FExtMDTMSupported = FExtMFMTSupported = false;
			FExtXCRCSupported = FExtXMD5Supported = FExtXSHA1Supported = FExtHOSTSupported = FExtOPTSUTF8Supported = false;
			FTotalBytesSent = FTotalBytesReceived = 0;
			FCreatedPaths.Clear();
			SBUtils.__Global.SetLength(ref FDataBuf, 0);
			FDataLen = 0;
			ConnectViaProxy();
			FActive = true;
			try
			{
				short reply = GetReply(true, 0);
				while (reply == 120)
					reply = GetReply(true, 0);
				if (reply != 220)
					throw new EElFTPSUnacceptedReplyError(115713, reply, "Unaccepted server reply code %d to command %s", reply, "CONNECT");
				if (FUseSSL && (FSSLMode == SBSSLCommon.TSBSSLMode.smExplicit))
				{
					bool done = false;
					if ((FAuthCmd == TSBFtpAuthCmd.acAuthAuto) || (FAuthCmd == TSBFtpAuthCmd.acAuthTLS))
						done = TrySendCommand("AUTH TLS", __Global.AuthAccCodes);
					if (!done && ((FAuthCmd == TSBFtpAuthCmd.acAuthAuto) || (FAuthCmd == TSBFtpAuthCmd.acAuthSSL)))
						done = TrySendCommand("AUTH SSL", __Global.AuthAccCodes);
					if (!done && (FAuthCmd == TSBFtpAuthCmd.acAuthTLSP))
						done = TrySendCommand("AUTH TLS-P", __Global.AuthAccCodes);
					if (!done && (FAuthCmd == TSBFtpAuthCmd.acAuthTLSC))
						done = TrySendCommand("AUTH TLS-C", __Global.AuthAccCodes);
					if (!done)
						throw new EElFTPSError(75782, "Server does not support SSL/TLS on the command channel");
					if (!EstablishImplicitSession())
						RaiseTLSDrivenError("Server cannot perform SSL/TLS negotiation");
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				try
				{
					Close(true);
				}
				catch (Exception)
				{
				}
				throw;
			}
		}

		/// <summary>Starts TLS on the control channel (implicit mode, or after AUTH): the SSL engine client does the handshake.</summary>
		protected internal bool EstablishImplicitSession()
		{
			PrepareCtlClient(FClient);
			if (FOnTLSPrepare != null)
				FOnTLSPrepare(this);
			FErrorOccuredC = false;
			FClient.Enabled = true;
			try
			{
				FClient.Open();
			}
			catch (NotSupportedException E)
			{
				throw new EElFTPSError(75782, "SSL/TLS is not supported: " + E.Message);
			}
			uint start = SBDateUtils.__Global.GetTickCount();
			while (!FClient.Active && !FErrorOccuredC)
			{
				if ((SocketTimeout > 0) && (SBDateUtils.__Global.TickDiff(start, SBDateUtils.__Global.GetTickCount()) > (uint)SocketTimeout))
					break;
				if (FSocket.CanReceive(500))
					FClient.DataAvailable();
			}
			if (!FClient.Active)
				return false;
			FState = 1;
			if (FOnTLSEstablished != null)
				FOnTLSEstablished(this);
			return true;
		}

		/// <summary>USER/PASS/ACCT, then the session options: PBSZ/PROT on a TLS session, FEAT, OPTS UTF8 and MODE Z.</summary>
		public void Login()
		{
			if (!String.IsNullOrEmpty(FVHostName))
				TrySendCommand("HOST " + FVHostName, __Global.HostAccCodes);
			short code = SendCmd("USER " + FUsername, __Global.UserAccCodes);
			if (code == 331)
				code = SendCmd("PASS " + FPassword, __Global.PassAccCodes);
			if (code == 332)
				SendCmd("ACCT " + FAccountInfo, __Global.AcctAccCodes);
			if (FUseSSL)
			{
				SendCmd("PBSZ 0", __Global.OKAccCodes);
				SendCmd(FEncryptDataChannel ? "PROT P" : "PROT C", __Global.OKAccCodes);
			}
			if (FUseFEATCmd)
				QueryServerFeatures();
			if (FUseUTF8IfAvailable && FExtOPTSUTF8Supported)
				FUsingUTF8 = TrySendCommand("OPTS UTF8 ON", __Global.OKAccCodes);
			// compressed transfers only once the server has taken MODE Z
			if (FModeZ && FModeZSupported)
				FModeZSupported = FModeZSet = TrySendCommand("MODE Z", __Global.OKAccCodes);
			if (FOnInnerClientLoggedIn != null)
				FOnInnerClientLoggedIn(this, this);
		}

		/// <summary>Sends QUIT unless Silent, then closes the data and control connections.</summary>
		public override void Close(bool Silent = false)
		{
			if (!FActive)
				return;
			try
			{
				if (!Silent)
				{
					try
					{
						SendCmd("QUIT", __Global.QuitAccCodes);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}
				}
				CloseDataConnection();
				if ((FState != 0) && FClient.Active)
				{
					try
					{
						FClient.Close(Silent);
					}
					catch (Exception)
					{
					}
					if (FOnTLSShutdown != null)
						FOnTLSShutdown(this);
				}
			}
			finally
			{
				FState = 0;
				FActive = false;
				IntClose(Silent);
			}
		}

		/// <summary>CCC: the control channel goes back to plain text.</summary>
		public void ClearCommandChannel(bool Graceful)
		{
			SendCmd("CCC", __Global.OKAccCodes);
			if (FState != 0)
			{
				try
				{
					FClient.Close(!Graceful);
				}
				finally
				{
					FState = 0;
				}
			}
		}

		#endregion

		#region Control channel

		/// <summary>Sends a command and returns the server's reply code (0 when WaitReply is false). A reply that is
		/// neither accepted nor preliminary raises EElFTPSUnacceptedReplyError; an empty AcceptCodes accepts any reply.
		/// With EstablishDataConnection in passive mode, the data connection is made right after the command is sent.</summary>
		protected internal short IntSendCmd(string Command, short[] AcceptCodes, short[] IntermediateAcceptCodes, bool EstablishDataConnection, bool Outbound, bool WaitReply)
		{
			byte[] data = ConvertToRemoteEncoding(Command + "\r\n");
			byte[] line = ConvertToRemoteEncoding(Command);
			if (FOnControlSend != null)
				FOnControlSend(this, line);
			if (FOnControlSendAsString != null)
				FOnControlSendAsString(this, Command);
			SendEnc(true, data);
			if (EstablishDataConnection && PassiveMode)
			{
				int asyncReply = ConnectDataViaProxy(FPasvHost, FPasvPort, AcceptCodes, Outbound);
				if (asyncReply != -1)
				{
					if (!CheckReply((short)asyncReply, AcceptCodes))
						throw new EElFTPSUnacceptedReplyError(115713, asyncReply, "Unaccepted server reply code %d to command %s", asyncReply, ExtractCmdVerb(Command));
					return (short)asyncReply;
				}
				if (FDataSocket.State != 4)
				{
					CloseDataConnection();
					throw new EElFTPSError(115714, "Can't establish data connection to %s", FPasvHost + ":" + FPasvPort);
				}
				DataChannelContext ctx = default(DataChannelContext);
				ctx.Client = this;
				ctx.EstablishDataConnection = true;
				TuneSecureDataIfNeeded(ref ctx);
				if (FOnDataChannelSetup != null)
					FOnDataChannelSetup(this);
			}
			if (!WaitReply)
				return 0;
			// a reply taken while the data channel's TLS handshake ran (HandleCtlSocketReply) is the command's reply
			short code = EstablishDataConnection && (FAsyncReply != 0) ? (short)FAsyncReply : GetReply(true, 0);
			FAsyncReply = 0;
			while ((code < 200) && !CheckReply(code, AcceptCodes))
			{
				// a preliminary reply (1xx) is followed by the final one
				if ((IntermediateAcceptCodes != null) && (IntermediateAcceptCodes.Length > 0) && !CheckReply(code, IntermediateAcceptCodes))
					break;
				code = GetReply(true, 0);
			}
			if ((AcceptCodes != null) && (AcceptCodes.Length > 0) && !CheckReply(code, AcceptCodes))
			{
				if (EstablishDataConnection)
					CloseDataConnection();
				throw new EElFTPSUnacceptedReplyError(115713, code, "Unaccepted server reply code %d to command %s", code, ExtractCmdVerb(Command));
			}
			return code;
		}

		protected internal short IntSendCmd(string Command, short[] AcceptCodes, bool EstablishDataConnection, bool Outbound)
		{
			return IntSendCmd(Command, AcceptCodes, new short[0], EstablishDataConnection, Outbound, true);
		}

		protected internal bool CheckReply(short Code, short[] AcceptCodes)
		{
			if (AcceptCodes == null)
				return false;
			for (int i = 0; i < AcceptCodes.Length; i++)
			{
				if (AcceptCodes[i] == Code)
					return true;
			}
			return false;
		}

		/// <summary>The command's verb, as error messages name it ("RETR a.txt" gives "RETR").</summary>
		protected internal string ExtractCmdVerb(string Command)
		{
			if (Command == null)
				return "";
			int i = Command.IndexOf(' ');
			return (i < 0 ? Command : Command.Substring(0, i)).ToUpperInvariant();
		}

		/// <summary>Quotes a command parameter per QuoteParameters: pqmAll always, pqmWithSpace when it holds a space.</summary>
		protected internal string QuoteParams(string Param)
		{
			if (Param == null)
				Param = "";
			if ((FParamQuoteMode == SBTypes.TSBParamQuoteMode.pqmAll) || ((FParamQuoteMode == SBTypes.TSBParamQuoteMode.pqmWithSpace) && (Param.IndexOf(' ') >= 0)))
				return FParamQuoteChar.ToString() + Param + FParamQuoteChar.ToString();
			return Param;
		}

		/// <summary>Reads what the control channel has into FInBuffer; AllowZero polls without waiting.</summary>
		protected internal void ReadFromCtl(bool AllowZero)
		{
			byte[] buf = new byte[FFTPTextBufferSize > 0 ? FFTPTextBufferSize : 16384];
			int received = 0;
			FErrorOccuredC = false;
			int res = ReceiveEnc(true, ref buf, AllowZero, ref received);
			if (res != 0)
				throw new EElFTPSError(res, "Control channel transfer error %d", res);
			if (FErrorOccuredC)
			{
				FErrorOccuredC = false;
				throw new EElFTPSError("Connection lost: the server closed the control channel or did not answer in time");
			}
			if (received > 0)
			{
				if (FInBuffer == null || FInBuffer.Length < FInBufferLen + received)
					Array.Resize(ref FInBuffer, FInBufferLen + received + 1024);
				Array.Copy(buf, 0, FInBuffer, FInBufferLen, received);
				FInBufferLen += received;
			}
		}

		/// <summary>Takes one complete reply out of FInBuffer: a line "ddd text", or the lines from "ddd-text" up to
		/// "ddd text" with the same code. LastRead gets all its lines with their line ends.</summary>
		protected internal bool ReadReply(ref string LastRead)
		{
			int pos = 0;
			string code = null;
			int end = -1;
			while (pos < FInBufferLen)
			{
				int lf = Array.IndexOf(FInBuffer, (byte)10, pos, FInBufferLen - pos);
				if (lf < 0)
					return false;
				string line = ConvertFromRemoteEncoding(SBBufferUtils.__Global.CloneArray(FInBuffer, pos, lf - pos)).TrimEnd('\r');
				pos = lf + 1;
				if (code == null)
				{
					if ((line.Length >= 4) && (line[3] == '-'))
						code = line.Substring(0, 3);
					else
					{
						end = pos;
						break;
					}
				}
				else if (line.StartsWith(code) && ((line.Length == 3) || (line[3] == ' ')))
				{
					end = pos;
					break;
				}
			}
			if (end < 0)
				return false;
			byte[] reply = SBBufferUtils.__Global.CloneArray(FInBuffer, 0, end);
			Array.Copy(FInBuffer, end, FInBuffer, 0, FInBufferLen - end);
			FInBufferLen -= end;
			LastRead = ConvertFromRemoteEncoding(reply);
			if (FOnControlReceive != null)
				FOnControlReceive(this, reply);
			if (FOnControlReceiveAsString != null)
				FOnControlReceiveAsString(this, LastRead.TrimEnd('\r', '\n'));
			return true;
		}

		/// <summary>Takes a control reply that comes while a data connection is being set up: the reply code goes to
		/// FAsyncReply; a final reply the waiting command does not accept leaves the client idle.</summary>
		protected internal void HandleCtlSocketReply(object Sender, SBSocket.TElSocket Socket, int Timeout, ref bool Idle)
		{
			// after the preliminary reply, the transfer's final reply (226) stays buffered for the command's reply loop
			if ((FAsyncReply != 0) && (FAsyncReply < 200))
				return;
			short code = GetReply(false, Timeout);
			if (code == 0)
				return;
			FAsyncReply = code;
			if ((code >= 200) && !CheckReply(code, FAsyncCodes))
				Idle = true;
		}

		/// <summary>Control refill for an encrypted control channel: the SSL client reads the socket through OnReceive.</summary>
		protected internal void DataAvailable(bool AllowZero)
		{
			if (!FSocket.CanReceive(AllowZero ? 0 : 100))
				return;
			FClient.DataAvailable();
		}

		protected internal void DataAvailableD(bool AllowZero)
		{
			FReceiveAllowZeroD = AllowZero;
			FDataClient.DataAvailable();
		}

		#endregion

		#region Data channel

		/// <summary>Reads "227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)" into Host and Port3 (p1 * 256 + p2).</summary>
		internal void ParsePasvReply(ref PassiveContext Context)
		{
			Context.Host = "";
			Context.Port3 = 0;
			string s = FLastGotString ?? "";
			int start = s.IndexOf('(');
			int stop = start >= 0 ? s.IndexOf(')', start) : -1;
			string numbers;
			if ((start >= 0) && (stop > start))
				numbers = s.Substring(start + 1, stop - start - 1);
			else
			{
				// some servers omit the parentheses: the six numbers follow the reply text
				int i = 4;
				while ((i < s.Length) && !char.IsDigit(s[i]))
					i++;
				numbers = i < s.Length ? s.Substring(i).Trim() : "";
			}
			string[] parts = numbers.Split(',');
			int[] v = new int[6];
			if (parts.Length < 6)
				throw new EElFTPSUnacceptedReplyError("Invalid passive address");
			for (int i = 0; i < 6; i++)
			{
				string p = parts[i].Trim();
				int end = 0;
				while ((end < p.Length) && char.IsDigit(p[end]))
					end++;
				if ((end == 0) || !int.TryParse(p.Substring(0, end), out v[i]) || (v[i] > 255))
					throw new EElFTPSUnacceptedReplyError("Invalid passive address");
			}
			Context.Host = v[0] + "." + v[1] + "." + v[2] + "." + v[3];
			Context.Port3 = (v[4] << 8) | v[5];
		}

		/// <summary>Reads one text line of the data channel into Line/Data (without its line end). Returns false at the
		/// end of the data, with what is left of an unterminated last line in Data.</summary>
		protected internal bool GetDataText(ref string Line, ref byte[] Data, bool Wait)
		{
			while (true)
			{
				int lf = FZTextBuffer == null ? -1 : Array.IndexOf(FZTextBuffer, (byte)10, 0, FZTextBufferLen);
				if (lf >= 0)
				{
					int len = (lf > 0) && (FZTextBuffer[lf - 1] == 13) ? lf - 1 : lf;
					Data = CloneReceivedBytes(FZTextBuffer, len);
					Line = DecodeRemoteData(FZTextBuffer, len);
					Array.Copy(FZTextBuffer, lf + 1, FZTextBuffer, 0, FZTextBufferLen - lf - 1);
					FZTextBufferLen -= lf + 1;
					return true;
				}
				byte[] chunk = null;
				if (!ReceiveDataChannel(FFTPTextBufferSize > 0 ? FFTPTextBufferSize : 16384, ref chunk))
				{
					Data = CloneReceivedBytes(FZTextBuffer ?? new byte[0], FZTextBufferLen);
					Line = DecodeRemoteData(Data, FZTextBufferLen);
					FZTextBufferLen = 0;
					return false;
				}
				int n = chunk != null ? chunk.Length : 0;
				if (FZTextBuffer == null || FZTextBuffer.Length < FZTextBufferLen + n)
					Array.Resize(ref FZTextBuffer, FZTextBufferLen + n + 1024);
				if (n > 0)
					Array.Copy(chunk, 0, FZTextBuffer, FZTextBufferLen, n);
				FZTextBufferLen += n;
			}
		}

		/// <summary>Sends file data on the data channel, through the MODE Z compressor when compression is on.</summary>
		protected internal void SendDataBinary(byte[] Data)
		{
			if (FModeZ && FModeZSupported && FZSendContextInitialized)
			{
				byte[] outBuf = new byte[(Data != null ? Data.Length : 0) + 1024];
				uint outSize = (uint)outBuf.Length;
				SBZlib.__Global.Compress(ref FZSendContext, Data, (uint)(Data != null ? Data.Length : 0), ref outBuf, ref outSize);
				if (outSize > 0)
					SendEnc(false, SBBufferUtils.__Global.CloneArray(outBuf, 0, (int)outSize));
			}
			else
				SendEnc(false, Data);
		}

		/// <summary>Ends the MODE Z streams of a transfer: after an upload the compressor's last bytes go out on the data
		/// channel (the data byte counter starts at 0 with each transfer).</summary>
		protected internal void FinalizeZLib()
		{
			if (FZSendContextInitialized)
			{
				FZSendContextInitialized = false;
				byte[] outBuf = new byte[4096];
				uint outSize = (uint)outBuf.Length;
				SBZlib.__Global.FinalizeCompressionEx(ref FZSendContext, ref outBuf, ref outSize);
				if ((outSize > 0) && (FTotalDataBytesSent > 0) && (FDataSocket != null) && (FDataSocket.State == 4))
					SendEnc(false, SBBufferUtils.__Global.CloneArray(outBuf, 0, (int)outSize));
			}
			if (FZReceiveContextInitialized)
			{
				FZReceiveContextInitialized = false;
				SBZlib.__Global.FinalizeDecompressionEx(ref FZReceiveContext);
			}
		}

		protected internal bool ZlibOutputFunc(byte[] Buffer, int Size, object Param)
		{
			int old = FZlibSpool != null ? FZlibSpool.Length : 0;
			Array.Resize(ref FZlibSpool, old + Size);
			Array.Copy(Buffer, 0, FZlibSpool, old, Size);
			return true;
		}

		/// <summary>Runs a command whose answer comes on the data channel as text lines (LIST, NLST, MLSD).</summary>
		protected internal void ExecuteCommandWithDataTransfer(string Command, short[] AcceptCodes, short[] TransferCodes, bool Outbound, SBStringList.TElStringList Lines)
		{
			PrepareTransfer(TSBFtpTransferType.ftDefault);
			SBUtils.__Global.SetLength(ref FRecvBufferD, 0);
			IntSendCmd(Command, AcceptCodes, true, Outbound);
			if (!PassiveMode)
				ListenData();
			string line = null;
			byte[] data = null;
			try
			{
				while (true)
				{
					bool ended = GetDataText(ref line, ref data, true);
					if (ended || (SBUtils.__Global.GetLength(data) > 0))
					{
						Lines.Add(line);
						DoTextDataLine(line, data);
					}
					if (!ended)
						break;
				}
			}
			finally
			{
				FinalizeZLib();
				CloseDataConnection();
			}
			short reply = GetReply(true, 0);
			if (!CheckReply(reply, TransferCodes))
				throw new EElFTPSUnacceptedReplyError(115713, reply, "Unaccepted server reply code %d to command %s", reply, ExtractCmdVerb(Command));
		}

		// The data channel's SSL client reads and writes the data socket through these.
		protected internal void HandleSecureClientSendD(object Sender, byte[] Buffer)
		{
			SendViaProxy(false, Buffer);
		}

		protected internal void HandleSecureClientReceiveD(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int received = 0;
			int res = ReceiveViaProxy(false, ref Buffer, MaxSize, FReceiveAllowZeroD, ref received);
			if (res != 0)
				FErrorOccuredD = true;
			Written = received;
		}

		protected internal void HandleSecureClientDataD(object Sender, byte[] Buffer)
		{
			int old = FRecvBufferD != null ? FRecvBufferD.Length : 0;
			Array.Resize(ref FRecvBufferD, old + Buffer.Length);
			Array.Copy(Buffer, 0, FRecvBufferD, old, Buffer.Length);
		}

		// The data channel is up (TLS negotiated or plain); OnTLSEstablished is raised for the control channel only.
		protected internal void HandleSecureClientOpenConnectionD(object Sender)
		{
		}

		protected internal void HandleSecureClientCloseConnectionD(object Sender, SBUtils.TSBCloseReason CloseReason)
		{
			if (CloseReason == SBUtils.TSBCloseReason.crClose)
				FSSLClosedGracefullyD = true;
			FEODOccuredD = true;
		}

		protected internal void HandleSecureClientCertificateValidateD(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			FEvtOriginatesFromDataChannel = true;
			try
			{
				if (FOnCertificateValidate != null)
					FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
			}
			finally
			{
				FEvtOriginatesFromDataChannel = false;
			}
		}

		protected internal void HandleSecureClientCertificateNeededExD(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			if (FOnCertificateNeededEx != null)
				FOnCertificateNeededEx(this, ref Certificate);
		}

		// The control channel's SSL client (used once TLS is on there).
		protected internal void HandleSecureClientSend(object Sender, byte[] Buffer)
		{
			SendViaProxy(true, Buffer);
		}

		protected internal void HandleSecureClientReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int received = 0;
			int res = ReceiveViaProxy(true, ref Buffer, MaxSize, true, ref received);
			if (res != 0)
				FErrorOccuredC = true;
			Written = received;
		}

		protected internal void HandleSecureClientData(object Sender, byte[] Buffer)
		{
			int old = FRecvBufferC != null ? FRecvBufferC.Length : 0;
			Array.Resize(ref FRecvBufferC, old + Buffer.Length);
			Array.Copy(Buffer, 0, FRecvBufferC, old, Buffer.Length);
		}

		protected internal void HandleSecureClientCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		protected internal void HandleSecureClientCertificateNeededEx(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			if (FOnCertificateNeededEx != null)
				FOnCertificateNeededEx(this, ref Certificate);
		}

		protected internal void HandleSecureClientError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			FLastTLSError = ErrorCode;
			if (Object.ReferenceEquals(Sender, FDataClient))
				FErrorOccuredD = true;
			else
				FErrorOccuredC = true;
			if (FOnSSLError != null)
				FOnSSLError(this, ErrorCode, Fatal, Remote);
		}

		#endregion

		#region Commands

		/// <summary>PWD: the current remote folder, the quoted name of the 257 reply ("" inside it stands for ").</summary>
		public string GetCurrentDir()
		{
			SendCmd("PWD", __Global.PwdAccCodes);
			string s = (FLastGotString ?? "").TrimEnd('\r', '\n');
			int q = s.IndexOf('"');
			if (q < 0)
				return s.Length > 4 ? s.Substring(4).Trim() : "";
			StringBuilder sb = new StringBuilder();
			for (int i = q + 1; i < s.Length; i++)
			{
				if (s[i] == '"')
				{
					if ((i + 1 < s.Length) && (s[i + 1] == '"'))
					{
						sb.Append('"');
						i++;
						continue;
					}
					break;
				}
				sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public void Cwd(string Path)
		{
			SendCmd("CWD " + QuoteParams(Path), __Global.CwdAccCodes);
		}

		public void MakeDir(string Path)
		{
			SendCmd("MKD " + QuoteParams(Path), __Global.MkdAccCodes);
		}

		protected internal void MakeDirectory(string Path)
		{
			MakeDir(Path);
		}

		public void CreateCompletePath(string Path)
		{
			InternalCreateCompletePath(Path, false);
		}

		public void Delete(string FileName)
		{
			SendCmd("DELE " + QuoteParams(FileName), __Global.DeleAccCodes);
		}

		public void NOOP()
		{
			SendCmd("NOOP", __Global.OKAccCodes);
		}

		public void Acct(string AccountInfo)
		{
			SendCmd("ACCT " + AccountInfo, __Global.AcctAccCodes);
		}

		/// <summary>ABOR: the server ends the current transfer (426 on the transfer, then 226), the data connection is closed.</summary>
		public void Abort()
		{
			try
			{
				short code = IntSendCmd("ABOR", __Global.AnyAccCodes, false, false);
				if (code == 426)
					code = GetReply(true, 0);
				if (!CheckReply(code, __Global.AborAccCodes))
					throw new EElFTPSUnacceptedReplyError(115713, code, "Unaccepted server reply code %d to command %s", code, "ABOR");
			}
			finally
			{
				CloseDataConnection();
			}
		}

		protected internal void Allocate(int Size)
		{
			SendCmd("ALLO " + SBStrUtils.__Global.IntToStr(Size), __Global.AlloAccCodes);
		}

		public void SetModeZ(bool Value)
		{
			FModeZ = Value;
			if (FActive && FModeZSupported && (FModeZSet != Value))
			{
				SendCmd(Value ? "MODE Z" : "MODE S", __Global.OKAccCodes);
				FModeZSet = Value;
			}
		}

		/// <summary>SIZE: the remote file's size in bytes (in binary mode, where the size is exact).</summary>
		public long GetFileSize(string FileName)
		{
			SendCmd("TYPE I", __Global.OKAccCodes);
			SendCmd("SIZE " + QuoteParams(FileName), __Global.SizeAccCodes);
			string s = (FLastGotString ?? "").Trim();
			long size = SBStrUtils.__Global.StrToInt64Def(s.Length > 4 ? s.Substring(4) : "", -1);
			if (size < 0)
				throw new EElFTPSError("Invalid server reply");
			return size;
		}

		public bool FileExists(string FileName)
		{
			try
			{
				GetFileSize(FileName);
				return true;
			}
			catch (EElFTPSUnacceptedReplyError)
			{
				return false;
			}
		}

		/// <summary>Whether the remote folder exists: CWD into it and back.</summary>
		public bool DirectoryExists(string Path)
		{
			string current = GetCurrentDir();
			try
			{
				Cwd(Path);
			}
			catch (EElFTPSUnacceptedReplyError)
			{
				return false;
			}
			Cwd(current);
			return true;
		}

		/// <summary>MLST: the facts of one entry; false when the server has no MLST.</summary>
		public bool MLST(string Path, TElFTPFileInfo Info)
		{
			if (!FExtMLSTSupported)
				return false;
			SendCmd("MLST " + Path, __Global.MlstAccCodes);
			string[] lines = (FLastGotString ?? "").Replace("\r", "").Split('\n');
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].StartsWith(" "))
				{
					ParseMLSDEntry(lines[i].Substring(1), Info);
					return true;
				}
			}
			return false;
		}

		/// <summary>MLSD: the entries of the current folder as TElFTPFileInfo objects.</summary>
		public void MLSD(SBLists.ArrayList List)
		{
			ReadFileList("MLSD", true, List);
		}

		/// <summary>LIST: the entries of Path (the current folder when empty) as TElFTPFileInfo objects; lines that are
		/// no entry (such as "total 12") are left out.</summary>
		public void GetFileList(string Path, SBLists.ArrayList List)
		{
			ReadFileList(String.IsNullOrEmpty(Path) ? "LIST" : "LIST " + QuoteParams(Path), false, List);
		}

		void ReadFileList(string Command, bool Mlsd, SBLists.ArrayList List)
		{
			SBStringList.TElStringList lines = new SBStringList.TElStringList();
			ExecuteCommandWithDataTransfer(Command, __Global.ListAccCodes, __Global.TransAccCodes, false, lines);
			for (int i = 0; i < lines.Count; i++)
			{
				TElFTPFileInfo info = new TElFTPFileInfo();
				try
				{
					if (Mlsd)
						ParseMLSDEntry(lines[i], info);
					else
						InternalParseFileListEntry(lines[i], info);
					List.Add(info);
				}
				catch (EElFTPSError)
				{
				}
			}
		}

		#endregion

		#region Listing entries

		static readonly string[] Months = { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };

		/// <summary>Parses one LIST line: the Unix form ("drwxr-xr-x 2 user group 4096 Jan  1 12:00 name", links as
		/// "name -> target") or the Windows form ("01-31-24  09:15PM  &lt;DIR&gt;  name" / "... 1234 name").</summary>
		protected internal void InternalParseFileListEntry(string Entry, TElFTPFileInfo Info)
		{
			bool handled = false;
			if (FOnBeforeParseFileListEntry != null)
				FOnBeforeParseFileListEntry(this, Entry, Info, ref handled);
			bool success = true;
			if (!handled)
			{
				Info.RawData = Entry;
				string[] tok = Entry.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if ((tok.Length >= 8) && (Entry.Length > 10) && ("-dlcbpsD".IndexOf(Entry[0]) >= 0))
				{
					Info.EntryFormat = 1;
					switch (Entry[0])
					{
						case 'd': Info.FileType = SBFTPUtils.__Global.ftDirectory; break;
						case 'l': Info.FileType = SBFTPUtils.__Global.ftLink; break;
						case '-': Info.FileType = SBFTPUtils.__Global.ftFile; break;
						default: Info.FileType = SBFTPUtils.__Global.ftSpecial; break;
					}
					// the month name is the field before day and time/year; the size is just before it
					int m = -1;
					for (int i = 3; i + 2 < tok.Length; i++)
					{
						if (Array.IndexOf(Months, tok[i].ToLowerInvariant()) >= 0)
						{
							long sz;
							if (long.TryParse(tok[i - 1], out sz))
							{
								m = i;
								Info.Size = sz;
								break;
							}
						}
					}
					if (m < 0)
						success = false;
					else
					{
						int month = Array.IndexOf(Months, tok[m].ToLowerInvariant()) + 1;
						int day;
						int.TryParse(tok[m + 1], out day);
						string t = tok[m + 2];
						int year = DateTime.UtcNow.Year, hour = 0, minute = 0;
						if (t.IndexOf(':') > 0)
						{
							int.TryParse(t.Substring(0, t.IndexOf(':')), out hour);
							int.TryParse(t.Substring(t.IndexOf(':') + 1), out minute);
							// without a year the date is within the last twelve months
							if (new DateTime(year, month, Math.Max(1, Math.Min(day, DateTime.DaysInMonth(year, month)))) > DateTime.UtcNow.AddDays(1))
								year--;
						}
						else
							int.TryParse(t, out year);
						try
						{
							Info.ModificationDate = new DateTime(year, month, day, hour, minute, 0);
						}
						catch (ArgumentException)
						{
						}
						// the name is the rest of the line after the time/year field
						int p = 0;
						for (int i = 0; i <= m + 2; i++)
						{
							p = Entry.IndexOf(tok[i], p) + tok[i].Length;
						}
						string name = Entry.Substring(p).TrimStart(' ', '\t');
						if (Info.FileType == SBFTPUtils.__Global.ftLink)
						{
							int arrow = name.IndexOf(" -> ");
							if (arrow >= 0)
								name = name.Substring(0, arrow);
						}
						Info.Name = name;
					}
				}
				else if ((tok.Length >= 4) && (tok[0].Length >= 8) && char.IsDigit(tok[0][0]) && (tok[0].IndexOf('-') > 0 || tok[0].IndexOf('/') > 0))
				{
					Info.EntryFormat = 2;
					string[] d = tok[0].Split('-', '/');
					int month, day, year;
					int.TryParse(d[0], out month);
					int.TryParse(d[1], out day);
					int.TryParse(d[2], out year);
					if (year < 100)
						year += year < 70 ? 2000 : 1900;
					string t = tok[1].ToUpperInvariant();
					bool pm = t.EndsWith("PM"), am = t.EndsWith("AM");
					if (pm || am)
						t = t.Substring(0, t.Length - 2);
					int hour = 0, minute = 0;
					int c = t.IndexOf(':');
					if (c > 0)
					{
						int.TryParse(t.Substring(0, c), out hour);
						int.TryParse(t.Substring(c + 1), out minute);
					}
					if (pm && hour < 12)
						hour += 12;
					if (am && hour == 12)
						hour = 0;
					try
					{
						Info.ModificationDate = new DateTime(year, month, day, hour, minute, 0);
					}
					catch (ArgumentException)
					{
					}
					if (tok[2].Equals("<DIR>", StringComparison.OrdinalIgnoreCase))
					{
						Info.FileType = SBFTPUtils.__Global.ftDirectory;
						Info.Size = 0;
					}
					else
					{
						Info.FileType = SBFTPUtils.__Global.ftFile;
						long sz;
						long.TryParse(tok[2].Replace(",", ""), out sz);
						Info.Size = sz;
					}
					int p = 0;
					for (int i = 0; i <= 2; i++)
						p = Entry.IndexOf(tok[i], p) + tok[i].Length;
					Info.Name = Entry.Substring(p).TrimStart(' ', '\t');
				}
				else
					success = false;
				if (Info.Name == ".")
					Info.FileType = SBFTPUtils.__Global.ftCurrentDirectory;
				else if (Info.Name == "..")
					Info.FileType = SBFTPUtils.__Global.ftParentDirectory;
			}
			if (FOnAfterParseFileListEntry != null)
				FOnAfterParseFileListEntry(this, Entry, Info, ref success);
			if (!success)
				throw new EElFTPSError("Unsupported file list entry format: " + Entry);
		}

		/// <summary>Parses one MLSD/MLST fact line ("type=file;size=12;modify=20240131211500; name").</summary>
		protected internal void ParseMLSDEntry(string Entry, TElFTPFileInfo Info)
		{
			bool handled = false;
			if (FOnBeforeParseFileListEntry != null)
				FOnBeforeParseFileListEntry(this, Entry, Info, ref handled);
			bool success = true;
			if (!handled)
			{
				Info.RawData = Entry;
				Info.EntryFormat = 3;
				int sp = Entry.IndexOf(' ');
				if (sp < 0)
					success = false;
				else
				{
					Info.Name = Entry.Substring(sp + 1);
					Info.FileType = SBFTPUtils.__Global.ftUnknown;
					foreach (string fact in Entry.Substring(0, sp).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					{
						int eq = fact.IndexOf('=');
						if (eq <= 0)
							continue;
						string key = fact.Substring(0, eq).ToLowerInvariant();
						string value = fact.Substring(eq + 1);
						switch (key)
						{
							case "type":
								switch (value.ToLowerInvariant())
								{
									case "file": Info.FileType = SBFTPUtils.__Global.ftFile; break;
									case "dir": Info.FileType = SBFTPUtils.__Global.ftDirectory; break;
									case "cdir": Info.FileType = SBFTPUtils.__Global.ftCurrentDirectory; break;
									case "pdir": Info.FileType = SBFTPUtils.__Global.ftParentDirectory; break;
									default:
										Info.FileType = value.ToLowerInvariant().StartsWith("os.unix=symlink") || value.ToLowerInvariant().StartsWith("os.unix=slink") ? SBFTPUtils.__Global.ftLink : SBFTPUtils.__Global.ftSpecial;
										break;
								}
								break;
							case "size":
								Info.Size = SBStrUtils.__Global.StrToInt64Def(value, 0);
								break;
							case "modify":
								Info.ModificationDate = ParseMLSDTime(value, Info.ModificationDate);
								break;
							case "create":
								Info.CreationDate = ParseMLSDTime(value, Info.CreationDate);
								break;
						}
					}
				}
			}
			if (FOnAfterParseFileListEntry != null)
				FOnAfterParseFileListEntry(this, Entry, Info, ref success);
			if (!success)
				throw new EElFTPSError("Unsupported file list entry format: " + Entry);
		}

		static DateTime ParseMLSDTime(string Value, DateTime Default)
		{
			DateTime t;
			string v = Value.Length >= 14 ? Value.Substring(0, 14) : Value;
			if (DateTime.TryParseExact(v, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out t))
				return t;
			return Default;
		}

		#endregion

		#region File transfers

		/// <summary>Downloads to a local file through the file system adapter; Mode decides what happens to an existing file.</summary>
		protected internal void InternalDownloadFile(string RemoteFileName, string LocalFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom, bool Multiple)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter fs = CurrentFSAdapter();
			bool exists = fs.FileExists(LocalFileName);
			if (exists && (Mode == SBTypes.TSBFileTransferMode.ftmSkip))
				return;
			if (exists && (Mode == SBTypes.TSBFileTransferMode.ftmSaveWithNewName))
			{
				string name = LocalFileName;
				bool force = false;
				if (FOnFileNameChangeNeeded != null)
					FOnFileNameChangeNeeded(this, ref name, ref force);
				if ((name == LocalFileName) && !force)
					throw new EElFTPSError(0x1200001, "File " + LocalFileName + " exists");
				LocalFileName = name;
			}
			bool keep = exists && ((Mode == SBTypes.TSBFileTransferMode.ftmAppendToEnd) || (Mode == SBTypes.TSBFileTransferMode.ftmResume));
			Stream stream = null;
			int res = fs.GetFileStream(LocalFileName, keep ? 3u : 4u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (res != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
			bool ok = false;
			try
			{
				DownloadStream(RemoteFileName, stream, keep ? Mode : SBTypes.TSBFileTransferMode.ftmOverwrite, RestartFrom);
				ok = true;
			}
			finally
			{
				stream.Dispose();
				if (!ok && FDeleteFailedDownloads && !keep)
					fs.FileDelete(LocalFileName);
			}
		}

		protected internal void InternalUploadFile(string LocalFileName, string RemoteFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom, bool Multiple)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter fs = CurrentFSAdapter();
			Stream stream = null;
			int res = fs.GetFileStream(LocalFileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (res != 0)
				SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, LocalFileName);
			try
			{
				InternalUploadStream(stream, RemoteFileName, Mode, RestartFrom, Multiple);
			}
			finally
			{
				stream.Dispose();
			}
		}

		/// <summary>Uploads a stream: overwrite (STOR), append (APPE), resume (REST + STOR from the remote size), skip an
		/// existing file, or overwrite only when the sizes differ.</summary>
		protected internal void InternalUploadStream(Stream LocalStream, string RemoteFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom, bool Multiple)
		{
			switch (Mode)
			{
				case SBTypes.TSBFileTransferMode.ftmAppendToEnd:
					Send(LocalStream, RemoteFileName, RestartFrom > 0 ? RestartFrom : 0, -1, true, 0);
					break;
				case SBTypes.TSBFileTransferMode.ftmResume:
				{
					long from = RestartFrom;
					if (from < 0)
					{
						try
						{
							from = GetFileSize(RemoteFileName);
						}
						catch (EElFTPSUnacceptedReplyError)
						{
							from = 0;
						}
					}
					if (from > 0)
						Send(LocalStream, RemoteFileName, from);
					else
						Send(LocalStream, RemoteFileName);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmSkip:
					if (!FileExists(RemoteFileName))
						Send(LocalStream, RemoteFileName);
					break;
				case SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize:
				{
					long remote = -1;
					try
					{
						remote = GetFileSize(RemoteFileName);
					}
					catch (EElFTPSUnacceptedReplyError)
					{
					}
					if (remote != SBStreams.__Global.StreamSize(LocalStream) - LocalStream.Position)
						Send(LocalStream, RemoteFileName);
					break;
				}
				default:
					Send(LocalStream, RemoteFileName);
					break;
			}
		}

		/// <summary>Downloads the files of RemotePath that match RemoteMask into LocalPath (and its subfolders when
		/// Recursive), with the file-operation events around each file.</summary>
		protected internal void RecursiveDownloadFiles(string RemotePath, string RemoteMask, string LocalPath, SBTypes.TSBFileTransferMode Mode,
			SBTypes.TSBFileCopyMode CopyMode, bool CaseSensitive, SBTypes.TSBCaseConversion CaseConversion, bool Recursive)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter fs = CurrentFSAdapter();
			SBLists.ArrayList listing = new SBLists.ArrayList();
			ListDirectory(RemotePath, listing, String.IsNullOrEmpty(RemoteMask) ? "*" : RemoteMask, CaseSensitive, true, false);
			SBLists.ArrayList folders = new SBLists.ArrayList();
			if (Recursive)
				ListDirectory(RemotePath, folders, "*", CaseSensitive, false, true);
			string remoteBase = String.IsNullOrEmpty(RemotePath) ? "" : (RemotePath.EndsWith("/") ? RemotePath : RemotePath + "/");
			bool errorHappened = false;
			int lastErrCode = 0;
			string lastErrMsg = "";
			for (int i = 0; i < listing.Count; i++)
			{
				TElFTPFileInfo info = listing[i] as TElFTPFileInfo;
				string localName = info.Name;
				if (CaseConversion == SBTypes.TSBCaseConversion.sccLower)
					localName = localName.ToLowerInvariant();
				else if (CaseConversion == SBTypes.TSBCaseConversion.sccUpper)
					localName = localName.ToUpperInvariant();
				string remote = remoteBase + info.Name;
				string local = LocalPath.TrimEnd(fs.PathSeparator) + fs.PathSeparator + localName;
				bool skip = false, cancel = false;
				DoFileOperation(TSBFtpFileOperation.ffoDownloadFile, remote, local, ref skip, ref cancel);
				if (cancel)
					throw new EElFTPInternalMultipleFileOperationCancellationException("Operation cancelled");
				if (skip)
					continue;
				bool failed = false;
				try
				{
					InternalDownloadFile(remote, local, Mode, -1, true);
				}
				catch (EElFTPInternalMultipleFileOperationCancellationException)
				{
					throw;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
						throw;
					failed = errorHappened = true;
					lastErrMsg = E.Message;
					lastErrCode = E is SBBaseClasses.ESecureBlackboxError ? ((SBBaseClasses.ESecureBlackboxError)E).ErrorCode : -1;
				}
				cancel = false;
				DoFileOperationResult(TSBFtpFileOperation.ffoDownloadFile, remote, local, failed ? lastErrCode : 0, failed ? lastErrMsg : "", ref cancel);
				if (cancel)
					throw new EElFTPInternalMultipleFileOperationCancellationException("Operation cancelled");
				if (!failed && (CopyMode != SBTypes.TSBFileCopyMode.fcmCopy))
				{
					bool lastOpFailed = false;
					skip = cancel = false;
					PostTransferDeleteRemoteFile(remote, ref errorHappened, ref lastOpFailed, ref lastErrCode, ref lastErrMsg, ref skip, ref cancel);
					if (cancel)
						throw new EElFTPInternalMultipleFileOperationCancellationException("Operation cancelled");
				}
			}
			for (int i = 0; i < folders.Count; i++)
			{
				TElFTPFileInfo info = folders[i] as TElFTPFileInfo;
				if ((info.Name == ".") || (info.Name == ".."))
					continue;
				string local = LocalPath.TrimEnd(fs.PathSeparator) + fs.PathSeparator + info.Name;
				if (!fs.DirectoryExists(local))
					fs.DirectoryMake(local);
				RecursiveDownloadFiles(remoteBase + info.Name, RemoteMask, local, Mode, CopyMode, CaseSensitive, CaseConversion, true);
			}
			if (errorHappened)
				throw new EElFTPSError(lastErrCode, "Some files could not be downloaded: " + lastErrMsg);
		}

		/// <summary>Creates a remote folder of a multi-file upload unless the file-operation handler skips it
		/// (NotDone) or ends the operation (OpCriteriaNotMet).</summary>
		protected internal void ConditionallyCreateRemoteDirectory(string Path, ref bool NotDone, ref bool OpCriteriaNotMet)
		{
			DoFileOperation(TSBFtpFileOperation.ffoMakeDir, Path, "", ref NotDone, ref OpCriteriaNotMet);
			if (OpCriteriaNotMet || NotDone)
				return;
			bool cancel = false;
			try
			{
				MakeDirectory(Path);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
					throw;
				NotDone = true;
				DoFileOperationResult(TSBFtpFileOperation.ffoMakeDir, Path, "", E is SBBaseClasses.ESecureBlackboxError ? ((SBBaseClasses.ESecureBlackboxError)E).ErrorCode : -1, E.Message, ref cancel);
				OpCriteriaNotMet = cancel;
				return;
			}
			DoFileOperationResult(TSBFtpFileOperation.ffoMakeDir, Path, "", 0, "", ref cancel);
			OpCriteriaNotMet = cancel;
		}

		#endregion

		#region Events

		protected internal void DoTextDataLine(string Line, byte[] Data)
		{
			if (FOnTextDataLine != null)
				FOnTextDataLine(this, Data);
			if (FOnTextDataLineAsString != null)
				FOnTextDataLineAsString(this, Line);
		}

		protected internal void DoBinaryData(byte[] Data)
		{
			if (FOnBinaryData != null)
				FOnBinaryData(this, Data);
		}

		protected internal void DoProgress(long Total, long Current, ref bool Cancel)
		{
			if (FOnProgressInternal != null)
				FOnProgressInternal(this, Total, Current, ref Cancel);
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
		}

		protected internal void DoFileOperation(TSBFtpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel)
		{
			if (FOnFileOperation != null)
				FOnFileOperation(this, Operation, RemotePath, LocalPath, ref Skip, ref Cancel);
		}

		protected internal void DoFileOperationResult(TSBFtpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel)
		{
			if (FOnFileOperationResult != null)
				FOnFileOperationResult(this, Operation, RemotePath, LocalPath, ErrorCode, Comment, ref Cancel);
		}

		protected internal void DoCertificateStatus(object Sender, SBSSLCommon.TSBCertificateStatusType StatusType, SBLists.ArrayList Data)
		{
			if (FOnCertificateStatus != null)
				FOnCertificateStatus(this, StatusType, Data);
		}

		protected internal void DoKeyNeeded(object Sender, string Hint, ref byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			if (FOnKeyNeeded != null)
				FOnKeyNeeded(this, Hint, ref Identity, ref Key, ref CipherSuite);
		}

		protected internal void DoExtensionsReceived(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
		{
			if (FOnExtensionsReceived != null)
				FOnExtensionsReceived(this, Disposition);
		}

		protected internal void DoExtensionsPrepared(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
		{
			if (FOnExtensionsPrepared != null)
				FOnExtensionsPrepared(this, Disposition);
		}

		protected internal void DoRenegotiationRequest(object Sender, ref bool Allow)
		{
			if (FOnRenegotiationRequest != null)
				FOnRenegotiationRequest(this, Object.ReferenceEquals(Sender, FDataClient), ref Allow);
		}

		protected internal void DoRemoteSign(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
				FOnRemoteSign(this, Object.ReferenceEquals(Sender, FDataClient), KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		protected internal void DoCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			if (FOnCertValidatorPrepared != null)
				FOnCertValidatorPrepared(this, ref CertValidator, Cert);
		}

		protected internal void DoCertValidatorFinished(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertValidatorFinished != null)
				FOnCertValidatorFinished(this, CertValidator, Cert, ref Validity, ref Reason);
		}

		// The session cache events of the data channel's TLS session: the FTPS client keeps no session cache of its own.
		protected internal void DoInitSession(object Sender, bool Secure)
		{
		}

		protected internal void DoOpenSession(object Sender, bool Secure)
		{
		}

		protected internal void DoCloseSession(object Sender, bool Secure)
		{
		}

		#endregion

		#region Settings

		protected internal string ConvertFromRemoteEncoding(byte[] Data)
		{
			return RemoteEncoding().GetString(Data ?? new byte[0]);
		}

		protected internal byte[] ConvertToRemoteEncoding(string Text)
		{
			return RemoteEncoding().GetBytes(Text ?? "");
		}

		// UTF-8 once OPTS UTF8 is on, else the RemoteCharset; without one the bytes map one to one (Latin-1).
		Encoding RemoteEncoding()
		{
			if (FUsingUTF8)
				return new UTF8Encoding(false);
			if (!String.IsNullOrEmpty(FRemoteCharset))
			{
				Encoding e = SBChSConv.TPlConverter.GetCharsetEncoding(FRemoteCharset);
				if (e != null)
					return e;
			}
			return Encoding.GetEncoding(28591);
		}

		protected internal void SetRemoteCharset(string Value)
		{
			FRemoteCharset = Value ?? "";
			FRemoteEncodingToLocal = String.IsNullOrEmpty(FRemoteCharset) ? null : new SBChSConv.TPlConverter(FRemoteCharset, "utf-8");
			FRemoteEncodingFromLocal = String.IsNullOrEmpty(FRemoteCharset) ? null : new SBChSConv.TPlConverter("utf-8", FRemoteCharset);
		}

		protected internal short GetVersion() { return FClient.CurrentVersion; }
		protected internal short GetVersions() { return FClient.Versions; }
		protected internal void SetVersions(short Value) { FClient.Versions = Value; }
		protected internal bool GetCipherSuites(short Index) { return FClient[Index]; }
		protected internal void SetCipherSuites(short Index, bool Value) { FClient[Index] = Value; }
		protected internal int GetCipherSuitePriority(short Index) { return FClient.get_CipherSuitePriorities(Index); }
		protected internal void SetCipherSuitePriority(short Index, int Value) { FClient.set_CipherSuitePriorities(Index, Value); }
		protected internal bool GetECCurve(int Index) { return FClient.get_ECCurves(Index); }
		protected internal void SetECCurve(int Index, bool Value) { FClient.set_ECCurves(Index, Value); }
		protected internal bool GetCompressionAlgorithms(short Index) { return FClient.get_CompressionAlgorithms(Index); }
		protected internal void SetCompressionAlgorithms(short Index, bool Value) { FClient.set_CompressionAlgorithms(Index, Value); }
		protected internal short GetCipherSuite() { return FClient.CipherSuite; }
		protected internal short GetCompressionAlgorithm() { return FClient.CompressionAlgorithm; }
		protected internal string GetSRPUsername() { return FClient.SRPUserName; }
		protected internal void SetSRPUsername(string Value) { FClient.SRPUserName = Value; }
		protected internal string GetSRPPassword() { return FClient.SRPPassword; }
		protected internal void SetSRPPassword(string Value) { FClient.SRPPassword = Value; }
		protected internal bool GetAutoValidateCertificates() { return FClient.AutoValidateCertificates; }
		protected internal void SetAutoValidateCertificates(bool Value) { FClient.AutoValidateCertificates = Value; }
		protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage() { return FCertStorage; }
		protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) { FCertStorage = Value; FClient.CertStorage = Value; }
		protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage() { return FClient.ClientCertStorage; }
		protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) { FClient.ClientCertStorage = Value; }
		protected internal SBSSLCommon.TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode() { return FClient.RenegotiationAttackPreventionMode; }
		protected internal void SetRenegotiationAttackPreventionMode(SBSSLCommon.TSBRenegotiationAttackPreventionMode Value) { FClient.RenegotiationAttackPreventionMode = Value; }
		protected internal bool GetUseExtendedMasterSecret() { return FClient.UseExtendedMasterSecret; }
		protected internal void SetUseExtendedMasterSecret(bool Value) { FClient.UseExtendedMasterSecret = Value; }
		protected internal short GetSSLOptions() { return (short)FClient.Options; }
		protected internal void SetSSLOptions(short Value) { FClient.Options = Value; }
		protected internal SBSSLCommon.TElClientSSLExtensions GetExtensions() { return FClient.Extensions; }
		protected internal SBSSLCommon.TElCustomSSLExtensions GetPeerExtensions() { return FClient.PeerExtensions; }
		protected internal SBSSLCommon.TElSSLConnectionInfo GetControlConnectionInfo() { return FClient.ConnectionInfo; }
		protected internal SBSSLCommon.TElSSLConnectionInfo GetDataConnectionInfo() { return FDataClient != null ? FDataClient.ConnectionInfo : null; }
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams() { return FRemoteSigningParams ?? (FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams()); }
		SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		protected internal void SetFTPBufferSize(int Value) { FFTPBufferSize = Value > 0 ? Value : 65536; }
		protected internal void SetFTPTextBufferSize(int Value) { FFTPTextBufferSize = Value > 0 ? Value : 16384; }
		protected internal void SetFTPWriteBufferSize(int Value) { FFTPWriteBufferSize = Value > 0 ? Value : 65536; }
		protected internal void SetProxySettings(TElFTPProxySettings Value)
		{
			FProxySettings.ProxyType = Value.ProxyType;
			FProxySettings.Host = Value.Host;
			FProxySettings.Port = Value.Port;
		}
		protected internal void SetDataSocketBinding(SBSocket.TElClientSocketBinding Value) { FDataSocketBinding.Assign(Value); }
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value) { FFileSystemAdapter = Value; }

		#endregion
	}
}
