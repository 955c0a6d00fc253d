// Written from their callers (Core.ProviderSettings, CommonHelpers, UrlParser, ProtectedItem, CryptoHelpers): members of the
// SBStrUtils unit's absent __Global, additive to the other written parts. Indexes are zero-based, as in the other parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static bool StringStartsWith(string S, string Prefix, bool IgnoreCase)
		{
			return (S ?? "").StartsWith(Prefix ?? "", IgnoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
		}

		public static bool StringEndsWith(string S, string Suffix)
		{
			return StringEndsWith(S, Suffix, false);
		}

		/// <summary>S as a decimal integer, or Default when it is not one.</summary>
		public static int StrToIntDef(string S, int Default)
		{
			int v;
			return int.TryParse((S ?? "").Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : Default;
		}

		public static int StringCompareIgnoreCase(string S1, string S2)
		{
			return string.Compare(S1 ?? "", S2 ?? "", System.StringComparison.OrdinalIgnoreCase);
		}

		public static bool StringEqualsIgnoreCase(string S1, string S2)
		{
			return StringEquals(S1, S2, true);
		}

		public static string StringReplace(string S, string OldPattern, string NewPattern)
		{
			return (S ?? "").Replace(OldPattern, NewPattern);
		}

		public static string[] StringSplit(string S, char Separator)
		{
			return StringSplit(S, Separator, false);
		}

		public static string[] StringSplit(string S, char Separator, bool RemoveEmptyEntries)
		{
			return (S ?? "").Split(new[] { Separator }, RemoveEmptyEntries ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None);
		}

		/// <summary>Splits S at the first Separator into Name and Value; false (both empty) when S has none.</summary>
		public static bool StringSplitPV(string S, out string Name, out string Value, char Separator)
		{
			int i = (S ?? "").IndexOf(Separator);
			if (i < 0)
			{
				Name = Value = "";
				return false;
			}
			Name = S.Substring(0, i);
			Value = S.Substring(i + 1);
			return true;
		}

		/// <summary>S without the characters from the zero-based StartIndex on.</summary>
		public static string StringRemove(string S, int StartIndex)
		{
			return (S ?? "").Remove(StartIndex);
		}

		public static string StringSubstring(string S, int StartIndex, int Length)
		{
			return (S ?? "").Substring(StartIndex, Length);
		}

		/// <summary>True for dotted-decimal OID text such as "1.2.840.113549".</summary>
		public static bool IsTextualOID(string S)
		{
			if (string.IsNullOrEmpty(S) || S[0] == '.' || S[S.Length - 1] == '.' || S.Contains(".."))
				return false;
			foreach (char c in S)
				if (c != '.' && (c < '0' || c > '9'))
					return false;
			return S.IndexOf('.') > 0;
		}

		/// <summary>Dotted-decimal OID text to its DER content bytes (the inverse of OIDToStr); raises on malformed text.</summary>
		public static byte[] StrToOID(string S)
		{
			if (!IsTextualOID(S))
				throw new System.FormatException("Invalid object identifier: " + S);
			string[] parts = S.Split('.');
			var arcs = new System.Collections.Generic.List<ulong>();
			foreach (string p in parts)
				arcs.Add(ulong.Parse(p, System.Globalization.CultureInfo.InvariantCulture));
			if (arcs[0] > 2 || (arcs[0] < 2 && arcs[1] > 39))
				throw new System.FormatException("Invalid object identifier: " + S);
			var res = new System.Collections.Generic.List<byte>();
			for (int i = 1; i < arcs.Count; i++)
			{
				ulong v = i == 1 ? arcs[0] * 40 + arcs[1] : arcs[i];
				var tmp = new System.Collections.Generic.List<byte> { (byte)(v & 0x7F) };
				for (v >>= 7; v > 0; v >>= 7)
					tmp.Insert(0, (byte)(0x80 | (v & 0x7F)));
				res.AddRange(tmp);
			}
			return res.ToArray();
		}
	}
}
