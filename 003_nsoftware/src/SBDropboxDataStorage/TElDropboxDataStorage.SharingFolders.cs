/*
 * Wraps the Dropbox API v2 sharing endpoints for this data storage. Each method logs its inputs
 * through the global dumper when one is active, builds a JSON request, posts it with PerformPost
 * and frees the request and response in finally blocks, so nothing is left allocated when a call
 * throws. A user string is sent as either a Dropbox ID or an email address, chosen by one rule
 * repeated in the three member methods. Sharing, unsharing, removing a member and leaving a folder
 * return an empty job ID when the service finishes at once, or else a job ID. For sharing and
 * member removal, the caller polls that job ID with the matching check method in this file. A
 * response that is not a JSON object, or that has an unknown tag, raises
 * EElDropboxDataStorageError.
 */
namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Grants every user in Users the same AccessLevel on the shared folder in a single
		/// add_folder_member request. The response body is not read, so success means only that
		/// PerformPost returned without throwing.
		/// </summary>
		protected internal void SharingAddFolderMember(string SharedFolderID, SBStringList.TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet) {
			// Debug logging runs only when a dumper exists and its level is not dlNone, so the
			// string building costs nothing otherwise.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "SharedFolderID: " + SharedFolderID);
				if (Users != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "Users:");
					// Each user is written as its own dump line after the "Users:" header, so a
					// list of three users produces four lines.
					for (int i = 0; i < Users.Count; i++)
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", Users[i]);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "InvitationMessage: " + InvitationMessage);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "Quiet: " + SBUtils.__Global.SBBoolToStr(Quiet));
			}
			// The request is created before the try so that the outer finally always has a
			// non-null object to free.
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			// FreeAndNil takes a ref object, so this one local is reused as the holder for every
			// object released in this method.
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				SBJSON.TElJsonArray members = new SBJSON.TElJsonArray();
				try {
					// Builds one entry per user, each shaped as {"member": {...}, "access_level":
					// {".tag": ...}}, and the entries keep the order of Users.
					for (int i = 0; i < Users.Count; i++) {
						SBJSON.TElJsonObject member = new SBJSON.TElJsonObject();
						SBJSON.TElJsonObject account = new SBJSON.TElJsonObject();
						try {
							if (SBStrUtils.__Global.StringStartsWith(Users[i], "dbid:") || SBStrUtils.__Global.StringIndexOf(Users[i], '@') < 0) {
								account.SetStringValue(".tag", "dropbox_id");
								account.SetStringValue("dropbox_id", Users[i]);
							} else {
								account.SetStringValue(".tag", "email");
								account.SetStringValue("email", Users[i]);
							}
							member.SetObject("member", account);
						} finally {
							// The account object is released in finally after it is attached, and
							// also when building the entry throws part way.
							toFree = account;
							SBUtils.__Global.FreeAndNil(ref toFree);
						}
						SBJSON.TElJsonObject accessLevel = new SBJSON.TElJsonObject();
						try {
							// The access level is sent here as a tagged object, {".tag": value},
							// and not as a plain string.
							accessLevel.SetStringValue(".tag", __Global.AccessLevelToString(AccessLevel));
							member.SetObject("access_level", accessLevel);
						} finally {
							toFree = accessLevel;
							SBUtils.__Global.FreeAndNil(ref toFree);
						}
						members.Append(member);
					}
					// The array is attached only after every member is appended, and the local
					// array is then freed in the following finally.
					request.SetArray("members", members);
				} finally {
					toFree = members;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				// custom_message is left out of the request entirely when the message is null or
				// empty, instead of being sent as "".
				if (!string.IsNullOrEmpty(InvitationMessage))
					request.SetStringValue("custom_message", InvitationMessage);
				// quiet is always sent, including when it is false.
				request.SetBooleanValue("quiet", Quiet);
				// The response is freed without being inspected. Its content does not affect the
				// outcome, and any failure has to surface from PerformPost itself.
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/add_folder_member", request, "application/json", 200, true);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// Removes one member from a shared folder. On return, AsyncJobID is empty if the removal
		/// finished at once, or else holds a job ID to pass to SharingCheckRemoveMemberJobStatus.
		/// </summary>
		protected internal void SharingRemoveFolderMember(string SharedFolderID, string User, bool LeaveACopy, ref string AsyncJobID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "User: " + User);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				SBJSON.TElJsonObject account = new SBJSON.TElJsonObject();
				try {
					// This uses the same Dropbox-ID-or-email rule as SharingAddFolderMember: a
					// "dbid:" prefix or no '@' means dropbox_id, and anything else means email.
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0) {
						account.SetStringValue(".tag", "dropbox_id");
						account.SetStringValue("dropbox_id", User);
					} else {
						account.SetStringValue(".tag", "email");
						account.SetStringValue("email", User);
					}
					request.SetObject("member", account);
				} finally {
					toFree = account;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				// leave_a_copy is always sent, whether it is true or false.
				request.SetBooleanValue("leave_a_copy", LeaveACopy);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/remove_folder_member", request, "application/json", 200, false);
				try {
					// A response that parsed as an array or a scalar fails this cast and is
					// reported as error 129060.
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// A response with no .tag reads as "" and matches neither branch, so it ends
					// in error 129035 rather than being treated as complete.
					string tag = responseObject.GetStringValue(".tag", "");
					// Only the two tags "complete" and "async_job_id" are accepted. If the job tag
					// has no async_job_id field, AsyncJobID becomes "", which a caller cannot tell
					// apart from completion.
					if (SBStrUtils.__Global.StringEquals(tag, "complete"))
						AsyncJobID = "";
					else if (SBStrUtils.__Global.StringEquals(tag, "async_job_id"))
						AsyncJobID = responseObject.GetStringValue("async_job_id", "");
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// This is reached only on success. When an error is thrown above, AsyncJobID keeps
			// whatever value the caller passed in.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "AsyncJobID: " + AsyncJobID);
		}
		/// <summary>
		/// Changes one existing member's access level on a shared folder, identifying the member by
		/// the same Dropbox-ID-or-email rule.
		/// </summary>
		protected internal void SharingUpdateFolderMember(string SharedFolderID, string User, TSBDropboxObjectAccessLevel AccessLevel) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "User: " + User);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				SBJSON.TElJsonObject account = new SBJSON.TElJsonObject();
				try {
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0) {
						account.SetStringValue(".tag", "dropbox_id");
						account.SetStringValue("dropbox_id", User);
					} else {
						account.SetStringValue(".tag", "email");
						account.SetStringValue("email", User);
					}
					request.SetObject("member", account);
				} finally {
					toFree = account;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
				// Unlike add_folder_member, the access level here is sent as a plain string value
				// and not as a tagged object.
				request.SetStringValue("access_level", __Global.AccessLevelToString(AccessLevel));
				// The response is discarded unread, as in SharingAddFolderMember.
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/update_folder_member", request, "application/json", 200, true);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// Polls a member-removal job started by SharingRemoveFolderMember. It returns true once
		/// the job tag is "complete" and false while it is "in_progress", and any other tag throws.
		/// Callers repeat the call until it returns true.
		/// </summary>
		protected internal bool SharingCheckRemoveMemberJobStatus(string AsyncJobID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckRemoveMemberJobStatus", "AsyncJobID: " + AsyncJobID);
			// The result starts as false, and only the "complete" branch sets it to true.
			bool result = false;
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("async_job_id", AsyncJobID);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/check_remove_member_job_status", request, "application/json", 200, false);
				try {
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					string tag = responseObject.GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(tag, "complete"))
						result = true;
					else if (SBStrUtils.__Global.StringEquals(tag, "in_progress"))
						result = false;
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckRemoveMemberJobStatus", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			return result;
		}
		/// <summary>
		/// Shares the folder at Path with the three given policies. On success, exactly one output
		/// is set from the response and the other is cleared: SharedFolderID when the tag is
		/// "complete", or AsyncJobID when a job was started. The job is then followed with
		/// SharingCheckShareJobStatus.
		/// </summary>
		protected internal void SharingShareFolder(string Path, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy, bool ForceAsync, ref string AsyncJobID, ref string SharedFolderID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "UserPolicy: " + SBStrUtils.__Global.IntToStr((int)UserPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "AclUpdatePolicy: " + SBStrUtils.__Global.IntToStr((int)AclUpdatePolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "SharedLinkPolicy: " + SBStrUtils.__Global.IntToStr((int)SharedLinkPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "ForceAsync: " + SBUtils.__Global.SBBoolToStr(ForceAsync));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				// The policies are converted to their wire strings by the
				// AccessLevelToString-style helpers on __Global, which SharingUpdateFolderPolicy
				// also uses.
				request.SetStringValue("path", Path);
				request.SetStringValue("member_policy", __Global.UserPolicyToString(UserPolicy));
				request.SetStringValue("acl_update_policy", __Global.AclUpdatePolicyToString(AclUpdatePolicy));
				request.SetStringValue("shared_link_policy", __Global.SharedLinkPolicyToString(SharedLinkPolicy));
				// force_async is sent even when false, so the response may still be "complete" or
				// "async_job_id" depending on the service.
				request.SetBooleanValue("force_async", ForceAsync);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/share_folder", request, "application/json", 200, false);
				try {
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					string tag = responseObject.GetStringValue(".tag", "");
					// Both ref outputs are written in either branch, so stale values from an
					// earlier call never survive a successful one. Example: a "complete" response
					// with shared_folder_id "84528192421" leaves AsyncJobID "" and SharedFolderID
					// "84528192421".
					if (SBStrUtils.__Global.StringEquals(tag, "complete")) {
						AsyncJobID = "";
						SharedFolderID = responseObject.GetStringValue("shared_folder_id", "");
					} else if (SBStrUtils.__Global.StringEquals(tag, "async_job_id")) {
						SharedFolderID = "";
						AsyncJobID = responseObject.GetStringValue("async_job_id", "");
					} else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// Both outputs are logged together, so one of the two logged values is always empty
			// after a success.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "AsyncJobID: " + AsyncJobID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "SharedFolderID: " + SharedFolderID);
			}
		}
		/// <summary>
		/// Unshares a folder by its shared folder ID. The result follows the same
		/// complete-or-job-ID pattern as SharingRemoveFolderMember, written to AsyncJobID.
		/// </summary>
		protected internal void SharingUnshareFolder(string SharedFolderID, bool LeaveACopy, ref string AsyncJobID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				// leave_a_copy is always sent here, whereas SharingRelinquishFolderMembership
				// sends it only when it is true.
				request.SetBooleanValue("leave_a_copy", LeaveACopy);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/unshare_folder", request, "application/json", 200, false);
				try {
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					string tag = responseObject.GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(tag, "complete"))
						AsyncJobID = "";
					else if (SBStrUtils.__Global.StringEquals(tag, "async_job_id"))
						AsyncJobID = responseObject.GetStringValue("async_job_id", "");
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "AsyncJobID: " + AsyncJobID);
		}
		/// <summary>
		/// Polls a share job returned by SharingShareFolder. While the job is "in_progress", it
		/// returns false and clears SharedFolderID. Once the job is "complete", it returns true and
		/// fills SharedFolderID from the response.
		/// </summary>
		protected internal bool SharingCheckShareJobStatus(string AsyncJobID, ref string SharedFolderID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckShareJobStatus", "AsyncJobID: " + AsyncJobID);
			bool result = false;
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("async_job_id", AsyncJobID);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/check_share_job_status", request, "application/json", 200, false);
				try {
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					string tag = responseObject.GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(tag, "complete")) {
						result = true;
						// This read uses the GetStringValue overload without a default, unlike the
						// other reads in this file.
						SharedFolderID = responseObject.GetStringValue("shared_folder_id");
					} else if (SBStrUtils.__Global.StringEquals(tag, "in_progress")) {
						result = false;
						// The ID is cleared explicitly so that a caller polling in a loop does not
						// keep an ID from some earlier call.
						SharedFolderID = "";
					} else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// Only SharedFolderID is logged; the boolean result is not written to the dump here.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckShareJobStatus", "SharedFolderID: " + SharedFolderID);
			return result;
		}
		/// <summary>
		/// Applies the same three policies as SharingShareFolder to an already shared folder,
		/// addressed by its ID instead of a path. The response is discarded.
		/// </summary>
		protected internal void SharingUpdateFolderPolicy(string SharedFolderID, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "UserPolicy: " + SBStrUtils.__Global.IntToStr((int)UserPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "AclUpdatePolicy: " + SBStrUtils.__Global.IntToStr((int)AclUpdatePolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "SharedLinkPolicy: " + SBStrUtils.__Global.IntToStr((int)SharedLinkPolicy));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				request.SetStringValue("member_policy", __Global.UserPolicyToString(UserPolicy));
				request.SetStringValue("acl_update_policy", __Global.AclUpdatePolicyToString(AclUpdatePolicy));
				request.SetStringValue("shared_link_policy", __Global.SharedLinkPolicyToString(SharedLinkPolicy));
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/update_folder_policy", request, "application/json", 200, false);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// Mounts a shared folder the user has access to, given only its ID. The response is freed
		/// unread, so success means only that PerformPost did not throw.
		/// </summary>
		protected internal void SharingMountFolder(string SharedFolderID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingMountFolder", "SharedFolderID: " + SharedFolderID);
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/mount_folder", request, "application/json", 200, false);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// This is the counterpart of SharingMountFolder. Its request has the same single field but
		/// is posted to unmount_folder, with the final PerformPost flag set to true.
		/// </summary>
		protected internal void SharingUnmountFolder(string SharedFolderID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnmountFolder", "SharedFolderID: " + SharedFolderID);
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/unmount_folder", request, "application/json", 200, true);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// Gives up access to a shared file. Identifier is sent unchanged as the "file" value, with
		/// no Dropbox-ID-or-email rule applied, and the response is discarded.
		/// </summary>
		protected internal void SharingRelinquishFileMembership(string Identifier) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFileMembership", "Identifier: " + Identifier);
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("file", Identifier);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/relinquish_file_membership", request, "application/json", 200, true);
				toFree = response;
				SBUtils.__Global.FreeAndNil(ref toFree);
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}
		/// <summary>
		/// Leaves a shared folder the caller is a member of. Like SharingUnshareFolder, it returns
		/// an empty AsyncJobID on immediate completion or a job ID otherwise.
		/// </summary>
		protected internal void SharingRelinquishFolderMembership(string SharedFolderID, bool LeaveACopy, ref string AsyncJobID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership", "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			object toFree;
			try {
				request.SetStringValue("shared_folder_id", SharedFolderID);
				// When LeaveACopy is false, the leave_a_copy key is left out of the request
				// entirely rather than sent as false.
				if (LeaveACopy)
					request.SetBooleanValue("leave_a_copy", LeaveACopy);
				SBJSON.TElJsonEntity response = PerformPost("https://api.dropboxapi.com/2/sharing/relinquish_folder_membership", request, "application/json", 200, false);
				try {
					SBJSON.TElJsonObject responseObject = response as SBJSON.TElJsonObject;
					if (responseObject == null)
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// A missing tag reads as "" and, as in the other job-returning methods, is
					// rejected with error 129035.
					string tag = responseObject.GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(tag, "complete"))
						AsyncJobID = "";
					else if (SBStrUtils.__Global.StringEquals(tag, "async_job_id"))
						AsyncJobID = responseObject.GetStringValue("async_job_id", "");
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				} finally {
					toFree = response;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			} finally {
				toFree = request;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			// The job ID is logged only after a successful parse. An error thrown above skips this
			// line and leaves AsyncJobID unchanged.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership", "AsyncJobID: " + AsyncJobID);
		}
	}
}
