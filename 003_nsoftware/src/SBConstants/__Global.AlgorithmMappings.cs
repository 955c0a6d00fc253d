/*
 * Translates between the library's integer algorithm identifiers: hash to HMAC and back, hash to
 * MGF1 and back, signature algorithm to key algorithm and back, and a key plus a hash to a
 * combined signature algorithm. Every method is a static lookup built from switch statements or
 * equality chains, with no fields, no shared state and no required call order.
 * NormalizeAlgorithmConstant collapses the many certificate algorithm values into one value per
 * key family, and GetSigAlgorithmByHashAlgorithm feeds that result to
 * GetCertAlgorithmFromNormalizedAlgorithms for any base key it does not handle itself. The six
 * mapping methods return an UNKNOWN constant on unmatched input, while NormalizeAlgorithmConstant
 * returns unmatched input unchanged and the two MGF1 lookups fall back to fixed defaults. The Is*
 * predicates sort a value into a group by masking off its low byte and comparing the rest with a
 * group base.
 */
namespace SBConstants {
  public partial class __Global {

    // BEGIN METHODS
    public static int GetHMACAlgorithmByHashAlgorithm(int Algorithm) {
      // Maps a digest constant to the HMAC constant built on that digest, one switch case per
      // supported hash. GetHashAlgorithmByHMACAlgorithm holds the same pairs in reverse, so a
      // value found in either table survives a round trip, for example SHA256 to HMAC_SHA256 and
      // back to SHA256. Any change to one table needs the matching change in the other, or the
      // round trip breaks for that algorithm.
      int result;
      switch(Algorithm) {
        case ConstantGroups.SB_ALGORITHM_DGST_SHA1 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA224 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA256 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA384 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA512 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA512;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA3_224 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA3_256 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA3_384 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_SHA3_512 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_512;
          break;
        }
        // The MD5 and RIPEMD160 results are numeric literals, not named constants; the reverse
        // method tests the same literals 29446 and 29447, so the two tables stay paired.
        case ConstantGroups.SB_ALGORITHM_DGST_MD5 : {
          result = 29446;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160 : {
          result = 29447;
          break;
        }
        // The input here is also a literal, 28942, mapped to 29462;
        // GetHashAlgorithmByHMACAlgorithm maps 29462 back to 28942.
        case 28942 : {
          result = 29462;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_160 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_160;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_256 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_384 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_512 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_512;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_128 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_128;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_160 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_160;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256 : {
          result = ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_256;
          break;
        }
        // Digests with no HMAC entry here, such as WHIRLPOOL, MD2 or the GOST digest, and all
        // non-digest values, produce SB_ALGORITHM_UNKNOWN instead of an exception, so callers must
        // test for it.
        default : {
          result = ConstantGroups.SB_ALGORITHM_UNKNOWN;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Inverse of GetHMACAlgorithmByHashAlgorithm: recovers the underlying digest from an HMAC
    /// constant, using the same pairs read the other way round.
    /// </summary>
    public static int GetHashAlgorithmByHMACAlgorithm(int Algorithm) {
      int result;
      switch(Algorithm) {
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA1;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA224 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA256 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA384 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA512 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA512;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_224 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA3_224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_256 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA3_256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_384 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA3_384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA3_512 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA3_512;
          break;
        }
        case 29446 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_MD5;
          break;
        }
        case 29447 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160;
          break;
        }
        // Counterpart of the 28942 case above: the literal 29462 comes back as the literal 28942.
        case 29462 : {
          result = 28942;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_160 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_160;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_256 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_256;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_384 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_384;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2B_512 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_512;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_128 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_128;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_160 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_160;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_224 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224;
          break;
        }
        case ConstantGroups.SB_ALGORITHM_MAC_HMAC_BLAKE2S_256 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256;
          break;
        }
        // An unmatched value yields the general SB_ALGORITHM_UNKNOWN, not
        // SB_ALGORITHM_DGST_UNKNOWN, so a caller comparing against the digest-specific unknown
        // will not see a match.
        default : {
          result = ConstantGroups.SB_ALGORITHM_UNKNOWN;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds a signature algorithm from a base key algorithm and a digest. SB_CERT_ALGORITHM_EC,
    /// RSA-PSS, the EdDSA group and the ML-DSA group are decided here directly; every other base is
    /// first reduced to its key family by NormalizeAlgorithmConstant and then combined with the
    /// digest by GetCertAlgorithmFromNormalizedAlgorithms. Because of that normalization, the base
    /// may already be a full signature value, and its own digest is discarded in favour of HashAlg.
    /// </summary>
    public static int GetSigAlgorithmByHashAlgorithm(int BasePKAlg, int HashAlg) {
      int result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
      // This switch has no case for SB_ALGORITHM_DGST_UNKNOWN or RIPEMD160, so for
      // SB_CERT_ALGORITHM_EC those digests fall to the default and give UNKNOWN. That differs from
      // the normalized path, where the EC family with DGST_UNKNOWN yields SB_CERT_ALGORITHM_EC and
      // RIPEMD160 yields 32.
      if(BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC) {
        switch(HashAlg) {
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA1: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA1_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA512_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_128: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA;
          break;
          }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
          }
      }}
      else if(BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS) {
        // RSA-PSS is returned whatever HashAlg is; the digest does not take part in the choice of
        // the constant.
        result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS;
      }
      else if(BasePKAlg == 92 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519_PH ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448_PH) {
        // The literal 92 and the EdDSA variants come back unchanged, ignoring HashAlg; each value
        // already names the full signature scheme.
        result = BasePKAlg;
      }
      else if(BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_MLDSA_44 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_MLDSA_65 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_MLDSA_87 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_44_SHA512 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_65_SHA512 ||
              BasePKAlg == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_87_SHA512) {
        // ML-DSA values are returned as they are. Sending them on to the last branch would let
        // NormalizeAlgorithmConstant collapse all six into the single value 29708, so the specific
        // variant would be lost.
        result = BasePKAlg;
      } else {
        // Example: BasePKAlg = SHA256_RSA_ENCRYPTION with HashAlg = SHA384 normalizes to
        // SB_ALGORITHM_ASYMMETRIC_RSA, and the RSA switch then returns SHA384_RSA_ENCRYPTION. A
        // base that NormalizeAlgorithmConstant does not recognise is passed through unchanged and
        // usually falls through to UNKNOWN.
        result = GetCertAlgorithmFromNormalizedAlgorithms(NormalizeAlgorithmConstant(BasePKAlg), HashAlg);
      }

      return result;
    }

    /// <summary>
    /// Combines a normalized key family, as produced by NormalizeAlgorithmConstant, with a digest
    /// into one certificate signature algorithm. Each family has its own table of allowed digests,
    /// and SB_ALGORITHM_DGST_UNKNOWN picks the plain key algorithm with no digest. Families or
    /// digests that are not listed give SB_CERT_ALGORITHM_UNKNOWN.
    /// </summary>
    public static int GetCertAlgorithmFromNormalizedAlgorithms(int PKAlg, int HashAlg) {
      // Starting with UNKNOWN matters because the 29703 and ELGAMAL branches assign only for
      // DGST_UNKNOWN, and no branch matches a family value such as 29708 or 29709; in those cases
      // this initial value is what gets returned.
      int result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;

      if(PKAlg == SBConstants.ConstantGroups.SB_ALGORITHM_ASYMMETRIC_RSA) {
        switch(HashAlg) {
        // With no digest, the bare RSA key constant is returned, which is the same value
        // GetKeyAlgorithmBySigAlgorithm produces for any RSA signature.
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION;
          break;
          }

        case ConstantGroups.SB_ALGORITHM_DGST_MD2: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_MD5: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA1: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160: {
          // The RIPEMD160 pairing uses the literal 13; GetKeyAlgorithmBySigAlgorithm and
          // NormalizeAlgorithmConstant both list 13 among the RSA values, so it maps back to the
          // RSA family.
          result = 13;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_WHIRLPOOL: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_128: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION;
          break;
          }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
        }
      }}
      else if(PKAlg == SBConstants.ConstantGroups.SB_ALGORITHM_ASYMMETRIC_DSA) {
        // The DSA table is narrower than the RSA one: only SHA1, SHA224, SHA256, the four SHA3
        // sizes and BLAKE2S 224 and 256 are accepted. SHA384, SHA512, MD5 and the other digests
        // fall to the default and give UNKNOWN.
        switch(HashAlg) {
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA1: {
          // SHA1 with DSA is the literal 5, the same value GetSigAlgorithmByKeyAlgorithm picks as
          // its default DSA signature.
          result = 5;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA224;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA256;
			    break;
			    }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_224;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_256;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_384;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_512;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256:
        {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256;
          break;
        }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
        }
      }}
      // ECC is a bit more insane than RSA or DSA. One can have an arbitrary combination of an ECDSA parameter set and a hash function
      else if(PKAlg == 29701 ||
              PKAlg == 29702) {
        switch(HashAlg) {
          // Only EC is returned when there is no specialized digest function, let the caller worry about the detals
          case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN : {
            result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC;
            break;
          }
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA1: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA1_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA512_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160: {
          // RIPEMD160 with an EC key gives the literal 32; this case is present only in this EC
          // table.
          result = 32;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA3_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_128: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_224: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2S_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_160: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_256: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_384: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_BLAKE2B_512: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA;
          break;
          }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
        }
      }}
      else if(PKAlg == 29707) {
        // For family 29707 the result is the literal 92 whatever the digest, matching
        // NormalizeAlgorithmConstant, which maps 92 and the EdDSA values to 29707.
        result = 92;
      }
      else if(PKAlg == SBConstants.ConstantGroups.SB_ALGORITHM_ASYMMETRIC_GOST) {
        // The GOST 1994 family accepts only the GOST R 34.11-94 digest or none; any other digest
        // gives UNKNOWN.
        switch(HashAlg) {
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_GOST_R3411_1994: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
          break;
          }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
          }
      }}
      else if(PKAlg == 29706) {
        // Family 29706, produced by NormalizeAlgorithmConstant for the R3410_2001 values, has the
        // same shape as the branch above but returns the 2001 constants.
        switch(HashAlg) {
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001;
          break;
          }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_GOST_R3411_1994: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
          break;
          }
        default: {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
          }
      }}
	  else if(PKAlg == 29703) {
        // 29703 comes from normalizing the literal 6, and only the no-digest case maps back to 6;
        // with any digest the result stays at its initial UNKNOWN.
        if(HashAlg == SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN) {
          result = 6;
        }
      }
      else if(PKAlg == SBConstants.ConstantGroups.SB_ALGORITHM_ASYMMETRIC_ELGAMAL) {
        // ElGamal likewise converts only without a digest; otherwise the initial UNKNOWN is
        // returned.
        if(HashAlg == SBConstants.ConstantGroups.SB_ALGORITHM_DGST_UNKNOWN) {
          result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_ELGAMAL;
        }
      }

    return result;
    }

    /// <summary>
    /// Strips the digest from a signature algorithm to get the key algorithm that signs with it.
    /// RSA, DSA and ECDSA signatures reduce to their bare key constants, GOST signatures to the
    /// matching R3410 key, and EdDSA and ML-DSA values mostly come back unchanged. For example,
    /// SHA384_ECDSA gives SB_CERT_ALGORITHM_EC and SHA256_RSA_ENCRYPTION gives
    /// SB_CERT_ALGORITHM_ID_RSAENCRYPTION.
    /// </summary>
    public static int GetKeyAlgorithmBySigAlgorithm(int SigAlg) {
      int result;
      switch(SigAlg) {
        case ConstantGroups.SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION :
        case 13 :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION : {
	   	  // All RSA signature variants, including the literal 13, collapse to the one RSA key
	   	  // constant, so the digest cannot be recovered from the result.
	   	  result = ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION;
          break;
        }

        // RSA-PSS maps to itself: it serves as both the signature and the key constant in this
        // file, as GetSigAlgorithmByKeyAlgorithm also shows.
        case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS : {
          result = ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS;
          break;
        }

        case 5 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA224 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA256 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_224 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_256 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_384 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_512 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224 :
        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_ID_DSA;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_SHA1_ECDSA :
        // Beyond the digest-specific ECDSA values, RECOMMENDED_ECDSA and SPECIFIED_ECDSA are also
        // reduced to the EC key.
        case ConstantGroups.SB_CERT_ALGORITHM_RECOMMENDED_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA224_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA256_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA384_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA512_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA :
        case ConstantGroups.SB_CERT_ALGORITHM_SPECIFIED_ECDSA : {
          result = ConstantGroups.SB_CERT_ALGORITHM_EC;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519 :
        case ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448 :
        case ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519_PH :
        case ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448_PH :
        case 92 : {
          // These EdDSA values and the literal 92 already identify the key, so they are returned
          // unchanged.
          result = SigAlg;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_EDDSA_SIGNATURE : {
          // The generic EdDSA signature constant maps to the literal 92;
          // GetSigAlgorithmByKeyAlgorithm maps 92 back to EDDSA_SIGNATURE, so this pair
          // round-trips.
          result = 92;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_44 :
        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_65 :
        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_87 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_44_SHA512 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_65_SHA512 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_87_SHA512 : {
          // ML-DSA variants identify both the key and the signature, so they pass through in both
          // directions.
          result = SigAlg;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994;
          break;
        }
        // Anything not listed, including bare key constants such as
        // SB_CERT_ALGORITHM_ID_RSAENCRYPTION, gives UNKNOWN.
        default : {
          result = ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Chooses a default signature algorithm for a key algorithm, reversing
    /// GetKeyAlgorithmBySigAlgorithm only where a single choice exists. RSA and EC keys pick the
    /// SHA1 variant and DSA the literal 5, so a round trip loses the digest. For example,
    /// SHA256_RSA_ENCRYPTION reduces to ID_RSAENCRYPTION and comes back as SHA1_RSA_ENCRYPTION.
    /// Only the listed key constants map; the EdDSA curve constants fall to the default and give
    /// UNKNOWN.
    /// </summary>
    public static int GetSigAlgorithmByKeyAlgorithm(int KeyAlg) {
      // The 0 is never returned: every path through the switch, including the default, assigns
      // result.
      int result = 0;
      switch(KeyAlg) {
        case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION : {
          // SHA1 is the fixed digest for RSA here; a caller that wants another digest has to
          // combine it through GetSigAlgorithmByHashAlgorithm instead.
          result = ConstantGroups.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS : {
          result = ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA : {
          // The literal 5 is the DSA-with-SHA1 value returned by
          // GetCertAlgorithmFromNormalizedAlgorithms, so DSA also defaults to SHA1.
          result = 5;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_EC : {
          result = ConstantGroups.SB_CERT_ALGORITHM_SHA1_ECDSA;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
          break;
        }

        case 92 : {
          result = ConstantGroups.SB_CERT_ALGORITHM_EDDSA_SIGNATURE;
          break;
        }

        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_44 :
        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_65 :
        case ConstantGroups.SB_CERT_ALGORITHM_MLDSA_87 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_44_SHA512 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_65_SHA512 :
        case ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_87_SHA512 : {
          // ML-DSA keys name their own signature scheme and are returned unchanged.
          result = KeyAlg;
          break;
        }

        default : {
          result = ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Each group occupies the block of values that share everything above the low byte. The mask
    /// 0x7fffff00 clears the low eight bits and the sign bit, then compares what is left with the
    /// group base. For example, 29446 is 0x7306, which masks to 0x7300 (29440), so it belongs to
    /// whichever group base equals 29440. A negative input keeps its other bits, so -1 masks to
    /// 0x7fffff00 and matches only a base with that value.
    /// </summary>
    public static bool IsSymmetricKeyAlgorithm(int Algorithm) {
      return ((Algorithm & 0x7fffff00) == ConstantGroups.SB_ALGORITHM_CNT_BASE);
    }

    /// <summary>
    /// Same masking as IsSymmetricKeyAlgorithm, tested against the digest group base.
    /// </summary>
    public static bool IsHashAlgorithm(int Algorithm) {
      return ((Algorithm & 0x7fffff00) == ConstantGroups.SB_ALGORITHM_DGST_BASE);
    }

    /// <summary>
    /// Same masking, tested against the MAC group base, which decides whether an HMAC constant from
    /// GetHMACAlgorithmByHashAlgorithm is classed as a MAC.
    /// </summary>
    public static bool IsMACAlgorithm(int Algorithm) {
      return ((Algorithm & 0x7fffff00) == ConstantGroups.SB_ALGORITHM_MAC_BASE);
    }

    /// <summary>
    /// Same masking, tested against the public-key group base.
    /// </summary>
    public static bool IsPublicKeyAlgorithm(int Algorithm) {
      return ((Algorithm & 0x7fffff00) == ConstantGroups.SB_ALGORITHM_PK_BASE);
    }

    /// <summary>
    /// Same masking, tested against the AEAD group base.
    /// </summary>
    public static bool IsAEADAlgorithm(int Algorithm) {
      return ((Algorithm & 0x7fffff00) == ConstantGroups.SB_ALGORITHM_AEAD_BASE);
    }

    /// <summary>
    /// Reduces any certificate key or signature constant to one value per key family, so that
    /// GetCertAlgorithmFromNormalizedAlgorithms can branch on the family alone. The equality chains
    /// are tested in order, and the first match wins. A value in none of them is returned as it is,
    /// so a caller can pass a family value that is already normalized and get it back, provided it
    /// equals none of the listed certificate constants.
    /// </summary>
    public static int NormalizeAlgorithmConstant(int Value) {
      int result = 0;
      if(Value == ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_RSA_ENCRYPTION ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_ID_RSAOAEP ||
         Value == 13 ||
         Value == ConstantGroups.SB_CERT_ALGORITHM_WHIRLPOOL_RSA_ENCRYPTION) {
        // The RSA family includes RSA-PSS, RSA-OAEP and the literal 13 as well as the signature
        // variants. MD2_RSA_ENCRYPTION is not in this list and so is returned unchanged.
        result = ConstantGroups.SB_ALGORITHM_ASYMMETRIC_RSA;
    }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA ||
              Value == 5 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA224 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA256 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_224 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_256 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_384 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_SHA3_512 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_224 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_ID_DSA_BLAKE2S_256) {
        result = ConstantGroups.SB_ALGORITHM_ASYMMETRIC_DSA;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_EC ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA1_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_RECOMMENDED_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA224_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA256_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA384_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA512_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_224_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_256_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_384_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SHA3_512_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_128_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_160_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_224_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2S_256_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_160_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_256_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_384_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_BLAKE2B_512_ECDSA ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_SPECIFIED_ECDSA) {
        // All EC values become 29701; GetCertAlgorithmFromNormalizedAlgorithms accepts both 29701
        // and 29702 for its ECDSA table, so either input reaches the same digest choices.
        result = 29701;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED25519_PH ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_EDDSA_ED448_PH ||
              Value == 92 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_EDDSA_SIGNATURE) {
        // The EdDSA group and the literal 92 become 29707, which
        // GetCertAlgorithmFromNormalizedAlgorithms turns back into 92 for any digest.
        result = 29707;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_MLDSA_44 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_MLDSA_65 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_MLDSA_87 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_44_SHA512 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_65_SHA512 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_HASH_MLDSA_87_SHA512) {
        // All six ML-DSA variants share 29708, so the variant is lost here; that is why
        // GetSigAlgorithmByHashAlgorithm returns ML-DSA values before it calls this method.
        result = 29708;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_MLKEM_512 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_MLKEM_768 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_MLKEM_1024) {
        // The three ML-KEM sizes collapse to 29709, which none of the literal family checks in
        // GetCertAlgorithmFromNormalizedAlgorithms tests.
        result = 29709;
      }
      else if(Value == 6) {
        // The literal 6 maps to 29703, the family that GetCertAlgorithmFromNormalizedAlgorithms
        // maps back to 6 when no digest is given.
        result = 29703;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_ID_ELGAMAL) {
        result = ConstantGroups.SB_ALGORITHM_ASYMMETRIC_ELGAMAL;
      } 
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994) {
        result = ConstantGroups.SB_ALGORITHM_ASYMMETRIC_GOST;
      }
      else if(Value == ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001 ||
              Value == ConstantGroups.SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001) {
        // Both the R3410_2001 key and its signature map to 29706, the second GOST family handled
        // by GetCertAlgorithmFromNormalizedAlgorithms.
        result = 29706;
      } else if(Value == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN) {
        // UNKNOWN maps to itself, which is the same outcome the pass-through below would give.
        result = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
      } else {
        // Unmatched values pass through unchanged rather than becoming UNKNOWN, so a caller cannot
        // treat a changed result as proof that the input was recognised.
        result = Value;
      }
      return result;
    }

    /// <summary>
    /// Maps a digest to the certificate constant for MGF1 with that digest. Only SHA1, SHA224,
    /// SHA256, SHA384, SHA512, RIPEMD160 and WHIRLPOOL have entries, and HashAlgorithmByMGF1 holds
    /// the same seven pairs in reverse.
    /// </summary>
    public static int MGF1AlgorithmByHash(int Value) {
      int result;
      switch(Value) {
        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA1 : {
          result = ConstantGroups.SB_CERT_MGF1_SHA1;
          break;
        }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA224 : {
          result = ConstantGroups.SB_CERT_MGF1_SHA224;
          break;
        }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA256 : {
          result = ConstantGroups.SB_CERT_MGF1_SHA256;
          break;
        }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA384 : {
          result = ConstantGroups.SB_CERT_MGF1_SHA384;
          break;
        }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_SHA512 : {
          result = ConstantGroups.SB_CERT_MGF1_SHA512;
          break;
        }

        case SBConstants.ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160 : {
          result = ConstantGroups.SB_CERT_MGF1_RIPEMD160;
          break;
        }

        case ConstantGroups.SB_ALGORITHM_DGST_WHIRLPOOL: {
          result = ConstantGroups.SB_CERT_MGF1_WHIRLPOOL;
          break;
        }
        default : {
          // Any other digest, including SHA3, BLAKE2 and DGST_UNKNOWN, gives the plain
          // SB_CERT_MGF1 constant, which carries no digest, instead of an UNKNOWN value.
          result = ConstantGroups.SB_CERT_MGF1;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Recovers the digest from an MGF1 constant, reversing MGF1AlgorithmByHash for its seven
    /// listed digests.
    /// </summary>
    public static int HashAlgorithmByMGF1(int Value) {
      int result;
      switch(Value) {
        case SBConstants.ConstantGroups.SB_CERT_MGF1_SHA1 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA1;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_SHA224 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA224;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_SHA256 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA256;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_SHA384 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA384;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_SHA512 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA512;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_RIPEMD160 : {
          result = ConstantGroups.SB_ALGORITHM_DGST_RIPEMD160;
          break;
        }

        case SBConstants.ConstantGroups.SB_CERT_MGF1_WHIRLPOOL : {
          result = ConstantGroups.SB_ALGORITHM_DGST_WHIRLPOOL;
          break;
        }

        default : {
          // Everything else, including the plain SB_CERT_MGF1, yields SHA1, so the round trip is
          // lossy. For example, SHA3_256 goes to SB_CERT_MGF1 in MGF1AlgorithmByHash and comes
          // back here as SHA1, not SHA3_256.
          result = ConstantGroups.SB_ALGORITHM_DGST_SHA1;
          break;
        }
      }
      return result;
    }
    // END METHODS
  }
}
