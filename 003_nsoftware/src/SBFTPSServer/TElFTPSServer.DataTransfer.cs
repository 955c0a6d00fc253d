/*
 * Runs the data-channel side of an FTP(S) server session: opening the data connection through a
 * host event, optionally wrapping it in an SSL session, and moving file or listing bytes between
 * the transfer spool and the data-channel spools. PerformTransfer is the step driver. It calls
 * CheckDataConnection until the channel reports connected. Then, for downloads, it calls
 * TransferDataNeeded and flushes with SendData; for uploads, it calls ReceiveData and hands the
 * bytes to the host through TransferDataAvailable. All methods share byte-array spools whose valid
 * lengths are kept in separate fields, plus the FDataChannelStatus state and a set of transfer
 * flags. PrepareTransfer resets that state before a transfer. TransferCompleted or AbortTransfer,
 * followed by DataConnectionClosed, end it with a reply on the control channel.
 */
using System;

namespace SBFTPSServer {
	/// The object that provides server-side FTP(S) functionality.
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase {
		/// Calls the OnDataConnectionNeeded event if is assigned.
		protected internal void DoDataConnectionNeeded(ref bool Success) {
			// Captured before the handler runs so the replies below depend on the transition: a
			// first connection gets 125 or 150, while a later call that is already pending or
			// connected sends no preliminary reply.
			TSBFTPSInternalConnectionStatus oldStatus;
			TSBFTPSConnectionStatus status = default(TSBFTPSConnectionStatus);
			// Success is set true further down only when the handler reports a pending or
			// connected channel.
			Success = false;
			if (FOnDataConnectionNeeded!=null) {
				oldStatus = FDataChannelStatus;
				FOnDataConnectionNeeded(this, ref status);
				// Any status other than disconnected or pending is treated as connected.
				if (status==TSBFTPSConnectionStatus.fcsDisconnected) {
					FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
				} else if (status==TSBFTPSConnectionStatus.fcsPending) {
					FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisPending;
				} else {
					FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisConnected;
				}
				if (FDataChannelStatus!=TSBFTPSInternalConnectionStatus.fcisNotConnected) {
					Success = true;
					if (FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisConnected) {
						// The 125 reply goes out only when the channel goes from not connected
						// straight to connected; a pending channel already received 150 on its
						// earlier call.
						if (oldStatus==TSBFTPSInternalConnectionStatus.fcisNotConnected) {
							SendCommandReply(FLastCommand, "", 125);
							FReplySent = false;
						}
						// TransferCompleted picks its final reply from this value, so it must hold
						// the command that opened the data connection.
						FLastTransferCommand = FLastCommand;
						// The SSL server is built fresh from the template for every transfer. Its
						// status becomes fcisEstablishingSSL, so PerformTransfer keeps returning
						// early until something sets it back to fcisConnected.
						if (FEncryptDataChannel) {
							FDataSSLServer = new SBSSLServer.TElSSLServer(null);
							FDataSSLServer.AssignFromTemplate(FTplServer);
							FDataSSLServer.OnReceive += new SBUtils.TSBReceiveEvent(HandleSSLServerReceive);
							FDataSSLServer.OnSend += new SBUtils.TSBSendEvent(HandleSSLServerSend);
							FDataSSLServer.OnData += new SBUtils.TSBDataEvent(HandleSSLServerData);
							FDataSSLServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleSSLServerOpenConnection);
							FDataSSLServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleSSLServerCloseConnection);
							// Unlike the command session, certificate validation here goes to a
							// data-channel-specific handler; the other handlers are the same
							// methods the command session uses.
							FDataSSLServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HandleDataSSLServerCertificateValidate);
							// Remote signing handlers are attached only when a certificate index
							// is set (zero or more) and OnRemoteSign is assigned.
							if (RemoteSigningParams.CertificateIndex>=0 && FOnRemoteSign!=null) {
								FDataSSLServer.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(HandleSSLServerRemoteSign);
								FDataSSLServer.OnRemoteDecrypt += new SBSSLCommon.TSBSSLRemoteDecryptEvent(HandleSSLServerRemoteDecrypt);
							}
							// Runs before Open, so the host receives the configured but not yet
							// opened SSL server.
							if (FOnEstablishSecureConnection!=null) {
								FOnEstablishSecureConnection(this, FDataSSLServer);
							}
							FDataSSLServer.Open();
							// Both SSL spools start empty so no bytes from an earlier session
							// reach the new handshake.
							FDataInSSLSpoolLen = 0;
							FDataOutSSLSpoolLen = 0;
							FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisEstablishingSSL;
							FDataChannelEncrypted = true;
						}
					} else if (oldStatus==TSBFTPSInternalConnectionStatus.fcisNotConnected) {
						SendCommandReply(FLastCommand, "", 150);
						FReplySent = false;
					}
				} else {
					// When the handler reports disconnected, a channel that had been connected
					// gets 226 and any other gets 425; Success stays false either way.
					if (oldStatus==TSBFTPSInternalConnectionStatus.fcisConnected) {
						SendCommandReply(FLastCommand, "", 226);
					} else {
						SendCommandReply(FLastCommand, "", 425);
					}
				}
			} else {
				// With no handler assigned, the status is left unchanged and 451 is sent.
				SendCommandReply(FLastCommand, "", 451);
			}
		}
		/// Checks data connection.
		protected internal void CheckDataConnection() {
			bool success = false;
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "CheckDataConnection", "DataChannelStatus: "+SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
			}
			// A pending channel asks the handler again; only the resulting status matters here, so
			// the success value is ignored.
			if (FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisPending) {
				DoDataConnectionNeeded(ref success);
			}
			// This is a separate check rather than an else, so a channel that has just switched to
			// fcisEstablishingSSL in the call above is pumped in the same pass.
			if (FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisEstablishingSSL) {
				ReceiveData();
				// The loop ends only when DataAvailable leaves FDataInSSLSpoolLen at zero.
				while (FDataInSSLSpoolLen>0) {
					FDataSSLServer.DataAvailable();
				}
				// Flushes whatever handshake output the SSL server produced during this pass.
				SendData();
			}
		}
		/// Moves pending data from the transfer spool to the data channel output spool (download) or from the data channel input spool to the transfer spool (upload).
		protected internal void ProcessTransferData(bool Last) {
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "Last: "+SBUtils.__Global.SBBoolToStr(Last));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "DownloadInProgress: "+SBUtils.__Global.SBBoolToStr(FDownloadInProgress));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "UploadInProgress: "+SBUtils.__Global.SBBoolToStr(FUploadInProgress));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "TransferSpool:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", FTransferSpool, 0, FTransferSpoolLen);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", "FDataInSpool:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessTransferData", FDataInSpool, 0, FDataInSpoolLen);
			}
			int index, lineStart, lineEnd, offset, newLen;
			int blockLen = 0;
			// Downloads convert FTransferSpool into the FDataBlock scratch buffer and append it to
			// FDataOutSpool. Uploads append FDataInSpool to FTransferSpool unchanged, so Last and
			// ASCII mode only affect downloads.
			if (FDownloadInProgress && FTransferSpoolLen>0) {
				// In ASCII mode, each LF-terminated line is written with its trailing CRs removed
				// and CRLF appended. Example: spool "ab\r\r\ncd\nxy" (10 bytes) yields
				// "ab\r\ncd\r\n" (8 bytes), leaves "xy" at the start of the spool with length 2,
				// and adds 8 to progress, which counts source bytes, not converted ones.
				if (FCurrentASCIIMode) {
					lineStart = 0;
					for (index = 0; index < FTransferSpoolLen; index++) {
						if (FTransferSpool[index]==10) {
							lineEnd = index - 1;
							while (lineEnd>=lineStart && FTransferSpool[lineEnd]==13) {
								lineEnd--;
							}
							offset = blockLen;
							// The line's length (lineEnd-lineStart+1) plus 2 for CRLF. For an
							// empty or CR-only line, lineEnd is lineStart-1, so only CRLF is added
							// and the copy below is skipped.
							newLen = offset+lineEnd+3-lineStart;
							// Grows to the larger of the needed size and the current size plus
							// 16384, which limits reallocations as lines are appended one by one.
							if ((FDataBlock==null?0:FDataBlock.Length)<newLen) {
								SBUtils.__Global.SetLength(ref FDataBlock, (int)SBUtils.__Global.Max((long)newLen, (long)((FDataBlock==null?0:FDataBlock.Length)+16384)));
							}
							blockLen = newLen;
							if (lineEnd>=lineStart) {
								SBBufferUtils.__Global.SBMove(FTransferSpool, lineStart, FDataBlock, offset, lineEnd-lineStart+1);
							}
							FDataBlock[newLen-2] = 13;
							FDataBlock[newLen-1] = 10;
							lineStart = index+1;
						}
					}
					// Only complete lines are consumed; an unterminated tail is shifted to the
					// front so it can join the next chunk.
					if (lineStart>0) {
						offset = FTransferSpoolLen-lineStart;
						if (offset>0) {
							SBBufferUtils.__Global.SBMove(FTransferSpool, lineStart, FTransferSpool, 0, offset);
						}
						FTransferSpoolLen = offset;
						FTransferProgress+= lineStart;
					}
					// On the final pass, or once the source has finished, the leftover partial
					// line is appended as is, without a CRLF.
					if (Last || FTransferDataFinished) {
						offset = blockLen;
						if ((FDataBlock==null?0:FDataBlock.Length)<offset+FTransferSpoolLen) {
							SBUtils.__Global.SetLength(ref FDataBlock, (int)SBUtils.__Global.Max((long)(offset+FTransferSpoolLen), (long)((FDataBlock==null?0:FDataBlock.Length)+16384)));
						}
						blockLen = offset+FTransferSpoolLen;
						SBBufferUtils.__Global.SBMove(FTransferSpool, 0, FDataBlock, offset, FTransferSpoolLen);
						FTransferProgress+= FTransferSpoolLen;
						FTransferSpoolLen = 0;
					}
				} else {
					// Binary mode copies the whole spool, and the scratch buffer is grown exactly
					// to fit.
					if ((FDataBlock==null?0:FDataBlock.Length)<FTransferSpoolLen) {
						SBUtils.__Global.SetLength(ref FDataBlock, FTransferSpoolLen);
					}
					blockLen = FTransferSpoolLen;
					SBBufferUtils.__Global.SBMove(FTransferSpool, 0, FDataBlock, 0, FTransferSpoolLen);
					FTransferProgress+= FTransferSpoolLen;
					FTransferSpoolLen = 0;
				}
				// FDataBlock is reused across calls; only its first blockLen bytes belong to this
				// pass.
				if (blockLen>0) {
					offset = FDataOutSpoolLen;
					if ((FDataOutSpool==null?0:FDataOutSpool.Length)<offset+blockLen) {
						SBUtils.__Global.SetLength(ref FDataOutSpool, (int)SBUtils.__Global.Max((long)(offset+blockLen), (long)((FDataOutSpool==null?0:FDataOutSpool.Length)+16384)));
					}
					FDataOutSpoolLen = offset+blockLen;
					SBBufferUtils.__Global.SBMove(FDataBlock, 0, FDataOutSpool, offset, blockLen);
				}
			} else if (FUploadInProgress && FDataInSpoolLen>0) {
				// The upload spool grows exactly to the needed size rather than by 16384-byte
				// steps.
				offset = FTransferSpoolLen;
				if ((FTransferSpool==null?0:FTransferSpool.Length)<offset+FDataInSpoolLen) {
					SBUtils.__Global.SetLength(ref FTransferSpool, offset+FDataInSpoolLen);
				}
				FTransferSpoolLen = offset+FDataInSpoolLen;
				SBBufferUtils.__Global.SBMove(FDataInSpool, 0, FTransferSpool, offset, FDataInSpoolLen);
				FTransferProgress+= FDataInSpoolLen;
				FDataInSpoolLen = 0;
			}
		}
		/// Passes data received over the data channel to the OnTransferDataAvailable handler.
		protected internal void TransferDataAvailable() {
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", "DataChannelStatus: "+SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
			}
			// Last is true when the channel is disconnected or its SSL session is shutting down;
			// it marks the end of the upload below.
			bool last = FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisDisconnected;
			last = !last? FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL: true;
			ProcessTransferData(last);
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", "TransferSpool: ");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferDataAvailable", FTransferSpool, 0, FTransferSpoolLen);
			}
			if (FTransferSpoolLen>0) {
				// The handler receives a copy of the valid bytes and is called without a null
				// check, so it must be assigned whenever upload data reaches the spool.
				FOnTransferDataAvailable(this, SBBufferUtils.__Global.CloneArray(FTransferSpool, 0, FTransferSpoolLen));
				FTransferSpoolLen = 0;
			}
			// At the end, the total size is fixed to the counted progress and
			// FTransferDataFinished is set, which PerformTransfer turns into FTransferFinished.
			if (last) {
				FTransferSize = FTransferProgress;
				FTransferSizeKnown = true;
				if (FTransferSpoolLen==0) {
					FTransferDataFinished = true;
				}
			}
			// The host can cancel from the progress handler. PerformTransfer then sees
			// FTransferAborted, aborts and replies 426.
			if (FOnTransferProgress!=null) {
				bool cancel = false;
				FOnTransferProgress(this, FTransferProgress, FTransferSize, ref cancel);
				if (cancel) {
					FTransferAborted = true;
					return;
				}
			}
		}
		/// Sends portion of accumulated data to client via data channel.
		protected internal void SendData() {
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendData", "DataOutSpool:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendData", FDataOutSpool, 0, FDataOutSpoolLen);
			}
			// In plain mode, a copy of the output spool goes straight to OnDataSend. In encrypted
			// mode, plaintext is first handed to the SSL server, so any ciphertext that reaches
			// FDataOutSSLSpool during that call goes out in the same pass.
			if (!FDataChannelEncrypted) {
				if (FDataOutSpoolLen>0) {
					FOnDataSend(this, SBBufferUtils.__Global.CloneArray(FDataOutSpool, 0, FDataOutSpoolLen));
					FDataOutSpoolLen = 0;
				}
			} else {
				if (FDataOutSpoolLen>0) {
					FDataSSLServer.SendData(FDataOutSpool, 0, FDataOutSpoolLen);
					FDataOutSpoolLen = 0;
				}
				if (FDataOutSSLSpoolLen>0) {
					FOnDataSend(this, SBBufferUtils.__Global.CloneArray(FDataOutSSLSpool, 0, FDataOutSSLSpoolLen));
					FDataOutSSLSpoolLen = 0;
				}
			}
		}
		/// Clears all the transfer buffers and switches the component in the idle state.
		protected internal virtual void PrepareTransfer() {
			// Only buffers and flags are reset; the channel status and any SSL session are left as
			// they are.
			FTransferSpoolLen = 0;
			FDataInSpoolLen = 0;
			FDataInSSLSpoolLen = 0;
			FDataOutSpoolLen = 0;
			FDataOutSSLSpoolLen = 0;
			FDownloadInProgress = false;
			FUploadInProgress = false;
			FListInProgress = false;
			FListCompleted = false;
			FTransferAborted = false;
			FTransferFinished = false;
			FTransferDataFinished = false;
			FTransferSizeKnown = false;
			FTransferSize = 0;
			FTransferProgress = 0;
			// ASCII mode is fixed at the start, so changing FASCIIMode mid-transfer does not alter
			// the conversion in ProcessTransferData.
			FCurrentASCIIMode = FASCIIMode;
		}
		/// Performs the actual data transfer.
		protected internal void PerformTransfer() {
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DataChannelStatus: "+SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
			}
			try {
				// Until the channel is connected, a call only advances connection setup and
				// returns before any data moves.
				if (FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisNotConnected || FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisPending || FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisEstablishingSSL) {
					CheckDataConnection();
					if (FDataChannelStatus!=TSBFTPSInternalConnectionStatus.fcisConnected) {
						return;
					}
				}
				if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferFinished: "+SBUtils.__Global.SBBoolToStr(FTransferFinished));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DownloadInProgress: "+SBUtils.__Global.SBBoolToStr(FDownloadInProgress));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferDataFinished: "+SBUtils.__Global.SBBoolToStr(FTransferDataFinished));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "UploadInProgress: "+SBUtils.__Global.SBBoolToStr(FUploadInProgress));
				}
				if (!FTransferFinished) {
					if (FDownloadInProgress) {
						// The host is asked for more data only until it has signalled the end of
						// the source.
						if (!FTransferDataFinished) {
							TransferDataNeeded();
						}
						// Pending SSL input is processed first, then output is flushed, then new
						// input is read.
						if (FDataChannelEncrypted) {
							while (FDataInSSLSpoolLen>0) {
								FDataSSLServer.DataAvailable();
							}
							SendData();
							ReceiveData();
						} else {
							SendData();
						}
						// The download finishes only when the source is done and the output spool
						// is empty. An encrypted channel starts an SSL close and enters
						// fcisShuttingDownSSL, which the block further down completes over later
						// calls.
						if (FTransferDataFinished && FDataOutSpoolLen==0) {
							FTransferFinished = true;
							if (FDataChannelEncrypted) {
								FDataSSLServer.Close(false);
								FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL;
							} else {
								FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisDisconnected;
							}
						}
					} else if (FUploadInProgress) {
						if (FDataChannelEncrypted) {
							ReceiveData();
							while (FDataInSSLSpoolLen>0) {
								FDataSSLServer.DataAvailable();
							}
							SendData();
						} else {
							ReceiveData();
						}
						// For uploads, FTransferDataFinished only becomes true once the status is
						// already disconnected or shutting down SSL, so one of the closing
						// branches below then ends the transfer.
						if (!FTransferDataFinished) {
							TransferDataAvailable();
						}
						if (FTransferDataFinished) {
							FTransferFinished = true;
						}
					}
				}
				if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "DataChannelStatus: "+SBStrUtils.__Global.IntToStr((int)(FDataChannelStatus)));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferAborted: "+SBUtils.__Global.SBBoolToStr(FTransferAborted));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "PerformTransfer", "TransferFinished: "+SBUtils.__Global.SBBoolToStr(FTransferFinished));
				}
				// Shutdown is pumped on every call until the SSL server is inactive and its output
				// is flushed; only then is the transfer completed and the connection closed.
				if (FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL) {
					ReceiveData();
					if (FDataSSLServer.Active) {
						FDataSSLServer.DataAvailable();
					}
					SendData();
					if (!FDataSSLServer.Active && FDataOutSSLSpoolLen==0) {
						TransferCompleted();
						DataConnectionClosed(true);
					}
				} else if (FTransferAborted) {
					AbortTransfer();
					DataConnectionClosed(true);
					SendCommandReply(FLastCommand, "", 426);
				} else if (FTransferFinished && FDataChannelStatus==TSBFTPSInternalConnectionStatus.fcisDisconnected) {
					TransferCompleted();
					DataConnectionClosed(true);
				}
			} catch (System.Exception ex) {
				// When DefaultExceptionHandler returns true, the exception propagates; otherwise
				// it is handled like a cancel, with abort, close and 426.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
					throw;
				}
				AbortTransfer();
				DataConnectionClosed(true);
				SendCommandReply(FLastCommand, "", 426);
			}
		}
		/// Called when the transfer has been successfully completed.
		protected internal void TransferCompleted() {
			// The host event fires before the 226 reply is sent.
			if (FOnTransferCompleted!=null) {
				FOnTransferCompleted(this);
			}
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "TransferCompleted", "LastTransferCommand: "+FLastTransferCommand);
			}
			// The reply follows the command that opened the transfer. Listing commands also clear
			// the list flag and then fire OnFileListCompleted after the reply. Any other command
			// clears all progress flags and gets 250 under FLastCommand.
			if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "LIST")==0) {
				FDownloadInProgress = false;
				FListInProgress = false;
				SendCommandReply("LIST", "", 226);
				if (FOnFileListCompleted!=null) {
					FOnFileListCompleted(this);
				}
			} else if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "NLST")==0) {
				FDownloadInProgress = false;
				FListInProgress = false;
				SendCommandReply("NLST", "", 226);
				if (FOnFileListCompleted!=null) {
					FOnFileListCompleted(this);
				}
			} else if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "MLSD")==0) {
				FDownloadInProgress = false;
				FListInProgress = false;
				SendCommandReply("MLSD", "", 226);
				if (FOnFileListCompleted!=null) {
					FOnFileListCompleted(this);
				}
			} else if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "RETR")==0) {
				FDownloadInProgress = false;
				SendCommandReply("RETR", "", 226);
			} else if (SBStrUtils.__Global.CompareStr(FLastTransferCommand, "STOR")==0) {
				FUploadInProgress = false;
				SendCommandReply("STOR", "", 226);
			} else {
				FUploadInProgress = false;
				FDownloadInProgress = false;
				FListInProgress = false;
				SendCommandReply(FLastCommand, "", 250);
			}
			FAllocateSize = 0;
		}
		/// Called when the transfer was interrupted due to a user behavior or exception.
		protected internal void AbortTransfer() {
			// The host is notified before the buffers are cleared. FTransferAborted,
			// FTransferFinished and the channel are left alone, so the caller must close the
			// channel itself.
			if (FOnAbortTransfer!=null) {
				FOnAbortTransfer(this);
			}
			FTransferSpoolLen = 0;
			FDataInSpoolLen = 0;
			FDataInSSLSpoolLen = 0;
			FDataOutSpoolLen = 0;
			FDataOutSSLSpoolLen = 0;
			FDownloadInProgress = false;
			FUploadInProgress = false;
			FListInProgress = false;
			FTransferSizeKnown = false;
			FTransferSize = 0;
			FAllocateSize = 0;
			FTransferProgress = 0;
		}
		/// Called when the data connection is being closed.
		protected internal void DataConnectionClosed(bool Forced) {
			if (SBDumper.__Global.Dumper()!=null && SBDumper.__Global.Dumper().Level!=SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "DataConnectionClosed", "encrypted = "+SBStrUtils.__Global.IntToStr(FDataChannelEncrypted ? 1 : 0));
			}
			if (FDataChannelEncrypted) {
				// Close receives the opposite of Forced, so every forced close in this class
				// passes false. The SSL object is then freed, and OnDataConnectionClose fires in
				// both branches.
				FDataSSLServer.Close(!Forced);
				FDataChannelEncrypted = false;
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
				object sslServer = FDataSSLServer;
				SBUtils.__Global.FreeAndNil(ref sslServer);
				FDataSSLServer = null;
				if (FOnDataConnectionClose!=null) {
					FOnDataConnectionClose(this);
				}
			} else {
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
				if (FOnDataConnectionClose!=null) {
					FOnDataConnectionClose(this);
				}
			}
		}
		/// Establishes a command channel SSL session.
		protected internal void EstablishCommandSSLSession() {
			// Wired like the data session, except that certificate validation goes to the
			// command-channel handler.
			FCmdSSLServer = new SBSSLServer.TElSSLServer(null);
			FCmdSSLServer.AssignFromTemplate(FTplServer);
			FCmdSSLServer.OnReceive += new SBUtils.TSBReceiveEvent(HandleSSLServerReceive);
			FCmdSSLServer.OnSend += new SBUtils.TSBSendEvent(HandleSSLServerSend);
			FCmdSSLServer.OnData += new SBUtils.TSBDataEvent(HandleSSLServerData);
			FCmdSSLServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleSSLServerOpenConnection);
			FCmdSSLServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleSSLServerCloseConnection);
			FCmdSSLServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HandleSSLServerCertificateValidate);
			if (RemoteSigningParams.CertificateIndex>=0 && FOnRemoteSign!=null) {
				FCmdSSLServer.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(HandleSSLServerRemoteSign);
				FCmdSSLServer.OnRemoteDecrypt += new SBSSLCommon.TSBSSLRemoteDecryptEvent(HandleSSLServerRemoteDecrypt);
			}
			if (FOnEstablishSecureConnection!=null) {
				FOnEstablishSecureConnection(this, FCmdSSLServer);
			}
			FCmdSSLServer.Open();
			// Marked encrypted right after Open, without waiting for the handshake to finish.
			FControlChannelEncrypted = true;
		}
		/// Clears a command channel SSL session.
		protected internal void ClearCommandSSLSession() {
			// Set before Close so the flag is already in place if Close leads to a close callback.
			FClearingControlChannel = true;
			FCmdSSLServer.Close(false);
		}
	} /* TElFTPSServer */
} /* SBFTPSServer */
