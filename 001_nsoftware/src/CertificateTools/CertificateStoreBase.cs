using System;
using System.Collections;
using System.Globalization;
using Asn1Support;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace CertificateTools {
  /// <summary>
  /// Absent store session over key and certificate data (PEM, DER, SSH, PPK, XML, JWK…: the store
  /// types from 6 up), written from its callers; base of the PFX and P7B stores. It loads the data
  /// into a certificate bundle, keeps the certificate list and the selected key, and answers subject,
  /// serial and thumbprint lookups.
  /// </summary>
  internal class CertificateStoreBase : ByteConstants, IProtocolSession {
    public const int UnsupportedErrorCode = ErrorNotSupported;
    public const int NotImplementedErrorCode = ErrorNotAvailable;
    protected internal string ProviderName = "";
    protected internal KeyStore Key; // key of the current certificate
    protected internal int StoreType;
    private CertificateBundle archive;
    protected internal ObjectList Certificates = new ObjectList(); // CertificateRecord
    private CertificateRecord generated; // certificate made for a bare key
    protected internal string SelectedName = "";
    protected internal byte[] StoreData = Empty;
    protected internal string Password = "";
    protected internal byte[] PublicKey = Empty; // public key of a key-only store
    protected internal Hashtable Attributes = new Hashtable();

    protected internal CertificateStoreBase() : base(new Object()) {
    }

    public virtual byte[] GetRawData() {
      return StoreData;
    }

    public virtual void Load(int storeType, byte[] data, string password) {
      Password = password;
      StoreType = storeType;
      // StoreData keeps the input as given (a file name for the file types).
      StoreData = StringUtil.CopyBytes(data);
      LoadStore(storeType, data);
    }

    private void LoadStore(int storeType, byte[] data) {
      // Empty input leaves the store empty without an error.
      if (data == null || data.Length == 0) {
        return;
      }
      archive = new CertificateBundle();
      archive.Load(data, KeyCodec.IsStringTag(storeType), Password);
      // Nothing loaded: a wrong password is reported as such (280), anything else as 271.
      if (archive.GetKey() == null) {
        if (archive.GetLog().IndexOf(KeyCodec.PasswordErrorMessage, StringComparison.Ordinal) >= 0) {
          throw new NativeException(280, KeyCodec.PasswordErrorMessage);
        }
        throw new NativeException(271, "The certificate store could not be opened: Invalid certificate data");
      }
      ObjectList list = archive.GetCertificates();
      for (int i = 0; i < list.Count; i++) {
        CertificateRecord record = new CertificateRecord();
        record.Certificate = ToRawCertificate(((CertificateEntry)list[i]).GetData());
        Certificates.Add(record);
      }
      Key = archive.GetKey();
      Attributes = Key.Properties;
      // A key without a certificate keeps its public key, which the lookups then report.
      if (archive.CurrentCertificate() == null) {
        PublicKey = Key.GetPublicKeyPemBody();
        if (PublicKey.Length == 0) {
          string pem = KeyCodec.ExportPkcs8Unprotected(Key);
          pem = pem.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
          PublicKey = StringUtil.ToBytes(pem);
        }
      }
      // A bare private key gets a generated self-signed certificate, so that subject lookups have
      // something to select; any subject query matches it.
      if (Certificates.Count == 0 && Key.HasPrivateKey()) {
        CertificateRecord record = new CertificateRecord();
        record.Certificate = ToRawCertificate(KeyCodec.CreateSelfSignedCertificate(Key, "CN=pem_key_" + Guid.NewGuid().ToString("N")).Encode());
        Certificates.Add(record);
        generated = record;
      }
    }

    private static RawCertificate ToRawCertificate(byte[] der) {
      RawCertificate certificate = new RawCertificate();
      certificate.Decode(der);
      return certificate;
    }

    public Hashtable GetProperties() {
      return Attributes;
    }

    public virtual CertificateHandle OpenFile(string thumbprint) {
      return SelectCertificate("", "", "", null, thumbprint);
    }

    public virtual CertificateHandle CreateEntry(string issuer, string serialNumber) {
      return SelectCertificate(issuer, serialNumber, "", null, null);
    }

    public virtual CertificateHandle WriteFile(string subject, byte[] encoded) {
      return SelectCertificate("", "", subject, encoded, null);
    }

    /// <summary>
    /// Selects by thumbprint (MD5, SHA-1 or SHA-256 by hex length), else by issuer and serial
    /// number, else by subject: "*" or a generated certificate takes the first, a full match stops,
    /// a partial match is kept, and a certificate equal to the given data wins.
    /// </summary>
    protected internal virtual CertificateHandle SelectCertificate(string issuer, string serial, string subject, byte[] encoded, string thumbprint) {
      CertificateRecord selected = null;
      if (thumbprint != null) {
        thumbprint = thumbprint.ToLower(CultureInfo.InvariantCulture);
      }
      byte[] certificateData = KeyCodec.ExtractPrivateKeyBytes(encoded);
      for (int i = 0; i < Certificates.Count; i++) {
        CertificateRecord record = (CertificateRecord)Certificates[i];
        if (thumbprint != null && thumbprint.Length > 0) {
          string algorithm = thumbprint.Length == 32 ? "MD5" : thumbprint.Length == 40 ? "SHA1" : thumbprint.Length == 64 ? "SHA256" : null;
          if (algorithm == null) {
            throw new NativeException(272, "Unsupported thumbprint hash algorithm.");
          }
          if (KeyCodec.ComputeKeyDigest(algorithm, GetEncoded(record.Certificate)).Equals(thumbprint)) {
            selected = record;
            break;
          }
        } else if (issuer.Length > 0 && serial.Length > 0) {
          // No break: the last matching certificate wins.
          if (GetIssuer(record.Certificate).Equals(issuer) && GetSerialNumber(record.Certificate).ToUpper(CultureInfo.InvariantCulture).Equals(serial.ToUpper(CultureInfo.InvariantCulture))) {
            selected = record;
          }
        } else {
          string certificateSubject = GetSubject(record.Certificate);
          if (subject.Equals("*") || record == generated) {
            selected = record;
            break;
          }
          if (StringUtil.EqualsIgnoreCase(certificateSubject, subject) || StringUtil.EqualsIgnoreCase(KeyCodec.NormalizeDistinguishedName(certificateSubject), KeyCodec.NormalizeDistinguishedName(subject))) {
            selected = record;
            break;
          }
          if (selected == null) {
            if (certificateSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) > -1 ||
                KeyCodec.NormalizeDistinguishedName(certificateSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(KeyCodec.NormalizeDistinguishedName(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) > -1) {
              selected = record;
            }
          }
          if (StringUtil.BytesEqual(certificateData, GetEncoded(record.Certificate))) {
            selected = record;
          }
        }
      }

      CertificateHandle result = new CertificateHandle();
      // A key-only store reports its key, matched or not; the thumbprints are those of the key.
      if (PublicKey != null && PublicKey.Length > 0) {
        result.SetEncoded(PublicKey);
        result.SetPublicKeyAlgorithm(Key.KeyType == 1 ? Certificate2.RsaKeyName : Key.KeyType == 2 ? Certificate2.DsaKeyName : Key.KeyType == 3 ? Certificate2.EcKeyName : Key.KeyType == 4 ? Certificate2.EdKeyName : "");
        byte[] keyDer = StringUtil.Base64Decode(PublicKey);
        result.SetThumbprintMD5(KeyCodec.ComputeKeyDigest("MD5", keyDer));
        result.SetThumbprintSHA1(KeyCodec.ComputeKeyDigest("SHA1", keyDer));
        result.SetThumbprintSHA256(KeyCodec.ComputeKeyDigest("SHA256", keyDer));
        result.SetKeySize(Key.KeySizeInBits());
        if (Attributes.ContainsKey("JWK-NotBefore")) {
          result.SetEffectiveDate((string)Attributes["JWK-NotBefore"]);
        }
        if (Attributes.ContainsKey("JWK-NotAfter")) {
          result.SetExpirationDate((string)Attributes["JWK-NotAfter"]);
        }
      } else if (selected != null) {
        SelectedName = GetSubject(selected.Certificate);
        // The bundle moves to the same certificate, so later key calls refer to its key.
        if (archive != null && selected != generated) {
          archive.SelectSubject(SelectedName);
          Key = archive.GetKey();
          Attributes = Key.Properties;
        }
        FillHandle(result, selected);
      } else {
        throw new NativeException(272, "Cannot find specified certificate.");
      }
      return result;
    }

    private void FillHandle(CertificateHandle handle, CertificateRecord record) {
      byte[] der = GetEncoded(record.Certificate);
      X509CertificateStructure structure = Parse(der);
      handle.SetEncoded(der);
      handle.SetEffectiveDate(Asn1DateTime.FormatDate(structure.StartDate.ToDateTime().ToLocalTime(), "dd-MMM-yyyy HH:mm:ss"));
      handle.SetExpirationDate(Asn1DateTime.FormatDate(structure.EndDate.ToDateTime().ToLocalTime(), "dd-MMM-yyyy HH:mm:ss"));
      ObjectList extensions = new ObjectList();
      X509Extensions certificateExtensions = structure.TbsCertificate.Extensions;
      if (certificateExtensions != null) {
        foreach (DerObjectIdentifier oid in certificateExtensions.ExtensionOids) {
          X509Extension extension = certificateExtensions.GetExtension(oid);
          extensions.Add(new Envelope(oid.Id, extension.Value.GetOctets(), extension.IsCritical));
        }
      }
      handle.SetExtensions(extensions);
      handle.SetIssuer(GetIssuer(record.Certificate));
      handle.SetIssuerRaw(KeyCodec.EncodeBase64Bytes(structure.Issuer.GetEncoded(), true));
      handle.SetSubject(GetSubject(record.Certificate));
      handle.SetSubjectRaw(KeyCodec.EncodeBase64Bytes(structure.Subject.GetEncoded(), true));
      handle.SetDisplayName(record.FriendlyName.Length > 0 ? record.FriendlyName : GetSubject(record.Certificate));
      handle.SetPublicKeyAlgorithm(GetKeyAlgorithmName(structure.SubjectPublicKeyInfo.Algorithm.Algorithm.Id));
      handle.SetKeySize(GetKeyLength(structure));
      handle.SetSerialNumber(GetSerialNumber(record.Certificate));
      handle.SetSignatureAlgorithm(KeyCodec.GetSignatureAlgorithmName(structure.SignatureAlgorithm.Algorithm.Id));
      handle.SetThumbprintMD5(KeyCodec.ComputeKeyDigest("MD5", der));
      handle.SetThumbprintSHA1(KeyCodec.ComputeKeyDigest("SHA1", der));
      handle.SetThumbprintSHA256(KeyCodec.ComputeKeyDigest("SHA256", der));
      handle.SetVersion("V" + structure.Version);
      // The handle's id (GetId: this slot, else the subject) is how Certificate2 asks the store for the
      // key again (OpenChannel, HasEntry, ResolveName = GetAsymmetricKey/ContainsAlias/GetFriendlyName by
      // localKeyId), so it carries the certificate's localKeyId; the friendly name is the display name.
      handle.SetFriendlyName(record.LocalKeyId);
    }

    private static X509CertificateStructure Parse(byte[] der) {
      return X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(der));
    }

    private static string GetKeyAlgorithmName(string oid) {
      if (oid.Equals("1.2.840.113549.1.1.1") || oid.Equals("1.2.840.113549.1.1.10")) return Certificate2.RsaKeyName;
      if (oid.Equals("1.2.840.10040.4.1")) return Certificate2.DsaKeyName;
      if (oid.Equals("1.2.840.10045.2.1")) return Certificate2.EcKeyName;
      if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")) return Certificate2.EdKeyName;
      return oid;
    }

    private static int GetKeyLength(X509CertificateStructure structure) {
      try {
        KeyStore key = new KeyStore();
        KeyCodec.ImportPublicKeyPem(key, StringUtil.BytesToString(StringUtil.ToPem(structure.SubjectPublicKeyInfo.GetEncoded(), "PUBLIC KEY")));
        return key.KeySizeInBits();
      } catch (NativeException) {
        return 0;
      }
    }

    protected internal byte[] GetEncoded(RawCertificate certificate) {
      return StringUtil.CopyBytes(certificate.Certificate.Encode());
    }

    // Distinguished-name text ("CN=a, O=b"), as the bundle matches subjects.
    protected internal string GetSubject(RawCertificate certificate) {
      return KeyCodec.EncodeBase64Compact(certificate.Certificate.TbsCertificate.Subject.NameValue);
    }

    protected internal string GetIssuer(RawCertificate certificate) {
      return KeyCodec.EncodeBase64Compact(certificate.Certificate.TbsCertificate.Issuer.NameValue);
    }

    // Two hex digits per raw byte, so 00 0A gives "000A".
    protected internal string GetSerialNumber(RawCertificate certificate) {
      byte[] raw = Parse(GetEncoded(certificate)).SerialNumber.Value.ToByteArray();
      return StringUtil.ToHex(raw).ToUpper(CultureInfo.InvariantCulture);
    }

    // The certificate's public key as PEM text.
    protected internal string GetAlias(RawCertificate certificate) {
      return StringUtil.BytesToString(StringUtil.ToPem(Parse(GetEncoded(certificate)).SubjectPublicKeyInfo.GetEncoded(), "PUBLIC KEY"));
    }

    protected internal AsymmetricKey GetPublicKey(RawCertificate certificate) {
      if (certificate == null) return null;
      return KeyCodec.ImportPublicKey(certificate.Certificate.TbsCertificate.SubjectPublicKeyInfo);
    }

    /// <summary>
    /// The public key PEM of the certificate matching the subject (or the given data), else of
    /// the loaded key; PEM of nothing when neither exists.
    /// </summary>
    public virtual string FindAliasFor(string subject, byte[] encoded) {
      CertificateRecord selected = FindByName(subject, encoded);
      if (selected != null) {
        return GetAlias(selected.Certificate);
      }
      if (Key != null) {
        return KeyCodec.ExportPkcs8Unprotected(Key);
      }
      return StringUtil.BytesToString(StringUtil.ToPem(Empty, "PUBLIC KEY"));
    }

    // "*" takes the last, a full subject match the last such, a partial match the first; equal data wins.
    private CertificateRecord FindByName(string name, byte[] encoded) {
      CertificateRecord selected = null;
      byte[] certificateData = KeyCodec.ExtractPrivateKeyBytes(encoded);
      for (int i = 0; i < Certificates.Count; i++) {
        CertificateRecord record = (CertificateRecord)Certificates[i];
        string subject = GetSubject(record.Certificate);
        if (name.Equals("*")) {
          selected = record;
        } else if (subject.Equals(name)) {
          selected = record;
        } else if (selected == null && subject.IndexOf(name, StringComparison.Ordinal) > -1) {
          selected = record;
        }
        if (StringUtil.BytesEqual(certificateData, GetEncoded(record.Certificate))) {
          selected = record;
        }
      }
      return selected;
    }

    /// <summary>
    /// A loaded key comes first; the certificates are searched only without one.
    /// </summary>
    public virtual AsymmetricKey FindCertificate(string subject, byte[] encoded) {
      if (Key != null) {
        return KeyCodec.ImportPublicKey(KeyCodec.LoadPublicKey(Key));
      }
      CertificateRecord selected = FindByName(subject, encoded);
      return selected != null ? GetPublicKey(selected.Certificate) : null;
    }

    public virtual string GetPrivateKeyPem(string localKeyId) {
      // Types 20 and 23 keep the key on a PKCS#11 token and cannot export it.
      if (StoreType == 20 || StoreType == 23) {
        throw new NativeException(288, "PKCS#11 private key cannot be exported");
      }
      try {
        if (Key == null || !Key.HasPrivateKey()) return null;
        return KeyCodec.ExportPkcs8(Key);
      } catch (Exception) {
      }
      return null;
    }

    public virtual bool ContainsAlias(string localKeyId) {
      // A token key (types 20 and 23) has a private key when its private key handle is set; a
      // missing attribute counts as none.
      if (StoreType == 20 || StoreType == 23) {
        return Attributes[PrivateKeyHandleName] is ulong && (ulong)Attributes[PrivateKeyHandleName] != 0;
      }
      return Key != null && Key.HasPrivateKey();
    }

    private const string PrivateKeyHandleName = "PKCS11_PRIVATE_KEY_HANDLE";

    public virtual string GetFriendlyName(string localKeyId) {
      return "";
    }

    /// <summary>
    /// -1 with certificates but no key, 0 for an empty store, else the key type.
    /// </summary>
    public virtual int GetKeyAlgorithmType() {
      if (Key == null) {
        return Certificates.Count > 0 ? -1 : 0;
      }
      return Key.KeyType;
    }

    public virtual AsymmetricKeyHandle GetAsymmetricKey(string localKeyId) {
      if (Key != null && Key.HasPrivateKey()) {
        return KeyCodec.CreateAsymmetricKey(Key, ProviderName).GetHandle();
      }
      return null;
    }

    /// <summary>
    /// The selected certificate (the one with that subject, else the first) followed by the issuers
    /// found in the store, each verified by signature.
    /// </summary>
    public Certificate2[] ListEntries(string subject) {
      ObjectList chain = new ObjectList();
      RawCertificate start = null;
      for (int i = 0; i < Certificates.Count; i++) {
        RawCertificate certificate = ((CertificateRecord)Certificates[i]).Certificate;
        if (GetSubject(certificate).Equals(subject)) {
          start = certificate;
        }
      }
      if (start == null && Certificates.Count > 0) {
        start = ((CertificateRecord)Certificates[0]).Certificate;
      }
      if (start != null) {
        chain.Add(new Certificate2(StringUtil.ToPem(GetEncoded(start), "CERTIFICATE")));
        AddIssuers(start, chain);
      }
      return KeyCodec.ToCertificateArray(chain);
    }

    // A self-issued certificate ends the walk; a same-named issuer must also verify the signature.
    private void AddIssuers(RawCertificate certificate, ObjectList chain) {
      string subject = GetSubject(certificate);
      string issuer = GetIssuer(certificate);
      if (subject.Equals(issuer)) {
        return;
      }
      for (int i = 0; i < Certificates.Count; i++) {
        RawCertificate candidate = ((CertificateRecord)Certificates[i]).Certificate;
        if (issuer.Equals(GetSubject(candidate))) {
          try {
            if (KeyCodec.VerifyCertificate(GetEncoded(certificate), GetEncoded(candidate))) {
              chain.Add(new Certificate2(StringUtil.ToPem(GetEncoded(candidate), "CERTIFICATE")));
              AddIssuers(candidate, chain);
              break;
            }
          } catch (System.Security.Cryptography.CryptographicException) {
          }
        }
      }
    }

    public virtual void ExportCertificates(CertificateManager manager) {
      for (int i = 0; i < Certificates.Count; i++) {
        RawCertificate certificate = ((CertificateRecord)Certificates[i]).Certificate;
        manager.OutputCertList(StringUtil.ToPem(GetEncoded(certificate), "CERTIFICATE"), GetSubject(certificate), GetIssuer(certificate), GetSerialNumber(certificate), false);
      }
    }

    public virtual void RemoveKey(string alias) {
      throw new NativeException(NotImplementedErrorCode, "Not implemented.");
    }

    public virtual void SaveEncrypted(string keyAlias, int keyType, int keyAlgorithm, int certAlgorithm, Certificate2 certificate, CertificateHandle certificateHandle, ObjectList chain, string subject, int iterations, string friendlyName, string option1, string option2, string option3) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }

    // The session calls, in the names the certificate and the manager use.
    public void SendPacket(int type, byte[] data, string target) { Load(type, data, target); }
    public void OpenSession(string host, int port, int timeout, int flags, Certificate2 certificate, CertificateHandle handle, ObjectList objects, string user, int mode, string password, string domain, string options, string extra) {
      SaveEncrypted(host, port, timeout, flags, certificate, handle, objects, user, mode, password, domain, options, extra);
    }
    public void AttachListener(CertificateManager manager) { ExportCertificates(manager); }
    public void DeleteResource(string name) { RemoveKey(name); }
    public int GetStatusCode() { return GetKeyAlgorithmType(); }
    public string GetHeaderValue(string name) { return GetPrivateKeyPem(name); }
    public bool HasEntry(string name) { return ContainsAlias(name); }
    public string ResolveName(string name) { return GetFriendlyName(name); }
    public AsymmetricKeyHandle OpenChannel(string name) { return GetAsymmetricKey(name); }
    public string EncodeText(string name, byte[] data) { return FindAliasFor(name, data); }
    public AsymmetricKey OpenStream(string name, byte[] data) { return FindCertificate(name, data); }
    public virtual void Disconnect() { }
    public virtual IntPtr GetHandle() { return IntPtr.Zero; }

    public virtual byte[] ReadFile(string name) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }

    public virtual void SendMessage(byte[] data, string sender, string recipient, int flags) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }

    public virtual void ConnectSecure(string host, int port, int timeout, int flags, Certificate2 certificate, CertificateHandle handle, ObjectList objects, string user, int mode, string password, string domain, string options) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }

    public virtual string DecodeText(byte[] data, int offset, int count, int flags, string encoding) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }

    public virtual void SetHandle(IntPtr handle) {
      throw new NativeException(NotImplementedErrorCode, "Functionality not available");
    }
  }
}
