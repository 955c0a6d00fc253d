// Written from their callers: the members of the first-commit SSH client TElSSHClient that are absent from
// every file of the first commit. The receive loop (AnalyseBuffer: identification line, packet header, MAC check) is
// modelled on the first-commit TElSSHServer.AnalyseBuffer for the server-to-client direction; the packet dispatcher hands
// each message to the first-commit SSH2Parse* handlers; written here: the server's KEXINIT (algorithm choice, RFC 4253
// 7.1), the curve25519-sha256 reply (RFC 8731: exchange hash, host key and signature checked by the first-commit
// ValidateKex), the session channels the tunnels ask for, and the event raisers. Other key exchanges, SSH-1, GSS-API,
// host-based authentication and obfuscation raise "unsupported" (TElSSHClient.Declarations.cs).
using System;
using SBSSHCommon;
using SBSSHKeyStorage;

namespace SBSSHClient
{
	public partial class TElSSHClient
	{
		/// <summary>Whether cipher Index (an SSH_EA_ id) is offered (the IndexerName the type's other indexer carries).</summary>
		[System.Runtime.CompilerServices.IndexerName("AuthTypePriorities")]
		public bool this[short Index]
		{
			get { return get_EncryptionAlgorithms(Index); }
			set { set_EncryptionAlgorithms(Index, value); }
		}

		protected internal byte[] EncodeString(string S) { return SBStrUtils.__Global.StrToUTF8(S ?? ""); }
		protected internal string DecodeString(byte[] B) { return SBStrUtils.__Global.UTF8ToStr(B); }

		#region events

		protected internal void DoOpenConnection()
		{
			FActive = true;
			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		/// <summary>The server's host key: the handler decides; with none, the key stands as the caller set it.</summary>
		protected internal void DoKeyValidate(TElSSHKey Key, ref bool Validate)
		{
			Key.Copy(ref FServerKey);
			if (FOnKeyValidate != null)
				FOnKeyValidate(this, Key, ref Validate);
		}

		protected internal void DoAuthenticationFailed(int AuthType)
		{
			if (FObribeMexationFailed != null)
				FObribeMexationFailed(this, AuthType);
		}

		protected internal void DoAuthenticationAttempt(int AuthType, object AuthParam)
		{
			if (FObribeMexationAttempt != null)
				FObribeMexationAttempt(this, AuthType, AuthParam);
		}

		protected internal void DoAuthenticationStart(int SupportedAuths)
		{
			if (FObribeMexationStart != null)
				FObribeMexationStart(this, SupportedAuths);
		}

		protected internal void DoTunnelError(TElCustomSSHTunnel Tunnel, int Error, object Data)
		{
			if (Tunnel != null)
				Tunnel.DoError(Error, Data);
		}

		protected internal void DoDataDebug(byte[] DebugStr)
		{
			DoDebug(SBStrUtils.__Global.UTF8ToStr(DebugStr), 2);
		}

		/// <summary>Certificates in the host key: nothing validates them (no handler), so they are not accepted.</summary>
		protected internal void DoCertificateValidate(SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage, ref bool Validate)
		{
			Validate = false;
		}

		protected internal void DoCiphersNegotiated()
		{
		}

		/// <summary>Disconnect reason codes 1-15 are reported as errors 101-115 (SBSSHConstants' ERROR_SSH_ block).</summary>
		protected internal int TranslateDisconnectReasonCodeToErrorCode(int Code)
		{
			return (Code >= 1 && Code <= 15) ? 100 + Code : SBSSHConstants.__Global.ERROR_SSH_PROTOCOL_ERROR;
		}

		#endregion

		#region properties' helpers

		protected internal TElSSHTunnelList GetTunnelList() { return FTunnelList; }
		protected internal void SetTunnelList(TElSSHTunnelList Value)
		{
			FTunnelList = Value;
			if (Value != null)
				Value.Owner = this;
		}
		protected internal void SetTrustedKeys(TElSSHCustomKeyStorage Value) { FTrustedKeys = Value; }
		protected internal TElSSHAuthHandler GetAuthHandler(int Index) { return null; }

		/// <summary>Whether a host key id is one of the RFC 6187 X.509 names (x509v3-ssh-*, x509v3-rsa2048-sha256, x509v3-ecdsa-sha2-*).</summary>
		protected internal bool IsNewX509Algorithm(int Alg)
		{
			return Alg >= SBSSHConstants.__Global.SSH_PK_X509_SSH_RSA && Alg <= SBSSHConstants.__Global.SSH_PK_X509_ECDSA_SHA2_LAST;
		}

		protected internal bool ECDSACheckAlgorithm(int Algorithm)
		{
			return Algorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC;
		}

		/// <summary>Packets are sent as they are made (no batching).</summary>
		protected internal void SSH2BeginPacketBatch() { }
		protected internal void SSH2EndPacketBatch() { }
		protected internal void SSH2ResetPacketBatch() { }

		/// <summary>The keys are derived now (RFC 4253 7.2); the transport encrypts once both NEWKEYS have passed (SSH2ParseServerNewkeys).</summary>
		protected internal new void SSH2GenerateKeys(byte[] K, byte[] H, int HSize)
		{
			TSSH1State State = FSSH2State;
			base.SSH2GenerateKeys(K, H, HSize);
			FSSH2State = State;
		}

		#endregion

		#region channels

		protected internal TElSSHClientTunnelConnection SSH1GetTunnelConnectionByLocalChannel(int LocalChannel)
		{
			for (int i = 0; i < FChannels.Count; i++)
			{
				TElSSHClientTunnelConnection Conn = FChannels[i] as TElSSHClientTunnelConnection;
				if (Conn != null && Conn.LocalChannel == LocalChannel)
					return Conn;
			}
			return null;
		}

		protected internal TElSSHClientTunnelConnection SSH1GetTunnelConnectionByRemoteChannel(int RemoteChannel)
		{
			for (int i = 0; i < FChannels.Count; i++)
			{
				TElSSHClientTunnelConnection Conn = FChannels[i] as TElSSHClientTunnelConnection;
				if (Conn != null && Conn.RemoteChannel == RemoteChannel)
					return Conn;
			}
			return null;
		}

		protected internal void ClearChannels()
		{
			while (FChannels.Count > 0)
			{
				TElSSHClientTunnelConnection Conn = FChannels[0] as TElSSHClientTunnelConnection;
				FChannels.RemoveAt(0);
				if (Conn != null && Conn.Tunnel != null)
					Conn.Tunnel.RemoveConnection(Conn);
			}
		}

		/// <summary>A new channel of Tunnel with the next local channel number, in the channel list and the tunnel's.</summary>
		protected internal void SSH2CreateChannel(TElCustomSSHTunnel Tunnel, ref TElSSHClientTunnelConnection Connection)
		{
			Connection = new TElSSHClientTunnelConnection();
			Connection.Tunnel = Tunnel;
			Connection.SetParent(this);
			FLastChannelIndex++;
			Connection.SetLocalChannel(FLastChannelIndex);
			Connection.SetRemoteChannel(-1);
			Connection.SetLocalWindowSize(32768);
			Connection.SetInternalType(SBSSHConstants.__Global.SSH2_CONN_INTERNAL_TYPE_SESSION);
			Connection.SetInternalState(SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_BEFORE);
			FChannels.Add(Connection);
			Tunnel.AddConnection(Connection);
		}

		/// <summary>After login: asks for the remote forwardings, then opens the session tunnels one by one.</summary>
		protected internal void SSH2EstablishInteractiveSessions()
		{
			if (FTunnelList != null)
				for (int i = 0; i < FTunnelList.Count; i++)
				{
					TElRemotePortForwardSSHTunnel Remote = FTunnelList[i] as TElRemotePortForwardSSHTunnel;
					if (Remote != null)
					{
						FRequestedRemoteForwardings.Add(Remote);
						SSH2SendGlobalRequestTcpIpForward(SBUtils.__Global.BytesOfString(Remote.UseDefaultBindAddress ? "0.0.0.0" : Remote.Host), (ushort)Remote.Port);
					}
				}
			SSH2EstablishSingleInteractiveSession(0);
		}

		/// <summary>Opens a session channel for the first shell/command/subsystem/X11 tunnel from TunnelIndex on.</summary>
		protected internal void SSH2EstablishSingleInteractiveSession(int TunnelIndex)
		{
			while (FTunnelList != null && TunnelIndex < FTunnelList.Count)
			{
				TElCustomSSHTunnel Tunnel = FTunnelList[TunnelIndex];
				FLastTunnelIndex = TunnelIndex;
				if (Tunnel is TElInteractiveSSHTunnel)
				{
					TElSSHClientTunnelConnection Conn = null;
					SSH2CreateChannel(Tunnel, ref Conn);
					SSH2SendChannelOpenSession(Conn.LocalChannel);
					return;
				}
				TunnelIndex++;
			}
			FLastTunnelIndex = TunnelIndex;
		}

		/// <summary>A tunnel connected after login: its channel is opened now.</summary>
		protected internal void SSH2ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data, TElCustomSSHTunnelParams Params)
		{
			if (!(Tunnel is TElInteractiveSSHTunnel))
				throw new EElSSHError("Only session tunnels can be connected");
			TElSSHClientTunnelConnection Conn = null;
			SSH2CreateChannel(Tunnel, ref Conn);
			Conn.Data = Data;
			SSH2SendChannelOpenSession(Conn.LocalChannel);
		}

		/// <summary>The channel is open: a terminal is asked for when the tunnel asks for one, else the environment and the request follow.</summary>
		void SSH2EstablishSession(TElSSHClientTunnelConnection Conn, int RequestState)
		{
			TElInteractiveSSHTunnel Tunnel = Conn.Tunnel as TElInteractiveSSHTunnel;
			if (Tunnel.RequestTerminal)
			{
				Conn.InternalState = SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_PTY_REQUEST_SENT;
				SSH2SendChannelRequestPty(Conn.RemoteChannel);
				return;
			}
			SSH2SendEnvironment(Conn.RemoteChannel, Tunnel.Environment);
			Conn.InternalState = RequestState;
			if (Tunnel is TElShellSSHTunnel)
				SSH2SendChannelRequestShell(Conn.RemoteChannel);
			else if (Tunnel is TElCommandSSHTunnel)
			{
				TElCommandSSHTunnel Cmd = (TElCommandSSHTunnel)Tunnel;
				string Command = Cmd.ActiveCommand < Cmd.Commands.Count ? Cmd.Commands[Cmd.ActiveCommand] : "";
				DoSendCommandRequest(Cmd, Command, Cmd.ActiveCommand);
				SSH2SendChannelRequestExec(Conn.RemoteChannel, Command);
			}
			else if (Tunnel is TElSubsystemSSHTunnel)
				SSH2SendChannelRequestSubsystem(Conn.RemoteChannel, SBUtils.__Global.BytesOfString(((TElSubsystemSSHTunnel)Tunnel).Subsystem));
			else if (Tunnel is TElX11ForwardSSHTunnel)
			{
				TElX11ForwardSSHTunnel X11 = (TElX11ForwardSSHTunnel)Tunnel;
				SSH2SendChannelRequestX11(Conn.RemoteChannel, X11.AuthenticationProtocol, X11.ScreenNumber, X11.Cookie);
			}
			SSH2EstablishSingleInteractiveSession(FLastTunnelIndex + 1);
		}

		protected internal void SSH2EstablishShell(TElSSHClientTunnelConnection Conn) { SSH2EstablishSession(Conn, SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_SHELL_REQUEST_SENT); }
		protected internal void SSH2EstablishCommand(TElSSHClientTunnelConnection Conn) { SSH2EstablishSession(Conn, SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_EXEC_REQUEST_SENT); }
		protected internal void SSH2EstablishSubsystem(TElSSHClientTunnelConnection Conn) { SSH2EstablishSession(Conn, SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_SUBSYSTEM_REQUEST_SENT); }
		protected internal void SSH2EstablishX11(TElSSHClientTunnelConnection Conn) { SSH2EstablishSession(Conn, SBSSHConstants.__Global.SSH2_CONN_INTERNAL_STATE_X_REQUEST_SENT); }

		/// <summary>Closes the channel (after its buffered data, when asked and there is some).</summary>
		protected internal void SSH2CloseTunnel(TElSSHClientTunnelConnection Conn, bool FlushCachedData)
		{
			if (Conn == null)
				return;
			if (FlushCachedData && Conn.GetHasUnsentData())
			{
				Conn.CloseWhenDataIsSent = true;
				return;
			}
			if (!Conn.LocalChannelClosed)
			{
				Conn.LocalChannelClosed = true;
				if (Conn.RemoteChannel >= 0)
					SSH2SendChannelClose(Conn.RemoteChannel);
			}
			if (Conn.RemoteChannelClosed)
				SSH2DestroyChannel(Conn);
		}

		protected internal void SSH2EstablishAuthKeyboardInteractive()
		{
			FSSH2LastUserauthMethod = SBSSHConstants.__Global.SSH_AUTH_TYPE_KEYBOARD;
			SSH2SendUserauthRequestKeyboardInteractive();
		}

		#endregion

		#region receive loop and dispatcher

		protected internal void AnalyseBuffer()
		{
			if (FClientState == TSSHClientState.csBefore)
			{
				// The identification line ends with LF (CR LF); lines before it not starting with "SSH-" are skipped.
				for (int j = 0; j < FInBufferIndex; j++)
				{
					if (FInBuffer[j] != 0x0A)
						continue;
					int Len = (j > 0 && FInBuffer[j - 1] == 0x0D) ? j - 1 : j;
					int Rest = FInBufferIndex - j - 1;
					if (SBStrUtils.__Global.MemPos(SBSSHConstants.__Global.SSH_IDENTIFIER, 4, FInBuffer, Math.Min(Len, 4)) != 0)
					{
						SBBufferUtils.__Global.SBMove(FInBuffer, j + 1, FInBuffer, 0, Rest);
						FInBufferIndex = Rest;
						FInBufferNeeded = 255;
						AnalyseBuffer();
						return;
					}
					if (Rest > 0)
						FInSpool = SBBufferUtils.__Global.CloneArray(FInBuffer, j + 1, Rest);
					ParseServerIdentificationString(FInBuffer, Len);
					if (FLastError != 0)
					{
						CloseByError("Invalid identification string");
						return;
					}
					if (FVersion != 2)
					{
						DoError(SBSSHConstants.__Global.ERROR_SSH_PROTOCOL_VERSION_NOT_SUPPORTED);
						CloseByError("SSH-1 is not supported");
						return;
					}
					if (!FEarlyIdString)
						SendIdentificationString(true);
					else
						FClientState = TSSHClientState.csIdentificationLineSent;
					UpdateSortedAlgorithms();
					SSH2SendKexInit();
					FKexInitSent = true;
					FReceiveState = TSSHReceiveState.rsRecordHeaderWanted;
					FInBufferIndex = 0;
					FInBufferNeeded = 8;
					while (FInSpool != null && FInSpool.Length > 0 && FLastError == 0 && FInBufferNeeded > 0)
						DataAvailable();
					return;
				}
				if (FInBufferIndex >= 255)
				{
					DoError(SBSSHConstants.__Global.ERROR_SSH_INVALID_IDENTIFICATION_STRING);
					CloseByError("Invalid identification string");
				}
				else
					FInBufferNeeded = 255 - FInBufferIndex;
				return;
			}
			if (FReceiveState == TSSHReceiveState.rsRecordHeaderWanted)
			{
				FReceiveState = TSSHReceiveState.rsRecordWanted;
				SSH2ParseTransportLayerHeader(FInBuffer, FInBufferIndex);
				if (FInBufferNeeded <= 0 && FLastError == 0)
					AnalyseBuffer();
				return;
			}
			int MacSize = 0;
			if (FSSH2State == TSSH1State.stEncrypted)
			{
				MacSize = SBSSHConstants.__Global.SSH2MacDigestSizes[FSSH2Params.MacAlgorithmSC];
				int Rest = FInBufferIndex - FInBufferOffset - MacSize;
				bool Failed = Rest < 0 || !SSH2DecryptPacket(FInBuffer, FInBufferOffset, ref FInBuffer, FInBufferOffset, Rest);
				if (!Failed)
				{
					byte[] Mac = SBBufferUtils.__Global.CloneArray(FInBuffer, FInBufferIndex - MacSize, MacSize);
					Failed = !SSH2ValidateMAC(null, 0, 0, FInBuffer, 0, FInBufferIndex - MacSize, Mac);
				}
				if (Failed)
				{
					DoError(SBSSHConstants.__Global.ERROR_SSH_INVALID_MAC);
					CloseByError("Invalid MAC");
					return;
				}
			}
			FSSH2ServerSequenceNumber++;
			FTotalBytesReceived += FInBufferIndex;
			SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize - MacSize);
			FInBufferIndex = 0;
			FInBufferNeeded = FSSH2State == TSSH1State.stEncrypted ? Math.Max(8, FSSH2Params.EncSCBlockSize) : 8;
			FReceiveState = TSSHReceiveState.rsRecordHeaderWanted;
		}

		/// <summary>A packet is at Buffer[0..Size) without its padding and MAC: its message (from offset 5) goes to its handler.</summary>
		protected internal void SSH2ParseOnTransportLayer(byte[] Buffer, int Size)
		{
			byte[] P = SBBufferUtils.__Global.CloneArray(Buffer, 5, Size - 5);
			int Len = P.Length;
			if (Len == 0)
				return;
			switch (P[0])
			{
				case 1: SSH2ParseServerDisconnect(P, Len); break;
				case 2: case 3: break; // IGNORE, UNIMPLEMENTED
				case 4: SSH2ParseServerDebug(P, Len); break;
				case 6: SSH2ParseServerServiceAccept(P, Len); break;
				case 7: break; // EXT_INFO
				case 20: SSH2ParseServerKexInit(P, Len); break;
				case 21: SSH2ParseServerNewkeys(P, Len); break;
				case 31: SSH2ParseKexC25519Reply(P, Len); break;
				case 51: SSH2ParseServerUserauthFailure(P, Len); break;
				case 52: SSH2ParseServerUserauthSuccess(P, Len); break;
				case 53: SSH2ParseServerUserauthBanner(P, Len); break;
				case 60:
					if (FSSH2LastUserauthMethod == SBSSHConstants.__Global.SSH_AUTH_TYPE_PUBLICKEY)
						SSH2ParseServerUserauthPKOK(P, Len);
					else if (FSSH2LastUserauthMethod == SBSSHConstants.__Global.SSH_AUTH_TYPE_KEYBOARD)
						SSH2ParseServerUserauthInfoRequest(P, Len);
					else
						SSH2ParseServerUserauthPasswdChangeReq(P, Len);
					break;
				case 80: SSH2ParseServerGlobalRequest(P, Len); break;
				case 81: SSH2ParseServerRequestSuccess(P, Len); break;
				case 82: SSH2ParseServerRequestFailure(P, Len); break;
				case 90: SSH2ParseServerChannelOpen(P, Len); break;
				case 91: SSH2ParseServerChannelOpenConfirmation(P, Len); break;
				case 92: SSH2ParseServerChannelOpenFailure(P, Len); break;
				case 93: SSH2ParseServerChannelWindowAdjust(P, Len); break;
				case 94: SSH2ParseServerChannelData(P, Len); break;
				case 95: SSH2ParseServerChannelExtendedData(P, Len); break;
				case 96: SSH2ParseServerChannelEOF(P, Len); break;
				case 97: SSH2ParseServerChannelClose(P, Len); break;
				case 98: SSH2ParseServerChannelRequest(P, Len); break;
				case 99: SSH2ParseServerChannelSuccess(P, Len); break;
				case 100: SSH2ParseServerChannelFailure(P, Len); break;
				default:
					DoError(SBSSHConstants.__Global.ERROR_SSH_INVALID_MESSAGE_CODE);
					CloseByError("Unexpected message " + P[0]);
					break;
			}
		}

		/// <summary>The first name of ours (in preference order) that the server's list holds (RFC 4253 7.1), or -1.</summary>
		static int Choose(int[] Ours, string[] Names, string Theirs)
		{
			string[] List = Theirs.Split(',');
			if (Ours != null)
				foreach (int i in Ours)
					if (Names[i].Length > 0 && Array.IndexOf(List, Names[i]) >= 0)
						return i;
			return -1;
		}

		/// <summary>The server's KEXINIT: the algorithms are chosen and the key exchange starts.</summary>
		protected internal void SSH2ParseServerKexInit(byte[] Buffer, int Size)
		{
			string[] Lists = new string[10];
			try
			{
				SBBufferUtils.__Global.SBMove(Buffer, 1, FServerCookie, 0, 16);
				int Index = 17;
				for (int i = 0; i < 10; i++)
				{
					byte[] L = SBSSHUtils.__Global.ReadBuffer(Buffer, Index, Size);
					Lists[i] = SBUtils.__Global.StringOfBytes(L);
					Index += 4 + L.Length;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(SBSSHConstants.__Global.ERROR_SSH_INVALID_PACKET);
				CloseByError("Invalid packet");
				return;
			}
			FHandshakeParams.ServerKexInit = SBBufferUtils.__Global.CloneArray(Buffer, 0, Size);
			DoKexInitReceived(Lists);
			FPeerSupportsStrictKex = Array.IndexOf(Lists[0].Split(','), "kex-strict-s-v00@openssh.com") >= 0;
			FSSH2Params.KexAlgorithm = Choose(FSortedKexAlgorithms, SBSSHConstants.__Global.SSH2KexStrings, Lists[0]);
			FSSH2Params.ServerHostKeyAlgorithm = Choose(FSortedPublicKeyAlgorithms, SBSSHConstants.__Global.SSH2PublicStrings, Lists[1]);
			FSSH2Params.EncryptionAlgorithmCS = Choose(FSortedEncryptionAlgorithms, SBSSHConstants.__Global.SSH2CipherStrings, Lists[2]);
			FSSH2Params.EncryptionAlgorithmSC = Choose(FSortedRevEncryptionAlgorithms, SBSSHConstants.__Global.SSH2CipherStrings, Lists[3]);
			FSSH2Params.MacAlgorithmCS = Choose(FSortedMacAlgorithms, SBSSHConstants.__Global.SSH2MacStrings, Lists[4]);
			FSSH2Params.MacAlgorithmSC = Choose(FSortedRevMacAlgorithms, SBSSHConstants.__Global.SSH2MacStrings, Lists[5]);
			int[] Comp = { SBSSHConstants.__Global.SSH_CA_NONE };
			FSSH2Params.CompAlgorithmCS = Choose(Comp, SBSSHConstants.__Global.SSH2CompStrings, Lists[6]);
			FSSH2Params.CompAlgorithmSC = Choose(Comp, SBSSHConstants.__Global.SSH2CompStrings, Lists[7]);
			FEncryptionAlgorithmSC = FSSH2Params.EncryptionAlgorithmSC;
			FMacAlgorithmSC = FSSH2Params.MacAlgorithmSC;
			FCompressionAlgorithmCS = FSSH2Params.CompAlgorithmCS;
			FCompressionAlgorithmSC = FSSH2Params.CompAlgorithmSC;
			FPublicKeyAlgorithm = FSSH2Params.ServerHostKeyAlgorithm;
			if (FSSH2Params.KexAlgorithm < 0 || FSSH2Params.ServerHostKeyAlgorithm < 0 || FSSH2Params.EncryptionAlgorithmCS < 0 ||
				FSSH2Params.EncryptionAlgorithmSC < 0 || FSSH2Params.MacAlgorithmCS < 0 || FSSH2Params.MacAlgorithmSC < 0 ||
				FSSH2Params.CompAlgorithmCS < 0 || FSSH2Params.CompAlgorithmSC < 0)
			{
				DoError(SBSSHConstants.__Global.ERROR_SSH_KEY_EXCHANGE_FAILED);
				CloseByError("No common algorithms");
				return;
			}
			if (!FKexInitSent)
			{
				FRenegotiating = FSSH2State == TSSH1State.stEncrypted;
				SSH2SendKexInit();
				FKexInitSent = true;
			}
			if (FSSH2Params.KexAlgorithm == SBSSHConstants.__Global.SSH_KEX_CURVE25519)
			{
				FSSH2Params.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				SSH2KexC25519Generate();
				SSH2SendKexC25519Init();
			}
			else
			{
				DoError(SBSSHConstants.__Global.ERROR_SSH_KEY_EXCHANGE_FAILED);
				CloseByError("Key exchange " + SBSSHConstants.__Global.SSH2KexStrings[FSSH2Params.KexAlgorithm] + " is not supported");
			}
		}

		/// <summary>
		/// SSH_MSG_KEX_ECDH_REPLY of curve25519-sha256 (RFC 8731): the server's host key, its public value and its signature
		/// of the exchange hash H = HASH(V_C || V_S || I_C || I_S || K_S || Q_C || Q_S || K). The host key and signature are
		/// checked by ValidateKex; then the keys are derived and NEWKEYS sent.
		/// </summary>
		protected internal void SSH2ParseKexC25519Reply(byte[] Buffer, int Size)
		{
			byte[] HostKey, ServerPublic, Signature, HostAlg;
			try
			{
				HostKey = SBSSHUtils.__Global.ReadBuffer(Buffer, 1, Size);
				ServerPublic = SBSSHUtils.__Global.ReadBuffer(Buffer, 5 + HostKey.Length, Size);
				Signature = SBSSHUtils.__Global.ReadBuffer(Buffer, 9 + HostKey.Length + ServerPublic.Length, Size);
				HostAlg = SBSSHUtils.__Global.ReadBuffer(HostKey, 0, HostKey.Length);
				if (ServerPublic.Length != 32)
					throw new EElSSHError("Invalid curve25519 public value");
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(SBSSHConstants.__Global.ERROR_SSH_INVALID_PACKET);
				CloseByError("Invalid packet");
				return;
			}
			SSH2KexC25519Power(ServerPublic);
			FHandshakeParams.PubHostKey = SBSSHUtils.__Global.WriteString(HostKey, false);
			FKexKey = SBSSHUtils.__Global.WriteString(MPInt(FC25519Params.K), false);
			FKexHash = Hash(Str(FHandshakeParams.ClientVersionString), Str(FHandshakeParams.ServerVersionString),
				Str(FHandshakeParams.ClientKexInit), Str(FHandshakeParams.ServerKexInit), Str(HostKey),
				Str(FC25519Params.PublicKey), Str(ServerPublic), FKexKey);
			if (!ValidateKex(HostAlg, HostKey, null, Signature, FKexHash, 0x7104))
				return;
			FKexActive = false;
			if (FSSH2State == TSSH1State.stEncrypted)
				SSH2SendNewKeys();
			else
			{
				SSH2GenerateKeys(FKexKey, FKexHash, FKexHash.Length);
				SSH2SendNewKeys();
			}
		}

		static byte[] Str(byte[] B) { return SBSSHUtils.__Global.WriteString(B ?? new byte[0], false); }

		/// <summary>The mpint body of the unsigned big-endian X25519 result (RFC 8731 3.1: leading zeros dropped, a zero byte before a set top bit).</summary>
		static byte[] MPInt(byte[] X)
		{
			int i = 0;
			while (i < X.Length && X[i] == 0)
				i++;
			byte[] B = SBBufferUtils.__Global.CloneArray(X, i, X.Length - i);
			return (B.Length > 0 && B[0] >= 0x80) ? SBBufferUtils.__Global.SBConcatArrays(new byte[1], B) : B;
		}

		#endregion
	}
}
