/*
 * Caches copies of CertificateEntry values under long keys in a list of ObjectCacheEntry slots,
 * with each public method run under one exclusive lock from a pooled shared resource. SetValue
 * copies the value into a slot: the one already holding the key, else a released one, else a new
 * one appended to the list. GetValue hands back the cached copy, and Release frees a slot,
 * disposing and removing it only when the list is longer than MaxEntries. Clear and DisposeManaged
 * dispose all copies, and disposal then returns the lock to the pool.
 */
namespace Core {
	public class ObjectCache : DisposableBase {
		/// <summary>
		/// Slots are found by linear scan; a released slot keeps its key until SetValue reuses it
		/// or Release evicts it.
		/// </summary>
		protected internal SBLists.ArrayList FAllocatedArrays;
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		/// <summary>
		/// Starts at 100 and is compared only in Release, so SetValue may grow the list past it.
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
		public ObjectCache () {
			FAllocatedArrays = new SBLists.ArrayList();
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			EntryLimit = 100;
		}
		public override void
		DisposeManaged () {
			ObjectCache cache = this;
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
		/// The stored value is always a new CertificateEntry filled by CopyFrom, so the argument
		/// stays with the caller.
		/// </summary>
		public void
		SetValue (long key, CertificateEntry value) {
			ObjectCache cache = this;
			cache.AcquireWriteLock();
			try {
				ObjectCacheEntry entry = null;
				CertificateEntry oldValue;
				int index;
				{
					// Iterates indices 0 to Count-1; with no entries nothing is found and a new
					// slot is created.
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							// Prefers the entry already holding this key; otherwise reuses the first
							// released slot, whatever its old key was. A released entry stays
							// findable under its old key until the slot is reused.
							if ((FAllocatedArrays[index] as ObjectCacheEntry).Key == key) {
								entry = FAllocatedArrays[index] as ObjectCacheEntry;
								break;
							}
							// Because the key test comes first, an exact match later in the list
							// overrides a released slot seen earlier; for example, slot 1 released
							// and slot 3 holding key 5 means SetValue(5, v) writes slot 3.
							if (entry == null && (FAllocatedArrays[index] as ObjectCacheEntry).Released) {
								entry = FAllocatedArrays[index] as ObjectCacheEntry;
							}
							index++;
						} while (index != last);
					}
				}
				if (entry != null) {
					entry.Released = false;
					entry.Key = key;
					// Equal references mean the caller passed back the object GetValue returned,
					// so the existing copy stays.
					if ((object)entry.Value != (object)value) {
						if (entry.Value != null) {
							oldValue = entry.Value;
							object disposable = oldValue;
							ValueUtilities.DisposeAndNull(ref disposable);
							oldValue = (CertificateEntry)disposable;
							entry.Value = null;
						}
						// Passing null leaves a reused slot with no value, and GetValue then
						// returns null for that key.
						if (StreamUtils.IsNotNull(value)) {
							entry.Value = new CertificateEntry();
							entry.Value.CopyFrom(value);
						}
					}
				} else {
					entry = new ObjectCacheEntry();
					entry.Owner = this;
					entry.Released = false;
					entry.Key = key;
					entry.Value = new CertificateEntry();
					entry.Value.CopyFrom(value);
					FAllocatedArrays.Add(entry);
				}
			} finally {
				cache.ReleaseLock();
			}
		}
		/// <summary>
		/// Finds the first slot with the key, even a released one, or returns null. The object
		/// returned belongs to the cache and is disposed when the slot is overwritten, evicted or
		/// cleared.
		/// </summary>
		public CertificateEntry
		GetValue (long key) {
			ObjectCache cache = this;
			// Reads also take the exclusive lock, so they are serialized with every write.
			cache.AcquireWriteLock();
			try {
				ObjectCacheEntry entry = null;
				int index;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							if ((FAllocatedArrays[index] as ObjectCacheEntry).Key == key) {
								entry = FAllocatedArrays[index] as ObjectCacheEntry;
								break;
							}
							index++;
						} while (index != last);
					}
				}
				if (entry != null) {
					return entry.Value;
				} else {
					return default(CertificateEntry);
				}
			} finally {
				cache.ReleaseLock();
			}
		}
		/// <summary>
		/// Marks only the first slot with the key; a missing key is ignored. At the default limit
		/// of 100, a list of 101 loses this slot, which is disposed and removed; at 100 it is
		/// merely flagged for reuse.
		/// </summary>
		public void
		Release (long key) {
			ObjectCache cache = this;
			cache.AcquireWriteLock();
			try {
				int index;
				ObjectCacheEntry entry;
				CertificateEntry value;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							if ((FAllocatedArrays[index] as ObjectCacheEntry).Key == key) {
								(FAllocatedArrays[index] as ObjectCacheEntry).Released = true;
								if (FAllocatedArrays.Count > EntryLimit) {
									object disposable;
									if ((FAllocatedArrays[index] as ObjectCacheEntry).Value != null) {
										value = (FAllocatedArrays[index] as ObjectCacheEntry).Value;
										disposable = value;
										ValueUtilities.DisposeAndNull(ref disposable);
										value = (CertificateEntry)disposable;
									}
									entry = FAllocatedArrays[index] as ObjectCacheEntry;
									disposable = entry;
									ValueUtilities.DisposeAndNull(ref disposable);
									entry = (ObjectCacheEntry)disposable;
									FAllocatedArrays.RemoveAt(index);
								}
								// The break right after RemoveAt stops the scan before it reaches
								// indices that have moved.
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
			ObjectCache cache = this;
			cache.AcquireWriteLock();
			try {
				int index;
				ObjectCacheEntry entry;
				CertificateEntry value;
				{
					int last = FAllocatedArrays.Count - 1;
					index = 0;
					if (index <= last) {
						last ++;
						do {
							object disposable;
							if ((FAllocatedArrays[index] as ObjectCacheEntry).Value != null) {
								value = (FAllocatedArrays[index] as ObjectCacheEntry).Value;
								disposable = value;
								ValueUtilities.DisposeAndNull(ref disposable);
								value = (CertificateEntry)disposable;
							}
							entry = FAllocatedArrays[index] as ObjectCacheEntry;
							disposable = entry;
							ValueUtilities.DisposeAndNull(ref disposable);
							entry = (ObjectCacheEntry)disposable;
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
	/// A cache slot holding a key, the cache-owned CertificateEntry copy and the flag SetValue
	/// looks for when reusing slots.
	/// </summary>
	internal class ObjectCacheEntry {
		protected internal ObjectCache OwnerCache;
		public ObjectCache
		Owner {
			get { return OwnerCache; }
			set { OwnerCache = value; }
		}
		protected internal long KeyValue;
		public long
		Key {
			get { return KeyValue; }
			set { KeyValue = value; }
		}
		protected internal CertificateEntry ValueObject;
		public CertificateEntry
		Value {
			get { return ValueObject; }
			set { ValueObject = value; }
		}
		protected internal bool ReleasedFlag;
		public bool
		Released {
			get { return ReleasedFlag; }
			set { ReleasedFlag = value; }
		}
	}
}
