using System.Text;

namespace SBRDN
{
	// Written from their callers (CertificateManager's engine and entry, CryptoHelpers): the name as text,
	// "CN=Name, O=Org" in the stored order, RFC 4514 short names (other attributes as dotted OIDs), ',', '+', '"', '\',
	// '<', '>', ';' and '=' escaped with '\'.
	public partial class TElRelativeDistinguishedName
	{
		static readonly string[][] DNNames = new string[][] {
			new string[] { "2.5.4.3", "CN" }, new string[] { "2.5.4.6", "C" }, new string[] { "2.5.4.7", "L" },
			new string[] { "2.5.4.8", "ST" }, new string[] { "2.5.4.9", "STREET" }, new string[] { "2.5.4.10", "O" },
			new string[] { "2.5.4.11", "OU" }, new string[] { "2.5.4.5", "SERIALNUMBER" }, new string[] { "1.2.840.113549.1.9.1", "E" },
			new string[] { "0.9.2342.19200300.100.1.25", "DC" }, new string[] { "0.9.2342.19200300.100.1.1", "UID" } };

		static string ValueText(byte[] Value, byte Tag)
		{
			if (Value == null) return "";
			return Tag == 0x1E ? Encoding.BigEndianUnicode.GetString(Value) : Encoding.UTF8.GetString(Value);
		}

		public string SaveToDNString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Count; i++)
			{
				string oid = SBStrUtils.__Global.OIDToStr(get_OIDs(i)), name = oid;
				foreach (string[] n in DNNames)
					if (n[0] == oid) name = n[1];
				if (i > 0) sb.Append(", ");
				sb.Append(name).Append('=');
				foreach (char c in ValueText(this[i], get_Tags(i)))
				{
					if (",+\"\\<>;=".IndexOf(c) >= 0) sb.Append('\\');
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>Replaces the content with the parsed name; false (content cleared) on malformed text. The callers'
		/// second argument does not change the parse.</summary>
		public bool LoadFromDNString(string S, bool Flag)
		{
			Clear();
			S = S ?? "";
			StringBuilder part = new StringBuilder();
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<int> eq = new System.Collections.Generic.List<int>();
			int eqPos = -1;
			for (int i = 0; i <= S.Length; i++)
			{
				if (i == S.Length || S[i] == ',' || S[i] == '+')
				{
					parts.Add(part.ToString()); eq.Add(eqPos); part.Clear(); eqPos = -1;
					continue;
				}
				if (S[i] == '\\' && i + 1 < S.Length) { part.Append(S[++i]); continue; }
				if (S[i] == '=' && eqPos < 0) eqPos = part.Length;
				part.Append(S[i]);
			}
			if (parts.Count == 1 && parts[0].Trim().Length == 0)
				return true;
			for (int i = 0; i < parts.Count; i++)
			{
				if (eq[i] <= 0) { Clear(); return false; }
				string name = parts[i].Substring(0, eq[i]).Trim(), value = parts[i].Substring(eq[i] + 1).Trim();
				string oid = null;
				foreach (string[] n in DNNames)
					if (string.Compare(n[1], name, System.StringComparison.OrdinalIgnoreCase) == 0) oid = n[0];
				if (oid == null && SBStrUtils.__Global.IsTextualOID(name)) oid = name;
				if (oid == null) { Clear(); return false; }
				byte tag = (byte)(oid == "2.5.4.6" ? 0x13 : oid == "1.2.840.113549.1.9.1" || oid == "0.9.2342.19200300.100.1.25" ? 0x16 : 0x0C);
				Add(SBStrUtils.__Global.StrToOID(oid), Encoding.UTF8.GetBytes(value), tag);
			}
			return true;
		}

		/// <summary>The first value stored under OID; an empty array when there is none.</summary>
		public byte[] GetFirstValueByOID(byte[] OID)
		{
			for (int i = 0; i < Count; i++)
				if (SBBufferUtils.__Global.CompareContent(get_OIDs(i), OID))
					return this[i];
			return new byte[0];
		}
	}
}
