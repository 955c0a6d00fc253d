/*
 * Holds constants and native-interop helpers for CryptoAPI key material and certificate stores.
 * CryptoHelpers turns raw input into RSA key structures: ParseKeyBlob copies a key blob into
 * unmanaged memory and walks it header by header and field by field, while ParseRsaKey reads the
 * same fields by index through DerWriter. Both parsers can reverse each field's byte order.
 * CryptoKeyContainer keeps one provider handle and one key handle. The provider handle that
 * AcquireContextCore fills is what user-key lookup, key generation and key import pass to WinSSL,
 * and each of those writes its result into the shared key handle. Failures surface as
 * NativeException or CryptoApiException with codes 221, 222, 271 or 280.
 */
namespace CertificateTools {
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

// <summary>
//   Constants and helper functions for working with certificates and keys.
// </summary>
// <remarks>
// Intended for internal use only.
// </remarks>
	internal class CryptoHelpers
  {
    internal const string UnifiedSecurityProviderName = "Microsoft Unified Security Protocol Provider";

    /// <summary>
    /// Constants here are named after their own numeric values, and several names share one value
    /// (Value2, Value2B and Value2C are all 2), so only the name a caller picks tells them apart.
    /// </summary>
    internal const int Value128 = 128;
    internal const int Value64 = 64;
    internal const int Value32 = 32;
    internal const int Value16 = 16;
    internal const int Value8 = 8;
    internal const int Value4 = 4;
    internal const int Value2 = 2;
    internal const int Value2B = 2;
    internal const int Value1 = 1;
    internal const int Value1B = 1;

    internal const int Value2C = 2;
    internal const int Value16B = 16;

		/// <summary>
		/// Value65536 and Value131072 are 2 to the 16th and 17th powers, each one bit above the
		/// 16-bit range.
		/// </summary>
		internal const int Value65536 = 65536;
    internal const int Value131072 = 131072;

    internal const int Value1C = 1;
    internal const int Value2D = 2;
    internal const int Value4B = 4;
    internal const int Value8B = 8;
    internal const int Value32768 = 32768;

    internal const int Value1D = 1;
    internal const int Value6 = 6;
    internal const int Value7 = 7;
    internal const int Value8C = 8;
    internal const int Value9 = 9;
    internal const int Value10 = 10;
    internal const int Value11 = 11;

    // Object identifiers
    internal const string RsaDsiOid = "1.2.840.113549";

    /// <summary>
    /// PkcsOid, DigestOidBase and EncryptionOidBase each add one arc (1, 2 or 3) to RsaDsiOid, and
    /// the OIDs further down extend these bases again.
    /// </summary>
    internal const string PkcsOid = "1.2.840.113549.1";
    internal const string DigestOidBase = "1.2.840.113549.2";
    internal const string EncryptionOidBase = "1.2.840.113549.3";

    /// <summary>
    /// The PKCS series OIDs append the series number to PkcsOid, so Pkcs9Oid is PkcsOid followed by
    /// .9; series 11 has no entry here.
    /// </summary>
    internal const string Pkcs1Oid = "1.2.840.113549.1.1";
    internal const string Pkcs2Oid = "1.2.840.113549.1.2";
    internal const string Pkcs3Oid = "1.2.840.113549.1.3";
    internal const string Pkcs4Oid = "1.2.840.113549.1.4";
    internal const string Pkcs5Oid = "1.2.840.113549.1.5";
    internal const string Pkcs6Oid = "1.2.840.113549.1.6";
    internal const string Pkcs7Oid = "1.2.840.113549.1.7";
    internal const string Pkcs8Oid = "1.2.840.113549.1.8";
    internal const string Pkcs9Oid = "1.2.840.113549.1.9";
    internal const string Pkcs10Oid = "1.2.840.113549.1.10";
    internal const string Pkcs12Oid = "1.2.840.113549.1.12";

    /// <summary>
    /// These algorithm OIDs all sit under Pkcs1Oid; for example Sha256RsaOid is Pkcs1Oid followed
    /// by .11.
    /// </summary>
    internal const string RsaEncryptionOid = "1.2.840.113549.1.1.1";
    internal const string Md2RsaOid = "1.2.840.113549.1.1.2";
    internal const string Md4RsaOid = "1.2.840.113549.1.1.3";
    internal const string Md5RsaOid = "1.2.840.113549.1.1.4";
    internal const string Sha1RsaOid = "1.2.840.113549.1.1.5";
    internal const string RsaOaepOid = "1.2.840.113549.1.1.6";
    internal const string RsaOaepParamOid = "1.2.840.113549.1.1.7";
    internal const string RsaPssOid = "1.2.840.113549.1.1.8";
    internal const string RsaPssParamOid = "1.2.840.113549.1.1.9";
    internal const string RsaPssSignatureOid = "1.2.840.113549.1.1.10";
    internal const string Sha256RsaOid = "1.2.840.113549.1.1.11";
    internal const string Sha384RsaOid = "1.2.840.113549.1.1.12";
    internal const string Sha512RsaOid = "1.2.840.113549.1.1.13";
    internal const string Sha224RsaOid = "1.2.840.113549.1.1.14";

    internal const string DhKeyAgreementOid = "1.2.840.113549.1.3.1";

    internal const string PkcsDataContentOid = "1.2.840.113549.1.7.1";
    internal const string PkcsSignedDataOid = "1.2.840.113549.1.7.2";
    internal const string PkcsEnvelopedDataOid = "1.2.840.113549.1.7.3";
    internal const string PkcsSignedAndEnvelopedOid = "1.2.840.113549.1.7.4";
    internal const string PkcsDigestedDataOid = "1.2.840.113549.1.7.5";
    internal const string PkcsEncryptedDataOid = "1.2.840.113549.1.7.5";
    internal const string PkcsEncryptedKeyOid = "1.2.840.113549.1.7.6";

    /// <summary>
    /// Attribute OIDs sit under Pkcs9Oid, and the entries ending .16.3.5 through .16.3.7 go one
    /// level deeper under SmimeAlgorithmsOid.
    /// </summary>
    internal const string EmailAddressAttrOid = "1.2.840.113549.1.9.1";
    internal const string UnstructuredNameOid = "1.2.840.113549.1.9.2";
    internal const string ContentTypeAttrOid = "1.2.840.113549.1.9.3";
    internal const string MessageDigestAttrOid = "1.2.840.113549.1.9.4";
    internal const string SigningTimeAttrOid = "1.2.840.113549.1.9.5";
    internal const string CounterSignatureOid = "1.2.840.113549.1.9.6";
    internal const string ChallengePasswordOid = "1.2.840.113549.1.9.7";
    internal const string UnstructuredAddressOid = "1.2.840.113549.1.9.8";
    internal const string SigningDescriptionOid = "1.2.840.113549.1.9.9";
    internal const string ExtensionsAttrOid = "1.2.840.113549.1.9.14";
    internal const string SmimeCapabilitiesOid = "1.2.840.113549.1.9.15";
    internal const string PreferSignedDataOid = "1.2.840.113549.1.9.15.1";
    internal const string SmimeAlgorithmsOid = "1.2.840.113549.1.9.16.3";
    internal const string DhSinglePassOid = "1.2.840.113549.1.9.16.3.5";
    internal const string EsdhOid = "1.2.840.113549.1.9.16.3.6";
    internal const string CmsRc2WrapOid = "1.2.840.113549.1.9.16.3.7";

    internal const string Md2DigestOid = "1.2.840.113549.2.2";
    internal const string Md4DigestOid = "1.2.840.113549.2.4";
    internal const string Md5DigestOid = "1.2.840.113549.2.5";

    internal const string Rc2CbcOid = "1.2.840.113549.3.2";
    internal const string Rc4Oid = "1.2.840.113549.3.4";
    internal const string TripleDesCbcOid = "1.2.840.113549.3.7";
    internal const string Rc5CbcOid = "1.2.840.113549.3.9";

    /// <summary>
    /// These two bases sit beside RsaDsiOid under 1.2.840, and each OID after a base extends it.
    /// </summary>
    internal const string AnsiX942Oid = "1.2.840.10046";
    internal const string DhPublicNumberOid = "1.2.840.10046.2.1";

    internal const string AnsiX957Oid = "1.2.840.10040";
    internal const string DsaOid = "1.2.840.10040.4.1";
    internal const string DsaSha1Oid = "1.2.840.10040.4.3";

    internal const int Value5 = 5;

    internal const int Value6B = 6;

    internal const int Value7B = 7;

    internal const int Value8D = 8;
    internal const int Value8E = 8;

    internal const int Value9B = 9;

    internal const int Value10B = 10;
    internal const int Value10C = 10;

    internal const int Value11B = 11;

    internal const int Value12 = 12;

    internal const int Value13 = 13;
    internal const int Value13B = 13;

    internal const int Value14 = 14;
    internal const int Value14B = 14;

    internal const int Value15 = 15;
    internal const int Value15B = 15;

    internal const int Value16C = 16;
    internal const int Value16D = 16;

    internal const int Value3 = 3;

    internal const int Value4C = 4;

    /// <summary>
    /// These are typed uint so they combine with other uint values without casts.
    /// </summary>
    internal const uint Value1U = 0x00000001;

    internal const uint Value2U = 0x00000002;

    internal const uint Value4U = 0x00000004;

    /// <summary>
    /// 0xffff0000 has only the upper 16 bits set, so AND-ing a 32-bit value with it keeps only its
    /// high half.
    /// </summary>
    internal const uint Value4294901760 = 0xffff0000;

    internal const int Value1E = 1;

    internal const int Value2E = 2;

    internal const int Value1F = 1;

    internal const int Value2F = 2;

    internal const int Value3B = 3;

    internal const int Value4D = 4;

    internal const int Value4E = 4;

    internal const int Value0 = 0;

    /// <summary>
    /// 0x4000000 fits in an int, so the unchecked cast leaves the value 67108864 as it is.
    /// </summary>
    internal const int Value67108864 = unchecked((int)0x4000000);

    /// <summary>
    /// Each of these int constants is a single bit between 0x1 and 0x8000, so they can be OR-ed
    /// together; Value256B through Value4096B repeat values already listed.
    /// </summary>
    internal const int Value1G = (int)0x000001;
    internal const int Value2G = (int)0x000002;
    internal const int Value4F = (int)0x000004;
    internal const int Value16E = (int)0x000010;
    internal const int Value64B = (int)0x000040;
    internal const int Value128B = (int)0x000080;
    internal const int Value256 = (int)0x000100;
    internal const int Value512 = (int)0x000200;
    internal const int Value1024 = (int)0x000400;
    internal const int Value2048 = (int)0x000800;
    internal const int Value32768B = (int)0x008000;
    internal const int Value16384 = (int)0x004000;
    internal const int Value8192 = (int)0x002000;
    internal const int Value4096 = (int)0x001000;
    internal const int Value256B = (int)0x000100;
    internal const int Value512B = (int)0x000200;
    internal const int Value1024B = (int)0x000400;
    internal const int Value2048B = (int)0x000800;
    internal const int Value4096B = (int)0x001000;

    #region Enums to substitute for C++ enums

		/// <summary>
		/// Some uint values below combine bits, such as 0x30 (0x10 | 0x20) and 0xc0000000
		/// (0x80000000 | 0x40000000).
		/// </summary>
		internal const uint Value1H = 0x00000001;
    internal const uint Value2H = 0x00000002;

    internal const uint Value1I = 0x00000001;
    internal const uint Value2I = 0x00000002;

    internal const uint Value3C = 0x00000003;
    internal const uint Value4G = 0x00000004;

    internal const uint Value8F = 0x00000008;
    internal const uint Value12B = 0x0000000c;
    internal const uint Value16F = 0x00000010;
    internal const uint Value32B = 0x00000020;
    internal const uint Value48 = 0x00000030;
    internal const uint Value64C = 0x00000040;
    internal const uint Value128C = 0x00000080;
    internal const uint Value192 = 0x000000c0;
    internal const uint Value256C = 0x00000100;
    internal const uint Value512C = 0x00000200;
    internal const uint Value768 = 0x00000300;
    internal const uint Value1024C = 0x00000400;
    internal const uint Value2048C = 0x00000800;
    internal const uint Value3072 = 0x00000c00;
    internal const uint Value4096C = 0x00001000;
    internal const uint Value8192B = 0x00002000;
    internal const uint Value12288 = 0x00003000;
    internal const uint Value160 = 0x000000a0;
    internal const uint Value80 = 0x00000050;
    internal const uint Value240 = 0x000000f0;

    internal const uint Value1073741824 = 0x40000000;
    internal const uint Value2147483648 = 0x80000000;
    internal const uint Value3221225472 = 0xc0000000;

    internal const ushort Value8192C = 0x2000;
    internal const ushort Value24576 = 0x6000;
    internal const ushort Value32768C = 0x8000;
    internal const ushort Value40960 = 0xa000;

    internal const ushort Value0B = 0x0000;
    internal const ushort Value1024D = 0x0400;
    internal const ushort Value1536 = 0x0600;
    internal const ushort Value2048D = 0x0800;
    internal const ushort Value2560 = 0x0a00;

    internal const ushort Value0C = 0x0000;
    internal const ushort Value2J = 0x0002;
    internal const ushort Value2K = 0x0002;

    internal const ushort Value1J = 0x00000001;
    internal const ushort Value1K = 0x00000001;

    internal const ushort Value3D = 0x0003;
    internal const ushort Value12C = 0x000c;
    internal const ushort Value10D = 0x000a;
    internal const ushort Value3E = 0x0003;

    internal const ushort Value4H = 0x0004;
    internal const ushort Value4I = 0x0004;

    internal const ushort Value14C = 0x000e;
    internal const ushort Value15C = 0x000f;
    internal const ushort Value16G = 0x0010;
    internal const ushort Value17 = 0x0011;
    internal const ushort Value12D = 0x000c;
    internal const ushort Value13C = 0x000d;
    internal const ushort Value14D = 0x000e;

    internal const ushort Value43524 = 0xaa04;
    internal const ushort Value41984 = 0xa400;
    internal const ushort Value9216 = 0x2400;
    internal const ushort Value43522 = 0xaa02;
    internal const ushort Value44550 = 0xae06;
    internal const ushort Value32771 = 0x8003;
    internal const ushort Value32772 = 0x8004;

    internal const ushort Value26113 = 0x6601;
    internal const ushort Value26115 = 0x6603;
    internal const ushort Value26114 = 0x6602;

    internal const ushort Value26625 = 0x6801;
    internal const ushort Value26124 = 0x660c;
    internal const ushort Value26122 = 0x660a;

    internal const ushort Value26126 = 0x660e;

    internal const ushort Value26127 = 0x660f;

    internal const ushort Value26128 = 0x6610;
    internal const ushort Value26129 = 0x6611;

    internal const ushort Value32780 = 0x800c;
    internal const ushort Value32781 = 0x800d;
    internal const ushort Value32782 = 0x800e;

    #endregion

    #region flags to CryptGenKey parameter

    /// <summary>
    /// GenerateKeyWithFlags places the key size in the upper 16 bits of the CryptGenKey argument,
    /// so flag values meant for it must stay below 0x10000.
    /// </summary>
    internal const uint Value1L = 0x00000001;
    internal const uint Value2L = 0x00000002;
    internal const uint Value3F = 0x00000003;
    internal const uint Value4J = 0x00000004;
    internal const uint Value1M = 0x00000001;

    #endregion

    internal const uint Value2M = 0x00000002;
    internal const uint Value3G = 0x00000003;
    internal const uint Value4K = 0x00000004;
    internal const uint Value5B = 0x00000005;
    internal const uint Value6C = 0x00000006;
    internal const uint Value7C = 0x00000007;
    internal const uint Value8G = 0x00000008;
    internal const uint Value9C = 0x00000009;
    internal const uint Value10E = 0x0000000a;

    internal const uint Value11C = 0x0000000b;

    internal const uint Value12E = 0x0000000c;

    internal const uint Value13D = 0x0000000d;
    internal const uint Value14E = 0x0000000e;
    internal const uint Value15D = 0x0000000f;

		internal const uint Value1N = 0x00000001;
		internal const uint Value2N = 0x00000002;

    /// <summary>
    /// Passing false for fReparseBytes keeps every field in the byte order it has in the blob.
    /// </summary>
    internal static KEYBLOB ImportKeyBlob(byte[] rgbKeyBlob, int dwBlobLen)
    {
      return ParseKeyBlob(rgbKeyBlob, dwBlobLen, false);
    }

    //// <summary>
    ////   Convert a plaintext key to a Public keyblob
    //// </summary>
    internal static KEYBLOB ParseKeyBlob(byte[] rgbKeyBlob, int dwBlobLen, bool fReparseBytes)
    {
      // The blob is copied to unmanaged memory so Marshal.PtrToStructure can read the headers in
      // place; rgbKeyBlob must hold at least dwBlobLen bytes, or Marshal.Copy throws before
      // anything is parsed.
      IntPtr ptrKey = Marshal.AllocHGlobal(dwBlobLen);
      Marshal.Copy(rgbKeyBlob, 0, ptrKey, dwBlobLen);

      // The address is kept as a long so it can be advanced by byte counts; each read below moves
      // it past what it consumed.
      long pKeyBlob = ptrKey.ToInt64();

      KEYBLOB kb = new KEYBLOB();
      kb.blobheader = (BLOBHEADER)Marshal.PtrToStructure((IntPtr)(pKeyBlob), typeof(BLOBHEADER));
      // Advancing by Marshal.SizeOf puts the cursor on the next structure; without it RSAPUBKEY
      // would be read from the header's bytes.
      pKeyBlob += Marshal.SizeOf(kb.blobheader);
      kb.rsapubkey = (RSAPUBKEY)Marshal.PtrToStructure((IntPtr)(pKeyBlob), typeof(RSAPUBKEY));
      pKeyBlob += Marshal.SizeOf(kb.rsapubkey);

      // The check runs after both headers are read but before any key field, so a blob with the
      // wrong magic fails with code 280 before any field is copied.
      if (kb.rsapubkey.magic != 0x32415352) // not "RSA2"
      {
        string str = "The certificate could not be decoded: corrupt RSA key blob.";
        throw new NativeException(280, str);
      }

      // Field sizes come from bitlen. With bitlen 2048 the modulus and private exponent take 256
      // bytes each and the five CRT fields 128 bytes each, 1152 bytes after the headers. dwBlobLen
      // must cover the headers plus this amount, since the reads follow bitlen and not dwBlobLen.
      // The calls run in the order the fields sit in the blob.
      ReadBlobField(ref pKeyBlob, ref kb.modulus, kb.rsapubkey.bitlen / 8, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.prime1, kb.rsapubkey.bitlen / 16, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.prime2, kb.rsapubkey.bitlen / 16, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.exponent1, kb.rsapubkey.bitlen / 16, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.exponent2, kb.rsapubkey.bitlen / 16, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.coefficient, kb.rsapubkey.bitlen / 16, fReparseBytes);
      ReadBlobField(ref pKeyBlob, ref kb.privateExponent, kb.rsapubkey.bitlen / 8, fReparseBytes);

      // Memory is freed only after the last field has been copied into its own managed array, so
      // the returned KEYBLOB does not depend on it.
      Marshal.FreeHGlobal(ptrKey);

      return kb;
    }

    private static void ReadBlobField(ref long pKeyBlob, ref byte[] rgbData, int cbData, bool fReparseBytes)
    {
      // A new array replaces whatever rgbData held; a cbData of 0 yields an empty array and leaves
      // the cursor where it was.
      rgbData = new byte[cbData];
      Marshal.Copy(new IntPtr(pKeyBlob), rgbData, 0, cbData);
      pKeyBlob += cbData;
      // Reversal works on each field by itself, so {0x01, 0x02, 0x03} becomes {0x03, 0x02, 0x01}.
      if (fReparseBytes)
        Array.Reverse(rgbData, 0, cbData);
    }

    internal static RsaKey ParseRsaKey(byte[] keyParams, bool fReparse)
    {
      try
      {
        // DerWriter is built over keyParams and _3xj is called before any indexed read. The result
        // of _Gqh(0) is discarded, and the key fields follow at indexes 1 through 8: modulus,
        // public exponent, private exponent, both primes, both exponents and coefficient.
        DerWriter asn = new DerWriter(keyParams);
        asn._3xj();
        asn._Gqh(0);

        RsaKey key = new RsaKey();
        key.modulus = asn._Gqh(1);
        // The public exponent is read through _6b and narrowed to uint, so it is not a byte array
        // and the reversal below leaves it out.
        key.publicExponent = (uint)asn._6b(2);
        key.privateExponent = asn._Gqh(3);
        key.prime1 = asn._Gqh(4);
        key.prime2 = asn._Gqh(5);
        key.exponent1 = asn._Gqh(6);
        key.exponent2 = asn._Gqh(7);
        key.coefficient = asn._Gqh(8);

        // Reversal covers the seven byte-array fields, as ParseKeyBlob does when fReparseBytes is
        // true.
        if (fReparse)
        {
          Array.Reverse(key.modulus);
          Array.Reverse(key.privateExponent);
          Array.Reverse(key.prime1);
          Array.Reverse(key.prime2);
          Array.Reverse(key.exponent1);
          Array.Reverse(key.exponent2);
          Array.Reverse(key.coefficient);
        }

        return key;
      }
      catch (NativeException le)
      {
        // Only NativeException is caught, and its _UFE text is wrapped into a new code-280
        // message; other exception types pass through unchanged.
        string error = String.Format("The certificate could not be decoded: {0}.", le._UFE());
        throw new NativeException(280, error);
      }
    }

    //// <summary>
    ////   Open the specified cert store, throwing an exception
    ////   if unsuccessful.
    //// </summary>
    internal static IntPtr OpenCertStore(int dwFlags, string szSubsystem)
    {
      IntPtr hStore = WinSSL.CertOpenStore(10,
        0, IntPtr.Zero, dwFlags, szSubsystem);
      // A zero handle is the only failure checked; the message is built from the last native error
      // and thrown with code 271.
      if (hStore == IntPtr.Zero)
      {
        string err = "Cannot open certificate store: " + NSSystem.FormatLastError();
        throw new NativeException(271, err);
      }

      // The caller gets the handle, and this method keeps no reference to close it later.
      return hStore;
    }
  }

// <summary>
//   CryptoAPI compatible wrapper for the HCRYPTPROV, HCRYPTKEY, and
//   each other kind of handle defined in WinCrypt.h
// </summary>
	internal partial class CryptoKeyContainer
  {
    /// <summary>
    /// These provider type codes are what ProviderTypeFromName returns and what AcquireContextCore
    /// passes to CryptAcquireContext as dwType.
    /// </summary>
    internal const uint ProviderTypeRsaFull = 0x00000001;          // PROV_RSA_FULL
    internal const uint ProviderTypeRsaSig = 0x00000002;          // PROV_RSA_SIG
    internal const uint ProviderTypeDss = 0x00000003;      // PROV_DSS
    internal const uint ProviderTypeFortezza = 0x00000004;          // PROV_FORTEZZA
    internal const uint ProviderTypeExchange = 0x00000005;         // PROV_MS_EXCHANGE
    internal const uint ProviderTypeSsl = 0x00000006;             // PROV_SSL
    internal const uint ProviderTypeRsaSchannel = 0x0000000c;         // PROV_RSA_SCHANNEL
    internal const uint ProviderTypeDssDh = 0x0000000d;         // PROV_DSS_DH
    internal const uint ProviderTypeEcdsaSig = 0x0000000e;         // PROV_EC_ECDSA_SIG
    internal const uint ProviderTypeEcnraSig = 0x0000000f;         // PROV_EC_ECNRA_SIG
    internal const uint ProviderTypeEcdsaFull = 0x00000010;          // PROV_EC_ECDSA_FULL
    internal const uint ProviderTypeEcnraFull = 0x00000011;       // PROV_EC_ECNRA_FULL
    internal const uint ProviderTypeDhSchannel = 0x00000012;         // PROV_DH_SCHANNEL
    internal const uint ProviderTypeSpyrus = 0x00000014;              // PROV_SPYRUS_LYNKS
    internal const uint ProviderTypePro = 0x00000015;         // PROV_RNG
    internal const uint ProviderTypeProSsl = 0x00000016;         // PROV_INTEL_SEC
    internal const uint ProviderType23 = 0x00000017;          // PROV_REPLACE_OWF
    internal const uint ProviderTypeRsaAes = 0x00000018;      // PROV_RSA_AES

    // Handles
    private IntPtr providerHandle = IntPtr.Zero;
    /// <summary>
    /// TryGetUserKey, GenerateKeyWithFlags and ImportKeyWithFlags each write their result into
    /// keyHandle by ref, so only the latest key is held.
    /// </summary>
    private IntPtr keyHandle = IntPtr.Zero;

    internal CryptoKeyContainer()
    {
      providerHandle = IntPtr.Zero;
      keyHandle = IntPtr.Zero;
    }

    /// <summary>
    /// The finalizer calls ReleaseResources, so cleanup also runs when an instance is collected
    /// without an explicit call.
    /// </summary>
    ~CryptoKeyContainer()
    {
      ReleaseResources();
    }

    /// <summary>
    /// The returned IntPtr is a copy of the field, so a later AcquireContextCore that replaces the
    /// field does not change a value already handed out.
    /// </summary>
    internal IntPtr GetProviderHandle()
		{
			return providerHandle;
		}

    internal IntPtr GetKeyHandle()
    {
      return keyHandle;
    }

    //// <summary>
    ////   Release handles.
    //// </summary>
    internal void ReleaseResources()
    {
      // release handles to CSP
      _4QH();

      // release handles to CerKey
      _57D();
    }

    // Translate the provider name to its numerical type.
    // The format loosely follows the format for storing CSPs and their
    // types in the registry.  In order to provide future-proofing,
    // this function will allow the "name" of the CSP to have a type
    // inserted into it, using the format "name:type".
    // This is an undocumented feature, so it should not be used unless
    // absolutely neccessary
    public static uint ProviderTypeFromName(ref string strCsp)
    {
      // if null, return the default RSA provider
      if (StringUtil._jEb(strCsp)) return ProviderTypeRsaFull;

      // Look for a provider type in the name
      // Format is: Name:dwType
      int index = strCsp.IndexOf(':');
      // Because index must be greater than 0, a colon at position 0 is not treated as a separator.
      // Example: "My CSP:24" sets strCsp to "My CSP" and returns 24.
      if (index > 0)
      {
        try
        {
          // If the suffix is empty, not a number, negative or above 4294967295, uint.Parse throws
          // and the catch swallows it. strCsp is trimmed only after a successful parse, so after a
          // failure the full string, colon included, goes on to the name comparisons below.
          uint num = uint.Parse(strCsp.Substring(index + 1));
          strCsp = strCsp.Substring(0, index);
          return num;
        }
        catch (Exception )
        {
        }        
      }

      // And here in is the original translation
      if (String.Compare(strCsp, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeDssDh;
      // Comparisons are ordinal and ignore case; both the Base and the Enhanced DSS and
      // Diffie-Hellman names map to ProviderTypeDssDh.
      if (String.Compare(strCsp, "Microsoft Base DSS Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeDss;
      if (String.Compare(strCsp, "Microsoft DH SChannel Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeDhSchannel;
      if (String.Compare(strCsp, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeDssDh;
      if (String.Compare(strCsp, "Microsoft Enhanced RSA and AES Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeRsaAes;
      if (String.Compare(strCsp, "Microsoft RSA SChannel Cryptographic Provider", StringComparison.OrdinalIgnoreCase) == 0)
        return ProviderTypeRsaSchannel;
      // Any other name falls back to ProviderTypeRsaFull rather than failing.
      return ProviderTypeRsaFull;
    }

    //// <summary>
    ////   Acquire a CSP.
    //// </summary>
    internal void AcquireContext(String szProvider)
    {
      // Uses a null container and zero flags; AcquireContextInContainer differs only by naming the
      // container.
      AcquireContextCore(szProvider, null, 0);
    }
    internal void AcquireContextInContainer(String szProvider, String szContainer)
    {
      AcquireContextCore(szProvider, szContainer, 0);
    }
    internal void AcquireContextCore(String szProvider, String szContainer, uint dwFlags)
    {
      // Existing handles are released first, because CryptAcquireContext writes the new provider
      // handle into providerHandle by ref.
      ReleaseResources();

      // An empty provider name becomes null, so the native call gets no name instead of an empty
      // string.
      if (szProvider != null && szProvider.Length == 0)
        szProvider = null;

      // translate the CSP string to the proper value
      uint dwType = ProviderTypeFromName(ref szProvider);

			// ProviderTypeFromName runs before this call because it may strip a ":type" suffix
			// from szProvider. The error branch runs only when the call fails and dwFlags lacks
			// the 0x10 bit. With that bit set, a failure returns without an exception.
			if (!WinSSL.CryptAcquireContext(
        ref providerHandle, szContainer, szProvider, dwType, dwFlags) && (dwFlags & ProviderTypeEcdsaFull) != ProviderTypeEcdsaFull)
      {
        string strMsg;
				// For last error 0x80090016 the call is retried once with 8 OR-ed into the flags,
				// and a failed retry is reported as a failure to create a new keyset with code
				// 221. Any other error throws code 221 at once.
				if (unchecked((int)0x80090016) == NSSystem.GetLastError())
        {
					if (!WinSSL.CryptAcquireContext(ref providerHandle, szContainer, szProvider, dwType, (8 | dwFlags)))
          {
            strMsg = String.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());
            throw new NativeException(221, strMsg);
          }
        }
        else
        {
          // another error occurred
          strMsg = String.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());
          throw new NativeException(221, strMsg);
        }
      }
    }

    //// <summary>
    ////   Acquire user key.
    //// </summary>
    internal IntPtr GetUserKeyHandle(int dwType)
    {
      // Throws code 221 when the lookup fails, so callers that can handle a missing key should
      // call TryGetUserKey instead.
      if (!TryGetUserKey(dwType))
        throw new NativeException(221, "Cannot find user key.");

      return keyHandle;
    }
    internal bool TryGetUserKey(int dwType)
    {
      // _57D runs before CryptGetUserKey writes a new key handle by ref, and the native boolean is
      // returned unchanged.
      _57D();
      return WinSSL.CryptGetUserKey(providerHandle, dwType, ref keyHandle);
    }

    //// <summary>
    ////   Generate Key.
    //// </summary>
    internal void GenerateKey(int dwAlgId, uint dwKeyBits)
    {
      // Uses 1 as the low flag bits.
      GenerateKeyWithFlags(dwAlgId, dwKeyBits, 1);
    }
    internal void GenerateKeyWithFlags(int dwAlgId, uint dwKeyBits, int dwFlags)
    {
      // The key size goes into the upper 16 bits and the flags into the lower: 2048 bits with
      // flags 1 gives 0x08000000 | 1 = 0x08000001. A size of 65536 or more loses its high bits in
      // the shift, and flag bits above 0xffff would overlap the size.
      if (!WinSSL.CryptGenKey(providerHandle, dwAlgId, ((dwKeyBits << 16) | (uint)dwFlags), ref keyHandle))
        throw new NativeException(222, "Could not generate key.");
    }

    //// <summary>
    ////   Import Key.
    //// </summary>
    internal void ImportKey(byte[] rgbKeyBlob)
    {
      // Passes 1 as the import flags.
      ImportKeyWithFlags(rgbKeyBlob, 1);
    }
    internal void ImportKeyWithFlags(byte[] rgbKeyBlob, uint dwFlags)
    {
      // The full array length is passed, with IntPtr.Zero as the import key; on failure the last
      // native error goes into CryptoApiException.
      if (!WinSSL.CryptImportKey(providerHandle, rgbKeyBlob, rgbKeyBlob.Length, IntPtr.Zero, dwFlags, ref keyHandle))
        throw new CryptoApiException(NSSystem.GetLastError(), "Could not import key.");
    }

    //// <summary>
    ////   Set CNG property.
    //// </summary>
    internal void SetKeyProperty(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags)
    {
      // Any nonzero status counts as failure. cbInput is passed apart from pbInput, so it must not
      // exceed the array's length.
      if (WinSSL.NCryptSetProperty(hObject, pszProperty, pbInput, cbInput, dwFlags) != 0)
        throw new CryptoApiException(NSSystem.GetLastError(), "Failed on invoking NCryptSetProperty.");
    }

    //// <summary>
    ////   Export CNG Key.
    //// </summary>
    internal void ExportKey(IntPtr hKey, IntPtr hExportKey, String pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags)
    {
      // NCryptExportKey sets pcbResult, and a nonzero status throws CryptoApiException carrying
      // the last native error.
      if (WinSSL.NCryptExportKey(hKey, hExportKey, pszBlobType, pParameterList, pbOutput, cbOutput, out pcbResult, dwFlags) != 0)
        throw new CryptoApiException(NSSystem.GetLastError(), "Failed on invoking NCryptExportKey.");
    }
  }
}
