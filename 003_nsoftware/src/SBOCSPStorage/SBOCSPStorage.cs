/*
 * Keeps a cache of OCSP responses in two parallel lists. FList holds the response objects, or null
 * when only the descriptive item is present. FInfoList holds, at the same index, an item with the
 * hash, next-update time and cached time. Add and AddCacheItem insert entries that have not
 * expired and whose hash is not already stored, while GetResponse and FindMatchingOCSPs fill null
 * slots by raising OnObjectNeeded. Public methods take the inherited read or write lock, and the
 * Internal helpers are called only from methods already holding the write lock. A lazily created
 * shared instance is exposed through __Global.
 */
using System;

using SBX509;
using SBPKICommon;

namespace SBOCSPStorage
{
	public class TElOCSPResponseCacheStorage : TElOCSPResponseStorage
	{
		/// <summary>
		/// Index i here describes the response at index i of base.FList, so both lists must always
		/// be added to and removed from together.
		/// </summary>
		protected internal SBLists.ArrayList FInfoList;
		/// <summary>
		/// When the slot is dead and a handler is attached, the item is passed to OnObjectNeeded,
		/// which is expected to set Info.FResponse. A live result is written back into FList so
		/// later calls skip the event. If there is no handler or the handler supplies nothing, the
		/// dead value is returned.
		/// </summary>
		protected internal SBOCSPClient.TElOCSPResponse InternalGetResponse(int Index)
		{
			SBOCSPClient.TElOCSPResponse Result;
			TElOCSPResponseCacheItem Info;
			Result = base.FList[Index] as SBOCSPClient.TElOCSPResponse;
			if (!(SBUtils.__Global.IsAlive(Result)) && FOnObjectNeeded != null)
			{
				Info = FInfoList[Index] as TElOCSPResponseCacheItem;
				FOnObjectNeeded(this, Info);
				Result = Info.FResponse;
				if (SBUtils.__Global.IsAlive(Result))
				{
					base.FList[Index] = Result;
				}
			}
			return Result;
		}

		/// <summary>
		/// When false, Add, GetCachedTime, RefreshCachedTime and FindMatchingOCSPs return at once
		/// without touching the lists.
		/// </summary>
		protected internal bool FEnabled;
		protected internal TSBPKICacheAfterAddItemEvent FOnAfterAddItem;
		protected internal TSBPKICacheAfterRemoveItemEvent FOnAfterRemoveItem;
		protected internal TSBPKICacheObjectNeededEvent FOnObjectNeeded;
		/// <summary>
		/// Both objects are read before their indices are removed, which keeps the lists aligned.
		/// OnAfterRemoveItem is raised while the item is still alive, with true as the third
		/// argument, and only then are both objects freed.
		/// </summary>
		protected internal void InternalRemove(int Index)
		{
			SBOCSPClient.TElOCSPResponse TempObject;
			TElOCSPResponseCacheItem TempInfo;

			TempObject = base.FList[Index] as SBOCSPClient.TElOCSPResponse;
			TempInfo = FInfoList[Index] as TElOCSPResponseCacheItem;
			
			base.FList.RemoveAt(Index);
			FInfoList.RemoveAt(Index);

			if (FOnAfterRemoveItem != null)
				FOnAfterRemoveItem(this, TempInfo, true);

			 {
				object __temp_547 = TempObject;
				SBUtils.__Global.FreeAndNil( ref __temp_547);
				TempObject = (SBOCSPClient.TElOCSPResponse)__temp_547;
			}
			 {
				object __temp_548 = TempInfo;
				SBUtils.__Global.FreeAndNil( ref __temp_548);
				TempInfo = (TElOCSPResponseCacheItem)__temp_548;
			}
		}

		public override SBOCSPClient.TElOCSPResponse GetResponse(int Index)
		{
			// A write lock is needed because InternalGetResponse may load an object into FList.
			BeginWrite();
			try
			{
				return InternalGetResponse(Index);
			}
			finally { EndWrite(); }
		}

		public TElOCSPResponseCacheStorage() : base()
		{
			FInfoList = new SBLists.ArrayList();
			FEnabled = true;
		}

		/// <summary>
		/// Disabling the cache and dropping the handlers before Clear means clearing raises no
		/// removal events. FInfoList is freed before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			FEnabled = false;
			FOnAfterAddItem = null;
			FOnAfterRemoveItem = null;
			FOnObjectNeeded = null;
			Clear();
			 {
				object __temp_549 = FInfoList;
				SBUtils.__Global.FreeAndNil( ref __temp_549);
				FInfoList = (SBLists.ArrayList)__temp_549;
			}
			base.Destroy();
		}

		/// <summary>
		/// Returns the new index, or -1 when Resp is dead, the cache is disabled, the response has
		/// no next-update time or that time has passed, or an entry with the same hash exists.
		/// </summary>
		public override int Add(SBOCSPClient.TElOCSPResponse Resp)
		{
			SBOCSPClient.TElOCSPResponse runner;
			TElOCSPResponseCacheItem info;
			TElOCSPResponseCacheItem item;
			int i;
			int Result = -1;
			if (!(SBUtils.__Global.IsAlive(Resp)) || !(Enabled))
			{
				return Result;
			}

			BeginWrite();
			try
			{
				// This temporary item is built only to read NextUpdate and Hash from Resp. The
				// finally block frees it on every path, including the early returns.
				info = new TElOCSPResponseCacheItem();
				try
				{
					info.Init(Resp);
					if (SBDateUtils.__Global.IsEmptyDateTime(info.NextUpdate) || SBDateUtils.__Global.DateTimeBefore(info.NextUpdate, SBDateUtils.__Global.DateTimeUtcNow()))
					{
						return Result;
					}

					// Scans from newest to oldest, and the first hash match rejects Resp as a
					// duplicate.
					i = Count - 1;
					while (i >= 0)
					{
						item = FInfoList[i] as TElOCSPResponseCacheItem;
						if (SBBufferUtils.__Global.CompareContent(item.Hash, info.Hash))
						{
							return Result;
						}
						else
						{
							--i;
						}
					}
				}
				finally
				{
					 {
						object __temp_550 = info;
						SBUtils.__Global.FreeAndNil( ref __temp_550);
						info = (TElOCSPResponseCacheItem)__temp_550;
					}
				}
				
				// The cache stores a newly created object filled by Assign, not Resp itself.
				// InternalRemove and Clear later free that object.
				runner = SBOCSPClient.__Global.OCSPResponseObjectFactory().CreateDefaultOCSPResponseObject();
				runner.Assign(Resp);
				Result = FList.Add(runner);

				// The item is appended straight after the response so both lists keep equal
				// length. CachedTime records the UTC insertion moment that GetCachedTime reports.
				info = new TElOCSPResponseCacheItem();
				FInfoList.Add(info);
				info.Init(runner);
				info.CachedTime = SBDateUtils.__Global.DateTimeUtcNow();

				if (FOnAfterAddItem != null)
					FOnAfterAddItem(this, info);
			}
			finally
			{
				EndWrite();
			}
			return Result;
		}

		/// <summary>
		/// Parses a text line into an item and stores a null placeholder in FList, so the response
		/// itself must later come through OnObjectNeeded. Returns true when the line parses and has
		/// not expired, even if an equal hash already existed and nothing was added. Empty input
		/// returns false.
		/// </summary>
		public bool AddCacheItem(string Line)
		{
			TElOCSPResponseCacheItem Item;
			TElOCSPResponseCacheItem TempItem;
			int i;
			int Index;
			bool Result = false;
			if (SBStrUtils.__Global.StringIsEmpty(Line))
			{
				return Result;
			}

			BeginWrite();
			try
			{
				Item = new TElOCSPResponseCacheItem();
				try
				{
					if (!(Item.LoadInfo(Line)) || SBDateUtils.__Global.IsEmptyDateTime(Item.NextUpdate) || SBDateUtils.__Global.DateTimeBefore(Item.NextUpdate, SBDateUtils.__Global.DateTimeUtcNow()))
					{
						 {
							object __temp_551 = Item;
							SBUtils.__Global.FreeAndNil( ref __temp_551);
							Item = (TElOCSPResponseCacheItem)__temp_551;
						}
						return Result;
					}

					Result = true;

					Index = -1;
					for (i = Count - 1; i >= 0;--i)
					{
						TempItem = FInfoList[i] as TElOCSPResponseCacheItem;
						if (SBBufferUtils.__Global.CompareContent(TempItem.Hash, Item.Hash))
						{
							Index = i;
							break;
						}
					}

					// Only a new hash is appended. A duplicate keeps the existing entry and frees
					// the parsed item.
					if (Index < 0)
					{
						FInfoList.Add(Item);
						FList.Add(null);
					}
					else
					{
						 {
							object __temp_552 = Item;
							SBUtils.__Global.FreeAndNil( ref __temp_552);
							Item = (TElOCSPResponseCacheItem)__temp_552;
						}
					}
				}
				catch (Exception E)
				{
					 {
						object __temp_553 = Item;
						SBUtils.__Global.FreeAndNil( ref __temp_553);
						Item = (TElOCSPResponseCacheItem)__temp_553;
					}
					// The item is freed first. The exception is rethrown only when the default
					// handler says so; otherwise the method returns Result.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "TElOCSPResponseCacheStorage.AddCacheItem"))
					{
						throw;
					}
				}
			}
			finally
			{
				EndWrite();
			}
			return Result;
		}

		public override void Remove(int Index)
		{
			BeginWrite();
			try
			{
				InternalRemove(Index);
			}
			finally { EndWrite(); }
		}

		/// <summary>
		/// Each slot is nulled before its handler call and free, and OnAfterRemoveItem gets false
		/// for each item. After both lists are emptied, there is one final call with a null item
		/// and true. Nothing is raised when the cache is already empty.
		/// </summary>
		public override void Clear()
		{
			SBOCSPClient.TElOCSPResponse runner;
			TElOCSPResponseCacheItem item;
			int i;

			BeginWrite();
			try
			{
				if (FList.Count > 0)
				{
					for (i = 0; i <= FList.Count - 1;++i)
					{
						runner = FList[i] as SBOCSPClient.TElOCSPResponse;
						item = FInfoList[i] as TElOCSPResponseCacheItem;
						
						FList[i] = null;
						FInfoList[i] = null;
						
						if (FOnAfterRemoveItem != null)
							FOnAfterRemoveItem(this, item, false);

						 {
							object __temp_554 = runner;
							SBUtils.__Global.FreeAndNil( ref __temp_554);
							runner = (SBOCSPClient.TElOCSPResponse)__temp_554;
						}
						 {
							object __temp_555 = item;
							SBUtils.__Global.FreeAndNil( ref __temp_555);
							item = (TElOCSPResponseCacheItem)__temp_555;
						}
					}
					
					FList.Clear();
					if (SBUtils.__Global.IsAlive(FInfoList))
					{
						FInfoList.Clear();
					}

					if (FOnAfterRemoveItem != null)
						FOnAfterRemoveItem(this, null, true);
				}
			}
			finally { EndWrite(); }
		}

		/// <summary>
		/// Walks downward so InternalRemove does not shift indices that are still to be visited.
		/// </summary>
		public void PurgeNotLoadedObjects()
		{
			TElOCSPResponseCacheItem Item;
			int i;

			BeginWrite();
			try
			{
				for (i = Count - 1; i >= 0;--i)
				{
					Item = FInfoList[i] as TElOCSPResponseCacheItem;
					if (!(Item.IsObjectLoaded()))
					{
						InternalRemove(i);
					}
				}
			}
			finally { EndWrite(); }
		}

		/// <summary>
		/// Entries are dropped when they have no next-update time, report an invalid object, or
		/// have a next-update before Now. Now is read once, so every entry is judged against the
		/// same instant.
		/// </summary>
		public void PurgeExpired()
		{
			TElOCSPResponseCacheItem Item;
			DateTime Now;
			int i;

			BeginWrite();
			try
			{
				Now = SBDateUtils.__Global.DateTimeUtcNow();
				for (i = Count - 1; i >= 0;--i)
				{
					Item = FInfoList[i] as TElOCSPResponseCacheItem;
					if (SBDateUtils.__Global.IsEmptyDateTime(Item.NextUpdate) || Item.IsInvalidObject() || SBDateUtils.__Global.DateTimeBefore(Item.NextUpdate, Now))
					{
						InternalRemove(i);
					}
				}
			}
			finally { EndWrite(); }
		}

		public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }
		/// <summary>
		/// Returns only the descriptive item and never raises OnObjectNeeded, so a read lock is
		/// enough.
		/// </summary>
		public TElPKICacheItem GetCacheItem(int Index)
		{
			BeginRead();
			try
			{
				return FInfoList[Index] as TElPKICacheItem;
			}
			finally { EndRead(); }
		}

		/// <summary>
		/// An entry matches Resp by stored hash or, if loaded, by SameResponseAs. The latest
		/// non-empty CachedTime among matches is returned; for example, matches cached at 10:00 and
		/// 10:05 yield 10:05. An empty date means no match, a dead Resp or a disabled cache.
		/// </summary>
		public DateTime GetCachedTime(SBOCSPClient.TElOCSPResponse Resp)
		{
			SBOCSPClient.TElOCSPResponse runner;
			TElOCSPResponseCacheItem info;
			int i;
			DateTime Result = SBDateUtils.__Global.EmptyDateTime();
			byte[] hash;
			if (!(SBUtils.__Global.IsAlive(Resp)) || !(FEnabled))
			{
				return Result;
			}

			hash = null;
			try
			{
				// The hash is computed before the lock is taken. It is released in the outer
				// finally even if the scan throws.
				hash = Resp.GetOCSPResponseHash(28932, true);
				BeginRead();
				try
				{
					for (i = Count - 1; i >= 0;--i)
					{
						info = FInfoList[i] as TElOCSPResponseCacheItem;
						runner = FList[i] as SBOCSPClient.TElOCSPResponse;
						if (SBBufferUtils.__Global.CompareContent(info.Hash, hash) || (SBUtils.__Global.IsAlive(runner) && runner.SameResponseAs(Resp)))
						{
							if (!(SBDateUtils.__Global.IsEmptyDateTime(info.CachedTime)) && (SBDateUtils.__Global.IsEmptyDateTime(Result) || SBDateUtils.__Global.DateTimeAfter(info.CachedTime, Result)))
							{
								Result = info.CachedTime;
							}
						}
					}
				}
				finally { EndRead(); }
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref hash);
			}

			return Result;
		}

		/// <summary>
		/// Uses the same match rule as GetCachedTime and stamps every match with one shared UTC
		/// Now. A write lock is taken because items are modified.
		/// </summary>
		public bool RefreshCachedTime(SBOCSPClient.TElOCSPResponse Resp)
		{
			SBOCSPClient.TElOCSPResponse runner;
			TElOCSPResponseCacheItem info;
			int i;
			DateTime Now;
			bool Result = false;
			byte[] hash;
			if (!(SBUtils.__Global.IsAlive(Resp)) || !(FEnabled))
			{
				return Result;
			}

			Now = SBDateUtils.__Global.DateTimeUtcNow();
			
			hash = null;
			try
			{
				hash = Resp.GetOCSPResponseHash(28932, true);
				BeginWrite();
				try
				{
					for (i = Count - 1; i >= 0;--i)
					{
						info = FInfoList[i] as TElOCSPResponseCacheItem;
						runner = FList[i] as SBOCSPClient.TElOCSPResponse;
						if (SBBufferUtils.__Global.CompareContent(info.Hash, hash) || (SBUtils.__Global.IsAlive(runner) && runner.SameResponseAs(Resp)))
						{
							info.CachedTime = Now;
							Result = true;
						}
					}
				}
				finally { EndWrite(); }
			}
			finally
			{
				SBUtils.__Global.ReleaseArray( ref hash);
			}

			return Result;
		}

		/// <summary>
		/// The accessors combine and remove delegates directly on the backing fields that the class
		/// invokes.
		/// </summary>
		public event TSBPKICacheAfterAddItemEvent OnAfterAddItem { add { FOnAfterAddItem = (TSBPKICacheAfterAddItemEvent)System.Delegate.Combine(FOnAfterAddItem, value); } remove { FOnAfterAddItem = (TSBPKICacheAfterAddItemEvent)System.Delegate.Remove(FOnAfterAddItem, value); } }
		public event TSBPKICacheAfterRemoveItemEvent OnAfterRemoveItem { add { FOnAfterRemoveItem = (TSBPKICacheAfterRemoveItemEvent)System.Delegate.Combine(FOnAfterRemoveItem, value); } remove { FOnAfterRemoveItem = (TSBPKICacheAfterRemoveItemEvent)System.Delegate.Remove(FOnAfterRemoveItem, value); } }
		public event TSBPKICacheObjectNeededEvent OnObjectNeeded { add { FOnObjectNeeded = (TSBPKICacheObjectNeededEvent)System.Delegate.Combine(FOnObjectNeeded, value); } remove { FOnObjectNeeded = (TSBPKICacheObjectNeededEvent)System.Delegate.Remove(FOnObjectNeeded, value); } }

		public override TElOCSPResponseStorage.MetaClass GetMetaClass() { return MetaClass.Instance; }

		/// <summary>
		/// A singleton descriptor that lets the base storage type identify and create this
		/// subclass.
		/// </summary>
		public class MetaClass: TElOCSPResponseStorage.MetaClass
		{
			public static readonly MetaClass
				Instance;

			protected internal MetaClass() : base()
			{ }

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override System.Type ActualType() { return typeof(TElOCSPResponseCacheStorage); }

			public override object @new() { return new TElOCSPResponseCacheStorage(); }
		}

		/// <summary>
		/// Adds to List every response for which FindResponse locates Certificate with
		/// CACertificate. An unloaded entry is loaded only if its item matches Certificate, and it
		/// is removed if loading still fails. The loop runs downward so these removals keep the
		/// remaining indices valid.
		/// </summary>
		public override void FindMatchingOCSPs(TElX509Certificate Certificate, TElX509Certificate CACertificate, SBLists.ArrayList List)
		{
			SBOCSPClient.TElOCSPResponse runner;
			TElOCSPResponseCacheItem info;
			int i;
			if (!(FEnabled) || !(SBUtils.__Global.IsAlive(List)))
			{
				return;
			}

			BeginWrite();
			try
			{
				for (i = FList.Count - 1; i >= 0;--i)
				{
					runner = FList[i] as SBOCSPClient.TElOCSPResponse;
					info = FInfoList[i] as TElOCSPResponseCacheItem;
					if (!(SBUtils.__Global.IsAlive(runner)) && info.IsMatches(Certificate))
					{
						runner = InternalGetResponse(i);
						if (!(SBUtils.__Global.IsAlive(runner)))
						{
							InternalRemove(i);
						}
					}
					if ((SBUtils.__Global.IsAlive(runner)) && runner.FindResponse(Certificate, CACertificate) >= 0)
					{
						List.Add(runner);
					}
				}
			}
			finally { EndWrite(); }
		}
	}
	public class __Global
	{
		internal static TElOCSPResponseCacheStorage G_OCSPResponseCache = null;
		/// <summary>
		/// The unlocked null check skips the global lock once the cache exists. The second check
		/// under the lock stops two threads from both creating an instance.
		/// </summary>
		public static TElOCSPResponseCacheStorage OCSPResponseCache()
		{
			if (G_OCSPResponseCache == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_OCSPResponseCache == null)
					{
						G_OCSPResponseCache = new TElOCSPResponseCacheStorage();
						SBUtils.__Global.RegisterGlobalObject(G_OCSPResponseCache, 112, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			return G_OCSPResponseCache;
		}
	}
}
