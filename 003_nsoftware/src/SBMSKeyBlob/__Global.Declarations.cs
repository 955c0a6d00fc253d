// Minimal declarations written for SBX509 (issue 21): ParseMSKeyBlob and the error class EElMSKeyBlobError are absent from the first
// commit, and the first-commit __Global.cs (WriteMSKeyBlob) stays out of the build: it needs the absent blob writers
// (WriteRSAPrivateKey, WriteDSSPrivateKey, WriteCPGOSTPrivateKey, EstimateBlobSize), the CNG magic constants and several helpers.
// Only the members SBX509's MS key-blob load/save call: both raise EElMSKeyBlobError "unsupported".
namespace SBMSKeyBlob
{
	public class EElMSKeyBlobError : SBBaseClasses.ESecureBlackboxError
	{
		public EElMSKeyBlobError(string AMessage) : base(AMessage) { }
	}

	public partial class __Global
	{
		public static int ParseMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, out int BlobType)
		{
			throw new EElMSKeyBlobError("MS key blobs are not supported");
		}

		public static bool WriteMSKeyBlob(byte[] Buffer, ref byte[] OutBuffer, ref int OutSize, byte BlobType)
		{
			throw new EElMSKeyBlobError("MS key blobs are not supported");
		}
	}
}
