/*
 * Holds shared ECIES settings, message texts and numeric algorithm identifier lists for
 * encryption, hash and MAC.
 */
using SBUtils;
using SBCryptoProv;
using SBHashFunction;
using SBConstants;

namespace SBECIESCrypto
{
  public partial class __Global
  {
    public const int SYMMETRIC_BLOCK_SIZE = 16384;
    public const string SOutputBufferTooSmall = "Output buffer too small";
    /// <summary>
    /// Texts containing {0} expect exactly one argument, e.g. SUnsupportedEncAlgorithm with the
    /// rejected algorithm's identifier.
    /// </summary>
    public const string SUnsupportedEncAlgorithm = "Unsupported encryption algorithm {0}";
    public const string SUnsupportedHashAlgorithm = "Unsupported hash algorithm {0}";
    public const string SUnsupportedMACAlgorithm = "Unsupported MAC algorithm {0}";
    public const string SCryptoProviderError = "Crypto provider error {0}";
    public const string SCryptoAlreadyInitialized = "Symmetric crypto is already initialized";
    public const string SInternalException = "Internal exception";
    public const string SInvalidKeyFormat = "Invalid key format";
    public const string SKeyMaterialIsNotSet = "Key material is not set";
    public const string SWrongIVLength = "Wrong IV length";
    public const string SWrongMAC = "Wrong MAC value";

    /// <summary>
    /// Four encryption, five hash and six MAC identifiers; any lookup against these lists must use
    /// the same numeric identifiers.
    /// </summary>
    internal static readonly int[] SB_ENC_ALGORITHMS = new int[] { 28675, 28677, 28678, 28679 };
    internal static readonly int[] SB_HASH_ALGORITHMS = new int[] { 28929, 28932, 28933, 28934, 28935 };
    internal static readonly int[] SB_MAC_ALGORITHMS = new int[] { 29441, 29442, 29443, 29444, 29445, 29447 };
  }
}
