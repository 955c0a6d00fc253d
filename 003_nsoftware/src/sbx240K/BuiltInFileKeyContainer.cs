/*
 * Implements a file-backed key container for the built-in crypto provider. Keys, certificates and
 * data objects live in a storage object (`storage`) that is filled from, and written to, a stream
 * obtained through an attached file system adapter. Each stored item is mirrored by a `dwd` record
 * in `entries`, which carries a numeric handle issued by NextHandle; callers see that handle only
 * as a string. CreateNew or Open must run before most other calls. Add and remove methods change
 * `storage` and `entries` but do not write the file themselves; Commit and Persistentiate save the
 * storage. AcquireKey and AcquireObject record live references on an entry's `e` list, and removal
 * or Update refuses to proceed while such references remain.
 */
using System;
using SBCryptoProv;
using SBCustomFSAdapter;
using SBCryptoProvBuiltIn;
using SBSharedResource;
using SBSymmetricCryptoProviderUtils;
using System.IO;
using SBStreams;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBStrUtils;
using SBCryptoProvUtils;
using SBStringList;

namespace sbx240K
{
	/// <summary>
	/// Instances are created through ContainerMetaClass.@new or the public constructor. Destroy
	/// must be called to return the shared resource to its pool and to free the storage and entry
	/// list.
	/// </summary>
	internal sealed class BuiltInFileKeyContainer : SBCryptoProv.TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Only CreateNew, Open and Update set this to true, each as its last step; ClearState
		/// resets it. CheckOpened throws while it is false.
		/// </summary>
		protected internal bool opened;
		/// <summary>
		/// Set from Open's openReadOnly argument and cleared by CreateNew and ClearState. Update
		/// saves it before ClearState and restores it afterwards. CheckNotReadOnly, Commit and
		/// Persistentiate refuse to run while it is true.
		/// </summary>
		protected internal bool readOnly;
		/// <summary>
		/// Taken from the shared resource pool in the constructor and returned in Destroy. Lock
		/// waits on it for write access and Unlock calls Done, so each Lock needs a matching
		/// Unlock.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource sharedResource;
		/// <summary>
		/// Holds the file system adapter and all stored items. Every file read or write in this
		/// class goes through it, via SaveToStream and LoadFromStream.
		/// </summary>
		protected internal dii storage;
		/// <summary>
		/// File name passed to the adapter. An empty or null value makes the container
		/// non-persistent (see GetIsPersistent), and Update rejects that case.
		/// </summary>
		protected internal string containerID;
		/// <summary>
		/// Holds `dwd` records that pair a handle with a stored item, plus the list `e` of keys or
		/// objects currently acquired from that item.
		/// </summary>
		protected internal System.Collections.ArrayList entries;
		/// <summary>
		/// ClearState resets this counter to 1, so handles start again from 1 after every Open or
		/// Update. A handle string obtained before a reload may therefore name a different item
		/// afterwards.
		/// </summary>
		protected internal long nextHandle;
		/// <summary>
		/// Treats a null ID the same as an empty one. For example, CreateNew with "" leaves an
		/// in-memory container that reports false until Persistentiate assigns a file name.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			string id = this.containerID;
			return !((((string) id) != null? ((int)id.Length) : 0) == 0);
		}
		protected internal override bool GetIsReadOnly()
		{
			return this.readOnly;
		}
		/// <summary>
		/// Returns this constant whatever mode was passed to CreateNew or Open.
		/// </summary>
		protected internal override SBCryptoProv.TSBKeyContainerAccessMode GetAccessMode()
		{
			return SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional;
		}
		protected internal override string GetID()
		{
			return this.containerID;
		}
		/// <summary>
		/// Starts with ClearState, so any previously opened content and its entries are discarded.
		/// With a non-empty id, the file must not already exist; it is created and the storage is
		/// saved into it, so the file exists as soon as this returns. With an empty id no file is
		/// touched. The flag, accessMode and parameters arguments are not read. In both cases the
		/// container ends opened and writable.
		/// </summary>
		protected internal override void CreateNew(bool flag, string id, SBCryptoProv.TSBKeyContainerAccessMode accessMode, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			System.IO.Stream stream = (System.IO.Stream) null;
			self.ClearState();
			if (((((string) id) != null? ((int)id.Length) : 0) > 0))
			{
				SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
				if (adapter == null)
					throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
				// Refusing an existing file keeps CreateNew from overwriting a container that is
				// already on disk.
				if (adapter.FileExists(id))
					throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88141, "Container file already exists"));
				// containerID is assigned only after the save succeeds. If SaveToStream throws,
				// the stream is still freed by the finally block and the container stays closed
				// with an empty ID, as ClearState left it.
				int result = adapter.GetFileStream(id, (uint)(((uint)((System.Byte)4))), SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
				if (result != 0)
					throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88142, "Cannot create container file"));
				try
				{
					self.SaveToStream(stream);
				}
				finally
				{
					System.Object tmp = stream;
					SBUtils.__Global.FreeAndNil(ref tmp);
					stream = (System.IO.Stream) tmp;
				}
				self.containerID = id;
			}
			else
				self.containerID = id;
			self.opened = true;
			self.readOnly = false;
		}
		/// <summary>
		/// Rejects an unsupported access mode or an empty id before ClearState runs, so those
		/// failures leave any currently open content in place. Once ClearState has run, a failure
		/// to open or load the file leaves the container closed and empty.
		/// </summary>
		protected internal override void Open(string id, SBCryptoProv.TSBKeyContainerAccessMode accessMode, bool openReadOnly, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			System.IO.Stream stream = (System.IO.Stream) null;
			
			switch (accessMode)
			{
				case SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault:
				case SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional:
					break;
				default:
					throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88115, "Unsupported key container access mode"));
			}
			if (((((string) id) != null? ((int)id.Length) : 0) == 0))
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88114, "Key container not found"));
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
			if (adapter == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
			self.ClearState();
			// Opens the file with deny-write sharing. Any non-zero result from the adapter becomes
			// error 88143.
			int result = adapter.GetFileStream(id, (uint)(((uint)((System.Byte)1))), SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (result != 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88143, "Cannot access container file"));
			try
			{
				self.LoadFromStream(stream);
				// Rebuilds `entries` from the freshly loaded storage. Because nextHandle was just
				// reset to 1, the first new entry receives handle 1.
				self.SyncEntries(true);
			}
			finally
			{
				System.Object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream) tmp;
			}
			// The flags and ID are set only after a successful load, so a failed Open never
			// reports itself as opened.
			self.opened = true;
			self.readOnly = openReadOnly;
			self.containerID = id;
		}
		/// <summary>
		/// Does not save. Call Commit first to keep changes made since the last load or save.
		/// </summary>
		protected internal override void Close(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			self.CheckOpened();
			self.ClearState();
		}
		/// <summary>
		/// Copies containerID before Close, because ClearState empties it. If no adapter is
		/// attached, the container is already closed when the error is raised and the file is left
		/// in place.
		/// </summary>
		protected internal override void Delete(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			string fileName = self.containerID;
			Close( null);
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
			if (adapter == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
			adapter.FileDelete(fileName);
		}
		/// <summary>
		/// Walks `entries` in order and asks `filter` about each one. `matched` counts every
		/// accepted entry, while `added` counts those actually reported. With five matches,
		/// startIndex 1 and maxCount 2, matches 1 and 2 (zero-based) are added and the result is 2.
		/// A negative maxCount means no limit. A null list still yields the count. A null filter
		/// makes the result 0.
		/// </summary>
		protected internal int ListEntries(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, int startIndex, int maxCount, dwf filter, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			int added = (int) (((byte) 0));
			int matched = (int) (((byte) 0));
			dwd related;
			// The related handle is parsed with a default of 0. Since handles start at 1, an
			// unknown or unparsable handle gives a null `related`, which the filters treat as no
			// relation.
			if (((((string) relatedHandle) != null? ((int)relatedHandle.Length) : 0) > 0))
			{
				long handleValue = SBCryptoProvUtils.__Global.GetInt64PropFromString(relatedHandle, ((long) (((int) (((byte) 0))))));
				related = (dwd) self.FindEntry(handleValue);
			}
			else
				related = null;
			{
				int last = this.entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (((filter != null) && filter(this, (dwd) this.entries[((int) index)], objectType, related, null, parameters)))
						{
							// Matches before startIndex are skipped but still counted, so paging
							// is done by match position, not by position in `entries`.
							if ((matched >= startIndex) && ((added < maxCount) || (maxCount < 0)))
							{
								if (list != null)
									list.Add(SBCryptoProvUtils.__Global.GetStringFromInt64((long) ((this.entries[((int) index)] as dwd).D)));
								added++;
							}
							matched++;
						}
						index++;
					} 
					while (!(index == last));
				}
			}
			return added;
		}
		/// <summary>
		/// Filter used by ListKeys. Any non-empty objectType rejects every entry, which is why
		/// ListKeys passes an empty array. An entry must first pass entry.J(). The key ID and
		/// subject from `parameters` narrow the result only when they are non-empty. A related
		/// entry with the same D is never excluded by the relation check.
		/// </summary>
		protected internal bool KeyMatches(System.Object sender, dwd entry, byte[] objectType, dwd related, System.Object tag, SBCryptoProv.TElCPParameters parameters)
		{
			bool result;
			if (((((byte[]) objectType) != null? ((int)((System.Array) objectType).LongLength) : 0) > 0))
				result = false;
			else
			{
				result = entry.J();
				if ((result && (parameters != null)))
				{
					byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
					if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
						result = SBBufferUtils.__Global.CompareContent(entry.O(), value);
					if (result)
					{
						value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT), SBUtils.__Global.EmptyArray());
						if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
							result = SBBufferUtils.__Global.CompareContent(entry.k(), value);
					}
				}
				if (((result && (related != null)) && (entry.D != related.D)))
				{
					// The relation is honoured only when the entry holds a `div`, and only when
					// the related entry passes both J() and b(), or passes M(). In either case
					// entry.O() must equal related.O() byte for byte; otherwise the entry is
					// rejected.
					if ((entry.ghv is div))
					{
						if ( (related.J() && related.b()))
							result = SBBufferUtils.__Global.CompareContent(entry.O(), related.O());
						else
						if (related.M())
							result = SBBufferUtils.__Global.CompareContent(entry.O(), related.O());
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
		/// Filter used by ListObjects. It accepts only entries whose item is not a `div`. An empty
		/// objectType accepts all of these; the certificate type requires entry.M(), the data type
		/// requires entry.u(), and any other type rejects everything.
		/// </summary>
		protected internal bool ObjectMatches(System.Object sender, dwd entry, byte[] objectType, dwd related, System.Object tag, SBCryptoProv.TElCPParameters parameters)
		{
			bool result = !(entry.ghv is div);
			if ((result && ((((byte[]) objectType) != null? ((int)((System.Array) objectType).LongLength) : 0) > 0)))
			{
				if (SBBufferUtils.__Global.CompareContent(objectType, (byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE)))
					result = entry.M();
				else
				if (SBBufferUtils.__Global.CompareContent(objectType, (byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_DATA)))
					result = entry.u();
				else
					result = false;
			}
			// The ID, subject and issuer filters apply only to entries that pass M(); other
			// entries skip them. Each filter is checked only while the result is still true and
			// only when its parameter value is non-empty.
			if (((result && entry.M()) && (parameters != null)))
			{
				byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_ID), SBUtils.__Global.EmptyArray());
				if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
					result = SBBufferUtils.__Global.CompareContent(entry.O(), value);
				if (result)
				{
					value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_SUBJECT), SBUtils.__Global.EmptyArray());
					if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
						result = SBBufferUtils.__Global.CompareContent(entry.k(), value);
					if (result)
					{
						value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ISSUER), SBUtils.__Global.EmptyArray());
						if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
							result = SBBufferUtils.__Global.CompareContent(entry.R(), value);
					}
				}
			}
			// For a distinct related entry, the candidate must pass M(). Its O() is then compared
			// with the related entry's O() when the related entry passes b() or M(); for any other
			// related entry the candidate is accepted without comparison.
			if (((result && (related != null)) && (entry.D != related.D)))
			{
				if (entry.M())
				{
					if (related.b())
						result = SBBufferUtils.__Global.CompareContent(entry.O(), related.O());
					else
					if (related.M())
						result = SBBufferUtils.__Global.CompareContent(entry.O(), related.O());
					else
						result = true;
				}
				else
					result = false;
			}
			return result;
		}
		protected internal void CheckOpened()
		{
			if (!this.opened)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88116, "Container not opened"));
		}
		protected internal void CheckNotReadOnly()
		{
			if (this.readOnly)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88148, "Container is read-only"));
		}
		/// <summary>
		/// Exports the key in standard format, reads label, subject and ID from `parameters`, and
		/// writes all of them into a new storage item. It then appends an entry with a fresh handle
		/// and returns that handle as a string. A null `parameters` means no attributes, unless ID
		/// auto-generation is enabled.
		/// </summary>
		protected internal string AddSymmetricKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			byte[] keyData = null;
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			try
			{
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				int size = (int) (((byte) 0));
				// The first call is made with a size of 0 to obtain the needed length. After
				// SetLength sizes the buffer, the second call fills it, and the final SetLength
				// trims it to the size actually written.
				key.ExportSecret(ref keyData, (int) (((byte) 0)), ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
				key.ExportSecret(ref keyData, (int) (((byte) 0)), ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
			}
			finally
			{
				System.Object tmp = exportParams;
				SBUtils.__Global.FreeAndNil(ref tmp);
				exportParams = (SBCryptoProv.TElCPParameters) tmp;
			}
			byte[] label;
			byte[] subject;
			byte[] keyID;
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
			// The cast assumes the owning provider is the built-in one. An empty key ID is
			// replaced only when the provider's AutoGenerateKeyIDs option is on.
			if ( ((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) == 0) && self.FCryptoProvider.Options.AutoGenerateKeyIDs)
                keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider).GenerateKeyID();
			// Every following setter reaches the same new item through nG(index), using the index
			// returned here.
			int index = self.storage.M();
			self.storage.nG(index).y().y((int) (((byte) 4)));
			self.storage.nG(index).y().X((int) key.Algorithm);
			self.storage.nG(index).y().N(keyData);
			// Only non-empty attributes are stored, so a missing label, ID or subject leaves no
			// attribute at all rather than an empty one.
			if (((((byte[]) label) != null? ((int)((System.Array) label).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), label, (int) (((System.Byte)4)));
			if (((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), keyID, (int) (((System.Byte)4)));
			if (((((byte[]) subject) != null? ((int)((System.Array) subject).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.M), subject, (int) (((System.Byte)4)));
			self.storage.nG(index).y().h();
			// The handle is issued only after the storage item is complete, so an exception above
			// consumes no handle and adds no entry.
			long handle = (long) self.NextHandle();
			this.entries.Add(new dwd( handle, self.storage.nG(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64((long) (handle));
		}
		/// <summary>
		/// The secret key is required; when publicKey is null, the public part is exported from
		/// secretKey. Both out handles are set to "" first, so a failure leaves them empty. The
		/// secret and public items receive the same label, ID and subject, which keeps the two
		/// halves linked by key ID.
		/// </summary>
		protected internal void AddKeyPairInternal(SBCryptoProv.TElCustomCryptoKey publicKey, SBCryptoProv.TElCustomCryptoKey secretKey, ref string publicHandle, ref string secretHandle, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			byte[] publicData = null;
			byte[] secretData = null;
			self.CheckOpened();
			self.CheckNotReadOnly();
			publicHandle = "";
			secretHandle = "";
			if (secretKey == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88070, "Invalid key material"));
			if (publicKey == null)
				publicKey = secretKey;
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			try
			{
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				int secretSize = (int) (((byte) 0));
				secretKey.ExportSecret(ref secretData, (int) (((byte) 0)), ref secretSize, exportParams);
				SBUtils.__Global.SetLength(ref secretData, secretSize);
				secretKey.ExportSecret(ref secretData, (int) (((byte) 0)), ref secretSize, exportParams);
				SBUtils.__Global.SetLength(ref secretData, secretSize);
				// The public export uses the same two-call sizing pattern as the secret export
				// above.
				int publicSize = (int) (((byte) 0));
				publicKey.ExportPublic(ref publicData, (int) (((byte) 0)), ref publicSize, exportParams);
				SBUtils.__Global.SetLength(ref publicData, publicSize);
				publicKey.ExportPublic(ref publicData, (int) (((byte) 0)), ref publicSize, exportParams);
				SBUtils.__Global.SetLength(ref publicData, publicSize);
			}
			finally
			{
				System.Object tmp = exportParams;
				SBUtils.__Global.FreeAndNil(ref tmp);
				exportParams = (SBCryptoProv.TElCPParameters) tmp;
			}
			byte[] label;
			byte[] subject;
			byte[] keyID;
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
			if ( ((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) == 0) && self.FCryptoProvider.Options.AutoGenerateKeyIDs)
                keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider).GenerateKeyID();
			// The secret item is written first and the public item second, each with its own value
			// in the first setter call.
			int secretIndex = self.storage.M();
			self.storage.nG(secretIndex).y().y((int) (((byte) 2)));
			self.storage.nG(secretIndex).y().X((int) secretKey.Algorithm);
			self.storage.nG(secretIndex).y().N(secretData);
			if (((((byte[]) label) != null? ((int)((System.Array) label).LongLength) : 0) > 0))
				self.storage.nG(secretIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), label, (int) (((System.Byte)4)));
			if (((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) > 0))
				self.storage.nG(secretIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), keyID, (int) (((System.Byte)4)));
			if (((((byte[]) subject) != null? ((int)((System.Array) subject).LongLength) : 0) > 0))
				self.storage.nG(secretIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.M), subject, (int) (((System.Byte)4)));
			self.storage.nG(secretIndex).y().h();
			int publicIndex = self.storage.M();
			self.storage.nG(publicIndex).y().y((int) (((byte) 1)));
			self.storage.nG(publicIndex).y().X((int) publicKey.Algorithm);
			self.storage.nG(publicIndex).y().N(publicData);
			if (((((byte[]) label) != null? ((int)((System.Array) label).LongLength) : 0) > 0))
				self.storage.nG(publicIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), label, (int) (((System.Byte)4)));
			if (((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) > 0))
				self.storage.nG(publicIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), keyID, (int) (((System.Byte)4)));
			if (((((byte[]) subject) != null? ((int)((System.Array) subject).LongLength) : 0) > 0))
				self.storage.nG(publicIndex).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.M), subject, (int) (((System.Byte)4)));
			self.storage.nG(publicIndex).y().h();
			// The secret half gets the lower handle. For example, with nextHandle at 5 the secret
			// entry gets 5 and the public entry gets 6.
			long secretHandleValue = (long) self.NextHandle();
			long publicHandleValue = (long) self.NextHandle();
			this.entries.Add(new dwd( secretHandleValue, self.storage.nG(secretIndex), true));
			this.entries.Add(new dwd( publicHandleValue, self.storage.nG(publicIndex), true));
			secretHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long) (secretHandleValue));
			publicHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long) (publicHandleValue));
		}
		/// <summary>
		/// Follows the same steps as AddSymmetricKey, but exports only the public part and passes a
		/// different value to the item's first setter.
		/// </summary>
		protected internal string AddPublicKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			byte[] keyData = null;
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProv.TElCPParameters exportParams = new SBCryptoProv.TElCPParameters();
			try
			{
				exportParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				int size = (int) (((byte) 0));
				key.ExportPublic(ref keyData, (int) (((byte) 0)), ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
				key.ExportPublic(ref keyData, (int) (((byte) 0)), ref size, exportParams);
				SBUtils.__Global.SetLength(ref keyData, size);
			}
			finally
			{
				System.Object tmp = exportParams;
				SBUtils.__Global.FreeAndNil(ref tmp);
				exportParams = (SBCryptoProv.TElCPParameters) tmp;
			}
			byte[] label;
			byte[] subject;
			byte[] keyID;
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
			if ( ((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) == 0) && self.FCryptoProvider.Options.AutoGenerateKeyIDs)
                keyID = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider).GenerateKeyID();
			int index = self.storage.M();
			self.storage.nG(index).y().y((int) (((byte) 1)));
			self.storage.nG(index).y().X((int) key.Algorithm);
			self.storage.nG(index).y().N(keyData);
			if (((((byte[]) label) != null? ((int)((System.Array) label).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), label, (int) (((System.Byte)4)));
			if (((((byte[]) keyID) != null? ((int)((System.Array) keyID).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), keyID, (int) (((System.Byte)4)));
			if (((((byte[]) subject) != null? ((int)((System.Array) subject).LongLength) : 0) > 0))
				self.storage.nG(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.M), subject, (int) (((System.Byte)4)));
			self.storage.nG(index).y().h();
			long handle = (long) self.NextHandle();
			this.entries.Add(new dwd( handle, self.storage.nG(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64((long) (handle));
		}
		/// <summary>
		/// The generated key is temporary. AddSymmetricKey exports and stores its material, and the
		/// finally block releases the key, so the returned handle refers to the stored copy and
		/// must be opened with AcquireKey.
		/// </summary>
		protected internal string GenerateSymmetricKey(int algorithm, int bits, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider;
			SBCryptoProv.TElCustomCryptoKey key = provider.CreateKey((int) algorithm, (int) (((byte) 0)), null);
			try
			{
				key.Generate((int) bits, parameters, null, null);
				return self.AddSymmetricKey( key, parameters);
			}
			finally
			{
				provider.ReleaseKey(ref key);
			}
		}
		/// <summary>
		/// Passes null as the public key, so both halves are exported from the one generated key.
		/// The temporary key is released even if storing fails.
		/// </summary>
		protected internal void GenerateKeyPairInternal(int algorithm, int bits, ref string publicHandle, ref string secretHandle, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider;
			SBCryptoProv.TElCustomCryptoKey key = provider.CreateKey((int) algorithm, (int) (((byte) 0)), null);
			try
			{
				key.Generate((int) bits, parameters, null, null);
				self.AddKeyPairInternal( null, key, ref publicHandle, ref secretHandle, parameters);
			}
			finally
			{
				provider.ReleaseKey(ref key);
			}
		}
		/// <summary>
		/// Copies data[offset..offset+count) with CloneArray, so the caller may reuse or release
		/// its buffer afterwards. The item comes from storage.Q(), not M() as for keys, and is
		/// later found by RemoveObject through DD()/nj(). The ID is read from SB_KEYPROP_ID; label,
		/// subject, issuer and serial number come from the SB_OBJPROP_ parameters.
		/// </summary>
		protected internal string AddCertificateObject(byte[] data, int offset, int count, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider;
			int index = self.storage.Q();
			self.storage.nj(index).y().F((byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE));
			self.storage.nj(index).y().k(SBBufferUtils.__Global.CloneArray(data, offset, count));
			byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
			if ( ((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) == 0) && provider.Options.AutoGenerateKeyIDs)
                value = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) provider).GenerateKeyID();
			
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), value, (int) (((System.Byte)4)));
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_LABEL), SBUtils.__Global.EmptyArray());
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), value, (int) (((System.Byte)4)));
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_SUBJECT), SBUtils.__Global.EmptyArray());
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.M), value, (int) (((System.Byte)4)));
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_ISSUER), SBUtils.__Global.EmptyArray());
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.x), value, (int) (((System.Byte)4)));
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER), SBUtils.__Global.EmptyArray());
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.B), value, (int) (((System.Byte)4)));
			self.storage.nj(index).y().h();
			long handle = (long) self.NextHandle();
			this.entries.Add(new dwd( handle, self.storage.nj(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64((long) (handle));
		}
		/// <summary>
		/// Works like AddCertificateObject but uses the data object type and stores only the ID and
		/// label attributes.
		/// </summary>
		protected internal string AddDataObject(byte[] data, int offset, int count, SBCryptoProv.TElCPParameters parameters)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBCryptoProvBuiltIn.TElBuiltInCryptoProvider provider = (SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.FCryptoProvider;
			int index = self.storage.Q();
			self.storage.nj(index).y().F((byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_DATA));
			self.storage.nj(index).y().k(SBBufferUtils.__Global.CloneArray(data, offset, count));
			byte[] value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_KEYPROP_ID), SBUtils.__Global.EmptyArray());
			if ( ((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) == 0) && provider.Options.AutoGenerateKeyIDs)
                value = ((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) provider).GenerateKeyID();
			
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.Q), value, (int) (((System.Byte)4)));
			value = SBCryptoProvUtils.__Global.GetBufferTypeParameter(parameters, (byte[]) (SBCryptoProv.__Global.SB_OBJPROP_LABEL), SBUtils.__Global.EmptyArray());
			if (((((byte[]) value) != null? ((int)((System.Array) value).LongLength) : 0) > 0))
				self.storage.nj(index).y().PQ().Add((byte[]) (SBCryptoProvBuiltIn.__Global.J), value, (int) (((System.Byte)4)));
			self.storage.nj(index).y().h();
			long handle = (long) self.NextHandle();
			this.entries.Add(new dwd( handle, self.storage.nj(index), true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64((long) (handle));
		}
		/// <summary>
		/// The adapter must be set before CreateNew with a non-empty id, Open, Delete, Update,
		/// Commit or Persistentiate. Each of these throws 88140 when it is missing.
		/// </summary>
		protected internal void AssignFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter adapter)
		{
			this.storage.nr(adapter);
		}
		/// <summary>
		/// Frees every entry before clearing the list, so entries never outlive the reset. It runs
		/// at the start of CreateNew, Open and Update, and from Close and Destroy.
		/// </summary>
		protected internal void ClearState()
		{
			this.storage.b();
			this.opened = false;
			this.readOnly = false;
			this.containerID = "";
			this.nextHandle = (long) (((long) 1));
			{
				int last = this.entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						dwd entry = this.entries[((int) index)] as dwd;
						entry.Free();
						index++;
					} 
					while (!(index == last));
				}
			}
			this.entries.Clear();
		}
		protected internal void SaveToStream(System.IO.Stream stream)
		{
			this.storage.Q(stream);
		}
		protected internal void LoadFromStream(System.IO.Stream stream)
		{
			this.storage.X(stream);
		}
		/// <summary>
		/// Reconciles `entries` with the storage. When `clear` is true, all entries are freed
		/// first. Each remaining entry is then marked V = false, and the key items (DE()/nG()) and
		/// then the object items (DD()/nj()) are walked. A matching entry is marked V = true, and
		/// an item without one gets a new entry and handle. Entries still unmarked at the end are
		/// freed and removed.
		/// </summary>
		protected internal void SyncEntries(bool clear)
		{
			BuiltInFileKeyContainer self = this;
			
			int last;
			int index;
			dwd entry;
			if (clear)
			{
				last = this.entries.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						entry = this.entries[((int) index)] as dwd;
						entry.Free();
						index++;
					} 
					while (!(index == last));
				}
				this.entries.Clear();
			}
			last = this.entries.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					(this.entries[((int) index)] as dwd).V = false;
					index++;
				} 
				while (!(index == last));
			}
			// Key items are visited before object items, so new handles are issued in that order.
			last = this.storage.DE() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					bool found = false;
					{
						int innerLast = this.entries.Count - 1;
						int innerIndex = 0;
						if (innerIndex <= innerLast)
						{
							innerLast++;
							do
							{
								if (((object) this.storage.nG(((int) index)) == this.entries[((int) innerIndex)]))
								{
									(this.entries[((int) innerIndex)] as dwd).V = true;
									found = true;
									break;
								}
								innerIndex++;
							} 
							while (!(innerIndex == innerLast));
						}
					}
					if ( !(found))
						this.entries.Add(new dwd( self.NextHandle(), self.storage.nG(((int) index)), true));
					index++;
				} 
				while (!(index == last));
			}
			last = this.storage.DD() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					bool found = false;
					{
						int innerLast = this.entries.Count - 1;
						int innerIndex = 0;
						if (innerIndex <= innerLast)
						{
							innerLast++;
							do
							{
								if (((object) this.storage.nj(((int) index)) == this.entries[((int) innerIndex)]))
								{
									(this.entries[((int) innerIndex)] as dwd).V = true;
									found = true;
									break;
								}
								innerIndex++;
							} 
							while (!(innerIndex == innerLast));
						}
					}
					if ( !(found))
						this.entries.Add(new dwd( self.NextHandle(), self.storage.nj(((int) index)), true));
					index++;
				} 
				while (!(index == last));
			}
			{
				// The index advances only when an entry is kept, because RemoveAt shifts the
				// following entries down into the current slot.
				index = 0;
				while ((index < this.entries.Count))
				{
					if ( !((this.entries[((int) index)] as dwd).V))
					{
						entry = this.entries[((int) index)] as dwd;
						entry.Free();
						this.entries.RemoveAt((int) index);
					}
					else
						index++;
				}
			}
		}
		/// <summary>
		/// Returns the current value and then increments it, so successive calls after a reset
		/// return 1, 2, 3 and so on.
		/// </summary>
		protected internal long NextHandle()
		{
			long current = this.nextHandle;
			this.nextHandle = (long) (this.nextHandle + ((long) (((long) 1))));
			return (long) (current);
		}
		/// <summary>
		/// Linear search that returns the first entry whose D equals `handle`, or null when there
		/// is none.
		/// </summary>
		protected internal dwd FindEntry(long handle)
		{
			dwd result = (dwd) null;
			{
				int last = this.entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((((dwd) this.entries[((int) index)]).D == handle))
						{
							result = this.entries[((int) index)] as dwd;
							break;
						}
						index++;
					} 
					while (!(index == last));
				}
			}
			return result;
		}
		/// <summary>
		/// Registered on the storage in the constructor. When the provider is the built-in one and
		/// has a handler, the event receives a temporary `dwm` built from info and item, which is
		/// freed in the finally block even if the handler throws. Otherwise an empty password and
		/// hint are returned with handled set to false.
		/// </summary>
		protected internal void HandleProtectionPasswordNeeded(System.Object sender, dit item, din info, ref string password, ref string hint, ref bool handled)
		{
			BuiltInFileKeyContainer self = this;
			if ((((self.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && ((((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnProtectionPasswordNeeded != null)))))
			{
				dwm args = new dwm(info, item);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnProtectionPasswordNeeded(this, args, ref password, ref hint, ref handled);
				}
				finally
				{
					System.Object tmp = args;
					SBUtils.__Global.FreeAndNil(ref tmp);
					args = (dwm) tmp;
				}
			}
			else
			{
				password = "";
				hint = "";
				handled = false;
			}
		}
		/// <summary>
		/// Same forwarding pattern as HandleProtectionPasswordNeeded, passing the hint in. Without
		/// a handler it returns an empty password and handled set to false.
		/// </summary>
		protected internal void HandleUnprotectionPasswordNeeded(System.Object sender, dit item, din info, string hint, ref string password, ref bool handled)
		{
			BuiltInFileKeyContainer self = this;
			if ((((self.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && ((((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnUnprotectionPasswordNeeded != null)))))
			{
				dwm args = new dwm(info, item);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnUnprotectionPasswordNeeded(this, args, hint, ref password, ref handled);
				}
				finally
				{
					System.Object tmp = args;
					SBUtils.__Global.FreeAndNil(ref tmp);
					args = (dwm) tmp;
				}
			}
			else
			{
				password = "";
				handled = false;
			}
		}
		/// <summary>
		/// Without a handler, retry is set to false.
		/// </summary>
		protected internal void HandleUnprotectionPasswordInvalid(System.Object sender, dit item, din info, ref bool retry)
		{
			BuiltInFileKeyContainer self = this;
			if ((((self.CryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) && ((((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnUnprotectionPasswordInvalid != null)))))
			{
				dwm args = new dwm(info, item);
				try
				{
					((SBCryptoProvBuiltIn.TElBuiltInCryptoProvider) self.CryptoProvider).FOnUnprotectionPasswordInvalid(this, args, ref retry);
				}
				finally
				{
					System.Object tmp = args;
					SBUtils.__Global.FreeAndNil(ref tmp);
					args = (dwm) tmp;
				}
			}
			else
				retry = false;
		}
		/// <summary>
		/// Accepts the same two modes that Open accepts.
		/// </summary>
		public override bool SupportsAccessMode(SBCryptoProv.TSBKeyContainerAccessMode mode)
		{
			switch (mode)
			{
				case SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault:
				case SBCryptoProv.TSBKeyContainerAccessMode.kcamTransactional:
					break;
				default:
					return false;
			}
			return true;
		}
		/// <summary>
		/// No file system adapter is set here. Call SetFileSystemAdapter before any file operation.
		/// </summary>
		public BuiltInFileKeyContainer(SBCryptoProv.TElCustomCryptoProvider provider)
			: base(provider)
		{
			this.opened = false;
			this.readOnly = false;
			this.sharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			this.storage = new dii(provider);
			this.storage.nD(new diQ(this.HandleProtectionPasswordNeeded));
			this.storage.nM(new diz(this.HandleUnprotectionPasswordNeeded));
			this.storage.nw(new dwY(this.HandleUnprotectionPasswordInvalid));
			this.entries = new System.Collections.ArrayList();
			this.nextHandle = (long) (((long) 1));
		}
		/// <summary>
		/// ClearState runs first so the entries are freed while the storage they reference still
		/// exists. Only then are the shared resource, storage and list released.
		/// </summary>
		public override void Destroy()
		{
			BuiltInFileKeyContainer self = this;
			
			self.ClearState();
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref this.sharedResource);
			System.Object tmp = this.storage;
			SBUtils.__Global.FreeAndNil(ref tmp);
			this.storage = (dii) tmp;
			tmp = this.entries;
			SBUtils.__Global.FreeAndNil(ref tmp);
			this.entries = (System.Collections.ArrayList) tmp;
			base.Destroy();
		}
		/// <summary>
		/// The handle is parsed with a default of 0, which matches no entry because handles start
		/// at 1. The matching entry must hold a `div` (otherwise 88085), and keyData.J() must be 1,
		/// 2, 3 or 4 (otherwise 88146). A new key is created for algorithm keyData.b(), linked back
		/// to this container and entry, loaded from keyData.v, and recorded in entry.e.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey AcquireKey(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			long handleValue = SBCryptoProvUtils.__Global.GetInt64PropFromString( handle, ((long) (((int) (((byte) 0))))));
			SBCryptoProv.TElCustomCryptoKey key = (SBCryptoProv.TElCustomCryptoKey) null;
			{
				int last = this.entries.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((((dwd) this.entries[((int) index)]).D == handleValue))
						{
							if ( !((this.entries[((int) index)] as dwd).ghv is div))
								throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88085, "Unsupported key format"));
							div keyItem = (this.entries[((int) index)] as dwd).ghv as div;
							dip keyData = (keyItem.s() as dip);
							// When keyData.PU() is false, storage.u is called on it, and keyData
							// then follows the PE() chain to its last link before the type check.
							if ( !(keyData.PU()))
							{
								self.storage.u((dit) (keyData));
								while ((keyData.PE() != null))
								{
									keyData = (keyData.PE() as dip);
								}
							}
							if (!((keyData.J() == 1) || (keyData.J() == 2) || (keyData.J() == 3) || (keyData.J() == 4)))
								throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88146, "Unsupported key type"));
								
							key = self.FCryptoProvider.CreateKey((int) keyData.b(), (int) (((byte) 0)), null);
							try
							{
								((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FHandle = (long) handleValue;
								((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer = this;
								((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext = this.entries[((int) index)] as dwd;
								byte[] keyBlob = keyData.v;
								SBCryptoProv.TElCPParameters importParams = new SBCryptoProv.TElCPParameters();
								try
								{
									importParams.Add((byte[]) (SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT), SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
									// Values 4 and 2 import the blob as secret material and 1
									// imports it as public material. Standard format is requested,
									// matching the export in the Add methods.
									if ((keyData.J() == 4))
									{
										key.ImportSecret( keyBlob, (int) (((byte) 0)), (((byte[]) keyBlob) != null? ((int)((System.Array) keyBlob).LongLength) : 0), importParams);
									}
									else
									if ((keyData.J() == 1))
									{
										key.ImportPublic( keyBlob, (int) (((byte) 0)), (((byte[]) keyBlob) != null? ((int)((System.Array) keyBlob).LongLength) : 0), importParams);
									}
									else
									if ((keyData.J() == 2))
									{
										key.ImportSecret( keyBlob, (int) (((byte) 0)), (((byte[]) keyBlob) != null? ((int)((System.Array) keyBlob).LongLength) : 0), importParams);
									}
								}
								finally
								{
									System.Object tmp = importParams;
									SBUtils.__Global.FreeAndNil(ref tmp);
									importParams = (SBCryptoProv.TElCPParameters) tmp;
								}
								(this.entries[((int) index)] as dwd).e.Add((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key);
							}
							catch (System.Exception)
							{
								// On any failure after creation, the key is released back to the
								// provider before the exception is rethrown, so it is never left
								// in entry.e without its caller knowing.
								self.FCryptoProvider.ReleaseKey(ref key);
								
								throw;
								
							}
							break;
						}
						index++;
					} 
					while (!(index == last));
				}
			}
			if (key == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88117, "No key with the provided handle found"));
			return key;
		}
		/// <summary>
		/// Keys must be returned here rather than directly to the provider, because this is what
		/// removes them from entry.e. Until then, RemoveKey and Update fail with 88147. A key from
		/// another container, or one not created by the built-in provider, raises 88118.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey key)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			if (((key is SBCryptoProvBuiltIn.TElBuiltInCryptoKey) && (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer == this)))
			{
				if ((((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext != null))
				{
					dwd entry = ((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext as dwd;
					entry.e.Remove((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key);
					((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer = (SBCryptoProv.TElCustomCryptoKeyContainer) null;
					((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext = null;
					self.FCryptoProvider.ReleaseKey(ref key);
				}
			}
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88118, "Key does not originate from this key container object"));
		}
		/// <summary>
		/// Dispatches on the key's algorithm. Public-key algorithms go to AddPublicKey, which
		/// stores only the public part; AddKeyPair stores the secret part as well.
		/// </summary>
		public override string AddKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm((int) key.Algorithm))
				return self.AddSymmetricKey(key, parameters);
			else
			if (SBConstants.__Global.IsPublicKeyAlgorithm((int) key.Algorithm))
				return self.AddPublicKey(key, parameters);
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88103, "Wrong key type"));
		}
		/// <summary>
		/// Unlike the internal method, this entry point checks open and writable state before
		/// delegating.
		/// </summary>
		public override void AddKeyPair(SBCryptoProv.TElCustomCryptoKey publicKey, SBCryptoProv.TElCustomCryptoKey secretKey, ref string publicHandle, ref string secretHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			self.AddKeyPairInternal(publicKey, secretKey, ref publicHandle, ref secretHandle, parameters);
		}
		/// <summary>
		/// Only symmetric algorithms are accepted here. Public-key algorithms must go through
		/// GenerateKeyPair.
		/// </summary>
		public override string GenerateKey(int algorithm, int bits, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm((int) algorithm))
				return self.GenerateSymmetricKey(algorithm, bits, parameters);
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88103, "Wrong key type"));
		}
		/// <summary>
		/// Rejects algorithms that IsPublicKeyAlgorithm does not accept with 88103.
		/// </summary>
		public override void GenerateKeyPair(int algorithm, int bits, ref string publicHandle, ref string secretHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (SBConstants.__Global.IsPublicKeyAlgorithm((int) algorithm))
				self.GenerateKeyPairInternal(algorithm, bits, ref publicHandle, ref secretHandle, parameters);
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88103, "Wrong key type"));
		}
		/// <summary>
		/// The only reference allowed is the caller's own key. If e is empty or contains just this
		/// key, removal proceeds; if e holds this key and another one, it fails with 88147. The
		/// storage item is found by identity with entry.ghv and removed with s(). The entry is
		/// dropped and freed, and the key is released through the provider.
		/// </summary>
		public override void RemoveKey(SBCryptoProv.TElCustomCryptoKey key, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (((key is SBCryptoProvBuiltIn.TElBuiltInCryptoKey) && (((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FKeyContainer == this)))
			{
				if ((((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext != null))
				{
					dwd entry = ((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key).FContext as dwd;
					if ( ((entry.e.Count != 0) && !((entry.e.Count == 1) && (((dwd) entry).e[((int) (((int) (((byte) 0)))))] == (SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key))))
						throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88147, "There exist unreleased references to the object"));
					int position = (int) (((int) -1));
					{
						int last = self.storage.DE() - 1;
						int index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								if ((self.storage.nG(((int) index)) == entry.ghv))
								{
									position = (int) index;
									break;
								}
								index++;
							} 
							while (!(index == last));
						}
					}
					if ((position >= 0))
						self.storage.s((int) (position));
					this.entries.Remove(entry);
					entry.e.Remove((SBCryptoProvBuiltIn.TElBuiltInCryptoKey) key);
					System.Object tmp = entry;
					SBUtils.__Global.FreeAndNil(ref tmp);
					entry = (dwd) tmp;
					self.FCryptoProvider.ReleaseKey(ref key);
				}
			}
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88118, "Key does not originate from this key container object"));
		}
		/// <summary>
		/// Stricter than the overload that takes a key: any outstanding reference, including one
		/// the caller holds, blocks removal with 88147. An unknown handle raises 88118.
		/// </summary>
		public override void RemoveKey(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			long handleValue = SBCryptoProvUtils.__Global.GetInt64PropFromString( handle, ((long) (((int) (((byte) 0))))));
			dwd entry = (dwd) null;
			int last = this.entries.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((((dwd) this.entries[((int) index)]).D == handleValue))
					{
						entry = this.entries[((int) index)] as dwd;
						break;
					}
					index++;
				} 
				while (!(index == last));
			}
			if (entry == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88118, "Key does not originate from this key container object"));
			if (entry.e.Count > 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88147, "There exist unreleased references to the object"));
			int position = (int) (((int) -1));
			last = self.storage.DE() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((self.storage.nG(((int) index)) == entry.ghv))
					{
						position = (int) index;
						break;
					}
					index++;
				} 
				while (!(index == last));
			}
			if ((position >= 0))
				self.storage.s((int) (position));
			this.entries.Remove(entry);
			System.Object tmp = entry;
			SBUtils.__Global.FreeAndNil(ref tmp);
			entry = (dwd) tmp;
		}
		public override int ListKeys(SBStringList.TElStringList list, string relatedHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			// Start index 0 with maxCount -1 lists every matching key.
			return ListKeys(list, relatedHandle, (int)(((byte) 0)), (int) (((int) -1)), parameters);
		}
		public override int ListKeys(SBStringList.TElStringList list, string relatedHandle, int startIndex, int maxCount, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			return self.ListEntries(list, SBUtils.__Global.EmptyArray(), relatedHandle, startIndex, maxCount, new dwf(this.KeyMatches), parameters);
		}
		/// <summary>
		/// Collects all key handles first so that removal does not disturb the list being walked. A
		/// failure on one handle, such as a key still acquired, is swallowed so the remaining keys
		/// are still tried; such keys stay in the container.
		/// </summary>
		public override void ClearKeys()
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			try
			{
				ListKeys( list, "",  null);
				{
					int last = list.Count - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							try
							{
								RemoveKey(list[((int) index)],  null);
							}
							catch (System.Exception)
							{
							}
							index++;
						} 
						while (!(index == last));
					}
				}
			}
			finally
			{
				System.Object tmp = list;
				SBUtils.__Global.FreeAndNil(ref tmp);
				list = (SBStringList.TElStringList) tmp;
			}
		}
		/// <summary>
		/// Entries that pass J() are rejected with the same 88119 error as a missing handle. The
		/// item's s() result follows the same PU()/PE() walk as in AcquireKey. The created object
		/// is linked to this container and entry and recorded in entry.e.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject AcquireObject(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			long handleValue = SBCryptoProvUtils.__Global.GetInt64PropFromString( handle, ((long) (((int) (((byte) 0))))));
			dwd entry = (dwd) self.FindEntry(handleValue);
			SBCryptoProv.TElCustomCryptoObject cryptoObject;
			if ((entry != null))
			{
				if ( !(entry.J()))
				{
					diL objectData = (entry.ghv.s() as diL);
					if ( !(objectData.PU()))
					{
						self.storage.u((dit) (objectData));
						while ((objectData.PE() != null))
						{
							objectData = (objectData.PE() as diL);
						}
					}
					cryptoObject = self.FCryptoProvider.CreateObject(null);
					try
					{
						((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FHandle = (long) handleValue;
						((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FKeyContainer = this;
						((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FContext = (System.Object) entry;
						entry.e.Add((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject);
					}
					catch (System.Exception)
					{
						// If linking fails, the object goes back to the provider and the exception
						// is rethrown.
						self.FCryptoProvider.ReleaseObject(ref cryptoObject);
						
						throw;
						
					}
				}
				else
					throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88119, "Object with the provided handle was not found"));
			}
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88119, "Object with the provided handle was not found"));
			return cryptoObject;
		}
		/// <summary>
		/// Ownership is checked through the KeyContainer property, and the link is cut with
		/// SetKeyContainer. The object is then removed from its entry's `e` list and its handle is
		/// zeroed before the provider releases it.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject cryptoObject)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			if (((cryptoObject is SBCryptoProvBuiltIn.TElBuiltInCryptoObject) && (((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).KeyContainer == this)))
			{
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).SetKeyContainer(null);
				(((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FContext as dwd).e.Remove((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject);
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FContext = (System.Object) null;
				((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FHandle = (long) (((long) (int) (((byte) 0))));
				self.FCryptoProvider.ReleaseObject(ref cryptoObject);
			}
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88121, "Object was not acquired from this container"));
		}
		/// <summary>
		/// Serializes the object into a memory stream and rewinds it to 0. Without the rewind, the
		/// stream overload would start reading at the end and store an empty payload.
		/// </summary>
		public override string AddObject(SBCryptoProv.TElCustomCryptoObject cryptoObject, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				cryptoObject.GetData((System.IO.Stream) ((System.IO.Stream) stream));
				stream.Position = (long) (((long) (int) (((byte) 0))));
				return AddObject( cryptoObject.ObjectType, ((System.IO.Stream) stream), SBStreams.__Global.StreamSize( stream), parameters);
			}
			finally
			{
				System.Object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.MemoryStream) tmp;
			}
		}
		/// <summary>
		/// Stores an object of the given type with an empty payload.
		/// </summary>
		public override string AddObject(byte[] objectType, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			return AddObject(objectType, SBUtils.__Global.EmptyArray(), (int) (((byte) 0)), (int) (((byte) 0)), parameters);
		}
		/// <summary>
		/// Compares objectType by content. Only the certificate and data types are supported; any
		/// other type raises 88123.
		/// </summary>
		public override string AddObject(byte[] objectType, byte[] data, int offset, int count, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (SBBufferUtils.__Global.CompareContent(objectType, (byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE)))
				return self.AddCertificateObject( data, offset, count, parameters);
			else
			if (SBBufferUtils.__Global.CompareContent(objectType, (byte[]) (SBCryptoProv.__Global.SB_OBJTYPE_DATA)))
				return self.AddDataObject( data, offset, count, parameters);
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88123, "Unsupported object type"));
		}
		/// <summary>
		/// A negative count means all remaining bytes; otherwise count is capped at what remains.
		/// With 100 bytes left, a count of 40 reads 40 and a count of 500 reads 100. The buffer is
		/// released in finally, which is possible because the Add methods keep their own copy made
		/// with CloneArray.
		/// </summary>
		public override string AddObject(byte[] objectType, System.IO.Stream stream, long count, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			byte[] buffer = null;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if ((count < ((long) (((int) (((byte) 0)))))))
				count = (long) SBStreams.__Global.StreamBytesRemaining( stream);
			else
				count = (long) SBUtils.__Global.Min( (long) SBStreams.__Global.StreamBytesRemaining( stream), (long) count);
			SBUtils.__Global.SetLength(ref buffer, (int) count);
			try
			{
				SBStreams.__Global.StreamRead( stream, buffer, (int) (((byte) 0)), (((byte[]) buffer) != null? ((int)((System.Array) buffer).LongLength) : 0));
				BuiltInFileKeyContainer target = this;
				
				byte[] type = objectType;
				byte[] data = buffer;
				int offset = (int) (((int) (((byte) 0))));
				byte[] sizeSource = buffer;
				return  target.AddObject(type, data, offset, (((byte[]) sizeSource) != null? ((int)((System.Array) sizeSource).LongLength) : 0), parameters);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
		}
		/// <summary>
		/// Mirrors RemoveKey(string) but searches the object collection (DD()/nj()) and removes the
		/// item with nc(). Any outstanding reference blocks removal.
		/// </summary>
		public override void RemoveObject(string handle, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			long handleValue = SBCryptoProvUtils.__Global.GetInt64PropFromString( handle, ((long) (((int) (((byte) 0))))));
			dwd entry = (dwd) null;
			int last = this.entries.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((((dwd) this.entries[((int) index)]).D == handleValue))
					{
						entry = this.entries[((int) index)] as dwd;
						break;
					}
					index++;
				} 
				while (!(index == last));
			}
			if (entry == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88121, "Object was not acquired from this container"));
			if (entry.e.Count > 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88147, "There exist unreleased references to the object"));
			int position = (int) (((int) -1));
			last = self.storage.DD() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ((self.storage.nj(((int) index)) == entry.ghv))
					{
						position = (int) index;
						break;
					}
					index++;
				} 
				while (!(index == last));
			}
			if ((position >= 0))
				self.storage.nc((int) (position));
			this.entries.Remove(entry);
			System.Object tmp = entry;
			SBUtils.__Global.FreeAndNil(ref tmp);
			entry = (dwd) tmp;
		}
		/// <summary>
		/// As in RemoveKey for a key, the caller's object may be the only outstanding reference.
		/// The object is released through the provider after its entry has been freed.
		/// </summary>
		public override void RemoveObject(SBCryptoProv.TElCustomCryptoObject cryptoObject, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			if (((cryptoObject is SBCryptoProvBuiltIn.TElBuiltInCryptoObject) && (((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FKeyContainer == this)))
			{
				if ((((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FContext != null))
				{
					dwd entry = ((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject).FContext as dwd;
					if ( ((entry.e.Count != 0) && !((entry.e.Count == 1) && (((dwd) entry).e[((int) (((int) (((byte) 0)))))] == (SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject))))
						throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88147, "There exist unreleased references to the object"));
					int position = (int) (((int) -1));
					{
						int last = self.storage.DD() - 1;
						int index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								if ((self.storage.nj(((int) index)) == entry.ghv))
								{
									position = (int) index;
									break;
								}
								index++;
							} 
							while (!(index == last));
						}
					}
					if ((position >= 0))
						self.storage.nc((int) (position));
					this.entries.Remove(entry);
					entry.e.Remove((SBCryptoProvBuiltIn.TElBuiltInCryptoObject) cryptoObject);
					System.Object tmp = entry;
					SBUtils.__Global.FreeAndNil(ref tmp);
					entry = (dwd) tmp;
					self.FCryptoProvider.ReleaseObject(ref cryptoObject);
				}
			}
			else
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88121, "Object was not acquired from this container"));
		}
		public override int ListObjects(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, SBCryptoProv.TElCPParameters parameters = null)
		{
			// Start index 0 with maxCount -1 lists every matching object.
			return ListObjects(list, objectType, relatedHandle, (int)(((byte) 0)), (int) (((int) -1)), parameters);
		}
		public override int ListObjects(SBStringList.TElStringList list, byte[] objectType, string relatedHandle, int startIndex, int maxCount, SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			
			return self.ListEntries(list, objectType, relatedHandle, startIndex, maxCount, new dwf(this.ObjectMatches), parameters);
		}
		/// <summary>
		/// An empty type lists every object entry. Failures on individual handles are ignored, so
		/// objects that are still acquired remain.
		/// </summary>
		public override void ClearObjects()
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			try
			{
				ListObjects( list, SBUtils.__Global.EmptyArray(), "",  null);
				{
					int last = list.Count - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							try
							{
								RemoveObject(list[((int) index)],  null);
							}
							catch (System.Exception)
							{
							}
							index++;
						} 
						while (!(index == last));
					}
				}
			}
			finally
			{
				System.Object tmp = list;
				SBUtils.__Global.FreeAndNil(ref tmp);
				list = (SBStringList.TElStringList) tmp;
			}
		}
		/// <summary>
		/// Cloning is never supported for this container.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer Clone(SBCryptoProv.TElCPParameters parameters = null)
		{
			throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88122, "Cannot clone this container"));
		}
		/// <summary>
		/// Blocks until write access to the shared resource is granted. Unlock must be called
		/// afterwards, and both calls require an open container.
		/// </summary>
		public override void Lock()
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			this.sharedResource.WaitToWrite();
		}
		public override void Unlock()
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			this.sharedResource.Done();
		}
		/// <summary>
		/// Reloads the container from its file, discarding in-memory changes. It refuses while any
		/// entry has acquired keys or objects, because ClearState frees the entries that those keys
		/// and objects point to through FContext. The ID and read-only flag are saved before
		/// ClearState and restored after a successful load.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			System.IO.Stream stream = (System.IO.Stream) null;
			
			self.CheckOpened();
			int last = this.entries.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if ( !((((dwd) this.entries[((int) index)]).e.Count == (int)(((byte) 0)))))
						throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError((int)88147, "There exist unreleased references to the object"));
					index++;
				} 
				while (!(index == last));
			}
			string fileName = self.containerID;
			bool wasReadOnly = self.readOnly;
			if ((((((string) fileName) != null? ((int)fileName.Length) : 0) == (int)(((byte) 0)))))
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88114, "Key container not found"));
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
			if (adapter == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
			// From here on a failure leaves the container closed and empty, since ClearState has
			// already run.
			self.ClearState();
			int result = adapter.GetFileStream(fileName, (uint)(((uint)((System.Byte)1))), SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref stream);
			if (result != 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88143, "Cannot access container file"));
			try
			{
				self.LoadFromStream(stream);
				self.SyncEntries(true);
			}
			finally
			{
				System.Object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream) tmp;
			}
			self.containerID = fileName;
			self.readOnly = wasReadOnly;
			self.opened = true;
		}
		/// <summary>
		/// Writes the whole storage to the container file with exclusive sharing. Nothing is merged
		/// with the file's current content.
		/// </summary>
		public override void Commit(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			System.IO.Stream stream = (System.IO.Stream) null;
			
			if ((self.readOnly))
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88148, "Container is read-only"));
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
			if (adapter == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
			int result = adapter.GetFileStream(self.containerID, (uint)(((uint)((System.Byte)4))), SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
			if (result != 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88143, "Cannot access container file"));
			try
			{
				self.SaveToStream(stream);
			}
			finally
			{
				System.Object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream) tmp;
			}
		}
		/// <summary>
		/// Turns a container created with an empty ID into a file-backed one. `parameters` must
		/// contain SB_CONTAINERPROP_ID holding the file name in UTF-8; without it the call fails
		/// with 88150. A container that is already persistent raises 88149.
		/// </summary>
		public override void Persistentiate(SBCryptoProv.TElCPParameters parameters = null)
		{
			BuiltInFileKeyContainer self = this;
			System.IO.Stream stream = (System.IO.Stream) null;
			
			if ((bool) self.IsPersistent)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError((int)88149, "Container is persistent"));
			if (self.readOnly)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88148, "Container is read-only"));
			if (parameters == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError((int)88150, "Bad parameter"));
				
			int position = parameters.IndexOf((byte[]) (SBCryptoProv.__Global.SB_CONTAINERPROP_ID));
			if ((position < (int)(((byte) 0))))
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError((int)88150, "Bad parameter"));
			string fileName = SBStrUtils.__Global.UTF8ToStr( parameters[((int) position)]);
			self.containerID = fileName;
			SBCustomFSAdapter.TElCustomFileSystemAdapter adapter = self.storage.u();
			if (adapter == null)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88140, "No file system adapter attached"));
			int result = adapter.GetFileStream(self.containerID, (uint)(((uint)((System.Byte)4))), SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref stream);
			if (result != 0)
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError((int)88143, "Cannot access container file"));
			try
			{
				self.SaveToStream(stream);
			}
			finally
			{
				System.Object tmp = stream;
				SBUtils.__Global.FreeAndNil(ref tmp);
				stream = (System.IO.Stream) tmp;
			}
		}
		/// <summary>
		/// SB_CONTAINERPROP_ID is the only supported property; it is returned as the UTF-8 form of
		/// containerID. Any other ID returns defaultValue.
		/// </summary>
		public override byte[] GetContainerProp(byte[] propID, byte[] defaultValue = null)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, (byte[]) (SBCryptoProv.__Global.SB_CONTAINERPROP_ID)))
				return (byte[]) (SBStrUtils.__Global.StrToUTF8(this.containerID));
			else
				return defaultValue;
		}
		/// <summary>
		/// The container ID cannot be changed this way. Other property IDs are accepted and
		/// ignored.
		/// </summary>
		public override void SetContainerProp(byte[] propID, byte[] value)
		{
			if (SBBufferUtils.__Global.CompareContent(propID, (byte[]) (SBCryptoProv.__Global.SB_CONTAINERPROP_ID)))
				throw(new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError((int)88091, "Cannot change read-only property"));
		}
		/// <summary>
		/// Scans the items returned by nP(i).s() in order, skipping null items and those failing
		/// PU(). The first attribute whose OID equals `name` wins, and `stop` ends the outer loop
		/// too. If nothing matches, defaultValue is returned with found set to false.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] name, ref bool found, byte[] defaultValue = null)
		{
			byte[] result = defaultValue;
			found = false;
			bool stop = false;
			int last = this.storage.DS() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					dit item = this.storage.nP(((int) index)).s();
					if ((item != null) && (item.PU()))
					{
						int innerLast = item.PQ().Count - 1;
						int innerIndex = 0;
						if (innerIndex <= innerLast)
						{
							innerLast++;
							do
							{
								if (SBBufferUtils.__Global.CompareContent(item.PQ().get_OIDs(((int) innerIndex)), name))
								{
									result = (byte[]) item.PQ()[((int) innerIndex)];
									found = true;
									stop = true;
									break;
								}
								innerIndex++;
							} 
							while (!(innerIndex == innerLast));
						}
					}
					if (stop)
						break;
					index++;
				} 
				while (!(index == last));
			}
			return result;
		}
		/// <summary>
		/// Overwrites the first attribute whose OID matches `name`. If none matches, a new item is
		/// created with T() when DS() is 0; otherwise the attribute is appended to the first item.
		/// The `flag` argument is not read.
		/// </summary>
		public override void SetContainerAttribute(byte[] name, byte[] value, bool flag)
		{
			BuiltInFileKeyContainer self = this;
			
			self.CheckOpened();
			self.CheckNotReadOnly();
			bool found = false;
			int last = self.storage.DS() - 1;
			int index = 0;
			dit item;
			if (index <= last)
			{
				last++;
				do
				{
					item = self.storage.nP(((int) index)).s();
					if ((item != null) && (item.PU()))
					{
						int innerLast = item.PQ().Count - 1;
						int innerIndex = 0;
						if (innerIndex <= innerLast)
						{
							innerLast++;
							do
							{
								if (SBBufferUtils.__Global.CompareContent(item.PQ().get_OIDs(((int) innerIndex)), name))
								{
									item.PQ()[((int) innerIndex)] = (byte[]) (value);
									found = true;
									break;
								}
								innerIndex++;
							} 
							while (!(innerIndex == innerLast));
						}
					}
					if (found)
						break;
					index++;
				} 
				while (!(index == last));
			}
			if ( !(found))
				if ((self.storage.DS() == (int)(((byte) 0))))
				{
					int newIndex = self.storage.T();
					self.storage.nP(((int) newIndex)).R().PQ().Add((byte[]) (name), (byte[]) (value), (int) (((int) (((byte) 0)))));
					self.storage.nP(((int) newIndex)).R().h();
				}
				else
				{
					item = self.storage.nP(((int) (((int) (((byte) 0)))))).s();
					item.PQ().Add((byte[]) (name), (byte[]) (value), (int) (((int) (((byte) 0)))));
				}
		}
		/// <summary>
		/// Public setter that delegates to AssignFileSystemAdapter.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter adapter)
		{
			BuiltInFileKeyContainer self = this;
			self.AssignFileSystemAdapter(adapter);
		}
		/// <summary>
		/// Returns one shared instance rather than creating a new one per call.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return BuiltInFileKeyContainer.ContainerMetaClass.Instance;
		}
		public sealed class ContainerMetaClass : SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass
		{
			
			internal static readonly BuiltInFileKeyContainer.ContainerMetaClass Instance = new BuiltInFileKeyContainer.ContainerMetaClass();
			public ContainerMetaClass() { }
			public override System.Type get_ActualType()
			{
				return typeof(BuiltInFileKeyContainer);
			}
			public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
			{
				return new BuiltInFileKeyContainer( provider);
			}
		}
	}
}
