/*
 * Holds one GOST R 34.10-2001 elliptic-curve key for the built-in crypto provider. The key is made
 * of the public point as X and Y coordinates, the private scalar D, and three OID parameter sets,
 * the first of which also picks the curve domain parameters. Material comes in through Generate,
 * ImportPublic, ImportSecret or SetKeyProp and goes out through ExportPublic, ExportSecret or
 * GetKeyProp. The import and export paths both rely on SetKeyProp and GetKeyProp for the 64-byte Q
 * form, whose two halves pass through ChangeByteOrder on the way in and out. Any change clears a
 * cached validity result, which GetIsValid rebuilds on demand. The constructor creates the
 * domain-parameter object and then calls Reset, and Destroy frees everything.
 */
using System;

namespace sbx200N
{
    internal sealed class TElBuiltInGOST341001CryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// True once the key holds both public coordinates. It is set by Generate, by an EC_Q
        /// value, or by EC_QX/EC_QY once the other coordinate is already non-empty. Reset clears
        /// it. While it is false, the raw form of ExportPublic reports size 0.
        /// </summary>
        internal bool FPublic;

        /// <summary>
        /// True once a D value has been stored through SetKeyProp(EC_D) or Generate. Reset and
        /// ClearSecret clear it. GetIsValid only demands a non-empty D when this flag is set.
        /// </summary>
        internal bool FSecret;

        /// <summary>
        /// X coordinate in stored order. For EC_Q it is the first half of the 64-byte value after
        /// ChangeByteOrder, and EC_QX reads or writes it without conversion.
        /// </summary>
        internal byte[] FQX;

        /// <summary>
        /// Y coordinate in stored order, the second half of an EC_Q value after ChangeByteOrder.
        /// </summary>
        internal byte[] FQY;

        /// <summary>
        /// Concatenated Q form. GetKeyProp(EC_Q) rebuilds it from FQX and FQY on every request, so
        /// its length is only current right after that call.
        /// </summary>
        internal byte[] FQ;

        /// <summary>
        /// Private scalar as passed to SetKeyProp(EC_D) or filled by Generate. Raw import and raw
        /// export pass it through ChangeByteOrder, but the standard ASN.1 forms do not.
        /// </summary>
        internal byte[] FD;

        /// <summary>
        /// Curve parameters used by Generate, GetIsValid and the domain-value properties of
        /// GetKeyProp. Within this class only SetCurveOID writes to it, by assigning CurveOID.
        /// </summary>
        internal SBECCommon.TElECDomainParameters FDomainParams;

        /// <summary>
        /// Curve parameter-set OID. Every path that changes it also hands the same value to
        /// SetCurveOID, so FDomainParams.CurveOID follows it.
        /// </summary>
        internal byte[] FParamSet;

        /// <summary>
        /// Digest parameter-set OID. It is stored, compared in Equals and Matches, and written into
        /// the standard export, but this class does not otherwise check it.
        /// </summary>
        internal byte[] FDigestParamSet;

        /// <summary>
        /// Encryption parameter-set OID, handled the same way as the digest parameter set.
        /// </summary>
        internal byte[] FEncryptionParamSet;

        /// <summary>
        /// Tells whether FValid holds a current answer. Every mutator resets it, and GetIsValid
        /// sets it after computing.
        /// </summary>
        internal bool FValidityChecked;

        /// <summary>
        /// Cached result of the last full check in GetIsValid. It only means something while
        /// FValidityChecked is true.
        /// </summary>
        internal bool FValid;

        /// <summary>
        /// Chooses the curve by OID. Only the six GOST CP curve OIDs listed below are accepted; any
        /// other value, including an empty one, throws error 88077 and leaves
        /// FDomainParams.CurveOID unchanged. The validity cache is cleared before the check, so
        /// even a rejected call forces a recheck.
        /// </summary>
        internal void SetCurveOID(byte[] curveOID)
        {
            FValidityChecked = false;
            FValid = false;
            if (!SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_TEST) && !SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_A) && !SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_B) && !SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_C) && !SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHA) && !SBUtils.__Global.CompareContent(curveOID, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHB))
            {
                throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
            }
            FDomainParams.CurveOID = curveOID;
        }

        protected internal override bool GetIsPublic()
        {
            return FPublic;
        }

        protected internal override bool GetIsSecret()
        {
            return FSecret;
        }

        /// <summary>
        /// Keys of this class can always be exported; both export methods hand out D and Q on
        /// request.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            return true;
        }

        /// <summary>
        /// Keys exist only in memory. GetKeyContainer returns null to match.
        /// </summary>
        protected internal override bool GetIsPersistent()
        {
            return false;
        }

        /// <summary>
        /// Computes validity once per change and caches it. The domain parameters must pass Check.
        /// Public keys need non-empty QX and QY, and secret keys need a non-empty D. Only then is
        /// the full ValidateKey test run.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            bool result;
            if (FValidityChecked)
            {
                result = FValid;
            }
            else
            {
                // If the domain parameters fail, the coordinate checks are skipped and the key is
                // cached as invalid.
                bool flag = FDomainParams.Check();
                if (flag)
                {
                    if (FPublic)
                    {
                        flag = flag && ((FQX == null) ? 0 : FQX.Length) > 0;
                        flag = flag && ((FQY == null) ? 0 : FQY.Length) > 0;
                    }
                    if (FSecret)
                    {
                        flag = flag && ((FD == null) ? 0 : FD.Length) > 0;
                    }
                    // ValidateKey also runs on a key that has neither flag set, and then gets the
                    // empty arrays that Reset left behind.
                    if (flag)
                    {
                        flag = (flag && SBECCommon.__Global.ValidateKey(FDomainParams, FD, FQX, FQY));
                    }
                }
                FValid = flag;
                FValidityChecked = true;
                result = flag;
            }
            return result;
        }

        /// <summary>
        /// Fixed algorithm identifier. Equals and Matches give false at once when the other key
        /// reports a different value.
        /// </summary>
        protected internal override int GetAlgorithm()
        {
            return 29706;
        }

        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        /// <summary>
        /// Fixed at 512 whatever the curve is. Generate does not read the bits argument either.
        /// </summary>
        protected internal override int GetBits()
        {
            return 512;
        }

        /// <summary>
        /// FDomainParams must exist before Reset runs, because Reset calls SetCurveOID, which
        /// writes into it.
        /// </summary>
        public TElBuiltInGOST341001CryptoKey(SBCryptoProv.TElCustomCryptoProvider provider)
            : base(provider)
        {
            FDomainParams = new SBECCommon.TElECDomainParameters();
            Reset();
        }

        /// <summary>
        /// FreeAndNil takes an object by reference, so the domain parameters go through a temporary
        /// and the nulled value is copied back. The base class is destroyed last, after all owned
        /// arrays have been released.
        /// </summary>
        public override void Destroy()
        {
            object obj = FDomainParams;
            SBUtils.__Global.FreeAndNil(ref obj);
            FDomainParams = (SBECCommon.TElECDomainParameters)obj;
            SBUtils.__Global.ReleaseArray(ref FQX);
            SBUtils.__Global.ReleaseArray(ref FQY);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FD);
            SBUtils.__Global.ReleaseArray(ref FParamSet);
            SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
            SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
            base.Destroy();
        }

        /// <summary>
        /// Returns the key to its default, empty state: no coordinates, no D, the CP_A curve, and
        /// the CP digest and CP_A encryption parameter sets. The base reset runs first, so the
        /// state set here is what remains.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FQX, 0);
            SBUtils.__Global.SetLength(ref FQY, 0);
            SBUtils.__Global.SetLength(ref FD, 0);
            FParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
            // Reset depends on this call accepting CP_A; any change to the default must stay in
            // SetCurveOID's accepted list.
            SetCurveOID((byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A);
            FDigestParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
            FEncryptionParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
            FPublic = false;
            FSecret = false;
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Creates a fresh key pair on the current curve. Parameters are applied first, so a
        /// parameter-set property in them switches the curve before generation. The bits argument
        /// is not read. On success both flags are set; if an exception is thrown, both stay
        /// cleared.
        /// </summary>
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
        {
            int qxSize = 0;
            int qySize = 0;
            // Each entry goes through SetKeyProp, so an unsupported curve OID throws here, before
            // any existing key material is dropped.
            if (parameters != null)
            {
                int count = parameters.Count;
                for (int i = 0; i < count; i++)
                {
                    SetKeyProp(parameters.get_OIDs(i), parameters[i]);
                }
            }
            FPublic = false;
            FSecret = false;
            FValidityChecked = false;
            FValid = false;
            // Empty parameter set means no curve was selected, so generation is refused with error
            // 88077.
            if (((FParamSet == null) ? 0 : FParamSet.Length) == 0)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid elliptic curve domain parameters");
            }
            int dSize = 0;
            // First pass: its result is ignored, and it serves to fill dSize, qxSize and qySize.
            // The three buffers are then sized to match, and the second call below does the real
            // generation.
            SBGOST341001.__Global.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize);
            SBUtils.__Global.SetLength(ref FD, dSize);
            SBUtils.__Global.SetLength(ref FQX, qxSize);
            SBUtils.__Global.SetLength(ref FQY, qySize);
            // Second pass with correctly sized buffers. Only a failure here is reported as error
            // 88095.
            if (!SBGOST341001.__Global.Generate(FDomainParams.A, FDomainParams.B, FDomainParams.X, FDomainParams.Y, FDomainParams.N, FDomainParams.P, FDomainParams.Field, ref FD, ref dSize, ref FQX, ref qxSize, ref FQY, ref qySize))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            }
            SBUtils.__Global.SetLength(ref FD, dSize);
            SBUtils.__Global.SetLength(ref FQX, qxSize);
            SBUtils.__Global.SetLength(ref FQY, qySize);
            // The cached Q form is emptied because it describes the old point; the next
            // GetKeyProp(EC_Q) rebuilds it.
            SBUtils.__Global.SetLength(ref FQ, 0);
            FPublic = true;
            FSecret = true;
        }

        /// <summary>
        /// Loads only the public point. With STD_FORMAT set, the buffer must hold an ASN.1
        /// structure that also carries the three parameter-set OIDs. Otherwise the count bytes are
        /// taken as a raw EC_Q value, which SetKeyProp only accepts at exactly 64 bytes.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] raw = null;
            byte[] algOID = null;
            byte[] algParams = null;
            try
            {
                // ClearPublic calls Reset, which also drops the secret and restores the default
                // parameter sets, so it runs before the supplied parameters are applied.
                ClearPublic();
                if (parameters != null)
                {
                    int paramCount = parameters.Count;
                    for (int i = 0; i < paramCount; i++)
                    {
                        SetKeyProp(parameters.get_OIDs(i), parameters[i]);
                    }
                }
                // When STD_FORMAT is absent, GetBoolParameter returns the false default, so the
                // raw path is taken.
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try
                    {
                        // Any error in the outer structure throws error 88070. The finally block
                        // frees the parse tree on every exit.
                        if (!tElASN1ConstrainedTag.LoadFromBuffer(buffer, startIndex, count))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        // Expects exactly one top-level SEQUENCE (ASN.1 tag 0x30, decimal 48).
                        if (tElASN1ConstrainedTag.Count != 1 || !tElASN1ConstrainedTag.GetField(0).CheckType(48, true))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(0));
                        // The SEQUENCE must have exactly three parts: an AlgorithmIdentifier
                        // SEQUENCE, a SEQUENCE of parameter OIDs, and an OCTET STRING (tag 4)
                        // holding Q.
                        if (tElASN1ConstrainedTag2.Count != 3 || !tElASN1ConstrainedTag2.GetField(0).CheckType(48, true) || !tElASN1ConstrainedTag2.GetField(1).CheckType(48, true) || !tElASN1ConstrainedTag2.GetField(2).CheckType(4, false))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tElASN1ConstrainedTag2.GetField(0), ref algOID, ref algParams, false) != 0)
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        // A well-formed structure for another algorithm gets the distinct error
                        // 88085 rather than 88070.
                        if (!SBUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");
                        }
                        // The parameter SEQUENCE must hold exactly three OBJECT IDENTIFIERs (tag
                        // 6), in the order curve, digest, encryption.
                        if (SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).Count != 3 || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0).CheckType(6, false) || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(1).CheckType(6, false) || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(2).CheckType(6, false))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        // The curve OID is validated before it is stored in FParamSet, so an
                        // unsupported curve throws while FParamSet still holds the Reset default.
                        SetCurveOID(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0)).Content);
                        FParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0)).Content;
                        FDigestParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(1)).Content;
                        FEncryptionParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(2)).Content;
                        // Q goes through the same path as the raw form, so a point that is not 64
                        // bytes is rejected here with error 88077.
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(2)).Content);
                        return;
                    }
                    finally
                    {
                        object obj = tElASN1ConstrainedTag;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        tElASN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                    }
                }
                // Raw form: the bytes are copied out so SetKeyProp keeps its own copy, and the
                // temporary is released in finally.
                SBUtils.__Global.SetLength(ref raw, count);
                SBUtils.__Global.SBMove(buffer, startIndex, raw, 0, count);
                SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, raw);
                return;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref raw);
            }
        }

        /// <summary>
        /// Loads the private key and, in the standard form, the public point and parameter sets as
        /// well. Unlike ImportPublic, this does not call Reset, so a raw import keeps any public
        /// point already stored.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] raw = null;
            byte[] algOID = null;
            byte[] algParams = null;
            try
            {
                if (parameters != null)
                {
                    int paramCount = parameters.Count;
                    for (int i = 0; i < paramCount; i++)
                    {
                        SetKeyProp(parameters.get_OIDs(i), parameters[i]);
                    }
                }
                // Clearing D comes after the parameters are applied, so an EC_D entry among the
                // parameters is wiped before the buffer is read.
                ClearSecret();
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try
                    {
                        if (!tElASN1ConstrainedTag.LoadFromBuffer(buffer, startIndex, count))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        if (tElASN1ConstrainedTag.Count != 1 || !tElASN1ConstrainedTag.GetField(0).CheckType(48, true))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(0));
                        // Same layout as the public structure, plus a fourth OCTET STRING holding
                        // D. Exactly four fields are required.
                        if (tElASN1ConstrainedTag2.Count != 4 || !tElASN1ConstrainedTag2.GetField(0).CheckType(48, true) || !tElASN1ConstrainedTag2.GetField(1).CheckType(48, true) || !tElASN1ConstrainedTag2.GetField(2).CheckType(4, false) || !tElASN1ConstrainedTag2.GetField(3).CheckType(4, false))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tElASN1ConstrainedTag2.GetField(0), ref algOID, ref algParams, false) != 0)
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        if (!SBUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");
                        }
                        if (SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).Count != 3 || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0).CheckType(6, false) || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(1).CheckType(6, false) || !SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(2).CheckType(6, false))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        SetCurveOID(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0)).Content);
                        FParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(0)).Content;
                        FDigestParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(1)).Content;
                        FEncryptionParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(1)).GetField(2)).Content;
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(2)).Content);
                        // D from the standard form is stored without ChangeByteOrder, while the
                        // raw path below converts it.
                        SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(3)).Content);
                        return;
                    }
                    finally
                    {
                        object obj = tElASN1ConstrainedTag;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        tElASN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                    }
                }
                SBUtils.__Global.SetLength(ref raw, count);
                // With count 0, nothing is stored, and the key is left without a secret after
                // ClearSecret.
                if (count > 0)
                {
                    SBUtils.__Global.SBMove(buffer, startIndex, raw, 0, count);
                    SetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBUtils.__Global.ChangeByteOrder(raw));
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref raw);
            }
        }

        /// <summary>
        /// Writes the public key. With STD_FORMAT, a caller can pass size 0 to learn the estimated
        /// size; a smaller non-zero size throws error 88080. In the raw form a small size does not
        /// throw: size is set to the needed length and nothing is written.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] qx = null;
            byte[] qy = null;
            byte[] raw = null;
            try
            {
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    // Called for its side effect: it rebuilds FQ so the size estimate below counts
                    // the current point.
                    GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    // Estimate is the sum of the variable parts plus 80 bytes for ASN.1 overhead.
                    // For example, with a 64-byte Q and three 7-byte OIDs it is 7+64+7+7+80 = 165.
                    int estimatedSize = ((FParamSet == null) ? 0 : FParamSet.Length) + ((FQ == null) ? 0 : FQ.Length) + ((FDigestParamSet == null) ? 0 : FDigestParamSet.Length) + ((FEncryptionParamSet == null) ? 0 : FEncryptionParamSet.Length) + 80;
                    // The estimate only decides whether to try encoding. SaveToBuffer then writes
                    // to the buffer and updates size, and it can still fail with error 88080.
                    if (estimatedSize <= size)
                    {
                        SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag = new SBASN1Tree.TElASN1ConstrainedTag();
                        try
                        {
                            // Builds the same SEQUENCE { AlgorithmIdentifier, SEQUENCE of three
                            // OIDs, OCTET STRING Q } that ImportPublic parses. The
                            // AlgorithmIdentifier is written with empty parameters.
                            tElASN1ConstrainedTag.TagId = 48;
                            SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(true)));
                            tElASN1ConstrainedTag2.TagId = 48;
                            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tElASN1ConstrainedTag2, (byte[])SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
                            tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(true)));
                            tElASN1ConstrainedTag2.TagId = 48;
                            SBASN1Tree.TElASN1SimpleTag tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FDigestParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FEncryptionParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(false)));
                            tElASN1SimpleTag.TagId = 4;
                            tElASN1SimpleTag.Content = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                            if (!tElASN1ConstrainedTag.SaveToBuffer(ref buffer, ref size))
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                            }
                        }
                        finally
                        {
                            object obj = tElASN1ConstrainedTag;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            tElASN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                        }
                        return;
                    }
                    // Size query: when size is zero, only the estimate is returned.
                    if (size == 0)
                    {
                        size = estimatedSize;
                        return;
                    }
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                else
                {
                    if (!FPublic)
                    {
                        size = 0;
                        return;
                    }
                    // Coordinates are converted the same way GetKeyProp(EC_Q) does it, so this raw
                    // output matches the 64-byte Q form and can be read back by the raw
                    // ImportPublic.
                    qx = SBUtils.__Global.ChangeByteOrder(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null));
                    qy = SBUtils.__Global.ChangeByteOrder(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null));
                    // Checked against size, not against the buffer's length. For example, two
                    // 32-byte coordinates with size 50 set size to 64 and write nothing.
                    if (((qx == null) ? 0 : qx.Length) + ((qy == null) ? 0 : qy.Length) > size)
                    {
                        size = ((qx == null) ? 0 : qx.Length) + ((qy == null) ? 0 : qy.Length);
                        return;
                    }
                    // X goes first and Y after it. The result is written at startIndex and size
                    // becomes the total length.
                    SBUtils.__Global.SetLength(ref raw, ((qx == null) ? 0 : qx.Length) + ((qy == null) ? 0 : qy.Length));
                    SBUtils.__Global.SBMove(qx, 0, raw, 0, (qx == null) ? 0 : qx.Length);
                    SBUtils.__Global.SBMove(qy, 0, raw, (qx == null) ? 0 : qx.Length, (qy == null) ? 0 : qy.Length);
                    size = ((raw == null) ? 0 : raw.Length);
                    SBUtils.__Global.SBMove(raw, 0, buffer, startIndex, size);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref qx);
                SBUtils.__Global.ReleaseArray(ref qy);
                SBUtils.__Global.ReleaseArray(ref raw);
            }
        }

        /// <summary>
        /// Writes the private key; without a secret, size is set to 0 and nothing is written. The
        /// standard form follows the same size-query rules as ExportPublic and adds D as a final
        /// OCTET STRING. The raw form writes D after ChangeByteOrder, matching what the raw
        /// ImportSecret expects.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] d = null;
            try
            {
                if (!FSecret)
                {
                    size = 0;
                }
                else if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                    // Estimate is like the public one plus the length of D. For example,
                    // 7+32+64+7+7+80 = 197 with a 32-byte D and 7-byte OIDs.
                    int estimatedSize = ((FParamSet == null) ? 0 : FParamSet.Length) + ((FD == null) ? 0 : FD.Length) + ((FQ == null) ? 0 : FQ.Length) + ((FDigestParamSet == null) ? 0 : FDigestParamSet.Length) + ((FEncryptionParamSet == null) ? 0 : FEncryptionParamSet.Length) + 80;
                    if (estimatedSize <= size)
                    {
                        SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag = new SBASN1Tree.TElASN1ConstrainedTag();
                        try
                        {
                            tElASN1ConstrainedTag.TagId = 48;
                            SBASN1Tree.TElASN1ConstrainedTag tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(true)));
                            tElASN1ConstrainedTag2.TagId = 48;
                            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tElASN1ConstrainedTag2, (byte[])SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
                            tElASN1ConstrainedTag2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(true)));
                            tElASN1ConstrainedTag2.TagId = 48;
                            SBASN1Tree.TElASN1SimpleTag tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FDigestParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag2.GetField(tElASN1ConstrainedTag2.AddField(false)));
                            tElASN1SimpleTag.TagId = 6;
                            tElASN1SimpleTag.Content = FEncryptionParamSet;
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(false)));
                            tElASN1SimpleTag.TagId = 4;
                            tElASN1SimpleTag.Content = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
                            // D is written exactly as stored, matching the unconverted read in the
                            // standard ImportSecret.
                            tElASN1SimpleTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(tElASN1ConstrainedTag.GetField(tElASN1ConstrainedTag.AddField(false)));
                            tElASN1SimpleTag.TagId = 4;
                            tElASN1SimpleTag.Content = GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                            if (!tElASN1ConstrainedTag.SaveToBuffer(ref buffer, ref size))
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                            }
                        }
                        finally
                        {
                            object obj = tElASN1ConstrainedTag;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            tElASN1ConstrainedTag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                        }
                    }
                    else
                    {
                        // Size 0 is a size query and gets the estimate; any other too-small size
                        // throws error 88080.
                        if (size != 0)
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        size = estimatedSize;
                    }
                }
                else
                {
                    d = SBUtils.__Global.ChangeByteOrder(GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null));
                    // If D does not fit, size reports the needed length and the buffer is left
                    // untouched; no exception is raised.
                    if (((d == null) ? 0 : d.Length) > size)
                    {
                        size = ((d == null) ? 0 : d.Length);
                    }
                    else
                    {
                        size = ((d == null) ? 0 : d.Length);
                        SBUtils.__Global.SBMove(d, 0, buffer, startIndex, size);
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref d);
            }
        }

        /// <summary>
        /// Builds a deep copy on the same provider. The constructor's Reset runs first and is then
        /// overwritten field by field. The parameters argument is not read.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            TElBuiltInGOST341001CryptoKey key = new TElBuiltInGOST341001CryptoKey(FCryptoProvider);
            key.FD = SBUtils.__Global.CloneArray(FD);
            key.FQ = SBUtils.__Global.CloneArray(FQ);
            key.FQX = SBUtils.__Global.CloneArray(FQX);
            key.FQY = SBUtils.__Global.CloneArray(FQY);
            key.FSecret = FSecret;
            key.FPublic = FPublic;
            key.FParamSet = SBUtils.__Global.CloneArray(FParamSet);
            // Keeps the copy's domain parameters in line with its parameter set. SetCurveOID
            // clears the validity cache, so the source's cache is copied only after this call.
            key.SetCurveOID(key.FParamSet);
            key.FDigestParamSet = SBUtils.__Global.CloneArray(FDigestParamSet);
            key.FEncryptionParamSet = SBUtils.__Global.CloneArray(FEncryptionParamSet);
            key.FValidityChecked = FValidityChecked;
            key.FValid = FValid;
            return key;
        }

        /// <summary>
        /// A full copy with D then cleared; the public point and parameter sets are kept.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
            TElBuiltInGOST341001CryptoKey key = result as TElBuiltInGOST341001CryptoKey;
            key.ClearSecret();
            return result;
        }

        public override void ClearPublic()
        {
            Reset();
        }

        /// <summary>
        /// D becomes an empty array rather than null, and the public point and parameter sets are
        /// left alone.
        /// </summary>
        public override void ClearSecret()
        {
            FD = SBUtils.__Global.EmptyArray();
            FSecret = false;
            FValidityChecked = false;
            FValid = false;
        }

        /// <summary>
        /// Compares key material through the other key's properties, so any key reporting the same
        /// algorithm can be compared. Unless publicOnly is set, D must match in length and bytes.
        /// QX, QY and the three parameter sets must always match. Any mismatch makes the result
        /// false.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] prop = null;
            bool result;
            try
            {
                result = false;
                bool flag;
                if (Algorithm == source.Algorithm)
                {
                    flag = true;
                    if (!publicOnly)
                    {
                        prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                        flag = flag && ((FD == null) ? 0 : FD.Length) == ((prop == null) ? 0 : prop.Length);
                        flag = flag && SBUtils.__Global.CompareMem(FD, 0, prop, 0, (FD == null) ? 0 : FD.Length);
                    }
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                    flag = flag && ((FQX == null) ? 0 : FQX.Length) == ((prop == null) ? 0 : prop.Length);
                    flag = flag && SBUtils.__Global.CompareMem(FQX, 0, prop, 0, (FQX == null) ? 0 : FQX.Length);
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                    flag = flag && ((FQY == null) ? 0 : FQY.Length) == ((prop == null) ? 0 : prop.Length);
                    flag = flag && SBUtils.__Global.CompareMem(FQY, 0, prop, 0, (FQY == null) ? 0 : FQY.Length);
                    // The parameter sets are compared by content with CompareContent, unlike the
                    // coordinates, which are checked by explicit length and then CompareMem.
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FParamSet));
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FDigestParamSet));
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FEncryptionParamSet));
                }
                else
                {
                    flag = false;
                }
                result = flag;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref prop);
            }
            return result;
        }

        /// <summary>
        /// Same test as Equals with publicOnly set: D is never compared, so a public-only key
        /// matches its full key pair.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] prop = null;
            bool result;
            try
            {
                result = false;
                bool flag;
                if (Algorithm == source.Algorithm)
                {
                    flag = true;
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
                    flag = flag && ((FQX == null) ? 0 : FQX.Length) == ((prop == null) ? 0 : prop.Length);
                    flag = flag && SBUtils.__Global.CompareMem(FQX, 0, prop, 0, (FQX == null) ? 0 : FQX.Length);
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                    flag = flag && ((FQY == null) ? 0 : FQY.Length) == ((prop == null) ? 0 : prop.Length);
                    flag = flag && SBUtils.__Global.CompareMem(FQY, 0, prop, 0, (FQY == null) ? 0 : FQY.Length);
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FParamSet));
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FDigestParamSet));
                    prop = source.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET, null);
                    flag = (flag && SBUtils.__Global.CompareContent(prop, FEncryptionParamSet));
                }
                else
                {
                    flag = false;
                }
                result = flag;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref prop);
            }
            return result;
        }

        /// <summary>
        /// Returns copies, so callers cannot change the stored arrays; EC_Q is the exception and
        /// also refreshes FQ. Domain values that are empty give null rather than defaultValue. Only
        /// EC_CURVE falls back to defaultValue, and unknown properties go to the base class.
        /// </summary>
        public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null)
        {
            byte[] qx = null;
            byte[] qy = null;
            SBUtils.__Global.SetLength(ref qx, 0);
            SBUtils.__Global.SetLength(ref qy, 0);
            byte[] result = null;
            if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
            {
                // An empty parameter set gives defaultValue rather than an empty array.
                if (((FParamSet == null) ? 0 : FParamSet.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FParamSet);
                }
                else
                {
                    result = defaultValue;
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
            {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Curve);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // Only this field code maps to an OID. For any other field value the result is
                // null.
                if (FDomainParams.Field == 24832)
                {
                    result = (byte[])SBConstants.__Global.SB_OID_FLD_CUSTOM;
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
            {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.Field);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
            {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.FieldBits);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
            {
                result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FDomainParams.SubgroupBits);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
            {
                result = SBUtils.__Global.CloneArray(FQX);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
            {
                result = SBUtils.__Global.CloneArray(FQY);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
            {
                // Rebuilds FQ on every request from the current coordinates, each passed through
                // ChangeByteOrder, with X first. Two 32-byte coordinates give a 64-byte Q, the
                // only length SetKeyProp(EC_Q) accepts.
                SBUtils.__Global.SetLength(ref FQ, ((FQX == null) ? 0 : FQX.Length) + ((FQY == null) ? 0 : FQY.Length));
                qx = SBUtils.__Global.ChangeByteOrder(FQX);
                qy = SBUtils.__Global.ChangeByteOrder(FQY);
                SBUtils.__Global.SBMove(qx, 0, FQ, 0, (qx == null) ? 0 : qx.Length);
                SBUtils.__Global.SBMove(qy, 0, FQ, (qx == null) ? 0 : qx.Length, (qy == null) ? 0 : qy.Length);
                result = SBUtils.__Global.CloneArray(FQ);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
            {
                result = SBUtils.__Global.CloneArray(FD);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
            {
                // Domain values come straight from FDomainParams and are copied out only when
                // non-empty.
                if (((FDomainParams.P == null) ? 0 : FDomainParams.P.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.P);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
            {
                if (((FDomainParams.A == null) ? 0 : FDomainParams.A.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.A);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
            {
                if (((FDomainParams.B == null) ? 0 : FDomainParams.B.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.B);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
            {
                if (((FDomainParams.N == null) ? 0 : FDomainParams.N.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.N);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
            {
                if (((FDomainParams.X == null) ? 0 : FDomainParams.X.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.X);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
            {
                if (((FDomainParams.Y == null) ? 0 : FDomainParams.Y.Length) > 0)
                {
                    result = SBUtils.__Global.CloneArray(FDomainParams.Y);
                }
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                result = SBUtils.__Global.CloneArray(FParamSet);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
            {
                result = SBUtils.__Global.CloneArray(FDigestParamSet);
            }
            else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
            {
                result = SBUtils.__Global.CloneArray(FEncryptionParamSet);
            }
            else
            {
                result = base.GetKeyProp(propID, defaultValue);
            }
            SBUtils.__Global.ReleaseArray(ref qx);
            SBUtils.__Global.ReleaseArray(ref qy);
            return result;
        }

        /// <summary>
        /// Stores a property by ID and invalidates the cached validity first, even for IDs that are
        /// passed on to the base class. Values are copied, so the caller keeps ownership of its
        /// array.
        /// </summary>
        public override void SetKeyProp(byte[] propID, byte[] value)
        {
            FValidityChecked = false;
            FValid = false;
            if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
            {
                // EC_CURVE and GOST_R3410_PARAMSET both write FParamSet. SetCurveOID then checks
                // the value and throws error 88077 for unsupported curves.
                FParamSet = SBUtils.__Global.CloneArray(value);
                SetCurveOID(FParamSet);
                return;
            }
            if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
            {
                FQX = SBUtils.__Global.CloneArray(value);
                // A single coordinate does not make the key public. FPublic is set only when the
                // other coordinate is already non-empty, and storing an empty coordinate never
                // clears it.
                if (((FQY == null) ? 0 : FQY.Length) > 0)
                {
                    FPublic = true;
                    return;
                }
            }
            else
            {
                if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
                {
                    FQY = SBUtils.__Global.CloneArray(value);
                    if (((FQX == null) ? 0 : FQX.Length) > 0)
                    {
                        FPublic = true;
                        return;
                    }
                }
                else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
                {
                    // Q must be exactly 64 bytes; any other length, including null, throws error
                    // 88077 before any field changes.
                    if (((value == null) ? 0 : value.Length) != 64)
                    {
                        throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
                    }
                    SBUtils.__Global.SetLength(ref FQ, (value == null) ? 0 : value.Length);
                    // Each coordinate gets half the value, 64 >> 1 = 32 bytes. Bytes 0–31 become X
                    // and bytes 32–63 become Y, and each is then converted with ChangeByteOrder.
                    SBUtils.__Global.SetLength(ref FQX, ((value == null) ? 0 : value.Length) >> 1);
                    SBUtils.__Global.SetLength(ref FQY, ((value == null) ? 0 : value.Length) >> 1);
                    SBUtils.__Global.SBMove(value, 0, FQ, 0, (value == null) ? 0 : value.Length);
                    SBUtils.__Global.SBMove(value, 0, FQX, 0, (FQX == null) ? 0 : FQX.Length);
                    SBUtils.__Global.SBMove(value, (FQX == null) ? 0 : FQX.Length, FQY, 0, (FQY == null) ? 0 : FQY.Length);
                    FQX = SBUtils.__Global.ChangeByteOrder(FQX);
                    FQY = SBUtils.__Global.ChangeByteOrder(FQY);
                    FPublic = true;
                    return;
                }
                else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
                {
                    // Any value, including an empty one, sets FSecret. GetIsValid later rejects an
                    // empty D.
                    FD = SBUtils.__Global.CloneArray(value);
                    FSecret = true;
                    return;
                }
                else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
                {
                    FParamSet = SBUtils.__Global.CloneArray(value);
                    SetCurveOID(FParamSet);
                    return;
                }
                else if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                {
                    FDigestParamSet = SBUtils.__Global.CloneArray(value);
                    return;
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                    {
                        FEncryptionParamSet = SBUtils.__Global.CloneArray(value);
                        return;
                    }
                    // IDs not handled here are passed to the base class.
                    base.SetKeyProp(propID, value);
                }
            }
        }

        /// <summary>
        /// Returns the shared metaclass, so every key of this type reports the same instance.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return TElBuiltInGOST341001CryptoKey.KeyMetaClass.Instance;
        }

        /// <summary>
        /// Factory that lets the provider create this key type without naming it directly.
        /// </summary>
        public sealed class KeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            /// <summary>
            /// Single shared instance returned by GetMetaClass.
            /// </summary>
            internal static readonly TElBuiltInGOST341001CryptoKey.KeyMetaClass Instance = new TElBuiltInGOST341001CryptoKey.KeyMetaClass();

            public override Type get_ActualType()
            {
                return typeof(TElBuiltInGOST341001CryptoKey);
            }

            /// <summary>
            /// The new key comes from the normal constructor and so starts in the Reset default
            /// state on the CP_A curve.
            /// </summary>
            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
            {
                return new TElBuiltInGOST341001CryptoKey(provider);
            }
        }
    }
}
