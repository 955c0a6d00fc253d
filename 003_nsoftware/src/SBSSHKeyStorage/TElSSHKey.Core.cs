// Absent from the first commit, written from its callers (Core.SshKey, Core.SshKeyManager and the first-commit
// TElSSHKey partials, whose fields, encoders, public-key text parser and signature code are in the other files): the key's
// construction, properties, copies, generation over the built-in provider's key materials, the public-key forms
// (OpenSSH line "type base64 comment", the SSH wire blob) and the OpenSSH private-key file ("openssh-key-v1", RFC 4251
// encodings), the fingerprints. Return codes are the unit's: 3330 invalid key data, 3333 unsupported format or algorithm,
// 3334 internal error, 3335 buffer too small (Size set to the size needed), 3336 no private key, 3337 invalid passphrase.
// Private keys: kfOpenSSH2 is the OpenSSH key file ("openssh-key-v1"; a passphrase encrypts it with aes256-ctr under
// bcrypt_pbkdf, the first-commit BCrypt_PBKDF); kfOpenSSH is the older OpenSSH form, a PEM "RSA PRIVATE KEY" block (the
// component documents KeyProtectionAlgorithm, the PEM cipher, as applying to "OpenSSH 1" keys only; AES-128-CBC unless set);
// keys other than RSA have no PEM form here and are written as kfOpenSSH2. kfPKCS8 reads RSA and DSA keys and writes RSA keys
// (SBPKCS8). Public keys: the OpenSSH line and, in kfIETF, the RFC 4716 block. OpenSSH certificates are in TElSSHKey.Cert.cs,
// PuTTY key files in TElSSHKey.PuTTY.cs; SSH1 RSA public keys are the decimal line (FormatPublicKeyDecimal writes it);
// the security-key and ML-DSA forms are declarations (TElSSHKey.Declarations.cs).
using System;
using System.IO;
using SBBaseClasses;
using SBStringList;
using SBRDN;
using SBX509;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;
using SBTypes;
using SBUtils;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		const int ErrorNoPrivateKey = 3336;
		const int ErrorInternal = 3334;
		const int ErrorBufferTooSmall = 3335;
		static readonly byte[] OpenSSHAuthMagic = System.Text.Encoding.ASCII.GetBytes("openssh-key-v1\0");
		const string OpenSSHBegin = "-----BEGIN OPENSSH PRIVATE KEY-----";
		const string OpenSSHEnd = "-----END OPENSSH PRIVATE KEY-----";

		public TElSSHKey() : base()
		{
			FHeaders = new TElStringList();
			FCertPrincipals = new TElStringList();
			FCertCriticalOptions = new TElRelativeDistinguishedName();
			FCertExtensions = new TElRelativeDistinguishedName();
			FAlgorithm = 65535;
			FHashAlgorithm = 32767;
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			FKDFRounds = 16;
			FCertRole = 1;
		}

		#region properties

		public int Algorithm { get { return FAlgorithm; } set { FAlgorithm = value; } }
		public TSBSSHKeyFormat KeyFormat { get { return FKeyFormat; } set { FKeyFormat = value; } }
		public bool IsPrivate { get { return FIsPrivate; } }
		public bool IsPublic { get { return FIsPublic; } }
		/// <summary>The key's values are held in the object, so they can always be exported.</summary>
		public bool IsExtractable { get { return true; } }
		public string Comment { get { return SBStrUtils.__Global.UTF8ToStr(FComment); } set { FComment = SBStrUtils.__Global.StrToUTF8(value); } }
		public string Subject { get { return SBStrUtils.__Global.UTF8ToStr(FSubject); } set { FSubject = SBStrUtils.__Global.StrToUTF8(value); } }
		public TElStringList Headers { get { return FHeaders; } }
		public int KDFRounds { get { return FKDFRounds; } set { FKDFRounds = value; } }
		public byte[] KDFSalt { get { return FKDFSalt; } set { FKDFSalt = value; } }
		public int KeyProtectionAlgorithm { get { return FKeyProtectionAlgorithm; } set { FKeyProtectionAlgorithm = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public bool PreserveLoadedKeyParams { get { return FPreserveLoadedKeyParams; } set { FPreserveLoadedKeyParams = value; } }
		public bool UseDraftCertAlgorithmIDs { get { return FUseDraftCertAlgorithmIDs; } set { FUseDraftCertAlgorithmIDs = value; } }
		public byte[] RSAPublicExponent { get { return FRSAPublicExponent; } set { FRSAPublicExponent = value; } }
		public byte[] RSAPublicModulus { get { return FRSAPublicModulus; } set { FRSAPublicModulus = value; FIsPublic = true; } }
		public byte[] RSAPrivateExponent { get { return FRSAPrivateExponent; } }
		public byte[] RSAIQMP { get { return FRSAIQMP; } }
		public byte[] RSAP { get { return FRSAP; } }
		public byte[] RSAQ { get { return FRSAQ; } }
		public byte[] DSSP { get { return DsaP; } set { DsaP = value; } }
		public byte[] DSSQ { get { return DsaQ; } set { DsaQ = value; } }
		public byte[] DSSG { get { return DsaG; } set { DsaG = value; } }
		public byte[] DSSY { get { return FDSSY; } set { FDSSY = value; FIsPublic = true; } }
		public byte[] DSSX { get { return DsaX; } }
		public int CurveID { get { return FCurveID; } set { FCurveID = value; } }
		public byte[] ECCD { get { return FECCD; } }
		public byte[] ECCQX { get { return FECCQX; } set { FECCQX = value; FIsPublic = true; } }
		public byte[] ECCQY { get { return FECCQY; } set { FECCQY = value; FIsPublic = true; } }
		public byte[] EdPublic { get { return FECEdPublic; } set { FECEdPublic = value; FIsPublic = true; } }
		public byte[] EdPrivate { get { return FECEdPrivate; } }
		public TElX509Certificate Certificate { get { return FCert; } }
		public ulong CertSerialNumber { get { return FCertSerialNumber; } set { FCertSerialNumber = value; } }
		public int CertRole { get { return FCertRole; } set { FCertRole = value; } }
		public byte[] CertIdentifier { get { return FCertIdentifier; } set { FCertIdentifier = value; } }
		public TElStringList CertPrincipals { get { return FCertPrincipals; } }
		public DateTime CertValidFrom { get { return FCertValidFrom; } set { FCertValidFrom = value; } }
		public DateTime CertValidTo { get { return FCertValidTo; } set { FCertValidTo = value; } }
		public TElRelativeDistinguishedName CertCriticalOptions { get { return FCertCriticalOptions; } }
		public TElRelativeDistinguishedName CertExtensions { get { return FCertExtensions; } }
		public TElSSHKey CertSignatureKey { get { return FCertSignatureKey; } }
		public bool CertSignatureValid { get { return FCertSignatureValid; } }

		/// <summary>Key size in bits: the modulus/prime for RSA/DSA, the curve's size for EC/EdDSA.</summary>
		public int Bits
		{
			get
			{
				switch (FAlgorithm)
				{
					case KeyAlgorithmRsa: return BitCount(FRSAPublicModulus);
					case KeyAlgorithmDsa: return BitCount(DsaP);
					case KeyAlgorithmEc: return FCurveID == 2 ? 521 : (FCurveID >= 0 && FCurveID <= CurveIdMax ? SBSSHConstants.__Global.SSH2EllipticCurvesKeyLengthsTable[FCurveID] * 8 : 0);
					case KeyAlgorithmEd25519: return FCurveID == 13 ? 456 : 256;
					default: return 0;
				}
			}
		}

		/// <summary>The key as a provider key material (built from the key's values on first use).</summary>
		public TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				if (FKeyMaterial == null && (FIsPublic || FIsPrivate))
					FKeyMaterial = BuildKeyMaterial();
				return FKeyMaterial;
			}
		}

		public string FingerprintMD5String { get { return HexFingerprint(28929); } }
		public string FingerprintSHA1String { get { return HexFingerprint(28930); } }
		public string FingerprintSHA256String
		{
			get
			{
				byte[] Blob = GetPublicKeyBlob();
				if (Blob == null)
					return "";
				return SBEncoding.__Global.Base64EncodeArray(SBHashFunction.TElHashFunction.Hash(28932, Blob, 0, Blob.Length), false).TrimEnd('=');
			}
		}

		string HexFingerprint(int HashAlg)
		{
			byte[] Blob = GetPublicKeyBlob();
			if (Blob == null)
				return "";
			byte[] H = SBHashFunction.TElHashFunction.Hash(HashAlg, Blob, 0, Blob.Length);
			var Sb = new System.Text.StringBuilder();
			for (int i = 0; i < H.Length; i++)
				Sb.Append(i == 0 ? "" : ":").Append(H[i].ToString("x2"));
			return Sb.ToString();
		}

		static int BitCount(byte[] V)
		{
			int i = 0;
			while (V != null && i < V.Length && V[i] == 0)
				i++;
			if (V == null || i == V.Length)
				return 0;
			int b = 0;
			for (int t = V[i]; t != 0; t >>= 1)
				b++;
			return (V.Length - i - 1) * 8 + b;
		}

		#endregion

		#region helpers the first-commit partials call

		static void trim(ref byte[] V)
		{
			int i = 0;
			while (V != null && i < V.Length - 1 && V[i] == 0)
				i++;
			if (i > 0)
				V = SBBufferUtils.__Global.CloneArray(V, i, V.Length - i);
		}

		/// <summary>Bit-length-prefixed integer (uint32 bit count, then the magnitude): the IETF private-key blob's integers.</summary>
		static byte[] dls(ref KeyPassphraseInfo a, byte[] V)
		{
			byte[] T = V;
			trim(ref T);
			return SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)BitCount(T)), T);
		}

		static int GetBitCount(ref KeyPassphraseInfo a, byte[] V)
		{
			return BitCount(V);
		}

		/// <summary>y = g^x mod p.</summary>
		public byte[] ComputeDSSYFromDSSX()
		{
			var P = new Org.BouncyCastle.Math.BigInteger(1, DsaP);
			return new Org.BouncyCastle.Math.BigInteger(1, DsaG).ModPow(new Org.BouncyCastle.Math.BigInteger(1, DsaX), P).ToByteArrayUnsigned();
		}

		#endregion

		#region copies

		public TElSSHKey Clone()
		{
			TElSSHKey R = new TElSSHKey();
			Copy(ref R);
			return R;
		}

		/// <summary>Copies the key (values, flags, comment, headers, certificate fields) into Dest.</summary>
		public void Copy(ref TElSSHKey Dest)
		{
			Dest.FAlgorithm = FAlgorithm;
			Dest.FKeyBlob = Cl(FKeyBlob);
			Dest.FPublicKeyBlob = Cl(FPublicKeyBlob);
			Dest.FIsPrivate = FIsPrivate;
			Dest.FIsPublic = FIsPublic;
			Dest.FComment = Cl(FComment);
			Dest.FSubject = Cl(FSubject);
			Dest.FHeaders.Assign(FHeaders);
			Dest.FKeyFormat = FKeyFormat;
			Dest.FRSAPublicExponent = Cl(FRSAPublicExponent);
			Dest.FRSAPrivateExponent = Cl(FRSAPrivateExponent);
			Dest.FRSAPublicModulus = Cl(FRSAPublicModulus);
			Dest.FRSAIQMP = Cl(FRSAIQMP);
			Dest.FRSAP = Cl(FRSAP);
			Dest.FRSAQ = Cl(FRSAQ);
			Dest.DsaP = Cl(DsaP);
			Dest.DsaQ = Cl(DsaQ);
			Dest.DsaG = Cl(DsaG);
			Dest.FDSSY = Cl(FDSSY);
			Dest.DsaX = Cl(DsaX);
			Dest.FCurveID = FCurveID;
			Dest.FECCD = Cl(FECCD);
			Dest.FECCQX = Cl(FECCQX);
			Dest.FECCQY = Cl(FECCQY);
			Dest.FECEdPublic = Cl(FECEdPublic);
			Dest.FECEdPrivate = Cl(FECEdPrivate);
			Dest.FMLPublic = Cl(FMLPublic);
			Dest.FMLPrivate = Cl(FMLPrivate);
			Dest.FMLParamSet = FMLParamSet;
			Dest.FSKFlags = FSKFlags;
			Dest.FSKHandle = Cl(FSKHandle);
			Dest.FCert = FCert;
			Dest.FKeyProtectionAlgorithm = FKeyProtectionAlgorithm;
			Dest.FKDFRounds = FKDFRounds;
			Dest.FKDFSalt = Cl(FKDFSalt);
			Dest.FHashAlgorithm = FHashAlgorithm;
			Dest.FUseDraftCertAlgorithmIDs = FUseDraftCertAlgorithmIDs;
			Dest.FCertBody = Cl(FCertBody);
			Dest.FCertKeyAlg = Cl(FCertKeyAlg);
			Dest.FCertSerialNumber = FCertSerialNumber;
			Dest.FCertRole = FCertRole;
			Dest.FCertIdentifier = Cl(FCertIdentifier);
			Dest.FCertPrincipals.Assign(FCertPrincipals);
			Dest.FCertValidFrom = FCertValidFrom;
			Dest.FCertValidTo = FCertValidTo;
			Dest.FCertSignatureKey = FCertSignatureKey;
			Dest.FCertSignatureValid = FCertSignatureValid;
			Dest.FKeyMaterial = FKeyMaterial == null ? null : Dest.TryBuildKeyMaterial();
		}

		static byte[] Cl(byte[] V)
		{
			return V == null ? null : (byte[])V.Clone();
		}

		/// <summary>Takes Source's key when it is the same key as this one's (or this one holds none), then the fields this key lacks.</summary>
		public void Merge(TElSSHKey Source)
		{
			if (!FIsPublic && !FIsPrivate)
			{
				TElSSHKey Self = this;
				Source.Copy(ref Self);
				return;
			}
			if (!SBBufferUtils.__Global.CompareContent(GetPublicKeyBlob(), Source.GetPublicKeyBlob()))
				throw new ESecureBlackboxError(ErrorInvalidKeyData, "The keys do not match");
			if (!FIsPrivate && Source.FIsPrivate)
			{
				TElSSHKey Keep = Clone(), Self = this;
				Source.Copy(ref Self);
				CopyMissingFieldsFrom(Keep);
			}
			else
				CopyMissingFieldsFrom(Source);
		}

		#endregion

		#region generation

		void ResetKey()
		{
			FKeyBlob = null; FPublicKeyBlob = null; FIsPrivate = false; FIsPublic = false;
			FRSAPublicExponent = FRSAPrivateExponent = FRSAPublicModulus = FRSAIQMP = FRSAP = FRSAQ = null;
			DsaP = DsaQ = DsaG = FDSSY = DsaX = null;
			FECCD = FECCQX = FECCQY = FECEdPublic = FECEdPrivate = FMLPublic = FMLPrivate = null;
			FKeyMaterial = null; FCert = null; FCurveID = 0;
		}

		/// <summary>RSA (0) of Bits over SBRSA; DSA (1) raises, as the built-in DSA key generates none.</summary>
		public void Generate(int Algorithm, int Bits)
		{
			if (Algorithm == KeyAlgorithmEc)
			{
				GenerateEC(Bits <= 256 ? 0 : (Bits <= 384 ? 1 : 2));
				return;
			}
			if (Algorithm != KeyAlgorithmRsa)
				throw new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported key algorithm");
			var M = new TElRSAKeyMaterial();
			M.Generate(Bits);
			ResetKey();
			FAlgorithm = KeyAlgorithmRsa;
			SetRSAFromMaterial(M);
			FKeyMaterial = M;
			FIsPrivate = FIsPublic = true;
		}

		void SetRSAFromMaterial(TElRSAKeyMaterial M)
		{
			// The provider key's secret export is the RSAPrivateKey blob.
			byte[] Blob = null;
			int Size = 0;
			M.FCryptoKey.ExportSecret(ref Blob, 0, ref Size, null);
			Blob = new byte[Size];
			M.FCryptoKey.ExportSecret(ref Blob, 0, ref Size, null);
			SetRSAPrivateBlob(SBBufferUtils.__Global.CloneArray(Blob, 0, Size));
		}

		/// <summary>Takes the RSA values from an RSAPrivateKey blob.</summary>
		void SetRSAPrivateBlob(byte[] Blob)
		{
			byte[] n = null, e = null, d = null, p = null, q = null, dp = null, dq = null, u = null;
			int a = 0, b = 0, c = 0, f = 0, g = 0, h = 0, i = 0, j = 0;
			var K = new TElRSAKeyMaterial();
			K.DecodePrivateKey(Blob, 0, Blob.Length, ref n, 0, ref a, ref e, 0, ref b, ref d, 0, ref c, ref p, 0, ref f, ref q, 0, ref g, ref dp, 0, ref h, ref dq, 0, ref i, ref u, 0, ref j);
			n = new byte[a]; e = new byte[b]; d = new byte[c]; p = new byte[f]; q = new byte[g]; dp = new byte[h]; dq = new byte[i]; u = new byte[j];
			if (!K.DecodePrivateKey(Blob, 0, Blob.Length, ref n, 0, ref a, ref e, 0, ref b, ref d, 0, ref c, ref p, 0, ref f, ref q, 0, ref g, ref dp, 0, ref h, ref dq, 0, ref i, ref u, 0, ref j))
				throw new ESecureBlackboxError(ErrorInvalidKeyData, "Invalid RSA key");
			FRSAPublicModulus = n; FRSAPublicExponent = e; FRSAPrivateExponent = d; FRSAP = p; FRSAQ = q; FRSAIQMP = u;
			FKeyBlob = Blob;
			int Size = 0;
			byte[] Pub = null;
			K.EncodePublicKey(n, e, SBUtils.__Global.EmptyArray(), ref Pub, ref Size, true);
			Pub = new byte[Size];
			K.EncodePublicKey(n, e, SBUtils.__Global.EmptyArray(), ref Pub, ref Size, true);
			FPublicKeyBlob = Pub;
		}

		static byte[] CurveOID(int CurveID)
		{
			switch (CurveID)
			{
				case 0: return SBConstants.__Global.SB_OID_EC_SECP256R1;
				case 1: return SBConstants.__Global.SB_OID_EC_SECP384R1;
				case 2: return SBConstants.__Global.SB_OID_EC_SECP521R1;
				default: throw new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported curve");
			}
		}

		/// <summary>An ECDSA key on the SSH curve CurveID (nistp256/384/521).</summary>
		public void GenerateEC(int CurveID)
		{
			var M = new TElECKeyMaterial();
			M.CurveOID = CurveOID(CurveID);
			M.Generate();
			ResetKey();
			FAlgorithm = KeyAlgorithmEc;
			FCurveID = CurveID;
			// The key material's QX/QY drop leading zero bytes; the encoded point keeps each coordinate at the curve's length.
			byte[] Q = M.Q;
			int L = SBSSHConstants.__Global.SSH2EllipticCurvesKeyLengthsTable[CurveID];
			FECCD = M.D; FECCQX = SBBufferUtils.__Global.CloneArray(Q, 1, L); FECCQY = SBBufferUtils.__Global.CloneArray(Q, 1 + L, L);
			TrimParams();
			FKeyBlob = Cl(FECCD);
			FPublicKeyBlob = Q;
			FKeyMaterial = M;
			FIsPrivate = FIsPublic = true;
		}

		/// <summary>An Ed25519 (12) or Ed448 (13) key.</summary>
		public void GenerateEdDSA(int CurveID)
		{
			var M = new TElEdDSAKeyMaterial();
			M.Variant = CurveID == 13 ? TSBEdDSAAlgorithmVariant.edvEd448 : TSBEdDSAAlgorithmVariant.edvEd25519;
			M.Generate(0);
			ResetKey();
			FAlgorithm = KeyAlgorithmEd25519;
			FCurveID = CurveID == 13 ? 13 : CurveIdEd25519;
			FECEdPublic = M.PublicShare;
			FECEdPrivate = M.SecretShare;
			FKeyBlob = Cl(FECEdPrivate);
			FPublicKeyBlob = Cl(FECEdPublic);
			FKeyMaterial = M;
			FIsPrivate = FIsPublic = true;
		}

		/// <summary>The key of an X.509 certificate (Core.SshKeyManager.ImportFromCertificate): an RSA key, with its private part
		/// when the certificate holds one; the certificate is kept (Certificate) and the format becomes kfX509.</summary>
		public void Import(TElX509Certificate Certificate)
		{
			var M = Certificate.KeyMaterial as TElRSAKeyMaterial;
			if (M == null)
				throw new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported certificate key algorithm");
			ResetKey();
			FAlgorithm = KeyAlgorithmRsa;
			if (Certificate.PrivateKeyExists)
			{
				SetRSAFromMaterial(M);
				FIsPrivate = true;
			}
			else
			{
				FRSAPublicModulus = M.PublicModulus;
				FRSAPublicExponent = M.PublicExponent;
				TrimParams();
			}
			FIsPublic = true;
			FCert = Certificate;
			FKeyMaterial = TryBuildKeyMaterial();
			FKeyFormat = TSBSSHKeyFormat.kfX509;
		}

		#endregion

		#region key material

		/// <summary>The key material Sign/ValidateSignature use; none when the provider has no key of the algorithm.</summary>
		TElPublicKeyMaterial TryBuildKeyMaterial()
		{
			try
			{
				return BuildKeyMaterial();
			}
			catch (ESecureBlackboxError)
			{
				return null;
			}
		}

		TElPublicKeyMaterial BuildKeyMaterial()
		{
			switch (FAlgorithm)
			{
				case KeyAlgorithmRsa:
				{
					var M = new TElRSAKeyMaterial();
					if (FIsPrivate)
						M.LoadSecret(FKeyBlob, 0, FKeyBlob.Length);
					else
					{
						byte[] Spki = null;
						int Size = 0;
						M.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Spki, ref Size, false);
						Spki = new byte[Size];
						M.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Spki, ref Size, false);
						M.LoadPublic(Spki, 0, Size);
					}
					return M;
				}
				case KeyAlgorithmEc:
				{
					var M = new TElECKeyMaterial();
					M.CurveOID = CurveOID(FCurveID);
					M.QX = FECCQX;
					M.QY = FECCQY;
					if (FIsPrivate)
						M.D = FECCD;
					return M;
				}
				case KeyAlgorithmEd25519:
				{
					var M = new TElEdDSAKeyMaterial();
					M.Variant = FCurveID == 13 ? TSBEdDSAAlgorithmVariant.edvEd448 : TSBEdDSAAlgorithmVariant.edvEd25519;
					if (FIsPrivate)
						M.SecretShare = FECEdPrivate;
					M.PublicShare = FECEdPublic;
					return M;
				}
				default:
					return null;
			}
		}

		#endregion

		#region public key

		/// <summary>The SSH wire form of the public key (RFC 4253 6.6, RFC 5656 3.1, RFC 8709 4); null when the key has none.</summary>
		public byte[] GetPublicKeyBlob()
		{
			if (!FIsPublic && !FIsPrivate)
				return null;
			switch (FAlgorithm)
			{
				case KeyAlgorithmRsa:
					return Cat(EncodeString(SBSSHConstants.__Global.SSH_RSA_ID), EncodeMpint(FRSAPublicExponent), EncodeMpint(FRSAPublicModulus));
				case KeyAlgorithmDsa:
					return Cat(EncodeString(SBSSHConstants.__Global.SSH_DSS_ID), EncodeMpint(DsaP), EncodeMpint(DsaQ), EncodeMpint(DsaG), EncodeMpint(FDSSY));
				case KeyAlgorithmEc:
				{
					byte[] Curve = SBStrUtils.__Global.StrToUTF8(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]);
					return Cat(EncodeString(SBBufferUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_ECDSA_PREFIX, Curve)), EncodeString(Curve),
						EncodeString(SBBufferUtils.__Global.SBConcatArrays(new byte[] { UncompressedPointTag }, FECCQX, FECCQY)));
				}
				case KeyAlgorithmEd25519:
					return Cat(EncodeString(FCurveID == 13 ? SBSSHConstants.__Global.SSH_ED448_ID : SBSSHConstants.__Global.SSH_ED25519_ID), EncodeString(FECEdPublic));
				default:
					return null;
			}
		}

		byte[] AlgorithmName()
		{
			byte[] Blob = GetPublicKeyBlob();
			return SBSSHUtils.__Global.ReadBuffer(Blob, 0, Blob.Length);
		}

		static byte[] Cat(params byte[][] Parts)
		{
			return SBBufferUtils.__Global.SBConcatMultipleArrays(Parts);
		}

		/// <summary>Reads an RSA public key blob (string "ssh-rsa", mpint e, mpint n).</summary>
		protected internal bool ParsePublicKeyRSA(byte[] Blob, int Size)
		{
			try
			{
				int I = 0;
				byte[] Name = Next(Blob, ref I, Size);
				if (!SBBufferUtils.__Global.CompareContent(Name, SBSSHConstants.__Global.SSH_RSA_ID))
					return false;
				FRSAPublicExponent = Next(Blob, ref I, Size);
				FRSAPublicModulus = Next(Blob, ref I, Size);
				FAlgorithm = KeyAlgorithmRsa;
				TrimParams();
				return true;
			}
			catch (ESecureBlackboxError)
			{
				return false;
			}
		}

		/// <summary>Reads a DSA public key blob (string "ssh-dss", mpint p, q, g, y).</summary>
		protected internal bool ParsePublicKeyDSS(byte[] Blob, int Size)
		{
			try
			{
				int I = 0;
				if (!SBBufferUtils.__Global.CompareContent(Next(Blob, ref I, Size), SBSSHConstants.__Global.SSH_DSS_ID))
					return false;
				DsaP = Next(Blob, ref I, Size);
				DsaQ = Next(Blob, ref I, Size);
				DsaG = Next(Blob, ref I, Size);
				FDSSY = Next(Blob, ref I, Size);
				FAlgorithm = KeyAlgorithmDsa;
				TrimParams();
				return true;
			}
			catch (ESecureBlackboxError)
			{
				return false;
			}
		}

		/// <summary>Reads an ECDSA (string "ecdsa-sha2-[curve]", string curve, string Q) or EdDSA (string name, string key)
		/// public key blob; FAlgorithm tells which is expected.</summary>
		protected internal bool ParsePublicKeyECDSA(byte[] Blob, int Size)
		{
			try
			{
				int I = 0;
				byte[] Name = Next(Blob, ref I, Size);
				if (FAlgorithm == KeyAlgorithmEd25519)
				{
					bool Ed448 = SBBufferUtils.__Global.CompareContent(Name, SBSSHConstants.__Global.SSH_ED448_ID);
					if (!Ed448 && !SBBufferUtils.__Global.CompareContent(Name, SBSSHConstants.__Global.SSH_ED25519_ID))
						return false;
					FCurveID = Ed448 ? 13 : CurveIdEd25519;
					FECEdPublic = Next(Blob, ref I, Size);
					return (FECEdPublic.Length == (Ed448 ? 57 : 32));
				}
				string Curve = SBStrUtils.__Global.UTF8ToStr(Next(Blob, ref I, Size));
				int Id = Array.IndexOf(SBSSHConstants.__Global.SSH2CurveIdentifierStrings, Curve);
				if (Id < 0 || Id >= CurveIdEd25519)
					return false;
				byte[] Q = Next(Blob, ref I, Size);
				int L = SBSSHConstants.__Global.SSH2EllipticCurvesKeyLengthsTable[Id];
				if (Q.Length != 2 * L + 1 || Q[0] != UncompressedPointTag)
					return false;
				FCurveID = Id;
				FECCQX = SBBufferUtils.__Global.CloneArray(Q, 1, L);
				FECCQY = SBBufferUtils.__Global.CloneArray(Q, 1 + L, L);
				FAlgorithm = KeyAlgorithmEc;
				return true;
			}
			catch (ESecureBlackboxError)
			{
				return false;
			}
		}

		/// <summary>An SSH1 RSA public key line: decimal bits, exponent and modulus, then an optional comment (the form
		/// FormatPublicKeyDecimal writes).</summary>
		protected internal bool ParsePublicKeySSH1(byte[] Buffer, int Size)
		{
			string Line = System.Text.Encoding.ASCII.GetString(Buffer, 0, Size).TrimEnd('\r', '\n', '\0');
			string[] F = Line.Split(new[] { ' ' }, 4);
			System.Numerics.BigInteger E, N;
			int Bits;
			if (F.Length < 3 || !int.TryParse(F[0], System.Globalization.NumberStyles.None, null, out Bits) ||
				!System.Numerics.BigInteger.TryParse(F[1], System.Globalization.NumberStyles.None, null, out E) ||
				!System.Numerics.BigInteger.TryParse(F[2], System.Globalization.NumberStyles.None, null, out N) || N.IsZero)
				return false;
			FAlgorithm = KeyAlgorithmRsa;
			FRSAPublicExponent = Magnitude(E);
			FRSAPublicModulus = Magnitude(N);
			FComment = F.Length > 3 ? SBStrUtils.__Global.StrToUTF8(F[3]) : new byte[0];
			FKeyFormat = TSBSSHKeyFormat.kfSSH1;
			return true;
		}

		static byte[] Magnitude(System.Numerics.BigInteger V)
		{
			byte[] B = V.ToByteArray();
			Array.Reverse(B);
			byte[] T = B;
			trim(ref T);
			return T;
		}

		static byte[] Next(byte[] Blob, ref int I, int Size)
		{
			byte[] R = SBSSHUtils.__Global.ReadBuffer(Blob, I, Size);
			I += 4 + R.Length;
			return R;
		}

		public int LoadPublicKey(byte[] Buffer, int Size)
		{
			FKeyMaterial = null;
			try
			{
				if (!ParsePublicKey(Buffer, Size))
					return ErrorInvalidKeyData;
			}
			catch (ESecureBlackboxError)
			{
				return ErrorInvalidKeyData;
			}
			byte[] Blob = GetPublicKeyBlob();
			if (Blob == null)
				return ErrorUnsupportedKeyFormat;
			FPublicKeyBlob = PublicBlobOfValues();
			FKeyMaterial = TryBuildKeyMaterial();
			return 0;
		}

		byte[] PublicBlobOfValues()
		{
			switch (FAlgorithm)
			{
				case KeyAlgorithmEc: return SBBufferUtils.__Global.SBConcatArrays(new byte[] { UncompressedPointTag }, FECCQX, FECCQY);
				case KeyAlgorithmEd25519: return Cl(FECEdPublic);
				case KeyAlgorithmRsa:
				{
					var K = new TElRSAKeyMaterial();
					byte[] Pub = null;
					int Size = 0;
					K.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref Pub, ref Size, true);
					Pub = new byte[Size];
					K.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, SBUtils.__Global.EmptyArray(), ref Pub, ref Size, true);
					return Pub;
				}
				default: return FPublicKeyBlob;
			}
		}

		public int LoadPublicKey(string FileName)
		{
			byte[] B = File.ReadAllBytes(FileName);
			return LoadPublicKey(B, B.Length);
		}

		public int LoadPublicKey(Stream Stream)
		{
			byte[] B = ReadRest(Stream);
			return LoadPublicKey(B, B.Length);
		}

		static byte[] ReadRest(Stream S)
		{
			var M = new MemoryStream();
			S.CopyTo(M);
			return M.ToArray();
		}

		/// <summary>The public key as an OpenSSH line ("type base64 comment" and the line end) or, in kfIETF, an RFC 4716 block
		/// (the headers, Subject and Comment among them, then the base64 blob); other formats are unsupported.</summary>
		public int SavePublicKey(ref byte[] Buffer, ref int Size, TSBEOLMarker EOL)
		{
			byte[] Blob = GetPublicKeyBlob();
			if (Blob == null)
				return ErrorInvalidKeyData;
			string Eol = EOL == TSBEOLMarker.emLF ? "\n" : (EOL == TSBEOLMarker.emCR ? "\r" : "\r\n");
			if (FKeyFormat == TSBSSHKeyFormat.kfIETF)
				return PutOut(System.Text.Encoding.UTF8.GetBytes(IETFPublicKey(Blob, Eol)), ref Buffer, ref Size);
			if (FKeyFormat == TSBSSHKeyFormat.kfSSH1 && FAlgorithm == KeyAlgorithmRsa)
			{
				var Kb = new KeyBufferInfo { Key = this, Buffer = Buffer, Size = Size };
				int R = FormatPublicKeyDecimal(ref Kb);
				Size = Kb.Size;
				return R;
			}
			if (FKeyFormat == TSBSSHKeyFormat.kfOpenSSHCert && FCertBody != null && FCertBody.Length > 0)
				return PutOut(System.Text.Encoding.UTF8.GetBytes(SBStrUtils.__Global.UTF8ToStr(FCertKeyAlg) + " " + SBEncoding.__Global.Base64EncodeArray(FCertBody, false) +
					(FComment != null && FComment.Length > 0 ? " " + Comment : "") + Eol), ref Buffer, ref Size);
			if (FKeyFormat != TSBSSHKeyFormat.kfOpenSSH && FKeyFormat != TSBSSHKeyFormat.kfOpenSSH2)
				return ErrorUnsupportedKeyFormat;
			string Line = SBStrUtils.__Global.UTF8ToStr(AlgorithmName()) + " " + SBEncoding.__Global.Base64EncodeArray(Blob, false);
			if (FComment != null && FComment.Length > 0)
				Line += " " + Comment;
			Line += Eol;
			return PutOut(System.Text.Encoding.UTF8.GetBytes(Line), ref Buffer, ref Size);
		}

		string IETFPublicKey(byte[] Blob, string Eol)
		{
			var Kb = new KeyBufferInfo { Key = this };
			UpdateHeaders(ref Kb);
			var Kp = new KeyPassphraseInfo { Key = this };
			var Sb = new System.Text.StringBuilder("---- BEGIN SSH2 PUBLIC KEY ----").Append(Eol);
			for (int i = 0; i < FHeaders.Count; i++)
			{
				int C = FHeaders[i].IndexOf(": ", StringComparison.Ordinal);
				if (C > 0)
					Sb.Append(FormatHeaderItem(ref Kp, FHeaders[i].Substring(0, C + 2), FHeaders[i].Substring(C + 2)));
			}
			Sb.Append(EncodeBase64Lines(Blob));
			return Sb.Append("---- END SSH2 PUBLIC KEY ----").Append(Eol).ToString();
		}

		/// <summary>An RFC 4716 public key block ("---- BEGIN SSH2 PUBLIC KEY ----"): "Tag: value" headers (a trailing backslash
		/// continues a line, quotes around a value are dropped; Subject and Comment also fill the key's fields), then the base64
		/// wire blob. The SSH.com private-key envelope (IsPublic false) is not read.</summary>
		protected internal bool ParseIETFEnvelopedKey(byte[] Buffer, int Size, bool IsPublic, string Passphrase)
		{
			if (!IsPublic)
				return false;
			string[] Lines = System.Text.Encoding.UTF8.GetString(Buffer, 0, Size).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			var Body = new System.Text.StringBuilder();
			bool End = false;
			for (int i = 1; i < Lines.Length && !End; i++)
			{
				string L = Lines[i].Trim();
				if (L.StartsWith("---- END SSH2 PUBLIC KEY ----", StringComparison.Ordinal))
					End = true;
				else if (L.IndexOf(':') > 0)
				{
					while (L.EndsWith("\\", StringComparison.Ordinal) && i + 1 < Lines.Length)
						L = L.Substring(0, L.Length - 1) + Lines[++i].Trim();
					int C = L.IndexOf(':');
					string Tag = L.Substring(0, C).Trim(), Value = L.Substring(C + 1).Trim();
					if (Value.Length >= 2 && Value[0] == '"' && Value[Value.Length - 1] == '"')
						Value = Value.Substring(1, Value.Length - 2);
					FHeaders.Add(Tag + ": " + Value);
					if (string.Equals(Tag, "Comment", StringComparison.OrdinalIgnoreCase))
						Comment = Value;
					else if (string.Equals(Tag, "Subject", StringComparison.OrdinalIgnoreCase))
						Subject = Value;
				}
				else
					Body.Append(L);
			}
			bool R;
			try
			{
				R = ParsePublicKeyBlob(Convert.FromBase64String(Body.ToString()));
			}
			catch (FormatException)
			{
				return false;
			}
			catch (ESecureBlackboxError)
			{
				return false;
			}
			if (R)
				FKeyFormat = TSBSSHKeyFormat.kfIETF;
			return R;
		}

		static int PutOut(byte[] Data, ref byte[] Buffer, ref int Size)
		{
			if (Buffer == null || Size < Data.Length || Buffer.Length < Data.Length)
			{
				Size = Data.Length;
				return ErrorBufferTooSmall;
			}
			Array.Copy(Data, Buffer, Data.Length);
			Size = Data.Length;
			return 0;
		}

		public int SavePublicKey(string FileName, TSBEOLMarker EOL)
		{
			using (var F = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				return SavePublicKey(F, EOL);
		}

		public int SavePublicKey(Stream Stream, TSBEOLMarker EOL)
		{
			byte[] B = null;
			int Size = 0;
			SavePublicKey(ref B, ref Size, EOL);
			B = new byte[Size];
			int R = SavePublicKey(ref B, ref Size, EOL);
			if (R == 0)
				Stream.Write(B, 0, Size);
			return R;
		}

		#endregion

		#region private key (OpenSSH "openssh-key-v1")

		/// <summary>Loads an OpenSSH private key file; the other private-key forms go to their parsers (TElSSHKey.Declarations.cs).</summary>
		public int LoadPrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			string Text;
			try
			{
				Text = System.Text.Encoding.ASCII.GetString(Buffer, 0, Size);
			}
			catch (ArgumentException)
			{
				return ErrorInvalidKeyData;
			}
			int B = Text.IndexOf(OpenSSHBegin, StringComparison.Ordinal), E = Text.IndexOf(OpenSSHEnd, StringComparison.Ordinal);
			if (B < 0 || E < B)
				return Text.Contains("-----BEGIN RSA PRIVATE KEY-----") ? LoadPEMPrivateKey(Buffer, Size, Passphrase) : LoadOtherPrivateKey(Buffer, Size, Passphrase);
			byte[] Data;
			try
			{
				Data = Convert.FromBase64String(Text.Substring(B + OpenSSHBegin.Length, E - B - OpenSSHBegin.Length).Replace("\r", "").Replace("\n", "").Trim());
			}
			catch (FormatException)
			{
				return ErrorInvalidKeyData;
			}
			try
			{
				return ParseOpenSSHPrivateKey(Data, Passphrase);
			}
			catch (ESecureBlackboxError)
			{
				return ErrorInvalidKeyData;
			}
		}

		int ParseOpenSSHPrivateKey(byte[] Data, string Passphrase)
		{
			if (Data.Length < OpenSSHAuthMagic.Length || !SBBufferUtils.__Global.CompareMem(Data, 0, OpenSSHAuthMagic, 0, OpenSSHAuthMagic.Length))
				return ErrorInvalidKeyData;
			int I = OpenSSHAuthMagic.Length, Size = Data.Length;
			string Cipher = SBStrUtils.__Global.UTF8ToStr(Next(Data, ref I, Size));
			string Kdf = SBStrUtils.__Global.UTF8ToStr(Next(Data, ref I, Size));
			byte[] KdfOptions = Next(Data, ref I, Size);
			if (SBSSHUtils.__Global.ReadLength(Data, I, Size) != 1)
				return ErrorUnsupportedKeyFormat;
			I += 4;
			Next(Data, ref I, Size);
			byte[] Sec = Next(Data, ref I, Size);
			if (Cipher != "none" || Kdf != "none")
			{
				if (Cipher != "aes256-ctr" || Kdf != "bcrypt")
					return ErrorUnsupportedKeyFormat;
				if (string.IsNullOrEmpty(Passphrase))
					return ErrorInvalidPassphrase;
				int K = 0;
				byte[] Salt = Next(KdfOptions, ref K, KdfOptions.Length);
				int Rounds = (int)SBSSHUtils.__Global.ReadLength(KdfOptions, K, KdfOptions.Length);
				byte[] KeyIV = BCrypt_PBKDF(Passphrase, Salt, 48, Rounds);
				Sec = AesCtr(Sec, KeyIV);
				FKDFSalt = Salt;
				FKDFRounds = Rounds;
				FKeyProtectionAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
			}
			int J = 0;
			if (Sec.Length < 8 || SBSSHUtils.__Global.ReadLength(Sec, 0, Sec.Length) != SBSSHUtils.__Global.ReadLength(Sec, 4, Sec.Length))
				return ErrorInvalidPassphrase;
			FEncryptionCheckInt = SBSSHUtils.__Global.ReadLength(Sec, 0, Sec.Length);
			J = 8;
			string Type = SBStrUtils.__Global.UTF8ToStr(Next(Sec, ref J, Sec.Length));
			ResetKey();
			if (Type == "ssh-rsa")
			{
				byte[] n = Next(Sec, ref J, Sec.Length), e = Next(Sec, ref J, Sec.Length), d = Next(Sec, ref J, Sec.Length);
				Next(Sec, ref J, Sec.Length);
				byte[] p = Next(Sec, ref J, Sec.Length), q = Next(Sec, ref J, Sec.Length);
				var M = new TElRSAKeyMaterial();
				byte[] Blob = null;
				int L = 0;
				M.EncodePrivateKey(n, 0, n.Length, e, 0, e.Length, d, 0, d.Length, p, 0, p.Length, q, 0, q.Length, ref Blob, 0, ref L);
				Blob = new byte[L];
				M.EncodePrivateKey(n, 0, n.Length, e, 0, e.Length, d, 0, d.Length, p, 0, p.Length, q, 0, q.Length, ref Blob, 0, ref L);
				FAlgorithm = KeyAlgorithmRsa;
				SetRSAPrivateBlob(SBBufferUtils.__Global.CloneArray(Blob, 0, L));
			}
			else if (Type.StartsWith("ecdsa-sha2-", StringComparison.Ordinal))
			{
				string Curve = SBStrUtils.__Global.UTF8ToStr(Next(Sec, ref J, Sec.Length));
				int Id = Array.IndexOf(SBSSHConstants.__Global.SSH2CurveIdentifierStrings, Curve);
				byte[] Q = Next(Sec, ref J, Sec.Length);
				if (Id < 0 || Id >= CurveIdEd25519)
					return ErrorUnsupportedKeyFormat;
				int L = SBSSHConstants.__Global.SSH2EllipticCurvesKeyLengthsTable[Id];
				if (Q.Length != 2 * L + 1 || Q[0] != UncompressedPointTag)
					return ErrorInvalidKeyData;
				FAlgorithm = KeyAlgorithmEc;
				FCurveID = Id;
				FECCQX = SBBufferUtils.__Global.CloneArray(Q, 1, L);
				FECCQY = SBBufferUtils.__Global.CloneArray(Q, 1 + L, L);
				FECCD = Next(Sec, ref J, Sec.Length);
				TrimParams();
				FKeyBlob = Cl(FECCD);
				FPublicKeyBlob = Q;
			}
			else if (Type == "ssh-ed25519" || Type == "ssh-ed448")
			{
				int L = Type == "ssh-ed448" ? 57 : 32;
				FAlgorithm = KeyAlgorithmEd25519;
				FCurveID = L == 57 ? 13 : CurveIdEd25519;
				FECEdPublic = Next(Sec, ref J, Sec.Length);
				byte[] Priv = Next(Sec, ref J, Sec.Length);
				if (FECEdPublic.Length != L || (Priv.Length != L && Priv.Length != 2 * L))
					return ErrorInvalidKeyData;
				FECEdPrivate = SBBufferUtils.__Global.CloneArray(Priv, 0, L);
				FKeyBlob = Cl(FECEdPrivate);
				FPublicKeyBlob = Cl(FECEdPublic);
			}
			else
				return ErrorUnsupportedKeyFormat;
			FComment = Next(Sec, ref J, Sec.Length);
			for (int P = 1; J < Sec.Length; P++, J++)
				if (Sec[J] != (byte)P)
					return ErrorInvalidKeyData;
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH2;
			FIsPrivate = FIsPublic = true;
			FKeyMaterial = TryBuildKeyMaterial();
			return 0;
		}

		/// <summary>aes256-ctr over Data with the 32-byte key and 16-byte counter block of KeyIV (OpenSSH's key encryption).</summary>
		static byte[] AesCtr(byte[] Data, byte[] KeyIV)
		{
			var C = new SBSymmetricCrypto.TElAESSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR, null);
			var K = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
			K.Key = SBBufferUtils.__Global.CloneArray(KeyIV, 0, 32);
			K.IV = SBBufferUtils.__Global.CloneArray(KeyIV, 32, 16);
			C.KeyMaterial = K;
			byte[] Out = new byte[Data.Length];
			int OutSize = Out.Length;
			C.Encrypt(Data, 0, Data.Length, ref Out, 0, ref OutSize);
			return Out;
		}

		/// <summary>Writes the private key in the key's format: kfOpenSSH2 (OpenSSH key file, aes256-ctr under bcrypt_pbkdf with a
		/// passphrase), kfOpenSSH (PEM RSA key, else as kfOpenSSH2), kfPKCS8 (RSA), kfPuTTY/kfPuTTY3 (PuTTY key file).</summary>
		public int SavePrivateKey(ref byte[] Buffer, ref int Size, string Passphrase)
		{
			if (!FIsPrivate)
				return ErrorNoPrivateKey;
			if (FKeyFormat != TSBSSHKeyFormat.kfOpenSSH && FKeyFormat != TSBSSHKeyFormat.kfOpenSSH2 && !(FKeyFormat == TSBSSHKeyFormat.kfPKCS8 && FAlgorithm == KeyAlgorithmRsa) &&
				FKeyFormat != TSBSSHKeyFormat.kfPuTTY && FKeyFormat != TSBSSHKeyFormat.kfPuTTY3)
				return ErrorUnsupportedKeyFormat;
			byte[] Key;
			try
			{
				Key = FKeyFormat == TSBSSHKeyFormat.kfPuTTY || FKeyFormat == TSBSSHKeyFormat.kfPuTTY3 ? WritePuTTYPrivateKey(Passphrase, FKeyFormat == TSBSSHKeyFormat.kfPuTTY3) :
					FKeyFormat == TSBSSHKeyFormat.kfPKCS8 ? WritePKCS8PrivateKey(Passphrase) :
					FKeyFormat == TSBSSHKeyFormat.kfOpenSSH && FAlgorithm == KeyAlgorithmRsa ? WritePEMPrivateKey(Passphrase) : WriteOpenSSHPrivateKey(Passphrase);
			}
			catch (ESecureBlackboxError)
			{
				return ErrorInternal;
			}
			if (Key == null)
				return ErrorUnsupportedKeyFormat;
			return PutOut(Key, ref Buffer, ref Size);
		}

		byte[] WriteOpenSSHPrivateKey(string Passphrase)
		{
			byte[] Body;
			switch (FAlgorithm)
			{
				case KeyAlgorithmRsa:
					Body = Cat(EncodeMpint(FRSAPublicModulus), EncodeMpint(FRSAPublicExponent), EncodeMpint(FRSAPrivateExponent), EncodeMpint(FRSAIQMP), EncodeMpint(FRSAP), EncodeMpint(FRSAQ));
					break;
				case KeyAlgorithmEc:
				{
					byte[] Curve = SBStrUtils.__Global.StrToUTF8(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FCurveID]);
					Body = Cat(EncodeString(Curve), EncodeString(SBBufferUtils.__Global.SBConcatArrays(new byte[] { UncompressedPointTag }, FECCQX, FECCQY)), EncodeMpint(FECCD));
					break;
				}
				case KeyAlgorithmEd25519:
					Body = Cat(EncodeString(FECEdPublic), EncodeString(SBSSHKeyStorage.__Global.G_DuplicatePublicKeyInOpenSSHEdDSA ? SBBufferUtils.__Global.SBConcatArrays(FECEdPrivate, FECEdPublic) : FECEdPrivate));
					break;
				default:
					return null;
			}
			bool Encrypt = !string.IsNullOrEmpty(Passphrase);
			int Block = Encrypt ? 16 : 8;
			byte[] Check = new byte[4];
			SBRandom.__Global.SBRndGenerate(Check, 0, 4);
			byte[] Sec = Cat(Check, Check, EncodeString(AlgorithmName()), Body, EncodeString(FComment ?? new byte[0]));
			int Pad = (Block - Sec.Length % Block) % Block;
			byte[] Padding = new byte[Pad];
			for (int i = 0; i < Pad; i++)
				Padding[i] = (byte)(i + 1);
			Sec = Cat(Sec, Padding);
			byte[] KdfOptions = new byte[0];
			if (Encrypt)
			{
				byte[] Salt = FPreserveLoadedKeyParams && FKDFSalt != null && FKDFSalt.Length > 0 ? FKDFSalt : new byte[16];
				if (Salt != FKDFSalt)
					SBRandom.__Global.SBRndGenerate(Salt, 0, Salt.Length);
				int Rounds = FKDFRounds > 0 ? FKDFRounds : 16;
				KdfOptions = Cat(EncodeString(Salt), SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Rounds));
				Sec = AesCtr(Sec, BCrypt_PBKDF(Passphrase, Salt, 48, Rounds));
			}
			byte[] Data = Cat(OpenSSHAuthMagic, EncodeString(SBStrUtils.__Global.StrToUTF8(Encrypt ? "aes256-ctr" : "none")),
				EncodeString(SBStrUtils.__Global.StrToUTF8(Encrypt ? "bcrypt" : "none")), EncodeString(KdfOptions),
				SBBufferUtils.__Global.GetByteArrayFromDWordBE(1), EncodeString(GetPublicKeyBlob()), EncodeString(Sec));
			string B64 = Convert.ToBase64String(Data);
			var Sb = new System.Text.StringBuilder(OpenSSHBegin).Append('\n');
			for (int i = 0; i < B64.Length; i += 70)
				Sb.Append(B64, i, Math.Min(70, B64.Length - i)).Append('\n');
			Sb.Append(OpenSSHEnd).Append('\n');
			return System.Text.Encoding.ASCII.GetBytes(Sb.ToString());
		}

		/// <summary>The older OpenSSH private key: a PEM "RSA PRIVATE KEY" block (RSAPrivateKey), optionally encrypted (DEK-Info).</summary>
		int LoadPEMPrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			byte[] In = SBBufferUtils.__Global.CloneArray(Buffer, 0, Size), Blob = null;
			int BlobSize = 0;
			string Header = "";
			SBPEM.__Global.Decode(In, ref Blob, Passphrase, ref BlobSize, ref Header);
			Blob = new byte[BlobSize];
			int R = SBPEM.__Global.Decode(In, ref Blob, Passphrase, ref BlobSize, ref Header);
			if (R == 7428)
				return ErrorInvalidPassphrase;
			if (R != 0)
				return ErrorInvalidKeyData;
			ResetKey();
			FAlgorithm = KeyAlgorithmRsa;
			try
			{
				SetRSAPrivateBlob(SBBufferUtils.__Global.CloneArray(Blob, 0, BlobSize));
			}
			catch (ESecureBlackboxError)
			{
				return string.IsNullOrEmpty(Passphrase) ? ErrorInvalidKeyData : ErrorInvalidPassphrase;
			}
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSH;
			FIsPrivate = FIsPublic = true;
			FKeyMaterial = TryBuildKeyMaterial();
			return 0;
		}

		/// <summary>A PKCS#8 private key (PEM "PRIVATE KEY"/"ENCRYPTED PRIVATE KEY" or DER) holding an RSA or DSA key.</summary>
		int LoadPKCS8PrivateKey(byte[] Buffer, int Size, string Passphrase)
		{
			var K = new SBPKCS8.TElPKCS8PrivateKey();
			int R = K.LoadFromBuffer(Buffer, 0, Size, Passphrase);
			if (R != 0)
				return string.IsNullOrEmpty(Passphrase) || R == 7425 ? ErrorInvalidKeyData : ErrorInvalidPassphrase;
			ResetKey();
			if (SBBufferUtils.__Global.CompareContent(K.KeyAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
			{
				FAlgorithm = KeyAlgorithmRsa;
				SetRSAPrivateBlob(K.KeyMaterial);
			}
			else if (SBBufferUtils.__Global.CompareContent(K.KeyAlgorithm, SBConstants.__Global.SB_OID_DSA))
			{
				FAlgorithm = KeyAlgorithmDsa;
				if (!ExtractDSAParamsFromPKCS8(K))
					return ErrorInvalidKeyData;
			}
			else
				return ErrorUnsupportedKeyFormat;
			FKeyFormat = TSBSSHKeyFormat.kfPKCS8;
			FIsPrivate = FIsPublic = true;
			FKeyMaterial = TryBuildKeyMaterial();
			return 0;
		}

		/// <summary>An RSA key as a PKCS#8 PEM block (encrypted under PBES2 with Passphrase).</summary>
		byte[] WritePKCS8PrivateKey(string Passphrase)
		{
			var K = new SBPKCS8.TElPKCS8PrivateKey();
			K.KeyAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
			K.KeyAlgorithmParams = new byte[] { 5, 0 };
			K.KeyMaterial = FKeyBlob;
			int Size = 0;
			K.SaveToBuffer(null, 0, ref Size, Passphrase, true);
			byte[] Out = new byte[Size];
			if (K.SaveToBuffer(Out, 0, ref Size, Passphrase, true) != 0)
				return null;
			return SBBufferUtils.__Global.CloneArray(Out, 0, Size);
		}

		byte[] WritePEMPrivateKey(string Passphrase)
		{
			int Alg = string.IsNullOrEmpty(Passphrase) ? 28682 : (FKeyProtectionAlgorithm != 0 ? FKeyProtectionAlgorithm : SBConstants.__Global.SB_ALGORITHM_CNT_AES128);
			byte[] Out = null;
			int Size = 0;
			SBPEM.__Global.EncodeEx(FKeyBlob, ref Out, ref Size, "RSA PRIVATE KEY", Alg, Passphrase);
			Out = new byte[Size];
			if (!SBPEM.__Global.EncodeEx(FKeyBlob, ref Out, ref Size, "RSA PRIVATE KEY", Alg, Passphrase))
				return null;
			return SBBufferUtils.__Global.CloneArray(Out, 0, Size);
		}

		public int LoadPrivateKey(string FileName, string Passphrase)
		{
			byte[] B = File.ReadAllBytes(FileName);
			return LoadPrivateKey(B, B.Length, Passphrase);
		}

		public int LoadPrivateKey(Stream Stream, string Passphrase)
		{
			byte[] B = ReadRest(Stream);
			return LoadPrivateKey(B, B.Length, Passphrase);
		}

		public int SavePrivateKey(string FileName, string Passphrase)
		{
			using (var F = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				return SavePrivateKey(F, Passphrase);
		}

		public int SavePrivateKey(Stream Stream, string Passphrase)
		{
			byte[] B = null;
			int Size = 0;
			int R = SavePrivateKey(ref B, ref Size, Passphrase);
			if (R != ErrorBufferTooSmall)
				return R;
			B = new byte[Size];
			R = SavePrivateKey(ref B, ref Size, Passphrase);
			if (R == 0)
				Stream.Write(B, 0, Size);
			return R;
		}

		#endregion
	}
}
