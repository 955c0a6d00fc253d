/*
 * Holds a static registry of cipher suites that the static constructor builds once, plus
 * per-instance record protection state and static key-derivation helpers. The static lookups
 * (FindById, GetIdByName, GetSupportedIds, SelectSuite) read suitesById and defaultSuites.
 * FilterNames and the restrict options check names against defaultNames or extendedNames, and
 * HmacHelper.vR() picks which list. FindById hands out a Clone, so keys and engine state set later
 * belong to that copy alone. On an instance, SetKeyMaterial and SetMacKey must run before Encrypt,
 * Decrypt, ComputeMac or ProcessAeadRecord, and an AEAD Encrypt needs an earlier ProcessAeadRecord
 * call with a non-empty suffix.
 */
using System;
namespace Records
{
	/// <summary>
	/// Each instance pairs fixed suite parameters (name, id, key-exchange code, hash code, cipher
	/// name, key size, protocolVersion) with mutable keys and two HmacHelper engines of its own.
	/// The instances held in the registry are shared by every caller, so per-connection state
	/// belongs on a clone.
	/// </summary>
	internal sealed class CipherSuite
	{
		/// <summary>
		/// Maps a boxed int suite id to the shared registry instance. It is created by its field
		/// initializer before the static constructor runs, and only that constructor fills it,
		/// keyed by GetSuiteId.
		/// </summary>
		private static System.Collections.Hashtable suitesById = new System.Collections.Hashtable();
		
		/// <summary>
		/// Preference-ordered list that GetSupportedIds starts from, and that SelectSuite uses as
		/// its whitelist when the allowed-name string contains "*". The static constructor fills it
		/// from defaultOrder.
		/// </summary>
		private static CertificateCollection defaultSuites = new CertificateCollection();
		
		/// <summary>
		/// Display text keyed by id, covering far more ids than the registry holds. Only NameOf
		/// reads it, so an id can have text here yet no suite in suitesById.
		/// </summary>
		private static System.Collections.Hashtable suiteNames = CreateNameTable();
		
		/// <summary>
		/// Allowed-name list used when HmacHelper.vR() is false; see GetAllowedNames.
		/// </summary>
		private static CertificateCollection defaultNames = CreateDefaultNames();
		
		/// <summary>
		/// Allowed-name list used when HmacHelper.vR() is true. It is the default list plus three
		/// 3DES names.
		/// </summary>
		private static CertificateCollection extendedNames = CreateExtendedNames();
		
		private string name;
		
		private int id;
		
		/// <summary>
		/// Key-exchange code. GetKeyExchangeName and the Is* predicates give the meaning of each
		/// value, and 0, used by the suites with ids 4865–4867, matches none of them.
		/// </summary>
		private int keyExchange;
		
		/// <summary>
		/// Hash code as read by GetHashName (1–5). GetHmacName knows only 1–4, and the suites built
		/// here use only 1 to 4.
		/// </summary>
		private int hashId;
		
		/// <summary>
		/// 2 for every suite built with hashId 4 and 1 for all others. GetExportLevel returns it
		/// only for certain version values.
		/// </summary>
		private int exportLevel;
		
		/// <summary>
		/// 0 for the three suites with ids 4865–4867 and 12 for every other suite built here.
		/// </summary>
		private int priority;
		
		private System.String cipherName;
		
		/// <summary>
		/// Key length in bytes, derived as keyBits / 8 in the constructor (256 gives 32, 40 gives
		/// 5). Clone multiplies it back by 8.
		/// </summary>
		private int keySize;
		

		/// <summary>
		/// Per-instance engine that SetMacKey keys and ComputeMac reuses. Every constructor call,
		/// including the one inside Clone, makes a new one.
		/// </summary>
		private HmacHelper macEngine;

		
		/// <summary>
		/// Last key passed to SetMacKey, kept only so GetMacKey can return it.
		/// </summary>
		private byte[] macKey;
		
		/// <summary>
		/// Per-instance engine for bulk and AEAD processing. V sets it up inside ProcessAeadRecord,
		/// Encrypt or Decrypt, and only on calls where u() returns true.
		/// </summary>
		private HmacHelper cipherEngine;

		
		/// <summary>
		/// Stored by SetKeyMaterial as the caller's own array and handed to cipherEngine.V; it
		/// stays null until SetKeyMaterial runs.
		/// </summary>
		private byte[] encryptionKey;
		
		/// <summary>
		/// Stored together with encryptionKey and passed to the same V calls.
		/// </summary>
		private byte[] initVector;
		
		/// <summary>
		/// Suffix saved by ProcessAeadRecord and appended after the data by the AEAD branch of
		/// Encrypt. It stays null until such a call, so an AEAD Encrypt before it throws on
		/// appendedData.Length.
		/// </summary>
		private byte[] appendedData;
		
		/// <summary>
		/// Stored by SetPrfSecret and returned by GetPrfSecret; nothing else in this class reads
		/// it.
		/// </summary>
		private byte[] prfSecret;
		
		/// <summary>
		/// Set to 768 unless the nine-argument constructor supplies 769, 771 or 772.
		/// GetSupportedIds and SelectSuite compare it with maxVersion, and 772 marks exactly the
		/// three suites with ids 4865–4867.
		/// </summary>
		private int protocolVersion;
		
		/// <summary>
		/// 48-byte table that GetInnerPad returns when hashId is 1. The public array object is
		/// shared, so writing into it changes it for every suite and caller.
		/// </summary>
		public static byte[] InnerPad = new byte[]{54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54};
		
		/// <summary>
		/// 40-byte counterpart of InnerPad, returned by GetInnerPad for every hashId other than 1.
		/// </summary>
		public static byte[] InnerPadShort = new byte[]{54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54};
		
		/// <summary>
		/// 48-byte outer table that GetOuterPad returns when hashId is 1, following the same length
		/// rule as InnerPad.
		/// </summary>
		public static byte[] OuterPad = new byte[]{92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92};
		
		/// <summary>
		/// 40-byte outer table that GetOuterPad returns for every hashId other than 1.
		/// </summary>
		public static byte[] OuterPadShort = new byte[]{92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92};
		
		/// <summary>
		/// Named registry entries. They stay null until the static constructor runs, and they are
		/// the only instances ever placed in suitesById.
		/// </summary>
		internal static CipherSuite TlsAes128GcmSha256;
		
		internal static CipherSuite TlsAes256GcmSha384;
		
		internal static CipherSuite TlsChacha20Poly1305Sha256;
		
		internal static CipherSuite TlsDheRsaWithAes256CbcSha256;
		
		internal static CipherSuite TlsDheDssWithAes256CbcSha256;
		
		internal static CipherSuite TlsDheRsaWithAes256CbcSha;
		
		internal static CipherSuite TlsDheDssWithAes256CbcSha;
		
		internal static CipherSuite TlsDheRsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsDheDssWithAes128CbcSha256;
		
		internal static CipherSuite TlsDheRsaWithAes128CbcSha;
		
		internal static CipherSuite TlsDheDssWithAes128CbcSha;
		
		internal static CipherSuite TlsDheRsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsDheDssWith3desEdeCbcSha;
		
		internal static CipherSuite TlsDheRsaWithDesCbcSha;
		
		internal static CipherSuite TlsDheDssWithDesCbcSha;
		
		internal static CipherSuite TlsDheDssExportWithDes40CbcSha;
		
		internal static CipherSuite TlsDheRsaExportWithDes40CbcSha;
		
		internal static CipherSuite TlsRsaWithAes256CbcSha256;
		
		internal static CipherSuite TlsDhAnonWithAes256CbcSha256;
		
		internal static CipherSuite TlsRsaWithAes256CbcSha;
		
		internal static CipherSuite TlsDhAnonWithAes256CbcSha;
		
		internal static CipherSuite TlsRsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsDhAnonWithAes128CbcSha256;
		
		internal static CipherSuite TlsRsaWithAes128CbcSha;
		
		internal static CipherSuite TlsDhAnonWithAes128CbcSha;
		
		internal static CipherSuite TlsRsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsDhAnonWith3desEdeCbcSha;
		
		internal static CipherSuite TlsRsaWithDesCbcSha;
		
		internal static CipherSuite TlsDhAnonWithDesCbcSha;
		
		internal static CipherSuite TlsRsaExportWithDes40CbcSha;
		
		internal static CipherSuite TlsDhAnonExportWithDes40CbcSha;
		
		internal static CipherSuite TlsRsaWithRc4128Md5;
		
		internal static CipherSuite TlsRsaWithRc4128Sha;
		
		internal static CipherSuite TlsDhAnonWithRc4128Md5;
		
		internal static CipherSuite TlsRsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsRsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsDheRsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsDheRsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsDhRsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsDhRsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsDheDssWithAes128GcmSha256;
		
		internal static CipherSuite TlsDheDssWithAes256GcmSha384;
		
		internal static CipherSuite TlsDhDssWithAes128GcmSha256;
		
		internal static CipherSuite TlsDhDssWithAes256GcmSha384;
		
		internal static CipherSuite TlsDhAnonWithAes128GcmSha256;
		
		internal static CipherSuite TlsDhAnonWithAes256GcmSha384;
		
		internal static CipherSuite TlsEcdhEcdsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha;
		
		internal static CipherSuite TlsEcdheEcdsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha;
		
		internal static CipherSuite TlsEcdhRsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsEcdhRsaWithAes128CbcSha;
		
		internal static CipherSuite TlsEcdhRsaWithAes256CbcSha;
		
		internal static CipherSuite TlsEcdheRsaWith3desEdeCbcSha;
		
		internal static CipherSuite TlsEcdheRsaWithAes128CbcSha;
		
		internal static CipherSuite TlsEcdheRsaWithAes256CbcSha;
		
		internal static CipherSuite TlsEcdhAnonWith3desEdeCbcSha;
		
		internal static CipherSuite TlsEcdhAnonWithAes128CbcSha;
		
		internal static CipherSuite TlsEcdhAnonWithAes256CbcSha;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes256CbcSha384;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes256CbcSha384;
		
		internal static CipherSuite TlsEcdheRsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsEcdheRsaWithAes256CbcSha384;
		
		internal static CipherSuite TlsEcdhRsaWithAes128CbcSha256;
		
		internal static CipherSuite TlsEcdhRsaWithAes256CbcSha384;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsEcdheEcdsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsEcdhEcdsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsEcdheRsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsEcdheRsaWithAes256GcmSha384;
		
		internal static CipherSuite TlsEcdhRsaWithAes128GcmSha256;
		
		internal static CipherSuite TlsEcdhRsaWithAes256GcmSha384;
		
		
		/// <summary>
		/// Reads vR() on every call, so a change in its result affects the next FilterNames,
		/// GetIdByName, GetSupportedIds or restricted check without rebuilding either list.
		/// </summary>
		private static CertificateCollection GetAllowedNames()
		{
			return HmacHelper.vR()?extendedNames:defaultNames;
		}
		
		/// <summary>
		/// Returns the table text for suiteId, which already ends with the id in hex. For example,
		/// 47 gives "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)".
		/// </summary>
		internal static System.String NameOf(int suiteId)
		{
			System.String text = (System.String) AddressResolver.s((System.Collections.IDictionary) suiteNames, (System.Object) suiteId);
			
			// When TextHelper.NN flags the looked-up value, the text is rebuilt from the decimal
			// id. For 71, which has no table entry, that fallback would read "Unknown (71)".
			if (TextHelper.NN(text))
                text = "Unknown (" + suiteId + ")";
			return text;
		}
		
		/// <summary>
		/// Both name lists hold exact upper-case names spelled as in the registry. GetIdByName
		/// upper-cases its input before the membership test, while FilterNames and GetSupportedIds
		/// compare strings as given.
		/// </summary>
		internal static CertificateCollection CreateDefaultNames()
		{
			CertificateCollection names = new CertificateCollection();
			
			// Entry order here is the order FilterNames emits for "*". Suites absent from this
			// list, such as TLS_CHACHA20_POLY1305_SHA256 or TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384,
			// are dropped whenever a caller restricts to allowed names.
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_RSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_CBC_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_GCM_SHA384");
			names.Add((System.Object) "TLS_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_AES_256_GCM_SHA384");
			return names;
		}
		
		/// <summary>
		/// Differs from CreateDefaultNames only by adding TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA,
		/// TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA and TLS_RSA_WITH_3DES_EDE_CBC_SHA, each placed just
		/// before the matching AES entries.
		/// </summary>
		internal static CertificateCollection CreateExtendedNames()
		{
			CertificateCollection names = new CertificateCollection();
			
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384");
			names.Add((System.Object) "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_RSA_WITH_3DES_EDE_CBC_SHA");
			names.Add((System.Object) "TLS_RSA_WITH_AES_128_CBC_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_CBC_SHA");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_CBC_SHA256");
			names.Add((System.Object) "TLS_RSA_WITH_AES_256_GCM_SHA384");
			names.Add((System.Object) "TLS_AES_128_GCM_SHA256");
			names.Add((System.Object) "TLS_AES_256_GCM_SHA384");
			return names;
		}
		
		/// <summary>
		/// Builds the id-to-text table that NameOf reads. Keys are boxed ints, and each value
		/// carries a name followed by the id in hex, so the text can be shown without further
		/// formatting.
		/// </summary>
		internal static System.Collections.Hashtable CreateNameTable()
		{
			System.Collections.Hashtable table = new System.Collections.Hashtable();
			
			AddressResolver.k(table, (System.Object) 1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
			AddressResolver.k(table, (System.Object) 2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
			AddressResolver.k(table, (System.Object) 3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
			AddressResolver.k(table, (System.Object) 4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
			AddressResolver.k(table, (System.Object) 5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
			AddressResolver.k(table, (System.Object) 6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
			AddressResolver.k(table, (System.Object) 7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
			AddressResolver.k(table, (System.Object) 8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
			AddressResolver.k(table, (System.Object) 9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
			AddressResolver.k(table, (System.Object) 10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
			AddressResolver.k(table, (System.Object) 11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
			AddressResolver.k(table, (System.Object) 12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
			AddressResolver.k(table, (System.Object) 13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
			AddressResolver.k(table, (System.Object) 14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
			AddressResolver.k(table, (System.Object) 15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
			AddressResolver.k(table, (System.Object) 16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
			AddressResolver.k(table, (System.Object) 17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
			AddressResolver.k(table, (System.Object) 18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
			AddressResolver.k(table, (System.Object) 19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
			AddressResolver.k(table, (System.Object) 20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
			AddressResolver.k(table, (System.Object) 21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
			AddressResolver.k(table, (System.Object) 22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
			AddressResolver.k(table, (System.Object) 23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
			AddressResolver.k(table, (System.Object) 24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
			AddressResolver.k(table, (System.Object) 25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
			AddressResolver.k(table, (System.Object) 26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
			AddressResolver.k(table, (System.Object) 27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
			AddressResolver.k(table, (System.Object) 28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
			AddressResolver.k(table, (System.Object) 29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
			AddressResolver.k(table, (System.Object) 30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
			AddressResolver.k(table, (System.Object) 31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
			AddressResolver.k(table, (System.Object) 32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
			AddressResolver.k(table, (System.Object) 33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
			AddressResolver.k(table, (System.Object) 34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
			AddressResolver.k(table, (System.Object) 35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
			AddressResolver.k(table, (System.Object) 36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
			AddressResolver.k(table, (System.Object) 37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
			AddressResolver.k(table, (System.Object) 38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
			AddressResolver.k(table, (System.Object) 39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
			AddressResolver.k(table, (System.Object) 40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
			AddressResolver.k(table, (System.Object) 41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
			AddressResolver.k(table, (System.Object) 42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
			AddressResolver.k(table, (System.Object) 43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
			AddressResolver.k(table, (System.Object) 44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
			AddressResolver.k(table, (System.Object) 45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
			AddressResolver.k(table, (System.Object) 46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
			AddressResolver.k(table, (System.Object) 47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
			AddressResolver.k(table, (System.Object) 48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
			AddressResolver.k(table, (System.Object) 49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
			AddressResolver.k(table, (System.Object) 50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
			AddressResolver.k(table, (System.Object) 51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
			AddressResolver.k(table, (System.Object) 52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
			AddressResolver.k(table, (System.Object) 53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
			AddressResolver.k(table, (System.Object) 54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
			AddressResolver.k(table, (System.Object) 55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
			AddressResolver.k(table, (System.Object) 56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
			AddressResolver.k(table, (System.Object) 57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
			AddressResolver.k(table, (System.Object) 58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
			AddressResolver.k(table, (System.Object) 59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
			AddressResolver.k(table, (System.Object) 60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
			AddressResolver.k(table, (System.Object) 61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
			AddressResolver.k(table, (System.Object) 62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
			AddressResolver.k(table, (System.Object) 63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
			AddressResolver.k(table, (System.Object) 64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
			AddressResolver.k(table, (System.Object) 65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
			AddressResolver.k(table, (System.Object) 66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
			AddressResolver.k(table, (System.Object) 67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
			AddressResolver.k(table, (System.Object) 68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
			AddressResolver.k(table, (System.Object) 69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
			AddressResolver.k(table, (System.Object) 70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
			// Ids jump from 70 to 96 here. Ids in such gaps have no entry, so NameOf takes its
			// fallback path for them.
			AddressResolver.k(table, (System.Object) 96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
			AddressResolver.k(table, (System.Object) 97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
			AddressResolver.k(table, (System.Object) 98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
			AddressResolver.k(table, (System.Object) 99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
			AddressResolver.k(table, (System.Object) 100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
			AddressResolver.k(table, (System.Object) 101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
			AddressResolver.k(table, (System.Object) 102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
			AddressResolver.k(table, (System.Object) 103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
			AddressResolver.k(table, (System.Object) 104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
			AddressResolver.k(table, (System.Object) 105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
			AddressResolver.k(table, (System.Object) 106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
			AddressResolver.k(table, (System.Object) 107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
			AddressResolver.k(table, (System.Object) 108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
			AddressResolver.k(table, (System.Object) 109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
			AddressResolver.k(table, (System.Object) 128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
			AddressResolver.k(table, (System.Object) 129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
			AddressResolver.k(table, (System.Object) 130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
			AddressResolver.k(table, (System.Object) 131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
			AddressResolver.k(table, (System.Object) 132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
			AddressResolver.k(table, (System.Object) 133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
			AddressResolver.k(table, (System.Object) 134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
			AddressResolver.k(table, (System.Object) 135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
			AddressResolver.k(table, (System.Object) 136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
			AddressResolver.k(table, (System.Object) 137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
			AddressResolver.k(table, (System.Object) 138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
			AddressResolver.k(table, (System.Object) 139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
			AddressResolver.k(table, (System.Object) 140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
			AddressResolver.k(table, (System.Object) 141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
			AddressResolver.k(table, (System.Object) 142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
			AddressResolver.k(table, (System.Object) 143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
			AddressResolver.k(table, (System.Object) 144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
			AddressResolver.k(table, (System.Object) 145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
			AddressResolver.k(table, (System.Object) 146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
			AddressResolver.k(table, (System.Object) 147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
			AddressResolver.k(table, (System.Object) 148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
			AddressResolver.k(table, (System.Object) 149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
			AddressResolver.k(table, (System.Object) 150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
			AddressResolver.k(table, (System.Object) 151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
			AddressResolver.k(table, (System.Object) 152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
			AddressResolver.k(table, (System.Object) 153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
			AddressResolver.k(table, (System.Object) 154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
			AddressResolver.k(table, (System.Object) 155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
			AddressResolver.k(table, (System.Object) 156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
			AddressResolver.k(table, (System.Object) 157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
			AddressResolver.k(table, (System.Object) 158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
			AddressResolver.k(table, (System.Object) 159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
			AddressResolver.k(table, (System.Object) 160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
			AddressResolver.k(table, (System.Object) 161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
			AddressResolver.k(table, (System.Object) 162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
			AddressResolver.k(table, (System.Object) 163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
			AddressResolver.k(table, (System.Object) 164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
			AddressResolver.k(table, (System.Object) 165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
			AddressResolver.k(table, (System.Object) 166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
			AddressResolver.k(table, (System.Object) 167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
			AddressResolver.k(table, (System.Object) 168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
			AddressResolver.k(table, (System.Object) 169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
			AddressResolver.k(table, (System.Object) 170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
			AddressResolver.k(table, (System.Object) 171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
			AddressResolver.k(table, (System.Object) 172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
			AddressResolver.k(table, (System.Object) 173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
			AddressResolver.k(table, (System.Object) 174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
			AddressResolver.k(table, (System.Object) 175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
			AddressResolver.k(table, (System.Object) 176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
			AddressResolver.k(table, (System.Object) 177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
			AddressResolver.k(table, (System.Object) 178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
			AddressResolver.k(table, (System.Object) 179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
			AddressResolver.k(table, (System.Object) 180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
			AddressResolver.k(table, (System.Object) 181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
			AddressResolver.k(table, (System.Object) 182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
			AddressResolver.k(table, (System.Object) 183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
			AddressResolver.k(table, (System.Object) 184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
			AddressResolver.k(table, (System.Object) 185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
			AddressResolver.k(table, (System.Object) 186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
			AddressResolver.k(table, (System.Object) 187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
			AddressResolver.k(table, (System.Object) 188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
			AddressResolver.k(table, (System.Object) 189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
			AddressResolver.k(table, (System.Object) 190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
			AddressResolver.k(table, (System.Object) 191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
			AddressResolver.k(table, (System.Object) 192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
			AddressResolver.k(table, (System.Object) 193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
			AddressResolver.k(table, (System.Object) 194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
			AddressResolver.k(table, (System.Object) 195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
			AddressResolver.k(table, (System.Object) 196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
			AddressResolver.k(table, (System.Object) 197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
			// Ids from 49153 upward are the values starting at 0xc001, as each text's hex suffix
			// shows. IsEccSuite tests two ranges inside this block.
			AddressResolver.k(table, (System.Object) 49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
			AddressResolver.k(table, (System.Object) 49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
			AddressResolver.k(table, (System.Object) 49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
			AddressResolver.k(table, (System.Object) 49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
			AddressResolver.k(table, (System.Object) 49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
			AddressResolver.k(table, (System.Object) 49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
			AddressResolver.k(table, (System.Object) 49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
			AddressResolver.k(table, (System.Object) 49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
			AddressResolver.k(table, (System.Object) 49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
			AddressResolver.k(table, (System.Object) 49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
			AddressResolver.k(table, (System.Object) 49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
			AddressResolver.k(table, (System.Object) 49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
			AddressResolver.k(table, (System.Object) 49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
			AddressResolver.k(table, (System.Object) 49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
			AddressResolver.k(table, (System.Object) 49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
			AddressResolver.k(table, (System.Object) 49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
			AddressResolver.k(table, (System.Object) 49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
			AddressResolver.k(table, (System.Object) 49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
			AddressResolver.k(table, (System.Object) 49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
			AddressResolver.k(table, (System.Object) 49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
			AddressResolver.k(table, (System.Object) 49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
			AddressResolver.k(table, (System.Object) 49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
			AddressResolver.k(table, (System.Object) 49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
			AddressResolver.k(table, (System.Object) 49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
			AddressResolver.k(table, (System.Object) 49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
			AddressResolver.k(table, (System.Object) 49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
			AddressResolver.k(table, (System.Object) 49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
			AddressResolver.k(table, (System.Object) 49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
			AddressResolver.k(table, (System.Object) 49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
			AddressResolver.k(table, (System.Object) 49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
			AddressResolver.k(table, (System.Object) 49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
			AddressResolver.k(table, (System.Object) 49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
			AddressResolver.k(table, (System.Object) 49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
			AddressResolver.k(table, (System.Object) 49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
			AddressResolver.k(table, (System.Object) 49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
			AddressResolver.k(table, (System.Object) 49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
			AddressResolver.k(table, (System.Object) 49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
			AddressResolver.k(table, (System.Object) 49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
			AddressResolver.k(table, (System.Object) 49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
			AddressResolver.k(table, (System.Object) 49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
			AddressResolver.k(table, (System.Object) 49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
			AddressResolver.k(table, (System.Object) 49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
			AddressResolver.k(table, (System.Object) 49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
			AddressResolver.k(table, (System.Object) 49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
			AddressResolver.k(table, (System.Object) 49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
			AddressResolver.k(table, (System.Object) 49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
			AddressResolver.k(table, (System.Object) 49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
			AddressResolver.k(table, (System.Object) 49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
			AddressResolver.k(table, (System.Object) 49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
			AddressResolver.k(table, (System.Object) 49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
			AddressResolver.k(table, (System.Object) 49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
			AddressResolver.k(table, (System.Object) 49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
			AddressResolver.k(table, (System.Object) 49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
			AddressResolver.k(table, (System.Object) 49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
			AddressResolver.k(table, (System.Object) 49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
			AddressResolver.k(table, (System.Object) 49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
			AddressResolver.k(table, (System.Object) 49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
			AddressResolver.k(table, (System.Object) 49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
			AddressResolver.k(table, (System.Object) 49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
			AddressResolver.k(table, (System.Object) 49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
			AddressResolver.k(table, (System.Object) 49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
			AddressResolver.k(table, (System.Object) 49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
			AddressResolver.k(table, (System.Object) 49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
			AddressResolver.k(table, (System.Object) 49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
			AddressResolver.k(table, (System.Object) 49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
			AddressResolver.k(table, (System.Object) 49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
			AddressResolver.k(table, (System.Object) 49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
			AddressResolver.k(table, (System.Object) 49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
			AddressResolver.k(table, (System.Object) 49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
			AddressResolver.k(table, (System.Object) 49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
			AddressResolver.k(table, (System.Object) 49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
			AddressResolver.k(table, (System.Object) 49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
			AddressResolver.k(table, (System.Object) 49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
			AddressResolver.k(table, (System.Object) 49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
			AddressResolver.k(table, (System.Object) 49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
			AddressResolver.k(table, (System.Object) 49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
			AddressResolver.k(table, (System.Object) 49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
			AddressResolver.k(table, (System.Object) 49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
			AddressResolver.k(table, (System.Object) 49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
			AddressResolver.k(table, (System.Object) 49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
			AddressResolver.k(table, (System.Object) 49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
			AddressResolver.k(table, (System.Object) 49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
			AddressResolver.k(table, (System.Object) 49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
			AddressResolver.k(table, (System.Object) 49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
			AddressResolver.k(table, (System.Object) 49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
			AddressResolver.k(table, (System.Object) 49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
			AddressResolver.k(table, (System.Object) 49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
			AddressResolver.k(table, (System.Object) 49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
			AddressResolver.k(table, (System.Object) 49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
			AddressResolver.k(table, (System.Object) 49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
			AddressResolver.k(table, (System.Object) 49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
			AddressResolver.k(table, (System.Object) 49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
			AddressResolver.k(table, (System.Object) 49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
			AddressResolver.k(table, (System.Object) 49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
			AddressResolver.k(table, (System.Object) 49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
			AddressResolver.k(table, (System.Object) 49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
			AddressResolver.k(table, (System.Object) 49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
			AddressResolver.k(table, (System.Object) 49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
			AddressResolver.k(table, (System.Object) 49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
			AddressResolver.k(table, (System.Object) 49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
			AddressResolver.k(table, (System.Object) 49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
			AddressResolver.k(table, (System.Object) 49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
			AddressResolver.k(table, (System.Object) 49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
			AddressResolver.k(table, (System.Object) 49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
			AddressResolver.k(table, (System.Object) 49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
			AddressResolver.k(table, (System.Object) 49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
			AddressResolver.k(table, (System.Object) 49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
			AddressResolver.k(table, (System.Object) 49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
			AddressResolver.k(table, (System.Object) 49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
			AddressResolver.k(table, (System.Object) 49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
			AddressResolver.k(table, (System.Object) 49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
			AddressResolver.k(table, (System.Object) 49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
			AddressResolver.k(table, (System.Object) 49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
			AddressResolver.k(table, (System.Object) 49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
			AddressResolver.k(table, (System.Object) 49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
			AddressResolver.k(table, (System.Object) 49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
			AddressResolver.k(table, (System.Object) 49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
			AddressResolver.k(table, (System.Object) 49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
			AddressResolver.k(table, (System.Object) 49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
			AddressResolver.k(table, (System.Object) 49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
			AddressResolver.k(table, (System.Object) 49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
			AddressResolver.k(table, (System.Object) 49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
			AddressResolver.k(table, (System.Object) 49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
			AddressResolver.k(table, (System.Object) 49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
			AddressResolver.k(table, (System.Object) 49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
			AddressResolver.k(table, (System.Object) 49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
			AddressResolver.k(table, (System.Object) 49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
			AddressResolver.k(table, (System.Object) 49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
			AddressResolver.k(table, (System.Object) 49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
			AddressResolver.k(table, (System.Object) 49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
			AddressResolver.k(table, (System.Object) 49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
			AddressResolver.k(table, (System.Object) 49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
			AddressResolver.k(table, (System.Object) 49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
			AddressResolver.k(table, (System.Object) 49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
			AddressResolver.k(table, (System.Object) 49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
			AddressResolver.k(table, (System.Object) 49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
			AddressResolver.k(table, (System.Object) 49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
			AddressResolver.k(table, (System.Object) 49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
			AddressResolver.k(table, (System.Object) 49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
			AddressResolver.k(table, (System.Object) 49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
			AddressResolver.k(table, (System.Object) 49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
			AddressResolver.k(table, (System.Object) 49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
			AddressResolver.k(table, (System.Object) 49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
			AddressResolver.k(table, (System.Object) 49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
			AddressResolver.k(table, (System.Object) 49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
			AddressResolver.k(table, (System.Object) 49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
			AddressResolver.k(table, (System.Object) 49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
			AddressResolver.k(table, (System.Object) 49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
			AddressResolver.k(table, (System.Object) 49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
			AddressResolver.k(table, (System.Object) 49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
			AddressResolver.k(table, (System.Object) 49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
			AddressResolver.k(table, (System.Object) 49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
			AddressResolver.k(table, (System.Object) 49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
			AddressResolver.k(table, (System.Object) 49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
			AddressResolver.k(table, (System.Object) 49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
			AddressResolver.k(table, (System.Object) 49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
			AddressResolver.k(table, (System.Object) 49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
			AddressResolver.k(table, (System.Object) 49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
			AddressResolver.k(table, (System.Object) 49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
			AddressResolver.k(table, (System.Object) 49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
			AddressResolver.k(table, (System.Object) 49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
			AddressResolver.k(table, (System.Object) 49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
			AddressResolver.k(table, (System.Object) 49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
			AddressResolver.k(table, (System.Object) 49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
			AddressResolver.k(table, (System.Object) 49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
			AddressResolver.k(table, (System.Object) 49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
			AddressResolver.k(table, (System.Object) 49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
			AddressResolver.k(table, (System.Object) 49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
			AddressResolver.k(table, (System.Object) 49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
			AddressResolver.k(table, (System.Object) 49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
			AddressResolver.k(table, (System.Object) 49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
			AddressResolver.k(table, (System.Object) 49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
			AddressResolver.k(table, (System.Object) 49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
			AddressResolver.k(table, (System.Object) 49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
			AddressResolver.k(table, (System.Object) 49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
			// None of these three CHACHA20 ids is in the registry, so FindById and SelectSuite
			// find no suite for them, even though NameOf can name them.
			AddressResolver.k(table, (System.Object) 52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
			AddressResolver.k(table, (System.Object) 52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
			AddressResolver.k(table, (System.Object) 52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
			// 65278 and 65505 share one text, as do 65279 and 65504, so the text alone does not
			// identify an id.
			AddressResolver.k(table, (System.Object) 65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
			AddressResolver.k(table, (System.Object) 65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
			AddressResolver.k(table, (System.Object) 65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
			AddressResolver.k(table, (System.Object) 65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
			// These ids exceed 65535 and carry three-byte hex suffixes. The keys are ints, so
			// these ids sit beside the two-byte ids without clashing.
			AddressResolver.k(table, (System.Object) 65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
			AddressResolver.k(table, (System.Object) 131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
			AddressResolver.k(table, (System.Object) 196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
			AddressResolver.k(table, (System.Object) 262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
			AddressResolver.k(table, (System.Object) 327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
			AddressResolver.k(table, (System.Object) 393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
			AddressResolver.k(table, (System.Object) 458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
			// Added after the larger ids; insertion order has no effect on Hashtable lookup.
			AddressResolver.k(table, (System.Object) 4865, "TLS_AES_128_GCM_SHA256 (0x1301)");
			AddressResolver.k(table, (System.Object) 4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
			AddressResolver.k(table, (System.Object) 4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
			// 4868 and 4869 reuse the names of 4866 and 4865 with their own hex suffixes.
			AddressResolver.k(table, (System.Object) 4868, "TLS_AES_256_GCM_SHA384 (0x1304)");
			AddressResolver.k(table, (System.Object) 4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
			return table;
		}
		
		/// <summary>
		/// Turns a name string into a ";"-joined string of allowed names. Without "*", each element
		/// of the array TextHelper.r returns is kept, in input order, only if the allowed list
		/// contains it exactly; a repeated allowed element appears twice. With "*" anywhere, the
		/// input is ignored and the whole allowed list is emitted in list order. A null names
		/// throws at IndexOf.
		/// </summary>
		public static System.String FilterNames(System.String names)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			CertificateCollection allowed = GetAllowedNames();
			
			if (names.IndexOf("*", System.StringComparison.Ordinal) == - 1)
			{
				System.String[] parts = TextHelper.r(names, ";", true);
				for (int i = 0; i < parts.Length; i++)
				{
					if (allowed.Contains((System.Object) parts[i]))
					{
						// The separator goes before every kept part except the first, so the
						// result never starts or ends with ";". An input with no allowed parts
						// gives an empty string.
						if (result.Length > 0)
							result.Append(";");
						result.Append(parts[i]);
					}
				}
			}
			else
			{
				// Each entry of the allowed list is a string, so Append writes the name itself.
				for (int i = 0; i < allowed.Count; i++)
				{
					if (i > 0)
						result.Append(";");
					result.Append(allowed[i]);
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Runs after every static field initializer, so suitesById, defaultSuites and the name
		/// tables already exist. It first creates each named suite, then registers all of them by
		/// id and copies defaultOrder into defaultSuites. The Clear calls make both collections
		/// hold only this run's entries.
		/// </summary>
		static CipherSuite()
		{
			{
				// Arguments are name, id, key-exchange code, hash code, cipher name, key bits,
				// export level, priority and, when given, protocolVersion. Calls that leave out
				// the version get 768 through the eight-argument constructor.
				TlsAes128GcmSha256 = new CipherSuite("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772);
				TlsAes256GcmSha384 = new CipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772);
				TlsChacha20Poly1305Sha256 = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256", 4867, 0, 3, "CHACHA20-POLY1305", 256, 1, 0, 772);
				TlsDheRsaWithAes256CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771);
				TlsDheDssWithAes256CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771);
				// No version argument here, so this suite and the other eight-argument entries get
				// protocolVersion 768 and pass any maxVersion filter of 768 or more.
				TlsDheRsaWithAes256CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
				TlsDheDssWithAes256CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);
				TlsDheRsaWithAes128CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12, 771);
				TlsDheDssWithAes128CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12, 771);
				TlsDheRsaWithAes128CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
				TlsDheDssWithAes128CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);
				TlsDheRsaWith3desEdeCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
				TlsDheDssWith3desEdeCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);
				TlsDheRsaWithDesCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
				TlsDheDssWithDesCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
				TlsDheDssExportWithDes40CbcSha = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
				TlsDheRsaExportWithDes40CbcSha = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);
				TlsRsaWithAes256CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12, 771);
				TlsDhAnonWithAes256CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12, 771);
				TlsRsaWithAes256CbcSha = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
				TlsDhAnonWithAes256CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);
				TlsRsaWithAes128CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12, 771);
				TlsDhAnonWithAes128CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12, 771);
				TlsRsaWithAes128CbcSha = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
				TlsDhAnonWithAes128CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);
				TlsRsaWith3desEdeCbcSha = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
				TlsDhAnonWith3desEdeCbcSha = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);
				TlsRsaWithDesCbcSha = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
				TlsDhAnonWithDesCbcSha = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
				TlsRsaExportWithDes40CbcSha = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
				TlsDhAnonExportWithDes40CbcSha = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);
				TlsRsaWithRc4128Md5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
				TlsRsaWithRc4128Sha = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
				TlsDhAnonWithRc4128Md5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);
				TlsRsaWithAes128GcmSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771);
				TlsRsaWithAes256GcmSha384 = new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771);
				TlsDheRsaWithAes128GcmSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771);
				TlsDheRsaWithAes256GcmSha384 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771);
				TlsDhRsaWithAes128GcmSha256 = new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771);
				TlsDhRsaWithAes256GcmSha384 = new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771);
				TlsDheDssWithAes128GcmSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771);
				TlsDheDssWithAes256GcmSha384 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771);
				TlsDhDssWithAes128GcmSha256 = new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771);
				TlsDhDssWithAes256GcmSha384 = new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771);
				TlsDhAnonWithAes128GcmSha256 = new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771);
				TlsDhAnonWithAes256GcmSha384 = new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771);
				// The ECDH and ECDHE CBC suites with SHA-1 are built with protocolVersion 769,
				// while the SHA-256/384 and GCM ones further down use 771.
				TlsEcdhEcdsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA", 49155, 13, 2, "3DES", 192, 1, 12, 769);
				TlsEcdhEcdsaWithAes128CbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA", 49156, 13, 2, "AES", 128, 1, 12, 769);
				TlsEcdhEcdsaWithAes256CbcSha = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA", 49157, 13, 2, "AES", 256, 1, 12, 769);
				TlsEcdheEcdsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA", 49160, 11, 2, "3DES", 192, 1, 12, 769);
				TlsEcdheEcdsaWithAes128CbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA", 49161, 11, 2, "AES", 128, 1, 12, 769);
				TlsEcdheEcdsaWithAes256CbcSha = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA", 49162, 11, 2, "AES", 256, 1, 12, 769);
				TlsEcdhRsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA", 49165, 14, 2, "3DES", 192, 1, 12, 769);
				TlsEcdhRsaWithAes128CbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA", 49166, 14, 2, "AES", 128, 1, 12, 769);
				TlsEcdhRsaWithAes256CbcSha = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA", 49167, 14, 2, "AES", 256, 1, 12, 769);
				TlsEcdheRsaWith3desEdeCbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA", 49170, 12, 2, "3DES", 192, 1, 12, 769);
				TlsEcdheRsaWithAes128CbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA", 49171, 12, 2, "AES", 128, 1, 12, 769);
				TlsEcdheRsaWithAes256CbcSha = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA", 49172, 12, 2, "AES", 256, 1, 12, 769);
				TlsEcdhAnonWith3desEdeCbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_3DES_EDE_CBC_SHA", 49175, 15, 2, "3DES", 192, 1, 12, 769);
				TlsEcdhAnonWithAes128CbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_AES_128_CBC_SHA", 49176, 15, 2, "AES", 128, 1, 12, 769);
				TlsEcdhAnonWithAes256CbcSha = new CipherSuite("TLS_ECDH_ANON_WITH_AES_256_CBC_SHA", 49177, 15, 2, "AES", 256, 1, 12, 769);
				TlsEcdheEcdsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256", 49187, 11, 3, "AES", 128, 1, 12, 771);
				TlsEcdheEcdsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384", 49188, 11, 4, "AES", 256, 2, 12, 771);
				TlsEcdhEcdsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256", 49189, 13, 3, "AES", 128, 1, 12, 771);
				TlsEcdhEcdsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384", 49190, 13, 4, "AES", 256, 2, 12, 771);
				TlsEcdheRsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256", 49191, 12, 3, "AES", 128, 1, 12, 771);
				TlsEcdheRsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384", 49192, 12, 4, "AES", 256, 2, 12, 771);
				TlsEcdhRsaWithAes128CbcSha256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256", 49193, 14, 3, "AES", 128, 1, 12, 771);
				TlsEcdhRsaWithAes256CbcSha384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384", 49194, 14, 4, "AES", 256, 2, 12, 771);
				TlsEcdheEcdsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256", 49195, 11, 3, "AES-GCM", 128, 1, 12, 771);
				TlsEcdheEcdsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384", 49196, 11, 4, "AES-GCM", 256, 2, 12, 771);
				TlsEcdhEcdsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256", 49197, 13, 3, "AES-GCM", 128, 1, 12, 771);
				TlsEcdhEcdsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384", 49198, 13, 4, "AES-GCM", 256, 2, 12, 771);
				TlsEcdheRsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256", 49199, 12, 3, "AES-GCM", 128, 1, 12, 771);
				TlsEcdheRsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384", 49200, 12, 4, "AES-GCM", 256, 2, 12, 771);
				TlsEcdhRsaWithAes128GcmSha256 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256", 49201, 14, 3, "AES-GCM", 128, 1, 12, 771);
				TlsEcdhRsaWithAes256GcmSha384 = new CipherSuite("TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384", 49202, 14, 4, "AES-GCM", 256, 2, 12, 771);
				// Registration list: every suite built above goes into suitesById. Its order has
				// no effect because the Hashtable is keyed by id; only defaultOrder sets
				// preference.
				CipherSuite[] allSuites = new CipherSuite[]{TlsAes256GcmSha384, TlsChacha20Poly1305Sha256, TlsAes128GcmSha256, TlsEcdheEcdsaWithAes256GcmSha384, TlsEcdheEcdsaWithAes128GcmSha256, TlsEcdheRsaWithAes128GcmSha256, TlsEcdheRsaWithAes256GcmSha384, TlsEcdhEcdsaWithAes256GcmSha384, TlsRsaWithAes256GcmSha384, TlsRsaWithAes128GcmSha256, TlsEcdhEcdsaWithAes128GcmSha256, TlsDheDssWithAes256GcmSha384, TlsDheRsaWithAes256GcmSha384, TlsEcdhRsaWithAes256GcmSha384, TlsEcdhRsaWithAes128GcmSha256, TlsDheRsaWithAes128GcmSha256, TlsDheDssWithAes128GcmSha256, TlsDhRsaWithAes128GcmSha256, TlsDhRsaWithAes256GcmSha384, TlsDhDssWithAes128GcmSha256, TlsDhDssWithAes256GcmSha384, TlsEcdheEcdsaWithAes256CbcSha384, TlsEcdheEcdsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes256CbcSha384, TlsDheDssWithAes256CbcSha256, TlsRsaWithAes256CbcSha256, TlsEcdheRsaWithAes256CbcSha384, TlsEcdhRsaWithAes256CbcSha384, TlsDheRsaWithAes256CbcSha256, TlsDheRsaWithAes128CbcSha256, TlsEcdheRsaWithAes128CbcSha256, TlsRsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes128CbcSha256, TlsEcdhRsaWithAes128CbcSha256, TlsDheDssWithAes128CbcSha256, TlsRsaWithAes256CbcSha, TlsEcdheEcdsaWithAes256CbcSha, TlsEcdheRsaWithAes256CbcSha, TlsEcdhEcdsaWithAes256CbcSha, TlsDheRsaWithAes256CbcSha, TlsEcdhRsaWithAes256CbcSha, TlsDheDssWithAes256CbcSha, TlsRsaWithAes128CbcSha, TlsEcdheRsaWithAes128CbcSha, TlsEcdheEcdsaWithAes128CbcSha, TlsEcdhEcdsaWithAes128CbcSha, TlsEcdhRsaWithAes128CbcSha, TlsDheRsaWithAes128CbcSha, TlsDheDssWithAes128CbcSha, TlsEcdheEcdsaWith3desEdeCbcSha, TlsEcdheRsaWith3desEdeCbcSha, TlsEcdhEcdsaWith3desEdeCbcSha, TlsEcdhRsaWith3desEdeCbcSha, TlsDheRsaWith3desEdeCbcSha, TlsDheDssWith3desEdeCbcSha, TlsRsaWith3desEdeCbcSha, TlsRsaWithDesCbcSha, TlsDheRsaWithDesCbcSha, TlsDheDssWithDesCbcSha, TlsRsaWithRc4128Md5, TlsRsaWithRc4128Sha, TlsDheDssExportWithDes40CbcSha, TlsDheRsaExportWithDes40CbcSha, TlsRsaExportWithDes40CbcSha, TlsDhAnonWithAes256GcmSha384, TlsDhAnonWithAes128GcmSha256, TlsDhAnonWithAes256CbcSha256, TlsEcdhAnonWithAes256CbcSha, TlsDhAnonWithAes256CbcSha, TlsDhAnonWithAes128CbcSha256, TlsEcdhAnonWithAes128CbcSha, TlsDhAnonWithAes128CbcSha, TlsEcdhAnonWith3desEdeCbcSha, TlsDhAnonWith3desEdeCbcSha, TlsDhAnonWithDesCbcSha, TlsDhAnonExportWithDes40CbcSha, TlsDhAnonWithRc4128Md5};
				
				// Preference order for defaultSuites, and so for GetSupportedIds with "*" and for
				// SelectSuite's whitelist. It leaves out the DHE_DSS, DH_RSA, DH_DSS, single-DES,
				// RC4, export and anonymous suites, so those are reachable only through an
				// explicit name list.
				CipherSuite[] defaultOrder = new CipherSuite[]{TlsAes256GcmSha384, TlsChacha20Poly1305Sha256, TlsAes128GcmSha256, TlsEcdheEcdsaWithAes256GcmSha384, TlsEcdheEcdsaWithAes128GcmSha256, TlsEcdheRsaWithAes128GcmSha256, TlsEcdheRsaWithAes256GcmSha384, TlsEcdhEcdsaWithAes256GcmSha384, TlsRsaWithAes256GcmSha384, TlsRsaWithAes128GcmSha256, TlsEcdhEcdsaWithAes128GcmSha256, TlsDheRsaWithAes256GcmSha384, TlsEcdhRsaWithAes256GcmSha384, TlsEcdhRsaWithAes128GcmSha256, TlsDheRsaWithAes128GcmSha256, TlsEcdheEcdsaWithAes256CbcSha384, TlsEcdheEcdsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes256CbcSha384, TlsRsaWithAes256CbcSha256, TlsEcdheRsaWithAes256CbcSha384, TlsEcdhRsaWithAes256CbcSha384, TlsDheRsaWithAes256CbcSha256, TlsDheRsaWithAes128CbcSha256, TlsEcdheRsaWithAes128CbcSha256, TlsRsaWithAes128CbcSha256, TlsEcdhEcdsaWithAes128CbcSha256, TlsEcdhRsaWithAes128CbcSha256, TlsRsaWithAes256CbcSha, TlsEcdheEcdsaWithAes256CbcSha, TlsEcdheRsaWithAes256CbcSha, TlsEcdhEcdsaWithAes256CbcSha, TlsDheRsaWithAes256CbcSha, TlsEcdhRsaWithAes256CbcSha, TlsRsaWithAes128CbcSha, TlsEcdheRsaWithAes128CbcSha, TlsEcdheEcdsaWithAes128CbcSha, TlsEcdhEcdsaWithAes128CbcSha, TlsEcdhRsaWithAes128CbcSha, TlsDheRsaWithAes128CbcSha, TlsEcdheEcdsaWith3desEdeCbcSha, TlsEcdheRsaWith3desEdeCbcSha, TlsEcdhEcdsaWith3desEdeCbcSha, TlsEcdhRsaWith3desEdeCbcSha, TlsDheRsaWith3desEdeCbcSha, TlsRsaWith3desEdeCbcSha};
				
				defaultSuites.Clear();
				suitesById.Clear();
				for (int i = 0; i < allSuites.Length; i++)
				{
					
					// The id is boxed as the key. FindById and SelectSuite also look up with a
					// boxed int, and boxed ints with equal values match.
					AddressResolver.k(suitesById, (System.Object) allSuites[i].GetSuiteId(), allSuites[i]);
				}
				
				// defaultSuites keeps defaultOrder's sequence. GetSupportedIds copies it and
				// IsDefaultSuite scans it.
				for (int i = 0; i < defaultOrder.Length; i++)
				{
					
					defaultSuites.Add((System.Object) defaultOrder[i]);
				}
			}
		}
		
		/// <summary>
		/// Convenience overload that fixes protocolVersion to 768.
		/// </summary>
		public CipherSuite(System.String name, int id, int keyExchange, int hashId, System.String cipherName, int keyBits, int exportLevel, int priority):this(name, id, keyExchange, hashId, cipherName, keyBits, exportLevel, priority, 768)
		{
		}
		
		/// <summary>
		/// Stores the parameters and gives the instance two new HmacHelper engines. No encryption
		/// key, IV, MAC key, PRF secret or appendedData is set, so each starts as null.
		/// </summary>
		public CipherSuite(System.String name, int id, int keyExchange, int hashId, System.String cipherName, int keyBits, int exportLevel, int priority, int protocolVersion)
		{
			{
				this.name = name;
				this.id = id;
				this.keyExchange = keyExchange;
				this.hashId = hashId;
				this.exportLevel = exportLevel;
				this.priority = priority;
				this.cipherName = cipherName;
				// Integer division drops any remainder; 40 bits gives 5 bytes. All sizes used here
				// are multiples of 8, so Clone's keySize * 8 gives back the original bit count.
				keySize = keyBits / 8;
				this.protocolVersion = protocolVersion;
				macEngine = new HmacHelper();
				cipherEngine = new HmacHelper();
			}
		}
		
		public System.String GetCipherName()
		{
			return cipherName;
		}
		
		/// <summary>
		/// Derived from the hash code through GetHmacName and HmacHelper.h. A hashId outside 1–4
		/// passes an empty name to h.
		/// </summary>
		public int GetMacLength()
		{
			return HmacHelper.h(GetHmacName(hashId));
		}
		
		/// <summary>
		/// Comes from HmacHelper.wx applied to cipherName, not from keySize. GetNonceLength divides
		/// this value by 8.
		/// </summary>
		public int GetKeyLength()
		{
			return HmacHelper.wx(cipherName);
		}
		
		public int GetKeySize()
		{
			return keySize;
		}
		
		/// <summary>
		/// For suites where IsDesBased holds (the four EXPORT_WITH_DES40 suites), the result is 8
		/// when cipherName is exactly "DES" and 16 otherwise. For every other suite it is the key
		/// size in bytes, for example 32 for AES-256 and 24 for 3DES.
		/// </summary>
		public int GetBlockSize()
		{
			if (IsDesBased())
			{
				return cipherName.Equals("DES")?8:16;
			}
			else
				return this.GetKeySize();
		}
		
		/// <summary>
		/// Ids 4865, 4866 and 4867 get a fixed 12. Every other suite gets GetKeyLength() / 8, using
		/// integer division.
		/// </summary>
		public int GetNonceLength()
		{
			if (id == 4865 || id == 4866 || id == 4867)
			{
				return 12;
			}
			else
				return GetKeyLength() / 8;
		}
		
		public int GetKeyExchange()
		{
			return this.keyExchange;
		}
		
		/// <summary>
		/// Groups key-exchange codes into labels: 1–2 RSA, 3–4 DH, 5–8 DH Ephemeral, 9–10 DH
		/// Anonymous, 11 and 12 the two ECDH Ephemeral forms, 13–14 ECDH, and 15 ECDH Anonymous.
		/// SelectSuite tests this label against "DH", which is what codes 3 and 4 (the DH_DSS and
		/// DH_RSA GCM suites) produce.
		/// </summary>
		public System.String GetKeyExchangeName()
		{
			switch (this.GetKeyExchange())
			{
				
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
				
			}
			// Any code outside 1–15 gives null, including the 0 of the three suites with ids
			// 4865–4867.
			return null;
		}
		
		/// <summary>
		/// Keeps references to the caller's arrays rather than copies. cipherEngine receives them
		/// only at the V calls in ProcessAeadRecord, Encrypt and Decrypt, so they must be set
		/// before the first of those.
		/// </summary>
		public void SetKeyMaterial(byte[] key, byte[] iv)
		{
			encryptionKey = key;
			initVector = iv;
		}
		
		public byte[] GetEncryptionKey()
		{
			return encryptionKey;
		}
		
		/// <summary>
		/// Keys macEngine with the HMAC name for this suite's hashId, then records the key for
		/// GetMacKey. ComputeMac relies on this having run, because no other code here keys
		/// macEngine.
		/// </summary>
		public void SetMacKey(byte[] key)
		{
			macEngine.L(GetHmacName(hashId), key);
			this.macKey = key;
		}
		
		/// <summary>
		/// Only stored for later retrieval; nothing in this class derives anything from it.
		/// </summary>
		public void SetPrfSecret(byte[] secret)
		{
			prfSecret = secret;
		}

		public byte[] GetPrfSecret()
		{
			return prfSecret;
		}


		/// <summary>
		/// 16 for AES-GCM and CHACHA20-POLY1305, 0 for every other cipher. ProcessAeadRecord passes
		/// the same 16 to K.
		/// </summary>
		public int GetTagLength()
		{
			return IsAeadCipher() ? 16 : 0;
		}

		public byte[] GetMacKey()
		{
			return this.macKey;
		}
		
		/// <summary>
		/// Exact, case-sensitive comparison with "RC4".
		/// </summary>
		public bool IsRc4()
		{
			return this.GetCipherName().Equals("RC4");
		}
		
		/// <summary>
		/// Only these two exact cipher names select the AEAD paths in ProcessAeadRecord, Encrypt,
		/// Decrypt and GetTagLength.
		/// </summary>
		public bool IsAeadCipher()
		{
			return this.GetCipherName().Equals("AES-GCM") || this.GetCipherName().Equals("CHACHA20-POLY1305");
		}
		
		/// <summary>
		/// The 48-byte table is chosen for hashId 1 and the 40-byte one for every other hashId, so
		/// the length follows the hash code, not the cipher.
		/// </summary>
		public byte[] GetInnerPad()
		{
			if (hashId == 1)
				return InnerPad;
			else
				return InnerPadShort;
		}
		
		public byte[] GetOuterPad()
		{
			if (hashId == 1)
				return OuterPad;
			else
				return OuterPadShort;
		}
		
		/// <summary>
		/// Names for hash codes 1–5; any other code gives null. Unlike GetHmacName, this one knows
		/// code 5.
		/// </summary>
		public System.String GetHashName()
		{
			switch (hashId)
			{
				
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
				
			}
			return null;
		}
		
		/// <summary>
		/// One of 768, 769, 771 or 772 for the suites built here.
		/// </summary>
		public int GetProtocolVersion()
		{
			return this.protocolVersion;
		}
		
		public int GetHashId()
		{
			return hashId;
		}
		
		/// <summary>
		/// Shared mapping used by GetMacLength, SetMacKey, ComputeHmac, ComputePHash and
		/// ComputePrf. Codes outside 1–4, including 5, give an empty string rather than null.
		/// </summary>
		public static System.String GetHmacName(int hashId)
		{
			switch (hashId)
			{
				
				case 1: 
					return "HMACMD5";
				
				case 2: 
					return "HMACSHA1";
				
				case 3: 
					return "HMACSHA256";
				
				case 4: 
					return "HMACSHA384";
				
			}
			return "";
		}
		
		/// <summary>
		/// Calls h, B and vv on this instance's macEngine in that order on every call, after
		/// SetMacKey has keyed it. The engine is a single field, so threads sharing one suite
		/// object share it too.
		/// </summary>
		public byte[] ComputeMac(byte[] data)
		{
			macEngine.h();
			macEngine.B(data, true);
			return macEngine.vv();
		}
		
		/// <summary>
		/// Prepares cipherEngine for one AEAD record and returns at once for other ciphers. A
		/// non-empty suffix selects the encrypt flag and is saved for Encrypt to append; a null or
		/// empty suffix selects the decrypt flag. Either way, K receives the nonce, the fixed 16
		/// that matches GetTagLength, and the additional data.
		/// </summary>
		public void ProcessAeadRecord(byte[] nonce, byte[] additionalData, byte[] suffix)
		{
			if (!IsAeadCipher())
				return ;
			if (suffix != null && suffix.Length != 0)
			{
				
				// V runs only while u() returns true, so the true flag reaches the engine only on
				// a call where that check passes.
				if (cipherEngine.u())
				{
					cipherEngine.V(cipherName, encryptionKey, initVector, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
				// Kept in a field rather than passed on, because Encrypt later reads it to build
				// the combined buffer.
				appendedData = suffix;
				cipherEngine.K(nonce, 16, additionalData);
			}
			else
			{
				
				// Same set-up check as above, with the decrypt flag false.
				if (cipherEngine.u())
				{
					cipherEngine.V(cipherName, encryptionKey, initVector, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
				}
				cipherEngine.K(nonce, 16, additionalData);
			}
		}
		
		/// <summary>
		/// Sets up the engine with the decrypt flag when u() returns true, then processes the whole
		/// array with d for AEAD ciphers or p for the rest.
		/// </summary>
		public byte[] Decrypt(byte[] data)
		{
			if (cipherEngine.u())
			{
				cipherEngine.V(cipherName, encryptionKey, initVector, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
			}
			if (IsAeadCipher())
			{
				return cipherEngine.d(data, 0, data.Length, true);
			}
			else
			{
				return cipherEngine.p(data, 0, data.Length, false);
			}
		}
		
		/// <summary>
		/// Counterpart of Decrypt: the set-up call passes true, and n or m handles the data.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			if (cipherEngine.u())
			{
				cipherEngine.V(cipherName, encryptionKey, initVector, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
			}
			if (IsAeadCipher())
			{
				// The AEAD input is the data followed by appendedData; 100 data bytes and a
				// 16-byte suffix give a 116-byte buffer for n. appendedData must have come from a
				// ProcessAeadRecord call with a non-empty suffix, otherwise reading its Length
				// throws on null.
				byte[] combined = new byte[data.Length + appendedData.Length];
				System.Array.Copy((System.Array) data, 0, (System.Array) combined, 0, data.Length);
				System.Array.Copy((System.Array) appendedData, 0, (System.Array) combined, data.Length, appendedData.Length);
				return cipherEngine.n(combined, 0, combined.Length, true);
			}
			else
			{
				return cipherEngine.m(data, 0, data.Length, false);
			}
		}
		
		public System.String GetSuiteName()
		{
			return name;
		}
		
		public int GetSuiteId()
		{
			return id;
		}
		
		/// <summary>
		/// Codes 9 and 10 (DH anonymous) and 15 (ECDH anonymous).
		/// </summary>
		public bool IsAnonymous()
		{
			return this.keyExchange == 9 || this.keyExchange == 10 || this.keyExchange == 15;
		}
		
		/// <summary>
		/// Codes whose certificate side is RSA: 1 and 2 (RSA), 4 (DH_RSA), 7 and 8 (DHE_RSA) and 12
		/// (ECDHE_RSA). The ECDH_RSA code 14 is not included; those suites reach SelectSuite's
		/// acceptance through IsEcdh instead.
		/// </summary>
		public bool IsRsaAuth()
		{
			return this.keyExchange == 1 || this.keyExchange == 2 || this.keyExchange == 4 || this.keyExchange == 7 || this.keyExchange == 8 || this.keyExchange == 12;
		}
		
		/// <summary>
		/// Codes 3 (DH_DSS), 5 (DHE_DSS) and 6 (the DHE_DSS export suite). SelectSuite uses it when
		/// the certificate's pM() is 2.
		/// </summary>
		public bool IsDhAuth()
		{
			return this.keyExchange == 3 || this.keyExchange == 5 || this.keyExchange == 6;
		}
		
		/// <summary>
		/// Tests key-exchange codes, not cipherName. It is true only for 2, 6, 8 and 10, which here
		/// are the four EXPORT_WITH_DES40 suites, so TLS_RSA_WITH_DES_CBC_SHA (code 1) gives false.
		/// GetSupportedIds and SelectSuite drop suites where this holds unless allowExport is set.
		/// </summary>
		public bool IsDesBased()
		{
			return this.keyExchange == 2 || this.keyExchange == 8 || this.keyExchange == 6 || this.keyExchange == 10;
		}
		
		/// <summary>
		/// True for codes 11 through 15, the union of the two predicates below.
		/// </summary>
		public bool IsEcdh()
		{
			return this.IsEcdheEphemeral() || IsEcdhStatic();
		}
		
		/// <summary>
		/// Codes 13, 14 and 15, so ECDH anonymous also counts as static here. SelectSuite handles
		/// code 15 earlier through IsAnonymous.
		/// </summary>
		public bool IsEcdhStatic()
		{
			return this.keyExchange == 13 || this.keyExchange == 14 || this.keyExchange == 15;
		}
		
		/// <summary>
		/// ECDHE_ECDSA (11) and ECDHE_RSA (12).
		/// </summary>
		public bool IsEcdheEphemeral()
		{
			return this.keyExchange == 11 || this.keyExchange == 12;
		}
		
		/// <summary>
		/// True as soon as TextHelper.TF holds for an entry against this suite's name. An empty
		/// array gives false.
		/// </summary>
		public bool MatchesAny(System.String[] names)
		{
			for (int i = 0; i < names.Length; i++)
			{
				
				if (TextHelper.TF(names[i], name))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns exportLevel only when the version is exactly 771, when its low 16 bits equal
		/// 65277, or when HelloParameters.i accepts those bits cast to Int16; otherwise it returns
		/// 0. The default unchecked cast wraps values above 32767, so 65277 reaches i as -259.
		/// </summary>
		public int GetExportLevel(int version)
		{
			if (version == 771 || HelloParameters.i((System.Int16) (version & 0xffff)) || (version & 0xffff) == 65277)
			{
				return this.exportLevel;
			}
			else
				return 0;
		}
		
		/// <summary>
		/// 0 or 12, as set by the static constructor. Apart from Clone, nothing in this class uses
		/// it.
		/// </summary>
		public int GetPriority()
		{
			return priority;
		}
		
		/// <summary>
		/// Maps a suite name to its id, or -1 when the name is unknown or, with restrict, not
		/// allowed. The allowed check upper-cases the name but FindByName compares exactly, so
		/// "tls_rsa_with_aes_256_cbc_sha" passes the check and still gives -1. Names must use the
		/// registry spelling, which mixes "ANON" and "anon".
		/// </summary>
		public static int GetIdByName(System.String suiteName, bool restrict)
		{
			if (restrict && !GetAllowedNames().Contains((System.Object) suiteName.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
			{
				return - 1;
			}
			else
			{
				// Only the id of the registry instance is read, so no clone is needed.
				CipherSuite suite = FindByName(suiteName);
				return suite == null?- 1:suite.id;
			}
		}
		
		/// <summary>
		/// Builds the ordered id list offered for negotiation. It starts from defaultSuites, or
		/// from the named suites when names has no "*". It then drops DES-export suites unless
		/// allowExport, drops suites above maxVersion and, when versionFlags is 12288, those below
		/// 772, and finally keeps only allowed names if restrictToAllowed. Example: "*", maxVersion
		/// 771, versionFlags not 12288 and restrictToAllowed false remove the three 772 suites and
		/// return the other 42 default ids.
		/// </summary>
		public static int[] GetSupportedIds(System.String names, int maxVersion, bool allowExport, int versionFlags, bool restrictToAllowed)
		{
			CertificateCollection suites = new CertificateCollection();
			
			int[] ids;
			// Copying into a new collection keeps the later RemoveAt calls from changing the
			// shared defaultSuites.
			for (int i = 0; i < defaultSuites.Count; i++)
				suites.Add(defaultSuites[i]);
			
			
			// A "*" anywhere keeps the default list and ignores every named entry. Otherwise the
			// named suites replace it in the caller's order, names FindByName cannot match are
			// skipped, and a name given twice yields its id twice.
			if (names.IndexOf("*", System.StringComparison.Ordinal) == - 1)
			{
				System.String[] nameList = TextHelper.r(names, ";", true);
				suites = new CertificateCollection();
				
				for (int i = 0; i < nameList.Length; i++)
				{
					CipherSuite found = FindByName(nameList[i]);
					if (found != null)
					{
						
						suites.Add((System.Object) found);
					}
				}
			}
			
			// Filtering into a fresh collection keeps the surviving suites in their existing
			// order.
			if (!allowExport)
			{
				CertificateCollection source = suites;
				suites = new CertificateCollection();
				
				for (int i = 0; i < source.Count; i++)
				{
					CipherSuite suite = (CipherSuite) source[i];
					if (!suite.IsDesBased())
						suites.Add((System.Object) suite);
				}
			}
			
			// Walks backwards so RemoveAt never shifts an entry not yet visited. A suite goes if
			// its protocolVersion exceeds maxVersion; otherwise, when versionFlags is exactly
			// 12288, it also goes unless its protocolVersion is at least 772.
			for (int i = suites.Count - 1; i >= 0; i--)
			{
				CipherSuite suite = (CipherSuite) suites[i];
				if (suite.protocolVersion > maxVersion)
				{
					suites.RemoveAt(i);
				}
				else if (versionFlags == 12288 && suite.protocolVersion < 772)
				{
					
					suites.RemoveAt(i);
				}
			}
			
			// Compares the exact registry name against the allowed list. Neither list holds the
			// CHACHA20 name or any anonymous suite's name, so those never survive this step.
			if (restrictToAllowed)
			{
				for (int i = suites.Count - 1; i >= 0; i--)
				{
					CipherSuite suite = (CipherSuite) suites[i];
					if (!GetAllowedNames().Contains((System.Object) suite.name))
					{
						
						suites.RemoveAt(i);
					}
				}
			}
			
			// The array keeps the list order, which is the preference order offered. If every
			// suite was filtered out, the array is empty.
			ids = new int[suites.Count];
			for (int i = 0; i < ids.Length; i++)
			{
				
				ids[i] = ((CipherSuite) suites[i]).id;
			}
			return ids;
		}
		
		/// <summary>
		/// Returns a fresh copy of the registered suite, so callers can set keys and use its
		/// engines without touching the shared instance or other callers. A null lookup result
		/// gives null.
		/// </summary>
		public static CipherSuite FindById(int suiteId)
		{
			CipherSuite suite = (CipherSuite) AddressResolver.s((System.Collections.IDictionary) suitesById, (System.Object) suiteId);
			
			// Clone copies only the fixed parameters, so the copy starts without keys, secrets or
			// engine state.
			if (suite != null)
				return suite.Clone();
			else
				return null;
		}
		
		/// <summary>
		/// Chooses a suite from the peer's offered ids, filtered by allowed names, the export and
		/// anonymous settings, and what the certificate can serve. Unlike FindById, it returns the
		/// shared registry instance, not a clone. It returns null when no offered id yields a
		/// usable candidate.
		/// </summary>
		public static CipherSuite SelectSuite(int[] offeredIds, CertificateData certificate, CertificateCollection supportedGroups, System.String allowedNames, bool allowAnonymous, bool allowExport, bool preferTls13, int maxVersion)
		{
			// A "*" means any suite in defaultSuites is acceptable. Without it, each suite must
			// match an entry of nameList through MatchesAny.
			bool allowAll = allowedNames.IndexOf("*", System.StringComparison.Ordinal) >= 0;
			System.String[] nameList = TextHelper.r(allowedNames, ";", true);
			CertificateCollection candidates = new CertificateCollection();
			// Stays -1 unless the certificate's pM() is 3 or 4; then it comes from the
			// certificate's ahi value through DheKeyExchange.E. While it is -1, hasCertGroup can
			// become true only if supportedGroups holds -1.
			int certGroup = - 1;
			if (certificate != null && certificate.pM() == 3)
			{
				certGroup = DheKeyExchange.E(((CertificateInfo) CertificateUtil.h(certificate)).ahi);
			}
			else if (certificate != null && certificate.pM() == 4)
			{
				certGroup = DheKeyExchange.E(((CertificateInfo) CertificateUtil.Q(certificate)).ahi);
			}
			bool hasEccGroup = false;
			bool hasCertGroup = false;
			int index = 0;
			int group;
			// Scans the peer's groups once. hasEccGroup becomes true if ClientHandshake.SI accepts
			// any group, and hasCertGroup if any group equals certGroup. Each element must be a
			// boxed int for the cast to succeed, and a null supportedGroups leaves both flags
			// false.
			for (; supportedGroups != null && index < supportedGroups.Count; index++)
			{
				group = (int) supportedGroups[index];
				
				if (ClientHandshake.SI(group))
					hasEccGroup = true;
				if (group == certGroup)
					hasCertGroup = true;
			}
			
			int i = 0;
			// Candidates are collected in the peer's offered order, so among acceptable suites the
			// peer's preference, not defaultSuites, decides.
			while (i < offeredIds.Length)
			{
				
				// Looked up directly rather than through FindById, so a candidate is the shared
				// instance. Ids the registry lacks, such as 52243, are left out by the null
				// branch.
				CipherSuite suite = (CipherSuite) AddressResolver.s((System.Collections.IDictionary) suitesById, (System.Object) offeredIds[i]);
				// The empty branches act as skips, tested in this order: lookup gave null, the
				// suite's label matches "DH" (static DH_RSA and DH_DSS), DES-export when not
				// allowed, a name not listed, and a non-default suite when "*" is used. Survivors
				// then meet the acceptance branches, and only the first matching branch decides.
				if (suite == null)
				{
				}
				else if (TextHelper.TF(suite.GetKeyExchangeName(), "DH"))
				{
				}
				else if (!allowExport && suite.IsDesBased())
				{
				}
				else if (!allowAll && !suite.MatchesAny(nameList))
				{
				}
				else if (allowAll && !IsDefaultSuite(suite.GetSuiteName()))
				{
				}
				else if (suite.IsAnonymous())
				{
					// Anonymous suites need no certificate and are accepted only when
					// allowAnonymous is set; they never reach the certificate branches.
					if (allowAnonymous)
						candidates.Add((System.Object) suite);
				}
				else if (certificate != null && preferTls13 && suite.protocolVersion == 772)
				{
					// The three suites built with 772 satisfy no key-exchange predicate, so this
					// is the only branch that can accept them. It needs a certificate and
					// preferTls13.
					candidates.Add((System.Object) suite);
				}
				else if (certificate != null && certificate.pM() == 1 && suite.IsRsaAuth())
				{
					// pM() value 1 pairs with RSA-side codes, and value 2 in the next branch pairs
					// with DSS-side codes.
					candidates.Add((System.Object) suite);
				}
				else if (certificate != null && certificate.pM() == 2 && suite.IsDhAuth())
				{
					candidates.Add((System.Object) suite);
				}
				else if (certificate != null && (certificate.pM() == 3 || certificate.pM() == 4) && suite.IsEcdh() && hasEccGroup)
				{
					
					// Because ! binds tighter than |, ephemeral ECDH suites are always added here,
					// while static ones also need the certificate's group among the peer's groups.
					// The non-short-circuit | gives the same result as || for these two bools.
					if (!suite.IsEcdhStatic() | hasCertGroup)
						candidates.Add((System.Object) suite);
				}
				i++;
			}
			
			if (candidates.Count > 0)
			{
				// With preferTls13, the first candidate built with 772, in the peer's order, wins.
				if (preferTls13)
				{
					for (int j = 0; j < candidates.Count; j++)
					{
						CipherSuite candidate = (CipherSuite) candidates[j];
						if (candidate.protocolVersion == 772)
							return candidate;
					}
				}
				// Otherwise, including when preferTls13 found no 772 candidate, the first
				// candidate whose protocolVersion is at most maxVersion wins. If none qualifies,
				// control falls through to null.
				for (int j = 0; j < candidates.Count; j++)
				{
					CipherSuite candidate = (CipherSuite) candidates[j];
					if (candidate.protocolVersion <= maxVersion)
						return candidate;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Appends the id, formatted by TextHelper.h, after "0x" in parentheses.
		/// </summary>
		public override System.String ToString()
		{
			
			return name + " (0x" + TextHelper.h((System.Int64) id, 2, false) + ")";

		}
		
		/// <summary>
		/// Rebuilds the suite through the nine-argument constructor, passing keySize * 8 back as
		/// bits. The copy gets new engines and none of the source's keys, IV, MAC key, PRF secret
		/// or appendedData.
		/// </summary>
		public CipherSuite Clone()
		{
			return new CipherSuite(name, id, this.keyExchange, hashId, cipherName, keySize * 8, this.exportLevel, priority, this.protocolVersion);
		}
		
		/// <summary>
		/// Linear scan of the registry using exact, case-sensitive String.Equals. The key
		/// enumeration order is not fixed, but registry names are distinct, so the result does not
		/// depend on it. It returns the shared instance.
		/// </summary>
		private static CipherSuite FindByName(System.String suiteName)
		{
			
			System.Collections.IEnumerator keys = AddressResolver.W(suitesById);
			while (keys.MoveNext())
			{
				
				// Each key is unboxed to int and looked up again to get its suite.
				int key = (System.Int32) keys.Current;
				CipherSuite suite = (CipherSuite) AddressResolver.s((System.Collections.IDictionary) suitesById, (System.Object) key);
				if (suiteName.Equals(suite.GetSuiteName()))
				{
					return suite;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Linear scan of defaultSuites using TextHelper.TF; only SelectSuite calls it, and only
		/// when "*" is given.
		/// </summary>
		private static bool IsDefaultSuite(System.String suiteName)
		{
			for (int i = 0; i < defaultSuites.Count; i++)
			{
				
				CipherSuite suite = (CipherSuite) defaultSuites[i];
				if (TextHelper.TF(suiteName, suite.GetSuiteName()))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// One-shot HMAC through HmacHelper.M with the name from GetHmacName; it uses no instance
		/// state.
		/// </summary>
		public static byte[] ComputeHmac(int hashId, byte[] key, byte[] data)
		{
			return HmacHelper.M(GetHmacName(hashId), key, data);
		}
		
		/// <summary>
		/// Expands secret and seed into length bytes over repeated HMAC rounds. Each round's block
		/// is built from the previous round's digest (empty in round 1), then the seed, then the
		/// round number as one byte. Digests collect in output until output.p() is no longer below
		/// length, and output.V(0, length) is returned. Any exception is rethrown as a TlsException
		/// built from the original.
		/// </summary>
		public static byte[] ComputePHash(int hashId, byte[] secret, byte[] seed, int length)
		{
			try
			{
				HmacHelper hmac = new HmacHelper();
				hmac.L(GetHmacName(hashId), secret);
				// rounds caps the loop at length, or at hmac.vy() when that is larger. The break
				// below ends the loop once output is long enough.
				int rounds = length;
				if (hmac.vy() > rounds)
				{
					rounds = hmac.vy();
				}
				// A zero or negative length is replaced by rounds. For example, length 0 with vy()
				// 32 makes both rounds and length 32.
				if (!(length > 0))
				{
					length = rounds;
				}
				
				ConnectionSettings output = new ConnectionSettings();
				byte[] previous = new byte[0];
				for (int round = 1; round <= rounds; round++)
				{
					ConnectionSettings block = new ConnectionSettings(previous);
                    block.n(seed);
					// round & 255 keeps the counter to one byte, so round 256 would write 0.
					// Counting starts at 1.
					block.l((byte) (round & 255));
					hmac.h();
					hmac.B(block.i(), true);
					byte[] digest = hmac.vv();
					output.n(digest);
					if (!(output.p() < length))
					{
						break;
					}
					// Only the latest digest feeds the next round's block.
					previous = digest;
				}
				return output.V(0, length);
			}
			catch (System.Exception ex)
			{
				// Callers see failures from the HMAC helper or the buffers only as TlsException,
				// which is given the original exception.
				throw new TlsException(ex);
			}
		}
		
		/// <summary>
		/// Feeds the buffer, in order: length through kM, the combined count of prefix and label
		/// bytes through r, prefix, label, the context length through r, and context. A 6-byte
		/// prefix and a 7-byte label are counted as 13. None of the three arrays may be null, since
		/// their Length is read.
		/// </summary>
		public static byte[] BuildSeed(byte[] label, int length, byte[] context, byte[] prefix)
		{
			ByteBuffer buffer = new ByteBuffer();
			buffer.kM(length);
			buffer.r(prefix.Length + label.Length);
			buffer.U(prefix);
			buffer.U(label);
			buffer.r(context.Length);
			buffer.U(context);
			return buffer.g();
		}
		
		/// <summary>
		/// Builds the seed with BuildSeed and expands it with ComputePHash, so the same length
		/// appears both inside the seed and as the output size.
		/// </summary>
		public static byte[] ComputeTlsPrf(int hashId, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] seed = BuildSeed(label, length, context, prefix);
			return ComputePHash(hashId, secret, seed, length);
		}
		
		/// <summary>
		/// Fixes the output length to HmacHelper.h of the hash's HMAC name, the same value
		/// GetMacLength gives for that hashId.
		/// </summary>
		public static byte[] ComputePrf(int hashId, byte[] secret, byte[] label, byte[] context, byte[] prefix)
		{
			return ComputeTlsPrf(hashId, secret, label, context, HmacHelper.h(GetHmacName(hashId)), prefix);
		}
		
		/// <summary>
		/// True for 49153–49177 and 49187–49202, the ECDH and ECDHE blocks of the name table. The
		/// SRP ids 49178–49186 between them give false, as do later ids such as the ARIA, CAMELLIA
		/// and CHACHA20 ECDHE suites.
		/// </summary>
		public static bool IsEccSuite(int suiteId)
		{
			return (suiteId >= 49153 && suiteId <= 49177) || (suiteId >= 49187 && suiteId <= 49202);
		}
		
		/// <summary>
		/// Stops at the first ECC id. An empty array gives false, and a null one throws on Length.
		/// </summary>
		public static bool ContainsEccSuite(int[] suiteIds)
		{
			for (int i = 0; i < suiteIds.Length; i++)
			{
				
				if (IsEccSuite(suiteIds[i]))
					return true;
			}
			return false;
		}
	}
}
