// Moved unchanged out of SBCryptoProvBuiltIn/SBCryptoProvBuiltin.cs (not built): Core.ArrayCache and its CacheEntry, the
// per-connection buffer cache Core.FtpServerHost keeps.
using System;
using System.Collections;


using SBUtils;
using SBLists;
using SBConstants;
using SBCryptoProv;



namespace Core
{
	/// <exclude/>
	public class ArrayCache : DisposableBase
	{
		protected internal SBLists.ArrayList FAllocatedArrays;
		protected internal SBSharedResource.TElSharedResource FSharedResource;
		protected internal int EntryLimit;

		
		protected internal void LockForWrite()
		{
			FSharedResource.WaitToWrite();
		}

		protected internal void ReleaseLock()
		{
			FSharedResource.Done();
		}

		public ArrayCache() : base()
		{
			FAllocatedArrays = new SBLists.ArrayList();
			FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
			EntryLimit = 100;
		}

		
		/// <summary>
		/// Entries are disposed under the lock. The list and the shared resource are released only
		/// after ReleaseLock, because ReleaseLock itself still needs FSharedResource.
		/// </summary>
		public override void DisposeManaged()
		{
			LockForWrite();
			try
			{
				CacheEntry entry;
				for (int index = 0; index < FAllocatedArrays.Count; ++index)
				{
					entry = FAllocatedArrays[index] as CacheEntry;
					object _terminator_var = entry;
					ValueUtilities.DisposeAndNull(ref _terminator_var);
					entry = (CacheEntry)_terminator_var;
				}
				FAllocatedArrays.Clear();
			}
			finally
			{
				ReleaseLock();
			}
			object _terminator_var2 = FAllocatedArrays;
			ValueUtilities.DisposeAndNull(ref _terminator_var2);
			FAllocatedArrays = (SBLists.ArrayList)_terminator_var2;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		}

		/// <summary>
		/// Replaces the value stored for (id, name). A null data counts as length 0.
		/// </summary>
		public void StoreArray(long id, string name, byte[] data)
		{
			int index;
			int last;
			int skipped;
			int entryLength;

			var dataLength = data == null ? 0 : data.Length;
			LockForWrite();
			try
			{
				// First pass frees every live entry with the same id and name, so at most one live
				// entry per key remains after the store.
				last = FAllocatedArrays.Count - 1;
				for (index = 0; index <= last; ++index)
				{
					if (!(FAllocatedArrays[index] as CacheEntry).IsMarked && (FAllocatedArrays[index] as CacheEntry).Id == id && SBStrUtils.__Global.StringEquals((FAllocatedArrays[index] as CacheEntry).Name, name))
					{
						(FAllocatedArrays[index] as CacheEntry).IsMarked = true;
					}
				}
				// Second pass picks a free entry to reuse. It prefers one whose buffer length
				// equals the new length, but gives up after skipping 20 free entries of another
				// length. If no free entry matches, the last free one seen is taken. Only when no
				// entry is free at all does entry stay null.
				CacheEntry entry = null;
				skipped = 0;
				last = FAllocatedArrays.Count - 1;
				for (index = 0; index <= last; ++index)
				{
					if ((FAllocatedArrays[index] as CacheEntry).IsMarked)
					{
						entry = FAllocatedArrays[index] as CacheEntry;
						var candidateLength = entry.Data == null ? 0 : entry.Data.Length;
						if (candidateLength == dataLength || skipped >= 20)
						{
							break;
						}
						skipped++;
					}
				}
				if (entry != null)
				{
					entry.IsMarked = false;
					entry.Id = id;
					entry.Name = name;
					entryLength = entry.Data == null ? 0 : entry.Data.Length;
					// Equal lengths let the bytes be copied into the existing buffer. Any array
					// handed out earlier by GetArray for this entry then sees the new contents.
					if (entryLength == dataLength)
					{
						ValueUtilities.CopyBytes(data, 0, entry.Data, 0, dataLength);
					}
					else
					{
						entry.Data = ValueUtilities.CloneBytes(data);
					}
				}
				else
				{
					entry = new CacheEntry();
					entry.Owner = this;
					entry.IsMarked = false;
					entry.Id = id;
					entry.Name = name;
					entry.Data = ValueUtilities.CloneBytes(data);
					FAllocatedArrays.Add(entry);
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Same reuse rules as StoreArray, but the stored value is data[offset .. offset + count)
		/// and lengths are compared against count. For example, offset 4 and count 16 store 16
		/// bytes and reuse a free 16-byte buffer when one is found.
		/// </summary>
		public void StoreArraySegment(long id, string name, byte[] data, int offset, int count)
		{
			LockForWrite();
			try
			{
				int index, skipped;
				CacheEntry entry;
				int last = FAllocatedArrays.Count - 1;
				for (index = 0; index <= last; ++index)
				{
					if (!(FAllocatedArrays[index] as CacheEntry).IsMarked && (FAllocatedArrays[index] as CacheEntry).Id == id && SBStrUtils.__Global.StringEquals((FAllocatedArrays[index] as CacheEntry).Name, name))
					{
						(FAllocatedArrays[index] as CacheEntry).IsMarked = true;
					}
				}
				entry = null;
				skipped = 0;
				last = FAllocatedArrays.Count - 1;
				for (index = 0; index <= last; ++index)
				{
					if ((FAllocatedArrays[index] as CacheEntry).IsMarked)
					{
						entry = FAllocatedArrays[index] as CacheEntry;
						var candidateLength = entry.Data == null ? 0 : entry.Data.Length;
						if (candidateLength == count || skipped >= 20)
						{
							break;
						}
						skipped++;
					}
				}
				if (entry != null)
				{
					entry.IsMarked = false;
					entry.Id = id;
					entry.Name = name;
					var entryLength = entry.Data == null ? 0 : entry.Data.Length;
					if (entryLength == count)
					{
						ValueUtilities.CopyBytes(data, offset, entry.Data, 0, count);
					}
					else
					{
						entry.Data = ValueUtilities.CopyBytesRange(data, offset, count);
					}
				}
				else
				{
					entry = new CacheEntry();
					entry.Owner = this;
					entry.IsMarked = false;
					entry.Id = id;
					entry.Name = name;
					entry.Data = ValueUtilities.CopyBytesRange(data, offset, count);
					FAllocatedArrays.Add(entry);
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Returns the cached array itself, not a copy. A later store that reuses this entry can
		/// overwrite it in place. An unknown key yields an empty array rather than null.
		/// </summary>
		public byte[] GetArray(long id, string name)
		{
			// The write lock is taken even for this read, so lookups are serialized with stores.
			LockForWrite();
			try
			{
				int last;
				int index;
				CacheEntry entry = null;
				last = FAllocatedArrays.Count - 1;
				for (index = 0; index <= last; ++index)
				{
					if (!(FAllocatedArrays[index] as CacheEntry).IsMarked && (FAllocatedArrays[index] as CacheEntry).Id == id && SBStrUtils.__Global.StringEquals((FAllocatedArrays[index] as CacheEntry).Name, name))
					{
						entry = FAllocatedArrays[index] as CacheEntry;
						break;
					}
				}
				if (entry != null)
					return entry.Data;
				else
					return ValueUtilities.EmptyBytes();
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Matching entries, including already-free ones, are marked free. They are physically
		/// removed and disposed only while the list holds more than EntryLimit entries. For
		/// example, with limit 100 and 103 entries, matches are removed until the count drops to
		/// 100, and the rest stay as reusable free entries.
		/// </summary>
		public void RemoveEntries(long id, string name)
		{
			LockForWrite();
			try
			{
				var index = 0;
				while (index < FAllocatedArrays.Count)
				{
					if ((FAllocatedArrays[index] as CacheEntry).Id == id && SBStrUtils.__Global.StringEquals((FAllocatedArrays[index] as CacheEntry).Name, name))
					{
						(FAllocatedArrays[index] as CacheEntry).IsMarked = true;
						if (FAllocatedArrays.Count > EntryLimit)
						{
							var removed = FAllocatedArrays[index] as CacheEntry;
							object _terminator_var = removed;
							ValueUtilities.DisposeAndNull(ref _terminator_var);
							removed = (CacheEntry)_terminator_var;
							// The index is not advanced after RemoveAt, because the next entry has
							// shifted into this slot.
							FAllocatedArrays.RemoveAt(index);
						}
						else
						{
							index++;
						}
					}
					else
					{
						index++;
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Unlike RemoveEntries, this disposes every entry regardless of key or EntryLimit.
		/// </summary>
		public void ClearEntries()
		{
			LockForWrite();
			try
			{
				CacheEntry entry;
				
				for (var index = 0; index < FAllocatedArrays.Count; ++index)
				{
					entry = FAllocatedArrays[index] as CacheEntry;
					object _terminator_var = entry;
					ValueUtilities.DisposeAndNull(ref _terminator_var);
					entry = (CacheEntry)_terminator_var;
				}
				FAllocatedArrays.Clear();
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// This limit is consulted only by RemoveEntries. StoreArray can still grow the list past
		/// it.
		/// </summary>
		public int MaxEntries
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
}
namespace Core
{
	/// <exclude/>
	internal class CacheEntry
	{
		protected internal ArrayCache OwnerCache;
		protected internal long EntryId;
		protected internal string EntryName;
		protected internal byte[] EntryData;
		protected internal bool MarkedFlag;
		
		public ArrayCache Owner 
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

		public long Id
		{
			get
			{
				return EntryId;
			}
			set
			{
				EntryId = value;
			}
		}

		public string Name
		{
			get
			{
				return EntryName;
			}
			set
			{
				EntryName = value;
			}
		}

		public byte[] Data
		{
			get
			{
				return EntryData;
			}
			set
			{
				EntryData = value;
			}
		}

		public bool IsMarked
		{
			get
			{
				return MarkedFlag;
			}
			set
			{
				MarkedFlag = value;
			}
		}
	}
}
