// Written from its callers: the members of TElSSHServer that the first-commit receive loop (AnalyseBuffer),
// send path (SSH2SendOnTransportLayer), identification line and channel close (SSH2CloseTunnel) call and that are absent
// from the first commit: the constructor and public events, Open/DataAvailable (as TElSSHClient's), the client
// identification line, KEXINIT, the packet dispatcher with the curve25519-sha256 key exchange (RFC 8731) signed by the
// host key, the ssh-userauth service with "password" and "publickey" (RFC 4252; the signature checked by the first-commit
// SSH2ValidateUserauthSignature), and "session" channels running "exec" requests with window flow control (RFC 4254).
// Other key exchanges, user-auth methods and channel types are refused as RFC 4253/4254 describe.
using System;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using SBSSHCommon;
using SBSSHKeyStorage;

namespace SBSSHServer
{
	public static class __Global
	{
		public static int Max(int A, int B) { return Math.Max(A, B); }
	}

	public class TElSSHServerTunnelConnection : TElSSHTunnelConnection
	{
		protected internal bool ReturnExitStatus;
		protected internal bool ReturnExitSignal;
		protected internal bool CloseWhenDataIsSent;

		/// <summary>A set exit status is sent when the channel is closed.</summary>
		protected internal override void SetExitStatus(int Value)
		{
			base.SetExitStatus(Value);
			ReturnExitStatus = true;
		}

		public override void SendData(byte[] Buffer)
		{
			((TElSSHServer)FParent).SSH2SendChannelData(this, Buffer);
		}
	}

	public class TElSSHServerAdditionalSettings
	{
	}

	public partial class TElSSHServer
	{
		byte[] FKexSecret, FKexExchangeHash;
		TElSSHKey FHostKey;
		byte[] FHostKeyAlgorithm;
		string FUsername;
		int FNextChannel;
		readonly System.Collections.Generic.Dictionary<int, TElSSHServerTunnelConnection> FChannels = new System.Collections.Generic.Dictionary<int, TElSSHServerTunnelConnection>();

		public TElSSHServer()
		{
			FServerSide = true;
			FKexKeyStorage = null;
			FServerState = TSSHServerState.ssBefore;
		}

		public TElSSHCustomKeyStorage KeyStorage { get { return FKexKeyStorage; } set { FKexKeyStorage = value; } }
		public TSSHAuthPasswordEvent OnAuthPassword { get { return FOnAuthPassword; } set { FOnAuthPassword = value; } }
		public TSSHAuthPublicKeyEvent OnAuthPublicKey { get { return FOnAuthPublicKey; } set { FOnAuthPublicKey = value; } }
		public TSSHAuthenticationSucceededEvent OnAuthSucceeded { get { return FOnAuthSucceeded; } set { FOnAuthSucceeded = value; } }
		public TSSHAuthenticationFailedEvent OnAuthFailed { get { return FOnAuthFailed; } set { FOnAuthFailed = value; } }
		public TSSHOpenCommandEvent OnOpenCommand { get { return FOnOpenCommand; } set { FOnOpenCommand = value; } }
		public string Username { get { return FUsername; } }
		public string ClientSoftwareName { get { return SBUtils.__Global.StringOfBytes(FClientSoftwareName); } }

		/// <summary>Starts the session: sends the identification line and waits for the client's.</summary>
		public void Open()
		{
			FLastError = 0;
			FSSH2State = TSSH1State.stNotEncrypted;
			FInBufferIndex = 0;
			FInBufferNeeded = 255;
			SendIdentificationString();
		}

		/// <summary>Reads what OnReceive gives (at most what the current step needs) and analyses it.</summary>
		public void DataAvailable()
		{
			if (FInBufferNeeded <= 0)
				return;
			if (FInBuffer == null || FInBuffer.Length < FInBufferNeeded + FInBufferIndex)
				Array.Resize(ref FInBuffer, FInBufferNeeded + FInBufferIndex);
			if (FRecvBuffer == null || FRecvBuffer.Length < FInBufferNeeded)
				FRecvBuffer = new byte[FInBufferNeeded];
			int BytesReceived;
			DoReceive(ref FRecvBuffer, FInBufferNeeded, out BytesReceived);
			if (BytesReceived <= 0)
				return;
			Array.Copy(FRecvBuffer, 0, FInBuffer, FInBufferIndex, BytesReceived);
			FInBufferIndex += BytesReceived;
			FInBufferNeeded -= BytesReceived;
			if (FInBufferNeeded <= 0 || FServerState == TSSHServerState.ssIdentificationLineSent)
				AnalyseBuffer();
		}

		/// <summary>The user-auth key's type does not match the named algorithm (caught by SSH2ValidateUserauthSignature: refused).</summary>
		void dng(ref AuthContext V)
		{
			throw new EElSSHError("The key does not match the algorithm");
		}

		/// <summary>The user-auth signature is malformed or invalid (caught by SSH2ValidateUserauthSignature: refused).</summary>
		void dnh(ref AuthContext V)
		{
			throw new EElSSHError("Invalid signature");
		}

		/// <summary>No user-auth handler is registered.</summary>
		protected internal TElSSHAuthHandler GetAuthHandler(int Index)
		{
			return null;
		}

		/// <summary>Whether a certificate's key algorithm is an EC one.</summary>
		protected internal bool ECDSACheckAlgorithm(int Algorithm)
		{
			return Algorithm == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC;
		}

		/// <summary>Obfuscated handshakes are not supported (the obfuscation flags stay off).</summary>
		protected internal void ParseObfuscationSeed()
		{
			throw new EElSSHError("SSH obfuscation is not supported");
		}

		protected internal void ParseClientIdentificationString(byte[] Buffer, int Size)
		{
			FHandshakeParams.ClientVersionString = SBBufferUtils.__Global.CloneArray(Buffer, 0, Size);
			if (Size < 8 || SBStrUtils.__Global.MemPos(SBSSHConstants.__Global.SSH_20_IDENTIFIER, 8, Buffer, 8) != 0)
			{
				DoError(1);
				CloseByError(8, "Unsupported protocol version");
				return;
			}
			FClientSoftwareName = SBBufferUtils.__Global.CloneArray(Buffer, 8, Size - 8);
		}

		static byte[] Str(string S) { return SBSSHUtils.__Global.WriteString(SBUtils.__Global.BytesOfString(S), false); }
		static byte[] Str(byte[] B) { return SBSSHUtils.__Global.WriteString(B, false); }
		static byte[] U32(int V) { return SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)V); }

		/// <summary>Sends one message: its payload is placed at FOutBuffer[5] and framed by SSH2SendOnTransportLayer.</summary>
		protected internal void SSH2SendMessage(params byte[][] Parts)
		{
			int Size = 0;
			foreach (byte[] P in Parts)
			{
				Array.Copy(P, 0, FOutBuffer, 5 + Size, P.Length);
				Size += P.Length;
			}
			SSH2SendOnTransportLayer(Size);
		}

		protected internal void SSH2SendKexInit()
		{
			if (FKexKeyStorage == null || FKexKeyStorage.Count == 0)
			{
				DoError(3);
				CloseByError(3, "No host key");
				return;
			}
			FHostKey = FKexKeyStorage[0];
			byte[] Sig = null;
			if (FHostKey.Sign(new byte[0], ref Sig) != 0)
			{
				DoError(3);
				CloseByError(3, "The host key cannot sign");
				return;
			}
			FHostKeyAlgorithm = SBSSHUtils.__Global.ReadBuffer(Sig, 0, Sig.Length);
			string Ciphers = SBSSHConstants.__Global.SSH2CipherStrings[SBSSHConstants.__Global.SSH_EA_AES128_CTR] + "," +
				SBSSHConstants.__Global.SSH2CipherStrings[SBSSHConstants.__Global.SSH_EA_AES192_CTR] + "," +
				SBSSHConstants.__Global.SSH2CipherStrings[SBSSHConstants.__Global.SSH_EA_AES256_CTR];
			string Macs = SBSSHConstants.__Global.SSH2MacStrings[SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_256] + "," +
				SBSSHConstants.__Global.SSH2MacStrings[SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_512] + "," +
				SBSSHConstants.__Global.SSH2MacStrings[SBSSHConstants.__Global.SSH_MA_HMAC_SHA1];
			byte[] Cookie = new byte[16];
			new SecureRandom().NextBytes(Cookie);
			byte[] Payload = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] {
				new byte[] { 20 }, Cookie, Str(KexCurve25519 + "," + KexCurve25519LibSSH), Str(FHostKeyAlgorithm), Str(Ciphers), Str(Ciphers),
				Str(Macs), Str(Macs), Str("none"), Str("none"), Str(""), Str(""), new byte[] { 0 }, U32(0) });
			FHandshakeParams.ServerKexInit = Payload;
			FKexInitSent = true;
			SSH2SendMessage(Payload);
		}

		const string KexCurve25519 = "curve25519-sha256", KexCurve25519LibSSH = "curve25519-sha256@libssh.org";

		/// <summary>The first name of the client's list the server also offers (RFC 4253 7.1), or null.</summary>
		static string Choose(string ClientList, string ServerList)
		{
			string[] Ours = ServerList.Split(',');
			foreach (string Name in ClientList.Split(','))
				if (Array.IndexOf(Ours, Name) >= 0)
					return Name;
			return null;
		}

		/// <summary>
		/// A decrypted packet is at Buffer[0..Size): its payload starts at 5. Dispatches it by message number; counts the
		/// inbound sequence number.
		/// </summary>
		protected internal void SSH2ParseOnTransportLayer(byte[] Buffer, int Size)
		{
			byte[] P = SBBufferUtils.__Global.CloneArray(Buffer, 5, Size - 5);
			FSSH2ClientSequenceNumber++;
			try
			{
				switch (P[0])
				{
					case 1: DoCloseConnection(); break; // DISCONNECT
					case 2: case 4: break; // IGNORE, DEBUG
					case 20: SSH2ParseClientKexInit(P); break;
					case 30: SSH2ParseKexECDHInit(P); break;
					case 21: SSH2GenerateKeys(FKexSecret, FKexExchangeHash, FKexExchangeHash.Length); break; // NEWKEYS
					case 5: SSH2ParseServiceRequest(P); break;
					case 50: SSH2ParseUserauthRequest(P); break;
					case 90: SSH2ParseChannelOpen(P); break;
					case 98: SSH2ParseChannelRequest(P); break;
					case 94: Channel(P).DoData(SBSSHUtils.__Global.ReadBuffer(P, 5, P.Length)); break;
					case 93: SSH2ParseChannelWindowAdjust(P); break;
					case 96: SSH2ParseChannelEOF(P); break; // CHANNEL_EOF
					case 97: SSH2ParseChannelClose(P); break;
					default:
						SSH2SendMessage(new byte[] { 3 }, U32(FSSH2ClientSequenceNumber - 1)); // UNIMPLEMENTED
						break;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				DoError(6);
				CloseByError(2, "Invalid packet");
			}
		}

		void SSH2ParseClientKexInit(byte[] P)
		{
			FHandshakeParams.ClientKexInit = P;
			string[] Lists = new string[10];
			int Index = 17;
			for (int i = 0; i < 10; i++)
			{
				byte[] L = SBSSHUtils.__Global.ReadBuffer(P, Index, P.Length);
				Lists[i] = SBUtils.__Global.StringOfBytes(L);
				Index += 4 + L.Length;
			}
			string Kex = Choose(Lists[0], KexCurve25519 + "," + KexCurve25519LibSSH);
			string HostKey = Choose(Lists[1], SBUtils.__Global.StringOfBytes(FHostKeyAlgorithm));
			int EncCS = Array.IndexOf(SBSSHConstants.__Global.SSH2CipherStrings, Choose(Lists[2], "aes128-ctr,aes192-ctr,aes256-ctr"));
			int EncSC = Array.IndexOf(SBSSHConstants.__Global.SSH2CipherStrings, Choose(Lists[3], "aes128-ctr,aes192-ctr,aes256-ctr"));
			int MacCS = Array.IndexOf(SBSSHConstants.__Global.SSH2MacStrings, Choose(Lists[4], "hmac-sha2-256,hmac-sha2-512,hmac-sha1"));
			int MacSC = Array.IndexOf(SBSSHConstants.__Global.SSH2MacStrings, Choose(Lists[5], "hmac-sha2-256,hmac-sha2-512,hmac-sha1"));
			if (Kex == null || HostKey == null || EncCS < 0 || EncSC < 0 || MacCS < 0 || MacSC < 0 || Choose(Lists[6], "none") == null || Choose(Lists[7], "none") == null)
			{
				DoError(3);
				CloseByError(3, "No common algorithms");
				return;
			}
			FSSH2Params.KexAlgorithm = SBSSHConstants.__Global.SSH_KEX_CURVE25519;
			FSSH2Params.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			FSSH2Params.EncryptionAlgorithmCS = EncCS;
			FSSH2Params.EncryptionAlgorithmSC = EncSC;
			FSSH2Params.MacAlgorithmCS = MacCS;
			FSSH2Params.MacAlgorithmSC = MacSC;
			FSSH2Params.CompAlgorithmCS = FSSH2Params.CompAlgorithmSC = SBSSHConstants.__Global.SSH_CA_NONE;
		}

		/// <summary>curve25519-sha256 (RFC 8731): the reply carries the host key, the server's share and the host key's signature of H.</summary>
		void SSH2ParseKexECDHInit(byte[] P)
		{
			byte[] QC = SBSSHUtils.__Global.ReadBuffer(P, 1, P.Length);
			if (QC.Length != 32)
			{
				DoError(6);
				CloseByError(3, "Invalid key exchange value");
				return;
			}
			var Priv = new X25519PrivateKeyParameters(new SecureRandom());
			byte[] QS = Priv.GeneratePublicKey().GetEncoded();
			byte[] Shared = new byte[32];
			Priv.GenerateSecret(new X25519PublicKeyParameters(QC, 0), Shared, 0);
			FKexSecret = SBSSHUtils.__Global.WriteSSH2MPInt(Shared, Shared.Length);
			byte[] KS = FHostKey.GetPublicKeyBlob();
			FKexExchangeHash = Hash(Str(FHandshakeParams.ClientVersionString), Str(FHandshakeParams.ServerVersionString),
				Str(FHandshakeParams.ClientKexInit), Str(FHandshakeParams.ServerKexInit), Str(KS), Str(QC), Str(QS), FKexSecret);
			byte[] Sig = null;
			FHostKey.Sign(FKexExchangeHash, ref Sig);
			SSH2SendMessage(new byte[] { 31 }, Str(KS), Str(QS), Str(Sig));
			SSH2SendMessage(new byte[] { 21 }); // NEWKEYS
		}

		void SSH2ParseServiceRequest(byte[] P)
		{
			string Service = SBSSHUtils.__Global.ReadString(P, 1, P.Length);
			if (Service != "ssh-userauth")
			{
				CloseByError(7, "Service not available");
				return;
			}
			FActiveService = TSSHServerProtService.spsAuth;
			SSH2SendMessage(new byte[] { 6 }, Str(Service));
		}

		void SSH2ParseUserauthRequest(byte[] P)
		{
			if (FActiveService != TSSHServerProtService.spsAuth)
				return;
			int Index = 1;
			byte[] User = SBSSHUtils.__Global.ReadBuffer(P, Index, P.Length); Index += 4 + User.Length;
			byte[] Service = SBSSHUtils.__Global.ReadBuffer(P, Index, P.Length); Index += 4 + Service.Length;
			string Method = SBSSHUtils.__Global.ReadString(P, Index, P.Length); Index += 4 + SBUtils.__Global.BytesOfString(Method).Length;
			FUsername = SBStrUtils.__Global.UTF8ToStr(User);
			bool Accept = false, ForceChange = false;
			if (Method == "password" && !SBSSHUtils.__Global.ReadBoolean(P, Index, P.Length) && FOnAuthPassword != null)
			{
				string Password = SBSSHUtils.__Global.ReadString(P, Index + 1, P.Length);
				FOnAuthPassword(this, FUsername, Password, ref Accept, ref ForceChange);
				if (!Accept && FOnAuthFailed != null)
					FOnAuthFailed(this, SBSSHConstants.__Global.SSH_AUTH_TYPE_PASSWORD);
			}
			else if (Method == "publickey" && FOnAuthPublicKey != null)
			{
				bool Signed = SBSSHUtils.__Global.ReadBoolean(P, Index, P.Length);
				byte[] Alg = SBSSHUtils.__Global.ReadBuffer(P, Index + 1, P.Length);
				byte[] Blob = SBSSHUtils.__Global.ReadBuffer(P, Index + 5 + Alg.Length, P.Length);
				var Key = new TElSSHKey();
				if (Key.LoadPublicKeyFromWire(Blob, Blob.Length))
					FOnAuthPublicKey(this, FUsername, Key, ref Accept);
				if (Accept && !Signed)
				{
					SSH2SendMessage(new byte[] { 60 }, Str(Alg), Str(Blob)); // USERAUTH_PK_OK
					return;
				}
				if (Accept)
				{
					byte[] Signature = SBSSHUtils.__Global.ReadBuffer(P, Index + 9 + Alg.Length + Blob.Length, P.Length);
					Accept = SSH2ValidateUserauthSignature(User, Service, Alg, Blob, Signature, null, null, true);
				}
				if (!Accept && FOnAuthFailed != null)
					FOnAuthFailed(this, SBSSHConstants.__Global.SSH_AUTH_TYPE_PUBLICKEY);
			}
			if (Accept && !ForceChange)
			{
				FActiveService = TSSHServerProtService.spsConn;
				SSH2SendMessage(new byte[] { 52 }); // USERAUTH_SUCCESS
				if (FOnAuthSucceeded != null)
					FOnAuthSucceeded(this, Method == "password" ? SBSSHConstants.__Global.SSH_AUTH_TYPE_PASSWORD : SBSSHConstants.__Global.SSH_AUTH_TYPE_PUBLICKEY);
			}
			else
				SSH2SendMessage(new byte[] { 51 }, Str("publickey,password"), new byte[] { 0 }); // USERAUTH_FAILURE
		}

		TElSSHServerTunnelConnection Channel(byte[] P)
		{
			return FChannels[(int)SBSSHUtils.__Global.ReadLength(P, 1, P.Length)];
		}

		void SSH2ParseChannelOpen(byte[] P)
		{
			string Type = SBSSHUtils.__Global.ReadString(P, 1, P.Length);
			int Index = 1 + 4 + SBUtils.__Global.BytesOfString(Type).Length;
			int Remote = (int)SBSSHUtils.__Global.ReadLength(P, Index, P.Length);
			if (FActiveService != TSSHServerProtService.spsConn || Type != "session")
			{
				SSH2SendMessage(new byte[] { 92 }, U32(Remote), U32(3), Str("Unknown channel type"), Str("")); // OPEN_FAILURE
				return;
			}
			var Conn = new TElSSHServerTunnelConnection();
			Conn.FParent = this;
			Conn.FLocalChannel = FNextChannel++;
			Conn.FRemoteChannel = Remote;
			Conn.FWindowSize = SBSSHUtils.__Global.ReadLength(P, Index + 4, P.Length);
			Conn.FMaxPacketSize = (int)SBSSHUtils.__Global.ReadLength(P, Index + 8, P.Length);
			FChannels[Conn.FLocalChannel] = Conn;
			SSH2SendMessage(new byte[] { 91 }, U32(Remote), U32(Conn.FLocalChannel), U32(0x200000), U32(0x8000));
		}

		void SSH2ParseChannelRequest(byte[] P)
		{
			TElSSHServerTunnelConnection Conn = Channel(P);
			string Request = SBSSHUtils.__Global.ReadString(P, 5, P.Length);
			int Index = 5 + 4 + SBUtils.__Global.BytesOfString(Request).Length;
			bool WantReply = SBSSHUtils.__Global.ReadBoolean(P, Index, P.Length);
			if (Request == "subsystem") { SSH2ParseSubsystemRequest(Conn, P, Index, WantReply); return; }
			bool Accepted = Request == "exec" && FOnOpenCommand != null;
			string Command = Accepted ? SBSSHUtils.__Global.ReadString(P, Index + 1, P.Length) : null;
			if (Accepted && FOnBeforeOpenCommand != null)
				FOnBeforeOpenCommand(this, Conn, ref Command, ref Accepted);
			if (WantReply)
				SSH2SendMessage(new byte[] { (byte)(Accepted ? 99 : 100) }, U32(Conn.RemoteChannel));
			if (Accepted)
				FOnOpenCommand(this, Conn, Command);
		}

		void SSH2ParseChannelClose(byte[] P)
		{
			TElSSHServerTunnelConnection Conn = Channel(P);
			FChannels.Remove(Conn.LocalChannel);
			if (!Conn.LocalChannelClosed)
			{
				Conn.LocalChannelClosed = true;
				SSH2SendChannelClose(Conn.RemoteChannel);
			}
		}

		/// <summary>
		/// Channel data: what the peer's window and maximum packet size allow is sent, the rest waits in the connection's
		/// window buffer until a WINDOW_ADJUST (SSH2CloseTunnel defers a flushing close while it holds data).
		/// </summary>
		protected internal void SSH2SendChannelData(TElSSHServerTunnelConnection Conn, byte[] Data)
		{
			int Held = Conn.GetWindowBufferLength();
			Conn.SetWindowBufferLength(Held + Data.Length);
			Array.Copy(Data, 0, Conn.FWindowBuffer, Held, Data.Length);
			SSH2FlushChannelData(Conn);
		}

		void SSH2FlushChannelData(TElSSHServerTunnelConnection Conn)
		{
			int Offset = 0, Held = Conn.GetWindowBufferLength();
			while (Offset < Held && Conn.FWindowSize > 0)
			{
				int Chunk = Math.Min(Math.Min(Held - Offset, Conn.FMaxPacketSize), (int)Math.Min(Conn.FWindowSize, 32768u));
				SSH2SendMessage(new byte[] { 94 }, U32(Conn.RemoteChannel), Str(SBBufferUtils.__Global.CloneArray(Conn.FWindowBuffer, Offset, Chunk)));
				Conn.FWindowSize -= (uint)Chunk;
				Offset += Chunk;
			}
			Array.Copy(Conn.FWindowBuffer, Offset, Conn.FWindowBuffer, 0, Held - Offset);
			Conn.SetWindowBufferLength(Held - Offset);
			if (Held - Offset == 0 && Conn.CloseWhenDataIsSent && !Conn.LocalChannelClosed)
				SSH2CloseTunnel(Conn, false);
		}

		void SSH2ParseChannelWindowAdjust(byte[] P)
		{
			TElSSHServerTunnelConnection Conn = Channel(P);
			Conn.FWindowSize += SBSSHUtils.__Global.ReadLength(P, 5, P.Length);
			SSH2FlushChannelData(Conn);
		}

		protected internal void SSH2SendChannelExitStatus(int RemoteChannel, int ExitStatus)
		{
			SSH2SendMessage(new byte[] { 98 }, U32(RemoteChannel), Str("exit-status"), new byte[] { 0 }, U32(ExitStatus));
		}

		protected internal void SSH2SendChannelExitSignal(int RemoteChannel, string Signal, string Message, bool CoreDumped)
		{
			SSH2SendMessage(new byte[] { 98 }, U32(RemoteChannel), Str("exit-signal"), new byte[] { 0 }, Str(Signal ?? ""),
				SBSSHUtils.__Global.WriteBoolean(CoreDumped), Str(SBStrUtils.__Global.StrToUTF8(Message ?? "")), Str(""));
		}

		protected internal void SSH2SendChannelEOF(int RemoteChannel)
		{
			SSH2SendMessage(new byte[] { 96 }, U32(RemoteChannel));
		}

		protected internal void SSH2SendChannelClose(int RemoteChannel)
		{
			SSH2SendMessage(new byte[] { 97 }, U32(RemoteChannel));
		}

		/// <summary>SSH_MSG_DISCONNECT with the reason (RFC 4253 11.1), then the connection is reported closed.</summary>
		protected internal override void CloseByError(int ReasonCode, string Reason)
		{
			try
			{
				SSH2SendMessage(new byte[] { 1 }, U32(ReasonCode), Str(Reason), Str(""));
			}
			finally
			{
				FInBufferNeeded = 0;
				DoCloseConnection();
			}
		}
	}
}
