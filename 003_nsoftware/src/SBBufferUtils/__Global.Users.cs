namespace SBBufferUtils
{
	// Written from its caller (UserManagerCore.ExportUser; the one-argument form: CertificateManager's engine and entry): bytes as hex text, the form Core.ValueUtilities writes byte arrays in.
	public partial class __Global
	{
		public static string BinaryToString(byte[] Buffer, int Index, int Count)
		{
			return Core.ValueUtilities.BytesToHex(Buffer, Index, Count);
		}

		public static string BinaryToString(byte[] Buffer)
		{
			return BinaryToString(Buffer, 0, Buffer.Length);
		}
	}
}
