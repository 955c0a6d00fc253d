/*
 * Wraps four Dropbox sharing endpoints as methods of the data storage class: paging onward through
 * files shared with the account, listing a file's members, paging onward through those members,
 * and transferring a shared folder to another user. Each method builds a JSON request object,
 * sends it through PerformPost, and turns each object in the response arrays into a typed item
 * appended to the caller's list. Both the request and the response are freed in nested finally
 * blocks. The list methods return the server's cursor and set HasMore when it is non-empty, so a
 * caller passes each returned cursor to the matching Continue method until HasMore turns false.
 * Malformed entries are either skipped or turned into error 129060 depending on LiberalMode, and
 * an active debug dumper records the inputs and the resulting list.
 */
using System;
using System.Collections;
using SBBaseClasses;
using SBJSON;
using SBUtils;
using SBDataStorage;

namespace SBDropboxDataStorage {
	public partial class TElDropboxDataStorage : TElCustomDataStorage {
		/// <summary>
		/// Fetches the next page of received shared files for a cursor from an earlier listing
		/// call. Each parsed entry is appended to List, and the follow-up cursor and more-pages
		/// flag are written back through the ref parameters.
		/// </summary>
		protected internal void SharingListReceivedFilesContinue(string Cursor, TElDataStorageObjectList List, ref string NewCursor, ref bool HasMore)
		{
		  // Logging is guarded on both a non-null dumper and a non-zero level, so with no dumper
		  // configured none of the trace strings are even built.
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListReceivedFilesContinue",
	      "Cursor: " + Cursor);

		  // The request object is owned by this method and released in the outer finally, whether
		  // the post succeeds or throws.
		  TElJsonObject jsonObj = new TElJsonObject();
		  try
		  {
		    // The continue request carries only the cursor, so paging keeps the filters of
		    // whichever call produced that cursor.
		    jsonObj.SetStringValue("cursor", Cursor);
		    
		    TElJsonEntity jsonResponse = PerformPost("https://api.dropboxapi.com/2/sharing/list_received_files/continue", 
		      jsonObj, 
		      "application/json", 
		      200,
		      false);
		    // The inner try ensures the response entity is freed even when validation or entry
		    // parsing throws below.
		    try
		    {
			    // A response that is not a JSON object, such as an array or a null entity, is
			    // rejected before List is touched.
			    if (!(jsonResponse is TElJsonObject))
				    throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // GetArrayIfExists yields null for a missing "entries" key, and the null check below
          // then skips straight to the cursor handling.
          TElJsonArray entriesArr = (jsonResponse as TElJsonObject).GetArrayIfExists("entries");
          // A missing cursor key falls back to the empty string, which later makes HasMore false
          // rather than leaving the cursor null.
          string newCursor = (jsonResponse as TElJsonObject).GetStringValue("cursor", "");
          
          if (entriesArr != null)
          {
            // The bound runs from 0 to Length-1 inclusive, so an empty array runs zero iterations.
            for (int i = 0; i <= entriesArr.Length-1; i++)
            {
              // Array elements that are not JSON objects are skipped silently, even when
              // LiberalMode is off.
              if (entriesArr[i] is TElJsonObject)
              {
                // Each entry is created with this storage as its owner before it is filled from
                // JSON.
                TElDropboxDataStorageSharedFile entry = new TElDropboxDataStorageSharedFile(this);
                try
                {
                  entry.LoadFromJSON(entriesArr[i] as TElJsonObject);

                  // The entry is added only after LoadFromJSON returns, so an entry that fails to
                  // load never reaches the list.
                  entry.AddToList(List);
                }
                catch (Exception E) 
                {
                  // A failed entry is logged with its exception before the entry is released and
                  // the LiberalMode decision is made.
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListReceivedFilesContinue", E);

                  // FreeAndNil takes a ref object, so the typed reference is copied into an object
                  // local first.
                  object obj = entry;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  // With LiberalMode on, the bad entry is dropped and the loop continues. With it
                  // off, the whole call fails, but entries already appended earlier in this page
                  // remain in List.
                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }
          
          // The ref outputs are assigned only after every entry has been processed. If an
          // exception escapes, the caller's NewCursor and HasMore keep their previous values.
          NewCursor = newCursor;
          // HasMore mirrors cursor presence: a cursor of "abc" gives true, while a missing cursor
          // becomes "" and gives false.
          HasMore = NewCursor != null && NewCursor.Length > 0;
        }        
			  finally
		    {
		      // The response is released here even if an error was thrown above, and the error
		      // then passes on through the outer finally.
		      object obj = jsonResponse;
		      SBUtils.__Global.FreeAndNil(ref obj);
		    }
		  }
		  finally
		  {
		    // The request object is released last, after the response, mirroring the order in
		    // which the two were created.
		    object obj = jsonObj;
		    SBUtils.__Global.FreeAndNil(ref obj);
		  }

		  // The result dump runs only when the call completed without throwing, because any
		  // exception leaves the method before this point.
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  {
		    if (List != null)
		    {
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListReceivedFilesContinue",
	      "List:");

		  // The loop walks the entire List, so items the caller placed there before this call are
		  // logged along with the new page.
		  for (int i = 0; i <= List.Count-1; i++)
		  {
		    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
		      "Cloud", 
		      "SBDropboxDataStorage", 
		      "TElDropboxDataStorage",
		      "SharingListReceivedFilesContinue",
		      "ID: " + (List[i] as TElDropboxDataStorageSharedFile).ID);
		    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
		      "Cloud", 
		      "SBDropboxDataStorage", 
		      "TElDropboxDataStorage",
		      "SharingListReceivedFilesContinue",
		      "ParentSharedFolderID: " + (List[i] as TElDropboxDataStorageSharedFile).ParentSharedFolderID);
		    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
		      "Cloud", 
		      "SBDropboxDataStorage", 
		      "TElDropboxDataStorage",
		      "SharingListReceivedFilesContinue",
		      "PathDisplay: " + (List[i] as TElDropboxDataStorageSharedFile).PathDisplay);
		    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
		      "Cloud", 
		      "SBDropboxDataStorage", 
		      "TElDropboxDataStorage",
		      "SharingListReceivedFilesContinue",
		      "PreviewURL: " + (List[i] as TElDropboxDataStorageSharedFile).PreviewURL);
		  }
		    }
		  
		  // The cursor and flag are logged even when List is null, since these two lines sit
		  // outside the List check.
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListReceivedFilesContinue",
	      "NewCursor: " + NewCursor);
	    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListReceivedFilesContinue",
	      "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
		  }
		}

		/// <summary>
		/// Asks the server to transfer the shared folder with the given ID to the Dropbox user
		/// identified by DropboxUserID.
		/// </summary>
		protected internal void SharingTransferFolder(string SharedFolderID, string DropboxUserID)
		{
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  {
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingTransferFolder",
	      "SharedFolderID: " + SharedFolderID);
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingTransferFolder",
	      "DropboxUserID: " + DropboxUserID);
		  }

		  TElJsonObject jsonObj = new TElJsonObject();
		  try
		  {
		    // The two request fields map the parameters one to one onto the endpoint's JSON keys.
		    jsonObj.SetStringValue("shared_folder_id", SharedFolderID);
		    jsonObj.SetStringValue("to_dropbox_id", DropboxUserID);

		    // The call is made for its effect alone, with 200 passed alongside the content type
		    // and true as the final argument.
		    TElJsonEntity jsonResponse = PerformPost("https://api.dropboxapi.com/2/sharing/transfer_folder",
		      jsonObj,
		      "application/json",
		      200,
		      true);
		    // Nothing is read from the response. The entity is only released, so callers learn of
		    // success solely because this method returns without an exception.
		    try
		    {
		    }
		    finally
		    {
		      object obj = jsonResponse;
		      SBUtils.__Global.FreeAndNil(ref obj);
		    }
		  }
		  finally
		  {
		    object obj = jsonObj;
		    SBUtils.__Global.FreeAndNil(ref obj);
		  }
		}

		/// <summary>
		/// Starts listing the members of a file. Users, groups and invitees are appended to List in
		/// that order, and the server's cursor and more-pages flag are returned through Cursor and
		/// HasMore.
		/// </summary>
		protected internal void SharingListFileMembers(string Identifier, TElSet Actions, bool IncludeInherited, int Limit, ArrayList List, ref string Cursor, 
		  ref bool HasMore)
		{
		  // Logs Identifier, IncludeInherited and Limit before the request is built. Actions is
		  // logged only if it is added to the request.
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  {
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "Identifier: " + Identifier);
	    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "IncludeInherited: " + SBUtils.__Global.SBBoolToStr(IncludeInherited));
	    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
		  }

		  TElJsonObject jsonObj = new TElJsonObject();
		  try
		  {
		    // The "file" key receives Identifier as given, with no transformation applied.
		    jsonObj.SetStringValue("file", Identifier);

		    // The actions array is built and attached only when this condition on Actions holds;
		    // otherwise the request carries no "actions" key.
		    if (Actions != new object[0])
		    {
		      TElJsonArray actionsArr = __Global.Gn(Actions);
		      if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "Actions: " + actionsArr.Write());
          
          // The local actions array is freed in a finally block, whether or not SetArray succeeds.
          try
          {
            jsonObj.SetArray("actions", actionsArr);
          }
          finally
          {
            object obj = actionsArr;
            SBUtils.__Global.FreeAndNil(ref obj);
          }
		    }
		    
		    // include_inherited and limit are always sent, so Limit goes through unchanged,
		    // including zero or negative values.
		    jsonObj.SetBooleanValue("include_inherited", IncludeInherited);
		    jsonObj.SetIntegerValue("limit", Limit);
		    
		    // The first listing call posts to the base endpoint, while
		    // SharingListFileMembersContinue posts the returned cursor to the /continue variant.
		    TElJsonEntity jsonResponse = PerformPost("https://api.dropboxapi.com/2/sharing/list_file_members", 
		      jsonObj, 
		      "application/json", 
		      200,
		      false);
		    try
		    {
			    // Non-object responses are rejected before any member is appended, matching the
			    // check in the other listing methods.
			    if (!(jsonResponse is TElJsonObject))
				    throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Users are processed first, so user entries come before group and invitee entries of
          // the same page in List.
          TElJsonArray usersArr = (jsonResponse as TElJsonObject).GetArrayIfExists("users");
          
          if (usersArr != null)
          {
            for (int i = 0; i <= usersArr.Length-1; i++)
            {
              // Non-object elements of users are skipped without error, regardless of LiberalMode.
              if (usersArr[i] is TElJsonObject)
              {
                TElDropboxUserMembershipInfo membershipInfo = new TElDropboxUserMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(usersArr[i] as TElJsonObject);

                  // Membership items are added straight to the caller's ArrayList, and the caller
                  // receives them there once this method returns.
                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembers", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  // Outside LiberalMode, one malformed user aborts the call after earlier items
                  // have already been added to List.
                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }
          
          // Groups are read from the same response object after the users loop, with the same
          // skip-or-fail handling for each element.
          TElJsonArray groupsArr = (jsonResponse as TElJsonObject).GetArrayIfExists("groups");
          
          if (groupsArr != null)
          {
            for (int i = 0; i <= groupsArr.Length-1; i++)
            {
              if (groupsArr[i] is TElJsonObject)
              {
                TElDropboxGroupMembershipInfo membershipInfo = new TElDropboxGroupMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(groupsArr[i] as TElJsonObject);

                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembers", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }

          // Invitees come last of the three arrays. A missing key leaves the method with only
          // users and groups added.
          TElJsonArray inviteesArr = (jsonResponse as TElJsonObject).GetArrayIfExists("invitees");
          
          if (inviteesArr != null)
          {
            for (int i = 0; i <= inviteesArr.Length-1; i++)
            {
              if (inviteesArr[i] is TElJsonObject)
              {
                TElDropboxInviteeMembershipInfo membershipInfo = new TElDropboxInviteeMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(inviteesArr[i] as TElJsonObject);

                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembers", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }
          
          // The cursor defaults to "" when absent, so Cursor is never set to null from this path.
          string cursor = (jsonResponse as TElJsonObject).GetStringValue("cursor", "");

          // Cursor is both an input for logging and an output, and it is overwritten here with the
          // server's value for the next page.
          Cursor = cursor;
          // HasMore is true only for a non-empty cursor: a returned "xyz" gives true, while a
          // response with no cursor key gives false.
          HasMore = Cursor != null && Cursor.Length > 0;
        }        
			  finally
		    {
		      // The response is freed even when an error was thrown during member parsing.
		      object obj = jsonResponse;
		      SBUtils.__Global.FreeAndNil(ref obj);
		    }
		  }
		  finally
		  {
		    object obj = jsonObj;
		    SBUtils.__Global.FreeAndNil(ref obj);
		  }

		  // This dump runs only after success and only at a non-zero dumper level.
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  {
		    if (List != null)
		    {
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "List:");

		  // The whole List is dumped, including entries that were present before this call, such
		  // as items from earlier pages.
		  for (int i = 0; i <= List.Count-1; i++)
		  {
		    // Each of the three type checks is independent. An item that matches none of the
		    // membership types produces no log lines beyond the "List:" header.
		    if ((List[i] as TSBDisposableBase) is TElDropboxUserMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "UserAccountID: " + (List[i] as TElDropboxUserMembershipInfo).UserAccountID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "UserTeamMemberID: " + (List[i] as TElDropboxUserMembershipInfo).UserTeamMemberID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "Initials: " + (List[i] as TElDropboxUserMembershipInfo).Initials);
		    }
		    // Group entries log the group name, group ID and initials.
		    if ((List[i] as TSBDisposableBase) is TElDropboxGroupMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "GroupName: " + (List[i] as TElDropboxGroupMembershipInfo).GroupName);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "GroupID: " + (List[i] as TElDropboxGroupMembershipInfo).GroupID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "Initials: " + (List[i] as TElDropboxGroupMembershipInfo).Initials);
		    }
		    // Invitee entries log the email, initials, account ID and team member ID, in that
		    // order.
		    if ((List[i] as TSBDisposableBase) is TElDropboxInviteeMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "InviteeEmail: " + (List[i] as TElDropboxInviteeMembershipInfo).InviteeEmail);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "Initials: " + (List[i] as TElDropboxInviteeMembershipInfo).Initials);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "UserAccountID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserAccountID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembers",
	          "UserTeamMemberID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
		    }
		  }
		    }
		  
		  // The cursor and HasMore lines are written even when List is null, because they sit
		  // outside the List check.
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "Cursor: " + Cursor);
	    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembers",
	      "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
		  }
		}

		/// <summary>
		/// Fetches the next page of file members for a cursor from SharingListFileMembers or an
		/// earlier continue call. It appends users, groups and invitees to List and writes the
		/// follow-up cursor and more-pages flag to NewCursor and HasMore.
		/// </summary>
		protected internal void SharingListFileMembersContinue(string Cursor, ArrayList List, ref string NewCursor, ref bool HasMore)
		{
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembersContinue",
	      "Cursor: " + Cursor);

		  TElJsonObject jsonObj = new TElJsonObject();
		  try
		  {
		    // Only the cursor is sent. The file, actions, inheritance flag and limit are those
		    // carried by the cursor from the first call.
		    jsonObj.SetStringValue("cursor", Cursor);
		    
		    // The continue endpoint returns the same users, groups, invitees and cursor fields, so
		    // the parsing below mirrors SharingListFileMembers step for step.
		    TElJsonEntity jsonResponse = PerformPost("https://api.dropboxapi.com/2/sharing/list_file_members/continue", 
		      jsonObj, 
		      "application/json", 
		      200,
		      false);
		    try
		    {
			    // Validation happens before any item is appended, so a rejected response leaves
			    // List unchanged.
			    if (!(jsonResponse is TElJsonObject))
				    throw new EElDropboxDataStorageError(129060, "Invalid JSON response");

          // Users are appended first, then groups, then invitees, which keeps the order within
          // each page the same as in the first call.
          TElJsonArray usersArr = (jsonResponse as TElJsonObject).GetArrayIfExists("users");
          
          if (usersArr != null)
          {
            for (int i = 0; i <= usersArr.Length-1; i++)
            {
              if (usersArr[i] is TElJsonObject)
              {
                TElDropboxUserMembershipInfo membershipInfo = new TElDropboxUserMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(usersArr[i] as TElJsonObject);

                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembersContinue", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  // Without LiberalMode, a bad user entry ends the call, and items already
                  // appended from this page stay in List.
                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }
          
          // Group parsing uses the same skip-or-fail rule for each element as the users loop.
          TElJsonArray groupsArr = (jsonResponse as TElJsonObject).GetArrayIfExists("groups");
          
          if (groupsArr != null)
          {
            for (int i = 0; i <= groupsArr.Length-1; i++)
            {
              if (groupsArr[i] is TElJsonObject)
              {
                TElDropboxGroupMembershipInfo membershipInfo = new TElDropboxGroupMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(groupsArr[i] as TElJsonObject);

                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembersContinue", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }

          // Invitees are processed last. If the array is absent, the method moves straight to the
          // cursor.
          TElJsonArray inviteesArr = (jsonResponse as TElJsonObject).GetArrayIfExists("invitees");
          
          if (inviteesArr != null)
          {
            for (int i = 0; i <= inviteesArr.Length-1; i++)
            {
              if (inviteesArr[i] is TElJsonObject)
              {
                TElDropboxInviteeMembershipInfo membershipInfo = new TElDropboxInviteeMembershipInfo();
                try
                {
                  membershipInfo.LoadFromJSON(inviteesArr[i] as TElJsonObject);

                  List.Add(membershipInfo);
                }
                catch (Exception E) 
                {
                  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                  SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "Cloud", 
                    "SBDropboxDataStorage", 
                    "TElDropboxDataStorage",
                    "SharingListFileMembersContinue", E);

                  object obj = membershipInfo;
                  SBUtils.__Global.FreeAndNil(ref obj);

                  if (!LiberalMode)
				            throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                }
              }
            }
          }
          
          // A missing cursor defaults to "", so the paging loop ends with HasMore false rather
          // than a null cursor.
          string cursor = (jsonResponse as TElJsonObject).GetStringValue("cursor", "");

          // Unlike SharingListFileMembers, the input Cursor stays unchanged and the next cursor
          // goes to NewCursor, so the caller chooses what to send next.
          NewCursor = cursor;
          // For example, a response whose cursor is "" sets NewCursor to "" and HasMore to false,
          // which ends a caller's paging loop.
          HasMore = NewCursor != null && NewCursor.Length > 0;
        }        
			  finally
		    {
		      // The response is freed whether parsing completed or threw.
		      object obj = jsonResponse;
		      SBUtils.__Global.FreeAndNil(ref obj);
		    }
		  }
		  finally
		  {
		    object obj = jsonObj;
		    SBUtils.__Global.FreeAndNil(ref obj);
		  }

		  // The dump of the accumulated list and the paging outputs runs only after success and
		  // only when a dumper is active with a non-zero level.
		  if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
		  {
		    if (List != null)
		    {
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembersContinue",
	      "List:");

		  // Every item in List is dumped by type, including those from earlier pages, so repeated
		  // paging calls log earlier items again.
		  for (int i = 0; i <= List.Count-1; i++)
		  {
		    if ((List[i] as TSBDisposableBase) is TElDropboxUserMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "UserAccountID: " + (List[i] as TElDropboxUserMembershipInfo).UserAccountID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "UserTeamMemberID: " + (List[i] as TElDropboxUserMembershipInfo).UserTeamMemberID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "Initials: " + (List[i] as TElDropboxUserMembershipInfo).Initials);
		    }
		    if ((List[i] as TSBDisposableBase) is TElDropboxGroupMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "GroupName: " + (List[i] as TElDropboxGroupMembershipInfo).GroupName);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "GroupID: " + (List[i] as TElDropboxGroupMembershipInfo).GroupID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "Initials: " + (List[i] as TElDropboxGroupMembershipInfo).Initials);
		    }
		    if ((List[i] as TSBDisposableBase) is TElDropboxInviteeMembershipInfo)
		    {
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "InviteeEmail: " + (List[i] as TElDropboxInviteeMembershipInfo).InviteeEmail);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "Initials: " + (List[i] as TElDropboxInviteeMembershipInfo).Initials);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "UserAccountID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserAccountID);
		      SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	          "Cloud", 
	          "SBDropboxDataStorage", 
	          "TElDropboxDataStorage",
	          "SharingListFileMembersContinue",
	          "UserTeamMemberID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
		    }
		  }
		    }
		  
		  // NewCursor and HasMore are logged even when List is null.
		  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembersContinue",
	      "NewCursor: " + NewCursor);
	    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
	      "Cloud", 
	      "SBDropboxDataStorage", 
	      "TElDropboxDataStorage",
	      "SharingListFileMembersContinue",
	      "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
		  }
		}
	}
}
