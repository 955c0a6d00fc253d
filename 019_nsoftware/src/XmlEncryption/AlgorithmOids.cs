/*
 * Translates between algorithm names and dotted object identifiers using one fixed table of
 * name/OID pairs. Both lookups scan the table in order with exact, case-sensitive comparison. A
 * null or empty value, or one with no match, is handed back unchanged, so callers can pass either
 * form through either method.
 */
namespace XmlEncryption {
	internal sealed class AlgorithmOids {
		public string Name = "";
		public string Oid = "";
		public AlgorithmOids(string name, string oid) {
			Name = name;
			this.Oid = oid;
		}
		/// <summary>
		/// Returns the first matching entry's OID: "SHA-256" and "SHA256" both give
		/// 2.16.840.1.101.3.4.2.1, while "sha256" matches nothing and comes back as "sha256".
		/// </summary>
		internal static string NameToOid(string name) {
			if (name == null || !(name.Length > 0)) return name; else {
				for (int index = 0; index < Entries.Length; index++) {
					if (name.Equals(Entries[index].Name)) {
						return Entries[index].Oid;
					}

				}

				return name;
			}

		}
		/// <summary>
		/// Several names share one OID, so the first entry in table order wins: 1.2.840.113549.3.2
		/// always maps back to "RC2" and 1.2.840.113549.3.7 to "3DES".
		/// </summary>
		internal static string OidToName(string oid) {
			if (oid == null || !(oid.Length > 0)) return oid; else {
				for (int index = 0; index < Entries.Length; index++) {
					if (oid.Equals(Entries[index].Oid)) {
						return Entries[index].Name;
					}

				}

				return oid;
			}

		}
		/// <summary>
		/// Entry order decides which alias OidToName returns, so putting a new alias ahead of an
		/// existing name changes reverse lookups.
		/// </summary>
		private static AlgorithmOids[] Entries = new AlgorithmOids[] {new AlgorithmOids("RC2", "1.2.840.113549.3.2"), new AlgorithmOids("RC2CBC40", "1.2.840.113549.3.2"), new AlgorithmOids("RC2CBC64", "1.2.840.113549.3.2"), new AlgorithmOids("RC2CBC128", "1.2.840.113549.3.2"), new AlgorithmOids("SHA1", "1.3.14.3.2.26"), new AlgorithmOids("MD2", "1.2.840.113549.2.2"), new AlgorithmOids("MD5", "1.2.840.113549.2.5"), new AlgorithmOids("MD2RSA", "1.2.840.113549.1.1.2"), new AlgorithmOids("MD4RSA", "1.2.840.113549.1.1.3"), new AlgorithmOids("MD5RSA", "1.2.840.113549.1.1.4"), new AlgorithmOids("SHA1RSA", "1.2.840.113549.1.1.5"), new AlgorithmOids("RC2CBC", "1.2.840.113549.3.2"), new AlgorithmOids("RC4", "1.2.840.113549.3.4"), new AlgorithmOids("DES", "1.3.14.3.2.7"), new AlgorithmOids("3DES", "1.2.840.113549.3.7"), new AlgorithmOids("DESCBC", "1.3.14.3.2.7"), new AlgorithmOids("3DESCBC", "1.2.840.113549.3.7"), new AlgorithmOids("DES_EDE3_CBC", "1.2.840.113549.3.7"), new AlgorithmOids("AES", "2.16.840.1.101.3.4.1.2"), new AlgorithmOids("AESCBC128", "2.16.840.1.101.3.4.1.2"), new AlgorithmOids("AESCBC192", "2.16.840.1.101.3.4.1.22"), new AlgorithmOids("AESCBC256", "2.16.840.1.101.3.4.1.42"), new AlgorithmOids("AESGCM", "2.16.840.1.101.3.4.1.6"), new AlgorithmOids("AESGCM128", "2.16.840.1.101.3.4.1.6"), new AlgorithmOids("AESGCM192", "2.16.840.1.101.3.4.1.26"), new AlgorithmOids("AESGCM256", "2.16.840.1.101.3.4.1.46"), new AlgorithmOids("SHA256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOids("SHA-256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOids("SHA384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOids("SHA-384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOids("SHA512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOids("SHA-512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOids("SHA224", "2.16.840.1.101.3.4.2.4"), new AlgorithmOids("SHA-224", "2.16.840.1.101.3.4.2.4")};
	}
}
