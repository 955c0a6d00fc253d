/*
 * Holds the settings and working state for creating, issuing, importing, exporting, listing and
 * validating certificates and keys, and dispatches the string-based configuration settings that
 * read or change that state. Most operations share one current certificate and one store
 * description made of certStoreType, storeContent and storePassword. Creation and issuance build a
 * PFX, write it to the place the store type selects, and then load it back as the current
 * certificate; import, listing and CSR import open the store described by those same fields.
 * Listing methods set output to a new StringWriter and return its text. The Report methods raise
 * the matching event and append one line to output, so output must be set before any of them runs.
 * Extensions set while no certificate is loaded collect in customExtensions and, when non-empty,
 * replace the loaded certificate's extensions when a PFX is built.
 */
using System;
using System.IO;

namespace KerberosClient
{
    internal partial class CertificateComponent : PlatformInfo, IPkcs11Events
    {
        // Registry name for certificate stores
        private const string SystemCertificatesKey = "Software\\Microsoft\\SystemCertificates";
        /// <summary>
        /// Log type that LogMessage passes with every message at level 1.
        /// </summary>
        public const string InfoCategory = "Info";
        public const int DefaultKeyLength = 2048;

        /// <summary>
        /// The current certificate, or null when none is set. SaveCertificate, DeleteCertificate,
        /// ExportCertificate and ListCertificateChain throw error 272 while it is null.
        /// IssueCertificate, SignCsr and the CRL and OCSP checks read it without that check.
        /// </summary>
        private Certificate certificate = new Certificate();

        /// <summary>
        /// Returns the live list object, so any change a caller makes to it is seen by GenerateCsr
        /// and by certificate creation.
        /// </summary>
        internal BribeNex.KeyChecks.ObjectList GetCertExtensions() { return certExtensions; }
        /// <summary>
        /// Refreshed from every non-null certificate passed to SetCertificate. GenerateCsr copies
        /// its entries into the request. CreateCertificate and IssueCertificate use it only while
        /// customExtensions is empty.
        /// </summary>
        private BribeNex.KeyChecks.ObjectList certExtensions = new BribeNex.KeyChecks.ObjectList();
        /// <summary>
        /// NamedBlob entries hold the extension OID as the name and the encoded value as the data.
        /// The hidden flag is what the CertCustomExtensionCritical setting reads and writes.
        /// Entries come from the indexed CertCustomExtension settings, or from the usage,
        /// alternative-name and basic-constraints setters when no certificate is loaded.
        /// </summary>
        private BribeNex.KeyChecks.ObjectList customExtensions = new BribeNex.KeyChecks.ObjectList();
        internal Certificate GetCertificate() { return certificate; }
        /// <summary>
        /// Passing null clears the certificate but leaves certExtensions holding the list of the
        /// last non-null certificate. ResetState and DeleteCertificate both pass null.
        /// </summary>
        internal void SetCertificate(Certificate value) { certificate = value; if (null != value) certExtensions = value.GetExtensions(); }
        internal void SetCertStoreType(int value) { certStoreType = value; }
        internal int GetCertStoreType() { return certStoreType; }
        /// <summary>
        /// Stores the whole array through SetCertContentRange. A null array fails on value.Length
        /// before anything is stored.
        /// </summary>
        internal void SetCertContent(byte[] value) { SetCertContentRange(value, 0, value.Length); }
        /// <summary>
        /// What storeContent means depends on certStoreType. For types 2 and 6 it holds a file
        /// path, for 3 and 7 it holds store data, and otherwise it is passed as is to the store's
        /// Import.
        /// </summary>
        internal void SetCertContentRange(byte[] value, int offset, int length) { storeContent = TextUtil.CopyRange(value, offset, length); }
        internal byte[] GetCertContent() { return storeContent; }
        internal void SetStorePassword(string value) { storePassword = value; }
        internal string GetStorePassword() { return storePassword; }
        internal int GetValidityTime() { return validityTime; }
        internal void SetValidityTime(int value) { validityTime = value; }
        internal int GetKeyLength() { return keyLength; }
        internal void SetKeyLength(int value) { keyLength = value; }
        internal int GetKeyType() { return keyType; }
        /// <summary>
        /// Rejects any value but 1 or 2 with error 202. ResetState sets 1. The value reaches native
        /// key import in CreateKey and ImportKey in ImportSignedCsr.
        /// </summary>
        internal void SetKeyType(int value) { if (value != 2 && value != 1) throw new MailException(202, "KeyType must be either 1 or 2."); keyType = value; }
        internal string GetCsp() { return csp; }
        internal void SetCsp(string value) { csp = value; }
        internal string GetKsp() { return ksp; }
        internal void SetKsp(string value) { ksp = value; }
        internal int GetPublicExponent() { return publicExponent; }
        internal void SetPublicExponent(int value) { publicExponent = value; }
        /// <summary>
        /// A null issuer name is stored as an empty string.
        /// </summary>
        internal void SetIssuerName(string value) { issuerName = (null != value) ? value : ""; }
        /// <summary>
        /// A null value is treated as empty before hashing. ResetState seeds this with the current
        /// tick count, so each reset produces a different value.
        /// </summary>
        internal void SetPasswordHash(string value) { 
                if (value == null)
                {
                    value = "";
                } 

                passwordHash = TextUtil.Hash(8, value); }        
        /// <summary>
        /// Null becomes an empty string. The value is used by CreateCertificate, IssueCertificate,
        /// GenerateCsr and SignCsr.
        /// </summary>
        internal void SetSignatureAlgorithm(string value) { signatureAlgorithm = (null != value) ? value : ""; }
        internal string GetSignatureAlgorithm() { return signatureAlgorithm; }
        /// <summary>
        /// Null becomes an empty string. CreateKey and GenerateCsr treat an empty value as RSA.
        /// </summary>
        internal void SetPublicKeyAlgorithm(string value) { publicKeyAlgorithm = (null != value) ? value : ""; }
        internal string GetPublicKeyAlgorithm() { return publicKeyAlgorithm; }
        internal string GetCaCertFilePaths() { return caCertFilePaths; }
        internal void SetCaCertFilePaths(string value) { caCertFilePaths = value; }
        internal string GetExportFormat() { return exportFormat; }
        internal void SetExportFormat(string value) { exportFormat = value; }
        internal bool GetExportPrivateKey() { return exportPrivateKey; }
        internal void SetExportPrivateKey(bool value) { exportPrivateKey = value; }
        internal byte[] GetOutputCert() { return outputCert; }
        /// <summary>
        /// Maps the output format case-insensitively. For example, "opensshpublickey" gives
        /// "OpenSSH", and "PEM" is returned unchanged.
        /// </summary>
        internal string GetEffectiveOutputFormat() { return TextUtil.EqualsIgnoreCase(certificateOutputFormat, "OpenSSHPublicKey") ? "OpenSSH" : certificateOutputFormat; }
        internal void SetMaskSensitiveData(bool value) { maskSensitiveData = value; }
        internal bool GetMaskSensitiveData() { return maskSensitiveData; }

        /// <summary>
        /// Same value as DefaultKeyLength. It is used for key generation in CreateKey, GenerateCsr
        /// and CreatePfx.
        /// </summary>
        private int keyLength = 2048;
        /// <summary>
        /// Passed to the native import calls as the add action. GetImportActionName turns the
        /// default of 3 into its name for the log.
        /// </summary>
        private int importCertAction = 3;
        /// <summary>
        /// 99 means no format check. ParseCertificate calls CheckImportStoreType only when the
        /// ImportCertStoreType setting has changed this value.
        /// </summary>
        private int importCertStoreType = 99;
        /// <summary>
        /// Passed with validityOffset to CreatePfx and to the CSR-signing calls.
        /// </summary>
        private int validityTime = 365;

        private string certComment = "";
        private string issuerName = "";
        private string passwordHash = "";
        /// <summary>
        /// Used when creating, issuing and signing certificates. GenerateCsr also uses this field,
        /// not its own csrSignatureAlgorithm argument.
        /// </summary>
        private string signatureAlgorithm = "SHA256";
        private string publicKeyAlgorithm = "";
        private string storePassword = "";
        /// <summary>
        /// A csp name containing "DSS" makes CreateKey and GenerateCsr generate a DSA key.
        /// ListCryptoProviders enumerates containers under this provider.
        /// </summary>
        private string csp = "Microsoft Base Cryptographic Provider v1.0";
        /// <summary>
        /// Compared against the platform crypto provider name to route creation, parsing and key
        /// creation onto the TPM paths. Those paths require CanUseInternalApi.
        /// </summary>
        private string ksp = "Microsoft Software Key Storage Provider";
        /// <summary>
        /// The default store name, used by the Windows store types 0 and 1. ResetState restores it.
        /// </summary>
        private byte[] storeContent = TextUtil.EncodeString("MY");
        private byte[] outputCert = PlatformInfo.EmptyBytes;
        /// <summary>
        /// Holds either an algorithm name or an OID. GetEncryptionAlgorithmOid converts it at each
        /// use, and ResetState may replace the default with the PBES1 value.
        /// </summary>
        private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
        private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
        /// <summary>
        /// A semicolon-separated list of CA bundle paths. It is passed to ValidateChain and to
        /// ChainPolicyBuilder for CRL and OCSP checks.
        /// </summary>
        private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
        /// <summary>
        /// Used only by GenerateCsr. An empty value adds no alternative-name extension to the
        /// request.
        /// </summary>
        private string requestSubjectAltNames = "";
        /// <summary>
        /// Used only by GenerateCsr. An empty value adds no extended key usage extension to the
        /// request.
        /// </summary>
        private string requestExtendedKeyUsage = "";
        /// <summary>
        /// Setting ExportFormat through GetConfigSetting also sets exportPrivateKey back to true.
        /// </summary>
        private string exportFormat = "PFX";
        /// <summary>
        /// Read by SaveCertificate through GetEffectiveOutputFormat.
        /// </summary>
        private string certificateOutputFormat = "PEM";
        private bool exportPrivateKey = true;
        /// <summary>
        /// Holds the keys from CreateKey and the CSRKey setting. CreateKey resets it first, which
        /// also drops any CSRKey entry.
        /// </summary>
        private CertificateStore keyStore = new CertificateStore();
        /// <summary>
        /// At the default of 1, LogMessage output passes and LogCertificateContent, which needs 3,
        /// is suppressed.
        /// </summary>
        private int logLevel = 1;
        private bool maskSensitiveData = true;
        /// <summary>
        /// Passed to ValidateChain when ListCertificateChain runs.
        /// </summary>
        private bool searchMachineStore = true;
        /// <summary>
        /// Passed as the time point to certificate validity checks and to the CRL and OCSP checks.
        /// Empty by default.
        /// </summary>
        private string certValidateTimePoint = "";
        private string pkcs11SlotId = "";
        /// <summary>
        /// Used for TPM key import. A non-empty value also enables the key copy branch in
        /// ExportCertificate.
        /// </summary>
        private string tpmMigrationPassword = "";

        // Events
        private event NativeCrypto.StoreEnumCallback storeEnumCallback;

        /// <summary>
        /// True only on Windows with UseNativeSecurity on and useInternalSecurityApi off. A true
        /// result selects the CapiStore and native enumeration paths.
        /// </summary>
        internal bool CanUseInternalApi()
        {
            return IsWindows() && UseNativeSecurity && !useInternalSecurityApi;
        }

        /// <summary>
        /// The native store enumeration in the two List*Stores methods calls back through this
        /// delegate. Holding it in a field keeps it reachable while that native code runs.
        /// </summary>
        private void InitStoreCallback()
        {
            storeEnumCallback = OnStoreEnumerated;
        }

        /// <summary>
        /// Same as the three-argument constructor with internalApi set to false.
        /// </summary>
        internal CertificateComponent(object events, object owner) : this(events, owner, false)
        {
        }

        /// <summary>
        /// Keeps events only when the object implements ICertificateEvents; otherwise events stays
        /// null and the Report methods only write to output.
        /// </summary>
        internal CertificateComponent(object events, object owner, bool internalApi) : base(owner)
        {
            if (events is ICertificateEvents value)
                this.events = value;
            useInternalSecurityApi = internalApi;
            // The callback is only needed where CanUseInternalApi can be true, which requires
            // Windows and internalApi false.
            if (!internalApi && IsWindows())
            {
                InitStoreCallback();
            }
            // Runs last, so state set before it is overwritten by the reset defaults.
            ResetState();
        }


        /// <summary>
        /// Encodes the bytes with TextUtil.Encode mode 8 and returns the result as text.
        /// </summary>
        private string EncodeToText(byte[] data)
        {
            return TextUtil.AsText(TextUtil.Encode(8, data));
        }


        private int keyType;
        private int publicExponent;
        private int certStoreType;
        /// <summary>
        /// Passed as the validity offset to CreatePfx and to the CSR-signing calls. Set only
        /// through CertValidityOffset.
        /// </summary>
        private int validityOffset;
        /// <summary>
        /// Lets CreateKey overwrite an existing native key. It also adds a flag to the native key
        /// import.
        /// </summary>
        private bool replaceKey;
        /// <summary>
        /// When true, ExportCertificate PEM-wraps P7B output and Base64-encodes PFX or PKCS12
        /// output before writing the file.
        /// </summary>
        private bool encodeExportedCert;
        /// <summary>
        /// Reassigned by every listing method. The Report methods write to it, so calling one
        /// before any listing method has run fails on null.
        /// </summary>
        private System.IO.StringWriter output = null;
        private ICertificateEvents events = null;

        /// <summary>
        /// Key usage bits for GenerateCsr. Zero or a negative value adds no key usage extension.
        /// </summary>
        private int requestUsageFlags;
        /// <summary>
        /// Public and changeable. CreateCertificate and IssueCertificate override it for some key
        /// algorithms and restore it in a finally block.
        /// </summary>
        public bool useInternalSecurityApi;
        /// <summary>
        /// When true, a JWK export adds the certificate chain to the attributes under "JWK_6_x5c".
        /// </summary>
        private bool jwkExportX5c;
        /// <summary>
        /// Created lazily by the PKCS11DllPath setting. ResetState releases it but keeps the
        /// reference.
        /// </summary>
        private Pkcs11Token pkcs11Token = null;
        /// <summary>
        /// Passed as "ListMode=" to the token used by ListCertificates. A value of 1 also makes
        /// this component the token's event sink.
        /// </summary>
        private int pkcs11ListMode;
        /// <summary>
        /// Passed to CapiStore.ExportPfx by ExportPfxFromStore.
        /// </summary>
        private bool exportCertChain;



        /// <summary>
        /// Target of the IPkcs11Events forwarders at the end of the class. While this is null,
        /// those calls do nothing.
        /// </summary>
        private IPkcs11Events pkcs11Events = null;
        public void SetPkcs11Events(IPkcs11Events value) { pkcs11Events = value; }



        /// <summary>
        /// Each branch matches one setting name. A bare setting returns the current value;
        /// otherwise the value is stored and the method falls through to return an empty string.
        /// Branches that also test IsBare or IsWindows pass non-matching cases on down the chain,
        /// and unknown names go to the base class.
        /// </summary>
        protected internal override string GetConfigSetting(SettingEntry setting)
        {
            if (setting.NameMatches("CertValidityTime"))
            {
                if (setting.IsBare())
                    return GetValidityTime().ToString();
                else
                    SetValidityTime(setting.GetInt());
            }
            else if (setting.NameMatches("CertValidityOffset"))
            {
                if (setting.IsBare())
                    return this.validityOffset.ToString();
                else
                    this.validityOffset = setting.GetInt();
            }
            else if (setting.NameMatches("CertKeyLength"))
            {
                if (setting.IsBare())
                    return GetKeyLength().ToString();
                else
                    SetKeyLength(setting.GetInt());
            }
            else if (setting.NameMatches("CertIssuerCertURL") && setting.IsBare())
            {
                // With no certificate loaded, returns an empty string.
                if (GetCertificate() is null)
                    return "";
                var authorityInfo = GetCertificate().GetAuthorityInfo();
                // The list alternates an access-method OID at even indexes with its
                // AccessDescription at the next index, so it steps by 2. For four entries, indexes
                // 0 and 2 are tested.
                for (int i = 0; i < authorityInfo.Size(); i += 2)
                {
                    // Matches the CA issuers access method of the X.509 authority information
                    // access extension.
                    if (authorityInfo.Get(i).Equals("1.3.6.1.5.5.7.48.2"))
                        return ((AccessDescription)authorityInfo.Get(i + 1)).Location;
                }
                return "";
            }
            else if (setting.NameMatches("CSP"))
            {
                if (setting.IsBare())
                    return GetCsp();
                else
                    SetCsp(setting.GetValue());
            }
            else if (setting.NameMatches("KSP"))
            {
                if (setting.IsBare())
                    return GetKsp();
                else
                    SetKsp(setting.GetValue());
            }
            else if (setting.NameMatches("CertKeyType"))
            {
                if (setting.IsBare())
                    return GetKeyType().ToString();
                else
                    SetKeyType(setting.GetInt());
            }
            else if (setting.NameMatches("CertFriendlyName"))
            {
                // Returns the common name only when read with a certificate loaded. In every other
                // case it falls through to an empty string.
                if (setting.IsBare() && certificate is not null)
                    return certificate.GetCommonName();
            }
            else if (setting.NameMatches("CertificateOutputFormat"))
            {
                if (setting.IsBare())
                    return certificateOutputFormat;
                else
                    certificateOutputFormat = setting.GetValueText();
            }
            else if (setting.NameMatches("ExportFormat"))
            {
                if (setting.IsBare())
                    return exportFormat;
                else
                {
                    // Changing the format also turns private-key export back on.
                    exportFormat = setting.GetValueText();
                    exportPrivateKey = true;
                }
            }
            else if (setting.NameMatches("CertComment"))
            {
                if (setting.IsBare())
                    return certComment;
                else
                    certComment = setting.GetValue();
            }
            else if (setting.NameMatches("ImportCertAction"))
            {
                if (setting.IsBare())
                    return importCertAction.ToString();
                else
                    importCertAction = setting.GetInt();
            }
            else if (setting.NameMatches("CertSignatureAlgorithm"))
            {
                if (setting.IsBare())
                    return GetSignatureAlgorithm();
                else
                    SetSignatureAlgorithm(setting.GetValue());
            }
            else if (setting.NameMatches("CertPublicKeyAlgorithm"))
            {
                if (setting.IsBare())
                    return GetPublicKeyAlgorithm();
                else
                    SetPublicKeyAlgorithm(setting.GetValue());
            }
            else if (setting.NameMatches("ReplaceKey"))
            {
                if (setting.IsBare())
                    return replaceKey.ToString();
                else
                    replaceKey = setting.GetBool();
            }
            else if (setting.NameMatches("KeyFormat"))
            {
                // Reads or writes a static value on CertificateHelper, so the change affects every
                // instance.
                if (setting.IsBare())
                    return CertificateHelper.ParseCounter.ToString();
                else
                    CertificateHelper.ParseCounter = setting.GetInt();
            }
            else if (setting.NameMatches("RequestSubjectAltNames"))
            {
                if (setting.IsBare())
                    return requestSubjectAltNames;
                else
                    requestSubjectAltNames = setting.GetValueText();
            }
            else if (setting.NameMatches("RequestUsageFlags"))
            {
                if (setting.IsBare())
                    return requestUsageFlags.ToString();
                else
                    requestUsageFlags = setting.GetInt();
            }
            else if (setting.NameMatches("RequestExtendedKeyUsage"))
            {
                if (setting.IsBare())
                    return requestExtendedKeyUsage;
                else
                    requestExtendedKeyUsage = setting.GetValueText();
            }
            else if (setting.NameMatches("CertUsageFlags"))
            {
                if (setting.IsBare())
                {
                    // Reads the key usage extension from the loaded certificate, or from
                    // customExtensions when none is loaded, and converts it to a bit mask.
                    int usageFlags = CertificateHelper.ReadKeyUsageBits(null == certificate ? GetCustomExtension("2.5.29.15") : certificate.GetExtensionValue("2.5.29.15"));
                    return usageFlags.ToString();
                }
                else
                {
                    if (certificate is not null)
                    {
                        // The extension setters are wrapped so the certificate counts as new while
                        // they run. The finally block restores the previous state even when the
                        // setter throws.
                        bool wasNew = certificate.IsNew();
                        try
                        {
                            certificate.SetIsNew(true);
                            certificate.SetKeyUsageFlags(setting.GetInt());
                        }
                        finally
                        {
                            certificate.SetIsNew(wasNew);
                        }
                    }
                    else
                    {
                        byte[] encoded = null;
                        // A mask of zero leaves encoded null, so SetCustomExtension removes any
                        // stored key usage entry instead of adding one.
                        if (setting.GetInt() != 0)
                        {
                            encoded = new ExtensionBuilder() { Bits = TextUtil.ToBitString(setting.GetInt(), 2) }.Encode();
                        }
                        SetCustomExtension("2.5.29.15", encoded);
                    }
                }
            }
            else if (setting.NameMatches("CertUsage"))
            {
                // Same source as CertUsageFlags, but returns the bits formatted as text.
                if (setting.IsBare())
                    return CertificateHelper.FormatKeyUsage(CertificateHelper.ReadKeyUsageBits(null == certificate ? GetCustomExtension("2.5.29.15") : certificate.GetExtensionValue("2.5.29.15")));
                else
                {
                    if (certificate is not null)
                    {
                        bool wasNew = certificate.IsNew();
                        try
                        {
                            certificate.SetIsNew(true);
                            certificate.SetKeyUsageText(setting.GetValue());
                        }
                        finally
                        {
                            certificate.SetIsNew(wasNew);
                        }
                    }
                    else
                    {
                        byte[] encoded = null;
                        // Without a certificate, the value is read as an integer bit mask, the
                        // same as for CertUsageFlags.
                        if (setting.GetInt() != 0)
                        {
                            encoded = new ExtensionBuilder() { Bits = TextUtil.ToBitString(setting.GetInt(), 2) }.Encode();
                        }
                        SetCustomExtension("2.5.29.15", encoded);
                    }
                }
            }
            else if (setting.NameMatches("SubjectAltNames") || setting.NameMatches("CertSubjectAltNames"))
            {
                if (setting.IsBare())
                {
                    // Returns an empty string when no alternative-name extension exists in the
                    // chosen source.
                    byte[] data = null != certificate ? certificate.GetExtensionValue("2.5.29.17") : GetCustomExtension("2.5.29.17");
                    return (null != data) ? CertificateHelper.DecodeSubjectAltNames(data) : "";
                }
                else
                {
                    if (certificate is not null)
                    {
                        bool wasNew = certificate.IsNew();
                        try
                        {
                            certificate.SetIsNew(true);
                            certificate.SetAltNames(setting.GetValue());
                        }
                        finally
                        {
                            certificate.SetIsNew(wasNew);
                        }
                    }
                    else
                    {
                        // An empty value yields null, which removes the stored alternative-name
                        // entry.
                        byte[] data = TextUtil.IsNullOrEmpty(setting.GetValue()) ? null : CertificateHelper.ParseSubjectAltNames(setting.GetValue()).Encode();
                        SetCustomExtension("2.5.29.17", data);
                    }
                }
            }
            else if (setting.NameMatches("CertExtendedKeyUsage"))
            {
                // Formats the extended key usage OIDs from the certificate, or from
                // customExtensions when no certificate is loaded.
                if (setting.IsBare())
                    return CertificateHelper.FormatObjectIdentifiers(null != certificate ? certificate.GetExtensionValue("2.5.29.37") : GetCustomExtension("2.5.29.37"));
                else
                {
                    if (certificate is not null)
                    {
                        bool wasNew = certificate.IsNew();
                        try
                        {
                            certificate.SetIsNew(true);
                            certificate.SetEnhancedKeyUsage(setting.GetValue());
                        }
                        finally
                        {
                            certificate.SetIsNew(wasNew);
                        }
                    }
                    else
                    {
                        // An empty value removes the stored entry. Otherwise the value is parsed
                        // into an encoded OID list.
                        byte[] data = TextUtil.IsNullOrEmpty(setting.GetValue()) ? null : CertificateHelper.ParseObjectIdentifiers(setting.GetValue());
                        SetCustomExtension("2.5.29.37", data);
                    }
                }
            }
            else if (setting.NameMatches("BasicConstraints"))
            {
                if (setting.IsBare())
                {
                    byte[] data = (null != certificate ? certificate.GetExtensionValue("2.5.29.19") : GetCustomExtension("2.5.29.19"));
                    // Basic constraints are read and written as hex of the encoded extension
                    // value. A missing extension reads as an empty string.
                    return ((null != data) ? TextUtil.ToHex(data) ?? "" : "");
                }
                else
                {
                    if (certificate is not null)
                    {
                        bool wasNew = certificate.IsNew();
                        try
                        {
                            certificate.SetIsNew(true);
                            certificate.SetExtensionValue("2.5.29.19", TextUtil.FromHex(setting.GetValueText()));
                        }
                        finally
                        {
                            certificate.SetIsNew(wasNew);
                        }
                    }
                    else
                    {
                        byte[] data = TextUtil.FromHex(setting.GetValueText());
                        SetCustomExtension("2.5.29.19", data);
                    }
                }
            }
            else if (setting.NameMatches("CertIsGenerated") && setting.IsBare())
            {
                // True only when a certificate is loaded and reports key material.
                return (null != certificate && certificate.HasKeyMaterial()).ToString();
            }
            else if (setting.NameMatches("ExportedCert"))
            {
                // This branch has no IsBare test, so it also returns the exported data when a
                // value is supplied. Binary output is encoded with TextUtil.Encode mode 8; text
                // output is returned as is.
                return TextUtil.ToText(TextUtil.IsBinary(outputCert) ? TextUtil.Encode(8, outputCert) : outputCert);
            }
            else if (setting.NameMatches("SavedCert") && setting.IsBare())
            {
                return TextUtil.ToText(TextUtil.IsBinary(outputCert) ? TextUtil.Encode(8, outputCert) : outputCert);
            }
            else if (setting.NameMatches("JWKAlgorithm"))
            {
                if (setting.IsBare())
                {
                    // JWK fields live in the certificate's attribute dictionary under keys of the
                    // form "JWK_n_name". ExportCertificate strips the first six characters from
                    // these keys when it logs them.
                    if (certificate != null)
                        return (string)PlatformHelper.DictionaryGet(certificate.GetAttributes(), "JWK_2_alg");
                    else
                        return "";
                }
                else
                {
                    // The JWK attribute setters need a loaded certificate and throw error 202
                    // without one. The readers return an empty string instead.
                    if (certificate == null)
                        throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
                    PlatformHelper.DictionarySet(certificate.GetAttributes(), "JWK_2_alg", setting.GetValueText());
                }
            }
            else if (setting.NameMatches("JWKKeyId"))
            {
                if (setting.IsBare())
                {
                    if (certificate != null)
                        return (string)PlatformHelper.DictionaryGet(certificate.GetAttributes(), "JWK_2_kid");
                    else
                        return "";
                }
                else
                {
                    if (certificate == null)
                        throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
                    PlatformHelper.DictionarySet(certificate.GetAttributes(), "JWK_2_kid", setting.GetValueText());
                }
            }
            else if (setting.NameMatches("JWKKeyOps"))
            {
                if (setting.IsBare())
                {
                    if (certificate != null)
                        return (string)PlatformHelper.DictionaryGet(certificate.GetAttributes(), "JWK_1_key_ops");
                    else
                        return "";
                }
                else
                {
                    if (certificate == null)
                        throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
                    PlatformHelper.DictionarySet(certificate.GetAttributes(), "JWK_1_key_ops", setting.GetValueText());
                }
            }
            else if (setting.NameMatches("JWKUse"))
            {
                if (setting.IsBare())
                {
                    if (certificate != null)
                        return (string)PlatformHelper.DictionaryGet(certificate.GetAttributes(), "JWK_2_use");
                    else
                        return "";
                }
                else
                {
                    if (certificate == null)
                        throw new MailException(202, "Cert must be set before attempting to set this configuration setting.");
                    PlatformHelper.DictionarySet(certificate.GetAttributes(), "JWK_2_use", setting.GetValueText());
                }
            }
            else if (setting.NameMatches("JWKExportX5C"))
            {
                if (setting.IsBare())
                    return jwkExportX5c.ToString();
                else
                    jwkExportX5c = setting.GetBool();
            }
            else if (setting.NameMatches("CACertFilePaths"))
            {
                if (setting.IsBare())
                    return caCertFilePaths;
                else
                    caCertFilePaths = setting.GetValueText();
            }
            else if (setting.NameMatches("ImportCertFormat") && setting.IsBare())
            {
                return "";
            }
            else if (setting.NameMatches("CSRKey"))
            {
                if (setting.IsBare())
                {
                    // Returns the PKCS#8 text of the key stored under the name "CSRKey", or an
                    // empty string when there is none.
                    var csrKey = keyStore.FindKey("CSRKey");
                    return null != csrKey ? CertificateHelper.ExportPkcs8(csrKey) : "";
                }
                else
                {
                    CryptoKey key = new CryptoKey();
                    // Any parse failure is rethrown as error 202 with the original message.
                    try { CertificateHelper.ParsePemKey(key, setting.GetValueText()); }
                    catch (Exception ex) { throw new MailException(202, "Invalid key: " + MailException.GetMessage(ex)); }
                    // Public-only keys are rejected. GenerateCsr signs with this key, so it must
                    // be private.
                    if (!key.IsPrivate()) throw new MailException(202, "Invalid key. Private key is required.");
                    // Removes any earlier CSRKey entry before adding the new one, so at most one
                    // exists.
                    keyStore.RemoveKey("CSRKey");
                    key.SetName("CSRKey");
                    keyStore.AddKey(key);
                }
            }
            else if (setting.NameMatches("CreatedKey"))
            {
                // Returns an empty string when no private key has been created. A supplied value
                // replaces the empty string as the second argument to ExportPrivatePkcs8. The
                // private and public PKCS#8 texts are joined by NewLine, and this branch returns
                // them even when a value is supplied.
                if (!keyStore.HasPrivateKey())
                    return "";
                else if (setting.IsBare())
                    return CertificateHelper.ExportPrivatePkcs8(keyStore.ActiveKeyContainer(), "") + NewLine + CertificateHelper.ExportPublicPkcs8(keyStore.ActiveKeyContainer());
                else
                    return CertificateHelper.ExportPrivatePkcs8(keyStore.ActiveKeyContainer(), setting.GetValueText()) + NewLine + CertificateHelper.ExportPublicPkcs8(keyStore.ActiveKeyContainer());
            }
            else if (setting.NameMatches("LogLevel"))
            {
                if (setting.IsBare())
                    return logLevel.ToString();
                else
                    logLevel = setting.GetInt();
            }
            else if (setting.NameMatches("EncodeExportedCert"))
            {
                if (setting.IsBare())
                    return encodeExportedCert.ToString();
                else
                    encodeExportedCert = setting.GetBool();
            }
            else if (setting.NameMatches("ImportCertStoreType"))
            {
                if (setting.IsBare())
                    return importCertStoreType.ToString();
                else
                    importCertStoreType = setting.GetInt();
            }
            else if (setting.NameMatches("CertCustomExtensionCount"))
            {
                // Setting the count clears all existing entries and adds that many empty NamedBlob
                // objects, which the indexed settings below then fill.
                if (setting.IsBare()) return customExtensions.Size().ToString();
                else
                {
                    // Earlier custom extensions, including ones added by the usage setters, are
                    // lost here.
                    customExtensions.Clear();
                    for (int i = 0; i < setting.GetInt(); i++) customExtensions.Add(new NamedBlob());
                }
            }
            else if (setting.NameMatches("CertCustomExtensionCritical"))
            {
                // Only the upper bound is checked against the current count. An index at or past
                // the count gives error 202.
                if (setting.GetIndex() >= customExtensions.Size()) throw new MailException(202, "Index out of Extensions boundary");
                NamedBlob ext = (NamedBlob)customExtensions.Get(setting.GetIndex());
                // The NamedBlob hidden flag serves as the extension's critical flag.
                if (setting.IsBare()) return ext.GetHidden().ToString();
                else ext.SetHidden(setting.GetBool());
            }
            else if (setting.NameMatches("CertCustomExtensionOID"))
            {
                if (setting.GetIndex() >= customExtensions.Size()) throw new MailException(202, "Index out of Extensions boundary");
                NamedBlob ext = (NamedBlob)customExtensions.Get(setting.GetIndex());
                if (setting.IsBare()) return ext.GetName();
                else ext.SetName(setting.GetValueText());
            }
            else if (setting.NameMatches("CertCustomExtensionValue"))
            {
                if (setting.GetIndex() >= customExtensions.Size()) throw new MailException(202, "Index out of Extensions boundary");
                NamedBlob ext = (NamedBlob)customExtensions.Get(setting.GetIndex());
                // The extension value is read and written as hex.
                if (setting.IsBare()) return TextUtil.ToHex(ext.GetData());
                else ext.SetData(TextUtil.FromHex(setting.GetValueText()));
            }
            else if (setting.NameMatches("X509Algorithm") && setting.IsBare())
            {
                if (certificate is not null)
                    return certificate.GetSubjectKeyIdValue();
            }
            else if (setting.NameMatches("X509SignatureAlgorithm") && setting.IsBare())
            {
                if (certificate is not null)
                    return certificate.GetAuthorityKeyIdValue();
            }
            else if (setting.NameMatches("SearchMachineStore"))
            {
                if (setting.IsBare())
                    return searchMachineStore.ToString();
                else
                    searchMachineStore = setting.GetBool();
            }
            else if (IsWindows() && setting.NameMatches("PKCS11DllPath"))
            {
                // The token is created on first use and shares the component's LockObject.
                if (pkcs11Token == null) pkcs11Token = new Pkcs11Token(null, LockObject);
                if (setting.IsBare())
                    return pkcs11Token.GetDllPath();
                else
                    pkcs11Token.SetDllPath(setting.GetValueText());
            }
            else if (IsWindows() && setting.NameMatches("PKCS11ListSlots"))
            {
                // Returns an empty string until PKCS11DllPath has created the token.
                if (pkcs11Token == null) return "";
                pkcs11Token.RefreshSlots();
                string slotList = "";
                System.Collections.Generic.List<Pkcs11SlotInfo> slots = pkcs11Token.GetSlots();
                for (int i = 0; i < slots.Count; i++)
                {
                    Pkcs11SlotInfo slot = slots[i];
                    // Each slot becomes one NewLine-terminated line of seven semicolon-separated
                    // fields: slot ID, description, manufacturer ID, removable flag, token label,
                    // token model and token serial number.
                    slotList += slot.SlotId.ToString() + ";" + slot.Description + ";" + slot.ManufacturerId + ";" + slot.Removable.ToString() + ";" + slot.TokenLabel + ";" + slot.TokenModel + ";" + slot.TokenSerialNumber + NewLine;
                }
                return slotList;
            }
            else if (IsWindows() && setting.NameMatches("PKCS11ParseStore"))
            {
                // The value is split on ";". The first part is hex store content and the second is
                // the password, so at least two parts are needed. The store is loaded as type 20
                // and its DLL path and slot ID attributes are returned as "path;slot".
                var values = TextUtil.Split(setting.GetValueText(), ";");
                Certificate storeCert = new Certificate(20, TextUtil.FromHex(values[0]), values[1], "*");
                string dllPath = (string)PlatformHelper.DictionaryGet(storeCert.GetAttributes(), "PKCS11_DLL_PATH");
                int slotId = (int)PlatformHelper.DictionaryGet(storeCert.GetAttributes(), "PKCS11_SLOT_ID");
                return dllPath + ";" + slotId.ToString();
            }
            else if (IsWindows() && setting.NameMatches("PKCS11SlotId"))
            {
                if (setting.IsBare())
                    return pkcs11SlotId;
                else
                    pkcs11SlotId = setting.GetValueText();
            }
            else if (IsWindows() && setting.NameMatches("PKCS11ListMode"))
            {
                if (setting.IsBare())
                    return pkcs11ListMode.ToString();
                else
                    pkcs11ListMode = setting.GetInt();
            }
            else if (setting.NameMatches("HasOCSP") && setting.IsBare())
            {
                // With a certificate loaded, the result is True only when the authority
                // information access extension is present and non-empty.
                var hasExtension = certificate is null;
                if (certificate is not null)
                {
                    byte[] extension = certificate.GetExtensionValue("1.3.6.1.5.5.7.1.1");
                    hasExtension = (null != extension && 0 != extension.Length);
                }
                return hasExtension.ToString();
            }
            else if (setting.NameMatches("HasCRL") && setting.IsBare())
            {
                // With a certificate loaded, the result is True only when the CRL distribution
                // points extension is present and non-empty.
                var hasExtension = certificate is null;
                if (certificate is not null)
                {
                    byte[] extension = certificate.GetExtensionValue("2.5.29.31");
                    hasExtension = (null != extension && 0 != extension.Length);
                }
                return hasExtension.ToString();
            }
            else if (setting.NameMatches("CheckOCSP"))
            {
                // Runs the check whether the setting is read or written, and returns an empty
                // string when the check does not throw.
                CheckOcsp();
            }
            else if (setting.NameMatches("CheckCRL"))
            {
                CheckCrl();
            }
            else if (setting.NameMatches("CertValidateTimePoint"))
            {
                if (setting.IsBare())
                    return certValidateTimePoint;
                else
                    certValidateTimePoint = setting.GetValueText();
            }
            else if (setting.NameMatches("PFXKeyEncryptionAlgorithm"))
            {
                if (setting.IsBare())
                    return pfxKeyEncryptionAlgorithm;
                else
                {
                    // In FIPS mode, a PBES1 algorithm given by name or by OID is refused. The
                    // value is stored as given and converted to an OID only when used.
                    if (FipsMode && IsPbes1Algorithm(setting.GetValueText()))
                        throw new MailException(ErrFipsViolation, "PBES1 Algorithm " + setting.GetValueText() + " is not supported in FIPS mode.");
                    pfxKeyEncryptionAlgorithm = setting.GetValueText();
                }
            }
            else if (setting.NameMatches("PFXCertEncryptionAlgorithm"))
            {
                if (setting.IsBare())
                    return pfxCertEncryptionAlgorithm;
                else
                {
                    if (FipsMode && IsPbes1Algorithm(setting.GetValueText()))
                        throw new MailException(ErrFipsViolation, "PBES1 Algorithm " + setting.GetValueText() + " is not supported in FIPS mode.");
                    pfxCertEncryptionAlgorithm = setting.GetValueText();
                }
            }
            else if (setting.NameMatches("TPMMigrationPassword"))
            {
                if (setting.IsBare())
                    return tpmMigrationPassword;
                else
                    tpmMigrationPassword = setting.GetValueText();
            }
            else if (setting.NameMatches("MaskSensitiveData") || setting.NameMatches("MaskSensitive"))
            {
                // Both names read and write the same flag.
                if (setting.IsBare())
                    return GetMaskSensitiveData().ToString();
                else
                    SetMaskSensitiveData(setting.GetBool());
            }
            else if (setting.NameMatches("ExportCertChain"))
            {
                if (setting.IsBare())
                    return exportCertChain.ToString();
                else
                    exportCertChain = setting.GetBool();
            }
            else
            {
                // Names not matched above go to the base class, which decides the result.
                return base.GetConfigSetting(setting);
            }

            // Reached after every write and after reads that found nothing to return.
            return "";
        }


        #region BOSS Methods



        /// <summary>
        /// Parses the string into a new Certificate and makes it current, which also refreshes
        /// certExtensions.
        /// </summary>
        internal void SetCertificateFromData(string value) => SetCertificate(new Certificate(value));


        /// <summary>
        /// Exports only the certificate, without its private key, in the effective output format.
        /// The result stays in outputCert and is also written to fileName when one is given.
        /// </summary>
        internal void SaveCertificate(string fileName)
        {
            if (certificate == null) { string emsg = "A certificate must be specified prior to this operation."; throw new MailException(272, emsg); }
            string format = GetEffectiveOutputFormat();
            System.Collections.Hashtable extras = new System.Collections.Hashtable();
            // JWK output carries the certificate's JWK attributes through the extras table. A
            // non-empty comment is added for every format.
            if (TextUtil.EqualsIgnoreCase("JWK", format))
                PlatformHelper.DictionarySet(extras, "CertAttrs", certificate.GetAttributes());
            if (certComment.Length > 0)
                PlatformHelper.DictionarySet(extras, "Comment", certComment);
            try
            {
                // P7B takes the certificate's PKCS#7 bytes directly. Every other format goes
                // through ExportKey with the private key excluded and an empty password.
                if (TextUtil.EqualsIgnoreCase("P7B", format))
                    outputCert = certificate.GetPkcs7Bytes();
                else
                    outputCert = CertificateHelper.ExportKey(certificate.ExportPfx(), format, false, "", extras, GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
            }
            catch (MailException ex)
            {
                // Error 292 from the export is reported as error 202, naming the configured output
                // format rather than the effective one.
                if (ex.ErrorCode() == 292)
                {
                    var msg = String.Format("CertificateOutputFormat \"{0}\" not supported.", certificateOutputFormat);
                    throw new MailException(202, msg);
                }
                throw ex;
            }

            // An empty file name skips writing, and the data stays only in outputCert.
            if (!TextUtil.IsNullOrEmpty(fileName))
            {
                BribeNex.KeyChecks.CertFile fs = null;
                try
                {
                    fs = new BribeNex.KeyChecks.CertFile(fileName);
                    fs.Write(outputCert);
                }
                catch (MailException)
                {
                    // A failure before the file object exists is reported as "cannot open". A
                    // failure after that, including during the write, is reported as "cannot
                    // read".
                    if (fs == null) throw new MailException(ErrCannotOpenFile, "Cannot open certificate file.");
                    throw new MailException(ErrCannotReadFile, "Cannot read from certificate file.");
                }
                finally { if (fs != null) fs.Close(); }
            }
        }

        /// <summary>
        /// Builds a new certificate with its own key for the given subject and serial and stores it
        /// according to certStoreType. It then loads the result as the current certificate. A
        /// loaded certificate's data and extensions feed the build, and a null issuer is passed.
        /// </summary>
        internal void CreateCertificate(string subject, int serial)
        {
            // The override below is undone in the finally block, so an exception does not leave
            // the switch changed.
            bool original = this.useInternalSecurityApi;
            string keyAlg = this.publicKeyAlgorithm.ToUpper();
            // The TPM provider needs the native path. Ed25519, Ed448 and ECDSA_ algorithms force
            // useInternalSecurityApi on for this call.
            if (ksp.Equals("Microsoft Platform Crypto Provider"))
            {
                if (!CanUseInternalApi())
                    throw new MailException(ErrNotSupported, "TPM functionality is not supported when UseInternalSecurityAPI=true");
            }
            else if (keyAlg.Equals("ED25519") || keyAlg.Equals("ED448") || keyAlg.StartsWith("ECDSA_", StringComparison.Ordinal))
            {
                this.useInternalSecurityApi = true;
            }
            try
            {
                // Reports the possibly overridden switch to the Certificate constructor used for
                // the new certificate.
                string xtras = "UseInternalSecurityAPI=" + this.useInternalSecurityApi.ToString();
                LogMessage("Creating certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serial.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityTime.ToString() + "\n\tIssuer: null\n\tCSP: " + csp + "\n\tKSP: " + ksp + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm + "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
                // Supported store types are 0, 1, 2, 3, 6 and 7. Any other type throws
                // ErrNotSupported before anything is written.
                if (certStoreType == 0 || certStoreType == 1 || certStoreType == 2 || certStoreType == 3 || certStoreType == 6 || certStoreType == 7)
                {
                    LogMessage("Creating PFX certificate and setting it to the Certificate property.");
                    // customExtensions, when non-empty, replaces the current certificate's
                    // extensions. The PFX is protected with storePassword and the configured PFX
                    // algorithms.
                    byte[] pfx = CertificateHelper.CreatePfx(subject, serial, storePassword, validityOffset, validityTime, null, (certificate == null) ? null : certificate.GetCertData(), ((customExtensions.Size() > 0) ? customExtensions : GetCertExtensions()), keyLength, signatureAlgorithm, publicKeyAlgorithm, GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                    // Types 0 and 1 load the PFX into a temporary store and import it into the
                    // Windows user or machine store through ImportIntoSystemStore.
                    if (certStoreType == 1 || certStoreType == 0)
                    {
                        LogMessage("Adding newly created certificate into Windows " + ((certStoreType == 1) ? "machine" : "user") + " store.");
                        CertificateStore main = new CertificateStore();
                        main.LoadArchive(pfx, false, storePassword);
                        ImportIntoSystemStore(main, storePassword, subject, ksp, tpmMigrationPassword);
                    }
                    else if (certStoreType == 2)
                    {
                        // Type 2 writes the raw PFX to the file whose path storeContent holds.
                        BribeNex.KeyChecks.CertFile fs = new BribeNex.KeyChecks.CertFile(TextUtil.BytesToString(storeContent));
                        fs.Write(pfx);
                        fs.Close();
                    }
                    else if (certStoreType == 3)
                    {
                        // Type 3 replaces storeContent with the PFX itself, so the certificate
                        // reloaded below reads from memory.
                        storeContent = TextUtil.ToBlob(pfx);
                    }
                    else
                    {
                        // Types 6 and 7 reopen the PFX as type 3 and convert it to PEM text: the
                        // X.509 certificate followed by the private key.
                        Certificate cert = new Certificate(3, pfx, storePassword, "*", xtras);
                        CertificateStore key = cert.ExportPfx();
                        byte[] cert1 = CertificateHelper.ExportKey(key, "X509", false, "", new System.Collections.Hashtable(), GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                        // RSA and DSA keys are written as PKCS1; other keys are written as PKCS8.
                        byte[] key1 = CertificateHelper.ExportKey(key, (key.ActiveKeyContainer().IsRsa() || key.ActiveKeyContainer().IsDsa()) ? "PKCS1" : "PKCS8", true, "", new System.Collections.Hashtable(), GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                        string tmp = TextUtil.ToText(cert1) + TextUtil.ToText(key1);
                        if (certStoreType == 6)
                        {
                            BribeNex.KeyChecks.CertFile fs = new BribeNex.KeyChecks.CertFile(TextUtil.BytesToString(storeContent));
                            fs.Write(TextUtil.GetBytes(tmp));
                            fs.Close();
                        }
                        else
                        {
                            // Type 7 keeps the PEM text in storeContent; type 6 writes it to the
                            // file that storeContent names.
                            storeContent = TextUtil.GetBytes(tmp);
                        }
                    }
                }
                else
                {
                    throw new MailException(ErrNotSupported, "Functionality not available");
                }
                LogMessage("Successfully created certificate, setting it to the Certificate property.");

                // For file types, storeContent is a path. LogCertificateContent reads the file
                // when the path exists.
                LogCertificateContent(storeContent, "Created certificate content");

                // Reloads the result through the same store description, so the current
                // certificate is the stored copy. The subject selects the entry.
                SetCertificate(new Certificate(certStoreType, storeContent, storePassword, subject, xtras));
            }
            finally
            {
                this.useInternalSecurityApi = original;
            }
        }

        /// <summary>
        /// Issues a certificate signed by the current certificate, which must be loaded because it
        /// is read without a null check. It then stores the result like CreateCertificate and makes
        /// it the new current certificate, replacing the issuer.
        /// </summary>
        internal void IssueCertificate(string subject, int serial)
        {
            // The store type is checked before any state changes. It accepts the same set of types
            // as CreateCertificate.
            if (certStoreType != 0 && certStoreType != 1 && certStoreType != 2 && certStoreType != 3 && certStoreType != 6 && certStoreType != 7)
            {
                throw new MailException(ErrNotSupported, "Functionality not available");
            }
            bool original = this.useInternalSecurityApi;
            string keyAlg = this.publicKeyAlgorithm.ToUpper();
            // Same forced switch as in CreateCertificate, but there is no TPM provider check here.
            if (keyAlg.Equals("ED25519") || keyAlg.Equals("ED448") || keyAlg.StartsWith("ECDSA_", StringComparison.Ordinal))
            {
                this.useInternalSecurityApi = true;
            }
            try
            {
                string xtras = "UseInternalSecurityAPI=" + this.useInternalSecurityApi.ToString();
                LogMessage("Issuing a certificate:\n\tSubject: " + subject + "\n\tSerial Number: " + serial.ToString() + "\n\tValidity Offset: " + validityOffset.ToString() + "\n\tValidity Time: " + validityTime.ToString() + "\n\tIssuer Subject: " + certificate.GetSubject() + "\n\tCSP: " + csp + "\n\tKey Length: " + keyLength.ToString() + "\n\tSignature Algorithm: " + signatureAlgorithm);
                LogMessage("Issuing certificate and setting it to the Certificate property.");
                // The current certificate is passed both as the issuer and as the source of
                // certificate data.
                byte[] pfx = CertificateHelper.CreatePfx(subject, serial, storePassword, validityOffset, validityTime, certificate, certificate.GetCertData(), ((customExtensions.Size() > 0) ? customExtensions : GetCertExtensions()), keyLength, signatureAlgorithm, publicKeyAlgorithm, GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                if (certStoreType == 0 || certStoreType == 1)
                {
                    LogMessage("Adding newly issued certificate into Windows " + ((certStoreType == 1) ? "machine" : "user") + " store.");
                    CertificateStore main = new CertificateStore();
                    main.LoadArchive(pfx, false, storePassword);
                    // The Windows store import always uses the software key storage provider name
                    // and no TPM password, whatever ksp holds.
                    ImportIntoSystemStore(main, storePassword, subject, "Microsoft Software Key Storage Provider", "");
                }
                else if (certStoreType == 2)
                {
                    BribeNex.KeyChecks.CertFile fs = new BribeNex.KeyChecks.CertFile(TextUtil.BytesToString(storeContent));
                    fs.Write(pfx);
                    fs.Close();
                }
                else if (certStoreType == 3)
                {
                    storeContent = TextUtil.ToBlob(pfx);
                }
                else
                {
                    Certificate cert = new Certificate(3, pfx, storePassword, "*", xtras);
                    CertificateStore key = cert.ExportPfx();
                    byte[] cert1 = CertificateHelper.ExportKey(key, "X509", false, "", new System.Collections.Hashtable(), GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                    byte[] key1 = CertificateHelper.ExportKey(key, (key.ActiveKeyContainer().IsRsa() || key.ActiveKeyContainer().IsDsa()) ? "PKCS1" : "PKCS8", true, "", new System.Collections.Hashtable(), GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                    string tmp = TextUtil.ToText(cert1) + TextUtil.ToText(key1);
                    if (certStoreType == 6)
                    {
                        BribeNex.KeyChecks.CertFile fs = new BribeNex.KeyChecks.CertFile(TextUtil.BytesToString(storeContent));
                        fs.Write(TextUtil.GetBytes(tmp));
                        fs.Close();
                    }
                    else
                    {
                        storeContent = TextUtil.GetBytes(tmp);
                    }
                }
                LogMessage("Issued the certificate successfully, setting it to the Certificate property.");
                // Replaces the issuer with the newly issued certificate, so a second call would be
                // signed by this one.
                SetCertificate(new Certificate(certStoreType, storeContent, storePassword, subject, xtras));
            }
            finally
            {
                this.useInternalSecurityApi = original;
            }
        }

        /// <summary>
        /// Removes the current certificate from its store and then clears it. certExtensions keep
        /// their previous entries.
        /// </summary>
        internal void DeleteCertificate()
        {
            if (certificate == null) { string msg = "A certificate must be specified prior to this operation."; throw new MailException(272, msg); }
            certificate.DeleteFromStore();
            SetCertificate(null);
        }

        /// <summary>
        /// Loads data, which TextUtil.ParseInput interprets, as an archive with the given password
        /// and selects an entry by subject. It then imports that entry into the Windows store
        /// chosen by certStoreType. Any other store type fails in ImportIntoSystemStore with error
        /// 282.
        /// </summary>
        internal void ParseCertificate(string data, string password, string subject)
        {
            if (ksp.Equals("Microsoft Platform Crypto Provider") && !CanUseInternalApi())
                throw new MailException(ErrNotSupported, "TPM functionality is not supported when UseInternalSecurityAPI=true");

            // The password is logged only when MaskSensitiveData is off.
            LogMessage("Parsing the input certificate. (data: " + data + ", password: " + (GetMaskSensitiveData() ? MaskedValue : password) + ", subject: " + subject + ")");

            LogCertificateContent(TextUtil.ParseInput(data), "Input certificate");
            CertificateStore loaded = new CertificateStore();
            try
            {
                loaded.LoadArchive(TextUtil.ParseInput(data), true, password);
                loaded.SelectBySubject(subject);
            }
            finally
            {
                // Runs in the finally block, so the stored password or its mask is logged even
                // when loading or selection fails.
                LogMessage(GetMaskSensitiveData() ? MaskedValue : loaded.GetStoredPassword());
            }

            // Compares the configured format with the format flags actually found in the data.
            if (importCertStoreType != 99)
                CheckImportStoreType(importCertStoreType, loaded.GetFormatFlags());

            ImportIntoSystemStore(loaded, password, subject, ksp, tpmMigrationPassword);
        }

        /// <summary>
        /// Throws error 271 when the loaded data's format is outside the group allowed for the
        /// configured type. The first argument is the configured type and the second is the
        /// detected format, which the message calls "expected" and "actual".
        /// </summary>
        private void CheckImportStoreType(int inputStoreType, int importCertStoreType)
        {
            // Configured types 0 and 1 accept any input.
            if (inputStoreType == 0 || inputStoreType == 1) return;
            MailException ex2 = new MailException(271, "Cannot open certificate store: invalid CertStoreType(expected: " + CertificateHelper.GetFormatName(inputStoreType) + ", actual: " + CertificateHelper.GetFormatName(importCertStoreType) + ")");
            switch (inputStoreType)
            {
                case 2:
                    if (importCertStoreType != 2) throw ex2;
                    break;
                case 3:
                    if (importCertStoreType != 3) throw ex2;
                    break;
                case 6:
                // Types 6, 8 and 13 form one group, so for example configured 8 with detected 6
                // passes. Detected 2 would throw.
                case 8:
                case 13:
                    if (importCertStoreType != 8 && importCertStoreType != 6 && importCertStoreType != 13) throw ex2;
                    break;
                case 7:
                // Types 7, 9 and 10 form a second group that accept each other.
                case 9:
                case 10:
                    if (importCertStoreType != 9 && importCertStoreType != 7 && importCertStoreType != 10) throw ex2;
                    break;
                case 11:
                    if (importCertStoreType != 11) throw ex2;
                    break;
                case 12:
                    if (importCertStoreType != 12) throw ex2;
                    break;
                case 14:
                    if (importCertStoreType != 14) throw ex2;
                    break;
                case 15:
                    if (importCertStoreType != 15) throw ex2;
                    break;
                case 16:
                    if (importCertStoreType != 16) throw ex2;
                    break;
                case 17:
                    if (importCertStoreType != 17) throw ex2;
                    break;
                case 18:
                    if (importCertStoreType != 18) throw ex2;
                    break;
                case 19:
                    if (importCertStoreType != 19) throw ex2;
                    break;
                // Configured types not listed are not checked.
                default:
                    break;
            }
        }

        /// <summary>
        /// Imports the loaded store into the Windows user or machine store that certStoreType
        /// selects. storeContent names the target store and storePassword opens it. Error 282 is
        /// thrown for any store type other than 0 or 1.
        /// </summary>
        private void ImportIntoSystemStore(CertificateStore loaded, string pfxPwd, string subject, string cspProviderName, string tpmMigrationPwd)
        {
            if (certStoreType != 1 && certStoreType != 0)
            {
                string msg = "Cannot import certificates into a " + CertificateHelper.GetFormatName(certStoreType) + " store.";
                throw new MailException(282, msg);
            }

            LogMessage("Importing the certificate into Windows " + ((certStoreType == 1) ? "machine" : "user") + " store.");

            LogMessage("Import Certificate Action: " + importCertAction.ToString() + " (" + GetImportActionName(importCertAction) + ")");

            // The native path picks the import call from the content, in this order: a TPM key
            // when the provider name matches, then PKCS#12 data, then a certificate bag, then a
            // plain certificate. Only this path passes importCertAction.
            if (CanUseInternalApi())
            {
                CapiStore store = new CapiStore();
                store.Import(certStoreType, storeContent, storePassword);
                try
                {
                    // The TPM branch imports the active key and the current certificate's encoding
                    // together.
                    if (cspProviderName.Equals("Microsoft Platform Crypto Provider"))
                        store.ImportTpmKey(loaded.ActiveKeyContainer(), loaded.CurrentCertificate().GetEncoded(), importCertAction, tpmMigrationPwd);
                    else if (loaded.HasPkcs12())
                        store.ImportPfx(loaded.GetArchiveData(), subject, pfxPwd, importCertAction);
                    else if (loaded.HasCertBag())
                        store.ImportCertBag(loaded.GetRawData(), subject, importCertAction);
                    else if (loaded.HasPlainCertificate())
                        store.ImportCertificateData(loaded.GetCertificateData(), importCertAction);
                    else
                        throw new MailException(271, "Cannot import certificate of type (" + CertificateHelper.GetFormatName(loaded.GetFormatFlags()) + ") to the Windows certificate store.");
                }
                finally
                {
                    store.Close();
                }
            }
            else if (!CanUseInternalApi())
            {
                // This path imports PKCS#12 data from the raw bytes. Certificate bags and plain
                // certificates are imported from their certificate data. The store is closed in
                // every case.
                WindowsCertificateStore store = new WindowsCertificateStore();
                store.Import(certStoreType, storeContent, storePassword);
                try
                {
                    if (loaded.HasPkcs12())
                        store.ImportCertificate(loaded.GetRawData(), pfxPwd, subject);
                    else if (loaded.HasCertBag() || loaded.HasPlainCertificate())
                        store.ImportCertificate(loaded.GetCertificateData(), pfxPwd, subject);
                    else
                        throw new MailException(271, "Cannot import certificate of type (" + CertificateHelper.GetFormatName(loaded.GetFormatFlags()) + ") to the Windows certificate store.");
                }
                finally
                {
                    store.Close();
                }
            }
            else
                throw new MailException(282, "Cannot import certificate to System Certificate Store: IPWSSL_UNMANAGED is not defined.");
        }

        /// <summary>
        /// Exports the current certificate in exportFormat, with its private key when
        /// exportPrivateKey is true and protected by pwd. The result stays in outputCert and is
        /// written to fileName when one is given. pwd must not be null, because its Length is read.
        /// </summary>
        internal void ExportCertificate(string fileName, string pwd)
        {
            if (certificate == null) { string msg = "A certificate must be specified prior to this operation."; throw new MailException(272, msg); }
            var outFmt = exportFormat;
            var ownerExportable = exportPrivateKey;
            var orig = certificate.ExportPfx();

            // In FIPS mode, an export that includes the private key with a password cannot use
            // PKCS1. PEM output for an RSA or DSA key is refused for the same reason.
            if (FipsMode && ownerExportable && pwd.Length > 0)
            {
                if (TextUtil.EqualsIgnoreCase(outFmt, "PKCS1") || (TextUtil.EqualsIgnoreCase(outFmt, "PEM") && (orig.ActiveKeyContainer().IsRsa() || orig.ActiveKeyContainer().IsDsa())))
                {
                    throw new MailException(288, "Cannot export certificate: PKCS1 format is not supported in FIPS compliant mode.");
                }
            }

            LogMessage("Exporting certificate: \n\tExport Format: " + outFmt + "\n\tExport Private Key: " + ownerExportable.ToString() + "\n\tPFXFile: " + fileName + "\n\tPassword: " + (GetMaskSensitiveData() ? MaskedValue : pwd) + "\n\tCurrent Certificate Type: " + CertificateHelper.GetFormatName(orig.GetFormatFlags()));

            bool copiedProperties = false;
            // A certificate in a Windows user or machine store whose private key was not loaded is
            // re-exported through CapiStore with the TPM migration password. This applies only
            // when a migration password is configured.
            if ((IsWindows() && orig.CurrentCertificate() != null) && (certificate.GetStoreType() == 0 || certificate.GetStoreType() == 1) && ownerExportable
                        && !orig.HasPrivateKey() && tpmMigrationPassword.Length > 0)
            {
                CertStore storeContext = certificate.GetStore();
                if (storeContext is CapiStore)
                {
                    orig = ((CapiStore)storeContext).ExportKeyCopy(orig.CurrentCertificate().KeyInfo.ContainerName, pwd, CertificateHelper.GetSshAlgorithmName(certificate.GetKeyAlgorithmId()), tpmMigrationPassword, GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
                }
                // Technically we copied properties
                copiedProperties = true;
            }

            // PFX or PKCS12 export of PKCS#12 content with the private key takes the store's own
            // export. That route is skipped after the key copy branch above has run.
            bool sendRaw = orig.HasPkcs12() && ownerExportable
                && (TextUtil.EqualsIgnoreCase("PFX", outFmt) || TextUtil.EqualsIgnoreCase("PKCS12", outFmt))
                && !copiedProperties;
            if (sendRaw)
            {
                outputCert = ExportPfxFromStore(pwd);
            }
            else
            {
                System.Collections.Hashtable extras = new System.Collections.Hashtable();
                if (TextUtil.EqualsIgnoreCase("JWK", outFmt))
                {
                    // Adds every certificate of the store chain as standard Base64 DER. Two
                    // certificates give the text ["A", "B"], stored as the "JWK_6_x5c" attribute.
                    if (jwkExportX5c)
                    {
                        var chain = certificate.GetStoreChain();
                        if (null != chain && chain.Length > 0)
                        {
                            string jwkVal = "[";
                            for (int ip = 0; ip < chain.Length; ip++)
                            {
                                if (ip > 0) jwkVal += ", ";
                                string tmp = TextUtil.ToText(TextUtil.ToBase64(chain[ip].GetRawCertBytes(), false));
                                jwkVal += "\"" + tmp + "\"";
                            }
                            jwkVal += "]";

                            PlatformHelper.DictionarySet(certificate.GetAttributes(), "JWK_6_x5c", jwkVal);
                        }
                    }

                    string attrsVal = "";
                    System.Collections.IEnumerator jwkKeys = PlatformHelper.GetDictionaryEnumerator(certificate.GetAttributes());
                    while (jwkKeys.MoveNext())
                    {
                        // Attribute keys carry a six-character prefix that is dropped for the log.
                        // For example, "JWK_2_alg" becomes "alg" and "JWK_1_key_ops" becomes
                        // "key_ops".
                        var tmp = ((string)jwkKeys.Current).Substring(6);
                        attrsVal += "\n\t" + tmp + ": " + PlatformHelper.DictionaryGet(certificate.GetAttributes(), jwkKeys.Current);
                    }
                    if (attrsVal.Length > 0)
                        LogMessage(attrsVal);
                    PlatformHelper.DictionarySet(extras, "CertAttrs", certificate.GetAttributes());
                }

                if (certComment.Length > 0)
                {
                    LogMessage("\n\tComment: " + certComment);
                    PlatformHelper.DictionarySet(extras, "Comment", certComment);
                }

                // PFX and PKCS12 exports that do not take the raw route pass the certificate
                // subject to ExportKey.
                if (TextUtil.EqualsIgnoreCase("PFX", outFmt) || TextUtil.EqualsIgnoreCase("PKCS12", outFmt))
                {
                    PlatformHelper.DictionarySet(extras, "FakeCertSubject", certificate.GetSubject());
                }
                outputCert = CertificateHelper.ExportKey(orig, outFmt, ownerExportable, pwd, extras, GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
            }

            LogMessage("Successfully exported certificate.");

            LogCertificateContent(outputCert, "Exported certificate content");

            // A P7B result becomes PEM with a PKCS7 label. A PFX or PKCS12 result becomes Base64
            // bytes. Other formats are left as they are.
            if (encodeExportedCert)
            {
                if (TextUtil.EqualsIgnoreCase(outFmt, "P7B") || TextUtil.EqualsIgnoreCase(outFmt, "PKCS12") || TextUtil.EqualsIgnoreCase(outFmt, "PFX"))
                {
                    LogMessage("Encoding the exported certificate data in Base64 format.");
                }
                if (TextUtil.EqualsIgnoreCase(outFmt, "P7B"))
                    outputCert = TextUtil.ToPem(outputCert, "PKCS7");
                else if (TextUtil.EqualsIgnoreCase(outFmt, "PFX") || TextUtil.EqualsIgnoreCase(outFmt, "PKCS12"))
                    outputCert = TextUtil.ToBase64Bytes(outputCert);
            }
            try
            {
                // Any file write error is rethrown as error 288 with the cause's message.
                if (!TextUtil.IsNullOrEmpty(fileName))
                {
                    LogMessage("Writing exported certificate data to file: " + fileName + ".");
                    File.WriteAllBytes(fileName, outputCert);
                }
            }
            catch (Exception ex) { string e = "Cannot export certificate: " + MailException.GetMessage(ex); throw new MailException(288, e); }
        }

        /// <summary>
        /// Generates a new key, names it keyContainer and adds it to keyStore. On Windows, a key
        /// that is not software-only is also imported into the native key storage provider under
        /// that name.
        /// </summary>
        internal void CreateKey(string keyContainer)
        {
            // An existing native key of the same name stops the call unless replaceKey is set.
            if (IsWindows() && NativeCrypto.KeyExists(keyContainer, ksp) && !replaceKey) throw new MailException(221, "Could not generate key: A key with that name already exists.");
            if (ksp.Equals("Microsoft Platform Crypto Provider"))
            {
                if (!CanUseInternalApi())
                    throw new MailException(ErrNotSupported, "TPM functionality is not supported when UseInternalSecurityAPI=true");
            }
            // Clears every previously held key, including any CSRKey entry, before the new key is
            // added.
            keyStore.Reset();
            try
            {
                string algorithm = TextUtil.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
                // A csp name containing "DSS" forces DSA. Otherwise publicKeyAlgorithm is used,
                // with RSA when it is empty.
                CryptoKey key = CertificateHelper.CreateKeyByAlgorithm(csp.Contains("DSS") ? "DSA" : algorithm, keyLength);
                // TPM-bound keys are imported as a key blob with the SSH algorithm name and the
                // migration password. Other keys are imported as a PKCS#8 private key decoded from
                // PEM.
                if (IsWindows() && !key.IsSoftwareOnly())
                {
                    if (ksp.Equals("Microsoft Platform Crypto Provider"))
                    {
                        var blob = CertificateHelper.ExportKeyBlob(key);
                        // The import flags combine one bit from replaceKey and another when
                        // certStoreType is 1. When neither applies, the flags are zero.
                        uint flags = (replaceKey ? (uint)1 << 7 : 0) | (certStoreType == 1 ? (uint)1 << 5 : 0);
                        NativeCrypto.ImportKey(keyContainer, blob, flags, keyType, ksp, CertificateHelper.GetSshAlgorithmName(key.Algorithm), tpmMigrationPassword);
                    }
                    else
                    {
                        string pem = CertificateHelper.ExportPrivatePkcs8(key, "");
                        uint flags = (replaceKey ? (uint)1 << 7 : 0) | (certStoreType == 1 ? (uint)1 << 5 : 0);
                        NativeCrypto.ImportKey(keyContainer, CertificateHelper.DecodePem(pem, "PRIVATE KEY"), flags, keyType, ksp, "PKCS8_PRIVATEKEY", "");
                    }
                }
                key.SetName(keyContainer);
                keyStore.AddKey(key);
            }
            catch (Exception ex) { throw new MailException(202, "Key creation failed: " + MailException.GetMessage(ex)); }
        }

        /// <summary>
        /// Builds a PEM "CERTIFICATE REQUEST" for subject, signed with the signatureAlgorithm
        /// field. Extensions from the current certificate and the request settings are placed in
        /// one extension request attribute. Any failure is rethrown as ErrCsrGeneration.
        /// </summary>
        internal string GenerateCsr(string subject, string csrSignatureAlgorithm)
        {
            try
            {
                BribeNex.KeyChecks.ObjectList extensions = new BribeNex.KeyChecks.ObjectList();

                Asn1Detector requested = null;
                // Every extension of the current or last loaded certificate is copied as an OID
                // plus octet-string pair. Settings for the same OID below add a second entry
                // instead of replacing it.
                for (int i = 0; i < certExtensions.Size(); i++)
                {
                    NamedBlob ext = (NamedBlob)certExtensions[i];
                    Asn1Detector att = new Asn1Detector();
                    att.StartSequence();
                    att.AddOid(ext.GetName());
                    att.AddOctetString(ext.GetData());
                    // The outer sequence is created on first use, so requested stays null when
                    // nothing is added.
                    if (requested == null)
                    {
                        requested = new Asn1Detector();
                        requested.StartSequence();
                    }
                    requested.AddChild(att);
                }
                if (!TextUtil.IsNullOrEmpty(requestSubjectAltNames))
                {
                    AsnSequence san = CertificateHelper.ParseSubjectAltNames(requestSubjectAltNames);
                    Asn1Detector att = new Asn1Detector();
                    att.StartSequence();
                    att.AddOid("2.5.29.17"); // szOID_SUBJECT_ALT_NAME_2
                    att.AddOctetString(san.Encode());
                    if (requested == null)
                    {
                        requested = new Asn1Detector();
                        requested.StartSequence();
                    }
                    requested.AddChild(att);
                }
                // Only a positive mask adds a key usage entry.
                if (requestUsageFlags > 0)
                {
                    ExtensionBuilder enc = new ExtensionBuilder();
                    enc.Bits = TextUtil.ToBitString(requestUsageFlags, 2);
                    Asn1Detector att = new Asn1Detector();
                    att.StartSequence();
                    att.AddOid("2.5.29.15"); // szOID_KEY_USAGE
                    att.AddOctetString(enc.Encode());
                    if (requested == null)
                    {
                        requested = new Asn1Detector();
                        requested.StartSequence();
                    }
                    requested.AddChild(att);
                }
                if (!TextUtil.IsNullOrEmpty(requestExtendedKeyUsage))
                {
                    Asn1Detector att = new Asn1Detector();
                    att.StartSequence();
                    att.AddOid("2.5.29.37"); // szOID_ENHANCED_KEY_USAGE
                    att.AddOctetString(CertificateHelper.ParseObjectIdentifiers(requestExtendedKeyUsage));
                    if (requested == null)
                    {
                        requested = new Asn1Detector();
                        requested.StartSequence();
                    }
                    requested.AddChild(att);
                }
                // The attribute is added only when at least one extension was collected. Otherwise
                // the request has no attributes.
                if (requested != null)
                {
                    CsrRequestAttribute ad = new CsrRequestAttribute();
                    AttributeSet att = new AttributeSet();
                    att.SetValue(requested.GetEncoded());
                    // PKCS#9 extension request attribute type.
                    ad.Type.Oid = "1.2.840.113549.1.9.14";
                    ad.Values.AddItem(att);
                    extensions.Add(ad);
                }

                // Key choice, in order: the CSRKey setting, then a native key named by the
                // csrSignatureAlgorithm argument, then a freshly generated key chosen as in
                // CreateKey. A fresh key is not stored anywhere.
                CryptoKey key = keyStore.FindKey("CSRKey");
                if (key != null)
                    LogMessage("Using private key specified by the CSRKey setting.");
                if (key == null)
                {
                    if (IsWindows() && NativeCrypto.KeyExists(csrSignatureAlgorithm, "Microsoft Software Key Storage Provider"))
                    {
                        key = new CryptoKey();
                        // The native key is exported as PKCS#8 and parsed into a CryptoKey.
                        var blob = NativeCrypto.ExportKeyBlob(csrSignatureAlgorithm);
                        CertificateHelper.ParsePkcs8Key(key, blob, false, false, "");
                    }
                    else
                    {
                        string algorithm = TextUtil.IsNullOrEmpty(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
                        key = CertificateHelper.CreateKeyByAlgorithm(csp.Contains("DSS") ? "DSA" : algorithm, keyLength);
                    }
                }
                return TextUtil.ToText(TextUtil.ToPem(CertificateHelper.CreateCertificateRequest(key, subject, signatureAlgorithm, extensions).Encode(), "CERTIFICATE REQUEST"));
            }
            catch (Exception ex) { throw new MailException(ex, ErrCsrGeneration, ex.Message); }
        }

        /// <summary>
        /// Signs a certificate request with the current certificate's store first and returns the
        /// result when it is non-empty. When that throws or returns empty, the request is signed in
        /// software with the current certificate, and a failure there is rethrown as error 202.
        /// </summary>
        internal string SignCsr(byte[] csr, int serial)
        {
            string signedCert = "";
            CertStore store = certificate.GetStore();
            try
            {
                signedCert = store.EncryptData(csr, serial, validityOffset, validityTime, signatureAlgorithm);
                if (!TextUtil.IsNullOrEmpty(signedCert))
                    return signedCert;
            }
            catch (Exception ex)
            {
                // A failure of the store route is only logged, so the software route still runs.
                LogMessage("CSR signing via Windows API failed: " + MailException.GetMessage(ex));
            }
            try
            {
                signedCert = CertificateHelper.SignCertificateRequest(csr, serial, validityOffset, validityTime, certificate, signatureAlgorithm);
            }
            catch (Exception ex)
            {
                throw new MailException(202, "CSR signing failed: " + MailException.GetMessage(ex));
            }
            return signedCert;
        }

        /// <summary>
        /// Parses the data as a certificate request and makes the result current. It returns the
        /// text the parser writes into the one-element array. The field is assigned directly, so
        /// certExtensions is not refreshed.
        /// </summary>
        internal string LoadCertificateFile(string data)
        {
            string[] result = new string[1];
            certificate = CertificateHelper.ParseCertificateRequest(data, result);
            return result[0];
        }

        /// <summary>
        /// Windows only. Opens the configured store and imports the signed certificate into it with
        /// csp and keyType.
        /// </summary>
        internal void ImportSignedCsr(byte[] signedCsr, string password)
        {
            if (!IsWindows())
            {
                throw new MailException(ErrNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
            }
            CertStore store = OpenStore();
            // Input starting with the PEM PKCS7 header is reduced to the certificate that
            // FindRootCertificate returns. Other input is passed on unchanged.
            if (ByteBuffer.HasPrefix(signedCsr, TextUtil.GetBytes("-----BEGIN PKCS7-----")))
            {
                LogMessage("Decoding signed CSR from PKCS#7 format.");
                Pkcs7Store pkcs7 = new Pkcs7Store();
                pkcs7.Import(12, signedCsr, "");
                signedCsr = pkcs7.FindRootCertificate();
            }
            try
            {
                LogMessage("Importing signed CSR into current certificate store.");
                store.ImportKey(signedCsr, password, csp, keyType);
            }
            finally
            {
                // The store is closed even when the import fails.
                store.Close();
            }
            LogMessage("Successfully imported signed CSR into current certificate store.");
        }

        /// <summary>
        /// Enumerates the key containers of csp, reports each one's keys, then lists KSP keys. It
        /// returns the text written to output. This works only when CanUseInternalApi is true and
        /// throws ErrNotSupported otherwise.
        /// </summary>
        internal string ListCryptoProviders()
        {
            if (CanUseInternalApi())
            {
                uint keyCredSet = 0xF0000000;
                uint enumFlags = 1;
                var pbData = new byte[1000];
                // One byte is held back from each call, so the last byte of the zero-filled buffer
                // stays zero and ReadNullTerminatedString always finds a terminator.
                int pcbData = pbData.Length - 1;
                output = new StringWriter();
                CryptEnumerator prov = new CryptEnumerator();
                prov.Open(csp, null, keyCredSet);
                string name = "";
                // The first call passes the flag value 1 and later calls pass 0. The loop ends
                // when the native call returns false.
                while (NativeCrypto.GetProvParam(prov.GetHandle(), 2u, pbData, ref pcbData, enumFlags))
                {
                    CheckPendingError();
                    enumFlags = 0;
                    // The size is reset before the next call, because each call overwrites it with
                    // the length it returned.
                    pcbData = pbData.Length - 1;
                    name = ReadNullTerminatedString(pbData);
                    CryptEnumerator hostKeys = new CryptEnumerator();
                    try
                    {
                        // A container that cannot be opened, or whose keys fail to report, is
                        // still listed with key spec 0, an empty algorithm and length 0.
                        hostKeys.Open(csp, name, 0u);
                        ReportContainerKey(hostKeys, 1, name);
                        ReportContainerKey(hostKeys, 2, name);
                    }
                    catch { ReportKeyListItem(name, 0, "", 0); }
                }
                ListKspKeys(ksp);
                return output.ToString();
            }
            else
            {
                throw new MailException(ErrNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
            }
        }

        /// <summary>
        /// Reads bytes up to the first zero byte and returns them as a string.
        /// </summary>
        private string ReadNullTerminatedString(byte[] value)
        {
            int cLen = ByteBuffer.Find(value, new byte[1]);
            return TextUtil.ReadString(value, 0, cLen);
        }

        internal void ResetConfiguration()
        {
            ResetState();
        }

        /// <summary>
        /// Restores the defaults used by the constructor and by ResetConfiguration. Fields such as
        /// keyLength, validityTime, the extension lists, logLevel and the export options are left
        /// as they are.
        /// </summary>
        private void ResetState()
        {
            publicExponent = 65537;
            keyType = 1;
            SetCertificate(null);
            certStoreType = 0;
            storeContent = TextUtil.EncodeString("MY");
            storePassword = "";
            // Off Windows, or where PBES2 is supported, both PFX algorithms use the OID that
            // GetEncryptionAlgorithmOid maps for "PBES2-AES-256-CBC". Otherwise they use the OID
            // it maps for "PBES1-RC2-40-CBC".
            if (!IsWindows() || SupportsPbes2())
            {
                pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
                pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
            }
            else
            {
                pfxKeyEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
                pfxCertEncryptionAlgorithm = "1.2.840.113549.1.12.1.6";
            }
            issuerName = "";
            SetPasswordHash(DateTime.Now.Ticks.ToString());
            // The token is released but kept, so a later PKCS11DllPath access reuses the same
            // object.
            if (pkcs11Token != null)
                pkcs11Token.Release();
        }

        /// <summary>
        /// Windows only. Lists the current user's certificate store names through native
        /// enumeration when CanUseInternalApi is true. Otherwise it lists the registry subkeys.
        /// Each name goes through ReportStoreName.
        /// </summary>
        internal string ListCurrentUserStores()
        {
            if (!IsWindows())
            {
                throw new MailException(ErrNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
            }
            output = new System.IO.StringWriter();
            if (CanUseInternalApi())
            {
                // A false return becomes error 279. CheckPendingError runs first, so an error
                // saved during a callback takes precedence.
                if (!NativeCrypto.EnumSystemStores(0x10000, System.IntPtr.Zero, System.IntPtr.Zero, storeEnumCallback))
                {
                    CheckPendingError();
                    var msg = String.Format("Error enumerating certificate stores: {0}", NativeCrypto.GetLastErrorText());
                    throw new MailException(279, msg);
                }
            }
            else
            {
                ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
            }

            return output.ToString();
        }

        /// <summary>
        /// Same as ListCurrentUserStores, but for the local machine: a different enumeration flag
        /// and the LocalMachine hive.
        /// </summary>
        internal string ListLocalMachineStores()
        {
            if (!IsWindows())
            {
                throw new MailException(ErrNotSupported, "Functionality not available on " + EnvironmentInfo.GetPlatformName() + ".");
            }
            output = new System.IO.StringWriter();
            if (CanUseInternalApi())
            {
                if (!NativeCrypto.EnumSystemStores(0x20000, System.IntPtr.Zero, System.IntPtr.Zero, storeEnumCallback))
                {
                    CheckPendingError();
                    var msg = String.Format("Error enumerating certificate stores: {0}", NativeCrypto.GetLastErrorText());
                    throw new MailException(279, msg);
                }
            }
            else
            {
                ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
            }

            return output.ToString();
        }

        /// <summary>
        /// Reports every subkey under the system certificates key of the hive as a decoded store
        /// name. A hive without that key reports nothing.
        /// </summary>
        private void ListRegistryStores(Microsoft.Win32.RegistryKey hive)
        {
            var root = hive.OpenSubKey(SystemCertificatesKey);
            if (root == null) return;
            foreach (var keyName in root.GetSubKeyNames())
            {
                var physicalPath = TextUtil.DecodeStoreName(keyName);
                ReportStoreName(physicalPath);
            }
        }

        /// <summary>
        /// Splits the list on commas with the given options and joins the parts back with commas.
        /// </summary>
        private string NormalizeList(string list)
        {
            return TextUtil.Join(TextUtil.SplitList(list, ",", true, false), ",");
        }

        /// <summary>
        /// Lists the certificates of the configured store and returns the text written to output.
        /// </summary>
        internal string ListCertificates()
        {
            output = new System.IO.StringWriter();

            // Store types 20 and 23 are read through a PKCS#11 token opened with the library path
            // held in storeContent, pkcs11SlotId and storePassword. That token has its own lock
            // object and is released when done.
            if (certStoreType == 20 || certStoreType == 23)
            {
                // Only list mode 1 makes this component the token's event sink, so pkcs11Events
                // receives its callbacks.
                Pkcs11Token lib = new Pkcs11Token((pkcs11ListMode == 1 ? this : null), new object());
                try
                {
                    lib.Config("ListMode=" + pkcs11ListMode.ToString());
                    lib.Open(TextUtil.BytesToString(storeContent), pkcs11SlotId, storePassword);
                    var certs = lib.ListCertificates();
                    for (int i = 0; i < certs.Size(); i++)
                    {
                        Certificate cert = (Certificate)certs.Get(i);
                        ReportCertListItem(cert.GetRawData(), cert.GetSubject(), cert.GetIssuer(), cert.GetSignatureAlgorithm(), cert.HasPrivateKey());
                    }
                }
                finally
                {
                    lib.Release();
                }

                return output.ToString();
            }

            // Every other type goes through OpenStore. The store receives this component and is
            // closed even when the export throws.
            CertStore store = OpenStore();
            try
            {
                store.ExportCertificates(this);
            }
            finally
            {
                store.Close();
            }

            return output.ToString();
        }

        /// <summary>
        /// Chooses a store class for certStoreType, imports the configured content and password
        /// into it, and returns it. The caller must close it.
        /// </summary>
        private CertStore OpenStore()
        {
            LogMessage("Opening certificate store: \nStore Type: " + CertificateHelper.GetFormatName(certStoreType) + "\nPassword: " + (GetMaskSensitiveData() ? MaskedValue : storePassword));

            LogCertificateContent(storeContent, "Store content");

            CertStore store = null;
            // The order of tests matters. For example, type 7 gets CapiStore when
            // CanUseInternalApi is true and CertificateStoreBase otherwise. Types 11 and 12 always
            // get Pkcs7Store. Types 4 and 5 without the native path, and negative types, fail with
            // error 271.
            if (certStoreType == 11 || certStoreType == 12)
                store = new Pkcs7Store();
            else if (CanUseInternalApi())
                store = new CapiStore();
            else if (certStoreType == 0 || certStoreType == 1)
                store = new WindowsCertificateStore();
            else if (certStoreType >= 6)
                store = new CertificateStoreBase();
            else if (certStoreType == 3 || certStoreType == 2)
                store = new Pkcs12Store();
            else
            {
                throw new MailException(271, "Store type not supported.");
            }
            store.Import(certStoreType, storeContent, storePassword);

            LogMessage("Successfully opened certificate store.");

            return store;
        }

        /// <summary>
        /// Builds and validates the current certificate's store chain and reports each certificate.
        /// Every certificate is reported with the same combined chain and trust status.
        /// </summary>
        internal string ListCertificateChain()
        {
            if (certificate == null) { string m_err = "A certificate must be specified prior to this operation."; throw new MailException(272, m_err); }

            output = new System.IO.StringWriter();
            // One-element arrays let ValidateChain write the status values back.
            var chainStatus = new int[] { 0 };
            var trustStatus = new int[] { 0 };
            var cs = certificate.GetStoreChain();
            // An empty or missing chain gives the same error 272 as a missing certificate.
            if (cs == null || cs.Length == 0) { string m_err = "A certificate must be specified prior to this operation."; throw new MailException(272, m_err); }

            // On Windows without the native path, bit 1 of the chain status is set when any
            // certificate fails its validity check at certValidateTimePoint.
            if (IsWindows() && !CanUseInternalApi())
            {
                for (int i = 0; i < cs.Length; i++)
                {
                    if (cs[i].CheckValidity(certValidateTimePoint) != 0)
                    {
                        chainStatus[0] |= 1;
                    }
                }
            }

            // The native flag is computed from UseNativeSecurity and useInternalSecurityApi
            // directly, without the IsWindows test that CanUseInternalApi adds.
            CertificateHelper.ValidateChain(cs, UseNativeSecurity && !useInternalSecurityApi, searchMachineStore, caCertFilePaths, chainStatus, trustStatus);

            foreach (var cert in cs)
                ReportCertChainItem(cert.GetKeyBytes(), cert.GetSubject(), cert.GetIssuer(), cert.GetSignatureAlgorithm(), chainStatus[0], trustStatus[0]);

            return output.ToString();
        }

        internal void CheckCrl()
        {
            ChainPolicyBuilder checker = new ChainPolicyBuilder();
            checker.SetCaFilePaths(caCertFilePaths);
            // Builds the chain from the current certificate with caCertFilePaths, then checks CRLs
            // against certValidateTimePoint. Failures come from the checker.
            var certChain = checker.BuildChain(certificate);
            checker.CheckCrl(certChain, true, certValidateTimePoint);
        }


        internal void CheckOcsp()
        {
            ChainPolicyBuilder checker = new ChainPolicyBuilder();
            checker.SetCaFilePaths(caCertFilePaths);
            // Same as CheckCrl, but checks OCSP.
            var certChain = checker.BuildChain(certificate);
            checker.CheckOcsp(certChain, true, certValidateTimePoint);
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Exports the current certificate as PFX through its store type. CapiStore also honours
        /// exportCertChain. A Pkcs12Store uses ExportKey with the configured format and options.
        /// Any other store throws error 288.
        /// </summary>
        private byte[] ExportPfxFromStore(string pwd)
        {
            CertStore storeContext = certificate.GetStore();
            if (storeContext is CapiStore)
                return ((CapiStore)storeContext).ExportPfx(pwd, exportCertChain);
            else if (storeContext is WindowsCertificateStore)
                return storeContext.GetRawKey(pwd);
            else if (storeContext is Pkcs12Store)
                return CertificateHelper.ExportKey(certificate.ExportPfx(), exportFormat, exportPrivateKey, pwd, new System.Collections.Hashtable(), GetEncryptionAlgorithmOid(pfxKeyEncryptionAlgorithm), GetEncryptionAlgorithmOid(pfxCertEncryptionAlgorithm));
            else
                throw new MailException(288, "Cannot export certificate to PFX.");
        }


        /// <summary>
        /// Native callback for each enumerated store. It reports the UTF-16 name and returns false
        /// to stop the enumeration once a pending exception has been saved.
        /// </summary>
        private bool OnStoreEnumerated(nint certOrStoreName, uint storeFlags, nint storeLocation, nint pvStoreBase, nint pvReserved)
        {
            ReportStoreName(System.Runtime.InteropServices.Marshal.PtrToStringUni(certOrStoreName));
            return PendingException == null;
        }

        // called when a certificate chain is found
        internal virtual void ReportCertChainItem(byte[] encoded, string subject, string issuer, string algorithm, int chainStatus, int trust)
        {
            // Raises the event first, then writes the subject, issuer, algorithm and both statuses
            // as hex, separated by tabs.
            if (events != null) events.FireCertChain(encoded, subject, issuer, algorithm, chainStatus, trust);
            output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, algorithm, chainStatus, trust);
        }

        // called when a local machine certificate is found
        internal virtual void ReportCertListItem(byte[] encoded, string subject, string issuer, string algorithm, bool hasPrivateKey)
        {
            // Raises the event, then writes the subject, issuer, algorithm and private-key flag,
            // separated by tabs. The encoded bytes go only to the event.
            if (events != null) events.FireCertList(encoded, subject, issuer, algorithm, hasPrivateKey);
            output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, algorithm, hasPrivateKey);
        }

        // called when a local machine key is found
        internal virtual void ReportKeyListItem(string keyName, int keySpec, string algorithm, int keyLength)
        {
            // Raises the event, then writes the name, key spec, algorithm and length, separated by
            // tabs.
            if (events != null) events.FireKeyList(keyName, keySpec, algorithm, keyLength);
            output.WriteLine("{0}\t{1}\t{2}\t{3}", keyName, keySpec, algorithm, keyLength);
        }

        /// <summary>
        /// Errors only raise the event and write nothing to output.
        /// </summary>
        public override void ReportError(int errorCode, string description)
        {
            // Raise our error event.
            if (events != null) events.FireError(errorCode, description);
        }

        // called when registry information is found
        internal virtual void ReportStoreName(string path)
        {
            // Raises the event, then writes the store path on its own line.
            if (events != null) events.FireStoreList(path);
            output.WriteLine(path);
        }

        // called to log a message
        internal virtual void ReportLog(int logLevel, string message, string logType)
        {
            // Log messages only go to the event and never to output.
            if (events != null) events.FireLog(logLevel, message, logType);
        }


        // The log verboseness is at minimum "verbose"
        public void LogCertificateContent(byte[] data, string tag)
        {
            // Runs only when logLevel is 3 or higher, so at the default level of 1 nothing is read
            // or encoded.
            if (logLevel < 3) return;

            // Convert file input to memory input
            if (File.Exists(TextUtil.BytesToString(data)))
            {
                // When the bytes spell the path of an existing file, that file's contents are
                // logged instead of the path.
                data = CertificateHelper.ReadAllBytesFromFile(TextUtil.BytesToString(data));
            }

            // Binary data is encoded with TextUtil.Encode mode 1 so it can be logged as text.
            if (TextUtil.IsBinary(data))
            {
                data = TextUtil.Encode(1, data);
            }

            // Logged at level 3 under the "Certificate Store" type.
            LogWithLevel(3, tag + ": \n" + TextUtil.ToText(data), "Certificate Store");
        }

        // The log verboseness is at minimum "info"
        public void LogMessage(string message)
        {
            // Level 1, so it is suppressed only when logLevel is 0 or lower.
            LogWithLevel(1, message, InfoCategory);
        }

        // Method to maintain a single source of truth regarding whether or not to log a message, 
        // and what type of log to log to
        public void LogWithLevel(int level, string message, string logType)
        {
            // A message is dropped when its level is above logLevel. For example, with logLevel 1,
            // a level 3 call returns here and a level 1 call is reported.
            if (level > logLevel) return;

            // Log messages shouldn't end in a newline
            if (message.EndsWith(NewLine, StringComparison.Ordinal))
            {
                message = message.Substring(0, message.Length - 2); // -2 to account for \r\n
            }

            ReportLog(level, message, logType);
        }


        /// <summary>
        /// Maps importCertAction to a name for the import log. Values outside 1 to 7 give a fixed
        /// message.
        /// </summary>
        private string GetImportActionName(int action)
        {
            switch (action)
            {
                case 1:
                    return "CERT_STORE_ADD_NEW";
                case 2:
                    return "CERT_STORE_ADD_USE_EXISTING ";
                case 3:
                    return "CERT_STORE_ADD_REPLACE_EXISTING";
                case 4:
                    return "CERT_STORE_ADD_ALWAYS";
                case 5:
                    return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
                case 6:
                    return "CERT_STORE_ADD_NEWER";
                case 7:
                    return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
                default:
                    return "Unknown import certificate action value.";
            }
        }

        /// <summary>
        /// Forwards the token callback to pkcs11Events when it is set, and does nothing otherwise.
        /// The four methods below do the same.
        /// </summary>
        void IPkcs11Events.OnCertificate(byte[] certId, string certName, byte[] certValue, string keyClass, int keyType, int index)
        {
            if (null != pkcs11Events)
                pkcs11Events.OnCertificate(certId, certName, certValue, keyClass, keyType, index);
        }

        void IPkcs11Events.OnKey(byte[] keyId, string keyName, byte[] keySubject, int keyAlg, System.Collections.Hashtable keyAttrs, ref byte[] certValue)
        {
            if (null != pkcs11Events)
                pkcs11Events.OnKey(keyId, keyName, keySubject, keyAlg, keyAttrs, ref certValue);
        }

        void IPkcs11Events.OnError(int errorCode, string description)
        {
            if (null != pkcs11Events)
                pkcs11Events.OnError(errorCode, description);
        }

        void IPkcs11Events.OnSlotEvent(int slotId, int eventType)
        {
            if (null != pkcs11Events)
                pkcs11Events.OnSlotEvent(slotId, eventType);
        }

        void IPkcs11Events.OnSlotInfo(int slotId, string desc, string manufacturerId, bool removableDevice, string tokenLabel, string tokenModel, string tokenSerialNumber)
        {
            if (null != pkcs11Events)
                pkcs11Events.OnSlotInfo(slotId, desc, manufacturerId, removableDevice, tokenLabel, tokenModel, tokenSerialNumber);
        }

        /// <summary>
        /// Maps the names PBES2-* and PBES1-* to their OIDs. The match is exact and case-sensitive,
        /// and any other string is returned unchanged. A value stored as an OID, such as the
        /// default "2.16.840.1.101.3.4.1.42", therefore passes through.
        /// </summary>
        private string GetEncryptionAlgorithmOid(string alg)
        {
            switch (alg)
            {
                case "PBES2-AES-256-CBC":
                    return "2.16.840.1.101.3.4.1.42"; // AES-256
                case "PBES2-AES-128-CBC":
                    return "2.16.840.1.101.3.4.1.2";  // AES-128
                case "PBES2-DES-EDE3-CBC":
                    return "1.2.840.113549.3.7";      // Triple DES
                case "PBES1-RC4-128":
                    return "1.2.840.113549.1.12.1.1";
                case "PBES1-RC4-40":
                    return "1.2.840.113549.1.12.1.2";
                case "PBES1-3-KeyTripleDES-CBC":
                    return "1.2.840.113549.1.12.1.3";
                case "PBES1-2-KeyTripleDES-CBC":
                    return "1.2.840.113549.1.12.1.4";
                case "PBES1-RC2-128-CBC":
                    return "1.2.840.113549.1.12.1.5";
                case "PBES1-RC2-40-CBC":
                    return "1.2.840.113549.1.12.1.6";
                default:
                    return alg;
            }
        }

        /// <summary>
        /// Accepts either a name or an OID, because the value is converted first. For example,
        /// "PBES1-RC4-40" and its OID both return true. A PBES2 name returns false.
        /// </summary>
        private bool IsPbes1Algorithm(string alg)
        {
            string oid = GetEncryptionAlgorithmOid(alg);
            if (oid.Equals("1.2.840.113549.1.12.1.1") ||    // PBES1-RC4-128
                oid.Equals("1.2.840.113549.1.12.1.2") ||    // PBES1-RC4-40
                oid.Equals("1.2.840.113549.1.12.1.3") ||    // PBES1-3-KeyTripleDES-CBC
                oid.Equals("1.2.840.113549.1.12.1.4") ||    // PBES1-2-KeyTripleDES-CBC
                oid.Equals("1.2.840.113549.1.12.1.5") ||    // PBES1-RC2-128-CBC
                oid.Equals("1.2.840.113549.1.12.1.6"))      // PBES1-RC2-40-CBC
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the data of the first entry with this OID. Null or empty data removes that
        /// entry instead. When no entry matches, a non-empty value is appended as non-critical, and
        /// an empty one is ignored.
        /// </summary>
        private void SetCustomExtension(string oid, byte[] encodedExtension)
        {
            for (int i = 0; i < customExtensions.Size(); i++)
            {
                NamedBlob ext = (NamedBlob)customExtensions.ElementAt(i);
                // The match is exact and case-sensitive. Only the first match is changed, so a
                // duplicate added through the indexed settings stays.
                if (oid.Equals(ext.GetName()))
                {
                    // An empty or null value removes an existing entry. A missing OID is not
                    // appended then.
                    if (encodedExtension == null || encodedExtension.Length == 0)
                    {
                        customExtensions.RemoveIndex(i);
                        return;
                    }
                    ((NamedBlob)customExtensions.Get(i)).SetData(encodedExtension);
                    return;
                }
            }
            if (encodedExtension == null || encodedExtension.Length == 0)
            {
                return;
            }
            // New entries start with the hidden flag false, which CertCustomExtensionCritical
            // reads as not critical.
            customExtensions.Add(new NamedBlob(oid, encodedExtension, false));
        }

        /// <summary>
        /// Returns the data of the first entry with this OID, or null when there is none. The
        /// readers that use it treat null as a missing extension.
        /// </summary>
        private byte[] GetCustomExtension(string oid)
        {
            for (int i = 0; i < customExtensions.Size(); i++)
            {
                NamedBlob ext = (NamedBlob)customExtensions.Get(i);
                if (oid.Equals(ext.GetName()))
                {
                    return ext.GetData();
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Pairs a CertificateStoreBase with a numeric handle value.
        /// </summary>
        private class StoreHandle
        {
            public CertificateStoreBase Store;
            public long Handle;
        }

        /// <summary>
        /// Static, so the table is shared by every instance of this class.
        /// </summary>
        private static System.Collections.Hashtable storeHandles = new System.Collections.Hashtable();
    }
}
