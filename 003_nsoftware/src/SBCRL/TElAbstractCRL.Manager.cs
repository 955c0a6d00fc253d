// Written from its caller: the members Core.CrlManager (the CRLManager engine) uses beyond TElAbstractCRL.cs:
// where the CRL came from, the unsigned saves (the CRL's DER as loaded or last signed, as DER or PEM) and the signature check
// against a CA certificate. Signing is TElCertificateRevocationListEx's SaveToBuffer(…, Certificate).
namespace SBCRL
{
	public abstract partial class TElAbstractCRL
	{
		public string Location
		{
			get { return FLocation; }
			set { FLocation = value ?? ""; }
		}

		/// <summary>The DER as loaded or last signed; SB_CRL_ERROR_INVALID_FORMAT when there is none yet.</summary>
		public int SaveToBuffer(out byte[] Buffer)
		{
			Buffer = SaveToBuffer();
			return (Buffer == null || Buffer.Length == 0) ? __Global.SB_CRL_ERROR_INVALID_FORMAT : 0;
		}

		public int SaveToBufferPEM(out byte[] Buffer, string Passphrase)
		{
			int RetVal = SaveToBuffer(out byte[] Der);
			Buffer = null;
			if (RetVal != 0)
				return RetVal;
			int Size = 0;
			SBPEM.__Global.Encode(Der, ref Buffer, ref Size, "X509 CRL", false, Passphrase);
			Buffer = new byte[Size];
			if (!SBPEM.__Global.Encode(Der, ref Buffer, ref Size, "X509 CRL", false, Passphrase))
				return 8716;
			return 0;
		}

		public int SaveToStream(System.IO.Stream Stream)
		{
			int RetVal = SaveToBuffer(out byte[] Buffer);
			if (RetVal == 0)
				Stream.Write(Buffer, 0, Buffer.Length);
			return RetVal;
		}

		public int SaveToStreamPEM(System.IO.Stream Stream)
		{
			int RetVal = SaveToBufferPEM(out byte[] Buffer, "");
			if (RetVal == 0)
				Stream.Write(Buffer, 0, Buffer.Length);
			return RetVal;
		}

		/// <summary>0 when the CA's subject is the CRL's issuer and its key verifies the signature over the TBS;
		/// SB_CRL_ERROR_INVALID_ISSUER, SB_CRL_ERROR_INVALID_SIGNATURE or SB_CRL_ERROR_UNSUPPORTED_ALGORITHM otherwise.</summary>
		public int Validate(SBX509.TElX509Certificate Certificate)
		{
			if (Certificate == null || !SBRDN.__Global.CompareRDN(Certificate.SubjectRDN, Issuer))
				return __Global.SB_CRL_ERROR_INVALID_ISSUER;
			byte[] Tbs = GetTBS();
			byte[] Sig = FCachedObject != null ? FCachedObject.FSignature : FSignature;
			if (Tbs == null || Tbs.Length == 0 || Sig == null)
				return __Global.SB_CRL_ERROR_INVALID_SIGNATURE;
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null).CreateInstance(SignatureAlgorithm);
			if (Crypto == null)
				return __Global.SB_CRL_ERROR_UNSUPPORTED_ALGORITHM;
			Crypto.InputIsHash = false;
			Crypto.KeyMaterial = Certificate.KeyMaterial;
			return Crypto.VerifyDetached(Tbs, 0, Tbs.Length, Sig, 0, Sig.Length) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess
				? 0 : __Global.SB_CRL_ERROR_INVALID_SIGNATURE;
		}
	}
}
