/*
 * Holds copies of crypto keys under long stamps for callers that store, look up and invalidate
 * them. Every public operation takes the write side of a pooled shared resource, so calls are
 * serialized. Invalidated entries are only marked expired and are later reused by StoreKey; an
 * entry is freed and removed only when the list is longer than MaxEntryCount. The cache owns the
 * key copies it makes and frees them on overwrite, removal and ClearAll, which ReleaseResources
 * runs before giving the shared resource back.
 */
using SBLists;
using SBSharedResource;

namespace App.Items
{
	/// <summary>User defined variable list</summary>
	public class KeyCache : CacheBase
	{
		/// <summary>
		/// Holds KeyCacheEntry objects. Expired slots stay here for reuse unless Invalidate removes
		/// them.
		/// </summary>
		protected internal SBLists.ArrayList FAllocatedArrays = new SBLists.ArrayList();
		/// <summary>
		/// Acquired from the pool when the cache is built, and handed back in ReleaseResources.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
		/// <summary>
		/// Invalidate frees and removes an entry only while the list holds more entries than this.
		/// </summary>
		protected internal int MaxEntryCount = 100;

		/// <summary>
		/// Every public method, Lookup included, takes this write lock, so readers are serialized
		/// too.
		/// </summary>
		protected internal void LockForWrite()
		{
			FSharedResource.WaitToWrite();
		}

		/// <summary>Leave shared resource</summary>
		protected internal void Unlock()
		{
			FSharedResource.Done();
		}

		#pragma warning disable 628
		/// <summary>
		/// ClearAll needs the lock, so it runs before the shared resource is released to the pool.
		/// </summary>
		public override void ReleaseResources()
		{
			ClearAll();
			object list = FAllocatedArrays;
			ApiHelper.FreeAndNil(ref list);
			FAllocatedArrays = (SBLists.ArrayList)list;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		}
		#pragma warning restore 628

		public KeyCache()
		{
		}

		/// <summary>Creates or overwrites a variable</summary>
		public void StoreKey(long key, CryptoKey value)
		{
			// A live entry with the same stamp is overwritten; otherwise the first expired slot is
			// reused before any new entry is created.
			LockForWrite();
			try
			{
				KeyCacheEntry entry = null;
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					KeyCacheEntry candidate = FAllocatedArrays[i] as KeyCacheEntry;
					if (!candidate.Expired && candidate.Stamp == key)
					{
						entry = candidate;
						break;
					}
					// The first check runs before this one, so a later live match still replaces
					// an earlier expired slot. For example, with an expired entry holding stamp 5
					// at index 0 and a live entry holding 7 at index 1, storing 7 first picks
					// index 0, then switches to index 1 and stops there.
					if (candidate.Expired && entry == null)
					{
						entry = candidate;
					}
				}
				if (entry != null)
				{
					entry.Expired = false;
					entry.Stamp = key;
					// Storing the same object again makes no copy. Otherwise the old copy is
					// freed, and finally clears the field even if freeing fails.
					if (!object.ReferenceEquals(entry.CryptoKey, value))
					{
						if (entry.CryptoKey != null)
						{
							try
							{
								object oldKey = entry.CryptoKey;
								ApiHelper.FreeAndNil(ref oldKey);
							}
							finally
							{
								entry.CryptoKey = null;
							}
						}
						// A null value leaves the entry live but holding no key, so Lookup returns
						// null for that stamp.
						if (value != null)
						{
							entry.CryptoKey = new CryptoKey();
							entry.CryptoKey.AssignKeyUnderDefaultProv(value.NativeKey);
						}
					}
				}
				else
				{
					// A new entry gets its own copy of the key under the default provider and
					// joins the end of the list.
					entry = new KeyCacheEntry();
					entry.Owner = this;
					entry.Expired = false;
					entry.Stamp = key;
					entry.CryptoKey = new CryptoKey();
					entry.CryptoKey.AssignKeyUnderDefaultProv(value.NativeKey);
					FAllocatedArrays.Add(entry);
				}
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Retrieves a previous stored variable. If the variable has not been found, method returns nil.</summary>
		public CryptoKey Lookup(long key)
		{
			LockForWrite();
			try
			{
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					KeyCacheEntry entry = FAllocatedArrays[i] as KeyCacheEntry;
					// Expired entries are skipped, and the first matching stamp wins.
					if (!entry.Expired && entry.Stamp == key)
					{
						// Returns the cache's own copy, which Invalidate removal, an overwrite or
						// ClearAll may later free.
						return entry.CryptoKey;
					}
				}
				return null;
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Deallocates the variable</summary>
		public void Invalidate(long key)
		{
			LockForWrite();
			try
			{
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					KeyCacheEntry entry = FAllocatedArrays[i] as KeyCacheEntry;
					// Matches the stamp whether or not the entry is already expired, and only the
					// first match is handled.
					if (entry.Stamp == key)
					{
						entry.Expired = true;
						// With MaxEntryCount 100, an invalidate at 101 entries frees the entry and
						// leaves 100. At 100 entries the entry stays in the list, expired but
						// still holding its key, until it is reused or cleared.
						if (FAllocatedArrays.Count > MaxEntryCount)
						{
							if (entry.CryptoKey != null)
							{
								object oldKey = entry.CryptoKey;
								ApiHelper.FreeAndNil(ref oldKey);
							}
							object oldEntry = entry;
							ApiHelper.FreeAndNil(ref oldEntry);
							// The loop breaks right after RemoveAt, so the shifted indices are
							// never visited.
							FAllocatedArrays.RemoveAt(i);
						}
						break;
					}
				}
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Cleares the list</summary>
		public void ClearAll()
		{
			LockForWrite();
			try
			{
				// Frees each entry's key and then the entry itself, then empties the list in one
				// step.
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					KeyCacheEntry entry = FAllocatedArrays[i] as KeyCacheEntry;
					object item;
					if (entry.CryptoKey != null)
					{
						item = entry.CryptoKey;
						ApiHelper.FreeAndNil(ref item);
					}
					item = entry;
					ApiHelper.FreeAndNil(ref item);
				}
				FAllocatedArrays.Clear();
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Prealocated slots count</summary>
		public int MaxEntries
		{
			get
			{
				return MaxEntryCount;
			}
			// The setter does not trim the list; a new limit only matters at the next Invalidate.
			set
			{
				MaxEntryCount = value;
			}
		}
	}
}
