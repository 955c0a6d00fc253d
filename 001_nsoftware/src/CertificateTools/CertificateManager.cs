/*
 * Keeps the settings for certificate work (store type and location, passwords, key and signature
 * parameters, extensions, export options) and uses them to create, issue, import, export and list
 * certificates and keys, build and sign CSRs, and check chains and revocation. ApplyConfigSetting
 * is a string-keyed get/set switch over most of these fields. Operations that touch a store read
 * storeType, certData and storePassword, and most hand them to a store object through SendPacket.
 * Their results go into the current certificate through SetCertificate, or into exportedData.
 * Listing methods create a new output writer, then send each item through an Output method that
 * fires the optional event listener and appends a tab-separated line.
 */
namespace CertificateTools
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography.X509Certificates;
	using System.Collections.Generic;
	using System.Collections;

	partial class CertificateManager : ByteConstants, IProtocolResponseSink
	{
		/// <summary>
		/// Registry path under the user or machine hive; ListRegistryStores reports each subkey
		/// name under it as a store name when the native API path is not available.
		/// </summary>
		private const string SystemCertificatesKey      = "Software\\Microsoft\\SystemCertificates";
		public  const string InfoLogCategory              = "Info";
		public  const int    DefaultKeyLength          = 2048;

		/// <summary>
		/// Only 1 or 2 is accepted by SetKeyType, and ResetDefaults sets 1; the value is passed to
		/// CNG key import and to SendMessage when a signed CSR is imported.
		/// </summary>
		int keyType; // key type
		/// <summary>
		/// ResetDefaults sets this to 65537; in the code shown it is only stored and returned by
		/// its accessors.
		/// </summary>
		int exponent; // public exponent
		/// <summary>
		/// Selects where CreateCertificate and IssueCertificate put their result and which store
		/// class OpenStore builds: 0 and 1 are the user and machine system stores (per the log
		/// text), 2 and 6 write to the file named by certData, 3 and 7 keep the bytes in certData,
		/// 11 and 12 use SystemStore, and 20 and 23 list through PKCS#11.
		/// </summary>
		int storeType;
		/// <summary>
		/// Passed with validityTime to ExportKeyMaterial and to both CSR signing paths in SignCsr.
		/// </summary>
		int validityOffset; // validity offset (days). Used for new certs
		int keyLength = 2048; // key length
		/// <summary>
		/// Passed to the native store import routines and printed in the log through
		/// DescribeImportAction, where the default 3 is named there as the replace-existing action.
		/// </summary>
		int importCertAction = 3;
		/// <summary>
		/// The value 99 turns off the check: ImportPfxCertificate calls ValidateImportStoreType
		/// only when this differs from 99.
		/// </summary>
		int importCertStoreType = 99;
		int validityTime = 365; // validity time (days)

		/// <summary>
		/// The current certificate; most operations require it, and SetCertificate refreshes
		/// extensions from it.
		/// </summary>
		Certificate2 certificate = new Certificate2();
		/// <summary>
		/// Extensions loaded from the current certificate. CreateCsr copies them into the request,
		/// and certificate creation uses them when customExtensions is empty.
		/// </summary>
		Asn1Support.ObjectList extensions  = new Asn1Support.ObjectList();
		/// <summary>
		/// Envelope items (OID name, data bytes, critical flag) edited through the
		/// CertCustomExtension settings and SetCustomExtension; when non-empty they replace
		/// extensions during certificate creation.
		/// </summary>
		Asn1Support.ObjectList customExtensions = new Asn1Support.ObjectList();

		bool replaceKey;
		bool encodeExportedCert;
		String certComment    = "";
		String certSubject    = "";
		/// <summary>
		/// Holds the password only in the form produced by StringUtil.EncodeText with mode 8;
		/// ResetDefaults seeds it from the current tick count.
		/// </summary>
		String encodedPassword    = "";
		String signatureAlgorithm    = "SHA256";
		String publicKeyAlgorithm    = "";
		String storePassword   = "";
		String csp    = "Microsoft Base Cryptographic Provider v1.0";
		String ksp   = "Microsoft Software Key Storage Provider";
		/// <summary>
		/// Names or holds the store, depending on storeType: a system store name such as the
		/// default "MY", a file path for file-based types, or the store bytes themselves for memory
		/// types.
		/// </summary>
		byte[] certData   = StringUtil.StringToBytes("MY");
		/// <summary>
		/// Output of SaveCertificate and ExportCertificate; the ExportedCert and SavedCert settings
		/// return it as text.
		/// </summary>
		byte[] exportedData   = ByteConstants.EmptyBytes;
		/// <summary>
		/// Replaced by a new writer at the start of each listing method; the Output methods write
		/// to it, so they assume one of those methods has already run.
		/// </summary>
		System.IO.StringWriter output;

		/// <summary>
		/// By MapPbeAlgorithmOid this default is the PBES2-AES-256-CBC OID; ResetDefaults may
		/// change both fields. The fields accept a friendly name or an OID, because every user maps
		/// them before use.
		/// </summary>
		String pfxKeyEncryptionAlgorithm     = "2.16.840.1.101.3.4.1.42";
		String pfxCertEncryptionAlgorithm     = "2.16.840.1.101.3.4.1.42";
		/// <summary>
		/// Semicolon-separated CA bundle paths passed to KeyCodec.ValidateChain and
		/// ChainValidator.SetExtraCertsPath when chains are built.
		/// </summary>
		String caCertFilePaths     = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		/// <summary>
		/// This field, requestUsageFlags and requestExtendedKeyUsage are read only by CreateCsr,
		/// which turns each non-empty one into a request extension.
		/// </summary>
		String requestSubjectAltNames     = "";
		String requestExtendedKeyUsage     = "";

		String exportFormat   = "PFX";
		String certificateOutputFormat = "PEM";

		/// <summary>
		/// Setting ExportFormat through ApplyConfigSetting sets this back to true, so a false value
		/// must be set after the format.
		/// </summary>
		bool exportPrivateKey = true;

		bool maskSensitive = true;

		/// <summary>
		/// Null when the constructor's source does not implement the listener interface; results
		/// then reach only the output writer, and log and error events are dropped.
		/// </summary>
		ICertificateEventListener eventListener;
		/// <summary>
		/// GenerateKey clears this and adds the new key, which also drops a key stored under
		/// "CSRKey"; the CSRKey setting replaces only the entry with that name.
		/// </summary>
		CertificateBundle keyBundle       = new CertificateBundle();
		int requestUsageFlags       = 0;
		/// <summary>
		/// LogMessage drops messages whose level is above this; LogCertificateContent writes
		/// nothing unless it is at least 3.
		/// </summary>
		int logLevel = 1;
		/// <summary>
		/// When true, IsInternalApiAvailable returns false and the managed paths are used;
		/// CreateCertificate and IssueCertificate set it to true for EdDSA and ECDSA keys and
		/// restore it in finally.
		/// </summary>
		public bool UseInternalSecurityApi = false;

		bool jwkExportX5c = false;
		bool searchMachineStore = true;

		/// <summary>
		/// Created on the first PKCS11DllPath get or set and released by ResetDefaults;
		/// ListCertificates builds its own provider instead.
		/// </summary>
		Pkcs11Provider pkcs11Provider = null;
		/// <summary>
		/// Time at which validity is judged; passed to CompareValidityAt and to both revocation
		/// checks.
		/// </summary>
		string validateTimePoint = "";
		string pkcs11SlotId = "";
		int pkcs11ListMode = 0;
		bool exportCertChain;
		string tpmMigrationPassword = "";

		/// <summary>
		/// Target for the IProtocolResponseSink callbacks; while it is null they are ignored.
		/// </summary>
		IProtocolResponseSink forwardSink = null;
		/// <summary>
		/// Keeping the delegate in a field keeps it reachable while native store enumeration calls
		/// back into OnStoreEnumerated.
		/// </summary>
		event NetworkNative.CertEnumSystemStoreCallback storeEnumCallback;
		/// <summary>
		/// True only on Windows, with NativeApiEnabled on and UseInternalSecurityApi off; this
		/// selects the native store classes throughout.
		/// </summary>
		internal bool IsInternalApiAvailable()
		{
			return IsWindows() && NativeApiEnabled && !UseInternalSecurityApi;
		}
		void InitStoreEnumCallback()
		{
			storeEnumCallback = OnStoreEnumerated;
		}

		/// <summary>
		/// Same as the three-argument constructor with useInternalApi false.
		/// </summary>
		internal CertificateManager(object source, object owner) : this(source, owner, false)
		{
		}

		internal CertificateManager(object source, object owner, bool useInternalApi) : base(owner) 
		{
			// Any other source leaves eventListener null.
			if( source is ICertificateEventListener ) {
				eventListener = (ICertificateEventListener)source;
			}

			UseInternalSecurityApi = useInternalApi;
			// The store enumeration callback is only needed by the native listing path, so it is
			// wired only when that path can be used.
			if (!useInternalApi && IsWindows()) {
				InitStoreEnumCallback();
			}
			// Runs last so that store type, certificate data, PBE algorithms and the seeded
			// password start from their defaults.
			ResetDefaults();
		}

		string FormatBytes(byte[] data)
		{
			// Encodes the bytes with mode 8 (the same mode SetPassword uses) and returns the
			// result as a string.
			return StringUtil.DecodeToString(StringUtil.EncodeBytes(8, data));
		}

		internal Asn1Support.ObjectList GetExtensionList()
		{
			return extensions;
		}

		internal Certificate2 GetCertificate()
		{
			return certificate;
		}

		/// <summary>
		/// Assigning null clears the certificate but leaves extensions as it was; a non-null value
		/// replaces extensions with the certificate's own list.
		/// </summary>
		internal void SetCertificate(Certificate2 value)
		{
			certificate = value;
			if (value != null) {
				extensions = value.LoadExtensions();
			}
		}

		internal void SetStoreType(int value) { storeType = value; }
		internal int GetStoreType() { return storeType; }

		/// <summary>
		/// Stores the whole array through SetCertDataRange; a null value throws at value.Length.
		/// </summary>
		internal void SetCertData(byte[] value) { SetCertDataRange(value, 0, value.Length); }
		internal void SetCertDataRange(byte[] value, int offset, int length) { certData = StringUtil.CopyRange(value, offset, length); }
		internal byte[] GetCertData() { return certData; }

		internal void SetStorePassword(string value) { storePassword  = value; }
		internal string GetStorePassword() { return storePassword; }

		internal int GetValidityTime() { return validityTime; }
		internal void SetValidityTime(int value) { validityTime = value; }

		internal int GetKeyLength() { return keyLength; }
		internal void SetKeyLength(int value) { keyLength = value; }

		internal int GetKeyType() { return keyType; }

		/// <summary>
		/// Any value other than 1 or 2 throws code 202 and leaves keyType unchanged.
		/// </summary>
		internal void SetKeyType(int value) 
		{
			if (value != 2 && value != 1) {
				throw new NativeException(202, "KeyType must be either 1 or 2.");
			}

			keyType = value; 
		}

		internal string GetCsp() { return csp; }
		internal void SetCsp(string value) { csp = value; }

		internal string GetKsp() { return ksp; }
		internal void SetKsp(string value)
		{ 
			ksp = value; 
		}

		internal int GetExponent() { return exponent; }
		internal void SetExponent(int value) { exponent = value; }

		/// <summary>
		/// Null is stored as "", so later string work on certSubject needs no null check.
		/// </summary>
		internal void SetSubject(string value) { certSubject  = value != null ? value : ""; }

		/// <summary>
		/// Null becomes an empty password before encoding.
		/// </summary>
		internal void SetPassword(string value)
		{
			if( value == null )
				value = "";

			encodedPassword = StringUtil.EncodeText(8, value);
		}

		internal void SetSignatureAlgorithm(string value) { signatureAlgorithm = value != null ? value : ""; }
		internal string GetSignatureAlgorithm() { return signatureAlgorithm; }
		internal void SetPublicKeyAlgorithm(string value) { publicKeyAlgorithm = value != null ? value : ""; }
		internal string GetPublicKeyAlgorithm() { return publicKeyAlgorithm; }

		internal string GetCaCertFilePaths() { return caCertFilePaths; }
		internal void SetCaCertFilePaths(string value) { caCertFilePaths = value; }

		internal string GetExportFormat() { return exportFormat; }
		internal void SetExportFormat(string value) { exportFormat = value; }

		internal bool GetExportPrivateKey() { return exportPrivateKey; }
		internal void SetExportPrivateKey(bool value) { exportPrivateKey = value; }

		internal byte[] GetExportedData() { return exportedData; }

		/// <summary>
		/// Case-insensitive: "opensshpublickey" is returned as "OpenSSH", and any other value, such
		/// as "PEM", is returned unchanged; SaveCertificate uses this mapped name.
		/// </summary>
		internal string GetOutputFormat()
		{
			if( StringUtil.EqualsIgnoreCase(certificateOutputFormat, "OpenSSHPublicKey") ) {
				return "OpenSSH";
			} else {
				return certificateOutputFormat;
			}
		}
		internal void SetMaskSensitive(bool value) { maskSensitive = value; }
		internal bool GetMaskSensitive() { return maskSensitive; }

		/// <summary>
		/// Each branch tests the setting name and then either returns the current value for a get
		/// or stores the value for a set; a set that stores something ends at the final return "".
		/// Branches joined with IsGet() are get-only, so a set of such a name matches no branch and
		/// reaches base.ApplyConfigSetting, as any unknown name does.
		/// </summary>
		protected internal override string ApplyConfigSetting(PropertyRequest request)
		{
			if( request.Is("CertValidityTime") ) {
				if( request.IsGet() )
					return GetValidityTime().ToString();
				else
					SetValidityTime(request.GetInt());

			} else if( request.Is("CertValidityOffset") ) {
				if( request.IsGet() ) 
					return validityOffset.ToString();
				else
					validityOffset = request.GetInt();
			} else if( request.Is("CertKeyLength") ) {
				if( request.IsGet() )
					return GetKeyLength().ToString();
				else
					SetKeyLength(request.GetInt());
			} else if( request.Is("CertIssuerCertURL") && request.IsGet() ) {
				// With no certificate loaded there is no authority information to read.
				if (GetCertificate()==null) { return ""; }

				// The list is read as pairs: an access-method OID at even index i and its
				// AccessDescription at i+1, so the loop steps by 2 and returns the location of the
				// first matching pair that has one.
				Asn1Support.ObjectList v = GetCertificate().GetAuthorityInfo();
				for (int i=0; i<v.GetSize(); i+=2) {
					if (v.GetItem(i).Equals("1.3.6.1.5.5.7.48.2")) {
						AccessDescription cd = (AccessDescription)v.GetItem(i+1);
						if (cd.AccessLocation != null) {
							return cd.AccessLocation;
						}
					}
				}
				return "";
			} else if( request.Is("CSP") ) {
				if( request.IsGet() )
					return GetCsp();
				else
					SetCsp(request.GetText());
			} else if( request.Is("KSP") ) {
				if( request.IsGet() )
					return GetKsp();
				else
					SetKsp(request.GetText());
			} else if( request.Is("CertKeyType") ) {
				if( request.IsGet() )
					return GetKeyType().ToString();
				else
				{
					SetKeyType(request.GetInt());
				}
			} else if( request.Is("CertFriendlyName") ) {
				if( request.IsGet() ) {
					if( certificate != null ) {
						return certificate.GetIssuerName();
					}
				}
			} else if( request.Is("CertificateOutputFormat") ) {
				if( request.IsGet() )
					return certificateOutputFormat;
				else
					certificateOutputFormat = request.GetValue();
			} else if( request.Is("ExportFormat") ) {
				if( request.IsGet() )
					return exportFormat;
				else {
					exportFormat = request.GetValue();
					// Choosing a format resets exportPrivateKey to true.
					exportPrivateKey = true;
				}
			} else if( request.Is("CertComment") ) {
				if( request.IsGet() )
					return certComment;
				else
					certComment = request.GetText();
			} else if( request.Is("ImportCertAction") ) {
				if( request.IsGet() )
					return importCertAction.ToString();
				else {
					importCertAction = request.GetInt();
				}
			} else if( request.Is("CertSignatureAlgorithm") ) {
				if( request.IsGet() )
					return GetSignatureAlgorithm();
				else
					SetSignatureAlgorithm(request.GetText());
			} else if( request.Is("CertPublicKeyAlgorithm") ) {
				if( request.IsGet() )
					return GetPublicKeyAlgorithm();
				else
					SetPublicKeyAlgorithm(request.GetText());
			} else if( request.Is("ReplaceKey") ) {
				if( request.IsGet() )
					return replaceKey.ToString();
				else
					replaceKey = request.GetBool();
			} else if( request.Is("KeyFormat") ) {
				if( request.IsGet() )
					return KeyCodec.DefaultIndex.ToString();
				else
					KeyCodec.DefaultIndex = request.GetInt();
			} else if( request.Is("RequestSubjectAltNames") ) {
				if( request.IsGet() )
					return requestSubjectAltNames;
				else
					requestSubjectAltNames = request.GetValue();
			} else if( request.Is("RequestUsageFlags") ) {
				if( request.IsGet() )
					return requestUsageFlags.ToString();
				else
					requestUsageFlags = request.GetInt();
			} else if( request.Is("RequestExtendedKeyUsage") ) {
				if( request.IsGet() )
					return requestExtendedKeyUsage;
				else
					requestExtendedKeyUsage = request.GetValue();
			} else if( request.Is("CertUsageFlags") ) {
				if( request.IsGet() ) {
					// With a certificate loaded the key usage comes from its extension; otherwise
					// from the matching custom extension, which may be null when none is set.
					byte[] index = certificate != null ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtension("2.5.29.15");
				
					return KeyCodec.DecodeKeyUsageBits(index).ToString();
				}
				else {
					if (certificate != null) {
						// Holds the certificate's previous new-certificate flag; the flag is
						// forced on so the setter accepts the change and is restored in finally,
						// even if the setter throws.
						bool iThrowExceptionIfCrit = certificate.IsNewCertificate();
						try {
							certificate.SetIsNew(true);
							certificate.SetKeyUsage(request.GetInt());
						} finally {
							certificate.SetIsNew(iThrowExceptionIfCrit);
						}
					}
					else {
						byte[] val = null;
						// Zero removes the custom key-usage extension through
						// SetCustomExtension(null); any other value is written as a two-byte bit
						// field, e.g. 160 becomes IntToBytes(160, 2) before encoding.
						if (request.GetInt() != 0) {
							KeyUsageExtension usageBits = new KeyUsageExtension(); usageBits.Bits = StringUtil.IntToBytes(request.GetInt(), 2);
							val = usageBits.Encode();
						}
						SetCustomExtension("2.5.29.15", val);
					}
				}
			} else if( request.Is("CertUsage") ) {
				if( request.IsGet() ) {
					// Key usage bits are decoded first and then turned into their names by
					// FormatKeyUsageNames.
					byte[] index = certificate != null ? certificate.GetExtensionValue("2.5.29.15") : GetCustomExtension("2.5.29.15");
					return KeyCodec.FormatKeyUsageNames(KeyCodec.DecodeKeyUsageBits(index));
				}
				else {
					if (certificate != null) {
						bool iThrowExceptionIfCrit = certificate.IsNewCertificate();
						try {
							certificate.SetIsNew(true);
							certificate.SetKeyUsageText(request.GetText());
						} finally {
							certificate.SetIsNew(iThrowExceptionIfCrit);
						}
					}
					else {
						byte[] val = null;
						if (request.GetInt() != 0) {
							KeyUsageExtension usageBits = new KeyUsageExtension(); usageBits.Bits = StringUtil.IntToBytes(request.GetInt(), 2);
							val = usageBits.Encode();
						}
						SetCustomExtension("2.5.29.15", val);
					}
				}
			} else if( request.Is("SubjectAltNames") || request.Is("CertSubjectAltNames") ) {
				if( request.IsGet() ) {
					byte[] index = certificate != null ? certificate.GetExtensionValue("2.5.29.17") : GetCustomExtension("2.5.29.17");
					// A missing subject-alternative-name extension reads as "" rather than null.
					if (index != null) return KeyCodec.FormatSubjectAltNames(index);
					return "";
				}
				else {
					if (certificate != null) {
						bool iThrowExceptionIfCrit = certificate.IsNewCertificate();
						try {
							certificate.SetIsNew(true);
							certificate.SetSubjectAltNames(request.GetText());
						} finally {
							certificate.SetIsNew(iThrowExceptionIfCrit);
						}
					}
					else {
						// Empty text yields null, which removes the custom SAN extension; other
						// text is parsed into GeneralNames and DER-encoded.
						byte[] val = StringUtil.IsNullOrEmpty(request.GetText()) ? null 
							: KeyCodec.ParseSubjectAltNames(request.GetText()).Encode();
						SetCustomExtension("2.5.29.17", val);
					}
				}
			} else if( request.Is("CertExtendedKeyUsage") ) {
				if( request.IsGet() ) {
					byte[] index = certificate != null ? certificate.GetExtensionValue("2.5.29.37") : GetCustomExtension("2.5.29.37");
					return KeyCodec.FormatOidList(index);
				}
				else {
					if (certificate != null) {
						bool iThrowExceptionIfCrit = certificate.IsNewCertificate();
						try {
							certificate.SetIsNew(true);
							certificate.SetEnhancedKeyUsage(request.GetText());
						} finally {
							certificate.SetIsNew(iThrowExceptionIfCrit);
						}
					}
					else {
						// Empty text removes the custom extended-key-usage extension; otherwise
						// the OID list text is encoded by KeyCodec.EncodeOidList.
						byte[] val = StringUtil.IsNullOrEmpty(request.GetText()) ? null 
							: KeyCodec.EncodeOidList(request.GetText());
						SetCustomExtension("2.5.29.37", val);
					}
				}
			} else if( request.Is("BasicConstraints") ) {
				if (request.IsGet()) {
					byte[] index = certificate != null ? certificate.GetExtensionValue("2.5.29.19") : GetCustomExtension("2.5.29.19");
					if (index != null) {
						// The basic-constraints extension is exchanged as raw hex of its encoded
						// value in both directions, with no parsing.
						string bc = StringUtil.ToHexString(index);
						if (bc == null) {
							return "";
						}
						return bc;
					}
					else {
						return "";
					}
				} else {

					if (certificate != null) {
						bool iThrowExceptionIfCrit = certificate.IsNewCertificate();
						try {
							certificate.SetIsNew(true);

							certificate.SetExtensionValue("2.5.29.19",
								StringUtil.FromHexString(request.GetValue()));
						}
						finally {
							certificate.SetIsNew(iThrowExceptionIfCrit);
						}
					}
					else {
						byte[] val = StringUtil.FromHexString(request.GetValue());
						SetCustomExtension("2.5.29.19", val);
					}
				}
			} else if( request.Is("CertIsGenerated") && request.IsGet() ) {
				// True only when a certificate is loaded and it reports an archived key.
				return ((certificate != null) && (certificate.HasArchivedKey())).ToString();
			} else if( request.Is("ExportedCert") ) {
				// No IsGet() test here, so a set returns the same text. The bytes are encoded with
				// mode 8 only when NeedsEncoding says they are not already text.
				return StringUtil.BytesToText( StringUtil.NeedsEncoding(exportedData) ? StringUtil.EncodeBytes(8, exportedData) : exportedData );
			} else if( request.Is("SavedCert") && request.IsGet() ) {
				return StringUtil.BytesToText( StringUtil.NeedsEncoding(exportedData) ? StringUtil.EncodeBytes(8, exportedData) : exportedData );
			} else if( request.Is("JWKAlgorithm") ) {
				if( request.IsGet() ) {
					if( certificate != null ) {
						// JWK fields live in the certificate's store attributes under prefixed
						// keys; ExportCertificate cuts the first 6 characters when logging them,
						// e.g. "JWK_2_alg" becomes "alg".
						return (string)ThreadWaiter.GetValue(certificate.GetStoreAttributes(), "JWK_2_alg");
					}
					return "";
				}
				// Unlike the getter, the setter needs a loaded certificate, because the value is
				// stored on it; it throws 202 otherwise.
				if( certificate == null ) {
					throw new NativeException(202, "Cert must be set before attempting to set this configuration setting.");
				}

				ThreadWaiter.SetValue(certificate.GetStoreAttributes(), "JWK_2_alg", request.GetValue());
			} else if( request.Is("JWKKeyId") ) {
				if(request.IsGet()) {
					if(certificate != null) {
						return (string)ThreadWaiter.GetValue(certificate.GetStoreAttributes(), "JWK_2_kid");
					}
					return "";
				}
				if(certificate == null) {
					throw new NativeException(202, "Cert must be set before attempting to set this configuration setting.");
				}

				ThreadWaiter.SetValue(certificate.GetStoreAttributes(), "JWK_2_kid", request.GetValue());
			} else if( request.Is("JWKKeyOps") ) {
				if(request.IsGet()) {
					if(certificate != null) {
						return (string)ThreadWaiter.GetValue(certificate.GetStoreAttributes(), "JWK_1_key_ops");
					}
					return "";
				}
				if(certificate == null) {
					throw new NativeException(202, "Cert must be set before attempting to set this configuration setting.");
				}

				ThreadWaiter.SetValue(certificate.GetStoreAttributes(), "JWK_1_key_ops", request.GetValue());
			} else if( request.Is("JWKUse") ) {
				if(request.IsGet()) {
					if(certificate != null) {
						return (string)ThreadWaiter.GetValue(certificate.GetStoreAttributes(), "JWK_2_use");
					}
					return "";
				}
				if(certificate == null) {
					throw new NativeException(202, "Cert must be set before attempting to set this configuration setting.");
				}

				ThreadWaiter.SetValue(certificate.GetStoreAttributes(), "JWK_2_use", request.GetValue());
			} else if( request.Is("JWKExportX5C") ) {
				if(request.IsGet()) {
					return jwkExportX5c.ToString();
				} else {
					jwkExportX5c = request.GetBool();
				}
			} else if( request.Is("CACertFilePaths") ) {
				if( request.IsGet() ) {
					return caCertFilePaths;
				}
				else {
					caCertFilePaths = request.GetValue();
				}
			} else if( request.Is("ImportCertFormat") && request.IsGet() ) {
				return "";
			} else if( request.Is("CSRKey") ) {
				if( request.IsGet() ) {
					KeyStore ctl = keyBundle.FindKey("CSRKey");
					if( ctl != null ) {
						return KeyCodec.ExportPkcs8(ctl);
					}

					return "";
				} else {
					KeyStore ctl = new KeyStore();

					try {
						KeyCodec.ImportPrivateKeyText(ctl, request.GetValue());
					} catch (System.Exception ex) {
						throw new NativeException(202, "Invalid key: " + NativeException.GetMessage(ex));
					}


					if( !ctl.HasPrivateKey() ) {
						throw new NativeException(202, "Invalid key. Private key is required.");
					}

					keyBundle.RemoveKey("CSRKey");
					ctl.SetKeyName("CSRKey");
					keyBundle.AddKey(ctl);
				}
			} else if( request.Is("CreatedKey") ) {
				if( !keyBundle.HasKey() ) {
					return "";
				}

				if( request.IsGet() ) {
					return KeyCodec.ExportPkcs8Protected(keyBundle.GetKey(), "") + LineBreak + KeyCodec.ExportPkcs8Unprotected(keyBundle.GetKey());
				}
				else {
					return KeyCodec.ExportPkcs8Protected(keyBundle.GetKey(), request.GetValue()) + LineBreak + KeyCodec.ExportPkcs8Unprotected(keyBundle.GetKey());
				}
			} else if( request.Is("LogLevel") ) {
				if( request.IsGet() )
					return logLevel.ToString();
				else
					logLevel = request.GetInt();
			} else if( request.Is("EncodeExportedCert") ) {
				if( request.IsGet() )
					return encodeExportedCert.ToString();
				else
					encodeExportedCert = request.GetBool();
			} else if( request.Is("ImportCertStoreType") ) {
				if( request.IsGet() )
					return importCertStoreType.ToString();
				else
					importCertStoreType = request.GetInt();
			} else if( request.Is("CertCustomExtensionCount") ) {
				// Setting a count clears the list, including extensions added through the usage
				// and SAN settings, and adds that many empty Envelopes, e.g. 2 gives items at
				// index 0 and 1 for the indexed settings below to fill.
				if( request.IsGet() ) {
					return customExtensions.GetSize().ToString();
				} else {
					customExtensions.Clear();
					for (int i=0; i<request.GetInt(); i++) {
						customExtensions.Add(new Envelope());
					}				
				}
			} else if( request.Is("CertCustomExtensionCritical") ) {
				// An index at or past the count set by CertCustomExtensionCount throws 202.
				if (request.GetIndex()>=customExtensions.GetSize()) {
					throw new NativeException(202, "Index out of Extensions boundary");
				}
				Envelope eCur = (Envelope)customExtensions.GetItem(request.GetIndex());

				if( request.IsGet() )
					return eCur.GetEncoded().ToString();
				else
					eCur.SetEncoded(request.GetBool());
			} else if( request.Is("CertCustomExtensionOID") ) {
				if (request.GetIndex()>=customExtensions.GetSize()) {
					throw new NativeException(202, "Index out of Extensions boundary");
				}
				Envelope eCur = (Envelope) customExtensions.GetItem(request.GetIndex());

				if( request.IsGet() )
					return eCur.GetName();
				else
					eCur.SetName(request.GetValue());
			} else if( request.Is("CertCustomExtensionValue") ) {
				if (request.GetIndex()>=customExtensions.GetSize()) {
					throw new NativeException(202, "Index out of Extensions boundary");
				}
				Envelope key = (Envelope) customExtensions.GetItem(request.GetIndex());
			
				if( request.IsGet() )
					return StringUtil.ToHexString(key.GetData());
				else
					key.SetData(StringUtil.FromHexString(request.GetValue()));
			} else if( request.Is("X509Algorithm") && request.IsGet() ) {
				if( certificate != null ) {
					return certificate.GetSubjectOrganization();
				}
			} else if( request.Is("X509SignatureAlgorithm") && request.IsGet() ) {
				if( certificate != null ) {
					return certificate.GetIssuerOrganization();
				}
			} else if( request.Is("SearchMachineStore") ) {
				if( request.IsGet() ) {
					return searchMachineStore.ToString();
				}
				searchMachineStore = request.GetBool();
			} else if( IsWindows() && request.Is("PKCS11DllPath") ) {
				// The provider is built on the first get or set, so reading the path before any
				// set creates one.
				if( pkcs11Provider == null ) {
					pkcs11Provider = new Pkcs11Provider(null, LockObject);
				}

				if( request.IsGet() ) {
					return pkcs11Provider.GetLibraryPath();
				}
				else {
					pkcs11Provider.SetLibraryPath(request.GetValue());
				}
			} else if( IsWindows() && request.Is("PKCS11ListSlots") ) {
				// Returns "" until PKCS11DllPath has created a provider.
				if( pkcs11Provider == null ) return "";

				pkcs11Provider.Initialize();

				String slots = "";
				List<DeviceRecord> records = pkcs11Provider.GetSlots();
				for( int i = 0; i < records.Count; i++ ) {
					DeviceRecord record = records[i];
					// Each slot becomes one line: index;title;location;active;model;vendor;serial,
					// ended by LineBreak.
					slots += record.Index + ";" + record.Title + ";" + record.Location + ";" + record.IsActive + ";" + record.Model + ";" +
						record.Vendor + ";" + record.SerialNumber + LineBreak;
				}
				return slots;
			} else if( IsWindows() && request.Is("PKCS11ParseStore") ) {
				// Expects "hexdata;password": part 0 is decoded from hex and part 1 is the
				// password for a store-type-20 certificate; the result is "dllpath;slotid" taken
				// from its store attributes. Input with fewer than two parts throws
				// IndexOutOfRangeException.
				string[] parts = StringUtil.Split(request.GetValue(), ";");
				Certificate2 storeCert = new Certificate2(20, StringUtil.FromHexString(parts[0]), parts[1], "*");

				String dllPath = (string)ThreadWaiter.GetValue(storeCert.GetStoreAttributes(), "PKCS11_DLL_PATH");
				int slotId = (int)ThreadWaiter.GetValue(storeCert.GetStoreAttributes(), "PKCS11_SLOT_ID");
				return dllPath + ";" + slotId.ToString();
			} else if( IsWindows() && request.Is("PKCS11SlotId") ) {
				if( request.IsGet() ) {
					return pkcs11SlotId;
				}
				else {
					pkcs11SlotId  = request.GetValue();
				}
			} else if( IsWindows() && request.Is("PKCS11ListMode") ) {
				if( request.IsGet() )
					return pkcs11ListMode.ToString();
				else
					pkcs11ListMode = request.GetInt();

			} else if( request.Is("HasOCSP") && request.IsGet() ) {
				bool result = (certificate == null)? true: false;
				if (certificate != null) {
					byte[] val = certificate.GetExtensionValue("1.3.6.1.5.5.7.1.1");
					result = (val!=null) && (val.Length!=0);
				}
				return result.ToString();
			} else if( request.Is("HasCRL") && request.IsGet() ) {
				bool result = (certificate == null)? true: false;
				if (certificate != null) {
					byte[] val = certificate.GetExtensionValue("2.5.29.31");
					result = (val!=null) && (val.Length!=0);
				}
				return result.ToString();
			} else if( request.Is("CheckOCSP") ) {
				// The check runs for a get or a set alike, and the setting itself returns "".
				CheckOcspStatus();
			} else if( request.Is("CheckCRL") ) {
				CheckCrlStatus();
			} else if( request.Is("CertValidateTimePoint") ) {
				if( request.IsGet() )
					return validateTimePoint;
				else
					validateTimePoint  = request.GetValue();
			} else if( request.Is("PFXKeyEncryptionAlgorithm") ) {
				if ( request.IsGet() )
					return pfxKeyEncryptionAlgorithm;
				else {
					// IsPbes1Algorithm maps the value first, so in FIPS mode a PBES1 friendly name
					// and its OID are both refused.
					if( ByteConstants.FipsMode && IsPbes1Algorithm(request.GetValue()) ) {
						throw new NativeException(ErrorUnsupportedInFipsMode, "PBES1 Algorithm " + request.GetValue() + " is not supported in FIPS mode.");
					}
					pfxKeyEncryptionAlgorithm  = request.GetValue();
				}
			} else if( request.Is("PFXCertEncryptionAlgorithm") ) {
				if ( request.IsGet() )
					return pfxCertEncryptionAlgorithm;
				else {
					if( ByteConstants.FipsMode && IsPbes1Algorithm(request.GetValue()) ) {
						throw new NativeException(ErrorUnsupportedInFipsMode, "PBES1 Algorithm " + request.GetValue() + " is not supported in FIPS mode.");
					}
					pfxCertEncryptionAlgorithm  = request.GetValue();
				}
			} else if( request.Is("TPMMigrationPassword") ) {
				if ( request.IsGet() ) {
					return tpmMigrationPassword;
				}
				else {
					tpmMigrationPassword  = request.GetValue();
				}
			} else if( request.Is("MaskSensitiveData") || request.Is("MaskSensitive") ) {
				if( request.IsGet() ) {
					return GetMaskSensitive().ToString();
				}
				else {
					SetMaskSensitive(request.GetBool());
				}
			} else if( request.Is("ExportCertChain") ) {
				if( request.IsGet() ) {
					return exportCertChain.ToString();
				}
				else {
					exportCertChain = request.GetBool();
				}
			}
			else {
				return base.ApplyConfigSetting(request);
			}

			return "";
		}

		internal void LoadCertificate(string value)
		{
			// Goes through SetCertificate, so the extensions list is reloaded from the parsed
			// certificate.
			SetCertificate(new Certificate2(value));
		}

		/// <summary>
		/// Encodes the current certificate in the output format with no private key and an empty
		/// password, leaving the result in exportedData; the file is written only when a name is
		/// given. An exporter error with code 292 (unsupported format) is reported as 202 with the
		/// format name.
		/// </summary>
		internal void SaveCertificate(string fileName)
		{
			if( certificate == null ) {
				string s = "A certificate must be specified prior to this operation.";
				throw new NativeException(272, s);
			}

			string format  = GetOutputFormat();
			Hashtable  ht = new Hashtable();

			// Only JWK output carries the certificate's JWK attributes.
			if( StringUtil.EqualsIgnoreCase("JWK", format) ) {
				ThreadWaiter.SetValue(ht, "CertAttrs", certificate.GetStoreAttributes());
			}

			if( certComment.Length > 0 ) {
				ThreadWaiter.SetValue(ht, "Comment", certComment);
			}

			try {
				// P7B takes the chain encoding from the certificate and skips
				// KeyCodec.ExportCertificate.
				if ( StringUtil.EqualsIgnoreCase("P7B", format) )
					exportedData = certificate.GetChainPkcs7();
				else {
					exportedData = KeyCodec.ExportCertificate(certificate.GetExportArchive(), format, false, "", ht,
						MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
				}
			} catch (NativeException ex) { 
				if( ex.GetCode() == 292 ) {
					string message = String.Format("CertificateOutputFormat \"{0}\" not supported.", certificateOutputFormat);
					throw new NativeException(202, message);
				}
				throw ex;
			}

            // With no file name the caller reads the result through GetExportedData or the
            // ExportedCert setting.
            if (StringUtil.IsNullOrEmpty(fileName)) return;

			Asn1Support.FileWriteStream fo = null;
			try {
				fo = new Asn1Support.FileWriteStream( fileName );
				fo.WriteBytes(exportedData);
			} catch( NativeException ) {
				// fo is still null when the stream constructor threw, which marks an open failure;
				// otherwise writing failed.
				if( fo == null ) {
					throw new NativeException(ErrorCannotOpenFile, "Cannot open certificate file.");
				} else {
					throw new NativeException(ErrorCannotReadFile, "Cannot read from certificate file.");
				}
			} finally {
				if( fo != null ) {
					fo.Close();
				}
			}
		}

		/// <summary>
		/// Creates a new certificate and key with no issuer certificate passed, routes the result
		/// by storeType, and loads it as the current certificate. UseInternalSecurityApi is saved,
		/// may be forced on for EdDSA and ECDSA keys, and is restored in finally on every exit.
		/// </summary>
		internal void CreateCertificate(string subject, int serialNumber)
		{
			bool bak = UseInternalSecurityApi;

			// Upper-casing makes the test case-insensitive: "Ed25519" becomes "ED25519" and
			// matches. The TPM provider is tested first, so with it the algorithm never forces the
			// managed path.
			string algorithm = publicKeyAlgorithm.ToUpper();
			if (ksp.Equals("Microsoft Platform Crypto Provider")) {
				if (!IsInternalApiAvailable()) {
					throw new NativeException(ErrorNotAvailable, "TPM functionality is not supported when UseInternalSecurityAPI=true");
				}
			} else if (algorithm.Equals("ED25519") ||
				algorithm.Equals("ED448") ||
				algorithm.StartsWith("ECDSA_", System.StringComparison.Ordinal)) {
				UseInternalSecurityApi = true;
			}

			try {
				string s = "UseInternalSecurityAPI=" + UseInternalSecurityApi;
				LogInfo("Creating certificate:\n" +
					"\tSubject: " + subject + "\n" +
					"\tSerial Number: " + serialNumber.ToString() + "\n" +
					"\tValidity Offset: " + validityOffset.ToString() +"\n" +
					"\tValidity Time: " + validityTime.ToString() + "\n" +
					"\tIssuer: null\n" +
					"\tCSP: " + csp + "\n" +
					"\tKSP: " + ksp + "\n" +
					"\tKey Length: " + keyLength.ToString() +"\n" +
					"\tSignature Algorithm: " + signatureAlgorithm + "\n" +
					"\tPublic Key Algorithm: " + publicKeyAlgorithm);

				// Only these six store types are supported; any other throws ErrorNotAvailable
				// once the log line has been written.
				if ( storeType == 0 ||
					storeType == 1 ||
					storeType == 2 ||
					storeType == 3 ||
					storeType == 6 ||
					storeType == 7) {

					LogInfo("Creating PFX certificate and setting it to the Certificate property.");
					// Builds the certificate and key as bytes protected by storePassword; the
					// current certificate's handle is passed when one is loaded, and
					// customExtensions win over the loaded extensions when non-empty.
					byte[] CertValue = KeyCodec.ExportKeyMaterial(subject, serialNumber, storePassword, 
						validityOffset, validityTime, null, certificate == null ? null : certificate.GetHandle(), customExtensions.GetSize() > 0 ? customExtensions : GetExtensionList(), keyLength, signatureAlgorithm,
						publicKeyAlgorithm, MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));

					if( storeType == 1 || storeType == 0 ) {
						LogInfo("Adding newly created certificate into Windows " +
							(storeType == 1 ? "machine" : "user") + " store.");

						CertificateBundle certification = new CertificateBundle();

						certification.Load(CertValue, false, storePassword);

						// Uses the configured KSP and TPM migration password; ImportIntoStore
						// accepts only store types 0 and 1.
						ImportIntoStore(certification, storePassword, subject, ksp, tpmMigrationPassword);
					}
					else if( storeType == 2 ) {
						// The PFX bytes go to the file named by certData, and certData keeps the
						// path so the final SetCertificate reads that file.
						Asn1Support.FileWriteStream fo = new Asn1Support.FileWriteStream( StringUtil.BytesToPath(certData) );
						fo.WriteBytes(CertValue);
						fo.Close();
					}
					else if( storeType == 3 ) { // if memory store
						// For the memory store certData becomes the created bytes themselves.
						certData = StringUtil.CopyBytes(CertValue);
					}
					else {
						// For types 6 and 7 the PFX is reparsed as a type-3 memory certificate so
						// its archive can be re-exported as X509 text followed by the private key
						// (PKCS1 for RSA and DSA, else PKCS8), both with an empty password.
						Certificate2 ccc = new Certificate2(3, CertValue, storePassword, "*", s);
						CertificateBundle ksc = ccc.GetExportArchive();

						byte[] oMy = KeyCodec.ExportCertificate(ksc, "X509", false, "", new Hashtable(),
						MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
						byte[] privatekey = KeyCodec.ExportCertificate(ksc, ksc.GetKey().IsRsa()
							|| ksc.GetKey().IsDsa() ? "PKCS1" : "PKCS8",
							true,
							"", new Hashtable(),
							MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));

						String temp = StringUtil.BytesToText(oMy) + StringUtil.BytesToText(privatekey);

						// Type 6 writes the text to the file named by certData; type 7 keeps it in
						// certData.
						if( storeType == 6 ) {
							Asn1Support.FileWriteStream fo = new Asn1Support.FileWriteStream( StringUtil.BytesToPath(certData) );
							fo.WriteBytes(StringUtil.TextToBytes(temp));
							fo.Close();
						}
						else {
							certData = StringUtil.TextToBytes(temp);
						}
					}
				} else {
					throw new NativeException(ErrorNotAvailable, "Functionality not available");
				}

				LogInfo("Successfully created certificate, setting it to the Certificate property.");
				// For file-based types certData is a path, and LogCertificateContent reads that
				// file when it exists.
				LogCertificateContent(certData, "Created certificate content");
				// The result is reloaded from the store just written, selected by subject; for
				// types 0 and 1 certData still names the system store.
				SetCertificate(new Certificate2(storeType, certData, storePassword, subject, s));
			} finally {
				UseInternalSecurityApi = bak;
			}
		}

		/// <summary>
		/// Same routing as CreateCertificate, but the current certificate is the issuer and must be
		/// loaded with its key handle, since it is read without a null check. The store type is
		/// checked before logging, there is no TPM provider check, and store imports always use the
		/// software KSP with no migration password.
		/// </summary>
		internal void IssueCertificate(string subject, int serialNumber)
		{
			if( storeType != 0
				&& storeType != 1
				&& storeType != 2 
				&& storeType != 3
				&& storeType != 6
				&& storeType != 7 ) {
				throw new NativeException(ErrorNotAvailable, "Functionality not available");
			}

			bool bak = UseInternalSecurityApi;
			string algorithm = publicKeyAlgorithm.ToUpper();
			if (algorithm.Equals("ED25519") ||
				algorithm.Equals("ED448") ||
				algorithm.StartsWith("ECDSA_", System.StringComparison.Ordinal)) {
				UseInternalSecurityApi = true;
			}

			try {
				string s = "UseInternalSecurityAPI=" + UseInternalSecurityApi;
				LogInfo("Issuing a certificate:\n" +
					"\tSubject: " + subject + "\n" +
					"\tSerial Number: " + serialNumber.ToString() + "\n" +
					"\tValidity Offset: " + validityOffset.ToString() +"\n" +
					"\tValidity Time: " + validityTime.ToString() + "\n" +
					"\tIssuer Subject: " + certificate.GetIdentifier() + "\n" +
					"\tCSP: " + csp + "\n" +
					"\tKey Length: " + keyLength.ToString() +"\n" +
					"\tSignature Algorithm: " + signatureAlgorithm);

				LogInfo("Issuing certificate and setting it to the Certificate property.");

				byte[] CertValue = KeyCodec.ExportKeyMaterial(subject, serialNumber, storePassword,
					validityOffset, validityTime, certificate, certificate.GetHandle(),  customExtensions.GetSize() > 0 ? customExtensions : GetExtensionList(), keyLength, signatureAlgorithm,
					publicKeyAlgorithm, MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));				

				if( storeType == 0 || storeType == 1 ) {
					LogInfo("Adding newly issued certificate into Windows " +
						(storeType == 1 ? "machine" : "user") + " store.");

					CertificateBundle certification = new CertificateBundle();

					certification.Load(CertValue, false, storePassword);

					ImportIntoStore(certification, storePassword, subject, "Microsoft Software Key Storage Provider", "");
				}
				else if( storeType == 2 ) {
					Asn1Support.FileWriteStream fo = new Asn1Support.FileWriteStream( StringUtil.BytesToPath(certData) );
					fo.WriteBytes(CertValue);
					fo.Close();
				}
				else if( storeType == 3 ) { // if memory store
					certData = StringUtil.CopyBytes(CertValue);
				}
				else {
					Certificate2 ccc = new Certificate2(3, CertValue, storePassword, "*", s);
					CertificateBundle ksc = ccc.GetExportArchive();

					byte[] oMy = KeyCodec.ExportCertificate(ksc, "X509", false, "", new Hashtable(),
						MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
					byte[] privatekey = KeyCodec.ExportCertificate(ksc, ksc.GetKey().IsRsa()
						|| ksc.GetKey().IsDsa() ? "PKCS1" : "PKCS8",
						true,
						"", new Hashtable(),
						MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));

					String temp = StringUtil.BytesToText(oMy) + StringUtil.BytesToText(privatekey);

					if( storeType == 6 ) {
						Asn1Support.FileWriteStream fo = new Asn1Support.FileWriteStream( StringUtil.BytesToPath(certData) );
						fo.WriteBytes(StringUtil.TextToBytes(temp));
						fo.Close();
					}
					else {
						certData = StringUtil.TextToBytes(temp);
					}
				}

				LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
				SetCertificate(new Certificate2(storeType, certData, storePassword, subject, s));
			} finally {
				UseInternalSecurityApi = bak;
			}
		}



		/// <summary>
		/// Calls SaveToStore on the current certificate, then clears it; throws 272 when none is
		/// loaded.
		/// </summary>
		internal void ClearCertificate()
		{
			if( certificate == null ) {
				string s = "A certificate must be specified prior to this operation.";
				throw new NativeException(272, s);
			}

			certificate.SaveToStore();
			SetCertificate(null);
		}

		/// <summary>
		/// Parses the input as a bundle, selects the entry matching subject, and imports it into
		/// the system store chosen by storeType. The TPM provider is refused without the native
		/// API, and the bundle's parse log is written even when loading or selection throws.
		/// </summary>
		internal void ImportPfxCertificate(string data, string password, string subject)
		{
			if (ksp.Equals("Microsoft Platform Crypto Provider") && !IsInternalApiAvailable()) {
				throw new NativeException(ErrorNotAvailable, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}
			LogInfo("Parsing the input certificate. (data: " + data + ", password: " + (GetMaskSensitive() ? MaskedValue : password) +
				", subject: " + subject + ")");

			LogCertificateContent(StringUtil.ParseInput(data), "Input certificate");

			CertificateBundle ccc = new CertificateBundle();
			try {
				ccc.Load(StringUtil.ParseInput(data), true, password);
				ccc.SelectSubject(subject);
			} finally {
				LogInfo(ccc.GetLog());
			}

			if( importCertStoreType != 99 ) {
				ValidateImportStoreType(importCertStoreType, ccc.GetBundleType());
			}

			ImportIntoStore(ccc, password, subject, ksp, tpmMigrationPassword);
		}

		/// <summary>
		/// Store types 0 and 1 and unlisted values accept any actual type, as do 4 and 5. The
		/// groups {6, 8, 13} and {7, 9, 10} accept any member of their group, and the rest need an
		/// exact match: expected 8 with actual 6 passes, expected 2 with actual 3 throws 271.
		/// </summary>
		void ValidateImportStoreType(int expected, int actual)
		{
			if( expected == 0 || expected == 1 ) {
				return;
			}

			// Built before the switch so every mismatch case throws the same message naming both
			// types.
			NativeException ep = new NativeException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + KeyCodec.FormatName(expected)
				+ ", actual: " + KeyCodec.FormatName(actual) + ")");

			switch( expected ) {
			case 2:
				if( actual == 2 ) { break; }
				throw ep;
			case 3:
				if( actual == 3 ) { break; }
				throw ep;
			case 6:
			case 8:
			case 13:
				if( actual == 8 || actual == 6 || actual == 13 ) { break; }
				throw ep;
			case 7:
			case 9:
			case 10:
				if( actual == 9 || actual == 7 || actual == 10 ) { break; }
				throw ep;
			case 11:
				if( actual == 11 ) { break; }
				throw ep;
			case 12:
				if( actual == 12 ) { break; }
				throw ep;
			case 14:
				if( actual == 14 ) { break; }
				throw ep;
			case 15:
				if( actual == 15 ) { break; }
				throw ep;
			case 16:
				if( actual == 16 ) { break; }
				throw ep;
			case 17:
				if( actual == 17 ) { break; }
				throw ep;
			case 18:
				if( actual == 18 ) { break; }
				throw ep;
			case 19:
				if( actual == 19 ) { break; }
				throw ep;
			case 4:
			case 5:
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Accepts only store types 0 and 1, else throws 282. On the native path the import call is
		/// chosen from the provider name and the bundle kind, with the TPM provider taking
		/// precedence over PKCS12, PEM and DER; otherwise the managed provider imports it. The
		/// store is disconnected in finally either way.
		/// </summary>
		void ImportIntoStore(CertificateBundle bundle, string password, string subject, string provider, string migrationPassword)
		{
			if( storeType != 1 && storeType != 0 ) {
				string message = "Cannot import certificates into a " + KeyCodec.FormatName(storeType) + " store.";
				throw new NativeException(282, message);
			}

			LogInfo("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
			LogInfo("Import Certificate Action: " + importCertAction.ToString() + " (" + DescribeImportAction(importCertAction) + ")");

			if (IsInternalApiAvailable()) {
				WindowsStore wst = new WindowsStore();

				// The store is set up from storeType, certData and storePassword, so certData must
				// name the target system store here.
				wst.SendPacket(storeType, certData, storePassword);

				try {
					if ( provider.Equals("Microsoft Platform Crypto Provider") ) {
						wst.ImportTpmKey(bundle.GetKey(), bundle.GetContainer().GetName(), importCertAction, migrationPassword);
					}
					else if ( bundle.IsPkcs12() ) {
						wst.ImportPkcs12(bundle.GetPkcs12Data(), subject, password, importCertAction);
					}
					else if ( bundle.IsPem() ) {
						wst.ImportPem(bundle.GetPemData(), subject, importCertAction);
					}
					else if ( bundle.IsDer() ) {
						wst.ImportDer(bundle.GetDerData(), importCertAction);
					}
					else {
						throw new NativeException(271, "Cannot import certificate of type (" + KeyCodec.FormatName(bundle.GetBundleType()) +
							") to the Windows certificate store.");
					}
				} finally {
					wst.Disconnect();
				}
				return;
			}
			else if (!IsInternalApiAvailable()) {
				CertificateStoreProvider swsst = new CertificateStoreProvider();
				swsst.SendPacket(storeType, certData, storePassword);

				try {
					if( bundle.IsPkcs12() ) {
						swsst.ImportCertificate(bundle.GetPemData(), password, subject);
					}
					else if( bundle.IsPem() ) {
						swsst.ImportCertificate(bundle.GetDerData(), password, subject);
					}
					else if( bundle.IsDer() ) {
						swsst.ImportCertificate(bundle.GetDerData(), password, subject);
					}
					else {
						throw new NativeException(271, "Cannot import certificate of type (" + KeyCodec.FormatName(bundle.GetBundleType()) +
							") to the Windows certificate store.");
					}
				} finally {
					swsst.Disconnect();
				}
				return;
			}
			else {
				throw new NativeException(282, "Cannot import certificate to System Certificate Store: IPWSSL_UNMANAGED is not defined.");
 			}
		}

		/// <summary>
		/// Exports the current certificate, optionally with its private key, in exportFormat,
		/// protected by password, into exportedData, and writes it to fileName when one is given.
		/// PFX from a PKCS12 bundle is taken from the store directly; TPM keys may first be
		/// migrated; other formats go through KeyCodec with JWK and comment attributes.
		/// </summary>
		internal void ExportCertificate(string fileName, string password)
		{
			if( certificate == null ) {
				string s = "A certificate must be specified prior to this operation.";
				throw new NativeException(272, s);
			}

			string a  = exportFormat;
			bool b    = exportPrivateKey;

			CertificateBundle kcc  = certificate.GetExportArchive();

			// In FIPS mode a password-protected private-key export is refused with 288 when the
			// format is PKCS1, or PEM with an RSA or DSA key.
			if( ByteConstants.FipsMode && b && password.Length > 0 ) {
				if( StringUtil.EqualsIgnoreCase(a, "PKCS1")
					|| ( StringUtil.EqualsIgnoreCase(a, "PEM") 
					&& ( kcc.GetKey().IsRsa() || kcc.GetKey().IsDsa() ) ) ) {
					throw new NativeException(288, "Cannot export certificate: PKCS1 format is not supported in FIPS compliant mode.");
				}
			}

			LogInfo("Exporting certificate: \n" +
				"\tExport Format: " + a + "\n" +
				"\tExport Private Key: " + b + "\n" +
				"\tPFXFile: " + fileName + "\n" +
				"\tPassword: " + (GetMaskSensitive() ? MaskedValue : password) + "\n" +
				"\tCurrent Certificate Type: " + KeyCodec.FormatName(kcc.GetBundleType()));

			// A Windows store certificate whose key stays in its container (the bundle holds no
			// key) can only carry its key when a TPM migration password is set; the flag is set
			// even when the store is not a WindowsStore, so ExportPfx is then skipped.
			bool madePfxFromWindowsApi = false;
			if( IsWindows() && kcc.GetContainer() != null 
				&& (certificate.GetStoreType()==0||certificate.GetStoreType()==1)
				&& b && !kcc.HasKey() && tpmMigrationPassword.Length>0) {
				IProtocolSession cs = certificate.GetStore();
				if (cs is WindowsStore) {
					kcc = ((WindowsStore)cs).ExportWithMigration(kcc.GetContainer().KeyInfo.ContainerName, password, KeyCodec.GetAlgorithmName(certificate.GetKeyAlgorithm()), tpmMigrationPassword,
						MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
				}
				madePfxFromWindowsApi = true;
			}

			bool exported = false;
			// Only a PKCS12 bundle exported with its key as PFX or PKCS12 is taken straight from
			// the store through ExportPfx; all other cases fall to the KeyCodec export below.
			if( kcc.IsPkcs12() && b ) {
				if( StringUtil.EqualsIgnoreCase("PFX", a) || StringUtil.EqualsIgnoreCase("PKCS12", a) ) {
					if (!madePfxFromWindowsApi) {
						exportedData = ExportPfx(password);
						exported = true;
					}
				}
			}

			if( !exported ) {
				Hashtable ht = new Hashtable();
				if( StringUtil.EqualsIgnoreCase("JWK", a) ) {
					if (jwkExportX5c) {
						// The chain becomes a JSON-style array of base64 DER strings, e.g. two
						// certificates give ["A", "B"], and is stored as a JWK attribute so the
						// exporter includes it.
						Certificate2[] certChain = certificate.GetStoreChain();
						if (certChain != null && certChain.Length > 0) {
							//must output a chain in x5c
							string x5c = "[";
							for (int i=0; i<certChain.Length; i++) {
								if (i>0) { x5c += ", "; }
								string certB64 = StringUtil.BytesToText(StringUtil.Base64Encode(certChain[i].GetCertificateBytes(), false));
								x5c += "\"" + certB64 + "\"";
							}
							x5c += "]";
							ThreadWaiter.SetValue(certificate.GetStoreAttributes(), "JWK_6_x5c", x5c);
						}
					}
					string jwkDescription = "";
					IEnumerator attributeKeys = ThreadWaiter.GetKeys(certificate.GetStoreAttributes());
					while (attributeKeys.MoveNext()) {
						// Strips the 6-character prefix of the attribute key for the log, e.g.
						// "JWK_6_x5c" becomes "x5c".
						string aName = ((string)attributeKeys.Current).Substring(6);
						jwkDescription += "\n\t" + aName + ": " + ThreadWaiter.GetValue(certificate.GetStoreAttributes(), attributeKeys.Current);
					}
					if (jwkDescription.Length>0) {
						LogInfo(jwkDescription);
					}
					ThreadWaiter.SetValue(ht, "CertAttrs", certificate.GetStoreAttributes());
				}

				if( certComment.Length > 0 ) {
					LogInfo("\n\tComment: " + certComment);
					ThreadWaiter.SetValue(ht, "Comment", certComment);
				}
				if (StringUtil.EqualsIgnoreCase("PFX", a) || StringUtil.EqualsIgnoreCase("PKCS12", a)) {
					// PFX and PKCS12 exports pass the certificate identifier under this attribute
					// to the exporter.
					ThreadWaiter.SetValue(ht, "FakeCertSubject", certificate.GetIdentifier());
				}
				exportedData = KeyCodec.ExportCertificate(kcc, a, b, password, ht, MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
			}

			LogInfo("Successfully exported certificate.");
			LogCertificateContent(exportedData, "Exported certificate content");

			// With EncodeExportedCert, P7B output is PEM-wrapped with the PKCS7 label and PFX or
			// PKCS12 output is base64; other formats are left as they are.
			if( encodeExportedCert ) {
				if( StringUtil.EqualsIgnoreCase(a, "P7B") || StringUtil.EqualsIgnoreCase(a, "PKCS12") || StringUtil.EqualsIgnoreCase(a, "PFX") ) {
					LogInfo("Encoding the exported certificate data in Base64 format.");
				}
				if( StringUtil.EqualsIgnoreCase(a, "P7B") ) {
					exportedData = StringUtil.PemEncode(exportedData, "PKCS7");
				} else if( StringUtil.EqualsIgnoreCase(a, "PFX")
					|| StringUtil.EqualsIgnoreCase(a, "PKCS12") ) {
					exportedData = StringUtil.Base64EncodeBytes(exportedData);
				}
			}

			try {
                if(!StringUtil.IsNullOrEmpty(fileName)) {
                    LogInfo("Writing exported certificate data to file: " + fileName + ".");
				    // Any write failure is rethrown as code 288 with the underlying message.
				    System.IO.File.WriteAllBytes(fileName, exportedData);
                }
			} catch( System.Exception eio ) {
				string s ="Cannot export certificate: " + NativeException.GetMessage(eio);
				throw new NativeException(288, s);
			}
		}

		/// <summary>
		/// Creates a key pair named keyName into keyBundle and, on Windows for non-EdDSA keys,
		/// persists it through CNG under the configured KSP. An existing CNG key with that name is
		/// an error unless replaceKey is set, and the TPM provider needs the native API; these
		/// checks throw before the bundle is cleared. Failures inside the try are rewrapped as 202.
		/// </summary>
		internal void GenerateKey(string keyName)
		{
#pragma warning disable CA1416
			if (IsWindows() && NetworkNative.CngKeyExists(keyName, ksp) && !replaceKey) {
				throw new NativeException(221, "Could not generate key: A key with that name already exists.");
			}
#pragma warning restore CA1416
			if (ksp.Equals("Microsoft Platform Crypto Provider") && !IsInternalApiAvailable()) {
				throw new NativeException(ErrorNotAvailable, "TPM functionality is not supported when UseInternalSecurityAPI=true");
			}

			keyBundle.ClearKeys();

			try {
				String alg = StringUtil.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;

#pragma warning disable CA1416
				// A CSP name containing "DSS" forces DSA whatever publicKeyAlgorithm says; an
				// empty algorithm means RSA.
				KeyStore key = KeyCodec.CreateKeyFromAlgorithm(csp.Contains("DSS") ? "DSA" : alg,
					keyLength);

				// EdDSA keys and non-Windows runs stay only in keyBundle.
				if( IsWindows() && !key.IsEdDsa() ) {
					if (ksp.Equals("Microsoft Platform Crypto Provider")) {
						// The TPM provider takes a raw key blob plus the migration password; other
						// providers receive the PKCS8 PEM block.
						byte[] blobPriv = KeyCodec.ExportKeyBlob(key);

						// replaceKey adds 0x80 and a machine store (type 1) adds 0x20, so with
						// both set the flags are 0xA0.
						uint flags = (uint)((replaceKey ? 0x80 : 0) | (storeType == 1 ? 0x20 : 0));

						NetworkNative.ImportCngKey(keyName, blobPriv, flags, keyType,
							ksp, KeyCodec.GetAlgorithmName(key.KeyType), tpmMigrationPassword);
					}
					else {
						string pkb = KeyCodec.ExportPkcs8Protected(key, "");

						uint flags = (uint)((replaceKey ? 0x80 : 0) | (storeType == 1 ? 0x20 : 0));

						NetworkNative.ImportCngKey(keyName, 
							KeyCodec.GetPemBlock(pkb, "PRIVATE KEY"),
							flags, keyType, ksp,  "PKCS8_PRIVATEKEY", "");
					}
				}
#pragma warning restore CA1416

				key.SetKeyName(keyName);

				keyBundle.AddKey(key);
			} catch( System.Exception evt ) {
				throw new NativeException(202, "Key creation failed: " + NativeException.GetMessage(evt));
			}
		}

		/// <summary>
		/// Builds a PEM CSR for subject. The extension request collects the current extensions plus
		/// the requested SAN, key usage and extended key usage, each as a SEQUENCE of OID and OCTET
		/// STRING. The key is the CSRKey setting if set, else an existing software-KSP CNG key
		/// named keyName, else a new key. Any failure is rethrown as ErrorCsrCreation.
		/// </summary>
		internal String CreateCsr(string subject, string keyName)
		{
			try {
				Asn1Support.ObjectList attributes = new Asn1Support.ObjectList();

				DerWriter extensionSequence = null;

				for (int i=0; i<extensions.GetSize(); i++) {
					Envelope extension = (Envelope)extensions[i];

					DerWriter entry = new DerWriter();              
					entry.BeginSequence();

					// Only OID and value are written, so the criticality of copied extensions is
					// not carried into the request.
					entry.WriteOid(extension.GetName());
					entry.WriteOctetString(extension.GetData());

					// The outer sequence is made only on first use, so a request with nothing to
					// add gets no extension attribute.
					if( extensionSequence == null ) {
						extensionSequence = new DerWriter();
						extensionSequence.BeginSequence();
					}

					extensionSequence.Append(entry);
				}

				// CSR with SAN? Must pass SAN via extension 
				if (!StringUtil.IsNullOrEmpty(requestSubjectAltNames)) {
					GeneralNames san = KeyCodec.ParseSubjectAltNames(requestSubjectAltNames);
	
					DerWriter entry = new DerWriter();
					entry.BeginSequence();

					entry.WriteOid("2.5.29.17");
					entry.WriteOctetString(san.Encode());

					if( extensionSequence == null ) {
						extensionSequence = new DerWriter();
						extensionSequence.BeginSequence();
					}

					extensionSequence.Append(entry);
				}

				if (requestUsageFlags > 0) {
					// CSR with KeyUsage? Must pass KeyUsage via extension 
					KeyUsageExtension ku = new KeyUsageExtension();
					// The flags are written as two bytes, as in the CertUsageFlags setting.
					ku.Bits = StringUtil.IntToBytes(requestUsageFlags, 2);

					DerWriter entry = new DerWriter();
					entry.BeginSequence();

					entry.WriteOid("2.5.29.15");
					entry.WriteOctetString(ku.Encode());

					if( extensionSequence == null ) {
						extensionSequence = new DerWriter();
						extensionSequence.BeginSequence();
					}

					extensionSequence.Append(entry);
				}

				if (!StringUtil.IsNullOrEmpty(requestExtendedKeyUsage)) {
					// CSR with ExtendedKeyUsage? Must pass ExtendedKeyUsage via extension 
					DerWriter entry = new DerWriter();
					entry.BeginSequence();

					entry.WriteOid("2.5.29.37");
					entry.WriteOctetString(KeyCodec.EncodeOidList(requestExtendedKeyUsage));

					if( extensionSequence == null ) {
						extensionSequence = new DerWriter();
						extensionSequence.BeginSequence();
					}

					extensionSequence.Append(entry);
				}

				if( extensionSequence != null ) {
					AttributeEntry attribute = new AttributeEntry();
					// The whole extension sequence becomes one attribute value, wrapped as an
					// element that carries already-encoded DER.
					attribute.Type.Oid = "1.2.840.113549.1.9.14";

					Asn1StringElement al = new Asn1StringElement();
					al.SetEncoded(extensionSequence.ToArray());

					attribute.Values.AddValue(al);

					attributes.Add( attribute );
				}

				KeyStore rsa = keyBundle.FindKey("CSRKey");
				if (rsa!=null) {
					LogInfo("Using private key specified by the CSRKey setting.");
				}
				else if (IsWindows() && NetworkNative.CngKeyExists(keyName, "Microsoft Software Key Storage Provider")) {
					rsa = new KeyStore();
					byte[] keyData = NetworkNative.ExportCngPrivateKey(keyName);
					KeyCodec.ImportPkcs8Der(rsa, keyData, false, false, "");
				} else {
					// This new key is not added to keyBundle.
					String alg = StringUtil.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;

					rsa = KeyCodec.CreateKeyFromAlgorithm(csp.Contains("DSS") ? "DSA" : alg, keyLength);
				}


				byte[] bcsrr = KeyCodec.CreateCertificateRequest(rsa, subject, signatureAlgorithm,
					attributes ).Encode();
				
				bcsrr = StringUtil.PemEncode(bcsrr, "CERTIFICATE REQUEST");
				return StringUtil.BytesToText(bcsrr);
			} catch (System.Exception ex) {
				throw new NativeException(ex, ErrorCsrCreation, ex.Message);
			}
		}

		/// <summary>
		/// Signs a PKCS#10 request with the current certificate as CA, which must be loaded. The
		/// store's own signer runs first; a non-empty result is returned, while an exception is
		/// only logged and an empty result also falls through to KeyCodec signing, whose failure is
		/// rethrown as 202.
		/// </summary>
		internal String SignCsr(byte[] pkcs10, int caType)
		{
			String sc = "";

			IProtocolSession certStore1 = certificate.GetStore();

			try {
				sc = certStore1.DecodeText(pkcs10, caType, validityOffset, validityTime, signatureAlgorithm);
				if (!StringUtil.IsNullOrEmpty(sc)) {
					return sc;
				}
			} catch (System.Exception ex) {
				LogInfo("CSR signing via Windows API failed: " + NativeException.GetMessage(ex));
			}

			try {
				sc = KeyCodec.SignCertificateRequest(pkcs10, caType, validityOffset, validityTime, certificate, 
					signatureAlgorithm);
			} catch (System.Exception ex) {
				throw new NativeException(202, "CSR signing failed: " + NativeException.GetMessage(ex));
			}

			return sc;
		}

		/// <summary>
		/// Parses the request text into the current certificate and returns the reason text filled
		/// through the one-element array. The field is assigned directly, not through
		/// SetCertificate, so extensions keeps its earlier contents.
		/// </summary>
		internal string LoadPkcs12Certificate(string pkcs10)
		{
			string[] reason = new string[1];

			certificate = KeyCodec.ParseCertificateRequest(pkcs10, reason);

			return reason[0];
		}

		/// <summary>
		/// Windows only. Opens the configured store, turns PKCS#7 PEM input into plain certificate
		/// data through a type-12 SystemStore, then hands it to the store with keySpec, csp and
		/// keyType and disconnects.
		/// </summary>
		internal void ImportSignedCsr(byte[] signedCsr, string keySpec)
		{
			if (!IsWindows()) {
				throw new NativeException(ErrorNotAvailable, "Functionality not available on " + BufferDefaults.GetPlatformName() + ".");
			}

			IProtocolSession tsss = OpenStore();
			// Only input starting with the PKCS7 PEM header is converted; other input is passed on
			// unchanged.
			if (ByteBuffer2.StartsWith(signedCsr, StringUtil.TextToBytes("-----BEGIN PKCS7-----"))) {
				LogInfo("Decoding signed CSR from PKCS#7 format.");

				SystemStore sss = new SystemStore();
				sss.SendPacket(12, signedCsr, "");
				signedCsr = sss.GetCertificateData();
			}

			try {
				LogInfo("Importing signed CSR into current certificate store.");
				tsss.SendMessage(signedCsr, keySpec, csp, keyType);
			} finally {
				tsss.Disconnect();
			}
			LogInfo("Successfully imported signed CSR into current certificate store.");
		}

		/// <summary>
		/// Lists key containers of the configured CSP, probing each for key specs 1 and 2, then the
		/// keys of the configured KSP, all into output. A container that cannot be opened is still
		/// listed once with spec 0 and empty algorithm. Without the native API it throws
		/// ErrorNotAvailable.
		/// </summary>
		internal string ListCryptoProviders()
		{
			if( IsInternalApiAvailable() ) {
				uint iFlags = 0xF000_0000;
 				uint ps = 1;
				Byte[] bypc = new Byte[1000];

				int ps2 = bypc.Length-1;

				output = new StringWriter();

				CryptoKeyContainer woo = new CryptoKeyContainer();
				woo.AcquireContextCore(csp, null, iFlags);

				string containerName = "";

				// ps is 1 on the first call and 0 afterwards, so the first query differs from the
				// ones that step through later containers.
				while (NetworkNative.CryptGetProvParamFn(woo.GetProviderHandle(), 2u, bypc, ref ps2, ps)) {
					ThrowPendingError();

					ps = 0;

					containerName = ReadNullTerminated(bypc);
					// The call writes the returned length back into ps2, so the full buffer size
					// is restored before the next call.
					ps2 = bypc.Length-1;
					CryptoKeyContainer woo2 = new CryptoKeyContainer();
					try {
						woo2.AcquireContextCore(csp, containerName, 0);
						ListContainerKeys(woo2, 1, containerName);
						ListContainerKeys(woo2, 2, containerName);
					}
					catch
					{
						OutputKeyList(containerName, 0, "", 0);
					}
				}

				ListStorageProviderKeys(ksp);

				return output.ToString();
			}
			else {
				throw new NativeException(ErrorNotAvailable, "Functionality not available on " + BufferDefaults.GetPlatformName() + ".");
			}
		}

		private string ReadNullTerminated(byte[] buffer)
		{
			// The name ends at the first zero byte in the buffer.
			int length = ByteBuffer2.IndexOf(buffer, new byte[1]);
			return StringUtil.DecodeRange(buffer, 0, length);
		}

		internal void Reset()
		{
			ResetDefaults();
		}

		/// <summary>
		/// Clears the current certificate and resets exponent, key type, store type, store name,
		/// store password, subject, the PFX encryption algorithms and the password, and releases
		/// any PKCS#11 provider.
		/// </summary>
		void ResetDefaults()
		{
			exponent         = 65537;
			keyType      = 1;
			SetCertificate( null);
			storeType    = 0;
			certData           = StringUtil.StringToBytes("MY"); 
			storePassword          = "";
			// Off Windows, or when PreferPbes2 is set, both PFX algorithms use the PBES2 AES-256
			// OID; otherwise they use the PBES1-RC2-40-CBC OID from MapPbeAlgorithmOid.
			if (!IsWindows() || ByteConstants.PreferPbes2()) {
				pfxKeyEncryptionAlgorithm          = "2.16.840.1.101.3.4.1.42";
				pfxCertEncryptionAlgorithm          = "2.16.840.1.101.3.4.1.42";
			} else {
				pfxKeyEncryptionAlgorithm          = "1.2.840.113549.1.12.1.6";
				pfxCertEncryptionAlgorithm          = "1.2.840.113549.1.12.1.6";
			}
			certSubject         = "";
			// The password is seeded from the current tick count, so it differs after each reset.
			SetPassword( DateTime.Now.Ticks.ToString() );

			if (pkcs11Provider!=null) {
				pkcs11Provider.Release();
			}
		}

		/// <summary>
		/// Windows only. The native path writes names through OnStoreEnumerated; otherwise store
		/// names are read from the current-user registry hive.
		/// </summary>
		internal string ListStoresCurrentUser()
		{
			if (!IsWindows()) {
				throw new NativeException(ErrorNotAvailable, "Functionality not available on " + BufferDefaults.GetPlatformName() + ".");
			}
			output = new StringWriter();
			if (IsInternalApiAvailable()) {
				if (!NetworkNative.EnumSystemCertStores(65536, (IntPtr)0, (IntPtr)0, storeEnumCallback)) {
					// An exception recorded during the callbacks is thrown first; only without one
					// does the 279 error with the last system error text follow.
					ThrowPendingError();
					String ces = string.Format("Error enumerating certificate stores: {0}", NetworkNative.GetLastErrorText());
					throw new NativeException(279, ces);
				}
			}
			else {
				ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
			}

			return output.ToString();
		}

		/// <summary>
		/// Same as ListStoresCurrentUser, but with the machine flag and the local-machine hive.
		/// </summary>
		internal string ListStoresLocalMachine()
		{
			if (!IsWindows()) {
				throw new NativeException(ErrorNotAvailable, "Functionality not available on " + BufferDefaults.GetPlatformName() + ".");
			}
			output = new StringWriter();
			if (IsInternalApiAvailable()) {
				if (!NetworkNative.EnumSystemCertStores(131072, (IntPtr)0, (IntPtr)0, storeEnumCallback)) {
					ThrowPendingError();
					String ces = string.Format("Error enumerating certificate stores: {0}", NetworkNative.GetLastErrorText());
					throw new NativeException(279, ces);
				}
			}
			else {
				ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
			}

			return output.ToString();
		}

		void ListRegistryStores(Microsoft.Win32.RegistryKey root)
		{
			Microsoft.Win32.RegistryKey pub = root.OpenSubKey(SystemCertificatesKey);

			// A missing registry key yields no names and no error.
			if( pub == null ) {
				return;
			}

			foreach( String s in pub.GetSubKeyNames() ) {
				string storeName = StringUtil.UnescapeStoreName(s);

				OutputStoreName(storeName);
			}
		}

		string NormalizeList(string value)
		{
			// Splits the value on commas with SplitList and joins the pieces back with commas.
			return StringUtil.Join(StringUtil.SplitList(value, ",", true, false), ",");
		}

		/// <summary>
		/// Lists certificates of the configured store into output. Store types 20 and 23 are read
		/// through a new PKCS#11 provider, filtered by slot and configured with ListMode. Other
		/// types open the store, attach this object as listener, then disconnect; output holds
		/// whatever Output calls happened before the disconnect.
		/// </summary>
		internal string ListCertificates()
		{
			output = new StringWriter();

			if (storeType == 20 || storeType == 23)
			{
			    // In list mode 1 this object receives the provider's callbacks, which the
			    // IProtocolResponseSink methods pass to forwardSink.
			    Pkcs11Provider remote = new Pkcs11Provider((pkcs11ListMode==1) ? this : null, new Object());

			    try {
				    remote.Configure("ListMode=" + pkcs11ListMode.ToString());
				    remote.LoadKeysFiltered(StringUtil.BytesToPath(certData), pkcs11SlotId, storePassword);

				    Asn1Support.ObjectList certs = remote.GetKeys();
				    for (int i=0; i<certs.GetSize(); i++) {
						Certificate2 pfxCert = (Certificate2)certs.GetItem(i);

					    OutputCertList(pfxCert.GetRawData(), pfxCert.GetIdentifier(), pfxCert.GetDistinguishedName(),
						    pfxCert.GetSignatureAlgorithm(), pfxCert.HasPrivateKey());
				    }
			    }
			    finally {
				    remote.Release();
			    }

			    return output.ToString();
				
			}

			IProtocolSession rtcs = OpenStore();
			try {
				rtcs.AttachListener(this);

			}  finally {
				rtcs.Disconnect();
			}

			return output.ToString();
		}

		IProtocolSession OpenStore()
		{
			LogInfo("Opening certificate store: \n" + "Store Type: " + KeyCodec.FormatName(storeType) + "\nPassword: " + 
				(GetMaskSensitive() ? MaskedValue : storePassword));

			LogCertificateContent(certData, "Store content");

			IProtocolSession certStore = null;
			// Order matters: types 11 and 12 use SystemStore even when the native API is
			// available, and the native store is used for every other type before the managed
			// choices are tried. Types 4 and 5 (and negatives) fail with 271 on the managed path.
			if( storeType == 11 || storeType == 12 ) {
				certStore = new SystemStore();
			} else if ( IsInternalApiAvailable() ) {
				certStore = new WindowsStore();
			} else if( storeType == 0 || storeType == 1 ) {
				certStore = new CertificateStoreProvider();
			} else if( storeType >= 6 ) {
				certStore = new CertificateStoreBase();
			} else if( storeType == 3 || storeType == 2 ) {
				certStore = new Pkcs12Store();
			} else {
				throw new NativeException(271, "Store type not supported.");
			}

			certStore.SendPacket(storeType, certData, storePassword);
			LogInfo("Successfully opened certificate store.");

			return certStore;
		}

		/// <summary>
		/// Validates the current certificate's chain and writes one line per certificate in it, all
		/// with the same error and status flags. Throws 272 when no certificate is loaded or its
		/// chain is empty.
		/// </summary>
		internal string ListCertificateChain()
		{
			if( certificate == null ) {
				string s = "A certificate must be specified prior to this operation.";
				throw new NativeException(272, s);
			}

			output = new StringWriter();

			// One-element arrays serve as out parameters, filled first by the validity loop and
			// then by ValidateChain.
			int[]  ia = new int[1];
			int[]  ib = new int[1];

			Certificate2[]    icert = certificate.GetStoreChain();

			if( icert == null || icert.Length == 0 ) {
				string s = "A certificate must be specified prior to this operation.";
				throw new NativeException(272, s);
			}

			// On the managed Windows path, any chain certificate not valid at validateTimePoint
			// sets bit 1 of the error flags before chain validation runs.
			if( IsWindows() && !IsInternalApiAvailable() ) {
				for (int i = 0; i < icert.Length; i++)
				{
					if (icert[i].CompareValidityAt(validateTimePoint) != 0)
					{
						ia[0] |= 1;
					}
				}
			}

			KeyCodec.ValidateChain(icert, NativeApiEnabled && !UseInternalSecurityApi, searchMachineStore, caCertFilePaths, ia, ib);

			foreach( Certificate2 iccCert in icert ) {
				OutputCertChain(iccCert.GetKeyBytes(), iccCert.GetIdentifier(), iccCert.GetDistinguishedName(), 
					iccCert.GetSignatureAlgorithm(), ia[0], ib[0]);
			}

			return output.ToString();
		}

		/// <summary>
		/// Builds the chain from the current certificate, with the CA bundle paths as extra
		/// certificates, and checks CRL revocation at validateTimePoint; the method returns nothing
		/// itself.
		/// </summary>
		internal void CheckCrlStatus()
		{
			ChainValidator validator = new ChainValidator();
			validator.SetExtraCertsPath(caCertFilePaths);
			List<Certificate2> certsList = validator.BuildChain(certificate);

			validator.CheckCrlRevocation(certsList, true, validateTimePoint);
		}

		/// <summary>
		/// Same chain building as CheckCrlStatus, followed by an OCSP check when the validator
		/// supports one.
		/// </summary>
		internal void CheckOcspStatus()
		{
			ChainValidator validator = new ChainValidator();
			validator.SetExtraCertsPath(caCertFilePaths);
			List<Certificate2> certsList = validator.BuildChain(certificate);

			validator.CheckOcspIfSupported(certsList, true, validateTimePoint);
		}

		/// <summary>
		/// Picks the PFX source by the certificate's store class: the native store exports with the
		/// chain flag, the managed provider reads its file with the password, and a PKCS12 store is
		/// re-encoded by KeyCodec with the current format and key flag. Any other store throws 288.
		/// </summary>
		byte[] ExportPfx(string password)
		{
			IProtocolSession certStore = certificate.GetStore();
			if (certStore is WindowsStore) {
				return ((WindowsStore)certStore).ExportPfx(password, exportCertChain);
			}
			else if (certStore is CertificateStoreProvider) {
				return certStore.ReadFile(password);
			}
			else if (certStore is Pkcs12Store) {
				return KeyCodec.ExportCertificate(certificate.GetExportArchive(),
					exportFormat, exportPrivateKey, password, new Hashtable(),
					MapPbeAlgorithmOid(pfxKeyEncryptionAlgorithm), MapPbeAlgorithmOid(pfxCertEncryptionAlgorithm));
			}
			else {
				throw new NativeException(288, "Cannot export certificate to PFX.");
			}
		}

		bool OnStoreEnumerated(nint storeName, uint flags, nint storeInfo, nint reserved, nint arg)
		{
			string name = Marshal.PtrToStringUni(storeName);

			OutputStoreName(name);

			// Returning false stops the native enumeration once a callback has recorded an
			// exception.
			return PendingException == null;
		}

		/// <summary>
		/// The listener is fired before the line is written; the flags are printed in hex, e.g. 26
		/// becomes "1a".
		/// </summary>
		virtual internal void OutputCertChain(byte[] encoded, string identifier, string subject, string algorithm, int errorFlags, int statusFlags)
		{
			if( eventListener != null ) {
				eventListener.FireCertChain(encoded, identifier, subject, algorithm, errorFlags, statusFlags);
			}

			output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", identifier, subject, algorithm, errorFlags, statusFlags);
		}

		virtual internal void OutputCertList(byte[] encoded, string identifier, string subject, string algorithm, bool hasPrivateKey)
		{
			if( eventListener != null ) {
				eventListener.FireCertList(encoded, identifier, subject, algorithm, hasPrivateKey);
			}

			output.WriteLine("{0}\t{1}\t{2}\t{3}", identifier, subject, algorithm, hasPrivateKey);
		}

		virtual internal void OutputKeyList(string container, int keySpec, string algorithm, int length)
		{
			if( eventListener != null ) {
				eventListener.FireKeyList(container, keySpec, algorithm, length);
			}

			output.WriteLine("{0}\t{1}\t{2}\t{3}", container, keySpec, algorithm, length);
		}

		/// <summary>
		/// Errors go only to the listener; nothing is written to output.
		/// </summary>
		override public void ReportError(int code, string description)
		{
			if( eventListener != null ) {
				eventListener.FireError(code, description);
			}
		}

		virtual internal void OutputStoreName(string name)
		{
			if( eventListener != null ) {
				eventListener.FireStoreList(name);
			}

			output.WriteLine(name);
		}

		/// <summary>
		/// Log messages reach only the listener, so without one all logging is dropped.
		/// </summary>
		virtual internal void OutputLog(int level, string message, string category)
		{
			if( eventListener != null ) {
				eventListener.FireLog(level, message, category);
			}
		}

		/// <summary>
		/// Logs certificate content only at log level 3 or higher. If the bytes form a path to an
		/// existing file, the file's contents are logged instead, and binary data is encoded with
		/// mode 1 first.
		/// </summary>
		public void LogCertificateContent(byte[] content, string title)
		{
			if( logLevel < 3 ) {
				return;
			}

			if( File.Exists( StringUtil.BytesToPath( content ) ) ) {
				content = KeyCodec.ReadFileBytes(StringUtil.BytesToPath(content));
			}

			if( StringUtil.NeedsEncoding(content) ) {
				content = StringUtil.EncodeBytes(1, content);
			}

 			LogMessage(3, title + ": \n" + StringUtil.BytesToText(content), "Certificate Store"); 
		}

		public void LogInfo(string message)
		{
			LogMessage(1, message, InfoLogCategory);
		}

		/// <summary>
		/// Messages above the configured level are dropped; a trailing LineBreak is cut before the
		/// message is passed to OutputLog.
		/// </summary>
		public void LogMessage(int level, string message, string category)
		{
			if( level > logLevel ) {
				return;
			}

			if( message.EndsWith(LineBreak, System.StringComparison.Ordinal) ) {
				message = message.Substring(0, message.Length-2);
			}
			OutputLog( level, message, category);
		}

		string DescribeImportAction(int action)
		{
			// Used only for the log text in ImportIntoStore; values outside 1 to 7 get a generic
			// message.
			switch( action ) {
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
		/// Each IProtocolResponseSink method passes the call on to forwardSink unchanged, or does
		/// nothing when none is set.
		/// </summary>
		void IProtocolResponseSink.HandleData(byte[] certId, string certName, byte[] certValue, string keyClass, int keyType, int index)
		{
			if( forwardSink != null ) {
				forwardSink.HandleData(certId, certName, certValue, keyClass, keyType, index);
			}
		}

		void IProtocolResponseSink.HandleResponse(byte[] keyId, string keyName, byte[] keySubject, int keyAlg, Hashtable keyAttrs,
			ref byte[] certValue)
		{
			if( forwardSink != null ) {
				// The ref parameter is passed through, so the forward sink can replace certValue
				// for the caller.
				forwardSink.HandleResponse(keyId, keyName, keySubject, keyAlg, keyAttrs, ref certValue);
			}
		}

		void IProtocolResponseSink.HandleStatus(int errrCode, string description)
		{
			if( forwardSink != null ) {
				forwardSink.HandleStatus(errrCode, description);
			}
		}

		void IProtocolResponseSink.HandleCode(int slotId, int eventType)
		{
			if( forwardSink != null ) {
				forwardSink.HandleCode(slotId, eventType);
			}
		}

		void IProtocolResponseSink.HandleHeader(int slotId, string desc, string manufacturerId, bool removableDevice, string tokenLabel,
			string tokenModel, string tokenSerialNumber)
		{
			if( forwardSink != null ) {
				forwardSink.HandleHeader(slotId, desc, manufacturerId, removableDevice, tokenLabel, tokenModel, tokenSerialNumber);
			}
		}

		/// <summary>
		/// Set before ListCertificates in PKCS#11 list mode 1 so its callbacks reach a handler.
		/// </summary>
		public void SetForwardSink(IProtocolResponseSink sink)
		{	
			forwardSink = sink;
		}

		/// <summary>
		/// Maps a friendly PBE name to its OID, e.g. "PBES2-AES-128-CBC" gives
		/// "2.16.840.1.101.3.4.1.2". Any other string, including an OID or a name differing in
		/// case, is returned unchanged.
		/// </summary>
		private string MapPbeAlgorithmOid(string algorithm)
		{
			switch (algorithm)
			{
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

			return algorithm;
		}

		private bool IsPbes1Algorithm(string algorithm)
		{
			// Mapping first lets both the friendly name and the OID of a PBES1 scheme be
			// recognised.
			string oid = MapPbeAlgorithmOid(algorithm);
			if (oid.Equals("1.2.840.113549.1.12.1.1") ||
				oid.Equals("1.2.840.113549.1.12.1.2") ||
				oid.Equals("1.2.840.113549.1.12.1.3") ||
				oid.Equals("1.2.840.113549.1.12.1.4") ||
				oid.Equals("1.2.840.113549.1.12.1.5") ||
				oid.Equals("1.2.840.113549.1.12.1.6")) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Updates the first entry with this OID, or removes it when value is null or empty. With
		/// no match, an empty value does nothing and any other value appends a non-critical entry.
		/// </summary>
		void SetCustomExtension(string oid, byte[] value)
		{
			for (int i = 0; i < customExtensions.GetSize(); i++) {
				Envelope evv = (Envelope)customExtensions.GetElement(i);

				if (!oid.Equals(evv.GetName())) {
					continue;
				}

				if (value == null || value.Length == 0) {
					customExtensions.RemoveItem(i);
				} else {
					((Envelope)customExtensions.GetItem(i)).SetData(value);
				}

				return;
			}

			if (value == null || value.Length == 0) {
				return;
			}
			customExtensions.Add(new Envelope(oid, value, false));
		}

		/// <summary>
		/// Returns the data of the first entry with this OID, or null when none matches.
		/// </summary>
		byte[] GetCustomExtension(string oid)
		{
			for (int i = 0; i < customExtensions.GetSize(); i++) {
				Envelope ccr = (Envelope)customExtensions.GetItem(i);

				if (!oid.Equals(ccr.GetName())) {
					continue;
				}

				return ccr.GetData();
			}

			return null;
		}

		static Hashtable storeCache = new Hashtable();

		class CacheEntry
		{
			public CertificateStoreBase Store;
			public long Timestamp;
		}
	}
}
