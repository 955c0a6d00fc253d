/*
 * Loads X.509 certificates from PKCS#7 bundles and from general key/certificate archives, then
 * selects one by subject, thumbprint, issuer and serial number, or encoded bytes, and reports its
 * details, keys and chain. Pkcs7Store.Import strips PEM armour or reads a file, decodes the
 * SignedData structure and sorts its certificates so issuers come before the certificates they
 * issued. CertificateStoreBase.Import copies the input, optionally base64-decodes it, and loads it
 * through a CertificateStore archive that also supplies the current private key. Both keep their
 * entries in the shared Certificates list, and every lookup walks that list. Successful selections
 * update SelectedName and SelectedBlob as side effects.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;

using IPWorks.KeyChecks;

namespace KerberosClient {

    /// <summary>
    /// PKCS#7 store: certificates only, with no private key or archive. Its Import replaces the
    /// base loading path entirely, so Password, SourceType, Data and the archive-backed Key stay at
    /// their defaults. Lookups through its own GetCertificate never consult PublicKey and never
    /// reselect a key.
    /// </summary>
    internal class Pkcs7Store : CertificateStoreBase {
        protected internal Pkcs7Store() : base() {
        }

        public override void Import(int storeType, byte[] store, String password) {
            // For this store type the bytes hold a file name rather than data; once the file is
            // read, the rest of the method treats its contents exactly like bytes passed in
            // directly.
            if (storeType == 11) {
                // file name
                String fileName = TextUtil.GetString(store);
                FilePath csFile = new FilePath(fileName);
                // A path that fails the platform check is rejected before any read is attempted.
                // Read failures of any kind are reported under a separate error code, and both
                // messages show only the display form of the path.
                if (!PlatformHelper.IsValidPath(fileName)) {
                    throw new MailException(CertificateStoreBase.CannotOpenFileError, "Could not open file (" + csFile.GetDisplayName() + ").");
                }
                try {
                    store = CertificateHelper.ReadAllBytesFromFile(fileName);
                }
                catch (Exception) {
                    throw new MailException(CertificateStoreBase.CannotReadFileError, "Could not read file (" + csFile.GetDisplayName() + ").");
                }
            }

            // Three input shapes are accepted: data starting exactly at the "BEGIN PKCS7" marker,
            // ASCII text containing a "PKCS #7 SIGNED DATA" block anywhere, or anything else,
            // which is passed on unchanged and assumed to be DER.
            byte[] beginMarker = TextUtil.GetBytes("-----BEGIN PKCS7-----");
            byte[] endMarker = TextUtil.GetBytes("-----END PKCS7-----");
            if (ByteBuffer.RangeEquals(beginMarker, 0, store, 0, beginMarker.Length)) {
                // header found at beginning
                int start = beginMarker.Length;
                // Only CR and LF bytes after the header are skipped; spaces or tabs would stay in
                // the base64 text. Example: "-----BEGIN PKCS7-----\r\nQUJD\r\n-----END PKCS7-----"
                // has a 21-byte marker, so start moves from 21 past the CR and LF to 23.
                for (; start < store.Length && (store[start] == 13 || store[start] == 10); start++) {
                    // skip whitespace
                }
                // The last occurrence of the end marker is used, so any trailing text after it is
                // ignored.
                int end = ByteBuffer.FindLast(store, endMarker);
                if (end < 0) {
                    throw new MailException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
                }
                // Step back off the end marker's first byte, then back over CR/LF. In the example
                // the marker begins at 29, end goes to 28 and then back to 26, so the slice is the
                // four bytes 23 through 26.
                end--;
                for (; end >= 0 && (store[end] == 13 || store[end] == 10); end--) {
                    // whitespace
                }
                store = TextUtil.DecodeBase64Bytes(TextUtil.Slice(store, start, end - start + 1));
            }
            else if (TextUtil.IsAscii(store)) {
                // ASCII
                String text = TextUtil.GetString(store);
                // Ordinal search, so the marker must match case exactly. The end marker is
                // searched from the begin position, and the body is used only when the end marker
                // lies after it.
                int begin = text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", StringComparison.Ordinal);
                if (begin >= 0) {
                    int finish = text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, StringComparison.Ordinal);
                    if (finish > begin) {
                        begin = begin + "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
                        text = TextUtil.Substring(text, begin, finish);
                        // All CR, LF, tab and space characters are removed from the body, so
                        // wrapped or indented base64 decodes as one string.
                        text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
                        try {
                            // If decoding fails, the exception is discarded and store keeps the
                            // raw ASCII bytes, which ParseCertificates then tries to decode as-is.
                            store = TextUtil.DecodeBase64String(text);
                        }
                        catch (Exception) {
                        }
                    }
                }
            }

            ParseCertificates(store);
        }

        private void ParseCertificates(byte[] blob) {
            // Parse the certificates in the PKCS7 blob into Certificates
            ByteBuilder message = new ByteBuilder();
            // The blob is decoded as a ContentInfo. Anything whose content is not SignedData is
            // rejected with code 271, so an empty SignedData still loads and simply contributes no
            // certificates.
            message.Decode(blob);
            if (!(message.Content.Value is SignedData)) {
                throw new MailException(271, "Blob is not a correct PKCS7 structure.");
            }
            SignedData signedData = (SignedData)message.Content.Value;
            for (int i = 0; i < signedData.Certificates.Count(); i++) {
                // Entries are appended to the existing Certificates list, so a second import adds
                // to earlier ones. FriendlyName stays empty and IsGenerated stays false for PKCS#7
                // entries.
                CertificateEntry entry = new CertificateEntry();
                entry.Certificate = (ChainCertificate)signedData.Certificates.Get(i);
                entry.SubjectName = CertificateStoreBase.GetSubjectName(entry.Certificate);
                Certificates.Add(entry);
            }

            // Sort the certificates in ascending order.
            SortChain(Certificates);
        }

        // Sort the certificates in the chain in ascending order.
        // This puts the truncated chain in order if the root is in the chain too.
        private void SortChain(ObjectList chain) {
            // Zero or one entry is already ordered.
            if (chain.Count <= 1) {
                return;
            }
            IPWorks.KeyChecks.ObjectList sorted = new ObjectList();
            // start with the first certificate
            CertificateEntry current = (CertificateEntry)chain[0];
            // Every entry moved to sorted is removed from chain first. Each TakeRelated hit also
            // removes one entry, so both loops end after at most Count steps, even for self-issued
            // certificates.
            chain.RemoveAt(0);
            sorted.Add(current);
            // the first certificate may not be the end-entity so continue sorting to find the ending
            while (true) {
                // Example: input [B, C, A], where A issued B and B issued C. Starting from B, this
                // loop takes A and inserts it in front, giving [A, B]. No remaining entry has A's
                // issuer as its subject, so the loop stops.
                CertificateEntry next = TakeRelated(current, chain, true); // get the issuer
                if (next == null) {
                    // we've fallen out of the chain or reached the end of it
                    break;
                }
                current = next;
                // Inserting at index 0 keeps the original first entry at the end of sorted, which
                // is where the second pass starts from.
                sorted.InsertAt(current, 0); // add it to the beginning of the chain
            }
            // Second pass, walking downward from the first certificate. Certificates are appended in
            // issue order.
            current = (CertificateEntry)sorted[sorted.Count - 1];
            while (true) {
                // Continuing the example, from B this takes C, whose issuer is B's subject, giving
                // [A, B, C]. Only one branch is followed: when two entries share the same issuer,
                // only the first one found is placed here.
                CertificateEntry next = TakeRelated(current, chain, false); // get the certificate it issued
                if (next == null) {
                    break;
                }
                current = next;
                sorted.Add(current);
            }
            // finish by recopying to the given list
            for (int i = 0; i < chain.Count; i++) {
                sorted.Add(chain[i]);
            }
            // The caller's list object is refilled rather than replaced, because Certificates is
            // the field itself and other code holds that reference.
            chain.Clear();
            for (int i = 0; i < sorted.Count; i++) {
                chain.Add(sorted[i]);
            }
        }

        // Finds the certificate in the list whose subject matches the issuer of the
        // given certificate (findIssuer=true) or whose issuer matches the subject of
        // the given certificate (findIssuer=false). If found, it is removed from the
        // list and returned; otherwise null is returned.
        private CertificateEntry TakeRelated(CertificateEntry entry, ObjectList list, bool findIssuer) {
            // Both names are rendered through the same DistinguishedNameToString helper, so
            // comparisons below are exact, case-sensitive string equality of those renderings.
            string subject = CertificateStoreBase.GetSubjectName(entry.Certificate);
            string issuer = GetIssuerName(entry.Certificate);
            if (findIssuer) {
                for (int i = 0; i < list.Count; i++) {
                    CertificateEntry candidate = (CertificateEntry)list[i];
                    string s2 = CertificateStoreBase.GetSubjectName(candidate.Certificate);
                    // The first matching candidate in current list order wins, and removing it at
                    // index i is done before returning, so the loop never continues after a
                    // removal.
                    if (issuer.Equals(s2)) {
                        list.RemoveAt(i);
                        return candidate;
                    }
                }
            }
            else {
                for (int i = 0; i < list.Count; i++) {
                    CertificateEntry candidate = (CertificateEntry)list[i];
                    string s = GetIssuerName(candidate.Certificate);
                    if (subject.Equals(s)) {
                        list.RemoveAt(i);
                        return candidate;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// subject must be non-null because its Equals is called on every pass. The loop never
        /// breaks, so later assignments override earlier ones. With "*" or with full matches, the
        /// last such entry wins. A partial match is kept only while nothing is selected. An entry
        /// whose encoding equals the converted hash bytes replaces whatever was selected before it.
        /// </summary>
        public override CertificateData GetCertificate(String subject, byte[] hash) {
            CertificateEntry selected = null;
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry cert = (CertificateEntry)Certificates[i];
                String certSubject = CertificateStoreBase.GetSubjectName(cert.Certificate);
                if (subject.Equals("*")) {
                    selected = cert; // always use the first...
                }
                else if (TextUtil.EqualsIgnoreCase(certSubject, subject) || TextUtil.EqualsIgnoreCase(CertificateHelper.NormalizeDistinguishedName(certSubject), CertificateHelper.NormalizeDistinguishedName(subject))) {
                    selected = cert; // take first full matching
                }
                else if (selected == null) {
                    // A partial match is ordinal substring containment after invariant
                    // lower-casing. On the normalized side, the caller's subject is lower-cased
                    // before normalizing, and the certificate's subject after.
                    if (certSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) > -1 ||
                        CertificateHelper.NormalizeDistinguishedName(certSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(CertificateHelper.NormalizeDistinguishedName(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) > -1) {
                        selected = cert;
                    }
                }
                if (TextUtil.BytesEqual(CertificateHelper.ToCertificateBytes(hash), GetEncoded(cert.Certificate))) {
                    // Set to the certificate that matches the caller's certificate data
                    selected = cert;
                }
            }

            // Only when a certificate was selected are SelectedName and SelectedBlob updated.
            // Otherwise code 272 is thrown and both keep their previous values.
            CertificateData result = new CertificateData();
            if (selected != null) {
                SelectedName = CertificateStoreBase.GetSubjectName(selected.Certificate);
                byte[] entityDer = GetEncoded(selected.Certificate);
                result.SetEncoded(entityDer);
                result.SetEffectiveDate(GetNotBefore(selected.Certificate));
                result.SetExpirationDate(GetNotAfter(selected.Certificate));
                result.SetKeyUsage(GetKeyUsages(selected.Certificate));
                result.SetIssuer(GetIssuerName(selected.Certificate));
                result.SetIssuerEncoded(GetIssuerNameEncoded(selected.Certificate));
                result.SetSubjectName(selected.SubjectName);
                result.SetSignatureAlgorithm(GetSignatureAlgorithm(selected.Certificate));
                result.SetKeyLength(GetKeyLength(selected.Certificate));
                result.SetSerialNumber(GetSerialNumber(selected.Certificate));
                result.SetPublicKeyAlgorithm(GetPublicKeyAlgorithm(selected.Certificate));
                result.SetSubject(SelectedName);
                result.SetSubjectEncoded(CertificateStoreBase.GetSubjectNameEncoded(selected.Certificate));
                // All three thumbprints are hashes of the same DER encoding, which is also what
                // SetEncoded receives.
                result.SetThumbprintMD5(CertificateHelper.ComputeHashHex("MD5", entityDer));
                result.SetThumbprintSHA1(CertificateHelper.ComputeHashHex("SHA1", entityDer));
                result.SetThumbprintSHA256(CertificateHelper.ComputeHashHex("SHA256", entityDer));
                result.SetVersion(GetVersionString(selected.Certificate));
                result.SetFriendlyName(selected.FriendlyName);
            }
            else {
                throw new MailException(272, "Cannot find specified certificate.");
            }
            SelectedBlob = result.GetBlob();
            return result;
        }

        // Creates an empty PKCS#7 signed-data message
        public static ByteBuilder CreateSignedMessage() {
            // Builds a certificates-only SignedData shell inside a ContentInfo. The encapsulated
            // content type is the PKCS#7 data OID but marked absent along with the content itself.
            // The outer content type is the signed-data OID. AddContent then fills the certificate
            // set.
            ByteBuilder result = new ByteBuilder();
            result.Content = new ContentInfo();
            SignedData pk = new SignedData();
            result.Content.Value = pk;

            pk.EncapsulatedContent.ContentType.Oid = "1.2.840.113549.1.7.1";
            pk.EncapsulatedContent.ContentType.SetPresent(false);
            pk.EncapsulatedContent.Content.SetPresent(false);
            result.ContentType.Oid = "1.2.840.113549.1.7.2";
            return result;
        }

        // Appends a certificate to a PKCS#7 message
        // message is the PKCS#7 package
        // certificate is the certificate to append
        public static void AddContent(ByteBuilder message, byte[] certificate) {
            // A missing ContentInfo or SignedData is created on demand with the same absent
            // encapsulated content as CreateSignedMessage. If Value holds some other non-null
            // type, the explicit cast throws InvalidCastException.
            if (message.Content == null) message.Content = new ContentInfo();
            SignedData signedData = (SignedData)message.Content.Value;
            if (signedData == null) {
                signedData = new SignedData();
                message.Content.Value = signedData;
                signedData.EncapsulatedContent.ContentType.Oid = "1.2.840.113549.1.7.1";
                signedData.EncapsulatedContent.ContentType.SetPresent(false);
                signedData.EncapsulatedContent.Content.SetPresent(false);
            }

            // Append the new certificate
            ChainCertificate chainCert = new ChainCertificate();
            CertificateAsn asn = new CertificateAsn();
            // The certificate argument must be a DER encoding that CertificateAsn can decode. It
            // is appended after any certificates already in the set, so call order sets their
            // order in the message.
            asn.Decode(certificate);
            chainCert.Asn = asn;
            signedData.Certificates.Add(chainCert);
        }

        // Returns the encoded certificate that is issued by another certificate
        // in the list but issues none of them itself. Returns null if no such
        // certificate exists or if an error occurred.
        public byte[] FindRootCertificate() {
            // An empty list returns null without entering the try block. Any exception thrown
            // while reading names also yields null.
            if (Certificates.Count == 0) return null;
            try {
                // get issuers and subject strings list
                string[] issuers = new string[Certificates.Count];
                string[] subjects = new string[Certificates.Count];
                // Names are extracted once up front, so the pairwise loop below compares strings
                // only, for Count squared comparisons.
                for (int i = 0; i < Certificates.Count; i++) {
                    issuers[i] = GetIssuerName(((CertificateEntry)Certificates[i]).Certificate);
                    subjects[i] = CertificateStoreBase.GetSubjectName(((CertificateEntry)Certificates[i]).Certificate);
                }

                for (int i = 0; i < Certificates.Count; i++) {
                    bool mismatch_issuer = false, mismatch_subject = false;
                    for (int j = 0; j < Certificates.Count; j++) {
                        // An entry is never compared with itself, so a self-issued certificate
                        // does not count as its own issuer or child.
                        if (j != i) {
                            if (!mismatch_issuer) {
                                if (issuers[i].Equals(subjects[j])) {
                                    mismatch_issuer = true;
                                }
                            }
                            if (!mismatch_subject) {
                                if (subjects[i].Equals(issuers[j])) {
                                    mismatch_subject = true;
                                }
                            }
                        }
                    }
                    // Example: root A issued by itself, B issued by A, C issued by B. C's issuer
                    // matches B's subject, and no entry names C as issuer, so C's encoding is
                    // returned. A fails because no other entry has subject A. When several entries
                    // qualify, the first in list order wins.
                    if (mismatch_issuer && !mismatch_subject) {
                        return GetEncoded(((CertificateEntry)Certificates[i]).Certificate);
                    }
                }
                return null;
            }
            catch (Exception) {
                return null;
            }
        }


    } // Pkcs7Store

    /// <summary>
    /// Default certificate store that loads archives through CertificateStore and holds the current
    /// key, public key and attributes alongside the Certificates list. Subclasses override Import
    /// or the lookups, and the signing, key import and handle operations here throw
    /// NotSupportedError unless overridden.
    /// </summary>
    internal class CertificateStoreBase : PlatformInfo, CertStore {
        /// <summary>
        /// Passed to BuildKeyFromBlob whenever the current key is parsed. SetNameFilter turns "*"
        /// into an empty filter.
        /// </summary>
        protected internal String NameFilter = "";
        protected internal AsymmetricKey Key; // key of current certificate
        protected internal int SourceType; // store type
        /// <summary>
        /// Non-null only after LoadStore reaches archive creation. FindCertificate uses it to
        /// reselect the private key matching the chosen certificate.
        /// </summary>
        private CertificateStore archive;
        protected internal IPWorks.KeyChecks.ObjectList Certificates = new IPWorks.KeyChecks.ObjectList();
        protected internal String SelectedName = "";                 // subject of current certificate
        /// <summary>
        /// Copy of the bytes given to Import, before any base64 decoding. GetData returns this
        /// array itself.
        /// </summary>
        protected internal byte[] Data = CertificateStoreBase.EmptyBytes;
        protected internal String Password = "";
        /// <summary>
        /// Non-empty only when the archive's active key container has no certificate. It then takes
        /// precedence in FindCertificate over any selected certificate.
        /// </summary>
        protected internal byte[] PublicKey = CertificateStoreBase.EmptyBytes;          // public key of current certificate
        protected internal byte[] SelectedBlob = CertificateStoreBase.EmptyBytes;          // bytes of current certificate
        /// <summary>
        /// Replaced by the active key container's attribute table whenever the key is (re)built.
        /// FindCertificate reads the JWK validity entries from it, and HasPrivateKey reads the
        /// PKCS11 handle.
        /// </summary>
        protected internal System.Collections.Hashtable Attributes = new System.Collections.Hashtable();

        protected internal CertificateStoreBase() : base(new Object()) {
        }

        public void SetNameFilter(String pwd) {
            // Trimmed first, so " * " is also treated as no filter.
            NameFilter = TextUtil.TrimValue(pwd);
            if (NameFilter.Equals("*")) {
                NameFilter = "";
            }
        }

        public virtual byte[] GetData() {
            return Data;
        }

        public virtual void Import(int storeType, byte[] store, String password) {
            // Password and SourceType are stored before LoadStore runs, because LoadStore reads
            // Password and later calls check SourceType.
            Password = password;
            SourceType = storeType;
            Data = TextUtil.CopyBytes(store); // make a copy
            LoadStore(storeType, store);
        }

        public virtual void Close() {
            // default empty
        }

        private void LoadStore(int storeType, byte[] store) {

            // For these store types the bytes are base64 text and are decoded leniently first. All
            // other types are treated as raw binary.
            switch (storeType) { // These store types hold base64 encoded data.
                case 6:
                case 8:
                case 13:
                case 14:
                case 16:
                case 18:
                case 21:
                    store = CertificateHelper.DecodeBase64Lenient(TextUtil.GetString(store));
                    break;
                default:
                    break;
            }

            // Empty or null data returns silently, leaving Certificates and Key unchanged rather
            // than raising an error.
            if (store == null || (store.Length == 0)) {
                return;
            }

            String storeError = "";
            try {
                archive = new CertificateStore();
                // The flag passed depends only on storeType. A null active key container counts as
                // failure, and the archive's stored password text is kept in storeError so the
                // catch below can pick a more specific message.
                archive.LoadArchive(store, CertificateHelper.IsArchiveFormat(storeType), Password);
                if (archive.ActiveKeyContainer() == null) {
                    storeError = archive.GetStoredPassword();
                    throw new MailException("Invalid certificate data");
                }
                // populate the certificate list
                ObjectList list = archive.GetCertificates();
                // Every certificate found in the archive is added in archive order, whether or not
                // it belongs to the active key.
                for (int i = 0; i < list.Count; i++) {
                    CertificateHandle cert = (CertificateHandle)list[i];
                    CertificateEntry c = new CertificateEntry();
                    c.Certificate = cert.Certificate;
                    c.SubjectName = CertificateStoreBase.GetSubjectName(cert.Certificate);
                    Certificates.Add(c);
                }
                // select default certificate - the first one
                if (archive.ActiveKeyContainer() != null) {
                    // The first active key container supplies the default key and attributes.
                    // FindCertificate may later switch them by subject.
                    Key = CertificateHelper.BuildKeyFromBlob(archive.ActiveKeyContainer(), NameFilter); // parses the private key
                    Attributes = archive.ActiveKeyContainer().Attributes;
                    if (!archive.ActiveKeyContainer().HasCertificate() && archive.HasKeyContainer()) {
                        PublicKey = archive.ActiveKeyContainer().GetSubjectPublicKey();
                        // When the container carries no subject public key, the SPKI PEM export is
                        // used instead. Only the header and footer lines ending in CRLF are
                        // removed, so PublicKey then holds the base64 text bytes, not DER.
                        if (PublicKey.Length == 0) {
                            String s2 = CertificateHelper.ExportPublicPkcs8(archive.ActiveKeyContainer()); // use spki
                            s2 = s2.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
                            PublicKey = TextUtil.GetBytes(s2);
                        }
                    }
                }
            }
            catch (MailException ex) {
                // Only MailException is caught, including the one thrown just above. Mapping
                // order: the password text gives code 280, the Argon2 text gives StoreAccessError,
                // an existing StoreAccessError is rethrown, and everything else is wrapped under
                // code 271 with the store-open prefix.
                if (storeError.Contains(CertificateHelper.PasswordIncorrectMessage)) {
                    throw new MailException(280, CertificateHelper.PasswordIncorrectMessage);
                }
                else if (storeError.Contains(CertificateHelper.Argon2UnavailableMessage)) {
                    throw new MailException(CertificateStoreBase.StoreAccessError, CertificateHelper.Argon2UnavailableMessage);
                }
                else if (ex.ErrorCode() == CertificateStoreBase.StoreAccessError) {
                    throw ex;
                }
                else {
                    String s2 = "The certificate store could not be opened: " + MailException.GetMessage(ex);
                    throw new MailException(271, s2);
                }
            }
            // A private key without any certificate still gets one entry: a generated self-signed
            // certificate marked IsGenerated, so subject lookups and chain building have something
            // to return.
            if ((Certificates.Count == 0) && Key != null && (Key.GetPrivateKey() != null)) {
                CertificateEntry entry = new CertificateEntry();
                // add a generated certificate for the key
                entry.Certificate = CertificateStoreBase.CreateCertificateForKey(Key);
                TextUtil.KeepAlive(GetEncoded(entry.Certificate));
                entry.SubjectName = CertificateStoreBase.GetSubjectName(entry.Certificate);
                entry.IsGenerated = true;
                Certificates.Add(entry);
            }
        }

        // Returns a self-signed certificate whose public key data matches the key's public key
        private static ChainCertificate CreateCertificateForKey(AsymmetricKey key) {
            ChainCertificate result = new ChainCertificate();
            CryptoKey keyData = new CryptoKey();
            // Copies the key material into a fresh CryptoKey so the certificate can be self-signed
            // with it.
            CertificateHelper.CopyKeyDataToTarget(keyData, key);
            try {
                // The subject is "CN=pem_key_" plus a new identifier, so each call produces a
                // different name. The hash is SHA1 only when CertificateSigner.PreferSha1 says so,
                // and SHA256 otherwise. Signing failures surface as MailException.
                result.Asn = CertificateHelper.CreateSelfSignedCertificate(keyData, "CN=pem_key_" + TextUtil.NewIdentifier(), 1, 0, 365, null /* no extensions */, null, CertificateSigner.PreferSha1() ? "SHA1" : "SHA256");
            }
            catch (System.Security.Cryptography.CryptographicException ex) {
                throw new MailException(ex);
            }
            return result;
        }

        public System.Collections.Hashtable GetAttributes() {
            return Attributes;
        }

        public ObjectList GetCertificates() {
            return Certificates;
        }

        public virtual CertificateData GetByThumbprint(String thumbprint) {
            // An empty or null thumbprint skips the thumbprint branch. With the empty subject
            // passed here, the substring test in the subject branch then matches every entry, so
            // the first entry is chosen.
            return FindCertificate("", "", "", null, thumbprint);
        }

        /// <summary>
        /// Both values must be non-empty for the issuer/serial branch. Otherwise the lookup falls
        /// to the subject branch with an empty subject and selects the first entry.
        /// </summary>
        public virtual CertificateData GetByIssuerSerial(String issuer, String serial) {
            // Issuer distinguished name and hexadecimal serial number
            return FindCertificate(issuer, serial, "", null, null);
        }

        public virtual CertificateData GetCertificate(String subject, byte[] hash) {
            return FindCertificate("", "", subject, hash, null);
        }

        // Select a specific certificate from the Certificates list
        protected internal virtual CertificateData FindCertificate(String issuer, string serial, String subject, byte[] hash, String thumbprint) {
            // by thumbprint, by issuer and serial number, or by subject

            CertificateEntry selected = null;
            if (thumbprint != null) {
                // Lower-cased once before the loop. The computed thumbprints are compared to it
                // with exact string equality.
                thumbprint = thumbprint.ToLower(CultureInfo.InvariantCulture);
            }
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry cert = (CertificateEntry)Certificates[i];
                if ((thumbprint != null) && (thumbprint.Length > 0)) {
                    // Select on thumbprint
                    String computed;
                    // The hex length picks the hash: 32 characters for MD5, 40 for SHA-1 and 64
                    // for SHA-256. Any other non-empty length throws code 272 on the first entry.
                    // With no entries it never reaches this check.
                    if (thumbprint.Length == 32) {
                        computed = cert.GetMd5Thumbprint();
                    }
                    else if (thumbprint.Length == 40) {
                        computed = cert.GetSha1Thumbprint();
                    }
                    else if (thumbprint.Length == 64) {
                        computed = cert.GetSha256Thumbprint();
                    }
                    else {
                        throw new MailException(272, "Unsupported thumbprint hash algorithm.");
                    }
                    if (!computed.Equals(thumbprint)) {
                        continue;
                    }
                    selected = cert;
                    break;
                }
                else if ((issuer.Length > 0) && (serial.Length > 0)) {
                    // Select on serialNumber and issuer
                    String certIssuer = GetIssuerName(cert.Certificate);
                    String serialNumber = GetSerialNumber(cert.Certificate);
                    // The issuer must equal the DistinguishedNameToString rendering exactly, while
                    // the hex serial compares case-insensitively. There is no break, so the last
                    // matching entry wins.
                    if (certIssuer.Equals(issuer) && serialNumber.ToUpper(CultureInfo.InvariantCulture).Equals(serial.ToUpper(CultureInfo.InvariantCulture))) {
                        selected = cert;
                    }
                }
                else {
                    // Select on subject 
                    String certSubject = CertificateStoreBase.GetSubjectName(cert.Certificate);

                    // A generated entry is returned for any subject. "*" and full matches stop the
                    // loop, so here the first such entry wins, unlike the Pkcs7Store override.
                    if (subject.Equals("*") || cert.IsGenerated) {
                        selected = cert;
                        break;
                    }
                    if (TextUtil.EqualsIgnoreCase(certSubject, subject) ||
                        TextUtil.EqualsIgnoreCase(CertificateHelper.NormalizeDistinguishedName(certSubject), CertificateHelper.NormalizeDistinguishedName(subject))) {
                        // full match
                        selected = cert;
                        break;
                    }
                    if (selected == null) {
                        if (certSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) > -1 ||
                        CertificateHelper.NormalizeDistinguishedName(certSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(CertificateHelper.NormalizeDistinguishedName(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) > -1) {
                            // partial match
                            selected = cert;
                        }
                    }
                    // A hash match overrides any earlier partial match and the loop continues, so
                    // a later hash match can override again.
                    if (TextUtil.BytesEqual(CertificateHelper.ToCertificateBytes(hash), GetEncoded(cert.Certificate))) {
                        selected = cert;
                    }
                }
            }

            CertificateData result = new CertificateData();
            // A stored PublicKey wins over any selected certificate, even a thumbprint match. The
            // result then describes the bare key, and the selection above is ignored.
            if (PublicKey != null && PublicKey.Length > 0) {
                result.SetEncoded(PublicKey);
                // Algorithm codes 1 to 4 map to these names. Any other code leaves the signature
                // algorithm unset.
                if (Key.GetAlgorithm() == 1)
                    result.SetSignatureAlgorithm("RSA_RSA");
                else if (Key.GetAlgorithm() == 2)
                    result.SetSignatureAlgorithm("X957_DSA");
                else if (Key.GetAlgorithm() == 3)
                    result.SetSignatureAlgorithm("IdEcPublicKey");
                else if (Key.GetAlgorithm() == 4)
                    result.SetSignatureAlgorithm("EdDSA");
                // Thumbprints here are hashes of the decoded public key bytes, not of a
                // certificate encoding.
                byte[] keyDer = CertificateHelper.DecodePublicKey(PublicKey);
                result.SetThumbprintMD5(CertificateHelper.ComputeHashHex("MD5", keyDer));
                result.SetThumbprintSHA1(CertificateHelper.ComputeHashHex("SHA1", keyDer));
                result.SetThumbprintSHA256(CertificateHelper.ComputeHashHex("SHA256", keyDer));
                if (Key != null) {
                    result.SetKeyLength(Key.GetBitLength());
                }
                // Validity dates exist only as the JWK-NotBefore and JWK-NotAfter attribute
                // strings, and are copied only when present.
                if (PlatformHelper.DictionaryContains(Attributes, "JWK-NotBefore")) {
                    result.SetEffectiveDate((string)PlatformHelper.DictionaryGet(Attributes, "JWK-NotBefore"));
                }
                if (PlatformHelper.DictionaryContains(Attributes, "JWK-NotAfter")) {
                    result.SetExpirationDate((string)PlatformHelper.DictionaryGet(Attributes, "JWK-NotAfter"));
                }
            }
            else if (selected != null) {
                SelectedName = CertificateStoreBase.GetSubjectName(selected.Certificate);
                if (archive != null) {
                    // Selecting a certificate also switches the archive's active key container to
                    // the one with that subject. Key and Attributes are then rebuilt, so later
                    // private-key calls refer to this certificate.
                    archive.SelectBySubject(SelectedName);
                    Key = CertificateHelper.BuildKeyFromBlob(archive.ActiveKeyContainer(), NameFilter); // parses the private key
                    Attributes = archive.ActiveKeyContainer().Attributes;
                }
                byte[] entityDer = GetEncoded(selected.Certificate);
                result.SetEncoded(entityDer);
                result.SetEffectiveDate(GetNotBefore(selected.Certificate));
                result.SetExpirationDate(GetNotAfter(selected.Certificate));
                result.SetKeyUsage(GetKeyUsages(selected.Certificate));
                result.SetIssuer(GetIssuerName(selected.Certificate));
                result.SetIssuerEncoded(GetIssuerNameEncoded(selected.Certificate));
                result.SetSubjectName(selected.SubjectName);
                result.SetSignatureAlgorithm(GetSignatureAlgorithm(selected.Certificate));
                result.SetKeyLength(GetKeyLength(selected.Certificate));
                result.SetSerialNumber(GetSerialNumber(selected.Certificate));
                result.SetPublicKeyAlgorithm(GetPublicKeyAlgorithm(selected.Certificate));
                result.SetSubject(SelectedName);
                result.SetSubjectEncoded(GetSubjectNameEncoded(selected.Certificate));
                result.SetThumbprintMD5(CertificateHelper.ComputeHashHex("MD5", entityDer));
                result.SetThumbprintSHA1(CertificateHelper.ComputeHashHex("SHA1", entityDer));
                result.SetThumbprintSHA256(CertificateHelper.ComputeHashHex("SHA256", entityDer));
                result.SetVersion(GetVersionString(selected.Certificate));
                result.SetFriendlyName(selected.FriendlyName);
                // Only this path reports IsGenerated; the Pkcs7Store override never sets it.
                result.SetGenerated(selected.IsGenerated);
            }
            else {
                throw new MailException(272, "Cannot find specified certificate.");
            }
            SelectedBlob = result.GetBlob();
            return result;
        }

        public virtual void RemoveCertificate(String subject) {
            // Always throws, whatever the subject.
            throw new MailException(CertificateStoreBase.NotSupportedError, "Not implemented.");
        }

        protected internal byte[] GetEncoded(ChainCertificate c) {
            // Returns a copy of the DER bytes, so callers may modify the result without affecting
            // the certificate.
            return TextUtil.CopyBytes(c.ToDer()); // copy it
        }

        protected internal String GetNotBefore(ChainCertificate c) {
            // The ASN time type and value are parsed, converted to local time and formatted as
            // day, abbreviated month, four-digit year and 24-hour time.
            return CertificateHelper.ParseAsnTime(c.Asn.TbsCertificate.Validity.NotBefore.TimeType, c.Asn.TbsCertificate.Validity.NotBefore.TimeValue).ToLocal().Format("dd-MMM-yyyy HH:mm:ss");
        }

        protected internal String GetNotAfter(ChainCertificate c) {
            return CertificateHelper.ParseAsnTime(c.Asn.TbsCertificate.Validity.NotAfter.TimeType, c.Asn.TbsCertificate.Validity.NotAfter.TimeValue).ToLocal().Format("dd-MMM-yyyy HH:mm:ss");
        }

        protected internal ObjectList GetKeyUsages(ChainCertificate c) {
            // Without an extensions block, an empty list is returned rather than null.
            if (c.Asn.TbsCertificate.Extensions.IsPresent) {
                SignatureAlgorithmAsn keyUsage = new SignatureAlgorithmAsn();
                keyUsage.Decode(c.Asn.TbsCertificate.Extensions.Value);
                return CertificateHelper.ToExtensionInfoList(keyUsage);
            }
            else {
                return new ObjectList();
            }
        }

        protected internal String GetIssuerName(ChainCertificate c) {
            return CertificateHelper.DistinguishedNameToString(c.Asn.TbsCertificate.Issuer.Name);
        }

        protected internal String GetIssuerNameEncoded(ChainCertificate c) {
            return CertificateHelper.EncodeDistinguishedName(c.Asn.TbsCertificate.Issuer.Name, true);
        }

        protected internal static string GetIssuerSerialRaw(ChainCertificate c) {
            return CertificateHelper.ToPemPublicKey(c.Asn.TbsCertificate.SubjectPublicKeyInfo);
        }

        protected internal String GetSignatureAlgorithm(ChainCertificate c) {
            return CertificateHelper.GetKeyAlgorithmName(c.Asn.TbsCertificate.SubjectPublicKeyInfo);
        }

        protected internal int GetKeyLength(ChainCertificate c) {
            return CertificateHelper.GetPublicKeyBitLength(c.Asn.TbsCertificate.SubjectPublicKeyInfo);
        }

        protected internal String GetSerialNumber(ChainCertificate c) {
            byte[] raw = c.Asn.TbsCertificate.SerialNumber.Value;
            // Pads the hex text with leading zeros until it has two digits per raw serial byte. If
            // the hex text comes back as "A" for a two-byte serial, the loop prepends zeros until
            // it is "000A".
            String crs = new AsnInteger(1, raw).ToRadixString(16).ToUpper(CultureInfo.InvariantCulture);
            for (int k = crs.Length; k < (raw.Length * 2); k++) {
                crs = "0" + crs;
            }
            return crs;
        }

        protected internal string GetPublicKeyAlgorithm(ChainCertificate c) {
            return CertificateHelper.OidToAlgorithmName(c.Asn.SignatureAlgorithm.Algorithm.Oid);
        }

        protected internal static string GetSubjectName(ChainCertificate c) {
            return CertificateHelper.DistinguishedNameToString(c.Asn.TbsCertificate.Subject.Name);
        }

        protected internal static String GetSubjectNameEncoded(ChainCertificate c) {
            return CertificateHelper.EncodeDistinguishedName(c.Asn.TbsCertificate.Subject.Name, true);
        }

        protected internal String GetVersionString(ChainCertificate c) {
            // Maps the X.509 version field (0, 1 or 2) to "V1", "V2" or "V3". Any other value
            // yields an empty string.
            switch (((VersionHolder)c.Asn.TbsCertificate.Version.Value).Number) {
                case 0:
                    return "V1";
                case 1:
                    return "V2";
                case 2:
                    return "V3";
                default:
                    return "";
            }
        }

        public virtual IPrivateKey GetPrivateKey(String name) {
            // The name is ignored; only the current Key is consulted, so the result follows
            // whichever key was last built.
            if (Key != null) {
                return Key.GetPrivateKey();
            }
            return null;
        }

        public virtual AsymmetricKeyBase GetPublicKeyByName(String name, byte[] hash) {
            // When a key is loaded, its public key is returned regardless of name and hash.
            // Certificates are searched only when no key exists.
            if (Key != null) {
                return Key.GetPublicKey();
            }
            CertificateEntry selected = null;
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry cert = (CertificateEntry)Certificates[i];
                // Same precedence as the Pkcs7Store GetCertificate loop, but matching here is
                // case-sensitive, with no normalization. name must be non-null.
                if (name.Equals("*")) {
                    selected = cert; // always use the first...
                }
                else if (CertificateStoreBase.GetSubjectName(cert.Certificate).Equals(name)) {
                    selected = cert; // take first full matching
                }
                else if (selected == null) {
                    if (CertificateStoreBase.GetSubjectName(cert.Certificate).IndexOf(name, StringComparison.Ordinal) > -1) {
                        selected = cert;
                    }
                }
                if (TextUtil.BytesEqual(CertificateHelper.ToCertificateBytes(hash), GetEncoded(cert.Certificate))) {
                    // Set to the certificate that matches the caller's certificate data
                    selected = cert;
                }
            }
            return selected != null ? GetPublicKeyOf(selected.Certificate) : null;
        }

        // Returns a key containing the public key bytes of the given certificate
        protected internal AsymmetricKeyBase GetPublicKeyOf(ChainCertificate cert) {
            if (cert == null) return null;
            return CertificateHelper.ConvertPublicKey(cert.Asn.TbsCertificate.SubjectPublicKeyInfo);
        }

        public virtual String GetPublicKeyPem(String name, byte[] hash) {
            CertificateEntry selected = null;
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry cert = (CertificateEntry)Certificates[i];
                if (name.Equals("*")) {
                    selected = cert; // always use the first...
                }
                else if (CertificateStoreBase.GetSubjectName(cert.Certificate).Equals(name)) {
                    selected = cert; // take first full matching
                }
                else if (selected == null) {
                    if (CertificateStoreBase.GetSubjectName(cert.Certificate).IndexOf(name, StringComparison.Ordinal) > -1) {
                        selected = cert;
                    }
                }
                if (TextUtil.BytesEqual(CertificateHelper.ToCertificateBytes(hash), GetEncoded(cert.Certificate))) {
                    // Set to the certificate that matches the caller's certificate data
                    selected = cert;
                }
            }

            byte[] by = CertificateStoreBase.EmptyBytes;
            AsymmetricKeyBase publicKey = null;
            // Unlike GetPublicKeyByName, the selected certificate's key is preferred here, and Key
            // is only the fallback. With neither, an empty byte array is PEM-encoded.
            if (selected != null && selected.Certificate != null) {
                publicKey = GetPublicKeyOf(selected.Certificate);
            }
            else if (Key != null) {
                publicKey = Key.GetPublicKey();
            }
            if (publicKey != null) {
                by = publicKey.GetEncoded();
            }

            return TextUtil.ToText(TextUtil.PemEncode(by, "PUBLIC KEY"));
        }

        public virtual String GetPrivateKeyPem(String name) {
            // For source types 20 and 23 the private key is never exported and an error is raised
            // instead.
            if (SourceType == 20 || SourceType == 23) {
                throw new MailException(288, "PKCS#11 private key cannot be exported");
            }
            try {
                if (Key == null) return null;
                IPrivateKey privateKey = Key.GetPrivateKey();

                // A key without a private part yields a PEM block around empty bytes. Any
                // exception during encoding is swallowed, and null is returned.
                byte[] by = CertificateStoreBase.EmptyBytes;
                if (privateKey != null) {
                    by = privateKey.GetEncoded();
                }

                return TextUtil.ToText(TextUtil.PemEncode(by, "PRIVATE KEY"));
            }
            catch (Exception) {
            }
            return null;
        }

        public virtual bool HasPrivateKey(String name) {
            try {
                if (SourceType == 20 || SourceType == 23) {
                    // For these source types, ownership of a private key is judged by a non-zero
                    // handle in Attributes. A missing entry or a failing unboxing cast throws, and
                    // that exception ends up as false.
                    return (UInt64)PlatformHelper.DictionaryGet(Attributes, "PKCS11_PRIVATE_KEY_HANDLE") != (UInt64)0;
                }
                if (Key == null) return false;
                return Key.GetPrivateKey() != null;
            }
            catch (Exception) {
            }
            return false;
        }

        public virtual String GetContainerName(String name) {
            return "";
        }

        public virtual int GetKeyAlgorithm2() {
            // Returns -1 when certificates exist without a key, 0 for an empty store, and
            // otherwise the key's algorithm code.
            if (Key == null) {
                if (Certificates.Count > 0) {
                    return -1;
                }
                return 0;
            }
            return Key.GetAlgorithm();
        }

        public virtual Certificate[] GetChain(String subject) {
            // returns an array of certificates containing the selected certificate followed
            // by its ancestors.
            ObjectList certs = new ObjectList();
            ChainCertificate pkc = null;
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry cert = (CertificateEntry)Certificates[i];
                // Compares against the cached SubjectName with exact equality. The loop does not
                // break, so the last matching entry is used.
                if (cert.SubjectName.Equals(subject)) {
                    pkc = cert.Certificate;
                }
            }
            // An unknown subject falls back to the first entry. An empty store returns an empty
            // array.
            if (pkc == null && Certificates.Count > 0) {
                // nothing was selected, use the first cert by default
                pkc = ((CertificateEntry)Certificates[0]).Certificate;
            }
            if (pkc != null) {
                certs.Add(new Certificate(TextUtil.PemEncode(GetEncoded(pkc), "CERTIFICATE"))); // include selected cert first
                AddIssuers(pkc, certs); // find and include rest of chain
            }

            return CertificateHelper.ToCertificateArray(certs);
        }

        // Recursive certificate chain finder. Takes a certificate and a list of
        // already-discovered ancestors as parameters, and finds the issuer of the
        // certificate. If successful, adds the issuer to the list and continues
        // on with the issuer.
        private void AddIssuers(ChainCertificate cert, ObjectList chain) {
            String subj = GetSubjectName(cert);
            String iss = GetIssuerName(cert);
            // A certificate whose issuer and subject strings are equal ends the chain, so
            // self-issued roots are not searched for a parent.
            if (subj.Equals(iss)) {
                // self-signed
                return;
            }
            for (int i = 0; i < Certificates.Count; i++) {
                CertificateEntry entry = (CertificateEntry)Certificates[i];
                string sub = GetSubjectName(entry.Certificate);
                if (iss.Equals(sub)) {
                    Certificate pdata = new Certificate(TextUtil.PemEncode(GetEncoded(entry.Certificate), "CERTIFICATE"));
                    try {
                        // A name match alone is not enough: the candidate must also verify the
                        // certificate's signature. A CryptographicException during verification
                        // just skips that candidate. The first verified issuer is added, and the
                        // search recurses from it.
                        if (CertificateHelper.IsSignedBy(cert.Asn, pdata)) {
                            chain.Add(pdata);
                            AddIssuers(entry.Certificate, chain);
                            break;
                        }
                    }
                    catch (System.Security.Cryptography.CryptographicException) { }
                }
            }
        }

        public virtual void ExportCertificates(CertificateComponent component) {
            for (int i = 0; i < Certificates.Count; i++) {
                ChainCertificate cert = ((CertificateEntry)Certificates[i]).Certificate;
                // Each entry is reported in list order with its PEM encoding, subject, issuer and
                // serial number. The last argument is always false.
                component.ReportCertListItem(TextUtil.PemEncode(GetEncoded(cert), "CERTIFICATE"), GetSubjectName(cert), GetIssuerName(cert), GetSerialNumber(cert), false);
            }
        }

        public virtual void SignHash(String name, int algorithm, int format, int flags, Certificate certificate, CertificateData data, ObjectList chain, String input, int inputLength, String options, string extra, string context, string output) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }

        public virtual byte[] GetRawKey(String name) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }

        public virtual void ImportKey(byte[] key, String name, String password, int format) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }

        public virtual void SignMessage(String name, int algorithm, int format, int flags, Certificate certificate, CertificateData data, ObjectList chain, String input, int inputLength, String options, string extra, string context) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }

        public virtual String EncryptData(byte[] input, int offset, int length, int algorithm, String name) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }

        public virtual IntPtr GetHandle() {
            // No native handle exists for this store, so IntPtr.Zero is always returned.
            return System.IntPtr.Zero;
        }

        public virtual void SetHandle(IntPtr handle) {
            throw new MailException(CertificateStoreBase.NotSupportedError, "Functionality not available");
        }
    } // class CertificateStoreBase


    /// <summary>
    /// One loaded certificate plus its cached subject string, generated flag, friendly name and
    /// lazily computed thumbprints. Certificates holds only instances of this type, and the casts
    /// throughout the file depend on that.
    /// </summary>
    internal class CertificateEntry {

        internal ChainCertificate Certificate;
        /// <summary>
        /// Set by the loaders from the certificate's subject. GetChain matches on this cached value
        /// rather than re-reading the certificate.
        /// </summary>
        internal string SubjectName = "";
        /// <summary>
        /// True only for the self-signed certificate made for a key that arrived without one.
        /// FindCertificate returns such an entry for any subject.
        /// </summary>
        internal bool IsGenerated = false;
        internal string FriendlyName = "";

        // Cached thumbprints of this certificate.
        internal string Md5Hash = "";
        public string GetMd5Thumbprint() {
            // An empty string means not yet computed. The hash is taken from the DER once and then
            // reused, so replacing Certificate afterwards leaves the cached value unchanged. A
            // null Certificate returns an empty string.
            if (Md5Hash.Length == 0 && Certificate != null) {
                Md5Hash = CertificateHelper.ComputeHashHex("MD5", Certificate.ToDer());
            }
            return Md5Hash;
        }
        internal string Sha1Hash = "";
        public string GetSha1Thumbprint() {
            // Same caching as the MD5 thumbprint. FindCertificate uses this when the requested
            // thumbprint is 40 hex characters long.
            if (Sha1Hash.Length == 0 && Certificate != null) {
                Sha1Hash = CertificateHelper.ComputeHashHex("SHA1", Certificate.ToDer());
            }
            return Sha1Hash;
        }
        internal string Sha256Hash = "";
        public string GetSha256Thumbprint() {
            // Same caching again, used for 64-character thumbprints.
            if (Sha256Hash.Length == 0 && Certificate != null) {
                Sha256Hash = CertificateHelper.ComputeHashHex("SHA256", Certificate.ToDer());
            }
            return Sha256Hash;
        }
    }

} // namespace
