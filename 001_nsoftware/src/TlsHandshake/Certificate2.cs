/*
 * Wraps one certificate together with the store it was loaded from, and exposes its fields,
 * extensions, keys, chain and fingerprints. A load starts either in the full constructor or in a
 * setter sequence (SetStoreType, SetData, SetStoreName, then LoadBySubject or SetPrivateKey).
 * ApplyConfig reads newline-separated settings, CreateStore picks an ICertificateStore
 * implementation from the store type and platform, and the store's lookup fills _certificate. For
 * most store types a CertificateCollection is also parsed from the raw store bytes, and export,
 * chain and name queries later reuse it. Once _loaded is set the store setters throw, and the
 * extension and key-usage setters work only while _isNew is true, which the parameterless
 * constructor sets.
 */
using System;
using nsoftware.BribeNex;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Common;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace TlsHandshake
{
	class Certificate2 : CancellableBase, IDescriptor, IDisposable
	{

		/// <summary>
		/// Names the store type, store, password and subject as the properties that describe this
		/// object; GetShouldSerialize below returns true in every case.
		/// </summary>
		string[] IDescriptor.GetDescriptiveProps()
      {
         return new string[] { "StoreType", "Store", "StorePassword", "Subject" };
      }

      bool IDescriptor.GetShouldSerialize()
      {
         return true;
      }

		/// <summary>
		/// Closes and then disposes the store, and clears the reference so a second Dispose does
		/// nothing. Instances made with Clone share the same store object, so disposing one closes
		/// it for the other too.
		/// </summary>
		public void Dispose()
		{
			if (_store != null)
			{
				_store.CloseStore();
				_store.Dispose();
				_store = null;
			}
		}//end method

		/// <summary>
		/// Composite format with six placeholders: a two-digit day, a month value inserted as is, a
		/// four-digit year, then two-digit hour, minute and second.
		/// </summary>
		public const string DateFormat = "{0:D2}-{1}-{2:D4} {3:D2}:{4:D2}:{5:D2}";

		/// <summary>
		/// Numeric store type given by the caller; CreateStore, LoadCertificate and the export and
		/// key methods branch on specific values of it.
		/// </summary>
		private int _storeType;
		/// <summary>
		/// The loaded certificate's data; most field getters read from it, and several of them
		/// return an empty value when it is null.
		/// </summary>
		private ConnectionSettings2 _certificate;
		/// <summary>
		/// Filled lazily from _certificate.GetOptions by GetExtensions; GetExtension, SetExtension
		/// and SetKeyUsageFlags all read and change this same list object.
		/// </summary>
		private ObjectList _extensions;
		private ICertificateStore _store;
		/// <summary>
		/// Parsed copy of the store contents with the subject selected; built in LoadCertificate,
		/// LoadBySubject or ExportCertificateBuilder and cached for BuildChain, GetCommonName and
		/// GetOrganization.
		/// </summary>
		private CertificateCollection _collection;
		/// <summary>
		/// True for instances built empty; the extension, key usage, policy and key algorithm
		/// setters throw error 202 when it is false.
		/// </summary>
		private bool _isNew;
		/// <summary>
		/// Set after a certificate lookup; from then on the store type, data, name, subject and key
		/// setters throw error 290.
		/// </summary>
		private bool _loaded;
		/// <summary>
		/// Compared with Enabled in GetKeyName and GetIssuer to choose between the two name forms
		/// held by _certificate.
		/// </summary>
		private int _dnFormat;
		private bool _loadAnyPfxKey;

		/// <summary>
		/// Key bytes passed to the store's subject-and-key lookups; GetPrivateKeyPem may fill it
		/// from the certificate itself when it is empty.
		/// </summary>
		private byte[] _keyData = EnvironmentInfo.EmptyBytes;
		private byte[] _storeData = StringUtil.GetBytes("MY"); // the cert store container (file or store name, e.g. MY)
		private string _friendlyName = "";
		private string _location = "";
		private string _storePassword = ""; // the store password
		private string _subject = ""; // the store Subject
		/// <summary>
		/// The value -1 marks it as not computed yet; GetKeyAlgorithm replaces it with a code and
		/// keeps that code.
		/// </summary>
		private int _keyAlgorithm = -1; // the KeyAlgorithmType (lazily initialized)
		/// <summary>
		/// Starts true when LicenseChecker reports no security API; the UseInternalSecurityAPI
		/// config line and the store type 99 probe can change it.
		/// </summary>
		private bool _useInternalApi = !LicenseChecker.HasSecurityApi;
		/// <summary>
		/// Passed to CapiStore.SetPersistKey when that store is created.
		/// </summary>
		private bool _persistPfxKey = true;
		private string _thumbprint = "";
		private string _config = "";
		/// <summary>
		/// When true, LoadCertificate and LoadBySubject also parse _collection for store types
		/// other than 0 and 1.
		/// </summary>
		private bool _initMyCertStore = true;

		public const string RsaRsaAlgorithm = "RSA_RSA";
		public const string X957DsaAlgorithm = "X957_DSA";
		public const string IdEcPublicKeyAlgorithm = "IdEcPublicKey";
		public const string EdDsaAlgorithm = "EdDSA";

		public const int Unspecified = 0;
		public const int Primary = 1;
		public const int Secondary = 2;

		public const int Disabled = 0;
		public const int Enabled = 1;
		
		/// <summary>
		/// Empty instance with a fresh ConnectionSettings2 and _isNew set, so the extension and
		/// key-usage setters are allowed; no store exists until a store setter creates one.
		/// </summary>
		public Certificate2()
		{
			_isNew = true;
			_certificate = new ConnectionSettings2();
		}//end method

		/// <summary>
		/// Wraps existing certificate data without a store; methods that check _store return their
		/// empty value until a store is set.
		/// </summary>
		public Certificate2(ConnectionSettings2 certificate)
		{
			_certificate = certificate;
			_isNew = false;
		}//end method

		public Certificate2(int storeType, byte[] storeData, string password, string subject, byte[] keyData) : this(storeType, storeData, password, subject, keyData, "") { }

		/// <summary>
		/// Order matters here: ApplyConfig must run before LoadCertificate so that _thumbprint,
		/// _useInternalApi and the PFX flags are already set when CreateStore and the lookup read
		/// them.
		/// </summary>
		public Certificate2(int storeType, byte[] storeData, string password, string subject, byte[] keyData, string config) : this()
		{
			_isNew = false;

			// For type 99 the bytes are parsed once to learn the real type from GetLoadFlags. If
			// parsing throws, the exception is swallowed and the type stays 99, which then reaches
			// the store selection unchanged.
			if (storeType == 99)
			{
				try
				{
					CertificateCollection collection = new CertificateCollection();
					collection.LoadFromBytes(storeData, true, password);
					storeType = collection.GetLoadFlags();

					// An archive entry whose active key satisfies IsDhKey or IsRsaKey forces the
					// internal API on. A later UseInternalSecurityAPI config line can still
					// override this, because ApplyConfig runs afterwards.
					if (collection.HasArchiveEntry())
					{
						if (collection.GetActiveKey().IsDhKey() || collection.GetActiveKey().IsRsaKey())
						{
							_useInternalApi = true;
						}
					}
				}
				catch (Exception) { }
			}

			// certificate search qualifiers (will be separated by newline).
			if ((subject.Replace(" ", "").Trim()).ToLower(CultureInfo.InvariantCulture).StartsWith("thumbprint=", StringComparison.Ordinal))
			{
				// A subject such as "Thumbprint=AB12" matches the test above, since spaces are
				// removed and the text is lower-cased first. The subject line becomes the first
				// config line, so ApplyConfig picks it up as the Thumbprint setting, and the
				// subject itself becomes "*".
				config = subject + "\n" + config;
				subject = "*";
			}

			// reload is false because LoadCertificate follows immediately with the same values.
			ApplyConfig(config, false);
			LoadCertificate(storeType, storeData, password, subject, keyData);
		}//end method

		public Certificate2(int storeType, byte[] storeData, string password, string subject) : this(storeType, storeData, password, subject, EnvironmentInfo.EmptyBytes) { }

		public Certificate2(int storeType, byte[] storeData, string password, string subject, string config) : this(storeType, storeData, password, subject, EnvironmentInfo.EmptyBytes, config) { }

		public Certificate2(int storeType, string storeData, string password, string subject) : this(storeType, StringUtil.ToByteArray(storeData), password, subject, EnvironmentInfo.EmptyBytes) { }

		public Certificate2(int storeType, string storeData, string password, string subject, string config) : this(storeType, StringUtil.ToByteArray(storeData), password, subject, EnvironmentInfo.EmptyBytes, config) { }

		public Certificate2(int storeType, string storeData, string password, byte[] keyData) : this(storeType, StringUtil.ToByteArray(storeData), password, "", keyData) { }

		public Certificate2(int storeType, byte[] storeData, string password, byte[] keyData) : this(storeType, storeData, password, "", keyData) { }

		public Certificate2(byte[] data) : this(9, data, "", "*", EnvironmentInfo.EmptyBytes) { }

		public Certificate2(string data) : this(8, StringUtil.ToByteArray(data), "", "*", EnvironmentInfo.EmptyBytes) { }

		/// <summary>
		/// _config is assigned before parsing, so it holds the new text even when a later line
		/// throws.
		/// </summary>
		private void ApplyConfig(string config, bool reload)
		{

			// parse common certificate properties from config settings.
			// ---------------------
			_config = config;
			if (StringUtil.IsNullOrEmpty(config)) return;
			// Splits on LF and strips a trailing CR from each entry, so LF- and CRLF-separated
			// settings parse the same way.
			foreach (string entry in StringUtil.Split(config, "\n", true, false))
			{
				string line = entry;
				if (line.EndsWith("\r", StringComparison.Ordinal))
				{
					line = StringUtil.Substring(line, 0, line.Length - 1);
				}
				ConfigEntry setting = new ConfigEntry(line);

				if (setting.KeyEquals("PersistPFXKey"))
				{
					_persistPfxKey = setting.GetBool();

				}
				else if (setting.KeyEquals("UseInternalSecurityAPI"))
				{
					_useInternalApi = setting.GetBool();
				}
				else if (setting.KeyEquals("DNFormat"))
				{
					_dnFormat = setting.GetInt();
				}
				else if (setting.KeyEquals("InitMyCertStore"))
				{
					_initMyCertStore = setting.GetBool();
				}
				else if (setting.KeyEquals("Thumbprint"))
				{
					_thumbprint = setting.GetRawValue();
				}
				else if (setting.KeyEquals("LoadAnyPFXKey"))
				{
					_loadAnyPfxKey = setting.GetBool();
				}
				else
				{
					// An unknown key aborts with error 202, but settings on earlier lines of the
					// same string stay applied.
					throw new MailException(202, "Unknown config property name \"" + setting.GetKey() + "\".");
				}
			}//next

			// if the property is set after StoreType, Store, and Password
			if (reload)
			{
				// ApplyConfigString passes true here, so the certificate is looked up again from
				// the stored type, data, password, subject and key under the new settings.
				LoadCertificate(_storeType, _storeData, _storePassword, _subject, _keyData);
			}
		}//end method

		/// <summary>
		/// Records the load inputs, copying both byte arrays, then builds the store, finds the
		/// certificate and marks the instance loaded; _friendlyName starts out as the password
		/// string.
		/// </summary>
		private void LoadCertificate(int storeType, byte[] storeData, string password, string subject, byte[] keyData)
		{

			_storeType = storeType;
			_storeData = StringUtil.CopyBytes(storeData);
			_storePassword = password;
			_subject = subject;
			_keyData = StringUtil.CopyBytes(keyData);
			_friendlyName = password;

			CreateStore();

			// A thumbprint from config takes priority over the subject-and-key lookup.
			if (_thumbprint != null && _thumbprint.Length > 0)
			{
				_certificate = _store.FindByThumbprint(_thumbprint);
			}
			else
			{
				_certificate = _store.FindByKeyData(subject, keyData);
			}

			// Off Windows, a type 0 or 1 lookup whose certificate has an empty GetDomain value
			// counts as not found and throws 272.
			if (!LicenseChecker.IsWindows())
			{
				if ((storeType == 0 || storeType == 1) && StringUtil.IsNullOrEmpty((_certificate.GetDomain())))
				{
					throw new MailException(272, "Cannot find specified certificate.");
				}
			}

			if (_initMyCertStore && storeType != 0 && storeType != 1)
			{
				this._collection = new CertificateCollection();
				// The second argument comes from CertificateHelper.IsTransientError(storeType);
				// LoadBySubject and ExportCertificateBuilder use the same call, so all three parse
				// the bytes alike.
				_collection.LoadFromBytes(storeData, CertificateHelper.IsTransientError(storeType), password);
				_collection.SelectBySubject(subject);
				if (_loadAnyPfxKey) _collection.EnsureKeyAssigned();
			}
			// Keeps the subject exactly as given, for GetLoadedLocation.
			_location = subject;
			_loaded = true;
		}//end method

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this is true on Windows when the internal API
		/// is off, or when native stores are supported and the type is 0 or 1. Example: on Windows
		/// with the internal API on and type 2, the result is false.
		/// </summary>
		private static bool UseNativeStore(int storeType, bool useInternalApi)
		{
			return LicenseChecker.IsWindows() && (!useInternalApi || LicenseChecker.SupportsNativeStores && (storeType == 0 || storeType == 1));
		}//end method

		/// <summary>
		/// The order of the tests decides the store. Types 11 and 12 always get Pkcs7Store, even on
		/// Windows. Next comes a CapiStore when UseNativeStore agrees, then CertificateRepository
		/// for 0 and 1, ManagedStore for 6 and above, and Pkcs12Provider for 2 and 3. Anything
		/// else, such as 4, 5 or a negative value, throws 271.
		/// </summary>
		private void CreateStore()
		{
			if (_storeType == 11 || _storeType == 12)
			{
				_store = new Pkcs7Store();
			}
			else if (UseNativeStore(_storeType, CanUseInternalApi()))
			{
				_store = new CapiStore();
				((CapiStore)_store).SetPersistKey(_persistPfxKey);
				// For types 2 and 3 with native store support, the store bytes are first loaded
				// through a separate Pkcs12Provider, before the CapiStore is opened below.
				if (LicenseChecker.SupportsNativeStores && (_storeType == 3 || _storeType == 2))
				{
					new Pkcs12Provider(_loadAnyPfxKey).LoadStore(_storeType, _storeData, _storePassword);
				}
			}
			else if (_storeType == 0 || _storeType == 1)
			{
				_store = new CertificateRepository();
			}
			else if (_storeType >= 6)
			{
				_store = new ManagedStore();
			}
			else if (_storeType == 3 || _storeType == 2)
			{
				_store = new Pkcs12Provider(_loadAnyPfxKey);
			}
			else
			{
				throw new MailException(271, "Store type not supported.");
			}

			// Every branch that does not throw reaches this line, opening the chosen store with
			// the current type, data and password.
			_store.Open(_storeType, _storeData, _storePassword);
		}//end method

		/// <summary>
		/// Replaces the current certificate with the store's issuer-and-serial match; this needs a
		/// store to exist already.
		/// </summary>
		public void FindCertificate(string issuer, string serialNumber)
		{
			_certificate = _store.FindByIssuerAndSerial(issuer, serialNumber);
		}//end method

		public string GetConfig()
		{
			return _config;
		}//end method

		public ConnectionSettings2 GetCertificate()
		{
			return _certificate;
		}//end method

		/// <summary>
		/// Removes the current certificate's resource from the store; it does nothing when there is
		/// no current certificate.
		/// </summary>
		public void RemoveFromStore()
		{
			if (_certificate != null)
			{
				_store.RemoveCertificate(_certificate.GetResource());
			}
		}//end method

		public ICertificateStore GetStore()
		{
			return _store;
		}//end method

		/// <summary>
		/// Returns a fresh empty table when there is no store, so GetSignedBytes still has a table
		/// to attach.
		/// </summary>
		public Hashtable GetStoreProperties()
		{
			if (_store != null)
			{
				return _store.CreateHashtable();
			}
			else
			{
				return new Hashtable();
			}
		}//end method
		///<summary>
		///Ensures an active X509Certificate does not get re-loaded from SetAny methods.
		///</summary> 
		public bool IsNewCertificate()
		{
			return _isNew;
		}//end method

		public void SetIsNewCertificate(bool isNew)
		{
			_isNew = isNew;
		}//end method

		public byte[] GetData()
		{
			return _storeData;
		}//end method

		public string GetStoreName()
		{
			return _storePassword;
		}//end method

		public int GetStoreType()
		{
			return _storeType;
		}//end method

		public string GetSubject()
		{
			return GetSubjectText();
		}//end method

		/// <summary>
		/// These setters only record values until a lookup happens; once _loaded is set they throw
		/// 290. SetStoreName must come after SetStoreType and SetData, because it builds the store
		/// from them at once.
		/// </summary>
		public void SetStoreType(int storeType)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_storeType = storeType;
		}//end method

		public void SetData(byte[] data)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_storeData = StringUtil.CopyBytes(data);
		}//end method

		/// <summary>
		/// Copies only the given slice of the buffer.
		/// </summary>
		public void SetDataRange(byte[] data, int offset, int length)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_storeData = StringUtil.CopyRange(data, offset, length);
		}//end method

		public void SetStoreName(string name)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_storePassword = name;
			_friendlyName = name;

			// The store is built here from the current type and data. A later SetStoreType or
			// SetData changes the fields but not this store, because LoadBySubject only creates a
			// store when none exists.
			CreateStore();
		}//end method

		/// <summary>
		/// Looks the certificate up by subject and the current key bytes, creating the store if no
		/// setter has done so, then parses _collection the same way LoadCertificate does; config is
		/// not reread.
		/// </summary>
		public void LoadBySubject(string subject)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_subject = subject;

			if (_store == null)
			{
				CreateStore();
			}

			_certificate = _store.FindByKeyData(_subject, _keyData);

			if (_initMyCertStore && _storeType != 0 && _storeType != 1)
			{
				this._collection = new CertificateCollection();
				_collection.LoadFromBytes(_storeData, CertificateHelper.IsTransientError(_storeType), _storePassword);
				this._collection.SelectBySubject(subject);
				if (_loadAnyPfxKey)
					_collection.EnsureKeyAssigned();
			}
			_loaded = true;
		}//end method

		/// <summary>
		/// Needs a store from SetStoreName, otherwise it throws 271. It records a copy of the key
		/// and looks the certificate up by the current subject and that key.
		/// </summary>
		public void SetPrivateKey(byte[] keyData)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			if (_store == null)
			{
				throw new MailException(271, "This field cannot be set if a certificate is not loaded yet.");
			}

			_keyData = StringUtil.CopyBytes(keyData);

			_certificate = _store.FindByKeyData(_subject, keyData);
			_loaded = true;
		}//end method

		/// <summary>
		/// Same lookup as SetPrivateKey but over a slice of the buffer; it performs no store check,
		/// so a store must already exist.
		/// </summary>
		public void SetPrivateKeyRange(byte[] keyData, int offset, int length)
		{
			if (_loaded)
				throw new MailException(290, "This field cannot be set if a certificate is already loaded.");

			_keyData = StringUtil.CopyRange(keyData, offset, length);

			_certificate = _store.FindByKeyData(_subject, keyData);
			_loaded = true;
		}//end method

		public void ApplyConfigString(string config)
		{
			ApplyConfig(config, true);
		}//end method

		/// <summary>
		/// Returns the cached collection if there is one. Otherwise it tries three sources in turn:
		/// the CapiStore export, the CertificateRepository export, then the raw store bytes for
		/// types other than 0 and 1. It keeps the first source that loads and selects. Exceptions
		/// from each attempt are swallowed; when none succeeds the field is reset to null and 288
		/// is thrown, so the next call tries again.
		/// </summary>
		public CertificateCollection ExportCertificateBuilder()
		{
			if (_collection == null)
			{
				_collection = new CertificateCollection();

				if (_store is CapiStore)
				{
					CapiStore capiStore = (CapiStore)_store;
					try
					{
						byte[] exported = capiStore.ExportCertificate(_storePassword);
						_collection.LoadFromBytes(exported, false, _storePassword);
						_collection.SelectBySubject(_subject);
						return _collection;
					}
					catch (Exception) { }
				}

				if (_store is CertificateRepository)
				{
					CertificateRepository repository = (CertificateRepository)_store;
					try
					{
						byte[] exported = repository.ExportCertificate(_storePassword);
						_collection.LoadFromBytes(exported, false, _storePassword);
						_collection.SelectBySubject(_subject);
						return _collection;
					}
					catch (Exception) { }
				}

				if (!(_storeType == 0 || _storeType == 1))
				{
					try
					{
						_collection.LoadFromBytes(_storeData, CertificateHelper.IsTransientError(_storeType), _storePassword);
						_collection.SelectBySubject(_subject);
						if (_loadAnyPfxKey)
							_collection.EnsureKeyAssigned();
						return _collection;
					}
					catch (Exception) { }
				}
				_collection = null;
				throw new MailException(288, "Cannot export certificate.");
			}
			else
			{
				return _collection;
			}
		}//end method

		// FULL cert chain
		public Certificate2[] BuildChain(ObjectList extraCertificates)
		{
			// CapiStore-backed instances, and those without a parsed collection, use the store's
			// own chain through GetChain instead.
			if (_store is CapiStore)
				return GetChain();
			if (_collection == null)
				return GetChain();

			try
			{
				System.Collections.Generic.List<Certificate2> candidates = new System.Collections.Generic.List<Certificate2>();
				ObjectList chain = new ObjectList();

				ObjectList certificates = this._collection.GetCertificates();
				for (int i = 0; i < certificates.Count; i++)
				{
					// Each certificate in the collection becomes a Certificate2 through the byte
					// constructor (type 9, subject "*"), so each candidate loads its own store.
					candidates.Add(new Certificate2(((CertificateData)certificates[i]).GetBytes()));
				}

				if (extraCertificates != null && extraCertificates.Count > 0)
				{
					for (int j = 0; j < extraCertificates.Count; j++)
					{
						candidates.Add((Certificate2)extraCertificates[j]);
					}
				}
				
				// CertificateHelper.AppendChainCandidates fills chain from this certificate and
				// the candidate list, and the result is turned back into an array. Any failure is
				// rethrown as 274 carrying the inner message.
				CertificateHelper.AppendChainCandidates(this, candidates, chain);
				return CertificateHelper.ToStoreEntryArray(chain);
			}
			catch (Exception ex)
			{
				throw new MailException(274, "Unable to retrieve certificate chain: " + MailException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Returns null when there is no store; otherwise asks the store for the chain of the
		/// current resource and wraps any failure as 274.
		/// </summary>
		public Certificate2[] GetChain()
		{
			if (_store == null)
			{
				return null;
			}
			else
			{
				try
				{
					return _store.GetCertificateChain(_certificate.GetResource());
				}
				catch (Exception ex)
				{
					throw new MailException(274, "Unable to retrieve certificate chain: " + MailException.GetMessage(ex));
				}
			}
		}

		public void SetFriendlyName(string name)
		{
			_friendlyName = name;
		}//end method

		/// <summary>
		/// A null friendly name reads as an empty string.
		/// </summary>
		public string GetFriendlyName()
		{
			if (_friendlyName == null)
			{
				return "";
			}
			else
			{
				return _friendlyName;
			}
		}//end method

		/// <summary>
		/// When CertificateHelper.Counter equals 1 the XML form is chosen, and any other value
		/// chooses the PEM form; GetPemOrXml and GetXmlOrPem use the same switch.
		/// </summary>
		public byte[] GetExportData()
		{
			if (CertificateHelper.Counter == 1)
			{
				return GetKeyXml();
			}
			else
			{
				return GetPrivateKeyPem();
			}
		}//end method

		/// <summary>
		/// Fills _keyData lazily. For types 13 and 10 it uses the raw certificate bytes as they
		/// are; otherwise it wraps them in a CERTIFICATE PEM block. _keyData is also what later
		/// store lookups and GetPemPrivateKey pass on, so calling this changes what they see. An
		/// empty raw certificate is returned without being cached.
		/// </summary>
		public byte[] GetPrivateKeyPem()
		{
			if (_keyData == null || _keyData.Length == 0)
			{
				byte[] raw = GetRawCertificate();
				if (_storeType == 13 || _storeType == 10)
				{
					_keyData = raw;
				}
				else
				{
					if (raw.Length == 0) return raw;
					_keyData = StringUtil.ToPem(raw, "CERTIFICATE");
				}
			}
			return _keyData;
		}//end method

		/// <summary>
		/// Requires a store, since GetChain returns null without one. Each chain member's raw
		/// certificate is added to one signed-data structure, which is then encoded.
		/// </summary>
		public byte[] GetChainPkcs7()
		{
			Certificate2[] chain = GetChain();

			ContentInfo content = Pkcs7Store.CreateSignedData();
			for (int i = 0; i < chain.Length; i++)
			{
				byte[] raw = chain[i].GetRawCertificate();
				Pkcs7Store.AddCertificate(content, raw);
			}
			return content.Encode();
		}//end method

		public byte[] GetKeyXml() {
			return BuildKeyXml(true);
		}//end method

		/// <summary>
		/// Returns empty when there is no certificate data. When GetUseTls is true or the key name
		/// is empty, it returns XML from GetXmlPublicKey, which needs a private key, when
		/// includePrivate is set, and falls back to GetXmlKeyValue if that gives nothing. Otherwise
		/// it wraps the Base64 raw certificate in X509Data and X509Certificate elements.
		/// </summary>
		public byte[] BuildKeyXml(bool includePrivate)
		{
			if (_certificate == null)
			{
				return  EnvironmentInfo.EmptyBytes;
			}

			byte[] value = GetRawCertificate();

			string text = "";
			if (_certificate.GetUseTls() || StringUtil.IsNullOrEmpty(GetKeyName()))
			{
				if (includePrivate)
				{
					text = GetXmlPublicKey();
				}

				if (StringUtil.IsNullOrEmpty(text))
				{
					text = GetXmlKeyValue();
				} 

			}
			else
			{
				text = "<X509Data><X509Certificate>";
				text += StringUtil.BytesToString(StringUtil.EncodeBase64(value, 0, value.Length, true, 72));
				text += "</X509Certificate></X509Data>";
			}

			return StringUtil.GetBytes(text);
		}//end method

		/// <summary>
		/// When usePemData is true, the PEM text comes from the store for the certificate resource;
		/// when false, it comes from the subject and key bytes. The text is parsed into
		/// KeyMaterial2, the store properties are attached, and the helper's export is encoded to
		/// bytes.
		/// </summary>
		public byte[] GetSignedBytes(bool usePemData)
		{
			string text = ((!usePemData) ? GetPemPrivateKey() : GetPemData());
			KeyMaterial2 keyMaterial = new KeyMaterial2();
			CertificateHelper.LoadPemKey(keyMaterial, text);
			keyMaterial.Properties = GetStoreProperties();
			return StringUtil.EncodeLabel(CertificateHelper.ExportJwk(keyMaterial, usePemData));
		}//end method

		public byte[] GetSignedPayload()
		{
			return GetSignedBytes(true);
		}//end method

		/// <summary>
		/// Returns the bytes from _certificate.GetSecretKey, or an empty array when there is no
		/// certificate data; most of the parsing methods below start from these bytes.
		/// </summary>
		public byte[] GetRawCertificate() {
			if (_certificate == null)
			{
				return EnvironmentInfo.EmptyBytes;
			}
			return _certificate.GetSecretKey();
		}

		/// <summary>
		/// Joins the NameValue of each decoded general name with ", ", skipping null values; an
		/// absent extension gives "".
		/// </summary>
		public string GetAltSubjectNames() {
			string text = "";
			byte[] value = GetExtension("2.5.29.17");
		
			if (value != null && value.Length != 0) {
				GeneralNames names = new GeneralNames();
				names.Decode(value);
				for (int i = 0; i < names.GetCount(); i++)
				{
					GeneralName name = (GeneralName)names.GetItem(i);
					if (name.NameValue != null)
					{
						if (text.Length > 0)
						{
							text += ", ";
						}
						text += name.NameValue;
					}
				}
			}

			return text;
		}//end method

		/// <summary>
		/// A one-byte extension value throws. An absent extension returns the empty array from
		/// GetExtension, not null.
		/// </summary>
		public byte[] GetSubjectKeyId()
		{
			byte[] value = GetExtension("2.5.29.14");
		
			if (value != null && value.Length != 0) {
				if (value.Length <= 1) {
					throw new MailException("Unrecognized subject key identifier");
				}
				else {
					SubjectKeyIdentifier identifier = new SubjectKeyIdentifier();
					identifier.Decode(value);
					return identifier.Value;
				}
			}
			else {
				return value;
			}
		}//end method

		public string GetAltNamesText()
		{
			byte[] value = GetExtension("2.5.29.17");
		
			if (value != null && value.Length != 0) {
				return CertificateHelper.FormatSubjectAltNames(value);
			}
			else {
				return "";
			}
		}//end method

		public void SetAltNames(string altNames)
		{
			GeneralNames names = CertificateHelper.ParseSubjectAltNames(altNames);
			SetExtension("2.5.29.17", names.Encode());
		}//end method

		/// <summary>
		/// Loads the extension list on first use and returns the data of the first entry whose name
		/// equals oid under ordinal string equality; with no match it returns an empty array.
		/// </summary>
		public byte[] GetExtension(string oid) {
			
			byte[] result = EnvironmentInfo.EmptyBytes;

			if (_extensions == null) GetExtensions();

			if ((object) _extensions != null) {
				for (int i = 0; i < _extensions.Count; i++)
				{
					NamedBlob extension = (NamedBlob)_extensions[i];
					if (oid.Equals(extension.GetName12()))
					{
						result = extension.GetData();
						break;
					}
				}
			}

			return result;
		}//end method

		/// <summary>
		/// After a match, i is set to Count+1 and then incremented, so it ends at Count+2; this
		/// both ends the loop and skips the append. With no match the loop ends at exactly Count
		/// and a copy is appended. Example: with three extensions and a match at index 1, i becomes
		/// 4 and then 5, not 3, so nothing is added. When the list stays null, nothing happens.
		/// </summary>
		public void SetExtension(string oid, byte[] data) {
			
			if (!_isNew)
				throw new MailException(202, "This property may not be set when a certificate is loaded.");
			
			if (_extensions == null) GetExtensions();

			if ((object) _extensions != null) {
				int i = 0;
				while (i < _extensions.Count) {
					NamedBlob extension = (NamedBlob) _extensions[i];
					if (oid.Equals(extension.GetName12())) {
						extension.SetData(data);
						i = _extensions.Count + 1;
					}
					i += 1;
				}
			
				if (i == _extensions.Count) {
					_extensions.Add(new NamedBlob(oid, StringUtil.CopyBytes(data), false));
				}
			}
		}//end method

		/// <summary>
		/// Only the first call that has certificate data reads GetOptions; later calls return the
		/// same list object, so changes made through SetExtension persist.
		/// </summary>
		public ObjectList GetExtensions()
		{
			if (_extensions == null && _certificate != null)
			{
				_extensions = _certificate.GetOptions();
			}
			return _extensions;
		}//end method

		/// <summary>
		/// An absent extension returns a default-constructed BasicConstraints.
		/// </summary>
		public BasicConstraints GetBasicConstraints() {
			
			byte[] data = GetExtension("2.5.29.19");
			BasicConstraints result = new BasicConstraints();

			if (data != null && data.Length > 0) {
				result.Decode(new AsnParser(data));
			}
			
			return result;
		}

		/// <summary>
		/// Walks the DER tree of the extension value. Each child of the root holds distribution
		/// points. A point tagged 160 (context-specific [0], constructed) holds a first child, and
		/// when that child is also tagged 160, the first value of each of its children is read as a
		/// string. Points with other tags are skipped.
		/// </summary>
		public ObjectList GetCrlUrls()
		{
			ObjectList result = new ObjectList();

			byte[] data = GetExtension("2.5.29.31"); //// AKA cRLDistributionPoints

			if (data.Length == 0) return result;
		
			Asn1Node root = new Asn1Node(data);
			root.Parse();
			for (int i = 0; i < root.ChildCount(); i++) {
				Asn1Node points = root.GetChild(i);
				
			    //// iterate through "DistributionPoint" entries
				for (int j = 0; j < points.ChildCount(); j++) {
					Asn1Node point = points.GetChild(j);
					
				    //// check for "fullName" optional element
				    if (point.GetTag() == 160) {
				    	Asn1Node name = point.GetChild(0);

				    	// iterate through URL entries (GeneralNames optional element)
					    if (name.GetTag() == 160) {
					    	Asn1Node urls = name;
					    	for(int k = 0; k < urls.ChildCount(); k++){
					    		result.Add(StringUtil.BytesToString(urls.GetChild(k).GetValue(0)));
					    	}
					    }
					}
				}
			}
			return result;
		}//end method

		/// <summary>
		/// Returns a flat list that alternates an access-method OID string with its
		/// AccessDescription, so two entries give four items; callers read it in pairs.
		/// </summary>
		public ObjectList GetAuthorityInfo()
		{
			ObjectList result = new ObjectList();

			byte[] data = GetExtension("1.3.6.1.5.5.7.1.1");

			if (data != null && data.Length > 0)
			{
				AsnParser parser = new AsnParser(data);
				parser.BeginSequence();
				while (parser.HasMoreChildren())
				{
					parser.BeginSequence();
					string method = parser.ReadOid();
					AccessDescription description = new AccessDescription();
					description.Read(parser);
					parser.EndSequence();
					result.Add(method);
					result.Add(description);
				}
				parser.EndSequence();
			}
			
			return result;
		}//end method

		/// <summary>
		/// True when the certificate carries a non-empty extension with this OID.
		/// </summary>
		public bool HasOcspUrl()
		{
			byte[] data = GetExtension("1.3.6.1.5.5.7.48.1.5");
			return data != null && data.Length > 0;
		}//end method

		public System.Collections.Generic.List<string> GetCrlHttpUrls()
		{
			ObjectList urls = GetCrlUrls();
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

			for (int i = 0; i < urls.Count; i++)
			{
				string url = ((string) urls[i]).Trim();
				if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal))
				{
					result.Add(url);
				}
			}

			return result;
		}//end method

		/// <summary>
		/// Returns the first http or https location whose access method is the CA-issuers OID, or
		/// "" when there is none.
		/// </summary>
		public string GetCaIssuerUrl()
		{
			ObjectList info = GetAuthorityInfo();
			for (int i = 0; i < info.Count; i += 2)
			{
				string method = (string) info[i];
				AccessDescription description = (AccessDescription) info[i + 1];
				if (method.Equals("1.3.6.1.5.5.7.48.2") && description.Location != null)
				{
					if (description.Location.StartsWith("http://", StringComparison.Ordinal) || description.Location.StartsWith("https://", StringComparison.Ordinal))
					{
						return description.Location;
					}
				}
			}

			return "";
		}//end method

		/// <summary>
		/// Same scan as GetCaIssuerUrl, but for the OCSP access method.
		/// </summary>
		public string GetOcspUrl()
		{
			ObjectList info = GetAuthorityInfo();
			for (int i = 0; i < info.Count; i += 2)
			{
				string method = (string) info[i];
				AccessDescription description = (AccessDescription) info[i + 1];
				if (method.Equals("1.3.6.1.5.5.7.48.1") && description.Location != null)
				{
					if (description.Location.StartsWith("http://", StringComparison.Ordinal) || description.Location.StartsWith("https://", StringComparison.Ordinal))
					{
						return description.Location;
					}
				}
			}

			return "";
		}//end method

		public string GetPolicies()
		{
			return CertificateHelper.FormatKeyPurposes(GetExtension("2.5.29.37"));
		}//end method

		public void SetPolicies(string policies)
		{
			if (!_isNew)
				throw new MailException(202, "This property may not be set when a certificate is loaded.");

			SetExtension("2.5.29.37", CertificateHelper.EncodeKeyPurposes(policies));
		}//end method

		public string GetNotBefore()
		{
			if (_certificate == null)
			{
				return "";
			}
			return _certificate.GetComment();
		}//end method

		/// <summary>
		/// GetNotBefore reads GetComment, while the two text getters read GetHost and GetUserName;
		/// CompareDate parses only the text forms.
		/// </summary>
		public string GetNotBeforeText()
		{
			if (_certificate == null)
			{
				return "";
			}
			return _certificate.GetHost();
		}//end method

		public string GetNotAfterText()
		{
			if (_certificate == null)
			{
				return "";
			}
			return _certificate.GetUserName();
		}//end method


		/// <summary>
		/// Passes an empty string, so the default-constructed DateTimeValue is what gets compared.
		/// </summary>
		public int CompareWithNow()
		{
			return CompareDate("");
		}//end method

		/// <summary>
		/// Parses date with the first format in the list that succeeds. When none succeeds, or date
		/// is empty, the default-constructed value is compared instead. Both validity texts get "Z"
		/// appended to fit the "dd-MMM-yyyy HH:mm:ssZ" pattern. Returns -1 before the start, 1
		/// after the end and 0 within, with both bounds inclusive.
		/// </summary>
		public int CompareDate(string date)
		{
			DateTimeValue value = new DateTimeValue();
			
			if (!StringUtil.IsNullOrEmpty(date))
			{
			
				string[] formats =
				[
					"yyyyMMddHHmmssZ",
					"dd-MMM-yyyy HH:mm:ss"
				];

				for (int i = 0; i < formats.Length; i++)
				{
					try
					{
						value = DateTimeValue.ParseExactValue(formats[i], date);
					}
					catch (Exception)
					{
						continue;
					}

					break;
				}//next
			}

			DateTimeValue notBefore = DateTimeValue.ParseExactValue("dd-MMM-yyyy HH:mm:ssZ", GetNotBeforeText() + "Z");
			DateTimeValue notAfter = DateTimeValue.ParseExactValue("dd-MMM-yyyy HH:mm:ssZ", GetNotAfterText() + "Z");
			
			if (value.CompareTo(notBefore) < 0)
			{
				return -1;
			}

			if (value.CompareTo(notAfter) > 0)
			{
				return 1;
			}

			return 0;
		}//end method

		/// <summary>
		/// Without certificate data it returns the subject the caller asked for. With DNFormat
		/// equal to Enabled (1) it returns GetIdentifier, otherwise GetNonce.
		/// </summary>
		public string GetKeyName()
		{
			if (_certificate == null)
			{
				return _subject;
			}

			if (_dnFormat == Enabled) return _certificate.GetIdentifier();
			return _certificate.GetNonce();
		}//end method

		public string GetLoadedLocation()
		{
			return this._location;
		}//end method

		public string GetIssuer()
		{
			if (_certificate == null)
			{
				return "";
			}

			if (_dnFormat == Enabled) return _certificate.GetLabel();
			return _certificate.GetPassword();
		}//end method

		/// <summary>
		/// Splits GetLabel on commas outside double quotes, keeping the quote characters in the
		/// parts. It then joins the trimmed parts in reverse order with ",", renaming S= to ST= and
		/// E= to emailAddress=. Example: "CN=a, O=b, S=c" gives "ST=c,O=b,CN=a". Text with no comma
		/// is returned unchanged.
		/// </summary>
		public string GetReversedDn()
		{
			string text = _certificate.GetLabel();
			if (StringUtil.IsNullOrEmpty(text) || !text.Contains(","))
			{
				return text;
			}

			bool quoted = false;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			ObjectList parts = new ObjectList();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"')
					{
						quoted = false;
						builder.Append(c);
					}
					else
					{
						builder.Append(c);
					}

					continue;
				}

				if (c == '"')
				{
					quoted = true;
					builder.Append(c);
				}
				else if (c == ',')
				{
					// A comma with nothing collected, as in ",,", adds no empty part.
					if (builder.Length > 0)
					{
						parts.Add((object) builder.ToString());
						builder = new System.Text.StringBuilder();
					}
				}
				else
				{
					builder.Append(c);
				}
			}//next

			if (builder.Length > 0)
			{
				parts.Add((object) builder.ToString());
			}

			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			for (int num = parts.Count - 1; num >= 0; num--)
			{
				string text2 = parts[num].ToString().Trim();
				if (!StringUtil.IsNullOrEmpty(text2))
				{
					if (text2.StartsWith("S=", StringComparison.Ordinal))
					{
						text2 = "ST=" + StringUtil.SubstringFrom(text2, 2);
					}
					else if (text2.StartsWith("E=", StringComparison.Ordinal))
					{
						text2 = "emailAddress=" + StringUtil.SubstringFrom(text2, 2);
					}

					stringBuilder.Append(text2);
					if (num > 0)
					{
						stringBuilder.Append(",");
					}
				}
			}

			return ((object)stringBuilder).ToString();
		}//end method

		/// <summary>
		/// Returns "" off Windows or when there is no store.
		/// </summary>
		public string GetKeyContainer()
		{
			if (!LicenseChecker.IsWindows() || this._store == null)
			{
				return "";
			}

			return this._store.GetKeyContainerName(this._certificate.GetResource());
		}//end method

		/// <summary>
		/// Returns false when there is no store.
		/// </summary>
		public bool HasPrivateKey()
		{
			if (_store == null)
			{
				return false;
			}

			return _store.HasPrivateKey(_certificate.GetResource());
		}//end method

		public string GetPemOrXml()
		{
			if (CertificateHelper.Counter == 1)
			{
				return GetXmlPublicKey();
			}

			return GetPemData();
		}//end method

		public string GetXmlOrPem()
		{
			if (CertificateHelper.Counter == 1)
			{
				return GetXmlKeyValue();
			}

			return GetPemPrivateKey();
		}//end method

		/// <summary>
		/// Any exception from the store becomes "".
		/// </summary>
		public string GetPemData()
		{
			if (_store == null)
			{
				return "";
			}

			try
			{
				return _store.GetPrivateKeyPem(_certificate.GetResource());
			}
			catch (Exception)
			{
				return "";
			}
		}//end method

		/// <summary>
		/// Uses the subject and key bytes rather than the found resource, and lets store exceptions
		/// propagate.
		/// </summary>
		public string GetPemPrivateKey()
		{
			if (_store == null)
			{
				return "";
			}

			return _store.GetPublicKeyPem(_subject, _keyData);
		}//end method

		/// <summary>
		/// Returns "" unless a store exists and reports a private key.
		/// </summary>
		public string GetXmlPublicKey()
		{
			if (_store == null || !HasPrivateKey())
			{
				return "";
			}

			return CertificateHelper.ExportPublicKeyXml(this, true);
		}//end method

		public string GetXmlKeyValue()
		{
			if (_store == null)
			{
				return "";
			}

			return CertificateHelper.ExportPublicKeyXml(this, false);
		}//end method

		/// <summary>
		/// The result is cached after the first computation that has a store. The store's
		/// GetKeySize is used when it is not -1. Otherwise the algorithm name maps RSA_RSA to 1,
		/// X957_DSA to 2, IdEcPublicKey to 3 and EdDSA to 4, an empty name to 0 and anything else
		/// to 255. Without a store it returns 0 and caches nothing.
		/// </summary>
		public int GetKeyAlgorithm()
		{
			if (_store == null)
			{
				return 0;
			}

			if (_keyAlgorithm == -1)
			{
				_keyAlgorithm = _store.GetKeySize();

				if (_keyAlgorithm == -1)
				{
					string name = GetKeyAlgorithmName();
					if (name == null || name.Length == 0)
					{
						_keyAlgorithm = 0;
					}
					else if (name.Equals(RsaRsaAlgorithm))
					{
						_keyAlgorithm = 1;
					}
					else if (name.Equals(X957DsaAlgorithm))
					{
						_keyAlgorithm = 2;
					}
					else if (name.Equals(IdEcPublicKeyAlgorithm))
					{
						_keyAlgorithm = 3;
					}
					else if (name.Equals(EdDsaAlgorithm))
					{
						_keyAlgorithm = 4;
					}
					else
					{
						_keyAlgorithm = 255;
					}
				}
			}

			return _keyAlgorithm;
		}//end method

		public string GetKeyAlgorithmName()
		{
			if (_certificate == null)
			{
				return "";
			}

			return _certificate.GetDomain();
		}//end method

		/// <summary>
		/// Writes the name that GetKeyAlgorithmName reads back; a code already cached in
		/// _keyAlgorithm is not reset.
		/// </summary>
		public void SetKeyAlgorithm(string algorithm)
		{
			if (!_isNew)
				throw new MailException(202, "This property may not be set when a certificate is loaded.");

			if (_certificate != null)
			{
				_certificate.SetDomain(algorithm);
			}
		}//end method

		public int GetVersion()
		{
			if (_certificate == null)
			{
				return 0;
			}

			return _certificate.GetPort();
		}//end method

		public string GetSerialNumber()
		{
			if (_certificate == null)
			{
				return "";
			}

			return _certificate.GetMechanism();
		}//end method

		public string GetSignatureAlgorithm()
		{
			if (_certificate == null)
			{
				return "";
			}

			return _certificate.GetRealm();
		}//end method

		public string GetSerialHex()
		{
			return _certificate.GetToken();
		}//end method

		public string GetSubjectText() {
			return _certificate.GetLanguage();
		}//end method

		public string GetIssuerText()
		{
			return _certificate.GetSubject();
		}//end method


		/// <summary>
		/// Formats the flag byte from GetKeyUsageFlags through the helper.
		/// </summary>
		public string GetKeyUsageText()
		{
			return CertificateHelper.FormatPurposeFlags(GetKeyUsageFlags());
		}//end method

		public void SetKeyUsage(string usage)
		{
			if (!_isNew)
				throw new MailException(202, "This property may not be set when a certificate is loaded.");

			SetKeyUsageFlags(CertificateHelper.ParsePurposeFlags(usage));
		}//end method

		/// <summary>
		/// Returns only the lowest 8 bits of the decoded value; an absent extension gives 0.
		/// </summary>
		public int GetKeyUsageFlags()
		{
			byte[] value = GetExtension("2.5.29.15");

			if (value == null || value.Length == 0)
			{
				return 0;
			}

			KeyUsageEncoder encoder = new KeyUsageEncoder();
			encoder.Decode(value);
			return StringUtil.ToInt(encoder.Value, 0, encoder.Value.Length) & 255;
		}//end method

		/// <summary>
		/// A positive value is written as a two-byte key usage extension. Zero or a negative value
		/// instead removes the first key usage entry from the list, if one exists.
		/// </summary>
		public void SetKeyUsageFlags(int flags)
		{
			if (!_isNew)
				throw new MailException(202, "This property may not be set when a certificate is loaded.");

			if (flags > 0)
			{
				KeyUsageEncoder encoder = new KeyUsageEncoder();
				encoder.Value = StringUtil.IntToBytes(flags, 2);
				SetExtension("2.5.29.15", encoder.Encode());
				return;
			}

			if (_extensions == null)
				GetExtensions();

			if (_extensions != null)
			{
				int count = _extensions.Count;
				for (int i = 0; i < count; i++)
				{
					NamedBlob extension = (NamedBlob)_extensions[i];
					if ("2.5.29.15".Equals(extension.GetName12()))
					{
						_extensions.RemoveAt(i);
						break;
					}
				}
			}
		}//end method

		public string GetSubjectKeyText()
		{
			if (_certificate == null)
			{
				return "";
			}

			return _certificate.GetLocation();
		}//end method

		/// <summary>
		/// Returns null when there is no store.
		/// </summary>
		public AsymmetricKey GetPrivateKey()
		{
			if (_store == null)
			{
				return null;
			}

			return _store.ExportPrivateKey(_certificate.GetResource());
		}//end method

		public CertificateResult GetKeyObject()
		{
			if (_store == null)
			{
				return null;
			}

			return _store.ExportPublicKey(_subject, _keyData);
		}//end method

		/// <summary>
		/// Throws error 0 when the exported key is not a PrivateKey; this includes the null result
		/// returned when there is no store.
		/// </summary>
		private PrivateKey GetRsaPrivateKey()
		{
			AsymmetricKey key = GetPrivateKey();
			if (key is not PrivateKey)
			{
				throw new MailException(0, "Private key found with algorithm other than RSA.");
			}

			return (PrivateKey)key;
		}//end method

		public byte[] GetRsaModulus()
		{
			return GetRsaPrivateKey().GetModulus().ToByteArray();
		}//end method

		public byte[] GetRsaExponent()
		{
			return GetRsaPrivateKey().GetPublicKey().ToByteArray();
		}//end method

		/// <summary>
		/// Returns IntPtr.Zero when there is no store.
		/// </summary>
		public IntPtr GetHandle()
		{
			if (_store == null)
			{
				return nint.Zero;
			}

			return _store.GetHandle();
		}//end method

		/// <summary>
		/// Off Windows the handle is ignored. On Windows a CapiStore is created when there is no
		/// store; otherwise the handle goes to whichever store is already present.
		/// </summary>
		public void SetHandle(IntPtr handle)
		{
			if (LicenseChecker.IsWindows())
			{
				if (_store == null)
				{
					_store = new CapiStore();
				}

				_store.SetHandle(handle);
			}
		}//end method

		public string GetMd5Thumbprint() {
			return ComputeFingerprint("MD5");
		}//end method

		public string GetSha1Thumbprint() {
			return ComputeFingerprint("SHA1");
		}//end method

		public string GetSha256Thumbprint() {
			return ComputeFingerprint("SHA256");
		}//end method

		/// <summary>
		/// Builds an SSH-style public key blob (a type name followed by the key fields), hashes it
		/// with the chosen code and joins the hex output in colon-separated pairs, for example
		/// "a1b2c3" becomes "a1:b2:c3". Names other than SHA1 and SHA256 take the third code, so
		/// "MD5" and unknown names hash alike. A MailException gives ""; other exceptions
		/// propagate.
		/// </summary>
		public string ComputeFingerprint(string algorithm) {

			string text = "";
			try
			{
				ByteBuffer2 buffer = new ByteBuffer2();
				CertificateResult key = GetKeyObject();

				// if the cert is in a PFX store, this might be null.  Try the PEM private key then.
				if (key == null && GetPemPrivateKey().Length > 0)
				{ 
					// When the store gives no key object, the subject-and-key PEM text is loaded
					// as a separate instance and its key object is used instead.
					Certificate2 pemCertificate = new Certificate2(StringUtil.EncodeLabel(GetPemPrivateKey()));
					key = pemCertificate.GetKeyObject();
				}

				if (key != null)
				{
					// The branch codes come from GetKeyAlgorithm: 1 for RSA_RSA, 2 for X957_DSA, 3
					// for IdEcPublicKey and 4 for EdDSA. Any other code leaves the buffer empty,
					// so the result is "".
					if (GetKeyAlgorithm() == 1)
					{
						IExtendedKeyProvider rsaKey = (IExtendedKeyProvider)key;

						if (rsaKey == null && GetPemPrivateKey().Length > 0)
						{ 
							Certificate2 pemCertificate = new Certificate2(StringUtil.EncodeLabel(GetPemPrivateKey()));
							rsaKey = (IExtendedKeyProvider)pemCertificate.GetKeyObject();
						}

						if (rsaKey != null)
						{
							buffer.WriteString("ssh-rsa");
							buffer.WriteBytes(rsaKey.GetKey().ToByteArray());
							buffer.WriteBytes(rsaKey.GetPublicKey().ToByteArray());
						}
					}
					else if (GetKeyAlgorithm() == 2)
					{
						ISessionKeyProvider dsaKey = (ISessionKeyProvider)key;
						if(dsaKey is not null){
							buffer.WriteString("ssh-dss");
							buffer.WriteBytes(dsaKey.GetSession().GetP().ToByteArray());
							buffer.WriteBytes(dsaKey.GetSession().GetQ().ToByteArray());
							buffer.WriteBytes(dsaKey.GetSession().GetG().ToByteArray());
							buffer.WriteBytes(dsaKey.GetSessionKey().ToByteArray());
						}
					}
					else if (GetKeyAlgorithm() == 3)
					{
						EcPublicKey ecKey = (EcPublicKey)key;

						if (ecKey is not null)
						{
							AlgorithmParameters parameters = new AlgorithmParameters();
							parameters.Curve = CurveNames.FromOid(ecKey.GetCurveOid());
							// Both coordinates are padded to the curve's field size, so the
							// encoded point has fixed-length halves.
							parameters.X = AlgorithmParameters.Pad(CurveNames.ToUnsignedBytes(ecKey.GetPoint().GetX()), parameters.GetFieldSize());
							parameters.Y = AlgorithmParameters.Pad(CurveNames.ToUnsignedBytes(ecKey.GetPoint().GetY()), parameters.GetFieldSize());
							string curveName = CurveNames.GetName(parameters.Curve);
							buffer.WriteString("ecdsa-sha2-" + curveName);
							buffer.WriteString(curveName);
							buffer.WriteBytes(parameters.EncodePoint(false));
						}
					}else if (GetKeyAlgorithm() == 4)
					{
						EdPrivateKey edKey = (EdPrivateKey)key;
						
						if(edKey is not null){
							AlgorithmParameters parameters = new AlgorithmParameters();
							parameters.Curve = edKey.GetCurve().GetId();
							parameters.PublicKey = edKey.GetPublicKeyBytes();
							// Curve id 3 writes the ed25519 name; every other id writes the ed448
							// name.
							if(parameters.Curve == 3) {
								buffer.WriteString("ssh-ed25519");
							} else {
								buffer.WriteString("ssh-ed448");
							}
							buffer.WriteBytes(parameters.PublicKey);
						}
					}
				}

				if (buffer.Length() > 0)
				{
					byte[] encoded = buffer.ToArray();
					int num;
					if (StringUtil.EqualsIgnoreCase(algorithm, "SHA1"))
					{
						num = 7;
					}
					else if (StringUtil.EqualsIgnoreCase(algorithm, "SHA256"))
					{
						num = 15;
					}
					else
					{
						num = 6;
					}

					// The inner Encode hashes with code num, and the outer one, with code 8,
					// produces the text that the loop below reads two characters at a time.
					byte[] hex = StringUtil.Encode(8, StringUtil.Encode(num, encoded));

					int i = 0;
					while (i < hex.Length)
					{
						text += ((char)hex[i++]).ToString();
						text += ((char)hex[i++]).ToString();
						// No colon is added after the last pair.
						if (i < hex.Length)
						{
							text += ":";
						}
					}//loop
				}
			}catch(MailException){}
			return text;
		}//end method

		/// <summary>
		/// True when certificate data exists and its GetUseTls is set.
		/// </summary>
		public bool HasPrivateKeyHandle()
		{
			return _certificate != null && _certificate.GetUseTls();
		}//end method

		public string GetEcCurveName()
		{
			if (GetKeyAlgorithm() == 4)
			{
				EcPrivateKey ecKey = (EcPrivateKey)GetPrivateKey();
				if (ecKey != null)
				{
					return ecKey.GetCurveName();
				}
			}

			return "";
		}//method

		/// <summary>
		/// Goes through ExportCertificateBuilder, so it throws 288 when no source can be parsed,
		/// and returns "" when no certificate is selected.
		/// </summary>
		public string GetCommonName()
		{
			CertificateCollection collection = ExportCertificateBuilder();
			if (collection.GetCurrentCertificate() != null)
			{
				return collection.GetCurrentCertificate().Data.Tbs.Subject.CommonName.Entry.Value.Text;
			}

			return "";
		}//end method

		// this property is only applicable to end-entity certs, and not its issuers.
		public string GetOrganization()
		{
			CertificateCollection collection = ExportCertificateBuilder();
			if (collection.GetCurrentCertificate() != null)
			{
				return collection.GetCurrentCertificate().Data.Tbs.Subject.Organization.Value.Text;
			}

			return "";
		}//end method

		/// <summary>
		/// Scans at most the first 5000 bytes. If any scanned byte is above 122, or below 43 and
		/// not tab, LF, CR or space, the data is returned unchanged; otherwise the whole array is
		/// Base64-decoded. Example: a 6000-byte input whose only out-of-range byte is at index 5500
		/// is still decoded.
		/// </summary>
		internal static byte[] DecodeIfBase64(byte[] data)
		{
			int num = 5000;
			if (data.Length < 5000)
			{
				num = data.Length;
			}

			for (int i = 0; i < num; i++)
			{
				if ((data[i] < 43 && data[i] != 32 && data[i] != 13 && data[i] != 10 && data[i] != 9) || data[i] > 122)
				{
					return data;
				}
			}

			return StringUtil.DecodeBase64(data);
		}//end method

		public void SetUseInternalApi(bool useInternalApi)
		{
			_useInternalApi = useInternalApi;
		}//end method

		/// <summary>
		/// True when the flag is set or no security API is available, so clearing the flag has no
		/// effect in the second case.
		/// </summary>
		public bool CanUseInternalApi()
		{
			return _useInternalApi || !LicenseChecker.HasSecurityApi;
		}//end method

		public bool IsSpecialStoreType()
		{
			return _storeType == 20 || _storeType == 23;
		}//end method

		/// <summary>
		/// Checks the certificate against itself: its issuer against its own GetKeyName, and
		/// VerifyCertificateBytes on its own raw bytes twice.
		/// </summary>
		public bool IsSameCertificate()
		{
			return MatchesCertificate(this);
		}//end method

		/// <summary>
		/// True when this certificate's issuer name matches other.GetKeyName and
		/// CertificateHelper.VerifyCertificateBytes accepts this raw certificate with the other's;
		/// any exception gives false.
		/// </summary>
		public bool MatchesCertificate(Certificate2 other)
		{
			try
			{
				return CertificateHelper.IsSameDistinguishedName(GetIssuer(), other.GetKeyName()) && CertificateHelper.VerifyCertificateBytes(GetRawCertificate(), other.GetRawCertificate());
			}
			catch (Exception)
			{
				return false;
			}
		}//end method

		/// <summary>
		/// Reads a PublicKeyInfo starting at the first byte of the raw certificate; returns null
		/// when there is no raw certificate.
		/// </summary>
		public PublicKeyInfo GetPublicKeyInfo()
		{
			byte[] value = GetRawCertificate();
			if (value == null || value.Length == 0)
			{
				return null;
			}

			AsnParser parser = new AsnParser(value);
			PublicKeyInfo info = new PublicKeyInfo();
			info.Read(parser);
			return info;
		}//end method

		/// <summary>
		/// Shallow copy: the clone shares the store, collection, extension list and byte arrays
		/// with this instance.
		/// </summary>
		public override Object Clone()
		{
			return MemberwiseClone();
		}//end method

		/// <summary>
		/// Bit masks for the first eight usage names, highest bit first.
		/// </summary>
		protected internal static int[] KeyUsageBits = [128, 64, 32, 16, 8, 4, 2, 1];
		protected internal static string[] KeyUsageNames = ["Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only"];

	}//end class
}//end namespace
