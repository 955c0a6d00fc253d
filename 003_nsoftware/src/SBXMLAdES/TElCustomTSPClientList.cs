using System;

using SBUtils;
using SBTSPClient;

namespace SBXMLAdES
{
	/// <summary>
	///  List of TSP clients
	/// </summary>
	public class TElCustomTSPClientList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElCustomTSPClient instances only; Add skips null, but Insert stores whatever it
		/// is given.
		/// </summary>
		protected internal SBLists.ArrayList FTSPClients;
		/// <summary>
		/// When true, Delete and Clear free each client before removing it, so a client must not be
		/// freed elsewhere or sit in two owning lists.
		/// </summary>
		protected internal bool FOwnItems;

		protected internal int GetCount()
		{
			int Result = FTSPClients.Count;
			return Result;
		}
		
		protected internal TElCustomTSPClient GetTSPClient(int Index)
		{
			TElCustomTSPClient Result;

			if ((Index >= 0) && (Index < Count))
				Result = FTSPClients[Index] as TElCustomTSPClient;
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);

			return Result;
		}

		/// <summary>
		///  Created an empty list of TSP clients
		/// </summary>
		/// <param name="AOwnItems">
		///  True if the instanced list is the owner of TSP clients. The list will
		///  free owned TSP clients when it is being destroyed.
		/// </param>
		public TElCustomTSPClientList(bool AOwnItems)
			: base()
		{
			FTSPClients = new SBLists.ArrayList();
			FOwnItems = AOwnItems;
		}
		
		/// <summary>
		///  Destroys the instance of the list of TSP clients and clears its contents
		/// </summary>
		public override void Destroy()
		{
			// Clear runs first so owned clients are freed while the list still exists.
			Clear();
			object Tmp = FTSPClients;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FTSPClients = (SBLists.ArrayList)Tmp;

			base.Destroy();
		}
		
		/// <summary>
		///  Appends the supplied TSP client to the list
		/// </summary>
		/// <param name="ATSPClient">
		///  TSP client to append
		/// </param>
		/// <returns>
		///  Index of the newly appended item
		/// </returns>
		public int Add(TElCustomTSPClient ATSPClient)
		{
			int Result;

			// A null client is not stored; -1 is returned instead of an index.
			if (ATSPClient != null)
				Result = FTSPClients.Add(ATSPClient);
			else
				Result = -1;
			return Result;
		}

		/// <summary>
		///  Inserts the supplied TSP client into the list at the specified zero-based position
		/// </summary>
		/// <param name="Index">
		///  The zero-based position to insert the TSP client at
		/// </param>
		/// <param name="ATSPClient">
		///  TSP client to insert
		/// </param>
		public void Insert(int Index, TElCustomTSPClient ATSPClient)
		{
			// No null or range check here, unlike Add and Delete; bounds are left to the
			// underlying list.
			FTSPClients.Insert(Index, ATSPClient);
		}

		/// <summary>
		///  Deletes TSP client at the specified zero-based position from the list
		/// </summary>
		/// <param name="Index">
		///  The zero-based index of the TSP client to delete
		/// </param>
		public void Delete(int Index)
		{
			if ((Index >= 0) && (Index < Count))
			{
				// The client is freed before RemoveAt, so the slot still refers to it when Free
				// runs.
				if (FOwnItems)
					(FTSPClients[Index] as TElCustomTSPClient).Free();
				FTSPClients.RemoveAt(Index);
			}
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		///  Deletes all TSP clients from the list and frees memory allocated for them
		/// </summary>
		public void Clear()
		{
			// Items are freed only when the list owns them; otherwise Clear just drops the
			// references.
			if (FOwnItems)
				for (int i = 0; i <= FTSPClients.Count-1; i++)
				{
					(FTSPClients[i] as TElCustomTSPClient).Free();
					// The freed slot is nulled so no later reader sees a freed client before the
					// final Clear.
					FTSPClients[i] = null;
				}

			FTSPClients.Clear();
		}

		/// <summary>
		///  Number of TSP clients in the list
		/// </summary>
		public int Count
		{
			get { return GetCount(); }
		}

		public bool OwnItems
		{
			get { return FOwnItems; }
		}

		/// <summary>
		///  TSP clients in the list
		/// </summary>
		/// <param name="Index">
		///  The zero-based index of the TSP client to access
		/// </param>
		[System.Runtime.CompilerServices.IndexerName("TSPClients")]
		public TElCustomTSPClient this[int Index]
		{
			get { return GetTSPClient(Index); }
		}
	}
}
