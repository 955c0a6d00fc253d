// Written for the build: the SBX509Ext unit's __Global is absent from the first commit. Its callers read the certificate
// OIDs through it (they are SBConstants', inherited) and the ASN.1 identifiers (SBASN1's).
namespace SBX509Ext
{
	public partial class __Global : SBConstants.__Global
	{
		public const byte SB_ASN1_OBJECT = SBASN1.__Global.SB_ASN1_OBJECT;
		public const byte SB_ASN1_SEQUENCE = SBASN1.__Global.SB_ASN1_SEQUENCE;

		/// <summary>Text of an iPAddress general name: the address (4 or 16 octets), or address/mask (8 or 32 octets, as in name constraints).</summary>
		public static string OctetsToIPAddress(byte[] Octets)
		{
			int n = Octets == null ? 0 : Octets.Length;
			if (n == 4 || n == 16)
				return new System.Net.IPAddress(Octets).ToString();
			if (n == 8 || n == 32)
				return new System.Net.IPAddress(SBBufferUtils.__Global.CloneArray(Octets, 0, n / 2)) + "/" + new System.Net.IPAddress(SBBufferUtils.__Global.CloneArray(Octets, n / 2, n / 2));
			return "";
		}

		/// <summary>The octets of an address or address/mask written by OctetsToIPAddress; empty when the text is not one.</summary>
		public static byte[] IPAddressToOctets(string S)
		{
			System.Net.IPAddress a, m;
			string[] p = (S ?? "").Split('/');
			if (p.Length == 1 && System.Net.IPAddress.TryParse(p[0], out a))
				return a.GetAddressBytes();
			if (p.Length == 2 && System.Net.IPAddress.TryParse(p[0], out a) && System.Net.IPAddress.TryParse(p[1], out m))
				{ byte[] x = a.GetAddressBytes(), y = m.GetAddressBytes(), r = new byte[x.Length + y.Length]; x.CopyTo(r, 0); y.CopyTo(r, x.Length); return r; }
			return new byte[0];
		}
	}
}
