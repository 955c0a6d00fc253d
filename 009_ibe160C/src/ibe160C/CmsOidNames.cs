namespace ibe160C {
    // Names of the OIDs met in CMS structures.
    internal static class CmsOidNames {
        /// <summary>Key length in bits of the content-encryption algorithm with the OID; -1 when unknown.</summary>
        public static int b(string oid) {
            switch (oid) {
                case "1.2.840.113549.3.7": return 192;
                case "1.3.14.3.2.7": return 64;
                case "1.2.840.113549.3.2": return 128;
                case "1.2.840.113549.3.4": return 128;
                case "2.16.840.1.101.3.4.1.2": return 128;
                case "2.16.840.1.101.3.4.1.22": return 192;
                case "2.16.840.1.101.3.4.1.42": return 256;
            }
            return -1;
        }

        /// <summary>Name of the hash algorithm with the OID (SHA1, SHA256...); other names normalized the same way.</summary>
        public static string w(string oid) {
            switch (oid) {
                case "1.2.840.113549.2.5": return "MD5";
                case "1.3.14.3.2.26": return "SHA1";
                case "2.16.840.1.101.3.4.2.4": return "SHA224";
                case "2.16.840.1.101.3.4.2.1": return "SHA256";
                case "2.16.840.1.101.3.4.2.2": return "SHA384";
                case "2.16.840.1.101.3.4.2.3": return "SHA512";
            }
            return Pb.e(oid ?? "").ToUpper();
        }

        /// <summary>Digest algorithm OID or name in one form, for comparing.</summary>
        public static string j(string digest) {
            return w(digest);
        }

        /// <summary>Name of the key-encryption algorithm with the OID.</summary>
        public static string v(string oid) {
            switch (oid) {
                case "1.2.840.113549.1.1.1": return "RSA";
                case "1.2.840.113549.1.1.7": return "RSAOAEP";
                case "1.2.840.10045.2.1": return "ECDH";
            }
            return oid;
        }
    }
}
