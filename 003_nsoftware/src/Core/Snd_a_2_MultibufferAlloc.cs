/*
 * Keeps a pool of keyed slots, each holding a WebDavEntryData. Store, Fetch, Release and Clear
 * each run inside the write lock of a shared resource, which the constructor takes from a pool and
 * DisposeManaged gives back after Clear. Store copies the caller's data into a live slot with the
 * same key, or into the first free slot, or into a newly appended slot. Fetch hands back the
 * slot's own stored object. Release marks a slot free, and frees and removes it only when the pool
 * holds more than Capacity slots.
 */
using SBSharedResource;
using SBLists;

namespace Core
{
	public class BufferCache : DisposableBase
	{
		/// <summary>
		/// Holds CacheEntry3 slots, both live and free. Scans go by index, so the lower index wins
		/// when a key appears more than once.
		/// </summary>
		protected internal ArrayList FAllocatedArrays = null;
		protected internal TElSharedResource FSharedResource = null;
		/// <summary>
		/// Set to 100 by the constructor. Only Release reads it.
		/// </summary>
		protected internal int EntryLimit = (int) 0;

		/// <summary>
		/// Fetch takes this same write lock, so lookups are serialized with writes and with each
		/// other.
		/// </summary>
		protected internal void AcquireWrite()
		{
			FSharedResource.WaitToWrite();
		}

		protected internal void ReleaseWrite()
		{
			FSharedResource.Done();
		}

		public BufferCache() : base()
		{
			FAllocatedArrays = new ArrayList();
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			EntryLimit = (int) 100;
		}

		public override void DisposeManaged()
		{
            // Clear takes and releases the lock itself, so it must run before the shared resource
            // is handed back below.
            Clear();
            {
                object obj = (object) FAllocatedArrays;
                ValueUtilities.DisposeAndNull(ref obj);
                FAllocatedArrays = (ArrayList) obj;
            }
            SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		}

		/// <summary>
		/// Example: slots [0: key 5 free, 1: key 7 live]. Store(7, d) copies d into slot 1.
		/// Store(9, d) rekeys slot 0 to 9 and copies d into it.
		/// </summary>
		public void Store(long key, WebDavEntryData data)
		{
            BufferCache self = this;

            AcquireWrite();
            try {         

			CacheEntry3 entry = default(CacheEntry3);
			WebDavEntryData value = default(WebDavEntryData);
			int i = 0;

			entry = (CacheEntry3) null;

			// A live entry with the same key is reused; otherwise the first free slot, whatever
			// key it held.
			for (i = 0; i <= FAllocatedArrays.Count - 1; i++)
			{
				if (!(FAllocatedArrays[i] as CacheEntry3).IsFree && (FAllocatedArrays[i] as CacheEntry3).Key == key)
				{
					entry = FAllocatedArrays[i] as CacheEntry3;
					break;
				}
				// The entry == null test keeps the earliest free slot while the scan goes on. A
				// live slot with the same key, if found later, still replaces it.
				if ((FAllocatedArrays[i] as CacheEntry3).IsFree && entry == (CacheEntry3) null)
					entry = FAllocatedArrays[i] as CacheEntry3;
			}
			if (entry != (CacheEntry3) null)
			{
				entry.IsFree = false;
				entry.Key = key;
				// With null data a reused slot stays live under the key, but any value it held is
				// passed to DisposeAndNull.
				if (data == (WebDavEntryData) null)
				{
					if (entry.Value != (WebDavEntryData) null)
					{
						value = entry.Value;
						{
							object obj = (object) value;
							ValueUtilities.DisposeAndNull(ref obj);
							value = (WebDavEntryData) obj;
						}
						entry.Value = value;
					}
				}
				else
				{
					if (entry.Value == (WebDavEntryData) null)
						entry.Value = new WebDavEntryData();
					entry.Value.CopyFrom(data);
				}
			}
			else
			{
				// This branch is reached only when no slot matches the key and no slot is free.
				entry = new CacheEntry3();
				entry.Owner = this;
				entry.IsFree = false;
				entry.Key = key;
				entry.Value = new WebDavEntryData();
				entry.Value.CopyFrom(data);
				// Capacity is not checked here, so storing many distinct keys grows the list past
				// it.
				FAllocatedArrays.Add(entry);
			}
            } finally
            {
                self.ReleaseWrite();
            }
		}

		public WebDavEntryData Fetch(long key)
		{
            BufferCache self = this;

            self.AcquireWrite();
            try {            

			WebDavEntryData result = default(WebDavEntryData);
			CacheEntry3 entry = default(CacheEntry3);
			int i = 0;

			entry = (CacheEntry3) null;
			result = (WebDavEntryData) null;

			// Matching skips free slots, so a released entry kept in the pool no longer answers
			// for its old key. With duplicate keys the lowest index wins.
			for (i = 0; i <= FAllocatedArrays.Count - 1; i++)
			{
				if (!(FAllocatedArrays[i] as CacheEntry3).IsFree && (FAllocatedArrays[i] as CacheEntry3).Key == key)
				{
					entry = FAllocatedArrays[i] as CacheEntry3;
					break;
				}
			}
			if (entry != (CacheEntry3) null)
				result = entry.Value;
			else
				result = (WebDavEntryData) null;

			return result;
            } finally
            {
                self.ReleaseWrite();
            }
		}

		/// <summary>
		/// Matching ignores IsFree, so a key left on a free slot can still be hit. Only the first
		/// match is handled. Example: with Capacity 100 and 101 slots, the slot is disposed and
		/// removed. With 100 slots it stays as a free slot for Store to reuse, keeping its value.
		/// </summary>
		public void Release(long key)
		{
            BufferCache self = this;

            self.AcquireWrite();
            try {
			int i = 0;
			CacheEntry3 entry = default(CacheEntry3);
			WebDavEntryData value = default(WebDavEntryData);

			for (i = 0; i <= FAllocatedArrays.Count - 1; i++)
			{
				if ((FAllocatedArrays[i] as CacheEntry3).Key == key)
				{
					(FAllocatedArrays[i] as CacheEntry3).IsFree = true;

					if (FAllocatedArrays.Count > EntryLimit)
					{
						if ((FAllocatedArrays[i] as CacheEntry3).Value != (WebDavEntryData) null)
						{
							value = (FAllocatedArrays[i] as CacheEntry3).Value;
							{
								object obj = (object) value;
								ValueUtilities.DisposeAndNull(ref obj);
								value = (WebDavEntryData) obj;
							}
						}
						entry = FAllocatedArrays[i] as CacheEntry3;
						{
							object obj = (object) entry;
							ValueUtilities.DisposeAndNull(ref obj);
							entry = (CacheEntry3) obj;
						}
						// The break right after this stops the loop, so the index shift from
						// RemoveAt does not affect it.
						FAllocatedArrays.RemoveAt(i);
					}
					break;
				}
			}
            } finally
            {
                self.ReleaseWrite();
            }
		}

		/// <summary>
		/// Disposes every stored value and every slot, then empties the list. Capacity is left
		/// unchanged.
		/// </summary>
		public void Clear()
		{
            BufferCache self = this;

            self.AcquireWrite();
            try {
			int i = 0;
			CacheEntry3 entry = default(CacheEntry3);
			WebDavEntryData value = default(WebDavEntryData);

			for (i = 0; i <= FAllocatedArrays.Count - 1; i++)
			{
				if ((FAllocatedArrays[i] as CacheEntry3).Value != (WebDavEntryData) null)
				{
					value = (FAllocatedArrays[i] as CacheEntry3).Value;
					{
						object obj = (object) value;
						ValueUtilities.DisposeAndNull(ref obj);
						value = (WebDavEntryData) obj;
					}
				}
				entry = FAllocatedArrays[i] as CacheEntry3;
				{
					object obj = (object) entry;
					ValueUtilities.DisposeAndNull(ref obj);
					entry = (CacheEntry3) obj;
				}
			}
			FAllocatedArrays.Clear();
            } finally
            {
                self.ReleaseWrite();
            }

		}

		/// <summary>
		/// Read and written without the lock. A lower value does not shrink the pool at once; it
		/// only changes what later Release calls remove.
		/// </summary>
		public int Capacity
		{
			get
			{
				return EntryLimit;
			}
			
			set
			{
				EntryLimit = value;
			}
		}
	}

	/// <summary>
	/// One pool slot. Store sets Owner to the cache. Label is never read or written by BufferCache.
	/// </summary>
	internal class CacheEntry3
	{
		protected internal BufferCache OwnerCache = null;
		protected internal long KeyValue = (long) 0;
		protected internal string Tag;
		protected internal WebDavEntryData ValueData = null;
		protected internal bool FreeFlag = (bool) false;

		public BufferCache Owner
		{
			get
			{
				return OwnerCache;
			}
			set
			{
				OwnerCache = value;
			}
		}

		public long Key
		{
			get
			{
				return KeyValue;
			}
			set
			{
				KeyValue = value;
			}
		}

		public string Label
		{
			get
			{
				return Tag;
			}
			
			set
			{
				Tag = value;
			}
		}

		public WebDavEntryData Value
		{
			get
			{
				return ValueData;
			}
			
			set
			{
				ValueData = value;
			}
		}

		/// <summary>
		/// A true value makes Store and Fetch skip this slot when matching keys, while Release
		/// still matches it.
		/// </summary>
		public bool IsFree
		{
			get
			{
				return FreeFlag;
			}
			
			set
			{
				FreeFlag = value;
			}
		}
	}
}
