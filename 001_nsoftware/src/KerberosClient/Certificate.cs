/*
 * Wraps one certificate that is looked up in a store, described by a numeric store type, raw store
 * bytes, a store name and a subject or thumbprint, and exposes its fields, extensions, key
 * material and export forms. Constructors first apply a newline-separated config string, then Load
 * has CreateStore pick a CertStore backend by platform and store type, and fetches the
 * CertificateData from it. For most store types Load also parses the same bytes into a
 * CertificateStore archive, which ExportPfx and BuildChain use. Once a certificate is loaded, the
 * store setters throw, and the extension setters work only on certificates created new. Extension
 * reads go through a lazily cached list, and fingerprints are hashes of an SSH-style public key
 * blob.
 */
namespace KerberosClient {
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using IPWorks.KeyChecks;

	/// <summary>
	/// IStoreDescriptor reports which properties describe the store, and Dispose releases the
	/// backend store held in _store.
	/// </summary>
	internal class Certificate : MailEntity, IStoreDescriptor, IDisposable {
		#region Constants

		/// <summary>
		/// Six placeholders: two-digit field, a free text field, four-digit field, then three
		/// two-digit fields joined by colons.
		/// </summary>
		public const string DateFormat = "{0:D2}-{1}-{2:D4} {3:D2}:{4:D2}:{5:D2}";
		/// <summary>
		/// These four names are compared with GetKeyAlgorithm's result in GetKeyAlgorithmId,
		/// mapping to ids 1, 2, 3 and 4 in that order.
		/// </summary>
		public const string RsaAlgorithmName = "RSA_RSA";
		public const string DsaAlgorithmName = "X957_DSA";
		public const string EcAlgorithmName = "IdEcPublicKey";
		public const string EdAlgorithmName = "EdDSA";
		public const int PfxKeyStore = 0;
		public const int PemKeyStore = 1;
		public const int PkcsKeyStore = 2;
		/// <summary>
		/// DnFormatRfc matches the _dnFormat == 1 test that switches GetSubject and GetIssuer to
		/// their RFC forms.
		/// </summary>
		public const int DnFormatDefault = 0;
		public const int DnFormatRfc = 1;

		#endregion

		#region Private fields
		/// <summary>
		/// Types 0 and 1 never get an archive in Load, and on non-Windows they must yield a key
		/// algorithm name or the load fails.
		/// </summary>
		private int _storeType;
		private CertificateData _certData;
		/// <summary>
		/// Lazily filled from _certData by GetExtensions; SetExtensionValue and SetKeyUsageFlags
		/// edit this list, not the certificate data.
		/// </summary>
		private ObjectList _extensions;
		/// <summary>
		/// Chosen by CreateStore from the store type and platform; almost every key and export
		/// getter returns an empty value when it is null.
		/// </summary>
		private CertStore _store;
		/// <summary>
		/// Built by Load, LoadWithPassword or, lazily, ExportPfx; while it is null BuildChain uses
		/// the store's own chain instead.
		/// </summary>
		private CertificateStore _archive;
		/// <summary>
		/// True after the parameterless constructor or SetIsNew(true); the extension, key usage and
		/// friendly name setters throw error 202 when it is false.
		/// </summary>
		private bool _isNew;
		/// <summary>
		/// Set by Load, LoadWithPassword, SetKeyData and SetKeyDataRange; after that every store
		/// setter throws error 290.
		/// </summary>
		private bool _loaded;
		private int _dnFormat;
		/// <summary>
		/// Set by the LoadAnyPFXKey setting; passed to Pkcs12Store and makes the archive call
		/// EnsureKeyContainer.
		/// </summary>
		private bool _loadAnyPfxKey;
		/// <summary>
		/// These four property names are what the descriptor reports for this certificate.
		/// </summary>
		string[] IStoreDescriptor.GetDescriptiveProps() {
			return new string[] { "StoreType", "Store", "StorePassword", "Subject" };
		}

		bool IStoreDescriptor.GetShouldSerialize() {
			return true;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Closes and then disposes the store, and clears the field so a second call does nothing;
		/// the archive is left untouched.
		/// </summary>
		public void Dispose() {
			if (_store != null) {
				_store.Close();
				_store.Dispose();
				_store = null;
			}
		}
		#endregion

		#region Public fields

		/// <summary>
		/// Single-bit masks ordered from the high bit (128) down to 1.
		/// </summary>
		protected internal static int[] KeyUsageBits = { 128, 64, 32, 16, 8, 4, 2, 1 };

		//! Represents the certificate KeyUsage text descriptions
		protected internal static string[] KeyUsageNames = { "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only" };

		#endregion

		#region Private fields

		/// <summary>
		/// Key data handed to store lookups; GetKeyBytes fills it on first use when empty.
		/// </summary>
		private byte[] _encoded = EnvironmentInfo.EmptyBytes;
		/// <summary>
		/// Store data used until a constructor or SetRawData replaces it.
		/// </summary>
		private byte[] _storeData = TextUtil.ToAsciiBytes("MY");
		private string _alias = "";
		private string _subjectText = "";
		private string _storeName = "";
		private string _subject = "";

		private int _keyAlgorithmId = -1;
		/// <summary>
		/// Defaults to true when PlatformInfo.CryptoApiAvailable is false; the
		/// UseInternalSecurityAPI setting or the archive probe in the main constructor can change
		/// it.
		/// </summary>
		private bool _useInternalApi = !PlatformInfo.CryptoApiAvailable;
		/// <summary>
		/// Handed to CapiStore.SetPersistKey when CreateStore selects that backend.
		/// </summary>
		private bool _persistPfxKey = true;
		/// <summary>
		/// When non-empty, Load looks the certificate up by thumbprint and ignores the subject.
		/// </summary>
		private string _thumbprint = "";
		private string _config = "";

		/// <summary>
		/// When false, Load and LoadWithPassword skip building _archive, so ExportPfx has to build
		/// it later.
		/// </summary>
		private bool _initMyCertStore = true;
		#endregion

		#region Constructors

		/// <summary>
		/// Starts with empty certificate data and no store, so the extension setters are allowed
		/// but store-backed getters return empty values.
		/// </summary>
		public Certificate() {
			_isNew = true;
			_certData = new CertificateData();
		}

		/// <summary>
		/// Wraps existing data without a store; BuildChain uses this to turn archived entries into
		/// Certificate objects.
		/// </summary>
		public Certificate(CertificateData certData) {
			_certData = certData;
			_isNew = false;
		}

		public Certificate(int storeType, byte[] storeData, string storeName, string subject, byte[] encoded) : this(storeType, storeData, storeName, subject, encoded, "") { }

		/// <summary>
		/// Calls this() first so _certData is never null before Load, then clears _isNew because
		/// the certificate comes from a store.
		/// </summary>
		public Certificate(int storeType, byte[] storeData, string storeName, string subject, byte[] encoded, string config) : this() {
			_isNew = false;
			// Store type 99 means the format is detected: the bytes are probed as an archive and
			// GetFormatFlags supplies the real type. An Ed or X key in the active container forces
			// the internal API. Any failure is swallowed and the type stays 99.
			if (storeType == 99) {
				try {
					CertificateStore archive = new CertificateStore();
					archive.LoadArchive(storeData, true, storeName);
					storeType = archive.GetFormatFlags();
					if (archive.HasPkcs12()) {
						if (archive.ActiveKeyContainer().IsEdKey() || archive.ActiveKeyContainer().IsXKey()) {
							_useInternalApi = true;
						}
					}
				}
				catch (Exception) {
				}
			}
			// Spaces are removed and the text is lowercased before the test, so " Thumbprint =
			// 12AB" becomes "thumbprint=12ab" and matches. The original line is placed first in
			// the config so ApplyConfig reads it as a setting, and the subject becomes "*".
			if (subject.Replace(" ", "").Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("thumbprint=", StringComparison.Ordinal)) {
				config = subject + "\n" + config;
				subject = "*";
			}
			// Must run before Load, because the thumbprint, API choice, key persistence and
			// archive flags it sets decide how the store is built and searched.
			ApplyConfig(config, false);
			Load(storeType, storeData, storeName, subject, encoded);
		}

		public Certificate(int storeType, byte[] storeData, string storeName, string subject) : this(storeType, storeData, storeName, subject, EnvironmentInfo.EmptyBytes) {}

		public Certificate(int storeType, byte[] storeData, string storeName, string subject, string config) : this(storeType, storeData, storeName, subject, EnvironmentInfo.EmptyBytes, config) { }

		public Certificate(int storeType, string store, string storeName, string subject) : this(storeType, TextUtil.ToBytes(store), storeName, subject, EnvironmentInfo.EmptyBytes) { }

		public Certificate(int storeType, string store, string storeName, string subject, string config) : this(storeType, TextUtil.ToBytes(store), storeName, subject, EnvironmentInfo.EmptyBytes, config) { }

		public Certificate(int storeType, string store, string storeName, byte[] encoded) : this(storeType, TextUtil.ToBytes(store), storeName, "", encoded) { }

		public Certificate(int storeType, byte[] storeData, string storeName, byte[] encoded) : this(storeType, storeData, storeName, "", encoded) { }

		/// <summary>
		/// Byte input is used as the store data itself, with store type 9 and subject "*".
		/// </summary>
		public Certificate(byte[] encoded) : this(9, encoded, "", "*", EnvironmentInfo.EmptyBytes) { }

		/// <summary>
		/// Same as the byte form, but with store type 8 for text input.
		/// </summary>
		public Certificate(string encoded) : this(8, TextUtil.ToBytes(encoded), "", "*", EnvironmentInfo.EmptyBytes) { }

		#endregion

		#region Public properties

		#region ConfigurationString
		/// <summary>
		/// Records the text first, then applies one setting per line. An unknown name throws error
		/// 202, and settings from earlier lines stay applied. With reload set, Load runs again on
		/// the stored store values, and the _loaded guard is not checked.
		/// </summary>
		private void ApplyConfig(string config, bool reload) {
			_config = config;
			if (TextUtil.IsNullOrEmpty(config)) {
				return;
			}

			string[] lines = TextUtil.Split(config, "\n", true, false);
			foreach (string line in lines) {
				string entryText = line;
				// Strips a trailing carriage return so CRLF-separated config parses the same as
				// LF.
				if (entryText.EndsWith("\r", StringComparison.Ordinal)) {
					entryText = TextUtil.Substring(entryText, 0, entryText.Length - 1);
				}
				SettingEntry entry = new SettingEntry(entryText);
				if (entry.NameMatches("PersistPFXKey")) {
					_persistPfxKey = entry.GetBool();
				}
				else if (entry.NameMatches("UseInternalSecurityAPI")) {
					_useInternalApi = entry.GetBool();
				}
				else if(entry.NameMatches("DNFormat")) {
					_dnFormat = entry.GetInt();
				}
				else if (entry.NameMatches("InitMyCertStore")) {
					_initMyCertStore = entry.GetBool();
				}
				else if (entry.NameMatches("Thumbprint")) {
					_thumbprint = entry.GetValueText();
				} else if (entry.NameMatches("LoadAnyPFXKey")) {
					_loadAnyPfxKey = entry.GetBool();
				} else {
					throw new MailException(202, "Unknown config property name \"" + entry.GetName() + "\".");
				}
			}
			// Only LoadConfig passes true, so a later config change rebuilds the store and fetches
			// the certificate again under the new settings.
			if (reload) {
				Load(_storeType, _storeData, _storeName, _subject, _encoded);
			}
		}
		#endregion

		/// <summary>
		/// Records every input before calling CreateStore, because CreateStore reads _storeType,
		/// _storeData and _storeName from the fields, not from parameters.
		/// </summary>
		private void Load(int storeType, byte[] storeData, string storeName, string subject, byte[] encoded) {
			_storeType = storeType;
			_storeData = TextUtil.CopyBytes(storeData);
			_storeName = storeName;
			_subject = subject;
			_encoded = TextUtil.CopyBytes(encoded);
			_alias = storeName;
			CreateStore();
			// A thumbprint takes priority over the subject and encoded bytes.
			if (_thumbprint != null && _thumbprint.Length > 0) {
				_certData = _store.GetByThumbprint(_thumbprint);
			}
			else {
				_certData = _store.GetCertificate(subject, encoded);
			}
			// Outside Windows, a lookup in store type 0 or 1 that returns data with no key
			// algorithm name is reported as not found (272).
			if (!PlatformInfo.IsWindows()) {
				if (storeType == 0 || storeType == 1) {
					if (TextUtil.IsNullOrEmpty(_certData.GetKeyAlgorithmName())) {
						throw new MailException(272, "Cannot find specified certificate.");
					}
				}
			}
			// The archive is built from the same store bytes; SelectBySubject picks its current
			// entry, and with LoadAnyPFXKey a key container is ensured.
			if (_initMyCertStore) {
				if (storeType != 0 && storeType != 1) {
					_archive = new CertificateStore();
					_archive.LoadArchive(storeData, CertificateHelper.IsFileStoreType(storeType), storeName);
					_archive.SelectBySubject(subject);
					if (_loadAnyPfxKey)
						_archive.EnsureKeyContainer();
				}
			}
			// Keeps the subject exactly as requested (for example "*"), while GetSubject reads the
			// name from the certificate data.
			_subjectText = subject;
			_loaded = true;
		}

		/// <summary>
		/// Checks types 11 and 12 first, so they always get Pkcs7Store. Otherwise the system store
		/// is used on Windows when the internal API is off, and on .NET Core for types 0 and 1 even
		/// when it is on. Without it, 0/1 → WindowsCertificateStore, 6 and above →
		/// CertificateStoreBase, 2/3 → Pkcs12Store, and anything else (4, 5, negatives) throws 271.
		/// For example, type 2 on Linux reaches Pkcs12Store.
		/// </summary>
		private void CreateStore() {
			bool useSystemApi = PlatformInfo.IsWindows() && (!ShouldUseInternal() || PlatformInfo.IsNetCore && (_storeType == 0 || _storeType == 1));
			if (_storeType == 11 || _storeType == 12) {
				_store = new Pkcs7Store();
			}
			else if (useSystemApi) {
				_store = new CapiStore();
				((CapiStore) _store).SetPersistKey(_persistPfxKey);
				if (PlatformInfo.IsNetCore && (_storeType == 3 || _storeType == 2)) {
					// On .NET Core, types 2 and 3 are also imported through a Pkcs12Store that is
					// not kept; the CapiStore stays the backend.
					new Pkcs12Store(_loadAnyPfxKey).Import(_storeType, _storeData, _storeName);
				}
			}
			else if (_storeType == 0 || _storeType == 1) {
				_store = new WindowsCertificateStore();
			}
			else if (_storeType >= 6) {
				_store = new CertificateStoreBase();
			}
			else if (_storeType == 3 || _storeType == 2) {
				_store = new Pkcs12Store(_loadAnyPfxKey);
			}
			else {
				throw new MailException(271, "Store type not supported.");
			}
			// Every branch that does not throw imports the store data into the chosen backend.
			_store.Import(_storeType, _storeData, _storeName);
		}

		/// <summary>
		/// Replaces the current certificate with the one matching issuer and serial; it needs a
		/// store created earlier.
		/// </summary>
		public void LoadFromStore(string issuer, string serial) {
			_certData = _store.GetByIssuerSerial(issuer, serial);
		}

		public string GetConfigText() {
			return _config;
		}

		public CertificateData GetCertData() {
			return _certData;
		}

		/// <summary>
		/// Does nothing when no certificate data is present.
		/// </summary>
		public void DeleteFromStore() {
			if (_certData != null) {
				_store.RemoveCertificate(_certData.GetStoreKey());
			}
		}

		public CertStore GetStore() {
			return _store;
		}

		/// <summary>
		/// Returns an empty table when no store exists.
		/// </summary>
		public Hashtable GetAttributes() {
			if (_store != null) {
				return _store.GetAttributes();
			}
			return new Hashtable();
		}

		public bool IsNew() {
			return _isNew;
		}

		public void SetIsNew(bool isNew) {
			_isNew = isNew;
		}

		/// <summary>
		/// Returns the stored array itself, not a copy.
		/// </summary>
		public byte[] GetRawData() {
			return _storeData;
		}

		public string GetStoreName() {
			return _storeName;
		}

		public int GetStoreType() {
			return _storeType;
		}

		public string GetCertNameText() {
			return GetCertName();
		}

		public void SetStoreType(int storeType) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_storeType = storeType;
		}

		public void SetRawData(byte[] storeData) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_storeData = TextUtil.CopyBytes(storeData);
		}

		public void SetRawDataRange(byte[] data, int offset, int length) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_storeData = TextUtil.CopyRange(data, offset, length);
		}

		/// <summary>
		/// Also rebuilds the store at once from the current _storeType and _storeData, so
		/// SetStoreType and SetRawData must be called first.
		/// </summary>
		public void SetStoreName(string storeName) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_storeName = storeName;
			_alias = storeName;
			CreateStore();
		}

		/// <summary>
		/// Does a subject lookup with the current _encoded and builds the archive the same way Load
		/// does. Unlike Load it ignores _thumbprint and skips the non-Windows key check.
		/// </summary>
		public void LoadWithPassword(string subject) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_subject = subject;
			if (_store == null) {
				CreateStore();
			}
			_certData = _store.GetCertificate(subject, _encoded);
			if (_initMyCertStore) {
				if (_storeType != 0 && _storeType != 1) {
					_archive = new CertificateStore();
					_archive.LoadArchive(_storeData, CertificateHelper.IsFileStoreType(_storeType), _storeName);
					_archive.SelectBySubject(subject);
					if (_loadAnyPfxKey)
						_archive.EnsureKeyContainer();
				}
			}
			_loaded = true;
		}

		/// <summary>
		/// Needs a store from SetStoreName or LoadWithPassword; the lookup uses the saved subject
		/// and the new key bytes.
		/// </summary>
		public void SetKeyData(byte[] encoded) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}
			if (_store == null) {
				throw new MailException(271, "This field cannot be set if a certificate is not loaded yet.");
			}

			_encoded = TextUtil.CopyBytes(encoded);
			_certData = _store.GetCertificate(_subject, encoded);
			_loaded = true;
		}

		/// <summary>
		/// Slices data from offset for length bytes, then does the same lookup as SetKeyData.
		/// </summary>
		public void SetKeyDataRange(byte[] data, int offset, int length) {
			if (_loaded) {
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");
			}

			_encoded = TextUtil.CopyRange(data, offset, length);
			_certData = _store.GetCertificate(_subject, _encoded);
			_loaded = true;
		}

		public void LoadConfig(string config) {
			ApplyConfig(config, true);
		}

		/// <summary>
		/// Returns the cached archive if one exists. Otherwise it tries raw keys from CapiStore,
		/// then from WindowsCertificateStore, then the store bytes for types other than 0 and 1.
		/// Each failure is swallowed and the next source is tried. If none works, the field is
		/// reset to null so a later call retries, and error 288 is thrown.
		/// </summary>
		public CertificateStore ExportPfx() {
			if (_archive == null) {
				_archive = new CertificateStore();
				if (_store is CapiStore) {
					CapiStore capiStore = (CapiStore) _store;
					try {
						byte[] rawKey = capiStore.GetRawKey(_storeName);
						_archive.LoadArchive(rawKey, false, _storeName);
						_archive.SelectBySubject(_subject);
						return _archive;
					}
					catch (Exception) {
					}
				}
				if (_store is WindowsCertificateStore) {
					WindowsCertificateStore windowsStore = (WindowsCertificateStore) _store;
					try {
						byte[] rawKey = windowsStore.GetRawKey(_storeName);
						_archive.LoadArchive(rawKey, false, _storeName);
						_archive.SelectBySubject(_subject);
						return _archive;
					}
					catch (Exception) {
					}
				}
				if (_storeType != 0 && _storeType != 1) {
					try {
						_archive.LoadArchive(_storeData, CertificateHelper.IsFileStoreType(_storeType), _storeName);
						_archive.SelectBySubject(_subject);
						if (_loadAnyPfxKey) {
							_archive.EnsureKeyContainer();
						}
						return _archive;
					}
					catch (Exception) {
					}
				}
				_archive = null;
				throw new MailException(288, "Cannot export certificate.");
			}
			return _archive;
		}

		/// <summary>
		/// With a CapiStore or no archive, the store's own chain is returned and extraCertificates
		/// are ignored. Otherwise archived certificates come first as candidates, extras are added
		/// after them, and CollectChain builds the chain from this certificate. Failures become
		/// error 274.
		/// </summary>
		public Certificate[] BuildChain(ObjectList extraCertificates) {
			if (this._store is CapiStore) {
				return GetStoreChain();
			}
			if (_archive == null) {
				return GetStoreChain();
			}
			try {
				List<Certificate> candidates = new List<Certificate>();
				ObjectList chain = new ObjectList();
				ObjectList archived = _archive.GetCertificates();
				for (int i = 0; i < archived.Count; i++) {
					candidates.Add(new Certificate((((CertificateHandle) archived[i]).GetData())));
				}
				if (extraCertificates != null && extraCertificates.Count > 0) {
					for (int j = 0; j < extraCertificates.Count; j++) {
						candidates.Add((Certificate) extraCertificates[j]);
					}
				}
				CertificateHelper.CollectChain(this, candidates, chain);
				return CertificateHelper.ToCertificateArray(chain);
			}
			catch (Exception ex) {
				throw new MailException(274, "Unable to retrieve certificate chain: " + MailException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Returns null without a store; a store failure is rethrown as error 274 carrying the
		/// inner message.
		/// </summary>
		public Certificate[] GetStoreChain() {
			if (_store == null) {
				return null;
			}
			try {
				return _store.GetChain(_certData.GetStoreKey());
			} catch (Exception ex) {
				throw new MailException(274, "Unable to retrieve certificate chain: " + MailException.GetMessage(ex));
			}
		}

		public void SetAlias(string alias) {
			_alias = alias;
		}

		public string GetAlias() {
			if (_alias == null) {
				return "";
			}
			return _alias;
		}

		/// <summary>
		/// The ParseCounter flag chooses between the PEM export and the cached key bytes.
		/// </summary>
		public byte[] GetExportBytes() {
			if (CertificateHelper.ParseCounter == 1) {
				return GetPemBytes();
			}
			return GetKeyBytes();
		}

		/// <summary>
		/// Fills _encoded on first use: types 13 and 10 keep the raw certificate bytes, and other
		/// types wrap them as a PEM "CERTIFICATE" block. Empty certificate bytes leave it empty, so
		/// the next call tries again. Later store lookups pass this cached value.
		/// </summary>
		public byte[] GetKeyBytes() {
			if (_encoded == null || _encoded.Length == 0) {
				byte[] raw = GetRawCertBytes();
				if (_storeType == 13 || _storeType == 10) {
					_encoded = raw;
				}
				else {
					if (raw.Length != 0) {
						_encoded = TextUtil.ToPem(raw, "CERTIFICATE");
					}
				}
			}
			return _encoded;
		}

		/// <summary>
		/// Adds each certificate of the store chain, as raw bytes, to one signed message and
		/// returns the encoded result.
		/// </summary>
		public byte[] GetPkcs7Bytes() {
			Certificate[] chain = GetStoreChain();
			ByteBuilder message = Pkcs7Store.CreateSignedMessage();
			for (int i = 0; i < chain.Length; i++) {
				byte[] certBytes = chain[i].GetRawCertBytes();
				Pkcs7Store.AddContent(message, certBytes);
			}
			return message.Encode();
		}

		public byte[] GetPemBytes() {
			return GetKeyInfoBytes(true);
		}

		/// <summary>
		/// Certificates that carry a key, or that have an empty subject, export as full PEM when a
		/// private key is requested and available, and fall back to full Base64 otherwise. All
		/// others export their certificate bytes as Base64 inside X509Data/X509Certificate
		/// elements. The text is returned as ASCII bytes.
		/// </summary>
		public byte[] GetKeyInfoBytes(bool includePrivateKey) {
			if (_certData == null) {
				return EnvironmentInfo.EmptyBytes;
			}
			byte[] raw = GetRawCertBytes();
			string text = "";
			if (_certData.HasKey() || TextUtil.IsNullOrEmpty(GetSubject())) {
				if (includePrivateKey) {
					text = GetFullPem();
				}
				if (TextUtil.IsNullOrEmpty(text)) {
					text = GetFullBase64();
				}
			}
			else {
				text = "<X509Data><X509Certificate>";
				text += TextUtil.BytesToString(TextUtil.Base64Encode(raw, 0, raw.Length, true, 72));
				text += "</X509Certificate></X509Data>";
			}
			return TextUtil.ToAsciiBytes(text);
		}

		/// <summary>
		/// Parses the private or public PEM into a CryptoKey, attaches the store attributes, and
		/// returns CertificateHelper.ExportJwk's text as UTF-8.
		/// </summary>
		public byte[] GetSignedBytes(bool includePrivateKey) {
			string pem = includePrivateKey ? GetPemCertificate() : GetBase64Certificate();
			CryptoKey key = new CryptoKey();
			CertificateHelper.ParsePemKey(key, pem);
			key.Attributes = GetAttributes();
			return TextUtil.ToUtf8Bytes(CertificateHelper.ExportJwk(key, includePrivateKey));
		}

		public byte[] GetSignedPemBytes() {
			return GetSignedBytes(true);
		}

		public byte[] GetRawCertBytes() {
			if (_certData == null) {
				return EnvironmentInfo.EmptyBytes;
			}
			return _certData.GetEncoded();
		}

		public string GetSubjectAltNames() {
			string names = "";
			byte[] value = GetExtensionValue("2.5.29.17");
			if (value != null && value.Length != 0) {
				AsnSequence sequence = new AsnSequence();
				sequence.Decode(value);
				for (int i = 0; i < sequence.Count(); i++) {
					AccessDescription entry = (AccessDescription) sequence.GetItem(i);
					if (entry.Location != null) {
						if (names.Length > 0) {
							names += ", ";
						}
						names += entry.Location;
					}
				}
			}
			return names;
		}

		public byte[] GetSubjectKeyId() {
			byte[] value = GetExtensionValue("2.5.29.14");
			if (value != null && value.Length != 0) {
				if (value.Length > 1) {
					SubjectKeyId keyId = new SubjectKeyId();
					keyId.Decode(value);
					return keyId.Value;
				}
				throw new MailException("Unrecognized subject key identifier");
			}
			return value;
		}

		public string GetAltNameString() {
			byte[] value = GetExtensionValue("2.5.29.17");
			if (value != null && value.Length != 0) {
				return CertificateHelper.DecodeSubjectAltNames(value);
			}
			return "";
		}

		/// <summary>
		/// Goes through SetExtensionValue, so it throws for loaded certificates.
		/// </summary>
		public void SetAltNames(string names) {
			AsnSequence sequence = CertificateHelper.ParseSubjectAltNames(names);
			SetExtensionValue("2.5.29.17", sequence.Encode());
		}

		/// <summary>
		/// Loads the cache if needed and returns the data of the first extension whose name equals
		/// the OID exactly. It returns an empty array when nothing matches or there is no
		/// certificate data.
		/// </summary>
		public byte[] GetExtensionValue(string oid) {
			byte[] value = EnvironmentInfo.EmptyBytes;
			if (_extensions == null) {
				GetExtensions();
			}
			if (_extensions != null) {
				for (int i = 0; i < _extensions.Count; i++) {
					NamedBlob extension = (NamedBlob) _extensions[i];
					if (oid.Equals(extension.GetName())) {
						value = extension.GetData();
						break;
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Replaces the data of the first matching extension, or appends a copy when the OID is
		/// new. When there is no certificate data the cache stays null and nothing is stored.
		/// </summary>
		public void SetExtensionValue(string oid, byte[] value) {
			if (!_isNew) {
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			}
			if (_extensions == null) {
				GetExtensions();
			}
			if (_extensions != null) {
				for (int i = 0; i < _extensions.Count; i++) {
					NamedBlob extension = (NamedBlob) _extensions[i];
					if (oid.Equals(extension.GetName())) {
						extension.SetData(value);
						return;
					}
				}
				_extensions.Add(new NamedBlob(oid, TextUtil.CopyBytes(value), false));
			}
		}

		/// <summary>
		/// Caches the first non-null list; later changes to _certData are not reflected.
		/// </summary>
		public ObjectList GetExtensions() {
			if (_extensions == null && _certData != null) {
				_extensions = _certData.GetExtensions();
			}
			return _extensions;
		}

		/// <summary>
		/// Returns default constraints when the extension is absent.
		/// </summary>
		public BasicConstraints GetBasicConstraints() {
			byte[] value = GetExtensionValue("2.5.29.19");
			BasicConstraints constraints = new BasicConstraints();
			if (value != null && value.Length != 0) {
				constraints.Read(new OctetReader(value));
			}
			return constraints;
		}

		public ObjectList GetCrlUrls() {
			ObjectList urls = new ObjectList();
			byte[] value = GetExtensionValue("2.5.29.31");
			if (value.Length == 0) {
				return urls;
			}
			Asn1Detector root = new Asn1Detector(value);
			root.Parse();
			for (int i = 0; i < root.ChildCount(); i++) {
				Asn1Detector distributionPoint = root.GetChild(i);
				for (int j = 0; j < distributionPoint.ChildCount(); j++) {
					Asn1Detector field = distributionPoint.GetChild(j);
					if (field.GetTag() == 160) {
						Asn1Detector fullName = field.GetChild(0);
						if (fullName.GetTag() == 160) {
							for (int k = 0; k < fullName.ChildCount(); k++) {
								urls.Add(TextUtil.BytesToString(fullName.GetChild(k).GetValue(0)));
							}
						}
					}
				}
			}
			return urls;
		}

		/// <summary>
		/// Returns a flat list that alternates method OID and AccessDescription for each authority
		/// info access entry, so callers step by two.
		/// </summary>
		public ObjectList GetAuthorityInfo() {
			ObjectList entries = new ObjectList();
			byte[] value = GetExtensionValue("1.3.6.1.5.5.7.1.1");
			if (value != null && value.Length != 0) {
				Asn1Detector root = new Asn1Detector(value);
				root.Parse();
				for (int i = 0; i < root.ChildCount(); i++) {
					Asn1Detector item = root.GetChild(i);
					string method = item.GetChild(0).GetOid();
					AccessDescription location = new AccessDescription();
					location.Decode(item.GetChild(1).RawData);
					entries.Add(method);
					entries.Add(location);
				}
			}
			return entries;
		}

		/// <summary>
		/// Only the presence of the extension counts; its content is ignored.
		/// </summary>
		public bool HasOcspNoCheck() {
			byte[] value = GetExtensionValue("1.3.6.1.5.5.7.48.1.5");
			return value != null && value.Length != 0;
		}

		public List<string> GetHttpCrlUrls() {
			ObjectList urls = GetCrlUrls();
			List<string> httpUrls = new List<string>();
			for (int i = 0; i < urls.Count; i++) {
				string url = ((string) urls[i]).Trim();
				if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal)) {
					httpUrls.Add(url);
				}
			}
			return httpUrls;
		}

		/// <summary>
		/// Returns the first OCSP access location (1.3.6.1.5.5.7.48.1) with an http or https
		/// scheme, or "".
		/// </summary>
		public string GetOcspUrl() {
			ObjectList entries = GetAuthorityInfo();
			for (int i = 0; i < entries.Count; i += 2) {
				string method = (string) entries[i];
				AccessDescription location = (AccessDescription) entries[i + 1];
				if (method.Equals("1.3.6.1.5.5.7.48.1")) {
					if (location.Location.StartsWith("http://", StringComparison.Ordinal) || location.Location.StartsWith("https://", StringComparison.Ordinal)) {
						return location.Location;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Same scan as GetOcspUrl, for the caIssuers method (1.3.6.1.5.5.7.48.2).
		/// </summary>
		public string GetCaIssuersUrl() {
			ObjectList entries = GetAuthorityInfo();
			for (int i = 0; i < entries.Count; i += 2) {
				string method = (string) entries[i];
				AccessDescription location = (AccessDescription) entries[i + 1];
				if (method.Equals("1.3.6.1.5.5.7.48.2")) {
					if (location.Location.StartsWith("http://", StringComparison.Ordinal) || location.Location.StartsWith("https://", StringComparison.Ordinal)) {
						return location.Location;
					}
				}
			}
			return "";
		}

		public string GetEnhancedKeyUsage() {
			return CertificateHelper.FormatObjectIdentifiers(GetExtensionValue("2.5.29.37"));
		}

		/// <summary>
		/// The _isNew check runs before parsing, so a loaded certificate throws without parsing the
		/// text.
		/// </summary>
		public void SetEnhancedKeyUsage(string usages) {
			if (!_isNew) {
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			}
			SetExtensionValue("2.5.29.37", CertificateHelper.ParseObjectIdentifiers(usages));
		}

		public string GetCommonName() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetCommonName();
		}

		public string GetNotBefore() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetNotBefore();
		}

		public string GetNotAfter() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetNotAfter();
		}

		public int GetValidityStatus() {
			return CheckValidity("");
		}

		/// <summary>
		/// Returns -1 before notBefore, 1 after notAfter, and 0 otherwise, with both bounds
		/// inclusive. A date equal to notAfter gives 0. With no date, the current time is formatted
		/// and parsed back, so it is compared at whole-second precision.
		/// </summary>
		public int CheckValidity(string date) {
			DateTime checkDate = DateFormatter.Parse(DateFormatter.FormatNow("dd-MMM-yyyy HH:mm:ss"));
			if (!TextUtil.IsNullOrEmpty(date)) {
				checkDate = DateFormatter.Parse(date);
			}
			DateTime notBefore = DateFormatter.Parse(GetNotBefore());
			DateTime notAfter = DateFormatter.Parse(GetNotAfter());
			if (checkDate.CompareTo(notBefore) < 0) {
				return -1;
			}
			if (checkDate.CompareTo(notAfter) > 0) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Without certificate data it returns the requested subject, which may be "*".
		/// </summary>
		public string GetSubject() {
			if (_certData == null) {
				return _subject;
			}
			if (_dnFormat == 1) {
				return _certData.GetSubjectRfc();
			}
			return _certData.GetSubject();
		}

		public string GetSubjectText() {
			return _subjectText;
		}

		public string GetIssuer() {
			if (_certData == null) {
				return "";
			}
			if (_dnFormat == 1) {
				return _certData.GetIssuerRfc();
			}
			return _certData.GetIssuer();
		}

		/// <summary>
		/// Splits the RFC issuer on commas outside double quotes, drops empty pieces and reverses
		/// the order. It also renames S= to ST= and E= to emailAddress=. For example "CN=A, O=B,
		/// S=C" becomes "ST=C,O=B,CN=A". Text without a comma is returned unchanged.
		/// </summary>
		public string FormatIssuerDn() {
			string issuer = _certData.GetIssuerRfc();
			if (TextUtil.IsNullOrEmpty(issuer) || !issuer.Contains(",")) {
				return issuer;
			}
			bool inQuotes = false;
			StringBuilder current = new StringBuilder();
			ObjectList parts = new ObjectList();
			for (int i = 0; i < issuer.Length; i++) {
				char c = issuer[i];
				if (inQuotes) {
					if (c == '"') {
						inQuotes = false;
						current.Append(c);
					}
					else {
						current.Append(c);
					}
				}
				else {
					if (c == '"') {
						inQuotes = true;
						current.Append(c);
					}
					else {
						if (c == ',') {
							if (current.Length > 0) {
								parts.Add(current.ToString());
								current = new StringBuilder();
							}
						}
						else {
							current.Append(c);
						}
					}
				}
			}
			if (current.Length > 0) {
				parts.Add(current.ToString());
			}
			StringBuilder result = new StringBuilder();
			for (int j = parts.Count - 1; j >= 0; j--) {
				string part = parts[j].ToString().Trim();
				if (!TextUtil.IsNullOrEmpty(part)) {
					if (part.StartsWith("S=", StringComparison.Ordinal)) {
						part = "ST=" + TextUtil.SubstringFrom(part, 2);
					}
					else {
						if (part.StartsWith("E=", StringComparison.Ordinal)) {
							part = "emailAddress=" + TextUtil.SubstringFrom(part, 2);
						}
					}
					result.Append(part);
					if (j > 0) {
						result.Append(",");
					}
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Gives a container name only on Windows with a store present.
		/// </summary>
		public string GetPrivateKeyName() {
			if (!PlatformInfo.IsWindows() || _store == null) {
				return "";
			}
			return _store.GetContainerName(_certData.GetStoreKey());
		}

		public bool HasPrivateKey() {
			if (_store == null) {
				return false;
			}
			return _store.HasPrivateKey(_certData.GetStoreKey());
		}

		public string GetPemText() {
			if (CertificateHelper.ParseCounter == 1) {
				return GetFullPem();
			}
			return GetPemCertificate();
		}

		public string GetBase64Text() {
			if (CertificateHelper.ParseCounter == 1) {
				return GetFullBase64();
			}
			return GetBase64Certificate();
		}

		/// <summary>
		/// Any store error gives "" instead of an exception.
		/// </summary>
		public string GetPemCertificate() {
			if (_store == null) {
				return "";
			}
			try {
				return _store.GetPrivateKeyPem(_certData.GetStoreKey());
			} catch (Exception) {
				return "";
			}
		}

		public string GetBase64Certificate() {
			if (_store == null) {
				return "";
			}
			return _store.GetPublicKeyPem(_subject, _encoded);
		}

		/// <summary>
		/// Full PEM output needs a private key in the store.
		/// </summary>
		public string GetFullPem() {
			if (_store == null || !HasPrivateKey()) {
				return "";
			}
			return CertificateHelper.ExportCertificateText(this, true);
		}

		public string GetFullBase64() {
			if (_store == null) {
				return "";
			}
			return CertificateHelper.ExportCertificateText(this, false);
		}

		/// <summary>
		/// Caches the id with -1 as the "not computed" marker. The store's answer is tried first,
		/// then the algorithm name: empty gives 0, the four known names give 1 to 4, and any other
		/// name gives 255. Without a store it returns 0 and caches nothing.
		/// </summary>
		public int GetKeyAlgorithmId() {
			if (_store == null) {
				return 0;
			}
			if (_keyAlgorithmId == -1) {
				_keyAlgorithmId = _store.GetKeyAlgorithm2();
				if (_keyAlgorithmId == -1) {
					string algorithm = GetKeyAlgorithm();
					if (algorithm == null || algorithm.Length == 0) {
						_keyAlgorithmId = 0;
					}
					else {
						if (algorithm.Equals(RsaAlgorithmName)) {
							_keyAlgorithmId = 1;
						}
						else {
							if (algorithm.Equals(DsaAlgorithmName)) {
								_keyAlgorithmId = 2;
							}
							else {
								if (algorithm.Equals(EcAlgorithmName)) {
									_keyAlgorithmId = 3;
								}
								else {
									if (algorithm.Equals(EdAlgorithmName)) {
										_keyAlgorithmId = 4;
									}
									else {
										_keyAlgorithmId = 255;
									}
								}
							}
						}
					}
				}
			}
			return _keyAlgorithmId;
		}

		public string GetKeyAlgorithm() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetKeyAlgorithmName();
		}

		public void SetFriendlyName(string name) {
			if (!_isNew) {
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			}
			if (_certData != null) {
				_certData.SetFriendlyName(name);
			}
		}

		public int GetVersion() {
			if (_certData == null) {
				return 0;
			}
			return _certData.GetVersion();
		}

		public string GetSignatureAlgorithm() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetSignatureAlgorithm();
		}

		public string GetPublicKeyText() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetPublicKeyText();
		}

		public string GetSerial() {
			return _certData.GetSerial();
		}

		public string GetCertName() {
			return _certData.GetCertName();
		}

		public string GetPolicyText() {
			return _certData.GetPolicyText();
		}

		public string GetKeyUsageText() {
			return CertificateHelper.FormatKeyUsage(GetKeyUsageFlags());
		}

		public void SetKeyUsageText(string usages) {
			if (!_isNew) {
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			}
			SetKeyUsageFlags(CertificateHelper.ParseKeyUsageNames(usages));
		}

		public int GetKeyUsageFlags() {
			byte[] value = GetExtensionValue("2.5.29.15");
			if (value == null || value.Length == 0) {
				return 0;
			}
			ExtensionBuilder usage = new ExtensionBuilder();
			usage.Decode(value);
			return (TextUtil.ToInt(usage.Value, 0, usage.Value.Length) & 255);
		}

		/// <summary>
		/// Positive flags are stored as a two-byte keyUsage value. Zero or negative flags remove
		/// the first keyUsage entry from the cache.
		/// </summary>
		public void SetKeyUsageFlags(int flags) {
			if (!_isNew) {
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			}
			if (flags > 0) {
				ExtensionBuilder usage = new ExtensionBuilder();
				usage.Value = TextUtil.IntToBytes(flags, 2);
				SetExtensionValue("2.5.29.15", usage.Encode());
				return;
			}
			if (_extensions == null) {
				GetExtensions();
			}
			if (_extensions != null) {
				for (int i = 0; i < _extensions.Count; i++) {
					NamedBlob extension = (NamedBlob) _extensions[i];
					if ("2.5.29.15".Equals(extension.GetName())) {
						_extensions.RemoveAt(i);
						return;
					}
				}
			}
		}

		public string GetHashText() {
			if (_certData == null) {
				return "";
			}
			return _certData.GetHashText();
		}

		public IPrivateKey GetPrivateKeyObject() {
			if (_store == null) {
				return null;
			}
			return _store.GetPrivateKey(_certData.GetStoreKey());
		}

		public AsymmetricKeyBase GetKeyHandle() {
			if (_store == null) {
				return null;
			}
			return _store.GetPublicKeyByName(_subject, _encoded);
		}

		/// <summary>
		/// A null key also fails the type test, so a missing private key throws error 0 as well.
		/// </summary>
		private IRsaKey GetRsaKey() {
			IPrivateKey key = GetPrivateKeyObject();
			if (!(key is IRsaKey)) {
				throw new MailException(0, "Private key found with algorithm other than RSA.");
			}
			return (IRsaKey) key;
		}

		public byte[] GetRsaModulus() {
			return GetRsaKey().GetModulus().ToByteArray();
		}

		public byte[] GetRsaExponent() {
			return GetRsaKey().GetExponent().ToByteArray();
		}

		/// <summary>
		/// Returns IntPtr.Zero when no store exists.
		/// </summary>
		public IntPtr GetNativeHandle() {
			if (_store == null) {
				return IntPtr.Zero;
			}
			return _store.GetHandle();
		}

		/// <summary>
		/// Does nothing outside Windows; creates a CapiStore only when no store exists, otherwise
		/// hands the handle to the current backend.
		/// </summary>
		public void SetNativeHandle(IntPtr handle) {
			if (PlatformInfo.IsWindows()) {
				if (_store == null) {
					_store = new CapiStore();
				}
				_store.SetHandle(handle);
			}
		}

		#region CertificateThumbs
		public string GetMd5Thumbprint() {
			return ComputeFingerprint("MD5");
		}

		public string GetSha1Thumbprint() {
			return ComputeFingerprint("SHA1");
		}

		public string GetSha256Thumbprint() {
			return ComputeFingerprint("SHA256");
		}
		#endregion

		/// <summary>
		/// Builds an SSH-style public key blob for key ids 1 to 4 and hashes it with method 7 for
		/// "SHA1", 15 for "SHA256", and 6 for anything else, matching names case-insensitively. The
		/// encoded output is split into colon-separated pairs: "ab12cd" becomes "ab:12:cd". No key
		/// or an empty blob gives "", and only MailException is swallowed.
		/// </summary>
		public string ComputeFingerprint(string algorithm) {
			string fingerprint = "";
			try {
				PacketBuffer buffer = new PacketBuffer();
				AsymmetricKeyBase key = GetKeyHandle();
				// When the store has no key handle, a temporary certificate built from the Base64
				// text supplies one.
				if (key == null && GetBase64Certificate().Length > 0) {
					Certificate publicCert = new Certificate(TextUtil.ToUtf8Bytes(GetBase64Certificate()));
					key = publicCert.GetKeyHandle();
				}
				if (key != null) {
					if (GetKeyAlgorithmId() == 1) {
						IDsaKey rsaKey = (IDsaKey) key;
						if (rsaKey == null && GetBase64Certificate().Length > 0) {
							Certificate publicCert = new Certificate(TextUtil.ToUtf8Bytes(GetBase64Certificate()));
							rsaKey = (IDsaKey) publicCert.GetKeyHandle();
						}
						if (rsaKey != null) {
							buffer.WriteString("ssh-rsa");
							buffer.WriteBytesPrefixed(rsaKey.GetExponent().ToByteArray());
							buffer.WriteBytesPrefixed(rsaKey.GetPublicModulus().ToByteArray());
						}
					}
					else {
						if (GetKeyAlgorithmId() == 2) {
							IConnectionHost dsaKey = (IConnectionHost) key;
							if (dsaKey != null) {
								buffer.WriteString("ssh-dss");
								buffer.WriteBytesPrefixed(dsaKey.GetParameters().GetP().ToByteArray());
								buffer.WriteBytesPrefixed(dsaKey.GetParameters().GetQ().ToByteArray());
								buffer.WriteBytesPrefixed(dsaKey.GetParameters().GetG().ToByteArray());
								buffer.WriteBytesPrefixed(dsaKey.GetSession().ToByteArray());
							}
						}
						else {
							if (GetKeyAlgorithmId() == 3) {
								EcdsaKey ecKey = (EcdsaKey) key;
								if (ecKey != null) {
									EcParams ecParams = new EcParams();
									// The curve id sets the field size used to pad X and Y; the
									// SSH curve name appears both in the type string and as the
									// curve identifier before the encoded point.
									ecParams.Curve = EcCurveHelper.GetCurveId(ecKey.GetCurveOid());
									ecParams.X = EcParams.Pad(EcCurveHelper.ToUnsignedBytes(ecKey.GetPoint().GetX()), ecParams.GetFieldSize());
									ecParams.Y = EcParams.Pad(EcCurveHelper.ToUnsignedBytes(ecKey.GetPoint().GetY()), ecParams.GetFieldSize());
									string curveName = EcCurveHelper.GetSshCurveName(ecParams.Curve);
									buffer.WriteString("ecdsa-sha2-" + curveName);
									buffer.WriteString(curveName);
									buffer.WriteBytesPrefixed(ecParams.EncodePoint(false));
								}
							}
							else {
								if (GetKeyAlgorithmId() == 4) {
									EdKey edKey = (EdKey) key;
									if (edKey != null) {
										EcParams edParams = new EcParams();
										edParams.Curve = edKey.GetCurve().GetId();
										edParams.PublicKey = edKey.GetPublicKey();
										// Curve id 3 writes "ssh-ed25519"; any other curve id
										// writes "ssh-ed448".
										if (edParams.Curve == 3) {
											buffer.WriteString("ssh-ed25519");
										}
										else {
											buffer.WriteString("ssh-ed448");
										}
										buffer.WriteBytesPrefixed(edParams.PublicKey);
									}
								}
							}
						}
					}
				}
				if (buffer.GetLength() > 0) {
					byte[] keyBlob = buffer.ToArray();
					int hashMethod = 0;
					if (TextUtil.EqualsIgnoreCase(algorithm, "SHA1")) {
						hashMethod = 7;
					}
					else if (TextUtil.EqualsIgnoreCase(algorithm, "SHA256")) {
						hashMethod = 15;
					}
					else {
						hashMethod = 6;
					}
					byte[] hex = TextUtil.Encode(8, TextUtil.Encode(hashMethod, keyBlob));
					int pos = 0;
					while (pos < hex.Length) {
						fingerprint += ((char) hex[pos++]).ToString();
						fingerprint += ((char) hex[pos++]).ToString();
						if (pos < hex.Length) {
							fingerprint += ":";
						}
					}
				}
			}
			catch (MailException) {
			}
			return fingerprint;
		}

		public bool HasKeyMaterial() {
			return _certData != null && _certData.HasKey();
		}

		/// <summary>
		/// Only key id 4 is checked; any other id returns "".
		/// </summary>
		public string GetEcCurveName() {
			if (GetKeyAlgorithmId() == 4) {
				DhKey key = ((DhKey) GetPrivateKeyObject());
				if (key != null) {
					return key.GetCurveName();
				}
			}
			return "";
		}

		/// <summary>
		/// Goes through ExportPfx, which may throw error 288 and leaves the archive cached.
		/// </summary>
		public string GetSubjectKeyIdValue() {
			CertificateStore archive = ExportPfx();
			if (archive.CurrentCertificate() != null) {
				return archive.CurrentCertificate().Content.ToBeSigned.Extensions.SubjectKeyIdentifier.Identifier.Value.Hex;
			}
			return "";
		}

		public string GetAuthorityKeyIdValue() {
			CertificateStore archive = ExportPfx();
			if (archive.CurrentCertificate() != null) {
				return archive.CurrentCertificate().Content.ToBeSigned.Extensions.AuthorityKeyIdentifier.Value.Hex;
			}
			return "";
		}

		/// <summary>
		/// Scans at most the first 5000 bytes. Any byte below 43 other than space, CR, LF or tab,
		/// or any byte above 122, means binary and the input is returned unchanged. Otherwise the
		/// data is passed to TextUtil.DecodeText. For example, a length byte of 130 keeps DER bytes
		/// as they are, while Base64 characters '+' through 'z' fall inside the range.
		/// </summary>
		internal static byte[] ToDerIfBinary(byte[] data) {
			int limit = 5000;
			if (data.Length < 5000) {
				limit = data.Length;
			}
			for (int i = 0; i < limit; i++) {
				if ((data[i] < 43 && data[i] != 32 && data[i] != 13 && data[i] != 10 && data[i] != 9) || data[i] > 122) {
					return data;
				}
			}
			return TextUtil.DecodeText(data);
		}

		public void SetUseInternalApi(bool useInternalApi) {
			_useInternalApi = useInternalApi;
		}

		/// <summary>
		/// The internal API is used when it is requested or when CryptoAPI is unavailable.
		/// </summary>
		public bool ShouldUseInternal() {
			return _useInternalApi || !PlatformInfo.CryptoApiAvailable;
		}

		public bool IsCurve25519() {
			return _storeType == 20 || _storeType == 23;
		}

		/// <summary>
		/// Requires the issuer DN to equal the candidate's subject DN and the signature check to
		/// pass; any exception counts as no match.
		/// </summary>
		public bool MatchesCertificate(Certificate issuer) {
			try {
				return CertificateHelper.DnEquals(GetIssuer(), issuer.GetSubject()) && CertificateHelper.IsSignedBy(GetRawCertBytes(), issuer.GetRawCertBytes());
			}
			catch (Exception) {
				return false;
			}
		}

		public bool MatchesSelf() {
			return MatchesCertificate(this);
		}

		/// <summary>
		/// Returns null when there are no certificate bytes; otherwise reads the raw bytes as a
		/// CertificateRequest.
		/// </summary>
		public CertificateRequest GetCertificateRequest()
		{
			byte[] raw = GetRawCertBytes();
			if (raw == null || raw.Length == 0) {
				return null;
			}
			OctetReader reader = new OctetReader(raw);
			CertificateRequest request = new CertificateRequest();
			request.Read(reader);
			return request;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the store, data, archive and
		/// extension list, and disposing either one closes the shared store.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}
		#endregion
	}
}
