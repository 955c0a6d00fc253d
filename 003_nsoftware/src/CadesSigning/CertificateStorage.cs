/*
 * Opens one certificate store at a time, picking the backend from a URL scheme or storage type:
 * memory, file, Windows system store, PKCS#11 token, KMIP server, keychain, key vault, JKS file or
 * macOS store. The certificates of the open backend are mirrored into CertificateList as
 * CertificateInfo wrappers, each tied to its backend certificate by a two-way Tag link that Remove
 * and SyncPinnedCertificates use to match entries by reference. Most backends live in FStorage;
 * the KMIP, vault and macOS ones use FUniversalStorage with FCryptoProvider, and every storage
 * helper checks FUniversalStorage first. A caller first calls Open2 or CreateNew while IsOpen is
 * false, then selects, adds, removes, imports or exports, and finally calls Close, which can write
 * file and JKS stores back and then frees the native objects. Password prompts and PKCS#11
 * progress notifications go through AskPassword and the owner's IPasswordEvents3 notifier.
 */
using System;
using System.IO;
using SBAppleCertStorage;
using SBCryptoProv;
using SBCryptoProvApple;
using SBCryptoProvKMIP;
using SBCryptoProvKeyVault;
using SBCryptoProvPKCS11;
using SBCustomCertStorage;
using SBHTTPSCommon;
using SBPKCS11Base;
using SBPKCS11CertStorage;
using SBStringList;
using SBUniversalCertStorage;
using SBWinCertStorage;
using SBX509;
using static SBDateUtils.__Global;
using static SBEncoding.__Global;
using static SBStrUtils.__Global;

namespace CadesSigning
{
    /// <summary>
    /// Only one backend is held at a time. IsOpen is true while FStorage or FUniversalStorage is
    /// set, and Open2 and CreateNew raise an error while it is.
    /// </summary>
    [ComponentAttribute("CertificateStorage", 262, "")]
    public class CertificateStorage : ProviderSettings
    {
        #region Field Declarations
        /// <summary>
        /// Holds the delegates added and removed through the PasswordNeeded event. Password prompts
        /// in this class go through Notifier.FirePasswordNeeded instead.
        /// </summary>
        internal PasswordRequestHandler PasswordNeededHandler;
        /// <summary>
        /// Set by the constructor only when the owner implements IPasswordEvents3. When it is null,
        /// AskPassword returns an empty password, no PKCS#11 notifications fire, and the extra
        /// SyncCertificates calls in OpenPKCS11Session and PKCS11Login are skipped.
        /// </summary>
        internal IPasswordEvents3 Notifier;
        /// <summary>
        /// An owned copy made by SetPinned. It is freed when a new value is assigned and in
        /// ResetState.
        /// </summary>
        internal CertificateInfo PinnedCert;
        /// <summary>
        /// The format number found by OpenFile, or 3 as set by OpenFileStorage. Close reads it to
        /// choose how a "file" store is written back: 1 is a single certificate, 2 PEM, 3 PFX and 4
        /// PKCS#7.
        /// </summary>
        internal int FileFormat;
        /// <summary>
        /// The PKCS#11 PIN used by OpenPkcs11Storage when the URL carries no password. SetNewPin
        /// uses it as the old PIN. Defaults to an empty string.
        /// </summary>
        internal string Pin;
        internal string PfxAlgorithm;
        internal string TempPath;
        /// <summary>
        /// The number of PKCS11Login tries. It defaults to 1, so a wrong PIN is not re-prompted
        /// unless this is raised through the AuthAttempts setting.
        /// </summary>
        internal int AuthAttempts;
        /// <summary>
        /// The slot index of the PKCS#11 session opened by OpenPKCS11Session, or -1 when no session
        /// was opened. Open2 and Close reset it to -1.
        /// </summary>
        internal int ActiveSlot;
        internal TSBPKCS11TextEncodingMode FPKCS11TextEncodingMode;
        /// <summary>
        /// -2 means automatic: the first slot with a token present. -1 means that no session is
        /// opened at all. Any other value is an exact slot index.
        /// </summary>
        internal int SlotIndex;
        /// <summary>
        /// The user part of the PKCS#11 URL, or the PKCS11Login setting. The value "no" suppresses
        /// login; other values go through ParseUserType when login happens.
        /// </summary>
        internal string LoginMode;
        /// <summary>
        /// ContainerName, StoreName, KeyExportable and KeyProtected are read only by AddCertificate
        /// when the backend is a Windows system store.
        /// </summary>
        internal string ContainerName;
        internal string StoreName;
        internal bool KeyExportable;
        internal bool KeyProtected;
        /// <summary>
        /// The caller-visible mirror of the backend. After SyncCertificates its order matches the
        /// storage indexes, which Remove and SelectChain rely on.
        /// </summary>
        protected internal CertificateCollection CertificateList;
        /// <summary>
        /// Filled by Select and SelectChain. Most other actions clear it first, so it always
        /// reflects the last selection call only.
        /// </summary>
        protected internal CertificateCollection SelectedList;
        /// <summary>
        /// StorageKind keeps the scheme or storage type as given, for example "pkcs11".
        /// StorageLocation keeps the full URL or location string.
        /// </summary>
        protected internal string StorageKind;
        protected internal string StorageLocation;
        /// <summary>
        /// At most one of FStorage and FUniversalStorage is set by each open path. FCryptoProvider
        /// is set for the PKCS#11, KMIP, vault and macOS backends.
        /// </summary>
        protected internal TElCustomCertStorage FStorage;
        protected internal TElUniversalCertStorage FUniversalStorage;
        protected internal TElCustomCryptoProvider FCryptoProvider;
        #endregion

        /// <summary>
        /// Returns null when the backend is not PKCS#11. Callers guard its use with
        /// CheckPkcs11Module or a type test, or check it for null themselves.
        /// </summary>
        private TElPKCS11CertStorage Pkcs11Storage
        {
            get { return FStorage as TElPKCS11CertStorage; }
        }

        /// <summary>
        /// FreeAndNil takes a ref object, so the typed reference is boxed into a local, freed, and
        /// whatever FreeAndNil leaves is cast back into the caller's variable or field.
        /// </summary>
        private static void FreeObject<T>(ref T value) where T : class
        {
            object obj = value;
            ErrorUtils.FreeAndNil(ref obj);
            value = (T)obj;
        }

        /// <summary>
        /// Example: "?slot=1&amp;readonly=0" loses the leading '?' and splits on '&amp;' into
        /// "slot=1" and "readonly=0". Callers test the result for null before looping over it.
        /// </summary>
        private static string[] SplitQueryParams(string query)
        {
            if (StringStartsWith(query, "?"))
            {
                query = StringSubstring(query, 1);
            }

            return StringSplit(query, '&', true);
        }

        /// <summary>
        /// Splits one query item at '='. An item without '=', such as "readonly", yields that name
        /// with an empty value, which the StrToIntDef defaults of the callers then decide.
        /// </summary>
        private static void SplitParam(string param, out string name, out string value)
        {
            if (!StringSplitPV(param, out name, out value, '='))
            {
                name = param;
                value = "";
            }
        }

        /// <summary>
        /// Case-insensitive, so "TRUE" and "1" are true, while "yes" or an empty string is false.
        /// Used for the "ui" and "current" filter keys in Select.
        /// </summary>
        private static bool IsTrueValue(string value)
        {
            return StringCompareIgnoreCase(value, "true") == 0 || StringCompareIgnoreCase(value, "1") == 0;
        }

        /// <summary>
        /// Builds a wrapper that the caller owns. If AssignCert throws, the half-built wrapper is
        /// freed before the exception is rethrown, so a failure leaves nothing behind.
        /// </summary>
        private static CertificateInfo CreateCertificateInfo(TElX509Certificate cert)
        {
            CertificateInfo info = new CertificateInfo();
            try
            {
                info.AssignCert(cert);
            }
            catch (Exception)
            {
                FreeObject(ref info);
                throw;
            }

            return info;
        }

        /// <summary>
        /// Adds the wrapper and links both ways: the wrapper's NativeCertificate.Tag points to the
        /// backend certificate, and the backend certificate's Tag points back to the list item.
        /// AddCertificate finds unlinked certificates by an empty tag, and Remove and
        /// SyncPinnedCertificates compare tags by reference.
        /// </summary>
        private void LinkCertificate(CertificateInfo info, TElX509Certificate storageCert)
        {
            int index = CertificateList.AddItem(info);
            CertificateList[index].NativeCertificate.Tag = storageCert;
            storageCert.Tag = CertificateList[index];
        }

        /// <summary>
        /// Frees the backend and the provider. The finally block nulls all three fields even if one
        /// free throws, so IsOpen is false afterwards either way.
        /// </summary>
        internal void ReleaseNativeObjects()
        {
            try
            {
                FreeObject(ref FStorage);
                FreeObject(ref FUniversalStorage);
                if (FCryptoProvider != null)
                {
                    FreeObject(ref FCryptoProvider);
                }
            }
            finally
            {
                FStorage = null;
                FUniversalStorage = null;
                FCryptoProvider = null;
            }
        }

        internal void ClearCertificateList()
        {
            // Clears the wrappers only. The backend certificates keep their Tag values until the
            // storage is freed or relinked.
            CertificateList.Clear();
        }

        /// <summary>
        /// Creates an empty in-memory store. CreateNew uses it for the "memory", empty and "java"
        /// types.
        /// </summary>
        internal void OpenMemory()
        {
            FStorage = new TElMemoryCertStorage(null);
        }

        /// <summary>
        /// The store starts empty in memory. Setting FileFormat to 3 makes a later Close(true) take
        /// the PFX branch for a "file" store.
        /// </summary>
        internal void OpenFileStorage(string location)
        {
            FStorage = new TElMemoryCertStorage(null);
            FileFormat = 3;
        }

        internal void CreateAppleKeychain(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            string url = location;
            if (!StringStartsWith(url, "apple://"))
            {
                url = "apple://" + url;
            }

            ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            if (string.IsNullOrEmpty(path))
            {
                ErrorUtils.RaiseError(1048577, "Invalid path");
            }

            if (string.IsNullOrEmpty(password))
            {
                password = AskPassword("Write password for Apple storage");
            }

            try
            {
                TElAppleCertStorage.MetaClass.Instance.CreateKeychain(path, password);
                url = StringSubstring(url, 8 + ErrorUtils.StringStartOffset());
                OpenAppleKeychain(url);
            }
            catch (BlackboxException)
            {
                // Library exceptions are rethrown unchanged after FStorage is freed. Any other
                // exception is wrapped by RaiseFromException with a message, so callers see a
                // uniform error either way.
                FreeObject(ref FStorage);
                throw;
            }
            catch (Exception ex)
            {
                FreeObject(ref FStorage);
                ErrorLogger.RaiseFromException(ex, "Failed to create new certificate storage");
            }
        }

        internal void ResetToMemory()
        {
            // Used by Open2 for the "memory" scheme or an empty URL. FileFormat is not changed
            // here.
            FStorage = new TElMemoryCertStorage(null);
        }

        /// <summary>
        /// The load delegate fills a temporary certificate. A nonzero result raises an error,
        /// otherwise the certificate is added to target. The temporary is freed in finally whether
        /// loading succeeds or not.
        /// </summary>
        private static int AddSingleCertificate(TElCustomCertStorage target, Func<TElX509Certificate, int> load)
        {
            TElX509Certificate cert = new TElX509Certificate(null);
            try
            {
                int result = load(cert);
                if (result != 0)
                {
                    ErrorUtils.RaiseError(28311562, "Unsupported certificate storage format");
                }

                target.Add(cert, false);
                return result;
            }
            finally
            {
                FreeObject(ref cert);
            }
        }

        /// <summary>
        /// Format 2 loads PEM and format 3 loads PFX, both with the password. Any other value,
        /// including 4, loads PKCS#7 with no password. Callers treat a return of 0 as success.
        /// </summary>
        private static int LoadStorageFromStream(TElCustomCertStorage store, Stream stream, int format, string password)
        {
            switch (format)
            {
                case 2:
                    return store.LoadFromStreamPEM(stream, password, 0);
                case 3:
                    return store.LoadFromStreamPFX(stream, password, 0);
                default:
                    return store.LoadFromStreamPKCS7(stream, 0);
            }
        }

        private static int LoadStorageFromFile(TElCustomCertStorage store, string fileName, int format, string password)
        {
            // The stream is freed in finally, so the file is released even when loading throws.
            Stream stream = ErrorUtils.OpenReadStream(fileName);
            try
            {
                return LoadStorageFromStream(store, stream, format, password);
            }
            finally
            {
                FreeObject(ref stream);
            }
        }

        /// <summary>
        /// Formats 2, 3 and 4 write PEM, PFX and PKCS#7. Any other format writes nothing and raises
        /// no error.
        /// </summary>
        private static void SaveStorageToStream(TElCustomCertStorage store, Stream stream, int format, string password)
        {
            switch (format)
            {
                case 2:
                    store.SaveToStreamPEM(stream, password);
                    break;
                case 3:
                    store.SaveToStreamPFX(stream, password);
                    break;
                case 4:
                    store.SaveToStreamPKCS7(stream);
                    break;
            }
        }

        private static void SaveStorageToFile(TElCustomCertStorage store, string fileName, int format, string password)
        {
            // CreateWriteStream is called before the save, and the stream is freed in finally
            // whether the save succeeds or not.
            Stream stream = ErrorUtils.CreateWriteStream(fileName);
            try
            {
                SaveStorageToStream(store, stream, format, password);
            }
            finally
            {
                FreeObject(ref stream);
            }
        }

        /// <summary>
        /// Uses two passes. The first call, with an empty buffer, only reports the needed size
        /// through size. The buffer is then grown to that size and the second call fills it. On
        /// success the buffer is trimmed to the size actually written; on failure it becomes an
        /// empty buffer.
        /// </summary>
        private static byte[] SaveStorageToBuffer(TElCustomCertStorage store, int format, string password)
        {
            int size = 0;
            byte[] buffer = ErrorUtils.ResizeBuffer(null, size);
            switch (format)
            {
                case 2:
                    store.SaveToBufferPEM(ref buffer, ref size, password);
                    buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    if (store.SaveToBufferPEM(ref buffer, ref size, password))
                    {
                        buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    }
                    else
                    {
                        buffer = ErrorUtils.EmptyBuffer();
                    }

                    break;
                case 3:
                    // The PFX call reports success as 0, while the PEM and PKCS#7 calls return
                    // true on success; each branch tests its result accordingly.
                    store.SaveToBufferPFX(ref buffer, 0, ref size, password);
                    buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    if (store.SaveToBufferPFX(ref buffer, 0, ref size, password) == 0)
                    {
                        buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    }
                    else
                    {
                        buffer = ErrorUtils.EmptyBuffer();
                    }

                    break;
                case 4:
                    store.SaveToBufferPKCS7(ref buffer, ref size);
                    buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    if (store.SaveToBufferPKCS7(ref buffer, ref size))
                    {
                        buffer = ErrorUtils.ResizeBuffer(buffer, size);
                    }
                    else
                    {
                        buffer = ErrorUtils.EmptyBuffer();
                    }

                    break;
            }

            // A format other than 2, 3 or 4 returns the zero-length buffer made at the start.
            return buffer;
        }

        internal void OpenFile(string fileName)
        {
            // The memory store is assigned before the try so that both catch blocks can free it.
            // After a failure FStorage is cleared and IsOpen stays false.
            FStorage = new TElMemoryCertStorage(null);
            try
            {
                // The format is detected from the file content. 1 is a single certificate loaded
                // with no password, 2 and 3 prompt for a password before loading, and 4 loads
                // PKCS#7 with no password.
                int format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
                int result = 0;
                switch (format)
                {
                    case 1:
                        result = AddSingleCertificate(FStorage, cert => cert.LoadFromFileAuto(fileName, ""));
                        break;
                    case 2:
                        result = LoadStorageFromFile(FStorage, fileName, 2, AskPassword("Read password for PEM file"));
                        break;
                    case 3:
                        result = LoadStorageFromFile(FStorage, fileName, 3, AskPassword("Read password for PFX file"));
                        break;
                    case 4:
                        result = LoadStorageFromFile(FStorage, fileName, 4, "");
                        break;
                    default:
                        ErrorUtils.RaiseError(28311562, "Unsupported certificate storage format");
                        break;
                }

                if (result != 0)
                {
                    ErrorUtils.RaiseError(result, "Failed to open the certificate storage");
                }

                // FileFormat is recorded only after a successful load, so Close(true) writes the
                // file back in the format it was read in.
                FileFormat = format;
            }
            catch (BlackboxException)
            {
                FreeObject(ref FStorage);
                throw;
            }
            catch (Exception ex)
            {
                FreeObject(ref FStorage);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// The URL user part chooses the access type: empty or "currentuser", "localmachine" or
        /// "currentservice". The match is case-sensitive, and anything else raises an error.
        /// </summary>
        internal void OpenSystemStore(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            ParseURL("system://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            TSBStorageAccessType accessType = TSBStorageAccessType.atCurrentUser;
            if (user == "" || user == "currentuser")
            {
                accessType = TSBStorageAccessType.atCurrentUser;
            }
            else if (user == "localmachine")
            {
                accessType = TSBStorageAccessType.atLocalMachine;
            }
            else if (user == "currentservice")
            {
                accessType = TSBStorageAccessType.atCurrentService;
            }
            else
            {
                ErrorUtils.RaiseError(28311560, "Unsupported user: " + user);
            }

            string store = "";
            bool readOnly = false;
            // "store" names the system store, and an empty or missing value becomes "MY".
            // "readonly" uses StrToIntDef with default 1, so "readonly" or "readonly=abc" gives
            // true, "readonly=0" gives false, and a missing parameter leaves it false.
            string[] parameters = SplitQueryParams(query);
            if (parameters != null)
            {
                foreach (string param in parameters)
                {
                    string name, value;
                    SplitParam(param, out name, out value);
                    if (name == "store")
                    {
                        store = value;
                    }
                    else if (name == "readonly")
                    {
                        readOnly = StrToIntDef(value, 1) != 0;
                    }
                }
            }

            if (string.IsNullOrEmpty(store))
            {
                store = "MY";
            }

            // FStorage is set before the try so that the catch blocks can free it if configuring
            // the store fails.
            TElWinCertStorage winStorage = new TElWinCertStorage(null);
            FStorage = winStorage;
            try
            {
                winStorage.AccessType = accessType;
                winStorage.ReadOnly = readOnly;
                // The single Add is wrapped in BeginUpdate and EndUpdate. EndUpdate runs in
                // finally, so a failing Add still ends the update.
                winStorage.SystemStores.BeginUpdate();
                try
                {
                    winStorage.SystemStores.Add(store);
                }
                finally
                {
                    winStorage.SystemStores.EndUpdate();
                }
            }
            catch (BlackboxException)
            {
                FreeObject(ref FStorage);
                throw;
            }
            catch (Exception ex)
            {
                FreeObject(ref FStorage);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// Slot choice: with SlotIndex -2 the first slot with a token present wins, otherwise only
        /// the exact index matches. Example: for slots [empty, token, token], -2 picks 1, while 0
        /// picks slot 0 and then fails the token check below. An out-of-range index leaves slot at
        /// -1.
        /// </summary>
        internal TElPKCS11SessionInfo OpenPKCS11Session(bool ReadOnly)
        {
            TElPKCS11CertStorage storage = Pkcs11Storage;
            int slot = -1;
            int slotCount = storage.Module.SlotCount;
            for (int i = 0; i < slotCount; i++)
            {
                if ((SlotIndex == -2 && storage.Module.get_Slot(i).TokenPresent) || SlotIndex == i)
                {
                    slot = i;
                    break;
                }
            }

            // This notification fires before the checks below, so a listener can receive "-1" when
            // no slot matched.
            if (Notifier != null)
            {
                Notifier.FireNotification("PKCS11BeforeOpenSession", ErrorUtils.IntToStr(slot));
            }

            // Raises an error both when no slot matched and when the chosen slot has no token.
            if (slot == -1 || !storage.Module.get_Slot(slot).TokenPresent)
            {
                ErrorUtils.RaiseError(28311559, "The slot has not been found or is empty");
            }

            TElPKCS11SessionInfo session = storage.OpenSession(slot, ReadOnly);
            ActiveSlot = slot;
            // With a listener present, the list is refreshed before login so the listener sees the
            // certificates visible without login.
            if (Notifier != null)
            {
                SyncCertificates();
                Notifier.FireNotification("PKCS11SessionOpened", "");
            }

            return session;
        }

        /// <summary>
        /// The text encoding chosen through PKCS11TextEncodingMode is applied to the session before
        /// any login attempt.
        /// </summary>
        internal void PKCS11Login(TElPKCS11SessionInfo Session, int User, string Pass)
        {
            int attempt = 0;
            string pin = Pass;
            int errorCode = 0;
            Session.TextEncodingMode = FPKCS11TextEncodingMode;
            while (attempt < AuthAttempts)
            {
                // The first attempt uses Pass unless it is empty; every later attempt prompts
                // again through AskPassword. Example: with AuthAttempts 3 and a rejected Pass, two
                // more PINs are asked for before giving up.
                if ((string.IsNullOrEmpty(pin) && attempt == 0) || attempt > 0)
                {
                    pin = AskPassword("PKCS#11 session PIN");
                }

                if (Notifier != null)
                {
                    Notifier.FireNotification("PKCS11BeforeLogin", "");
                }

                try
                {
                    // A successful login resets errorCode, so an earlier failed attempt does not
                    // raise once a later one succeeds.
                    Session.Login(User, pin);
                    errorCode = 0;
                    if (Notifier != null)
                    {
                        SyncCertificates();
                        Notifier.FireNotification("PKCS11LoggedIn", "");
                    }
                }
                catch (EElPKCS11Error ex)
                {
                    errorCode = ex.ErrorCode;
                    if (Notifier != null)
                    {
                        Notifier.FireNotification("PKCS11LoginError", ErrorUtils.IntToStr(ex.ErrorCode));
                    }

                    // Codes 160, 161 and 257 count as retryable and start another attempt. Code
                    // 256 ends the loop and is not raised below. Any other PKCS#11 error is
                    // rethrown at once.
                    if (ex.ErrorCode == 160 || ex.ErrorCode == 161 || ex.ErrorCode == 257)
                    {
                        attempt++;
                        continue;
                    }

                    if (ex.ErrorCode == 256)
                    {
                        break;
                    }

                    throw;
                }

                break;
            }

            // This raises with the last retryable code once attempts run out. With AuthAttempts 0
            // the loop never runs, errorCode stays 0 and the method returns without logging in.
            if (errorCode != 0 && errorCode != 256)
            {
                ErrorUtils.RaiseError(errorCode, "Failed to sign in to the storage");
            }
        }

        internal void OpenPkcs11Storage(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            ParseURL("pkcs11://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            user = URLDecode(user, false);
            password = URLDecode(password, false);
            path = URLDecode(path, false);
            query = URLDecode(query, false);
            // Raises an error for a user part other than "", "user", "so" or "admin"; the returned
            // value is not kept here.
            ParseUserType(user, true);
            // Each open resets the slot choice to automatic and readOnly to true, so a PKCS11Slot
            // value set before Open2 is replaced by the URL's "slot" parameter or by -2.
            SlotIndex = -2;
            bool readOnly = true;
            LoginMode = user;
            string[] parameters = SplitQueryParams(query);
            if (parameters != null)
            {
                foreach (string param in parameters)
                {
                    string name, value;
                    SplitParam(param, out name, out value);
                    if (name == "slot")
                    {
                        // A value that is not a number falls back to -2 (automatic). "slot=-1"
                        // opens the module without any session.
                        SlotIndex = StrToIntDef(value, -2);
                    }
                    else if (name == "readonly")
                    {
                        readOnly = StrToIntDef(value, 1) != 0;
                    }
                    else if (name == "login")
                    {
                        // "login=no" and "login=0" turn off login, compared case-insensitively.
                        // Other values keep the user part of the URL as the login mode.
                        if (StringCompareIgnoreCase(value, "no") == 0 || StringCompareIgnoreCase(value, "0") == 0)
                        {
                            LoginMode = "no";
                        }
                    }
                }
            }

            // Without a session there is nothing to log in to, so login is turned off.
            if (SlotIndex == -1)
            {
                LoginMode = "no";
            }

            bool isWindows = false;
            try
            {
                // Any exception while reading the OS version is swallowed, and the path is then
                // treated as a non-Windows path.
                isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT
                    || Environment.OSVersion.Platform == PlatformID.Win32S
                    || Environment.OSVersion.Platform == PlatformID.Win32Windows
                    || Environment.OSVersion.Platform == PlatformID.WinCE;
            }
            catch (Exception)
            {
            }

            string dllName = path;
            if (isWindows && !string.IsNullOrEmpty(dllName))
            {
                // On Windows the slashes are normalized and one leading separator is removed.
                // Example: a URL path "/C:/lib/token.dll" loses its leading slash, because the URL
                // form puts one before the drive letter.
                dllName = PathNormalizeSlashes(dllName);
                if (dllName[ErrorUtils.StringStartOffset()] == '/' || dllName[ErrorUtils.StringStartOffset()] == '\\')
                {
                    dllName = StringSubstring(dllName, 1);
                }
            }

            if (!string.IsNullOrEmpty(dllName))
            {
                // Drops one trailing separator. Example: "/usr/lib/p11/" becomes "/usr/lib/p11".
                char last = dllName[dllName.Length - ErrorUtils.StringEndOffset()];
                if (last == '/' || last == '\\')
                {
                    dllName = StringSubstring(dllName, 0, dllName.Length - 1);
                }
            }

            // When no file exists under the name, a second URL-decoding pass is applied. This
            // covers names that still hold percent escapes after the first decode.
            if (!ErrorUtils.FileExists(dllName))
            {
                dllName = URLDecode(dllName, false);
            }

            // The provider and the storage are created before the try and FStorage is set at once,
            // so both catch blocks can free them and clear the selection if any later step fails.
            FCryptoProvider = new TElPKCS11CryptoProvider();
            TElPKCS11CertStorage storage = new TElPKCS11CertStorage(null);
            FStorage = storage;
            try
            {
                storage.CryptoProvider = FCryptoProvider;
                storage.DLLName = dllName;
                // The query options are applied before Open is called on the storage.
                TuneupPKCS11Storage(storage, parameters);
                if (Notifier != null)
                {
                    Notifier.FireNotification("PKCS11BeforeLoadDriver", dllName);
                }

                storage.Open();
                if (Notifier != null)
                {
                    Notifier.FireNotification("PKCS11DriverLoaded", dllName);
                }

                TElPKCS11SessionInfo session = null;
                // A slot value of -1 skips opening a session, and ActiveSlot is set to -1 to
                // record that.
                if (SlotIndex != -1)
                {
                    session = OpenPKCS11Session(readOnly);
                }
                else
                {
                    ActiveSlot = -1;
                }

                // Login runs only when a session exists and the mode is not "no"
                // (case-insensitive). ParseUserType maps "" and "user" to 1, and "so" and "admin"
                // to 0. The URL password takes priority over the Pin field.
                if (!StringEquals(LoginMode, "no", true) && session != null)
                {
                    int userType = ParseUserType(LoginMode, true);
                    if (!string.IsNullOrEmpty(password))
                    {
                        PKCS11Login(session, userType, password);
                    }
                    else
                    {
                        PKCS11Login(session, userType, Pin);
                    }
                }
            }
            catch (BlackboxException)
            {
                ClearSelected();
                FreeObject(ref FStorage);
                FreeObject(ref FCryptoProvider);
                throw;
            }
            catch (Exception ex)
            {
                ClearSelected();
                FreeObject(ref FStorage);
                FreeObject(ref FCryptoProvider);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// Names are matched case-sensitively; an unknown name is ignored. A null array, which
        /// means no query, changes nothing.
        /// </summary>
        internal void TuneupPKCS11Storage(TElPKCS11CertStorage Storage, string[] ParsArr)
        {
            if (ParsArr == null)
            {
                return;
            }

            foreach (string param in ParsArr)
            {
                string name, value;
                SplitParam(param, out name, out value);
                int number;
                if (name == "singlethreaded")
                {
                    // A missing or non-number value counts as 1. 0 turns TrySingleThreadedMode
                    // off, 1 turns it on, and 2 sets the enforcing threading mode. Any other
                    // number changes nothing.
                    number = StrToIntDef(value, 1);
                    if (number == 0)
                    {
                        Storage.TrySingleThreadedMode = false;
                    }
                    else if (number == 1)
                    {
                        Storage.TrySingleThreadedMode = true;
                    }
                    else if (number == 2)
                    {
                        Storage.ThreadingMode = TSBPKCS11ThreadingMode.ptmEnforceSingleThreaded;
                    }
                }
                else if (name == "accessmode")
                {
                    // Only "full" (case-insensitive) gives full access; any other value, including
                    // an empty one, gives compatible mode.
                    if (StringCompareIgnoreCase(value, "full") == 0)
                    {
                        Storage.TokenAccessMode = TSBPKCS11TokenAccessMode.tamFull;
                    }
                    else
                    {
                        Storage.TokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
                    }
                }
                else if (name == "importfirst")
                {
                    // "key", "cert" and "pubkey" pick a fixed import order; anything else gives
                    // the automatic order.
                    if (StringCompareIgnoreCase(value, "key") == 0)
                    {
                        Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
                    }
                    else if (StringCompareIgnoreCase(value, "cert") == 0)
                    {
                        Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
                    }
                    else if (StringCompareIgnoreCase(value, "pubkey") == 0)
                    {
                        Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
                    }
                    else
                    {
                        Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioAuto;
                    }
                }
                else if (name == "ptrsize")
                {
                    // ptrsize, intsize and alignment are changed only when the value parses to
                    // something other than -1, so "ptrsize=abc" keeps the storage default.
                    number = StrToIntDef(value, -1);
                    if (number != -1)
                    {
                        Storage.PlatformPointerSize = number;
                    }
                }
                else if (name == "intsize")
                {
                    number = StrToIntDef(value, -1);
                    if (number != -1)
                    {
                        Storage.PlatformLongIntSize = number;
                    }
                }
                else if (name == "alignment")
                {
                    number = StrToIntDef(value, -1);
                    if (number != -1)
                    {
                        Storage.PlatformAlignment = number;
                    }
                }
                else if (name == "nssconfigdir")
                {
                    try
                    {
                        // Each NSS parameter also switches UseNSSMode on. Exceptions from setting
                        // it are swallowed, so a bad value leaves the other parameters still
                        // applied.
                        Storage.NSSParams.ConfigDir = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "nsscertprefix")
                {
                    try
                    {
                        Storage.NSSParams.CertPrefix = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "nsskeyprefix")
                {
                    try
                    {
                        Storage.NSSParams.KeyPrefix = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "nsssecmod")
                {
                    try
                    {
                        Storage.NSSParams.SecMod = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "nssflags")
                {
                    try
                    {
                        Storage.NSSParams.Flags = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "nssparamstr")
                {
                    try
                    {
                        Storage.NSSParams.RawParamsStr = URLDecode(value, false);
                        Storage.NSSParams.UseNSSMode = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name == "autorefreshslots")
                {
                    // Each flag option defaults to 0 when the value is missing or not a number, so
                    // "uniqueids" alone clears its bit, and "uniqueids=1" sets it.
                    TogglePKCS11Option(Storage, 1, StrToIntDef(value, 0) != 0);
                }
                else if (name == "createpubkeys")
                {
                    TogglePKCS11Option(Storage, 2, StrToIntDef(value, 0) != 0);
                }
                else if (name == "uniqueids")
                {
                    TogglePKCS11Option(Storage, 8, StrToIntDef(value, 0) != 0);
                }
                else if (name == "nonotifications")
                {
                    TogglePKCS11Option(Storage, 16, StrToIntDef(value, 0) != 0);
                }
                else if (name == "smartkeysearch")
                {
                    TogglePKCS11Option(Storage, 32, StrToIntDef(value, 0) != 0);
                }
                else if (name == "noslotinfoupdates")
                {
                    TogglePKCS11Option(Storage, 64, StrToIntDef(value, 0) != 0);
                }
                else if (name == "inittemplateforfind")
                {
                    TogglePKCS11Option(Storage, 128, StrToIntDef(value, 0) != 0);
                }
                else if (name == "usegetprocaddress")
                {
                    TogglePKCS11Option(Storage, 256, StrToIntDef(value, 0) != 0);
                }
                else if (name == "autodetectalignment")
                {
                    TogglePKCS11Option(Storage, 512, StrToIntDef(value, 0) != 0);
                }
                else if (name == "deepkeylookup")
                {
                    TogglePKCS11Option(Storage, 2048, StrToIntDef(value, 0) != 0);
                }
            }
        }

        /// <summary>
        /// Sets or clears one bit mask and leaves the other bits alone. Example: with options 10,
        /// clearing 2 gives 8, and setting 1 then gives 9.
        /// </summary>
        internal void TogglePKCS11Option(TElPKCS11CertStorage Storage, int Option, bool Value)
        {
            if (Value)
            {
                Storage.PKCS11Options = Storage.PKCS11Options | Option;
            }
            else
            {
                Storage.PKCS11Options = Storage.PKCS11Options & ~Option;
            }
        }

        /// <summary>
        /// The URL is rebuilt with its own scheme, "kmip" or "kmips". Query names here are compared
        /// case-insensitively, unlike in the PKCS#11 parser.
        /// </summary>
        internal void OpenKmipStorage(string location, string scheme)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            ParseURL(scheme + "://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            int encoder = 0;
            bool trustAll = false;
            string[] parameters = SplitQueryParams(query);
            if (parameters != null)
            {
                foreach (string param in parameters)
                {
                    string name, value;
                    SplitParam(param, out name, out value);
                    if (StringEquals(name, "encoder", true))
                    {
                        // A missing or non-number encoder value gives 0. "trustall" accepts "yes"
                        // or "1", case-insensitively.
                        encoder = StrToIntDef(value, 0);
                    }
                    else if (StringEquals(name, "trustall", true))
                    {
                        trustAll = StringEquals(value, "yes", true) || StringEquals(value, "1", true);
                    }
                }
            }

            FCryptoProvider = new TElKMIPCryptoProvider();
            FUniversalStorage = new TElUniversalCertStorage();
            try
            {
                FUniversalStorage.CryptoProvider = FCryptoProvider;
                // The host, user and password are sent as UTF-8 without URL-decoding.
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_HOST, StrToUTF8(host));
                // Port 0, which means no port in the URL, falls back to the fixed value 5696.
                if (port > 0)
                {
                    FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PORT,
                        SBCryptoProvUtils.__Global.GetBufferFromInteger(port));
                }
                else
                {
                    FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PORT,
                        SBCryptoProvUtils.__Global.GetBufferFromInteger(5696));
                }

                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_ENCODER_TYPE,
                    SBCryptoProvUtils.__Global.GetBufferFromInteger(encoder));
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_USERNAME, StrToUTF8(user));
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_PASSWORD, StrToUTF8(password));
                // Only the "kmips" scheme sets transport settings: either trust-all or the system
                // trust store, depending on the trustall parameter.
                if (StringEquals(scheme, "kmips"))
                {
                    string settings = trustAll ? "SSLMode=TLSTrustAll" : "SSLMode=TLSTrustSystem";
                    FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_SETTINGS,
                        StrToUTF8(settings));
                }

                FUniversalStorage.Open();
            }
            catch (Exception ex)
            {
                // Every exception, including library exceptions, is wrapped here after both
                // objects are freed.
                FreeObject(ref FUniversalStorage);
                FreeObject(ref FCryptoProvider);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        internal void OpenAppleKeychain(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            ParseURL("apple://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            // keychainIndex stays -1 when the parameter is missing, which skips
            // OpenKeychainByIndex. A present but non-number value gives 0. readonly follows the
            // same rule as in OpenSystemStore.
            int keychainIndex = -1;
            bool readOnly = false;
            string[] parameters = SplitQueryParams(query);
            if (parameters != null)
            {
                foreach (string param in parameters)
                {
                    string name, value;
                    SplitParam(param, out name, out value);
                    if (name == "keychainindex")
                    {
                        keychainIndex = StrToIntDef(value, 0);
                    }
                    else if (name == "readonly")
                    {
                        readOnly = StrToIntDef(value, 1) != 0;
                    }
                }
            }

            TElAppleCertStorage appleStorage = new TElAppleCertStorage(null);
            FStorage = appleStorage;
            try
            {
                appleStorage.ReadOnly = readOnly;
                // A non-empty path other than "/" replaces the keychain list with that single
                // keychain. Otherwise the storage's default list is kept.
                if (!string.IsNullOrEmpty(path) && !StringEquals(path, "/"))
                {
                    appleStorage.Keychains.Clear();
                    appleStorage.Keychains.Add(path);
                }

                if (keychainIndex >= 0)
                {
                    appleStorage.OpenKeychainByIndex(keychainIndex);
                }
            }
            catch (BlackboxException)
            {
                FreeObject(ref FStorage);
                throw;
            }
            catch (Exception ex)
            {
                FreeObject(ref FStorage);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        internal void OpenMacOsStorage(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            bool readOnly = false;
            // Parsed with false as the second flag, unlike the other schemes. A missing password
            // falls back to the user part of the URL.
            ParseURL("macos://" + location, false, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            if (ErrorUtils.IsNullOrEmpty(password))
            {
                password = user;
            }

            TElStringList list = new TElStringList();
            try
            {
                TElHTTPUtils.ParseHTTPParameters(query, list);
                // readonly accepts only "", "0" or "1"; any other value raises an error. The
                // parameter list is freed in finally.
                string readOnlyValue = list.Value("readonly");
                if (ErrorUtils.IsNullOrEmpty(readOnlyValue))
                {
                    readOnly = false;
                }
                else if (readOnlyValue == "0")
                {
                    readOnly = false;
                }
                else if (readOnlyValue == "1")
                {
                    readOnly = true;
                }
                else
                {
                    ErrorUtils.RaiseErrorFormat(1048580, "Invalid value of parameter \"{0}\"", new object[] { readOnlyValue });
                }
            }
            finally
            {
                FreeObject(ref list);
            }

            // Two nested try blocks: the inner one frees the universal storage and wraps the
            // error, and the outer one then frees the provider and rethrows. A failure therefore
            // releases both objects.
            FCryptoProvider = new TElAppleCryptoProvider();
            try
            {
                FUniversalStorage = new TElUniversalCertStorage();
                try
                {
                    FUniversalStorage.CryptoProvider = FCryptoProvider;
                    FUniversalStorage.ReadOnly = readOnly;
                    // The store is opened with the text "password@path" built from the parsed URL.
                    FUniversalStorage.Open(password + "@" + path);
                }
                catch (Exception ex)
                {
                    FreeObject(ref FUniversalStorage);
                    ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
                }
            }
            catch (Exception)
            {
                FreeObject(ref FCryptoProvider);
                throw;
            }
        }

        internal void OpenVaultStorage(string location)
        {
            string protocol = null, user = null, password = null, host = null, path = null, anchor = null, query = null;
            ushort port = 0;
            ParseURL("vault://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref query);
            bool trustAll = false;
            string[] parameters = SplitQueryParams(query);
            if (parameters != null)
            {
                foreach (string param in parameters)
                {
                    string name, value;
                    SplitParam(param, out name, out value);
                    if (StringEquals(name, "trustall", true))
                    {
                        trustAll = StringEquals(value, "yes", true) || StringEquals(value, "1", true);
                    }
                }
            }

            FCryptoProvider = new TElKeyVaultCryptoProvider();
            FUniversalStorage = new TElUniversalCertStorage();
            try
            {
                // The whole location string, query included, is passed as the host property, not
                // the parsed host part.
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_HOST, SBUtils.__Global.BytesOfString(location));
                string settings = trustAll ? "SSLMode=TLSTrustAll" : "SSLMode=TLSTrustSystem";
                FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_SETTINGS, StrToUTF8(settings));
                FUniversalStorage.CryptoProvider = FCryptoProvider;
                FUniversalStorage.Open();
            }
            catch (Exception ex)
            {
                FreeObject(ref FUniversalStorage);
                FreeObject(ref FCryptoProvider);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        internal void OpenJavaStorage(string fileName)
        {
            // FStorage is set before the try so that both catch blocks can free it.
            FStorage = new TElMemoryCertStorage();
            try
            {
                // The password is asked for before the file is opened, so a cancel stops the open
                // before any file access.
                string password = AskPassword("Read password for JKS file");
                Stream stream = ErrorUtils.OpenReadStream(fileName);
                try
                {
                    FStorage.LoadFromStreamJKS(stream, password, 0, null);
                }
                finally
                {
                    FreeObject(ref stream);
                }
            }
            catch (BlackboxException)
            {
                FreeObject(ref FStorage);
                throw;
            }
            catch (Exception ex)
            {
                FreeObject(ref FStorage);
                ErrorLogger.RaiseFromException(ex, "Failed to open the certificate storage");
            }
        }

        /// <summary>
        /// The password and cancel flag are wrapped into one-element arrays so the handler can
        /// change them in place. A cancel raises an error. Without a notifier the result is an
        /// empty password.
        /// </summary>
        internal string AskPassword(string prompt)
        {
            string password = "";
            bool cancel = false;
            if (Notifier != null)
            {
                string[] passwordRef = ErrorUtils.WrapString(password);
                bool[] cancelRef = ErrorUtils.WrapBool(cancel);
                Notifier.FirePasswordNeeded(prompt, passwordRef, cancelRef);
                password = ErrorUtils.UnwrapString(passwordRef);
                cancel = ErrorUtils.UnwrapBool(cancelRef);
            }

            if (cancel)
            {
                ErrorUtils.RaiseError(1048582, "Cancelled by the user");
            }

            return password;
        }

        internal void SyncCertificates()
        {
            // Rebuilds the whole mirror: the wrappers are cleared, then one linked wrapper is made
            // for each backend certificate, in storage order.
            ClearCertificateList();
            int count = GetStorageCount();
            for (int i = 0; i < count; i++)
            {
                LinkCertificate(CreateCertificateInfo(StorageCertificate(i)), StorageCertificate(i));
            }
        }

        /// <summary>
        /// Reconciles the list with the backend without rebuilding it. First, entries whose tag
        /// matches no backend certificate are dropped; index only advances when an entry is kept,
        /// because RemoveAt shifts later items down. Then a wrapper is added for each backend
        /// certificate that no entry points to. Example: list [A,B,C] and storage [A,C,D] give
        /// [A,C,D].
        /// </summary>
        internal void SyncPinnedCertificates()
        {
            int index = 0;
            while (index < CertificateList.Count)
            {
                object tag = CertificateList[index].NativeCertificate.Tag;
                bool found = false;
                int count = GetStorageCount();
                for (int i = 0; i < count; i++)
                {
                    if (tag == StorageCertificate(i))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    CertificateList.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            int storageCount = GetStorageCount();
            for (int i = 0; i < storageCount; i++)
            {
                bool found = false;
                int listCount = CertificateList.Count;
                for (int j = 0; j < listCount; j++)
                {
                    if (CertificateList[j].NativeCertificate.Tag == StorageCertificate(i))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    LinkCertificate(CreateCertificateInfo(StorageCertificate(i)), StorageCertificate(i));
                }
            }
        }

        internal void ClearSelected()
        {
            SelectedList.Clear();
        }

        /// <summary>
        /// Does nothing for non-PKCS#11 backends. Otherwise it refreshes every slot, then reloads
        /// certificate contexts through the first session if one exists.
        /// </summary>
        internal void RefreshPkcs11Slots()
        {
            if (FStorage is TElPKCS11CertStorage)
            {
                CheckPkcs11Module();
                TElPKCS11CertStorage storage = Pkcs11Storage;
                int slotCount = storage.Module.SlotCount;
                for (int i = 0; i < slotCount; i++)
                {
                    storage.Module.get_Slot(i).Refresh();
                }

                if (storage.SessionCount > 0)
                {
                    storage.RefreshCertificateContexts(storage.get_Session(0));
                }
            }
        }

        /// <summary>
        /// Every helper down to ClearStorage sends the call to FUniversalStorage when it is set,
        /// and to FStorage otherwise.
        /// </summary>
        internal int GetStorageCount()
        {
            if (FUniversalStorage != null)
            {
                return FUniversalStorage.Count;
            }

            return FStorage.Count;
        }

        internal TElX509Certificate StorageCertificate(int Index)
        {
            if (FUniversalStorage != null)
            {
                return FUniversalStorage[Index];
            }

            return FStorage[Index];
        }

        /// <summary>
        /// The lookup type must match the backend, because StorageFindFirst and StorageFindNext
        /// cast it to the universal lookup type with 'as' whenever FUniversalStorage is set.
        /// </summary>
        internal TElCertificateLookup CreateCertificateLookup()
        {
            if (FUniversalStorage != null)
            {
                return new TElUniversalCertificateLookup(null);
            }

            return new TElCertificateLookup(null);
        }

        internal int StorageFindFirst(TElCertificateLookup Lookup)
        {
            if (FUniversalStorage != null)
            {
                return FUniversalStorage.FindFirst(Lookup as TElUniversalCertificateLookup);
            }

            return FStorage.FindFirst(Lookup);
        }

        internal int StorageFindNext(TElCertificateLookup Lookup)
        {
            if (FUniversalStorage != null)
            {
                return FUniversalStorage.FindNext(Lookup as TElUniversalCertificateLookup);
            }

            return FStorage.FindNext(Lookup);
        }

        internal TElX509CertificateChain StorageBuildChain(TElX509Certificate Cert)
        {
            if (FUniversalStorage != null)
            {
                return FUniversalStorage.BuildChain(Cert);
            }

            return FStorage.BuildChain(Cert);
        }

        /// <summary>
        /// Each backend kind adds in its own way. Universal storage adds directly. A keychain
        /// prompts for a write password first when the certificate has a private key. A Windows
        /// store picks a target store name, and any other backend uses a plain Add.
        /// </summary>
        internal void AddCertificate(TElX509Certificate Cert)
        {
            if (FUniversalStorage != null)
            {
                FUniversalStorage.Add(Cert, true);
            }
            else if (StringEqualsIgnoreCase(StorageType, "apple"))
            {
                if (Cert.PrivateKeyExists)
                {
                    (FStorage as TElAppleCertStorage).LastPassword = AskPassword("Write password for adding certificate to Apple storage");
                }

                (FStorage as TElAppleCertStorage).Add(Cert, true, false);
            }
            else if (FStorage is TElWinCertStorage)
            {
                // The target store is StoreName if set, else the first system store opened, else
                // "ROOT". A non-empty ContainerName selects the Add overload that takes a
                // container; otherwise the KeyExportable and KeyProtected flags are passed.
                TElWinCertStorage winStorage = FStorage as TElWinCertStorage;
                string storeName;
                if (!string.IsNullOrEmpty(StoreName))
                {
                    storeName = StoreName;
                }
                else if (winStorage.SystemStores.Count > 0)
                {
                    storeName = winStorage.SystemStores[0];
                }
                else
                {
                    storeName = "ROOT";
                }

                if (!string.IsNullOrEmpty(ContainerName))
                {
                    winStorage.Add(Cert, true, storeName, ContainerName);
                }
                else
                {
                    winStorage.Add(Cert, storeName, true, KeyExportable, KeyProtected);
                }
            }
            else
            {
                FStorage.Add(Cert, true);
            }

            // Scans from the end for the last backend certificate with no tag that matches Cert,
            // and links a wrapper of Cert to it. A certificate that did not appear untagged is
            // left for a later sync to link.
            for (int i = GetStorageCount() - 1; i >= 0; i--)
            {
                if (StorageCertificate(i).Tag == CertificateTags.NoTag() && StorageCertificate(i).SameCertificate(Cert))
                {
                    LinkCertificate(CreateCertificateInfo(Cert), StorageCertificate(i));
                    break;
                }
            }
        }

        /// <summary>
        /// Adds each certificate in order through AddCertificate, so each one is linked into
        /// CertificateList as it is added.
        /// </summary>
        internal void AddCertificates(TElMemoryCertStorage Store)
        {
            int count = Store.Count;
            for (int i = 0; i < count; i++)
            {
                AddCertificate(Store[i]);
            }
        }

        internal void RemoveStorageCertificate(int index)
        {
            if (FUniversalStorage != null)
            {
                FUniversalStorage.Remove(index);
            }
            else
            {
                FStorage.Remove(index);
            }
        }

        internal void ClearStorage()
        {
            if (FUniversalStorage != null)
            {
                FUniversalStorage.Clear();
            }
            else
            {
                FStorage.Clear();
            }
        }

        /// <summary>
        /// SplitIndexedName must yield exactly two parts, a name and an index text; otherwise "" is
        /// returned. An empty or non-number index becomes -1, so the indexed PKCS11Slot keys below
        /// only match with a usable index.
        /// </summary>
        protected internal override string GetSetting(string name)
        {
            string result = "";
            string[] parts = ErrorUtils.SplitIndexedName(name);
            if (parts == null || parts.Length != 2)
            {
                return result;
            }

            string key = parts[0];
            int index = string.IsNullOrEmpty(parts[1]) ? -1 : StrToIntDef(parts[1], -1);
            if (ErrorUtils.SameName(key, "TempPath"))
            {
                result = GetFactory().FromString(TempPath);
            }
            else if (ErrorUtils.SameName(key, "AuthAttempts"))
            {
                result = GetFactory().FromInteger(AuthAttempts);
            }
            else if (StringEquals(name, "PfxAlgorithm", true))
            {
                result = GetFactory().FromString(PfxAlgorithm);
            }
            else if (ErrorUtils.SameName(key, "PKCS11SlotCount"))
            {
                // The PKCS#11 getters call CheckPkcs11Module, so reading these settings while the
                // backend is closed or not PKCS#11 raises an error.
                result = GetFactory().FromInteger(GetSlotCount());
            }
            else if (ErrorUtils.SameName(key, "PKCS11ActiveSlot"))
            {
                result = GetFactory().FromInteger(GetActiveSlot());
            }
            else if (ErrorUtils.SameName(key, "PKCS11NewUserPIN"))
            {
                result = GetFactory().FromString(GetNewUserPin());
            }
            else if (ErrorUtils.SameName(key, "PKCS11PIN"))
            {
                result = GetFactory().FromString(GetPin());
            }
            else if (ErrorUtils.SameName(key, "PKCS11NewPIN"))
            {
                result = GetFactory().FromString(GetNewPin());
            }
            else if (ErrorUtils.SameName(key, "PKCS11TextEncodingMode"))
            {
                result = GetFactory().FromString(GetTextEncodingMode());
            }
            else if (ErrorUtils.SameName(key, "PKCS11Slot"))
            {
                result = GetFactory().FromString(GetSlotSetting());
            }
            else if (ErrorUtils.SameName(key, "PKCS11Login"))
            {
                result = GetFactory().FromString(GetLoginMode());
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotLoggedIn"))
            {
                result = GetFactory().FromBoolean(IsSlotLoggedIn(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotPinNeeded"))
            {
                result = GetFactory().FromBoolean(IsSlotPinNeeded(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotLoginRequired"))
            {
                result = GetFactory().FromBoolean(IsSlotLoginRequired(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotReadOnly"))
            {
                result = GetFactory().FromBoolean(IsSlotReadOnly(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotVendorID"))
            {
                result = GetFactory().FromString(GetSlotVendorId(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotDescription"))
            {
                result = GetFactory().FromString(GetSlotDescription(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenPresent"))
            {
                result = GetFactory().FromBoolean(IsSlotTokenPresent(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenVendorID"))
            {
                result = GetFactory().FromString(GetSlotTokenVendorId(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenLabel"))
            {
                result = GetFactory().FromString(GetSlotTokenLabel(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenModel"))
            {
                result = GetFactory().FromString(GetSlotTokenModel(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenSerial"))
            {
                result = GetFactory().FromString(GetSlotTokenSerial(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenFlags"))
            {
                result = GetFactory().FromInteger(GetSlotTokenFlags(index));
            }
            else if (ErrorUtils.SameName(name, "ContainerName"))
            {
                result = GetFactory().FromString(ContainerName);
            }
            else if (ErrorUtils.SameName(name, "StoreName"))
            {
                result = GetFactory().FromString(StoreName);
            }
            else if (ErrorUtils.SameName(name, "KeyExportable"))
            {
                result = GetFactory().FromBoolean(KeyExportable);
            }
            else if (ErrorUtils.SameName(name, "KeyProtected"))
            {
                result = GetFactory().FromBoolean(KeyProtected);
            }
            else if (ErrorUtils.SameName(key, "PKCS11Label"))
            {
                // PKCS11Label and FriendlyName read the CertificateList entry at the index. An
                // index outside the list gives "" instead of an error.
                if (index >= 0 && index < CertificateList.Count)
                {
                    result = GetFactory().FromString(CertificateList.GetItem(index).NativeCertificate.PKCS11Label);
                }
                else
                {
                    result = "";
                }
            }
            else if (ErrorUtils.SameName(key, "FriendlyName"))
            {
                if (index >= 0 && index < CertificateList.Count)
                {
                    result = GetFactory().FromString(CertificateList.GetItem(index).NativeCertificate.GetFriendlyName());
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                // Names not handled here go to the base settings.
                result = base.GetSetting(name);
            }

            return result;
        }

        /// <summary>
        /// Setting names carry no index here. PKCS11Slot and PKCS11Login change the fields that
        /// OpenPKCS11Session and later logins read, but OpenPkcs11Storage overwrites both from the
        /// URL.
        /// </summary>
        protected internal override void SetSetting(string name, string value)
        {
            if (ErrorUtils.SameName(name, "TempPath"))
            {
                TempPath = GetFactory().ToStringValue(value);
            }
            else if (ErrorUtils.SameName(name, "AuthAttempts"))
            {
                AuthAttempts = GetFactory().ToInteger(value);
            }
            else if (StringEquals(name, "PfxAlgorithm", true))
            {
                PfxAlgorithm = GetFactory().ToStringValue(value);
            }
            else if (ErrorUtils.SameName(name, "PKCS11NewUserPIN"))
            {
                SetNewUserPin(GetFactory().ToStringValue(value));
            }
            else if (ErrorUtils.SameName(name, "PKCS11PIN"))
            {
                SetPin(GetFactory().ToStringValue(value));
            }
            else if (ErrorUtils.SameName(name, "PKCS11NewPIN"))
            {
                SetNewPin(GetFactory().ToStringValue(value));
            }
            else if (StringEquals(name, "PKCS11TextEncodingMode"))
            {
                SetTextEncodingMode(GetFactory().ToStringValue(value));
            }
            else if (ErrorUtils.SameName(name, "PKCS11Slot"))
            {
                SetSlot(GetFactory().ToStringValue(value));
            }
            else if (ErrorUtils.SameName(name, "PKCS11Login"))
            {
                SetLoginMode(GetFactory().ToStringValue(value));
            }
            else if (ErrorUtils.SameName(name, "ContainerName"))
            {
                ContainerName = GetFactory().ToStringValue(value);
            }
            else if (ErrorUtils.SameName(name, "StoreName"))
            {
                StoreName = GetFactory().ToStringValue(value);
            }
            else if (ErrorUtils.SameName(name, "KeyExportable"))
            {
                KeyExportable = GetFactory().ToBoolean(value);
            }
            else if (ErrorUtils.SameName(name, "KeyProtected"))
            {
                KeyProtected = GetFactory().ToBoolean(value);
            }
            else
            {
                base.SetSetting(name, value);
            }
        }

        /// <summary>
        /// Raises one error code for "not opened", both when no backend is open and when the
        /// PKCS#11 module is missing, and another code when the backend is of a different type.
        /// </summary>
        protected internal void CheckPkcs11Module()
        {
            if (FStorage == null)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }
            else if (!(FStorage is TElPKCS11CertStorage))
            {
                ErrorUtils.RaiseError(28311577, "The storage type does not support this feature");
            }
            else if (Pkcs11Storage.Module == null)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }
        }

        /// <summary>
        /// Returns true for an index from 0 to SlotCount-1. Otherwise it raises the same "slot has
        /// not been found" error as OpenPKCS11Session.
        /// </summary>
        private bool SlotExists(int index)
        {
            CheckPkcs11Module();
            if (index >= 0 && index < Pkcs11Storage.Module.SlotCount)
            {
                return true;
            }

            ErrorUtils.RaiseError(28311559, "The slot has not been found or is empty");
            return false;
        }

        protected internal int GetSlotCount()
        {
            CheckPkcs11Module();
            return Pkcs11Storage.Module.SlotCount;
        }

        protected internal int GetActiveSlot()
        {
            CheckPkcs11Module();
            return ActiveSlot;
        }

        protected internal bool IsSlotLoggedIn(int index)
        {
            // Each slot getter runs SlotExists first, so a bad index raises an error. The 'false'
            // or null branches only apply if RaiseError returns.
            return SlotExists(index) && Pkcs11Storage.Module.get_Slot(index).LoggedIn;
        }

        protected internal bool IsSlotPinNeeded(int index)
        {
            return SlotExists(index) && Pkcs11Storage.Module.get_Slot(index).PinNeeded();
        }

        protected internal bool IsSlotLoginRequired(int index)
        {
            return SlotExists(index) && Pkcs11Storage.Module.get_Slot(index).LoginRequired();
        }

        protected internal bool IsSlotReadOnly(int index)
        {
            return SlotExists(index) && Pkcs11Storage.Module.get_Slot(index).ReadOnly;
        }

        protected internal string GetSlotVendorId(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).SlotManufacturerID : null;
        }

        protected internal string GetSlotDescription(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).SlotDescription : null;
        }

        protected internal bool IsSlotTokenPresent(int index)
        {
            return SlotExists(index) && Pkcs11Storage.Module.get_Slot(index).TokenPresent;
        }

        protected internal string GetSlotTokenVendorId(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).TokenManufacturerID : null;
        }

        protected internal string GetSlotTokenLabel(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).TokenLabel : null;
        }

        protected internal string GetSlotTokenModel(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).TokenModel : null;
        }

        protected internal string GetSlotTokenSerial(int index)
        {
            return SlotExists(index) ? Pkcs11Storage.Module.get_Slot(index).TokenSerial : null;
        }

        protected internal long GetSlotTokenFlags(int index)
        {
            // Flags are widened to long for FromInteger. They stay 0 if SlotExists does not hold.
            long flags = 0L;
            if (SlotExists(index))
            {
                flags = (long)Pkcs11Storage.Module.get_Slot(index).TokenFlags;
            }

            return flags;
        }

        /// <summary>
        /// This value can only be written. Reading it still requires an open PKCS#11 backend, then
        /// returns "".
        /// </summary>
        protected internal string GetNewUserPin()
        {
            CheckPkcs11Module();
            return "";
        }

        protected internal string GetPin()
        {
            CheckPkcs11Module();
            return Pin;
        }

        protected internal string GetNewPin()
        {
            CheckPkcs11Module();
            return "";
        }

        /// <summary>
        /// Maps the enum to the text accepted by SetTextEncodingMode. Any other value gives "".
        /// </summary>
        protected internal string GetTextEncodingMode()
        {
            switch (FPKCS11TextEncodingMode)
            {
                case TSBPKCS11TextEncodingMode.temStandard:
                    return "standard";
                case TSBPKCS11TextEncodingMode.temANSI:
                    return "ansi";
                case TSBPKCS11TextEncodingMode.temSmart:
                    return "smart";
                default:
                    return "";
            }
        }

        /// <summary>
        /// -2 is reported as "auto". Every other value, including -1, is reported as its number.
        /// </summary>
        protected internal string GetSlotSetting()
        {
            if (SlotIndex != -2)
            {
                return ErrorUtils.IntToStr(SlotIndex);
            }

            return "auto";
        }

        protected internal string GetLoginMode()
        {
            return LoginMode;
        }

        /// <summary>
        /// Needs at least one open session and sets the PIN through the first session. Failures
        /// from InitPIN are wrapped with a general "Operation failed" message.
        /// </summary>
        protected internal void SetNewUserPin(string pin)
        {
            CheckPkcs11Module();
            if (Pkcs11Storage.SessionCount < 1)
            {
                ErrorUtils.RaiseError(1048579, "No active session available");
            }

            try
            {
                TElPKCS11SessionInfo session = Pkcs11Storage.get_Session(0);
                session.InitPIN(pin);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseFromException(ex, "Operation failed");
            }
        }

        protected internal void SetPin(string pin)
        {
            // Works before a storage is open: the PIN is stored for later logins. It is also
            // pushed to the current provider and the first session's provider when those are
            // PKCS#11 providers.
            Pin = pin;
            if (FCryptoProvider is TElPKCS11CryptoProvider)
            {
                ((FCryptoProvider as TElPKCS11CryptoProvider).Options as TElPKCS11CryptoProviderOptions).OperationPIN = Pin;
            }

            if (Pkcs11Storage != null && Pkcs11Storage.SessionCount > 0
                && Pkcs11Storage.get_Session(0).CryptoProvider is TElPKCS11CryptoProvider)
            {
                (Pkcs11Storage.get_Session(0).CryptoProvider.Options as TElPKCS11CryptoProviderOptions).OperationPIN = Pin;
            }
        }

        /// <summary>
        /// Changes the token PIN through the first session, with the stored Pin as the old PIN and
        /// the argument as the new one. PKCS11PIN must therefore hold the current PIN first.
        /// </summary>
        protected internal void SetNewPin(string pin)
        {
            CheckPkcs11Module();
            if (Pkcs11Storage.SessionCount < 1)
            {
                ErrorUtils.RaiseError(1048579, "No active session available");
            }

            try
            {
                TElPKCS11SessionInfo session = Pkcs11Storage.get_Session(0);
                session.SetPIN(Pin, pin);
            }
            catch (Exception ex)
            {
                ErrorLogger.RaiseFromException(ex, "Operation failed");
            }
        }

        protected internal void SetTextEncodingMode(string mode)
        {
            // The comparison is case-insensitive because the input is lower-cased. An unrecognized
            // value leaves the mode unchanged.
            string value = StringToLower(mode);
            if (StringEquals(value, "standard"))
            {
                FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
            }
            else if (StringEquals(value, "ansi"))
            {
                FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temANSI;
            }
            else if (StringEquals(value, "smart"))
            {
                FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temSmart;
            }
        }

        /// <summary>
        /// Empty or "auto" gives -2. "3" gives 3, a non-number gives -2, and "-1" selects the
        /// no-session mode.
        /// </summary>
        protected internal void SetSlot(string slot)
        {
            if (ErrorUtils.IsNullOrEmpty(slot) || StringEquals(slot, "auto"))
            {
                SlotIndex = -2;
            }
            else
            {
                SlotIndex = StrToIntDef(slot, -2);
            }
        }

        /// <summary>
        /// "true" and "yes" (case-insensitive) become "user". Any other text, such as "so" or "no",
        /// is stored as is and read later by the login code.
        /// </summary>
        protected internal void SetLoginMode(string mode)
        {
            LoginMode = mode;
            if (StringEquals(mode, "true", true) || StringEquals(mode, "yes", true))
            {
                LoginMode = "user";
            }
        }

        public bool HasStorage()
        {
            // IsOpen reads this, so a backend counts as open as soon as either field is set.
            return FStorage != null || FUniversalStorage != null;
        }

        public CertificateCollection GetCertificates()
        {
            return CertificateList;
        }

        public CertificateCollection GetSelectedList()
        {
            return SelectedList;
        }

        public string GetLocation()
        {
            return StorageLocation;
        }

        public string GetStorageType()
        {
            return StorageKind;
        }

        public CertificateInfo GetPinned()
        {
            return PinnedCert;
        }

        public void SetPinned(CertificateInfo value)
        {
            // Assigning the object that is already pinned does nothing. Otherwise the old copy is
            // freed, and a non-null value is copied into a new CertificateInfo, so the caller
            // keeps ownership of what it passed in.
            if ((object)value != (object)PinnedCert)
            {
                if (PinnedCert != null)
                {
                    try
                    {
                        FreeObject(ref PinnedCert);
                    }
                    finally
                    {
                        PinnedCert = null;
                    }
                }

                if (value != null)
                {
                    PinnedCert = new CertificateInfo();
                    PinnedCert.CopyFrom(value);
                }
            }
        }

        public CertificateStorage(object owner, object context) : base(owner, context)
        {
            // Both collections exist from construction on, so the list accessors never return null
            // before ResetState.
            CertificateList = new CertificateCollection();
            FStorage = null;
            FUniversalStorage = null;
            SelectedList = new CertificateCollection();
            if (owner is IPasswordEvents3)
            {
                Notifier = (IPasswordEvents3)owner;
            }

            PinnedCert = null;
            // Defaults: one login attempt, an empty PIN, CRLF as the ListStores separator,
            // automatic slot choice, user login, and both Windows key flags set to true.
            AuthAttempts = 1;
            Pin = "";
            ListDelimiter = "\r\n";
            PfxAlgorithm = "";
            ActiveSlot = -1;
            FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
            SlotIndex = -2;
            LoginMode = "user";
            ContainerName = "";
            StoreName = "";
            KeyExportable = true;
            KeyProtected = true;
            ComponentRegistry.GetInstance().Initialize();
        }

        public override void ResetState()
        {
            // The lists are cleared and the native objects released before the collections
            // themselves are freed, then the base state is reset.
            ClearSelected();
            ClearCertificateList();
            ReleaseNativeObjects();
            FreeObject(ref CertificateList);
            FreeObject(ref SelectedList);
            FreeObject(ref PinnedCert);
            base.ResetState();
        }

        /// <summary>
        /// Registers the component factory.
        /// </summary>
        public static void Register()
        {
            // Both calls go through the shared factory instance, Instance2.
            RegisterFactory(StorageFactory.Instance2);
        }

        /// <summary>
        /// Unregisters the component factory previously registered by Register.
        /// </summary>
        public static void Unregister()
        {
            UnregisterFactory(StorageFactory.Instance2);
        }

        /// <summary>
        /// Creates a new certificate storage.
        /// </summary>
        /// <param name="storageType">
        /// Storage type: memory, file, apple or java.
        /// </param>
        /// <param name="location">
        /// Storage location. For Apple storage, the keychain URI that may also carry the password.
        /// </param>
        [ActionAttribute("CreateNew")]
        public void CreateNew(string storageType, string location)
        {
            // Types are compared case-insensitively, and an empty type means "memory". "java"
            // starts an empty memory store that Close(true) writes out as JKS. "file" starts one
            // that Close(true) writes as PFX.
            if (IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is already open");
            }

            if (StringCompareIgnoreCase(storageType, "memory") == 0 || StringCompareIgnoreCase(storageType, "") == 0)
            {
                OpenMemory();
            }
            else if (StringCompareIgnoreCase(storageType, "file") == 0)
            {
                OpenFileStorage(location);
            }
            else if (StringCompareIgnoreCase(storageType, "apple") == 0)
            {
                CreateAppleKeychain(location);
            }
            else if (StringEqualsIgnoreCase(storageType, "java"))
            {
                OpenMemory();
            }
            else
            {
                ErrorUtils.RaiseError(28311561, "Unsupported storage location");
            }

            // StorageKind and StorageLocation are set only after the backend opened without an
            // error, and the mirror is then built from it.
            StorageKind = storageType;
            StorageLocation = location;
            SyncCertificates();
        }

        /// <summary>
        /// Opens the specified certificate storage.
        /// </summary>
        /// <param name="url">
        /// Storage URI that specifies storage type and, if necessary, location and other parameters.
        /// </param>
        [ActionAttribute("Open")]
        public void Open2(string url)
        {
            if (IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is already open");
            }

            // The previous slot and selection are reset before parsing, so a failed open does not
            // leave old values behind.
            ActiveSlot = -1;
            ClearSelected();
            string scheme, location;
            if (ErrorUtils.IsNullOrEmpty(url))
            {
                scheme = "memory";
                location = "";
            }
            else
            {
                int separator = StringIndexOf(url, "://");
                if (separator >= 0)
                {
                    scheme = StringSubstring(url, 0, separator);
                    location = StringSubstring(url, separator + 3);
                }
                else
                {
                    scheme = "file";
                    location = url;
                }
            }

            // Schemes are matched case-insensitively. StorageKind keeps the original case, and the
            // later checks on StorageType also ignore case.
            if (StringCompareIgnoreCase(scheme, "memory") == 0 || StringCompareIgnoreCase(scheme, "") == 0)
            {
                ResetToMemory();
            }
            else if (StringCompareIgnoreCase(scheme, "file") == 0)
            {
                OpenFile(location);
            }
            else if (StringCompareIgnoreCase(scheme, "system") == 0)
            {
                OpenSystemStore(location);
            }
            else if (StringCompareIgnoreCase(scheme, "pkcs11") == 0)
            {
                OpenPkcs11Storage(location);
            }
            else if (StringCompareIgnoreCase(scheme, "kmip") == 0 || StringCompareIgnoreCase(scheme, "kmips") == 0)
            {
                OpenKmipStorage(location, scheme);
            }
            else if (StringCompareIgnoreCase(scheme, "apple") == 0)
            {
                OpenAppleKeychain(location);
            }
            else if (StringCompareIgnoreCase(scheme, "vault") == 0)
            {
                OpenVaultStorage(location);
            }
            else if (StringCompareIgnoreCase(scheme, "java") == 0)
            {
                OpenJavaStorage(location);
            }
            else if (StringCompareIgnoreCase(scheme, "macos") == 0)
            {
                OpenMacOsStorage(location);
            }
            else
            {
                ErrorUtils.RaiseError(28311561, "Unsupported storage location");
            }

            StorageKind = scheme;
            // StorageLocation keeps the full URL, while StorageKind keeps the scheme. Close writes
            // files to the part of this value after the scheme, or to the plain path itself.
            StorageLocation = url;
            SyncCertificates();
        }

        /// <summary>
        /// Signs in to the certificate storage.
        /// </summary>
        /// <param name="userType">User type that the authentication should be performed for.</param>
        /// <param name="password">Password used for authentication.</param>
        /// <param name="readOnly">
        /// If set to true, readonly session will be opened during authentication.
        /// </param>
        [ActionAttribute("Login")]
        public void Login(int userType, string password, bool readOnly)
        {
            // Only PKCS#11 backends are allowed. userType 0 only opens a session and raises an
            // error if one already exists.
            if (StringCompareIgnoreCase(StorageType, "pkcs11") != 0)
            {
                ErrorUtils.RaiseError(28311577, "The storage type does not support this feature");
            }

            CheckPkcs11Module();
            if (userType == 0 && Pkcs11Storage.Module.SessionCount > 0)
            {
                ErrorUtils.RaiseError(1048579, "Session already open");
            }

            TElPKCS11SessionInfo session;
            // Reuses the first existing session, or opens a new one with the slot rules of
            // OpenPKCS11Session.
            if (Pkcs11Storage.Module.SessionCount == 0)
            {
                session = OpenPKCS11Session(readOnly);
            }
            else
            {
                session = Pkcs11Storage.Module[0];
            }

            // userType 1 logs in with code 1 and userType 2 with code 0. These are the same codes
            // ParseUserType gives for "user" and for "so"/"admin". Any other userType logs in to
            // nothing.
            if (userType == 1)
            {
                PKCS11Login(session, 1, password);
            }

            if (userType == 2)
            {
                PKCS11Login(session, 0, password);
            }
        }

        /// <summary>
        /// Signs out from the certificate storage.
        /// </summary>
        /// <param name="closeSession">
        /// Determines if the session should be closed in addition to just signing out
        /// </param>
        [ActionAttribute("Logout")]
        public void Logout2(bool closeSession)
        {
            // Logs out of the first session; with closeSession it then closes that session. Raises
            // an error if the backend is not PKCS#11 or has no session.
            if (StringCompareIgnoreCase(StorageType, "pkcs11") != 0)
            {
                ErrorUtils.RaiseError(28311577, "The storage type does not support this feature");
            }

            CheckPkcs11Module();
            if (Pkcs11Storage.Module.SessionCount == 0)
            {
                ErrorUtils.RaiseError(1048579, "No active session available");
            }

            Pkcs11Storage.Module[0].Logout();
            if (closeSession)
            {
                Pkcs11Storage.CloseSession(0);
            }
        }

        /// <summary>
        /// Closes the certificate storage opened with Open() command.
        /// </summary>
        /// <param name="save">
        /// Determines if the storage should be saved before it is closed.
        /// </param>
        [ActionAttribute("Close")]
        public void Close(bool save)
        {
            // Close optionally writes file and JKS storages back to the path in StorageLocation in
            // their original format, then releases everything. Other storage types ignore save.
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            if (save)
            {
                string path = StorageLocation;
                int separator = StringIndexOf(path, "://");
                if (separator >= 0)
                {
                    path = StringSubstring(path, separator + 3);
                }

                if (StringCompareIgnoreCase(StorageType, "file") == 0)
                {
                    switch (FileFormat)
                    {
                        case 1:
                            // A single-certificate file can only be written back when the store
                            // holds exactly one certificate.
                            if (FStorage.Count != 1)
                            {
                                ErrorUtils.RaiseError(28311571, "Storage of this type can only contain one certificate");
                            }

                            FStorage[0].SaveToFile(path, "", 1);
                            break;
                        case 2:
                            SaveStorageToFile(FStorage, path, 2, AskPassword("Write password for PEM file"));
                            break;
                        case 3:
                            SaveStorageToFile(FStorage, path, 3, AskPassword("Write password for PFX file"));
                            break;
                        case 4:
                            SaveStorageToFile(FStorage, path, 4, "");
                            break;
                        default:
                            ErrorUtils.RaiseError(28311561, "Unsupported certificate storage format");
                            break;
                    }
                }
                else if (StringCompareIgnoreCase(StorageType, "java") == 0)
                {
                    // The JKS password is asked for before the output file is created, so
                    // cancelling leaves the file untouched.
                    string password = AskPassword("Write password for JKS file");
                    Stream stream = ErrorUtils.CreateWriteStream(path);
                    try
                    {
                        FStorage.SaveToStreamJKS(stream, password);
                    }
                    finally
                    {
                        FreeObject(ref stream);
                    }
                }
            }

            // The cleanup runs even when save is false. The finally block clears both backend
            // fields, so IsOpen is false afterwards.
            try
            {
                ClearSelected();
                ClearCertificateList();
                ReleaseNativeObjects();
                ActiveSlot = -1;
            }
            finally
            {
                FStorage = null;
                FUniversalStorage = null;
            }
        }

        /// <summary>
        /// Refreshes the contents of the certificate storage.
        /// </summary>
        [ActionAttribute("Refresh")]
        public void Refresh2()
        {
            // The selection is cleared and PKCS#11 slots are refreshed (nothing is done for other
            // backends) before the mirror is rebuilt from scratch.
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            RefreshPkcs11Slots();
            SyncCertificates();
        }

        /// <summary>
        /// Returns the list of system stores or PKCS#11 slots available on the host,
        /// as a delimited string.
        /// </summary>
        /// <returns>
        /// The list of system stores or PKCS#11 slots available on the host, as a delimited string.
        /// </returns>
        [ActionAttribute("ListStores")]
        public string ListStores()
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            string result;
            // For a Windows store, this lists the stores available for its access type, joined
            // with ListDelimiter. Example: "MY" and "ROOT" give "MY\r\nROOT" with the default
            // delimiter. Any lookup error gives "".
            if (FStorage is TElWinCertStorage)
            {
                TElStringList stores = new TElStringList();
                try
                {
                    try
                    {
                        TElWinCertStorage.MetaClass.Instance.GetAvailableStores(stores, (FStorage as TElWinCertStorage).AccessType);
                        if (stores.Count > 0)
                        {
                            result = stores[0];
                            for (int i = 1; i < stores.Count; i++)
                            {
                                result = result + ListDelimiter + stores[i];
                            }
                        }
                        else
                        {
                            result = "";
                        }
                    }
                    catch (Exception)
                    {
                        result = "";
                    }
                }
                finally
                {
                    FreeObject(ref stores);
                }
            }
            else if (FStorage is TElPKCS11CertStorage)
            {
                // For PKCS#11, the slot descriptions are joined in slot order. Every other backend
                // gives "".
                TElPKCS11CertStorage storage = Pkcs11Storage;
                if (storage.Module.SlotCount > 0)
                {
                    result = storage.Module.get_Slot(0).SlotDescription;
                    for (int i = 1; i < storage.Module.SlotCount; i++)
                    {
                        result = result + ListDelimiter + storage.Module.get_Slot(i).SlotDescription;
                    }
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the selection has reached maxCount, telling the caller to stop.
        /// With maxCount 0 it never stops early. Example: with maxCount 2, the second added
        /// certificate returns true.
        /// </summary>
        private bool TrySelectCertificate(int index, bool onlyWithKeys, bool currentOnly, int maxCount)
        {
            TElX509Certificate cert = StorageCertificate(index);
            if (onlyWithKeys && !cert.PrivateKeyExists)
            {
                return false;
            }

            // With currentOnly, only certificates whose validity period includes now are kept;
            // both ends of the period count as valid.
            if (currentOnly && !(DateTimeCompare(cert.ValidFrom, DateTimeNow()) <= 0
                && DateTimeCompare(DateTimeNow(), cert.ValidTo) <= 0))
            {
                return false;
            }

            SelectedList.AddItem(CreateCertificateInfo(cert));
            return maxCount > 0 && SelectedList.Count >= maxCount;
        }

        /// <summary>
        /// Selects the specified entries from the storage.
        /// </summary>
        /// <param name="filter">
        /// The filter param indicates how to select entries from the storage.
        /// </param>
        /// <param name="onlyWithKeys">
        /// The OnlyWithKeys param allows to only select entries with valid private keys.
        /// </param>
        /// <param name="maxCount">
        /// Limits the maximum amount of entries returned by the method. Put 0 for no limit.
        /// </param>
        [ActionAttribute("Select")]
        public void Select(string filter, bool onlyWithKeys, int maxCount)
        {
            string[] conditions = null;
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            // "*" selects everything, with only the onlyWithKeys filter; no validity check is
            // made.
            if (filter == "*")
            {
                int count = GetStorageCount();
                for (int i = 0; i < count; i++)
                {
                    if (TrySelectCertificate(i, onlyWithKeys, false, maxCount))
                    {
                        break;
                    }
                }

                return;
            }

            bool andMode = false;
            // Conditions are joined with either '&' (all must match) or '|' (any may match).
            // Mixing both raises an error. A filter with neither separator is one condition.
            if (StringIndexOf(filter, '|') >= 0 && StringIndexOf(filter, '&') >= 0)
            {
                ErrorUtils.RaiseError(1048577, "Either | or & should be used as separator, but not both");
            }
            else if (StringIndexOf(filter, '&') >= 0)
            {
                conditions = StringSplit(filter, '&', true);
                andMode = true;
            }
            else
            {
                conditions = StringSplit(filter, '|', true);
            }

            if (conditions == null || conditions.Length == 0)
            {
                return;
            }

            TElCertificateLookup lookup = CreateCertificateLookup();
            try
            {
                lookup.Criteria = 0;
                bool useUI = false;
                bool currentOnly = false;
                foreach (string condition in conditions)
                {
                    // Each condition is "key:value", for example "subject:Alice". A condition that
                    // does not split into exactly two parts, such as one whose value holds another
                    // ':', is skipped.
                    string[] pair = StringSplit(condition, ':', true);
                    if (pair == null || pair.Length != 2)
                    {
                        continue;
                    }

                    string key = StringTrim(pair[0]);
                    string value = StringTrim(pair[1]);
                    if (StringCompareIgnoreCase(key, "ui") == 0)
                    {
                        // "ui" and "current" set local flags and add no lookup criteria.
                        useUI = IsTrueValue(value);
                    }
                    else if (StringCompareIgnoreCase(key, "current") == 0)
                    {
                        currentOnly = IsTrueValue(value);
                    }
                    else if (StringCompareIgnoreCase(key, "cakeyid") == 0)
                    {
                        // Each recognized key fills its lookup field and adds its own bit to
                        // Criteria. Hex values are decoded with Base16DecodeString.
                        lookup.AuthorityKeyIdentifier = Base16DecodeString(value);
                        lookup.Criteria = lookup.Criteria + 64;
                    }
                    else if (StringCompareIgnoreCase(key, "subjectkeyid") == 0)
                    {
                        lookup.SubjectKeyIdentifier = Base16DecodeString(value);
                        lookup.Criteria = lookup.Criteria + 128;
                    }
                    else if (StringCompareIgnoreCase(key, "serialnumber") == 0)
                    {
                        lookup.SerialNumber = Base16DecodeString(value);
                        lookup.Criteria = lookup.Criteria + 1024;
                    }
                    else if (StringCompareIgnoreCase(key, "keyusage") == 0)
                    {
                        lookup.KeyUsage = AlgorithmMapper.ToKeyUsage(StrToIntDef(value, 0));
                        lookup.Criteria = lookup.Criteria + 256;
                    }
                    else if (StringCompareIgnoreCase(key, "fingerprint") == 0)
                    {
                        lookup.CertificateHash = Base16DecodeString(value);
                        // The decoded length picks the hash algorithm constant. Example: 40 hex
                        // characters decode to 20 bytes and select 28929. Lengths other than 16,
                        // 20, 32 and 64 select 32767.
                        int hashLength = lookup.CertificateHash != null ? lookup.CertificateHash.Length : 0;
                        switch (hashLength)
                        {
                            case 16:
                                lookup.CertificateHashAlgorithm = 28930;
                                break;
                            case 20:
                                lookup.CertificateHashAlgorithm = 28929;
                                break;
                            case 32:
                                lookup.CertificateHashAlgorithm = 28932;
                                break;
                            case 64:
                                lookup.CertificateHashAlgorithm = 28934;
                                break;
                            default:
                                lookup.CertificateHashAlgorithm = 32767;
                                break;
                        }

                        lookup.Criteria = lookup.Criteria + 4096;
                    }
                    else if (StringCompareIgnoreCase(key, "email") == 0)
                    {
                        lookup.EmailAddresses.Add(value);
                        lookup.Criteria = lookup.Criteria + 512;
                    }
                    else if (StringCompareIgnoreCase(key, "subject") == 0)
                    {
                        // A value with no '=' is treated as a common name, so "subject:Alice"
                        // matches that name. A value with '=' is parsed as a full distinguished
                        // name string.
                        if (StringIndexOf(value, '=') < 0)
                        {
                            lookup.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, StrToUTF8(value), 0);
                        }
                        else
                        {
                            lookup.SubjectRDN.LoadFromDNString(value, true);
                        }

                        lookup.Criteria = lookup.Criteria + 2;
                    }
                    else if (StringCompareIgnoreCase(key, "issuer") == 0)
                    {
                        if (StringIndexOf(value, '=') < 0)
                        {
                            lookup.IssuerRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, StrToUTF8(value), 0);
                        }
                        else
                        {
                            lookup.IssuerRDN.LoadFromDNString(value, true);
                        }

                        lookup.Criteria = lookup.Criteria + 1;
                    }
                }

                // Options starts at 4 and becomes 6 in '&' mode, which makes the lookup require
                // every criterion.
                lookup.Options = 4;
                if (andMode)
                {
                    lookup.Options = (short)(lookup.Options + 2);
                }

                if (useUI)
                {
                    ErrorUtils.RaiseError(1048577, "Unsupported filter parameter");
                }
                else if (lookup.Criteria == 0)
                {
                    int count = GetStorageCount();
                    for (int i = 0; i < count; i++)
                    {
                        if (TrySelectCertificate(i, onlyWithKeys, currentOnly, maxCount))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // FindFirst and FindNext return a storage index until a negative value ends
                    // the search. The same current, key and maxCount rules apply to each hit.
                    int index = StorageFindFirst(lookup);
                    while (index >= 0)
                    {
                        if (TrySelectCertificate(index, onlyWithKeys, currentOnly, maxCount))
                        {
                            break;
                        }

                        index = StorageFindNext(lookup);
                    }
                }
            }
            finally
            {
                FreeObject(ref lookup);
            }
        }

        /// <summary>
        /// Builds a chain for the selected certificate.
        /// </summary>
        /// <param name="index">
        /// Specifies the index for which the chain should be built.
        /// </param>
        [ActionAttribute("SelectChain")]
        public void SelectChain(int index)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // index is a storage index. After a sync it matches the Certificates order. The chain
            // is freed in finally after each member has been copied into a new wrapper.
            ClearSelected();
            TElX509Certificate cert = StorageCertificate(index);
            TElX509CertificateChain chain = StorageBuildChain(cert);
            try
            {
                int count = chain.Count;
                for (int i = 0; i < count; i++)
                {
                    SelectedList.AddItem(CreateCertificateInfo(chain[i]));
                }
            }
            finally
            {
                FreeObject(ref chain);
            }
        }

        /// <summary>
        /// Adds a pinned certificate to the certificate storage.
        /// </summary>
        [ActionAttribute("AddPinned")]
        public void AddPinned()
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // Raises an error when nothing is pinned. The pinned certificate is added to the
            // backend, and the list is then reconciled so existing entries keep their positions.
            if (Pinned == null)
            {
                ErrorUtils.RaiseError(1048578, "This operation requires a certificate to be pinned");
            }

            ClearSelected();
            AddCertificate(Pinned.NativeCertificate);
            SyncPinnedCertificates();
        }

        private void AddCertificateData(byte[] data)
        {
            // A PFX buffer, format 3, is loaded into a temporary store so all of its certificates
            // can be added. Any other format is loaded as a single certificate.
            int length = data != null ? data.Length : 0;
            TElX509Certificate cert = new TElX509Certificate(null);
            try
            {
                if (TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(data, 0, length) == 3)
                {
                    TElMemoryCertStorage store = new TElMemoryCertStorage(null);
                    try
                    {
                        // The first try uses an empty password. Result 7955 (and, for single
                        // certificates, also 7426) triggers one prompt and a second try. Any
                        // nonzero result after that raises an "Invalid password" error.
                        int result = store.LoadFromBufferPFX(data, "");
                        if (result == 7955)
                        {
                            string password = AskPassword("Read password for certificate file");
                            result = store.LoadFromBufferPFX(data, password);
                        }

                        if (result != 0)
                        {
                            ErrorUtils.RaiseError(28311558, "Invalid password");
                        }

                        AddCertificates(store);
                    }
                    finally
                    {
                        FreeObject(ref store);
                    }
                }
                else
                {
                    int result = cert.LoadFromBufferAuto(data, 0, length, "");
                    if (result == 7426 || result == 7955)
                    {
                        string password = AskPassword("Read password for certificate file");
                        result = cert.LoadFromBufferAuto(data, 0, length, password);
                    }

                    if (result != 0)
                    {
                        ErrorUtils.RaiseError(28311558, "Invalid password");
                    }

                    AddCertificate(cert);
                }

                // Reconciles the list after adding, so entries that AddCertificate could not link
                // still appear.
                SyncPinnedCertificates();
            }
            finally
            {
                FreeObject(ref cert);
            }
        }

        /// <summary>
        /// Adds a certificate to the certificate storage.
        /// </summary>
        /// <param name="data">Certificate to add.</param>
        [ActionAttribute("Add")]
        public void Add2(byte[] data)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            AddCertificateData(data);
        }

        /// <summary>
        /// Adds a certificate from the file to the certificate storage. Format of the file 
        /// will be autodetected.
        /// </summary>
        /// <param name="fileName">File name to load the certificate from.</param>
        [ActionAttribute("AddFromFile")]
        public void AddFromFile(string fileName)
        {
            byte[] data = null;
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            Stream stream = ErrorLogger.OpenFileForRead(fileName);
            try
            {
                // The whole file is read in one Read call into a buffer sized to the stream
                // length, then handed to the same path as Add2.
                data = ErrorUtils.ResizeBuffer(data, (int)stream.Length);
                stream.Read(data, 0, data != null ? data.Length : 0);
            }
            finally
            {
                FreeObject(ref stream);
            }

            AddCertificateData(data);
        }

        /// <summary>
        /// Adds a certificate from the stream to the certificate storage. Format of the stream 
        /// will be autodetected.
        /// </summary>
        /// <param name="stream">Stream to load the certificate from.</param>
        [ActionAttribute("AddFromStream")]
        public void AddFromStream(Stream stream)
        {
            byte[] data = null;
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            // The buffer is sized from the stream's total Length and filled by one Read from the
            // current position.
            data = ErrorUtils.ResizeBuffer(data, (int)stream.Length);
            stream.Read(data, 0, data != null ? data.Length : 0);
            AddCertificateData(data);
        }

        /// <summary>
        /// Removes the certificate at the specified index from the certificate storage.
        /// </summary>
        /// <param name="index">Index of the certificate in the storage.</param>
        [ActionAttribute("Remove")]
        public void Remove(int index)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // The index is checked against the storage count but also used in CertificateList; the
            // two agree while the mirror is in sync.
            if (index < 0 || index >= GetStorageCount())
            {
                ErrorUtils.RaiseIndexOutOfBounds(index, "Certificate index is out of bounds");
            }

            ClearSelected();
            // The backend certificate is found by reference through the entry's tag, not by index.
            // The list entry is removed in finally even if the backend removal fails.
            object tag = CertificateList[index].NativeCertificate.Tag;
            try
            {
                int count = GetStorageCount();
                for (int i = 0; i < count; i++)
                {
                    if (StorageCertificate(i) == tag)
                    {
                        RemoveStorageCertificate(i);
                        break;
                    }
                }
            }
            finally
            {
                CertificateList.RemoveAt(index);
            }

            SyncPinnedCertificates();
        }

        /// <summary>
        /// Removes all certificates from the certificate storage.
        /// </summary>
        [ActionAttribute("Clear")]
        public void Clear()
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            // Both the backend and the mirror are emptied. The sync afterwards rebuilds the list
            // from whatever the backend still reports.
            ClearStorage();
            ClearCertificateList();
            SyncCertificates();
        }

        /// <summary>
        /// Retrieves the storage property.
        /// </summary>
        /// <param name="propertyName">Storage property name and optional index.</param>
        /// <returns>String representation of the storage property values.</returns>
        [ActionAttribute("GetStorageProperty")]
        public string GetStorageProperty(string propertyName)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // Works like GetSetting for the PKCS#11 names, but needs an open storage, matches
            // names case-insensitively and has no base fallback. Unknown names give "".
            string result = "";
            string[] parts = ErrorUtils.SplitIndexedName(propertyName);
            if (parts == null || parts.Length != 2)
            {
                return result;
            }

            string key = parts[0];
            int index = string.IsNullOrEmpty(parts[1]) ? -1 : StrToIntDef(parts[1], -1);
            if (StringEquals(key, "PKCS11SlotCount", true))
            {
                result = GetFactory().FromInteger(GetSlotCount());
            }
            else if (StringEquals(key, "PKCS11ActiveSlot", true))
            {
                result = GetFactory().FromInteger(GetActiveSlot());
            }
            else if (StringEquals(key, "PKCS11NewUserPIN", true))
            {
                result = GetFactory().FromString(GetNewUserPin());
            }
            else if (StringEquals(key, "PKCS11PIN", true))
            {
                result = GetFactory().FromString(GetPin());
            }
            else if (StringEquals(key, "PKCS11NewPIN", true))
            {
                result = GetFactory().FromString(GetNewPin());
            }
            else if (StringEquals(key, "PKCS11TextEncodingMode", true))
            {
                result = GetFactory().FromString(GetTextEncodingMode());
            }
            else if (StringEquals(key, "PKCS11Slot", true))
            {
                result = GetFactory().FromString(GetSlotSetting());
            }
            else if (StringEquals(key, "PKCS11Login", true))
            {
                result = GetFactory().FromString(GetLoginMode());
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotLoggedIn"))
            {
                result = GetFactory().FromBoolean(IsSlotLoggedIn(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotPinNeeded"))
            {
                result = GetFactory().FromBoolean(IsSlotPinNeeded(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotReadOnly"))
            {
                result = GetFactory().FromBoolean(IsSlotReadOnly(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotVendorID"))
            {
                result = GetFactory().FromString(GetSlotVendorId(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotDescription"))
            {
                result = GetFactory().FromString(GetSlotDescription(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenPresent"))
            {
                result = GetFactory().FromBoolean(IsSlotTokenPresent(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenVendorID"))
            {
                result = GetFactory().FromString(GetSlotTokenVendorId(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenLabel"))
            {
                result = GetFactory().FromString(GetSlotTokenLabel(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenModel"))
            {
                result = GetFactory().FromString(GetSlotTokenModel(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenSerial"))
            {
                result = GetFactory().FromString(GetSlotTokenSerial(index));
            }
            else if (index >= 0 && StringStartsWith(key, "PKCS11SlotTokenFlags"))
            {
                result = GetFactory().FromInteger(GetSlotTokenFlags(index));
            }

            return result;
        }

        /// <summary>
        /// Sets the storage property.
        /// </summary>
        /// <param name="propertyName">Storage property name. Must not be empty.</param>
        /// <param name="propertyValue">Storage property value.</param>
        [ActionAttribute("SetStorageProperty")]
        public void SetStorageProperty(string propertyName, string propertyValue)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // Names are matched case-insensitively. Unknown names are ignored without error.
            if (StringEquals(propertyName, "PKCS11NewUserPIN", true))
            {
                SetNewUserPin(GetFactory().ToStringValue(propertyValue));
            }
            else if (StringEquals(propertyName, "PKCS11PIN", true))
            {
                SetPin(GetFactory().ToStringValue(propertyValue));
            }
            else if (StringEquals(propertyName, "PKCS11NewPIN", true))
            {
                SetNewPin(GetFactory().ToStringValue(propertyValue));
            }
            else if (StringEquals(propertyName, "PKCS11TextEncodingMode", true))
            {
                SetTextEncodingMode(GetFactory().ToStringValue(propertyValue));
            }
            else if (StringEquals(propertyName, "PKCS11Slot", true))
            {
                SetSlot(GetFactory().ToStringValue(propertyValue));
            }
            else if (StringEquals(propertyName, "PKCS11Login", true))
            {
                SetLoginMode(GetFactory().ToStringValue(propertyValue));
            }
        }

        /// <summary>
        /// Certificates come from the selection when it is not empty, and otherwise from
        /// FUniversalStorage. The export methods call this only when one of those holds. Either
        /// source must contain exactly one certificate.
        /// </summary>
        private TElX509Certificate GetSingleExportCertificate()
        {
            if (SelectedList.Count > 0)
            {
                if (SelectedList.Count != 1)
                {
                    ErrorUtils.RaiseError(28311571, "Storage of this type can only contain one certificate");
                }

                return SelectedList.GetItem(0).NativeCertificate;
            }

            if (FUniversalStorage.Count != 1)
            {
                ErrorUtils.RaiseError(28311571, "Storage of this type can only contain one certificate");
            }

            return FUniversalStorage[0];
        }

        /// <summary>
        /// Copies either every selected certificate or every universal-storage certificate into the
        /// temporary export store, never a mix of the two.
        /// </summary>
        private void CopyExportCertificates(TElMemoryCertStorage target)
        {
            if (SelectedList.Count > 0)
            {
                int count = SelectedList.Count;
                for (int i = 0; i < count; i++)
                {
                    target.Add(SelectedList.GetItem(i).NativeCertificate, true);
                }
            }
            else
            {
                int count = FUniversalStorage.Count;
                for (int i = 0; i < count; i++)
                {
                    target.Add(FUniversalStorage[i], true);
                }
            }
        }

        private void CheckSingleStorageCertificate()
        {
            // Used by the single-certificate export paths on FStorage, which need exactly one
            // certificate.
            if (FStorage.Count != 1)
            {
                ErrorUtils.RaiseError(28311571, "Storage of this type can only contain one certificate");
            }
        }

        /// <summary>
        /// Exports certificates to a memory buffer.
        /// </summary>
        /// <param name="password">
        /// Password is used to sign PFX and SPC files, and to encrypt PKCS#8-encoded keys.
        /// </param>
        /// <param name="format">
        /// Format specifies the format of the buffer. Currently supported formats include PEM,
        /// PFX and SPC.
        /// </param>
        [ActionAttribute("Export")]
        public byte[] Export(string password, int format)
        {
            byte[] result = null;
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // The caller's format is mapped to the internal numbers: 1 for one certificate, and 2,
            // 3 and 4 for PEM, PFX and PKCS#7 stores.
            int storageFormat = AlgorithmMapper.ToStorageFormat(format);
            // A selection, or a universal backend, is exported through a temporary memory store.
            // Otherwise FStorage is saved directly.
            if (SelectedList.Count > 0 || FUniversalStorage != null)
            {
                if (storageFormat == 1)
                {
                    result = GetSingleExportCertificate().SaveToBuffer(password, 1);
                }
                else
                {
                    TElMemoryCertStorage store = new TElMemoryCertStorage(null);
                    try
                    {
                        CopyExportCertificates(store);
                        result = SaveStorageToBuffer(store, storageFormat, password);
                    }
                    finally
                    {
                        FreeObject(ref store);
                    }
                }
            }
            else
            {
                // On this path a storage format outside 1 to 4 leaves result null. On the
                // temporary-store path, SaveStorageToBuffer gives an empty buffer instead.
                switch (storageFormat)
                {
                    case 1:
                        CheckSingleStorageCertificate();
                        result = FStorage[0].SaveToBuffer(password, 1);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        result = SaveStorageToBuffer(FStorage, storageFormat, password);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Exports certificates to a file.
        /// </summary>
        /// <param name="fileName">The file name that the certificates are saved to.</param>
        /// <param name="password">
        /// Password is used to sign PFX and SPC files, and to encrypt PKCS#8-encoded keys.
        /// </param>
        /// <param name="format">
        /// Format specifies the format of the file. Currently supported formats include PEM,
        /// PFX and SPC.
        /// </param>
        [ActionAttribute("ExportToFile")]
        public void ExportToFile(string fileName, string password, int format)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // Follows the same rules as Export, but writes through SaveToFile or
            // SaveStorageToFile.
            int storageFormat = AlgorithmMapper.ToStorageFormat(format);
            if (SelectedList.Count > 0 || FUniversalStorage != null)
            {
                if (storageFormat == 1)
                {
                    GetSingleExportCertificate().SaveToFile(fileName, password, 1);
                }
                else
                {
                    TElMemoryCertStorage store = new TElMemoryCertStorage(null);
                    try
                    {
                        CopyExportCertificates(store);
                        SaveStorageToFile(store, fileName, storageFormat, password);
                    }
                    finally
                    {
                        FreeObject(ref store);
                    }
                }
            }
            else
            {
                switch (storageFormat)
                {
                    case 1:
                        CheckSingleStorageCertificate();
                        FStorage[0].SaveToFile(fileName, password, 1);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        SaveStorageToFile(FStorage, fileName, storageFormat, password);
                        break;
                }
            }
        }

        /// <summary>
        /// Exports certificates to a stream.
        /// </summary>
        /// <param name="stream">The stream to which the certificates are written to.</param>
        /// <param name="password">
        /// Password is used to sign PFX and SPC files, and to encrypt PKCS#8-encoded keys.
        /// </param>
        /// <param name="format">
        /// Format specifies the format of the buffer. Currently supported formats include PEM,
        /// PFX and SPC.
        /// </param>
        [ActionAttribute("ExportToStream")]
        public void ExportToStream(Stream stream, string password, int format)
        {
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            // Follows the same rules as Export. The single-certificate case writes with
            // SaveToStream and does not take the password.
            int storageFormat = AlgorithmMapper.ToStorageFormat(format);
            if (SelectedList.Count > 0 || FUniversalStorage != null)
            {
                if (storageFormat == 1)
                {
                    GetSingleExportCertificate().SaveToStream(stream);
                }
                else
                {
                    TElMemoryCertStorage store = new TElMemoryCertStorage(null);
                    try
                    {
                        CopyExportCertificates(store);
                        SaveStorageToStream(store, stream, storageFormat, password);
                    }
                    finally
                    {
                        FreeObject(ref store);
                    }
                }
            }
            else
            {
                switch (storageFormat)
                {
                    case 1:
                        CheckSingleStorageCertificate();
                        FStorage[0].SaveToStream(stream);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        SaveStorageToStream(FStorage, stream, storageFormat, password);
                        break;
                }
            }
        }

        /// <summary>
        /// For a universal backend, loading goes into a temporary memory store and each certificate
        /// is then added to FUniversalStorage. Otherwise loading goes straight into FStorage. A
        /// nonzero load result raises an error.
        /// </summary>
        private void ImportInto(Func<TElCustomCertStorage, int> load)
        {
            TElCustomCertStorage target;
            if (FUniversalStorage != null)
            {
                target = new TElMemoryCertStorage(null);
            }
            else
            {
                target = FStorage;
            }

            try
            {
                try
                {
                    int result = load(target);
                    if (result != 0)
                    {
                        ErrorUtils.RaiseError(result, "Unsupported certificate storage format");
                    }

                    if (FUniversalStorage != null)
                    {
                        int count = target.Count;
                        for (int i = 0; i < count; i++)
                        {
                            FUniversalStorage.Add(target[i]);
                        }
                    }
                }
                catch (BlackboxException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ErrorLogger.RaiseFromException(ex, "Failed to import a certificates");
                }
            }
            finally
            {
                // The sync runs in finally, so CertificateList reflects whatever was loaded even
                // when the import fails partway. The temporary store is freed only when one was
                // created.
                SyncCertificates();
                if (FUniversalStorage != null)
                {
                    FreeObject(ref target);
                }
            }
        }

        private void PrepareImport(bool clear)
        {
            // Clearing with clear=true empties the backend before loading. CertificateList is
            // rebuilt later by ImportInto.
            if (!IsOpen)
            {
                ErrorUtils.RaiseError(1048579, "The storage is not opened");
            }

            ClearSelected();
            if (clear)
            {
                ClearStorage();
            }
        }

        /// <summary>
        /// Imports certificates from a memory buffer.
        /// </summary>
        /// <param name="data">The memory buffer to import the certificates from.</param>
        /// <param name="password">
        /// Password is necessary to import PFX and SPC files, but will be ignored for other formats.
        /// </param>
        /// <param name="clear">
        /// If set to true, the certificate storage is cleared before importing new certificates.
        /// </param>
        [ActionAttribute("Import")]
        public void Import(byte[] data, string password, bool clear)
        {
            PrepareImport(clear);
            int length = data != null ? data.Length : 0;
            // The format is detected from the bytes before loading. An unknown format falls back
            // to PKCS#7 and raises an error if that fails as well. The password reaches the
            // single-certificate, PEM and PFX loaders only.
            int format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(data, 0, length);
            ImportInto(target =>
            {
                switch (format)
                {
                    case 1:
                        return AddSingleCertificate(target, cert => cert.LoadFromBufferAuto(data, 0, length, password));
                    case 2:
                        return target.LoadFromBufferPEM(data, password);
                    case 3:
                        return target.LoadFromBufferPFX(data, password);
                    case 4:
                        return target.LoadFromBufferPKCS7(data);
                    default:
                        int result = target.LoadFromBufferPKCS7(data);
                        if (result != 0)
                        {
                            ErrorUtils.RaiseError(28311562, "Unsupported certificate storage format");
                        }

                        return result;
                }
            });
        }

        /// <summary>
        /// Imports certificates from the specified file.
        /// </summary>
        /// <param name="fileName">The file name to import certificates from.</param>
        /// <param name="password">
        /// Password is necessary to import PFX and SPC files, but will be ignored for other formats.
        /// </param>
        /// <param name="clear">
        /// If set to true, the certificate storage is cleared before new certificates are imported.
        /// </param>
        [ActionAttribute("ImportFromFile")]
        public void ImportFromFile(string fileName, string password, bool clear)
        {
            PrepareImport(clear);
            // The format is detected from the file. An unknown format is retried as format 4,
            // which loads as PKCS#7 through LoadStorageFromFile.
            int format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
            ImportInto(target =>
            {
                switch (format)
                {
                    case 1:
                        return AddSingleCertificate(target, cert => cert.LoadFromFileAuto(fileName, password));
                    case 2:
                    case 3:
                    case 4:
                        return LoadStorageFromFile(target, fileName, format, password);
                    default:
                        int result = LoadStorageFromFile(target, fileName, 4, password);
                        if (result != 0)
                        {
                            ErrorUtils.RaiseError(28311562, "Unsupported certificate storage format");
                        }

                        return result;
                }
            });
        }

        /// <summary>
        /// Imports certificates from a stream.
        /// </summary>
        /// <param name="stream">The stream to import the certificates.</param>
        /// <param name="password">
        /// Password is necessary to import PFX and SPC files, but will be ignored for other formats.
        /// </param>
        /// <param name="clear">
        /// If set to true, the certificate storage is cleared before importing new certificates.
        /// </param>
        [ActionAttribute("ImportFromStream")]
        public void ImportFromStream(Stream stream, string password, bool clear)
        {
            PrepareImport(clear);
            // The format is detected from the stream, then the same stream is passed to the loader
            // chosen for that format.
            int format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(stream);
            ImportInto(target =>
            {
                switch (format)
                {
                    case 1:
                        return AddSingleCertificate(target, cert => cert.LoadFromStreamAuto(stream, password, 0));
                    case 2:
                    case 3:
                    case 4:
                        return LoadStorageFromStream(target, stream, format, password);
                    default:
                        int result = LoadStorageFromStream(target, stream, 4, password);
                        if (result != 0)
                        {
                            ErrorUtils.RaiseError(28311562, "Unsupported certificate storage format");
                        }

                        return result;
                }
            });
        }

        /// <summary>
        /// Returns the certificates contained in the certificate storage.
        /// </summary>
        /// <value>Returns the certificates contained in the certificate storage.</value>
        public CertificateCollection Certificates
        {
            // Returns the live collection, not a copy, so its contents change with every sync.
            get { return GetCertificates(); }
        }

        /// <summary>
        /// Returns the list of certificates selected by the last Select or SelectChain call.
        /// </summary>
        /// <value>
        /// Returns the list of certificates selected by the last Select or SelectChain call.
        /// </value>
        public CertificateCollection SelectedCertificates
        {
            get { return GetSelectedList(); }
        }

        public bool IsOpen
        {
            // True while FStorage or FUniversalStorage is set, that is between a successful open
            // and Close or ResetState.
            get { return HasStorage(); }
        }

        /// <summary>
        /// Specifies a certificate that to associate with the certificate storage.
        /// </summary>
        /// <value>Specifies a certificate that to associate with the certificate storage.</value>
        public CertificateInfo Pinned
        {
            get { return GetPinned(); }
            set { SetPinned(value); }
        }

        public string StorageType
        {
            get { return GetStorageType(); }
        }

        public string Location
        {
            get { return GetLocation(); }
        }

        /// <summary>
        /// Fires when the certificate storage needs password to read a password-protected 
        /// resource or write data to such resource.
        /// </summary>
        [EventAliasAttribute("PasswordNeeded")]
        public event PasswordRequestHandler PasswordNeeded
        {
            add
            {
                // Combines and removes delegates on PasswordNeededHandler. The 'as' cast yields
                // null once the last handler is removed.
                PasswordNeededHandler = Delegate.Combine(PasswordNeededHandler, value) as PasswordRequestHandler;
            }

            remove
            {
                PasswordNeededHandler = Delegate.Remove(PasswordNeededHandler, value) as PasswordRequestHandler;
            }
        }

        #region nested classes
        /// <summary>
        /// Returns the shared StorageFactory instance that GetSetting and SetSetting use to convert
        /// values.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory() { return StorageFactory.Instance2; }
        /// <summary>
        /// Registration and unregistration go through ProviderSettings.SettingsFactory.Instance.
        /// </summary>
        public static void RegisterFactory(ComponentHost.ValueConverter factory) { ProviderSettings.SettingsFactory.Instance.RegisterWithHost(); }
        public static void UnregisterFactory(ComponentHost.ValueConverter factory) { ProviderSettings.SettingsFactory.Instance.UnregisterFromHost(); }
        /// <summary>
        /// The factory singleton is created once in the static constructor. CreateInstance builds a
        /// CertificateStorage for the given owner and context.
        /// </summary>
        public class StorageFactory : ProviderSettings.SettingsFactory
        {
            public static readonly StorageFactory Instance2;
            protected internal StorageFactory() { }
            static StorageFactory()
            {
                Instance2 = new StorageFactory();
            }
            public override System.Type GetManagedType() { return typeof(CertificateStorage); }
            public override object CreateInstance(object owner, object context) { return new CertificateStorage(owner, context); }
            public override void RegisterWithHost() { RegisterFactory(this); }
            public override void UnregisterFromHost() { UnregisterFactory(this); }
        }
        #endregion
        #region misc
        /// <summary>
        /// "" and "user" give 1, and "so" and "admin" give 0, compared case-sensitively. Any other
        /// name raises an error in strict mode, and gives 1 otherwise.
        /// </summary>
        internal static int ParseUserType(string user, bool strict)
        {
            int userType = 1;
            if (user == "" || user == "user")
            {
                userType = 1;
            }
            else if (user == "so" || user == "admin")
            {
                userType = 0;
            }
            else if (strict)
            {
                ErrorUtils.RaiseError(28311560, "Unsupported user: " + user);
            }

            return userType;
        }
        #endregion
    }
}
