namespace ibe160C {
    // S/MIME signature verifier over System.Security.Cryptography.Pkcs.SignedCms. It takes the body
    // of a multipart/signed message (or of an application/pkcs7-mime signed-data message), checks
    // the signature when the body is complete, and hands the signed content (with its MIME headers)
    // to the decoder that created it.
    internal sealed class SmimeSignatureVerifier {
        private Kt client;
        private tC decoder;
        private EngineArrayList certs;
        private string headers;
        private bool skipFlip;
        private bool useInnerHash;
        private EngineStream signatureSink;
        private tz logger;
        private ByteBuffer body = new ByteBuffer();
        private CertificateObject signer;
        private string digestOid = "";
        private string signatureOid = "";
        private byte[] digest = um.X;
        private EngineArrayList digestAlgs = new EngineArrayList();
        private string result = "";

        public SmimeSignatureVerifier(Kt client, tC decoder, EngineArrayList certs, string headers, bool flipFromPrependedHash, bool addSigningTime, bool addFileHeaders) {
            this.client = client;
            this.decoder = decoder;
            this.certs = certs;
            this.headers = headers ?? "";
        }

        public SmimeSignatureVerifier(Kt client, tJ owner, EngineArrayList certs, string headers, bool flipFromPrependedHash, bool addSigningTime) {
            this.client = client;
            this.certs = certs;
            this.headers = headers ?? "";
        }

        /// <summary>Sets whether the content digest is left out.</summary>
        public void j(bool value) { skipFlip = value; }

        /// <summary>Sets whether a digest inside the signature is used when there is one.</summary>
        public void v(bool value) { useInnerHash = value; }

        /// <summary>Sets a stream that gets the signature bytes.</summary>
        public void d(EngineStream sink) { signatureSink = sink; }

        /// <summary>Sets the message logger.</summary>
        public void C(tz sink) { logger = sink; }

        /// <summary>Sets the certificates the signer may be (used when the message carries none).</summary>
        public void o(EngineArrayList value) { certs = value; }

        /// <summary>Takes body bytes.</summary>
        public void b(byte[] d, int s, int len) { body.w(d, s, len); }

        /// <summary>OID of the digest algorithm.</summary>
        public string C() { return digestOid; }

        /// <summary>OID of the signature algorithm.</summary>
        public string G() { return signatureOid; }

        /// <summary>OID of the compression algorithm inside the signature; none.</summary>
        public string H() { return ""; }

        /// <summary>Digest of the signed content.</summary>
        public byte[] v() { return digest; }

        /// <summary>Digest algorithms announced by the signature.</summary>
        public EngineArrayList x() { return digestAlgs; }

        /// <summary>Text of the check's result.</summary>
        public string A() { return result; }

        /// <summary>The signer's certificate; null before the check.</summary>
        public CertificateObject o() { return signer; }

        /// <summary>Checks the signature over the body taken and passes the signed content on.</summary>
        public void j() {
            byte[] data = body.S();
            string type = "";
            EngineArrayList fields = new EngineArrayList();
            MimeHeaders.F(fields, headers);
            type = MimeHeaders.d(fields, "Content-Type");
            byte[] content;
            System.Security.Cryptography.Pkcs.SignedCms cms;
            if (type.ToLower().IndexOf("multipart/signed") >= 0) {
                MimeMessage parser = new MimeMessage(null, null);
                parser.K(headers);
                parser.A(data);
                parser.j();
                if (parser.KU().j() < 2) throw new EdiEngineException(196, "Unable to verify signature: the signed message has no signature part.");
                MimePart signed = parser.Bm(0);
                content = signed.raw;
                byte[] signature = parser.Bm(1).w();
                if (signatureSink != null) signatureSink.cz(signature);
                cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(content), true);
                Decode(cms, signature);
            } else {
                byte[] signature = MimeHeaders.d(fields, "Content-Transfer-Encoding").ToLower() == "base64" ? Pb.U(data) : data;
                cms = new System.Security.Cryptography.Pkcs.SignedCms();
                Decode(cms, signature);
                content = cms.ContentInfo.Content;
            }
            Check(cms, content);
            if (decoder != null) decoder.B(content, 0, content.Length, true);
        }

        /// <summary>Checks a detached signature over content.</summary>
        public tx e(byte[] signature, byte[] content) {
            System.Security.Cryptography.Pkcs.SignedCms cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(content), true);
            Decode(cms, signature);
            Check(cms, content);
            tx outcome = new tx();
            outcome.Q = signer;
            outcome.M = CmsOidNames.w(digestOid);
            outcome.e = digest;
            outcome.g = signatureOid;
            return outcome;
        }

        private static void Decode(System.Security.Cryptography.Pkcs.SignedCms cms, byte[] signature) {
            try {
                cms.Decode(signature);
            } catch (System.Exception ex) {
                throw new EdiEngineException(196, "Unable to decode the signature: " + ex.Message);
            }
        }

        private void Check(System.Security.Cryptography.Pkcs.SignedCms cms, byte[] content) {
            if (cms.SignerInfos.Count == 0) throw new EdiEngineException(196, "The signature has no signer.");
            System.Security.Cryptography.Pkcs.SignerInfo info = cms.SignerInfos[0];
            digestOid = info.DigestAlgorithm.Value;
            signatureOid = cms.SignerInfos[0].SignatureAlgorithm == null ? "" : cms.SignerInfos[0].SignatureAlgorithm.Value;
            digestAlgs = new EngineArrayList();
            foreach (System.Security.Cryptography.Pkcs.SignerInfo each in cms.SignerInfos) digestAlgs.Add(each.DigestAlgorithm.Value);
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = info.Certificate;
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection extra = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
            if (certs != null) {
                for (int i = 0; i < certs.j(); i++) {
                    CertificateObject candidate = certs.q(i) as CertificateObject;
                    if (candidate != null && candidate.Cert() != null) extra.Add(candidate.Cert());
                }
            }
            if (certificate != null && extra.Count > 0) {
                bool given = false;
                foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 candidate in extra) given = given || Pb.fx(candidate.RawData, certificate.RawData);
                if (!given) throw new tS(null, 201, "The message was signed with a certificate that is not the one given: " + certificate.Subject);
            }
            try {
                if (certificate != null) info.CheckSignature(true);
                else if (extra.Count > 0) {
                    info.CheckSignature(extra, true);
                    certificate = extra[0];
                } else throw new EdiEngineException(201, "The signer's certificate is not in the message and none was given.");
            } catch (EdiEngineException) {
                throw;
            } catch (System.Exception ex) {
                if (certificate != null) signer = new CertificateObject(certificate.RawData);
                throw new tS(ex, 197, "The signature does not match the content: " + ex.Message);
            }
            signer = new CertificateObject(certificate.RawData);
            if (!skipFlip) {
                try {
                    digest = CryptoFactory.h(CmsOidNames.w(digestOid)).ComputeHash(content);
                } catch (EdiEngineException) {
                    digest = um.X;
                }
            }
            result = "Signature verified; signer: " + certificate.Subject;
            if (logger != null && logger.hV()) {
                byte[] text = Pb.DS(result + "\r\n");
                logger.J(".verify", text, 0, text.Length);
            }
        }
    }
}
