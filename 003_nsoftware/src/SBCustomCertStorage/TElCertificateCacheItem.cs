/*
 * Holds one certificate cache entry: the certificate when loaded, plus its SHA-256 hash, subject
 * RDN and expiry, which stay usable without it. Init fills all of these from a certificate;
 * SaveInfo writes the metadata as one text line and LoadInfo reads it back, leaving the
 * certificate unloaded. LoadObject loads certificate bytes and marks the entry invalid when they
 * hash to a value other than the stored hash. IsIssuerOf and IsMatches answer lookups from the
 * metadata alone and reject invalid entries.
 */
using System;
using SBPKICommon;
using SBX509;
using SBRDN;
using SBLists;

namespace SBCustomCertStorage
{
    class TElCertificateCacheItem : TElPKICacheItem
    {
        /// <summary>
        /// Null when only metadata has been read; Destroy and LoadInfo drop this reference without
        /// freeing it.
        /// </summary>
        internal TElX509Certificate FCert = default(TElX509Certificate);
        /// <summary>
        /// SHA-256 digest of the encoded certificate, 32 bytes after Init or LoadInfo.
        /// </summary>
        internal byte[] FHash = default(byte[]);
        internal DateTime FValidTo = default(DateTime);
        internal TElRelativeDistinguishedName FSubjectRDN = default(TElRelativeDistinguishedName);
        /// <summary>
        /// Set by LoadObject when parsing fails or the hash differs from FHash; IsIssuerOf and
        /// IsMatches then return false.
        /// </summary>
        internal bool FInvalidObject = default(bool);
        /// <summary>
        /// Uses only the first 16 hash bytes, written as lowercase text plus .cer; an empty or
        /// shorter hash, as after construction, gives an empty name.
        /// </summary>
        protected internal override string GetFilename()
        {
            if (FHash == null || ((Array)FHash).Length < 16)
            {
                return "";
            }

            return SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".cer";
        }
        public TElCertificateCacheItem()
        {
            FCert = null;
            // Created once here because Init and LoadInfo fill this RDN in place rather than
            // replacing it.
            FSubjectRDN = new TElRelativeDistinguishedName();
            FHash = SBUtils.__Global.EmptyArray();
            FValidTo = SBDateUtils.__Global.EmptyDateTime();
            FCachedTime = SBDateUtils.__Global.EmptyDateTime();
            FInvalidObject = false;
        }

        public override void Destroy()
        {
            FCert = null;
            object RefSubjectRDN = FSubjectRDN; SBUtils.__Global.FreeAndNil(ref RefSubjectRDN); FSubjectRDN = (TElRelativeDistinguishedName)RefSubjectRDN;
            SBUtils.__Global.ReleaseArray(ref FHash);
            base.Destroy();
        }

        /// <summary>
        /// ACert must not be null; the caller's object is kept as is, while its subject is copied
        /// into the item's own RDN.
        /// </summary>
        public void Init(TElX509Certificate ACert)
        {
            FCert = ACert;
            FHash = SBBufferUtils.__Global.DigestToByteArray256(FCert.GetHashSHA256());
            FCert.SubjectRDN.CopyTo(FSubjectRDN);
            FValidTo = FCert.ValidTo;
        }

        public override bool IsObjectLoaded()
        {
            bool Result = SBUtils.__Global.IsAlive(FCert);
            return Result;
        }

        public override bool IsInvalidObject()
        {
            bool Result = FInvalidObject;
            return Result;
        }

        /// <summary>
        /// Expects the SaveInfo form: "cer;", 64 hex characters of hash, ";", Base64 of the encoded
        /// subject RDN, ";", then a GeneralizedTime taking the rest of the line. A missing
        /// separator, a hash of another length or an RDN that fails to load returns false, and
        /// fields set before that step keep their new values.
        /// </summary>
        public override bool LoadInfo(string Line)
        {
            bool Result = false;
            string S = default(string), S1 = default(string);
            byte[] Buf = default(byte[]);
            int I = 0;
            Result = false;
            FCert = null;
            if (!SBStrUtils.__Global.StringStartsWith(Line, "cer;"))
            {
                return Result;
            }

            S = SBStrUtils.__Global.StringSubstring(Line, 4);
            I = SBStrUtils.__Global.StringIndexOf(S, ';');
            if (I < 0)
            {
                return Result;
            }

            S1 = SBStrUtils.__Global.StringSubstring(S, 0, I - 0);
            S = SBStrUtils.__Global.StringSubstring(S, I + 1);
            if ((S1 != null ? S1.Length : 0) != 64)
            {
                return Result;
            }

            FHash = SBEncoding.__Global.Base16DecodeString(S1);
            I = SBStrUtils.__Global.StringIndexOf(S, ';');
            if (I < 0)
            {
                return Result;
            }

            S1 = SBStrUtils.__Global.StringSubstring(S, 0, I - 0);
            S = SBStrUtils.__Global.StringSubstring(S, I + 1);
            Buf = SBEncoding.__Global.Base64DecodeArray(S1);
            if (!FSubjectRDN.LoadFromBuffer(Buf, 0, (Buf != null ? ((Array)Buf).Length : 0), true))
            {
                return Result;
            }

            FValidTo = SBDateUtils.__Global.GeneralizedTimeToDateTime(S);
            Result = true;
            return Result;
        }

        /// <summary>
        /// Three outcomes: a loaded certificate whose hash equals FHash; a mismatch, which sets
        /// FInvalidObject, frees the new certificate and returns normally; or a parse error, which
        /// does the same and rethrows.
        /// </summary>
        public override void LoadObject(byte[] Buf)
        {
            FInvalidObject = false;
            FCert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
            try
            {
                FCert.LoadFromBuffer(Buf, 0, (Buf != null ? ((Array)Buf).Length : 0));
                if (!SBBufferUtils.__Global.CompareContent(SBBufferUtils.__Global.DigestToByteArray256(FCert.GetHashSHA256()), FHash))
                {
                    FInvalidObject = true;
                    object RefCert = FCert; SBUtils.__Global.FreeAndNil(ref RefCert); FCert = (TElX509Certificate)RefCert;
                    return;
                }
            }
            catch (Exception)
            {
                FInvalidObject = true;
                object RefCert = FCert; SBUtils.__Global.FreeAndNil(ref RefCert); FCert = (TElX509Certificate)RefCert;
                throw;
            }
        }

        /// <summary>
        /// The hash text must come out as the 64 hex characters that LoadInfo decodes as Base16.
        /// </summary>
        public override string SaveInfo()
        {
            string Result = null;
            byte[] AByteArray = FSubjectRDN.SaveToBuffer();
            Result = "cer;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + SBEncoding.__Global.Base64EncodeArray(AByteArray, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FValidTo);
            SBUtils.__Global.ReleaseArray(ref AByteArray);
            return Result;
        }

        public override byte[] SaveObject()
        {
            byte[] Result = default(byte[]);
            int l = 0;
            // SaveToBuffer runs twice: first with an empty buffer and zero length, then, after
            // resizing to l, to write; the result is trimmed to the final l. An unloaded item
            // yields an empty array, not null.
            if (IsObjectLoaded())
            {
                Result = SBUtils.__Global.EmptyArray();
                l = 0;
                FCert.SaveToBuffer(ref Result, ref l);
                SBUtils.__Global.SetLength(ref Result, l);
                FCert.SaveToBuffer(ref Result, ref l);
                SBUtils.__Global.SetLength(ref Result, l);
                return Result;
            }

            Result = SBUtils.__Global.EmptyArray();
            return Result;
        }

        /// <summary>
        /// Counts must match, and each issuer value must be among this subject's values for the
        /// same OID, so attribute order is ignored. Example: issuer CN=A, O=B against subject O=B,
        /// CN=A passes; issuer CN=A against subject CN=A, O=B fails on the count.
        /// </summary>
        public bool IsIssuerOf(TElX509Certificate Certificate)
        {
            TElRelativeDistinguishedName IssuerRDN = default(TElRelativeDistinguishedName);
            TElByteArrayList Values = default(TElByteArrayList);
            int i = 0;
            bool Result = false;
            Result = false;
            if (FInvalidObject)
            {
                return Result;
            }

            IssuerRDN = Certificate.IssuerRDN;
            if (IssuerRDN.Count != FSubjectRDN.Count)
            {
                return Result;
            }

            Values = new TElByteArrayList();
            try
            {
                for (i = 0; i <= IssuerRDN.Count - 1; i++)
                {
                    FSubjectRDN.GetValuesByOID(IssuerRDN.get_OIDs(i), Values);
                    if (Values.IndexOf(IssuerRDN[i]) == -1)
                    {
                        Result = false;
                        return Result;
                    }
                }
            }
            finally
            {
                object RefValues = Values; SBUtils.__Global.FreeAndNil(ref RefValues); Values = (TElByteArrayList)RefValues;
            }

            Result = true;
            return Result;
        }

        /// <summary>
        /// Tests run only when Options has bit 2; otherwise any entry not marked invalid matches.
        /// Criteria bit 2 adds a subject test, chosen by Options bits 4 (string form) and 1 (strict
        /// or not); Criteria bit 4096 adds a hash test, skipped unless the algorithm is SHA-256.
        /// Example: Options 3 with Criteria 2 uses CompareRDN.
        /// </summary>
        public bool IsMatches(TElCertificateLookup Lookup)
        {
            bool Result = false, R = default(bool);
            Result = false;
            if (FInvalidObject)
            {
                return Result;
            }

            if ((2 & Lookup.Options) == 2)
            {
                if ((2 & Lookup.Criteria) == 2)
                {
                    if ((4 & Lookup.Options) == 4)
                    {
                        if ((1 & Lookup.Options) == 1)
                        {
                            R = SBRDN.__Global.CompareRDNAsStrings(Lookup.SubjectRDN, FSubjectRDN);
                        }
                        else
                        {
                            R = SBRDN.__Global.NonstrictCompareRDNAsStrings(Lookup.SubjectRDN, FSubjectRDN);
                        }

                    }
                    else if ((1 & Lookup.Options) == 1)
                    {
                        R = SBRDN.__Global.CompareRDN(Lookup.SubjectRDN, FSubjectRDN);
                    }
                    else
                    {
                        R = SBRDN.__Global.NonstrictCompareRDN(Lookup.SubjectRDN, FSubjectRDN);
                    }

                    if (!R)
                    {
                        return Result;
                    }

                }

                if (((4096 & Lookup.Criteria) == 4096) && (Lookup.CertificateHashAlgorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA256))
                {
                    R = SBBufferUtils.__Global.CompareContent(FHash, Lookup.CertificateHash);
                    if (!R)
                    {
                        return Result;
                    }

                }

            }

            Result = true;
            return Result;
        }

        /// <summary>
        /// Returns the stored array itself, so changing it changes the entry's hash and file name.
        /// </summary>
        public byte[] Hash
        {
            get
            {
                return FHash;
            }
        }

        public DateTime ValidTo
        {
            get
            {
                return FValidTo;
            }
        }

        public TElRelativeDistinguishedName SubjectRDN
        {
            get
            {
                return FSubjectRDN;
            }
        }
    }

}
