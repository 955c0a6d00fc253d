/*
 * Stores byte blocks under a pair of age and name in an ArrayList, taking the shared resource's
 * write lock for every operation, reads included. ReleaseData only flags an entry obsolete unless
 * the list has grown past MaxItemCount. AddData reuses obsolete entries for new data, so the
 * single lock keeps list scans and in-place reuse from interleaving. Lu drops every entry and then
 * the list and the lock themselves.
 */
using System;
using System.Collections;
using SBSharedResource;
using SBStrUtils;
using SBUtils;

namespace sbx220w
{
	/// <summary>A thread-safe in-memory cache of named data blocks.</summary>
	/// <remarks>
	/// Released entries are kept and reused for new data.
	/// </remarks>
	public class MemoryFileCache : zH
	{
		// The list of cache items
		protected ArrayList Items;
		// Synchronizes access to the data
		protected SBSharedResource.TElSharedResource SharedResource;
		// Number of items above which released items are removed
		protected int MaxItemCount;

		/// <summary>
		/// Every public method, GetData included, takes this write lock, so lookups never run in
		/// parallel with each other or with writes.
		/// </summary>
		protected void BeginWrite()
		{
			this.SharedResource.WaitToWrite();
		}

		protected void EndWrite()
		{
			this.SharedResource.Done();
		}

		public MemoryFileCache() : base()
		{
			this.Items = new ArrayList();
			this.SharedResource = new SBSharedResource.TElSharedResource();
			MaxItemCount = 100;
		}

		/// <summary>
		/// Each item is passed to zE.J under the lock before the list is cleared. The list and the
		/// shared resource go to zE.J only after EndWrite, because EndWrite calls Done on that
		/// resource.
		/// </summary>
		public override void Lu()
		{
			BeginWrite();
			int last;
			int index;
			MemoryFileCacheItem item;
			Object holder;
			try
			{
				last = this.Items.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						item = this.Items[index] as MemoryFileCacheItem;
						holder = item;
						zE.J(ref holder);
						item = (MemoryFileCacheItem) holder;
						index++;
					}
					while (index != last);
				}
				this.Items.Clear();
			}
			finally
			{
				EndWrite();
			}
			holder = this.Items;
			zE.J(ref holder);
			this.Items = (ArrayList) holder;
			holder = this.SharedResource;
			zE.J(ref holder);
			this.SharedResource = (SBSharedResource.TElSharedResource) holder;
		}

		/// <summary>
		/// Does not check for a live entry with the same age and name, so repeated adds create
		/// duplicates, and GetData returns the earliest one. Null data counts as size 0.
		/// </summary>
		public void AddData(long age, string name, byte[] data)
		{
			int size;
			if (data != null)
				size = data.Length;
			else
				size = 0;
			BeginWrite();
			try
			{
				MemoryFileCacheItem item = null;
				int skipped = 0;
				int last = this.Items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						// item tracks the latest obsolete entry seen. The scan stops on one whose
						// buffer length equals the new size, or on the obsolete entry met after 20
						// mismatches. For example, with obsolete sizes 10 then 20 and 20-byte
						// data, the 20 entry is chosen. With 30-byte data the loop ends on the 20
						// entry and its buffer is replaced.
						if ((this.Items[index] as MemoryFileCacheItem).IsObsolete())
						{
							item = this.Items[index] as MemoryFileCacheItem;
							byte[] existing = item.GetData();
							int existingSize;
							if (existing != null)
								existingSize = existing.Length;
							else
								existingSize = 0;
							if (existingSize == size || skipped >= 20)
							{
								break;
							}
							skipped++;
						}
						index++;
					}
					while (index != last);
				}
				if (item != null)
				{
					item.SetObsolete(false);
					item.SetAge(age);
					item.SetName(name);
					byte[] buffer = item.GetData();
					int bufferSize;
					if (buffer != null)
						bufferSize = buffer.Length;
					else
						bufferSize = 0;
					// When lengths are equal, the existing buffer is passed to zE.f as the target
					// instead of being replaced. Otherwise the item receives zE.GT(data).
					if (bufferSize == size)
						zE.f(data, 0, item.GetData(), 0, size);
					else
						item.SetData(zE.GT(data));
				}
				else
				{
					item = new MemoryFileCacheItem();
					item.SetOwner(this);
					item.SetObsolete(false);
					item.SetAge(age);
					item.SetName(name);
					item.SetData(zE.GT(data));
					this.Items.Add(item);
				}
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Runs the same reuse scan as the other overload, but compares buffer length with count.
		/// offset and count are passed through to zE.f or zE.U.
		/// </summary>
		public void AddData(long age, string name, byte[] data, int offset, int count)
		{
			BeginWrite();
			try
			{
				MemoryFileCacheItem item = null;
				int skipped = 0;
				int last = this.Items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((this.Items[index] as MemoryFileCacheItem).IsObsolete())
						{
							item = this.Items[index] as MemoryFileCacheItem;
							byte[] existing = item.GetData();
							int existingSize;
							if (existing != null)
								existingSize = existing.Length;
							else
								existingSize = 0;
							if (existingSize == count || skipped >= 20)
							{
								break;
							}
							skipped++;
						}
						index++;
					}
					while (index != last);
				}
				if (item != null)
				{
					item.SetObsolete(false);
					item.SetAge(age);
					item.SetName(name);
					byte[] buffer = item.GetData();
					int bufferSize;
					if (buffer != null)
						bufferSize = buffer.Length;
					else
						bufferSize = 0;
					if (bufferSize == count)
						zE.f(data, offset, item.GetData(), 0, count);
					else
						item.SetData(zE.U(data, offset, count));
				}
				else
				{
					item = new MemoryFileCacheItem();
					item.SetOwner(this);
					item.SetObsolete(false);
					item.SetAge(age);
					item.SetName(name);
					item.SetData(zE.U(data, offset, count));
					this.Items.Add(item);
				}
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Returns the first non-obsolete entry matching both age and name. The array is the item's
		/// own field, not a copy, so a later AddData that reuses the entry after release can change
		/// it. No match returns zE.d().
		/// </summary>
		public byte[] GetData(long age, string name)
		{
			BeginWrite();
			try
			{
				MemoryFileCacheItem found = null;
				int last = this.Items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (!(this.Items[index] as MemoryFileCacheItem).IsObsolete() && (this.Items[index] as MemoryFileCacheItem).GetAge() == age && SBStrUtils.__Global.StringEquals((this.Items[index] as MemoryFileCacheItem).GetName(), name))
						{
							found = this.Items[index] as MemoryFileCacheItem;
							break;
						}
						index++;
					}
					while (index != last);
				}
				if (found != null)
					return found.GetData();
				else
					return zE.d();
			}
			finally
			{
				EndWrite();
			}
		}

		/// <summary>
		/// Flags only the first entry with this age and name, whether or not it is already
		/// obsolete. When the list holds more than MaxItemCount items (for example, 101 with the
		/// default 100), that entry is passed to zE.J and removed. Otherwise it stays in the list
		/// for reuse.
		/// </summary>
		public void ReleaseData(long age, string name)
		{
			BeginWrite();
			try
			{
				int last = this.Items.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if ((this.Items[index] as MemoryFileCacheItem).GetAge() == age && SBStrUtils.__Global.StringEquals((this.Items[index] as MemoryFileCacheItem).GetName(), name))
						{
							(this.Items[index] as MemoryFileCacheItem).SetObsolete(true);
							if (this.Items.Count > MaxItemCount)
							{
								MemoryFileCacheItem item = this.Items[index] as MemoryFileCacheItem;
								Object holder = item;
								zE.J(ref holder);
								item = (MemoryFileCacheItem) holder;
								this.Items.RemoveAt(index);
							}
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				EndWrite();
			}
		}
	}
}
