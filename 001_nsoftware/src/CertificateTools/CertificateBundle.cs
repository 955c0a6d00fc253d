using System;
using System.Security.Cryptography;
using Asn1Support;

namespace CertificateTools {
  // Absent parsed certificate/key bundle, written from its callers (Certificate2, CertificateManager,
  // KeyCodec, ChainValidator, DtlsConnection; both naming dialects). It holds the entries one input
  // yields (a certificate, a key, a PKCS#12 archive or a P7B list), selects one by subject and hands
  // out its certificate and key for export and import.
  internal class CertificateBundle {
    private ObjectList entries = new ObjectList();
    private string subject = "";
    private byte[] rawData = BufferDefaults.Empty;
    private string encodedText = "";
    private System.Text.StringBuilder parseLog = new System.Text.StringBuilder();
    private int selectedIndex = -1;
    private int formatFlags = -1;

    // Out-of-range or unset selection falls back to the first entry; null only on an empty bundle.
    private BundleEntry CurrentEntry() {
      if (selectedIndex >= 0 && selectedIndex < entries.Count) return (BundleEntry)entries[selectedIndex];
      else if (entries.Count > 0) return (BundleEntry)entries[0];
      return null;
    }

    private BundleEntry EntryAt(int index) {
      return (BundleEntry)entries[index];
    }

    public BundleCertificate CurrentCertificate() {
      BundleEntry entry = CurrentEntry();
      if (entry == null) return null;
      else if (entry.Archive != null) return entry.Archive.Certificate;
      else if (entry.LinkedEntry != null) return entry.LinkedEntry.Certificate;
      else if (entry.CertBag != null) return entry.CertBag.Certificate;
      else if (entry.KeyBagSlot != null) return entry.KeyBagSlot.Certificate;
      else return entry.Certificate;
    }

    /// <summary>
    /// Null, empty or "*" clears the selection. With a single entry the match is made inside that
    /// entry's own certificate list; with several, the match picks the entry. A miss throws 271.
    /// </summary>
    public void SelectSubject(string value) {
      selectedIndex = -1;
      subject = value;
      if (value == null || value.Length == 0 || value.Equals("*") || entries.Count == 0) return;
      if (entries.Count == 1) {
        BundleEntry entry = EntryAt(0);
        if (entry.Archive != null) {
          BundleArchive archive = entry.Archive;
          int index = KeyCodec.FindCertificateIndex(archive.Certificates, value);
          if (index < 0) throw new NativeException(271, "No certificate in the store matches the given subject.");
          archive.Certificate = new BundleCertificate((RawCertificate)archive.Certificates[index]);
          // The key with the certificate's localKeyId replaces the archive key; a certificate
          // without an id keeps the current key.
          if (!StringUtil.IsNullOrEmpty((string)archive.CertificateIds[index])) archive.LoadKey((string)archive.CertificateIds[index]);
        }
        if (entry.CertBag != null) {
          BundleCertList bag = entry.CertBag;
          int index = KeyCodec.FindCertificateIndex(bag.Certificates, value);
          if (index < 0) throw new NativeException(271, "No certificate in the store matches the given subject.");
          bag.Certificate = new BundleCertificate((RawCertificate)bag.Certificates[index]);
        }
        return;
      }
      // One value per entry; key-only entries add null so that they keep their position.
      ObjectList candidates = new ObjectList();
      for (int i = 0; i < entries.Count; i++) {
        BundleEntry entry = EntryAt(i);
        if (entry.Archive != null) candidates.Add(entry.Archive.Certificate._CSh);
        else if (entry.LinkedEntry != null) candidates.Add(entry.LinkedEntry.Certificate._CSh);
        else if (entry.CertBag != null) candidates.Add(entry.CertBag.Certificate._CSh);
        else if (entry.Certificate != null) candidates.Add(entry.Certificate._CSh);
        else if (entry.KeyBagSlot != null && entry.KeyBagSlot.Certificate != null) candidates.Add(entry.KeyBagSlot.Certificate._CSh);
        else candidates.Add(null);
      }
      selectedIndex = KeyCodec.FindCertificateIndex(candidates, value);
      if (selectedIndex < 0) throw new NativeException(271, "No certificate in the store matches the given subject.");
    }

    public byte[] GetArchiveData() {
      if (CurrentEntry() != null && CurrentEntry().Archive != null) return CurrentEntry().Archive.EncodedData;
      else return BufferDefaults.Empty;
    }

    public byte[] GetCertificateBytes() {
      if (CurrentCertificate() != null) return CurrentCertificate().Encoded;
      else return BufferDefaults.Empty;
    }

    // The parsed form of the current certificate, or null.
    public RawCertificate GetCertificateData() {
      BundleCertificate certificate = CurrentCertificate();
      return certificate == null ? null : certificate._CSh;
    }

    public byte[] GetRawData() { return rawData; }
    public string GetEncodedText() { return encodedText; }
    public int GetStoreType() { return formatFlags; }
    public int GetBundleType() { return formatFlags; }
    public string GetLog() { return parseLog.ToString(); }
    public bool IsEmpty() { return entries.Count == 0; }
    public bool IsPkcs12() { return CurrentEntry() != null && CurrentEntry().Archive != null; }
    public bool HasLinkedEntry() { return CurrentEntry() != null && CurrentEntry().LinkedEntry != null; }
    public bool IsPem() { return CurrentEntry() != null && CurrentEntry().CertBag != null; }
    public bool IsDer() { return CurrentEntry() != null && CurrentEntry().Certificate != null; }
    public bool HasKeyContainer() { return CurrentEntry() != null && CurrentEntry().KeyContainer != null; }
    // A PKCS#11 token key (its private key stays on the token).
    public bool HasKeyBag() { return CurrentEntry() != null && CurrentEntry().KeyBagSlot != null; }
    public bool HasRsaKey() { return GetKey() != null && GetKey().IsRsa(); }
    public bool HasDsaKey() { return GetKey() != null && GetKey().IsDsa(); }
    public bool HasPrivateKey() { return GetKey() != null && GetKey().HasPrivateKey(); }
    public bool HasKey() { return HasPrivateKey(); }

    // Input bytes for the Windows import paths: the PFX as loaded, the raw P7B/PEM input and the
    // DER of the current certificate.
    public byte[] GetPkcs12Data() { return GetArchiveData(); }
    public byte[] GetPemData() { return GetRawData(); }
    public byte[] GetDerData() { return GetCertificateBytes(); }

    public RSAParameters ExportRsaPublic() {
      if (!HasRsaKey()) throw new NativeException(288, "Cannot export RSA key.");
      return GetKey().ExportRsaPublicParameters();
    }

    public RSAParameters ExportRsaPrivate() {
      if (!HasRsaKey()) throw new NativeException(288, "Cannot export RSA key.");
      return GetKey().ExportRsaPrivateParameters();
    }

    public DSAParameters ExportDsaPublic() {
      if (!HasDsaKey()) throw new NativeException(288, "Cannot export DSA key.");
      return GetKey().ExportDsaPublicParameters();
    }

    public DSAParameters ExportDsaPrivate() {
      if (!HasDsaKey()) throw new NativeException(288, "Cannot export DSA key.");
      return GetKey().ExportDsaPrivateParameters();
    }

    /// <summary>
    /// Key precedence for the current entry: an explicit key, then the archive key, then the
    /// linked key, then the public key of the P7B or plain certificate.
    /// </summary>
    public KeyStore GetKey() {
      BundleEntry entry = CurrentEntry();
      if (entry == null) return null;
      if (entry.KeyContainer != null) return entry.KeyContainer;
      if (entry.Archive != null) return entry.Archive.GetKeyContainer();
      if (entry.LinkedEntry != null) return entry.LinkedEntry.KeyContainer;
      if (entry.CertBag != null) return entry.CertBag.Certificate.Key;
      if (entry.Certificate != null) return entry.Certificate.Key;
      if (entry.KeyBagSlot != null) return entry.KeyBagSlot.Key;
      return null;
    }

    public KeyStore GetPrivateKey() { return GetKey(); }
    public BundleCertificate GetContainer() { return CurrentCertificate(); }

    public void Reset() {
      entries.Clear();
      subject = "";
      rawData = BufferDefaults.Empty;
      encodedText = "";
      parseLog.Length = 0;
      // The format code keeps the value from the last load.
      selectedIndex = -1;
    }

    public void Load(string path) {
      Load(StringUtil.ToBytes(path), true, "");
    }

    /// <summary>
    /// allowFile lets short printable input name a file; then the name is kept as text and the
    /// file contents become the raw data.
    /// </summary>
    public void Load(byte[] data, bool allowFile, string password) {
      int[] format = new int[1];
      bool[] fromFile = new bool[1];
      KeyCodec.ParseInput(this, data, allowFile, password, parseLog, fromFile, format);
      formatFlags = format[0];
      if (fromFile[0]) {
        encodedText = StringUtil.BytesToString(data);
        rawData = KeyCodec.ReadFileBytes(encodedText);
      } else rawData = data;
    }

    public void AddEntry(BundleEntry entry) {
      entries.Add(entry);
    }

    public void AddKey(KeyStore key) {
      BundleEntry entry = new BundleEntry();
      entry.KeyContainer = key;
      entries.Add(entry);
    }

    // Removes the first key entry with that name; an unknown name is ignored.
    public void RemoveKey(string name) {
      for (int i = 0; i < entries.Count; i++) {
        BundleEntry entry = EntryAt(i);
        if (entry.KeyContainer != null && entry.KeyContainer.GetKeyName().Equals(name)) {
          entries.RemoveAt(i);
          return;
        }
      }
    }

    public void ClearKeys() {
      for (int i = entries.Count - 1; i >= 0; i--) {
        if (EntryAt(i).KeyContainer != null) entries.RemoveAt(i);
      }
    }

    public KeyStore FindKey(string name) {
      for (int i = 0; i < entries.Count; i++) {
        BundleEntry entry = EntryAt(i);
        if (entry.KeyContainer != null && entry.KeyContainer.GetKeyName().Equals(name)) return entry.KeyContainer;
      }
      return null;
    }

    /// <summary>
    /// Every certificate of every entry: archives and P7B lists give all theirs, not only the
    /// selected one. A key-only entry gives the PEM certificates of its "JWK-CertChain" property.
    /// </summary>
    public ObjectList GetCertificates() {
      ObjectList result = new ObjectList();
      for (int i = 0; i < entries.Count; i++) {
        BundleEntry entry = EntryAt(i);
        if (entry.Archive != null) {
          for (int j = 0; j < entry.Archive.Certificates.Count; j++) result.Add(new CertificateEntry(BundleCertificate.Encode((RawCertificate)entry.Archive.Certificates[j])));
        } else if (entry.CertBag != null) {
          for (int j = 0; j < entry.CertBag.Certificates.Count; j++) result.Add(new CertificateEntry(BundleCertificate.Encode((RawCertificate)entry.CertBag.Certificates[j])));
        } else if (entry.Certificate != null) result.Add(new CertificateEntry(entry.Certificate.Encoded));
        else if (entry.LinkedEntry != null) result.Add(new CertificateEntry(entry.LinkedEntry.Certificate.Encoded));
        else if (entry.KeyBagSlot != null && entry.KeyBagSlot.Certificate != null) result.Add(new CertificateEntry(entry.KeyBagSlot.Certificate.Encoded));
        else if (entry.KeyContainer != null && entry.KeyContainer.Properties.ContainsKey("JWK-CertChain")) {
          string[] chain = (string[])entry.KeyContainer.Properties["JWK-CertChain"];
          for (int j = 0; j < chain.Length; j++) result.Add(new CertificateEntry(StringUtil.FromPem(StringUtil.ToBytes(chain[j]), "CERTIFICATE")));
        }
      }
      return result;
    }

    public ObjectList GetEntries() { return GetCertificates(); }

    // Without a key matched by localKeyId, the first key of the archive is taken.
    public void AllowAnyKey() {
      if (IsPkcs12()) CurrentEntry().Archive.AttachFallbackKey();
    }

    /// <summary>
    /// Pairs each private key entry with every plain certificate entry holding its public key; the
    /// paired entries move to the front. True when a pair was made.
    /// </summary>
    public bool LinkChainedKeys() {
      System.Collections.Generic.List<int> linked = new System.Collections.Generic.List<int>();
      for (int i = 0; i < entries.Count; i++) {
        if (EntryAt(i).KeyContainer != null && EntryAt(i).KeyContainer.HasPrivateKey()) {
          KeyStore publicKey = EntryAt(i).KeyContainer.Clone();
          for (int j = 0; j < entries.Count; j++) {
            if (EntryAt(j).Certificate != null && EntryAt(j).Certificate.Key != null && EntryAt(j).Certificate.Key.KeyEquals(publicKey)) {
              BundleLink link = new BundleLink();
              link.KeyContainer = EntryAt(i).KeyContainer;
              link.Certificate = EntryAt(j).Certificate;
              EntryAt(j).LinkedEntry = link;
              EntryAt(j).Certificate = null;
              linked.Add(j);
            }
          }
        }
      }
      for (int i = linked.Count - 1; i >= 0; i--) {
        int index = linked[i];
        for (int j = i + 1; j < linked.Count; j++) if (linked[j] > linked[i]) index++;
        BundleEntry entry = EntryAt(index);
        entries.RemoveAt(index);
        entries.Insert(0, entry);
      }
      return linked.Count > 0;
    }

    // Names of the other dialect (KeyCodec.ExportCertificate, ChainValidator).
    public bool _ojC() { return IsEmpty(); }
    public bool _tGb() { return HasKeyBag(); }
    public bool _z4() { return IsPkcs12(); }
    public BundleCertificate _JYA() { return CurrentCertificate(); }
    public KeyStore _6TE() { return GetKey(); }
    public byte[] _2si() { return GetCertificateBytes(); }
    public bool _7hH() { return HasKeyContainer(); }
    public bool _p3g() { return HasPrivateKey(); }
    public bool _HKD() { return IsDer(); }
    public bool _J2d() { return IsPem(); }
    public byte[] _WQb() { return GetRawData(); }
    public bool _Ooe() { return HasRsaKey(); }
    public RSAParameters _M3e() { return ExportRsaPrivate(); }
    public RSAParameters _4Pg() { return ExportRsaPublic(); }
    public bool _kFh() { return HasDsaKey(); }
    public DSAParameters _hJG() { return ExportDsaPrivate(); }
    public DSAParameters _ThH() { return ExportDsaPublic(); }
    public ObjectList _2ee() { return GetCertificates(); }
  }

  // One input item: exactly one of the slots is set.
  internal class BundleEntry {
    public KeyStore KeyContainer;
    public byte[] ExtraBytes = BufferDefaults.Empty;
    public BundleCertificate Certificate;
    public BundleArchive Archive;
    public BundleLink LinkedEntry;
    public BundleCertList CertBag;
    public BundleKeyBag KeyBagSlot;
  }

  internal class BundleLink {
    public BundleCertificate Certificate;
    public KeyStore KeyContainer;
  }

  // Key container name a certificate's key is kept under (the PKCS#12 key bag's friendly name).
  internal class BundleKeyInfo {
    public string ContainerName = "";
  }

  /// <summary>
  /// A certificate of the bundle: its DER, its parsed form (_CSh, whose _JoI is the certificate
  /// structure) and its public key.
  /// </summary>
  internal class BundleCertificate {
    public byte[] Encoded;
    public RawCertificate _CSh;
    public KeyStore Key;
    public BundleKeyInfo KeyInfo = new BundleKeyInfo();

    public BundleCertificate(byte[] der) {
      Encoded = der;
      // Strict X.509 check first, so other DER (a PFX, a P7B) is not taken for a certificate.
      Org.BouncyCastle.Asn1.X509.X509CertificateStructure structure = Org.BouncyCastle.Asn1.X509.X509CertificateStructure.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(der));
      _CSh = new RawCertificate();
      _CSh.Decode(der);
      try {
        KeyStore key = new KeyStore();
        KeyCodec.ImportPublicKeyPem(key, StringUtil.BytesToString(StringUtil.ToPem(structure.SubjectPublicKeyInfo.GetEncoded(), "PUBLIC KEY")));
        Key = key;
      } catch (NativeException) {
        // A key algorithm the key store does not know leaves the certificate with an empty key.
        Key = new KeyStore();
      }
    }

    public BundleCertificate(RawCertificate certificate) : this(Encode(certificate)) {
    }

    public string GetName() { return KeyInfo.ContainerName; }

    internal static byte[] Encode(RawCertificate certificate) {
      return certificate.Certificate.Encode();
    }
  }

  /// <summary>
  /// A PKCS#12 archive: its certificates with their localKeyIds, read by the store's PFX parser,
  /// and the key of the selected certificate.
  /// </summary>
  internal class BundleArchive {
    public BundleCertificate Certificate;
    public ObjectList Certificates = new ObjectList();
    public ObjectList CertificateIds = new ObjectList();
    public byte[] EncodedData = BufferDefaults.Empty;
    public KeyStore KeyContainer;
    private Pkcs12Store store;

    /// <summary>
    /// The first certificate becomes the current one, and an archive without certificates throws.
    /// The key is that of the first certificate whose id has a key; without one KeyContainer stays
    /// null until AttachFallbackKey.
    /// </summary>
    public void ParseArchive(byte[] data, string password) {
      if (data == null || data.Length == 0) return;
      if (!StringUtil.IsBinary(data)) data = StringUtil.Decode(1, data);
      store = new Pkcs12Store(false);
      store.Load(3, data, password);
      for (int i = 0; i < store.Certificates.Count; i++) {
        CertificateRecord record = (CertificateRecord)store.Certificates[i];
        Certificates.Add(record.Certificate);
        CertificateIds.Add(record.LocalKeyId);
      }
      EncodedData = data;
      if (Certificates.Count == 0) throw new NativeException(271, "Cannot open certificate store: no certificate in the PFX data.");
      Certificate = new BundleCertificate((RawCertificate)Certificates[0]);
      for (int i = 0; i < CertificateIds.Count; i++) {
        if (store.ContainsAlias((string)CertificateIds[i])) {
          LoadKey((string)CertificateIds[i]);
          if (KeyContainer != null) return;
        }
      }
    }

    public void LoadKey(string localKeyId) {
      if (!store.ContainsAlias(localKeyId)) return;
      // A key of an algorithm the PFX reader does not convert comes back empty and is not loaded.
      string pem = store.GetPrivateKeyPem(localKeyId);
      if (StringUtil.IsNullOrEmpty(pem)) return;
      KeyStore key = new KeyStore();
      KeyCodec.ImportPrivateKeyPem(key, pem);
      KeyContainer = key;
      if (Certificate != null) Certificate.KeyInfo.ContainerName = store.GetFriendlyName(localKeyId);
    }

    public void AttachFallbackKey() {
      if (KeyContainer == null) {
        store.UseFirstKeyFallback = true;
        LoadKey("");
      }
    }

    public KeyStore GetKeyContainer() {
      if (KeyContainer != null) return KeyContainer;
      if (Certificate != null) return Certificate.Key;
      return null;
    }
  }

  /// <summary>
  /// A PKCS#11 token key as its "SECURITY KEY" block (KeyPemWriter) describes it: the attributes become
  /// the key's properties (PKCS11_DLL_PATH, PKCS11_SLOT_ID, key handles…), the data is the certificate
  /// (or the public key) whose label the PKCS11_PUBLIC_KEY_PEM header keeps.
  /// </summary>
  internal class BundleKeyBag {
    public BundleCertificate Certificate;
    public KeyStore Key;

    public void Load(System.Collections.Hashtable headers, byte[] body) {
      string label = "";
      System.Collections.Hashtable attributes = new System.Collections.Hashtable();
      if (headers != null) {
        foreach (System.Collections.DictionaryEntry header in headers) {
          string name = (string)header.Key;
          string value = (string)header.Value;
          if (name.Equals(KeyPemWriter.PublicKeyPemName)) {
            label = value.StartsWith("pem,", StringComparison.Ordinal) ? value.Substring(4) : "";
          } else {
            attributes[name] = KeyPemWriter.DecodeValue(value);
          }
        }
      }
      if (label.Equals("CERTIFICATE")) {
        Certificate = new BundleCertificate(body);
        Key = Certificate.Key;
      } else {
        Key = new KeyStore();
        if (label.Length > 0) KeyCodec.ImportPublicKeyPem(Key, StringUtil.BytesToString(StringUtil.ToPem(body, label)));
      }
      if (label.Length > 0) attributes[KeyPemWriter.PublicKeyPemName] = StringUtil.BytesToString(StringUtil.ToPem(body, label));
      foreach (System.Collections.DictionaryEntry attribute in attributes) Key.Properties[attribute.Key] = attribute.Value;
    }
  }

  // A P7B certificate list (PKCS#7 signed data, certificates only).
  internal class BundleCertList {
    public BundleCertificate Certificate;
    public ObjectList Certificates = new ObjectList();

    public void Load(byte[] data) {
      Org.BouncyCastle.Asn1.Cms.ContentInfo message = Org.BouncyCastle.Asn1.Cms.ContentInfo.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(data));
      if (!Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.SignedData.Equals(message.ContentType)) {
        throw new NativeException(271, "Blob is not a correct PKCS7 structure.");
      }
      Org.BouncyCastle.Asn1.Cms.SignedData signedData = Org.BouncyCastle.Asn1.Cms.SignedData.GetInstance(message.Content);
      if (signedData.Certificates != null) {
        foreach (Org.BouncyCastle.Asn1.Asn1Encodable item in signedData.Certificates) {
          RawCertificate certificate = new RawCertificate();
          certificate.Decode(item.GetEncoded());
          Certificates.Add(certificate);
        }
      }
      if (Certificates.Count == 0) throw new NativeException(271, "Cannot open certificate store: no certificate in the P7B data.");
      Certificate = new BundleCertificate((RawCertificate)Certificates[0]);
    }
  }
}
