/*
 * A typed list of certificate entries, built on ObjectCollection, whose lookups scan the entries
 * in order and return the index of the first match or -1. Entries can be matched by issuer
 * relationship (optionally with signature validation), by being the same certificate, by public
 * key bytes, or by the issuer-and-serial or subject key identifier of a PKCS#7 signer.
 * CreateInstance and CreateItem hand the base collection concrete instances of this list and of
 * CertificateEntry. CopyFrom accepts only another CertificateList2.
 */
namespace Core {
    
    
    using SBCustomCertStorage;
    
    
    using SBBufferUtils;
    
    using SBX509;
    
    using System.Collections;
    
    
    using SBPKCS7Utils;

    using SBRDN;

    [ClassInfoAttribute("CertificateList", "Certificate")]
    public class CertificateList2 : ObjectCollection, System.Collections.IList {
        /// <summary>
        /// Factory override: the base collection gets a new, empty CertificateList2 rather than a
        /// plain ObjectCollection.
        /// </summary>
        public override ObjectCollection CreateInstance() {
            ObjectCollection result = new CertificateList2();
            return result;
        }
        /// <summary>
        /// Factory override: every item the base collection creates is a CertificateEntry, which is
        /// what GetItem2's cast expects.
        /// </summary>
        public override CloneableItem CreateItem() {
            CloneableItem result = new CertificateEntry();
            return result;
        }
        /// <summary>
        /// Typed access by position: the explicit cast passes null through, but an item of any
        /// other type throws InvalidCastException.
        /// </summary>
        public CertificateEntry GetItem2(int index) {
            CertificateList2 self = this;
            CertificateEntry result = ((CertificateEntry)(self.GetItem(index)));
            return result;
        }
        
        /// <summary>
        /// Returns the index of the first entry that issued ACertificate, or -1 if the certificate
        /// is null or no issuer is found. A self-signed certificate returns -1 at once when
        /// Validate is false, or when Validate is true and its self-validation succeeds. If that
        /// self-validation fails, the search goes on.
        /// </summary>
        public int GetIssuerCertificate(TElX509Certificate ACertificate, bool StrictChainBuilding, bool Validate) {
            CertificateList2 self = this;
            CertificateEntry entry;
            int i;
            int result = -1;
            if ((StreamUtils.IsNotNull(ACertificate) == false)) {
                return result;
            }
            if (((ACertificate.SelfSigned) 
                        && ((Validate ? ACertificate.Validate() : true)))) {
                return result;
            }
            // Loop shape shared by every search here: the i <= last guard skips an empty list, and
            // last++ makes the do-while stop after Count items. For example, Count 3 gives last 2,
            // then 3, so i takes the values 0, 1 and 2.
            int last = (self.Count - 1);
            i = 0;
            if ((i <= last)) {
                last++;
                do {
                    entry = self.GetItem2(i);
                    // Entries without a native certificate are skipped, and IsIssuerCertificate
                    // decides the match; StrictChainBuilding is passed straight through to it.
                    if (((StreamUtils.IsNotNull(entry) && StreamUtils.IsNotNull(entry.NativeCertificate)) 
                                && SBCustomCertStorage.__Global.IsIssuerCertificate(ACertificate, entry.NativeCertificate, StrictChainBuilding))) {
                        // An entry holding the same certificate is never accepted as its own
                        // issuer. With Validate set, the signature must also check out against the
                        // candidate, otherwise the scan moves on to later entries.
                        if ((((ACertificate.SameCertificate(entry.NativeCertificate) == false)) 
                                    && (Validate ? ACertificate.ValidateWithCA(entry.NativeCertificate) : true))) {
                            result = i;
                            break;
                        }
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        
        /// <summary>
        /// Index of the first entry whose native certificate is the same certificate as
        /// ACertificate, or -1 if none is found or the argument is null.
        /// </summary>
        public int FindIndex(TElX509Certificate ACertificate) {
            CertificateList2 self = this;
            int i;
            int result = -1;
            if ((StreamUtils.IsNotNull(ACertificate) == false)) {
                return result;
            }
            int last = (self.Count - 1);
            i = 0;
            if ((i <= last)) {
                last++;
                do {
                    if (ACertificate.SameCertificate(self.GetItem2(i).NativeCertificate)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        /// <summary>
        /// Compares PublicKeyBlob byte by byte and returns the first match, or -1 when the entry is null.
        /// </summary>
        public int IndexOfByKey(CertificateEntry entry) {
            CertificateList2 self = this;
            int i;
            int result = -1;
            if ((StreamUtils.IsNotNull(entry) == false)) {
                return result;
            }
            int last = (self.Count - 1);
            i = 0;
            if ((i <= last)) {
                last++;
                do {
                    // The match depends only on the key blob, so two certificates that share a key
                    // both resolve to the earlier index.
                    if (SBBufferUtils.__Global.CompareMem(entry.PublicKeyBlob, self.GetItem2(i).PublicKeyBlob)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        public CertificateList2() {
        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        /// <summary>
        /// A null source also fails the `is` test, so it throws here before the base copy runs.
        /// </summary>
        public override void CopyFrom(ObjectCollection source) {
            if ((source is CertificateList2) == false) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }
        
        /// <summary>
        /// Finds the certificate a PKCS#7 signer refers to: by issuer name and serial number when
        /// IssuerType says so, and by subject key identifier in every other case. Returns -1 when
        /// nothing matches.
        /// </summary>
        public int GetCertificateIndex(TElPKCS7Issuer Signer) {
            CertificateList2 self = this;
            int i;
            TElX509Certificate certificate;
            int result = -1;
            int last = (self.Count - 1);
            i = 0;
            if ((i <= last)) {
                last++;
                do {
                    certificate = self.GetItem2(i).NativeCertificate;
                    if ((Signer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)) {
                        // The issuer RDN and the serial number must both match; the serial is
                        // compared by content, not by reference.
                        if ((SBRDN.__Global.CompareRDN(Signer.Issuer, certificate.IssuerRDN) 
                                    && SBBufferUtils.__Global.CompareContent(certificate.SerialNumber, Signer.SerialNumber))) {
                            result = i;
                            break;
                        }
                    } else {
                        // The key identifier is compared only for certificates whose
                        // Extensions.Included mask has the bit with value 2 set; all other
                        // certificates are passed over in this branch.
                        if ((((certificate.Extensions.Included & 2) == 2) 
                                    && SBBufferUtils.__Global.CompareContent(Signer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier))) {
                            result = i;
                            break;
                        }
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }

        /// <summary>
        /// A read-only indexer that is exposed under the name Certificates to languages that use
        /// named indexers; it returns the same value as GetItem2.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public CertificateEntry this[int index] {
            get {
                CertificateList2 self = this;
                return self.GetItem2(index);
            }
        }
    }
}
