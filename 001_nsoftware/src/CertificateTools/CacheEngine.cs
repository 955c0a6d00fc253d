/*
 * Keeps an in-memory list of certificate lists, keyed by string, with every access guarded by a
 * lock on that list. Each entry is stamped with a modified time from Asn1Support.ExpiryInfo for
 * its key when it is stored. Fetch returns the stored items only while that stamp is zero or still
 * equals the current time, and otherwise returns null. RemoveExcept prunes entries whose keys are
 * not in a given set.
 */
using System;
using System.Collections.Generic;

namespace CertificateTools
{
    class CacheEntry
    {
        public string Key = "";
        public List<Certificate2> Items;
        public long Expiry;
        public CacheEntry()
        {
        }
    }

    class CacheStore
    {
		private List<CacheEntry> entries = new List<CacheEntry>();

        public CacheStore()
        {
        }

        public void Store(string key, List<Certificate2> items)
        {
            lock (entries)
            {
                // When Exists() is false the stamp is 0, which Fetch treats as never stale.
                long expiry = new Asn1Support.ExpiryInfo(key).Exists() ? new Asn1Support.ExpiryInfo(key).GetModifiedTime() : 0;
                // Reuses a matching entry, so storing a key again replaces its items instead of
                // adding a second entry.
                CacheEntry entry = Find(key);
                if (entry == null)
                {
                    entry = new CacheEntry();
					entries.Add(entry);
                }
                entry.Key = key;
                entry.Expiry = expiry;
                entry.Items = items;
            }
        }

        public List<Certificate2> Fetch(string key)
        {
            lock (entries)
            {
                CacheEntry entry = Find(key);
                if (entry != null)
                {
                    // A changed modified time makes this a miss, but the entry stays in the list
                    // until it is stored again or pruned.
                    if (entry.Expiry == 0 || entry.Expiry == new Asn1Support.ExpiryInfo(key).GetModifiedTime())
                    {
                        return entry.Items;
                    }
                }
                return null;
            }
        }

        public void RemoveExcept(string[] keys)
        {
            lock (entries)
            {
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // checked yet.
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    bool remove = true;
                    for (int j = 0; j < keys.Length; j++)
                    {
                        // Uses exact Equals, while Find compares with StringUtil.Matches.
                        if (keys[j].Equals(entries[i].Key))
                        {
                            remove = false;
                            break;
                        }
                    }
                    if (remove)
                    {
                        entries.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match in list order; both callers already hold the lock.
        /// </summary>
        private CacheEntry Find(string key)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (StringUtil.Matches(entries[i].Key, key))
                {
                    return entries[i];
                }
            }
            return null;
        }
    }
}
