/*
 * Keeps a cache of CRLs in which each entry pairs a CRL object in FList with a descriptive cache
 * item in FInfoList at the same index, and an entry may hold only the item until the CRL is
 * supplied later. Entries come from Add, which stores a clone of a live CRL, or from AddCacheItem,
 * which parses a text line into an item with no CRL attached. Lookups fetch missing CRLs on demand
 * through OnObjectNeeded. Public members take the base class read or write lock and then call the
 * unlocked InternalGetCRL and InternalRemove helpers. A new entry replaces similar cached ones
 * only when NewCRLCacheItemSupersedes says so.
 */
#pragma warning disable 1591

namespace SBCRLStorage
{
	using System;
	using System.Collections.Generic;

	public class TElCRLCacheStorage : TElMemoryCRLStorage
	{
		protected internal SBLists.ArrayList FInfoList;

		/// <summary>
		/// When false, Add, FindFirst, FindMatchingCRLs, GetCachedTime and RefreshCachedTime reject
		/// input or report nothing, but existing entries stay.
		/// </summary>
		protected internal bool FEnabled;

		protected internal SBPKICommon.TSBPKICacheAfterAddItemEvent FOnAfterAddItem;

		protected internal SBPKICommon.TSBPKICacheAfterRemoveItemEvent FOnAfterRemoveItem;

		protected internal SBPKICommon.TSBPKICacheObjectNeededEvent FOnObjectNeeded;

		/// <summary>
		/// Returns the CRL at Index and loads it lazily. If the slot is empty and a handler is set,
		/// the handler receives the cache item and is expected to fill its FCRL; a live result is
		/// stored back into FList so later calls skip the event. Caller must hold the write lock.
		/// </summary>
		protected internal SBCRL.TElAbstractCRL InternalGetCRL(int Index)
		{
			TElCRLCacheItem FItem;
			SBCRL.TElAbstractCRL Result;
			Result = FList[Index] as SBCRL.TElAbstractCRL;
			if (!SBUtils.__Global.IsAlive(Result) 
				&& FOnObjectNeeded != null)
			{
				FItem = FInfoList[Index] as TElCRLCacheItem;
				FOnObjectNeeded(this, FItem);
				Result = FItem.FCRL;
				if (SBUtils.__Global.IsAlive(Result))
					FList[Index] = Result;
			}
			return Result;
		}

		/// <summary>
		/// Removes both halves of an entry, raises OnAfterRemoveItem with the item still alive,
		/// then frees the CRL and the item. Caller must hold the write lock, and indexes above
		/// Index shift down by one.
		/// </summary>
		protected internal void InternalRemove(int Index)
		{
			SBCRL.TElAbstractCRL CRL;
			TElCRLCacheItem FItem;
			object Obj;
			CRL = FList[Index] as SBCRL.TElAbstractCRL;
			FItem = FInfoList[Index] as TElCRLCacheItem;
			FList.RemoveAt(Index);
			FInfoList.RemoveAt(Index);
			if (FOnAfterRemoveItem != null)
				FOnAfterRemoveItem(this, FItem, true);
			Obj = CRL;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Obj = FItem;
			SBUtils.__Global.FreeAndNil(ref Obj);
		}

		public override SBCRL.TElAbstractCRL GetCRL(int Index)
		{
			// A write lock is needed because InternalGetCRL may load an object into FList.
			base.BeginWrite();
			try
			{
				return InternalGetCRL(Index);
			}
			finally
			{
				base.EndWrite();
			}
		}

		/// <summary>
		/// Starts with an empty info list and the cache enabled.
		/// </summary>
		public TElCRLCacheStorage(SBBaseClasses.TSBComponentBase AOwner)
			: base()
		{
			FInfoList = new SBLists.ArrayList();
			FEnabled = true;
		}

		/**
		 * Creates an instance of the TElCRLCacheStorage class.
		 */
		public TElCRLCacheStorage() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}

		/// <summary>
		/// Disables the cache and drops all handlers first, so the Clear below raises no events
		/// during teardown; FInfoList is freed only after Clear has emptied it.
		/// </summary>
		public override void Destroy()
		{
			object Obj;
			FEnabled = false;
			FOnAfterAddItem = null;
			FOnAfterRemoveItem = null;
			FOnObjectNeeded = null;
			this.Clear();
			Obj = FInfoList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FInfoList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Returns the index of the stored or already kept entry, or -1 when the CRL is missing,
		/// the cache is disabled, or NextUpdate is empty or already past.
		/// </summary>
		public override int Add(SBCRL.TElAbstractCRL CRL)
		{
			int Result;
			int I;
			int Index;
			TElCRLCacheItem FInfo, CachedInfo;
			SBCRL.TElAbstractCRL Cached;
			object Obj;
			Result = -1;
			if (!SBUtils.__Global.IsAlive(CRL) 
				|| !Enabled)
				return Result;
			if (SBDateUtils.__Global.IsEmptyDateTime(CRL.NextUpdate) 
				|| SBDateUtils.__Global.DateTimeBefore(CRL.NextUpdate, SBDateUtils.__Global.DateTimeUtcNow()))
				return Result;
			FInfo = new TElCRLCacheItem();
			try
			{
				FInfo.Init(CRL);
				Index = -1;
				base.BeginWrite();
				try
				{
					// remove outdated copies or copies with shorter validity
					{
						// Walks indexes from Count-1 down to 0; going downward means
						// InternalRemove never shifts an index still to be visited.
						var _i2 = 0;
						I = (this.Count - 1);
						if (I >= _i2)
						{
							_i2--;
							do
							{
								CachedInfo = FInfoList[I] as TElCRLCacheItem;
								if (CachedInfo.SimilarCRL(FInfo))
								{
									// A similar cached entry is removed if the new one supersedes
									// it; otherwise the existing one wins, its index becomes the
									// result and the scan stops.
									if (__Global.NewCRLCacheItemSupersedes(CachedInfo, FInfo))
										this.InternalRemove(I);
									else
									{
										Index = I;
										break;
									}
								}
								I--;
							}
							while (!(I == _i2));
						}
					}
					// if there is no 'better' copy already
					if (Index < 0)
					{
						Result = FList.Count;
						// The storage owns a clone, never the caller's object, and the item is
						// re-initialised from that clone.
						Cached = CRL.Clone();
						try
						{
							FInfo.Init(Cached);
							FInfo.CachedTime = SBDateUtils.__Global.DateTimeUtcNow();
							FList.Add(Cached);
							try
							{
								FInfoList.Add(FInfo);
							}
							catch (Exception)
							{
								// Undoes the FList append so both lists keep the same length if
								// the info append fails.
								FList.RemoveAt(FList.Count - 1);
								throw;
							}
						}
						catch (Exception)
						{
							Obj = Cached;
							SBUtils.__Global.FreeAndNil(ref Obj);
							throw;
						}
						CachedInfo = FInfo;
						Cached = null;
						// Clearing FInfo stops the outer finally from freeing an item the list now
						// owns.
						FInfo = null;
						// at that point Cached belongs to the storage and from now on it should not be freed
						if (FOnAfterAddItem != null)
							FOnAfterAddItem(this, CachedInfo);
					}
					else
						Result = Index;
				}
				finally
				{
					base.EndWrite();
				}
			}
			finally
			{
				Obj = FInfo;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Result;
		}

		/// <summary>
		/// Parses one text line into a cache item without a CRL object; the CRL is expected to
		/// arrive later through OnObjectNeeded. Returns true for a parsed, unexpired line even when
		/// an existing entry is kept instead.
		/// </summary>
		public bool AddCacheItem(string Line)
		{
			bool Result;
			TElCRLCacheItem FItem, FChItem;
			int Index, I;
			object Obj;
			Result = false;
			if (SBStrUtils.__Global.StringIsEmpty(Line))
				return Result;
			base.BeginWrite();
			try
			{
				FItem = new TElCRLCacheItem();
				try
				{
					if (FItem.LoadInfo(Line)
						&& !SBDateUtils.__Global.IsEmptyDateTime(FItem.NextUpdate) 
						&& !SBDateUtils.__Global.DateTimeBefore(FItem.NextUpdate, SBDateUtils.__Global.DateTimeUtcNow()))
					{
						Result = true;
						// remove outdated copies or copies with similar storage
						Index = -1;
						{
							var _i1 = 0;
							I = (this.Count - 1);
							if (I >= _i1)
							{
								_i1--;
								do
								{
									FChItem = FInfoList[I] as TElCRLCacheItem;
									// An entry with the same hash is treated as a duplicate: it is
									// kept and the new item is discarded.
									if (SBBufferUtils.__Global.CompareContent(FChItem.Hash, FItem.Hash))
									{
										Index = I;
										break;
									}
									if (FChItem.SimilarCRL(FItem))
									{
										if (__Global.NewCRLCacheItemSupersedes(FChItem, FItem))
											this.InternalRemove(I);
										else
										{
											Index = I;
											break;
										}
									}
									I--;
								}
								while (!(I == _i1));
							}
						}
						if (Index < 0)
						{
							FInfoList.Add(FItem);
							// A null placeholder keeps FList aligned with FInfoList until
							// InternalGetCRL loads the object.
							FList.Add(null);
						}
						else
						{
							Obj = FItem;
							SBUtils.__Global.FreeAndNil(ref Obj);
							FItem = (TElCRLCacheItem)Obj;
						}
					}
					else
					{
						Obj = FItem;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FItem = (TElCRLCacheItem)Obj;
					}
				}
				catch (Exception E)
				{
					Obj = FItem;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FItem = (TElCRLCacheItem)Obj;
					// The new item is freed before the handler decides whether the exception
					// propagates; if it does not, the method returns the current Result.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;
				}
			}
			finally
			{
				base.EndWrite();
			}
			return Result;
		}

		public override void Remove(int Index)
		{
			base.BeginWrite();
			try
			{
				InternalRemove(Index);
			}
			finally
			{
				base.EndWrite();
			}
		}

		/// <summary>
		/// Raises OnAfterRemoveItem once per entry with false, then once more with a null item and
		/// true after both lists are emptied.
		/// </summary>
		public override void Clear()
		{
			int I;
			SBCRL.TElAbstractCRL CRL;
			TElCRLCacheItem FItem;
			object Obj;
			base.BeginWrite();
			try
			{
				if (FList.Count > 0)
				{
					{
						var _i1 = FList.Count - 1;
						I = 0;
						if (I <= _i1)
						{
							_i1++;
							do
							{
								CRL = FList[I] as SBCRL.TElAbstractCRL;
								FItem = FInfoList[I] as TElCRLCacheItem;
								// Slots are nulled before the handler runs, so a handler reading
								// the lists does not see objects about to be freed.
								FList[I] = null;
								FInfoList[I] = null;
								if (FOnAfterRemoveItem != null)
									FOnAfterRemoveItem(this, FItem, false);
								Obj = CRL;
								SBUtils.__Global.FreeAndNil(ref Obj);
								Obj = FItem;
								SBUtils.__Global.FreeAndNil(ref Obj);
								I++;
							}
							while (!(I == _i1));
						}
					}
					FList.Clear();
					// Guards the case where FInfoList has already been freed.
					if (SBUtils.__Global.IsAlive(FInfoList))
						FInfoList.Clear();
					if (FOnAfterRemoveItem != null)
						FOnAfterRemoveItem(this, null, true);
				}
			}
			finally
			{
				base.EndWrite();
			}
		}

		/// <summary>
		/// Drops entries whose item reports that its CRL object is not loaded, such as those added
		/// by AddCacheItem and never fetched.
		/// </summary>
		public void PurgeNotLoadedObjects()
		{
			TElCRLCacheItem InfoItem;
			int I;
			base.BeginWrite();
			try
			{
				var _i1 = 0;
				I = (this.Count - 1);
				if (I >= _i1)
				{
					_i1--;
					do
					{
						InfoItem = FInfoList[I] as TElCRLCacheItem;
						if (!InfoItem.IsObjectLoaded())
							this.InternalRemove(I);
						I--;
					}
					while (!(I == _i1));
				}
			}
			finally
			{
				base.EndWrite();
			}
		}

		public void PurgeExpired()
		{
			TElCRLCacheItem InfoItem;
			int I;
			System.DateTime DT;
			base.BeginWrite();
			try
			{
				// Current time is read once so every entry is tested against the same moment.
				DT = SBDateUtils.__Global.DateTimeUtcNow();
				var _i1 = 0;
				I = (this.Count - 1);
				if (I >= _i1)
				{
					_i1--;
					do
					{
						InfoItem = FInfoList[I] as TElCRLCacheItem;
						if (SBDateUtils.__Global.DateTimeBefore(InfoItem.NextUpdate, DT) 
							|| InfoItem.IsInvalidObject())
							this.InternalRemove(I);
						I--;
					}
					while (!(I == _i1));
				}
			}
			finally
			{
				base.EndWrite();
			}
		}

		/// <summary>
		/// The returned item stays owned by the storage and is freed if its entry is later removed.
		/// </summary>
		public SBPKICommon.TElPKICacheItem GetCacheItem(int Index)
		{
			base.BeginRead();
			try
			{
				return FInfoList[Index] as SBPKICommon.TElPKICacheItem;
			}
			finally
			{
				base.EndRead();
			}
		}

		/// <summary>
		/// Returns the latest non-empty CachedTime among entries similar to CRL. For example,
		/// similar entries cached at 10:00 and 12:00 give 12:00; no match gives the empty date
		/// time.
		/// </summary>
		public System.DateTime GetCachedTime(SBCRL.TElAbstractCRL CRL)
		{
			System.DateTime Result;
			int I;
			TElCRLCacheItem PCRLItem;
			Result = SBDateUtils.__Global.EmptyDateTime();
			if (!SBUtils.__Global.IsAlive(CRL) 
				|| !FEnabled)
				return Result;
			base.BeginRead();
			try
			{
				var _i2 = 0;
				I = (this.Count - 1);
				if (I >= _i2)
				{
					_i2--;
					do
					{
						PCRLItem = FInfoList[I] as TElCRLCacheItem;
						if (PCRLItem.SimilarCRL(CRL))
						{
							if (!SBDateUtils.__Global.IsEmptyDateTime(PCRLItem.CachedTime) 
								&& (SBDateUtils.__Global.IsEmptyDateTime(Result) 
								|| SBDateUtils.__Global.DateTimeAfter(PCRLItem.CachedTime, Result)))
								Result = PCRLItem.CachedTime;
						}
						I--;
					}
					while (!(I == _i2));
				}
			}
			finally
			{
				base.EndRead();
			}
			return Result;
		}

		/// <summary>
		/// Stamps every similar entry with the same timestamp, taken before the lock, and returns
		/// true if at least one matched.
		/// </summary>
		public bool RefreshCachedTime(SBCRL.TElAbstractCRL CRL)
		{
			bool Result;
			int I;
			TElCRLCacheItem PCRLItem;
			System.DateTime TS;
			Result = false;
			if (!SBUtils.__Global.IsAlive(CRL) 
				|| !FEnabled)
				return Result;
			TS = SBDateUtils.__Global.DateTimeUtcNow();
			base.BeginWrite();
			try
			{
				var _i3 = 0;
				I = (this.Count - 1);
				if (I >= _i3)
				{
					_i3--;
					do
					{
						PCRLItem = FInfoList[I] as TElCRLCacheItem;
						if (PCRLItem.SimilarCRL(CRL))
						{
							PCRLItem.CachedTime = TS;
							Result = true;
						}
						I--;
					}
					while (!(I == _i3));
				}
			}
			finally
			{
				base.EndWrite();
			}
			return Result;
		}

		public override int FindFirst(TElCRLLookup Lookup)
		{
			int Result;
			if (!Enabled)
			{
				Result = -1;
				return Result;
			}
			Result = base.FindFirst(Lookup);
			return Result;
		}

		/// <summary>
		/// Takes the write lock because InternalGetCRL may store a loaded CRL and entries whose CRL
		/// cannot be obtained are removed. Matching CRLs are added to List by reference, not
		/// copied. DistributionPoint is dereferenced on every entry.
		/// </summary>
		public override void FindMatchingCRLs(SBX509.TElX509Certificate Certificate, 
			SBX509Ext.TElDistributionPoint DistributionPoint, 
			SBLists.ArrayList List)
		{
			int I;
			int GI;
			SBCRL.TElAbstractCRL CRL;
			TElCRLCacheItem FInfo;
			bool Ok;
			if (!Enabled)
				return;
			base.BeginWrite();
			try
			{
				var _i7 = 0;
				I = (this.Count - 1);
				if (I >= _i7)
				{
					_i7--;
					do
					{
						FInfo = FInfoList[I] as TElCRLCacheItem;
						// first considering CRLIssuer fields of the distribution point
						if (SBUtils.__Global.IsAlive(DistributionPoint.CRLIssuer) 
							&& DistributionPoint.CRLIssuer.Count > 0)
						{
							// Only the first directory name in CRLIssuer is compared; if there is
							// none, the entry does not match.
							GI = DistributionPoint.CRLIssuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
							Ok = ((GI != -1) 
										&& SBRDN.__Global.CompareRDN(FInfo.IssuerRDN, DistributionPoint.CRLIssuer[GI].DirectoryName) 
										&& SBUtils.__Global.IsAlive(FInfo.IssuingDistributionPoint));
						}
						else
							Ok = SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, FInfo.IssuerRDN);
						if (Ok 
							&& SBUtils.__Global.IsAlive(FInfo.IssuingDistributionPoint) 
							&& !FInfo.IssuingDistributionPoint.OnlyContainsAttributeCerts)
						{
							// When the cached issuing distribution point lists names, they must
							// overlap the point's Name if bit 0 of Included is set, or its
							// CRLIssuer otherwise.
							if (FInfo.IssuingDistributionPoint.DistributionPoint.Count > 0 
								&& (DistributionPoint.Included & 1) == 1)
								Ok = FInfo.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.Name);
							else
								if (FInfo.IssuingDistributionPoint.DistributionPoint.Count > 0 
									&& (DistributionPoint.Included & 1) != 1)
									Ok = FInfo.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.CRLIssuer);
						}
						if (Ok)
						{
							// A matched entry with no live CRL after the load attempt is removed;
							// since the loop walks downward, this does not disturb later
							// iterations.
							CRL = this.InternalGetCRL(I);
							if (!SBUtils.__Global.IsAlive(CRL))
								this.InternalRemove(I);
							else
								List.Add(CRL);
						}
						I--;
					}
					while (!(I == _i7));
				}
			}
			finally
			{
				base.EndWrite();
			}
		}

		#region Properties

		/**
		 * Controls whether the objects are stored or rejected (but not removed if they are
		 * already in the store).
		 */
		public bool Enabled
		{
			get { return FEnabled; }
			set { FEnabled = value; }
		}

		#endregion

		#region Events

		/**
		 * Ocurs after the object was added to the storage.
		 */
		public event SBPKICommon.TSBPKICacheAfterAddItemEvent OnAfterAddItem { 
			add {
				FOnAfterAddItem = (SBPKICommon.TSBPKICacheAfterAddItemEvent)
					global::System.Delegate.Combine(FOnAfterAddItem, value);
			}
			remove {
				FOnAfterAddItem = (SBPKICommon.TSBPKICacheAfterAddItemEvent)
					global::System.Delegate.Remove(FOnAfterAddItem, value);
			}
		}

		/**
		 * Ocurs after the object was actually removed from the storage.
		 */
		public event SBPKICommon.TSBPKICacheAfterRemoveItemEvent OnAfterRemoveItem { 
			add {
				FOnAfterRemoveItem = (SBPKICommon.TSBPKICacheAfterRemoveItemEvent)
					global::System.Delegate.Combine(FOnAfterRemoveItem, value);
			}
			remove {
				FOnAfterRemoveItem = (SBPKICommon.TSBPKICacheAfterRemoveItemEvent)
					global::System.Delegate.Remove(FOnAfterRemoveItem, value);
			}
		}

		/**
		 * Occurs when the object is requested and the store is caching the items.
		 * In case the object is not accessible on the event call, the item is removed from 
		 * the store automatically.
		 */
		public event SBPKICommon.TSBPKICacheObjectNeededEvent OnObjectNeeded { 
			add {
				FOnObjectNeeded = (SBPKICommon.TSBPKICacheObjectNeededEvent)
					global::System.Delegate.Combine(FOnObjectNeeded, value);
			}
			remove {
				FOnObjectNeeded = (SBPKICommon.TSBPKICacheObjectNeededEvent)
					global::System.Delegate.Remove(FOnObjectNeeded, value);
			}
		}

		#endregion
	}
}

#pragma warning restore 1591
