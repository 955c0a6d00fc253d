using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FtpClient
{
	/// <summary>
	/// Holds a certificate loaded from a store, blob or configuration and exposes its fields, extensions and export formats.
	/// </summary>
	internal class StoredCertificate : AddressBase, IDescribable, IDisposable {
		public const string DateFormat = "{0:D2}-{1}-{2:D4} {3:D2}:{4:D2}:{5:D2}";
		public const string AlgorithmRsa = "RSA_RSA";
		public const string AlgorithmDsa = "X957_DSA";
		public const string AlgorithmEcdsa = "IdEcPublicKey";
		public const string AlgorithmEdDsa = "EdDSA";
		public const int PfxFileType = 0;
		public const int PemFileType = 1;
		public const int ApiStoreType = 2;
		public const int DefaultFormat = 0;
		public const int AlternateFormat = 1;

		private int currentStoreType;
		private CertificateData certData;
		private CredentialTypes.ObjectList extensions;
		private IMailClient backend;
		private PfxBuilder pfxBuilder;
		private bool writable;
		private bool loaded;
		private int dnFormat;
		private bool loadAnyPfxKey;

		public void Dispose() {
			if (backend != null) {
				backend.Disconnect();
				backend.Dispose();
				backend = null;
			}
		}

		public StoredCertificate() : base() {
			writable = true;
			certData = new CertificateData();
		}

		private byte[] keyData = ByteConstants._Eff;
		private byte[] storeData = StringUtil._UtH("MY");
		private string friendlyName = "";
		private string lastSubject = "";
		private string password = "";
		private string subjectName = "";
		private int keyAlgorithmId = -1;
		private bool useInternalApi = !Defaults._Nmf;
		private bool persistPfxKey = true;
		private string thumbprint = "";
		private string configText = "";
		private bool initMyCertStore = true;


		public StoredCertificate(CertificateData e) {
			certData = e;
			writable = false;
		}

		///
		/// <summary> Creates and loads a certificate to be used by other GardeLia components. </summary>
		///
		public StoredCertificate(int storeType, byte[] store, string storePassword, string subject, byte[] certStorePassword, string dn) : this() {
			// The store-type probe below is only attempted for type 99; any exception leaves
			// storeType at 99, which then reaches Load and CreateStore unchanged.
			writable = false;
			if (storeType == 99) {
				// Attempt to find the real store type.

				try {
					PfxBuilder cert = new PfxBuilder();
					cert._AHI(store, true, storePassword);
					storeType = cert._dNe();

					if (cert._LaD()) {
						if (cert._npe()._5CG() || cert._npe()._AhF()) {
							useInternalApi = true;
						}
					}
				} catch (Exception) {
					// the store type stays unknown
				}
			}

			// a thumbprint subject is moved into the configuration text
			if (subject.Replace(" ", "").Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("thumbprint=", StringComparison.Ordinal)) {
				// A "thumbprint=" subject (spaces and case ignored) becomes the first
				// configuration line and the subject turns into "*", so ApplyConfig sets
				// thumbprint and Load looks the certificate up by thumbprint instead of by
				// subject.
				dn = subject + "\n" + dn;
				subject = "*";
			}
			// Configuration must be applied before Load, because Load and CreateStore read
			// thumbprint, useInternalApi, persistPfxKey, initMyCertStore and loadAnyPfxKey.
			// Passing false keeps ApplyConfig from loading a second time.
			ApplyConfig(dn, false);

			Load(storeType, store, storePassword, subject, certStorePassword);
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, byte[] store, string storePassword, string subject)
			: this(storeType, store, storePassword, subject, ByteConstants._Eff) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, byte[] store, string storePassword, string subject, byte[] certStorePassword)
			: this(storeType, store, storePassword, subject, certStorePassword, "") {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, byte[] store, string storePassword, string subject, string certStorePassword)
			: this(storeType, store, storePassword, subject, ByteConstants._Eff, certStorePassword) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, string store, string storePassword, string subject)
			: this(storeType, StringUtil._aAB(store), storePassword, subject, ByteConstants._Eff) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, string store, string storePassword, string subject, string certStorePassword)
			: this(storeType, StringUtil._aAB(store), storePassword, subject, ByteConstants._Eff, certStorePassword) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, string store, string storePassword, byte[] certStorePassword)
			: this(storeType, StringUtil._aAB(store), storePassword, "", certStorePassword) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(int storeType, byte[] store, string storePassword, byte[] certStorePassword)
			: this(storeType, store, storePassword, "", certStorePassword) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(byte[] config)
			: this(9, config, "", "*", ByteConstants._Eff) {
		}

		/// <summary>
		/// Creates and loads a certificate to be used by other GardeLia components.
		/// </summary>
		public StoredCertificate(string config)
			: this(8, StringUtil._aAB(config), "", "*", ByteConstants._Eff) {
		}

		/// <summary>
		/// Applies newline-separated "name=value" settings. Any unknown name throws error 202, and
		/// settings before it stay applied. When reset is true, the certificate is reloaded from
		/// the stored fields so the new settings take effect.
		/// </summary>
		private void ApplyConfig(string config, bool reset) {
			// The text is stored even when it is blank, so GetConfigText always returns the last
			// value passed in.
			configText = config;

			if (StringUtil.IsBlank(config)) {
				return;
			}

			foreach (string cfg in StringUtil._ssF(config, "\n", true, false)) {
				string cfg2 = cfg;
				// A trailing carriage return is stripped so text with CRLF line endings gives the
				// same names and values as text with LF endings.
				if (cfg2.EndsWith("\r", StringComparison.Ordinal)) {
					cfg2 = StringUtil._q0h(cfg2, 0, cfg2.Length - 1);
				}
				ConfigLine entry = new ConfigLine(cfg2);

				if (entry._I0d("PersistPFXKey")) {
					persistPfxKey = entry._irB();
				} else if (entry._I0d("UseInternalSecurityAPI")) {
					useInternalApi = entry._irB();
				} else if (entry._I0d("DNFormat")) {
					dnFormat = entry._TOg();
				} else if (entry._I0d("InitMyCertStore")) {
					initMyCertStore = entry._irB();
				} else if (entry._I0d("Thumbprint")) {
					thumbprint = entry._KzC();
				} else if (entry._I0d("LoadAnyPFXKey")) {
					loadAnyPfxKey = entry._irB();
				} else {
					throw new OAuthException(202, "Unknown config property name \"" + entry._43f() + "\".");
				}
			}

			if (reset) {
				Load(currentStoreType, storeData, password, subjectName, keyData);
			}
		}

		/// <summary>
		/// Stores all load inputs first, because CreateStore reads currentStoreType, storeData and
		/// password, and a later reset reloads from these same fields.
		/// </summary>
		private void Load(int certStoreType, byte[] certStore, string certStorePassword, string subject, byte[] certSubjectAltNames) {
			currentStoreType = certStoreType;
			// The incoming buffers pass through StringUtil._9bH before they are kept. Later
			// setters do the same.
			storeData = StringUtil._9bH(certStore);
			password = certStorePassword;
			subjectName = subject;
			keyData = StringUtil._9bH(certSubjectAltNames);

			// default to the cert store password
			friendlyName = certStorePassword;

			CreateStore();
			// A configured thumbprint takes priority over the subject when the certificate is
			// looked up.
			if (thumbprint != null && thumbprint.Length > 0) {
				certData = backend.GetMessage(thumbprint);
			} else {
				certData = backend.AppendMessage(subject, certSubjectAltNames);
			}

			// When Defaults._G8C() is false, store types 0 and 1 fail with error 272 if the found
			// certificate has a blank key algorithm name.
			if (!Defaults._G8C()) {
				// no internal API support
				if (certStoreType == 0 || certStoreType == 1) {
					if (StringUtil.IsBlank(certData._53c())) {
						throw new OAuthException(272, "Cannot find specified certificate.");
					}
				}
			}

			// Create the PFX builder if there is a store
			if (initMyCertStore && certStoreType != 0 && certStoreType != 1) {
				pfxBuilder = new PfxBuilder();
				pfxBuilder._AHI(certStore, CertificateHelper._4OC(certStoreType), certStorePassword);
				pfxBuilder._hFd(subject);
				if (loadAnyPfxKey) {
					pfxBuilder._0Ld();
				}
			}

			lastSubject = subject;
			loaded = true;
		}

		private void CreateStore() {
			// The Windows store is chosen when Defaults._G8C() holds and either the internal API
			// is not used, or Defaults._OaD is set and the store type is 0 or 1.
			bool unprotected = (Defaults._G8C() && (!ShouldUseInternalApi() || (Defaults._OaD && (currentStoreType == 0 || currentStoreType == 1))));
			// Types 11 and 12 are checked first, so they use MemoryStore whatever the platform
			// flags are.
			if (currentStoreType == 11 || currentStoreType == 12) {
				backend = new MemoryStore();
			} else if (unprotected) {
				backend = new WindowsStore();
				((WindowsStore)backend)._wyF(persistPfxKey);

				if (Defaults._OaD && (currentStoreType == 3 || currentStoreType == 2)) {
					// This ApiStore is configured and then dropped; backend stays the
					// WindowsStore.
					ApiStore keyvault = new ApiStore(loadAnyPfxKey);
					keyvault.SetFlags(currentStoreType, storeData, password);
				}
			} else if (currentStoreType == 0 || currentStoreType == 1) {
				// Load a plain PFX file & blob, possibly encrypted
				backend = new FileStore();
			} else if (currentStoreType >= 6) {
				backend = new ManagedStore();
			} else if (currentStoreType == 3 || currentStoreType == 2) {
				backend = new ApiStore(loadAnyPfxKey);
			} else {
				throw new OAuthException(271, "Store type not supported.");
			}

			// This runs for every backend chosen above, including the WindowsStore.
			backend.SetFlags(currentStoreType, storeData, password);
		}

		/// <summary>
		/// Replaces the certificate data with the one imported from the store.
		/// </summary>
		public void ImportCertificate(string certStoreType, string subject) {
			certData = backend.CopyMessage(certStoreType, subject);
		}
		/// <summary>
		/// Returns the configuration text last applied.
		/// </summary>
		public string GetConfigText() {
			return configText;
		}
		/// <summary>
		/// Returns the underlying certificate data.
		/// </summary>
		public CertificateData GetCertificateData() {
			return certData;
		}

		/// <summary> Removes the certificate from its store. </summary>
		///
		/// <exception cref="OAuthException"></exception>
		///
		public void RemoveFromStore() {
			if (certData != null) {
				backend.DeleteFolder(certData._E7A());
			}
		}

		/// <summary> Returns a handle to the certStore. </summary>
		public IMailClient GetStore() {
			return backend;
		}


		/// <summary>
		/// Returns a hash table containing the extended properties.
		/// </summary>
		public System.Collections.Hashtable GetProperties() {
			if (backend != null) {
				return backend.GetProperties();
			} else {
				return new System.Collections.Hashtable();
			}
		}

		public bool IsWritable() {
			return writable;
		}

		/// <summary>
		/// Writable is false after any loading constructor and true after the default one.
		/// SetExtensionValue and the key usage setters check it.
		/// </summary>
		public void SetWritable(bool newStaticCertificate) {
			writable = newStaticCertificate;
		}

		public byte[] GetStoreData() {
			return storeData;
		}

		/// <summary>
		/// Password protecting the certStore into which the certificate/key has been loaded.
		/// </summary>
		public string GetStorePassword() {
			return password;
		}

		public int GetStoreType() {
			return currentStoreType;
		}

		/// <summary>
		/// Returns the subject text.
		/// </summary>
		public string GetSubjectName() {
			return GetSubjectText();
		}

		public void SetStoreType(int newCertStoreType) {
			// The store fields can only change before the first load; Load, SetStoreName,
			// SetKeyData and SetKeyDataRange mark the object as loaded.
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			currentStoreType = newCertStoreType;
		}

		public void SetStoreData(byte[] newCertStore) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			storeData = StringUtil._9bH(newCertStore);
		}

		public void SetStoreDataRange(byte[] newCertStoreB, int newCertStoreB_offset, int newCertStoreB_count) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			storeData = StringUtil._U8H(newCertStoreB, newCertStoreB_offset, newCertStoreB_count);
		}

		public void SetStorePassword(string newCertStorePassword) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			password = newCertStorePassword;
			friendlyName = newCertStorePassword;
			// Changing the password replaces the backend at once so it is configured with the new
			// password.
			CreateStore();
		}

		public void SetStoreName(string newCertSubject) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			subjectName = newCertSubject;
			// The backend is created lazily here, so SetStoreName works after setting only type,
			// data and password.
			if (backend == null) {
				CreateStore();
			}
			certData = backend.AppendMessage(newCertSubject, keyData);
			if (initMyCertStore && currentStoreType != 0 && currentStoreType != 1) {
				pfxBuilder = new PfxBuilder();
				pfxBuilder._AHI(storeData, CertificateHelper._4OC(currentStoreType), password);
				pfxBuilder._hFd(newCertSubject);
				if (loadAnyPfxKey) {
					pfxBuilder._0Ld();
				}
			}
			loaded = true;
		}

		public void SetKeyData(byte[] newCertSubjectAltNames) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			// Unlike SetKeyDataRange, this setter requires a backend to exist already and throws
			// error 271 otherwise.
			if (backend == null) {
				throw new OAuthException(271, "This field cannot be set if a certificate is not loaded yet.");
			}
			keyData = StringUtil._9bH(newCertSubjectAltNames);
			certData = backend.AppendMessage(subjectName, newCertSubjectAltNames);
			loaded = true;
		}

		public void SetKeyDataRange(byte[] newCertSubjectAltNames, int newCertSubjectAltNames_offset, int newCertSubjectAltNames_count) {
			if (loaded) {
				throw new OAuthException(290, "This field cannot be set if a certificate is already loaded.");
			}
			keyData = StringUtil._U8H(newCertSubjectAltNames, newCertSubjectAltNames_offset, newCertSubjectAltNames_count);
			certData = backend.AppendMessage(subjectName, keyData);
			loaded = true;
		}

		/// <summary>
		/// Applies configuration settings and reloads the certificate.
		/// </summary>
		public void LoadConfig(string v) {
			ApplyConfig(v, true);
		}

		/// <summary>
		/// The builder is cached. When it is missing, the sources are tried in order: Windows store
		/// bytes, then file store bytes, then the raw store data for types other than 0 and 1. Each
		/// failure falls through to the next, and error 288 is thrown only when all of them fail.
		/// </summary>
		public PfxBuilder GetPfxExporter() {
			if (pfxBuilder == null) {
				pfxBuilder = new PfxBuilder();
				if (backend is WindowsStore) {
					WindowsStore windowsStore = (WindowsStore)backend;
					try {
						byte[] value = windowsStore.GetMessageBytes(password);
						pfxBuilder._AHI(value, false, password);
						pfxBuilder._hFd(subjectName);
						return pfxBuilder;
					} catch (Exception) {
					}
				}
				if (backend is FileStore) {
					FileStore fileStore = (FileStore)backend;
					try {
						byte[] value = fileStore.GetMessageBytes(password);
						pfxBuilder._AHI(value, false, password);
						pfxBuilder._hFd(subjectName);
						return pfxBuilder;
					} catch (Exception) {
					}
				}
				if (currentStoreType != 0 && currentStoreType != 1) {
					try {
						pfxBuilder._AHI(storeData, CertificateHelper._4OC(currentStoreType), password);
						pfxBuilder._hFd(subjectName);
						if (loadAnyPfxKey) {
							pfxBuilder._0Ld();
						}
						return pfxBuilder;
					} catch (Exception) {
					}
				}
				pfxBuilder = null;
				throw new OAuthException(288, "Cannot export certificate.");
			} else {
				return pfxBuilder;
			}
		}

		/// <summary> Builds the certificate chain from the certificates of the store and the certificates passed in. </summary>
		public StoredCertificate[] BuildChain(CredentialTypes.ObjectList newCerts) {
			// A Windows store, or a missing PFX builder, builds the chain from the backend, and
			// the newCerts argument is ignored.
			if (backend is WindowsStore) {
				return GetChainFromStore();
			} else {
				if (pfxBuilder == null) {
					return GetChainFromStore();
				}

				try {
					System.Collections.Generic.List<StoredCertificate> allCerts = new System.Collections.Generic.List<StoredCertificate>();
					CredentialTypes.ObjectList allCertStores = new CredentialTypes.ObjectList();

					CredentialTypes.ObjectList pfxCerts = pfxBuilder._FAA();
					for (int i = 0; i < pfxCerts.Count; i++) {
						// The certificates of the PFX come before those passed in, so the chain
						// search sees the store contents first.
						allCerts.Add(new StoredCertificate(((CertificateHolder)pfxCerts[i])._6bC()));
					}
					if (newCerts != null && newCerts.Count > 0) {
						for (int j = 0; j < newCerts.Count; j++) {
							allCerts.Add((StoredCertificate)newCerts[j]);
						}
					}

					CertificateHelper._xTD(this, allCerts, allCertStores);
					return CertificateHelper._wJB(allCertStores);
				} catch (Exception ex) {
					throw new OAuthException(274, "Unable to retrieve certificate chain: " + OAuthException._1TE(ex));
				}
			}

		}

		/// <summary> Returns a chain of certificates. </summary>
		/// <remarks> An array of all the certificates leading up to the top level certificate. </remarks>
		///
		/// <exception cref="OAuthException"></exception>
		public StoredCertificate[] GetChainFromStore() {
			if (backend == null) {
				return null;
			} else {
				try {
					return backend.GetAddresses(certData._E7A());
				} catch (Exception e) {
					throw new OAuthException(274, "Unable to retrieve certificate chain: " + OAuthException._1TE(e));
				}
			}
		}

		public void SetFriendlyName(string v) {
			friendlyName = v;
		}

		public string GetFriendlyName() {
			if (friendlyName == null) {
				return "";
			}
			return friendlyName;
		}

		/// <summary> Returns the export bytes in the format selected by the export mode. </summary>
		public byte[] GetExportBytes() {
			// CertificateHelper._Y9 selects the export mode globally: 1 means XML including the
			// private key, anything else means PEM.
			if (CertificateHelper._Y9 == 1) {
				return GetCertificateXmlWithKey();
			}
			return GetEncodedCertificate();
		}

		/// <summary>
		/// Returns the certificate in PEM form, cached after the first call.
		/// </summary>
		public byte[] GetEncodedCertificate() {
			// keyData is used as the cache. Once it is non-empty, later calls return it without
			// reading the certificate again.
			if (keyData == null || keyData.Length == 0) {
				byte[] result = GetCertificateBytes();
				// Types 13 and 10 cache the raw bytes without PEM wrapping; other types cache the
				// PEM form only when the bytes are non-empty.
				if (currentStoreType == 13 || currentStoreType == 10) {
					keyData = result;
				} else if (result.Length != 0) {
					keyData = StringUtil._l6C(result, "CERTIFICATE");
				} 
			}
			return keyData;
		}
		public byte[] GetChainPkcs7() {
			// GetChainFromStore returns null when there is no backend, and then the loop throws a
			// NullReferenceException.
			StoredCertificate[] allcerts = GetChainFromStore();
			ByteBuffer output = MemoryStore._6Si();
			for (int i = 0; i < allcerts.Length; i++) {
				byte[] tmpCert = allcerts[i].GetCertificateBytes();
				MemoryStore._53B(output, tmpCert);
			}
			return output._Fzi();
		}

		/// <summary>
		/// Returns the certificate XML, including the private key where available.
		/// </summary>
		public byte[] GetCertificateXmlWithKey() {
			return GetCertificateXml(true);
		}
		public byte[] GetCertificateXml(bool includePrivateKey) {
			if (certData == null)
				return ByteConstants._Eff;

			byte[] cert = GetCertificateBytes();
			string xb = "";
			// A stored key, or a blank distinguished name, gives key XML: the private key if it is
			// asked for and present, otherwise the public key. All other cases give an X509Data
			// element with the base64 certificate.
			if (certData._Zri() || StringUtil.IsBlank(GetDistinguishedName())) {
				if (includePrivateKey) {
					xb = GetPrivateKeyExport();
				}
				if (StringUtil.IsBlank(xb)) {
					xb = GetPublicKeyExport();
				}
			} else {
				xb = "<X509Data><X509Certificate>";
				// The certificate is base64 encoded with lines broken at 72 characters.
				xb += StringUtil._dQC(StringUtil._1ZA(cert, 0, cert.Length, true, 72));
				xb += "</X509Certificate></X509Data>";
			} return StringUtil._UtH(xb);
		}

		/// <summary>
		/// Exports the certificate in a specified format.
		/// </summary>
		public byte[] BuildExportBlob(bool includeChain) {
			// includeChain selects the text from GetPemExport; otherwise the store's raw export
			// text is used.
			string chain = includeChain ? GetPemExport() : GetRawExportString();
			ExportRequest request; request = new ExportRequest();
			CertificateHelper._6MC(request, chain); request._Ubi = GetProperties();
			return StringUtil._1Xg(CertificateHelper._xgI(request, includeChain));
		}

		/// <summary>
		/// Exports a certificate with all available details.
		/// </summary>
		public byte[] GetExportBlob() {
			return BuildExportBlob(true);
		}

		/// <summary>
		/// The exported record in DER format.
		/// </summary>
		public byte[] GetCertificateBytes() {
			if (certData == null)
				return ByteConstants._Eff;
			return certData._t8c();
		}

		/// <summary> Returns a string with each of the alternative names, separated by commas. </summary>
		public string GetSubjectAltNames() {
			string value = "";
			byte[] extVal = GetExtensionValue("2.5.29.17"); // altnames

			if (extVal != null && extVal.Length != 0) {
				ExtensionCollection allNames = new ExtensionCollection();

				allNames._I9c(extVal);

				// General names without a text value (_akB null) are skipped. For example, two DNS
				// names give "a, b".
				for (int i = 0; i < allNames._x9e(); i++) {
					AccessDescription gan = (AccessDescription)allNames._seE(i);

					if (gan._akB != null) {
						// sep by comma
						if (value.Length > 0)
							value += ", ";
						value += gan._akB;
					}
				}
			} return value;
		}

		/// <summary> Returns the binary data of the Subject Key Identifier extension. </summary>
		public byte[] GetSubjectKeyIdentifier() {
			byte[] gan = GetExtensionValue("2.5.29.14"); // subjkeyid
			if (gan != null && gan.Length != 0) {
				// A one-byte value cannot hold a key identifier, so it is rejected. An empty or
				// missing extension returns the empty value itself.
				if (gan.Length > 1) {
					KeyIdentifierAsn SubjKeyIdentifier = new KeyIdentifierAsn();
					SubjKeyIdentifier._I9c(gan);
					return SubjKeyIdentifier._MDc;
				} else {
					throw new OAuthException("Unrecognized subject key identifier");
				}
			}
			return gan;
		}

		/// <summary>
		/// Returns unpacked list of Subject Alternative Names.
		/// </summary>
		public string GetSubjectAltNameString() {
			byte[] extVal = GetExtensionValue("2.5.29.17");
			if (extVal != null && extVal.Length != 0) {
				return CertificateHelper._4Ui(extVal);
			}
			return "";
		}

		/// <summary>
		/// Sets the Alternative Names for this certificate
		/// </summary>
		public void SetSubjectAltName(string v) {
			ExtensionCollection names = CertificateHelper._Ybd(v);
			SetExtensionValue("2.5.29.17", names._Fzi());
		}

		public byte[] GetExtensionValue(string oid) {
			byte[] ret = ByteConstants._Eff;
			// Extensions are read from the certificate data only once and cached. Later changes
			// edit the cached list, not certData.
			if (extensions == null) {
				GetExtensions();
			}

			if (extensions != null) {
				for (int i = 0; i < extensions.Count; i++) {
					ExtensionEntry ext = (ExtensionEntry)extensions[i];
					// Only the first extension with a matching OID is used.
					if (oid.Equals(ext._RaE())) {
						ret = ext._gAC();
						break;
					}
				}
			}

			return ret;
		}

		public void SetExtensionValue(string oid, byte[] value) {
			if (!writable) {
				throw new OAuthException(202, "This property may not be set when a certificate is loaded.");
			}
			if (extensions == null) {
				GetExtensions();
			}

			// When certData is null the list stays null and the value is silently not stored.
			if (extensions != null) {
				for (int i = 0; i < extensions.Count; i++) {
					ExtensionEntry ext = (ExtensionEntry)extensions[i];
					if (oid.Equals(ext._RaE())) {
						ext._5Q(value);
						return;
					}
				}

				// New extensions are added with the third constructor argument set to false.
				extensions.Add(new ExtensionEntry(oid, StringUtil._9bH(value), false));
			}
		}

		public CredentialTypes.ObjectList GetExtensions() {
			if (extensions == null && certData != null) {
				extensions = certData._jvg();
			}
			return extensions;
		}

		public BasicConstraints GetBasicConstraints() {
			byte[] value = GetExtensionValue("2.5.29.19");
			BasicConstraints result = new BasicConstraints();
			if (value != null && value.Length != 0) {
				result._Ndi(new AsnReader(value));
			}

			return result;
		}

		/// <summary>
		/// Returns a list of CRL Distribution Points.
		/// </summary>
		public CredentialTypes.ObjectList GetCrlDistributionUrls() {
			CredentialTypes.ObjectList result = new CredentialTypes.ObjectList();

			byte[] value = GetExtensionValue("2.5.29.31");

			// GetExtensionValue never returns null, so only the length needs checking.
			if (value.Length == 0) {
				return result;
			}

			AsnNode crlDistrPoints = new AsnNode(value);
			crlDistrPoints._FvH();

			for (int i = 0; i < crlDistrPoints._yFF(); i++) {
				AsnNode distrPoint = crlDistrPoints._6bG(i);
				for (int j = 0; j < distrPoint._yFF(); j++) {
					AsnNode name = distrPoint._6bG(j);
					// Inside a DistributionPoint, context tag 0xa0 is distributionPoint and 0xa1
					// is reasons; inside the name, 0xa0 is fullName and 0xa1 is
					// nameRelativeToCRLIssuer.
					if (name._L0i() == 0xa0) {
						AsnNode distrPointName = name._6bG(0);
						if (distrPointName._L0i() == 0xa0) {
							// A fullName: each general name is added as text.
							AsnNode fullName = distrPointName;
							for (int k = 0; k < fullName._yFF(); k++) {
								// Only the first component of each general name is turned into
								// text.
								result.Add(StringUtil._dQC(fullName._6bG(k)._6Me(0)));
							}
						} else if (distrPointName._L0i() == 0xa1) {
							// A relativeToCRLIssuer name is skipped.
						}
					} else if (name._L0i() == 0xa1) {
						// A cRLIssuer is skipped.
					} else {
						name._L0i();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns a list of pairs (oid, data).
		/// </summary>
		public CredentialTypes.ObjectList GetAuthorityInfoAccess() {
			CredentialTypes.ObjectList result = new CredentialTypes.ObjectList();

			byte[] value = GetExtensionValue("1.3.6.1.5.5.7.1.1");

			if (value != null && value.Length != 0) {
				// Contents of the AuthorityInfoAccess SEQUENCE: several pairs of (accessMethod, accessLocation) each themselves a SEQUENCE.
				// See RFC 5280, section 4.2.2.1 for more detail.
				AsnNode authInfoAccess = new AsnNode(value);
				authInfoAccess._FvH(); //Expand the SEQUENCE

				for (int i = 0; i < authInfoAccess._yFF(); i++) {
					AsnNode pair = authInfoAccess._6bG(i); //Each sequence member is a SEQUENCE of (OID, location).

					string oid = pair._6bG(0)._K9();
					AccessDescription astr = new AccessDescription();

					astr._I9c(pair._6bG(1)._6xf);

					// The list alternates an OID string and its AccessDescription, so readers step
					// by two: index 2n is the OID and 2n+1 is its location.
					result.Add(oid);
					result.Add(astr);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns whether the OCSP no-check extension is present.
		/// </summary>
		public bool HasOcspNoCheckExtension() {
			byte[] ocspValue = GetExtensionValue("1.3.6.1.5.5.7.48.1.5");
			return ocspValue != null && ocspValue.Length != 0;
		}

		/// <summary>
		/// Returns a list of CRL Distribution Points that are http or https.
		/// </summary>
		public System.Collections.Generic.List<string> GetCrlUrls() {
			CredentialTypes.ObjectList crlDPs = GetCrlDistributionUrls();
			System.Collections.Generic.List<string> httpCrlDPs = new System.Collections.Generic.List<string>();

			for (int i = 0; i < crlDPs.Count; i++) {
				string dp = ((string)crlDPs[i]).Trim();
				if (dp.StartsWith("http://", StringComparison.Ordinal) || dp.StartsWith("https://", StringComparison.Ordinal)) {
					httpCrlDPs.Add(dp);
				}
			}
			return httpCrlDPs;
		}

		/// <summary>
		/// Returns the url for OCSP.
		/// </summary>
		public string GetOcspUrl() {
			CredentialTypes.ObjectList authinfos = GetAuthorityInfoAccess();

			for (int i = 0; i < authinfos.Count; i += 2) {
				string oid = (string)authinfos[i];
				AccessDescription location = (AccessDescription)authinfos[i + 1];

				if (oid.Equals("1.3.6.1.5.5.7.48.1")) {
					// Only http and https locations are returned, and only the first match; other
					// schemes such as ldap are skipped.
					if (location._akB.StartsWith("http://", StringComparison.Ordinal) || location._akB.StartsWith("https://", StringComparison.Ordinal)) {
						return location._akB;
					}
				}
			} return "";
		}

		/// <summary>
		/// Returns the url for CAIssuers.
		/// </summary>
		public string GetCaIssuersUrl() {
			CredentialTypes.ObjectList authinfos = GetAuthorityInfoAccess();

			for (int i = 0; i < authinfos.Count; i += 2) {
				string oid = (string)authinfos[i];
				AccessDescription location = (AccessDescription)authinfos[i + 1];

				if (oid.Equals("1.3.6.1.5.5.7.48.2")) {
					if (location._akB.StartsWith("http://", StringComparison.Ordinal) || location._akB.StartsWith("https://", StringComparison.Ordinal)) {
						return location._akB;
					}
				}
			} return "";
		}

		/// <summary>
		/// Returns OIDs of the extended key usage.
		/// </summary>
		public string GetEnhancedKeyUsage() {
			return CertificateHelper._wlb(GetExtensionValue("2.5.29.37"));
		}

		/// <summary>
		/// Sets OIDs of the extended key usage.
		/// </summary>
		public void SetEnhancedKeyUsage(string eKU) {
			if (!writable) {
				throw new OAuthException(202, "This property may not be set when a certificate is loaded.");
			}
			SetExtensionValue("2.5.29.37", CertificateHelper._7L(eKU));
		}

		/// <summary>
		/// The issuer of the certificate.
		/// </summary>
		public string GetIssuer() {
			if (certData == null) {
				return "";
			}
			return certData._N4i();
		}

		/// <summary>
		/// The date from which the certificate is valid.
		/// </summary>
		public string GetNotBefore() {
			if (certData == null) {
				return "";
			}
			return certData._vbF();
		}

		/// <summary>
		/// The date up to which the certificate is valid.
		/// </summary>
		public string GetNotAfter() {
			if (certData == null) {
				return "";
			}
			return certData._heb();
		}

		/// <summary> Check if the certificate is valid at the current time. </summary>
		///
		/// <remarks> This can be used to check if a certificate is valid without a revocation list. </remarks>
		///
		public int GetValidityStatus() {
			return GetValidityStatusAt("");
		}

		/// <summary> Checks validity of the certificate for a given time. </summary>
		///
		/// <remarks> Verifies that the timestamp is within the certificate validity window. </remarks>
		///
		public int GetValidityStatusAt(string v) {
			DateTime curtime;
			// A blank time means now, formatted and parsed back through the same date helper as
			// the certificate dates.
			if (StringUtil.IsBlank(v)) {
				curtime = DateHelper._yjd(DateHelper._Vfg("dd-MMM-yyyy HH:mm:ss"));
			} else {
				curtime = DateHelper._yjd(v);
			}

			DateTime from = DateHelper._yjd(GetNotBefore());
			DateTime to = DateHelper._yjd(GetNotAfter());

			// Returns -1 before notBefore, 1 after notAfter, and 0 inside the window, both ends
			// included.
			if (curtime.CompareTo(from) < 0) {
				return -1;
			} else if (curtime.CompareTo(to) > 0) {
				return 1;
			} else {
				return 0;
			}
		}

		public string GetDistinguishedName() {
			if (certData == null) {
				return subjectName;
			}
			// DNFormat 1, set through configuration, picks the alternate name form. Any other
			// value uses the default.
			if (dnFormat == 1) {
				return certData._IIB();
			}
			return certData._Mwc();
		}

		/// <summary>
		/// The subject last used to load the certificate.
		/// </summary>
		public string GetLastThumbprint() {
			return lastSubject;
		}

		/// <summary>
		/// The name in the configured DN format.
		/// </summary>
		public string GetFormattedDistinguishedName() {
			if (certData == null) {
				return "";
			}

			if (dnFormat == 1) {
				return certData._W8C();
			}

			return certData._HGh();
		}

		/// <summary> Returns the name with its parts in reverse order and with standard abbreviations. </summary>
		///
		/// <remarks> Commas inside quotes are kept; S= becomes ST= and E= becomes emailAddress=. </remarks>
		///
		public string NormalizeDistinguishedName() {
			// certData is read without a null check, unlike most getters.
			string name = certData._W8C();
			if (StringUtil.IsBlank(name) || !name.Contains(",")) {
				return name;
			}

			bool inQuotes = false;
			System.Text.StringBuilder current = new System.Text.StringBuilder();
			CredentialTypes.ObjectList parts = new CredentialTypes.ObjectList();
			for (int i = 0; i < name.Length; i++) {
				char c = name[i];
				if (inQuotes) {
					if (c == '"') {
						inQuotes = false;
						current.Append(c);
					} else {
						current.Append(c);
					}
				} else if (c == '"') {
					inQuotes = true;
					current.Append(c);
				} else if (c == ',') {
					if (current.Length > 0) {
						parts.Add(current.ToString());
						current = new System.Text.StringBuilder();
					}
				} else {
					current.Append(c);
				}
			}
			if (current.Length > 0) {
				parts.Add(current.ToString());
			}

			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int j = parts.Count - 1; j >= 0; j--) {
				string part = parts[j].ToString().Trim();
				if (!StringUtil.IsBlank(part)) {
					// Convert to correct abbreviations
					if (part.StartsWith("S=", StringComparison.Ordinal)) {
						part = "ST=" + StringUtil._tvh(part, 2);
					} else if (part.StartsWith("E=", StringComparison.Ordinal)) {
						part = "emailAddress=" + StringUtil._tvh(part, 2);
					}

					result.Append(part);
					// The comma is added based on the index, so a blank part at position 0 leaves
					// a trailing comma.
					if (j > 0) {
						result.Append(",");
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// The name of the container holding the certificate, or empty.
		/// </summary>
		public string GetKeyContainerName() {
			if (!Defaults._G8C() || backend == null) {
				return "";
			}
			return backend.GetFolderName(certData._E7A());
		}

		/// <summary>
		/// Whether the store holds a private key for the certificate.
		/// </summary>
		public bool HasPrivateKey() {
			if (backend == null)
				return false;

			return backend.HasFolder(certData._E7A());
		}

		/// <summary>
		/// Returns the export text selected by the export mode.
		/// </summary>
		public string GetPublicExport() {
			if (CertificateHelper._Y9 == 1) {
				return GetPrivateKeyExport();
			}
			return GetPemExport();
		}
		public string GetRawExport() {
			if (CertificateHelper._Y9 == 1) {
				return GetPublicKeyExport();
			}
			return GetRawExportString();
		}

		/// <summary>
		/// Returns chain certificates.
		/// </summary>
		public string GetPemExport() {
			if (backend == null) {
				return "";
			}

			try {
				return backend.GetHeader(certData._E7A());
			} catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Returns the certificate as exported by the store, or empty without a store.
		/// </summary>
		public string GetRawExportString() {
			if (backend == null) {
				return "";
			}

			return backend.EncodeHeader(subjectName, keyData);
		}

		/// <summary>
		/// Returns the export text including the private key, or empty when there is none.
		/// </summary>
		public string GetPrivateKeyExport() {
			if (backend == null || !HasPrivateKey()) {
				return "";
			}
			return CertificateHelper._gjB(this, true);
		}

		/// <summary>
		/// Returns the export text without the private key.
		/// </summary>
		public string GetPublicKeyExport() {
			if (backend == null) {
				return "";
			}

			return CertificateHelper._gjB(this, false);
		}

		/// <summary>
		/// The algorithm of the asymmetric key pair.
		/// </summary>
		public int GetKeyAlgorithmId() {
			if (backend == null)
				return 0;
			// The algorithm id is cached after the first lookup, with -1 meaning not yet known.
			// The backend's value is used unless it is -1; then the name maps to 1 RSA, 2 DSA, 3
			// ECDSA, 4 EdDSA, 0 when empty and 255 for any other name.
			if (keyAlgorithmId == -1) {
				keyAlgorithmId = backend.GetMessageCount();
				if (keyAlgorithmId == -1) {
					string keyalg = GetKeyAlgorithmName();
					if (keyalg == null || keyalg.Length == 0) {
						keyAlgorithmId = 0;
					} else if (keyalg.Equals(AlgorithmRsa)) {
						keyAlgorithmId = 1;
					} else if (keyalg.Equals(AlgorithmDsa)) {
						keyAlgorithmId = 2;
					} else if (keyalg.Equals(AlgorithmEcdsa)) {
						keyAlgorithmId = 3;
					} else if (keyalg.Equals(AlgorithmEdDsa)) {
						keyAlgorithmId = 4;
					} else {
						keyAlgorithmId = 255;
					}
				}
			}
			return keyAlgorithmId;
		}

		/// <summary>
		/// The name of the key algorithm.
		/// </summary>
		public string GetKeyAlgorithmName() {
			if (certData == null) {
				return "";
			}

			return certData._53c();
		}

		/// <summary>
		/// Sets the name of the key algorithm.
		/// </summary>
		public void SetAlgorithmName(string v) {
			if (!writable) {
				throw new OAuthException(202, "This property may not be set when a certificate is loaded.");
			}

			if (certData != null) {
				certData._oXH(v);
			}
		}

		public int GetKeySize() {
			if (certData == null) {
				return 0;
			}
			return certData._RAI();
		}

		/// <summary>
		/// The signature algorithm of the certificate.
		/// </summary>
		public string GetSignatureAlgorithm() {
			if (certData == null) {
				return "";
			}

			return certData._3Ye();
		}

		public string GetPublicKeyValue() {
			if (certData == null) {
				return "";
			}
			return certData._F1g();
		}

		/// <summary>
		/// The serial number of the certificate.
		/// </summary>
		public string GetSerialNumberHex() {
			return certData._Poh();
		}

		public string GetSubjectText() {
			return certData._GY();
		}

		/// <summary>
		/// The hash of the public key.
		/// </summary>
		public string GetPublicKeyHash() {
			return certData._dQf();
		}

		/// <summary>
		/// Returns the certificate's key usages separated by a space.
		/// </summary>
		public string GetKeyUsageText() {
			return CertificateHelper._KUA(GetKeyUsageFlags());
		}

		/// <summary>
		/// Sets the certificate's key usages to the string representation of KeyUsages.
		/// </summary>
		public void SetKeyUsageText(string v) {
			if (!writable) {
				throw new OAuthException(202, "This property may not be set when a certificate is loaded.");
			}
			SetKeyUsageFlags(CertificateHelper._uPc(v));
		}

		/// <summary>
		/// Returns the key usage bits of the certificate, or zero when the extension is missing.
		/// </summary>
		public int GetKeyUsageFlags() {
			byte[] gan = GetExtensionValue("2.5.29.15"); // keyusage
			if (gan == null || gan.Length == 0) {
				return 0;
			}

			KeyUsageAsn keyUsage = new KeyUsageAsn();
			keyUsage._I9c(gan);

			// Only the low 8 bits are kept, so the ninth usage named in KeyUsageNames is never
			// reported here.
			return StringUtil._cCd(keyUsage._MDc, 0, keyUsage._MDc.Length) & 255;
		}

		/// <summary>
		/// Sets the key usage bits to this value.
		/// </summary>
		/// <remarks> Pass a value of zero to remove the extension altogether. </remarks>
		public void SetKeyUsageFlags(int v) {
			if (!writable) {
				throw new OAuthException(202, "This property may not be set when a certificate is loaded.");
			}

			// Zero or a negative value removes the extension instead of encoding it.
			if (v > 0) {
				KeyUsageAsn keyUsage = new KeyUsageAsn();
				// The flags are encoded into 2 bytes by StringUtil._g0f before being stored as the
				// key usage value.
				keyUsage._MDc = StringUtil._g0f(v, 2);
				SetExtensionValue("2.5.29.15", keyUsage._Fzi());
			} else {
				// remove the extension
				if (extensions == null) {
					GetExtensions();
				}

				if (extensions != null) {
					for (int i = 0; i < extensions.Count; i++) {
						ExtensionEntry ext = (ExtensionEntry)extensions[i];
						if ("2.5.29.15".Equals(ext._RaE())) {
							extensions.RemoveAt(i);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The signature hash of the certificate.
		/// </summary>
		public string GetSignatureHash() {
			if (certData == null) {
				return "";
			}

			return certData._Wwh();
		}

		public AsymmetricKey GetPrivateKey() {
			if ((backend == null))
				return null;

			return backend.GetSubsystem(certData._E7A());
		}

		public IConnectionBase GetPublicKey() {
			if (backend == null) {
				return null;
			}

			return backend.OpenSession(subjectName, keyData);
		}

		private ILineSupport GetRsaKey() {
			AsymmetricKey value = GetPrivateKey();
			if (!(value is ILineSupport)) {
				throw new OAuthException(0, "Private key found with algorithm other than RSA.");
			}

			return (ILineSupport)value;
		}

		/// <summary>
		/// The modulus of the key.
		/// </summary>
		public byte[] GetRsaModulus() {
			return GetRsaKey()._8GI()._ETg();
		}

		/// <summary>
		/// The exponent of the key.
		/// </summary>
		public byte[] GetRsaExponent() {
			return GetRsaKey()._ARF()._ETg();
		}

		public IntPtr GetNativeHandle() {
			if (backend == null) {
				return IntPtr.Zero;
			}

			return backend.GetHandle();
		}

		public void SetNativeHandle(IntPtr m_pContext) {
			if (Defaults._G8C()) {
				if (backend == null) {
					backend = new WindowsStore();
				}
				backend.SetTimeout(m_pContext);

			}
		}

		public string GetMd5Thumbprint() {
			return ComputeFingerprint("MD5");
		}

		public string GetSha1Thumbprint() {
			return ComputeFingerprint("SHA1");
		}

		public string GetSha256Thumbprint() {
			return ComputeFingerprint("SHA256");
		}

		// Returns the public key fingerprint using the provided digest algorithm.
		public string ComputeFingerprint(string hashAlg) {
			string result = "";
			try {
				ByteBuffer2 blob = new ByteBuffer2();
				IConnectionBase pubKey = GetPublicKey();
				// Without a backend key, the certificate is reparsed from its raw export text to
				// get one.
				if (pubKey == null && GetRawExportString().Length > 0) {
					StoredCertificate certObj = new StoredCertificate(StringUtil._1Xg(GetRawExportString()));
					pubKey = certObj.GetPublicKey();
				}
				if (pubKey != null) {
					// The public key is serialized in SSH wire form, as name, then fields. The
					// fingerprint is taken over these bytes, not over the DER certificate.
					if (GetKeyAlgorithmId() == 1) {
						ISecureSession RSAKey = ((ISecureSession)pubKey);
						if (RSAKey == null && GetRawExportString().Length > 0) {
							StoredCertificate certObj = new StoredCertificate(StringUtil._1Xg(GetRawExportString()));
							RSAKey = (ISecureSession)certObj.GetPublicKey();
						}
						if (RSAKey != null) {
							blob._ZRd("ssh-rsa");
							blob._sui(RSAKey.GetCertList()._ETg());
							blob._sui(RSAKey._ARF()._ETg());
						}
					} else if (GetKeyAlgorithmId() == 2) {
						IProtocolSession DSAKey = ((IProtocolSession)pubKey);
						if (DSAKey != null) {
							blob._ZRd("ssh-dss");
							blob._sui(DSAKey.GetSession()._UII()._ETg());
							blob._sui(DSAKey.GetSession()._POB()._ETg());
							blob._sui(DSAKey.GetSession()._kdc()._ETg());
							blob._sui(DSAKey.GetSessionState()._ETg());
						}
					} else if (GetKeyAlgorithmId() == 3) {
						EcPublicKey ECDsaKey = ((EcPublicKey)pubKey);
						if (ECDsaKey != null) {
							EcdsaParams ecKeyParams = new EcdsaParams();
							ecKeyParams._cue = EcCurveHelper._Z7C(ECDsaKey._FyB());
							ecKeyParams._UgC = EcdsaParams._3HG(EcCurveHelper._NYg(ECDsaKey._kbE()._KaF()), ecKeyParams._KTA());
							ecKeyParams._5gh = EcdsaParams._3HG(EcCurveHelper._NYg(ECDsaKey._kbE()._4Tf()), ecKeyParams._KTA());
							string curveId = EcCurveHelper._c9E(ecKeyParams._cue);
							blob._ZRd("ecdsa-sha2-" + curveId);
							blob._ZRd(curveId);
							blob._sui(ecKeyParams._KcE(false));
						}
					} else if (GetKeyAlgorithmId() == 4) {
						EdPublicKey EdKey = ((EdPublicKey)pubKey);
						if (EdKey != null) {
							EcdsaParams ecKeyParams = new EcdsaParams();
							ecKeyParams._cue = EdKey._s6B()._nIE();
							ecKeyParams._8FA = EdKey._z9i();
							// Curve id 3 selects ssh-ed25519; every other id is labelled
							// ssh-ed448.
							if (ecKeyParams._cue == 3)
								blob._ZRd("ssh-ed25519");
							else
								blob._ZRd("ssh-ed448");
							blob._sui(ecKeyParams._8FA);
						}
					}
				}
				if (blob._FiG() > 0) {
					byte[] encodedBytes = blob._uyA();
					int hashId;
					// Names are matched case-insensitively: SHA1 and SHA256 select their own hash,
					// and every other name falls back to the default id 6.
					if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA1")) {
						hashId = 7;
					} else if (StringUtil.EqualsIgnoreCase(hashAlg, "SHA256")) {
						hashId = 15;
					} else {
						hashId = 6;
					}
					// Get the hash of the bytes
					byte[] hashBytes = StringUtil._DOB(8, StringUtil._DOB(hashId, encodedBytes));
					int i = 0;
					while (i < hashBytes.Length) {
						result += ((char)hashBytes[i++]).ToString();
						result += ((char)hashBytes[i++]).ToString();
						if (i < hashBytes.Length) {
							result += ":";
						}
					}
				}
			} catch (OAuthException) {
			}
			return result;
		}

		public bool IsKeyStored() {
			return (certData != null) && certData._Zri();
		}

		public string GetEdDsaPublicKey() {
			if (GetKeyAlgorithmId() == 4) {
				EdPrivateKey eddsa = (EdPrivateKey)GetPrivateKey();
				if (eddsa != null) {
					return eddsa._KMB();
				}
			}
			return "";
		}

		public string GetPrimarySubjectValue() {
			PfxBuilder cert = GetPfxExporter();
			if (cert._Iwc() != null) {
				return cert._Iwc()._QUi._eCd._AcD._OWA._c8h._Aqe._tjD;
			}
			return "";
		}

		public string GetSecondarySubjectValue() {
			PfxBuilder cert = GetPfxExporter();
			if (cert._Iwc() != null) {
				return cert._Iwc()._QUi._eCd._AcD._Icd._Aqe._tjD;
			}
			return "";
		}

		internal static byte[] DecodeTextIfBase64(byte[] bytes) {
			// only the first 5000 bytes are checked for text
			int limit = 5000;
			// The scan stops at 5000 bytes, so a shorter input is scanned in full.
			if (bytes.Length < 5000) {
				limit = bytes.Length;
			}
			for (int i = 0; i < limit; i++) {
				// Any byte below '+' other than whitespace, or any byte above 'z', marks the data
				// as binary and returns it unchanged. Otherwise StringUtil._H1G converts it.
				if ((bytes[i] < '+' && bytes[i] != ' ' && bytes[i] != '\r' && bytes[i] != '\n' && bytes[i] != '\t') || bytes[i] > 'z') {
					return bytes;
				}
			}
			return StringUtil._H1G(bytes);
		}

		/// <summary>
		/// Overrides any security API requirements for importing an unencrypted PFX file.
		/// </summary>
		public void SetUseInternalSecurityApi(bool v) {
			useInternalApi = v;
		}

		/// <summary> Whether the internal security API is used. </summary>
		public bool ShouldUseInternalApi() {
			// When Defaults._Nmf is false this is always true, whatever the setting.
			return useInternalApi || !Defaults._Nmf;
		}

		public bool IsSmartCardStore() {
			return currentStoreType == 20 || currentStoreType == 23;
		}

		// Utility methods
		/// <summary>
		/// Checks whether two certificates have the same name and encoded bytes
		/// </summary>
		public bool MatchesCertificate(StoredCertificate other) {
			try {
				// The formatted name of this certificate is compared with the plain name of the
				// other one. Any exception counts as no match.
				return CertificateHelper._cwC(GetFormattedDistinguishedName(), other.GetDistinguishedName()) && CertificateHelper._dmE(GetCertificateBytes(), other.GetCertificateBytes());
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Compares this certificate with itself
		/// </summary>
		public bool MatchesSelf() {
			return MatchesCertificate(this);
		}

		public CertificateInfo ParseAsn1Certificate() {
			byte[] value = GetCertificateBytes();
			if (value == null || value.Length == 0) {
				return null;
			}

			AsnReader der = new AsnReader(value);
			CertificateInfo result = new CertificateInfo();
			result._M3b(der);

			return result;
		}

		public override object Clone() {
			// This is a shallow copy, so the clone shares the backend, cert data and extension
			// list; disposing one disconnects the other's store.
			return base.MemberwiseClone();
		}

		string[] IDescribable.GetDescriptiveProps() {
			return new string[]{
		    "StoreType",
            "Store",
            "StorePassword",
            "Subject"
            };
		}

		bool IDescribable.GetShouldSerialize() {
			return true;
		}

		/// <summary>
		/// These are the bit weights of the first eight usages, most significant bit first,
		/// matching the order of KeyUsageNames.
		/// </summary>
		protected internal static int[] KeyUsageBitValues = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };

		protected internal static string[] KeyUsageNames = new string[] {
				"Digital Signature",
				"Non-Repudiation",
				"Key Encipherment",
				"Data Encipherment",
				"Key Agreement",
				"Certificate Signing",
				"CRL Signing",
				"Encipher Only",
				"Decipher Only"
			};
	}
}
