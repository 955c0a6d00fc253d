/*
 * Defines a record for one signature in an ASiC container, and a list type that holds such
 * records. The record is filled by calling one of four Load methods. LoadFromSignature fills the
 * shared fields, and the CAdES, XAdES and timestamp loaders call it first and then add their own
 * data. Nineteen named CMS options are stored as bit flags in two masks. They are reached by name
 * through EH, Ed and d, which pass any other name to the base class. The list creates, copies and
 * returns elements typed as this record.
 */
using System;

namespace velsaNo
{
    /// <summary>
    /// Record type for a single ASiC signature, registered under the name "ASiCSignature".
    /// </summary>
    [aJ("ASiCSignature", 8195, "")]
    public class ASiCSignatureRecord : Gi
    {
        /// <summary>
        /// Holds 0, 1, 2 or 3. LoadFromSignature and the constructor can leave it at 0, but
        /// SetSignatureType accepts only 1 to 3.
        /// </summary>
        public int signatureType;
        public string fileName;
        /// <summary>
        /// Names of the signed files, without duplicates. The Load methods add names to it and
        /// never remove any. Only xA clears it.
        /// </summary>
        public SBStringList.TElStringList signedFiles;
        public string contentType;
        /// <summary>
        /// Bits set here read as enabled. SetOption keeps each bit in at most one of this mask and
        /// disabledOptions.
        /// </summary>
        public int enabledOptions;
        public int disabledOptions;

        /// <summary>
        /// Copies the fields common to every signature kind. The other Load methods call it before
        /// adding their own data.
        /// </summary>
        public void LoadFromSignature(SBASiCContainer.TElASiCSignature signature, string defaultFileName)
        {
            // The source type is renumbered: 1 stays 1, 2 stays 2, 0 becomes 3, and any other
            // value becomes 0.
            switch ((int)signature.SignatureType)
            {
                case 1:
                    this.signatureType = 1;
                    break;

                case 2:
                    this.signatureType = 2;
                    break;

                case 0:
                    this.signatureType = 3;
                    break;

                default:
                    this.signatureType = 0;
                    break;
            }
            this.eqt = SBBufferUtils.__Global.CloneArray(signature.Contents);
            this.fileName = signature.FileName;
            if (signature.Manifest != null)
            {
                // Loop idiom used throughout the file: lastIndex starts at count - 1, and the body
                // runs only if it is at least 0. Then lastIndex becomes count and the do-while
                // stops at it. For 3 references the index runs 0, 1, 2; for 0 references the body
                // never runs.
                int lastIndex = signature.Manifest.ReferenceCount - 1;
                int index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        // References without an entry are skipped. A name already in the list is
                        // not added again.
                        if (signature.Manifest[index].Entry != null && this.signedFiles.IndexOf(signature.Manifest[index].Entry.FileName) < 0)
                            this.signedFiles.Add(signature.Manifest[index].Entry.FileName);
                        index++;
                    } while (index != lastIndex);
                }
            }
            else if (SBStrUtils.__Global.StringIsEmpty(defaultFileName) == false && this.signedFiles.IndexOf(defaultFileName) < 0)
            {
                // The default name is used only when there is no manifest. It is skipped if empty
                // or already present.
                this.signedFiles.Add(defaultFileName);
            }
        }

        /// <summary>
        /// Loads the shared fields, then reads signer and policy data from the CAdES entry. Nothing
        /// beyond the shared fields changes unless the entry has both a signature and a signer.
        /// </summary>
        public void LoadFromCAdESSignature(SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string defaultFileName)
        {
            ASiCSignatureRecord self = this;
            self.LoadFromSignature((SBASiCContainer.TElASiCSignature)signature, defaultFileName);
            if (entry.Signature != null && entry.Signature.Signer != null)
            {
                // The signer's issuer DN, serial number and subject key identifier are copied so
                // the record does not share buffers with the entry.
                y = entry.Signature.Signer.Issuer.SaveToDNString();
                eql = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
                eqm = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
                eqq = entry.Signature.SigningTime;
                // The content type is stored as an OID string rather than raw bytes.
                this.contentType = SBStrUtils.__Global.OIDToStr(SBBufferUtils.__Global.CloneArray(entry.Signature.ContentType));
                this.F = JfV.kU(entry.Signature.DigestAlgorithm);
                this.eqv = SBBufferUtils.__Global.CloneArray(entry.Signature.SignaturePolicy.PolicyHash.HashValue);
                this.W = JfV.kU(entry.Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
                base.l = SBStrUtils.__Global.OIDToStr(entry.Signature.SignaturePolicy.PolicyIdentifier);
                // Walks the policy qualifiers. If a qualifier type appears more than once, the
                // last occurrence wins.
                int lastIndex = entry.Signature.SignaturePolicy.QualifierCount - 1;
                int index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        // Type 0 supplies a URI. Type 1 supplies notice text, notice numbers and
                        // an organization. Other types are ignored.
                        if ((int)entry.Signature.SignaturePolicy[index].QualifierType == 0)
                            base.U = entry.Signature.SignaturePolicy[index].URI;
                        else
                        if ((int)entry.Signature.SignaturePolicy[index].QualifierType == 1)
                        {
                            eqw = entry.Signature.SignaturePolicy[index].ExplicitText;
                            // The notice number array is sized to this qualifier's count before it
                            // is filled, so a later type-1 qualifier replaces an earlier one's
                            // numbers.
                            eqx = aT.EF(eqx, entry.Signature.SignaturePolicy[index].NoticeNumberCount);
                            int lastNoticeIndex = entry.Signature.SignaturePolicy[index].NoticeNumberCount - 1;
                            int noticeIndex = 0;
                            if (noticeIndex <= lastNoticeIndex)
                            {
                                lastNoticeIndex++;
                                do
                                {
                                    eqx[noticeIndex] = entry.Signature.SignaturePolicy[index][noticeIndex];
                                    noticeIndex++;
                                } while (noticeIndex != lastNoticeIndex);
                            }
                            ((oJ)this).C = entry.Signature.SignaturePolicy[index].Organization;
                        }
                        index++;
                    } while (index != lastIndex);
                }
                // Only whether any timestamp exists is recorded; the timestamps themselves are not
                // copied.
                eqr = entry.Signature.TimestampCount > 0;
            }
        }

        /// <summary>
        /// Loads the shared fields, then adds the XAdES entry's references to the signed files.
        /// Signed files therefore become the union of the manifest names, or the default name, and
        /// the entry's references.
        /// </summary>
        public void LoadFromXAdESSignature(SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string defaultFileName)
        {
            ASiCSignatureRecord self = this;
            self.LoadFromSignature((SBASiCContainer.TElASiCSignature)signature, defaultFileName);
            int lastIndex = entry.ReferenceCount - 1;
            int index = 0;
            if (index <= lastIndex)
            {
                lastIndex++;
                do
                {
                    if (entry[index].Entry != null && this.signedFiles.IndexOf(entry[index].Entry.FileName) < 0)
                        this.signedFiles.Add(entry[index].Entry.FileName);
                    index++;
                } while (index != lastIndex);
            }
            // The issuer, serial number and key identifier come from the first X509Data element in
            // KeyInfo. Only its first issuer-serial pair and first SKI are used.
            if (entry.Verifier != null && entry.Verifier.Signature != null && entry.Verifier.Signature.KeyInfo != null)
            {
                lastIndex = entry.Verifier.Signature.KeyInfo.Count - 1;
                index = 0;
                if (index <= lastIndex)
                {
                    lastIndex++;
                    do
                    {
                        if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data)
                        {
                            SBXMLSec.TElXMLKeyInfoX509Data x509Data = (entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data);
                            if (x509Data.IssuerSerialCount > 0)
                            {
                                y = x509Data[0].SaveToDNString();
                                eql = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            }
                            if (x509Data.SKICount > 0)
                                eqm = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            // The loop stops at the first X509Data even if it holds neither an
                            // issuer-serial pair nor an SKI. Later X509Data elements are never
                            // examined.
                            break;
                        }
                        index++;
                    } while (index != lastIndex);
                }
            }
            // Signing time and policy are read only when the processor is a verifier. The policy
            // digest method is stored as given, without the JfV.kU conversion used for hash
            // algorithms.
            if (entry.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier)
            {
                eqq = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).SigningTime;
                if ((entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId != null)
                {
                    eqv = SBBufferUtils.__Global.CloneArray((entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestValue);
                    W = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestMethod;
                    base.l = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Identifier;
                    ((oJ)this).T = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Description;
                }
            }
            // Runs whatever processor type the entry has.
            F = JfV.kU(entry.HashAlgorithm);
        }

        /// <summary>
        /// Loads the shared fields, then the serial number, time and hash algorithm from the
        /// timestamp's TSP info when it is present.
        /// </summary>
        public void LoadFromTimestamp(SBASiCContainer.TElASiCTimestamp timestamp, string defaultFileName)
        {
            ASiCSignatureRecord self = this;
            self.LoadFromSignature((SBASiCContainer.TElASiCSignature)timestamp, defaultFileName);
            if (timestamp.TSPInfo != null)
            {
                eql = SBBufferUtils.__Global.CloneArray(timestamp.TSPInfo.SerialNumber);
                eqq = timestamp.TSPInfo.Time;
                F = JfV.kU(timestamp.TSPInfo.HashAlgorithm);
            }
        }

        /// <summary>
        /// Returns true if the base class knows the name or the name matches one of the nineteen
        /// CmsOpt names. Each nested ternary short-circuits to true once an earlier test succeeds.
        /// </summary>
        protected internal override bool EH(string name)
        {
            return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.EH(name) ? aT.EW(name, "CmsOptInsertMessageDigests") : true) ? aT.EW(name, "CmsOptInsertSigningTime") : true) ? aT.EW(name, "CmsOptInsertContentType") : true) ? aT.EW(name, "CmsOptUseGeneralizedTimeFormat") : true) ? aT.EW(name, "CmsOptIncludeCertToMessage") : true) ? aT.EW(name, "CmsOptIncludeCertToAttributes") : true) ? aT.EW(name, "CmsOptImzagerMIMCompatibility") : true) ? aT.EW(name, "CmsOptForceSigningCertificateV2Usage") : true) ? aT.EW(name, "CmsOptAnnexKArchiveTimestampV2Mode") : true) ? aT.EW(name, "CmsOptDigitPADSSCompatibility") : true) ? aT.EW(name, "CmsOptCompareRDNAsStrings") : true) ? aT.EW(name, "CmsOptIgnoreDERReqInArchiveTimestamps") : true) ? aT.EW(name, "CmsOptSkipEnvContentInfoOnSigArchival") : true) ? aT.EW(name, "CmsOptUseGenericSigAlgorithmOIDs") : true) ? aT.EW(name, "CmsOptUsePlainContentForTimestampHashes") : true) ? aT.EW(name, "CmsOptUseATSHashIndexV1") : true) ? aT.EW(name, "CmsOptCheckATSHashIndexElements") : true) ? aT.EW(name, "CmsOptDEREncodeContentForATSv2") : true) ? aT.EW(name, "CmsOptUseATSHashIndexV3") : true;
        }

        /// <summary>
        /// Reads a named option as a string. Each CmsOpt name maps to one bit, from 1 up to 262144
        /// (bits 0 to 18). Its GetOption result is converted by aN.sd.R().xA. Unknown names go to
        /// the base class.
        /// </summary>
        protected internal override string Ed(string name)
        {
            ASiCSignatureRecord self = this;
            if (aT.EW(name, "CmsOptInsertMessageDigests"))
                return aN.sd.R().xA(self.GetOption(1));
            else
            if (aT.EW(name, "CmsOptInsertSigningTime"))
                return aN.sd.R().xA(self.GetOption(2));
            else
            if (aT.EW(name, "CmsOptInsertContentType"))
                return aN.sd.R().xA(self.GetOption(4));
            else
            if (aT.EW(name, "CmsOptUseGeneralizedTimeFormat"))
                return aN.sd.R().xA(self.GetOption(8));
            else
            if (aT.EW(name, "CmsOptIncludeCertToMessage"))
                return aN.sd.R().xA(self.GetOption(16));
            else
            if (aT.EW(name, "CmsOptIncludeCertToAttributes"))
                return aN.sd.R().xA(self.GetOption(32));
            else
            if (aT.EW(name, "CmsOptImzagerMIMCompatibility"))
                return aN.sd.R().xA(self.GetOption(64));
            else
            if (aT.EW(name, "CmsOptForceSigningCertificateV2Usage"))
                return aN.sd.R().xA(self.GetOption(128));
            else
            if (aT.EW(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                return aN.sd.R().xA(self.GetOption(256));
            else
            if (aT.EW(name, "CmsOptDigitPADSSCompatibility"))
                return aN.sd.R().xA(self.GetOption(512));
            else
            if (aT.EW(name, "CmsOptCompareRDNAsStrings"))
                return aN.sd.R().xA(self.GetOption(1024));
            else
            if (aT.EW(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                return aN.sd.R().xA(self.GetOption(2048));
            else
            if (aT.EW(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                return aN.sd.R().xA(self.GetOption(4096));
            else
            if (aT.EW(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                return aN.sd.R().xA(self.GetOption(8192));
            else
            if (aT.EW(name, "CmsOptUsePlainContentForTimestampHashes"))
                return aN.sd.R().xA(self.GetOption(16384));
            else
            if (aT.EW(name, "CmsOptUseATSHashIndexV1"))
                return aN.sd.R().xA(self.GetOption(32768));
            else
            if (aT.EW(name, "CmsOptCheckATSHashIndexElements"))
                return aN.sd.R().xA(self.GetOption(65536));
            else
            if (aT.EW(name, "CmsOptDEREncodeContentForATSv2"))
                return aN.sd.R().xA(self.GetOption(131072));
            else
            if (aT.EW(name, "CmsOptUseATSHashIndexV3"))
                return aN.sd.R().xA(self.GetOption(262144));
            else
                return base.Ed(name);
        }

        /// <summary>
        /// Writes a named option. The value string is converted to a bool by aN.sd.R().q and stored
        /// with the same bit that Ed reads. Unknown names go to the base class.
        /// </summary>
        protected internal override void d(string name, string value)
        {
            ASiCSignatureRecord self = this;
            if (aT.EW(name, "CmsOptInsertMessageDigests"))
                self.SetOption(1, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptInsertSigningTime"))
                self.SetOption(2, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptInsertContentType"))
                self.SetOption(4, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptUseGeneralizedTimeFormat"))
                self.SetOption(8, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptIncludeCertToMessage"))
                self.SetOption(16, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptIncludeCertToAttributes"))
                self.SetOption(32, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptImzagerMIMCompatibility"))
                self.SetOption(64, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptForceSigningCertificateV2Usage"))
                self.SetOption(128, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                self.SetOption(256, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptDigitPADSSCompatibility"))
                self.SetOption(512, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptCompareRDNAsStrings"))
                self.SetOption(1024, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                self.SetOption(2048, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                self.SetOption(4096, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                self.SetOption(8192, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptUsePlainContentForTimestampHashes"))
                self.SetOption(16384, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptUseATSHashIndexV1"))
                self.SetOption(32768, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptCheckATSHashIndexElements"))
                self.SetOption(65536, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptDEREncodeContentForATSv2"))
                self.SetOption(131072, aN.sd.R().q(value));
            else
            if (aT.EW(name, "CmsOptUseATSHashIndexV3"))
                self.SetOption(262144, aN.sd.R().q(value));
            else
                base.d(name, value);
        }

        /// <summary>
        /// Resets the base state first, then this record's fields, back to the constructor
        /// defaults. The list object is kept and emptied, not replaced.
        /// </summary>
        public override void xA()
        {
            base.xA();
            this.signedFiles.Clear();
            this.signatureType = 0;
            this.fileName = "";
            this.contentType = "";
            this.enabledOptions = 0;
            this.disabledOptions = 0;
        }

        public override aw xV()
        {
            return new ASiCSignatureRecord();
        }

        /// <summary>
        /// Copies another record into this one. Own fields are copied before base.ES runs. The
        /// signed-file list is assigned by content, so the two records do not share a list.
        /// </summary>
        public override void ES(aw source)
        {
            // aT.c() is called when the source is not an ASiCSignatureRecord. The casts below
            // assume that call does not return normally.
            if (!(source is ASiCSignatureRecord))
                aT.c();
            this.signedFiles.Assign((source as ASiCSignatureRecord).signedFiles);
            this.signatureType = (source as ASiCSignatureRecord).signatureType;
            this.fileName = (source as ASiCSignatureRecord).fileName;
            this.contentType = (source as ASiCSignatureRecord).contentType;
            this.enabledOptions = (source as ASiCSignatureRecord).enabledOptions;
            this.disabledOptions = (source as ASiCSignatureRecord).disabledOptions;
            base.ES(source);
        }

        /// <summary>
        /// Returns the stored type when it is 1, 2 or 3. Any other stored value reads as 0.
        /// </summary>
        public int GetSignatureType()
        {
            switch (this.signatureType)
            {
                case 1:
                    return 1;

                case 2:
                    return 2;

                case 3:
                    return 3;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// 0 is rejected here, even though loading and the constructor can leave a record at 0.
        /// </summary>
        public void SetSignatureType(int value)
        {
            if (value != 1 && value != 2 && value != 3)
                aT.Ed(16777219, "Unsupported signature type");
            this.signatureType = value;
        }

        public void SetLevel(int value)
        {
            // Accepts 0 to 32 inclusive. Any other value goes to aT.Ed with the "Unsupported
            // level" message.
            if (value >= 0 && value <= 32)
                this.k = value;
            else
                aT.Ed(16777217, "Unsupported level");
        }

        public string GetFileName()
        {
            return this.fileName;
        }

        public void SetFileName(string value)
        {
            this.fileName = value;
        }

        /// <summary>
        /// Returns the names as the string list's Text, not as separate items.
        /// </summary>
        public string GetSignedFiles()
        {
            return this.signedFiles.Text;
        }

        public string GetContentType()
        {
            return this.contentType;
        }

        public void SetContentType(string value)
        {
            this.contentType = value;
        }

        /// <summary>
        /// True only when every bit of option is in the enabled mask. A set disabled bit and a
        /// never-set bit both read as false. A mask of 0 always reads as true, since (x &amp; 0) ==
        /// 0. For a combined mask 3 with only bit 1 enabled the result is false.
        /// </summary>
        public bool GetOption(int option)
        {
            if ((this.enabledOptions & option) == option)
                return true;
            else
            if ((this.disabledOptions & option) == option)
                return false;
            return false;
        }

        /// <summary>
        /// Sets the bits in one mask and clears them in the other. For example, SetOption(4, true)
        /// and then SetOption(4, false) leaves enabled at 0 and disabled at 4.
        /// </summary>
        public void SetOption(int option, bool enabled)
        {
            if (enabled)
            {
                this.enabledOptions |= option;
                this.disabledOptions &= ~option;
            }
            else
            {
                this.disabledOptions |= option;
                this.enabledOptions &= ~option;
            }
        }

        /// <summary>
        /// Each record gets its own list, so copies made by ES never share one.
        /// </summary>
        public ASiCSignatureRecord()
            : base()
        {
            this.signedFiles = new SBStringList.TElStringList();
            this.signatureType = 0;
            this.fileName = "";
            this.contentType = "";
            this.enabledOptions = 0;
            this.disabledOptions = 0;
        }

        /// <summary>
        /// The list is handed to aT.j by reference and the result is stored back before the base
        /// class is called.
        /// </summary>
        public override void xC()
        {
            object list = this.signedFiles;
            aT.j(ref list);
            this.signedFiles = (SBStringList.TElStringList)list;
            base.xC();
        }
    }

    /// <summary>
    /// List type for ASiCSignatureRecord elements, registered as "ASiCSignatureList" with
    /// "ASiCSignature" as its element name.
    /// </summary>
    [ad("ASiCSignatureList", "ASiCSignature")]
    public class ASiCSignatureRecordList : Gr, System.Collections.IList
    {
        /// <summary>
        /// Factory the base class uses to create a list of this type.
        /// </summary>
        public override ac xy()
        {
            return new ASiCSignatureRecordList();
        }

        /// <summary>
        /// Factory for new elements, so every element the base class creates is an
        /// ASiCSignatureRecord.
        /// </summary>
        public override aw xg()
        {
            return new ASiCSignatureRecord();
        }

        /// <summary>
        /// Casts the base class's element at index to the record type.
        /// </summary>
        public ASiCSignatureRecord GetItem(int index)
        {
            ASiCSignatureRecordList list = this;
            return (ASiCSignatureRecord)list.c(index);
        }

        public ASiCSignatureRecordList()
          : base()
        {
        }

        public override void xC()
        {
            base.xC();
        }

        /// <summary>
        /// Accepts only another ASiCSignatureRecordList; the copy itself is done by the base class.
        /// </summary>
        public override void Ep(ac source)
        {
            if (!(source is ASiCSignatureRecordList))
                aT.c();
            base.Ep(source);
        }

        /// <summary>
        /// Same result as GetItem.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public ASiCSignatureRecord GetItemAt(int index)
        {
            ASiCSignatureRecordList list = this;
            return list.GetItem(index);
        }
    }
}
