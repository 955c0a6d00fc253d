using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBPKCS11CertStorage;
using SBCryptoProvPKCS11;
using SBDateUtils;
using SBPKCS11Base;
using SBCryptoProv;
using SBAppleCertStorage;
using SBUniversalCertStorage;
using SBCryptoProvKMIP;
using SBCryptoProvApple;
using SBCryptoProvUtils;
using SBCryptoProvKeyVault;

namespace Core
{
	/// <summary>
	/// Holds at most one open backend at a time. IsOpen is true whenever FStorage or
	/// FUniversalStorage is set, and Open3 and CreateNew refuse to run while it is. Settings such
	/// as the PIN, slot, login mode and Windows container survive Close. Only ResetState, called by
	/// the constructor and ClearState, returns them to their defaults.
	/// </summary>
	[TypeInfoAttribute("CertificateStorage", 262, "")]
	public class UrlCertificateStorage : ProviderSettings
	{
		/// <summary>
		/// Backing list for the PasswordNeeded event. Prompts in this class are raised through
		/// Notifier, not through this delegate.
		/// </summary>
		internal PasswordNeededEvent PasswordNeededDelegate;
		/// <summary>
		/// Set in the constructor when the owner implements IPasswordPromptEvents. When it is null,
		/// RequestPassword returns an empty string, no PKCS#11 notifications fire, and opening a
		/// session or logging in skips the extra certificate-list rebuild.
		/// </summary>
		internal IPasswordPromptEvents Notifier;
		internal CertificateEntry PinnedCert;
		internal CrlHolder PinnedCrlList;
		internal OcspResponseHolder PinnedOcspList;
		/// <summary>
		/// Format code from DetectCertFileFormat, recorded by OpenFileStorage or forced to 3 by
		/// UseEmptyFileStorage. Close(true) on a "file" store picks its writer from it: 1 single
		/// certificate, 2 PEM, 3 PFX, 4 PKCS#7.
		/// </summary>
		internal int OpenedFormat;
		/// <summary>
		/// PIN kept from the PKCS11PIN setting. OpenPkcs11Storage logs in with it when the URL
		/// carries no password, and ChangePin passes it as the old PIN.
		/// </summary>
		internal string Pin;
		internal string PfxAlgorithm;
		/// <summary>
		/// True for env and cache storages, whose FStorage comes from global accessors. Such
		/// storages are locked through the Begin/End read and write helpers, are not disposed by
		/// ReleaseStorages, and never get a back link from their certificates' Tag to an entry.
		/// </summary>
		internal bool IsReadOnlyView;
		internal string TempPath;
		/// <summary>
		/// Number of tries PKCS11Login makes, 1 after a reset. With 0 the login loop never runs and
		/// no error is raised.
		/// </summary>
		internal int AuthAttempts;
		/// <summary>
		/// Slot index of the PKCS#11 session that was opened, or -1 when none was; it is reported
		/// as PKCS11ActiveSlot.
		/// </summary>
		internal int CurrentSlot;
		internal TSBPKCS11TextEncodingMode FPKCS11TextEncodingMode;
		/// <summary>
		/// Requested slot. -2 picks the first slot with a token present, -1 loads the driver
		/// without opening a session or logging in, and 0 or more is an exact slot index.
		/// </summary>
		internal int SlotId;
		/// <summary>
		/// Login user as text. "no" skips login; otherwise ResolveLoginUser maps "" and "user" to 1
		/// and "so" and "admin" to 0.
		/// </summary>
		internal string LoginMode;
		internal bool EnforceProtectedPath;
		/// <summary>
		/// Session opened by OpenPKCS11Session. HasActiveSession checks that it is still in the
		/// module's session list before PIN operations use it.
		/// </summary>
		internal TElPKCS11SessionInfo FPKCS11CurrentSession;
		/// <summary>
		/// ContainerName, StoreName, KeyExportable and KeyProtected are used only when
		/// AddCertificate writes to a Windows storage. A non-empty ContainerName selects the Add
		/// overload that takes a container; otherwise the two key flags are passed.
		/// </summary>
		internal string ContainerName;
		internal string StoreName;
		internal bool KeyExportable;
		internal bool KeyProtected;
		/// <summary>
		/// Mirror of the backend's certificates, in backend order after RefreshCertificateItems.
		/// Each entry's NativeCertificate.Tag points at its backend certificate; removal and the
		/// cache validity queries find the backend object through that link.
		/// </summary>
		protected internal CertificateList2 CertificateItems;
		/// <summary>
		/// Result of Select or SelectChain. Its entries are copies without Tag links, and the
		/// export methods use them instead of the whole store whenever the list is not empty.
		/// </summary>
		protected internal CertificateList2 SelectedItems;
		/// <summary>
		/// Cleared by ResetState and disposed with the object; exposed through GetLookupCache and
		/// GetOcspCache.
		/// </summary>
		protected internal CrlList LookupCache;
		protected internal OcspResponseList OcspCache;
		protected internal string OpenedScheme;
		protected internal string OpenedLocation;
		/// <summary>
		/// Backend for the memory, file, java, env, cache, system, pkcs11 and apple schemes. It is
		/// null while a universal-storage scheme is open.
		/// </summary>
		protected internal TElCustomCertStorage FStorage;
		/// <summary>
		/// Backend for the kmip, kmips, vault and macos schemes. While it is non-null, every
		/// Storage* helper uses it instead of FStorage.
		/// </summary>
		protected internal TElUniversalCertStorage FUniversalStorage;
		/// <summary>
		/// Crypto provider created by the pkcs11, kmip, vault and macos routines; ReleaseStorages
		/// disposes and nulls it.
		/// </summary>
		protected internal TElCustomCryptoProvider FCryptoProvider;

		public CertificateList2 Certificates
		{
			get {
				return GetCertificateItems();
			}
		}

		public CertificateList2 Selected
		{
			get {
				return GetSelectedItems();
			}
		}

		/// <summary>
		/// ReleaseStorages and Close null both backend fields, so this turns false after either of
		/// them.
		/// </summary>
		public bool IsOpen
		{
			get {
				return HasStorage();
			}
		}

		public CertificateEntry Pinned
		{
			get {
				return GetPinned();
			}
			set {
				SetPinned(value);
			}
		}

		public CrlHolder PinnedCrl
		{
			get {
				return GetPinnedCrlList();
			}
			set {
				SetPinnedCrlList(value);
			}
		}

		public OcspResponseHolder PinnedOcsp
		{
			get {
				return GetPinnedOcspList();
			}
			set {
				SetPinnedOcspList(value);
			}
		}

		/// <summary>
		/// The scheme as it was passed or parsed, with its case unchanged. The code compares it
		/// against scheme names with case ignored.
		/// </summary>
		public string StorageType
		{
			get {
				return GetStorageScheme();
			}
		}

		/// <summary>
		/// The full text passed to Open3 or CreateNew, scheme included. Close(true) takes the text
		/// after "://" as the file path.
		/// </summary>
		public string StorageLocation
		{
			get {
				return GetStorageLocation();
			}
		}

		/// <summary>
		/// Handlers are merged with Delegate.Combine. Removing a handler that was never added
		/// leaves the list unchanged.
		/// </summary>
		[EventInfoAttribute("PasswordNeeded")]
		public event PasswordNeededEvent PasswordNeeded
		{
			add {
				PasswordNeededDelegate = System.Delegate.Combine(PasswordNeededDelegate, value) as PasswordNeededEvent;
			}
			remove {
				PasswordNeededDelegate = System.Delegate.Remove(PasswordNeededDelegate, value) as PasswordNeededEvent;
			}
		}

		/// <summary>
		/// Locks only when IsReadOnlyView is set, that is for env and cache storages obtained from
		/// global accessors; other backends are used without locking. Callers pair each Begin with
		/// its End in a finally block. The End methods test the same flag, so the flag must not
		/// change between the two calls.
		/// </summary>
		internal void BeginStorageRead()
		{
			if (IsReadOnlyView)
			{
				FStorage.BeginRead();
			}
		}

		internal void EndStorageRead()
		{
			if (IsReadOnlyView)
			{
				FStorage.EndRead();
			}
		}

		/// <summary>
		/// Same flag test as the read lock. The write lock is taken by the generic branch of
		/// AddCertificate, by RemoveCertificate and by ImportFromBuffer.
		/// </summary>
		internal void BeginStorageWrite()
		{
			if (IsReadOnlyView)
			{
				FStorage.BeginWrite();
			}
		}

		internal void EndStorageWrite()
		{
			if (IsReadOnlyView)
			{
				FStorage.EndWrite();
			}
		}

		/// <summary>
		/// Returns the object to its freshly constructed state: drops items and selection, releases
		/// backends and pinned objects, and restores every PKCS#11 and Windows setting.
		/// ReleaseStorages runs while IsReadOnlyView still holds its old value, so a global env or
		/// cache storage is left undisposed. Clearing the flag first would make ReleaseStorages
		/// dispose that global object.
		/// </summary>
		internal void ResetState()
		{
			ClearSelection();
			ClearCertificateItems();
			ReleaseStorages();
			IsReadOnlyView = false;
			LookupCache.Clear();
			OcspCache.Clear();
			SetPinned(null);
			SetPinnedCrlList(null);
			SetPinnedOcspList(null);
			// Defaults: one login attempt, empty PIN, CRLF as the ListStores delimiter, no active
			// slot, automatic slot choice (-2), login as "user", and an exportable, protected key
			// for Windows adds.
			AuthAttempts = 1;
			Pin = "";
			ListDelimiterValue = "\r\n";
			PfxAlgorithm = "";
			CurrentSlot = -1;
			FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
			SlotId = -2;
			LoginMode = "user";
			EnforceProtectedPath = false;
			FPKCS11CurrentSession = null;
			ContainerName = "";
			StoreName = "";
			KeyExportable = true;
			KeyProtected = true;
		}

		/// <summary>
		/// FStorage is disposed only when it is not a read-only view; the universal storage and the
		/// crypto provider are disposed whenever set. The finally block nulls all three fields even
		/// if a dispose throws, so IsOpen is false afterwards.
		/// </summary>
		internal void ReleaseStorages()
		{
			try {
				object obj;
				if (!IsReadOnlyView)
				{
					obj = FStorage;
					ValueUtilities.DisposeAndNull(ref obj);
					FStorage = (TElCustomCertStorage)obj;
				}
				obj = FUniversalStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FUniversalStorage = (TElUniversalCertStorage)obj;
				if (FCryptoProvider != null)
				{
					obj = FCryptoProvider;
					ValueUtilities.DisposeAndNull(ref obj);
					FCryptoProvider = (TElCustomCryptoProvider)obj;
				}
			}
			finally {
				FStorage = null;
				FUniversalStorage = null;
				FCryptoProvider = null;
			}
		}

		internal void ClearCertificateItems()
		{
			CertificateItems.Clear();
		}

		/// <summary>
		/// Backend for CreateNew's "memory", empty and "java" schemes: an empty in-memory store.
		/// </summary>
		internal void UseMemoryStorage()
		{
			FStorage = new TElMemoryCertStorage(null);
		}

		/// <summary>
		/// The location is not read here. Close uses the path part of OpenedLocation as the target file.
		/// OpenedFormat 3 makes Close(true) take the PFX branch, which asks for a password.
		/// </summary>
		internal void UseEmptyFileStorage(string location)
		{
			FStorage = new TElMemoryCertStorage(null);
			OpenedFormat = 3;
		}

		internal void OpenAppleNewKeychain(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			object obj;
			url = location;
			if (!SBStrUtils.__Global.StringStartsWith(url, "apple://"))
				url = "apple://" + url;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			// The URL path names the keychain file to create, so an empty path is refused before
			// any password prompt.
			if ((path == null) || (path.Length == 0))
				ValueUtilities.ThrowWithCode(1048577, "Invalid path");
			if ((password == null) || (password.Length == 0))
				password = RequestPassword("Write password for Apple storage");
			try {
				TElAppleCertStorage.MetaClass.Instance.CreateKeychain(path, password);
				url = SBStrUtils.__Global.StringSubstring(url, 8 + ValueUtilities.Zero());
				OpenAppleKeychain(url);
			}
			catch (SecureBlackboxErrorBase)
			{
				// Whatever OpenAppleKeychain put into FStorage is disposed and nulled, so a failed
				// create leaves the object closed. Library errors are rethrown unchanged; other
				// exceptions are rethrown with a creation message.
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				throw;
			}
			catch (Exception ex)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to create new certificate storage");
			}
		}

		internal void UseNewMemoryStorage()
		{
			FStorage = new TElMemoryCertStorage(null);
		}

		/// <summary>
		/// Selects one of the global environment stores from the "store" query parameter. The value
		/// is matched with case ignored against "trusted", "known" and "blocked", while the key
		/// itself must be lower-case "store". Any other value, or no store parameter at all, is
		/// rejected. Example: location "?store=Trusted" opens the trusted store.
		/// </summary>
		internal void OpenEnvStorage(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			url = "env://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			string[] pairs;
			string key;
			string value;
			string store = "";
			// Query parsing shared by the open routines. A leading "?" is dropped, pairs are split
			// on "&", and a pair without "=" becomes a key with an empty value. A later duplicate
			// key overwrites an earlier one.
			string query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
				{
					key = pairs[i];
					value = "";
				}
				if (key == "store")
					store = value;
			}
			if (SBStrUtils.__Global.StringCompareIgnoreCase(store, "trusted") == 0)
				FStorage = SBCertValidator.__Global.GetEnvTrustedCertificates();
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(store, "known") == 0)
				FStorage = SBCertValidator.__Global.GetEnvKnownCertificates();
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(store, "blocked") == 0)
				FStorage = SBCertValidator.__Global.GetEnvBlockedCertificates();
			else
				ValueUtilities.ThrowWithCode(28311561, "Unsupported storage location");
			// Set only after a store was found. It keeps ReleaseStorages from disposing the global
			// object and turns on read/write locking.
			IsReadOnlyView = true;
		}

		/// <summary>
		/// The location is not used. The global certificate cache is opened as a read-only view,
		/// which enables the CertValidities, CertValidityReasons and CertValidationTimes settings
		/// and makes AddPinned and the imports refuse to run.
		/// </summary>
		internal void OpenCacheStorage()
		{
			FStorage = SBCertValidator.__Global.GetCertificateCache();
			IsReadOnlyView = true;
		}

		/// <summary>
		/// Always loads into a fresh memory storage; the file is written again only by Close(true).
		/// The detected format selects the loader. Format 1 is one certificate read with an empty
		/// password, 2 is PEM and 3 is PFX, both with a prompted password, and 4 is PKCS#7 without
		/// a password. Any other value is rejected.
		/// </summary>
		internal void OpenFileStorage(string fileName)
		{
			FStorage = new TElMemoryCertStorage(null);
			int format;
			TElX509Certificate cert;
			int result;
			Stream stream;
			string password;
			object obj;
			try {
				format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
				// result stays 0 where the branch has no code to report. Any non-zero loader code
				// becomes an exception carrying that code.
				result = 0;
				switch (format)
				{
					case 1:
						cert = new TElX509Certificate(null);
						try {
							result = cert.LoadFromFileAuto(fileName, "");
							if (result != 0)
								ValueUtilities.ThrowWithCode(28311562, "Unsupported certificate storage format");
							FStorage.Add(cert, false);
						}
						finally {
							obj = cert;
							ValueUtilities.DisposeAndNull(ref obj);
						}
						break;
					case 2:
						password = RequestPassword("Read password for PEM file");
						stream = ValueUtilities.OpenFileRead(fileName);
						try {
							result = FStorage.LoadFromStreamPEM(stream, password, 0);
						}
						finally {
							obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
						}
						break;
					case 3:
						password = RequestPassword("Read password for PFX file");
						stream = ValueUtilities.OpenFileRead(fileName);
						try {
							result = FStorage.LoadFromStreamPFX(stream, password, 0);
						}
						finally {
							obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
						}
						break;
					case 4:
						stream = ValueUtilities.OpenFileRead(fileName);
						try {
							result = FStorage.LoadFromStreamPKCS7(stream, 0);
						}
						finally {
							obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
						}
						break;
					default:
						ValueUtilities.ThrowWithCode(28311562, "Unsupported certificate storage format");
						break;
				}
				if (result != 0)
					ValueUtilities.ThrowWithCode(result, "Failed to open the certificate storage");
				// Recorded only after a successful load, because Close(true) writes the same
				// format back.
				OpenedFormat = format;
			}
			catch (SecureBlackboxErrorBase)
			{
				// The partly filled memory storage is disposed and FStorage nulled, so IsOpen
				// stays false. Library errors keep their type; others are wrapped with the
				// open-failure message.
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				throw;
			}
			catch (Exception ex)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// The URL user part selects the Windows store scope: empty or "currentuser",
		/// "localmachine", or "currentservice". Any other name is rejected before a storage is
		/// created. The "store" parameter names the system store, "MY" when it is absent or empty.
		/// </summary>
		internal void OpenSystemStorage(string location)
		{
			TSBStorageAccessType accessType;
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			url = "system://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			accessType = TSBStorageAccessType.atCurrentUser;
			if ((username == "") || (username == "currentuser"))
				accessType = TSBStorageAccessType.atCurrentUser;
			else if (username == "localmachine")
				accessType = TSBStorageAccessType.atLocalMachine;
			else if (username == "currentservice")
				accessType = TSBStorageAccessType.atCurrentService;
			else
				ValueUtilities.ThrowWithCode(28311560, "Unsupported user: " + username);
			string[] pairs;
			string key;
			string value;
			string store = "";
			string query;
			// readOnly is false when the key is absent. "readonly=0" keeps it false; any other
			// value, or a bare "readonly", sets it. Example: "?store=ROOT&readonly" opens ROOT
			// read-only, because the empty value makes StrToIntDef fall back to 1.
			bool readOnly = false;
			query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
				{
					key = pairs[i];
					value = "";
				}
				if (key == "store")
					store = value;
				else if (key == "readonly")
					readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
			}
			if ((store == null) || (store.Length == 0))
				store = "MY";
			// Access type and read-only flag are set before the store list is filled, and the Add
			// is bracketed by BeginUpdate and EndUpdate. Any failure disposes the new storage.
			FStorage = new TElWinCertStorage(null);
			object obj;
			try {
				(FStorage as TElWinCertStorage).AccessType = accessType;
				(FStorage as TElWinCertStorage).ReadOnly = readOnly;
				(FStorage as TElWinCertStorage).SystemStores.BeginUpdate();
				try {
					(FStorage as TElWinCertStorage).SystemStores.Add(store);
				}
				finally {
					(FStorage as TElWinCertStorage).SystemStores.EndUpdate();
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				throw;
			}
			catch (Exception ex)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// Picks the slot and opens a session on it. Normally the module's slot list is scanned:
		/// with SlotId -2 the first slot with a token wins, otherwise only the slot whose index
		/// equals SlotId. Example: SlotId -2 over slots [no token, token, token] picks 1; SlotId 5
		/// on a three-slot module finds nothing, and the check below throws. When option bit 16384
		/// (set by the "nogetslotlist" parameter) is on, the list is not read and SlotId must be 0
		/// or more.
		/// </summary>
		internal TElPKCS11SessionInfo OpenPKCS11Session(bool ReadOnly)
		{
			int slot;
			bool noSlotList = ((FStorage as TElPKCS11CertStorage).PKCS11Options & 16384) == 16384;
			if (!noSlotList)
			{
				slot = -1;
				int slotCount = (FStorage as TElPKCS11CertStorage).Module.SlotCount;
				for (int i = 0; i < slotCount; i++)
				{
					if (((SlotId == -2) && (FStorage as TElPKCS11CertStorage).Module.get_Slot(i).TokenPresent) || (SlotId == i))
					{
						slot = i;
						break;
					}
				}
			}
			else
			{
				if (SlotId < 0)
					ValueUtilities.ThrowWithCode(28311559, "No-GetSlotList mode requires the slot ID to be explicitly provided via the \"slot\" parameter");
				slot = SlotId;
			}
			// The notification carries the chosen index, which can still be -1 just before the
			// not-found error.
			if (Notifier != null)
				Notifier.FireNotification("PKCS11BeforeOpenSession", ValueUtilities.IntToString(slot));
			// An empty slot is accepted only when option bit 64 (the "noslotinfoupdates"
			// parameter) is set. In no-slot-list mode this check is skipped entirely.
			if (!noSlotList)
			{
				if ((slot == -1) || (!(FStorage as TElPKCS11CertStorage).Module.get_Slot(slot).TokenPresent && (((FStorage as TElPKCS11CertStorage).PKCS11Options & 64) == 0)))
					ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			}
			TElPKCS11SessionInfo session = (FStorage as TElPKCS11CertStorage).OpenSession(slot, ReadOnly);
			// The protected-path choice is copied onto the session's own PKCS#11 provider options.
			if ((session != null) && (session.CryptoProvider is TElPKCS11CryptoProvider))
			{
				(session.CryptoProvider.Options as TElPKCS11CryptoProviderOptions).EnforceProtectedPath = EnforceProtectedPath;
			}
			// CurrentSlot and the session field are set before the certificate list is rebuilt and
			// the notification fires.
			CurrentSlot = slot;
			FPKCS11CurrentSession = session;
			// With a notifier, CertificateItems is rebuilt before PKCS11SessionOpened fires, so
			// handlers find the token's certificates there. Without one, the list is filled by the
			// final refresh in Open3.
			if (Notifier != null)
			{
				RefreshCertificateItems();
				Notifier.FireNotification("PKCS11SessionOpened", "");
			}
			return session;
		}

		/// <summary>
		/// Tries to log in at most AuthAttempts times. The first try uses Pass when it is non-empty
		/// and prompts otherwise; every retry prompts. PKCS#11 codes 160, 161 and 257 use up a try,
		/// 256 stops without error, and any other PKCS#11 error propagates at once. Example with
		/// AuthAttempts 3 and a wrong Pass: three tries, two of them prompted. If the last still
		/// fails with 160, the loop ends and code 160 is thrown.
		/// </summary>
		internal void PKCS11Login(TElPKCS11SessionInfo Session, int User, string Pass)
		{
			int attempt = 0;
			string pin;
			int errorCode = 0;
			pin = Pass;
			// The encoding chosen through PKCS11TextEncodingMode is set on the session before any
			// PIN is sent.
			Session.TextEncodingMode = FPKCS11TextEncodingMode;
			while (attempt < AuthAttempts)
			{
				if ((((pin == null) || (pin.Length == 0)) && (attempt == 0)) || (attempt > 0))
					pin = RequestPassword("PKCS#11 session PIN");
				if (Notifier != null)
					Notifier.FireNotification("PKCS11BeforeLogin", "");
				try {
					Session.Login(User, pin, EnforceProtectedPath);
					errorCode = 0;
					if (Notifier != null)
					{
						RefreshCertificateItems();
						Notifier.FireNotification("PKCS11LoggedIn", "");
					}
				}
				catch (EElPKCS11Error ex)
				{
					errorCode = ex.ErrorCode;
					if (Notifier != null)
						Notifier.FireNotification("PKCS11LoginError", ValueUtilities.IntToString(ex.ErrorCode));
					if ((ex.ErrorCode == 160) || (ex.ErrorCode == 161) || (ex.ErrorCode == 257))
					{
						attempt++;
						continue;
					}
					if (ex.ErrorCode == 256)
						break;
					throw;
				}
				// Reached only after a successful login, so the loop ends on the first success.
				break;
			}
			// errorCode holds the last failure. 256 is treated like success here too, so that case
			// returns quietly.
			if ((errorCode != 0) && (errorCode != 256))
				ValueUtilities.ThrowWithCode(errorCode, "Failed to sign in to the storage");
		}

		/// <summary>
		/// Opens a token from a "user:password@driver-path?params" location. User, password, path
		/// and query are URL-decoded first, and ResolveLoginUser throws on any user other than "",
		/// "user", "so" or "admin". Query keys: "slot" (default -2, auto), "readonly" (default
		/// true), and "login=no" or "login=0" to skip login. All pairs are also passed to
		/// TuneupPKCS11Storage. "slot=-1" loads the driver only, with no session and no login.
		/// </summary>
		internal void OpenPkcs11Storage(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			object obj;
			url = "pkcs11://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			username = SBEncoding.__Global.URLDecode(username, false);
			password = SBEncoding.__Global.URLDecode(password, false);
			path = SBEncoding.__Global.URLDecode(path, false);
			parameters = SBEncoding.__Global.URLDecode(parameters, false);
			ResolveLoginUser(username, true);
			// SlotId and LoginMode are reset from the URL here. A PKCS11Slot or PKCS11Login
			// setting made before Open is therefore replaced, by auto or by the URL user.
			SlotId = -2;
			string[] pairs;
			string key;
			string value;
			bool readOnly = true;
			LoginMode = username;
			string query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
				{
					key = pairs[i];
					value = "";
				}
				if (key == "slot")
					SlotId = SBStrUtils.__Global.StrToIntDef(value, -2);
				else if (key == "readonly")
					readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
				else if (key == "login")
				{
					if ((SBStrUtils.__Global.StringCompareIgnoreCase(value, "no") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, "0") == 0))
						LoginMode = "no";
				}
			}
			if (SlotId == -1)
				LoginMode = "no";
			// Any exception while reading the OS platform leaves isWindows false.
			bool isWindows = false;
			try {
				isWindows = (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT) || (System.Environment.OSVersion.Platform == System.PlatformID.Win32S) || (System.Environment.OSVersion.Platform == System.PlatformID.Win32Windows) || (System.Environment.OSVersion.Platform == System.PlatformID.WinCE);
			}
			catch (Exception)
			{
			}
			string driverPath;
			// On Windows a leading separator is stripped after slashes are normalized, so a path
			// such as "/C:/lib/p11.dll" no longer starts with one. On every platform one trailing
			// slash or backslash is removed below.
			if (isWindows)
			{
				driverPath = path;
				if ((driverPath != null) && (driverPath.Length > 0))
				{
					driverPath = SBStrUtils.__Global.PathNormalizeSlashes(driverPath);
					if ((driverPath[ValueUtilities.Zero()] == '/') || (driverPath[ValueUtilities.Zero()] == '\\'))
						driverPath = SBStrUtils.__Global.StringSubstring(driverPath, 1);
				}
			}
			else
				driverPath = path;
			if ((driverPath != null) && (driverPath.Length > 0))
			{
				if ((driverPath[driverPath.Length - ValueUtilities.One()] == '/') || (driverPath[driverPath.Length - ValueUtilities.One()] == '\\'))
					driverPath = SBStrUtils.__Global.StringSubstring(driverPath, 0, driverPath.Length - 1);
			}
			// When the path does not exist as given, one more URL-decoding pass is applied.
			if (!ValueUtilities.FileExists(driverPath))
				driverPath = SBEncoding.__Global.URLDecode(driverPath, false);
			// The provider is attached to the storage and the query options are applied before
			// Open, so they are in effect when the driver is loaded.
			FCryptoProvider = new TElPKCS11CryptoProvider();
			FStorage = new TElPKCS11CertStorage(null);
			try {
				(FStorage as TElPKCS11CertStorage).CryptoProvider = FCryptoProvider;
				(FStorage as TElPKCS11CertStorage).DLLName = driverPath;
				TuneupPKCS11Storage(FStorage as TElPKCS11CertStorage, pairs);
				if (Notifier != null)
					Notifier.FireNotification("PKCS11BeforeLoadDriver", driverPath);
				(FStorage as TElPKCS11CertStorage).Open();
				if (Notifier != null)
					Notifier.FireNotification("PKCS11DriverLoaded", driverPath);
				bool openSession = !(SlotId == -1);
				TElPKCS11SessionInfo session = null;
				if (openSession)
					session = OpenPKCS11Session(readOnly);
				else
					CurrentSlot = -1;
				// Login runs only when a session was opened and LoginMode is not "no". A non-empty
				// URL password takes precedence over the PKCS11PIN setting.
				if (!SBStrUtils.__Global.StringEquals(LoginMode, "no", true) && (session != null))
				{
					int user = ResolveLoginUser(LoginMode, true);
					if ((password != null) && (password.Length > 0))
						PKCS11Login(session, user, password);
					else
						PKCS11Login(session, user, Pin);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				// On any failure the selection is cleared and both the storage and the provider
				// are disposed and nulled, so nothing half-open remains. The exception is then
				// rethrown or wrapped as in the other open routines.
				ClearSelection();
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				obj = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref obj);
				FCryptoProvider = (TElCustomCryptoProvider)obj;
				throw;
			}
			catch (Exception ex)
			{
				ClearSelection();
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				obj = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref obj);
				FCryptoProvider = (TElCustomCryptoProvider)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// Applies the URL query to a PKCS#11 storage that is not yet open, and subscribes the
		/// slot-event callback; unknown keys are ignored. Numeric keys use StrToIntDef, so a
		/// non-number falls back to a default: 1 for "singlethreaded", -1 (leave unchanged) for the
		/// size, alignment and interval keys, and 0 (flag off) for the option toggles. Example:
		/// "singlethreaded=2&amp;uniqueids=1&amp;ptrsize=x" enforces single-threaded mode, sets
		/// option bit 8 and keeps the pointer size.
		/// </summary>
		internal void TuneupPKCS11Storage(TElPKCS11CertStorage Storage, string[] ParsArr)
		{
			string key;
			string value;
			int number;
			Storage.OnSlotEvent += new TElPKCSSlotEventEvent(telpkcsSlotEventEventCallback);
			if (ParsArr != null)
			for (int i = 0; i < ParsArr.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(ParsArr[i], out key, out value, '='))
				{
					key = ParsArr[i];
					value = "";
				}
				// 0 and 1 switch TrySingleThreadedMode. 2 sets ThreadingMode instead and leaves
				// TrySingleThreadedMode as it was; other numbers change nothing.
				if (key == "singlethreaded")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 1);
					if (number == 0)
						Storage.TrySingleThreadedMode = false;
					else if (number == 1)
						Storage.TrySingleThreadedMode = true;
					else if (number == 2)
						Storage.ThreadingMode = TSBPKCS11ThreadingMode.ptmEnforceSingleThreaded;
				}
				else if (key == "accessmode")
				{
					// Only "full" gives full access; every other value, including empty, selects
					// compatible mode.
					if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "full") == 0)
						Storage.TokenAccessMode = TSBPKCS11TokenAccessMode.tamFull;
					else
						Storage.TokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
				}
				else if (key == "importfirst")
				{
					// "key", "cert" and "pubkey" pick what is imported first; any other value
					// gives automatic order.
					if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "key") == 0)
						Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
					else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "cert") == 0)
						Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
					else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "pubkey") == 0)
						Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
					else
						Storage.ImportOrder = TSBPKCS11CertStorageImportOrder.csioAuto;
				}
				else if (key == "ptrsize")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, -1);
					if (number != -1)
						Storage.PlatformPointerSize = number;
				}
				else if (key == "intsize")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, -1);
					if (number != -1)
						Storage.PlatformLongIntSize = number;
				}
				else if (key == "alignment")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, -1);
					if (number != -1)
						Storage.PlatformAlignment = number;
				}
				else if (key == "slotevt")
				{
					// "standard", "true" or "1" turn on standard monitoring and "synchronous"
					// turns on synchronous monitoring. Any other value turns monitoring off.
					if ((SBStrUtils.__Global.StringCompareIgnoreCase(value, "standard") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, "true") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, new string('1', 1)) == 0))
						Storage.SlotEventMonitoringMode = TSBPKCS11SlotEventMonitoringMode.semStandard;
					else if (SBStrUtils.__Global.StringCompareIgnoreCase(value, "synchronous") == 0)
						Storage.SlotEventMonitoringMode = TSBPKCS11SlotEventMonitoringMode.semSynchronous;
					else
						Storage.SlotEventMonitoringMode = TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
				}
				else if (key == "slotevtinterval")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, -1);
					if (number != -1)
						Storage.SlotEventMonitoringDelay = number;
				}
				else if (key == "slotevtsync")
				{
					bool sync = (SBStrUtils.__Global.StringCompareIgnoreCase(value, "true") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, new string('1', 1)) == 0);
					Storage.SynchronizeGUI = sync;
				}
				else if (key == "nssconfigdir")
				{
					// Each NSS key stores its URL-decoded value and switches on NSS mode. An
					// exception while setting it is swallowed and the remaining pairs are still
					// processed.
					try {
						Storage.NSSParams.ConfigDir = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "nsscertprefix")
				{
					try {
						Storage.NSSParams.CertPrefix = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "nsskeyprefix")
				{
					try {
						Storage.NSSParams.KeyPrefix = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "nsssecmod")
				{
					try {
						Storage.NSSParams.SecMod = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "nssflags")
				{
					try {
						Storage.NSSParams.Flags = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "nssparamstr")
				{
					try {
						Storage.NSSParams.RawParamsStr = SBEncoding.__Global.URLDecode(value, false);
						Storage.NSSParams.UseNSSMode = true;
					}
					catch (Exception)
					{
					}
				}
				else if (key == "autorefreshslots")
				{
					// The remaining keys each toggle one bit of PKCS11Options: on for any non-zero
					// number, off for 0 or a non-number. A later key for the same bit wins.
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 1, number != 0);
				}
				else if (key == "createpubkeys")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 2, number != 0);
				}
				else if (key == "uniqueids")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 8, number != 0);
				}
				else if (key == "nonotifications")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 16, number != 0);
				}
				else if (key == "smartkeysearch")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 32, number != 0);
				}
				else if (key == "noslotinfoupdates")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 64, number != 0);
				}
				else if (key == "nogetslotlist")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 16384, number != 0);
				}
				else if (key == "inittemplateforfind")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 128, number != 0);
				}
				else if (key == "usegetprocaddress")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 256, number != 0);
				}
				else if (key == "autodetectalignment")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 512, number != 0);
				}
				else if (key == "deepkeylookup")
				{
					number = SBStrUtils.__Global.StrToIntDef(value, 0);
					TogglePKCS11Option(Storage, 2048, number != 0);
				}
			}
		}

		/// <summary>
		/// Sets or clears only the bits in Option. Example: options 4 with Option 8 and Value true
		/// gives 12; with Value false, 12 &amp; ~8 gives 4.
		/// </summary>
		internal void TogglePKCS11Option(TElPKCS11CertStorage Storage, int Option, bool Value)
		{
			if (Value)
				Storage.PKCS11Options = Storage.PKCS11Options | Option;
			else
				Storage.PKCS11Options = Storage.PKCS11Options & ~ Option;
		}

		/// <summary>
		/// A null session counts as active, so the check passes when no session was ever opened.
		/// Otherwise the recorded session must still be in the module's session list, compared by
		/// reference. If it is not, the method throws when raiseError is set and returns false
		/// otherwise.
		/// </summary>
		internal bool HasActiveSession(bool raiseError)
		{
			bool found;
			if (FPKCS11CurrentSession != null)
			{
				found = false;
				int sessionCount = (FStorage as TElPKCS11CertStorage).Module.SessionCount;
				for (int i = 0; i < sessionCount; i++)
				{
					if ((FStorage as TElPKCS11CertStorage).Module[i] == FPKCS11CurrentSession)
					{
						found = true;
						break;
					}
				}
			}
			else
				found = true;
			if (!found && raiseError)
				ValueUtilities.ThrowWithCode(1048579, "No active session available");
			return found;
		}

		/// <summary>
		/// Connects a KMIP provider through a universal storage. The provider URL is "host:port"
		/// when a port above 0 was parsed, else the host alone. The URL user and password become
		/// the credentials, "encoder" sets the encoder type (0 when absent), and "usehttp" set to
		/// yes or 1 selects transport type 1. Only the "kmips" scheme adds TLS settings, trusting
		/// every server certificate only when "trustall" is yes or 1.
		/// </summary>
		internal void OpenKmipStorage(string location, string scheme)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			string query;
			ushort port = (ushort) 0;
			url = scheme + "://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			string[] pairs;
			string key;
			string value;
			int encoder = 0;
			bool trustAll = false;
			bool useHttp = false;
			query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
				{
					key = pairs[i];
					value = "";
				}
				if (SBStrUtils.__Global.StringEquals(key, "encoder", true))
					encoder = SBStrUtils.__Global.StrToIntDef(value, 0);
				else if (SBStrUtils.__Global.StringEquals(key, "trustall", true))
					trustAll = SBStrUtils.__Global.StringEquals(value, "yes", true) || SBStrUtils.__Global.StringEquals(value, new string('1', 1), true);
				else if (SBStrUtils.__Global.StringEquals(key, "usehttp", true))
					useHttp = SBStrUtils.__Global.StringEquals(value, "yes", true) || SBStrUtils.__Global.StringEquals(value, new string('1', 1), true);
			}
			FCryptoProvider = new TElKMIPCryptoProvider();
			FUniversalStorage = new TElUniversalCertStorage();
			try {
				FUniversalStorage.CryptoProvider = FCryptoProvider;
				if (port > 0)
					FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_URL, SBStrUtils.__Global.StrToUTF8(host + ":" + ValueUtilities.IntToString(port)));
				else
					FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_URL, SBStrUtils.__Global.StrToUTF8(host));
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_ENCODER_TYPE, SBCryptoProvUtils.__Global.GetBufferFromInteger(encoder));
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_USERNAME, SBStrUtils.__Global.StrToUTF8(username));
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_PASSWORD, SBStrUtils.__Global.StrToUTF8(password));
				if (useHttp)
					FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_TYPE, SBCryptoProvUtils.__Global.GetBufferFromInteger(1));
				if (SBStrUtils.__Global.StringEquals(scheme, "kmips"))
				{
					string settings = trustAll ? "SSLMode=TLSTrustAll" : "SSLMode=TLSTrustSystem";
					FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_SETTINGS, SBStrUtils.__Global.StrToUTF8(settings));
				}
				// Open runs only after all provider properties are set. On any failure both the
				// universal storage and the provider are disposed and the error is wrapped.
				FUniversalStorage.Open();
			}
			catch (Exception ex)
			{
				object obj = FUniversalStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FUniversalStorage = (TElUniversalCertStorage)obj;
				obj = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref obj);
				FCryptoProvider = (TElCustomCryptoProvider)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// Opens the Apple keychain storage. A URL path other than empty or "/" replaces the
		/// keychain list with that single file. "keychainindex" opens a keychain by position: a
		/// non-number gives 0, and without the key the value stays -1 and the call is skipped.
		/// "readonly" follows the same rule as for system stores. Example:
		/// "/tmp/k.keychain?keychainindex=0" loads that one file and opens index 0.
		/// </summary>
		internal void OpenAppleKeychain(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			url = "apple://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			string[] pairs;
			string key;
			string value;
			int keychainIndex = -1;
			string query;
			bool readOnly = false;
			query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			for (int i = 0; i < pairs.Length; i++)
			{
				if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
				{
					key = pairs[i];
					value = "";
				}
				if (key == "keychainindex")
					keychainIndex = SBStrUtils.__Global.StrToIntDef(value, 0);
				else if (key == "readonly")
					readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
			}
			FStorage = new TElAppleCertStorage(null);
			object obj;
			try {
				(FStorage as TElAppleCertStorage).ReadOnly = readOnly;
				// An empty path or "/" leaves the storage's own keychain list untouched.
				if ((path != null) && (path.Length > 0) && !SBStrUtils.__Global.StringEquals(path, new string('/', 1)))
				{
					(FStorage as TElAppleCertStorage).Keychains.Clear();
					(FStorage as TElAppleCertStorage).Keychains.Add(path);
				}
				if (keychainIndex >= 0)
					(FStorage as TElAppleCertStorage).OpenKeychainByIndex(keychainIndex);
			}
			catch (SecureBlackboxErrorBase)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				throw;
			}
			catch (Exception ex)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// Opens the macOS storage through the Apple crypto provider and a universal storage.
		/// ParseURL is called with false here, where the other routines pass true, and the password
		/// defaults to the user name. The storage is opened with "password@path". Only "readonly"
		/// is read, through the HTTP parameter parser. It must be empty, "0" or "1"; any other
		/// value throws before a provider is created.
		/// </summary>
		internal void OpenMacosStorage(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = (ushort) 0;
			SBStringList.TElStringList paramList;
			bool readOnly = false;
			url = "macos://" + location;
			SBStrUtils.__Global.ParseURL(url, false, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			if (ValueUtilities.IsNullOrEmptyString(password))
				password = username;
			paramList = new SBStringList.TElStringList();
			object obj;
			try {
				SBHTTPSCommon.TElHTTPUtils.ParseHTTPParameters(parameters, paramList);
				parameters = paramList.Value("readonly");
				if (ValueUtilities.IsNullOrEmptyString(parameters))
					readOnly = false;
				else if (parameters == new string('0', 1))
					readOnly = false;
				else if (parameters == new string('1', 1))
					readOnly = true;
				else
					ValueUtilities.ThrowFormattedWithCode(1048580, "Invalid value of parameter \"{0}\"", new object[]{parameters});
			}
			finally {
				obj = paramList;
				ValueUtilities.DisposeAndNull(ref obj);
			}
			// Nested cleanup: the inner handler disposes the universal storage and wraps the
			// error. The outer handler then disposes the provider and rethrows, so both objects
			// are released on any failure.
			FCryptoProvider = new TElAppleCryptoProvider();
			try {
				FUniversalStorage = new TElUniversalCertStorage();
				try {
					FUniversalStorage.CryptoProvider = FCryptoProvider;
					FUniversalStorage.ReadOnly = readOnly;
					FUniversalStorage.Open(password + "@" + path);
				}
				catch (Exception ex)
				{
					obj = FUniversalStorage;
					ValueUtilities.DisposeAndNull(ref obj);
					FUniversalStorage = (TElUniversalCertStorage)obj;
					StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
				}
			}
			catch (Exception)
			{
				obj = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref obj);
				FCryptoProvider = (TElCustomCryptoProvider)obj;
				throw;
			}
		}

		/// <summary>
		/// Opens a key-vault backend. The provider URL is the whole location text after the scheme,
		/// query included, taken as bytes by BytesOfString. The URL is parsed only to read
		/// "trustall", which picks the TLS trust mode. Example: "host/path?trustall=1" is sent as
		/// that full string with TLSTrustAll.
		/// </summary>
		internal void OpenVaultStorage(string location)
		{
			string url;
			string protocol = null;
			string username = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			string query;
			ushort port = (ushort) 0;
			url = "vault://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			bool trustAll = false;
			query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, new string('?', 1)))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			if (pairs != null)
			{
				string key;
				string value;
				for (int i = 0; i < pairs.Length; i++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(pairs[i], out key, out value, '='))
					{
						key = pairs[i];
						value = "";
					}
					if (SBStrUtils.__Global.StringEquals(key, "trustall", true))
						trustAll = SBStrUtils.__Global.StringEquals(value, "yes", true) || SBStrUtils.__Global.StringEquals(value, new string('1', 1), true);
				}
			}
			FCryptoProvider = new TElKeyVaultCryptoProvider();
			FUniversalStorage = new TElUniversalCertStorage();
			try {
				// The raw location, not the parsed host, becomes the provider URL.
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_URL, SBUtils.__Global.BytesOfString(location));
				string settings = trustAll ? "SSLMode=TLSTrustAll" : "SSLMode=TLSTrustSystem";
				FCryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_SETTINGS, SBStrUtils.__Global.StrToUTF8(settings));
				FUniversalStorage.CryptoProvider = FCryptoProvider;
				FUniversalStorage.Open();
			}
			catch (Exception ex)
			{
				object obj = FUniversalStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FUniversalStorage = (TElUniversalCertStorage)obj;
				obj = FCryptoProvider;
				ValueUtilities.DisposeAndNull(ref obj);
				FCryptoProvider = (TElCustomCryptoProvider)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// A Java keystore is read into a memory storage. Close(true) with scheme "java" writes it
		/// back as JKS to the path part of OpenedLocation.
		/// </summary>
		internal void OpenJavaStorage(string fileName)
		{
			FStorage = new TElMemoryCertStorage();
			Stream stream;
			string password;
			object obj;
			try {
				// The password is asked for before the file is opened, so a cancel leaves no
				// stream to close.
				password = RequestPassword("Read password for JKS file");
				stream = ValueUtilities.OpenFileRead(fileName);
				try {
					FStorage.LoadFromStreamJKS(stream, password, 0, null);
				}
				finally {
					obj = stream;
					ValueUtilities.DisposeAndNull(ref obj);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				throw;
			}
			catch (Exception ex)
			{
				obj = FStorage;
				ValueUtilities.DisposeAndNull(ref obj);
				FStorage = (TElCustomCertStorage)obj;
				StreamUtils.ThrowWithMessage(ex, "Failed to open the certificate storage");
			}
		}

		/// <summary>
		/// Asks the notifier for a password through one-element boxes that the handler may fill.
		/// Without a notifier the empty string is returned and cancel stays false, so callers go on
		/// with an empty password. A cancel from the handler becomes an error.
		/// </summary>
		internal string RequestPassword(string prompt)
		{
			string[] passwordRef;
			bool[] cancelRef;
			bool cancel;
			string password = "";
			cancel = false;
			if (Notifier != null)
			{
				passwordRef = ValueUtilities.PackString(password);
				cancelRef = ValueUtilities.PackBool(cancel);
				Notifier.FirePasswordNeeded(prompt, passwordRef, cancelRef);
				password = ValueUtilities.UnpackString(passwordRef);
				cancel = ValueUtilities.UnpackBool(cancelRef);
			}
			if (cancel)
				ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
			return password;
		}

		/// <summary>
		/// Rebuilds CertificateItems from scratch, one entry per backend certificate in backend
		/// order. Each entry's certificate Tag is set to the backend certificate, and for backends
		/// that are not read-only views the backend certificate's Tag is set back to the entry. An
		/// entry whose AssignCert fails is disposed before the exception leaves, and the read lock
		/// is released in every case.
		/// </summary>
		internal void RefreshCertificateItems()
		{
			ClearCertificateItems();
			BeginStorageRead();
			try {
				CertificateEntry entry;
				int index;
				int count = GetStorageCount();
				for (int i = 0; i < count; i++)
				{
					entry = new CertificateEntry();
					try {
						entry.AssignCert(StorageCertificate(i), false);
					}
					catch (Exception)
					{
						object obj = entry;
						ValueUtilities.DisposeAndNull(ref obj);
						throw;
					}
					index = CertificateItems.AppendReference(entry);
					CertificateItems[index].NativeCertificate.Tag = StorageCertificate(i);
					if (!IsReadOnlyView)
					{
						StorageCertificate(i).Tag = CertificateItems[index];
					}
				}
			}
			finally {
				EndStorageRead();
			}
		}

		/// <summary>
		/// Updates CertificateItems in place instead of rebuilding it. The first pass drops entries
		/// whose Tag matches no backend certificate; the second appends an entry for each backend
		/// certificate that no entry points to. Example: items [A, B] over backend [B, C] become
		/// [B, C], with B's entry kept. Surviving entries keep their order.
		/// </summary>
		internal void SyncPinnedCertificates()
		{
			BeginStorageRead();
			try {
				int i = 0;
				int index;
				CertificateEntry entry;
				bool found;
				object tag;
				int storageCount;
				while (i < CertificateItems.Count)
				{
					tag = CertificateItems[i].NativeCertificate.Tag;
					found = false;
					storageCount = GetStorageCount();
					for (int j = 0; j < storageCount; j++)
					{
						if (tag == StorageCertificate(j))
						{
							found = true;
							break;
						}
					}
					// i advances only when nothing was removed, because RemoveAt shifts the next
					// entry into position i.
					if (!found)
						CertificateItems.RemoveAt(i);
					else
						i++;
				}
				storageCount = GetStorageCount();
				for (i = 0; i < storageCount; i++)
				{
					found = false;
					int itemCount = CertificateItems.Count;
					for (int j = 0; j < itemCount; j++)
					{
						if (CertificateItems[j].NativeCertificate.Tag == StorageCertificate(i))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						entry = new CertificateEntry();
						try {
							entry.AssignCert(StorageCertificate(i), false);
						}
						catch (Exception)
						{
							object obj = entry;
							ValueUtilities.DisposeAndNull(ref obj);
							throw;
						}
						index = CertificateItems.AppendReference(entry);
						CertificateItems[index].NativeCertificate.Tag = StorageCertificate(i);
						if (!IsReadOnlyView)
						{
							StorageCertificate(i).Tag = CertificateItems[index];
						}
					}
				}
			}
			finally {
				EndStorageRead();
			}
		}

		internal void ClearSelection()
		{
			SelectedItems.Clear();
		}

		/// <summary>
		/// Does nothing for backends other than PKCS#11. Otherwise it refreshes every slot and,
		/// when a session is recorded, checks that the session is still live (throwing if not)
		/// before reloading that session's certificate contexts.
		/// </summary>
		internal void RefreshPkcs11Slots()
		{
			if (FStorage is TElPKCS11CertStorage)
			{
				EnsurePkcs11Open();
				int slotCount = (FStorage as TElPKCS11CertStorage).Module.SlotCount;
				for (int i = 0; i < slotCount; i++)
					(FStorage as TElPKCS11CertStorage).Module.get_Slot(i).Refresh();
				if (FPKCS11CurrentSession != null)
				{
					HasActiveSession(true);
					(FStorage as TElPKCS11CertStorage).RefreshCertificateContexts(FPKCS11CurrentSession);
				}
			}
		}

		/// <summary>
		/// This and the Storage* helpers below give one view over both backend kinds:
		/// FUniversalStorage when set, else FStorage. They require an open backend.
		/// </summary>
		internal int GetStorageCount()
		{
			int count;
			if (FUniversalStorage != null)
				count = FUniversalStorage.Count;
			else
				count = FStorage.Count;
			return count;
		}

		internal TElX509Certificate StorageCertificate(int Index)
		{
			TElX509Certificate cert;
			if (FUniversalStorage != null)
				cert = FUniversalStorage[Index];
			else
				cert = FStorage[Index];
			return cert;
		}

		/// <summary>
		/// The lookup type must match the backend, because StorageFindFirst and StorageFindNext
		/// cast it to the universal lookup while FUniversalStorage is set.
		/// </summary>
		internal TElCertificateLookup CreateCertificateLookup()
		{
			TElCertificateLookup lookup;
			if (FUniversalStorage != null)
				lookup = new TElUniversalCertificateLookup(null);
			else
				lookup = new TElCertificateLookup(null);
			return lookup;
		}

		internal int StorageFindFirst(TElCertificateLookup Lookup)
		{
			int index;
			if (FUniversalStorage != null)
				index = FUniversalStorage.FindFirst(Lookup as TElUniversalCertificateLookup);
			else
				index = FStorage.FindFirst(Lookup);
			return index;
		}

		internal int StorageFindNext(TElCertificateLookup Lookup)
		{
			int index;
			if (FUniversalStorage != null)
				index = FUniversalStorage.FindNext(Lookup as TElUniversalCertificateLookup);
			else
				index = FStorage.FindNext(Lookup);
			return index;
		}

		/// <summary>
		/// The caller owns the returned chain; SelectChain disposes it after copying.
		/// </summary>
		internal TElX509CertificateChain StorageBuildChain(TElX509Certificate Cert)
		{
			TElX509CertificateChain chain;
			if (FUniversalStorage != null)
				chain = FUniversalStorage.BuildChain(Cert);
			else
				chain = FStorage.BuildChain(Cert);
			return chain;
		}

		/// <summary>
		/// Adds to the backend by kind. A universal storage takes it directly. The Apple storage
		/// first gets LastPassword from a prompt when the certificate has a private key. A Windows
		/// storage writes to StoreName, else the first opened system store, else "ROOT", with or
		/// without a container. Any other storage adds under the write lock.
		/// </summary>
		internal void AddCertificate(TElX509Certificate Cert)
		{
			int index;
			CertificateEntry entry;
			if (FUniversalStorage != null)
				FUniversalStorage.Add(Cert, true);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(StorageType, "apple"))
			{
				if (Cert.PrivateKeyExists)
					(FStorage as TElAppleCertStorage).LastPassword = RequestPassword("Write password for adding certificate to Apple storage");
				(FStorage as TElAppleCertStorage).Add(Cert, true, false);
			}
			else if (FStorage is TElWinCertStorage)
			{
				string store;
				if ((StoreName != null) && (StoreName.Length > 0))
					store = StoreName;
				else if ((FStorage as TElWinCertStorage).SystemStores.Count > 0)
					store = (FStorage as TElWinCertStorage).SystemStores[0];
				else
					store = "ROOT";
				if ((ContainerName != null) && (ContainerName.Length > 0))
					(FStorage as TElWinCertStorage).Add(Cert, true, store, ContainerName);
				else
					(FStorage as TElWinCertStorage).Add(Cert, store, true, KeyExportable, KeyProtected);
			}
			else
			{
				BeginStorageWrite();
				try {
					FStorage.Add(Cert, true);
				}
				finally {
					EndStorageWrite();
				}
			}
			// For backends that are not read-only views, the new backend certificate is found by
			// scanning from the last index down for one whose Tag is the NullObjectFactory null
			// object and that equals Cert. Only that certificate gets an entry and back link.
			// Read-only views carry no back links, so they are resynchronised by
			// SyncPinnedCertificates instead.
			if (!IsReadOnlyView)
			{
				for (int i = GetStorageCount() - 1; i >= 0; i--)
				{
					if ((StorageCertificate(i).Tag == NullObjectFactory.GetNullObject()) && StorageCertificate(i).SameCertificate(Cert))
					{
						entry = new CertificateEntry();
						try {
							entry.AssignCert(Cert, false);
						}
						catch (Exception)
						{
							object obj = entry;
							ValueUtilities.DisposeAndNull(ref obj);
							throw;
						}
						index = CertificateItems.AppendReference(entry);
						CertificateItems[index].NativeCertificate.Tag = StorageCertificate(i);
						StorageCertificate(i).Tag = CertificateItems[index];
						break;
					}
				}
			}
			else
				SyncPinnedCertificates();
		}

		/// <summary>
		/// Removes from the backend only. CertificateItems is not touched, so callers follow up
		/// with RemoveAt or a refresh.
		/// </summary>
		internal void RemoveStorageCertificate(int Index)
		{
			if (FUniversalStorage != null)
				FUniversalStorage.Remove(Index);
			else
				FStorage.Remove(Index);
		}

		/// <summary>
		/// Empties the backend only. Callers follow with SyncPinnedCertificates or
		/// RefreshCertificateItems to update CertificateItems.
		/// </summary>
		internal void ClearStorageContents()
		{
			if (FUniversalStorage != null)
				FUniversalStorage.Clear();
			else
				FStorage.Clear();
		}

		/// <summary>
		/// Runs on the storage's slot events and reports only when a notifier exists. The slot is
		/// refreshed first, with errors ignored, and its index is found by reference (-1 if it is
		/// not in the module's list). A semicolon-separated detail string is then sent, such as
		/// "Slot=&lt;description&gt;;Index=0;TokenPresent=&lt;bool&gt;". When a token is present,
		/// its login state, label, vendor, model and serial are appended.
		/// </summary>
		internal void telpkcsSlotEventEventCallback(object Sender, TElPKCS11SlotInfo Slot)
		{
			if (Notifier != null)
			{
				try {
					Slot.RefreshSlot();
				}
				catch (Exception)
				{
				}
				string details;
				int slotIndex = -1;
				int slotCount = (Sender as TElPKCS11CertStorage).Module.SlotCount;
				for (int i = 0; i < slotCount; i++)
				{
					if ((Sender as TElPKCS11CertStorage).Module.get_Slot(i) == Slot)
					{
						slotIndex = i;
						break;
					}
				}
				details = "Slot=" + Slot.SlotDescription + ";Index=" + ValueUtilities.IntToString(slotIndex) + ";TokenPresent=" + ValueUtilities.BoolToString(Slot.TokenPresent);
				if (Slot.TokenPresent)
				{
					details = details + ";LoggedIn=" + ValueUtilities.BoolToString(Slot.LoggedIn) + ";TokenLabel=" + Slot.TokenLabel + ";TokenVendorID=" + Slot.TokenManufacturerID + ";TokenModel=" + Slot.TokenModel + ";TokenSerial=" + Slot.TokenSerial;
				}
				Notifier.FireNotification("PKCS11SlotEvent", details);
			}
		}

		/// <summary>
		/// Reads a setting by name. Names pass through SplitBracketSuffix, and a name that does not
		/// yield exactly two parts gives empty text. A non-empty second part is parsed as the
		/// index, where a non-number gives -1; an empty one also gives -1. Per-slot names need an
		/// index of 0 or more and are matched by prefix. PKCS11Label and FriendlyName read
		/// CertificateItems and give empty text for an out-of-range index. Unknown names go to the
		/// base class.
		/// </summary>
		protected internal override string GetConfig(string Name)
		{
			string baseName;
			int index;
			bool found;
			object tag;
			SBCertValidator.TElX509CachedCertificate cachedCert;
			string result = "";
			string[] parts;
			parts = ValueUtilities.SplitBracketSuffix(Name);
			if ((parts != null ? parts.Length : 0) != 2)
				return result;
			if ((parts[1] != null) && (parts[1].Length > 0))
			{
				baseName = parts[0];
				index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
			}
			else
			{
				baseName = parts[0];
				index = -1;
			}
			// Most PKCS#11 names call EnsurePkcs11Open and throw unless a PKCS#11 storage is open.
			// PKCS11TextEncodingMode, PKCS11Slot, PKCS11Login and PKCS11EnforceProtectedPath read
			// stored values and work at any time.
			if (ValueUtilities.EqualsIgnoreCase(baseName, "TempPath"))
				result = GetConverter().FormatString(TempPath);
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "AuthAttempts"))
				result = GetConverter().FormatLong(AuthAttempts);
			else if (SBStrUtils.__Global.StringEquals(Name, "PfxAlgorithm", true))
				result = GetConverter().FormatString(PfxAlgorithm);
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11SlotCount"))
				result = GetConverter().FormatLong(GetPkcs11SlotCount());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ActiveSlot"))
				result = GetConverter().FormatLong(GetPkcs11ActiveSlot());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11NewUserPIN"))
				result = GetConverter().FormatString(GetNewUserPin());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11PIN"))
				result = GetConverter().FormatString(GetPin());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11NewPIN"))
				result = GetConverter().FormatString(GetNewPin());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11TextEncodingMode"))
				result = GetConverter().FormatString(GetTextEncodingModeName());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11Slot"))
				result = GetConverter().FormatString(GetSlotSetting());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11Login"))
				result = GetConverter().FormatString(GetLoginMode());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11EnforceProtectedPath"))
				result = GetConverter().FormatBool(EnforceProtectedPath);
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ProviderDescription"))
				result = GetConverter().FormatString(GetProviderDescription());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ProviderManufacturer"))
				result = GetConverter().FormatString(GetProviderManufacturer());
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11ProviderVersion"))
				result = GetConverter().FormatString(GetProviderVersion());
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotLoggedIn"))
				result = GetConverter().FormatBool(IsSlotLoggedIn(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotPinNeeded"))
				result = GetConverter().FormatBool(IsSlotPinNeeded(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotLoginRequired"))
				result = GetConverter().FormatBool(IsSlotLoginRequired(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotReadOnly"))
				result = GetConverter().FormatBool(IsSlotReadOnly(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotVendorID"))
				result = GetConverter().FormatString(GetSlotVendorId(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotDescription"))
				result = GetConverter().FormatString(GetSlotDescription(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenPresent"))
				result = GetConverter().FormatBool(IsSlotTokenPresent(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenVendorID"))
				result = GetConverter().FormatString(GetSlotTokenVendorId(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenLabel"))
				result = GetConverter().FormatString(GetSlotTokenLabel(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenModel"))
				result = GetConverter().FormatString(GetSlotTokenModel(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenSerial"))
				result = GetConverter().FormatString(GetSlotTokenSerial(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenFlags"))
				result = GetConverter().FormatLong(GetSlotTokenFlags(index));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "ContainerName"))
				result = GetConverter().FormatString(ContainerName);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "StoreName"))
				result = GetConverter().FormatString(StoreName);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "KeyExportable"))
				result = GetConverter().FormatBool(KeyExportable);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "KeyProtected"))
				result = GetConverter().FormatBool(KeyProtected);
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "PKCS11Label"))
			{
				// Index here is a CertificateItems position, so it matches the backend index only
				// right after a full refresh.
				if ((index >= 0) && (index < CertificateItems.Count))
					result = GetConverter().FormatString(CertificateItems.GetItem2(index).NativeCertificate.PKCS11Label);
				else
					result = "";
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "FriendlyName"))
			{
				if ((index >= 0) && (index < CertificateItems.Count))
					result = GetConverter().FormatString(CertificateItems.GetItem2(index).NativeCertificate.GetFriendlyName());
				else
					result = "";
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "CertValidities"))
			{
				// Only the cache storage carries validation results. The entry at index is traced
				// to its backend certificate through the Tag link, and the validity of its last
				// validation result is converted and formatted. With no results 3 is returned, and
				// every other storage also gives 3. A bad index or a missing backend certificate
				// throws.
				if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "cache") == 0)
				{
					BeginStorageRead();
					try {
						if ((index < 0) || (index >= CertificateItems.Count))
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate index is out of bounds");
						tag = CertificateItems[index].NativeCertificate.Tag;
						found = false;
						for (int i = GetStorageCount() - 1; i >= 0; i--)
						{
							if (StorageCertificate(i) == tag)
							{
								found = true;
								cachedCert = StorageCertificate(i) as SBCertValidator.TElX509CachedCertificate;
								if (cachedCert.ValidationResultCount > 0)
									result = GetConverter().FormatLong(CryptoHelpers.ConvertCertificateValidity(cachedCert[cachedCert.ValidationResultCount - 1].Validity));
								else
									result = GetConverter().FormatLong(3L);
								break;
							}
						}
						if (!found)
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate not found");
					}
					finally {
						EndStorageRead();
					}
				}
				else
					result = GetConverter().FormatLong(3L);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "CertValidityReasons"))
			{
				// Same lookup as CertValidities, returning the last result's reason, or 0 when
				// there is no result or the storage is not the cache.
				if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "cache") == 0)
				{
					BeginStorageRead();
					try {
						if ((index < 0) || (index >= CertificateItems.Count))
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate index is out of bounds");
						tag = CertificateItems[index].NativeCertificate.Tag;
						found = false;
						for (int i = GetStorageCount() - 1; i >= 0; i--)
						{
							if (StorageCertificate(i) == tag)
							{
								found = true;
								cachedCert = StorageCertificate(i) as SBCertValidator.TElX509CachedCertificate;
								if (cachedCert.ValidationResultCount > 0)
									result = GetConverter().FormatLong(CryptoHelpers.PassThroughInt(cachedCert[cachedCert.ValidationResultCount - 1].Reason));
								else
									result = GetConverter().FormatLong(0L);
								break;
							}
						}
						if (!found)
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate not found");
					}
					finally {
						EndStorageRead();
					}
				}
				else
					result = GetConverter().FormatLong(0L);
			}
			else if (ValueUtilities.EqualsIgnoreCase(baseName, "CertValidationTimes"))
			{
				// Same lookup again for the last validation time, formatted by FormatDateTime;
				// empty text when there is no result or the storage is not the cache.
				if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "cache") == 0)
				{
					BeginStorageRead();
					try {
						if ((index < 0) || (index >= CertificateItems.Count))
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate index is out of bounds");
						tag = CertificateItems[index].NativeCertificate.Tag;
						found = false;
						for (int i = GetStorageCount() - 1; i >= 0; i--)
						{
							if (StorageCertificate(i) == tag)
							{
								found = true;
								cachedCert = StorageCertificate(i) as SBCertValidator.TElX509CachedCertificate;
								if (cachedCert.ValidationResultCount > 0)
									result = GetConverter().FormatString(ValueUtilities.FormatDateTime(cachedCert[cachedCert.ValidationResultCount - 1].LastValidatedTime));
								else
									result = GetConverter().FormatString("");
								break;
							}
						}
						if (!found)
							ValueUtilities.ThrowIndexOutOfBounds(index, "Certificate not found");
					}
					finally {
						EndStorageRead();
					}
				}
				else
					result = GetConverter().FormatString("");
			}
			else
				result = base.GetConfig(Name);
			return result;
		}

		/// <summary>
		/// Writes a setting. Some names act at once rather than only storing a value.
		/// PKCS11NewUserPIN initialises the user PIN and PKCS11NewPIN changes the PIN on the
		/// current session, both on an open PKCS#11 storage. PKCS11PIN is also pushed into the
		/// active provider options. Names not handled here go to the base class.
		/// </summary>
		protected internal override void SetConfig(string Name, string Value)
		{
			if (ValueUtilities.EqualsIgnoreCase(Name, "TempPath"))
				TempPath = GetConverter().FormatRaw(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthAttempts"))
				AuthAttempts = GetConverter().ParseIntValue(Value);
			else if (SBStrUtils.__Global.StringEquals(Name, "PfxAlgorithm", true))
				PfxAlgorithm = GetConverter().FormatRaw(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11NewUserPIN"))
				SetNewUserPin(GetConverter().FormatRaw(Value));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11PIN"))
				SetPin(GetConverter().FormatRaw(Value));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11NewPIN"))
				ChangePin(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11TextEncodingMode"))
				SetTextEncodingMode(GetConverter().FormatRaw(Value));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11Slot"))
				SetSlot(GetConverter().FormatRaw(Value));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11Login"))
				SetLoginMode(GetConverter().FormatRaw(Value));
			else if (ValueUtilities.EqualsIgnoreCase(Name, "PKCS11EnforceProtectedPath"))
				EnforceProtectedPath = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "ContainerName"))
				ContainerName = GetConverter().FormatRaw(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "StoreName"))
				StoreName = GetConverter().FormatRaw(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "KeyExportable"))
				KeyExportable = GetConverter().ParseBoolValue(Value);
			else if (ValueUtilities.EqualsIgnoreCase(Name, "KeyProtected"))
				KeyProtected = GetConverter().ParseBoolValue(Value);
			else
				base.SetConfig(Name, Value);
		}

		/// <summary>
		/// Base state is cleared first, then ResetState closes any open backend and restores this
		/// object's defaults.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			ResetState();
		}

		/// <summary>
		/// Guard for the PKCS#11 getters and setters. A universal-storage scheme leaves FStorage
		/// null, so it is reported as not opened rather than as unsupported. A PKCS#11 storage
		/// whose Module is not loaded also counts as not opened.
		/// </summary>
		protected internal void EnsurePkcs11Open()
		{
			if (FStorage == null)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			else if (!(FStorage is TElPKCS11CertStorage))
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			else if ((FStorage as TElPKCS11CertStorage).Module == null)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
		}

		protected internal int GetPkcs11SlotCount()
		{
			EnsurePkcs11Open();
			int result = (FStorage as TElPKCS11CertStorage).Module.SlotCount;
			return result;
		}

		protected internal int GetPkcs11ActiveSlot()
		{
			EnsurePkcs11Open();
			int result = CurrentSlot;
			return result;
		}

		/// <summary>
		/// Each per-slot getter follows the same pattern: check the backend, accept an index from 0
		/// to SlotCount - 1, and otherwise throw the slot-not-found error. Example: on a module
		/// with 2 slots, index 2 throws.
		/// </summary>
		protected internal bool IsSlotLoggedIn(int Index)
		{
			EnsurePkcs11Open();
			bool result = false;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).LoggedIn;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal bool IsSlotPinNeeded(int Index)
		{
			EnsurePkcs11Open();
			bool result = false;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).PinNeeded();
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal bool IsSlotLoginRequired(int Index)
		{
			EnsurePkcs11Open();
			bool result = false;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).LoginRequired();
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal bool IsSlotReadOnly(int Index)
		{
			EnsurePkcs11Open();
			bool result = false;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).ReadOnly;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotVendorId(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).SlotManufacturerID;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotDescription(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).SlotDescription;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal bool IsSlotTokenPresent(int Index)
		{
			EnsurePkcs11Open();
			bool result = false;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenPresent;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotTokenVendorId(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenManufacturerID;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotTokenLabel(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenLabel;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotTokenModel(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenModel;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		protected internal string GetSlotTokenSerial(int Index)
		{
			EnsurePkcs11Open();
			string result = default;
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenSerial;
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		/// <summary>
		/// The token flags are widened to long so FormatLong can format them.
		/// </summary>
		protected internal long GetSlotTokenFlags(int Index)
		{
			long result = 0L;
			EnsurePkcs11Open();
			if ((Index >= 0) && (Index < (FStorage as TElPKCS11CertStorage).Module.SlotCount))
				result = (long) ((FStorage as TElPKCS11CertStorage).Module.get_Slot(Index).TokenFlags);
			else
				ValueUtilities.ThrowWithCode(28311559, "The slot has not been found or is empty");
			return result;
		}

		/// <summary>
		/// The new-PIN settings read back as empty text, though an open PKCS#11 storage is still
		/// required.
		/// </summary>
		protected internal string GetNewUserPin()
		{
			EnsurePkcs11Open();
			string result = "";
			return result;
		}

		/// <summary>
		/// Returns the stored PIN text after the same open check.
		/// </summary>
		protected internal string GetPin()
		{
			EnsurePkcs11Open();
			string result = Pin;
			return result;
		}

		protected internal string GetNewPin()
		{
			EnsurePkcs11Open();
			string result = "";
			return result;
		}

		/// <summary>
		/// Returns the same names SetTextEncodingMode accepts, so a value read here can be written
		/// back unchanged.
		/// </summary>
		protected internal string GetTextEncodingModeName()
		{
			string result;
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
			return result;
		}

		/// <summary>
		/// -2 is shown as "auto"; -1 and slot numbers are shown as digits.
		/// </summary>
		protected internal string GetSlotSetting()
		{
			string result;
			if (SlotId != -2)
				result = ValueUtilities.IntToString(SlotId);
			else
				result = "auto";
			return result;
		}

		protected internal string GetLoginMode()
		{
			string result = LoginMode;
			return result;
		}

		protected internal string GetProviderDescription()
		{
			EnsurePkcs11Open();
			string result = (FStorage as TElPKCS11CertStorage).Module.ProviderDescription;
			return result;
		}

		protected internal string GetProviderManufacturer()
		{
			EnsurePkcs11Open();
			string result = (FStorage as TElPKCS11CertStorage).Module.ManufacturerID;
			return result;
		}

		/// <summary>
		/// High byte, a dot, then low byte. Example: ProviderVersion 532 gives 532 &gt;&gt; 8 = 2
		/// and 532 &amp; 255 = 20, so "2.20".
		/// </summary>
		protected internal string GetProviderVersion()
		{
			EnsurePkcs11Open();
			string result = ValueUtilities.IntToString((FStorage as TElPKCS11CertStorage).Module.ProviderVersion >> 8) + "." + ValueUtilities.IntToString((FStorage as TElPKCS11CertStorage).Module.ProviderVersion & 255);
			return result;
		}

		/// <summary>
		/// Calls InitPIN on the current session once the backend and session checks pass; any
		/// failure is wrapped as "Operation failed".
		/// </summary>
		protected internal void SetNewUserPin(string Value)
		{
			EnsurePkcs11Open();
			HasActiveSession(true);
			try {
				FPKCS11CurrentSession.InitPIN(Value);
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Stores the PIN and copies it as OperationPIN into the backend's PKCS#11 provider and,
		/// when a live session exists, into that session's provider. Before Open only the stored
		/// value changes, and it is later used for login when the URL has no password.
		/// </summary>
		protected internal void SetPin(string Value)
		{
			Pin = Value;
			if (FCryptoProvider is TElPKCS11CryptoProvider)
			{
				((FCryptoProvider as TElPKCS11CryptoProvider).Options as TElPKCS11CryptoProviderOptions).OperationPIN = Pin;
			}
			if ((FStorage != null) && (FPKCS11CurrentSession != null) && HasActiveSession(false) && (FPKCS11CurrentSession.CryptoProvider is TElPKCS11CryptoProvider))
			{
				(FPKCS11CurrentSession.CryptoProvider.Options as TElPKCS11CryptoProviderOptions).OperationPIN = Pin;
			}
		}

		/// <summary>
		/// Changes the token PIN from the stored Pin to Value on the current session. Pin itself is
		/// not updated here, so it keeps the old value until PKCS11PIN is set.
		/// </summary>
		protected internal void ChangePin(string Value)
		{
			EnsurePkcs11Open();
			try {
				HasActiveSession(true);
				FPKCS11CurrentSession.SetPIN(Pin, Value);
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Matches after lower-casing, so "ANSI" works; unknown values leave the mode unchanged.
		/// </summary>
		protected internal void SetTextEncodingMode(string Value)
		{
			string mode = SBStrUtils.__Global.StringToLower(Value);
			if (SBStrUtils.__Global.StringEquals(mode, "standard"))
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
			else if (SBStrUtils.__Global.StringEquals(mode, "ansi"))
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temANSI;
			else if (SBStrUtils.__Global.StringEquals(mode, "smart"))
				FPKCS11TextEncodingMode = TSBPKCS11TextEncodingMode.temSmart;
		}

		/// <summary>
		/// Empty or "auto" gives -2, and so does a non-number. Example: "3" gives 3 and "abc" gives
		/// -2. Open3 resets SlotId from the URL, so this takes effect for later Login calls.
		/// </summary>
		protected internal void SetSlot(string Value)
		{
			if (ValueUtilities.IsNullOrEmptyString(Value) || SBStrUtils.__Global.StringEquals(Value, "auto"))
				SlotId = -2;
			else
				SlotId = SBStrUtils.__Global.StrToIntDef(Value, -2);
		}

		/// <summary>
		/// "true" and "yes", with case ignored, become "user"; any other text is stored as given
		/// and is checked by ResolveLoginUser only when it is used.
		/// </summary>
		protected internal void SetLoginMode(string Value)
		{
			LoginMode = Value;
			if (SBStrUtils.__Global.StringEquals(Value, "true", true) || SBStrUtils.__Global.StringEquals(Value, "yes", true))
				LoginMode = "user";
		}

		public bool HasStorage()
		{
			bool result = (FStorage != null) || (FUniversalStorage != null);
			return result;
		}

		public CertificateList2 GetCertificateItems()
		{
			CertificateList2 result = CertificateItems;
			return result;
		}

		public CertificateList2 GetSelectedItems()
		{
			CertificateList2 result = SelectedItems;
			return result;
		}

		public string GetStorageLocation()
		{
			string result = OpenedLocation;
			return result;
		}

		public string GetStorageScheme()
		{
			string result = OpenedScheme;
			return result;
		}

		public CertificateEntry GetPinned()
		{
			CertificateEntry result = PinnedCert;
			return result;
		}

		/// <summary>
		/// Keeps its own copy. The old pinned entry is disposed, with the field nulled even if that
		/// throws, and a new entry is filled by CopyFrom, so the caller keeps ownership of what it
		/// passed. Passing the object already held does nothing, and null just clears.
		/// </summary>
		public void SetPinned(CertificateEntry value)
		{
			if (value != PinnedCert)
			{
				if (PinnedCert != null)
				{
					try {
						object obj = PinnedCert;
						ValueUtilities.DisposeAndNull(ref obj);
						PinnedCert = (CertificateEntry)obj;
					}
					finally {
						PinnedCert = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					PinnedCert = new CertificateEntry();
					PinnedCert.CopyFrom(value as CloneableItem);
				}
			}
		}

		public CrlList GetLookupCache()
		{
			CrlList result = LookupCache;
			return result;
		}

		public OcspResponseList GetOcspCache()
		{
			OcspResponseList result = OcspCache;
			return result;
		}

		public CrlHolder GetPinnedCrlList()
		{
			CrlHolder result = PinnedCrlList;
			return result;
		}

		/// <summary>
		/// Same copy-and-dispose rule as SetPinned, for the pinned CRL holder.
		/// </summary>
		public void SetPinnedCrlList(CrlHolder value)
		{
			if (value != PinnedCrlList)
			{
				if (PinnedCrlList != null)
				{
					try {
						object obj = PinnedCrlList;
						ValueUtilities.DisposeAndNull(ref obj);
						PinnedCrlList = (CrlHolder)obj;
					}
					finally {
						PinnedCrlList = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					PinnedCrlList = new CrlHolder();
					PinnedCrlList.CopyFrom(value as CloneableItem);
				}
			}
		}

		public OcspResponseHolder GetPinnedOcspList()
		{
			OcspResponseHolder result = PinnedOcspList;
			return result;
		}

		public void SetPinnedOcspList(OcspResponseHolder value)
		{
			if (value != PinnedOcspList)
			{
				if (PinnedOcspList != null)
				{
					try {
						object obj = PinnedOcspList;
						ValueUtilities.DisposeAndNull(ref obj);
						PinnedOcspList = (OcspResponseHolder)obj;
					}
					finally {
						PinnedOcspList = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					PinnedOcspList = new OcspResponseHolder();
					PinnedOcspList.CopyFrom(value as CloneableItem);
				}
			}
		}

		/// <summary>
		/// The lists must exist before ResetState runs, because it clears CertificateItems,
		/// SelectedItems, LookupCache and OcspCache.
		/// </summary>
		public UrlCertificateStorage(object owner, object context) : base(owner, context)
		{
			if (owner is IPasswordPromptEvents)
			{
				Notifier = (IPasswordPromptEvents)owner;
			}
			CertificateItems = new CertificateList2();
			FStorage = null;
			FUniversalStorage = null;
			SelectedItems = new CertificateList2();
			LookupCache = new CrlList();
			OcspCache = new OcspResponseList();
			PinnedCert = null;
			PinnedCrlList = null;
			PinnedOcspList = null;
			AuthAttempts = 1;
			ResetState();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Releases the backends before disposing the lists that mirror them, then the pinned
		/// objects and caches, and last the base. A read-only env or cache storage is left
		/// undisposed by ReleaseStorages.
		/// </summary>
		public override void DisposeManaged()
		{
			ClearSelection();
			ClearCertificateItems();
			ReleaseStorages();
			object obj = CertificateItems;
			ValueUtilities.DisposeAndNull(ref obj);
			CertificateItems = (CertificateList2)obj;
			obj = SelectedItems;
			ValueUtilities.DisposeAndNull(ref obj);
			SelectedItems = (CertificateList2)obj;
			obj = PinnedCert;
			ValueUtilities.DisposeAndNull(ref obj);
			PinnedCert = (CertificateEntry)obj;
			obj = PinnedCrlList;
			ValueUtilities.DisposeAndNull(ref obj);
			PinnedCrlList = (CrlHolder)obj;
			obj = PinnedOcspList;
			ValueUtilities.DisposeAndNull(ref obj);
			PinnedOcspList = (OcspResponseHolder)obj;
			obj = LookupCache;
			ValueUtilities.DisposeAndNull(ref obj);
			LookupCache = (CrlList)obj;
			obj = OcspCache;
			ValueUtilities.DisposeAndNull(ref obj);
			OcspCache = (OcspResponseList)obj;
			base.DisposeManaged();
		}

		/// <summary>
		/// Registration goes through the shared Factory2 instance, which also serves as this
		/// component's value converter.
		/// </summary>
		public static void RegisterProvider()
		{
			RegisterProviderInstance(UrlCertificateStorage.Factory2.Instance99);
		}

		public static void UnregisterProvider()
		{
			UnregisterProviderInstance(UrlCertificateStorage.Factory2.Instance99);
		}

		/// <summary>
		/// Starts an empty storage instead of loading one. "memory", empty and "java" give an
		/// in-memory store. "file" gives one that Close(true) saves as PFX, and "java" one that it
		/// saves as JKS. "apple" creates a new keychain file, and other schemes are rejected.
		/// OpenedScheme and OpenedLocation are recorded so Close(true) knows where and how to save.
		/// </summary>
		[MethodInfoAttribute("CreateNew")]
		public void CreateNew(string Scheme, string Location)
		{
			if (IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is already open");
			IsReadOnlyView = false;
			if ((SBStrUtils.__Global.StringCompareIgnoreCase(Scheme, "memory") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(Scheme, "") == 0))
				UseMemoryStorage();
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(Scheme, "file") == 0)
				UseEmptyFileStorage(Location);
			else if (SBStrUtils.__Global.StringCompareIgnoreCase(Scheme, "apple") == 0)
				OpenAppleNewKeychain(Location);
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Scheme, "java"))
				UseMemoryStorage();
			else
				ValueUtilities.ThrowWithCode(28311561, "Unsupported storage location");
			OpenedScheme = Scheme;
			OpenedLocation = Location;
			RefreshCertificateItems();
		}

		[MethodInfoAttribute("Open")]
		public void Open3(string Location)
		{
			if (IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is already open");
			try {
				CurrentSlot = -1;
				IsReadOnlyView = false;
				ClearSelection();
				string scheme;
				string rest;
				if (ValueUtilities.IsNullOrEmptyString(Location))
				{
					scheme = "memory";
					rest = "";
				}
				else
				{
					int pos = ValueUtilities.IndexOfOrdinal(Location, "://");
					if (pos >= ValueUtilities.Zero())
					{
						scheme = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(Location, ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
						rest = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(Location, pos + 3));
					}
					else
					{
						scheme = "file";
						rest = Location;
					}
				}
				if ((SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "memory") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "") == 0))
					UseNewMemoryStorage();
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "env") == 0)
					OpenEnvStorage(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "cache") == 0)
					OpenCacheStorage();
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "file") == 0)
					OpenFileStorage(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "system") == 0)
					OpenSystemStorage(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "pkcs11") == 0)
					OpenPkcs11Storage(rest);
				else if ((SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "kmip") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "kmips") == 0))
					OpenKmipStorage(rest, scheme);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "apple") == 0)
					OpenAppleKeychain(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "vault") == 0)
					OpenVaultStorage(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "java") == 0)
					OpenJavaStorage(rest);
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "macos") == 0)
					OpenMacosStorage(rest);
				else
					ValueUtilities.ThrowWithCode(28311561, "Unsupported storage location");
				OpenedScheme = scheme;
				OpenedLocation = Location;
				RefreshCertificateItems();
			}
			catch (SecureBlackboxErrorBase)
			{
				// Library errors pass through unchanged and other exceptions are wrapped as
				// "Operation failed". The open routines have already released their partial
				// backends.
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		/// <summary>
		/// PKCS#11 only. User 0 only opens a session and is refused when the module already has
		/// sessions. User 1 logs in as user type 1 and User 2 as user type 0, the values
		/// ResolveLoginUser gives for "user" and "so". When no session is recorded, one is opened
		/// first, with Exclusive passed as its ReadOnly argument.
		/// </summary>
		[MethodInfoAttribute("Login")]
		public void Login(int User, string Pass, bool Exclusive)
		{
			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "pkcs11") != 0)
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			EnsurePkcs11Open();
			if ((User == 0) && ((FStorage as TElPKCS11CertStorage).Module.SessionCount > 0))
				ValueUtilities.ThrowWithCode(1048579, "Session already open");
			if (FPKCS11CurrentSession == null)
				OpenPKCS11Session(Exclusive);
			HasActiveSession(true);
			if (User == 1)
				PKCS11Login(FPKCS11CurrentSession, 1, Pass);
			if (User == 2)
				PKCS11Login(FPKCS11CurrentSession, 0, Pass);
		}

		/// <summary>
		/// Logs out of the recorded session and, with AndClose, closes it. The field is cleared
		/// even if closing fails, so a later Login opens a fresh session.
		/// </summary>
		[MethodInfoAttribute("Logout")]
		public void Logout(bool AndClose)
		{
			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "pkcs11") != 0)
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			EnsurePkcs11Open();
			HasActiveSession(true);
			if (FPKCS11CurrentSession != null)
			{
				FPKCS11CurrentSession.Logout();
				if (AndClose)
				{
					try {
						(FStorage as TElPKCS11CertStorage).CloseSession(FPKCS11CurrentSession);
					}
					finally {
						FPKCS11CurrentSession = null;
					}
				}
			}
		}

		/// <summary>
		/// With DoSave, file and java stores are written back to the path part of OpenedLocation
		/// (the text after "://", else the whole location); other schemes save nothing. If saving
		/// throws, the storage stays open. Once the release step runs, both backend fields are
		/// nulled even when it fails.
		/// </summary>
		[MethodInfoAttribute("Close")]
		public void Close(bool DoSave)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if (DoSave)
			{
				string path = OpenedLocation;
				int pos = ValueUtilities.IndexOfOrdinal(path, "://");
				if (pos >= ValueUtilities.Zero())
					path = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(path, pos + 3));
				string password;
				Stream stream;
				object obj;
				if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "file") == 0)
				{
					// Format 1 holds exactly one certificate, so a store of any other size is
					// refused.
					switch (OpenedFormat)
					{
						case 1:
							if (FStorage.Count != 1)
								ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
							FStorage[0].SaveToFile(path, "", 1);
							break;
						case 2:
							password = RequestPassword("Write password for PEM file");
							stream = ValueUtilities.CreateFileWrite(path);
							try {
								FStorage.SaveToStreamPEM(stream, password);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						case 3:
							password = RequestPassword("Write password for PFX file");
							stream = ValueUtilities.CreateFileWrite(path);
							try {
								FStorage.SaveToStreamPFX(stream, password);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						case 4:
							stream = ValueUtilities.CreateFileWrite(path);
							try {
								FStorage.SaveToStreamPKCS7(stream);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						default:
							ValueUtilities.ThrowWithCode(28311561, "Unsupported certificate storage format");
							break;
					}
				}
				else if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "java") == 0)
				{
					password = RequestPassword("Write password for JKS file");
					stream = ValueUtilities.CreateFileWrite(path);
					try {
						FStorage.SaveToStreamJKS(stream, password);
					}
					finally {
						obj = stream;
						ValueUtilities.DisposeAndNull(ref obj);
					}
				}
			}
			try {
				ClearSelection();
				ClearCertificateItems();
				ReleaseStorages();
				CurrentSlot = -1;
			}
			finally {
				FStorage = null;
				FUniversalStorage = null;
			}
		}

		/// <summary>
		/// Drops the selection, re-reads the PKCS#11 slots when that is the backend, and rebuilds
		/// CertificateItems from the backend.
		/// </summary>
		[MethodInfoAttribute("Refresh")]
		public void Refresh2()
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			ClearSelection();
			RefreshPkcs11Slots();
			RefreshCertificateItems();
		}

		/// <summary>
		/// Joins names with ListDelimiterValue, which is CRLF after a reset. For Windows storages
		/// it lists every store available to the current access type, and any error gives empty
		/// text. For PKCS#11 it lists slot descriptions in slot order; other backends give empty
		/// text. Example: stores MY and ROOT give "MY\r\nROOT".
		/// </summary>
		[MethodInfoAttribute("ListStores")]
		public string ListStores()
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			SBStringList.TElStringList stores;
			string result;
			if (FStorage is TElWinCertStorage)
			{
				stores = new SBStringList.TElStringList();
				try {
					try {
						TElWinCertStorage.MetaClass.Instance.GetAvailableStores(stores, (FStorage as TElWinCertStorage).AccessType);
						if (stores.Count > 0)
						{
							result = stores[0];
							for (int i = 1; i < stores.Count; i++)
								result = result + ListDelimiterValue + stores[i];
						}
						else
							result = "";
					}
					catch (Exception)
					{
						result = "";
					}
				}
				finally {
					object obj = stores;
					ValueUtilities.DisposeAndNull(ref obj);
				}
			}
			else if (FStorage is TElPKCS11CertStorage)
			{
				if ((FStorage as TElPKCS11CertStorage).Module.SlotCount > 0)
				{
					result = (FStorage as TElPKCS11CertStorage).Module.get_Slot(0).SlotDescription;
					int slotCount = (FStorage as TElPKCS11CertStorage).Module.SlotCount;
					for (int i = 1; i < slotCount; i++)
						result = result + ListDelimiterValue + (FStorage as TElPKCS11CertStorage).Module.get_Slot(i).SlotDescription;
				}
				else
					result = "";
			}
			else
				result = "";
			return result;
		}

		/// <summary>
		/// Fills SelectedItems from "key:value" terms joined by "|" or "&amp;"; mixing both
		/// separators is rejected, and "*" selects everything. Keys are issuer, subject, cakeyid,
		/// subjectkeyid, serialnumber and fingerprint (hex), keyusage and email. "current" requires
		/// validity now, and "ui" is rejected when true. PrivateKeyNeeded keeps only certificates
		/// with a private key, and a MaxCount above 0 caps the count. Example: "issuer:Test
		/// CA&amp;current:1" matches issuer common name Test CA and current validity.
		/// </summary>
		[MethodInfoAttribute("Select")]
		public void Select(string Filter, bool PrivateKeyNeeded, int MaxCount)
		{
			string[] filters = null;
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			string[] parts;
			string key;
			string value;
			TElCertificateLookup lookup;
			int index;
			CertificateEntry entry;
			bool useUi;
			bool currentOnly;
			bool matchAll;
			int keyUsage;
			int count;
			object obj;
			ClearSelection();
			if (Filter != new string('*', 1))
			{
				matchAll = false;
				if ((SBStrUtils.__Global.StringIndexOf(Filter, '|') >= 0) && (SBStrUtils.__Global.StringIndexOf(Filter, '&') >= 0))
					ValueUtilities.ThrowWithCode(1048577, "Either | or & should be used as separator, but not both");
				else if (SBStrUtils.__Global.StringIndexOf(Filter, '&') >= 0)
				{
					filters = SBStrUtils.__Global.StringSplit(Filter, '&', true);
					matchAll = true;
				}
				else
					filters = SBStrUtils.__Global.StringSplit(Filter, '|', true);
				if ((filters != null) && (filters.Length > 0))
				{
					lookup = CreateCertificateLookup();
					try {
						lookup.Criteria = 0;
						useUi = false;
						currentOnly = false;
						for (int i = 0; i < filters.Length; i++)
						{
							// A term must split into exactly two parts on ":", so a value that
							// contains a colon is skipped; unknown keys are ignored too.
							parts = SBStrUtils.__Global.StringSplit(filters[i], ':', true);
							if ((parts != null) && (parts.Length == 2))
							{
								key = SBStrUtils.__Global.StringTrim(parts[0]);
								value = SBStrUtils.__Global.StringTrim(parts[1]);
								if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "ui") == 0)
									useUi = (SBStrUtils.__Global.StringCompareIgnoreCase(value, "true") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, new string('1', 1)) == 0);
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "current") == 0)
									currentOnly = (SBStrUtils.__Global.StringCompareIgnoreCase(value, "true") == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, new string('1', 1)) == 0);
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "cakeyid") == 0)
								{
									lookup.AuthorityKeyIdentifier = SBEncoding.__Global.Base16DecodeString(value);
									// Each recognised key adds its own bit to Criteria. A filter
									// of only "current" or "ui" leaves Criteria at 0, which falls
									// back to a full scan below.
									lookup.Criteria = lookup.Criteria + 64;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "subjectkeyid") == 0)
								{
									lookup.SubjectKeyIdentifier = SBEncoding.__Global.Base16DecodeString(value);
									lookup.Criteria = lookup.Criteria + 128;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "serialnumber") == 0)
								{
									lookup.SerialNumber = SBEncoding.__Global.Base16DecodeString(value);
									lookup.Criteria = lookup.Criteria + 1024;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "keyusage") == 0)
								{
									keyUsage = SBStrUtils.__Global.StrToIntDef(value, 0);
									lookup.KeyUsage = CryptoHelpers.CountMatchingBits(keyUsage);
									lookup.Criteria = lookup.Criteria + 256;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "fingerprint") == 0)
								{
									lookup.CertificateHash = SBEncoding.__Global.Base16DecodeString(value);
									byte[] hash = lookup.CertificateHash;
									// The hash algorithm is chosen by the decoded length in bytes.
									// 16, 20, 32 and 64 each map to one identifier; any other
									// length maps to 32767.
									switch (hash != null ? hash.Length : 0)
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
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "email") == 0)
								{
									lookup.EmailAddresses.Add(value);
									lookup.Criteria = lookup.Criteria + 512;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "subject") == 0)
								{
									// A value without "=" is taken as a common name; one with "="
									// is parsed as a full distinguished-name string.
									if (SBStrUtils.__Global.StringIndexOf(value, '=') < 0)
										lookup.SubjectRDN.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(value), 0);
									else
										lookup.SubjectRDN.LoadFromDNString(value, true);
									lookup.Criteria = lookup.Criteria + 2;
								}
								else if (SBStrUtils.__Global.StringCompareIgnoreCase(key, "issuer") == 0)
								{
									if (SBStrUtils.__Global.StringIndexOf(value, '=') < 0)
										lookup.IssuerRDN.Add(SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(value), 0);
									else
										lookup.IssuerRDN.LoadFromDNString(value, true);
									lookup.Criteria = lookup.Criteria + 1;
								}
							}
						}
						// Options always include 4, and 2 is added when the filter used "&".
						lookup.Options = 4;
						if (matchAll)
							lookup.Options = (short) (lookup.Options + 2);
						if (useUi)
							ValueUtilities.ThrowWithCode(1048577, "Unsupported filter parameter");
						else
						{
							BeginStorageRead();
							try {
								// With no lookup criteria every certificate is scanned directly,
								// and only the private-key and current-validity tests apply.
								if (lookup.Criteria == 0)
								{
									count = GetStorageCount();
									for (int i = 0; i < count; i++)
									{
										if (!PrivateKeyNeeded || StorageCertificate(i).PrivateKeyExists)
										{
											// "current" keeps a certificate only when ValidFrom <=
											// now <= ValidTo, with both bounds inclusive.
											if (currentOnly && !((SBDateUtils.__Global.DateTimeCompare(StorageCertificate(i).ValidFrom, SBDateUtils.__Global.DateTimeNow()) <= 0) && (SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.DateTimeNow(), StorageCertificate(i).ValidTo) <= 0)))
												continue;
											entry = new CertificateEntry();
											try {
												entry.AssignCert(StorageCertificate(i), false);
											}
											catch (Exception)
											{
												obj = entry;
												ValueUtilities.DisposeAndNull(ref obj);
												throw;
											}
											SelectedItems.AppendReference(entry);
											if ((MaxCount > 0) && (SelectedItems.Count >= MaxCount))
												break;
										}
									}
								}
								else
								{
									// FindFirst and FindNext return backend indexes, and a
									// negative value ends the loop. The MaxCount break leaves the
									// search early.
									index = StorageFindFirst(lookup);
									while (index >= 0)
									{
										if (!PrivateKeyNeeded || StorageCertificate(index).PrivateKeyExists)
										{
											if (!(currentOnly && !((SBDateUtils.__Global.DateTimeCompare(StorageCertificate(index).ValidFrom, SBDateUtils.__Global.DateTimeNow()) <= 0) && (SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.DateTimeNow(), StorageCertificate(index).ValidTo) <= 0))))
											{
												entry = new CertificateEntry();
												try {
													entry.AssignCert(StorageCertificate(index), false);
												}
												catch (Exception)
												{
													obj = entry;
													ValueUtilities.DisposeAndNull(ref obj);
													throw;
												}
												SelectedItems.AppendReference(entry);
												if ((MaxCount > 0) && (SelectedItems.Count >= MaxCount))
													break;
											}
										}
										index = StorageFindNext(lookup);
									}
								}
							}
							finally {
								EndStorageRead();
							}
						}
					}
					finally {
						obj = lookup;
						ValueUtilities.DisposeAndNull(ref obj);
					}
				}
			}
			else
			{
				// No terms are parsed for "*", so only PrivateKeyNeeded and MaxCount apply.
				BeginStorageRead();
				try {
					count = GetStorageCount();
					for (int i = 0; i < count; i++)
					{
						if (!PrivateKeyNeeded || StorageCertificate(i).PrivateKeyExists)
						{
							entry = new CertificateEntry();
							try {
								entry.AssignCert(StorageCertificate(i), false);
							}
							catch (Exception)
							{
								obj = entry;
								ValueUtilities.DisposeAndNull(ref obj);
								throw;
							}
							SelectedItems.AppendReference(entry);
							if ((MaxCount > 0) && (SelectedItems.Count >= MaxCount))
								break;
						}
					}
				}
				finally {
					EndStorageRead();
				}
			}
		}

		/// <summary>
		/// Replaces the selection with the chain the backend builds for the certificate at Index.
		/// Index is a backend index, which equals the CertificateItems index right after
		/// RefreshCertificateItems. Entries are copies, and the chain is disposed afterwards.
		/// </summary>
		[MethodInfoAttribute("SelectChain")]
		public void SelectChain(int Index)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			ClearSelection();
			BeginStorageRead();
			try {
				TElX509Certificate cert = StorageCertificate(Index);
				TElX509CertificateChain chain = StorageBuildChain(cert);
				CertificateEntry entry;
				object obj;
				try {
					int count = chain.Count;
					for (int i = 0; i < count; i++)
					{
						entry = new CertificateEntry();
						try {
							entry.AssignCert(chain[i], false);
						}
						catch (Exception)
						{
							obj = entry;
							ValueUtilities.DisposeAndNull(ref obj);
							throw;
						}
						SelectedItems.AppendReference(entry);
					}
				}
				finally {
					obj = chain;
					ValueUtilities.DisposeAndNull(ref obj);
				}
			}
			finally {
				EndStorageRead();
			}
		}

		/// <summary>
		/// Adds the pinned certificate to the backend. The cache storage, a pinned CRL or OCSP
		/// response, and a missing pinned certificate are each refused before anything changes.
		/// With Clear the backend is emptied first. SyncPinnedCertificates then drops entries of
		/// removed certificates and links any certificate still without an entry.
		/// </summary>
		[MethodInfoAttribute("AddPinned")]
		public void AddPinned(bool Clear)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "cache") == 0)
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			if (PinnedCrl != null)
				ValueUtilities.ThrowWithCode(1048578, "CRLs cannot be added to this storage");
			if (PinnedOcsp != null)
				ValueUtilities.ThrowWithCode(1048578, "OCSP responses cannot be added to this storage");
			if (Pinned == null)
				ValueUtilities.ThrowWithCode(1048578, "This operation requires a certificate to be pinned");
			ClearSelection();
			if (Clear)
				ClearStorageContents();
			AddCertificate(Pinned.NativeCertificate);
			SyncPinnedCertificates();
		}

		/// <summary>
		/// Index is a CertificateItems position. The backend certificate is found through the
		/// entry's Tag link, searching from the end, then removed from the backend, and the entry
		/// is dropped. An index without a matching backend certificate throws. The write lock
		/// covers lookup and removal, and the resync runs after the lock is released.
		/// </summary>
		public void RemoveCertificate(int Index)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			BeginStorageWrite();
			try {
				if ((Index < 0) || (Index >= CertificateItems.Count))
					ValueUtilities.ThrowIndexOutOfBounds(Index, "Certificate index is out of bounds");
				ClearSelection();
				object tag = CertificateItems[Index].NativeCertificate.Tag;
				bool found = false;
				for (int i = GetStorageCount() - 1; i >= 0; i--)
				{
					if (StorageCertificate(i) == tag)
					{
						found = true;
						RemoveStorageCertificate(i);
						break;
					}
				}
				if (found)
					CertificateItems.RemoveAt(Index);
				else
					ValueUtilities.ThrowIndexOutOfBounds(Index, "Certificate not found");
			}
			finally {
				EndStorageWrite();
			}
			SyncPinnedCertificates();
		}

		/// <summary>
		/// Once the storage is open, every index raises the CRL out-of-bounds error.
		/// </summary>
		public void ValidateCrlIndex(int Index)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			ValueUtilities.ThrowIndexOutOfBounds(Index, "CRL index is out of bounds");
		}

		/// <summary>
		/// Once the storage is open, every index raises the OCSP out-of-bounds error.
		/// </summary>
		public void ValidateOcspIndex(int Index)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			ValueUtilities.ThrowIndexOutOfBounds(Index, "OCSP index is out of bounds");
		}

		/// <summary>
		/// Empties the backend and then rebuilds CertificateItems from whatever the backend still
		/// reports.
		/// </summary>
		public void ClearStorage()
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			ClearSelection();
			ClearStorageContents();
			ClearCertificateItems();
			RefreshCertificateItems();
		}

		/// <summary>
		/// PKCS#11 subset of GetConfig, available only while open. It parses the index the same way
		/// and returns empty text for unrecognised names.
		/// </summary>
		public string GetAttribute(string Name)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			string baseName;
			int index;
			string[] parts;
			string result = "";
			parts = ValueUtilities.SplitBracketSuffix(Name);
			if ((parts != null ? parts.Length : 0) != 2)
				return result;
			if ((parts[1] != null) && (parts[1].Length > 0))
			{
				baseName = parts[0];
				index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
			}
			else
			{
				baseName = parts[0];
				index = -1;
			}
			if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11SlotCount", true))
				result = GetConverter().FormatLong(GetPkcs11SlotCount());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11ActiveSlot", true))
				result = GetConverter().FormatLong(GetPkcs11ActiveSlot());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11NewUserPIN", true))
				result = GetConverter().FormatString(GetNewUserPin());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11PIN", true))
				result = GetConverter().FormatString(GetPin());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11NewPIN", true))
				result = GetConverter().FormatString(GetNewPin());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11TextEncodingMode", true))
				result = GetConverter().FormatString(GetTextEncodingModeName());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11Slot", true))
				result = GetConverter().FormatString(GetSlotSetting());
			else if (SBStrUtils.__Global.StringEquals(baseName, "PKCS11Login", true))
				result = GetConverter().FormatString(GetLoginMode());
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotLoggedIn"))
				result = GetConverter().FormatBool(IsSlotLoggedIn(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotPinNeeded"))
				result = GetConverter().FormatBool(IsSlotPinNeeded(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotReadOnly"))
				result = GetConverter().FormatBool(IsSlotReadOnly(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotVendorID"))
				result = GetConverter().FormatString(GetSlotVendorId(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotDescription"))
				result = GetConverter().FormatString(GetSlotDescription(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenPresent"))
				result = GetConverter().FormatBool(IsSlotTokenPresent(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenVendorID"))
				result = GetConverter().FormatString(GetSlotTokenVendorId(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenLabel"))
				result = GetConverter().FormatString(GetSlotTokenLabel(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenModel"))
				result = GetConverter().FormatString(GetSlotTokenModel(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenSerial"))
				result = GetConverter().FormatString(GetSlotTokenSerial(index));
			else if ((index >= 0) && SBStrUtils.__Global.StringStartsWith(baseName, "PKCS11SlotTokenFlags"))
				result = GetConverter().FormatLong(GetSlotTokenFlags(index));
			return result;
		}

		/// <summary>
		/// Same PKCS#11 actions as SetConfig, but only while open; unrecognised names are ignored.
		/// </summary>
		public void SetAttribute(string Name, string Value)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if (SBStrUtils.__Global.StringEquals(Name, "PKCS11NewUserPIN", true))
				SetNewUserPin(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11PIN", true))
				SetPin(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11NewPIN", true))
				ChangePin(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11TextEncodingMode", true))
				SetTextEncodingMode(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11Slot", true))
				SetSlot(GetConverter().FormatRaw(Value));
			else if (SBStrUtils.__Global.StringEquals(Name, "PKCS11Login", true))
				SetLoginMode(GetConverter().FormatRaw(Value));
		}

		/// <summary>
		/// Exports certificates (Kind 0 or 1) in the format mapped from Format. The source is the
		/// selection when it is not empty, else a universal storage in full, else FStorage under
		/// the read lock. Format 1 requires exactly one certificate. The other formats copy the
		/// selection or universal storage into a temporary memory store, while FStorage is written
		/// directly.
		/// </summary>
		public byte[] ExportToBuffer(int Kind, int Format, string Password)
		{
			TElMemoryCertStorage tempStorage;
			byte[] buffer = null;
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if ((Kind != 1) && (Kind != 0))
				ValueUtilities.ThrowWithCode(1048577, "Only certificates can be exported from this storage");
			int format = CryptoHelpers.MapCertificateFormat(Format);
			int size;
			byte[] result = default;
			if ((SelectedItems.Count > 0) || (FUniversalStorage != null))
			{
				if (format == 1)
				{
					if (SelectedItems.Count > 0)
					{
						if (SelectedItems.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						result = SelectedItems.GetItem2(0).NativeCertificate.SaveToBuffer(Password, 1);
					}
					else
					{
						if (FUniversalStorage.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						result = FUniversalStorage[0].SaveToBuffer(Password, 1);
					}
				}
				else
				{
					tempStorage = new TElMemoryCertStorage(null);
					try {
						if (SelectedItems.Count > 0)
						{
							for (int i = 0; i < SelectedItems.Count; i++)
								tempStorage.Add((TElX509Certificate)SelectedItems.GetItem2(i).NativeCertificate, true);
						}
						else
						{
							for (int i = 0; i < FUniversalStorage.Count; i++)
								tempStorage.Add(FUniversalStorage[i], true);
						}
						// Two-pass sizing: the first save, given an empty buffer, is used to
						// obtain the needed size in size. The buffer is resized to that size and
						// saved again, then trimmed to the size written. A failed second save
						// gives an empty array; PEM and PKCS#7 signal success with true, PFX with
						// 0.
						size = 0;
						buffer = ValueUtilities.ResizeBytes(buffer, size);
						switch (format)
						{
							case 2:
								tempStorage.SaveToBufferPEM(ref buffer, ref size, Password);
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								if (tempStorage.SaveToBufferPEM(ref buffer, ref size, Password))
									buffer = ValueUtilities.ResizeBytes(buffer, size);
								else
									buffer = ValueUtilities.EmptyBytes();
								break;
							case 3:
								tempStorage.SaveToBufferPFX(ref buffer, 0, ref size, Password);
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								if (tempStorage.SaveToBufferPFX(ref buffer, 0, ref size, Password) == 0)
									buffer = ValueUtilities.ResizeBytes(buffer, size);
								else
									buffer = ValueUtilities.EmptyBytes();
								break;
							case 4:
								tempStorage.SaveToBufferPKCS7(ref buffer, ref size);
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								if (tempStorage.SaveToBufferPKCS7(ref buffer, ref size))
									buffer = ValueUtilities.ResizeBytes(buffer, size);
								else
									buffer = ValueUtilities.EmptyBytes();
								break;
						}
						result = buffer;
					}
					finally {
						object obj = tempStorage;
						ValueUtilities.DisposeAndNull(ref obj);
					}
				}
			}
			else
			{
				BeginStorageRead();
				try {
					switch (format)
					{
						case 1:
							if (FStorage.Count != 1)
								ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
							result = FStorage[0].SaveToBuffer(Password, 1);
							break;
						case 2:
							size = 0;
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							FStorage.SaveToBufferPEM(ref buffer, ref size, Password);
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							if (FStorage.SaveToBufferPEM(ref buffer, ref size, Password))
							{
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								result = buffer;
							}
							else
								result = ValueUtilities.EmptyBytes();
							break;
						case 3:
							size = 0;
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							FStorage.SaveToBufferPFX(ref buffer, 0, ref size, Password);
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							if (FStorage.SaveToBufferPFX(ref buffer, 0, ref size, Password) == 0)
							{
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								result = buffer;
							}
							else
								result = ValueUtilities.EmptyBytes();
							break;
						case 4:
							size = 0;
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							FStorage.SaveToBufferPKCS7(ref buffer, ref size);
							buffer = ValueUtilities.ResizeBytes(buffer, size);
							if (FStorage.SaveToBufferPKCS7(ref buffer, ref size))
							{
								buffer = ValueUtilities.ResizeBytes(buffer, size);
								result = buffer;
							}
							else
								result = ValueUtilities.EmptyBytes();
							break;
					}
				}
				finally {
					EndStorageRead();
				}
			}
			return result;
		}

		/// <summary>
		/// Same source rules as ExportToBuffer, writing to a newly created file. Format 1 saves the
		/// single certificate with SaveToFile and the password.
		/// </summary>
		public void ExportToFile(int Kind, string FileName, int Format, string Password)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if ((Kind != 1) && (Kind != 0))
				ValueUtilities.ThrowWithCode(1048577, "Only certificates can be exported from this storage");
			int format = CryptoHelpers.MapCertificateFormat(Format);
			TElMemoryCertStorage tempStorage;
			Stream stream;
			object obj;
			if ((SelectedItems.Count > 0) || (FUniversalStorage != null))
			{
				if (format == 1)
				{
					if (SelectedItems.Count > 0)
					{
						if (SelectedItems.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						SelectedItems.GetItem2(0).NativeCertificate.SaveToFile(FileName, Password, 1);
					}
					else
					{
						if (FUniversalStorage.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						FUniversalStorage[0].SaveToFile(FileName, Password, 1);
					}
				}
				else
				{
					tempStorage = new TElMemoryCertStorage(null);
					try {
						if (SelectedItems.Count > 0)
						{
							for (int i = 0; i < SelectedItems.Count; i++)
								tempStorage.Add((TElX509Certificate)SelectedItems.GetItem2(i).NativeCertificate, true);
						}
						else
						{
							for (int i = 0; i < FUniversalStorage.Count; i++)
								tempStorage.Add(FUniversalStorage[i], true);
						}
						stream = ValueUtilities.CreateFileWrite(FileName);
						try {
							switch (format)
							{
								case 2:
									tempStorage.SaveToStreamPEM(stream, Password);
									break;
								case 3:
									tempStorage.SaveToStreamPFX(stream, Password);
									break;
								case 4:
									tempStorage.SaveToStreamPKCS7(stream);
									break;
							}
						}
						finally {
							obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
						}
					}
					finally {
						obj = tempStorage;
						ValueUtilities.DisposeAndNull(ref obj);
					}
				}
			}
			else
			{
				BeginStorageRead();
				try {
					switch (format)
					{
						case 1:
							if (FStorage.Count != 1)
								ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
							FStorage[0].SaveToFile(FileName, Password, 1);
							break;
						case 2:
							stream = ValueUtilities.CreateFileWrite(FileName);
							try {
								FStorage.SaveToStreamPEM(stream, Password);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						case 3:
							stream = ValueUtilities.CreateFileWrite(FileName);
							try {
								FStorage.SaveToStreamPFX(stream, Password);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						case 4:
							stream = ValueUtilities.CreateFileWrite(FileName);
							try {
								FStorage.SaveToStreamPKCS7(stream);
							}
							finally {
								obj = stream;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
					}
				}
				finally {
					EndStorageRead();
				}
			}
		}

		/// <summary>
		/// Same source rules again, writing into the caller's stream, which is not disposed here.
		/// Format 1 writes the single certificate through SaveToStream without Password.
		/// </summary>
		public void ExportToStream(int Kind, System.IO.Stream Stream, int Format, string Password)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if ((Kind != 1) && (Kind != 0))
				ValueUtilities.ThrowWithCode(1048577, "Only certificates can be exported from this storage");
			int format = CryptoHelpers.MapCertificateFormat(Format);
			if ((SelectedItems.Count > 0) || (FUniversalStorage != null))
			{
				if (format == 1)
				{
					if (SelectedItems.Count > 0)
					{
						if (SelectedItems.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						SelectedItems.GetItem2(0).NativeCertificate.SaveToStream(Stream);
					}
					else
					{
						if (FUniversalStorage.Count != 1)
							ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
						FUniversalStorage[0].SaveToStream(Stream);
					}
				}
				else
				{
					TElMemoryCertStorage tempStorage = new TElMemoryCertStorage(null);
					try {
						if (SelectedItems.Count > 0)
						{
							for (int i = 0; i < SelectedItems.Count; i++)
								tempStorage.Add((TElX509Certificate)SelectedItems.GetItem2(i).NativeCertificate, true);
						}
						else
						{
							for (int i = 0; i < FUniversalStorage.Count; i++)
								tempStorage.Add(FUniversalStorage[i], true);
						}
						switch (format)
						{
							case 2:
								tempStorage.SaveToStreamPEM(Stream, Password);
								break;
							case 3:
								tempStorage.SaveToStreamPFX(Stream, Password);
								break;
							case 4:
								tempStorage.SaveToStreamPKCS7(Stream);
								break;
						}
					}
					finally {
						object obj = tempStorage;
						ValueUtilities.DisposeAndNull(ref obj);
					}
				}
			}
			else
			{
				BeginStorageRead();
				try {
					switch (format)
					{
						case 1:
							if (FStorage.Count != 1)
								ValueUtilities.ThrowWithCode(28311571, "Storage of this type can only contain one certificate");
							FStorage[0].SaveToStream(Stream);
							break;
						case 2:
							FStorage.SaveToStreamPEM(Stream, Password);
							break;
						case 3:
							FStorage.SaveToStreamPFX(Stream, Password);
							break;
						case 4:
							FStorage.SaveToStreamPKCS7(Stream);
							break;
					}
				}
				finally {
					EndStorageRead();
				}
			}
		}

		/// <summary>
		/// Adds certificates from a buffer whose format is detected. Clearing happens before
		/// parsing, so a failed import with Clear still leaves the backend empty. A universal
		/// backend is filled through a temporary memory store whose certificates are then added one
		/// by one. Other backends load directly under the write lock.
		/// </summary>
		public void ImportFromBuffer(byte[] Data, string Password, bool Clear)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			if (SBStrUtils.__Global.StringCompareIgnoreCase(StorageType, "cache") == 0)
				ValueUtilities.ThrowWithCode(28311577, "The storage type does not support this feature");
			ClearSelection();
			if (Clear)
				ClearStorageContents();
			TElX509Certificate.MetaClass meta = TElX509Certificate.MetaClass.Instance;
			int format = meta.DetectCertFileFormat(Data, 0, Data != null ? Data.Length : 0);
			TElCustomCertStorage target;
			if (FUniversalStorage != null)
				target = new TElMemoryCertStorage(null);
			else
				target = FStorage;
			BeginStorageWrite();
			TElX509Certificate cert;
			int result;
			string requestedPassword;
			object obj;
			try {
				try {
					switch (format)
					{
						case 1:
							cert = new TElX509Certificate(null);
							try {
								result = cert.LoadFromBufferAuto(Data, 0, Data != null ? Data.Length : 0, Password);
								if (result != 0)
									ValueUtilities.ThrowWithCode(28311562, "Unsupported certificate storage format");
								target.Add(cert, false);
							}
							finally {
								obj = cert;
								ValueUtilities.DisposeAndNull(ref obj);
							}
							break;
						case 2:
							result = target.LoadFromBufferPEM(Data, Password);
							// PEM codes 7426 and 7955 lead to one prompted retry; the PFX branch
							// retries only on 7955. A failure after that is reported as an invalid
							// password.
							if ((result == 7426) || (result == 7955))
							{
								requestedPassword = RequestPassword("Read password for certificate file");
								result = target.LoadFromBufferPEM(Data, requestedPassword);
							}
							if (result != 0)
								ValueUtilities.ThrowWithCode(28311558, "Invalid password");
							break;
						case 3:
							result = target.LoadFromBufferPFX(Data, Password);
							if (result == 7955)
							{
								requestedPassword = RequestPassword("Read password for certificate file");
								result = target.LoadFromBufferPFX(Data, requestedPassword);
							}
							if (result != 0)
								ValueUtilities.ThrowWithCode(28311558, "Invalid password");
							break;
						case 4:
							result = target.LoadFromBufferPKCS7(Data);
							break;
						// A buffer of undetected format is still tried as PKCS#7 before being
						// rejected.
						default:
							result = target.LoadFromBufferPKCS7(Data);
							if (result != 0)
								ValueUtilities.ThrowWithCode(28311562, "Unsupported certificate storage format");
							break;
					}
					if (result != 0)
						ValueUtilities.ThrowWithCode(result, "Unsupported certificate storage format");
					if (FUniversalStorage != null)
					{
						int count = target.Count;
						for (int i = 0; i < count; i++)
							FUniversalStorage.Add(target[i]);
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to import a certificate");
				}
			}
			finally {
				// Runs on success and on failure: releases the lock, rebuilds CertificateItems
				// from the backend, and disposes the temporary store, which exists only for a
				// universal backend.
				EndStorageWrite();
				RefreshCertificateItems();
				if (FUniversalStorage != null)
				{
					obj = target;
					ValueUtilities.DisposeAndNull(ref obj);
				}
			}
		}

		/// <summary>
		/// Reads the whole file into memory and imports it as a buffer, with the same Clear and
		/// password rules.
		/// </summary>
		public void ImportFromFile(string FileName, string Password, bool Clear)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			byte[] data = StreamUtils.ReadFileBytes(FileName);
			ImportFromBuffer(data, Password, Clear);
		}

		/// <summary>
		/// Reads the stream to its end and imports the bytes; the stream is not disposed here.
		/// </summary>
		public void ImportFromStream(System.IO.Stream Stream, string Password, bool Clear)
		{
			if (!IsOpen)
				ValueUtilities.ThrowWithCode(1048579, "The storage is not opened");
			byte[] data = StreamUtils.ReadAllBytes(Stream);
			ImportFromBuffer(data, Password, Clear);
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return UrlCertificateStorage.Factory2.Instance99;
		}

		public static void RegisterProviderInstance(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterProviderInstance(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Maps a login user name to the type passed to PKCS11Login. Example: "" or "user" gives 1,
		/// "so" or "admin" gives 0. Any other name throws when strict is set and gives 1 otherwise.
		/// </summary>
		internal static int ResolveLoginUser(string user, bool strict)
		{
			int result = 1;
			if ((user == "") || (user == "user"))
				result = 1;
			else if ((user == "so") || (user == "admin"))
				result = 0;
			else if (strict)
				ValueUtilities.ThrowWithCode(28311560, "Unsupported user: " + user);
			return result;
		}

		/// <summary>
		/// One factory instance, created by the static constructor, creates components and also
		/// serves as their value converter through GetConverter. Its Open2 and Close2 route to the
		/// static registration methods.
		/// </summary>
		public class Factory2 : ProviderSettings.ProviderFactory
		{
			public static readonly UrlCertificateStorage.Factory2 Instance99;

			protected internal Factory2()
			{
			}

			static Factory2()
			{
				Instance99 = new UrlCertificateStorage.Factory2();
			}

			public override Type GetComponentType()
			{
				return typeof(UrlCertificateStorage);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new UrlCertificateStorage(owner, context);
			}

			public override void Open2()
			{
				UrlCertificateStorage.RegisterProviderInstance(this);
			}

			public override void Close2()
			{
				UrlCertificateStorage.UnregisterProviderInstance(this);
			}
		}
	}
}
