namespace velsaNo
{
    [ad("CertificateList", "Certificate")]
    public class JJN : ac, System.Collections.IList
    {
        public override ac xy() {
            return new JJN();
        }

        public override aw xg() {
            return new JJP();
        }

        public JJP L(int index) {
            return (JJP)c(index);
        }

        /// <summary>
        /// Returns the index of the first entry whose sT() value is an issuer of certificate and is
        /// not the same certificate; with validate set, ValidateWithCA must also pass. Entries
        /// failing zq.ka, or whose sT() fails it, are skipped. Count 3 gives last 2, bumped to 3,
        /// so index runs 0, 1, 2; Count 0 makes 0 &lt;= -1 false and returns -1.
        /// </summary>
        public int a(SBX509.TElX509Certificate certificate, bool strict, bool validate) {
            int result = -1;
            if (!zq.ka(certificate)) {
                return result;
            }
            // A self-signed certificate returns -1 without a scan when validate is false, or when
            // Validate() succeeds; one that fails Validate() still searches the list.
            if (certificate.SelfSigned && (validate ? certificate.Validate() : true)) {
                return result;
            }
            int last = get_Count() - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    JJP item = L(index);
                    if (!zq.ka(item) || !zq.ka(item.sT())) {
                    } else     if (SBCustomCertStorage.__Global.IsIssuerCertificate(certificate, item.sT(), strict)) { //  found the issuer
                        if (!certificate.SameCertificate(item.sT()) && (validate ? certificate.ValidateWithCA(item.sT()) : true)) {
                            result = index;
                            break;
                        }
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }

        public int q(SBX509.TElX509Certificate certificate) {
            int result = -1;
            if (!zq.ka(certificate)) {
                return result;
            }
            int last = get_Count() - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    if (certificate.SameCertificate(L(index).sT())) {
                        result = index;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }

        public JJN() {
        }

        public override void xC() {
            base.xC();
        }

        public override void Ep(ac source) {
            if (!(source is JJN)) {
                aT.c();
            }
            base.Ep(source);
        }

        /// <summary>
        /// Issuer-and-serial records need both the issuer RDN and the serial number to match; any
        /// other record type compares the subject key identifier, and only on entries with bit 2 of
        /// Extensions.Included set.
        /// </summary>
        public int I(SBPKCS7Utils.TElPKCS7Issuer issuer) {
            int result = -1;
            int last = get_Count() - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    SBX509.TElX509Certificate certificate = L(index).sT();
                    if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
                        if (SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN) && SBBufferUtils.__Global.CompareContent(certificate.SerialNumber, issuer.SerialNumber)) {
                            result = index;
                            break;
                        }
                    }
                    else if ((2 & certificate.Extensions.Included) == 2 && SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier)) {
                        result = index;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }

        public JJP Y(int index) {
            return L(index);
        }
    }
}
