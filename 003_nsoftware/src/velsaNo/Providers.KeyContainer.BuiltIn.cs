/*
 * Keeps keys, certificates and data objects for the built-in crypto provider in one storage object
 * (FStorage), which is read from and written to a single file through an attached file system
 * adapter. Open and Update load the whole file and rebuild the FEntries list, which gives each
 * stored item a numeric handle. The Store, Add, Generate and Remove methods change only memory;
 * Commit or Persistentiate writes the full storage back. AcquireKey and AcquireObject link a
 * provider key or object to its entry, and removal by handle and Update refuse to run while such
 * links remain. Most methods start with CheckOpened and, when they change content, CheckWritable.
 */
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBCustomFSAdapter;
using SBSharedResource;
using SBStreams;
using SBStrUtils;
using SBStringList;
using SBUtils;
using System;
using System.Collections;
using System.IO;

namespace velsaNo
{
	/// <summary>
	/// Implements the provider's key container over a file. Its transactional mode means edits stay
	/// in FStorage until Commit writes them out.
	/// </summary>
	internal sealed class BuiltInFileKeyContainer : TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Set by CreateNew, Open and Update, and cleared by ResetContainer. CheckOpened throws
		/// while it is false.
		/// </summary>
		protected internal bool FOpened;

		/// <summary>
		/// Set from the caller's flag in Open, forced false by CreateNew, and restored by Update.
		/// CheckWritable and Commit refuse changes while it is true.
		/// </summary>
		protected internal bool FReadOnly;

		/// <summary>
		/// Taken from the shared pool in the constructor and given back in Destroy. Lock and Unlock
		/// wait on it for writing and then release it.
		/// </summary>
		protected internal TElSharedResource FSharedResource;

		/// <summary>
		/// Holds every stored item, the password callbacks and the file system adapter. All
		/// loading, saving and the item indexes used below go through it.
		/// </summary>
		protected internal JNX FStorage;

		/// <summary>
		/// Path passed to the adapter. An empty value marks an in-memory container, which
		/// GetIsPersistent reports as not persistent.
		/// </summary>
		protected internal string FFileName;

		/// <summary>
		/// Jwk entries, one per stored item. Each pairs a handle (J) with the storage item it was
		/// built from (y) and with the keys or objects acquired from it (b).
		/// </summary>
		protected internal ArrayList FEntries;

		/// <summary>
		/// Next value GetNextHandle hands out. It starts at 1 and goes back to 1 on every
		/// ResetContainer, so a handle is only meaningful until the next Close, Open or Update.
		/// </summary>
		protected internal long FNextHandle;

		/// <summary>
		/// True only for a non-empty file name; a null name counts as length 0. After CreateNew
		/// with an empty UID it is false until Persistentiate sets a name.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			string text = FFileName;
			int num;
			if (text != null)
			{
				num = text.Length;
			}
			else
			{
				num = 0;
			}
			return num != 0;
		}

		protected internal override bool GetIsReadOnly()
		{
			return FReadOnly;
		}

		/// <summary>
		/// Reports transactional even when the container was opened with kcamDefault.
		/// </summary>
		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			return TSBKeyContainerAccessMode.kcamTransactional;
		}

		/// <summary>
		/// Returns the file name, which is empty after ResetContainer and for a container created
		/// with an empty UID.
		/// </summary>
		protected internal override string GetID()
		{
			return FFileName;
		}

		/// <summary>
		/// Starts a new, writable container. A non-empty UID must name a file that does not exist
		/// yet; an empty UID leaves an in-memory container that Persistentiate can later tie to a
		/// file.
		/// </summary>
		protected internal override void CreateNew(bool DeleteExisting, string UID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			Stream stream = null;
			// Reset runs first so nothing from a previous open carries over, and so the new file
			// holds only what remains in storage after the reset.
			container.ResetContainer();
			string text = UID;
			int num;
			if (UID != null)
			{
				num = text.Length;
			}
			else
			{
				num = 0;
			}
			if (num > 0)
			{
				TElCustomFileSystemAdapter tElCustomFileSystemAdapter = FStorage.X();
				if (tElCustomFileSystemAdapter == null)
				{
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				}
				// An existing file is refused with 88141 rather than overwritten.
				if (tElCustomFileSystemAdapter.FileExists(UID))
				{
					throw new EElBuiltInCryptoProviderError(88141, "Container file already exists");
				}
				// A nonzero result from GetFileStream means the file could not be opened. The
				// stream is freed in the finally block even when saving throws.
				int fileStream = tElCustomFileSystemAdapter.GetFileStream(UID, 4u, TSBFileShareMode.ssmExclusive, ref stream);
				if (fileStream != 0)
				{
					throw new EElBuiltInCryptoProviderError(88142, "Cannot create container file");
				}
				try
				{
					container.SaveToStream(stream);
				}
				finally
				{
					object o = stream;
					SBUtils.__Global.FreeAndNil(ref o);
					stream = (Stream)o;
				}
				FFileName = UID;
			}
			else
			{
				FFileName = UID;
			}
			// Both branches end opened and writable, whatever the caller asked for.
			FOpened = true;
			FReadOnly = false;
		}

		/// <summary>
		/// Loads an existing container file. Only kcamDefault and kcamTransactional are accepted,
		/// which matches SupportsAccessMode.
		/// </summary>
		protected internal override void Open(string UID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			Stream stream = null;
			switch (AccessMode)
			{
			default:
				throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			case TSBKeyContainerAccessMode.kcamDefault:
			case TSBKeyContainerAccessMode.kcamTransactional:
				string text = UID;
				int num;
				if (UID != null)
				{
					num = text.Length;
				}
				else
				{
					num = 0;
				}
				// A null or empty UID has no file to load, so it is reported as not found.
				if (num == 0)
				{
					throw new EElBuiltInCryptoProviderError(88114, "Key container not found");
				}
				TElCustomFileSystemAdapter tElCustomFileSystemAdapter = FStorage.X();
				if (tElCustomFileSystemAdapter == null)
				{
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				}
				// The reset comes after the adapter check but before the file is opened. A failure
				// from here on therefore leaves the container with FOpened false and no entries.
				container.ResetContainer();
				// Opened with ssmDenyWrite while the file is read. The stream is freed in the
				// finally block once loading ends.
				int fileStream = tElCustomFileSystemAdapter.GetFileStream(UID, 1u, TSBFileShareMode.ssmDenyWrite, ref stream);
				if (fileStream != 0)
				{
					throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
				}
				try
				{
					container.LoadFromStream(stream);
					// Rebuilds FEntries from the freshly loaded storage so that every loaded item
					// gets a handle.
					container.SynchronizeEntries(UpdateOnOpen: true);
				}
				finally
				{
					object o = stream;
					SBUtils.__Global.FreeAndNil(ref o);
					stream = (Stream)o;
				}
				// These fields are set only after a successful load, so FOpened stays false when
				// loading throws.
				FOpened = true;
				FReadOnly = ReadOnly;
				FFileName = UID;
				break;
			}
		}

		/// <summary>
		/// Drops all in-memory content and entries without writing anything, so changes not yet
		/// committed are lost.
		/// </summary>
		protected internal override void Close(TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.ResetContainer();
		}

		/// <summary>
		/// Closes the container and removes its file. The name is saved first because Close resets
		/// FFileName to empty.
		/// </summary>
		protected internal override void Delete(TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			string fileName = FFileName;
			Close();
			// The adapter is looked up after Close, so a missing adapter throws only after the
			// container is already closed.
			TElCustomFileSystemAdapter tElCustomFileSystemAdapter = FStorage.X();
			if (tElCustomFileSystemAdapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			tElCustomFileSystemAdapter.FileDelete(fileName);
		}

		/// <summary>
		/// Shared by ListKeys and ListObjects. It walks FEntries in order, asks MFunction whether
		/// each entry matches, skips the first StartIndex matches and then adds up to Count handles
		/// to SL; a negative Count means no limit. Example: with six matches, StartIndex 2 and
		/// Count 3, matches 2, 3 and 4 are listed and 3 is returned. The return value counts listed
		/// handles even when SL is null.
		/// </summary>
		protected internal int ListEntries(TElStringList SL, byte[] B, string Context, int StartIndex, int Count, JwP MFunction, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			int num = 0;
			int num2 = 0;
			string text = Context;
			int num3;
			if (Context != null)
			{
				num3 = text.Length;
			}
			else
			{
				num3 = 0;
			}
			long value;
			Jwk jwk;
			// A non-empty Context is parsed as a handle, and its entry goes to the matcher as
			// Issuer. An unknown handle gives null, which both matchers treat as no issuer filter.
			if (num3 > 0)
			{
				value = SBCryptoProvUtils.__Global.GetInt64PropFromString(Context);
				jwk = container.FindEntry(value);
			}
			else
			{
				jwk = null;
			}
			int num4 = FEntries.Count - 1;
			int i = 0;
			if (i <= num4)
			{
				num4++;
				do
				{
					// With a null MFunction nothing matches, so the result is 0.
					if (MFunction != null && MFunction(this, FEntries[i] as Jwk, B, jwk, null, Params))
					{
						// num2 counts every match, listed or not, so StartIndex is measured in
						// matches rather than in entries.
						if (num2 >= StartIndex && (num < Count || Count < 0))
						{
							if (SL != null)
							{
								SL.Add(SBCryptoProvUtils.__Global.GetStringFromInt64((FEntries[i] as Jwk).J));
							}
							num++;
						}
						num2++;
					}
					i++;
				}
				while (i != num4);
			}
			return num;
		}

		/// <summary>
		/// Match test for ListKeys. Any non-empty ObjType rejects every entry. Otherwise the entry
		/// must pass n(), then the key ID and subject filters from Params, then the Issuer test.
		/// </summary>
		protected internal bool KeyEntryMatches(object cont, Jwk Obj, byte[] ObjType, Jwk Issuer, object Context, TElCPParameters Params)
		{
			byte[] array = ObjType;
			int num;
			if (ObjType != null)
			{
				num = array.Length;
			}
			else
			{
				num = 0;
			}
			bool flag;
			if (num > 0)
			{
				flag = false;
			}
			else
			{
				// An empty ID or subject parameter means that filter is not applied. A non-empty
				// one must equal the stored bytes (L() for the ID, w() for the subject) exactly.
				flag = Obj.n();
				if (flag && Params != null)
				{
					byte[] bufferTypeParameter = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
					byte[] array2 = bufferTypeParameter;
					int num2;
					if (array2 != null)
					{
						num2 = array2.Length;
					}
					else
					{
						num2 = 0;
					}
					if (num2 > 0)
					{
						flag = SBBufferUtils.__Global.CompareContent(Obj.L(), bufferTypeParameter);
					}
					if (flag)
					{
						bufferTypeParameter = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
						byte[] array3 = bufferTypeParameter;
						int num3;
						if (array3 != null)
						{
							num3 = array3.Length;
						}
						else
						{
							num3 = 0;
						}
						if (num3 > 0)
						{
							flag = SBBufferUtils.__Global.CompareContent(Obj.w(), bufferTypeParameter);
						}
					}
				}
				// Issuer test. The issuer's own entry (same handle) always matches. Any other
				// entry matches only when its item is a Jws and its L() bytes equal the issuer's,
				// provided the issuer passes both n() and q(), or passes X(); otherwise it is
				// rejected.
				if (flag && Issuer != null)
				{
					if (Obj.J == Issuer.J)
					{
						flag = true;
					}
					else if (Obj.y is Jws)
					{
						if (Issuer.n() && Issuer.q())
						{
							flag = SBBufferUtils.__Global.CompareContent(Obj.L(), Issuer.L());
						}
						else if (Issuer.X())
						{
							flag = SBBufferUtils.__Global.CompareContent(Obj.L(), Issuer.L());
						}
						else
						{
							flag = false;
						}
					}
					else
					{
						flag = false;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Match test for ListObjects. Entries whose item is a Jws never match. The others are
		/// filtered by ObjType, then by the ID, subject and issuer parameters when X() holds, then
		/// by Issuer.
		/// </summary>
		protected internal bool ObjectEntryMatches(object cont, Jwk Obj, byte[] ObjType, Jwk Issuer, object Context, TElCPParameters Params)
		{
			bool flag = !(Obj.y is Jws);
			bool num;
			if (flag)
			{
				byte[] array = ObjType;
				int num2;
				if (ObjType != null)
				{
					num2 = array.Length;
				}
				else
				{
					num2 = 0;
				}
				num = num2 > 0;
			}
			else
			{
				num = false;
			}
			// With an empty ObjType the type check is skipped and a non-Jws entry stays a
			// candidate. A certificate type requires X(), a data type requires P(), and any other
			// type rejects the entry.
			if (num)
			{
				if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				{
					flag = Obj.X();
				}
				else if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				{
					flag = Obj.P();
				}
				else
				{
					flag = false;
				}
			}
			// Parameter filters run only for entries that pass X(); other matching entries ignore
			// the ID, subject and issuer parameters. Each non-empty parameter must equal the
			// stored bytes (L(), w() or G()).
			if (flag && Obj.X() && Params != null)
			{
				byte[] bufferTypeParameter = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
				byte[] array2 = bufferTypeParameter;
				int num3;
				if (array2 != null)
				{
					num3 = array2.Length;
				}
				else
				{
					num3 = 0;
				}
				if (num3 > 0)
				{
					flag = SBBufferUtils.__Global.CompareContent(Obj.L(), bufferTypeParameter);
				}
				if (flag)
				{
					bufferTypeParameter = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
					byte[] array3 = bufferTypeParameter;
					int num4;
					if (array3 != null)
					{
						num4 = array3.Length;
					}
					else
					{
						num4 = 0;
					}
					if (num4 > 0)
					{
						flag = SBBufferUtils.__Global.CompareContent(Obj.w(), bufferTypeParameter);
					}
					if (flag)
					{
						bufferTypeParameter = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ISSUER, SBUtils.__Global.EmptyArray());
						byte[] array4 = bufferTypeParameter;
						int num5;
						if (array4 != null)
						{
							num5 = array4.Length;
						}
						else
						{
							num5 = 0;
						}
						if (num5 > 0)
						{
							flag = SBBufferUtils.__Global.CompareContent(Obj.G(), bufferTypeParameter);
						}
					}
				}
			}
			// Unlike KeyEntryMatches, an X() entry still matches when its issuer passes neither
			// q() nor X(). The issuer's own entry always matches.
			if (flag && Issuer != null)
			{
				if (Obj.J == Issuer.J)
				{
					flag = true;
				}
				else if (Obj.X())
				{
					if (Issuer.q())
					{
						flag = SBBufferUtils.__Global.CompareContent(Obj.L(), Issuer.L());
					}
					else if (Issuer.X())
					{
						flag = SBBufferUtils.__Global.CompareContent(Obj.L(), Issuer.L());
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = false;
				}
			}
			return flag;
		}

		/// <summary>
		/// Guard run at the start of most operations; it throws 88116 when no container is open.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!FOpened)
			{
				throw new EElBuiltInCryptoProviderError(88116, "Container not opened");
			}
		}

		/// <summary>
		/// Guard for changing operations. It does not look at FOpened, so callers run CheckOpened
		/// before it.
		/// </summary>
		protected internal void CheckWritable()
		{
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
		}

		/// <summary>
		/// Exports the secret material of Key in standard format and writes it, with its label, ID
		/// and subject, as a new storage item. Returns the handle of the new entry; the change
		/// stays in memory until Commit.
		/// </summary>
		protected internal string StoreSecretKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			byte[] Props = null;
			container.CheckOpened();
			container.CheckWritable();
			TElCPParameters tElCPParameters = new TElCPParameters();
			int ActualSize;
			object o;
			try
			{
				tElCPParameters.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				ActualSize = 0;
				// Two-pass export. The first call is made with a zero size to learn ActualSize and
				// the buffer is sized to it; the second call fills the buffer, and the final
				// SetLength trims it to the size reported then.
				Key.ExportSecret(ref Props, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize);
				Key.ExportSecret(ref Props, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize);
			}
			finally
			{
				// The temporary export parameters are freed even when an export throws.
				o = tElCPParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				tElCPParameters = (TElCPParameters)o;
			}
			byte[] array;
			byte[] array2;
			byte[] array3;
			if (Params != null)
			{
				array = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				array2 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				array3 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				array = SBUtils.__Global.EmptyArray();
				array2 = SBUtils.__Global.EmptyArray();
				array3 = SBUtils.__Global.EmptyArray();
			}
			byte[] array4 = array3;
			int num;
			if (array3 != null)
			{
				num = array4.Length;
			}
			else
			{
				num = 0;
			}
			// When no ID is given and AutoGenerateKeyIDs is on, a generated ID is stored, so the
			// key can still be found through the ID filter in KeyEntryMatches.
			if (num == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				array3 = ((TElBuiltInCryptoProvider)FCryptoProvider).GenerateKeyID();
			}
			// The int from P is the index for every following uk call on this item. The 4 passed
			// to s here differs from the 2 and 1 used by StoreKeyPair and StorePublicKey.
			int num2 = FStorage.P();
			FStorage.uk(num2).q().s(4);
			FStorage.uk(num2).q().e(Key.Algorithm);
			FStorage.uk(num2).q().P(Props);
			byte[] array5 = array;
			int num3;
			if (array != null)
			{
				num3 = array5.Length;
			}
			else
			{
				num3 = 0;
			}
			// Each attribute is added only when it is non-empty: the label under V, the ID under H
			// and the subject under i.
			if (num3 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			byte[] array6 = array3;
			int num4;
			if (array3 != null)
			{
				num4 = array6.Length;
			}
			else
			{
				num4 = 0;
			}
			if (num4 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array3, 4);
			}
			byte[] array7 = array2;
			int num5;
			if (array2 != null)
			{
				num5 = array7.Length;
			}
			else
			{
				num5 = 0;
			}
			if (num5 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.i, array2, 4);
			}
			FStorage.uk(num2).q().G();
			// The handle is drawn only after the item is written, so a throw above adds no entry
			// and uses up no handle.
			long j = container.GetNextHandle();
			FEntries.Add(new Jwk(j, FStorage.uk(num2), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(j);
		}

		/// <summary>
		/// Stores the private material of Key and the public material of PubKey as two storage
		/// items that share the same label, ID and subject. Both handles are returned through the
		/// ref parameters; with a null PubKey, both parts are exported from Key.
		/// </summary>
		protected internal void StoreKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey Key, ref string PubKeyHandle, ref string KeyHandle, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			byte[] Props = null;
			byte[] Props2 = null;
			container.CheckOpened();
			container.CheckWritable();
			// The outputs are cleared first, so after any throw the caller sees empty handles
			// rather than stale ones.
			PubKeyHandle = "";
			KeyHandle = "";
			if (Key == null)
			{
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
			}
			if (PubKey == null)
			{
				PubKey = Key;
			}
			TElCPParameters tElCPParameters = new TElCPParameters();
			int ActualSize;
			int ActualSize2;
			object o;
			try
			{
				tElCPParameters.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				ActualSize = 0;
				Key.ExportSecret(ref Props2, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props2, ActualSize);
				Key.ExportSecret(ref Props2, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props2, ActualSize);
				ActualSize2 = 0;
				PubKey.ExportPublic(ref Props, 0, ref ActualSize2, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize2);
				PubKey.ExportPublic(ref Props, 0, ref ActualSize2, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize2);
			}
			finally
			{
				o = tElCPParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				tElCPParameters = (TElCPParameters)o;
			}
			byte[] array;
			byte[] array2;
			byte[] array3;
			if (Params != null)
			{
				array = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				array2 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				array3 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				array = SBUtils.__Global.EmptyArray();
				array2 = SBUtils.__Global.EmptyArray();
				array3 = SBUtils.__Global.EmptyArray();
			}
			byte[] array4 = array3;
			int num;
			if (array3 != null)
			{
				num = array4.Length;
			}
			else
			{
				num = 0;
			}
			// The ID, whether given or generated, is written to both items, so an ID filter in
			// ListKeys finds both halves of the pair.
			if (num == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				array3 = ((TElBuiltInCryptoProvider)FCryptoProvider).GenerateKeyID();
			}
			// The private item is written first, with 2 passed to s; the public item follows with
			// 1. Each is filled through its own index from P.
			int num2 = FStorage.P();
			FStorage.uk(num2).q().s(2);
			FStorage.uk(num2).q().e(Key.Algorithm);
			FStorage.uk(num2).q().P(Props2);
			byte[] array5 = array;
			int num3;
			if (array != null)
			{
				num3 = array5.Length;
			}
			else
			{
				num3 = 0;
			}
			if (num3 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			byte[] array6 = array3;
			int num4;
			if (array3 != null)
			{
				num4 = array6.Length;
			}
			else
			{
				num4 = 0;
			}
			if (num4 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array3, 4);
			}
			byte[] array7 = array2;
			int num5;
			if (array2 != null)
			{
				num5 = array7.Length;
			}
			else
			{
				num5 = 0;
			}
			if (num5 > 0)
			{
				FStorage.uk(num2).q().lI().Add(SBCryptoProvBuiltIn.__Global.i, array2, 4);
			}
			FStorage.uk(num2).q().G();
			int num6 = FStorage.P();
			FStorage.uk(num6).q().s(1);
			FStorage.uk(num6).q().e(PubKey.Algorithm);
			FStorage.uk(num6).q().P(Props);
			byte[] array8 = array;
			int num7;
			if (array != null)
			{
				num7 = array8.Length;
			}
			else
			{
				num7 = 0;
			}
			if (num7 > 0)
			{
				FStorage.uk(num6).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			byte[] array9 = array3;
			int num8;
			if (array3 != null)
			{
				num8 = array9.Length;
			}
			else
			{
				num8 = 0;
			}
			if (num8 > 0)
			{
				FStorage.uk(num6).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array3, 4);
			}
			byte[] array10 = array2;
			int num9;
			if (array2 != null)
			{
				num9 = array10.Length;
			}
			else
			{
				num9 = 0;
			}
			if (num9 > 0)
			{
				FStorage.uk(num6).q().lI().Add(SBCryptoProvBuiltIn.__Global.i, array2, 4);
			}
			FStorage.uk(num6).q().G();
			// The private entry gets the lower handle. With FNextHandle at 5, KeyHandle is built
			// from 5 and PubKeyHandle from 6, and FNextHandle ends at 7.
			long j = container.GetNextHandle();
			long j2 = container.GetNextHandle();
			FEntries.Add(new Jwk(j, FStorage.uk(num2), true));
			FEntries.Add(new Jwk(j2, FStorage.uk(num6), true));
			KeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(j);
			PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(j2);
		}

		/// <summary>
		/// Stores only the public part of PubKey, even when the key also holds private material,
		/// and returns the new handle. AddKey sends every public-key algorithm here.
		/// </summary>
		protected internal string StorePublicKey(TElCustomCryptoKey PubKey, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			byte[] Props = null;
			container.CheckOpened();
			container.CheckWritable();
			string result = "";
			TElCPParameters tElCPParameters = new TElCPParameters();
			int ActualSize;
			object o;
			try
			{
				tElCPParameters.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				ActualSize = 0;
				PubKey.ExportPublic(ref Props, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize);
				PubKey.ExportPublic(ref Props, 0, ref ActualSize, tElCPParameters);
				SBUtils.__Global.SetLength(ref Props, ActualSize);
			}
			finally
			{
				o = tElCPParameters;
				SBUtils.__Global.FreeAndNil(ref o);
				tElCPParameters = (TElCPParameters)o;
			}
			byte[] array;
			byte[] array2;
			byte[] array3;
			if (Params != null)
			{
				array = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				array2 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				array3 = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				array = SBUtils.__Global.EmptyArray();
				array2 = SBUtils.__Global.EmptyArray();
				array3 = SBUtils.__Global.EmptyArray();
			}
			byte[] array4 = array3;
			int num;
			if (array3 != null)
			{
				num = array4.Length;
			}
			else
			{
				num = 0;
			}
			if (num == 0 && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				array3 = ((TElBuiltInCryptoProvider)FCryptoProvider).GenerateKeyID();
			}
			int idx = FStorage.P();
			FStorage.uk(idx).q().s(1);
			FStorage.uk(idx).q().e(PubKey.Algorithm);
			FStorage.uk(idx).q().P(Props);
			byte[] array5 = array;
			int num2;
			if (array != null)
			{
				num2 = array5.Length;
			}
			else
			{
				num2 = 0;
			}
			if (num2 > 0)
			{
				FStorage.uk(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			byte[] array6 = array3;
			int num3;
			if (array3 != null)
			{
				num3 = array6.Length;
			}
			else
			{
				num3 = 0;
			}
			if (num3 > 0)
			{
				FStorage.uk(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array3, 4);
			}
			byte[] array7 = array2;
			int num4;
			if (array2 != null)
			{
				num4 = array7.Length;
			}
			else
			{
				num4 = 0;
			}
			if (num4 > 0)
			{
				FStorage.uk(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.i, array2, 4);
			}
			FStorage.uk(idx).q().G();
			long num5 = container.GetNextHandle();
			FEntries.Add(new Jwk(num5, FStorage.uk(idx), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(num5);
		}

		/// <summary>
		/// Generates a new key inside a temporary provider key, stores its exported form and
		/// returns the handle. The temporary key is released in finally whether storing succeeds or
		/// not, so only the stored form remains.
		/// </summary>
		protected internal string GenerateSecretKeyInternal(int Algorithm, int KeyBits, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElBuiltInCryptoProvider tElBuiltInCryptoProvider = (TElBuiltInCryptoProvider)FCryptoProvider;
			TElCustomCryptoKey key = tElBuiltInCryptoProvider.CreateKey(Algorithm, 0, null);
			try
			{
				key.Generate(KeyBits, Params, null, null);
				return container.StoreSecretKey(key, Params);
			}
			finally
			{
				tElBuiltInCryptoProvider.ReleaseKey(ref key);
			}
		}

		/// <summary>
		/// Same pattern for key pairs. StoreKeyPair gets null for PubKey, so the generated key
		/// supplies both the private and the public part.
		/// </summary>
		protected internal void GenerateKeyPairInternal(int Algorithm, int KeyBits, ref string PubKeyHandle, ref string KeyHandle, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElBuiltInCryptoProvider tElBuiltInCryptoProvider = (TElBuiltInCryptoProvider)FCryptoProvider;
			TElCustomCryptoKey key = tElBuiltInCryptoProvider.CreateKey(Algorithm, 0, null);
			try
			{
				key.Generate(KeyBits, Params, null, null);
				container.StoreKeyPair(null, key, ref PubKeyHandle, ref KeyHandle, Params);
			}
			finally
			{
				tElBuiltInCryptoProvider.ReleaseKey(ref key);
			}
		}

		/// <summary>
		/// Adds Count bytes of Cert, starting at Offset, as a new item of type
		/// SB_OBJTYPE_X509CERTIFICATE and returns its handle. The ID is read from the key property
		/// SB_KEYPROP_ID, while label, subject, issuer and serial number come from the object
		/// properties.
		/// </summary>
		protected internal string StoreCertificate(byte[] Cert, int Offset, int Count, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElBuiltInCryptoProvider tElBuiltInCryptoProvider = (TElBuiltInCryptoProvider)FCryptoProvider;
			// The int from M is the index used with uu for this item; object items are indexed
			// through uu, key items through uk.
			int idx = FStorage.M();
			FStorage.uu(idx).q().e(SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
			FStorage.uu(idx).q().s(SBBufferUtils.__Global.CloneArray(Cert, Offset, Count));
			byte[] array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			byte[] array2 = array;
			int num;
			if (array != null)
			{
				num = array2.Length;
			}
			else
			{
				num = 0;
			}
			if (num == 0 && tElBuiltInCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				array = tElBuiltInCryptoProvider.GenerateKeyID();
			}
			byte[] array3 = array;
			int num2;
			if (array != null)
			{
				num2 = array3.Length;
			}
			else
			{
				num2 = 0;
			}
			// As with keys, each attribute is added only when it is non-empty: ID under H, label
			// under V, subject under i, issuer under r and serial number under M.
			if (num2 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array, 4);
			}
			array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			byte[] array4 = array;
			int num3;
			if (array != null)
			{
				num3 = array4.Length;
			}
			else
			{
				num3 = 0;
			}
			if (num3 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT, SBUtils.__Global.EmptyArray());
			byte[] array5 = array;
			int num4;
			if (array != null)
			{
				num4 = array5.Length;
			}
			else
			{
				num4 = 0;
			}
			if (num4 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.i, array, 4);
			}
			array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_ISSUER, SBUtils.__Global.EmptyArray());
			byte[] array6 = array;
			int num5;
			if (array != null)
			{
				num5 = array6.Length;
			}
			else
			{
				num5 = 0;
			}
			if (num5 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.r, array, 4);
			}
			array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER, SBUtils.__Global.EmptyArray());
			byte[] array7 = array;
			int num6;
			if (array != null)
			{
				num6 = array7.Length;
			}
			else
			{
				num6 = 0;
			}
			if (num6 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.M, array, 4);
			}
			FStorage.uu(idx).q().G();
			// The handle is drawn after the item is written, the same as for keys.
			long num7 = container.GetNextHandle();
			FEntries.Add(new Jwk(num7, FStorage.uu(idx), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(num7);
		}

		/// <summary>
		/// Same as StoreCertificate but for the data object type, and only the ID and the label are
		/// recorded.
		/// </summary>
		protected internal string StoreData(byte[] Data, int Offset, int Count, TElCPParameters Params)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElBuiltInCryptoProvider tElBuiltInCryptoProvider = (TElBuiltInCryptoProvider)FCryptoProvider;
			int idx = FStorage.M();
			FStorage.uu(idx).q().e(SBCryptoProv.__Global.SB_OBJTYPE_DATA);
			FStorage.uu(idx).q().s(SBBufferUtils.__Global.CloneArray(Data, Offset, Count));
			byte[] array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
			byte[] array2 = array;
			int num;
			if (array != null)
			{
				num = array2.Length;
			}
			else
			{
				num = 0;
			}
			if (num == 0 && tElBuiltInCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				array = tElBuiltInCryptoProvider.GenerateKeyID();
			}
			byte[] array3 = array;
			int num2;
			if (array != null)
			{
				num2 = array3.Length;
			}
			else
			{
				num2 = 0;
			}
			if (num2 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.H, array, 4);
			}
			array = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_LABEL, SBUtils.__Global.EmptyArray());
			byte[] array4 = array;
			int num3;
			if (array != null)
			{
				num3 = array4.Length;
			}
			else
			{
				num3 = 0;
			}
			if (num3 > 0)
			{
				FStorage.uu(idx).q().lI().Add(SBCryptoProvBuiltIn.__Global.V, array, 4);
			}
			FStorage.uu(idx).q().G();
			long num4 = container.GetNextHandle();
			FEntries.Add(new Jwk(num4, FStorage.uu(idx), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(num4);
		}

		/// <summary>
		/// Passes the adapter to FStorage. CreateNew, Open, Update, Commit, Delete and
		/// Persistentiate later fetch it back with X().
		/// </summary>
		protected internal void AttachFileSystemAdapter(TElCustomFileSystemAdapter A)
		{
			FStorage.uO(A);
		}

		/// <summary>
		/// Returns the container to a closed, empty state. Storage is cleared, both flags go off,
		/// the file name becomes empty, the handle counter goes back to 1, and every entry is freed
		/// before the list is emptied.
		/// </summary>
		protected internal void ResetContainer()
		{
			FStorage.h();
			FOpened = false;
			FReadOnly = false;
			FFileName = "";
			FNextHandle = 1L;
			int num = FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					Jwk jwk = FEntries[i] as Jwk;
					jwk.Free();
					i++;
				}
				while (i != num);
			}
			FEntries.Clear();
		}

		/// <summary>
		/// Writes the whole storage to the stream. The caller opens and frees the stream.
		/// </summary>
		protected internal void SaveToStream(Stream A)
		{
			FStorage.kZ(A);
		}

		/// <summary>
		/// Reads the whole storage from the stream. The caller opens and frees the stream and
		/// rebuilds the entries afterwards with SynchronizeEntries.
		/// </summary>
		protected internal void LoadFromStream(Stream A)
		{
			FStorage.kB(A);
		}

		/// <summary>
		/// Brings FEntries in line with the items now in storage. Every entry is first unmarked.
		/// Each key item (through uk) and each object item (through uu) then either marks the entry
		/// it equals by reference or gets a new entry with a fresh handle. Entries still unmarked
		/// at the end are freed. With UpdateOnOpen true, as Open and Update call it, the list is
		/// emptied first.
		/// </summary>
		protected internal void SynchronizeEntries(bool UpdateOnOpen)
		{
			BuiltInFileKeyContainer container = this;
			int num;
			int i;
			Jwk jwk;
			if (UpdateOnOpen)
			{
				num = FEntries.Count - 1;
				i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						jwk = FEntries[i] as Jwk;
						jwk.Free();
						i++;
					}
					while (i != num);
				}
				FEntries.Clear();
			}
			// gnm is the mark used for this pass. It is cleared on every remaining entry before
			// the scans.
			num = FEntries.Count - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					(FEntries[i] as Jwk).gnm = false;
					i++;
				}
				while (i != num);
			}
			// Key items are scanned before object items, so after a load new handles go to key
			// items first.
			num = FStorage.U() - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				bool flag;
				int num2;
				int j;
				do
				{
					flag = false;
					num2 = FEntries.Count - 1;
					j = 0;
					if (j <= num2)
					{
						num2++;
						do
						{
							if ((object)FStorage.uk(i) == FEntries[j])
							{
								(FEntries[j] as Jwk).gnm = true;
								flag = true;
								break;
							}
							j++;
						}
						while (j != num2);
					}
					if (!flag)
					{
						FEntries.Add(new Jwk(container.GetNextHandle(), FStorage.uk(i), true));
					}
					i++;
				}
				while (i != num);
			}
			num = FStorage.z() - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				bool flag2;
				int num3;
				int j2;
				do
				{
					flag2 = false;
					num3 = FEntries.Count - 1;
					j2 = 0;
					if (j2 <= num3)
					{
						num3++;
						do
						{
							if ((object)FStorage.uu(i) == FEntries[j2])
							{
								(FEntries[j2] as Jwk).gnm = true;
								flag2 = true;
								break;
							}
							j2++;
						}
						while (j2 != num3);
					}
					if (!flag2)
					{
						FEntries.Add(new Jwk(container.GetNextHandle(), FStorage.uu(i), true));
					}
					i++;
				}
				while (i != num);
			}
			// The index advances only when nothing is removed, because RemoveAt shifts later
			// entries down. A counting loop would skip the entry after each removal.
			i = 0;
			while (true)
			{
				if (i >= FEntries.Count)
				{
					break;
				}
				if (!(FEntries[i] as Jwk).gnm)
				{
					jwk = FEntries[i] as Jwk;
					jwk.Free();
					FEntries.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Returns the current counter and then advances it: the first call after a reset returns 1
		/// and leaves 2. The counter never goes down between resets, so no handle repeats within
		/// one open session.
		/// </summary>
		protected internal long GetNextHandle()
		{
			long result = FNextHandle;
			FNextHandle++;
			return result;
		}

		/// <summary>
		/// Linear search by handle. Returns the first entry with that handle, or null when none has
		/// it.
		/// </summary>
		protected internal Jwk FindEntry(long ID)
		{
			Jwk result = null;
			int num = FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((FEntries[i] as Jwk).J == ID)
					{
						result = (FEntries[i] as Jwk);
						break;
					}
					i++;
				}
				while (i != num);
			}
			return result;
		}

		/// <summary>
		/// Callback registered with FStorage in the constructor. It forwards the request to the
		/// provider's FOnProtectionPasswordNeeded event, wrapping BagItem and Container in a
		/// temporary Jww that is freed after the call. With no handler, both passwords come back
		/// empty and SkipBag is false.
		/// </summary>
		protected internal void HandleProtectionPasswordNeeded(object Sender, JNo Container, JwU BagItem, ref string OldPassword, ref string NewPassword, ref bool SkipBag)
		{
			BuiltInFileKeyContainer container = this;
			if (container.CryptoProvider is TElBuiltInCryptoProvider && ((TElBuiltInCryptoProvider)container.CryptoProvider).FOnProtectionPasswordNeeded != null)
			{
				Jww jww = new Jww(BagItem, Container);
				try
				{
					((TElBuiltInCryptoProvider)container.CryptoProvider).FOnProtectionPasswordNeeded.Invoke(this, jww, ref OldPassword, ref NewPassword, ref SkipBag);
				}
				finally
				{
					object o = jww;
					SBUtils.__Global.FreeAndNil(ref o);
					jww = (Jww)o;
				}
			}
			else
			{
				OldPassword = "";
				NewPassword = "";
				SkipBag = false;
			}
		}

		/// <summary>
		/// Same forwarding for FOnUnprotectionPasswordNeeded. OldPassword is passed in by value,
		/// and only NewPassword and SkipBag flow back. With no handler, NewPassword is empty and
		/// SkipBag is false.
		/// </summary>
		protected internal void HandleUnprotectionPasswordNeeded(object Sender, JNo Container, JwU BagItem, string OldPassword, ref string NewPassword, ref bool SkipBag)
		{
			BuiltInFileKeyContainer container = this;
			if (container.CryptoProvider is TElBuiltInCryptoProvider && ((TElBuiltInCryptoProvider)container.CryptoProvider).FOnUnprotectionPasswordNeeded != null)
			{
				Jww jww = new Jww(BagItem, Container);
				try
				{
					((TElBuiltInCryptoProvider)container.CryptoProvider).FOnUnprotectionPasswordNeeded.Invoke(this, jww, OldPassword, ref NewPassword, ref SkipBag);
				}
				finally
				{
					object o = jww;
					SBUtils.__Global.FreeAndNil(ref o);
					jww = (Jww)o;
				}
			}
			else
			{
				NewPassword = "";
				SkipBag = false;
			}
		}

		/// <summary>
		/// Forwards to FOnUnprotectionPasswordInvalid so the handler can choose to skip the bag.
		/// With no handler, SkipBag is set to false.
		/// </summary>
		protected internal void HandleUnprotectionPasswordInvalid(object Sender, JNo Container, JwU BagItem, ref bool SkipBag)
		{
			BuiltInFileKeyContainer container = this;
			if (container.CryptoProvider is TElBuiltInCryptoProvider && ((TElBuiltInCryptoProvider)container.CryptoProvider).FOnUnprotectionPasswordInvalid != null)
			{
				Jww jww = new Jww(BagItem, Container);
				try
				{
					((TElBuiltInCryptoProvider)container.CryptoProvider).FOnUnprotectionPasswordInvalid.Invoke(this, jww, ref SkipBag);
				}
				finally
				{
					object o = jww;
					SBUtils.__Global.FreeAndNil(ref o);
					jww = (Jww)o;
				}
			}
			else
			{
				SkipBag = false;
			}
		}

		/// <summary>
		/// Agrees with Open, which throws 88115 for any other mode.
		/// </summary>
		public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			switch (Mode)
			{
			case TSBKeyContainerAccessMode.kcamDefault:
			case TSBKeyContainerAccessMode.kcamTransactional:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Sets up the closed, empty state and registers the three password callbacks with
		/// FStorage. Password requests raised while storage is read or written then reach the
		/// provider's events.
		/// </summary>
		public BuiltInFileKeyContainer(TElCustomCryptoProvider CP)
			: base(CP)
		{
			FOpened = false;
			FReadOnly = false;
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FStorage = new JNX(CP);
			FStorage.uA(new Jwi(HandleProtectionPasswordNeeded));
			FStorage.uV(new Jwr(HandleUnprotectionPasswordNeeded));
			FStorage.uC(new JwM(HandleUnprotectionPasswordInvalid));
			FEntries = new ArrayList();
			FNextHandle = 1L;
		}

		/// <summary>
		/// ResetContainer runs first, so the entries are freed while FStorage still exists. After
		/// that the shared resource goes back to the pool, then storage and the list are freed.
		/// </summary>
		public override void Destroy()
		{
			BuiltInFileKeyContainer container = this;
			container.ResetContainer();
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref container.FSharedResource);
			object o = FStorage;
			SBUtils.__Global.FreeAndNil(ref o);
			FStorage = (JNX)o;
			o = FEntries;
			SBUtils.__Global.FreeAndNil(ref o);
			FEntries = (ArrayList)o;
			base.Destroy();
		}

		/// <summary>
		/// Builds a provider key from the stored item of the entry with this handle, links the key
		/// to the entry and returns it; the caller gives it back through ReleaseKey. An entry whose
		/// item is not a Jws throws 88085, and an unknown handle throws 88117.
		/// </summary>
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			long int64PropFromString = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle);
			TElCustomCryptoKey tElCustomCryptoKey = null;
			int num = FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					Jwk entry = FEntries[i] as Jwk;
					if (entry.J == int64PropFromString)
					{
						if (!(entry.y is Jws))
						{
							throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
						}
						Jws keyItem = entry.y as Jws;
						JwJ keyBag = keyItem.o() as JwJ;
						// When lk() is false, kF is run on the bag and the lo() chain is followed
						// to its last element. That element's type, algorithm and data are used
						// from here on.
						if (!keyBag.lk())
						{
							FStorage.kF(keyBag);
							while (keyBag.lo() != null)
							{
								keyBag = (keyBag.lo() as JwJ);
							}
						}
						// Only U() values 1 to 4 pass. Below, 4 and 2 are imported as secret
						// material and 1 as public material.
						if (keyBag.U() != 1 && keyBag.U() != 2 && keyBag.U() != 3 && keyBag.U() != 4)
						{
							throw new EElBuiltInCryptoProviderError(88146, "Unsupported key type");
						}
						// The key type comes from the algorithm f() recorded in the bag, not from
						// Params.
						tElCustomCryptoKey = FCryptoProvider.CreateKey(keyBag.f(), 0, null);
						// FHandle, FKeyContainer and FContext tie the key to this entry.
						// ReleaseKey and RemoveKey check FKeyContainer and reach the entry through
						// FContext.
						try
						{
							((TElBuiltInCryptoKey)tElCustomCryptoKey).FHandle = int64PropFromString;
							((TElBuiltInCryptoKey)tElCustomCryptoKey).FKeyContainer = this;
							((TElBuiltInCryptoKey)tElCustomCryptoKey).FContext = entry;
							byte[] keyData = keyBag.q;
							TElCPParameters tElCPParameters = new TElCPParameters();
							try
							{
								tElCPParameters.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
								int num2;
								if (keyData != null)
								{
									num2 = keyData.Length;
								}
								else
								{
									num2 = 0;
								}
								if (keyBag.U() == 4)
								{
									tElCustomCryptoKey.ImportSecret(keyData, 0, num2, tElCPParameters);
								}
								else if (keyBag.U() == 1)
								{
									tElCustomCryptoKey.ImportPublic(keyData, 0, num2, tElCPParameters);
								}
								else if (keyBag.U() == 2)
								{
									tElCustomCryptoKey.ImportSecret(keyData, 0, num2, tElCPParameters);
								}
							}
							finally
							{
								object o = tElCPParameters;
								SBUtils.__Global.FreeAndNil(ref o);
								tElCPParameters = (TElCPParameters)o;
							}
							// Recording the key in entry.b counts it as an outstanding reference.
							// Until it is released, removal by handle and Update are blocked.
							entry.b.Add(tElCustomCryptoKey);
						}
						catch (Exception)
						{
							// Any failure after the key is created releases the half-built key
							// before the exception is rethrown.
							FCryptoProvider.ReleaseKey(ref tElCustomCryptoKey);
							throw;
						}
						break;
					}
					i++;
				}
				while (i != num);
			}
			if (tElCustomCryptoKey == null)
			{
				throw new EElBuiltInCryptoProviderError(88117, "No key with the provided handle found");
			}
			return tElCustomCryptoKey;
		}

		/// <summary>
		/// Reverses AcquireKey: the key leaves the entry's b list, loses its links and is released
		/// by the provider. A key that is not a built-in key, or that belongs to another container,
		/// throws 88118.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			if (Key is TElBuiltInCryptoKey && ((TElBuiltInCryptoKey)Key).FKeyContainer == container)
			{
				if (((TElBuiltInCryptoKey)Key).FContext != null)
				{
					Jwk jwk = ((TElBuiltInCryptoKey)Key).FContext as Jwk;
					jwk.b.Remove(Key);
					((TElBuiltInCryptoKey)Key).FKeyContainer = null;
					((TElBuiltInCryptoKey)Key).FContext = null;
					container.FCryptoProvider.ReleaseKey(ref Key);
				}
				return;
			}
			throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
		}

		/// <summary>
		/// Symmetric keys keep their secret material. Public-key algorithms keep only the public
		/// part, so a private key has to be stored through AddKeyPair.
		/// </summary>
		public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
			{
				return container.StoreSecretKey(Key, Params);
			}
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
			{
				return container.StorePublicKey(Key, Params);
			}
			throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}

		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey Key, ref string PubKeyHandle, ref string KeyHandle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			container.StoreKeyPair(PubKey, Key, ref PubKeyHandle, ref KeyHandle, Params);
		}

		/// <summary>
		/// Only symmetric algorithms are generated here; public-key algorithms go through
		/// GenerateKeyPair.
		/// </summary>
		public override string GenerateKey(int Algorithm, int KeyBits, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				return container.GenerateSecretKeyInternal(Algorithm, KeyBits, Params);
			}
			throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}

		/// <summary>
		/// The reverse rule: only public-key algorithms are accepted, and both halves are stored.
		/// </summary>
		public override void GenerateKeyPair(int Algorithm, int KeyBits, ref string PubKeyHandle, ref string KeyHandle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				container.GenerateKeyPairInternal(Algorithm, KeyBits, ref PubKeyHandle, ref KeyHandle, Params);
				return;
			}
			throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}

		/// <summary>
		/// Removes the key's stored item and entry and releases the key itself. It is allowed when
		/// the entry has no references or only this key; any other acquired reference throws 88147.
		/// </summary>
		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (Key is TElBuiltInCryptoKey && ((TElBuiltInCryptoKey)Key).FKeyContainer == container)
			{
				if (((TElBuiltInCryptoKey)Key).FContext != null)
				{
					Jwk entry = ((TElBuiltInCryptoKey)Key).FContext as Jwk;
					if (entry.b.Count != 0 && (entry.b.Count != 1 || entry.b[0] != Key))
					{
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					}
					// The storage index is found by comparing each uk item with entry.y by
					// reference. When none matches, only the entry is removed.
					int num = -1;
					int num2 = container.FStorage.U() - 1;
					int i = 0;
					if (i <= num2)
					{
						num2++;
						do
						{
							if ((object)container.FStorage.uk(i) == (object)entry.y)
							{
								num = i;
								break;
							}
							i++;
						}
						while (i != num2);
					}
					if (num >= 0)
					{
						container.FStorage.uJ(num);
					}
					// The entry is taken out of FEntries before it is freed, so no later scan
					// meets a freed entry.
					container.FEntries.Remove(entry);
					entry.b.Remove(Key);
					object o = entry;
					SBUtils.__Global.FreeAndNil(ref o);
					entry = (Jwk)o;
					container.FCryptoProvider.ReleaseKey(ref Key);
				}
				return;
			}
			throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
		}

		/// <summary>
		/// Stricter than the key overload: any acquired reference at all, including one the caller
		/// still holds, blocks removal with 88147. An unknown handle throws 88118.
		/// </summary>
		public override void RemoveKey(string Handle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			long int64PropFromString = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle);
			Jwk jwk = null;
			int num = container.FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((container.FEntries[i] as Jwk).J == int64PropFromString)
					{
						jwk = container.FEntries[i] as Jwk;
						break;
					}
					i++;
				}
				while (i != num);
			}
			if (jwk == null)
			{
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			}
			if (jwk.b.Count > 0)
			{
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			}
			int num2 = -1;
			num = container.FStorage.U() - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((object)container.FStorage.uk(i) == (object)jwk.y)
					{
						num2 = i;
						break;
					}
					i++;
				}
				while (i != num);
			}
			if (num2 >= 0)
			{
				container.FStorage.uJ(num2);
			}
			container.FEntries.Remove(jwk);
			object o = jwk;
			SBUtils.__Global.FreeAndNil(ref o);
			jwk = (Jwk)o;
		}

		/// <summary>
		/// StartIndex 0 with Count -1 lists every matching key.
		/// </summary>
		public override int ListKeys(TElStringList SL, string Context, TElCPParameters Params = null)
		{
			return ListKeys(SL, Context, 0, -1, Params);
		}

		/// <summary>
		/// An empty object type is passed because KeyEntryMatches rejects every entry when a type
		/// is given.
		/// </summary>
		public override int ListKeys(TElStringList SL, string Context, int StartIndex, int Count, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			return container.ListEntries(SL, SBUtils.__Global.EmptyArray(), Context, StartIndex, Count, KeyEntryMatches, Params);
		}

		/// <summary>
		/// Handles are collected first and removed afterwards, since removing while walking
		/// FEntries would shift the indexes. Each failed removal is ignored, so keys that still
		/// have acquired references stay while the others are removed.
		/// </summary>
		public override void ClearKeys()
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElStringList tElStringList = new TElStringList();
			try
			{
				ListKeys(tElStringList, "");
				int num = tElStringList.Count - 1;
				int i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						try
						{
							RemoveKey(tElStringList[i]);
						}
						catch (Exception)
						{
						}
						i++;
					}
					while (i != num);
				}
			}
			finally
			{
				object o = tElStringList;
				SBUtils.__Global.FreeAndNil(ref o);
				tElStringList = (TElStringList)o;
			}
		}

		/// <summary>
		/// Creates a provider object linked to the entry with this handle and records it in
		/// entry.b. An unknown handle, or an entry for which n() holds, throws 88119.
		/// </summary>
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			long int64PropFromString = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle);
			Jwk jwk = container.FindEntry(int64PropFromString);
			Jwf jwf;
			TElCustomCryptoObject result;
			if (jwk != null)
			{
				if (jwk.n())
				{
					throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
				}
				jwf = (jwk.y.o() as Jwf);
				// The same lk(), kF and lo() step as in AcquireKey, run on the object's bag.
				if (!jwf.lk())
				{
					container.FStorage.kF(jwf);
					while (jwf.lo() != null)
					{
						jwf = (jwf.lo() as Jwf);
					}
				}
				result = container.FCryptoProvider.CreateObject(null);
				try
				{
					((TElBuiltInCryptoObject)result).FHandle = int64PropFromString;
					((TElBuiltInCryptoObject)result).FKeyContainer = container;
					((TElBuiltInCryptoObject)result).FContext = jwk;
					jwk.b.Add(result);
				}
				catch (Exception)
				{
					// A failure while linking releases the new object before the exception is
					// rethrown.
					container.FCryptoProvider.ReleaseObject(ref result);
					throw;
				}
			}
			else
			{
				throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
			}
			return result;
		}

		/// <summary>
		/// Reverses AcquireObject. Ownership is checked through the KeyContainer property, the link
		/// is cleared through SetKeyContainer, and FHandle goes back to 0. An object from elsewhere
		/// throws 88121.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject O)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			if (O is TElBuiltInCryptoObject && ((TElBuiltInCryptoObject)O).KeyContainer == container)
			{
				((TElBuiltInCryptoObject)O).SetKeyContainer(null);
				(((TElBuiltInCryptoObject)O).FContext as Jwk).b.Remove(O);
				((TElBuiltInCryptoObject)O).FContext = null;
				((TElBuiltInCryptoObject)O).FHandle = 0L;
				container.FCryptoProvider.ReleaseObject(ref O);
				return;
			}
			throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}

		/// <summary>
		/// Writes the object's data into a memory stream and stores it under the object's own type
		/// through the stream overload, using the stream's full size as the count.
		/// </summary>
		public override string AddObject(TElCustomCryptoObject O, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			MemoryStream memoryStream = new MemoryStream();
			string result;
			try
			{
				O.GetData(memoryStream);
				// Rewinding after GetData makes the read in the stream overload start at the first
				// written byte instead of at the end.
				memoryStream.Position = 0L;
				result = AddObject(O.ObjectType, memoryStream, SBStreams.__Global.StreamSize(memoryStream), Params);
			}
			finally
			{
				object o = memoryStream;
				SBUtils.__Global.FreeAndNil(ref o);
				memoryStream = (MemoryStream)o;
			}
			return result;
		}

		/// <summary>
		/// Stores an object of the given type with an empty value.
		/// </summary>
		public override string AddObject(byte[] ObjType, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			return AddObject(ObjType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
		}

		/// <summary>
		/// Dispatches on the type bytes. Certificate and data types are stored; any other type
		/// throws 88123.
		/// </summary>
		public override string AddObject(byte[] ObjType, byte[] Value, int ValueOffset, int ValueCount, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
			{
				return container.StoreCertificate(Value, ValueOffset, ValueCount, Params);
			}
			if (SBBufferUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
			{
				return container.StoreData(Value, ValueOffset, ValueCount, Params);
			}
			throw new EElBuiltInCryptoProviderError(88123, "Unsupported object type");
		}

		/// <summary>
		/// ValueStreamOffset is used as a byte count, read from the stream's current position. A
		/// negative value reads all remaining bytes; otherwise the smaller of the value and the
		/// remaining bytes is read. With 100 bytes left, 40 reads 40, 500 reads 100 and -1 reads
		/// 100.
		/// </summary>
		public override string AddObject(byte[] ObjType, Stream ValueStream, long ValueStreamOffset, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			byte[] Value = null;
			container.CheckOpened();
			container.CheckWritable();
			if (ValueStreamOffset < 0)
			{
				ValueStreamOffset = SBStreams.__Global.StreamBytesRemaining(ValueStream);
			}
			else
			{
				ValueStreamOffset = SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(ValueStream), ValueStreamOffset);
			}
			SBUtils.__Global.SetLength(ref Value, (int)ValueStreamOffset);
			try
			{
				Stream stream = ValueStream;
				byte[] array = Value;
				int num = 0;
				byte[] array2 = Value;
				int num2;
				if (array2 != null)
				{
					num2 = array2.Length;
				}
				else
				{
					num2 = 0;
				}
				SBStreams.__Global.StreamRead(stream, array, num, num2);
				BuiltInFileKeyContainer self = this;
				byte[] ObjType2 = ObjType;
				byte[] value = Value;
				int start = 0;
				byte[] array3 = Value;
				int count;
				if (array3 != null)
				{
					count = array3.Length;
				}
				else
				{
					count = 0;
				}
				return self.AddObject(ObjType2, value, start, count, Params);
			}
			finally
			{
				// The temporary buffer is released even when storing throws.
				SBUtils.__Global.ReleaseArray(ref Value);
			}
		}

		/// <summary>
		/// Same rules as RemoveKey by handle, but the storage item is looked up among object items
		/// through uu and removed with uE. Errors use 88121.
		/// </summary>
		public override void RemoveObject(string Handle, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			long int64PropFromString = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle);
			Jwk jwk = null;
			int num = container.FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((container.FEntries[i] as Jwk).J == int64PropFromString)
					{
						jwk = container.FEntries[i] as Jwk;
						break;
					}
					i++;
				}
				while (i != num);
			}
			if (jwk == null)
			{
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
			}
			if (jwk.b.Count > 0)
			{
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			}
			int num2 = -1;
			num = container.FStorage.z() - 1;
			i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((object)container.FStorage.uu(i) == (object)jwk.y)
					{
						num2 = i;
						break;
					}
					i++;
				}
				while (i != num);
			}
			if (num2 >= 0)
			{
				container.FStorage.uE(num2);
			}
			container.FEntries.Remove(jwk);
			object o = jwk;
			SBUtils.__Global.FreeAndNil(ref o);
			jwk = (Jwk)o;
		}

		/// <summary>
		/// Mirror of RemoveKey for objects. It is allowed when the entry has no references or only
		/// O; then the object item, the entry and O itself are all released.
		/// </summary>
		public override void RemoveObject(TElCustomCryptoObject O, TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			if (O is TElBuiltInCryptoObject && ((TElBuiltInCryptoObject)O).FKeyContainer == container)
			{
				if (((TElBuiltInCryptoObject)O).FContext != null)
				{
					Jwk entry = ((TElBuiltInCryptoObject)O).FContext as Jwk;
					if (entry.b.Count != 0 && (entry.b.Count != 1 || entry.b[0] != O))
					{
						throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					}
					int num = -1;
					int num2 = container.FStorage.z() - 1;
					int i = 0;
					if (i <= num2)
					{
						num2++;
						do
						{
							if ((object)container.FStorage.uu(i) == (object)entry.y)
							{
								num = i;
								break;
							}
							i++;
						}
						while (i != num2);
					}
					if (num >= 0)
					{
						container.FStorage.uE(num);
					}
					container.FEntries.Remove(entry);
					entry.b.Remove(O);
					object o = entry;
					SBUtils.__Global.FreeAndNil(ref o);
					entry = (Jwk)o;
					container.FCryptoProvider.ReleaseObject(ref O);
				}
				return;
			}
			throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}

		public override int ListObjects(TElStringList SL, byte[] ObjType, string Context, TElCPParameters Params = null)
		{
			return ListObjects(SL, ObjType, Context, 0, -1, Params);
		}

		/// <summary>
		/// ObjType is handed on to ObjectEntryMatches; an empty type lists objects of every type.
		/// </summary>
		public override int ListObjects(TElStringList SL, byte[] ObjType, string Context, int StartIndex, int Count, TElCPParameters Params = null)
		{
			return ListEntries(SL, ObjType, Context, StartIndex, Count, ObjectEntryMatches, Params);
		}

		/// <summary>
		/// Same collect-then-remove approach as ClearKeys, with an empty type so that every object
		/// is listed. Objects with outstanding references are skipped without error.
		/// </summary>
		public override void ClearObjects()
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			TElStringList tElStringList = new TElStringList();
			try
			{
				ListObjects(tElStringList, SBUtils.__Global.EmptyArray(), "");
				int num = tElStringList.Count - 1;
				int i = 0;
				if (i <= num)
				{
					num++;
					do
					{
						try
						{
							RemoveObject(tElStringList[i]);
						}
						catch (Exception)
						{
						}
						i++;
					}
					while (i != num);
				}
			}
			finally
			{
				object o = tElStringList;
				SBUtils.__Global.FreeAndNil(ref o);
				tElStringList = (TElStringList)o;
			}
		}

		/// <summary>
		/// Cloning is not supported; every call throws 88122.
		/// </summary>
		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88122, "Cannot clone this container");
		}

		/// <summary>
		/// Lock and Unlock must be called in pairs. They wait on FSharedResource for writing and
		/// then release it, and both require an open container.
		/// </summary>
		public override void Lock()
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.FSharedResource.WaitToWrite();
		}

		public override void Unlock()
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.FSharedResource.Done();
		}

		/// <summary>
		/// Discards the changes held in memory and reloads the container from its file, keeping the
		/// file name and the read-only flag. It refuses to run while any key or object is acquired,
		/// because ResetContainer frees every entry those references point to.
		/// </summary>
		public override void Update(TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			Stream A = null;
			container.CheckOpened();
			int num = FEntries.Count - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					if ((FEntries[i] as Jwk).b.Count > 0)
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88147, "There exist unreleased references to the object");
					}
					i++;
				}
				while (i != num);
			}
			// The name and the flag are captured before ResetContainer blanks them, and restored
			// after a successful load.
			string fileName = FFileName;
			bool container_IsReadOnly = FReadOnly;
			string text = fileName;
			int num2;
			if (fileName != null)
			{
				num2 = text.Length;
			}
			else
			{
				num2 = 0;
			}
			if (num2 == 0)
			{
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");
			}
			TElCustomFileSystemAdapter tElCustomFileSystemAdapter = FStorage.X();
			if (tElCustomFileSystemAdapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			// As in Open, a failure after this reset leaves the container closed and empty.
			container.ResetContainer();
			int fileStream = tElCustomFileSystemAdapter.GetFileStream(fileName, 1u, TSBFileShareMode.ssmDenyWrite, ref A);
			if (fileStream != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				container.LoadFromStream(A);
				container.SynchronizeEntries(UpdateOnOpen: true);
			}
			finally
			{
				object o = A;
				SBUtils.__Global.FreeAndNil(ref o);
				A = (Stream)o;
			}
			FFileName = fileName;
			FReadOnly = container_IsReadOnly;
			FOpened = true;
		}

		/// <summary>
		/// Writes the whole in-memory storage to the container file, opened with an exclusive share
		/// mode. Unlike most operations, it does not call CheckOpened.
		/// </summary>
		public override void Commit(TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			Stream A = null;
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
			TElCustomFileSystemAdapter tElCustomFileSystemAdapter = FStorage.X();
			if (tElCustomFileSystemAdapter == null)
			{
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			}
			int fileStream = tElCustomFileSystemAdapter.GetFileStream(FFileName, 4u, TSBFileShareMode.ssmExclusive, ref A);
			if (fileStream != 0)
			{
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			}
			try
			{
				container.SaveToStream(A);
			}
			finally
			{
				object o = A;
				SBUtils.__Global.FreeAndNil(ref o);
				A = (Stream)o;
			}
		}

		/// <summary>
		/// Turns an in-memory container into a file-backed one. The file name comes from the
		/// SB_CONTAINERPROP_ID parameter, decoded from UTF-8, and the current storage is written
		/// there. It throws when the container already has a file name, is read-only, or Params is
		/// null or lacks that parameter.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
			BuiltInFileKeyContainer container = this;
			Stream A = null;
			if (container.IsPersistent)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88149, "Container is persistent");
			}
			if (FReadOnly)
			{
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
			}
			if (Params == null)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
			}
			int num = Params.IndexOf(SBCryptoProv.__Global.SB_CONTAINERPROP_ID);
			if (num >= 0)
			{
				string id = SBStrUtils.__Global.UTF8ToStr(Params[num]);
				container.FFileName = id;
				TElCustomFileSystemAdapter tElCustomFileSystemAdapter = container.FStorage.X();
				if (tElCustomFileSystemAdapter == null)
				{
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
				}
				int fileStream = tElCustomFileSystemAdapter.GetFileStream(container.FFileName, 4u, TSBFileShareMode.ssmExclusive, ref A);
				if (fileStream != 0)
				{
					throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
				}
				try
				{
					container.SaveToStream(A);
				}
				finally
				{
					object o = A;
					SBUtils.__Global.FreeAndNil(ref o);
					A = (Stream)o;
				}
				return;
			}
			throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");
		}

		/// <summary>
		/// Only SB_CONTAINERPROP_ID is known; it returns the UTF-8 bytes of the file name. Any
		/// other property gives DefaultValue.
		/// </summary>
		public override byte[] GetContainerProp(byte[] PropID, byte[] DefaultValue = null)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
			{
				return SBStrUtils.__Global.StrToUTF8(FFileName);
			}
			return DefaultValue;
		}

		/// <summary>
		/// The container ID cannot be changed here because it is the file name. Other properties
		/// are ignored without error.
		/// </summary>
		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88091, "Cannot change read-only property");
			}
		}

		/// <summary>
		/// Searches the container attribute sets in storage order and returns the value of the
		/// first attribute whose OID equals AttrOID, setting OID_present. Sets whose o() is null or
		/// fails lk() are skipped. Without a match, DefAttr is returned and OID_present stays
		/// false; no open container is needed.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] AttrOID, ref bool OID_present, byte[] DefAttr = null)
		{
			byte[] array = DefAttr;
			OID_present = false;
			bool flag = false;
			int num = FStorage.fb() - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				while (true)
				{
					JNo jNo = FStorage.ur(i).o();
					if (jNo != null && jNo.lk())
					{
						int num2 = jNo.lI().Count - 1;
						int j = 0;
						if (j <= num2)
						{
							num2++;
							do
							{
								if (SBBufferUtils.__Global.CompareContent(jNo.lI().get_OIDs(j), AttrOID))
								{
									array = jNo.lI()[j];
									OID_present = true;
									flag = true;
									break;
								}
								j++;
							}
							while (j != num2);
						}
					}
					if (flag)
					{
						break;
					}
					i++;
					// num was raised to the count above, so the loop stops after the last set.
					if (i == num)
					{
						break;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Overwrites the value of the first attribute with this OID. If none is found, the
		/// attribute is added to a newly created set when storage has none, and otherwise to the
		/// set at index 0.
		/// </summary>
		public override void SetContainerAttribute(byte[] AttrOID, byte[] Value, bool Critical)
		{
			BuiltInFileKeyContainer container = this;
			container.CheckOpened();
			container.CheckWritable();
			bool flag = false;
			int num = container.FStorage.fb() - 1;
			int i = 0;
			JNo jNo;
			if (i <= num)
			{
				num++;
				while (true)
				{
					jNo = container.FStorage.ur(i).o();
					if (jNo != null && jNo.lk())
					{
						int num2 = jNo.lI().Count - 1;
						int j = 0;
						if (j <= num2)
						{
							num2++;
							do
							{
								if (SBBufferUtils.__Global.CompareContent(jNo.lI().get_OIDs(j), AttrOID))
								{
									jNo.lI()[j] = Value;
									flag = true;
									break;
								}
								j++;
							}
							while (j != num2);
						}
					}
					if (flag)
					{
						break;
					}
					i++;
					if (i == num)
					{
						break;
					}
				}
			}
			if (!flag)
			{
				if (container.FStorage.fb() == 0)
				{
					int idx = container.FStorage.L();
					container.FStorage.ur(idx).q().lI().Add(AttrOID, Value, 0);
					container.FStorage.ur(idx).q().G();
				}
				else
				{
					jNo = container.FStorage.ur(0).o();
					jNo.lI().Add(AttrOID, Value, 0);
				}
			}
		}

		/// <summary>
		/// Write-only. It must be set before CreateNew with a name, Open, Update, Commit, Delete or
		/// Persistentiate, each of which throws 88140 without an adapter.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			set
			{
				BuiltInFileKeyContainer container = this;
				container.AttachFileSystemAdapter(value);
			}
		}

		/// <summary>
		/// Returns the single ContainerClass instance that describes this type.
		/// </summary>
		public override MetaClass GetMetaClass()
		{
			return BuiltInFileKeyContainer.ContainerClass.Instance;
		}

		public sealed class ContainerClass : MetaClass
		{
			internal static readonly BuiltInFileKeyContainer.ContainerClass Instance;

			public override Type get_ActualType()
			{
				return typeof(BuiltInFileKeyContainer);
			}

			static ContainerClass()
			{
				Instance = new BuiltInFileKeyContainer.ContainerClass();
			}

			public override object @new(TElCustomCryptoProvider Provider)
			{
				return new BuiltInFileKeyContainer(Provider);
			}
		}
	}
}
