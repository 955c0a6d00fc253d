/*
 * Describes TLS and SSL cipher suites through a static catalogue of suite templates, lookup tables
 * by code and name, and per-connection instances that hold a cipher, an HMAC, keys and a nonce.
 * The static constructor registers every template in one fixed preference order. GetSuiteCodes
 * filters that order into a list of codes to offer. SelectSuite picks one code from a peer's list
 * using certificate and signature-algorithm data, and GetSuite returns an initialized clone of the
 * matching template. A clone is keyed through SetKeyAndIv, SetMacKey or InitializeAead before
 * Encrypt, Decrypt and ComputeMac are used, while the static helpers at the end compute HMACs and
 * an iterated HMAC expansion over label and context bytes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace FtpClient {
  /// <summary>
  /// An instance is either one of the static templates declared below or a copy made by Clone.
  /// Nothing in this class calls Initialize on a template, so members that read algorithm or mac
  /// (GetBlockSize, GetMacLength, GetEncryptor, ComputeMac, IsAead) only give meaningful results on
  /// a clone from GetSuite.
  /// </summary>
  internal sealed class CipherSuite
  {
    /// <summary>
    /// Maps each registered suite code to its template. The static constructor fills it through
    /// ThreadWaiter2.P, and GetSuite and SelectSuite read it through ThreadWaiter2.bl. Unlike
    /// cipherSuites it also holds the anonymous suites, so those can still be looked up by code.
    /// </summary>
    private static Hashtable cipherToSuite = new Hashtable();
    /// <summary>
    /// Holds the templates in preference order, leaving out anonymous suites and any code with bits
    /// under the 16711680 mask. This order is the default offer order in GetSuiteCodes and the
    /// search order of FindCodeByName and FindByName.
    /// </summary>
    private static DirEntryList2 cipherSuites = new DirEntryList2();
    /// <summary>
    /// Holds display names keyed by code and is read only by NameOf. It lists far more codes than
    /// have templates, so a name being present here does not mean the suite can be offered or
    /// selected.
    /// </summary>
    private static Hashtable strCiphers = BuildNameTable();
    /// <summary>
    /// Holds the upper-case names checked when onlyValidated is set. FindCodeByName upper-cases its
    /// argument before checking, while GetSuiteCodes checks template names exactly as stored.
    /// </summary>
    private static DirEntryList2 validateSupport = CreateAllowedNames();
    private string name;
    /// <summary>
    /// The suite code. It is the key in cipherToSuite, the value returned by GetSuiteCodes and
    /// FindCodeByName, and the value printed by ToString.
    /// </summary>
    private int cipher;
    /// <summary>
    /// The key-exchange kind, a value from 0 to 15, read by GetKeyExchangeName and the Is*
    /// predicates. The three templates built with 0 fall into none of the predicate groups.
    /// </summary>
    private int type;
    /// <summary>
    /// The hash id, 1 to 4 in the templates. GetHashName and GetHmacName map it, and the value 1
    /// alone selects InnerPad and OuterPad.
    /// </summary>
    private int macHashID;
    /// <summary>
    /// Returned by GetFlagFor only for the versions it accepts; it is 1 or 2 in every template.
    /// </summary>
    private int prfHashId;
    /// <summary>
    /// Stored and handed back by GetMinProtocol; nothing else in this class reads it. It is 0 or 12
    /// in the templates.
    /// </summary>
    private int minProtocol;
    private string cipherAlgorithm;
    /// <summary>
    /// The key length in bytes, derived as keyBits / 8; GetKeyLength returns it and GetIvSize may
    /// fall back to it.
    /// </summary>
    private int keySize;
    /// <summary>
    /// The HMAC made by Initialize from macHashID and keyed later by SetMacKey. It is null on a
    /// template.
    /// </summary>
    private KeyedHashAlgorithm mac;
    private byte[] macKey;
    /// <summary>
    /// Null until Initialize runs. IsAead tests this field's runtime type, so it answers false
    /// before initialization.
    /// </summary>
    private SymmetricAlgorithm algorithm;
    /// <summary>
    /// Created by the first GetEncryptor call and reused afterwards; decryptor works the same way
    /// through GetDecryptor.
    /// </summary>
    private ICryptoTransform encryptor;
    private ICryptoTransform decryptor;
    /// <summary>
    /// Only stored and returned, through SetNonce and GetNonce; no method here uses it.
    /// </summary>
    private byte[] nonce;
    /// <summary>
    /// The lowest version number the suite allows. It is compared numerically with maxVersion and
    /// with 772, and templates hold 768 by default, or 769, 771 or 772.
    /// </summary>
    private int minVersion;

    /// <summary>
    /// Handed out by reference through GetInnerPad, not copied. Every suite shares these public
    /// arrays, so callers must treat them as read-only.
    /// </summary>
    public static byte[] InnerPad = new byte[] { 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54 };
    /// <summary>
    /// This shorter inner table is returned by GetInnerPad for every hash id other than 1.
    /// </summary>
    public static byte[] SslInnerPad = new byte[] { 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54 };
    public static byte[] OuterPad = new byte[] { 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92 };
    /// <summary>
    /// This shorter outer table is returned by GetOuterPad for every hash id other than 1.
    /// </summary>
    public static byte[] SslOuterPad = new byte[] { 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92 };

    /// <summary>
    /// Looks up the display name for a code. The Hashtable indexer yields null for a missing key,
    /// and when ByteArrayHelper.cP accepts the result, the text "Unknown (n)" with the code in
    /// decimal is returned instead.
    /// </summary>
    internal static string NameOf(int type) {
      string name = (string)strCiphers[type];
      if (ByteArrayHelper.cP(name)) 
        name = "Unknown (" + type.ToString() + ")";

      return name;
    }

    /// <summary>
    /// Builds the list behind validateSupport. A name must match one of these upper-case entries to
    /// pass the onlyValidated filters. Names such as TLS_CHACHA20_POLY1305_SHA256 and every
    /// anonymous, CAMELLIA or CCM suite are absent, so onlyValidated always drops them.
    /// </summary>
    internal static DirEntryList2 CreateAllowedNames() {
      DirEntryList2 ciphersToValidate = new DirEntryList2();
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384");
      ciphersToValidate.Add("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384");
      ciphersToValidate.Add("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA");
      ciphersToValidate.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA");
      ciphersToValidate.Add("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256");
      ciphersToValidate.Add("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256");
      ciphersToValidate.Add("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA");
      ciphersToValidate.Add("TLS_RSA_WITH_3DES_EDE_CBC_SHA");
      ciphersToValidate.Add("TLS_RSA_WITH_AES_128_CBC_SHA256");
      ciphersToValidate.Add("TLS_RSA_WITH_AES_128_GCM_SHA256");
      ciphersToValidate.Add("TLS_RSA_WITH_AES_256_CBC_SHA");
      ciphersToValidate.Add("TLS_RSA_WITH_AES_256_CBC_SHA256");
      ciphersToValidate.Add("TLS_RSA_WITH_AES_256_GCM_SHA384");
      ciphersToValidate.Add("TLS_AES_128_GCM_SHA256");
      ciphersToValidate.Add("TLS_AES_256_GCM_SHA384");
      return ciphersToValidate;
    }

    /// <summary>
    /// Each key is a suite code in decimal and each text ends with the same code in hex; for
    /// example, 49199 is 0xc02f. Hashtable.Add throws on a repeated key, and this runs from a
    /// static field initializer, so a duplicate key added here would make the whole type fail to
    /// initialize.
    /// </summary>
    internal static Hashtable BuildNameTable() {
      Hashtable SSL_ciphers = new Hashtable();
      SSL_ciphers.Add(1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
      SSL_ciphers.Add(2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
      SSL_ciphers.Add(3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
      SSL_ciphers.Add(4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
      SSL_ciphers.Add(5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
      SSL_ciphers.Add(6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
      SSL_ciphers.Add(7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
      SSL_ciphers.Add(8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
      SSL_ciphers.Add(9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
      SSL_ciphers.Add(10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
      SSL_ciphers.Add(11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
      SSL_ciphers.Add(12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
      SSL_ciphers.Add(13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
      SSL_ciphers.Add(14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
      SSL_ciphers.Add(15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
      SSL_ciphers.Add(16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
      SSL_ciphers.Add(17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
      SSL_ciphers.Add(18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
      SSL_ciphers.Add(19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
      SSL_ciphers.Add(20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
      SSL_ciphers.Add(21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
      SSL_ciphers.Add(22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
      SSL_ciphers.Add(23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
      SSL_ciphers.Add(24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
      SSL_ciphers.Add(25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
      SSL_ciphers.Add(26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
      SSL_ciphers.Add(27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
      SSL_ciphers.Add(28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
      SSL_ciphers.Add(29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
      SSL_ciphers.Add(30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
      SSL_ciphers.Add(31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
      SSL_ciphers.Add(32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
      SSL_ciphers.Add(33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
      SSL_ciphers.Add(34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
      SSL_ciphers.Add(35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
      SSL_ciphers.Add(36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
      SSL_ciphers.Add(37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
      SSL_ciphers.Add(38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
      SSL_ciphers.Add(39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
      SSL_ciphers.Add(40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
      SSL_ciphers.Add(41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
      SSL_ciphers.Add(42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
      SSL_ciphers.Add(43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
      SSL_ciphers.Add(44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
      SSL_ciphers.Add(45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
      SSL_ciphers.Add(46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
      SSL_ciphers.Add(47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
      SSL_ciphers.Add(48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
      SSL_ciphers.Add(49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
      SSL_ciphers.Add(50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
      SSL_ciphers.Add(51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
      SSL_ciphers.Add(52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
      SSL_ciphers.Add(53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
      SSL_ciphers.Add(54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
      SSL_ciphers.Add(55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
      SSL_ciphers.Add(56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
      SSL_ciphers.Add(57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
      SSL_ciphers.Add(58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
      SSL_ciphers.Add(59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
      SSL_ciphers.Add(60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
      SSL_ciphers.Add(61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
      SSL_ciphers.Add(62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
      SSL_ciphers.Add(63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
      SSL_ciphers.Add(64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
      SSL_ciphers.Add(65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
      SSL_ciphers.Add(66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
      SSL_ciphers.Add(67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
      SSL_ciphers.Add(68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
      SSL_ciphers.Add(69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
      SSL_ciphers.Add(70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
      SSL_ciphers.Add(96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
      SSL_ciphers.Add(97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
      SSL_ciphers.Add(98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
      SSL_ciphers.Add(99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
      SSL_ciphers.Add(100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
      SSL_ciphers.Add(101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
      SSL_ciphers.Add(102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
      SSL_ciphers.Add(103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
      SSL_ciphers.Add(104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
      SSL_ciphers.Add(105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
      SSL_ciphers.Add(106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
      SSL_ciphers.Add(107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
      SSL_ciphers.Add(108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
      SSL_ciphers.Add(109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
      SSL_ciphers.Add(128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
      SSL_ciphers.Add(129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
      SSL_ciphers.Add(130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
      SSL_ciphers.Add(131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
      SSL_ciphers.Add(132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
      SSL_ciphers.Add(133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
      SSL_ciphers.Add(134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
      SSL_ciphers.Add(135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
      SSL_ciphers.Add(136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
      SSL_ciphers.Add(137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
      SSL_ciphers.Add(138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
      SSL_ciphers.Add(139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
      SSL_ciphers.Add(140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
      SSL_ciphers.Add(141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
      SSL_ciphers.Add(142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
      SSL_ciphers.Add(143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
      SSL_ciphers.Add(144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
      SSL_ciphers.Add(145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
      SSL_ciphers.Add(146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
      SSL_ciphers.Add(147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
      SSL_ciphers.Add(148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
      SSL_ciphers.Add(149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
      SSL_ciphers.Add(150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
      SSL_ciphers.Add(151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
      SSL_ciphers.Add(152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
      SSL_ciphers.Add(153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
      SSL_ciphers.Add(154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
      SSL_ciphers.Add(155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
      SSL_ciphers.Add(156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
      SSL_ciphers.Add(157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
      SSL_ciphers.Add(158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
      SSL_ciphers.Add(159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
      SSL_ciphers.Add(160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
      SSL_ciphers.Add(161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
      SSL_ciphers.Add(162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
      SSL_ciphers.Add(163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
      SSL_ciphers.Add(164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
      SSL_ciphers.Add(165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
      SSL_ciphers.Add(166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
      SSL_ciphers.Add(167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
      SSL_ciphers.Add(168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
      SSL_ciphers.Add(169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
      SSL_ciphers.Add(170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
      SSL_ciphers.Add(171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
      SSL_ciphers.Add(172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
      SSL_ciphers.Add(173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
      SSL_ciphers.Add(174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
      SSL_ciphers.Add(175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
      SSL_ciphers.Add(176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
      SSL_ciphers.Add(177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
      SSL_ciphers.Add(178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
      SSL_ciphers.Add(179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
      SSL_ciphers.Add(180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
      SSL_ciphers.Add(181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
      SSL_ciphers.Add(182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
      SSL_ciphers.Add(183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
      SSL_ciphers.Add(184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
      SSL_ciphers.Add(185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
      SSL_ciphers.Add(186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
      SSL_ciphers.Add(187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
      SSL_ciphers.Add(188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
      SSL_ciphers.Add(189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
      SSL_ciphers.Add(190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
      SSL_ciphers.Add(191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
      SSL_ciphers.Add(192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
      SSL_ciphers.Add(193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
      SSL_ciphers.Add(194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
      SSL_ciphers.Add(195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
      SSL_ciphers.Add(196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
      SSL_ciphers.Add(197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
      // The 0xc0xx block starts here. IsEccSuite treats 49153 to 49177 and 49187 to 49202 as ECC
      // codes, and the SRP entries 49178 to 49186 fall in the gap between those ranges.
      SSL_ciphers.Add(49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
      SSL_ciphers.Add(49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
      SSL_ciphers.Add(49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
      SSL_ciphers.Add(49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
      SSL_ciphers.Add(49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
      SSL_ciphers.Add(49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
      SSL_ciphers.Add(49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
      SSL_ciphers.Add(49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
      SSL_ciphers.Add(49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
      SSL_ciphers.Add(49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
      SSL_ciphers.Add(49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
      SSL_ciphers.Add(49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
      SSL_ciphers.Add(49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
      SSL_ciphers.Add(49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
      SSL_ciphers.Add(49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
      SSL_ciphers.Add(49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
      SSL_ciphers.Add(49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
      SSL_ciphers.Add(49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
      SSL_ciphers.Add(49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
      SSL_ciphers.Add(49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
      SSL_ciphers.Add(49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
      SSL_ciphers.Add(49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
      SSL_ciphers.Add(49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
      SSL_ciphers.Add(49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
      SSL_ciphers.Add(49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
      SSL_ciphers.Add(49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
      SSL_ciphers.Add(49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
      SSL_ciphers.Add(49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
      SSL_ciphers.Add(49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
      SSL_ciphers.Add(49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
      SSL_ciphers.Add(49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
      SSL_ciphers.Add(49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
      SSL_ciphers.Add(49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
      SSL_ciphers.Add(49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
      SSL_ciphers.Add(49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
      SSL_ciphers.Add(49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
      SSL_ciphers.Add(49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
      SSL_ciphers.Add(49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
      SSL_ciphers.Add(49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
      SSL_ciphers.Add(49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
      SSL_ciphers.Add(49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
      SSL_ciphers.Add(49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
      SSL_ciphers.Add(49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
      SSL_ciphers.Add(49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
      SSL_ciphers.Add(49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
      SSL_ciphers.Add(49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
      SSL_ciphers.Add(49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
      SSL_ciphers.Add(49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
      SSL_ciphers.Add(49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
      SSL_ciphers.Add(49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
      SSL_ciphers.Add(49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
      SSL_ciphers.Add(49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
      SSL_ciphers.Add(49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
      SSL_ciphers.Add(49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
      SSL_ciphers.Add(49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
      SSL_ciphers.Add(49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
      SSL_ciphers.Add(49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
      SSL_ciphers.Add(49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
      SSL_ciphers.Add(49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
      SSL_ciphers.Add(49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
      SSL_ciphers.Add(49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
      SSL_ciphers.Add(49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
      SSL_ciphers.Add(49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
      SSL_ciphers.Add(49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
      SSL_ciphers.Add(49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
      SSL_ciphers.Add(49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
      SSL_ciphers.Add(49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
      SSL_ciphers.Add(49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
      SSL_ciphers.Add(49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
      SSL_ciphers.Add(49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
      SSL_ciphers.Add(49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
      SSL_ciphers.Add(49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
      SSL_ciphers.Add(49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
      SSL_ciphers.Add(49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
      SSL_ciphers.Add(49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
      SSL_ciphers.Add(49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
      SSL_ciphers.Add(49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
      SSL_ciphers.Add(49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
      SSL_ciphers.Add(49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
      SSL_ciphers.Add(49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
      SSL_ciphers.Add(49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
      SSL_ciphers.Add(49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
      SSL_ciphers.Add(49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
      SSL_ciphers.Add(49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
      SSL_ciphers.Add(49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
      SSL_ciphers.Add(49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
      SSL_ciphers.Add(49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
      SSL_ciphers.Add(49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
      SSL_ciphers.Add(49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
      SSL_ciphers.Add(49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
      SSL_ciphers.Add(49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
      SSL_ciphers.Add(49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
      SSL_ciphers.Add(49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
      SSL_ciphers.Add(49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
      SSL_ciphers.Add(49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
      SSL_ciphers.Add(49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
      SSL_ciphers.Add(49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
      SSL_ciphers.Add(49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
      SSL_ciphers.Add(49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
      SSL_ciphers.Add(49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
      SSL_ciphers.Add(49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
      SSL_ciphers.Add(49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
      SSL_ciphers.Add(49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
      SSL_ciphers.Add(49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
      SSL_ciphers.Add(49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
      SSL_ciphers.Add(49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
      SSL_ciphers.Add(49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
      SSL_ciphers.Add(49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
      SSL_ciphers.Add(49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
      SSL_ciphers.Add(49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
      SSL_ciphers.Add(49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
      SSL_ciphers.Add(49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
      SSL_ciphers.Add(49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
      SSL_ciphers.Add(49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
      SSL_ciphers.Add(49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
      SSL_ciphers.Add(49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
      SSL_ciphers.Add(49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
      SSL_ciphers.Add(49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
      SSL_ciphers.Add(49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
      SSL_ciphers.Add(49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
      SSL_ciphers.Add(49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
      SSL_ciphers.Add(49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
      SSL_ciphers.Add(49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
      SSL_ciphers.Add(49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
      SSL_ciphers.Add(49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
      SSL_ciphers.Add(49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
      SSL_ciphers.Add(49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
      SSL_ciphers.Add(49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
      SSL_ciphers.Add(49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
      SSL_ciphers.Add(49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
      SSL_ciphers.Add(49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
      SSL_ciphers.Add(49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
      SSL_ciphers.Add(49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
      SSL_ciphers.Add(49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
      SSL_ciphers.Add(49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
      SSL_ciphers.Add(49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
      SSL_ciphers.Add(49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
      SSL_ciphers.Add(49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
      SSL_ciphers.Add(49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
      SSL_ciphers.Add(49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
      SSL_ciphers.Add(49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
      SSL_ciphers.Add(49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
      SSL_ciphers.Add(49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
      SSL_ciphers.Add(49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
      SSL_ciphers.Add(49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
      SSL_ciphers.Add(49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
      SSL_ciphers.Add(49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
      SSL_ciphers.Add(49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
      SSL_ciphers.Add(49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
      SSL_ciphers.Add(49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
      SSL_ciphers.Add(49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
      SSL_ciphers.Add(49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
      SSL_ciphers.Add(49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
      SSL_ciphers.Add(49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
      SSL_ciphers.Add(49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
      SSL_ciphers.Add(49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
      SSL_ciphers.Add(49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
      SSL_ciphers.Add(49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
      SSL_ciphers.Add(49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
      SSL_ciphers.Add(49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
      SSL_ciphers.Add(49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
      SSL_ciphers.Add(49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
      SSL_ciphers.Add(49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
      SSL_ciphers.Add(49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
      SSL_ciphers.Add(49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
      SSL_ciphers.Add(49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
      SSL_ciphers.Add(49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
      SSL_ciphers.Add(49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
      SSL_ciphers.Add(49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
      SSL_ciphers.Add(49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
      SSL_ciphers.Add(49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
      SSL_ciphers.Add(49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
      SSL_ciphers.Add(49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
      SSL_ciphers.Add(49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
      SSL_ciphers.Add(49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
      SSL_ciphers.Add(52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
      SSL_ciphers.Add(52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
      SSL_ciphers.Add(52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
      SSL_ciphers.Add(65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
      SSL_ciphers.Add(65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
      SSL_ciphers.Add(65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
      SSL_ciphers.Add(65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
      // The three-byte codes start here. For example, 65664 AND 16711680 is 65536, not 0, so the
      // static constructor's mask would keep a code like this out of cipherSuites.
      SSL_ciphers.Add(65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
      SSL_ciphers.Add(131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
      SSL_ciphers.Add(196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
      SSL_ciphers.Add(262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
      SSL_ciphers.Add(327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
      SSL_ciphers.Add(393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
      SSL_ciphers.Add(458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
      // Only 4865, 4866 and 4867 have templates, and GetExplicitNonceSize special-cases exactly
      // those three.
      SSL_ciphers.Add(4865, "TLS_AES_128_GCM_SHA256 (0x1301)");
      SSL_ciphers.Add(4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
      SSL_ciphers.Add(4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
      SSL_ciphers.Add(4868, "TLS_AES_256_GCM_SHA384 (0x1304)");
      SSL_ciphers.Add(4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
      return SSL_ciphers;
    }

    /// <summary>
    /// The arguments are, in order: name, code, type, macHashID, cipherAlgorithm, keyBits,
    /// prfHashId, minProtocol and, optionally, minVersion. Here type is 0, hash id 3 maps to SHA256
    /// and HMACSHA256, 128 bits gives keySize 16, and minVersion is 772. A new template must also
    /// be added to the preferred array in the static constructor, or no lookup will ever see it.
    /// </summary>
    internal static CipherSuite TlsAes128GcmSha256 = new CipherSuite("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
    /// <summary>
    /// Hash id 4 gives SHA384 and HMACSHA384, and prfHashId is 2. The three templates with
    /// minVersion 772 are the only ones left after GetSuiteCodes applies protocolFlags 12288.
    /// </summary>
    internal static CipherSuite TlsAes256GcmSha384 = new CipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772);
    internal static CipherSuite TlsChacha20Poly1305Sha256 = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
    /// <summary>
    /// The CBC templates with SHA256 pass minVersion 771. The SHA-only ones below leave it out and
    /// so get 768 from the shorter constructor.
    /// </summary>
    internal static CipherSuite TlsDheRsaWithAes256CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771);
    internal static CipherSuite TlsDheDssWithAes256CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771);
    internal static CipherSuite TlsDheRsaWithAes256CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
    internal static CipherSuite TlsDheDssWithAes256CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);
    internal static CipherSuite TlsDheRsaWithAes128CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsDheDssWithAes128CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsDheRsaWithAes128CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
    internal static CipherSuite TlsDheDssWithAes128CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);
    /// <summary>
    /// 3DES uses 192 key bits, which gives 24 bytes, and single DES uses 64, which gives 8. The
    /// 40-bit export DES templates get keySize 5, yet GetIvSize still reports 8 for them.
    /// </summary>
    internal static CipherSuite TlsDheRsaWith3desEdeCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
    internal static CipherSuite TlsDheDssWith3desEdeCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);
    internal static CipherSuite TlsDheRsaWithDesCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
    internal static CipherSuite TlsDheDssWithDesCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
    internal static CipherSuite TlsDheDssExportWithDes40CbcSha = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
    internal static CipherSuite TlsDheRsaExportWithDes40CbcSha = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);
    internal static CipherSuite TlsRsaWithAes256CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12, 771);
    internal static CipherSuite TlsDhAnonWithAes256CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12, 771);
    internal static CipherSuite TlsRsaWithAes256CbcSha = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
    internal static CipherSuite TlsDhAnonWithAes256CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);
    internal static CipherSuite TlsRsaWithAes128CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsDhAnonWithAes128CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsRsaWithAes128CbcSha = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
    internal static CipherSuite TlsDhAnonWithAes128CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);
    internal static CipherSuite TlsRsaWith3desEdeCbcSha = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
    internal static CipherSuite TlsDhAnonWith3desEdeCbcSha = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);
    internal static CipherSuite TlsRsaWithDesCbcSha = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
    internal static CipherSuite TlsDhAnonWithDesCbcSha = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
    internal static CipherSuite TlsRsaExportWithDes40CbcSha = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
    internal static CipherSuite TlsDhAnonExportWithDes40CbcSha = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);
    /// <summary>
    /// Hash id 1 maps to MD5 and HMACMD5 and is the only id that picks InnerPad and OuterPad. RC4
    /// is not AES, DES or 3DES, so GetIvSize falls through to the key length, 16.
    /// </summary>
    internal static CipherSuite TlsRsaWithRc4128Md5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
    internal static CipherSuite TlsRsaWithRc4128Sha = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
    internal static CipherSuite TlsDhAnonWithRc4128Md5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);
    /// <summary>
    /// The GCM templates use "AES-GCM", which is not equal to "AES", so GetIvSize returns the key
    /// length: 16 for 128-bit keys and 32 for 256-bit keys.
    /// </summary>
    internal static CipherSuite TlsRsaWithAes128GcmSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsRsaWithAes256GcmSha384 = new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsDheRsaWithAes128GcmSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsDheRsaWithAes256GcmSha384 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsDhRsaWithAes128GcmSha256 = new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsDhRsaWithAes256GcmSha384 = new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsDheDssWithAes128GcmSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsDheDssWithAes256GcmSha384 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsDhDssWithAes128GcmSha256 = new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsDhDssWithAes256GcmSha384 = new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsDhAnonWithAes128GcmSha256 = new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsDhAnonWithAes256GcmSha384 = new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771);
    /// <summary>
    /// The ECDH and ECDHE CBC-SHA templates pass minVersion 769, while their SHA256 and SHA384
    /// siblings further down pass 771.
    /// </summary>
    internal static CipherSuite TlsEcdhEcdsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 49155, 13, 2, "3DES", 192, 1, 12, 769);
    internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 49156, 13, 2, "AES", 128, 1, 12, 769);
    internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 49157, 13, 2, "AES", 256, 1, 12, 769);
    internal static CipherSuite TlsEcdheEcdsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 49160, 11, 2, "3DES", 192, 1, 12, 769);
    internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 49161, 11, 2, "AES", 128, 1, 12, 769);
    internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 49162, 11, 2, "AES", 256, 1, 12, 769);
    internal static CipherSuite TlsEcdhRsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 49165, 14, 2, "3DES", 192, 1, 12, 769);
    internal static CipherSuite TlsEcdhRsaWithAes128CbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 49166, 14, 2, "AES", 128, 1, 12, 769);
    internal static CipherSuite TlsEcdhRsaWithAes256CbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 49167, 14, 2, "AES", 256, 1, 12, 769);
    internal static CipherSuite TlsEcdheRsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 49170, 12, 2, "3DES", 192, 1, 12, 769);
    internal static CipherSuite TlsEcdheRsaWithAes128CbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 49171, 12, 2, "AES", 128, 1, 12, 769);
    internal static CipherSuite TlsEcdheRsaWithAes256CbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 49172, 12, 2, "AES", 256, 1, 12, 769);
    /// <summary>
    /// Type 15 makes IsAnonymous and IsEcdhStatic both true, so the static constructor keeps these
    /// templates out of cipherSuites while still registering them by code.
    /// </summary>
    internal static CipherSuite TlsEcdhAnonWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 49175, 15, 2, "3DES", 192, 1, 12, 769);
    internal static CipherSuite TlsEcdhAnonWithAes128CbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 49176, 15, 2, "AES", 128, 1, 12, 769);
    internal static CipherSuite TlsEcdhAnonWithAes256CbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 49177, 15, 2, "AES", 256, 1, 12, 769);
    internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 49187, 11, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 49188, 11, 4, "AES", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 49189, 13, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 49190, 13, 4, "AES", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdheRsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 49191, 12, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdheRsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 49192, 12, 4, "AES", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdhRsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 49193, 14, 3, "AES", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdhRsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 49194, 14, 4, "AES", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdheEcdsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 49195, 11, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdheEcdsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 49196, 11, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdhEcdsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 49197, 13, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdhEcdsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 49198, 13, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdheRsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 49199, 12, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdheRsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 49200, 12, 4, "AES-GCM", 256, 2, 12, 771);
    internal static CipherSuite TlsEcdhRsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 49201, 14, 3, "AES-GCM", 128, 1, 12, 771);
    internal static CipherSuite TlsEcdhRsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384", 49202, 14, 4, "AES-GCM", 256, 2, 12, 771);

    /// <summary>
    /// C# runs every static field initializer before this body, so all the templates exist by now.
    /// The array order is the preference order that cipherSuites keeps. For example,
    /// TlsDhAnonWithRc4128Md5 is registered under code 24, so GetSuite(24, ...) finds it, but it is
    /// anonymous, so GetSuiteCodes and FindCodeByName never return 24.
    /// </summary>
    static CipherSuite() {
      CipherSuite[] preferred = new CipherSuite[] {
        TlsAes256GcmSha384, TlsChacha20Poly1305Sha256, TlsAes128GcmSha256,
        TlsEcdheEcdsaWithAes256GcmSha384, TlsEcdheEcdsaWithAes128GcmSha256, TlsEcdheRsaWithAes128GcmSha256,
        TlsEcdheRsaWithAes256GcmSha384, TlsEcdhEcdsaWithAes256GcmSha384, TlsRsaWithAes256GcmSha384,
        TlsRsaWithAes128GcmSha256, TlsEcdhEcdsaWithAes128GcmSha256, TlsDheDssWithAes256GcmSha384,
        TlsDheRsaWithAes256GcmSha384, TlsEcdhRsaWithAes256GcmSha384, TlsEcdhRsaWithAes128GcmSha256,
        TlsDheRsaWithAes128GcmSha256, TlsDheDssWithAes128GcmSha256, TlsDhRsaWithAes128GcmSha256,
        TlsDhRsaWithAes256GcmSha384, TlsDhDssWithAes128GcmSha256, TlsDhDssWithAes256GcmSha384,
        TlsEcdheEcdsaWithAes256CbcSha384, TlsEcdheEcdsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes256CbcSha384,
        TlsDheDssWithAes256CbcSha256, TlsRsaWithAes256CbcSha256, TlsEcdheRsaWithAes256CbcSha384,
        TlsEcdhRsaWithAes256CbcSha384, TlsDheRsaWithAes256CbcSha256, TlsDheRsaWithAes128CbcSha256,
        TlsEcdheRsaWithAes128CbcSha256, TlsRsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes128CbcSha256,
        TlsEcdhRsaWithAes128CbcSha256, TlsDheDssWithAes128CbcSha256, TlsRsaWithAes256CbcSha,
        TlsEcdheEcdsaWithAes256CbcSha, TlsEcdheRsaWithAes256CbcSha, TlsEcdhEcdsaWithAes256CbcSha,
        TlsDheRsaWithAes256CbcSha, TlsEcdhRsaWithAes256CbcSha, TlsDheDssWithAes256CbcSha,
        TlsRsaWithAes128CbcSha, TlsEcdheRsaWithAes128CbcSha, TlsEcdheEcdsaWithAes128CbcSha,
        TlsEcdhEcdsaWithAes128CbcSha, TlsEcdhRsaWithAes128CbcSha, TlsDheRsaWithAes128CbcSha,
        TlsDheDssWithAes128CbcSha, TlsEcdheEcdsaWith3desEdeCbcSha, TlsEcdheRsaWith3desEdeCbcSha,
        TlsEcdhEcdsaWith3desEdeCbcSha, TlsEcdhRsaWith3desEdeCbcSha, TlsDheRsaWith3desEdeCbcSha,
        TlsDheDssWith3desEdeCbcSha, TlsRsaWith3desEdeCbcSha, TlsRsaWithDesCbcSha,
        TlsDheRsaWithDesCbcSha, TlsDheDssWithDesCbcSha, TlsRsaWithRc4128Md5,
        TlsRsaWithRc4128Sha, TlsDheDssExportWithDes40CbcSha, TlsDheRsaExportWithDes40CbcSha,
        TlsRsaExportWithDes40CbcSha, TlsDhAnonWithAes256GcmSha384, TlsDhAnonWithAes128GcmSha256,
        TlsDhAnonWithAes256CbcSha256, TlsEcdhAnonWithAes256CbcSha, TlsDhAnonWithAes256CbcSha,
        TlsDhAnonWithAes128CbcSha256, TlsEcdhAnonWithAes128CbcSha, TlsDhAnonWithAes128CbcSha,
        TlsEcdhAnonWith3desEdeCbcSha, TlsDhAnonWith3desEdeCbcSha, TlsDhAnonWithDesCbcSha,
        TlsDhAnonExportWithDes40CbcSha, TlsDhAnonWithRc4128Md5
      };
      // Both collections start empty here, so their contents are exactly what the loop below adds.
      cipherSuites.Clear();
      cipherToSuite.Clear();
      for (int i = 0; i < preferred.Length; i++) {
        ThreadWaiter2.P(cipherToSuite, preferred[i].GetCode(), preferred[i]);
        // Every template code is at most 49202, and 49202 AND 16711680 is 0, so with the current
        // array only the anonymous check removes entries.
        if ((preferred[i].GetCode() & 16711680) == 0 && !preferred[i].IsAnonymous())
          cipherSuites.Add(preferred[i]);
      }
    }

    /// <summary>
    /// Fills in minVersion as 768 for suites that don't specify one.
    /// </summary>
    public CipherSuite(string name, int cipher, int type, int macHashID, string cipherAlgorithm, int keyBits, int prfHashId, int minProtocol)
      : this(name, cipher, type, macHashID, cipherAlgorithm, keyBits, prfHashId, minProtocol, 768) {
    }

    /// <summary>
    /// Only stores values, so no cipher or MAC exists until Initialize runs. keyBits / 8 is integer
    /// division, and all template sizes are multiples of 8, so Clone's keySize * 8 restores the
    /// original exactly: 40 becomes 5 and then 40 again.
    /// </summary>
    public CipherSuite(string name, int cipher, int type, int macHashID, string cipherAlgorithm, int keyBits, int prfHashId, int minProtocol, int minVersion) {
      this.name = name;
      this.cipher = cipher;
      this.type = type;
      this.macHashID = macHashID;
      this.prfHashId = prfHashId;
      this.minProtocol = minProtocol;
      this.cipherAlgorithm = cipherAlgorithm;
      keySize = keyBits / 8;
      this.minVersion = minVersion;
    }

    /// <summary>
    /// Builds the cipher through CreateAlgorithm and throws a CryptographicException naming
    /// cipherAlgorithm when none can be made. A second call replaces algorithm and mac but keeps
    /// any cached encryptor or decryptor, which still belong to the earlier algorithm.
    /// </summary>
    public void Initialize(bool preferAlternate) {
      algorithm = CreateAlgorithm(cipherAlgorithm, preferAlternate);
      if (algorithm == null)
        throw new CryptographicException("Cipher Algorithm '" + cipherAlgorithm + "' not supported");

      // This test must follow the assignment above because IsAead inspects algorithm's type. RC4
      // is not AEAD either, so it also takes this branch and is passed CipherMode.CBC and
      // PaddingMode.None through RandomBytes.V and RandomBytes.T.
      if (!IsAead()) {
        RandomBytes.V(algorithm, CipherMode.CBC);
        RandomBytes.T(algorithm, PaddingMode.None);
      } else if (algorithm is AeadCipher) {
        ((AeadCipher)algorithm).F(true);
      }
      // Built last, from macHashID through CreateMac; SetMacKey keys it afterwards.
      mac = CreateMac();
    }

    public string GetCipherName() {
      return cipherAlgorithm;
    }

    public SymmetricAlgorithm GetCipher() {
      return algorithm;
    }

    /// <summary>
    /// Divides the value RandomBytes.N gives for mac by 8. mac is null until Initialize, so a
    /// template cannot answer this.
    /// </summary>
    public int GetMacLength() {
      return RandomBytes.N((HashAlgorithm)mac) / 8;
    }

    /// <summary>
    /// Returns the cipher's BlockSize in bits, as SymmetricAlgorithm reports it;
    /// GetExplicitNonceSize divides it by 8.
    /// </summary>
    public int GetBlockSize() {
      return algorithm.BlockSize;
    }

    public int GetKeyLength() {
      return keySize;
    }

    /// <summary>
    /// Export suites get 8 for DES and 16 otherwise. Plain "AES" gives 16, "DES" and "3DES" give 8,
    /// and everything else falls back to the key length. For example, AES-GCM with 256 bits gives
    /// 32, and CHACHA20-POLY1305 also gives 32.
    /// </summary>
    public int GetIvSize() {
      if (IsExport())
        return cipherAlgorithm.Equals("DES") ? 8 : 16;
      if (cipherAlgorithm.Equals("AES"))
        return 16;
      if (cipherAlgorithm.Equals("DES") || cipherAlgorithm.Equals("3DES"))
        return 8;
      return GetKeyLength();
    }

    /// <summary>
    /// Codes 4865 to 4867 give 12. Every other suite uses BlockSize / 8, so a BlockSize of 128
    /// gives 16. This reads algorithm, so it needs an initialized instance.
    /// </summary>
    public int GetExplicitNonceSize() {
      if (cipher == 4865 || cipher == 4866 || cipher == 4867)
        return 12;
      return GetBlockSize() / 8;
    }

    public int GetKeyExchange() {
      return type;
    }

    /// <summary>
    /// The type groups match the predicates below: 1 and 2 are RSA, 5 to 8 are ephemeral DH, and 9,
    /// 10 and 15 are anonymous. Type 0, used by the three 772 templates, hits the default and
    /// returns null.
    /// </summary>
    public string GetKeyExchangeName() {
      switch (GetKeyExchange()) {
        case 1:
        case 2:
          return "RSA";
        case 3:
        case 4:
          return "DH";
        case 13:
        case 14:
          return "ECDH";
        case 5:
        case 6:
        case 7:
        case 8:
          return "DH Ephemeral";
        case 11:
          return "ECDH Ephemeral ECDSA";
        case 12:
          return "ECDH Ephemeral RSA";
        case 9:
        case 10:
          return "DH Anonymous";
        case 15:
          return "ECDH Anonymous";
        default:
          return null;
      }
    }

    /// <summary>
    /// The IV is set only when one with content is given, so RC4 and AEAD callers can pass null and
    /// leave the cipher's IV as it was. The key is always passed on.
    /// </summary>
    public void SetKeyAndIv(byte[] key, byte[] iv) {
      if (iv != null && iv.Length != 0)
        RandomBytes.P(algorithm, iv);
      RandomBytes.K(algorithm, key);
    }

    /// <summary>
    /// Reads the IV back from the cipher through RandomBytes.q, so the instance must be initialized
    /// first.
    /// </summary>
    public byte[] GetIv() {
      return RandomBytes.q(algorithm);
    }

    /// <summary>
    /// Keys the HMAC and keeps the same array reference, not a copy, so GetMacKey returns the
    /// caller's array and changes to that array show through.
    /// </summary>
    public void SetMacKey(byte[] key) {
      RandomBytes.j(mac, key);
      macKey = key;
    }

    public void SetNonce(byte[] value) {
      nonce = value;
    }

    public byte[] GetNonce() {
      return nonce;
    }

    /// <summary>
    /// Returns 16 for AEAD ciphers and 0 otherwise. Before Initialize, IsAead is false, so this
    /// returns 0.
    /// </summary>
    public int GetTagSize() {
      return IsAead() ? 16 : 0;
    }

    public byte[] GetMacKey() {
      return macKey;
    }

    /// <summary>
    /// Uses an exact, case-sensitive comparison of cipherAlgorithm with "RC4".
    /// </summary>
    public bool IsRc4() {
      return GetCipherName().Equals("RC4");
    }

    /// <summary>
    /// Tests the runtime type of algorithm; a null algorithm makes the is-test false.
    /// </summary>
    public bool IsAead() {
      return algorithm is AeadAlgorithm;
    }

    /// <summary>
    /// Created once from algorithm's state at the first call and never rebuilt, so keys and IVs
    /// must be set before the first call if the transform takes them from the algorithm then.
    /// </summary>
    public ICryptoTransform GetEncryptor() {
      if (encryptor == null)
        encryptor = algorithm.CreateEncryptor();
      return encryptor;
    }

    /// <summary>
    /// Mirrors GetEncryptor: one cached decryptor per instance, created lazily on the first call.
    /// </summary>
    public ICryptoTransform GetDecryptor() {
      if (decryptor == null)
        decryptor = algorithm.CreateDecryptor();
      return decryptor;
    }

    /// <summary>
    /// Hash id 1 returns InnerPad; every other id, including SHA256 and SHA384 suites, returns
    /// SslInnerPad.
    /// </summary>
    public byte[] GetInnerPad() {
      return macHashID == 1 ? InnerPad : SslInnerPad;
    }

    public byte[] GetOuterPad() {
      return macHashID == 1 ? OuterPad : SslOuterPad;
    }

    /// <summary>
    /// Id 5 maps to "SHA512" here although GetHmacName has no case for it, and no template uses 5.
    /// Unknown ids return null.
    /// </summary>
    public string GetHashName() {
      switch (macHashID) {
        case 1:
          return "MD5";
        case 2:
          return "SHA1";
        case 3:
          return "SHA256";
        case 4:
          return "SHA384";
        case 5:
          return "SHA512";
        default:
          return null;
      }
    }

    /// <summary>
    /// Returns the suite's minimum version, not the version actually negotiated.
    /// </summary>
    public int GetProtocolVersion() {
      return minVersion;
    }

    public int GetHashId() {
      return macHashID;
    }

    /// <summary>
    /// Covers ids 1 to 4 only; every other id, including 5, gets the default branch. CreateMacFor
    /// hands the result to ByteArrayHelper.cP to decide whether to return null.
    /// </summary>
    public static string GetHmacName(int hashId) {
      switch (hashId) {
        case 1:
          return "HMACMD5";
        case 2:
          return "HMACSHA1";
        case 3:
          return "HMACSHA256";
        case 4:
          return "HMACSHA384";
        default:
          return "";
      }
    }

    /// <summary>
    /// Hashes the whole array with the HMAC keyed by SetMacKey.
    /// </summary>
    public byte[] ComputeMac(byte[] data) {
      return mac.ComputeHash(data);
    }

    /// <summary>
    /// Does nothing for non-AEAD ciphers. A tag with content selects the decryptor path and passes
    /// it to AeadDecryptor.xv; otherwise the encryptor is set up through AeadEncryptor.QQ. The
    /// casts throw InvalidCastException if the cached transforms are not those types.
    /// </summary>
    public void InitializeAead(byte[] key, byte[] iv, byte[] tag) {
      if (!IsAead())
        return;
      if (tag != null && tag.Length != 0) {
        AeadDecryptor aeadDecryptor = (AeadDecryptor)GetDecryptor();
        aeadDecryptor.xv(key, iv, tag, 128);
      } else {
        AeadEncryptor aeadEncryptor = (AeadEncryptor)GetEncryptor();
        aeadEncryptor.QQ(key, iv, 128);
      }
    }

    /// <summary>
    /// On the AEAD path, a new array comes from TransformFinalBlock and is combined through
    /// TagHelper.i with the tag that TagTransform.tx provides. On the non-AEAD path, result is the
    /// caller's own array and TransformBlock writes into it, so the plaintext is overwritten in
    /// place. Because Initialize turned padding off, data should span whole blocks.
    /// </summary>
    public byte[] Encrypt(byte[] data) {
      ICryptoTransform transform = GetEncryptor();
      byte[] result = data;
      if (IsAead()) {
        byte[] cipherText = transform.TransformFinalBlock(data, 0, data.Length);
        result = TagHelper.i(cipherText, ((TagTransform)transform).tx());
      } else {
        transform.TransformBlock(data, 0, data.Length, result, 0);
      }
      return result;
    }

    /// <summary>
    /// AEAD input goes through TransformFinalBlock and yields a new array. Otherwise data is
    /// decrypted in place into the same array that is returned.
    /// </summary>
    public byte[] Decrypt(byte[] data) {
      ICryptoTransform transform = GetDecryptor();
      byte[] result = data;
      if (IsAead()) {
        result = transform.TransformFinalBlock(data, 0, data.Length);
      } else {
        transform.TransformBlock(data, 0, data.Length, result, 0);
      }
      return result;
    }

    public string GetName() {
      return name;
    }

    public int GetCode() {
      return cipher;
    }

    /// <summary>
    /// Types 9, 10 and 15 are anonymous. The static constructor uses this check to keep them out of
    /// cipherSuites, and SelectSuite uses it to accept them without a certificate.
    /// </summary>
    public bool IsAnonymous() {
      return type == 9 || type == 10 || type == 15;
    }

    /// <summary>
    /// Types 1, 2, 4, 7, 8 and 12 are accepted here; SelectSuite pairs them with certificate.xK()
    /// == 1.
    /// </summary>
    public bool IsRsaAuth() {
      return type == 1 || type == 2 || type == 4 || type == 7 || type == 8 || type == 12;
    }

    /// <summary>
    /// Only types 3, 5 and 6 pass; SelectSuite pairs them with certificate.xK() == 2.
    /// </summary>
    public bool IsDhKeyExchange() {
      return type == 3 || type == 5 || type == 6;
    }

    /// <summary>
    /// Export types are 2, 6, 8 and 10. GetSuiteCodes and SelectSuite drop these unless allowExport
    /// is set, and GetIvSize treats them specially.
    /// </summary>
    public bool IsExport() {
      return type == 2 || type == 8 || type == 6 || type == 10;
    }

    public bool IsEllipticCurve() {
      return IsEcdheKeyExchange() || IsEcdhStatic();
    }

    /// <summary>
    /// Type 15, anonymous ECDH, counts as static here, so in SelectSuite it also needs
    /// curveSupported.
    /// </summary>
    public bool IsEcdhStatic() {
      return type == 13 || type == 14 || type == 15;
    }

    public bool IsEcdheKeyExchange() {
      return type == 11 || type == 12;
    }

    /// <summary>
    /// Tests whether the suite's upper-cased name occurs in text; text itself is not upper-cased.
    /// Matching is by substring, so an allowed string holding "TLS_RSA_WITH_AES_128_CBC_SHA256"
    /// also matches the suite "TLS_RSA_WITH_AES_128_CBC_SHA".
    /// </summary>
    public bool ContainsText(string text) {
      return text.IndexOf(name.ToUpper(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0;
    }

    /// <summary>
    /// Returns prfHashId when version is 771, when VersionChecker.o accepts its low 16 bits, or
    /// when those bits equal 65277; any other version gives 0.
    /// </summary>
    public int GetFlagFor(int version) {
      if (version == 771 || VersionChecker.o((short)(version & 65535)) || (version & 65535) == 65277)
        return prfHashId;
      return 0;
    }

    public int GetMinProtocol() {
      return minProtocol;
    }

    /// <summary>
    /// With onlyValidated set, the upper-cased name must be in validateSupport, or -1 is returned.
    /// The search then compares names through ByteArrayHelper.Sx over cipherSuites only, so
    /// anonymous suites are never found, and -1 means no match.
    /// </summary>
    public static int FindCodeByName(string name, bool onlyValidated) {
      if (onlyValidated && !validateSupport.Contains(name.ToUpper(CultureInfo.InvariantCulture)))
        return -1;

      for (int i = 0; i < cipherSuites.Count; i++) {
        if (ByteArrayHelper.Sx(((CipherSuite)cipherSuites[i]).name, name))
          return ((CipherSuite)cipherSuites[i]).cipher;
      }
      return -1;
    }

    /// <summary>
    /// Starts from all non-anonymous templates in preference order. The filters then run in
    /// sequence: the allowed list, export suites, version limits and the validated list. allowed
    /// must not be null, because IndexOf is called on it.
    /// </summary>
    public static int[] GetSuiteCodes(string allowed, int maxVersion, bool allowExport, int protocolFlags, bool onlyValidated) {
      DirEntryList2 suites = new DirEntryList2();
      for (int i = 0; i < cipherSuites.Count; i++)
        suites.Add(cipherSuites[i]);

      // Any "*" anywhere in allowed keeps the full list. Otherwise the list is rebuilt in the
      // order of the names that ByteArrayHelper.T yields for ";". FindByName matches exactly and
      // only within cipherSuites, so unknown or anonymous names are skipped.
      if (allowed.IndexOf("*", StringComparison.Ordinal) == -1) {
        string[] names = ByteArrayHelper.T(allowed, ";", true);
        suites = new DirEntryList2();
        for (int i = 0; i < names.Length; i++) {
          CipherSuite suite = FindByName(names[i]);
          if (suite != null)
            suites.Add(suite);
        }
      }

      if (!allowExport) {
        DirEntryList2 all = suites;
        suites = new DirEntryList2();
        for (int i = 0; i < all.Count; i++) {
          CipherSuite suite = (CipherSuite)all[i];
          if (!suite.IsExport())
            suites.Add(suite);
        }
      }

      // Walks from the end so that removing at i leaves the positions of the entries still to
      // visit unchanged. For example, maxVersion 771 drops the three 772 suites, while
      // protocolFlags 12288 keeps only suites with minVersion 772 or higher.
      for (int i = suites.Count - 1; i >= 0; i--) {
        CipherSuite suite = (CipherSuite)suites[i];
        if (suite.minVersion > maxVersion)
          suites.RemoveAt(i);
        else if (protocolFlags == 12288 && suite.minVersion < 772)
          suites.RemoveAt(i);
      }

      // Checks template names as stored, without upper-casing. Of the 772 suites, this keeps
      // TLS_AES_128_GCM_SHA256 and TLS_AES_256_GCM_SHA384 and drops CHACHA20.
      if (onlyValidated) {
        for (int i = suites.Count - 1; i >= 0; i--) {
          CipherSuite suite = (CipherSuite)suites[i];
          if (!validateSupport.Contains(suite.name))
            suites.RemoveAt(i);
        }
      }

      int[] codes = new int[suites.Count];
      for (int i = 0; i < codes.Length; i++)
        codes[i] = ((CipherSuite)suites[i]).cipher;
      return codes;
    }

    /// <summary>
    /// Returns a fresh, initialized copy so that each caller gets its own cipher, MAC, cached
    /// transforms and nonce. It returns null when the lookup gives null.
    /// </summary>
    public static CipherSuite GetSuite(int code, bool preferAlternate) {
      CipherSuite suite = (CipherSuite)ThreadWaiter2.bl(cipherToSuite, code);
      if (suite != null)
        return suite.Clone(preferAlternate);
      return null;
    }

    /// <summary>
    /// Candidates follow the order of the peer's codes array, not the template preference order.
    /// The result is the shared template from cipherToSuite, not a clone, so callers should obtain
    /// a working copy through GetSuite with its code. allowed must not be null.
    /// </summary>
    public static CipherSuite SelectSuite(int[] codes, CertificateHandle certificate, DirEntryList2 signatureAlgorithms, string allowed, bool excludeAnonymous, bool allowExport, bool preferTls13, int maxVersion) {
      bool allowAll = allowed.IndexOf("*", StringComparison.Ordinal) >= 0;
      DirEntryList2 candidates = new DirEntryList2();
      int certificateCurve = -1;
      // certificateCurve stays -1 unless certificate.xK() gives 3 or 4. In that case
      // KeyExchangeMapper.M derives it from the parameters reached through CredentialAccessor.C or
      // CredentialAccessor.K respectively.
      if (certificate != null && certificate.xK() == 3) {
        certificateCurve = KeyExchangeMapper.M(((RsaKeyParams)CredentialAccessor.C(certificate)).kky);
      } else if (certificate != null && certificate.xK() == 4) {
        certificateCurve = KeyExchangeMapper.M(((RsaKeyParams)CredentialAccessor.K(certificate)).kky);
      }

      bool ecdsaSupported = false;
      bool curveSupported = false;
      // A null signatureAlgorithms leaves both flags false, which keeps every elliptic-curve suite
      // out. ecdsaSupported needs any entry that SignatureChecker.qE accepts, and curveSupported
      // needs an entry equal to certificateCurve.
      for (int i = 0; signatureAlgorithms != null && i < signatureAlgorithms.Count; i++) {
        int algorithmId = (int)signatureAlgorithms[i];
        if (SignatureChecker.qE(algorithmId))
          ecdsaSupported = true;
        if (algorithmId == certificateCurve)
          curveSupported = true;
      }

      // Codes with no template, export suites when not allowed, and suites whose name is not in
      // allowed (unless "*" is present) are skipped before the key-exchange checks run.
      for (int i = 0; i < codes.Length; i++) {
        CipherSuite suite = (CipherSuite)ThreadWaiter2.bl(cipherToSuite, codes[i]);
        if (suite == null)
          continue;
        if (!allowExport && suite.IsExport())
          continue;
        if (!allowAll && !suite.ContainsText(allowed))
          continue;

        // Anonymous suites are accepted without any certificate unless excludeAnonymous is set.
        // Excluded ones fall through to the certificate branch, where type 15 can still qualify as
        // static ECDH.
        if (suite.IsAnonymous() && !excludeAnonymous) {
          candidates.Add(suite);
        } else if (certificate != null) {
          // With preferTls13 set, 772 suites are accepted regardless of what xK() returns, but
          // only when a certificate is present.
          if (preferTls13 && suite.minVersion == 772) {
            candidates.Add(suite);
          } else if (certificate.xK() == 1 && suite.IsRsaAuth()) {
            candidates.Add(suite);
          } else if (certificate.xK() == 2 && suite.IsDhKeyExchange()) {
            candidates.Add(suite);
          } else if ((certificate.xK() == 3 || certificate.xK() == 4) && suite.IsEllipticCurve() && ecdsaSupported) {
            if (!suite.IsEcdhStatic() || curveSupported)
              candidates.Add(suite);
          }
        }
      }

      // With preferTls13, the first 772 candidate wins without any maxVersion check. For example,
      // with maxVersion 771 and candidates [TLS_AES_128_GCM_SHA256, an ECDHE GCM suite], the first
      // is returned. Otherwise the first candidate with minVersion at or below maxVersion wins,
      // and null means no match.
      if (candidates.Count > 0) {
        if (preferTls13) {
          for (int i = 0; i < candidates.Count; i++) {
            CipherSuite suite = (CipherSuite)candidates[i];
            if (suite.minVersion == 772)
              return suite;
          }
        }
        for (int i = 0; i < candidates.Count; i++) {
          CipherSuite suite = (CipherSuite)candidates[i];
          if (suite.minVersion <= maxVersion)
            return suite;
        }
      }
      return null;
    }

    /// <summary>
    /// Appends the code as ByteArrayHelper.DR renders it, after "0x" and in parentheses.
    /// </summary>
    public override string ToString() {
      return name + " (0x" + ByteArrayHelper.DR(cipher, 2, false) + ")";
    }

    /// <summary>
    /// Passes keySize * 8 so the constructor's division restores keySize. Key, MAC key, nonce and
    /// cached transforms are not carried over, so the copy starts unkeyed with a newly built cipher
    /// and MAC.
    /// </summary>
    public CipherSuite Clone(bool preferAlternate) {
      CipherSuite copy = new CipherSuite(name, cipher, type, macHashID, cipherAlgorithm, keySize * 8, prfHashId, minProtocol, minVersion);
      copy.Initialize(preferAlternate);
      return copy;
    }

    public KeyedHashAlgorithm CreateMac() {
      return CreateMacFor(macHashID);
    }

    /// <summary>
    /// Hash ids outside 1 to 4 get the default name from GetHmacName, and when ByteArrayHelper.cP
    /// accepts that name this returns null instead of a MAC.
    /// </summary>
    private static KeyedHashAlgorithm CreateMacFor(int hashId) {
      string hmacName = GetHmacName(hashId);
      if (ByteArrayHelper.cP(hmacName))
        return null;
      return CreateKeyedHash(hmacName);
    }

    /// <summary>
    /// Tries RandomBytes.i only when ISyncRootProvider.A() holds, and swallows any exception from
    /// that attempt. Otherwise, or when the attempt throws, RandomBytes.X makes the MAC.
    /// </summary>
    private static KeyedHashAlgorithm CreateKeyedHash(string hmacName) {
      try {
        if (ISyncRootProvider.A())
          return RandomBytes.i(hmacName, true);
      } catch {
      }
      return RandomBytes.X(hmacName);
    }

    /// <summary>
    /// With preferAlternate set, RandomBytes.L is tried with 2, and any exception is swallowed. If
    /// nothing was produced, RandomBytes.P is the fallback. A null result reaches Initialize, which
    /// throws.
    /// </summary>
    private static SymmetricAlgorithm CreateAlgorithm(string algorithmName, bool preferAlternate) {
      SymmetricAlgorithm created = null;
      if (preferAlternate) {
        try {
          created = RandomBytes.L(algorithmName, 2);
        } catch (Exception) {
        }
      }
      if (created == null)
        created = RandomBytes.P(algorithmName);
      return created;
    }

    /// <summary>
    /// Uses an exact, case-sensitive match over non-anonymous templates only; GetSuiteCodes relies
    /// on the null return to skip unknown names.
    /// </summary>
    private static CipherSuite FindByName(string suiteName) {
      for (int i = 0; i < cipherSuites.Count; i++) {
        CipherSuite suite = (CipherSuite)cipherSuites[i];
        if (suiteName.Equals(suite.name))
          return suite;
      }
      return null;
    }

    /// <summary>
    /// Builds a new MAC per call, so calls share no state. The key is passed in through
    /// RandomBytes.j before hashing.
    /// </summary>
    public static byte[] ComputeHmac(int hashId, byte[] key, byte[] data) {
      KeyedHashAlgorithm hmac = CreateMacFor(hashId);
      RandomBytes.j(hmac, key);
      byte[] digest = hmac.ComputeHash(data);
      return digest;
    }

    /// <summary>
    /// rounds is the larger of length and the MAC size value divided by 8. For example, with a size
    /// of 32, length 80 gives 80 rounds and length 10 gives 32. A length of 0 or below becomes
    /// rounds, so length 0 yields 32. Any exception is rethrown wrapped in EngineException2.
    /// </summary>
    public static byte[] ComputePrf(int hashId, byte[] key, byte[] info, int length) {
      try {
        KeyedHashAlgorithm hmac = CreateMacFor(hashId);
        int rounds = length;
        if (RandomBytes.N((HashAlgorithm)hmac) / 8 > rounds)
          rounds = RandomBytes.N((HashAlgorithm)hmac) / 8;
        if (length <= 0)
          length = rounds;

        BodyEncoder output = new BodyEncoder();
        byte[] previous = new byte[0];
        // Each round creates and keys a new MAC; the one made before the loop only supplies the
        // size. The BodyEncoder is seeded with the previous digest, which is empty in the first
        // round, then given info and the counter byte.
        for (int counter = 1; counter <= rounds; counter++) {
          hmac = CreateMacFor(hashId);
          RandomBytes.j(hmac, key);
          BodyEncoder block = new BodyEncoder(previous);
          block.K(info);
          // The mask keeps the counter to one byte, so round 256 would pass 0.
          block.B((byte)(counter & 255));
          byte[] digest = hmac.ComputeHash(block.V());
          output.K(digest);
          // Stops as soon as output.T() reaches length; the next round chains from this digest.
          if (output.T() >= length)
            break;
          previous = digest;
        }
        return output.X(0, length);
      } catch (Exception ex) {
        throw new EngineException2(ex);
      }
    }

    /// <summary>
    /// Writes, in order: length, the combined prefix and label length, prefix, label, context
    /// length and context. For example, a 6-byte prefix and a 3-byte label give 9 as the combined
    /// value. None of the three arrays may be null, because their Length is read.
    /// </summary>
    public static byte[] BuildPrfSeed(byte[] label, int length, byte[] context, byte[] prefix) {
      ByteWriter writer = new ByteWriter();
      writer.Ho(length);
      writer.HF(prefix.Length + label.Length);
      writer.d(prefix);
      writer.d(label);
      writer.HF(context.Length);
      writer.d(context);
      return writer.e();
    }

    /// <summary>
    /// Uses length both inside the seed and as the output size requested from ComputePrf.
    /// </summary>
    public static byte[] ComputePrfWithLabel(int hashId, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix) {
      byte[] seed = BuildPrfSeed(label, length, context, prefix);
      return ComputePrf(hashId, secret, seed, length);
    }

    /// <summary>
    /// Sets the output length to the MAC size value divided by 8 for hashId, taken from a MAC made
    /// only for that purpose, so the result is one digest long.
    /// </summary>
    public static byte[] ComputeTlsPrf(int hashId, byte[] secret, byte[] label, byte[] context, byte[] prefix) {
      return ComputePrfWithLabel(hashId, secret, label, context, RandomBytes.N((HashAlgorithm)CreateMacFor(hashId)) / 8, prefix);
    }

    /// <summary>
    /// Covers only the ECDH and ECDHE codes 49153 to 49177 and 49187 to 49202. For example, 49199
    /// gives true, while 49178, 4865 and 52243 give false.
    /// </summary>
    public static bool IsEccSuite(int code) {
      return (code >= 49153 && code <= 49177) || (code >= 49187 && code <= 49202);
    }

    /// <summary>
    /// Returns true at the first ECC code. An empty array gives false, and a null array throws when
    /// its Length is read.
    /// </summary>
    public static bool ContainsEccSuite(int[] codes) {
      for (int i = 0; i < codes.Length; i++) {
        if (IsEccSuite(codes[i]))
          return true;
      }
      return false;
    }
  }
}
