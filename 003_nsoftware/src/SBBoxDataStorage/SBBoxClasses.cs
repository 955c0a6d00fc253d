/*
 * Implements Box REST helpers for a data storage class, covering object update, users and user
 * email aliases, and overrides the storage base class's acquire, delete, list and feature-query
 * hooks. Each REST helper builds a URL, sends one HTTP verb through a Perform* method, and
 * compares the status with a single expected code (200, 201 or 204). Any other status goes to
 * RaiseServerError together with the response. When a helper is given a target object, it loads
 * the response JSON into that object and releases the JSON; otherwise it returns the JSON to the
 * caller. The DS overrides wrap their server calls in DSStartOperation and DSFinishOperation and
 * turn Box JSON into storage objects through CreateDataObject and Load.
 */
using System;
using System.IO;
using SBBoxDataStorage;
using SBDataStorage;
using SBJSON;
using SBSSLClient;
using SBSSLUtils;
using SBStrUtils;
using SBX509;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Sends a PUT to a folder or file URL, with ETag passed through to PerformPut, and expects
		/// status 200. If Obj is supplied, the response is loaded into it and then released through
		/// FreeAndNil before the return. Callers that pass Obj should therefore read the data from
		/// Obj, not from the returned value.
		/// </summary>
		protected internal TElJsonObject ObjectUpdate(String ObjectId, String ETag, String Fields, bool ObjectIsFolder, TElJsonObject Data, TElBoxDataStorageObject Obj)
		{
			// Logging runs only when a global dumper exists and its level is not ddlNone, so with
			// no dumper none of the parameter text is built. Data is written only when non-null,
			// and Obj is logged only when it is missing.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "ObjectId: " + ObjectId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
				if (Data != null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "Data: " + Data.Text);
				if (Obj == null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "Obj: NULL");
			}
			
			// ObjectIsFolder alone selects the URL composer. The same ObjectId resolves against
			// different Box endpoints, so passing the wrong flag addresses a different resource or
			// none at all.
			String url;
			if (ObjectIsFolder)
				url = FolderComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, Fields);
			else
				url = FileComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, Fields, false);
			
			TElJsonObject result;
			// The body is the JSON object Data, and ETag is handed to PerformPut alongside it. The
			// response, if any, arrives in result.
			int code = PerformPut(url, ETag, Data, false, out result);
			
			// Only 200 counts as success here. Every other code, including other 2xx codes, is
			// passed to RaiseServerError along with the response.
			if (code != 200) {
				RaiseServerError(code, ref result);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectUpdate", "Result: " + result.Text);
			
			// The response is released in a finally block, so it is freed even when Obj.Load
			// raises.
			if (Obj != null) {
				try {
					Obj.Load(result, true);
				} finally {
					Object tempjsonobject_0 = result; SBUtils.__Global.FreeAndNil(ref tempjsonobject_0); result = (TElJsonObject)tempjsonobject_0;
				}
			}
			
			return result;
		}
		
		protected internal String UserComposeUrl(String UserId, String AdditionalPath, String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserComposeUrl", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserComposeUrl", "AdditionalPath: " + AdditionalPath);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserComposeUrl", "Fields: " + Fields);
			}
			
			var builder = new System.Text.StringBuilder("" + "https://api.box.com/2.0/users");
			
			if (!SBStrUtils.__Global.StringIsEmpty(UserId)) {
				builder.Append('/');
				builder.Append(UserId);
			}
			
			// AdditionalPath gets no separator added, so it must begin with "/" itself, as
			// UserEmailAliasComposeUrl supplies.
			if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
				builder.Append(AdditionalPath);
			
			// "?" is appended unconditionally, so with empty Fields the URL ends in a bare "?".
			// When fields is present it is followed by "&".
			builder.Append('?');
			
			if (!SBStrUtils.__Global.StringIsEmpty(Fields)) {
				builder.Append("" + "fields");
				builder.Append('=');
				// Only Fields is URL-encoded. UserId and AdditionalPath are inserted as given.
				builder.Append(SBEncoding.__Global.URLEncode(Fields));
				builder.Append('&');
			}
			
			String result = builder.ToString();
			
			{ Object stobj_0=builder; SBUtils.__Global.FreeAndNil(ref stobj_0);builder = (System.Text.StringBuilder)stobj_0;};
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserComposeUrl", "Result: " + result);
			
			return result;
		}
		
		/// <summary>
		/// Creates a user by POSTing to the users collection and expects 201. The returned JSON is
		/// not freed here, so it is left to the caller.
		/// </summary>
		protected internal TElJsonObject UserCreate(TElJsonObject Props, String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				if (Props != null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserCreate", "Props: " + Props.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserCreate", "Fields: " + Fields);
			}
			
			String url = UserComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
			
			TElJsonObject result;
			int code;
			// A null Props selects the PerformPost overload without a body, so a user can be
			// created with an empty request.
			if (Props != null)
				code = PerformPost(url, SBStrUtils.__Global.EmptyString, Props, false, out result);
			else
				code = PerformPost(url, SBStrUtils.__Global.EmptyString, false, out result);
			
			if (code != 201) {
				RaiseServerError(code, ref result);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserCreate", "Result: " + result.Text);
			
			return result;
		}
		
		/// <summary>
		/// Deletes one user with a DELETE to its URL and expects 204. Any response object is handed
		/// to RaiseServerError only on failure.
		/// </summary>
		protected internal void UserDelete(String UserId)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserDelete", "UserId: " + UserId);
			
			String url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			
			TElJsonObject response;
			// The true flag differs from the false passed by the GET, PUT and POST calls in this
			// file.
			int code = PerformDelete(url, SBStrUtils.__Global.EmptyString, true, out response);
			
			if (code != 204) {
				RaiseServerError(code, ref response);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
		}
		
		/// <summary>
		/// Fetches one user with GET and expects 200. It follows the same Obj rule as ObjectUpdate:
		/// when Obj is given, the JSON is loaded into it and released.
		/// </summary>
		protected internal TElJsonObject UserGet(String UserId, String Fields, TElBoxUser Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserGet", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserGet", "Fields: " + Fields);
				if (Obj == null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserGet", "Obj: NULL");
			}
			
			String url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			
			TElJsonObject result;
			int code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out result);
			
			if (code != 200) {
				RaiseServerError(code, ref result);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserGet", "Result: " + result.Text);
			
			if (Obj != null) {
				try {
					Obj.Load(result, true);
				} finally {
					Object tempjsonobject_0 = result; SBUtils.__Global.FreeAndNil(ref tempjsonobject_0); result = (TElJsonObject)tempjsonobject_0;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Lists users by GETting the collection URL, with UserId left empty, and expects 200. The
		/// raw JSON is returned unparsed, so any paging information stays inside it.
		/// </summary>
		protected internal TElJsonObject UserList(String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserList", "Fields: " + Fields);
			
			String url = UserComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
			
			TElJsonObject result;
			int code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out result);
			
			if (code != 200) {
				RaiseServerError(code, ref result);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserList", "Result: " + result.Text);
			
			return result;
		}
		
		/// <summary>
		/// Updates a user with PUT and expects 200. Unlike ObjectUpdate, it sends the body as a
		/// serialized stream with an explicit content type and no ETag.
		/// </summary>
		protected internal TElJsonObject UserUpdate(String UserId, TElJsonObject Changes, TElBoxUser Obj)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserUpdate", "UserId: " + UserId);
				if (Changes != null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserUpdate", "Changes: " + Changes.Text);
				if (Obj == null)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserUpdate", "Obj: NULL");
			}
			
			String url = UserComposeUrl(UserId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			
			// The stream and URL are released in the finally block, so they are freed whether the
			// PUT succeeds or raises.
			var stream = new MemoryStream();
			TElJsonObject result;
			try {
				Changes.Write(stream);
				// Write leaves the stream position at the end, so it is reset to 0. Without this,
				// PerformPut would read from the end and send an empty body.
				SBStreams.__Global.SetStreamPosition(stream, 0);
				
				// "application/json" is passed explicitly because this overload takes a raw stream
				// rather than a JSON object.
				int code = PerformPut(url, SBStrUtils.__Global.EmptyString, stream, "application/json", false, out result);
				
				if (code != 200) {
					RaiseServerError(code, ref result);
				}
			} finally {
				Object stobj_0 = stream; SBUtils.__Global.FreeAndNil(ref stobj_0); stream = (MemoryStream)stobj_0;
				SBUtils.__Global.ReleaseString(ref url);
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserUpdate", "Result: " + result.Text);
			
			// Same Obj rule as UserGet: the JSON is loaded into Obj and then released.
			if (Obj != null) {
				try {
					Obj.Load(result, true);
				} finally {
					Object tempjsonobject_1 = result; SBUtils.__Global.FreeAndNil(ref tempjsonobject_1); result = (TElJsonObject)tempjsonobject_1;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Builds "/email_aliases" with an optional "/AliasId" and passes it to UserComposeUrl as
		/// AdditionalPath. For example, UserId "42" and AliasId "7" give
		/// .../users/42/email_aliases/7?.
		/// </summary>
		protected internal String UserEmailAliasComposeUrl(String UserId, String AliasId, String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasComposeUrl", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasComposeUrl", "AliasId: " + AliasId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasComposeUrl", "Fields: " + Fields);
			}
			
			var builder = new System.Text.StringBuilder("" + "/email_aliases");
			
			if (!SBStrUtils.__Global.StringIsEmpty(AliasId)) {
				builder.Append('/');
				builder.Append(AliasId);
			}
			
			String additionalPath = builder.ToString();
			
			{ Object stobj_0=builder; SBUtils.__Global.FreeAndNil(ref stobj_0);builder = (System.Text.StringBuilder)stobj_0;};
			
			String result = UserComposeUrl(UserId, additionalPath, Fields);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasComposeUrl", "Result: " + result);
			
			return result;
		}
		
		/// <summary>
		/// Adds an email alias by POSTing a one-field JSON body to the user's alias collection and
		/// expects 201. The response is returned to the caller.
		/// </summary>
		protected internal TElJsonObject UserEmailAliasAdd(String UserId, String Email, String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasAdd", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasAdd", "Email: " + Email);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasAdd", "Fields: " + Fields);
			}
			
			String url = UserEmailAliasComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			
			// The request body is built locally and freed in the finally block; only the response
			// leaves this method.
			TElJsonObject props = new TElJsonObject();
			TElJsonObject result;
			try {
				// The body has the form {"email": Email}. Email is set as given, with no
				// validation here.
				props.SetStringValue("" + "email", Email);
				
				int code = PerformPost(url, SBStrUtils.__Global.EmptyString,props, false, out result);
				
				if (code != 201) {
					RaiseServerError(code, ref result);
				}
			} finally {
				Object stobj_0 = props; SBUtils.__Global.FreeAndNil(ref stobj_0); props = (TElJsonObject)stobj_0;
				SBUtils.__Global.ReleaseString(ref url);
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasAdd", "Result: " + result.Text);
			
			return result;
		}
		
		/// <summary>
		/// Removes one alias with DELETE to .../users/UserId/email_aliases/AliasId and expects 204.
		/// </summary>
		protected internal void UserEmailAliasDelete(String UserId, String AliasId)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasDelete", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasDelete", "AliasId: " + AliasId);
			}
			
			String url = UserEmailAliasComposeUrl(UserId, AliasId, SBStrUtils.__Global.EmptyString);
			
			TElJsonObject response;
			int code = PerformDelete(url, SBStrUtils.__Global.EmptyString, true, out response);
			
			if (code != 204) {
				RaiseServerError(code, ref response);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
		}
		
		/// <summary>
		/// Lists a user's aliases with GET on the alias collection, where AliasId is empty, and
		/// expects 200.
		/// </summary>
		protected internal TElJsonObject UserEmailAliasList(String UserId, String Fields)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasList", "UserId: " + UserId);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasList", "Fields: " + Fields);
			}
			
			String url = UserEmailAliasComposeUrl(UserId, SBStrUtils.__Global.EmptyString, Fields);
			
			TElJsonObject result;
			int code = PerformGet(url, SBStrUtils.__Global.EmptyString, false, out result);
			
			if (code != 200) {
				RaiseServerError(code, ref result);
			}
			
			SBUtils.__Global.ReleaseString(ref url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "UserEmailAliasList", "Result: " + result.Text);
			
			return result;
		}
		
		/// <summary>
		/// Resolves Params to an ID, ETag, field list, folder flag and trashed flag, fetches the
		/// item's JSON, and wraps it in a storage object. The JSON is always freed; the built
		/// object is returned.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSAcquireObject(Object Params)
		{
			String ID;String ETag;String Fields;bool IsFolder;bool Trashed;
			
			// Null Params means the root folder, ID "0", with the default folder field list, and
			// not trashed.
			if (Params == null) {
				ID = "0";
				ETag = SBStrUtils.__Global.EmptyString;
				Fields = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations";
				IsFolder = true;
				Trashed = false;
			} else if (Params is TSBDSAcquireObjectParams) {
				ID = ((TSBDSAcquireObjectParams)Params).ID;
				ETag = ((TSBDSAcquireObjectParams)Params).ETag;
				Fields = ((TSBDSAcquireObjectParams)Params).Fields;
				IsFolder = ((TSBDSAcquireObjectParams)Params).Folder;
				Trashed = ((TSBDSAcquireObjectParams)Params).Trashed;
				
				// An empty ID is replaced by "0" only for folders. An empty file ID is passed
				// through unchanged.
				if (IsFolder && SBStrUtils.__Global.StringIsEmpty(ID))
					ID = "0";
			} else
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "ID: " + ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Folder: " + SBUtils.__Global.SBBoolToStr(IsFolder));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Trashed: " + SBUtils.__Global.SBBoolToStr(Trashed));
			}
			
			// Everything after this call, up to DSFinishOperation, counts as a dsoReadInfo
			// operation.
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			
			TElJsonObject JsonData;
			
			// The target object is null, so FolderGet and FileGet return the JSON to be parsed
			// below.
			if (IsFolder)
				JsonData = FolderGet(ID, ETag, Fields, Trashed, null);
			else
				JsonData = FileGet(ID, ETag, Fields, Trashed, null);
			
			TElBoxDataStorageObject result;
			try {
				// CreateDataObject picks the object type from the JSON. A null result means the
				// JSON was not recognised, and it is reported as an invalid server response.
				result = CreateDataObject(JsonData);
				
				if (result == null) throw new EElBoxDataStorageError(129069, "Invalid server response received");
				
				// If Load fails, the partly built object is freed before the exception is
				// rethrown, so a failed acquire leaves nothing allocated.
				try {
					result.Load(JsonData, false);
				} catch (Exception) {
					Object stobj_0=result ;
					SBUtils.__Global.FreeAndNil(ref stobj_0);result = (TElBoxDataStorageObject)stobj_0;
					throw;
				}
			} finally {
				// JsonData is freed on both success and failure. This works because Load has
				// already copied what the object needs.
				Object tempjsonobject_0 = JsonData; SBUtils.__Global.FreeAndNil(ref tempjsonobject_0); JsonData = (TElJsonObject)tempjsonobject_0;
			}
			
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			
			TElCustomDataStorageObject acquired = result;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && acquired != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Name: " + acquired.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(acquired.Secured));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(acquired.RawSize));
			}return acquired;
		}
		
		/// <summary>
		/// Deletes a Box folder or file on the server and then calls the base deletion for the
		/// local object. A null Obj is silently ignored.
		/// </summary>
		protected internal override void DSDeleteObject(ref SBDataStorage.TElCustomDataStorageObject Obj, Object Params)
		{
			{
				if (Obj == null) return;
				if (!(Obj is TElBoxDataStorageObject)) throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				
				bool Force;
				// Null Params means a non-forced delete. A non-null Params is unboxed as bool, and
				// any other type fails that cast.
				if (Params == null)
					Force = false;
				else
					Force = (bool)Params;
				
				DSStartOperation(TSBDataStorageOperation.dsoDelete);
				
				// Only folders receive Force. Any object that is not a TElBoxFolder is cast to
				// TElBoxFile, and its delete uses just the ID and ETag.
				if (Obj is TElBoxFolder)
					FolderDelete(((TElBoxFolder)Obj).ID, ((TElBoxFolder)Obj).ETag, Force);
				else
					FileDelete(((TElBoxFile)Obj).ID, ((TElBoxFile)Obj).ETag);
				
				DSFinishOperation(TSBDataStorageOperation.dsoDelete);
				
				// The base deletion runs only after the server delete returns, so the local object
				// outlives the remote call.
				base.DSDeleteObject(ref Obj, Params);
			}
		}
		
		/// <summary>
		/// Every call raises error 129067, and this override never returns a value.
		/// </summary>
		protected internal override bool DSGetSecMetadata(SBDataStorage.TElCustomDataStorageObject Obj, Object Params, ref byte[] Metadata)
		{
			throw new EElBoxDataStorageError(129067, "This operation must not be executed");
		}
		
		/// <summary>
		/// The six listed features report true. Every other feature reports false.
		/// </summary>
		protected internal override bool DSIsFeatureSupported(SBDataStorage.TSBDSDataStorageFeature Feature)
		{
			{
				switch (Feature)
				{
					case SBDataStorage.TSBDSDataStorageFeature.dsfObjectRead:
					case SBDataStorage.TSBDSDataStorageFeature.dsfObjectWrite:
					case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataGet:
					case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataSet:
					case SBDataStorage.TSBDSDataStorageFeature.dsfCopy:
					case SBDataStorage.TSBDSDataStorageFeature.dsfDelete:
						return true;
					default:
						return false;
				}
			}
		}
		
		/// <summary>
		/// Lists a folder's children page by page through FolderList and adds each recognised entry
		/// to Objects. Limit 0 means "all items"; otherwise Limit caps how many entries are
		/// counted.
		/// </summary>
		protected internal override void DSList(Object Params, SBDataStorage.TElDataStorageObjectList Objects)
		{
			String ID;
			String Fields;
			int Offset;
			int Limit;
			
			// Null Params lists the root folder "0" with the default field list, from offset 0 and
			// with no limit.
			if (Params == null) {
				ID = "0";
				Fields = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,folder_upload_email,version_number,comment_count,sync_state,has_collaborations";
				Offset = 0;
				Limit = 0;
			} else {
				if (!(Params is TSBDSListObjectsParams)) throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
				
				ID = ((TSBDSListObjectsParams)Params).ID;
				Fields = ((TSBDSListObjectsParams)Params).Fields;
				Offset = ((TSBDSListObjectsParams)Params).Offset;
				Limit = ((TSBDSListObjectsParams)Params).Limit;
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Id: " + ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Fields: " + Fields);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			
			// realCount counts the entries seen, and count is the target that ends the loop.
			int realCount = 0;
			int count = Limit;
			
			DSStartOperation(TSBDataStorageOperation.dsoList);
			
			do {
				TElJsonObject tempData = FolderList(ID, Fields, Offset, Limit);
				
				TElJsonArray itemsArray;
				try {
					// With Limit 0, the target is taken from total_count on the first page only.
					// For example, total_count 250 with pages of 100, 100 and 50 gives offsets 0,
					// 100 and 200, and realCount 100, 200 and 250, where the loop stops.
					if (count == 0) count = (int)tempData.GetIntegerValue("" + "total_count");
					
					itemsArray = tempData.GetArrayIfExists("" + "entries");
					if (itemsArray == null) throw new EElBoxDataStorageError(129069, "Invalid server response received");
					
					// An empty page ends the loop early. This covers a folder holding fewer items
					// than Limit: with Limit 100 and 30 items, the second request at offset 100
					// returns nothing.
					if (itemsArray.Length == 0) break;
					
					// Entries that are not JSON objects are skipped and not counted.
					for (int j = 0; j != itemsArray.Length; j++) {
						TElJsonObject data = itemsArray.GetObjectIfExists(j);
						if (data != null) {
							{
								TElBoxDataStorageObject dataStorageObject = CreateDataObject(data);
								if (dataStorageObject != null) {
									
									try {
										dataStorageObject.Load(data, false);
										dataStorageObject.AddToList(Objects);
										
										if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Added object: ");
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "ID: " + dataStorageObject.ID);
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "Description: " + dataStorageObject.Description);
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "DSList", "ParentID: " + dataStorageObject.ParentID);
										}
									} catch (Exception loadError) {
										// DefaultExceptionHandler decides whether a load error
										// propagates. If it does not, the single failed object is
										// freed and listing goes on.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(loadError, InternalObjectID)) throw;
										Object tempobject_0 = dataStorageObject; SBUtils.__Global.FreeAndNil(ref tempobject_0); dataStorageObject = (TElBoxDataStorageObject)tempobject_0;
									}
								}
								
								// Every object entry is counted, even one that CreateDataObject
								// did not recognise or that failed to load. Such entries still
								// move realCount toward count.
								realCount++;
							}
						}
					}
					
					// With no limit, the offset advances by the number of entries actually
					// returned; otherwise it advances by Limit.
					if (Limit == 0)
						Offset += itemsArray.Length;
					else
						Offset += Limit;
				} finally {
					Object tempjsonobject_0 = tempData; SBUtils.__Global.FreeAndNil(ref tempjsonobject_0); tempData = (TElJsonObject)tempjsonobject_0;
				}
			} while (realCount != count);
			
			// Reached only when the loop ends, either because realCount matched count or because a
			// page came back empty.
			DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

	}
}
