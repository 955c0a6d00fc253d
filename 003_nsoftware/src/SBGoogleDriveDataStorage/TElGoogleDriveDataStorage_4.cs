/*
 * Wraps Google Drive v3 REST calls on a single file: restoring it from the trash, opening a
 * resumable upload session for new content, and creating, reading, listing, changing and deleting
 * its permissions and custom properties. Each method logs its arguments through the global dumper
 * when one is active. It then builds a request URL, mostly through FileComposeUrl or
 * PermissionComposeUrl, and sends a JSON body through PerformGet, PerformPost, PerformPatch or
 * PerformDelete. Any status other than 200 goes to RaiseServerError together with the response.
 * The response is then returned to the caller, loaded into a caller-supplied object, or freed.
 * Property methods choose between the appProperties member (private visibility) and the properties
 * member (any other visibility).
 */
using System;

namespace SBGoogleDriveDataStorage
{
    public partial class TElGoogleDriveDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Restores a file by sending the body {"trashed": false} through FilePatch, with empty
		/// strings and false for FilePatch's other arguments, and returns whatever FilePatch
		/// returns. The body is freed in the finally block once FilePatch returns, so it is only
		/// valid for the duration of that call.
		/// </summary>
		protected internal SBJSON.TElJsonObject FileUntrash(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
		{
			TElGoogleDriveDataStorage _this = this;
			// Logging runs only when a global dumper exists and its level is not dlOff. The
			// arguments are written before any request is built, so they appear in the log even if
			// the call later fails.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUntrash", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUntrash", "Fields: " + Fields);
			}
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			try {
				JSON.SetBooleanValue("trashed", false);
				// The Result line is logged only for a non-null result, so a null return from
				// FilePatch leaves no Result entry.
				SBJSON.TElJsonObject __result = this.FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, JSON, Fields, Obj);
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (__result != null))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUntrash", "Result: " + __result.Text);
				return __result;
			} finally {
				// FreeAndNil takes an object by ref, so the typed local is copied into an object
				// variable, freed and nulled, and the null is cast back. This leaves JSON null
				// after the free.
				object tmp = JSON;
				SBUtils.__Global.FreeAndNil(ref tmp);
				JSON = (SBJSON.TElJsonObject)(tmp);
			}

		}
		/// <summary>
		/// Opens a resumable upload session on an existing file and returns the session URI that
		/// the server sends back in the Location header. The uploaded content itself is not sent
		/// here.
		/// </summary>
		protected internal string FileUpdate(string FileID, bool KeepRevisionForever, bool UpdateViewedDate)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUpdate", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUpdate", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUpdate", "UpdateViewedDate: " + SBUtils.__Global.SBBoolToStr(UpdateViewedDate));
			}
			// Worked example: FileID "abc" with KeepRevisionForever true and team drives off gives
			// ".../files/abc?uploadType=resumable&keepRevisionForever=true&fields=" followed by
			// the encoded "*". uploadType is always first, so every later option can be joined
			// with "&".
			string url = "https://www.googleapis.com/upload/drive/v3/files/" + SBEncoding.__Global.URLEncode(FileID) + "?" + "uploadType" + "=" + "resumable";
			if (KeepRevisionForever)
				url = url + "&keepRevisionForever=" + "true";
			if (this.FUseTeamDrives)
				url = url + "&supportsTeamDrives=" + "true";
			// The fields parameter is always appended last, whichever options were added before
			// it.
			url = url + "&fields=" + SBEncoding.__Global.URLEncode("*");
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			try {
				// Without UpdateViewedDate the PATCH body stays an empty JSON object. With it,
				// viewedByMeTime is set to the current time as an RFC 3339 string.
				if (UpdateViewedDate)
					JSON.SetStringValue("viewedByMeTime", SBDateUtils.__Global.DateTimeToRFC3339(SBDateUtils.__Global.DateTimeNow(), true));
				SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
				int Code = _this.PerformPatch(url, JSON, true, out Resp);
				// The response body carries nothing this method needs, so after the status check
				// it is freed straight away.
				if (Code != 200)
					_this.RaiseServerError(Code, ref Resp);
				object tmp = Resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Resp = (SBJSON.TElJsonObject)(tmp);
				// The header is read from FHttpClient.ResponseHeaders, the client's state left by
				// the last request. It must therefore be read before this object makes any other
				// request.
				string __result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(_this.FHttpClient.ResponseHeaders, "Location");
				// An empty or missing Location header raises error 129073 instead of returning an
				// empty session id.
				if (SBStrUtils.__Global.StringIsEmpty(__result))
					throw new EElGoogleDriveDataStorageError(129073, "Failed to start a resumable upload session: no session id returned");
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileUpdate", "Result: " + __result);
				return __result;
			} finally {
				object tmp = JSON;
				SBUtils.__Global.FreeAndNil(ref tmp);
				JSON = (SBJSON.TElJsonObject)(tmp);
			}
		}
		/// <summary>
		/// Builds a URL for one permission by passing the suffix "/permissions/" plus the
		/// URL-encoded PermissionID to FileComposeUrl. For example, PermissionID "p1" gives the
		/// suffix "/permissions/p1". Query handling is left to FileComposeUrl.
		/// </summary>
		protected internal string PermissionComposeUrl(string FileID, string PermissionID, string Fields)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionComposeUrl", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionComposeUrl", "PermissionID: " + PermissionID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionComposeUrl", "Fields: " + Fields);
			}
			string __result = this.FileComposeUrl(FileID, "/permissions/" + SBEncoding.__Global.URLEncode(PermissionID), Fields);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionComposeUrl", "Result: " + __result);
			return __result;
		}
		/// <summary>
		/// Deletes one permission from a file. The URL is built with no Fields, the response is
		/// only checked for status 200 and then freed, and nothing is returned.
		/// </summary>
		protected internal void PermissionDelete(string FileID, string PermissionID)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionDelete", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionDelete", "PermissionID: " + PermissionID);
			}
			string url = _this.PermissionComposeUrl(FileID, PermissionID, SBStrUtils.__Global.EmptyString);
			// The team-drive flag is added straight after the composed URL, with no separator of
			// its own.
			if (this.FUseTeamDrives)
				url = url + "supportsTeamDrives=" + "true";
			SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
			int Code = _this.PerformDelete(url, true, out Resp);
			if (Code != 200)
				_this.RaiseServerError(Code, ref Resp);
			object tmp = Resp;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Resp = (SBJSON.TElJsonObject)(tmp);
		}
		/// <summary>
		/// Fetches one permission. When Obj is supplied, the response is loaded into Obj and then
		/// freed, so Resp ends up null: the method returns null and skips the Result log. Without
		/// Obj, the response object itself is handed back to the caller.
		/// </summary>
		protected internal SBJSON.TElJsonObject PermissionGet(string FileID, string PermissionID, string Fields, TElGoogleDrivePermission Obj)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionGet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionGet", "PermissionID: " + PermissionID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionGet", "Fields: " + Fields);
			}
			string url = _this.PermissionComposeUrl(FileID, PermissionID, Fields);
			if (this.FUseTeamDrives)
				url = url + "supportsTeamDrives=" + "true";
			SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
			// GET requests here pass false as the third argument, whereas FileUpdate's PATCH
			// passes true.
			int Code = _this.PerformGet(url, false, out Resp);
			if (Code != 200)
				_this.RaiseServerError(Code, ref Resp);
			if (Obj != null) {
				try {
					// The finally block frees the response even if Obj.Load throws.
					Obj.Load(Resp, true);
				} finally {
					object tmp = Resp;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Resp = (SBJSON.TElJsonObject)(tmp);
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (Resp != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionGet", "Result: " + Resp.Text);
			return Resp;
		}
		/// <summary>
		/// Adds a permission to a file with a POST to FileComposeUrl(FileID, "/permissions",
		/// Fields). Log entries for this method are tagged "PermissionInsert", not
		/// "PermissionCreate".
		/// </summary>
		protected internal SBJSON.TElJsonObject PermissionCreate(string FileID, TSBGoogleDriveUserRole Role, TSBGoogleDrivePermissionScope AccountType, bool AllowFileDiscovery, string Domain, string EmailAddress,
			string EMailMessage, bool SendNotificationEMails, string Fields)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "Role: " + SBStrUtils.__Global.IntToStr((int)Role));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "AccountType: " + SBStrUtils.__Global.IntToStr((int)AccountType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "AllowFileDiscovery: " + SBUtils.__Global.SBBoolToStr(AllowFileDiscovery));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "Domain: " + Domain);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "EmailAddress: " + EmailAddress);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "EMailMessage: " + EMailMessage);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "SendNotificationEMails: " + SBUtils.__Global.SBBoolToStr(SendNotificationEMails));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "Fields: " + Fields);
			}
			string url = _this.FileComposeUrl(FileID, "/permissions", Fields);
			// Team-drive support is added as "supportsTeamDrives=true&", so the notification
			// parameters that follow can be appended directly.
			if (this.FUseTeamDrives)
				url = url + "supportsTeamDrives=true" + "&";
			// With notifications on, emailMessage is added only for a non-empty message, and
			// nothing is added otherwise. With notifications off, "sendNotificationEmails=false"
			// is added. Example: team drives on and notifications off give
			// "supportsTeamDrives=true&sendNotificationEmails=false".
			if (SendNotificationEMails) {
				if (!SBStrUtils.__Global.StringIsEmpty(EMailMessage))
					url = url + "emailMessage=" + SBEncoding.__Global.URLEncode(EMailMessage) + "&";
			} else
				url = url + "sendNotificationEmails=" + "false";
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			try {
				// role and type are always sent, converted from the enums. domain and emailAddress
				// are sent only when non-empty, and allowFileDiscovery is always sent.
				JSON.SetStringValue("role", __Global.UserRoleToString(Role));
				JSON.SetStringValue("type", __Global.PermissionScopeToString(AccountType));
				if (!SBStrUtils.__Global.StringIsEmpty(Domain))
					JSON.SetStringValue("domain", Domain);
				if (!SBStrUtils.__Global.StringIsEmpty(EmailAddress))
					JSON.SetStringValue("emailAddress", EmailAddress);
				JSON.SetBooleanValue("allowFileDiscovery", AllowFileDiscovery);
				SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
				// The response is returned to the caller, while the request body is freed in the
				// finally block.
				int Code = _this.PerformPost(url, JSON, false, out Resp);
				if (Code != 200)
					_this.RaiseServerError(Code, ref Resp);
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (Resp != null))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionInsert", "Result: " + Resp.Text);
				return Resp;
			} finally {
				object tmp = JSON;
				SBUtils.__Global.FreeAndNil(ref tmp);
				JSON = (SBJSON.TElJsonObject)(tmp);
			}
		}
		/// <summary>
		/// Lists a file's permissions with a GET on FileComposeUrl(FileID, "/permissions", Fields)
		/// and returns the whole response object to the caller.
		/// </summary>
		protected internal SBJSON.TElJsonObject PermissionList(string FileID, string Fields)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionList", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionList", "Fields: " + Fields);
			}
			string url = _this.FileComposeUrl(FileID, "/permissions", Fields);
			if (this.FUseTeamDrives)
				url = url + "supportsTeamDrives=" + "true";
			SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
			int Code = _this.PerformGet(url, false, out Resp);
			if (Code != 200)
				_this.RaiseServerError(Code, ref Resp);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (Resp != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionList", "Result: " + Resp.Text);
			return Resp;
		}
		/// <summary>
		/// Changes one permission with a PATCH. The body holds the role only when UseRole is true;
		/// otherwise it is an empty object. TransferOwnership adds "transferOwnership=true" to the
		/// query. As in PermissionGet, passing Obj loads the response into it and makes the method
		/// return null.
		/// </summary>
		protected internal SBJSON.TElJsonObject PermissionSet(string FileID, string PermissionID, TSBGoogleDriveUserRole Role, bool UseRole, bool TransferOwnership, string Fields,
			TElGoogleDrivePermission Obj)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "PermissionID: " + PermissionID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "Role: " + SBStrUtils.__Global.IntToStr((int)Role));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "UseRole: " + SBUtils.__Global.SBBoolToStr(UseRole));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "TransferOwnership: " + SBUtils.__Global.SBBoolToStr(TransferOwnership));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "Fields: " + Fields);
			}
			string url = _this.PermissionComposeUrl(FileID, PermissionID, Fields);
			// Example: team drives on and TransferOwnership true give
			// "supportsTeamDrives=true&transferOwnership=true" after the composed URL.
			if (this.FUseTeamDrives)
				url = url + "supportsTeamDrives=true" + "&";
			if (TransferOwnership)
				url = url + "transferOwnership=" + "true";
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			try {
				if (UseRole)
					JSON.SetStringValue("role", __Global.UserRoleToString(Role));
				SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
				int Code = _this.PerformPatch(url, JSON, false, out Resp);
				if (Code != 200)
					_this.RaiseServerError(Code, ref Resp);
				// When Obj is null, the response is logged and handed back to the caller without
				// being freed.
				if (Obj != null) {
					try {
						Obj.Load(Resp, true);
					} finally {
						object tmpf_0 = Resp;
						SBUtils.__Global.FreeAndNil(ref tmpf_0);
						Resp = (SBJSON.TElJsonObject)(tmpf_0);
					}
				}
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (Resp != null))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PermissionSet", "Result: " + Resp.Text);
				return Resp;
			} finally {
				object tmp = JSON;
				SBUtils.__Global.FreeAndNil(ref tmp);
				JSON = (SBJSON.TElJsonObject)(tmp);
			}
		}
		/// <summary>
		/// Removes one custom property by PATCHing the file with {"appProperties": {Key: null}} for
		/// private visibility or {"properties": {Key: null}} for any other visibility. A null value
		/// is how the Drive API deletes a property key.
		/// </summary>
		protected internal void PropertyDelete(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyDelete", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyDelete", "Key: " + Key);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyDelete", "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
			}
			// Both FileComposeUrl arguments after FileID are empty here, so the file URL gets no
			// suffix and no fields selection.
			string url = _this.FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			// Str is the inner object that holds the key. It is attached to JSON below, and both
			// are freed in the finally block, Str first.
			SBJSON.TElJsonObject Str = new SBJSON.TElJsonObject();
			try {
				Str.SetNullValue(Key);
				if (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate)
					JSON["appProperties"] = Str;
				else
					JSON["properties"] = Str;
				SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
				int Code = _this.PerformPatch(url, JSON, false, out Resp);
				if (Code != 200)
					_this.RaiseServerError(Code, ref Resp);
				// Only the status matters here, so the response is freed as soon as it has been
				// checked.
				object tmp = Resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Resp = (SBJSON.TElJsonObject)(tmp);
			} finally {
				object tmpf_0 = Str;
				SBUtils.__Global.FreeAndNil(ref tmpf_0);
				Str = (SBJSON.TElJsonObject)(tmpf_0);
				object tmpf_1 = JSON;
				SBUtils.__Global.FreeAndNil(ref tmpf_1);
				JSON = (SBJSON.TElJsonObject)(tmpf_1);
			}
		}
		/// <summary>
		/// Reads one property value by key. The value is returned as a string, or as an empty
		/// string when the key is absent. When Prop is supplied, the matching entry is also copied
		/// into it. An empty result cannot tell apart a missing key, an empty value, or a failed
		/// request with RaiseError false.
		/// </summary>
		protected internal string PropertyGet(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility, bool RaiseError, TElGoogleDriveProperty Prop)
		{
			TElGoogleDriveDataStorage _this = this;
			// The result starts empty, so every path that finds no match returns an empty string.
			string __result = SBStrUtils.__Global.EmptyString;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyGet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyGet", "Key: " + Key);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyGet", "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyGet", "RaiseError: " + SBUtils.__Global.SBBoolToStr(RaiseError));
			}
			// The member name is used both as the fields selection in the URL and as the member
			// read from the response, so the GET returns only that property map.
			string wType;
			if (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate)
				wType = "appProperties";
			else
				wType = "properties";
			SBJSON.TElJsonObject Resp = new SBJSON.TElJsonObject();
			try {
				string url = _this.FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, wType);
				int Code = _this.PerformGet(url, false, out Resp);
				// With RaiseError false, a non-200 status returns the empty result at once. The
				// outer finally block still frees Resp, and the Result log is skipped.
				if (Code != 200) {
					if (RaiseError)
						_this.RaiseServerError(Code, ref Resp);
					else
						return __result;
				}
				// A temporary property collection, created with a null argument, is used only for
				// this lookup and freed in the finally block below.
				TElGoogleDriveProperties Props = new TElGoogleDriveProperties(null);
				try {
					// GetObjectIfExists looks up the property map by member name, which may not be
					// present in the response. Load receives whatever that call returns, together
					// with the visibility.
					Props.Load(Resp.GetObjectIfExists(wType), Visibility, true);
					// The lookup matches on both key and visibility. A negative index means no
					// match and leaves the result empty and Prop untouched.
					int PropIdx = Props.IndexOf(Key, Visibility);
					if (PropIdx >= 0) {
						// Prop.Assign copies the found entry, so Prop stays valid after Props is
						// freed.
						__result = Props[PropIdx].Value;
						if (Prop != null)
							Prop.Assign(Props[PropIdx]);
					}
				} finally {
					object tmp = Props;
					SBUtils.__Global.FreeAndNil(ref tmp);
					Props = (TElGoogleDriveProperties)(tmp);
				}
			} finally {
				object tmp = Resp;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Resp = (SBJSON.TElJsonObject)(tmp);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyGet", "Result: " + __result);
			return __result;
		}
		/// <summary>
		/// Returns the property map of one visibility from a GET that selects only that member. The
		/// result is null when the response has no such member, in which case nothing is logged.
		/// </summary>
		protected internal SBJSON.TElJsonObject PropertyList(string FileID, TSBGoogleDrivePropertyVisibility Visibility)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyList", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyList", "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
			}
			string wType;
			if (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate)
				wType = "appProperties";
			else
				wType = "properties";
			// This freshly created object is replaced through the out parameter of PerformGet, and
			// the finally block frees whatever Full holds when the method ends.
			SBJSON.TElJsonObject Full = new SBJSON.TElJsonObject();
			try {
				string url = _this.FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, wType);
				int Code = _this.PerformGet(url, false, out Full);
				if (Code != 200)
					_this.RaiseServerError(Code, ref Full);
				SBJSON.TElJsonObject __result = Full.GetObjectIfExists(wType);
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff) && (__result != null))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertyList", "Result: " + __result.Text);
				return __result;
			} finally {
				object tmp = Full;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Full = (SBJSON.TElJsonObject)(tmp);
			}

		}
		/// <summary>
		/// Creates or overwrites one property by PATCHing the file with {"appProperties": {Key:
		/// Value}} or {"properties": {Key: Value}}. The URL's fields selection is the same member,
		/// so the response carries the updated map.
		/// </summary>
		protected internal void PropertySet(string FileID, string Key, TSBGoogleDrivePropertyVisibility Visibility, string Value, TElGoogleDriveProperty Prop)
		{
			TElGoogleDriveDataStorage _this = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlOff)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertySet", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertySet", "Key: " + Key);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertySet", "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PropertySet", "Value: " + Value);
			}
			string url = _this.FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate) ? "appProperties" : "properties");
			SBJSON.TElJsonObject JSON = new SBJSON.TElJsonObject();
			SBJSON.TElJsonObject Str = new SBJSON.TElJsonObject();
			// Resp starts as the default value so the finally block can free it even when the
			// request is never made.
			SBJSON.TElJsonObject Resp = default(SBJSON.TElJsonObject);
			try {
				Str.SetStringValue(Key, Value);
				if (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate)
					JSON["appProperties"] = Str;
				else
					JSON["properties"] = Str;
				int Code = _this.PerformPatch(url, JSON, false, out Resp);
				if (Code != 200)
					_this.RaiseServerError(Code, ref Resp);
				// The stored value is read back only when Prop is supplied. Str is repointed to
				// the member in the response; if that member is missing, Prop is left unchanged.
				if (Prop != null) {
					if (Visibility == TSBGoogleDrivePropertyVisibility.vtPrivate)
						Str = Resp.GetObjectIfExists("appProperties");
					else
						Str = Resp.GetObjectIfExists("properties");
					// A key absent from the returned map loads Prop with an empty string as its
					// value.
					if (Str != null)
						Prop.Load(Key, Str.GetStringValue(Key, SBStrUtils.__Global.EmptyString), Visibility);
				}
			} finally {
				// All three objects are freed in this order whether the request succeeds or
				// throws: Str, then JSON, then Resp.
				object tmp = Str;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Str = (SBJSON.TElJsonObject)(tmp);
				object tmpf_0 = JSON;
				SBUtils.__Global.FreeAndNil(ref tmpf_0);
				JSON = (SBJSON.TElJsonObject)(tmpf_0);
				object tmpf_1 = Resp;
				SBUtils.__Global.FreeAndNil(ref tmpf_1);
				Resp = (SBJSON.TElJsonObject)(tmpf_1);
			}
		}
	}
}
