/*
 * Maps an ML-DSA variant number, or a private or public key length, to the sizes and bounds the
 * signer uses. Ring constants are shared by all sets. Instances come only from the three factory
 * methods, which accept the 44, 65 and 87 sets and throw CryptographicException for anything else.
 */
using System.Security.Cryptography;

namespace CertificateTools
{
    internal class MlDsaParameters
    {
        public const int RingDegree = 256;
        public const int Modulus = 8380417;
        /// <summary>
        /// (8380417 - 1) / 2; coefficients up to this value count as non-negative when norms are
        /// taken.
        /// </summary>
        public const int HalfModulus = 4190208;
        public const int DroppedBits = 13;
        public const int SeedSize = 32;
        public const int RhoSize = 32;
        public const int KeyHashSize = 32;
        public const int TrSize = 64;
        public const int RandomnessSize = 32;
        public const int MuSize = 64;
        public const int CommitmentHashSize = 64;
        public const int PrivateHashSize = 64;
        public const int Gamma1For44 = 131072;
        public const int Gamma1For65 = 524288;
        public const int TwiceGamma2For65 = 261888;
        public const int TwiceGamma2For44 = 95232;

        public readonly int Variant;
        public readonly int Tau;
        public readonly int SecurityBits;
        public readonly int Gamma1;
        public readonly int TwiceGamma2;
        public readonly int ModuleRows;
        public readonly int ModuleColumns;
        /// <summary>
        /// Beta equals Tau times this bound in each set below, for example 39 * 2 = 78 and 49 * 4 =
        /// 196.
        /// </summary>
        public readonly int CoefficientBound;
        public readonly int Beta;
        /// <summary>
        /// Largest count of set hint coefficients a signature may carry.
        /// </summary>
        public readonly int HintLimit;
        public readonly int PrivateKeyLength;
        public readonly int PublicKeyLength;
        public readonly int SignatureLength;

        private MlDsaParameters(int variant, int tau, int securityBits, int gamma1, int twiceGamma2, int moduleRows, int moduleColumns, int coefficientBound, int beta, int hintLimit, int privateKeyLength, int publicKeyLength, int signatureLength)
        {
            Variant = variant;
            Tau = tau;
            SecurityBits = securityBits;
            Gamma1 = gamma1;
            TwiceGamma2 = twiceGamma2;
            ModuleRows = moduleRows;
            ModuleColumns = moduleColumns;
            CoefficientBound = coefficientBound;
            Beta = beta;
            HintLimit = hintLimit;
            PrivateKeyLength = privateKeyLength;
            PublicKeyLength = publicKeyLength;
            SignatureLength = signatureLength;
        }

        /// <summary>
        /// Argument order: variant, tau, security bits, gamma1, twice-gamma2 constant, rows,
        /// columns, coefficient bound, beta, hint limit, then private key, public key and signature
        /// lengths.
        /// </summary>
        public static MlDsaParameters FromVariant(int variant)
        {
            if (variant == 44)
            {
                return new MlDsaParameters(variant, 39, 128, Gamma1For44, TwiceGamma2For44, 4, 4, 2, 78, 80, 2560, 1312, 2420);
            }
            if (variant == 65)
            {
                return new MlDsaParameters(variant, 49, 192, Gamma1For65, TwiceGamma2For65, 6, 5, 4, 196, 55, 4032, 1952, 3309);
            }
            if (variant == 87)
            {
                // Passes RingDegree, which is 256, as the security bits, giving a 64-byte
                // challenge hash; the gamma values are shared with set 65.
                return new MlDsaParameters(variant, 60, RingDegree, Gamma1For65, TwiceGamma2For65, 8, 7, 2, 120, 75, 4896, 2592, 4627);
            }
            throw new CryptographicException("Unsupported ML-DSA variant: " + variant);
        }

        /// <summary>
        /// Each set's key lengths differ from the others', so a length alone selects the set.
        /// </summary>
        public static MlDsaParameters FromPrivateKeyLength(int length)
        {
            switch (length)
            {
                case 2560:
                    return FromVariant(44);
                case 4032:
                    return FromVariant(65);
                case 4896:
                    return FromVariant(87);
                default:
                    throw new CryptographicException("Invalid ML-DSA private key length.");
            }
        }

        public static MlDsaParameters FromPublicKeyLength(int length)
        {
            switch (length)
            {
                case 1312:
                    return FromVariant(44);
                case 1952:
                    return FromVariant(65);
                case 2592:
                    return FromVariant(87);
                default:
                    throw new CryptographicException("Invalid ML-DSA public key length.");
            }
        }
    }
}
