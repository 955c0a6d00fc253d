/*
 * Holds a GOST R 34.10-2001 elliptic-curve key for the built-in crypto provider. It keeps an
 * optional private scalar FD, a public point split into the coordinates FQX and FQY, and three
 * parameter-set OIDs, the first of which also selects the curve through SetCurve. Keys come in
 * through Generate, ImportPublic, ImportSecret or SetKeyProp, and go out through ExportPublic,
 * ExportSecret or GetKeyProp. Imports and exports use either a raw byte form or, when the
 * standard-format parameter is true, a DER structure of algorithm identifier, parameter-set
 * sequence, encoded point and, for secrets, the scalar. The coordinates are stored byte-reversed
 * relative to the 64-byte encoded point. SetCurve, Reset, Generate, SetKeyProp and ClearSecret all
 * clear the validity result that GetIsValid caches.
 */
namespace velsaNo {
    using System;
    using SBCryptoProv;
    using SBCryptoProvBuiltIn;
    using SBECCommon;
    using SBASN1Tree;
    using SBTypes;
    using Utils = SBUtils.__Global;
    using BufferUtils = SBBufferUtils.__Global;
    using Consts = SBConstants.__Global;
    using CryptoProvConsts = SBCryptoProv.__Global;
    using CryptoProvUtils = SBCryptoProvUtils.__Global;
    using ECCommon = SBECCommon.__Global;
    using PKCS7Utils = SBPKCS7Utils.__Global;
    using GOST341001 = SBGOST341001.__Global;

    /// <summary>
    /// Key object the provider creates through KeyMetaClass. All key state lives in the fields
    /// below, and the meta class is the only way the provider constructs instances by type.
    /// </summary>
    internal sealed class TElGOST3410_2001PublicKeyCryptoKey : TElBuiltInCryptoKey {
        /// <summary>
        /// Becomes true once both coordinates are present, through SetKeyProp for EC_Q or the
        /// second of QX/QY, or after Generate. Reset, and ClearPublic through it, set it back to
        /// false.
        /// </summary>
        internal bool FIsPublic;
        /// <summary>
        /// Set by SetKeyProp for EC_D, whatever the length of the value, and by Generate. Cleared
        /// by ClearSecret and Reset.
        /// </summary>
        internal bool FIsSecret;
        /// <summary>
        /// Public point coordinates, each held in the reverse byte order of its half of the encoded
        /// point FQ.
        /// </summary>
        internal byte[] FQX;
        internal byte[] FQY;
        /// <summary>
        /// Encoded point: reversed FQX followed by reversed FQY. It is rebuilt on every
        /// GetKeyProp(EC_Q) call, so its length is only current right after such a call.
        /// </summary>
        internal byte[] FQ;
        /// <summary>
        /// Private scalar, stored in the reverse byte order of the raw buffers that ImportSecret
        /// reads and ExportSecret writes.
        /// </summary>
        internal byte[] FD;
        /// <summary>
        /// Curve parameters for the selected curve. SetCurve writes the curve OID into it, and
        /// Generate and GetKeyProp read A, B, X, Y, N, P and Field from it.
        /// </summary>
        internal TElECDomainParameters FDomainParams;
        /// <summary>
        /// Curve parameter-set OID. SetCurve is always called with this value, so it must be one of
        /// the six OIDs SetCurve accepts.
        /// </summary>
        internal byte[] FParamSet;
        /// <summary>
        /// Digest and encryption parameter-set OIDs. They are stored, compared and exported, but no
        /// code here checks them against a list.
        /// </summary>
        internal byte[] FDigestParamSet;
        internal byte[] FEncryptionParamSet;
        /// <summary>
        /// Cache for GetIsValid: FValidationResult is meaningful only while FValidated is true, and
        /// every mutator resets both.
        /// </summary>
        internal bool FValidated;
        internal bool FValidationResult;

        /// <summary>
        /// Null-tolerant length, so null and empty arrays both count as 0 in size sums and
        /// comparisons.
        /// </summary>
        private static int LengthOf(byte[] data) {
            return data != null ? data.Length : 0;
        }

        /// <summary>
        /// Accepts only the six listed curve OIDs and writes the chosen one into FDomainParams. Any
        /// other OID, including an empty or null one, throws 88077. The validity cache is cleared
        /// before the check, so it is invalidated even when the call throws.
        /// </summary>
        internal void SetCurve(byte[] oid) {
            FValidated = false;
            FValidationResult = false;
            if (BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_TEST)
                || BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_A)
                || BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_B)
                || BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_C)
                || BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_XCHA)
                || BufferUtils.CompareContent(oid, Consts.SB_OID_EC_GOST_CP_XCHB))
                FDomainParams.CurveOID = oid;
            else
                throw new EElCryptoKeyError(88077, "Invalid property value");
        }
        /// <summary>
        /// Reports the cached flag set by SetKeyProp and Generate; no buffers are inspected here.
        /// </summary>
        protected internal override bool GetIsPublic() {
            return FIsPublic;
        }
        protected internal override bool GetIsSecret() {
            return FIsSecret;
        }
        /// <summary>
        /// Key material can always be exported, and the key is never stored in a container:
        /// persistent is false and the key container is null.
        /// </summary>
        protected internal override bool GetIsExportable() {
            return true;
        }
        protected internal override bool GetIsPersistent() {
            return false;
        }
        /// <summary>
        /// Computes validity once and caches it until a mutator clears FValidated. The domain
        /// parameters must pass Check first. A public key also needs both coordinates non-empty,
        /// and a secret key needs a non-empty FD. Only then is ECCommon.ValidateKey run over the
        /// parameters, scalar and point.
        /// </summary>
        protected internal override bool GetIsValid() {
            if (FValidated)
                return FValidationResult;
            bool result = FDomainParams.Check();
            if (result) {
                // When neither flag is set, both length checks are skipped and the result rests on
                // Check and ValidateKey alone.
                if (FIsPublic)
                    result = LengthOf(FQX) > 0 && LengthOf(FQY) > 0;
                if (FIsSecret)
                    result = result && LengthOf(FD) > 0;
                if (result)
                    result = ECCommon.ValidateKey(FDomainParams, FD, FQX, FQY);
            }
            FValidationResult = result;
            FValidated = true;
            return result;
        }
        /// <summary>
        /// Fixed algorithm identifier. Equals and Matches compare it before looking at any key
        /// material.
        /// </summary>
        protected internal override int GetAlgorithm() {
            return 29706;
        }
        protected internal override TElCustomCryptoKeyContainer GetKeyContainer() {
            return null;
        }
        protected internal override int GetBits() {
            return 512;
        }
        /// <summary>
        /// FDomainParams has to exist before Reset, because Reset calls SetCurve, which writes into
        /// it.
        /// </summary>
        public TElGOST3410_2001PublicKeyCryptoKey(TElCustomCryptoProvider provider)
            : base(provider) {
            FDomainParams = new TElECDomainParameters();
            Reset();
        }
        /// <summary>
        /// FreeAndNil takes an object by ref, so the field goes through an object-typed local and
        /// the result, null after freeing, is cast back. The key buffers are released before the
        /// base class is destroyed.
        /// </summary>
        public override void Destroy() {
            object domainParams = FDomainParams;
            Utils.FreeAndNil(ref domainParams);
            FDomainParams = (TElECDomainParameters)domainParams;
            Utils.ReleaseArray(ref FQX);
            Utils.ReleaseArray(ref FQY);
            Utils.ReleaseArray(ref FQ);
            Utils.ReleaseArray(ref FD);
            Utils.ReleaseArray(ref FParamSet);
            Utils.ReleaseArray(ref FDigestParamSet);
            Utils.ReleaseArray(ref FEncryptionParamSet);
            base.Destroy();
        }
        /// <summary>
        /// Returns the key to an empty state: all four key buffers are emptied, both flags are
        /// cleared, and the parameter sets go back to the CryptoPro A curve with the matching
        /// digest and encryption sets. SetCurve is called so FDomainParams follows FParamSet.
        /// </summary>
        public override void Reset() {
            base.Reset();
            Utils.SetLength(ref FQ, 0);
            Utils.SetLength(ref FQX, 0);
            Utils.SetLength(ref FQY, 0);
            Utils.SetLength(ref FD, 0);
            FParamSet = (byte[])Consts.SB_OID_EC_GOST_CP_A;
            SetCurve((byte[])Consts.SB_OID_EC_GOST_CP_A);
            FDigestParamSet = (byte[])Consts.SB_OID_GOST_R3411_1994_PARAM_CP;
            FEncryptionParamSet = (byte[])Consts.SB_OID_GOST_28147_1989_PARAM_CP_A;
            FIsPublic = false;
            FIsSecret = false;
            FValidated = false;
            FValidationResult = false;
        }
        /// <summary>
        /// Applies any supplied properties first, so a curve or parameter set passed in parameters
        /// takes effect before generation. Flags and cache are then cleared, so a failed generation
        /// leaves the key marked neither public nor secret.
        /// </summary>
        public override void Generate(int bits, TElCPParameters parameters = null, TSBProgressFunc progressFunc = null, object data = null) {
            if (parameters != null) {
                int count = parameters.Count;
                for (int index = 0; index < count; index++)
                    SetKeyProp(parameters.get_OIDs(index), parameters[index]);
            }
            FIsPublic = false;
            FIsSecret = false;
            FValidated = false;
            FValidationResult = false;
            // Generation needs a selected curve; FParamSet can only be empty here if a property
            // set it empty.
            if (LengthOf(FParamSet) == 0)
                throw new EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
            // Two-pass call. The first call's return value is ignored and only the sizes it writes
            // back are used to allocate FD, FQX and FQY. The second call fills them, and its
            // failure throws 88095.
            int dSize = 0;
            int qxSize = 0;
            int qySize = 0;
            GOST341001.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
            Utils.SetLength(ref FD, dSize);
            Utils.SetLength(ref FQX, qxSize);
            Utils.SetLength(ref FQY, qySize);
            if (!GOST341001.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize))
                throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
            // Trim each buffer to the size reported by the second pass, and empty FQ so the next
            // EC_Q read rebuilds it from the new coordinates.
            Utils.SetLength(ref FD, dSize);
            Utils.SetLength(ref FQX, qxSize);
            Utils.SetLength(ref FQY, qySize);
            Utils.SetLength(ref FQ, 0);
            FIsPublic = true;
            FIsSecret = true;
        }
        /// <summary>
        /// Loads a public point. With the standard-format flag the buffer must hold one DER
        /// SEQUENCE of exactly three items: an AlgorithmIdentifier SEQUENCE for GOST R 34.10-2001,
        /// a SEQUENCE of three OIDs, and an OCTET STRING with the 64-byte point. Without the flag
        /// the raw bytes go straight to SetKeyProp(EC_Q), which throws unless count is 64.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null) {
            byte[] keyData = null;
            byte[] algOid = null;
            byte[] algParams = null;
            try {
                // ClearPublic resets the parameter sets, so it runs before the supplied parameters
                // are applied.
                ClearPublic();
                if (parameters != null) {
                    int paramCount = parameters.Count;
                    for (int index = 0; index < paramCount; index++)
                        SetKeyProp(parameters.get_OIDs(index), parameters[index]);
                }
                // The format flag is read from the same parameters just applied; when parameters
                // is null, GetBoolParameter falls back to false and the raw path is taken.
                if (CryptoProvUtils.GetBoolParameter(parameters, (byte[])CryptoProvConsts.SB_KEYPROP_STD_FORMAT, false)) {
                    TElASN1ConstrainedTag root = new TElASN1ConstrainedTag();
                    try {
                        // The buffer must decode and hold exactly one top-level constructed
                        // SEQUENCE (tag 48); anything else throws 88070.
                        if (!root.LoadFromBuffer(buffer, startIndex, count) || root.Count != 1 || !root.GetField(0).CheckType(48, true))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        TElASN1ConstrainedTag keySeq = (TElASN1ConstrainedTag)root.GetField(0);
                        if (keySeq.Count != 3
                            || !keySeq.GetField(0).CheckType(48, true)
                            || !keySeq.GetField(1).CheckType(48, true)
                            || !keySeq.GetField(2).CheckType(4, false))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        // A non-zero status from ProcessAlgorithmIdentifier means a malformed
                        // identifier (88070). A well-formed identifier with another algorithm OID
                        // is reported separately as unsupported (88085).
                        if (PKCS7Utils.ProcessAlgorithmIdentifier(keySeq.GetField(0), ref algOid, ref algParams, false) != 0)
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        if (!BufferUtils.CompareContent(algOid, Consts.SB_OID_GOST_R3410_2001))
                            throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
                        TElASN1ConstrainedTag paramSets = (TElASN1ConstrainedTag)keySeq.GetField(1);
                        if (paramSets.Count != 3
                            || !paramSets.GetField(0).CheckType(6, false)
                            || !paramSets.GetField(1).CheckType(6, false)
                            || !paramSets.GetField(2).CheckType(6, false))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        // SetCurve runs before FParamSet is assigned, so an unsupported curve OID
                        // throws before the imported parameter sets are stored.
                        SetCurve(((TElASN1SimpleTag)paramSets.GetField(0)).Content);
                        FParamSet = ((TElASN1SimpleTag)paramSets.GetField(0)).Content;
                        FDigestParamSet = ((TElASN1SimpleTag)paramSets.GetField(1)).Content;
                        FEncryptionParamSet = ((TElASN1SimpleTag)paramSets.GetField(2)).Content;
                        // The point goes through SetKeyProp, which enforces the 64-byte length,
                        // splits it into reversed coordinates and sets FIsPublic.
                        SetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, ((TElASN1SimpleTag)keySeq.GetField(2)).Content);
                    } finally {
                        // The ASN.1 tree is freed on every path, including when a shape check
                        // throws.
                        object tag = root;
                        Utils.FreeAndNil(ref tag);
                        root = (TElASN1ConstrainedTag)tag;
                    }
                } else {
                    // Raw form: copy the caller's slice into a buffer of its own, since SetKeyProp
                    // reads from index 0. SetKeyProp then copies the bytes into FQ, FQX and FQY
                    // before keyData is released.
                    Utils.SetLength(ref keyData, count);
                    BufferUtils.SBMove(buffer, startIndex, keyData, 0, count);
                    SetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, keyData);
                }
            } finally {
                Utils.ReleaseArray(ref keyData);
            }
        }
        /// <summary>
        /// Loads a private key. The standard form is the public structure plus a fourth OCTET
        /// STRING holding the scalar, so both the point and FD are set and both flags become true.
        /// The raw form holds only the scalar, in byte order reversed from how FD stores it.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int startIndex, int count, TElCPParameters parameters = null) {
            byte[] keyData = null;
            byte[] algOid = null;
            byte[] algParams = null;
            try {
                if (parameters != null) {
                    int paramCount = parameters.Count;
                    for (int index = 0; index < paramCount; index++)
                        SetKeyProp(parameters.get_OIDs(index), parameters[index]);
                }
                // ClearSecret only touches FD, the secret flag and the cache, so the parameter
                // sets and curve applied just above survive it.
                ClearSecret();
                if (CryptoProvUtils.GetBoolParameter(parameters, (byte[])CryptoProvConsts.SB_KEYPROP_STD_FORMAT, false)) {
                    TElASN1ConstrainedTag root = new TElASN1ConstrainedTag();
                    try {
                        if (!root.LoadFromBuffer(buffer, startIndex, count) || root.Count != 1 || !root.GetField(0).CheckType(48, true))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        TElASN1ConstrainedTag keySeq = (TElASN1ConstrainedTag)root.GetField(0);
                        // Exactly four items: algorithm identifier, parameter-set sequence,
                        // encoded point and scalar, with the last two as OCTET STRINGs (tag 4).
                        if (keySeq.Count != 4
                            || !keySeq.GetField(0).CheckType(48, true)
                            || !keySeq.GetField(1).CheckType(48, true)
                            || !keySeq.GetField(2).CheckType(4, false)
                            || !keySeq.GetField(3).CheckType(4, false))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        if (PKCS7Utils.ProcessAlgorithmIdentifier(keySeq.GetField(0), ref algOid, ref algParams, false) != 0)
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        if (!BufferUtils.CompareContent(algOid, Consts.SB_OID_GOST_R3410_2001))
                            throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
                        TElASN1ConstrainedTag paramSets = (TElASN1ConstrainedTag)keySeq.GetField(1);
                        if (paramSets.Count != 3
                            || !paramSets.GetField(0).CheckType(6, false)
                            || !paramSets.GetField(1).CheckType(6, false)
                            || !paramSets.GetField(2).CheckType(6, false))
                            throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        SetCurve(((TElASN1SimpleTag)paramSets.GetField(0)).Content);
                        FParamSet = ((TElASN1SimpleTag)paramSets.GetField(0)).Content;
                        FDigestParamSet = ((TElASN1SimpleTag)paramSets.GetField(1)).Content;
                        FEncryptionParamSet = ((TElASN1SimpleTag)paramSets.GetField(2)).Content;
                        SetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, ((TElASN1SimpleTag)keySeq.GetField(2)).Content);
                        // The scalar is stored as encoded, unlike the raw path below, which
                        // reverses the bytes.
                        SetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_D, ((TElASN1SimpleTag)keySeq.GetField(3)).Content);
                    } finally {
                        object tag = root;
                        Utils.FreeAndNil(ref tag);
                        root = (TElASN1ConstrainedTag)tag;
                    }
                } else {
                    // When count is 0 nothing is set, so FD stays empty from ClearSecret and
                    // FIsSecret stays false.
                    Utils.SetLength(ref keyData, count);
                    if (count > 0) {
                        BufferUtils.SBMove(buffer, startIndex, keyData, 0, count);
                        // Reversed on import, just as ExportSecret reverses FD on export, so a raw
                        // buffer comes back out with its bytes in the same order.
                        SetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_D, BufferUtils.GetReverseByteArray(keyData));
                    }
                }
            } finally {
                Utils.ReleaseArray(ref keyData);
            }
        }
        /// <summary>
        /// Writes the public key into buffer at startIndex and reports the byte count through size.
        /// The standard form builds the same DER structure ImportPublic parses. The raw form is the
        /// 64-byte encoded point.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null) {
            byte[] qx = null;
            byte[] qy = null;
            byte[] blob = null;
            try {
                if (CryptoProvUtils.GetBoolParameter(parameters, (byte[])CryptoProvConsts.SB_KEYPROP_STD_FORMAT, false)) {
                    // refreshes the encoded point buffer
                    GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, null);
                    // Upper bound of the encoded size: the lengths of the three OIDs and the point
                    // plus a fixed 80 bytes of slack. For example, three 9-byte OIDs and a 64-byte
                    // point give 27 + 64 + 80 = 171.
                    int estimatedSize = LengthOf(FParamSet) + LengthOf(FQ) + LengthOf(FDigestParamSet) + LengthOf(FEncryptionParamSet) + 80;
                    // Size protocol: if size covers the estimate, the structure is encoded. A size
                    // of 0 is a query answered with the estimate and nothing written. Any other
                    // smaller size throws 88080.
                    if (estimatedSize <= size) {
                        TElASN1ConstrainedTag root = new TElASN1ConstrainedTag();
                        try {
                            root.TagId = 48;
                            TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                            seq.TagId = 48;
                            // The algorithm identifier carries an empty parameter field.
                            PKCS7Utils.SaveAlgorithmIdentifier(seq, (byte[])Consts.SB_OID_GOST_R3410_2001, Utils.EmptyArray(), 0, true);
                            // Second SEQUENCE: the curve, digest and encryption parameter-set
                            // OIDs, in the order ImportPublic reads them back.
                            seq = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                            seq.TagId = 48;
                            TElASN1SimpleTag item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FParamSet;
                            item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FDigestParamSet;
                            item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FEncryptionParamSet;
                            item = (TElASN1SimpleTag)root.GetField(root.AddField(false));
                            item.TagId = 4;
                            // Point as the 64-byte concatenation of reversed FQX and reversed FQY.
                            item.Content = GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, null);
                            if (!root.SaveToBuffer(ref buffer, ref size))
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        } finally {
                            object tag = root;
                            Utils.FreeAndNil(ref tag);
                            root = (TElASN1ConstrainedTag)tag;
                        }
                    } else if (size == 0) {
                        size = estimatedSize;
                    } else {
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                } else {
                    // Raw form with no public point: report 0 bytes and write nothing.
                    if (!FIsPublic) {
                        size = 0;
                        return;
                    }
                    // Reversing the stored coordinates gives back the halves of the encoded point,
                    // so the raw output equals GetKeyProp(EC_Q).
                    qx = BufferUtils.GetReverseByteArray(GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QX, null));
                    qy = BufferUtils.GetReverseByteArray(GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QY, null));
                    int totalSize = LengthOf(qx) + LengthOf(qy);
                    // Unlike the standard form, a short buffer is not an error here: the needed
                    // size is returned and nothing is copied, whether or not size was 0.
                    if (totalSize > size) {
                        size = totalSize;
                        return;
                    }
                    Utils.SetLength(ref blob, totalSize);
                    BufferUtils.SBMove(qx, 0, blob, 0, LengthOf(qx));
                    BufferUtils.SBMove(qy, 0, blob, LengthOf(qx), LengthOf(qy));
                    size = LengthOf(blob);
                    BufferUtils.SBMove(blob, 0, buffer, startIndex, size);
                }
            } finally {
                Utils.ReleaseArray(ref qx);
                Utils.ReleaseArray(ref qy);
                Utils.ReleaseArray(ref blob);
            }
        }
        /// <summary>
        /// Writes the private key. Without FIsSecret, both forms report 0 bytes. The standard form
        /// matches what ImportSecret parses, including the point. The raw form is FD reversed.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, TElCPParameters parameters = null) {
            byte[] secret = null;
            try {
                if (!FIsSecret) {
                    size = 0;
                    return;
                }
                if (CryptoProvUtils.GetBoolParameter(parameters, (byte[])CryptoProvConsts.SB_KEYPROP_STD_FORMAT, false)) {
                    // refreshes the encoded point buffer
                    GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, null);
                    // Same estimate as ExportPublic, plus the scalar length for the extra OCTET
                    // STRING.
                    int estimatedSize = LengthOf(FParamSet) + LengthOf(FD) + LengthOf(FQ) + LengthOf(FDigestParamSet) + LengthOf(FEncryptionParamSet) + 80;
                    if (estimatedSize <= size) {
                        TElASN1ConstrainedTag root = new TElASN1ConstrainedTag();
                        try {
                            root.TagId = 48;
                            TElASN1ConstrainedTag seq = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                            seq.TagId = 48;
                            PKCS7Utils.SaveAlgorithmIdentifier(seq, (byte[])Consts.SB_OID_GOST_R3410_2001, Utils.EmptyArray(), 0, true);
                            seq = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                            seq.TagId = 48;
                            TElASN1SimpleTag item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FParamSet;
                            item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FDigestParamSet;
                            item = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
                            item.TagId = 6;
                            item.Content = FEncryptionParamSet;
                            item = (TElASN1SimpleTag)root.GetField(root.AddField(false));
                            item.TagId = 4;
                            // The point is written before the scalar, matching the item order
                            // ImportSecret checks.
                            item.Content = GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_Q, null);
                            item = (TElASN1SimpleTag)root.GetField(root.AddField(false));
                            item.TagId = 4;
                            item.Content = GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_D, null);
                            if (!root.SaveToBuffer(ref buffer, ref size))
                                throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        } finally {
                            object tag = root;
                            Utils.FreeAndNil(ref tag);
                            root = (TElASN1ConstrainedTag)tag;
                        }
                    } else if (size == 0) {
                        size = estimatedSize;
                    } else {
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                } else {
                    // The raw secret is FD with its bytes reversed, the inverse of the reversal in
                    // ImportSecret's raw path.
                    secret = BufferUtils.GetReverseByteArray(GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_D, null));
                    // Too small a buffer only returns the needed length; nothing is copied and
                    // nothing is thrown.
                    if (LengthOf(secret) > size) {
                        size = LengthOf(secret);
                        return;
                    }
                    size = LengthOf(secret);
                    BufferUtils.SBMove(secret, 0, buffer, startIndex, size);
                }
            } finally {
                Utils.ReleaseArray(ref secret);
            }
        }
        /// <summary>
        /// Builds a new key on the same provider and copies every buffer, flag and parameter set.
        /// The copy's FDomainParams is not shared; it is rebuilt by SetCurve from the copied
        /// FParamSet, which throws if that OID is outside the six SetCurve accepts.
        /// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters parameters = null) {
            TElGOST3410_2001PublicKeyCryptoKey copy = new TElGOST3410_2001PublicKeyCryptoKey(FCryptoProvider);
            copy.FD = BufferUtils.CloneArray(FD);
            copy.FQ = BufferUtils.CloneArray(FQ);
            copy.FQX = BufferUtils.CloneArray(FQX);
            copy.FQY = BufferUtils.CloneArray(FQY);
            copy.FIsSecret = FIsSecret;
            copy.FIsPublic = FIsPublic;
            copy.FParamSet = BufferUtils.CloneArray(FParamSet);
            copy.SetCurve(copy.FParamSet);
            copy.FDigestParamSet = BufferUtils.CloneArray(FDigestParamSet);
            copy.FEncryptionParamSet = BufferUtils.CloneArray(FEncryptionParamSet);
            // The validation cache is copied after SetCurve, which cleared it, so the copy keeps
            // the source's cached verdict instead of validating again.
            copy.FValidated = FValidated;
            copy.FValidationResult = FValidationResult;
            return copy;
        }
        /// <summary>
        /// Full clone with the scalar then dropped; ClearSecret also clears the copied validation
        /// cache.
        /// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters parameters = null) {
            TElCustomCryptoKey result = Clone(parameters);
            TElGOST3410_2001PublicKeyCryptoKey copy = result as TElGOST3410_2001PublicKeyCryptoKey;
            copy.ClearSecret();
            return result;
        }
        /// <summary>
        /// Reset empties all four key buffers and both flags, so the secret scalar is cleared too,
        /// and the parameter sets return to their defaults.
        /// </summary>
        public override void ClearPublic() {
            Reset();
        }
        /// <summary>
        /// Leaves the point and parameter sets intact; the cache is cleared because validity
        /// depends on whether a scalar is present.
        /// </summary>
        public override void ClearSecret() {
            FD = Utils.EmptyArray();
            FIsSecret = false;
            FValidated = false;
            FValidationResult = false;
        }
        /// <summary>
        /// Compares the private scalar (unless publicOnly), both coordinates and all three
        /// parameter sets by content.
        /// Two keys that lack the same values compare equal on those values, since empty and null
        /// both count as length 0.
        /// </summary>
        public override bool Equals(TElCustomCryptoKey source, bool publicOnly, TElCPParameters parameters = null) {
            byte[] prop = null;
            try {
                // Keys of another algorithm never compare equal, whatever their bytes.
                if (Algorithm != source.Algorithm)
                    return false;
                bool result = true;
                if (!publicOnly) {
                    prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_D, null);
                    // Lengths are compared before CompareMem, so CompareMem only runs over a
                    // length both buffers share.
                    result = LengthOf(FD) == LengthOf(prop) && BufferUtils.CompareMem(FD, 0, prop, 0, LengthOf(FD));
                }
                // The coordinates are compared in stored, reversed order, which the source's EC_QX
                // and EC_QY properties return for keys of this class.
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QX, null);
                result = result && LengthOf(FQX) == LengthOf(prop) && BufferUtils.CompareMem(FQX, 0, prop, 0, LengthOf(FQX));
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QY, null);
                result = result && LengthOf(FQY) == LengthOf(prop) && BufferUtils.CompareMem(FQY, 0, prop, 0, LengthOf(FQY));
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FParamSet);
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FDigestParamSet);
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FEncryptionParamSet);
                return result;
            } finally {
                Utils.ReleaseArray(ref prop);
            }
        }
        /// <summary>
        /// Performs the same checks as Equals with publicOnly set to true: algorithm, both
        /// coordinates and all three parameter sets, but never the scalar.
        /// </summary>
        public override bool Matches(TElCustomCryptoKey source, TElCPParameters parameters = null) {
            byte[] prop = null;
            try {
                if (Algorithm != source.Algorithm)
                    return false;
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QX, null);
                bool result = LengthOf(FQX) == LengthOf(prop) && BufferUtils.CompareMem(FQX, 0, prop, 0, LengthOf(FQX));
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_EC_QY, null);
                result = result && LengthOf(FQY) == LengthOf(prop) && BufferUtils.CompareMem(FQY, 0, prop, 0, LengthOf(FQY));
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FParamSet);
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FDigestParamSet);
                prop = source.GetKeyProp((byte[])CryptoProvConsts.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                result = result && BufferUtils.CompareContent(prop, FEncryptionParamSet);
                return result;
            } finally {
                Utils.ReleaseArray(ref prop);
            }
        }
        /// <summary>
        /// Dispatches on the property OID. Key buffers and parameter sets are returned through
        /// CloneArray, and OIDs not listed here go to the base class. Only the EC_CURVE branch and
        /// the base class use defaultValue; the others return null when the value is missing.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null) {
            byte[] qx = null;
            byte[] qy = null;
            Utils.SetLength(ref qx, 0);
            Utils.SetLength(ref qy, 0);
            byte[] result = null;
            // An empty FParamSet yields defaultValue rather than an empty array.
            if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_CURVE)) {
                if (LengthOf(FParamSet) > 0)
                    result = BufferUtils.CloneArray(FParamSet);
                else
                    result = defaultValue;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_CURVE_INT))
                result = CryptoProvUtils.GetBufferFromInteger(FDomainParams.Curve);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_FIELD)) {
                // Only this one field value maps to an OID; any other field type yields null.
                if (FDomainParams.Field == 24832)
                    result = (byte[])Consts.SB_OID_FLD_CUSTOM;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_FIELD_INT))
                result = CryptoProvUtils.GetBufferFromInteger(FDomainParams.Field);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_FIELD_BITS))
                result = CryptoProvUtils.GetBufferFromInteger(FDomainParams.FieldBits);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_SUBGROUP_BITS))
                result = CryptoProvUtils.GetBufferFromInteger(FDomainParams.SubgroupBits);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_QX))
                result = BufferUtils.CloneArray(FQX);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_QY))
                result = BufferUtils.CloneArray(FQY);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_Q)) {
                Utils.SetLength(ref FQ, LengthOf(FQX) + LengthOf(FQY));
                qx = BufferUtils.GetReverseByteArray(FQX);
                qy = BufferUtils.GetReverseByteArray(FQY);
                BufferUtils.SBMove(qx, 0, FQ, 0, LengthOf(qx));
                BufferUtils.SBMove(qy, 0, FQ, LengthOf(qx), LengthOf(qy));
                result = BufferUtils.CloneArray(FQ);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_D))
                result = BufferUtils.CloneArray(FD);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_P)) {
                // Each domain-parameter branch returns null, not defaultValue, when the parameter
                // is empty.
                if (LengthOf(FDomainParams.P) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.P);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_A)) {
                if (LengthOf(FDomainParams.A) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.A);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_B)) {
                if (LengthOf(FDomainParams.B) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.B);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_N)) {
                if (LengthOf(FDomainParams.N) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.N);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_X)) {
                if (LengthOf(FDomainParams.X) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.X);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_Y)) {
                if (LengthOf(FDomainParams.Y) > 0)
                    result = BufferUtils.CloneArray(FDomainParams.Y);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_PARAMSET))
                result = BufferUtils.CloneArray(FParamSet);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                result = BufferUtils.CloneArray(FDigestParamSet);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                result = BufferUtils.CloneArray(FEncryptionParamSet);
            else
                result = base.GetKeyProp(propId, defaultValue);
            // The scratch coordinate buffers are released here; only the EC_Q branch fills them.
            Utils.ReleaseArray(ref qx);
            Utils.ReleaseArray(ref qy);
            return result;
        }
        /// <summary>
        /// Stores a property by OID. The validity cache is cleared first, so the next GetIsValid
        /// call checks again even if the property is not one of this class's own.
        /// </summary>
        public override void SetKeyProp(byte[] propId, byte[] value) {
            FValidated = false;
            FValidationResult = false;
            // EC_CURVE and GOST_R3410_PARAMSET act the same way: both replace FParamSet and select
            // the curve, and both throw 88077 for an unsupported OID.
            if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_CURVE)) {
                FParamSet = BufferUtils.CloneArray(value);
                SetCurve(FParamSet);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_QX)) {
                // FIsPublic turns true only when the other coordinate is already non-empty, so
                // setting QX and then QY, in either order, marks the key public. Neither branch
                // ever clears the flag.
                FQX = BufferUtils.CloneArray(value);
                if (LengthOf(FQY) > 0)
                    FIsPublic = true;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_QY)) {
                FQY = BufferUtils.CloneArray(value);
                if (LengthOf(FQX) > 0)
                    FIsPublic = true;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_Q)) {
                // The encoded point must be exactly 64 bytes; each coordinate is one 32-byte half.
                int length = LengthOf(value);
                if (length != 64)
                    throw new EElCryptoKeyError(88077, "Invalid property value");
                Utils.SetLength(ref FQ, length);
                Utils.SetLength(ref FQX, length >> 1);
                Utils.SetLength(ref FQY, length >> 1);
                // Example: for value bytes 00..3F, FQX takes bytes 00..1F and FQY takes 20..3F.
                // Both are then reversed, giving FQX = 1F..00 and FQY = 3F..20, while FQ keeps the
                // bytes as given.
                BufferUtils.SBMove(value, 0, FQ, 0, length);
                BufferUtils.SBMove(value, 0, FQX, 0, LengthOf(FQX));
                BufferUtils.SBMove(value, LengthOf(FQX), FQY, 0, LengthOf(FQY));
                FQX = BufferUtils.GetReverseByteArray(FQX);
                FQY = BufferUtils.GetReverseByteArray(FQY);
                FIsPublic = true;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_EC_D)) {
                // Any value, including an empty one, sets FIsSecret; the length check for a secret
                // happens only in GetIsValid.
                FD = BufferUtils.CloneArray(value);
                FIsSecret = true;
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_PARAMSET)) {
                FParamSet = BufferUtils.CloneArray(value);
                SetCurve(FParamSet);
            } else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                FDigestParamSet = BufferUtils.CloneArray(value);
            else if (BufferUtils.CompareContent(propId, CryptoProvConsts.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                FEncryptionParamSet = BufferUtils.CloneArray(value);
            else
                base.SetKeyProp(propId, value);
        }
        /// <summary>
        /// The provider uses the meta class to create keys of this type and to learn the actual
        /// type behind them.
        /// </summary>
        public override TElCustomCryptoKey.MetaClass GetMetaClass() {
            return KeyMetaClass.Instance;
        }
        public sealed class KeyMetaClass : TElBuiltInCryptoKey.MetaClass {
            internal static readonly KeyMetaClass Instance;
            public KeyMetaClass() {
            }
            public override Type get_ActualType() {
                return typeof(TElGOST3410_2001PublicKeyCryptoKey);
            }
            static KeyMetaClass() {
                Instance = new KeyMetaClass();
            }
            public override object @new(TElCustomCryptoProvider provider) {
                return new TElGOST3410_2001PublicKeyCryptoKey(provider);
            }
        }
    }
}
