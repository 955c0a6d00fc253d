/*
 * Drives a PKCS#11 native library through typed Cdecl delegates. After SetDllPath loads the
 * library functions, SetSlotId picks a slot and Login opens a read/write serial session on it and
 * logs in. LoadCertificates then fills _keys with Certificate2 entries whose store properties
 * carry PEM text, key id, subject and native object handles, and Logout closes the session and
 * clears the cached state. The session handle, slot id, PIN, login flag and key list are shared by
 * all these methods, so token methods first check that a DLL path is set and, where needed, that
 * Login has run. Any nonzero native result goes through CheckResult and becomes a MailException,
 * attribute templates live in unmanaged memory freed in finally blocks, and an optional background
 * thread reports slot events through the handler and the SlotChanged event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    internal partial class Pkcs11Provider : ExpectSession
    {
        #region Function pointer type declarations

        /// <summary>
        /// Signatures for the library's native entry points. Each returns the PKCS#11 result code
        /// that CheckResult interprets, and handles, flags and lengths are passed as IntPtr.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int InitializeFunction(IntPtr initArgs);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotInfoFunction(IntPtr slotId, IntPtr slotInfo);

        /// <summary>
        /// PollSlotEvents calls this twice: first with a null list to learn the count, then with an
        /// array to fill. Count is updated in place by each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetSlotListFunction(bool tokenPresent, uint[] slotList, ref IntPtr count);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetTokenInfoFunction(IntPtr slotId, IntPtr info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FinalizeFunction(IntPtr reserved);

        /// <summary>
        /// The notify callback may be null, as Login passes it, and hSession receives the handle of
        /// the new session.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int OpenSessionFunction(IntPtr slotId, IntPtr flags,
            IntPtr pApplication, NotifyCallbackFunction notify, ref IntPtr hSession);

        // Notify function pointer
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NotifyCallbackFunction(uint hSession, uint evt, IntPtr pApplication);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CloseSessionFunction(IntPtr hSession);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WrapKeyFunction(IntPtr hSession, IntPtr mechanism, IntPtr hWrappingKey,
            IntPtr hkey, IntPtr wrappedKey, ref IntPtr wrappedKeyLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int UnwrapKeyFunction(IntPtr hSession, IntPtr mechanism, IntPtr hwrappingKey,
            IntPtr wrappedKey, IntPtr wrappedKeyLen, IntPtr template, IntPtr count, ref IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DestroyObjectFunction(IntPtr hSession, IntPtr hObject);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyPairFunction(IntPtr hSession, IntPtr mechanism, IntPtr pubKeyTemp,
            IntPtr pubKeyAttrCount, IntPtr privKeyTemp, IntPtr privKeyAttrCount,
            ref IntPtr pubKeyHandle, ref IntPtr privKeyHandle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyInitFunction(IntPtr hSession, IntPtr mechanism, IntPtr key);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptFunction(IntPtr hSession, byte[] data,
            IntPtr dataLen, IntPtr encryptedData, ref IntPtr encryptedDataLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptUpdateFunction(IntPtr hSession, byte[] part, IntPtr partLen,
            IntPtr encryptedPart, ref IntPtr encryptedPartLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptFunction(IntPtr hSession, byte[] encryptedData,
            IntPtr encryptedDataLen, IntPtr data, ref IntPtr dataLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptUpdateFunction(IntPtr hSession, byte[] encryptedPart, IntPtr encryptedPartLen,
            IntPtr part, ref IntPtr partLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DecryptInitFunction(IntPtr hSession, IntPtr mechanism, IntPtr key);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int VerifyFunction(IntPtr hSession, byte[] data, IntPtr dataLen,
            byte[] signature, IntPtr signatureLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignFunction(IntPtr hSession, byte[] data, IntPtr dataLen,
            IntPtr signature, ref IntPtr signatureLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SignInitFunction(IntPtr hSession, IntPtr mechanism, IntPtr key);

        /// <summary>
        /// template points to an attribute array whose entries give the type, value pointer and
        /// length for each attribute.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetAttributeFunction(IntPtr hSession, IntPtr hObject,
            IntPtr template, IntPtr count);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GenerateKeyFunction(IntPtr hSession, IntPtr mechanism, IntPtr template,
            IntPtr count, ref IntPtr hKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsFinalFunction(IntPtr hSession);

        /// <summary>
        /// hObjects receives up to maxObjectCount handles, and objectCount reports how many were
        /// written.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsFunction(IntPtr hSession, IntPtr[] hObjects,
            IntPtr maxObjectCount, ref IntPtr objectCount);

        /// <summary>
        /// pin is marshalled from a managed string. Login passes a null pin with zero length when
        /// no PIN is given.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LoginFunction(IntPtr hSession, IntPtr userType,
            string pin, IntPtr pinLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int LogoutFunction(IntPtr hSession);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int EncryptInitFunction(IntPtr hSession, IntPtr mechanism,
            IntPtr key);

        /// <summary>
        /// PollSlotEvents calls this with flag value 1 and treats ResultNoEvent as nothing to
        /// report. slotId receives the slot the event concerns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int WaitForSlotEventFunction(IntPtr flags, ref uint slotId, IntPtr pReserved);

        // PKCS11 constants
        private const int ResultOk = 0x00000000;
        /// <summary>
        /// Returned by the slot event wait when nothing is pending. PollSlotEvents then sleeps 200
        /// ms and tries again.
        /// </summary>
        private const int ResultNoEvent = 0x00000008;
        private const int ResultSignatureInvalid = 0x000000C0;
        private const int ResultSignatureLenRange = 0x000000C1;
        /// <summary>
        /// Login accepts this result as success, so a session whose user is already logged in does
        /// not raise an error.
        /// </summary>
        private const int ResultUserAlreadyLoggedIn = 0x00000100;
        private const int ResultAlreadyInitialized = 0x00000191;
        private const int SlotTokenPresent = 0x1;
        private const int SlotRemovableDevice = 0x2;
        private const int SlotHardware = 0x4;
        private const int SessionExclusive = 0x00000001;
        private const int SessionReadWrite = 0x00000002;
        private const int SessionSerial = 0x00000004;
        private const int TokenRng = 0x00000001;
        private const int TokenWriteProtected = 0x00000002;
        /// <summary>
        /// Login checks this bit in the slot's Identifier. When it is set, a login call is made
        /// even if no PIN was given.
        /// </summary>
        private const int TokenLoginRequired = 0x00000004;
        private const int TokenUserPinInitialized = 0x00000008;
        private const int TokenRestoreKeyNotNeeded = 0x00000020;
        private const int TokenClockOnToken = 0x00000040;
        /// <summary>
        /// When this bit is set, Login does not retry a PIN-less login that failed.
        /// </summary>
        private const int TokenProtectedAuthPath = 0x00000100;
        private const int TokenDualCrypto = 0x00000200;
        private const int TokenInitialized = 0x00000400;
        private const int TokenSecondaryAuth = 0x00000800;
        private const int TokenUserPinCountLow = 0x00010000;
        private const int TokenUserPinFinalTry = 0x00020000;
        private const int TokenUserPinLocked = 0x00040000;
        private const int TokenUserPinToBeChanged = 0x00080000;
        private const int TokenSoPinCountLow = 0x100000;
        private const int TokenSoPinFinalTry = 0x00200000;
        private const int TokenSoPinLocked = 0x00400000;
        private const int TokenSoPinToBeChanged = 0x00800000;
        private const int UserSecurityOfficer = 0x00000000;
        /// <summary>
        /// Equals the initial value of _userType, which is passed as the user type in every login
        /// call.
        /// </summary>
        private const int UserNormal = 0x00000001;
        private const int UserContextSpecific = 0x00000002;
        /// <summary>
        /// Object class values. They are written into search templates through ToNativeLongBytes so
        /// their width matches the native long.
        /// </summary>
        private const int ClassCertificate = 0x00000001;
        private const int ClassPublicKey = 0x00000002;
        private const int ClassPrivateKey = 0x00000003;
        private const int ClassSecretKey = 0x00000004;
        /// <summary>
        /// ReadPublicKeyPem builds PEM only for the RSA and EC key types. Any other type, DSA
        /// included, yields an empty string.
        /// </summary>
        private const int KeyTypeRsa = 0x00000000;
        private const int KeyTypeDsa = 0x00000001;
        private const int KeyTypeEc = 0x00000003;
        /// <summary>
        /// Attribute type codes. They are requested in GetAttributes format arrays and used in
        /// search templates.
        /// </summary>
        private const int AttrValue = 0x00000011;
        private const int AttrCertificateType = 0x00000080;
        private const int AttrKeyType = 0x00000100;
        private const int AttrSubject = 0x00000101;
        private const int AttrId = 0x00000102;
        private const int AttrSensitive = 0x00000104;
        private const int AttrEncrypt = 0x00000105;
        private const int AttrDecrypt = 0x00000106;
        private const int AttrWrap = 0x00000107;
        private const int AttrUnwrap = 0x00000108;
        private const int AttrVerify = 0x0000010A;
        private const int AttrModulus = 0x00000120;
        private const int AttrModulusBits = 0x00000121;
        private const int AttrPublicExponent = 0x00000122;
        private const int AttrValueLen = 0x00000161;
        private const int AttrExtractable = 0x00000162;
        private const int AttrEcParams = 0x00000180;
        private const int AttrEcPoint = 0x00000181;
        private const int AttrAlwaysAuthenticate = 0x00000202;

        public const int PublicCodeA0 = 0;
        public const int PublicCodeA1 = 1;
        public const int PublicCodeA3 = 3;
        private const int LoginResultOk = 0x00000000;
        public const int PublicCodeB1 = 0x00000001;
        public const int PublicCodeB2 = 0x00000002;
        public const int PublicCodeB3 = 0x00000003;
        public const int PublicCodeB4 = 0x00000004;
        public const int PublicCodeB5 = 0x00000005;
        public const int PublicCodeB6 = 0x00000006;
        public const int PublicCodeB7 = 0x00000007;
        public const int PublicCodeB8 = 0x00000008;
        public const int PublicCodeB13 = 0x0000000D;
        public const int PublicCodeB14 = 0x0000000E;
        public const int PublicCodeC64 = 0x00000040;
        public const int PublicCodeC65 = 0x00000041;
        public const int PublicCodeC66 = 0x00000042;
        public const int PublicCodeC67 = 0x00000043;
        public const int PublicCodeC68 = 0x00000044;
        public const int PublicCodeC69 = 0x00000045;
        public const int PublicCodeC70 = 0x00000046;
        public const int PublicCodeC71 = 0x00000047;
        public const int PublicCodeD257 = 0x00000101;
        public const int PublicCodeD258 = 0x00000102;
        public const int PublicCodeD273 = 0x00000111;
        public const int PublicCodeD289 = 0x00000121;
        public const int PublicCodeD290 = 0x00000122;
        public const int PublicCodeD306 = 0x00000132;
        public const int PublicCodeD307 = 0x00000133;
        public const int PublicCodeD4161 = 0x00001041;
        public const int PublicCodeD544 = 0x00000220;
        public const int PublicCodeD592 = 0x00000250;
        public const int PublicCodeD597 = 0x00000255;
        public const int PublicCodeD608 = 0x00000260;
        public const int PublicCodeD624 = 0x00000270;

        public const int PublicModeOne = 0x00000001;
        public const int PublicModeTwo = 0x00000002;
        public const int PublicModeThree = 0x00000003;
        public const int PublicModeFour = 0x00000004;
        public const int PublicModeFive = 0x00000005;

        private const int DefaultFlags = 0x00000000;
        /// <summary>
        /// Error code carried by every MailException that CheckResult throws.
        /// </summary>
        private const int ErrorCodePkcs11 = 0x00000384;

        public const int PublicZeroCode = 0x00000000;
        public const int PublicOneCode = 0x00000001;

        // Key kind names
        private const string KeyKindUnknown = "Unknown";
        /// <summary>
        /// Kind labels passed to NotifyKeyInfo. LoadCertificates reports secret keys with
        /// KeyKindSecret and certificate entries with KeyKindPublic.
        /// </summary>
        private const string KeyKindPublic = "PublicKey";
        private const string KeyKindPrivate = "PrivateKey";
        private const string KeyKindSecret = "SecretKey";

        public const int KindZero = 0;
        public const int KindOne = 1;

        public const int KindNone = 0;

        #endregion

        #region Function Delegates

        // Core PKCS#11 functions
        private InitializeFunction _initialize;
        /// <summary>
        /// Every native call in this class goes through one of these delegates. A call through a
        /// delegate that is still null throws NullReferenceException.
        /// </summary>
        private FinalizeFunction _finalize;
        private GetSlotListFunction _getSlotList;
        private GetSlotInfoFunction _getSlotInfo;
        private OpenSessionFunction _openSession;
        private CloseSessionFunction _closeSession;

        private LoginFunction _login;
        private LogoutFunction _logout;
        private FindObjectsInitFunction _findObjectsInit;

        private FindObjectsFunction _findObjects;
        private FindObjectsFinalFunction _findObjectsFinal;
        private GetAttributeFunction _getAttributeValue;

        private GetTokenInfoFunction _getTokenInfo;
        private DecryptInitFunction _decryptInit;
        private SignFunction _sign;
        private EncryptInitFunction _encryptInit;
        private VerifyFunction _verify;

        private VerifyInitFunction _verifyInit;
        private EncryptFunction _encrypt;
        private SignInitFunction _signInit;
        private DecryptFunction _decrypt;
        private EncryptUpdateFunction _encryptUpdate;
        private DecryptUpdateFunction _decryptUpdate;
        private GenerateKeyFunction _generateKey;
        private GenerateKeyPairFunction _generateKeyPair;
        private WrapKeyFunction _wrapKey;
        private UnwrapKeyFunction _unwrapKey;
        private DestroyObjectFunction _destroyObject;
        private WaitForSlotEventFunction _waitForSlotEvent;

        #endregion

        #region Fields
        /// <summary>
        /// Login returns early when this is set. Logout, DestroyObject and LoadCertificates throw
        /// when it is clear, and ResetState clears it.
        /// </summary>
        private bool _loggedIn = false;
        /// <summary>
        /// A non-null thread is what IsPolling reports as polling being on.
        /// </summary>
        private System.Threading.Thread _pollingThread;
        /// <summary>
        /// Set by SetPolling(false) so the polling loop ends once its current wait call returns.
        /// </summary>
        private bool _stopPolling = false;
        /// <summary>
        /// Selects the LoadCertificates strategy. 0 lists secret keys and certificates, 1 lists
        /// private keys and pairs each with a certificate, and any other value only clears the key
        /// list. Set through the ListMode option.
        /// </summary>
        private int _listMode = 0;
        /// <summary>
        /// Receives all notifications. It stays null when the constructor gets something that is
        /// not an IProtocolHandler, and then every Notify method does nothing.
        /// </summary>
        private IProtocolHandler _handler;

        // Public event
        public event EventHandler<StatusEventArgs> SlotChanged;

        private string _dllPath = "";
        /// <summary>
        /// Kept after a successful Login and handed to each new Certificate2 and to
        /// SecurityKeyData.Encode, so entries built later reuse the login PIN.
        /// </summary>
        private string _pin = "";

        private IntPtr _libraryHandle = IntPtr.Zero;
        /// <summary>
        /// Filled by the open-session call in Login and set back to zero by Logout.
        /// </summary>
        private IntPtr _session = IntPtr.Zero;
        /// <summary>
        /// InvalidSlot (-1) means no slot is chosen. Login refuses to run until SetSlotId stores a
        /// value of zero or more.
        /// </summary>
        private IntPtr _slotId = InvalidSlot;
        /// <summary>
        /// Value 1, equal to UserNormal.
        /// </summary>
        private IntPtr _userType = new IntPtr(1);

        private int _sessionFlags = 1;

        /// <summary>
        /// Key id, key length and algorithm parameter can be set through ProcessOptionAsync.
        /// CreateCertificateFromKey uses _keyId to find the matching half of a key pair.
        /// </summary>
        private byte[] _keyId = LicenseChecker.Empty;
        private int _keyLength = -1;
        private byte[] _algorithmParameter = LicenseChecker.Empty;
        private byte[] _publicKeyData = LicenseChecker.Empty;
        private byte[] _privateKeyData = LicenseChecker.Empty;
        /// <summary>
        /// -1 means no key is selected. The handle getters take an index into _keys.
        /// </summary>
        private int _currentKeyIndex = -1;

        // Collections
        private ObjectList _keys = new ObjectList();
        /// <summary>
        /// Devices found by RefreshSlotList. Login and LoadKeysForSlot match each device's Number
        /// against a slot id.
        /// </summary>
        private List<NetworkDevice> _slots = new List<NetworkDevice>();

        #endregion

        #region Constructor

        /// <summary>
        /// e becomes the handler only when it implements IProtocolHandler. o is passed to the
        /// ExpectSession base.
        /// </summary>
        public Pkcs11Provider(object e, object o) : base(o)
        {
            if (e is IProtocolHandler)
            {
                _handler = (IProtocolHandler)e;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Storing the path immediately calls LoadLibraryFunctions, so the library is bound again
        /// on every set, even a second set to the same path.
        /// </summary>
        public void SetDllPath(string e){
            _dllPath = e;
            LoadLibraryFunctions();
        }

        public string GetDllPath()
        {
            return _dllPath;
        }

        /// <summary>
        /// ResetState runs first, so a slot change clears the login flag, PIN, key list and option
        /// values before the new id is stored. Any negative id becomes InvalidSlot.
        /// </summary>
        public void SetSlotId(int e) {
            ResetState();
            _slotId = e < 0 ? InvalidSlot : new IntPtr(e);
        }

        /// <summary>
        /// Casts the native-width value back to int, so the InvalidSlot marker reads as -1.
        /// </summary>
        public int GetSlotId()
        {
            return (int)_slotId;
        }

        public void SetPublicKeyData(byte[] e)
        {
            _publicKeyData = e;
        }

        public byte[] GetPublicKeyData()
        {
            return _publicKeyData;
        }

        public byte[] GetPrivateKeyData()
        {
            return _privateKeyData;
        }

        public int GetCurrentKeyIndex()
        {
            return _currentKeyIndex;
        }

        public void SetCurrentKeyIndex(int e)
        {
            _currentKeyIndex = e;
        }

        public int GetSessionFlags()
        {
            return _sessionFlags;
        }

        public void SetSessionFlags(int e)
        {
            _sessionFlags = e;
        }

        public bool IsLoggedIn()
        {
            return _loggedIn;
        }

        internal void SetLoggedIn(bool e)
        {
            _loggedIn = e;
        }

        /// <summary>
        /// A request matching the current state returns at once. Turning polling on starts a
        /// background thread running PollSlotEvents. Turning it off sets the stop flag, waits for
        /// the thread to exit, then clears the flag so a later start runs again.
        /// </summary>
        public void SetPolling(bool e)
        {
            if (e == IsPolling())
            {
                return;
            }

            if (e)
            {
                _pollingThread = new System.Threading.Thread(PollSlotEvents);
                _pollingThread.IsBackground = true;
                _pollingThread.Start();
            }
            else
            {
                _stopPolling = true;
                _pollingThread.Join();
                _stopPolling = false;
                _pollingThread = null;
            }
        }

        public bool IsPolling()
        {
            return (object)_pollingThread != null;
        }

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<NetworkDevice> GetSlots()
        {
            return _slots;
        }
        public ObjectList GetKeys()
        {
            return _keys;
        }
        public void SetAlgorithmParameter(byte[] e)
        {
            _algorithmParameter = e;
        }
        public byte[] GetAlgorithmParameter()
        {
            return _algorithmParameter;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Each handled key works both ways. The flag form returns the current value as text, byte
        /// arrays in hex (KeyLength reports "-1" before it is set). The valued form parses the
        /// value, stores it and returns an empty string. Any other key is passed to the base class.
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry e)
        {
            if (e.KeyEquals("AlgorithmParameter"))
            {
                if (e.IsFlag())
                {
                    return StringUtil.ToHex(_algorithmParameter);
                }
                _algorithmParameter = StringUtil.FromHex(e.GetRawValue());
            }
            else if (e.KeyEquals("KeyId"))
            {
                if (e.IsFlag())
                {
                    return StringUtil.ToHex(_keyId);
                }
                _keyId = StringUtil.FromHex(e.GetRawValue());
            }
            else if (e.KeyEquals("KeyLength"))
            {
                if (e.IsFlag())
                {
                    return _keyLength + "";
                }
                _keyLength = e.GetInt();
            }
            else if (e.KeyEquals("ListMode"))
            {
                if (e.IsFlag())
                {
                    return _listMode + "";
                }
                _listMode = e.GetInt();
            }
            else
            {
                return await base.ProcessOptionAsync(e);
            }

            return "";
        }

        /// <summary>
        /// Returns at once when already logged in, even if e differs from the PIN used before.
        /// </summary>
        public void Login(string e)
        {
            EnsureDllPath();
            if (_loggedIn)
            {
                return;
            }

            if (_slotId == InvalidSlot)
            {
                throw new MailException(202, "Please set the slot id first");
            }

            // The slot list is loaded lazily, once, while it is still empty.
            if(_slots.Count == 0)
            {
                RefreshSlotList();
            }

            // Finds the device whose Number equals the chosen slot, so its flags can be read
            // below.
            NetworkDevice slot = null;
            for (int i = 0; i < _slots.Count; i++)
            {
                if (_slots[i].Number == (int)_slotId)
                {
                    slot = _slots[i];
                    break;
                }
            }

            if (slot == null)
            {
                throw new MailException(202, "The specified slot id is not found.");
            }

            // Opens the session with SessionReadWrite | SessionSerial (0x2 | 0x4 = 0x6) and no
            // notify callback. _session receives the handle.
            int retval = _openSession(_slotId, new IntPtr(SessionReadWrite | SessionSerial), IntPtr.Zero, null, ref _session);
            CheckResult(retval, "C_OpenSession");

            // A login call is made when the device's Identifier has TokenLoginRequired or a PIN
            // was given. Otherwise the session is used without logging in but is still marked as
            // logged in.
            if ((slot.Identifier & TokenLoginRequired) > 0 || !string.IsNullOrEmpty(e))
            {
                // With no PIN, the first attempt passes a null PIN and zero length. A second
                // attempt is made only when that fails and TokenProtectedAuthPath is not set.
                if (string.IsNullOrEmpty(e))
                {
                    retval = _login(_session, _userType, null, IntPtr.Zero);
                    if (retval != LoginResultOk && retval != ResultUserAlreadyLoggedIn)
                    {
                        if ((slot.Identifier & TokenProtectedAuthPath) <= 0)
                        {
                            retval = _login(_session, _userType, e, IntPtr.Zero);
                        }
                    }
                }
                else
                {
                    // The length passed is the string's character count.
                    retval = _login(_session, _userType, e, new IntPtr(e.Length));
                }

                // ResultUserAlreadyLoggedIn counts as success here. Any other nonzero code throws
                // through CheckResult.
                if (retval != LoginResultOk && retval != ResultUserAlreadyLoggedIn)
                {
                    CheckResult(retval, "C_Login");
                }
            }
            // The login state and the PIN are recorded only after every step above has succeeded.
            _loggedIn = true;
            _pin = e;
        }

        /// <summary>
        /// Requires a prior Login. The result 0x101, which CheckResult names
        /// CKR_USER_NOT_LOGGED_IN, is tolerated so the session still gets closed. ResetState also
        /// sets the slot back to InvalidSlot, so another Login needs SetSlotId again.
        /// </summary>
        public void Logout()
        {
            EnsureDllPath();
            if (!_loggedIn)
            {
                throw new MailException(202, "Please login first");
            }

            int retval = _logout(_session);
            if (retval != 0x101)
            {
                CheckResult(retval, "C_Logout");
            }
            retval = _closeSession(_session);
            CheckResult(retval, "C_CloseSession");
            _session = IntPtr.Zero;
            ResetState();
        }

        /// <summary>
        /// Requires a prior Login. Empties _keys and refills it according to _listMode.
        /// </summary>
        public void LoadCertificates()
        {
            EnsureDllPath();
            if (!_loggedIn)
            {
                throw new MailException(202, "Please login first.");
            }

            _keys.Clear();

            // Mode 0 runs two independent searches, one for secret keys and one for certificates.
            // Each search's template is freed in its own finally block.
            if (_listMode == 0)
            {
                Pkcs11Attribute[] query1 = null, query2 = null;
                try
                {
                    // First loop for query the secret key
                    query1 = new Pkcs11Attribute[] { CreateAttribute(0, ToNativeLongBytes(ClassSecretKey)), CreateAttribute(1, new byte[] { 1 }) };
                    // The template matches objects whose type 0 attribute holds the ClassSecretKey
                    // value and whose type 1 attribute is the single byte 1.
                    ulong[] keys1 = FindObjects(query1);
                    // Output entries follow the positions of this array: 1 is the key type, 2 the
                    // id, 3 the bytes turned into the name string, 4 the value.
                    int[] format1 = new int[] { 0, AttrKeyType, AttrId, 3, AttrValue };
                    for (int i = 0; i < keys1.Length; i++)
                    {
                        Pkcs11Attribute[] output = null;
                        try
                        {
                            output = GetAttributes(keys1[i], format1);
                            // Marshal.ReadInt32 reads only the first four bytes of the key type
                            // attribute.
                            int kch = Marshal.ReadInt32(output[1].ValuePtr);
                            byte[] kcritem = new byte[output[2].Length];
                            Marshal.Copy(output[2].ValuePtr, kcritem, 0, output[2].Length);
                            byte[] pritem = new byte[output[3].Length];
                            Marshal.Copy(output[3].ValuePtr, pritem, 0, output[3].Length);
                            // Math.Max leaves a zero-length array when the value is empty, and the
                            // copy is then skipped.
                            byte[] kaitem = new byte[Math.Max(output[4].Length, 0)];
                            if (kaitem.Length > 0)
                            {
                                Marshal.Copy(output[4].ValuePtr, kaitem, 0, kaitem.Length);
                            }
                            // Secret keys are only reported to the handler, with index -1. They
                            // are not added to _keys.
                            NotifyKeyInfo(kcritem, StringUtil.BytesToString(pritem), kaitem, KeyKindSecret, kch, -1);
                        }
                        finally
                        {
                            if (output != null)
                            {
                                FreeAttributes(output);
                            }
                        }
                    }
                }
                finally
                {
                    if (query1 != null)
                    {
                        FreeAttributes(query1);
                    }
                }

                // Second loop for query the certificates
                query2 = null;
                try
                {
                    var template = CreateAttribute(0, ToNativeLongBytes(ClassCertificate));
                    var value = CreateAttribute(1, new byte[] { 1 });
                    query2 = new Pkcs11Attribute[] { template, value };
                    ulong[] keys2 = FindObjects(query2);
                    // Output positions here: 1 certificate type, 2 id, 3 name bytes, 4 subject, 5
                    // value.
                    int[] format2 = new int[] { 0, AttrCertificateType, AttrId, 3, AttrSubject, AttrValue };
                    for (int i = 0; i < keys2.Length; i++)
                    {
                        Pkcs11Attribute[] output = null;
                        try
                        {
                            output = GetAttributes(keys2[i], format2);
                            // A certificate with no id, no name bytes and no subject is skipped.
                            // The finally block still frees its attributes.
                            if(output[2].Length <= 0 && output[3].Length <= 0 && output[4].Length <= 0)
                            {
                                continue;
                            }

                            int kch = Marshal.ReadInt32(output[1].ValuePtr);
                            byte[] kcritem = new byte[output[2].Length];
                            Marshal.Copy(output[2].ValuePtr, kcritem, 0, output[2].Length);
                            byte[] pritem = new byte[output[3].Length];
                            Marshal.Copy(output[3].ValuePtr, pritem, 0, output[3].Length);
                            string index = StringUtil.BytesToString(pritem);
                            byte[] vcochild = new byte[output[4].Length];
                            Marshal.Copy(output[4].ValuePtr, vcochild, 0, vcochild.Length);
                            byte[] value1 = new byte[output[5].Length];
                            Marshal.Copy(output[5].ValuePtr, value1, 0, value1.Length);
                            string key = StringUtil.BytesToString(StringUtil.ToPem(value1, "CERTIFICATE"));
                            // Looks for the private key that shares this certificate's id, subject
                            // and name. The handle is 0 when none is found and is stored as is.
                            ulong khPrivate = FindKeyByClass(kcritem, vcochild, pritem, true);
                            // Store properties for the entry. DestroyKeyObjects and the handle
                            // getters read the two handle entries back by these names.
                            Hashtable kci = new Hashtable();
                            NetworkHelpers.SyncSet(kci, "PKCS11_PUBLIC_KEY_PEM", key);
                            NetworkHelpers.SyncSet(kci, "PKCS11_CERT_NAME", index);
                            NetworkHelpers.SyncSet(kci, "PKCS11_KEY_ID", kcritem);
                            NetworkHelpers.SyncSet(kci, "PKCS11_CERT_SUBJECT", vcochild);
                            NetworkHelpers.SyncSet(kci, "PKCS11_PRIVATE_KEY_HANDLE", khPrivate);
                            NetworkHelpers.SyncSet(kci, "PKCS11_PUBLIC_KEY_HANDLE", keys2[i]);
                            // The serialized properties and the login PIN are passed to the new
                            // entry.
                            var item = new Certificate2(20, SerializeAttributes(kci), _pin, "*");
                            _keys.Add(item);
                            // The index given is the position of the entry just added to _keys.
                            NotifyKeyInfo(kcritem, index, StringUtil.EncodeLabel(key), KeyKindPublic, kch, _keys.Count - 1);
                        }
                        finally
                        {
                            if (output != null)
                            {
                                FreeAttributes(output);
                            }
                        }
                    }
                }
                finally
                {
                    if (query2 != null)
                    {
                        FreeAttributes(query2);
                    }
                }
            }
            else if (_listMode == 1)
            {
                Pkcs11Attribute[] query1 = null;
                // Built on first need and reused for every key in this call that has no
                // certificate on the token.
                Hashtable storeProperties = null;
                try
                {
                    query1 = new Pkcs11Attribute[] { CreateAttribute(0, ToNativeLongBytes(ClassPrivateKey)), CreateAttribute(1, new byte[] { 1 }) };
                    ulong[] keys1 = FindObjects(query1);
                    // Output positions: 1 id, 2 name bytes, 3 key type, 4 subject. format2 is the
                    // same without the subject.
                    int[] format1 = new int[] { 0, AttrId, 3, AttrKeyType, AttrSubject };
                    int[] format2 = new int[] { 0, AttrId, 3, AttrKeyType };
                    for (int i = 0; i < keys1.Length; i++)
                    {
                        Pkcs11Attribute[] output = null;
                        try
                        {
                            // If reading with the subject throws, the read is repeated without it,
                            // and output then has four entries instead of five.
                            try
                            {
                                output = GetAttributes(keys1[i], format1);
                            }
                            catch (Exception)
                            {
                                output = GetAttributes(keys1[i], format2);
                            }

                            // A key is skipped only when it has no id, no name bytes and no
                            // subject. The output.Length < 5 test covers the fallback format.
                            if (output[1].Length <= 0 && output[2].Length <= 0)
                            {
                                if(output.Length < 5 || output[4].Length <= 0)
                                {
                                    continue;
                                }
                            }

                            byte[] kcritem = new byte[output[1].Length];
                            Marshal.Copy(output[1].ValuePtr, kcritem, 0, output[1].Length);
                            byte[] pritem = new byte[output[2].Length];
                            Marshal.Copy(output[2].ValuePtr, pritem, 0, output[2].Length);
                            string index = StringUtil.BytesToString(pritem);
                            int tokenSecurity = -1;
                            // The key type is read only when exactly four bytes come back;
                            // otherwise -1 is passed on. With an 8-byte native long it therefore
                            // stays -1.
                            if (output[3].Length == 4)
                            {
                                tokenSecurity = Marshal.ReadInt32(output[3].ValuePtr);
                            }

                            byte[] vcochild = null;
                            if (output.Length > 4 && output[4].Length > 0)
                            {
                                vcochild = new byte[output[4].Length];
                                Marshal.Copy(output[4].ValuePtr, vcochild, 0, vcochild.Length);
                            }

                            string value1 = "";
                            int keyLength = 0;
                            // Looks for a certificate matching the key's id, subject and name. A
                            // result of 0 means none was found.
                            ulong certificateHandle = FindCertificateHandle(kcritem, vcochild, pritem);
                            if (certificateHandle != 0)
                            {
                                // Output is replaced by the certificate's attributes. Positions
                                // are now 0 certificate type, 1 id, 2 name bytes, 3 subject, 4
                                // value.
                                output = GetAttributes(certificateHandle, new int[]{AttrCertificateType, AttrId, 3,
                                    AttrSubject, AttrValue});
                                // A certificate without a value skips the whole key.
                                if (output[4].Length <= 0)
                                {
                                    continue;
                                }

                                // The first four bytes of the certificate type attribute become
                                // keyLength, which is passed to NotifyKeyInfo.
                                keyLength = Marshal.ReadInt32(output[0].ValuePtr);
                                // The certificate's name and subject replace the key's own when
                                // present.
                                if (output[2].Length > 0)
                                {
                                    pritem = new byte[output[2].Length];
                                    Marshal.Copy(output[2].ValuePtr, pritem, 0, output[2].Length);
                                    index = StringUtil.BytesToString(pritem);
                                }

                                if (output[3].Length > 0)
                                {
                                    vcochild = new byte[output[3].Length];
                                    Marshal.Copy(output[3].ValuePtr, vcochild, 0, vcochild.Length);
                                }
                                byte[] value2 = new byte[output[4].Length];
                                Marshal.Copy(output[4].ValuePtr, value2, 0, value2.Length);
                                value1 = StringUtil.BytesToString(StringUtil.ToPem(value2, "CERTIFICATE"));
                            }
                            else
                            {
                                if (storeProperties == null)
                                {
                                    storeProperties = new Hashtable();
                                    AddLibraryProperties(storeProperties);
                                }
                                
                                byte[] cert = null;
                                // The handler may supply DER certificate bytes through cert. Null
                                // or empty bytes skip the key.
                                NotifyKeyData(kcritem, index, vcochild, (int)tokenSecurity, storeProperties, ref cert);
                                if(cert == null || cert.Length == 0)
                                {
                                    continue;
                                }

                                value1 = StringUtil.BytesToString(StringUtil.ToPem(cert, "CERTIFICATE"));
                            }

                            // Same property set as mode 0, but the private handle is the key found
                            // here and the public handle is the certificate handle. That handle is
                            // 0 whenever the handler supplied the certificate.
                            Hashtable kci = new Hashtable();
                            NetworkHelpers.SyncSet(kci, "PKCS11_PUBLIC_KEY_PEM", value1);
                            NetworkHelpers.SyncSet(kci, "PKCS11_CERT_NAME", index);
                            NetworkHelpers.SyncSet(kci, "PKCS11_KEY_ID", kcritem);
                            NetworkHelpers.SyncSet(kci, "PKCS11_CERT_SUBJECT", vcochild);
                            NetworkHelpers.SyncSet(kci, "PKCS11_PRIVATE_KEY_HANDLE", keys1[i]);
                            NetworkHelpers.SyncSet(kci, "PKCS11_PUBLIC_KEY_HANDLE", certificateHandle);
                            var item = new Certificate2(20, SerializeAttributes(kci), _pin, "*");
                            _keys.Add(item);
                            NotifyKeyInfo(kcritem, index, StringUtil.EncodeLabel(value1), KeyKindPublic, keyLength, _keys.Count - 1);
                        }
                        finally
                        {
                            if (output != null)
                            {
                                FreeAttributes(output);
                            }
                        }
                    }
                }
                finally
                {
                    if (query1 != null)
                    {
                        FreeAttributes(query1);
                    }
                }
            }
        }

        /// <summary>
        /// Passes an empty slot string, which selects every slot.
        /// </summary>
        public void LoadAllKeys(string e, string o)
        {
            LoadKeysForSlot(e, "", o);
        }

        /// <summary>
        /// e is the library path, o the slot number as text (empty for all slots) and t the PIN.
        /// The library is unloaded and loaded again, the slot list refreshed, and each selected
        /// slot is logged into, listed and logged out. For example, o = "2" processes only the
        /// device whose Number is 2, while a non-numeric o makes int.Parse throw before any slot is
        /// tried.
        /// </summary>
        public void LoadKeysForSlot(string e, string o, string t)
        {
            UnloadLibrary();
            Exception exp = null;
            bool hasSucess = false;
            ObjectList certs = new ObjectList();
            SetDllPath(e);
            RefreshSlotList();

            int slotId = o.Length > 0 ? int.Parse(o) : -1;
            for(int i = 0; i < _slots.Count; i++)
            {
                if((o.Length > 0 && slotId != _slots[i].Number))
                {
                    continue;
                }

                try
                {
                    SetSlotId(_slots[i].Number);
                    Login(t);
                    // Success is recorded as soon as Login returns, so a listing failure later on
                    // that slot does not count as a total failure.
                    hasSucess = true;
                    LoadCertificates();
                    // Entries are copied out before Logout because Logout's ResetState empties
                    // _keys.
                    certs.AddRange(_keys);
                }
                catch(Exception ee)
                {
                    // Only the first error is kept.
                    if(exp == null)
                    {
                        exp = ee;
                    }
                }
                finally
                {
                    // Every slot that reached the logged-in state is logged out. Errors from that
                    // step are discarded so the loop can continue.
                    if (IsLoggedIn())
                    {
                        try
                        {
                            Logout();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

            // The first error is thrown only when no slot logged in at all. With no matching slots
            // and no errors, nothing is thrown and _keys ends empty.
            if(!hasSucess && exp != null)
            {
                throw exp;
            }

            // The combined entries from all slots replace the key list.
            _keys = certs;
        }

        /// <summary>
        /// AddLibraryProperties writes into the caller's table before encoding, so the Hashtable
        /// passed in is changed. The result is encoded with the current PIN.
        /// </summary>
        public string SerializeAttributes(Hashtable e)
        {
            AddLibraryProperties(e);
            var builder = new SecurityKeyData { Properties = e };
            return builder.Encode(_pin);
        }

        /// <summary>
        /// Only entries whose IsSpecialStoreType returns true are accepted. Their store properties
        /// and store name go to LoadCertificateFromStore.
        /// </summary>
        public void ImportCertificate(Certificate2 e)
        {
            if (!e.IsSpecialStoreType())
            {
                throw new MailException(202, "Cannot load a non-PKCS#11 certificate");
            }
            LoadCertificateFromStore(e.GetStoreProperties(), e.GetStoreName());
        }

        /// <summary>
        /// Destroys the token objects behind entry e, the public handle first and then the private
        /// one, skipping any that is 0. The entry itself stays in _keys.
        /// </summary>
        public void DestroyKeyObjects(int e)
        {
            if (e < 0 || e >= _keys.Count)
            {
                throw new MailException(202, "Invalid key index");
            }

            Certificate2 cert = (Certificate2)_keys.ItemAt(e);
            // The unboxing cast needs the property to hold a ulong, which is how LoadCertificates
            // and CreateCertificateFromKey store it.
            ulong hPublic = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PUBLIC_KEY_HANDLE");
            if(hPublic > 0)
            {
                DestroyObject((long)hPublic);
            }
            ulong hPrivate = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (hPrivate > 0)
            {
                DestroyObject((long)hPrivate);
            }
        }

        /// <summary>
        /// Destroys only the public handle. In mode 0 that handle is the certificate object.
        /// </summary>
        public void DestroyCertificateObject(int e)
        {
            if (e < 0 || e >= _keys.Count)
            {
                throw new MailException(202, "Invalid certificate index");
            }

            Certificate2 cert = (Certificate2)_keys.ItemAt(e);
            ulong hPublic = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PUBLIC_KEY_HANDLE");
            if (hPublic > 0)
            {
                DestroyObject((long)hPublic);
            }
        }

        /// <summary>
        /// Requires a DLL path and a login. The handle is passed to the native call as a
        /// pointer-sized value.
        /// </summary>
        private void DestroyObject(long e) {
            EnsureDllPath();
            if (!_loggedIn)
            {
                throw new MailException(202, "Please login first.");
            }
            int retval = _destroyObject(_session, new IntPtr(e));
            CheckResult(retval, "C_DesktopObject");
        }

        /// <summary>
        /// Forwards to the handler when one is set and does nothing else.
        /// </summary>
        public virtual void NotifyKeyLoaded(int e, string o, string t, bool r, string s, string n, string m)
        {
            if (_handler != null)
            {
                _handler.NotifyCredentials(e, o, t, r, s, n, m);
            }
        }

        /// <summary>
        /// e is the slot id and o is 0 when a token is present in the slot. The handler is told
        /// first, then SlotChanged fires with Progress set to the slot id and IsCompleted true for
        /// a present token. When polling raises it, this runs on the polling thread.
        /// </summary>
        public virtual void OnSlotChanged(int e, int o)
        {
            if (_handler != null)
            {
                _handler.SetTimeout(e, o);
            }

            if ((object)SlotChanged != null)
            {
                var u = new StatusEventArgs();
                u.Progress = e;
                u.IsCompleted = (o == 0);
                SlotChanged(this, u);
            }
        }

        /// <summary>
        /// Forwards synchronously. The method awaits nothing and ignores t.
        /// </summary>
        public override async Task NotifyStateChangedAsync(int e, string o, CancellationToken t)
        {
            if (_handler != null)
            {
                _handler.NotifyStatus(e, o);
            }
        }

        /// <summary>
        /// Forwards key details to the handler's ProcessFrame. The last argument is the _keys
        /// index, or -1 for entries not added.
        /// </summary>
        public virtual void NotifyKeyInfo(byte[] e, string o, byte[] t, string m, int j, int k)
        {
            if (_handler != null)
            {
                _handler.ProcessFrame(e, o, t, m, j, k);
            }
        }

        /// <summary>
        /// Lets the handler supply certificate bytes through v. Without a handler, v is left
        /// unchanged.
        /// </summary>
        public virtual void NotifyKeyData(byte[] e, string o, byte[] t, int j, Hashtable k, ref byte[] v)
        {
            if (_handler != null)
            {
                _handler.TransformPayload(e, o, t, j, k, ref v);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Unloads the native library when e is true; false does nothing.
        /// </summary>
        public override void OnGuiAvailable(bool e)
        {
            if (e)
            {
                UnloadLibrary();
            }
        }
        
        /// <summary>
        /// Runs on the background thread and checks _stopPolling once per loop. ResultNoEvent leads
        /// to a 200 ms sleep, while any other non-OK result loops again at once.
        /// </summary>
        private void PollSlotEvents()
        {
            uint evt = 0;
            while (!_stopPolling)
            {
                int retval = _waitForSlotEvent(new IntPtr(1), ref evt, System.IntPtr.Zero);
                if(retval == ResultNoEvent)
                {
                    System.Threading.Thread.Sleep(200);
                }
                else if(retval == ResultOk)
                {
                    IntPtr count = IntPtr.Zero;
                    // The first call only asks for the number of all slots. The second fills the
                    // array with the slots that have a token and updates count, and the array
                    // sized for all slots leaves room for that subset.
                    _getSlotList(false, null, ref count);
                    if (count != System.IntPtr.Zero)
                    {
                        uint[] slotIds = new uint[(int)count];
                        _getSlotList(true, slotIds, ref count);
                        bool present = false;
                        // present tells whether the event's slot is among the slots with a token.
                        // 0 is reported when it is present and 1 when it is absent.
                        for (int i = 0; i < (int)count; i++)
                        {
                            if (slotIds[i] == evt)
                            {
                                present = true;
                                break;
                            }
                        }

                        OnSlotChanged((int)evt, present ? 0 : 1);
                    }
                }
            }
        }

        /// <summary>
        /// Thin wrappers over NativeLibrary. Load and GetExport throw when the file or the export
        /// cannot be found.
        /// </summary>
        private IntPtr LoadNativeLibrary(string e)
        {
            return System.Runtime.InteropServices.NativeLibrary.Load(e);
        }

        private IntPtr GetNativeExport(IntPtr e, string o)
        {
            return System.Runtime.InteropServices.NativeLibrary.GetExport(e, o);
        }

        private void FreeNativeLibrary(IntPtr e)
        {
            System.Runtime.InteropServices.NativeLibrary.Free(e);
        }

        /// <summary>
        /// Guard at the start of each token method. An empty path means no library was chosen.
        /// </summary>
        private void EnsureDllPath()
        {
            if (StringUtil.IsNullOrEmpty(_dllPath))
            {
                throw new MailException(202, "Please set DllPath first.");
            }
        }

        /// <summary>
        /// Returns only for ResultOk. Every other code throws a MailException with ErrorCodePkcs11
        /// and a message naming the function given in o and the PKCS#11 code. A code without a
        /// case, such as 0x80000001, prints as CKR_VENDOR_DEFINED(0x80000001), because X8 pads to
        /// eight hex digits and shows a negative int as its two's complement.
        /// </summary>
        private void CheckResult(int e, string o)
        {
            string n = "Failed to call function " + o + ": ";
            switch (e)
            {
                case ResultOk:
                    return;
                case 0x01:
                    n += "CKR_CANCEL(0x00000001)";
                    break;
                case 0x02:
                    n += "CKR_HOST_MEMORY(0x00000002)";
                    break;
                case 0x03:
                    n += "CKR_SLOT_ID_INVALID(0x00000003)";
                    break;
                case 0x05:
                    n += "CKR_GENERAL_ERROR(0x00000005)";
                    break;
                case 0x06:
                    n += "CKR_FUNCTION_FAILED(0x00000006)";
                    break;
                case 0x07:
                    n += "CKR_ARGUMENTS_BAD(0x00000007)";
                    break;
                case 0x08:
                    n += "CKR_NO_EVENT(0x00000008)";
                    break;
                case 0x09:
                    n += "CKR_NEED_TO_CREATE_THREADS(0x00000009)";
                    break;
                case 0x0A:
                    n += "CKR_CANT_LOCK(0x0000000A)";
                    break;
                case 0x10:
                    n += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)";
                    break;
                case 0x11:
                    n += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)";
                    break;
                case 0x12:
                    n += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)";
                    break;
                case 0x13:
                    n += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)";
                    break;
                case 0x20:
                    n += "CKR_DATA_INVALID(0x00000020)";
                    break;
                case 0x21:
                    n += "CKR_DATA_LEN_RANGE(0x00000021)";
                    break;
                case 0x30:
                    n += "CKR_DEVICE_ERROR(0x00000030)";
                    break;
                case 0x31:
                    n += "CKR_DEVICE_MEMORY(0x00000031)";
                    break;
                case 0x32:
                    n += "CKR_DEVICE_REMOVED(0x00000032)";
                    break;
                case 0x40:
                    n += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)";
                    break;
                case 0x41:
                    n += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)";
                    break;
                case 0x50:
                    n += "CKR_FUNCTION_CANCELED(0x00000050)";
                    break;
                case 0x51:
                    n += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)";
                    break;
                case 0x54:
                    n += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)";
                    break;
                case 0x60:
                    n += "CKR_KEY_HANDLE_INVALID(0x00000060)";
                    break;
                case 0x62:
                    n += "CKR_KEY_SIZE_RANGE(0x00000062)";
                    break;
                case 0x63:
                    n += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)";
                    break;
                case 0x64:
                    n += "CKR_KEY_NOT_NEEDED(0x00000064)";
                    break;
                case 0x65:
                    n += "CKR_KEY_CHANGED(0x00000065)";
                    break;
                case 0x66:
                    n += "CKR_KEY_NEEDED(0x00000066)";
                    break;
                case 0x67:
                    n += "CKR_KEY_INDIGESTIBLE(0x00000067)";
                    break;
                case 0x68:
                    n += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)";
                    break;
                case 0x69:
                    n += "CKR_KEY_NOT_WRAPPABLE(0x00000069)";
                    break;
                case 0x6A:
                    n += "CKR_KEY_UNEXTRACTABLE(0x0000006A)";
                    break;
                case 0x70:
                    n += "CKR_MECHANISM_INVALID(0x00000070)";
                    break;
                case 0x71:
                    n += "CKR_MECHANISM_PARAM_INVALID(0x00000071)";
                    break;
                case 0x82:
                    n += "CKR_OBJECT_HANDLE_INVALID(0x00000082)";
                    break;
                case 0x90:
                    n += "CKR_OPERATION_ACTIVE(0x00000090)";
                    break;
                case 0x91:
                    n += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)";
                    break;
                case 0xA0:
                    n += "CKR_PIN_INCORRECT(0x000000A0)";
                    break;
                case 0xA1:
                    n += "CKR_PIN_INVALID(0x000000A1)";
                    break;
                case 0xA2:
                    n += "CKR_PIN_LEN_RANGE(0x000000A2)";
                    break;
                case 0xA3:
                    n += "CKR_PIN_EXPIRED(0x000000A3)";
                    break;
                case 0xA4:
                    n += "CKR_PIN_LOCKED(0x000000A4)";
                    break;
                case 0xB0:
                    n += "CKR_SESSION_CLOSED(0x000000B0)";
                    break;
                case 0xB1:
                    n += "CKR_SESSION_COUNT(0x000000B1)";
                    break;
                case 0xB3:
                    n += "CKR_SESSION_HANDLE_INVALID(0x000000B3)";
                    break;
                case 0xB4:
                    n += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)";
                    break;
                case 0xB5:
                    n += "CKR_SESSION_READ_ONLY(0x000000B5)";
                    break;
                case 0xB6:
                    n += "CKR_SESSION_EXISTS(0x000000B6)";
                    break;
                case 0xB7:
                    n += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)";
                    break;
                case 0xB8:
                    n += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)";
                    break;
                case ResultSignatureInvalid:
                    n += "CKR_SIGNATURE_INVALID(0x000000C0)";
                    break;
                case ResultSignatureLenRange:
                    n += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)";
                    break;
                case 0xD0:
                    n += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)";
                    break;
                case 0xD1:
                    n += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)";
                    break;
                case 0xE0:
                    n += "CKR_TOKEN_NOT_PRESENT(0x000000E0)";
                    break;
                case 0xE1:
                    n += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)";
                    break;
                case 0xE2:
                    n += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)";
                    break;
                case 0xF0:
                    n += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)";
                    break;
                case 0xF1:
                    n += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)";
                    break;
                case 0xF2:
                    n += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)";
                    break;
                case ResultUserAlreadyLoggedIn:
                    n += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)";
                    break;
                case 0x101:
                    n += "CKR_USER_NOT_LOGGED_IN(0x00000101)";
                    break;
                case 0x102:
                    n += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)";
                    break;
                case 0x103:
                    n += "CKR_USER_TYPE_INVALID(0x00000103)";
                    break;
                case 0x104:
                    n += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)";
                    break;
                case 0x105:
                    n += "CKR_USER_TOO_MANY_TYPES(0x00000105)";
                    break;
                case 0x110:
                    n += "CKR_WRAPPED_KEY_INVALID(0x00000110)";
                    break;
                case 0x112:
                    n += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)";
                    break;
                case 0x113:
                    n += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)";
                    break;
                case 0x114:
                    n += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)";
                    break;
                case 0x115:
                    n += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)";
                    break;
                case 0x120:
                    n += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)";
                    break;
                case 0x121:
                    n += "CKR_RANDOM_NO_RNG(0x00000121)";
                    break;
                case 0x130:
                    n += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)";
                    break;
                case 0x150:
                    n += "CKR_BUFFER_TOO_SMALL(0x00000150)";
                    break;
                case 0x160:
                    n += "CKR_SAVED_STATE_INVALID(0x00000160)";
                    break;
                case 0x170:
                    n += "CKR_INFORMATION_SENSITIVE(0x00000170)";
                    break;
                case 0x180:
                    n += "CKR_STATE_UNSAVEABLE(0x00000180)";
                    break;
                case 0x190:
                    n += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)";
                    break;
                case ResultAlreadyInitialized:
                    n += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)";
                    break;
                case 0x1A0:
                    n += "CKR_MUTEX_BAD(0x000001A0)";
                    break;
                case 0x1A1:
                    n += "CKR_MUTEX_NOT_LOCKED(0x000001A1)";
                    break;
                case 0x1B0:
                    n += "CKR_NEW_PIN_MODE(0x000001B0)";
                    break;
                case 0x1B1:
                    n += "CKR_NEXT_OTP(0x000001B1)";
                    break;
                case 0x200:
                    n += "CKR_FUNCTION_REJECTED(0x00000200)";
                    break;
                default:
                    n += "CKR_VENDOR_DEFINED(0x" + e.ToString("X8") + ")";
                    break;
            }
            // Reached by every non-OK code, known or not.
            throw new MailException(ErrorCodePkcs11, n);
        }

        /// <summary>
        /// Clears the PIN, login flag, key selection, slot id, session flags, option values and key
        /// data, and empties _keys. The session handle, library, DLL path, list mode and polling
        /// thread are left as they are.
        /// </summary>
        private void ResetState()
        {
            _pin = "";
            _loggedIn = false;
            _currentKeyIndex = -1;
            _slotId = InvalidSlot;
            _sessionFlags = 1;
            _keyId = LicenseChecker.Empty;
            _keyLength = -1;
            _algorithmParameter = LicenseChecker.Empty;
            _publicKeyData = LicenseChecker.Empty;
            _privateKeyData = LicenseChecker.Empty;
            _keys.Clear();
        }

        /// <summary>
        /// Copies o into AllocHGlobal memory and records its length; a null or empty o gives length
        /// 0 and a zero pointer. The memory lives until the attribute is passed to FreeAttributes,
        /// which the callers here do in finally blocks.
        /// </summary>
        private Pkcs11Attribute CreateAttribute(int e, byte[] o)
        {
            Pkcs11Attribute ret = new Pkcs11Attribute();
            ret.Type = e;
            if (o != null && o.Length > 0)
            {
                ret.Length = o.Length;
                ret.ValuePtr = Marshal.AllocHGlobal(o.Length);
                Marshal.Copy(o, 0, ret.ValuePtr, o.Length);
            }
            else
            {
                ret.Length = 0;
                ret.ValuePtr = IntPtr.Zero;
            }
            return ret;
        }

        /// <summary>
        /// Lays the structures out back to back in one AllocHGlobal block. With Pack = 1 each entry
        /// is two CLongs plus a pointer: 24 bytes where C long is 8 bytes in a 64-bit process, 16
        /// bytes where it is 4. Three attributes therefore take 72 or 48 bytes.
        /// </summary>
        private IntPtr ToNativeArray(Pkcs11Attribute[] e)
        {
            IntPtr ret = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Pkcs11Attribute)) * e.Length);
            long v = ret.ToInt64();
            for (int i = 0; i < e.Length; i++)
            {
                IntPtr tt = new IntPtr(v + i * Marshal.SizeOf(typeof(Pkcs11Attribute)));
                // fDeleteOld is false because the block is fresh and holds nothing to release.
                Marshal.StructureToPtr(e[i], tt, false);
            }
            return ret;
        }

        /// <summary>
        /// Reads o structures back from a native array at the same stride. Their ValuePtr fields
        /// still point into native memory.
        /// </summary>
        private Pkcs11Attribute[] FromNativeArray(IntPtr e, int o)
        {
            Pkcs11Attribute[] ret = new Pkcs11Attribute[o];
            long vv = e.ToInt64();
            for (int i = 0; i < o; i++)
            {
                var t = new IntPtr(vv + i * Marshal.SizeOf(typeof(Pkcs11Attribute)));
                ret[i] = (Pkcs11Attribute)Marshal.PtrToStructure(t, typeof(Pkcs11Attribute));
            }
            return ret;
        }

        /// <summary>
        /// Same copy rule as CreateAttribute: a non-empty parameter goes into AllocHGlobal memory,
        /// which the holder of the mechanism has to release.
        /// </summary>
        private Pkcs11Mechanism CreateMechanism(int e, byte[] o)
        {
            Pkcs11Mechanism ret = new Pkcs11Mechanism();
            ret.Mechanism = e;
            if (o != null && o.Length > 0)
            {
                ret.Parameter = Marshal.AllocHGlobal(o.Length);
                Marshal.Copy(o, 0, ret.Parameter, o.Length);
                ret.ParameterLength = o.Length;
            }
            else
            {
                ret.Parameter = IntPtr.Zero;
                ret.ParameterLength = 0;
            }
            return ret;
        }

        /// <summary>
        /// Returns the value of the first certificate whose id equals e, as PEM. Returns an empty
        /// string when nothing matches, and ignores any further matches.
        /// </summary>
        private string FindCertificatePem(byte[] e)
        {
            string s = "";
            Pkcs11Attribute[] querys = null;
            try
            {
                var classAttr = CreateAttribute(0, ToNativeLongBytes(ClassCertificate));
                var tokenAttr = CreateAttribute(1, new byte[] { 1 });
                var idAttr = CreateAttribute(AttrId, e);
                querys = new Pkcs11Attribute[]{classAttr, tokenAttr,
                    idAttr};
                ulong[] handles = FindObjects(querys);
                if (handles.Length > 0)
                {
                    int[] format = new int[] { AttrValue };
                    Pkcs11Attribute[] output = null;
                    try
                    {
                        output = GetAttributes(handles[0], format);
                        byte[] certChain = new byte[output[0].Length];
                        Marshal.Copy(output[0].ValuePtr, certChain, 0, certChain.Length);
                        return StringUtil.BytesToString(StringUtil.ToPem(certChain, "CERTIFICATE"));
                    }
                    finally
                    {
                        if(output != null)
                        {
                            FreeAttributes(output);
                        }
                    }
                }
            }
            finally
            {
                if(querys != null)
                {
                    FreeAttributes(querys);
                }
            }
            return s;
        }

        /// <summary>
        /// A result of 0 from FindKeyById means there is no public key with that id. Passing -1
        /// makes ReadPublicKeyPem read the key type itself.
        /// </summary>
        private string FindPublicKeyPem(byte[] e)
        {
            var key = FindKeyById(e, false);
            if(key == 0)
            {
                return "";
            }

            return ReadPublicKeyPem(key, -1);
        }

        /// <summary>
        /// o true searches private keys and false searches public keys. Returns the first matching
        /// handle, or 0.
        /// </summary>
        private ulong FindKeyById(byte[] e, bool o)
        {
            Pkcs11Attribute[] query = null;
            try
            {
                var classAttr = CreateAttribute(0, ToNativeLongBytes(o == true ? ClassPrivateKey : ClassPublicKey));
                var tokenAttr = CreateAttribute(1, new byte[] { 1 });
                var idAttr = CreateAttribute(AttrId, e);
                query = new Pkcs11Attribute[]{classAttr, tokenAttr,
                    idAttr};
                ulong[] items = FindObjects(query);
                return (ulong)(items.Length == 0 ? 0 : (long)items[0]);
            }
            finally
            {
                if(query != null)
                {
                    FreeAttributes(query);
                }
            }
        }

        /// <summary>
        /// e is the id, o the subject and t the name bytes, in the order LoadCertificates passes
        /// them. r selects the private key class over the public one.
        /// </summary>
        private ulong FindKeyByClass(byte[] e, byte[] o, byte[] t, bool r)
        {
            byte[] keyClass = ToNativeLongBytes(r == true ? ClassPrivateKey : ClassPublicKey);
            return FindKey(keyClass, e, o, t);
        }

        /// <summary>
        /// Fills r[0] with the public handle and r[1] with the private one. Arrays not of length 2
        /// are left untouched.
        /// </summary>
        void FindKeyPair(byte[] e, byte[] o, byte[] t, ulong[] r)
        {
            if(r == null || r.Length != 2)
            {
                return;
            }

            r[0] = FindKeyByClass(e, o, t, false);
            r[1] = FindKeyByClass(e, o, t, true);
        }

        /// <summary>
        /// Same search as FindKeyByClass, but for the certificate class.
        /// </summary>
        private ulong FindCertificateHandle(byte[] e, byte[] o, byte[] t)
        {
            byte[] certificateClass = ToNativeLongBytes(ClassCertificate);
            return FindKey(certificateClass, e, o, t);
        }

        /// <summary>
        /// o is a key type, or negative to read the type from the object. RSA keys become PKCS#8
        /// PEM from modulus and exponent after TrimRsaParameters, EC keys from curve and point, and
        /// any other type returns an empty string.
        /// </summary>
        private string ReadPublicKeyPem(ulong e, int o)
        {
            int[] attributes = null;
            Pkcs11Attribute[] keyTypeAttrs = null;
            if (o < 0)
            {
                attributes = new int[]{
                    AttrKeyType
                };
                try
                {
                    keyTypeAttrs = GetAttributes(e, attributes);
                    // Only the first four bytes of the key type are read.
                    o = Marshal.ReadInt32(keyTypeAttrs[0].ValuePtr);
                }
                finally
                {
                    if(keyTypeAttrs != null)
                    {
                        FreeAttributes(keyTypeAttrs);
                    }
                }
            }

            Pkcs11Attribute[] rsaAttrs = null;
            if (o == KeyTypeRsa)
            {
                attributes = new int[]{AttrModulus,
                    AttrPublicExponent
                };
                try
                {
                    rsaAttrs = GetAttributes(e, attributes);
                    RSAParameters rSAParameters = new RSAParameters();
                    rSAParameters.Modulus = new byte[rsaAttrs[0].Length];
                    Marshal.Copy(rsaAttrs[0].ValuePtr, rSAParameters.Modulus, 0, rSAParameters.Modulus.Length);
                    rSAParameters.Exponent = new byte[rsaAttrs[1].Length];
                    Marshal.Copy(rsaAttrs[1].ValuePtr, rSAParameters.Exponent, 0, rSAParameters.Exponent.Length);
                    ByteUtils.TrimRsaParameters(ref rSAParameters);
                    return CertificateHelper.RsaToPkcs8Pem(rSAParameters);
                }
                finally
                {
                    if(rsaAttrs != null)
                    {
                        FreeAttributes(rsaAttrs);
                    }
                }
            }
            else if (o == KeyTypeEc)
            {
                attributes = new int[] { AttrEcParams, AttrEcPoint};
                Pkcs11Attribute[] ecAttrs = null;
                AlgorithmParameters parameters = new AlgorithmParameters();
                try
                {
                    ecAttrs = GetAttributes(e, attributes);
                    byte[] data = new byte[ecAttrs[0].Length];
                    Marshal.Copy(ecAttrs[0].ValuePtr, data, 0, data.Length);
                    Asn1Node node = new Asn1Node(data);
                    node.ReadNext();
                    // A tag of 0x30, a DER SEQUENCE, means explicit curve parameters, which are
                    // matched to a named curve. Otherwise the parameters are read as a curve
                    // object identifier.
                    if (node.GetTag() == 0x30)
                    {
                        EcCurve curve = CertificateHelper.ReadEcPublicKey(node.GetContent());
                        parameters.CurveName = CurveNames.GetName(curve);
                    }
                    else
                    {
                        parameters.SetCurveOid(node.GetObjectId());
                    }

                    data = new byte[ecAttrs[1].Length];
                    Marshal.Copy(ecAttrs[1].ValuePtr, data, 0, data.Length);
                    // The point attribute is itself DER-wrapped, and its content is the raw point
                    // handed to SetPublicPoint.
                    node = new Asn1Node(data);
                    node.ReadNext();
                    parameters.SetPublicPoint(node.GetContent());
                    return CertificateHelper.EcToPkcs8Pem(parameters, true);
                }
                finally
                {
                    if(ecAttrs != null)
                    {
                        FreeAttributes(ecAttrs);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Reads the object's class from attribute type 0, taking eight bytes when more than four
        /// come back. Secret keys give a default Certificate2, public or private keys give a PEM
        /// entry, and any other class gives null.
        /// </summary>
        private Certificate2 CreateCertificateFromKey(ulong e)
        {
            Pkcs11Attribute[] classAttrs = GetAttributes(e, new int[1]);
            int type = classAttrs[0].Length > 4 ? (int)Marshal.ReadInt64(classAttrs[0].ValuePtr) :
                Marshal.ReadInt32(classAttrs[0].ValuePtr);
            FreeAttributes(classAttrs);
            var cert = new Certificate2();
            Pkcs11Attribute[] items = null;
            if (type == ClassSecretKey)
            {
                byte[] value = null;
                try
                {
                    items = GetAttributes(e, new int[]{AttrKeyType, AttrValue});
                    int keyType = items[0].Length <= 4 ? Marshal.ReadInt32(items[0].ValuePtr) :
                        (int)Marshal.ReadInt64(items[0].ValuePtr);
                    value = new byte[items[1].Length];
                    Marshal.Copy(items[1].ValuePtr, value, 0, value.Length);
                }
                finally
                {
                    if (items != null)
                    {
                        FreeAttributes(items);
                    }
                }

                return cert;
            }
            else if (type == ClassPrivateKey || type == ClassPublicKey)
            {
                RSAParameters rsa = new RSAParameters();
                try
                {
                    // Both key classes are read as an RSA modulus and exponent.
                    items = GetAttributes(e, new int[]{AttrModulus, AttrPublicExponent});
                    rsa.Modulus = new byte[items[0].Length];
                    Marshal.Copy(items[0].ValuePtr, rsa.Modulus, 0, rsa.Modulus.Length);
                    rsa.Exponent = new byte[items[1].Length];
                    Marshal.Copy(items[1].ValuePtr, rsa.Exponent, 0, rsa.Exponent.Length);
                    ByteUtils.TrimRsaParameters(ref rsa);
                }
                finally
                {
                    if (items != null)
                    {
                        FreeAttributes(items);
                    }
                }

                Hashtable properties = new Hashtable();
                NetworkHelpers.SyncSet(properties, "PKCS11_PUBLIC_KEY_PEM", CertificateHelper.RsaToPkcs8Pem(rsa));
                NetworkHelpers.SyncSet(properties, "PKCS11_CERT_NAME", "");
                NetworkHelpers.SyncSet(properties, "PKCS11_KEY_ID", _keyId);
                NetworkHelpers.SyncSet(properties, "PKCS11_CERT_SUBJECT", LicenseChecker.Empty);
                // The handle of the other half of the pair is looked up by _keyId, and is 0 when
                // there is no match.
                NetworkHelpers.SyncSet(properties, "PKCS11_PRIVATE_KEY_HANDLE", type == ClassPrivateKey ? e : FindKeyById(_keyId, true));
                NetworkHelpers.SyncSet(properties, "PKCS11_PUBLIC_KEY_HANDLE", type == ClassPublicKey ? e : FindKeyById(_keyId, false));
                return new Certificate2(20, SerializeAttributes(properties), _pin, "*");
            }

            return null;
        }

        /// <summary>
        /// Prefers a certificate with id e and falls back to a public key with that id. A null or
        /// empty id returns an empty string without searching.
        /// </summary>
        private string GetPublicPemById(byte[] e)
        {
            if(e == null || e.Length == 0)
            {
                return "";
            }

            string cert = FindCertificatePem(e);
            if (!StringUtil.IsNullOrEmpty(cert))
            {
                return cert;
            }

            return FindPublicKeyPem(e);
        }

        /// <summary>
        /// Like FindKeyPair but matches by id only: o[0] gets the public handle and o[1] the
        /// private one.
        /// </summary>
        private void FindKeyPairById(byte[] e, ulong[] o)
        {
            if (o == null || o.Length != 2)
            {
                return;
            }

            o[0] = FindKeyById(e, false);
            o[1] = FindKeyById(e, true);
        }

        /// <summary>
        /// Throws when e is past the end of _keys or when the entry's private key handle is 0.
        /// </summary>
        private ulong GetPrivateKeyHandle(int e)
        {
            if (e >= _keys.GetCount())
            {
                throw new MailException(202, "CurrentKey is out of the Certificate's boundary");
            }

            var cert = (Certificate2)_keys.ItemAt(e);
            ulong retval = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
            if (retval == 0)
            {
                throw new MailException(202, "No private key is available for the current key");
            }
            return retval;
        }

        /// <summary>
        /// Throws when e is past the end of _keys or when the entry's public key handle is 0.
        /// </summary>
        private ulong GetPublicKeyHandle(int e)
        {
            if (e >= _keys.GetCount())
            {
                throw new MailException(202, "CurrentKey is out of the Certificate's boundary");
            }

            var cert = (Certificate2)_keys.ItemAt(e);
            ulong retval = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PUBLIC_KEY_HANDLE");
            if (retval == 0)
            {
                throw new MailException(202, "No public key is available for the current key");
            }
            return retval;
        }

        /// <summary>
        /// Prefers the private handle and falls back to the public one, which may be 0. Unlike the
        /// two getters above, this one also rejects negative indexes.
        /// </summary>
        private ulong GetKeyHandle(int e)
        {
            if (e < 0 || e >= _keys.GetCount())
            {
                throw new MailException(202, "CurrentKey is out of the Certificate's boundary");
            }

            var cert = (Certificate2)_keys.ItemAt(e);
            ulong retval = (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PRIVATE_KEY_HANDLE");
            if(retval > 0)
            {
                return retval;
            }

            return (ulong)NetworkHelpers.SyncGet(cert.GetStoreProperties(), "PKCS11_PUBLIC_KEY_HANDLE");
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// CLong has the width of the platform's C long: 4 bytes on Windows and on 32-bit systems,
        /// 8 bytes on 64-bit Unix-like systems.
        /// </summary>
        public static bool IsCLongEightBytes()
        {
            return Marshal.SizeOf(typeof(CLong)) == 8;
        }

        /// <summary>
        /// Encodes e in the native long width, in BitConverter's machine byte order. On a
        /// little-endian machine ClassPrivateKey (3) gives 03 00 00 00 with a 4-byte long, and 03
        /// followed by seven zero bytes with an 8-byte long.
        /// </summary>
        public static byte[] ToNativeLongBytes(int e)
        {
            if (!IsCLongEightBytes())
            {
                return BitConverter.GetBytes(e);
            }
            return BitConverter.GetBytes((long)e);
        }

        #endregion

        /// <summary>
        /// Marker for no slot. SetSlotId maps negative ids to it, and Login refuses to run while it
        /// is set.
        /// </summary>
        private static readonly nint InvalidSlot = new nint(-1);

        /// <summary>
        /// Mirrors a native attribute entry: type, value pointer and value length. The pointer
        /// refers to unmanaged memory owned by whoever allocated it, and the int properties narrow
        /// the CLong values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Pkcs11Attribute
        {
            private CLong _type;
            public int Type
            {
                get { return (int)_type.Value; }
                set { _type = new CLong(value); }
            }
            public IntPtr ValuePtr;
            private CLong _length;
            public int Length
            {
                get { return (int)_length.Value; }
                set { _length = new CLong(value); }
            }
        }

        /// <summary>
        /// template points to a native attribute array such as ToNativeArray builds, and count is
        /// its number of entries.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindObjectsInitFunction(IntPtr hSession, IntPtr template, IntPtr count);

        /// <summary>
        /// Native slot description with fixed 64-byte and 32-byte text fields, a flags word and two
        /// versions. ByValArray keeps the arrays inline in the structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SlotInfo
        {
            [MarshalAs(UnmanagedType.ByValArray,
           SizeConst = 64)]
            public byte[] SlotDescription;
            [MarshalAs(UnmanagedType.ByValArray,
               SizeConst = 32)]
            public byte[] ManufacturerId;
            private CLong _flags;
            public int Flags
            {
                get { return (int)_flags.Value; }
                set { _flags = new CLong(value); }
            }
            public Pkcs11Version HardwareVersion;
            public Pkcs11Version FirmwareVersion;
        };

        /// <summary>
        /// Native token description with fixed-size text fields, a flags word, session and PIN
        /// counters, memory figures, two versions and a 16-byte time field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokenInfo
        {
            [MarshalAs(UnmanagedType.ByValArray,
           SizeConst = 32)]
            public byte[] Label;
            [MarshalAs(UnmanagedType.ByValArray,
               SizeConst = 32)]
            public byte[] ManufacturerId;
            [MarshalAs(UnmanagedType.ByValArray,
               SizeConst = 16)]
            public byte[] Model;
            [MarshalAs(UnmanagedType.ByValArray,
               SizeConst = 16)]
            public byte[] SerialNumber;
            private CLong _flags;
            public int Flags
            {
                get { return (int)_flags.Value; }
                set { _flags = new CLong(value); }
            }
            public CLong MaxSessionCount;
            public CLong SessionCount;
            public CLong MaxRwSessionCount;
            public CLong RwSessionCount;
            public CLong MaxPinLen;
            public CLong MinPinLen;
            public IntPtr TotalPublicMemory;
            public IntPtr FreePublicMemory;
            public IntPtr TotalPrivateMemory;
            public IntPtr FreePrivateMemory;
            public Pkcs11Version HardwareVersion;
            public Pkcs11Version FirmwareVersion;
            [MarshalAs(UnmanagedType.ByValArray,
               SizeConst = 16)]
            public byte[] UtcTime;
        };

        /// <summary>
        /// Two single-byte fields, major then minor, with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Pkcs11Version
        {
            [MarshalAs(UnmanagedType.ByValArray,
           SizeConst = 1)]
            public byte[] Major;
            [MarshalAs(UnmanagedType.ByValArray,
           SizeConst = 1)]
            public byte[] Minor;
        };

        /// <summary>
        /// Native mechanism entry holding the mechanism code, parameter pointer and parameter
        /// length. CreateMechanism fills it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Pkcs11Mechanism
        {
            private CLong _mechanism;
            public int Mechanism
            {
                get { return (int)_mechanism.Value; }
                set { _mechanism = new CLong(value); }
            }
            public IntPtr Parameter;
            private CLong _parameterLength;
            public int ParameterLength
            {
                get { return (int)_parameterLength.Value; }
                set { _parameterLength = new CLong(value); }
            }
        }
    }
}
