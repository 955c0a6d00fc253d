/*
 * Holds one GOST R 34.10-2001 elliptic-curve key for the built-in crypto provider: the private
 * scalar FD, the public point halves FQX and FQY, and three parameter-set OIDs (curve, digest,
 * encryption) that travel with the key. Generate, ImportPublic, ImportSecret and Clone each fill
 * these fields, either directly or through SetKeyProp. Every change of curve passes through
 * ParameterChanged, which accepts only six curve OIDs and points FParameters at the chosen one.
 * GetKeyProp reverses the byte order of each point half, so the combined Q it returns has the same
 * layout that SetKeyProp(EC_Q) accepts. Validity is computed lazily by GetIsValid and cached in
 * FIsValid/FIsChecked; SetKeyProp, ParameterChanged, Reset, Generate and ClearSecret all clear
 * that cache.
 */
using System;
using SBConstants;
using SBCryptoProv;
using SBBufferUtils;
using SBCryptoProvUtils;
using SBTypes;
using SBUtils;
using SBECCommon;
using SBGOST341001;
using SBASN1Tree;
using SBPKCS7Utils;
using SBCryptoProvBuiltIn;

namespace taltalin
{
    /// <summary>
    /// Inherits the key-property plumbing from TElBuiltInCryptoKey; any property that GetKeyProp or
    /// SetKeyProp here does not recognize is forwarded to the base class.
    /// </summary>
    internal sealed class Duo : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
        /// <summary>
        /// Becomes true once QX and QY both hold bytes through SetKeyProp, once EC_Q is set, or
        /// after Generate. ExportPublic's raw path and GetIsValid read it.
        /// </summary>
        internal bool FIsPublic;
        /// <summary>
        /// Set by SetKeyProp(EC_D) and by Generate, and cleared by ClearSecret and Reset. While it
        /// is false, ExportSecret reports len 0 and writes nothing.
        /// </summary>
        internal bool FIsSecret;
        /// <summary>
        /// Public point halves, each stored in the reverse of the byte order used inside the
        /// combined EC_Q value; see SetKeyProp for the split and the reversal.
        /// </summary>
        internal byte[] FQX;
        internal byte[] FQY;
        /// <summary>
        /// Private scalar. ImportSecret's raw path stores the input bytes reversed, and
        /// ExportSecret's raw path reverses them back on the way out.
        /// </summary>
        internal byte[] FD;
        /// <summary>
        /// Scratch copy of the combined Q. GetKeyProp(EC_Q) rebuilds it from FQX and FQY on every
        /// call, so FQX and FQY, not this array, hold the point.
        /// </summary>
        internal byte[] FQ;
        /// <summary>
        /// Domain parameters for the current curve. ParameterChanged sets its CurveOID, and its A,
        /// B, X, Y, N, P and Field feed Generate and GetKeyProp. The constructor creates it and
        /// Destroy frees it.
        /// </summary>
        internal SBECCommon.TElECDomainParameters FParameters;
        /// <summary>
        /// OID bytes of the curve parameter set, mirrored into FParameters.CurveOID by
        /// ParameterChanged; Reset defaults it to CP_A.
        /// </summary>
        internal byte[] FCurveParamSet;
        /// <summary>
        /// The digest and encryption OIDs are only stored, compared and written to the standard
        /// encoding; no code here checks their values.
        /// </summary>
        internal byte[] FDigestParamSet;
        internal byte[] FEncryptionParamSet;
        /// <summary>
        /// FIsValid means something only while FIsChecked is true; together the two cache the
        /// verdict from GetIsValid.
        /// </summary>
        internal bool FIsValid;
        internal bool FIsChecked;

        /// <summary>
        /// Accepts a curve OID only when its bytes equal one of the six GOST CP curve OIDs listed
        /// below; any other value throws error 88077. The validity cache is cleared first, so it is
        /// cleared even when the value is rejected.
        /// </summary>
        internal void ParameterChanged(byte[] value)
        {
            FIsValid = false;
            FIsChecked = false;
            // The comparison is by byte content, so a fresh copy of an OID, for example one taken
            // from a parsed ASN.1 tree, matches the constant.
            if ((SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_TEST) || SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_A) || SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_B) || SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_C) || SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHA) || SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_EC_GOST_CP_XCHB))
                )
                FParameters.CurveOID = value;
            else
                throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
        }

        protected internal override bool GetIsPublic()
        {
            return FIsPublic;
        }

        protected internal override bool GetIsSecret()
        {
            return FIsSecret;
        }

        /// <summary>
        /// Keys of this class always report themselves exportable and non-persistent, and
        /// GetKeyContainer reports no container.
        /// </summary>
        protected internal override bool GetIsExportable()
        {
            return true;
        }

        protected internal override bool GetIsPersistent()
        {
            return false;
        }

        /// <summary>
        /// Returns the cached verdict when FIsChecked is set. Otherwise it checks the domain
        /// parameters, then requires non-empty QX and QY if the key is public and a non-empty D if
        /// it is secret, and finally runs ValidateKey. The outcome, true or false, is cached until
        /// some mutation clears FIsChecked.
        /// </summary>
        protected internal override bool GetIsValid()
        {
            bool result;
            if (FIsChecked)
                result = FIsValid;
            else
            {
                // A failed parameter check skips all key checks, and false is then cached.
                result = FParameters.Check();
                if (result)
                {
                    if (FIsPublic)
                    {
                        // result is already true at this point; each guard below makes the first
                        // failure stick, so later checks cannot turn it back to true.
                        if (result)
                        {
                            byte[] a = FQX;
                            int len;
                            if (a != null)
                                len = ((Array)a).Length;
                            else
                            {
                                len = 0;
                            }

                            // A null array and an empty array both count as length 0 and fail
                            // here.
                            result = len > 0;
                        }
                        else
                            result = false;

                        if (result)
                        {
                            byte[] a = FQY;
                            int len;
                            if (a != null)
                                len = ((Array)a).Length;
                            else
                            {
                                len = 0;
                            }

                            result = len > 0;
                        }
                        else
                            result = false;
                    }
                    // A key that is both public and secret must pass both sets of length checks.
                    if (FIsSecret)
                    {
                        if (result)
                        {
                            byte[] a = FD;
                            int len;
                            if (a != null)
                                len = ((Array)a).Length;
                            else
                            {
                                len = 0;
                            }

                            result = len > 0;
                        }
                        else
                            result = false;
                    }

                    // Reached only when every required field is non-empty; ValidateKey receives
                    // the stored arrays directly, in their stored byte order.
                    if (result)
                    {
                        result = result && SBECCommon.__Global.ValidateKey(FParameters, FD, FQX, FQY);
                    }
                }

                // The result is cached whatever it is, so a failed check is not repeated until
                // something clears FIsChecked.
                FIsValid = result;
                FIsChecked = true;
            }

            return result;
        }

        /// <summary>
        /// Fixed algorithm identifier; Equals and Matches return false at once for any key whose
        /// Algorithm differs.
        /// </summary>
        protected internal override int GetAlgorithm()
        {
            return 29706;
        }

        protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        /// <summary>
        /// Reports a fixed size that does not depend on the curve parameter set; Generate likewise
        /// ignores its bits argument.
        /// </summary>
        protected internal override int GetBits()
        {
            return 512;
        }

        /// <summary>
        /// FParameters must exist before Reset runs, because Reset calls ParameterChanged, which
        /// writes FParameters.CurveOID.
        /// </summary>
        public Duo(TElCustomCryptoProvider provider) : base(provider)
        {
            FParameters = new SBECCommon.TElECDomainParameters();
            Reset();
        }

        /// <summary>
        /// Frees the domain-parameter object and releases every byte array, then hands off to the
        /// base destructor; the key cannot be used afterwards.
        /// </summary>
        public override void Destroy()
        {
            // FreeAndNil takes a ref object, so the field passes through a local and gets the
            // result assigned back afterwards.
            object a = FParameters;
            SBUtils.__Global.FreeAndNil(ref a);
            FParameters = (SBECCommon.TElECDomainParameters) a;
            SBUtils.__Global.ReleaseArray(ref FQX);
            SBUtils.__Global.ReleaseArray(ref FQY);
            SBUtils.__Global.ReleaseArray(ref FD);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FCurveParamSet);
            SBUtils.__Global.ReleaseArray(ref FDigestParamSet);
            SBUtils.__Global.ReleaseArray(ref FEncryptionParamSet);
            base.Destroy();
        }

        /// <summary>
        /// Returns the key to its default empty state: no Q and no D, curve CP_A with the matching
        /// CP digest and encryption parameter sets, both flags false and the validity cache
        /// cleared.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FQX, 0);
            SBUtils.__Global.SetLength(ref FQY, 0);
            SBUtils.__Global.SetLength(ref FD, 0);
            // FCurveParamSet and FParameters.CurveOID receive the same OID so the stored set and
            // the live parameters agree; CP_A is on ParameterChanged's accepted list.
            FCurveParamSet = (byte[]) SBConstants.__Global.SB_OID_EC_GOST_CP_A;
            ParameterChanged((byte[]) SBConstants.__Global.SB_OID_EC_GOST_CP_A);
            FDigestParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP;
            FEncryptionParamSet = (byte[]) SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A;
            FIsPublic = false;
            FIsSecret = false;
            FIsValid = false;
            FIsChecked = false;
        }

        /// <summary>
        /// Produces a fresh key pair on the current curve. Supplied parameters are applied first
        /// through SetKeyProp, so they can switch the curve; any D, QX or QY they set is
        /// overwritten by the generator. The bits argument does not affect the result.
        /// </summary>
        public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc initProgress = null, object context = null)
        {
            int qxLen = 0;
            int qyLen = 0;

            // Each parameter goes through SetKeyProp, so a curve OID among them is checked by
            // ParameterChanged and can throw before any generation happens.
            if (parameters != null)
            {
                var endIndex = parameters.Count - 1;
                for (var i = 0; i <= endIndex; ++i)
                    SetKeyProp(parameters.get_OIDs(i), parameters[i]);
            }

            // The flags drop before generation, so if anything below throws, the key is marked
            // neither public nor secret.
            FIsPublic = false;
            FIsSecret = false;
            FIsValid = false;
            FIsChecked = false;

            byte[] v1 = FCurveParamSet;
            int len;
            if (v1 != null)
                len = ((Array)v1).Length;
            else
            {
                len = 0;
            }

            // With no curve parameter set there is nothing to generate on, so the call fails with
            // 88077.
            if (len == 0)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077,
                  "Invalid elliptic curve domain parameters");

            int dLen = 0;

            // First call: its return value is ignored, and only the lengths it writes back into
            // dLen, qxLen and qyLen are used, to size the three output arrays.
            SBGOST341001.__Global.Generate(FParameters.A, FParameters.B, FParameters.X, FParameters.Y,
              FParameters.N, FParameters.P, FParameters.Field, ref FD, ref dLen, ref FQX, ref qxLen, ref FQY, ref qyLen);
            
            SBUtils.__Global.SetLength(ref FD, dLen);
            SBUtils.__Global.SetLength(ref FQX, qxLen);
            SBUtils.__Global.SetLength(ref FQY, qyLen);

            // Second call fills the sized arrays; only a failure here is reported, as error 88095.
            if (!SBGOST341001.__Global.Generate(FParameters.A, FParameters.B, FParameters.X, FParameters.Y,
                  FParameters.N, FParameters.P, FParameters.Field, ref FD, ref dLen, ref FQX, ref qxLen, ref FQY, ref qyLen))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");

            // Trims each array to the length the generator reported on this second call.
            SBUtils.__Global.SetLength(ref FD, dLen);
            SBUtils.__Global.SetLength(ref FQX, qxLen);
            SBUtils.__Global.SetLength(ref FQY, qyLen);

            // FQ is emptied because GetKeyProp(EC_Q) rebuilds it from FQX and FQY when it is next
            // needed.
            SBUtils.__Global.SetLength(ref FQ, 0);

            // Both halves now exist; the validity cache stays cleared, so GetIsValid checks the
            // new key from scratch.
            FIsPublic = true;
            FIsSecret = true;
        }

        /// <summary>
        /// Loads a public point either as raw bytes or, when SB_KEYPROP_STD_FORMAT is true in
        /// parameters, as the DER structure that ExportPublic's standard path writes. In both cases
        /// the point reaches SetKeyProp(EC_Q), which demands exactly 64 bytes. Because ClearPublic
        /// calls Reset, any previous key content, the secret included, is wiped first.
        /// </summary>
        public override void ImportPublic(byte[] buffer, int index, int len, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] q = null;
            byte[] prmOID = null;
            byte[] prm = null;

            try
            {
                // ClearPublic resets the parameter sets, so it runs before the supplied parameters
                // are applied.
                ClearPublic();

                if (parameters != null)
                {
                    var endIndex = parameters.Count - 1;
                    for (var i = 0; i <= endIndex; ++i)
                        SetKeyProp(parameters.get_OIDs(i), parameters[i]);
                }

                // The flag defaults to false, so without it the buffer is treated as raw point
                // bytes.
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    // The tag tree is owned by this method and freed in the finally block below,
                    // whichever branch throws.
                    var tag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try
                    {
                        // Expected shape: one outer SEQUENCE whose three children are an
                        // AlgorithmIdentifier SEQUENCE, a SEQUENCE of three OIDs and an OCTET
                        // STRING holding Q. In ASN.1, tag 48 is SEQUENCE, 4 is OCTET STRING and 6
                        // is OBJECT IDENTIFIER.
                        if (((TElASN1ConstrainedTag) tag).LoadFromBuffer(buffer, index, len))
                        {
                            if ((((TElASN1ConstrainedTag) tag).Count == 1) && (((TElASN1ConstrainedTag) tag).GetField(0).CheckType(48, true)))
                            {
                                TElASN1ConstrainedTag publicKeyAlgorithm = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(((TElASN1ConstrainedTag)tag).GetField(0)));
                                if ((publicKeyAlgorithm.Count == 3) &&
                                  (publicKeyAlgorithm.GetField(0).CheckType(48, true)) &&
                                  (publicKeyAlgorithm.GetField(1).CheckType(48, true)) &&
                                  (publicKeyAlgorithm.GetField(2).CheckType(4, false))
                                )
                                {
                                    // A non-zero return means the AlgorithmIdentifier could not be
                                    // processed. prmOID receives the algorithm OID; prm is not
                                    // used further.
                                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(publicKeyAlgorithm.GetField(0), ref prmOID, ref prm, false) != 0)
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                          "Invalid key material");

                                    // Only the GOST R 34.10-2001 algorithm OID is accepted, so a
                                    // well-formed structure for another algorithm fails with 88085
                                    // rather than 88070.
                                    if (!SBBufferUtils.__Global.CompareContent(prmOID, SBConstants.__Global.SB_OID_GOST_R3410_2001))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085,
                                          "Unsupported key format");

                                    // The parameter SEQUENCE must hold exactly three OBJECT
                                    // IDENTIFIERs, in the order curve, digest, encryption.
                                    if ((SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).Count != 3) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(0).CheckType(6, false)) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(1).CheckType(6, false)) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(2).CheckType(6, false)))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070,
                                          "Invalid key material");

                                    // ParameterChanged runs before any field is assigned, so an
                                    // unsupported curve OID throws while the three parameter-set
                                    // fields still hold the values left by ClearPublic and the
                                    // supplied parameters.
                                    ParameterChanged(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(0)).Content);
                                    FCurveParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(0)).Content;
                                    FDigestParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(1)).Content;
                                    FEncryptionParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(1)).GetField(2)).Content;
                                    // The OCTET STRING content must be exactly 64 bytes, or
                                    // SetKeyProp throws 88077.
                                    SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.op_Implicit(publicKeyAlgorithm.GetField(2)).Content);
                                }
                                else
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                            }
                            else
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                        else
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                    }
                    finally
                    {
                        // Frees the parsed tree even when loading or validation threw.
                        object a = tag;
                        SBUtils.__Global.FreeAndNil(ref a);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag) a;
                    }
                }
                else
                {
                    // Raw path: the len bytes at index are copied and passed to SetKeyProp(EC_Q),
                    // so len must be 64; for example, len 65 throws 88077.
                    SBUtils.__Global.SetLength(ref q, len);
                    SBBufferUtils.__Global.SBMove(buffer, index, q, 0, len);
                    SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, q);
                }
            }
            finally
            {
                // SetKeyProp copied the bytes into FQ, FQX and FQY, so the temporary copy can be
                // released.
                SBUtils.__Global.ReleaseArray(ref q);
            }
        }

        /// <summary>
        /// Loads a private key as raw bytes or in the standard DER layout. The raw form replaces
        /// only D; the DER form also sets the three parameter sets and Q from the encoding.
        /// </summary>
        public override void ImportSecret(byte[] buffer, int index, int len, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] d = null;
            byte[] prmOID = null;
            byte[] prm = null;

            try
            {
                if (parameters != null)
                {
                    int endIndex = parameters.Count - 1;
                    for (int i = 0; i <= endIndex; i++)
                        SetKeyProp(parameters.get_OIDs(i), parameters[i]);
                }

                // ClearSecret runs after the parameters are applied, so it wipes any D passed in
                // through parameters; it leaves the parameter sets and Q alone.
                ClearSecret();
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    var tag = new SBASN1Tree.TElASN1ConstrainedTag();
                    try
                    {
                        // As in ImportPublic, a buffer that fails to load as ASN.1 gives error
                        // 88070.
                        if (((TElASN1ConstrainedTag)tag).LoadFromBuffer(buffer, index, len))
                        {
                            if ((((TElASN1ConstrainedTag) tag).Count == 1) &&
                              (((TElASN1ConstrainedTag) tag).GetField(0).CheckType(48, true)))
                            {
                                TElASN1ConstrainedTag privateKeyInfo = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(((TElASN1ConstrainedTag)tag).GetField(0)));
                                // Same layout as the public form plus a fourth child: an OCTET
                                // STRING holding D after the one holding Q.
                                if ((privateKeyInfo.Count == 4) &&
                                  (privateKeyInfo.GetField(0).CheckType(48, true)) &&
                                  (privateKeyInfo.GetField(1).CheckType(48, true)) &&
                                  (privateKeyInfo.GetField(2).CheckType(4, false)) &&
                                  (privateKeyInfo.GetField(3).CheckType(4, false)))
                                {
                                    // prmOID receives the algorithm OID that the check below
                                    // compares; prm is not used.
                                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(privateKeyInfo.GetField(0), ref prmOID, ref prm, false) != 0)
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                    if (!(SBBufferUtils.__Global.CompareContent(prmOID, SBConstants.__Global.SB_OID_GOST_R3410_2001)))
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");

                                    if ((SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).Count != 3) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(0).CheckType(6, false)) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(1).CheckType(6, false)) ||
                                      (!SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(2).CheckType(6, false))
                                    )
                                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");

                                    // As in ImportPublic, the curve OID is checked before any
                                    // field changes.
                                    ParameterChanged(
                                      SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(0)).Content);
                                    FCurveParamSet =
                                      SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(0)).Content;
                                    FDigestParamSet =
                                      SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(1)).Content;
                                    FEncryptionParamSet =
                                      SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(1)).GetField(2)).Content;
                                    // Q is set before D. Q must be 64 bytes, and D is stored
                                    // exactly as encoded, with no byte reversal, unlike the raw
                                    // path.
                                    SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q, SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(2)).Content);
                                    SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBASN1Tree.TElASN1CustomTag.op_Implicit(privateKeyInfo.GetField(3)).Content);
                                }
                                else
                                {
                                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                                }
                            }
                            else
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                            }
                        }
                        else
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
                        }
                    }
                    finally
                    {
                        object a = tag;
                        SBUtils.__Global.FreeAndNil(ref a);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)a;
                    }
                }
                else
                {
                    // Raw path: zero bytes leaves the key without a secret. Otherwise the bytes
                    // are stored reversed, for example input 01 02 03 becomes FD 03 02 01, and
                    // ExportSecret's raw path reverses them back.
                    SBUtils.__Global.SetLength(ref d, len);
                    if (len > 0)
                    {
                        SBBufferUtils.__Global.SBMove(buffer, index, d, 0, len);
                        SetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D, SBBufferUtils.__Global.GetReverseByteArray(d));
                    }
                }
            }
            finally
            {
                // SetKeyProp kept its own clone of the reversed bytes, so releasing d leaves FD
                // untouched.
                SBUtils.__Global.ReleaseArray(ref d);
            }
        }

        /// <summary>
        /// Writes the public key either as the DER structure that ImportPublic reads or as the raw
        /// concatenation of the two halves. On the standard path, len 0 is a size query. On the raw
        /// path, a too-small len gets the needed size back without an exception.
        /// </summary>
        public override void ExportPublic(ref byte[] buffer, int index, ref int len, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] QX = null;
            byte[] QY = null;
            byte[] q = null;
            try
            {
                // Standard path: the needed size is estimated from the content lengths before the
                // tree is built.
                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    // publKey only feeds the size estimate; the value written below is fetched
                    // again from GetKeyProp.
                    byte[] publKey = (byte[]) GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                    byte[] a = FCurveParamSet;
                    int len1;
                    if (a != null)
                        len1 = ((Array)a).Length;
                    else
                    {
                        len1 = 0;
                    }

                    byte[] a1 = publKey;
                    int len2;
                    if (a1 != null)
                        len2 = ((Array)a1).Length;
                    else
                    {
                        len2 = 0;
                    }

                    byte[] a2 = FDigestParamSet;
                    int len3;
                    if (a2 != null)
                        len3 = ((Array)a2).Length;
                    else
                    {
                        len3 = 0;
                    }

                    byte[] a3 = FEncryptionParamSet;
                    int len4;
                    if (a3 != null)
                        len4 = ((Array)a3).Length;
                    else
                    {
                        len4 = 0;
                    }

                    // Content lengths plus a fixed 80 bytes. For example, three 9-byte OIDs and a
                    // 64-byte Q give 9 + 64 + 9 + 9 + 80 = 171.
                    var length = len1 + len2 + len3 + len4 + 80;

                    // A large enough len builds and writes the encoding, len 0 returns the
                    // estimate, and any other smaller len throws 88080.
                    if (length <= len)
                    {
                        var tag = new SBASN1Tree.TElASN1ConstrainedTag();
                        try
                        {
                            // Builds SEQUENCE { AlgorithmIdentifier, SEQUENCE { curve OID, digest
                            // OID, encryption OID }, OCTET STRING Q }, the same shape that
                            // ImportPublic checks.
                            tag.TagId = 48;
                            TElASN1ConstrainedTag subjectPublicKeyInfo = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
                            subjectPublicKeyInfo.TagId = 48;
                            // The AlgorithmIdentifier is written with an empty parameter buffer;
                            // the GOST parameter sets go into the separate SEQUENCE built next.
                            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier((TElASN1ConstrainedTag)(subjectPublicKeyInfo), (byte[]) SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
                            subjectPublicKeyInfo = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
                            subjectPublicKeyInfo.TagId = 48;
                            TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(subjectPublicKeyInfo.GetField(subjectPublicKeyInfo.AddField(false))));
                            field.TagId = 6;
                            field.Content = FCurveParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(subjectPublicKeyInfo.GetField(subjectPublicKeyInfo.AddField(false))));
                            field.TagId = 6;
                            field.Content = FDigestParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(subjectPublicKeyInfo.GetField(subjectPublicKeyInfo.AddField(false))));
                            field.TagId = 6;
                            field.Content = FEncryptionParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
                            field.TagId = 4;
                            field.Content = (byte[])GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                            // A false return from SaveToBuffer is reported as the same 88080
                            // buffer error; on success len holds the encoded size.
                            if (!(tag.SaveToBuffer(ref buffer, ref len)))
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        finally
                        {
                            object a4 = tag;
                            SBUtils.__Global.FreeAndNil(ref a4);
                            tag = (SBASN1Tree.TElASN1ConstrainedTag)a4;
                        }
                    }
                    else if (len == 0)
                        len = length;
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                else
                {
                    // Raw path: a key without a public half exports nothing and reports len 0.
                    if (!FIsPublic)
                    {
                        len = 0;
                        return;
                    }

                    // GetKeyProp returns each half in stored order; reversing restores the order
                    // used in the combined Q, so the output matches GetKeyProp(EC_Q).
                    QX = SBBufferUtils.__Global.GetReverseByteArray((byte[]) GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX));
                    QY = SBBufferUtils.__Global.GetReverseByteArray((byte[]) GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY));

                    byte[] a = QX;
                    int len1;
                    if (a != null)
                        len1 = ((Array)a).Length;
                    else
                    {
                        len1 = 0;
                    }

                    byte[] a1 = QY;
                    int len2;
                    if (a1 != null)
                        len2 = ((Array)a1).Length;
                    else
                    {
                        len2 = 0;
                    }

                    // A buffer that is too small is not an error here: len is set to the needed
                    // size, for example 64 for a point set through EC_Q, and nothing is written.
                    if (len1 + len2 > len)
                    {
                        byte[] a2 = QX;
                        int len3;
                        if (a2 != null)
                            len3 = ((Array)a2).Length;
                        else
                        {
                            len3 = 0;
                        }

                        byte[] a3 = QY;
                        int len4;
                        if (a3 != null)
                            len4 = ((Array)a3).Length;
                        else
                        {
                            len4 = 0;
                        }

                        len = len3 + len4;
                        return;
                    }

                    byte[] a4 = QX;
                    int len5;
                    if (a4 != null)
                        len5 = ((Array)a4).Length;
                    else
                    {
                        len5 = 0;
                    }

                    byte[] a5 = QY;
                    int len6;
                    if (a5 != null)
                        len6 = ((Array)a5).Length;
                    else
                    {
                        len6 = 0;
                    }

                    // q is reversed QX followed by reversed QY; with 32-byte halves, q is 64 bytes
                    // and QX's bytes sit at offsets 0..31.
                    SBUtils.__Global.SetLength(ref q, len5 + len6);

                    byte[] s0 = QX;
                    int d0 = 0;
                    byte[] d1 = q;
                    int s1 = 0;

                    byte[] a6 = QX;
                    int len7;
                    if (a6 != null)
                        len7 = ((Array)a6).Length;
                    else
                    {
                        len7 = 0;
                    }

                    SBBufferUtils.__Global.SBMove(s0, d0, d1, s1, len7);

                    byte[] a7 = QY;
                    int d2 = 0;
                    byte[] d3 = q;

                    byte[] a8 = QX;
                    int index1;
                    if (a8 != null)
                        index1 = ((Array)a8).Length;
                    else
                    {
                        index1 = 0;
                    }

                    byte[] a9 = QY;
                    int len8;
                    if (a9 != null)
                        len8 = ((Array)a9).Length;
                    else
                    {
                        len8 = 0;
                    }

                    // Reversed QY is copied in at an offset equal to QX's length, so the two
                    // halves do not overlap.
                    SBBufferUtils.__Global.SBMove(a7, d2, d3, index1, len8);
                    byte[] a10 = q;
                    int len9;
                    if (a10 != null)
                        len9 = ((Array)a10).Length;
                    else
                    {
                        len9 = 0;
                    }

                    // len now reports the bytes written, and q is copied into buffer starting at
                    // index.
                    len = len9;
                    byte[] s2 = q;
                    int s3 = 0;
                    byte[] d4 = buffer;
                    int d5 = index;
                    SBBufferUtils.__Global.SBMove(s2, s3, d4, d5, len);
                }
            }
            finally
            {
                // The temporary arrays are released on every exit path, including the early
                // returns above.
                SBUtils.__Global.ReleaseArray(ref QX);
                SBUtils.__Global.ReleaseArray(ref QY);
                SBUtils.__Global.ReleaseArray(ref q);
            }
        }

        /// <summary>
        /// Private-key counterpart of ExportPublic, using the same two formats. A key without a
        /// secret reports len 0 in both formats.
        /// </summary>
        public override void ExportSecret(ref byte[] buffer, int index, ref int len, SBCryptoProv.TElCPParameters parameters = null)
        {
            byte[] d = null;
            try
            {
                // Checked before the format flag, so neither format writes anything for a key that
                // has no secret.
                if (!FIsSecret)
                {
                    len = 0;
                    return;
                }

                if (SBCryptoProvUtils.__Global.GetBoolParameter(parameters, (byte[]) SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
                {
                    // publKey only contributes to the size estimate; the value written below is
                    // fetched again.
                    byte[] publKey = (byte[]) GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                    int len1;
                    if (FCurveParamSet != null)
                    {
                        len1 = FCurveParamSet.Length;
                    }
                    else
                    {
                        len1 = 0;
                    }

                    int len2;
                    if (FD != null)
                    {
                        len2 = FD.Length;
                    }
                    else
                    {
                        len2 = 0;
                    }

                    int len5;
                    if (publKey != null)
                    {
                        len5 = publKey.Length;
                    }
                    else
                    {
                        len5 = 0;
                    }

                    int len3;
                    if (FDigestParamSet != null)
                    {
                        len3 = FDigestParamSet.Length;
                    }
                    else
                    {
                        len3 = 0;
                    }

                    int len4;
                    if (FEncryptionParamSet != null)
                    {
                        len4 = FEncryptionParamSet.Length;
                    }
                    else
                    {
                        len4 = 0;
                    }

                    // Same estimate rule as ExportPublic with D added; for example, three 9-byte
                    // OIDs, a 64-byte Q and a 32-byte D give 9 + 32 + 64 + 9 + 9 + 80 = 203.
                    int length = len1 + len2 + len5 + len3 + len4 + 80;

                    // As in ExportPublic, len 0 is a size query and any other undersized len
                    // throws 88080.
                    if (length <= len)
                    {
                        var tag = new SBASN1Tree.TElASN1ConstrainedTag();
                        try
                        {
                            // Same layout as ExportPublic with a trailing OCTET STRING holding D,
                            // matching the four-child form that ImportSecret expects.
                            tag.TagId = 48;
                            TElASN1ConstrainedTag prKey = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
                            prKey.TagId = 48;
                            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier((TElASN1ConstrainedTag)(prKey), (byte[]) SBConstants.__Global.SB_OID_GOST_R3410_2001, SBUtils.__Global.EmptyArray(), 0, true);
                            prKey = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(true))));
                            prKey.TagId = 48;
                            TElASN1SimpleTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(prKey.GetField(prKey.AddField(false))));
                            field.TagId = 6;
                            field.Content = FCurveParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(prKey.GetField(prKey.AddField(false))));
                            field.TagId = 6;
                            field.Content = FDigestParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(prKey.GetField(prKey.AddField(false))));
                            field.TagId = 6;
                            field.Content = FEncryptionParamSet;
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
                            field.TagId = 4;
                            field.Content = (byte[])GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_Q);
                            field = SBASN1Tree.TElASN1CustomTag.op_Implicit((TElASN1CustomTag)(tag.GetField(tag.AddField(false))));
                            field.TagId = 4;
                            // D is written as stored, without reversal, which is how
                            // ImportSecret's standard path reads it back.
                            field.Content = (byte[])GetKeyProp((byte[]) SBCryptoProv.__Global.SB_KEYPROP_EC_D);
                            if (!(tag.SaveToBuffer(ref buffer, ref len)))
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        finally
                        {
                            object a = tag;
                            SBUtils.__Global.FreeAndNil(ref a);
                            tag = (SBASN1Tree.TElASN1ConstrainedTag)a;
                        }
                    }
                    else if (len == 0)
                    {
                        len = length;
                    }
                    else
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                else
                {
                    // The raw path reverses FD, undoing the reversal that ImportSecret's raw path
                    // applied.
                    d = SBBufferUtils.__Global.GetReverseByteArray((byte[]) GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D));

                    byte[] a = d;
                    int len1;
                    if (a != null)
                        len1 = ((Array)a).Length;
                    else
                    {
                        len1 = 0;
                    }

                    // Undersized buffer: report the needed length and return without writing or
                    // throwing.
                    if (len1 > len)
                    {
                        byte[] a1 = d;
                        int len2;
                        if (a1 != null)
                            len2 = ((Array)a1).Length;
                        else
                        {
                            len2 = 0;
                        }

                        len = len2;
                        return;
                    }

                    byte[] a2 = d;
                    int len3;
                    if (a2 != null)
                        len3 = ((Array)a2).Length;
                    else
                    {
                        len3 = 0;
                    }

                    // Copies the whole reversed D into buffer at index and reports its length.
                    len = len3;
                    SBBufferUtils.__Global.SBMove(d, 0, buffer, index, len);
                }
            }
            finally
            {
                // Releases the reversed copy on every exit, including the early returns.
                SBUtils.__Global.ReleaseArray(ref d);
            }
        }

        /// <summary>
        /// Builds an independent copy in which every byte array is cloned; the parameters argument
        /// is not used.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
        {
            // The constructor runs Reset, so the new key starts from the defaults before its
            // fields are overwritten.
            var result = new Duo(FCryptoProvider);
            result.FQ = SBBufferUtils.__Global.CloneArray(FQ);
            result.FQX = SBBufferUtils.__Global.CloneArray(FQX);
            result.FQY = SBBufferUtils.__Global.CloneArray(FQY);
            result.FD = SBBufferUtils.__Global.CloneArray(FD);
            result.FIsSecret = FIsSecret;
            result.FIsPublic = FIsPublic;
            result.FCurveParamSet = SBBufferUtils.__Global.CloneArray(FCurveParamSet);
            // Points the clone's FParameters at the copied curve. This also clears the clone's
            // validity cache, which is why FIsValid and FIsChecked are copied only afterwards.
            result.ParameterChanged(result.FCurveParamSet);
            result.FDigestParamSet = SBBufferUtils.__Global.CloneArray(FDigestParamSet);
            result.FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
            result.FIsValid = FIsValid;
            result.FIsChecked = FIsChecked;
            return result;
        }

        /// <summary>
        /// A full clone whose D is then dropped; Q, the public flag and the parameter sets stay.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
        {
            SBCryptoProv.TElCustomCryptoKey result = Clone(parameters);
            ((Duo)result).ClearSecret();
            return result;
        }

        /// <summary>
        /// Delegates to Reset, so besides Q it also clears D, the secret flag and the parameter
        /// sets, which return to their CP defaults.
        /// </summary>
        public override void ClearPublic()
        {
            Reset();
        }

        /// <summary>
        /// Drops only D and the secret flag; FIsPublic, Q and the parameter sets remain.
        /// </summary>
        public override void ClearSecret()
        {
            FD = SBUtils.__Global.EmptyArray();
            FIsSecret = false;
            FIsValid = false;
            FIsChecked = false;
        }

        /// <summary>
        /// Every part must match: D (unless onlyPublic), QX, QY and all three parameter set OIDs.
        /// Two keys that both lack D count as equal on that part, because empty lengths match.
        /// Keys of different algorithms are never equal.
        /// </summary>
        public override bool Equals(SBCryptoProv.TElCustomCryptoKey key, bool onlyPublic, SBCryptoProv.TElCPParameters parameters = null)
        {
            bool result;
            byte[] v1 = null;
            try
            {
                result = false;
                // Different Algorithm values end the comparison at once with false.
                if (Algorithm != key.Algorithm)
                    return result;
                result = true;

                if (!onlyPublic)
                {
                    // Each part compares lengths first and only then bytes, so a null and an empty
                    // array count as equal.
                    v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_D);
                    byte[] a = FD;
                    int a1;
                    if (a != null)
                        a1 = ((Array)a).Length;
                    else
                    {
                        a1 = 0;
                    }

                    int b;
                    if (v1 != null)
                        b = ((Array)v1).Length;
                    else
                    {
                        b = 0;
                    }

                    var v2 = a1 == b;

                    // CompareMem is given this key's length, which equals the other key's once v2
                    // holds.
                    result = result && (v2 && SBBufferUtils.__Global.CompareMem(FD, 0, v1, 0, a1));
                }

                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX);

                byte[] a2 = FQX;
                int a3;
                if (a2 != null)
                    a3 = ((Array)a2).Length;
                else
                {
                    a3 = 0;
                }

                int b1;
                if (v1 != null)
                    b1 = ((Array)v1).Length;
                else
                {
                    b1 = 0;
                }

                var v3 = a3 == b1;

                result = result && (v3 && SBBufferUtils.__Global.CompareMem(FQX, 0, v1, 0, a3));
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY);

                byte[] a4 = FQY;
                int a5;
                if (a4 != null) a5 = ((Array)a4).Length; else a5 = 0;

                int b2;
                if (v1 != null) b2 = ((Array)v1).Length; else b2 = 0;

                var v4 = a5 == b2;

                result = result && (v4 && SBBufferUtils.__Global.CompareMem(FQY, 0, v1, 0, a5));
                // The parameter sets are read from the other key by property, so another key class
                // takes part through its own GetKeyProp answers.
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FCurveParamSet);

                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FDigestParamSet);

                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FEncryptionParamSet);
            }
            finally
            {
                // Releases the last property value fetched from the other key.
                SBUtils.__Global.ReleaseArray(ref v1);
            }
            return result;
        }

        /// <summary>
        /// Same test as Equals with onlyPublic set: Algorithm, QX, QY and the three parameter sets
        /// are compared, and D never is.
        /// </summary>
        public override bool Matches(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
        {
            bool result;
            byte[] v1 = null;
            try
            {
                result = false;
                if (Algorithm != key.Algorithm)
                    return result;
                result = true;
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
                byte[] a = FQX;
                int a1;
                if (a != null)
                    a1 = ((Array)a).Length;
                else
                {
                    a1 = 0;
                }

                int b;
                if (v1 != null)
                    b = ((Array)v1).Length;
                else
                {
                    b = 0;
                }

                var v2 = a1 == b;

                result = result && (v2 && SBBufferUtils.__Global.CompareMem(FQX, 0, v1, 0, a1)
                );
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
                byte[] a2 = FQY;
                int a3;
                if (a2 != null)
                    a3 = ((Array)a2).Length;
                else
                {
                    a3 = 0;
                }

                int b1;
                if (v1 != null)
                    b1 = ((Array)v1).Length;
                else
                {
                    b1 = 0;
                }

                var v3 = a3 == b1;

                result = result && (v3 && SBBufferUtils.__Global.CompareMem(FQY, 0, v1, 0, a3)
                );

                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FCurveParamSet);
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FDigestParamSet);
                v1 = (byte[])key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET);
                result = result && SBBufferUtils.__Global.CompareContent(v1, FEncryptionParamSet);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref v1);
            }
            return result;
        }

        /// <summary>
        /// Maps property OIDs to the key's state; most branches return a fresh clone that the
        /// caller may change or release. Unknown properties fall through to the base class.
        /// </summary>
        public override byte[] GetKeyProp(byte[] key, byte[] defaultValue = null)
        {
            byte[] qxRev = null;
            byte[] qyRev = null;

            // qxRev and qyRev are filled only by the EC_Q branch and released before returning.
            SBUtils.__Global.SetLength(ref qxRev, 0);
            SBUtils.__Global.SetLength(ref qyRev, 0);

            byte[] v1 = null;
            byte[] a;
            int len;
            // Dispatch is a chain of byte-content comparisons against the property OIDs; the first
            // match wins.
            if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
            {
                a = FCurveParamSet;
                if (a != null)
                    len = ((Array)a).Length;
                else
                {
                    len = 0;
                }

                // Only this branch falls back to defaultValue when empty; the P, A, B, N, X and Y
                // branches return null in that case.
                if (len > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FCurveParamSet);
                else v1 = defaultValue;
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
                v1 = SBCryptoProvUtils.__Global.GetBufferFromInteger(FParameters.Curve);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD))
            {
                // The custom-field OID is returned only for this Field value; for any other value
                // the result is null.
                if (FParameters.Field == 0x6100)
                    v1 = (byte[])((byte[]) SBConstants.__Global.SB_OID_FLD_CUSTOM);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
                v1 = SBCryptoProvUtils.__Global.GetBufferFromInteger(FParameters.Field);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS))
                v1 = SBCryptoProvUtils.__Global.GetBufferFromInteger(FParameters.FieldBits);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_SUBGROUP_BITS))
                v1 = SBCryptoProvUtils.__Global.GetBufferFromInteger(FParameters.SubgroupBits);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
                v1 = SBBufferUtils.__Global.CloneArray(FQX);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
                v1 = SBBufferUtils.__Global.CloneArray(FQY);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
            {
                // EC_Q: FQ is rebuilt on every call as reversed QX followed by reversed QY, giving
                // the layout that SetKeyProp(EC_Q) takes. For example, after SetKeyProp(EC_Q,
                // bytes 00..3F) this returns bytes 00..3F again.
                byte[] a1 = FQX;
                int len1;
                if (a1 != null)
                    len1 = ((Array)a1).Length;
                else
                {
                    len1 = 0;
                }

                byte[] a2 = FQY;
                int len2;
                if (a2 != null)
                    len2 = ((Array)a2).Length;
                else
                {
                    len2 = 0;
                }

                // FQ is resized to the sum of the half lengths before either half is copied in.
                SBUtils.__Global.SetLength(ref FQ, len1 + len2);
                qxRev = SBBufferUtils.__Global.GetReverseByteArray(FQX);
                qyRev = SBBufferUtils.__Global.GetReverseByteArray(FQY);
                byte[] s0 = qxRev;
                int d0 = 0;
                byte[] d1 = FQ;
                int s1 = 0;

                byte[] a3 = qxRev;
                int len3;
                if (a3 != null)
                    len3 = ((Array)a3).Length;
                else
                {
                    len3 = 0;
                }

                SBBufferUtils.__Global.SBMove(s0, d0, d1, s1, len3);
                byte[] a4 = qyRev;
                int d2 = 0;
                byte[] d3 = FQ;

                byte[] a5 = qxRev;
                int index;
                if (a5 != null)
                    index = ((Array)a5).Length;
                else
                {
                    index = 0;
                }

                byte[] a6 = qyRev;
                int len4;
                if (a6 != null)
                    len4 = ((Array)a6).Length;
                else
                {
                    len4 = 0;
                }

                // Reversed QY lands directly after reversed QX, at an offset equal to QX's length.
                SBBufferUtils.__Global.SBMove(a4, d2, d3, index, len4);
                // A clone is returned, so the caller cannot alter FQ.
                v1 = SBBufferUtils.__Global.CloneArray(FQ);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
                v1 = SBBufferUtils.__Global.CloneArray(FD);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
            {
                byte[] a7 = FParameters.P;
                int len5;
                if (a7 != null)
                    len5 = ((Array)a7).Length;
                else
                {
                    len5 = 0;
                }

                if (len5 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.P);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
            {
                byte[] a8 = FParameters.A;
                int len6;
                if (a8 != null)
                    len6 = ((Array)a8).Length;
                else
                {
                    len6 = 0;
                }

                if (len6 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.A);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
            {
                byte[] a9 = FParameters.B;
                int len7;
                if (a9 != null)
                    len7 = ((Array)a9).Length;
                else
                {
                    len7 = 0;
                }

                if (len7 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.B);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
            {
                byte[] a10 = FParameters.N;
                int len8;
                if (a10 != null)
                    len8 = ((Array)a10).Length;
                else
                {
                    len8 = 0;
                }

                if (len8 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.N);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
            {
                byte[] a11 = FParameters.X;
                int len9;
                if (a11 != null)
                    len9 = ((Array)a11).Length;
                else
                {
                    len9 = 0;
                }

                if (len9 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.X);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
            {
                byte[] a12 = FParameters.Y;
                int len10;
                if (a12 != null)
                    len10 = ((Array)a12).Length;
                else
                {
                    len10 = 0;
                }

                if (len10 > 0)
                    v1 = SBBufferUtils.__Global.CloneArray(FParameters.Y);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
                v1 = SBBufferUtils.__Global.CloneArray(FCurveParamSet);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                v1 = SBBufferUtils.__Global.CloneArray(FDigestParamSet);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                v1 = SBBufferUtils.__Global.CloneArray(FEncryptionParamSet);
            else
                v1 = base.GetKeyProp(key, defaultValue);
            // Both temporaries were allocated empty at the start, so they are released whichever
            // branch ran.
            SBUtils.__Global.ReleaseArray(ref qxRev);
            SBUtils.__Global.ReleaseArray(ref qyRev);
            return v1;
        }

        /// <summary>
        /// Every call, even for a property passed on to the base class, clears the validity cache
        /// before storing the value. Values stored here are copies, not references to the caller's
        /// array.
        /// </summary>
        public override void SetKeyProp(byte[] key, byte[] value)
        {
            FIsValid = false;
            FIsChecked = false;
            // EC_CURVE and GOST_R3410_PARAMSET both write FCurveParamSet, and both are checked by
            // ParameterChanged.
            if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
            {
                FCurveParamSet = SBBufferUtils.__Global.CloneArray(value);
                ParameterChanged(FCurveParamSet);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_QX))
            {
                FQX = SBBufferUtils.__Global.CloneArray(value);

                byte[] a = FQY;
                int len;
                if (a != null)
                    len = ((Array)a).Length;
                else
                {
                    len = 0;
                }

                // The key becomes public only once both halves are non-empty. For example, setting
                // QX and then QY turns FIsPublic on in the second call, while setting QX alone
                // leaves it unchanged.
                if (len > 0) FIsPublic = true;
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_QY))
            {
                FQY = SBBufferUtils.__Global.CloneArray(value);

                byte[] a = FQX;
                int len;
                if (a != null)
                    len = ((Array)a).Length;
                else
                {
                    len = 0;
                }

                if (len > 0) FIsPublic = true;
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_Q))
            {
                int len;
                if (value != null)
                    len = ((Array)value).Length;
                else
                {
                    len = 0;
                }

                // EC_Q must be exactly 64 bytes; null counts as length 0 and is rejected here,
                // before value.Length is read.
                if (len != 64)
                    throw new SBCryptoProv.EElCryptoKeyError(88077, "Invalid property value");
                SBUtils.__Global.SetLength(ref FQ, value.Length);
                int len1;
                if (value != null)
                    len1 = ((Array)value).Length;
                else
                {
                    len1 = 0;
                }

                // Each half gets len >> 1 bytes, so 64 >> 1 = 32.
                SBUtils.__Global.SetLength(ref FQX, len1 >> 1);

                int len2;
                if (value != null)
                    len2 = ((Array)value).Length;
                else
                {
                    len2 = 0;
                }

                SBUtils.__Global.SetLength(ref FQY, len2 >> 1);
                byte[] s0 = value;
                int d0 = 0;
                byte[] d1 = FQ;
                int s1 = 0;
                byte[] a = value;
                int len3;
                if (a != null)
                    len3 = ((Array)a).Length;
                else
                {
                    len3 = 0;
                }

                // FQ receives the full value, FQX receives bytes 0..31 and FQY receives bytes
                // 32..63.
                SBBufferUtils.__Global.SBMove(s0, d0, d1, s1, len3);
                byte[] s2 = value;
                int d2 = 0;
                byte[] d3 = FQX;
                int s3 = 0;

                byte[] a2 = FQX;
                int len4;
                if (a2 != null)
                    len4 = ((Array)a2).Length;
                else
                {
                    len4 = 0;
                }

                SBBufferUtils.__Global.SBMove(s2, d2, d3, s3, len4);
                byte[] s4 = value;

                byte[] a3 = FQX;
                int d4;
                if (a3 != null)
                    d4 = ((Array)a3).Length;
                else
                {
                    d4 = 0;
                }

                byte[] d5 = FQY;
                int s5 = 0;
                byte[] a4 = FQY;
                int len5;
                if (a4 != null)
                    len5 = ((Array)a4).Length;
                else
                {
                    len5 = 0;
                }

                SBBufferUtils.__Global.SBMove(s4, d4, d5, s5, len5);
                // Each half is then stored reversed; for example, value bytes 00 01 .. 1F make FQX
                // start 1F 1E. GetKeyProp(EC_Q) and ExportPublic reverse the halves back.
                FQX = SBBufferUtils.__Global.GetReverseByteArray(FQX);
                FQY = SBBufferUtils.__Global.GetReverseByteArray(FQY);
                // Setting EC_Q alone marks the key public, unlike the separate QX and QY
                // properties.
                FIsPublic = true;
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_EC_D))
            {
                // D is stored in the byte order given; ImportSecret's raw path reverses the bytes
                // before calling here.
                FD = SBBufferUtils.__Global.CloneArray(value);
                FIsSecret = true;
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_PARAMSET))
            {
                // Same handling as EC_CURVE: the copy is stored and ParameterChanged checks it and
                // updates FParameters.
                FCurveParamSet = SBBufferUtils.__Global.CloneArray(value);
                ParameterChanged(FCurveParamSet);
            }
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
                FDigestParamSet = SBBufferUtils.__Global.CloneArray(value);
            else if (SBBufferUtils.__Global.CompareContent(key, SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
                FEncryptionParamSet = SBBufferUtils.__Global.CloneArray(value);
            else
                base.SetKeyProp(key, value);
        }

        /// <summary>
        /// Returns the shared metaclass instance through which the provider creates keys of this
        /// class.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return Ju.T;
        }

        /// <summary>
        /// Factory for Duo: it reports Duo as its actual type and builds new instances bound to a
        /// given provider.
        /// </summary>
        public sealed class Ju : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            /// <summary>
            /// Singleton created once by the static constructor; GetMetaClass returns it.
            /// </summary>
            internal static readonly Duo.Ju T;

            public Ju()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(Duo);
            }

            static Ju()
            {
                T = new Duo.Ju();
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
            {
                {
                    // Goes through the public constructor, so the new key comes out already in its
                    // Reset state.
                    return new Duo(provider);
                }
            }
        }
    }
}
