/*
 * Caches copies of crypto keys under long handles in a list of KeyCacheEntry slots, with every
 * public method serialized by one exclusive lock taken from a shared resource pool. Store copies
 * the caller's key into a slot: the slot that already has the handle, else a released slot, else a
 * new one. GetKey returns the cached copy, and Release marks a slot free, evicting it only when
 * the list is over MaxEntries. Clear and DisposeManaged dispose every copy, and DisposeManaged
 * then returns the lock to the pool.
 */
namespace Core {
	public class KeyCache : DisposableBase {
		/// <summary>
		/// Holds KeyCacheEntry objects searched by linear scan; released entries stay here, still
		/// keyed by their old handle, until Store reuses them or Release evicts them.
		/// </summary>
		protected internal SBLists.ArrayList FAllocatedArrays;
		/// <summary>
		/// Taken from the global pool in the constructor and handed back in DisposeManaged;
		/// AcquireWriteLock and ReleaseLock work through it.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		/// <summary>
		/// Defaults to 100 and is checked only in Release; Store never evicts, so the list can grow
		/// past it.
		/// </summary>
		protected internal int EntryLimit;
		protected internal void
		AcquireWriteLock () {
			FSharedResource.WaitToWrite();
		}
		protected internal void
		ReleaseLock () {
			FSharedResource.Done();
		}
		public KeyCache () {
			FAllocatedArrays = new SBLists.ArrayList();
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			EntryLimit = 100;
		}
		public override void
		DisposeManaged () {
			KeyCache cache = this;
			cache.Clear();
			object list = FAllocatedArrays;
			ValueUtilities.DisposeAndNull(ref list);
			FAllocatedArrays = (SBLists.ArrayList)list;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		}
		public int MaxEntries {
			get {
				return EntryLimit;
			}
			set {
				EntryLimit = value;
			}
		}
		/// <summary>
		/// The cache keeps its own copy built from cryptoKey.NativeKey, so the caller still owns
		/// the object passed in.
		/// </summary>
		public void
		Store (long key, CryptoKey2 cryptoKey) {
			KeyCache cache = this;
			cache.AcquireWriteLock();
			try {
				KeyCacheEntry entry = null;
				CryptoKey2 oldKey;
				int index;
				{
					// The scan visits indices 0 to Count-1; an empty list skips it, so entry stays
					// null and a new slot is appended.
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							// Takes the entry already holding this handle; otherwise the first
							// released slot regardless of its previous key.
							if ((FAllocatedArrays[index] as KeyCacheEntry).Key == key) {
								entry = FAllocatedArrays[index] as KeyCacheEntry;
								break;
							}
							// The handle test runs first, so a later exact match replaces a
							// released slot chosen earlier: with slot 0 released and slot 2
							// holding handle 7, Store(7, k) uses slot 2.
							if (entry == null && (FAllocatedArrays[index] as KeyCacheEntry).Released) {
								entry = FAllocatedArrays[index] as KeyCacheEntry;
							}
							index++;
						} while (index != last);
					}
				}
				if (entry != null) {
					entry.Released = false;
					entry.Key = key;
					// The references are equal only when the caller passes back the object GetKey
					// returned for this slot; that copy is then kept unchanged.
					if ((object)entry.CryptoKey != (object)cryptoKey) {
						if (entry.CryptoKey != null) {
							try {
								oldKey = entry.CryptoKey;
								object disposable = oldKey;
								ValueUtilities.DisposeAndNull(ref disposable);
								oldKey = (CryptoKey2)disposable;
							} finally {
								entry.CryptoKey = null;
							}
						}
						if (StreamUtils.IsNotNull(cryptoKey)) {
							entry.CryptoKey = new CryptoKey2();
							entry.CryptoKey.AssignKeyUnderDefaultProv(cryptoKey.NativeKey);
						}
					}
				} else {
					// A new slot copies the key only when one is given, so a null key here is
					// handled the way the reuse path handles it.
					entry = new KeyCacheEntry();
					entry.Owner = this;
					entry.Released = false;
					entry.Key = key;
					if (StreamUtils.IsNotNull(cryptoKey)) {
						entry.CryptoKey = new CryptoKey2();
						entry.CryptoKey.AssignKeyUnderDefaultProv(cryptoKey.NativeKey);
					}
					FAllocatedArrays.Add(entry);
				}
			} finally {
				cache.ReleaseLock();
			}
		}
		/// <summary>
		/// Returns the first slot with this handle, released or not, or null if none has it. The
		/// result is the cache's own object, which a later Store with another key, an evicting
		/// Release or Clear disposes.
		/// </summary>
		public CryptoKey2
		GetKey (long key) {
			KeyCache cache = this;
			// Even this read takes the exclusive lock, so lookups never run alongside Store,
			// Release or Clear.
			cache.AcquireWriteLock();
			try {
				KeyCacheEntry entry = null;
				int index;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							if ((FAllocatedArrays[index] as KeyCacheEntry).Key == key) {
								entry = FAllocatedArrays[index] as KeyCacheEntry;
								break;
							}
							index++;
						} while (index != last);
					}
				}
				if (entry != null) {
					return entry.CryptoKey;
				} else {
					return default(CryptoKey2);
				}
			} finally {
				cache.ReleaseLock();
			}
		}
		/// <summary>
		/// Only the first slot with the handle is affected, and an unknown handle does nothing.
		/// With the limit at 100 and 101 entries, the slot is disposed and removed, leaving 100;
		/// with 100 or fewer it is only marked and kept for reuse.
		/// </summary>
		public void
		Release (long key) {
			KeyCache cache = this;
			cache.AcquireWriteLock();
			try {
				int index;
				KeyCacheEntry entry;
				CryptoKey2 cryptoKey;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							if ((FAllocatedArrays[index] as KeyCacheEntry).Key == key) {
								(FAllocatedArrays[index] as KeyCacheEntry).Released = true;
								if (FAllocatedArrays.Count > EntryLimit) {
									object disposable;
									if ((FAllocatedArrays[index] as KeyCacheEntry).CryptoKey != null) {
										cryptoKey = (FAllocatedArrays[index] as KeyCacheEntry).CryptoKey;
										disposable = cryptoKey;
										ValueUtilities.DisposeAndNull(ref disposable);
										cryptoKey = (CryptoKey2)disposable;
									}
									entry = FAllocatedArrays[index] as KeyCacheEntry;
									disposable = entry;
									ValueUtilities.DisposeAndNull(ref disposable);
									entry = (KeyCacheEntry)disposable;
									FAllocatedArrays.RemoveAt(index);
								}
								// Leaving the loop right after RemoveAt keeps it from stepping
								// over the shifted indices.
								break;
							}
							index++;
						} while (index != last);
					}
				}
			} finally {
				cache.ReleaseLock();
			}
		}
		public void
		Clear () {
			KeyCache cache = this;
			cache.AcquireWriteLock();
			try {
				int index;
				KeyCacheEntry entry;
				CryptoKey2 cryptoKey;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							object disposable;
							if ((FAllocatedArrays[index] as KeyCacheEntry).CryptoKey != null) {
								cryptoKey = (FAllocatedArrays[index] as KeyCacheEntry).CryptoKey;
								disposable = cryptoKey;
								ValueUtilities.DisposeAndNull(ref disposable);
								cryptoKey = (CryptoKey2)disposable;
							}
							entry = FAllocatedArrays[index] as KeyCacheEntry;
							disposable = entry;
							ValueUtilities.DisposeAndNull(ref disposable);
							entry = (KeyCacheEntry)disposable;
							index++;
						} while (index != last);
					}
				}
				FAllocatedArrays.Clear();
			} finally {
				cache.ReleaseLock();
			}
		}
	}
	/// <summary>
	/// One cache slot: a handle, the cache-owned key copy and a flag that lets Store reuse the
	/// slot; Owner is set when Store creates it.
	/// </summary>
	internal class KeyCacheEntry {
		protected internal KeyCache CacheOwner;
		public KeyCache
		Owner {
			get { return CacheOwner; }
			set { CacheOwner = value; }
		}
		protected internal long KeyValue;
		public long
		Key {
			get { return KeyValue; }
			set { KeyValue = value; }
		}
		protected internal CryptoKey2 CryptoKeyObject;
		public CryptoKey2
		CryptoKey {
			get { return CryptoKeyObject; }
			set { CryptoKeyObject = value; }
		}
		protected internal bool ReleasedFlag;
		public bool
		Released {
			get { return ReleasedFlag; }
			set { ReleasedFlag = value; }
		}
	}
}
