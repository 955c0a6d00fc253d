/*
 * Caches parsed OCSP responses by the SHA-256 of their encoded bytes, so responses loaded from
 * identical buffers share one parsed object through a reference-counted cache entry.
 * LoadAndAcquireOCSP creates or reuses an entry, AssignAndAcqureOCSP lets a second response share
 * an existing one, MakeMutableOCSP gives a response its own private copy, and ReleaseOCSP drops a
 * reference. Each of these runs under the write lock of a shared synchronizer. An entry and its
 * shared response are freed when its count falls to zero. With caching turned off, responses parse
 * their buffers directly.
 */
using System;
using System.IO;
using SBUtils;

namespace SBOCSPClient
{
	/// <summary>
	///  This class is a factory of TElOCSPResponse objects. Current OCSP response factory can return cached response objects preserving memory and computational resources.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOCSPResponseObjectFactory : SBBaseClasses.TSBComponentBase
	{
		protected internal bool FUseObjectCaching;
		protected internal SBStringList.TElStringList FCachedOCSPs;
		protected internal SBSharedResource.TElSharedResource FSynchronizer;
		/// <summary>
		/// Works only when Source already points at a cached object. Dest then shares that object
		/// and the entry's count rises by one. If no entry matches, Dest is left unchanged.
		/// </summary>
		protected internal void AssignAndAcqureOCSP(TElOCSPResponse Source, TElOCSPResponse Dest)
		{
			if (!(SBUtils.__Global.IsAlive(Source) && SBUtils.__Global.IsAlive(Source.FCachedObject) && SBUtils.__Global.IsAlive(Dest)))
				return ;
			FSynchronizer.WaitToWrite();
			try
			{
				var cachedOCSP = default(TElOCSPResponseCacheObject);
				TElOCSPResponse File = Source.FCachedObject;
				{
					var stop = FCachedOCSPs.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						cachedOCSP = FCachedOCSPs.get_Objects(i) as TElOCSPResponseCacheObject;
						if (cachedOCSP.FResponse == File)
						{
							cachedOCSP.FRefCount = cachedOCSP.FRefCount + 1;
							Dest.FCachedObject = File;
							Dest.OriginalOID = Source.OriginalOID;
							break;
						}
					}
				}
			}
			finally
			{
				FSynchronizer.Done();
			}
		}
		protected internal void LoadAndAcquireOCSP(TElOCSPResponse Response, byte[] Buffer, int StartIndex, int Size)
		{
			var cachedOCSP = default(TElOCSPResponseCacheObject);
			string localHashStr = null;
			if (!FUseObjectCaching)
			{
				Response.LoadUncached(Buffer, StartIndex, Size);
				return ;
			}
			// Instances of subclasses are rejected, because the shared object created below is
			// always a plain TElOCSPResponse.
			string classStr = SBUtils.__Global.GetObjectClassName(Response);
			if (classStr != "TElOCSPResponse")
			{
				throw new SBOCSPCommon.EElOCSPError("Invalid OCSP Response class");
			}
			// The key covers exactly Size bytes starting at StartIndex, so the same content found
			// at different offsets or in different buffers maps to the same entry.
			localHashStr = localHashStr + SBBufferUtils.__Global.DigestToStr256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)Size), true);
			FSynchronizer.WaitToWrite();
			try
			{
				int fileIndex = FCachedOCSPs.IndexOf(localHashStr);
				if (fileIndex >= 0)
				{
					cachedOCSP = FCachedOCSPs.get_Objects(fileIndex) as TElOCSPResponseCacheObject;
					Response.FCachedObject = cachedOCSP.FResponse;
					cachedOCSP.FRefCount = cachedOCSP.FRefCount + 1;
					// A buffer that failed to parse before stays cached with its error. Loading
					// the same bytes again rethrows that error without parsing, and the reference
					// is counted before the throw.
					if (!SBStrUtils.__Global.StringIsEmpty(cachedOCSP.ErrorMessage))
					{
						throw new SBOCSPCommon.EElOCSPError(cachedOCSP.ErrorCode, cachedOCSP.ErrorMessage);
					}
					return ;
				}
				// The entry is added to the list before parsing, so a failed parse leaves it
				// cached with the error recorded in the handlers below.
				cachedOCSP = new TElOCSPResponseCacheObject();
				FCachedOCSPs.AddObject(localHashStr, cachedOCSP);
				cachedOCSP.FResponse = new TElOCSPResponse();
				Response.FCachedObject = cachedOCSP.Response;
				cachedOCSP.FRefCount = 1;
				try
				{
					cachedOCSP.Response.LoadUncached(Buffer, StartIndex, Size);
					cachedOCSP.Response.FIntCacheObject = true;
				}
				catch (SBBaseClasses.EZalreNoError E)
				{
					cachedOCSP.FErrorCode = E.ErrorCode;
					cachedOCSP.FErrorMessage = E.Message;
					throw;
				}
				catch (Exception E)
				{
					cachedOCSP.FErrorMessage = E.Message;
					throw;
				}
			}
			finally
			{
				FSynchronizer.Done();
			}
		}
		protected internal void MakeMutableOCSP(TElOCSPResponse Response)
		{
			var cachedOCSP = default(TElOCSPResponseCacheObject);
			TElOCSPResponse File = default(TElOCSPResponse);
			byte[] Buffer = null;
			if (!SBUtils.__Global.IsAlive(Response) || !SBUtils.__Global.IsAlive(Response.FCachedObject))
				return ;
			FSynchronizer.WaitToWrite();
			try
			{
				// Finds the entry by object identity with a linear scan, because the sorted list
				// is keyed by hash and not by response.
				File = Response.FCachedObject;
				{
					var stop = FCachedOCSPs.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						cachedOCSP = FCachedOCSPs.get_Objects(i) as TElOCSPResponseCacheObject;
						if (cachedOCSP.FResponse == File)
						{
							int size = 0;
							// The first call, made with a null buffer and size 0, yields the size
							// needed. The buffer is then resized and the second call writes the
							// data, after which the buffer is trimmed to the size written.
							File.SaveFull(ref Buffer, 0, ref size);
							SBUtils.__Global.SetLength(ref Buffer, size);
							File.SaveFull(ref Buffer, 0, ref size);
							SBUtils.__Global.SetLength(ref Buffer, size);
							try
							{
								// The shared link is cleared first so that LoadUncached parses
								// into this object's own state. If loading fails, the link is
								// restored and the reference count is left as it was.
								Response.FCachedObject = null;
								Response.FIntCacheObject = false;
								Response.LoadUncached(Buffer, 0, ((Buffer != null) ? (Buffer.Length) : (0)));
								Response.Source = File.Source;
								Response.OriginalOID = File.OriginalOID;
							}
							catch (Exception E)
							{
								Response.FCachedObject = File;
								throw;
							}
							finally
							{
								SBUtils.__Global.ReleaseArray(ref Buffer);
							}
							// The shared reference is dropped only after the private copy loaded
							// successfully. At zero, both the cache entry and the shared response
							// are freed.
							cachedOCSP.FRefCount = cachedOCSP.FRefCount - 1;
							if (cachedOCSP.FRefCount <= 0)
							{
								FCachedOCSPs.RemoveAt(i);
								object freed = cachedOCSP;
								SBUtils.__Global.FreeAndNil(ref freed);
								freed = File;
								SBUtils.__Global.FreeAndNil(ref freed);
							}
							break;
						}
					}
				}
			}
			finally
			{
				FSynchronizer.Done();
			}
		}
		protected internal void ReleaseOCSP(TElOCSPResponse Response)
		{
			var cachedOCSP = default(TElOCSPResponseCacheObject);
			if (!SBUtils.__Global.IsAlive(Response) || !SBUtils.__Global.IsAlive(Response.FCachedObject))
				return ;
			FSynchronizer.WaitToWrite();
			try
			{
				TElOCSPResponse File = default(TElOCSPResponse);
				cachedOCSP = null;
				File = Response.FCachedObject;
				// The link is cleared before the search, so the response no longer refers to the
				// shared object even if no entry matches.
				Response.FCachedObject = null;
				Response.FIntCacheObject = false;
				int fileIndex;
				int stop = FCachedOCSPs.Count - 1;
				for (fileIndex = 0; fileIndex <= stop; fileIndex++)
				{
					cachedOCSP = FCachedOCSPs.get_Objects(fileIndex) as TElOCSPResponseCacheObject;
					if (cachedOCSP.FResponse == File)
					{
						cachedOCSP.FRefCount = cachedOCSP.FRefCount - 1;
						if (cachedOCSP.FRefCount <= 0)
						{
							FCachedOCSPs.RemoveAt(fileIndex);
							object freed = cachedOCSP;
							SBUtils.__Global.FreeAndNil(ref freed);
							freed = File;
							SBUtils.__Global.FreeAndNil(ref freed);
						}
						break;
					}
				}
			}
			finally
			{
				FSynchronizer.Done();
			}
		}
		public TElOCSPResponseObjectFactory() : base()
		{
			FUseObjectCaching = true;
			// The synchronizer is borrowed from a pool and returned in Destroy.
			FSynchronizer = SBSharedResource.__Global.SharedResourcePool().Acquire();
			FCachedOCSPs = new SBStringList.TElStringList();
			// Keeping the list sorted lets IndexOf look up the hash keys used by
			// LoadAndAcquireOCSP.
			FCachedOCSPs.Sorted = true;
		}
		public override void Destroy()
		{
			object cachedList = FCachedOCSPs;
			SBUtils.__Global.FreeAndNil(ref cachedList);
			FCachedOCSPs = null;
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FSynchronizer);
			base.Destroy();
		}
		/// <summary>
		///  This function creates a new default OCSP response object.
		/// </summary>
		public TElOCSPResponse CreateDefaultOCSPResponseObject()
		{
			TElOCSPResponse Result = new TElOCSPResponse();
			return Result;
		}
		/// <summary>
		///  This property determines whether the factory should use cache objects or not.
		/// </summary>
		public bool UseObjectCaching
		{
			get
			{
				return FUseObjectCaching;
			}

			set
			{
				FUseObjectCaching = value;
			}
		}

	}
}
