/*
 * Keeps a Box user's group memberships as a lazily loaded list of TElBoxGroupMembership objects,
 * and frees the objects it holds. Reading Count or the indexer for the first time calls Refresh.
 * Refresh asks the storage, reached through the owner, for the user's memberships and rebuilds the
 * list, reusing objects whose IDs are already present. Join creates a membership on the server and
 * adds the returned object both here and to the group's member list. Clear and Destroy free the
 * held objects, while Remove only drops a reference.
 */
using System;
using System.Collections;

using SBBaseClasses;
using SBDumper;
using SBJSON;
using SBStrUtils;
using SBUtils;

namespace SBBoxDataStorage {



	public class TElBoxGroupMemberships : TSBDisposableBase {



		/// <summary>
		/// Null until Refresh or AddMembership first fills it, and a null value is what makes
		/// GetCount and GetItem fetch from the server. Once set it stays non-null, even when empty,
		/// until Destroy frees it.
		/// </summary>
		protected internal ArrayList FList;
		protected internal TElBoxUser FOwner;


		protected internal TElBoxGroupMembership AddMembership(TElJsonObject Data) {
            if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && (Data != null)) 
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupMemberships", "AddMembership", ("Data: " + Data.Text));
			TElBoxGroupMembership Result = new TElBoxGroupMembership(FOwner);
			try {
				Result.Load(Data, false);
				if(FList == null)
					FList = new ArrayList();
				FList.Add(Result);
			} catch {
				object TempObj = Result;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Result = (TElBoxGroupMembership)TempObj;
				throw;
			}
			return Result;
		}


		protected internal void Clear() {
			if(FList == null ? true : FList.Count == 0)
				return;
			int index = FList.Count - 1;
			int tempLimit = 0;
			if(tempLimit <= index) {
				index++;
				do {
					TElBoxGroupMembership Item = FList[tempLimit] as TElBoxGroupMembership;
					if(Item != null) {
						// The slot is set to null before the object is freed, so the list never
						// points at a freed object while the loop runs. FList.Clear then drops the
						// empty slots.
						FList[tempLimit] = null;
						object TempObj = Item;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Item = (TElBoxGroupMembership)TempObj;
					}
					tempLimit++;
				} while(tempLimit != index);
			}
			FList.Clear();
		}


		protected internal int GetCount() {
			if(FList == null)
				Refresh();
			return FList.Count;
		}


		protected internal TElBoxGroupMembership GetItem(int Index) {
			if(FList == null)
				Refresh();
			return FList[Index] as TElBoxGroupMembership;
		}


		protected internal TElBoxDataStorage GetStorage() {
			if(FOwner == null)
				throw new EElBoxDataStorageError(0x1F813, (string)("Box data storage not found"));
			return FOwner.GetStorage();
		}


		/// <summary>
		/// Scans the list in order and returns the position of the first membership whose ID
		/// matches, or -1. Null slots, such as those Refresh empties while rebuilding, are skipped,
		/// so an ID that appears twice in one response cannot be matched to the same object twice.
		/// </summary>
		protected internal int IndexOf(string ID) {
			if(FList != null && !(FList.Count == 0)) {
				int index = FList.Count - 1;
				int tempLimit = 0;
				if(tempLimit <= index) {
					index++;
					do {
						if((FList[tempLimit] as TElBoxGroupMembership) is TElBoxGroupMembership) {
							TElBoxGroupMembership Membership = FList[tempLimit] as TElBoxGroupMembership;
							if(SBStrUtils.__Global.StringEquals(Membership.ID, ID))
								return tempLimit;
						}
						tempLimit++;
					} while(tempLimit != index);
				}
			}
			return -1;
		}


		/// <summary>
		/// Only the reference is removed; the object is not freed, and this collection no longer
		/// frees it.
		/// </summary>
		protected internal void Remove(TElBoxGroupMembership Membership) {
			if(FList != null)
				FList.Remove(Membership);
		}


		public TElBoxGroupMemberships(TElBoxUser AOwner) : base() {
			FOwner = AOwner;
			FList = null;
		}


		public override void Destroy() {
			Clear();
			object TempObj = FList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FList = (ArrayList)TempObj;
			// The owner is only unlinked, not freed.
			FOwner = null;
			base.Destroy();
		}


		public TElBoxGroupMembership Join(TElBoxGroup Group) {
			// The request body has the form {"user":{"id":owner ID},"group":{"id":group ID}}.
			TElJsonObject reqData = new TElJsonObject();
			try {
				TElJsonObject usrData = new TElJsonObject();
				reqData["user"] = usrData;
				usrData.SetStringValue("id", FOwner.ID);
				usrData = new TElJsonObject();
				reqData["group"] = usrData;
				usrData.SetStringValue("id", Group.ID);
				TElJsonObject respData = GetStorage().MembershipCreate(reqData, SBStrUtils.__Global.EmptyString);
				try {
					TElBoxGroupMembership Result = AddMembership(respData);
					// The same response also updates the group's member list; if AddMembership
					// throws first, the group is left unchanged.
					Group.Members.AddMember(respData);
					return Result;
				} finally {
                    object TempObj = respData;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    respData = (TElJsonObject)TempObj;
                }
			} finally {
				object TempObj = reqData;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                reqData = (TElJsonObject)TempObj;
			}
		}


		/// <summary>
		/// Entries that are not objects, whose type is not group_membership, or whose id is empty
		/// are skipped. Example: if the list holds A and B and the response lists B and C, B is
		/// reloaded in place, C is created, and the later Clear frees only A.
		/// </summary>
		public void Refresh() {
			TElJsonObject resp = GetStorage().MembershipListByUser(FOwner.ID, SBStrUtils.__Global.EmptyString);
			try {
				TElJsonArray Entries = resp.GetArrayIfExists("entries");
				if(Entries == null)
					throw new EElBoxDataStorageError(0x1F82D, (string)("Invalid server response received"));
				// If a list already exists and the response has no entries, the old items are
				// freed and the empty list is kept. If there is no list yet, the code below
				// installs an empty one instead.
				if(FList != null && Entries.Length == 0) {
					Clear();
					return;
				}
				ArrayList List = new ArrayList();
				List.Capacity = Entries.Length;
				int EntryCount = Entries.Length;
				for(int tempLimit = 0; tempLimit < EntryCount; tempLimit++) {
					TElJsonObject Data = Entries.GetObjectIfExists(tempLimit);
					if(Data == null)
						continue;
					string ObjType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
					if(SBStrUtils.__Global.StringEquals(ObjType, "group_membership")) {
						string ItemID = Data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
						if(!SBStrUtils.__Global.StringIsEmpty(ItemID)) {
							int FoundAt;
							if(FList == null)
								FoundAt = -1;
							else
								FoundAt = IndexOf(ItemID);
							TElBoxGroupMembership Membership;
							if(FoundAt < 0) {
								Membership = new TElBoxGroupMembership(FOwner);
								try {
									Membership.Load(Data, false);
								} catch(Exception E) {
									// The global handler decides whether to rethrow; otherwise the
									// failing entry is freed and skipped.
									if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										throw;
									object TempObj = Membership;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									Membership = (TElBoxGroupMembership)TempObj;
									continue;
								}
							} else  {
								Membership = FList[FoundAt] as TElBoxGroupMembership;
								// Setting the old slot to null moves ownership into the new list,
								// so the Clear below does not free a reused object.
								FList[FoundAt] = null;
								try {
									Membership.Load(Data, true);
								} catch(Exception E) {
									if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										throw;
									object TempObj = Membership;
									SBUtils.__Global.FreeAndNil(ref TempObj);
									Membership = (TElBoxGroupMembership)TempObj;
									continue;
								}
							}
							List.Add(Membership);
						}
					}
				}
				// Clear frees the old items that were not reused, then the old list object is
				// freed before the new one replaces it.
				Clear();
				object TempObj2 = FList;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FList = (ArrayList)TempObj2;
				FList = List;
			} finally {
				// The response is freed whether or not the rebuild succeeded.
				object TempObj = resp;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				resp = (TElJsonObject)TempObj;
			}
		}


		/// <summary>
		/// On a collection not yet loaded, reading Count triggers a server request through Refresh.
		/// </summary>
		public int Count {
			get {
				return GetCount();
			}
		}


		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElBoxGroupMembership this[int Index] {
			get {
				return GetItem(Index);
			}
		}
	}

}
