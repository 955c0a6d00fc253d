// Written from its caller (Core.MultipartMessage's name-to-OID step for "rdn" name/value pairs): the SBRDN attribute-name
// converter, absent from the first commit. Only the member called: the OID of a known short name ("CN", "O", ... the names
// the DN text form writes), empty for any other name.
namespace SBRDN
{
	public class TElRDNConverter : SBBaseClasses.TSBDisposableBase
	{
		public byte[] GetKnownOIDByName(string Name)
		{
			return TElRelativeDistinguishedName.KnownOIDByName(Name);
		}

		// (br) The certificate validator writes a directory name as an LDAP location: the DN text with Separator between the
		// attributes (a leading one when InsertSeparatorPrefix).
		public string Separator = ", ";
		public bool InsertSeparatorPrefix;

		public string SaveToDNString(TElRelativeDistinguishedName Name)
		{
			string[] parts = System.Text.RegularExpressions.Regex.Split(Name.SaveToDNString(), @"(?<!\\), ");
			string s = string.Join(Separator, parts);
			return InsertSeparatorPrefix && s.Length > 0 ? Separator + s : s;
		}
	}

	public partial class TElRelativeDistinguishedName
	{
		internal static byte[] KnownOIDByName(string Name)
		{
			foreach (string[] n in DNNames)
				if (string.Equals(n[1], (Name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase))
					return SBStrUtils.__Global.StrToOID(n[0]);
			return new byte[0];
		}
	}
}
