using System;
using System.Security.Cryptography.X509Certificates;

namespace CertificateTools {
  /// <summary>
  /// Absent native certificate store session (the system store opened through the platform crypto
  /// API, used when the internal security API is off). Windows-only; it stands on the managed
  /// X509Store session CertificateStoreProvider already is, and adds the import and export calls its
  /// callers make. The TPM key paths (Platform Crypto Provider) are not available here.
  /// </summary>
  internal class WindowsStore : CertificateStoreProvider {
    private bool persistKey = true;
    private string storeName = "";
    private StoreLocation storeLocation = StoreLocation.CurrentUser;

    protected internal WindowsStore() : base() {
    }

    public override void SendPacket(int certStoreType, byte[] name, string storePassword) {
      base.SendPacket(certStoreType, name, storePassword);
      storeName = StringUtil.GetString(name);
      storeLocation = (certStoreType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
    }

    // Whether keys of imported PFX data are kept after the import.
    public void SetPersistKey(bool value) {
      persistKey = value;
    }

    private X509KeyStorageFlags GetStorageFlags() {
      return X509KeyStorageFlags.Exportable | (persistKey ? X509KeyStorageFlags.PersistKeySet : 0) |
        (storeLocation == StoreLocation.CurrentUser ? X509KeyStorageFlags.UserKeySet : X509KeyStorageFlags.MachineKeySet);
    }

    // Certificates of the PFX whose subject contains the given one ("*" or empty: all).
    public void ImportPkcs12(byte[] pfx, string subject, string password, int action) {
      X509Certificate2Collection certificates = new X509Certificate2Collection();
      certificates.Import(pfx, password.Length == 0 ? null : password, GetStorageFlags());
      AddMatching(certificates, subject, action);
    }

    // A PKCS#7 bundle, DER or PEM ("PKCS7" block).
    public void ImportPem(byte[] data, string subject, int action) {
      string text = StringUtil.BytesToString(data);
      if (text.Contains("-----BEGIN PKCS7-----")) {
        data = StringUtil.FromPem(data, "PKCS7");
      }
      X509Certificate2Collection certificates = new X509Certificate2Collection();
      certificates.Import(data);
      AddMatching(certificates, subject, action);
    }

    public void ImportDer(byte[] der, int action) {
      AddCertificate(new X509Certificate2(der), action);
    }

    private void AddMatching(X509Certificate2Collection certificates, string subject, int action) {
      foreach (X509Certificate2 certificate in certificates) {
        if (StringUtil.IsNullOrEmpty(subject) || subject.Equals("*") || KeyCodec.DistinguishedNameContains(subject, certificate.Subject)) {
          AddCertificate(certificate, action);
        }
      }
    }

    /// <summary>
    /// The import action as the store add dispositions number it: 1 new only (an existing one is an
    /// error), 2 keep an existing one, 3 and 5 replace it, 4 always add, 6 replace only when newer.
    /// </summary>
    private void AddCertificate(X509Certificate2 certificate, int action) {
      X509Store store = new X509Store(storeName, storeLocation);
      store.Open(OpenFlags.ReadWrite);
      try {
        X509Certificate2Collection existing = store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false);
        if (existing.Count > 0) {
          if (action == 1) {
            throw new NativeException(282, "Cannot import certificate: the certificate already exists in the store.");
          }
          if (action == 2 || (action == 6 && existing[0].NotBefore >= certificate.NotBefore)) {
            return;
          }
          if (action != 4) {
            store.RemoveRange(existing);
          }
        }
        store.Add(certificate);
      } finally {
        store.Close();
      }
    }

    /// <summary>
    /// The selected certificate with its key as PFX; with includeChain its issuers found on this
    /// machine come along.
    /// </summary>
    public byte[] ExportPfx(string password, bool includeChain) {
      byte[] pfx = ReadFile(password);
      if (!includeChain || pfx.Length == 0) {
        return pfx;
      }
      X509Certificate2 certificate = new X509Certificate2(pfx, password.Length == 0 ? null : password, X509KeyStorageFlags.Exportable);
      X509Chain chain = new X509Chain();
      chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
      chain.Build(certificate);
      X509Certificate2Collection certificates = new X509Certificate2Collection(certificate);
      for (int i = 1; i < chain.ChainElements.Count; i++) {
        certificates.Add(chain.ChainElements[i].Certificate);
      }
      return certificates.Export(X509ContentType.Pfx, password.Length == 0 ? null : password);
    }

    public void ImportTpmKey(KeyStore key, string containerName, int action, string migrationPassword) {
      throw new NativeException(ErrorNotAvailable, "TPM functionality is not available.");
    }

    public CertificateBundle ExportWithMigration(string containerName, string password, string keyAlgorithm, string migrationPassword, string keyEncryptionOid, string certEncryptionOid) {
      throw new NativeException(ErrorNotAvailable, "TPM functionality is not available.");
    }
  }
}
