/*
 * Drives a PKCS#11 native library to list token slots, open and log into a session, enumerate
 * certificates, private keys and secret keys, and delete token objects. A caller sets the library
 * path, picks a slot (which clears all per-session state), calls Login to open a read/write
 * session, then calls LoadObjects or LoadKeysFiltered to fill _keys with Certificate2 records. The
 * attribute tables of those records carry native object handles, which the destroy and
 * handle-lookup methods read back by index. Attribute templates live in unmanaged memory from
 * CreateAttribute and GetAttributes and are released with FreeTemplate in finally blocks. An
 * optional background thread polls for slot events, and found keys, slot changes and errors are
 * forwarded to an optional sink given to the constructor.
 */
namespace CertificateTools {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Threading;
	using Asn1Support;

	/// <summary>A PKCS#11 client that works with local HSMs and tokens through their native library.</summary>
	internal partial class Pkcs11Provider : ExpectSession {

	#region Constants

		/// <summary>
		/// Native return codes tested directly; other nonzero codes go through CheckResult, which
		/// throws. ResultNoEvent is what the non-blocking slot-event poll returns when nothing
		/// changed, and ResultUserAlreadyLoggedIn is accepted by Login as success.
		/// </summary>
		private const int ResultOk = 0;
		private const int ResultNoEvent = 8;
		private const int ResultSignatureInvalid = 192;
		private const int ResultSignatureLengthRange = 193;
		private const int ResultUserAlreadyLoggedIn = 256;
		private const int ResultAlreadyInitialized = 401;

		/// <summary>
		/// Slot and token flag bits; Login tests TokenFlagLoginRequired against the slot record's
		/// Id value.
		/// </summary>
		private const int SlotFlagTokenPresent = 1;
		private const int SlotFlagRemovableDevice = 2;
		private const int SlotFlagHardwareSlot = 4;

		private const int TokenFlagRng = 1;
		private const int TokenFlagWriteProtected = 2;
		private const int TokenFlagLoginRequired = 4;

		private const int MechanismFlag1 = 1;
		private const int MechanismFlag2 = 2;
		private const int MechanismFlag4 = 4;
		private const int MechanismFlag8 = 8;
		private const int MechanismFlag32 = 32;
		private const int MechanismFlag64 = 64;
		private const int MechanismFlag256 = 256;
		private const int MechanismFlag512 = 512;
		private const int MechanismFlag1024 = 1024;
		private const int MechanismFlag2048 = 2048;
		private const int MechanismFlag65536 = 65536;
		private const int MechanismFlag131072 = 131072;
		private const int MechanismFlag262144 = 262144;
		private const int MechanismFlag524288 = 524288;
		private const int MechanismFlag1048576 = 1048576;
		private const int MechanismFlag2097152 = 2097152;
		private const int MechanismFlag4194304 = 4194304;
		private const int MechanismFlag8388608 = 8388608;

		/// <summary>
		/// User type passed to the login call; _userType starts as UserTypeUser.
		/// </summary>
		private const int UserTypeSecurityOfficer = 0;
		private const int UserTypeUser = 1;
		private const int UserTypeContextSpecific = 2;

		/// <summary>
		/// Object class values written into CKA_CLASS search templates through ToLongBytes, so they
		/// match the native word width.
		/// </summary>
		private const int ObjectClassCertificate = 1;
		private const int ObjectClassPublicKey = 2;
		private const int ObjectClassPrivateKey = 3;
		private const int ObjectClassSecretKey = 4;

		/// <summary>
		/// Attribute type codes placed in templates, both for searching objects and for reading
		/// their values with GetAttributes.
		/// </summary>
		private const int AttributeClass = 0;
		private const int AttributeToken = 1;
		private const int AttributeLabel = 3;
		private const int AttributeValue = 17;
		private const int AttributeCertificateType = 128;
		private const int AttributeKeyType = 256;
		private const int AttributeSubject = 257;
		private const int AttributeId = 258;
		private const int AttributeEncrypt = 260;
		private const int AttributeDecrypt = 261;
		private const int AttributeWrap = 262;
		private const int AttributeUnwrap = 263;
		private const int AttributeSign = 264;
		private const int AttributeVerify = 266;
		private const int AttributeModulus = 288;
		private const int AttributeModulusBits = 289;
		private const int AttributePublicExponent = 290;
		private const int AttributeValueLength = 353;
		private const int AttributeExtractable = 354;
		private const int AttributeEcParams = 384;
		private const int AttributeEcPoint = 385;
		private const int AttributeAlwaysAuthenticate = 514;

		public const int CertificateModeNone = 0;
		public const int CertificateModeDefault = 1;
		public const int CertificateModeFull = 3;

		/// <summary>
		/// Key type values as read from CKA_KEY_TYPE; ExportPublicKey handles KeyTypeRsa and
		/// KeyTypeEc and returns an empty string for every other type.
		/// </summary>
		private const int KeyTypeRsa = 0;
		public const int KeyTypeDsa = 1;
		public const int KeyTypeDh = 2;
		public const int KeyTypeEc = 3;
		public const int KeyTypeX942Dh = 4;
		public const int KeyTypeKea = 5;
		public const int KeyTypeCode6 = 6;
		public const int KeyTypeCode7 = 7;
		public const int KeyTypeCode8 = 8;
		public const int KeyTypeCode13 = 13;
		public const int KeyTypeCode14 = 14;
		public const int KeyTypeCode64 = 64;
		public const int KeyTypeCode65 = 65;
		public const int KeyTypeCode66 = 66;
		public const int KeyTypeCode67 = 67;
		public const int KeyTypeCode68 = 68;
		public const int KeyTypeCode69 = 69;
		public const int KeyTypeCode70 = 70;
		public const int KeyTypeCode71 = 71;

		public const int AttributeCode257 = 257;
		public const int AttributeCode258 = 258;
		public const int AttributeCode273 = 273;
		public const int AttributeCode289 = 289;
		public const int AttributeCode290 = 290;
		public const int AttributeCode306 = 306;
		public const int AttributeCode307 = 307;
		public const int AttributeCode4161 = 4161;
		public const int AttributeCode544 = 544;
		public const int AttributeCode592 = 592;
		public const int AttributeCode597 = 597;
		public const int AttributeCode608 = 608;
		public const int AttributeCode624 = 624;

		public const int OperationCode1 = 1;
		public const int OperationCode2 = 2;
		public const int OperationCode3 = 3;
		public const int OperationCode4 = 4;
		public const int OperationCode5 = 5;

		/// <summary>
		/// Code carried by each NativeException that CheckResult throws; the argument and state
		/// errors raised elsewhere here use 202 instead.
		/// </summary>
		private const int ErrorCodeNone = 0;
		private const int ErrorCodePkcs11 = 900;

		/// <summary>
		/// Values of _listMode, set through the ListMode option, that pick the LoadObjects branch;
		/// any other value leaves _keys empty after the call.
		/// </summary>
		public const int ListModeCertificates = 0;
		public const int ListModePrivateKeys = 1;

		/// <summary>
		/// Key class names handed to OnKeyFound; LoadObjects passes KeyClassSecret for secret keys
		/// and KeyClassPublic for certificate-backed records.
		/// </summary>
		private const string KeyClassUnknown = "Unknown";
		private const string KeyClassPublic = "PublicKey";
		private const string KeyClassPrivate = "PrivateKey";
		private const string KeyClassSecret = "SecretKey";

		public const int OptionDisabled = 0;
		public const int OptionEnabled = 1;
		public const int DefaultOption = 0;

	#endregion

	#region Private Fields

		/// <summary>
		/// Delegates for the native PKCS#11 functions, called with the session handle in _session;
		/// each returns a PKCS#11 result code.
		/// </summary>
		private InitializeDelegate _initialize;
		private FinalizeDelegate _finalize;
		private GetSlotListDelegate _getSlotList;
		private GetSlotInfoDelegate _getSlotInfo;
		private OpenSessionDelegate _openSession;
		private CloseSessionDelegate _closeSession;
		private LoginDelegate _login;
		private LogoutDelegate _logout;
		private FindObjectsInitDelegate _findObjectsInit;
		private FindObjectsDelegate _findObjects;
		private CancelOperationDelegate _cancelOperation;
		private GetAttributeDelegate _getAttributeValue;
		private GetTokenInfoDelegate _getTokenInfo;
		private DecryptInitDelegate _decryptInit;
		private SignDelegate _sign;
		private SignInitDelegate _signInit;
		private VerifyDelegate _verify;
		private VerifyInitDelegate _verifyInit;
		private EncryptDelegate _encrypt;
		private EncryptInitDelegate _encryptInit;
		private DecryptDelegate _decrypt;
		private EncryptUpdateDelegate _encryptUpdate;
		private DecryptUpdateDelegate _decryptUpdate;
		private CreateObjectDelegate _createObject;
		private GenerateKeyPairDelegate _generateKeyPair;
		private WrapKeyDelegate _wrapKey;
		private UnwrapKeyDelegate _unwrapKey;
		private DestroyObjectDelegate _destroyObject;
		private WaitForSlotEventDelegate _waitForSlotEvent;

		/// <summary>
		/// Set by Login once the session is open and cleared by ResetState; LoadObjects,
		/// DestroyObject and Logout throw while it is false, and Login returns at once while it is
		/// true.
		/// </summary>
		private bool _loggedIn;
		/// <summary>
		/// Non-null exactly while slot monitoring runs; IsListening reads it, and SetListening
		/// starts the thread or joins it and clears the field.
		/// </summary>
		private Thread _monitorThread;
		/// <summary>
		/// Checked by MonitorSlots at the top of each loop pass; SetListening raises it, joins the
		/// thread and lowers it again.
		/// </summary>
		private bool _stopMonitoring;
		/// <summary>
		/// Selects the LoadObjects branch; it is set only through the ListMode option, and
		/// ResetState leaves it alone.
		/// </summary>
		private int _listMode;
		/// <summary>
		/// Receiver of the callbacks; it stays null when the constructor's first argument does not
		/// implement IProtocolResponseSink, and the forwarding methods then skip the sink call.
		/// </summary>
		private IProtocolResponseSink _sink;

		public event EventHandler<StatusEventArgs> SlotChanged;

		/// <summary>
		/// Set by SetLibraryPath; EnsureLibraryPath throws while it is empty, so most operations
		/// need it set first.
		/// </summary>
		private string _libraryPath = "";
		/// <summary>
		/// PIN of the current login, kept so that the Certificate2 records and PEM text built later
		/// can carry it; ResetState clears it.
		/// </summary>
		private string _pin = "";
		private IntPtr _libraryHandle = IntPtr.Zero;
		/// <summary>
		/// Handle written by the open-session call in Login and zeroed after Logout closes the
		/// session.
		/// </summary>
		private IntPtr _session = IntPtr.Zero;
		/// <summary>
		/// InvalidSlot (-1) means no slot is chosen; Login throws until SetSlotId stores a
		/// non-negative value.
		/// </summary>
		private IntPtr _slotId = InvalidSlot;
		private IntPtr _userType = new IntPtr(UserTypeUser);
		private int _certificateMode = CertificateModeDefault;
		/// <summary>
		/// Key id set through the KeyId option and used by CreateKeyCertificate to look up the
		/// counterpart key; it is a separate field from _selectedKeyId, which SetKeyId and GetKeyId
		/// use.
		/// </summary>
		private byte[] _keyId = ByteConstants.Empty;
		/// <summary>
		/// Set and queried through the KeyLength option; -1 when unset.
		/// </summary>
		private int _keyLength = -1;
		private byte[] _algorithmParameter = ByteConstants.Empty;
		private byte[] _selectedKeyId = ByteConstants.Empty;
		private byte[] _wrappedKey = ByteConstants.Empty;
		/// <summary>
		/// Index into _keys kept for the caller; -1 means none, and ResetState restores that value.
		/// </summary>
		private int _currentKeyIndex = -1;
		/// <summary>
		/// Certificate2 records built by LoadObjects. The indexes passed to DestroyKey,
		/// DestroyCertificate and the handle getters are positions in this list, and the index
		/// reported through OnKeyFound is the position at the time the record was added.
		/// </summary>
		private ObjectList _keys = new ObjectList();
		/// <summary>
		/// Slot records filled by RefreshSlots; Login and LoadKeysFiltered match slot ids against
		/// each record's Index.
		/// </summary>
		private List<DeviceRecord> _slots = new List<DeviceRecord>();

		/// <summary>
		/// Being static, it is initialized before the instance initializer of _slotId reads it.
		/// </summary>
		private static readonly IntPtr InvalidSlot = new IntPtr(-1);

		/// <summary>
		/// The first argument becomes the sink only when it implements IProtocolResponseSink;
		/// anything else, null included, is ignored. The second argument goes to the ExpectSession
		/// base constructor.
		/// </summary>
		public Pkcs11Provider (object e, object o)
				: base (o)
		{
			if (e is IProtocolResponseSink) {
				_sink = (IProtocolResponseSink) e;
			}
		}

	#endregion

	#region Properties

		/// <summary>The path to the shared library to be loaded.</summary>
		public void SetLibraryPath(string e)
		{
			// The path is stored before LoadLibrary is called, so setting a path also loads that
			// library at once.
			_libraryPath = e;
			LoadLibrary ();
		}

		/// <summary>The path to the shared library to be loaded.</summary>
		public string GetLibraryPath()
		{
			return _libraryPath;
		}

		/// <summary>The ID of the slot on which the cryptographic operations will be performed.</summary>
		public void SetSlotId(int e)
		{
			// ResetState runs first because it sets _slotId back to InvalidSlot, and the
			// assignment after it then stores the new value. Changing slots also drops the login
			// flag, the PIN, the key list and the per-key options, so the next Login opens a new
			// session.
			ResetState();
			// Any negative id maps to InvalidSlot; for example SetSlotId(-5) followed by
			// GetSlotId() returns -1.
			_slotId = (e < 0 ? InvalidSlot : new IntPtr (e));
		}

		/// <summary>The ID of the slot on which the cryptographic operations will be performed.</summary>
		public int GetSlotId()
		{
			// The cast to int turns InvalidSlot into -1.
			return (int) _slotId;
		}

		public void SetKeyId(byte[] e)
		{
			_selectedKeyId = e;
		}

		public byte[] GetKeyId()
		{
			return _selectedKeyId;
		}

		public byte[] GetWrappedKeyBytes()
		{
			return _wrappedKey;
		}

		public int GetCurrentKeyIndex()
		{
			return _currentKeyIndex;
		}

		public void SetCurrentKeyIndex(int e)
		{
			_currentKeyIndex = e;
		}

		public int GetCertificateMode()
		{
			return _certificateMode;
		}

		public void SetCertificateMode(int e)
		{
			_certificateMode = e;
		}

		/// <summary>Whether a session is open and logged in.</summary>
		public bool IsLoggedIn()
		{
			return _loggedIn;
		}

		/// <summary>
		/// Only the flag changes; no session is opened or closed, and the Login and Logout checks
		/// then act on the new value.
		/// </summary>
		internal void SetLoggedIn(bool e)
		{
			_loggedIn = e;
		}

		/// <summary>Starts or stops the background thread that watches for slot events.</summary>
		public void SetListening(bool e)
		{
			// Asking for the current state does nothing, so a second start does not create a
			// second thread and a stop without a running thread never touches a null thread.
			if (e == IsListening())
				return;
			if (e) {
				// A background thread does not keep the process alive, so an application can exit
				// without stopping monitoring first.
				_monitorThread = new Thread (MonitorSlots);
				_monitorThread.IsBackground = true;
				_monitorThread.Start ();
			} else {
				// The stop flag is raised, then Join waits until MonitorSlots sees it on its next
				// pass, which can take one 200 ms sleep plus one poll call. The flag is lowered
				// afterwards so that a later start runs.
				_stopMonitoring = true;
				_monitorThread.Join ();
				_stopMonitoring = false;
				_monitorThread = null;
			}
		}

		/// <summary>Whether slot events are being watched.</summary>
		public bool IsListening()
		{
			return _monitorThread != null;
		}

		/// <summary>The slots found on the device.</summary>
		public List<DeviceRecord> GetSlots()
		{
			return _slots;
		}

		/// <summary>The list of found keys/certificates.</summary>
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

	#region Public methods

		protected internal override string ApplyOption(PropertyRequest e)
		{
			// Each recognized option either answers a query or sets its field from the request's
			// value. The byte options go through hex text, so a query of AlgorithmParameter
			// returns its bytes as hex and a set parses hex text back into bytes.
			if (e.Matches ("AlgorithmParameter")) {
				if (e.IsQuery ())
					return StringUtil.ToHex (_algorithmParameter);
				_algorithmParameter = StringUtil.FromHex (e.GetValue ());
			} else if (e.Matches ("KeyId")) {
				if (e.IsQuery ())
					return StringUtil.ToHex (_keyId);
				_keyId = StringUtil.FromHex (e.GetValue ());
			} else if (e.Matches ("KeyLength")) {
				if (e.IsQuery ())
					return _keyLength.ToString ();
				_keyLength = e.GetIntValue ();
			} else if (e.Matches ("ListMode")) {
				if (e.IsQuery ())
					return _listMode.ToString ();
				_listMode = e.GetIntValue ();
			} else {
				// Names not handled here go to the base class, whose result is returned unchanged.
				return base.ApplyOption (e);
			}
			// A successful set returns an empty string; only queries return a value.
			return "";
		}

		/// <summary>Opens a session on the selected slot and logs in with the given PIN.</summary>
		/// <param name="pin">the PIN code to be used while logging into the device.</param>
		public void Login(string pin)
		{
			EnsureLibraryPath ();
			// A second Login while logged in returns without opening another session, even when a
			// different PIN is passed.
			if (_loggedIn) {
				return;
			}
			if (_slotId == InvalidSlot) {
				throw new NativeException (202, "Please set the slot id first");
			}
			// Slots are listed the first time a login needs them; later changes to the slots are
			// not seen until RefreshSlots runs again.
			if (_slots.Count == 0)
				RefreshSlots ();
			DeviceRecord card = null;
			// Linear search for the record whose Index equals the chosen slot id; an id absent
			// from the list throws below before any session is opened.
			for (int i = 0; i < _slots.Count; i++) {
				if (_slots [i].Index == _slotId.ToInt32 ()) {
					card = _slots [i];
					break;
				}
			}
			if (card == null)
				throw new NativeException (202, "The specified slot id is not found.");

			// read/write serial session
			int e = _openSession.Invoke (_slotId, new IntPtr (6), IntPtr.Zero, null, ref _session);
			CheckResult (e, "C_OpenSession");
			// A login is attempted when the slot record's Id has TokenFlagLoginRequired (4) set or
			// when a PIN is given. Otherwise the session is used without logging in, and _loggedIn
			// still becomes true.
			if ((card.Id & TokenFlagLoginRequired) > 0 || !string.IsNullOrEmpty (pin)) {
				// With no PIN, the first attempt passes a null PIN of length 0. If it fails and
				// bit 0x100 of the Id is clear, the call is repeated with the given empty or null
				// PIN; otherwise the first failure code stands, and the switch below decides in
				// either case.
				if (string.IsNullOrEmpty (pin)) {
					e = _login.Invoke (_session, _userType, null, new IntPtr (0));
					switch (e) {
						case ResultOk:
						case ResultUserAlreadyLoggedIn:
							break;
						default:
							// no protected authentication path on the token
							if ((card.Id & 0x100L) == 0) {
								e = _login.Invoke (_session, _userType, pin, new IntPtr (0));
							}
							break;
					}
				} else {
					e = _login.Invoke (_session, _userType, pin, new IntPtr (pin.Length));
				}
				// A user already logged in on the token counts as success. Any other code throws
				// through CheckResult before _loggedIn is set, which leaves the opened session in
				// _session.
				switch (e) {
					case ResultOk:
					case ResultUserAlreadyLoggedIn:
						break;
					default:
						CheckResult (e, "C_Login");
						break;
				}
			}
			// The PIN is kept only after a successful login; LoadObjects passes it into each
			// Certificate2 record and into the PEM text it builds.
			_loggedIn = true;
			_pin = pin;
		}

		/// <summary>Logs out and closes the session with the device.</summary>
		public void Logout()
		{
			EnsureLibraryPath ();
			if (!_loggedIn) {
				throw new NativeException (202, "Please login first");
			}
			// Logout comes before closing the session. A logout without a user logged in
			// (0x101) is ignored; any other failure throws and the state below is not reset.
			int e = _logout.Invoke (_session);
			if (e != 0x101)
				CheckResult (e, "C_Logout");
			e = _closeSession.Invoke (_session);
			CheckResult (e, "C_CloseSession");
			_session = IntPtr.Zero;
			// ResetState also puts the slot id back to InvalidSlot, so another Login needs a
			// SetSlotId call first.
			ResetState ();
		}

		/// <summary>Finds the objects on the token according to the list mode.</summary>
		public void LoadObjects()
		{
			EnsureLibraryPath ();
			if (!_loggedIn) {
				throw new NativeException (202, "Please login first.");
			}
			// The previous list is cleared even when the list mode matches neither branch.
			_keys.Clear ();
			// Certificate mode first reports the token's secret keys through OnKeyFound only, then
			// builds a Certificate2 record for each token certificate.
			if (_listMode == ListModeCertificates) {
				TemplateAttribute[] dupTemplates = null; // two attributes: 1. CKA_CLASS for secret key; 2 CKA_TOKEN

				try {
					// The class value is written at native word width by ToLongBytes and the token
					// flag as the single byte 1, so the search matches secret keys stored on the
					// token and not session objects.
					TemplateAttribute templClassAttr = CreateAttribute (AttributeClass, ToLongBytes (ObjectClassSecretKey));
					TemplateAttribute templTokenAttr = CreateAttribute (AttributeToken, new byte[] { 1 });

					dupTemplates = new TemplateAttribute[] { templClassAttr, templTokenAttr };
					// FindObjects returns the handles of all matches; an empty array skips the
					// loop.
					ulong[] secretKeys = FindObjects (dupTemplates);

					// Attributes come back in this order, so tmpl[1] is the key type, tmpl[2] the
					// id, tmpl[3] the label and tmpl[4] the value.
					int[] readAttrTypes = new int[] { AttributeClass, AttributeKeyType, AttributeId, AttributeLabel, AttributeValue };
					for (int i = 0; i < secretKeys.Length; i++) {
						TemplateAttribute[] tmpl = null;
						try {
							tmpl = GetAttributes (secretKeys [i], readAttrTypes);
							int keyType = Marshal.ReadInt32 (tmpl [1].ValuePointer);
							byte[] keyId = new byte[tmpl [2].ValueLength];
							Marshal.Copy (tmpl [2].ValuePointer, keyId, 0, tmpl [2].ValueLength);
							byte[] label = new byte[tmpl [3].ValueLength];
							Marshal.Copy (tmpl [3].ValuePointer, label, 0, tmpl [3].ValueLength);
							// Math.Max turns a negative length, which is how an unavailable value
							// reads here, into an empty array, and the copy is then skipped.
							byte[] value = new byte[Math.Max (tmpl [4].ValueLength, 0)];
							if (value.Length > 0)
								Marshal.Copy (tmpl [4].ValuePointer, value, 0, value.Length);
							// Secret keys are reported with index -1 because they are not added to
							// _keys.
							OnKeyFound (keyId, StringUtil.GetString (label), value, KeyClassSecret, keyType, -1);
						} finally {
							if (tmpl != null) {
								FreeTemplate (tmpl);
							}
						}
					}
				} finally {
					if (dupTemplates != null) {
						FreeTemplate (dupTemplates);
					}
				}

				TemplateAttribute[] dupTemplates2 = null; // two attributes: 1. CKA_CLASS for certificate; 2 CKA_TOKEN

				try {
					TemplateAttribute templClassAttr = CreateAttribute (AttributeClass, ToLongBytes (ObjectClassCertificate));
					TemplateAttribute templTokenAttr = CreateAttribute (AttributeToken, new byte[] { 1 });

					dupTemplates2 = new TemplateAttribute[] { templClassAttr, templTokenAttr };
					ulong[] certs = FindObjects (dupTemplates2);

					// By this order tmpl[1] is the certificate type, tmpl[2] the id, tmpl[3] the
					// label, tmpl[4] the subject and tmpl[5] the DER value.
					int[] readAttrTypes = new int[] { AttributeClass, AttributeCertificateType, AttributeId, AttributeLabel, AttributeSubject, AttributeValue };
					for (int i = 0; i < certs.Length; i++) {
						TemplateAttribute[] tmpl = null;
						try {
							tmpl = GetAttributes (certs [i], readAttrTypes);

							// A certificate with no id, no label and no subject cannot be paired
							// with a key and is skipped; the finally block still frees its
							// template.
							if (tmpl [2].ValueLength <= 0 && tmpl [3].ValueLength <= 0 && tmpl [4].ValueLength <= 0)
								continue;

							int certType = Marshal.ReadInt32 (tmpl [1].ValuePointer);
							byte[] keyId = new byte[tmpl [2].ValueLength];
							Marshal.Copy (tmpl [2].ValuePointer, keyId, 0, tmpl [2].ValueLength);
							byte[] label = new byte[tmpl [3].ValueLength];
							Marshal.Copy (tmpl [3].ValuePointer, label, 0, tmpl [3].ValueLength);
							string label2 = StringUtil.GetString (label);
							byte[] subject = new byte[tmpl [4].ValueLength];
							Marshal.Copy (tmpl [4].ValuePointer, subject, 0, subject.Length);
							byte[] encoded = new byte[tmpl [5].ValueLength];
							Marshal.Copy (tmpl [5].ValuePointer, encoded, 0, encoded.Length);
							string strCert = StringUtil.GetString (StringUtil.ToPem (encoded, "CERTIFICATE"));
							// Looks up a private key for this certificate from its id, subject and
							// label; a zero handle stored here later makes DestroyKey skip it and
							// makes GetPrivateKeyHandle throw.
							ulong privKey = FindKeyHandle (keyId, subject, label, true /*private key*/);
							// The table becomes the record's store attributes: PEM text, label, id
							// and subject, the private key handle, and, under the public key name,
							// the certificate's own handle, which DestroyCertificate and
							// DestroyKey later delete.
							Hashtable keymap = new Hashtable ();
							ThreadWaiter.Put (keymap, "PKCS11_PUBLIC_KEY_PEM", strCert);
							ThreadWaiter.Put (keymap, "PKCS11_CERT_NAME", label2);
							ThreadWaiter.Put (keymap, "PKCS11_KEY_ID", keyId);
							ThreadWaiter.Put (keymap, "PKCS11_CERT_SUBJECT", subject);
							ThreadWaiter.Put (keymap, "PKCS11_PRIVATE_KEY_HANDLE", privKey);
							ThreadWaiter.Put (keymap, "PKCS11_PUBLIC_KEY_HANDLE", certs [i]);
							// The record is built from the BuildPemFromAttributes text and the
							// current PIN; its position in _keys is the index that OnKeyFound
							// reports next.
							Certificate2 card = new Certificate2 (20, BuildPemFromAttributes (keymap), _pin, "*");
							_keys.Add (card);
							OnKeyFound (keyId, label2, StringUtil.GetBytes (strCert), KeyClassPublic, certType, _keys.Count - 1);
						} finally {
							if (tmpl != null) {
								FreeTemplate (tmpl);
							}
						}
					}
				} finally {
					if (dupTemplates2 != null) {
						FreeTemplate (dupTemplates2);
					}
				}
			} else if (_listMode == ListModePrivateKeys) {
				TemplateAttribute[] dupTemplates = null; // two attributes: 1. CKA_CLASS for private key; 2 CKA_TOKEN
				Hashtable attributeGetters = null; // attributes handed to the certificate callback
				try {
					// Private-key mode starts from the token's private keys and pairs each one
					// with a certificate found on the token or supplied by the
					// OnCertificateResolved callback.
					TemplateAttribute templClassAttr = CreateAttribute (AttributeClass, ToLongBytes (ObjectClassPrivateKey));
					TemplateAttribute templTokenAttr = CreateAttribute (AttributeToken, new byte[] { 1 });

					dupTemplates = new TemplateAttribute[] { templClassAttr, templTokenAttr };
					ulong[] privKeys = FindObjects (dupTemplates);

					int[] readAttrTypes = new int[] { AttributeClass, AttributeId, AttributeLabel, AttributeKeyType, AttributeSubject };
					int[] readAttrTypes1 = new int[] { AttributeClass, AttributeId, AttributeLabel, AttributeKeyType };
					for (int i = 0; i < privKeys.Length; i++) {
						TemplateAttribute[] tmpl = null;
						try {
							// If reading the five attributes throws, the read is repeated without
							// CKA_SUBJECT; tmpl then has four entries, which the tmpl.Length
							// checks below allow for.
							try {
								tmpl = GetAttributes (privKeys [i], readAttrTypes);
							} catch (Exception) {
								tmpl = GetAttributes (privKeys [i], readAttrTypes1);
							}
							// A key with no id, no label and no subject is skipped.
							if (tmpl [1].ValueLength <= 0 && tmpl [2].ValueLength <= 0 && (tmpl.Length < 5 || tmpl [4].ValueLength <= 0))
								continue;
							byte[] keyId = new byte[tmpl [1].ValueLength];
							Marshal.Copy (tmpl [1].ValuePointer, keyId, 0, tmpl [1].ValueLength);
							byte[] label = new byte[tmpl [2].ValueLength];
							Marshal.Copy (tmpl [2].ValuePointer, label, 0, tmpl [2].ValueLength);
							string label2 = StringUtil.GetString (label);
							int keyType = -1;
							// The key type is read only when exactly four bytes came back;
							// otherwise it stays -1.
							if (tmpl [3].ValueLength == 4)
								keyType = Marshal.ReadInt32 (tmpl [3].ValuePointer);

							byte[] subject = null;
							if (tmpl.Length > 4 && tmpl [4].ValueLength > 0) {
								subject = new byte[tmpl [4].ValueLength];
								Marshal.Copy (tmpl [4].ValuePointer, subject, 0, subject.Length);
							}

							string strCert = "";
							int certType = 0;
							// A matching token certificate takes precedence. Its handle, or 0 when
							// none matched, is stored as the record's public key handle.
							ulong certHandle = FindCertificateHandle (keyId, subject, label);
							if (certHandle != 0) {
								// This reassigns tmpl, so the finally block below frees the
								// certificate's template.
								tmpl = GetAttributes (certHandle, new int[] { AttributeCertificateType, AttributeId, AttributeLabel, AttributeSubject, AttributeValue });
								// A certificate with an empty value gives no PEM text, so the key
								// is skipped.
								if (tmpl [4].ValueLength <= 0) {
									continue;
								}
								certType = Marshal.ReadInt32 (tmpl [0].ValuePointer);
								// The certificate's label and subject replace the key's own values
								// when they are non-empty.
								if (tmpl [2].ValueLength > 0) {
									label = new byte[tmpl [2].ValueLength];
									Marshal.Copy (tmpl [2].ValuePointer, label, 0, tmpl [2].ValueLength);
									label2 = StringUtil.GetString (label);
								}

								if (tmpl [3].ValueLength > 0) {
									subject = new byte[tmpl [3].ValueLength];
									Marshal.Copy (tmpl [3].ValuePointer, subject, 0, subject.Length);
								}

								byte[] encoded2 = new byte[tmpl [4].ValueLength];
								Marshal.Copy (tmpl [4].ValuePointer, encoded2, 0, encoded2.Length);
								strCert = StringUtil.GetString (StringUtil.ToPem (encoded2, "CERTIFICATE"));
							} else {
								// The attribute table for the callback is built once per
								// LoadObjects call and reused for every key that has no token
								// certificate.
								if (attributeGetters == null) {
									attributeGetters = new Hashtable ();
									InitAttributes (attributeGetters);
								}

								byte[] encoded1 = null;
								// let the caller supply the certificate
								OnCertificateResolved (keyId, label2, subject, keyType, attributeGetters, ref encoded1);
								if (encoded1 == null || encoded1.Length == 0)
									continue;

								strCert = StringUtil.GetString (StringUtil.ToPem (encoded1, "CERTIFICATE"));
							}

							Hashtable keymap = new Hashtable ();
							ThreadWaiter.Put (keymap, "PKCS11_PUBLIC_KEY_PEM", strCert);
							ThreadWaiter.Put (keymap, "PKCS11_CERT_NAME", label2);
							ThreadWaiter.Put (keymap, "PKCS11_KEY_ID", keyId);
							ThreadWaiter.Put (keymap, "PKCS11_CERT_SUBJECT", subject);
							ThreadWaiter.Put (keymap, "PKCS11_PRIVATE_KEY_HANDLE", privKeys [i]/*private key handle*/);
							ThreadWaiter.Put (keymap, "PKCS11_PUBLIC_KEY_HANDLE", certHandle);
							Certificate2 card = new Certificate2 (20, BuildPemFromAttributes (keymap), _pin, "*");
							_keys.Add (card);
							// certType stays 0 when the certificate came from the callback.
							OnKeyFound (keyId, label2, StringUtil.GetBytes (strCert), KeyClassPublic, certType, _keys.Count - 1);
						} finally {
							if (tmpl != null) {
								FreeTemplate (tmpl);
							}
						}
					}
				} finally {
					if (dupTemplates != null) {
						FreeTemplate (dupTemplates);
					}
				}
			}
		}

		/// <summary>Loads the keys of all slots using the given library and PIN.</summary>
		public void LoadKeys(string pkcsLib, string defaultpass)
		{
			LoadKeysFiltered (pkcsLib, "", defaultpass);
		}

		/// <summary>Loads the keys using the given library and PIN, optionally limited to one slot.</summary>
		public void LoadKeysFiltered(string pkcsLib, string slotId, string defaultpass)
		{
			// Shutdown runs before any library is set or any slot is visited.
			Shutdown ();
			Exception firstException = null;
			bool gotMatchedCert = false;

			ObjectList oldList = new ObjectList ();
			// The given library is loaded through SetLibraryPath, and RefreshSlots then lists its
			// slots.
			SetLibraryPath (pkcsLib);
			RefreshSlots ();
			// An empty filter visits every slot; otherwise the text must parse as an integer, or
			// int.Parse throws a FormatException before any slot is visited. With slotId "1" and
			// slots indexed 0, 1 and 2, only slot 1 is loaded.
			int idx = slotId.Length > 0 ? int.Parse (slotId) : -1;
			for (int i = 0; i < _slots.Count; i++) {
				if (slotId.Length > 0 && idx != _slots [i].Index)
					continue;

				try {
					// SetSlotId resets state, _keys included, so each slot's records are copied
					// into oldList before the next slot clears them.
					SetSlotId (_slots [i].Index);
					Login (defaultpass);
					// Set as soon as one login succeeds, even if LoadObjects then fails for that
					// slot.
					gotMatchedCert = true;
					LoadObjects ();
					oldList.AddAll (_keys);
				} catch (Exception ex) {
					if (firstException == null)
						firstException = ex;
				} finally {
					// Each slot is logged out whatever happened, and a logout failure is swallowed
					// so the loop goes on.
					if (IsLoggedIn ()) {
						try {
							Logout ();
						} catch (Exception) {
						}
					}
				}
			}
			// The first error is thrown only when no slot could be logged into; once one slot
			// succeeds, the failures of the other slots are dropped.
			if (!gotMatchedCert && firstException != null)
				throw firstException;
			// oldList replaces _keys, so after the call _keys holds the records of all visited
			// slots in slot order.
			_keys = oldList;
		}

		/// <summary>Builds the PEM text of a key record from its attributes.</summary>
		public string BuildPemFromAttributes(Hashtable e)
		{
			// InitAttributes runs on the caller's table before the writer reads it, and the writer
			// builds the text with the current PIN.
			InitAttributes (e);
			KeyPemWriter writer = new KeyPemWriter ();
			writer.Attributes = e;

			return writer.Build (_pin);
		}

		/// <summary>Loads the data of a certificate found on a token.</summary>
		public void ImportCertificate(Certificate2 e)
		{
			// Only records that report being smart-card certificates are accepted; their store
			// attributes and password go to LoadCertificate.
			if (!e.IsSmartCard ())
				throw new NativeException (202, "Cannot load a non-PKCS#11 certificate");
			LoadCertificate (e.GetStoreAttributes (), e.GetPassword ());
		}

		/// <summary>Deletes the public and private key of the given entry from the token.</summary>
		public void DestroyKey(int e)
		{
			// The index is checked against both ends of _keys.
			if (e < 0 || e >= _keys.Count)
				throw new NativeException (202, "Invalid key index");
			Certificate2 obj = (Certificate2) _keys.ItemAt (e);
			// A zero handle means none was found and is skipped. The entry stored as the public
			// key handle, which for LoadObjects records is the certificate's handle, is deleted
			// before the private key.
			ulong pubKey = (ulong) ThreadWaiter.Get (obj.GetStoreAttributes (), "PKCS11_PUBLIC_KEY_HANDLE");
			if (pubKey > 0)
				DestroyObject ((long) pubKey);

			ulong privKey = (ulong) ThreadWaiter.Get (obj.GetStoreAttributes (), "PKCS11_PRIVATE_KEY_HANDLE");
			if (privKey > 0)
				DestroyObject ((long) privKey);
		}

		/// <summary>Deletes the certificate of the given entry from the token.</summary>
		public void DestroyCertificate(int e)
		{
			if (e < 0 || e >= _keys.Count)
				throw new NativeException (202, "Invalid certificate index");
			Certificate2 obj = (Certificate2) _keys.ItemAt (e);
			// Deletes only the object stored as the public key handle, which LoadObjects fills
			// with the certificate's handle; the private key is left on the token.
			ulong pubKey = (ulong) ThreadWaiter.Get (obj.GetStoreAttributes (), "PKCS11_PUBLIC_KEY_HANDLE");
			if (pubKey > 0)
				DestroyObject ((long) pubKey);
		}

		private void DestroyObject(long e)
		{
			EnsureLibraryPath ();
			if (!_loggedIn) {
				throw new NativeException (202, "Please login first.");
			}

			// The handle is passed as a native-width pointer; a failure throws through
			// CheckResult, and _keys is not updated either way.
			int d = _destroyObject.Invoke (_session, new IntPtr (e));
			CheckResult (d, "C_DesktopObject");
		}

		public virtual void OnOperationCompleted(int e, string o, string s, bool b, string f, string d, string i) {
			if (_sink != null)
				_sink.HandleHeader (e, o, s, b, f, d, i);
		}

		public virtual void OnSlotEvent(int e, int o) {
			if (_sink != null)
				_sink.HandleCode (e, o);
			if (SlotChanged != null) {
				// Code is the slot id from the event, and Handled is true when the slot was found
				// in the listed slots, that is, when MonitorSlots passed 0.
				StatusEventArgs obj = new StatusEventArgs();
				obj.Code = e;
				obj.Handled = (o == 0);
				SlotChanged(this, obj);
			}
		}

		public override void OnError(int e, string o) {
			if (_sink != null)
				_sink.HandleStatus (e, o);
		}

		public virtual void OnKeyFound(byte[] e, string o, byte[] s, string b, int f, int d) {
			if (_sink != null)
				_sink.HandleData (e, o, s, b, f, d);
		}

		public virtual void OnCertificateResolved(byte[] e, string o, byte[] s, int b, Hashtable f, ref byte[] d) {
			if (_sink != null)
				_sink.HandleResponse (e, o, s, b, f, ref d);
		}

		public override void OnInterruptRequested(bool e) {
			// Only a true request shuts down; false is ignored.
			if (e)
				Shutdown ();
		}
	#endregion

	#region Private methods

		// slot event monitor method
		private void MonitorSlots()
		{
			// Filled by the native call with the id of the slot whose state changed.
			uint slotEvent = 0;
			while (!_stopMonitoring) {
				// Polling with the don't-block flag lets the loop check _stopMonitoring between
				// calls instead of waiting inside the library.
				int ret = _waitForSlotEvent.Invoke (new IntPtr (1) /*CKF_DONT_BLOCK*/, ref slotEvent, IntPtr.Zero);
				// On no event the loop sleeps 200 ms and polls again. Return codes other than OK
				// and no-event are neither reported nor thrown, so the loop simply polls again.
				if (ret == ResultNoEvent) {
					Thread.Sleep (200);
					continue;
				} else if (ret == ResultOk) {
					IntPtr count = IntPtr.Zero;
					// The first call, with a null array, asks only for the number of slots;
					// tokenPresent is false, so slots without a token are counted too.
					_getSlotList.Invoke (false, null, ref count);
					if (count == IntPtr.Zero)
						continue;

					// The list call takes a uint array, so when the native word is eight bytes
					// each slot id fills two uints and the buffer is doubled. For example, three
					// slots give six uints, and the ids are read at positions 0, 2 and 4.
					uint[] slots = new uint[(int) count * (IsLongEightBytes () ? 2 : 1)];
					_getSlotList.Invoke (true, slots, ref count);

					bool bInserted = false; // Removed, Inserted
					for (int i = 0; i < (int) count; i++) {
						if (slots [i * (IsLongEightBytes () ? 2 : 1)] == slotEvent) {
							bInserted = true;
							break;
						}
					}

					// Passes 0 when the event's slot is in the list and 1 when it is not.
					OnSlotEvent ((int) slotEvent, bInserted ? 0 : 1);
				}
			}
		}

		private IntPtr LoadNativeLibrary(string fileName)
		{
			return NativeLibrary.Load (fileName);
		}

		private IntPtr GetExport(IntPtr hLib, string strFuncName)
		{
			return NativeLibrary.GetExport (hLib, strFuncName);
		}

		private void FreeNativeLibrary(IntPtr hLib)
		{
			NativeLibrary.Free (hLib);
		}

		private void EnsureLibraryPath()
		{
			if (StringUtil.IsEmpty (_libraryPath))
				throw new NativeException(202, "Please set DllPath first.");
		}

		private void CheckResult(int err, string strFuncName)
		{
			// Returns for 0 and throws for any other code. The message names the function and the
			// PKCS#11 code; for example, 0xA0 from C_Login gives "Failed to call function C_Login:
			// CKR_PIN_INCORRECT(0x000000A0)".
			string strErrorMessage = "Failed to call function " + strFuncName + ": ";
			switch (err) {
				case 0x000:
					return;
				case 0x001:
					strErrorMessage += "CKR_CANCEL(0x00000001)";
					break;
				case 0x002:
					strErrorMessage += "CKR_HOST_MEMORY(0x00000002)";
					break;
				case 0x003:
					strErrorMessage += "CKR_SLOT_ID_INVALID(0x00000003)";
					break;
				case 0x005:
					strErrorMessage += "CKR_GENERAL_ERROR(0x00000005)";
					break;
				case 0x006:
					strErrorMessage += "CKR_FUNCTION_FAILED(0x00000006)";
					break;
				case 0x007:
					strErrorMessage += "CKR_ARGUMENTS_BAD(0x00000007)";
					break;
				case 0x008:
					strErrorMessage += "CKR_NO_EVENT(0x00000008)";
					break;
				case 0x009:
					strErrorMessage += "CKR_NEED_TO_CREATE_THREADS(0x00000009)";
					break;
				case 0x00A:
					strErrorMessage += "CKR_CANT_LOCK(0x0000000A)";
					break;
				case 0x010:
					strErrorMessage += "CKR_ATTRIBUTE_READ_ONLY(0x00000010)";
					break;
				case 0x011:
					strErrorMessage += "CKR_ATTRIBUTE_SENSITIVE(0x00000011)";
					break;
				case 0x012:
					strErrorMessage += "CKR_ATTRIBUTE_TYPE_INVALID(0x00000012)";
					break;
				case 0x013:
					strErrorMessage += "CKR_ATTRIBUTE_VALUE_INVALID(0x00000013)";
					break;
				case 0x020:
					strErrorMessage += "CKR_DATA_INVALID(0x00000020)";
					break;
				case 0x021:
					strErrorMessage += "CKR_DATA_LEN_RANGE(0x00000021)";
					break;
				case 0x030:
					strErrorMessage += "CKR_DEVICE_ERROR(0x00000030)";
					break;
				case 0x031:
					strErrorMessage += "CKR_DEVICE_MEMORY(0x00000031)";
					break;
				case 0x032:
					strErrorMessage += "CKR_DEVICE_REMOVED(0x00000032)";
					break;
				case 0x040:
					strErrorMessage += "CKR_ENCRYPTED_DATA_INVALID(0x00000040)";
					break;
				case 0x041:
					strErrorMessage += "CKR_ENCRYPTED_DATA_LEN_RANGE(0x00000041)";
					break;
				case 0x050:
					strErrorMessage += "CKR_FUNCTION_CANCELED(0x00000050)";
					break;
				case 0x051:
					strErrorMessage += "CKR_FUNCTION_NOT_PARALLEL(0x00000051)";
					break;
				case 0x054:
					strErrorMessage += "CKR_FUNCTION_NOT_SUPPORTED(0x00000054)";
					break;
				case 0x060:
					strErrorMessage += "CKR_KEY_HANDLE_INVALID(0x00000060)";
					break;
				case 0x062:
					strErrorMessage += "CKR_KEY_SIZE_RANGE(0x00000062)";
					break;
				case 0x063:
					strErrorMessage += "CKR_KEY_TYPE_INCONSISTENT(0x00000063)";
					break;
				case 0x064:
					strErrorMessage += "CKR_KEY_NOT_NEEDED(0x00000064)";
					break;
				case 0x065:
					strErrorMessage += "CKR_KEY_CHANGED(0x00000065)";
					break;
				case 0x066:
					strErrorMessage += "CKR_KEY_NEEDED(0x00000066)";
					break;
				case 0x067:
					strErrorMessage += "CKR_KEY_INDIGESTIBLE(0x00000067)";
					break;
				case 0x068:
					strErrorMessage += "CKR_KEY_FUNCTION_NOT_PERMITTED(0x00000068)";
					break;
				case 0x069:
					strErrorMessage += "CKR_KEY_NOT_WRAPPABLE(0x00000069)";
					break;
				case 0x06A:
					strErrorMessage += "CKR_KEY_UNEXTRACTABLE(0x0000006A)";
					break;
				case 0x070:
					strErrorMessage += "CKR_MECHANISM_INVALID(0x00000070)";
					break;
				case 0x071:
					strErrorMessage += "CKR_MECHANISM_PARAM_INVALID(0x00000071)";
					break;
				case 0x082:
					strErrorMessage += "CKR_OBJECT_HANDLE_INVALID(0x00000082)";
					break;
				case 0x090:
					strErrorMessage += "CKR_OPERATION_ACTIVE(0x00000090)";
					break;
				case 0x091:
					strErrorMessage += "CKR_OPERATION_NOT_INITIALIZED(0x00000091)";
					break;
				case 0x0A0:
					strErrorMessage += "CKR_PIN_INCORRECT(0x000000A0)";
					break;
				case 0x0A1:
					strErrorMessage += "CKR_PIN_INVALID(0x000000A1)";
					break;
				case 0x0A2:
					strErrorMessage += "CKR_PIN_LEN_RANGE(0x000000A2)";
					break;
				case 0x0A3:
					strErrorMessage += "CKR_PIN_EXPIRED(0x000000A3)";
					break;
				case 0x0A4:
					strErrorMessage += "CKR_PIN_LOCKED(0x000000A4)";
					break;
				case 0x0B0:
					strErrorMessage += "CKR_SESSION_CLOSED(0x000000B0)";
					break;
				case 0x0B1:
					strErrorMessage += "CKR_SESSION_COUNT(0x000000B1)";
					break;
				case 0x0B3:
					strErrorMessage += "CKR_SESSION_HANDLE_INVALID(0x000000B3)";
					break;
				case 0x0B4:
					strErrorMessage += "CKR_SESSION_PARALLEL_NOT_SUPPORTED(0x000000B4)";
					break;
				case 0x0B5:
					strErrorMessage += "CKR_SESSION_READ_ONLY(0x000000B5)";
					break;
				case 0x0B6:
					strErrorMessage += "CKR_SESSION_EXISTS(0x000000B6)";
					break;
				case 0x0B7:
					strErrorMessage += "CKR_SESSION_READ_ONLY_EXISTS(0x000000B7)";
					break;
				case 0x0B8:
					strErrorMessage += "CKR_SESSION_READ_WRITE_SO_EXISTS(0x000000B8)";
					break;
				case 0x0C0:
					strErrorMessage += "CKR_SIGNATURE_INVALID(0x000000C0)";
					break;
				case 0x0C1:
					strErrorMessage += "CKR_SIGNATURE_LEN_RANGE(0x000000C1)";
					break;
				case 0x0D0:
					strErrorMessage += "CKR_TEMPLATE_INCOMPLETE(0x000000D0)";
					break;
				case 0x0D1:
					strErrorMessage += "CKR_TEMPLATE_INCONSISTENT(0x000000D1)";
					break;
				case 0x0E0:
					strErrorMessage += "CKR_TOKEN_NOT_PRESENT(0x000000E0)";
					break;
				case 0x0E1:
					strErrorMessage += "CKR_TOKEN_NOT_RECOGNIZED(0x000000E1)";
					break;
				case 0x0E2:
					strErrorMessage += "CKR_TOKEN_WRITE_PROTECTED(0x000000E2)";
					break;
				case 0x0F0:
					strErrorMessage += "CKR_UNWRAPPING_KEY_HANDLE_INVALID(0x000000F0)";
					break;
				case 0x0F1:
					strErrorMessage += "CKR_UNWRAPPING_KEY_SIZE_RANGE(0x000000F1)";
					break;
				case 0x0F2:
					strErrorMessage += "CKR_UNWRAPPING_KEY_TYPE_INCONSISTENT(0x000000F2)";
					break;
				case 0x100:
					strErrorMessage += "CKR_USER_ALREADY_LOGGED_IN(0x00000100)";
					break;
				case 0x101:
					strErrorMessage += "CKR_USER_NOT_LOGGED_IN(0x00000101)";
					break;
				case 0x102:
					strErrorMessage += "CKR_USER_PIN_NOT_INITIALIZED(0x00000102)";
					break;
				case 0x103:
					strErrorMessage += "CKR_USER_TYPE_INVALID(0x00000103)";
					break;
				case 0x104:
					strErrorMessage += "CKR_USER_ANOTHER_ALREADY_LOGGED_IN(0x00000104)";
					break;
				case 0x105:
					strErrorMessage += "CKR_USER_TOO_MANY_TYPES(0x00000105)";
					break;
				case 0x110:
					strErrorMessage += "CKR_WRAPPED_KEY_INVALID(0x00000110)";
					break;
				case 0x112:
					strErrorMessage += "CKR_WRAPPED_KEY_LEN_RANGE(0x00000112)";
					break;
				case 0x113:
					strErrorMessage += "CKR_WRAPPING_KEY_HANDLE_INVALID(0x00000113)";
					break;
				case 0x114:
					strErrorMessage += "CKR_WRAPPING_KEY_SIZE_RANGE(0x00000114)";
					break;
				case 0x115:
					strErrorMessage += "CKR_WRAPPING_KEY_TYPE_INCONSISTENT(0x00000115)";
					break;
				case 0x120:
					strErrorMessage += "CKR_RANDOM_SEED_NOT_SUPPORTED(0x00000120)";
					break;
				case 0x121:
					strErrorMessage += "CKR_RANDOM_NO_RNG(0x00000121)";
					break;
				case 0x130:
					strErrorMessage += "CKR_DOMAIN_PARAMS_INVALID(0x00000130)";
					break;
				case 0x150:
					strErrorMessage += "CKR_BUFFER_TOO_SMALL(0x00000150)";
					break;
				case 0x160:
					strErrorMessage += "CKR_SAVED_STATE_INVALID(0x00000160)";
					break;
				case 0x170:
					strErrorMessage += "CKR_INFORMATION_SENSITIVE(0x00000170)";
					break;
				case 0x180:
					strErrorMessage += "CKR_STATE_UNSAVEABLE(0x00000180)";
					break;
				case 0x190:
					strErrorMessage += "CKR_CRYPTOKI_NOT_INITIALIZED(0x00000190)";
					break;
				case 0x191:
					strErrorMessage += "CKR_CRYPTOKI_ALREADY_INITIALIZED(0x00000191)";
					break;
				case 0x1A0:
					strErrorMessage += "CKR_MUTEX_BAD(0x000001A0)";
					break;
				case 0x1A1:
					strErrorMessage += "CKR_MUTEX_NOT_LOCKED(0x000001A1)";
					break;
				case 0x1B0:
					strErrorMessage += "CKR_NEW_PIN_MODE(0x000001B0)";
					break;
				case 0x1B1:
					strErrorMessage += "CKR_NEXT_OTP(0x000001B1)";
					break;
				case 0x200:
					strErrorMessage += "CKR_FUNCTION_REJECTED(0x00000200)";
					break;
				// Codes without a case are shown as eight hex digits; for example, 0x80000001
				// gives CKR_VENDOR_DEFINED(0x80000001).
				default:
					strErrorMessage += "CKR_VENDOR_DEFINED(0x" + err.ToString ("X8") + ")";
					break;
			}
			// All failures share ErrorCodePkcs11 (900); the native code appears only inside the
			// message.
			throw new NativeException(ErrorCodePkcs11, strErrorMessage);
		}

		/*
		 * helper methods
		 */

		private void ResetState()
		{
			// Clears everything tied to one login or slot choice, but leaves the library path,
			// _listMode, _userType, the slot list and _session as they are.
			_pin = "";
			_loggedIn = false;
			_currentKeyIndex = -1;
			_slotId = InvalidSlot;
			_certificateMode = CertificateModeDefault;
			_keyId = ByteConstants.Empty;
			_keyLength = -1;
			_algorithmParameter = ByteConstants.Empty;
			_selectedKeyId = ByteConstants.Empty;
			_wrappedKey = ByteConstants.Empty;
			_keys.Clear ();
		}

		private TemplateAttribute CreateAttribute(int e, byte[] o)
		{
			// Allocates unmanaged memory for a non-empty value and copies the value in; the caller
			// must release it through FreeTemplate. A null or empty value gives a zero pointer and
			// zero length, with nothing allocated.
			TemplateAttribute val = new TemplateAttribute();
			val.AttributeType = e;
			if (o != null && o.Length > 0) {
				val.ValueLength = o.Length;
				val.ValuePointer = Marshal.AllocHGlobal (o.Length);
				Marshal.Copy (o, 0, val.ValuePointer, o.Length);
			} else {
				val.ValueLength = 0;
				val.ValuePointer = IntPtr.Zero;
			}

			return val;
		}

		private IntPtr MarshalTemplate(TemplateAttribute[] e)
		{
			// One unmanaged block holds the structures back to back at SizeOf stride; for example,
			// three 24-byte entries take 72 bytes. The value pointers inside still point to the
			// separate blocks from CreateAttribute.
			IntPtr ptrList = Marshal.AllocHGlobal (Marshal.SizeOf<TemplateAttribute> () * e.Length);
			long ptrValue = ptrList.ToInt64 ();
			for (int i = 0; i < e.Length; i++) {
				IntPtr ptrTemp = new IntPtr (ptrValue + i * Marshal.SizeOf<TemplateAttribute> ());
				// fDeleteOld is false because the block is freshly allocated and holds nothing to
				// release.
				Marshal.StructureToPtr (e [i], ptrTemp, false);
			}
			return ptrList;
		}

		private TemplateAttribute[] ReadTemplate(IntPtr e, int o)
		{
			// Reads o structures from native memory at the same stride that MarshalTemplate
			// writes, so a block it wrote reads back entry for entry.
			TemplateAttribute[] ptr = new TemplateAttribute[o];
			long ptrValue = e.ToInt64 ();
			for (int i = 0; i < o; i++) {
				IntPtr ptrTemp = new IntPtr (ptrValue + i * Marshal.SizeOf<TemplateAttribute> ());
				ptr [i] = (TemplateAttribute) Marshal.PtrToStructure (ptrTemp, typeof(TemplateAttribute));
			}
			return ptr;
		}

		private AttributeBuffer CreateAttributeBuffer(int e, byte[] o)
		{
			// Same allocation rules as CreateAttribute, for the AttributeBuffer layout.
			AttributeBuffer val = new AttributeBuffer();
			val.AttributeType = e;
			if (o != null && o.Length > 0) {
				val.ValuePointer = Marshal.AllocHGlobal (o.Length);
				Marshal.Copy (o, 0, val.ValuePointer, o.Length);
				val.ValueLength = o.Length;
			} else {
				val.ValuePointer = IntPtr.Zero;
				val.ValueLength = 0;
			}
			return val;
		}

		private string FindCertificate(byte[] e)
		{
			// Returns the PEM text of the first token certificate whose CKA_ID equals the given
			// id, or an empty string when none matches.
			string result = "";
			TemplateAttribute[] dupTempl = null;
			try {
				TemplateAttribute templClassAttr = CreateAttribute (AttributeClass, ToLongBytes (ObjectClassCertificate));
				TemplateAttribute templTokenAttr = CreateAttribute (AttributeToken, new byte[] { 1 });
				TemplateAttribute templkeyIdAttr = CreateAttribute (AttributeId, e);

				dupTempl = new TemplateAttribute[] { templClassAttr, templTokenAttr, templkeyIdAttr };
				ulong[] objs = FindObjects (dupTempl);
				// When several certificates share the id, only the first match is read.
				if (objs.Length > 0) {
					int[] readAttrTypes = new int[]{AttributeValue};
					TemplateAttribute[] tmpl = null;
					try {
						tmpl = GetAttributes (objs [0], readAttrTypes);
						byte[] bytes = new byte[tmpl [0].ValueLength];
						Marshal.Copy (tmpl [0].ValuePointer, bytes, 0, bytes.Length);
						return StringUtil.GetString (StringUtil.ToPem (bytes, "CERTIFICATE"));
					} finally {
						if (tmpl != null) {
							FreeTemplate (tmpl);
						}
					}
				}
			} finally {
				if (dupTempl != null)
					FreeTemplate (dupTempl);
			}
			return result;
		}

		private string GetPublicKeyPem(byte[] e)
		{
			// Finds the token public key with the given id and exports it, letting ExportPublicKey
			// read the key type; returns an empty string when no key matches.
			ulong pubKey = FindKeyById (e, false);
			if (pubKey == 0)
				return "";
			return ExportPublicKey (pubKey, -1);
		}

		private ulong FindKeyById(byte[] e, bool o)
		{
			// Returns the handle of the first token key of the chosen class (private when o is
			// true) with the given CKA_ID, or 0 when there is none. The template is freed even
			// when the search throws.
			TemplateAttribute[] dupTemplates = null;
			try {
				TemplateAttribute templClassAttr = CreateAttribute (AttributeClass, ToLongBytes (o ? ObjectClassPrivateKey : ObjectClassPublicKey));
				TemplateAttribute templTokenAttr = CreateAttribute (AttributeToken, new byte[] { 1 });
				TemplateAttribute templKeyIdAttr = CreateAttribute (AttributeId, e);

				dupTemplates = new TemplateAttribute[] { templClassAttr, templTokenAttr, templKeyIdAttr };
				ulong[] keys = FindObjects (dupTemplates);
				return (keys.Length > 0) ? keys [0] : 0;
			} finally {
				if (dupTemplates != null) {
					FreeTemplate (dupTemplates);
				}
			}
		}

		private ulong FindKeyHandle(byte[] e, byte[] o, byte[] s, bool b)
		{
			// Chooses the private or public key class, then passes the id, subject and label to
			// FindMatchingObject.
			byte[] val = ToLongBytes (b ? ObjectClassPrivateKey : ObjectClassPublicKey);
			return FindMatchingObject (val, e, o, s);
		}

		private void FindKeyPair(byte[] e, byte[] o, byte[] s, ulong[] b)
		{
			// The out array must have exactly two elements, filled with the public key at 0 and
			// the private key at 1; any other array is left untouched.
			if (b == null || b.Length != 2)
				return;
			b [0] = FindKeyHandle (e, o, s, false);
			b [1] = FindKeyHandle (e, o, s, true);
		}

		private ulong FindCertificateHandle(byte[] e, byte[] o, byte[] s)
		{
			byte[] val = ToLongBytes (ObjectClassCertificate);
			return FindMatchingObject (val, e, o, s);
		}

		private string ExportPublicKey(ulong e, int o)
		{
			int[] readAttrTypes = null;
			TemplateAttribute[] tmpl;
			// A negative type means unknown, so CKA_KEY_TYPE is read first.
			if (o < 0) {
				tmpl = null;
				try {
					readAttrTypes = new int[] { AttributeKeyType };
					tmpl = GetAttributes (e, readAttrTypes);
					o = Marshal.ReadInt32 (tmpl [0].ValuePointer);
				} finally {
					if (tmpl != null) {
						FreeTemplate (tmpl);
					}
				}
			}

			// For RSA, the modulus and exponent are read, passed through Normalize and encoded by
			// KeyCodec as Base64 text.
			if (o == KeyTypeRsa) {
				readAttrTypes = new int[]{AttributeModulus, AttributePublicExponent};
				TemplateAttribute[] tmpl2 = null;
				try {
					tmpl2 = GetAttributes (e, readAttrTypes);
					RSAParameters rsaParams = new RSAParameters ();
					rsaParams.Modulus = new byte[tmpl2 [0].ValueLength];
					Marshal.Copy (tmpl2 [0].ValuePointer, rsaParams.Modulus, 0, rsaParams.Modulus.Length);
					rsaParams.Exponent = new byte[tmpl2 [1].ValueLength];
					Marshal.Copy (tmpl2 [1].ValuePointer, rsaParams.Exponent, 0, rsaParams.Exponent.Length);
					BigNumberConverter.Normalize (ref rsaParams);
					return KeyCodec.RsaToPkcs8Base64 (rsaParams);
				} finally {
					if (tmpl2 != null) {
						FreeTemplate (tmpl2);
					}
				}
			} else if (o == KeyTypeEc) {
				// For EC, CKA_EC_PARAMS and CKA_EC_POINT are both DER. Tag 48 (a DER SEQUENCE)
				// marks explicit curve parameters, and any other element, such as a curve OID, is
				// handed whole to LoadDomain.
				readAttrTypes = new int[]{AttributeEcParams, AttributeEcPoint};
				TemplateAttribute[] tmpl2 = null;
				CurveParameters privEC = new CurveParameters ();
				try {
					tmpl2 = GetAttributes (e, readAttrTypes);
					byte[] encParams = new byte[tmpl2 [0].ValueLength];
					Marshal.Copy (tmpl2 [0].ValuePointer, encParams, 0, encParams.Length);
					DerWriter PEnc = new DerWriter (encParams);
					PEnc.ReadNext ();
					if (PEnc.GetTag () == 48) {
						EcDomainParameters oid = KeyCodec.ReadEcPrivateKey (PEnc.GetContent ());
						privEC.Domain = CurveRegistry.FromDomain (oid);
					} else {
						privEC.LoadDomain (PEnc.GetEncoded ());
					}

					encParams = new byte[tmpl2 [1].ValueLength];
					Marshal.Copy (tmpl2 [1].ValuePointer, encParams, 0, encParams.Length);
					// The point attribute is parsed as one DER element, and its content, the
					// encoded point, becomes the public point.
					PEnc = new DerWriter (encParams);
					PEnc.ReadNext ();
					privEC.SetPublicPoint (PEnc.GetContent ());
					return KeyCodec.EcToPkcs8Base64 (privEC, true);
				} finally {
					if (tmpl2 != null) {
						FreeTemplate (tmpl2);
					}
				}
			}
			// Key types other than RSA and EC give an empty string.
			return "";
		}

		private Certificate2 CreateKeyCertificate(ulong e)
		{
			TemplateAttribute[] attribValues = GetAttributes (e, new int[]{AttributeClass});
			// CKA_CLASS is read as eight bytes when more than four came back and as four
			// otherwise, so both native word widths work.
			int objectClass = (attribValues [0].ValueLength > 4) ? (int) (Marshal.ReadInt64 (attribValues [0].ValuePointer)) : Marshal.ReadInt32 (attribValues [0].ValuePointer);
			FreeTemplate (attribValues);
			Certificate2 keyInfo = new Certificate2 ();

			TemplateAttribute[] tmpl = null;
			// A secret key returns the default Certificate2 created above.
			if (objectClass == ObjectClassSecretKey) {
				byte[] keyData = null;
				try {
					tmpl = GetAttributes (e, new int[]{AttributeKeyType, AttributeValue});

					int keyType = 0;
					if (tmpl [0].ValueLength <= 4)
						keyType = Marshal.ReadInt32 (tmpl [0].ValuePointer);
					else
						keyType = (int) Marshal.ReadInt64 (tmpl [0].ValuePointer);

					keyData = new byte[tmpl [1].ValueLength];
					Marshal.Copy (tmpl [1].ValuePointer, keyData, 0, keyData.Length);
				} finally {
					if (tmpl != null) {
						FreeTemplate (tmpl);
					}
				}
				return keyInfo;
			}
			// Private and public keys are both read as an RSA modulus and exponent. For the
			// counterpart handle, _keyId is searched, so a key of the other class with that id
			// fills the missing entry, or 0 does when none matches.
			if (objectClass == ObjectClassPrivateKey || objectClass == ObjectClassPublicKey) {
				RSAParameters param = new RSAParameters ();
				try {
					tmpl = GetAttributes (e, new int[]{AttributeModulus, AttributePublicExponent});
					param.Modulus = new byte[tmpl [0].ValueLength];
					Marshal.Copy (tmpl [0].ValuePointer, param.Modulus, 0, param.Modulus.Length);
					param.Exponent = new byte[tmpl [1].ValueLength];
					Marshal.Copy (tmpl [1].ValuePointer, param.Exponent, 0, param.Exponent.Length);
					BigNumberConverter.Normalize (ref param);
				} finally {
					if (tmpl != null) {
						FreeTemplate (tmpl);
					}
				}

				Hashtable attrs = new Hashtable ();
				ThreadWaiter.Put (attrs, "PKCS11_PUBLIC_KEY_PEM", KeyCodec.RsaToPkcs8Base64 (param));
				ThreadWaiter.Put (attrs, "PKCS11_CERT_NAME", "");
				ThreadWaiter.Put (attrs, "PKCS11_KEY_ID", _keyId);
				ThreadWaiter.Put (attrs, "PKCS11_CERT_SUBJECT", ByteConstants.Empty);
				ThreadWaiter.Put (attrs, "PKCS11_PRIVATE_KEY_HANDLE", objectClass == ObjectClassPrivateKey ? e : FindKeyById (_keyId, true));
				ThreadWaiter.Put (attrs, "PKCS11_PUBLIC_KEY_HANDLE", objectClass == ObjectClassPublicKey ? e : FindKeyById (_keyId, false));

				return new Certificate2 (20, BuildPemFromAttributes (attrs), _pin, "*");
			}

			// Any other class, such as a certificate, gives null.
			return null;
		}

		private string GetCertificateOrKey(byte[] e)
		{
			// A null or empty id returns an empty string without touching the token.
			if (e == null || e.Length == 0)
				return "";
			string result = FindCertificate (e); // retrieve the certificate from the device according to the given key id
			if (!StringUtil.IsEmpty (result))
				return result;
			// no certificate, fall back to the public key
			return GetPublicKeyPem (e);
		}

		private void FindKeyPairById(byte[] e, ulong[] o)
		{
			// Same two-element contract as FindKeyPair, but matching on CKA_ID only.
			if (o == null || o.Length != 2)
				return;
			o [0] = FindKeyById (e, false);
			o [1] = FindKeyById (e, true);
		}

		private ulong GetPrivateKeyHandle(int e)
		{
			// Throws when the index is at or past the end of _keys, or when the record's private
			// key handle is 0.
			if (e >= _keys.Size ())
				throw new NativeException (202, "CurrentKey is out of the Certificate's boundary");
			ulong curPrivKey = (ulong) ThreadWaiter.Get (((Certificate2) _keys.ItemAt (e)).GetStoreAttributes (), "PKCS11_PRIVATE_KEY_HANDLE");
			if (curPrivKey == 0)
				throw new NativeException (202, "No private key is available for the current key");
			return curPrivKey;
		}

		private ulong GetPublicKeyHandle(int e)
		{
			// Same checks as GetPrivateKeyHandle, applied to the public key handle, which
			// LoadObjects records fill with the certificate's handle.
			if (e >= _keys.Size ())
				throw new NativeException (202, "CurrentKey is out of the Certificate's boundary");
			ulong curPubKey = (ulong) ThreadWaiter.Get (((Certificate2) _keys.ItemAt (e)).GetStoreAttributes (), "PKCS11_PUBLIC_KEY_HANDLE");
			if (curPubKey == 0)
				throw new NativeException (202, "No public key is available for the current key");
			return curPubKey;
		}

		private ulong GetKeyHandle(int e)
		{
			// Prefers the private key handle and falls back to the public one; the fallback may
			// itself be 0.
			if (e < 0 || e >= _keys.Size ())
				throw new NativeException (202, "CurrentKey is out of the Certificate's boundary");
			Certificate2 curCard = (Certificate2) _keys.ItemAt (e);
			ulong curKey = (ulong) ThreadWaiter.Get (curCard.GetStoreAttributes (), "PKCS11_PRIVATE_KEY_HANDLE");
			if (curKey > 0)
				return curKey;
			return (ulong) ThreadWaiter.Get (curCard.GetStoreAttributes (), "PKCS11_PUBLIC_KEY_HANDLE");
		}
		#endregion

		// Due to the platform difference for ulong and long
		// we read 4byte-size or 8byte-size data depending on the size of ulong
		#region utility functions for reading handle of Object
		public static bool IsLongEightBytes()
		{
			// CLong has the size of the C long type behind PKCS#11 CK_ULONG: 4 bytes on Windows
			// and on 32-bit systems, 8 bytes on 64-bit Unix-like systems.
			return Marshal.SizeOf (typeof (CLong)) == 8;
		}

		public static byte[] ToLongBytes(int e)
		{
			// Encodes an int at native word width in machine byte order; for example, 3 gives 03
			// 00 00 00 00 00 00 00 on a 64-bit little-endian Linux host and 03 00 00 00 on
			// Windows.
			return IsLongEightBytes () ? BitConverter.GetBytes ((long) e) : BitConverter.GetBytes (e);
		}
		#endregion

		#region structures

		/// <summary>
		/// Mirrors the native attribute record: type, value pointer and value length. Pack = 1
		/// keeps the fields adjacent with no padding, so on Windows x64 the 4-byte type is followed
		/// directly by the 8-byte pointer.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack = 1)]
		internal struct TemplateAttribute
		{
			private CLong _type;
			public int AttributeType {
				get { return (int) _type.Value; }
				set { _type = new CLong (value); }
			}

			public IntPtr ValuePointer;

			private CLong _length;
			/// <summary>
			/// The native length is cast to int, so an all-ones length reads as -1; the callers'
			/// checks of ValueLength &lt;= 0 and their Math.Max clamp treat it as empty.
			/// </summary>
			public int ValueLength {
				get { return (int) _length.Value; }
				set { _length = new CLong (value); }
			}
		};

		/// <summary>
		/// Native slot description: 64- and 32-byte blank-padded text fields, then flags, then the
		/// hardware and firmware versions.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack = 1)]
		internal struct SlotInfo
		{
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] SlotDescription;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ManufacturerId;

			private CLong _flags;
			public int Flags {
				get { return (int) _flags.Value; }
				set { _flags = new CLong (value); }
			}

			public Pkcs11Version HardwareVersion;
			public Pkcs11Version FirmwareVersion;
		};

		/// <summary>
		/// Native token record; the fixed text fields are byte arrays, and the counts and memory
		/// sizes keep native width through CLong and IntPtr so that later fields line up.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack = 1)]
		internal struct TokenInfo
		{
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] Label;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ManufacturerId;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] Model;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] SerialNumber;

			private CLong _flags;
			public int Flags {
				get { return (int) _flags.Value; }
				set { _flags = new CLong (value); }
			}

			public CLong MaxSessionCount;
			public CLong SessionCount;
			public CLong MaxRwSessionCount;
			public CLong RwSessionCount;
			public CLong MaxPinLength;
			public CLong MinPinLength;
			public IntPtr TotalPublicMemory;
			public IntPtr FreePublicMemory;
			public IntPtr TotalPrivateMemory;
			public IntPtr FreePrivateMemory;
			public Pkcs11Version TokenHardwareVersion;
			public Pkcs11Version TokenFirmwareVersion;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] UtcTime;
		};

		/// <summary>
		/// Same layout as TemplateAttribute; CreateAttributeBuffer fills it.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack = 1)]
		internal struct AttributeBuffer
		{
			private CLong _type;
			public int AttributeType {
				get { return (int) _type.Value; }
				set { _type = new CLong (value); }
			}

			public IntPtr ValuePointer;

			private CLong _length;
			public int ValueLength {
				get { return (int) _length.Value; }
				set { _length = new CLong (value); }
			}
		};

		/// <summary>
		/// Two one-byte arrays, major then minor, forming a two-byte native version.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, Pack = 1)]
		internal struct Pkcs11Version
		{
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Major;
			[MarshalAs (UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Minor;
		};

		#endregion

		#region delegates

		/// <summary>
		/// Cdecl is the calling convention used to call the native functions, and each delegate
		/// returns the PKCS#11 result code.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int InitializeDelegate(IntPtr initArgs);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int FinalizeDelegate(IntPtr reserved);
		/// <summary>
		/// Called first with a null array to get the count and then with a buffer; the uint element
		/// type is why MonitorSlots doubles the buffer on eight-byte platforms.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int GetSlotListDelegate(bool tokenPresent, uint[] slotList, ref IntPtr count);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int GetSlotInfoDelegate(IntPtr slotId, IntPtr slotInfo);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int OpenSessionDelegate(IntPtr slotId, IntPtr flags, IntPtr pApplication, SessionNotifyDelegate notify, ref IntPtr hSession);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int CloseSessionDelegate(IntPtr hSession);
		/// <summary>
		/// The PIN goes as a string with an explicit length; Login passes null with length 0 for
		/// its no-PIN attempt.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int LoginDelegate(IntPtr hSession, IntPtr userType, string pin, IntPtr pinLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int LogoutDelegate(IntPtr hSession);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int FindObjectsInitDelegate(IntPtr hSession, IntPtr template, IntPtr count);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int FindObjectsDelegate(IntPtr hSession, IntPtr[] hObjects, IntPtr maxObjectCount, ref IntPtr objectCount);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int CancelOperationDelegate(IntPtr hSession);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int GetAttributeDelegate(IntPtr hSession, IntPtr hObject, IntPtr template, IntPtr count);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int GetTokenInfoDelegate(IntPtr slotId, IntPtr info);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int DecryptInitDelegate(IntPtr hSession, IntPtr mechanism, IntPtr key);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int SignDelegate(IntPtr hSession, byte[] data, IntPtr dataLen, IntPtr signature, ref IntPtr signatureLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int SignInitDelegate(IntPtr hSession, IntPtr mechanism, IntPtr key);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int VerifyDelegate(IntPtr hSession, byte[] data, IntPtr dataLen, byte[] signature, IntPtr signatureLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int VerifyInitDelegate(IntPtr hSession, IntPtr mechanism, IntPtr key);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int EncryptDelegate(IntPtr hSession, byte[] data, IntPtr dataLen, IntPtr encryptedData, ref IntPtr encryptedDataLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int EncryptInitDelegate(IntPtr hSession, IntPtr mechanism, IntPtr key);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int DecryptDelegate(IntPtr hSession, byte[] encryptedData, IntPtr encryptedDataLen, IntPtr data, ref IntPtr dataLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int EncryptUpdateDelegate(IntPtr hSession, byte[] part, IntPtr partLen, IntPtr encryptedPart, ref IntPtr encryptedPartLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int DecryptUpdateDelegate(IntPtr hSession, byte[] encryptedPart, IntPtr encryptedPartLen, IntPtr part, ref IntPtr partLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int CreateObjectDelegate(IntPtr hSession, IntPtr mechanism, IntPtr template, IntPtr count, ref IntPtr hKey);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int GenerateKeyPairDelegate(IntPtr hSession, IntPtr mechanism, IntPtr pubKeyTemp, IntPtr pubKeyAttrCount, IntPtr privKeyTemp, IntPtr privKeyAttrCount, ref IntPtr pubKeyHandle, ref IntPtr privKeyHandle);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int WrapKeyDelegate(IntPtr hSession, IntPtr mechanism, IntPtr hWrappingKey, IntPtr hkey, IntPtr wrappedKey, ref IntPtr wrappedKeyLen);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int UnwrapKeyDelegate(IntPtr hSession, IntPtr mechanism, IntPtr hwrappingKey, IntPtr wrappedKey, IntPtr wrappedKeyLen, IntPtr template, IntPtr count, ref IntPtr hKey);
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int DestroyObjectDelegate(IntPtr hSession, IntPtr hObject);
		/// <summary>
		/// slotId receives the id of the changed slot as a uint.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int WaitForSlotEventDelegate(IntPtr flags, ref uint slotId, IntPtr pReserved);
		/// <summary>
		/// Callback type for the open-session call; Login passes null.
		/// </summary>
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		private delegate int SessionNotifyDelegate(uint hSession, uint evt, IntPtr pApplication);

		#endregion
	}
}
