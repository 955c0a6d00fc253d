/*
 * Keeps a list of reusable entries, each holding a long key and its own CallbackList, and follows
 * ObjectCache step for step with CacheEntry in place of ObjectCacheEntry. Each public call takes
 * the write side of the one shared resource lock inside try/finally, so calls run one at a time,
 * lookups included. Released entries stay in the list, marked free, for AddCallback to reuse; once
 * the list is longer than Capacity, a release frees and removes the entry instead. Reset frees the
 * list and the lock that every other method uses, so it comes last.
 */
namespace App.Events
{
    public class ResourceCache : ReleasableObject
    {
        /// <summary>
        /// Holds CacheEntry objects, live and free; the first free one in list order is the one
        /// AddCallback reuses.
        /// </summary>
        protected internal SBLists.ArrayList FAllocatedArrays;
        protected internal SBSharedResource.TElSharedResource FSharedResource;
        /// <summary>
        /// Length above which a release removes the entry rather than keeping it; starts at 100.
        /// </summary>
        protected internal int MaxEntries;

        protected internal void BeginWrite()
        {
            FSharedResource.WaitToWrite();
        }

        protected internal void EndWrite()
        {
            FSharedResource.Done();
        }

        public ResourceCache()
        {
            FAllocatedArrays = new SBLists.ArrayList();
            FSharedResource = new SBSharedResource.TElSharedResource();
            MaxEntries = 100;
        }

        public override void Reset()
        {
            // Runs before the list and lock are freed because it locks and walks both.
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
        public void AddCallback(long key, CallbackList callbacks)
        {
            BeginWrite();
            try
            {
                CacheEntry entry = null;
                int count = FAllocatedArrays.Count;
                // Updates the entry already holding the key, else reuses the first free slot
                // instead of growing the list, so the list length stays near the peak number of
                // live keys.
                for (int i = 0; i < count; i++)
                {
                    CacheEntry candidate = FAllocatedArrays[i] as CacheEntry;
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
                // Example: with [free, live key 9], AddCallback(9, list) first picks the free
                // slot, then the live key 9 replaces it and the loop stops, so the key keeps one
                // entry.
                if (entry != null)
                {
                    entry.IsFree = false;
                    entry.Key = key;
                    // Null callbacks free the entry's list and leave it null while the entry stays
                    // live; otherwise the entry's own CallbackList, created when missing, is
                    // filled by Assign from the argument.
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
                            entry.Callbacks = new CallbackList();
                        }
                        entry.Callbacks.Assign(callbacks);
                    }
                }
                else
                {
                    // Reached only when there was neither a live entry for the key nor a free
                    // slot.
                    entry = new CacheEntry();
                    entry.Owner = this;
                    entry.IsFree = false;
                    entry.Key = key;
                    entry.Callbacks = new CallbackList();
                    entry.Callbacks.Assign(callbacks);
                    FAllocatedArrays.Add(entry);
                }
            }
            finally
            {
                EndWrite();
            }
        }

        public CallbackList GetCallbacks(long key)
        {
            // Lookups use the exclusive write lock too, so they never overlap a change.
            BeginWrite();
            try
            {
                CacheEntry entry = null;
                int count = FAllocatedArrays.Count;
                for (int i = 0; i < count; i++)
                {
                    CacheEntry candidate = FAllocatedArrays[i] as CacheEntry;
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
                    CacheEntry entry = FAllocatedArrays[i] as CacheEntry;
                    // Matches on key only, free entries included, and stops at the first match.
                    if (entry.Key == key)
                    {
                        entry.IsFree = true;
                        // With Capacity 100 and 101 entries, the released entry is freed and
                        // removed, leaving 100; with 100 it is only marked free.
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
                            // The break that follows keeps the loop from using indexes shifted by
                            // this removal.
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
                // Live and free entries alike lose their callback list and are freed, then the
                // list is emptied.
                for (int i = 0; i < count; i++)
                {
                    CacheEntry entry = FAllocatedArrays[i] as CacheEntry;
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
        /// Changing it removes nothing at once; only later releases compare the list length with
        /// it.
        /// </summary>
        public int Capacity
        {
            get { return MaxEntries; }
            set { MaxEntries = value; }
        }
    }
}
