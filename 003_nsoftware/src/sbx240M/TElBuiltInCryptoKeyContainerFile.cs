/*
 * Implements a key container that keeps keys, certificates and data items in an in-memory store
 * (FStorage), and passes a whole-file stream to that store through a file system adapter for
 * loading and saving. Callers first open or create the container and then get numeric string
 * handles for each stored item. They acquire key or object instances by handle and must release
 * them before removing entries or reloading. FEntries pairs each stored item with a handle and a
 * list of outstanding references, and it is rebuilt from the store after every load. Changes reach
 * the file only on Commit or Persistentiate, and Update discards them by rereading the file.
 */
namespace sbx240M
{
	using System;
	using System.Collections;
	using System.IO;
	
	internal sealed class TElBuiltInCryptoKeyContainerFile : SBCryptoProv.TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Set true only after CreateNew, Open or Update completes. Reset clears it, and
		/// CheckActive throws while it is false, so a failed load leaves the container unusable
		/// until it is opened again.
		/// </summary>
		protected internal bool FActive;
		/// <summary>
		/// Taken from Open's readOnly argument and carried across Update. CheckWritable, Commit and
		/// Persistentiate refuse to change anything while it is true, and CreateNew always clears
		/// it.
		/// </summary>
		protected internal bool FReadOnly;
		/// <summary>
		/// Drawn from the shared pool in the constructor and returned in Destroy. Lock and Unlock
		/// use it for write locking, so every Lock needs a matching Unlock.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		/// <summary>
		/// Holds every stored item, together with the adapter handed in by SetFileSystemAdapter and
		/// the three password callbacks wired in the constructor. FEntries and all file reads and
		/// writes are built on it.
		/// </summary>
		protected internal The FStorage;
		/// <summary>
		/// Doubles as the container ID. An empty string means the container has no file, and
		/// GetIsPersistent then returns false.
		/// </summary>
		protected internal string FFileName;
		/// <summary>
		/// List of TDc wrappers. Each one carries its handle in A, the stored item in gjz and the
		/// instances acquired from it in gkb. Every handle lookup scans this list linearly.
		/// </summary>
		protected internal System.Collections.ArrayList FEntries;
		/// <summary>
		/// Next handle to give out. The constructor and Reset set it to 1, so the handles within
		/// one load run 1, 2, 3 and so on.
		/// </summary>
		protected internal long FNextHandle;
		
		/// <summary>
		/// Treats a null buffer as empty, so each "value present" test in this class is a plain
		/// length &gt; 0 check that also covers null.
		/// </summary>
		private static int BufferLength(byte[] buffer)
		{
			if (buffer != null)
				return buffer.Length;
			else
				return 0;
		}
		
		/// <summary>
		/// String counterpart of BufferLength: null counts as length 0.
		/// </summary>
		private static int TextLength(string text)
		{
			if ((object) text != null)
				return text.Length;
			else
				return 0;
		}
		
		/// <summary>
		/// Persistent simply means a file name is set. CreateNew with an empty id, or any state
		/// right after Reset, yields false until Persistentiate assigns a name.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			return !(TextLength(FFileName) == 0);
		}
		
		protected internal override bool GetIsReadOnly()
		{
			return FReadOnly;
		}
		
		/// <summary>
		/// Reports transactional mode however the container was opened. Added or removed entries
		/// change only the in-memory store until Commit writes it out.
		/// </summary>
		protected internal override SBCryptoProv.TSBKeyContainerAccessMode GetAccessMode()
		{
			return SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional;
		}
		
		/// <summary>
		/// Returns the file name, which is empty for a container created without an id.
		/// </summary>
		protected internal override string GetID()
		{
			return FFileName;
		}
		
		/// <summary>
		/// Reset runs first, so anything loaded before is dropped along with its handles. With a
		/// non-empty id, the file is created and the freshly reset, empty store is written into it
		/// at once, so the file exists before any entry is added. With an empty id the container
		/// lives only in memory until Persistentiate.
		/// </summary>
		protected internal override void CreateNew(bool persistent, string id, SBCryptoProv.TSBKeyContainerAccessMode mode, SBCryptoProv.TElCPParameters parameters = null)
		{
			System.IO.Stream stream = null;
			Reset();
			if (TextLength(id) > 0)
			{
				SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
				if (adapter == null)
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				// An existing file is never overwritten here; an existing container file is
				// reached through Open instead.
				if (adapter.FileExists(id))
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88141, "Container file already exists");
				// Uses the open mode 4u with exclusive sharing, the same pair Commit and
				// Persistentiate use for writing. Any nonzero result counts as failure.
				int res = adapter.GetFileStream(id, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
				if (res != 0)
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88142, "Cannot create container file");
				// The stream is freed whether or not the save throws. If it throws, FFileName and
				// FActive stay as Reset left them, so the container remains closed.
				try
				{
					SaveToStream(stream);
				}
				finally
				{
					object obj = stream;
					SBUtils.__Global.FreeAndNil(ref obj);
					stream = (System.IO.Stream) obj;
				}
				FFileName = id;
			}
			else
				FFileName = id;
			
			// Reached from both branches, so a newly created container is always active and
			// writable.
			FActive = true;
			FReadOnly = false;
		}
		
		/// <summary>
		/// The mode, id and adapter checks run before Reset, so those failures leave a currently
		/// open container untouched. A failure to open or load the stream happens after Reset and
		/// leaves the container closed. On success the whole file is loaded and FEntries is rebuilt
		/// with handles starting at 1.
		/// </summary>
		protected internal override void Open(string id, SBCryptoProv.TSBKeyContainerAccessMode mode, bool readOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			System.IO.Stream stream = null;
			if (mode != SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault && mode != SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			if (TextLength(id) == 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88114, "Key container not found");
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
			if (adapter == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			Reset();
			// Opens with mode 1u and deny-write sharing, the same pair Update uses when rereading
			// the file.
			int res = adapter.GetFileStream(id, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (res != 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				LoadFromStream(stream);
				// Passing true frees any old wrappers, so every stored item receives a fresh
				// handle.
				RefreshEntries(true);
			}
			finally
			{
				object obj = stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				stream = (System.IO.Stream) obj;
			}
			// These fields are set only after both the load and RefreshEntries have returned, so
			// an exception above leaves the container inactive.
			FActive = true;
			FReadOnly = readOnly;
			FFileName = id;
		}
		
		/// <summary>
		/// Nothing is written here, so unsaved changes are lost. Reset empties the store, the
		/// entries and the file name.
		/// </summary>
		protected internal override void Close(SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			Reset();
		}
		
		/// <summary>
		/// Deletes the backing file of an open, writable container. The name is copied first
		/// because Close runs Reset, which empties FFileName. If no adapter is attached, the error
		/// is raised after Close, so the container is already closed when it propagates.
		/// </summary>
		protected internal override void Delete(SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			string fileName = FFileName;
			Close(null);
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
			if (adapter == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			adapter.FileDelete(fileName);
		}
		
		/// <summary>
		/// Shared paging engine behind ListKeys and ListObjects. It walks FEntries in order and
		/// asks filter about each entry. It skips the first startIndex matches, then takes up to
		/// count of them (a negative count means no limit) and appends their handles to list when
		/// list is not null. It returns how many were taken. Example: with 10 matches, startIndex 2
		/// and count 3 add matches 2, 3 and 4 and return 3. Count -1 adds 2 through 9 and returns
		/// 8.
		/// </summary>
		protected internal int ListEntries(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, int startIndex, int count, TDM filter, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			int added = 0;
			int matched = 0;
			long handle;
			TDc related;
			// A related handle is resolved to its entry. An unknown handle yields null, and the
			// filters then apply no relation check at all.
			if (TextLength(relatedHandle) > 0)
			{
				handle = SBCryptoProvUtils.__Global.GetInt64PropFromString(relatedHandle, 0L);
				related = FindEntry(handle);
			}
			else
				related = null;
			int entryCount = FEntries.Count;
			for (int index = 0; index < entryCount; index++)
			{
				// A null filter makes every entry a non-match, so the result is 0.
				if ((object) filter != null && filter(this, (TDc) (FEntries[index]), objectType, related, null, parameters))
				{
					if (matched >= startIndex && (added < count || count < 0))
					{
						if (list != null)
							list.Add(SBCryptoProvUtils.__Global.GetStringFromInt64(((TDc) (FEntries[index])).A));
						added++;
					}
					matched++;
				}
			}
			
			return added;
		}
		
		/// <summary>
		/// Filter for ListKeys. Any non-empty objectType rejects everything. Otherwise the entry
		/// must satisfy entry.E(). When parameters are given, entry.M() must also equal the
		/// SB_KEYPROP_ID value and entry.V() the SB_KEYPROP_SUBJECT value. An absent or empty
		/// parameter value imposes no condition.
		/// </summary>
		protected internal bool KeyFilter(object sender, TDc entry, byte[] objectType, TDc related, object tag, SBCryptoProv.TElCPParameters parameters)
		{
			bool result;
			if (BufferLength(objectType) > 0)
			{
				result = false;
			}
			else
			{
				result = entry.E();
				if (result && !(parameters == null))
				{
					byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
					if (BufferLength(value) > 0)
						result = SBBufferUtils.__Global.CompareContent(entry.M(), value);
					if (result)
					{
						value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT), SBUtils.__Global.EmptyArray());
						if (BufferLength(value) > 0)
							result = SBBufferUtils.__Global.CompareContent(entry.V(), value);
					}
				}
				// The related entry itself always matches. Another entry matches only if it wraps
				// a TDw and its M() equals related.M(); that comparison is made when related
				// passes both E() and G(), or passes d(). Any other related entry gives false.
				if (result && !(related == null))
				{
					if (entry.A == related.A)
						result = true;
					else if (entry.gjz is TDw)
					{
						if (related.E() && related.G())
							result = SBBufferUtils.__Global.CompareContent(entry.M(), related.M());
						else if (related.d())
							result = SBBufferUtils.__Global.CompareContent(entry.M(), related.M());
						else
							result = false;
					}
					else
						result = false;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Filter for ListObjects; an entry wrapping a TDw is rejected up front. A certificate type
		/// keeps entries passing entry.d(), and a data type keeps entries passing entry.C(). Any
		/// other non-empty type keeps nothing, while an empty type keeps every remaining entry.
		/// </summary>
		protected internal bool ObjectFilter(object sender, TDc entry, byte[] objectType, TDc related, object tag, SBCryptoProv.TElCPParameters parameters)
		{
			bool result = !(entry.gjz is TDw);
			bool checkType;
			if (result)
				checkType = BufferLength(objectType) > 0;
			else
				checkType = false;
			if (checkType)
			{
				if (SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
					result = entry.d();
				else if (SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
					result = entry.C();
				else
					result = false;
			}
			// The ID, subject and issuer parameters narrow only entries passing entry.d(). The
			// first non-empty value that differs rejects the entry, and later values are not
			// checked. The ID is read with SB_OBJPROP_ID here, while subject and issuer use the
			// SB_KEYPROP_ names.
			if (result && entry.d() && !(parameters == null))
			{
				byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_ID), SBUtils.__Global.EmptyArray());
				if (BufferLength(value) > 0)
					result = SBBufferUtils.__Global.CompareContent(entry.M(), value);
				if (result)
				{
					value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT), SBUtils.__Global.EmptyArray());
					if (BufferLength(value) > 0)
						result = SBBufferUtils.__Global.CompareContent(entry.V(), value);
					if (result)
					{
						value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ISSUER), SBUtils.__Global.EmptyArray());
						if (BufferLength(value) > 0)
							result = SBBufferUtils.__Global.CompareContent(entry.B(), value);
					}
				}
			}
			
			// The related entry itself matches. An entry passing d() is compared by M() with
			// related when related passes G() or d(), and matches unconditionally when related
			// passes neither. All other entries are rejected.
			if (result && !(related == null))
			{
				if (entry.A == related.A)
					result = true;
				else if (entry.d())
				{
					if (related.G())
						result = SBBufferUtils.__Global.CompareContent(entry.M(), related.M());
					else if (related.d())
						result = SBBufferUtils.__Global.CompareContent(entry.M(), related.M());
					else
						result = true;
				}
				else
					result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Tests only the flag, so passing it says nothing about whether a file or adapter is
		/// attached.
		/// </summary>
		protected internal void CheckActive()
		{
			if (!FActive)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88116, "Container not opened");
		}
		
		/// <summary>
		/// Checks only FReadOnly. Callers pair it with CheckActive, because after Reset a closed
		/// container has FReadOnly false and would pass this check alone.
		/// </summary>
		protected internal void CheckWritable()
		{
			if (FReadOnly)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88148, "Container is read-only");
		}
		
		/// <summary>
		/// Exports the key's secret and stores it as a new key item with type code 4, the key's
		/// algorithm and optional label, ID and subject attributes. It then returns a fresh handle
		/// for the item. AcquireKey maps code 4 back to ImportSecret, and the item reaches the file
		/// only on Commit.
		/// </summary>
		protected internal string AddSecretKeyEntry(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			byte[] keyData = null;
			CheckActive();
			CheckWritable();
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			int size;
			object obj;
			try
			{
				// The STD_FORMAT flag set to true is passed to both export calls. AcquireKey sets
				// the same flag when importing, so the stored bytes are written and read in one
				// format.
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				// Two-pass export: size starts at 0 with no buffer, and keyData is resized to
				// whatever size the first call leaves. The second call then runs with that buffer,
				// and the final SetLength trims to the size it reports.
				size = 0;
				key.ExportSecret(ref keyData, 0, ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
				key.ExportSecret(ref keyData, 0, ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
			}
			finally
			{
				obj = exportParams;
				SBUtils.__Global.FreeAndNil(ref obj);
				exportParams = (SBCryptoProv.TElCPParameters) obj;
			}
			byte[] label, subject, keyID;
			// Without parameters every attribute is empty. With parameters, the first value stored
			// under each OID is taken.
			if (parameters != null)
			{
				label = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_LABEL));
				subject = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT));
				keyID = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID));
			}
			else
			{
				label = SBUtils.__Global.EmptyArray();
				subject = SBUtils.__Global.EmptyArray();
				keyID = SBUtils.__Global.EmptyArray();
			}
			
			// A missing ID is generated by the provider only when its AutoGenerateKeyIDs option is
			// on. Otherwise the item is stored without an ID attribute.
			if (BufferLength(keyID) == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
				keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider).GenerateKeyID();
			// Index of the newly added key item. All writes below go through
			// FStorage.Z(index).w(), and S() is called once the last attribute has been added.
			int index = FStorage.P();
			FStorage.Z(index).w().G(4);
			FStorage.Z(index).w().d(key.Algorithm);
			FStorage.Z(index).w().C(keyData);
			if (BufferLength(label) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), label, 4);
			if (BufferLength(keyID) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), keyID, 4);
			if (BufferLength(subject) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.o), subject, 4);
			FStorage.Z(index).w().S();
			// The handle is drawn only after the item has been written, so an exception above
			// consumes no handle number.
			long handle = GetNextHandle();
			FEntries.Add(new TDc(handle, FStorage.Z(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(handle);
		}
		
		/// <summary>
		/// Stores a private item and a public item for one key pair, with identical label, ID and
		/// subject. Handles are drawn for the private item first: with FNextHandle at 5, the
		/// private item gets 5 and the public one 6. Both out handles are set to empty before any
		/// check, so they stay empty when an exception escapes.
		/// </summary>
		protected internal void AddKeyPairEntries(SBCryptoProv.TElCustomCryptoKey publicKey, SBCryptoProv.TElCustomCryptoKey privateKey, ref string publicKeyHandle, ref string privateKeyHandle, SBCryptoProv.TElCPParameters parameters)
		{
			byte[] publicData = null;
			byte[] privateData = null;
			CheckActive();
			CheckWritable();
			publicKeyHandle = "";
			privateKeyHandle = "";
			if (privateKey == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid key material");
			// With no separate public key, the public part is exported from the private key
			// object; GenerateKeyPairEntries relies on this by passing null.
			if (publicKey == null)
				publicKey = privateKey;
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			int privateSize, publicSize;
			object obj;
			try
			{
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				privateSize = 0;
				privateKey.ExportSecret(ref privateData, 0, ref privateSize, exportParams);
				SBUtils.__Global.SetLength(ref privateData, privateSize);
				privateKey.ExportSecret(ref privateData, 0, ref privateSize, exportParams);
				SBUtils.__Global.SetLength(ref privateData, privateSize);
				publicSize = 0;
				publicKey.ExportPublic(ref publicData, 0, ref publicSize, exportParams);
				SBUtils.__Global.SetLength(ref publicData, publicSize);
				publicKey.ExportPublic(ref publicData, 0, ref publicSize, exportParams);
				SBUtils.__Global.SetLength(ref publicData, publicSize);
			}
			finally
			{
				obj = exportParams;
				SBUtils.__Global.FreeAndNil(ref obj);
				exportParams = (SBCryptoProv.TElCPParameters) obj;
			}
			byte[] label, subject, keyID;
			if (parameters != null)
			{
				label = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_LABEL));
				subject = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT));
				keyID = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID));
			}
			else
			{
				label = SBUtils.__Global.EmptyArray();
				subject = SBUtils.__Global.EmptyArray();
				keyID = SBUtils.__Global.EmptyArray();
			}
			
			if (BufferLength(keyID) == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
				keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider).GenerateKeyID();
			// The private item uses type code 2, which AcquireKey imports with ImportSecret. The
			// public item below uses code 1, imported with ImportPublic.
			int privateIndex = FStorage.P();
			FStorage.Z(privateIndex).w().G(2);
			FStorage.Z(privateIndex).w().d(privateKey.Algorithm);
			FStorage.Z(privateIndex).w().C(privateData);
			if (BufferLength(label) > 0)
				FStorage.Z(privateIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), label, 4);
			if (BufferLength(keyID) > 0)
				FStorage.Z(privateIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), keyID, 4);
			if (BufferLength(subject) > 0)
				FStorage.Z(privateIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.o), subject, 4);
			FStorage.Z(privateIndex).w().S();
			int publicIndex = FStorage.P();
			FStorage.Z(publicIndex).w().G(1);
			FStorage.Z(publicIndex).w().d(publicKey.Algorithm);
			FStorage.Z(publicIndex).w().C(publicData);
			if (BufferLength(label) > 0)
				FStorage.Z(publicIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), label, 4);
			if (BufferLength(keyID) > 0)
				FStorage.Z(publicIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), keyID, 4);
			if (BufferLength(subject) > 0)
				FStorage.Z(publicIndex).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.o), subject, 4);
			FStorage.Z(publicIndex).w().S();
			long privateHandle = GetNextHandle();
			long publicHandle = GetNextHandle();
			FEntries.Add(new TDc(privateHandle, FStorage.Z(privateIndex), true));
			FEntries.Add(new TDc(publicHandle, FStorage.Z(publicIndex), true));
			privateKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(privateHandle);
			publicKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(publicHandle);
		}
		
		/// <summary>
		/// Follows the same steps as AddSecretKeyEntry, but exports with ExportPublic and stores
		/// type code 1. AddKey routes public key algorithms here, so only the public part of such a
		/// key is stored.
		/// </summary>
		protected internal string AddPublicKeyEntry(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			byte[] keyData = null;
			CheckActive();
			CheckWritable();
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			int size;
			object obj;
			try
			{
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				size = 0;
				key.ExportPublic(ref keyData, 0, ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
				key.ExportPublic(ref keyData, 0, ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
			}
			finally
			{
				obj = exportParams;
				SBUtils.__Global.FreeAndNil(ref obj);
				exportParams = (SBCryptoProv.TElCPParameters) obj;
			}
			byte[] label, subject, keyID;
			if (parameters != null)
			{
				label = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_LABEL));
				subject = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT));
				keyID = parameters.GetFirstValueByOID((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID));
			}
			else
			{
				label = SBUtils.__Global.EmptyArray();
				subject = SBUtils.__Global.EmptyArray();
				keyID = SBUtils.__Global.EmptyArray();
			}
			
			if (BufferLength(keyID) == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
				keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider).GenerateKeyID();
			int index = FStorage.P();
			FStorage.Z(index).w().G(1);
			FStorage.Z(index).w().d(key.Algorithm);
			FStorage.Z(index).w().C(keyData);
			if (BufferLength(label) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), label, 4);
			if (BufferLength(keyID) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), keyID, 4);
			if (BufferLength(subject) > 0)
				FStorage.Z(index).w().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.o), subject, 4);
			FStorage.Z(index).w().S();
			long handle = GetNextHandle();
			FEntries.Add(new TDc(handle, FStorage.Z(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(handle);
		}
		
		/// <summary>
		/// Creates a temporary key of the algorithm, generates bits of material and stores it
		/// through AddSecretKeyEntry. The temporary key is released in every case, so the returned
		/// handle refers to the stored item, not to that released object.
		/// </summary>
		protected internal string GenerateSecretKeyEntry(int algorithm, int bits, SBCryptoProv.TElCPParameters parameters)
		{
			CheckActive();
			CheckWritable();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider;
			SBCryptoProv.TElCustomCryptoKey key = provider.CreateKey(algorithm, 0, (SBCryptoProv.TElCPParameters) null);
			try
			{
				key.Generate(bits, parameters, null, null);
				return AddSecretKeyEntry(key, parameters);
			}
			finally
			{
				provider.ReleaseKey(ref key);
			}
		}
		
		/// <summary>
		/// Like GenerateSecretKeyEntry, but stores both halves through AddKeyPairEntries. It passes
		/// null as the public key, so both items are exported from the one generated key.
		/// </summary>
		protected internal void GenerateKeyPairEntries(int algorithm, int bits, ref string publicKeyHandle, ref string privateKeyHandle, SBCryptoProv.TElCPParameters parameters)
		{
			CheckActive();
			CheckWritable();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider;
			SBCryptoProv.TElCustomCryptoKey key = provider.CreateKey(algorithm, 0, (SBCryptoProv.TElCPParameters) null);
			try
			{
				key.Generate(bits, parameters, null, null);
				AddKeyPairEntries(null, key, ref publicKeyHandle, ref privateKeyHandle, parameters);
			}
			finally
			{
				provider.ReleaseKey(ref key);
			}
		}
		
		/// <summary>
		/// Stores a certificate as a new object item. It takes count bytes from startIndex of
		/// buffer and records the certificate object type. It then adds ID, label, subject, issuer
		/// and serial number attributes for each non-empty parameter value. The ID falls back to a
		/// generated one under AutoGenerateKeyIDs.
		/// </summary>
		protected internal string AddCertificateEntry(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters)
		{
			CheckActive();
			CheckWritable();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider;
			int index = FStorage.C();
			FStorage.NM(index).M().d((byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE));
			FStorage.NM(index).M().S(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count));
			// The ID is read with SB_KEYPROP_ID, the same name the key methods use, while the
			// remaining attributes are read with SB_OBJPROP_ names.
			byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) == 0 && provider.Options.AutoGenerateKeyIDs)
				value = provider.GenerateKeyID();
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), value, 4);
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_LABEL), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), value, 4);
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_SUBJECT), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.o), value, 4);
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_ISSUER), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.q), value, 4);
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.g), value, 4);
			FStorage.NM(index).M().S();
			long handle = GetNextHandle();
			FEntries.Add(new TDc(handle, FStorage.NM(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(handle);
		}
		
		/// <summary>
		/// Like AddCertificateEntry but for a data object, and only the ID and label attributes are
		/// recorded.
		/// </summary>
		protected internal string AddDataEntry(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters)
		{
			CheckActive();
			CheckWritable();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) FCryptoProvider;
			int index = FStorage.C();
			FStorage.NM(index).M().d((byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_DATA));
			FStorage.NM(index).M().S(SBBufferUtils.__Global.CloneArray(buffer, startIndex, count));
			byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) == 0 && provider.Options.AutoGenerateKeyIDs)
				value = provider.GenerateKeyID();
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.F), value, 4);
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_LABEL), SBUtils.__Global.EmptyArray());
			if (BufferLength(value) > 0)
				FStorage.NM(index).M().no().Add((byte[]) (SBCryptoProvBuiltIn.__Global.h), value, 4);
			FStorage.NM(index).M().S();
			long handle = GetNextHandle();
			FEntries.Add(new TDc(handle, FStorage.NM(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(handle);
		}
		
		/// <summary>
		/// The adapter is handed to FStorage. CreateNew, Open, Delete, Update, Commit and
		/// Persistentiate each throw when none is attached.
		/// </summary>
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter adapter)
		{
			FStorage.NS(adapter);
		}
		
		/// <summary>
		/// Returns the container to the closed, empty state. It calls FStorage.d(), clears the
		/// flags and file name, restarts handle numbering at 1 and frees every wrapper before
		/// clearing FEntries. Open, CreateNew, Update, Close and Destroy all go through it.
		/// </summary>
		protected internal void Reset()
		{
			FStorage.d();
			FActive = false;
			FReadOnly = false;
			FFileName = "";
			FNextHandle = 1L;
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				TDc entry = (TDc) (FEntries[index]);
				entry.Free();
			}
			
			FEntries.Clear();
		}
		
		/// <summary>
		/// Hands the stream to FStorage. The caller opens the stream and frees it afterwards.
		/// </summary>
		protected internal void SaveToStream(System.IO.Stream stream)
		{
			FStorage.f(stream);
		}
		
		/// <summary>
		/// Counterpart of SaveToStream. Callers follow it with RefreshEntries so that FEntries
		/// matches the loaded store.
		/// </summary>
		protected internal void LoadFromStream(System.IO.Stream stream)
		{
			FStorage.q(stream);
		}
		
		/// <summary>
		/// Reconciles FEntries with the store in stages. With clear true it first frees all
		/// wrappers, and it marks any remaining wrapper unseen through gka. It then walks the key
		/// items (FStorage.B() of them, read with Z) and the object items (FStorage.GQ() of them,
		/// read with NM), marking a wrapper seen or appending a new one with the next handle.
		/// Finally it frees the wrappers still unseen. With clear true every item gets a new handle
		/// in store order, key items first.
		/// </summary>
		protected internal void RefreshEntries(bool clear)
		{
			int count, index;
			TDc entry;
			if (clear)
			{
				count = FEntries.Count;
				for (index = 0; index < count; index++)
				{
					entry = (TDc) (FEntries[index]);
					entry.Free();
				}
				
				FEntries.Clear();
			}
			
			count = FEntries.Count;
			for (index = 0; index < count; index++)
				((TDc) (FEntries[index])).gka = false;
			
			count = FStorage.B();
			for (index = 0; index < count; index++)
			{
				bool found = false;
				int entryCount = FEntries.Count;
				for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
				{
					if ((object) FStorage.Z(index) == FEntries[entryIndex])
					{
						((TDc) (FEntries[entryIndex])).gka = true;
						found = true;
						break;
					}
				}
				
				if (!found)
					FEntries.Add(new TDc(GetNextHandle(), FStorage.Z(index), true));
			}
			
			count = FStorage.GQ();
			for (index = 0; index < count; index++)
			{
				bool found = false;
				int entryCount = FEntries.Count;
				for (int entryIndex = 0; entryIndex < entryCount; entryIndex++)
				{
					if ((object) FStorage.NM(index) == FEntries[entryIndex])
					{
						((TDc) (FEntries[entryIndex])).gka = true;
						found = true;
						break;
					}
				}
				
				if (!found)
					FEntries.Add(new TDc(GetNextHandle(), FStorage.NM(index), true));
			}
			
			// A while loop is used because RemoveAt shifts later wrappers down, so the index must
			// not advance after a removal.
			index = 0;
			while (index < FEntries.Count)
			{
				if (!((TDc) (FEntries[index])).gka)
				{
					entry = (TDc) (FEntries[index]);
					entry.Free();
					FEntries.RemoveAt(index);
				}
				else
					index++;
			}
		}
		
		/// <summary>
		/// Returns the current value, then advances it, so consecutive calls after Reset yield 1,
		/// 2, 3.
		/// </summary>
		protected internal long GetNextHandle()
		{
			long result = FNextHandle;
			FNextHandle++;
			return result;
		}
		
		/// <summary>
		/// Linear search by handle that returns null when nothing matches. Handle 0 never matches,
		/// because numbering starts at 1.
		/// </summary>
		protected internal TDc FindEntry(long handle)
		{
			TDc result = null;
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				if (((TDc) (FEntries[index])).A == handle)
				{
					result = (TDc) (FEntries[index]);
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Callback wired into FStorage in the constructor. It forwards the request to the
		/// provider's FOnProtectionPasswordNeeded handler, passing a TDB built from info and entry
		/// that is freed afterwards. If the provider is not the built-in type or has no handler, it
		/// answers with an empty password and hint and cancel false.
		/// </summary>
		protected internal void DoProtectionPasswordNeeded(object sender, Tha entry, Thn info, ref string password, ref string hint, ref bool cancel)
		{
			if (!(CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) || ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnProtectionPasswordNeeded == null)
			{
				password = "";
				hint = "";
				cancel = false;
			}
			else
			{
				TDB args = new TDB(info, entry);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnProtectionPasswordNeeded(this, args, ref password, ref hint, ref cancel);
				}
				finally
				{
					object obj = args;
					SBUtils.__Global.FreeAndNil(ref obj);
					args = (TDB) obj;
				}
			}
		}
		
		/// <summary>
		/// Same forwarding for the unprotection password, except that hint is passed in rather than
		/// out. Without a handler the password is empty and cancel is false.
		/// </summary>
		protected internal void DoUnprotectionPasswordNeeded(object sender, Tha entry, Thn info, string hint, ref string password, ref bool cancel)
		{
			if (!(CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) || ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnUnprotectionPasswordNeeded == null)
			{
				password = "";
				cancel = false;
			}
			else
			{
				TDB args = new TDB(info, entry);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnUnprotectionPasswordNeeded(this, args, hint, ref password, ref cancel);
				}
				finally
				{
					object obj = args;
					SBUtils.__Global.FreeAndNil(ref obj);
					args = (TDB) obj;
				}
			}
		}
		
		/// <summary>
		/// Without a handler, retry is set to false; otherwise the provider's handler sets it
		/// through the same TDB wrapping.
		/// </summary>
		protected internal void DoUnprotectionPasswordInvalid(object sender, Tha entry, Thn info, ref bool retry)
		{
			if (!(CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) || ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnUnprotectionPasswordInvalid == null)
				retry = false;
			else
			{
				TDB args = new TDB(info, entry);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) CryptoProvider).FOnUnprotectionPasswordInvalid(this, args, ref retry);
				}
				finally
				{
					object obj = args;
					SBUtils.__Global.FreeAndNil(ref obj);
					args = (TDB) obj;
				}
			}
		}
		
		/// <summary>
		/// Accepts the same two modes Open accepts. Any other mode makes Open throw.
		/// </summary>
		public override bool SupportsAccessMode(SBCryptoProv.TSBKeyContainerAccessMode mode)
		{
			return mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault || mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional;
		}
		
		public sealed class ContainerMetaClass : SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass
		{
			internal static readonly TElBuiltInCryptoKeyContainerFile.ContainerMetaClass Instance;
			
			public ContainerMetaClass()
			{
			}
			
			public override System.Type get_ActualType()
			{
				return typeof(TElBuiltInCryptoKeyContainerFile);
			}
			
			static ContainerMetaClass()
			{
				Instance = new TElBuiltInCryptoKeyContainerFile.ContainerMetaClass();
			}
			
			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
			{
				return new TElBuiltInCryptoKeyContainerFile(provider);
			}
		}
		
		/// <summary>
		/// Wires the three password callbacks into a new store before any file is read, so a load
		/// can raise them. The container starts closed, and CreateNew or Open must run before keys
		/// or objects can be added or acquired.
		/// </summary>
		public TElBuiltInCryptoKeyContainerFile(SBCryptoProv.TElCustomCryptoProvider provider) : base(provider)
		{
			FActive = false;
			FReadOnly = false;
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FStorage = new The(provider);
			FStorage.NU(new TDv(DoProtectionPasswordNeeded));
			FStorage.Nh(new TDr(DoUnprotectionPasswordNeeded));
			FStorage.Nw(new TDg(DoUnprotectionPasswordInvalid));
			FEntries = new System.Collections.ArrayList();
			FNextHandle = 1L;
		}
		
		/// <summary>
		/// Reset frees the entry wrappers while FEntries still exists. Only then are the shared
		/// resource, the store and the list released, followed by the base class.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FSharedResource);
			object obj = FStorage;
			SBUtils.__Global.FreeAndNil(ref obj);
			FStorage = (The) obj;
			obj = FEntries;
			SBUtils.__Global.FreeAndNil(ref obj);
			FEntries = (System.Collections.ArrayList) obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Finds the entry by handle, rebuilds a key instance from its stored bytes and records the
		/// instance in the entry's gkb list. That record blocks RemoveKey by handle and Update
		/// until ReleaseKey. Only entries wrapping a TDw qualify, and type codes outside 1 to 4
		/// throw. Codes 4 and 2 are imported as secret and 1 as public. An unknown handle throws
		/// after the scan.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey AcquireKey(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			long keyHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(handle, 0L);
			SBCryptoProv.TElCustomCryptoKey key = null;
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				if (((TDc) (FEntries[index])).A == keyHandle)
				{
					if (!(((TDc) (FEntries[index])).gjz is TDw))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88085, "Unsupported key format");
					TDw keyEntry = (TDw) (((TDc) (FEntries[index])).gjz);
					Thu keyInfo = (Thu) (keyEntry.op());
					// When keyInfo.nG() is false, FStorage.T is called on it and the nH() chain is
					// followed to its last element. That element supplies the type, algorithm and
					// data used below.
					if (!keyInfo.nG())
					{
						FStorage.T(keyInfo);
						while (keyInfo.nH() != null)
							keyInfo = (Thu) (keyInfo.nH());
					}
					
					if (!(keyInfo.G() == 1 || keyInfo.G() == 2 || keyInfo.G() == 3 || keyInfo.G() == 4))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88146, "Unsupported key type");
					// The key is created through the provider and filled in afterwards. If
					// anything below throws, the key is released through the provider and the
					// exception is rethrown. Adding to gkb is the last step, so a failed build is
					// never recorded there.
					key = FCryptoProvider.CreateKey(keyInfo.k(), 0, (SBCryptoProv.TElCPParameters) null);
					try
					{
						((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FHandle = keyHandle;
						((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer = this;
						((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext = (TDc) (FEntries[index]);
						byte[] keyData = keyInfo.r;
						SBCryptoProv.TElCPParameters importParams = new SBCryptoProv.TElCPParameters();
						try
						{
							importParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
							if (keyInfo.G() == 4)
								key.ImportSecret(keyData, 0, BufferLength(keyData), importParams);
							else if (keyInfo.G() == 1)
								key.ImportPublic(keyData, 0, BufferLength(keyData), importParams);
							else if (keyInfo.G() == 2)
								key.ImportSecret(keyData, 0, BufferLength(keyData), importParams);
						}
						finally
						{
							object obj = importParams;
							SBUtils.__Global.FreeAndNil(ref obj);
							importParams = (SBCryptoProv.TElCPParameters) obj;
						}
						((TDc) (FEntries[index])).gkb.Add(key);
					}
					catch (System.Exception)
					{
						FCryptoProvider.ReleaseKey(ref key);
						throw ;
					}
					// Stops at the first matching handle. Handles come from GetNextHandle and are
					// unique within one load, so a second match cannot occur.
					break;
				}
			}
			
			if (key == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88117, "No key with the provided handle found");
			return key;
		}
		
		/// <summary>
		/// Accepts only built-in keys whose FKeyContainer is this container, and throws for
		/// anything else. It removes the key from its entry's gkb list and clears the
		/// back-references before the provider releases it. After that, the entry can be removed by
		/// handle or reloaded by Update.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey key)
		{
			CheckActive();
			if (key is SBCryptoProvBuiltIn.TElBuiltInCryptoKey && (object) ((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer == (object) this)
			{
				if (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext != null)
				{
					TDc entry = (TDc) (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext);
					entry.gkb.Remove(key);
					((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer = null;
					((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext = null;
					FCryptoProvider.ReleaseKey(ref key);
				}
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
		}
		
		/// <summary>
		/// Dispatches on the algorithm: symmetric keys become secret items and public key
		/// algorithms become public-only items. Any other algorithm throws. Storing a private key
		/// together with its public half goes through AddKeyPair instead.
		/// </summary>
		public override string AddKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(key.Algorithm))
				return AddSecretKeyEntry(key, parameters);
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(key.Algorithm))
				return AddPublicKeyEntry(key, parameters);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}
		
		/// <summary>
		/// Public entry point for storing both halves; AddKeyPairEntries sets the handle order and
		/// the shared attributes.
		/// </summary>
		public override void AddKeyPair(SBCryptoProv.TElCustomCryptoKey publicKey, SBCryptoProv.TElCustomCryptoKey privateKey, ref string publicKeyHandle, ref string privateKeyHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			AddKeyPairEntries(publicKey, privateKey, ref publicKeyHandle, ref privateKeyHandle, parameters);
		}
		
		/// <summary>
		/// Only symmetric algorithms are generated here; key pairs go through GenerateKeyPair.
		/// </summary>
		public override string GenerateKey(int algorithm, int bits, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm))
				return GenerateSecretKeyEntry(algorithm, bits, parameters);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}
		
		/// <summary>
		/// Only public key algorithms are accepted; a symmetric algorithm throws here.
		/// </summary>
		public override void GenerateKeyPair(int algorithm, int bits, ref string publicKeyHandle, ref string privateKeyHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm))
				GenerateKeyPairEntries(algorithm, bits, ref publicKeyHandle, ref privateKeyHandle, parameters);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}
		
		/// <summary>
		/// Removes the entry behind an acquired key. The key itself may be the one outstanding
		/// reference, but any other reference throws. The stored item is found by identity among
		/// the key items and deleted, and the wrapper leaves FEntries and is freed. Finally the key
		/// is released through the provider, which receives the caller's reference by ref.
		/// </summary>
		public override void RemoveKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (key is SBCryptoProvBuiltIn.TElBuiltInCryptoKey && (object) ((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer == (object) this)
			{
				if (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext != null)
				{
					TDc entry = (TDc) (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext);
					if (!(entry.gkb.Count == 0 || entry.gkb.Count == 1 && entry.gkb[0] == (object) key))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					int found = -1;
					int count = FStorage.B();
					for (int index = 0; index < count; index++)
					{
						if ((object) FStorage.Z(index) == (object) entry.gjz)
						{
							found = index;
							break;
						}
					}
					
					// If the item is not found in the store, only the wrapper is removed.
					if (found >= 0)
						FStorage.a(found);
					FEntries.Remove(entry);
					entry.gkb.Remove(key);
					object obj = entry;
					SBUtils.__Global.FreeAndNil(ref obj);
					entry = (TDc) obj;
					FCryptoProvider.ReleaseKey(ref key);
				}
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
		}
		
		/// <summary>
		/// Handle-based removal. Unlike the overload taking a key, any outstanding reference
		/// throws, since no acquired instance is being handed back. An unknown handle throws the
		/// same error as a key from another container.
		/// </summary>
		public override void RemoveKey(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			long keyHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(handle, 0L);
			TDc entry = null;
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				if (((TDc) (FEntries[index])).A == keyHandle)
				{
					entry = (TDc) (FEntries[index]);
					break;
				}
			}
			
			if (entry == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			if (entry.gkb.Count > 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			int found = -1;
			count = FStorage.B();
			for (int index = 0; index < count; index++)
			{
				if ((object) FStorage.Z(index) == (object) entry.gjz)
				{
					found = index;
					break;
				}
			}
			
			if (found >= 0)
				FStorage.a(found);
			FEntries.Remove(entry);
			object obj = entry;
			SBUtils.__Global.FreeAndNil(ref obj);
			entry = (TDc) obj;
		}
		
		/// <summary>
		/// Lists every key: start 0 with count -1 means no paging limit.
		/// </summary>
		public override int ListKeys(SBStringList.TElStringList list, string relatedHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			return ListKeys(list, relatedHandle, 0, -1, parameters);
		}
		
		public override int ListKeys(SBStringList.TElStringList list, string relatedHandle, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			// Keys are listed with an empty object type, since KeyFilter rejects any non-empty
			// one.
			return ListEntries(list, SBUtils.__Global.EmptyArray(), relatedHandle, startIndex, count, new TDM(KeyFilter), parameters);
		}
		
		/// <summary>
		/// Collects every key handle first and removes them afterwards, so removal never disturbs
		/// the listing. Each removal runs in its own try. An exception, for example from a key
		/// still acquired, is discarded and the loop moves on, so such keys remain stored.
		/// </summary>
		public override void ClearKeys()
		{
			CheckActive();
			CheckWritable();
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			try
			{
				ListKeys(list, "", null);
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					try
					{
						RemoveKey(list[index], null);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				object obj = list;
				SBUtils.__Global.FreeAndNil(ref obj);
				list = (SBStringList.TElStringList) obj;
			}
		}
		
		/// <summary>
		/// Wraps an object entry in a new provider object that holds the handle, this container and
		/// the entry, and records it in gkb. A missing handle, or an entry passing entry.E(),
		/// throws the not-found error. On failure the object is released through the provider and
		/// the exception is rethrown.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject AcquireObject(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			long objectHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(handle, 0L);
			TDc entry = FindEntry(objectHandle);
			Thi objectInfo;
			SBCryptoProv.TElCustomCryptoObject result;
			if (entry == null || entry.E())
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
			objectInfo = (Thi) (entry.gjz.op());
			if (!objectInfo.nG())
			{
				FStorage.T(objectInfo);
				while (objectInfo.nH() != null)
					objectInfo = (Thi) (objectInfo.nH());
			}
			
			result = FCryptoProvider.CreateObject(null);
			try
			{
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) result).FHandle = objectHandle;
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) result).FKeyContainer = this;
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) result).FContext = entry;
				entry.gkb.Add(result);
			}
			catch (System.Exception)
			{
				FCryptoProvider.ReleaseObject(ref result);
				throw ;
			}
			return result;
		}
		
		/// <summary>
		/// Accepts only built-in objects acquired from this container. It detaches the object from
		/// the container, the entry's gkb list and its handle, then hands it to the provider for
		/// release. Anything else throws.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject obj)
		{
			CheckActive();
			if (obj is SBCryptoProvBuiltIn.TElBuiltInCryptoObject && (object) ((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).KeyContainer == (object) this)
			{
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).SetKeyContainer(null);
				((TDc) (((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FContext)).gkb.Remove(obj);
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FContext = null;
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FHandle = 0L;
				FCryptoProvider.ReleaseObject(ref obj);
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}
		
		/// <summary>
		/// Serializes the object into a memory stream and stores it under the object's own type.
		/// The stream is rewound so the stream overload reads from the start, and its full size is
		/// passed as the count.
		/// </summary>
		public override string AddObject(SBCryptoProv.TElCustomCryptoObject obj, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				obj.GetData(stream);
				stream.Position = 0L;
				return AddObject(obj.ObjectType, stream, SBStreams.__Global.StreamSize(stream), parameters);
			}
			finally
			{
				object streamObj = stream;
				SBUtils.__Global.FreeAndNil(ref streamObj);
				stream = (System.IO.MemoryStream) streamObj;
			}
		}
		
		/// <summary>
		/// Adds an object of the given type with an empty payload.
		/// </summary>
		public override string AddObject(byte[] objectType, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			return AddObject(objectType, SBUtils.__Global.EmptyArray(), 0, 0, parameters);
		}
		
		/// <summary>
		/// Only the certificate and data types are supported; any other type throws.
		/// </summary>
		public override string AddObject(byte[] objectType, byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				return AddCertificateEntry(buffer, startIndex, count, parameters);
			else if (SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				return AddDataEntry(buffer, startIndex, count, parameters);
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88123, "Unsupported object type");
		}
		
		/// <summary>
		/// Reads at most count bytes from the current position, and a negative count reads
		/// everything remaining. With 100 bytes left, count 40 reads 40, while count -1 or 500
		/// reads 100. The buffer is released in finally, after the byte-array overload has stored
		/// the data.
		/// </summary>
		public override string AddObject(byte[] objectType, System.IO.Stream stream, long count, SBCryptoProv.TElCPParameters parameters = null)
		{
			byte[] data = null;
			CheckActive();
			CheckWritable();
			if (count < 0L)
				count = SBStreams.__Global.StreamBytesRemaining(stream);
			else
				count = SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(stream), count);
			// The length is cast to int, so the read must fit in one array.
			SBUtils.__Global.SetLength(ref data, (int) (count));
			try
			{
				SBStreams.__Global.StreamRead(stream, data, 0, BufferLength(data));
				return AddObject(objectType, data, 0, BufferLength(data), parameters);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref data);
			}
		}
		
		/// <summary>
		/// Mirrors RemoveKey by handle, but searches the object items (GQ and NM) and deletes with
		/// FStorage.k.
		/// </summary>
		public override void RemoveObject(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			long objectHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(handle, 0L);
			TDc entry = null;
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				if (((TDc) (FEntries[index])).A == objectHandle)
				{
					entry = (TDc) (FEntries[index]);
					break;
				}
			}
			
			// An unknown handle throws the same error used for objects from another container.
			if (entry == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			if (entry.gkb.Count > 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			int found = -1;
			count = FStorage.GQ();
			for (int index = 0; index < count; index++)
			{
				if ((object) FStorage.NM(index) == (object) entry.gjz)
				{
					found = index;
					break;
				}
			}
			
			if (found >= 0)
				FStorage.k(found);
			FEntries.Remove(entry);
			object obj = entry;
			SBUtils.__Global.FreeAndNil(ref obj);
			entry = (TDc) obj;
		}
		
		/// <summary>
		/// Object counterpart of RemoveKey for an acquired key. The object may be the only
		/// outstanding reference, the item is searched among the object items, and the object is
		/// released through the provider at the end.
		/// </summary>
		public override void RemoveObject(SBCryptoProv.TElCustomCryptoObject obj, SBCryptoProv.TElCPParameters parameters = null)
		{
			CheckActive();
			CheckWritable();
			if (obj is SBCryptoProvBuiltIn.TElBuiltInCryptoObject && (object) ((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FKeyContainer == (object) this)
			{
				if (((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FContext != null)
				{
					TDc entry = (TDc) (((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) obj).FContext);
					if (!(entry.gkb.Count == 0 || entry.gkb.Count == 1 && entry.gkb[0] == (object) obj))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					int found = -1;
					int count = FStorage.GQ();
					for (int index = 0; index < count; index++)
					{
						if ((object) FStorage.NM(index) == (object) entry.gjz)
						{
							found = index;
							break;
						}
					}
					
					if (found >= 0)
						FStorage.k(found);
					FEntries.Remove(entry);
					entry.gkb.Remove(obj);
					object entryObj = entry;
					SBUtils.__Global.FreeAndNil(ref entryObj);
					entry = (TDc) entryObj;
					FCryptoProvider.ReleaseObject(ref obj);
				}
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}
		
		/// <summary>
		/// Lists every object of objectType with no paging limit. An empty type lists every entry
		/// ObjectFilter does not reject as a key.
		/// </summary>
		public override int ListObjects(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			return ListObjects(list, objectType, relatedHandle, 0, -1, parameters);
		}
		
		/// <summary>
		/// Pages through objects with ObjectFilter, using the same start and count rules as
		/// ListEntries.
		/// </summary>
		public override int ListObjects(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			return ListEntries(list, objectType, relatedHandle, startIndex, count, new TDM(ObjectFilter), parameters);
		}
		
		/// <summary>
		/// Same two-phase scheme as ClearKeys, applied to all entries ObjectFilter accepts with an
		/// empty type. Failures on single handles are discarded.
		/// </summary>
		public override void ClearObjects()
		{
			CheckActive();
			CheckWritable();
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			try
			{
				ListObjects(list, SBUtils.__Global.EmptyArray(), "", null);
				int count = list.Count;
				for (int index = 0; index < count; index++)
				{
					try
					{
						RemoveObject(list[index], null);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				object obj = list;
				SBUtils.__Global.FreeAndNil(ref obj);
				list = (SBStringList.TElStringList) obj;
			}
		}
		
		/// <summary>
		/// Cloning is not offered, and every call throws.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88122, "Cannot clone this container");
		}
		
		/// <summary>
		/// Blocks until write access to the pooled shared resource is granted. It must be paired
		/// with Unlock, which calls Done. Both require the container to be open, so closing between
		/// them makes Unlock throw.
		/// </summary>
		public override void Lock()
		{
			CheckActive();
			FSharedResource.WaitToWrite();
		}
		
		public override void Unlock()
		{
			CheckActive();
			FSharedResource.Done();
		}
		
		/// <summary>
		/// Rereads the file and discards every unsaved change. It refuses while any key or object
		/// is still acquired, then keeps the name and read-only flag, resets and loads. Handle
		/// numbering restarts at 1, so handles obtained before Update are not carried over. A
		/// failure after Reset leaves the container closed.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters parameters = null)
		{
			System.IO.Stream stream = null;
			CheckActive();
			int count = FEntries.Count;
			for (int index = 0; index < count; index++)
			{
				if (((TDc) (FEntries[index])).gkb.Count > 0)
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88147, "There exist unreleased references to the object");
			}
			
			// Copied before Reset clears them, then restored once loading has succeeded.
			string fileName = FFileName;
			bool readOnly = FReadOnly;
			if (TextLength(fileName) == 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88114, "Key container not found");
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
			if (adapter == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			Reset();
			int res = adapter.GetFileStream(fileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (res != 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				LoadFromStream(stream);
				RefreshEntries(true);
			}
			finally
			{
				object obj = stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				stream = (System.IO.Stream) obj;
			}
			FFileName = fileName;
			FReadOnly = readOnly;
			FActive = true;
		}
		
		/// <summary>
		/// Writes the whole store to FFileName, using the exclusive write pair CreateNew also uses.
		/// Entries, handles and acquired instances stay as they are.
		/// </summary>
		public override void Commit(SBCryptoProv.TElCPParameters parameters = null)
		{
			System.IO.Stream stream = null;
			if (FReadOnly)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88148, "Container is read-only");
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
			if (adapter == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			int res = adapter.GetFileStream(FFileName, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
			if (res != 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				SaveToStream(stream);
			}
			finally
			{
				object obj = stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				stream = (System.IO.Stream) obj;
			}
		}
		
		/// <summary>
		/// Turns an in-memory container into a file-backed one. The file name comes from the
		/// SB_CONTAINERPROP_ID parameter decoded as UTF-8, and the current store is written there.
		/// FFileName is assigned before the adapter and stream checks, so it stays set if those
		/// throw.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null)
		{
			System.IO.Stream stream = null;
			if (IsPersistent)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88149, "Container is persistent");
			if (FReadOnly)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88148, "Container is read-only");
			if (parameters == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			int index = parameters.IndexOf((byte[]) (SBCryptoProv.__Global.SB_CONTAINERPROP_ID));
			if (index < 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			string fileName = SBStrUtils.__Global.UTF8ToStr(parameters[index]);
			FFileName = fileName;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = FStorage.X();
			if (adapter == null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			int res = adapter.GetFileStream(FFileName, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
			if (res != 0)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				SaveToStream(stream);
			}
			finally
			{
				object obj = stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				stream = (System.IO.Stream) obj;
			}
		}
		
		/// <summary>
		/// The only readable property is the ID, returned as the UTF-8 bytes of the file name; this
		/// matches the decoding in Persistentiate. Any other property ID returns defaultValue.
		/// </summary>
		public override byte[] GetContainerProp(byte[] propID, byte[] defaultValue = null)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
				return SBStrUtils.__Global.StrToUTF8(FFileName);
			else
				return defaultValue;
		}
		
		/// <summary>
		/// The ID changes only through Persistentiate, so setting it here throws. Other property
		/// IDs are ignored.
		/// </summary>
		public override void SetContainerProp(byte[] propID, byte[] value)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88091, "Cannot change read-only property");
		}
		
		/// <summary>
		/// Searches the attribute lists of the container items (FStorage.GG() of them) for the
		/// first attribute whose OID equals attrID. Lists where op() is null or nG() is false are
		/// skipped. When nothing matches, it returns defaultValue with found false. Unlike the
		/// setter, it does not require the container to be open.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] attrID, ref bool found, byte[] defaultValue = null)
		{
			byte[] result = defaultValue;
			found = false;
			bool done = false;
			int count = FStorage.GG();
			for (int index = 0; index < count; index++)
			{
				Tha attributes = FStorage.NN(index).op();
				if (attributes != null && attributes.nG())
				{
					int attrCount = attributes.no().Count;
					for (int attrIndex = 0; attrIndex < attrCount; attrIndex++)
					{
						if (SBBufferUtils.__Global.CompareContent(attributes.no().get_OIDs(attrIndex), attrID))
						{
							result = attributes.no()[attrIndex];
							found = true;
							done = true;
							break;
						}
					}
				}
				
				// done also leaves the outer loop, so the first match in item order wins.
				if (done)
				{
					break;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Overwrites the first attribute with a matching OID, found the same way as in
		/// GetContainerAttribute. When none exists, a new container item is created through
		/// FStorage.y() if the store has none, and the value is added there. Otherwise the value is
		/// added to the first item's list.
		/// </summary>
		public override void SetContainerAttribute(byte[] attrID, byte[] value, bool protectedValue)
		{
			CheckActive();
			CheckWritable();
			bool found = false;
			int count = FStorage.GG();
			Tha attributes;
			for (int index = 0; index < count; index++)
			{
				attributes = FStorage.NN(index).op();
				if (attributes != null && attributes.nG())
				{
					int attrCount = attributes.no().Count;
					for (int attrIndex = 0; attrIndex < attrCount; attrIndex++)
					{
						if (SBBufferUtils.__Global.CompareContent(attributes.no().get_OIDs(attrIndex), attrID))
						{
							attributes.no()[attrIndex] = value;
							found = true;
							break;
						}
					}
				}
				
				if (found)
				{
					break;
				}
			}
			
			if (!found)
			{
				if (FStorage.GG() == 0)
				{
					int newIndex = FStorage.y();
					FStorage.NN(newIndex).w().no().Add(attrID, value, 0);
					FStorage.NN(newIndex).w().S();
				}
				else
				{
					attributes = FStorage.NN(0).op();
					attributes.no().Add(attrID, value, 0);
				}
			}
		}
		
		/// <summary>
		/// Write-only property that forwards to SetFileSystemAdapter.
		/// </summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			set
			{
				SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>
		/// Returns the shared ContainerMetaClass instance created in its static constructor.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoKeyContainerFile.ContainerMetaClass.Instance;
		}
	}
}
