using System;
using System.Security.Cryptography.X509Certificates;

namespace App.Transfers
{
  /// <summary>
  /// Certificate store session of the picker: the store type (0 user store, 1 system store,
  /// 2 PFX file), the store (a store name, or the PFX file path) and its password. Store names
  /// and the store's certificates are reported through ICertificateSink.
  /// </summary>
  class StoreSession
  {
    private static readonly string[] StoreNames = { "My", "Root", "CA", "AddressBook", "TrustedPeople", "TrustedPublisher", "Disallowed" };

    private ICertificateSink sink;
    private int storeType;
    private byte[] store = new byte[0];
    private string password = "";
    private CertificateEntry selected;

    public StoreSession(ICertificateSink sink, object owner)
    {
      this.sink = sink;
    }

    public void SetStoreType(int value) { storeType = value; }
    public int GetStoreType() { return storeType; }
    public void SetStorePassword(string value) { password = value ?? ""; }
    public string GetStorePassword() { return password; }
    public void SetStore(byte[] value) { store = value ?? new byte[0]; }
    public byte[] GetStore() { return store; }

    /// <summary>Selects the certificate the user picked.</summary>
    public void SelectCertificate(CertificateEntry entry) { selected = entry; }

    /// <summary>Lists the current user's stores.</summary>
    public void ListUserStores() { ListStores(); }

    /// <summary>Lists the local machine's stores.</summary>
    public void ListSystemStores() { ListStores(); }

    private void ListStores()
    {
      foreach (string name in StoreNames)
        sink.StoreListed(name);
    }

    /// <summary>Lists the certificates of the current store or PFX file.</summary>
    public void ListCertificates()
    {
      X509Certificate2Collection certificates = new X509Certificate2Collection();
      if (storeType == 2)
        certificates.Import(ByteSegmentHelper.Utf8ToString(store), password, X509KeyStorageFlags.DefaultKeySet);
      else
      {
        X509Store certStore = new X509Store(ByteSegmentHelper.Utf8ToString(store), storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
        certStore.Open(OpenFlags.ReadOnly);
        certificates.AddRange(certStore.Certificates);
        certStore.Close();
      }
      foreach (X509Certificate2 certificate in certificates)
        sink.CertificateListed(certificate.RawData, certificate.Issuer, certificate.SerialNumber, CertificateEntry.FormatDate(certificate.NotAfter), certificate.HasPrivateKey);
    }
  }
}
