/*
 * Holds data storage objects in a visible list and a hidden list. Count and the indexer see only
 * visible objects, while Clear and Destroy free the objects in both lists, so the list owns every
 * object added to it.
 */
using System;

using SBBaseClasses;
using SBLists;
using SBUtilsCore;
using SBDataStorage;

namespace SBDataStorage
{
	public class TElDataStorageObjectList : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Visible objects; indexes passed to Hide and the indexer refer to this list.
		/// </summary>
		protected internal ArrayList FList;
		
		protected internal ArrayList FHiddenList;

		protected internal void Add(TElCustomDataStorageObject O)
		{
			FList.Add(O);
		}

		/// <summary>
		/// Moves the object at a visible index to the hidden list, shifting later indexes down.
		/// Example: with A, B, C visible, Hide(1) leaves A, C visible and Count 2, with B kept
		/// hidden.
		/// </summary>
		protected internal void Hide(int Index)
		{
			FHiddenList.Add(FList[Index]);
			FList.RemoveAt(Index);
		}
		
		protected internal TElCustomDataStorageObject GetObject(int Index)
		{
			TElCustomDataStorageObject result;
			// Yields null when the entry is not a TElCustomDataStorageObject.
			result = (FList[Index]) as TElCustomDataStorageObject;

			return result;
		}
		
		protected internal int GetCount()
		{
			int result;
			result = FList.Count;
			return result;
		}

		public TElDataStorageObjectList() : base()
		{
			FList = new ArrayList();
			FHiddenList = new ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object localObj;
			localObj = FList;
			SBUtils.__Global.FreeAndNil(ref localObj);
			FList = (ArrayList)localObj;
			localObj = FHiddenList;
			SBUtils.__Global.FreeAndNil(ref localObj);
			FHiddenList = (ArrayList)localObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Frees every visible and hidden object before emptying both lists; Destroy calls it
		/// before freeing the lists themselves.
		/// </summary>
		public void Clear()
		{
			int I;
			for (I = 0; I <= FList.Count - 1; I++)
			{
				((TElCustomDataStorageObject)(FList[I])).Free();

			}
			FList.Clear();
			for (I = 0; I <= FHiddenList.Count - 1; I++)
			{
				((TElCustomDataStorageObject)(FHiddenList[I])).Free();

			}
			FHiddenList.Clear();
		}
		
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public TElCustomDataStorageObject this[int Index]
		{
			get
			{
				return GetObject(Index);
			}
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
		
	}
}
