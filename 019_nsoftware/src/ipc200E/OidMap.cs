/*
 * Translates between algorithm names and dotted OID strings in both directions, using linear scans
 * of one static table. When the input is null, empty or not found, it comes back unchanged, so
 * callers can pass through values that are already in the other form. Several names share one OID,
 * so a name-to-OID-to-name round trip can return a different name from the one that went in.
 */
using System;

namespace ipc200E
{
    internal sealed class OidMap
    {
        /// <summary>
        /// Both fields start empty and are always overwritten by the constructor.
        /// </summary>
        public String Name = "";
        public String Oid = "";

        public OidMap(String name, String oid)
        {
            Name = name;
            Oid = oid;
        }

        internal static String ToOid(String name)
        {
            int i;
            // Null or empty input returns at once, before any scan of the table.
            if (name == null || name.Length <= 0) return name;
            for (i = 0; i < Entries.Length; ++i)
            {
                // String.Equals is ordinal and case-sensitive, so "sha1" does not match "SHA1" and
                // comes back unchanged.
                if (name.Equals(Entries[i].Name))
                {
                    return Entries[i].Oid;
                }
            }

            // A name that is not in the table is returned as it was given, so an OID string passes
            // straight through.
            return name;
        }

        internal static String ToName(String oid)
        {
            int i;
            if (oid == null || oid.Length <= 0) return oid;
            for (i = 0; i < Entries.Length; ++i)
            {
                // The first matching entry wins, so the table order decides which name is
                // returned. For example, "1.2.840.113549.3.2" gives "RC2" and never "RC2CBC128",
                // and "2.16.840.1.101.3.4.2.1" gives "SHA256" and not "SHA-256".
                if (oid.Equals(Entries[i].Oid))
                {
                    return Entries[i].Name;
                }
            }

            // An OID that is not in the table is returned as it was given, so a plain name passes
            // straight through.
            return oid;
        }

        /// <summary>
        /// Aliases share one OID. Reordering entries changes the results of ToName, but not those
        /// of ToOid, because all names are distinct.
        /// </summary>
        private static OidMap[] Entries = {
            new OidMap("RC2", "1.2.840.113549.3.2"),
            new OidMap("RC2CBC40", "1.2.840.113549.3.2"),
            new OidMap("RC2CBC64", "1.2.840.113549.3.2"),
            new OidMap("RC2CBC128", "1.2.840.113549.3.2"),
            new OidMap("SHA1", "1.3.14.3.2.26"),
            new OidMap("MD2", "1.2.840.113549.2.2"),
            new OidMap("MD5", "1.2.840.113549.2.5"),
            new OidMap("MD2RSA", "1.2.840.113549.1.1.2"),
            new OidMap("MD4RSA", "1.2.840.113549.1.1.3"),
            new OidMap("MD5RSA", "1.2.840.113549.1.1.4"),
            new OidMap("SHA1RSA", "1.2.840.113549.1.1.5"),
            new OidMap("RC2CBC", "1.2.840.113549.3.2"),
            new OidMap("RC4", "1.2.840.113549.3.4"),
            new OidMap("DES", "1.3.14.3.2.7"),
            new OidMap("3DES", "1.2.840.113549.3.7"),
            new OidMap("DESCBC", "1.3.14.3.2.7"),
            new OidMap("3DESCBC", "1.2.840.113549.3.7"),
            new OidMap("DES_EDE3_CBC", "1.2.840.113549.3.7"),
            new OidMap("AES", "2.16.840.1.101.3.4.1.2"),
            new OidMap("AESCBC128", "2.16.840.1.101.3.4.1.2"),
            new OidMap("AESCBC192", "2.16.840.1.101.3.4.1.22"),
            new OidMap("AESCBC256", "2.16.840.1.101.3.4.1.42"),
            new OidMap("SHA256", "2.16.840.1.101.3.4.2.1"),
            new OidMap("SHA-256", "2.16.840.1.101.3.4.2.1"),
            new OidMap("SHA384", "2.16.840.1.101.3.4.2.2"),
            new OidMap("SHA-384", "2.16.840.1.101.3.4.2.2"),
            new OidMap("SHA512", "2.16.840.1.101.3.4.2.3"),
            new OidMap("SHA-512", "2.16.840.1.101.3.4.2.3"),
            new OidMap("SHA224", "2.16.840.1.101.3.4.2.4"),
            new OidMap("SHA-224", "2.16.840.1.101.3.4.2.4")};
    }
}
