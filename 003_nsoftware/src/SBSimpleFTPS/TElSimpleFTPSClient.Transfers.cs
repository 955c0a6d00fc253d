/*
 * Implements the transfer side of an FTPS client: downloading a remote file, uploading from a
 * stream, and small control-channel commands such as REIN, RMD and rename. Receive and Send follow
 * the same sequence. They prepare the data connection, send the transfer command, move data in
 * chunks while polling the control channel for an early reply and sending keep-alives, then close
 * the data connection and wait for the final reply. Receive writes into FRecvStream, which the
 * stream overload sets for one call and clears afterwards. The Download/Upload convenience methods
 * delegate to Receive, Send, internal file/stream helpers or recursive multi-file helpers.
 */
#region Using directives





using SBASN1Tree;

using SBBaseClasses;



using SBDateUtils;
using SBDumper;
using SBECCommon;
using SBEncoding;



using SBRandom;
using SBSSLClient;

using SBSocket;
using SBSocketClient;

using SBStrUtils;
using SBStreams;
using SBThreading;
using SBTypes;
using SBUtils;
using SBX509;
using System;
using System.IO;

#endregion

namespace SBSimpleFTPS
{
#region TElSimpleFTPSClient
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		/// <summary>
		/// Downloads Filename either over a single data connection or, when more than one
		/// concurrent connection is configured and not forced off, through a transfer manager. Data
		/// goes to FRecvStream if set and is always raised through DoTextDataLine or DoBinaryData.
		/// EndPos is turned into a byte count relative to StartPos, or -1 when the length is
		/// unknown.
		/// </summary>
		public void Receive(string Filename, long StartPos, long EndPos)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Receive", "Filename: "+Filename);
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Receive", "StartPos: "+SBStrUtils.__Global.IntToStr(StartPos));
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Receive", "EndPos: "+SBStrUtils.__Global.IntToStr(EndPos));
			}
			string gotString = null;
			byte[] data = null;
			byte[] buffer = null;
			bool useWaitCtl;
			bool result = false;
			bool lineEnded;
			bool doCancel;
			bool sslClosedGracefully;
			long fileSize, sizeLeft;
			long resumePos;
			long chunkSize;
			int replyCode;
			int noopCode;
			uint tickCnt1, tickCnt2;
			uint pollTickCnt, curTickCnt;
			try
			{
				// Option bit 8 changes the ASCII loop: per-line DoTextDataLine events are
				// suppressed, and reading continues past unterminated chunks until an empty one
				// arrives.
				useWaitCtl = ((8 & FOptions) == 8);
				SBUtils.__Global.SetLength(ref FRecvBufferD, 0);
				if ((FConcurrentConnections <= 1) || FForceSingleConnection)
				{
					#region Perform RETR
					// TransferType 0 selects ASCII; a 202 reply to TYPE A is tolerated, and any
					// other type sends TYPE I.
					switch (TransferType)
					{
						case (0):
							try
							{
								SendCmd("TYPE A", (short[])__Global.OKAccCodes);
							} catch (EElFTPSUnacceptedReplyError e)
							{
								if (e.ErrorCode != 202)
									throw ;
							}
							break;
						default:
							SendCmd("TYPE I", (short[])__Global.OKAccCodes);
							break;
					}
					fileSize = 0;
					resumePos = 0;
					if (StartPos > 0)
						resumePos = StartPos; else resumePos = 0;
					// When no usable end is given, the remote size is asked for. Example: StartPos
					// 1000, EndPos 0, reply "213 5000" gives fileSize 5000 and EndPos 4000 bytes
					// to read. A missing or zero size leaves EndPos at -1, meaning read until the
					// data channel ends.
					if ((EndPos < 1) || (EndPos < resumePos))
					{
						if (FExtSIZESupported && FUseSIZECmd)
						{
							replyCode = SendCmd("SIZE "+QuoteParams(Filename), (short[])__Global.SizeAccCodes);
							if (replyCode == 213)
							{
								// Strips the four-character "213 " prefix and the trailing two
								// characters of the reply; an unparsable number becomes 0 and is
								// then treated as an unknown size.
								gotString = SBStrUtils.__Global.StringSubstring(FLastGotString, (int)(4), (SBStrUtils.__Global.StringGetLength(FLastGotString) - 4 - 2));
								fileSize = SBStrUtils.__Global.StrToInt64Def(gotString, 0);
							}
						}
						if (fileSize == 0)
							EndPos = (long)(-1); else
							EndPos = fileSize - resumePos;
					} 
					else
						EndPos = EndPos - resumePos;
					SBUtils.__Global.SetLength(ref buffer, 0);
					// The data connection is prepared before REST and RETR go out; in active mode
					// ListenData is only called after RETR.
					PrepareTransfer(TransferType);
					if (StartPos > 0)
						SendCmd("REST "+SBStrUtils.__Global.IntToStr(StartPos), (short[])__Global.RestAccCodes);
					// From here resumePos counts bytes received for progress rather than the start
					// offset.
					resumePos = 0;
					sizeLeft = EndPos;
					#endregion
					IntSendCmd("RETR "+QuoteParams(Filename), (short[])__Global.RetrAccCodes, true, false);
					if (!PassiveMode)
						ListenData();
					// Zero means no reply to RETR has been seen yet on the control channel; the
					// polling, keep-alive and final-reply steps all test this.
					replyCode = 0;
					tickCnt2 = SBDateUtils.__Global.GetTickCount();
					try
					{
						pollTickCnt = 0;
						while(true)
						{
							result = false;
							if (TransferType == 0)
							{
								#region Code ASCII
								// The line's bytes are written first, then the local newline
								// sequence if the line ended, so server line endings are replaced
								// by FLocalNewLineConvention.
								lineEnded = GetDataText(ref gotString, ref data, !useWaitCtl);
								if (FRecvStream != null)
								{
									if (SBUtils.__Global.GetLength(data) > 0)
										FRecvStream.Write(data, 0, SBUtils.__Global.GetLength(data));
									if (lineEnded)
										FRecvStream.Write(FLocalNewLineConvention, 0, SBUtils.__Global.GetLength(FLocalNewLineConvention));
								}
								if ((!useWaitCtl) && (lineEnded || (SBUtils.__Global.GetLength(data) > 0)))
									DoTextDataLine(gotString, data);
								resumePos = resumePos + (SBUtils.__Global.GetLength(data));
								// Every iteration adds the local newline length as well; for
								// example a 10-byte line with a 2-byte newline advances the
								// counter by 12.
								resumePos = resumePos + (SBUtils.__Global.GetLength(FLocalNewLineConvention));
								result = SBUtils.__Global.GetLength(data) > 0;
								doCancel = false;
								DoProgress(EndPos, resumePos, ref doCancel);
								if (doCancel)
									throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");
								// The loop ends on a chunk with no line ending, unless option bit
								// 8 is set, in which case it ends only when such a chunk is also
								// empty.
								if ((!lineEnded) && ((!useWaitCtl) || (SBUtils.__Global.GetLength(data) == 0)))
									break;
								#endregion
							}
							else
							{
								#region Code Default
								// Reads at most FFTPBufferSize per call, or only what remains.
								// Example: buffer 8192 and sizeLeft 3000 requests 3000 bytes;
								// unknown size (-1) always requests the full buffer.
								if ((sizeLeft < 0) || (sizeLeft > FFTPBufferSize))
								{
									chunkSize = FFTPBufferSize;
								} 
								else
								{
									chunkSize = sizeLeft;
								}
								// A false result from ReceiveDataChannel ends the loop as end of
								// data.
								if (ReceiveDataChannel((int)(chunkSize), ref buffer))
								{
									if (FRecvStream != null)
									{
										FRecvStream.Write(buffer, 0, SBUtils.__Global.GetLength(buffer));
									}

									DoBinaryData(buffer);
									result = SBUtils.__Global.GetLength(buffer) > 0;

									doCancel = false;
									// With unknown size, fileSize is zero on this path (EndPos
									// becomes -1 only when fileSize is 0), so progress reports a
									// zero total with a growing count.
									if (sizeLeft == -1)
									{
										resumePos = resumePos + (SBUtils.__Global.GetLength(buffer));
										DoProgress(fileSize, resumePos, ref doCancel);
									} 
									else
									{
										DoProgress(EndPos, EndPos - sizeLeft, ref doCancel);
									}

									if (doCancel)
										throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");

									if (sizeLeft > 0)
										sizeLeft = sizeLeft - (SBUtils.__Global.GetLength(buffer));
								} 
								else 
									break;
								#endregion
							}
							curTickCnt = SBDateUtils.__Global.GetTickCount();
							// The control channel is polled only while no reply is known, and only
							// when the poll interval has passed or data arrived this round. A zero
							// result counts as no reply yet.
							if ((replyCode == 0) && (((int)(SBDateUtils.__Global.TickDiff(pollTickCnt, curTickCnt)) > FCtlPollInterval) || result))
							{
								try
								{
									replyCode = GetReply(false, 0);
								} finally
								{
									// The poll time is reset even if GetReply throws.
									pollTickCnt = curTickCnt;
								}
							}
							// A reply that arrives during the transfer and is not in TransAccCodes
							// aborts the download.
							if ((replyCode != 0) && (!CheckReply((short)(replyCode), (short[])__Global.TransAccCodes)))
							{
								throw new EElFTPSUnacceptedReplyError(115713, replyCode, "Unaccepted server reply code %d to command %s", replyCode, "RETR");
							}
							// Keep-alives are sent only while no reply has arrived and data is
							// still expected. With option bit 32 and an enabled FClient, an empty
							// data packet is sent. Otherwise NOOP is sent.
							if ((FTransferKeepAliveInterval > 0) && (replyCode == 0) && (sizeLeft != 0))
							{
								tickCnt1 = SBDateUtils.__Global.GetTickCount();
								if (SBDateUtils.__Global.TickDiff(tickCnt2, tickCnt1) > (uint)FTransferKeepAliveInterval)
								{
									if ((((32 & Options) == 32) && (FClient != null)) && FClient.Enabled)
									{
										FClient.SendEmptyDataPacket();
									} else
									{
										noopCode = IntSendCmd("NOOP", (short[])__Global.AnyAccCodes, new short[0], false, false, true);
										// A non-200 answer to NOOP is taken as the transfer's own
										// reply. The next reply is then read and checked as the
										// NOOP answer.
										if (noopCode != 200)
										{
											replyCode = noopCode;
											noopCode = GetReply(true, 0);
											CheckReply((short)(noopCode), (short[])__Global.OKAccCodes);
										}
									}
									tickCnt2 = tickCnt1;
								}
							}
						}

						doCancel = false;
						// Reports completion as EndPos of EndPos; with unknown size both values
						// are -1.
						DoProgress(EndPos, EndPos, ref doCancel);
					} 
					finally
					{
						FinalizeZLib();
						// The graceful-close flag is read before CloseDataConnection runs.
						sslClosedGracefully = FSSLClosedGracefullyD;
						try
						{
							CloseDataConnection();
						} catch (Exception exception)
						{
							// A close failure is rethrown only when the default handler asks for
							// it, so the final reply can still be read.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID))
								throw;
						}
						// Blocks for the final reply only when none was picked up during the loop.
						if (replyCode == 0)
						{
							try
							{
								replyCode = GetReply(true, 0);
							} catch (EElFTPSError exception)
							{
								// An error with code 0 after the data channel closed gracefully is
								// reported as a control-channel failure after a completed
								// transfer, not as a transfer failure.
								if ((exception.ErrorCode == 0) && sslClosedGracefully)
								{
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
										SBDumper.__Global.Dumper().WriteException(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Receive", exception);
									throw new EElFTPSError(114689, "Server stopped responding on control channel (transfer succeeded)");
								}
								throw ;
							} catch (Exception exception)
							{
								throw ;
							}
						}
					}
					// The reply is checked here only when the size was unknown or bytes are still
					// missing; when exactly the expected count arrived, this check is skipped.
					if (((EndPos == (long)(-1)) || (sizeLeft > 0)) && (!CheckReply((short)(replyCode), (short[])__Global.TransAccCodes)))
					{
						throw new EElFTPSUnacceptedReplyError(115713, replyCode, "Unaccepted server reply code %d to command %s", replyCode, "RETR");
					}
				}
				else
				{
					string curDir = null;
					curDir = GetCurrentDir();
					// The manager receives the current remote directory and the same stream and
					// range. It is freed and set to null in the finally block, so FTransferManager
					// is null outside a running transfer.
					FTransferManager = new SBSimpleFTPS.TElFTPSTransferManager(this, Filename, curDir, FRecvStream, StartPos, EndPos);
					try
					{
						FTransferManager.Execute();
					} finally
					{
						object _localValue = FTransferManager;
						SBUtils.__Global.FreeAndNil(ref _localValue);
						FTransferManager = (TElFTPSTransferManager)_localValue;
					}
				}
			} finally
			{
				// The work buffers and the last text line are released on every exit path,
				// including exceptions.
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref buffer);
				SBUtils.__Global.ReleaseString(ref gotString);
			}
		}

		public void Receive(string Filename, Stream Stream, long StartPos, long EndPos)
		{
			// The stream is shared with the three-argument Receive through FRecvStream and cleared
			// even on failure. The next call without a stream then delivers data only through the
			// events.
			FRecvStream = Stream;
			try
			{
				Receive(Filename, StartPos, EndPos);
			} finally
			{
				FRecvStream = null;
			}
		}

		public void Reinitialize()
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Reinitialize", "Calling SendCmd \"REIN\"");
			int replyCode;

			// A 120 reply means the server will be ready later, so a second reply must follow and
			// must be 220; other accepted codes finish at once.
			if (SendCmd("REIN", (short[])__Global.ReinAccCodes) == 120)
			{
				replyCode = GetReply(true, 0);
				if (replyCode != 220)
				{
					throw new EElFTPSUnacceptedReplyError(115713, replyCode, "Unaccepted server reply code %d to command %s", replyCode, "REIN");
				}
			}
		}

		public void RemoveDir(string Path)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "RemoveDir", "Calling SendCmd \"RMD "+QuoteParams(Path)+"\"");
			SendCmd("RMD "+QuoteParams(Path), (short[])__Global.RMDAccCodes);
		}

		public void Rename(string SourceFile, string DestFile)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Rename", "Calling SendCmd \"RNFR "+QuoteParams(SourceFile)+"\"");
			// RNTO is sent only after SendCmd has returned for RNFR, so a rejected source name
			// stops the rename before RNTO.
			SendCmd("RNFR "+QuoteParams(SourceFile), (short[])__Global.RNFRAccCodes);
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Rename", "Calling SendCmd \"RNTO "+QuoteParams(DestFile)+"\"");
			SendCmd("RNTO "+QuoteParams(DestFile), (short[])__Global.RNTOAccCodes);
		}

		public void RenegotiateCiphers()
		{
			FClient.RenegotiateCiphers();
		}

		/// <summary>
		/// Both overloads call IntSendCmd with the same fixed flags; this one passes an empty list
		/// of intermediate codes.
		/// </summary>
		public short SendCmd(string Command, short[] AcceptCodes)
		{
				short result = IntSendCmd(Command, AcceptCodes, new short[0], false, false, true);
				return result;
		}

		public short SendCmd(string Command, short[] AcceptCodes, short[] IntermediateAcceptCodes)
		{
				short result = IntSendCmd(Command, AcceptCodes, IntermediateAcceptCodes, false, false, true);
				return result;
		}

		/// <summary>
		/// Uploads from Stream beginning at StartPos through inclusive EndPos, using STOU for an
		/// empty name, APPE when Append is set and STOR otherwise. RestartFrom is sent as REST and
		/// is independent of the stream position.
		/// </summary>
		public void Send(Stream Stream, string FileName, long StartPos, long EndPos, bool Append, long RestartFrom = 0)
		{
			string cmdString = null;
			long dataLeft, fileSize;
			long sizeLeft;
			long chunkSize;
			long bytesRead;
			bool doCancel;
			int replyCode;
			int act;
			UInt32 tickCnt1, tickCnt2;
			byte[] pbuf = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
				__Global.TickCounter();
			try
			{

				if (SBStrUtils.__Global.StringIsEmpty(FileName))
					cmdString = "STOU"; else
				if (Append)
					cmdString = "APPE "+QuoteParams(FileName); else cmdString = "STOR "+QuoteParams(FileName);
				if (StartPos < 1)
					StartPos = 0;
				try
				{
					// A stream that cannot seek or report its size sets fileSize to -1, unless the
					// default handler rethrows.
					Stream.Position = StartPos;
					fileSize = SBStreams.__Global.StreamSize(Stream);
				} catch (Exception exception)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID))
						throw ;
					fileSize = (long)(-1);
				}
				// With a known size, an out-of-range or zero EndPos becomes the last byte.
				// Example: a 1000-byte stream, StartPos 0, EndPos 0 gives EndPos 999. With unknown
				// size, an EndPos below StartPos becomes -1.
				if ((fileSize >= 0) && ((EndPos < StartPos) 
					|| (EndPos > fileSize) || (EndPos == 0)))
					EndPos = fileSize - 1; else
					if (((fileSize == (long)(-1)) && (EndPos >= 0)) && (EndPos < StartPos))
					EndPos = (long)(-1);
				PrepareTransfer(TransferType);
				if (EndPos >= 0)
				{
					// The range is inclusive: StartPos 200 and EndPos 999 give 800 bytes.
					dataLeft = EndPos - StartPos + 1;
					sizeLeft = dataLeft;
				} 
				else
				{
					sizeLeft = (long)(-1);
					dataLeft = (long)(-1);
				}
				// Option bit 16 calls Allocate with the byte count, cast to int, only when the
				// size is known and positive.
				if (((16 & FOptions) == 16) && (sizeLeft > 0))
					Allocate((int)(sizeLeft));
				if (RestartFrom > 0)
					SendCmd("REST "+SBStrUtils.__Global.IntToStr(RestartFrom), (short[])__Global.RestAccCodes);
				IntSendCmd(cmdString, (short[])__Global.RetrAccCodes, true, true);
				if (!PassiveMode)
					ListenData();
				replyCode = 0;
				tickCnt2 = SBDateUtils.__Global.GetTickCount();
				try
				{
					bytesRead = 0;
					while(true)
					{
						// With a known size the loop stops when dataLeft reaches zero. With an
						// unknown size it reads full buffers until Read returns 0.
						if (sizeLeft >= 0)
						{
							if (dataLeft <= 0)
								break;
							if (dataLeft > FFTPWriteBufferSize)
								chunkSize = FFTPWriteBufferSize; else 
								chunkSize = dataLeft;
							SBUtils.__Global.SetLength(ref pbuf, (int)(chunkSize));
						} 
						else
						{
							SBUtils.__Global.SetLength(ref pbuf, FFTPWriteBufferSize);
							chunkSize = FFTPWriteBufferSize;
						}
						try
						{
							bytesRead = Stream.Read(pbuf, 0, (int)(chunkSize));
						} catch (Exception exception)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID))
								throw ;
							bytesRead = 0;
						}
						if (bytesRead == 0)
							break;
						if (bytesRead < chunkSize)
							SBUtils.__Global.SetLength(ref pbuf, (int)(bytesRead));
						SendDataBinary(pbuf);
						// After each chunk the control channel is polled once while no reply is
						// known; an unaccepted reply aborts with the command verb in the message.
						if (replyCode == 0)
						{
							replyCode = GetReply(false, 0);
							if ((replyCode != 0) && (!CheckReply((short)(replyCode), (short[])__Global.TransAccCodes)))
							{
								throw new EElFTPSUnacceptedReplyError(115713, replyCode, "Unaccepted server reply code %d to command %s", replyCode, ExtractCmdVerb(cmdString));
							}
						}
						doCancel = false;
						// Progress is reported before dataLeft is reduced, so it shows bytes sent
						// before this chunk. With an unknown size both arguments stay at -1 and 0.
						DoProgress(sizeLeft, sizeLeft - dataLeft, ref doCancel);
						if (doCancel)
							throw new SBBaseClasses.EElOperationCancelledError("Synchronous operation has been cancelled");
						if (sizeLeft >= 0)
							dataLeft = dataLeft - bytesRead;
						// Same keep-alive scheme as Receive. With an unknown size dataLeft stays
						// -1, so keep-alives continue until the stream ends.
						if ((FTransferKeepAliveInterval > 0) && (replyCode == 0) && (dataLeft != 0))
						{
							tickCnt1 = SBDateUtils.__Global.GetTickCount();
							if (SBDateUtils.__Global.TickDiff(tickCnt2, tickCnt1) > (uint)FTransferKeepAliveInterval)
							{
								if (((32 == (32 & Options)) && (FClient != null)) && FClient.Enabled)
								{
									FClient.SendEmptyDataPacket();
								} else
								{
									act = IntSendCmd("NOOP", (short[])__Global.AnyAccCodes, false, false);
									if (act != 200)
									{
										replyCode = act;
										act = GetReply(true, 0);
										CheckReply((short)(act), (short[])__Global.OKAccCodes);
									}
								}
								tickCnt2 = tickCnt1;
							}
						}
					}
					doCancel = false;
					DoProgress(sizeLeft, sizeLeft, ref doCancel);
				} 
				finally
				{
					FinalizeZLib();
					try
					{
						// A 200 ms pause comes before the data connection is closed, on every exit
						// path.
						SBThreading.__Global.Sleep(200);
						CloseDataConnection();
					} catch (Exception exception)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID))
							throw ;
					}
					if (replyCode == 0)
						replyCode = GetReply(true, 0);
				}
				// Unlike Receive, the final reply is always checked.
				if (!CheckReply((short)(replyCode), (short[])__Global.TransAccCodes))
				{
					throw new EElFTPSUnacceptedReplyError(115713, replyCode, "Unaccepted server reply code %d to command %s", replyCode, ExtractCmdVerb(cmdString));
				}
			} finally
			{
				SBUtils.__Global.ReleaseArray(ref pbuf);
				SBUtils.__Global.ReleaseString(ref cmdString);
			}
		}

		/// <summary>
		/// Appends the stream from position RestartFrom and also sends REST RestartFrom. Example: a
		/// 1000-byte stream and RestartFrom 400 send bytes 400 to 999 with APPE. An unreadable
		/// Length gives -1, so the stream is read to its end.
		/// </summary>
		public void Send(Stream Stream, string FileName, long RestartFrom)
		{
			long endPos;

			try
			{
				endPos = Stream.Length - 1;
			} catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
					throw ;
				endPos = (long)(-1);
			}
			Send(Stream, FileName, RestartFrom, endPos, true, RestartFrom);
		}

		/// <summary>
		/// Stores the whole stream from position 0 with STOR; an unreadable Length means reading
		/// until the stream ends.
		/// </summary>
		public void Send(Stream Stream, string FileName)
		{
			long endPos;

			try
			{
				endPos = Stream.Length - 1;
			} catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, InternalObjectID))
					throw ;
				endPos = (long)(-1);
			}
			Send(Stream, FileName, 0L, endPos, false, 0L);
		}

		/// <summary>
		/// A convenience method that downloads the remote file RemoteFileName
		/// into the local file LocalFileName, overwriting it.
		/// </summary>
		/// <param name="RemoteFileName"></param>
		/// <param name="LocalFileName"></param>
		public void DownloadFile(string RemoteFileName, string LocalFileName)
		{
			DownloadFile(RemoteFileName, LocalFileName, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
		}

		/// <summary>
		/// A convenience method that downloads the remote file RemoteFileName
		/// into the local file LocalFileName using the given transfer mode.
		/// </summary>
		/// <param name="RemoteFileName"></param>
		/// <param name="LocalFileName"></param>
		/// <param name="Mode"></param>
		public void DownloadFile(string RemoteFileName, string LocalFileName, SBTypes.TSBFileTransferMode Mode)
		{
			DownloadFile(RemoteFileName, LocalFileName, Mode, -1);
		}

		/// <summary>
		/// Both shorter overloads end here, passing -1 as RestartFrom when none is given.
		/// </summary>
		public void DownloadFile(string RemoteFileName, string LocalFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalDownloadFile(RemoteFileName, LocalFileName, Mode, RestartFrom, false);
		}

		/// <summary>
		/// A convenience method that uploads the file named LocalFileName.
		/// </summary>
		/// <param name="LocalFileName"></param>
		/// <param name="RemoteFileName"></param>
		public void UploadFile(string LocalFileName, string RemoteFileName)
		{
			UploadFile(LocalFileName, RemoteFileName, SBTypes.TSBFileTransferMode.ftmOverwrite, -1);
		}

		/// <summary>
		/// A convenience method that uploads the file named LocalFileName.
		/// </summary>
		/// <param name="LocalFileName"></param>
		/// <param name="RemoteFileName"></param>
		/// <param name="Mode"></param>
		public void UploadFile(string LocalFileName, string RemoteFileName, SBTypes.TSBFileTransferMode Mode)
		{
			UploadFile(LocalFileName, RemoteFileName, Mode, -1);
		}

		public void UploadFile(string LocalFileName, string RemoteFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalUploadFile(LocalFileName, RemoteFileName, Mode, RestartFrom, false);
		}

		/// <summary>
		/// A convenience method that downloads a remote file into a
		/// local stream. 
		/// </summary>
		/// <param name="RemoteFileName"></param>
		/// <param name="LocalStream"></param>
		/// <param name="Mode"></param>
		/// <param name="RestartFrom"></param>
		public void DownloadStream(string RemoteFileName, Stream LocalStream, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
		// Downloads into LocalStream according to Mode, starting the remote read at localSize,
		// which is 0 except in resume mode.
		long localSize;
		long currFileSize;
		bool fileExists;
		bool doDownload;

			localSize = 0;
			fileExists= false;
			try
			{
				// A failed size query marks the remote file as missing instead of failing, unless
				// the default handler rethrows.
				currFileSize = GetFileSize(RemoteFileName);
				fileExists = true;
			} catch (Exception exception)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, InternalObjectID))
					throw ;
				currFileSize = (long)(-1);
			}
			doDownload = true;

			switch (Mode)
			{
				case (SBTypes.TSBFileTransferMode.ftmAppendToEnd):
					// Append mode writes at the stream end but still downloads the whole remote
					// file, since localSize stays 0.
					LocalStream.Seek(0, SeekOrigin.End);
					break;
				case (SBTypes.TSBFileTransferMode.ftmResume):
					// Resume takes the local stream size, or RestartFrom when one is given. An
					// offset beyond the stream length is an error. Example: local 3000 bytes and
					// remote 5000 resume at 3000; equal sizes skip the download.
					if (RestartFrom == -1)
						localSize = SBStreams.__Global.StreamSize(LocalStream); else
						localSize = RestartFrom;
					if (localSize > LocalStream.Length)
						throw new EElFTPSError(116739, (int)(localSize), "Resume offset (%d) is too large", (int)(localSize));
					else 
						if (RestartFrom != -1)
						LocalStream.Seek(RestartFrom, SeekOrigin.Begin);
					else LocalStream.Seek(0, SeekOrigin.End);
					if (fileExists)
						doDownload = localSize < currFileSize; 
					else doDownload = true;
					break;
			}
			// Other modes do not reposition the stream and download from offset 0.
			if (doDownload)
			{
				Receive(RemoteFileName, LocalStream, localSize, -1);
			}
		}

		/// <summary>
		/// A convenience method that uploads a local stream to a remote file.
		/// </summary>
		/// <param name="LocalStream"></param>
		/// <param name="RemoteFileName"></param>
		/// <param name="Mode"></param>
		/// <param name="RestartFrom"></param>
		public void UploadStream(Stream LocalStream, string RemoteFileName, SBTypes.TSBFileTransferMode Mode, long RestartFrom)
		{
			InternalUploadStream(LocalStream, RemoteFileName, Mode, RestartFrom, false);
		}

		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, 
			SBTypes.TSBFileTransferMode Mode, bool CaseSensitive, SBTypes.TSBCaseConversion CaseConversion, bool Recursive)
		{
			// Defaults the copy mode to fcmCopy.
			DownloadFiles(RemotePath, RemoteMask, LocalPath, Mode, SBTypes.TSBFileCopyMode.fcmCopy, CaseSensitive, CaseConversion, Recursive);
		}

		public void DownloadFiles(string RemotePath, string RemoteMask, string LocalPath, 
			SBTypes.TSBFileTransferMode Mode, SBTypes.TSBFileCopyMode CopyMode, 
			bool CaseSensitive, SBTypes.TSBCaseConversion CaseConversion, bool Recursive)
		{
			try
			{
				// Cancelling a multiple-file download ends it quietly with only a debug log entry;
				// other exceptions propagate unchanged.
				RecursiveDownloadFiles(RemotePath, RemoteMask, LocalPath, Mode, CopyMode, CaseSensitive, CaseConversion, Recursive);
			} catch (EElFTPInternalMultipleFileOperationCancellationException e)
			{
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteException(((SBDumper.TSBDumperDetailLevel)SBDumper.TSBDumperDetailLevel.ddlDebug), InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "DownloadFiles", e);
			} catch (Exception)
			{
				throw ;
			}
		}

		public void UploadFiles(string LocalPath, string LocalMask, string RemotePath,
			SBTypes.TSBFileTransferMode Mode, bool CaseSensitive, SBTypes.TSBCaseConversion CaseConversion, bool Recursive)
		{
			// Defaults the copy mode to fcmCopy, as DownloadFiles does.
			UploadFiles(LocalPath, LocalMask, RemotePath, Mode, SBTypes.TSBFileCopyMode.fcmCopy, CaseSensitive, CaseConversion, Recursive);
		}

	}
#endregion
}
