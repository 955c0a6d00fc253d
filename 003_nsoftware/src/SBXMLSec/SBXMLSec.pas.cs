/*
 * Maps between the numeric algorithm codes used by the XML signature and encryption code, their
 * identifier URIs, and hash-engine ids, and computes digests with them. Each digest helper builds
 * a TElHashFunction from a digest code, feeds it bytes or a stream, and frees it in a finally
 * block. The lookups come in pairs: code to URI and back, digest to hash id and back, MAC to
 * digest and back. Most of them throw on an unknown input, while DigestMethodToURI and
 * MaskGenerationFunctionToURI return an empty string instead. The only shared state is an RDN
 * descriptor map, built once under the global lock, and a tick counter.
 */
using System;
using SBUtils;
using SBCryptoProv;

namespace SBXMLSec
{
	public class __Global
	{
    /// <summary>
    /// These three aliases expose the enum members as constants of this class, so callers can name
    /// a compatibility mode without qualifying the enum.
    /// </summary>
    public const TElXMLRDNCompatibilityMode RFC = TElXMLRDNCompatibilityMode.RFC;
    public const TElXMLRDNCompatibilityMode DotNET = TElXMLRDNCompatibilityMode.DotNET;
    public const TElXMLRDNCompatibilityMode Custom = TElXMLRDNCompatibilityMode.Custom;
    /// <summary>
    /// Digest codes. The value 7 is not assigned, so DigestMethodToHashAlgorithm throws for it. The
    /// families below (xdm, xsm, xmm and so on) reuse the same small numbers, so a short value only
    /// has meaning together with its family. For example, xdmSHA256, xsmRSA_SHA256 and
    /// xmmHMAC_SHA256 are all 3, and passing one where another is expected still compiles.
    /// </summary>
    public const short xdmMD5 = unchecked((short) (0));
    public const short xdmSHA1 = unchecked((short) (1));
    public const short xdmSHA224 = unchecked((short) (2));
    public const short xdmSHA256 = unchecked((short) (3));
    public const short xdmSHA384 = unchecked((short) (4));
    public const short xdmSHA512 = unchecked((short) (5));
    public const short xdmRIPEMD160 = unchecked((short) (6));
    public const short xdmGOST = unchecked((short) (8));
    public const short xdmWhirlpool = unchecked((short) (9));
    public const short xdmSHA3_224 = unchecked((short) (10));
    public const short xdmSHA3_256 = unchecked((short) (11));
    public const short xdmSHA3_384 = unchecked((short) (12));
    public const short xdmSHA3_512 = unchecked((short) (13));
    public const short xmtSig = unchecked((short) (0));
    public const short xmtMAC = unchecked((short) (1));
    /// <summary>
    /// The signature-type values 1, 2 and 4 are distinct powers of two, so each one takes its own
    /// bit.
    /// </summary>
    public const short xstDetached = unchecked((short) (1));
    public const short xstEnveloping = unchecked((short) (2));
    public const short xstEnveloped = unchecked((short) (4));
    public const short xsmDSS = unchecked((short) (0));
    public const short xsmRSA_MD5 = unchecked((short) (1));
    public const short xsmRSA_SHA1 = unchecked((short) (2));
    public const short xsmRSA_SHA256 = unchecked((short) (3));
    public const short xsmRSA_SHA384 = unchecked((short) (4));
    public const short xsmRSA_SHA512 = unchecked((short) (5));
    public const short xsmRSA_RIPEMD160 = unchecked((short) (6));
    public const short xsmECDSA_SHA1 = unchecked((short) (7));
    public const short xsmGOST1994 = unchecked((short) (8));
    public const short xsmGOST2001 = unchecked((short) (9));
    public const short xsmRSA_SHA224 = unchecked((short) (10));
    public const short xsmRSA_Whirlpool = unchecked((short) (11));
    public const short xsmDSA_SHA256 = unchecked((short) (12));
    public const short xsmECDSA_SHA224 = unchecked((short) (13));
    public const short xsmECDSA_SHA256 = unchecked((short) (14));
    public const short xsmECDSA_SHA384 = unchecked((short) (15));
    public const short xsmECDSA_SHA512 = unchecked((short) (16));
    public const short xsmECDSA_RIPEMD160 = unchecked((short) (17));
    public const short xsmECDSA_Whirlpool = unchecked((short) (18));
    public const short xsmRSA_PSS = unchecked((short) (19));
    public const short xsmRSA_PSS_MD5_MGF1 = unchecked((short) (20));
    public const short xsmRSA_PSS_SHA1_MGF1 = unchecked((short) (21));
    public const short xsmRSA_PSS_SHA224_MGF1 = unchecked((short) (22));
    public const short xsmRSA_PSS_SHA256_MGF1 = unchecked((short) (23));
    public const short xsmRSA_PSS_SHA384_MGF1 = unchecked((short) (24));
    public const short xsmRSA_PSS_SHA512_MGF1 = unchecked((short) (25));
    public const short xsmRSA_PSS_RIPEMD160_MGF1 = unchecked((short) (26));
    public const short xsmRSA_PSS_Whirlpool_MGF1 = unchecked((short) (27));
    /// <summary>
    /// HMAC codes 0 to 6 carry the same numbers as digest codes 0 to 6, and
    /// GetMACMethodFromDigestMethod pairs them one to one.
    /// </summary>
    public const short xmmHMAC_MD5 = unchecked((short) (0));
    public const short xmmHMAC_SHA1 = unchecked((short) (1));
    public const short xmmHMAC_SHA224 = unchecked((short) (2));
    public const short xmmHMAC_SHA256 = unchecked((short) (3));
    public const short xmmHMAC_SHA384 = unchecked((short) (4));
    public const short xmmHMAC_SHA512 = unchecked((short) (5));
    public const short xmmHMAC_RIPEMD160 = unchecked((short) (6));
    /// <summary>
    /// The X509 key-identifier values 1 through 16 are distinct powers of two, each in its own bit.
    /// The PGP values below restart at 0 and reuse 1, so they do not share that bit scheme.
    /// </summary>
    public const short xkidX509IssuerSerial = unchecked((short) (1));
    public const short xkidX509SKI = unchecked((short) (2));
    public const short xkidX509SubjectName = unchecked((short) (4));
    public const short xkidX509Certificate = unchecked((short) (8));
    public const short xkidX509CRL = unchecked((short) (16));
    public const short xkidPGPKeyID = unchecked((short) (0));
    public const short xkidPGPKeyPacket = unchecked((short) (1));
    public const short xedtElement = unchecked((short) (0));
    public const short xedtContent = unchecked((short) (1));
    public const short xedtExternal = unchecked((short) (2));
    public const short xem3DES = unchecked((short) (0));
    public const short xemAES = unchecked((short) (1));
    public const short xemCamellia = unchecked((short) (2));
    public const short xemDES = unchecked((short) (3));
    public const short xemRC4 = unchecked((short) (4));
    public const short xemSEED = unchecked((short) (5));
    public const short xemAES_GCM = unchecked((short) (6));
    public const short xktRSA15 = unchecked((short) (0));
    public const short xktRSAOAEP = unchecked((short) (1));
    public const short xetKeyTransport = unchecked((short) (0));
    public const short xetKeyWrap = unchecked((short) (1));
    public const short xwm3DES = unchecked((short) (0));
    public const short xwmAES128 = unchecked((short) (1));
    public const short xwmAES192 = unchecked((short) (2));
    public const short xwmAES256 = unchecked((short) (3));
    public const short xwmCamellia128 = unchecked((short) (4));
    public const short xwmCamellia192 = unchecked((short) (5));
    public const short xwmCamellia256 = unchecked((short) (6));
    public const short xwmSEED = unchecked((short) (7));
    public const short xscDSIG = unchecked((short) (0));
    public const short xscEBICS = unchecked((short) (1));
    public const short xscEBICS_H3 = unchecked((short) (2));
    public const short xscEBICS_H4 = unchecked((short) (3));
    public const short xscEBICS_H5 = unchecked((short) (4));
    public const short xekfRFC4050 = unchecked((short) (0));
    public const short xekfDSIG11 = unchecked((short) (1));
    public const short xeptInteger = unchecked((short) (0));
    public const short xeptHex = unchecked((short) (1));
    public const string SXMLReferenceNoContext = "Reference requires a context";
    public const string SXMLUnsupportedECFieldType = "Unsupported EC field type";
    public const string SXMLNotSupportedAlgorithm = "Unsupported algorithm";
    public const string SXMLInternalError = "Internal error";
    public const string SXMLInvalidPublicKey = "Invalid public key";
    public const string SXMLTranformChainNoData = "Transform chain returned no data";
    public const string SXMLUnsupportedHashAlgorithm = "Hash algorithm not supported";
    public const string SXMLUnsupportedHMACMethod = "HMAC method not supported.";
    public const string SXMLUnsupportedSignatureAlgorithm = "Signature algorithm not supported";
    public const string SXMLUnsupportedPrimeNumberType = "Unsupported prime number type";
    public const string SXMLUnsupportedCertificatePublicKeyAlg = "Unsupported certificate public key algorithm";
    public const string SXMLNoSigningCertificate = "Signing Certificate not present in the Certificate Storage";
    /// <summary>
    /// The {0} placeholder is filled with the rejected URI by URIToMaskGenerationFunction.
    /// </summary>
    public const string SXMLUnsupportedMaskGenerationFunction = "Mask generation function is unknown or unsupported: {0}";
    public const string SXMLWrongRdnValue = "Wrong RDN value format";
    /// <summary>
    /// The value 3 is xdmSHA256 in the digest family above.
    /// </summary>
    public const short DefaultDigestMethod = unchecked((short) (3));
    /// <summary>
    /// MaskGenerationFunctionToURI maps only this value to the MGF1 URI, and
    /// URIToMaskGenerationFunction maps that URI back to this value.
    /// </summary>
    public const int DefaultMaskGenerationFunction = 513;
    public const int DefaultSaltLength = 32;
    public const int DefaultTrailerField = 1;
    /// <summary>
    /// Shorthand for the two-argument overload with KeepTrailingZero set to true, which leaves one
    /// zero byte in front.
    /// </summary>
    public static byte[] ToCryptoBinary(byte[] Buf)
    {
      byte[] result;
      result = ToCryptoBinary(Buf, true);
      return result;
    }

    /// <summary>
    /// Counts the leading zero bytes and copies out the remainder. When KeepTrailingZero is true,
    /// one zero is left in front. Trace with keep set: 00 00 00 7F gives idx 3, then 2, and the
    /// result is 00 7F. With keep false the result is 7F. If no trimming applies, the input array
    /// itself is returned rather than a copy. A null input returns null.
    /// </summary>
    public static byte[] ToCryptoBinary(byte[] Buf, bool KeepTrailingZero)
    {
      byte[] result = default;
      var idx = 0;
      var cnt = (Buf != null) ? Buf.Length : 0;
      while ((idx < cnt) && (Buf[idx] == 0))
      {
        idx++;
      }
      // With keep set, a single leading zero (idx 1) is not trimmed, so that case falls to the
      // else branch. Without keep, any leading zero triggers a copy.
      if ((idx > 1) || ((!KeepTrailingZero) && (idx > 0)))
      {
        if (KeepTrailingZero)
        {
          idx--;
        }
        cnt = cnt - idx;
        SBUtils.__Global.SetLength(ref result, cnt);
        // An all-zero input with keep false leaves cnt at 0, so the result is an empty array and
        // nothing is moved. With keep true, 00 00 00 becomes 00.
        if (cnt > 0)
        {
          SBBufferUtils.__Global.SBMove(Buf, idx, result, 0, cnt);
        }
      }
      else
      {
        result = Buf;
      }
      return result;
    }

    /// <summary>
    /// Created on first use by RDNDescriptorMap, under the global lock, and then registered as a
    /// global object.
    /// </summary>
    internal static TElXMLDescriptorMap G_RDNDescriptorMap = null;
    /// <summary>
    /// Incremented by TickCounter.
    /// </summary>
    internal static long G_TickCounter = 0;
    /// <summary>
    /// Looks up a child in the XML Encryption namespace with the xenc prefix.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindChildElementEnc(SBXMLCore.TElXMLDOMElement Element, string Name)
    {
      SBXMLCore.TElXMLDOMElement result;
      result = SBXMLUtils.__Global.FindChildElement(Element, Name, "http://www.w3.org/2001/04/xmlenc#", "xenc");
      return result;
    }

    /// <summary>
    /// Looks up a child in the XML Signature namespace with the ds prefix.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindChildElementSig(SBXMLCore.TElXMLDOMElement Element, string Name)
    {
      SBXMLCore.TElXMLDOMElement result;
      result = SBXMLUtils.__Global.FindChildElement(Element, Name, "http://www.w3.org/2000/09/xmldsig#", "ds");
      return result;
    }

    /// <summary>
    /// The namespace comes from the caller and the prefix is passed as an empty string.
    /// </summary>
    public static SBXMLCore.TElXMLDOMElement FindChildElementXAdES(SBXMLCore.TElXMLDOMElement Element, string Name, string NamespaceURI)
    {
      SBXMLCore.TElXMLDOMElement result;
      result = SBXMLUtils.__Global.FindChildElement(Element, Name, NamespaceURI, "");
      return result;
    }

    /// <summary>
    /// Same as the full overload with no provider manager and no provider.
    /// </summary>
    public static byte[] CalculateDigest(byte[] Buf, short aMethod)
    {
      byte[] result;
      result = CalculateDigest(Buf, aMethod, null, null);
      return result;
    }

    /// <summary>
    /// A null or empty Buf skips Update, so the result is Finish over no data, which is the digest
    /// of empty input. It is not an empty array. The hash object is freed in finally, even if
    /// Update or Finish throws. An unknown aMethod throws from DigestMethodToHashAlgorithm before
    /// any object is created.
    /// </summary>
    public static byte[] CalculateDigest(byte[] Buf, short aMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
    {
      SBHashFunction.TElHashFunction Hash;
      int L;
      byte[] result = default;
      SBUtils.__Global.SetLength(ref result, 0);
      L = (Buf != null) ? Buf.Length : 0;
      Hash = new SBHashFunction.TElHashFunction(DigestMethodToHashAlgorithm(aMethod), null, Manager, Prov);
      try
      {
        if (L > 0)
        {
          Hash.Update(Buf, 0, L);
        }
        result = Hash.Finish();
      }
      finally
      {
        // FreeAndNil takes an object by ref, so the hash goes through a local object variable and
        // is cast back, leaving Hash null.
        object TempObj = Hash;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        Hash = (SBHashFunction.TElHashFunction)TempObj;
      }
      return result;
    }

    /// <summary>
    /// Like the overload above, but it also passes crypto-provider parameters built from
    /// Parameters. This method owns those parameters, so it frees them together with the hash.
    /// </summary>
    public static byte[] CalculateDigest(byte[] Buf, short aMethod, TElXMLAlgorithmParameters Parameters, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
    {
      SBHashFunction.TElHashFunction Hash;
      SBCryptoProv.TElCPParameters CP;
      int L;
      byte[] result = default;
      SBUtils.__Global.SetLength(ref result, 0);
      L = (Buf != null) ? Buf.Length : 0;
      CP = null;
      if (Parameters != null)
      {
        // CP stays null when no Parameters are given, and the hash is then created without
        // provider parameters.
        CP = Parameters.GetCryptoProviderParameters();
      }
      Hash = new SBHashFunction.TElHashFunction(DigestMethodToHashAlgorithm(aMethod), CP, Manager, Prov);
      try
      {
        if (L > 0)
        {
          Hash.Update(Buf, 0, L);
        }
        result = Hash.Finish();
      }
      finally
      {
        {
          object TempObj = Hash;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          Hash = (SBHashFunction.TElHashFunction)TempObj;
          // CP is freed in the same finally block as the hash, so the parameter object does not
          // outlive the call.
          TempObj = CP;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          CP = (SBCryptoProv.TElCPParameters)TempObj;
        }
      }
      return result;
    }

    /// <summary>
    /// Hashes Count bytes read from Stream through UpdateStream, then finishes. The hash object is
    /// freed even if reading fails.
    /// </summary>
    public static byte[] CalculateDigestStream(System.IO.Stream Stream, long Count, short aMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
    {
      SBHashFunction.TElHashFunction Hash;
      byte[] result = default;
      SBUtils.__Global.SetLength(ref result, 0);
      Hash = new SBHashFunction.TElHashFunction(DigestMethodToHashAlgorithm(aMethod), null, Manager, Prov);
      try
      {
        Hash.UpdateStream(Stream, Count);
        result = Hash.Finish();
      }
      finally
      {
        {
          object TempObj = Hash;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          Hash = (SBHashFunction.TElHashFunction)TempObj;
        }
      }
      return result;
    }

    /// <summary>
    /// Translates a digest code into the hash-engine id that TElHashFunction takes.
    /// HashAlgorithmToDigestMethod holds the reverse table, so the two must be edited together. For
    /// example, xdmSHA256 gives 28932, and 28932 gives back xdmSHA256. Any code not listed, such as
    /// 7, throws.
    /// </summary>
    public static int DigestMethodToHashAlgorithm(short DigestMethod)
    {
      int result;
      switch (DigestMethod)
      {
        case xdmSHA1:
          result = 28929;
          break;
        case xdmMD5:
          result = 28930;
          break;
        case xdmSHA224:
          result = 28935;
          break;
        case xdmSHA256:
          result = 28932;
          break;
        case xdmSHA384:
          result = 28933;
          break;
        case xdmSHA512:
          result = 28934;
          break;
        case xdmRIPEMD160:
          result = 28937;
          break;
        case xdmGOST:
          result = 28940;
          break;
        case xdmWhirlpool:
          result = 28941;
          break;
        case xdmSHA3_224:
          result = 28943;
          break;
        case xdmSHA3_256:
          result = 28946;
          break;
        case xdmSHA3_384:
          result = 28944;
          break;
        case xdmSHA3_512:
          result = 28945;
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
      }

      return result;
    }

    /// <summary>
    /// Unlike the other lookups, an unknown code does not throw here. It returns the empty XML
    /// string. GOST takes the default version string of its descriptor.
    /// </summary>
    public static string DigestMethodToURI(short DigestMethod)
    {
      string result;
      result = SBXMLDefs.__Global.EmptyXMLString;
      switch (DigestMethod)
      {
        case xdmMD5:
          result = "http://www.w3.org/2001/04/xmldsig-more#md5";
          break;
        case xdmSHA1:
          result = "http://www.w3.org/2000/09/xmldsig#sha1";
          break;
        case xdmSHA224:
          result = "http://www.w3.org/2001/04/xmldsig-more#sha224";
          break;
        case xdmSHA256:
          result = "http://www.w3.org/2001/04/xmlenc#sha256";
          break;
        case xdmSHA384:
          result = "http://www.w3.org/2001/04/xmldsig-more#sha384";
          break;
        case xdmSHA512:
          result = "http://www.w3.org/2001/04/xmlenc#sha512";
          break;
        case xdmRIPEMD160:
          result = "http://www.w3.org/2001/04/xmlenc#ripemd160";
          break;
        case xdmGOST:
          result = SBXMLDefs.__Global.xmlDigestMethodGOSTR3411.DefaultVersion;
          break;
        case xdmWhirlpool:
          result = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
          break;
        case xdmSHA3_224:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
          break;
        case xdmSHA3_256:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
          break;
        case xdmSHA3_384:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
          break;
        case xdmSHA3_512:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
          break;
      }

      return result;
    }

    /// <summary>
    /// Two different URIs both give xdmSHA256, but DigestMethodToURI writes only the xmlenc one. A
    /// round trip can therefore change the URI text. GOST is matched through the descriptor's
    /// IsEqual rather than by exact string comparison. An unknown URI throws, and the URI is
    /// included in the message.
    /// </summary>
    public static short URIToDigestMethod(string DigestMethod)
    {
      short result;
      if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#md5")
      {
        result = xdmMD5;
      }
      else if (DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1")
      {
        result = xdmSHA1;
      }
      else if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha224")
      {
        result = xdmSHA224;
      }
      else if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#sha256")
      {
        result = xdmSHA256;
      }
      else if (DigestMethod == "http://www.w3.org/2000/09/xmldsig#sha256")
      {
        result = xdmSHA256;
      }
      else if (DigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha384")
      {
        result = xdmSHA384;
      }
      else if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#sha512")
      {
        result = xdmSHA512;
      }
      else if (DigestMethod == "http://www.w3.org/2001/04/xmlenc#ripemd160")
      {
        result = xdmRIPEMD160;
      }
      else if (SBXMLDefs.__Global.xmlDigestMethodGOSTR3411.IsEqual(DigestMethod))
      {
        result = xdmGOST;
      }
      else if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#whirlpool")
      {
        result = xdmWhirlpool;
      }
      else if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-224")
      {
        result = xdmSHA3_224;
      }
      else if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-256")
      {
        result = xdmSHA3_256;
      }
      else if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-384")
      {
        result = xdmSHA3_384;
      }
      else if (DigestMethod == "http://www.w3.org/2007/05/xmldsig-more#sha3-512")
      {
        result = xdmSHA3_512;
      }
      else
      {
        throw new SBXMLDefs.EElXMLError(725763, "Hash algorithm not supported: " + DigestMethod);
      }

      return result;
    }

    /// <summary>
    /// The inverse of DigestMethodToHashAlgorithm, with the same ids. An unlisted id throws the
    /// same unsupported-hash error.
    /// </summary>
    public static short HashAlgorithmToDigestMethod(int HashAlgorithm)
    {
      short result;
      switch (HashAlgorithm)
      {
        case 28929:
          result = xdmSHA1;
          break;
        case 28930:
          result = xdmMD5;
          break;
        case 28935:
          result = xdmSHA224;
          break;
        case 28932:
          result = xdmSHA256;
          break;
        case 28933:
          result = xdmSHA384;
          break;
        case 28934:
          result = xdmSHA512;
          break;
        case 28937:
          result = xdmRIPEMD160;
          break;
        case 28940:
          result = xdmGOST;
          break;
        case 28941:
          result = xdmWhirlpool;
          break;
        case 28943:
          result = xdmSHA3_224;
          break;
        case 28946:
          result = xdmSHA3_256;
          break;
        case 28944:
          result = xdmSHA3_384;
          break;
        case 28945:
          result = xdmSHA3_512;
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
      }

      return result;
    }

    /// <summary>
    /// Gives the digest code implied by a signature code. xsmRSA_PSS has no hash in its name and
    /// maps to xdmSHA256, as do xsmDSA_SHA256 and the SHA-256 variants. Both GOST methods map to
    /// xdmGOST. Unlisted codes throw.
    /// </summary>
    public static short GetDigestMethodFromSignatureMethod(short SignatureMethod)
    {
      short result;
      switch (SignatureMethod)
      {
        case xsmDSS:
          result = xdmSHA1;
          break;
        case xsmRSA_SHA1:
          result = xdmSHA1;
          break;
        case xsmRSA_SHA256:
          result = xdmSHA256;
          break;
        case xsmRSA_SHA384:
          result = xdmSHA384;
          break;
        case xsmRSA_SHA512:
          result = xdmSHA512;
          break;
        case xsmRSA_MD5:
          result = xdmMD5;
          break;
        case xsmRSA_RIPEMD160:
          result = xdmRIPEMD160;
          break;
        case xsmGOST1994:
          result = xdmGOST;
          break;
        case xsmGOST2001:
          result = xdmGOST;
          break;
        case xsmRSA_SHA224:
          result = xdmSHA224;
          break;
        case xsmRSA_Whirlpool:
          result = xdmWhirlpool;
          break;
        case xsmDSA_SHA256:
          result = xdmSHA256;
          break;
        case xsmECDSA_SHA1:
          result = xdmSHA1;
          break;
        case xsmECDSA_SHA224:
          result = xdmSHA224;
          break;
        case xsmECDSA_SHA256:
          result = xdmSHA256;
          break;
        case xsmECDSA_SHA384:
          result = xdmSHA384;
          break;
        case xsmECDSA_SHA512:
          result = xdmSHA512;
          break;
        case xsmECDSA_RIPEMD160:
          result = xdmRIPEMD160;
          break;
        case xsmECDSA_Whirlpool:
          result = xdmWhirlpool;
          break;
        case xsmRSA_PSS:
          result = xdmSHA256;
          break;
        case xsmRSA_PSS_MD5_MGF1:
          result = xdmMD5;
          break;
        case xsmRSA_PSS_SHA1_MGF1:
          result = xdmSHA1;
          break;
        case xsmRSA_PSS_SHA224_MGF1:
          result = xdmSHA224;
          break;
        case xsmRSA_PSS_SHA256_MGF1:
          result = xdmSHA256;
          break;
        case xsmRSA_PSS_SHA384_MGF1:
          result = xdmSHA384;
          break;
        case xsmRSA_PSS_SHA512_MGF1:
          result = xdmSHA512;
          break;
        case xsmRSA_PSS_RIPEMD160_MGF1:
          result = xdmRIPEMD160;
          break;
        case xsmRSA_PSS_Whirlpool_MGF1:
          result = xdmWhirlpool;
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725763, SXMLUnsupportedHashAlgorithm);
      }

      return result;
    }

    /// <summary>
    /// Picks a signature code from a public-key algorithm number and a digest code. Codes 4 and 5
    /// give the DSA methods, 0, 11 and 12 the RSA methods, 21 ECDSA, 23 and 25 GOST1994, and 24 and
    /// 26 GOST2001. Any other number throws. Trace: algorithm 0 with xdmSHA384 and UsePSS false
    /// gives xsmRSA_SHA384 (4).
    /// </summary>
    public static short ChooseSignatureMethodByCertificateAlgorithm(int PublicKeyAlgorithm, short DigestMethod, bool UsePSS)
    {
      short result, TempVal;
      switch (PublicKeyAlgorithm)
      {
        case 4:
        case 5:
        {
          // Only SHA-256 selects xsmDSA_SHA256. Every other digest, including SHA-1, falls back to
          // xsmDSS.
          if (DigestMethod == xdmSHA256)
          {
            result = xsmDSA_SHA256;
          }
          else
          {
            result = xsmDSS;
          }
          break;
        }
        case 0:
        case 11:
        case 12:
        {
          // With PSS requested, a digest not in this list, such as any SHA-3 code or GOST, gives
          // the plain xsmRSA_PSS code. GetDigestMethodFromSignatureMethod then maps that code back
          // to xdmSHA256.
          if (UsePSS)
          {
            TempVal = DigestMethod;
            if (TempVal == xdmSHA1)
            {
              result = xsmRSA_PSS_SHA1_MGF1;
            }
            else if (TempVal == xdmSHA224)
            {
              result = xsmRSA_PSS_SHA224_MGF1;
            }
            else if (TempVal == xdmMD5)
            {
              result = xsmRSA_PSS_MD5_MGF1;
            }
            else if (TempVal == xdmSHA256)
            {
              result = xsmRSA_PSS_SHA256_MGF1;
            }
            else if (TempVal == xdmSHA384)
            {
              result = xsmRSA_PSS_SHA384_MGF1;
            }
            else if (TempVal == xdmSHA512)
            {
              result = xsmRSA_PSS_SHA512_MGF1;
            }
            else if (TempVal == xdmRIPEMD160)
            {
              result = xsmRSA_PSS_RIPEMD160_MGF1;
            }
            else if (TempVal == xdmWhirlpool)
            {
              result = xsmRSA_PSS_Whirlpool_MGF1;
            }
            else
            {
              result = xsmRSA_PSS;
            }
          }
          else
          {
            // Without PSS, SHA-1 and any digest not listed here both end in the final else, which
            // gives xsmRSA_SHA1.
            TempVal = DigestMethod;
            if (TempVal == xdmSHA224)
            {
              result = xsmRSA_SHA224;
            }
            else if (TempVal == xdmSHA256)
            {
              result = xsmRSA_SHA256;
            }
            else if (TempVal == xdmSHA384)
            {
              result = xsmRSA_SHA384;
            }
            else if (TempVal == xdmSHA512)
            {
              result = xsmRSA_SHA512;
            }
            else if (TempVal == xdmRIPEMD160)
            {
              result = xsmRSA_RIPEMD160;
            }
            else if (TempVal == xdmWhirlpool)
            {
              result = xsmRSA_Whirlpool;
            }
            else if (TempVal == xdmMD5)
            {
              result = xsmRSA_MD5;
            }
            else
            {
              result = xsmRSA_SHA1;
            }
          }
          break;
        }
        case 21:
        {
          // SHA-1 and any unlisted digest, including SHA-3, fall through to xsmECDSA_SHA1.
          TempVal = DigestMethod;
          if (TempVal == xdmSHA224)
          {
            result = xsmECDSA_SHA224;
          }
          else if (TempVal == xdmSHA256)
          {
            result = xsmECDSA_SHA256;
          }
          else if (TempVal == xdmSHA384)
          {
            result = xsmECDSA_SHA384;
          }
          else if (TempVal == xdmSHA512)
          {
            result = xsmECDSA_SHA512;
          }
          else if (TempVal == xdmRIPEMD160)
          {
            result = xsmECDSA_RIPEMD160;
          }
          else if (TempVal == xdmWhirlpool)
          {
            result = xsmECDSA_Whirlpool;
          }
          else
          {
            result = xsmECDSA_SHA1;
          }
          break;
        }
        // Both GOST branches ignore DigestMethod.
        case 23:
        case 25:
        {
          result = xsmGOST1994;
          break;
        }
        case 24:
        case 26:
        {
          result = xsmGOST2001;
          break;
        }
        default:
        {
          throw new SBXMLDefs.EElXMLSecurityError(725791, SXMLUnsupportedCertificatePublicKeyAlg);
        }
      }

      return result;
    }

    /// <summary>
    /// Writes the URI for a signature code. Both GOST codes use their descriptors' default version
    /// strings. Any code outside 0 to 27 throws.
    /// </summary>
    public static string SignatureMethodToURI(short ASigMethod)
    {
      string result;
      switch (ASigMethod)
      {
        case xsmDSS:
          result = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
          break;
        case xsmRSA_SHA1:
          result = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
          break;
        case xsmRSA_MD5:
          result = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
          break;
        case xsmRSA_SHA256:
          result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
          break;
        case xsmRSA_SHA384:
          result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
          break;
        case xsmRSA_SHA512:
          result = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
          break;
        case xsmRSA_RIPEMD160:
          result = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
          break;
        case xsmGOST1994:
          result = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion;
          break;
        case xsmGOST2001:
          result = SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion;
          break;
        case xsmRSA_SHA224:
          result = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
          break;
        case xsmRSA_Whirlpool:
          result = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
          break;
        case xsmDSA_SHA256:
          result = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
          break;
        case xsmECDSA_SHA1:
          result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
          break;
        case xsmECDSA_SHA224:
          result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
          break;
        case xsmECDSA_SHA256:
          result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
          break;
        case xsmECDSA_SHA384:
          result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
          break;
        case xsmECDSA_SHA512:
          result = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
          break;
        case xsmECDSA_RIPEMD160:
          result = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
          break;
        case xsmECDSA_Whirlpool:
          result = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";
          break;
        case xsmRSA_PSS:
          result = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
          break;
        case xsmRSA_PSS_MD5_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
          break;
        case xsmRSA_PSS_SHA1_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
          break;
        case xsmRSA_PSS_SHA224_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
          break;
        case xsmRSA_PSS_SHA256_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
          break;
        case xsmRSA_PSS_SHA384_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
          break;
        case xsmRSA_PSS_SHA512_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
          break;
        case xsmRSA_PSS_RIPEMD160_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
          break;
        case xsmRSA_PSS_Whirlpool_MGF1:
          result = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725779, SXMLUnsupportedSignatureAlgorithm);
      }

      return result;
    }

    /// <summary>
    /// The inverse of SignatureMethodToURI. GOST URIs are compared exactly with the descriptors'
    /// default version strings. An unknown URI throws EElXMLError here, where SignatureMethodToURI
    /// throws EElXMLSecurityError.
    /// </summary>
    public static short URIToSignatureMethod(string AURI)
    {
      short result;
      if (AURI == "http://www.w3.org/2000/09/xmldsig#dsa-sha1")
      {
        result = xsmDSS;
      }
      else if (AURI == "http://www.w3.org/2000/09/xmldsig#rsa-sha1")
      {
        result = xsmRSA_SHA1;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-md5")
      {
        result = xsmRSA_MD5;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256")
      {
        result = xsmRSA_SHA256;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384")
      {
        result = xsmRSA_SHA384;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512")
      {
        result = xsmRSA_SHA512;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160")
      {
        result = xsmRSA_RIPEMD160;
      }
      else if (AURI == SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR341094_GOSTR3411.DefaultVersion)
      {
        result = xsmGOST1994;
      }
      else if (AURI == SBXMLDefs.__Global.xmlSignatureAlgorithmGOSTR34102001_GOSTR3411.DefaultVersion)
      {
        result = xsmGOST2001;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224")
      {
        result = xsmRSA_SHA224;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool")
      {
        result = xsmRSA_Whirlpool;
      }
      else if (AURI == "http://www.w3.org/2009/xmldsig11#dsa-sha256")
      {
        result = xsmDSA_SHA256;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1")
      {
        result = xsmECDSA_SHA1;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224")
      {
        result = xsmECDSA_SHA224;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256")
      {
        result = xsmECDSA_SHA256;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384")
      {
        result = xsmECDSA_SHA384;
      }
      else if (AURI == "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512")
      {
        result = xsmECDSA_SHA512;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160")
      {
        result = xsmECDSA_RIPEMD160;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool")
      {
        result = xsmECDSA_Whirlpool;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#rsa-pss")
      {
        result = xsmRSA_PSS;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1")
      {
        result = xsmRSA_PSS_MD5_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1")
      {
        result = xsmRSA_PSS_SHA1_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1")
      {
        result = xsmRSA_PSS_SHA224_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1")
      {
        result = xsmRSA_PSS_SHA256_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1")
      {
        result = xsmRSA_PSS_SHA384_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1")
      {
        result = xsmRSA_PSS_SHA512_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1")
      {
        result = xsmRSA_PSS_RIPEMD160_MGF1;
      }
      else if (AURI == "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1")
      {
        result = xsmRSA_PSS_Whirlpool_MGF1;
      }
      else
      {
        throw new SBXMLDefs.EElXMLError(725779, SXMLUnsupportedSignatureAlgorithm);
      }

      return result;
    }

    /// <summary>
    /// Only digest codes 0 to 6 have an HMAC counterpart. GOST, Whirlpool and the SHA-3 codes
    /// throw.
    /// </summary>
    public static short GetMACMethodFromDigestMethod(short DigestMethod)
    {
      short result;
      switch (DigestMethod)
      {
        case xdmMD5:
          result = xmmHMAC_MD5;
          break;
        case xdmSHA1:
          result = xmmHMAC_SHA1;
          break;
        case xdmSHA256:
          result = xmmHMAC_SHA256;
          break;
        case xdmSHA224:
          result = xmmHMAC_SHA224;
          break;
        case xdmSHA384:
          result = xmmHMAC_SHA384;
          break;
        case xdmSHA512:
          result = xmmHMAC_SHA512;
          break;
        case xdmRIPEMD160:
          result = xmmHMAC_RIPEMD160;
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725778, SXMLUnsupportedHMACMethod);
      }

      return result;
    }

    /// <summary>
    /// The reverse table of GetMACMethodFromDigestMethod. Codes outside 0 to 6 throw.
    /// </summary>
    public static short GetDigestMethodFromMACMethod(short MACMethod)
    {
      short result;
      switch (MACMethod)
      {
        case xmmHMAC_MD5:
          result = xdmMD5;
          break;
        case xmmHMAC_SHA1:
          result = xdmSHA1;
          break;
        case xmmHMAC_SHA256:
          result = xdmSHA256;
          break;
        case xmmHMAC_SHA224:
          result = xdmSHA224;
          break;
        case xmmHMAC_SHA384:
          result = xdmSHA384;
          break;
        case xmmHMAC_SHA512:
          result = xdmSHA512;
          break;
        case xmmHMAC_RIPEMD160:
          result = xdmRIPEMD160;
          break;
        default:
          throw new SBXMLDefs.EElXMLSecurityError(725778, SXMLUnsupportedHMACMethod);
      }

      return result;
    }

    /// <summary>
    /// Covers only PKCS-style RSA codes. The PSS codes are reported by IsRSAPSSSignatureMethod
    /// instead, and this method returns false for them.
    /// </summary>
    public static bool IsRSASignatureMethod(short SignatureMethod)
    {
      bool result;
      switch (SignatureMethod)
      {
        case xsmRSA_MD5:
        case xsmRSA_SHA1:
        case xsmRSA_SHA256:
        case xsmRSA_SHA384:
        case xsmRSA_SHA512:
        case xsmRSA_RIPEMD160:
        case xsmRSA_SHA224:
        case xsmRSA_Whirlpool:
          result = true;
          break;
        default:
          result = false;
          break;
      }

      return result;
    }

    /// <summary>
    /// True for the plain PSS code and for all eight hash-specific MGF1 variants.
    /// </summary>
    public static bool IsRSAPSSSignatureMethod(short SignatureMethod)
    {
      bool result;
      switch (SignatureMethod)
      {
        case xsmRSA_PSS:
        case xsmRSA_PSS_MD5_MGF1:
        case xsmRSA_PSS_SHA1_MGF1:
        case xsmRSA_PSS_SHA224_MGF1:
        case xsmRSA_PSS_SHA256_MGF1:
        case xsmRSA_PSS_SHA384_MGF1:
        case xsmRSA_PSS_SHA512_MGF1:
        case xsmRSA_PSS_RIPEMD160_MGF1:
        case xsmRSA_PSS_Whirlpool_MGF1:
          result = true;
          break;
        default:
          result = false;
          break;
      }

      return result;
    }

    /// <summary>
    /// True only for xsmDSS and xsmDSA_SHA256.
    /// </summary>
    public static bool IsDSASignatureMethod(short SignatureMethod)
    {
      bool result;
      switch (SignatureMethod)
      {
        case xsmDSS:
          result = true;
          break;
        case xsmDSA_SHA256:
          result = true;
          break;
        default:
          result = false;
          break;
      }

      return result;
    }

    /// <summary>
    /// True for all seven ECDSA codes. Any other value, including unknown ones, gives false rather
    /// than an exception.
    /// </summary>
    public static bool IsECDSASignatureMethod(short SignatureMethod)
    {
      bool result;
      switch (SignatureMethod)
      {
        case xsmECDSA_SHA224:
        case xsmECDSA_SHA256:
        case xsmECDSA_SHA384:
        case xsmECDSA_SHA512:
        case xsmECDSA_RIPEMD160:
        case xsmECDSA_Whirlpool:
        case xsmECDSA_SHA1:
          result = true;
          break;
        default:
          result = false;
          break;
      }

      return result;
    }

    /// <summary>
    /// True for both GOST signature codes.
    /// </summary>
    public static bool IsGOSTSignatureMethod(short SignatureMethod)
    {
      bool result;
      switch (SignatureMethod)
      {
        case xsmGOST1994:
        case xsmGOST2001:
          result = true;
          break;
        default:
          result = false;
          break;
      }

      return result;
    }

    /// <summary>
    /// Writes the RDN as a DN string using the shared descriptor map, so it follows whatever
    /// settings that single map holds.
    /// </summary>
    public static string FormatRDN(SBRDN.TElRelativeDistinguishedName RDN)
    {
      string result;
      result = RDNDescriptorMap().SaveToDNString(RDN);
      return result;
    }

    /// <summary>
    /// Parses Data into the given RDN through the same shared map that FormatRDN uses.
    /// </summary>
    public static void ExtractRDN(string Data, SBRDN.TElRelativeDistinguishedName RDN)
    {
      RDNDescriptorMap().LoadFromDNString(RDN, Data);
    }

    /// <summary>
    /// Double-checked lazy creation. The unlocked null test avoids taking the lock once the map
    /// exists. The test is repeated inside the lock so that two threads racing here create only one
    /// map.
    /// </summary>
    public static TElXMLDescriptorMap RDNDescriptorMap()
    {
      TElXMLDescriptorMap result;
      if (G_RDNDescriptorMap == null)
      {
        SBUtils.__Global.AcquireGlobalLock();
        try
        {
          if (G_RDNDescriptorMap == null)
          {
            G_RDNDescriptorMap = new TElXMLDescriptorMap();
            SBUtils.__Global.RegisterGlobalObject(G_RDNDescriptorMap);
          }
        }

        finally
        {
          SBUtils.__Global.ReleaseGlobalLock();
        }

      }

      result = G_RDNDescriptorMap;
      return result;
    }

    /// <summary>
    /// Returns key data for the first child element whose local name matches a known key type.
    /// Child elements with other names, and non-element nodes, are skipped. If nothing matches,
    /// null is returned.
    /// </summary>
    public static TElXMLKeyInfoData LoadKeyValueFromXML(SBXMLCore.TElXMLDOMElement KeyValueElement)
    {
      TElXMLKeyInfoData Data = null;
      SBXMLCore.TElXMLDOMNode Child = null;
      // A null argument fails the is test, so it gets this error instead of a null dereference.
      // The name and the namespace must both match.
      if (!(KeyValueElement is SBXMLCore.TElXMLDOMElement) || (KeyValueElement.LocalName != "KeyValue") || (KeyValueElement.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#"))
      {
        throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "KeyValue");
      }

      Child = KeyValueElement.FirstChild;
      while (Child != null)
      {
        if (Child.NodeType == SBXMLCore.TXMLNodeType.ELEMENT_NODE)
        {
          if (Child.LocalName == "RSAKeyValue")
          {
            Data = new TElXMLKeyInfoRSAData(true, null, null);
          }
          else if (Child.LocalName == "DSAKeyValue")
          {
            Data = new TElXMLKeyInfoDSAData(true, null, null);
          }
          else if (Child.LocalName == "GOSTKeyValue")
          {
            Data = new TElXMLKeyInfoGOST2001Data(true, null, null);
          }
          else if ((Child.LocalName == "ECKeyValue") || (Child.LocalName == "ECDSAKeyValue"))
          {
            // Two element names lead to the same EC key-data class.
            Data = new TElXMLKeyInfoECData(true, null, null);
          }
          else if (Child.LocalName == "DHKeyValue")
          {
            Data = new TElXMLKeyInfoDHData(true, null, null);
          }
          if (Data != null)
          {
            try
            {
              // The whole KeyValue element is passed, not the matched child. The data object reads
              // its own child from it.
              Data.LoadFromXML(KeyValueElement);
              return Data;
            }
            catch (Exception)
            {
              {
                // On a load failure, the half-built object is freed before the exception is
                // rethrown, so the caller never receives it.
                object TempObj = Data;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Data = (TElXMLKeyInfoData)TempObj;
              }
              throw;
            }
          }
        }
        Child = Child.NextSibling;
      }

      return Data;
    }

    /// <summary>
    /// A null item throws the internal-error message. Otherwise the item writes itself into
    /// Document using Formatter.
    /// </summary>
    public static SBXMLCore.TElXMLDOMNode SaveKeyItemToXML(TElXMLKeyInfoItem Item, SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
    {
      SBXMLCore.TElXMLDOMNode result;
      if (Item == null)
      {
        throw new SBXMLDefs.EElXMLError(724996, SXMLInternalError);
      }

      result = Item.SaveToXML(Document, Formatter);
      return result;
    }

    public static void TickCounter()
    {
      G_TickCounter++;
    }

    /// <summary>
    /// Normalises an OID written as a URN before parsing it. Trace: " URN:OID:1.2.3 " is trimmed
    /// and lowercased to urn:oid:1.2.3. Stripping urn: leaves oid:1.2.3, and stripping oid: leaves
    /// 1.2.3. The urn: prefix is removed first, so a string that starts with oid: and then has urn:
    /// keeps the urn: part.
    /// </summary>
    internal static byte[] URNStrToOID(string Str)
    {
      string s = default;
      try
      {
        s = SBStrUtils.__Global.StringToLowerInvariant(SBStrUtils.__Global.StringTrim(Str));
        if (SBStrUtils.__Global.StringStartsWith(s, "urn:"))
        {
          s = SBStrUtils.__Global.StringRemove(s, 0, 4);
        }
        // Either a colon or a dot after oid is accepted. Both prefixes are four characters long.
        if (SBStrUtils.__Global.StringStartsWith(s, "oid:") || SBStrUtils.__Global.StringStartsWith(s, "oid."))
        {
          s = SBStrUtils.__Global.StringRemove(s, 0, 4);
        }
        return SBStrUtils.__Global.StrToOID(s);
      }

      finally
      {
        // The working string is released in finally, even when StrToOID throws.
        SBUtils.__Global.ReleaseString(ref s);
      }

    }

    /// <summary>
    /// Any value other than the default MGF gives the empty XML string, not an exception.
    /// </summary>
    internal static string MaskGenerationFunctionToURI(int MGF)
    {
      string result;
      switch (MGF)
      {
        case DefaultMaskGenerationFunction:
          result = "http://www.w3.org/2007/05/xmldsig-more#MGF1";
          break;
        default:
          result = SBXMLDefs.__Global.EmptyXMLString;
          break;
      }

      return result;
    }

    /// <summary>
    /// The comparison goes through StringEquals. Any URI other than MGF1 throws, and the message
    /// carries that URI.
    /// </summary>
    internal static int URIToMaskGenerationFunction(string URI)
    {
      int result;
      if (SBStrUtils.__Global.StringEquals(URI, "http://www.w3.org/2007/05/xmldsig-more#MGF1"))
      {
        result = DefaultMaskGenerationFunction;
      }
      else
      {
        throw new SBXMLDefs.EElXMLSecurityError(725765, SXMLUnsupportedMaskGenerationFunction, URI);
      }

      return result;
    }

    /// <summary>
    /// Counterpart of ArrayToHex: the decoded bytes must begin with a zero byte, which is removed.
    /// Non-empty input without it is rejected as an invalid element; empty input gives empty data.
    /// </summary>
    internal static byte[] HexToArray(string S)
    {
      // The first StringToBinary call runs with an empty buffer, and i comes back as the size used
      // to allocate the buffer for the second call. After the second call the array is trimmed to
      // i.
      int i = 0;
      byte[] Result = default;
      SBUtils.__Global.SetLength(ref Result, 0);
      SBUtils.__Global.StringToBinary(S, ref Result, ref i);
      SBUtils.__Global.SetLength(ref Result, i);
      SBUtils.__Global.StringToBinary(S, ref Result, ref i);
      SBUtils.__Global.SetLength(ref Result, i);
      if (((Result != null) ? Result.Length : 0) == 0)
      {
        return Result;
      }
      // Removing byte 0 leaves the bytes after it. A lone 00 decodes to an empty array.
      if (Result[0] == 0)
      {
        Result = SBStrUtils.__Global.SBCopy(Result, 1, ((Result != null) ? Result.Length : 0) - 1);
      }
      else
      {
        throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
      }
      return Result;
    }

    /// <summary>
    /// Adds a leading 00 in front of the converted bytes, which HexToArray requires and strips.
    /// Null or empty input gives an empty string, not 00, and HexToArray turns that back into empty
    /// data.
    /// </summary>
    internal static string ArrayToHex(byte[] Buf)
    {
      string result;
      if (((Buf != null) ? Buf.Length : 0) > 0)
      {
        result = "00" + SBBufferUtils.__Global.BinaryToString(Buf);
      }
      else
      {
        result = "";
      }
      return result;
    }
	}
}
