// Absent from the first commit, written from the callers in SBPKCS7 (TElPKCS7Message's recipient reader/writer,
// the enveloped/authenticated data classes) and SBMessages: the content and recipient type enums, the recipient with its
// key-agreement encrypted keys, and the interface the signed-data classes implement explicitly.
using SBLists;
using SBPKCS7Utils;

namespace SBPKCS7
{
	public enum TSBPKCS7ContentType
	{
		ctData,
		ctSignedData,
		ctEnvelopedData,
		ctSignedAndEnvelopedData,
		ctDigestedData,
		ctEncryptedData,
		ctAuthenticatedData,
		ctCompressedData,
		ctTimestampedData,
		ctAuthEnvelopedData,
		ctUnknown
	}

	public enum TSBPKCS7RecipientType
	{
		rtUnknown,
		rtKeyTransportRecipient,
		rtKeyAgreementRecipient
	}

	public interface IElPKCS7SignedDataCommon
	{
		SBCustomCertStorage.TElMemoryCertStorage GetCertificates();
		SBCRLStorage.TElMemoryCRLStorage GetCRLs();
		SBOCSPStorage.TElOCSPResponseStorage GetOCSPs();
		byte[] GetEncodedCertificates();
		byte[] GetEncodedCRLs();
		byte[] GetEnvelopedContentPrefix();
		byte[] GetEnvelopedContentPostfix();
		byte[] GetEnvelopedContentPrefixDER();
		int GetSignerCount();
		byte[] GetContentType();
		void SetContentType(byte[] V);
	}

	/// <summary>
	/// One RecipientEncryptedKey of a key agreement recipient: the recipient's issuer and serial number and its wrapped key.
	/// </summary>
	public class TElPKCS7RecipientEncryptedKey : SBBaseClasses.TSBDisposableBase
	{
		internal TElPKCS7Issuer FRecipient = new TElPKCS7Issuer();
		internal byte[] FEncryptedKey;

		public TElPKCS7Issuer Recipient { get { return FRecipient; } }

		public byte[] EncryptedKey
		{
			get { return FEncryptedKey; }
			set { FEncryptedKey = SBBufferUtils.__Global.CloneArray(value); }
		}

		public override void Destroy()
		{
			FRecipient.Free();
			base.Destroy();
		}
	}

	/// <summary>
	/// One RecipientInfo: key transport (issuer and serial, key encryption algorithm, encrypted key) or key agreement
	/// (originator, UKM, key encryption algorithm, encrypted keys).
	/// </summary>
	public class TElPKCS7Recipient : SBBaseClasses.TSBDisposableBase
	{
		internal TSBPKCS7RecipientType FRecipientType = TSBPKCS7RecipientType.rtUnknown;
		internal TElPKCS7Issuer FIssuer = new TElPKCS7Issuer();
		internal byte[] FKeyEncryptionAlgorithm;
		internal byte[] FKeyEncryptionAlgorithmParams;
		internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FKeyEncryptionAlgorithmIdentifier;
		internal byte[] FEncryptedKey;
		internal byte[] FUKM;
		internal byte[] FOriginatorPublicKey;
		internal byte[] FOriginatorPublicKeyAlgorithm;
		internal byte[] FOriginatorPublicKeyAlgorithmParams;
		internal ArrayList FRecipientEncryptedKeys = new ArrayList();

		public TSBPKCS7RecipientType RecipientType
		{
			get { return FRecipientType; }
			set { FRecipientType = value; }
		}

		public TElPKCS7Issuer Issuer { get { return FIssuer; } }

		public byte[] KeyEncryptionAlgorithm
		{
			get { return FKeyEncryptionAlgorithm; }
			set { FKeyEncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] KeyEncryptionAlgorithmParams
		{
			get { return FKeyEncryptionAlgorithmParams; }
			set { FKeyEncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(value); }
		}

		public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyEncryptionAlgorithmIdentifier
		{
			get { return FKeyEncryptionAlgorithmIdentifier; }
			set { FKeyEncryptionAlgorithmIdentifier = value; }
		}

		public byte[] EncryptedKey
		{
			get { return FEncryptedKey; }
			set { FEncryptedKey = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] UKM
		{
			get { return FUKM; }
			set { FUKM = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] OriginatorPublicKey
		{
			get { return FOriginatorPublicKey; }
			set { FOriginatorPublicKey = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] OriginatorPublicKeyAlgorithm
		{
			get { return FOriginatorPublicKeyAlgorithm; }
			set { FOriginatorPublicKeyAlgorithm = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] OriginatorPublicKeyAlgorithmParams
		{
			get { return FOriginatorPublicKeyAlgorithmParams; }
			set { FOriginatorPublicKeyAlgorithmParams = SBBufferUtils.__Global.CloneArray(value); }
		}

		public ArrayList RecipientEncryptedKeys { get { return FRecipientEncryptedKeys; } }

		public override void Destroy()
		{
			for (int i = 0; i < FRecipientEncryptedKeys.Count; i++)
				(FRecipientEncryptedKeys[i] as TElPKCS7RecipientEncryptedKey).Free();
			FRecipientEncryptedKeys.Clear();
			FIssuer.Free();
			base.Destroy();
		}
	}
}
