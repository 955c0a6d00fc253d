/*
 * Fetches the member list of a shared folder and the contents of a storage folder through paged
 * JSON POST requests. The two sharing methods build a request body and send it with PerformPost.
 * They turn each entry of the response's users, groups and invitees arrays into membership info
 * objects, append them to the caller's list, and return a cursor and a more-pages flag that the
 * caller passes to the continue method. DSList drives the file listing: it reads its options from
 * TDSListParameters and pages through FilesListFolder and FilesListFolderContinue until no pages
 * remain or the file limit is reached. Unless passthrough or embedded-metadata mode is on, it then
 * lists the metadata folder and combines the two lists. JSON objects and temporary lists are
 * released in finally blocks, and debug output is written only when a dumper is set and not
 * disabled.
 */
using System;
using System.Collections;

using System.IO;

using SBDataStorage;
using SBJSON;
using SBDumper;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage: TElCustomDataStorage
	{
		#region Protected methods on building requests

		/// <summary>
		/// Fetches one page of members of the shared folder named by SharedFolderID and appends
		/// them to List, which is not cleared first. Entries are added in the order users, groups,
		/// invitees. Cursor and HasMore are outputs only: their incoming values are overwritten.
		/// The caller reads further pages by passing Cursor to SharingListFolderMembersContinue
		/// while HasMore is true.
		/// </summary>
		protected internal void SharingListFolderMembers(string SharedFolderID, SBBaseClasses.TElSet Actions, int Limit, ArrayList List, ref string Cursor, ref bool HasMore)
		{
			// Every dump call sits behind this null-and-level check, so no log strings are built
			// while debugging output is off.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}

			// Request body, released in the outer finally after the response has been handled,
			// whether or not the request throws.
			TElJsonObject obj = new TElJsonObject();
			try
			{
				obj.SetStringValue("shared_folder_id", SharedFolderID);
				if (Actions != new object[]{})
				{
					// The array built from Actions is held in a local and released in the inner
					// finally once it has been attached to the request body, even if SetArray
					// throws.
					TElJsonArray actions = __Global.Gn(Actions);
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "Actions: " + actions.Write());
					try
					{
						obj.SetArray("actions", actions);
					}
					finally
					{
						object tmp0 = actions;
						SBUtils.__Global.FreeAndNil(ref tmp0);
						actions = (TElJsonArray)tmp0;
					}
				}
				// Limit is sent as given, with no range check in this method.
				obj.SetIntegerValue("limit", Limit);

				// The parsed response is owned here and freed in the finally below. 200, the HTTP
				// OK status, is passed as the status argument.
				TElJsonEntity res = PerformPost("https://api.dropboxapi.com/2/sharing/list_folder_members", obj, "application/json", 200, false);
				try
				{
					// A response that is not a JSON object, for example a bare array, is rejected
					// with error 129060 before any entry is added to List.
					if (!(res is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

					// A missing users key yields null and the whole section is skipped. The same
					// holds for groups and invitees, so a response with none of the three adds
					// nothing.
					TElJsonArray arr = (res as TElJsonObject).GetArrayIfExists("users");
				    TElDropboxUserMembershipInfo userInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_1 = (arr.Length - 1); i <= ubound_1; i++)
						{
							// Array items that are not JSON objects are skipped without error,
							// even when LiberalMode is off.
							if (arr[i] is TElJsonObject)
							{
								// A new info object is created for each entry and added to List
								// only after LoadFromJSON succeeds, so a half-loaded entry is not
								// appended.
								userInfo = new TElDropboxUserMembershipInfo();
								try
								{
									userInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(userInfo);
								}
								catch (Exception E)
								{
									// On a load failure the exception is logged and the unfinished
									// object is freed, then LiberalMode decides. When set, the
									// entry is dropped and the loop moves to the next item.
									// Otherwise the call fails with error 129060, and entries
									// added earlier stay in List.
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E);

									object tmp = userInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									userInfo = (TElDropboxUserMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// Groups are read under the same per-entry rules as users and are appended
					// after them.
					arr = (res as TElJsonObject).GetArrayIfExists("groups");
				    TElDropboxGroupMembershipInfo groupInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_2 = (arr.Length - 1); i <= ubound_2; i++)
						{
							if (arr[i] is TElJsonObject)
							{
								groupInfo = new TElDropboxGroupMembershipInfo();
								try
								{
									groupInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(groupInfo);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E);

									object tmp = groupInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									groupInfo = (TElDropboxGroupMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// Invitees follow the same rules and are appended last.
					arr = (res as TElJsonObject).GetArrayIfExists("invitees");
				    TElDropboxInviteeMembershipInfo inviteeInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_3 = (arr.Length - 1); i <= ubound_3; i++)
						{
							if (arr[i] is TElJsonObject)
							{
								inviteeInfo = new TElDropboxInviteeMembershipInfo();
								try
								{
									inviteeInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(inviteeInfo);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", E);

									object tmp = inviteeInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									inviteeInfo = (TElDropboxInviteeMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// The cursor defaults to an empty string when absent, and HasMore is derived
					// only from its length. A cursor of "abc" gives HasMore true; a missing cursor
					// gives "" and HasMore false.
					string tmpStr = (res as TElJsonObject).GetStringValue("cursor", "");
					Cursor = tmpStr;
					HasMore = (Cursor == null ? 0 : Cursor.Length) > 0;
				}
				finally
				{
					// The response is freed here on both the normal and the exception path.
					object tmp0 = res;
					SBUtils.__Global.FreeAndNil(ref tmp0);
					res = (TElJsonEntity)tmp0;
				}
			}
			finally
			{
				object tmp1 = obj;
				SBUtils.__Global.FreeAndNil(ref tmp1);
				obj = (TElJsonObject)tmp1;
			}

			// Logging runs after the request objects are freed. It walks the whole of List, so
			// entries the caller placed there before this call are logged too. Items of other
			// types produce no lines.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "List:");
					for (int i = 0, ubound_4 = (List.Count - 1); i <= ubound_4; i++)
					{
						// The type test picks which fields to log; each branch prints the fields
						// of its own member type.
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxUserMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "UserAccountID: " + (List[i] as TElDropboxUserMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "UserTeamMemberID: " + (List[i] as TElDropboxUserMembershipInfo).UserTeamMemberID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "Initials: " + (List[i] as TElDropboxUserMembershipInfo).Initials);
						}
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxGroupMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "GroupName: " + (List[i] as TElDropboxGroupMembershipInfo).GroupName);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "GroupID: " + (List[i] as TElDropboxGroupMembershipInfo).GroupID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "Initials: " + (List[i] as TElDropboxGroupMembershipInfo).Initials);
						}
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxInviteeMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "InviteeEmail: " + (List[i] as TElDropboxInviteeMembershipInfo).InviteeEmail);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "Initials: " + (List[i] as TElDropboxInviteeMembershipInfo).Initials);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "UserAccountID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembers", "UserTeamMemberID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
						}
					}
				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembersContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Fetches the page that follows Cursor, the value returned by SharingListFolderMembers or
		/// by an earlier call of this method. The response is parsed exactly as for the first page
		/// and appended to List. The returned NewCursor and HasMore feed the next call.
		/// </summary>
		protected internal void SharingListFolderMembersContinue(string Cursor, ArrayList List, ref string NewCursor, ref bool HasMore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Cursor: " + Cursor);

			TElJsonObject obj = new TElJsonObject();
			try
			{
				// The body carries only the cursor; folder ID, actions and limit are not sent
				// again.
				obj.SetStringValue("cursor", Cursor);

				// The response from the continue endpoint is owned here and freed in the finally
				// below.
				TElJsonEntity res = PerformPost("https://api.dropboxapi.com/2/sharing/list_folder_members/continue", obj, "application/json", 200, false);
				try
				{
					if (!(res is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

					// From here parsing matches SharingListFolderMembers entry for entry.
					// Non-object items are skipped, failed entries are freed, and LiberalMode
					// chooses between skipping them and raising error 129060.
					TElJsonArray arr = (res as TElJsonObject).GetArrayIfExists("users");
				    TElDropboxUserMembershipInfo userInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_1 = (arr.Length - 1); i <= ubound_1; i++)
						{
							if (arr[i] is TElJsonObject)
							{
								userInfo = new TElDropboxUserMembershipInfo();
								try
								{
									userInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(userInfo);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);

									object tmp = userInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									userInfo = (TElDropboxUserMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					arr = (res as TElJsonObject).GetArrayIfExists("groups");
				    TElDropboxGroupMembershipInfo groupInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_2 = (arr.Length - 1); i <= ubound_2; i++)
						{
							if (arr[i] is TElJsonObject)
							{
								groupInfo = new TElDropboxGroupMembershipInfo();
								try
								{
									groupInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(groupInfo);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);

									object tmp = groupInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									groupInfo = (TElDropboxGroupMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					arr = (res as TElJsonObject).GetArrayIfExists("invitees");
				    TElDropboxInviteeMembershipInfo inviteeInfo;
				    if (arr != null)
					{
						for (int i = 0, ubound_3 = (arr.Length - 1); i <= ubound_3; i++)
						{
							if (arr[i] is TElJsonObject)
							{
								inviteeInfo = new TElDropboxInviteeMembershipInfo();
								try
								{
									inviteeInfo.LoadFromJSON(arr[i] as TElJsonObject);
									List.Add(inviteeInfo);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);

									object tmp = inviteeInfo;
									SBUtils.__Global.FreeAndNil(ref tmp);
									inviteeInfo = (TElDropboxInviteeMembershipInfo)tmp;

									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// NewCursor receives the response cursor or an empty string, and HasMore is
					// true exactly when it is non-empty. The incoming Cursor parameter is left
					// unchanged.
					string tmpStr = (res as TElJsonObject).GetStringValue("cursor", "");
					NewCursor = tmpStr;
					HasMore = (NewCursor == null ? 0 : NewCursor.Length) > 0;
				}
				finally
				{
					object tmp0 = res;
					SBUtils.__Global.FreeAndNil(ref tmp0);
					res = (TElJsonEntity)tmp0;
				}
			}
			finally
			{
				object tmp1 = obj;
				SBUtils.__Global.FreeAndNil(ref tmp1);
				obj = (TElJsonObject)tmp1;
			}

			// Logs every item in List after the request, as SharingListFolderMembers does.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "List:");
					for (int i = 0, ubound_4 = (List.Count - 1); i <= ubound_4; i++)
					{
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxUserMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserAccountID: " + (List[i] as TElDropboxUserMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserTeamMemberID: " + (List[i] as TElDropboxUserMembershipInfo).UserTeamMemberID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[i] as TElDropboxUserMembershipInfo).Initials);
						}
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxGroupMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "GroupName: " + (List[i] as TElDropboxGroupMembershipInfo).GroupName);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "GroupID: " + (List[i] as TElDropboxGroupMembershipInfo).GroupID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[i] as TElDropboxGroupMembershipInfo).Initials);
						}
						if (List[i] as SBBaseClasses.TSBDisposableBase is TElDropboxInviteeMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "InviteeEmail: " + (List[i] as TElDropboxInviteeMembershipInfo).InviteeEmail);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[i] as TElDropboxInviteeMembershipInfo).Initials);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserAccountID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserTeamMemberID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
						}
					}
				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		#endregion
		
		#region Protected methods overrides
		
		/// <summary>
		/// Lists the objects under a folder into ObjList, replacing its previous contents, and
		/// merges in metadata entries unless passthrough or embedded-metadata mode is active.
		/// Options come from Data when it is a TDSListParameters; any other value, null included,
		/// falls back to the defaults.
		/// </summary>
		protected internal override void DSList(object Data, TElDataStorageObjectList ObjList)
		{
			// Marks the list operation as started; the matching DSFinishOperation call follows the
			// release of MetadataList.
			DSStartOperation(TSBDataStorageOperation.dsoList);

			int FileLimit;
			string Path;
			bool IncludeMediaInfo;
			bool IncludeDeleted;
			bool IncludeHasExplicitSharedMembers;
			bool Recursive;

			if (Data is TDSListParameters)
			{
				FileLimit = (Data as TDSListParameters).FileLimit;
				Path = (Data as TDSListParameters).Path;
				// A lone "/" becomes the empty string, the same form the default path uses; any
				// other path is passed on unchanged.
				if (Path == "/") Path = SBStrUtils.__Global.EmptyString;
				IncludeMediaInfo = (Data as TDSListParameters).IncludeMediaInfo;
				IncludeDeleted = (Data as TDSListParameters).IncludeDeleted;
				IncludeHasExplicitSharedMembers = (Data as TDSListParameters).IncludeHasExplicitSharedMembers;
				Recursive = (Data as TDSListParameters).Recursive;
			}
			else
			{
				// Defaults: FileLimit -1 means no limit, the path is empty, and recursion and
				// every include flag are off.
				FileLimit = -1;
				Path = SBStrUtils.__Global.EmptyString;
				IncludeMediaInfo = false;
				IncludeDeleted = false;
				IncludeHasExplicitSharedMembers = false;
				Recursive = false;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "FileLimit: " + SBStrUtils.__Global.IntToStr(FileLimit));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(IncludeMediaInfo));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(IncludeHasExplicitSharedMembers));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
			}

			// Cursor and HasMore start as empty and false and are updated by reference on each
			// page call.
			string Cursor = SBStrUtils.__Global.EmptyString;
			bool HasMore = false;
			// ObjList is cleared up front, so entries from an earlier listing never mix with this
			// one.
			ObjList.Clear();

			// Receives the metadata-folder listing. It is owned here and freed in the finally
			// whether or not listing succeeds.
			TElDataStorageObjectList MetadataList = new TElDataStorageObjectList();
			try
			{
				FilesListFolder(Path, Recursive, IncludeMediaInfo, IncludeDeleted, IncludeHasExplicitSharedMembers, ObjList, ref Cursor, ref HasMore);
				// Pages are fetched while more exist and, when FileLimit is not -1, while ObjList
				// is still below it. Whole pages are appended, so the result can exceed the limit.
				// With FileLimit 100 and pages of 60, the first page gives 60, the second runs
				// because 100 > 60 and leaves 120, and then the loop stops. FileLimit 0 still
				// fetches the first page.
				while (HasMore == true
					&& (FileLimit == -1 || FileLimit > ObjList.Count))
				{
					FilesListFolderContinue(Cursor, ObjList, ref Cursor, ref HasMore);
				}
					
				// Metadata handling is skipped entirely in passthrough mode and when metadata is
				// embedded.
				if (!PassthroughMode
					&& !FEmbeddedMetadataMode)
				{
					// The metadata folder is listed only when metadata lives in a subdirectory or
					// a separate directory and FPickMetadataOnList is set.
					if ((FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataSubdir || FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataDir)
						&& FPickMetadataOnList)
					{
						string MetafolderPath = ConstructMetadataFolder(Path);
						// Cursor and HasMore still hold the main listing's final state; they are
						// reset so the metadata pass does not start from it.
						HasMore = false;
						Cursor = SBStrUtils.__Global.EmptyString;
						// The metadata folder is listed non-recursively, without media or sharing
						// info, honouring only IncludeDeleted. No FileLimit applies: the loop
						// below reads every page.
						FilesListFolder(MetafolderPath, false, false, IncludeDeleted, false, MetadataList, ref Cursor, ref HasMore);
						while (HasMore == true)
							FilesListFolderContinue(Cursor, MetadataList, ref Cursor, ref HasMore);
					}
					// Runs whenever the outer condition holds, so it receives an empty
					// MetadataList when the metadata folder was not listed.
					CombineObjectsWithMetadata(ObjList, MetadataList);
				}
			}
			finally
			{
				object tmp = MetadataList;
				SBUtils.__Global.FreeAndNil(ref tmp);
				MetadataList = (TElDataStorageObjectList)tmp;
			}

			// Reached after MetadataList is freed, closing the operation opened at the top.
			DSFinishOperation(TSBDataStorageOperation.dsoList);

			// Logs the name, secured flag and raw size of each object left in ObjList after the
			// metadata step.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlDisabled && ObjList != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "ObjList:");
				for (int i = 0, ubound_1 = (ObjList.Count - 1); i <= ubound_1; i++)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Name: " + ObjList[i].Name);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Secured: " + SBUtils.__Global.SBBoolToStr(ObjList[i].Secured));
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "RawSize: " + SBStrUtils.__Global.IntToStr(ObjList[i].RawSize));
				}
			}
		}

		#endregion
	}

}
