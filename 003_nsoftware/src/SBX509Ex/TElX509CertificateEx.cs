using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace SBX509Ex
{
	// Written from its callers (issue 21: Core.CertificateManager2 and Core.CertificateEntry), only the members they name. The
	// load, export and key members work over TElX509Certificate; certificate generation needs RSA signing, which the built
	// TElRSAPublicKeyCrypto lacks (verification only), so every Generate* raises the unit's "unsupported".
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

		/// <summary>The signature algorithm the last Generate signed with (none: generation is unsupported).</summary>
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

		public void Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Flags)
		{
			Unsupported();
		}

		public void Generate(SBX509.TElX509Certificate Parent, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Flags)
		{
			Unsupported();
		}

		public void Generate(SBPKCS10.TElCertificateRequest Request, SBX509.TElX509Certificate Certificate, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, bool PreserveRequestExtensions)
		{
			Unsupported();
		}

		public void Generate(SBPKCS10.TElCertificateRequest Request, SBX509.TElX509Certificate Certificate, bool PreserveRequestExtensions)
		{
			Unsupported();
		}

		public void Generate(int PublicKeyAlgorithm, int Flags)
		{
			Unsupported();
		}

		public void Generate(SBX509.TElX509Certificate Parent, int PublicKeyAlgorithm, int Flags)
		{
			Unsupported();
		}

		public void GenerateSample(string Name, bool SelfSigned)
		{
			Unsupported();
		}

		public void GenerateSampleForTLSServer(string Name, bool SelfSigned)
		{
			Unsupported();
		}

		public void GenerateSampleForTLSClient(string Name, bool SelfSigned)
		{
			Unsupported();
		}

		public void GenerateSampleForSMIME(string Name, bool SelfSigned)
		{
			Unsupported();
		}

		static void Unsupported()
		{
			throw new SBX509.EElX509Error("Unsupported operation: certificate generation needs RSA signing");
		}
	}
}
