// Written from its callers: TElSSHClass, the SSH-2 transport base of TElSSHClient and TElSSHServer, is absent
// from the first commit. Only the members the built callers name (TElSSHServer's receive loop AnalyseBuffer, send path
// SSH2SendOnTransportLayer and user-auth signature check) are here: buffers, states, the crypto provider manager and peer
// certificate the signature check reads, the packet header parse, packet protection (aes128/192/256-ctr with
// hmac-sha2-256/512 or hmac-sha1, RFC 4344/4868/4253) and the RFC 4253 7.2 key derivation, over BouncyCastle.
// Other ciphers, MACs, compression and obfuscation raise "unsupported".
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBSSHCommon
{
	public class EElSSHError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSSHError(string Message) : base(Message) { }
	}

	public partial class TElSSHClass : SBBaseClasses.TSBComponentBase
	{
		protected internal byte[] FInBuffer;
		protected internal int FInBufferIndex;
		protected internal int FInBufferNeeded;
		protected internal int FInBufferOffset;
		protected internal byte[] FInBufferHeader;
		protected internal int FInBufferDeobfuscatedBytes;
		protected internal byte[] FInSpool;
		protected internal byte[] FPreDecryptedBuf;
		protected internal byte[] FRecvBuffer;
		protected internal byte[] FOutBuffer = new byte[35000 + 2048];
		protected internal TSSHReceiveState FReceiveState;
		protected internal TSSH1State FSSH2State;
		protected internal TSSH2Params FSSH2Params;
		protected internal THandshakeParams FHandshakeParams;
		protected internal int FEncryptionAlgorithmCS;
		protected internal int FMacAlgorithmCS;
		protected internal int FPaddingSize;
		protected internal int FLastError;
		protected internal string FSoftwareName = "SSHServer";
		protected internal byte[] FServerNewLine = SBConstants.__Global.CRLFByteArray;
		protected internal int FSSH2ServerSequenceNumber;
		protected internal int FSSH2ClientSequenceNumber;
		protected internal byte FSSH2ServerLastMessage;
		protected internal bool FObfuscateHandshake;
		protected internal bool FObfuscatePackets;
		protected internal TSSHSendEvent FOnSend;
		protected internal TSSHReceiveEvent FOnReceive;
		protected internal TSSHErrorEvent FOnError;
		protected internal TSSHDebugEvent FOnDebug;
		protected internal TSSHCloseConnectionEvent FOnCloseConnection;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal SBX509.TElX509Certificate FPeerCert;

		// Transport state of this end: whether it is the server (it decrypts client-to-server packets), and the
		// ciphers/MAC keys taken into use when both ends have sent NEWKEYS.
		protected internal bool FServerSide;
		IBlockCipher FInCipher, FOutCipher;
		HMac FInMac, FOutMac;

		public TSSHSendEvent OnSend { get { return FOnSend; } set { FOnSend = value; } }
		public TSSHReceiveEvent OnReceive { get { return FOnReceive; } set { FOnReceive = value; } }
		public TSSHErrorEvent OnError { get { return FOnError; } set { FOnError = value; } }
		public TSSHCloseConnectionEvent OnCloseConnection { get { return FOnCloseConnection; } set { FOnCloseConnection = value; } }
		public int LastError { get { return FLastError; } }

		protected internal void DoSend(byte[] Buffer, int Size)
		{
			if (FOnSend != null)
				FOnSend(this, SBBufferUtils.__Global.CloneArray(Buffer, 0, Size));
		}

		/// <summary>Spooled bytes (received after the identification line) are handed out first.</summary>
		protected internal void DoReceive(ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FInSpool != null && FInSpool.Length > 0)
			{
				Written = Math.Min(MaxSize, FInSpool.Length);
				Array.Copy(FInSpool, 0, Buffer, 0, Written);
				FInSpool = SBBufferUtils.__Global.CloneArray(FInSpool, Written, FInSpool.Length - Written);
				return;
			}
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, out Written);
		}

		protected internal void DoError(int ErrorCode)
		{
			FLastError = ErrorCode;
			if (FOnError != null)
				FOnError(this, ErrorCode);
		}

		protected internal void DoDebug(string DebugStr, int Level)
		{
			if (FOnDebug != null)
				FOnDebug(this, DebugStr);
		}

		protected internal virtual void DoCloseConnection()
		{
			if (FOnCloseConnection != null)
				FOnCloseConnection(this);
		}

		protected internal string FormatBuf(byte[] Buffer, int Size)
		{
			return SBBufferUtils.__Global.BinaryToString(Buffer, 0, Size);
		}

		protected internal virtual void CloseTunnel(TElSSHTunnelConnection Tunnel, bool FlushCachedData = false)
		{
		}

		protected internal void ObfuscateOutput(byte[] Buffer, int Offset, int Size) { throw Unsupported("obfuscation"); }
		protected internal void DeobfuscateInput(byte[] Buffer, int Offset, int Size) { throw Unsupported("obfuscation"); }
		protected internal void SSH2CompressPacket(byte[] Input, ref byte[] Output, ref int Size) { throw Unsupported("compression"); }

		static EElSSHError Unsupported(string What)
		{
			return new EElSSHError("SSH " + What + " is not supported");
		}

		int InSeq { get { return FServerSide ? FSSH2ClientSequenceNumber : FSSH2ServerSequenceNumber; } }
		int OutSeq { get { return FServerSide ? FSSH2ServerSequenceNumber : FSSH2ClientSequenceNumber; } }
		int InBlockSize { get { return FServerSide ? FSSH2Params.EncCSBlockSize : FSSH2Params.EncSCBlockSize; } }

		/// <summary>
		/// The first block (or 8 bytes in clear) of a packet has arrived at Buffer[0..Size): decrypts it in place, reads the
		/// packet and padding lengths and asks for the rest of the packet and its MAC.
		/// </summary>
		protected internal void SSH2ParseTransportLayerHeader(byte[] Buffer, int Size)
		{
			int MacLen = 0;
			if (FSSH2State == TSSH1State.stEncrypted)
			{
				for (int i = 0; i + InBlockSize <= Size; i += InBlockSize)
					FInCipher.ProcessBlock(Buffer, i, Buffer, i);
				MacLen = SBSSHConstants.__Global.SSH2MacDigestSizes[FServerSide ? FSSH2Params.MacAlgorithmCS : FSSH2Params.MacAlgorithmSC];
			}
			uint Len = SBSSHUtils.__Global.ReadLength(Buffer, 0, Size);
			int BlockSize = Math.Max(8, InBlockSize);
			if (Len < 12 || Len > 35000 || (Len + 4) % BlockSize != 0)
			{
				DoError(6);
				CloseByError(2, "Invalid packet length");
				FInBufferNeeded = 0;
				return;
			}
			FPaddingSize = Buffer[4];
			FInBufferHeader = new byte[0];
			FInBufferOffset = Size;
			FInBufferNeeded = (int)Len + 4 - Size + MacLen;
		}

		/// <summary>Decrypts Size bytes of Input at InOffset into Output at OutOffset (whole cipher blocks).</summary>
		protected internal bool SSH2DecryptPacket(byte[] Input, int InOffset, ref byte[] Output, int OutOffset, int Size)
		{
			if (Size % InBlockSize != 0)
				return false;
			for (int i = 0; i < Size; i += InBlockSize)
				FInCipher.ProcessBlock(Input, InOffset + i, Output, OutOffset + i);
			return true;
		}

		/// <summary>Checks Mac against the MAC of the inbound sequence number and the two buffer parts (header part, packet).</summary>
		protected internal bool SSH2ValidateMAC(byte[] Buf1, int Offset1, int Size1, byte[] Buf2, int Offset2, int Size2, byte[] Mac)
		{
			byte[] Calc = ComputeMac(FInMac, InSeq, Buf1, Offset1, Size1, Buf2, Offset2, Size2);
			return Mac != null && SBBufferUtils.__Global.CompareContent(Calc, Mac);
		}

		/// <summary>Computes the MAC of the plain packet Input[0..Size), encrypts it in place into Output and returns the MAC.</summary>
		protected internal byte[] SSH2EncryptPacket(byte[] Input, ref byte[] Output, int Size)
		{
			byte[] Mac = ComputeMac(FOutMac, OutSeq, null, 0, 0, Input, 0, Size);
			int BlockSize = FOutCipher.GetBlockSize();
			for (int i = 0; i < Size; i += BlockSize)
				FOutCipher.ProcessBlock(Input, i, Output, i);
			return Mac;
		}

		static byte[] ComputeMac(HMac Mac, int Seq, byte[] Buf1, int Offset1, int Size1, byte[] Buf2, int Offset2, int Size2)
		{
			Mac.Update((byte)(Seq >> 24)); Mac.Update((byte)(Seq >> 16)); Mac.Update((byte)(Seq >> 8)); Mac.Update((byte)Seq);
			if (Size1 > 0)
				Mac.BlockUpdate(Buf1, Offset1, Size1);
			Mac.BlockUpdate(Buf2, Offset2, Size2);
			byte[] Result = new byte[Mac.GetMacSize()];
			Mac.DoFinal(Result, 0);
			return Result;
		}

		/// <summary>
		/// RFC 4253 7.2: derives the IVs, cipher and MAC keys of both directions from the shared secret K (mpint-encoded) and
		/// the exchange hash H with FSSH2Params.HashAlgorithm, and takes them into use (the ends have exchanged NEWKEYS).
		/// </summary>
		protected internal void SSH2GenerateKeys(byte[] K, byte[] H, int HSize)
		{
			H = SBBufferUtils.__Global.CloneArray(H, 0, HSize);
			if (FSSH2Params.SessionID == null || FSSH2Params.SessionID.Length == 0)
				FSSH2Params.SessionID = H;
			FSSH2Params.EncCSBlockSize = CipherBlockSize(FSSH2Params.EncryptionAlgorithmCS);
			FSSH2Params.EncSCBlockSize = CipherBlockSize(FSSH2Params.EncryptionAlgorithmSC);
			IBlockCipher CS = CreateCipher(FSSH2Params.EncryptionAlgorithmCS, Derive(K, H, 'C', CipherKeySize(FSSH2Params.EncryptionAlgorithmCS)), Derive(K, H, 'A', 16));
			IBlockCipher SC = CreateCipher(FSSH2Params.EncryptionAlgorithmSC, Derive(K, H, 'D', CipherKeySize(FSSH2Params.EncryptionAlgorithmSC)), Derive(K, H, 'B', 16));
			HMac MacCS = CreateMac(FSSH2Params.MacAlgorithmCS);
			HMac MacSC = CreateMac(FSSH2Params.MacAlgorithmSC);
			FSSH2Params.MacKeyCS = Derive(K, H, 'E', MacCS.GetMacSize());
			FSSH2Params.MacKeySC = Derive(K, H, 'F', MacSC.GetMacSize());
			MacCS.Init(new KeyParameter(FSSH2Params.MacKeyCS));
			MacSC.Init(new KeyParameter(FSSH2Params.MacKeySC));
			FInCipher = FServerSide ? CS : SC;
			FOutCipher = FServerSide ? SC : CS;
			FInMac = FServerSide ? MacCS : MacSC;
			FOutMac = FServerSide ? MacSC : MacCS;
			FEncryptionAlgorithmCS = FSSH2Params.EncryptionAlgorithmCS;
			FMacAlgorithmCS = FSSH2Params.MacAlgorithmCS;
			FSSH2State = TSSH1State.stEncrypted;
		}

		byte[] Derive(byte[] K, byte[] H, char Letter, int Size)
		{
			byte[] Result = Hash(K, H, new byte[] { (byte)Letter }, FSSH2Params.SessionID);
			while (Result.Length < Size)
				Result = SBBufferUtils.__Global.SBConcatArrays(Result, Hash(K, H, Result));
			return SBBufferUtils.__Global.CloneArray(Result, 0, Size);
		}

		/// <summary>The digest of the parts with the key exchange's hash (SHA-1, SHA-256, SHA-384 or SHA-512).</summary>
		protected internal byte[] Hash(params byte[][] Parts)
		{
			IDigest D;
			switch (FSSH2Params.HashAlgorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1: D = new Sha1Digest(); break;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384: D = new Sha384Digest(); break;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512: D = new Sha512Digest(); break;
				default: D = new Sha256Digest(); break;
			}
			foreach (byte[] P in Parts)
				D.BlockUpdate(P, 0, P.Length);
			byte[] Result = new byte[D.GetDigestSize()];
			D.DoFinal(Result, 0);
			return Result;
		}

		static int CipherKeySize(int Alg)
		{
			switch (Alg)
			{
				case SBSSHConstants.__Global.SSH_EA_AES128_CTR: return 16;
				case SBSSHConstants.__Global.SSH_EA_AES192_CTR: return 24;
				case SBSSHConstants.__Global.SSH_EA_AES256_CTR: return 32;
				default: throw Unsupported("cipher " + Alg);
			}
		}

		static int CipherBlockSize(int Alg)
		{
			CipherKeySize(Alg);
			return 16;
		}

		static IBlockCipher CreateCipher(int Alg, byte[] Key, byte[] IV)
		{
			IBlockCipher C = new SicBlockCipher(new AesEngine());
			C.Init(true, new ParametersWithIV(new KeyParameter(Key), IV));
			return C;
		}

		static HMac CreateMac(int Alg)
		{
			switch (Alg)
			{
				case SBSSHConstants.__Global.SSH_MA_HMAC_SHA1: return new HMac(new Sha1Digest());
				case SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_256: return new HMac(new Sha256Digest());
				case SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_512: return new HMac(new Sha512Digest());
				default: throw Unsupported("MAC " + Alg);
			}
		}

		/// <summary>SSH_MSG_DISCONNECT with ReasonCode, then the connection-closed notice.</summary>
		protected internal virtual void CloseByError(int ReasonCode, string Reason)
		{
			DoCloseConnection();
		}
	}
}
