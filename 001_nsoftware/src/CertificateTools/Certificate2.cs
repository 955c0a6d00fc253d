/*
 * Wraps one certificate together with the store session it was loaded from. The main constructor
 * records the store type, store bytes, password and subject, applies any config lines, and then
 * calls LoadCertificate. LoadCertificate uses CreateSession to pick an IProtocolSession
 * implementation by store type and platform, asks it for a CertificateHandle, and, for store types
 * other than 0 and 1 while initMyCertStore is set, also loads a CertificateBundle over the same
 * bytes. Later getters read names, dates, extensions, thumbprints, keys and chains through that
 * handle, session or bundle. The loaded flag freezes the store inputs once a certificate is
 * present, and isNew gates the setters that edit extensions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

using Asn1Support;
using CertificateTools;

#pragma warning disable 0414
#pragma warning disable 1591

namespace CertificateTools {
  /// <summary>
  /// Clone is a MemberwiseClone, so a clone shares the session, handle, bundle and extension list
  /// with the original; disposing either one disconnects the session the other still references.
  /// </summary>
  internal class Certificate2 : CloneableBase, IDescriptiveProps, IDisposable {
    #region IDisposable Members

    /// <summary>
    /// Clearing session after disposing makes a second call do nothing; afterwards members that
    /// test session for null return their empty defaults, while members that call it directly, such
    /// as LoadFromStore, fail with a null reference.
    /// </summary>
    public void Dispose() {
      if (session != null) {
        session.Disconnect();
        session.Dispose();
        session = null;
      }
    }

    #endregion

    /// <summary>
    /// Property names reported as descriptive for this object, in this fixed order.
    /// </summary>
    string[] IDescriptiveProps.GetDescriptiveProps() {
      return new string[] { "StoreType", "Store", "StorePassword", "Subject" };
    }

    bool IDescriptiveProps.GetShouldSerialize() {
      return true;
    }

    /// <summary>
    /// Composite format with six placeholders: two-digit day, month as given, four-digit year, then
    /// two-digit hour, minute and second separated by colons.
    /// </summary>
    public const string DateFormat = "{0:D2}-{1}-{2:D4} {3:D2}:{4:D2}:{5:D2}";

    /// <summary>
    /// GetKeyAlgorithm compares handle.GetPublicKeyAlgorithm against these four names to map RSA,
    /// DSA, EC and EdDSA keys to codes 1 to 4.
    /// </summary>
    public const string RsaKeyName = "RSA_RSA";

    public const string DsaKeyName = "X957_DSA";

    public const string EcKeyName = "IdEcPublicKey";

    public const string EdKeyName = "EdDSA";

    public const int ProviderDefault = 0;
    public const int ProviderFile = 1;
    public const int ProviderMemory = 2;
    /// <summary>
    /// Store types 0 and 1 are compared against these two values; they select the
    /// certificate-provider session in CreateSession and skip bundle loading in LoadCertificate,
    /// SetLocation and GetExportArchive.
    /// </summary>
    public const int ContextCurrentUser = 0;
    public const int ContextLocalMachine = 1;

    /// <summary>
    /// Numeric store type that CreateSession uses to pick the session class; 99 passed to the main
    /// constructor asks for detection from the store bytes.
    /// </summary>
    private int storeType;
    /// <summary>
    /// Stays empty until a key is supplied or GetKeyBytes fills it lazily from the certificate
    /// encoding.
    /// </summary>
    private byte[] keyData = BufferDefaults.Empty;
    private byte[] storeData = StringUtil.ToBytes("MY");
    private string subjectName = "";
    /// <summary>
    /// Despite its name, LoadCertificate stores the subject selector here, not a hash.
    /// </summary>
    private string savedThumbprint = "";
    private string password = "";
    private string subject = "";
    /// <summary>
    /// -1 means not yet computed; GetKeyAlgorithm caches its first result here.
    /// </summary>
    private int keyAlgorithm = -1;
    private CertificateHandle handle;
    /// <summary>
    /// Filled lazily from the handle by LoadExtensions; the extension setters edit this list in
    /// place, so changes are seen only through this object and objects cloned from it.
    /// </summary>
    private ObjectList extensions;
    private IProtocolSession session;
    private CertificateBundle bundle;
    private bool useInternalApi = (!ByteConstants.HasNativeSecurityApi);
    private bool persistPfxKey = true;
    private bool isNew;
    /// <summary>
    /// Set by LoadCertificate, SetLocation and the private-key setters; once true, the store-input
    /// setters throw error 290.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Comes from a Thumbprint config line; when non-empty, LoadCertificate opens the certificate
    /// by this value and ignores the subject for the lookup.
    /// </summary>
    private string thumbprint = "";
    private string configText = "";
    /// <summary>
    /// A value of 1 makes GetIdentifier and GetDistinguishedName return the reversed DN forms.
    /// </summary>
    private int dnFormat;
    private bool loadAnyPfxKey;
    private bool initMyCertStore = true;

    /// <summary>
    /// Starts with an empty handle and no session; only SetPassword, SetLocation or SetNativeHandle
    /// create one, so the session-backed getters return empty values until then.
    /// </summary>
    public Certificate2() {
      isNew = true;
      handle = new CertificateHandle();
    }

    /// <summary>
    /// Wraps an existing handle without a session, so handle-based getters work but key and store
    /// getters return their empty defaults.
    /// </summary>
    public Certificate2(CertificateHandle certHandle) {
      handle = certHandle;
      isNew = false;
    }

    public Certificate2(int type, byte[] store, string pass, string certSubject, byte[] key)
        : this(type, store, pass, certSubject, key, "") {
    }

    /// <summary>
    /// Chains to the default constructor for a fresh handle, then clears isNew because this path
    /// loads a certificate.
    /// </summary>
    public Certificate2(int type, byte[] store, string pass, string certSubject, byte[] key, string config)
        : this() {
      isNew = false;
      // Type 99 means detect from the data. A probe bundle reports the real store type, and any
      // failure is swallowed, leaving 99; CreateSession then maps 99 to CertificateStoreBase
      // through its storeType >= 6 branch.
      if (type == 99) {
        try {
          CertificateBundle probe = new CertificateBundle();
          probe.Load(store, true, pass);
          type = probe.GetStoreType();
          // An EdDSA or ECDSA private key forces the internal API. On Windows this keeps
          // UsesPlatformStore false unless platform PFX handling is on and the type is 0 or 1.
          if (probe.HasPrivateKey()) {
            if (probe.GetPrivateKey().IsEdDsa() || probe.GetPrivateKey().IsEcdsa()) {
              useInternalApi = true;
            }
          }
        } catch (System.Exception) {
        }
      }
      // A subject such as "Thumbprint = AB CD" matches after spaces are removed and case is
      // lowered; the original text becomes the first config line, so ApplyConfig sets thumbprint,
      // and the subject falls back to "*".
      if ((certSubject.Replace(" ", "").Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("thumbprint=", StringComparison.Ordinal))) {
        config = certSubject + "\n" + config;
        certSubject = "*";
      }
      // Config is applied before loading so that the thumbprint and the flags influence the
      // session choice and the lookup; passing false avoids a second load.
      ApplyConfig(config, false);
      LoadCertificate(type, store, pass, certSubject, key);
    }

    public Certificate2(int type, byte[] store, string pass, string certSubject)
        : this(type, store, pass, certSubject, BufferDefaults.Empty) {
    }

    public Certificate2(int type, byte[] store, string pass, string certSubject, string config)
        : this(type, store, pass, certSubject, BufferDefaults.Empty, config) {
    }

    public Certificate2(int type, string store, string pass, string certSubject, string config)
        : this(type, StringUtil.ToUtf8Bytes(store), pass, certSubject, BufferDefaults.Empty, config) {
    }

    public Certificate2(int type, string store, string pass, string certSubject)
        : this(type, StringUtil.ToUtf8Bytes(store), pass, certSubject, BufferDefaults.Empty) {
    }

    public Certificate2(int type, string store, string pass, byte[] key)
        : this(type, StringUtil.ToUtf8Bytes(store), pass, "", key) {
    }

    public Certificate2(int type, byte[] store, string pass, byte[] key)
        : this(type, store, pass, "", key) {
    }

    public Certificate2(byte[] encoded)
        : this(9, encoded, "", "*", BufferDefaults.Empty) {
    }

    public Certificate2(string encoded)
        : this(8, StringUtil.ToUtf8Bytes(encoded), "", "*", BufferDefaults.Empty) {
    }

    /// <summary>
    /// Stores the text even when empty; each line is parsed as one name/value request, and
    /// recognised names set fields used by later loads.
    /// </summary>
    private void ApplyConfig(string config, bool reload) {
      configText = config;
      if (StringUtil.IsNullOrEmpty(config)) {
        return;
      }
      // Splitting on LF and stripping a trailing CR lets both LF and CRLF separated config text
      // work.
      string[] lines = StringUtil.Split(config, "\n", true, false);
      for (int i = 0; i < lines.Length; i++) {
        string line = lines[i];
        if (line.EndsWith("\r", StringComparison.Ordinal)) {
          line = StringUtil.Substring(line, 0, line.Length - 1);
        }
        PropertyRequest request = new PropertyRequest(line);
        if (request.Is("PersistPFXKey")) {
          persistPfxKey = request.GetBool();
        } else if (request.Is("UseInternalSecurityAPI")) {
          useInternalApi = request.GetBool();
        } else if (request.Is("DNFormat")) {
          dnFormat = request.GetInt();
        } else if (request.Is("InitMyCertStore")) {
          initMyCertStore = request.GetBool();
        } else if (request.Is("Thumbprint")) {
          thumbprint = request.GetValue();
        } else if (request.Is("LoadAnyPFXKey")) {
          loadAnyPfxKey = request.GetBool();
        } else {
          // An unknown name aborts with error 202; settings from earlier lines have already been
          // applied and stay in effect.
          throw new NativeException(202, "Unknown config property name \"" + request.GetName() + "\".");
        }
      }
      // Reload reruns LoadCertificate with the stored inputs, which rebuilds the session, handle
      // and bundle under the new settings.
      if (reload) {
        LoadCertificate(storeType, storeData, password, subject, keyData);
      }
    }

    /// <summary>
    /// Records all inputs before CreateSession because CreateSession reads storeType, storeData and
    /// password from the fields, not from its arguments.
    /// </summary>
    private void LoadCertificate(int type, byte[] store, string pass, string certSubject, byte[] key) {
      storeType = type;
      // Store and key bytes are copied, so later changes to the caller's arrays do not affect this
      // object.
      storeData = StringUtil.Copy(store);
      password = pass;
      subject = certSubject;
      keyData = StringUtil.Copy(key);
      subjectName = pass;
      CreateSession();
      // A configured thumbprint takes precedence; otherwise the session locates the certificate by
      // subject and key bytes.
      if (thumbprint != null && thumbprint.Length > 0) {
        handle = session.OpenFile(thumbprint);
      } else {
        handle = session.WriteFile(certSubject, key);
      }
      // Off Windows, for store types 0 and 1 an empty public-key algorithm on the returned handle
      // is treated as "not found" and raises error 272.
      if (!ByteConstants.IsWindows()) {
        if (((type == ContextCurrentUser) || (type == ContextLocalMachine))) {
          if (StringUtil.IsNullOrEmpty(handle.GetPublicKeyAlgorithm())) {
            throw new NativeException(272, "Cannot find specified certificate.");
          }
        }
      }
      // The bundle is built from the same store bytes and password and narrowed to the subject;
      // the KeyCodec.IsStringTag result for the type is passed as Load's second argument.
      if (initMyCertStore && type != 0 && type != 1) {
        bundle = new CertificateBundle();
        bundle.Load(store, KeyCodec.IsStringTag(type), pass);
        bundle.SelectSubject(certSubject);
        if (loadAnyPfxKey) {
          bundle.AllowAnyKey();
        }
      }
      savedThumbprint = certSubject;
      loaded = true;
    }

    /// <summary>
    /// Operator precedence groups this as Windows AND (internal API off OR (platform PFX on AND
    /// type 0 or 1)); for example, on Windows with the internal API on, platform PFX on and type 3,
    /// the result is false.
    /// </summary>
    private static bool UsesPlatformStore(int type, bool internalApi) {
      return (ByteConstants.IsWindows() && (!internalApi || ByteConstants.UsePlatformPfx && (type == ContextCurrentUser || type == ContextLocalMachine)));
    }

    /// <summary>
    /// Checks run in order and the first match wins: 11 and 12 always get SystemStore; then the
    /// platform store when UsesPlatformStore is true; then 0 and 1, anything 6 or above (including
    /// 99), and 2 and 3. Remaining types such as 4, 5 or negatives throw error 271.
    /// </summary>
    private void CreateSession() {
      if (storeType == 11 || storeType == 12) {
        session = new SystemStore();
      } else if (UsesPlatformStore(storeType, ShouldUseInternalApi())) {
        WindowsStore windowsStore = new WindowsStore();
        session = windowsStore;
        // The persist flag must be applied before SendPacket hands the store data to the session.
        windowsStore.SetPersistKey(persistPfxKey);
        if (ByteConstants.UsePlatformPfx) {
          if (storeType == 3 || storeType == 2) {
            new Pkcs12Store(loadAnyPfxKey).Load(storeType, storeData, password);
          }
        }
      } else if ((storeType == 0 || storeType == 1)) {
        session = new CertificateStoreProvider();
      } else if (storeType >= 6) {
        session = new CertificateStoreBase();
      } else if (storeType == 3 || storeType == 2) {
        session = new Pkcs12Store(loadAnyPfxKey);
      } else {
        throw new NativeException(271, "Store type not supported.");
      }
      // Every session created here receives the current type, data and password, so setters that
      // change these must do so before CreateSession runs.
      session.SendPacket(storeType, storeData, password);
    }

    /// <summary>
    /// Replaces the handle with the entry the session creates for this name and location; a session
    /// must already exist.
    /// </summary>
    public void LoadFromStore(string name, string location) {
      handle = session.CreateEntry(name, location);
    }

    public string GetConfigText() {
      return configText;
    }

    public CertificateHandle GetHandle() {
      return handle;
    }

    /// <summary>
    /// Passes the current handle's id to the session's DeleteResource; nothing happens when there
    /// is no handle.
    /// </summary>
    public void SaveToStore() {
      if (handle != null) {
        session.DeleteResource(this.GetHandle().GetId());
      }
    }

    public IProtocolSession GetStore() {
      return session;
    }

    /// <summary>
    /// Returns a new empty table when there is no session, so callers never receive null.
    /// </summary>
    public Hashtable GetStoreAttributes() {
      if (session != null) {
        return session.GetProperties();
      }
      return new Hashtable();
    }

    public bool IsNewCertificate() {
      return isNew;
    }

    public void SetIsNew(bool value) {
      isNew = value;
    }

    /// <summary>
    /// Returns the stored array itself, so modifying the result changes what later session creation
    /// and bundle loads read.
    /// </summary>
    public byte[] GetRawData() {
      return storeData;
    }

    public string GetPassword() {
      return password;
    }

    public int GetStoreType() {
      return storeType;
    }

    public string GetKeyParameters() {
      return GetPublicKeyParameters();
    }

    /// <summary>
    /// Only changes the field; the session is not rebuilt until SetPassword, SetLocation or a
    /// reload runs.
    /// </summary>
    public void SetStoreType(int value) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      storeType = value;
    }

    public void SetRawData(byte[] value) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      storeData = StringUtil.Copy(value);
    }

    public void SetRawDataRange(byte[] value, int offset, int length) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      storeData = StringUtil.CopyRange(value, offset, length);
    }

    /// <summary>
    /// Rebuilds the session using the current storeType and storeData, so those must be set before
    /// the password.
    /// </summary>
    public void SetPassword(string value) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      password = value;
      subjectName = value;
      CreateSession();
    }

    /// <summary>
    /// Selects the certificate by this subject using the stored key bytes, building the same bundle
    /// LoadCertificate would, and marks the object loaded. The thumbprint setting is not consulted
    /// on this path.
    /// </summary>
    public void SetLocation(string value) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      subject = value;
      if (session == null) {
        CreateSession();
      }
      handle = session.WriteFile(value, keyData);
      if (initMyCertStore && storeType != ContextCurrentUser && storeType != ContextLocalMachine) {
        bundle = new CertificateBundle();
        bundle.Load(storeData, KeyCodec.IsStringTag(storeType), password);
        bundle.SelectSubject(value);
        if (loadAnyPfxKey) {
          bundle.AllowAnyKey();
        }
      }
      loaded = true;
    }

    /// <summary>
    /// Needs an existing session (error 271 otherwise); the handle is looked up again using the
    /// stored subject and the new key bytes.
    /// </summary>
    public void SetPrivateKeyData(byte[] value) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      if ((session == null)) {
        throw new NativeException(271, "This field cannot be set if a certificate is not loaded yet.");
      }
      keyData = StringUtil.Copy(value);
      handle = session.WriteFile(subject, value);
      loaded = true;
    }

    /// <summary>
    /// Copies only the requested slice and uses that copy for the lookup, so later changes to the
    /// caller's array do not affect it.
    /// </summary>
    public void SetPrivateKeyDataRange(byte[] value, int offset, int length) {
      if ((loaded)) {
        throw new NativeException(290, "This field cannot be set if a certificate is already loaded.");
      }
      keyData = StringUtil.CopyRange(value, offset, length);
      handle = session.WriteFile(subject, keyData);
      loaded = true;
    }

    /// <summary>
    /// The only way to reload after loading: LoadCertificate does not check the loaded flag, so the
    /// certificate is rebuilt from the stored inputs under the new config.
    /// </summary>
    public void LoadConfig(string config) {
      ApplyConfig(config, true);
    }

    /// <summary>
    /// Returns the cached bundle if there is one. Otherwise it tries three sources in order: a
    /// Windows session's exported bytes, a certificate provider's exported bytes, and then the raw
    /// store bytes for types other than 0 and 1. Each failure is swallowed and the next source is
    /// tried.
    /// </summary>
    public CertificateBundle GetExportArchive() {
      if (bundle == null) {
        bundle = new CertificateBundle();
        if (session is WindowsStore) {
          WindowsStore windowsStore = (WindowsStore)session;
          try {
            byte[] data = windowsStore.ReadFile(password);
            bundle.Load(data, false, password);
            bundle.SelectSubject(subject);
            return bundle;
          } catch (System.Exception) {
          }
        }
        if (session is CertificateStoreProvider) {
          CertificateStoreProvider provider = (CertificateStoreProvider)session;
          try {
            byte[] data = provider.ReadFile(password);
            bundle.Load(data, false, password);
            bundle.SelectSubject(subject);
            return bundle;
          } catch (System.Exception) {
          }
        }
        if (storeType != ContextCurrentUser && storeType != ContextLocalMachine) {
          try {
            bundle.Load(storeData, KeyCodec.IsStringTag(storeType), password);
            bundle.SelectSubject(subject);
            if (loadAnyPfxKey) {
              bundle.AllowAnyKey();
            }
            return bundle;
          } catch (System.Exception) {
          }
        }
        // Clearing the cache after every source has failed means the next call tries again instead
        // of returning a half-loaded bundle.
        bundle = null;
        throw new NativeException(288, "Cannot export certificate.");
      } else {
        return bundle;
      }
    }

    /// <summary>
    /// Windows sessions, and loads without a bundle, defer to the session's own chain. Otherwise
    /// every bundle certificate is wrapped as a new type-9 Certificate2, the extra items (which
    /// must be Certificate2) are appended, and KeyCodec.AppendChainLinks builds the chain starting
    /// from this certificate.
    /// </summary>
    public Certificate2[] GetChain(ObjectList additional) {
      if (session is WindowsStore) {
        return GetStoreChain();
      }
      if ((bundle == null)) {
        return GetStoreChain();
      }
      try {
        System.Collections.Generic.List<Certificate2> candidates = new System.Collections.Generic.List<Certificate2>();
        ObjectList chain = new ObjectList();
        ObjectList entries = bundle.GetCertificates();
        for (int i = 0; i < entries.Count; i++) {
          candidates.Add(new Certificate2(((CertificateEntry)entries[i]).GetData()));
        }
        if ((additional != null) && (additional.Count > 0)) {
          for (int i = 0; i < additional.Count; i++) {
            candidates.Add((Certificate2)additional[i]);
          }
        }
        KeyCodec.AppendChainLinks(this, candidates, chain);
        return KeyCodec.ToCertificateArray(chain);
      } catch (System.Exception ex) {
        throw new NativeException(274, "Unable to retrieve certificate chain: " + NativeException.GetMessage(ex));
      }
    }

    /// <summary>
    /// Returns null rather than an empty array when there is no session; otherwise the session
    /// lists entries for the handle's id.
    /// </summary>
    public Certificate2[] GetStoreChain() {
      if (session == null) {
        return null;
      }
      try {
        return session.ListEntries(handle.GetId());
      } catch (System.Exception ex) {
        throw new NativeException(274, "Unable to retrieve certificate chain: " + NativeException.GetMessage(ex));
      }
    }

    public void SetSubjectName(string value) {
      subjectName = value;
    }

    /// <summary>
    /// Never returns null; a null name becomes "".
    /// </summary>
    public string GetSubjectName() {
      if ((subjectName == null)) {
        return "";
      }
      return subjectName;
    }

    /// <summary>
    /// KeyCodec.DefaultIndex == 1 switches the output to the PEM/XML form; any other value gives
    /// the key bytes.
    /// </summary>
    public byte[] GetEncodedData() {
      if ((KeyCodec.DefaultIndex == 1)) {
        return GetPemData();
      } else {
        return GetKeyBytes();
      }
    }

    /// <summary>
    /// Fills keyData lazily from the certificate encoding: types 13 and 10 keep the raw bytes,
    /// other types get a PEM "CERTIFICATE" block. An empty encoding leaves keyData empty, so it is
    /// recomputed on the next call. Once filled, GetPublicKey and GetStoredData also pass these
    /// bytes to the session.
    /// </summary>
    public byte[] GetKeyBytes() {
      if (keyData == null || keyData.Length == 0) {
        byte[] encoded = this.GetCertificateBytes();
        if ((storeType == 13) || (storeType == 10)) {
          keyData = encoded;
        } else if ((encoded.Length != 0)) {
          keyData = StringUtil.ToPem(encoded, "CERTIFICATE");
        }
      }
      return keyData;
    }

    /// <summary>
    /// Collects the store chain and adds each certificate's encoding to a builder from SystemStore;
    /// the result is the builder's encoding.
    /// </summary>
    public byte[] GetChainPkcs7() {
      Certificate2[] chain = GetStoreChain();
      DerWriter2 builder = SystemStore.CreateBuilder();
      for (int i = 0; i < chain.Length; i++) {
        byte[] encoded = chain[i].GetCertificateBytes();
        SystemStore.AddCertificate(builder, encoded);
      }
      return builder.Encode();
    }

    public byte[] GetPemData() {
      return GetPemEncoded(true);
    }

    /// <summary>
    /// No handle gives empty bytes. Archived keys, or certificates with no subject, produce the
    /// private chain text when requested, falling back to the XML key text if that is empty.
    /// Otherwise the certificate is emitted as base64 inside X509Data/X509Certificate elements.
    /// </summary>
    public byte[] GetPemEncoded(bool includePrivate) {
      if (handle == null) {
        return BufferDefaults.Empty;
      }
      string text = "";
      byte[] encoded = this.GetCertificateBytes();
      if (handle.IsArchived() || StringUtil.IsNullOrEmpty(this.GetIdentifier())) {
        if (includePrivate)
          text = GetPemChainText();
        if (StringUtil.IsNullOrEmpty(text))
          text = GetXmlKey();
      } else
      {
        text = "<X509Data><X509Certificate>";
        text += StringUtil.ToText(StringUtil.ToBase64(encoded, 0, encoded.Length, true, 72));
        text += "</X509Certificate></X509Data>";
      }
      return StringUtil.ToBytes(text);
    }

    /// <summary>
    /// Picks either the session's header text or the stored encoded text, imports it into a
    /// KeyStore, attaches the store attributes, and returns KeyCodec's JWK rendering, with private
    /// parts only when includePrivate is set.
    /// </summary>
    public byte[] GetCsrData(bool includePrivate) {
      string text = (includePrivate) ? this.GetPemText() : this.GetStoredData();
      KeyStore store = new KeyStore();
      KeyCodec.ImportPrivateKeyText(store, text);
      store.Properties = this.GetStoreAttributes();
      return (StringUtil.ToRawBytes(KeyCodec.ToJwk(store, includePrivate)));
    }

    public byte[] GetCsrPem() {
      return this.GetCsrData(true);
    }

    public byte[] GetCertificateBytes() {
      if ((handle == null)) {
        return BufferDefaults.Empty;
      }
      return handle.GetEncoded();
    }

    public string GetSubjectAltNames() {
      string names = "";
      byte[] data = this.GetExtensionValue("2.5.29.17");
      if (data != null && data.Length != 0) {
        GeneralNames generalNames = new GeneralNames();
        generalNames.Decode(data);
        for (int i = 0; i < generalNames.GetCount(); i++) {
          GeneralName name = (GeneralName)generalNames.GetItem(i);
          if ((name.Value != null)) {
            if ((names.Length > 0)) {
              names += ", ";
            }
            names += name.Value;
          }
        }
      }
      return names;
    }

    public byte[] GetSubjectKeyId() {
      byte[] data = this.GetExtensionValue("2.5.29.14");
      if (data != null && data.Length != 0) {
        if ((data.Length > 1)) {
          KeyIdentifierExtension extension = new KeyIdentifierExtension();
          extension.Decode(data);
          return extension.Value;
        }
        throw new NativeException("Unrecognized subject key identifier");
      }
      return data;
    }

    public string GetSubjectAltNameText() {
      byte[] data = this.GetExtensionValue("2.5.29.17");
      if (data != null && data.Length != 0) {
        return KeyCodec.FormatSubjectAltNames(data);
      }
      return "";
    }

    /// <summary>
    /// Goes through SetExtensionValue, so it throws error 202 unless this is a new certificate.
    /// </summary>
    public void SetSubjectAltNames(string value) {
      GeneralNames names = KeyCodec.ParseSubjectAltNames(value);
      this.SetExtensionValue("2.5.29.17", names.Encode());
    }

    /// <summary>
    /// Loads extensions on first use and returns the data of the first entry whose name equals the
    /// OID. It returns an empty buffer when nothing matches, or when there is no handle and the
    /// list stays null.
    /// </summary>
    public byte[] GetExtensionValue(string oid) {
      byte[] value = BufferDefaults.Empty;
      if (this.extensions == null) {
        this.LoadExtensions();
      }
      if (this.extensions != null) {
        for (int i = 0; i < this.extensions.Count; i++) {
          Envelope extension = (Envelope)this.extensions[i];
          if ((oid.Equals(extension.GetName()))) {
            value = extension.GetData();
            break;
          }
        }
      }
      return value;
    }

    /// <summary>
    /// Only new certificates may change extensions. A matching entry has its data replaced in
    /// place; otherwise a copy is appended as a new entry with the flag false. Without a handle the
    /// list stays null and the call does nothing.
    /// </summary>
    public void SetExtensionValue(string oid, byte[] value) {
      if (!isNew) {
        throw new NativeException(202, "This property may not be set when a certificate is loaded.");
      }
      if (this.extensions == null) {
        this.LoadExtensions();
      }
      if (this.extensions != null) {
        for (int i = 0; i < extensions.Count; i++) {
          Envelope extension = (Envelope)extensions[i];
          if ((oid.Equals(extension.GetName()))) {
            extension.SetData(value);
            return;
          }
        }
        extensions.Add(new Envelope(oid, StringUtil.Copy(value), false));
      }
    }

    public ObjectList LoadExtensions() {
      if (((extensions == null) && (handle != null))) {
        extensions = handle.GetExtensions();
      }
      return extensions;
    }

    public BasicConstraints GetBasicConstraints() {
      byte[] data = GetExtensionValue("2.5.29.19");
      BasicConstraints constraints = new BasicConstraints();
      if (data != null && data.Length != 0) {
        constraints.Read(new AsnParser(data));
      }
      return constraints;
    }

    public ObjectList GetCertificatePolicies() {
      ObjectList urls = new ObjectList();
      byte[] data = GetExtensionValue("2.5.29.31");
      if (data.Length == 0) {
        return urls;
      }
      DerWriter points = new DerWriter(data);
      points.Parse();
      for (int i = 0; i < points.GetChildCount(); i++) {
        DerWriter point = points.GetChild(i);
        for (int j = 0; j < point.GetChildCount(); j++) {
          DerWriter field = point.GetChild(j);
          if (field.GetTag() == 160) {
            DerWriter name = field.GetChild(0);
            if (name.GetTag() == 160) {
              for (int k = 0; k < name.GetChildCount(); k++) {
                urls.Add(StringUtil.ToText(name.GetChild(k).GetContent(0)));
              }
            }
          }
        }
      }
      return urls;
    }

    /// <summary>
    /// Parses the authorityInfoAccess extension (1.3.6.1.5.5.7.1.1) into a flat list that
    /// alternates an access-method OID string with its AccessDescription, so readers step through
    /// it two items at a time.
    /// </summary>
    public ObjectList GetAuthorityInfo() {
      ObjectList entries = new ObjectList();
      byte[] data = GetExtensionValue("1.3.6.1.5.5.7.1.1");
      if (data != null && data.Length != 0) {
        AsnParser parser = new AsnParser(data);
        parser.BeginSequence();
        while (parser.HasMoreChildren()) {
          parser.BeginSequence();
          string method = parser.ReadOid();
          AccessDescription description = new AccessDescription();
          description.Read(parser);
          parser.EndSequence();
          entries.Add(method);
          entries.Add(description);
        }
        parser.EndSequence();
      }
      return entries;
    }

    /// <summary>
    /// Only the presence of the OCSP no-check extension (1.3.6.1.5.5.7.48.1.5) matters; its content
    /// is not parsed.
    /// </summary>
    public bool HasOcspNoCheck() {
      byte[] data = GetExtensionValue("1.3.6.1.5.5.7.48.1.5");
      return data != null && data.Length != 0;
    }

    /// <summary>
    /// Keeps only trimmed entries that start with an http or https scheme; an ldap entry, for
    /// example, is dropped.
    /// </summary>
    public List<string> GetCrlUrls() {
      ObjectList points = GetCertificatePolicies();
      List<string> urls = new List<string>();
      for (int i = 0; i < points.Count; i++) {
        string url = ((string)(points[i])).Trim();
        if ((url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal))) {
          urls.Add(url);
        }
      }
      return urls;
    }

    /// <summary>
    /// Returns the first OCSP access location (method 1.3.6.1.5.5.7.48.1) with an http or https
    /// scheme, or "" if there is none.
    /// </summary>
    public string GetOcspUrl() {
      ObjectList entries = GetAuthorityInfo();
      for (int i = 0; i < entries.Count; i += 2) {
        string method = (string)entries[i];
        AccessDescription description = (AccessDescription)entries[i + 1];
        if ((method.Equals("1.3.6.1.5.5.7.48.1") && description.Location != null)) {
          if ((description.Location.StartsWith("http://", StringComparison.Ordinal) || description.Location.StartsWith("https://", StringComparison.Ordinal))) {
            return description.Location;
          }
        }
      }
      return "";
    }

    /// <summary>
    /// Same scan as GetOcspUrl, but for the CA issuers method 1.3.6.1.5.5.7.48.2.
    /// </summary>
    public string GetCaIssuersUrl() {
      ObjectList entries = GetAuthorityInfo();
      for (int i = 0; i < entries.Count; i += 2) {
        string method = (string)entries[i];
        AccessDescription description = (AccessDescription)entries[i + 1];
        if ((method.Equals("1.3.6.1.5.5.7.48.2") && description.Location != null)) {
          if ((description.Location.StartsWith("http://", StringComparison.Ordinal) || description.Location.StartsWith("https://", StringComparison.Ordinal))) {
            return description.Location;
          }
        }
      }
      return "";
    }

    public string GetEnhancedKeyUsage() {
      return KeyCodec.FormatOidList(GetExtensionValue("2.5.29.37"));
    }

    public void SetEnhancedKeyUsage(string value) {
      if (!isNew) {
        throw new NativeException(202, "This property may not be set when a certificate is loaded.");
      }
      SetExtensionValue("2.5.29.37", KeyCodec.EncodeOidList(value));
    }

    public string GetIssuerName() {
      if (handle == null) {
        return "";
      }
      return handle.GetIssuer();
    }

    public string GetNotBefore() {
      if (handle == null) {
        return "";
      }
      return handle.GetNotBefore();
    }

    public string GetNotAfter() {
      if (handle == null) {
        return "";
      }
      return handle.GetNotAfter();
    }

    /// <summary>
    /// With an empty string, the comparison uses a freshly constructed Asn1DateTime as the moment.
    /// </summary>
    public int GetValidityStatus() {
      return CompareValidityAt("");
    }

    /// <summary>
    /// Tries the compact format first and the dd-MMM-yyyy form second; the first that parses wins,
    /// and if neither parses the default moment is kept. Both boundaries are inclusive: a moment
    /// equal to notAfter compares as 0 and returns 0.
    /// </summary>
    public int CompareValidityAt(string when) {
      Asn1DateTime moment = new Asn1DateTime();
      if (!StringUtil.IsNullOrEmpty(when)) {
        string[] formats = new string[] { "yyyyMMddHHmmssZ", "dd-MMM-yyyy HH:mm:ss" };
        for (int i = 0; i < formats.Length; i++) {
          try { moment = (Asn1DateTime.ParseWithFormat(formats[i], when)); } catch (Exception) {
            continue;
          }
          break;
        }
      }
      // Appending "Z" makes the handle's date strings match the "...ssZ" parse format.
      Asn1DateTime notBefore = Asn1DateTime.ParseWithFormat("dd-MMM-yyyy HH:mm:ssZ", GetNotBefore() + "Z");
      Asn1DateTime notAfter = Asn1DateTime.ParseWithFormat("dd-MMM-yyyy HH:mm:ssZ", GetNotAfter() + "Z");
      if (moment.CompareTo(notBefore) < 0) {
        return -1;
      }
      if (moment.CompareTo(notAfter) > 0) {
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Subject DN, reversed when dnFormat is 1; without a handle the stored subject selector is
    /// returned instead.
    /// </summary>
    public string GetIdentifier() {
      if ((handle == null)) {
        return subject;
      }
      if ((dnFormat == 1)) {
        return handle.GetSubjectReversed();
      }
      return handle.GetSubjectDn();
    }

    public string GetSavedThumbprint() {
      return savedThumbprint;
    }

    /// <summary>
    /// Returns the issuer DN (not the subject), reversed when dnFormat is 1; MatchesCertificate
    /// compares it with another certificate's subject.
    /// </summary>
    public string GetDistinguishedName() {
      if (handle == null) {
        return "";
      }
      if (dnFormat == 1) {
        return handle.GetIssuerReversed();
      }
      return handle.GetIssuerDn();
    }

    /// <summary>
    /// Splits the reversed issuer DN on commas outside double quotes, drops empty pieces, reverses
    /// their order, trims them, and renames S= to ST= and E= to emailAddress=. For example,
    /// "CN=a,S=b,E=c" becomes "emailAddress=c,ST=b,CN=a". DNs with no comma are returned unchanged.
    /// </summary>
    public string NormalizeDn() {
      string dn = handle.GetIssuerReversed();
      if ((StringUtil.IsNullOrEmpty(dn) || (dn.Contains(",") == false))) {
        return dn;
      }
      bool quoted = false;
      System.Text.StringBuilder part = new System.Text.StringBuilder();
      ObjectList parts = new ObjectList();
      for (int i = 0; i < dn.Length; i++) {
        char c = dn[i];
        // Quote characters toggle the quoted state and are kept in the output, so a comma inside
        // quotes stays part of its piece.
        if ((quoted == true)) {
          if ((c == '"')) {
            quoted = false;
            part.Append(c);
          } else {
            part.Append(c);
          }
        } else if ((c == '"')) {
          quoted = true;
          part.Append(c);
        } else if ((c == ',')) {
          if ((part.Length > 0)) {
            parts.Add((part).ToString());
            part = new System.Text.StringBuilder();
          }
        } else {
          part.Append(c);
        }
      }
      if ((part.Length > 0)) {
        parts.Add((part).ToString());
      }
      System.Text.StringBuilder result = new System.Text.StringBuilder();
      for (int i = parts.Count - 1; i >= 0; i--) {
        string item = parts[i].ToString().Trim();
        if (!StringUtil.IsNullOrEmpty(item)) {
          if ((item.StartsWith("S=", StringComparison.Ordinal))) {
            item = "ST=" + StringUtil.SubstringFrom(item, 2);
          } else if ((item.StartsWith("E=", StringComparison.Ordinal))) {
            item = "emailAddress=" + StringUtil.SubstringFrom(item, 2);
          }
          result.Append(item);
          if ((i > 0)) {
            result.Append(",");
          }
        }
      }
      return (result).ToString();
    }

    /// <summary>
    /// Returns "" off Windows or without a session; otherwise the session resolves a name from the
    /// handle's id.
    /// </summary>
    public string GetRsaKeyName() {
      if (!ByteConstants.IsWindows() || session == null) {
        return "";
      }
      return session.ResolveName(handle.GetId());
    }

    public bool HasPrivateKey() {
      if ((session == null)) {
        return false;
      }
      return session.HasEntry(handle.GetId());
    }

    public string GetPemCertificate() {
      if (KeyCodec.DefaultIndex == 1) {
        return GetPemChainText();
      }
      return GetPemText();
    }

    public string GetBase64Data() {
      if (KeyCodec.DefaultIndex == 1) {
        return GetXmlKey();
      }
      return GetStoredData();
    }

    public string GetPemText() {
      if ((session == null)) {
        return "";
      }
      try {
        return session.GetHeaderValue(handle.GetId());
      } catch (System.Exception) {
        return "";
      }
    }

    public string GetStoredData() {
      if ((session == null)) {
        return "";
      }
      return session.EncodeText(subject, keyData);
    }

    public string GetPemChainText() {
      if ((session == null || !HasPrivateKey())) {
        return "";
      }
      return KeyCodec.ToXmlKeyString(this, true);
    }

    public string GetXmlKey() {
      if ((session == null)) {
        return "";
      }
      return KeyCodec.ToXmlKeyString(this, false);
    }

    /// <summary>
    /// Tries the session's status code first. If that is -1, it maps the public-key algorithm name:
    /// RSA 1, DSA 2, EC 3, EdDSA 4, any other non-empty name 255, and empty 0. The result,
    /// including 0, is cached; the no-session 0 is not cached.
    /// </summary>
    public int GetKeyAlgorithm() {
      if ((session == null)) {
        return 0;
      }
      if ((keyAlgorithm == -1)) {
        keyAlgorithm = session.GetStatusCode();
        if ((keyAlgorithm == -1)) {
          string oid = GetKeyAlgorithmOid();
          if ((oid == null || oid.Length == 0)) {
            keyAlgorithm = 0;
          } else if ((oid.Equals(RsaKeyName))) {
            keyAlgorithm = 1;
          } else if ((oid.Equals(DsaKeyName))) {
            keyAlgorithm = 2;
          } else if ((oid.Equals(EcKeyName))) {
            keyAlgorithm = 3;
          } else if ((oid.Equals(EdKeyName))) {
            keyAlgorithm = 4;
          } else {
            keyAlgorithm = 255;
          }
        }
      }
      return keyAlgorithm;
    }

    public string GetKeyAlgorithmOid() {
      if (handle == null) {
        return "";
      }
      return handle.GetPublicKeyAlgorithm();
    }

    /// <summary>
    /// Only allowed on new certificates; the key name is set on the handle.
    /// </summary>
    public void SetKeyContainer(string value) {

      if (!isNew) {
        throw new NativeException(202, "This property may not be set when a certificate is loaded.");
      }
      if (handle != null) {
        handle.SetKeyName(value);
      }
    }

    public int GetVersion() {
      if (handle == null) {
        return 0;
      }
      return handle.GetVersion();
    }

    public string GetSignatureAlgorithm() {
      if (handle == null) {
        return "";
      }
      return handle.GetSignatureAlgorithm();
    }

    public string GetSignatureHashName() {
      if (handle == null) {
        return "";
      }
      return handle.GetSignatureHash();
    }

    public string GetSerialNumber() {
      return handle.GetSerialNumber();
    }

    public string GetPublicKeyParameters() {
      return handle.GetPublicKeyParameters();
    }

    public string GetNotBeforeText() {
      return handle.GetNotBeforeText();
    }

    public string GetKeyUsageText() {
      return KeyCodec.FormatKeyUsageNames(GetKeyUsage());
    }

    public void SetKeyUsageText(string value) {
      if (!isNew) {
        throw new NativeException(202, "This property may not be set when a certificate is loaded.");
      }
      SetKeyUsage(KeyCodec.ParseKeyUsageNames(value));
    }

    public int GetKeyUsage() {
      byte[] data = GetExtensionValue("2.5.29.15");
      if ((data == null || data.Length == 0)) {
        return 0;
      }
      KeyUsageExtension extension = new KeyUsageExtension();
      extension.Decode(data);
      return ((StringUtil.ReadInt(extension.Value, 0, extension.Value.Length)) & 255);
    }

    /// <summary>
    /// A positive value is stored as a 2-byte keyUsage extension; zero or a negative value removes
    /// the first keyUsage entry instead, so SetKeyUsage(0) clears the extension.
    /// </summary>
    public void SetKeyUsage(int usage) {
      if (!isNew) {
        throw new NativeException(202, "This property may not be set when a certificate is loaded.");
      }
      if ((usage > 0)) {
        KeyUsageExtension extension = new KeyUsageExtension();
        extension.Value = StringUtil.IntToBytes(usage, 2);
        SetExtensionValue("2.5.29.15", extension.Encode());
        return;
      }
      if (extensions == null) {
        LoadExtensions();
      }
      if (extensions != null) {
        for (int i = 0; i < extensions.Count; i++) {
          Envelope extension = (Envelope)extensions[i];
          if (("2.5.29.15".Equals(extension.GetName()))) {
            extensions.RemoveAt(i);
            return;
          }
        }
      }
    }

    public string GetPublicKeyHash() {
      if (handle == null) {
        return "";
      }
      return handle.GetPublicKeyHash();
    }

    /// <summary>
    /// The private key comes from the session using the handle's id; without a session this returns
    /// null.
    /// </summary>
    public AsymmetricKeyHandle GetPrivateKey() {
      if (session == null) {
        return null;
      }
      return session.OpenChannel(handle.GetId());
    }

    /// <summary>
    /// Unlike GetPrivateKey, the public key is looked up by subject and keyData, so GetKeyBytes
    /// filling keyData changes the input here.
    /// </summary>
    public AsymmetricKey GetPublicKey() {
      if (session == null) {
        return null;
      }
      return session.OpenStream(subject, keyData);
    }

    /// <summary>
    /// Only RSA keys implement ISocketConnection; any other key type raises an error, so the
    /// modulus and exponent getters fail for non-RSA certificates.
    /// </summary>
    private ISocketConnection GetRsaKey() {
      AsymmetricKeyHandle key = GetPrivateKey();
      if (!(key is ISocketConnection)) {
        throw new NativeException(0, "Private key found with algorithm other than RSA.");
      }
      return (ISocketConnection)key;
    }

    public byte[] GetRsaModulus() {
      return GetRsaKey().GetConnection().ToByteArray();
    }

    public byte[] GetRsaExponent() {
      return GetRsaKey().GetEntries().ToByteArray();
    }

    public IntPtr GetNativeHandle() {
      if (session == null) {
        return IntPtr.Zero;
      }
      return session.GetHandle();
    }

    /// <summary>
    /// Ignored off Windows; on Windows a WindowsStore session is created if none exists before the
    /// native handle is attached.
    /// </summary>
    public void SetNativeHandle(IntPtr value) {
      if (ByteConstants.IsWindows()) {
        if ((session == null)) {
          session = new WindowsStore();
        }
        session.SetHandle(value);
      }
    }

    public string GetMd5Thumbprint() {
      return GetThumbprint("MD5");
    }

    public string GetSha1Thumbprint() {
      return GetThumbprint("SHA1");
    }

    public string GetSha256Thumbprint() {
      return GetThumbprint("SHA256");
    }

    /// <summary>
    /// Builds an SSH-style public-key blob and hashes it, returning colon-separated hex pairs. If
    /// the session has no public key, one is taken from a certificate rebuilt from the stored text.
    /// Only NativeException is swallowed, and any blob failure leaves the result "".
    /// </summary>
    public string GetThumbprint(string hashName) {
      string fingerprint = "";
      try {
        FrameBuffer blob = new FrameBuffer();
        AsymmetricKey key = GetPublicKey();
        if (key == null && GetStoredData().Length > 0) {
          Certificate2 stored = new Certificate2(StringUtil.ToRawBytes(GetStoredData()));
          key = stored.GetPublicKey();
        }
        if ((key != null)) {
          if ((GetKeyAlgorithm() == 1)) {
            IRecordSource rsaKey = (IRecordSource)key;
            if (rsaKey == null && GetStoredData().Length > 0) {
              Certificate2 storedRsa = new Certificate2(StringUtil.ToRawBytes(GetStoredData()));
              rsaKey = (IRecordSource)storedRsa.GetPublicKey();
            }
            if ((rsaKey != null)) {
              // RSA layout: the "ssh-rsa" name followed by the key's records value and entries
              // value, each written as a blob.
              blob.WriteString("ssh-rsa");
              blob.WriteBlob(rsaKey.GetRecords().ToByteArray());
              blob.WriteBlob(rsaKey.GetEntries().ToByteArray());
            }
          } else if ((GetKeyAlgorithm() == 2)) {
            IKeyedEntryProvider dsaKey = (IKeyedEntryProvider)key;
            if ((dsaKey != null)) {
              // DSA layout: "ssh-dss" followed by four values, each written as a blob.
              blob.WriteString("ssh-dss");
              blob.WriteBlob(dsaKey.GetFactories().GetReader().ToByteArray());
              blob.WriteBlob(dsaKey.GetFactories().GetWriter().ToByteArray());
              blob.WriteBlob(dsaKey.GetFactories().GetSeeker().ToByteArray());
              blob.WriteBlob(dsaKey.GetKeyedEntries().ToByteArray());
            }
          } else if ((GetKeyAlgorithm() == 3)) {
            IConnectionHandler ecKey = (IConnectionHandler)key;
            if ((ecKey != null)) {
              // The EC point coordinates are padded to the curve's field length so the encoded
              // point has fixed-width X and Y; the name is "ecdsa-sha2-" plus the registry curve
              // name.
              CurveParameters curve = new CurveParameters();
              curve.Curve = CurveRegistry.FindCurve(ecKey.GetStateHolder());
              curve.X = CurveParameters.Pad(CurveRegistry.ToUnsigned(ecKey.GetHandler().GetAffineXCoord()), curve.GetFieldLength());
              curve.Y = CurveParameters.Pad(CurveRegistry.ToUnsigned(ecKey.GetHandler().GetAffineYCoord()), curve.GetFieldLength());
              string curveName = CurveRegistry.GetName(curve.Curve);
              blob.WriteString("ecdsa-sha2-" + curveName);
              blob.WriteString(curveName);
              blob.WriteBytes(curve.Encode(false));
            }
          } else if ((GetKeyAlgorithm() == 4)) {
            EdPublicKey edKey = (EdPublicKey)key;
            if ((edKey != null)) {
              CurveParameters edCurve = new CurveParameters();
              edCurve.Curve = edKey.GetCurve().GetId();
              edCurve.PublicKey = edKey.GetKeyBytes();
              // Curve id 3 is written as ssh-ed25519; every other Ed curve id is written as
              // ssh-ed448.
              if ((edCurve.Curve == 3)) {
                blob.WriteString("ssh-ed25519");
              } else {
                blob.WriteString("ssh-ed448");
              }
              blob.WriteBytes(edCurve.PublicKey);
            }
          }
        }
        if ((blob.GetLength() > 0)) {
          byte[] encoded = blob.ToArray();
          int algorithm;
          // The hash name selects the code passed to StringUtil.Transform; names other than SHA1
          // and SHA256 (MD5, for example) take the last branch.
          if ((StringUtil.EqualsIgnoreCase(hashName, "SHA1"))) {
            algorithm = 7;
          } else if ((StringUtil.EqualsIgnoreCase(hashName, "SHA256"))) {
            algorithm = 15;
          } else {
            algorithm = 6;
          }
          // The digest is transformed into hex text and then emitted two characters at a time with
          // colons between pairs; for example, "ab12cd" becomes "ab:12:cd".
          byte[] hex = StringUtil.Transform(8, StringUtil.Transform(algorithm, encoded));
          int pos = 0;
          while (pos < hex.Length) {
            fingerprint += ((char)hex[pos++]).ToString();
            fingerprint += ((char)hex[pos++]).ToString();
            if (pos < hex.Length) {
              fingerprint += ":";
            }
          }
        }
      } catch (NativeException) {
      }
      return fingerprint;
    }

    public bool HasArchivedKey() {
      if (handle == null) {
        return false;
      }
      return handle.IsArchived();
    }

    public string GetEdPrivateKeyText() {
      if (GetKeyAlgorithm() == 4) {
        EdPrivateKey key = (EdPrivateKey)GetPrivateKey();
        if (key != null) {
          return key.ToText();
        }
      }
      return "";
    }

    /// <summary>
    /// Goes through GetExportArchive, which throws error 288 when no bundle can be built; an
    /// archive without certificate data gives "".
    /// </summary>
    public string GetSubjectOrganization() {
      CertificateBundle archive = this.GetExportArchive();
      if (archive.GetCertificateData() != null) {
        return archive.GetCertificateData().Content.Body.Names.Subject.Name.Organization.Value;
      }
      return "";
    }

    public string GetIssuerOrganization() {
      CertificateBundle archive = this.GetExportArchive();
      if (archive.GetCertificateData() != null) {
        return archive.GetCertificateData().Content.Body.Names.Issuer.Organization.Value;
      }
      return "";
    }

    /// <summary>
    /// Scans at most the first 5000 bytes. Any byte below 43 other than space, CR, LF and tab, or
    /// any byte above 122, marks the data as binary and it is returned unchanged. Otherwise every
    /// scanned byte lies in the ASCII range '+' to 'z', which covers the base64 alphabet and '=',
    /// so the data is base64-decoded.
    /// </summary>
    internal static byte[] TryDecodeText(byte[] data) {
      int limit = 5000;
      if (data.Length < 5000) {
        limit = data.Length;
      }
      for (int i = 0; i < limit; i++) {
        if ((((data[i] < 43) && (data[i] != 32) && (data[i] != 13) && (data[i] != 10) && (data[i] != 9) || (data[i] > 122)))) {
          return data;
        }
      }
      return StringUtil.DecodeBase64(data);
    }

    public void SetUseInternalApi(bool value) {
      useInternalApi = value;
    }

    /// <summary>
    /// Platforms without the native security API always report true, so setting the flag to false
    /// has no effect there.
    /// </summary>
    public bool ShouldUseInternalApi() {
      return useInternalApi || (!ByteConstants.HasNativeSecurityApi);
    }

    /// <summary>
    /// Store types 20 and 23 are the ones reported as smart card.
    /// </summary>
    public bool IsSmartCard() {
      return (storeType == 20 || storeType == 23);
    }

    /// <summary>
    /// True when this certificate's issuer DN equals the other certificate's subject DN and
    /// KeyCodec.VerifyCertificate accepts the pair of encodings; any exception counts as no match.
    /// </summary>
    public bool MatchesCertificate(Certificate2 other) {
      try {
        return (KeyCodec.DistinguishedNameEquals(GetDistinguishedName(), other.GetIdentifier()) && KeyCodec.VerifyCertificate(GetCertificateBytes(), other.GetCertificateBytes()));
      } catch (System.Exception) {
      }
      return false;
    }

    /// <summary>
    /// Compares the certificate with itself: issuer equals subject, and the encoding passes
    /// verification against itself.
    /// </summary>
    public bool MatchesSelf() {
      return MatchesCertificate(this);
    }

    /// <summary>
    /// Returns null when there is no encoding; otherwise the DER is parsed into a fresh
    /// CertificateInfo.
    /// </summary>
    public CertificateInfo ParseCertificateInfo() {
      byte[] encoded = GetCertificateBytes();
      if ((encoded == null || encoded.Length == 0)) {
        return null;
      }
      AsnParser parser = new AsnParser(encoded);
      CertificateInfo info = new CertificateInfo();
      info.Parse(parser);
      return info;
    }

    public override object Clone() {
      return this.MemberwiseClone();
    }

    /// <summary>
    /// Single-bit masks for one byte, from the high bit 128 down to 1.
    /// </summary>
    protected internal static int[] KeyUsageBits = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };

    /// <summary>
    /// Display names for the keyUsage bits, listed in bit order starting with Digital Signature.
    /// </summary>
    protected internal static string[] KeyUsageNames = new string[] { "Digital Signature", "Non-Repudiation", "Key Encipherment", "Data Encipherment", "Key Agreement", "Certificate Signing", "CRL Signing", "Encipher Only", "Decipher Only" };
  }
}
