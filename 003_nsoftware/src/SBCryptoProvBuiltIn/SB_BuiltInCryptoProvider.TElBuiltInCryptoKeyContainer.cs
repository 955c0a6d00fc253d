/*
 * Keeps a key container for the built-in crypto provider: keys, certificates and data objects held
 * in an in-memory container file that can be written to and read from storage through a file
 * system adapter. CreateNew or Open must run first, because almost every operation checks FOpened.
 * Each stored entry gets an object context with a numeric handle. Callers pass these handles
 * around as decimal strings to list, acquire, release and remove entries. Changes stay in memory
 * until Commit or Persistentiate writes them out, and Update reloads the file and drops unsaved
 * changes. Password prompts raised by the container file are passed on to the provider's events.
 */
using System;
using SBUtils;

namespace SBCryptoProvBuiltIn
{
    /// <summary>
    /// Implements the provider's container contract on top of TElBuiltInCryptoKeyContainerFile.
    /// FObjectList holds the handle-to-entry mapping, and each context's FAcquiredObjects tracks
    /// the live key and object instances handed out to callers.
    /// </summary>
    internal class TElBuiltInCryptoKeyContainer : SBCryptoProv.TElCustomCryptoKeyContainer
    {
		/// <summary>
		/// Set by CreateNew, Open and Update, and cleared by Reset. CheckOpened tests it before
		/// most operations.
		/// </summary>
		protected internal bool FOpened;
		
		/// <summary>
		/// Read-only flag given to Open. CheckNotReadOnly, Commit and Persistentiate refuse to
		/// change anything while it is set.
		/// </summary>
		protected internal bool FReadOnly;
		
		/// <summary>
		/// Lock taken from the shared resource pool in the constructor and given back in Destroy.
		/// Lock and Unlock use it as a writer lock.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FLock;
		
		/// <summary>
		/// Holds the keys, objects and attribute blocks that are serialized to and from the
		/// container's storage. It also supplies the file system adapter and raises the password
		/// events handled below.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFile FContainerFile;
		
		/// <summary>
		/// Storage name of the container. An empty or null value means the container lives only in
		/// memory, which is what GetIsPersistent reports.
		/// </summary>
		protected internal string FContainerID;
		
		/// <summary>
		/// Contexts that pair a handle with an entry in FContainerFile. Reset and UpdateObjectList
		/// free them before they are dropped.
		/// </summary>
		protected internal SBLists.ArrayList FObjectList;
		
		/// <summary>
		/// Counter behind GetNextAvailableHandle. It starts at 1 and goes back to 1 on every Reset,
		/// so handles are valid only until the next open, reload or close.
		/// </summary>
		protected internal long FNextAvailableHandle;
		
		/// <summary>
		/// Persistent exactly when a container ID is set. For example, CreateNew with an empty ID
		/// gives a non-persistent container until Persistentiate assigns a name.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool result = false;
			string s = FContainerID;
			result = !((s == null) ? (0 == 0) : (s.Length == 0));
			return result;
		}
		
		protected internal override bool GetIsReadOnly()
		{
			bool result = false;
			result = FReadOnly;
			return result;
		}
		
		/// <summary>
		/// Always reports transactional access, which matches how the class works: changes build up
		/// in memory and reach storage only through Commit or Persistentiate.
		/// </summary>
		protected internal override SBCryptoProv.TSBKeyContainerAccessMode GetAccessMode()
		{
			SBCryptoProv.TSBKeyContainerAccessMode result = default(SBCryptoProv.TSBKeyContainerAccessMode);
			result = SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional;
			return result;
		}
		
		protected internal override System.String GetID()
		{
			string result = "";
			result = FContainerID;
			return result;
		}
		
		/// <summary>
		/// Starts an empty container and opens it writable. With a non-empty ID it also creates the
		/// storage file right away, so an existing name can never be overwritten. With an empty ID
		/// nothing touches storage. The AccessMode argument is not checked here.
		/// </summary>
		protected internal override void CreateNew(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter;
			int res = 0;
			System.IO.Stream stm = null;
			// Reset comes first so that the container written below is empty and no older contexts
			// or handles survive.
			__self.Reset();
			if (((ID) != null ? (ID.Length) : 0) > 0)
			{
				adapter = FContainerFile.CurrentFSAdapter();
				if (adapter == null)
				{
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				}
				// Refuses to reuse a name: an existing file under this ID raises error 88141
				// before anything is written.
				if (adapter.FileExists(ID))
				{
					throw new EElBuiltInCryptoProviderError(88141, "Container file already exists");
				}
				// Opens the new file exclusively, using the same mode that Commit and
				// Persistentiate use to write. A non-zero result means the stream could not be
				// obtained.
				res = adapter.GetFileStream(ID, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stm);
				if (res != 0)
				{
					throw new EElBuiltInCryptoProviderError(88142, "Cannot create container file");
				}
				try
				{
					// Writes the freshly reset, empty container so that the file exists and can be
					// loaded later by Open. The finally block frees the stream even if saving
					// fails.
					__self.SaveContainerToStream(stm);
				}
				finally
				{
					object obj = stm;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				FContainerID = ID;
			}
			else
			{
				FContainerID = ID;
			}
			FOpened = true;
			FReadOnly = false;
		}
		
		/// <summary>
		/// Loads an existing container from storage by its ID, then builds one context with a new
		/// handle for every stored key and object. Only default and transactional access modes are
		/// accepted. The argument checks run before Reset, so a call with bad arguments leaves any
		/// currently open container untouched.
		/// </summary>
		protected internal override void Open(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter;
			int res = 0;
			System.IO.Stream stm = null;
			if (!((AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault) || (AccessMode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional)))
			{
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			}
			// A null or empty ID cannot name stored data, so it is reported as a missing
			// container.
			if (((ID) == null ? (0 == 0) : (ID.Length == 0)))
			{
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");
			}
			adapter = FContainerFile.CurrentFSAdapter();
			if (adapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			// From this point the previous state is gone. If the stream cannot be opened or
			// loading fails, the container stays closed with FOpened false.
			__self.Reset();
			// Opens for reading while denying writes to others, which is the same mode Update uses
			// for reloading.
			res = adapter.GetFileStream(ID, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stm);
			if (res != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				__self.LoadContainerFromStream(stm);
				// RefreshAll rebuilds the handle table from scratch. Because Reset has just set
				// the counter to 1, keys get the first handles in file order and objects get the
				// ones after them.
				__self.UpdateObjectList(true);
			}
			finally
			{
				object obj = stm;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			// These flags are set only after a successful load, so a failed Open never leaves a
			// half-open container marked as opened.
			FOpened = true;
			FReadOnly = ReadOnly;
			FContainerID = ID;
		}
		
		/// <summary>
		/// Closing drops all in-memory state through Reset without saving; uncommitted changes are
		/// lost. The container must be open, or CheckOpened throws.
		/// </summary>
		protected internal override void Close(SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.Reset();
		}
		
		/// <summary>
		/// Closes the container and then deletes its storage file. The container must be open and
		/// writable. The result of FileDelete is not checked.
		/// </summary>
		protected internal override void Delete(SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			string id;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter;
			int res = 0;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			// The ID is copied before Close, because Close calls Reset, which clears FContainerID.
			id = FContainerID;
			Close();
			adapter = FContainerFile.CurrentFSAdapter();
			if (adapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			res = adapter.FileDelete(id);
		}
		
		/// <summary>
		/// Walks FObjectList in order and applies ConditionFunc to each context, paging over the
		/// matches. Example: six matches with StartIndex 2 and MaxCount 3 skip matches 0 and 1, add
		/// matches 2, 3 and 4, and return 3. A negative MaxCount removes the limit. A null
		/// HandleList still returns the count, and a null ConditionFunc matches nothing.
		/// </summary>
		protected internal int ConditionallyListObjects(SBStringList.TElStringList HandleList, System.Byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TSBBuiltInConditionalListFunc ConditionFunc, SBCryptoProv.TElCPParameters AParams = null)
		{
			int result = 0;
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			result = 0;
			int i = 0;
			long handle = 0;
			TElBuiltInCryptoKeyContainerObjectContext assObjCtx = default(TElBuiltInCryptoKeyContainerObjectContext);
			int matchIndex = 0;
			// The association handle is parsed as a number, with 0 as the fallback. Handles start
			// at 1, so an unparsable value finds no context. When no context is found, assObjCtx
			// stays null and the association filter is not applied.
			if (((AssociatedWithHandle) != null ? (AssociatedWithHandle.Length) : 0) > 0)
			{
				handle = SBCryptoProvUtils.__Global.GetInt64PropFromString(AssociatedWithHandle, 0L);
				assObjCtx = __self.GetObjectByHandle(handle);
			}
			else
			{
				assObjCtx = null;
			}
			for (int stop = FObjectList.Count - 1, i_u3 = 0; i_u3 <= stop; i_u3++)
			{
				i = i_u3;
				if ((!(ConditionFunc == null)) ? ConditionFunc(this, ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])), ObjectType, assObjCtx, null, AParams) : false)
				{
					if ((matchIndex >= StartIndex) && ((result < MaxCount) || (MaxCount < 0)))
					{
						if (!(HandleList == null))
						{
							// Handles are reported in the same decimal string form that the Add
							// and Generate methods return.
							HandleList.Add(SBCryptoProvUtils.__Global.GetStringFromInt64(((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FHandle));
						}
						result++;
					}
					matchIndex++;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Matching rule for ListKeys. Only key objects pass, and only when no object type is
		/// requested. Optional key ID and subject parameters must match exactly. An association
		/// then keeps keys that share the associated entry's key ID, so a private key and its
		/// public key from AddPublicKeyPair, which carry the same ID, list each other.
		/// </summary>
		protected internal bool KeyObjectConditionFunc(System.Object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, System.Byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, System.Object Data, SBCryptoProv.TElCPParameters Pars)
		{
			bool result = false;
			System.Byte[] val = null;
			// Any non-empty object type excludes every key. ListKeys always passes an empty array,
			// so this only matters for other callers.
			if (((ObjType) != null ? ObjType.Length : 0) > 0)
			{
				result = false;
			}
			else
			{
				result = ObjCtx.IsKeyObject();
				if ((result) && (!(Pars == null)))
				{
					val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
					// An empty or missing filter value means no filter. Only a non-empty ID has to
					// compare equal byte for byte.
					if (((val) != null ? val.Length : 0) > 0)
					{
						result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), val);
					}
					if (result)
					{
						val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
						if (((val) != null ? val.Length : 0) > 0)
						{
							result = SBBufferUtils.__Global.CompareContent(ObjCtx.Subject(), val);
						}
					}
				}
				if ((result) && (!(AssociatedWithObjCtx == null)))
				{
					// The associated entry always matches itself, whatever its kind.
					if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
					{
						result = true;
					}
					else if(ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
					{
						// A key only associates with an asymmetric key or a certificate, and then
						// only by equal key IDs. Association with a symmetric key or data object
						// yields false.
						if (((AssociatedWithObjCtx.IsKeyObject()) && (AssociatedWithObjCtx.IsAsymmetricKeyObject())))
						{
							result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						}
						else if (AssociatedWithObjCtx.IsCertificateObject())
						{
							result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						}
						else
						{
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Matching rule for ListObjects. Every entry that is not key info passes, optionally
		/// narrowed to certificates or data objects; any other requested type matches nothing.
		/// Certificates can also be filtered by ID, subject and issuer. An association then keeps
		/// certificates linked by key ID to the associated key or certificate.
		/// </summary>
		protected internal bool NonKeyObjectConditionFunc(System.Object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, System.Byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, System.Object Data, SBCryptoProv.TElCPParameters Pars)
		{
			bool result = false;
			System.Byte[] val = null;
			result = !(ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo);
			if (result && (((ObjType) != null ? ObjType.Length : 0) > 0))
			{
				if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				{
					result = ObjCtx.IsCertificateObject();
				}
				else if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				{
					result = ObjCtx.IsDataObject();
				}
				else
				{
					result = false;
				}
			}
			// Property filters apply only to certificates, so data objects pass regardless of the
			// ID, subject or issuer parameters.
			if ((result && ObjCtx.IsCertificateObject()) && (!(Pars == null)))
			{
				val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
				if (((val) != null ? val.Length : 0) > 0)
				{
					result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), val);
				}
				if (result)
				{
					val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
					if (((val) != null ? val.Length : 0) > 0)
					{
						result = SBBufferUtils.__Global.CompareContent(ObjCtx.Subject(), val);
					}
					if (result)
					{
						val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ISSUER, SBUtils.__Global.EmptyArray());
						if (((val) != null ? val.Length : 0) > 0)
						{
							result = SBBufferUtils.__Global.CompareContent(ObjCtx.Issuer(), val);
						}
					}
				}
			}
			if ((result) && (!(AssociatedWithObjCtx == null)))
			{
				if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
				{
					result = true;
				}
				else if (ObjCtx.IsCertificateObject())
				{
					// A certificate matches an associated asymmetric key or certificate only when
					// their key IDs are equal.
					if (AssociatedWithObjCtx.IsAsymmetricKeyObject())
					{
						result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
					}
					else if (AssociatedWithObjCtx.IsCertificateObject())
					{
						result = SBBufferUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
					}
					else
					{
						// Against any other kind of associated entry, a certificate is kept
						// unconditionally.
						result = true;
					}
				}
				else
				{
					// Non-certificate objects, that is data objects, match only the associated
					// entry itself.
					result = false;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Guard called at the start of almost every operation. It raises 88116 while no container
		/// has been created or opened, or after Close.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!FOpened)
			{
				throw new EElBuiltInCryptoProviderError(88116, "Container not opened");
			}
		}
		
		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
		}
		
		/// <summary>
		/// Stores a copy of a symmetric key's secret as a new key entry of type 4 and returns its
		/// new handle. The key is exported in the provider's standard format, and the same format
		/// is used again when AcquireKey imports it. Label, subject and ID attributes are taken
		/// from AParams when present.
		/// </summary>
		protected internal string AddSymmetricKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters AParams)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			System.Byte[] ks = null;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			System.Byte[] label_v = null;
			System.Byte[] subj = null;
			System.Byte[] id = null;
			int i = 0;
			long h = 0;
			SBCryptoProv.TElCPParameters pars = new SBCryptoProv.TElCPParameters();
			try
			{
				pars.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				i = 0;
				// Two-pass export: the first call, with an empty buffer and size 0, is used to
				// learn the needed size in i. The buffer is then sized and the second call fills
				// it. The final SetLength trims it to the length actually written.
				Key.ExportSecret(ref ks, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref ks, i);
				Key.ExportSecret(ref ks, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref ks, i);
			}
			finally
			{
				object obj = pars;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (!(AParams == null))
			{
				label_v = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				subj = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				id = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				label_v = SBUtils.__Global.EmptyArray();
				subj = SBUtils.__Global.EmptyArray();
				id = SBUtils.__Global.EmptyArray();
			}
			// Without a caller-supplied ID, and with AutoGenerateKeyIDs on, the provider makes one
			// up. This gives the key an ID that association matching can compare.
			if ((((id) != null ? id.Length : 0) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				id = ((TElBuiltInCryptoProvider)(FCryptoProvider)).GenerateKeyID();
			}
			i = FContainerFile.AddKey();
			FContainerFile[i].EncapsulatedKey.KeyType = 4;
			FContainerFile[i].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[i].EncapsulatedKey.Value = ks;
			// Each attribute is written only when it has content, so empty values never show up as
			// stored properties.
			if (((label_v) != null ? label_v.Length : 0) > 0)
			{
				FContainerFile[i].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, label_v, 4);
			}
			if (((id) != null ? id.Length : 0) > 0)
			{
				FContainerFile[i].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, id, 4);
			}
			if (((subj) != null ? subj.Length : 0) > 0)
			{
				FContainerFile[i].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, subj, 4);
			}
			// Protection is added after the value and attributes are set, so it covers the
			// complete element.
			FContainerFile[i].EncapsulatedKey.AddDefaultProtection();
			h = __self.GetNextAvailableHandle();
			// The context is added to FObjectList right away, so the new handle works for Acquire,
			// List and Remove without reloading.
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h, FContainerFile[i], true));
			result = SBCryptoProvUtils.__Global.GetStringFromInt64(h);
			return result;
		}
		
		/// <summary>
		/// Stores a key pair as two entries, the private key as type 2 and the public key as type
		/// 1. Both get the same label, subject and ID; the shared ID is what lets ListKeys
		/// associate them. A null PubKey makes the public part come from PrivKey, which is how
		/// GeneratePublicKeyPair stores a single generated key. A null PrivKey is rejected.
		/// </summary>
		protected internal void AddPublicKeyPair(SBCryptoProv.TElCustomCryptoKey PubKey, SBCryptoProv.TElCustomCryptoKey PrivKey, ref string PubKeyHandle, 
			ref string PrivKeyHandle, SBCryptoProv.TElCPParameters AParams)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			System.Byte[] pubKeyData = null;
			System.Byte[] privKeyData = null;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			// The output handles are cleared before any check can throw, so callers never receive
			// stale handles from an earlier call.
			PubKeyHandle = "";
			PrivKeyHandle = "";
			if (PrivKey == null)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			if (PubKey == null)
			{
				PubKey = PrivKey;
			}
			int i = 0;
			int j = 0;
			int k = 0;
			int keyIdx1 = 0;
			int keyIdx2 = 0;
			System.Byte[] label_v = null;
			System.Byte[] subj = null;
			System.Byte[] id = null;
			long h1 = 0;
			long h2 = 0;
			SBCryptoProv.TElCPParameters pars = new SBCryptoProv.TElCPParameters();
			try
			{
				pars.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				j = 0;
				PrivKey.ExportSecret(ref privKeyData, 0, ref j, pars);
				SBUtils.__Global.SetLength(ref privKeyData, j);
				PrivKey.ExportSecret(ref privKeyData, 0, ref j, pars);
				SBUtils.__Global.SetLength(ref privKeyData, j);
				i = 0;
				PubKey.ExportPublic(ref pubKeyData, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref pubKeyData, i);
				PubKey.ExportPublic(ref pubKeyData, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref pubKeyData, i);
			}
			finally
			{
				object obj = pars;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (!(AParams == null))
			{
				label_v = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				subj = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				id = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				label_v = SBUtils.__Global.EmptyArray();
				subj = SBUtils.__Global.EmptyArray();
				id = SBUtils.__Global.EmptyArray();
			}
			if ((((id) != null ? id.Length : 0) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				id = ((TElBuiltInCryptoProvider)(FCryptoProvider)).GenerateKeyID();
			}
			// The private entry is added to the file first and the public entry second. keyIdx1
			// and keyIdx2 remember their positions, because k is reused.
			k = FContainerFile.AddKey();
			keyIdx1 = k;
			FContainerFile[k].EncapsulatedKey.KeyType = 2;
			FContainerFile[k].EncapsulatedKey.Algorithm = PrivKey.Algorithm;
			FContainerFile[k].EncapsulatedKey.Value = privKeyData;
			if (((label_v) != null ? label_v.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, label_v, 4);
			}
			if (((id) != null ? id.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, id, 4);
			}
			if (((subj) != null ? subj.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, subj, 4);
			}
			FContainerFile[k].EncapsulatedKey.AddDefaultProtection();
			k = FContainerFile.AddKey();
			keyIdx2 = k;
			FContainerFile[k].EncapsulatedKey.KeyType = 1;
			FContainerFile[k].EncapsulatedKey.Algorithm = PubKey.Algorithm;
			FContainerFile[k].EncapsulatedKey.Value = pubKeyData;
			if (((label_v) != null ? label_v.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, label_v, 4);
			}
			if (((id) != null ? id.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, id, 4);
			}
			if (((subj) != null ? subj.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, subj, 4);
			}
			FContainerFile[k].EncapsulatedKey.AddDefaultProtection();
			// Handles are taken in the same order as the entries. For example, with the counter at
			// 5 the private key gets "5" and the public key "6".
			h1 = __self.GetNextAvailableHandle();
			h2 = __self.GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h1, FContainerFile[keyIdx1], true));
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h2, FContainerFile[keyIdx2], true));
			PrivKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(h1);
			PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(h2);
		}
		
		/// <summary>
		/// Stores only the public part of a key as a type-1 entry and returns its handle. AddKey
		/// routes here for any public-key algorithm, so the private part of such a key is not kept
		/// by this path.
		/// </summary>
		protected internal string AddPublicKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters AParams)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			System.Byte[] pubKeyData = null;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			System.Byte[] label_v = null;
			System.Byte[] subj = null;
			System.Byte[] id = null;
			int i = 0;
			int k = 0;
			long h = 0;
			SBCryptoProv.TElCPParameters pars = new SBCryptoProv.TElCPParameters();
			try
			{
				pars.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				i = 0;
				Key.ExportPublic(ref pubKeyData, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref pubKeyData, i);
				Key.ExportPublic(ref pubKeyData, 0, ref i, pars);
				SBUtils.__Global.SetLength(ref pubKeyData, i);
			}
			finally
			{
				object obj = pars;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (!(AParams == null))
			{
				label_v = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				subj = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				id = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				label_v = SBUtils.__Global.EmptyArray();
				subj = SBUtils.__Global.EmptyArray();
				id = SBUtils.__Global.EmptyArray();
			}
			if ((((id) != null ? id.Length : 0) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				id = ((TElBuiltInCryptoProvider)(FCryptoProvider)).GenerateKeyID();
			}
			k = FContainerFile.AddKey();
			FContainerFile[k].EncapsulatedKey.KeyType = 1;
			FContainerFile[k].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[k].EncapsulatedKey.Value = pubKeyData;
			if (((label_v) != null ? label_v.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, label_v, 4);
			}
			if (((id) != null ? id.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, id, 4);
			}
			if (((subj) != null ? subj.Length : 0) > 0)
			{
				FContainerFile[k].EncapsulatedKey.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, subj, 4);
			}
			FContainerFile[k].EncapsulatedKey.AddDefaultProtection();
			h = __self.GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h, FContainerFile[k], true));
			result = SBCryptoProvUtils.__Global.GetStringFromInt64(h);
			return result;
		}
		
		/// <summary>
		/// Creates a temporary key through the provider, generates Bits of material, and stores a
		/// copy through AddSymmetricKey. The temporary key is released in finally, even on failure.
		/// The stored copy is unaffected, because AddSymmetricKey keeps exported bytes and not the
		/// key object.
		/// </summary>
		protected internal string GenerateSymmetricKey(int Algorithm, int Bits, SBCryptoProv.TElCPParameters AParams)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			TElBuiltInCryptoProvider prov = (TElBuiltInCryptoProvider)(FCryptoProvider);
			SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(Algorithm, 0);
			try
			{
				key.Generate(Bits, AParams);
				result = __self.AddSymmetricKey(key, AParams);
			}
			finally
			{
				prov.ReleaseKey(ref key);
			}
			return result;
		}
		
		/// <summary>
		/// Generates one key object and stores it as both halves of a pair by passing null for the
		/// public key. The temporary key is released afterwards, and only the stored private and
		/// public entries remain.
		/// </summary>
		protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, SBCryptoProv.TElCPParameters AParams)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			TElBuiltInCryptoProvider prov = (TElBuiltInCryptoProvider)(FCryptoProvider);
			SBCryptoProv.TElCustomCryptoKey key = prov.CreateKey(Algorithm, 0);
			try
			{
				key.Generate(Bits, AParams);
				__self.AddPublicKeyPair(null, key, ref PubKeyHandle, ref PrivKeyHandle, AParams);
			}
			finally
			{
				prov.ReleaseKey(ref key);
			}
		}
		
		/// <summary>
		/// Stores a copy of Size bytes of Data, starting at StartIndex, as an X.509 certificate
		/// object and returns its handle. The ID comes from the key ID parameter or is generated
		/// when the option is on. Label, subject, issuer and serial number attributes are added
		/// only when non-empty.
		/// </summary>
		protected internal string CreateCertificateObject(System.Byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters AParams)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			System.Byte[] val = null;
			TElBuiltInCryptoProvider prov = (TElBuiltInCryptoProvider)(FCryptoProvider);
			long h = 0;
			int k = 0;
			k = FContainerFile.AddObject();
			FContainerFile.get_Objects(k).EncapsulatedObject.ObjectType = SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
			FContainerFile.get_Objects(k).EncapsulatedObject.ObjectData = SBBufferUtils.__Global.CloneArray(Data, StartIndex, Size);
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			if ((((val) != null ? val.Length : 0) == 0) && prov.Options.AutoGenerateKeyIDs)
			{
				val = prov.GenerateKeyID();
			}
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, val, 4);
			}
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, val, 4);
			}
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT, SBUtils.__Global.EmptyArray());
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, val, 4);
			}
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_OBJPROP_ISSUER, SBUtils.__Global.EmptyArray());
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ISSUER, val, 4);
			}
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER, SBUtils.__Global.EmptyArray());
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_SERIAL_NUMBER, val, 4);
			}
			FContainerFile.get_Objects(k).EncapsulatedObject.AddDefaultProtection();
			h = __self.GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h, FContainerFile.get_Objects(k), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(h);
		}
		
		/// <summary>
		/// Same flow as CreateCertificateObject but for a generic data object. Only the ID and
		/// label attributes are stored for it.
		/// </summary>
		protected internal string CreateDataObject(System.Byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters AParams)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			System.Byte[] val = null;
			TElBuiltInCryptoProvider prov = (TElBuiltInCryptoProvider)(FCryptoProvider);
			long h = 0;
			int k = 0;
			k = FContainerFile.AddObject();
			FContainerFile.get_Objects(k).EncapsulatedObject.ObjectType = SBCryptoProv.__Global.SB_OBJTYPE_DATA;
			FContainerFile.get_Objects(k).EncapsulatedObject.ObjectData = SBBufferUtils.__Global.CloneArray(Data, StartIndex, Size);
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			if ((((val) != null ? val.Length : 0) == 0) && prov.Options.AutoGenerateKeyIDs)
			{
				val = prov.GenerateKeyID();
			}
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, val, 4);
			}
			val = SBCryptoProvUtils.__Global.GetBufferTypeParameter(AParams, SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			if (((val) != null ? val.Length : 0) > 0)
			{
				FContainerFile.get_Objects(k).EncapsulatedObject.Attributes.Add(__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, val, 4);
			}
			FContainerFile.get_Objects(k).EncapsulatedObject.AddDefaultProtection();
			h = __self.GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(h, FContainerFile.get_Objects(k), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(h);
		}
		
		/// <summary>
		/// The adapter lives on the container file. CreateNew, Open, Delete, Update, Commit and
		/// Persistentiate all get it through CurrentFSAdapter.
		/// </summary>
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FContainerFile.FileSystemAdapter = Value;
		}
		
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			result = FContainerFile.FileSystemAdapter;
			return result;
		}
		
		/// <summary>
		/// Returns the container to its closed, empty state. It clears the container file, the
		/// flags and the ID, restarts handle numbering at 1, and frees every context. CreateNew,
		/// Open, Close, Update and Destroy rely on this; the handles of any earlier session become
		/// invalid.
		/// </summary>
		protected internal void Reset()
		{
			FContainerFile.Reset();
			FOpened = false;
			FReadOnly = false;
			FContainerID = "";
			FNextAvailableHandle = 1;
			TElBuiltInCryptoKeyContainerObjectContext o = default(TElBuiltInCryptoKeyContainerObjectContext);
			int i = 0;
			for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				o = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
				o.Free();
			}
			FObjectList.Clear();
		}
		
		protected internal void SaveContainerToStream(System.IO.Stream Stm)
		{
			FContainerFile.SaveToStream(Stm);
		}
		
		protected internal void LoadContainerFromStream(System.IO.Stream Stm)
		{
			FContainerFile.LoadFromStream(Stm);
		}
		
		/// <summary>
		/// Brings FObjectList in line with the container file's keys and objects, using a
		/// mark-and-sweep pass. Every context is unmarked first. Contexts matched to a file entry
		/// are marked again, and file entries with no match get a new context with the next handle.
		/// At the end any context still unmarked is freed and removed.
		/// </summary>
		protected internal void UpdateObjectList(bool RefreshAll)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			int i = 0;
			int k = 0;
			TElBuiltInCryptoKeyContainerObjectContext o = default(TElBuiltInCryptoKeyContainerObjectContext);
			bool present = false;
			// With RefreshAll the list is emptied first, so every key and object in the file gets
			// a new handle.
			if (RefreshAll)
			{
				for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
				{
					i = i_u2;
					o = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
					o.Free();
				}
				FObjectList.Clear();
			}
			for (int stop = FObjectList.Count - 1, i_u3 = 0; i_u3 <= stop; i_u3++)
			{
				i = i_u3;
				((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FTouched = false;
			}
			for (int stop = FContainerFile.KeyCount - 1, i_u4 = 0; i_u4 <= stop; i_u4++)
			{
				i = i_u4;
				present = false;
				for (int stop2 = FObjectList.Count - 1, k_u2 = 0; k_u2 <= stop2; k_u2++)
				{
					k = k_u2;
					if ((object)FContainerFile[i] == (object)FObjectList[k])
					{
						((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[k])).FTouched = true;
						present = true;
						break;
					}
				}
				if (!present)
				{
					FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(__self.GetNextAvailableHandle(), FContainerFile[i], true));
				}
			}
			for (int stop = FContainerFile.ObjectCount - 1, i_u5 = 0; i_u5 <= stop; i_u5++)
			{
				i = i_u5;
				present = false;
				for (int stop2 = FObjectList.Count - 1, k_u2 = 0; k_u2 <= stop2; k_u2++)
				{
					k = k_u2;
					if ((object)FContainerFile.get_Objects(i) == (object)FObjectList[k])
					{
						((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[k])).FTouched = true;
						present = true;
						break;
					}
				}
				if (!present)
				{
					FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(__self.GetNextAvailableHandle(), FContainerFile.get_Objects(i), true));
				}
			}
			// A while loop is used instead of a for loop because RemoveAt shifts later items down;
			// i advances only when nothing was removed.
			i = 0;
			while (i < FObjectList.Count)
			{
				if (!((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FTouched)
				{
					o = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
					o.Free();
					FObjectList.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}
		
		/// <summary>
		/// Post-increment: returns the current counter and then advances it. After a Reset the
		/// first call returns 1 and the next one returns 2. Handles are never reused within a
		/// session.
		/// </summary>
		protected internal long GetNextAvailableHandle()
		{
			long result = 0;
			result = FNextAvailableHandle++;
			return result;
		}
		
		/// <summary>
		/// Linear search by handle. Returns null rather than throwing, so each caller decides how
		/// to treat a missing entry.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerObjectContext GetObjectByHandle(long Handle)
		{
			TElBuiltInCryptoKeyContainerObjectContext result = default(TElBuiltInCryptoKeyContainerObjectContext);
			int i = 0;
			result = null;
			for (int stop = FObjectList.Count - 1, i_u3 = 0; i_u3 <= stop; i_u3++)
			{
				i = i_u3;
				if (((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FHandle == Handle)
				{
					result = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Passes the container file's request for a protection password on to the built-in
		/// provider's event, wrapping the element and protection in a temporary info object that is
		/// freed afterwards. If the provider is not built-in or has no handler, it answers with an
		/// empty password and stops.
		/// </summary>
		protected internal void HandleContainerFileProtPasswordNeeded(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref string Password, ref string PasswordHint, ref bool DoContinue)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			TElBuiltInProtectedObjectInfo info = null;
			if (!((!(__self.CryptoProvider is TElBuiltInCryptoProvider)) || (((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnProtectionPasswordNeeded == null)))
			{
				info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnProtectionPasswordNeeded(this, info, ref Password, ref PasswordHint, ref DoContinue);
				}
				finally
				{
					object obj = info;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else
			{
				Password = "";
				PasswordHint = "";
				DoContinue = false;
			}
		}
		
		/// <summary>
		/// Same forwarding for the password needed to remove protection. With no handler it
		/// declines, with an empty password and DoContinue false.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordNeeded(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, string PasswordHint, ref string Password, ref bool DoContinue)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			TElBuiltInProtectedObjectInfo info = null;
			if (!((!(__self.CryptoProvider is TElBuiltInCryptoProvider)) || (((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnUnprotectionPasswordNeeded == null)))
			{
				info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnUnprotectionPasswordNeeded(this, info, PasswordHint, ref Password, ref DoContinue);
				}
				finally
				{
					object obj = info;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else
			{
				Password = "";
				DoContinue = false;
			}
		}
		
		/// <summary>
		/// Asks the provider's handler whether to retry after a wrong unprotection password. With
		/// no handler TryAgain is false, so a failed unprotect does not loop.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordInvalid(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref bool TryAgain)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			TElBuiltInProtectedObjectInfo info = null;
			if (!((!(__self.CryptoProvider is TElBuiltInCryptoProvider)) || (((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnUnprotectionPasswordInvalid == null)))
			{
				info = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					((TElBuiltInCryptoProvider)(__self.CryptoProvider)).FOnUnprotectionPasswordInvalid(this, info, ref TryAgain);
				}
				finally
				{
					object obj = info;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else
			{
				TryAgain = false;
			}
		}
		
		/// <summary>
		/// Agrees with Open, which rejects any other access mode with error 88115.
		/// </summary>
		public override bool SupportsAccessMode(SBCryptoProv.TSBKeyContainerAccessMode Mode)
		{
			bool result = false;
			result = ((Mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault) || (Mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional));
			return result;
		}
		
		/// <summary>
		/// Builds the container file for the same provider and subscribes the three password
		/// handlers, so prompts raised during load, unprotect and protect reach the provider's
		/// events.
		/// </summary>
		public TElBuiltInCryptoKeyContainer(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FContainerFile = new TElBuiltInCryptoKeyContainerFile(CryptoProvider);
			FContainerFile.OnProtectionPasswordNeeded += HandleContainerFileProtPasswordNeeded;
			FContainerFile.OnUnprotectionPasswordNeeded += HandleContainerFileUnprotPasswordNeeded;
			FContainerFile.OnUnprotectionPasswordInvalid += HandleContainerFileUnprotPasswordInvalid;
			FObjectList = new SBLists.ArrayList();
			FNextAvailableHandle = 1;
		}
		
		/// <summary>
		/// Reset runs first so that all contexts are freed while FObjectList and FContainerFile
		/// still exist. After that the pooled lock is returned, and the owned file and list are
		/// freed before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.Reset();
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FLock);
			object obj = FContainerFile;
			SBUtils.__Global.FreeAndNil(ref obj);
			FContainerFile = null;
			obj = FObjectList;
			SBUtils.__Global.FreeAndNil(ref obj);
			FObjectList = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Builds a live key object for the stored key with this handle. The stored element is
		/// unprotected if needed, which can raise the password events. The key is created for the
		/// stored algorithm and imported according to its type. The key is recorded in the
		/// context's acquired list, which blocks removal and Update until ReleaseKey runs.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey AcquireKey(string Handle, SBCryptoProv.TElCPParameters AParams = null)
		{
			SBCryptoProv.TElCustomCryptoKey result = default(SBCryptoProv.TElCustomCryptoKey);
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			int i = 0;
			long hnd = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerFileKeyInfo kinfo = default(TElBuiltInCryptoKeyContainerFileKeyInfo);
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey ekey = default(TElBuiltInCryptoKeyContainerFileEncapsulatedKey);
			System.Byte[] tmpBuf = null;
			SBCryptoProv.TElCPParameters pars = default(SBCryptoProv.TElCPParameters);
			result = null;
			for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				if (((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FHandle == hnd)
				{
					// A handle that names a certificate or data object is rejected here, so
					// AcquireObject has to be used for those.
					if (!(((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FObject is TElBuiltInCryptoKeyContainerFileKeyInfo))
					{
						throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
					}
					kinfo = ((TElBuiltInCryptoKeyContainerFileKeyInfo)(((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FObject));
					ekey = ((TElBuiltInCryptoKeyContainerFileEncapsulatedKey)(kinfo.GetInnermostElement()));
					if (!ekey.IsUnprotected)
					{
						// After unprotecting, the chain is walked to its innermost element again,
						// because the plain key value lives at the bottom of the chain.
						FContainerFile.UnprotectElementChain(ekey);
						for (; ekey.InnerElement != null; ekey = ((TElBuiltInCryptoKeyContainerFileEncapsulatedKey)(ekey.InnerElement)))
						{
						}
					}
					if (!((ekey.KeyType == 1) || (ekey.KeyType == 2) || (ekey.KeyType == 3) || (ekey.KeyType == 4)))
					{
						throw new EElBuiltInCryptoProviderError(88146, "Unsupported key type");
					}
					result = FCryptoProvider.CreateKey(ekey.Algorithm, 0);
					try
					{
						((TElBuiltInCryptoKey)(result)).FHandle = hnd;
						((TElBuiltInCryptoKey)(result)).FKeyContainer = this;
						((TElBuiltInCryptoKey)(result)).FContext = (TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]);
						tmpBuf = ekey.FValue;
						pars = new SBCryptoProv.TElCPParameters();
						try
						{
							pars.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
							// Type 4 (symmetric) and type 2 (private) carry secret material and
							// are imported with ImportSecret; type 1 is public only. The standard
							// format flag matches the one used when the key was exported.
							if (ekey.KeyType == 4)
							{
								result.ImportSecret(tmpBuf, 0, ((tmpBuf) != null ? tmpBuf.Length : 0), pars);
							}
							else if(ekey.KeyType == 1)
							{
								result.ImportPublic(tmpBuf, 0, ((tmpBuf) != null ? tmpBuf.Length : 0), pars);
							}
							else if(ekey.KeyType == 2)
							{
								result.ImportSecret(tmpBuf, 0, ((tmpBuf) != null ? tmpBuf.Length : 0), pars);
							}
						}
						finally
						{
							object obj = pars;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
						((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FAcquiredObjects.Add(result);
					}
					catch (System.Exception)
					{
						// If any setup or import step fails, the half-built key is released
						// through the provider and the error is rethrown, so no stray key stays in
						// the acquired list.
						FCryptoProvider.ReleaseKey(ref result);
						throw;
					}
					break;
				}
			}
			if (result == null)
			{
				throw new EElBuiltInCryptoProviderError(88117, "No key with the provided handle found");
			}
			return result;
		}
		
		/// <summary>
		/// Unlinks a key obtained from AcquireKey: it leaves its context's acquired list, loses its
		/// container and context links, and is then released by the provider. A key from another
		/// container, or of another class, raises 88118.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			if (((Key is TElBuiltInCryptoKey) && (((TElBuiltInCryptoKey)(Key)).FKeyContainer == this)))
			{
				if (((TElBuiltInCryptoKey)(Key)).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext octx = (TElBuiltInCryptoKeyContainerObjectContext)(((TElBuiltInCryptoKey)(Key)).FContext);
					octx.FAcquiredObjects.Remove(Key);
					((TElBuiltInCryptoKey)(Key)).FKeyContainer = null;
					((TElBuiltInCryptoKey)(Key)).FContext = null;
					FCryptoProvider.ReleaseKey(ref Key);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			}
		}
		
		/// <summary>
		/// Dispatches by algorithm: symmetric keys keep their secret, while keys of public-key
		/// algorithms keep only their public part. Any other algorithm raises 88103.
		/// </summary>
		public override string AddKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
			{
				result = __self.AddSymmetricKey(Key, AParams);
			}
			else if(SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
			{
				result = __self.AddPublicKey(Key, AParams);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}
			return result;
		}
		
		public override void AddKeyPair(SBCryptoProv.TElCustomCryptoKey PubKey, SBCryptoProv.TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			__self.AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, AParams);
		}
		
		/// <summary>
		/// Only symmetric algorithms are generated here. Public-key algorithms must go through
		/// GenerateKeyPair, which returns two handles.
		/// </summary>
		public override string GenerateKey(int Algorithm, int Bits, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				result = __self.GenerateSymmetricKey(Algorithm, Bits, AParams);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}
			return result;
		}
		
		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				__self.GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, AParams);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			}
		}
		
		/// <summary>
		/// Removes the stored key that an acquired key object refers to, then frees its context and
		/// releases the key itself. The caller's own acquisition is allowed; any other live
		/// acquisition of the same entry raises 88147.
		/// </summary>
		public override void RemoveKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (((Key is TElBuiltInCryptoKey) && (((TElBuiltInCryptoKey)(Key)).FKeyContainer == this)))
			{
				if (((TElBuiltInCryptoKey)(Key)).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext octx = (TElBuiltInCryptoKeyContainerObjectContext)(((TElBuiltInCryptoKey)(Key)).FContext);
					if (!((octx.FAcquiredObjects.Count == 0) || ((octx.FAcquiredObjects.Count == 1) && ((object)octx.FAcquiredObjects[0] == (object)Key))))
					{
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					}
					int i = 0;
					int k = -1;
					for (int stop = FContainerFile.KeyCount - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
					{
						i = i_u2;
						if ((object)FContainerFile[i] == (object)octx.FObject)
						{
							k = i;
							break;
						}
					}
					// The file entry is found by reference. If it is not in the file, only the
					// context is dropped.
					if (k >= 0)
					{
						FContainerFile.RemoveKey(k);
					}
					FObjectList.Remove(octx);
					octx.FAcquiredObjects.Remove(Key);
					object obj = octx;
					SBUtils.__Global.FreeAndNil(ref obj);
					FCryptoProvider.ReleaseKey(ref Key);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			}
		}
		
		/// <summary>
		/// Handle-based removal is stricter than the overload above: any outstanding acquisition at
		/// all raises 88147, because no key object is passed in to account for.
		/// </summary>
		public override void RemoveKey(string Handle, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			int i = 0;
			int j = 0;
			long hnd = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext octx = default(TElBuiltInCryptoKeyContainerObjectContext);
			octx = null;
			for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				if (((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FHandle == hnd)
				{
					octx = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
					break;
				}
			}
			if (octx == null)
			{
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			}
			if (octx.FAcquiredObjects.Count > 0)
			{
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			}
			j = -1;
			for (int stop = FContainerFile.KeyCount - 1, i_u3 = 0; i_u3 <= stop; i_u3++)
			{
				i = i_u3;
				if ((object)FContainerFile[i] == (object)octx.FObject)
				{
					j = i;
					break;
				}
			}
			if (j >= 0)
			{
				FContainerFile.RemoveKey(j);
			}
			FObjectList.Remove(octx);
			object obj = octx;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		
		/// <summary>
		/// Lists all matching keys, starting at the first match with no limit.
		/// </summary>
		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, SBCryptoProv.TElCPParameters AParams = null)
		{
			int result = 0;
			result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, AParams);
			return result;
		}
		
		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters AParams = null)
		{
			int result = 0;
			TElBuiltInCryptoKeyContainer __self = this;
			result = __self.ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, KeyObjectConditionFunc, AParams);
			return result;
		}
		
		/// <summary>
		/// Removes every key it can. Errors from single removals are swallowed, so keys that are
		/// still acquired stay in place and the call does not fail.
		/// </summary>
		public override void ClearKeys()
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			SBStringList.TElStringList l = new SBStringList.TElStringList();
			try
			{
				ListKeys(l, "");
				for (int stop = l.Count - 1, i = 0; i <= stop; i++)
				{
					try
					{
						RemoveKey(l[i]);
					}
					catch (System.Exception) 
					{}
				}
			}
			finally
			{
				object obj = l;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		
		/// <summary>
		/// Returns a crypto object bound to a stored certificate or data object, unprotecting the
		/// element first if needed. A key handle is reported as not found, as is an unknown handle.
		/// The object is tracked in the context's acquired list until ReleaseObject runs.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject AcquireObject(string Handle, SBCryptoProv.TElCPParameters AParams = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = default(SBCryptoProv.TElCustomCryptoObject);
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			long hnd = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext octx = __self.GetObjectByHandle(hnd);
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject eobj = default(TElBuiltInCryptoKeyContainerFileEncapsulatedObject);
			if (octx != null)
			{
				if (!octx.IsKeyObject())
				{
					eobj = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(octx.FObject.GetInnermostElement()));
					if (!eobj.IsUnprotected)
					{
						FContainerFile.UnprotectElementChain(eobj);
						for (; eobj.InnerElement != null; eobj = ((TElBuiltInCryptoKeyContainerFileEncapsulatedObject)(eobj.InnerElement)))
						{
						}
					}
					result = FCryptoProvider.CreateObject(null);
					try
					{
						((TElBuiltInCryptoObject)(result)).FHandle = hnd;
						((TElBuiltInCryptoObject)(result)).FKeyContainer = this;
						((TElBuiltInCryptoObject)(result)).FContext = octx;
						octx.FAcquiredObjects.Add(result);
					}
					catch (System.Exception)
					{
						// On failure the partly set-up object is released through the provider
						// before the error is rethrown.
						FCryptoProvider.ReleaseObject(ref result);
						throw;
					}
				}
				else
				{
					throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
			}
			return result;
		}
		
		/// <summary>
		/// Unlinks an acquired object from this container and its context, sets its handle to 0,
		/// and releases it through the provider. Objects from elsewhere raise 88121.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			if (((Obj is TElBuiltInCryptoObject) && (((TElBuiltInCryptoObject)(Obj)).KeyContainer == this)))
			{
				((TElBuiltInCryptoObject)(Obj)).SetKeyContainer(null);
				((TElBuiltInCryptoKeyContainerObjectContext)(((TElBuiltInCryptoObject)(Obj)).FContext)).FAcquiredObjects.Remove(Obj);
				((TElBuiltInCryptoObject)(Obj)).FContext = null;
				((TElBuiltInCryptoObject)(Obj)).FHandle = 0;
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			}
		}
		
		/// <summary>
		/// Serializes the object into a memory stream, rewinds to position 0 so the whole content
		/// is read, and stores it under the object's own type through the stream overload.
		/// </summary>
		public override string AddObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			try
			{
				Obj.GetData(ms);
				ms.Position = 0;
				result = AddObject(Obj.ObjectType, ms, SBStreams.__Global.StreamSize(ms), AParams);
			}
			finally
			{
				object obj = ms;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			return result;
		}
		
		/// <summary>
		/// Adds an object of the given type with no data; empty content goes through the same type
		/// check as the other overloads.
		/// </summary>
		public override string AddObject(System.Byte[] ObjectType, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			result = AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, AParams);
			return result;
		}
		
		/// <summary>
		/// Single point where the object type is checked. Only certificates and data objects are
		/// accepted, and anything else raises 88123.
		/// </summary>
		public override string AddObject(System.Byte[] ObjectType, System.Byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
			{
				result = __self.CreateCertificateObject(Data, StartIndex, Size, AParams);
			}
			else if (SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
			{
				result = __self.CreateDataObject(Data, StartIndex, Size, AParams);
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88123, "Unsupported object type");
			}
			return result;
		}
		
		public override string AddObject(System.Byte[] ObjectType, System.IO.Stream Stream, long Count, SBCryptoProv.TElCPParameters AParams = null)
		{
			string result = "";
			TElBuiltInCryptoKeyContainer __self = this;
			System.Byte[] bytes = null;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			// A negative Count means read everything left in the stream; otherwise the count is
			// capped at what remains. Example: with 100 bytes remaining, Count 40 reads 40 bytes
			// and Count 500 reads 100.
			if (Count < 0)
			{
				Count = SBStreams.__Global.StreamBytesRemaining(Stream);
			}
			else
			{
				Count = SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(Stream), Count);
			}
			SBUtils.__Global.SetLength(ref bytes, (int)Count);
			try
			{
				SBStreams.__Global.StreamRead(Stream, bytes, 0, ((bytes) != null ? bytes.Length : 0));
				result = __self.AddObject(ObjectType, bytes, 0, ((bytes) != null ? bytes.Length : 0), AParams);
			}
			finally
			{
				// The buffer is released in finally, so the copy read from the stream does not
				// outlive the call.
				SBUtils.__Global.ReleaseArray(ref bytes);
			}
			return result;
		}
		
		/// <summary>
		/// Removes a stored certificate or data object by handle. Any live acquisition blocks it
		/// with 88147, and an unknown handle raises 88121.
		/// </summary>
		public override void RemoveObject(string Handle, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			int i = 0;
			int j = 0;
			long hnd = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0L);
			TElBuiltInCryptoKeyContainerObjectContext octx = default(TElBuiltInCryptoKeyContainerObjectContext);
			octx = null;
			for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				if (((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FHandle == hnd)
				{
					octx = ((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i]));
					break;
				}
			}
			if (octx == null)
			{
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			}
			if (octx.FAcquiredObjects.Count > 0)
			{
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			}
			j = -1;
			for (int stop = FContainerFile.ObjectCount - 1, i_u3 = 0; i_u3 <= stop; i_u3++)
			{
				i = i_u3;
				if ((object)FContainerFile.get_Objects(i) == (object)octx.FObject)
				{
					j = i;
					break;
				}
			}
			if (j >= 0)
			{
				FContainerFile.RemoveObject(j);
			}
			FObjectList.Remove(octx);
			object obj = octx;
			SBUtils.__Global.FreeAndNil(ref obj);
		}
		
		/// <summary>
		/// Object-based removal: the caller's own acquired instance is allowed, and it is released
		/// through the provider after the stored entry and its context are gone.
		/// </summary>
		public override void RemoveObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			if (((Obj is TElBuiltInCryptoObject) && (((TElBuiltInCryptoObject)(Obj)).FKeyContainer == this)))
			{
				if (((TElBuiltInCryptoObject)(Obj)).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext octx = (TElBuiltInCryptoKeyContainerObjectContext)(((TElBuiltInCryptoObject)(Obj)).FContext);
					if (!((octx.FAcquiredObjects.Count == 0) || ((octx.FAcquiredObjects.Count == 1) && ((object)octx.FAcquiredObjects[0] == (object)Obj))))
					{
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					}
					int i = 0;
					int k = -1;
					for (int stop = FContainerFile.ObjectCount - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
					{
						i = i_u2;
						if ((object)FContainerFile.get_Objects(i) == (object)octx.FObject)
						{
							k = i;
							break;
						}
					}
					if (k >= 0)
					{
						FContainerFile.RemoveObject(k);
					}
					FObjectList.Remove(octx);
					octx.FAcquiredObjects.Remove(Obj);
					object obj = octx;
					SBUtils.__Global.FreeAndNil(ref obj);
					FCryptoProvider.ReleaseObject(ref Obj);
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			}
		}
		
		public override int ListObjects(SBStringList.TElStringList HandleList, System.Byte[] ObjectType, string AssociatedWithHandle, SBCryptoProv.TElCPParameters AParams = null)
		{
			int result = 0;
			result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, AParams);
			return result;
		}
		
		public override int ListObjects(SBStringList.TElStringList HandleList, System.Byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters AParams = null)
		{
			int result = 0;
			TElBuiltInCryptoKeyContainer __self = this;
			result = __self.ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, NonKeyObjectConditionFunc, AParams);
			return result;
		}
		
		/// <summary>
		/// Like ClearKeys: errors from single removals are swallowed, so acquired objects stay in
		/// place.
		/// </summary>
		public override void ClearObjects()
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			SBStringList.TElStringList  l = new SBStringList.TElStringList();
			try
			{
				ListObjects(l, SBUtils.__Global.EmptyArray(), "");
				for (int stop = l.Count - 1, i = 0; i <= stop; i++)
				{
					try
					{
						RemoveObject(l[i]);
					}
					catch (System.Exception) 
					{}
				}
			}
			finally
			{
				object obj = l;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		
		public override SBCryptoProv.TElCustomCryptoKeyContainer Clone(SBCryptoProv.TElCPParameters AParams = null)
		{
			throw new EElBuiltInCryptoProviderError(88122, "Cannot clone this container");
		}
		
		/// <summary>
		/// Takes the shared lock for writing, but only on an open container. Each Lock call should
		/// be paired with Unlock.
		/// </summary>
		public override void Lock()
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			FLock.WaitToWrite();
		}
		
		/// <summary>
		/// The lock is released in finally, so it is freed even when CheckOpened throws for a
		/// closed container.
		/// </summary>
		public override void Unlock()
		{
			TElBuiltInCryptoKeyContainer __self = this;
			try
			{
				__self.CheckOpened();
			}
			finally
			{
				FLock.Done();
			}
		}
		
		/// <summary>
		/// Reloads the container from storage and drops in-memory changes. It refuses while any key
		/// or object is acquired, because Reset would free the contexts those instances point to.
		/// The ID and read-only flag are saved before Reset clears them, and restored afterwards.
		/// Handles are renumbered from 1, so handles from before the reload must be listed again.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			int i = 0;
			int res = 0;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			System.IO.Stream stm = null;
			__self.CheckOpened();
			for (int stop = FObjectList.Count - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				if (((TElBuiltInCryptoKeyContainerObjectContext)(FObjectList[i])).FAcquiredObjects.Count > 0)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88147, "There exist unreleased references to the object");
				}
			}
			string prevID = FContainerID;
			bool prevReadOnly = FReadOnly;
			if (((prevID) == null ? (0 == 0) : (prevID.Length == 0)))
			{
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");
			}
			adapter = FContainerFile.CurrentFSAdapter();
			if (adapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			__self.Reset();
			res = adapter.GetFileStream(prevID, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stm);
			if (res != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				__self.LoadContainerFromStream(stm);
				__self.UpdateObjectList(true);
			}
			finally
			{
				object obj = stm;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			FContainerID = prevID;
			FReadOnly = prevReadOnly;
			FOpened = true;
		}
		
		/// <summary>
		/// Writes the current in-memory container over its storage file under FContainerID. It is
		/// refused on read-only containers, and CheckOpened is not called here.
		/// </summary>
		public override void Commit(SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			int res = 0;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			System.IO.Stream stm = null;
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
			adapter = FContainerFile.CurrentFSAdapter();
			if (adapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			res = adapter.GetFileStream(FContainerID, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stm);
			if (res != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				__self.SaveContainerToStream(stm);
			}
			finally
			{
				object obj = stm;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
		}
		
		/// <summary>
		/// Turns an in-memory container into a stored one. The target name is read as UTF-8 from
		/// the container ID parameter in AParams. The container is saved under that name, and
		/// FContainerID is set only after a successful save, which makes IsPersistent true. Already
		/// persistent or read-only containers are refused, as is a missing parameter.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters AParams = null)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			int i = 0;
			string s = "";
			int res = 0;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			System.IO.Stream stm = null;
			if (__self.IsPersistent)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88149, "Container is persistent");
			}
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
			if (AParams == null)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			}
			i = AParams.IndexOf(SBCryptoProv.__Global.SB_CONTAINERPROP_ID);
			if (i < 0)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			}
			s = SBStrUtils.__Global.UTF8ToStr(AParams[i]);
			adapter = FContainerFile.CurrentFSAdapter();
			if (adapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			res = adapter.GetFileStream(s, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stm);
			if (res != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				__self.SaveContainerToStream(stm);
			}
			finally
			{
				object obj = stm;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			FContainerID = s;
		}
		
		/// <summary>
		/// The container ID is the only property supported, and it is returned as UTF-8 bytes. Any
		/// other property ID returns Default.
		/// </summary>
		public override System.Byte[] GetContainerProp(System.Byte[] PropID, System.Byte[] Default = null)
		{
			System.Byte[] result = null;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
			{
				result = SBStrUtils.__Global.StrToUTF8(FContainerID);
			}
			else
			{
				result = Default;
			}
			return result;
		}
		
		/// <summary>
		/// The container ID is read-only and raises 88091; any other property is ignored without
		/// error.
		/// </summary>
		public override void SetContainerProp(System.Byte[] PropID, System.Byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88091, "Cannot change read-only property");
			}
		}
		
		/// <summary>
		/// Looks for the attribute in the container's attribute blocks and returns the first match.
		/// Only blocks whose innermost element is already unprotected are searched. AProtected
		/// comes back true when a value is found and false otherwise, with Default returned in that
		/// case.
		/// </summary>
		public override System.Byte[] GetContainerAttribute(System.Byte[] AttrID, ref bool AProtected, System.Byte[] Default = null)
		{
			System.Byte[] result = null;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement element = default(TElBuiltInCryptoKeyContainerFileEncapsulatedElement);
			int i = 0;
			int j = 0;
			bool found = false;
			result = Default;
			AProtected = false;
			found = false;
			for (int stop = FContainerFile.AttributeCount - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				element = FContainerFile.get_Attributes(i).GetInnermostElement();
				if (((element != null) && element.IsUnprotected))
				{
					for (int stop2 = element.Attributes.Count - 1, j_u2 = 0; j_u2 <= stop2; j_u2++)
					{
						j = j_u2;
						if (SBBufferUtils.__Global.CompareContent(element.Attributes.get_OIDs(j), AttrID))
						{
							result = element.Attributes[j];
							AProtected = true;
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
			return result;
		}
		
		/// <summary>
		/// Overwrites the first unprotected match. If there is no match, the attribute is added to
		/// a newly created, default-protected block when none exist, or else to the innermost
		/// element of the first block.
		/// </summary>
		public override void SetContainerAttribute(System.Byte[] AttrID, System.Byte[] AttrValue, bool AProtected)
		{
			TElBuiltInCryptoKeyContainer __self = this;
			__self.CheckOpened();
			__self.CheckNotReadOnly();
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement element = default(TElBuiltInCryptoKeyContainerFileEncapsulatedElement);
			int i = 0;
			int j = 0;
			int k = 0;
			bool found = false;
			found = false;
			for (int stop = FContainerFile.AttributeCount - 1, i_u2 = 0; i_u2 <= stop; i_u2++)
			{
				i = i_u2;
				element = FContainerFile.get_Attributes(i).GetInnermostElement();
				if (((element != null) && element.IsUnprotected))
				{
					for (int stop2 = element.Attributes.Count - 1, j_u2 = 0; j_u2 <= stop2; j_u2++)
					{
						j = j_u2;
						if (SBBufferUtils.__Global.CompareContent(element.Attributes.get_OIDs(j), AttrID))
						{
							element.Attributes[j] = AttrValue;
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
				if (FContainerFile.AttributeCount == 0)
				{
					k = FContainerFile.AddAttribute();
					FContainerFile.get_Attributes(k).EncapsulatedAttribute.Attributes.Add(AttrID, AttrValue, 0);
					FContainerFile.get_Attributes(k).EncapsulatedAttribute.AddDefaultProtection();
				}
				else
				{
					element = FContainerFile.get_Attributes(0).GetInnermostElement();
					element.Attributes.Add(AttrID, AttrValue, 0);
				}
			}
		}
		
		/// <summary>
		/// Passes straight through to the container file's adapter, which every storage operation
		/// here uses.
		/// </summary>
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				TElBuiltInCryptoKeyContainer __self = this;
				return __self.GetFileSystemAdapter();
			}
			set
			{
				TElBuiltInCryptoKeyContainer __self = this;
				__self.SetFileSystemAdapter(value);
			}
		}
		
		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return TElBuiltInCryptoKeyContainer.MetaClass.Instance;
		}
		
		/// <summary>
		/// Metaclass singleton through which the provider framework can create this container type
		/// without knowing the class at compile time.
		/// </summary>
		public new class MetaClass : SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass
		{
			public static readonly TElBuiltInCryptoKeyContainer.MetaClass Instance;
			
			protected internal MetaClass() : base()
			{}
			
			static MetaClass()
			{
				Instance = new TElBuiltInCryptoKeyContainer.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElBuiltInCryptoKeyContainer);
			}
			
			/// <summary>
			/// Builds a fresh, unopened container for the given provider; CreateNew or Open must
			/// follow before use.
			/// </summary>
			public override System.Object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInCryptoKeyContainer(CryptoProvider);
			}
		}
    }
}
