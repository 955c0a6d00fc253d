/*
 * Reads a PKCS #7 certificate bundle into the certificate list inherited from CertificateStoreBase
 * and answers lookups on it. Load resolves its input (a file name, armored base64 text or raw
 * bytes) into DER bytes and hands them to Parse. Parse requires signed-data content, adds one
 * CertificateRecord per embedded certificate and reorders the list along issuer and subject links
 * through OrderChain and FindRelated. FindCertificate picks one record and fills a
 * CertificateDetails with its fields and hashes, also storing the subject and the serialized
 * details in inherited state. The static helpers build signed-data messages for writing, and
 * GetLeafCertificate picks the bottom certificate of the stored chain.
 */
using System;

namespace Records
{
    internal sealed class Pkcs7CertificateStore : CertificateStoreBase, ICertificateStore, System.IDisposable
    {
        protected internal Pkcs7CertificateStore()
        {
        }

        /// <summary>
        /// Parses a PKCS #7 (.p7b) source, which may come as a file, a byte array, or a base64-encoded text block.
        /// </summary>
        public override void Load(int sourceType, byte[] data, string password)
        {
            // Source type 11 treats data as the bytes of a file name and replaces it with the
            // file's contents; a missing file throws 303 and a read error 305.
            if (sourceType == 11)
            {
                string fileName = ByteArrayHelper.BytesToString(data);
                FileReference file = new FileReference(fileName);
                if (!ThreadWaiter.FileExists(fileName))
                {
                    throw new EngineException(303, "Could not open file (" + file.GetName() + ").");
                }

                // try to read all bytes from file
                try
                {
                    data = CertificateHelper.ReadAllBytes(fileName);
                }
                catch (System.Exception)
                {
                    throw new EngineException(305, "Could not read file (" + file.GetName() + ").");
                }
            }

            // Perform the starts/ends with '-----BEGIN PKCS7-----' check and fallback to binary if not found.
            byte[] header = ByteArrayHelper.StringToBytes("-----BEGIN PKCS7-----");
            byte[] footer = ByteArrayHelper.StringToBytes("-----END PKCS7-----");
            // The header must start at byte 0; otherwise the text and binary branches below are
            // tried.
            if (ByteHelper.RegionMatches(header, 0, data, 0, header.Length))
            {
                int start = header.Length;
                // Skip the line breaks after the start line
                while (start < data.Length && (data[start] == 13 || data[start] == 10))
                    start++;

                // Example: header (21 bytes), CR LF, four base64 characters, CR LF, footer. start
                // skips to 23, the footer is found at 29, end steps back over LF and CR to 26, and
                // 26 - 23 + 1 = 4 bytes are decoded. The last occurrence of the footer is used.
                int end = ByteHelper.LastIndexOf(data, footer);
                if (end < 0)
                    throw new EngineException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");

                end--;
                // Skip the line breaks before the end line
                while (end >= 0 && (data[end] == 13 || data[end] == 10))
                    end--;

                // Decode the base64 text between the lines:
                data = ByteArrayHelper.Base64Decode(ByteArrayHelper.SubArray(data, start, end - start + 1));
            }
            // Check the source is a string, containing base64
            else if (ByteArrayHelper.IsBase64Text(data))
            {
                string text = ByteArrayHelper.BytesToString(data);

                // Only the form with the PKCS #7 SIGNED DATA markers is unwrapped here.
                int begin = text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", System.StringComparison.Ordinal);
                if (begin >= 0)
                {
                    // The end marker is searched from the begin position and must lie after it.
                    int end = text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, System.StringComparison.Ordinal);
                    if (end > begin)
                    {
                        begin += "-----BEGIN PKCS #7 SIGNED DATA-----".Length;
                        text = ByteArrayHelper.Substring(text, begin, end);

                        // All CR, LF, tab and space characters are removed before decoding.
                        text = text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
                        try
                        {
                            byte[] decoded = ByteArrayHelper.Base64DecodeString(text);
                            // A failed decode leaves data as it was, and text without the markers
                            // is also passed on unchanged, so Parse receives it as binary.
                            g_assign(ref data, decoded);
                        }
                        catch (System.Exception)
                        {
                            // This is still OK. We will just try to decode as if the base64 encoding is not there.
                        }
                    }
                }
            } // End of detecting base64-encoded (or text) data

            // Every branch ends here with the bytes to decode as ASN.1.
            Parse(data);
        }

        /// <summary>
        /// Writes value into the caller's variable through the ref parameter.
        /// </summary>
        private static void g_assign(ref byte[] target, byte[] value)
        {
            target = value;
        }

        /// <summary>
        /// parses an asn1 array of certificates into the certificate list.
        /// </summary>
        private void Parse(byte[] data)
        {
            Pkcs7Message message = new Pkcs7Message();

            message.Decode(data);

            // Only signed-data content is accepted; anything else throws code 271.
            if (!(message.ContentInfo.Content is SignedData))
            {
                throw new EngineException(271, "Blob is not a correct PKCS7 structure.");
            }

            SignedData signedData = (SignedData)message.ContentInfo.Content;
            // Records are appended to the inherited Certificates list, so entries from an earlier
            // Load on the same store are kept and reordered together with the new ones.
            for (int index = 0; index < signedData.Certificates.GetCount(); index++)
            {
                CertificateRecord record = new CertificateRecord();
                record.Choice = (CertificateChoice)signedData.Certificates.GetItem(index);
                record.Subject = CertificateStoreBase.GetSubjectName(record.Choice);

                Certificates.Add(record);
            }

            this.OrderChain(Certificates);
        }

        /// <summary>
        /// If the store contains more than one certificate, the certificates are reordered along their issuer relations.
        /// </summary>
        private void OrderChain(ConnectionList certificates)
        {
            // Lists of zero or one record are left as they are.
            if (!(certificates.Count > 1))
                return;

            ConnectionList ordered = new ConnectionList();
            // Starting from the first record, the loop keeps finding the record whose subject
            // equals the current issuer id and puts it in front, so ordered runs from the topmost
            // issuer found down to the first record. Each match is removed from certificates, so
            // the loop ends once no issuer remains, and a self-signed root cannot match itself
            // because it was already removed.
            CertificateRecord current = (CertificateRecord)certificates[0];
            certificates.RemoveAt(0);
            ordered.Add(current);

            while (true)
            {
                CertificateRecord issuer = this.FindRelated(current, certificates, true);
                if (issuer != null)
                {
                    current = issuer;
                    ordered.InsertAt(current, 0);
                }
                else
                {
                    break;
                }
            }

            // The second walk starts at the topmost issuer and appends any remaining record issued
            // by it, then by that record, and so on.
            current = (CertificateRecord)ordered[0];

            while (true)
            {
                CertificateRecord issued = this.FindRelated(current, certificates, false);
                if (issued != null)
                {
                    current = issued;
                    ordered.Add(current);
                }
                else
                {
                    break;
                }
            }

            // Records linked by neither walk are appended in their original order, and the result
            // replaces the contents of the caller's list in place. Example: [leaf, root,
            // intermediate] becomes [root, intermediate, leaf].
            for (int index = 0; index < certificates.Count; index++) ordered.Add(certificates[index]);
            certificates.Clear();
            for (int index = 0; index < ordered.Count; index++) certificates.Add(ordered[index]);
        }

        /// <summary>
        /// Finds and removes the certificate in the list that issued the given cert (findIssuer)
        /// or that was issued by it.
        /// </summary>
        private CertificateRecord FindRelated(CertificateRecord certificate, ConnectionList certificates, bool findIssuer)
        {
            // Matching is exact, case-sensitive string equality between one certificate's issuer
            // id and another's subject name.
            string subject = CertificateStoreBase.GetSubjectName(certificate.Choice);

            // determine the issuer id
            string issuerId = GetIssuerId(certificate.Choice);

            if (findIssuer)
            {
                for (int index = 0; index < certificates.Count; index++)
                {
                    CertificateRecord candidate = (CertificateRecord)certificates[index];
                    string candidateSubject = CertificateStoreBase.GetSubjectName(candidate.Choice);
                    if (issuerId.Equals(candidateSubject))
                    {
                        // The match is removed from the list; OrderChain depends on this to
                        // terminate.
                        certificates.RemoveAt(index);
                        return candidate;
                    }
                }
            }
            else // search for a certificate issued by this one
            {
                for (int index = 0; index < certificates.Count; index++)
                {
                    CertificateRecord candidate = (CertificateRecord)certificates[index];
                    string candidateIssuerId = GetIssuerId(candidate.Choice);
                    if (subject.Equals(candidateIssuerId))
                    {
                        certificates.RemoveAt(index);
                        return candidate;
                    }
                }
            }

            // No further certificate exists
            return null;
        }

        /// <summary>
        /// Searches the certificates by subject or encoded value
        /// </summary>
        public override CertificateDetails FindCertificate(string subject, byte[] encoded)
        {
            CertificateRecord match = null;
            // Every record is visited and later matches can replace earlier ones, so the last
            // qualifying record wins. "*" matches every record, an exact case-insensitive subject
            // or common-name match always replaces, a lowercase substring match is taken only
            // while nothing has matched yet, and an identical encoding replaces any earlier
            // choice. subject must not be null.
            for (int index = 0; index < Certificates.Count; index++)
            {
                CertificateRecord record = (CertificateRecord)Certificates[index];
                string recordSubject = CertificateStoreBase.GetSubjectName(record.Choice);

                // Various string comparison options
                if (subject.Equals("*"))
                {
                    match = record;
                }
                else if (ByteArrayHelper.EqualsIgnoreCase(recordSubject, subject) || ByteArrayHelper.EqualsIgnoreCase(CertificateHelper.GetCommonName(recordSubject), CertificateHelper.GetCommonName(subject)))
                {
                    match = record;
                }
                else if (match == null && (recordSubject.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || CertificateHelper.GetCommonName(recordSubject).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(CertificateHelper.GetCommonName(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1))
                {
                    match = record;
                }

                // encoded is normalized on every pass and compared byte for byte with the record's
                // encoding.
                if (ByteArrayHelper.BytesEqual(CertificateHelper.NormalizeCertificate(encoded), GetEncoded(record.Choice)))
                {
                    match = record;
                }
            }

            CertificateDetails details = new CertificateDetails();
            if (match != null)
            {
                // The matched subject is also kept in the inherited currentSubject field.
                currentSubject = CertificateStoreBase.GetSubjectName(match.Choice);
                byte[] certificateData = GetEncoded(match.Choice);
                details.SetEncoded(certificateData);
                details.SetIssuerRdn(GetIssuerRdn(match.Choice));

                details.SetSubjectAltNames(GetSubjectAltNames(match.Choice));
                details.SetPublicKeyBits(this.GetPublicKeyBits(match.Choice));
                details.SetIssuerId(GetIssuerId(match.Choice));
                details.SetSubjectKeyId(GetSubjectKeyId(match.Choice));

                details.SetName(match.Subject);
                details.SetSerialNumber(GetSerialNumber(match.Choice));
                details.SetValidFrom(this.GetValidFrom(match.Choice));
                details.SetValidTo(GetValidTo(match.Choice));
                details.SetSignatureAlgorithm(GetSignatureAlgorithm(match.Choice));

                details.SetSubject(currentSubject);
                details.SetKeyUsage(CertificateStoreBase.GetKeyUsage(match.Choice));

                // The three digests are computed over the same encoded bytes set above.
                details.SetMd5Hash(CertificateHelper.ComputeHash("MD5", certificateData));
                details.SetSha1Hash(CertificateHelper.ComputeHash("SHA1", certificateData));
                details.SetSha256Hash(CertificateHelper.ComputeHash("SHA256", certificateData));
                details.SetFingerprint(GetFingerprint(match.Choice));

                details.SetCertificate(match.Certificate);
            }
            else
            {
                // No match throws code 272, so a returned value always describes a found
                // certificate.
                throw new EngineException(272, "Cannot find specified certificate.");
            }

            // The serialized details are stored in the inherited CertificateInfo before returning.
            base.CertificateInfo = details.Serialize();
            return details;
        }

        /// <summary>
        /// Creates an empty PKCS #7 signed-data structure
        /// </summary>
        public static Pkcs7Message CreateSignedData()
        {
            // The inner encapsulated content is typed as data and the outer message as signed
            // data; no certificates are present until AddEncodedCertificate is called.
            Pkcs7Message message = new Pkcs7Message();
            message.ContentInfo = new ContentInfo();
            SignedData signedData = new SignedData();
            message.ContentInfo.Content = signedData;
            signedData.EncapsulatedContent.ContentType.Value = "1.2.840.113549.1.7.1" /* "pkcs7-data" */;
            signedData.EncapsulatedContent.ContentType.SetExplicit(false);
            signedData.EncapsulatedContent.Content.SetExplicit(false);
            message.ContentType.Value = "1.2.840.113549.1.7.2" /* "pkcs7-signedData" */;
            return message;
        }

        /// <summary>
        /// Add a certificate to the ASN1 structure
        /// </summary>
        public static void AddEncodedCertificate(Pkcs7Message message, byte[] encoded)
        {
            // A missing ContentInfo or SignedData is created on demand with the same inner content
            // settings as CreateSignedData; the outer message content type is not set on this
            // path.
            if (message.ContentInfo == null)
            {
                message.ContentInfo = new ContentInfo();
            }

            // The cast throws if the content is of a type other than SignedData.
            SignedData signedData = (SignedData)message.ContentInfo.Content;
            if (signedData == null)
            {
                signedData = new SignedData();
                message.ContentInfo.Content = signedData;
                signedData.EncapsulatedContent.ContentType.Value = "1.2.840.113549.1.7.1" /* "pkcs7-data" */;
                signedData.EncapsulatedContent.ContentType.SetExplicit(false);
                signedData.EncapsulatedContent.Content.SetExplicit(false);
            }

            CertificateChoice choice = new CertificateChoice();
            CertificateBlob blob = new CertificateBlob();
            // The bytes are wrapped in a CertificateBlob inside a CertificateChoice and appended
            // to the certificate set.
            blob.SetValue(encoded);
            choice.Certificate = blob;
            signedData.Certificates.AddItem(choice);
        }

        /// <summary>
        /// Returns the encoded leaf certificate: the one whose issuer is in the store
        /// and which issues no other certificate in the store.
        /// </summary>
        public byte[] GetLeafCertificate()
        {
            // An empty store returns null.
            if (Certificates.Count == 0)
                return null;
            else
            {
                try
                {
                    // Issuer ids and subjects are computed once, so the pairwise loop below only
                    // compares strings.
                    string[] issuerIds = new string[Certificates.Count];
                    string[] subjects = new string[Certificates.Count];
                    for (int index = 0; index < Certificates.Count; index++)
                    {
                        issuerIds[index] = GetIssuerId(((CertificateRecord)Certificates[index]).Choice);
                        subjects[index] = CertificateStoreBase.GetSubjectName(((CertificateRecord)Certificates[index]).Choice);
                    }

                    // A candidate is returned when some other record is its issuer and no other
                    // record names it as issuer; the first such record in list order wins.
                    // Example: in [root, intermediate, leaf] the root has no issuer among the
                    // others, the intermediate issues the leaf, and the leaf qualifies. A lone
                    // certificate has no issuer in the store, so null is returned.
                    for (int candidate = 0; candidate < Certificates.Count; candidate++)
                    {
                        bool hasIssuer = false;
                        bool issuesOther = false;

                        int other = 0;
                        while (other < Certificates.Count)
                        {
                            if (other != candidate)
                            {
                                if (!hasIssuer && issuerIds[candidate].Equals(subjects[other])) hasIssuer = true;
                                if (!issuesOther && subjects[candidate].Equals(issuerIds[other])) issuesOther = true;
                            }

                            other++;
                        }

                        if (hasIssuer && !issuesOther)
                        {
                            return GetEncoded(((CertificateRecord)Certificates[candidate]).Choice);
                        }
                    }

                    return null;
                }
                catch (System.Exception)
                {
                    // Any exception while reading the records also yields null.
                    return null;
                }
            }
        }
    }
}
