/*
 * Holds JAdES signature attribute objects that move their fields to and from JSON objects: a
 * certificate identifier, CRL and OCSP references, a signature policy qualifier, a
 * production-place address, and a read-only signing-certificate record. Every TElJAdESBaseObject
 * subclass here follows one cycle: LoadFromJSON calls Clear and then reads its keys, missing
 * string keys becoming empty strings, while SaveToJSON writes its fields and adds nested objects
 * only when their IsEmpty is false. The CRL and OCSP references hash a serialized CRL or response
 * with a chosen algorithm, and their IsMatch methods hash again and compare bytes.
 * TElJAdESSigningCertInfo fills parallel algorithm and digest lists and records in Included which
 * header fields it found.
 */
using SBSharedResource;
using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
using SBRDN;
using SBJSON;

using System;

namespace SBJAdESCore
{
// Type declarations

public class TElJAdESCertificateId : TElJAdESBaseObject
{
    
    /// <summary>
    /// Starts as the constant 28932, the same default used by Clear here and by the CRL and OCSP
    /// references, so a new object and a cleared one agree.
    /// </summary>
    internal int FDigestAlgorithm;
    internal byte[] FDigestValue;
    internal byte[] FKeyId;
    internal string FURI;
    public TElJAdESCertificateId() : base()
    {
        FDigestAlgorithm = 28932;
        FDigestValue = SBUtils.__Global.EmptyArray();
        FKeyId = SBUtils.__Global.EmptyArray();
        FURI = SBStrUtils.__Global.EmptyString;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseArrays(ref FDigestValue, ref FKeyId);
        SBUtils.__Global.ReleaseString(ref FURI);
        base.Destroy();
    }

    public override void Clear()
    {
        FDigestAlgorithm = 28932;
        FDigestValue = SBUtils.__Global.EmptyArray();
        FKeyId = SBUtils.__Global.EmptyArray();
        FURI = SBStrUtils.__Global.EmptyString;
    }

    /// <summary>
    /// Only the digest value decides emptiness: an object holding just a key id or URI still
    /// reports empty.
    /// </summary>
    public override bool IsEmpty()
    {
        bool Result;
        Result = ((((FDigestValue == null) ? 0 : ((System.Array)FDigestValue).Length)) == 0);
        return Result;
    }

    public override void LoadFromJSON(TElJsonObject JSON, short Version)
    {
        // Clear runs before the null check, so fields absent from the JSON never keep values from
        // an earlier load, and a null JSON leaves the object cleared before the error is thrown.
        Clear();
        if (JSON == null)
        {
            throw new EElJAdESError(738565, "No JSON object available.");
        }
        // A missing digAlg key passes an empty string to JAdESStringToHashAlgorithm rather than
        // skipping the assignment.
        FDigestAlgorithm = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "digAlg", SBStrUtils.__Global.EmptyString));
        FDigestValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "digVal", false);
        FKeyId = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "kid", false);
        FURI = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "x5u", SBStrUtils.__Global.EmptyString)));
    }

    public override TElJsonObject SaveToJSON(short Version)
    {
        TElJsonObject Result = default(TElJsonObject);
        Result = new TElJsonObject();
        SBJWCrypto.__Global.SaveStringToJSON(Result, "digAlg", SBJAdESCore.__Global.JAdESHashAlgorithmToString(FDigestAlgorithm));
        SBJWCrypto.__Global.SaveByteArrayUrlToJSON(Result, "digVal", FDigestValue);
        SBJWCrypto.__Global.SaveByteArrayToJSON(Result, "kid", FKeyId);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "x5u", FURI);
        return Result;
    }

    /// <summary>
    /// Asks the certificate for its hash under the stored algorithm and compares it byte for byte
    /// with DigestValue; Cert is dereferenced without a check, so a null Cert raises
    /// NullReferenceException.
    /// </summary>
    public bool IsMatch(SBX509.TElX509Certificate Cert)
    {
        bool Result;
        Result = SBBufferUtils.__Global.CompareMem(FDigestValue, Cert.GetCertificateHash(FDigestAlgorithm));
        return Result;
    }

    public int DigestAlgorithm
    {
        get { return FDigestAlgorithm; }
        set { FDigestAlgorithm = (int)value; }
        
    }

    public byte[] DigestValue
    {
        get { return FDigestValue; }
        set { FDigestValue = (byte[])value; }
        
    }

    public byte[] KeyId
    {
        get { return FKeyId; }
        set { FKeyId = (byte[])value; }
        
    }

    public string URI
    {
        get { return ((string)(FURI)); }
        set { FURI = value; }
        
    }



}

public class TElJAdESCRLReference : TElJAdESBaseObject
{
    
    /// <summary>
    /// Owned nested identifier, created in the constructor and freed in Destroy; Clear resets it in
    /// place so references taken from CRLId stay valid.
    /// </summary>
    internal TElJAdESCRLId FCRLId;
    internal byte[] FDigestValue;
    internal int FDigestAlgorithm;
    public TElJAdESCRLReference() : base()
    {
        FCRLId = new TElJAdESCRLId();
        FDigestValue = SBUtils.__Global.EmptyArray();
        FDigestAlgorithm = 28932;
    }

    public override void Destroy()
    {
        object o0 = null;

        SBUtils.__Global.ReleaseArray(ref FDigestValue);
        // FreeAndNil takes an object by reference, so the field goes through a temporary and is
        // cast back, ending as null.
        o0 = FCRLId;
        SBUtils.__Global.FreeAndNil(ref o0);
        FCRLId = (TElJAdESCRLId)o0;
        base.Destroy();
    }

    public override void Clear()
    {
        FCRLId.Clear();
        FDigestValue = SBUtils.__Global.EmptyArray();
        FDigestAlgorithm = 28932;
    }

    /// <summary>
    /// Only the digest decides emptiness; the nested CRL identifier is not consulted, unlike the
    /// OCSP reference, which needs both parts empty.
    /// </summary>
    public override bool IsEmpty()
    {
        bool Result;
        Result = ((((FDigestValue == null) ? 0 : ((System.Array)FDigestValue).Length)) == 0);
        return Result;
    }

    public override void LoadFromJSON(TElJsonObject JSON, short Version)
    {
        TElJsonObject O = default(TElJsonObject);

        Clear();
        if (JSON == null)
        {
            throw new EElJAdESError(738565, "No JSON object available.");
        }
        // crlId is optional; when absent, CRLId keeps the cleared state set by Clear above.
        O = JSON.GetObjectIfExists("crlId");
        if (O != null)
        {
            FCRLId.LoadFromJSON(O, Version);
        }
        FDigestAlgorithm = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "digAlg", SBStrUtils.__Global.EmptyString));
        FDigestValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "digVal", false);
    }

    public override TElJsonObject SaveToJSON(short Version)
    {
        TElJsonObject Result = default(TElJsonObject);
        Result = new TElJsonObject();
        SBJWCrypto.__Global.SaveStringToJSON(Result, "digAlg", SBJAdESCore.__Global.JAdESHashAlgorithmToString(FDigestAlgorithm));
        SBJWCrypto.__Global.SaveByteArrayUrlToJSON(Result, "digVal", FDigestValue);
        // The nested identifier is written only when it holds data, so an empty crlId object never
        // appears in the output.
        if (!FCRLId.IsEmpty())
        {
            Result.SetValue("crlId", FCRLId.SaveToJSON(Version));
        }
        return Result;
    }

    /// <summary>
    /// Serializes the CRL, hashes it with the stored DigestAlgorithm and compares the result with
    /// DigestValue; a null CRL gives false without touching any state.
    /// </summary>
    public bool IsMatch(SBCRL.TElAbstractCRL ACRL)
    {
        bool Result = false;
        byte[] Tmp = null;
        int L = 0;

        try 
        {
            Result = false;
            if (ACRL == null)
            {
                return Result;
            }
            L = 0;
            // SaveToBuffer is called twice with L passed by reference: the first pass, on an empty
            // buffer with L = 0, yields the length used to size Tmp, the second fills Tmp, and Tmp
            // is then cut to the final L.
            ACRL.SaveToBuffer(ref Tmp, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            ACRL.SaveToBuffer(ref Tmp, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            // Tmp is replaced by the digest, so the release in the finally block frees the hash
            // buffer; the serialized CRL array is simply dropped.
            Tmp = SBHashFunction.TElHashFunction.Hash(this.DigestAlgorithm, Tmp);
            if (SBBufferUtils.__Global.CompareMem(FDigestValue, Tmp))
            {
                Result = true;
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Tmp);
        }
        return Result;
    }

    /// <summary>
    /// Fills the reference from a CRL: serializes it, hashes it with the caller's hash function,
    /// and copies the issue time and CRL number into CRLId; a null CRL returns early and leaves
    /// every field unchanged.
    /// </summary>
    public void SetCRL(SBCRL.TElAbstractCRL ACRL, int ADigestAlgorithm, SBHashFunction.TElHashFunction HashFunc)
    {
        byte[] Tmp = null;
        int L = 0;

        try 
        {
            if (ACRL == null)
            {
                return;
            }
            L = 0;
            ACRL.SaveToBuffer(ref Tmp, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            ACRL.SaveToBuffer(ref Tmp, ref L);
            // Nothing here checks that HashFunc computes ADigestAlgorithm; the stored algorithm
            // and the digest only agree when the caller passes a matching pair.
            FDigestAlgorithm = ADigestAlgorithm;
            // Reset clears any state left in a reused hash function, so the digest covers only
            // this CRL.
            HashFunc.Reset();
            // Only the first L bytes are hashed, the length reported by the second SaveToBuffer
            // call.
            HashFunc.Update(Tmp, 0, L);
            FDigestValue = HashFunc.Finish();
            this.CRLId.IssueTime = ACRL.ThisUpdate;
            // Reads ACRL.Extensions.CRLNumber directly, so the CRL's Extensions object must be
            // present.
            this.CRLId.Number = ACRL.Extensions.CRLNumber.Number;
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Tmp);
        }
    }

    public int DigestAlgorithm
    {
        get { return FDigestAlgorithm; }
        set { FDigestAlgorithm = (int)value; }
        
    }

    public byte[] DigestValue
    {
        get { return FDigestValue; }
        set { FDigestValue = (byte[])value; }
        
    }

    public TElJAdESCRLId CRLId
    {
        get { return FCRLId; }
        
    }



}

public class TElJAdESOCSPReference : TElJAdESBaseObject
{
    
    /// <summary>
    /// Owned nested identifier, created in the constructor, reset in place by Clear and freed in
    /// Destroy.
    /// </summary>
    internal TElJAdESOCSPId FOCSPId;
    internal byte[] FDigestValue;
    internal int FDigestAlgorithm;
    public TElJAdESOCSPReference() : base()
    {
        FDigestValue = SBUtils.__Global.EmptyArray();
        FDigestAlgorithm = 28932;
        FOCSPId = new TElJAdESOCSPId();
    }

    public override void Destroy()
    {
        object o0 = null;

        SBUtils.__Global.ReleaseArray(ref FDigestValue);
        o0 = FOCSPId;
        SBUtils.__Global.FreeAndNil(ref o0);
        FOCSPId = (TElJAdESOCSPId)o0;
        base.Destroy();
    }

    public override void Clear()
    {
        FDigestValue = SBUtils.__Global.EmptyArray();
        FDigestAlgorithm = 28932;
        FOCSPId.Clear();
    }

    /// <summary>
    /// Empty only when there is no digest and the nested OCSP identifier is empty too; either part
    /// alone makes the reference non-empty.
    /// </summary>
    public override bool IsEmpty()
    {
        bool Result;
        Result = ((((FDigestValue == null) ? 0 : ((System.Array)FDigestValue).Length)) == 0 && FOCSPId.IsEmpty());
        return Result;
    }

    public override void LoadFromJSON(TElJsonObject JSON, short Version)
    {
        TElJsonObject O = default(TElJsonObject);

        Clear();
        if (JSON == null)
        {
            throw new EElJAdESError(738565, "No JSON object available.");
        }
        // ocspId is optional; when it is absent, OCSPId stays in the state Clear left it.
        O = JSON.GetObjectIfExists("ocspId");
        if (O != null)
        {
            FOCSPId.LoadFromJSON(O, Version);
        }
        FDigestAlgorithm = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "digAlg", SBStrUtils.__Global.EmptyString));
        FDigestValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "digVal", false);
    }

    public override TElJsonObject SaveToJSON(short Version)
    {
        TElJsonObject Result = default(TElJsonObject);
        Result = new TElJsonObject();
        // ocspId is written first and only when non-empty, followed by the digest algorithm name
        // and the URL-encoded digest.
        if (!FOCSPId.IsEmpty())
        {
            Result.SetValue("ocspId", FOCSPId.SaveToJSON(Version));
        }
        SBJWCrypto.__Global.SaveStringToJSON(Result, "digAlg", SBJAdESCore.__Global.JAdESHashAlgorithmToString(FDigestAlgorithm));
        SBJWCrypto.__Global.SaveByteArrayUrlToJSON(Result, "digVal", FDigestValue);
        return Result;
    }

    /// <summary>
    /// Serializes the whole OCSP response, hashes it with the stored algorithm and compares with
    /// DigestValue; a null response gives false.
    /// </summary>
    public bool IsMatch(SBOCSPClient.TElOCSPResponse Response)
    {
        bool Result = false;
        byte[] Tmp = null;
        int L = 0;

        try 
        {
            Result = false;
            if (Response == null)
            {
                return Result;
            }
            L = 0;
            // SaveFull uses the same two-pass pattern as the CRL case: a first call with L = 0 to
            // learn the size, SetLength, a second call to fill, then a trim to the final L.
            Response.SaveFull(ref Tmp, 0, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            Response.SaveFull(ref Tmp, 0, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            Tmp = SBHashFunction.TElHashFunction.Hash(this.DigestAlgorithm, Tmp);
            if (SBBufferUtils.__Global.CompareMem(FDigestValue, Tmp))
            {
                Result = true;
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Tmp);
        }
        return Result;
    }

    /// <summary>
    /// Fills the reference from an OCSP response: serializes and hashes it with the caller's hash
    /// function, copies ProducedAt, and may set the responder id by key; a null response returns
    /// with no change.
    /// </summary>
    public void SetOCSPResponse(SBOCSPClient.TElOCSPResponse Response, bool ResponderIdByKey, int ADigestAlgorithm, SBHashFunction.TElHashFunction HashFunc)
    {
        byte[] Tmp = null;
        int L = 0;

        try 
        {
            if (Response == null)
            {
                return;
            }
            L = 0;
            Response.SaveFull(ref Tmp, 0, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            Response.SaveFull(ref Tmp, 0, ref L);
            SBUtils.__Global.SetLength(ref Tmp, L);
            FDigestAlgorithm = ADigestAlgorithm;
            // Reset is needed because HashFunc may be reused; without it earlier input would be
            // mixed into this digest.
            HashFunc.Reset();
            HashFunc.Update(Tmp, 0, L);
            FDigestValue = HashFunc.Finish();
            this.OCSPId.ProducedAt = Response.ProducedAt;
            // The key hash is used when the response has one and either ResponderIdByKey is set or
            // the responder has no name entries. Example: by key true, 2 name entries, 20-byte
            // hash: ByKey is set. By key false, 2 name entries: nothing is set. By key false, 0
            // names, 20-byte hash: ByKey is set. Otherwise ResponderId keeps its current value.
            if (!((Response.ResponderID.Name.Count > 0) && (!(ResponderIdByKey) || (((Response.ResponderID.SHA1KeyHash == null) ? 0 : ((System.Array)Response.ResponderID.SHA1KeyHash).Length) == 0))))
            {
                if ((((Response.ResponderID.SHA1KeyHash == null) ? 0 : ((System.Array)Response.ResponderID.SHA1KeyHash).Length) > 0) && (ResponderIdByKey || (Response.ResponderID.Name.Count == 0)))
                {
                    // The hash is cloned so the stored id holds its own array instead of the
                    // response's buffer.
                    this.OCSPId.ResponderId.ByKey = SBBufferUtils.__Global.CloneArray(Response.ResponderID.SHA1KeyHash);
                }
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseArray(ref Tmp);
        }
    }

    public int DigestAlgorithm
    {
        get { return FDigestAlgorithm; }
        set { FDigestAlgorithm = (int)value; }
        
    }

    public byte[] DigestValue
    {
        get { return FDigestValue; }
        set { FDigestValue = (byte[])value; }
        
    }

    public TElJAdESOCSPId OCSPId
    {
        get { return FOCSPId; }
        
    }



}

public class TElJAdESSigPolicyQualifier : TElJAdESBaseObject
{
    
    /// <summary>
    /// The three qualifier parts are owned here; the two nested objects are created once and reset
    /// in place by Clear.
    /// </summary>
    internal TElJAdESObjectId FSPDocumentSpec;
    internal TElJAdESSPUserNotice FSPUserNotice;
    internal string FSPURI;
    public TElJAdESSigPolicyQualifier() : base()
    {
        FSPDocumentSpec = new TElJAdESObjectId();
        FSPUserNotice = new TElJAdESSPUserNotice();
        FSPURI = SBStrUtils.__Global.EmptyString;
    }

    public override void Destroy()
    {
        object o0 = null;
        object o1 = null;

        o0 = FSPDocumentSpec;
        SBUtils.__Global.FreeAndNil(ref o0);
        FSPDocumentSpec = (TElJAdESObjectId)o0;
        o1 = FSPUserNotice;
        SBUtils.__Global.FreeAndNil(ref o1);
        FSPUserNotice = (TElJAdESSPUserNotice)o1;
        SBUtils.__Global.ReleaseString(ref FSPURI);
        base.Destroy();
    }

    public override void Clear()
    {
        FSPDocumentSpec.Clear();
        FSPUserNotice.Clear();
        FSPURI = SBStrUtils.__Global.EmptyString;
    }

    /// <summary>
    /// Empty only when the user notice, the document spec and the URI are all empty.
    /// </summary>
    public override bool IsEmpty()
    {
        bool Result;
        Result = (FSPUserNotice.IsEmpty() && FSPDocumentSpec.IsEmpty() && SBStrUtils.__Global.StringIsEmpty(FSPURI));
        return Result;
    }

    public override void LoadFromJSON(TElJsonObject JSON, short Version)
    {
        TElJsonObject Obj = default(TElJsonObject);

        Clear();
        if (JSON == null)
        {
            throw new EElJAdESError(738565, "No JSON object available.");
        }
        // spUserNotice and spDSpec are optional nested objects; when either is absent its part
        // stays cleared.
        Obj = JSON.GetObjectIfExists("spUserNotice");
        if (Obj != null)
        {
            FSPUserNotice.LoadFromJSON(Obj, Version);
        }
        FSPURI = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "spURI", SBStrUtils.__Global.EmptyString)));
        Obj = JSON.GetObjectIfExists("spDSpec");
        if (Obj != null)
        {
            FSPDocumentSpec.LoadFromJSON(Obj, Version);
        }
    }

    public override TElJsonObject SaveToJSON(short Version)
    {
        TElJsonObject Result = default(TElJsonObject);
        Result = new TElJsonObject();
        if (!FSPUserNotice.IsEmpty())
        {
            Result.SetValue("spUserNotice", FSPUserNotice.SaveToJSON(Version));
        }
        // spURI is always passed to the writer, unlike the nested objects, which are skipped when
        // empty.
        SBJWCrypto.__Global.SaveStringToJSON(Result, "spURI", FSPURI);
        if (!FSPDocumentSpec.IsEmpty())
        {
            Result.SetValue("spDSpec", FSPDocumentSpec.SaveToJSON(Version));
        }
        return Result;
    }

    public TElJAdESObjectId SPDocumentSpec
    {
        get { return FSPDocumentSpec; }
        
    }

    public TElJAdESSPUserNotice SPUserNotice
    {
        get { return FSPUserNotice; }
        
    }

    public string SPURI
    {
        get { return ((string)(FSPURI)); }
        set { FSPURI = value; }
        
    }




}

}


namespace SBJAdES
{

using SBSharedResource;
using SBBaseClasses;
using SBConstants;
using SBASN1;
using SBUtils;
using SBStrUtils;
using SBCustomCertStorage;
using SBX509;
using SBLists;
using SBRDN;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBJSON;
using SBJWCrypto;



// Type declarations

public class TElJAdESSigningCertInfo : TSBDisposableBase
{
    
    /// <summary>
    /// Certificates decoded from the x5c array, held in a memory storage owned by this object.
    /// </summary>
    internal TElCustomCertStorage FCertificates;
    internal TElRelativeDistinguishedName FIssuerRDN;
    internal byte[] FSerialNumber;
    /// <summary>
    /// FDigestValues and FDigestAlgorithms are parallel: entry i of each describes the same digest,
    /// and AddDigest is the only method here that grows them.
    /// </summary>
    internal TElByteArrayList FDigestValues;
    internal int[] FDigestAlgorithms;
    internal string FKeyId;
    internal string FURL;
    /// <summary>
    /// Bit set describing what LoadFromJSON found: 1 certificates, 2 digests, 4 issuer and serial
    /// parsed from kid, 8 kid kept as a plain id, 16 URL.
    /// </summary>
    internal short FIncluded;
    /// <summary>
    /// Checks the index against the algorithm array's length, a null array counting as zero, and
    /// raises EElJAdESError instead of an array exception.
    /// </summary>
    internal int GetDigestAlgorithm(int Index)
    {
        int Result;
        if ((Index >= 0) && (Index < ((FDigestAlgorithms == null) ? 0 : ((System.Array)FDigestAlgorithms).Length)))
        {
            Result = FDigestAlgorithms[Index];
        }
        else
        {
            throw new SBJAdESCore.EElJAdESError(738563, "Index out of bounds ({0}).", Index);
        }
        return Result;
    }

    internal int GetDigestCount()
    {
        int Result;
        Result = FDigestValues.Count;
        return Result;
    }

    /// <summary>
    /// Checks the index against the digest list's count; an index outside the list raises
    /// EElJAdESError carrying that index.
    /// </summary>
    internal byte[] GetDigestValue(int Index)
    {
        byte[] Result;
        if ((Index >= 0) && (Index < FDigestValues.Count))
        {
            Result = FDigestValues[(int)Index];
        }
        else
        {
            throw new SBJAdESCore.EElJAdESError(738563, "Index out of bounds ({0}).", Index);
        }
        return Result;
    }

    public TElJAdESSigningCertInfo() : base()
    {
        FCertificates = new TElMemoryCertStorage(null);
        FIssuerRDN = new TElRelativeDistinguishedName();
        FSerialNumber = SBUtils.__Global.EmptyArray();
        FDigestValues = new TElByteArrayList();
        SBUtils.__Global.SetLength(ref FDigestAlgorithms, 0);
        FKeyId = SBStrUtils.__Global.EmptyString;
        FURL = SBStrUtils.__Global.EmptyString;
        FIncluded = 0;
    }

    public override void Destroy()
    {
        object o0 = null;
        object o1 = null;
        object o2 = null;

        o0 = FCertificates;
        SBUtils.__Global.FreeAndNil(ref o0);
        FCertificates = (TElCustomCertStorage)o0;
        o1 = FIssuerRDN;
        SBUtils.__Global.FreeAndNil(ref o1);
        FIssuerRDN = (TElRelativeDistinguishedName)o1;
        SBUtils.__Global.ReleaseArray(ref FSerialNumber);
        o2 = FDigestValues;
        SBUtils.__Global.FreeAndNil(ref o2);
        FDigestValues = (TElByteArrayList)o2;
        SBUtils.__Global.SetLength(ref FDigestAlgorithms, 0);
        SBUtils.__Global.ReleaseString(ref FKeyId);
        SBUtils.__Global.ReleaseString(ref FURL);
        base.Destroy();
    }

    /// <summary>
    /// Reads signing-certificate fields from a JSON header object. Only FIncluded is reset at the
    /// start, so digests and certificates from a previous call are kept and new ones are added
    /// after them.
    /// </summary>
    public void LoadFromJSON(TElJsonObject JSON)
    {
        TElJsonObject O = default(TElJsonObject);
        TElJsonArray A = default(TElJsonArray);
        byte[] B = null;
        int Alg = 0;
        int I = 0;
        TElX509Certificate C = default(TElX509Certificate);

        FIncluded = 0;
        if (JSON == null)
        {
            throw new SBJAdESCore.EElJAdESError(738565, "No JSON object available.");
        }
        FKeyId = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "kid", SBStrUtils.__Global.EmptyString)));
        FURL = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "x5u", SBStrUtils.__Global.EmptyString)));
        // The x5t and x5t#S256 values are added only when non-empty, with the constants 28929 and
        // 28932 as their algorithms.
        B = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "x5t", false);
        if (((B == null) ? 0 : ((System.Array)B).Length) > 0)
        {
            AddDigest(28929, B);
        }
        B = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "x5t#S256", false);
        if (((B == null) ? 0 : ((System.Array)B).Length) > 0)
        {
            AddDigest(28932, B);
        }
        // Unlike x5t and x5t#S256, the x5t#o and sigX5ts digests are added whatever the length of
        // digVal, and their algorithm comes from the digAlg string.
        O = JSON.GetObjectIfExists("x5t#o");
        if (O != null)
        {
            Alg = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(O, "digAlg", SBStrUtils.__Global.EmptyString));
            B = SBJWCrypto.__Global.GetJSONByteArrayUrl(O, "digVal", false);
            AddDigest(Alg, B);
        }
        A = JSON.GetArrayIfExists("sigX5ts");
        if (A != null)
        {
            // Each array element is read as an object holding digAlg and digVal; every element
            // adds one entry to both parallel lists.
            for (I = 0; I <= ((int)A.Length - 1); I++)
            {
                Alg = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(SBJWCrypto.__Global.GetJSONValueIfExists(A.GetObject(I), "digAlg", SBStrUtils.__Global.EmptyString));
                B = SBJWCrypto.__Global.GetJSONByteArrayUrl(A.GetObject(I), "digVal", false);
                AddDigest(Alg, B);
            }
        }
        A = JSON.GetArrayIfExists("x5c");
        if (A != null)
        {
            for (I = 0; I <= ((int)A.Length - 1); I++)
            {
                // x5c entries are decoded as Base64 URL strings; entries that decode to no bytes
                // are skipped.
                B = SBJWCrypto.__Global.Base64UrlDecodeBytes(A.GetStringValue(I));
                if (((B == null) ? 0 : ((System.Array)B).Length) > 0)
                {
                    C = new TElX509Certificate(null);
                    try 
                    {
                        C.LoadFromBuffer(B);
                        FCertificates.Add(C, false);
                    }
                    finally
                    {
                        // The local certificate is freed and the decoded bytes released after
                        // every entry, whether loading and adding succeeded or threw.
                        object o0 = null;

                        o0 = C;
                        SBUtils.__Global.FreeAndNil(ref o0);
                        C = (TElX509Certificate)o0;
                        SBUtils.__Global.ReleaseArray(ref B);
                    }
                }
            }
        }
        if (!SBStrUtils.__Global.StringIsEmpty(FKeyId))
        {
            try 
            {
                // kid is Base64-decoded and parsed as issuer and serial number; when either part
                // is found, the kid text is cleared and bit 4 is set. Example: a kid giving an
                // issuer with 3 entries empties FKeyId, so the kid check below does not set bit 8.
                FSerialNumber = __Global.LoadIssuerSerialFromBuffer(SBEncoding.__Global.Base64DecodeArray(FKeyId), FIssuerRDN);
                if ((FIssuerRDN.Count > 0) || (((FSerialNumber == null) ? 0 : ((System.Array)FSerialNumber).Length) > 0))
                {
                    FKeyId = SBStrUtils.__Global.EmptyString;
                    FIncluded = ((short)(((int)(FIncluded) | 4)));
                }
            }
            catch (System.Exception E)
            {
                // A parse failure is rethrown only when DefaultExceptionHandler returns true;
                // otherwise it is swallowed, FKeyId stays as read and bit 8 is set below.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                {
                    throw ;
                }
            }

        }
        // These checks must run after the kid parsing above, because that step may empty FKeyId
        // and so decide between bit 4 and bit 8.
        if (!SBStrUtils.__Global.StringIsEmpty(FURL))
        {
            FIncluded = ((short)(((int)(FIncluded) | 16)));
        }
        if (!SBStrUtils.__Global.StringIsEmpty(FKeyId))
        {
            FIncluded = ((short)(((int)(FIncluded) | 8)));
        }
        if (FCertificates.Count > 0)
        {
            FIncluded = ((short)(((int)(FIncluded) | 1)));
        }
        if (FDigestValues.Count > 0)
        {
            FIncluded = ((short)(((int)(FIncluded) | 2)));
        }
    }

    public short Included
    {
        get { return FIncluded; }
        
    }

    public TElCustomCertStorage Certificates
    {
        get { return FCertificates; }
        
    }

    public string KeyId
    {
        get { return ((string)(FKeyId)); }
        
    }

    public TElRelativeDistinguishedName IssuerRDN
    {
        get { return FIssuerRDN; }
        
    }

    public byte[] SerialNumber
    {
        get { return FSerialNumber; }
        
    }

    /// <summary>
    /// Count of the digest list; the algorithm array has the same length because both are filled
    /// only through AddDigest.
    /// </summary>
    public int DigestCount
    {
        get { return GetDigestCount(); }
        
    }

    /// <summary>
    /// Indexer published under the name DigestValues; it shares GetDigestValue's bounds check.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("DigestValues")]
    public byte[] this[int Index]
    {
        get { return GetDigestValue(Index); }
        
    }

    /// <summary>
    /// Pairs with the DigestValues indexer: the same index gives the algorithm of that digest.
    /// </summary>
    public int get_DigestAlgorithms(int Index)
    {
        int result = 0;
        result = GetDigestAlgorithm(Index);
        return result;
    }

    public string URL
    {
        get { return ((string)(FURL)); }
        
    }

    /// <summary>
    /// Appends one algorithm and one value at the same index. Example: with 2 entries, the array
    /// grows to length 3, the algorithm goes to index 2 and the value is added as the list's third
    /// item.
    /// </summary>
    internal void AddDigest(int Alg, byte[] Value)
    {
        int I = 0;

        I = ((FDigestAlgorithms == null) ? 0 : ((System.Array)FDigestAlgorithms).Length);
        SBUtils.__Global.SetLength(ref FDigestAlgorithms, I + 1);
        FDigestAlgorithms[(int)I] = Alg;
        FDigestValues.Add(Value);
    }



}

}


namespace SBJAdESCore
{

using SBSharedResource;
using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBJSON;



// Type declarations

public class TElJAdESSigProductionPlace : TElJAdESBaseObject
{
    
    internal string FAddressCountry;
    internal string FAddressLocality;
    internal string FAddressRegion;
    internal string FPostOfficeBoxNumber;
    internal string FPostalCode;
    internal string FStreetAddress;
    public TElJAdESSigProductionPlace() : base()
    {
        FAddressCountry = SBStrUtils.__Global.EmptyString;
        FAddressLocality = SBStrUtils.__Global.EmptyString;
        FAddressRegion = SBStrUtils.__Global.EmptyString;
        FPostOfficeBoxNumber = SBStrUtils.__Global.EmptyString;
        FPostalCode = SBStrUtils.__Global.EmptyString;
        FStreetAddress = SBStrUtils.__Global.EmptyString;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseString(ref FAddressCountry);
        SBUtils.__Global.ReleaseString(ref FAddressLocality);
        SBUtils.__Global.ReleaseString(ref FAddressRegion);
        SBUtils.__Global.ReleaseString(ref FPostOfficeBoxNumber);
        SBUtils.__Global.ReleaseString(ref FPostalCode);
        SBUtils.__Global.ReleaseString(ref FStreetAddress);
        base.Destroy();
    }

    public override void Clear()
    {
        FAddressCountry = SBStrUtils.__Global.EmptyString;
        FAddressLocality = SBStrUtils.__Global.EmptyString;
        FAddressRegion = SBStrUtils.__Global.EmptyString;
        FPostOfficeBoxNumber = SBStrUtils.__Global.EmptyString;
        FPostalCode = SBStrUtils.__Global.EmptyString;
        FStreetAddress = SBStrUtils.__Global.EmptyString;
    }

    /// <summary>
    /// Empty only when all six address parts are empty; any single field makes the place non-empty.
    /// </summary>
    public override bool IsEmpty()
    {
        bool Result;
        Result = (SBStrUtils.__Global.StringIsEmpty(FStreetAddress) && SBStrUtils.__Global.StringIsEmpty(FPostalCode) && SBStrUtils.__Global.StringIsEmpty(FPostOfficeBoxNumber) && SBStrUtils.__Global.StringIsEmpty(FAddressRegion) && SBStrUtils.__Global.StringIsEmpty(FAddressLocality) && SBStrUtils.__Global.StringIsEmpty(FAddressCountry));
        return Result;
    }

    /// <summary>
    /// Each of the six address keys is optional, and a missing key leaves that field as the empty
    /// string set by Clear.
    /// </summary>
    public override void LoadFromJSON(TElJsonObject JSON, short Version)
    {
        Clear();
        if (JSON == null)
        {
            throw new EElJAdESError(738565, "No JSON object available.");
        }
        FAddressCountry = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "addressCountry", SBStrUtils.__Global.EmptyString)));
        FAddressLocality = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "addressLocality", SBStrUtils.__Global.EmptyString)));
        FAddressRegion = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "addressRegion", SBStrUtils.__Global.EmptyString)));
        FPostOfficeBoxNumber = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "postOfficeBoxNumber", SBStrUtils.__Global.EmptyString)));
        FPostalCode = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "postalCode", SBStrUtils.__Global.EmptyString)));
        FStreetAddress = ((string)(SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "streetAddress", SBStrUtils.__Global.EmptyString)));
    }

    /// <summary>
    /// All six fields are passed to the writer on every save, including empty ones.
    /// </summary>
    public override TElJsonObject SaveToJSON(short Version)
    {
        TElJsonObject Result = default(TElJsonObject);
        Result = new TElJsonObject();
        SBJWCrypto.__Global.SaveStringToJSON(Result, "addressCountry", FAddressCountry);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "addressLocality", FAddressLocality);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "addressRegion", FAddressRegion);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "postOfficeBoxNumber", FPostOfficeBoxNumber);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "postalCode", FPostalCode);
        SBJWCrypto.__Global.SaveStringToJSON(Result, "streetAddress", FStreetAddress);
        return Result;
    }

    public string AddressCountry
    {
        get { return ((string)(FAddressCountry)); }
        set { FAddressCountry = value; }
        
    }

    public string AddressLocality
    {
        get { return ((string)(FAddressLocality)); }
        set { FAddressLocality = value; }
        
    }

    public string AddressRegion
    {
        get { return ((string)(FAddressRegion)); }
        set { FAddressRegion = value; }
        
    }

    public string PostOfficeBoxNumber
    {
        get { return ((string)(FPostOfficeBoxNumber)); }
        set { FPostOfficeBoxNumber = value; }
        
    }

    public string PostalCode
    {
        get { return ((string)(FPostalCode)); }
        set { FPostalCode = value; }
        
    }

    public string StreetAddress
    {
        get { return ((string)(FStreetAddress)); }
        set { FStreetAddress = value; }
        
    }



}

}
