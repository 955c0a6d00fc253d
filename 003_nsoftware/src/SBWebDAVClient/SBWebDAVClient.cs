/*
 * Keeps a list that owns WebDAV principals: Add appends, the indexer and Count read back, and
 * Clear frees each entry before emptying the list. Destroy runs Clear and then frees the list
 * itself. A second class holds a multistatus response together with a position.
 */
using System;
using SBLists;
using SBUtils;
using SBBaseClasses;

namespace SBWebDAVClient
{
	public class TElWebDAVPrincipalList : TSBDisposableBase
	{
		/// <summary>
		/// Entries belong to this list, so Clear frees them and callers must not free them too.
		/// </summary>
		protected internal ArrayList FList;
		
		protected internal void Add(TElWebDAVPrincipal O)
		{
			FList.Add(O);
		}
		protected internal TElWebDAVPrincipal GetObject(int Index)
		{
		TElWebDAVPrincipal Result = default(TElWebDAVPrincipal);
			// An out-of-range Index throws from ArrayList, and a non-principal entry gives null.
			Result = FList[Index] as TElWebDAVPrincipal;
			return Result;
		}
		protected internal int GetCount()
		{
		int Result = 0;
			Result = FList.Count;
			return Result;
		}
		public TElWebDAVPrincipalList() : base()
		{
			FList = new ArrayList();
		}
		public override void Destroy()
		{
			// Frees the principals while FList still exists.
			Clear();
			object ListRef = FList;
			SBUtils.__Global.FreeAndNil(ref ListRef);
			FList = (ArrayList)ListRef;
			base.Destroy();
		}
		public void Clear()
		{
			int I = 0;
			TElWebDAVPrincipal CurPrincipal = null;
			// With an empty list this is -1, so the guarded loop never runs.
			int _stmp1 = FList.Count - 1;
			I = 0;
			if (I <= _stmp1)
			{
				do
				{
					CurPrincipal = FList[I] as TElWebDAVPrincipal;
					object CurPrincipalRef = CurPrincipal;
					SBUtils.__Global.FreeAndNil(ref CurPrincipalRef);
					CurPrincipal = (TElWebDAVPrincipal)CurPrincipalRef;
					I++;
				} while (!(I == (_stmp1 + 1)));
			}
			FList.Clear();
		}
		[System.Runtime.CompilerServices.IndexerName("Principals")]
		public TElWebDAVPrincipal this[int Index]
		{
			get { return GetObject(Index); }
		}
		
		public int Count
		{
			get { return GetCount(); }
		}
	}

	public class TElCardDavReportContext
	{
		public TElWebDAVMultistatusResponse Resp;
		public int Position;
	}

}
