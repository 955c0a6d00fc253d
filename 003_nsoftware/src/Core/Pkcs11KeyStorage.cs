/*
 * Keeps a set of cryptographic keys in a memory, file or PKCS#11 token storage and mirrors them as
 * CryptoKey2 wrappers in keyList. Open parses a location URI. For tokens, OpenPkcs11Storage loads
 * the module, picks a slot, opens a session, logs in and hands that session to a provider that
 * backs FStorage. Each storage entry and its wrapper point at each other through their Tag fields,
 * and RefreshKeyList or SyncKeys rebuilds or reconciles keyList after every change to the storage.
 * Settings live in fields that GetConfig and SetConfig read and write by name; the provider
 * options are copied from them only when a token storage opens, so they must be set before Open.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBCryptoProvPKCS11;
using SBCustomCrypto;
using SBJWCrypto;
using SBPKCS11Base;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBUniversalKeyStorage;

namespace Core
{
	/// <summary>
	/// Only one storage is held at a time: FStorage being non-null is exactly what IsOpen reports,
	/// and Open, CreateNew and Close all test or reset it.
	/// </summary>
	[TypeInfo("CryptoKeyStorage", 5379, "")]
	public class Pkcs11KeyStorage : ProviderSettings
	{
		protected internal PasswordNeededEvent passwordNeeded;
		/// <summary>
		/// Set in the constructor when the owner implements IPasswordNeededEvents; PromptForPin
		/// asks it for PINs, and without it every prompt yields an empty string.
		/// </summary>
		protected internal IPasswordNeededEvents passwordHost;
		/// <summary>
		/// Holds the scheme the storage was opened with ("memory", "file", "pkcs11" or empty);
		/// Login and Logout refuse to run unless it is "pkcs11".
		/// </summary>
		protected internal string storageLocation;
		protected internal string storagePath;
		/// <summary>
		/// Storage and provider are owned here and disposed by ReleaseStorageObjects; the provider
		/// is only created for PKCS#11 storages and stays null for memory and file storages.
		/// </summary>
		protected internal TElUniversalKeyStorage FStorage;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Set to null in the constructor and passed as the provider when TryImportJwkSet creates
		/// key material.
		/// </summary>
		protected internal TElCustomCryptoProvider Prov;
		/// <summary>
		/// One wrapper per storage entry, linked to it through Tag; keyBuffer is a separate
		/// collection that every public operation empties first.
		/// </summary>
		protected internal CryptoKeyCollection keyList;
		protected internal CryptoKeyCollection keyBuffer;
		/// <summary>
		/// An owned copy made by SetPinnedKey, never the caller's object.
		/// </summary>
		protected internal CryptoKey2 pinnedKey;
		protected internal string tempPath;
		/// <summary>
		/// PIN used at open time when the URI carries no password, and passed as the current PIN by
		/// ChangePin.
		/// </summary>
		protected internal string userPin;
		/// <summary>
		/// Number of login tries PKCS11Login makes before failing; defaults to 1.
		/// </summary>
		protected internal int authAttempts;
		/// <summary>
		/// -2 means pick the first slot with a token, -1 means open the module without a session,
		/// any other value is an exact slot index.
		/// </summary>
		protected internal int slotIndex;
		/// <summary>
		/// Slot of the session opened last, or -1 when there is none.
		/// </summary>
		protected internal int activeSlot;
		/// <summary>
		/// Raw value of the accessmode query option; copied into providerName of every wrapper made
		/// afterwards.
		/// </summary>
		protected internal string accessMode;
		protected internal TSBPKCS11TextEncodingMode FPKCS11TextEncodingMode;
		/// <summary>
		/// The flags from here down are copied into the provider options in OpenPkcs11Storage, so
		/// changing them after opening does not reach an already open provider.
		/// </summary>
		protected internal bool useForPublicKeyOperations;
		protected internal bool useForSymmetricKeyOperations;
		protected internal bool useForHashingOperations;
		protected internal bool useForNonPrivateOperations;
		protected internal bool forceUseForIndirectHashing;
		protected internal bool delayedPublicKeyImport;
		protected internal bool threadSafe;
		protected internal bool ignoreReportedSupportedAlgorithms;
		protected internal bool normalizeSourceLength;
		protected internal bool autoDetectStructAlignment;
		protected internal bool createPublicKeyObjects;
		protected internal bool smartKeyImport;
		protected internal bool storeKeys;
		protected internal bool autoGenerateKeyIds;

		/// <summary>
		/// Resets every setting to its default and drops pending keys, listed keys, storage and
		/// pinned key. The collections must already exist because it calls Clear on them, which is
		/// why the constructor creates them before calling it.
		/// </summary>
		internal void Initialize()
		{
			ClearPendingKeys();
			ClearStoredKeys();
			ReleaseStorageObjects();
			SetPinnedKey(null);
			// Separator ListStores puts between slot descriptions.
			ListDelimiterValue = "\r\n";
			authAttempts = 1;
			userPin = "";
			// Start in automatic slot selection with no active slot.
			slotIndex = -2;
			activeSlot = -1;
			FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
			useForPublicKeyOperations = true;
			useForSymmetricKeyOperations = true;
			useForHashingOperations = false;
			useForNonPrivateOperations = false;
			forceUseForIndirectHashing = false;
			delayedPublicKeyImport = true;
			threadSafe = false;
			ignoreReportedSupportedAlgorithms = false;
			normalizeSourceLength = true;
			autoDetectStructAlignment = false;
			createPublicKeyObjects = true;
			smartKeyImport = true;
			storeKeys = false;
			autoGenerateKeyIds = true;
		}

		protected internal void ClearPendingKeys()
		{
			keyBuffer.Clear();
		}

		/// <summary>
		/// The finally block leaves both fields null even if a Dispose call throws, so HasStorage
		/// reports closed afterwards.
		/// </summary>
		protected internal void ReleaseStorageObjects()
		{
			try
			{
				// DisposeAndNull takes a ref object, so each field is copied into a local,
				// disposed, and written back.
				object storage = FStorage;
				ValueUtilities.DisposeAndNull(ref storage);
				FStorage = (TElUniversalKeyStorage)storage;
				object provider = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref provider);
				FCryptoProvider = (TElCustomCryptoProvider)provider;
			}
			finally
			{
				FStorage = null;
				FCryptoProvider = null;
			}
		}

		protected internal void ClearStoredKeys()
		{
			keyList.Clear();
		}

		/// <summary>
		/// With slotIndex -2 the first slot holding a token is chosen; any other value must equal
		/// an index. For example, slot 0 empty and slot 1 with a token give slot 1 under -2, while
		/// slotIndex 4 on a three-slot module leaves slot at -1 and fails below.
		/// </summary>
		protected internal TElPKCS11SessionInfo OpenPKCS11Session(TElPKCS11Module PKCS11Module, bool ReadOnly)
		{
			int slot = -1;
			int slotCount = PKCS11Module.SlotCount;
			for (int index = 0; index < slotCount; index++)
			{
				if ((slotIndex == -2 && PKCS11Module.get_Slot(index).TokenPresent) || slotIndex == index)
				{
					slot = index;
					break;
				}
			}
			// A slot chosen by explicit index is still rejected when it holds no token.
			if (slot == -1 || !PKCS11Module.get_Slot(slot).TokenPresent)
			{
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			}
			TElPKCS11SessionInfo session = PKCS11Module.OpenSessionEx(slot, ReadOnly, null, false);
			// activeSlot changes only after the session opened, so a failure leaves its earlier
			// value.
			activeSlot = slot;
			return session;
		}

		/// <summary>
		/// Tries up to authAttempts logins. The first try uses Pass unless it is null or empty;
		/// every later try asks PromptForPin. Codes 160, 161 and 257 count as a failed try and
		/// loop, 256 ends the loop and is accepted, and any other library error propagates
		/// unchanged. With authAttempts 3 and three rejected PINs errorCode stays non-zero and the
		/// method fails with that code; with authAttempts zero or less no login is attempted and
		/// nothing fails.
		/// </summary>
		protected internal void PKCS11Login(TElPKCS11SessionInfo Session, int User, string Pass)
		{
			int attempt = 0;
			string pin = Pass;
			int errorCode = 0;
			// Set before any Login call so the PIN text is encoded as configured.
			Session.TextEncodingMode = FPKCS11TextEncodingMode;
			while (attempt < authAttempts)
			{
				if ((string.IsNullOrEmpty(pin) && attempt == 0) || attempt > 0)
				{
					pin = PromptForPin("PKCS#11 session PIN");
				}
				try
				{
					Session.Login(User, pin);
					errorCode = 0;
				}
				catch (EElPKCS11Error error)
				{
					errorCode = error.ErrorCode;
					if (error.ErrorCode == 160 || error.ErrorCode == 161 || error.ErrorCode == 257)
					{
						attempt++;
						continue;
					}
					if (error.ErrorCode == 256)
					{
						break;
					}
					throw;
				}
				// Reached only when Login succeeded.
				break;
			}
			if (errorCode != 0 && errorCode != 256)
			{
				ValueUtilities.ThrowWithCode(errorCode, "Failed to sign in to the storage");
			}
			// During OpenPkcs11Storage FStorage is still null at this point, so only the public
			// Login method gets this storage refresh after signing in.
			if (FStorage != null)
			{
				FStorage.Refresh();
			}
		}

		protected internal void OpenPkcs11Storage(string location)
		{
			string url = "pkcs11://" + location;
			string protocol = null;
			string userName = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = 0;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			// An empty or "user" name selects user type 1, "so" or "admin" type 0, and anything
			// else is rejected before any module is loaded.
			int userType = 1;
			if (userName == "" || userName == "user")
			{
				userType = 1;
			}
			else if (userName == "so" || userName == "admin")
			{
				userType = 0;
			}
			else
			{
				ValueUtilities.ThrowWithCode(28311560, "Unsupported user: " + userName);
			}
			// Reset to automatic for every open, so a slot set through SetConfig is replaced
			// unless the query names one again.
			slotIndex = -2;
			bool readOnly = true;
			bool openSession = true;
			bool login = true;
			string name, value;
			string query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, "?"))
			{
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			}
			// Example: "slot=1&readonly=0&login=no" gives slotIndex 1, a read-write session and no
			// login. An option without "=" gets an empty value, so a bare "readonly" stays
			// read-only; unknown names are ignored here.
			string[] options = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (options != null)
			{
				for (int index = 0; index < options.Length; index++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(options[index], out name, out value, '='))
					{
						name = options[index];
						value = "";
					}
					if (name == "slot")
					{
						// A non-numeric slot value falls back to -2, automatic selection.
						slotIndex = SBStrUtils.__Global.StrToIntDef(value, -2);
					}
					else if (name == "readonly")
					{
						readOnly = SBStrUtils.__Global.StrToIntDef(value, 1) != 0;
					}
					else if (name == "login")
					{
						if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "no") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(value, "0") == 0)
						{
							login = false;
						}
					}
				}
			}
			// slot=-1 loads the module without a session or login; the provider and storage
			// objects are still created, but the storage is not opened.
			if (slotIndex == -1)
			{
				openSession = false;
				login = false;
			}
			// Any error while reading the platform is swallowed and treated as not Windows.
			bool isWindows = false;
			try
			{
				PlatformID platform = Environment.OSVersion.Platform;
				isWindows = platform == PlatformID.Win32NT || platform == PlatformID.Win32S || platform == PlatformID.Win32Windows || platform == PlatformID.WinCE;
			}
			catch (Exception)
			{
			}
			string modulePath = path;
			// On Windows a path such as "/C:/tokens/mod.dll" loses its leading separator after
			// slashes are normalized, leaving a drive path.
			if (isWindows && !string.IsNullOrEmpty(modulePath))
			{
				modulePath = SBStrUtils.__Global.PathNormalizeSlashes(modulePath);
				if (modulePath[ValueUtilities.Zero()] == '/' || modulePath[ValueUtilities.Zero()] == '\\')
				{
					modulePath = SBStrUtils.__Global.StringSubstring(modulePath, 1);
				}
			}
			bool trailingSlash = false;
			if (!string.IsNullOrEmpty(modulePath))
			{
				char lastChar = modulePath[modulePath.Length - ValueUtilities.One()];
				trailingSlash = lastChar == '/' || lastChar == '\\';
			}
			// A trailing separator is dropped, so "lib/mod.so/" becomes "lib/mod.so".
			if (trailingSlash)
			{
				modulePath = SBStrUtils.__Global.StringSubstring(modulePath, 0, modulePath.Length - 1);
			}
			// If the path as given is not a file it is URL-decoded and checked again, so "%20" in
			// the URI can stand for a space.
			if (!ValueUtilities.FileExists(modulePath))
			{
				modulePath = SBEncoding.__Global.URLDecode(modulePath, false);
				if (!ValueUtilities.FileExists(modulePath))
				{
					ValueUtilities.ThrowWithCode(28311576, "The module has not been found");
				}
			}
			TElPKCS11Module module = SBPKCS11Base.__Global.ModuleList.LoadModule(modulePath, TSBPKCS11ProcAccess.ppaAuto, TSBPKCS11ThreadingMode.ptmDefault, false, true, false, true);
			if (module == null)
			{
				ValueUtilities.ThrowWithCode(28311576, "The module has not been found");
			}
			try
			{
				object disposable;
				try
				{
					TElPKCS11SessionInfo session = null;
					// accessmode needs a session, so the options are scanned a second time only
					// once one is open. "full" selects full access, any other value compatible
					// access.
					if (openSession)
					{
						session = OpenPKCS11Session(module, readOnly);
						if (session != null && options != null)
						{
							for (int index = 0; index < options.Length; index++)
							{
								if (!SBStrUtils.__Global.StringSplitPV(options[index], out name, out value, '='))
								{
									name = options[index];
									value = "";
								}
								if (name == "accessmode")
								{
									if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "full") == 0)
									{
										session.TokenAccessMode = TSBPKCS11TokenAccessMode.tamFull;
									}
									else
									{
										session.TokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
									}
									accessMode = value;
								}
							}
						}
					}
					else
					{
						activeSlot = -1;
					}
					// A password in the URI takes precedence over the PIN stored through
					// PKCS11PIN.
					if (login && session != null)
					{
						if (!string.IsNullOrEmpty(password))
						{
							PKCS11Login(session, userType, password);
						}
						else
						{
							PKCS11Login(session, userType, userPin);
						}
					}
					// Provider options are copied from the current field values at this moment.
					FCryptoProvider = new TElPKCS11CryptoProvider();
					TElPKCS11CryptoProviderOptions providerOptions = ((TElPKCS11CryptoProvider)FCryptoProvider).Options as TElPKCS11CryptoProviderOptions;
					providerOptions.UseForPublicKeyOperations = useForPublicKeyOperations;
					providerOptions.UseForSymmetricKeyOperations = useForSymmetricKeyOperations;
					providerOptions.UseForHashingOperations = useForHashingOperations;
					providerOptions.UseForNonPrivateOperations = useForNonPrivateOperations;
					providerOptions.ForceUseForIndirectHashingOperations = forceUseForIndirectHashing;
					providerOptions.DelayedPublicKeyImport = delayedPublicKeyImport;
					providerOptions.ThreadSafe = threadSafe;
					providerOptions.IgnoreReportedSupportedAlgorithms = ignoreReportedSupportedAlgorithms;
					providerOptions.NormalizeSourceLength = normalizeSourceLength;
					providerOptions.AutoDetectStructAlignment = autoDetectStructAlignment;
					providerOptions.CreatePublicKeyObjects = createPublicKeyObjects;
					providerOptions.SmartKeyImport = smartKeyImport;
					providerOptions.StoreKeys = storeKeys;
					providerOptions.AutoGenerateKeyIDs = autoGenerateKeyIds;
					// The module path goes to the provider as UTF-8 bytes, and the handle of the
					// session opened above as a 64-bit buffer.
					FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH, SBStrUtils.__Global.StrToUTF8(modulePath));
					if (session != null)
					{
						FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(unchecked((long)((ulong)session.Handle))));
					}
					FStorage = new TElUniversalKeyStorage();
					FStorage.CryptoProvider = FCryptoProvider;
					// Without a session the storage object exists but is left unopened.
					if (session != null)
					{
						FStorage.Open();
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					disposable = FStorage;
					ValueUtilities.DisposeAndNull(ref disposable);
					FStorage = (TElUniversalKeyStorage)disposable;
					disposable = FCryptoProvider;
					ValueUtilities.DisposeAndNull(ref disposable);
					FCryptoProvider = (TElCustomCryptoProvider)disposable;
					throw;
				}
				catch (Exception error)
				{
					disposable = FStorage;
					ValueUtilities.DisposeAndNull(ref disposable);
					FStorage = (TElUniversalKeyStorage)disposable;
					disposable = FCryptoProvider;
					ValueUtilities.DisposeAndNull(ref disposable);
					FCryptoProvider = (TElCustomCryptoProvider)disposable;
					StreamUtils.ThrowWithMessage(error, "Failed to open the key storage");
				}
			}
			finally
			{
				SBPKCS11Base.__Global.ModuleList.UnloadModule(module);
			}
		}

		/// <summary>
		/// The handler writes its answers into one-element arrays that carry the PIN and cancel
		/// flag back. A cancelled prompt or a missing host yields an empty PIN, which PKCS11Login
		/// still passes to Session.Login.
		/// </summary>
		protected internal string PromptForPin(string prompt)
		{
			string pin = "";
			bool cancel = false;
			if (passwordHost != null)
			{
				string[] pinHolder = ValueUtilities.PackString(pin);
				bool[] cancelHolder = ValueUtilities.PackBool(cancel);
				passwordHost.FirePasswordNeeded(prompt, pinHolder, cancelHolder);
				pin = ValueUtilities.UnpackString(pinHolder);
				cancel = ValueUtilities.UnpackBool(cancelHolder);
			}
			if (cancel)
			{
				pin = "";
			}
			return pin;
		}

		/// <summary>
		/// Wraps storage entry index in a new CryptoKey2, appends it to keyList and ties the two
		/// together. The wrapper's NativeKey.Tag holds the storage entry, and the entry's Tag holds
		/// the wrapper; SyncKeys, Remove and AddKey depend on these references. If AssignKey fails,
		/// the wrapper is disposed and nothing is appended.
		/// </summary>
		protected internal void LinkStorageKey(int index)
		{
			CryptoKey2 key = new CryptoKey2();
			try
			{
				key.providerName = accessMode;
				key.AssignKey(StorageKey(index));
			}
			catch (Exception)
			{
				object disposable = key;
				ValueUtilities.DisposeAndNull(ref disposable);
				key = (CryptoKey2)disposable;
				throw;
			}
			int position = keyList.AppendReference(key);
			keyList[position].NativeKey.Tag = StorageKey(index);
			StorageKey(index).Tag = keyList[position];
		}

		/// <summary>
		/// Drops every wrapper and rebuilds keyList in storage order, so right after this call list
		/// index i matches storage index i.
		/// </summary>
		protected internal void RefreshKeyList()
		{
			ClearStoredKeys();
			int count = GetStorageKeyCount();
			for (int index = 0; index < count; index++)
			{
				LinkStorageKey(index);
			}
		}

		/// <summary>
		/// Reconciles keyList with the storage without rebuilding it. It first removes wrappers
		/// whose tagged entry is no longer in the storage, then links storage entries no wrapper
		/// points to. For example, keyList [A, B] against storage [B, C] becomes [B, C]; surviving
		/// wrappers keep their places, so list order can differ from storage order.
		/// </summary>
		protected internal void SyncKeys()
		{
			int index = 0;
			while (index < keyList.Count)
			{
				object tag = keyList[index].NativeKey.Tag;
				bool found = false;
				int count = GetStorageKeyCount();
				for (int storageIndex = 0; storageIndex < count; storageIndex++)
				{
					if (tag == (object)StorageKey(storageIndex))
					{
						found = true;
						break;
					}
				}
				// The index advances only when nothing was removed, because RemoveAt moves the
				// next wrapper into this position.
				if (!found)
				{
					keyList.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
			int storageCount = GetStorageKeyCount();
			for (int storageIndex = 0; storageIndex < storageCount; storageIndex++)
			{
				bool found = false;
				int listCount = keyList.Count;
				for (int listIndex = 0; listIndex < listCount; listIndex++)
				{
					if (keyList[listIndex].NativeKey.Tag == (object)StorageKey(storageIndex))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					LinkStorageKey(storageIndex);
				}
			}
		}

		protected internal int GetStorageKeyCount()
		{
			return FStorage.KeyCount;
		}

		protected internal TElKeyMaterial StorageKey(int Index)
		{
			return FStorage[Index];
		}

		/// <summary>
		/// Adds the key under its own KeyID and links the new entry. For material holding both
		/// public and secret parts, it then scans from the new index down to 0 for the first entry
		/// whose Tag is still the null object and whose KeyID matches, and links that one too. The
		/// scan starts at the new entry, which LinkStorageKey has just tagged.
		/// </summary>
		protected internal void AddKey(TElKeyMaterial Key)
		{
			int added = FStorage.AddKey(Key, true, Key.KeyID);
			LinkStorageKey(added);
			if (Key is TElPublicKeyMaterial && ((TElPublicKeyMaterial)Key).PublicKey && ((TElPublicKeyMaterial)Key).SecretKey)
			{
				for (int index = added; index >= 0; index--)
				{
					if (StorageKey(index).Tag == NullObjectFactory.GetNullObject() && SBBufferUtils.__Global.CompareMem(StorageKey(added).KeyID, StorageKey(index).KeyID))
					{
						LinkStorageKey(index);
						break;
					}
				}
			}
		}

		protected internal void RemoveStorageKey(int index)
		{
			FStorage.RemoveKey(index);
		}

		protected internal void ClearStorageKeys()
		{
			FStorage.ClearKeys();
		}

		/// <summary>
		/// Parses json as a JSON Web Key set and adds each key as RSA, elliptic-curve or, for any
		/// other type, symmetric material, then reconciles keyList once. An empty set or any
		/// exception gives false, so the caller falls back to the generic importer. The key set is
		/// disposed in every case.
		/// </summary>
		protected internal bool TryImportJwkSet(string json)
		{
			bool imported = false;
			TElJWKeySet keySet = new TElJWKeySet(null);
			try
			{
				try
				{
					keySet.LoadFromString(json, "", TSBJWKeyUse.jwuseUnknown);
					if (keySet.Count > 0)
					{
						int count = keySet.Count;
						for (int index = 0; index < count; index++)
						{
							TElKeyMaterial key;
							if (keySet.GetKey(index).KeyType == TSBJWKeyType.jwkRSA)
							{
								key = new TElRSAKeyMaterial(Prov);
							}
							else if (keySet.GetKey(index).KeyType == TSBJWKeyType.jwkEllipticCurve)
							{
								key = new TElECKeyMaterial(Prov);
							}
							else
							{
								key = new TElSymmetricKeyMaterial(Prov);
							}
							keySet.GetKey(index).SaveToKeyMaterial(key, false);
							AddKey(key);
						}
						imported = true;
						SyncKeys();
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				object disposable = keySet;
				ValueUtilities.DisposeAndNull(ref disposable);
				keySet = (TElJWKeySet)disposable;
			}
			return imported;
		}

		public string GetStoragePath()
		{
			return storagePath;
		}

		public string GetStorageLocation()
		{
			return storageLocation;
		}

		public bool HasStorage()
		{
			return FStorage != null;
		}

		public CryptoKeyCollection GetKeys()
		{
			return keyList;
		}

		public CryptoKeyCollection GetPendingKeys()
		{
			return keyBuffer;
		}

		public CryptoKey2 GetPinnedKey()
		{
			return pinnedKey;
		}

		/// <summary>
		/// Does nothing when the same reference is passed again. Otherwise the held copy is
		/// disposed and, for a non-null key, a new wrapper is created and filled from it with
		/// CopyFrom, so the caller's object itself is never stored. Passing null just clears the
		/// pinned key.
		/// </summary>
		public void SetPinnedKey(CryptoKey2 key)
		{
			if ((object)key != pinnedKey)
			{
				if (pinnedKey != null)
				{
					try
					{
						object disposable = pinnedKey;
						ValueUtilities.DisposeAndNull(ref disposable);
						pinnedKey = (CryptoKey2)disposable;
					}
					finally
					{
						pinnedKey = null;
					}
				}
				if (StreamUtils.IsNotNull(key))
				{
					pinnedKey = new CryptoKey2();
					pinnedKey.providerName = accessMode;
					pinnedKey.CopyFrom((CloneableItem)key);
				}
			}
		}

		/// <summary>
		/// name is split into a base name and an index part, and the result is an empty string
		/// unless the split gives exactly two parts. An empty or non-numeric index becomes -1.
		/// Slot-related entries first require an open PKCS#11 storage.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result = "";
			string[] parts = ValueUtilities.SplitBracketSuffix(name);
			if (parts == null || parts.Length != 2)
			{
				return result;
			}
			string baseName = parts[0];
			int index = string.IsNullOrEmpty(parts[1]) ? -1 : SBStrUtils.__Global.StrToIntDef(parts[1], -1);
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				result = GetConverter().FormatString(tempPath);
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "AuthAttempts", true))
			{
				result = GetConverter().FormatLong(authAttempts);
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11SlotCount", true))
			{
				EnsurePkcs11Storage();
				result = GetConverter().FormatLong(((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount);
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11ActiveSlot", true))
			{
				EnsurePkcs11Storage();
				result = GetConverter().FormatLong(activeSlot);
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11NewUserPIN", true))
			{
				// The new-PIN entries only act when written and always read back as an empty
				// string.
				EnsurePkcs11Storage();
				result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11PIN", true))
			{
				EnsurePkcs11Storage();
				result = GetConverter().FormatString(userPin);
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11NewPIN", true))
			{
				EnsurePkcs11Storage();
				result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11TextEncodingMode", true))
			{
				// Mirrors SetTextEncodingMode, so the names read here are the ones it accepts.
				switch (FPKCS11TextEncodingMode)
				{
					case TSBPKCS11TextEncodingMode.temStandard:
						result = "standard";
						break;
					case TSBPKCS11TextEncodingMode.temANSI:
						result = "ansi";
						break;
					case TSBPKCS11TextEncodingMode.temSmart:
						result = "smart";
						break;
					default:
						result = "";
						break;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11Slot", true))
			{
				// -2 reads back as "auto", and any other value as its number.
				if (slotIndex != -2)
				{
					result = ValueUtilities.IntToString(slotIndex);
				}
				else
				{
					result = "auto";
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotLoggedIn"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatBool(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).LoggedIn);
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotPinNeeded"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatBool(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).PinNeeded());
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotReadOnly"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatBool(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).ReadOnly);
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotVendorID"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatString(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).SlotManufacturerID);
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotDescription"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatString(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).SlotDescription);
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenPresent"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = GetConverter().FormatBool(((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenPresent);
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenVendorID"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenManufacturerID;
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenLabel"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenLabel;
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenModel"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenModel;
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenSerial"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					result = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenSerial;
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (index >= 0 && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenFlags"))
			{
				EnsurePkcs11Storage();
				if (index >= 0 && index < ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount)
				{
					// The flags are cast through ulong to long for FormatLong.
					result = GetConverter().FormatLong(unchecked((long)((ulong)((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).TokenFlags)));
				}
				else
				{
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11UseForPublicKeyOperations"))
			{
				result = GetConverter().FormatBool(useForPublicKeyOperations);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11UseForSymmetricKeyOperations"))
			{
				result = GetConverter().FormatBool(useForSymmetricKeyOperations);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11UseForHashingOperations"))
			{
				result = GetConverter().FormatBool(useForHashingOperations);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11UseForNonPrivateOperations"))
			{
				result = GetConverter().FormatBool(useForNonPrivateOperations);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ForceUseForIndirectHashingOperations"))
			{
				result = GetConverter().FormatBool(forceUseForIndirectHashing);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11DelayedPublicKeyImport"))
			{
				result = GetConverter().FormatBool(delayedPublicKeyImport);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ThreadSafe"))
			{
				result = GetConverter().FormatBool(threadSafe);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11IgnoreReportedSupportedAlgorithms"))
			{
				result = GetConverter().FormatBool(ignoreReportedSupportedAlgorithms);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11NormalizeSourceLength"))
			{
				result = GetConverter().FormatBool(normalizeSourceLength);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11AutoDetectStructAlignment"))
			{
				result = GetConverter().FormatBool(autoDetectStructAlignment);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11CreatePublicKeyObjects"))
			{
				result = GetConverter().FormatBool(createPublicKeyObjects);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11SmartKeyImport"))
			{
				result = GetConverter().FormatBool(smartKeyImport);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11StoreKeys"))
			{
				result = GetConverter().FormatBool(storeKeys);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11AutoGenerateKeyIDs"))
			{
				result = GetConverter().FormatBool(autoGenerateKeyIds);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}

		/// <summary>
		/// Unlike GetConfig, names are matched whole, with no index part. The three PIN entries act
		/// on the token at once instead of only storing a value.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				tempPath = GetConverter().FormatRaw(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "AuthAttempts"))
			{
				// A value that does not parse as an integer sets 1.
				authAttempts = GetConverter().ParseIntValueOr(value, 1);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11NewUserPIN"))
			{
				InitUserPin(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11PIN"))
			{
				SetPin(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11NewPIN"))
			{
				ChangePin(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11TextEncodingMode"))
			{
				// Unknown mode names leave the current mode unchanged.
				SetTextEncodingMode(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11Slot"))
			{
				// Empty or "auto" selects -2, and a non-numeric value also gives -2; "-1" makes
				// the next PKCS#11 open skip the session.
				if (ValueUtilities.IsNullOrEmptyString(value) || ValueUtilities.EqualsIgnoreCase(value, "auto"))
				{
					slotIndex = -2;
				}
				else
				{
					slotIndex = SBStrUtils.__Global.StrToIntDef(value, -2);
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11UseForPublicKeyOperations"))
			{
				useForPublicKeyOperations = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11UseForSymmetricKeyOperations"))
			{
				useForSymmetricKeyOperations = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11UseForHashingOperations"))
			{
				useForHashingOperations = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11UseForNonPrivateOperations"))
			{
				useForNonPrivateOperations = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11ForceUseForIndirectHashingOperations"))
			{
				forceUseForIndirectHashing = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11DelayedPublicKeyImport"))
			{
				delayedPublicKeyImport = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11ThreadSafe"))
			{
				threadSafe = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11IgnoreReportedSupportedAlgorithms"))
			{
				ignoreReportedSupportedAlgorithms = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11NormalizeSourceLength"))
			{
				normalizeSourceLength = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11AutoDetectStructAlignment"))
			{
				autoDetectStructAlignment = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11CreatePublicKeyObjects"))
			{
				createPublicKeyObjects = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11SmartKeyImport"))
			{
				smartKeyImport = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11StoreKeys"))
			{
				storeKeys = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "PKCS11AutoGenerateKeyIDs"))
			{
				autoGenerateKeyIds = GetConverter().ParseBoolValue(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Base state is cleared first, then Initialize drops storage, keys and pinned key and
		/// restores the default settings.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			Initialize();
		}

		/// <summary>
		/// Checks run in this order so callers can then cast FCryptoProvider to the PKCS#11
		/// provider and use its Module. A missing storage, a provider of another kind (including
		/// none, as for memory and file storages) and a provider with no module each fail.
		/// </summary>
		protected internal void EnsurePkcs11Storage()
		{
			if (FStorage == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			else if (!(FCryptoProvider is TElPKCS11CryptoProvider))
			{
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			}
			else if (((TElPKCS11CryptoProvider)FCryptoProvider).Module == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
		}

		/// <summary>
		/// Works on the module's first session, needs one to be open, and rewraps any failure from
		/// InitPIN as "Operation failed".
		/// </summary>
		protected internal void InitUserPin(string pin)
		{
			EnsurePkcs11Storage();
			if (((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount < 1)
			{
				ValueUtilities.ThrowWithCode(1048579, "No active session available");
			}
			try
			{
				TElPKCS11SessionInfo session = ((TElPKCS11CryptoProvider)FCryptoProvider).Module[0];
				session.InitPIN(pin);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		/// <summary>
		/// Stores the PIN for later opens. When a PKCS#11 provider exists, it also sets the PIN as
		/// OperationPIN on that provider and, if the module has a session with such a provider, on
		/// that one too. No open storage is needed, so the PIN can be set before Open.
		/// </summary>
		protected internal void SetPin(string pin)
		{
			userPin = pin;
			if (FCryptoProvider is TElPKCS11CryptoProvider)
			{
				(((TElPKCS11CryptoProvider)FCryptoProvider).Options as TElPKCS11CryptoProviderOptions).OperationPIN = userPin;
			}
			if (FStorage != null && FCryptoProvider is TElPKCS11CryptoProvider && ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount > 0 && ((TElPKCS11CryptoProvider)FCryptoProvider).Module[0].CryptoProvider is TElPKCS11CryptoProvider)
			{
				(((TElPKCS11CryptoProvider)FCryptoProvider).Module[0].CryptoProvider.Options as TElPKCS11CryptoProviderOptions).OperationPIN = userPin;
			}
		}

		/// <summary>
		/// Passes the stored userPin as the current PIN, so PKCS11PIN must already hold it before
		/// PKCS11NewPIN is set; userPin is not updated to newPin afterwards.
		/// </summary>
		protected internal void ChangePin(string newPin)
		{
			EnsurePkcs11Storage();
			if (((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount < 1)
			{
				ValueUtilities.ThrowWithCode(1048579, "No active session available");
			}
			try
			{
				TElPKCS11SessionInfo session = ((TElPKCS11CryptoProvider)FCryptoProvider).Module[0];
				session.SetPIN(userPin, newPin);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Operation failed");
			}
		}

		/// <summary>
		/// Matching is case-insensitive because the input is lowered first.
		/// </summary>
		protected internal void SetTextEncodingMode(string mode)
		{
			string lowered = SBStrUtils.__Global.StringToLower(mode);
			if (SBStrUtils.__Global.StringEquals(lowered, "standard"))
			{
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
			}
			else if (SBStrUtils.__Global.StringEquals(lowered, "ansi"))
			{
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temANSI;
			}
			else if (SBStrUtils.__Global.StringEquals(lowered, "smart"))
			{
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temSmart;
			}
		}

		/// <summary>
		/// The collections are created before Initialize, which clears them. When the owner
		/// implements IPasswordNeededEvents, it also serves as the PIN prompt host.
		/// </summary>
		public Pkcs11KeyStorage(object owner, object context) : base(owner, context)
		{
			if (owner is IPasswordNeededEvents)
			{
				passwordHost = (IPasswordNeededEvents)owner;
			}
			FStorage = null;
			keyList = new CryptoKeyCollection();
			keyBuffer = new CryptoKeyCollection();
			pinnedKey = null;
			Prov = null;
			Initialize();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Empties the collections and frees storage and provider before disposing the collections
		/// and the pinned copy, then lets the base class finish.
		/// </summary>
		public override void DisposeManaged()
		{
			ClearPendingKeys();
			ClearStoredKeys();
			ReleaseStorageObjects();
			object disposable = keyList;
			ValueUtilities.DisposeAndNull(ref disposable);
			keyList = (CryptoKeyCollection)disposable;
			disposable = keyBuffer;
			ValueUtilities.DisposeAndNull(ref disposable);
			keyBuffer = (CryptoKeyCollection)disposable;
			disposable = pinnedKey;
			ValueUtilities.DisposeAndNull(ref disposable);
			pinnedKey = (CryptoKey2)disposable;
			base.DisposeManaged();
		}

		public static void RegisterStorageType()
		{
			RegisterWithFactory(Pkcs11KeyStorage.StorageFactory.Instance26);
		}

		public static void UnregisterStorageType()
		{
			UnregisterWithFactory(Pkcs11KeyStorage.StorageFactory.Instance26);
		}

		/// <summary>
		/// Creates Pkcs11KeyStorage components; its single shared instance also serves as their
		/// value converter through GetConverter.
		/// </summary>
		public class StorageFactory : ProviderSettings.ProviderFactory
		{
			public static readonly Pkcs11KeyStorage.StorageFactory Instance26 = new Pkcs11KeyStorage.StorageFactory();

			protected internal StorageFactory()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(Pkcs11KeyStorage);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new Pkcs11KeyStorage(owner, context);
			}

			public override void Open2()
			{
				Pkcs11KeyStorage.RegisterWithFactory(this);
			}

			public override void Close2()
			{
				Pkcs11KeyStorage.UnregisterWithFactory(this);
			}
		}

		/// <summary>
		/// "memory" or an empty location makes an in-memory storage and "file" a file-backed one at
		/// path; any other location fails. Unlike Open, no PKCS#11 location is accepted. Location
		/// and path are recorded only after the storage exists and keyList has been rebuilt.
		/// </summary>
		[MethodInfo("CreateNew")]
		public void CreateNew(string location, string path)
		{
			if (IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is already open");
			}
			if (SBStrUtils.__Global.StringCompareIgnoreCase(location, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(location, "") == 0)
			{
				FStorage = new TElUniversalKeyStorage();
				FStorage.CreateNew(false);
			}
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(location, "file") == 0)
			{
				FStorage = new TElUniversalKeyStorage();
				FStorage.CreateNew(true, path);
			}
			else
			{
				ValueUtilities.ThrowWithCode(28311561, "Unsupported storage location");
			}
			RefreshKeyList();
			storageLocation = location;
			storagePath = path;
		}

		[MethodInfo("Open")]
		public void Open(string storageUri)
		{
			if (IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is already open");
			}
			// Per-open state is reset before parsing so a new open never reports the previous slot
			// or access mode.
			activeSlot = -1;
			accessMode = "";
			ClearPendingKeys();
			string location, target;
			if (ValueUtilities.IsNullOrEmptyString(storageUri))
			{
				location = "memory";
				target = "";
			}
			else
			{
				int separator = SBStrUtils.__Global.StringIndexOf(storageUri, "://");
				if (separator >= 0)
				{
					location = SBStrUtils.__Global.StringSubstring(storageUri, 0, separator);
					target = SBStrUtils.__Global.StringSubstring(storageUri, separator + 3);
				}
				else
				{
					location = "file";
					target = storageUri;
				}
			}
			if (SBStrUtils.__Global.StringCompareIgnoreCase(location, "memory") == 0 || SBStrUtils.__Global.StringCompareIgnoreCase(location, "") == 0)
			{
				FStorage = new TElUniversalKeyStorage();
				FStorage.Open();
			}
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(location, "file") == 0)
			{
				FStorage = new TElUniversalKeyStorage();
				try
				{
					FStorage.Open(target);
				}
				catch (Exception error)
				{
					object disposable = FStorage;
					ValueUtilities.DisposeAndNull(ref disposable);
					FStorage = (TElUniversalKeyStorage)disposable;
					StreamUtils.ThrowWithMessage(error, "Failed to open the key storage");
				}
			}
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(location, "pkcs11") == 0)
			{
				OpenPkcs11Storage(target);
			}
			else
			{
				ValueUtilities.ThrowWithCode(28311561, "Unsupported storage location");
			}
			// Reached only when the storage opened, so the key list and recorded location always
			// describe an open storage.
			RefreshKeyList();
			storageLocation = location;
			storagePath = storageUri;
		}

		/// <summary>
		/// Only for PKCS#11 storages. userType 0 only opens a session and fails when one already
		/// exists; 1 logs in as user type 1 and 2 as user type 0, matching the "user" and "so"
		/// names of OpenPkcs11Storage. With no session, the storage is closed (errors ignored), a
		/// new session is opened and handed to the provider, and the storage is reopened. keyList
		/// is rebuilt whenever the session or login changed.
		/// </summary>
		[MethodInfo("Login")]
		public void Login(int userType, string pin, bool readOnly)
		{
			if (SBStrUtils.__Global.StringCompareIgnoreCase(storageLocation, "pkcs11") != 0)
			{
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			}
			EnsurePkcs11Storage();
			if (userType == 0 && ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount > 0)
			{
				ValueUtilities.ThrowWithCode(1048579, "Session already open");
			}
			TElPKCS11SessionInfo session;
			bool changed = false;
			if (((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount == 0)
			{
				try
				{
					FStorage.Close();
				}
				catch (Exception)
				{
				}
				session = OpenPKCS11Session(((TElPKCS11CryptoProvider)FCryptoProvider).Module, readOnly);
				FCryptoProvider.SetProviderProp((byte[])SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(unchecked((long)((ulong)session.Handle))));
				FStorage.Open();
				changed = true;
			}
			else
			{
				// An existing session is reused as the module's first one.
				session = ((TElPKCS11CryptoProvider)FCryptoProvider).Module[0];
			}
			if (userType == 1)
			{
				PKCS11Login(session, 1, pin);
				changed = true;
			}
			if (userType == 2)
			{
				PKCS11Login(session, 0, pin);
				changed = true;
			}
			if (changed)
			{
				RefreshKeyList();
			}
		}

		/// <summary>
		/// Logs out of the module's first session. With closeSession it also closes that session
		/// and the storage, ignoring close errors, but FStorage stays assigned, so IsOpen still
		/// reports true. keyList is rebuilt either way.
		/// </summary>
		[MethodInfo("Logout")]
		public void Logout(bool closeSession)
		{
			if (SBStrUtils.__Global.StringCompareIgnoreCase(storageLocation, "pkcs11") != 0)
			{
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			}
			EnsurePkcs11Storage();
			if (((TElPKCS11CryptoProvider)FCryptoProvider).Module.SessionCount == 0)
			{
				ValueUtilities.ThrowWithCode(1048579, "No active session available");
			}
			TElPKCS11SessionInfo session = ((TElPKCS11CryptoProvider)FCryptoProvider).Module[0];
			session.Logout();
			if (closeSession)
			{
				((TElPKCS11CryptoProvider)FCryptoProvider).Module.CloseSession(session);
				try
				{
					FStorage.Close();
				}
				catch (Exception)
				{
				}
			}
			RefreshKeyList();
		}

		/// <summary>
		/// Commit runs only when asked, before the storage is closed, and errors from either are
		/// rewrapped. The cleanup then drops keys and disposes storage and provider, and the
		/// finally block nulls FStorage so IsOpen turns false even if cleanup throws.
		/// </summary>
		[MethodInfo("Close")]
		public void Close(bool commit)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			try
			{
				if (commit)
				{
					FStorage.Commit();
				}
				FStorage.Close();
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to close the key storage");
			}
			try
			{
				ClearPendingKeys();
				ClearStoredKeys();
				ReleaseStorageObjects();
				activeSlot = -1;
			}
			finally
			{
				FStorage = null;
			}
		}

		[MethodInfo("Refresh")]
		public void Refresh()
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			ClearPendingKeys();
			RefreshKeyList();
		}

		/// <summary>
		/// Joins each slot description with ListDelimiterValue, which Initialize sets to CRLF: two
		/// slots "A" and "B" give "A\r\nB". Memory and file storages, and modules with no slots,
		/// return an empty string.
		/// </summary>
		[MethodInfo("ListStores")]
		public string ListStores()
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			string result;
			if (FCryptoProvider is TElPKCS11CryptoProvider)
			{
				if (((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount > 0)
				{
					result = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(0).SlotDescription;
					int slotCount = ((TElPKCS11CryptoProvider)FCryptoProvider).Module.SlotCount;
					for (int index = 1; index < slotCount; index++)
					{
						result = result + ListDelimiterValue + ((TElPKCS11CryptoProvider)FCryptoProvider).Module.get_Slot(index).SlotDescription;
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

		[MethodInfo("Select")]
		public void Select(string filter, bool privateKeyNeeded, int maxCount)
		{
			throw new SecureBlackboxErrorBase("The method is not yet implemented");
		}

		/// <summary>
		/// Adds the pinned copy's native key material through AddKey and reconciles keyList.
		/// </summary>
		[MethodInfo("AddPinned")]
		public void AddPinned()
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			if (PinnedKey == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "This operation requires a key to be pinned");
			}
			ClearPendingKeys();
			AddKey(PinnedKey.NativeKey);
			SyncKeys();
		}

		/// <summary>
		/// Format 4 with no password is first tried as a UTF-8 JSON key set. If that fails or finds
		/// no keys, the same bytes go through CryptoKeyManager2, and the resulting key is added and
		/// keyList reconciled. The manager is disposed either way.
		/// </summary>
		[MethodInfo("Import")]
		public void Import(byte[] data, int format, string password, string algorithm, string parameters, int keyType, string keyId)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			ClearPendingKeys();
			bool imported = false;
			if (format == 4 && SBStrUtils.__Global.StringIsEmpty(password))
			{
				imported = TryImportJwkSet(SBStrUtils.__Global.UTF8ToStr(data));
			}
			if (!imported)
			{
				CryptoKeyManager2 manager = new CryptoKeyManager2(null, null);
				try
				{
					manager.ImportKeyBytes(data, format, password, algorithm, parameters, keyType, keyId);
					AddKey(manager.KeyMaterial.NativeKey);
					SyncKeys();
				}
				finally
				{
					object disposable = manager;
					ValueUtilities.DisposeAndNull(ref disposable);
					manager = (CryptoKeyManager2)disposable;
				}
			}
		}

		/// <summary>
		/// For the JSON attempt the file is read whole and the stream disposed before parsing; the
		/// fallback importer then opens the file again by name.
		/// </summary>
		[MethodInfo("ImportFromFile")]
		public void ImportFromFile(string fileName, int format, string password, string algorithm, string parameters, int keyType, string keyId)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			ClearPendingKeys();
			bool imported = false;
			object disposable;
			if (format == 4 && SBStrUtils.__Global.StringIsEmpty(password))
			{
				Stream stream = StreamUtils.OpenReadStream(fileName);
				string json;
				try
				{
					json = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(stream));
				}
				finally
				{
					disposable = stream;
					ValueUtilities.DisposeAndNull(ref disposable);
					stream = (Stream)disposable;
				}
				imported = TryImportJwkSet(json);
			}
			if (!imported)
			{
				CryptoKeyManager2 manager = new CryptoKeyManager2(null, null);
				try
				{
					manager.ImportKeyFromFile(fileName, format, password, algorithm, parameters, keyType, keyId);
					AddKey(manager.KeyMaterial.NativeKey);
					SyncKeys();
				}
				finally
				{
					disposable = manager;
					ValueUtilities.DisposeAndNull(ref disposable);
					manager = (CryptoKeyManager2)disposable;
				}
			}
		}

		[MethodInfo("ImportFromStream")]
		public void ImportFromStream(Stream stream, int format, string password, string algorithm, string parameters, int keyType, string keyId)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			ClearPendingKeys();
			bool imported = false;
			// The JSON attempt reads the stream to its end. If it fails, the generic importer gets
			// the bytes already read instead of the consumed stream.
			byte[] streamData = null;
			if (format == 4 && SBStrUtils.__Global.StringIsEmpty(password))
			{
				streamData = SBStreams.__Global.StreamReadAllFromCurrentPosition(stream);
				string json = SBStrUtils.__Global.UTF8ToStr(streamData);
				imported = TryImportJwkSet(json);
			}
			if (!imported)
			{
				CryptoKeyManager2 manager = new CryptoKeyManager2(null, null);
				try
				{
					if (streamData != null)
					{
						manager.ImportKeyBytes(streamData, format, password, algorithm, parameters, keyType, keyId);
					}
					else
					{
						manager.ImportKeyFromStream(stream, format, password, algorithm, parameters, keyType, keyId);
					}
					AddKey(manager.KeyMaterial.NativeKey);
					SyncKeys();
				}
				finally
				{
					object disposable = manager;
					ValueUtilities.DisposeAndNull(ref disposable);
					manager = (CryptoKeyManager2)disposable;
				}
			}
		}

		/// <summary>
		/// Finds the storage entry that the wrapper at index is tagged with and removes it. The
		/// wrapper leaves keyList in a finally block even if storage removal fails, and SyncKeys
		/// then reconciles the rest.
		/// </summary>
		[MethodInfo("Remove")]
		public void Remove(int index)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			if (index < 0 || index >= GetStorageKeyCount())
			{
				ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate index is out of bounds");
			}
			ClearPendingKeys();
			object tag = keyList[index].NativeKey.Tag;
			try
			{
				int count = GetStorageKeyCount();
				for (int storageIndex = 0; storageIndex < count; storageIndex++)
				{
					if ((object)StorageKey(storageIndex) == tag)
					{
						RemoveStorageKey(storageIndex);
						break;
					}
				}
			}
			finally
			{
				keyList.RemoveAt(index);
			}
			SyncKeys();
		}

		/// <summary>
		/// Deletes every key from the storage itself, then rebuilds keyList from whatever the
		/// storage still reports.
		/// </summary>
		[MethodInfo("Clear")]
		public void Clear3()
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			ClearPendingKeys();
			ClearStorageKeys();
			ClearStoredKeys();
			RefreshKeyList();
		}

		[MethodInfo("GetStorageProperty")]
		public string GetStorageProperty(string name)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
			return "";
		}

		[MethodInfo("SetStorageProperty")]
		public void SetStorageProperty(string name, string value)
		{
			if (!IsOpen)
			{
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			}
		}

		/// <summary>
		/// Returns the live collection rather than a copy; Refresh, Import, Remove and the login
		/// calls change its contents.
		/// </summary>
		public CryptoKeyCollection Keys
		{
			get
			{
				return GetKeys();
			}
		}

		public CryptoKeyCollection PendingKeys
		{
			get
			{
				return GetPendingKeys();
			}
		}

		/// <summary>
		/// True whenever FStorage is set, including a PKCS#11 storage opened with slot=-1 whose
		/// storage object was never opened.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return HasStorage();
			}
		}

		/// <summary>
		/// The setter stores a copy made by SetPinnedKey, so assigning the same wrapper again does
		/// nothing.
		/// </summary>
		public CryptoKey2 PinnedKey
		{
			get
			{
				return GetPinnedKey();
			}
			set
			{
				SetPinnedKey(value);
			}
		}

		[EventInfo("PasswordNeeded")]
		public event PasswordNeededEvent PasswordNeeded
		{
			add
			{
				passwordNeeded = (PasswordNeededEvent)Delegate.Combine(passwordNeeded, value);
			}
			remove
			{
				passwordNeeded = (PasswordNeededEvent)Delegate.Remove(passwordNeeded, value);
			}
		}

		/// <summary>
		/// Every value formatted or parsed in GetConfig and SetConfig goes through this shared
		/// factory instance.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return Pkcs11KeyStorage.StorageFactory.Instance26;
		}

		public static void RegisterWithFactory(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterWithFactory(ComponentBase.ValueConverter factory)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}
	}
}
