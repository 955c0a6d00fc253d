// Written from its callers: the SBStrUtils unit's __Global is absent from the first commit (only the members the built units call).
namespace SBStrUtils
{
	public partial class __Global
	{
		public static bool StringEquals(string S1, string S2, bool IgnoreCase)
		{
			return string.Equals(S1 ?? "", S2 ?? "", IgnoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
		}

		public static bool StringEquals(string S1, string S2)
		{
			return StringEquals(S1, S2, false);
		}

		public static bool StringStartsWith(string S, string Prefix)
		{
			return (S ?? "").StartsWith(Prefix ?? "", System.StringComparison.Ordinal);
		}

		public static bool StringEndsWith(string S, string Suffix, bool IgnoreCase)
		{
			return (S ?? "").EndsWith(Suffix ?? "", IgnoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
		}

		/// <summary>Zero-based index of C in S, or -1.</summary>
		public static int StringIndexOf(string S, char C)
		{
			return (S ?? "").IndexOf(C);
		}

		/// <summary>The rest of S from the zero-based StartIndex.</summary>
		public static string StringSubstring(string S, int StartIndex)
		{
			// A start past the end gives "" (the first-commit callers, e.g. SBXMLUtils.AddPrefixes, cut the rest after the last token).
			return StartIndex > (S ?? "").Length ? "" : (S ?? "").Substring(StartIndex);
		}

		/// <summary>Splits protocol://user:password@host:port/path?parameters#anchor into its parts (absent parts empty, port 0).
		/// The callers' second argument does not change the parse.</summary>
		public static void ParseURL(string URL, bool Flag, ref string Protocol, ref string Username, ref string Password, ref string Host,
			ref ushort Port, ref string Path, ref string Anchor, ref string Parameters)
		{
			string s = URL ?? "";
			Protocol = Username = Password = Host = Path = Anchor = Parameters = "";
			Port = 0;
			int i = s.IndexOf("://", System.StringComparison.Ordinal);
			if (i >= 0)
			{
				Protocol = s.Substring(0, i);
				s = s.Substring(i + 3);
			}
			i = s.IndexOf('#');
			if (i >= 0)
			{
				Anchor = s.Substring(i + 1);
				s = s.Substring(0, i);
			}
			i = s.IndexOf('?');
			if (i >= 0)
			{
				Parameters = s.Substring(i + 1);
				s = s.Substring(0, i);
			}
			i = s.IndexOf('/');
			if (i >= 0)
			{
				Path = s.Substring(i);
				s = s.Substring(0, i);
			}
			i = s.LastIndexOf('@');
			if (i >= 0)
			{
				string user = s.Substring(0, i);
				s = s.Substring(i + 1);
				int c = user.IndexOf(':');
				Username = c >= 0 ? user.Substring(0, c) : user;
				Password = c >= 0 ? user.Substring(c + 1) : "";
			}
			i = s.LastIndexOf(':');
			if (i >= 0 && s.IndexOf(']', i) < 0)
			{
				Port = ushort.Parse(s.Substring(i + 1));
				s = s.Substring(0, i);
			}
			Host = s;
		}

		public static byte[] StrToUTF8(string S)
		{
			return System.Text.Encoding.UTF8.GetBytes(S ?? "");
		}

		public static string UTF8ToStr(byte[] Buf)
		{
			return Buf == null ? "" : System.Text.Encoding.UTF8.GetString(Buf);
		}
	
		/// <summary>The dotted text of an OID given as DER content octets.</summary>
		public static string OIDToStr(byte[] OID)
		{
			var sb = new System.Text.StringBuilder();
			ulong v = 0;
			for (int i = 0; OID != null && i < OID.Length; i++)
			{
				v = (v << 7) | (ulong)(OID[i] & 0x7F);
				if ((OID[i] & 0x80) != 0)
					continue;
				if (sb.Length == 0)
					sb.Append(v < 80 ? v / 40 : 2).Append('.').Append(v < 80 ? v % 40 : v - 80);
				else
					sb.Append('.').Append(v);
				v = 0;
			}
			return sb.ToString();
		}
	
		public static string IntToStr(int Value)
		{
			return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Count bytes of Buffer from Index (fewer when the buffer ends first).</summary>
		public static byte[] SBCopy(byte[] Buffer, int Index, int Count)
		{
			int n = System.Math.Max(0, System.Math.Min(Count, (Buffer == null ? 0 : Buffer.Length) - Index));
			byte[] Result = new byte[n];
			if (n > 0)
				System.Array.Copy(Buffer, Index, Result, 0, n);
			return Result;
		}
}
}
