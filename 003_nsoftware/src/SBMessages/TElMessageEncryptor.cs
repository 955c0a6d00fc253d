// Absent from the first commit, written from its callers (Core/MessageEncryptorComponent.cs, the password vault
// engine Core/compoundcodecomp.cpp.cs): the CMS message encryptor over SBPKCS7's TElPKCS7Message. With certificates it writes
// EnvelopedData, one key transport recipient (issuer and serial number, RSA PKCS #1 v1.5) per certificate of CertStorage;
// with a key it writes EncryptedData. Content is encrypted in CBC mode with PKCS #5 padding by the built-in symmetric crypto
// (AES-128 by default: the callers name no default). OAEP, key agreement (non-RSA certificates) and the AEAD algorithms
// (AuthEnvelopedData) are held as settings; encrypting with them returns 8200 (unsupported algorithm). Return codes follow the
// decryptor's: 8194 no recipient certificate, 8196 output buffer too small, 8200 unsupported algorithm.
using System.IO;
using SBPKCS7;

namespace SBMessages
{
	public class TElMessageEncryptor : SBBaseClasses.TSBControlBase
	{
		int FAlgorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES128;
		int FBitsInKey;
		short FEncryptionOptions;
		bool FUseUndefSize;
		bool FUseOAEP;
		int FOAEPHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		int FKeyAgreementAlgorithm;
		SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		readonly SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
		readonly SBPKCS7Utils.TElPKCS7Attributes FUbribemexatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();

		public TElMessageEncryptor(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public int Algorithm { get { return FAlgorithm; } set { FAlgorithm = value; } }
		public int BitsInKey { get { return FBitsInKey; } set { FBitsInKey = value; } }
		/// <summary>Bit 2: no outer ContentInfo.</summary>
		public short EncryptionOptions { get { return FEncryptionOptions; } set { FEncryptionOptions = value; } }
		public bool UseUndefSize { get { return FUseUndefSize; } set { FUseUndefSize = value; } }
		public bool UseOAEP { get { return FUseOAEP; } set { FUseOAEP = value; } }
		public int OAEPHashAlgorithm { get { return FOAEPHashAlgorithm; } set { FOAEPHashAlgorithm = value; } }
		public int KeyAgreementAlgorithm { get { return FKeyAgreementAlgorithm; } set { FKeyAgreementAlgorithm = value; } }
		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes { get { return FAuthenticatedAttributes; } }
		public SBPKCS7Utils.TElPKCS7Attributes UbribemexatedAttributes { get { return FUbribemexatedAttributes; } }
		public event SBTypes.TSBProgressEvent OnProgress;

		static int KeyLength(int Algorithm)
		{
			if (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES128) return 16;
			if (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES192) return 24;
			if (Algorithm == SBConstants.__Global.SB_ALGORITHM_CNT_AES256) return 32;
			return 0;
		}

		/// <summary>Encrypts InBuffer for the certificates of CertStorage. Two-pass: OutSize less than needed gives 8196 and the size.</summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Encrypt(InBuffer, ref OutBuffer, ref OutSize, null);
		}

		/// <summary>Encrypts InBuffer with Key (EncryptedData); a null or empty Key encrypts for CertStorage's certificates.</summary>
		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			byte[] res;
			int r = EncryptToBuffer(InBuffer, Key, out res);
			if (r != 0)
				return r;
			if (OutBuffer == null || OutSize < res.Length || OutBuffer.Length < res.Length)
			{
				OutSize = res.Length;
				return 8196;
			}
			System.Array.Copy(res, OutBuffer, res.Length);
			OutSize = res.Length;
			return 0;
		}

		public int Encrypt(Stream InStream, Stream OutStream, long InCount = 0)
		{
			return Encrypt(InStream, OutStream, null, InCount);
		}

		public int Encrypt(Stream InStream, Stream OutStream, byte[] Key, long InCount = 0)
		{
			MemoryStream ms = new MemoryStream();
			byte[] chunk = new byte[32768];
			long left = InCount > 0 ? InCount : long.MaxValue;
			int n;
			while (left > 0 && (n = InStream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, left))) > 0)
			{
				ms.Write(chunk, 0, n);
				left -= n;
			}
			byte[] res;
			int r = EncryptToBuffer(ms.ToArray(), Key, out res);
			if (r == 0)
				OutStream.Write(res, 0, res.Length);
			return r;
		}

		int EncryptToBuffer(byte[] Data, byte[] Key, out byte[] Result)
		{
			Result = null;
			bool conventional = Key != null && Key.Length > 0;
			int keyLen = KeyLength(FAlgorithm);
			if (keyLen == 0 || (conventional && Key.Length != keyLen) || (!conventional && FUseOAEP))
				return 8200;
			if (!conventional && (FCertStorage == null || FCertStorage.Count == 0))
				return 8194;
			byte[] cek = Key, iv = new byte[16];
			if (!conventional)
			{
				cek = new byte[keyLen];
				SBRandom.__Global.SBRndGenerate(cek, 0, keyLen);
			}
			SBRandom.__Global.SBRndGenerate(iv, 0, 16);
			byte[] enc = SBSymmetricCrypto.TElSymmetricCrypto.Encrypt(FAlgorithm, cek, iv, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, Data ?? new byte[0]);
			long total = Data == null ? 0 : Data.Length;
			bool cancel = false;
			if (OnProgress != null)
				OnProgress(this, total, total, ref cancel);

			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.UseUndefSize = FUseUndefSize;
				msg.NoOuterContentInfo = (FEncryptionOptions & 2) == 2;
				TElPKCS7EncryptedContent content;
				if (conventional)
				{
					msg.ContentType = TSBPKCS7ContentType.ctEncryptedData;
					msg.EncryptedData.Version = 0;
					content = msg.EncryptedData.EncryptedContent;
				}
				else
				{
					msg.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
					msg.EnvelopedData.Version = 0;
					for (int i = 0; i < FCertStorage.Count; i++)
					{
						SBX509.TElX509Certificate cert = FCertStorage[i];
						byte[] m = null, e = null;
						int mSize = 0, eSize = 0;
						cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize);
						if (mSize <= 0)
							return 8200;
						m = new byte[mSize];
						e = new byte[eSize];
						if (!cert.GetRSAParams(ref m, ref mSize, ref e, ref eSize))
							return 8200;
						byte[] wrapped = null;
						int wSize = 0;
						SBRSA.__Global.Encrypt(cek, m, e, ref wrapped, ref wSize);
						wrapped = new byte[wSize];
						if (!SBRSA.__Global.Encrypt(cek, m, e, ref wrapped, ref wSize))
							return 8200;
						TElPKCS7Recipient rec = msg.EnvelopedData[msg.EnvelopedData.AddRecipient()];
						rec.RecipientType = TSBPKCS7RecipientType.rtKeyTransportRecipient;
						rec.Issuer.Issuer.Assign(cert.IssuerRDN);
						rec.Issuer.SerialNumber = cert.SerialNumber;
						rec.KeyEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
						rec.KeyEncryptionAlgorithmParams = new byte[] { 5, 0 };
						rec.EncryptedKey = wrapped;
					}
					content = msg.EnvelopedData.EncryptedContent;
				}
				content.ContentType = (byte[])SBPKCS7.__Global.SB_OID_PKCS7_DATA;
				content.ContentEncryptionAlgorithm = SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
				content.ContentEncryptionAlgorithmParams = SBBufferUtils.__Global.SBConcatArrays(new byte[] { 4, 16 }, iv);
				content.EncryptedContent = enc;
				byte[] buf = null;
				int size = 0;
				msg.SaveToBuffer(ref buf, ref size);
				buf = new byte[size];
				msg.SaveToBuffer(ref buf, ref size);
				SBUtils.__Global.SetLength(ref buf, size);
				Result = buf;
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		public override void Destroy()
		{
			FAuthenticatedAttributes.Free();
			FUbribemexatedAttributes.Free();
			base.Destroy();
		}
	}
}
