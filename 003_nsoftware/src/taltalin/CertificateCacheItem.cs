/*
 * Represents one X.509 certificate held in a PKI cache in two layers: a small info record with the
 * certificate's SHA-256 hash, subject RDN and expiry, and the full encoded certificate, loaded
 * only when needed. Assign fills both layers from a live certificate. SaveInfo and LoadInfo
 * round-trip the record as a semicolon-separated string, and SaveObject and LoadObject round-trip
 * the certificate bytes. LoadObject checks the loaded certificate against the stored hash and
 * marks the item invalid on a mismatch or parse error; IsIssuerOf and Matches then reject it.
 * GetFilename derives the cache file name from the hash.
 */
using SBPKICommon;
using SBRDN;
using SBX509;
using System;

namespace taltalin
{
    internal sealed class CertificateCacheItem : TElPKICacheItem
    {
        /// <summary>
        /// Single-bit flags tested against lookup.Options and lookup.Criteria in Matches, where a
        /// flag counts as set when (flag &amp; value) == flag; HashAlgorithmSHA256 is compared with
        /// the lookup's hash algorithm instead.
        /// </summary>
        private const int LookupExactMatch = 1;
        private const int LookupMatchAll = 2;
        private const int LookupCompareRDNAsStrings = 4;
        private const int CriteriaSubject = 2;
        private const int CriteriaCertificateHash = 4096;
        private const int HashAlgorithmSHA256 = 28932;

        /// <summary>
        /// The loaded certificate, or null while only the info record is present; IsObjectLoaded
        /// reports exactly this.
        /// </summary>
        internal TElX509Certificate certificate;

        /// <summary>
        /// SHA-256 digest of the encoded certificate, set by Assign or decoded by LoadInfo;
        /// LoadObject checks against it and GetFilename uses its first 16 bytes.
        /// </summary>
        internal byte[] hash;
        internal DateTime validTo;
        internal TElRelativeDistinguishedName subject;

        /// <summary>
        /// Set when LoadObject fails or yields a certificate whose digest differs from hash;
        /// cleared at the start of each LoadObject.
        /// </summary>
        internal bool invalid;

        /// <summary>
        /// Builds the name from the first 16 hash bytes as lowercase text plus ".cer". SaveInfo
        /// writes hash with BinaryToString and LoadInfo reads the same field back with
        /// Base16DecodeString, so that text is hexadecimal: 16 bytes give 32 characters before the
        /// extension. A hash shorter than 16 bytes, such as the empty one set by the constructor,
        /// gives an empty name.
        /// </summary>
        protected override string GetFilename()
        {
            byte[] hashBytes = this.hash;
            int hashLength;
            if (hashBytes != null)
            {
                hashLength = hashBytes.Length;
            }
            else
            {
                hashLength = 0;
            }
            string result;
            if (hashLength >= 16)
            {
                result = SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(this.hash, 0, 16)) + ".cer";
            }
            else
            {
                result = "";
            }
            return result;
        }
        
        /// <summary>
        /// Starts with no certificate, an empty subject RDN owned by the item, an empty hash and an
        /// empty expiry, so GetFilename returns an empty name until a hash is set.
        /// </summary>
        public CertificateCacheItem()
        {
            this.certificate = null;
            this.subject = new TElRelativeDistinguishedName();
            this.hash = SBUtils.__Global.EmptyArray();
            this.validTo = SBDateUtils.__Global.EmptyDateTime();
            this.invalid = false;
        }
        
        /// <summary>
        /// Frees the subject RDN and releases the hash array; the certificate reference is only
        /// cleared.
        /// </summary>
        public override void Destroy()
        {
            this.certificate = null;
            object obj = this.subject;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.subject = (TElRelativeDistinguishedName)obj;
            SBUtils.__Global.ReleaseArray(ref this.hash);
            base.Destroy();
        }
        
        /// <summary>
        /// cert must be non-null because it is dereferenced at once. The item keeps the caller's
        /// certificate object itself, while the subject is copied into the RDN instance the item
        /// created in its constructor.
        /// </summary>
        public void Assign(TElX509Certificate cert)
        {
            this.certificate = cert;
            this.hash = SBBufferUtils.__Global.DigestToByteArray256(this.certificate.GetHashSHA256());
            this.certificate.SubjectRDN.CopyTo(this.subject);
            this.validTo = this.certificate.ValidTo;
        }
        
        public override bool IsObjectLoaded()
        {
            return this.certificate != null;
        }
        
        public override bool IsInvalidObject()
        {
            return this.invalid;
        }
        
        /// <summary>
        /// Parses cer;&lt;64-character hash&gt;;&lt;Base64 subject RDN&gt;;&lt;generalized
        /// time&gt;, the layout SaveInfo writes. The certificate is cleared first, so after a load
        /// only the record is present and LoadObject must run before the certificate can be used.
        /// Returns false on a missing prefix or separator, on a hash field of any length other than
        /// 64, or on an RDN that fails to parse. Fields decoded before the failure keep their new
        /// values.
        /// </summary>
        public override bool LoadInfo(string info)
        {
            this.certificate = null;
            if (!SBStrUtils.__Global.StringStartsWith(info, "cer;"))
            {
                return false;
            }
            string rest = SBStrUtils.__Global.StringSubstring(info, 4);
            int separator = SBStrUtils.__Global.StringIndexOf(rest, ';');
            if (separator < 0)
            {
                return false;
            }
            string part = SBStrUtils.__Global.StringSubstring(rest, 0, separator);
            rest = SBStrUtils.__Global.StringSubstring(rest, separator + 1);
            int partLength;
            if (part != null)
            {
                partLength = part.Length;
            }
            else
            {
                partLength = 0;
            }
            // 64 characters of base16 text decode to the 32 bytes of a SHA-256 digest.
            if (partLength != 64)
            {
                return false;
            }
            this.hash = SBEncoding.__Global.Base16DecodeString(part);
            separator = SBStrUtils.__Global.StringIndexOf(rest, ';');
            if (separator < 0)
            {
                return false;
            }
            part = SBStrUtils.__Global.StringSubstring(rest, 0, separator);
            rest = SBStrUtils.__Global.StringSubstring(rest, separator + 1);
            byte[] rdnData = SBEncoding.__Global.Base64DecodeArray(part);
            int rdnLength;
            if (rdnData != null)
            {
                rdnLength = rdnData.Length;
            }
            else
            {
                rdnLength = 0;
            }
            if (!this.subject.LoadFromBuffer(rdnData, 0, rdnLength, true))
            {
                return false;
            }
            // Everything after the third separator is taken as the expiry; no further separator is
            // searched for.
            this.validTo = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
            return true;
        }
        
        /// <summary>
        /// Parses the bytes into a new certificate owned by the item and keeps it only if its
        /// SHA-256 digest equals the hash from the info record. On a mismatch the certificate is
        /// freed and the item is marked invalid without an exception. On a parse exception the same
        /// happens and the exception is rethrown.
        /// </summary>
        public override void LoadObject(byte[] data)
        {
            this.invalid = false;
            this.certificate = new TElX509Certificate(null);
            try
            {
                int length;
                // Null data is passed on as a zero-length buffer.
                if (data != null)
                {
                    length = data.Length;
                }
                else
                {
                    length = 0;
                }
                this.certificate.LoadFromBuffer(data, 0, length);
                if (!SBBufferUtils.__Global.CompareContent(SBBufferUtils.__Global.DigestToByteArray256(this.certificate.GetHashSHA256()), this.hash))
                {
                    this.invalid = true;
                    object obj = this.certificate;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    this.certificate = (TElX509Certificate)obj;
                }
            }
            catch (Exception)
            {
                this.invalid = true;
                object obj2 = this.certificate;
                SBUtils.__Global.FreeAndNil(ref obj2);
                this.certificate = (TElX509Certificate)obj2;
                throw;
            }
        }
        
        /// <summary>
        /// Writes the record that LoadInfo parses; the encoded RDN buffer is temporary and is
        /// released once it has been encoded into the string.
        /// </summary>
        public override string SaveInfo()
        {
            byte[] rdnData = this.subject.SaveToBuffer();
            string text = "cer;" + SBBufferUtils.__Global.BinaryToString(this.hash) + ";" + SBEncoding.__Global.Base64EncodeArray(rdnData, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(this.validTo);
            SBUtils.__Global.ReleaseArray(ref rdnData);
            return text;
        }
        
        /// <summary>
        /// Calls SaveToBuffer twice. The first call, with an empty array, sets bytesNeeded; the
        /// array is resized to that value, the second call fills it, and the final SetLength trims
        /// the array to the count written. Returns an empty array when no certificate is loaded.
        /// </summary>
        public override byte[] SaveObject()
        {
            byte[] result;
            if (this.IsObjectLoaded())
            {
                byte[] data = SBUtils.__Global.EmptyArray();
                int bytesNeeded = 0;
                this.certificate.SaveToBuffer(ref data, ref bytesNeeded);
                SBUtils.__Global.SetLength(ref data, bytesNeeded);
                this.certificate.SaveToBuffer(ref data, ref bytesNeeded);
                SBUtils.__Global.SetLength(ref data, bytesNeeded);
                result = data;
            }
            else
            {
                result = SBUtils.__Global.EmptyArray();
            }
            return result;
        }
        
        /// <summary>
        /// Checks whether cert's issuer name equals this item's subject name regardless of
        /// attribute order. The attribute counts must be equal, and every issuer value must be
        /// among the subject values that have the same OID. For example, issuer CN=A, O=B matches a
        /// subject stored as O=B, CN=A. Invalid items never match.
        /// </summary>
        public bool IsIssuerOf(TElX509Certificate cert)
        {
            if (this.invalid)
            {
                return false;
            }
            TElRelativeDistinguishedName issuerRDN = cert.IssuerRDN;
            if (issuerRDN.Count != this.subject.Count)
            {
                return false;
            }
            // values is refilled by each GetValuesByOID call and is freed in the finally block,
            // also on the early return.
            SBLists.TElByteArrayList values = new SBLists.TElByteArrayList();
            try
            {
                for (int index = 0; index < issuerRDN.Count; index++)
                {
                    this.subject.GetValuesByOID(issuerRDN.get_OIDs(index), values);
                    if (values.IndexOf(issuerRDN[index]) == -1)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                object obj = values;
                SBUtils.__Global.FreeAndNil(ref obj);
                values = (SBLists.TElByteArrayList)obj;
            }
            return true;
        }
        
        /// <summary>
        /// Checks criteria only when Options include LookupMatchAll; otherwise any item that is not
        /// invalid matches. A subject criterion picks one of four comparisons from the
        /// LookupCompareRDNAsStrings and LookupExactMatch bits, and every enabled check must pass.
        /// </summary>
        public bool Matches(SBCustomCertStorage.TElCertificateLookup lookup)
        {
            if (this.invalid)
            {
                return false;
            }
            if ((LookupMatchAll & lookup.Options) == LookupMatchAll)
            {
                bool matched;
                if ((CriteriaSubject & lookup.Criteria) == CriteriaSubject)
                {
                    if ((LookupCompareRDNAsStrings & lookup.Options) == LookupCompareRDNAsStrings)
                    {
                        if ((LookupExactMatch & lookup.Options) == LookupExactMatch)
                        {
                            matched = SBRDN.__Global.CompareRDNAsStrings(lookup.SubjectRDN, this.subject);
                        }
                        else
                        {
                            matched = SBRDN.__Global.NonstrictCompareRDNAsStrings(lookup.SubjectRDN, this.subject);
                        }
                    }
                    else if ((LookupExactMatch & lookup.Options) == LookupExactMatch)
                    {
                        matched = SBRDN.__Global.CompareRDN(lookup.SubjectRDN, this.subject);
                    }
                    else
                    {
                        matched = SBRDN.__Global.NonstrictCompareRDN(lookup.SubjectRDN, this.subject);
                    }
                    if (!matched)
                    {
                        return false;
                    }
                }
                // The hash is compared only when the lookup's algorithm is HashAlgorithmSHA256,
                // the kind of digest stored in hash; a hash criterion with any other algorithm is
                // skipped and does not fail the match.
                if (((CriteriaCertificateHash & lookup.Criteria) == CriteriaCertificateHash) && (lookup.CertificateHashAlgorithm == HashAlgorithmSHA256))
                {
                    matched = SBBufferUtils.__Global.CompareContent(this.hash, lookup.CertificateHash);
                    if (!matched)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        public byte[] Hash
        {
            get { return this.hash; }
        }
        
        public DateTime ValidTo
        {
            get { return this.validTo; }
        }
    }
}
