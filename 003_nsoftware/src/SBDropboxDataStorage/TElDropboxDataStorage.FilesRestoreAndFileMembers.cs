/*
 * Wraps a set of Dropbox API v2 endpoints as methods of the data storage class: file restore,
 * save-from-URL with job polling, Paper document listing and file member sharing. Each method
 * builds a TElJsonObject request and sends it through PerformPost to a fixed api.dropboxapi.com
 * URL. It then checks the JSON reply and frees both request and response in nested finally blocks,
 * so a thrown error does not skip either release. FilesSaveURL pairs with
 * FilesSaveURLCheckJobStatus, and PaperDocsList pairs with PaperDocsListContinue, whose cursor
 * output feeds the next call. Debug tracing runs only when the global Dumper exists and its level
 * is not ddlNone, and LiberalMode decides whether bad reply data is logged and skipped or raised.
 */
using System;
using SBDropboxDataStorage;
using SBDataStorage;
using SBConstants;
using SBDropboxCommon;
using SBDumper;
using SBError;
using SBHTTPCommon;
using SBMessages;
using SBMIME;
using SBMIMEConst;
using SBOAuthCli;
using SBStrUtils;
using SBStringList;
using SBRndGen;
using SBUtils;
using SBX509;
using SBUserProgress;
using SBTLSClient;
using SBTLSTransparentProxies;
using SBTransportConstants;
using SBTLSConstants;
using SBOAuthClientCommon;
using SBSimpleBuffers;
using SBSMIMEConst;

namespace SBDropboxDataStorage
{
    public partial class TElDropboxDataStorage : TElCustomDataStorage
    {
		/// <summary>
		/// Restores Path to revision Rev and returns the resulting file object, or null when the
		/// reply is not a JSON object or, in LiberalMode, when it cannot be loaded. The caller owns
		/// the returned object.
		/// </summary>
		protected internal TElDropboxDataStorageFileSystemObject FilesRestore(string Path, string Rev)
		{
			TElDropboxDataStorage self = this;
			// Input tracing happens before any request is built, so the arguments are logged even
			// if the call later throws.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", "Rev: " + Rev);
			}
			// Result stays null unless a reply object is present and loads, so every early exit
			// path yields null rather than a half-built object.
			TElDropboxDataStorageFileSystemObject Result = null;
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				request.SetStringValue("path", Path);
				request.SetStringValue("rev", Rev);
				// The response belongs to this method from here on; the inner finally frees it
				// whatever happens while it is parsed.
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/files/restore", request, "application/json", 200, false);
				try
				{
					// A reply that parses as something other than a JSON object, such as an array,
					// is not treated as an error here; the method simply returns null.
					if (response is SBJSON.TElJsonObject)
					{
						try
						{
							// The result is always built as a TElDropboxDataStorageFile and handed
							// back through its base type; LoadFromJSON fills its fields from the
							// reply object.
							Result = new TElDropboxDataStorageFile(this);
							((TElDropboxDataStorageFile)Result).LoadFromJSON(response as SBJSON.TElJsonObject);
						}
						catch (Exception E)
						{
							// FreeAndNil takes an object by reference, so Result is moved through
							// an object local and cast back, which leaves Result null after the
							// partial object is released.
							object freed = Result;
							SBUtils.__Global.FreeAndNil(ref freed);
							Result = (TElDropboxDataStorageFileSystemObject)freed;
							// In LiberalMode a load failure is logged and swallowed, giving a null
							// result; otherwise the original exception is rethrown after the
							// partial object has been freed.
							if (self.LiberalMode)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", E);
								Result = null;
							}
							else
								throw;
						}
					}
					else
						Result = null;
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
			// The result fields are traced only when Result is non-null, since reading Name or
			// PathDisplay from null would throw after the request had already succeeded.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", "Result PathDisplay: " + Result.PathDisplay);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesRestore", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
			}
			return Result;
		}

		/// <summary>
		/// Asks Dropbox to fetch URL into Path. Returns an empty string when the reply tag is
		/// complete, or the async job ID when the server is still working, which the caller then
		/// polls with FilesSaveURLCheckJobStatus.
		/// </summary>
		protected internal string FilesSaveURL(string Path, string URL)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSaveURL", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSaveURL", "URL: " + URL);
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				request.SetStringValue("path", Path);
				request.SetStringValue("url", URL);
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/files/save_url", request, "application/json", 200, false);
				string Result;
				try
				{
					// Error 129060 is raised for any reply that is not a JSON object, unlike
					// FilesRestore, which returns null in that case.
					if (!(response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// The .tag field picks the outcome, and a missing tag reads as an empty string
					// and falls to the error branch. For example a tag of async_job_id with
					// async_job_id set to some job value returns that value; any tag other than
					// complete or async_job_id raises error 129035.
					string Tag = (response as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(Tag, "complete"))
						Result = "";
					else if (SBStrUtils.__Global.StringEquals(Tag, "async_job_id"))
						Result = (response as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				// Result is a plain string, so it can still be traced after the response object
				// has been freed.
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSaveURL", "Result: " + Result);
				return Result;
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}

		/// <summary>
		/// Polls a save-from-URL job started by FilesSaveURL. Returns true once the tag is complete
		/// and false while it is in_progress; the caller is expected to keep calling until true or
		/// an exception.
		/// </summary>
		protected internal bool FilesSaveURLCheckJobStatus(string AsyncJobID)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSaveURLCheckJobStatus", "AsyncJobID: " + AsyncJobID);
			bool Result = false;
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				request.SetStringValue("async_job_id", AsyncJobID);
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/files/save_url/check_job_status", request, "application/json", 200, false);
				try
				{
					if (!(response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					string Tag = (response as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					// Only the two tags complete and in_progress are accepted; every other tag,
					// including an empty or missing one, raises error 129035.
					if (SBStrUtils.__Global.StringEquals(Tag, "complete"))
						Result = true;
					else if (SBStrUtils.__Global.StringEquals(Tag, "in_progress"))
						Result = false;
					else
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesSaveURLCheckJobStatus", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
				return Result;
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}

		/// <summary>
		/// Lists the first page of Paper document IDs, appending them to ObjectIDs and returning
		/// the continuation cursor and has_more flag through the ref parameters. When HasMore comes
		/// back true, the caller passes Cursor to PaperDocsListContinue to fetch the next page.
		/// </summary>
		protected internal void PaperDocsList(TSBDropboxDocumentFilter FilterBy, TSBDropboxDocumentSortMode SortBy, TSBDropboxDocumentSortOrder SortOrder, SBStringList.TElStringList ObjectIDs, int MaxCount, ref string Cursor, ref bool HasMore)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "FilterBy: " + SBStrUtils.__Global.IntToStr((int)FilterBy));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "SortBy: " + SBStrUtils.__Global.IntToStr((int)SortBy));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "SortOrder: " + SBStrUtils.__Global.IntToStr((int)SortOrder));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "MaxCount: " + SBStrUtils.__Global.IntToStr(MaxCount));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				// The three enum arguments are turned into strings by the helper functions on
				// __Global before being set as request fields; MaxCount is sent unchanged as
				// limit.
				request.SetStringValue("filter_by", __Global.Gl(FilterBy));
				request.SetStringValue("sort_by", __Global.Go(SortBy));
				request.SetStringValue("sort_order", __Global.Gw(SortOrder));
				request.SetIntegerValue("limit", MaxCount);
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/paper/docs/list", request, "application/json", 200, false);
				try
				{
					if (!(response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// The cursor value and has_more flag are read into locals before any IDs are
					// added, so the ref outputs are set only after the whole array has been
					// walked.
					SBJSON.TElJsonArray DocIDs = (response as SBJSON.TElJsonObject).GetArray("doc_ids");
					SBJSON.TElJsonObject Cursor_ =  (response as SBJSON.TElJsonObject).GetObject("cursor");
					string NewCursor = Cursor_.GetStringValue("value");
					bool NewHasMore = (response as SBJSON.TElJsonObject).GetBooleanValue("has_more");
					// Entries of doc_ids that are not JSON values, such as nested objects, are
					// skipped without error; only value entries are added as strings.
					for (int index = 0, stop = DocIDs.Length - 1; index <= stop; index++)
					{
						if (DocIDs[index] is SBJSON.TElJsonValue)
						{
							try
							{
								// ObjectIDs is appended to, not cleared, so when one list is
								// passed to every page call it collects the IDs of all pages in
								// order.
								ObjectIDs.Add((DocIDs[index] as SBJSON.TElJsonValue).AsString);
							}
							catch (Exception E)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", E);
								// A failure to add one ID is always logged; outside LiberalMode it
								// becomes error 129060 and the remaining IDs are not processed,
								// while in LiberalMode the loop moves on to the next entry.
								if (!self.LiberalMode)
									throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
							}
						}
					}
					// If anything above threw, these assignments are never reached and the
					// caller's Cursor and HasMore keep their previous values.
					Cursor = NewCursor;
					HasMore = NewHasMore;
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				// The trace lists the whole ObjectIDs collection, which includes entries the
				// caller added before this call.
				if (ObjectIDs != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "ObjectIDs:");
					for (int index1 = 0, stop1 = ObjectIDs.Count - 1; index1 <= stop1; index1++)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", ObjectIDs[index1]);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsList", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Fetches the next page of Paper document IDs for a cursor from PaperDocsList or an
		/// earlier continue call. It appends to ObjectIDs and reports the next cursor and has_more
		/// flag the same way as the first-page call.
		/// </summary>
		protected internal void PaperDocsListContinue(string Cursor, SBStringList.TElStringList ObjectIDs, ref string NewCursor, ref bool HasMore)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", "Cursor: " + Cursor);
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				// Only the cursor is sent; filter, sort order and limit are not repeated on
				// continuation requests.
				request.SetStringValue("cursor", Cursor);
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/paper/docs/list/continue", request, "application/json", 200, false);
				try
				{
					if (!(response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					SBJSON.TElJsonArray DocIDs = (response as SBJSON.TElJsonObject).GetArray("doc_ids");
					SBJSON.TElJsonObject Cursor_ =  (response as SBJSON.TElJsonObject).GetObject("cursor");
					string NewCursor_ = Cursor_.GetStringValue("value");
					bool NewHasMore = (response as SBJSON.TElJsonObject).GetBooleanValue("has_more");
					for (int index = 0, stop = DocIDs.Length - 1; index <= stop; index++)
					{
						if (DocIDs[index] is SBJSON.TElJsonValue)
						{
							try
							{
								ObjectIDs.Add((DocIDs[index] as SBJSON.TElJsonValue).AsString);
							}
							catch (Exception E)
							{
								if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", E);
								if (!self.LiberalMode)
									throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
							}
						}
					}
					// NewCursor and HasMore change only after all IDs have been processed, so a
					// failed page leaves the caller's values untouched for a retry with the same
					// Cursor.
					NewCursor = NewCursor_;
					HasMore = NewHasMore;
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (ObjectIDs != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", "ObjectIDs:");
					for (int index = 0, stop = ObjectIDs.Count - 1; index <= stop; index++)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", ObjectIDs[index]);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PaperDocsListContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Shares the file named by Identifier with each entry in Users at the given access level.
		/// An optional invitation message goes along either as a message or, when IsComment is
		/// true, as a comment, and Quiet is passed to the server as given. Nothing is read back
		/// from the reply.
		/// </summary>
		protected internal void SharingAddFileMember(string Identifier, SBStringList.TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "Identifier: " + Identifier);
				if (Users != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "Users:");
					for (int index = 0, stop = Users.Count - 1; index <= stop; index++)
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", Users[index]);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "InvitationMessage: " + InvitationMessage);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "IsComment: " + SBUtils.__Global.SBBoolToStr(IsComment));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "Quiet: " + SBUtils.__Global.SBBoolToStr(Quiet));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFileMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				// The identifier must start with id:, so a path is rejected before any request is
				// sent; the check sits inside the try so the request object is still freed.
				if (!SBStrUtils.__Global.StringStartsWith(Identifier, "id:"))
					throw new EElDropboxDataStorageError(129030, "File ID expected");
				request.SetStringValue("file", Identifier);
				// The members array is freed in its own finally once it has been set on the
				// request, whether or not building it succeeded.
				SBJSON.TElJsonArray Members = new SBJSON.TElJsonArray();
				try
				{
					for (int index = 0, stop = Users.Count - 1; index <= stop; index++)
					{
						SBJSON.TElJsonObject Member = new SBJSON.TElJsonObject();
						// A user string is sent as a Dropbox ID when it starts with dbid: or
						// contains no '@' character, and as an email otherwise. For example dbid:
						// followed by anything is always a Dropbox ID even if an '@' appears
						// later, and a bare name with no '@' is also sent as a Dropbox ID.
						if (SBStrUtils.__Global.StringStartsWith(Users[index], "dbid:") || SBStrUtils.__Global.StringIndexOf(Users[index], '@') < 0)
						{
							Member.SetStringValue(".tag", "dropbox_id");
							Member.SetStringValue("dropbox_id", Users[index]);
						}
						else
						{
							Member.SetStringValue(".tag", "email");
							Member.SetStringValue("email", Users[index]);
						}
						Members.Append(Member);
					}
					request.SetArray("members", Members);
				}
				finally
				{
					object freed = Members;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				// custom_message is left out of the request entirely when InvitationMessage is
				// null or empty, rather than sent as an empty string.
				if ((InvitationMessage != null) && (InvitationMessage.Length > 0))
					request.SetStringValue("custom_message", InvitationMessage);
				request.SetBooleanValue("quiet", Quiet);
				request.SetStringValue("access_level", __Global.GP(AccessLevel));
				request.SetBooleanValue("add_message_as_comment", IsComment);
				// The reply content is ignored; reaching the empty try block means PerformPost
				// returned, and the response is only freed.
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/sharing/add_file_member", request, "application/json", 200, false);
				try
				{
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}

		/// <summary>
		/// Removes one user from the file's members, using the same rule as SharingAddFileMember to
		/// send the user as a Dropbox ID or an email. Unlike the add and update methods, it does
		/// not require Identifier to start with id:.
		/// </summary>
		protected internal void SharingRemoveFileMember2(string Identifier, string User)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFileMember2", "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFileMember2", "User: " + User);
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				request.SetStringValue("file", Identifier);
				SBJSON.TElJsonObject Member = new SBJSON.TElJsonObject();
				try
				{
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0)
					{
						Member.SetStringValue(".tag", "dropbox_id");
						Member.SetStringValue("dropbox_id", User);
					}
					else
					{
						Member.SetStringValue(".tag", "email");
						Member.SetStringValue("email", User);
					}
					// The member object is placed on the request and then freed in the finally,
					// the same pattern the array follows in SharingAddFileMember.
					request.SetObject("member", Member);
				}
				finally
				{
					object freed = Member;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/sharing/remove_file_member_2", request, "application/json", 200, false);
				try
				{
					// The reply content is not used, but anything other than a JSON object still
					// raises error 129060 before the response is freed.
					if (!(response is SBJSON.TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}

		/// <summary>
		/// Stops sharing the file named by Identifier. It sends no id: check and reads nothing from
		/// the reply; note that the last PerformPost argument is true here, unlike the restore,
		/// save, list and member add/remove calls above.
		/// </summary>
		protected internal void SharingUnshareFile(string Identifier)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFile", "Identifier: " + Identifier);
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				request.SetStringValue("file", Identifier);
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/sharing/unshare_file", request, "application/json", 200, true);
				try
				{
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}

		/// <summary>
		/// Changes the access level of one existing file member. It applies the same id:
		/// requirement and the same Dropbox-ID-or-email rule for User as SharingAddFileMember.
		/// </summary>
		protected internal void SharingUpdateFileMember(string Identifier, string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			TElDropboxDataStorage self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFileMember", "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFileMember", "User: " + User);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFileMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int)AccessLevel));
			}
			SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
			try
			{
				if (!SBStrUtils.__Global.StringStartsWith(Identifier, "id:"))
					throw new EElDropboxDataStorageError(129030, "File ID expected");
				request.SetStringValue("file", Identifier);
				SBJSON.TElJsonObject Member = new SBJSON.TElJsonObject();
				try
				{
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0)
					{
						Member.SetStringValue(".tag", "dropbox_id");
						Member.SetStringValue("dropbox_id", User);
					}
					else
					{
						Member.SetStringValue(".tag", "email");
						Member.SetStringValue("email", User);
					}
					request.SetObject("member", Member);
				}
				finally
				{
					object freed = Member;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
				// access_level is set after the member object, using the same __Global.GP
				// conversion that SharingAddFileMember uses for its access level.
				request.SetStringValue("access_level", __Global.GP(AccessLevel));
				// As in SharingUnshareFile, PerformPost receives true as its last argument, and
				// the reply is freed without being read.
				SBJSON.TElJsonEntity response = self.PerformPost("https://api.dropboxapi.com/2/sharing/update_file_member", request, "application/json", 200, true);
				try
				{
				}
				finally
				{
					object freed = response;
					SBUtils.__Global.FreeAndNil(ref freed);
				}
			}
			finally
			{
				object freed = request;
				SBUtils.__Global.FreeAndNil(ref freed);
			}
		}
	}
}
