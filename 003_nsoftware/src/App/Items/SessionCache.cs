using SBLists;
using SBSharedResource;

namespace App.Items
{
	/// <summary>User defined variable list</summary>
	public class SessionCache : CacheBase
	{
		/// <summary>
		/// Entries are never removed from this list unless it has grown past MaxEntryCount, so
		/// expired slots stay here for reuse.
		/// </summary>
		protected internal SBLists.ArrayList FAllocatedArrays = new SBLists.ArrayList();
		/// <summary>
		/// Every public method holds this shared resource as a writer, including Lookup, so all
		/// calls to the cache run one at a time.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
		protected internal int MaxEntryCount = 100;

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
		/// ClearAll must run first, because it frees the entries and their values while the list
		/// and the lock still exist.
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

		public SessionCache()
		{
		}

		/// <summary>Creates or overwrites a variable</summary>
		public void StoreValue(long key, CachedItem value)
		{
			// An entry already holding the key is overwritten; otherwise the first expired slot
			// found is reused before any new entry is added, which keeps the list from growing.
			LockForWrite();
			try
			{
				CacheEntry entry = null;
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					CacheEntry candidate = FAllocatedArrays[i] as CacheEntry;
					if (candidate.Key == key)
					{
						entry = candidate;
						break;
					}
					if (candidate.Expired && entry == null)
						entry = candidate;
				}
				if (entry != null)
				{
					// The key is rewritten here, so a reused slot takes on the new identity even
					// when the value object stays the same.
					entry.Expired = false;
					entry.Key = key;
					// When the caller passes the object already held in the slot, it is kept as is
					// and not freed.
					if (!object.ReferenceEquals(entry.Value, value))
					{
						if (entry.Value != null)
						{
							object oldValue = entry.Value;
							ApiHelper.FreeAndNil(ref oldValue);
							entry.Value = null;
						}
						if (value != null)
						{
							// The cache stores its own copy made with Assign, so the caller keeps
							// ownership of the object it passed in.
							entry.Value = new CachedItem();
							entry.Value.Assign(value);
						}
					}
				}
				else
				{
					// A new entry always gets a fresh CachedItem, and value is handed straight to
					// Assign.
					entry = new CacheEntry();
					entry.Owner = this;
					entry.Expired = false;
					entry.Key = key;
					entry.Value = new CachedItem();
					entry.Value.Assign(value);
					FAllocatedArrays.Add(entry);
				}
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>Retrieves a previous stored variable. If the variable has not been found, method returns nil.</summary>
		public CachedItem Lookup(long key)
		{
			LockForWrite();
			try
			{
				// Expired entries are skipped here, and the first entry whose key matches
				// wins.
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					CacheEntry entry = FAllocatedArrays[i] as CacheEntry;
					if (!entry.Expired && entry.Key == key)
					{
						// The returned object is the one the cache owns, not a copy, so a later
						// Invalidate or ClearAll frees it.
						return entry.Value;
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
					CacheEntry entry = FAllocatedArrays[i] as CacheEntry;
					if (entry.Key == key)
					{
						entry.Expired = true;
						// Entries are only freed once the list has grown beyond MaxEntryCount, for
						// example a 101st entry when the limit is 100. Below that, the slot is
						// just marked expired.
						if (FAllocatedArrays.Count > MaxEntryCount)
						{
							if (entry.Value != null)
							{
								object oldValue = entry.Value;
								ApiHelper.FreeAndNil(ref oldValue);
							}
							object oldEntry = entry;
							ApiHelper.FreeAndNil(ref oldEntry);
							FAllocatedArrays.RemoveAt(i);
						}
						// Only the first entry with a matching key is invalidated.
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
				for (int i = 0; i < FAllocatedArrays.Count; i++)
				{
					CacheEntry entry = FAllocatedArrays[i] as CacheEntry;
					object item;
					if (entry.Value != null)
					{
						item = entry.Value;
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
			set
			{
				// Lowering this value does not shrink the list. It only changes when Invalidate
				// frees entries.
				MaxEntryCount = value;
			}
		}
	}
}
