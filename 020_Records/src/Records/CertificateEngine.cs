/*
 * Holds one working certificate plus creation, store, key and export settings, and runs
 * certificate jobs against them. These jobs create or issue certificates, import into Windows
 * stores, export to several formats, list stores, keys and chains, generate or delete keys, and
 * build or sign CSRs. ProcessSettingAsync takes named settings as text. Each of its branches
 * either returns the current value or writes the fields that the job methods read later. List jobs
 * replace the shared output writer, the Report methods append tab-separated lines to it while also
 * notifying the optional listener, and the job returns the collected text. ResetDefaults runs from
 * the constructor and from ResetAsync, and restores the store and certificate state.
 */
namespace Records
{
  using System;
  using System.IO;
  using Microsoft.Win32;
  using System.Collections;
  using System.Collections.Generic;
  using System.Security.Cryptography;
  using System.Runtime.InteropServices;
  using System.Threading.Tasks;

  /// <summary>
  /// Every job reads the private fields below, so what a job does depends on earlier setter calls
  /// or ProcessSettingAsync writes on the same instance.
  /// </summary>
  internal sealed class CertificateEngine : EmptyArrays {
    /// <summary>
    /// Handed to OsVersion.O by the store listing jobs; it is only assigned when the constructor
    /// runs InitStoreCallback, so it stays null when useInternalApi was true or EmptyArrays.M() was
    /// false.
    /// </summary>
    private event OsVersion.fp storeListCallback;

    /// <summary>
    /// True only when EmptyArrays.M() and EmptyArrays.K both hold and the public UseInternalApi
    /// field is false; for example M true, K true and UseInternalApi true gives false. Store
    /// opening, import, key listing and store listing all branch on this result.
    /// </summary>
    internal bool IsInternalApi() {
      return EmptyArrays.M() && EmptyArrays.K && !UseInternalApi;
    }

    /// <summary>
    /// Stores the OnStoreEnumerated delegate in the event field so the store listing jobs can pass
    /// it to OsVersion.O.
    /// </summary>
    private void InitStoreCallback() {
      storeListCallback = new OsVersion.fp(OnStoreEnumerated);
    }

    /// <summary>
    /// Same as the three-argument constructor with useInternalApi fixed to false.
    /// </summary>
    internal CertificateEngine(object listener, object owner) : this(listener, owner, false) {
    }

    /// <summary>
    /// The field initializer is replaced by null when the constructor runs ResetDefaults, so jobs
    /// that need a certificate throw 272 until one is set.
    /// </summary>
    private CertificateData certificate = new CertificateData();
    /// <summary>
    /// Replaced by SetCertificate with the list from a non-null certificate's iV();
    /// SetCertificate(null) leaves it as it was. New certificates use it when customExtensions is
    /// empty, and CreateCsrAsync copies every entry into the request.
    /// </summary>
    private CertificateCollection certExtensions = new CertificateCollection();
    /// <summary>
    /// Edited through the CertCustomExtension settings and, when no certificate is set, through
    /// SetExtension; whenever it is non-empty it takes priority over certExtensions during creation
    /// and issuing.
    /// </summary>
    private CertificateCollection customExtensions = new CertificateCollection();
    private int keyLength = 2048;
    /// <summary>
    /// Logged with its name from GetImportActionName and passed to every system store import; the
    /// default is 3.
    /// </summary>
    private int importAction = 3;
    /// <summary>
    /// The value 99 disables the type check in ParseCertificateAsync; any other value makes it call
    /// CheckStoreType.
    /// </summary>
    private int importStoreType = 99;
    private int keyType = 0;
    private int serialNumber = 0;
    private int storeType = 0;
    /// <summary>
    /// Passed with validityOffset to certificate creation, issuing and CSR signing.
    /// </summary>
    private int validityTime = 365;
    private int validityOffset = 0;
    private string comment = "";
    private string certSubject = "";
    private string keyPassword = "";
    private string signatureHash = "SHA256";
    private string publicKeyAlgorithm = "";
    private string storePassword = "";
    /// <summary>
    /// The CSP name picks DSA key generation whenever it contains DSS, and it names the provider
    /// for key container listing and deletion.
    /// </summary>
    private string cspName = "Microsoft Base Cryptographic Provider v1.0";
    /// <summary>
    /// Compared with Microsoft Platform Crypto Provider to pick the TPM paths in key generation,
    /// parsing, import and certificate creation.
    /// </summary>
    private string kspName = "Microsoft Software Key Storage Provider";
    private bool replaceKey = false;
    /// <summary>
    /// Holds the store location or data as bytes, and ResetDefaults restores the text MY.
    /// CreateCertificateAsync may overwrite it with generated content for store types 3 and 7.
    /// </summary>
    private byte[] storeContent = TextHelper.ToBytes("MY");
    /// <summary>
    /// Last export result; the ExportedCert and SavedCert settings return it as text.
    /// </summary>
    private byte[] exportedData = EmptyArrays.ContentLength;
    private bool encodeExportedCert = false;
    /// <summary>
    /// Both PFX algorithm defaults equal the OID that ToEncryptionOid yields for PBES2-AES-256-CBC.
    /// Stored values go through ToEncryptionOid before use, so a name or an OID may be kept here.
    /// </summary>
    private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
    private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
    /// <summary>
    /// Semicolon-separated CA bundle paths, passed to chain building for revocation checks and to
    /// CertificateUtil.H for chain details.
    /// </summary>
    private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
    /// <summary>
    /// Replaced at the start of each list job and appended to by the Report methods; it stays null
    /// until one of those jobs has run.
    /// </summary>
    private StringWriter output = null;
    private ICertificateListener listener = null;
    private string requestSubjectAltNames = "";
    private int requestUsageFlags = 0;
    private string requestExtendedKeyUsage = "";
    /// <summary>
    /// Read by IsInternalApi; CreateCertificateAsync may force it to true for one call and restores
    /// it in finally.
    /// </summary>
    public bool UseInternalApi = false;
    /// <summary>
    /// ExportFormat drives ExportCertificateAsync, while outputFormat drives
    /// LoadCertificateFileAsync through GetOutputFormatName.
    /// </summary>
    private string exportFormat = "PFX";
    private string outputFormat = "PEM";
    private bool exportPrivateKey = true;
    private bool jwkExportX5C = false;
    /// <summary>
    /// Keys kept by GenerateKeyAsync and by the CSRKey setting; CreateCsrAsync looks up the CSRKey
    /// entry before any other key source.
    /// </summary>
    private CertificateDecoder createdKeys = new CertificateDecoder();
    /// <summary>
    /// Log drops any message whose level is above this value, and LogStoreContent only dumps data
    /// at level 3 or higher.
    /// </summary>
    private int logLevel = 1;
    private bool maskSensitive = true;
    /// <summary>
    /// Passed to CertificateUtil.H when chain details are listed.
    /// </summary>
    private bool searchMachineStore = true;
    /// <summary>
    /// Time point passed to the chain check in ListCertDetailsAsync and to the CRL and OCSP checks.
    /// </summary>
    private string validateTimePoint = "";
    /// <summary>
    /// Created on demand by the PKCS11DllPath setting; ResetDefaults calls its i() method.
    /// </summary>
    private QX pkcs11Store = null;
    private string pkcs11SlotId = "";
    /// <summary>
    /// A non-empty value enables the TPM branch in ExportCertificateAsync and is passed along on
    /// TPM imports and key generation.
    /// </summary>
    private string tpmMigrationPassword = "";

    private static System.Collections.Hashtable crl_cache = new System.Collections.Hashtable ();

    /// <summary>
    /// Keeps the listener only when it implements ICertificateListener, so any other object leaves
    /// event forwarding off. The store callback is built only when useInternalApi is false and
    /// EmptyArrays.M() holds. ResetDefaults then overwrites several initial values, for example
    /// setting keyType to 1 and certificate to null.
    /// </summary>
    internal CertificateEngine(object listener, object owner, bool useInternalApi) : base(owner) {
      if (listener is ICertificateListener) {
        this.listener = (ICertificateListener)listener;
      }
      UseInternalApi = useInternalApi;
      if (!useInternalApi && EmptyArrays.M()) InitStoreCallback();
      ResetDefaults();
    }

    internal CertificateCollection GetCertExtensions() {
      return certExtensions;
    }

    internal CertificateData GetCertificate() {
      return certificate;
    }

    /// <summary>
    /// A non-null certificate also replaces certExtensions with its own list; passing null clears
    /// only the certificate.
    /// </summary>
    internal void SetCertificate(CertificateData value) {
      certificate = value;
      if (value != null) {
        certExtensions = value.iV();
      }
    }

    internal void SetStoreType(int value) {
      storeType = value;
    }

    internal int GetStoreType() {
      return storeType;
    }

    internal void SetStoreContent(byte[] value) {
      // value.Length is read before the copy, so a null array throws here.
      ImportStoreContent(value, 0, value.Length);
    }

    internal void ImportStoreContent(byte[] value, int offset, int length) {
      storeContent = TextHelper.M(value, offset, length);
    }

    internal byte[] GetStoreContent() {
      return storeContent;
    }

    internal void SetStorePassword(string value) {
      storePassword = value;
    }

    internal string GetStorePassword() {
      return storePassword;
    }

    internal int GetValidityTime() {
      return validityTime;
    }

    internal void SetValidityTime(int value) {
      validityTime = value;
    }

    internal int GetKeyLength() {
      return keyLength;
    }

    internal void SetKeyLength(int value) {
      keyLength = value;
    }

    internal int GetKeyType() {
      return keyType;
    }

    internal void SetKeyType(int value) {
      // Only 1 and 2 pass; any other value throws 202 and leaves the earlier key type in place.
      if (value != 2 && value != 1) {
        throw new TlsException(202, "KeyType must be either 1 or 2.");
      }
      keyType = value;
    }

    internal string GetCspName() {
      return cspName;
    }

    internal void SetCspName(string value) {
      cspName = value;
    }

    internal string GetKspName() {
      return kspName;
    }

    internal void SetKspName(string value) {
      kspName = value;
    }

    internal void SetPassword(string value) {
      // Null is treated as empty text. ResetDefaults calls this method with the current tick
      // count, so each reset stores a time-derived value.
      if (value == null) {
        value = "";
      }
      keyPassword = TextHelper.p(8, value);
    }

    internal void SetSignatureHash(string value) {
      // Null is stored as an empty string, so the getter never returns null.
      signatureHash = value != null ? value : "";
    }

    internal string GetSignatureHash() {
      return signatureHash;
    }

    internal void SetPublicKeyAlgorithm(string value) {
      publicKeyAlgorithm = value != null ? value : "";
    }

    internal string GetPublicKeyAlgorithm() {
      return publicKeyAlgorithm;
    }

    internal string GetExportFormat() {
      return exportFormat;
    }

    internal void SetExportFormat(string value) {
      exportFormat = value;
    }

    internal bool GetExportPrivateKey() {
      return exportPrivateKey;
    }

    internal void SetExportPrivateKey(bool value) {
      exportPrivateKey = value;
    }

    internal byte[] GetExportedData() {
      return exportedData;
    }

    internal string GetOutputFormatName() {
      // OpenSSHPublicKey is reported as OpenSSH and any other name is passed through unchanged;
      // LoadCertificateFileAsync uses the result as its chain type.
      if (TextHelper.TF(outputFormat, "OpenSSHPublicKey")) return "OpenSSH"; else return outputFormat;
    }

    internal void SetMaskSensitive(bool value) {
      maskSensitive = value;
    }

    internal bool GetMaskSensitive() {
      return maskSensitive;
    }

    /// <summary>
    /// Dispatches one named setting. Inside a branch, when qz.K() holds the current value is
    /// returned as text; otherwise the value from qz is stored and the method ends with an empty
    /// string. Some names are tested together with qz.K(), so writes to them skip the branch and go
    /// on to later tests and then to the base class.
    /// </summary>
    protected internal override async Task<string> ProcessSettingAsync(ReadRequest qz)
    {
      if (qz.l("CertValidityTime")) 
      { 
        if (qz.K()) 
        {
          return GetValidityTime().ToString() ?? "";
        } 
        SetValidityTime(qz.s()); 
      } 
      else if (qz.l("CertValidityOffset")) 
      { 
        if (qz.K()) 
        {
          return validityOffset.ToString() ?? "";
        } 
        validityOffset = qz.s(); 
      } 
      else if (qz.l("CertKeyLength")) 
      { 
        if (qz.K()) 
        {
          return GetKeyLength().ToString() ?? "";
        } 
        SetKeyLength(qz.s()); 
      } 
      else if (qz.l("CSP")) 
      { 
        if (qz.K()) 
        {
          return GetCspName();
        } 
        SetCspName(qz.l()); 
      } 
      else if (qz.l("KSP")) 
      { 
        if (qz.K()) 
        {
          return GetKspName();
        } 
        SetKspName(qz.l()); 
      } 
      else if (qz.l("CertKeyType")) 
      { 
        if (qz.K()) 
        {
          return GetKeyType().ToString() ?? "";
        } 
        SetKeyType(qz.s()); 
      } 
      else if (qz.l("CertFriendlyName")) 
      { 
        // Returns the friendly name only when a certificate is set; in every other case this
        // branch ends with an empty string.
        if (qz.K() && certificate != null) 
        {
          return certificate.ix();
        }
      }
      else if (qz.l("CertificateOutputFormat")) 
      { 
        if (qz.K()) 
        {
          return outputFormat;
        } 
        outputFormat = qz.X(); 
      } 
      else if (qz.l("ExportFormat")) 
      { 
        if (qz.K()) 
        {
          return exportFormat;
        } 
        exportFormat = qz.X();
        // Changing the export format also turns private key export back on, discarding an earlier
        // SetExportPrivateKey(false).
        exportPrivateKey = true;
      } 
      else if (qz.l("CertComment")) 
      { 
        if (qz.K()) 
        {
          return comment;
        } 
        comment = qz.l(); 
      } 
      else if (qz.l("ImportCertAction")) 
      { 
        if (qz.K()) 
        {
          return importAction.ToString() ?? "";
        } 
        importAction = qz.s(); 
      } 
      else if (qz.l("CertSignatureAlgorithm")) 
      { 
        if (qz.K()) 
        {
          return GetSignatureHash();
        } 
        SetSignatureHash(qz.l()); 
      } 
      else if (qz.l("CertPublicKeyAlgorithm")) 
      { 
        if (qz.K()) 
        {
          return GetPublicKeyAlgorithm();
        } 
        SetPublicKeyAlgorithm(qz.l()); 
      } 
      else if (qz.l("ReplaceKey")) 
      { 
        if (qz.K()) 
        {
          return replaceKey.ToString() ?? "";
        } 
        replaceKey = qz.T(); 
      } 
      else if (qz.l("KeyFormat")) 
      { 
        if (qz.K()) 
        {
          // KeyFormat reads and writes a static field on CertificateUtil, so its value is shared
          // by every engine in the process.
          return CertificateUtil.bys.ToString() ?? "";
        } 
        CertificateUtil.bys = qz.s(); 
      } 
      else if (qz.l("RequestSubjectAltNames")) 
      { 
        if (qz.K()) 
        {
          return requestSubjectAltNames;
        } 
        requestSubjectAltNames = qz.X(); 
      } 
      else if (qz.l("RequestUsageFlags")) 
      { 
        if (qz.K()) 
        {
          return requestUsageFlags.ToString() ?? "";
        } 
        requestUsageFlags = qz.s(); 
      } 
      else if (qz.l("RequestExtendedKeyUsage")) 
      { 
        if (qz.K()) 
        {
          return requestExtendedKeyUsage;
        } 
        requestExtendedKeyUsage = qz.X(); 
      } 
      else if (qz.l("CertUsageFlags"))
      {
        if (qz.K()) 
        {
          var p = certificate != null ? certificate.g("2.5.29.15") : GetExtension("2.5.29.15");
          int value = CertificateUtil.BF(p);
          return value.ToString() ?? "";
        } 

        if (certificate != null) {
          // The value from certificate.n() is saved, n(true) is applied for the write, and the
          // saved value is restored in finally even when PP throws.
          var p = certificate.n();
          try
          {
            certificate.n(true);
            certificate.PP(qz.s());
          }
          finally
          {
            certificate.n(p);
          }
        } else {
          byte[] bVal = null;
          if (qz.s() != 0) {
            RD bmp4 = new RD();
            bmp4.bwa = TextHelper.Q(qz.s(), 2);
            bVal = bmp4.s();
            bmp4 = null;
          }
          SetExtension("2.5.29.15", bVal);

          bVal = null;
        }
      }
      else if (qz.l("CertUsage")) 
      { 
        if (qz.K()) 
        {
          // Uses the same lookup as CertUsageFlags, but the integer is passed through
          // CertificateUtil.Bh before it is returned.
          var p = certificate != null ? certificate.g("2.5.29.15") : GetExtension("2.5.29.15");
          int value = CertificateUtil.BF(p);
          return CertificateUtil.Bh(value);
        } 

        if (certificate != null) {
          var p = certificate.n();
          try
          {
            certificate.n(true);
            certificate.Pq(qz.l());
          }
          finally
          {
            certificate.n(p);
          }
        } else {
          // Without a certificate, the stored extension is built from qz.s() in the same way as in
          // CertUsageFlags.
          byte[] bVal = null;
          if (qz.s() != 0) {
            RD bmp3 = new RD();
            bmp3.bwa = TextHelper.Q(qz.s(), 2);
            bVal = bmp3.s();
            bmp3 = null;
          }
          SetExtension("2.5.29.15", bVal);

          bVal = null;
        }
      }
      else if (qz.l("SubjectAltNames") || qz.l("CertSubjectAltNames")) 
      { 
        if (qz.K()) 
        {
          var value = certificate != null ? certificate.g("2.5.29.17") : GetExtension("2.5.29.17");
          return value == null ? "" : CertificateUtil.Pa(value);
        } 

        if (certificate != null) {
          var p = certificate.n();
          try
          {
            certificate.n(true);
            certificate.X(qz.l());
          }
          finally
          {
            certificate.n(p);
          }
        } else {
          // Empty input stores null, so SetExtension removes the entry; other input is parsed by
          // CertificateUtil.Pk and its encoded bytes are stored.
          byte[] value = TextHelper.NN(qz.l()) ? null : ((QL)CertificateUtil.Pk(qz.l())).s();
          SetExtension("2.5.29.17", value);
        }
      }
      else if (qz.l("CertExtendedKeyUsage")) 
      { 
        if (qz.K()) 
        {
          var v = certificate != null ? certificate.g("2.5.29.37") : GetExtension("2.5.29.37");
          return CertificateUtil.Bs(v);
        } 

        if (certificate != null) {
          var p = certificate.n();
          try
          {
            certificate.n(true);
            certificate.E(qz.l());
          }
          finally
          {
            certificate.n(p);
          }
        } else {
          // As with the alternative names, empty input removes the stored entry.
          byte[] value = TextHelper.NN(qz.l()) ? null : CertificateUtil.BL(qz.l());
          SetExtension("2.5.29.37", value);
        }
      }
      else if (qz.l("BasicConstraints")) 
      { 
        if (qz.K()) 
        {
          var p = certificate != null ? certificate.g("2.5.29.19") : GetExtension("2.5.29.19");
          return p != null ? TextHelper.UQ(p) ?? "" : "";
        } 

        if (certificate != null) {
          var p = certificate.n();
          try
          {
            certificate.n(true);
            certificate.T("2.5.29.19", TextHelper.UH(qz.X()));
          }
          finally
          {
            certificate.n(p);
          }
        } else {
          SetExtension("2.5.29.19", TextHelper.UH(qz.X()));
        }
      }
      else if (qz.l("CertIsGenerated") && qz.K()) 
      { 
        // Returns False when no certificate is set.
        return (certificate != null && certificate.pu()).ToString() ?? "";
      }
      else if (qz.l("ExportedCert")) 
      { 
        // ExportedCert returns the last export result whether or not qz.K() holds, while SavedCert
        // only matches when it does.
        return TextHelper.Ub(TextHelper.Uw(exportedData) ? TextHelper.F(8, exportedData) : exportedData);
      }
      else if (qz.l("SavedCert") && qz.K()) 
      { 
        return TextHelper.Ub(TextHelper.Uw(exportedData) ? TextHelper.F(8, exportedData) : exportedData);
      }
      else if (qz.l("JWKAlgorithm"))
      {
        if (qz.K())
        {
          // JWK settings live in the certificate's attribute table under keys such as JWK_2_alg.
          // ExportCertificateAsync strips the first six characters when it logs them, so JWK_2_alg
          // appears as alg. A write throws 202 unless a certificate is set.
          return certificate == null ? "" : (string)AddressResolver.s(certificate.Q(), "JWK_2_alg");
        }

        if (certificate == null) throw new TlsException(202, "Cert must be set before attempting to set this configuration setting.");
        AddressResolver.k(certificate.Q(), "JWK_2_alg", qz.X());
      }
      else if (qz.l("JWKKeyId"))
      {
        if (qz.K())
        {
          return certificate == null ? "" : (string)AddressResolver.s(certificate.Q(), "JWK_2_kid");
        }

        if (certificate == null) throw new TlsException(202, "Cert must be set before attempting to set this configuration setting.");
        AddressResolver.k(certificate.Q(), "JWK_2_kid", qz.X());
      }
      else if (qz.l("JWKKeyOps"))
      {
        if (qz.K())
        {
          return certificate == null ? "" : (string)AddressResolver.s(certificate.Q(), "JWK_1_key_ops");
        }

        if (certificate == null) throw new TlsException(202, "Cert must be set before attempting to set this configuration setting.");
        AddressResolver.k(certificate.Q(), "JWK_1_key_ops", qz.X());
      }
      else if (qz.l("JWKUse"))
      {
        if (qz.K())
        {
          return certificate == null ? "" : (string)AddressResolver.s(certificate.Q(), "JWK_2_use");
        }

        if (certificate == null) throw new TlsException(202, "Cert must be set before attempting to set this configuration setting.");
        AddressResolver.k(certificate.Q(), "JWK_2_use", qz.X());
      }
      else if (qz.l("JWKExportX5C"))
      {
        if (qz.K())
        {
          // When true, ExportCertificateAsync adds the certificate chain as a JWK_6_x5c attribute
          // before a JWK export.
          return jwkExportX5C.ToString() ?? "";
        }

        jwkExportX5C = qz.T();
      }
      else if (qz.l("CACertFilePaths")) 
      { 
        if (qz.K()) 
        {
          return caCertFilePaths;
        } 
        caCertFilePaths = qz.X(); 
      } 
      else if (qz.l("ImportCertFormat") && qz.K()) 
      { 
        return "";
      } 
      else if (qz.l("CSRKey")) 
      { 
        if (qz.K()) 
        {
          // Returns the stored CSRKey through CertificateUtil.BE, or an empty string when there is
          // none.
          var key = createdKeys.U("CSRKey");
          return key == null ? "" : CertificateUtil.BE(key);
        } 
        {
          var key = new vS();
          try
          {
            // A key that fails to parse, or one for which key.M() is false, throws 202 before the
            // earlier CSRKey entry is dropped, so a rejected key leaves the old one in place.
            CertificateUtil.cL(key, qz.X());
          }
          catch (Exception ex)
          {
            throw new TlsException(202, "Invalid key: " + TlsException.K(ex));
          }
          if (!(key.M())) throw new TlsException(202, "Invalid key. Private key is required.");
          createdKeys.l("CSRKey");
          key.K("CSRKey");
          createdKeys.s(key);
        }
      }
      else if (qz.l("CreatedKey") && qz.K()) 
      { 
        // Returns empty until createdKeys.WW() holds; otherwise the CertificateUtil.cU and
        // CertificateUtil.Bu text of the same key are joined with CRLF.
        if (createdKeys.WW())
        {
          return CertificateUtil.cU(createdKeys.Wf(), "") + "\r\n" + CertificateUtil.Bu(createdKeys.Wf());
        }
        else
        {
          return "";
        }
      }
      else if (qz.l("LogLevel")) 
      { 
        if (qz.K()) 
        {
          return logLevel.ToString() ?? "";
        } 
        logLevel = qz.s(); 
      } 
      else if (qz.l("EncodeExportedCert")) 
      { 
        if (qz.K()) 
        {
          return encodeExportedCert.ToString() ?? "";
        } 
        encodeExportedCert = qz.T(); 
      } 
      else if (qz.l("ImportCertStoreType")) 
      { 
        if (qz.K()) 
        {
          return importStoreType.ToString() ?? "";
        } 
        importStoreType = qz.s(); 
      } 
      else if (qz.l("CertCustomExtensionCount")) 
      { 
        if (qz.K()) 
        {
          int value = customExtensions.C();
          return value.ToString() ?? "";
        } 
        // Setting a count discards every custom extension, including entries added through
        // SetExtension, and adds that many blank UQ entries; zero or a negative count leaves the
        // list empty.
        customExtensions.Clear();
        for (int ext = 0; ext < qz.s(); ext++ ) {
          customExtensions.Add(new UQ());
        }
      } 
      else if (qz.l("CertCustomExtensionCritical")) 
      { 
        // The indexed settings address entries created by CertCustomExtensionCount, so the count
        // has to be set before OID, value or critical flag.
        if (qz.E() > customExtensions.C()) throw new TlsException(202, "Index out of Extensions boundary");
        UQ oepc = (UQ)customExtensions.U(qz.E());
        if (qz.K()) 
        {
          return oepc.U().ToString() ?? "";
        } 
        oepc.T(qz.T()); 
      }
      else if (qz.l("CertCustomExtensionOID")) 
      { 
        if (qz.E() > customExtensions.C()) throw new TlsException(202, "Index out of Extensions boundary");
        UQ hueq = (UQ)customExtensions.U(qz.E());
        if (qz.K()) 
        {
          return hueq.W();
        } 
        hueq.p(qz.X());
      } 
      else if (qz.l("CertCustomExtensionValue")) 
      { 
        if (qz.E() > customExtensions.C()) throw new TlsException(202, "Index out of Extensions boundary");
        UQ qooc = (UQ)customExtensions.U(qz.E());
        if (qz.K()) 
        {
          return TextHelper.UQ(qooc.V());
        } 
        // The text value is converted with TextHelper.UH before it is stored, and reads return it
        // through TextHelper.UQ.
        qooc.O(TextHelper.UH(qz.X()));
      } 
      else if (qz.l("X509Algorithm") && qz.K())
      {
        if (certificate != null) {
          return certificate.pF();
        }
      }
      else if (qz.l("X509SignatureAlgorithm") && qz.K())
      {
        if (certificate != null) {
          return certificate.pL();
        }
      }
      else if (qz.l("SearchMachineStore"))
      {
        if (qz.K())
        {
          return searchMachineStore.ToString() ?? "";
        }

        searchMachineStore = qz.T();
      }
      else if (EmptyArrays.M() && qz.l("PKCS11DllPath"))
      {
        // The first read or write creates the store object, so reading the path also creates it.
        if (pkcs11Store == null) pkcs11Store = new QX(null, aer);
        if (qz.K())
        {
          return pkcs11Store.X();
        }

        pkcs11Store.yy(qz.X());
      }
      else if (EmptyArrays.M() && qz.l("PKCS11ListSlots"))
      {
        // Returns empty until PKCS11DllPath has been used; after that, each slot becomes one
        // CRLF-ended line of seven semicolon-separated fields, so three slots give three lines.
        if (pkcs11Store == null)
        {
          return "";
        }

        pkcs11Store.d();
        string lst = "";
        List<Equipment> sls = pkcs11Store.M();
        for (int i = 0; i < sls.Count; i++)
        {
          Equipment slot = sls[i];
          lst += slot.Id.ToString() + ';' + slot.Category + ';' + slot.Location + ';' + slot.IsActive.ToString() + ';' + slot.Name + ';' + slot.Model + ';' + slot.SerialNumber + "\r\n";
        }

        return lst;
      }
      else if (EmptyArrays.M() && qz.l("PKCS11ParseStore"))
      {
        // Builds a CertificateData of type 20 from the first two parts of the input, then returns
        // its PKCS11_DLL_PATH and PKCS11_SLOT_ID attributes joined by a semicolon.
        string str = qz.X();
        string[] strs = TextHelper.E(str, ";");
        CertificateData out_store = new CertificateData(20, TextHelper.UH(strs[0]), strs[1], "*");
        string out_dll_path = (string)AddressResolver.s(out_store.Q(), "PKCS11_DLL_PATH");
        int out_slot_id = (int)AddressResolver.s(out_store.Q(), "PKCS11_SLOT_ID");
        return out_dll_path + ";" + out_slot_id.ToString();
      }
      else if (EmptyArrays.M() && qz.l("PKCS11SlotId"))
      {
        if (qz.K())
        {
          return pkcs11SlotId;
        }

        pkcs11SlotId = qz.X();
      }
      else if (qz.l("HasOCSP") && qz.K()) 
      { 
        // With no certificate, HasOCSP reports True; with one, it is True only when the authority
        // information access extension (OID 1.3.6.1.5.5.7.1.1) is present and non-empty.
        bool out_has_ocsp = certificate == null;
        if (certificate != null) {
          byte[] aia = certificate.g("1.3.6.1.5.5.7.1.1");
          out_has_ocsp = aia != null && aia.Length != 0;
          aia = null;
        }
        return out_has_ocsp.ToString() ?? "";
      }
      else if (qz.l("HasCRL") && qz.K()) 
      { 
        bool out_has_crl = certificate == null;
        if (certificate != null) {
          var cdp = certificate.g("2.5.29.31");
          out_has_crl = cdp != null && cdp.Length != 0;
          cdp = null;
        }
        return out_has_crl.ToString() ?? "";
      }
      else if (qz.l("CheckOCSP"))
      {
        // CheckOCSP and CheckCRL run their check whether or not qz.K() holds, and end with an
        // empty string.
        await CheckOcspAsync();
      }
      else if (qz.l("CheckCRL"))
      {
        await CheckCrlAsync();
      }
      else if (qz.l("CertValidateTimePoint")) 
      { 
        if (qz.K()) 
        {
          return validateTimePoint;
        } 
        validateTimePoint = qz.X(); 
      }
      else if (qz.l("PFXKeyEncryptionAlgorithm")) 
      { 
        if (qz.K()) 
        {
          return pfxKeyEncryptionAlgorithm;
        }
        else 
        {
          // When EmptyArrays.c is set, any name or OID that IsPbes1Algorithm recognises is refused
          // with 9999 and the old value is kept. For example, PBES1-RC4-40 is refused while
          // PBES2-AES-128-CBC is stored.
          if (EmptyArrays.c && IsPbes1Algorithm(qz.X()))
          {
            throw new TlsException(9999, "PBES1 Algorithm " + qz.X() + " is not supported in FIPS mode.");
          }
          pfxKeyEncryptionAlgorithm = qz.X();
        }
      }
      else if (qz.l("PFXCertEncryptionAlgorithm")) 
      { 
        if (qz.K()) 
        {
          return pfxCertEncryptionAlgorithm;
        } 
        {
          if (EmptyArrays.c && IsPbes1Algorithm(qz.X()))
          {
            throw new TlsException(9999, "PBES1 Algorithm " + qz.X() + " is not supported in FIPS mode.");
          }
          pfxCertEncryptionAlgorithm = qz.X();
        }
      }
      else if (qz.l("TPMMigrationPassword")) 
      { 
        if (qz.K()) 
        {
          return tpmMigrationPassword;
        } 
        tpmMigrationPassword = qz.X(); 
      }
      else if (qz.l("MaskSensitiveData") || qz.l("MaskSensitive")) 
      {
        if (qz.K()) 
        {
          return GetMaskSensitive().ToString() ?? "";
        }
        SetMaskSensitive(qz.T());
      }
      else 
      { 
        // Names not matched above, including writes to the names tested together with qz.K(), are
        // handled by the base class.
        return await base.ProcessSettingAsync(qz);
      } 
      return "";
    }

    internal async Task ApplyCertificateNameAsync(string s)
    {
      // Goes through SetCertificate, so certExtensions is refreshed from the new certificate.
      SetCertificate(new CertificateData(s));
    }

    /// <summary>
    /// Serialises the current certificate in the output format without a private key. P7B uses
    /// certificate.B(); other formats go through CertificateUtil.Q, which gets the attribute table
    /// for JWK and the comment when it is non-empty. With an empty path, the result is kept only in
    /// exportedData.
    /// </summary>
    internal async Task LoadCertificateFileAsync(string p)
    {
      if (certificate == null)
      {
        string msg = "A certificate must be specified prior to this operation.";
        throw new TlsException(272, msg);
      }
      string chain_type = GetOutputFormatName();
      Hashtable p11_opts = new Hashtable();
      if (TextHelper.TF("JWK", chain_type)) AddressResolver.k(p11_opts, "CertAttrs", certificate.Q());
      if (comment.Length > 0) AddressResolver.k(p11_opts, "Comment", comment);
      try {
        if (TextHelper.TF("P7B", chain_type)) exportedData = certificate.B();
        else exportedData = CertificateUtil.Q(certificate.F(), chain_type, false, "", p11_opts, ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
      }
      catch (TlsException wex) 
      {
        // Error 292 from the conversion is reported as 202 naming the unsupported format; every
        // other TlsException is rethrown unchanged.
        if (wex.K() == 292) 
        {
          string sMsg = string.Format("CertificateOutputFormat \"{0}\" not supported.", outputFormat);
          throw new TlsException(202, sMsg);
        }
        throw wex;
      }
      if (!TextHelper.NN(p)) {
        // fp stays null when the zP constructor throws, which selects error 303 instead of 305;
        // fp.cD() runs in finally only when the object was created.
        zP fp = null;
        try
        {
          fp = new zP(p);
          await fp.r(exportedData, 0, exportedData.Length);
        }
        catch (TlsException)
        {
          if (fp == null)
          {
            throw new TlsException(303, "Cannot open certificate file.");
          }
          else
          {
            throw new TlsException(305, "Cannot read from certificate file.");
          }
        }
        finally
        {
          if (fp != null) fp.cD();
        }
      }
    }

    /// <summary>
    /// Tries the store object from certificate.K() first and returns its result when it is
    /// non-empty. An empty result, or any exception, which is only logged, falls back to
    /// CertificateUtil.S with the same validity and hash settings. Failures in the fallback are
    /// wrapped as 202.
    /// </summary>
    internal async Task<string> SignCsrAsync(byte[] p, int p1)
    {
      var rez = "";
      IL sa = certificate.K();
      try
      {
        rez = sa.m(p, p1, validityOffset, validityTime, signatureHash); 

        if (!TextHelper.NN(rez)) {
          return rez;
        }
      } 
      catch (Exception ex6)
      {
        LogInfo("CSR signing via Windows API failed: " + TlsException.K(ex6));
      }
      try
      {
        rez = CertificateUtil.S(p, p1, validityOffset, validityTime, certificate, signatureHash); 
      }
      catch (Exception ex7)
      {
        throw new TlsException(202, "CSR signing failed: " + TlsException.K(ex7));
      }
      return rez;
    }

    public override void OnError(int err_code, string err_desc)
    {
        // Without a listener, errors are not reported anywhere from here.
        if (listener != null)
        {
          listener.FireError(err_code, err_desc);
        }
    }

    internal void ReportCertChain(byte[] value, string level, string file, string subject, int status, int error)
    {
        if (listener != null)
        {
          listener.FireCertChain(value, level, file, subject, status, error);
        }
        // Writes into output after notifying the listener, so a list job must have created output
        // first. Status and error are printed in hex; for example, status 10 appears as a.
        output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", level, file, subject, status, error);
    }

    internal void ReportCertList(byte[] value, string storetype, string subject, string thumbprint, bool hasprivkey)
    {
        if (listener != null)
        {
          listener.FireCertList(value, storetype, subject, thumbprint, hasprivkey);
        }
        output.WriteLine("{0}\t{1}\t{2}\t{3}", storetype, subject, thumbprint, hasprivkey);
    }

    internal void ReportKeyList(string alias, int type, string data, int size)
    {
        if (listener != null)
        {
          listener.FireKeyList(alias, type, data, size);
        }
        output.WriteLine("{0}\t{1}\t{2}\t{3}", alias, type, data, size);
    }

    internal void ReportStore(string storeName)
    {
        if (listener != null)
        {
          listener.FireStoreList(storeName);
        }
        output.WriteLine(storeName);
    }

    internal void ReportLog(int level, string message, string logType)
    {
        // Log entries go only to the listener and are never added to output.
        if (listener != null)
        {
          listener.FireLog(level, message, logType);
        }
    }

    public void LogStoreContent(byte[] vnl, string i)
    {
        // Dumps only at log level 3 or higher. When the text from TextHelper.Ul names an existing
        // file, that file's content from CertificateUtil.BQ is logged instead of the bytes.
        if (logLevel < 3) return;
        if (File.Exists(TextHelper.Ul(vnl))) vnl = CertificateUtil.BQ(TextHelper.Ul(vnl));
        if (TextHelper.Uw(vnl)) vnl = TextHelper.F(1, vnl);
        Log(3, i + ": \n" + TextHelper.Ub(vnl), "Certificate Store");
    }

    public void LogInfo(string j)
    {
        Log(1, j, "Info");
    }

    public void Log(int l, string k, string m)
    {
        // With the default logLevel 1, messages at levels 0 and 1 pass and level 3 messages are
        // dropped.
        if (l > logLevel) return;
        // Strips one trailing CRLF so that listener messages do not end with a line break.
        if (k.EndsWith("\r\n", StringComparison.Ordinal)) k = k.Substring(0, k.Length - 2);
        ReportLog(l, k, m);
    }

    private string GetImportActionName(int action_value)
    {
      // Values outside 1 to 7 return a message string instead of throwing, so a bad import action
      // is still logged.
      switch (action_value) 
      {
        case 1: return "CERT_STORE_ADD_NEW";
        case 2: return "CERT_STORE_ADD_USE_EXISTING ";
        case 3: return "CERT_STORE_ADD_REPLACE_EXISTING";
        case 4: return "CERT_STORE_ADD_ALWAYS";
        case 5: return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
        case 6: return "CERT_STORE_ADD_NEWER";
        case 7: return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
        default: return "Unknown import certificate action value.";
      }
    }

    /// <summary>
    /// Maps the known PBES names to OIDs, for example PBES2-AES-128-CBC to 2.16.840.1.101.3.4.1.2.
    /// Any other string, including an OID, is returned unchanged, so the settings accept either
    /// form.
    /// </summary>
    private string ToEncryptionOid(string alg)
    {
      switch (alg) 
      {
        case "PBES2-AES-256-CBC": return "2.16.840.1.101.3.4.1.42";
        case "PBES2-AES-128-CBC": return "2.16.840.1.101.3.4.1.2";
        case "PBES2-DES-EDE3-CBC": return "1.2.840.113549.3.7";
        case "PBES1-RC4-128": return "1.2.840.113549.1.12.1.1";
        case "PBES1-RC4-40": return "1.2.840.113549.1.12.1.2";
        case "PBES1-3-KeyTripleDES-CBC": return "1.2.840.113549.1.12.1.3";
        case "PBES1-2-KeyTripleDES-CBC": return "1.2.840.113549.1.12.1.4";
        case "PBES1-RC2-128-CBC": return "1.2.840.113549.1.12.1.5";
        case "PBES1-RC2-40-CBC": return "1.2.840.113549.1.12.1.6";
        default: return alg;
      }
    }

    private bool IsPbes1Algorithm(string alg)
    {
      // Converting first means that a PBES1 name and its OID give the same answer; the six
      // accepted OIDs are the 1.2.840.113549.1.12.1 values 1 through 6.
      string a2 = ToEncryptionOid(alg);
      if (a2.Equals("1.2.840.113549.1.12.1.1") || a2.Equals("1.2.840.113549.1.12.1.2") || a2.Equals("1.2.840.113549.1.12.1.3") || a2.Equals("1.2.840.113549.1.12.1.4") || a2.Equals("1.2.840.113549.1.12.1.5") || a2.Equals("1.2.840.113549.1.12.1.6")) return true;
      return false;
    }

    /// <summary>
    /// Acts on the first custom extension whose OID equals h: null or empty data removes it, and
    /// other data replaces its value. When nothing matches, UQ(h, i, false) is appended, even when
    /// i is null.
    /// </summary>
    private void SetExtension(string h, byte[] i)
    {
      for (int j = 0; j < customExtensions.C(); j++) 
      {
        UQ new_ext = (UQ)customExtensions.s(j);
        if (h.Equals(new_ext.W())) 
        {
          if (i == null || i.Length == 0) 
          {
            customExtensions.K(j);
          }
          else 
          {
            ((UQ)customExtensions.U(j)).O(i);
          }
          return;
        }
      }
      customExtensions.Add(new UQ(h, i, false));
    }

    /// <summary>
    /// Returns the value of the first matching custom extension, or null; certExtensions is not
    /// consulted.
    /// </summary>
    private byte[] GetExtension(string h)
    {
      for (int i = 0; i < customExtensions.C(); i++ ) 
      {
        UQ data = (UQ)customExtensions.U(i);
        if (h.Equals(data.W())) 
        {
          return data.V();
        }
      }
      return null;
    }

    internal async Task<string> ListCertificatesAsync()
    {
      output = new StringWriter();
      // Store types 20 and 23 are read through a QX object built from storeContent, pkcs11SlotId
      // and storePassword, and each certificate found is reported through ReportCertList.
      // p11_store.i() runs in finally.
      if (storeType == 20 || storeType == 23) {
        QX p11_store = new QX(null, new object());
        try 
        {
          p11_store.W(TextHelper.Ul(storeContent), pkcs11SlotId, storePassword);
          CertificateCollection slot_certs = p11_store.K();
          for (int i = 0; i < slot_certs.C(); i++)
          {
            CertificateData cert = (CertificateData)slot_certs.U(i);
            ReportCertList(cert.O(), cert.it(), cert.iu(), cert.pd(), cert.iL());
          }
          slot_certs = null;
        } 
        finally 
        {
          p11_store.i();
        }
        return output.ToString();
      }

      // Other store types go through OpenStore, and sa.ox receives this engine; sa.yL() runs in
      // finally even when listing fails.
      IL sa = OpenStore();
      try
      {
        sa.ox(this);
      }
      finally
      {
        sa.yL();
      }

      return output.ToString();
    }

    private IL OpenStore()
    {
      // The password is logged in clear only when masking is off.
      LogInfo("Opening certificate store: \nStore Type: " + CertificateUtil.Os(storeType) + "\nPassword: " + (GetMaskSensitive() ? "******" : storePassword ));
      LogStoreContent(storeContent, "Store content");

      IL sa = null;
      // The order of the tests decides the store class. Types 11 and 12 come first, then
      // IsInternalApi, then 0 and 1, then 6 and up, then 2 and 3. For example, type 7 gets Qg when
      // IsInternalApi holds and jL otherwise. Types 4, 5 and negative values throw 271 only when
      // IsInternalApi is false.
      if (storeType == 11 || storeType == 12) {
        sa = new jI();
      }
      else if (IsInternalApi()) {
        sa = new Qg();
      }
      else if (storeType == 0 || storeType == 1) {
        sa = new Qa();  
      }
      else if (storeType >= 6) {
        sa = new jL();
      }
      else if (storeType == 3 || storeType == 2) {
        sa = new jN();
      }
      else {
        throw new TlsException(271, "Store type not supported.");
      }
      sa.J(storeType, storeContent, storePassword);

      LogInfo("Successfully opened certificate store.");
      return sa;
    }

    internal async Task<string> ListLocalMachineStoresAsync()
    {
      // Requires EmptyArrays.M(). With IsInternalApi, stores come from OsVersion.O with flag
      // 131072 and the callback; a false result calls base.F() and throws 279 with the text from
      // OsVersion.r(). Without it, the LocalMachine registry hive is read instead.
      if (!EmptyArrays.M()) throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
      output = new StringWriter();

      if (IsInternalApi()) 
      {
        if (!OsVersion.O(131072, IntPtr.Zero, IntPtr.Zero, storeListCallback)) 
        {
          base.F();
          string err = string.Format("Error enumerating certificate stores: {0}", OsVersion.r());
          throw new TlsException(279, err);
        }
      }
      else {
        EnumerateRegistryStores(Registry.LocalMachine);
      }

      return output.ToString();
    }

    /// <summary>
    /// Reports one name per subkey of Software\Microsoft\SystemCertificates under the given hive,
    /// each passed through TextHelper.US; a missing key reports nothing.
    /// </summary>
    private void EnumerateRegistryStores(RegistryKey k)
    {
      RegistryKey rootKey = k.OpenSubKey("Software\\Microsoft\\SystemCertificates");
      if (rootKey == null) {
        return;
      }
      string[] ss = rootKey.GetSubKeyNames();
      for (int i = 0; i < ss.Length; i++)
      {
        string oepc = TextHelper.US(ss[i]);
        ReportStore(oepc);
      }
    }

    internal async Task ParseCertificateAsync(string ask, string passwd, string fr)
    {
      // Rejects the Platform Crypto Provider KSP unless IsInternalApi holds.
      if (kspName.Equals("Microsoft Platform Crypto Provider") && !IsInternalApi())
      {
        throw new TlsException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
      }

      LogInfo("Parsing the input certificate. (data: " + ask + ", password: " + (GetMaskSensitive() ? "******" : passwd ) + ", subject: " + fr + ")");
      LogStoreContent(TextHelper.Ut(ask), "Input certificate");
      CertificateDecoder store = new CertificateDecoder();
      // The input is decoded with the password and filtered by subject; the decoder's summary is
      // logged in finally even when decoding throws.
      try 
      {
        store.b(TextHelper.Ut(ask), true, passwd);
        store.W(fr);
      } 
      finally 
      {
        LogInfo(store.Ws());
      }
      // The decoded type is checked only when importStoreType is not 99, and ImportIntoSystemStore
      // then also requires storeType 0 or 1.
      if (importStoreType != 99) CheckStoreType(importStoreType, store.l());

      ImportIntoSystemStore(store, passwd, fr, kspName, tpmMigrationPassword);
    }

    private void CheckStoreType(int expected, int actual)
    {
      // Expected types 0 and 1 accept any decoded type. Types 6, 8 and 13 accept one another, as
      // do 7, 9 and 10, so expected 8 with actual 13 passes. The single types listed below need an
      // exact match, and an expected value not listed is not checked.
      if (expected == 0 || expected == 1) return;
      TlsException error = new TlsException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + CertificateUtil.Os(expected) + ", actual: " + CertificateUtil.Os(actual) + ")");
      switch (expected)
      {
        case 6:
        case 8:
        case 13:
          if (actual != 6 && actual != 8 && actual != 13) throw error;
          break;
        case 7:
        case 9:
        case 10:
          if (actual != 7 && actual != 9 && actual != 10) throw error;
          break;
        case 2:
        case 3:
        case 11:
        case 12:
        case 14:
        case 15:
        case 16:
        case 17:
        case 18:
        case 19:
          if (actual != expected) throw error;
          break;
      }
    }

    private void ImportIntoSystemStore(CertificateDecoder decoder, string password, string subject, string ksp, string migrationPassword)
    {
      // Only store types 0 and 1 accept imports; any other type throws 282 before a store is
      // opened.
      if (storeType != 1 && storeType != 0)
      {
        string msg = "Cannot import certificates into a " + CertificateUtil.Os(storeType) + " store.";
        throw new TlsException(282, msg);
      }
      LogInfo("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
      LogInfo("Import Certificate Action: " + importAction.ToString() + " (" + GetImportActionName(importAction) + ")");
      // With IsInternalApi, the first matching route is taken: the Platform Crypto Provider KSP,
      // then decoder.E(), n() and Q(). Content that matches none of them throws 271, and the store
      // is closed in finally.
      if (IsInternalApi())
      {
        Qg store = new Qg();
        store.J(storeType, storeContent, storePassword);
        try
        {
          if (ksp.Equals("Microsoft Platform Crypto Provider"))
          {
            store.B(decoder.Wf(), decoder.W().p(), importAction, migrationPassword);
          }
          else if (decoder.E())
          {
            store.r(decoder.X(), subject, password, importAction);
          }
          else if (decoder.n())
          {
            store.f(decoder.s(), subject, importAction);
          }
          else if (decoder.Q())
          {
            store.u(decoder.M(), importAction);
          }
          else
          {
            throw new TlsException(271, "Cannot import certificate of type (" + CertificateUtil.Os(decoder.l()) + ") to the Windows certificate store.");
          }
        }
        finally
        {
          store.yL();
        }
      }
      else
      {
        // Without IsInternalApi, a Qa store imports the decoder's s() for E() content and M() for
        // n() or Q() content; other content throws 271.
        Qa store = new Qa();
        store.J(storeType, storeContent, storePassword);
        try
        {
          if (decoder.E())
          {
            store.G(decoder.s(), password, subject);
          }
          else if (decoder.n() || decoder.Q())
          {
            store.G(decoder.M(), password, subject);
          }
          else
          {
            throw new TlsException(271, "Cannot import certificate of type (" + CertificateUtil.Os(decoder.l()) + ") to the Windows certificate store.");
          }
        }
        finally
        {
          store.yL();
        }
      }
    }

    internal async Task ExportCertificateAsync(string rj, string exfn)
    {
      if (certificate == null)
      {
        string msg = "A certificate must be specified prior to this operation.";
        throw new TlsException(272, msg);
      }

      string formt = exportFormat;
      bool pk = exportPrivateKey;
      CertificateDecoder store = certificate.F();
      LogInfo("Exporting certificate: \n\tExport Format: " + formt + "\n\tExport Private Key: " + pk.ToString() + "\n\tPFXFile: " + rj + "\n\tPassword: " + (GetMaskSensitive() ? "******" : exfn) + "\n\tCurrent Certificate Type: " + CertificateUtil.Os(store.l()));
     
      bool tpm_done = false;
      // The TPM branch needs all of these: EmptyArrays.M(), a non-null store.W(), certificate.g()
      // of 0 or 1, private key export, store.WW() false and a non-empty migration password. It
      // sets tpm_done even when the store object is not a Qg, which skips ExportToPfx and leaves
      // store unchanged for the generic conversion below.
      if (EmptyArrays.M() && store.W() != null && (certificate.g() == 0 || certificate.g() == 1) && pk && !store.WW() && tpmMigrationPassword.Length > 0) 
      {
        IL sa = certificate.K();
        if (sa is Qg)
        {
          store = ((Qg)sa).d(store.W().W.Y, exfn, CertificateUtil.Bv(certificate.pM()), tpmMigrationPassword, ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
        }
        tpm_done = true;
        sa = null;
      }
      // PFX or PKCS12 with a private key goes through ExportToPfx with exfn as the password,
      // provided store.E() holds and the TPM branch did not run; everything else uses
      // CertificateUtil.Q.
      if (store.E() && pk && (TextHelper.TF("PFX", formt) || TextHelper.TF("PKCS12", formt)) && !tpm_done) 
      {
        exportedData = ExportToPfx(exfn);
      }
      else 
      {
        Hashtable p11_opts = new Hashtable();

        if (TextHelper.TF("JWK", formt)) 
        {
          if (jwkExportX5C)
          {
            // Each chain certificate is encoded and quoted into an array, so two certificates give
            // ["a", "b"], which is stored as JWK_6_x5c.
            var arr = certificate.W();
            if (arr != null && arr.Length > 0)
            {
              var x5c = "[";
              for (int i = 0; i < arr.Length; i++)
              {
                if (i > 0) x5c += ", ";
                string x5cstr = TextHelper.Ub(TextHelper.O(arr[i].ii(), false));
                x5c += "\"" + x5cstr + "\"";
              }
              x5c += "]";
              AddressResolver.k(certificate.Q(), "JWK_6_x5c", x5c);
            }
            arr = null;
          }
          
          string attrs = "";
          IEnumerator attrenum = AddressResolver.W(certificate.Q());
          while (attrenum.MoveNext()) 
          {
            // Substring(6) drops the prefix for logging, so JWK_1_key_ops is logged as key_ops.
            string key = ((string)attrenum.Current).Substring(6);
            attrs += "\n\t" + key + ": " + AddressResolver.s(certificate.Q(), attrenum.Current);
          }
          if (attrs.Length > 0) LogInfo(attrs);
          AddressResolver.k(p11_opts, "CertAttrs", certificate.Q());
        }
        if (comment.Length > 0)
        {
          LogInfo("\n\tComment: " + comment);
          AddressResolver.k(p11_opts, "Comment", comment);
        }

        if (TextHelper.TF("PFX", formt) || TextHelper.TF("PKCS12", formt))
        {
          // For PFX and PKCS12, the certificate's it() value is passed to the conversion under
          // FakeCertSubject.
          AddressResolver.k(p11_opts, "FakeCertSubject", certificate.it());
        }
        exportedData = CertificateUtil.Q(store, formt, pk, exfn, p11_opts, ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
      }
      LogInfo("Successfully exported certificate.");
      LogStoreContent(exportedData, "Exported certificate content");

      // Encoding is applied only to P7B, through TextHelper.r with the PKCS7 label, and to PFX or
      // PKCS12, through TextHelper.V; other formats stay as produced even when EncodeExportedCert
      // is on.
      if (encodeExportedCert) {
        if (TextHelper.TF(formt, "P7B") || TextHelper.TF(formt, "PKCS12") || TextHelper.TF(formt, "PFX")) LogInfo("Encoding the exported certificate data in Base64 format.");
        if (TextHelper.TF(formt, "P7B")) {
          exportedData = TextHelper.r(exportedData, "PKCS7");
        }
        else if (TextHelper.TF(formt, "PFX") || TextHelper.TF(formt, "PKCS12")) {
          exportedData = TextHelper.V(exportedData);
        }
      }

      try 
      {
        // An empty path skips writing. FileMode.Create overwrites an existing file, and any
        // failure while writing becomes 288.
        if (!TextHelper.NN(rj)) {
          LogInfo("Writing exported certificate data to file: " + rj + ".");
          using (FileStream fs = new FileStream(rj, FileMode.Create, FileAccess.Write, FileShare.None))
          {
              await fs.WriteAsync(exportedData, 0, exportedData.Length);
          }
        }
      }
      catch (Exception exex)
      {
        throw new TlsException(288, "Cannot export certificate: " + TlsException.K(exex));
      }
    }

    private byte[] ExportToPfx(string password)
    {
      // Qg and Qa store objects export through their own oR, and jN uses CertificateUtil.Q with
      // the current export settings; any other store object throws 288.
      IL sa = certificate.K();
      if (sa is Qg)
      {
        return sa.oR(password);
      }
      else if (sa is Qa)
      {
        return sa.oR(password);
      }
      else if (sa is jN)
      {
        return CertificateUtil.Q(certificate.F(), exportFormat, exportPrivateKey, password, new Hashtable(), ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
      }
      else throw new TlsException(288, "Cannot export certificate to PFX.");
    }

    private bool OnStoreEnumerated(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr arg)
    {
      // Converts the UTF-16 name pointer with Marshal.PtrToStringUni before reporting it; the
      // return value is true only while the inherited aem field is null.
      ReportStore(Marshal.PtrToStringUni(storeName));
      return aem == null;
    }

    internal async Task<string> ListCurrentUserStoresAsync()
    {
      // Same steps as the local machine listing, but with flag 65536 and the CurrentUser registry
      // hive.
      if (!EmptyArrays.M()) throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
      output = new StringWriter();

      if (IsInternalApi()) 
      {
        if (!OsVersion.O(65536, IntPtr.Zero, IntPtr.Zero, storeListCallback)) 
        {
          base.F();
          string err = string.Format("Error enumerating certificate stores: {0}", OsVersion.r());
          throw new TlsException(279, err);
        }
      }
      else {
        EnumerateRegistryStores(Registry.CurrentUser);
      }
      
      return output.ToString();
    }

    internal void EnumerateKeys(string s)
    {
      IntPtr pos = IntPtr.Zero;
      IntPtr storePtr = IntPtr.Zero;
      try {
        pos = OsVersion.M(s);
        string filename = "";
        string testname = "";
        int flags = 0;
        int storeType = 0;
        // Repeats while OsVersion.Y returns true, reporting each entry with filename as alias, the
        // local storeType as type, testname as data and flags as size. This local storeType hides
        // the field of the same name.
        while (OsVersion.Y(pos, ref storePtr, 0u, ref filename, ref testname, ref flags, ref storeType)) 
        {
          ReportKeyList(filename, storeType, testname, flags);
        }
      } finally {
        // The handle from OsVersion.M is passed to OsVersion.K in finally only when it is
        // non-zero.
        if (pos != IntPtr.Zero) OsVersion.K(pos);
      }
    }

    internal void AddKeyEntry(QD key, int keySpec, string containerName)
    {
      // Reports a key only when key.W(keySpec) holds and key.E() is non-zero. When a query fails,
      // the algorithm stays empty or the size stays 0, and the entry is still reported.
      if (key.W(keySpec) && key.E() != IntPtr.Zero)
      {
        int keySize = 0;
        byte[] buffer = new byte[1000];
        int size = buffer.Length;
        string algorithm = "";
        if (OsVersion.ape(key.E(), 7u, buffer, ref size, 0u))
        {
          algorithm = OsVersion.i(OsVersion.G(3u, buffer, 0));
        }
        if (OsVersion.ape(key.E(), 9u, buffer, ref size, 0u))
        {
          // The key size is read from the first four bytes of the shared buffer.
          keySize = BitConverter.ToInt32(buffer, 0);
        }
        ReportKeyList(containerName, keySpec, algorithm, keySize);
      }
    }

    internal async Task<string> ListKeyContainersAsync()
    {
      // Runs only when IsInternalApi holds and throws 702 otherwise. CSP containers are enumerated
      // first and KSP keys afterwards through EnumerateKeys.
      if (IsInternalApi())
      {
        uint contextFlags = 4026531840u;
        uint enumFlags = 1u;
        byte[] buffer = new byte[1000];
        int size = buffer.Length - 1;
        output = new StringWriter();
        QD provider = new QD();
        provider.f(cspName, null, contextFlags);
        string containerName = "";
        while (OsVersion.apf(provider.W(), 2u, buffer, ref size, enumFlags))
        {
          base.F();
          // Only the first enumeration call uses flag 1. size is reset on every pass to one less
          // than the buffer length, so the last byte is never written by a query.
          enumFlags = 0u;
          size = buffer.Length - 1;
          containerName = ReadNullTerminated(buffer);
          QD container = new QD();
          try
          {
            container.f(cspName, containerName, 0u);
            AddKeyEntry(container, 1, containerName);
            AddKeyEntry(container, 2, containerName);
          }
          catch
          {
            ReportKeyList(containerName, 0, "", 0);
          }
        }
        EnumerateKeys(kspName);
        return output.ToString();
      }
      throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
    }

    private string ReadNullTerminated(byte[] buffer)
    {
      // Passes a one-byte zero array to ConnectionSettings.B and converts that many leading bytes
      // with TextHelper.T.
      int length = ConnectionSettings.B(buffer, new byte[1]);
      return TextHelper.T(buffer, 0, length);
    }

    internal async Task<string> ListCertDetailsAsync()
    {
      if (certificate == null)
      {
        string msg = "A certificate must be specified prior to this operation.";
        throw new TlsException(272, msg);
      }
      output = new StringWriter();

      int[] ps = new int[1];
      int[] pf = new int[1];
      var prute = certificate.W();
      // A certificate without a chain from W() throws the same 272 error as a missing certificate.
      if (prute == null || prute.Length == 0)
      {
        throw new TlsException(272, "A certificate must be specified prior to this operation.");
      }
      // When EmptyArrays.M() holds and IsInternalApi is false, bit 1 of ps is set if any chain
      // member's z(validateTimePoint) is non-zero, before CertificateUtil.H fills in the rest.
      if (EmptyArrays.M() && !IsInternalApi())
      {
        for (int i = 0; i < prute.Length; i++ )
        {
          if (prute[i].z(validateTimePoint) != 0)
          {
            ps[0] |= 1;
          }
        }
      }

      // This flag is EmptyArrays.K && !UseInternalApi, which, unlike IsInternalApi, leaves out
      // EmptyArrays.M(). ps and pf are one-element arrays, so every chain entry is reported with
      // the same status and error.
      CertificateUtil.H(prute, EmptyArrays.K && !UseInternalApi, searchMachineStore, caCertFilePaths, ps, pf);
      foreach (CertificateData cert in prute) ReportCertChain(cert.A(), cert.it(), cert.iu(), cert.pd(), ps[0], pf[0]);
      return output.ToString();
    }

    internal async Task<string> ResolveCertificateAsync(string pkcs10file)
    {
      string[] prkeyPath = new string[1];
      // Assigns the field directly rather than through SetCertificate, so certExtensions keeps its
      // earlier contents; the key path comes back through a one-element array.
      certificate = CertificateUtil.cM(pkcs10file, prkeyPath);
      return prkeyPath[0];
    }

    internal async Task CheckCrlAsync()
    {
      // Builds the chain from the current certificate using the CA paths, then checks CRLs at
      // validateTimePoint; failures come from the validator.
      ChainValidator validator = new ChainValidator();
      validator.SetDefaultPath(caCertFilePaths);
      List<CertificateData> chain = validator.BuildChain(certificate);
      await validator.CheckCrlAsync(chain, true, validateTimePoint);
    }

    internal async Task CheckOcspAsync()
    {
      ChainValidator validator = new ChainValidator();
      validator.SetDefaultPath(caCertFilePaths);
      List<CertificateData> chain = validator.BuildChain(certificate);
      await validator.CheckOcspAsync(chain, true, validateTimePoint);
    }

    internal async Task ResetAsync()
    {
      ResetDefaults();
    }

    /// <summary>
    /// Restores key type 1, store type 0 with content MY, an empty store password and subject, a
    /// time-based password and no certificate. pkcs11Store.i() is called, but the field keeps its
    /// reference. Validity, hash, formats and both extension lists keep their values.
    /// </summary>
    private void ResetDefaults()
    {
      serialNumber = 65537;
      keyType = 1;
      SetCertificate((CertificateData)null);
      storeType = 0;
      storeContent = TextHelper.ToBytes("MY");
      storePassword = "";
      certSubject = "";
      SetPassword(DateTime.Now.Ticks.ToString() ?? "");
      if (pkcs11Store != null) pkcs11Store.i();
    }

    internal async Task CreateCertificateAsync(string f, int n)
    {
      bool prevUseInternalApi = UseInternalApi;
      // The algorithm is upper-cased first, so ecdsa_p256 becomes ECDSA_P256 and matches the
      // ECDSA_ test below.
      string algorithm = publicKeyAlgorithm.ToUpper();
      if (kspName.Equals("Microsoft Platform Crypto Provider"))
      {
        if (!IsInternalApi()) throw new TlsException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
      }
      else if (algorithm.Equals("ED25519") || algorithm.Equals("ED448") || algorithm.StartsWith("ECDSA_", StringComparison.Ordinal))
      {
        // Ed25519, Ed448 and ECDSA_ algorithms set UseInternalApi for this call only; the finally
        // block restores the earlier value even when creation fails.
        UseInternalApi = true;
      }
      
      try
      {
        LogInfo("Creating certificate:\n\tSubject: " + f + "\n\tSerial Number: " + n.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityTime.ToString() + "\n\tIssuer: null\n\tCSP: " + cspName + "\n\tKSP: " + kspName + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureHash + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
        
        // Only store types 0, 1, 2, 3, 6 and 7 are handled; any other type throws 702. Types 0 and
        // 1 import into the system store, 2 writes the file named by storeContent, 3 keeps the
        // data in storeContent, and 6 and 7 store certificate and key text.
        if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7) 
        {
          LogInfo("Creating PFX certificate and setting it to the Certificate property.");
          // Passes no issuer, the current certificate's d() value when one is set, and the custom
          // extensions when any exist, otherwise certExtensions.
          byte[] xs2 = CertificateUtil.K(f, n, storePassword, validityOffset, validityTime, (CertificateData)null, 
            certificate == null ? null : certificate.d(), customExtensions.C() > 0 ? customExtensions : GetCertExtensions(), 
            keyLength, signatureHash, publicKeyAlgorithm,
            ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
          if (storeType == 1 || storeType == 0) 
          {
            LogInfo("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
            CertificateDecoder oepc = new CertificateDecoder();
            oepc.b(xs2, false, storePassword);
            ImportIntoSystemStore(oepc, storePassword, f, kspName, tpmMigrationPassword);
          }
          else if (storeType == 2) 
          {
            zP fpp = new zP(TextHelper.Ul(storeContent));
            fpp.cc(xs2);
            fpp.cD();
          }
          else if (storeType == 3) 
          {
            storeContent = TextHelper.Q(xs2);
          }
          else 
          {
            CertificateData ct = new CertificateData(3, xs2, storePassword, "*");
            CertificateDecoder oepc = ct.F();
            byte[] x509fmt = CertificateUtil.Q(oepc, "X509", false, "", new System.Collections.Hashtable(), ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
            // The key text is PKCS1 when the key's A() or i() holds and PKCS8 otherwise; it
            // follows the X509 text, and both go to the file for type 6 or into storeContent for
            // type 7.
            byte[] privkey = CertificateUtil.Q(oepc, (oepc.Wf().A() || oepc.Wf().i()) ? "PKCS1" : "PKCS8", true, "", new System.Collections.Hashtable(), ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
            string s2 = TextHelper.Ub(x509fmt) + TextHelper.Ub(privkey);
            if (storeType == 6) 
            {
              zP file = new zP(TextHelper.Ul(storeContent));
              file.cc(TextHelper.UO(s2));
              file.cD();
            }
            else 
            {
              storeContent = TextHelper.UO(s2);
            }
          }
        }
        else 
        {
          throw new TlsException(702, "Functionality not available");
        }
        LogInfo("Successfully created certificate, setting it to the Certificate property.");
        LogStoreContent(storeContent, "Created certificate content");
        string s1 = "UseInternalSecurityAPI=" + UseInternalApi.ToString();
        // The new certificate is reloaded from storeType and storeContent with the subject as
        // selector, and records the UseInternalApi value in force during this call.
        SetCertificate(new CertificateData(storeType, storeContent, storePassword, f, s1));
      }
      finally
      {
        UseInternalApi = prevUseInternalApi;
      }
    }

    internal async Task IssueCertificateAsync(string f, int n)
    {
      // The current certificate is the issuer and must be set; only store types 0 and 1 are
      // handled, and any other type throws 702.
      LogInfo("Issuing a certificate:\n\tSubject: " + f + "\n\tSerial Number: " + n.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityTime.ToString() + "\n\tIssuer Subject: " + certificate.it() + "\n\tCSP: " + cspName + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureHash);
      if (storeType == 0 || storeType == 1)
      {
        LogInfo("Issuing certificate and setting it to the Certificate property.");
        byte[] xs = CertificateUtil.K(f, n, storePassword, validityOffset, validityTime, certificate,
          certificate.d(), 
          customExtensions.C() > 0 ? customExtensions : GetCertExtensions(), 
          keyLength, signatureHash, publicKeyAlgorithm,
          ToEncryptionOid(pfxKeyEncryptionAlgorithm), ToEncryptionOid(pfxCertEncryptionAlgorithm));
        LogInfo("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
        CertificateDecoder oepc = new CertificateDecoder();
        oepc.b(xs, false, storePassword);
        // The issued certificate is always imported with the software KSP and no migration
        // password, whatever kspName holds.
        ImportIntoSystemStore(oepc, storePassword, f, "Microsoft Software Key Storage Provider", "");
      }
      else
      {
        throw new TlsException(702, "Functionality not available");
      }
      LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
      // Replaces the issuer with a certificate reloaded from the store by subject.
      SetCertificate(new CertificateData(storeType, storeContent, storePassword, f));
    }

    internal async Task ClearCertificateAsync()
    {
      if (certificate == null)
      {
        string msg = "A certificate must be specified prior to this operation.";
        throw new TlsException(272, msg);
      }
      // certificate.V() runs before the reference is cleared through SetCertificate.
      certificate.V();
      SetCertificate((CertificateData)null);
    }

    internal async Task GenerateKeyAsync(string keyName)
    {
      // An existing key with this name in the KSP is refused unless replaceKey is set; this check
      // runs only when EmptyArrays.M() holds.
      if (EmptyArrays.M() && OsVersion.A(keyName, kspName) && !replaceKey) throw new TlsException(221, "Could not generate key: A key with that name already exists.");
      if (kspName.Equals("Microsoft Platform Crypto Provider") && !IsInternalApi())
      {
        throw new TlsException(702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
      }
      createdKeys.WJ();
      try
      {
        // RSA is used when no algorithm is set, and DSA whenever the CSP name contains DSS,
        // whatever the algorithm.
        string algorithm = TextHelper.NN(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
        vS key = CertificateUtil.cK(cspName.Contains("DSS") ? "DSA" : algorithm, keyLength);
        if (EmptyArrays.M() && !key.E())
        {
          if (kspName.Equals("Microsoft Platform Crypto Provider"))
          {
            byte[] keyBlob = CertificateUtil.BC(key);
            // Flags combine 128 for replaceKey and 32 for storeType 1, so both set give 160.
            uint flags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
            OsVersion.c(keyName, keyBlob, flags, keyType, kspName, CertificateUtil.Bv(key.bzs), tpmMigrationPassword);
          }
          else
          {
            string keyPem = CertificateUtil.cU(key, "");
            uint flags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
            OsVersion.c(keyName, CertificateUtil.Fa(keyPem, "PRIVATE KEY"), flags, keyType, kspName, "PKCS8_PRIVATEKEY", "");
          }
        }
        key.K(keyName);
        createdKeys.s(key);
      }
      catch (Exception ex)
      {
        throw new TlsException(202, "Key creation failed: " + TlsException.K(ex));
      }
    }

    internal async Task DeleteKeyAsync(string keyName)
    {
      // Requires EmptyArrays.M(); QD.B may change the provider name that later calls use.
      if (!EmptyArrays.M()) throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
      string provider = cspName;
      uint providerType = QD.B(ref provider);
      if (IsInternalApi())
      {
        IntPtr handle = IntPtr.Zero;
        try
        {
          // When OsVersion.apd returns false, KSP deletion through OsVersion.U is tried, and 221
          // is thrown only when that call throws too. The handle is passed to OsVersion.apg in
          // finally whenever it is non-zero.
          if (!OsVersion.apd(ref handle, keyName, provider, providerType, 16u))
          {
            try
            {
              OsVersion.U(keyName, (uint)(storeType == 1 ? 32 : 0), kspName);
              return;
            }
            catch (Exception)
            {
            }
            throw new TlsException(221, "Could not delete keyset.");
          }
        }
        finally
        {
          if (handle != IntPtr.Zero)
          {
            OsVersion.apg(handle, 0u);
          }
        }
      }
      else
      {
        // Without IsInternalApi, an RSACryptoServiceProvider is bound to the named container with
        // PersistKeyInCsp false and then cleared, which removes the key container from the CSP.
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters((int)providerType, provider, keyName));
        rsa.PersistKeyInCsp = false;
        rsa.Clear();
      }
    }

    internal async Task<string> CreateCsrAsync(string subject, string keyName)
    {
      try
      {
        CertificateCollection attributes = new CertificateCollection();
        ChunkBuffer extensions = null;
        // Each certificate extension becomes an OID and value entry. The list is created lazily,
        // so when there are no entries no attribute is added.
        for (int i = 0; i < certExtensions.C(); i++)
        {
          UQ ext = (UQ)certExtensions[i];
          ChunkBuffer entry = new ChunkBuffer();
          entry.Sb();
          entry.sJ(ext.W());
          entry.sU(ext.V());
          if (extensions == null)
          {
            extensions = new ChunkBuffer();
            extensions.Sb();
          }
          extensions.sg(entry);
        }
        if (!TextHelper.NN(requestSubjectAltNames))
        {
          Nj names = CertificateUtil.Pk(requestSubjectAltNames);
          ChunkBuffer entry = new ChunkBuffer();
          entry.Sb();
          entry.sJ("2.5.29.17");
          entry.sU(((QL)names).s());
          if (extensions == null)
          {
            extensions = new ChunkBuffer();
            extensions.Sb();
          }
          extensions.sg(entry);
        }
        // Usage flags are added only when greater than zero, while alternative names and extended
        // key usage are added only when non-empty.
        if (requestUsageFlags > 0)
        {
          RD usageBits = new RD();
          usageBits.bwa = TextHelper.Q(requestUsageFlags, 2);
          ChunkBuffer entry = new ChunkBuffer();
          entry.Sb();
          entry.sJ("2.5.29.15");
          entry.sU(usageBits.s());
          if (extensions == null)
          {
            extensions = new ChunkBuffer();
            extensions.Sb();
          }
          extensions.sg(entry);
        }
        if (!TextHelper.NN(requestExtendedKeyUsage))
        {
          ChunkBuffer entry = new ChunkBuffer();
          entry.Sb();
          entry.sJ("2.5.29.37");
          entry.sU(CertificateUtil.BL(requestExtendedKeyUsage));
          if (extensions == null)
          {
            extensions = new ChunkBuffer();
            extensions.Sb();
          }
          extensions.sg(entry);
        }
        if (extensions != null)
        {
          Lh attribute = new Lh();
          QB values = new QB();
          values.Y(extensions.SF());
          // Every entry is wrapped in one PKCS#9 extension request attribute (OID
          // 1.2.840.113549.1.9.14).
          attribute.M.M = "1.2.840.113549.1.9.14";
          attribute.G.n(values);
          attributes.Add(attribute);
        }
        vS key = createdKeys.U("CSRKey");
        if (key != null) LogInfo("Using private key specified by the CSRKey setting.");
        // Without a CSRKey, an existing software KSP key of this name is loaded; otherwise a new
        // key is generated with the same algorithm rules as GenerateKeyAsync.
        if (key == null)
        {
          if (EmptyArrays.M() && OsVersion.A(keyName, "Microsoft Software Key Storage Provider"))
          {
            key = new vS();
            byte[] keyBlob = OsVersion.h(keyName);
            CertificateUtil.G(key, keyBlob, false, false, "");
          }
          else
          {
            string algorithm = TextHelper.NN(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
            key = CertificateUtil.cK(cspName.Contains("DSS") ? "DSA" : algorithm, keyLength);
          }
        }
        TR request = CertificateUtil.q(key, subject, signatureHash, attributes);
        return TextHelper.Ub(TextHelper.r(request.s(), "CERTIFICATE REQUEST"));
      }
      catch (Exception ex)
      {
        // Any failure, including key errors, is rethrown as 285 with the original exception
        // attached.
        throw new TlsException(ex, 285, ex.Message);
      }
    }

    internal async Task ImportSignedCsrAsync(byte[] data, string keyName)
    {
      // Requires EmptyArrays.M(), and opens the configured store before looking at the data.
      if (!EmptyArrays.M()) throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
      IL store = OpenStore();
      // Data that starts with the PKCS7 PEM header is decoded through a jI object of type 12
      // before it is imported.
      if (ConnectionSettings.Q(data, TextHelper.UO("-----BEGIN PKCS7-----")))
      {
        LogInfo("Decoding signed CSR from PKCS#7 format.");
        jI pkcs7 = new jI();
        pkcs7.J(12, data, "");
        data = pkcs7.s();
      }
      try
      {
        LogInfo("Importing signed CSR into current certificate store.");
        store.f(data, keyName, cspName, keyType);
      }
      finally
      {
        store.yL();
      }
      LogInfo("Successfully imported signed CSR into current certificate store.");
    }
  }
}
