/*
 * Presents the Windows certificate stores through the generic certificate-storage interface, using
 * CryptoAPI calls from SBWinCrypt. Open reads every configured store and keeps a duplicated
 * context for each certificate, together with the index of the store it came from. GetCertificates
 * turns those contexts into certificate objects only when they are first asked for. Add, Remove
 * and store creation change the stores themselves, and Add then reopens so the cached lists match
 * the stores again. The lists, the open handles and the rebuild-chains flag are shared by all
 * methods, and the reads and rewrites of them go through FSharedResource. The MetaClass singleton
 * supplies the access-flag and provider lookups that the instance code calls through GetMetaClass.
 */
using System;

using System.Runtime.InteropServices;
using SBWinCrypt;
using SBWinCertStorage;


#pragma warning disable CS3021, IDE1006

namespace SBWinCertStorage
{
	/// <summary>
	/// Certificate storage backed by system, physical, registry, LDAP or in-memory Windows stores.
	/// Its cache is made of three parallel lists: FList holds the certificate objects, FCtxList the
	/// native contexts and FStoreIndexes the store indexes. After Open all three hold one entry per
	/// certificate, so the same index refers to the same certificate in each.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElWinCertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		/// <summary>
		/// Names of the stores to open. For stSystem these are system store names, for stRegistry a
		/// registry path and for stLDAP an LDAP store name. Changing the list triggers a reopen
		/// through the OnChange handler set in the constructor.
		/// </summary>
		internal SBStringList.TElStringList FStores;
		
		/// <summary>
		/// Physical store names. For stSystem, when this list is not empty, each system store is
		/// combined with each entry here as "System\Physical", and those combined stores are opened
		/// instead.
		/// </summary>
		internal SBStringList.TElStringList FPhysicalStores;
		
		/// <summary>
		/// Kind of backing store. It decides which branch Open and InternalAdd take.
		/// </summary>
		internal TSBStorageType FStorageType;
		
		/// <summary>
		/// Location of the stores. It is mapped to CertOpenStore flags by AccessRightsFor, and five
		/// of its values also add the value 32 to the key-container flags used by the key methods.
		/// </summary>
		internal TSBStorageAccessType FAccessType;
		
		internal TSBStorageProviderType FProvider;
		
		internal bool FReadOnly;
		
		internal bool FAllowDuplicates;
		
		/// <summary>
		/// Duplicated CERT_CONTEXT handles, one per cached certificate, kept in the same order as
		/// FList. Each one is freed by ClearInfo, by Remove or by the memory-store branch of Open.
		/// </summary>
		internal SBLists.ArrayList FCtxList;
		
		/// <summary>
		/// Store index for each entry in FCtxList. It is either a position in FStores or a position
		/// in the flattened list of system and physical store pairs, and GetCertificates uses it to
		/// rebuild StorageName.
		/// </summary>
		internal SBLists.ArrayList FStoreIndexes;
		
		/// <summary>
		/// Handles of the stores currently open, one per opened name. A slot is zero when its store
		/// failed to open. For stMemory the array has exactly one element, and that element keeps
		/// the memory store alive between calls to Open.
		/// </summary>
		internal IntPtr[] FSystemStoresCtx;
		
		/// <summary>
		/// When set, InternalAdd falls back to CertOpenSystemStore for a system store that could
		/// not be opened with the access-type flags.
		/// </summary>
		internal bool FTryCurrentUser;
		
		/// <summary>
		/// Optional crypto provider given to every certificate this storage creates. When it is
		/// null the shared Win32 provider is used.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

        /// <summary>
        /// Returns the provider assigned to certificates made by CertContextToSBB and
        /// GetCertificates. The configured FCryptoProvider wins; without it, the global Win32
        /// crypto provider is returned.
        /// </summary>
        internal SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider result = default;
			if (FCryptoProvider != null)
			{
				result = FCryptoProvider;
			}
			else
			{
				result = SBCryptoProvWin32.__Global.Win32CryptoProvider();
			}
			return result;
		}

		/// <summary>
		/// These three static helpers go straight to the MetaClass singleton. Instance methods
		/// instead call the same lookups through GetMetaClass(), so a derived metaclass can
		/// override them.
		/// </summary>
		internal static uint SetupAccessRights(TSBStorageAccessType Access)
		{
			return AccessRightsFor(TElWinCertStorage.MetaClass.Instance, Access);
		}

		internal static string GetProviderString(TSBStorageProviderType Prov)
		{
			return ProviderNameFor(TElWinCertStorage.MetaClass.Instance, Prov);
		}

		internal static uint GetProviderType(TSBStorageProviderType Prov, int Alg)
		{
			return ProviderTypeFor(TElWinCertStorage.MetaClass.Instance, Prov, Alg);
		}

		/// <summary>
		/// Copies the contents into the existing list instead of replacing it, so the OnChange
		/// handler stays attached and the copy triggers a reopen.
		/// </summary>
		internal void SetPhysicalStores(SBStringList.TElStringList Value)
		{
			FPhysicalStores.Assign(Value);
		}

		internal void SetStores(SBStringList.TElStringList Value)
		{
			FStores.Assign(Value);
		}

        /// <summary>
        /// Switching to stMemory first drops every cached certificate and store handle. The storage
        /// is reopened when store names are configured or when the new type is memory, because a
        /// memory store needs no names. Setting the same type again does nothing.
        /// </summary>
        internal void SetStorageType(TSBStorageType Value)
		{
			if (FStorageType != Value)
			{
				FStorageType = Value;
				if (FStorageType == TSBStorageType.stMemory)
				{
					ClearInfo();
				}
				if (FStores.Count > 0 || FStorageType == TSBStorageType.stMemory)
				{
					HandleStoresChange(null);
				}
			}
		}

        /// <summary>
        /// A new access type changes the flags passed to CertOpenStore, so the stores are reopened,
        /// but only when there are store names to open.
        /// </summary>
        internal void SetAccessType(TSBStorageAccessType Value)
		{
			if (FAccessType != Value)
			{
				FAccessType = Value;
				if (FStores.Count > 0)
				{
					HandleStoresChange(null);
				}
			}
		}

		/// <summary>
		/// Rebuilds the cache from the configured stores. For non-memory types, existing handles
		/// and certificates are released first. Each store that opens has its certificates
		/// enumerated, and each certificate's context is duplicated into FCtxList with its store
		/// index. FList is then padded with nulls, so the certificate objects are built later on
		/// demand. An exception is thrown only when no store at all could be opened; a partial
		/// failure is reported only through the error code kept for that case.
		/// </summary>
		protected internal void Open()
		{
			IntPtr StoreHandle = default;
			IntPtr CertHandle = default;
			IntPtr CertDup = default;
			IntPtr Store = default;
			int I = 0;
			int J = default;
			SBStringList.TElStringList PhysStore = default;
			uint dwFlags = default;
			bool AbsentStore = default;
			uint err = default;
			// The memory store is not cleared here, because ClearInfo would close the single
			// memory-store handle and lose its contents. Its branch below frees only the cached
			// objects.
			if (FStorageType != TSBStorageType.stMemory)
			{
				ClearInfo();
			}
			// With no store names and no memory store, the cache stays empty and no error is
			// raised.
			if (FStores.Count == 0 && !(FStorageType == TSBStorageType.stMemory))
			{
				return;
			}
			
			// Location flags for the chosen access type. With FReadOnly set, the flag 0x8000 is
			// added as well.
			dwFlags = ((TElWinCertStorage.MetaClass)GetMetaClass()).SetupAccessRights(FAccessType);
			if (FReadOnly)
			{
				dwFlags |= 0x8000u;
			}
			
			// AbsentStore stays true unless at least one store handle opens. err keeps the last
			// Win32 error, which goes into the exception message.
			AbsentStore = true;
			
			err = 0;
			StoreHandle = System.IntPtr.Zero;
			// Holds the write lock for the whole rebuild, so readers in GetCertificates never see
			// the three lists with different lengths.
			FSharedResource.WaitToWrite();
			try
			{
				CertHandle = System.IntPtr.Zero;
				if (FStorageType == TSBStorageType.stMemory)
				{
					// On the first Open of a memory storage, a fresh memory store is created and
					// kept as the only element of FSystemStoresCtx. Later calls reuse that handle
					// and only rebuild the cached lists from it.
					if ((FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0) != 1)
					{
						StoreHandle = SBWinCrypt.__Global.CertOpenStore("Memory", 0u, 0, 0u, 0);
						if (StoreHandle != System.IntPtr.Zero)
						{
							SBUtils.__Global.SetLength(ref FSystemStoresCtx, 1);
							FSystemStoresCtx[0] = StoreHandle;
							AbsentStore = false;
						}
						else
						{
							err = (uint) Marshal.GetLastWin32Error();
						}
					}
					else
					{
						StoreHandle = FSystemStoresCtx[0];
						if (StoreHandle != System.IntPtr.Zero)
						{
							AbsentStore = false;
							// Releases the previous certificate objects and contexts without
							// closing the memory store, then clears all three lists so they can be
							// filled again below.
							for (J = 0; J <= FList.Count - 1; J++)
							{
								if (FList[J] != null)
								{
									(FList[J] as SBX509.TElX509Certificate).Free();
								}
								if (FCtxList[J] != null)
								{
									SBWinCrypt.__Global.CertFreeCertificateContext((IntPtr) FCtxList[J]);
								}
							}
							FList.Clear();
							FCtxList.Clear();
							FStoreIndexes.Clear();
							CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, System.IntPtr.Zero);
							while (CertHandle != System.IntPtr.Zero)
							{
								CertDup = SBWinCrypt.__Global.CertDuplicateCertificateContext(CertHandle);
								FCtxList.Add(CertDup);
								FStoreIndexes.Add(I);
								CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, CertHandle);
							}
						}
						else
						{
							err = (uint) Marshal.GetLastWin32Error();
						}
					}
				}
				else
				{
					// Registry and LDAP stores ignore the physical store list. System stores use
					// the per-name path only when no physical stores are configured.
					if (FPhysicalStores.Count == 0 || FStorageType == TSBStorageType.stRegistry || FStorageType == TSBStorageType.stLDAP)
					{
						SBUtils.__Global.SetLength(ref FSystemStoresCtx, (FStores.Count));
						for (I = 0; I <= FStores.Count - 1; I++)
						{
							if (FStorageType == TSBStorageType.stSystem)
							{
								// CertOpenStore takes the store name as a pointer to a UTF-16
								// string. The unmanaged copy is freed in finally whether or not
								// the open succeeds.
								Store = Marshal.StringToCoTaskMemUni(FStores[I]);
								try
								{
									StoreHandle = SBWinCrypt.__Global.CertOpenStore("System", 1u, 0, dwFlags, Store);
								}
								catch (Exception E)
								{
									// DefaultExceptionHandler decides whether the exception is
									// rethrown. When it is not, the store is treated as not
									// opened.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
									{
										throw;
									}
									StoreHandle = System.IntPtr.Zero;
								}
								finally
								{
									Marshal.FreeCoTaskMem(Store);
								}
							}
							else if (FStorageType == TSBStorageType.stRegistry)
							{
								StoreHandle = this.OpenRegistryStore(FStores[I], dwFlags);
							}
							else if (FStorageType == TSBStorageType.stLDAP)
							{
								StoreHandle = this.OpenLDAPStore(FStores[I], dwFlags);
							}
							else
							{
								StoreHandle = System.IntPtr.Zero;
							}
							FSystemStoresCtx[I] = StoreHandle;
							
							if (StoreHandle != System.IntPtr.Zero)
							{
								AbsentStore = false;
								CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, System.IntPtr.Zero);
								while (CertHandle != System.IntPtr.Zero)
								{
									CertDup = SBWinCrypt.__Global.CertDuplicateCertificateContext(CertHandle);
									FCtxList.Add(CertDup);
									FStoreIndexes.Add(I);
									CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, CertHandle);
								}
							}
							else
							{
								err = (uint) Marshal.GetLastWin32Error();
							}
						}
					}
					else
					{
						// One handle slot for each system and physical pair. Example: with 2
						// system stores and 3 physical stores, 6 handles are made. The pairs are
						// listed with the system store as the outer loop, and GetCertificates
						// depends on that same order.
						SBUtils.__Global.SetLength(ref FSystemStoresCtx, FStores.Count * FPhysicalStores.Count);
						
						PhysStore = new SBStringList.TElStringList();
						
						for (I = 0; I <= FStores.Count - 1; I++)
						{
							for (J = 0; J <= FPhysicalStores.Count - 1; J++)
							{
								// The physical store name is built as "System\Physical", for
								// example "MY\Registry" from system store "MY" and physical store
								// "Registry".
								PhysStore.Add(FStores[I] + "\\" + FPhysicalStores[J]);
							}
						}
						for (I = 0; I <= PhysStore.Count - 1; I++)
						{
							Store = Marshal.StringToCoTaskMemUni(PhysStore[I]);
							try
							{
								StoreHandle = SBWinCrypt.__Global.CertOpenStore("Physical", 1u, 0, dwFlags, Store);
								FSystemStoresCtx[I] = StoreHandle;
								
								if (StoreHandle != System.IntPtr.Zero)
								{
									AbsentStore = false;
									CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, System.IntPtr.Zero);
									while (CertHandle != System.IntPtr.Zero)
									{
										CertDup = SBWinCrypt.__Global.CertDuplicateCertificateContext(CertHandle);
										FCtxList.Add(CertDup);
										// Here the store index is the position in the flattened
										// pair list, not a position in FStores.
										FStoreIndexes.Add(I);
										CertHandle = SBWinCrypt.__Global.CertEnumCertificatesInStore(StoreHandle, CertHandle);
									}
								}
								else
								{
									err = (uint) Marshal.GetLastWin32Error();
								}
							}
							finally
							{
								Marshal.FreeCoTaskMem(Store);
							}
						}
					}
				}
				// The enumeration loops end only when the handle is zero, so this usually does
				// nothing. It releases a context only if enumeration ended early.
				if (CertHandle != System.IntPtr.Zero)
				{
					SBWinCrypt.__Global.CertFreeCertificateContext(CertHandle);
				}
				// Null entries mark certificates whose objects are not yet built. GetCertificates
				// fills them the first time each index is read.
				while (FList.Count < FCtxList.Count)
				{
					FList.Add(null);
				}
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
			// The error is raised after the lock is released, so a failed open does not leave the
			// storage locked.
			if (AbsentStore)
			{
				throw new SBCustomCertStorage.EElCertStorageError(20502, (int) err, "Failed to open storage: CryptoAPI error " + SBStrUtils.__Global.IntToStr((long) err));
			}
		}

		/// <summary>
		/// Opens a certificate store kept under a registry key. The name must contain one of the
		/// five root key names, and the text after that name plus one separator character is used
		/// as the subkey path. Example: for "HKEY_LOCAL_MACHINE\Software\X" the subkey is
		/// "Software\X". Zero is returned when no root key name matches or the key cannot be
		/// opened.
		/// </summary>
		protected internal IntPtr OpenRegistryStore(string Name, uint UserRights)
		{
			uint hKey = default;
			int I = default;
			int P = -1;
			string PName = default;
			string[] RegStrings = new string[]{"HKEY_CLASSES_ROOT", "HKEY_CURRENT_CONFIG", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS"};
			uint[] RegConsts = new uint[]{0x80000000u, 0x80000005u, 0x80000001u, 0x80000002u, 0x80000003u};
			hKey = 0;
			P = -1;
			IntPtr result = System.IntPtr.Zero;
			// The first root key name found anywhere in Name wins, in the order of RegStrings.
			// Substring uses the length of that name, so the root key name is expected at the
			// start.
			for (I = 0; I <= 4; I++)
			{
				if (SBStrUtils.__Global.StringIndexOf(Name, RegStrings[I]) >= 0)
				{
					P = I;
					PName = SBStrUtils.__Global.StringSubstring(Name, 1 + RegStrings[I].Length);
					break;
				}
			}
			if (P == -1)
			{
				return result;
			}
			
			if (SBWinCrypt.__Global.RegOpenKeyEx(RegConsts[P], PName, 0u, 0x20019u, ref hKey) != 0)
			{
				return result;
			}
			
			try
			{
				// The opened registry key handle is passed to CertOpenStore as the store
				// parameter, with 0x4000 added to the caller's flags. The key is closed right
				// after this call.
				result = SBWinCrypt.__Global.CertOpenStore2(new System.IntPtr(4), 65537u, 0, UserRights | 0x4000u, new System.IntPtr((int) hKey));
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				result = System.IntPtr.Zero;
			}
			SBWinCrypt.__Global.RegCloseKey(hKey);
			
			return result;
		}

		/// <summary>
		/// Opens an LDAP store from a UTF-16 copy of Name, adding 0x4000 to the caller's flags.
		/// Zero is returned when the open fails. The unmanaged string is always freed.
		/// </summary>
		protected internal IntPtr OpenLDAPStore(string Name, uint UserRights)
		{
			IntPtr StoreName = default;
			try
			{
				StoreName = Marshal.StringToCoTaskMemUni(Name);
				return SBWinCrypt.__Global.CertOpenStore("Ldap", 65537u, 0, UserRights | 0x4000u, StoreName);
			}
			finally
			{
				Marshal.FreeCoTaskMem(StoreName);
			}
		}

		/// <summary>
		/// Frees every cached certificate object and context, closes every open store handle and
		/// empties all three lists under the write lock. Afterwards FSystemStoresCtx is an empty
		/// array, not null, and chains are marked for rebuilding.
		/// </summary>
		protected internal void ClearInfo()
		{
			int I = default;
			FSharedResource.WaitToWrite();
			try
			{
				// FList and FCtxList are walked with the same index, which relies on both lists
				// having the same length.
				for (I = 0; I <= FList.Count - 1; I++)
				{
					if (FList[I] != null)
					{
						(FList[I] as SBX509.TElX509Certificate).Free();
					}
					if (FCtxList[I] != null)
					{
						SBWinCrypt.__Global.CertFreeCertificateContext((IntPtr) FCtxList[I]);
					}
				}
				for (I = 0; I <= (FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0) - 1; I++)
				{
					SBWinCrypt.__Global.CertCloseStore(FSystemStoresCtx[I], 0u);
				}
				FSystemStoresCtx = new IntPtr[0];
				FList.Clear();
				FCtxList.Clear();
				FStoreIndexes.Clear();
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

        /// <summary>
        /// Handler for the OnChange events of both store lists, also called directly by setters and
        /// InternalAdd. Any change to either list reopens every store.
        /// </summary>
        protected internal void HandleStoresChange(object Sender)
		{
			Open();
		}

		/// <summary>
		/// Exports the key Key as a blob of type 7 and turns it into the library's key format with
		/// ParseMSKeyBlob, then loads the result into Cert. The first CryptExportKey call only
		/// reports the needed size. ParseMSKeyBlob is also called twice: first with an empty buffer
		/// to learn the length L, then to fill a buffer of that length. Returns false for a null
		/// Cert, a failed export or a non-zero parse result.
		/// </summary>
		protected internal bool LoadPrivateKey(SBX509.TElX509Certificate Cert, int Key)
		{
			uint dwLen = default;
			IntPtr PrivKey = default;
			byte[] AKey = null;
			byte[] ARet = null;
			int L = default;
			int K = default;
			int I = default;

			bool result = true;
			if (Cert == null)
			{
				result = false;
				return result;
			}
			
			dwLen = 0;
			SBWinCrypt.__Global.CryptExportKey(Key, 0, 7u, 0u, System.IntPtr.Zero, ref dwLen);
			PrivKey = Marshal.AllocCoTaskMem((int)dwLen);
			try
			{
				if (SBWinCrypt.__Global.CryptExportKey(Key, 0, 7u, 0u, PrivKey, ref dwLen) != 0)
				{
					L = 0;
					SBUtils.__Global.SetLength(ref AKey, (int)dwLen);
					Marshal.Copy(PrivKey, AKey, 0, (int)dwLen);
					ARet = null;
					SBMSKeyBlob.__Global.ParseMSKeyBlob(AKey, ref ARet, ref L, out K);
					SBUtils.__Global.SetLength(ref ARet, L);
					I = SBMSKeyBlob.__Global.ParseMSKeyBlob(AKey, ref ARet, ref L, out K);
					if (I == 0)
					{
						Cert.LoadKeyFromBuffer(ARet);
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
			finally
			{
				Marshal.FreeCoTaskMem(PrivKey);
			}
			return result;
		}

		/// <summary>
		/// Puts the certificate's private key into a key container under a new GUID name, then
		/// links the certificate context Context to that container by setting property 2. EC keys
		/// go through the Win32 provider's CNG import. RSA, DSA and GOST keys are written as a key
		/// blob and imported into a newly acquired CryptoAPI context. Any other algorithm throws.
		/// Exportable and Protected become the import flags.
		/// </summary>
		protected internal void SetPrivateKeyForCertificate(IntPtr Context, SBX509.TElX509Certificate Cert, bool Exportable = true, bool Protected = true)
		{
			IntPtr hCryptProv = default;
			IntPtr KeyBlob = default;
			unchecked
			{
				IntPtr hKey = default;
				IntPtr hHash = default;
				GCHandle hHandle = default;
				uint dwLen = default;
				SBWinCrypt._CRYPT_KEY_PROV_INFO cpi = null;
				int keyFlags = default;
				uint keyAlgo = default;
				string provider = default;
				byte[] password = null;
				byte[] pb = null;
				byte[] data20 = null;
				int nBits = default;
				int nLen = default;
				uint keySpec = 0;
				byte[] privKey = null;
				byte[] pubBlob = null;
				byte[] DH = null;
				uint dwProvType = 0;
				uint dwProvParam = default;
				IntPtr pUnmanaged = default;
				uint cryptoFlags = 0;
				string container = default;
				hCryptProv = IntPtr.Zero;
				KeyBlob = IntPtr.Zero;
				hKey = IntPtr.Zero;
				hHash = IntPtr.Zero;
				provider = "";
				container = "";
				keyAlgo = 0;
				keyFlags = 0;
				dwProvType = 0;
				cryptoFlags = 0;
				SBUtils.__Global.SetLength(ref data20, 0);
				SBUtils.__Global.SetLength(ref password, 0);
				hCryptProv = IntPtr.Zero;
				// Each call gets its own new container name, so a repeated import makes a new
				// container instead of reusing an old one.
				container = SBUtils.__Global.GenerateGUID();
				if (Cert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
				{
					// For EC keys nLen holds the curve identifier looked up from the OID, and it
					// is passed to ImportCNGKey.
					nLen = SBECCommon.__Global.GetCurveByOID((Cert.PublicKeyAlgorithmIdentifier as SBAlgorithmIdentifier.TElECAlgorithmIdentifier).Curve);
					if (Cert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElECAlgorithmIdentifier)
					{
						// The usual two-call pattern: a zero-length buffer returns the needed size
						// in nBits, then a buffer of that size is filled. A size of zero means the
						// certificate has no retrievable private key.
						nBits = 0;
						SBUtils.__Global.SetLength(ref privKey, nBits);
						Cert.SaveKeyValueToBuffer(ref privKey, ref nBits);
						if (nBits == 0)
						{
							throw new SBCustomCertStorage.EElCertStorageError(20500, "Failed to retrieve certificate private key");
						}
						
						SBUtils.__Global.SetLength(ref privKey, nBits);
						Cert.SaveKeyValueToBuffer(ref privKey, ref nBits);
						SBUtils.__Global.SetLength(ref privKey, nBits);
					}
					else
					{
						nBits = 0;
						SBUtils.__Global.SetLength(ref privKey, nBits);
						Cert.SaveKeyToBuffer(ref privKey, ref nBits);
						if (nBits == 0)
						{
							throw new SBCustomCertStorage.EElCertStorageError(20500, "Failed to retrieve certificate private key");
						}
						
						SBUtils.__Global.SetLength(ref privKey, nBits);
						Cert.SaveKeyToBuffer(ref privKey, ref nBits);
						SBUtils.__Global.SetLength(ref privKey, nBits);
					}
					
					
					Cert.GetPublicKeyBlob(out pubBlob);
					
					provider = "";
					
					// tmpBool is true for the five access types that use the machine-wide key
					// location. For those, cryptoFlags is set to 32 and the value is also passed
					// to the CNG import.
					bool tmpBool = false;
					switch (FAccessType)
					{
						case TSBStorageAccessType.atLocalMachine:
						case TSBStorageAccessType.atLocalMachineEnterprise:
						case TSBStorageAccessType.atLocalMachineGroupPolicy:
						case TSBStorageAccessType.atServices:
						case TSBStorageAccessType.atUsers:
							tmpBool = true;
							break;
					}
					if (tmpBool)
					{
						cryptoFlags = 32;
					}
					// ImportCNGKey fills container and provider by reference and returns zero on
					// success. Any other return value is treated as an error code and shown in hex
					// in the exception.
					keyAlgo = (uint) SBCryptoProvWin32.TElWin32CryptoProvider.MetaClass.Instance.ImportCNGKey(29702, nLen, pubBlob, privKey, ref container, ref provider, Protected, Exportable, true, tmpBool);
					if (keyAlgo != 0)
					{
						throw new SBCustomCertStorage.EElCertStorageError(20503, "Failed to import a ECDSA key: 0x" + SBUtils.__Global.IntToHex((int)keyAlgo, 8));
					}
				}
				else if (Cert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier || Cert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier || Cert.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElGOST3410AlgorithmIdentifier)
				{
					nBits = 0;
					SBUtils.__Global.SetLength(ref privKey, nBits);
					Cert.SaveKeyToBuffer(ref privKey, ref nBits);
					if (nBits == 0)
					{
						throw new SBCustomCertStorage.EElCertStorageError(20500, "Failed to retrieve certificate private key");
					}
					SBUtils.__Global.SetLength(ref privKey, nBits);
					Cert.SaveKeyToBuffer(ref privKey, ref nBits);
					
					SBUtils.__Global.SetLength(ref privKey, nBits);
					// Algorithms 23 and 24 always use their own fixed provider names and types,
					// whatever FProvider says. Every other algorithm takes the name and type
					// configured through FProvider.
					if (Cert.PublicKeyAlgorithm == 23)
					{
						provider = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
						dwProvType = 71;
					}
					else if (Cert.PublicKeyAlgorithm == 24)
					{
						provider = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
						dwProvType = 75;
					}
					else
					{
						provider = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderString(FProvider);
						dwProvType = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderType(FProvider, Cert.PublicKeyAlgorithm);
					}
					
					// An empty provider name becomes null so CryptAcquireContext picks the default
					// provider for dwProvType.
					if (string.IsNullOrEmpty(provider))
					{
						provider = null;
					}
					
					switch (FAccessType)
					{
						case TSBStorageAccessType.atLocalMachine:
						case TSBStorageAccessType.atLocalMachineEnterprise:
						case TSBStorageAccessType.atLocalMachineGroupPolicy:
						case TSBStorageAccessType.atServices:
						case TSBStorageAccessType.atUsers:
							cryptoFlags = 32;
							break;
						default:
							cryptoFlags = 0;
							break;
					}
					
					// The flag 8 is added to acquire a new context under the GUID container name.
					// A failure throws with the Win32 error code.
					if (SBWinCrypt.__Global.CryptAcquireContext(ref hCryptProv, container, provider, dwProvType, 8u | cryptoFlags) == 0)
					{
						uint loc_err = (uint) Marshal.GetLastWin32Error();
						throw new SBCustomCertStorage.EElCertStorageError(20503, (int)loc_err, "Win32 error " + loc_err);
					}
					
					nBits = 0;
					SBUtils.__Global.SetLength(ref DH, 0);
					// WriteMSKeyBlobEx is first called with an empty buffer to learn the blob size
					// in nBits. The second call fills the buffer, and its false result means the
					// key could not be encoded.
					SBMSKeyBlob.__Global.WriteMSKeyBlobEx(privKey, ref DH, ref nBits, Cert.PublicKeyAlgorithmIdentifier);
					SBUtils.__Global.SetLength(ref DH, (nBits));
					if (!SBMSKeyBlob.__Global.WriteMSKeyBlobEx(privKey, ref DH, ref nBits, Cert.PublicKeyAlgorithmIdentifier))
					{
						throw new SBCustomCertStorage.EElCertStorageError(20495, "Invalid private key");
					}
					
					
					// Bit 1 is set when the key should be exportable and bit 2 when it should be
					// protected. Both bits are passed as the CryptImportKey flags.
					keyFlags = 0;
					if (Exportable)
					{
						keyFlags |= 1;
					}
					if (Protected)
					{
						keyFlags |= 2;
					}
					
					SBUtils.__Global.SetLength(ref DH, nBits);
					// For algorithms 23 and 24, the blob is imported under a key derived from a
					// hash of a fixed byte string. A key parameter is set on that derived key
					// first, and the derived key's handle is passed to CryptImportKey. The hash
					// and the derived key are destroyed afterwards, on both the success and the
					// failure path.
					if (Cert.PublicKeyAlgorithm == 23 || Cert.PublicKeyAlgorithm == 24)
					{
						SBWinCrypt.__Global.CryptCreateHash(hCryptProv, 32798u, 0, 0u, ref hHash);
						
						password = SBUtils.__Global.BytesOfString("password");
						hHandle = GCHandle.Alloc(password, GCHandleType.Pinned);
						try
						{
							SBWinCrypt.__Global.CryptHashData(hHash, Marshal.UnsafeAddrOfPinnedArrayElement(password as Array, 0), (uint) (password != null ? password.Length : 0), 0u);
						}
						finally
						{
							hHandle.Free();
						}
						
						SBWinCrypt.__Global.CryptDeriveKey(hCryptProv, 26142u, hHash, 1u, ref hKey);
						
						// The value 26143 (hex 661F) is written in little-endian order, giving the
						// bytes 1F 66 00 00, and passed as the key parameter below.
						dwLen = 26143u;
						SBUtils.__Global.SetLength(ref data20, 4);
						data20[0] = (byte)(dwLen & 0xFF);
						data20[1] = (byte)((dwLen >> 8) & 0xFF);
						data20[2] = (byte)((dwLen >> 16) & 0xFF);
						data20[3] = (byte)(dwLen >> 24);
						hHandle = GCHandle.Alloc(data20, GCHandleType.Pinned);
						try
						{
							SBWinCrypt.__Global.CryptSetKeyParam(hKey, 7u, Marshal.UnsafeAddrOfPinnedArrayElement(data20 as Array, 0), 0u);
						}
						finally
						{
							hHandle.Free();
						}
						
						hHandle = GCHandle.Alloc(DH, GCHandleType.Pinned);
						dwLen = SBWinCrypt.__Global.CryptImportKey(hCryptProv, Marshal.UnsafeAddrOfPinnedArrayElement(DH as Array, 0), (uint) (DH != null ? DH.Length : 0), 0, (uint) keyFlags, ref KeyBlob);
						hHandle.Free();
						if (dwLen == 0)
						{
							uint loc_err = (uint) Marshal.GetLastWin32Error();
							SBWinCrypt.__Global.CryptDestroyHash(hHash);
							SBWinCrypt.__Global.CryptDestroyKey(hKey);
							SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
							throw new SBCustomCertStorage.EElCertStorageError(20503, (int)loc_err, "Win32 error " + loc_err);
						}
						
						SBWinCrypt.__Global.CryptDestroyHash(hHash);
						SBWinCrypt.__Global.CryptDestroyKey(hKey);
					}
					else
					{
						hHandle = GCHandle.Alloc(DH, GCHandleType.Pinned);
						dwLen = SBWinCrypt.__Global.CryptImportKey(hCryptProv, Marshal.UnsafeAddrOfPinnedArrayElement(DH as Array, 0), (uint) (DH != null ? DH.Length : 0), 0, (uint) keyFlags, ref KeyBlob);
						hHandle.Free();
						if (dwLen == 0)
						{
							uint loc_err = (uint) Marshal.GetLastWin32Error();
							SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
							throw new SBCustomCertStorage.EElCertStorageError(20503, (int)loc_err, "Win32 error " + loc_err);
						}
					}
					
					
					// Keys imported through CryptoAPI get key spec 1. The EC/CNG path has no
					// CryptoAPI handle and sets key spec 2 below.
					keySpec = 1;
				}
				else
				{
					throw new SBCustomCertStorage.EElCertStorageError(20484, "Unsupported algorithm");
				}
				
				
				
				cpi = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
				cpi.pwszContainerName = Marshal.StringToCoTaskMemUni(container);
				// After a CryptoAPI import, the provider name is read back from the context
				// (parameter 4, ANSI). For the CNG path, the provider name from ImportCNGKey is
				// used with provider type 0.
				if (hCryptProv != IntPtr.Zero)
				{
					dwProvParam = 0;
					SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 4u, System.IntPtr.Zero, ref dwProvParam, 0u);
					pUnmanaged = Marshal.AllocCoTaskMem((int)dwProvParam);
					SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 4u, pUnmanaged, ref dwProvParam, 0u);
					provider = Marshal.PtrToStringAnsi(pUnmanaged);
					cpi.pwszProvName = Marshal.StringToCoTaskMemUni(provider);
				}
				else
				{
					pb = SBStrUtils.__Global.StrToWideStr(provider, true);
					provider = SBStrUtils.__Global.WideStrToStr(pb);
					cpi.pwszProvName = Marshal.StringToCoTaskMemUni(provider);
					dwProvType = 0;
					keySpec = 2;
				}
				
				cpi.rgProvParam = System.IntPtr.Zero;
				cpi.dwProvType = dwProvType;
				cpi.dwFlags = cryptoFlags;
				cpi.cProvParam = 0;
				cpi.dwKeySpec = keySpec;
				// The structure is pinned so its address stays valid during
				// CertSetCertificateContextProperty. On failure, the imported key and the context
				// are released before the exception is thrown.
				hHandle = GCHandle.Alloc(cpi, GCHandleType.Pinned);
				if (SBWinCrypt.__Global.CertSetCertificateContextProperty(Context, 2u, 0u, hHandle.AddrOfPinnedObject()) == 0)
				{
					uint loc_err = (uint) Marshal.GetLastWin32Error();
					hHandle.Free();
					SBWinCrypt.__Global.CryptDestroyKey(KeyBlob);
					SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
					throw new SBCustomCertStorage.EElCertStorageError(20503, (int)loc_err, "Win32 error " + loc_err);
				}
				
				hHandle.Free();
				// The property keeps only the container and provider names, so the key and context
				// handles can be released once it is set.
				if (KeyBlob != IntPtr.Zero)
				{
					SBWinCrypt.__Global.CryptDestroyKey(KeyBlob);
				}
				if (hCryptProv != IntPtr.Zero)
				{
					SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
				}
			}
		}

		/// <summary>
		/// Links the certificate context to an existing key container instead of importing a key.
		/// When ProvName is empty, a context is acquired on ContName with ProvType and the
		/// provider's own name is read back from it (parameter 4), so the stored provider name is
		/// never the default blank. KeySpec is stored as given.
		/// </summary>
		protected internal void SetPrivateKeyForCertificate(IntPtr Context, string ProvName, string ContName, uint ProvType, uint KeySpec)
		{
			SBWinCrypt._CRYPT_KEY_PROV_INFO data = null;
			uint dwFlags = default;
			IntPtr hCryptProv = default, pUnmanaged = default;
			GCHandle hHandle = default;
			string container = default;
			container = ProvName;
			// The five machine-wide access types set dwFlags to 32. The same value is used for
			// CryptAcquireContext and stored in the key provider info.
			switch (FAccessType)
			{
				case TSBStorageAccessType.atLocalMachine:
				case TSBStorageAccessType.atLocalMachineEnterprise:
				case TSBStorageAccessType.atLocalMachineGroupPolicy:
				case TSBStorageAccessType.atServices:
				case TSBStorageAccessType.atUsers:
					dwFlags = 32;
					break;
				default:
					dwFlags = 0;
					break;
			}
			
			data = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
			data.pwszContainerName = Marshal.StringToCoTaskMemUni(ContName);
			
			if (string.IsNullOrEmpty(container))
			{
				if (SBWinCrypt.__Global.CryptAcquireContext(ref hCryptProv, ContName, null, ProvType, dwFlags) == 0)
				{
					int loc_err = Marshal.GetLastWin32Error();
					throw new SBCustomCertStorage.EElCertStorageError(20503, loc_err, "Win32 error " + loc_err);
				}
				
				uint dwProvParam = 0;
				SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 4u, IntPtr.Zero, ref dwProvParam, 0u);
				pUnmanaged = Marshal.AllocCoTaskMem((int)dwProvParam);
				SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 4u, pUnmanaged, ref dwProvParam, 0u);
				container = Marshal.PtrToStringAnsi(pUnmanaged);
				SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
			}
			if (!string.IsNullOrEmpty(container))
			{
				data.pwszProvName = Marshal.StringToCoTaskMemUni(container);
			}
			else
			{
				data.pwszProvName = 0;
			}
			data.dwProvType = ProvType;
			data.dwFlags = dwFlags;
			data.cProvParam = 0;
			data.rgProvParam = System.IntPtr.Zero;
			data.dwKeySpec = KeySpec;
			hHandle = GCHandle.Alloc(data, GCHandleType.Pinned);
			if (SBWinCrypt.__Global.CertSetCertificateContextProperty(Context, 2u, 0u, hHandle.AddrOfPinnedObject()) == 0)
			{
				int loc_err = Marshal.GetLastWin32Error();
				hHandle.Free();
				throw new SBCustomCertStorage.EElCertStorageError(20503, loc_err, "Win32 error " + loc_err);
			}
			
			hHandle.Free();
        }

        /// <summary>
        /// Returns true only when the public part of Key has the same RSA modulus and exponent as
        /// the certificate. The key is exported as blob type 6 using the usual size-then-fill
        /// calls, the blob is parsed and then decoded as an RSA public key, and leading zeros are
        /// trimmed before both byte-wise comparisons. CertRSAM and CertRSAE must already be trimmed
        /// the same way. KeySp is not read.
        /// </summary>
        protected internal bool KeyMatches(IntPtr Key, uint KeySp, byte[] CertRSAM, byte[] CertRSAE)
		{
			byte[] KeyBlob = null;
			byte[] privKey = null;
			uint len = 0;
			int n1 = default, n2 = default;
			byte[] DH = null;
			byte[] mod = null, exp = null;
			int mL = default, eL = default;
			GCHandle hHandle = default;
			uint dwLen = default;
			bool result = false;

			// A query of key parameter 26 that reports a non-zero length makes the method return
			// false at once, before any export.
			SBWinCrypt.__Global.CryptGetKeyParam(Key, 26u, System.IntPtr.Zero, ref len, 0u);
			if (len > 0)
			{
				return result;
			}
			

			len = 0;
			SBWinCrypt.__Global.CryptExportKey(Key, 0, 6u, 0u, System.IntPtr.Zero, ref len);
			SBUtils.__Global.SetLength(ref KeyBlob, (int)len);
			hHandle = GCHandle.Alloc(KeyBlob, GCHandleType.Pinned);
			try
			{
				dwLen = SBWinCrypt.__Global.CryptExportKey(Key, 0, 6u, 0u, Marshal.UnsafeAddrOfPinnedArrayElement(KeyBlob as Array, 0), ref len);
			}
			finally
			{
				hHandle.Free();
            }

			if (dwLen != 0)
			{
				n1 = 0;
				SBUtils.__Global.SetLength(ref KeyBlob, (int)len);
				SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref DH, ref n1, out n2);
				SBUtils.__Global.SetLength(ref DH, (n1));
				if (SBMSKeyBlob.__Global.ParseMSKeyBlob(KeyBlob, ref DH, ref n1, out n2) == 0)
				{
					mL = 0;
					SBUtils.__Global.SetLength(ref DH, (n1));
					SBRSA.__Global.DecodePublicKey(DH, ref mod, ref mL, ref exp, ref eL, ref privKey, true);
					SBUtils.__Global.SetLength(ref mod, (mL));
					SBUtils.__Global.SetLength(ref exp, (eL));
					if (SBRSA.__Global.DecodePublicKey(DH, ref mod, ref mL, ref exp, ref eL, ref privKey, true))
					{
						SBUtils.__Global.SetLength(ref mod, (mL));
						SBUtils.__Global.SetLength(ref exp, eL);
						
						mod = SBBufferUtils.__Global.TrimLeadingZeros(mod);
						exp = SBBufferUtils.__Global.TrimLeadingZeros(exp);
						
						// Both the modulus and the exponent have to match. Example: the same
						// modulus with exponent 3 instead of 65537 returns false.
						result = SBBufferUtils.__Global.CompareMem(mod, CertRSAM) && SBBufferUtils.__Global.CompareMem(exp, CertRSAE);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Finds a key container whose key pair matches the certificate's RSA public key. With
		/// ProposedContainerName empty, every container of the configured provider is listed and
		/// checked; otherwise only that container is checked. On a match, the ref outputs are
		/// filled and true is returned. Key spec 2 is tried before key spec 1 in each container.
		/// </summary>
		protected internal bool FindMatchingPrivateKey(SBX509.TElX509Certificate Certificate, string ProposedContainerName, ref string ContainerName, ref string ProvName, ref uint ProvType, ref uint KeySpec)
		{
			IntPtr hCryptProv = default;
			uint dwFlags = default;
			string provider = default;
			int err = default;
			uint pType = default;
			uint dwLen = default;
			IntPtr pUnmanaged = default;
			string result = null;
			SBStringList.TElStringList ProposedContainers = null;
			uint ret = default;
			IntPtr pKey = default;
			int K = default;
			byte[] mod = null;
			byte[] exp = null;

			int modLen = 0, expLen = 0;
			bool matches = false;

			pKey = default;
			// Only algorithm 0 is accepted, because matching is done on RSA modulus and exponent.
			if (Certificate.PublicKeyAlgorithm != 0)
			{
				throw new SBBaseClasses.ESecureBlackboxError(20484, "Unsupported algorithm: " + SBStrUtils.__Global.IntToStr(Certificate.PublicKeyAlgorithm));
			}
			modLen = 0;
			// GetRSAParams is first called to learn the lengths in modLen and expLen, then to fill
			// buffers of those sizes.
			Certificate.GetRSAParams(ref mod, ref modLen, ref exp, ref expLen);
			SBUtils.__Global.SetLength(ref mod, modLen);
			SBUtils.__Global.SetLength(ref exp, expLen);
			Certificate.GetRSAParams(ref mod, ref modLen, ref exp, ref expLen);
			SBUtils.__Global.SetLength(ref mod, modLen);
			SBUtils.__Global.SetLength(ref exp, expLen);
			
			
			mod = SBBufferUtils.__Global.TrimLeadingZeros(mod);
			exp = SBBufferUtils.__Global.TrimLeadingZeros(exp);
			
			
			provider = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderString(FProvider);
			pType = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderType(FProvider, Certificate.PublicKeyAlgorithm);
			
			if (string.IsNullOrEmpty(provider))
			{
				provider = null;
			}
			
			switch (FAccessType)
			{
				case TSBStorageAccessType.atLocalMachine:
				case TSBStorageAccessType.atLocalMachineEnterprise:
				case TSBStorageAccessType.atLocalMachineGroupPolicy:
				case TSBStorageAccessType.atServices:
				case TSBStorageAccessType.atUsers:
					dwFlags = 32;
					break;
				default:
					dwFlags = 0;
					break;
			}
			
			// The flag 0xF0000000 is added only for the initial context that lists the containers.
			// It is removed again with the mask below before each container is acquired by name.
			dwFlags |= 0xF0000000u;
			
			if (SBWinCrypt.__Global.CryptAcquireContext(ref hCryptProv, "", provider, pType, dwFlags) == 0)
			{
				err = Marshal.GetLastWin32Error();
				throw new SBCustomCertStorage.EElCertStorageError(20503, err, "Win32 error " + err);
			}
            


            ProposedContainers = new SBStringList.TElStringList();
            try
			{
				if (string.IsNullOrEmpty(ProposedContainerName))
				{
					try
					{
						dwLen = 0;
						// Containers are listed through provider parameter 2, with flag 1 for the
						// first name and flag 2 for each next one. Each step asks for the size,
						// then reads an ANSI name, and the loop stops when a read fails.
						SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, System.IntPtr.Zero, ref dwLen, 1u);
						pUnmanaged = Marshal.AllocCoTaskMem((int)dwLen);
						try
						{
							ret = SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, pUnmanaged, ref dwLen, 1u);
							if (ret != 0)
							{
								result = Marshal.PtrToStringAnsi(pUnmanaged);
							}
						}
						finally
						{
							Marshal.FreeCoTaskMem(pUnmanaged);
						}
						while (ret != 0)
						{
							ProposedContainers.Add(result);
							dwLen = 0;
							SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, System.IntPtr.Zero, ref dwLen, 2u);
							pUnmanaged = Marshal.AllocCoTaskMem((int)dwLen);
							try
							{
								ret = SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, pUnmanaged, ref dwLen, 2u);
								if (ret != 0)
								{
									result = Marshal.PtrToStringAnsi(pUnmanaged);
								}
							}
							finally
							{
								Marshal.FreeCoTaskMem(pUnmanaged);
							}
						}
					}
					finally
					{
						SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
					}
				}
				else
				{
					ProposedContainers.Add(ProposedContainerName);
				}
				
				for (K = 0; K <= ProposedContainers.Count - 1; K++)
				{
					result = ProposedContainers[K];
					if (string.IsNullOrEmpty(result))
					{
						result = null;
					}
					// Clears the top four bits so each named container is opened normally, while
					// the machine-wide flag 32 is kept when it was set.
					dwFlags &= 0x0FFFFFFFu;
					if (SBWinCrypt.__Global.CryptAcquireContext(ref hCryptProv, result, provider, pType, dwFlags) != 0)
					{
						try
						{
							if (SBWinCrypt.__Global.CryptGetUserKey(hCryptProv, 2u, ref pKey) != 0)
							{
								try
								{
									matches = KeyMatches(pKey, 2u, mod, exp);
									if (matches)
									{
										ContainerName = result;
										ProvName = provider;
										ProvType = pType;
										KeySpec = 2u;
										// break leaves the container loop at once. The finally
										// blocks still destroy the key handle and release the
										// context, and matches stays true.
										break;
									}
								}
								finally
								{
									SBWinCrypt.__Global.CryptDestroyKey(pKey);
								}
							}
							
							if (SBWinCrypt.__Global.CryptGetUserKey(hCryptProv, 1u, ref pKey) != 0)
							{
								try
								{
									matches = KeyMatches(pKey, 1u, mod, exp);
									if (matches)
									{
										ContainerName = result;
										ProvName = provider;
										ProvType = pType;
										KeySpec = 1u;
										break;
									}
								}
								finally
								{
									SBWinCrypt.__Global.CryptDestroyKey(pKey);
								}
							}
						}
						finally
						{
							SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
                        }
					}
				}
			}
            finally
			{
				object o = ProposedContainers;
				SBUtils.__Global.FreeAndNil(ref o);
				ProposedContainers = (SBStringList.TElStringList)o;
			}
			return matches;
		}

		/// <summary>
		/// Adds the encoded certificate to the store named StoreName, opened for the current
		/// storage type. Then the certificate is either linked to a copy of its private key or to
		/// an existing container found by FindMatchingPrivateKey. The stores are reopened
		/// afterwards so the cache includes the new entry. The container lookup runs before any
		/// store is opened, so a missing key throws without changing anything.
		/// </summary>
		protected internal void InternalAdd(SBX509.TElX509Certificate Certificate, string StoreName, bool CopyPrivateKey, bool Exportable, bool Protected, bool BindToExistingPrivateKey, string PrivateKeyContainerName)
		{
			IntPtr StoreHandle = default;
			uint loc_err = default;
			IntPtr pUnmanaged = default, CertHandle = default;
			uint dwFlags = default;
			uint dwFlags2 = default;
			string ContainerName = default, ProvName = default;
			uint ProvType = default;
			uint KeySpec = default;
			ContainerName = "";
			ProvName = "";
			ProvType = 0;
			KeySpec = 0;
			
			if (BindToExistingPrivateKey && !FindMatchingPrivateKey(Certificate, PrivateKeyContainerName, ref ContainerName, ref ProvName, ref ProvType, ref KeySpec))
			{
				throw new SBBaseClasses.ESecureBlackboxError(20501, "Matching private key not found");
			}
			
			FRebuildChains = true;
			
			dwFlags2 = ((TElWinCertStorage.MetaClass)GetMetaClass()).SetupAccessRights(FAccessType);
			if (FReadOnly)
			{
				dwFlags2 |= 0x8000u;
			}
			
			// System stores are opened with flags 65537 plus the access and read-only flags. If
			// that fails and TryCurrentUser is set, the store is opened again with
			// CertOpenSystemStore.
			if (StorageType == TSBStorageType.stSystem)
			{
				pUnmanaged = Marshal.StringToCoTaskMemUni(StoreName);
				try
				{
					StoreHandle = SBWinCrypt.__Global.CertOpenStore("System", 65537u, 0, dwFlags2, pUnmanaged);
					if (StoreHandle == System.IntPtr.Zero)
					{
						loc_err = (uint) Marshal.GetLastWin32Error();
					}
				}
				finally
				{
					Marshal.FreeCoTaskMem(pUnmanaged);
				}
				
				if (StoreHandle == System.IntPtr.Zero && FTryCurrentUser)
				{
					StoreHandle = SBWinCrypt.__Global.CertOpenSystemStore(0, StoreName);
					if (StoreHandle == System.IntPtr.Zero)
					{
						loc_err = (uint) Marshal.GetLastWin32Error();
					}
				}
			}
			else if (FStorageType == TSBStorageType.stRegistry)
			{
				StoreHandle = this.OpenRegistryStore(StoreName, dwFlags2);
				if (StoreHandle == System.IntPtr.Zero)
				{
					loc_err = (uint) Marshal.GetLastWin32Error();
				}
			}
			else if (FStorageType == TSBStorageType.stLDAP)
			{
				StoreHandle = this.OpenLDAPStore(StoreName, dwFlags2);
				if (StoreHandle == System.IntPtr.Zero)
				{
					loc_err = (uint) Marshal.GetLastWin32Error();
				}
			}
			else if (StorageType == TSBStorageType.stMemory)
			{
				// For a memory storage that has not been opened yet, a new memory store is
				// created; otherwise the single cached handle is used. Either way the handle is
				// not closed at the end of this method.
				if ((FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0) != 1)
				{
					StoreHandle = SBWinCrypt.__Global.CertOpenStore("Memory", 0u, 0, 0u, 0);
					if (StoreHandle == System.IntPtr.Zero)
					{
						loc_err = (uint) Marshal.GetLastWin32Error();
					}
				}
				else
				{
					StoreHandle = FSystemStoresCtx[0];
				}
			}
			else
			{
				StoreHandle = System.IntPtr.Zero;
				// Error 2 is recorded for a storage type this method cannot open.
				loc_err = 2;
			}
			// The add disposition is 1 when duplicates are not allowed, so an existing certificate
			// makes the add fail, and 4 when duplicates are allowed.
			if (!FAllowDuplicates)
			{
				dwFlags = 1;
			}
			else
			{
				dwFlags = 4;
			}
			
			if (StoreHandle != System.IntPtr.Zero)
			{
				pUnmanaged = Marshal.AllocCoTaskMem(Certificate.CertificateSize);
				try
				{
					Marshal.Copy(Certificate.CertificateBinary, 0, pUnmanaged, Certificate.CertificateSize);
					loc_err = SBWinCrypt.__Global.CertAddEncodedCertificateToStore(StoreHandle, 1u, pUnmanaged, (uint)Certificate.CertificateSize, dwFlags, ref CertHandle);
				}
				finally
				{
					Marshal.FreeCoTaskMem(pUnmanaged);
				}
				
				// A zero result means the add failed. The error is read before the store is
				// closed, and error -2146885627 is thrown as EElDuplicateCertError so callers can
				// tell it apart.
				if (loc_err == 0)
				{
					int dw_err = Marshal.GetLastWin32Error();
					if (StorageType != TSBStorageType.stMemory)
					{
						SBWinCrypt.__Global.CertCloseStore(StoreHandle, 0u);
					}
					if (dw_err == -2146885627)
					{
						throw new SBCustomCertStorage.EElDuplicateCertError(-2146885627, "Certificate already exists");
					}
					throw new SBCustomCertStorage.EElCertStorageError(dw_err, "Failed to add certificate to Windows storage due to error %d", dw_err);
				}
				else
				{
					try
					{
						if (CopyPrivateKey)
						{
							if (Certificate.PrivateKeyExists)
							{
								// Probes SaveKeyToBuffer with an empty buffer. A length of zero
								// means the key cannot be retrieved, and the method throws before
								// any container is created.
								int kl = 0;
								byte[] KeyBlob = SBUtils.__Global.EmptyArray();
								Certificate.SaveKeyToBuffer(ref KeyBlob, ref kl);
								if (kl == 0)
								{
									throw new SBCustomCertStorage.EElCertStorageError(20500, "Failed to retrieve certificate private key");
								}
								this.SetPrivateKeyForCertificate(CertHandle, Certificate, Exportable, Protected);
							}
						}
						else
						{
							if (BindToExistingPrivateKey)
							{
								this.SetPrivateKeyForCertificate(CertHandle, ProvName, ContainerName, ProvType, KeySpec);
							}
						}
						Certificate.StorageName = StoreName;
					}
					finally
					{
						// The context returned by the add is always freed and non-memory stores
						// are closed, even when linking the key throws.
						SBWinCrypt.__Global.CertFreeCertificateContext(CertHandle);
						if (StorageType != TSBStorageType.stMemory)
						{
							SBWinCrypt.__Global.CertCloseStore(StoreHandle, 0u);
						}
					}
				}
			}
			else
			{
				throw new SBBaseClasses.ESecureBlackboxError(20502, (int)loc_err, "Failed to open storage");
			}
			// Reopens every configured store. The added certificate appears in the cache only if
			// StoreName is one of those stores.
			HandleStoresChange(FStores);
		}

        /// <summary>
        /// Builds a certificate object from a native context. The CERT_CONTEXT structure is read,
        /// its encoded bytes are copied, those bytes are loaded, and a duplicate of the context is
        /// stored so the caller keeps ownership of Ctx. A zero Ctx returns null. If an error is
        /// handled rather than rethrown, the half-built object is freed and null is returned.
        /// </summary>
        protected internal SBX509.TElX509Certificate CertContextToSBB(IntPtr Ctx)
		{
			SBWinCrypt.CERT_CONTEXT temp = null;
			byte[] cert = null;
			SBX509.TElX509Certificate result = null;
			if (Ctx == System.IntPtr.Zero)
			{
				return result;
			}
			
			result = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try
			{
				result.CryptoProvider = GetSuitableCryptoProvider();
				result.CertStorage = this;
				result.StorageName = "";
				temp = new SBWinCrypt.CERT_CONTEXT();
				Marshal.PtrToStructure(Ctx, temp);
				SBUtils.__Global.SetLength(ref cert, (int)temp.cbCertEncoded);
				Marshal.Copy(temp.pbCertEncoded, cert, 0, (int)temp.cbCertEncoded);
				try
				{
					// A parse error handled by DefaultExceptionHandler does not stop the method,
					// so the object can still be returned with its context handle.
					result.LoadFromBuffer(cert);
				}
				catch (Exception E) 
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					{
						throw;
					}
				}
				result.CertHandle = SBWinCrypt.__Global.CertDuplicateCertificateContext(Ctx);
				result.BelongsTo = 1;
			}
			catch (Exception E) 
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
				{
					throw;
				}
				object o = result;
				SBUtils.__Global.FreeAndNil(ref o);
				result = (SBX509.TElX509Certificate)o;
			}
			return result;
		}

        /// <summary>
        /// Shows the CryptoAPI certificate selection dialog over all open store handles. The chosen
        /// certificates go into a temporary memory store, and from there into SelectedList. Returns
        /// true when at least one certificate was added. The temporary store is closed in every
        /// case.
        /// </summary>
        protected internal bool InternalSelect(IntPtr Owner, string pwszTitle, string pwszDisplayString, bool MultiSelect, SBCustomCertStorage.TElCustomCertStorage SelectedList)
		{
			SBWinCrypt.CRYPTUI_SELECTCERTIFICATE_STRUCT csc = default;
			IntPtr Store = default, pUnmanaged = default;
			SBX509.TElX509Certificate xcert = null;
			int I = default;
			GCHandle hHandle = default;
			bool result = false;

			Store = SBWinCrypt.__Global.CertOpenStore("Memory", 0u, 0, 0u, 0);
			if (Store != System.IntPtr.Zero)
			{
				try
				{
					csc = new SBWinCrypt.CRYPTUI_SELECTCERTIFICATE_STRUCT();
					// The handle array is pinned because the dialog structure keeps only its
					// address.
					hHandle = GCHandle.Alloc(FSystemStoresCtx, GCHandleType.Pinned);
					object loc_tmp;
					try
					{
						csc.dwSize = (uint) Marshal.SizeOf(csc);
						csc.hwndParent = Owner;
						if (MultiSelect)
						{
							csc.dwFlags = 1u;
						}
						else
						{
							csc.dwFlags = 0u;
						}
						csc.szTitle = pwszTitle;
						csc.dwDontUseColumn = 0;
						csc.szDisplayString = pwszDisplayString;
						csc.pFilterCallback = System.IntPtr.Zero;
						csc.pDisplayCallback = System.IntPtr.Zero;
						csc.pvCallbackData = System.IntPtr.Zero;
						csc.cDisplayStores = (uint) (FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0);
						csc.rghDisplayStores = Marshal.UnsafeAddrOfPinnedArrayElement(FSystemStoresCtx as Array, 0);
						csc.cStores = (uint) (FSystemStoresCtx != null ? FSystemStoresCtx.Length : 0);
						csc.rghStores = csc.rghDisplayStores;
						csc.cPropSheetPages = 0;
						csc.rgPropSheetPages = System.IntPtr.Zero;
						csc.hSelectedCertStore = Store;
						pUnmanaged = Marshal.AllocHGlobal(Marshal.SizeOf(csc));
						try
						{
							Marshal.StructureToPtr(csc, pUnmanaged, false);
							SBWinCrypt.__Global.CryptUIDlgSelectCertificate(pUnmanaged);
						}
						finally
						{
							Marshal.FreeHGlobal(pUnmanaged);
						}
						
						I = 0;
						// Enumeration is started even when the dialog selected nothing. In that
						// case the first handle is zero, CertContextToSBB returns null, and the
						// loop ends after one pass.
						pUnmanaged = SBWinCrypt.__Global.CertEnumCertificatesInStore(Store, System.IntPtr.Zero);
						do
						{
							xcert = CertContextToSBB(pUnmanaged);
							if (xcert != null)
							{
								// The wrapper is freed right after being added, so SelectedList
								// must keep its own copy.
								SelectedList.Add(xcert, true);
								I++;
								loc_tmp = xcert;
								SBUtils.__Global.FreeAndNil(ref loc_tmp);
								xcert = (SBX509.TElX509Certificate)loc_tmp;
							}
							pUnmanaged = SBWinCrypt.__Global.CertEnumCertificatesInStore(Store, pUnmanaged);
						}
						while (!(pUnmanaged == System.IntPtr.Zero));
						result = I > 0;
					}
					finally
					{
						hHandle.Free();
						loc_tmp = csc;
						SBUtils.__Global.FreeAndNil(ref loc_tmp);
						csc = (SBWinCrypt.CRYPTUI_SELECTCERTIFICATE_STRUCT)loc_tmp;
					}
				}
				finally
				{
					SBWinCrypt.__Global.CertCloseStore(Store, 0u);
				}
			}
			return result;
		}

		/// <summary>
		/// Counts the native contexts and not the certificate objects, since FList may hold nulls
		/// for objects not yet built.
		/// </summary>
		protected internal override int GetCount()
		{
			int result = FCtxList.Count;
			return result;
        }

        /// <summary>
        /// Returns the certificate at Index, building it on first access and caching it in FList
        /// under the read lock. StorageName is rebuilt from the stored store index. It is the plain
        /// store name when there are no physical stores, and otherwise the "System\Physical" pair
        /// at that flattened position. An index at or beyond the count returns null.
        /// </summary>
        public override SBX509.TElX509Certificate GetCertificates(int Index)
		{
			IntPtr pUnmanaged = default;
			SBWinCrypt.CERT_CONTEXT ctx = default;
			byte[] cert = null;
			int I = default, J = default, K = default;
			int TargetIndex = default;
			FSharedResource.WaitToRead();
			if (Index >= FList.Count)
			{
				SBX509.TElX509Certificate result = null;
				FSharedResource.Done();
				return result;
			}
			else if (Index < FList.Count)
			{
				SBX509.TElX509Certificate result = FList[Index] as SBX509.TElX509Certificate;
				if (result != null)
				{
					FSharedResource.Done();
					return result;
				}
			}
			try
			{
				SBX509.TElX509Certificate result = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
				result.CryptoProvider = GetSuitableCryptoProvider();
				result.CertStorage = this;
				TargetIndex = (int)FStoreIndexes[Index];
				I = 0;
				result.StorageName = "";
				if (FPhysicalStores.Count == 0 && TargetIndex < FStores.Count && TargetIndex >= 0)
				{
					result.StorageName = FStores[TargetIndex];
				}
				else
				{
					// Walks the pairs in the same order Open used. Example: with stores "MY" and
					// "CA" and physical stores "a" and "b", target index 2 is reached at J = 1, K
					// = 0, giving "CA\a".
					for (J = 0; J <= FStores.Count - 1; J++)
					{
						for (K = 0; K <= FPhysicalStores.Count - 1; K++)
						{
							if (I == TargetIndex)
							{
								result.StorageName = FStores[J] + "\\" + FPhysicalStores[K];
								break;
							}
							I++;
						}
						if (I == TargetIndex)
						{
							break;
						}
					}
				}
				pUnmanaged = (IntPtr) FCtxList[Index];
				ctx = new SBWinCrypt.CERT_CONTEXT();
				Marshal.PtrToStructure(pUnmanaged, ctx);
				SBUtils.__Global.SetLength(ref cert, (int)ctx.cbCertEncoded);
				Marshal.Copy(ctx.pbCertEncoded, cert, 0, (int)ctx.cbCertEncoded);
				try
				{
					result.LoadFromBuffer(cert);
				}
				catch (Exception E) 
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					{
						throw;
					}
				}

				// The certificate keeps its own duplicate of the context, so ClearInfo freeing the
				// entry in FCtxList does not invalidate it.
				result.CertHandle = SBWinCrypt.__Global.CertDuplicateCertificateContext(pUnmanaged);
				FList[Index] = result;
				result.BelongsTo = 1;
				return result;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

        /// <summary>
        /// Both store lists get HandleStoresChange as their change handler. Defaults: system
        /// stores, current-user access, default provider, writable, fall back to the current user
        /// on add, and duplicates allowed. Nothing is opened until store names are set or Open is
        /// called.
        /// </summary>
        public TElWinCertStorage(SBBaseClasses.TSBComponentBase AOwner)
		{
			FStores = new SBStringList.TElStringList();
			FPhysicalStores = new SBStringList.TElStringList();
			FStores.OnChange += HandleStoresChange;
			FPhysicalStores.OnChange += HandleStoresChange;
			FList = new SBLists.TSBDisposableObjectList();
			FCtxList = new SBLists.ArrayList();
			FStoreIndexes = new SBLists.ArrayList();
			FStorageType = TSBStorageType.stSystem;
			FAccessType = TSBStorageAccessType.atCurrentUser;
			FProvider = TSBStorageProviderType.ptDefault;
			FReadOnly = false;
			FTryCurrentUser = true;
			FAllowDuplicates = true;
		}

		public TElWinCertStorage() : this((SBBaseClasses.TSBComponentBase)null)
        {
        }

        /// <summary>
        /// ClearInfo runs first because it walks FList and FCtxList. It must release the native
        /// handles before those lists are freed.
        /// </summary>
        public override void Destroy()
		{
			
			object loc_tmp;

			ClearInfo();
			loc_tmp = FList;
			SBUtils.__Global.FreeAndNil(ref loc_tmp);
			FList = (SBLists.TSBDisposableObjectList)loc_tmp;
			loc_tmp = FCtxList;
			SBUtils.__Global.FreeAndNil(ref loc_tmp);
			FCtxList = (SBLists.ArrayList)loc_tmp;
			loc_tmp = FStores;
			SBUtils.__Global.FreeAndNil(ref loc_tmp);
			FStores = (SBStringList.TElStringList)loc_tmp;
			loc_tmp = FPhysicalStores;
			SBUtils.__Global.FreeAndNil(ref loc_tmp);
			FPhysicalStores = (SBStringList.TElStringList)loc_tmp;
			loc_tmp = FStoreIndexes;
			SBUtils.__Global.FreeAndNil(ref loc_tmp);
			FStoreIndexes = (SBLists.ArrayList)loc_tmp;
			FCryptoProvider = null;
			base.Destroy();
		}

		public static void GetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			FillAvailableStores(TElWinCertStorage.MetaClass.Instance, Stores, AccessType);
		}

		public static void GetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			FillAvailablePhysicalStores(TElWinCertStorage.MetaClass.Instance, SystemStore, Stores, AccessType);
		}

        public static string GetStoreFriendlyName(string StoreName)
        {
            return ResolveStoreFriendlyName(TElWinCertStorage.MetaClass.Instance, StoreName);
        }

        /// <summary>
        /// With no configured stores the certificate goes into "ROOT"; otherwise it goes into the
        /// first configured store. Keys are exportable and protected.
        /// </summary>
        public override void Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey = true)
		{
			if (FStores.Count == 0)
			{
				Add(Certificate, "ROOT", CopyPrivateKey, true, true);
			}
			else
			{
				Add(Certificate, FStores[0], CopyPrivateKey, true, true);
			}
		}

        public void Add(SBX509.TElX509Certificate Certificate, string StoreName, bool CopyPrivateKey = false, bool Exportable = true, bool Protected = true)
		{
			
			InternalAdd(Certificate, StoreName, CopyPrivateKey, Exportable, Protected, false, "");
		}

		/// <summary>
		/// Adds the certificate and links it to a key container that already exists. An empty
		/// PrivateKeyContainerName searches every container of the provider.
		/// </summary>
		public void Add(SBX509.TElX509Certificate Certificate, bool BindToExistingPrivateKey, string StoreName, string PrivateKeyContainerName)
		{
			
			InternalAdd(Certificate, StoreName, false, false, false, BindToExistingPrivateKey, PrivateKeyContainerName);
		}

		/// <summary>
		/// Deletes the certificate from its Windows store and drops it from all three lists at
		/// Index. CertDeleteCertificateFromStore always frees the context it is given, so a
		/// duplicate is passed and the cached context is freed separately. A failed delete throws
		/// and leaves the lists unchanged.
		/// </summary>
		public override void Remove(int Index)
		{
			IntPtr hCert = default;
			IntPtr pDuplicate = default;
			if (Index >= FList.Count || Index < 0)
			{
				throw new SBCustomCertStorage.EElCertStorageError(20504, "Index out of bounds: " + SBStrUtils.__Global.IntToStr(Index));
			}
			
			hCert = (IntPtr) FCtxList[Index];
			pDuplicate = SBWinCrypt.__Global.CertDuplicateCertificateContext(hCert);
			
			if (SBWinCrypt.__Global.CertDeleteCertificateFromStore(pDuplicate) == 0)
			{
				throw new SBCustomCertStorage.EElCertStorageError(20505, Marshal.GetLastWin32Error(), "Unable to delete certificate");
			}
			
			SBWinCrypt.__Global.CertFreeCertificateContext((IntPtr) FCtxList[Index]);
			FCtxList.RemoveAt(Index);
			FList.RemoveAt(Index);
			FStoreIndexes.RemoveAt(Index);
			FRebuildChains = true;
		}

        public void Refresh()
		{
			Open();
		}

		/// <summary>
		/// Builds every certificate object now, instead of on first access.
		/// </summary>
		public void PreloadCertificates()
		{
            unchecked
            {
				int I = default;
				for (I = 0; I <= Count - 1; I++)
				{
					GetCertificates(I);
				}
			}
		}

		/// <summary>
		/// Opens the named system store with the extra flag 0x2000 added to the access and
		/// read-only flags. The store is closed straight away, and a zero handle throws with the
		/// Win32 error.
		/// </summary>
		public void CreateStore(string StoreName)
		{
			IntPtr pUnmanaged = default;
			IntPtr StoreHandle = default;
			uint dwFlags = default;
			dwFlags = ((TElWinCertStorage.MetaClass)GetMetaClass()).SetupAccessRights(FAccessType);
			if (FReadOnly)
			{
				dwFlags |= 0x8000u;
			}
			pUnmanaged = Marshal.StringToCoTaskMemUni(StoreName);

			try
			{
				StoreHandle = SBWinCrypt.__Global.CertOpenStore("System", 65537u, 0, dwFlags | 0x2000u, pUnmanaged);
			}
			finally
			{
				Marshal.FreeCoTaskMem(pUnmanaged);
			}
			if (StoreHandle != System.IntPtr.Zero)
			{
				SBWinCrypt.__Global.CertCloseStore(StoreHandle, 0u);
			}
			else
			{
				int loc_err = Marshal.GetLastWin32Error();
				throw new SBCustomCertStorage.EElCertStorageError(20503, loc_err, "Win32 error " + loc_err);
			}
		}

		/// <summary>
		/// Calls CertOpenStore on the named system store with the extra flag 0x10. The result is
		/// judged only by the last Win32 error after the call: any non-zero value throws.
		/// </summary>
		public void DeleteStore(string StoreName)
		{
			IntPtr pUnmanaged = default;
			uint dwFlags = default;
			dwFlags = ((TElWinCertStorage.MetaClass)GetMetaClass()).SetupAccessRights(FAccessType);
			if (FReadOnly)
			{
				dwFlags |= 0x8000u;
			}
			pUnmanaged = Marshal.StringToCoTaskMemUni(StoreName);
			
			try
			{
				SBWinCrypt.__Global.CertOpenStore("System", 65537u, 0, dwFlags | 0x10u, pUnmanaged);
			}
			finally
			{
				Marshal.FreeCoTaskMem(pUnmanaged);
			}
			int loc_err = Marshal.GetLastWin32Error();
			if (loc_err != 0)
			{
				throw new SBCustomCertStorage.EElCertStorageError(20503, loc_err, "Win32 error " + loc_err);
			}
		}

		public void ListKeyContainers(SBStringList.TElStringList List)
		{
			
			ListKeyContainers(List, FProvider);
		}

		/// <summary>
		/// Returns the container names as an array, using the storage's configured provider. The
		/// temporary list is freed even if listing fails.
		/// </summary>
		public string[] ListKeyContainers()
		{
			SBStringList.TElStringList List = new SBStringList.TElStringList();
			int I = default;
			string[] result = default;
			try
			{
				ListKeyContainers(List);
				SBUtils.__Global.SetLength(ref result, List.Count);
				for (I = 0; I <= List.Count - 1; I++)
				{
					result[I] = List[I];
				}
			}
			finally
			{
				object o = List;
				SBUtils.__Global.FreeAndNil(ref o);
				List = (SBStringList.TElStringList)o;
			}
			return result;
		}

		/// <summary>
		/// Lists every key container name of the given provider into List without clearing it
		/// first. ptDefault uses provider type 1 directly; other providers get their type from the
		/// metaclass with algorithm 0. The flag 0xF0000000 is added to the context flags, and the
		/// names are read one by one through provider parameter 2.
		/// </summary>
		public void ListKeyContainers(SBStringList.TElStringList List, TSBStorageProviderType ProvType)
		{
			IntPtr hCryptProv = default, pUnmanaged = default;
			string provider = default;
			string result = null;
			int err = default;
			uint dwFlags = default, ret = default;
			uint dwLen = default;
			uint pType = default;
			hCryptProv = default;
			provider = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderString(ProvType);
			if (ProvType == TSBStorageProviderType.ptDefault)
			{
				pType = 1;
			}
			else
			{
				pType = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderType(ProvType, 0);
			}
			
			if (string.IsNullOrEmpty(provider))
			{
				provider = null;
			}
			
			switch (FAccessType)
			{
				case TSBStorageAccessType.atLocalMachine:
				case TSBStorageAccessType.atLocalMachineEnterprise:
				case TSBStorageAccessType.atLocalMachineGroupPolicy:
				case TSBStorageAccessType.atServices:
				case TSBStorageAccessType.atUsers:
					dwFlags = 32;
					break;
				default:
					dwFlags = 0;
					break;
			}
			
			dwFlags |= 0xF0000000u;
			
			if (SBWinCrypt.__Global.CryptAcquireContext(ref hCryptProv, "", provider, pType, dwFlags) == 0)
			{
				err = Marshal.GetLastWin32Error();
				throw new SBCustomCertStorage.EElCertStorageError(20503, err, "Win32 error " + err);
			}
			
			try
			{
				dwLen = 0;
				SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, System.IntPtr.Zero, ref dwLen, 1u);
				pUnmanaged = Marshal.AllocCoTaskMem((int)dwLen);
				try
				{
					ret = SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, pUnmanaged, ref dwLen, 1u);
					if (ret != 0)
					{
						result = Marshal.PtrToStringAnsi(pUnmanaged);
					}
				}
				finally
				{
					Marshal.FreeCoTaskMem(pUnmanaged);
				}
				
				while (ret != 0)
				{
					List.Add(result);
					dwLen = 0;
					SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, System.IntPtr.Zero, ref dwLen, 2u);
					pUnmanaged = Marshal.AllocCoTaskMem((int)dwLen);
					try
					{
						ret = SBWinCrypt.__Global.CryptGetProvParam(hCryptProv, 2u, pUnmanaged, ref dwLen, 2u);
						if (ret != 0)
						{
							result = Marshal.PtrToStringAnsi(pUnmanaged);
						}
					}
					finally
					{
						Marshal.FreeCoTaskMem(pUnmanaged);
					}
				}
			}
			finally
			{
				SBWinCrypt.__Global.CryptReleaseContext(hCryptProv, 0u);
			}
		}

		/// <summary>
		/// Acquires the named container with the flag 0x10 added to the location flags, using the
		/// configured provider. A failure throws with the Win32 error. An empty name does nothing.
		/// </summary>
		public void DeleteKeyContainer(string ContainerName)
		{
			IntPtr hTmp = default;
			int err = default;
			string provider = default;
			uint pType = default;
			uint dwFlags = default;
			hTmp = IntPtr.Zero;
			if (!string.IsNullOrEmpty(ContainerName))
			{
				switch (FAccessType)
				{
					case TSBStorageAccessType.atLocalMachine:
					case TSBStorageAccessType.atLocalMachineEnterprise:
					case TSBStorageAccessType.atLocalMachineGroupPolicy:
					case TSBStorageAccessType.atServices:
					case TSBStorageAccessType.atUsers:
						dwFlags = 32;
						break;
					default:
						dwFlags = 0;
						break;
				}
				
				provider = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderString(FProvider);
				pType = ((TElWinCertStorage.MetaClass)GetMetaClass()).GetProviderType(FProvider, 0);
				if (SBWinCrypt.__Global.CryptAcquireContext(ref hTmp, ContainerName, provider, pType, 0x10u | dwFlags) == 0)
				{
					err = Marshal.GetLastWin32Error();
					throw new SBCustomCertStorage.EElCertStorageError(20503, err, "Win32 error " + err);
				}
			}
		}

		public bool Select(IntPtr Owner, SBCustomCertStorage.TElCustomCertStorage SelectedList)
		{
			bool result = InternalSelect(Owner, null, null, true, SelectedList);
			return result;
		}

		/// <summary>
		/// With MultiSelect, the multi-store dialog of InternalSelect is used and ColumnFlags is
		/// ignored. Otherwise the single-store dialog is shown for the first open store only, and
		/// at most one certificate is added. Title and DisplayString are passed to it as pinned
		/// UTF-16 buffers ending in two zero bytes, or as zero pointers when empty.
		/// </summary>
		public bool Select(IntPtr Owner, string Title, string DisplayString, int ColumnFlags, bool MultiSelect, SBCustomCertStorage.TElCustomCertStorage SelectedList)
		{
			byte[] b1 = null, b2 = null;
			IntPtr pTitle = default, pMessage = default;
			GCHandle hTitleHandle = default, hMessageHandle = default;
			IntPtr ptr;
			SBX509.TElX509Certificate cert = null;
			bool result = false;
			GCHandle loc_tmp = default;
			hTitleHandle = loc_tmp;
			hMessageHandle = loc_tmp;
			try
			{
				if (!string.IsNullOrEmpty(Title))
				{
					b1 = SBBufferUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(Title), (byte)0, (byte)0);
					hTitleHandle = GCHandle.Alloc(b1, GCHandleType.Pinned);
					pTitle = Marshal.UnsafeAddrOfPinnedArrayElement(b1 as Array, 0);
				}
				else
				{
					pTitle = IntPtr.Zero;
				}
				
				
				if (!string.IsNullOrEmpty(DisplayString))
				{
					b2 = SBBufferUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(DisplayString), (byte)0, (byte)0);
					hMessageHandle = GCHandle.Alloc(b2, GCHandleType.Pinned);
					pMessage = Marshal.UnsafeAddrOfPinnedArrayElement(b2 as Array, 0);
				}
				else
				{
					pMessage = IntPtr.Zero;
				}
                

				if (MultiSelect)
				{
					result = InternalSelect(Owner, Title, DisplayString, MultiSelect, SelectedList);
				}
				else
				{
					ptr = SBWinCrypt.__Global.CryptUIDlgSelectCertificateFromStore(FSystemStoresCtx[0], Owner, pTitle, pMessage, (uint) ColumnFlags, 0u, 0);
					if (ptr != System.IntPtr.Zero)
					{
						cert = CertContextToSBB(ptr);
						SelectedList.Add(cert, true);
						// The context returned by the dialog belongs to this method.
						// CertContextToSBB stores its own duplicate, so this one is freed.
						SBWinCrypt.__Global.CertFreeCertificateContext(ptr);
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			finally
			{
				// Only the handles that were actually pinned are freed, checked through
				// IsAllocated.
				if (hTitleHandle.IsAllocated)
				{
					hTitleHandle.Free();
				}
				if (hMessageHandle.IsAllocated)
				{
					hMessageHandle.Free();
				}
			}
			return result;
		}

        public static bool ImportWizard(IntPtr Owner)
		{
			return RunImportWizard(TElWinCertStorage.MetaClass.Instance, Owner);
		}

        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public SBX509.TElX509Certificate this[int Index]
        {
            get
            {
                return GetCertificates(Index);
            }
        }

        public bool TryCurrentUser
		{
			get
			{
				return FTryCurrentUser;
			}
			set
			{
				FTryCurrentUser = value;
			}
		}

        public SBStringList.TElStringList SystemStores
		{
			get
			{
				return FStores;
			}
			set
			{
				SetStores(value);
			}
		}

        public SBStringList.TElStringList PhysicalStores
		{
			get
			{
				return FPhysicalStores;
			}
			set
			{
				SetPhysicalStores(value);
			}
		}

        public TSBStorageType StorageType
        {
            get
            {
                return FStorageType;
            }
            set
            {
                SetStorageType(value);
            }
        }

        public TSBStorageAccessType AccessType
        {
            get
            {
                return FAccessType;
            }
            set
            {
                SetAccessType(value);
            }
        }

        /// <summary>
        /// Changing the provider does not reopen anything. It only affects later key-container
        /// operations.
        /// </summary>
        public TSBStorageProviderType Provider
        {
            get
            {
                return FProvider;
            }
            set
            {
                FProvider = value;
            }
        }
        /// <summary>
        /// Takes effect at the next Open or Add, when 0x8000 is added to the store flags. Setting
        /// it does not reopen the stores.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return FReadOnly;
            }
            set
            {
                FReadOnly = value;
            }
        }

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				FCryptoProvider = value;
			}
		}

        public bool AllowDuplicates
        {
            get
            {
                return FAllowDuplicates;
            }
            set
            {
                FAllowDuplicates = value;
            }
        }

		public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return TElWinCertStorage.MetaClass.Instance;
        }

		/// <summary>
		/// Maps each access type to the location value given to CertOpenStore and the enumeration
		/// functions. Any value not listed, for example one added to the enum later, maps to 0.
		/// Meta is not used.
		/// </summary>
		internal static uint AccessRightsFor(TElWinCertStorage.MetaClass Meta, TSBStorageAccessType Access)
		{
			uint result;
			switch (Access)
			{
				case TSBStorageAccessType.atCurrentService:
					result = 0x40000u;
					break;
				case TSBStorageAccessType.atCurrentUser:
					result = 0x10000u;
					break;
				case TSBStorageAccessType.atCurrentUserGroupPolicy:
					result = 0x70000u;
					break;
				case TSBStorageAccessType.atLocalMachine:
					result = 0x20000u;
					break;
				case TSBStorageAccessType.atLocalMachineEnterprise:
					result = 0x90000u;
					break;
				case TSBStorageAccessType.atLocalMachineGroupPolicy:
					result = 0x80000u;
					break;
				case TSBStorageAccessType.atServices:
					result = 0x50000u;
					break;
				case TSBStorageAccessType.atUsers:
					result = 0x60000u;
					break;
				default:
					result = 0u;
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a provider choice to the provider name given to CryptAcquireContext. ptDefault and
		/// any value not listed give the empty string, which callers replace with null.
		/// </summary>
		internal static string ProviderNameFor(TElWinCertStorage.MetaClass Meta, TSBStorageProviderType Prov)
		{
			string result;
			switch (Prov)
			{
				case TSBStorageProviderType.ptDefault:
					result = "";
					break;
				case TSBStorageProviderType.ptBaseDSSDH:
					result = "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptBaseDSS:
					result = "Microsoft Base DSS Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptBase:
					result = "Microsoft Base Cryptographic Provider v1.0";
					break;
				case TSBStorageProviderType.ptRSASchannel:
					result = "Microsoft RSA SChannel Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptRSASignature:
					result = "Microsoft RSA Signature Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptEnhancedDSSDH:
					result = "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptEnhancedRSAAES:
					result = "Microsoft Enhanced RSA and AES Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptEnhanced:
					result = "Microsoft Enhanced Cryptographic Provider v1.0";
					break;
				case TSBStorageProviderType.ptBaseSmartCard:
					result = "Microsoft Base Smart Card Crypto Provider";
					break;
				case TSBStorageProviderType.ptStrong:
					result = "Microsoft Strong Cryptographic Provider";
					break;
				case TSBStorageProviderType.ptCryptoProGOST94:
					result = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
					break;
				case TSBStorageProviderType.ptCryptoProGOST2001:
					result = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
					break;
				default:
					result = "";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a provider choice to its provider type number. For ptDefault and any other value
		/// not listed, the type depends on the certificate algorithm: 0 gives 1, 4 gives 3, 23
		/// gives 71, 24 gives 75, and anything else gives 13. Example: ptDefault with algorithm 7
		/// gives 13.
		/// </summary>
		internal static uint ProviderTypeFor(TElWinCertStorage.MetaClass Meta, TSBStorageProviderType Prov, int Alg)
		{
			uint result;
			switch (Prov)
			{
				case TSBStorageProviderType.ptBaseDSSDH:
					result = 13u;
					break;
				case TSBStorageProviderType.ptBaseDSS:
					result = 3u;
					break;
				case TSBStorageProviderType.ptRSASchannel:
					result = 12u;
					break;
				case TSBStorageProviderType.ptRSASignature:
					result = 2u;
					break;
				case TSBStorageProviderType.ptEnhancedDSSDH:
					result = 13u;
					break;
				case TSBStorageProviderType.ptEnhancedRSAAES:
					result = 24u;
					break;
				case TSBStorageProviderType.ptCryptoProGOST94:
					result = 71u;
					break;
				case TSBStorageProviderType.ptCryptoProGOST2001:
					result = 75u;
					break;
				default:
					if (Alg == 0)
					{
						result = 1u;
					}
					else if (Alg == 4)
					{
						result = 3u;
					}
					else if (Alg == 23)
					{
						result = 71u;
					}
					else if (Alg == 24)
					{
						result = 75u;
					}
					else
					{
						result = 13u;
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Clears Stores and fills it with the system store names reported for the access type. A
		/// GCHandle to the list is passed as the callback argument, and CBF adds each name to it.
		/// If the enumeration call fails, four fixed names are used instead. BeginUpdate is called
		/// twice and each call is matched by an EndUpdate.
		/// </summary>
		public static void FillAvailableStores(TElWinCertStorage.MetaClass Meta, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			Stores.BeginUpdate();
			try
			{
				Stores.Clear();
				uint dwFlags = Meta.SetupAccessRights(AccessType);
				GCHandle hHandle = GCHandle.Alloc(Stores);
				Stores.BeginUpdate();
				try
				{
					if (SBWinCrypt.__Global.CertEnumSystemStore(dwFlags, System.IntPtr.Zero, GCHandle.ToIntPtr(hHandle), new SBWinCrypt.PFN_CERT_ENUM_SYSTEM_STORE(SBWinCertStorage.__Global.CBF)) == 0)
					{
						Stores.Add("ROOT");
						Stores.Add("CA");
						Stores.Add("MY");
						Stores.Add("SPC");
					}
				}
				finally
				{
					hHandle.Free();
					Stores.EndUpdate();
				}
			}
			finally
			{
				Stores.EndUpdate();
			}
		}

		/// <summary>
		/// Clears Stores and fills it with the physical stores under SystemStore through the
		/// CBFPhysical callback. There is no fixed fallback, so a failed enumeration leaves the
		/// list empty.
		/// </summary>
		public static void FillAvailablePhysicalStores(TElWinCertStorage.MetaClass Meta, string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = TSBStorageAccessType.atCurrentUser)
		{
			Stores.BeginUpdate();
			try
			{
				Stores.Clear();
				IntPtr pUnmanaged;
				uint dwFlags = Meta.SetupAccessRights(AccessType);
				GCHandle hHandle = GCHandle.Alloc(Stores);
				try
				{
					pUnmanaged = Marshal.StringToCoTaskMemUni(SystemStore);
					SBWinCrypt.__Global.CertEnumPhysicalStore(pUnmanaged, dwFlags, GCHandle.ToIntPtr(hHandle), new SBWinCrypt.PFN_CERT_ENUM_PHYSICAL_STORE(SBWinCertStorage.__Global.CBFPhysical));
					Marshal.FreeCoTaskMem(pUnmanaged);
				}
				finally
				{
					hHandle.Free();
				}
			}
			finally
			{
				Stores.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the localized display name of a store. If an exception is handled rather than
		/// rethrown, the empty string is returned.
		/// </summary>
		public static string ResolveStoreFriendlyName(TElWinCertStorage.MetaClass Meta, string StoreName)
		{
			try
			{
				IntPtr pName = SBWinCrypt.__Global.CryptFindLocalizedName(StoreName);
				return Marshal.PtrToStringUni(pName);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return "";
			}
		}

		/// <summary>
		/// Runs the CryptoAPI import wizard with no preset file or target store. A non-zero result
		/// gives true.
		/// </summary>
		public static bool RunImportWizard(TElWinCertStorage.MetaClass Meta, IntPtr Owner)
		{
			bool result = SBWinCrypt.__Global.CryptUIWizImport(0u, Owner, 0, 0, System.IntPtr.Zero) != 0;
			return result;
		}
        

        /// <summary>
        /// Class-level companion of the storage. The singleton Instance is created in the static
        /// constructor. Its virtual lookups delegate to the static helpers above, and instance
        /// methods call them through GetMetaClass().
        /// </summary>
        public class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new SBWinCertStorage.TElWinCertStorage.MetaClass();
			}
            protected internal MetaClass() : base()
            {
            }
            
            public override Type ActualType()
			{
				return typeof(SBWinCertStorage.TElWinCertStorage);
            }
            
			
			/// <summary>
			/// The three lookups are virtual, so a derived metaclass can change the flag, name or
			/// type mapping used by every instance method.
			/// </summary>
			internal virtual uint SetupAccessRights(TSBStorageAccessType Access)
			{
				return SBWinCertStorage.TElWinCertStorage.AccessRightsFor(this, Access);
			}
			
			internal virtual string GetProviderString(TSBStorageProviderType Prov)
			{
				return SBWinCertStorage.TElWinCertStorage.ProviderNameFor(this, Prov);
			}
			
			internal virtual uint GetProviderType(TSBStorageProviderType Prov, int Alg)
			{
				return SBWinCertStorage.TElWinCertStorage.ProviderTypeFor(this, Prov, Alg);
            }

            public object @new(SBBaseClasses.TSBComponentBase AOwner)
			{
				return new SBWinCertStorage.TElWinCertStorage(AOwner);
			}

			public object @new()
			{
				return new SBWinCertStorage.TElWinCertStorage();
            }
            
			
			public virtual void GetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser)
			{
				SBWinCertStorage.TElWinCertStorage.FillAvailableStores(this, Stores, AccessType);
			}

			public virtual void GetAvailablePhysicalStores(string SystemStore, SBStringList.TElStringList Stores, TSBStorageAccessType AccessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser)
			{
				SBWinCertStorage.TElWinCertStorage.FillAvailablePhysicalStores(this, SystemStore, Stores, AccessType);
			}

			public virtual string GetStoreFriendlyName(string StoreName)
			{
				return SBWinCertStorage.TElWinCertStorage.ResolveStoreFriendlyName(this, StoreName);
			}
            
			public virtual bool ImportWizard(IntPtr Owner)
			{
				return SBWinCertStorage.TElWinCertStorage.RunImportWizard(this, Owner);
			}
			
		}
	}
}
