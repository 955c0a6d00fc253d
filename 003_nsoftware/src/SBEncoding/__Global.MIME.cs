using System;

// Written from its caller (the SBMIME unit's RFC 2231 parameter values): a member of the SBEncoding unit's absent __Global,
// additive to the other written parts.
namespace SBEncoding
{
	public partial class __Global
	{
		public static string URLDecode(string Value, bool PlusAsSpace)
		{
			return URLDecode(Value, "-none", PlusAsSpace);
		}

		/// <summary>Decodes %XX escapes into bytes; Charset "-none" (or empty) keeps each byte as one character, else the bytes
		/// are read in that charset.</summary>
		public static string URLDecode(string Value, string Charset, bool PlusAsSpace)
		{
			if (string.IsNullOrEmpty(Value)) return "";
			System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte>(Value.Length);
			for (int i = 0; i < Value.Length; i++)
			{
				char c = Value[i];
				int h;
				if (c == '%' && i + 2 < Value.Length &&
					int.TryParse(Value.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out h))
				{
					b.Add((byte)h); i += 2;
				}
				else if (c == '+' && PlusAsSpace) b.Add(0x20);
				else b.Add((byte)c);
			}
			if (string.IsNullOrEmpty(Charset) || Charset == "-none")
				return SBStrUtils.__Global.AnsiStringToByteWideString(b.ToArray());
			return System.Text.Encoding.GetEncoding(Charset).GetString(b.ToArray());
		}
	}
}
