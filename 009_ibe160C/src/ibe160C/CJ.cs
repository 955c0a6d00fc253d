namespace ibe160C {
    // Certificate helpers of the security code.
    internal static class CJ {
        /// <summary>Whether two distinguished names are the same (case and the blanks around separators aside).</summary>
        public static bool J(string a, string b) {
            return string.Equals(Name(a), Name(b), System.StringComparison.OrdinalIgnoreCase);
        }

        private static string Name(string dn) {
            return System.Text.RegularExpressions.Regex.Replace(dn ?? "", "\\s*([,=+])\\s*", "$1").Trim();
        }

        /// <summary>The DER certificate in a binary security token (Base64 text or DER).</summary>
        public static byte[] bg(byte[] token) {
            string text = Pb.Dj(token).Trim();
            if (token.Length > 0 && token[0] == 0x30) return token;
            return System.Convert.FromBase64String(text);
        }

        /// <summary>The certificate's DER bytes.</summary>
        public static byte[] bJ(CertificateObject cert) {
            return cert.pm();
        }

        /// <summary>Whether both serial numbers are equal, leading zero bytes ignored.</summary>
        public static bool bw(byte[] a, byte[] b) {
            return Pb.fx(Strip(a), Strip(b));
        }

        private static byte[] Strip(byte[] value) {
            int start = 0;
            while (start < value.Length - 1 && value[start] == 0) start++;
            return Pb.o(value, start, value.Length - start);
        }

        /// <summary>The RSA private key of the certificate.</summary>
        public static object F(CertificateObject cert) {
            System.Security.Cryptography.RSA rsa = cert.xL() as System.Security.Cryptography.RSA;
            if (rsa == null) throw new EdiEngineException(194, "The certificate's key is not an RSA key.");
            return rsa.ExportParameters(true);
        }

        /// <summary>Whether the certificate (DER) was issued by the CA certificate (DER).</summary>
        public static bool i(byte[] certificate, byte[] ca) {
            System.Security.Cryptography.X509Certificates.X509Certificate2 leaf = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate);
            System.Security.Cryptography.X509Certificates.X509Certificate2 issuer = new System.Security.Cryptography.X509Certificates.X509Certificate2(ca);
            if (leaf.Issuer != issuer.Subject) return false;
            System.Security.Cryptography.X509Certificates.X509Chain chain = new System.Security.Cryptography.X509Certificates.X509Chain();
            chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
            chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority
                | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreNotTimeValid;
            chain.ChainPolicy.ExtraStore.Add(issuer);
            chain.Build(leaf);
            foreach (System.Security.Cryptography.X509Certificates.X509ChainElement element in chain.ChainElements) {
                if (element.Certificate.Thumbprint == issuer.Thumbprint) return true;
            }
            return false;
        }
    }
}
