/*
 * Runs one distributed-signing request through a standard server. Ut decodes the input text (JSON
 * or XML, plain or Base64), starts the request, and loads a certificate storage: a file, PEM text,
 * the Windows system store or a PKCS#11 token. It then lets the X.509 and CMS sign handlers finish
 * the request, and the response text ends up in dlt. If no signing certificate matches and an
 * event sink is attached, it asks the sink to choose criteria and retries. After that come the Y
 * hook and then remote signing, where c hands the data to the sink through t. Search criteria and
 * scheme fields (dmg, dmh, dmi, dmj, dmk, k) are shared between Ut and the handler callbacks, so
 * Ut resets them before each request.
 */
using System;

namespace sbx200N
{
    /// <summary>
    /// Wires a standard signing server to one PKCS#1 and one PSK request-signature handler and to
    /// one X.509 and one CMS sign-operation handler. It turns their events into sink notifications
    /// and into the fields that c and Ut read.
    /// </summary>
    public class vvQ : fl
    {
        /// <summary>
        /// Set only by X from the constructor's owner. While it is null, every FireXxx forwarder
        /// does nothing and c skips external signing.
        /// </summary>
        private vvy eventSink;
        protected SBDCServer.TElDCStandardServer dkt;
        protected SBDCServer.TElDCServerPKCS1RequestSignatureHandler dku;
        protected SBDCServer.TElDCServerPSKRequestSignatureHandler dkv;
        protected SBDCPKI.TElDCX509SignOperationHandler dkw;
        protected SBDCCMS.TElDCCMSSignOperationHandler dkx;
        /// <summary>
        /// Its O() result steers the flow: 4 picks JSON output in Ut and E; 3 or 4 wraps data in c;
        /// 1 disables c; 0 or 1 makes Ut fail instead of trying external signing.
        /// </summary>
        protected Zc dky;
        protected SBDCServer.TElDCServerRequest dkz;
        /// <summary>
        /// Storage loaded per request by r (through j, A, L or F) and released by U at the end of
        /// every Ut call.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage dla;
        /// <summary>
        /// Alternative storage. When non-null, r loads nothing, and oe and A() use it instead of
        /// dla; only M and oh release it.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage dlb;
        protected bool dlc;
        /// <summary>
        /// Format code returned by DetectCertFileFormat for the last file that j loaded.
        /// </summary>
        protected int dld;
        /// <summary>
        /// PKCS#11 provider created by L alongside the token storage; U releases it together with
        /// dla.
        /// </summary>
        protected SBCryptoProvPKCS11.TElPKCS11CryptoProvider dle;
        protected string dlf;
        protected string dlg;
        protected string dlh;
        protected string dli;
        protected string dlj;
        protected string dlk;
        protected string dll;
        protected string dlm;
        protected string dln;
        /// <summary>
        /// Allow flags for system, Windows, token and file storage. They default to true and are
        /// overwritten by request parameters in K; r checks dlo, dlr and dlq.
        /// </summary>
        protected bool dlo;
        protected bool dlp;
        protected bool dlq;
        protected bool dlr;
        /// <summary>
        /// dls holds the request text and dlt the response. dlu == 2 means dls is Base64 and dlv ==
        /// 2 means dlt is written as Base64.
        /// </summary>
        protected string dls;
        protected string dlt;
        protected int dlu;
        protected int dlv;
        /// <summary>
        /// Active search criteria (common name, key id, key usage, fingerprint). They are copied
        /// into both handlers by q and can be filled from a storage URL, from presets or from the
        /// sink.
        /// </summary>
        protected string dlw;
        protected string dlx;
        protected string u;
        protected string dly;
        /// <summary>
        /// Preset criteria (dlz, dma, dmb, y) and preset store type (dmd). Ut copies them into the
        /// active criteria, and S() tests whether any is set.
        /// </summary>
        protected string dlz;
        protected string dma;
        protected string dmb;
        protected string y;
        protected string dmc;
        protected string dmd;
        protected string dme;
        protected string dmf;
        /// <summary>
        /// dmf is the configured scheme setting read by ZO-free code paths through ZX.xR. dmg, dmh
        /// and dmi are the hash algorithm and parameter strings built per request and sent to the
        /// sink in c.
        /// </summary>
        protected string dmg;
        protected string dmh;
        protected string dmi;
        /// <summary>
        /// dmj records that PSS is used and dmk that the PSS parameters are fixed. k is true only
        /// while Ut runs the remote-signing pass.
        /// </summary>
        protected bool dmj;
        protected bool dmk;
        protected bool k;
        protected string Jc;
        /// <summary>
        /// Loads a memory storage from a certificate file. The detected format picks the loader: 1
        /// adds a single certificate read with an empty password, 2 PEM, 3 PFX and 4 PKCS#7.
        /// Passwords for PEM and PFX come from A(purpose, location).
        /// </summary>
        protected void j(string fileName)
        {
            dla = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            int format;
            int result;
            SBX509.TElX509Certificate certificate;
            object toFree;
            try
            {
                // Detection runs before the file is opened, so an unknown code goes to the default
                // branch without reading a stream.
                format = SBX509.TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
                result = 0;
                string password;
                System.IO.Stream stream;
                switch (format)
                {
                    case 1:
                        certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                        try
                        {
                            result = certificate.LoadFromFileAuto(fileName, "");
                            // A single certificate that fails to load takes the same
                            // unsupported-format path as an unknown format code.
                            if (result == 0)
                                dla.Add(certificate, false);
                            else
                                Di.w(17825796, "Unsupported certificate storage format");
                        }
                        finally
                        {
                            // The certificate object goes through Di.L in finally, so this happens
                            // whether or not it was added to dla.
                            toFree = certificate;
                            Di.L(ref toFree);
                            certificate = (SBX509.TElX509Certificate)toFree;
                        }
                        break;
                    case 2:
                        password = A("Read password for PEM file", fileName);
                        stream = Di.xT(fileName);
                        try
                        {
                            result = dla.LoadFromStreamPEM(stream, password, 0);
                        }
                        finally
                        {
                            toFree = stream;
                            Di.L(ref toFree);
                            stream = (System.IO.Stream)toFree;
                        }
                        break;
                    case 3:
                        password = A("Read password for PFX file", fileName);
                        stream = Di.xT(fileName);
                        try
                        {
                            result = dla.LoadFromStreamPFX(stream, password, 0);
                        }
                        finally
                        {
                            toFree = stream;
                            Di.L(ref toFree);
                            stream = (System.IO.Stream)toFree;
                        }
                        break;
                    case 4:
                        stream = Di.xT(fileName);
                        try
                        {
                            result = dla.LoadFromStreamPKCS7(stream, 0);
                        }
                        finally
                        {
                            toFree = stream;
                            Di.L(ref toFree);
                            stream = (System.IO.Stream)toFree;
                        }
                        break;
                    default:
                        Di.w(17825796, "Unsupported certificate storage format");
                        break;
                }
                // Any non-zero loader result from cases 2 to 4, or from case 1, reaches this check
                // with the loader's own code.
                if (result != 0)
                    Di.w(result, "Failed to load the certificate storage");
                // dld and dmc are only written after loading succeeded; dmc becomes "file" even
                // when the caller reached j through a PEM path.
                dld = format;
                dmc = "file";
            }
            catch (DT)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                throw;
            }
            catch (System.Exception error)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                fQ.S(error, "Failed to load the certificate storage");
            }
        }
        protected void A(string location)
        {
            string protocol = null;
            string user = null;
            string password = null;
            string host = null;
            string path = null;
            string anchor = null;
            string query = null;
            ushort port = 0;
            string url = "system://" + location;
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            SBWinCertStorage.TSBStorageAccessType accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            // An empty user or "currentuser" gives the current-user scope, "localmachine" the
            // machine scope and "currentservice" the service scope. Any other user goes to Di.w
            // with code 17825798.
            if ((user == "") || user == "currentuser")
                accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
            else
                if (user == "localmachine")
                    accessType = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
                else
                    if (user == "currentservice")
                        accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
                    else
                        Di.w(17825798, "Unsupported user: " + user);
            string storeName = "";
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            // A null split result is treated as zero pairs, so a URL without a query leaves the
            // store name empty and the criteria untouched.
            int pairCount = pairs != null ? pairs.Length : 0;
            string name;
            string value;
            for (int i = 0; i < pairCount; i++)
            {
                // A pair without '=' is taken as a bare name with an empty value. Unknown names
                // are ignored, and a repeated name overwrites the earlier value.
                if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '='))
                {
                    name = pairs[i];
                    value = "";
                }
                if (name == "store")
                    storeName = value;
                else
                    if (name == "cn")
                        dlw = SBEncoding.__Global.URLDecode(value, false);
                    else
                        if (name == "keyid")
                            dlx = SBEncoding.__Global.URLDecode(value, false);
                        else
                            if (name == "keyusage")
                                u = SBEncoding.__Global.URLDecode(value, false);
                            else
                                if (name == "fingerprint")
                                    dly = SBEncoding.__Global.URLDecode(value, false);
            }
            // With no store parameter the "MY" store is opened, for example for a location that
            // only carries cn=.
            if (string.IsNullOrEmpty(storeName))
                storeName = "MY";
            // Stores are only named here, not enumerated; dmc is set to "system" once the access
            // type and store name are accepted.
            dla = new SBWinCertStorage.TElWinCertStorage((System.ComponentModel.Component)null);
            object toFree;
            try
            {
                (dla as SBWinCertStorage.TElWinCertStorage).AccessType = accessType;
                (dla as SBWinCertStorage.TElWinCertStorage).SystemStores.Add(storeName);
                dmc = "system";
            }
            catch (DT)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                throw;
            }
            catch (System.Exception error)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                fQ.S(error, "Failed to load the certificate storage");
            }
        }
        protected void L(string location)
        {
            string protocol = null;
            string user = null;
            string pin = null;
            string host = null;
            string path = null;
            string anchor = null;
            string query = null;
            ushort port = 0;
            string url = "pkcs11://" + location;
            SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref pin, ref host, ref port, ref path, ref anchor, ref query);
            // "user" or an empty user logs in with type 1, "so" or "admin" with type 0; anything
            // else goes to Di.w with code 17825798.
            int userType = 1;
            if ((user == "") || user == "user")
                userType = 1;
            else
                if ((user == "so") || user == "admin")
                    userType = 0;
                else
                    Di.w(17825798, "Unsupported user: " + user);
            // Defaults: slot -1 means the first slot with a token present; the session is
            // read-only; deep key lookup is off.
            int slot = -1;
            bool readOnly = true;
            bool deepKeyLookup = false;
            string parameters = query;
            if (SBStrUtils.__Global.StringStartsWith(parameters, "?"))
                parameters = SBStrUtils.__Global.StringSubstring(parameters, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(parameters, '&', true);
            int pairCount = pairs != null ? pairs.Length : 0;
            string name;
            string value;
            for (int i = 0; i < pairCount; i++)
            {
                if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out name, out value, '='))
                {
                    name = pairs[i];
                    value = "";
                }
                if (name == "slot")
                    slot = SBStrUtils.__Global.StrToIntDef(value, -1);
                else
                    if (name == "readonly")
                        readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
                    else
                        if (name == "cn")
                            dlw = SBEncoding.__Global.URLDecode(value, false);
                        else
                            if (name == "keyid")
                                dlx = SBEncoding.__Global.URLDecode(value, false);
                            else
                                if (name == "keyusage")
                                    u = SBEncoding.__Global.URLDecode(value, false);
                                else
                                    if (name == "fingerprint")
                                        dly = SBEncoding.__Global.URLDecode(value, false);
                                    else
                                        if (name == "deepkeylookup")
                                            deepKeyLookup = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
            }
            // If reading the OS version throws, isWindows stays false and the path is used as on
            // other platforms.
            bool isWindows = false;
            try
            {
                isWindows = (System.Environment.OSVersion.Platform == PlatformID.Win32NT) || (System.Environment.OSVersion.Platform == PlatformID.Win32S) || (System.Environment.OSVersion.Platform == PlatformID.Win32Windows) || (System.Environment.OSVersion.Platform == PlatformID.WinCE);
            }
            catch (System.Exception)
            {
            }
            string libraryPath;
            // Only on Windows are slashes normalised and a separator at the checked position
            // trimmed. Non-Windows paths are kept as given, so an absolute Unix path keeps its
            // leading slash.
            if (isWindows)
            {
                libraryPath = path;
                if (!string.IsNullOrEmpty(libraryPath))
                {
                    libraryPath = SBStrUtils.__Global.PathNormalizeSlashes(libraryPath);
                    if ((libraryPath[Di.g()] == '/') || (libraryPath[Di.g()] == '\\'))
                        libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 1);
                }
            }
            else
                libraryPath = path;
            bool trailingSlash;
            if (!string.IsNullOrEmpty(libraryPath))
                trailingSlash = (libraryPath[libraryPath.Length - Di.M()] == '/') || (libraryPath[libraryPath.Length - Di.M()] == '\\');
            else
                trailingSlash = false;
            // One trailing '/' or '\' is removed, so "/usr/lib/token.so/" becomes
            // "/usr/lib/token.so".
            if (trailingSlash)
                libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 0, libraryPath.Length - 1);
            if (!Di.xu(libraryPath))
                libraryPath = SBEncoding.__Global.URLDecode(libraryPath, false);
            // The provider is created before the storage so it can be assigned before Open; both
            // are released together if anything below fails.
            dle = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
            dla = new SBPKCS11CertStorage.TElPKCS11CertStorage((System.ComponentModel.Component)null);
            SBPKCS11CertStorage.TElPKCS11CertStorage tokenStorage = dla as SBPKCS11CertStorage.TElPKCS11CertStorage;
            int slotIndex;
            SBPKCS11Base.TElPKCS11SessionInfo session;
            object toFree;
            try
            {
                tokenStorage.CryptoProvider = dle;
                tokenStorage.DLLName = libraryPath;
                if (deepKeyLookup)
                    tokenStorage.PKCS11Options = tokenStorage.PKCS11Options | 2048;
                tokenStorage.Open();
                slotIndex = -1;
                int slotCount = tokenStorage.Module.SlotCount;
                // The loop stops at the first match. With slot -1 that is the first slot whose
                // token is present; with an explicit slot it is that index. For example slot=2 on
                // a four-slot module selects 2, while slot=7 leaves slotIndex at -1.
                for (int i = 0; i < slotCount; i++)
                {
                    if ((slot == -1) && tokenStorage.Module.get_Slot(i).TokenPresent || (slot == i))
                    {
                        slotIndex = i;
                        break;
                    }
                }
                // An explicit slot that exists but has no token is rejected here as well as one
                // that was never found.
                if (slotIndex == -1 || !tokenStorage.Module.get_Slot(slotIndex).TokenPresent)
                    Di.w(17825797, "The slot has not been found or is empty");
                session = tokenStorage.OpenSession(slotIndex, readOnly);
                // With no PIN in the URL, the password prompt gets the purpose "PKCS#11 session"
                // and the full rebuilt URL as location.
                if (string.IsNullOrEmpty(pin))
                    pin = A("PKCS#11 session", url);
                session.Login(userType, pin);
                dmc = "pkcs11";
            }
            catch (DT)
            {
                // Both dla and dle are passed to Di.L and reassigned here, so a failed login does
                // not leave a half-open token storage in the fields.
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                toFree = dle;
                Di.L(ref toFree);
                dle = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)toFree;
                throw;
            }
            catch (System.Exception error)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                toFree = dle;
                Di.L(ref toFree);
                dle = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)toFree;
                fQ.S(error, "Failed to load the certificate storage");
            }
        }
        /// <summary>
        /// Loads a memory storage from PEM text held in dlm rather than from a file. The text is
        /// converted to UTF-8 and the password prompt gets an empty location.
        /// </summary>
        protected void F(string pemData)
        {
            dla = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            byte[] buffer;
            string password;
            int result;
            object toFree;
            try
            {
                buffer = SBStrUtils.__Global.StrToUTF8(pemData);
                password = A("Read password for PEM file", "");
                result = dla.LoadFromBufferPEM(buffer, password);
                if (result != 0)
                    Di.w(result, "Failed to load the certificate storage");
                // dmc becomes "memory" only after LoadFromBufferPEM returned 0.
                dmc = "memory";
            }
            catch (DT)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                throw;
            }
            catch (System.Exception error)
            {
                toFree = dla;
                Di.L(ref toFree);
                dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                fQ.S(error, "Failed to load the certificate storage");
            }
        }
        /// <summary>
        /// Picks and loads the certificate storage for the current request. A preset dlb wins;
        /// otherwise dlm (PEM text or a file path) is used, and otherwise dlg is read as a storage
        /// URL. dlf records which kind was chosen.
        /// </summary>
        protected void r()
        {
            if (dlb != null)
                return;
            // dlm takes priority over dlg. Text starting with "-----BEGIN" is treated as PEM
            // content; anything else is used as a file path.
            if (!string.IsNullOrEmpty(dlm))
            {
                if (SBStrUtils.__Global.StringStartsWith(dlm, "-----BEGIN", false))
                {
                    dlf = "memory";
                    F(dlm);
                }
                else
                {
                    dlf = "file";
                    j(dlm);
                }
                return;
            }
            int separator = SBStrUtils.__Global.StringIndexOf(dlg, "://");
            string storageType;
            string location;
            if (separator >= 0)
            {
                storageType = SBStrUtils.__Global.StringSubstring(dlg, 0, separator);
                location = SBStrUtils.__Global.StringSubstring(dlg, separator + 3);
            }
            else
            {
                storageType = "file";
                location = dlg;
                // A plain non-empty value is a file path; an empty dlg becomes "unspecified", and
                // r returns with no storage loaded.
                if (string.IsNullOrEmpty(location))
                    storageType = "unspecified";
            }
            if (SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "unspecified") == 0)
                return;
            if (SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "system") == 0 && dlo)
                A(location);
            else
                if (SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "file") == 0 && dlr)
                    j(location);
                else
                    if (SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "pkcs11") == 0 && dlq)
                        L(location);
                    else
                        Di.w(17825795, "Unsupported storage location");
            // dlf is written only after the chosen loader returned, so it keeps its old value if
            // loading ends with an exception.
            dlf = storageType;
        }
        /// <summary>
        /// Releases the per-request storage and PKCS#11 provider. The finally block nulls both
        /// fields even if a release throws, so the next r starts from nothing.
        /// </summary>
        protected void U()
        {
            try
            {
                object toFree;
                if (dla != null)
                {
                    toFree = dla;
                    Di.L(ref toFree);
                    dla = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                }
                if (dle != null)
                {
                    toFree = dle;
                    Di.L(ref toFree);
                    dle = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)toFree;
                }
            }
            finally
            {
                dla = null;
                dle = null;
            }
        }
        /// <summary>
        /// Releases the preset storage dlb. It is called from oh and not from Ut, so dlb outlives
        /// individual requests.
        /// </summary>
        protected void M()
        {
            try
            {
                if (dlb != null)
                {
                    object toFree = dlb;
                    Di.L(ref toFree);
                    dlb = (SBCustomCertStorage.TElCustomCertStorage)toFree;
                }
            }
            finally
            {
                dlb = null;
            }
        }
        /// <summary>
        /// Points both sign handlers at the same storage, preferring dlb. Ut calls it again after
        /// the sink changes criteria or store type.
        /// </summary>
        protected virtual void oe()
        {
            if (dlb != null)
            {
                dkw.CertStorage = dlb;
                dkx.CertStorage = dlb;
            }
            else
            {
                dkw.CertStorage = dla;
                dkx.CertStorage = dla;
            }
        }
        /// <summary>
        /// Pushes the current criteria and the RequireDefinedSignCert flag into both handlers, so
        /// they search with identical rules; it must run after the criteria fields change.
        /// </summary>
        protected virtual void q()
        {
            dkw.CertSearchCriteria.CommonName = dlw;
            dkw.CertSearchCriteria.KeyID = dlx;
            dkw.CertSearchCriteria.KeyUsage = u;
            dkw.CertSearchCriteria.Fingerprint = dly;
            dkw.RequireDefinedSignCert = dlc;
            dkx.CertSearchCriteria.CommonName = dlw;
            dkx.CertSearchCriteria.KeyID = dlx;
            dkx.CertSearchCriteria.KeyUsage = u;
            dkx.CertSearchCriteria.Fingerprint = dly;
            dkx.RequireDefinedSignCert = dlc;
        }
        /// <summary>
        /// Searches the active storage (dlb, else dla) for a certificate with a private key that
        /// matches any one criterion: common name, fingerprint, subject key id or key usage. It
        /// returns true at the first hit; a missing storage, an empty storage or no match gives
        /// false.
        /// </summary>
        protected bool A()
        {
            bool found = false;
            SBCustomCertStorage.TElCustomCertStorage storage;
            if (dlb != null)
                storage = dlb;
            else
                storage = dla;
            if (storage == null)
                return found;
            int count = storage.Count;
            for (int i = 0; i < count; i++)
            {
                SBX509.TElX509Certificate certificate = storage[i];
                // Certificates without a private key are skipped before any criterion is tested,
                // since they cannot sign.
                if (!certificate.PrivateKeyExists)
                    continue;
                // The common name is compared only when the certificate has one, and it is
                // compared even when dlw is empty.
                if ((found == false) && !SBStrUtils.__Global.StringIsEmpty(certificate.SubjectName.CommonName))
                    found = SBStrUtils.__Global.StringEquals(certificate.SubjectName.CommonName, dlw);
                if ((found == false) && !SBStrUtils.__Global.StringIsEmpty(dly))
                {
                    // dly is compared case-insensitively against the MD5, SHA-1 and SHA-256 digest
                    // strings, so a fingerprint of any of those three lengths can match.
                    string md5Fingerprint = SBUtils.__Global.DigestToStr128(certificate.GetHashMD5(), true);
                    string sha1Fingerprint = SBUtils.__Global.DigestToStr160(certificate.GetHashSHA1(), true);
                    string sha256Fingerprint = SBUtils.__Global.DigestToStr256(certificate.GetHashSHA256(), true);
                    found = SBStrUtils.__Global.StringEquals(md5Fingerprint, dly, true) || SBStrUtils.__Global.StringEquals(sha1Fingerprint, dly, true) || SBStrUtils.__Global.StringEquals(sha256Fingerprint, dly, true);
                }
                if ((found == false) && !SBStrUtils.__Global.StringIsEmpty(dlx))
                    found = SBStrUtils.__Global.StringEquals(SBUtils.__Global.BinaryToString(certificate.Extensions.SubjectKeyIdentifier.Value), dlx, true);
                if ((found == false) && !SBStrUtils.__Global.StringIsEmpty(u))
                    found = SBDCServer.__Global.CheckKeyUsage(certificate, u);
                if (found)
                    break;
            }
            return found;
        }
        /// <summary>
        /// Builds the criteria text passed to the Y hook, one Name=value line each for CN,
        /// KeyUsage, KeyID, Fingerprint and StoreType. For example dlw "Alice" and dmc "system"
        /// give "CN=Alice", "KeyUsage=", "KeyID=", "Fingerprint=", "StoreType=system".
        /// </summary>
        protected string F()
        {
            SBStringList.TElStringList lines = new SBStringList.TElStringList();
            try
            {
                lines.Add("CN=" + dlw);
                lines.Add("KeyUsage=" + u);
                lines.Add("KeyID=" + dlx);
                lines.Add("Fingerprint=" + dly);
                lines.Add("StoreType=" + dmc);
                return lines.Text;
            }
            finally
            {
                object toFree = lines;
                Di.L(ref toFree);
                lines = (SBStringList.TElStringList)toFree;
            }
        }
        /// <summary>
        /// Returns a password for a storage. A preset dln wins without asking. Otherwise the sink
        /// is asked through n with boxed password and cancel values; without a sink the result is
        /// "".
        /// </summary>
        protected string A(string purpose, string location)
        {
            string password = "";
            bool cancel = false;
            if (!string.IsNullOrEmpty(dln))
                password = dln;
            else
                if (eventSink != null)
                {
                    string[] passwordBox = Di.xf(password);
                    bool[] cancelBox = Di.xx(cancel);
                    n(purpose, location, passwordBox, cancelBox);
                    password = Di.xR(passwordBox);
                    cancel = Di.xp(cancelBox);
                }
            // A cancelled prompt always yields an empty password, even if the handler also filled
            // one in.
            if (cancel)
                password = "";
            return password;
        }
        /// <summary>
        /// Validation callback for the PKCS#1 request-signature handler. The certificate is checked
        /// at the current UTC time against the supplied extra certificates, and only a cvOk result
        /// sets valid to true; the reason code is not used.
        /// </summary>
        protected void g(object sender, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElMemoryCertStorage additionalCertificates, ref bool valid)
        {
            SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
            SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
            int reason = 0;
            try
            {
                validator.Validate(certificate, additionalCertificates, true, System.DateTime.UtcNow, ref validity, ref reason);
            }
            finally
            {
                object toFree = validator;
                Di.L(ref toFree);
            }
            valid = validity == SBX509.TSBCertificateValidity.cvOk;
        }
        /// <summary>
        /// Supplies the PSK key secret by boxing the current value and letting the sink replace it.
        /// Without a sink keySecret is left as it came in.
        /// </summary>
        protected void r(object sender, string keyId, ref string keySecret)
        {
            if (eventSink != null)
            {
                string[] secretBox = Di.xf(keySecret);
                m(keyId, secretBox);
                keySecret = Di.xR(secretBox);
            }
        }
        /// <summary>
        /// Handles parameters received with the request; each entry's OID bytes act as the name and
        /// its value is decoded from UTF-8. "neocps" only goes to te; every other name is stored if
        /// known and then reported through z.
        /// </summary>
        protected void K(object sender, SBRDN.TElRelativeDistinguishedName parameters)
        {
            int count = parameters.Count;
            for (int i = 0; i < count; i++)
            {
                string value = SBStrUtils.__Global.UTF8ToStr(parameters[i]);
                if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("neocps")))
                {
                    if (eventSink != null)
                        te(value);
                }
                else
                {
                    if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("SessionID")))
                        dlj = value;
                    else
                        if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("DataURL")))
                            dlh = value;
                        else
                            if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("GoURL")))
                                dli = value;
                            else
                                if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("Token")))
                                    dlk = value;
                                else
                                    if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("PKCS11Libraries")))
                                        dll = value;
                                    else
                                        if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowFileStorage")))
                                            dlr = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
                                        else
                                            if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowTokenStorage")))
                                                dlq = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
                                            else
                                                if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowWindowsStorage")))
                                                    dlp = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
                                                else
                                                    if (SBUtils.__Global.CompareContent(parameters.get_OIDs(i), SBStrUtils.__Global.StrToUTF8("AllowOSStorage")))
                                                        dlo = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
                    if (eventSink != null)
                        z(SBStrUtils.__Global.UTF8ToStr(parameters.get_OIDs(i)), value);
                }
            }
        }
        /// <summary>
        /// Runs before each sign request from either handler. The sink may veto through f. If
        /// allowed, this fills dmg from the hash OID and builds dmh (input kind and scheme) and,
        /// for X.509 PSS, dmi (extra PSS parameters), which c later sends to the sink.
        /// </summary>
        protected void r(object sender, byte[] hash, byte[] hashAlgorithmOID, SBDC.TSBDCRequestedCertificatesOption requestedCertificates, SBRDN.TElRelativeDistinguishedName keyParameters, SBRDN.TElRelativeDistinguishedName signParameters, SBRDN.TElRelativeDistinguishedName unsignedParameters, SBRDN.TElRelativeDistinguishedName extraParameters, ref bool allow)
        {
            bool[] allowBox;
            if (eventSink != null)
            {
                allowBox = Di.xx(allow);
                f(hash, "", allowBox);
                allow = Di.xp(allowBox);
            }
            // When the request is refused, the scheme fields keep their earlier values.
            if (!allow)
                return;
            try
            {
                dmg = ZX.xj(SBConstants.__Global.GetAlgorithmByOID(hashAlgorithmOID, false));
            }
            catch (System.Exception error)
            {
                // Errors while looking up the hash algorithm are swallowed unless
                // DefaultExceptionHandler returns true, so dmg can stay empty.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(error, ""))
                    throw;
            }
            SBDCDef.TElDCPKCS7SignParameters cmsParameters;
            string scheme;
            object toFree;
            if (sender is SBDCCMS.TElDCCMSSignOperationHandler)
            {
                cmsParameters = new SBDCDef.TElDCPKCS7SignParameters();
                try
                {
                    cmsParameters.LoadFromRDN(signParameters);
                    // When the CMS handler calculates the hash externally, InputIsHash=0 is sent;
                    // otherwise InputIsHash=1.
                    if ((sender as SBDCCMS.TElDCCMSSignOperationHandler).RemoteSigningParams.ExternalHashCalculation)
                        dmh = "InputIsHash=0";
                    else
                        dmh = "InputIsHash=1";
                    scheme = ZX.xR(dmf);
                    // A "PSS" or "PKCS1" setting from dmf overrides the request; only other values
                    // fall back to UsePSS from the sign parameters. For example external hashing
                    // with a PSS setting gives "InputIsHash=0;Scheme=PSS" and dmj true.
                    if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
                    {
                        dmj = true;
                        dmh += ";Scheme=PSS";
                    }
                    else
                        if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
                            dmh += ";Scheme=PKCS1";
                        else
                            if (cmsParameters.UsePSS)
                            {
                                dmh += ";Scheme=PSS";
                                dmj = true;
                            }
                            else
                                dmh += ";Scheme=PKCS1";
                }
                finally
                {
                    toFree = cmsParameters;
                    Di.L(ref toFree);
                    cmsParameters = (SBDCDef.TElDCPKCS7SignParameters)toFree;
                }
            }
            else
                if (sender is SBDCPKI.TElDCX509SignOperationHandler)
                {
                    SBDCDef.TElDCX509SignParameters x509Parameters = new SBDCDef.TElDCX509SignParameters();
                    try
                    {
                        x509Parameters.LoadFromRDN(signParameters);
                        // X.509 requests always send InputIsHash=1 and always take the scheme from
                        // the request's UsePSS; dmf is not consulted here.
                        dmh = "InputIsHash=1";
                        if (x509Parameters.UsePSS)
                        {
                            dmh += ";Scheme=PSS";
                            dmj = true;
                            dmk = x509Parameters.FixedPSSParams;
                            dmi = "";
                            // Each PSS part is appended only when its value is positive, and
                            // MGFAlgorithm is also skipped when it equals 32767, so dmi can stay
                            // empty.
                            if (x509Parameters.SaltSize > 0)
                                dmi = dmi + ";SaltSize=" + Di.xL(x509Parameters.SaltSize);
                            if (x509Parameters.TrailerField > 0)
                                dmi = dmi + ";TrailerField=" + Di.xL(x509Parameters.TrailerField);
                            if ((x509Parameters.MGFAlgorithm > 0) && !(x509Parameters.MGFAlgorithm == 32767))
                                dmi = dmi + ";MGFAlgorithm=" + Di.xL(x509Parameters.MGFAlgorithm);
                        }
                        else
                            dmh += ";Scheme=PKCS1";
                    }
                    finally
                    {
                        toFree = x509Parameters;
                        Di.L(ref toFree);
                        x509Parameters = (SBDCDef.TElDCX509SignParameters)toFree;
                    }
                }
        }
        /// <summary>
        /// Completion of a sign request is forwarded to the sink with empty details.
        /// </summary>
        protected void U(object sender, byte[] hash, byte[] hashAlgorithmOID, SBDC.TSBDCRequestedCertificatesOption requestedCertificates, SBRDN.TElRelativeDistinguishedName keyParameters, SBRDN.TElRelativeDistinguishedName signParameters, SBRDN.TElRelativeDistinguishedName unsignedParameters, SBRDN.TElRelativeDistinguishedName extraParameters, byte[] signature) => d(hash, "", signature);
        /// <summary>
        /// Remote-sign callback for both handlers. The signature comes from c with operation id -1.
        /// </summary>
        protected virtual void G(object sender, byte[] hash, ref byte[] signature)
        {
            signature = c(-1, hash);
        }
        /// <summary>
        /// Runs when the handlers have found the signing certificate and chain, and only acts when
        /// PSS is in use. If the PSS parameters are not fixed, ZX.U is applied to the certificate
        /// with dmf and dmg. dmi is rebuilt from ZX.xF(certificate) only during the remote pass.
        /// </summary>
        protected void U(object sender, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
        {
            if (certificate == null)
                return;
            if (dmj)
            {
                if (!dmk)
                    ZX.U(certificate, dmf, dmg);
                bool needParams;
                // Cases: k false keeps dmi; k true with dmk false always recomputes; k true with
                // dmk true recomputes only when the request gave no PSS parameters.
                if (k)
                    if (!dmk)
                        needParams = true;
                    else
                        needParams = string.IsNullOrEmpty(dmi);
                else
                    needParams = false;
                if (needParams)
                    dmi = ZX.xF(certificate);
            }
        }
        /// <summary>
        /// Once the CMS message is prepared, only its first signature receives the PSS flag and,
        /// when Jc is set, the fingerprint algorithm. Messages with no signatures are left
        /// unchanged.
        /// </summary>
        protected void F(object sender, SBCMS.TElSignedCMSMessage message)
        {
            if (message.SignatureCount > 0)
            {
                message[0].UsePSS = dmj;
                if (!string.IsNullOrEmpty(Jc))
                    message[0].FingerprintAlgorithm = ZX.xu(Jc);
            }
        }
        /// <summary>
        /// True when any preset criterion or preset store type is set. Ut then fails straight away
        /// on a missing certificate instead of asking the sink to choose one.
        /// </summary>
        protected bool S() => !SBStrUtils.__Global.StringIsEmpty(dlz) || !SBStrUtils.__Global.StringIsEmpty(dmb) || !SBStrUtils.__Global.StringIsEmpty(dma) || !SBStrUtils.__Global.StringIsEmpty(y) || !SBStrUtils.__Global.StringIsEmpty(dmd);
        /// <summary>
        /// Rewinds the response stream and reads its whole length into a buffer, decoded as UTF-8.
        /// The text goes to ZO.U together with whether dky.O() is 4, and dlt receives it as Base64
        /// when dlv is 2.
        /// </summary>
        protected void E(System.IO.Stream response)
        {
            byte[] buffer = null;
            response.Position = 0;
            buffer = Di.M(buffer, (int)response.Length);
            response.Read(buffer, 0, buffer != null ? buffer.Length : 0);
            string text = SBStrUtils.__Global.UTF8ToStr(buffer);
            ZO.U(text, dky.O() == 4);
            if (dlv == 2)
                dlt = SBEncoding.__Global.Base64EncodeString(text, false);
            else
                dlt = text;
        }
        /// <summary>
        /// Produces a signature through the sink's external-sign event. The data is converted with
        /// Di.Q and, for dky.O() 3 or 4, wrapped with ZX.w using dmg and dmh + dmi. The returned
        /// text is unwrapped the same way before Di.xS turns it into bytes.
        /// </summary>
        protected byte[] c(long operationId, byte[] data)
        {
            byte[] result;
            // Without a sink, or when dky.O() is 1, no request is sent and the Di.w() result is
            // returned instead of a signature.
            if ((eventSink == null) || (dky.O() == 1))
            {
                result = Di.w();
                return result;
            }
            try
            {
                string request;
                int dataLength = data != null ? data.Length : 0;
                if ((dky.O() == 3) || (dky.O() == 4))
                    request = ZX.w(dky, "", dmg, dmh + dmi, Di.Q(data, 0, dataLength));
                else
                    request = Di.Q(data, 0, dataLength);
                string[] signatureBox = Di.xf("");
                t(operationId, "", dmg, dmh + dmi, request, signatureBox);
                if ((dky.O() == 3) || (dky.O() == 4))
                    result = Di.xS(ZX.E(dky, Di.xR(signatureBox)));
                else
                    result = Di.xS(Di.xR(signatureBox));
            }
            catch (System.Exception)
            {
                // Any exception from encoding, the sink or decoding yields the same Di.w() result
                // as the no-sink case.
                result = Di.w();
            }
            return result;
        }
        /// <summary>
        /// Hook called by Ut when no local certificate matches the sink's choice. The base version
        /// writes nothing to result, so Ut goes on to remote signing unless an override fills it.
        /// </summary>
        protected virtual void Y(string operation, string keyName, string criteria, string data, string[] result)
        {
        }
        protected virtual void t(long operationId, string operation, string hashAlgorithm, string parameters, string data, string[] signature)
        {
            if (eventSink != null)
                eventSink.FireExternalSign(operation, hashAlgorithm, parameters, data, signature);
        }
        protected virtual void h(string[] commonName, string[] keyId, string[] keyUsage, string[] fingerprint, string[] storeType)
        {
            if (eventSink != null)
                eventSink.FireSelectCert(commonName, keyId, keyUsage, fingerprint, storeType);
        }
        protected virtual void m(string keyId, string[] keySecret)
        {
            if (eventSink != null)
                eventSink.FireKeySecretNeeded(keyId, keySecret);
        }
        protected virtual void te(string parameters)
        {
            if (eventSink != null)
                eventSink.FireCustomParametersReceived(parameters);
        }
        protected virtual void z(string name, string value)
        {
            if (eventSink != null)
                eventSink.FireParameterReceived(name, value);
        }
        /// <summary>
        /// The details argument is ignored; the sink always receives an empty string. d below does
        /// the same.
        /// </summary>
        protected virtual void f(byte[] hash, string details, bool[] allow)
        {
            if (eventSink != null)
                eventSink.FireSignRequest(hash, "", allow);
        }
        protected virtual void d(byte[] hash, string details, byte[] signature)
        {
            if (eventSink != null)
                eventSink.FireSignRequestCompleted(hash, "", signature);
        }
        protected virtual void n(string purpose, string location, string[] password, bool[] cancel)
        {
            if (eventSink != null)
                eventSink.FirePasswordNeeded(purpose, location, password, cancel);
        }
        protected virtual void ti(int errorCode, string description)
        {
            if (eventSink != null)
                eventSink.FireError(errorCode, description);
        }
        protected virtual void tt(string eventId, string eventParam)
        {
            if (eventSink != null)
                eventSink.FireNotification(eventId, eventParam);
        }
        /// <summary>
        /// Stores the owner as event sink only when it is a vvy; otherwise eventSink stays null and
        /// all notifications are skipped.
        /// </summary>
        protected virtual void X(object owner, object parameters)
        {
            if (owner is vvy)
                eventSink = (vvy)owner;
        }
        /// <summary>
        /// Reads configuration values by name, compared case-insensitively; each is converted
        /// through oB().oi. Names not listed here are handled by the base class.
        /// </summary>
        protected override string td(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "DataURL", true))
                return oB().oi(dlh);
            else
                if (SBStrUtils.__Global.StringEquals(name, "GoURL", true))
                    return oB().oi(dli);
                else
                    if (SBStrUtils.__Global.StringEquals(name, "SessionID", true))
                        return oB().oi(dlj);
                    else
                        if (SBStrUtils.__Global.StringEquals(name, "TokenName", true))
                            return oB().oi(dlk);
                        else
                            if (SBStrUtils.__Global.StringEquals(name, "TokensLibraries", true))
                                return oB().oi(dll);
                            else
                                if (SBStrUtils.__Global.StringEquals(name, "RequireDefinedSignCert", true))
                                    return oB().oi(dlc);
                                else
                                    if (SBStrUtils.__Global.StringEquals(name, "SchemeParams", true))
                                        return oB().oi(dmf);
                                    else
                                        if (SBStrUtils.__Global.StringEquals(name, "FingerprintAlgorithm", true))
                                            return oB().oi(Jc);
                                        else
                                            return base.td(name);
        }
        /// <summary>
        /// Only three settings are writable here. RequireDefinedSignCert defaults to false when the
        /// value cannot be read, and the other names are passed to the base class.
        /// </summary>
        protected override void s(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "RequireDefinedSignCert", true))
                dlc = oB().b(value, false);
            else
                if (SBStrUtils.__Global.StringEquals(name, "SchemeParams", true))
                    dmf = oB().A(value);
                else
                    if (SBStrUtils.__Global.StringEquals(name, "FingerprintAlgorithm", true))
                        Jc = oB().A(value);
                    else
                        base.s(name, value);
        }
        /// <summary>
        /// KeyID and KeySecret read and write the PSK handler directly, so they are never copied
        /// into fields of this class.
        /// </summary>
        public string N() => dkv.KeyID;
        public void U(string value) => dkv.KeyID = value;
        public string I() => dkv.KeySecret;
        public void Z(string value) => dkv.KeySecret = value;
        public string w() => dlg;
        public void YX(string value) => dlg = value;
        public string c() => dls;
        public void YY(string value) => dls = value;
        /// <summary>
        /// The response has no setter; it is only written by E or by the Y hook path inside Ut.
        /// </summary>
        public string O() => dlt;
        public int b() => dlu;
        public void Yj(int value) => dlu = value;
        public int g() => dlv;
        public void YC(int value) => dlv = value;
        public string Z() => dlm;
        public void YA(string value) => dlm = value;
        public string Ur() => dln;
        public void Yi(string value) => dln = value;
        public Zc UU() => dky;
        public string UM() => dme;
        public void Yd(string value) => dme = value;
        /// <summary>
        /// X runs first, so eventSink is known before any handler event can fire. The server
        /// requires signed requests and gets both request-signature handlers, then both operation
        /// handlers. The X.509 and CMS handlers share the same before-sign, completion, remote-sign
        /// and certificate-found callbacks; only CMS also gets OnCMSPrepared.
        /// </summary>
        public vvQ(object owner, object parameters) : base(owner, parameters)
        {
            X(owner, parameters);
            dkt = new SBDCServer.TElDCStandardServer();
            dkt.SecurityParameters.RequireSignature = true;
            dkt.OnParametersReceived += new SBDCServer.TSBDCServerParametersReceivedEvent(K);
            dku = new SBDCServer.TElDCServerPKCS1RequestSignatureHandler();
            dku.OnCertificateValidate += new SBDCServer.TSBDCServerCertificateValidateEvent(g);
            dkt.AddRequestSignatureHandler(dku);
            dkv = new SBDCServer.TElDCServerPSKRequestSignatureHandler();
            dkv.OnKeySecretNeeded += new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(r);
            dkt.AddRequestSignatureHandler(dkv);
            dkw = new SBDCPKI.TElDCX509SignOperationHandler();
            dkt.AddOperationHandler(dkw);
            dkx = new SBDCCMS.TElDCCMSSignOperationHandler();
            dkt.AddOperationHandler(dkx);
            dky = new Zc();
            dkx.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(r);
            dkx.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(U);
            dkx.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(G);
            dkx.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(U);
            dkx.OnCMSPrepared += new SBDCCMS.TSBDCCMSPreparedEvent(F);
            dkw.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(r);
            dkw.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(U);
            dkw.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(G);
            dkw.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(U);
            dls = SBStrUtils.__Global.EmptyString;
            dlt = SBStrUtils.__Global.EmptyString;
            dlu = 0;
            dlv = 0;
            // All storage types start out allowed; request parameters handled in K can turn them
            // off.
            dlo = true;
            dlp = true;
            dlq = true;
            dlr = true;
            dlf = SBStrUtils.__Global.EmptyString;
            dlg = SBStrUtils.__Global.EmptyString;
            dlh = SBStrUtils.__Global.EmptyString;
            dli = SBStrUtils.__Global.EmptyString;
            dlj = SBStrUtils.__Global.EmptyString;
            dlk = SBStrUtils.__Global.EmptyString;
            dll = SBStrUtils.__Global.EmptyString;
            dlm = SBStrUtils.__Global.EmptyString;
            dln = SBStrUtils.__Global.EmptyString;
            dlw = SBStrUtils.__Global.EmptyString;
            dlx = SBStrUtils.__Global.EmptyString;
            u = SBStrUtils.__Global.EmptyString;
            dly = SBStrUtils.__Global.EmptyString;
            dmc = SBStrUtils.__Global.EmptyString;
            dlz = SBStrUtils.__Global.EmptyString;
            dma = SBStrUtils.__Global.EmptyString;
            dmb = SBStrUtils.__Global.EmptyString;
            y = SBStrUtils.__Global.EmptyString;
            dmd = SBStrUtils.__Global.EmptyString;
            dmf = SBStrUtils.__Global.EmptyString;
            dla = null;
            dlb = null;
            dlc = false;
            dkz = null;
            k = false;
            dmg = "";
            dmh = "";
            dmi = "";
            dmj = false;
            dmk = false;
            dme = "";
        }
        /// <summary>
        /// Releases the handlers before the server that holds them, then dky, the per-request
        /// storage and provider (U), the preset storage (M), and last the base object.
        /// </summary>
        public override void oh()
        {
            object toFree = dku;
            Di.L(ref toFree);
            dku = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)toFree;
            toFree = dkv;
            Di.L(ref toFree);
            dkv = (SBDCServer.TElDCServerPSKRequestSignatureHandler)toFree;
            toFree = dkw;
            Di.L(ref toFree);
            dkw = (SBDCPKI.TElDCX509SignOperationHandler)toFree;
            toFree = dkx;
            Di.L(ref toFree);
            dkx = (SBDCCMS.TElDCCMSSignOperationHandler)toFree;
            toFree = dkt;
            Di.L(ref toFree);
            dkt = (SBDCServer.TElDCStandardServer)toFree;
            toFree = dky;
            Di.L(ref toFree);
            dky = (Zc)toFree;
            U();
            M();
            base.oh();
        }
        /// <summary>
        /// Processes one request held in dls and leaves the response in dlt; every failure is
        /// passed to fQ.S with "Failed to process the request". Storage is loaded after
        /// BeginProcess and released in finally, so each call reloads it.
        /// </summary>
        public void Ut()
        {
            // An empty dls is refused before any decoding or state reset.
            if (SBStrUtils.__Global.StringIsEmpty(dls))
                Di.w(17825793, "No input data");
            try
            {
                string requestText;
                if (dlu == 2)
                    requestText = SBStrUtils.__Global.StringTrim(SBEncoding.__Global.Base64DecodeString(dls));
                else
                    requestText = SBStrUtils.__Global.StringTrim(dls);
                bool isJson = false;
                // The format is taken from the first character after trimming: "{" means JSON,
                // anything else XML. The output encoding is chosen separately from dky.O().
                if (SBStrUtils.__Global.StringStartsWith(requestText, "{"))
                    isJson = true;
                requestText = ZO.b(requestText, isJson);
                byte[] requestBytes = SBStrUtils.__Global.StrToUTF8(requestText);
                // Scheme, PSS and remote-mode state from a previous request is cleared here
                // because the handler callbacks only fill these fields and never clear them.
                dmg = "";
                dmh = "";
                dmi = "";
                dmj = false;
                dmk = false;
                k = false;
                dkw.RemoteSigningMode = false;
                dkx.RemoteSigningMode = false;
                System.IO.Stream input = new System.IO.MemoryStream();
                System.IO.Stream output = new System.IO.MemoryStream();
                bool noCertificate;
                object toFree;
                try
                {
                    input.Write(requestBytes, 0, requestBytes != null ? requestBytes.Length : 0);
                    input.Position = 0;
                    if (isJson)
                        dkz = dkt.BeginProcess(input, SBDCJSONEnc.__Global.DCJSONEncoding());
                    else
                        dkz = dkt.BeginProcess(input, SBDCXMLEnc.__Global.DCXMLEncoding());
                    // Active criteria are cleared after BeginProcess and refilled from the
                    // presets, so values left from a URL or from the sink in a previous call do
                    // not carry over.
                    dlw = SBStrUtils.__Global.EmptyString;
                    u = SBStrUtils.__Global.EmptyString;
                    dlx = SBStrUtils.__Global.EmptyString;
                    dly = SBStrUtils.__Global.EmptyString;
                    dmc = SBStrUtils.__Global.EmptyString;
                    if (!SBStrUtils.__Global.StringIsEmpty(dlz))
                        dlw = dlz;
                    if (!SBStrUtils.__Global.StringIsEmpty(dmb))
                        u = dmb;
                    if (!SBStrUtils.__Global.StringIsEmpty(dma))
                        dlx = dma;
                    if (!SBStrUtils.__Global.StringIsEmpty(y))
                        dly = y;
                    if (!SBStrUtils.__Global.StringIsEmpty(dmd))
                        dmc = dmd;
                    // r runs only after BeginProcess, so storage allow flags and other parameters
                    // received with this request can affect which storage is accepted.
                    r();
                    try
                    {
                        oe();
                        q();
                        if (dky.O() == 4)
                            dkt.EndProcess(dkz, output, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            dkt.EndProcess(dkz, output, SBDCXMLEnc.__Global.DCXMLEncoding());
                        // A missing certificate in either handler counts as not found.
                        noCertificate = dkw.NoSigningCertificate || dkx.NoSigningCertificate;
                        if (S() && noCertificate)
                            Di.w(17825802, "Signing certificate not found");
                        // With a sink attached, the first response is discarded and a fresh stream
                        // opened, because the request is processed again with criteria chosen by
                        // the sink.
                        if (noCertificate && !(eventSink == null))
                        {
                            toFree = output;
                            Di.L(ref toFree);
                            output = (System.IO.Stream)toFree;
                            output = new System.IO.MemoryStream();
                            string[] commonName = Di.xf("");
                            string[] keyId = Di.xf("");
                            string[] keyUsage = Di.xf("");
                            string[] fingerprint = Di.xf("");
                            string[] storeType = Di.xf("");
                            h(commonName, keyId, keyUsage, fingerprint, storeType);
                            dlw = Di.xR(commonName);
                            u = Di.xR(keyUsage);
                            dlx = Di.xR(keyId);
                            dly = Di.xR(fingerprint);
                            dmc = Di.xR(storeType);
                            oe();
                            q();
                            // The sink's choice is checked locally with A() before the second
                            // EndProcess, so a missing match goes to the external paths instead of
                            // producing another empty response.
                            if (A())
                            {
                                if (dky.O() == 4)
                                    dkt.EndProcess(dkz, output, SBDCJSONEnc.__Global.DCJSONEncoding());
                                else
                                    dkt.EndProcess(dkz, output, SBDCXMLEnc.__Global.DCXMLEncoding());
                                E(output);
                            }
                            else
                            {
                                // When dky.O() is 0 or 1 there is no external route, so a missing
                                // certificate ends here.
                                if ((dky.O() == 0) || (dky.O() == 1))
                                    Di.w(17825802, "Signing certificate not found");
                                string criteria = F();
                                string[] externalResult = Di.xf("");
                                Y("DC sign", "", criteria, dls, externalResult);
                                dlt = Di.xR(externalResult);
                                // If the Y hook returned nothing, the request is run a third time
                                // in remote-signing mode. State is cleared again and k set so that
                                // the certificate-found callback rebuilds dmi. Signing then goes
                                // through G, c and the sink.
                                if (string.IsNullOrEmpty(dlt))
                                {
                                    dmg = "";
                                    dmh = "";
                                    dmi = "";
                                    dmj = false;
                                    dmk = false;
                                    k = true;
                                    dkw.RemoteSigningMode = true;
                                    dkx.RemoteSigningMode = true;
                                    dkx.RemoteSigningParams.ExternalHashCalculation = dky.A();
                                    if (dky.O() == 4)
                                        dkt.EndProcess(dkz, output, SBDCJSONEnc.__Global.DCJSONEncoding());
                                    else
                                        dkt.EndProcess(dkz, output, SBDCXMLEnc.__Global.DCXMLEncoding());
                                    E(output);
                                }
                                // An empty dlt after both the hook and remote signing means no
                                // signature could be produced.
                                if (string.IsNullOrEmpty(dlt))
                                    Di.w(17825802, "External signing failed");
                            }
                        }
                        else
                            E(output);
                    }
                    finally
                    {
                        // Runs even when signing failed, so dla and dle never carry over to the
                        // next request.
                        U();
                    }
                }
                finally
                {
                    toFree = input;
                    Di.L(ref toFree);
                    input = (System.IO.Stream)toFree;
                    toFree = output;
                    Di.L(ref toFree);
                    output = (System.IO.Stream)toFree;
                    // The server request is released together with both streams whether processing
                    // succeeded or not.
                    toFree = dkz;
                    Di.L(ref toFree);
                    dkz = (SBDCServer.TElDCServerRequest)toFree;
                }
            }
            catch (System.Exception error)
            {
                fQ.S(error, "Failed to process the request");
            }
        }

        /// <summary>
        /// All instances share the single static iT instance as their descriptor.
        /// </summary>
        public override Dr.Az oB() => vvQ.iT.w;

        /// <summary>
        /// Descriptor for vvQ: oR reports the type and C creates a new instance from an owner and
        /// parameters.
        /// </summary>
        public class iT : fl.Ay
        {
            internal static readonly vvQ.iT w;

            public iT()
            {
            }

            public override Type oR() => typeof(vvQ);
            /// <summary>
            /// Creates the shared instance once, when the type is first used.
            /// </summary>
            static iT() => w = new vvQ.iT();
            public override object C(object owner, object parameters) => new vvQ(owner, parameters);
            public override void on() => base.on();
            public override void ov() => base.ov();
        }
    }
}
