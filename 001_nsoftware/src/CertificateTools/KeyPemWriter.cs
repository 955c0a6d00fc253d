using System;
using System.Collections;
using System.Text;

namespace CertificateTools {
	/// <summary>
	/// Absent writer of the store data of a PKCS#11 token key (store types 20 and 23), written from its
	/// caller (Pkcs11Provider.BuildPemFromAttributes): a "SECURITY KEY" PEM block with one header per
	/// attribute ("NAME: kind,value"; strings Base64, byte arrays hex, int/long/ulong/bool as text) and,
	/// as the data, the DER of the PKCS11_PUBLIC_KEY_PEM block (a certificate or a public key), whose
	/// label its header keeps. The certificate bundle reads the block back (BundleKeyBag).
	/// </summary>
	internal class KeyPemWriter {
		public const string PublicKeyPemName = "PKCS11_PUBLIC_KEY_PEM";

		public Hashtable Attributes = new Hashtable();

		// The PIN is not written into the block: the store's password carries it.
		public string Build(string pin)
		{
			StringBuilder text = new StringBuilder("-----BEGIN SECURITY KEY-----\r\n");
			byte[] body = ByteConstants.Empty;
			ArrayList names = new ArrayList(Attributes.Keys);
			names.Sort(StringComparer.Ordinal);
			foreach (string name in names) {
				object value = Attributes[name];
				if (value == null) {
					continue;
				}
				if (name.Equals(PublicKeyPemName)) {
					string pem = (string)value;
					string label = GetPemLabel(pem);
					body = label.Length > 0 ? StringUtil.FromPem(StringUtil.ToBytes(pem), label) : ByteConstants.Empty;
					text.Append(name).Append(": pem,").Append(label).Append("\r\n");
				} else {
					text.Append(name).Append(": ").Append(EncodeValue(value)).Append("\r\n");
				}
			}
			text.Append("\r\n");
			if (body.Length > 0) {
				text.Append(StringUtil.BytesToString(StringUtil.ToBase64(body, 0, body.Length, true, 64))).Append("\r\n");
			}
			text.Append("-----END SECURITY KEY-----\r\n");
			return text.ToString();
		}

		// The label of the first "-----BEGIN …-----" line, or "".
		private static string GetPemLabel(string pem)
		{
			int begin = pem.IndexOf("-----BEGIN ", StringComparison.Ordinal);
			if (begin < 0) {
				return "";
			}
			begin += "-----BEGIN ".Length;
			int end = pem.IndexOf("-----", begin, StringComparison.Ordinal);
			return end < 0 ? "" : pem.Substring(begin, end - begin);
		}

		private static string EncodeValue(object value)
		{
			if (value is string) return "string," + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)value));
			if (value is byte[]) return "bytes," + StringUtil.ToHex((byte[])value);
			if (value is int) return "int," + value.ToString();
			if (value is long) return "long," + value.ToString();
			if (value is ulong) return "ulong," + value.ToString();
			if (value is bool) return "bool," + value.ToString();
			throw new NativeException(202, "Unsupported attribute value type: " + value.GetType().Name);
		}

		/// <summary>
		/// The attribute value of a header written by Build ("kind,value").
		/// </summary>
		public static object DecodeValue(string text)
		{
			int comma = text.IndexOf(',');
			string kind = comma < 0 ? text : text.Substring(0, comma);
			string value = comma < 0 ? "" : text.Substring(comma + 1);
			switch (kind) {
				case "string": return Encoding.UTF8.GetString(Convert.FromBase64String(value));
				case "bytes": return StringUtil.FromHex(value);
				case "int": return int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case "long": return long.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case "ulong": return ulong.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				case "bool": return bool.Parse(value);
				default: throw new NativeException(271, "Invalid SECURITY KEY attribute: " + text);
			}
		}
	}
}
