/*
 * Holds the negotiated parameters of one SSL/TLS connection, exposes them as read-only properties,
 * and turns their enum and integer codes into display names. Reset puts every parameter back to a
 * neutral value. The constructor, InitializeNonSecure, Initialize and Assign all call Reset before
 * filling anything in, so each of them starts from the same clean state. The object owns two
 * in-memory certificate storages: Initialize and Assign export chains into them, Reset clears them
 * in place, and Destroy frees them. The key-size, block-size and AEAD helpers compute values only
 * from the arguments passed in and write no fields.
 */
using SBCustomCertStorage;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBX509;
using System;
using SBTypes;
using SBBaseClasses;

namespace SBSSLCommon
{
	/// <summary>
	/// Represents a set of SSL connection parameters.
	/// </summary>
	public class TElSSLConnectionInfo : TSBDisposableBase
	{
		#region Auxiliary Declarations
        /// <summary>
        /// Set only from the constructor argument.
        /// </summary>
        protected internal TElSSLClass FOwner;
        /// <summary>
        /// Reset sets this to -1, which falls outside the 0..241 range that GetCipherSuiteName
        /// accepts, so an unset suite is reported as "Unknown".
        /// </summary>
        protected internal int FCiphersuite;
        protected internal TSBEncryptAlgorithm FEncryptionAlgorithm;
        protected internal TSBKeyExchangeAlgorithm FKeyExchangeAlgorithm;
        protected internal TSBSignatureAlgorithm FSignatureAlgorithm;
        protected internal TSBDigestAlgorithm FDigestAlgorithm;
        /// <summary>
        /// Reset sets this to 1. Initialize compares it with 32 when it decides whether the server
        /// counts as authenticated.
        /// </summary>
        protected internal short FVersion;
        protected internal bool FExportable;
        protected internal int FSymmetricKeyBits;
        protected internal int FPublicKeyBits;
        protected internal int FKeyExchangeKeyBits;
        protected internal int FSymmetricBlockSize;
        protected internal bool FAEADCipher;
        /// <summary>
        /// Both storages are created in the constructor and freed in Destroy. Reset, Initialize and
        /// Assign change only their contents, so a reference obtained from ClientChain or
        /// ServerChain stays the same object until Destroy.
        /// </summary>
        protected internal TElCustomCertStorage FClientChain;
        protected internal TElCustomCertStorage FServerChain;
        /// <summary>
        /// Reset sets this to an empty array, Initialize stores a clone of the caller's array, and
        /// Assign takes the same array reference as the source object.
        /// </summary>
        protected internal byte[] FSessionID;
        protected internal bool FResumedSession;
        protected internal bool FConnectionEstablished;
        protected internal bool FPFSCipher;
        protected internal bool FClientAuthenticated;
        protected internal bool FServerAuthenticated;
        protected internal bool FSecureConnection;
        /// <summary>
        /// Reset sets this to 0, which has no case in GetNamedECCurveName and so reads as
        /// "UNKNOWN".
        /// </summary>
        protected internal int FNamedECCurve;
        /// <summary>
        /// Reset does not touch this field, so the log survives Reset, Initialize and
        /// InitializeNonSecure. Only Assign and the ValidationLog setter change it.
        /// </summary>
        protected internal string FValidationLog;
        protected internal bool FClientAuthRequested;

		/// <summary>
		/// The range check guards the index into SSLCipherSuiteNames. For example, the reset value
		/// -1 or 300 returns "Unknown" instead of indexing out of bounds.
		/// </summary>
		protected internal string GetCipherSuiteName()
		{
			string result;
			if (((Ciphersuite) >= (0) && (Ciphersuite) <= (241)))
				result = SBSSLConstants.__Global.SSLCipherSuiteNames[Ciphersuite];
			else
				result = "Unknown";
			return result;
		}

		/// <summary>
		/// The Exportable flag changes the result only for RC2, RC4 and DES, which drop to 40 bits.
		/// For example, eaDES gives 64 when Exportable is false and 40 when it is true, while
		/// eaTripleDES gives 192 either way. eaNULL and any unlisted algorithm give 0.
		/// </summary>
		protected internal int GetSymKeyBitsByAlg(TSBEncryptAlgorithm EncAlgorithm, bool Exportable)
		{
			int result;
			switch (EncAlgorithm)
			{
				case (TSBEncryptAlgorithm.eaNULL):
					result = 0;
					break;
				case (TSBEncryptAlgorithm.eaRC2):
					if (Exportable)
						result = 40;
					else
						result = 128;
					break;
				case (TSBEncryptAlgorithm.eaRC4):
					if (Exportable)
						result = 40;
					else
						result = 128;
					break;
				case (TSBEncryptAlgorithm.eaDES):
					if (Exportable)
						result = 40;
					else
						result = 64;
					break;
				case (TSBEncryptAlgorithm.eaTripleDES):
					result = 192;
					break;
				case (TSBEncryptAlgorithm.eaIDEA):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaAES128):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaAES256):
					result = 256;
					break;
				case (TSBEncryptAlgorithm.eaCamellia128):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaCamellia256):
					result = 256;
					break;
				case (TSBEncryptAlgorithm.eaSeed):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaAES128GCM):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaAES256GCM):
					result = 256;
					break;
				case (TSBEncryptAlgorithm.eaCamellia128GCM):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaCamellia256GCM):
					result = 256;
					break;
				case (TSBEncryptAlgorithm.eaChaCha20Poly1305):
					result = 256;
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM):
					result = 128;
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM8):
					result = 128;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns bytes per block: 0 for eaNULL, for the stream cipher RC4 and for unlisted
		/// values; 8 for RC2, DES, 3DES and IDEA; 16 for every AES, Camellia and SEED variant,
		/// including the GCM and CCM modes, and for ChaCha20Poly1305.
		/// </summary>
		protected internal int GetSymKeyBlockSizeByAlg(TSBEncryptAlgorithm EncAlgorithm)
		{
			int result;
			switch (EncAlgorithm)
			{
				case (TSBEncryptAlgorithm.eaNULL):
					result = 0;
					break;
				case (TSBEncryptAlgorithm.eaRC2):
					result = 8;
					break;
				case (TSBEncryptAlgorithm.eaRC4):
					result = 0;
					break;
				case (TSBEncryptAlgorithm.eaDES):
					result = 8;
					break;
				case (TSBEncryptAlgorithm.eaTripleDES):
					result = 8;
					break;
				case (TSBEncryptAlgorithm.eaIDEA):
					result = 8;
					break;
				case (TSBEncryptAlgorithm.eaAES128):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaAES256):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaCamellia128):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaCamellia256):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaSeed):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaAES128GCM):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaAES256GCM):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaCamellia128GCM):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaCamellia256GCM):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaChaCha20Poly1305):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM):
					result = 16;
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM8):
					result = 16;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reads the public key size of the certificate at index 0 of the server chain. An empty
		/// chain gives 0 rather than an index error.
		/// </summary>
		protected internal int GetPubKeyBits()
		{
			int result;
			if (ServerChain.Count > 0)
				result = ServerChain[0].GetPublicKeySize();
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Exactly seven algorithms count as AEAD here: the four GCM variants, ChaCha20Poly1305 and
		/// the two AES128 CCM variants. Everything else returns false.
		/// </summary>
		protected internal bool IsAEADCipher(TSBEncryptAlgorithm EncAlgorithm)
		{
			bool result;
			switch (EncAlgorithm)
			{
				case (TSBEncryptAlgorithm.eaAES128GCM):
				case (TSBEncryptAlgorithm.eaAES256GCM):
				case (TSBEncryptAlgorithm.eaCamellia128GCM):
				case (TSBEncryptAlgorithm.eaCamellia256GCM):
				case (TSBEncryptAlgorithm.eaChaCha20Poly1305):
				case (TSBEncryptAlgorithm.eaAES128CCM):
				case (TSBEncryptAlgorithm.eaAES128CCM8):
					result = true;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		/// <summary>
		/// Unlisted values return "UNKNOWN" in upper case, unlike the "Unknown" returned by
		/// GetCipherSuiteName, so code comparing these strings must match the exact casing.
		/// </summary>
		protected internal string GetEncryptionAlgorithmName()
		{
			string result;
			switch (EncryptionAlgorithm)
			{
				case (TSBEncryptAlgorithm.eaNULL):
					result = "NULL";
					break;
				case (TSBEncryptAlgorithm.eaRC4):
					result = "RC4";
					break;
				case (TSBEncryptAlgorithm.eaRC2):
					result = "RC2";
					break;
				case (TSBEncryptAlgorithm.eaDES):
					result = "DES";
					break;
				case (TSBEncryptAlgorithm.eaTripleDES):
					result = "3DES";
					break;
				case (TSBEncryptAlgorithm.eaIDEA):
					result = "IDEA";
					break;
				case (TSBEncryptAlgorithm.eaAES128):
					result = "AES128";
					break;
				case (TSBEncryptAlgorithm.eaAES256):
					result = "AES256";
					break;
				case (TSBEncryptAlgorithm.eaCamellia128):
					result = "Camellia128";
					break;
				case (TSBEncryptAlgorithm.eaCamellia256):
					result = "Camellia256";
					break;
				case (TSBEncryptAlgorithm.eaSeed):
					result = "Seed";
					break;
				case (TSBEncryptAlgorithm.eaAES128GCM):
					result = "AES128GCM";
					break;
				case (TSBEncryptAlgorithm.eaAES256GCM):
					result = "AES256GCM";
					break;
				case (TSBEncryptAlgorithm.eaCamellia128GCM):
					result = "Camellia128GCM";
					break;
				case (TSBEncryptAlgorithm.eaCamellia256GCM):
					result = "Camellia256GCM";
					break;
				case (TSBEncryptAlgorithm.eaChaCha20Poly1305):
					result = "ChaCha20Poly1305";
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM):
					result = "AES128CCM";
					break;
				case (TSBEncryptAlgorithm.eaAES128CCM8):
					result = "AES128CCM8";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}

		/// <summary>
		/// kaPQC maps to "PQ/C" and kaHybrid to "PQ/T". Any value without a case returns "UNKNOWN".
		/// </summary>
		protected internal string GetKeyExchangeAlgorithmName()
		{
			string result;
			switch (KeyExchangeAlgorithm)
			{
				case (TSBKeyExchangeAlgorithm.kaNULL):
					result = "NULL";
					break;
				case (TSBKeyExchangeAlgorithm.kaRSA):
					result = "RSA";
					break;
				case (TSBKeyExchangeAlgorithm.kaDH):
					result = "DH";
					break;
				case (TSBKeyExchangeAlgorithm.kaDHE):
					result = "DHE";
					break;
				case (TSBKeyExchangeAlgorithm.kaDHAnon):
					result = "DH-ANON";
					break;
				case (TSBKeyExchangeAlgorithm.kaPSK):
					result = "PSK";
					break;
				case (TSBKeyExchangeAlgorithm.kaDHEPSK):
					result = "DHE-PSK";
					break;
				case (TSBKeyExchangeAlgorithm.kaRSAPSK):
					result = "RSA-PSK";
					break;
				case (TSBKeyExchangeAlgorithm.kaSRP):
					result = "SRP";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHECDSA):
					result = "ECDH-ECDSA";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHEECDSA):
					result = "ECDHE-ECDSA";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHRSA):
					result = "ECDH-RSA";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHERSA):
					result = "ECDHE-RSA";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHAnon):
					result = "ECDH-ANON";
					break;
				case (TSBKeyExchangeAlgorithm.kaECDHEPSK):
					result = "ECDHE-PSK";
					break;
				case (TSBKeyExchangeAlgorithm.kaPQC):
					result = "PQ/C";
					break;
				case (TSBKeyExchangeAlgorithm.kaHybrid):
					result = "PQ/T";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}

		/// <summary>
		/// Both saNull and saAnonymous have their own names here, while any other value returns
		/// "UNKNOWN".
		/// </summary>
		protected internal string GetSignatureAlgorithmName()
		{
			string result;
			switch (SignatureAlgorithm)
			{
				case (TSBSignatureAlgorithm.saAnonymous):
					result = "Anonymous";
					break;
				case (TSBSignatureAlgorithm.saRSA):
					result = "RSA";
					break;
				case (TSBSignatureAlgorithm.saDSA):
					result = "DSA";
					break;
				case (TSBSignatureAlgorithm.saECDSA):
					result = "ECDSA";
					break;
				case (TSBSignatureAlgorithm.saMLDSA):
					result = "MLDSA";
					break;
				case (TSBSignatureAlgorithm.saNull):
					result = "NULL";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}

		protected internal string GetDigestAlgorithmName()
		{
			string result;
			switch (DigestAlgorithm)
			{
				case (TSBDigestAlgorithm.daNULL):
					result = "NULL";
					break;
				case (TSBDigestAlgorithm.daMD5):
					result = "MD5";
					break;
				case (TSBDigestAlgorithm.daSHA1):
					result = "SHA1";
					break;
				case (TSBDigestAlgorithm.daSHA256):
					result = "SHA256";
					break;
				case (TSBDigestAlgorithm.daSHA384):
					result = "SHA384";
					break;
				case (TSBDigestAlgorithm.daSHA512):
					result = "SHA512";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}

		/// <summary>
		/// The recognised codes form four separate groups: 1..30, 256..260, 512..514 and
		/// 4587..4589. A code between groups, such as 31 or 261, or the reset value 0, returns
		/// "UNKNOWN".
		/// </summary>
		protected internal string GetNamedECCurveName()
		{
			string result;
			switch (NamedECCurve)
			{
				case (1):
					result = "SECT163K1";
					break;
				case (2):
					result = "SECT163R1";
					break;
				case (3):
					result = "SECT163R2";
					break;
				case (4):
					result = "SECT193R1";
					break;
				case (5):
					result = "SECT193R2";
					break;
				case (6):
					result = "SECT233K1";
					break;
				case (7):
					result = "SECT233R1";
					break;
				case (8):
					result = "SECT239K1";
					break;
				case (9):
					result = "SECT283K1";
					break;
				case (10):
					result = "SECT283R1";
					break;
				case (11):
					result = "SECT409K1";
					break;
				case (12):
					result = "SECT409R1";
					break;
				case (13):
					result = "SECT571K1";
					break;
				case (14):
					result = "SECT571R1";
					break;
				case (15):
					result = "SECP160K1";
					break;
				case (16):
					result = "SECP160R1";
					break;
				case (17):
					result = "SECP160R2";
					break;
				case (18):
					result = "SECP192K1";
					break;
				case (19):
					result = "SECP192R1";
					break;
				case (20):
					result = "SECP224K1";
					break;
				case (21):
					result = "SECP224R1";
					break;
				case (22):
					result = "SECP256K1";
					break;
				case (23):
					result = "SECP256R1";
					break;
				case (24):
					result = "SECP384R1";
					break;
				case (25):
					result = "SECP521R1";
					break;
				case (26):
					result = "BRAINPOOLP256R1";
					break;
				case (27):
					result = "BRAINPOOLP384R1";
					break;
				case (28):
					result = "BRAINPOOLP512R1";
					break;
				case (29):
					result = "X25519";
					break;
				case (30):
					result = "X448";
					break;
				case (256):
					result = "FFDHE2048";
					break;
				case (257):
					result = "FFDHE3072";
					break;
				case (258):
					result = "FFDHE4096";
					break;
				case (259):
					result = "FFDHE6144";
					break;
				case (260):
					result = "FFDHE8192";
					break;
				case (512):
					result = "ML-KEM-512";
					break;
				case (513):
					result = "ML-KEM-768";
					break;
				case (514):
					result = "ML-KEM-1024";
					break;
				case (4587):
					result = "SECP256R1 + ML-KEM-768";
					break;
				case (4588):
					result = "X25519 + ML-KEM-768";
					break;
				case (4589):
					result = "SECP384R1 + ML-KEM-1024";
					break;
				default:
					result = "UNKNOWN";
					break;
			}
			return result;
		}
		#endregion

		#region Constructors and Destructors
		public TElSSLConnectionInfo(TElSSLClass Owner) : base()
		{
			FOwner = Owner;
            // The storages must exist before Reset runs, because Reset calls Clear on both;
            // calling Reset first would dereference null fields.
            FClientChain = new TElMemoryCertStorage();
            FServerChain = new TElMemoryCertStorage();
            Reset();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so each storage goes through a local object
			// variable and the result is cast back, leaving both fields null afterwards.
			object Storage = FClientChain;
			SBUtils.__Global.FreeAndNil(ref Storage);
			FClientChain = (TElCustomCertStorage)Storage;
			Storage = FServerChain;
			SBUtils.__Global.FreeAndNil(ref Storage);
			FServerChain = (TElCustomCertStorage)Storage;
			base.Destroy();
		}
		#endregion

		#region Public Methods
		public void InitializeNonSecure()
		{
			// After this call ConnectionEstablished is false as well, and every parameter holds
			// its reset value.
			Reset();
			FSecureConnection = false;
		}

		public virtual void Initialize(short Version, short Ciphersuite, TElCustomCertStorage ServerChain, TElCustomCertStorage ClientChain, byte[] SessionID, bool ResumedSession)
		{
			// Reset empties both owned storages first, so after the exports they hold only the
			// passed chains. A null chain argument leaves its storage empty.
			Reset();
			// The short ciphersuite code is widened to int; a negative short stays negative and is
			// then reported as "Unknown".
			FCiphersuite = Ciphersuite;
			FVersion = Version;
			if (ClientChain != null)
				ClientChain.ExportTo(this.FClientChain);
			if (ServerChain != null)
				ServerChain.ExportTo(this.FServerChain);
			// The session ID is cloned, so later changes to the caller's array do not affect this
			// object.
			FSessionID = SBBufferUtils.__Global.CloneArray(SessionID);
			FResumedSession = ResumedSession;
			// The client counts as authenticated exactly when at least one client certificate was
			// exported.
			FClientAuthenticated = (FClientChain.Count) > 0;
			// The server counts as authenticated only when the server chain is non-empty and
			// either the version is 32 or the signature algorithm is neither saNull nor
			// saAnonymous. For example, version 32 with a one-certificate server chain gives true
			// whatever the signature algorithm, while an empty server chain always gives false.
			FServerAuthenticated = (FServerChain.Count) > 0 && (FVersion == 32 || !(FSignatureAlgorithm == TSBSignatureAlgorithm.saNull || FSignatureAlgorithm == TSBSignatureAlgorithm.saAnonymous));

			// These two flags are set last, after every other field has been filled in.
			FConnectionEstablished = true;
			FSecureConnection = true;
		}

		public virtual void Assign(TElSSLConnectionInfo Source) {

			// Reset runs before the null check, so Assign(null) leaves this object in its reset
			// state rather than unchanged.
			Reset();
			if (Source == null)
				return;
			FCiphersuite = Source.FCiphersuite;
			FEncryptionAlgorithm = Source.FEncryptionAlgorithm;
			FKeyExchangeAlgorithm = Source.FKeyExchangeAlgorithm;
			FSignatureAlgorithm = Source.FSignatureAlgorithm;
			FDigestAlgorithm = Source.FDigestAlgorithm;
			FVersion = Source.FVersion;
			FExportable = Source.FExportable;
			FSymmetricKeyBits = Source.FSymmetricKeyBits;
			FPublicKeyBits = Source.FPublicKeyBits;
			FKeyExchangeKeyBits = Source.FKeyExchangeKeyBits;
			FSymmetricBlockSize = Source.FSymmetricBlockSize;
			FAEADCipher = Source.FAEADCipher;
			// The chains are exported into this object's own storages rather than sharing the
			// source's storages, so destroying the source does not free them.
			Source.FClientChain.ExportTo(FClientChain);
			Source.FServerChain.ExportTo(FServerChain);
			// Unlike Initialize, this takes the source's array reference without cloning it, so
			// both objects then share one session ID array.
			FSessionID = Source.FSessionID;
			FResumedSession = Source.FResumedSession;
			FConnectionEstablished = Source.FConnectionEstablished;
			FPFSCipher = Source.FPFSCipher;
			FClientAuthenticated = Source.FClientAuthenticated;
			FServerAuthenticated = Source.FServerAuthenticated;
			FSecureConnection = Source.FSecureConnection;
			FNamedECCurve = Source.FNamedECCurve;
			FValidationLog = Source.FValidationLog;
			FClientAuthRequested = Source.FClientAuthRequested;
		}

		/// <summary>
		/// The chains are cleared rather than replaced, and FOwner and FValidationLog keep their
		/// values.
		/// </summary>
		public virtual void Reset()
		{
			FCiphersuite = -1;
			FEncryptionAlgorithm = TSBEncryptAlgorithm.eaNULL;
			FKeyExchangeAlgorithm = TSBKeyExchangeAlgorithm.kaNULL;
			FSignatureAlgorithm = TSBSignatureAlgorithm.saNull;
			FDigestAlgorithm = TSBDigestAlgorithm.daNULL;
			FVersion = 1;
			FExportable = false;
			FSymmetricKeyBits = 0;
			FPublicKeyBits = 0;
			FKeyExchangeKeyBits = 0;
			FSymmetricBlockSize = 0;
			FAEADCipher = false;
			// These calls need both storages to exist, which is why the constructor creates them
			// before calling Reset.
			FClientChain.Clear();
			FServerChain.Clear();
			FSessionID = SBUtils.__Global.EmptyArray();
			FResumedSession = false;
			FPFSCipher = false;
			FConnectionEstablished = false;
			FClientAuthenticated = false;
			FServerAuthenticated = false;
			FSecureConnection = false;
			FNamedECCurve = 0;
			FClientAuthRequested = false;
		}
		#endregion

		#region Properties
		public int Ciphersuite
		{
			get { return FCiphersuite; }
		}

		/// <summary>
		/// The name is computed on every read from the current Ciphersuite value.
		/// </summary>
		public string CiphersuiteName
		{
			get { return this.GetCipherSuiteName(); }
		}

		public TSBEncryptAlgorithm EncryptionAlgorithm
		{
			get { return FEncryptionAlgorithm; }
		}

		public TSBKeyExchangeAlgorithm KeyExchangeAlgorithm
		{
			get { return FKeyExchangeAlgorithm; }
		}

		public TSBSignatureAlgorithm SignatureAlgorithm
		{
			get { return FSignatureAlgorithm; }
		}

		public TSBDigestAlgorithm DigestAlgorithm
		{
			get { return FDigestAlgorithm; }
		}

		public string EncryptionAlgorithmName
		{
			get { return this.GetEncryptionAlgorithmName(); }
		}

		public string KeyExchangeAlgorithmName
		{
			get { return this.GetKeyExchangeAlgorithmName(); }
		}

		public string SignatureAlgorithmName
		{
			get { return this.GetSignatureAlgorithmName(); }
		}

		public string DigestAlgorithmName
		{
			get { return this.GetDigestAlgorithmName(); }
		}

		public short Version
		{
			get { return FVersion; }
		}

		public bool Exportable
		{
			get { return FExportable; }
		}

		public int SymmetricKeyBits
		{
			get { return FSymmetricKeyBits; }
		}

		public int PublicKeyBits
		{
			get { return FPublicKeyBits; }
		}

		public int KeyExchangeKeyBits
		{
			get { return FKeyExchangeKeyBits; }
		}

		public int SymmetricBlockSize
		{
			get { return FSymmetricBlockSize; }
		}

		public bool AEADCipher
		{
			get { return FAEADCipher; }
		}

		/// <summary>
		/// This returns the storage owned by this object, which Destroy frees. Reset, Initialize
		/// and Assign replace its contents.
		/// </summary>
		public TElCustomCertStorage ClientChain
		{
			get { return FClientChain; }
		}

		public TElCustomCertStorage ServerChain
		{
			get { return FServerChain; }
		}

		public byte[] SessionID
		{
			// This returns the stored array itself, so writing into it changes the session ID held
			// here and, after Assign, in the source object too.
			get { return FSessionID; }
		}

		public bool ResumedSession
		{
			get { return FResumedSession; }
		}

		public bool ConnectionEstablished
		{
			get { return FConnectionEstablished; }
		}

		public bool PFSCipher
		{
			get { return FPFSCipher; }
		}

		public bool ClientAuthenticated
		{
			get { return FClientAuthenticated; }
		}

		public bool ServerAuthenticated
		{
			get { return FServerAuthenticated; }
		}

		public bool SecureConnection
		{
			get { return FSecureConnection; }
		}

		public int NamedECCurve
		{
			get { return FNamedECCurve; }
		}

		public string NamedECCurveName
		{
			get
			{
				return this.GetNamedECCurveName();
			}
		}

		/// <summary>
		/// This is one of two settable properties. Its value is kept across Reset and is copied by
		/// Assign.
		/// </summary>
		public string ValidationLog
		{
			get
			{
				return FValidationLog;
			}
			set
			{
				FValidationLog = value;
			}
		}

		/// <summary>
		/// Unlike ValidationLog, this flag is cleared by Reset, so it has to be set again after
		/// each Initialize or InitializeNonSecure.
		/// </summary>
		public bool ClientAuthRequested
		{
			get
			{
				return FClientAuthRequested;
			}
			set
			{
				FClientAuthRequested = value;
			}
		}
		#endregion
	}
}
