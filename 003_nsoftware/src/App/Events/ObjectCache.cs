/*
 * Keeps a list of reusable entries, each pairing a long key with its own callback list, guarded by
 * one shared resource lock. AddCallback stores or updates the callbacks for a key, GetCallbacks
 * looks them up, ReleaseEntry marks a key's entry free, and ClearEntries frees every entry.
 * Released entries stay in the list for reuse until the list is longer than Capacity, so the list
 * grows with the peak number of live keys. Every public operation takes the write side of the lock
 * inside try/finally, so calls run one at a time. Reset frees the entries, then the list and the
 * lock.
 */
namespace App.Events
{
    public class ObjectCache : ReleasableObject
    {
        /// <summary>
        /// Holds ObjectCacheEntry objects, live and free; list order decides which free slot
        /// AddCallback reuses first.
        /// </summary>
        protected internal SBLists.ArrayList FAllocatedArrays;
        protected internal SBSharedResource.TElSharedResource FSharedResource;
        /// <summary>
        /// Length above which ReleaseEntry removes a released entry instead of keeping it free;
        /// starts at 100.
        /// </summary>
        protected internal int MaxEntries;

        /// <summary>
        /// Every public method pairs this with EndWrite in a finally block, so the lock is given
        /// back even when a step throws.
        /// </summary>
        protected internal void BeginWrite()
        {
            FSharedResource.WaitToWrite();
        }

        protected internal void EndWrite()
        {
            FSharedResource.Done();
        }

        public ObjectCache()
        {
            FAllocatedArrays = new SBLists.ArrayList();
            FSharedResource = new SBSharedResource.TElSharedResource();
            MaxEntries = 100;
        }

        public override void Reset()
        {
            // ClearEntries runs first because it needs both the list and the lock, which are freed
            // right after it.
            ClearEntries();
            object obj = FAllocatedArrays;
            BindingHelper.FreeAndNil(ref obj);
            FAllocatedArrays = (SBLists.ArrayList)obj;
            obj = FSharedResource;
            BindingHelper.FreeAndNil(ref obj);
            FSharedResource = (SBSharedResource.TElSharedResource)obj;
        }

        /// <summary>
        /// Adding a key that is already held updates that entry, so a key has one entry.
        /// </summary>
        public void AddCallback(long key, ObjectCallbackList callbacks)
        {
            BeginWrite();
            try
            {
                ObjectCacheEntry entry = null;
                int count = FAllocatedArrays.Count;
                // Example: with [free, live key 7], AddCallback(7, list) first notes the free
                // slot, then finds key 7, takes that entry and stops, leaving the free slot alone.
                for (int i = 0; i < count; i++)
                {
                    ObjectCacheEntry candidate = FAllocatedArrays[i] as ObjectCacheEntry;
                    // An entry already holding the key is updated; otherwise the first free entry
                    // is reused before a new one is allocated.
                    if (!candidate.IsFree && candidate.Key == key)
                    {
                        entry = candidate;
                        break;
                    }
                    if (candidate.IsFree && entry == null)
                    {
                        entry = candidate;
                    }
                }
                if (entry != null)
                {
                    entry.IsFree = false;
                    entry.Key = key;
                    // A null callbacks argument on a held or reused entry frees its current list
                    // and leaves Callbacks null, while the entry stays live under the key.
                    if (callbacks == null)
                    {
                        if (entry.Callbacks != null)
                        {
                            object obj = entry.Callbacks;
                            BindingHelper.FreeAndNil(ref obj);
                            entry.Callbacks = null;
                        }
                    }
                    else
                    {
                        if (entry.Callbacks == null)
                        {
                            entry.Callbacks = new ObjectCallbackList();
                        }
                        // The entry keeps its own ObjectCallbackList; the caller's list is passed
                        // to Assign rather than stored.
                        entry.Callbacks.Assign(callbacks);
                    }
                }
                else
                {
                    // Reached only when there was neither a live entry for the key nor a free
                    // slot, so the list grows by one.
                    entry = new ObjectCacheEntry();
                    entry.Owner = this;
                    entry.IsFree = false;
                    entry.Key = key;
                    entry.Callbacks = new ObjectCallbackList();
                    entry.Callbacks.Assign(callbacks);
                    FAllocatedArrays.Add(entry);
                }
            }
            finally
            {
                EndWrite();
            }
        }

        public ObjectCallbackList GetCallbacks(long key)
        {
            // Lookups take the same exclusive write lock as the changing methods, so they wait for
            // those and for each other.
            BeginWrite();
            try
            {
                ObjectCacheEntry entry = null;
                int count = FAllocatedArrays.Count;
                for (int i = 0; i < count; i++)
                {
                    ObjectCacheEntry candidate = FAllocatedArrays[i] as ObjectCacheEntry;
                    // Matching skips free entries, so a released entry no longer answers for its
                    // old key.
                    if (!candidate.IsFree && candidate.Key == key)
                    {
                        entry = candidate;
                        break;
                    }
                }
                if (entry != null)
                {
                    // The entry's own list object is handed back; it is null after an update with
                    // null callbacks, and null is also returned when no live entry holds the key.
                    return entry.Callbacks;
                }
                return null;
            }
            finally
            {
                EndWrite();
            }
        }

        public void ReleaseEntry(long key)
        {
            BeginWrite();
            try
            {
                int count = FAllocatedArrays.Count;
                for (int i = 0; i < count; i++)
                {
                    ObjectCacheEntry entry = FAllocatedArrays[i] as ObjectCacheEntry;
                    // Matches on key alone, free or not, and handles only the first entry with
                    // that key.
                    if (entry.Key == key)
                    {
                        entry.IsFree = true;
                        // Example: with Capacity 100, an entry released while the list holds 101
                        // entries is freed and removed, leaving 100; at 100 or fewer it stays in
                        // place, marked free, for AddCallback to reuse.
                        if (FAllocatedArrays.Count > MaxEntries)
                        {
                            object obj;
                            if (entry.Callbacks != null)
                            {
                                obj = entry.Callbacks;
                                BindingHelper.FreeAndNil(ref obj);
                            }
                            obj = entry;
                            BindingHelper.FreeAndNil(ref obj);
                            // The loop breaks right after RemoveAt, so the shifted indexes and the
                            // old count are never used again.
                            FAllocatedArrays.RemoveAt(i);
                        }
                        break;
                    }
                }
            }
            finally
            {
                EndWrite();
            }
        }

        public void ClearEntries()
        {
            BeginWrite();
            try
            {
                int count = FAllocatedArrays.Count;
                // Frees each entry's callback list and then the entry itself, live or free, before
                // emptying the list.
                for (int i = 0; i < count; i++)
                {
                    ObjectCacheEntry entry = FAllocatedArrays[i] as ObjectCacheEntry;
                    object obj;
                    if (entry.Callbacks != null)
                    {
                        obj = entry.Callbacks;
                        BindingHelper.FreeAndNil(ref obj);
                    }
                    obj = entry;
                    BindingHelper.FreeAndNil(ref obj);
                }
                FAllocatedArrays.Clear();
            }
            finally
            {
                EndWrite();
            }
        }

        /// <summary>
        /// Setting it trims nothing; a lower value only takes effect as later ReleaseEntry calls
        /// remove released entries while the list is longer than it.
        /// </summary>
        public int Capacity
        {
            get { return MaxEntries; }
            set { MaxEntries = value; }
        }
    }

    /// <summary>
    /// Slot record for ObjectCache: Key stays set after release, and IsFree decides whether
    /// GetCallbacks sees the entry and whether AddCallback may reuse it.
    /// </summary>
    internal class ObjectCacheEntry
    {
        protected internal ObjectCache OwnerCache;
        protected internal long KeyValue;
        protected internal ObjectCallbackList CallbackValue;
        protected internal bool FreeFlag;

        public ObjectCache Owner
        {
            get { return OwnerCache; }
            set { OwnerCache = value; }
        }

        public long Key
        {
            get { return KeyValue; }
            set { KeyValue = value; }
        }

        public ObjectCallbackList Callbacks
        {
            get { return CallbackValue; }
            set { CallbackValue = value; }
        }

        public bool IsFree
        {
            get { return FreeFlag; }
            set { FreeFlag = value; }
        }
    }
}
