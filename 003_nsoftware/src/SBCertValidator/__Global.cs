/*
 * Holds the certificate validator's module-level state: short aliases for its enum members,
 * numeric error codes, system-store bit flags, global switches, and lazily created shared objects.
 * The shared objects are a validator template, a CTL manager, a certificate cache, and
 * environment-wide stores of known, trusted and blocked certificates, known CRLs and known OCSP
 * responses. Each Get accessor checks its static field with IsAlive, takes the library's global
 * lock, checks again, then creates the object and registers it with RegisterGlobalObject. The
 * validator template is the only object that does extra setup when created: it loads platform
 * certificate storages, and any failure there is logged instead of thrown. The other helpers turn
 * PKI sources, cross-certification strategies and certificates into log text, choose the preferred
 * of two PKI sources, and merge chain-entry validation results.
 */
namespace SBCertValidator {
    using System;

    using Core;
    using SBTypes;
    using SBUtils;
    using SBMessages;
    using SBConstants;
    using SBASN1;
    using SBASN1Tree;
    using SBCertValidator;
    using SBStrUtils;
    using SBX509;
    using SBX509Ext;
    using SBPKCS10;
    using SBDSA;
    using SBRSA;
    using SBRDN;
    using SBRandom;
    using SBCMSUtils;
    using SBCRLStorage;
    using SBOCSPCommon;
    using SBOCSPStorage;
    using SBOCSPClient;
    using SBCustomCertStorage;
    using SBHashFunction;
    using SBPublicKeyCrypto;
    using SBPEM;
    using SBSHA2;
    using SBGOSTCommon;

    using SBPKCS5;

    using SBSSHCommon;
    using SBSSHConstants;

    // For netstandard


    public class __Global
    {
    
        // TSBRevocationInfoSource
        public const SBCertValidator.TSBRevocationInfoSource risCRL = SBCertValidator.TSBRevocationInfoSource.risCRL;
        /// <summary>
        /// Each public constant in these groups equals the enum member of the same name, so callers
        /// can write the short name without naming the enum type.
        /// </summary>
        public const SBCertValidator.TSBRevocationInfoSource risOCSP = SBCertValidator.TSBRevocationInfoSource.risOCSP;

        // TSBX509RevocationCheckPreference
        public const SBCertValidator.TSBX509RevocationCheckPreference rcpPreferCRL = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
        public const SBCertValidator.TSBX509RevocationCheckPreference rcpPreferOCSP = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
        public const SBCertValidator.TSBX509RevocationCheckPreference rcpCheckBoth = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
        
        // TSBDeltaCRLPreference
        public const SBCertValidator.TSBDeltaCRLPreference dcpPreferDeltaCRL = SBCertValidator.TSBDeltaCRLPreference.dcpPreferDeltaCRL;
        public const SBCertValidator.TSBDeltaCRLPreference dcpPreferCompleteCRL = SBCertValidator.TSBDeltaCRLPreference.dcpPreferCompleteCRL;
        
        // TSBX509CrossCertificationValidationStrategy
        public const SBCertValidator.TSBX509CrossCertificationValidationStrategy csvsOptimistic = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic;
        public const SBCertValidator.TSBX509CrossCertificationValidationStrategy csvsPessimistic = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic;
        public const SBCertValidator.TSBX509CrossCertificationValidationStrategy csvsSmart = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart;
        public const SBCertValidator.TSBX509CrossCertificationValidationStrategy csvsNoCrossCertification = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification;

        // TSBWeakAlgorithmHandlingMode
        public const SBCertValidator.TSBWeakAlgorithmHandlingMode wahIgnore = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
        public const SBCertValidator.TSBWeakAlgorithmHandlingMode wahWarning = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning;
        public const SBCertValidator.TSBWeakAlgorithmHandlingMode wahError = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError;

        // TSBX509CertificateValidatorConfigurationType
        public const SBCertValidator.TSBX509CertificateValidatorConfigurationType cvctDefault = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctDefault;
        public const SBCertValidator.TSBX509CertificateValidatorConfigurationType cvctNeoCommonComponents = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctNeoCommonComponents;
        public const SBCertValidator.TSBX509CertificateValidatorConfigurationType cvctNeoAdESComponents = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctNeoAdESComponents;
        /// <summary>
        /// Read only when GetCertificateValidatorTpl first creates the template. Changing it
        /// afterwards does not add or remove storages on a template that already exists.
        /// </summary>
        public static bool G_UseSharedSystemStorages = true;
        public static bool G_IgnoreExpiredMSCTLSigningCert = false;
        public static bool G_UseLegacyAdESValidation = false;
        
        // Global defines
        public const int SB_VALIDATOR_CRL_ERROR_BASE = 1000;
        public const int SB_VALIDATOR_OCSP_ERROR_BASE = 2000;
        public const int SB_VALIDATOR_CTL_ERROR_BASE = 2100;
        
        /// <summary>
        /// CRL codes are the CRL base plus 1 to 5. For example, 1000 + 5 = 1005 means the
        /// certificate was found revoked by a CRL. This keeps every CRL code between the CRL base
        /// and the OCSP base.
        /// </summary>
        public const int SB_VALIDATOR_CRL_ERROR_VALIDATION_FAILED = 1001;
        public const int SB_VALIDATOR_CRL_ERROR_NO_RETRIEVER = 1002;
        public const int SB_VALIDATOR_CRL_ERROR_RETRIEVER_FAILED = 1003;
        public const int SB_VALIDATOR_CRL_ERROR_NO_CRLS_RETRIEVED = 1004;
        public const int SB_VALIDATOR_CRL_ERROR_CERT_REVOKED = 1005;
        
        /// <summary>
        /// OCSP codes use the same layout above their own base: 2000 + 1 to 5. Their last digits
        /// match the CRL codes of the same kind, so 1005 and 2005 are both "revoked".
        /// </summary>
        public const int SB_VALIDATOR_OCSP_ERROR_VALIDATION_FAILED = 2001;
        public const int SB_VALIDATOR_OCSP_ERROR_NO_CLIENT = 2002;
        public const int SB_VALIDATOR_OCSP_ERROR_CLIENT_FAILED = 2003;
        public const int SB_VALIDATOR_OCSP_ERROR_INVALID_RESPONSE = 2004;
        public const int SB_VALIDATOR_OCSP_ERROR_CERT_REVOKED = 2005;
    
         /// <summary>
         /// The CTL range starts at 2100, above the OCSP codes. Its one code is that base plus 1.
         /// </summary>
         public const int SB_VALIDATOR_CTL_ERROR_FAILED_TO_LOAD_CTL = 2101;
        
        /// <summary>
        /// Backing fields for the lazy Get accessors below. Each stays null until its accessor
        /// first runs. Code in this assembly that reads a field directly instead of calling the
        /// accessor can see null or an object that is no longer alive.
        /// </summary>
        internal static TElX509CertificateValidator G_CertValidatorTpl = null;
        internal static TElCTLManager G_CTLManager = null;
        internal static TElCacheCertStorage G_CertCache = null;
        internal static SBCustomCertStorage.TElMemoryCertStorage G_EnvKnownCertificates = null;    // Environmental certificate storage (known)
        internal static SBCustomCertStorage.TElMemoryCertStorage G_EnvTrustedCertificates = null;  // Environmental certificate storage (trusted)
        internal static SBCustomCertStorage.TElMemoryCertStorage G_EnvBlockedCertificates = null;  // Environmental certificate storage (blocked)
        internal static SBCRLStorage.TElMemoryCRLStorage G_EnvKnownCRLs = null;             // Environmental CRL storage (known CRLs)
        internal static SBOCSPStorage.TElOCSPResponseStorage G_EnvKnownOCSPs = null;        // Environmental OCSP response storage (known responses)

        /// <summary>
        /// The second parameter is ignored. The result is .NET's bool text, "True" or "False".
        /// </summary>
        internal static string BoolToStr(bool B, bool Dummy)
        {
            return B.ToString();
        }

        /// <summary>
        /// Each store constant uses a separate bit, so several can be combined with OR. For
        /// example, Windows | Linux = 0x1 | 0x8 = 0x9, and a test such as (mask &amp;
        /// SB_SYSTEMSTORE_APPLE) != 0 checks a single store.
        /// </summary>
        public const int SB_SYSTEMSTORE_WINDOWS = 0x00000001;
        public const int SB_SYSTEMSTORE_APPLE = 0x00000002;
        public const int SB_SYSTEMSTORE_JAVA = 0x00000004;
        public const int SB_SYSTEMSTORE_LINUX = 0x00000008;

        /// <summary>
        /// Base location string for certificate trust list downloads, kept as a constant.
        /// </summary>
        public const string SB_CTL_MICROSOFT = "http://ctldl.windowsupdate.com/msdownload/update/v3/static/trustedr/en/";
        /// <summary>
        /// PEM-armoured certificate stored as a string constant, with CRLF line endings between the
        /// header, the base64 lines and the footer.
        /// </summary>
        public const string SB_CTL_MICROSOFT_ROOT =  
            "-----BEGIN CERTIFICATE-----\r\nMIIF7TCCA9WgAwIBAgIQKMw6Jb+6RKxEmptYa0M5qjANBgkqhkiG9w0BAQsFADCB\r\niDELMAkGA1UEBhMCVVMxEzARBgNVBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1Jl\r\nZG1vbmQxHjAcBgNVBAoTFU1pY3Jvc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMp\r\nTWljcm9zb2Z0IFJvb3QgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IDIwMTAwHhcNMTAw\r\nNjIzMjE1NzI0WhcNMzUwNjIzMjIwNDAxWjCBiDELMAkGA1UEBhMCVVMxEzARBgNV\r\nBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1JlZG1vbmQxHjAcBgNVBAoTFU1pY3Jv\r\nc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMpTWljcm9zb2Z0IFJvb3QgQ2VydGlm\r\naWNhdGUgQXV0aG9yaXR5IDIwMTAwggIiMA0GCSqGSIb3DQEBAQUAA4ICDwAwggIK\r\nAoICAQC5CJ4o5OTsBk5QaLNBxXvrrraOr4G6IkQfZTRpTL5wQBfyFnvief2G7Q05\r\n9BuorZKQHss9do9a2bWREC48BY2KbSRU5x/tVq2DtFCcFaUXdIhZIPwIxYR202jU\r\nbyh4zly481CQRP/jY1++oZoslhUE1gf+HoQh4EIxEcQoNpTPUKRinsnWq3EAslsM\r\n5pbUCiSW9f/G1bcb18u3IWKvEtyhXTfjGvsaRpjAm8DnYx8qCJMCfh5qjvKfGInk\r\nIoWisYRXQP/1DthvnO3iRTEBzRfpf7CBReOqIUAmoXKqp088AQV+7oNYsV4GY5li\r\nkXiCtw2TDCRqtBvbJ+xflQQ/k0ow9ZcYs6f5GaeTMx0ByNsiUlzXJclG+aL7h1lD\r\nvptisY0thkQaRqx4YX4wCfquicRBKiJmA5E5RZzHiwyoyg0v+1LqDPdjMyOd/rAf\r\nrWfWp1ADxgRwY7UssYZaQ7f7rvluKW4hIUEmBozJw+6wwoWTobmF2eYybEtMP9Zd\r\no+W1nXfDnMBVt3QA47g4q4OXUOGaQiQdxsCjMNEaWshSNPdz8ccYHzOteuzLQWDz\r\nI5QgwkhFrFxRxi6AwuJ3Fb2Fh+02nZaR7gC1o3Dsn+ONgGiDdrqvXXBSIhbiZvu6\r\ns8XC9z4vd6bK3sGmxkhMwzdRI9Mn17hOcJbwoUR2r3jPmuFmEwIDAQABo1EwTzAL\r\nBgNVHQ8EBAMCAYYwDwYDVR0TAQH/BAUwAwEB/zAdBgNVHQ4EFgQU1fZWy4/oolxi\r\naNE9lJBb186aGMQwEAYJKwYBBAGCNxUBBAMCAQAwDQYJKoZIhvcNAQELBQADggIB\r\nAKylloy/u66m9tdxh0MxVoj9HDJxWzW31PCR8q834hTx8wImBT4WFH8UurhP+4my\r\nsufUCcxtuVs7ZGVwZrfysVrfGgLz9VG4Z215879We+SEuSsem0CcJjT5RxiYadgc\r\n17bRv49hwmfEte9gQ44QGzZJ5CDKrafBsSdlCfjN9Vsq0IQz8+8f8vWcC1iTN6B1\r\noN5y3mx1KmYi9YwGMFafQLkwqkB3FYLXi+zA07K9g8V3DB6urxlToE15cZ8PrzDO\r\nZ/nWLMwiQXoH8pdCGM5ZeRBV3m8Q5Ljag2ZAFgloI1uXLiaaArtXjMW4umliMoCJ\r\nnqH9wJJ8eyszGYQqY8UAaGL6n0eNmXpFOqfp7e5pQrXzgZtHVhB7/HA2hBhz6u/5\r\nl02eMyPdJgu6Krc/RNyDJ/+9YVkrEbfKT9vFiwwcMa4y+Pi5Qvd/3GGadrFaBOER\r\nPWZFtxhxvskkhdbz1LpBNF0SLSW5jaYTSG1LsAd9mZMJYYF0VyaKq2nj5NnHiMwk\r\n2OxSJFwevJEU4pbe6wrant1fs1vb1ILsxiBQhyVAOvvH7s3+M+Vuw4QJVQMlOcDp\r\nNV1lMaj2v6AJzSnHszYyLtyV84PBWs+LjfbqsyH4pO0eMQ62TBGrYAukEiMiF6M2\r\nZIKRBBLgq28ey1AFYbRA/1mGcdHVM2l8qXOKONdkDPFp\r\n-----END CERTIFICATE-----\r\n";
        
        public const string SFailedToLoadCTL = "Failed to load CTL";

        /// <summary>
        /// Combines two PKI source codes into one. pksNone counts as "no source", so the other
        /// argument wins. When both are real sources, the smaller numeric code is returned.
        /// </summary>
        internal static short SelectBestPKISource(short Src1, short Src2)
        {
            short _s_ = 0;
            // If both arguments are pksNone, this branch returns Src2, which is also pksNone, so
            // the result is "none" only when both inputs are.
            if ((Src1 == (short)SBCertValidator.TSBPKISources.pksNone))
            {
                _s_ = Src2;
            }
            else if ((Src2 == (short)SBCertValidator.TSBPKISources.pksNone))
            {
                _s_ = Src1;
            }
            else
            {
                // Ties keep Src1. For example, with sources 3 and 1, neither being pksNone, the
                // result is 1. With 2 and 2, the result is 2.
                if ((Src1 <= Src2))
                {
                    _s_ = Src1;
                }
                else
                {
                    _s_ = Src2;
                }
            }
            return _s_;
        }

        /// <summary>
        /// Takes an int, while the case labels are short enum casts. C# widens the shorts, so a
        /// short source passed here still matches its label.
        /// </summary>
        internal static string PKISourceToString(int Source)
        {
            string _s_ = "";
            // Any value not listed below, including out-of-range numbers, gives "Unknown" instead
            // of throwing.
            switch (Source)
            {
                case (short)SBCertValidator.TSBPKISources.pksSignature:
                    _s_ = "Signature";
                    break;
                case (short)SBCertValidator.TSBPKISources.pksDocument:
                    _s_ = "Document";
                    break;
                case (short)SBCertValidator.TSBPKISources.pksUser:
                    _s_ = "User";
                    break;
                case (short)SBCertValidator.TSBPKISources.pksLocal:
                    _s_ = "Local";
                    break;
                case (short)SBCertValidator.TSBPKISources.pksOnline:
                    _s_ = "Online";
                    break;
                default:
                    _s_ = "Unknown";
                    break;
            }
            return _s_;
        }

        /// <summary>
        /// Builds a one-line certificate description for diagnostic logs. It never throws for a
        /// missing certificate: anything that fails IsAlive becomes "&lt;NULL&gt;".
        /// </summary>
        internal static string GetCertIdentifierForLogger(SBX509.TElX509Certificate Cert, bool MoreDetails)
        {
            string _s_ = "";

            if (SBUtils.__Global.IsAlive(Cert))
            {
                // The subject DN is followed by the certificate's SHA-1 digest. The digest is
                // turned into a byte array and then into beautified text with ':' as the
                // separator, so two certificates with the same subject can still be told apart in
                // the log.
                _s_ = Cert.SubjectRDN.SaveToDNString() + ", hash: " + SBBufferUtils.__Global.BeautifyBinaryString(SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray160(Cert.GetHashSHA1())), ':');
                // The detailed form adds the issuer DN, the serial number in the same separated
                // hex style, and the validity period. It is useful when a log must show which of
                // several similar certificates was used.
                if (MoreDetails)
                {
                    _s_ = _s_ + ", issuer: " + Cert.IssuerRDN.SaveToDNString() + ", s/n: " + SBBufferUtils.__Global.BeautifyBinaryString(SBBufferUtils.__Global.BinaryToString(Cert.SerialNumber), ':') + ", valid from " + SBDateUtils.__Global.DateTimeToString(Cert.ValidFrom) + " to " + SBDateUtils.__Global.DateTimeToString(Cert.ValidTo);
                }
            }
            else
            {
                _s_ = "<NULL>";
            }
            return _s_;
        }

        /// <summary>
        /// Returns a readable name for a cross-certification strategy. Values outside the four
        /// known members give "Unknown".
        /// </summary>
        internal static string CrossCertificationValidationStrategyToStr(SBCertValidator.TSBX509CrossCertificationValidationStrategy Strategy)
        {
            string _s_ = "";
            switch (Strategy)
            {
                case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
                    _s_ = "Optimistic";
                    break;
                case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
                    _s_ = "Pessimistic";
                    break;
                case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart:
                    _s_ = "Smart";
                    break;
                case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification:
                    _s_ = "No Cross Certification";
                    break;
                default:
                    _s_ = "Unknown";
                    break;
            }
            return _s_;
        }
        
        /// <summary>
        /// Returns the single process-wide certificate cache and creates it on first use. Callers
        /// share it, so anything they add is visible to every other user of the cache.
        /// </summary>
        public static TElCacheCertStorage GetCertificateCache()
        {           
            // This first check has no lock, so calls after the cache exists do not touch the
            // global lock. IsAlive is used rather than a null test, so an object that is no longer
            // alive is replaced.
            if (!SBUtils.__Global.IsAlive(G_CertCache))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    // Checked again under the lock. Two callers can both pass the unlocked check,
                    // and only the first one to hold the lock should create and register the
                    // cache.
                    if (!SBUtils.__Global.IsAlive(G_CertCache))
                    {
                        G_CertCache = new TElCacheCertStorage();
                        SBUtils.__Global.RegisterGlobalObject(G_CertCache);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_CertCache;
        }
        
        /// <summary>
        /// Returns the shared validator template. On first creation, and only when
        /// G_UseSharedSystemStorages is true, it also loads the Windows, Apple and netstandard
        /// system storages into it.
        /// </summary>
        public static TElX509CertificateValidator GetCertificateValidatorTpl()
        {
            if (!SBUtils.__Global.IsAlive(G_CertValidatorTpl))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    // The template is assigned and registered before the storages load. If storage
                    // loading throws, this same partly set up object is still kept and returned on
                    // every later call.
                    if (!SBUtils.__Global.IsAlive(G_CertValidatorTpl))
                    {
                        G_CertValidatorTpl = new TElX509CertificateValidator();
                        SBUtils.__Global.RegisterGlobalObject(G_CertValidatorTpl);

                        // proceed only if we need to instantiate shared system storages
                        if (G_UseSharedSystemStorages)
                        {
                            // do not raise exceptions can be thrown when initializing storages,
                            // else it'd make library unusable entirely
                            try
                            {
                                // The three calls run in order inside one try block. If an earlier
                                // call throws, the ones after it are skipped, so the template may
                                // hold only some of the platform storages.
                                G_CertValidatorTpl.InitializeWinStorages();
                                G_CertValidatorTpl.InitializeAppleStorages();
                                G_CertValidatorTpl.InitializeNetStandardStorages();
                            }
                            catch (System.Exception E)
                            {
                                // just write as a warning to SBDumper, if there's one, so that
                                // user could arrange storage(s) manually
                                if (((SBDumper.__Global.Dumper() != null) && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                {
                                    // Logged only when a dumper exists and its level is not
                                    // ddlNone. Otherwise the failure is dropped without any trace,
                                    // and the caller receives the template as if nothing had
                                    // failed.
                                    SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlWarning, "Base", "SBCertValidator", "", "GetCertificateValidatorTpl", E);
                                }
                            }
                        }

                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_CertValidatorTpl;
        }

        /// <summary>
        /// Lazy shared CTL manager. It uses the same unlocked check, locked recheck, create and
        /// register steps as the certificate cache.
        /// </summary>
        public static TElCTLManager GetCTLManager()
        {
            if (!SBUtils.__Global.IsAlive(G_CTLManager))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_CTLManager))
                    {
                        G_CTLManager = new TElCTLManager();
                        SBUtils.__Global.RegisterGlobalObject(G_CTLManager);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_CTLManager;
        }

        /// <summary>
        /// Shared store of known certificates for the environment. It is created empty on first
        /// call and is the same object for every caller afterwards.
        /// </summary>
        public static SBCustomCertStorage.TElMemoryCertStorage GetEnvKnownCertificates()
        {
            if (!SBUtils.__Global.IsAlive(G_EnvKnownCertificates))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_EnvKnownCertificates))
                    {
                        G_EnvKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
                        SBUtils.__Global.RegisterGlobalObject(G_EnvKnownCertificates);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_EnvKnownCertificates;
        }
        
        /// <summary>
        /// Shared store of trusted certificates. It is built the same way as the known store but
        /// kept as a separate object, so adding a certificate to one store does not place it in the
        /// other.
        /// </summary>
        public static SBCustomCertStorage.TElMemoryCertStorage GetEnvTrustedCertificates()
        {
            if (!SBUtils.__Global.IsAlive(G_EnvTrustedCertificates))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_EnvTrustedCertificates))
                    {
                        G_EnvTrustedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
                        SBUtils.__Global.RegisterGlobalObject(G_EnvTrustedCertificates);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_EnvTrustedCertificates;
        }
        
        /// <summary>
        /// Shared store of blocked certificates. It is created lazily under the global lock like
        /// the other stores and is the same object for every later caller.
        /// </summary>
        public static SBCustomCertStorage.TElMemoryCertStorage GetEnvBlockedCertificates()
        {
            if (!SBUtils.__Global.IsAlive(G_EnvBlockedCertificates))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_EnvBlockedCertificates))
                    {
                        G_EnvBlockedCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
                        SBUtils.__Global.RegisterGlobalObject(G_EnvBlockedCertificates);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_EnvBlockedCertificates;
        }
        
        /// <summary>
        /// Shared in-memory store of known CRLs, created and registered on first use.
        /// </summary>
        public static SBCRLStorage.TElMemoryCRLStorage GetEnvKnownCRLs()
        {
            if (!SBUtils.__Global.IsAlive(G_EnvKnownCRLs))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_EnvKnownCRLs))
                    {
                        G_EnvKnownCRLs = new SBCRLStorage.TElMemoryCRLStorage();
                        SBUtils.__Global.RegisterGlobalObject(G_EnvKnownCRLs);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }
            
            return G_EnvKnownCRLs;
        }

        /// <summary>
        /// Shared store of known OCSP responses, created and registered on first use.
        /// </summary>
        public static SBOCSPStorage.TElOCSPResponseStorage GetEnvKnownOCSPs()
        {
            if (!SBUtils.__Global.IsAlive(G_EnvKnownOCSPs))
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (!SBUtils.__Global.IsAlive(G_EnvKnownOCSPs))
                    {
                        G_EnvKnownOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
                        SBUtils.__Global.RegisterGlobalObject(G_EnvKnownOCSPs);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            return G_EnvKnownOCSPs;
        }
        
        /// <summary>
        /// Merges the entries of Piece into Total. It adds one new Total entry per Piece entry that
        /// has a live certificate, carrying over that entry's validity moment, validity, reason,
        /// trusted flag and continue flag. If Piece is null or empty, or Total is null, nothing
        /// changes.
        /// </summary>
        internal static void AppendResults(TElX509ChainEntryValidationResultList Piece, TElX509ChainEntryValidationResultList Total)
        {
            int I;
            int j;
            int NewEntryIndex;

            // proceed only if there is anything to append from and to
            if (Piece != null && Piece.Count > 0 && Total != null)
            {
                for (I = 0; I <= Piece.Count - 1; I++)
                {
                    // skip empty certificate refs
                    if (SBUtils.__Global.IsAlive(Piece[I].Certificate))
                    {
                        // Add returns the index of the new entry. That index, not Total.Count, is
                        // used to find the entry whose validation stack receives the items from
                        // Piece.
                        NewEntryIndex = Total.Add(Piece[I].Certificate, Piece[I].ValidityMoment, Piece[I].Validity, Piece[I].Reason, Piece[I].Trusted, Piece[I].DoContinue, true);
                        
                        // Each stack item is added to the new entry in its original order, so the
                        // merged entry lists the same validation steps in the same sequence as the
                        // Piece entry.
                        for (j = 0; j <= Piece[I].ValidationStack.Count - 1; j++)
                        {
                            Total[NewEntryIndex].ValidationStack.Add(Piece[I].ValidationStack[j]);
                        }
                    }
                }
            }
        }
    } // ===class __Global
} // ===namespace SBCertValidator
