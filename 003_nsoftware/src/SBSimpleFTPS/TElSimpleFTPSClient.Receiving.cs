/*
 * Receive-side and transfer-setup helpers of the FTPS client, split by channel (control or data).
 * ReceiveEnc is the entry point: it reads straight from a socket through ReceiveViaProxy when the
 * channel is unencrypted, or drains a per-channel decrypted byte buffer through ReceiveEncBuffer
 * otherwise. These paths share the error flags FErrorOccuredC and FErrorOccuredD and the
 * end-of-data flag FEODOccuredD, and callers read those flags to tell a quiet return from a
 * failure. GetReply repeats ReadReply and ReadFromCtl until one complete control reply is
 * available and returns its three-digit code. PrepareTransfer must run before each data transfer:
 * it sends TYPE, negotiates a passive or active data connection, and resets compression state and
 * byte counters.
 */
using System;

namespace SBSimpleFTPS
{
	#pragma warning disable 219, 649, 168, 162

	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		#pragma warning disable 169
		/// <summary>
		/// Reads up to DataLen bytes from the control socket (Control true) or the data socket into
		/// Data. It returns the socket's receive result, sets Received, and records failures in the
		/// channel's flags instead of throwing. With AllowZero the call only polls, and an empty
		/// read is not treated as an error.
		/// </summary>
		protected internal int ReceiveViaProxy(bool Control, ref byte[] Data, int DataLen, bool AllowZero, ref int Received)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Control: " + SBUtils.__Global.SBBoolToStr(Control));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero));
			}

			int Result;
			int Timeout;
			SBSocket.TElSocket Socket;
			if (Control)
			{
				Socket = FSocket;
			}
			else
			{
				Socket = FDataSocket;
			}
			try
			{
				// The wait has three cases. AllowZero gives 0, a polling check. A TransferTimeout
				// of 0 is passed as -1 rather than 0, so it is not mistaken for the polling value.
				// Any other value is used as it is; for example, 30000 is passed on unchanged.
				if (AllowZero)
				{
					Timeout = 0;
				}
				else if (TransferTimeout == 0)
				{
					Timeout = -1;
				}
				else
				{
					Timeout = TransferTimeout;
				}
				// Nothing became readable within Timeout. The method returns 0 with Received 0, so
				// callers must look at Received and the flags rather than the return value. The
				// channel's error flag is set only when data was required.
				if (!Socket.CanReceive(Timeout))
				{
					Result = 0;
					Received = 0;
					if (!AllowZero)
					{
						if (!Control)
						{
							FErrorOccuredD = true;
						}
						else
						{
							FErrorOccuredC = true;
						}
					}
					return Result;
				}

				int dres = Socket.Receive(ref Data, DataLen, SocketTimeout, ref Received);

				Result = dres;

				// Example for the data channel: a result of 0 with 0 bytes read marks end of data
				// (FEODOccuredD), and a nonzero result marks an error. On the control channel, an
				// empty read or a nonzero result is an error unless AllowZero is set. It is never
				// end of data.
				if (Result != 0 || Received == 0)
				{
					if (Control)
					{
						if (!AllowZero)
						{
							FErrorOccuredC = true;
						}
					}
					else if (!Control && Result == 0 && Received == 0)
					{
						FEODOccuredD = true;
					}
					else if (!Control && Result != 0)
					{
						FErrorOccuredD = true;
					}
				}

				// Control and data bytes are counted separately. PrepareTransfer resets only the
				// data counter.
				if (Received > 0)
				{
					if (Control)
					{
						FTotalBytesReceived += Received;
					}
					else
					{

						FTotalDataBytesReceived += Received;
					}
				}
			}
			finally
			{
				Socket = null;
			}
			// Only control-channel reads are dumped, so file contents on the data channel are kept
			// out of the log.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Control)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Result: " + SBStrUtils.__Global.IntToStr(Result));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Received: " + SBStrUtils.__Global.IntToStr(Received));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Data:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSecretKey, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", Data, 0, (Data != null) ? Data.Length : 0);
				}
			}

			return Result;
		}

		/// <summary>
		/// Moves already-decrypted bytes from ARecvBuffer into Data. If the buffer is empty, it
		/// first waits by calling DataAvailable (control client) or DataAvailableD (data client).
		/// The buffer and both flags are passed by ref, and the callers pass fields here, so the
		/// loop sees any change those calls make to the fields. Returns 0 on success, or -1 if the
		/// error flag is set. On -1, Received is left unchanged.
		/// </summary>
		protected internal int ReceiveEncBuffer(SBSSLClient.TElSSLClient AClient, ref byte[] ARecvBuffer, ref bool AErrorOccured, ref bool AEODOccured, ref byte[] Data, bool AllowZero, ref int Received)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ARecvBuffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSecretKey, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", ARecvBuffer, 0, (ARecvBuffer != null) ? ARecvBuffer.Length : 0);
			}
			if ((ARecvBuffer != null ? ARecvBuffer.Length : 0) <= 0)
			{
				uint TotalTime = 0;
				uint Start = SBDateUtils.__Global.GetTickCount();
				int toper;
				// The control client's wait is limited by SocketTimeout, and any other client by
				// TransferTimeout. A limit of 0 means the loop keeps going until data arrives or a
				// flag is set.
				if (Object.ReferenceEquals(AClient, FClient))
				{
					toper = SocketTimeout;
				}
				else
				{
					toper = TransferTimeout;
				}
				// Example: with toper = 5000, the loop stops as soon as data, an error or end of
				// data appears, or once 5000 ticks have passed since Start. A client that is
				// neither FClient nor FDataClient leaves at once.
				while ((ARecvBuffer != null ? ARecvBuffer.Length : 0) <= 0 && !AErrorOccured && !AEODOccured && (toper == 0 || TotalTime < toper))
				{
					if (Object.ReferenceEquals(AClient, FClient))
					{
						DataAvailable(AllowZero);
					}
					else if (Object.ReferenceEquals(AClient, FDataClient))
					{
						DataAvailableD(AllowZero);
					}
					else
					{
						break;
					}

					// In AllowZero mode there is exactly one availability check. If it yields
					// nothing, the method returns 0 with Received 0.
					if (AllowZero && (ARecvBuffer != null ? ARecvBuffer.Length : 0) == 0)
					{
						break;
					}
					TotalTime = SBDateUtils.__Global.TickDiff(Start, SBDateUtils.__Global.GetTickCount());
				}
			}
			int Result;
			if (!AErrorOccured)
			{
				// If Data can hold the whole buffer, the buffer is copied in full and emptied.
				// Otherwise Data is filled and the remainder is shifted to the front. Example:
				// with 10 buffered bytes and a 4-byte Data, bytes 0–3 are copied, bytes 4–9 move
				// to 0–5, and the buffer shrinks to 6. Data itself is never resized, so callers
				// must use Received, not Data.Length.
				if ((Data != null ? Data.Length : 0) >= (ARecvBuffer != null ? ARecvBuffer.Length : 0))
				{
					SBBufferUtils.__Global.SBMove(ARecvBuffer, 0, Data, 0, (ARecvBuffer != null ? ARecvBuffer.Length : 0));
					Received = (ARecvBuffer != null ? ARecvBuffer.Length : 0);
					SBUtils.__Global.SetLength(ref ARecvBuffer, 0);
				}
				else
				{
					SBBufferUtils.__Global.SBMove(ARecvBuffer, 0, Data, 0, (Data != null ? Data.Length : 0));
					Received = (Data != null ? Data.Length : 0);
					SBBufferUtils.__Global.SBMove(ARecvBuffer, Received, ARecvBuffer, 0, ((ARecvBuffer != null ? ARecvBuffer.Length : 0) - Received));
					SBUtils.__Global.SetLength(ref ARecvBuffer, ((ARecvBuffer != null ? ARecvBuffer.Length : 0) - Received));
				}
				Result = 0;
			}
			else
			{
				Result = -1;
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Result: " + SBStrUtils.__Global.IntToStr(Result));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ErrorOccured: " + SBUtils.__Global.SBBoolToStr(AErrorOccured));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "EODOccured: " + SBUtils.__Global.SBBoolToStr(AEODOccured));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Received: " + SBStrUtils.__Global.IntToStr(Received));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ARecvBuffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSecretKey, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", ARecvBuffer, 0, (ARecvBuffer != null) ? ARecvBuffer.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Data:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSecretKey, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", Data, 0, (Data != null) ? Data.Length : 0);
			}
			return Result;
		}

		/// <summary>
		/// Chooses the receive path. Data.Length is the maximum number of bytes requested, so the
		/// caller sizes Data in advance.
		/// </summary>
		protected internal int ReceiveEnc(bool Control, ref byte[] Data, bool AllowZero, ref int Received)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Control: " + SBUtils.__Global.SBBoolToStr(Control));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "State: " + SBStrUtils.__Global.IntToStr((int)FState));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "EncryptDataChannel: " + SBUtils.__Global.SBBoolToStr(FEncryptDataChannel));
			}

			bool Dummy;
			int Result;
			// The plain socket path is used for the control channel while FState is 0, and for the
			// data channel whenever FEncryptDataChannel is off. Every other case goes through the
			// decrypted buffers.
			if ((Control && FState == 0) || (!Control && (!FEncryptDataChannel)))
			{
				Result = ReceiveViaProxy(Control, ref Data, (Data != null) ? Data.Length : 0, AllowZero, ref Received);
			}
			else
			{
				// The control channel has no end-of-data flag, so a throwaway local is passed in
				// its place. The data channel passes FEODOccuredD.
				Dummy = false;
				if (Control)
				{
					Result = ReceiveEncBuffer(FClient, ref FRecvBufferC, ref FErrorOccuredC, ref Dummy, ref Data, AllowZero, ref Received);
				}
				else
				{
					Result = ReceiveEncBuffer(FDataClient, ref FRecvBufferD, ref FErrorOccuredD, ref FEODOccuredD, ref Data, AllowZero, ref Received);
				}

			}

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Control)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Result: " + SBStrUtils.__Global.IntToStr(Result));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Received: " + SBStrUtils.__Global.IntToStr(Received));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Data:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSecretKey, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", Data, 0, (Data != null) ? Data.Length : 0);
				}
			}
			return Result;
		}

		/// <summary>
		/// Creates the local directory Path together with any missing parents. It strips one
		/// trailing slash and stops when the last path element is empty, as for a root. Parents are
		/// created first through CreateCompletePath on the parent path, then this level is made.
		/// FCreatedPaths caches only directories made here, and only when IgnoreKnownPaths is
		/// false. Directories that already existed are checked again with DirectoryExists on each
		/// call.
		/// </summary>
		protected internal void InternalCreateCompletePath(string Path, bool IgnoreKnownPaths)
		{
			string LocalDir;
			if (SBStrUtils.__Global.StringEndsWith(Path, new string('/', (int) 1)))
			{
				LocalDir = SBStrUtils.__Global.StringSubstring(Path, 0, ((Path != null) ? Path.Length : 0) - 1);
			}
			else
			{
				LocalDir = Path;
			}
			if (SBStrUtils.__Global.SBExtractFileName(LocalDir) == "")
			{
				return;
			}
			if (!IgnoreKnownPaths && FCreatedPaths != null && FCreatedPaths.IndexOf(LocalDir) >= 0)
			{
				return;
			}
			if (!DirectoryExists(LocalDir))
			{
				CreateCompletePath(SBStrUtils.__Global.SBExtractFilePath(LocalDir));
				MakeDirectory(LocalDir);
				if (!IgnoreKnownPaths && FCreatedPaths != null)
				{
					FCreatedPaths.Add(LocalDir);
				}
			}
		}

		/// <summary>
		/// Deletes a remote file after a transfer, reporting before and after through the
		/// file-operation handlers. A handler can set Skip or Cancel. Cancel goes back to the
		/// caller, and Skip bypasses the deletion. Failures are recorded in the ref parameters
		/// unless they must propagate.
		/// </summary>
		protected internal void PostTransferDeleteRemoteFile(string FileName, ref bool ErrorHappened, ref bool LastOpFailed, ref int LastErrCode, ref string LastErrMsg, ref bool Skip, ref bool Cancel)
		{
			DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, FileName, "", ref Skip, ref Cancel);
			if (Cancel)
			{
				return;
			}
			if (!Skip)
			{
				LastOpFailed = false;
				try
				{
					RemoveFile(FileName);
				}
				catch (System.Exception E)
				{
					// The exception is rethrown if the default handler says so, or if the error
					// handling mode is stop-on-failure. Otherwise it is stored. LastErrCode
					// changes only for ESecureBlackboxError, so for other exceptions it keeps its
					// earlier value.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehStopOnFailure)
					{
						throw;
					}
					LastOpFailed = true;
					ErrorHappened = true;
					LastErrMsg = E.Message;
					if (E is SBBaseClasses.ESecureBlackboxError)
					{
						LastErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
					}
				}
				// Cancel is cleared so that only the result handler decides whether the caller
				// should stop after this deletion.
				Cancel = false;
				if (LastOpFailed)
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, FileName, "", LastErrCode, LastErrMsg, ref Cancel);
				}
				else
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, FileName, "", 0, "", ref Cancel);
				}
				if (Cancel)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Always throws. When no TLS error was recorded, it uses the fixed fallback code.
		/// Certificate validation codes get a dedicated message that carries the code, and every
		/// other code uses DefMsg.
		/// </summary>
		protected internal void RaiseTLSDrivenError(string DefMsg)
		{
			int Code;
			if (FLastTLSError == 0)
			{
				Code = 75782;
			}
			else
			{
				Code = FLastTLSError;
			}
			if (SBSSLCommon.__Global.IsCertificateValidationError(Code))
			{
				throw new EElFTPSError(Code, "TLS certificate validation failed: error %d; the connection will be terminated", Code);
			}
			throw new EElFTPSError(Code, DefMsg);
		}

		/// <summary>
		/// Returns the three-digit code of the next complete control reply and stores the raw reply
		/// text in FLastGotString. With Wait false it makes at most one read attempt and returns 0
		/// if no reply is complete. With Wait true and HowLong &gt; 0 it stops after HowLong ticks.
		/// With HowLong ≤ 0 it loops until a reply arrives.
		/// </summary>
		protected internal short GetReply(bool Wait, int HowLong)
		{
			string LastRead = null;
			string Code;
			bool ForceReadOne = false;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Wait: " + SBUtils.__Global.SBBoolToStr(Wait));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Recursive calling ReadReply and ReadFromCtl");
			}
			// InitWait is true whenever Wait is false. When Wait is true, it equals HowLong > 0.
			bool InitWait = (Wait) ? HowLong > 0 : true;
			uint Start = SBDateUtils.__Global.GetTickCount();
			while (!ReadReply(ref LastRead))
			{
				// ReadReply is checked once before any read, so a reply already buffered is
				// returned even in non-waiting mode.
				if (!Wait && ForceReadOne)
				{
					return (short) 0;
				}
				ReadFromCtl(InitWait);
				ForceReadOne = true;
				if (Wait && HowLong > 0 && (int)SBDateUtils.__Global.TickDiff(Start, SBDateUtils.__Global.GetTickCount()) > HowLong)
				{
					break;
				}
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Result of ReadReply: " + LastRead);
			}
			FLastGotString = LastRead;
			// A reply shorter than four characters is rejected. This also covers a wait that timed
			// out with no reply.
			if ((LastRead != null ? LastRead.Length : 0) < 4)
			{
				SBUtils.__Global.ReleaseString(ref LastRead);
				throw new EElFTPSError("Invalid server reply");
			}
			// Example: "220 Ready" gives "220" and returns 220. "ab1 x" fails to parse, falls back
			// to -1, and throws.
			Code = SBStrUtils.__Global.StringSubstring(LastRead, 0, 3);
			short Result = (short) SBStrUtils.__Global.StrToIntDef(Code, -1);
			SBUtils.__Global.ReleaseString(ref LastRead);
			SBUtils.__Global.ReleaseString(ref Code);
			if (Result <= 0)
			{
				throw new EElFTPSError("Invalid server reply");
			}
			return Result;
		}

		/// <summary>
		/// Sets up a data connection before a transfer. Transfer type 0 sends TYPE A, and any other
		/// value sends TYPE I. Then comes passive (PASV, or EPSV over IPv6) or active (PORT, or
		/// EPRT) negotiation. The TYPE command is sent before the connection commands.
		/// </summary>
		protected internal void PrepareTransfer(short ATransferType)
		{
			// Despite its name, Code is a PassiveContext. It carries the parsed host and port in
			// passive mode, and the PORT/EPRT argument in Code.Host in active mode.
			PassiveContext Code = default(PassiveContext);
			Code.Client = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "TransferType: " + SBStrUtils.__Global.IntToStr((int)ATransferType));
			}
			short switchv = ATransferType;
			if (switchv == 0)
			{
				try
				{
					SendCmd("TYPE A", __Global.OKAccCodes);
				}
				catch (EElFTPSUnacceptedReplyError E)
				{
					// A 202 reply to TYPE A raises an unaccepted-reply error, and only that code
					// is accepted here. Every other reply still throws.
					if (E.ErrorCode != 202)
					{
						throw;
					}
				}
			}
			else
			{
				SendCmd("TYPE I", __Global.OKAccCodes);
			}

			if (PassiveMode)
			{
				if (UsingIPv6)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"EPSV\"");
					}
					SendCmd("EPSV", __Global.EPasvAccCodes);
					ParseExtendedPassiveReply(ref Code);
				}
				else
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"PASV\"");
					}
					SendCmd("PASV", __Global.PasvAccCodes);
					ParsePasvReply(ref Code);
				}
				FPasvHost = Code.Host;
				FPasvPort = Code.Port3;
				// With FAdjustPasvAddress set, the host from the server's reply is replaced by the
				// control socket's address. The data connection then targets the same host as the
				// control connection.
				if (FAdjustPasvAddress)
				{
					Code.Host = FSocket.Address;
					if (FPasvHost != Code.Host)
					{
						FPasvHost = Code.Host;
					}
				}
			}
			else
			{
				// The local data socket is bound before the argument is built, since the argument
				// is derived from that binding.
				BindData();
				BuildPortCommandArgument(ref Code);
				if (UsingIPv6)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"EPRT " + Code.Host + "\"");
					}
					SendCmd("EPRT " + Code.Host, __Global.OKAccCodes);
				}
				else
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"PORT " + Code.Host + "\"");
					}
					SendCmd("PORT " + Code.Host, __Global.OKAccCodes);
				}
			}
			FZTextBufferLen = 0;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "ModeZ: " + SBUtils.__Global.SBBoolToStr(FModeZ));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "ModeZSupported: " + SBUtils.__Global.SBBoolToStr(FModeZSupported));
			}
			// Compression contexts are set up only when mode Z is both requested and supported.
			if (FModeZ && FModeZSupported)
			{
				SBZlib.__Global.InitializeCompression(ref FZSendContext, FZCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FZReceiveContext);
				FZSendContextInitialized = true;
				FZReceiveContextInitialized = true;
			}
			FTotalDataBytesSent = 0;
			FTotalDataBytesReceived = 0;
		}
	}

	#pragma warning restore 219, 168, 162
}
