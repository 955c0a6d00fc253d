using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using nsoftware.SecureBlackbox;

namespace Core {
    /// <summary>
    /// The chain validation engine the CertificateValidator component creates: builds the chain
    /// from the certificate up to a trust anchor, checks each certificate's period and signature,
    /// and its revocation through CRLs and OCSP as RevocationCheck selects (the mapping of
    /// CertificateValidator2.ApplySettingsToValidator).
    /// </summary>
    internal class CertificateValidatorEngine {
        // CertificateValidityReason bits.
        internal const int NotYetValid = 1 << 0, Expired = 1 << 1, SignatureInvalid = 1 << 2, IssuerUnknown = 1 << 3,
            Revoked = 1 << 4, Untrusted = 1 << 5, RevocationCheckFailed = 1 << 14;
        // Validities, in the order of CertificateValidatorChainValidationResults.
        internal const int Valid = 0, ValidButUntrusted = 1, Invalid = 2, CantBeEstablished = 3;
        private const int MaxChainLength = 16;

        internal Certificate Certificate;
        internal readonly CertificateList TrustedCertificates = new CertificateList();
        internal int RevocationCheck = 1;
        internal bool UseSystemCertificates;
        private const int RequestTimeout = 10000;

        internal readonly CertificateList UsedCertificates = new CertificateList();
        internal readonly CRLList UsedCRLs = new CRLList();
        internal readonly OCSPResponseList UsedOCSPs = new OCSPResponseList();
        internal int ChainValidationResult = CantBeEstablished;
        internal int ChainValidationDetails;
        private readonly StringBuilder log = new StringBuilder();

        internal Action<string, string> Notification;
        internal Action<Certificate, int, int> BeforeCertificateProcessing;
        internal Action<Certificate, int, int> AfterCertificateProcessing;
        internal Action<Certificate, Certificate> BeforeCertificateValidation;
        internal Action<Certificate, Certificate, int, int> AfterCertificateValidation;
        internal Action<Certificate, Certificate, string> BeforeCRLDownload;

        internal string ValidationLog { get { return log.ToString(); } }

        private bool checkCrl, checkOcsp, mandatoryCrl, mandatoryOcsp, mandatoryRevocation, preferOcsp;

        private void Notify(string id, string param) {
            log.AppendLine(id + ": " + param);
            Notification?.Invoke(id, param);
        }

        private void ApplyRevocationCheck() {
            int m = RevocationCheck;
            checkCrl = m != 0 && m != 3 && m != 6;
            checkOcsp = m != 0 && m != 2 && m != 5;
            mandatoryCrl = m == 2 || m == 4;
            mandatoryOcsp = m == 3 || m == 4;
            mandatoryRevocation = m != 0;
            preferOcsp = m == 3 || m == 6 || !(m == 2 || m == 4 || m == 5 || m == 7);
        }

        internal int Validate() {
            UsedCertificates.Clear();
            UsedCRLs.Clear();
            UsedOCSPs.Clear();
            log.Clear();
            ChainValidationResult = CantBeEstablished;
            ChainValidationDetails = 0;
            if (Certificate == null) {
                throw new SecureBlackboxErrorBase(null, 0x400, "No certificate to validate");
            }
            ApplyRevocationCheck();
            DateTime moment = DateTime.UtcNow;

            var pool = new List<Certificate>();
            var anchors = new List<Certificate>(TrustedCertificates);
            if (UseSystemCertificates) {
                AddSystemCertificates(anchors, StoreName.Root);
                AddSystemCertificates(pool, StoreName.CertificateAuthority);
            }
            pool.AddRange(anchors);

            Notify("ChainBuilding", Certificate.SubjectRDN);
            var chain = new List<Certificate> { Certificate };
            Certificate cur = Certificate;
            Certificate badSignature = null;
            while (!IsAnchor(cur, anchors) && !(DerReader.IsSelfSigned(cur.Native) && DerReader.IsSignedBy(cur.Native, cur.Native)) && chain.Count < MaxChainLength) {
                Certificate issuer = pool.Find(c => DerReader.IsSignedBy(cur.Native, c.Native));
                if (issuer == null) {
                    // An issuer of that name whose key does not verify the signature.
                    if (pool.Exists(c => DerReader.SameName(cur.Native.IssuerName, c.Native.SubjectName))) {
                        badSignature = cur;
                    }
                    Notify(badSignature != null ? "SignatureInvalid" : "IssuerNotFound", cur.IssuerRDN);
                    break;
                }
                chain.Add(issuer);
                cur = issuer;
            }

            int worst = Valid;
            for (int i = 0; i < chain.Count; i++) {
                Certificate c = chain[i];
                Certificate ca = i + 1 < chain.Count ? chain[i + 1] : null;
                BeforeCertificateProcessing?.Invoke(c, Valid, 0);
                BeforeCertificateValidation?.Invoke(c, ca);
                int reasons = 0;
                if (moment < c.Native.NotBefore.ToUniversalTime()) {
                    reasons |= NotYetValid;
                }
                if (moment > c.Native.NotAfter.ToUniversalTime()) {
                    reasons |= Expired;
                }
                if (ca != null) {
                    reasons |= CheckRevocation(c, ca, moment);
                } else if (c == badSignature) {
                    reasons |= SignatureInvalid;
                } else if (!IsAnchor(c, anchors)) {
                    reasons |= DerReader.IsSelfSigned(c.Native) && DerReader.IsSignedBy(c.Native, c.Native) ? Untrusted : IssuerUnknown;
                }
                int validity = (reasons & (NotYetValid | Expired | SignatureInvalid | Revoked)) != 0 ? Invalid
                    : (reasons & (IssuerUnknown | RevocationCheckFailed)) != 0 ? CantBeEstablished
                    : (reasons & Untrusted) != 0 ? ValidButUntrusted : Valid;
                Notify("CertificateValidated", c.SubjectRDN + " validity=" + validity + " reasons=" + reasons);
                AfterCertificateValidation?.Invoke(c, ca, validity, reasons);
                AfterCertificateProcessing?.Invoke(c, validity, reasons);
                UsedCertificates.Add(c);
                ChainValidationDetails |= reasons;
                if (Rank(validity) > Rank(worst)) {
                    worst = validity;
                }
            }
            ChainValidationResult = worst;
            Notify("ChainValidated", ((CertificateValidatorChainValidationResults)worst).ToString());
            return worst;
        }

        private static int Rank(int validity) {
            return validity == Invalid ? 3 : validity == CantBeEstablished ? 2 : validity;
        }

        private static bool IsAnchor(Certificate c, List<Certificate> anchors) {
            return anchors.Exists(a => a.Native.RawData.AsSpan().SequenceEqual(c.Native.RawData));
        }

        private static void AddSystemCertificates(List<Certificate> into, StoreName name) {
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine }) {
                try {
                    using (var store = new X509Store(name, location)) {
                        store.Open(OpenFlags.ReadOnly);
                        foreach (X509Certificate2 c in store.Certificates) {
                            into.Add(new Certificate(c));
                        }
                    }
                } catch (CryptographicException) {
                }
            }
        }

        /// <summary>Revocation reasons of c (issued by ca): Revoked, RevocationCheckFailed or none.</summary>
        private int CheckRevocation(Certificate c, Certificate ca, DateTime moment) {
            if (!checkCrl && !checkOcsp) {
                return 0;
            }
            bool gotAny = false, failed = false;
            foreach (bool ocsp in preferOcsp ? new[] { true, false } : new[] { false, true }) {
                if (ocsp ? !checkOcsp : !checkCrl) {
                    continue;
                }
                int r = ocsp ? CheckOcsp(c, ca) : CheckCrl(c, ca, moment);
                if (r == 1) {
                    return Revoked;
                }
                if (r == 0) {
                    gotAny = true;
                    if (!(mandatoryCrl && mandatoryOcsp)) {
                        break;
                    }
                } else if (ocsp ? mandatoryOcsp : mandatoryCrl) {
                    failed = true;
                }
            }
            return failed || (mandatoryRevocation && !gotAny) ? RevocationCheckFailed : 0;
        }

        /// <summary>1 revoked, 0 not revoked, -1 no usable CRL.</summary>
        private int CheckCrl(Certificate c, Certificate ca, DateTime moment) {
            var crls = new List<CRL>();
            foreach (string location in DerReader.CrlLocations(c.Native)) {
                BeforeCRLDownload?.Invoke(c, ca, location);
                try {
                    crls.Add(new CRL(Fetch(location, null), location));
                    Notify("CRLDownloaded", location);
                } catch (Exception e) when (e is WebException || e is IOException || e is SecureBlackboxException) {
                    Notify("CRLDownloadFailed", location + ": " + e.Message);
                }
            }
            foreach (CRL crl in crls) {
                if (!crl.IsIssuedBy(ca.Native)) {
                    Notify("CRLSignatureInvalid", crl.Location);
                    continue;
                }
                if (crl.NextUpdate != DateTime.MinValue && crl.NextUpdate < moment) {
                    Notify("CRLOutdated", crl.Location);
                    continue;
                }
                UsedCRLs.Add(crl);
                bool revoked = crl.Contains(c.Native, out DateTime when);
                if (revoked) {
                    Notify("CertificateRevoked", c.SubjectRDN + " (CRL, " + DerReader.FormatDate(when) + ")");
                }
                return revoked ? 1 : 0;
            }
            return -1;
        }

        /// <summary>1 revoked, 0 good, -1 no usable answer.</summary>
        private int CheckOcsp(Certificate c, Certificate ca) {
            foreach (string location in DerReader.OcspLocations(c.Native)) {
                Notify("OCSPRequest", location);
                OcspResponseHolder holder;
                try {
                    holder = new OcspResponseHolder(Fetch(location, BuildOcspRequest(c.Native, ca.Native)), location, (int)PKISources.pksOnline);
                } catch (Exception e) when (e is WebException || e is IOException || e is SecureBlackboxErrorBase) {
                    Notify("OCSPRequestFailed", location + ": " + e.Message);
                    continue;
                }
                if (holder.ResponseStatus != 0) {
                    Notify("OCSPResponseStatus", location + ": " + holder.ResponseStatus);
                    continue;
                }
                if (!holder.IsSignedFor(ca.Native)) {
                    Notify("OCSPSignatureInvalid", location);
                    continue;
                }
                OcspResponseHolder.SingleResponse single = holder.Find(c.Native, ca.Native);
                if (single == null || single.Status == OcspResponseHolder.StatusUnknown) {
                    Notify("OCSPStatusUnknown", location);
                    continue;
                }
                UsedOCSPs.Add(new OCSPResponse(holder));
                if (single.Status == OcspResponseHolder.StatusRevoked) {
                    Notify("CertificateRevoked", c.SubjectRDN + " (OCSP, " + DerReader.FormatDate(single.RevocationTime) + ")");
                    return 1;
                }
                return 0;
            }
            return -1;
        }

        /// <summary>OCSPRequest with one CertID (SHA-1 of the issuer's name and key).</summary>
        internal static byte[] BuildOcspRequest(X509Certificate2 cert, X509Certificate2 issuer) {
            byte[] serial = cert.GetSerialNumber();
            Array.Reverse(serial);
            var w = new AsnWriter(AsnEncodingRules.DER);
            using (SHA1 sha1 = SHA1.Create())
            using (w.PushSequence())
            using (w.PushSequence())
            using (w.PushSequence())
            using (w.PushSequence())
            using (w.PushSequence()) {
                using (w.PushSequence()) {
                    w.WriteObjectIdentifier("1.3.14.3.2.26");
                    w.WriteNull();
                }
                w.WriteOctetString(sha1.ComputeHash(issuer.SubjectName.RawData));
                w.WriteOctetString(sha1.ComputeHash(issuer.PublicKey.EncodedKeyValue.RawData));
                w.WriteInteger(serial);
            }
            return w.Encode();
        }

        private byte[] Fetch(string location, byte[] ocspRequest) {
            var request = (HttpWebRequest)WebRequest.Create(location);
            request.Timeout = RequestTimeout;
            if (ocspRequest != null) {
                request.Method = "POST";
                request.ContentType = "application/ocsp-request";
                request.ContentLength = ocspRequest.Length;
                using (Stream s = request.GetRequestStream()) {
                    s.Write(ocspRequest, 0, ocspRequest.Length);
                }
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (Stream s = response.GetResponseStream()) {
                var ms = new MemoryStream();
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
