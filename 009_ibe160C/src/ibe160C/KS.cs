namespace ibe160C {
    // multipart/signed body: the entity of the source and a detached PKCS#7 signature over it
    // (SignedCms), signed with the signer certificates' private keys.
    internal sealed class KS : ClPull {
        private tA source;
        private string boundary;
        private int hash;
        private EngineArrayList signers;
        private bool signingTime;
        private bool includeCerts;
        private bool binary;

        public KS(tA source, string boundary, bool multipart, bool signingTime, bool option2, bool option3, int hash, EngineArrayList signers, bool option4, bool includeCerts, bool option5) {
            this.source = source;
            this.boundary = boundary;
            this.hash = hash;
            this.signers = signers;
            this.signingTime = signingTime;
            this.includeCerts = includeCerts;
        }

        /// <summary>Sets whether the signature part is written in binary (not Base64).</summary>
        public void e(bool value) { binary = value; }

        protected override byte[] Make() {
            byte[] entity = ReadAll(source);
            byte[] signature = Sign(entity, false, signers, hash, signingTime, includeCerts);
            ByteBuffer body = new ByteBuffer();
            body.d(Pb.DS("--" + boundary + "\r\n"));
            body.d(entity);
            body.d(Pb.DS("\r\n--" + boundary + "\r\nContent-Type: application/pkcs7-signature; name=\"smime.p7s\"\r\nContent-Transfer-Encoding: " + (binary ? "binary" : "base64")
                + "\r\nContent-Disposition: attachment; filename=\"smime.p7s\"\r\n\r\n"));
            body.d(binary ? signature : Pb.S(signature, true));
            body.d(Pb.DS("\r\n--" + boundary + "--\r\n"));
            return body.S();
        }

        /// <summary>A PKCS#7 signature (detached or with the content inside) over content.</summary>
        public static byte[] Sign(byte[] content, bool attached, EngineArrayList signers, int hash, bool signingTime, bool includeCerts) {
            if (signers == null || signers.j() == 0) throw new EdiEngineException(202, "No signing certificate specified.");
            System.Security.Cryptography.Pkcs.SignedCms cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(content), !attached);
            for (int i = 0; i < signers.j(); i++) {
                CertificateObject cert = signers.q(i) as CertificateObject;
                if (cert == null || cert.Cert() == null) continue;
                if (!cert.pb()) throw new EdiEngineException(223, "The signing certificate has no private key.");
                System.Security.Cryptography.Pkcs.CmsSigner signer = new System.Security.Cryptography.Pkcs.CmsSigner(cert.Cert());
                signer.DigestAlgorithm = new System.Security.Cryptography.Oid(Oid(hash));
                signer.IncludeOption = includeCerts ? System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly : System.Security.Cryptography.X509Certificates.X509IncludeOption.None;
                if (signingTime) signer.SignedAttributes.Add(new System.Security.Cryptography.Pkcs.Pkcs9SigningTime());
                try {
                    cms.ComputeSignature(signer, true);
                } catch (System.Security.Cryptography.CryptographicException ex) {
                    throw new EdiEngineException(220, "Unable to sign: " + ex.Message);
                }
            }
            return cms.Encode();
        }

        /// <summary>OID of the hash with the number (1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384, 6 SHA-512).</summary>
        public static string Oid(int hash) {
            switch (hash) {
                case 2: return "1.2.840.113549.2.5";
                case 3: return "2.16.840.1.101.3.4.2.4";
                case 4: return "2.16.840.1.101.3.4.2.1";
                case 5: return "2.16.840.1.101.3.4.2.2";
                case 6: return "2.16.840.1.101.3.4.2.3";
            }
            return "1.3.14.3.2.26";
        }

        /// <summary>A PKCS#7 signature over data, as sent for a precomputed content (the bytes given are signed as the content).</summary>
        public static byte[] J(byte[] data, EngineArrayList signers, int hash, bool signingTime, bool option2, bool option3, bool option4, bool includeCerts, bool option5) {
            return Sign(data, false, signers, hash, signingTime, includeCerts);
        }
    }
}
