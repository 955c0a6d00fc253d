using System;
using System.Collections;

namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		protected internal string FClientCloseReason;
		protected internal bool FAfterSendKexInit;
		protected internal byte[] FClientSoftwareName;
		protected internal byte[] FChangePwdPrompt;
		protected internal int DhGroupMinSize;
		protected internal int DhGroupMaxSize;
		protected internal int DhGroupPreferredSize;
		protected internal bool FOldGexUsed;
		protected internal string FKexLines;
		protected internal int FUsedServerKeyIndex;
		/// <summary>
		/// Read and advanced by AnalyseBuffer; SendIdentificationString sets it to
		/// ssIdentificationLineSent, and AnalyseBuffer moves it to ssIdentificationLineReceived
		/// once a line feed is found.
		/// </summary>
		protected internal TSSHServerState FServerState;
		protected internal TSSHServerProtService FActiveService;
		protected internal TSSHAuthAttemptEvent FOnAuthAttempt;
		protected internal SBSSHCommon.TSSHAuthenticationFailedEvent FOnAuthFailed;
		protected internal SBSSHCommon.TSSHAuthenticationSucceededEvent FOnAuthSucceeded;
		protected internal TSSHAuthBannerEvent FOnAuthBanner;
		protected internal TSSHAuthPasswordEvent FOnAuthPassword;
		protected internal TSSHAuthPasswordChangeEvent FOnAuthPasswordChange;
		protected internal TSSHAuthPublicKeyEvent FOnAuthPublicKey;
		protected internal TSSHAuthHostbasedEvent FOnAuthHostbased;
		protected internal TSSHAuthKeyboardEvent FOnAuthKeyboard;
		protected internal TSSHAuthKeyboardResponseEvent FOnAuthKeyboardResponse;
		protected internal TSSHFurtherAuthNeededEvent FOnFurtherAuthNeeded;
		protected internal TSSHBeforeOpenSessionEvent FOnBeforeOpenSession;
		protected internal TSSHBeforeOpenShellEvent FOnBeforeOpenShell;
		protected internal TSSHBeforeOpenCommandEvent FOnBeforeOpenCommand;
		protected internal TSSHBeforeOpenSubsystemEvent FOnBeforeOpenSubsystem;
		protected internal TSSHBeforeOpenClientForwardingEvent FOnBeforeOpenClientForwarding;
		protected internal TSSHBeforeOpenX11ForwardingEvent FOnBeforeOpenX11Forwarding;
		protected internal TSSHOpenSessionEvent FOnOpenSession;
		protected internal TSSHOpenShellEvent FOnOpenShell;
		protected internal TSSHOpenCommandEvent FOnOpenCommand;
		protected internal TSSHOpenSubsystemEvent FOnOpenSubsystem;
		protected internal TSSHOpenClientForwardingEvent FOnOpenClientForwarding;
		protected internal TSSHOpenServerForwardingEvent FOnOpenServerForwarding;
		protected internal TSSHOpenX11ForwardingEvent FOnOpenX11Forwarding;
		protected internal TSSHServerForwardingFailedEvent FOnServerForwardingFailed;
		protected internal TSSHServerForwardingRequestEvent FOnServerForwardingRequest;
		protected internal TSSHServerForwardingCancelEvent FOnServerForwardingCancel;
		protected internal TSSHX11ForwardingRequestEvent FOnX11ForwardingRequest;
		protected internal TSSHTerminalRequestEvent FOnTerminalRequest;
		protected internal TSSHSpecialMessageEvent FOnSpecialMessageReceived;
		protected internal TSSHEnvironmentVariableReceivedEvent FOnEnvironmentVariableReceived;
		protected internal int FDebugLevel;
		protected internal SBStringList.TElStringList FPassedKeys;
		protected internal SBStringList.TElStringList FKeyboardRequests;
		protected internal SBLists.ArrayList FChannelPool;
		protected internal SBStringList.TElStringList FAllowedSubsystems;
		protected internal SBLists.ArrayList FAllowedServerForwardings;
		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage FKexKeyStorage;
		protected internal int FKexKeyIndex;
		protected internal int FAuthKeyIndex;
		protected internal SBSSHTerm.TElTerminalInfo FTermInfo;
		/// <summary>
		/// Compression in SSH2SendOnTransportLayer runs only while this is true, even when a
		/// compression algorithm has been negotiated and encryption is active.
		/// </summary>
		protected internal bool FZlibInitialized;
		protected internal byte[] FDecompressionBuffer;
		protected internal bool FIgnoreNextKexPacket;
		protected internal bool FRenegotiating;
		protected internal bool FNegotiationInProgress;
		protected internal bool FKexInitSent;
		protected internal object FPendingKeys;
		protected internal TSBSSHBannerSendStage FBannerSendStage;
		protected internal bool FObfuscationSeedReceived;
		protected internal bool FObfuscationInitialized;
		/// <summary>
		/// Once set, AnalyseBuffer stops parsing the seed and keeps resetting the input buffer to
		/// ask for another 16 bytes.
		/// </summary>
		protected internal bool FObfuscationFailed;
		protected internal bool FClientSupportsExtensions;
		protected internal bool FExtensionsSent;
		protected internal SBSSHCommon.TSBSSHAuthOrder FAuthOrder;
		protected internal int[] FAuthPriorities;
		protected internal int FDefaultWindowSize;
		protected internal int FMinWindowSize;
		protected internal byte[] FClientIV;
		protected internal byte[] FServerIV;
		protected internal uint FClientCounterLow;
		protected internal uint FClientCounterHigh;
		protected internal bool FClientCounterSet;
		protected internal uint FServerCounterLow;
		protected internal uint FServerCounterHigh;
		protected internal bool FServerCounterSet;
		protected internal TElSSHServerAdditionalSettings FAdditionalSettings;

		/// <summary>
		/// Checks and executes the data obtained
		/// </summary>
		protected internal void AnalyseBuffer()
		{
			// i, j and k are reused as scratch: the scan position and line-feed index, the
			// identifier search result, and later the length to decrypt.
			int i = 0, j = 0, k = 0, PartialStartIndex = 0;
			byte[] InnerPart = null;
			bool MacFailed = false;

			// First of all, if obfuscation is required, check it.
			if (FObfuscateHandshake && !FObfuscationSeedReceived)
			{
				// A seed that has not failed is parsed here; the early return below keeps all
				// other parsing off until a seed has been accepted.
				if (!FObfuscationFailed)
				{
					ParseObfuscationSeed();
				}
				else
				{
					// After a failed seed the input is discarded and 16 more bytes are requested,
					// so the connection goes on reading without parsing anything.
					FInBufferIndex = 0;
					FInBufferNeeded = 16;
				}

				return;
			}

			// The identification line comes before any binary packet, so it is looked for byte by
			// byte before the record header and record states are used.
			if (FServerState == TSSHServerState.ssIdentificationLineSent)
			{
				// Searching for delimiter - 0x0D 0x0A
				int highest = this.FInBufferIndex - 1;
				// this.FInBufferIndex might be reset in parser
				for (i = 0; i <= highest; i++)
				{
					j = i;
					if (FObfuscateHandshake && j >= FInBufferDeobfuscatedBytes)
					{
						DeobfuscateInput(FInBuffer, j, 1);
						FInBufferDeobfuscatedBytes = j + 1;
					}

					if (FInBuffer[j] == 0x0A)
					{
						k = SBStrUtils.__Global.MemPos(SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), FInBuffer, j);
						if (k != 0)
						{
							this.FInBufferNeeded = 255;
							this.FInBufferIndex = 0;
						}

						// The end index passed on drops a carriage return before the line feed;
						// for "...\r\n" with the LF at j = 20 the parser gets 19, and a bare LF at
						// j = 20 is passed as 20.
						if ((j > 0) && (FInBuffer[j - 1] != 0x0D))
						{
							ParseClientIdentificationString(FInBuffer, j);
						}
						else
						{
							ParseClientIdentificationString(FInBuffer, j - 1);
						}

						// The state changes even if parsing set FLastError, so the identification
						// branch is never entered again; only KEXINIT is held back on error.
						this.FServerState = TSSHServerState.ssIdentificationLineReceived;

						if (FLastError == 0)
						{
							SSH2SendKexInit();
						}

						// Any bytes after the line feed already belong to the first binary packet
						// and must not be lost.
						PartialStartIndex = j + 1;

						// Moving all unused information to the Spool buffer
						if (FInBufferIndex > PartialStartIndex)
						{
							// The leftover bytes are copied into FInSpool, because FInBuffer is
							// about to be reset for an 8-byte packet header.
							SBUtils.__Global.SetLength(ref FInSpool, FInBufferIndex - PartialStartIndex);
							SBBufferUtils.__Global.SBMove(FInBuffer, PartialStartIndex, FInSpool, 0, FInBufferIndex - PartialStartIndex);
						}

						FReceiveState = SBSSHCommon.TSSHReceiveState.rsRecordHeaderWanted;
						FInBufferIndex = 0;
						FInBufferNeeded = 8;
						if (FObfuscatePackets)
						{
							FInBufferDeobfuscatedBytes = 0;
						}

						// The spooled bytes are fed back through DataAvailable until they are used
						// up or an error occurs, so data that arrived together with the line is
						// handled without waiting for more input.
						while ((FInSpool != null && FInSpool.Length > 0) && FLastError == 0)
							this.DataAvailable();

						return;
					}
				} // for

				// When there is no line feed yet, at least 4 bytes are in, and the SSH identifier
				// is nowhere in the buffer, the peer is rejected with error 1 and the connection
				// is closed.
				if (FInBufferIndex >= 4 && SBStrUtils.__Global.MemPos(SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), FInBuffer, FInBufferIndex) < 0)
				{
					this.DoError(1);
					DoCloseConnection();
					return;
				}

				// With 255 or more bytes and still no line feed, the line is too long, so the
				// connection is closed with the same error.
				if (FInBufferIndex >= 255)
				{
					this.DoError(1);
					DoCloseConnection();
				}

				return;
			} // ssIdentificationLineSent
			else if (this.FReceiveState == SBSSHCommon.TSSHReceiveState.rsRecordHeaderWanted)
			{
				// The state is switched before the header is parsed, so the next filled buffer is
				// treated as the rest of the record.
				this.FReceiveState = SBSSHCommon.TSSHReceiveState.rsRecordWanted;
				if (FObfuscatePackets)
				{
					DeobfuscateInput(FInBuffer, FInBufferDeobfuscatedBytes, FInBufferIndex - FInBufferDeobfuscatedBytes);
					FInBufferDeobfuscatedBytes = FInBufferIndex;
				}

				SSH2ParseTransportLayerHeader(this.FInBuffer, this.FInBufferIndex);
			}
			else if (this.FReceiveState == SBSSHCommon.TSSHReceiveState.rsRecordWanted)
			{
				if (FObfuscatePackets)
				{
					DeobfuscateInput(FInBuffer, FInBufferDeobfuscatedBytes, FInBufferIndex - FInBufferDeobfuscatedBytes);
					FInBufferDeobfuscatedBytes = FInBufferIndex;
				}

				// Once keys are active, the MAC is checked before decryption for MAC codes 19 and
				// 20, then the body is decrypted, and for the other codes the MAC is checked after
				// decryption.
				if (this.FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
				{
					// For MAC codes 19 and 20 the MAC covers FPreDecryptedBuf plus the
					// still-encrypted body, excluding the trailing digest bytes. It is compared
					// with those last digest-size bytes of FInBuffer, which are copied into
					// InnerPart.
					if (FSSH2Params.MacAlgorithmCS == 19 || FSSH2Params.MacAlgorithmCS == 20)
					{
						if ((this.FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS] < 0))
						{
							MacFailed = true;
							FInBufferIndex = SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS];
						}

						SBUtils.__Global.SetLength(ref InnerPart, SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]);
						SBBufferUtils.__Global.SBMove(this.FInBuffer, this.FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS], InnerPart, 0, SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]);
						if (!SSH2ValidateMAC(this.FPreDecryptedBuf, 0, this.FPreDecryptedBuf == null ? 0 : this.FPreDecryptedBuf.Length, FInBuffer, this.FInBufferOffset, this.FInBufferIndex - this.FInBufferOffset - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS], InnerPart))
						{
							MacFailed = true;
						}
					}
					// Any MAC failure reports error 105 and closes the connection with reason code
					// 5 before the packet is decrypted or parsed.
					if (MacFailed)
					{
						this.DoError(105);
						this.CloseByError(5, "Invalid MAC");
						return;
					}

					// The pre-decrypted header bytes are only needed for the MAC check above, so
					// they are released here.
					SBUtils.__Global.ReleaseArray(ref FPreDecryptedBuf);

					// For encryption codes 31 to 36 everything after FInBufferOffset is passed to
					// decryption. For the other codes the trailing MAC bytes are left out; for
					// example, with a 32-byte digest, an index of 100 and an offset of 16, i = 52.
					if (FSSH2Params.EncryptionAlgorithmCS == 31 || FSSH2Params.EncryptionAlgorithmCS == 32 ||
						FSSH2Params.EncryptionAlgorithmCS == 33 || FSSH2Params.EncryptionAlgorithmCS == 34 ||
						FSSH2Params.EncryptionAlgorithmCS == 35 || FSSH2Params.EncryptionAlgorithmCS == 36)
					{
						i = this.FInBufferIndex - this.FInBufferOffset;
					}
					else
					{
						i = this.FInBufferIndex - this.FInBufferOffset - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS];
					}

					// Decrypt again (only last data)
					if (!SSH2DecryptPacket(this.FInBuffer, this.FInBufferOffset, ref this.FInBuffer, this.FInBufferOffset, i))
						MacFailed = true;

					// And mac again
					if (!((FSSH2Params.MacAlgorithmCS == 4) ||
						(FSSH2Params.MacAlgorithmCS == 16) || (FSSH2Params.MacAlgorithmCS == 17) ||
						(FSSH2Params.MacAlgorithmCS == 18) || (FSSH2Params.MacAlgorithmCS == 19) || (FSSH2Params.MacAlgorithmCS == 20)))
					{
						if ((this.FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS] < 0))
						{
							MacFailed = true;
							FInBufferIndex = SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS];
						}

						try
						{
							SBUtils.__Global.SetLength(ref InnerPart, SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]);
							SBBufferUtils.__Global.SBMove(this.FInBuffer, this.FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS], InnerPart, 0, SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]);

							if (!SSH2ValidateMAC(this.FInBufferHeader, 0, this.FInBufferHeader == null ? 0 : this.FInBufferHeader.Length, this.FInBuffer, 0,
								this.FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS], InnerPart))
							{
								MacFailed = true;
							}
						}
						finally
						{
							// InnerPart is released in a finally block, so it is freed even if MAC
							// validation throws.
							SBUtils.__Global.ReleaseArray(ref InnerPart);
						}
					}

					if (MacFailed)
					{
						this.DoError(105);
						this.CloseByError(5, "Invalid MAC");
						return;
					}

					// The length passed to the parser removes padding and the MAC trailer; MAC
					// codes 16 to 18 remove one more byte. For example, index 64, padding 6 and a
					// 16-byte digest give 42, or 41 for those codes.
					if (FSSH2Params.MacAlgorithmCS == 16 || FSSH2Params.MacAlgorithmCS == 17 ||
						FSSH2Params.MacAlgorithmCS == 18)
					{
						// Cut the header off of the buffer for a packet to be parsed.
						SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]
							- 1);
					}
					else
					{
						SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize - SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmCS]);
					}
				} // stEncrypted
				else
				{
					// Before keys are active there is no MAC, so only the padding is removed.
					SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize);
				}

				// The next header read is 4 bytes for encryption codes 31 to 36 and otherwise one
				// cipher block with a minimum of 8, so the header can be decrypted on its own.
				if (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted && (FSSH2Params.EncryptionAlgorithmCS == 31 ||
					FSSH2Params.EncryptionAlgorithmCS == 32 || FSSH2Params.EncryptionAlgorithmCS == 33 ||
					FSSH2Params.EncryptionAlgorithmCS == 34 || FSSH2Params.EncryptionAlgorithmCS == 35 ||
					FSSH2Params.EncryptionAlgorithmCS == 36)
					)
				{
					FInBufferNeeded = 4;
				}
				else
				{
					FInBufferNeeded = __Global.Max(8, FSSH2Params.EncCSBlockSize);
				}

				FInBufferIndex = 0;
				if (FObfuscatePackets)
				{
					FInBufferDeobfuscatedBytes = 0;
				}

				FReceiveState = SBSSHCommon.TSSHReceiveState.rsRecordHeaderWanted;
			}
		} // AnalyseBuffer


		protected internal void SendIdentificationString()
		{
			TElSSHServer _this = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "SSH", "SBSSHServer",
					"TElSSHServer", "SendIdentificationString", "");
				_this.DoDebug("Executing SendIdentificationString", 2);
			}

			// Builds the line as the SSH 2.0 identifier, then the software name, then
			// FServerNewLine.
			byte[] AuxSoftware = null;
			// When the time check returns anything but 1, the configured software name is replaced
			// by an evaluation label that shows the remaining days.
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				FSoftwareName = "SecureBlackbox_EVAL_expires_in_" + SBUtils.__Global.GetRemainingDays() + "_days";
			byte[] intermediate = SBUtils.__Global.BytesOfString(FSoftwareName);
			try
			{
				// The software name is cut at the first space and then at the first dash, because
				// RFC 4253 allows neither inside the softwareversion field. For example, "Server-2
				// beta" becomes "Server".
				int pos = SBStrUtils.__Global.SBPos((byte)32, intermediate);
				if (pos >= 0)
					intermediate = SBStrUtils.__Global.SBCopy(intermediate, 0, pos);
				pos = SBStrUtils.__Global.SBPos(SBConstants.__Global.DashByteArray, intermediate, 0);
				if (pos >= 0)
					intermediate = SBStrUtils.__Global.SBCopy(intermediate, 0, pos);
				AuxSoftware = intermediate;
				intermediate = SBBufferUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_20_IDENTIFIER, AuxSoftware);
				SBUtils.__Global.ReleaseArray(ref AuxSoftware);
				// Capping the line at 253 bytes before the line ending is appended keeps it short.
				// The stored ServerVersionString holds the line without its line ending.
				if (intermediate != null && intermediate.Length > 253)
					intermediate = SBStrUtils.__Global.Copy(intermediate, 0, 253);
				FHandshakeParams.ServerVersionString = intermediate;
				AuxSoftware = intermediate;
				intermediate = SBBufferUtils.__Global.SBConcatArrays(AuxSoftware, FServerNewLine);
				SBUtils.__Global.ReleaseArray(ref AuxSoftware);

				if (FObfuscatePackets)
				{
					_this.ObfuscateOutput(intermediate, 0,
						intermediate == null ? 0 : intermediate.Length);
				}

				// The state is set before sending, so any client bytes that arrive afterwards are
				// read by AnalyseBuffer as the identification line.
				FServerState = TSSHServerState.ssIdentificationLineSent;
				_this.DoSend(intermediate, intermediate == null ? 0 : intermediate.Length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref intermediate);
			}
		}

		protected internal override void CloseTunnel(SBSSHCommon.TElSSHTunnelConnection Tunnel, bool FlushCachedData = false)
		{
			TElSSHServer _this = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				_this.DoDebug("Executing CloseTunnel", 2);
			}
			// With the as cast, tunnels that are not server tunnels arrive as null.
			_this.SSH2CloseTunnel(Tunnel as TElSSHServerTunnelConnection, FlushCachedData);
		}

		protected internal void SSH2CloseTunnel(TElSSHServerTunnelConnection Tunnel, bool FlushCachedData)
		{
			TElSSHServer _this = this;
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _this.InternalObjectID, "SSH", "SBSSHServer",
					"TElSSHServer", "SSH2CloseTunnel", "");
			}
			if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				_this.DoDebug("Executing SSH2CloseTunnel", 2);
			}
			
			// Closing happens now when no flush is asked for or the window buffer is already
			// empty; otherwise it is only marked, and completes later once CloseWhenDataIsSent is
			// honoured.
			if ((FlushCachedData == false) || (Tunnel.GetWindowBufferLength() == 0))
			{
				// The tunnel is marked closed locally before any message goes out.
				Tunnel.LocalChannelClosed = true;
				// Send the return code first of all.
				if (Tunnel.ReturnExitStatus)
				{
					_this.SSH2SendChannelExitStatus(Tunnel.RemoteChannel, ((SBSSHCommon.TElSSHTunnelConnection) Tunnel).ExitStatus);
				}
				else if (Tunnel.ReturnExitSignal)
				{
					_this.SSH2SendChannelExitSignal(Tunnel.RemoteChannel, ((SBSSHCommon.TElSSHTunnelConnection) Tunnel).ExitSignal, ((SBSSHCommon.TElSSHTunnelConnection) Tunnel).ExitMessage, false);
				}
				// EOF is sent only if it has not been sent yet, so it is never sent twice; channel
				// close always follows.
				if (!Tunnel.EOFSent)
					_this.SSH2SendChannelEOF(Tunnel.RemoteChannel);
				_this.SSH2SendChannelClose(Tunnel.RemoteChannel);
			}
			else 
			{
				// The channel stays open and is only flagged, so it can close once its remaining
				// buffered data has been sent.
				Tunnel.CloseWhenDataIsSent = true;
			}
		}



        /// <summary>
        /// Size is the payload length starting at FOutBuffer[5]. Bytes 0 to 3 get the big-endian
        /// packet length and byte 4 the padding length. The buffer must have room for the padding,
        /// of up to 255 bytes, and for the MAC after the payload.
        /// </summary>
        protected internal void SSH2SendOnTransportLayer(int Size)
        {
            TElSSHServer es = this;
            byte CurPadding = 0;
            int i = 0;
            byte[] IVHMAC = null;
            int aSize;
            byte[] compressed = null;

            if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                es.DoDebug("Executing SSH2SendOnTransportLayer", 2);
            }

            // The first payload byte is the SSH message number; it is kept as the last message
            // sent.
            FSSH2ServerLastMessage = FOutBuffer[5];

            if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                es.DoDebug("Sent command: " + SBStrUtils.__Global.IntToStr(FSSH2ServerLastMessage), 1);
            }

            if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, es.InternalObjectID, "SSH", "SBSSHServer",
                    "TElSSHServer", "SSH2SendOnTransportLayer", FOutBuffer, 5, Size);
            }

            try
            {
                // Compression applies only when compression code 1 or 2 is negotiated, keys are
                // active and zlib is initialized. The payload is copied out, compressed, and
                // written back at offset 5, and Size becomes the compressed length.
                if ((((FSSH2Params.CompAlgorithmCS == 1) || (FSSH2Params.CompAlgorithmCS == 2))
                    && (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)) && FZlibInitialized)
                {
                    try
                    {
                        SBUtils.__Global.SetLength(ref compressed, Size);
                        SBBufferUtils.__Global.SBMove(FOutBuffer, 5, compressed, 0, Size);
                        SSH2CompressPacket(compressed, ref compressed, ref i);
                        SBBufferUtils.__Global.SBMove(compressed, 0, FOutBuffer, 5, i);
                    }
                    catch (Exception ex)
                    {
                        // If the default handler claims the exception it is rethrown; otherwise
                        // error 106 is reported and the connection is closed with reason 6 and
                        // nothing is sent.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, es.InternalObjectID))
                        {
                            throw;
                        }

                        es.DoError(106);
                        es.CloseByError(6, ex.Message);
                        return;
                    }

                    Size = i;
                }

                // Padding is aligned to the cipher block size, with a minimum of 8.
                aSize = Math.Max(8, FSSH2Params.EncCSBlockSize);
                if ((FSSH2State == SBSSHCommon.TSSH1State.stEncrypted) && 
                    ((FEncryptionAlgorithmCS == 31) || (FEncryptionAlgorithmCS == 32) ||
                    (FEncryptionAlgorithmCS == 33) || (FEncryptionAlgorithmCS == 34) ||
                    (FEncryptionAlgorithmCS == 35) || (FEncryptionAlgorithmCS == 36) || FMacAlgorithmCS == 19 || FMacAlgorithmCS == 20)
                    )
                {
                    // For encryption codes 31 to 36, or MAC codes 19 and 20, the 4-byte length is
                    // left out of the alignment. For example, Size 20 with a block size of 16
                    // gives 16 - 21 % 16 = 11, and 20 + 11 + 1 = 32.
                    CurPadding = (byte)(aSize - (Size + 1) % aSize);
                }
                else
                {
                    // Normally the whole packet is aligned. For example, Size 20 with a block size
                    // of 16 gives 16 - 25 % 16 = 7, so 5 + 20 + 7 = 32 bytes.
                    CurPadding = (byte)(aSize - (Size + 5) % aSize);
                }

                // At least 4 padding bytes are required, so a whole block is added when there are
                // fewer. For example, Size 10 with a block size of 8 gives 1, then 9, for a total
                // of 24 bytes.
                if (CurPadding < 4)
                {
                    CurPadding += (byte) aSize;
                }

                // The length field counts the padding-length byte, the payload and the padding,
                // but not the length field itself or the MAC.
                FOutBuffer[0] = (byte)((Size + CurPadding + 1) >> 24);
                FOutBuffer[1] = (byte)((Size + CurPadding + 1) >> 16);
                FOutBuffer[2] = (byte)((Size + CurPadding + 1) >> 8);
                FOutBuffer[3] = (byte)((Size + CurPadding + 1) & 0xFF);
                FOutBuffer[4] = CurPadding;

                // The padding is zero-filled first; only encrypted packets overwrite it with
                // random bytes below.
                SBBufferUtils.__Global.FillChar(FOutBuffer, CurPadding, 0, 5 + Size);
                if (FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
                {
                    if ((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                    {
                        es.DoDebug("Encrypting data: ", 3);
                        es.DoDebug(es.FormatBuf(FOutBuffer, 5 + Size + CurPadding), 3);
                    }

                    int highest = CurPadding - 1;
                    for (i = 0; i <= highest; i++)
                    {
                        FOutBuffer[5 + Size + i] = (byte) SBRandom.__Global.SBRndGenerate((uint)(0xFF));
                    }


                    // Encryption works in place over the length field, the payload and the
                    // padding, and returns the MAC bytes to append.
                    IVHMAC = es.SSH2EncryptPacket(FOutBuffer, ref FOutBuffer, 5 + Size + CurPadding);
                }

                // The sequence number goes up for every packet sent, encrypted or not, since it
                // feeds the MAC of later packets.
                FSSH2ServerSequenceNumber++;

                if ((FSSH2State == SBSSHCommon.TSSH1State.stEncrypted) && (FSSH2Params.MacAlgorithmSC != 4))
                {
                    SBBufferUtils.__Global.SBMove(IVHMAC, 0, FOutBuffer, 5 + Size + CurPadding, IVHMAC == null ? 0 : IVHMAC.Length);
                    
                    if (FObfuscatePackets)
                    {
                        es.ObfuscateOutput(FOutBuffer, 0, 5 + Size + CurPadding + (IVHMAC == null ? 0 : IVHMAC.Length));
                    }
                    es.DoSend(FOutBuffer, 5 + Size + CurPadding + (IVHMAC == null ? 0 : IVHMAC.Length));
                }
                else
                {
                    if (FObfuscatePackets)
                    {
                        es.ObfuscateOutput(FOutBuffer, 0, 5 + Size + CurPadding);
                    }
                    
                    es.DoSend(FOutBuffer, 5 + Size + CurPadding);
                }
            }
            finally
            {
                // IVHMAC and the compression buffer are released in a finally block, so they are
                // freed on every exit path, including the early return after a compression error.
                SBUtils.__Global.ReleaseArray(ref IVHMAC);
                SBUtils.__Global.ReleaseArray(ref compressed);
            }
        } // SSH2SendOnTransportLayer
	}
} // Namespace SBSSHServer
