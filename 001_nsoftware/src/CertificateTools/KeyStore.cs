/*
 * Holds one asymmetric key whose kind is chosen by KeyType (1 RSA, 2 DSA, 3 ECDSA, 4 EdDSA, 0
 * none), plus a table of named extras. Callers fill the matching parameter field and set KeyType.
 * The Export methods then check the type, and for private exports also HasPrivateKey, before
 * copying parameters out. RSA private export and both DSA exports derive missing values through
 * the private Complete helpers. The DSA exports also write the completed parameters back into
 * DsaKey. Clone, KeyEquals and the size methods all branch on KeyType.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class KeyStore
    {
        /// <summary>
        /// Selects which parameter field is live; 0, set by Reset, means no key. For 0 or any value
        /// outside 1 to 4, every type test, HasPrivateKey and both size methods report nothing.
        /// </summary>
        public int KeyType;

        public RSAParameters RsaKey;

        public DSAParameters DsaKey;

        public CurveParameters EcdsaKey = new CurveParameters();

        public CurveParameters EdDsaKey = new CurveParameters();

        /// <summary>
        /// Extra values stored under reserved string keys, such as the key name and the public key
        /// PEM body. Reset empties it, and Clone does not carry it over.
        /// </summary>
        public Hashtable Properties = new Hashtable();

        public KeyStore()
        {
            // Reset gives the curve fields fresh objects and clears Properties, so a new store
            // starts with KeyType 0.
            Reset();
        }

        public bool HasPrivateKey()
        {
            switch (KeyType)
            {
                case 1:
                    // An RSA key counts as private when it has a modulus and either D or all four
                    // CRT parts P, Q, DP and DQ. InverseQ is not required here.
                    if (RsaKey.Modulus != null && RsaKey.Modulus.Length != 0 && ((RsaKey.D != null && RsaKey.D.Length != 0) || (RsaKey.P != null && RsaKey.P.Length != 0 && RsaKey.Q != null && RsaKey.Q.Length != 0 && RsaKey.DP != null && RsaKey.DP.Length != 0 && RsaKey.DQ != null && RsaKey.DQ.Length != 0)))
                    {
                        return true;
                    }

                    return false;
                case 2:
                    // DSA needs the domain values P, Q and G plus X. Y is not required, because
                    // CompleteDsaParameters can derive it.
                    if (DsaKey.P != null && DsaKey.P.Length != 0 && DsaKey.Q != null && DsaKey.Q.Length != 0 && DsaKey.G != null && DsaKey.G.Length != 0 && DsaKey.X != null && DsaKey.X.Length != 0)
                    {
                        return true;
                    }

                    return false;
                case 3:
                    // For ECDSA only the private scalar is checked, not the curve or public point.
                    if (EcdsaKey.PrivateValue == null || EcdsaKey.PrivateValue.Length == 0)
                    {
                        return false;
                    }

                    return true;
                case 4:
                    // For EdDSA only the private key bytes are checked here, while the export
                    // methods use the curve object's own HasPublicKey and HasPrivateKey tests.
                    if (EdDsaKey.PrivateKey == null || EdDsaKey.PrivateKey.Length == 0)
                    {
                        return false;
                    }

                    return true;
                default:
                    return false;
            }
        }

        public bool IsRsa()
        {
            return KeyType == 1;
        }

        public bool IsDsa()
        {
            return KeyType == 2;
        }

        public bool IsEcdsa()
        {
            return KeyType == 3;
        }

        public bool IsEdDsa()
        {
            return KeyType == 4;
        }

        public RSAParameters ExportRsaPublicParameters()
        {
            if (KeyType != 1)
            {
                throw new NativeException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }

            // Only Exponent and Modulus are copied, and the byte arrays are the same references
            // held by the store.
            return new RSAParameters
            {
                Exponent = RsaKey.Exponent,
                Modulus = RsaKey.Modulus
            };
        }

        public RSAParameters ExportRsaPrivateParameters()
        {
            if (KeyType != 1)
            {
                throw new NativeException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }

            if (!HasPrivateKey())
            {
                throw new NativeException(288, "Cannot export RSA private parameters.");
            }

            // RSAParameters is a struct, so filling in missing CRT values affects only this
            // returned copy. RsaKey itself is left unchanged.
            RSAParameters result = default(RSAParameters);
            result.Exponent = RsaKey.Exponent;
            result.Modulus = RsaKey.Modulus;
            result.P = RsaKey.P;
            result.Q = RsaKey.Q;
            result.DP = RsaKey.DP;
            result.DQ = RsaKey.DQ;
            result.InverseQ = RsaKey.InverseQ;
            result.D = RsaKey.D;
            // Missing DP, DQ or InverseQ are derived here when D, Exponent, P and Q are all
            // present.
            return CompleteRsaParameters(result);
        }

        public DSAParameters ExportDsaPublicParameters()
        {
            if (KeyType != 2)
            {
                throw new NativeException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }

            DSAParameters result = default(DSAParameters);
            result.P = DsaKey.P;
            result.Q = DsaKey.Q;
            result.G = DsaKey.G;
            // Y is derived only when it is absent, and X must exist to derive it.
            if (DsaKey.Y == null)
            {
                if (DsaKey.X == null)
                {
                    throw new NativeException(280, "DSA key data contained no public or private values.");
                }

                // The completed parameters are stored back into DsaKey, so later exports reuse the
                // computed Y instead of recomputing it.
                DsaKey = CompleteDsaParameters(DsaKey);
            }

            result.Y = DsaKey.Y;
            return result;
        }

        public DSAParameters ExportDsaPrivateParameters()
        {
            if (KeyType != 2)
            {
                throw new NativeException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }

            if (!HasPrivateKey())
            {
                throw new NativeException(288, "Cannot export DSA private parameters.");
            }

            DSAParameters result = default(DSAParameters);
            // Always goes through completion, which keeps an existing Y and computes one only when
            // it is missing.
            DsaKey = CompleteDsaParameters(DsaKey);
            result.P = DsaKey.P;
            result.Q = DsaKey.Q;
            result.G = DsaKey.G;
            result.Y = DsaKey.Y;
            result.X = DsaKey.X;
            return result;
        }

        public CurveParameters ExportEcdsaPublicParameters()
        {
            if (KeyType != 3)
            {
                throw new NativeException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }

            // Copies the curve identity and public coordinates without checking that they are
            // present, so null coordinates pass through as null.
            return new CurveParameters
            {
                CurveId = EcdsaKey.CurveId,
                CurveName = EcdsaKey.CurveName,
                PublicX = EcdsaKey.PublicX,
                PublicY = EcdsaKey.PublicY
            };
        }

        public CurveParameters ExportEcdsaPrivateParameters()
        {
            if (KeyType != 3)
            {
                throw new NativeException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }

            if (!HasPrivateKey())
            {
                throw new NativeException(288, "Cannot export ECDSA private parameters.");
            }

            return new CurveParameters
            {
                CurveId = EcdsaKey.CurveId,
                CurveName = EcdsaKey.CurveName,
                PublicX = EcdsaKey.PublicX,
                PublicY = EcdsaKey.PublicY,
                PrivateValue = EcdsaKey.PrivateValue
            };
        }

        public CurveParameters ExportEdDsaPublicParameters()
        {
            if (KeyType != 4)
            {
                throw new NativeException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }

            // Unlike the ECDSA public export, this one refuses a store whose EdDSA public key is
            // absent.
            if (!EdDsaKey.HasPublicKey())
            {
                throw new NativeException(288, "Cannot export EdDSA public parameters.");
            }

            return new CurveParameters
            {
                CurveId = EdDsaKey.CurveId,
                CurveName = EdDsaKey.CurveName,
                PublicKey = EdDsaKey.PublicKey
            };
        }

        public CurveParameters ExportEdDsaPrivateParameters()
        {
            if (KeyType != 4)
            {
                throw new NativeException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }

            if (!EdDsaKey.HasPrivateKey())
            {
                throw new NativeException(288, "Cannot export EdDSA private parameters.");
            }

            return new CurveParameters
            {
                CurveId = EdDsaKey.CurveId,
                CurveName = EdDsaKey.CurveName,
                PublicKey = EdDsaKey.PublicKey,
                PrivateKey = EdDsaKey.PrivateKey
            };
        }

        public int KeySize()
        {
            if (IsRsa())
            {
                // Adds 4 to the byte length and rounds down to a multiple of 8, so lengths from
                // 252 to 259 all give 256. This absorbs, for example, a leading zero byte on a
                // 257-byte modulus.
                return (RsaKey.Modulus.Length + 4) / 8 * 8;
            }

            if (IsDsa())
            {
                return (DsaKey.P.Length + 4) / 8 * 8;
            }

            if (IsEcdsa())
            {
                return EcdsaKey.KeySize();
            }

            if (IsEdDsa())
            {
                return EdDsaKey.KeySize();
            }

            return 0;
        }

        public int KeySizeInBits()
        {
            if (IsRsa())
            {
                // Uses the same rounding as KeySize, then converts to bits: a 257-byte modulus
                // gives 256 bytes, which is 2048 bits.
                return (RsaKey.Modulus.Length + 4) / 8 * 8 * 8;
            }

            if (IsDsa())
            {
                return (DsaKey.P.Length + 4) / 8 * 8 * 8;
            }

            if (IsEcdsa())
            {
                return EcdsaKey.KeySizeInBits();
            }

            if (IsEdDsa())
            {
                return EdDsaKey.KeySizeInBits();
            }

            return 0;
        }

        public KeyStore Clone()
        {
            // The clone gets only the public parts of the key, and it gets none of the Properties
            // entries. With KeyType 0 it comes back as an empty store.
            KeyStore clone = new KeyStore();
            clone.KeyType = KeyType;
            if (IsRsa())
            {
                clone.RsaKey = ExportRsaPublicParameters();
            }
            else if (IsDsa())
            {
                // For DSA, this export can compute Y and write it into this store's DsaKey as a
                // side effect. It throws if the key has neither Y nor X.
                clone.DsaKey = ExportDsaPublicParameters();
            }
            else if (IsEcdsa())
            {
                clone.EcdsaKey = ExportEcdsaPublicParameters();
            }
            else if (IsEdDsa())
            {
                // Throws when the EdDSA key has no public key, so such a store cannot be cloned.
                clone.EdDsaKey = ExportEdDsaPublicParameters();
            }

            return clone;
        }

        public bool KeyEquals(KeyStore other)
        {
            // Both stores must hold the same key type; any mismatch falls through to false. Each
            // array is compared with BytesEqual, so a public-only key never equals the same key
            // with private parts present.
            if (IsRsa() && other.IsRsa())
            {
                if (BytesEqual(RsaKey.Exponent, other.RsaKey.Exponent) && BytesEqual(RsaKey.Modulus, other.RsaKey.Modulus) && BytesEqual(RsaKey.P, other.RsaKey.P) && BytesEqual(RsaKey.Q, other.RsaKey.Q) && BytesEqual(RsaKey.DP, other.RsaKey.DP) && BytesEqual(RsaKey.DQ, other.RsaKey.DQ) && BytesEqual(RsaKey.InverseQ, other.RsaKey.InverseQ))
                {
                    return BytesEqual(RsaKey.D, other.RsaKey.D);
                }

                return false;
            }

            if (IsDsa() && other.IsDsa())
            {
                // DSA comparison also covers J, Seed and Counter, not just the key values.
                if (BytesEqual(DsaKey.P, other.DsaKey.P) && BytesEqual(DsaKey.Q, other.DsaKey.Q) && BytesEqual(DsaKey.G, other.DsaKey.G) && BytesEqual(DsaKey.Y, other.DsaKey.Y) && BytesEqual(DsaKey.J, other.DsaKey.J) && BytesEqual(DsaKey.X, other.DsaKey.X) && BytesEqual(DsaKey.Seed, other.DsaKey.Seed))
                {
                    return DsaKey.Counter == other.DsaKey.Counter;
                }

                return false;
            }

            if (IsEcdsa() && other.IsEcdsa())
            {
                // ECDSA keys must share the curve identifier as well as the point and private
                // value. The curve name is not compared.
                if (EcdsaKey.CurveId == other.EcdsaKey.CurveId && BytesEqual(EcdsaKey.PublicX, other.EcdsaKey.PublicX) && BytesEqual(EcdsaKey.PublicY, other.EcdsaKey.PublicY))
                {
                    return BytesEqual(EcdsaKey.PrivateValue, other.EcdsaKey.PrivateValue);
                }

                return false;
            }

            if (IsEdDsa() && other.IsEdDsa() && EdDsaKey.CurveId == other.EdDsaKey.CurveId && BytesEqual(EdDsaKey.PublicKey, other.EdDsaKey.PublicKey))
            {
                return BytesEqual(EdDsaKey.PrivateKey, other.EdDsaKey.PrivateKey);
            }

            return false;
        }

        public void Reset()
        {
            KeyType = 0;
            // Both structs become default, so all their arrays are null and every HasPrivateKey
            // branch returns false.
            RsaKey = default(RSAParameters);
            DsaKey = default(DSAParameters);
            EcdsaKey = new CurveParameters();
            EdDsaKey = new CurveParameters();
            Properties.Clear();
        }

        private RSAParameters CompleteRsaParameters(RSAParameters parameters)
        {
            if (parameters.Modulus == null)
            {
                string msg = "RSA key data contained no modulus.";
                throw new NativeException(280, msg);
            }

            // At least one of Exponent or D is needed. A modulus alone is rejected even when CRT
            // parts are present.
            if (parameters.Exponent == null && parameters.D == null)
            {
                string msg2 = "RSA key data contained no public or private values.";
                throw new NativeException(280, msg2);
            }

            try
            {
                // CRT values are derived only when D, Exponent, P and Q all exist; otherwise the
                // parameters are returned as given.
                if (parameters.D != null && parameters.Exponent != null && parameters.P != null && parameters.Q != null)
                {
                    BigIntValue size = new BigIntValue(1, parameters.D);
                    BigIntValue size2 = new BigIntValue(1, parameters.P);
                    BigIntValue size3 = new BigIntValue(1, parameters.Q);
                    if (parameters.DP == null)
                    {
                        // DP = D mod (P - 1) and DQ = D mod (Q - 1). For example, with P = 11, Q =
                        // 3 and D = 7, this gives DP = 7 and DQ = 1.
                        parameters.DP = size.Mod(size2.Subtract(BigIntValue.One)).ToByteArray();
                    }

                    if (parameters.DQ == null)
                    {
                        parameters.DQ = size.Mod(size3.Subtract(BigIntValue.One)).ToByteArray();
                    }

                    if (parameters.InverseQ == null)
                    {
                        // InverseQ is Q^-1 mod P. Continuing the example, 3 * 4 = 12 ≡ 1 mod 11,
                        // so InverseQ = 4.
                        parameters.InverseQ = size3.ModInverse(size2).ToByteArray();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in the arithmetic, such as Q having no inverse modulo P, is turned
                // into the same exception code used for missing key data.
                string msg3 = "Could not validate RSA key data.";
                throw new NativeException(280, msg3);
            }

            return parameters;
        }

        private DSAParameters CompleteDsaParameters(DSAParameters parameters)
        {
            // The domain values must be present before Y can be derived or the parameters
            // returned.
            if (DsaKey.P == null || DsaKey.Q == null || parameters.G == null)
            {
                string msg = "DSA key data is missing one or more parameters.";
                throw new NativeException(280, msg);
            }

            if (parameters.Y == null && parameters.X == null)
            {
                string msg2 = "DSA key data contained no public or private values.";
                throw new NativeException(280, msg2);
            }

            if (parameters.Y == null)
            {
                BigIntValue size = new BigIntValue(1, parameters.G);
                BigIntValue size2 = new BigIntValue(1, parameters.P);
                BigIntValue size3 = new BigIntValue(1, parameters.X);
                // Y = G^X mod P. For example, G = 2, X = 5 and P = 23 give 32 mod 23 = 9.
                parameters.Y = size.ModPow(size3, size2).ToByteArray();
            }

            return parameters;
        }

        public string GetKeyName()
        {
            // Returns an empty string when no name has been stored, rather than null.
            if (!Properties.ContainsKey("__KEY_NAME__"))
            {
                return "";
            }

            return (string)ThreadWaiter.Get(Properties, "__KEY_NAME__");
        }

        public void SetKeyName(string name)
        {
            // Stores the name under the reserved key, replacing any earlier value.
            ThreadWaiter.Set(Properties, "__KEY_NAME__", name);
        }

        public void SetPublicKeyPemBody(byte[] body)
        {
            ThreadWaiter.Set(Properties, "__PUBLIC_KEY_PEM_BODY__", body);
        }

        public byte[] GetPublicKeyPemBody()
        {
            if (!ThreadWaiter.ContainsKey(Properties, "__PUBLIC_KEY_PEM_BODY__"))
            {
                // Returns ByteConstants.Empty instead of null when no body was stored, so callers
                // can read Length without a null check.
                return ByteConstants.Empty;
            }

            return (byte[])ThreadWaiter.Get(Properties, "__PUBLIC_KEY_PEM_BODY__");
        }

        private bool BytesEqual(byte[] first, byte[] second)
        {
            // Two nulls count as equal, a null never matches a non-null array, and otherwise
            // ByteBuffer2.AreEqual decides.
            if (first == null && second == null)
            {
                return true;
            }

            if (first != null && second != null && ByteBuffer2.AreEqual(first, second))
            {
                return true;
            }

            return false;
        }
    }
}
