/*
 * Carries out Google Drive reply and team drive requests, plus the generic data-storage overrides,
 * by building Drive API request URLs, sending them through PerformGet, PerformPost, PerformPatch
 * or PerformDelete and checking the HTTP status. Reply URLs come from CommentComposeUrl, directly
 * or through ReplyComposeUrl, while the team drive methods and DSList compose query strings on the
 * teamdrives and files endpoints themselves. Every Perform call here is followed by a check
 * against one expected status, 200 or 204 for deletes, and any other status goes with the parsed
 * body to RaiseServerError. JSON request bodies built here are freed in finally blocks, and the
 * update methods, when given a target object, load the response into it and then release it.
 * DSAcquireObject and DSList turn file JSON into data objects through CreateDataObject and Load,
 * bracketing the remote work with DSStartOperation and DSFinishOperation.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Reflection;
using System.Security;
using SBDataStorage;
using SBDumper;
using SBJSON;
using sbx220w;


#pragma warning disable 219, 252, 253, 414, 649, 1574, 1587, 1591, 1592, 1570

namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Builds the URL for a single reply by URL-encoding ReplyID and passing
		/// '/replies/&lt;encoded id&gt;' as the path suffix to CommentComposeUrl, which supplies
		/// the file and comment part and handles Fields. For ReplyID 'abc' the suffix is
		/// '/replies/abc'. ReplyDelete and ReplyUpdate both get their URLs here.
		/// </summary>
		protected internal string ReplyComposeUrl(string FileID , string CommentID , string ReplyID , string Fields)
		{
			TElGoogleDriveDataStorage Self = this;
			// Parameter dumping runs only when a global dumper exists and its level is non-zero;
			// the same guard wraps every debug write in these methods, so nothing is formatted
			// when logging is off.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "ReplyID: " + ReplyID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "Fields: " + Fields);
			}
			
			string Result = Self.CommentComposeUrl(FileID, CommentID, "/replies/" + SBEncoding.__Global.URLEncode(ReplyID), Fields);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyComposeUrl", "Result: " + Result);
			
			return Result;
			
		}
		
		/// <summary>
		/// Deletes one reply: the URL comes from ReplyComposeUrl with no field selection, and the
		/// request is a DELETE whose expected success status is 204 No Content; any other status
		/// goes to RaiseServerError together with whatever body was parsed into Reply.
		/// </summary>
		protected internal void ReplyDelete(string FileID , string CommentID , string ReplyID)
		{
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyDelete", "ReplyID: " + ReplyID);
			}
			
			string Url = Self.ReplyComposeUrl(FileID, CommentID, ReplyID, SBStrUtils.__Global.EmptyString);
			TElJsonObject Reply;
			int Status;
			Status = Self.PerformDelete(Url, true, out Reply);
			if (Status != 204)
				Self.RaiseServerError(Status, ref Reply);
			
			SBUtils.__Global.ReleaseString(ref Url);
			
		}
		
		/// <summary>
		/// Creates a reply on a comment by POSTing a JSON body to the comment's '/replies'
		/// collection URL. The body always carries the kind value, and content and action are each
		/// added only when non-empty, so a call with both empty posts just the kind. A 200 response
		/// is returned to the caller, who then owns it.
		/// </summary>
		protected internal TElJsonObject ReplyInsert(string FileID , string CommentID , string Content , string Action , string Fields)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Content: " + Content);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Action: " + Action);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Fields: " + Fields);
			}
			
			string Url = Self.CommentComposeUrl(FileID, CommentID, "/replies", Fields);
			
			TElJsonObject Reply = new TElJsonObject();
			// The request body is freed and the URL released in the finally block, so neither is
			// left behind if PerformPost or RaiseServerError throws.
			try
			{
				Reply.SetStringValue("kind", "drive#comment");
				if (!SBStrUtils.__Global.StringIsEmpty(Content))
					Reply.SetStringValue("content", Content);
				
				if (!SBStrUtils.__Global.StringIsEmpty(Action))
					Reply.SetStringValue("action", Action);
				
				int Status;
				Status = Self.PerformPost(Url, Reply, false, out Result);
				if (Status != 200)
					Self.RaiseServerError(Status, ref Result);
				
			}
			finally
			{
				{
					object __a1 = Reply;
					SBUtils.__Global.FreeAndNil(ref __a1);
					Reply = (TElJsonObject)__a1;
				}
				SBUtils.__Global.ReleaseString(ref Url);
			}
			
			// The dump reads Result.Text, so it is guarded against a null Result as well as
			// against a disabled dumper.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyInsert", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Lists replies of a comment by appending optional query parameters to the collection URL
		/// from CommentComposeUrl. includeDeleted is sent only when true, pageSize only when
		/// MaxResults is non-zero, and pageToken only when non-empty, URL-encoded. Each parameter
		/// carries its own trailing '&amp;' and nothing is inserted before the first one, so the
		/// string from CommentComposeUrl is extended as returned. Example: IncludeDeleted true,
		/// MaxResults 20 and no token append 'includeDeleted=true&amp;pageSize=20&amp;'.
		/// </summary>
		protected internal TElJsonObject ReplyList(string FileID , string CommentID , bool IncludeDeleted , int MaxResults , string PageToken , string Fields)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "PageToken: " + PageToken);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "Fields: " + Fields);
			}
			
			string Url = Self.CommentComposeUrl(FileID, CommentID, "/replies", Fields);
			if (IncludeDeleted)
				Url = Url + "includeDeleted=true" + "&";
			
			if (MaxResults != 0)
				Url = Url + "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
			
			if (!SBStrUtils.__Global.StringIsEmpty(PageToken))
				Url = Url + "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
			
			int Status;
			// Only one page is fetched; to continue, a caller passes a page token back in as
			// PageToken.
			Status = Self.PerformGet(Url, false, out Result);
			if (Status != 200)
				Self.RaiseServerError(Status, ref Result);
			
			SBUtils.__Global.ReleaseString(ref Url);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyList", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Changes a reply's content with a PATCH whose body holds only the new content; NewContent
		/// is sent even when empty. When Reply is given, the response is loaded into it with
		/// Load(Result, true) and then released, so callers that pass Reply read the data from it
		/// rather than from the return value.
		/// </summary>
		protected internal TElJsonObject ReplyUpdate(string FileID , string CommentID , string ReplyID , string NewContent , string Fields , TElGoogleDriveReply Reply)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "FileID: " + FileID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "CommentID: " + CommentID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "ReplyID: " + ReplyID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "NewContent: " + NewContent);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "Fields: " + Fields);
			}
			
			string Url = Self.ReplyComposeUrl(FileID, CommentID, ReplyID, Fields);
			TElJsonObject ReplySource = new TElJsonObject();
			try
			{
				ReplySource.SetStringValue("content", NewContent);
				int Status;
				Status = Self.PerformPatch(Url, ReplySource, false, out Result);
				if (Status != 200)
					Self.RaiseServerError(Status, ref Result);
				
				// The inner try/finally releases the response even if Load throws, and the outer
				// finally frees ReplySource on every path.
				if (Reply != null)
				{
					try
					{
						Reply.Load(Result, true);
					}
					finally
					{
						{
							object __a1 = Result;
							SBUtils.__Global.FreeAndNil(ref __a1);
							Result = (TElJsonObject)__a1;
						}
					}
				}
			}
			finally
			{
				{
					object __a1 = ReplySource;
					SBUtils.__Global.FreeAndNil(ref __a1);
					ReplySource = (TElJsonObject)__a1;
				}
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ReplyUpdate", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Creates a team drive by POSTing to the teamdrives endpoint with RequestId in the query
		/// string. Fields is URL-encoded into the fields parameter, or '*' is requested when Fields
		/// is empty. The body carries name only when Name is non-empty. A 200 response is returned
		/// to the caller; the body and URL are released in the finally block whether or not the
		/// request succeeds.
		/// </summary>
		protected internal TElJsonObject TeamDriveInsert(string RequestId , string Name , string Fields)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "RequestId: " + RequestId);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Fields: " + Fields);
			}
			
			string Url = "https://www.googleapis.com/drive/v3/teamdrives?requestId=" + RequestId;
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
				Url = Url + "&fields=" + SBEncoding.__Global.URLEncode(Fields);
			else
				Url = Url + "&fields=" + "*";
			
			TElJsonObject NewInfo = new TElJsonObject();
			try
			{
				if (!SBStrUtils.__Global.StringIsEmpty(Name))
					NewInfo.SetStringValue("name", Name);
				
				int Status;
				Status = Self.PerformPost(Url, NewInfo, false, out Result);
				if (Status != 200)
					Self.RaiseServerError(Status, ref Result);
				
			}
			finally
			{
				{
					object __a1 = NewInfo;
					SBUtils.__Global.FreeAndNil(ref __a1);
					NewInfo = (TElJsonObject)__a1;
				}
				SBUtils.__Global.ReleaseString(ref Url);
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveInsert", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Sends the caller's Info JSON as a PATCH body for one team drive; Info is not freed here,
		/// so the caller keeps ownership of it. Fields defaults to '*' as in TeamDriveInsert, here
		/// as the first query parameter after '?'.
		/// </summary>
		protected internal TElJsonObject TeamDriveUpdate(string TeamDriveID , string Fields , TElJsonObject Info , TElGoogleDriveTeamDrive Obj)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "TeamDriveID: " + TeamDriveID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "Fields: " + Fields);
			}
			
			string Url = "https://www.googleapis.com/drive/v3/teamdrives/" + TeamDriveID;
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
				Url = Url + "?fields=" + SBEncoding.__Global.URLEncode(Fields);
			else
				Url = Url + "?fields=" + "*";
			
			int Status;
			Status = Self.PerformPatch(Url, Info, false, out Result);
			if (Status != 200)
				Self.RaiseServerError(Status, ref Result);
			
			// With Obj supplied, the response is loaded into it and released in the finally, even
			// when Load throws; without Obj, the response is returned and the caller owns it.
			if (Obj != null)
			{
				try
				{
					Obj.Load(Result, true);
				}
				finally
				{
					{
						object __a1 = Result;
						SBUtils.__Global.FreeAndNil(ref __a1);
						Result = (TElJsonObject)__a1;
					}
				}
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveUpdate", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Deletes a team drive; an empty TeamDriveID is rejected with error 129030 before any
		/// request is made. Success is status 204, and the parsed response is freed afterwards.
		/// </summary>
		protected internal void TeamDriveDelete(string TeamDriveID)
		{
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveDelete", "TeamDriveID: " + TeamDriveID);
			
			if (SBStrUtils.__Global.StringIsEmpty(TeamDriveID))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			
			string Url = "https://www.googleapis.com/drive/v3/teamdrives/" + TeamDriveID;
			TElJsonObject Res;
			int Status;
			Status = Self.PerformDelete(Url, true, out Res);
			if (Status != 204)
				Self.RaiseServerError(Status, ref Res);
			
			{
				object __a1 = Res;
				SBUtils.__Global.FreeAndNil(ref __a1);
				Res = (TElJsonObject)__a1;
			}
		}
		
		/// <summary>
		/// Lists team drives on the teamdrives endpoint, adding q and pageToken (both URL-encoded)
		/// and pageSize only when set, and fields only when Fields is non-empty, with no '*'
		/// default here. The URL can therefore end with '?' or '&amp;' when fields is absent.
		/// Example: MaxResults 10 with all strings empty gives the endpoint followed by
		/// '?pageSize=10&amp;'. A single page is fetched and returned to the caller.
		/// </summary>
		protected internal TElJsonObject TeamDriveList(string Query , int MaxResults , string PageToken , string Fields)
		{
			TElJsonObject Result;
			TElGoogleDriveDataStorage Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Query: " + Query);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "PageToken: " + PageToken);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Fields: " + Fields);
			}
			
			string Url = "https://www.googleapis.com/drive/v3/teamdrives?";
			if (!SBStrUtils.__Global.StringIsEmpty(Query))
				Url = Url + "q=" + SBEncoding.__Global.URLEncode(Query) + "&";
			
			if (!SBStrUtils.__Global.StringIsEmpty(PageToken))
				Url = Url + "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
			
			if (MaxResults != 0)
				Url = Url + "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
			
			if (!SBStrUtils.__Global.StringIsEmpty(Fields))
				Url = Url + "fields=" + SBEncoding.__Global.URLEncode(Fields);
			
			int Status;
			Status = Self.PerformGet(Url, false, out Result);
			if (Status != 200)
				Self.RaiseServerError(Status, ref Result);
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Result != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "TeamDriveList", "Result: " + Result.Text);
			return Result;
			
		}
		
		/// <summary>
		/// Fetches metadata for one file and wraps it as a data object. With no Params the drive
		/// root is read with empty fields; a TElGoogleDriveDSDataObjectParams supplies ID and
		/// Fields; any other type is rejected with 129030 before logging or network access.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(object Params)
		{
			TElGoogleDriveDataStorageObject Result;
			TElGoogleDriveDataStorage Self = this;
			
			string ID;
			string Fields;
			if (Params == null)
			{
				ID = "root";
				Fields = SBStrUtils.__Global.EmptyString;
			}
			else if (Params is TElGoogleDriveDSDataObjectParams)
			{
				ID = (Params as TElGoogleDriveDSDataObjectParams).GetID();
				Fields = (Params as TElGoogleDriveDSDataObjectParams).GetFields();
			}
			else
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "ID: " + ID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "Fields: " + Fields);
			}
			
			// The read-info operation is started and finished around FileGet only; building and
			// loading the object afterwards happens outside that bracket.
			Self.DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			
			TElJsonObject FileInfo;
			FileInfo = Self.FileGet(ID, Fields, null);
			
			Self.DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			try
			{
				// CreateDataObject builds the object from the JSON; when it returns null the call
				// fails as an invalid server response (129069).
				Result = Self.CreateDataObject(FileInfo);
				if (Result == null)
					throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received");
				
				// If Load fails, the half-built object is freed before the exception is rethrown,
				// so the caller never receives it; the outer finally frees FileInfo on both paths.
				try
				{
					Result.Load(FileInfo, false);
				}
				catch (Exception)
				{
					{
						object __a1 = Result;
						SBUtils.__Global.FreeAndNil(ref __a1);
						Result = (TElGoogleDriveDataStorageObject)__a1;
					}
					throw;
				}
				
			}
			finally
			{
				{
					object __a1 = FileInfo;
					SBUtils.__Global.FreeAndNil(ref __a1);
					FileInfo = (TElJsonObject)__a1;
				}
			}
			
			return Result;
			
		}
		
		/// <summary>
		/// Removes a data object: a null Obj is ignored and an object of another storage type is
		/// rejected with 129030. The remote call is made only when FID is non-empty, bracketed by
		/// the delete operation; base.DSDeleteObject then runs in either case.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, object Params)
		{
			TElGoogleDriveDataStorage Self = this;
			if (Obj == null)
				return ;
			
			if (!(Obj is TElGoogleDriveDataStorageObject))
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			
			if (!SBStrUtils.__Global.StringIsEmpty(((TElGoogleDriveDataStorageObject)(Obj)).FID))
			{
				Self.DSStartOperation(TSBDataStorageOperation.dsoDelete);
				Self.FileDelete(((TElGoogleDriveDataStorageObject)(Obj)).ID);
				Self.DSFinishOperation(TSBDataStorageOperation.dsoDelete);
			}
			
			base.DSDeleteObject(ref Obj, Params);
		}
		
		/// <summary>
		/// Always throws 129026, so callers must not route security metadata reads to this storage.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Params, ref byte[] Metadata)
		{
			throw new EElGoogleDriveDataStorageError(129026, "This operation must not be executed");
		}
		
		/// <summary>
		/// Reports support for six features: object read and write, metadata get and set, copy and
		/// delete; every other feature returns false.
		/// </summary>
		protected internal override bool DSIsFeatureSupported(TSBDSDataStorageFeature Feature)
		{
			return 
				(
					(Feature == TSBDSDataStorageFeature.dsfObjectRead) || (Feature == TSBDSDataStorageFeature.dsfObjectWrite) || (Feature == TSBDSDataStorageFeature.dsfMetadataGet) || 
					(Feature == TSBDSDataStorageFeature.dsfMetadataSet) || (Feature == TSBDSDataStorageFeature.dsfCopy) || (Feature == TSBDSDataStorageFeature.dsfDelete)
				);
		}
		
		/// <summary>
		/// Lists files from the files endpoint into Objects. Without Params a default parameter
		/// object is created with the filter trashed=false, no token or fields, and page size 0; a
		/// parameter object of another type is rejected with 129030.
		/// </summary>
		protected internal override void DSList(object Params, TElDataStorageObjectList Objects)
		{
			TElGoogleDriveDataStorage Self = this;
			TElGoogleDSListObjectParams SearchParams;
			if (Params == null)
				SearchParams = new TElGoogleDSListObjectParams("trashed=false", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
			else
			{
				if (!(Params is TElGoogleDSListObjectParams))
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				
				SearchParams = Params as TElGoogleDSListObjectParams;
			}
			
			// The finally frees SearchParams only when it was created here; a caller's parameter
			// object is left alive because its FPageToken may have been updated for the next call.
			try
			{
				string NextPage = SearchParams.GetPageToken();
				Self.DSStartOperation(TSBDataStorageOperation.dsoList);
				
				// Page size picks the paging mode. With 0, pages are followed within this call
				// through the local NextPage until nextPageToken is empty. With any non-zero size
				// only one page is fetched and nextPageToken is written back to
				// SearchParams.FPageToken for the caller to resume; a negative size also sends no
				// pageSize parameter.
				bool Done = false;
				do
				{
					// The URL is rebuilt on every pass so the current NextPage is used. Each
					// optional parameter ends with '&', and fields is always appended last,
					// defaulting to an encoded '*', so the query never ends with a dangling
					// separator.
					string Url = "https://www.googleapis.com/drive/v3/files?";
					
					if (SearchParams.GetPageSize() > 0)
						Url = Url + "pageSize=" + SBStrUtils.__Global.IntToStr(SearchParams.GetPageSize()) + "&";
					
					if (!SBStrUtils.__Global.StringIsEmpty(NextPage))
						Url = Url + "pageToken=" + SBEncoding.__Global.URLEncode(NextPage) + "&";
					
					if (!SBStrUtils.__Global.StringIsEmpty(SearchParams.GetFilter()))
						Url = Url + "q=" + SBEncoding.__Global.URLEncode(SearchParams.GetFilter()) + "&";
					
					if (SearchParams.IncludeTeamDrives())
						Url = Url + "includeTeamDriveItems=true" + "&";
					
					// A team drive ID narrows the search with corpora=teamDrive, while
					// FUseTeamDrives on the storage adds supportsTeamDrives regardless of the
					// parameters.
					if (!SBStrUtils.__Global.StringIsEmpty(SearchParams.GetTeamDriveID()))
						Url = Url + "corpora=teamDrive&teamDriveId=" + SBEncoding.__Global.URLEncode(SearchParams.GetTeamDriveID()) + "&";
					
					if (Self.FUseTeamDrives)
						Url = Url + "supportsTeamDrives=true" + "&";
					
					if (!SBStrUtils.__Global.StringIsEmpty(SearchParams.GetFields()))
						Url = Url + "fields=" + SBEncoding.__Global.URLEncode(SearchParams.GetFields());
					else
						Url = Url + "fields=" + SBEncoding.__Global.URLEncode("*");
					
					TElJsonObject Info;
					int Status;
					Status = Self.PerformGet(Url, false, out Info);
					if (Status != 200)
						Self.RaiseServerError(Status, ref Info);
					
					try
					{
						if (SearchParams.GetPageSize() != 0)
							SearchParams.FPageToken = Info.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
						else
							NextPage = Info.GetStringValue("nextPageToken", SBStrUtils.__Global.EmptyString);
						
						TElJsonArray Arr = Info.GetArrayIfExists("files");
						
						// A missing or empty files array leaves the page loop at once through
						// break, after the finally frees Info, even if a next page token was
						// returned.
						if ((Arr == null) || (Arr.Length == 0))
							break;
						
						int LastIndex = Arr.Length - 1;
						int I = 0;
						if (I <= LastIndex) do
						{
							TElJsonObject FileInfo = Arr.GetObjectIfExists(I);
							// Null entries and null results from CreateDataObject are skipped
							// without adding anything to Objects.
							if (FileInfo != null)
							{
								TElGoogleDriveDataStorageObject FileObject = Self.CreateDataObject(FileInfo);
								if (FileObject != null)
								{
									try
									{
										FileObject.Load(FileInfo, false);
										FileObject.AddToList(Objects);
									}
									catch (Exception E)
									{
										// DefaultExceptionHandler decides per item: when it
										// returns true the error propagates and ends the listing;
										// otherwise the failed object is freed and the loop moves
										// on to the next file.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
											throw;
										
										{
											object __a1 = FileObject;
											SBUtils.__Global.FreeAndNil(ref __a1);
											FileObject = (TElGoogleDriveDataStorageObject)__a1;
										}
									}
								}
							}
							
						} while (I++ != LastIndex);
					}
					finally
					{
						{
							object __a1 = Info;
							SBUtils.__Global.FreeAndNil(ref __a1);
							Info = (TElJsonObject)__a1;
						}
					}
					// Done is true after one page for any non-zero page size, or once NextPage is
					// empty when paging automatically.
					Done = SearchParams.GetPageSize() == 0 ? SBStrUtils.__Global.StringIsEmpty(NextPage) : true;
				} while (!(Done));
				
				// DSFinishOperation runs only when the loop ends normally, which includes the
				// empty-page break.
				Self.DSFinishOperation(TSBDataStorageOperation.dsoList);
			}
			finally
			{
				if (Params == null)
				{
					{
						object __a1 = SearchParams;
						SBUtils.__Global.FreeAndNil(ref __a1);
						SearchParams = (TElGoogleDSListObjectParams)__a1;
					}
				}
			}
			
		}

	}

}
