/*
 * Builds the DER pieces of an OCSP server response and signs data with a certificate key.
 * WriteNonce, WriteName, WriteResponse and WriteHashAlgorithm each return a newly encoded byte
 * array from the SBASN1 writers, so callers compose results by nesting them; for example, an
 * encoded basic response is passed to WriteResponse together with the status. publicKeyHash and
 * SHA1Digest return SHA-1 digests, and CalculateSignature produces a detached signature from a
 * certificate's key material. The helpers share no state, and each one drops its temporary arrays
 * and objects before it returns.
 */
using SBUtils;
using SBConstants;
using System;
using SBX509;
using SBOCSPClient;
using SBASN1;
using SBSHA;
using SBASN1Tree;
using SBRDN;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBHashFunction;
using SBStrUtils;
using SBOCSPCommon;
using SBTypes;

namespace SBOCSPServer
{
    public static class __Global
    {
        public const System.Int32 osoIncludeVersion = 1;

        /// <summary>
        /// Produces an outer sequence holding one inner sequence made of the nonce OID and the
        /// value as an octet string: SEQUENCE { SEQUENCE { OID, OCTET STRING(value) } }.
        /// </summary>
        internal static byte[] WriteNonce(byte[] value)
        {
            byte[] temporaryVariableValue1;
            byte[][] t = null;
            try
            {
                SBUtils.__Global.SetLength(ref t, 2);
                t[0] = SBASN1.__Global.WriteOID(SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
                t[1] = SBASN1.__Global.WriteOctetString(value);
                temporaryVariableValue1 = SBASN1.__Global.WriteArraySequence(t);
                // t is reused: cutting it down to one element makes the encoded inner sequence the
                // only member of the outer sequence.
                SBUtils.__Global.SetLength(ref t, 1);
                t[0] = temporaryVariableValue1;
                return SBASN1.__Global.WriteArraySequence(t);
            }
            finally
            {
                temporaryVariableValue1 = null;
                t = null;
            }
        }

        /// <summary>
        /// DER-encodes a distinguished name by saving it into a temporary ASN.1 tag and then
        /// serializing that tag into a byte array.
        /// </summary>
        internal static byte[] WriteName(TElRelativeDistinguishedName n)
        {
            TElASN1ConstrainedTag t;
            System.Int32 p;
            byte[] mem = default(byte[]);

            t = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                n.SaveToTag(t);

                p = 0;
                // Two passes: the first, on an empty buffer, leaves the needed length in p, which
                // sizes mem; the second writes the encoding into it.
                t.SaveToBuffer(ref mem, ref p);
                SBUtils.__Global.SetLength(ref mem, p);
                t.SaveToBuffer(ref mem, ref p);
                SBUtils.__Global.SetLength(ref mem, p);
            }
            finally
            {
                // FreeAndNil takes an object reference, so the tag goes through TempObj and the
                // null result is copied back into t.
                object TempObj = t;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                t = (TElASN1ConstrainedTag)TempObj;
            }

            return mem;
        }

        /// <summary>
        /// Encodes a sequence whose first element is the status rs. When b is non-empty, a second
        /// element follows: an explicit wrapper around a sequence of the basic-response OID and b
        /// as an octet string. A null or empty b gives a sequence holding the status alone.
        /// </summary>
        internal static byte[] WriteResponse(System.Int32 rs, byte[] b)
        {
            byte[][] ta = null;
            byte[] tm0 = null;
            byte[] tm1 = null;
            byte[] temporaryVariableValue1;

            try
            {
                SBUtils.__Global.SetLength(ref ta, 2);
                SBUtils.__Global.SetLength(ref tm0, 3);
                // The status element is built by hand as three bytes: tag byte 10, length 1, and
                // one content byte.
                tm0[0] = 10;
                tm0[1] = 1;
                // The cast keeps only the low 8 bits of rs; for example, 3 is written as 3, but
                // 256 would be written as 0.
                tm0[2] = (byte)(rs);
                if (b != null && b.Length > 0)
                {
                    ta[0] = SBASN1.__Global.WriteOID(SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE);
                    ta[1] = SBASN1.__Global.WriteOctetString(b);
                    // tm1 must be built before ta is emptied and reused for the outer sequence
                    // below.
                    tm1 = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteArraySequence(ta));
                    SBUtils.__Global.ReleaseArrays(ref ta[0], ref ta[1]);
                    SBUtils.__Global.SetLength(ref ta, 0);
                }

                // Regrowing ta from zero places the status at index 0, whether or not the response
                // block was encoded.
                SBUtils.__Global.SetLength(ref ta, 1);
                ta[0] = tm0;
                // Same test as above, so tm1 is always set whenever it is appended here.
                if (b != null && b.Length > 0)
                {
                    SBUtils.__Global.SetLength(ref ta, 2);
                    ta[1] = tm1;
                }

                temporaryVariableValue1 = SBASN1.__Global.WriteArraySequence(ta);

                SBUtils.__Global.ReleaseArray(ref ta[0]);
                // ta has a second slot only when the response block was added, so the length check
                // prevents an index error for a status-only response.
                if (ta != null && ta.Length == 2)
                {
                    SBUtils.__Global.ReleaseArray(ref ta[1]);
                }
            }
            finally
            {
                ta = null;
                SBUtils.__Global.ReleaseArrays(ref tm0, ref tm1);
            }

            return temporaryVariableValue1;
        }

        /// <summary>
        /// Returns the 20-byte SHA-1 digest of d as a byte array.
        /// </summary>
        internal static byte[] SHA1Digest(byte[] d)
        {
            TMessageDigest160 digest = SBSHA.__Global.HashSHA1(d);
            byte[] temporaryVariableValue1 = SBBufferUtils.__Global.DigestToBinary160(digest);
            return temporaryVariableValue1;
        }

        /// <summary>
        /// Encodes an algorithm identifier, a sequence of Hash_Oid and a parameter element that
        /// depends on the key type and the OID.
        /// </summary>
        internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid, TElPublicKeyMaterial KeyMaterial)
        {
            byte[][] ta = null;
            byte[][] tbnm = null;
            byte[] temporaryVariableValue1;

            try
            {
                SBUtils.__Global.SetLength(ref ta, 2);

                ta[0] = SBASN1.__Global.WriteOID(Hash_Oid);
                // A DSA key wins over the OID checks: its parameters are written as a sequence of
                // the integers P, Q and G.
                if (KeyMaterial is TElDSAKeyMaterial)
                {
                    SBUtils.__Global.SetLength(ref tbnm, 3);
                    tbnm[0] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)(KeyMaterial)).P, 2);
                    tbnm[1] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)(KeyMaterial)).Q, 2);
                    tbnm[2] = SBASN1.__Global.WriteInteger(((TElDSAKeyMaterial)(KeyMaterial)).G, 2);
                    ta[1] = SBASN1.__Global.WriteArraySequence(tbnm);
                }
                else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == 11)
                {
                    ta[1] = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(((TElRSAKeyMaterial)(KeyMaterial)).HashAlgorithm, ((TElRSAKeyMaterial)(KeyMaterial)).SaltSize, ((TElRSAKeyMaterial)(KeyMaterial)).MGFAlgorithm, ((TElRSAKeyMaterial)(KeyMaterial)).TrailerField);
                }
                else if (SBConstants.__Global.GetSigAlgorithmByOID(Hash_Oid) == 12)
                {
                    ta[1] = TElRSAKeyMaterial.MetaClass.Instance.WriteOAEPParams(((TElRSAKeyMaterial)(KeyMaterial)).HashAlgorithm, ((TElRSAKeyMaterial)(KeyMaterial)).MGFAlgorithm, ((TElRSAKeyMaterial)(KeyMaterial)).StrLabel);
                }
                else
                {
                    // Every other case gets an ASN.1 NULL as its parameter.
                    ta[1] = SBASN1.__Global.WriteNULL();
                }
                temporaryVariableValue1 = SBASN1.__Global.WriteArraySequence(ta);
                SBUtils.__Global.ReleaseArrays(ref ta[0], ref ta[1]);
                // tbnm is filled only in the DSA branch, so the check skips releasing it
                // otherwise.
                if (tbnm != null && tbnm.Length == 3)
                {
                    SBUtils.__Global.ReleaseArrays(ref tbnm[0], ref tbnm[1], ref tbnm[2]);
                }
            }
            finally
            {
                ta = null;
                tbnm = null;
            }

            return temporaryVariableValue1;
        }

        /// <summary>
        /// Hashes the certificate's public key blob with SHA-1; the blob is released once the
        /// digest is taken.
        /// </summary>
        internal static byte[] publicKeyHash(TElX509Certificate cert)
        {
            byte[] b;

            cert.GetPublicKeyBlob(out b);
            byte[] temporaryVariableValue1 = SHA1Digest(b);

            SBUtils.__Global.ReleaseArray(ref b);

            return temporaryVariableValue1;
        }

        /// <summary>
        /// Signs r as a detached signature with Cert's key, using a signer that the factory creates
        /// for SigAlg. It returns an empty array when the factory returns no signer for SigAlg.
        /// </summary>
        internal static byte[] CalculateSignature(byte[] r, System.Int32 SigAlg, TElX509Certificate Cert)
        {
            TElPublicKeyCrypto pk;
            TElPublicKeyCryptoFactory factory;
            byte[] mem = default(byte[]);
            System.Int32 i;

            SBUtils.__Global.SetLength(ref mem, 0);

            // The factory is needed only to create pk, so it is freed right away, while pk lives
            // until the final finally block.
            factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
            object TempObj;
            try
            {
                pk = factory.CreateInstance(SigAlg);
            }
            finally
            {
                TempObj = factory;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                factory = (TElPublicKeyCryptoFactory)TempObj;
            }
            if (pk == null)
            {
                return mem;
            }
            try
            {
                // False means r is the raw data to be signed, not a precomputed hash.
                pk.InputIsHash = false;

                i = 0;
                // Each branch narrows the key material with 'as', so material of a type that does
                // not match the signer becomes null rather than throwing.
                if (pk is TElRSAPublicKeyCrypto)
                {
                    ((TElRSAPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElRSAKeyMaterial;
                    ((TElRSAPublicKeyCrypto)pk).UseAlgorithmPrefix = true;
                }
                else if (pk is TElDSAPublicKeyCrypto)
                {
                    ((TElDSAPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElDSAKeyMaterial;
                }
                else if (pk is TElDHPublicKeyCrypto)
                {
                    ((TElDHPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElDHKeyMaterial;
                }
                else if (pk is TElECDSAPublicKeyCrypto)
                {
                    ((TElECDSAPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElECKeyMaterial;
                }
                else if (pk is TElSRPPublicKeyCrypto)
                {
                    ((TElSRPPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElSRPKeyMaterial;
                }
                else if (pk is TElElGamalPublicKeyCrypto)
                {
                    ((TElElGamalPublicKeyCrypto)pk).KeyMaterial = Cert.KeyMaterial as TElElGamalKeyMaterial;
                }
                else
                {
                    pk.KeyMaterial = Cert.KeyMaterial;
                }

                // Two passes: the first sizes mem through i, and the second writes the signature,
                // after which mem is trimmed to the length reported.
                pk.SignDetached(r, 0, (r != null ? r.Length : 0), ref mem, 0, ref i);
                SBUtils.__Global.SetLength(ref mem, i);

                pk.SignDetached(r, 0, (r != null ? r.Length : 0), ref mem, 0, ref i);
                SBUtils.__Global.SetLength(ref mem, i);
            }
            finally
            {
                TempObj = pk;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                pk = (TElPublicKeyCrypto)TempObj;
            }

            return mem;
        }
    }
}
