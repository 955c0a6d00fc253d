// Written from its callers (TElPOP3Client's SASL exchange): base64 text of a buffer on one line.
namespace SBEncoding
{
	public partial class __Global
	{
		public static string Base64EncodeArray(byte[] Buffer)
		{
			return Base64EncodeArray(Buffer, false);
		}
	}
}
