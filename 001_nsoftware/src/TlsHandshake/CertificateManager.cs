/*
 * Manages X.509 certificates and keys for one component instance. It keeps a current certificate,
 * a store selection and many options, exposes them as string configuration settings, and runs
 * operations that create, issue, import, export, list and validate certificates and CSRs.
 * Operations read shared fields such as storeType, storeContent, password, the algorithms and the
 * extension lists, so the setters or GetSettingAsync must run before the operation that needs
 * them. Store work uses native Windows stores when UsesNativeSecurityApi is true and managed store
 * classes otherwise. Results leave as exportedData, the certificate field, text collected in the
 * shared output writer, and events on the optional sink.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class CertificateManager : LicenseChecker, IProtocolHandler
	{
		/// <summary>
		/// Registry subkey whose child keys are listed as store names by
		/// EnumerateRegistryStoresAsync when the native API is not used.
		/// </summary>
		private const string RegistryCertificatesPath = "Software\\Microsoft\\SystemCertificates";
		/// <summary>
		/// Category attached to every message sent through LogInfoAsync.
		/// </summary>
		public const string InfoCategory = "Info";
		public const int DefaultKeySize = 2048;

		/// <summary>
		/// Only 1 or 2 pass SetKeyType, and ResetState restores 1; the value is handed to native
		/// key import in CreateKeyAsync and to ImportPrivateKey in ImportSignedCsrAsync.
		/// </summary>
		private int keyType;
		/// <summary>
		/// ResetState sets this to 65537; within this class it is only stored and returned.
		/// </summary>
		private int publicExponent;
		/// <summary>
		/// Selects how storeContent is read and which store class is used. The code treats 0 and 1
		/// as the user and machine system stores, 2 and 6 as file paths, 3 and 7 as in-memory
		/// content, 11 and 12 as PKCS#7, and 20 and 23 as PKCS#11.
		/// </summary>
		private int storeType;
		/// <summary>
		/// Passed together with validityDays to certificate creation, issuance and CSR signing, and
		/// written into their log lines.
		/// </summary>
		private int validityOffset;
		/// <summary>
		/// When true, CreateKeyAsync may overwrite an existing named key and adds 128 to the native
		/// import flags.
		/// </summary>
		private bool replaceKey;
		/// <summary>
		/// When true, ExportCertificateAsync re-encodes P7B, PFX and PKCS12 results after the
		/// export and before the file is written.
		/// </summary>
		private bool encodeExportedCert;
		/// <summary>
		/// A new writer is created at the start of each listing operation, and the Log*Async
		/// methods append one line per item, so two listings must not run at the same time on one
		/// instance.
		/// </summary>
		private StringWriter output;
		/// <summary>
		/// Optional; when null, events are skipped but listing lines are still written to output.
		/// </summary>
		private CertificateEventSink eventSink;
		/// <summary>
		/// Key usage bits for GenerateCsrAsync; only a value above zero adds the key usage
		/// extension to the request.
		/// </summary>
		private int requestUsageFlags;
		/// <summary>
		/// CreateCertificateAsync and IssueCertificateAsync set this to true for ED25519, ED448 and
		/// ECDSA_ algorithms and restore the saved value in a finally block.
		/// </summary>
		public bool UseInternalSecurityApi;
		/// <summary>
		/// When true, JWK exports add an x5c array built from the certificate chain.
		/// </summary>
		private bool jwkExportX5C;
		/// <summary>
		/// Created lazily the first time PKCS11DllPath is read or written; until then
		/// PKCS11ListSlots returns an empty string.
		/// </summary>
		private Pkcs11Provider pkcs11Provider;
		/// <summary>
		/// A value of 1 makes ListPkcs11SlotsAsync pass this instance as the provider's handler, so
		/// provider callbacks reach the forwarding IProtocolHandler methods below.
		/// </summary>
		private int pkcs11ListMode;
		/// <summary>
		/// Used only when exporting from a native store in ExportFromStore.
		/// </summary>
		private bool exportCertChain;
		/// <summary>
		/// Target of the explicit IProtocolHandler methods; while it is null their calls are
		/// dropped.
		/// </summary>
		private IProtocolHandler callback;

		/// <summary>
		/// Kept in a field so the delegate stays referenced while native store enumeration calls it
		/// back.
		/// </summary>
		private event NativeMethods.StoreEnumCallback storeEnumerated;

		/// <summary>
		/// True only when both LicenseChecker checks pass and the caller has not asked for the
		/// internal API; most store, key and TPM branches depend on it.
		/// </summary>
		internal bool UsesNativeSecurityApi () {return LicenseChecker._Q0H() && LicenseChecker._Asg && !UseInternalSecurityApi;}

		/// <summary>
		/// Needed before the native path of GetCurrentUserStoresAsync or
		/// GetLocalMachineStoresAsync, which hand storeEnumerated to the native enumerator.
		/// </summary>
		private void InitStoreEnumeration()
		{
			storeEnumerated = new NativeMethods.StoreEnumCallback(OnStoreEnumerated);
		}

		/// <summary>
		/// Starts with the native API allowed; the three-argument overload holds the setup.
		/// </summary>
		internal CertificateManager(object e, object o) : this(e, o, false)
		{
		}

		/// <summary>
		/// Current certificate, shared by almost every operation; assign it through SetCertificate
		/// so extensions stays in step with it.
		/// </summary>
		private Certificate2 certificate = new Certificate2();

		/// <summary>
		/// Extensions of the current certificate; GenerateCsrAsync copies them into the request,
		/// and creation uses them when customExtensions is empty.
		/// </summary>
		private ObjectList extensions = new ObjectList();
		/// <summary>
		/// Entries edited through the CertCustomExtension* settings, and through the usage,
		/// alt-name and constraint settings while no certificate is set; when non-empty this list
		/// replaces extensions for new certificates.
		/// </summary>
		private ObjectList customExtensions = new ObjectList();
		private int keyLength = 2048;
		/// <summary>
		/// Disposition passed to native store imports; DescribeImportAction maps the default 3 to
		/// its name for the log.
		/// </summary>
		private int importCertAction = 3;
		/// <summary>
		/// 99 means ParseCertificateAsync does not check the parsed format; any other value goes to
		/// CheckStoreType.
		/// </summary>
		private int importCertStoreType = 99;
		private int validityDays = 365;
		private string comment = "";
		private string issuerName = "";
		private string serialNumber = "";
		private string signatureAlgorithm = "SHA256";
		private string publicKeyAlgorithm = "";
		private string password = "";
		private string cryptoProvider = "Microsoft Base Cryptographic Provider v1.0";
		private string keyStorageProvider = "Microsoft Software Key Storage Provider";
		/// <summary>
		/// Meaning depends on storeType: a store name for system stores, a file path for types 2
		/// and 6, or the store bytes themselves for types 3 and 7.
		/// </summary>
		private byte[] storeContent = StringUtil._1wG("MY");
		/// <summary>
		/// Holds the result of the last WriteCertificateFileAsync or ExportCertificateAsync; the
		/// ExportedCert and SavedCert settings read it.
		/// </summary>
		private byte[] exportedData = LicenseChecker.Empty;
		/// <summary>
		/// May hold a name from the GetPbeOid table or a raw OID; every use passes it through
		/// GetPbeOid. ResetState can change the default.
		/// </summary>
		private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
		private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
		/// <summary>
		/// Semicolon-separated CA bundle paths handed to chain verification and to ChainValidator
		/// as the root path.
		/// </summary>
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		private string requestSubjectAltNames = "";
		private string requestExtendedKeyUsage = "";
		private string exportFormat = "PFX";
		/// <summary>
		/// Read through GetOutputFormat by WriteCertificateFileAsync; the CertificateOutputFormat
		/// setting stores it unvalidated.
		/// </summary>
		private string outputFormat = "PEM";
		private bool exportPrivateKey = true;
		/// <summary>
		/// Holds the key made by CreateKeyAsync, which clears the collection first, and the key
		/// named "CSRKey" that the CSRKey setting sets and GenerateCsrAsync uses.
		/// </summary>
		private CertificateCollection keys = new CertificateCollection();
		/// <summary>
		/// LogEntryAsync drops messages above this level; SaveContentAsync logs store bytes only at
		/// 3 or above.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// When true, passwords appear as "******" in log messages.
		/// </summary>
		private bool maskSensitiveData = true;
		private bool searchMachineStore = true;
		/// <summary>
		/// Passed to chain date checks and to the CRL and OCSP checks.
		/// </summary>
		private string validateTimePoint = "";
		private string pkcs11SlotId = "";
		private string tpmMigrationPassword = "";

		/// <summary>
		/// Takes the event sink as an untyped object; anything other than a CertificateEventSink
		/// leaves eventSink null.
		/// </summary>
		internal CertificateManager(object e, object o, bool useInternal) : base(o)
		{
			if (e is CertificateEventSink) {
				eventSink = (CertificateEventSink)e;
			}
			UseInternalSecurityApi = useInternal;

			// Only in this case does storeEnumerated get a delegate, which the native store
			// enumeration needs; ResetState then sets the rest of the defaults.
			if (!useInternal && LicenseChecker._Q0H()) InitStoreEnumeration();
			ResetState();
		}

		private string FormatBytes(byte[] e)
		{
			return StringUtil._FXI(StringUtil._k8I(8, e));
		}

		internal ObjectList GetCertificateExtensions()
		{
			return extensions;
		}
		internal Certificate2 GetCertificate()
		{
			return certificate;
		}
		/// <summary>
		/// A non-null certificate also replaces extensions with its own list; null leaves
		/// extensions unchanged.
		/// </summary>
		internal void SetCertificate(Certificate2 e)
		{
			certificate = e;
			if (e != null) extensions = e.GetExtensions();
		}
		internal void SetStoreType(int e)
		{
			storeType = e;
		}
		internal int GetStoreType()
		{
			return storeType;
		}
		/// <summary>
		/// e must not be null, since its Length is read here.
		/// </summary>
		internal void SetStoreContent(byte[] e)
		{
			SetStoreContentRange(e, 0, e.Length);
		}
		internal void SetStoreContentRange(byte[] e, int offset, int length)
		{
			storeContent = StringUtil._z0j(e, offset, length);
		}
		internal byte[] GetStoreContent()
		{
			return storeContent;
		}
		internal void SetPassword(string e)
		{
			password = e;
		}
		internal string GetPassword()
		{
			return password;
		}
		internal int GetValidityDays()
		{
			return validityDays;
		}
		internal void SetValidityDays(int e)
		{
			validityDays = e;
		}
		internal int GetKeyLength()
		{
			return keyLength;
		}
		internal void SetKeyLength(int e)
		{
			keyLength = e;
		}
		internal int GetKeyType()
		{
			return keyType;
		}
		/// <summary>
		/// Rejects every value except 1 and 2 with error 202 and leaves keyType unchanged.
		/// </summary>
		internal void SetKeyType(int e)
		{
			if ((e != 2) && (e != 1)) {
				throw new MailException(202, "KeyType must be either 1 or 2.");
			}
			keyType = e;
		}
		internal string GetCryptoProvider()
		{
			return cryptoProvider;
		}
		internal void SetCryptoProvider(string e)
		{
			cryptoProvider = e;
		}
		internal string GetKeyStorageProvider()
		{
			return keyStorageProvider;
		}
		internal void SetKeyStorageProvider(string e)
		{
			keyStorageProvider = e;
		}
		internal int GetPublicExponent()
		{
			return publicExponent;
		}
		internal void SetPublicExponent(int e)
		{
			publicExponent = e;
		}
		internal void SetIssuerName(string e)
		{
			if (e == null) e = "";
			issuerName = e;
		}
		/// <summary>
		/// null is turned into an empty string before _E7 is applied to it.
		/// </summary>
		internal void SetSerialNumber(string e)
		{
			if (e == null) e = "";
			serialNumber = StringUtil._E7(8, e);
		}
		internal void SetSignatureAlgorithm(string e)
		{
			if (e == null) e = "";
			signatureAlgorithm = e;
		}
		internal string GetSignatureAlgorithm()
		{
			return signatureAlgorithm;
		}
		internal void SetPublicKeyAlgorithm(string e)
		{
			if (e == null) e = "";
			publicKeyAlgorithm = e;
		}
		internal string GetPublicKeyAlgorithm()
		{
			return publicKeyAlgorithm;
		}
		internal string GetCaCertFilePaths()
		{
			return caCertFilePaths;
		}
		internal void SetCaCertFilePaths(string e)
		{
			caCertFilePaths = e;
		}
		internal string GetExportFormat()
		{
			return exportFormat;
		}
		internal void SetExportFormat(string e)
		{
			exportFormat = e;
		}
		internal bool GetExportPrivateKey()
		{
			return exportPrivateKey;
		}
		internal void SetExportPrivateKey(bool e)
		{
			exportPrivateKey = e;
		}
		internal byte[] GetExportedData()
		{
			return exportedData;
		}
		/// <summary>
		/// Reports the "OpenSSHPublicKey" value as "OpenSSH" and every other value as stored.
		/// </summary>
		internal string GetOutputFormat()
		{
			if (StringUtil._f4b(outputFormat, "OpenSSHPublicKey")) return "OpenSSH";
			return outputFormat;
		}
		internal void SetMaskSensitiveData(bool e)
		{
			maskSensitiveData = e;
		}
		internal bool GetMaskSensitiveData() { return maskSensitiveData; }

		/// <summary>
		/// Dispatcher for string settings. For each key, IsFlag selects a read that returns the
		/// current value; otherwise the value is stored and the method returns "". Keys guarded by
		/// "&amp;&amp; e.IsFlag()" are read-only: a write skips that branch and tests the later
		/// ones, reaching the base class when nothing matches.
		/// </summary>
		protected internal override async Task<string> GetSettingAsync(ConfigEntry e)
		{
			int value;
			if (e.KeyEquals ("CertValidityTime")) {
				if (e.IsFlag()) {
					value = GetValidityDays();
					return (value).ToString();
				}
				SetValidityDays(e.GetInt());
			}
			else if (e.KeyEquals ("CertValidityOffset")) {
				if (e.IsFlag()) {
					return (validityOffset).ToString();
				}
				validityOffset = e.GetInt();
			}
			else if (e.KeyEquals ("CertKeyLength")) {
				if (e.IsFlag()) {
					value = GetKeyLength();
					return (value).ToString();
				}
				SetKeyLength(e.GetInt());
			}
			else if (e.KeyEquals ("CertIssuerCertURL") && e.IsFlag()) {
				if (GetCertificate() == null) {
					return "";
				}
				ObjectList authorityInfo = GetCertificate().GetAuthorityInfo();
				// The list alternates method OID and AccessDescription, so i steps by 2 and the
				// description sits at i+1; for [oid, desc, oid, desc] it checks 0 and 2.
				for (int i = 0; i < authorityInfo._JjJ(); i += 2) {
					if (authorityInfo._g5C(i).Equals("1.3.6.1.5.5.7.48.2")) {
						string url = ((AccessDescription)authorityInfo._g5C(i+1))._E7F;
						if (url != null) {
							return url;
						}
					}
				}
				return "";
			}
			else if (e.KeyEquals ("CSP")) {
				if (e.IsFlag()) {
					return GetCryptoProvider();
				}
				SetCryptoProvider(e.GetValue());
			}
			else if (e.KeyEquals ("KSP")) {
				if (e.IsFlag()) {
					return GetKeyStorageProvider();
				}
				SetKeyStorageProvider(e.GetValue());
			}
			else if (e.KeyEquals ("CertKeyType")) {
				if (e.IsFlag()) {
					value = GetKeyType();
					return (value).ToString();
				}
				SetKeyType(e.GetInt());
			}
			else if (e.KeyEquals ("CertFriendlyName")) {
				if (e.IsFlag() && certificate != null) {
					return certificate.GetNotBefore();
				}
			}
			else if (e.KeyEquals ("CertificateOutputFormat")) {
				if (e.IsFlag()) {
					return outputFormat;
				}
				outputFormat = e.GetRawValue();
			}
			else if (e.KeyEquals ("ExportFormat")) {
				if (e.IsFlag()) {
					return exportFormat;
				}
				exportFormat = e.GetRawValue();
				// Choosing a new export format turns private key export back on.
				exportPrivateKey = true;
			}
			else if (e.KeyEquals ("CertComment")) {
				if (e.IsFlag()) {
					return comment;
				}
				comment = e.GetValue();
			}
			else if (e.KeyEquals ("ImportCertAction")) {
				if (e.IsFlag()) {
					value = importCertAction;
					return (value).ToString();
				}
				importCertAction = e.GetInt();
			}
			else if (e.KeyEquals ("CertSignatureAlgorithm")) {
				if (e.IsFlag()) {
					return GetSignatureAlgorithm();
				}
				SetSignatureAlgorithm(e.GetValue());
			}
			else if (e.KeyEquals ("CertPublicKeyAlgorithm")) {
				if (e.IsFlag()) {
					return GetPublicKeyAlgorithm();
				}
				SetPublicKeyAlgorithm(e.GetValue());
			}
			else if (e.KeyEquals ("ReplaceKey")) {
				if (e.IsFlag()) {
					return (replaceKey).ToString();
				}
				replaceKey = e.GetBool();
			}
			else if (e.KeyEquals ("KeyFormat")) {
				if (e.IsFlag()) {
					// CertificateHelper.Counter is static, so this setting is shared by every
					// instance.
					value = CertificateHelper.Counter;
					return (value).ToString();
				}
				CertificateHelper.Counter = e.GetInt();
			}
			else if (e.KeyEquals ("RequestSubjectAltNames")) {
				if (e.IsFlag()) {
					return requestSubjectAltNames;
				}
				requestSubjectAltNames = e.GetRawValue();
			}
			else if (e.KeyEquals ("RequestUsageFlags")) {
				if (e.IsFlag()) {
					return (requestUsageFlags).ToString();
				}
				requestUsageFlags = e.GetInt();
			}
			else if (e.KeyEquals ("RequestExtendedKeyUsage")) {
				if (e.IsFlag()) {
					return requestExtendedKeyUsage;
				}
				requestExtendedKeyUsage = e.GetRawValue();
			}
			else if (e.KeyEquals ("CertUsageFlags")) {
				// Reads key usage from the certificate when there is one, otherwise from the
				// pending custom extensions.
				if (e.IsFlag()) {
					byte[] extension = certificate != null ? certificate.GetExtension("2.5.29.15") : FindCustomExtension("2.5.29.15");
					int flags = CertificateHelper.ComputeKeyUsageFlags(extension);
					return (flags).ToString();
				}
				// The certificate is marked as new for the duration of the change and its earlier
				// state is restored in finally, even when the setter throws.
				if (certificate != null) {
					bool wasNew = certificate.IsNewCertificate();
					try {
						certificate.SetIsNewCertificate(true);
						certificate.SetKeyUsageFlags(e.GetInt());
					}
					finally {
						certificate.SetIsNewCertificate(wasNew);
					}
				} else {
					byte[] encoded = null;
					int flags = e.GetInt();
					// Flags of 0 leave encoded null, which makes SetCustomExtension remove any
					// pending key usage entry.
					if (flags != 0) {
						KeyUsageEncoder encoder = new KeyUsageEncoder();
						encoder._aeh = StringUtil._VTg(flags, 2);
						encoded = encoder._PTH();
					}
					SetCustomExtension("2.5.29.15", encoded);
				}
			}
			else if (e.KeyEquals ("CertUsage")) {
				if (e.IsFlag()) {
					byte[] extension = certificate != null ? certificate.GetExtension("2.5.29.15") : FindCustomExtension("2.5.29.15");
					return CertificateHelper.FormatPurposeFlags(CertificateHelper.ComputeKeyUsageFlags(extension));
				}
				if (certificate != null) {
					bool wasNew = certificate.IsNewCertificate();
					try {
						certificate.SetIsNewCertificate(true);
						certificate.SetKeyUsage(e.GetValue());
					}
					finally {
						certificate.SetIsNewCertificate(wasNew);
					}
				} else {
					byte[] encoded = null;
					int flags = e.GetInt();
					if (flags != 0) {
						KeyUsageEncoder encoder = new KeyUsageEncoder();
						encoder._aeh = StringUtil._VTg(flags, 2);
						encoded = encoder._PTH();
					}
					SetCustomExtension("2.5.29.15", encoded);
				}
			}
			else if (e.KeyEquals ("SubjectAltNames") || e.KeyEquals ("CertSubjectAltNames")) {
				if (e.IsFlag()) {
					byte[] extension = certificate != null ? certificate.GetExtension("2.5.29.17") : FindCustomExtension("2.5.29.17");
					return extension == null?"":CertificateHelper.FormatSubjectAltNames(extension);
				}
				if (certificate != null) {
					bool wasNew = certificate.IsNewCertificate();
					try {
						certificate.SetIsNewCertificate(true);
						certificate.SetAltNames(e.GetValue());
					}
					finally {
						certificate.SetIsNewCertificate(wasNew);
					}
				} else {
					// An empty value yields null, which removes the pending entry.
					byte[] encoded = StringUtil._Hch(e.GetValue()) ? null : CertificateHelper.ParseSubjectAltNames(e.GetValue())._PTH();
					SetCustomExtension("2.5.29.17", encoded);
				}
			}
			else if (e.KeyEquals ("CertExtendedKeyUsage")) {
				if (e.IsFlag()) {
					byte[] extension = certificate != null ? certificate.GetExtension("2.5.29.37") : FindCustomExtension("2.5.29.37");
					return CertificateHelper.FormatKeyPurposes(extension);
				}
				if (certificate != null) {
					bool wasNew = certificate.IsNewCertificate();
					try {
						certificate.SetIsNewCertificate(true);
						certificate.SetPolicies(e.GetValue());
					}
					finally {
						certificate.SetIsNewCertificate(wasNew);
					}
				} else {
					// An empty value removes the pending extended key usage entry.
					byte[] encoded = StringUtil._Hch(e.GetValue()) ? null : CertificateHelper.EncodeKeyPurposes(e.GetValue());
					SetCustomExtension("2.5.29.37", encoded);
				}
			}
			else if (e.KeyEquals ("BasicConstraints")) {
				if (e.IsFlag()) {
					byte[] extension = certificate != null ? certificate.GetExtension("2.5.29.19") : FindCustomExtension("2.5.29.19");
					if (extension != null) {
						return StringUtil._uxe(extension) ?? "";
					}
					return "";
				}
				if (certificate != null) {
					bool wasNew = certificate.IsNewCertificate();
					try {
						certificate.SetIsNewCertificate(true);
						// The raw value is converted with _58C and stored as the extension bytes.
						byte[] encoded = StringUtil._58C(e.GetRawValue());
						certificate.SetExtension("2.5.29.19", encoded);
					}
					finally {
						certificate.SetIsNewCertificate(wasNew);
					}
				} else {
					byte[] encoded = StringUtil._58C(e.GetRawValue());
					SetCustomExtension("2.5.29.19", encoded);
				}
			}
			else if (e.KeyEquals ("CertIsGenerated") && e.IsFlag()) {
				bool generated = certificate != null && certificate.HasPrivateKeyHandle();
				return generated.ToString();
			}
			else if (e.KeyEquals ("ExportedCert")) {
				// Answers both reads and writes; when _eUG is true for exportedData, the bytes
				// first pass through _k8I(8, ...).
				return StringUtil._PQG(StringUtil._eUG(exportedData) ? StringUtil._k8I(8, exportedData) : exportedData);
			}
			else if (e.KeyEquals ("SavedCert") && e.IsFlag()) {
				return StringUtil._PQG(StringUtil._eUG(exportedData) ? StringUtil._k8I(8, exportedData) : exportedData);
			}
			else if (e.KeyEquals ("JWKAlgorithm")) {
				// JWK properties are kept in the certificate's store properties under prefixed
				// keys, which ExportCertificateAsync later strips; writing requires a certificate
				// and throws 202 otherwise.
				if (e.IsFlag()) {
					if (certificate == null) return "";
					return (string)NetworkHelpers.SyncGet(certificate.GetStoreProperties(), "JWK_2_alg");
				} else {
					if (certificate == null)
					{
						throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
					}
					NetworkHelpers.SyncSet(certificate.GetStoreProperties(), "JWK_2_alg", e.GetRawValue());
				}
			}
			else if (e.KeyEquals ("JWKKeyId")) {
				if (e.IsFlag()) {
					if (certificate == null) return "";
					return (string)NetworkHelpers.SyncGet(certificate.GetStoreProperties(), "JWK_2_kid");
				} else {
					if (certificate == null)
					{
						throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
					}
					NetworkHelpers.SyncSet(certificate.GetStoreProperties(), "JWK_2_kid", e.GetRawValue());
				}
			}
			else if (e.KeyEquals ("JWKKeyOps")) {
				if (e.IsFlag()) {
					if (certificate == null) return "";
					return (string)NetworkHelpers.SyncGet(certificate.GetStoreProperties(), "JWK_1_key_ops");
				} else {
					if (certificate == null)
					{
						throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
					}
					NetworkHelpers.SyncSet(certificate.GetStoreProperties(), "JWK_1_key_ops", e.GetRawValue());
				}
			}
			else if (e.KeyEquals ("JWKUse")) {
				if (e.IsFlag()) {
					if (certificate == null) return "";
					return (string)NetworkHelpers.SyncGet(certificate.GetStoreProperties(), "JWK_2_use");
				} else {
					if (certificate == null)
					{
						throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
					}
					NetworkHelpers.SyncSet(certificate.GetStoreProperties(), "JWK_2_use", e.GetRawValue());
				}
			}
			else if (e.KeyEquals ("JWKExportX5C")) {
				if (e.IsFlag()) {
					return jwkExportX5C.ToString();
				}
				jwkExportX5C = e.GetBool();
			}
			else if (e.KeyEquals ("CACertFilePaths")) {
				if (e.IsFlag()) {
					return caCertFilePaths;
				}
				caCertFilePaths = e.GetRawValue();
			}
			else if (e.KeyEquals ("ImportCertFormat") && e.IsFlag()) {
				return "";
			}
			else if (e.KeyEquals("CSRKey")) {
				// Reading returns the stored key exported as PKCS#8, or "" when none is set.
				if (e.IsFlag()) {
					KeyMaterial2 csrKey = keys.FindKey("CSRKey");
					return csrKey == null ? "" : CertificateHelper.ExportPkcs8(csrKey);
				} else {
					KeyMaterial2 newKey = new KeyMaterial2();
					try {
						// Any parse failure is reported as error 202 with the original message
						// appended.
						CertificateHelper.LoadPemKey(newKey, e.GetRawValue());
					} catch (Exception ex) {
						throw new MailException(202, "Invalid key: " + MailException.GetMessage(ex));
					}
					// A key without a private part is rejected, so GenerateCsrAsync can always
					// sign with the stored key.
					if (!newKey._5bJ()) {
						throw new MailException(202, "Invalid key. Private key is required.");
					}
					// The old entry is removed first so only one key is named "CSRKey".
					keys.RemoveKey("CSRKey");
					newKey._igE("CSRKey");
					keys.AddKey(newKey);
				}
			}
			else if (e.KeyEquals ("CreatedKey")) {
				// Returns "" until a key with a private part exists, for example after
				// CreateKeyAsync.
				if (!keys.HasPrivateKey()) {
					return "";
				}
				if (e.IsFlag()) {
					// Gives the encrypted export (password "" on read, the supplied value
					// otherwise) and the plain export, separated by CRLF.
					return (CertificateHelper.ExportPkcs8Encrypted(keys.GetActiveKey(), "")+"\r\n"+CertificateHelper.ExportPkcs8Plain(keys.GetActiveKey()));
				} else {
					return (CertificateHelper.ExportPkcs8Encrypted(keys.GetActiveKey(), e.GetRawValue())+"\r\n"+CertificateHelper.ExportPkcs8Plain(keys.GetActiveKey()));
				}
			}
			else if (e.KeyEquals("LogLevel")) {
				if (e.IsFlag()) {
					return (logLevel).ToString();
				}
				logLevel = e.GetInt();
			}
			else if (e.KeyEquals("EncodeExportedCert")) {
				if (e.IsFlag()) {
					return (encodeExportedCert).ToString();
				}
				encodeExportedCert = e.GetBool();
			}
			else if (e.KeyEquals("ImportCertStoreType")) {
				if (e.IsFlag()) {
					return (importCertStoreType).ToString();
				}
				importCertStoreType = e.GetInt();
			}
			else if (e.KeyEquals("CertCustomExtensionCount")) {
				if (e.IsFlag()) {
					value = customExtensions._JjJ();
					return (value).ToString();
				}
				customExtensions.Clear();
				for (int i = 0; i < e.GetInt(); i++) {
					customExtensions.Add(new NamedBlob());
				}
			}
			else if (e.KeyEquals("CertCustomExtensionCritical")) {
				// Indexes at or past the count fail with 202.
				if (e.GetIndex() >= customExtensions._JjJ()) {
					throw new MailException(202, "Index out of Extensions boundary");
				}
				NamedBlob extension = (NamedBlob)customExtensions._g5C(e.GetIndex());
				if (e.IsFlag()) {
					bool critical = extension.IsFlagged();
					return (critical).ToString();
				}
				extension.SetFlagged(e.GetBool());
			}
			else if (e.KeyEquals("CertCustomExtensionOID")) {
				if (e.GetIndex() >= customExtensions._JjJ()) {
					throw new MailException(202, "Index out of Extensions boundary");
				}
				NamedBlob extension = (NamedBlob)customExtensions._g5C(e.GetIndex());
				if (e.IsFlag()) {
					return extension.GetName12();
				}
				extension.SetName(e.GetRawValue());
			}
			else if (e.KeyEquals("CertCustomExtensionValue")) {
				if (e.GetIndex() >= customExtensions._JjJ()) {
					throw new MailException(202, "Index out of Extensions boundary");
				}
				NamedBlob extension = (NamedBlob)customExtensions._g5C(e.GetIndex());
				if (e.IsFlag()) {
					return StringUtil._uxe(extension.GetData());
				}
				// The stored bytes come from _58C applied to the raw setting value.
				extension.SetData(StringUtil._58C(e.GetRawValue()));
			}
			else if (e.KeyEquals("X509Algorithm") && e.IsFlag()) {
				if (certificate != null) {
					return certificate.GetCommonName();
				}
			}
			else if (e.KeyEquals("X509SignatureAlgorithm") && e.IsFlag()) {
				if (certificate != null) {
					return certificate.GetOrganization();
				}
			}
			else if (e.KeyEquals("SearchMachineStore")) {
				if (e.IsFlag()) {
					return (searchMachineStore).ToString();
				}
				searchMachineStore = e.GetBool();
			}
			else if (LicenseChecker._Q0H() && e.KeyEquals("PKCS11DllPath")) {
				if (pkcs11Provider == null) pkcs11Provider = new Pkcs11Provider(null, _pMe);
				if (e.IsFlag()) {
					return pkcs11Provider.GetDllPath();
				}
				pkcs11Provider.SetDllPath(e.GetRawValue());
			}
			else if (LicenseChecker._Q0H() && e.KeyEquals("PKCS11ListSlots")) {
				if (pkcs11Provider == null) return "";
				// Each slot becomes one CRLF-terminated line
				// "number;vendor;location;online;model;label;serial".
				pkcs11Provider._iyb();
				string slots = "";
				List<NetworkDevice> slotList = pkcs11Provider.GetSlots();
				for (int i = 0; i < slotList.Count; i++) {
					NetworkDevice slot = slotList[i];
					slots += slot.Number.ToString() + ";" + slot.Vendor + ";" + slot.Location + ";" + slot.IsOnline.ToString() + ";" + slot.Model + ";" + slot.Label + ";" + slot.SerialNumber + "\r\n";
				}
				return slots;
			}
			else if (LicenseChecker._Q0H() && e.KeyEquals("PKCS11ParseStore")) {
				// The raw value is split on ";": info[0] goes through _58C and info[1] is the
				// password; fewer than two parts throws IndexOutOfRangeException. The result is
				// "dllPath;slotId".
				string[] info = StringUtil._Ptj(e.GetRawValue(), ";");
				Certificate2 parsed = new Certificate2(20, StringUtil._58C(info[0]), info[1], "*");
				string dll = (string)NetworkHelpers.SyncGet(parsed.GetStoreProperties(), "PKCS11_DLL_PATH");
				int slotId = (int)NetworkHelpers.SyncGet(parsed.GetStoreProperties(), "PKCS11_SLOT_ID");
				return dll + ";" + slotId.ToString();
			}
			else if (LicenseChecker._Q0H() && e.KeyEquals("PKCS11SlotId")) {
				if (e.IsFlag()) {
					return pkcs11SlotId;
				}
				pkcs11SlotId = e.GetRawValue();
			}
			else if (LicenseChecker._Q0H() && e.KeyEquals("PKCS11ListMode")) {
				if (e.IsFlag()) {
					return (pkcs11ListMode).ToString();
				}
				pkcs11ListMode = e.GetInt();
			}
			else if (e.KeyEquals("HasOCSP") && e.IsFlag()) {
				// Reports whether the certificate carries a non-empty authority info access
				// extension.
				bool present = certificate == null;
				if (certificate != null) {
					byte[] extension = certificate.GetExtension("1.3.6.1.5.5.7.1.1");
					present = extension != null && extension.Length != 0;
				}
				return present.ToString();
			}
			else if (e.KeyEquals("HasCRL") && e.IsFlag()) {
				// Reports whether the certificate carries a non-empty CRL distribution points
				// extension.
				bool present = certificate == null;
				if (certificate != null) {
					byte[] extension = certificate.GetExtension("2.5.29.31");
					present = extension != null && extension.Length != 0;
				}
				return present.ToString();
			}
			else if (e.KeyEquals("CheckOCSP")) {
				await CheckOcspStatusAsync();
			}
			else if (e.KeyEquals("CheckCRL")) {
				await CheckCrlStatusAsync();
			}
			else if (e.KeyEquals("CertValidateTimePoint")) {
				if (e.IsFlag()) {
					return validateTimePoint;
				}
				validateTimePoint = e.GetRawValue();
			}
			else if (e.KeyEquals("PFXKeyEncryptionAlgorithm")) {
				if (e.IsFlag()) {
					return pfxKeyEncryptionAlgorithm;
				}
				else {
					// While LicenseChecker._8vh is set, PBES1 choices are refused, given either as
					// a name or as an OID, since IsPbes1Algorithm maps names first.
					if (LicenseChecker._8vh && IsPbes1Algorithm(e.GetRawValue()))
					{
						throw new MailException(9999, "PBES1 Algorithm " + e.GetRawValue() + " is not supported in FIPS mode.");
					}
					pfxKeyEncryptionAlgorithm = e.GetRawValue();
				}
			}
			else if (e.KeyEquals("PFXCertEncryptionAlgorithm")) {
				if (e.IsFlag()) {
					return pfxCertEncryptionAlgorithm;
				}
				else {
					if (LicenseChecker._8vh && IsPbes1Algorithm(e.GetRawValue()))
					{
						throw new MailException(9999, "PBES1 Algorithm " + e.GetRawValue() + " is not supported in FIPS mode.");
					}
					pfxCertEncryptionAlgorithm = e.GetRawValue();
				}
			}
			else if (e.KeyEquals("TPMMigrationPassword")) {
				if (e.IsFlag()) {
					return tpmMigrationPassword;
				}
				else {
					tpmMigrationPassword = e.GetRawValue();
				}
			}
			else if (e.KeyEquals("MaskSensitiveData") || e.KeyEquals ("MaskSensitive")) {
				if (e.IsFlag()) {
					bool masked = GetMaskSensitiveData();
					return masked.ToString();
				}
				SetMaskSensitiveData(e.GetBool());
			}
			else if (e.KeyEquals("ExportCertChain")) {
				if (e.IsFlag()) {
					return exportCertChain.ToString();
				}
				exportCertChain = e.GetBool();
			} else {
				return await base.GetSettingAsync(e);
			}
			return "";
		}

		internal async Task AssignCertificateAsync(string e)
		{
			// The string is parsed into a new certificate, whose extensions become the current
			// list.
			SetCertificate(new Certificate2(e));
		}

		/// <summary>
		/// Exports the current certificate in the output format into exportedData, then writes it
		/// to path e unless e is empty. JWK output carries the certificate's store properties, a
		/// non-empty comment is added as an attribute, and P7B takes the chain as PKCS#7.
		/// </summary>
		internal async Task WriteCertificateFileAsync(string e)
		{
			if (certificate == null) {
				throw new MailException(272, "A certificate must be specified prior to this operation.");
			}
			string format = GetOutputFormat();
			Hashtable attributes = new Hashtable();
			if (StringUtil._f4b("JWK", format)) {
				NetworkHelpers.SyncSet(attributes, "CertAttrs", certificate.GetStoreProperties());
			}
			if (comment.Length > 0) {
				NetworkHelpers.SyncSet(attributes, "Comment", comment);
			}
			try {
				if (StringUtil._f4b("P7B", format))
					exportedData = certificate.GetChainPkcs7();
				else
					exportedData = CertificateHelper.ExportKeyFormat(certificate.ExportCertificateBuilder(), format, false, "", attributes, GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
			} catch (MailException ex) {
				// Error 292 from the exporter is reported as 202 naming the requested format;
				// other errors are rethrown unchanged.
				if (ex.GetErrorCode() == 292) {
					throw new MailException(202, string.Format("CertificateOutputFormat \"{0}\" not supported.", outputFormat));
				}
				throw;
			}
			// An empty path still leaves the result in exportedData.
			if (StringUtil._Hch(e)) return;

			FileWriteAdapter writer = null;
			try {
				try {
					writer = new FileWriteAdapter(e);
					await writer.WriteAsync(exportedData, 0, exportedData.Length);
				} catch (MailException) {
					if (writer == null) {
						throw new MailException(303, "Cannot open certificate file.");
					}
					throw new MailException(305, "Cannot read from certificate file.");
				}
			} finally {
				// The writer is closed whether or not the write succeeded.
				if (writer != null) writer.Close();
			}
		}

		/// <summary>
		/// Creates a certificate for subject e with serial o and makes it current. Extensions come
		/// from the custom list when it is non-empty and otherwise from the current certificate.
		/// The result goes into a system store for types 0 and 1 or through WriteCreatedCertificate
		/// for the others, and is then reloaded from storeContent, so that step must finish first.
		/// </summary>
		internal async Task CreateCertificateAsync(string e, int o)
		{
			bool savedInternal = UseInternalSecurityApi;
			string algorithm = publicKeyAlgorithm.ToUpper();
			// TPM key storage needs the native API; ED25519, ED448 and ECDSA_ keys force the
			// internal API instead.
			if (keyStorageProvider.Equals("Microsoft Platform Crypto Provider")) {
				if (!UsesNativeSecurityApi()) {
					throw new MailException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
				}
			} else if (algorithm.Equals("ED25519") || algorithm.Equals("ED448") || algorithm.StartsWith("ECDSA_", StringComparison.Ordinal)) {
				UseInternalSecurityApi = true;
			}
			try {
				// Passed to the reloaded Certificate2 so it uses the same API choice as the
				// creation, for example "UseInternalSecurityAPI=True".
				string settings = "UseInternalSecurityAPI=" + UseInternalSecurityApi.ToString();
				await LogInfoAsync("Creating certificate:\n\tSubject: " + e + "\n\tSerial Number: " + o.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityDays.ToString() + "\n\tIssuer: null\n\tCSP: " + cryptoProvider + "\n\tKSP: " + keyStorageProvider + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
				// Only store types 0, 1, 2, 3, 6 and 7 can hold a created certificate; the others
				// fail with 702.
				if (storeType != 0 && storeType != 1 && storeType != 2 && storeType != 3 && storeType != 6 && storeType != 7) {
					throw new MailException(702, "Functionality not available");
				}
				await LogInfoAsync("Creating PFX certificate and setting it to the Certificate property.");
				ConnectionSettings2 source = certificate == null ? null : certificate.GetCertificate();
				ObjectList certExtensions = customExtensions._JjJ() > 0 ? customExtensions : GetCertificateExtensions();
				// No issuer certificate is passed here, unlike IssueCertificateAsync, which passes
				// the current certificate.
				byte[] data = CertificateHelper.ConvertKeyData(e, o, password, validityOffset, validityDays, null, source, certExtensions, keyLength, signatureAlgorithm, publicKeyAlgorithm, GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
				if (storeType == 1 || storeType == 0) {
					await LogInfoAsync("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
					CertificateCollection collection = new CertificateCollection();
					collection.LoadFromBytes(data, false, password);
					await ImportIntoSystemStoreAsync(collection, password, e, keyStorageProvider, tpmMigrationPassword);
				} else {
					WriteCreatedCertificate(data, settings);
				}
				await LogInfoAsync("Successfully created certificate, setting it to the Certificate property.");
				await SaveContentAsync(storeContent, "Created certificate content");
				SetCertificate(new Certificate2(storeType, storeContent, password, e, settings));
			} finally {
				// Restores the caller's API choice even when creation fails.
				UseInternalSecurityApi = savedInternal;
			}
		}

		/// <summary>
		/// Issues a certificate for subject e, signed with the current certificate, which must be
		/// set because it is dereferenced before any check. Storage and reload follow
		/// CreateCertificateAsync, but system-store imports always use the software key storage
		/// provider with no migration password.
		/// </summary>
		internal async Task IssueCertificateAsync(string e, int o)
		{
			if (storeType != 0 && storeType != 1 && storeType != 2 && storeType != 3 && storeType != 6 && storeType != 7) {
				throw new MailException(702, "Functionality not available");
			}
			bool savedInternal = UseInternalSecurityApi;
			string algorithm = publicKeyAlgorithm.ToUpper();
			if (algorithm.Equals("ED25519") || algorithm.Equals("ED448") || algorithm.StartsWith("ECDSA_", StringComparison.Ordinal)) {
				UseInternalSecurityApi = true;
			}
			try {
				string settings = "UseInternalSecurityAPI=" + UseInternalSecurityApi.ToString();
				await LogInfoAsync("Issuing a certificate:\n\tSubject: " + e + "\n\tSerial Number: " + o.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityDays.ToString() + "\n\tIssuer Subject: " + certificate.GetKeyName() + "\n\tCSP: " + cryptoProvider + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm);
				await LogInfoAsync("Issuing certificate and setting it to the Certificate property.");
				ObjectList certExtensions = customExtensions._JjJ() > 0 ? customExtensions : GetCertificateExtensions();
				byte[] data = CertificateHelper.ConvertKeyData(e, o, password, validityOffset, validityDays, certificate, certificate.GetCertificate(), certExtensions, keyLength, signatureAlgorithm, publicKeyAlgorithm, GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
				if (storeType == 0 || storeType == 1) {
					await LogInfoAsync("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
					CertificateCollection collection = new CertificateCollection();
					collection.LoadFromBytes(data, false, password);
					await ImportIntoSystemStoreAsync(collection, password, e, "Microsoft Software Key Storage Provider", "");
				} else {
					WriteCreatedCertificate(data, settings);
				}
				await LogInfoAsync("Issued the certificate successfully, setting it to the Certificate property.");
				SetCertificate(new Certificate2(storeType, storeContent, password, e, settings));
			} finally {
				UseInternalSecurityApi = savedInternal;
			}
		}

		/// <summary>
		/// Stores the new PFX bytes as storeType requires: type 2 writes them to the path in
		/// storeContent, and type 3 replaces storeContent. Types 6 and 7 convert to PEM, write it
		/// to the file or keep it in storeContent. Types 3 and 7 therefore change storeContent,
		/// which the later reload reads.
		/// </summary>
		private void WriteCreatedCertificate(byte[] data, string settings)
		{
			if (storeType == 2) {
				FileWriteAdapter writer = new FileWriteAdapter(StringUtil._JM(storeContent));
				writer.WriteBuffer(data);
				writer.Close();
			} else if (storeType == 3) {
				storeContent = StringUtil._cQH(data);
			} else {
				// Reloads the PFX as type 3 content so the certificate and its key can be exported
				// separately.
				CertificateCollection collection = new Certificate2(3, data, password, "*", settings).ExportCertificateBuilder();
				byte[] certificatePem = CertificateHelper.ExportKeyFormat(collection, "X509", false, "", new Hashtable(), GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
				// Keys for which _kbd or _DlF is true are written as PKCS1 and all others as
				// PKCS8.
				string keyFormat = collection.GetActiveKey()._kbd() || collection.GetActiveKey()._DlF() ? "PKCS1" : "PKCS8";
				byte[] keyPem = CertificateHelper.ExportKeyFormat(collection, keyFormat, true, "", new Hashtable(), GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
				// Certificate PEM comes first and key PEM second in the one text.
				string pem = StringUtil._PQG(certificatePem) + StringUtil._PQG(keyPem);
				if (storeType == 6) {
					FileWriteAdapter writer = new FileWriteAdapter(StringUtil._JM(storeContent));
					writer.WriteBuffer(StringUtil._vKG(pem));
					writer.Close();
				} else {
					storeContent = StringUtil._vKG(pem);
				}
			}
		}

		/// <summary>
		/// Removes the current certificate from its store and then clears it; without a certificate
		/// it fails with 272.
		/// </summary>
		internal async Task DeleteCertificateAsync()
		{
			if (certificate == null) {
				throw new MailException(272, "A certificate must be specified prior to this operation.");
			}
			certificate.RemoveFromStore();
			SetCertificate(null);
		}

		/// <summary>
		/// Loads certificate data e with password o, selects the entry matching subject, optionally
		/// checks its format and imports it into the system store chosen by storeType, which must
		/// be 0 or 1.
		/// </summary>
		internal async Task ParseCertificateAsync(string e, string o, string subject)
		{
			if (keyStorageProvider.Equals("Microsoft Platform Crypto Provider") && !UsesNativeSecurityApi()) {
				throw new MailException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}
			await LogInfoAsync("Parsing the input certificate. (data: " + e + ", password: " + (GetMaskSensitiveData() ? "******" : o) + ", subject: " + subject + ")");
			await SaveContentAsync(StringUtil._SE(e), "Input certificate");
			CertificateCollection collection = new CertificateCollection();
			try {
				collection.LoadFromBytes(StringUtil._SE(e), true, o);
				collection.SelectBySubject(subject);
			} finally {
				await LogInfoAsync(collection.GetPassword());
			}
			// Only a value other than the 99 default makes the parsed format checkable.
			if (importCertStoreType != 99) {
				CheckStoreType(importCertStoreType, collection.GetLoadFlags());
			}
			await ImportIntoSystemStoreAsync(collection, o, subject, keyStorageProvider, tpmMigrationPassword);
		}

		/// <summary>
		/// Compares the expected store type with the format actually loaded. Most types must match
		/// exactly, while 6, 8 and 13 are interchangeable and so are 7, 9 and 10. For example
		/// expected 6 with actual 13 passes, and expected 2 with actual 3 throws 271. System types
		/// 0 and 1 and unlisted values are never checked.
		/// </summary>
		private void CheckStoreType(int expected, int actual)
		{
			if (expected == 0 || expected == 1) {
				return;
			}
			MailException error = new MailException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + CertificateHelper.GetFormatName(expected) + ", actual: " + CertificateHelper.GetFormatName(actual) + ")");
			switch (expected) {
			case 2:
			case 3:
			case 11:
			case 12:
			case 14:
			case 15:
			case 16:
			case 17:
			case 18:
			case 19:
				if (actual != expected) throw error;
				return;
			case 6:
			case 8:
			case 13:
				if (actual != 8 && actual != 6 && actual != 13) throw error;
				return;
			case 7:
			case 9:
			case 10:
				if (actual != 9 && actual != 7 && actual != 10) throw error;
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Imports the loaded collection into the user or machine store. The native path tries, in
		/// order, a TPM key import, an archive, a certificate bag and a lone certificate, and fails
		/// with 271 for anything else. The managed path imports archives and certificates through
		/// ImportPfx. Either store is closed in finally.
		/// </summary>
		private async Task ImportIntoSystemStoreAsync(CertificateCollection collection, string certPassword, string subject, string provider, string migrationPassword)
		{
			if (storeType != 1 && storeType != 0) {
				throw new MailException(282, "Cannot import certificates into a " + CertificateHelper.GetFormatName(storeType) + " store.");
			}
			await LogInfoAsync("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
			await LogInfoAsync("Import Certificate Action: " + importCertAction.ToString() + " (" + DescribeImportAction(importCertAction) + ")");
			if (UsesNativeSecurityApi()) {
				CapiStore store = new CapiStore();
				// The store is opened with the instance password, while certPassword is used only
				// for the imported data.
				store.Open(storeType, storeContent, password);
				try {
					if (provider.Equals("Microsoft Platform Crypto Provider")) {
						store._Kvc(collection.GetActiveKey(), collection.GetCurrentCertificate()._jSj(), importCertAction, migrationPassword);
					} else if (collection.HasArchiveEntry()) {
						store._JPJ(collection.GetCurrentArchiveBytes(), subject, certPassword, importCertAction);
					} else if (collection.HasCertificateBag()) {
						store._Y2E(collection.GetEncodedData(), subject, importCertAction);
					} else if (collection.HasCertificateOnly()) {
						store._1Te(collection.GetCurrentCertificateBytes(), importCertAction);
					} else {
						throw new MailException(271, "Cannot import certificate of type (" + CertificateHelper.GetFormatName(collection.GetLoadFlags()) + ") to the Windows certificate store.");
					}
				} finally {
					store.CloseStore();
				}
				return;
			}
			CertificateRepository repository = new CertificateRepository();
			repository.Open(storeType, storeContent, password);
			try {
				if (collection.HasArchiveEntry()) {
					repository.ImportPfx(collection.GetEncodedData(), certPassword, subject);
				} else if (collection.HasCertificateBag() || collection.HasCertificateOnly()) {
					repository.ImportPfx(collection.GetCurrentCertificateBytes(), certPassword, subject);
				} else {
					throw new MailException(271, "Cannot import certificate of type (" + CertificateHelper.GetFormatName(collection.GetLoadFlags()) + ") to the Windows certificate store.");
				}
			} finally {
				repository.CloseStore();
			}
		}

		/// <summary>
		/// Exports the current certificate in exportFormat into exportedData and writes it to path
		/// e unless e is empty. PFX exports with a key from a store go through ExportFromStore;
		/// every other case is built by the exporter from the certificate's collection with the
		/// attributes collected below.
		/// </summary>
		internal async Task ExportCertificateAsync(string e, string o)
		{
			if (certificate == null) {
				throw new MailException(272, "A certificate must be specified prior to this operation.");
			}
			string format = exportFormat;
			bool includeKey = exportPrivateKey;
			CertificateCollection collection = certificate.ExportCertificateBuilder();
			if (LicenseChecker._8vh && includeKey && o.Length > 0) {
				// && binds before ||, so PKCS1 is always refused here, while PEM is refused only
				// when the active key satisfies _kbd or _DlF.
				if (StringUtil._f4b(format, "PKCS1") || StringUtil._f4b(format, "PEM") && (collection.GetActiveKey()._kbd() || collection.GetActiveKey()._DlF())) {
					throw new MailException(288, "Cannot export certificate: PKCS1 format is not supported in FIPS compliant mode.");
				}
			}
			await LogInfoAsync("Exporting certificate: \n\tExport Format: " + format + "\n\tExport Private Key: " + includeKey.ToString() + "\n\tPFXFile: " + e + "\n\tPassword: " + (GetMaskSensitiveData() ? "******" : o) + "\n\tCurrent Certificate Type: " + CertificateHelper.GetFormatName(collection.GetLoadFlags()));
			bool migrated = false;
			// A system-store certificate whose private key is not in the collection is fetched
			// again from the native store when a TPM migration password is set; migrated then
			// forces the generic export path.
			if (LicenseChecker._Q0H() && collection.GetCurrentCertificate() != null && (certificate.GetStoreType() == 0 || certificate.GetStoreType() == 1) && includeKey && !collection.HasPrivateKey() && tpmMigrationPassword.Length > 0) {
				ICertificateStore store = certificate.GetStore();
				if (store is CapiStore) {
					collection = ((CapiStore)store)._efh(collection.GetCurrentCertificate()._s6I._GrA, o, CertificateHelper.GetAlgorithmName(certificate.GetKeyAlgorithm()), tpmMigrationPassword, GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
				}
				migrated = true;
			}
			// The store-based PFX export applies only when an archive entry is present, the key is
			// wanted and no migration happened.
			if (collection.HasArchiveEntry() && includeKey && (StringUtil._f4b("PFX", format) || StringUtil._f4b("PKCS12", format)) && !migrated) {
				exportedData = ExportFromStore(o);
			} else {
				Hashtable attributes = new Hashtable();
				if (StringUtil._f4b("JWK", format)) {
					if (jwkExportX5C) {
						Certificate2[] chain = certificate.GetChain();
						if (chain != null && chain.Length != 0) {
							string x5c = "[";
							for (int i = 0; i < chain.Length; i++) {
								if (i > 0) {
									x5c += ", ";
								}
								// Each chain element becomes one quoted string, giving for two
								// certificates a value like ["A", "B"].
								string encoded = StringUtil._PQG(StringUtil._TdC(chain[i].GetRawCertificate(), false));
								x5c = x5c + "\"" + encoded + "\"";
							}
							x5c += "]";
							NetworkHelpers.SyncSet(certificate.GetStoreProperties(), "JWK_6_x5c", x5c);
						}
					}
					string details = "";
					IEnumerator names = NetworkHelpers.GetKeysEnumerator(certificate.GetStoreProperties());
					while (names.MoveNext()) {
						// Substring(6) drops the key prefix, so "JWK_2_alg" logs as "alg" and
						// "JWK_1_key_ops" as "key_ops".
						string name = ((string)names.Current).Substring(6);
						details = details + "\n\t" + name + ": " + NetworkHelpers.SyncGet(certificate.GetStoreProperties(), names.Current)?.ToString();
					}
					if (details.Length > 0) {
						await LogInfoAsync(details);
					}
					NetworkHelpers.SyncSet(attributes, "CertAttrs", certificate.GetStoreProperties());
				}
				if (comment.Length > 0) {
					await LogInfoAsync("\n\tComment: " + comment);
					NetworkHelpers.SyncSet(attributes, "Comment", comment);
				}
				if (StringUtil._f4b("PFX", format) || StringUtil._f4b("PKCS12", format)) {
					NetworkHelpers.SyncSet(attributes, "FakeCertSubject", certificate.GetKeyName());
				}
				exportedData = CertificateHelper.ExportKeyFormat(collection, format, includeKey, o, attributes, GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
			}
			await LogInfoAsync("Successfully exported certificate.");
			await SaveContentAsync(exportedData, "Exported certificate content");
			if (encodeExportedCert) {
				if (StringUtil._f4b(format, "P7B") || StringUtil._f4b(format, "PKCS12") || StringUtil._f4b(format, "PFX")) {
					await LogInfoAsync("Encoding the exported certificate data in Base64 format.");
				}
				// P7B output is wrapped by _ONe with the label PKCS7, and PFX or PKCS12 output
				// passes through _dfC; other formats are left as they are.
				if (StringUtil._f4b(format, "P7B")) {
					exportedData = StringUtil._ONe(exportedData, "PKCS7");
				} else if (StringUtil._f4b(format, "PFX") || StringUtil._f4b(format, "PKCS12")) {
					exportedData = StringUtil._dfC(exportedData);
				}
			}
			try {
				if (!StringUtil._Hch(e)) {
					await LogInfoAsync("Writing exported certificate data to file: " + e + ".");
					// FileMode.Create overwrites an existing file.
					using (FileStream stream = new FileStream(e, FileMode.Create, FileAccess.Write, FileShare.None)) {
						await stream.WriteAsync(exportedData, 0, exportedData.Length);
					}
				}
			} catch (Exception ex) {
				throw new MailException(288, "Cannot export certificate: " + MailException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Generates a key named e and stores it as the only entry in keys. On the native platform
		/// an existing key with that name fails with 221 unless replaceKey is set. Keys for which
		/// _k6 is false are also imported into the key storage provider. Every failure inside
		/// becomes error 202.
		/// </summary>
		internal async Task CreateKeyAsync(string e)
		{
			if (LicenseChecker._Q0H() && NativeMethods.CngKeyExists(e, keyStorageProvider) && !replaceKey) {
				throw new MailException(221, "Could not generate key: A key with that name already exists.");
			}
			if (keyStorageProvider.Equals("Microsoft Platform Crypto Provider") && !UsesNativeSecurityApi()) {
				throw new MailException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}
			// Cleared before generation, so a failed creation leaves no key behind.
			keys.Clear();
			try {
				string algorithm = StringUtil._Hch(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
				// An empty algorithm defaults to RSA, and a provider name containing "DSS" forces
				// DSA.
				KeyMaterial2 key = CertificateHelper.CreateKeyFromAlgorithm(cryptoProvider.Contains("DSS") ? "DSA" : algorithm, keyLength);
				if (LicenseChecker._Q0H() && !key._k6()) {
					// Flags combine 128 for replaceKey with 32 for the machine store; both set
					// give 160.
					uint flags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
					if (keyStorageProvider.Equals("Microsoft Platform Crypto Provider")) {
						byte[] blob = CertificateHelper.ExportPrivateBlob(key);
						NativeMethods.ImportCngKey(e, blob, flags, keyType, keyStorageProvider, CertificateHelper.GetAlgorithmName(key._Reh), tpmMigrationPassword);
					} else {
						string pem = CertificateHelper.ExportPkcs8Encrypted(key, "");
						NativeMethods.ImportCngKey(e, CertificateHelper.GetPemData(pem, "PRIVATE KEY"), flags, keyType, keyStorageProvider, "PKCS8_PRIVATEKEY", "");
					}
				}
				key._igE(e);
				keys.AddKey(key);
			} catch (Exception ex) {
				throw new MailException(202, "Key creation failed: " + MailException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Builds a PEM certificate request for subject e. Current certificate extensions,
		/// requested alt names, key usage and extended key usage are gathered into one extensions
		/// list, wrapped as a 1.2.840.113549.1.9.14 (PKCS#9 extensionRequest) attribute only when
		/// at least one exists. Any failure is rethrown as error 285.
		/// </summary>
		internal async Task<string> GenerateCsrAsync(string e, string o)
		{
			try {
				ObjectList attributes = new ObjectList();
				Asn1Node requested = null;
				for (int i = 0; i < extensions._JjJ(); i++) {
					NamedBlob extension = (NamedBlob)extensions[i];
					Asn1Node node = new Asn1Node();
					node._4zh();
					node._igd(extension.GetName12());
					node._7kD(extension.GetData());
					// The container node is created on first use, so no extension attribute is
					// added when nothing was requested.
					if (requested == null) {
						requested = new Asn1Node();
						requested._4zh();
					}
					requested._DYF(node);
				}

				if (!StringUtil._Hch(requestSubjectAltNames)) {
					GeneralNames names = CertificateHelper.ParseSubjectAltNames(requestSubjectAltNames);
					Asn1Node node = new Asn1Node();
					node._4zh();
					node._igd("2.5.29.17");
					node._7kD(names._PTH());
					if (requested == null) {
						requested = new Asn1Node();
						requested._4zh();
					}
					requested._DYF(node);
				}
				if (requestUsageFlags > 0) {
					KeyUsageEncoder encoder = new KeyUsageEncoder();
					encoder._aeh = StringUtil._VTg(requestUsageFlags, 2);
					Asn1Node node = new Asn1Node();
					node._4zh();
					node._igd("2.5.29.15");
					node._7kD(encoder._PTH());
					if (requested == null) {
						requested = new Asn1Node();
						requested._4zh();
					}
					requested._DYF(node);
				}
				if (!StringUtil._Hch(requestExtendedKeyUsage)) {
					Asn1Node node = new Asn1Node();
					node._4zh();
					node._igd("2.5.29.37");
					node._7kD(CertificateHelper.EncodeKeyPurposes(requestExtendedKeyUsage));
					if (requested == null) {
						requested = new Asn1Node();
						requested._4zh();
					}
					requested._DYF(node);
				}

				if (requested != null) {
					AttributeEntry3 attribute = new AttributeEntry3();
					AttributeValue attributeValue = new AttributeValue();
					attributeValue._ndg(requested._yXg());
					attribute._l4._PII = "1.2.840.113549.1.9.14";
					attribute._nEd._eJG(attributeValue);
					attributes.Add(attribute);
				}

				// Key choice order: the CSRKey setting, then an existing native key named o, then
				// a freshly generated key that is not added to keys.
				KeyMaterial2 key = keys.FindKey("CSRKey");
				if (key != null) {
					await LogInfoAsync("Using private key specified by the CSRKey setting.");
				}
				if (key == null) {
					if (LicenseChecker._Q0H() && NativeMethods.CngKeyExists(o, "Microsoft Software Key Storage Provider")) {
						key = new KeyMaterial2();
						byte[] blob = NativeMethods.ExportCngPrivateKey(o);
						CertificateHelper.DecodePkcs8(key, blob, false, false, "");
					} else {
						string algorithm = StringUtil._Hch(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
						string keyAlgorithm = cryptoProvider.Contains("DSS") ? "DSA" : algorithm;
						key = CertificateHelper.CreateKeyFromAlgorithm(keyAlgorithm, keyLength);
					}
				}

				byte[] request = CertificateHelper.CreateCertificationRequest(key, e, signatureAlgorithm, attributes)._PTH();
				return StringUtil._PQG(StringUtil._ONe(request, "CERTIFICATE REQUEST"));
			} catch (Exception ex) {
				throw new MailException(ex, 285, ex.Message);
			}
		}

		/// <summary>
		/// Signs request e with serial o using the current certificate, which must be set. Its
		/// store is tried first; an empty result or an exception falls back to CertificateHelper,
		/// and only that fallback's failure is raised as 202.
		/// </summary>
		internal async Task<string> SignCsrAsync(byte[] e, int o)
		{
			string result = "";
			ICertificateStore store = certificate.GetStore();
			try {
				result = store.CreateCertificateRequest(e, o, validityOffset, validityDays, signatureAlgorithm);
				if (!StringUtil._Hch(result)) {
					return result;
				}
			} catch (Exception ex) {
				await LogInfoAsync("CSR signing via Windows API failed: " + MailException.GetMessage(ex));
			}

			try {
				result = CertificateHelper.SignCertificationRequest(e, o, validityOffset, validityDays, certificate, signatureAlgorithm);
			} catch (Exception ex) {
				throw new MailException(202, "CSR signing failed: " + MailException.GetMessage(ex));
			}
			return result;
		}

		/// <summary>
		/// Parses e as a certificate request into the certificate field and returns the text
		/// CertificateHelper writes into info[0].
		/// </summary>
		internal async Task<string> ReadCertificateAsync(string e)
		{
			string[] info = new string[1];
			certificate = CertificateHelper.ParseCertificateRequest(e, info);
			return info[0];
		}

		/// <summary>
		/// Imports a signed request into the store opened from storeType and storeContent, with
		/// password o. Input starting with the PKCS7 armour line is opened as a type 12 store and
		/// replaced by the result of _Ghc. The store is closed in finally.
		/// </summary>
		internal async Task ImportSignedCsrAsync(byte[] e, string o)
		{
			if (!LicenseChecker._Q0H()) {
				throw new MailException(702, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
			}
			ICertificateStore store = await OpenStoreAsync();
			if (ByteBuffer.HasPrefix(e, StringUtil._vKG("-----BEGIN PKCS7-----"))) {
				await LogInfoAsync("Decoding signed CSR from PKCS#7 format.");
				Pkcs7Store pkcs7 = new Pkcs7Store();
				pkcs7.Open(12, e, "");
				e = pkcs7._Ghc();
			}

			try {
				await LogInfoAsync("Importing signed CSR into current certificate store.");
				store.ImportPrivateKey(e, o, cryptoProvider, keyType);
			} finally {
				store.CloseStore();
			}
			await LogInfoAsync("Successfully imported signed CSR into current certificate store.");
		}

		/// <summary>
		/// Lists key containers of the crypto provider and the keys in each, as text lines and
		/// events. A container that cannot be opened or enumerated still gets a line with empty
		/// algorithm and zero sizes.
		/// </summary>
		internal async Task<string> ListSystemStoresAsync()
		{
			if (!UsesNativeSecurityApi()) {
				throw new MailException(702, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
			}
			uint contextFlags = 4026531840u;
			// Nonzero only for the first call and cleared after it, so later calls continue the
			// same enumeration.
			uint enumFlags = 1u;
			byte[] buffer = new byte[1000];
			int length = buffer.Length - 1;
			output = new StringWriter();
			CryptoKeyContainer provider = new CryptoKeyContainer();
			provider.AcquireContextCore(cryptoProvider, null, contextFlags);
			string containerName = "";
			while (NativeMethods.CryptGetProvParamFn(provider.ProviderHandle(), 2u, buffer, ref length, enumFlags)) {
				_Fce();
				enumFlags = 0u;
				containerName = ReadNullTerminated(buffer);
				// The length is reset after every call because the native call rewrites it with
				// the size returned.
				length = buffer.Length - 1;
				CryptoKeyContainer container = new CryptoKeyContainer();
				try {
					container.AcquireContextCore(cryptoProvider, containerName, 0u);
					// Each container is enumerated twice, with key kinds 1 and 2.
					await EnumerateStoreAsync(container, 1, containerName);
					await EnumerateStoreAsync(container, 2, containerName);
				} catch {
					await LogKeyListAsync(containerName, 0, "", 0, _NRH());
				}
			}
			await InitializeProviderAsync(keyStorageProvider);
			return output.ToString();
		}

		/// <summary>
		/// Reads bytes up to the first zero byte as the container name.
		/// </summary>
		private string ReadNullTerminated(byte[] e)
		{
			int end = ByteBuffer.IndexOf(e, new byte [1]);
			return StringUtil._mkb(e, 0, end);
		}

		internal async Task ResetAsync()
		{
			ResetState();
		}

		/// <summary>
		/// Restores defaults for key type, exponent, store, password and certificate. PFX
		/// encryption uses the AES-256-CBC OID unless the platform checks choose the PBES1 RC2-40
		/// OID. The serial number comes from the current tick count, so successive resets give
		/// different serials.
		/// </summary>
		private void ResetState()
		{
			publicExponent = 65537;
			keyType = 1;
			SetCertificate(null);
			storeType = 0;
			storeContent = StringUtil._1wG("MY");
			password = "";
			if (!LicenseChecker._Q0H() || LicenseChecker._Fnd()) {
				pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
				pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
			} else {
				pfxKeyEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
				pfxCertEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
			}
			issuerName = "";
			SetSerialNumber(DateTime.Now.Ticks.ToString());
			if (pkcs11Provider != null) pkcs11Provider._fgB();
		}

		/// <summary>
		/// Lists current-user store names into output; it differs from GetLocalMachineStoresAsync
		/// only in the flag passed to the native enumerator and the registry root used otherwise.
		/// </summary>
		internal async Task<string> GetCurrentUserStoresAsync()
		{
			if (!LicenseChecker._Q0H()) {
				throw new MailException(702, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
			}

			output = new StringWriter();
			if (UsesNativeSecurityApi()) {
				// On failure the native error text is reported as 279.
				if (!NativeMethods.EnumSystemStores(65536, IntPtr.Zero, IntPtr.Zero, storeEnumerated)) {
					_Fce();
					string message = string.Format("Error enumerating certificate stores: {0}", NativeMethods.GetLastErrorText());
					throw new MailException(279, message);
				}
			} else {
				await EnumerateRegistryStoresAsync(Microsoft.Win32.Registry.CurrentUser);
			}
			return output.ToString();
		}

		internal async Task<string> GetLocalMachineStoresAsync()
		{
			if (!LicenseChecker._Q0H()) {
				throw new MailException(702, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
			}

			output = new StringWriter();
			if (UsesNativeSecurityApi()) {
				if (!NativeMethods.EnumSystemStores(131072, IntPtr.Zero, IntPtr.Zero, storeEnumerated)) {
					_Fce();
					string message = string.Format("Error enumerating certificate stores: {0}", NativeMethods.GetLastErrorText());
					throw new MailException(279, message);
				}
			} else {
				await EnumerateRegistryStoresAsync(Microsoft.Win32.Registry.LocalMachine);
			}
			return output.ToString();
		}

		/// <summary>
		/// Writes one store name per subkey of the certificates path; a missing key writes nothing.
		/// </summary>
		private async Task EnumerateRegistryStoresAsync(Microsoft.Win32.RegistryKey e)
		{
			Microsoft.Win32.RegistryKey storesKey;
			storesKey = e.OpenSubKey(RegistryCertificatesPath);
			if (storesKey != null) {
				string[] names = storesKey.GetSubKeyNames();
				for (int i = 0; i < names.Length; i++) {
					string storeName = StringUtil._1oF(names[i]);
					await LogStoreListAsync(storeName, _NRH());
				}
			}
		}

		private string JoinList(string e)
		{
			return StringUtil._vR(StringUtil._F2g(e, ",", true, false), ",");
		}

		/// <summary>
		/// Lists certificates as text lines and events. PKCS#11 types 20 and 23 load keys from the
		/// token slot named by pkcs11SlotId, with storeContent as the library path, and release the
		/// provider in finally. Other types open the store and let it call back into this instance.
		/// </summary>
		internal async Task<string> ListPkcs11SlotsAsync()
		{
			ICertificateStore store;

			output = new StringWriter();
			if (storeType == 20 || storeType == 23) {
				IProtocolHandler handler = pkcs11ListMode == 1 ? this : null;
				Pkcs11Provider provider = new Pkcs11Provider(handler, new object());
				try {
					await provider._YZf("ListMode=" + pkcs11ListMode.ToString());
					provider.LoadKeysForSlot(StringUtil._JM(storeContent), pkcs11SlotId, password);

					ObjectList keyList = provider.GetKeys();
					for (int i = 0; i < keyList._JjJ(); i++) {
						Certificate2 item = (Certificate2)keyList._g5C(i);
						await LogCertListAsync(item.GetData(), item.GetKeyName(), item.GetIssuer(), item.GetSerialNumber(), item.HasPrivateKey(), _NRH());
					}
				} finally {
					provider._fgB();
				}
			} else {
				store = await OpenStoreAsync();
				try {
					await store.ImportCertificatesAsync(this, _NRH());
				} finally {
					store.CloseStore();
				}
			}
			return output.ToString();
		}

		/// <summary>
		/// Opens the store chosen by storeType; the caller must close it. The order of the tests
		/// matters: types 11 and 12 always use PKCS#7, and every other type uses the native store
		/// when available. Without it, 0 and 1 use the repository, 6 and above the managed store, 2
		/// and 3 PKCS#12, and anything else fails with 271. Type 7 therefore uses ManagedStore.
		/// </summary>
		private async Task<ICertificateStore> OpenStoreAsync()
		{
			await LogInfoAsync("Opening certificate store: \nStore Type: " + CertificateHelper.GetFormatName(storeType) + "\nPassword: " + (GetMaskSensitiveData() ? "******" : password));
			await SaveContentAsync(storeContent, "Store content");
			ICertificateStore store;
			if (storeType == 11 || storeType == 12) store = new Pkcs7Store();
			else if (UsesNativeSecurityApi()) store = new CapiStore();
			else if (storeType == 0 || storeType == 1) store = new CertificateRepository();
			else if (storeType >= 6) store = new ManagedStore();
			else if (storeType == 3 || storeType == 2) store = new Pkcs12Provider();
			else throw new MailException(271, "Store type not supported.");
			store.Open(storeType, storeContent, password);
			await LogInfoAsync("Successfully opened certificate store.");
			return store;
		}

		/// <summary>
		/// Validates the current certificate's chain and reports every element with the same status
		/// and flags. The one-element arrays act as output parameters for VerifyCertificateChain.
		/// Outside the native path, bit 0x01 of status is set first when any element's CompareDate
		/// against validateTimePoint is nonzero.
		/// </summary>
		internal async Task<string> ListCertificatesAsync()
		{
			if (certificate == null) {
				throw new MailException(272, "A certificate must be specified prior to this operation.");
			}

			output = new StringWriter();
			int[] status = new int[1];
			int[] flags = new int[1];
			Certificate2[] chain = certificate.GetChain();
			if (chain == null || chain.Length == 0) {
				throw new MailException(272, "A certificate must be specified prior to this operation.");
			}

			if (LicenseChecker._Q0H() && !UsesNativeSecurityApi()) {
				for (int i = 0; i < chain.Length; i++) {
					if (chain[i].CompareDate(validateTimePoint) != 0) status[0] |= 0x01;
				}
			}

			CertificateHelper.VerifyCertificateChain(chain, LicenseChecker._Asg && !UseInternalSecurityApi, searchMachineStore, caCertFilePaths, status, flags);

			foreach (Certificate2 item in chain) {
				await LogCertificateAsync(item.GetPrivateKeyPem(), item.GetKeyName(), item.GetIssuer(), item.GetSerialNumber(), status[0], flags[0], _NRH());
			}
			return output.ToString();
		}

		/// <summary>
		/// Builds the chain from the current certificate and CA paths and checks CRLs at
		/// validateTimePoint.
		/// </summary>
		internal async Task CheckCrlStatusAsync()
		{
			ChainValidator validator = new ChainValidator();
			validator.SetRootPath(caCertFilePaths);
			List<Certificate2> chain = validator.BuildChainCertificates(certificate);
			await validator.CheckCrlAsync(chain, true, validateTimePoint);
		}

		/// <summary>
		/// Same chain building as CheckCrlStatusAsync, checked through OCSP instead.
		/// </summary>
		internal async Task CheckOcspStatusAsync()
		{
			ChainValidator validator = new ChainValidator();
			validator.SetRootPath(caCertFilePaths);
			List<Certificate2> chain = validator.BuildChainCertificates(certificate);
			await validator.CheckOcspAsync(chain, true, validateTimePoint);
		}

		/// <summary>
		/// Exports a PFX from the certificate's own store, password e: the native store adds the
		/// chain when exportCertChain is set, PKCS#12 stores go through the generic exporter, and
		/// other stores fail with 288.
		/// </summary>
		private byte[] ExportFromStore(string e)
		{
			ICertificateStore store = certificate.GetStore();
			if (store is CapiStore) {
				return ((CapiStore)store)._hv(e, exportCertChain);
			} else if (store is CertificateRepository) {
				return store.ExportCertificate(e);
			} else if (store is Pkcs12Provider) {
				return CertificateHelper.ExportKeyFormat(certificate.ExportCertificateBuilder(), exportFormat, exportPrivateKey, e, new Hashtable(), GetPbeOid(pfxKeyEncryptionAlgorithm), GetPbeOid(pfxCertEncryptionAlgorithm));
			} else {
				throw new MailException(288, "Cannot export certificate to PFX.");
			}
		}

		/// <summary>
		/// Native callback for each enumerated store name; the string at e is logged synchronously,
		/// and the boolean is handed back to the native enumeration.
		/// </summary>
		private bool OnStoreEnumerated(nint e, uint o, nint reserved, nint info, nint context)
		{
			LogStoreListAsync(Marshal.PtrToStringUni(e), _NRH()).GetAwaiter().GetResult();
			return _1TB == null;
		}

		/// <summary>
		/// Fires the event first and then writes a tab-separated line with status and flags in hex,
		/// so status 26 prints as "1a".
		/// </summary>
		internal virtual async Task LogCertificateAsync(byte[] data, string subject, string issuer, string serial, int status, int flags, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireCertChain(data, subject, issuer, serial, status, flags, token);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serial, status, flags);
		}

		internal virtual async Task LogCertListAsync(byte[] data, string subject, string issuer, string serial, bool hasPrivateKey, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireCertList(data, subject, issuer, serial, hasPrivateKey, token);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serial, hasPrivateKey);
		}

		internal virtual async Task LogKeyListAsync(string container, int keyKind, string algorithm, int length, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireKeyList(container, keyKind, algorithm, length, token);
			}
			output.WriteLine("{0}\t{1}\t{2}\t{3}", container, keyKind, algorithm, length);
		}

		/// <summary>
		/// Errors only raise an event; nothing is written to output.
		/// </summary>
		public override async Task LogErrorAsync(int code, string description, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireError(code, description, token);
			}
		}

		internal virtual async Task LogStoreListAsync(string store, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireStoreList(store, token);
			}
			output.WriteLine(store);
		}

		/// <summary>
		/// Log messages go only to the event sink, never to output.
		/// </summary>
		internal virtual async Task LogMessageAsync(int level, string message, string category, CancellationToken token)
		{
			if (eventSink != null) {
				await eventSink.FireLog(level, message, category, token);
			}
		}

		/// <summary>
		/// At logLevel 3 or above, logs store bytes under label o. When the bytes name an existing
		/// file, the file's contents are logged instead, so a storeContent holding a file path logs
		/// that file's bytes.
		/// </summary>
		public async Task SaveContentAsync(byte[] e, string o)
		{
			if (logLevel < 3) {
				return;
			}
			if (File.Exists(StringUtil._JM(e))) {
				e = CertificateHelper.ReadFileBytes(StringUtil._JM(e));
			}
			if (StringUtil._eUG(e)) {
				e = StringUtil._k8I(1, e);
			}
			await LogEntryAsync(3, o + ": \n" + StringUtil._PQG(e), "Certificate Store");
		}

		public async Task LogInfoAsync(string e)
		{
			await LogEntryAsync(1, e, InfoCategory);
		}

		/// <summary>
		/// Drops messages above logLevel and removes one trailing CRLF, so "done\r\n" is sent as
		/// "done".
		/// </summary>
		public async Task LogEntryAsync(int level, string message, string category)
		{
			if (level > logLevel) {
				return;
			}
			if (message.EndsWith("\r\n", StringComparison.Ordinal)) {
				message = message.Substring(0, message.Length - 2);
			}
			await LogMessageAsync(level, message, category, _NRH());
		}

		/// <summary>
		/// Maps import dispositions 1 to 7 to their native constant names for the import log; other
		/// values give a fixed text.
		/// </summary>
		private string DescribeImportAction(int e)
		{
			switch (e) {
				case 1:
					return "CERT_STORE_ADD_NEW";
				case 2:
					return "CERT_STORE_ADD_USE_EXISTING ";
				case 3:
					return "CERT_STORE_ADD_REPLACE_EXISTING";
				case 4:
					return "CERT_STORE_ADD_ALWAYS";
				case 5:
					return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
				case 6:
					return "CERT_STORE_ADD_NEWER";
				case 7:
					return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
				default:
					return "Unknown import certificate action value.";
			}
		}

		/// <summary>
		/// The IProtocolHandler members only forward to the callback set through SetCallback.
		/// </summary>
		void IProtocolHandler.ProcessFrame(byte[] certId, string certName, byte[] certValue, string keyClass, int keyType, int index)
		{
			if (callback != null) callback.ProcessFrame(certId, certName, certValue, keyClass, keyType, index);
		}
		void IProtocolHandler.TransformPayload(byte[] keyId, string keyName, byte[] keySubject, int keyAlg, Hashtable keyAttrs, ref byte[] certValue)
		{
			if (callback != null) callback.TransformPayload(keyId, keyName, keySubject, keyAlg, keyAttrs, ref certValue);
		}
		void IProtocolHandler.NotifyStatus(int errorCode, string description)
		{
			if (callback != null) callback.NotifyStatus(errorCode, description);
		}
		void IProtocolHandler.SetTimeout(int slotId, int eventType)
		{
			if (callback != null) callback.SetTimeout(slotId, eventType);
		}
		void IProtocolHandler.NotifyCredentials(int slotId, string desc, string manufacturerId, bool removableDevice, string tokenLabel, string tokenModel, string tokenSerialNumber)
		{
			if (callback != null) callback.NotifyCredentials(slotId, desc, manufacturerId, removableDevice, tokenLabel, tokenModel, tokenSerialNumber);
		}

		public void SetCallback(IProtocolHandler e)
		{
			callback = e;
		}

		/// <summary>
		/// Turns a PBES name into its OID; any other string, such as an OID already, is returned
		/// unchanged, so "PBES2-AES-128-CBC" gives "2.16.840.1.101.3.4.1.2" and
		/// "1.2.840.113549.3.7" stays as it is.
		/// </summary>
		private string GetPbeOid(string e)
		{
			switch (e) {
				case "PBES2-AES-256-CBC":
					return "2.16.840.1.101.3.4.1.42";
				case "PBES2-AES-128-CBC":
					return "2.16.840.1.101.3.4.1.2";
				case "PBES2-DES-EDE3-CBC":
					return "1.2.840.113549.3.7";
				case "PBES1-RC4-128":
					return "1.2.840.113549.1.12.1.1";
				case "PBES1-RC4-40":
					return "1.2.840.113549.1.12.1.2";
				case "PBES1-3-KeyTripleDES-CBC":
					return "1.2.840.113549.1.12.1.3";
				case "PBES1-2-KeyTripleDES-CBC":
					return "1.2.840.113549.1.12.1.4";
				case "PBES1-RC2-128-CBC":
					return "1.2.840.113549.1.12.1.5";
				case "PBES1-RC2-40-CBC":
					return "1.2.840.113549.1.12.1.6";
			}
			return e;
		}

		/// <summary>
		/// Accepts a name or an OID, since both pass through GetPbeOid before the six PBES1 OIDs
		/// are compared.
		/// </summary>
		private bool IsPbes1Algorithm(string e)
		{
			string oid = GetPbeOid(e);
			if (oid.Equals("1.2.840.113549.1.12.1.1")
					|| oid.Equals("1.2.840.113549.1.12.1.2")
					|| oid.Equals("1.2.840.113549.1.12.1.3")
					|| oid.Equals("1.2.840.113549.1.12.1.4")
					|| oid.Equals("1.2.840.113549.1.12.1.5")
					|| oid.Equals("1.2.840.113549.1.12.1.6"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps at most one custom entry per OID: an existing entry gets new data, or is removed
		/// when the data is null or empty, and otherwise a new non-critical entry is appended.
		/// Empty data for an absent OID does nothing.
		/// </summary>
		private void SetCustomExtension(string e, byte[] o)
		{
			for (int i = 0; i < customExtensions._JjJ(); i++) {
				NamedBlob extension = (NamedBlob)customExtensions._XUE(i);
				if (e.Equals(extension.GetName12())) {
					if (o == null || o.Length == 0) {
						customExtensions._Xdh(i);
						return;
					} else {
						((NamedBlob)customExtensions._g5C(i)).SetData(o);
						return;
					}
				}
			}
			if (o == null || o.Length == 0) {
				return;
			}
			customExtensions.Add(new NamedBlob(e, o, false));
		}

		/// <summary>
		/// Returns the data of the first custom entry with OID e, or null when none matches.
		/// </summary>
		private byte[] FindCustomExtension(string e)
		{
			for (int i = 0; i < customExtensions._JjJ(); i++) {
				NamedBlob extension = (NamedBlob)customExtensions._g5C(i);
				if (e.Equals(extension.GetName12())) {
					return extension.GetData();
				}
			}
			return null;
		}

		private static Hashtable storeCache = new Hashtable();

		private class StoreEntry
		{
			public ManagedStore Store;
			public long Position;
		}
	}
}
