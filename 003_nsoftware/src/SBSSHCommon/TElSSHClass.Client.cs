// Written from its callers: the members of the absent SSH transport base TElSSHClass that the first-commit
// client TElSSHClient (SBSSHClient) overrides or reads. Additive partial of SBSSHCommon/TElSSHClass.cs.
using System;

namespace SBSSHCommon
{
	public partial class TElSSHClass
	{
		protected internal virtual byte[] WriteKexAlgorithms(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteServerHostKeyAlgorithms(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteEncAlgorithmsCS(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteEncAlgorithmsSC(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteMACAlgorithmsCS(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteMACAlgorithmsSC(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteCompAlgorithmsCS(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteCompAlgorithmsSC(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteLanguagesCS(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }
		protected internal virtual byte[] WriteLanguagesSC(bool WriteLen) { return SBUtils.__Global.EmptyArray(); }

		protected internal virtual void SendTunnelData(int RemoteChannel, byte[] Buffer, int Offset, int Size) { }
		protected internal virtual void SendTunnelSignal(int RemoteChannel, byte[] Signal) { }
		protected internal virtual void SendTunnelEOF(int RemoteChannel) { }
		protected internal virtual void SendTerminalResize(int RemoteChannel, int Cols, int Rows, int Width, int Height) { }
		protected internal virtual void ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data = null, TElCustomSSHTunnelParams Params = null) { }
		protected internal virtual void CancelTunnel(TElCustomSSHTunnel Tunnel) { }
		protected internal virtual void DoTunnelOpen(TElSSHTunnelConnection Connection) { }
		public virtual void RenegotiateCiphers() { }
		/// <summary>Ends the session: the connection is reported closed once.</summary>
		public virtual void Close(bool Forced = false)
		{
			FActive = false;
			DoCloseConnection();
		}

		protected internal string FUserName = "";
		protected internal string FPassword = "";
		protected internal TElSSHTunnelList FTunnelList;
		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage FTrustedKeys;
		protected internal SBSSHKeyStorage.TElSSHKey FServerKey = new SBSSHKeyStorage.TElSSHKey();
		public virtual string UserName { get { return FUserName; } set { FUserName = value; } }
		public virtual string Password { get { return FPassword; } set { FPassword = value; } }
		public virtual TElSSHTunnelList TunnelList { get { return FTunnelList; } set { FTunnelList = value; } }
		public virtual SBSSHKeyStorage.TElSSHCustomKeyStorage TrustedKeys { get { return FTrustedKeys; } set { FTrustedKeys = value; } }
		public virtual SBSSHKeyStorage.TElSSHKey ServerKey { get { return FServerKey; } }
		/// <summary>The client's user keys (public-key authentication) and the methods it may use (SSH_AUTH_TYPE_ bits).</summary>
		public SBSSHKeyStorage.TElSSHCustomKeyStorage KeyStorage { get { return FKeyStorage; } set { FKeyStorage = value; } }
		public int AuthenticationTypes { get { return FAuthenticationTypes; } set { FAuthenticationTypes = value; } }
		public bool CloseIfNoActiveTunnels { get { return FCloseIfNoActiveTunnels; } set { FCloseIfNoActiveTunnels = value; } }
		/// <summary>Text (user names, commands) in UTF-8: held (the client encodes in UTF-8).</summary>
		public bool UseUTF8 { get; set; } = true;
		public long TotalBytesSent { get { return FTotalBytesSent; } }
		public long TotalBytesReceived { get { return FTotalBytesReceived; } }

		protected internal TSSHKeyValidateEvent FOnKeyValidate;
		protected internal SBTypes.TNotifyEvent FObribeMexationSuccess;
		protected internal TSSHAuthenticationFailedEvent FObribeMexationFailed;
		protected internal TSSHAuthenticationKeyboardEvent FObribeMexationKeyboard;
		protected internal TSSHAuthenticationStartEvent FObribeMexationStart;
		protected internal TSSHAuthenticationAttemptEvent FObribeMexationAttempt;
		protected internal TSSHBannerEvent FOnBanner;
		protected internal TSSHOpenConnectionEvent FOnOpenConnection;
		public virtual event TSSHKeyValidateEvent OnKeyValidate { add { FOnKeyValidate += value; } remove { FOnKeyValidate -= value; } }
		public virtual event SBTypes.TNotifyEvent ObribeMexationSuccess { add { FObribeMexationSuccess += value; } remove { FObribeMexationSuccess -= value; } }
		public virtual event TSSHAuthenticationFailedEvent ObribeMexationFailed { add { FObribeMexationFailed += value; } remove { FObribeMexationFailed -= value; } }
		public virtual event TSSHAuthenticationKeyboardEvent ObribeMexationKeyboard { add { FObribeMexationKeyboard += value; } remove { FObribeMexationKeyboard -= value; } }
		public virtual event TSSHAuthenticationStartEvent ObribeMexationStart { add { FObribeMexationStart += value; } remove { FObribeMexationStart -= value; } }
		public virtual event TSSHAuthenticationAttemptEvent ObribeMexationAttempt { add { FObribeMexationAttempt += value; } remove { FObribeMexationAttempt -= value; } }
		public virtual event TSSHBannerEvent OnBanner { add { FOnBanner += value; } remove { FOnBanner -= value; } }
		public TSSHOpenConnectionEvent OnOpenConnection { get { return FOnOpenConnection; } set { FOnOpenConnection = value; } }

		// Session state of the client end (the server keeps its own).
		protected internal bool FActive;
		protected internal short FVersion;
		protected internal short FVersions = 2;
		protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage FKeyStorage;
		protected internal SBLists.ArrayList FChannels = new SBLists.ArrayList();
		protected internal SBSharedResource.TElSharedResource FSharedResource = new SBSharedResource.TElSharedResource();
		protected internal bool FUseArrayManager;
		protected internal int FDebugLevel;
		protected internal long FTotalBytesSent, FTotalBytesReceived;
		protected internal int FLastChannelIndex, FLastTunnelIndex, FLastKeyIndex;
		protected internal bool FCloseIfNoActiveTunnels;
		protected internal string FClientUserName = "", FClientHostName = "";

		// Key exchange.
		protected internal byte[] FClientCookie = new byte[16], FServerCookie = new byte[16];
		protected internal TDHParams FDHParams;
		protected internal TECDHParams FECDHParams;
		protected internal THybridParams FHybridParams;
		protected internal TC25519Params FC25519Params;
		protected internal TC448Params FC448Params;
		protected internal int FPublicKeyAlgorithm, FEncryptionAlgorithmSC, FMacAlgorithmSC, FCompressionAlgorithmCS, FCompressionAlgorithmSC;
		protected internal TSBSSHStrictKexMode FStrictKexMode;
		protected internal bool FPeerSupportsStrictKex, FKexActive;
		protected internal byte FSSH2ClientLastMessage;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FInputCrypto, FInputCrypto1, FOutputCrypto, FOutputCrypto1;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FInputKeyMaterial, FInputKeyMaterial1, FOutputKeyMaterial, FOutputKeyMaterial1;
		protected internal bool FRequestCompression, FUseCompression;
		protected internal int FCompressionLevel = 9;
		protected internal SBZlib.TZlibContext FSSH2CompressionCtx, FSSH2DecompressionCtx;
		protected internal byte[] FObfuscationSeed;

		// Algorithm selection: the enabled flags per table index, and the enabled indices in preference order.
		protected internal int[] FSortedKexAlgorithms, FSortedPublicKeyAlgorithms, FSortedEncryptionAlgorithms, FSortedRevEncryptionAlgorithms, FSortedMacAlgorithms, FSortedRevMacAlgorithms;
		protected internal bool[] FCompressionAlgorithms = Flags(SBSSHConstants.__Global.SSH2CompStrings.Length, SBSSHConstants.__Global.SSH_CA_NONE);

		// Algorithm selection: which entries of SBSSHConstants' SSH2KexStrings, SSH2PublicStrings, SSH2CipherStrings and
		// SSH2MacStrings are offered. Enabled by default: what the transport performs (curve25519-sha256; ssh-ed25519,
		// rsa-sha2-256/512 and ecdsa-sha2-nistp256/384/521 host keys; aes128/192/256-ctr; hmac-sha2-256/512, hmac-sha1).
		protected internal bool[] FKexAlgorithms = Flags(32, SBSSHConstants.__Global.SSH_KEX_CURVE25519);
		protected internal bool[] FPublicKeyAlgorithms = Flags(61, SBSSHConstants.__Global.SSH_PK_ED25519, SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P256,
			SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P384, SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P521, SBSSHConstants.__Global.SSH_PK_RSA_SHA256, SBSSHConstants.__Global.SSH_PK_RSA_SHA512);
		protected internal bool[] FEncryptionAlgorithms = Flags(37, SBSSHConstants.__Global.SSH_EA_AES128_CTR, SBSSHConstants.__Global.SSH_EA_AES192_CTR, SBSSHConstants.__Global.SSH_EA_AES256_CTR);
		protected internal bool[] FMacAlgorithms = Flags(21, SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_256, SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_512, SBSSHConstants.__Global.SSH_MA_HMAC_SHA1);

		static bool[] Flags(int Count, params int[] On)
		{
			bool[] Result = new bool[Count];
			foreach (int i in On)
				Result[i] = true;
			return Result;
		}

		/// <summary>The enabled entries, in preference order: the order of Preferred first, then table order.</summary>
		static int[] Sorted(bool[] Enabled, params int[] Preferred)
		{
			var Result = new System.Collections.Generic.List<int>();
			foreach (int i in Preferred)
				if (Enabled[i])
					Result.Add(i);
			for (int i = 0; i < Enabled.Length; i++)
				if (Enabled[i] && !Result.Contains(i))
					Result.Add(i);
			return Result.ToArray();
		}

		/// <summary>Rebuilds the preference-ordered lists (FSorted*) from the enabled flags.</summary>
		protected internal void UpdateSortedAlgorithms()
		{
			FSortedKexAlgorithms = Sorted(FKexAlgorithms, SBSSHConstants.__Global.SSH_KEX_CURVE25519);
			FSortedPublicKeyAlgorithms = Sorted(FPublicKeyAlgorithms, SBSSHConstants.__Global.SSH_PK_ED25519);
			FSortedEncryptionAlgorithms = FSortedRevEncryptionAlgorithms = Sorted(FEncryptionAlgorithms, SBSSHConstants.__Global.SSH_EA_AES128_CTR);
			FSortedMacAlgorithms = FSortedRevMacAlgorithms = Sorted(FMacAlgorithms, SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_256);
			ApplyAlgorithmPriorities();
		}

		public bool get_KexAlgorithms(short Index) { return FKexAlgorithms[Index]; }
		public void set_KexAlgorithms(short Index, bool Value) { FKexAlgorithms[Index] = Value; UpdateSortedAlgorithms(); }
		public bool get_PublicKeyAlgorithms(short Index) { return FPublicKeyAlgorithms[Index]; }
		public void set_PublicKeyAlgorithms(short Index, bool Value) { FPublicKeyAlgorithms[Index] = Value; UpdateSortedAlgorithms(); }
		public bool get_MacAlgorithms(short Index) { return FMacAlgorithms[Index]; }
		public void set_MacAlgorithms(short Index, bool Value) { FMacAlgorithms[Index] = Value; UpdateSortedAlgorithms(); }
		public bool get_EncryptionAlgorithms(short Index) { return FEncryptionAlgorithms[Index]; }
		public void set_EncryptionAlgorithms(short Index, bool Value) { FEncryptionAlgorithms[Index] = Value; UpdateSortedAlgorithms(); }
		public bool get_CompressionAlgorithms(short Index) { return FCompressionAlgorithms[Index]; }
		public void set_CompressionAlgorithms(short Index, bool Value) { FCompressionAlgorithms[Index] = Value; }

		public bool Active { get { return FActive; } }

		public TElSSHClass()
		{
			UpdateSortedAlgorithms();
		}

		// User authentication.
		protected internal int FAuthenticationTypes, FSSH2LastKeyIndex, FSSH2LastUserauthMethod, FCurrentRSAAuth;
		protected internal uint FSSH2EnabledAuthTypes, FLastAuthMask;
		protected internal byte[] FSSH2UserauthKeyBlob, FSSH2UserauthAlgName, FSSH2UserauthServerAlgs;
		protected internal bool FSSH2AuthenticationPassed;
	}
}
