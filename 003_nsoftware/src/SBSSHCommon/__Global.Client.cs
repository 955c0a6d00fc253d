// Written from their callers (the SSH client unit SBSSHClient, SBSimpleSSH, SBSftp): the unit's buffer manager and
// wire text codec, absent from the first commit.
namespace SBSSHCommon
{
	public partial class __Global
	{
		static readonly TSSHMemoryManager FMemoryManager = new TSSHMemoryManager();

		public static TSSHMemoryManager SSHMemoryManager() { return FMemoryManager; }

		/// <summary>Text on the wire: UTF-8 when asked, else the custom encoding, else the converter's charset, else Latin-1.</summary>
		public static byte[] SSHEncodeString(string S, bool UseUTF8, System.Text.Encoding CustomEncoding, SBChSConv.TPlConverter Converter)
		{
			S = S ?? "";
			if (UseUTF8)
				return System.Text.Encoding.UTF8.GetBytes(S);
			if (CustomEncoding != null)
				return CustomEncoding.GetBytes(S);
			if (Converter != null)
			{
				byte[] Result;
				Converter.ConvertFromUnicode(S, out Result, 0);
				return Result;
			}
			return SBUtils.__Global.BytesOfString(S);
		}

		public static string SSHDecodeString(byte[] B, bool UseUTF8, System.Text.Encoding CustomEncoding, SBChSConv.TPlConverter Converter)
		{
			B = B ?? new byte[0];
			if (UseUTF8)
				return System.Text.Encoding.UTF8.GetString(B);
			if (CustomEncoding != null)
				return CustomEncoding.GetString(B);
			if (Converter != null)
			{
				string Result;
				Converter.ConvertToUnicode(B, out Result, 0);
				return Result;
			}
			return SBUtils.__Global.StringOfBytes(B);
		}
	}

	/// <summary>Grows the transport's buffers (pooling, which UseArrayManager asks for, is not kept: arrays are resized).</summary>
	public class TSSHMemoryManager
	{
		public void ResizeArray(ref byte[] Buffer, int NewLength, bool UseArrayManager)
		{
			System.Array.Resize(ref Buffer, NewLength);
		}
	}
}
