namespace ibe160C {
    // Result of a detached signature check.
    internal sealed class tx {
        /// <summary>The signer's certificate.</summary>
        public CertificateObject Q;
        /// <summary>Name of the digest algorithm.</summary>
        public string M = "";
        /// <summary>The digest of the content.</summary>
        public byte[] e = um.X;
        /// <summary>The signer's S/MIME capabilities (OIDs, comma separated).</summary>
        public string bqh = "";
        /// <summary>The signature scheme (the signature algorithm OID).</summary>
        public string g = "";
    }
}
