/*
 * Keeps the members of one Box group as a list of TElBoxGroupMember objects that it owns and
 * frees. The list stays null until Count or the indexer first reads it, which runs Refresh to
 * fetch the group's memberships through the owner's storage. Refresh reuses existing members by ID
 * and then swaps in a new list. Add creates a membership on the server, appends it through
 * AddMember and also records it in the user's memberships.
 */
using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBArrayList;
using SBStrUtils;
using SBDumper;
using SBRDN;
using SBJSON;
using SBJSONBase;
using SBJSONConst;
using SBJSONUtils;
using SBBoxConstants;
using SBBoxUtils;
using SBBoxTypes;
using i3Strings;
#pragma warning disable 1591

namespace SBBoxDataStorage
{
	public class TElBoxGroupMembers : TSBDisposableBase
	{
		protected internal System.Collections.ArrayList FList;
		protected internal TElBoxGroup FOwner;
		
		/// <summary>
		/// Builds a member from server JSON and appends it. If Load throws, the new member is freed
		/// and the error rethrown, so the list never holds a half-loaded member. Because this
		/// creates the list when it is missing, later Count and indexer calls no longer run
		/// Refresh.
		/// </summary>
		protected internal TElBoxGroupMember AddMember(TElJsonObject Data)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Data != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage",
					"TElBoxGroupMembers", "AddMember", "Data: " + Data.Text);
			
			TElBoxGroupMember result = new TElBoxGroupMember(FOwner);
			try
			{
				result.Load(Data,false);
				if (FList == null)
                    FList = new System.Collections.ArrayList();

				FList.Add(result);
			}
			catch (System.Exception )
			{
				object tempObject15 = result;
				SBUtils.__Global.FreeAndNil(ref tempObject15);
				result = (TElBoxGroupMember)tempObject15;
				throw;
			}
			return result;
		}
		
		protected internal void Clear()
		{
			if (FList != null)
			{
				// Null slots are skipped, so members that Refresh has already moved out are not
				// freed.
				for (int i = 0, stop = FList.Count; i < stop; ++i)
				{
					TElBoxGroupMember tempVar;
					tempVar = FList[i] as TElBoxGroupMember;
					if (tempVar != null)
					{
						FList[i] = null;
						object tempObject17 = tempVar;
						SBUtils.__Global.FreeAndNil(ref tempObject17);
						tempVar = (TElBoxGroupMember)tempObject17;
					}
				}
				FList.Clear();
			}
		}
		
		/// <summary>
		/// On a never-loaded list, reading the count first fetches it from the server. An empty
		/// response still leaves a non-null, empty list.
		/// </summary>
		protected internal int GetCount()
		{
			if (FList == null)
			{
				this.Refresh();
			}
			return FList.Count;
		}
		
		protected internal TElBoxGroupMember GetItem(int Index)
		{
			if (FList == null)
			{
				Refresh();
			}
			return FList[Index] as TElBoxGroupMember;
		}
		
		protected internal TElBoxDataStorage GetStorage()
		{
			if (FOwner == null)
				throw new EElBoxDataStorageError(129043, "Box data storage not found");

			return FOwner.GetStorage();
		}
		
		/// <summary>
		/// Linear search that returns the first slot whose member has this ID, or -1; null slots
		/// never match.
		/// </summary>
		protected internal int IndexOf(string ID)
		{
			if (FList != null && FList.Count > 0)
			{
				for (int i = 0, stop = FList.Count; i < stop; ++i)
				{
					TElBoxGroupMember tempVar;
					tempVar = FList[i] as TElBoxGroupMember;
					if (tempVar != null && SBStrUtils.__Global.StringEquals(tempVar.ID, ID))
						return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Takes the member out of the list without freeing it.
		/// </summary>
		protected internal void Remove(TElBoxGroupMember Member)
		{
			if (FList != null)
                FList.Remove(Member);
		}
		
		public TElBoxGroupMembers(TElBoxGroup AOwner) 
		{
			FOwner = AOwner;
			FList = null;
		}

		public override void Destroy()
		{
			Clear();
			object tempObject20 = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject20);
			FList = (System.Collections.ArrayList)tempObject20;
			FOwner = null;
			base.Destroy();
		}
		
		public TElBoxGroupMember Add(TElBoxUser User)
		{
			TElJsonObject Data = new TElJsonObject();
			try
			{
				TElJsonObject groupData;
				groupData = new TElJsonObject();
				Data["user"] = groupData;
				groupData.SetStringValue("id",User.ID);
				groupData = new TElJsonObject();
				Data["group"] = groupData;
				groupData.SetStringValue("id",FOwner.ID);
				TElJsonObject result;
				// The request body has the shape {"user":{"id":...},"group":{"id":...}}. The
				// membership the server returns is loaded into this list and into the user's
				// memberships before it is freed.
				result = GetStorage().MembershipCreate(Data, SBStrUtils.__Global.EmptyString);
				try
				{
					TElBoxGroupMember temp;
					temp = AddMember(result);
					User.Memberships.AddMembership(result);
					return temp;
				}
				finally
				{
					object tempObject22 = result;
					SBUtils.__Global.FreeAndNil(ref tempObject22);
					result = (TElJsonObject)tempObject22;
				}
			}
			finally
			{
				object tempObject21 = Data;
				SBUtils.__Global.FreeAndNil(ref tempObject21);
				Data = (TElJsonObject)tempObject21;
			}
		}

		public void Refresh()
		{
			TElBoxGroupMembers tempWith1 = this;
			
			TElJsonObject Root;
			Root = tempWith1.GetStorage().MembershipListByGroup(FOwner.ID,SBStrUtils.__Global.EmptyString);
			try
			{
				TElJsonArray Entries;
				Entries = Root.GetArrayIfExists("entries");
				if (Entries == null)
					throw new EElBoxDataStorageError(129069, "Invalid server response received");
				// An empty entries array on a list that is already loaded frees every member and
				// keeps the list, now empty.
				if (FList != null && Entries.Length == 0)
				{
					tempWith1.Clear();
					return;
				}
				System.Collections.ArrayList NewList;
				NewList = new System.Collections.ArrayList();
				NewList.Capacity = Entries.Length;
				for (int i = 0, stop = Entries.Length; i < stop; ++i)
				{
					TElJsonObject Entry;
					// Entries are skipped when they are not objects, are not of type
					// "group_membership", or have no id.
					Entry = Entries.GetObjectIfExists(i);
					if (Entry == null)
						continue;
						
					string tempString;
					tempString = Entry.GetStringValue("type",SBStrUtils.__Global.EmptyString);
					if (!SBStrUtils.__Global.StringEquals(tempString,"group_membership"))
						continue;
						
					tempString = Entry.GetStringValue("id",SBStrUtils.__Global.EmptyString);
					if (SBStrUtils.__Global.StringIsEmpty(tempString))
						continue;
					
					int StorageIndex;
					// A member whose ID is already held is updated in place; any other entry gets
					// a new member.
					if (FList == null)
						StorageIndex = -1;
					else
						StorageIndex = tempWith1.IndexOf(tempString);
					TElBoxGroupMember re_1;
					if (StorageIndex < 0)
					{
						re_1 = new TElBoxGroupMember(FOwner);
						try
						{
							re_1.Load(Entry,false);
						}
						catch (System.Exception E_1)
						{
							// When the default handler asks for no rethrow, the failed member is
							// freed and the entry is dropped.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E_1,tempWith1.InternalObjectID))
								throw;
							object tempObject24 = re_1;
							SBUtils.__Global.FreeAndNil(ref tempObject24);
							re_1 = (TElBoxGroupMember)tempObject24;
							continue;
						}
					}
					else
					{
						re_1 = FList[StorageIndex] as TElBoxGroupMember;
						// Nulling the old slot hands the member over to NewList, so the Clear
						// below does not free it. A second entry with the same ID then finds no
						// match and gets a new member.
						FList[StorageIndex] = null;
						try
						{
							re_1.Load(Entry,true);
						}
						catch (System.Exception E_2)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E_2,tempWith1.InternalObjectID))
								throw;
							object tempObject26 = re_1;
							SBUtils.__Global.FreeAndNil(ref tempObject26);
							re_1 = (TElBoxGroupMember)tempObject26;
							continue;
						}
					}
					NewList.Add(re_1);
				}
				// Clear frees the members the response no longer lists; then the old list is freed
				// and replaced.
				tempWith1.Clear();
				object tempObject28 = FList;
				SBUtils.__Global.FreeAndNil(ref tempObject28);
				FList = (System.Collections.ArrayList)tempObject28;
				FList = NewList;
			}
			finally
			{
				object tempObject25 = Root;
				SBUtils.__Global.FreeAndNil(ref tempObject25);
				Root = (TElJsonObject)tempObject25;
			}
		}
		
		public int Count
		{
			get
			{
				return GetCount();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElBoxGroupMember this[int Index]
		{
			get
			{
				return GetItem(Index);
			}
		}
	}

}
