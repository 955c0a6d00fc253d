// Minimal declarations written for SBX509 (issue 21): the first-commit SBPKCS7 message classes (TElPKCS7Message.cs,
// TElPKCS7SignedData.cs, __Global.cs) stay out of the build - they rest on the absent certificate/CRL/OCSP storages, MIME and
// CMS units - and TSBPKCS7ContentType is absent. Only the members SBX509's SPC load/save and format probe call: loading and
// saving raise EElPKCS7Error "unsupported", so those paths fail as the unit's own error. RaisePKCS7Error is the first-commit
// __Global's, with the code passed as the int the error's constructor takes.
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

	public partial class __Global
	{
		// Global setting Core.ProviderSettings reads and writes.
		public static bool G_EnforceLongOCSPsInOtherRevInfoFormat;

		public static void RaisePKCS7Error(int ErrorCode)
		{
			if (ErrorCode != 0)
			{
				throw new EElPKCS7Error(ErrorCode, sPKCS7Error, ErrorCode);
			}
		}
		public const string sPKCS7Error = "PKCS#7 error #%d";

		internal static void RaiseUnsupported()
		{
			throw new EElPKCS7Error("PKCS#7 messages are not supported");
		}
	}

	public class TElPKCS7SignedData : SBBaseClasses.TSBDisposableBase
	{
		readonly SBCustomCertStorage.TElMemoryCertStorage FCertificates = new SBCustomCertStorage.TElMemoryCertStorage();

		public int Version { get; set; }

		public SBCustomCertStorage.TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}
	}

	public class TElPKCS7Message : SBBaseClasses.TSBDisposableBase
	{
		readonly TElPKCS7SignedData FSignedData = new TElPKCS7SignedData();

		public TSBPKCS7ContentType ContentType { get; set; }

		public TElPKCS7SignedData SignedData
		{
			get { return FSignedData; }
		}

		public int LoadFromBuffer(byte[] Buffer)
		{
			__Global.RaiseUnsupported();
			return 0;
		}

		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			__Global.RaiseUnsupported();
			return false;
		}
	}
}
