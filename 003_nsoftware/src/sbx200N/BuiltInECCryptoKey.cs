/*
 * Holds an elliptic-curve key for the built-in provider: the curve's domain parameters, the public
 * point as separate x and y coordinates plus a cached encoding, and the secret scalar. Most paths
 * go through GetKeyProp and SetKeyProp, which map property-id byte arrays onto those fields, so
 * Generate, the import methods and the export methods read and write key state through them. A
 * standard-format option wraps key data in a DER SEQUENCE holding an EC algorithm identifier and
 * an OCTET STRING, built and parsed with the ASN.1 tree classes. Validity is computed once and
 * cached in two flags that the mutating methods clear. Buffer-producing calls use a two-pass
 * pattern: learn the size, allocate, then call again to fill.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBUtils;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBConstants;
using SBStrUtils;
using SBECDSA;
using SBECCommon;
using SBTypes;

namespace sbx200N
{
    /// <summary>
    /// Key object created through ECKeyMetaClass or Clone. It owns domainParameters and the byte
    /// arrays below and releases them in Destroy. The flags publicKeySet and secretKeySet, not the
    /// array lengths alone, decide whether GetKeyProp hands out Q or D.
    /// </summary>
    internal sealed class BuiltInECCryptoKey : TElBuiltInCryptoKey
    {
        /// <summary>
        /// Set when both coordinates are non-empty, or in raw point format when a raw Q buffer was
        /// stored. GetIsPublic also requires the domain check to pass.
        /// </summary>
        internal bool publicKeySet;
        
        /// <summary>
        /// Set by Generate, by ImportSecret, or when SetKeyProp receives a non-empty D. ClearSecret
        /// and Reset turn it off.
        /// </summary>
        internal bool secretKeySet;
        
        /// <summary>
        /// X coordinate of the public point as produced by BufferToPoint or key generation. It
        /// stays empty in raw point format.
        /// </summary>
        internal byte[] qx;
        
        internal byte[] qy;
        
        /// <summary>
        /// Cached encoded public point. GetKeyProp(Q) returns it when non-empty and fills it after
        /// encoding. Setting QX or QY empties it so the next read re-encodes. In raw point format
        /// it is the only copy of the point.
        /// </summary>
        internal byte[] qBuffer;
        
        internal byte[] secretValue;
        
        /// <summary>
        /// Created in the constructor and freed in Destroy. Reset clears its contents but keeps the
        /// same instance.
        /// </summary>
        internal TElECDomainParameters domainParameters;
        
        /// <summary>
        /// Together with hybridPoints, chooses the encoding that PointToBuffer uses for Q and the
        /// base point. SetKeyProp(Q) also sets them from the first byte of the incoming point.
        /// </summary>
        internal bool compressPoints;
        
        internal bool hybridPoints;
        
        /// <summary>
        /// Set only by ApplyAlgorithmIdentifier. CreateAlgorithmIdentifier gives it precedence over
        /// specifiedCurve. When neither is set, the identifier names the curve by OID.
        /// </summary>
        internal bool implicitCurve;
        
        internal bool specifiedCurve;
        
        /// <summary>
        /// When true, SetKeyProp(Q) stores the point bytes without decoding them. Coordinate checks
        /// in GetIsValid and the strict key validation are then skipped.
        /// </summary>
        internal bool rawPointFormat;
        
        /// <summary>
        /// Adds a full ValidateKey call to GetIsValid after the basic checks pass.
        /// </summary>
        internal bool strictValidation;
        
        /// <summary>
        /// Hash identifier carried in the algorithm identifier. Read from and written as an OID
        /// through the HASH_ALGORITHM property.
        /// </summary>
        internal int hashAlgorithm;
        
        /// <summary>
        /// validityChecked and cachedValidity form the memo used by GetIsValid. Every path that
        /// changes key material or curve data resets both to false.
        /// </summary>
        internal bool validityChecked;
        
        internal bool cachedValidity;

        /// <summary>
        /// Shared gate used by GetIsPublic, GetIsSecret, GetIsValid and Generate. If the domain
        /// check fails, a key with stored material still reports itself as neither public nor
        /// secret.
        /// </summary>
        internal bool CheckDomain() => domainParameters.Check();
        
        /// <summary>
        /// True only when a public point is present and the domain parameters pass their own check.
        /// </summary>
        protected internal override bool GetIsPublic()
        {
            BuiltInECCryptoKey key = this;
            return publicKeySet && key.CheckDomain();
        }
        
        /// <summary>
        /// Mirrors GetIsPublic for the secret scalar.
        /// </summary>
        protected internal override bool GetIsSecret()
        {
            BuiltInECCryptoKey key = this;
            return secretKeySet && key.CheckDomain();
        }
        
        protected internal override bool GetIsExportable() => true;
        
        protected internal override bool GetIsPersistent() => false;
        
        /// <summary>
        /// Returns the cached answer when one exists. Otherwise it checks in order: the domain, the
        /// coordinates (unless in raw format), the secret if one is flagged, and then the optional
        /// strict validation. It stores the result before returning. For example, a key with only a
        /// secret set and a valid domain passes on the secret-length test alone.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            BuiltInECCryptoKey key = this;
            bool valid;
            if (validityChecked)
                valid = cachedValidity;
            else
            {
                valid = key.CheckDomain();
                if (valid)
                {
                    // In raw point format qx and qy are empty by design, so the coordinate test is
                    // skipped there rather than failing the key.
                    if (publicKeySet && !rawPointFormat)
                        valid = (((SBUtils.__Global.Length(qx) > 0) && SBUtils.__Global.Length(qy) > 0));
                    if (secretKeySet)
                        valid = valid && (SBUtils.__Global.Length(secretValue) > 0);
                    // The expensive strict check runs only when the cheaper tests already passed,
                    // and only when coordinates exist to check.
                    if (valid && strictValidation && !rawPointFormat)
                        valid = valid && SBECCommon.__Global.ValidateKey(domainParameters, secretValue, qx, qy);
                }
                // The memo stays valid until a mutator resets validityChecked. Code that changes
                // fields directly must also clear it.
                cachedValidity = valid;
                validityChecked = true;
            }
            
            return valid;
        }
        
        /// <summary>
        /// Equals and Matches compare this value first and return false when two keys differ in it.
        /// </summary>
        protected internal override int GetAlgorithm() => 29701;
        
        protected internal override TElCustomCryptoKeyContainer GetKeyContainer() => null;
        
        /// <summary>
        /// Reports the subgroup size, not the field size. Callers asking for key length get the
        /// order's bit count.
        /// </summary>
        protected internal override int GetBits() => domainParameters.SubgroupBits;
        
        /// <summary>
        /// Builds a new identifier from the current flags and domain values. The caller owns it and
        /// must free it, as EstimateAlgorithmIdentifierSize and SaveAlgorithmIdentifier do in their
        /// finally blocks. Throws when the field type is neither of the two supported values.
        /// </summary>
        protected internal TElECAlgorithmIdentifier CreateAlgorithmIdentifier()
        {
            TElECAlgorithmIdentifier algId = new TElECAlgorithmIdentifier();
            
            algId.CompressPoints = compressPoints;
            algId.HybridPoints = hybridPoints;
            algId.FieldType = domainParameters.FieldType;
            
            // 24577 and 24578 are the values SetKeyProp assigns for the FP and F2M field-type
            // OIDs. The first carries the modulus P, the second carries M and K1 to K4.
            if (algId.FieldType == 24577)
                algId.P = domainParameters.P;
            else if (algId.FieldType == 24578)
            {
                algId.M = domainParameters.M;
                algId.K1 = domainParameters.K1;
                algId.K2 = domainParameters.K2;
                algId.K3 = domainParameters.K3;
                algId.K4 = domainParameters.K4;
            }
            else
                throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
            
            algId.Curve = domainParameters.CurveOID;
            // Read through GetKeyProp so the base point is encoded with the current compressPoints
            // and hybridPoints flags. It comes back empty when X or Y is missing.
            byte[] basePoint = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP);
            algId.Base = basePoint;
            algId.X = domainParameters.X;
            algId.Y = domainParameters.Y;
            algId.A = domainParameters.A;
            algId.B = domainParameters.B;
            algId.N = domainParameters.N;
            algId.H = domainParameters.H;
            algId.Seed = domainParameters.Seed;
            
            // Implicit takes precedence over specified. With neither set, both flags go out false
            // and the identifier relies on the curve OID set above.
            if (implicitCurve)
            {
                algId.ImplicitCurve = true;
                algId.SpecifiedCurve = false;
            }
            else
            {
                if (specifiedCurve)
                {
                    algId.SpecifiedCurve = true;
                    algId.ImplicitCurve = false;
                }
                else
                {
                    algId.ImplicitCurve = false;
                    algId.SpecifiedCurve = false;
                }
            }
            
            algId.HashAlgorithm = hashAlgorithm;
            
            return algId;
        }
        
        /// <summary>
        /// Reverse of CreateAlgorithmIdentifier. It first resets the curve-form flags, takes the
        /// hash algorithm and clears the validity memo. Then it follows one of three branches.
        /// Implicit returns early and leaves domain values untouched. Specified copies the explicit
        /// parameters. Otherwise only the curve OID is taken.
        /// </summary>
        protected internal void ApplyAlgorithmIdentifier(TElECAlgorithmIdentifier algId)
        {
            implicitCurve = false;
            specifiedCurve = false;
            hashAlgorithm = algId.HashAlgorithm;
            validityChecked = false;
            cachedValidity = false;
            
            if (algId.ImplicitCurve)
            {
                implicitCurve = true;
                return;
            }
            
            if (algId.SpecifiedCurve)
            {
                specifiedCurve = true;
                compressPoints = algId.CompressPoints;
                hybridPoints = algId.HybridPoints;
                // Throws after hashAlgorithm and the flags were already changed, so a rejected
                // identifier can leave the key partly updated.
                domainParameters.FieldType = algId.FieldType;
                
                if (algId.FieldType == 24577)
                    domainParameters.P = algId.P;
                else if (algId.FieldType == 24578)
                {
                    domainParameters.M = algId.M;
                    domainParameters.K1 = algId.K1;
                    domainParameters.K2 = algId.K2;
                    domainParameters.K3 = algId.K3;
                    domainParameters.K4 = algId.K4;
                }
                else
                    throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                
                domainParameters.N = algId.N;
                domainParameters.H = algId.H;
                domainParameters.A = algId.A;
                domainParameters.B = algId.B;
                // X and Y are not copied directly. SetKeyProp decodes the encoded base point
                // against domainParameters, so it runs after the field and coefficients above are
                // in place.
                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, algId.Base);
                domainParameters.Seed = algId.Seed;
            }
            else
                domainParameters.CurveOID = algId.Curve;
        }
        
        /// <summary>
        /// Used by the export methods when the caller passes size 0 to ask for a buffer size. The
        /// temporary identifier is freed even if estimation throws.
        /// </summary>
        protected internal int EstimateAlgorithmIdentifierSize()
        {
            BuiltInECCryptoKey key = this;
            TElECAlgorithmIdentifier algId = key.CreateAlgorithmIdentifier();
            try
            {
                return algId.EstimateOutputSize();
            }
            finally
            {
                object obj = algId;
                SBUtils.__Global.FreeAndNil(ref obj);
                algId = (TElECAlgorithmIdentifier) (obj);
            }
            
        }
        
        /// <summary>
        /// Returns the DER encoding of the current algorithm identifier. SaveToBuffer is called
        /// first with an empty buffer to learn the size. The buffer is then sized, written by a
        /// second call, and trimmed to the length actually written.
        /// </summary>
        protected internal byte[] SaveAlgorithmIdentifier()
        {
            BuiltInECCryptoKey key = this;
            TElECAlgorithmIdentifier algId = key.CreateAlgorithmIdentifier();
            int size;
            byte[] buffer = default(byte[]);
            try
            {
                size = 0;
                algId.SaveToBuffer(ref buffer, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                algId.SaveToBuffer(ref buffer, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
            }
            finally
            {
                object obj = algId;
                SBUtils.__Global.FreeAndNil(ref obj);
                algId = (TElECAlgorithmIdentifier) (obj);
            }
            
            return buffer;
        }
        
        public BuiltInECCryptoKey(TElCustomCryptoProvider provider) : base(provider)
        {
            // Must exist before Reset runs, because Reset calls domainParameters.Reset.
            domainParameters = new TElECDomainParameters();
            Reset();
        }
        
        /// <summary>
        /// Frees the owned domain parameters and releases the key arrays before the base class
        /// tears down.
        /// </summary>
        public override void Destroy()
        {
            object obj = domainParameters;
            SBUtils.__Global.FreeAndNil(ref obj);
            domainParameters = (TElECDomainParameters) (obj);
            SBUtils.__Global.ReleaseArray(ref qx);
            SBUtils.__Global.ReleaseArray(ref qy);
            SBUtils.__Global.ReleaseArray(ref qBuffer);
            SBUtils.__Global.ReleaseArray(ref secretValue);
            base.Destroy();
        }
        
        /// <summary>
        /// Clears key material, curve data and the format flags. compressPoints, hybridPoints,
        /// strictValidation and hashAlgorithm keep their values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            publicKeySet = false;
            secretKeySet = false;
            domainParameters.Reset();
            SBUtils.__Global.SetLength(ref secretValue, 0);
            SBUtils.__Global.SetLength(ref qx, 0);
            SBUtils.__Global.SetLength(ref qy, 0);
            SBUtils.__Global.SetLength(ref qBuffer, 0);
            implicitCurve = false;
            specifiedCurve = false;
            rawPointFormat = false;
            validityChecked = false;
            cachedValidity = false;
        }
        
        /// <summary>
        /// Applies any supplied properties first, so a curve can be chosen in the same call. It
        /// then creates a fresh secret and public point on the current domain. The generator is
        /// called twice: once with empty arrays to learn dSize, qxSize and qySize, and again after
        /// sizing them. Only the second call's result is checked.
        /// </summary>
        public override void Generate(int bits, TElCPParameters parameters = null, TSBProgressFunc progressFunc = null, object data = null)
        {
            BuiltInECCryptoKey key = this;
            int qxSize = 0;
            int qySize = 0;
            
            if (parameters != null)
            {
                int last = parameters.Count - 1;
                for (int index = 0; (index <= last); index++)
                    SetKeyProp(parameters.get_OIDs(index), parameters[index]);
            }
            
            // Flags drop before the domain check, so a failed check or failed generation leaves
            // the key with neither half marked present.
            publicKeySet = false;
            secretKeySet = false;
            validityChecked = false;
            cachedValidity = false;
            if (!key.CheckDomain())
                throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
            
            bool useExternal;
            // External generation is chosen only for a built-in provider whose options ask for
            // platform generation. Either the platform must support it, or rollback to built-in
            // generation must be off. For example, if platform generation is requested,
            // unsupported, and rollback is on, this yields false and the built-in generator runs.
            if (FCryptoProvider is TElBuiltInCryptoProvider)
                useExternal = ((((TElBuiltInCryptoProvider) (FCryptoProvider)).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && (SBECDSA.__Global.ExternalGenerationSupported() || !((((TElBuiltInCryptoProvider) (FCryptoProvider)).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration)));
            else
                useExternal = false;
            
            int dSize = 0;
            if (useExternal)
                SBECDSA.__Global.ExternalGenerateEx(domainParameters.A, domainParameters.B, domainParameters.X, domainParameters.Y, domainParameters.N, domainParameters.P, domainParameters.Curve, domainParameters.CurveOID, domainParameters.FieldType, domainParameters.Field, ref secretValue, ref dSize, ref qx, ref qxSize, ref qy, ref qySize);
            else
                SBECDSA.__Global.GenerateEx(domainParameters.A, domainParameters.B, domainParameters.X, domainParameters.Y, domainParameters.N, domainParameters.P, domainParameters.FieldType, domainParameters.Field, ref secretValue, ref dSize, ref qx, ref qxSize, ref qy, ref qySize);
            
            SBUtils.__Global.SetLength(ref secretValue, dSize);
            SBUtils.__Global.SetLength(ref qx, qxSize);
            SBUtils.__Global.SetLength(ref qy, qySize);
            bool generated;
            if (useExternal)
                generated = SBECDSA.__Global.ExternalGenerateEx(domainParameters.A, domainParameters.B, domainParameters.X, domainParameters.Y, domainParameters.N, domainParameters.P, domainParameters.Curve, domainParameters.CurveOID, domainParameters.FieldType, domainParameters.Field, ref secretValue, ref dSize, ref qx, ref qxSize, ref qy, ref qySize);
            else
                generated = SBECDSA.__Global.GenerateEx(domainParameters.A, domainParameters.B, domainParameters.X, domainParameters.Y, domainParameters.N, domainParameters.P, domainParameters.FieldType, domainParameters.Field, ref secretValue, ref dSize, ref qx, ref qxSize, ref qy, ref qySize);
            
            // On failure the key keeps publicKeySet and secretKeySet false, so it reports neither
            // public nor secret.
            if (!generated)
                throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
            
            SBUtils.__Global.SetLength(ref secretValue, dSize);
            SBUtils.__Global.SetLength(ref qx, qxSize);
            SBUtils.__Global.SetLength(ref qy, qySize);
            // Any cached encoding belongs to the previous point, so it is emptied and
            // GetKeyProp(Q) re-encodes from the new coordinates.
            SBUtils.__Global.SetLength(ref qBuffer, 0);
            publicKeySet = true;
            secretKeySet = true;
        }
        
        /// <summary>
        /// Replaces the public point. In standard format the input is a DER SEQUENCE holding an
        /// algorithm-identifier SEQUENCE and an OCTET STRING with the encoded point. The identifier
        /// is applied before the point is stored, so decoding uses the curve it describes.
        /// Otherwise the input bytes are the encoded point itself.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
        {
            BuiltInECCryptoKey key = this;
            byte[] point = null;
            try
            {
                if (parameters != null)
                {
                    int last = parameters.Count - 1;
                    for (int index = 0; (index <= last); index++)
                        SetKeyProp(parameters.get_OIDs(index), parameters[index]);
                }
                
                // Properties from parameters are applied before clearing, so curve settings
                // survive. Only the old point is removed.
                ClearPublic();
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
                    TElECAlgorithmIdentifier algId;
                    object obj;
                    try
                    {
                        if (!tag.LoadFromBuffer(buffer, startIndex, count))
                        {
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        
                        // Accepts exactly one top-level constructed SEQUENCE (tag 48) with two
                        // children: a constructed SEQUENCE for the identifier and a primitive
                        // OCTET STRING (tag 4) for the point. Any other shape is rejected.
                        if ((((tag.Count != 1) || !tag.GetField(0).CheckType(48, true)) || ((((TElASN1ConstrainedTag) (tag.GetField(0))).Count != 2) || !((TElASN1ConstrainedTag) (tag.GetField(0))).GetField(0).CheckType(48, true)) || !((TElASN1ConstrainedTag) (tag.GetField(0))).GetField(1).CheckType(4, false)))
                        {
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        
                        point = ((TElASN1SimpleTag) (((TElASN1ConstrainedTag) (tag.GetField(0))).GetField(1))).Content;
                        algId = new TElECAlgorithmIdentifier();
                        try
                        {
                            algId.LoadFromTag(((TElASN1ConstrainedTag) (((TElASN1ConstrainedTag) (tag.GetField(0))).GetField(0))));
                            key.ApplyAlgorithmIdentifier(algId);
                        }
                        finally
                        {
                            obj = algId;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            algId = (TElECAlgorithmIdentifier) obj;
                        }
                        
                    }
                    finally
                    {
                        obj = tag;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        tag = (TElASN1ConstrainedTag) obj;
                    }
                    
                    // Stored after the ASN.1 tree is freed, by which time domainParameters already
                    // hold the curve from the identifier.
                    SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
                }
                else
                {
                    // Copies the caller's slice so SetKeyProp sees a buffer that starts at index 0
                    // with exactly count bytes.
                    SBUtils.__Global.SetLength(ref point, count);
                    SBBufferUtils.__Global.SBMove(buffer, startIndex, point, 0, count);
                    SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, point);
                }
                
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref point);
            }
            
        }
        
        /// <summary>
        /// Loads a secret key encoded as a DER SEQUENCE: INTEGER version 1, OCTET STRING with the
        /// scalar, then optional context-tagged fields. Of those, only the first [1] element is
        /// read, as a BIT STRING public point. In standard format this structure sits inside the
        /// same identifier-plus-OCTET STRING envelope that ImportPublic reads. Otherwise the input
        /// is the structure itself and the curve must already be set.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null)
        {
            BuiltInECCryptoKey key = this;
            byte[] publicPoint = null;
            object obj;
            
            if (parameters != null)
            {
                int last = parameters.Count - 1;
                for (int index = 0; (index <= last); index++)
                    SetKeyProp(parameters.get_OIDs(index), parameters[index]);
            }
            
            // Only the secret is cleared. An existing public point stays unless the input carries
            // one of its own.
            ClearSecret();
            bool stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
            byte[] keyData;
            if (stdFormat)
            {
                TElASN1ConstrainedTag outerTag = new TElASN1ConstrainedTag();
                TElECAlgorithmIdentifier algId;
                try
                {
                    if (!outerTag.LoadFromBuffer(buffer, startIndex, count))
                    {
                        throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                    }
                    
                    if ((((outerTag.Count != 1) || !outerTag.GetField(0).CheckType(48, true)) || ((((TElASN1ConstrainedTag) (outerTag.GetField(0))).Count != 2) || !((TElASN1ConstrainedTag) (outerTag.GetField(0))).GetField(0).CheckType(48, true)) || !((TElASN1ConstrainedTag) (outerTag.GetField(0))).GetField(1).CheckType(4, false)))
                    {
                        throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                    }
                    
                    keyData = ((TElASN1SimpleTag) (((TElASN1ConstrainedTag) (outerTag.GetField(0))).GetField(1))).Content;
                    algId = new TElECAlgorithmIdentifier();
                    try
                    {
                        algId.LoadFromTag(((TElASN1ConstrainedTag) (((TElASN1ConstrainedTag) (outerTag.GetField(0))).GetField(0))));
                        key.ApplyAlgorithmIdentifier(algId);
                    }
                    finally
                    {
                        obj = algId;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        algId = (TElECAlgorithmIdentifier) obj;
                    }
                    
                }
                finally
                {
                    obj = outerTag;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    outerTag = (TElASN1ConstrainedTag) obj;
                }
                
            }
            else
            {
                keyData = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
            }
            
            // From here both formats share one parser, working on keyData.
            TElASN1ConstrainedTag keyTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!keyTag.LoadFromBuffer(keyData))
                {
                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                }
                
                if (keyTag.Count != 1 || !keyTag.GetField(0).IsConstrained)
                {
                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                }
                
                TElASN1CustomTag field = keyTag.GetField(0);
                if (!(field is TElASN1ConstrainedTag))
                {
                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                }
                
                TElASN1ConstrainedTag seqTag = (TElASN1ConstrainedTag) (field);
                // Tags 48, 2 and 4 are ASN.1 SEQUENCE, INTEGER and OCTET STRING. At least two
                // children are required. Anything past the first two is optional.
                if (!seqTag.CheckType(48, true) || (seqTag.Count < 2) || (!seqTag.GetField(0).CheckType(2, false)) || (!seqTag.GetField(1).CheckType(4, false)))
                {
                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                }
                
                int version = ((int) (SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag) (seqTag.GetField(0))))));
                // Only version 1 is accepted. Any other integer is treated as invalid input.
                if (version != 1)
                {
                    throw new EElCryptoKeyError(88070, "Invalid secret key");
                }
                
                keyData = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag) (seqTag.GetField(1))).Content);
                // SetKeyProp stores its own clone of keyData, so releasing keyData in the finally
                // block leaves the stored secret intact.
                SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, keyData);
                secretKeySet = true;
                if (seqTag.Count > 2)
                {
                    int last = seqTag.Count - 1;
                    for (int index = 2; (index <= last); index++)
                    {
                        // 161 is the constructed context tag [1]. Other optional elements, such as
                        // a [0] curve OID, are passed over without being read.
                        if (seqTag.GetField(index).CheckType(161, true))
                        {
                            field = seqTag.GetField(index);
                            if (!(field is TElASN1ConstrainedTag))
                            {
                                throw new EElCryptoKeyError(88070, "Invalid secret key");
                            }
                            
                            seqTag = (TElASN1ConstrainedTag) (field);
                            if ((seqTag.Count != 1) || !seqTag.GetField(0).CheckType(3, false))
                            {
                                throw new EElCryptoKeyError(88070, "Invalid secret key");
                            }
                            
                            // The BIT STRING content starts with an unused-bits byte, which
                            // ExportSecret writes as 0. Trimming leading zeros removes it before
                            // the point is decoded.
                            publicPoint = SBBufferUtils.__Global.TrimLeadingZeros(((TElASN1SimpleTag) (seqTag.GetField(0))).Content);
                            SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, publicPoint);
                            // publicKeySet is OR-ed rather than replaced, so a point already
                            // present from earlier stays marked even if this one decodes empty.
                            publicKeySet = publicKeySet || SBUtils.__Global.Length(publicPoint) > 0;
                            // Stops at the first [1] element. seqTag now refers to that element,
                            // so the loop must not continue.
                            break;
                        }
                    }
                }
                
            }
            finally
            {
                obj = keyTag;
                SBUtils.__Global.FreeAndNil(ref obj);
                keyTag = (TElASN1ConstrainedTag) obj;
                SBUtils.__Global.ReleaseArray(ref publicPoint);
                SBUtils.__Global.ReleaseArray(ref keyData);
            }
            
        }
        
        /// <summary>
        /// Writes the public point, or writes size 0 when none is set. In standard format a size of
        /// 0 on entry is a size query: the method returns an estimate and writes nothing. Otherwise
        /// it writes SEQUENCE { algorithm identifier, OCTET STRING point }. The plain format copies
        /// the encoded point to buffer at startIndex.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
        {
            byte[] point = default(byte[]);
            BuiltInECCryptoKey key = this;
            try
            {
                if (!publicKeySet)
                {
                    size = 0;
                    return ;
                }
                
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    point = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                    if (size == 0)
                    {
                        // The estimate is the identifier estimate, plus the point length, plus 32
                        // bytes of slack for the outer headers. For instance, 90 + 65 + 32 gives
                        // 187.
                        size = key.EstimateAlgorithmIdentifierSize();
                        size = (size + SBUtils.__Global.Length(point));
                        size += 32;
                    }
                    else
                    {
                        byte[] algIdData = key.SaveAlgorithmIdentifier();
                        TElASN1ConstrainedTag seq = new TElASN1ConstrainedTag();
                        try
                        {
                            seq.TagId = 48;
                            TElASN1SimpleTag tag = ((TElASN1SimpleTag) (seq.GetField(seq.AddField(false))));
                            tag.Content = algIdData;
                            // The identifier bytes are already a complete DER element, so this
                            // child writes them as-is without adding a tag and length of its own.
                            tag.WriteHeader = false;
                            tag = ((TElASN1SimpleTag) (seq.GetField(seq.AddField(false))));
                            tag.TagId = 4;
                            tag.Content = point;
                            if (!seq.SaveToBuffer(ref buffer, ref size))
                            {
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                            }
                            
                        }
                        finally
                        {
                            object obj = seq;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            seq = (TElASN1ConstrainedTag) obj;
                        }
                        
                    }
                    
                }
                else
                {
                    point = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                    // A buffer that is too small is not an error here. The method reports the
                    // needed length in size and returns without copying, so the caller can
                    // allocate and retry. For example, a 65-byte point with size 32 returns size
                    // 65.
                    if (SBUtils.__Global.Length(point) > size)
                    {
                        size = SBUtils.__Global.Length(point);
                        return ;
                    }
                    
                    size = SBUtils.__Global.Length(point);
                    SBBufferUtils.__Global.SBMove(point, 0, buffer, startIndex, size);
                }
                
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref point);
            }
            
        }
        
        /// <summary>
        /// Serialises the secret as SEQUENCE { INTEGER 1, OCTET STRING d, optional [0] { curve OID
        /// }, [1] { BIT STRING 0x00 || Q } }. In standard format that structure is wrapped like
        /// ExportPublic's output, using the same size-query rule. Writes size 0 when no secret is
        /// set.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null)
        {
            BuiltInECCryptoKey key = this;
            byte[] publicBits = null;
            if (!this.secretKeySet)
            {
                size = 0;
                return ;
            }
            
            bool stdFormat = SBCryptoProvUtils.__Global.GetBoolParameter(parameters, SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false);
            byte[] secret = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
            byte[] encoded = GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
            // One extra byte in front of the encoded point holds the BIT STRING unused-bits count,
            // which is 0 because the point is whole bytes.
            SBUtils.__Global.SetLength(ref publicBits, (SBUtils.__Global.Length(encoded) + 1));
            publicBits[0] = 0;
            SBBufferUtils.__Global.SBMove(encoded, 0, publicBits, 1, SBUtils.__Global.Length(encoded));
            TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
            TElASN1ConstrainedTag seq;
            int index;
            int encodedSize;
            byte[] algIdData;
            TElASN1ConstrainedTag wrapper;
            TElASN1SimpleTag tag;
            object obj;
            try
            {
                root.AddField(true);
                seq = ((TElASN1ConstrainedTag) (root.GetField(0)));
                seq.TagId = 48;
                seq.AddField(false);
                SBASN1Tree.__Global.ASN1WriteInteger(((TElASN1SimpleTag) (seq.GetField(0))), 1);
                seq.AddField(false);
                seq.GetField(1).TagId = 4;
                ((TElASN1SimpleTag) (seq.GetField(1))).Content = SBBufferUtils.__Global.CloneArray(secret);
                // The [0] curve OID is included only for a built-in provider whose options request
                // it, and only when a curve OID is known.
                if ((FCryptoProvider is TElBuiltInCryptoProvider) && (SBUtils.__Global.Length(domainParameters.CurveOID) > 0) && ((((TElBuiltInCryptoProvider) (FCryptoProvider)).Options as TElBuiltInCryptoProviderOptions).SaveECPrivateKeyParameters))
                {
                    seq.AddField(true);
                    seq.GetField(2).TagId = 160;
                    ((TElASN1ConstrainedTag) (seq.GetField(2))).AddField(false);
                    ((TElASN1SimpleTag) (((TElASN1ConstrainedTag) (seq.GetField(2))).GetField(0))).TagId = 6;
                    ((TElASN1SimpleTag) (((TElASN1ConstrainedTag) (seq.GetField(2))).GetField(0))).Content = domainParameters.CurveOID;
                    // The [1] public-key element follows the [0] element when present. It takes
                    // child index 3 with [0] and index 2 without it.
                    index = 3;
                }
                else
                {
                    index = 2;
                }
                
                seq.AddField(true);
                seq.GetField(index).TagId = 161;
                seq = ((TElASN1ConstrainedTag) (seq.GetField(index)));
                seq.AddField(false);
                seq.GetField(0).TagId = 3;
                ((TElASN1SimpleTag) (seq.GetField(0))).Content = publicBits;
                if (stdFormat)
                {
                    // encoded is reused as scratch. The inner structure is encoded twice, once to
                    // learn its size and once into a buffer of that size.
                    encodedSize = 0;
                    root.GetField(0).SaveToBuffer(ref encoded, ref encodedSize);
                    SBUtils.__Global.SetLength(ref encoded, encodedSize);
                    root.GetField(0).SaveToBuffer(ref encoded, ref encodedSize);
                    SBUtils.__Global.SetLength(ref encoded, encodedSize);
                    // Same size-query convention as ExportPublic: size 0 on entry returns the
                    // identifier estimate, plus the inner length, plus 32 slack, and writes
                    // nothing.
                    if (size == 0)
                    {
                        size = key.EstimateAlgorithmIdentifierSize();
                        size = (size + SBUtils.__Global.Length(encoded));
                        size += 32;
                    }
                    else
                    {
                        algIdData = key.SaveAlgorithmIdentifier();
                        wrapper = new TElASN1ConstrainedTag();
                        try
                        {
                            wrapper.TagId = 48;
                            tag = ((TElASN1SimpleTag) (wrapper.GetField(wrapper.AddField(false))));
                            tag.Content = algIdData;
                            tag.WriteHeader = false;
                            tag = ((TElASN1SimpleTag) (wrapper.GetField(wrapper.AddField(false))));
                            tag.TagId = 4;
                            tag.Content = encoded;
                            if (!wrapper.SaveToBuffer(ref buffer, ref size))
                            {
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                            }
                            
                        }
                        finally
                        {
                            obj = wrapper;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            wrapper = (TElASN1ConstrainedTag) obj;
                        }
                        
                    }
                    
                }
                else
                {
                    // Encodes into a scratch buffer of the caller's size and copies it to buffer
                    // at startIndex only if it fits. With a null buffer a failed fit does not
                    // throw, and size keeps whatever SaveToBuffer left in it.
                    SBUtils.__Global.SetLength(ref encoded, size);
                    if (root.GetField(0).SaveToBuffer(ref encoded, ref size))
                        SBBufferUtils.__Global.SBMove(encoded, 0, buffer, startIndex, size);
                    else if (buffer != null)
                    {
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                    
                }
                
            }
            finally
            {
                obj = root;
                SBUtils.__Global.FreeAndNil(ref obj);
                root = (TElASN1ConstrainedTag) obj;
                SBUtils.__Global.ReleaseArray(ref publicBits);
                SBUtils.__Global.ReleaseArray(ref secret);
            }
            
        }
        
        /// <summary>
        /// Copies into a new key on the same provider. Byte arrays are cloned, so the two keys
        /// share no buffers. The explicit domain fields are copied only when the curve value is
        /// 25088 and no curve OID is set. Flags and the validity memo are copied, so the clone
        /// answers GetIsValid without rechecking.
        /// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters parameters = null)
        {
            BuiltInECCryptoKey result = new BuiltInECCryptoKey(FCryptoProvider);
            result.publicKeySet = publicKeySet;
            result.secretKeySet = secretKeySet;
            if (SBUtils.__Global.Length(domainParameters.CurveOID) > 0)
                result.domainParameters.CurveOID = SBBufferUtils.__Global.CloneArray(domainParameters.CurveOID);
            
            if ((domainParameters.Curve == 25088) && (SBUtils.__Global.Length(domainParameters.CurveOID) == 0))
            {
                result.domainParameters.Field = domainParameters.Field;
                result.domainParameters.FieldType = domainParameters.FieldType;
                // Any field type other than the FP value copies the M and K1 to K4 integers
                // instead of P.
                if (domainParameters.FieldType == 24577)
                    result.domainParameters.P = SBBufferUtils.__Global.CloneArray(domainParameters.P);
                else
                {
                    result.domainParameters.M = domainParameters.M;
                    result.domainParameters.K1 = domainParameters.K1;
                    result.domainParameters.K2 = domainParameters.K2;
                    result.domainParameters.K3 = domainParameters.K3;
                    result.domainParameters.K4 = domainParameters.K4;
                }
                
                result.domainParameters.A = SBBufferUtils.__Global.CloneArray(domainParameters.A);
                result.domainParameters.B = SBBufferUtils.__Global.CloneArray(domainParameters.B);
                result.domainParameters.N = SBBufferUtils.__Global.CloneArray(domainParameters.N);
                result.domainParameters.X = SBBufferUtils.__Global.CloneArray(domainParameters.X);
                result.domainParameters.Y = SBBufferUtils.__Global.CloneArray(domainParameters.Y);
                result.domainParameters.H = domainParameters.H;
                result.domainParameters.Seed = SBBufferUtils.__Global.CloneArray(domainParameters.Seed);
            }
            
            result.qx = SBBufferUtils.__Global.CloneArray(qx);
            result.qy = SBBufferUtils.__Global.CloneArray(qy);
            result.qBuffer = SBBufferUtils.__Global.CloneArray(qBuffer);
            result.secretValue = SBBufferUtils.__Global.CloneArray(secretValue);
            result.strictValidation = strictValidation;
            result.hashAlgorithm = hashAlgorithm;
            result.implicitCurve = implicitCurve;
            result.specifiedCurve = specifiedCurve;
            result.rawPointFormat = rawPointFormat;
            if (rawPointFormat)
                result.qBuffer = SBBufferUtils.__Global.CloneArray(qBuffer);
            
            result.validityChecked = validityChecked;
            result.cachedValidity = cachedValidity;
            return result;
        }
        
        /// <summary>
        /// Builds a full clone and then drops the secret, so the result holds only the domain and
        /// public point.
        /// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = null)
        {
            TElCustomCryptoKey result = Clone(parameters);
            ((BuiltInECCryptoKey) (result)).ClearSecret();
            return result;
        }
        
        /// <summary>
        /// qBuffer is left in place, but GetKeyProp(Q) checks publicKeySet first and returns empty
        /// after this call.
        /// </summary>
        public override void ClearPublic()
        {
            publicKeySet = false;
            SBUtils.__Global.SetLength(ref qx, 0);
            SBUtils.__Global.SetLength(ref qy, 0);
            validityChecked = false;
            cachedValidity = false;
        }
        
        public override void ClearSecret()
        {
            secretKeySet = false;
            SBUtils.__Global.SetLength(ref secretValue, 0);
            validityChecked = false;
            cachedValidity = false;
        }
        
        /// <summary>
        /// Matches propId by content against each known EC property. result starts as a clone of
        /// defaultValue, or empty. A recognised property whose data is absent returns that starting
        /// value. Unrecognised ids go to the base class. Integers and booleans are turned into
        /// buffers by the provider utilities.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null)
        {
            byte[] source = defaultValue;
            byte[] result = ((SBUtils.__Global.Length(source) > (0)) ? SBBufferUtils.__Global.CloneArray(defaultValue) : SBUtils.__Global.EmptyArray());
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
                result = SBBufferUtils.__Global.CloneArray(domainParameters.CurveOID);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.Curve);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // Answers only for the custom field value, which SetKeyProp maps from the
                // custom-field OID. Otherwise the default comes back.
                if (domainParameters.Field == 24832)
                    result = SBConstants.__Global.SB_OID_FLD_CUSTOM;
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.Field);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.FieldBits);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.SubgroupBits);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
            {
                // Reverse of the FIELD_TYPE mapping in SetKeyProp. An unknown field type returns
                // the default.
                if (domainParameters.FieldType == 24577)
                    result = SBConstants.__Global.SB_OID_FLD_TYPE_FP;
                else if (domainParameters.FieldType == 24578)
                    result = SBConstants.__Global.SB_OID_FLD_TYPE_F2M;
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.FieldType);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.H);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.K1);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.K2);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.K3);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.K4);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(domainParameters.M);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
            {
                if (SBUtils.__Global.Length(domainParameters.P) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.P);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
            {
                if (SBUtils.__Global.Length(domainParameters.A) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.A);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
            {
                if (SBUtils.__Global.Length(domainParameters.B) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.B);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
            {
                if (SBUtils.__Global.Length(domainParameters.N) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.N);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
            {
                if (SBUtils.__Global.Length(domainParameters.X) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.X);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
            {
                if (SBUtils.__Global.Length(domainParameters.Y) > (0))
                    result = SBBufferUtils.__Global.CloneArray(domainParameters.Y);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
            {
                // Encodes the base point from X and Y in two passes: size first, then write. If
                // the first pass reports size 0, the initial result is returned as-is.
                if ((SBUtils.__Global.Length(domainParameters.X) > (0)) && SBUtils.__Global.Length(domainParameters.Y) > (0))
                {
                    int size = 0;
                    SBECCommon.__Global.PointToBuffer(domainParameters.X, domainParameters.Y, domainParameters, ref result, ref size, compressPoints, hybridPoints);
                    if (size == 0)
                        return result;
                    
                    SBUtils.__Global.SetLength(ref result, size);
                    SBECCommon.__Global.PointToBuffer(domainParameters.X, domainParameters.Y, domainParameters, ref result, ref size, compressPoints, hybridPoints);
                    SBUtils.__Global.SetLength(ref result, size);
                }
                
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
            {
                if (publicKeySet && (SBUtils.__Global.Length(qx) > (0)))
                    result = SBBufferUtils.__Global.CloneArray(qx);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
            {
                if (publicKeySet && (SBUtils.__Global.Length(qy) > (0)))
                    result = SBBufferUtils.__Global.CloneArray(qy);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
            {
                // Order of preference: the cached qBuffer, then a fresh encoding of qx and qy,
                // which is then cached, and in raw format with no coordinates the raw buffer.
                // Changing COMPRESS_POINTS or HYBRID_POINTS does not clear the cache, so an
                // existing encoding keeps being returned.
                if (publicKeySet)
                {
                    if ((SBUtils.__Global.Length(qx) > (0)) && SBUtils.__Global.Length(qy) > (0))
                    {
                        if (SBUtils.__Global.Length(qBuffer) > (0))
                        {
                            SBUtils.__Global.SetLength(ref result, SBUtils.__Global.Length(qBuffer));
                            SBBufferUtils.__Global.SBMove(qBuffer, 0, result, 0, SBUtils.__Global.Length(qBuffer));
                            return result;
                        }
                        
                        int size = 0;
                        SBECCommon.__Global.PointToBuffer(qx, qy, domainParameters, ref result, ref size, compressPoints, hybridPoints);
                        if (size == 0)
                            return result;
                        
                        SBUtils.__Global.SetLength(ref result, size);
                        SBECCommon.__Global.PointToBuffer(qx, qy, domainParameters, ref result, ref size, compressPoints, hybridPoints);
                        SBUtils.__Global.SetLength(ref result, size);
                        SBUtils.__Global.SetLength(ref qBuffer, size);
                        SBBufferUtils.__Global.SBMove(result, 0, qBuffer, 0, size);
                    }
                    else
                    {
                        if (rawPointFormat && (SBUtils.__Global.Length(qBuffer) > (0)))
                            result = SBBufferUtils.__Global.CloneArray(qBuffer);
                    }
                    
                }
                
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
                result = SBBufferUtils.__Global.CloneArray(domainParameters.Seed);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
            {
                // The secret is returned only while secretKeySet is true. Equals depends on this
                // to see a public-only key as having no D.
                if (secretKeySet && (SBUtils.__Global.Length(secretValue) > (0)))
                    result = SBBufferUtils.__Global.CloneArray(secretValue);
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(compressPoints);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(hybridPoints);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
                result = SBCryptoProvUtils.__Global.GetBufferFromBool(rawPointFormat);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                result = SBConstants.__Global.GetOIDByHashAlgorithm(hashAlgorithm);
            else
                result = base.GetKeyProp(propId, defaultValue);
            
            return result;
        }
        
        /// <summary>
        /// Dispatches on propId like GetKeyProp. Each call clears the validity memo first, even for
        /// ids passed to the base class. Byte-valued domain fields are cloned and integer ones are
        /// parsed from the buffer.
        /// </summary>
        public override void SetKeyProp(byte[] propId, byte[] value)
        {
            byte[] pointX = null;
            byte[] pointY = null;
            validityChecked = false;
            cachedValidity = false;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
                domainParameters.CurveOID = value;
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
                domainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // Only the custom-field OID is accepted. Any other value throws, and the field is
                // left unchanged.
                if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
                    domainParameters.Field = 24832;
                else
                    throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
                domainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE))
            {
                // Accepts only the FP and F2M field-type OIDs and stores the matching integer that
                // CreateAlgorithmIdentifier and Clone test for.
                if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
                    domainParameters.FieldType = 24577;
                else if (SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
                    domainParameters.FieldType = 24578;
                else
                    throw new EElBuiltInCryptoProviderError(88069, "Unknown elliptic curve field");
            }
            
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
                domainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
                domainParameters.P = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_M))
                domainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K1))
                domainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K2))
                domainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K3))
                domainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_K4))
                domainParameters.K4 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
                domainParameters.A = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
                domainParameters.B = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
                domainParameters.N = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
                domainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
                domainParameters.X = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
                domainParameters.Y = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
                domainParameters.Seed = SBBufferUtils.__Global.CloneArray(value);
            else
            {
                int xSize = 0;
                int ySize = 0;
                // Decodes the encoded base point in two passes against the current domain. The
                // second pass fills arrays sized by the first. If either coordinate comes back
                // empty, the value is rejected with an exception.
                if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_BP))
                {
                    SBECCommon.__Global.BufferToPoint(value, domainParameters, ref pointX, ref xSize, ref pointY, ref ySize);
                    if ((xSize == 0) || (ySize == 0))
                        throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_BP));
                    
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    SBECCommon.__Global.BufferToPoint(value, domainParameters, ref pointX, ref xSize, ref pointY, ref ySize);
                    SBUtils.__Global.SetLength(ref pointX, xSize);
                    SBUtils.__Global.SetLength(ref pointY, ySize);
                    domainParameters.X = pointX;
                    domainParameters.Y = pointY;
                }
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
                {
                    // Setting one coordinate discards the cached encoding. publicKeySet becomes
                    // true only once both QX and QY are non-empty, so setting QX alone leaves the
                    // key non-public.
                    qx = SBBufferUtils.__Global.CloneArray(value);
                    SBUtils.__Global.SetLength(ref qBuffer, 0);
                    BuiltInECCryptoKey key = this;
                    key.publicKeySet = (((SBUtils.__Global.Length(qx) > 0) && SBUtils.__Global.Length(qy) > 0));
                }
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
                {
                    qy = SBBufferUtils.__Global.CloneArray(value);
                    SBUtils.__Global.SetLength(ref qBuffer, 0);
                    BuiltInECCryptoKey key = this;
                    key.publicKeySet = (((SBUtils.__Global.Length(qx) > 0) && SBUtils.__Global.Length(qy) > 0));
                }
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
                {
                    xSize = 0;
                    ySize = 0;
                    // An empty Q is ignored, and any existing point and flags remain as they were.
                    if (SBUtils.__Global.Length(value) < 1)
                        return ;
                    
                    // Raw format stores the bytes without decoding. qx, qy and the point-format
                    // flags stay as they were.
                    if (rawPointFormat)
                    {
                        qBuffer = SBBufferUtils.__Global.CloneArray(value);
                        publicKeySet = true;
                        return ;
                    }
                    
                    // Captured before decoding because it selects the point-format flags
                    // afterwards.
                    byte firstByte = value[0];
                    SBECCommon.__Global.BufferToPoint(value, domainParameters, ref qx, ref xSize, ref qy, ref ySize);
                    if ((xSize == 0) || (ySize == 0))
                        throw new EElBuiltInCryptoProviderError(88069, "Unsupported property value ({0})", SBStrUtils.__Global.UTF8ToStr(SBCryptoProv.__Global.SB_KEYPROP_EC_Q));
                    
                    SBUtils.__Global.SetLength(ref qx, xSize);
                    SBUtils.__Global.SetLength(ref qy, ySize);
                    SBECCommon.__Global.BufferToPoint(value, domainParameters, ref qx, ref xSize, ref qy, ref ySize);
                    SBUtils.__Global.SetLength(ref qx, xSize);
                    SBUtils.__Global.SetLength(ref qy, ySize);
                    BuiltInECCryptoKey key = this;
                    key.publicKeySet = (((SBUtils.__Global.Length(qx) > 0) && SBUtils.__Global.Length(qy) > 0));
                    // The input bytes become the cached encoding, so GetKeyProp(Q) returns exactly
                    // what was set instead of re-encoding it.
                    SBUtils.__Global.SetLength(ref qBuffer, SBUtils.__Global.Length(value));
                    SBBufferUtils.__Global.SBMove(value, 0, qBuffer, 0, SBUtils.__Global.Length(value));
                    // Encoding prefix bytes: 2 or 3 mean compressed, 6 or 7 hybrid, and anything
                    // else, such as 4, clears both flags. A 2 or 3 sets compressPoints but leaves
                    // hybridPoints at its previous value.
                    if (firstByte == 2 || firstByte == 3)
                        compressPoints = true;
                    else if (firstByte == 6 || firstByte == 7)
                    {
                        compressPoints = true;
                        hybridPoints = true;
                    }
                    else
                    {
                        compressPoints = false;
                        hybridPoints = false;
                    }
                    
                }
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
                {
                    // An empty D clears secretKeySet instead of marking an empty secret as
                    // present.
                    secretValue = SBBufferUtils.__Global.CloneArray(value);
                    BuiltInECCryptoKey key = this;
                    key.secretKeySet = (SBUtils.__Global.Length(secretValue) > 0);
                }
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
                    compressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
                    hybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT))
                    rawPointFormat = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
                else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                    hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(value);
                else
                    base.SetKeyProp(propId, value);
                
            }
            
            SBUtils.__Global.ReleaseArray(ref pointX);
            SBUtils.__Global.ReleaseArray(ref pointY);
        }
        
        /// <summary>
        /// Key operations here run synchronously, so no asynchronous operation is ever reported as
        /// finished.
        /// </summary>
        public override bool AsyncOperationFinished() => false;
        
        /// <summary>
        /// Compares curve id, each domain value, secret (unless publicOnly is set), coordinates
        /// and, in raw mode, the raw point. A missing value on both sides counts as equal, because
        /// both lengths are zero.
        /// </summary>
        public override bool Equals(TElCustomCryptoKey key, bool publicOnly, TElCPParameters parameters = null)
        {
            byte[] other = default(byte[]);
            BuiltInECCryptoKey self = this;
            bool result;
            try
            {
                result = false;
                // Each later step requires result to still be true, so the first mismatch makes
                // the final answer false. The other key's values are read through its GetKeyProp
                // and are therefore gated by its own flags.
                if (self.Algorithm != key.Algorithm)
                    return result;
                
                result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT));
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
                if (result && (SBUtils.__Global.Length(domainParameters.P) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.P, 0, other, 0, SBUtils.__Global.Length(domainParameters.P));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
                if (result && (SBUtils.__Global.Length(domainParameters.A) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.A, 0, other, 0, SBUtils.__Global.Length(domainParameters.A));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
                if (result && (SBUtils.__Global.Length(domainParameters.B) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.B, 0, other, 0, SBUtils.__Global.Length(domainParameters.B));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
                if (result && (SBUtils.__Global.Length(domainParameters.N) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.N, 0, other, 0, SBUtils.__Global.Length(domainParameters.N));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
                if (result && (SBUtils.__Global.Length(domainParameters.X) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.X, 0, other, 0, SBUtils.__Global.Length(domainParameters.X));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
                if (result && (SBUtils.__Global.Length(domainParameters.Y) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.Y, 0, other, 0, SBUtils.__Global.Length(domainParameters.Y));
                else
                    result = false;
                
                // With publicOnly set, this step leaves result unchanged. Otherwise a key holding
                // a 32-byte secret compared with a public-only key gets 32 against 0 bytes and
                // fails.
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
                if (result && !publicOnly && (SBUtils.__Global.Length(secretValue) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(secretValue, 0, other, 0, SBUtils.__Global.Length(secretValue));
                else if (!publicOnly)
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
                if (result && (SBUtils.__Global.Length(qx) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(qx, 0, other, 0, SBUtils.__Global.Length(qx));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
                if (result && (SBUtils.__Global.Length(qy) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(qy, 0, other, 0, SBUtils.__Global.Length(qy));
                else
                    result = false;
                
                // In raw format the coordinates are empty on this side, so the stored raw point is
                // compared against the other key's Q.
                if (rawPointFormat)
                {
                    other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                    if (result && (SBUtils.__Global.Length(qBuffer) == SBUtils.__Global.Length(other)))
                        result = SBBufferUtils.__Global.CompareMem(qBuffer, 0, other, 0, SBUtils.__Global.Length(qBuffer));
                    else
                        result = false;
                    
                }
                
            }
            finally
            {
                // Only the last fetched value is released here. Earlier values were replaced as
                // each step ran.
                SBUtils.__Global.ReleaseArray(ref other);
            }
            
            return result;
        }
        
        /// <summary>
        /// Same chain as Equals with publicOnly set and no raw-point step: algorithm, curve, domain
        /// values and the public coordinates. The secret is never compared.
        /// </summary>
        public override bool Matches(TElCustomCryptoKey key, TElCPParameters parameters = null)
        {
            byte[] other = default(byte[]);
            BuiltInECCryptoKey self = this;
            bool result;
            try
            {
                result = false;
                if (self.Algorithm != key.Algorithm)
                    return result;
                
                result = SBBufferUtils.__Global.CompareContent(GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT), key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT));
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
                if (result && (SBUtils.__Global.Length(domainParameters.P) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.P, 0, other, 0, SBUtils.__Global.Length(domainParameters.P));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
                if (result && (SBUtils.__Global.Length(domainParameters.A) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.A, 0, other, 0, SBUtils.__Global.Length(domainParameters.A));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
                if (result && (SBUtils.__Global.Length(domainParameters.B) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.B, 0, other, 0, SBUtils.__Global.Length(domainParameters.B));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
                if (result && (SBUtils.__Global.Length(domainParameters.N) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.N, 0, other, 0, SBUtils.__Global.Length(domainParameters.N));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
                if (result && (SBUtils.__Global.Length(domainParameters.X) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.X, 0, other, 0, SBUtils.__Global.Length(domainParameters.X));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
                if (result && (SBUtils.__Global.Length(domainParameters.Y) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(domainParameters.Y, 0, other, 0, SBUtils.__Global.Length(domainParameters.Y));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
                if (result && (SBUtils.__Global.Length(qx) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(qx, 0, other, 0, SBUtils.__Global.Length(qx));
                else
                    result = false;
                
                other = key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
                if (result && (SBUtils.__Global.Length(qy) == SBUtils.__Global.Length(other)))
                    result = SBBufferUtils.__Global.CompareMem(qy, 0, other, 0, SBUtils.__Global.Length(qy));
                else
                    result = false;
                
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref other);
            }
            
            return result;
        }
        
        /// <summary>
        /// Returns the shared metaclass instance rather than creating a new one.
        /// </summary>
        public override TElCustomCryptoKey.MetaClass GetMetaClass() => BuiltInECCryptoKey.ECKeyMetaClass.Instance;
        
        /// <summary>
        /// Factory the provider framework uses to create this key type from a provider. It reports
        /// BuiltInECCryptoKey as the actual type.
        /// </summary>
        public sealed class ECKeyMetaClass : TElBuiltInCryptoKey.MetaClass
        {
            
            internal static readonly BuiltInECCryptoKey.ECKeyMetaClass Instance;
            public ECKeyMetaClass()
            {
            }
            
            public override Type ActualType() => typeof(BuiltInECCryptoKey);
            
            /// <summary>
            /// The static constructor creates the single shared Instance.
            /// </summary>
            static ECKeyMetaClass() => Instance = new BuiltInECCryptoKey.ECKeyMetaClass();
            
            /// <summary>
            /// Construction runs Reset, so the new key starts with empty material and fresh domain
            /// parameters.
            /// </summary>
            public override object @new(TElCustomCryptoProvider provider) => new BuiltInECCryptoKey(provider);
        }
    }
}
