using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Asn1Support;

namespace CertificateTools {
  // Absent certificate-list helpers of the chain builder, written from their callers
  // (ChainValidator, DtlsConnection, KeyCodec.ValidateChain): the trusted and intermediate CA lists.
  internal partial class KeyCodec {
    /// <summary>
    /// The trusted root certificates: on Windows those of the system "Root" store (current user,
    /// plus the machine with includeMachine); on other Unix systems (not macOS) those of the
    /// ';'-separated CA bundle files that exist.
    /// </summary>
    public static List<Certificate2> LoadSystemCertificates(string paths, bool includeMachine) {
      List<Certificate2> list = new List<Certificate2>();
      if (ByteConstants.IsWindows()) {
        list.AddRange(LoadStoreCertificates("Root", StoreLocation.CurrentUser));
        if (includeMachine) list.AddRange(LoadStoreCertificates("Root", StoreLocation.LocalMachine));
      } else if (!IsCfAvailable() && Environment.OSVersion.Platform == PlatformID.Unix && !StringUtil.IsNullOrEmpty(paths)) {
        string[] files = paths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < files.Length; i++) {
          if (!System.IO.File.Exists(files[i])) continue;
          // A file that does not parse adds nothing.
          try {
            CertificateBundle bundle = new CertificateBundle();
            bundle.Load(files[i]);
            ObjectList entries = bundle.GetCertificates();
            for (int j = 0; j < entries.Count; j++) list.Add(new Certificate2(((CertificateEntry)entries[j]).GetData()));
          } catch (Exception) {
          }
        }
      }
      return list;
    }

    // The intermediate CAs of the Windows "CA" store (current user, plus the machine with includeMachine).
    public static List<Certificate2> GetWindowsIntermediateCas(bool includeMachine) {
      List<Certificate2> list = new List<Certificate2>();
      if (ByteConstants.IsWindows()) {
        list.AddRange(LoadStoreCertificates("CA", StoreLocation.CurrentUser));
        if (includeMachine) list.AddRange(LoadStoreCertificates("CA", StoreLocation.LocalMachine));
      }
      return list;
    }

    // A store that cannot be opened gives no certificates.
    private static List<Certificate2> LoadStoreCertificates(string storeName, StoreLocation location) {
      List<Certificate2> list = new List<Certificate2>();
      X509Store store = null;
      try {
        store = new X509Store(storeName, location);
        store.Open(OpenFlags.ReadOnly);
        foreach (X509Certificate2 certificate in store.Certificates) list.Add(new Certificate2(certificate.RawData));
      } catch (Exception) {
      } finally {
        if (store != null) store.Close();
      }
      return list;
    }

  }
}
