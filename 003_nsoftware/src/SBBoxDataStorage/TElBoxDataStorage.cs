/*
 * Wraps REST calls for collaborations, comments and files as JSON requests and responses. Every
 * request method follows the same sequence: log its inputs, build a URL with a compose helper, run
 * one HTTP verb through PerformGet, PerformPost, PerformPut or PerformDelete, and compare the
 * status code with the single code it expects. Any other code goes to RaiseServerError, after
 * which the URL string is released. When a typed Obj is passed, the response is loaded into it and
 * then freed; otherwise the raw response is returned. The compose helpers always end the URL with
 * '?' or '&', so more query parameters can be appended directly.
 */
using System.Text;

namespace SBBoxDataStorage
{
    public partial class TElBoxDataStorage : SBDataStorage.TElCustomDataStorage
    {
        /// <summary>
        /// Creates a collaboration by POSTing Props to the collaborations collection, with a notify
        /// flag in the query string. It expects status 201 and returns the response object built by
        /// PerformPost.
        /// </summary>
        protected internal SBJSON.TElJsonObject CollaborationCreate(SBJSON.TElJsonObject Props, bool Notify, string Fields)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            System.Text.StringBuilder sb = default(System.Text.StringBuilder);
            int Code = 0;
            TElBoxDataStorage Self = this;
            // Logging runs only when a global dumper exists and its level is not ddlNone, so these
            // calls cost nothing when dumping is off. Props is checked for null before its Text is
            // read; the other inputs are concatenated as they are.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                if (Props != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", "Props: " + Props.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", "Notify: " + SBUtils.__Global.SBBoolToStr(Notify));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", "Fields: " + Fields);
            }
            // An empty id gives the collection URL rather than a single collaboration. The notify
            // parameter is appended with no separator of its own, so it depends on the composed
            // URL ending in '?' or '&', as the shown compose helpers do.
            Url = Self.CollaborationComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
            sb = new System.Text.StringBuilder(Url);
            // The flag is written as the literal words true or false. For example, with an empty
            // Fields the query ends in "?notify=true".
            sb.Append("notify");
            sb.Append('=');
            if (Notify)
                sb.Append("true");
            else
                sb.Append("false");
            // The finished string is taken from the builder before the builder is freed through
            // Temp, which is cast to object only so it can go to FreeAndNil by ref.
            Url = sb.ToString();
            object Temp = sb;
            SBUtils.__Global.FreeAndNil(ref Temp);
            // Props is sent as the body as given, with an empty ETag. Creation expects 201
            // (Created); any other code, including 200, is handled as an error.
            Code = Self.PerformPost(Url, SBStrUtils.__Global.EmptyString, Props, false, out Result);
            if (Code != 201)
                Self.RaiseServerError(Code, ref Result);
            // The URL is released only after the status check.
            SBUtils.__Global.ReleaseString(ref Url);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationCreate", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Deletes one collaboration by id, sending ETag with the request. It expects 204 (No
        /// Content) and returns nothing.
        /// </summary>
        protected internal void CollaborationDelete(string CollaborationId, string ETag)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationDelete", "CollaborationId: " + CollaborationId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationDelete", "ETag: " + ETag);
            }
            Url = Self.CollaborationComposeUrl(CollaborationId, SBStrUtils.__Global.EmptyString);
            // The final flag here is true, whereas the get, list and update calls pass false. Its
            // meaning lies inside PerformDelete.
            Code = Self.PerformDelete(Url, ETag, true, out Result);
            if (Code != 204)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            // On a delete, any response object is freed here, so callers never receive it.
            object Temp = Result;
            SBUtils.__Global.FreeAndNil(ref Temp);
        }

        /// <summary>
        /// Fetches one collaboration. When Obj is given, the JSON is loaded into it and freed;
        /// otherwise the JSON is returned to the caller.
        /// </summary>
        protected internal SBJSON.TElJsonObject CollaborationGet(string CollaborationId, string ETag, string Fields, SBBoxCollaborations.TElBoxCollaboration Obj)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "CollaborationId: " + CollaborationId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "Fields: " + Fields);
                if (Obj != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "Obj ID: " + Obj.ID);
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "Obj: NULL");
            }
            Url = Self.CollaborationComposeUrl(CollaborationId, Fields);
            // The ETag parameter is only logged. The GET itself is sent with an empty ETag, so the
            // ETag plays no part in the request.
            Code = Self.PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            // With Obj present, Load reads the response with its second argument set to true. The
            // finally block frees the response even if Load throws.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    // Temp is copied back into Result after FreeAndNil, so Result holds what
                    // FreeAndNil leaves in the reference instead of the freed object. The null
                    // check on the trailing log line then decides whether the result is logged.
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (SBJSON.TElJsonObject)Temp;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationGet", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Lists collaborations at the collection level, without a folder. An empty id is passed to
        /// CollaborationComposeUrl, and 200 is the only accepted status.
        /// </summary>
        protected internal SBJSON.TElJsonObject CollaborationList(string Fields)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", "Fields: " + Fields);
            Url = Self.CollaborationComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
            Code = Self.PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Lists the collaborations of one folder by adding "/collaborations" to the folder URL.
        /// This overload is chosen by passing FolderId along with Fields.
        /// </summary>
        protected internal SBJSON.TElJsonObject CollaborationList(string FolderId, string Fields)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", "FolderId: " + FolderId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", "Fields: " + Fields);
            }
            // FolderComposeUrl receives the sub-path with its leading slash. For example, folder
            // "5" with no fields follows the same pattern as FileComposeUrl and would give the
            // folder base + "/5/collaborations?".
            Url = Self.FolderComposeUrl(FolderId, "/collaborations", Fields);
            Code = Self.PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationList", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Applies the JSON in Changes to one collaboration with a PUT guarded by ETag, expects
        /// 200, and then handles Obj the same way CollaborationGet does.
        /// </summary>
        protected internal SBJSON.TElJsonObject CollaborationUpdate(string CollaborationId, string ETag, string Fields, SBJSON.TElJsonObject Changes, SBBoxCollaborations.TElBoxCollaboration Obj)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "CollaborationId: " + CollaborationId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Fields: " + Fields);
                if (Changes != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Changes: " + Changes.Text);
                if (Obj != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Obj ID: " + Obj.ID);
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Obj: NULL");
            }
            Url = Self.CollaborationComposeUrl(CollaborationId, Fields);
            // Changes is sent as the body without change, and ETag is passed as the PUT's second
            // argument. This method neither frees nor copies Changes, so the caller keeps
            // ownership of it.
            Code = Self.PerformPut(Url, ETag, Changes, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            // The response is loaded into Obj and freed in finally, so a failing Load still
            // releases it.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (SBJSON.TElJsonObject)Temp;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CollaborationUpdate", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Builds a comments URL: the comments base, then an optional "/id", then '?', then an
        /// optional "fields=&lt;encoded&gt;&amp;". The trailing '?' or '&amp;' lets callers append
        /// further parameters directly.
        /// </summary>
        protected internal string CommentComposeUrl(string CommentId, string Fields)
        {
            System.Text.StringBuilder Builder = default(System.Text.StringBuilder);
            string Result = default(string);
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", "CommentId: " + CommentId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", "Fields: " + Fields);
            }
            Builder = new System.Text.StringBuilder("https://api.box.com/2.0/comments");
            // When CommentId is empty, the URL names the collection, which is what CommentAdd uses
            // for POST.
            if (!SBStrUtils.__Global.StringIsEmpty(CommentId))
            {
                Builder.Append('/');
                Builder.Append(CommentId);
            }
            // The '?' is always added, even with no fields. For example, CommentId "42" with empty
            // Fields yields the comments base + "/42?".
            Builder.Append('?');
            // Fields is URL-encoded as one value, so a comma-separated list stays a single
            // parameter, and the '&' after it readies the URL for another parameter. For example,
            // id "42" with fields "id,message" gives "/42?fields=" + the encoded list + "&".
            if (!SBStrUtils.__Global.StringIsEmpty(Fields))
            {
                Builder.Append("fields");
                Builder.Append('=');
                Builder.Append(SBEncoding.__Global.URLEncode(Fields));
                Builder.Append('&');
            }
            Result = Builder.ToString();
            // The builder is freed through an object-typed temporary, because FreeAndNil takes an
            // object by ref.
            object Temp = Builder;
            SBUtils.__Global.FreeAndNil(ref Temp);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentComposeUrl", "Result: " + Result);
            return Result;
        }

        /// <summary>
        /// Adds a comment by POSTing a body of the form
        /// {"item":{"id":OwnerId,"type":...},"message":Message}. Reply selects whether OwnerId
        /// refers to a comment (a reply) or to a file. It expects 201.
        /// </summary>
        protected internal SBJSON.TElJsonObject CommentAdd(string OwnerId, string Message, bool Reply)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            SBJSON.TElJsonObject Request = default(SBJSON.TElJsonObject);
            SBJSON.TElJsonObject Item = default(SBJSON.TElJsonObject);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", "OwnerId: " + OwnerId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", "Message: " + Message);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", "Reply: " + SBUtils.__Global.SBBoolToStr(Reply));
            }
            // A fixed field list is requested, so the created comment comes back with these
            // properties no matter what the caller wants.
            Url = Self.CommentComposeUrl(SBStrUtils.__Global.EmptyString, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message");
            Request = new SBJSON.TElJsonObject();
            try
            {
                // Item is attached to Request before its values are set. Only Request is freed in
                // the finally block; Item is reached through Request.
                Item = new SBJSON.TElJsonObject();
                Request["item"] = Item;
                Item.SetStringValue("id", OwnerId);
                // For example, Reply=false with OwnerId "9" produces the item
                // {"id":"9","type":"file"}, and Reply=true produces {"id":"9","type":"comment"}.
                if (Reply)
                    Item.SetStringValue("type", "comment");
                else
                    Item.SetStringValue("type", "file");
                Request.SetStringValue("message", Message);
                // The POST and the status check sit inside try, so Request and Url are released
                // whether the request succeeds or RaiseServerError is reached.
                Code = Self.PerformPost(Url, SBStrUtils.__Global.EmptyString, Request, false, out Result);
                if (Code != 201)
                    Self.RaiseServerError(Code, ref Result);
            }
            finally
            {
                // Only the request object and URL are released here. The response in Result
                // survives and is returned.
                object Temp = Request;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SBUtils.__Global.ReleaseString(ref Url);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentAdd", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Deletes one comment by id with the given ETag, expects 204, and frees any response
        /// object before returning.
        /// </summary>
        protected internal void CommentDelete(string CommentId, string ETag)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentDelete", "CommentId: " + CommentId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentDelete", "ETag: " + ETag);
            }
            Url = Self.CommentComposeUrl(CommentId, SBStrUtils.__Global.EmptyString);
            Code = Self.PerformDelete(Url, ETag, true, out Result);
            if (Code != 204)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            object Temp = Result;
            SBUtils.__Global.FreeAndNil(ref Temp);
        }

        /// <summary>
        /// Fetches one comment by id, using the same Obj-or-return pattern as CollaborationGet. The
        /// ETag is logged but the GET is sent with an empty one.
        /// </summary>
        protected internal SBJSON.TElJsonObject CommentGet(string CommentId, string ETag, string Fields, SBBoxComments.TElBoxComment Obj)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "CommentId: " + CommentId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "Fields: " + Fields);
                if (Obj != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "Obj ID: " + Obj.ID);
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "Obj: NULL");
            }
            Url = Self.CommentComposeUrl(CommentId, Fields);
            Code = Self.PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            if (Obj != null)
            {
                try
                {
                    // Load runs inside try so that the finally block frees the response even when
                    // loading fails.
                    Obj.Load(Result, true);
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (SBJSON.TElJsonObject)Temp;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentGet", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// A convenience overload that passes empty Fields, so the request carries no fields
        /// parameter and the server chooses which properties to return.
        /// </summary>
        protected internal SBJSON.TElJsonObject CommentList(string FileId)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            TElBoxDataStorage Self = this;
            Result = Self.CommentList(FileId, SBStrUtils.__Global.EmptyString);
            return Result;
        }

        /// <summary>
        /// Lists the comments attached to a file. It builds the file URL with a "/comments"
        /// sub-path on the API host and expects 200.
        /// </summary>
        protected internal SBJSON.TElJsonObject CommentList(string FileId, string Fields)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", "FileId: " + FileId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", "Fields: " + Fields);
            }
            // isUpload is false, so the normal API host is used. For example, FileId "7" with no
            // fields gives the files base + "/7/comments?".
            Url = Self.FileComposeUrl(FileId, "/comments", Fields, false);
            Code = Self.PerformGet(Url, SBStrUtils.__Global.EmptyString, false, out Result);
            if (Code != 200)
                Self.RaiseServerError(Code, ref Result);
            SBUtils.__Global.ReleaseString(ref Url);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentList", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Replaces a comment's text with a PUT whose body is {"message":Text}, guarded by ETag,
        /// and expects 200. The id parameter keeps the name CommendId.
        /// </summary>
        protected internal SBJSON.TElJsonObject CommentUpdate(string CommendId, string ETag, string Fields, string Text, SBBoxComments.TElBoxComment Obj)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            SBJSON.TElJsonObject Request = default(SBJSON.TElJsonObject);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "CommendId: " + CommendId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "ETag: " + ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Fields: " + Fields);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Text: " + Text);
                if (Obj != null)
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Obj ID: " + Obj.ID);
                else
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Obj: NULL");
            }
            Url = Self.CommentComposeUrl(CommendId, Fields);
            // The request body is built and freed inside try/finally, and the URL is released
            // there as well, so neither outlives the call even when the status check fails.
            Request = new SBJSON.TElJsonObject();
            try
            {
                Request.SetStringValue("message", Text);
                Code = Self.PerformPut(Url, ETag, Request, false, out Result);
                if (Code != 200)
                    Self.RaiseServerError(Code, ref Result);
            }
            finally
            {
                object Temp = Request;
                SBUtils.__Global.FreeAndNil(ref Temp);
                SBUtils.__Global.ReleaseString(ref Url);
            }
            // Loading into Obj happens only after the request objects are released. The response
            // is then freed the same way as in the get methods.
            if (Obj != null)
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    object Temp = Result;
                    SBUtils.__Global.FreeAndNil(ref Temp);
                    Result = (SBJSON.TElJsonObject)Temp;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CommentUpdate", "Result: " + Result.Text);
            return Result;
        }

        /// <summary>
        /// Builds a files URL, choosing the upload host when isUpload is true and the API host
        /// otherwise. It then appends an optional "/FileId", the AdditionalPath as given, '?', and
        /// an optional encoded fields parameter followed by '&amp;'.
        /// </summary>
        protected internal string FileComposeUrl(string FileId, string AdditionalPath, string Fields, bool isUpload)
        {
            System.Text.StringBuilder Builder = default(System.Text.StringBuilder);
            string Result = default(string);
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", "FileId: " + FileId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", "AdditionalPath: " + AdditionalPath);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", "Fields: " + Fields);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", "isUpload: " + SBUtils.__Global.SBBoolToStr(isUpload));
            }
            // Only the host and base path depend on isUpload. The id, path and query are built the
            // same way for both.
            if (isUpload)
                Builder = new System.Text.StringBuilder("https://upload.box.com/api/2.0/files");
            else
                Builder = new System.Text.StringBuilder("https://api.box.com/2.0/files");
            if (!SBStrUtils.__Global.StringIsEmpty(FileId))
            {
                Builder.Append('/');
                Builder.Append(FileId);
            }
            // AdditionalPath is appended exactly as passed and must carry its own leading slash,
            // as "/comments" does. If FileId is empty, the path attaches directly to the files
            // base.
            if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
                Builder.Append(AdditionalPath);
            // As in CommentComposeUrl, the URL always ends in '?' or '&'. For example, FileId "7",
            // path "/content", no fields, isUpload true gives the upload files base +
            // "/7/content?".
            Builder.Append('?');
            if (!SBStrUtils.__Global.StringIsEmpty(Fields))
            {
                Builder.Append("fields");
                Builder.Append('=');
                Builder.Append(SBEncoding.__Global.URLEncode(Fields));
                Builder.Append('&');
            }
            Result = Builder.ToString();
            object Temp = Builder;
            SBUtils.__Global.FreeAndNil(ref Temp);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileComposeUrl", "Result: " + Result);
            return Result;
        }

        /// <summary>
        /// Copies a file by delegating to ObjectCopy with all arguments and false as the final
        /// flag. The request and status handling happen there.
        /// </summary>
        protected internal SBJSON.TElJsonObject FileCopy(string FileId, string ETag, string NewParentId, string NewName, string Fields)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            TElBoxDataStorage Self = this;
            Result = Self.ObjectCopy(FileId, ETag, NewParentId, NewName, Fields, false);
            return Result;
        }

        /// <summary>
        /// Deletes one file by id with the given ETag, expects 204, and frees any response object.
        /// </summary>
        protected internal void FileDelete(string FileId, string ETag)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            string Url = default(string);
            int Code = 0;
            TElBoxDataStorage Self = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileDelete", "FileId: " + FileId);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "FileDelete", "ETag: " + ETag);
            }
            // An empty id is rejected before any request is made. Without this check,
            // FileComposeUrl would return the bare files collection URL followed by '?', and the
            // DELETE would go to the collection.
            if (SBStrUtils.__Global.StringIsEmpty(FileId))
                throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
            Url = Self.FileComposeUrl(FileId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false);
            Code = Self.PerformDelete(Url, ETag, true, out Result);
            // Here the URL is released before the status check, which differs from the
            // collaboration and comment deletes. The status code has already been stored in Code.
            SBUtils.__Global.ReleaseString(ref Url);
            if (Code != 204)
                Self.RaiseServerError(Code, ref Result);
            object Temp = Result;
            SBUtils.__Global.FreeAndNil(ref Temp);
        }

        /// <summary>
        /// Fetches file metadata by delegating to ObjectGet with false in the position before
        /// Trashed, passing Trashed and Obj through unchanged.
        /// </summary>
        protected internal SBJSON.TElJsonObject FileGet(string FileId, string ETag, string Fields, bool Trashed, TElBoxDataStorageObject Obj)
        {
            SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            TElBoxDataStorage Self = this;
            Result = Self.ObjectGet(FileId, ETag, Fields, false, Trashed, Obj);
            return Result;
        }
    }
}
