namespace ibe160C {
    // Names of XML security algorithms and their URIs.
    internal sealed class XmlSecurityAlgorithms {
        /// <summary>Puts the URI of the digest algorithm named (SHA1, SHA256, SHA384, SHA512, MD5) into uri.</summary>
        public void j(string name, TextValue uri) {
            switch (Pb.e(name ?? "").ToUpper()) {
                case "SHA1": uri.H("http://www.w3.org/2000/09/xmldsig#sha1"); break;
                case "SHA256": uri.H("http://www.w3.org/2001/04/xmlenc#sha256"); break;
                case "SHA384": uri.H("http://www.w3.org/2001/04/xmldsig-more#sha384"); break;
                case "SHA512": uri.H("http://www.w3.org/2001/04/xmlenc#sha512"); break;
                case "MD5": uri.H("http://www.w3.org/2001/04/xmldsig-more#md5"); break;
                default: uri.H(name ?? ""); break;
            }
        }

        /// <summary>Puts the URI of the RSA signature algorithm with the digest named into uri.</summary>
        public void w(string name, TextValue uri) {
            switch (Pb.e(name ?? "").ToUpper()) {
                case "SHA1": case "RSASHA1": uri.H("http://www.w3.org/2000/09/xmldsig#rsa-sha1"); break;
                case "SHA256": case "RSASHA256": uri.H("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"); break;
                case "SHA384": case "RSASHA384": uri.H("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"); break;
                case "SHA512": case "RSASHA512": uri.H("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"); break;
                default: uri.H(name ?? ""); break;
            }
        }
    }
}
