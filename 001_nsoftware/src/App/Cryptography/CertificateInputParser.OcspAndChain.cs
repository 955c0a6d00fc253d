/*
 * Checks whether a certificate has been revoked by asking an OCSP server, and puts certificate
 * lists into chain order. CheckOcspStatus reads URL pairs from the certificate and looks for its
 * issuer in three places: a supplied collection, supplied certificate text, and finally a
 * download. It then posts a request built from the issuer and the certificate, and reads the
 * single response. OrderChain walks outward from its first element using FindChainNeighbor, which
 * compares issuer and subject DNs and takes each match out of the working list. SortCertificates
 * applies that ordering to a list of wrapper objects through their _tyf values, and
 * BuildChainErrorMessage turns two bit flags into text.
 */
namespace App.Cryptography {
    using System;

    using Filtering;

    partial class CertificateInputParser {
        //Check if a certificate is revoked or not (via OCSP)
        public static bool CheckOcspStatus(DataEntry cert, DataEntry issuer, ObjectList AIAURILocations, string AIACerts, bool must_check) {
            // _Seb yields a flat list of pairs: element i is a type OID string and element i+1 its
            // value. An empty list is reported as OCSP not being supported.
            ObjectList refs = cert._Seb();
            if (refs.Count == 0) {
                if (must_check) {
                    throw new AtomException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                } else {
                    return false;
                }
            }

            // Only http and https values are kept; other schemes are skipped. A later entry of the
            // same type replaces an earlier one, but the scan stops as soon as both URLs are
            // known.
            string ocspUrl = "";
            string caIssuerUrl = "";
            for (int i = 0; i < refs.Count; i += 2) {
                string type = (string) refs[i];
                _Ql val = (_Ql) refs[i + 1];
                // 1.3.6.1.5.5.7.48.1 is the OCSP access method and 1.3.6.1.5.5.7.48.2 the CA
                // issuers access method.
                if (type.Equals("1.3.6.1.5.5.7.48.1")) {
                    if (val._Npf.StartsWith("http://", StringComparison.Ordinal) || val._Npf.StartsWith("https://", StringComparison.Ordinal)) {
                        ocspUrl = val._Npf;
                    }
                }
                if (type.Equals("1.3.6.1.5.5.7.48.2")) {
                    if (val._Npf.StartsWith("http://", StringComparison.Ordinal) || val._Npf.StartsWith("https://", StringComparison.Ordinal)) {
                        caIssuerUrl = val._Npf;
                    }
                }

                if (ocspUrl.Length > 0 && caIssuerUrl.Length > 0) {
                    break;
                }
            }
            // Without must_check, a missing OCSP URL returns false instead of throwing. So false
            // means the check did not happen; a revoked certificate throws rather than returning
            // false.
            if (ocspUrl.Length == 0) {
                if (must_check) {
                    throw new AtomException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                } else {
                    return false;
                }
            }

            // The issuer search tries three sources in order and stops at the first hit. First the
            // issuer collection, but only when AIAURILocations has more than one element; then the
            // certificates in AIACerts; then a download from the CA issuer URL. A candidate
            // matches when its _UGB DN, passed through _nMb, equals this certificate's _UbC DN
            // passed through _nMb.
            string baseDN = _nMb(cert._UbC());
            DataEntry ca = null;
            if (AIAURILocations.Count > 1) {
                foreach (DataEntry cer in issuer._K0A()) {
                    string certDn = _nMb(cer._UGB());
                    if (baseDN.Equals(certDn)) {
                        ca = cer;
                        break;
                    }
                }
            }
            if (ca == null && !DeviceInfoCodec._BtF(AIACerts)) {
                string[] certsAsString = SplitCertificates(AIACerts);
                for (int i = 0; i < certsAsString.Length; i++) {
                    DataEntry cer = new DataEntry(7, certsAsString[i], "", "*");
                    string certDn = _nMb(cer._UGB());
                    if (baseDN.Equals(certDn)) {
                        ca = cer;
                        break;
                    }
                }
            }
            // Downloaded bytes become the issuer without any DN comparison. A null or empty
            // download throws or returns false, depending on must_check.
            if (ca == null && caIssuerUrl.Length > 0) {
                byte[] certByteArr = SendHttpRequest(caIssuerUrl, null, null);
                if (certByteArr == null || certByteArr.Length == 0) {
                    if (must_check) {
                        throw new AtomException(280, "Failed to get the Issuer from the url: " + caIssuerUrl);
                    } else {
                        return false;
                    }
                }
                ca = new DataEntry(7, certByteArr, "", "*");
            }

            // Reaching this point with no issuer throws even when must_check is false.
            if (ca == null) {
                throw new AtomException(280, "Failed to find the Issuer of the certificate: " + cert._UGB());
            }

            // The issuer goes into the request before the certificate. The same req object later
            // takes the response bytes through _BkG, and _QUc reads the parsed entries from it.
            _dhE req = new _dhE();
            req._kPg(ca._3mG());
            req._tNf(cert._3mG());
            byte[] reqB = req._INc();

            ObjectList surls2 = new ObjectList();
            surls2.Add("Content-Type");
            surls2.Add("application/ocsp-request");

            byte[] respBytes = SendHttpRequest(ocspUrl, surls2, reqB);
            if (respBytes == null || respBytes.Length == 0) {
                if (must_check) {
                    throw new AtomException(280, "Failed to get a valid response from the OCSP server: " + ocspUrl);
                } else {
                    return false;
                }
            }
            req._BkG(respBytes);

            ObjectList resps = req._QUc();
            // Exactly one response entry is expected; zero or several throw regardless of
            // must_check. A status of 1 (revoked) or 2 (unknown) also throws, so true comes back
            // only for any other status.
            if (resps.Count != 1) {
                throw new AtomException(280, "OCSP response doesn't match request");
            }
            _zQH resp = (_zQH) resps[0];
            if (resp._jSf == 1) {//revoked
                throw new AtomException(280, "The certificate was revoked. The revocation date is: " + resp._d1 + ". Reason: " + resp._izc.ToString());
            } else if (resp._jSf == 2) {//unknown
                throw new AtomException(280, "Unknown certificate");
            }
            return true;
        }

        /// <summary>
        /// Only bits 1 and 32 are read; other bits are ignored, and 0 gives an empty string. For
        /// nsError = 33 both sentences are returned, joined by CRLF.
        /// </summary>
        public static string BuildChainErrorMessage(int nsError) {
            string error = "";
            if ((nsError & 1) == 1) {
                error += "The certificate or one of the certificates in the certificate chain has expired.";
            }
            if ((nsError & 32) == 32) {
                if (error.Length > 0) {
                    error += "\r\n";
                }
                error += "The certificate or certificate chain is based on an untrusted root.";
            }
            return error;
        }

        /// <summary>
        /// tbl6 holds each element's _tyf and tbl5 the elements themselves, at the same indexes.
        /// After OrderChain reorders tbl6, each original element is passed to _eGG with the index
        /// its _tyf now has. Because IndexOf returns the first match, two elements that share one
        /// _tyf get the same index.
        /// </summary>
        public static void SortCertificates(ObjectList certs) {
            ObjectList tbl5 = new ObjectList();
            ObjectList tbl6 = new ObjectList();
            for (int i = 0; i < certs.Count; i++) {
                tbl6.Add(((_m2d) certs[i])._tyf);
                tbl5.Add(certs[i]);
            }
            OrderChain(tbl6);
            for (int i = 0; i < certs.Count; i++) {
                int j = tbl6.IndexOf(((_m2d) tbl5[i])._tyf);
                certs._eGG(tbl5[i], j);
            }
        }

        /// <summary>
        /// Reorders certs in place, starting from its first element. The first loop repeatedly
        /// finds the certificate that issued the current one and passes it to ret._geC with index
        /// 0. The second loop restarts from ret's last element and appends the certificates that it
        /// issued. Anything never matched is appended afterwards in its leftover order. Each match
        /// leaves the pool, so both loops end, and a self-signed certificate cannot match itself.
        /// </summary>
        public static void OrderChain(ObjectList certs) {
            if (certs.Count <= 1) {
                return;
            }

            ObjectList ret = new ObjectList();
            _K2C t1 = (_K2C) certs[0];
            certs._8Wb(0);
            ret.Add(t1);
            while (true) {
                _K2C t2 = FindChainNeighbor(t1, certs, true);
                if (t2 == null) {
                    break;
                }
                t1 = t2;
                ret._geC(t1, 0);
                certs.Remove(t2);
            }

            t1 = (_K2C) ret[ret.Count - 1];
            while (true) {
                _K2C t2 = FindChainNeighbor(t1, certs, false);
                if (t2 == null) {
                    break;
                }
                t1 = t2;
                ret.Add(t1);
                certs.Remove(t2);
            }

            //Orphans
            for (int i = 0; i < certs.Count; i++) {
                ret.Add(certs[i]);
            }
            certs.Clear();
            for (int i = 0; i < ret.Count; i++) {
                certs.Add(ret[i]);
            }
        }

        /// <summary>
        /// With isAfterSubject true, returns the first pool certificate whose subject DN equals the
        /// subject's issuer DN. With false, returns the first whose issuer DN equals the subject's
        /// own subject DN. DNs are compared as exact strings after _7SD. The match is removed from
        /// certs with _8Wb before returning; null means no match and leaves certs untouched.
        /// </summary>
        private static _K2C FindChainNeighbor(_K2C subject, ObjectList certs, bool isAfterSubject) {
            string subjectDn = _7SD(subject._SoE._Ei._J8D._gvF);
            string issuerDn = _7SD(subject._SoE._Ei._ere._gvF);

            if (isAfterSubject) {
                for (int i = 0; i < certs.Count; i++) {
                    _K2C cert2 = (_K2C) certs[i];
                    string subjectDn2 = _7SD(cert2._SoE._Ei._J8D._gvF);
                    if (issuerDn.Equals(subjectDn2)) {
                        certs._8Wb(i);
                        return cert2;
                    }
                }
            } else {
                for (int i = 0; i < certs.Count; i++) {
                    _K2C cert2 = (_K2C) certs[i];
                    string issuerDn2 = _7SD(cert2._SoE._Ei._ere._gvF);
                    if (subjectDn.Equals(issuerDn2)) {
                        certs._8Wb(i);
                        return cert2;
                    }
                }
            }
            return null;
        }
    }
}
