/*
 * Keeps a thread-shared table that maps integer error codes to description strings. Entries stay
 * sorted by code in an ArrayList so Find can binary-search them; Add and GetDescription take the
 * critical section and call Find inside it, and Destroy frees every entry, then the list, then the
 * lock.
 */
using SBBaseClasses;
using SBThreading;
using SBLists;
using SBUtils;
using SBStrUtils;
namespace SBErrors
{
	class TElErrorList : TSBDisposableBase
	{
		private ArrayList FEntries;
		private TElCriticalSection FLock;
		/// <summary>
		/// Binary search that also yields the insertion point: on a match it keeps moving left, so
		/// Index ends at the first entry whose Code is at least the target. For codes 10, 20, 30,
		/// searching 20 returns true with Index 1 and searching 25 returns false with Index 2.
		/// Callers must hold FLock.
		/// </summary>
		internal bool Find(int Code, out int Index)
		{
			int L, H, I;
			bool Result = false;
			L = 0;
			H = FEntries.Count - 1;
			while (L <= H)
			{
				I = (L + H) >> 1;
				int C;
				C = (FEntries[I] as TElErrorEntry).Code - Code;
				if (C < 0)
				{
					L = I + 1;
				}
				else
				{
					H = I - 1;
					if (C == 0)
					{
						Result = true;
					}
				}
			}
			Index = L;
			return Result;
		}

		public TElErrorList() : base()
		{
			FEntries = new ArrayList();
			FLock = new TElCriticalSection();
		}

		public override void Destroy()
		{
			FLock.Acquire();
			int i;
			TElErrorEntry Entry;
			object Obj;
			for (i = 0; i <= FEntries.Count - 1; i++)
			{
				Entry = FEntries[i] as TElErrorEntry;
				FEntries[i] = null;
				{
					Obj = Entry;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Entry = (TElErrorEntry)Obj;
				}
			}
			Obj = FEntries;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEntries = (ArrayList)Obj;
			FLock.Release();
			Obj = FLock;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FLock = (TElCriticalSection)Obj;
			base.Destroy();
		}

		public void Add(int Code, string Description)
		{
			FLock.Acquire();
			try
			{
				int Index;
				// A code already present is left unchanged, so the first description added for it
				// is kept.
				if (Find(Code, out Index))
				{
				}
				else
				{
					TElErrorEntry Entry;
					Entry = new TElErrorEntry(Code, Description);
					FEntries.Insert(Index, Entry);
				}
			}
			finally
			{
				FLock.Release();
			}
		}

		public string GetDescription(int Code)
		{
			FLock.Acquire();
			try
			{
				int Index;
				if (Find(Code, out Index))
				{
					return (FEntries[Index] as TElErrorEntry).Description;
				}
				else
				{
					return SBStrUtils.__Global.EmptyString;
				}
			}
			finally
			{
				FLock.Release();
			}
		}
	}

	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	class TElErrorEntry
	{
		private int FCode;
		private string FDescription;
		public TElErrorEntry(int ACode, string ADescription)
		{
			FCode = ACode;
			FDescription = ADescription;
		}

		public int Code
		{
			get
			{
				return FCode;
			}
		}

		public string Description
		{
			get
			{
				return FDescription;
			}
		}
	}
}
