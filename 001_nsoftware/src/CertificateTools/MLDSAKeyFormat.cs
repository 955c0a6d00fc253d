/*
 * Holds a decoded ML-DSA key pair and the three parts of a signature, sized from MlDsaParameters;
 * the signer fills them and DsaEncoder converts them to and from bytes.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class MlDsaKeyPair
    {
        public readonly MlDsaParameters Parameters;
        public readonly PolyVector T1;
        public readonly PolyVector T0;
        public readonly PolyVector S1;
        public readonly PolyVector S2;
        public readonly byte[] MatrixSeed = new byte[32];
        public readonly byte[] TrHash = new byte[64];
        public readonly byte[] SigningKey = new byte[32];
        /// <summary>
        /// Both byte forms stay null until the signer encodes or loads a key.
        /// </summary>
        public byte[] PublicKeyData;
        public byte[] PrivateKeyData;

        public MlDsaKeyPair(MlDsaParameters parameters)
        {
            Parameters = parameters;
            T1 = new PolyVector(parameters.ModuleRows);
            T0 = new PolyVector(parameters.ModuleRows);
            S1 = new PolyVector(parameters.ModuleColumns);
            S2 = new PolyVector(parameters.ModuleRows);
        }
    }

    internal class SignatureParts
    {
        public byte[] ChallengeHash;
        public PolyVector ResponseZ;
        public PolyVector Hint;

        public SignatureParts(MlDsaParameters parameters)
        {
            // SecurityBits / 4 bytes: 32 for 128, 48 for 192 and 64 for 256.
            ChallengeHash = new byte[parameters.SecurityBits >> 2];
            ResponseZ = new PolyVector(parameters.ModuleColumns);
            Hint = new PolyVector(parameters.ModuleRows);
        }
    }
}
