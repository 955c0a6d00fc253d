/*
 * Manages an OpenPGP keyring and a selected current key. It loads keyring files or byte data, then
 * lists, imports, creates, edits, exports, revokes and deletes keys, and exposes many settings
 * through named configuration entries. Every public operation packs its arguments into an object
 * array and passes a numeric id to IntrnlInvoke. IntrnlInvoke dispatches to the matching *Imp
 * method and turns a BinaryPGPException into an error event before rethrowing it. Most edits act
 * on currentKey, which SetInternalCurrentKey keeps parented to this instance. Listing calls clear
 * processListResult, and the Fire*Imp callbacks then append one tab-separated row per item, raise
 * events on the owning KeyManager and write level-filtered log messages.
 */
using System.Text;

namespace nsoftware.IPWorksEncrypt {
	internal sealed class PGPKeys : InternalPGPKeys {
		/// <summary>
		/// Values of _keyringFormat: they choose the default keyring file names, and SaveKeyringImp
		/// writes the kbx form only for KeyringFormatKbx.
		/// </summary>
		private const int KeyringFormatPubring = 1;
		private const int KeyringFormatKbx = 2;
		/// <summary>
		/// Public key algorithm ids compared with PublicKeyAlgorithmNameToId in CreateKeyImp; for
		/// these two, the minimum hash size comes from the curve size instead of the key length.
		/// </summary>
		private const byte PublicKeyAlgorithmEcdsa = 19;
		private const byte PublicKeyAlgorithmEddsa = 22;
		/// <summary>
		/// Armor block types passed to ArmorEncoder.Encode; RevokeKeyImp also armors its revocation
		/// output with ArmorPublicKey.
		/// </summary>
		private const int ArmorPublicKey = 1;
		private const int ArmorSecretKey = 2;
		/// <summary>
		/// List kinds passed to AlgorithmIdsToNames when the current key's preferred algorithm ids
		/// are turned into names.
		/// </summary>
		private const int AlgorithmListSymmetric = 11;
		private const int AlgorithmListHash = 21;
		private const int AlgorithmListCompression = 22;
		/// <summary>
		/// Error codes raised below; 114 covers missing keys, missing secret parts and failed
		/// lookups.
		/// </summary>
		private const int KeyErrorCode = 114;
		private const int InvalidUserIdErrorCode = 121;
		private const int EmptyPassphraseErrorCode = 122;
		private const int UnsupportedHashErrorCode = 126;
		private const int SelfRevokerErrorCode = 138;

		/// <summary>
		/// Never null after construction, because the constructor and SetInternalCurrentKey always
		/// assign a Key object.
		/// </summary>
		private Key currentKey;
		private int _publicKeyLength;
		private int _dsaPublicSubKeyLength;
		private int _keyUsage;
		private int _subkeyUsage;
		private int _keyValidityTime;
		/// <summary>
		/// 0 silences all logging. Log needs 1; LogDetailed, LogKey and LogPackets need 2; LogDebug
		/// and the full packet and key dumps need 3. The default is 1.
		/// </summary>
		private int logLevel;
		private bool _importAllKeys;
		private bool _autoSelectHashAlgorithm;
		private bool _createRsaSubkeyForEncrypt;
		/// <summary>
		/// Exposed as AllowEmptyPassword. When false, ChangePassphraseImp rejects a null or empty
		/// passphrase; the value is also handed to keyring.CreateKey.
		/// </summary>
		private bool _keepEmptyPassphrase;
		private bool _initialized;
		private int _revocationCode;
		private int _keySelectionMethod;
		private int _keyringFormat;
		private BinaryStringData _keyringDir = new BinaryStringData();
		private Keyring keyring = new Keyring();
		/// <summary>
		/// Collects the rows appended by KeyringStatusList during a listing call; it is cleared at
		/// the start of each listing and its text is returned as the result.
		/// </summary>
		private BinaryStringData processListResult = new BinaryStringData();
		private BinaryStringData _revocationResult = new BinaryStringData();
		private BinaryStringData _publicKeySignatureHashAlgorithm = new BinaryStringData();
		private BinaryStringData _keyEncryptionAlgorithm = new BinaryStringData();
		private BinaryStringData _publicKeyAlgorithm = new BinaryStringData();
		private BinaryStringData _subKeyAlgorithm = new BinaryStringData();
		private BinaryStringData _curve = new BinaryStringData();
		private BinaryStringData _subkeyCurve = new BinaryStringData();
		/// <summary>
		/// An empty value means the default file name for the current _keyringFormat; see
		/// GetPublicKeyringFile and SetPublicKeyringFile.
		/// </summary>
		private BinaryStringData _publicKeyringFile = new BinaryStringData();
		private BinaryStringData _secretKeyringFile = new BinaryStringData();
		private BinaryStringData _revocationReason = new BinaryStringData();
		/// <summary>
		/// Receives every event. It stays null when the constructor's owner is not a KeyManager,
		/// and then every Raise* call, FireError and all logging do nothing.
		/// </summary>
		private KeyManager keyManager = null;

		/// <summary>
		/// SetDefaultValue runs first, so the settings exist before the keyring and the first
		/// current key are linked to this instance. Key selection method 2 and the pubring format
		/// are the starting values.
		/// </summary>
		public PGPKeys(object owner, object innerOwner) : base(innerOwner) {
			if (owner is KeyManager) {
				this.keyManager = (KeyManager)owner;
			}
			SetDefaultValue();

			keyring.SetParent(this);

			currentKey = new Key();
			currentKey.SetParentObject(this);
			currentKey.SetParentKeys(this);
			_keySelectionMethod = 2;
			// default value for Keyring format is pubring.gpg
			_keyringFormat = KeyringFormatPubring;
		}

		public Key GetInternalCurrentKey() {
			return currentKey;
		}

		/// <summary>
		/// A null value is replaced by a fresh Key, so callers can pass the result of a failed
		/// lookup directly. Every key installed here is re-parented to this instance.
		/// </summary>
		public void SetInternalCurrentKey(Key value) {
			currentKey = value == null ? new Key() : value;
			currentKey.SetParentObject(this);
			currentKey.SetParentKeys(this);
		}

		public string GetKeyringDir() {
			return _keyringDir.GetString();
		}

		/// <summary>
		/// The keyring is reset before anything else, so a failing Load leaves it empty. An empty
		/// directory with no custom file names only clears the current key. Otherwise the files are
		/// loaded and the current key becomes whatever GetKey("*") returns. The directory string is
		/// stored only after the load returns.
		/// </summary>
		public void SetKeyringDir(string value) {
			keyring.Reset();
			if (PGPUtils.IsNullOrEmpty(value) && _publicKeyringFile.GetLength() == 0 && _secretKeyringFile.GetLength() == 0) {
				SetInternalCurrentKey(null);
			} else {
				keyring.Load(value, _publicKeyringFile.GetString(), _secretKeyringFile.GetString());
				SetInternalCurrentKey(keyring.GetKey("*"));
			}
			_keyringDir.SetString(value);
		}

		/// <summary>
		/// The stored directory is cleared because the keys now come from memory. When both lengths
		/// are 0, nothing is loaded and the current key becomes an empty Key.
		/// </summary>
		public void SetKeyringData(byte[] publicData, int publicDataLength, byte[] secretData, int secretDataLength) {
			keyring.Reset();
			_keyringDir.Clear();
			if (publicDataLength == 0 && secretDataLength == 0) {
				SetInternalCurrentKey(null);
			} else {
				keyring.LoadData(publicData, publicDataLength, secretData, secretDataLength);
				SetInternalCurrentKey(keyring.GetKey("*"));
			}
		}

		public int GetKeySelectionMethod() {
			return _keySelectionMethod;
		}

		public void SetKeySelectionMethod(int value) {
			_keySelectionMethod = value;
		}

		public int GetCurrentKeyPrimaryKeyUsageFlags() {
			return currentKey.GetPrimaryKeyUsageFlags();
		}
		/// <summary>
		/// Each public operation below only packs its arguments and passes a method id to
		/// IntrnlInvoke. The ids follow no call order: for example, LoadKeyring uses 14 and
		/// AddSubkey uses 19.
		/// </summary>
		public string ListKeys() {
			return IntrnlInvoke(0, null);
		}
		public void SaveKeyring(string dir) {
			object[] arr = new object[] { dir };
			IntrnlInvoke(1, arr);
		}
		public void ImportKey(string path, string userId) {
			object[] arr = new object[] { path, userId };
			IntrnlInvoke(2, arr);
		}
		public void ImportKeyData(byte[] keyData, string userId) {
			// The length is read from the array before dispatch, so a null array throws here,
			// before IntrnlInvoke can raise the error event.
			int keyDataLength = keyData.Length;
			object[] arr = new object[] { keyData, keyDataLength, userId };
			IntrnlInvoke(16, arr);
		}
		public void DeleteKey(string id) {
			object[] arr = new object[] { id };
			IntrnlInvoke(3, arr);
		}
		public void CreateKey(string userId, string passphrase) {
			object[] arr = new object[] { userId, passphrase };
			IntrnlInvoke(4, arr);
		}
		public void AddSubkey() {
			IntrnlInvoke(19, null);
		}
		public void LoadKeyring(string dir) {
			object[] arr = new object[] { dir };
			IntrnlInvoke(14, arr);
		}
		public void LoadKeyringData(byte[] publicData, byte[] secretData) {
			// A null array counts as length 0. When both lengths are 0, SetKeyringData clears the
			// current key instead of loading anything.
			int secretDataLen = secretData == null ? 0 : secretData.Length;
			int publicDataLen = publicData == null ? 0 : publicData.Length;
			object[] arr = new object[] { publicData, publicDataLen, secretData, secretDataLen };
			IntrnlInvoke(20, arr);
		}
		public void AddUserId(string userId) {
			object[] arr = new object[] { userId };
			IntrnlInvoke(5, arr);
		}
		public void ExportSecretKey(string path, bool useArmor) {
			object[] arr = new object[] { path, useArmor };
			IntrnlInvoke(6, arr);
		}
		public void SignUserId(string userId, string issuerKeyId) {
			object[] arr = new object[] { userId, issuerKeyId };
			IntrnlInvoke(7, arr);
		}
		public void ChangeExpirationDate(int days) {
			object[] arr = new object[] { days };
			IntrnlInvoke(8, arr);
		}
		public void ChangePassphrase(string passphrase) {
			object[] arr = new object[] { passphrase };
			IntrnlInvoke(9, arr);
		}
		public void ExportPublicKey(string path, bool useArmor) {
			object[] arr = new object[] { path, useArmor };
			IntrnlInvoke(10, arr);
		}
		public string ListSignatures() {
			return IntrnlInvoke(11, null);
		}
		public string ListSubkeys() {
			return IntrnlInvoke(12, null);
		}
		public bool VerifyPassphrase(string passphrase) {
			object[] arr = new object[] { passphrase };
			string result = IntrnlInvoke(15, arr);
			// VerifyPassphraseImp returns "TRUE" on success and an empty string otherwise, so any
			// non-empty result means the passphrase matched.
			return result.Length > 0;
		}
		public string RevokeKey(string keyId) {
			object[] arr = new object[] { keyId };
			// Returns the ASCII-armored revocation produced by RevokeKeyImp.
			return IntrnlInvoke(17, arr);
		}
		public void AddRevoker(string keyId) {
			object[] arr = new object[] { keyId };
			IntrnlInvoke(18, arr);
		}

		/// <summary>
		/// Clears the keyring, current key, directory and stored results, but keeps every
		/// configuration value set through WriteNonReservedChar.
		/// </summary>
		public void Reset() {
			IntrnlInvoke(13, null);
		}

		// *************************** Private and internal method  ************************************
		protected internal override string WriteNonReservedChar(ConfigEntry charVal) {
			if (charVal.IsName("PublicKeyLength")) {
				if (charVal.IsQuery()) {
					return _publicKeyLength + "";
				} else {
					_publicKeyLength = charVal.GetInt();
				}
			} else if (charVal.IsName("DSAPublicSubKeyLength")) {
				if (charVal.IsQuery()) {
					return _dsaPublicSubKeyLength + "";
				} else {
					_dsaPublicSubKeyLength = charVal.GetInt();
				}
			} else if (charVal.IsName("KeyUsage")) {
				if (charVal.IsQuery()) {
					return _keyUsage + "";
				} else {
					_keyUsage = charVal.GetInt();
				}
			} else if (charVal.IsName("SubkeyUsage")) {
				if (charVal.IsQuery()) {
					return _subkeyUsage + "";
				} else {
					_subkeyUsage = charVal.GetInt();
				}
			} else if (charVal.IsQuery() && charVal.IsName("CurrentKeyPrimaryKeyUsageFlags")) {
				return GetCurrentKeyPrimaryKeyUsageFlags() + "";
			} else if (charVal.IsName("PublicKeySignatureHashAlgorithm")) {
				if (charVal.IsQuery()) {
					return _publicKeySignatureHashAlgorithm.GetString();
				} else {
					_publicKeySignatureHashAlgorithm.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("KeyEncryptionAlgorithm")) {
				if (charVal.IsQuery()) {
					return _keyEncryptionAlgorithm.GetString();
				} else {
					_keyEncryptionAlgorithm.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("PublicKeyAlgorithm")) {
				if (charVal.IsQuery()) {
					return _publicKeyAlgorithm.GetString();
				} else {
					_publicKeyAlgorithm.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("SubKeyAlgorithm")) {
				if (charVal.IsQuery()) {
					return _subKeyAlgorithm.GetString();
				} else {
					_subKeyAlgorithm.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("Curve")) {
				if (charVal.IsQuery()) {
					return _curve.GetString();
				} else {
					_curve.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("SubkeyCurve")) {
				if (charVal.IsQuery()) {
					return _subkeyCurve.GetString();
				} else {
					_subkeyCurve.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("KeyValidityTime")) {
				if (charVal.IsQuery()) {
					return _keyValidityTime + "";
				} else {
					_keyValidityTime = charVal.GetInt();
				}
			} else if (charVal.IsName("RawKeyData") && charVal.IsQuery()) {
				// Builds a text dump of the keyring followed, when present, by the current key.
				BinaryStringData status = new BinaryStringData();
				GetStatus(status);
				return status.GetString();
			} else if (charVal.IsName("ImportAllKeys")) {
				if (charVal.IsQuery()) {
					return _importAllKeys + "";
				} else {
					_importAllKeys = charVal.GetBool();
				}
			} else if (charVal.IsName("PublicKeyringFile")) {
				if (charVal.IsQuery()) {
					return GetPublicKeyringFile();
				} else {
					SetPublicKeyringFile(charVal.GetValue());
				}
			} else if (charVal.IsName("SecretKeyringFile")) {
				if (charVal.IsQuery()) {
					return GetSecretKeyringFile();
				} else {
					SetSecretKeyringFile(charVal.GetValue());
				}
			} else if (charVal.IsName("VersionHeader")) {
				if (charVal.IsQuery()) {
					return PGPUtils.GetVersionHeader();
				} else {
					PGPUtils.SetVersionHeader(charVal.GetValue());
				}
			} else if (charVal.IsName("KeyIdLength")) {
				if (charVal.IsQuery()) {
					return PGPUtils.KeyIdLength + "";
				} else {
					// default value is 4 bytes
					// If this value is 8, use 64-bit format of the key ID.
					PGPUtils.KeyIdLength = charVal.GetInt() == 8 ? 8 : 4;
				}
			} else if (charVal.IsName("KeyPreferredSymmetricAlgorithms") && charVal.IsQuery()) {
				// Reads the ids the current key prefers and turns them into names; the set-able
				// Preferred* entries further down are separate, global values.
				BinaryStringData prefixList = new BinaryStringData();
				GetInternalCurrentKey().GetPreferredSymmetricAlgorithms(prefixList);
				return PGPUtils.AlgorithmIdsToNames(AlgorithmListSymmetric, prefixList.GetBytes());
			} else if (charVal.IsName("KeyPreferredHashAlgorithms") && charVal.IsQuery()) {
				BinaryStringData prefixList = new BinaryStringData();
				GetInternalCurrentKey().GetPreferredHashAlgorithms(prefixList);
				return PGPUtils.AlgorithmIdsToNames(AlgorithmListHash, prefixList.GetBytes());
			} else if (charVal.IsName("KeyPreferredCompressionAlgorithms") && charVal.IsQuery()) {
				BinaryStringData prefixList = new BinaryStringData();
				GetInternalCurrentKey().GetPreferredCompressionAlgorithms(prefixList);
				return PGPUtils.AlgorithmIdsToNames(AlgorithmListCompression, prefixList.GetBytes());
			} else if (charVal.IsName("LogLevel")) {
				if (charVal.IsQuery()) {
					return logLevel + "";
				} else {
					logLevel = charVal.GetInt();
				}
			} else if (charVal.IsName("PreferredSymmetricAlgorithms")) {
				if (charVal.IsQuery()) {
					// These three lists are stored globally in PGPUtils, not per instance. A set
					// parses the text into integers and converts them with width 8 into the byte
					// list passed along with its length.
					return ArrayUtils.FormatIntList(ArrayUtils.BytesToInts(8, PGPUtils.GetPreferredSymmetricAlgorithms()));
				} else {
					byte[] preferences = ArrayUtils.IntsToBytes(8, ArrayUtils.ParseIntList(charVal.GetValue()));
					PGPUtils.SetPreferredSymmetricAlgorithms(preferences, preferences.Length);
				}
			} else if (charVal.IsName("PreferredHashAlgorithms")) {
				if (charVal.IsQuery()) {
					return ArrayUtils.FormatIntList(ArrayUtils.BytesToInts(8, PGPUtils.GetPreferredHashAlgorithms()));
				} else {
					byte[] preferences = ArrayUtils.IntsToBytes(8, ArrayUtils.ParseIntList(charVal.GetValue()));
					PGPUtils.SetPreferredHashAlgorithms(preferences, preferences.Length);
				}
			} else if (charVal.IsName("PreferredCompressionAlgorithms")) {
				if (charVal.IsQuery()) {
					return ArrayUtils.FormatIntList(ArrayUtils.BytesToInts(8, PGPUtils.GetPreferredCompressionAlgorithms()));
				} else {
					byte[] preferences = ArrayUtils.IntsToBytes(8, ArrayUtils.ParseIntList(charVal.GetValue()));
					PGPUtils.SetPreferredCompressionAlgorithms(preferences, preferences.Length);
				}
			} else if (charVal.IsName("AutoSelectDSASignatureHashAlgorithm") || charVal.IsName("EnsureValidDSASignatureHashAlgorithm")) {
				if (charVal.IsQuery()) {
					return _autoSelectHashAlgorithm + "";
				} else {
					_autoSelectHashAlgorithm = charVal.GetBool();
				}
			} else if (charVal.IsName("CreateRsaSubkeyForEncrypt")) {
				if (charVal.IsQuery()) {
					return _createRsaSubkeyForEncrypt + "";
				} else {
					_createRsaSubkeyForEncrypt = charVal.GetBool();
				}
			} else if (charVal.IsName("AllowEmptyPassword")) {
				if (charVal.IsQuery()) {
					return _keepEmptyPassphrase + "";
				} else {
					_keepEmptyPassphrase = charVal.GetBool();
				}
			} else if (charVal.IsName("")) {
				if (charVal.IsQuery()) {
					return _initialized + "";
				} else {
					_initialized = charVal.GetBool();
				}
			} else if (charVal.IsName("Revoker") && charVal.IsQuery()) {
				return GetInternalCurrentKey().GetRevokerInfo();
			} else if (charVal.IsName("RevocationCode")) {
				// A query reports the current key's revocation flags, while a set only stores the
				// code that RevokeKeyImp later writes, so the two can differ; RevocationReason
				// works the same way.
				if (charVal.IsQuery()) {
					return GetInternalCurrentKey().GetRevocationKeyFlags() + "";
				} else {
					_revocationCode = charVal.GetInt();
				}
			} else if (charVal.IsName("RevocationReason")) {
				if (charVal.IsQuery()) {
					return GetInternalCurrentKey().GetRevocationReason();
				} else {
					_revocationReason.SetString(charVal.GetValue());
				}
			} else if (charVal.IsName("UseFipsCompliantAlgorithms")) {
				if (charVal.IsQuery()) {
					return PGPUtils.GetUseFipsCompliantAlgorithms() + "";
				} else {
					PGPUtils.SetUseFipsCompliantAlgorithms(charVal.GetBool());
					// Enabling FIPS mode moves a CAST5 key encryption setting, the default, to
					// AES128. Other values stay as set, and disabling FIPS mode does not restore
					// CAST5.
					if (PGPUtils.GetUseFipsCompliantAlgorithms() && _keyEncryptionAlgorithm.IsEqual("CAST5")) {
						_keyEncryptionAlgorithm.SetString("AES128");
					}
				}
			} else if (charVal.IsName("ContinueOnInvalidKey")) {
				if (charVal.IsQuery()) {
					return keyring.GetContinueOnInvalidKey() + "";
				} else {
					keyring.SetContinueOnInvalidKey(charVal.GetBool());
				}
			} else if (charVal.IsName("KeySelectionMethod")) {
				if (charVal.IsQuery()) {
					return GetKeySelectionMethod() + "";
				} else {
					SetKeySelectionMethod(charVal.GetInt());
				}
			} else if (charVal.IsName("KeyringFormat")) {
				if (charVal.IsQuery()) {
					return _keyringFormat + "";
				} else {
					// Changing the format also changes which names GetPublicKeyringFile and
					// GetSecretKeyringFile return when no custom name is stored.
					_keyringFormat = charVal.GetInt();
				}
			} else {
				return base.WriteNonReservedChar(charVal);
			}
			return "";
		}

		/// <summary>
		/// Dispatches a method id to its implementation. It returns that method's string, or an
		/// empty string for void operations and unknown ids. Only BinaryPGPException is caught: it
		/// is logged, sent to FireError through SignalRaiseError, then rethrown. Any other
		/// exception, such as a failed argument cast, propagates without an error event.
		/// </summary>
		private string IntrnlInvoke(int methodId, object[] arguments) {
			string result = "";
			BinaryPGPException error = null;
			try {
				switch (methodId) {
					case 0:
						result = ListKeysImp();
						break;
					case 1:
						SaveKeyringImp((string)arguments[0]);
						break;
					case 14:
						SetKeyringDir((string)arguments[0]);
						break;
					case 20:
						SetKeyringData((byte[])arguments[0], (int)arguments[1], (byte[])arguments[2], (int)arguments[3]);
						break;
					case 2:
						ImportKeyImp((string)arguments[0], (string)arguments[1]);
						break;
					case 16:
						ImportKeyDataImp((byte[])arguments[0], (int)arguments[1], (string)arguments[2]);
						break;
					case 3:
						DeleteKeyImp((string)arguments[0]);
						break;
					case 4:
						CreateKeyImp((string)arguments[0], (string)arguments[1]);
						break;
					case 19:
						AddSubkeyImp();
						break;
					case 5:
						AddUserIdImp((string)arguments[0]);
						break;
					case 6:
						ExportSecretKeyImp((string)arguments[0], (bool)arguments[1]);
						break;
					case 7:
						SignUserIdImp((string)arguments[0], (string)arguments[1]);
						break;
					case 8:
						ChangeExpirationDateImp((int)arguments[0]);
						break;
					case 9:
						ChangePassphraseImp((string)arguments[0]);
						break;
					case 10:
						ExportPublicKeyImp((string)arguments[0], (bool)arguments[1]);
						break;
					case 11:
						result = ListSignaturesImp();
						break;
					case 12:
						result = ListSubkeysImp();
						break;
					case 13:
						ResetImp();
						break;
					case 15:
						result = VerifyPassphraseImp((string)arguments[0]);
						break;
					case 17:
						result = RevokeKeyImp((string)arguments[0]);
						break;
					case 18:
						AddRevokerImp((string)arguments[0]);
						break;
				}
			} catch (BinaryPGPException e) {
				error = e;
			} finally {
				// The error event is raised once, inside finally, and the same exception object is
				// then rethrown to the public caller.
				if (error != null) {
					SignalRaiseError(error.GetErrorCode(), error.GetErrorMessage());
					throw error;
				}
			}
			return result;
		}

		/// <summary>
		/// Each key is reported through FireKeyListImp, which raises the KeyList event and appends
		/// one row to processListResult. The result therefore has one CRLF-terminated row per key,
		/// or is empty for an empty keyring.
		/// </summary>
		private string ListKeysImp() {
			processListResult.Clear();
			Log("Listing keys from current keyring");
			BinaryStringData userId = new BinaryStringData();
			BinaryStringData keyId = new BinaryStringData();
			BinaryStringData fingerprint = new BinaryStringData();
			ObjectList keys = keyring.GetKeys();
			for (int i = 0; i < keys.Count; i++) {
				Key key = (Key)keys[i];
				// The three buffers are reused across iterations and cleared before each key, so
				// the Get calls start from empty buffers.
				userId.Clear();
				keyId.Clear();
				fingerprint.Clear();
				key.GetUserId(userId);
				key.GetKeyId(keyId);
				key.GetFingerprint(fingerprint);
				bool hasSecretKey = key.HasSecretKey();
				FireKeyListImp(userId.GetString(), keyId.GetString(), fingerprint.GetString(), hasSecretKey, key.GetPublicKeyAlgorithm(), key.GetPublicKeyLength(), key.GetCurve());
				LogKey(key, true, true);
			}
			Log("Finished key listing");
			return processListResult.GetString();
		}

		private void SaveKeyringImp(string dir) {
			// File names fall back to the defaults for the format when none were set, and the kbx
			// flag is true only for format 2.
			keyring.Save(dir, GetPublicKeyringFile(), GetSecretKeyringFile(), _keyringFormat == KeyringFormatKbx);
		}

		private void ImportKeyImp(string path, string userId) {
			BinaryStringData id = new BinaryStringData();
			id.SetString(userId);
			// The same id object is handed to the import and then read for the lookup. The current
			// key becomes whatever the keyring returns for that id; a failed lookup leaves an
			// empty Key.
			keyring.ImportKey(path, _publicKeyringFile.GetString(), _secretKeyringFile.GetString(), id, _importAllKeys);
			SetInternalCurrentKey(keyring.GetKey(id.GetString()));
			if (currentKey != null) {
				LogDetailed("Current key:");
				LogKey(currentKey, true, true);
			}
		}

		private void ImportKeyDataImp(byte[] keyData, int keyDataLength, string userId) {
			BinaryStringData id = new BinaryStringData();
			id.SetString(userId);
			keyring.ImportKeyData(keyData, keyDataLength, id, _importAllKeys);
			SetInternalCurrentKey(keyring.GetKey(id.GetString()));
			if (currentKey != null) {
				LogDetailed("Current key:");
				LogKey(currentKey, true, true);
			}
		}

		/// <summary>
		/// Whether the deleted key is the current one is decided before the delete, matching either
		/// a user id or a key id. Only in that case does the current key move to the GetKey("*")
		/// result; otherwise it stays.
		/// </summary>
		private void DeleteKeyImp(string id) {
			bool isCurrentKey = false;
			if (currentKey != null) {
				isCurrentKey = currentKey.MatchesId(id) || currentKey.ContainsKeyId(id);
			}
			keyring.DeleteKey(id);
			if (isCurrentKey) {
				SetInternalCurrentKey(keyring.GetKey("*"));
			}
		}

		/// <summary>
		/// Chooses the signature hash, creates the key in the keyring from the stored settings and
		/// makes the new key current. With auto-selection on, the minimum is 160 bits, 256 for
		/// non-curve keys of 2048 bits or more, and for ECDSA or EdDSA whatever GetRequiredHashBits
		/// gives for the curve size. For example, the defaults, RSA 2048 with SHA256, ask
		/// SelectHashAlgorithm for at least 256 bits, preferring SHA256.
		/// </summary>
		private void CreateKeyImp(string userId, string passphrase) {
			BinaryStringData hashAlgorithm = new BinaryStringData();
			Log("Starting to create key");
			hashAlgorithm.CopyFrom(_publicKeySignatureHashAlgorithm);
			if (_autoSelectHashAlgorithm) {
				int minHashBits = 160;
				byte publicAlgo = PGPUtils.PublicKeyAlgorithmNameToId(_publicKeyAlgorithm.GetString());
				if (publicAlgo == PublicKeyAlgorithmEcdsa || publicAlgo == PublicKeyAlgorithmEddsa) {
					int curveBits = PGPUtils.GetCurveBitLength(publicAlgo, _curve.GetString());
					minHashBits = PGPUtils.GetRequiredHashBits(curveBits);
				} else if (_publicKeyLength >= 2048) {
					minHashBits = 256;
				}
				hashAlgorithm.SetString(PGPUtils.HashAlgorithmIdToName(PGPUtils.SelectHashAlgorithm(_publicKeyAlgorithm.GetString(), minHashBits, PGPUtils.HashAlgorithmNameToId(hashAlgorithm.GetString()))));
				// The change is logged only when the auto-selected name differs from the
				// configured one; the configured setting itself is left untouched.
				if (!hashAlgorithm.IsEqual(_publicKeySignatureHashAlgorithm.GetString())) {
					BinaryStringData log = new BinaryStringData();
					log.SetString("Auto change signature hash algorithm to \"");
					log.Append(hashAlgorithm.GetString());
					log.Append("\"");
					Log(log.GetString());
				}
			}
			// A DSA subkey length of 0, the default, makes the subkey use _publicKeyLength.
			// Validity is converted from days to seconds, e.g. the default of 365 days.
			Key key = keyring.CreateKey(userId, passphrase, _publicKeyLength, _dsaPublicSubKeyLength > 0 ? _dsaPublicSubKeyLength : _publicKeyLength, _keyUsage,
				hashAlgorithm.GetString(), _keyEncryptionAlgorithm.GetString(), _publicKeyAlgorithm.GetString(), _curve.GetString(), _subKeyAlgorithm.GetString(),
				_subkeyCurve.GetString(), _subkeyUsage, PGPUtils.DaysToSeconds(_keyValidityTime), _createRsaSubkeyForEncrypt, _keepEmptyPassphrase);
			SetInternalCurrentKey(key);
		}

		/// <summary>
		/// Needs a current key that has its secret part. CheckHashSign picks the hash from the
		/// current key before the subkey is added using the subkey algorithm, curve, usage and
		/// validity settings.
		/// </summary>
		private void AddSubkeyImp() {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Adding subkey to current key.");
			Log(log.GetString());
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			byte hashAlgo = CheckHashSign(log);
			currentKey.AddSubkey(_subKeyAlgorithm.GetString(), _subkeyCurve.GetString(), _dsaPublicSubKeyLength > 0 ? _dsaPublicSubKeyLength : _publicKeyLength,
				_subkeyUsage, PGPUtils.DaysToSeconds(_keyValidityTime), hashAlgo);
		}

		private void AddUserIdImp(string userId) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Adding user id \"");
			log.Append(userId);
			log.Append("\" to current key");
			Log(log.GetString());
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			// The hash is checked before the user id format, so an unsupported hash (126) is
			// reported ahead of an invalid user id (121).
			byte hashAlgo = CheckHashSign(log);
			if (!PGPUtils.IsValidUserId(userId)) {
				throw new BinaryPGPException(InvalidUserIdErrorCode, PGPUtils.GetErrorMessage(InvalidUserIdErrorCode));
			}
			currentKey.AddUserId(userId, hashAlgo);
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			Log("The user id is added to current key");
		}

		/// <summary>
		/// Writes the current key's secret packets to the file, ASCII-armored with ArmorSecretKey
		/// when requested. A missing secret part raises error 114 before anything is written.
		/// </summary>
		private void ExportSecretKeyImp(string path, bool useArmor) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Exporting current secret key to \"");
			log.Append(path);
			log.Append("\" ");
			log.Append(useArmor ? "with" : "without");
			log.Append(" ASCII armor");
			Log(log.GetString());
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			BinaryStringData keyData = new BinaryStringData();
			LogDetailed("Exporting current key");
			// UpdateSecretPackets runs before PacketWriter.Write, so the serialized list is the
			// refreshed one.
			currentKey.UpdateSecretPackets();
			PacketWriter.Write(currentKey.GetSecretPackets(), keyData);
			LogKey(currentKey, true, true);
			if (useArmor) {
				BinaryStringData armored = new BinaryStringData();
				LogDetailed("Starting ASCII armor encoding");
				ArmorEncoder.Encode(armored, keyData.GetBytes(), keyData.GetLength(), ArmorSecretKey);
				// The armored text replaces the raw packet bytes, so WriteKeyFile writes exactly
				// one of the two forms.
				keyData.CopyFrom(armored);
				LogDetailed("Finished ASCII armor encoding");
			}
			WriteKeyFile(path, keyData);
			Log("Finished exporting secret key");
		}

		/// <summary>
		/// The user id may be "*" or one that the current key matches. The issuer is looked up in
		/// the keyring and must have a secret key. The issuer is re-parented to this instance, as
		/// SetInternalCurrentKey does for the current key, before signing with the chosen hash and
		/// key selection method.
		/// </summary>
		private void SignUserIdImp(string userId, string issuerKeyId) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Signing user id \"");
			log.Append(userId);
			log.Append("\" of current key by key \"");
			log.Append(issuerKeyId);
			log.Append("\"");
			Log(log.GetString());
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			BinaryStringData userIdData = new BinaryStringData();
			byte hashAlgo = CheckHashSign(log);
			userIdData.SetString(userId);
			if (!userIdData.Matches("*") && !currentKey.MatchesId(userId)) {
				throw new BinaryPGPException(KeyErrorCode, "The UserId does not exist in the current key.");
			}
			Key issuerKey = keyring.GetKey(issuerKeyId);
			if (issuerKey == null || !issuerKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the issuer key.");
			}
			LogDetailed("Issuer key:");
			LogKey(issuerKey, true, true);
			issuerKey.SetParentObject(this);
			issuerKey.SetParentKeys(this);
			currentKey.SignUserId(userId, issuerKey, hashAlgo, _keySelectionMethod);
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			Log("Finished signing user id");
		}

		private void ChangeExpirationDateImp(int days) {
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			// Requires the secret part; the day count is converted to seconds before it is applied
			// as the new expiration.
			currentKey.SetExpiration(PGPUtils.DaysToSeconds(days));
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
		}

		private void ChangePassphraseImp(string passphrase) {
			// The empty-passphrase check runs first, so error 122 is raised even when no usable
			// key is loaded.
			if (!_keepEmptyPassphrase && PGPUtils.IsNullOrEmpty(passphrase)) {
				throw new BinaryPGPException(EmptyPassphraseErrorCode, PGPUtils.GetErrorMessage(EmptyPassphraseErrorCode));
			}
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			currentKey.ChangePassphrase(passphrase, _initialized);
		}

		/// <summary>
		/// Accepted when the key has either a public or a secret part. The public packets are
		/// written, armored with ArmorPublicKey when requested.
		/// </summary>
		private void ExportPublicKeyImp(string path, bool useArmor) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Exporting current public key to \"");
			log.Append(path);
			log.Append("\" ");
			log.Append(useArmor ? "with" : "without");
			log.Append(" ASCII armor");
			Log(log.GetString());
			if (currentKey == null || !currentKey.HasPublicKey() && !currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			BinaryStringData keyData = new BinaryStringData();
			LogDetailed("Exporting current key");
			PacketWriter.Write(currentKey.GetPublicPackets(), keyData);
			LogKey(currentKey, true, true);
			if (useArmor) {
				BinaryStringData armored = new BinaryStringData();
				LogDetailed("Starting ASCII armor encoding");
				ArmorEncoder.Encode(armored, keyData.GetBytes(), keyData.GetLength(), ArmorPublicKey);
				keyData.CopyFrom(armored);
				LogDetailed("Finished ASCII armor encoding");
			}
			WriteKeyFile(path, keyData);
			Log("Finished exporting public key");
		}

		/// <summary>
		/// Clears processListResult, and the current key then reports each signature. The rows that
		/// FireSignatureInfoImp appends during this call form the result.
		/// </summary>
		private string ListSignaturesImp() {
			Log("Listing signatures of current key");
			if (currentKey == null || !currentKey.HasPublicKey() && !currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			processListResult.Clear();
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			currentKey.ListSignatures();
			Log("Finished signature listing");
			return processListResult.GetString();
		}

		/// <summary>
		/// Same pattern as ListSignaturesImp, with rows appended by FireSubkeyListImp.
		/// </summary>
		private string ListSubkeysImp() {
			Log("Listing subkeys of current key");
			if (currentKey == null || !currentKey.HasPublicKey() && !currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			processListResult.Clear();
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			currentKey.ListSubkeys();
			Log("Finished subkey listing");
			return processListResult.GetString();
		}

		/// <summary>
		/// Does not require the secret part; the result is "TRUE" or an empty string, as
		/// VerifyPassphrase expects.
		/// </summary>
		private string VerifyPassphraseImp(string passphrase) {
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			Log("Starting verify passphrase of current key");
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			string result = currentKey.VerifyPassphrase(passphrase) ? "TRUE" : "";
			Log("Finished verify passphrase");
			return result;
		}

		/// <summary>
		/// An empty id or "*" targets the current key's own key id. The target is the current key
		/// when it contains the id, subkey ids included; otherwise it is any keyring key with that
		/// id. The current key always issues the revocation. The exported revocation is armored
		/// with the public-key armor type, kept in _revocationResult and returned.
		/// </summary>
		private string RevokeKeyImp(string keyId) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Revoking key \"");
			log.Append(keyId);
			log.Append("\" by current key");
			Log(log.GetString());
			// Cleared before the checks, so a failed call leaves no earlier revocation text
			// behind.
			_revocationResult.Clear();
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			BinaryStringData targetId = new BinaryStringData();
			byte hashAlgo = CheckHashSign(log);
			targetId.SetString(keyId);
			if (targetId.GetLength() <= 0 || targetId.Matches("*")) {
				currentKey.GetKeyId(targetId);
				log.SetString("Use key id \"");
				log.Append(targetId.GetString());
				log.Append("\"");
				LogDetailed(log.GetString());
			}
			Key targetKey = null;
			if (currentKey.ContainsKeyId(targetId.GetString())) {
				targetKey = currentKey;
			} else {
				targetKey = GetKeyById(targetId.GetString());
			}
			if (targetKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "Target key is not found.");
			}
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			targetKey.Revoke(currentKey, targetId.GetString(), hashAlgo, _revocationCode, _revocationReason.GetString(), _keySelectionMethod);
			LogDetailed("Revoked key:");
			LogKey(targetKey, true, true);
			Log("The key is revoked");
			BinaryStringData revocation = new BinaryStringData();
			targetKey.ExportRevocation(targetId.GetString(), revocation);
			ArmorEncoder.Encode(_revocationResult, revocation.GetBytes(), revocation.GetLength(), ArmorPublicKey);
			return _revocationResult.GetString();
		}

		/// <summary>
		/// Refuses to name the current key as its own revoker (138); this check runs before the
		/// hash check. The revoker must then be found in the keyring.
		/// </summary>
		private void AddRevokerImp(string keyId) {
			BinaryStringData log = new BinaryStringData();
			log.SetString("Adding revoker \"");
			log.Append(keyId);
			log.Append("\" to current key");
			Log(log.GetString());
			if (currentKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "The key is empty.");
			}
			if (!currentKey.HasSecretKey()) {
				throw new BinaryPGPException(KeyErrorCode, "The secret key is not available in the current key.");
			}
			if (currentKey.MatchesId(keyId)) {
				throw new BinaryPGPException(SelfRevokerErrorCode, "You cannot appoint a key as its own designated revoker.");
			}
			byte hashAlgo = CheckHashSign(log);
			Key revokerKey = GetKeyById(keyId);
			if (revokerKey == null) {
				throw new BinaryPGPException(KeyErrorCode, "Revoker public key is not found.");
			}
			LogDetailed("Revoker key:");
			LogKey(revokerKey, true, true);
			currentKey.AddRevoker(revokerKey, false, hashAlgo, _keySelectionMethod);
			LogDetailed("Current key:");
			LogKey(currentKey, true, true);
			Log("The revoker is added to current key");
		}

		/// <summary>
		/// Configuration values survive a reset; only the key, directory, keyring contents and
		/// result buffers are cleared.
		/// </summary>
		private void ResetImp() {
			Log("Resetting");
			SetInternalCurrentKey(null);
			_keyringDir.Clear();
			keyring.Reset();
			processListResult.Clear();
			_revocationResult.Clear();
			Log("Finished reset");
		}

		/// <summary>
		/// Defaults: an RSA 2048-bit key signed with SHA256, CAST5 key encryption, 365-day
		/// validity, key usage 15, subkey usage 12 and log level 1. Importing all keys, hash
		/// auto-selection and creating an RSA encryption subkey are on; empty passphrases are
		/// refused.
		/// </summary>
		private void SetDefaultValue() {
			_publicKeySignatureHashAlgorithm.SetString("SHA256");
			_keyEncryptionAlgorithm.SetString("CAST5");
			_publicKeyAlgorithm.SetString("RSA");
			_subKeyAlgorithm.Clear();
			_curve.Clear();
			_keyringDir.Clear();
			processListResult.Clear();
			_revocationResult.Clear();
			_publicKeyringFile.Clear();
			_secretKeyringFile.Clear();

			_publicKeyLength = 2048;
			_dsaPublicSubKeyLength = 0;
			_keyUsage = 15;
			_subkeyUsage = 12;
			_keyValidityTime = 365;
			logLevel = 1;
			_importAllKeys = true;
			_autoSelectHashAlgorithm = true;
			_createRsaSubkeyForEncrypt = true;
			_keepEmptyPassphrase = false;
			_initialized = true;
			_revocationCode = 0;
			_revocationReason.Clear();
		}

		/// <summary>
		/// Maps the configured hash name to an id. With auto-selection on, SelectHashAlgorithm may
		/// replace it based on the current key's algorithm and minimum hash bits, and the change is
		/// logged. The result must be in HashAlgorithms.SupportedIds or error 126 is thrown. The
		/// caller's log buffer is overwritten.
		/// </summary>
		private byte CheckHashSign(BinaryStringData log) {
			byte hashAlgo = PGPUtils.HashAlgorithmNameToId(_publicKeySignatureHashAlgorithm.GetString());
			if (_autoSelectHashAlgorithm) {
				byte hashAlg = PGPUtils.SelectHashAlgorithm(currentKey.GetPublicKeyAlgorithm(), currentKey.GetMinimumHashBits(), hashAlgo);
				if (hashAlg != hashAlgo) {
					hashAlgo = hashAlg;
					log.SetString("Auto change signature hash algorithm to \"");
					log.Append(PGPUtils.HashAlgorithmIdToName(hashAlgo));
					log.Append("\"");
					Log(log.GetString());
				}
			}
			if (!PGPUtils.IsSupportedAlgorithm(HashAlgorithms.SupportedIds, 7, hashAlgo)) {
				log.SetString("Unsupported hash: ");
				log.Append(PGPUtils.HashAlgorithmIdToName(hashAlgo));
				log.Append(".");
				throw new BinaryPGPException(UnsupportedHashErrorCode, log.GetString());
			}
			return hashAlgo;
		}

		/// <summary>
		/// Writes a keyring section, then a key section, each under its own header line.
		/// </summary>
		private void GetStatus(BinaryStringData result) {
			result.Append("=Keyring====================\r\n");
			result.Append(keyring.ToString());
			if (currentKey != null) {
				result.Append("=Key====================\r\n");
				result.Append(currentKey.ToString());
			}
		}

		/// <summary>
		/// Appends the values as one row, fields separated by tabs and the row ended by CRLF: two
		/// values "A" and "B" add "A\tB\r\n". An empty list adds nothing, not even a blank line.
		/// </summary>
		private void KeyringStatusList(ValueList values) {
			if (values.GetCount() > 0) {
				for (int j = 0; j < values.GetCount(); j++) {
					processListResult.AppendData(values.GetItem(j), values.GetItemLength(j));
					if (j < values.GetCount() - 1) {
						processListResult.Append('\t');
					}
				}
				processListResult.Append("\r\n");
			}
		}

		/// <summary>
		/// An IOException from opening or writing is wrapped in BinaryPGPException so IntrnlInvoke
		/// reports it. An IOException from Close is ignored after the data has been written.
		/// </summary>
		private void WriteKeyFile(string path, BinaryStringData keyData) {
			OutputFile file = null;
			try {
				file = new OutputFile(path);
				file.Write(keyData.GetBytes(), 0, keyData.GetLength());
			} catch (System.IO.IOException ex) {
				throw new BinaryPGPException(ex);
			} finally {
				if (file != null) {
					try {
						file.Close();
					} catch (System.IO.IOException) {
					}
				}
			}
		}

		/// <summary>
		/// When no name is stored, returns the format's default: pubring.gpg for pubring,
		/// pubring.kbx otherwise.
		/// </summary>
		private string GetPublicKeyringFile() {
			if (_publicKeyringFile.GetLength() == 0) {
				if (_keyringFormat == KeyringFormatPubring) {
					return "pubring.gpg";
				} else {
					return "pubring.kbx";
				}
			} else {
				return _publicKeyringFile.GetString();
			}
		}

		/// <summary>
		/// A value equal to the current format's default is stored as empty, so a later format
		/// change still switches names. For example, with format 1, setting pubring.gpg and then
		/// format 2 makes the getter return pubring.kbx.
		/// </summary>
		private void SetPublicKeyringFile(string value) {
			if ((_keyringFormat == KeyringFormatPubring && CompareStrings("pubring.gpg", value) == 0) || (_keyringFormat == KeyringFormatKbx && CompareStrings("pubring.kbx", value) == 0)) {
				_publicKeyringFile.Clear();
			} else {
				_publicKeyringFile.SetString(value);
			}
		}

		/// <summary>
		/// When no name is stored, returns secring.gpg for pubring and private-keys-v1.d otherwise.
		/// </summary>
		private string GetSecretKeyringFile() {
			if (_secretKeyringFile.GetLength() == 0) {
				if (_keyringFormat == KeyringFormatPubring) {
					return "secring.gpg";
				} else {
					return "private-keys-v1.d";
				}
			} else {
				return _secretKeyringFile.GetString();
			}
		}

		/// <summary>
		/// Same clearing rule as SetPublicKeyringFile, using the secret defaults.
		/// </summary>
		private void SetSecretKeyringFile(string value) {
			if ((_keyringFormat == KeyringFormatPubring && CompareStrings("secring.gpg", value) == 0) || (_keyringFormat == KeyringFormatKbx && CompareStrings("private-keys-v1.d", value) == 0)) {
				_secretKeyringFile.Clear();
			} else {
				_secretKeyringFile.SetString(value);
			}
		}

		public override Key GetKeyById(string id) {
			return keyring.GetKey(id);
		}

		/// <summary>
		/// Runs outside IntrnlInvoke, so it signals the error itself before throwing. The current
		/// key is unchanged when no key matches.
		/// </summary>
		public override void SetCurrentKeyById(string id) {
			StringBuilder log = new StringBuilder();
			log.Append("Changing current key to \"");
			log.Append(id);
			log.Append("\"");
			Log(log.ToString());

			Key keyretrieved = keyring.GetKey(id);
			if (keyretrieved == null) {
				SignalRaiseError(KeyErrorCode, PGPUtils.GetErrorMessage(KeyErrorCode));
				throw new BinaryPGPException(KeyErrorCode, PGPUtils.GetErrorMessage(KeyErrorCode));
			}
			Log("Finished changing key");
			SetInternalCurrentKey(keyretrieved);
		}

		/// <summary>
		/// These overrides forward InternalPGPKeys callbacks to the *Imp methods, which log, raise
		/// the event and record a list row.
		/// </summary>
		public override void FireProcessPassphrase(string userId, string keyId, string[] passphrase) {
			FireProcessPassphraseInt(userId, keyId, passphrase);
		}

		public override void FireSubkeyList(string keyId, string fingerprint, string publicKeyAlgo, int keyLength, string curve, int keyFlags, string keyUsage,
								string timeValue, string expirationTime, bool revoked) {
			FireSubkeyListImp(keyId, fingerprint, publicKeyAlgo, keyLength, curve, keyFlags, keyUsage, timeValue, expirationTime, revoked);
		}

		public override void FireSignatureInfo(string userId, string keyId, string issuerUserId, string pkAlgo, string curve, string hashAlgo, string signatureCreationTime, int signatureClass, int validity) {
			FireSignatureInfoImp(userId, keyId, issuerUserId, pkAlgo, curve, hashAlgo, signatureCreationTime, signatureClass, validity);
		}

		public override void Log(string message) {
			if (logLevel >= 1) {
				RaiseLog(message);
			}
		}

		public override void LogDetailed(string message) {
			if (logLevel >= 2) {
				RaiseLog(message);
			}
		}

		public override void LogDebug(string message) {
			if (logLevel >= 3) {
				RaiseLog(message);
			}
		}

		/// <summary>
		/// Level 2 logs a brief packet listing; level 3 passes true for the detailed form.
		/// </summary>
		public override void LogPackets(ObjectList packets) {
			if (logLevel >= 2) {
				BinaryStringData output = new BinaryStringData();
				Packet.FormatPackets(output, packets, logLevel >= 3);
				RaiseLog(output.GetString());
			}
		}

		public override void LogPackets(Packet packet) {
			if (logLevel >= 2) {
				// Level 3 logs the whole packet; level 2 logs only its name.
				RaiseLog(logLevel >= 3 ? packet.ToString() : packet.GetName());
			}
		}

		public override void LogKey(Key keyLast, bool traceChild, bool logSubkey) {
			if (logLevel >= 2) {
				// The detail flag is set at level 3; the other two flags come from the caller.
				RaiseLog(keyLast.ToDebugString(logLevel >= 3, traceChild, logSubkey));
			}
		}

		public override bool IsLogLevel(int level) {
			return logLevel >= level;
		}

		/// <summary>
		/// Logs a description and raises SignatureList with the key id normalized by
		/// StandardizeHexContent. It then appends a nine-field row. Signature classes 16 to 19 and
		/// validity values 1 to 3 get names in the log; other values leave empty text between the
		/// quotes.
		/// </summary>
		protected internal void FireSignatureInfoImp(string userId, string keyId, string issuerUserId, string pkAlgo, string curve, string hashAlgo, string signatureCreationTime, int signatureClass, int validity) {
			BinaryStringData tmpKeyId = new BinaryStringData();
			ValueList values = new ValueList();

			StringBuilder msg = new StringBuilder();
			msg.Append("Found signature info. User id is \"" + userId + "\", issuer key id is \"" + keyId + "\", issuer user id is \"" + issuerUserId + "\", public key algorithm is \"" + pkAlgo
					+ "\", curve is \"" + curve + "\", hash algorithm is \"" + hashAlgo + "\", creation time is \"" + signatureCreationTime + "\", signature class is \"");
			switch (signatureClass) {
				case 16:
					msg.Append("Generic Signature");
					break;
				case 17:
					msg.Append("Personal Signature");
					break;
				case 18:
					msg.Append("Casual Signature");
					break;
				case 19:
					msg.Append("Positive Signature (self-signed)");
					break;
			}
			msg.Append("\", validity status is \"");
			switch (validity) {
				case 1:
					msg.Append("Invalid");
					break;
				case 2:
					msg.Append("Valid");
					break;
				case 3:
					msg.Append("Unknown (the issuer's public key could not be found)");
					break;
			}
			msg.Append("\"");
			LogDetailed(msg.ToString());

			tmpKeyId.SetString(keyId);
			PGPUtils.StandardizeHexContent(tmpKeyId);
			RaiseSignatureList(userId, tmpKeyId.GetString(), issuerUserId, pkAlgo, curve, hashAlgo, signatureCreationTime, signatureClass, validity);

			values.AddString(userId);
			values.AddString(tmpKeyId.GetString());
			values.AddString(issuerUserId);
			values.AddString(pkAlgo);
			values.AddString(curve);
			values.AddString(hashAlgo);
			values.AddString(signatureCreationTime);
			values.AddInt(signatureClass);
			values.AddInt(validity);
			KeyringStatusList(values);
		}

		/// <summary>
		/// Raises KeyList with a normalized key id and appends a seven-field row whose secret-key
		/// field is "True" or "False".
		/// </summary>
		public void FireKeyListImp(string userId, string keyId, string fingerprint, bool hasSecretKey, string pubKeyAlgo, int keyLength, string curve) {
			BinaryStringData tmpKeyId = new BinaryStringData();
			ValueList values = new ValueList();

			StringBuilder msg = new StringBuilder();
			msg.Append("Found a key.  User id is \"" + userId + "\", key id is \"" + keyId + "\", fingerprint is \"" + fingerprint + "\", " + (hasSecretKey ? "has" : "no")
					+ " secret key, public key algorithm is \"" + pubKeyAlgo + "\", key length is \"" + keyLength + "\", curve is \"" + curve + "\"");
			LogDetailed(msg.ToString());

			tmpKeyId.SetString(keyId);
			PGPUtils.StandardizeHexContent(tmpKeyId);
			RaiseKeyList(userId, tmpKeyId.GetString(), fingerprint, hasSecretKey, pubKeyAlgo, keyLength, curve);

			values.AddString(userId);
			values.AddString(tmpKeyId.GetString());
			values.AddString(fingerprint);
			values.AddString(hasSecretKey ? "True" : "False");
			values.AddString(pubKeyAlgo);
			values.AddInt(keyLength);
			values.AddString(curve);
			KeyringStatusList(values);
		}

		/// <summary>
		/// Only logs and forwards; the passphrase array goes to the event handler as received, with
		/// the key id normalized.
		/// </summary>
		public void FireProcessPassphraseInt(string userId, string keyId, string[] passphrase) {
			BinaryStringData tmpKeyId = new BinaryStringData();
			StringBuilder msg = new StringBuilder();
			msg.Append("Trying passphrase for key(");
			msg.Append(userId);
			msg.Append(", id=");
			msg.Append(keyId);
			msg.Append(")");
			LogDetailed(msg.ToString());
			tmpKeyId.SetString(keyId);
			PGPUtils.StandardizeHexContent(tmpKeyId);
			RaiseKeyPassphrase(userId, tmpKeyId.GetString(), passphrase);
		}

		/// <summary>
		/// The row holds nine fields; keyUsage goes to the log and the event but not into the row.
		/// </summary>
		public void FireSubkeyListImp(string keyId, string fingerprint, string publicKeyAlgo, int keyLength, string curve, int keyFlags, string keyUsage,
			string timeValue, string expirationTime, bool revoked) {
			BinaryStringData tmpKeyId = new BinaryStringData();
			ValueList values = new ValueList();

			StringBuilder msg = new StringBuilder();
			msg.Append("Found a subkey. Key id is \"" + keyId + "\", fingerprint is \"" + fingerprint + "\", public key algorithm is \"" + publicKeyAlgo + "\", "
					+ "key length is \"" + keyLength + "\", curve is \"" + curve + "\", key flags is \"" + keyFlags + "\", key usage is \"" + keyUsage + "\", "
					+ "creation time is \"" + timeValue + "\", expiration time is \"" + expirationTime + "\", revoked is \"" + (revoked ? "True" : "False") + "\"");
			LogDetailed(msg.ToString());

			tmpKeyId.SetString(keyId);
			PGPUtils.StandardizeHexContent(tmpKeyId);
			RaiseSubkeyList(tmpKeyId.GetString(), fingerprint, publicKeyAlgo, keyLength, curve, keyFlags, keyUsage, timeValue, expirationTime, revoked);

			values.AddString(tmpKeyId.GetString());
			values.AddString(fingerprint);
			values.AddString(publicKeyAlgo);
			values.AddInt(keyLength);
			values.AddString(curve);
			values.AddInt(keyFlags);
			values.AddString(timeValue);
			values.AddString(expirationTime);
			values.AddString(revoked ? "True" : "False");
			KeyringStatusList(values);
		}

		/// <summary>
		/// Logs at level 1 and forwards the error to KeyManager. IntrnlInvoke and SetCurrentKeyById
		/// call it before throwing.
		/// </summary>
		public void SignalRaiseError(int errorCode, string message) {
			StringBuilder msg = new StringBuilder();
			msg.Append("Error[");
			msg.Append(errorCode);
			msg.Append("]: ");
			msg.Append(message);
			Log(msg.ToString());
			FireError(errorCode, message);
		}

		public override void FireError(int errorCode, string message) {
			if (keyManager != null) {
				keyManager.FireError(errorCode, message);
			}
		}
		/// <summary>
		/// Each Raise* method forwards to the KeyManager event of the same kind and does nothing
		/// without an owner.
		/// </summary>
		public void RaiseSignatureList(string userId, string keyId, string issuerUserId, string pkAlgo, string curve, string hashAlgo, string signatureCreationTime, int signatureClass, int validity) {
			if (keyManager != null) {
				keyManager.FireSignatureList(userId, keyId, issuerUserId, pkAlgo, curve, hashAlgo, signatureCreationTime, signatureClass, validity);
			}
		}
		public void RaiseKeyList(string userId, string keyId, string fingerprint, bool hasSecretKey, string pubKeyAlgo, int keyLength, string curve) {
			if (keyManager != null) {
				keyManager.FireKeyList(userId, keyId, fingerprint, hasSecretKey, pubKeyAlgo, keyLength, curve);
			}
		}
		public void RaiseKeyPassphrase(string userId, string keyId, string[] passphrase) {
			if (keyManager != null) {
				keyManager.FireKeyPassphrase(userId, keyId, passphrase);
			}
		}
		public void RaiseSubkeyList(string keyId, string fingerprint, string publicKeyAlgo, int keyLength, string curve, int keyFlags, string keyUsage,
			string timeValue, string expirationTime, bool revoked) {
			if (keyManager != null) {
				keyManager.FireSubkeyList(keyId, fingerprint, publicKeyAlgo, keyLength, curve, keyFlags, keyUsage, timeValue, expirationTime, revoked);
			}
		}
		/// <summary>
		/// All log levels end here as KeyManager status events.
		/// </summary>
		public void RaiseLog(string message) {
			if (keyManager != null) {
				keyManager.FireStatus(message);
			}
		}
	}
}
