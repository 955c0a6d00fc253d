/*
 * Holds a GOST R 34.10-2001 elliptic-curve key for the built-in crypto provider: the public point
 * coordinates, the private value, and three parameter-set OIDs that choose the curve, digest and
 * encryption parameters. Every property change goes through SetKeyProp, which clears the cached
 * validity result. Every curve change goes through ApplyParamSet, which accepts only six known
 * curve OIDs and hands the chosen one to FDomainParams. Keys enter through Generate, SetKeyProp,
 * or ImportPublic/ImportSecret, which take either raw bytes or an ASN.1 SEQUENCE read by
 * ReadKeyParameters. They leave through the matching Export methods and GetKeyProp. The packed
 * 64-byte public form stores each coordinate with its bytes reversed relative to FQx and FQy.
 */
namespace SBBuiltInGOSTKeys {
    internal sealed class TElBuiltInGOST341001CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey {
        /// <summary>
        /// ASN.1 universal tag numbers for SEQUENCE, OCTET STRING and OBJECT IDENTIFIER, used to
        /// check and build the standard-format key encoding.
        /// </summary>
        private const byte TagSequence = 48;
        private const byte TagOctetString = 4;
        private const byte TagObjectId = 6;

        /// <summary>
        /// Set by Generate, by SetKeyProp for Q, or by SetKeyProp for QX/QY once the other
        /// coordinate is already non-empty; Reset turns it off.
        /// </summary>
        internal bool FPublic;
        /// <summary>
        /// Set by Generate or by SetKeyProp for D; ClearSecret and Reset turn it off.
        /// </summary>
        internal bool FSecret;
        /// <summary>
        /// FQx and FQy hold the public coordinates in the byte order passed to the generator and
        /// ValidateKey; the packed Q form holds each of them reversed.
        /// </summary>
        internal byte[] FQx;
        internal byte[] FQy;
        /// <summary>
        /// Scratch copy of the packed public point, rebuilt by each GetKeyProp call for Q, so its
        /// length is current only right after such a call.
        /// </summary>
        internal byte[] FQ;
        internal byte[] FD;
        /// <summary>
        /// Curve description read by Generate and GetIsValid; its CurveOID is set only through
        /// ApplyParamSet, which keeps it in step with FParamSet.
        /// </summary>
        internal SBECCommon.TElECDomainParameters FDomainParams;
        internal byte[] FParamSet;
        internal byte[] FDigestParamSet;
        internal byte[] FEncryptionParamSet;
        /// <summary>
        /// Cache for GetIsValid: while FValidityChecked is true, FValid is returned without
        /// recomputing. Every path that changes key material or parameters clears both.
        /// </summary>
        internal bool FValidityChecked;
        internal bool FValid;

        /// <summary>
        /// Treats null as length zero, so callers need no separate null check.
        /// </summary>
        private static int LengthOf(byte[] buffer) {
            return buffer != null ? buffer.Length : 0;
        }

        /// <summary>
        /// Returns null instead of an empty array, so GetKeyProp reports absent domain values as
        /// null.
        /// </summary>
        private static byte[] CloneIfNotEmpty(byte[] buffer) {
            return LengthOf(buffer) > 0 ? SBBufferUtils.__Global.CloneArray(buffer) : null;
        }

        /// <summary>
        /// Arrays of different length never match, with null counted as length zero; otherwise all
        /// bytes are compared.
        /// </summary>
        private static bool SameContent(byte[] own, byte[] other) {
            return LengthOf(own) == LengthOf(other) &&
                   SBBufferUtils.__Global.CompareMem(own, 0, other, 0, LengthOf(own));
        }

        /// <summary>
        /// Sends each OID/value pair through SetKeyProp, so parameters given to Generate or the
        /// Import methods get the same checks and side effects as a direct property set. A null
        /// collection does nothing.
        /// </summary>
        private void ApplyParameters(SBCryptoProv.TElCPParameters parameters) {
            if (parameters == null)
                return;
            for (int index = 0; index < parameters.Count; index++)
                SetKeyProp(parameters.get_OIDs(index), parameters[index]);
        }

        /// <summary>
        /// The validity flags are cleared before the check, so even a rejected OID leaves the
        /// cached result cleared. Only the six listed curve OIDs are accepted; anything else throws
        /// 88077 and leaves CurveOID unchanged.
        /// </summary>
        internal void ApplyParamSet(byte[] paramSet) {
            FValidityChecked = false;
            FValid = false;
            if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_TEST) ||
                SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_A) ||
                SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_B) ||
                SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_C) ||
                SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHA) ||
                SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHB))
                FDomainParams.CurveOID = paramSet;
            else
                throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
        }

        protected internal override bool GetIsPublic() {
            return FPublic;
        }

        protected internal override bool GetIsSecret() {
            return FSecret;
        }

        /// <summary>
        /// Fixed answers: the key reports itself exportable and not persistent, and it has no key
        /// container.
        /// </summary>
        protected internal override bool GetIsExportable() {
            return true;
        }

        protected internal override bool GetIsPersistent() {
            return false;
        }

        /// <summary>
        /// The result is cached until a change clears FValidityChecked. The domain check runs
        /// first. A public key then needs both coordinates, and a secret key needs a non-empty
        /// private value. Only after that does ValidateKey check the values against the curve. A
        /// key with neither flag set still goes to ValidateKey with whatever arrays it holds.
        /// </summary>
        protected internal override bool GetIsValid() {
            if (FValidityChecked)
                return FValid;

            bool valid = FDomainParams.Check();
            if (valid) {
                if (FPublic)
                    valid = LengthOf(FQx) > 0 && LengthOf(FQy) > 0;
                if (FSecret)
                    valid = valid && LengthOf(FD) > 0;
                if (valid)
                    valid = SBECCommon.__Global.ValidateKey(FDomainParams, FD, FQx, FQy);
            }

            // The result is cached even when false, so an invalid key is not rechecked until
            // something changes it.
            FValid = valid;
            FValidityChecked = true;
            return valid;
        }

        protected internal override int GetAlgorithm() {
            return 29706;
        }

        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer() {
            return null;
        }

        /// <summary>
        /// The reported size is fixed and does not depend on the selected curve.
        /// </summary>
        protected internal override int GetBits() {
            return 512;
        }

        /// <summary>
        /// Reset sets the default curve through FDomainParams, so FDomainParams must exist before
        /// Reset runs.
        /// </summary>
        public TElBuiltInGOST341001CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider) {
            FDomainParams = new SBECCommon.TElECDomainParameters();
            Reset();
        }

        /// <summary>
        /// FreeAndNil takes a ref object, so the field goes through a local of that type and the
        /// nulled value is written back. The byte arrays are released before the base class is
        /// destroyed.
        /// </summary>
        public override void Destroy() {
            object domainParams = FDomainParams;
            SBUtils.__Global.FreeAndNil(ref domainParams);
            FDomainParams = (SBECCommon.TElECDomainParameters)domainParams;
            SBUtils.__Global.ReleaseArray(ref FQx);
            SBUtils.__Global.ReleaseArray(ref FQy);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FD);
            SBUtils.__Global.ReleaseArray(ref FParamSet);
            SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
            SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
            base.Destroy();
        }

        /// <summary>
        /// Restores the defaults: no key material, the CP_A curve param set applied to
        /// FDomainParams, and the CP digest and CP_A encryption param sets. ClearPublic also lands
        /// here, so clearing the public half clears the private half as well.
        /// </summary>
        public override void Reset() {
            base.Reset();
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FQx, 0);
            SBUtils.__Global.SetLength(ref FQy, 0);
            SBUtils.__Global.SetLength(ref FD, 0);
            // FParamSet and ApplyParamSet must change together: GetKeyProp and the encoders read
            // FParamSet, while generation and validation read FDomainParams.
            FParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
            ApplyParamSet((byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A);
            FDigestParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
            FEncryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
            FPublic = false;
            FSecret = false;
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// The curve comes from the current param set, which parameters may change before
        /// generation. The flags are cleared first, so a failure leaves a key that reports neither
        /// half.
        /// </summary>
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null,
            SBTypes.TSBProgressFunc progressFunc = null, object data = null) {
            ApplyParameters(parameters);

            FPublic = false;
            FSecret = false;
            FValidityChecked = false;
            FValid = false;

            // An empty FParamSet means no curve was chosen, so generation is refused with 88077.
            if (LengthOf(FParamSet) == 0)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077,
                    "Invalid elliptic curve domain parameters");

            int dSize = 0;
            int qxSize = 0;
            int qySize = 0;
            // The return value of this first call is ignored. Only the sizes it writes back are
            // used to size FD, FQx and FQy before the second call produces the key.
            SBGOST341001.__Global.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y,
                FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQx, ref qxSize,
                ref FQy, ref qySize);
            SBUtils.__Global.SetLength(ref FD, dSize);
            SBUtils.__Global.SetLength(ref FQx, qxSize);
            SBUtils.__Global.SetLength(ref FQy, qySize);
            if (!SBGOST341001.__Global.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y,
                    FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQx, ref qxSize,
                    ref FQy, ref qySize))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            // Trims the arrays to the sizes the generator reported.
            SBUtils.__Global.SetLength(ref FD, dSize);
            SBUtils.__Global.SetLength(ref FQx, qxSize);
            SBUtils.__Global.SetLength(ref FQy, qySize);
            // FQ is emptied because it would still describe the old point; GetKeyProp for Q
            // rebuilds it.
            SBUtils.__Global.SetLength(ref FQ, 0);
            FPublic = true;
            FSecret = true;
        }

        /// <summary>
        /// Field 0 of keyInfo must be an AlgorithmIdentifier naming GOST R 34.10-2001. Field 1 must
        /// be a SEQUENCE holding the curve, digest and encryption param-set OIDs in that order.
        /// Both callers have already checked that field 1 is a SEQUENCE, which the cast relies on.
        /// </summary>
        private void ReadKeyParameters(SBASN1Tree.TElASN1ConstrainedTag keyInfo) {
            byte[] algorithmOid = null;
            byte[] algorithmParams = null;
            // A nonzero return means the AlgorithmIdentifier could not be parsed.
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(keyInfo.GetField(0), ref algorithmOid,
                    ref algorithmParams, false) != 0)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");

            if (!SBBufferUtils.__Global.CompareContent(algorithmOid, SBConstants.__Global.SB_OID_GOST_R3410_2001))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");

            SBASN1Tree.TElASN1ConstrainedTag paramSets = (SBASN1Tree.TElASN1ConstrainedTag)keyInfo.GetField(1);
            // Exactly three OIDs are required; a missing or extra param set, or any non-OID
            // element, throws 88070.
            if (paramSets.Count != 3 ||
                !paramSets.GetField(0).CheckType(TagObjectId, false) ||
                !paramSets.GetField(1).CheckType(TagObjectId, false) ||
                !paramSets.GetField(2).CheckType(TagObjectId, false))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");

            byte[] paramSet = ((SBASN1Tree.TElASN1SimpleTag)paramSets.GetField(0)).Content;
            // ApplyParamSet runs before FParamSet is assigned, so an unsupported curve OID throws
            // and FParamSet keeps its old value. The digest and encryption OIDs are stored as
            // read.
            ApplyParamSet(paramSet);
            FParamSet = paramSet;
            FDigestParamSet = ((SBASN1Tree.TElASN1SimpleTag)paramSets.GetField(1)).Content;
            FEncryptionParamSet = ((SBASN1Tree.TElASN1SimpleTag)paramSets.GetField(2)).Content;
        }

        /// <summary>
        /// ClearPublic runs Reset, so any previous private value and custom param sets are dropped
        /// before parameters apply. With SB_KEYPROP_STD_FORMAT true, the input is an ASN.1 SEQUENCE
        /// of algorithm, param sets and an OCTET STRING holding the packed point. Otherwise the
        /// bytes are the packed point itself.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count,
            SBCryptoProv.TElCPParameters parameters = null) {
            byte[] raw = null;
            try {
                ClearPublic();
                ApplyParameters(parameters);
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters,
                        (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try {
                        // The buffer must decode to exactly one top-level SEQUENCE; extra
                        // top-level elements make it invalid.
                        if (!tag.LoadFromBuffer(buffer, startIndex, count) || tag.Count != 1 ||
                            !tag.GetField(0).CheckType(TagSequence, true))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                "Invalid key material");

                        SBASN1Tree.TElASN1ConstrainedTag keyInfo = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
                        // The public layout has exactly three elements; ImportSecret expects a
                        // fourth one holding the private value.
                        if (keyInfo.Count != 3 ||
                            !keyInfo.GetField(0).CheckType(TagSequence, true) ||
                            !keyInfo.GetField(1).CheckType(TagSequence, true) ||
                            !keyInfo.GetField(2).CheckType(TagOctetString, false))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                "Invalid key material");

                        ReadKeyParameters(keyInfo);
                        // Q goes through SetKeyProp, which rejects anything but 64 bytes and
                        // splits the rest into reversed coordinates.
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q,
                            ((SBASN1Tree.TElASN1SimpleTag)keyInfo.GetField(2)).Content);
                    } finally {
                        object tagObject = tag;
                        SBUtils.__Global.FreeAndNil(ref tagObject);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                    }
                } else {
                    // The requested slice is first copied into an array of count bytes, so only
                    // those bytes reach SetKeyProp.
                    SBUtils.__Global.SetLength(ref raw, count);
                    SBBufferUtils.__Global.SBMove(buffer, startIndex, raw, 0, count);
                    SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, raw);
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref raw);
            }
        }

        /// <summary>
        /// Parameters are applied before ClearSecret, which touches only the private value, so
        /// curve choices made by parameters survive. Existing public coordinates stay unless the
        /// standard-format data replaces them.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int startIndex, int count,
            SBCryptoProv.TElCPParameters parameters = null) {
            byte[] raw = null;
            try {
                ApplyParameters(parameters);
                ClearSecret();
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters,
                        (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                    SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try {
                        if (!tag.LoadFromBuffer(buffer, startIndex, count) || tag.Count != 1 ||
                            !tag.GetField(0).CheckType(TagSequence, true))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                "Invalid key material");

                        SBASN1Tree.TElASN1ConstrainedTag keyInfo = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0);
                        // The secret layout adds a fourth element: algorithm, param sets, packed
                        // point, then private value. The public point is required here too.
                        if (keyInfo.Count != 4 ||
                            !keyInfo.GetField(0).CheckType(TagSequence, true) ||
                            !keyInfo.GetField(1).CheckType(TagSequence, true) ||
                            !keyInfo.GetField(2).CheckType(TagOctetString, false) ||
                            !keyInfo.GetField(3).CheckType(TagOctetString, false))
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                "Invalid key material");

                        // In the standard form the private value is stored as read, without byte
                        // reversal; the raw form below reverses it.
                        ReadKeyParameters(keyInfo);
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q,
                            ((SBASN1Tree.TElASN1SimpleTag)keyInfo.GetField(2)).Content);
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D,
                            ((SBASN1Tree.TElASN1SimpleTag)keyInfo.GetField(3)).Content);
                    } finally {
                        object tagObject = tag;
                        SBUtils.__Global.FreeAndNil(ref tagObject);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)tagObject;
                    }
                } else {
                    SBUtils.__Global.SetLength(ref raw, count);
                    // With count zero nothing is stored, so after ClearSecret the key simply has
                    // no private half.
                    if (count > 0) {
                        SBBufferUtils.__Global.SBMove(buffer, startIndex, raw, 0, count);
                        // Raw private bytes are reversed on input and reversed again by
                        // ExportSecret, so a raw export returns the bytes that were imported.
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D,
                            SBBufferUtils.__Global.GetReverseByteArray(raw));
                    }
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref raw);
            }
        }

        /// <summary>
        /// AddField(false) appends a simple tag and returns its index, which GetField uses to reach
        /// the new child.
        /// </summary>
        private static void AddSimpleTag(SBASN1Tree.TElASN1ConstrainedTag parent, byte tagId, byte[] content) {
            SBASN1Tree.TElASN1SimpleTag tag = (SBASN1Tree.TElASN1SimpleTag)parent.GetField(parent.AddField(false));
            tag.TagId = tagId;
            tag.Content = content;
        }

        /// <summary>
        /// Writes the two leading elements that ReadKeyParameters expects. The first is an
        /// AlgorithmIdentifier for GOST R 34.10-2001 with empty parameters. The second is a
        /// SEQUENCE of the curve, digest and encryption param-set OIDs.
        /// </summary>
        private void WriteAlgorithmAndParamSets(SBASN1Tree.TElASN1ConstrainedTag root) {
            SBASN1Tree.TElASN1ConstrainedTag algorithm =
                (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
            algorithm.TagId = TagSequence;
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithm,
                (byte[])SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);

            SBASN1Tree.TElASN1ConstrainedTag paramSets =
                (SBASN1Tree.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
            paramSets.TagId = TagSequence;
            AddSimpleTag(paramSets, TagObjectId, FParamSet);
            AddSimpleTag(paramSets, TagObjectId, FDigestParamSet);
            AddSimpleTag(paramSets, TagObjectId, FEncryptionParamSet);
        }

        /// <summary>
        /// In the standard form, a size at least as large as the estimate is written, size 0
        /// returns the estimate, and any other smaller size throws 88080. The raw form writes
        /// reversed X followed by reversed Y. If size is too small, it only returns the needed
        /// length in size. With no public half, size becomes 0.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size,
            SBCryptoProv.TElCPParameters parameters = null) {
            byte[] reversedX = null;
            byte[] reversedY = null;
            byte[] output = null;
            try {
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters,
                        (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                    // Called for its side effect: it rebuilds FQ so that the estimate below counts
                    // the current point.
                    GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    // The estimate sums the stored pieces plus a fixed 80. SaveToBuffer can still
                    // fail, which throws 88080.
                    int estimate = LengthOf(FParamSet) + LengthOf(FQ) + LengthOf(FDigestParamSet) +
                                   LengthOf(FEncryptionParamSet) + 80;
                    // The estimate is never 0 because of the fixed 80, so a size of 0 always
                    // reaches the query branch below.
                    if (estimate <= size) {
                        SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
                        try {
                            root.TagId = TagSequence;
                            WriteAlgorithmAndParamSets(root);
                            AddSimpleTag(root, TagOctetString,
                                GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null));
                            if (!root.SaveToBuffer(ref buffer, ref size))
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080,
                                    "Buffer too small");
                        } finally {
                            object rootObject = root;
                            SBUtils.__Global.FreeAndNil(ref rootObject);
                            root = (SBASN1Tree.TElASN1ConstrainedTag)rootObject;
                        }
                    } else if (size == 0) {
                        size = estimate;
                    } else {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                } else if (!FPublic) {
                    // A missing public half is not an error; callers see a length of zero.
                    size = 0;
                } else {
                    reversedX = SBBufferUtils.__Global.GetReverseByteArray(
                        GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null));
                    reversedY = SBBufferUtils.__Global.GetReverseByteArray(
                        GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null));
                    int total = LengthOf(reversedX) + LengthOf(reversedY);
                    // Example: with 32-byte coordinates, total is 64. A size of 0 or 63 only sets
                    // size to 64. A size of 64 or more copies 64 bytes to buffer at startIndex.
                    if (total > size) {
                        size = total;
                    } else {
                        SBUtils.__Global.SetLength(ref output, total);
                        SBBufferUtils.__Global.SBMove(reversedX, 0, output, 0, LengthOf(reversedX));
                        SBBufferUtils.__Global.SBMove(reversedY, 0, output, LengthOf(reversedX),
                            LengthOf(reversedY));
                        // size ends up as the number of bytes written, which may be less than the
                        // value passed in.
                        size = LengthOf(output);
                        SBBufferUtils.__Global.SBMove(output, 0, buffer, startIndex, size);
                    }
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref reversedX);
                SBUtils.__Global.ReleaseArray(ref reversedY);
                SBUtils.__Global.ReleaseArray(ref output);
            }
        }

        /// <summary>
        /// With no private half, size is set to 0 before the format flag is read. The standard form
        /// writes algorithm, param sets, packed Q and D, with the same size rules as ExportPublic.
        /// The raw form returns D reversed, or only the needed length when size is too small.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size,
            SBCryptoProv.TElCPParameters parameters = null) {
            byte[] reversedD = null;
            try {
                if (!FSecret) {
                    size = 0;
                } else if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters,
                               (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false)) {
                    // Rebuilds FQ so that LengthOf(FQ) in the estimate reflects the current point.
                    GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    int estimate = LengthOf(FParamSet) + LengthOf(FD) + LengthOf(FQ) + LengthOf(FDigestParamSet) +
                                   LengthOf(FEncryptionParamSet) + 80;
                    if (estimate <= size) {
                        SBASN1Tree.TElASN1ConstrainedTag root = new SBASN1Tree.TElASN1ConstrainedTag();
                        try {
                            root.TagId = TagSequence;
                            WriteAlgorithmAndParamSets(root);
                            AddSimpleTag(root, TagOctetString,
                                GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null));
                            AddSimpleTag(root, TagOctetString,
                                GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null));
                            if (!root.SaveToBuffer(ref buffer, ref size))
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080,
                                    "Buffer too small");
                        } finally {
                            object rootObject = root;
                            SBUtils.__Global.FreeAndNil(ref rootObject);
                            root = (SBASN1Tree.TElASN1ConstrainedTag)rootObject;
                        }
                    } else if (size == 0) {
                        size = estimate;
                    } else {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                } else {
                    reversedD = SBBufferUtils.__Global.GetReverseByteArray(
                        GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null));
                    // Example: for a 32-byte private value, a size of 16 sets size to 32 and
                    // writes nothing. A size of 32 makes CopyOut write 32 bytes and return 32.
                    size = LengthOf(reversedD) > size ? LengthOf(reversedD) : CopyOut(reversedD, buffer, startIndex);
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref reversedD);
            }
        }

        /// <summary>
        /// Copies all of source into buffer at startIndex and returns its length; the caller only
        /// compares that length against size.
        /// </summary>
        private static int CopyOut(byte[] source, byte[] buffer, int startIndex) {
            int length = LengthOf(source);
            SBBufferUtils.__Global.SBMove(source, 0, buffer, startIndex, length);
            return length;
        }

        /// <summary>
        /// The new key starts from its constructor's Reset defaults and then takes array copies of
        /// every field. ApplyParamSet on the copy clears the copy's validity cache, which is why
        /// the cached flags are copied after it.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null) {
            TElBuiltInGOST341001CryptoKey copy = new TElBuiltInGOST341001CryptoKey(FCryptoProvider);
            copy.FD = SBBufferUtils.__Global.CloneArray(FD);
            copy.FQ = SBBufferUtils.__Global.CloneArray(FQ);
            copy.FQx = SBBufferUtils.__Global.CloneArray(FQx);
            copy.FQy = SBBufferUtils.__Global.CloneArray(FQy);
            copy.FSecret = FSecret;
            copy.FPublic = FPublic;
            copy.FParamSet = SBBufferUtils.__Global.CloneArray(FParamSet);
            copy.ApplyParamSet(copy.FParamSet);
            copy.FDigestParamSet = SBBufferUtils.__Global.CloneArray(FDigestParamSet);
            copy.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
            copy.FValidityChecked = FValidityChecked;
            copy.FValid = FValid;
            return copy;
        }

        /// <summary>
        /// Makes a full clone, then ClearSecret removes the private value from the copy only; the
        /// source key keeps its private half.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null) {
            SBCryptoProv.TElCustomCryptoKey key = Clone(parameters);
            TElBuiltInGOST341001CryptoKey copy = key as TElBuiltInGOST341001CryptoKey;
            copy.ClearSecret();
            return key;
        }

        public override void ClearPublic() {
            Reset();
        }

        /// <summary>
        /// Only the private half is removed; the coordinates and param sets stay. The validity
        /// cache is cleared because the key changed.
        /// </summary>
        public override void ClearSecret() {
            FD = SBUtils.__Global.EmptyArray();
            FSecret = false;
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Compares the private value unless publicOnly is set, both coordinates and all three param sets. An absent half
        /// matches only an absent or empty half on the other key.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool publicOnly,
            SBCryptoProv.TElCPParameters parameters = null) {
            byte[] prop = null;
            try {
                // Keys of different algorithms are unequal before any property is read from the
                // other key.
                if (Algorithm != key.Algorithm)
                    return false;

                bool result = true;
                // When publicOnly is false, the private values are compared first, and a mismatch
                // skips all later comparisons.
                if (!publicOnly) {
                    prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                    result = SameContent(FD, prop);
                }
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                result = result && SameContent(FQx, prop);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                result = result && SameContent(FQy, prop);
                // The other key's values are read through GetKeyProp, so a key of another class is
                // compared by its properties rather than its fields.
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FParamSet);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FDigestParamSet);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FEncryptionParamSet);
                return result;
            } finally {
                SBUtils.__Global.ReleaseArray(ref prop);
            }
        }

        /// <summary>
        /// Works like Equals with publicOnly set: private values are ignored, so a public key
        /// matches the pair it came from when the coordinates and all three param sets agree.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null) {
            byte[] prop = null;
            try {
                if (Algorithm != key.Algorithm)
                    return false;

                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                bool result = SameContent(FQx, prop);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                result = result && SameContent(FQy, prop);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FParamSet);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FDigestParamSet);
                prop = key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                result = result && SBBufferUtils.__Global.CompareContent(prop, FEncryptionParamSet);
                return result;
            } finally {
                SBUtils.__Global.ReleaseArray(ref prop);
            }
        }

        /// <summary>
        /// Unknown property IDs fall through to the base class together with defaultValue. Among
        /// the IDs handled here, only EC_CURVE uses defaultValue.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propId, byte[] defaultValue = null) {
            byte[] reversedX = null;
            byte[] reversedY = null;
            byte[] result = null;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE)) {
                result = LengthOf(FParamSet) > 0 ? SBBufferUtils.__Global.CloneArray(FParamSet) : defaultValue;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT)) {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Curve);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD)) {
                // Any other field type gives null for this property.
                if (FDomainParams.Field == 24832)
                    result = (byte[])SBConstants.__Global.SB_OID_FLD_CUSTOM;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT)) {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Field);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS)) {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.FieldBits);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS)) {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.SubgroupBits);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX)) {
                result = SBBufferUtils.__Global.CloneArray(FQx);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY)) {
                result = SBBufferUtils.__Global.CloneArray(FQy);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q)) {
                // Rebuilds FQ from the current coordinates on every call: reversed X, then
                // reversed Y. Example: FQx = 01 02 … 20 and FQy = 21 … 40 give FQ = 20 … 02 01
                // followed by 40 … 22 21.
                SBUtils.__Global.SetLength(ref FQ, LengthOf(FQx) + LengthOf(FQy));
                reversedX = SBBufferUtils.__Global.GetReverseByteArray(FQx);
                reversedY = SBBufferUtils.__Global.GetReverseByteArray(FQy);
                SBBufferUtils.__Global.SBMove(reversedX, 0, FQ, 0, LengthOf(reversedX));
                SBBufferUtils.__Global.SBMove(reversedY, 0, FQ, LengthOf(reversedX), LengthOf(reversedY));
                result = SBBufferUtils.__Global.CloneArray(FQ);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D)) {
                result = SBBufferUtils.__Global.CloneArray(FD);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_P)) {
                result = CloneIfNotEmpty(FDomainParams.P);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_A)) {
                result = CloneIfNotEmpty(FDomainParams.A);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_B)) {
                result = CloneIfNotEmpty(FDomainParams.B);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_N)) {
                result = CloneIfNotEmpty(FDomainParams.N);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_X)) {
                result = CloneIfNotEmpty(FDomainParams.X);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Y)) {
                result = CloneIfNotEmpty(FDomainParams.Y);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET)) {
                result = SBBufferUtils.__Global.CloneArray(FParamSet);
            } else if (SBBufferUtils.__Global.CompareContent(propId,
                           SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET)) {
                result = SBBufferUtils.__Global.CloneArray(FDigestParamSet);
            } else if (SBBufferUtils.__Global.CompareContent(propId,
                           SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET)) {
                result = SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
            } else {
                result = base.GetKeyProp(propId, defaultValue);
            }

            SBUtils.__Global.ReleaseArray(ref reversedX);
            SBUtils.__Global.ReleaseArray(ref reversedY);
            return result;
        }

        /// <summary>
        /// Every set clears the validity cache, including sets handled by the base class.
        /// </summary>
        public override void SetKeyProp(byte[] propId, byte[] value) {
            FValidityChecked = false;
            FValid = false;
            if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE)) {
                FParamSet = SBBufferUtils.__Global.CloneArray(value);
                ApplyParamSet(FParamSet);
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QX)) {
                // FPublic turns on only when both coordinates are non-empty, whichever of the two
                // is set second.
                FQx = SBBufferUtils.__Global.CloneArray(value);
                if (LengthOf(FQy) > 0)
                    FPublic = true;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_QY)) {
                FQy = SBBufferUtils.__Global.CloneArray(value);
                if (LengthOf(FQx) > 0)
                    FPublic = true;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_Q)) {
                // The packed point must be exactly 64 bytes. The first 32 bytes become X and the
                // last 32 become Y, each reversed. Example: a value starting 20 1F … 01 yields an
                // FQx starting 01 02 … 20. FQ keeps the packed bytes as given.
                if (LengthOf(value) != 64)
                    throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
                SBUtils.__Global.SetLength(ref FQ, value.Length);
                SBUtils.__Global.SetLength(ref FQx, value.Length >> 1);
                SBUtils.__Global.SetLength(ref FQy, value.Length >> 1);
                SBBufferUtils.__Global.SBMove(value, 0, FQ, 0, value.Length);
                SBBufferUtils.__Global.SBMove(value, 0, FQx, 0, LengthOf(FQx));
                SBBufferUtils.__Global.SBMove(value, LengthOf(FQx), FQy, 0, LengthOf(FQy));
                FQx = SBBufferUtils.__Global.GetReverseByteArray(FQx);
                FQy = SBBufferUtils.__Global.GetReverseByteArray(FQy);
                FPublic = true;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_EC_D)) {
                // D's length is not checked against the curve here; GetIsValid does that later.
                FD = SBBufferUtils.__Global.CloneArray(value);
                FSecret = true;
            } else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET)) {
                // Handled like EC_CURVE: both property IDs set the curve param set and apply it.
                FParamSet = SBBufferUtils.__Global.CloneArray(value);
                ApplyParamSet(FParamSet);
            } else if (SBBufferUtils.__Global.CompareContent(propId,
                           SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET)) {
                // The digest and encryption param sets are stored without checks; only the curve
                // OID is restricted.
                FDigestParamSet = SBBufferUtils.__Global.CloneArray(value);
            } else if (SBBufferUtils.__Global.CompareContent(propId,
                           SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET)) {
                FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
            } else {
                base.SetKeyProp(propId, value);
            }
        }

        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() {
            return TElBuiltInGOST341001CryptoKey.KeyMetaClass.Instance;
        }

        public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass {
            internal static readonly TElBuiltInGOST341001CryptoKey.KeyMetaClass Instance;

            public KeyMetaClass() {
            }

            public override System.Type get_ActualType() {
                return typeof(TElBuiltInGOST341001CryptoKey);
            }

            static KeyMetaClass() {
                Instance = new TElBuiltInGOST341001CryptoKey.KeyMetaClass();
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider) {
                return new TElBuiltInGOST341001CryptoKey(provider);
            }
        }
    }
}
