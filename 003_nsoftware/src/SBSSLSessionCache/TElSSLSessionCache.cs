/*
 * Keeps resumable SSL session data in a sorted, case-insensitive string list. Each key is a
 * lower-cased "group|address|port|session id" string, and each list object is a cache entry. Store
 * saves a client's session into an existing entry with the same key or a new one. Restore loads
 * the first unexpired entry whose key starts with the group, address and port. Expired entries are
 * freed by Purge, or during Store through FindAndPurge once the purge time has passed. Clear,
 * Purge, Restore and Store hold FLock while touching the list.
 */
#region Import directives

using SBBaseClasses;
using SBSSLClient;
using SBSimpleSSL;
using SBStrUtils;
using SBStringList;
using SBStructure;
using SBThreading;
using SBUtils;
using System;
using System.Runtime;

#endregion

namespace SBSSLSessionCache
{
#pragma warning disable 109
    public class TElSSLSessionCache : TSBDisposableBase
    {
        protected internal bool FEnabled;

        /// <summary>
        /// Sorted, so Find can search by key and keys that share a prefix sit next to each other.
        /// Each object is a TElSSLSessionCacheEntry that is freed when it is removed.
        /// </summary>
        protected internal TElStringList FEntries;

        protected internal TElCriticalSection FLock;

        /// <summary>
        /// UTC time after which the next Store purges expired entries while it looks up its key.
        /// </summary>
        protected internal DateTime FPurgeAt;

        /// <summary>
        /// Seconds between purges. It starts at 60, and the setter accepts only positive values.
        /// </summary>
        protected internal int FPurgeInterval;

        /// <summary>
        /// For example, group "Web", address "Host.A" and port 443 give a key beginning
        /// "web|host.a|443|", followed by the session ID text. Restore passes an empty byte array
        /// and matches stored keys by prefix.
        /// </summary>
        protected internal string ComposeID(string Group, string Address, int Port, byte[] SessionID)
        {
            string result = SBStrUtils.__Global.StringToLower((Group + "|") + Address + "|" + SBStrUtils.__Global.IntToStr(Port) + "|" + SBBufferUtils.__Global.BinaryToString(SessionID));
            return result;
        }

        /// <summary>
        /// In one pass, frees expired entries and records the index of the first unexpired key
        /// equal to ID, ignoring case. Entries removed after the match lie at higher positions, so
        /// the recorded Index stays valid. The caller must hold FLock.
        /// </summary>
        protected internal bool FindAndPurge(string ID, ref int Index)
        {
            TElSSLSessionCache __self = this;
            bool result = false;
            int i = 0;
			TElSSLSessionCacheEntry Entry;
            DateTime C = SBDateUtils.__Global.DateTimeUtcNow();
			while (i < FEntries.Count) {
			{
				Entry = FEntries.get_Objects(i) as SBSSLClient.TElSSLSessionCacheEntry;
				if (SBDateUtils.__Global.DateTimeAfter(C, Entry.ExpiresAt)) {
					FEntries.set_Objects(i, null);
					// i is not advanced, because the next entry moves down into slot i.
					FEntries.RemoveAt(i);
					object tempObject27 = Entry;
					SBUtils.__Global.FreeAndNil(ref tempObject27);
					Entry = (SBSSLClient.TElSSLSessionCacheEntry)tempObject27;
				}
				else
				{
					if (!result && SBStrUtils.__Global.StringEqualsIgnoreCase(FEntries[i], ID)) 
					{
                        Index = i;
                        result = true;
                    }
                    i++;
                }
			}
			}
			__self.UpdatePurgeTime();
            return result;
        }

        protected internal void SetPurgeInterval(int Value)
        {
            TElSSLSessionCache __self = this;
			// Zero, negative and unchanged values are ignored and leave the schedule as it is.
			if (Value <= 0 || FPurgeInterval == Value) {
				return;
			}
			FPurgeInterval = Value;
			__self.UpdatePurgeTime();
			if (SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeUtcNow(), FPurgeAt)) {
				__self.Purge();
			}
        }

        protected internal void UpdatePurgeTime()
        {
            // The deadline is now plus FPurgeInterval seconds, so an interval of 60 gives one
            // minute from now.
            FPurgeAt = SBDateUtils.__Global.DateTimeAddSeconds(SBDateUtils.__Global.DateTimeUtcNow(), FPurgeInterval);
        }

        public TElSSLSessionCache() : base()
        {
            TElSSLSessionCache __self = this;
            FEntries = new TElStringList();
            // Case-insensitive to match the lower-cased keys and the case-insensitive comparison
            // in FindAndPurge.
            FEntries.CaseSensitive = false;
            FEntries.Sorted = true;
            FLock = new TElCriticalSection();
            FPurgeInterval = 60;
            FEnabled = true;
            __self.UpdatePurgeTime();
        }

        public override void Destroy()
        {
            TElSSLSessionCache __self = this;
            // Clear frees every entry and needs FLock, so it has to run before the list and the
            // lock are freed.
            __self.Clear();
			object tempObject80 = FEntries;
			SBUtils.__Global.FreeAndNil(ref tempObject80);
			FEntries = (TElStringList)tempObject80;
			object tempObject81 = FLock;
			SBUtils.__Global.FreeAndNil(ref tempObject81);
			FLock = (TElCriticalSection)tempObject81;
			base.Destroy();
        }

        /// <summary>
        /// Frees every entry under the lock and then empties the list. The loop is skipped when the
        /// list is empty.
        /// </summary>
        public void Clear()
        {
			FLock.Acquire();
			try {
			int i;
			TElSSLSessionCacheEntry Entry;
			int TempForEndVar13 = FEntries.Count - 1;
			i = 0;
			if (i <= TempForEndVar13) 
			{
				// The bound is raised by one so that the do-while stops after index Count-1.
				TempForEndVar13 += 1;
				do {
				{
					Entry = FEntries.get_Objects(i) as SBSSLClient.TElSSLSessionCacheEntry;
					FEntries.set_Objects(i, null);
					object tempObject53 = Entry;
					SBUtils.__Global.FreeAndNil(ref tempObject53);
					Entry = (SBSSLClient.TElSSLSessionCacheEntry)tempObject53;
					i++;
				}
				}
				while (i != TempForEndVar13);
			}
			FEntries.Clear();
		}
		finally { FLock.Release(); }
        }

        /// <summary>
        /// Frees entries whose ExpiresAt is earlier than a single "now" taken at the start. It
        /// reschedules the next purge even when nothing has expired.
        /// </summary>
        public void Purge()
        {
            TElSSLSessionCache __self = this;
            FLock.Acquire();
			try {
			int i;
			TElSSLSessionCacheEntry Entry;
			DateTime C;
			i = 0;
			C = SBDateUtils.__Global.DateTimeUtcNow();
			while (i < FEntries.Count) 
			{
				Entry = FEntries.get_Objects(i) as SBSSLClient.TElSSLSessionCacheEntry;
				if (SBDateUtils.__Global.DateTimeAfter(C, Entry.ExpiresAt)) 
				{
					FEntries.set_Objects(i, null);
					FEntries.RemoveAt(i);
					object tempObject71 = Entry;
					SBUtils.__Global.FreeAndNil(ref tempObject71);
					Entry = (SBSSLClient.TElSSLSessionCacheEntry)tempObject71;
				}
				else
				{
					i++;
				}
			}
			__self.UpdatePurgeTime();
		}
		finally { FLock.Release(); }
        }

        /// <summary>
        /// Returns false when disabled, when the list is empty, or when no unexpired entry matches.
        /// Expired matches are skipped here, not removed.
        /// </summary>
        public bool Restore(string Group, string Address, int Port, TElCustomSimpleSSLClient Dest)
        {
            TElSSLSessionCache __self = this;
            string ID;
            int Index;
            TElSSLSessionCacheEntry Entry;
            DateTime C;
            bool result = false;
			if (!FEnabled) {
				return result;
			}
			ID = __self.ComposeID(Group, Address, Port, new byte[]{ });
			FLock.Acquire();
			try {
			if (FEntries.Count == 0) {
				return result;
			}
			Index = 0;
			// The scan from Index covers the run of consecutive keys that start with the prefix,
			// which sorting keeps together.
			FEntries.Find(ID, ref Index);
			C = SBDateUtils.__Global.DateTimeUtcNow();
			while (Index < FEntries.Count && SBStrUtils.__Global.StringStartsWith(FEntries[Index], ID)) 
			{
				Entry = FEntries.get_Objects(Index) as SBSSLClient.TElSSLSessionCacheEntry;
				// The first unexpired match in key order wins. On return, the finally block still
				// releases the lock and the ID.
				if (SBDateUtils.__Global.DateTimeBefore(C, Entry.ExpiresAt)) 
				{
					Dest.LoadFromCache(Entry);
					result = true;
					return result;
				}
				Index++;
			}
		}
		finally { FLock.Release(); SBUtils.__Global.ReleaseString(ref ID); }
		return result;
        }

        /// <summary>
        /// Does nothing when disabled or when the client's session info is incomplete. A matching
        /// entry is refreshed in place with the new lifetime; otherwise a new entry is added at its
        /// sorted position.
        /// </summary>
        public void Store(string Group, string Address, int Port, TElCustomSimpleSSLClient Source, int Lifetime)
        {
            TElSSLSessionCache __self = this;
            string ID;
            bool Found;
            int Index = 0;
            TElSSLSessionCacheEntry Entry;
            if (!FEnabled) {
				return;
			}
			if (!Source.SessionInfoComplete()) {
				return;
			}
			ID = __self.ComposeID(Group, Address, Port, Source.SessionID);
            FLock.Acquire();
			try {
			// Purging is folded into the lookup only once FPurgeAt has passed; otherwise a plain
			// Find is enough.
			if (SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeUtcNow(), FPurgeAt)) 
			{
				Found = __self.FindAndPurge(ID, ref Index);
			}
			else
			{
				Found = FEntries.Find(ID, ref Index);
			}
			if (Found) {
				Entry = FEntries.get_Objects(Index) as SBSSLClient.TElSSLSessionCacheEntry;
				Source.SaveToCache(Entry);
				Entry.Update(Lifetime);
			}
			else
			{
				Entry = new TElSSLSessionCacheEntry(Lifetime);
				Source.SaveToCache(Entry);
				FEntries.AddObject(ID, Entry);
			}
		}
		finally { FLock.Release(); SBUtils.__Global.ReleaseString(ref ID); }
        }

        /// <summary>
        /// When false, Restore and Store return at once, but stored entries are kept.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return FEnabled;
            }
            set
            {
                FEnabled = value;
            }
        }

        /// <summary>
        /// The setter goes through SetPurgeInterval, so zero, negative and unchanged values are
        /// ignored.
        /// </summary>
        public int PurgeInterval
        {
            get
            {
                return FPurgeInterval;
            }
            set
            {
                TElSSLSessionCache __self = this;
                __self.SetPurgeInterval(value);
            }
        }
    }
#pragma warning restore 109
}
