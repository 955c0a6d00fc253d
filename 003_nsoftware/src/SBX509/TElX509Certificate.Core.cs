// Written from its callers (the other TElX509Certificate files, TElX509CertificateChain, SBCRL, SBOCSP*, SBPKCS7, the
// certificate storages and validator): the core of TElX509Certificate is absent from the first commit — its fields,
// constructors, the DER reader, the signature checks and the properties. Only the members called.
using System;
using SBASN1Tree;

namespace SBX509
{
	/// <summary>
	/// The distinguished name parts of a certificate as plain strings.
	/// </summary>
	public struct TName
	{
		public string Country;
		public string StateOrProvince;
		public string Locality;
		public string Organization;
		public string OrganizationUnit;
		public string CommonName;
		public string EMailAddress;

		public void Release()
		{
			Country = null;
			StateOrProvince = null;
			Locality = null;
			Organization = null;
			OrganizationUnit = null;
			CommonName = null;
			EMailAddress = null;
		}
	}

	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		protected internal TElTBSCertificate FtbsCertificate;
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;
		protected internal byte[] FPData;
		protected internal int FAllSize;
		protected internal SBRDN.TElRelativeDistinguishedName FIssuerRDN;
		protected internal SBRDN.TElRelativeDistinguishedName FSubjectRDN;
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithm;
		protected internal byte[] FSignature;
		protected internal SBX509Ext.TElCertificateExtensions FCertificateExtensions;
		protected internal byte[] FEncodedIssuer;
		protected internal byte[] FPublicKeyBlob;
		protected internal int FCertificateOffset;
		protected internal int FCertificateSize;
		protected internal bool FNegativeSerial;
		protected internal bool FIgnoreVersion;
		protected internal bool FStrictMode;
		protected internal int FErrorCode;
		protected internal TElX509Certificate FCACert;
		protected internal TElX509CertificateChain FChain;
		protected internal TElBaseCertStorage FCertStorage;
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal SBCryptoProv.TElCustomCryptoKey FSigningKey;
		protected internal TName FIssuerName;
		protected internal TName FSubjectName;
		protected internal TName FNewSubject;
		protected internal TName FNewIssuer;
		protected internal SBPublicKeyCrypto.TSBKeyStoreFormat FOutputStoreFormat;
		protected internal bool FReportErrorOnPartialLoad;
		protected internal bool FCheckFormatOnly;
		protected internal bool FSaveECParameters;
		protected internal string FFriendlyName;
		protected internal int FGroup;
		protected internal int FSource;
		protected internal int FBelongsTo;
		protected internal string FStorageName;
		protected internal int FPreferredHashAlgorithm;

		public TElX509Certificate(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			FtbsCertificate = new TElTBSCertificate();
			FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
			FSubjectRDN = new SBRDN.TElRelativeDistinguishedName();
			FCertificateExtensions = new SBX509Ext.TElCertificateExtensions();
			FOutputStoreFormat = SBPublicKeyCrypto.TSBKeyStoreFormat.ksfRaw;
			FStorageName = SBStrUtils.__Global.EmptyString;
			FFriendlyName = SBStrUtils.__Global.EmptyString;
			FPreferredHashAlgorithm = SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN;
		}

		public TElX509Certificate() : this(null)
		{
		}

		public virtual TElX509Certificate.MetaClass GetMetaClass()
		{
			return TElX509Certificate.MetaClass.Instance;
		}

		/// <summary>
		/// Drops the loaded certificate: its data, names, key, signature and TBS fields. The extension container is cleared by
		/// the loader itself.
		/// </summary>
		protected internal void ClearData()
		{
			FtbsCertificate.Clear();
			FIssuerRDN.Clear();
			FSubjectRDN.Clear();
			FIssuerName.Release();
			FSubjectName.Release();
			object tempObj;
			if (SBUtils.__Global.IsAlive(FKeyMaterial))
			{
				tempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)tempObj;
			}
			if (SBUtils.__Global.IsAlive(FSignatureAlgorithm))
			{
				tempObj = FSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)tempObj;
			}
			SBUtils.__Global.ReleaseArray(ref FSignature);
			SBUtils.__Global.ReleaseArray(ref FEncodedIssuer);
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
			SBUtils.__Global.ReleaseArray(ref FPData);
			FAllSize = 0;
			FCertificateOffset = 0;
			FCertificateSize = 0;
			FNegativeSerial = false;
		}

		/// <summary>
		/// Parses FPData (FAllSize bytes): Certificate ::= SEQUENCE { tbsCertificate, signatureAlgorithm, signatureValue BIT
		/// STRING }, then builds the key material from the subject public key.
		/// </summary>
		protected internal void ReadCertificate()
		{
			TElX509Certificate self = this;
			TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!root.LoadFromBuffer(FPData, 0, FAllSize) || root.Count != 1 || !root.GetField(0).CheckType(0x30, true))
				{
					throw new EElX509Error(20493, SBX509.__Global.SInvalidCertificate);
				}
				TElASN1ConstrainedTag cert = TElASN1CustomTag.op_Implicit(root.GetField(0));
				if (cert.Count != 3 || !cert.GetField(0).CheckType(0x30, true) || !cert.GetField(1).CheckType(0x30, true) || !cert.GetField(2).CheckType(0x03, false))
				{
					throw new EElX509Error(20493, SBX509.__Global.SInvalidCertificate);
				}
				ParseTbsCertificate(TElASN1CustomTag.op_Implicit(cert.GetField(0)));
				ParseSignatureAlgorithm(TElASN1CustomTag.op_Implicit(cert.GetField(1)));
				byte[] sigContent = TElASN1CustomTag.op_Implicit(cert.GetField(2)).Content;
				// The first octet of the BIT STRING counts the unused bits; a signature always has none.
				if ((sigContent == null ? 0 : sigContent.Length) < 1 || sigContent[0] != 0)
				{
					throw new EElX509Error(20493, SBX509.__Global.SInvalidtbsCert);
				}
				FSignature = SBBufferUtils.__Global.CloneArray(sigContent, 1, sigContent.Length - 1);
			}
			finally
			{
				object tempObj = root;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				root = (TElASN1ConstrainedTag)tempObj;
			}
			FKeyMaterial = CreateKeyMaterial(FPublicKeyBlob, FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm);
		}

		/// <summary>
		/// Wraps the bare key from the subject public key's BIT STRING in key material matching the identifier. Any other
		/// algorithm gives null: the certificate is then loaded without key material.
		/// </summary>
		internal protected SBPublicKeyCrypto.TElPublicKeyMaterial CreateKeyMaterial(byte[] KeyBlob, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial Result;
			if (!SBUtils.__Global.IsAlive(KeyAlgorithm))
			{
				return null;
			}
			if (KeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier || KeyAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier || KeyAlgorithm is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElRSAKeyMaterial();
				(Result as SBPublicKeyCrypto.TElRSAKeyMaterial).RawPublicKey = true;
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElDSAKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElECKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElEdDSAKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElMLDSAAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElMLDSAKeyMaterial();
			}
			else if (KeyAlgorithm is SBAlgorithmIdentifier.TElMLKEMAlgorithmIdentifier)
			{
				Result = new SBPublicKeyCrypto.TElMLKEMKeyMaterial();
			}
			else
			{
				Result = null;
			}
			if (Result != null)
			{
				Result.LoadParameters(KeyAlgorithm);
				Result.LoadPublic(KeyBlob, 0, (KeyBlob == null) ? 0 : KeyBlob.Length);
			}
			return Result;
		}

		/// <summary>
		/// Stores a name attribute in the matching TName part; attributes TName has no part for are left to the RDN.
		/// </summary>
		protected internal void AddFieldByOID(ref TName Name, byte[] OID, byte Tag, byte[] Content)
		{
			SBASN1Tree.TElASN1SimpleTag valueTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			valueTag.Content = Content;
			string value = SBASN1Tree.__Global.ASN1ReadString(valueTag, Tag);
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COMMON_NAME))
			{
				Name.CommonName = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_COUNTRY))
			{
				Name.Country = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_LOCALITY))
			{
				Name.Locality = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE))
			{
				Name.StateOrProvince = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_ORGANIZATION))
			{
				Name.Organization = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT))
			{
				Name.OrganizationUnit = value;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_CERT_OID_EMAIL))
			{
				Name.EMailAddress = value;
			}
		}

		/// <summary>
		/// Checks the certificate's signature with its own public key (a self-signed certificate).
		/// </summary>
		public bool Validate()
		{
			return ValidateWithCA(this);
		}

		/// <summary>
		/// Checks the certificate's signature over its TBS part with the public key of CACertificate. False when either is not
		/// loaded, the algorithm has no verifier, or verification fails or throws.
		/// </summary>
		public bool ValidateWithCA(TElX509Certificate CACertificate)
		{
			byte[] tbs;
			SBPublicKeyCrypto.TElPublicKeyCrypto PKCrypto;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory KeyFactory;
			if (!SBUtils.__Global.IsAlive(CACertificate) || FAllSize == 0 || !SBUtils.__Global.IsAlive(FSignatureAlgorithm) || !SBUtils.__Global.IsAlive(CACertificate.FKeyMaterial))
			{
				return false;
			}
			tbs = SBBufferUtils.__Global.CloneArray(FPData, FCertificateOffset, FCertificateSize);
			KeyFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(null);
			try
			{
				PKCrypto = KeyFactory.CreateInstance(FSignatureAlgorithm.Algorithm);
			}
			finally
			{
				object tempObj = KeyFactory;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				KeyFactory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)tempObj;
			}
			if (!SBUtils.__Global.IsAlive(PKCrypto))
			{
				return false;
			}
			try
			{
				// The TBS bytes themselves are passed: the crypto object hashes them with the signature algorithm's hash.
				PKCrypto.InputIsHash = false;
				if (PKCrypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
				{
					(PKCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				if (FSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
				{
					PKCrypto.LoadParameters(FSignatureAlgorithm);
				}
				PKCrypto.KeyMaterial = CACertificate.FKeyMaterial;
				try
				{
					return PKCrypto.VerifyDetached(tbs, 0, (tbs == null) ? 0 : tbs.Length, FSignature, 0, (FSignature == null) ? 0 : FSignature.Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}
					return false;
				}
			}
			finally
			{
				object tempObj = PKCrypto;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				PKCrypto = (SBPublicKeyCrypto.TElPublicKeyCrypto)tempObj;
			}
		}

		/// <summary>
		/// Copies out the RSA modulus and public exponent. With a buffer shorter than needed only the sizes are set and the
		/// result is false.
		/// </summary>
		public bool GetRSAParams(ref byte[] RSAModulus, ref int RSAModulusSize, ref byte[] RSAPublicKey, ref int RSAPublicKeySize)
		{
			SBPublicKeyCrypto.TElRSAKeyMaterial key = FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
			if (key == null)
			{
				RSAModulusSize = 0;
				RSAPublicKeySize = 0;
				return false;
			}
			byte[] m = key.PublicModulus;
			byte[] e = key.PublicExponent;
			return CopyParams(m, ref RSAModulus, ref RSAModulusSize) & CopyParams(e, ref RSAPublicKey, ref RSAPublicKeySize);
		}

		/// <summary>
		/// Copies out the DSA domain parameters and public value, in the same two-pass way as GetRSAParams.
		/// </summary>
		public bool GetDSSParams(ref byte[] DSSP, ref int DSSPSize, ref byte[] DSSQ, ref int DSSQSize, ref byte[] DSSG, ref int DSSGSize, ref byte[] DSSY, ref int DSSYSize)
		{
			SBPublicKeyCrypto.TElDSAKeyMaterial key = FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial;
			if (key == null)
			{
				DSSPSize = 0;
				DSSQSize = 0;
				DSSGSize = 0;
				DSSYSize = 0;
				return false;
			}
			bool r = CopyParams(key.P, ref DSSP, ref DSSPSize);
			r = CopyParams(key.Q, ref DSSQ, ref DSSQSize) & r;
			r = CopyParams(key.G, ref DSSG, ref DSSGSize) & r;
			r = CopyParams(key.Y, ref DSSY, ref DSSYSize) & r;
			return r;
		}

		internal static bool CopyParams(byte[] Value, ref byte[] Buffer, ref int Size)
		{
			int len = (Value == null) ? 0 : Value.Length;
			if ((Buffer == null ? 0 : Buffer.Length) < len)
			{
				Size = len;
				return false;
			}
			SBBufferUtils.__Global.SBMove(Value, 0, Buffer, 0, len);
			Size = len;
			return true;
		}

		/// <summary>
		/// The SHA-1 hash of the whole encoded certificate.
		/// </summary>
		public SBTypes.TMessageDigest160 GetHashSHA1()
		{
			return SBSHA.__Global.HashSHA1(CertificateBinary);
		}

		/// <summary>
		/// The SHA-256 hash of the whole encoded certificate.
		/// </summary>
		public SBTypes.TMessageDigest256 GetHashSHA256()
		{
			return SBSHA2.__Global.HashSHA256(CertificateBinary);
		}

		/// <summary>
		/// The subject public key as it stands in the BIT STRING (without the unused-bits octet).
		/// </summary>
		public void GetPublicKeyBlob(out byte[] Buffer)
		{
			Buffer = SBBufferUtils.__Global.CloneArray(FPublicKeyBlob);
		}

		public byte[] GetPublicKeyBlob()
		{
			return SBBufferUtils.__Global.CloneArray(FPublicKeyBlob);
		}

		public bool CheckFormatOnly
		{
			get { return FCheckFormatOnly; }
			set { FCheckFormatOnly = value; }
		}

		/// <summary>
		/// True when the key material holds a private key that can be taken out; a PFX save then exports it with the
		/// certificate. Setting it false keeps the key out (CertificateManager sets it before each save).
		/// </summary>
		public bool ExportKey
		{
			get { return FExportKey && PrivateKeyExtractable; }
			set { FExportKey = value; }
		}
		protected internal bool FExportKey = true;

		public bool PrivateKeyExtractable
		{
			get { return PrivateKeyExists && FKeyMaterial.Exportable; }
		}

		/// <summary>
		/// The hash algorithm to use with this certificate's key where the certificate does not name one.
		/// </summary>
		public int PreferredHashAlgorithm
		{
			get { return FPreferredHashAlgorithm; }
			set { FPreferredHashAlgorithm = value; }
		}

		/// <summary>
		/// The issuer Name as encoded in the certificate.
		/// </summary>
		public byte[] EncodedIssuer
		{
			get { return FEncodedIssuer; }
		}

		public bool PrivateKeyExists
		{
			get { return SBUtils.__Global.IsAlive(FKeyMaterial) && FKeyMaterial.SecretKey; }
		}

		public bool SelfSigned
		{
			get { return FAllSize > 0 && SBRDN.__Global.CompareRDN(FIssuerRDN, FSubjectRDN); }
		}

		public SBRDN.TElRelativeDistinguishedName SubjectRDN
		{
			get { return FSubjectRDN; }
		}

		public SBRDN.TElRelativeDistinguishedName IssuerRDN
		{
			get { return FIssuerRDN; }
		}

		public TName SubjectName
		{
			get { return FSubjectName; }
		}

		public TName IssuerName
		{
			get { return FIssuerName; }
		}

		public byte[] SerialNumber
		{
			get { return FtbsCertificate.FSerialNumber; }
			set { FtbsCertificate.FSerialNumber = value; }
		}

		public bool NegativeSerial
		{
			get { return FNegativeSerial; }
		}

		public byte Version
		{
			get { return FtbsCertificate.FVersion; }
		}

		public DateTime ValidFrom
		{
			get { return FtbsCertificate.FValidity.NotBefore; }
			set { FtbsCertificate.FValidity.NotBefore = value; }
		}

		public DateTime ValidTo
		{
			get { return FtbsCertificate.FValidity.NotAfter; }
			set { FtbsCertificate.FValidity.NotAfter = value; }
		}

		public int PublicKeyAlgorithm
		{
			get { return FtbsCertificate.FSubjectPublicKeyInfo.PublicKeyAlgorithm; }
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
		{
			get { return FtbsCertificate.FSubjectPublicKeyInfo.FAlgorithm; }
		}

		/// <summary>
		/// The SB_CERT_ALGORITHM_* code of the outer signature algorithm, 65535 when none was read.
		/// </summary>
		public int SignatureAlgorithm
		{
			get { return SBUtils.__Global.IsAlive(FSignatureAlgorithm) ? FSignatureAlgorithm.Algorithm : 65535; }
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get { return FSignatureAlgorithm; }
		}

		public byte[] Signature
		{
			get { return FSignature; }
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
		}

		public SBX509Ext.TElCertificateExtensions Extensions
		{
			get { return FCertificateExtensions; }
		}

		/// <summary>
		/// A copy of the encoded certificate; null when none is loaded.
		/// </summary>
		public byte[] CertificateBinary
		{
			get { return (FAllSize == 0) ? null : SBBufferUtils.__Global.CloneArray(FPData, 0, FAllSize); }
		}

		public int CertificateSize
		{
			get { return FAllSize; }
		}

		public TElX509CertificateChain Chain
		{
			get { return FChain; }
			// (br) The certificate validator detaches the chain of its working copies.
			set { FChain = value; }
		}

		public TElBaseCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public string StorageName
		{
			get { return FStorageName; }
			set { FStorageName = value; }
		}

		public int BelongsTo
		{
			get { return FBelongsTo; }
			set { FBelongsTo = value; }
		}

		public string FriendlyName
		{
			get { return FFriendlyName; }
			set { FFriendlyName = value; }
		}

		public int Source
		{
			get { return FSource; }
			set { FSource = value; }
		}

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get { return FCryptoProvider; }
			set { FCryptoProvider = value; }
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		public bool StrictMode
		{
			get { return FStrictMode; }
			set { FStrictMode = value; }
		}

		public bool IgnoreVersion
		{
			get { return FIgnoreVersion; }
			set { FIgnoreVersion = value; }
		}

		public bool ReportErrorOnPartialLoad
		{
			get { return FReportErrorOnPartialLoad; }
			set { FReportErrorOnPartialLoad = value; }
		}

		public bool SaveECParameters
		{
			get { return FSaveECParameters; }
			set { FSaveECParameters = value; }
		}

		public SBPublicKeyCrypto.TSBKeyStoreFormat OutputStoreFormat
		{
			get { return FOutputStoreFormat; }
			set { FOutputStoreFormat = value; }
		}
	}
}
