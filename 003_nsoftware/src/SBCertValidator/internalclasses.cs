/*
 * Keeps a per-certificate list of validation results. It also defines cache entries that index
 * certificates and CRLs by SHA-256 hash, by subject or issuer name, and by expiry or next-update
 * time. TSBCertPathResultList stores TElX509CertificateValidationResult objects, merges results
 * whose parameters are equal, and answers cache lookups by time window. The two cache items share
 * one life cycle: SetX509Certificate/SetCRL or LoadInfo fill the index fields, and SaveInfo writes
 * them as a semicolon-separated line. LoadObject later rebuilds the full object from bytes and
 * rejects it when its hash differs from the stored one. Fit, FitByIssuer and SameIssuerAndIDP
 * match only the index fields, so they work before the object is loaded.
 */
using System;
using System.Collections;

using SBCertValidator;
using SBConstants;
using SBCRL;
using SBDateUtils;
using SBHashFunction;
using SBPKICommon;
using SBRDN;
using SBStrUtils;
using SBUtils;
using SBX509;

namespace SBCertValidator
{
    /// <summary>
    /// Subclasses TElX509Certificate but works only with its own list of results; the list owns
    /// every result it stores and frees them in Destroy.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(false)]
    internal sealed class TSBCertPathResultList : SBX509.TElX509Certificate
    {
        /// <summary>
        /// Values compared against Validity and against bits of Reason;
        /// LastChainValidationSuccessful combines the untrusted-root and issuer-not-found bits into
        /// one mask.
        /// </summary>
        private const int bvtValid = 2;
        private const int crReasonUntrustedRoot = 1;
        private const int crReasonRevocationCheckFailed = 2;
        private const int crReasonIssuerCertificateNotFound = 16;

        /// <summary>
        /// Holds TElX509CertificateValidationResult objects; entries are appended, updated in place
        /// when parameters are equal, or removed and freed by index.
        /// </summary>
        protected internal  ArrayList FValidationResults; 
    
        protected internal int GetCertValidationResultCount()
        {
            return FValidationResults.Count;
        }
    
        /// <summary>
        /// Returns null rather than throwing for an index outside 0..Count-1, so asking for entry 0
        /// of an empty list yields null.
        /// </summary>
        protected internal SBCertValidator.TElX509CertificateValidationResult GetCertValidationResult( int Index)
        {
            if (Index >= 0 && Index < FValidationResults.Count)
                return FValidationResults[Index] as SBCertValidator.TElX509CertificateValidationResult;
            else
                return null;
        }
    
        /// <summary>
        /// Creates the empty result list; the parameterless constructor forwards null here.
        /// </summary>
        public TSBCertPathResultList(SBBaseClasses.TSBComponentBase AOwner)
        {
            FValidationResults = new ArrayList();
        }

        public TSBCertPathResultList():this(null)
        {

        }

        /// <summary>
        /// Frees each stored result, then the list itself, and only then runs the base destructor;
        /// results kept in the list must not be freed by whoever passed them in.
        /// </summary>
        public override void Destroy()
        {
            int i;
            SBCertValidator.TElX509CertificateValidationResult temp;
            object RefTemp;

            for (i = 0; i < FValidationResults.Count; i++)
            {
                temp = FValidationResults[i] as SBCertValidator.TElX509CertificateValidationResult;
                RefTemp = temp;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                temp = (SBCertValidator.TElX509CertificateValidationResult)RefTemp;
            }
            RefTemp = FValidationResults;
            SBUtils.__Global.FreeAndNil(ref RefTemp);
            FValidationResults = (ArrayList)RefTemp;
            base.Destroy();
        }

        /// <summary>
        /// Scans for an entry whose EqualParams matches. On the first hit it copies Validity,
        /// Reason and LastValidatedTime into that entry and returns -1 without storing the
        /// argument, so the caller still owns it. Otherwise the argument is appended and its index
        /// returned, for example 2 when the list held two entries.
        /// </summary>
        public int AddCertValidationResult( SBCertValidator.TElX509CertificateValidationResult ValidationResult)
        {
            int i,result;

            result = -1;
            for (i = 0; i < FValidationResults.Count; i++)
            {

                if (ValidationResult.EqualParams(FValidationResults[i] as SBCertValidator.TElX509CertificateValidationResult))
                {

                    CertValidationResults(i).Validity = ValidationResult.Validity;
                    CertValidationResults(i).Reason = ValidationResult.Reason;
                    CertValidationResults(i).LastValidatedTime = ValidationResult.LastValidatedTime;
                    return result;
                }
            }
            // ArrayList.Add returns the index where the new entry landed.
            return FValidationResults.Add(ValidationResult);
        }

        /// <summary>
        /// Out-of-range indices are ignored. The entry is removed from the list before it is freed,
        /// so the list never holds a freed object.
        /// </summary>
        public void DeleteCertValidationResult( int Index)
        {
            SBCertValidator.TElX509CertificateValidationResult temp;
            object RefTemp;

            if (Index >= 0 && Index < FValidationResults.Count)
            {
                temp = FValidationResults[Index] as SBCertValidator.TElX509CertificateValidationResult;
                FValidationResults.RemoveAt(Index);
                RefTemp = temp;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                temp = (SBCertValidator.TElX509CertificateValidationResult)RefTemp;
            } 
        }

        /// <summary>
        /// Returns the first entry whose LastValidatedTime is set and satisfies LastValidatedTime
        /// &lt;= When &lt; LastValidatedTime + Grace milliseconds, or null. Example: validated at
        /// 12:00:00 with Grace 60000, When 12:00:30 hits but When 12:01:00 misses because the upper
        /// bound is exclusive. A Grace of zero or below gives an empty window, so nothing is
        /// returned.
        /// </summary>
        public SBCertValidator.TElX509CertificateValidationResult CachedResultEx( DateTime When, int Grace)
        {
            SBCertValidator.TElX509CertificateValidationResult result;
            int i;

            result = null;

            for (i = 0; i < FValidationResults.Count; i++)

                if (
                ((!SBDateUtils.__Global.IsEmptyDateTime(CertValidationResults(i).LastValidatedTime)) && 
                (SBDateUtils.__Global.DateTimeCompare(When, CertValidationResults(i).LastValidatedTime) >= 0)) && 
                (SBDateUtils.__Global.DateTimeCompare(When, SBDateUtils.__Global.DateTimeAddMillis(CertValidationResults(i).LastValidatedTime, Grace)) < 0)) 
                {
                    result = CertValidationResults(i);
                    return result;
                } 

            return result;
        }

        /// <summary>
        /// Requires at least one stored result: with none, CertValidationResults(0) returns null
        /// and its fields cannot be read. Only the first entry counts, whatever later entries hold,
        /// and the time test is strict, so a result validated exactly at _When fails.
        /// </summary>
        public bool LastRevocationCheckSuccessful( DateTime _When)
        {
            // Reads only the first entry and tests that its validity is valid, it was validated
            // before _When, and its reason does not have the revocation-check-failed flag set.
            return ((int)CertValidationResults(0).Validity == bvtValid) && SBDateUtils.__Global.DateTimeCompare(CertValidationResults(0).LastValidatedTime, _When) < 0 && ((CertValidationResults(0).Reason & crReasonRevocationCheckFailed) == 0);


        }

        /// <summary>
        /// The count test comes first, so the &amp;&amp; short-circuits before entry 0 of an empty
        /// list is read. Example: a Reason with only the revocation bit (2) set still passes, since
        /// the mask covers bits 1 and 16 only.
        /// </summary>
        public bool LastChainValidationSuccessful()
        {
            // True only when exactly one result is stored, it is valid, and its reason carries
            // neither the untrusted-root nor the issuer-not-found flag.
            return (CertValidationResultCount == 1) && ((int)CertValidationResults(0).Validity == bvtValid) && ((CertValidationResults(0).Reason & (crReasonUntrustedRoot | crReasonIssuerCertificateNotFound)) == 0);

        }

        /// <summary>
        /// Public indexed accessor with the same null-on-bad-index rule as GetCertValidationResult.
        /// </summary>
        public SBCertValidator.TElX509CertificateValidationResult CertValidationResults(int Index)
        { 
            return GetCertValidationResult(Index);
        } 
   
        public int CertValidationResultCount
        { 
          get{ return GetCertValidationResultCount();}
        }

        /// <summary>
        /// Returns the shared metaclass instance, whose get_ActualType reports
        /// TSBCertPathResultList.
        /// </summary>
        public override SBX509.TElX509Certificate.MetaClass GetMetaClass()
        {
            return TSBCertPathResultListMetaClass.Instance;
        }

        public sealed class TSBCertPathResultListMetaClass : SBX509.TElX509Certificate.MetaClass
        {
            /// <summary>
            /// Single instance, created once by the static constructor.
            /// </summary>
            internal static readonly TSBCertPathResultListMetaClass Instance;

            public TSBCertPathResultListMetaClass()
            {
            }

            public override System.Type get_ActualType()
            {
                return typeof(TSBCertPathResultList);
            }

            static TSBCertPathResultListMetaClass()
            {
                Instance = new TSBCertPathResultListMetaClass();
            }
        }
    }
}

namespace SBPKICommon
{


    /// <summary>
    /// Cache entry for a certificate. It keeps the SHA-256 hash, the subject name and the ValidTo
    /// date, so lookups can run before the certificate bytes are loaded.
    /// </summary>
    internal sealed class TElCertificateKeyCacheItem : SBPKICommon.TElPKICacheItem
    {
        /// <summary>
        /// Bits tested in TElCertificateLookup.Options and Criteria, plus the algorithm value that
        /// enables hash matching in Fit.
        /// </summary>
        private const int coFullMatch = 1;
        private const int coSubject = 2;
        private const int coCompareAsStrings = 4;
        private const int lcSubjectRDN = 2;
        private const int lcCertificateHash = 4096;
        private const int SHA256Algorithm = 28932;

        /// <summary>
        /// Certificate reference, set either from the caller in SetX509Certificate or by
        /// LoadObject; it is null while only LoadInfo has run.
        /// </summary>
        internal SBX509.TElX509Certificate FObject; 
        internal byte[] FHash;
        internal System.DateTime FExpDate;
        internal SBRDN.TElRelativeDistinguishedName FSubjectRDN;
        /// <summary>
        /// Set by LoadObject when the bytes fail to parse or hash to something other than FHash;
        /// Fit and FitByIssuer then report no match.
        /// </summary>
        internal bool FIsInvalidObject;

        /// <summary>
        /// Names the stored file after the first 16 hash bytes converted with BinaryToString and
        /// lowercased, plus .cer; a null hash or one shorter than 16 bytes gives an empty name.
        /// </summary>
        protected override string GetFilename()
        {
            return FHash == null || (FHash.Length < 16) ? "" : SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".cer";

        }

        public TElCertificateKeyCacheItem()
        {
            FObject = null;
            FSubjectRDN = new SBRDN.TElRelativeDistinguishedName();
            FHash = SBUtils.__Global.EmptyArray();
            FExpDate = SBDateUtils.__Global.EmptyDateTime();
            FIsInvalidObject = false;
        }

        /// <summary>
        /// Drops the certificate reference without freeing it, then frees the subject name and the
        /// hash buffer.
        /// </summary>
        public override void Destroy()
        {
            object RefTemp;

            FObject = null;
            RefTemp = FSubjectRDN;
            SBUtils.__Global.FreeAndNil(ref RefTemp);
            FSubjectRDN = (SBRDN.TElRelativeDistinguishedName)RefTemp;
            SBUtils.__Global.ReleaseArray(ref FHash);
            base.Destroy();
        }

        /// <summary>
        /// Cert must not be null, since its hash is read at once. FHash, FSubjectRDN and FExpDate
        /// are derived from it here, and these are what SaveInfo writes out.
        /// </summary>
        public void SetX509Certificate( SBX509.TElX509Certificate Cert)
        {
            FObject = Cert;
            FHash = SBBufferUtils.__Global.DigestToByteArray256(FObject.GetHashSHA256());
            FObject.SubjectRDN.CopyTo(FSubjectRDN);
            FExpDate = FObject.ValidTo;
        }
        public override bool IsObjectLoaded()
        {
            return (FObject != null);
        }

        public override bool IsInvalidObject()
        {
            return FIsInvalidObject;
        }

        /// <summary>
        /// Parses the line written by SaveInfo: cer;, 64 hex characters of hash, ;, the Base64
        /// subject name, ;, and the expiry as generalized time. A missing separator, a hash field
        /// of another length, or a name that fails to load returns false, and fields parsed before
        /// the failure keep their new values. FObject is cleared, so LoadObject must follow to get
        /// the certificate.
        /// </summary>
        public override bool LoadInfo( string Info)
        {
            bool result;
            string s, rest;
            int p;
            byte[] b;

            result = false;
            FObject = null;
            if (!SBStrUtils.__Global.StringStartsWith(Info, "cer;"))
                return result;
            // Skips the four characters of the cer; prefix.
            rest = SBStrUtils.__Global.StringSubstring(Info, 4);
            p = SBStrUtils.__Global.StringIndexOf(rest, ';');

            if (p < 0)
                return result;
            s = SBStrUtils.__Global.StringSubstring(rest, 0, p);
            rest = SBStrUtils.__Global.StringSubstring(rest, p + 1);
            // A 32-byte SHA-256 hash in Base16 is exactly 64 characters; any other length is
            // rejected.
            if ((s == null ? 0 : s.Length) != 64) 
                return result;


            FHash = SBEncoding.__Global.Base16DecodeString(s);
            p = SBStrUtils.__Global.StringIndexOf(rest, ';');

            if (p < 0)
                return result;

            s = SBStrUtils.__Global.StringSubstring(rest, 0, p);
            rest = SBStrUtils.__Global.StringSubstring(rest, p + 1);
            b = SBEncoding.__Global.Base64DecodeArray(s);
            if (!FSubjectRDN.LoadFromBuffer(b, 0, (b == null ? 0 : b.Length), true))
                return result;


            // Everything after the third semicolon, counting the one in the prefix, is read as the
            // expiry time.
            FExpDate = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
            return true;
        }

        /// <summary>
        /// Builds a certificate from Obj and checks its SHA-256 against the FHash set by LoadInfo
        /// or SetX509Certificate, so one of those must run first. A mismatch frees the certificate
        /// and sets FIsInvalidObject without throwing; a parse exception does the same and is then
        /// rethrown. In both cases IsObjectLoaded is false afterwards.
        /// </summary>
        public override void LoadObject(byte[] Obj)
        {
            object RefTemp;

            FIsInvalidObject = false;
            FObject = new SBX509.TElX509Certificate(null);
            try
            {
                FObject.LoadFromBuffer(Obj, 0, (Obj == null ? 0 : Obj.Length));
                if (!SBBufferUtils.__Global.CompareContent(SBBufferUtils.__Global.DigestToByteArray256(FObject.GetHashSHA256()), FHash))
                {
                    FIsInvalidObject = true;
                    RefTemp = FObject;
                    SBUtils.__Global.FreeAndNil(ref RefTemp);
                    FObject = (SBX509.TElX509Certificate)RefTemp;
                }
            }
            catch (System.Exception)
            {
                FIsInvalidObject = true;
                RefTemp = FObject;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                FObject = (SBX509.TElX509Certificate)RefTemp;
                throw;
            }

        }

        /// <summary>
        /// Produces cer;&lt;hash&gt;;&lt;Base64 subject&gt;;&lt;generalized-time expiry&gt;, the
        /// form LoadInfo reads back.
        /// </summary>
        public override string SaveInfo()
        {
            byte[] b; 
            string result;

            b = FSubjectRDN.SaveToBuffer();
            result = "cer;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + SBEncoding.__Global.Base64EncodeArray(b, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FExpDate);
            SBUtils.__Global.ReleaseArray(ref b);
            return result;
        }

        /// <summary>
        /// Saves the certificate twice: first into an empty buffer, after which the buffer is
        /// resized to the length left in i, then again into the resized buffer, which is trimmed to
        /// the final i. With no certificate loaded, the result is an empty array.
        /// </summary>
        public override byte[] SaveObject()
        {
            byte[] result;
            int i;
            if (IsObjectLoaded())
            {
                result = SBUtils.__Global.EmptyArray();
                i = 0;
                FObject.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
                FObject.SaveToBuffer(ref result, ref i);
                SBUtils.__Global.SetLength(ref result, i);
            }
            else
                result = SBUtils.__Global.EmptyArray();
            return result;
        }

        /// <summary>
        /// Tells whether this entry's subject can be the issuer of Cert. Both names must have the
        /// same number of attributes, and each issuer value must appear among the subject values
        /// with the same OID, so attribute order does not matter: issuer CN=A, O=B matches subject
        /// O=B, CN=A. Invalid entries never match.
        /// </summary>
        public bool FitByIssuer( SBX509.TElX509Certificate Cert)
        {
            bool result;
            SBRDN.TElRelativeDistinguishedName RDN;
            int i;
            SBLists.TElByteArrayList l;

            result = false;
            if (FIsInvalidObject)
                return result;

            RDN = Cert.IssuerRDN;
            if (RDN.Count != FSubjectRDN.Count)
                return result;

            // Temporary list of subject values for one OID; the finally block frees it even on an
            // early return.
            l = new SBLists.TElByteArrayList();

            try
            {

                for (i = 0; i < RDN.Count; i++)
                {
                    FSubjectRDN.GetValuesByOID(RDN.get_OIDs(i), l);

                    // A result of -1 means the issuer value is not among the collected subject
                    // values, and the whole match fails.
                    if (l.IndexOf(RDN[i]) == -1)
                    {
                        result = false;
                        return result;
                    }
                } 
            }
            finally
            {
                object RefTemp;
                RefTemp = l;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                l = (SBLists.TElByteArrayList)RefTemp;
            }

            return true;
        }

        /// <summary>
        /// Without the coSubject option no criterion is checked, so every valid entry matches. With
        /// it, the subject test applies only when lcSubjectRDN is in Criteria, and the hash test
        /// only when lcCertificateHash is set and the algorithm equals SHA256Algorithm. A lookup
        /// naming another hash algorithm skips the hash test, and other criteria bits are not
        /// looked at.
        /// </summary>
        public bool Fit( SBCustomCertStorage.TElCertificateLookup Lookup)
        {
            bool result, b;

            result = false;
            if (FIsInvalidObject)
                return result;

            if ((Lookup.Options & coSubject) == coSubject)
            {

                if ((Lookup.Criteria & lcSubjectRDN) == lcSubjectRDN)
                {


                    // coCompareAsStrings picks string comparison over the binary one, and
                    // coFullMatch picks the strict variant over the nonstrict one, giving four
                    // possible comparisons.
                    if ((Lookup.Options & coCompareAsStrings) == coCompareAsStrings)
                        b = (Lookup.Options & coFullMatch) == coFullMatch
                        ? SBRDN.__Global.CompareRDNAsStrings(Lookup.SubjectRDN, FSubjectRDN)
                        : SBRDN.__Global.NonstrictCompareRDNAsStrings(Lookup.SubjectRDN, FSubjectRDN);
                    else
                        b = (Lookup.Options & coFullMatch) == coFullMatch
                        ? SBRDN.__Global.CompareRDN(Lookup.SubjectRDN, FSubjectRDN)
                        : SBRDN.__Global.NonstrictCompareRDN(Lookup.SubjectRDN, FSubjectRDN);

                    if (!b)
                        return result;

                }

                if ((Lookup.Criteria & lcCertificateHash) == lcCertificateHash && 
                    Lookup.CertificateHashAlgorithm == SHA256Algorithm)
                {
                    // Compares the stored SHA-256 hash with the hash carried by the lookup.
                    b = SBBufferUtils.__Global.CompareContent(FHash, Lookup.CertificateHash);


                    if (!b)
                        return result;

                }

            }

            return true;
        }
        public byte[] Hash { get { return FHash; } }

        public System.DateTime ExpDate { get { return FExpDate; } }
    }


    /// <summary>
    /// Cache entry for a CRL. It keeps the CRL's SHA-256 hash, issuer name, optional Issuing
    /// Distribution Point extension and next update time.
    /// </summary>
    internal sealed class TElCRLKeyCacheItem : SBPKICommon.TElPKICacheItem
    {
        private const int SHA256Algorithm = 28932;
        private const int aiIssuingDistributionPoint = 16;

        internal SBCRL.TElAbstractCRL FObject; 
        internal byte[] FHash;
        internal SBRDN.TElRelativeDistinguishedName FIssuer;
        /// <summary>
        /// Null when the CRL has no Issuing Distribution Point; SameIssuerAndIDP treats null as
        /// having no extension.
        /// </summary>
        internal SBCRL.TElIssuingDistributionPointCRLExtension FIDP; 
        internal System.DateTime FNextUpdate;
        internal bool FIsInvalidObject;
        /// <summary>
        /// Same naming rule as the certificate entry, with a .crl suffix.
        /// </summary>
        protected override string GetFilename()
        {
            return (FHash == null || FHash.Length < 16) ? "" : SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".crl";

        }

        public TElCRLKeyCacheItem()
        {
            FObject = null;
            FIssuer = new SBRDN.TElRelativeDistinguishedName();
            FIDP = null;
            FHash = SBUtils.__Global.EmptyArray();
            FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
            FIsInvalidObject = false;
        }

        /// <summary>
        /// Drops the CRL reference without freeing it, then frees the issuer name, the extension
        /// and the hash.
        /// </summary>
        public override void Destroy()
        {
            object RefTemp;

            FObject = null;
            RefTemp = FIssuer;
            SBUtils.__Global.FreeAndNil(ref RefTemp);
            FIssuer = (SBRDN.TElRelativeDistinguishedName)RefTemp;
            RefTemp = FIDP;
            SBUtils.__Global.FreeAndNil(ref RefTemp);
            FIDP = (SBCRL.TElIssuingDistributionPointCRLExtension)RefTemp;
            SBUtils.__Global.ReleaseArray(ref FHash);
            base.Destroy();
        }

        /// <summary>
        /// Derives the index fields from CRL. FIDP is replaced with a new extension holding the
        /// CRL's encoded extension value only when the extension's bit is set in
        /// Extensions.Included.
        /// </summary>
        public void SetCRL( SBCRL.TElAbstractCRL CRL)
        {
            object RefTemp;

            FObject = CRL;
            FHash = FObject.GetCRLHash(SHA256Algorithm);
            FObject.Issuer.CopyTo(FIssuer);
            if ((FObject.Extensions.Included & aiIssuingDistributionPoint) == aiIssuingDistributionPoint)
            {
                RefTemp = FIDP;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                FIDP = (SBCRL.TElIssuingDistributionPointCRLExtension)RefTemp;
                FIDP = new SBCRL.TElIssuingDistributionPointCRLExtension();
                FIDP.Value = FObject.Extensions.IssuingDistributionPoint.Value;
            }
            FNextUpdate = FObject.NextUpdate;
        }

        public override bool IsObjectLoaded()
        {
            return (FObject != null);
        }

        public override bool IsInvalidObject()
        {
            return FIsInvalidObject;
        }

        /// <summary>
        /// Parses crl;&lt;64 hex hash&gt;;&lt;Base64 issuer&gt;;&lt;Base64 extension or
        /// empty&gt;;&lt;generalized-time next update&gt;. The old FIDP is freed before the fourth
        /// field is read, and an empty field leaves it null. Failures return false, and fields
        /// parsed before the failure keep their new values.
        /// </summary>
        public override bool LoadInfo( string Info)
        {
            bool result;
            string s, rest; int p;
            byte[] b;
            object RefTemp;

            result = false;
            FObject = null;
            if (!SBStrUtils.__Global.StringStartsWith(Info, "crl;"))
                return result;
            rest = SBStrUtils.__Global.StringSubstring(Info, 4);
            p = SBStrUtils.__Global.StringIndexOf(rest, ';');
            if (p < 0)
                return result;
            s = SBStrUtils.__Global.StringSubstring(rest, 0, p);
            rest = SBStrUtils.__Global.StringSubstring(rest, p + 1);
            if ((s == null ? 0 : s.Length) != 64) 
                return result;

            FHash = SBEncoding.__Global.Base16DecodeString(s);
            p = SBStrUtils.__Global.StringIndexOf(rest, ';');
            if (p < 0)
                return result;
            s = SBStrUtils.__Global.StringSubstring(rest, 0, p);
            rest = SBStrUtils.__Global.StringSubstring(rest, p + 1);
            b = SBEncoding.__Global.Base64DecodeArray(s);
            if (!FIssuer.LoadFromBuffer(b, 0, (b == null ? 0 : b.Length), true))
                return result;

            p = SBStrUtils.__Global.StringIndexOf(rest, ';');
            if (p < 0)
                return result;
            s = SBStrUtils.__Global.StringSubstring(rest, 0, p);
            rest = SBStrUtils.__Global.StringSubstring(rest, p + 1);
            RefTemp = FIDP;
            SBUtils.__Global.FreeAndNil(ref RefTemp);
            FIDP = (SBCRL.TElIssuingDistributionPointCRLExtension)RefTemp;

            if (s != null && s.Length > 0)
            {
                b = SBEncoding.__Global.Base64DecodeArray(s);
                FIDP = new SBCRL.TElIssuingDistributionPointCRLExtension();
                FIDP.Value = b;
            }

            FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
            return true;
        }

        /// <summary>
        /// Creates the default CRL object from the factory and loads Obj. A nonzero result from
        /// LoadFromBuffer, or a hash that differs from FHash, marks the entry invalid and frees the
        /// object without throwing. An exception does the same and is rethrown.
        /// </summary>
        public override void LoadObject(byte[] Obj)
        {
            FIsInvalidObject = false;
            FObject = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
            try
            {
                if (FObject.LoadFromBuffer(Obj, 0, (Obj == null ? 0 : Obj.Length)) != 0 || !SBBufferUtils.__Global.CompareContent(FObject.GetCRLHash(SHA256Algorithm), FHash))
                {
                    FIsInvalidObject = true;
                    object RefTemp = FObject;
                    SBUtils.__Global.FreeAndNil(ref RefTemp);
                    FObject = (SBCRL.TElAbstractCRL)RefTemp;
                }
            }
            catch (System.Exception)
            {
                FIsInvalidObject = true;
                object RefTemp = FObject;
                SBUtils.__Global.FreeAndNil(ref RefTemp);
                FObject = (SBCRL.TElAbstractCRL)RefTemp;
                throw;
            }
        }

        /// <summary>
        /// Writes the form LoadInfo reads; without an extension, the fourth field is the Base64 of
        /// an empty array.
        /// </summary>
        public override string SaveInfo()
        { 
            byte[] b;
            byte[] p;
            string result;

            b = FIssuer.SaveToBuffer();
            if (FIDP != null)
                p = FIDP.Value;
            else
                p = SBUtils.__Global.EmptyArray();
            result = "crl;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + SBEncoding.__Global.Base64EncodeArray(b, false) + ";" + SBEncoding.__Global.Base64EncodeArray(p, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate);
            SBUtils.__Global.ReleaseArray(ref b);
            SBUtils.__Global.ReleaseArray(ref p);
            return result;
        }

        /// <summary>
        /// Returns the CRL's own encoding, or an empty array if no CRL is loaded.
        /// </summary>
        public override byte[] SaveObject()
        {
            if (IsObjectLoaded())
                return FObject.SaveToBuffer();
            else
                return SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Matches when the issuer names compare equal and the extensions agree. Both absent is a
        /// match and only one present is not; when both are present, all five flags must agree and
        /// the DistributionPoint values must be equal.
        /// </summary>
        public bool SameIssuerAndIDP( TElCRLKeyCacheItem Item)
        {
            bool result, b;

            result = false;
            if (SBRDN.__Global.CompareRDN(FIssuer, Item.Issuer))
            {
                b = FIDP == null && Item.IDP == null;
                if (b)
                {
                    result = true;
                    return result;
                }
                b = FIDP != null && Item.IDP != null;
                if (!b)
                    return result;
                // Any differing flag ends the test before the distribution point names are
                // compared.
                if (FIDP.OnlySomeReasons != Item.IDP.OnlySomeReasons ||
                    FIDP.OnlyContainsUserCerts != Item.IDP.OnlyContainsUserCerts ||
                    FIDP.OnlyContainsCACerts != Item.IDP.OnlyContainsCACerts ||
                    FIDP.OnlyContainsAttributeCerts != Item.IDP.OnlyContainsAttributeCerts ||
                    FIDP.IndirectCRL != Item.IDP.IndirectCRL)
                    return result;
                result = FIDP.DistributionPoint.Equals(Item.IDP.DistributionPoint);
            }
            return result;
        }

        /// <summary>
        /// Same test against a CRL object, which takes the extension's presence from its
        /// Extensions.Included bit instead of a null field.
        /// </summary>
        public bool SameIssuerAndIDP( SBCRL.TElAbstractCRL CRL)
        {
            bool result, b;
            SBCRL.TElIssuingDistributionPointCRLExtension Ext;

            result = false;
            if (SBRDN.__Global.CompareRDN(FIssuer, CRL.Issuer))
            {
                b = FIDP == null && (CRL.Extensions.Included & aiIssuingDistributionPoint) == 0;
                if (b)
                {
                    result = true;
                    return result;
                }
                b = FIDP != null && (CRL.Extensions.Included & aiIssuingDistributionPoint) == aiIssuingDistributionPoint;
                if (!b)
                    return result;
                Ext = CRL.Extensions.IssuingDistributionPoint;
                if (FIDP.OnlySomeReasons != Ext.OnlySomeReasons ||
                    FIDP.OnlyContainsUserCerts != Ext.OnlyContainsUserCerts ||
                    FIDP.OnlyContainsCACerts != Ext.OnlyContainsCACerts ||
                    FIDP.OnlyContainsAttributeCerts != Ext.OnlyContainsAttributeCerts ||
                    FIDP.IndirectCRL != Ext.IndirectCRL)
                    return result;
                result = FIDP.DistributionPoint.Equals(Ext.DistributionPoint);
            }
            return result;
        }

        public byte[] Hash { get { return FHash; }  }

        public SBRDN.TElRelativeDistinguishedName Issuer { get { return FIssuer; }  }

        public SBCRL.TElIssuingDistributionPointCRLExtension IDP { get { return FIDP; }  }

        public System.DateTime NextUpdate{ get { return FNextUpdate; }  }
    }
}
