/*
 * Generates ML-DSA key pairs from a 32-byte seed, signs with caller-supplied 32-byte randomness,
 * and verifies, all on byte-array keys. Sign and Verify decode the key into an MlDsaKeyPair, frame
 * the message with its context and optional pre-hash marker, and hash mu from the key's TrHash and
 * that frame. SignInternal then samples masking vectors until every bound holds; VerifyInternal
 * rebuilds the commitment from the signature and compares challenge hashes. Bad keys or options
 * throw CryptographicException, while a malformed signature makes Verify return false.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class MlDsaSigner
    {
        /// <summary>
        /// Byte sequences placed between the context and a pre-hashed message to name the digest;
        /// they are copied unchanged into the framed message.
        /// </summary>
        private static byte[] Sha256Oid = new byte[] { 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1 };
        private static byte[] Sha384Oid = new byte[] { 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2 };
        private static byte[] Sha512Oid = new byte[] { 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3 };

        private readonly MlDsaParameters _parameters;

        public MlDsaSigner(MlDsaParameters parameters)
        {
            _parameters = parameters;
        }

        public byte[][] GenerateKeyPair(byte[] seed)
        {
            if (seed == null || seed.Length != 32)
            {
                throw new CryptographicException("Invalid ML-DSA seed length.");
            }
            MlDsaKeyPair keyPair = GenerateFromSeed(seed);
            return new byte[][] { keyPair.PrivateKeyData, keyPair.PublicKeyData };
        }

        public byte[] Sign(byte[] privateKey, byte[] message, byte[] context, string preHashAlgorithm, byte[] randomness)
        {
            if (privateKey == null || privateKey.Length != _parameters.PrivateKeyLength)
            {
                throw new CryptographicException("Invalid ML-DSA private key length.");
            }
            // Null message or context counts as empty; the 255 limit lets the context length fit
            // the single byte FormatMessage writes.
            if (message == null)
            {
                message = new byte[0];
            }
            if (context == null)
            {
                context = new byte[0];
            }
            if (context.Length > 255)
            {
                throw new CryptographicException("Invalid ML-DSA context length.");
            }
            if (randomness == null || randomness.Length != 32)
            {
                throw new CryptographicException("Invalid ML-DSA random length.");
            }

            MlDsaKeyPair keyPair = LoadPrivateKey(privateKey);
            byte[] mu = ComputeMu(keyPair.TrHash, FormatMessage(message, context, preHashAlgorithm));
            return SignInternal(keyPair, mu, randomness);
        }

        public bool Verify(byte[] publicKey, byte[] message, byte[] context, string preHashAlgorithm, byte[] signature)
        {
            if (publicKey == null || publicKey.Length != _parameters.PublicKeyLength)
            {
                throw new CryptographicException("Invalid ML-DSA public key length.");
            }
            if (signature == null || signature.Length != _parameters.SignatureLength)
            {
                return false;
            }
            if (message == null)
            {
                message = new byte[0];
            }
            if (context == null)
            {
                context = new byte[0];
            }
            if (context.Length > 255)
            {
                throw new CryptographicException("Invalid ML-DSA context length.");
            }

            MlDsaKeyPair keyPair = LoadPublicKey(publicKey);
            byte[] mu = ComputeMu(keyPair.TrHash, FormatMessage(message, context, preHashAlgorithm));
            return VerifyInternal(keyPair, mu, signature);
        }

        private MlDsaKeyPair GenerateFromSeed(byte[] seed)
        {
            // Seed followed by one byte each for rows and columns (6 and 5 for set 65), so one
            // seed yields different keys per set. The 128 output bytes split into matrix seed [0,
            // 32), noise seed [32, 96) and signing key [96, 128).
            byte[] input = new byte[34];
            byte[] expanded = new byte[128];
            System.Array.Copy(seed, 0, input, 0, seed.Length);
            input[32] = (byte)_parameters.ModuleRows;
            input[33] = (byte)_parameters.ModuleColumns;
            HashHelper.Shake256Expand(expanded, 0, expanded.Length, input, 0, input.Length);

            MlDsaKeyPair keyPair = new MlDsaKeyPair(_parameters);
            System.Array.Copy(expanded, 0, keyPair.MatrixSeed, 0, 32);
            byte[] noiseSeed = new byte[64];
            System.Array.Copy(expanded, 32, noiseSeed, 0, noiseSeed.Length);
            System.Array.Copy(expanded, 96, keyPair.SigningKey, 0, 32);
            DsaSampler.SampleNoiseVectors(_parameters, noiseSeed, keyPair.S1, keyPair.S2);
            ComputeT(keyPair);
            keyPair.PublicKeyData = DsaEncoder.EncodePublicKey(keyPair);
            // TrHash is the 64-byte SHAKE256 of the encoded public key, so it follows
            // EncodePublicKey and is filled before EncodePrivateKey runs.
            HashHelper.Shake256Expand(keyPair.TrHash, 0, keyPair.TrHash.Length, keyPair.PublicKeyData, 0, keyPair.PublicKeyData.Length);
            keyPair.PrivateKeyData = DsaEncoder.EncodePrivateKey(keyPair);
            return keyPair;
        }

        /// <summary>
        /// Computes t = A * s1 + s2 in coefficient form and splits it with Power2Round into T1 and
        /// T0. S1 is cloned so the key keeps its coefficient form; only T1 and T0 are written.
        /// </summary>
        private void ComputeT(MlDsaKeyPair keyPair)
        {
            PolyMatrix matrix = DsaSampler.ExpandMatrix(_parameters, keyPair.MatrixSeed);
            PolyVector s1Hat = keyPair.S1.Clone();
            PolyVector t = new PolyVector(_parameters.ModuleRows);
            s1Hat.ForwardNtt();
            PolyArithmetic.MultiplyMatrixVector(matrix, s1Hat, t);
            t.InverseNtt();
            t.Add(keyPair.S2);
            PolyArithmetic.Power2Round(t, keyPair.T1, keyPair.T0);
        }

        private MlDsaKeyPair LoadPublicKey(byte[] publicKey)
        {
            MlDsaKeyPair keyPair = new MlDsaKeyPair(_parameters);
            DsaEncoder.DecodePublicKey(keyPair, publicKey);
            keyPair.PublicKeyData = ArrayCloner.CloneBytes(publicKey);
            HashHelper.Shake256Expand(keyPair.TrHash, 0, keyPair.TrHash.Length, publicKey, 0, publicKey.Length);
            return keyPair;
        }

        private MlDsaKeyPair LoadPrivateKey(byte[] privateKey)
        {
            MlDsaKeyPair keyPair = new MlDsaKeyPair(_parameters);
            // DecodePrivateKey fills the seeds and secret vectors and returns the stored TrHash; T
            // and the public key are rebuilt from them and rehashed, and a hash mismatch rejects
            // the key.
            byte[] storedTrHash = DsaEncoder.DecodePrivateKey(keyPair, privateKey);
            ComputeT(keyPair);
            keyPair.PublicKeyData = DsaEncoder.EncodePublicKey(keyPair);
            HashHelper.Shake256Expand(keyPair.TrHash, 0, keyPair.TrHash.Length, keyPair.PublicKeyData, 0, keyPair.PublicKeyData.Length);
            if (!KemEngine.ConstantTimeEquals(storedTrHash, keyPair.TrHash))
            {
                throw new CryptographicException("Invalid ML-DSA private key.");
            }
            keyPair.PrivateKeyData = ArrayCloner.CloneBytes(privateKey);
            return keyPair;
        }

        /// <summary>
        /// Frame that mu hashes: mode byte (0 plain, 1 pre-hashed), context length byte, context,
        /// algorithm sequence, message. A 3-byte context with no pre-hash and a 10-byte message
        /// gives 15 bytes starting 0, 3.
        /// </summary>
        private byte[] FormatMessage(byte[] message, byte[] context, string preHashAlgorithm)
        {
            byte[] oid = GetPreHashOid(preHashAlgorithm);
            if (oid.Length != 0)
            {
                int expectedLength = GetPreHashLength(preHashAlgorithm);
                if (message.Length != expectedLength)
                {
                    throw new CryptographicException("Invalid ML-DSA pre-hash length.");
                }
            }

            byte[] formatted = new byte[2 + context.Length + oid.Length + message.Length];
            formatted[0] = (byte)(oid.Length == 0 ? 0 : 1);
            formatted[1] = (byte)context.Length;
            System.Array.Copy(context, 0, formatted, 2, context.Length);
            System.Array.Copy(oid, 0, formatted, 2 + context.Length, oid.Length);
            System.Array.Copy(message, 0, formatted, 2 + context.Length + oid.Length, message.Length);
            return formatted;
        }

        /// <summary>
        /// Null or empty selects plain mode through an empty sequence; names match
        /// case-insensitively under the invariant culture and unknown ones throw.
        /// </summary>
        private byte[] GetPreHashOid(string algorithm)
        {
            if (algorithm == null || algorithm.Length == 0)
            {
                return new byte[0];
            }
            string name = algorithm.ToUpper(CultureInfo.InvariantCulture);
            if (name.Equals("SHA256"))
            {
                return Sha256Oid;
            }
            if (name.Equals("SHA384"))
            {
                return Sha384Oid;
            }
            if (name.Equals("SHA512"))
            {
                return Sha512Oid;
            }
            throw new CryptographicException("Unsupported ML-DSA pre-hash algorithm.");
        }

        /// <summary>
        /// Reached only after GetPreHashOid returned a non-empty sequence, so algorithm is never
        /// null here.
        /// </summary>
        private int GetPreHashLength(string algorithm)
        {
            string name = algorithm.ToUpper(CultureInfo.InvariantCulture);
            if (name.Equals("SHA256"))
            {
                return 32;
            }
            if (name.Equals("SHA384"))
            {
                return 48;
            }
            if (name.Equals("SHA512"))
            {
                return 64;
            }
            throw new CryptographicException("Unsupported ML-DSA pre-hash algorithm.");
        }

        private byte[] ComputeMu(byte[] trHash, byte[] formattedMessage)
        {
            byte[] mu = new byte[64];
            HashHelper.HashTwoInputs(mu, 0, mu.Length, trHash, formattedMessage);
            return mu;
        }

        private byte[] SignInternal(MlDsaKeyPair keyPair, byte[] mu, byte[] randomness)
        {
            PolyMatrix matrix = DsaSampler.ExpandMatrix(_parameters, keyPair.MatrixSeed);
            byte[] rhoPrime = new byte[64];
            // Mixes the signing key, the caller's randomness and mu, so masking vectors change
            // with both message and randomness.
            HashHelper.HashThreeInputs(rhoPrime, 0, rhoPrime.Length, keyPair.SigningKey, randomness, mu);

            PolyVector s1Hat = keyPair.S1.Clone();
            PolyVector s2Hat = keyPair.S2.Clone();
            PolyVector t0Hat = keyPair.T0.Clone();
            s1Hat.ForwardNtt();
            s2Hat.ForwardNtt();
            t0Hat.ForwardNtt();

            // A packed high-bits polynomial takes 256 * 6 bits = 192 bytes when there are 44 high
            // values (95232), and 256 * 4 bits = 128 bytes when there are 16.
            byte[] w1Packed = new byte[_parameters.ModuleRows * (_parameters.TwiceGamma2 == 95232 ? 192 : 128)];
            byte[] challengeHash = new byte[_parameters.SecurityBits >> 2];
            SignatureParts signature = new SignatureParts(_parameters);
            int nonce = 0;
            while (true)
            {
                PolyVector y = DsaSampler.SamplePolyVector(_parameters, rhoPrime, nonce);
                // y stays in coefficient form because z is y plus c * s1; only the clone is
                // transformed.
                PolyVector yHat = y.Clone();
                yHat.ForwardNtt();
                PolyVector w = new PolyVector(_parameters.ModuleRows);
                PolyArithmetic.MultiplyMatrixVector(matrix, yHat, w);
                w.InverseNtt();
                DsaEncoder.PackPolyVector(PolyArithmetic.HighBitsVector(w, _parameters.TwiceGamma2), _parameters.TwiceGamma2, w1Packed);
                HashHelper.HashTwoInputs(challengeHash, 0, challengeHash.Length, mu, w1Packed);
                Polynomial challenge = DsaSampler.SampleChallengePoly(challengeHash, _parameters.Tau);
                NttTransform.Forward(challenge);
                PolyVector cs1 = PolyArithmetic.MultiplyVectorByPoly(s1Hat, challenge);
                cs1.InverseNtt();
                PolyVector cs2 = PolyArithmetic.MultiplyVectorByPoly(s2Hat, challenge);
                cs2.InverseNtt();
                signature.ResponseZ = y.Clone();
                signature.ResponseZ.Add(cs1);
                PolyVector r0 = w.Clone();
                r0.Subtract(cs2);
                r0 = PolyArithmetic.LowBitsVector(r0, _parameters.TwiceGamma2);
                // First rejection test: z below Gamma1 - Beta and the signed low part of w - c *
                // s2 below TwiceGamma2 - Beta, or another y is tried.
                if (signature.ResponseZ.InfinityNorm() < _parameters.Gamma1 - _parameters.Beta && r0.RawInfinityNorm() < _parameters.TwiceGamma2 - _parameters.Beta)
                {
                    PolyVector ct0 = PolyArithmetic.MultiplyVectorByPoly(t0Hat, challenge);
                    ct0.InverseNtt();
                    signature.Hint = PolyArithmetic.MakeHint(ct0, cs2, w, _parameters.TwiceGamma2);
                    // Second test: c * t0 below TwiceGamma2 and no more set hints than HintLimit.
                    if (ct0.InfinityNorm() < _parameters.TwiceGamma2 && signature.Hint.CoefficientSum() <= _parameters.HintLimit)
                    {
                        signature.ChallengeHash = ArrayCloner.CloneBytes(challengeHash);
                        return DsaEncoder.EncodeSignature(signature, _parameters);
                    }
                }
                // A rejected attempt advances nonce by ModuleColumns before sampling again; the
                // loop has no attempt limit.
                nonce += _parameters.ModuleColumns;
            }
        }

        private bool VerifyInternal(MlDsaKeyPair keyPair, byte[] mu, byte[] signatureBytes)
        {
            SignatureParts signature;
            try
            {
                signature = DsaEncoder.DecodeSignature(signatureBytes, _parameters);
            }
            catch (CryptographicException)
            {
                return false;
            }

            PolyMatrix matrix = DsaSampler.ExpandMatrix(_parameters, keyPair.MatrixSeed);
            Polynomial challenge = DsaSampler.SampleChallengePoly(signature.ChallengeHash, _parameters.Tau);
            NttTransform.Forward(challenge);
            // t1 is scaled back by 2^13 and multiplied by the challenge in the NTT domain, giving
            // c * t1 to subtract from A * z.
            PolyVector ct1 = keyPair.T1.Clone();
            PolyArithmetic.ShiftLeftDropped(ct1);
            ct1.ForwardNtt();
            ct1 = PolyArithmetic.MultiplyVectorByPoly(ct1, challenge);
            // Measured before the in-place ForwardNtt below, after which the coefficients no
            // longer hold z.
            int zNorm = signature.ResponseZ.InfinityNorm();
            signature.ResponseZ.ForwardNtt();
            PolyVector w = new PolyVector(_parameters.ModuleRows);
            PolyArithmetic.MultiplyMatrixVector(matrix, signature.ResponseZ, w);
            w.Subtract(ct1);
            w.InverseNtt();
            // The hints adjust the high parts of A * z - c * t1, which are then packed and hashed
            // with mu exactly as in SignInternal.
            PolyVector w1 = PolyArithmetic.UseHint(signature.Hint, w, _parameters.TwiceGamma2);
            byte[] w1Packed = new byte[_parameters.ModuleRows * (_parameters.TwiceGamma2 == 95232 ? 192 : 128)];
            DsaEncoder.PackPolyVector(w1, _parameters.TwiceGamma2, w1Packed);
            byte[] challengeHash = new byte[_parameters.SecurityBits >> 2];
            HashHelper.HashTwoInputs(challengeHash, 0, challengeHash.Length, mu, w1Packed);
            // The z bound is checked only after the recomputation; the challenge hashes must also
            // match.
            if (zNorm < _parameters.Gamma1 - _parameters.Beta)
            {
                return KemEngine.ConstantTimeEquals(challengeHash, signature.ChallengeHash);
            }
            return false;
        }
    }
}
