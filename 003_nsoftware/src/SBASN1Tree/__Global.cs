// Written from its callers: the SBASN1Tree unit's __Global helpers are absent from the first commit (only the members the built units call).
namespace SBASN1Tree
{
	public partial class __Global
	{
		/// <summary>The value of an INTEGER tag (big-endian two's complement).</summary>
		public static int ASN1ReadInteger(TElASN1SimpleTag Tag)
		{
			byte[] c = Tag.Content;
			if (c.Length == 0)
				return 0;
			int result = (c[0] & 0x80) != 0 ? -1 : 0;
			for (int i = 0; i < c.Length; i++)
				result = (result << 8) | c[i];
			return result;
		}

		/// <summary>Makes the tag an INTEGER holding Value in minimal DER form.</summary>
		public static void ASN1WriteInteger(TElASN1SimpleTag Tag, int Value)
		{
			byte[] b = new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
			int i = 0;
			while (i < 3 && ((b[i] == 0 && (b[i + 1] & 0x80) == 0) || (b[i] == 0xff && (b[i + 1] & 0x80) != 0)))
				i++;
			Tag.TagId = 2;
			Tag.Content = SBBufferUtils.__Global.CloneArray(b, i, 4 - i);
		}

		/// <summary>The text of a string-type tag, decoded by its ASN.1 string type (UTF8String, BMPString, UniversalString; the others one character per octet).</summary>
		public static string ASN1ReadString(TElASN1SimpleTag Tag, byte TagId)
		{
			byte[] c = Tag.Content;
			switch (TagId)
			{
				case 0x0C:
					return System.Text.Encoding.UTF8.GetString(c);
				case 0x1E:
					return System.Text.Encoding.BigEndianUnicode.GetString(c);
				case 0x1C:
					return new System.Text.UTF32Encoding(true, false).GetString(c);
				default:
					return SBUtils.__Global.StringOfBytes(c);
			}
		}
	}
}
