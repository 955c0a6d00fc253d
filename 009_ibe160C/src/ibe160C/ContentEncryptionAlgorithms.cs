namespace ibe160C {
    // Content-encryption algorithm names and their OIDs.
    internal static class ContentEncryptionAlgorithms {
        private static readonly string[,] Names = {
            { "3DES", "1.2.840.113549.3.7" }, { "DES", "1.3.14.3.2.7" }, { "RC2", "1.2.840.113549.3.2" }, { "RC4", "1.2.840.113549.3.4" },
            { "AESCBC128", "2.16.840.1.101.3.4.1.2" }, { "AESCBC192", "2.16.840.1.101.3.4.1.22" }, { "AESCBC256", "2.16.840.1.101.3.4.1.42" },
            { "AES", "2.16.840.1.101.3.4.1.2" }, { "RC2CBC40", "1.2.840.113549.3.2" }, { "RC2CBC64", "1.2.840.113549.3.2" }, { "RC2CBC128", "1.2.840.113549.3.2" },
        };

        /// <summary>OID of the named algorithm; an OID or unknown name is returned as given.</summary>
        public static string d(string name) {
            string key = Pb.e(name ?? "").ToUpper();
            for (int i = 0; i < Names.GetLength(0); i++) if (Names[i, 0] == key) return Names[i, 1];
            return name;
        }

        /// <summary>Name of the algorithm with the OID (AES and RC2 without key length); a name is returned as given.</summary>
        public static string H(string oid) {
            if (oid == null) return "";
            if (oid.StartsWith("2.16.840.1.101.3.4.1.")) return "AES";
            for (int i = 0; i < Names.GetLength(0); i++) if (Names[i, 1] == oid) return Names[i, 0];
            return oid;
        }
    }
}
