// Minimal declarations written for SBX509 (issue 21): the first-commit TElPKCS12Message.cs stays out of the build (it rests on the
// absent certificate/CRL storages and algorithm units); EElPKCS12Error is absent. Only the members SBX509's PFX load/save and
// format probe call: loading and saving raise EElPKCS12Error "unsupported", so those paths fail as the unit's own error (the
// probe's format-only load answers by the PFX structure).
namespace SBPKCS12
{
	public class EElPKCS12Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS12Error(string AMessage) : base(AMessage) { }
		public EElPKCS12Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class TElPKCS12Message : SBBaseClasses.TSBDisposableBase
	{
		readonly SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();

		public string Password { get; set; }
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get; set; }
		public bool CheckFormatOnly { get; set; }
		public int Iterations { get; set; }
		public int KeyEncryptionAlgorithm { get; set; }
		public int CertEncryptionAlgorithm { get; set; }
		public int PBES2EncryptionAlgorithm { get; set; }
		public int PBES2HashAlgorithm { get; set; }

		public SBCustomCertStorage.TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public int LoadFromBuffer(byte[] Buffer)
		{
			// The format probe (CheckFormatOnly; SBX509's DetectCertBufferFormat) gets an answer instead of the error: a PFX is a
			// SEQUENCE opening with INTEGER 3 (RFC 7292), anything else is not one.
			if (CheckFormatOnly)
				return IsPFX(Buffer) ? 0 : __Global.SB_PKCS12_ERROR_INVALID_ASN_DATA;
			throw new EElPKCS12Error("PKCS#12 messages are not supported");
		}

		static bool IsPFX(byte[] B)
		{
			if (B == null || B.Length < 5 || B[0] != 0x30)
				return false;
			int i = (B[1] & 0x80) == 0 ? 2 : 2 + (B[1] & 0x7F);
			return i + 2 < B.Length && B[i] == 0x02 && B[i + 1] == 0x01 && B[i + 2] == 0x03;
		}

		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			throw new EElPKCS12Error("PKCS#12 messages are not supported");
		}

		public int SaveToBuffer(out byte[] Buffer)
		{
			throw new EElPKCS12Error("PKCS#12 messages are not supported");
		}
	}
}
