// Written from their callers (the SSH client unit SBSSHClient): SBBufferUtils members absent from the first commit.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static void ByteArrayToDigest256(byte[] Buffer, int Offset, ref SBTypes.TMessageDigest256 Digest) { Digest.Bytes = CloneArray(Buffer, Offset, 32); }
		public static void ByteArrayToDigest384(byte[] Buffer, int Offset, ref SBTypes.TMessageDigest384 Digest) { Digest.Bytes = CloneArray(Buffer, Offset, 48); }
		public static void ByteArrayToDigest512(byte[] Buffer, int Offset, ref SBTypes.TMessageDigest512 Digest) { Digest.Bytes = CloneArray(Buffer, Offset, 64); }

		/// <summary>Debug dump of Size bytes at Offset: hexadecimal pairs, 16 a line, with the offset and the printable characters as asked.</summary>
		public static string HexDump(byte[] Buffer, int Offset, uint Size, bool ShowOffsets, bool ShowChars, bool Multiline)
		{
			var sb = new System.Text.StringBuilder();
			for (int Line = 0; Line < Size; Line += 16)
			{
				if (Line > 0)
					sb.Append(Multiline ? "\r\n" : " ");
				if (ShowOffsets)
					sb.Append(Line.ToString("X4")).Append(": ");
				int n = (int)System.Math.Min(16, Size - Line);
				for (int i = 0; i < n; i++)
					sb.Append(Buffer[Offset + Line + i].ToString("X2")).Append(' ');
				if (ShowChars)
					for (int i = 0; i < n; i++)
					{
						byte b = Buffer[Offset + Line + i];
						sb.Append(b >= 32 && b < 127 ? (char)b : '.');
					}
			}
			return sb.ToString();
		}
	}
}
