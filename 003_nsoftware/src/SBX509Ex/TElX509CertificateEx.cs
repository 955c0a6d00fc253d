using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace SBX509Ex
{
	// Written from its callers (Core.CertificateManager2 and Core.CertificateEntry), only the members they name. The
	// load, export and key members work over TElX509Certificate; Generate* encode the TBSCertificate (v3) and sign it through
	// TElPublicKeyCryptoFactory as the first-commit SBCRLEx signs a CRL (RSA keys: the built-in provider generates and signs RSA only).
	public class TElX509CertificateEx : SBX509.TElX509Certificate
	{
		protected internal bool FPreserveKeyMaterial;
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenSignatureAlgorithm;
		protected internal string FPKCS11Label = SBStrUtils.__Global.EmptyString;

		public event TSBCertRemoteSignEvent OnRemoteSign;

		public TElX509CertificateEx(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
			FRemoteSigningParams.CertificateIndex = -1;
		}

		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get { return FRemoteSigningParams; }
		}

		/// <summary>The signature algorithm the last Generate signed with.</summary>
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier GenSignatureAlgorithm
		{
			get { return FGenSignatureAlgorithm; }
		}

		public bool PreserveKeyMaterial
		{
			get { return FPreserveKeyMaterial; }
			set { FPreserveKeyMaterial = value; }
		}

		/// <summary>The PKCS#11 object label of the key; software keys have none.</summary>
		public string PKCS11Label
		{
			get { return FPKCS11Label; }
		}

		/// <summary>Stores a clone of the key material; the caller keeps its own.</summary>
		public void SetKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
		{
			object TempObj;
			if (FKeyMaterial != null)
			{
				TempObj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)TempObj;
			}
			FKeyMaterial = KeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial;
		}

		public string GetFriendlyName()
		{
			return FriendlyName;
		}

		/// <summary>The SHA-1 hash of the subject public key (the BIT STRING contents).</summary>
		public SBTypes.TMessageDigest160 GetKeyHashSHA1()
		{
			return SBSHA.__Global.HashSHA1(FPublicKeyBlob);
		}

		public int GetPublicKeySize()
		{
			return SBUtils.__Global.IsAlive(FKeyMaterial) ? FKeyMaterial.Bits : 0;
		}

		public bool IsKeyValid()
		{
			return SBUtils.__Global.IsAlive(FKeyMaterial) && FKeyMaterial.Valid;
		}

		/// <summary>Loads the certificate's DER encoding (a private key held by the platform object is not taken).</summary>
		public void FromX509Certificate2(X509Certificate2 Certificate)
		{
			LoadFromBuffer(Certificate.RawData);
		}

		/// <summary>Writes SaveToBuffer(Password, Format) to the file; -1 for a format SaveToBuffer does not know.</summary>
		public int SaveToFile(string FileName, string Password, int Format)
		{
			if (Format < 1 || Format > 4)
				return -1;
			byte[] buf = SaveToBuffer(Password, Format);
			using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
				fs.Write(buf, 0, buf.Length);
			return 0;
		}

		/// <summary>
		/// The certificate's identifier in a PKWARE strong-encryption recipient list (the archive engines compare it with the
		/// recipient hashes). Not written: the built archive units encrypt to no certificate, so it raises the unit's "unsupported".
		/// </summary>
		public byte[] GetZIPCertIdentifier()
		{
			throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_UNSUPPORTED_ALGORITHM, "Unsupported operation: archive certificate identifiers");
		}

		/// <summary>Self-signed: a new key of KeyAlgorithm (Flags = key bits; PreserveKeyMaterial keeps the key set by SetKeyMaterial), issuer = subject.</summary>
		public void Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Flags)
		{
			PrepareKey(KeyAlgorithm, Flags);
			BuildAndSign(this, FSubjectRDN, FKeyMaterial, KeyAlgorithm, SignatureAlgorithm, FKeyMaterial);
		}

		/// <summary>Issued by Parent: a new key as above, issuer = Parent's subject, signed with Parent's private key.</summary>
		public void Generate(SBX509.TElX509Certificate Parent, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Flags)
		{
			if (Parent == null || !Parent.PrivateKeyExists)
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_NO_PRIVATE_KEY, "The issuer certificate has no private key");
			PrepareKey(KeyAlgorithm, Flags);
			BuildAndSign(this, Parent.SubjectRDN, FKeyMaterial, KeyAlgorithm, SignatureAlgorithm, Parent.KeyMaterial);
		}

		/// <summary>
		/// This (the CA) issues Certificate for Request: the subject and public key come from the request, the validity,
		/// serial and extensions from Certificate (the engine copies the request's extensions there first, so with
		/// PreserveRequestExtensions they are kept; without it the certificate carries none), the issuer is this subject.
		/// </summary>
		public void Generate(SBPKCS10.TElCertificateRequest Request, SBX509.TElX509Certificate Certificate, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, bool PreserveRequestExtensions)
		{
			if (!PrivateKeyExists)
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_NO_PRIVATE_KEY, "The issuer certificate has no private key");
			if (!PreserveRequestExtensions)
				Certificate.Extensions.ClearExtensions();
			Certificate.SubjectRDN.Assign(Request.Subject);
			BuildAndSign(Certificate, FSubjectRDN, Request.KeyMaterial, Request.PublicKeyAlgorithmIdentifier, SignatureAlgorithm, FKeyMaterial);
		}

		/// <summary>As above, the signature algorithm taken from this key (PreferredHashAlgorithm, SHA-256 by default).</summary>
		public void Generate(SBPKCS10.TElCertificateRequest Request, SBX509.TElX509Certificate Certificate, bool PreserveRequestExtensions)
		{
			using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sig = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithmFor(PublicKeyAlgorithm)))
				Generate(Request, Certificate, sig, PreserveRequestExtensions);
		}

		public void Generate(int PublicKeyAlgorithm, int Flags)
		{
			using (SBAlgorithmIdentifier.TElAlgorithmIdentifier key = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm))
			using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sig = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithmFor(PublicKeyAlgorithm)))
				Generate(key, sig, Flags);
		}

		public void Generate(SBX509.TElX509Certificate Parent, int PublicKeyAlgorithm, int Flags)
		{
			using (SBAlgorithmIdentifier.TElAlgorithmIdentifier key = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm))
			using (SBAlgorithmIdentifier.TElAlgorithmIdentifier sig = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithmFor(Parent.PublicKeyAlgorithm)))
				Generate(Parent, key, sig, Flags);
		}

		/// <summary>A sample: subject Name (a DN string, else a common name), one year from now, an RSA key of DefaultKeyBits, SHA-256; self-signed only.</summary>
		public void GenerateSample(string Name, bool SelfSigned)
		{
			GenerateSampleWithUsage(Name, SelfSigned, 0);
		}

		public void GenerateSampleForTLSServer(string Name, bool SelfSigned)
		{
			GenerateSampleWithUsage(Name, SelfSigned, 1);
		}

		public void GenerateSampleForTLSClient(string Name, bool SelfSigned)
		{
			GenerateSampleWithUsage(Name, SelfSigned, 2);
		}

		public void GenerateSampleForSMIME(string Name, bool SelfSigned)
		{
			GenerateSampleWithUsage(Name, SelfSigned, 3);
		}

		/// <summary>The key size a sample (and a Generate with no bits given) uses.</summary>
		const int DefaultKeyBits = 2048;

		/// <summary>Usage: 0 none, 1 TLS server, 2 TLS client, 3 e-mail protection (an extended key usage extension).</summary>
		void GenerateSampleWithUsage(string Name, bool SelfSigned, int Usage)
		{
			if (!SelfSigned)
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_NO_PRIVATE_KEY, "A sample certificate is self-signed");
			FSubjectRDN.Clear();
			if (!FSubjectRDN.LoadFromDNString(Name, true) || FSubjectRDN.Count == 0)
				FSubjectRDN.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(Name), 12);
			ValidFrom = DateTime.UtcNow;
			ValidTo = SBDateUtils.__Global.DateTimeAddYears(ValidFrom, 1);
			SerialNumber = null;
			FCertificateExtensions.ClearExtensions();
			if (Usage != 0)
			{
				// 0x800: the extended key usage bit of Included (as CertificateManager2 matches it). The container writes an
				// extension's stored value, so the value is set (SEQUENCE OF KeyPurposeId); the extension parses it into its flags.
				FCertificateExtensions.Included |= 0x800;
				byte[] purpose = Usage == 1 ? SBConstants.__Global.SB_OID_SERVER_AUTH : Usage == 2 ? SBConstants.__Global.SB_OID_CLIENT_AUTH : SBConstants.__Global.SB_OID_EMAIL_PROT;
				FCertificateExtensions.ExtendedKeyUsage.Value = Sequence(Element(0x06, purpose));
			}
			FPreserveKeyMaterial = false;
			Generate(0, DefaultKeyBits);
		}

		/// <summary>The signature algorithm for a signing key algorithm and the preferred hash (SHA-256 when none is set).</summary>
		int SignatureAlgorithmFor(int KeyAlgorithm)
		{
			int hash = FPreferredHashAlgorithm == SBConstants.ConstantGroups.SB_ALGORITHM_UNKNOWN ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA256 : FPreferredHashAlgorithm;
			return SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(KeyAlgorithm, hash);
		}

		/// <summary>Makes the subject key: the one SetKeyMaterial gave (PreserveKeyMaterial), else a new one of KeyAlgorithm's kind.</summary>
		void PrepareKey(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, int Bits)
		{
			if (FPreserveKeyMaterial && FKeyMaterial != null && FKeyMaterial.SecretKey)
				return;
			if (!(KeyAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier))
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_UNSUPPORTED_ALGORITHM, "Unsupported key algorithm (only RSA keys are generated)");
			SBPublicKeyCrypto.TElRSAKeyMaterial key = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProvider);
			key.Generate(Bits > 0 ? Bits : DefaultKeyBits);
			if (FKeyMaterial != null)
			{
				object o = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			FKeyMaterial = key;
		}

		/// <summary>
		/// Encodes Target's TBSCertificate (v3; serial, validity and extensions from Target, a random serial and one year
		/// from now when unset), signs it with SignerKey under SignatureAlgorithm, and loads the result into Target, which
		/// then keeps SubjectKey (with its private part, when it has one).
		/// </summary>
		static void BuildAndSign(SBX509.TElX509Certificate Target, SBRDN.TElRelativeDistinguishedName Issuer, SBPublicKeyCrypto.TElPublicKeyMaterial SubjectKey,
			SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, SBPublicKeyCrypto.TElPublicKeyMaterial SignerKey)
		{
			if (SubjectKey == null || SignerKey == null || !SignerKey.SecretKey)
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_NO_PRIVATE_KEY, "No key to sign the certificate with");
			if (SBDateUtils.__Global.IsEmptyDateTime(Target.ValidFrom))
				Target.ValidFrom = DateTime.UtcNow;
			if (SBDateUtils.__Global.IsEmptyDateTime(Target.ValidTo) || Target.ValidTo <= Target.ValidFrom)
				Target.ValidTo = SBDateUtils.__Global.DateTimeAddYears(Target.ValidFrom, 1);
			byte[] serial = Target.SerialNumber;
			if (serial == null || serial.Length == 0)
			{
				serial = new byte[8];
				SBRandom.__Global.SBRndGenerate(serial, 0, serial.Length);
				serial[0] = (byte)((serial[0] & 0x7f) | 0x01);
				Target.SerialNumber = serial;
			}
			else if ((serial[0] & 0x80) != 0)
				serial = SBBufferUtils.__Global.SBConcatArrays(0, serial);

			byte[] keyBlob = null;
			int keySize = 0;
			SBPublicKeyCrypto.TElRSAKeyMaterial rsa = SubjectKey as SBPublicKeyCrypto.TElRSAKeyMaterial;
			bool raw = rsa != null && rsa.RawPublicKey;
			if (rsa != null)
				rsa.RawPublicKey = true;
			SubjectKey.SavePublic(ref keyBlob, 0, ref keySize);
			keyBlob = new byte[keySize];
			SubjectKey.SavePublic(ref keyBlob, 0, ref keySize);
			if (rsa != null)
				rsa.RawPublicKey = raw;
			keyBlob = SBBufferUtils.__Global.CloneArray(keyBlob, 0, keySize);

			byte[] extensions = Target.Extensions.Save();
			byte[] tbs = Sequence(
				Element(0xA0, Element(0x02, new byte[] { 2 })),
				Element(0x02, serial),
				AlgorithmID(SignatureAlgorithm),
				Issuer.SaveToBuffer(),
				Sequence(Time(Target.ValidFrom), Time(Target.ValidTo)),
				Target.SubjectRDN.SaveToBuffer(),
				Sequence(AlgorithmID(KeyAlgorithm), SBASN1.__Global.WriteBitString(keyBlob)),
				extensions != null && extensions.Length > 2 ? Element(0xA3, extensions) : new byte[0]);
			byte[] signature = Sign(tbs, SignatureAlgorithm, SignerKey);
			byte[] cert = Sequence(tbs, AlgorithmID(SignatureAlgorithm), SBASN1.__Global.WriteBitString(signature));

			// Loading drops the key material, so the subject key is taken out first and put back after.
			SBPublicKeyCrypto.TElPublicKeyMaterial keep = (SBPublicKeyCrypto.TElPublicKeyMaterial)SubjectKey.Clone();
			Target.LoadFromBuffer(cert);
			if (Target.FKeyMaterial != null)
			{
				object o = Target.FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			Target.FKeyMaterial = keep;
			if (Target is TElX509CertificateEx)
				((TElX509CertificateEx)Target).FGenSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromBuffer(AlgorithmID(SignatureAlgorithm), 0, AlgorithmID(SignatureAlgorithm).Length);
		}

		/// <summary>A detached signature of Data, as SBCRLEx's SignCertList makes it (PKCS#1 v1.5 DigestInfo for RSA).</summary>
		static byte[] Sign(byte[] Data, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, SBPublicKeyCrypto.TElPublicKeyMaterial Key)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto crypto;
			using (SBPublicKeyCrypto.TElPublicKeyCryptoFactory factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null))
				crypto = factory.CreateInstance(SignatureAlgorithm.Algorithm);
			if (crypto == null)
				throw new SBX509.EElX509Error(SBX509.__Global.SB_X509_ERROR_UNSUPPORTED_ALGORITHM, SBX509.__Global.SAlgorithmUnsupportedByCryptoProvider);
			try
			{
				crypto.KeyMaterial = Key;
				if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
					(crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				crypto.LoadParameters(SignatureAlgorithm);
				byte[] sig = null;
				int size = 0;
				crypto.SignDetached(Data, 0, Data.Length, ref sig, 0, ref size);
				sig = new byte[size];
				crypto.SignDetached(Data, 0, Data.Length, ref sig, 0, ref size);
				return SBBufferUtils.__Global.CloneArray(sig, 0, size);
			}
			finally
			{
				object o = crypto;
				SBUtils.__Global.FreeAndNil(ref o);
			}
		}

		static byte[] AlgorithmID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Id)
		{
			byte[] buf = null;
			int size = 0;
			Id.SaveToBuffer(ref buf, ref size);
			buf = new byte[size];
			Id.SaveToBuffer(ref buf, ref size);
			return buf;
		}

		/// <summary>UTCTime for the years 1950-2049, GeneralizedTime otherwise (RFC 5280).</summary>
		static byte[] Time(DateTime Value)
		{
			if (Value.Year >= 1950 && Value.Year < 2050)
				return Element(0x17, System.Text.Encoding.ASCII.GetBytes(SBDateUtils.__Global.DateTimeToUTCTime(Value, true)));
			return Element(0x18, System.Text.Encoding.ASCII.GetBytes(SBDateUtils.__Global.DateTimeToGeneralizedTime(Value)));
		}

		static byte[] Sequence(params byte[][] Elements)
		{
			return Element(0x30, SBBufferUtils.__Global.SBConcatMultipleArrays(Elements));
		}

		static byte[] Element(byte TagId, byte[] Content)
		{
			SBASN1Tree.TElASN1SimpleTag tag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			tag.TagId = TagId;
			tag.Content = Content;
			return tag.Encode();
		}
	}
}
