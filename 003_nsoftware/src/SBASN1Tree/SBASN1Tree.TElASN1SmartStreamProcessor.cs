/*
 * Matches each ASN.1 tag met while parsing against a list of registered tag paths, and lets
 * callbacks decide whether to continue, skip or stop. Each ProcessBuffer or ProcessStream call
 * builds a fresh TElASN1StreamProcessor, wires its tag events to this object, runs it and frees it
 * in a finally block. Only the path list, the tolerance flag and the handlers persist between
 * calls. Paths must be registered with AddKnownPath before processing, and every decision is made
 * in the tag-begin handler. Each stored path has an FOwned flag that decides whether
 * RemoveKnownPath, ClearKnownPaths and Destroy free it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SBUtils;
using SBTypes;
using SBConstants;
using SBASN1;
using SBLists;
using SBStrUtils;

using SBBaseClasses;

namespace SBASN1Tree
{
	public class TElASN1SmartStreamProcessor : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FPaths;
		protected internal bool FTolerateUnknownPaths;
		protected internal object FUserData;
		protected internal TSBASN1TagPathHandler FOnKnownPath;
		protected internal TSBASN1TagPathHandler FOnUnknownPath;
		
		protected internal TElASN1TagPath GetPath(int Index)
		{
			TElASN1TagPath result;
			result = (TElASN1TagPath)FPaths[Index];
			return result;
		}
		
		protected internal int GetPathCount()
		{
			int result;
			result = FPaths.Count;
			return result;
		}

		/// <summary>
		/// The first path whose TagMatches accepts the tag wins, so when paths overlap the one
		/// added earlier is used. Action starts as tpaContinue for every tag. OnKnownPath runs
		/// before the path's own handler and both get Action by ref, so the path handler sees the
		/// event's choice and can override it.
		/// </summary>
		protected internal void HandleASN1SPTagBegin(object Sender, TElASN1TagInfo TagInfo, ref bool Skip)
		{
			int i;
			TElASN1TagPath path;
			TSBASN1TagPathAction Action;

			path = null;
			for (i = 0; i <= FPaths.Count - 1; i++)
			{
				if (((TElASN1TagPath)(FPaths[i])).TagMatches(TagInfo))
				{
					path = (TElASN1TagPath)(FPaths[i]);
					break;
				}
			}

			Action = TSBASN1TagPathAction.tpaContinue;
			if (path == null)
			{
				// Fires even when FTolerateUnknownPaths is false; the exception below then
				// follows, and any Action set here is never applied.
				if (FOnUnknownPath != null) {
					FOnUnknownPath(this, null, TagInfo, ref Action);
				}

				if (!FTolerateUnknownPaths)
					throw new EElASN1PathError(522, "Unknown/disallowed ASN.1 path");
			}
			else
			{
				if (FOnKnownPath != null) {
					FOnKnownPath(this, path, TagInfo, ref Action);
				}
				
				if (path.FHandler != null) {
					path.FHandler(this, path, TagInfo, ref Action);
				}
			}

			// tpaSkip sets Skip for the stream processor. tpaTerminate ends processing by
			// throwing, which leaves ProcessBuffer or ProcessStream through its finally block. Any
			// other value clears Skip.
			if (Action == TSBASN1TagPathAction.tpaSkip)
				Skip = true;
			else if (Action == TSBASN1TagPathAction.tpaTerminate)
				throw new EElASN1Error(523, "Processing terminated");
			else
				Skip = false;
		}


		/// <summary>
		/// Tag ends and tag data are received but ignored.
		/// </summary>
		protected internal void HandleASN1SPTagEnd(object Sender, TElASN1TagInfo TagInfo)
		{
		}


		protected internal void HandleASN1SPTagData(object Sender, TElASN1TagInfo TagInfo, byte[] Buffer, int StartIndex, int Count, 
			ref bool SkipRest)
        {
        }


		protected internal TElASN1StreamProcessor CreateAndSetupStreamProcessor()
		{
			TElASN1StreamProcessor result;
			result = new TElASN1StreamProcessor();
			result.OnTagBegin += new TSBASN1StreamProcessorTagBeginEvent(HandleASN1SPTagBegin);
			result.OnTagEnd += new TSBASN1StreamProcessorTagEndEvent(HandleASN1SPTagEnd);
			result.OnTagData += new TSBASN1StreamProcessorTagDataEvent(HandleASN1SPTagData);
			return result;
		}
		
		public TElASN1SmartStreamProcessor() : base()
		{
			FPaths = new SBLists.ArrayList();
			FTolerateUnknownPaths = false;
			FUserData = null;
		}


		/// <summary>
		/// Reset runs first, so owned paths are freed while FPaths still lists them and before the
		/// list itself is freed.
		/// </summary>
		public override void Destroy()
		{
			Reset();

			object __tempObject2 = FPaths;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FPaths = (SBLists.ArrayList)__tempObject2;

			base.Destroy();
		}


		/// <summary>
		/// Leaves the OnKnownPath and OnUnknownPath handlers and UserData unchanged.
		/// </summary>
		public void Reset()
		{
			ClearKnownPaths();
			FTolerateUnknownPaths = false;
		}


		/// <summary>
		/// This overload fixes SingleTag to true, whereas the two-argument ProcessStream passes
		/// false.
		/// </summary>
		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int result;

			TElASN1StreamProcessor sp = CreateAndSetupStreamProcessor();
			try
			{
				result = sp.ProcessBuffer(Buffer, StartIndex, Count, true);
			}
			finally
			{
				object __tempObject2 = sp;
				SBUtils.__Global.FreeAndNil(ref __tempObject2);
				sp = (TElASN1StreamProcessor)__tempObject2;
			}
			return result;
		}

		
		public int ProcessBuffer(byte[] Buffer, int StartIndex, int Count, bool SingleTag)
		{
			int result;

			TElASN1StreamProcessor sp = CreateAndSetupStreamProcessor();
			try
			{
				result = sp.ProcessBuffer(Buffer, StartIndex, Count, SingleTag);
			}
			finally
			{
				object __tempObject4 = sp;
				SBUtils.__Global.FreeAndNil(ref __tempObject4);
				sp = (TElASN1StreamProcessor)__tempObject4;
			}
			return result;
		}
		
		
		public long ProcessStream(System.IO.Stream Stream, long Count)
		{
			long result;
			result = ProcessStream(Stream, Count, false);
			return result;
		}


		public long ProcessStream(System.IO.Stream Stream, long Count, bool SingleTag)
		{
			long result;

			TElASN1StreamProcessor sp = CreateAndSetupStreamProcessor();
			try
			{
				result = sp.ProcessStream(Stream, Count, true, SingleTag);
			}
			finally
			{
				object __tempObject6 = sp;
				SBUtils.__Global.FreeAndNil(ref __tempObject6);
				sp = (TElASN1StreamProcessor)__tempObject6;
			}
			return result;
		}


		/// <summary>
		/// With CreateCopy, the stored path is a new owned copy and TransferOwnership is ignored.
		/// Without it, the caller's own instance is stored, its FHandler is overwritten, and it is
		/// freed later only if TransferOwnership was true. Returns the new index in FPaths.
		/// </summary>
		public int AddKnownPath(TElASN1TagPath Path, TSBASN1TagPathHandler Handler, bool TransferOwnership, bool CreateCopy)
		{
			int result;
			TElASN1TagPath path;

			if (CreateCopy)
			{
				path = new TElASN1TagPath();
				path.Assign(Path);
				path.FOwned = true;
			}
			else
			{
				path = Path;
				path.FOwned = TransferOwnership;
			}

			path.FHandler = Handler;			
			result = FPaths.Add(path);

			return result;
		}


		/// <summary>
		/// The parsed path is always owned and freed by this object.
		/// </summary>
		public int AddKnownPath(string Path, TSBASN1TagPathHandler Handler)
		{
			int result;
			TElASN1TagPath path;

			path = new TElASN1TagPath();
			path.InitFromString(Path);
			path.FHandler = Handler;
			path.FOwned = true;
			result = FPaths.Add(path);

			return result;
		}


		public int AddKnownPath(string Path)
		{
			int result;
			TElASN1TagPath path;

			path = new TElASN1TagPath();
			path.InitFromString(Path);
			path.FHandler = null;
			path.FOwned = true;
			result = FPaths.Add(path);

			return result;
		}


		/// <summary>
		/// Later paths shift down one index. A path that is not owned is only unlisted and stays
		/// alive with its caller.
		/// </summary>
		public void RemoveKnownPath(int Index)
		{
			TElASN1TagPath path;
			
			path = (TElASN1TagPath)FPaths[Index];
			FPaths.RemoveAt(Index);
			
			if (path.FOwned)
			{
				object __tempObject3 = path;
				SBUtils.__Global.FreeAndNil(ref __tempObject3);
				path = (TElASN1TagPath)__tempObject3;
			}
		}


		public void ClearKnownPaths()
		{
			int i;
			TElASN1TagPath path;
			
			for (i = 0; i <= FPaths.Count - 1; i++)
			{
				path = (TElASN1TagPath)FPaths[i];
				if (path.FOwned)
				{
					object __tempObject2 = path;
					SBUtils.__Global.FreeAndNil(ref __tempObject2);
					path = (TElASN1TagPath)__tempObject2;
				}
			}

			FPaths.Clear();
		}

		
		/// <summary>
		/// IndexerName exposes the indexer to other .NET languages as Paths instead of Item.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Paths")]
		public TElASN1TagPath this[int Index]
		{
			get { return GetPath(Index); }
		}


		public int PathCount
		{
			get { return GetPathCount(); }
		}


		public bool TolerateUnknownPaths
		{
			get { return FTolerateUnknownPaths; }
			set { FTolerateUnknownPaths = value; }
		}


		public object UserData
		{
			get { return FUserData; }
			set { FUserData = value; }
		}


		/// <summary>
		/// Subscribers are combined into one multicast delegate. Because Action is passed by ref,
		/// each subscriber sees the value left by the one before it, and the last write counts.
		/// </summary>
		public event TSBASN1TagPathHandler OnKnownPath
		{
			add { FOnKnownPath = (TSBASN1TagPathHandler)System.Delegate.Combine(FOnKnownPath, value); }
			remove { FOnKnownPath = (TSBASN1TagPathHandler)System.Delegate.Remove(FOnKnownPath, value); }
		}


		public event TSBASN1TagPathHandler OnUnknownPath
		{
			add { FOnUnknownPath = (TSBASN1TagPathHandler)System.Delegate.Combine(FOnUnknownPath, value); }
			remove { FOnUnknownPath = (TSBASN1TagPathHandler)System.Delegate.Remove(FOnUnknownPath, value); }
		}
	}
}
